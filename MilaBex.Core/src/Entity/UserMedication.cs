using System;

namespace MilaBex.Core.Entity
{
    /// <summary>
    /// Medication intake record of a patient; its details travel as JSON in JsonData.
    /// </summary>
    public class UserMedication
    {
        public bool IsDeleted { get; set; }
        public string JsonData { get; set; }
        public int MeasurementMedicationId { get; set; }
        public string MeasurementRecordIdentifier { get; set; }
        public UserMedicationJsonData UserJsonData { get; set; }
        public string UserRecordIdentifier { get; set; }
    }
}
