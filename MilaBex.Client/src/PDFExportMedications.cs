/*
 * Holds the layout for a medication table in a PDF export: a header text, a width and a text
 * alignment for each of seven columns, plus the list of rows to print. The constructor fills the
 * headers from localized application resources, sets fixed widths, left-aligns every column and
 * starts an empty row list. Callers construct it, may override any setting afterwards, then add
 * PDFExportMedicationData entries to MasterMedications.
 */
using System.Collections.Generic;
using MilaBex.Core.Entity;
using System.Windows;
using Telerik.Windows.Documents;
using Telerik.Windows.Documents.Layout;

namespace MilaBex.Client
{
    public class PDFExportMedications
    {
        /// <summary>
        /// Header texts are read once in the constructor, so a later change to the resources only
        /// shows up in a new instance.
        /// </summary>
        public string MedicationName_Header { get; set; }
        public string StrengthDisplayValue_Header { get; set; }
        public string DoseDisplayValue_Header { get; set; }
        public string HowTaken_Header { get; set; }
        public string HowOftenTaken_Header { get; set; }
        public string ReasonForTaking_Header { get; set; }
        public string Note_Header { get; set; }

        /// <summary>
        /// Column widths; the constructor defaults add up to 840 for the seven columns, a total to
        /// keep in mind before widening one of them.
        /// </summary>
        public int MedicationName_Size { get; set; }
        public int StrengthDisplay_Size { get; set; }
        public int DoseDisplay_Size { get; set; }
        public int HowTaken_Size { get; set; }
        public int HowOftenTaken_Size { get; set; }
        public int ReasonForTaking_Size { get; set; }
        public int Note_Size { get; set; }

        public RadTextAlignment MedicationName_Alignment { get; set; }
        public RadTextAlignment StrengthDisplay_Alignment { get; set; }
        public RadTextAlignment DoseDisplay_Alignment { get; set; }
        public RadTextAlignment HowTaken_Alignment { get; set; }
        public RadTextAlignment HowOftenTaken_Alignment { get; set; }
        public RadTextAlignment ReasonForTaking_Alignment { get; set; }
        public RadTextAlignment Note_Alignment { get; set; }

        /// <summary>
        /// Rows to print, one per entry; starts empty and is filled by the caller.
        /// </summary>
        public List<PDFExportMedicationData> MasterMedications { get; set; }

        public PDFExportMedications()
        {
            // Each resource key must exist, because the value found is turned into text with
            // ToString; the same holds for the six lookups below.
            MedicationName_Header = Application.Current.Resources["Medication_PDF_MedicationName"].ToString();
            StrengthDisplayValue_Header = Application.Current.Resources["Medication_PDF_Strength"].ToString();
            DoseDisplayValue_Header = Application.Current.Resources["Medication_PDF_Dose"].ToString();
            HowTaken_Header = Application.Current.Resources["Medication_PDF_HowTaken"].ToString();
            HowOftenTaken_Header = Application.Current.Resources["Medication_PDF_HowOftenTaken"].ToString();
            ReasonForTaking_Header = Application.Current.Resources["Medication_PDF_ReasonForTaking"].ToString();
            Note_Header = Application.Current.Resources["Medication_PDF_Note"].ToString();

            MedicationName_Size = 140;
            StrengthDisplay_Size = 120;
            DoseDisplay_Size = 90;
            HowTaken_Size = 90;
            HowOftenTaken_Size = 130;
            ReasonForTaking_Size = 130;
            Note_Size = 140;

            MedicationName_Alignment = RadTextAlignment.Left;
            StrengthDisplay_Alignment = RadTextAlignment.Left;
            DoseDisplay_Alignment = RadTextAlignment.Left;
            HowTaken_Alignment = RadTextAlignment.Left;
            HowOftenTaken_Alignment = RadTextAlignment.Left;
            ReasonForTaking_Alignment = RadTextAlignment.Left;
            Note_Alignment = RadTextAlignment.Left;

            MasterMedications = new List<PDFExportMedicationData>();
        }
    }
}
