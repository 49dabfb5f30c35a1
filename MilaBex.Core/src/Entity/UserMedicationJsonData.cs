/*
 * Holds the record's details as plain settable properties with no logic. The medication, the
 * measurement, the user and the record itself are referred to by string identifiers rather than
 * int ids, and the taken date and taken time are separate nullable values.
 */
using System;

namespace MilaBex.Core.Entity
{
    /// <summary>
    /// Details of a UserMedication record, stored as JSON.
    /// </summary>
    public class UserMedicationJsonData
    {
        public decimal Dose { get; set; }
        public string DoseUnit { get; set; }
        public string HowOftenTaken { get; set; }
        public bool IsDeleted { get; set; }
        public string MeasurementRecordIdentifier { get; set; }
        public string MedicationName { get; set; }
        public string MedicationRecordIdentifier { get; set; }
        public DateTime? MedicationTakenDate { get; set; }
        public DateTime? MedicationTakenTime { get; set; }
        public string RecordIdentifier { get; set; }
        public decimal Strength { get; set; }
        public string StrengthUnit { get; set; }
        public string UserRecordIdentifier { get; set; }
        public bool isAssociatedWithMeasurement { get; set; }
    }
}
