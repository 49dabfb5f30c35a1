/*
 * Holds one pulse measurement record and derives its display values. The raw fields are plain
 * stored values. The computed properties format the date, start time, end time and duration, and
 * pick either the average pulse or the resting heart rate according to Type, along with a matching
 * icon path. The time strings depend on the shared GeneralDeclaration.settings.Is24Hours flag,
 * which is read on every access. Changing that flag therefore changes what bound views show
 * without modifying the record itself.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace MilaBex.Core.Entity
{
    public class PulseMeasurements
    {
        public int PulseMeasurementID { get; set; }
        public int PatientId { get; set; }
        public DateTime MeasurementDate { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public int PulseMin { get; set; }
        public int PulseMax { get; set; }
        public int PulseAverage { get; set; }
        public int RestingHeartRate { get; set; }
        /// <summary>
        /// Compared against Enums.PUMeasurementType values to choose which pulse figure and which
        /// icon the computed properties return.
        /// </summary>
        public int Type { get; set; }
        public string PulseRawData { get; set; }
        /// <summary>
        /// Read as a count of minutes by ConvertedDuration.
        /// </summary>
        public int Duration { get; set; }
        public string Comment { get; set; }
        public bool IncludeInGraph { get; set; }
        public bool IsAddedManually { get; set; }
        public bool IsUpdatedManually { get; set; }
        public int? DeviceId { get; set; }
        public DateTime? CreatedDate { get; set; }
        public DateTime? UpdatedDate { get; set; }
        public DateTime? DeletedDate { get; set; }
        public int Revision { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime? GlobalTime { get; set; }
        public bool IsNewRecord { get; set; }
        public string Source { get; set; }
        public string UpdatedSource { get; set; }
        public int DeviceClientRelationshipId { get; set; }
        public string CommentWithMedication { get; set; }
        public DateTime? MeasurementTime { get; set; }
        public DateTime? MeasurementTimeWithDate { get; set; }
        public int DeviceClassDurationSettingId { get; set; }
        public List<int> MedicineIds { get; set; }
        public int IncludeInGraphValue { get; set; }
        public bool CheckAll { get; set; }
        public bool IsAddMode { get; set; }
        public bool? HeartRhythmDisturbance { get; set; }
        public bool? RestIndicator { get; set; }
        public List<MeasurementMedicationRef> MeasurementMedicationRefToInsert { get; set; }
        public int RevisionCount { get; set; }
        public Guid OldRecordIdentifier { get; set; }
        public string DeviceDuration { get; set; }
        public string DeviceName { get; set; }
        public int tempMeasurementID { get; set; }
        public List<PulseMeasurements> AllData { get; set; }

        public string ConvertedMeasurementDate
        {
            get
            {
                    // Uses the current culture's short date pattern, so the text can differ
                    // between machines.
                    return MeasurementDate.ToShortDateString();
                
            }

        }
        public string ConvertedStartTime
        {
            get
            {
                // In 12-hour mode the invariant culture keeps the AM/PM marker in English, so
                // 14:05 becomes 02:05 PM.
                if (!GeneralDeclaration.settings.Is24Hours)
                {

                    return StartTime.ToString("hh:mm tt", CultureInfo.InvariantCulture);

                }
                else
                {
                    if (GeneralDeclaration.settings.Is24Hours)
                    {
                        // The quoted colon is literal, so the current culture's time separator is
                        // not substituted and 14:05 stays 14:05.
                        return StartTime.ToString("HH':'mm");
                    }

                }
                return "0";
            }
        }
        public string ConvertedEndTime
        {
            get
            {
                if (!GeneralDeclaration.settings.Is24Hours)
                {

                    // Same 12-hour formatting as ConvertedStartTime, applied to EndTime.
                    return EndTime.ToString("hh:mm tt", CultureInfo.InvariantCulture);

                }
                else
                {
                    if (GeneralDeclaration.settings.Is24Hours)
                    {
                        // Same 24-hour formatting as ConvertedStartTime, applied to EndTime.
                        return EndTime.ToString("HH':'mm");
                    }
                }
                return "0";

            }
        }

        public string ConvertedDuration
        {
            get
            {

                // A zero Duration returns the fixed string, which is what the formatted branch
                // would also print for TimeSpan.Zero.
                if (Duration != 0)
                {
                    TimeSpan t = TimeSpan.FromMinutes(Duration);
                    // hh is the hours component only, so 90 minutes gives 01:30, while 1500
                    // minutes (25 hours) gives 01:00 because the day part is dropped.
                    return t.ToString(@"hh\:mm");
                }
                else
                {
                    return "00:00";
                }

            }
        }
        public int PulseAverageOrRestingHeartRate
        {
            get
            {
                // Only the PulseAverage and RHR types map to a stored value, and any other Type
                // returns 0.
                if (Type == (int)Enums.PUMeasurementType.PulseAverage)
                {
                    return PulseAverage;
                }
                else if (Type == (int)Enums.PUMeasurementType.RHR)
                {
                    return RestingHeartRate;

                }
                else
                {
                    return 0;
                }
            }
        }
        public string PulseAverageOrRestingHeartRateImage
        {
            get
            {
                // Relative image paths for the two known types, and any other Type gets an empty
                // string.
                if (Type == (int)Enums.PUMeasurementType.PulseAverage)
                {
                    return "/Images\\pc_toggle_activity-pulse-grey.png";
                }
                else if (Type == (int)Enums.PUMeasurementType.RHR)
                {
                    return "/Images\\pc_toggle_rhr-grey.png";

                }
                else
                {
                    return "";
                }
            }
        }



    }
}
