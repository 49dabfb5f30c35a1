namespace MilaBex.Core.Entity
{
    /// <summary>
    /// One medication row of the PDF export, as display texts.
    /// </summary>
    public class PDFExportMedicationData
    {
        public string MedicationName { get; set; }
        public string StrengthDisplayValue { get; set; }
        public string DoseDisplayValue { get; set; }
        public string HowTaken { get; set; }
        public string HowOftenTaken { get; set; }
        public string ReasonForTaking { get; set; }
        public string Note { get; set; }
    }
}
