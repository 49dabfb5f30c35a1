/*
 * Carries a blood pressure reading as settable values and adds three read-only texts that are
 * computed on every read, so they never go stale. Date and Time turn a null date or time into an
 * empty string rather than throwing. TimePeriodCultured reads its texts from GeneralDeclaration,
 * so a change to those strings shows up without rebuilding the object.
 */
using System;
using System.Collections.Generic;

namespace MilaBex.Core.Entity
{
    /// <summary>
    /// One blood pressure reading of a patient. Date, Time and TimePeriodCultured are display texts
    /// derived from the reading.
    /// </summary>
    public class Measurements
    {
        public double AvgDiastolic { get; set; }
        public double AvgMAD { get; set; }
        public double AvgPulse { get; set; }
        public double AvgSystolic { get; set; }
        public bool CheckAll { get; set; }
        public string Comment { get; set; }
        public string CommentWithMedication { get; set; }
        public DateTime? CreatedDate { get; set; }
        public DateTime? DeletedDate { get; set; }
        public int? DeviceClassDurationSettingId { get; set; }
        public string DeviceDuration { get; set; }
        public int? DeviceId { get; set; }
        public string DeviceName { get; set; }
        public string DiaDateTime { get; set; }
        public int? Diastolic { get; set; }
        public string Duration { get; set; }
        public DateTime? GlobalTime { get; set; }
        public bool? HeartRhythmDisturbance { get; set; }
        public string ImageForWHO { get; set; }
        public bool IncludeInGraph { get; set; }
        public bool IsAddMode { get; set; }
        public bool IsAddedManually { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsInvalidSittingPosition { get; set; }
        public bool IsIrregularHeartbitDetected { get; set; }
        public bool IsNewRecord { get; set; }
        public bool IsUpdatedManually { get; set; }
        public int? MAD { get; set; }
        public string MaxDiastolicComment { get; set; }
        public string MaxPulseComment { get; set; }
        public string MaxSystolicComment { get; set; }
        public DateTime? MeasurementDate { get; set; }
        public int MeasurementID { get; set; }
        /// <summary>
        /// Null until a caller assigns a list; nothing in this class creates one.
        /// </summary>
        public List<MeasurementMedicationRef> MeasurementMedicationRefToInsert { get; set; }
        public List<int> MedicineIds { get; set; }
        /// <summary>
        /// Time reads only this value; no getter here uses MeasurementTimeWithDate.
        /// </summary>
        public DateTime? MeasurementTime { get; set; }
        public DateTime? MeasurementTimeWithDate { get; set; }
        public string MinDiastolicComment { get; set; }
        public string MinPulseComment { get; set; }
        public string MinSystolicComment { get; set; }
        public int PatientId { get; set; }
        public string PulDateTime { get; set; }
        public int? Pulse { get; set; }
        public bool? RestIndicator { get; set; }
        public int Revision { get; set; }
        public int RevisionCount { get; set; }
        public string Source { get; set; }
        public double? StressLevel { get; set; }
        public string SysDateTime { get; set; }
        public int? SystemSerialNumber { get; set; }
        public int? Systolic { get; set; }
        public Enums.TimePeriod TimePeriod { get; set; }
        public DateTime? UpdatedDate { get; set; }
        public string UpdatedSource { get; set; }
        public int tempMeasurementID { get; set; }
        public string Date
        {
            // The short date pattern comes from the current thread culture, while Time below uses
            // English culture, so the two texts can follow different regional rules.
            get { return MeasurementDate.HasValue ? MeasurementDate.Value.ToShortDateString() : string.Empty; }
        }
        public string Time
        {
            // The pattern is fetched from GeneralMethods.TimeFormat() on each read and applied
            // with English culture, so the time's symbols, such as an AM or PM marker if the
            // pattern has one, do not follow the user's locale.
            get { return MeasurementTime.HasValue ? MeasurementTime.Value.ToString(GeneralMethods.TimeFormat(), GeneralDeclaration.englishCultureInfo) : string.Empty; }
        }
        /// <summary>
        /// The time period's text from the resources (PatientDetail_CHK_&lt;period&gt;), empty for none.
        /// </summary>
        public string TimePeriodCultured
        {
            get
            {
                // Only the four named periods map to a text; any other TimePeriod value falls to
                // the default branch and gives an empty string.
                switch (TimePeriod)
                {
                    case Enums.TimePeriod.Morning: return GeneralDeclaration.DisplayStringForMorning;
                    case Enums.TimePeriod.Daytime: return GeneralDeclaration.DisplayStringForDayTime;
                    case Enums.TimePeriod.Evening: return GeneralDeclaration.DisplayStringForEvening;
                    case Enums.TimePeriod.Night: return GeneralDeclaration.DisplayStringForNight;
                    default: return string.Empty;
                }
            }
        }
    }
}
