/*
 * Holds one row of activity chart data: walked and run steps, normal and intensive durations,
 * distances in both km and miles, calorie and fat values, a smile reward level and a manual-entry
 * flag. Total properties add the two halves of each pair, and a missing half counts as zero.
 * Display properties round distances to one decimal and pick miles or km from the global
 * MetricFormat setting in the app's current culture, so those globals must be set before these
 * getters run. Bar-height properties return fixed sizes that only signal whether data is present.
 */
using System;
using System.Collections.Generic;

namespace MilaBex.Core.Entity
{
	public class ASChartData
	{
		#region private variables
		private int mASMeasurementDetailId;
        private int mPatientID;
        private DateTime mMeasurementDate;
        private DateTime? mMeasurementTime;
        private int? mNormalDuration;
        private int? mIntensiveDuration;
        private int? mStepWalked;
        private int? mStepRun;
        /// <summary>
        /// Kilometre and mile distances are stored separately and nothing here converts one to the
        /// other, so callers must fill both. The km value alone decides whether a display distance
        /// exists.
        /// </summary>
        private decimal? mNormalDistanceKm;
        private decimal? mIntensiveDistanceKm;
        private decimal? mNormalDistanceMiles;
        private decimal? mIntensiveDistanceMiles;
        private string mSeriesColor_Walked;
        private string mSeriesColor_Run;
		private string mDailyKKcalToDisplay;
        private decimal? mDailyCalConsumption;
        private decimal? mFatBurntGram;
        
        private Enums.SmileReward _smileLevel;
        private bool _IsManually;
		/// <summary>
		/// Other rows of the same type, null until assigned.
		/// </summary>
		private List<ASChartData> _ToolTipAllData;
		#endregion

        /// <summary>
        /// A new row starts with SmileLevel None. Other fields keep language defaults: null for
        /// nullables and strings, zero for ids, DateTime.MinValue for MeasurementDate.
        /// </summary>
        public ASChartData()
        {
            this.SmileLevel = Enums.SmileReward.None;
        }

		public int ASMeasurementDetailId
		{
			get { return mASMeasurementDetailId; }
			set { mASMeasurementDetailId = value; }
		}
		
		public int PatientID
		{
			get { return mPatientID; }
			set { mPatientID = value; }
		}
	
		public DateTime MeasurementDate
		{
			get { return mMeasurementDate; }
			set { mMeasurementDate = value; }
		}
		
		public DateTime? MeasurementTime
		{
			get { return mMeasurementTime; }
			set { mMeasurementTime = value; }
		}
		
		public int? NormalDuration
		{
			get { return mNormalDuration; }
			set { mNormalDuration = value; }
		}
		
		public int? IntensiveDuration
		{
			get { return mIntensiveDuration; }
			set { mIntensiveDuration = value; }
		}
		
		public int? StepWalked
		{
			get { return mStepWalked; }
			set { mStepWalked = value; }
		}
		
		public int? StepRun
		{
			get { return mStepRun; }
			set { mStepRun = value; }
		}
		
		public decimal? NormalDistanceKm
		{
			get { return mNormalDistanceKm; }
			set { mNormalDistanceKm = value; }
		}
		
		public decimal? IntensiveDistanceKm
		{
			get { return mIntensiveDistanceKm; }
			set { mIntensiveDistanceKm = value; }
		}

        public decimal? NormalDistanceMiles
        {
            get { return mNormalDistanceMiles; }
            set { mNormalDistanceMiles = value; }
        }

        public decimal? IntensiveDistanceMiles
        {
            get { return mIntensiveDistanceMiles; }
            set { mIntensiveDistanceMiles = value; }
        }

        /// <summary>
        /// Missing counts are treated as zero, so this never returns null despite its nullable
        /// type. StepRun null and StepWalked 1200 gives 1200; both null gives 0.
        /// </summary>
        public int? TotalSteps
        {
            get { return (this.StepRun.HasValue ? this.StepRun.Value : 0) + (this.StepWalked.HasValue ? this.StepWalked.Value : 0); }
        }

        /// <summary>
        /// Same zero-for-missing rule as TotalSteps, here summing the intensive and normal
        /// durations.
        /// </summary>
        public int? TotalDuration
        {
            get { return (this.IntensiveDuration.HasValue ? this.IntensiveDuration.Value : 0) + (this.NormalDuration.HasValue ? this.NormalDuration.Value : 0); }
        }

		/// <summary>
		/// Zero-for-missing sum of both km parts, so intensive 1.2 and normal null gives 1.2.
		/// TotalDistanceDisplay tests this for a positive value.
		/// </summary>
		public decimal? TotalDistanceKm  
		{
            get { return (this.IntensiveDistanceKm.HasValue ? this.IntensiveDistanceKm.Value : 0) + (this.NormalDistanceKm.HasValue ? this.NormalDistanceKm.Value : 0); }		
		}

        /// <summary>
        /// Mile counterpart of TotalDistanceKm, read by the display getters only in Imperial mode.
        /// </summary>
        public decimal? TotalDistanceMiles
        {
            get { return (this.IntensiveDistanceMiles.HasValue ? this.IntensiveDistanceMiles.Value : 0) + (this.NormalDistanceMiles.HasValue ? this.NormalDistanceMiles.Value : 0); }
        }

