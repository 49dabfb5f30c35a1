/*
 * Stores a patient's glucose display unit and target range as plain settable properties, with
 * record fields such as Revision, IsDeleted and the dates alongside.
 */
using System;

namespace MilaBex.Core.Entity
{
    /// <summary>
    /// Glucose display unit and target range of a patient, in both units.
    /// </summary>
    public class GlucoseSettings
    {
        public DateTime? CreatedDate { get; set; }
        public DateTime? DeletedDate { get; set; }
        public string DisplayUnit { get; set; }
        public DateTime? GlobalTime { get; set; }
        public int GlucoseSettingID { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsNewRecord { get; set; }
        public int PatientId { get; set; }
        public int Revision { get; set; }
        public int RevisionCount { get; set; }
        public string Source { get; set; }
        /// <summary>
        /// Each bound is nullable and kept in both units as its own property. Nothing here converts
        /// between the units or checks that the start is below the end.
        /// </summary>
        public decimal? TargetEndValue_mgdl { get; set; }
        public decimal? TargetEndValue_mmol { get; set; }
        public decimal? TargetStartValue_mgdl { get; set; }
        public decimal? TargetStartValue_mmol { get; set; }
        public DateTime? UpdatedDate { get; set; }
        public string UpdatedSource { get; set; }
    }
}
