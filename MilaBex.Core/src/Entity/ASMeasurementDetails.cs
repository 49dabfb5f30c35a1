/*
 * Holds one activity-sensor measurement row for a patient, with stored values plus read-only
 * properties that turn them into display text. Durations are treated as seconds and shown as hh:mm
 * strings, the optional time is formatted with a pattern from GeneralMethods.TimeFormat() in
 * English culture, and the two manual-entry flags drive an icon and a tooltip. None of the derived
 * properties change state, and each recomputes from the current field values on every access.
 */
using System;
using System.Collections.Generic;

namespace MilaBex.Core.Entity
{
    public class ASMeasurementDetails
    {
        #region Entity Properties
        public int ASMeasurementDetailID { get; set; }
        public int ASMeasurementId { get; set; }
        public int PatientID { get; set; }
        public DateTime MeasurementDate { get; set; } // DateTime
        public DateTime? MeasurementTime { get; set; } // DateTime
        public DateTime? MeasurementTimeWithDate { get; set; } // DateTime
        public int? NormalDuration { get; set; } // int
        public int? IntensiveDuration { get; set; } // int
        public int? StepWalked { get; set; } // int
        public int? StepRun { get; set; } // int
        public int? DeviceId { get; set; } // int
        public DateTime CreatedDate { get; set;}
        public DateTime? UpdatedDate { get; set; }
        public int Revision { get; set; }
        public DateTime? DeletedDate { get; set; } 
        public bool IsDeleted { get; set; } 
        public bool CheckAll { get; set; }
        public bool IsAddedManually { get; set; }
        public bool IsUpdatedManually { get; set; }
        public bool IsAddMode { get; set; }
        public bool IncludeInGraph { get; set; }
        public string Comment { get; set; }
        public bool IsChecked { get; set; }
        public string CommentWithMedication { get; set; }
        public List<int> MedicationIds { get; set; }
        public int? StrideWalkCm { get; set; }
        public int? StrideRunCm { get; set; }
        public DateTime? GlobalTime { get; set; }
        public int RevisionCount { get; set; }
        public bool IsNewRecord { get; set; }
        public string DeviceName { get; set; }
        public System.Guid OldRecordIdentifier { get; set; }
        public string Source { get; set; }
        /// <summary>
        /// Backing field with no initializer, so the list stays null until a caller assigns it.
        /// </summary>
        List<MeasurementMedicationRef> _MeasurementMedicationRefToInsert;
        public List<MeasurementMedicationRef> MeasurementMedicationRefToInsert { get { return _MeasurementMedicationRefToInsert; } set { _MeasurementMedicationRefToInsert = value; } }
        public string UpdatedSource { get; set; }
        public string ASMeasurementSource { get; set; }
        public int ASMeasurementOldId { get; set; }
        #endregion

        /// <summary>
        /// Formats with the current thread culture's short date pattern, unlike Time, which fixes
        /// English culture.
        /// </summary>
        public string Date { get { return MeasurementDate.ToShortDateString(); } }

        // If Normal duration is zero then return Zero else convert the value and return it.
        public string ConvertedTotalNormalDuration
        {
            get
            {
                if (NormalDuration != 0)
                {
                    // The value is read as seconds, e.g. 3725 becomes 1 h 2 min 5 s and prints
                    // "01:02"; hh shows only the hours component, so 90000 seconds (1 day 1 h)
                    // prints "01:00".
                    TimeSpan result = TimeSpan.FromSeconds(Convert.ToDouble(NormalDuration));
                    return result.ToString(@"hh\:mm");
                }
                else
                return "0";
            }
        }

        // If Intensive duration is zero then return Zero else convert the value and return it.
        public string ConvertedTotalIntensiveDuration
        {
            get
            {
                // Same rules as the normal duration: null prints "00:00", zero prints "0", and
                // leftover seconds are dropped.
                if (IntensiveDuration != 0)
                {
                    TimeSpan result = TimeSpan.FromSeconds(Convert.ToDouble(IntensiveDuration));
                    return result.ToString(@"hh\:mm");
                }
                else
                return "0";
            }
        }

        public string Time
        {
            // Returns an empty string when no time is set, so a missing time shows as blank.
            get { return MeasurementTime.HasValue ? MeasurementTime.Value.ToString(GeneralMethods.TimeFormat(), GeneralDeclaration.englishCultureInfo) : string.Empty; }
        }

        public bool ShowImageForIsManualy
        {
            get
            {
                // True when the row was added or edited by hand, so either flag alone shows the
                // marker.
                if (IsUpdatedManually || IsAddedManually)
                    return true;
                else
                    return false;
            }
        }
        public string ToolTipForIsManualy
        {
            get
            {
                // Updated is checked first, so a row that was both added and later updated
                // manually gets the updated tooltip.
                if (IsUpdatedManually)
                    return GeneralDeclaration.ToolTipForManuallyUpdated;
                else if (IsAddedManually)
                    return GeneralDeclaration.ToolTipForManuallyAdded;
                else
                    return string.Empty;
            }
        }

        public decimal? DailyCalConsumption { get; set; }
    }
}
