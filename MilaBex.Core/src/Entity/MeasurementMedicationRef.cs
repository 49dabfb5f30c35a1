/*
 * Holds one medication link as plain auto-properties with no logic of its own. Each measurement
 * kind has a nullable id paired with a RecordSource string, and the medication is named by
 * MedicationId plus copies of its name, dose and unit. The activity repository fills
 * ASMeasurementDetailId alone when it asks MedicationRepository to delete links, and it fills the
 * id and Source when it inserts them.
 */
using System;

namespace MilaBex.Core.Entity
{
    /// <summary>
    /// Link of a medication to one measurement; only the id of the measurement kind it belongs to
    /// is set.
    /// </summary>
    public class MeasurementMedicationRef
    {
        public int? ASMeasurementDetailId { get; set; }
        public string ASMeasurementDetailsRecordSource { get; set; }
        public int? BPMeasurementId { get; set; }
        public string BPMeasurementsRecordSource { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime? DeletedDate { get; set; }
        public decimal Dose { get; set; }
        public string DoseDisplayValueOnly { get; set; }
        public string DoseUnit { get; set; }
        public DateTime? GlobalTime { get; set; }
        public int? GlucoseMeasurementId { get; set; }
        public string GlucoseMeasurementRecordSource { get; set; }
        public string HowOftenTaken { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsNewRecord { get; set; }
        public int MeasurementMedicationRefId { get; set; }
        public int MedicationId { get; set; }
        public string MedicationName { get; set; }
        public string MedicationRecordSource { get; set; }
        public int? POMeasurementID { get; set; }
        public string POMeasurementRecordSource { get; set; }
        /// <summary>
        /// When several links are inserted for one activity detail, only the PatientId of the first
        /// entry picks the identity counter used for all of them.
        /// </summary>
        public int PatientId { get; set; }
        public int? PulseMeasurementID { get; set; }
        public string PulseMeasurementRecordSource { get; set; }
        public string PulseOximeterRecordSource { get; set; }
        public int Revision { get; set; }
        public int RevisionCount { get; set; }
        public int? ScaleMeasurementId { get; set; }
        public string ScaleMeasurementRecordSource { get; set; }
        public int? SleepMasterId { get; set; }
        public string SleepMasterRecordSource { get; set; }
        /// <summary>
        /// On insert, the activity repository overwrites Source with the result of
        /// GeneralMethods.GenerateSource, so any value a caller put here is replaced.
        /// </summary>
        public string Source { get; set; }
        public int? TemperatureMeasurementID { get; set; }
        public string TemperatureMeasurementRecordSource { get; set; }
        public DateTime? UpdatedDate { get; set; }
        public string UpdatedSource { get; set; }
    }
}