        public string SeriesColor_Walked
        {
            get { return mSeriesColor_Walked; }
            set { mSeriesColor_Walked = value; }
        }

        public string SeriesColor_Run
        {
            get { return mSeriesColor_Run; }
            set { mSeriesColor_Run = value; }
        }
		
		public string DailyKKcalToDisplay
		{
			get { return mDailyKKcalToDisplay; }
			set { mDailyKKcalToDisplay = value; }
		}

        /// <summary>
        /// Returns null unless total km is above zero. Otherwise it takes total miles when
        /// MetricFormat matches "Imperial" per HelperMethods.CheckStringEquality, else total km. It
        /// formats that value with N1 in the app culture and parses it back with the same culture,
        /// which rounds it to one decimal: 3.46 km gives 3.5. Parsing with the same culture lets it
        /// read the group separators that N1 adds.
        /// </summary>
        public decimal? TotalDistanceDisplay
        {
            get
            {
                if (this.TotalDistanceKm != null && this.TotalDistanceKm > 0)
                {
                    if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))
                        return Convert.ToDecimal((Convert.ToDecimal(this.TotalDistanceMiles)).ToString("N1", GeneralDeclaration.CurrentAppCultureInfo), GeneralDeclaration.CurrentAppCultureInfo);
                    else
                        return Convert.ToDecimal((Convert.ToDecimal(this.TotalDistanceKm)).ToString("N1", GeneralDeclaration.CurrentAppCultureInfo), GeneralDeclaration.CurrentAppCultureInfo);
                }
                    
                else
                    return null;
                   
            }
        }

        /// <summary>
        /// Same rounding and unit choice as TotalDistanceDisplay for the normal part. In Imperial
        /// mode a null NormalDistanceMiles becomes 0 through Convert.ToDecimal, while
        /// NormalDistanceKm still decides between null and a value.
        /// </summary>
        public decimal? NormalDistanceDisplay
        {
            get
            {
                if (this.NormalDistanceKm != null && this.NormalDistanceKm > 0)
                {
                    if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))
                        return Convert.ToDecimal((Convert.ToDecimal(this.NormalDistanceMiles)).ToString("N1", GeneralDeclaration.CurrentAppCultureInfo), GeneralDeclaration.CurrentAppCultureInfo);
                    else
                        return Convert.ToDecimal((Convert.ToDecimal(this.NormalDistanceKm)).ToString("N1", GeneralDeclaration.CurrentAppCultureInfo), GeneralDeclaration.CurrentAppCultureInfo);
                }
                    
                else
                    return null;
            }
        }

        /// <summary>
        /// Intensive counterpart of NormalDistanceDisplay, gated on IntensiveDistanceKm being above
        /// zero.
        /// </summary>
        public decimal? IntensiveDistanceDisplay
        {
            get
            {
                if (this.IntensiveDistanceKm != null && this.IntensiveDistanceKm > 0)
                {
                    if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))
                        return Convert.ToDecimal((Convert.ToDecimal(this.IntensiveDistanceMiles)).ToString("N1", GeneralDeclaration.CurrentAppCultureInfo), GeneralDeclaration.CurrentAppCultureInfo);
                    else
                        return Convert.ToDecimal((Convert.ToDecimal(this.IntensiveDistanceKm)).ToString("N1", GeneralDeclaration.CurrentAppCultureInfo), GeneralDeclaration.CurrentAppCultureInfo);
                }   
                else
                    return null;
            }
        }

        /// <summary>
        /// Height does not scale with the count. It is 0 when both step counts are missing, else a
        /// fixed 5, even when a present count is 0.
        /// </summary>
        public decimal TotalStepsBarHeight
        {
            get 
            { 
                decimal height;

                if ((!this.StepRun.HasValue) && (!this.StepWalked.HasValue))
                    height = 0;
                else
                    height = Convert.ToDecimal(5);

                return height; 
            }
        }

        /// <summary>
        /// Same presence test as TotalStepsBarHeight, applied to the two durations.
        /// </summary>
        public decimal TotalDurationBarHeight
        {
            get
            {
                decimal height;

                if ((!this.IntensiveDuration.HasValue) && (!this.NormalDuration.HasValue))
                    height = 0;
                else
                    height = Convert.ToDecimal(5);

                return height;
            }
        }

        /// <summary>
        /// Returns 0.05 when either part's display distance is non-null, meaning either km part is
        /// above zero. Otherwise it returns null rather than 0, unlike the step and duration
        /// heights.
        /// </summary>
        public decimal? TotalDistanceBarHeight
        {
            get
            {
                if ((this.IntensiveDistanceDisplay != null) || (this.NormalDistanceDisplay != null))
                    return Convert.ToDecimal(0.05);
                else
                    return null;
            }
        }

        public decimal? DailyCalConsumption
        {
            get { return mDailyCalConsumption; }
            set { mDailyCalConsumption = value; }
        }

        public decimal? FatBurntGram
        {
            get { return mFatBurntGram; }
            set { mFatBurntGram = value; }
        }

        public Enums.SmileReward SmileLevel
        {
            get { return _smileLevel; }
            set { _smileLevel = value; }
        }

        public bool IsManually
        {
            get { return _IsManually; }
            set { _IsManually = value; }
        }

		public List<ASChartData> ToolTipAllData
		{
			get { return _ToolTipAllData; }
			set { _ToolTipAllData = value; }
		}
	}
}
