/*
 * Holds one list entry as plain settable properties with no logic; dose and strength are decimals,
 * while how often, reason, type and unit are free strings.
 */
using System;

namespace MilaBex.Core.Entity
{
    /// <summary>
    /// Medication name list entry used for suggestions.
    /// </summary>
    public class MedicationMaster
    {
        /// <summary>
        /// CreatedDate is not nullable, so an entry that is never given one carries
        /// DateTime.MinValue.
        /// </summary>
        public DateTime CreatedDate { get; set; }
        public DateTime? DeletedDate { get; set; }
        public decimal Dose { get; set; }
        public DateTime? GlobalTime { get; set; }
        public string HowOften { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsUpdated { get; set; }
        public int MedicationId { get; set; }
        public string MedicationName { get; set; }
        public int PatientId { get; set; }
        public string Reason { get; set; }
        public int Revision { get; set; }
        public int RevisionCount { get; set; }
        public decimal Strength { get; set; }
        public string Type { get; set; }
        public string Unit { get; set; }
        public DateTime? UpdatedDate { get; set; }
    }
}
