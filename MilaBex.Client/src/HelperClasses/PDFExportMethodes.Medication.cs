/*
 * Builds the medication part of a Telerik RadDocument for PDF export, and also loads a patient's
 * activity measurements for a date range. CreateMedicationDocument calls
 * populateMedicationGridData to turn the shared GeneralDeclaration.masterMedicationsForCurrentUser
 * list into export rows. If there are rows, it writes a count line and then has
 * CreateMedicationGridDocument append a seven-column table. If there are none, it writes a bold
 * heading and a message through SetNoMeasurementsFound instead. The shared medication list must be
 * filled before export, because the export reads it directly and never loads it itself.
 */
using MilaBex.Core;
using MilaBex.Core.Entity;
using MilaBex.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Telerik.Windows.Documents.Model;
namespace MilaBex.Client.HelperClasses
{
    public static partial class PDFExportMethodes
    {
        /// <summary>
        /// Loads master and child activity records for GeneralDeclaration.currentSelectedPatientId
        /// between the two dates. Convert.ToDateTime turns a null DateTime? into DateTime.MinValue,
        /// so a missing bound reaches the service as that minimum date.
        /// </summary>
        public static List<ASMeasurements> GetFilteredActivityData(DateTime? fromDate, DateTime? toDate)
        {
            List<ASMeasurements> ashistoryData = new List<ASMeasurements>();
            ASMeasurementService activityServiceObject = new ASMeasurementService();
            ashistoryData = activityServiceObject.GetAllMasterChildRecord(GeneralDeclaration.currentSelectedPatientId, Convert.ToDateTime(fromDate), Convert.ToDateTime(toDate));
            // An empty result and a null result are both returned as null rather than as an empty
            // list, so callers must check for null before they enumerate.
            if (ashistoryData != null && ashistoryData.Count > 0)
            {
                return ashistoryData;
            }
            return null;
        }
        /// <summary>
        /// Adds the medication content to the end of the given document and returns that same
        /// instance, so the caller may ignore the return value or chain on it.
        /// </summary>
        public static RadDocument CreateMedicationDocument(RadDocument document)
        {
            PDFExportMedications medicationMeasurements = null;

            medicationMeasurements = new PDFExportMedications();
            // The rows are taken once here and reused for both the empty check and the table, so
            // the count printed always matches the number of table rows.
            medicationMeasurements.MasterMedications = populateMedicationGridData();
            // New content is appended to the document's last section so it follows whatever
            // earlier export steps wrote. A section is created only when the document has none
            // yet.
            Section docSection = document.Sections.LastOrDefault();
            if (docSection == null)
            {
                docSection = new Section();
                document.Sections.Add(docSection);
            }
            // Any() is checked after the null check, but populateMedicationGridData returns an
            // empty list rather than null, so the empty case is the one that normally leads to the
            // else branch.
            if (medicationMeasurements.MasterMedications != null && medicationMeasurements.MasterMedications.Any())
            {
                Paragraph paragraph1 = new Paragraph();
                docSection.Blocks.Add(paragraph1);
                // A leading line-break span puts the count text on a fresh line below the previous
                // content in the same paragraph.
                paragraph1.Inlines.Add(new Span(Telerik.Windows.Documents.Layout.FormattingSymbolLayoutBox.LINE_BREAK));
                paragraph1.TextAlignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Left;

                Span span2 = new Span();
                // The text is the localized label, a space, the row count and a trailing space.
                // With three medications it reads "<label> 3 ". Application.Current.Resources
                // returns null for a missing key, so the key must be defined or ToString throws.
                span2.Text = Application.Current.Resources["Medication_TB_DataCount"].ToString() + " " + medicationMeasurements.MasterMedications.Count.ToString() + " ";
                // Grey (95, 95, 95) Verdana at size 10 matches the styling of the heading in the
                // empty branch, so both paths look alike apart from the bold weight.
                span2.ForeColor = System.Windows.Media.Color.FromRgb(95, 95, 95);
                span2.FontFamily = new System.Windows.Media.FontFamily("Verdana");
                span2.FontSize = 10;
                paragraph1.Inlines.Add(span2);

                // Passing true makes the table start with the grey header row. The table is
                // appended to the same last section, right after this count paragraph.
                CreateMedicationGridDocument(document, medicationMeasurements, true);
            }
            else
            {
                // In the empty case no table is created, only a bold section title followed by the
                // localized "nothing found" message.
                Paragraph paragraph1 = new Paragraph();
                docSection.Blocks.Add(paragraph1);
                paragraph1.Inlines.Add(new Span(Telerik.Windows.Documents.Layout.FormattingSymbolLayoutBox.LINE_BREAK));
                paragraph1.TextAlignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Left;

                Span span2 = new Span();
                span2.Text = Application.Current.Resources["PrintPDF_Medication"].ToString();
                span2.FontWeight = FontWeights.Bold;
                span2.ForeColor = System.Windows.Media.Color.FromRgb(95, 95, 95);
                span2.FontFamily = new System.Windows.Media.FontFamily("Verdana");
                span2.FontSize = 10;
                paragraph1.Inlines.Add(span2);

                // Uses the same section as the heading, so the message appears directly under it.
                SetNoMeasurementsFound(docSection, Application.Current.Resources["Medication_LB_Msg"].ToString());
            }
            return document;
        }
        /// <summary>
        /// Always returns a list, never null. When the shared medication list is null or empty, it
        /// sets GeneralDeclaration.IsRestIndicatorShow to true as a side effect, which other code
        /// may read after export.
        /// </summary>
        public static List<PDFExportMedicationData> populateMedicationGridData()
        {
            List<PDFExportMedicationData> masterMedication = new List<PDFExportMedicationData>();
            if (GeneralDeclaration.masterMedicationsForCurrentUser != null && GeneralDeclaration.masterMedicationsForCurrentUser.Count > 0)
            {
                // Copies the display fields one to one, keeping the source order.
                // HowTakenDisplayValue is stored under HowTaken, so the table shows the display
                // form and not a raw value.
                masterMedication = GeneralDeclaration.masterMedicationsForCurrentUser.Select(i => new PDFExportMedicationData()
                {
                    MedicationName = i.MedicationName,
                    StrengthDisplayValue = i.StrengthDisplayValue,
                    DoseDisplayValue = i.DoseDisplayValue,
                    HowTaken = i.HowTakenDisplayValue,
                    HowOftenTaken = i.HowOftenTaken,
                    ReasonForTaking = i.ReasonForTaking,
                    Note = i.Note
                }).ToList();
            }
            else
                GeneralDeclaration.IsRestIndicatorShow = true;
            return masterMedication;
        }
        /// <summary>
        /// Requires medicationMeasurements.MasterMedications to be non-null, since the foreach
        /// below enumerates it without a check. An empty list yields a table with only the header
        /// row, or with no rows when isShowColumnHeaders is false.
        /// </summary>
        public static void CreateMedicationGridDocument(RadDocument document, PDFExportMedications medicationMeasurements, bool isShowColumnHeaders = true)
        {
            // Repeats the section lookup, so this method also works when called on its own with a
            // document that has no sections.
            Section docSection = document.Sections.LastOrDefault();
            if (docSection == null)
            {
                docSection = new Section();
                document.Sections.Add(docSection);
            }

            Table table = new Table();
            // Every cell border is a single 1-unit line in grey (150, 150, 150).
            table.Borders = new TableBorders(new Border(1, BorderStyle.Single, System.Windows.Media.Color.FromRgb(150, 150, 150)));
            // The table is attached to the section before any rows are added. Rows added later are
            // still part of it, because the same Table object is changed in place.
            docSection.Blocks.Add(table);
            TableRow tableRow;



            // The header row gets a light grey (215, 215, 215) background and top vertical
            // alignment. Its padding differs from the body rows, whose padding is set to (2, 3, 2,
            // 3).
            if (isShowColumnHeaders)
            {
                tableRow = new TableRow();
                table.Rows.Add(tableRow);
                TableCell tableCell;

                tableCell = new TableCell();
                // Each column takes its alignment and preferred width from the matching
                // PDFExportMedications property. Header and body use the same properties, so the
                // columns line up; changing one column's property moves both its header and its
                // body cells.
                tableCell.TextAlignment = medicationMeasurements.MedicationName_Alignment;
                tableCell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                tableCell.VerticalAlignment = Telerik.Windows.Documents.Layout.RadVerticalAlignment.Top;
                // AddHeaderCellValue fills the cell with the column's header text from
                // PDFExportMedications. The cells are added in a fixed order: name, strength,
                // dose, how taken, how often, reason, note.
                AddHeaderCellValue(tableCell, medicationMeasurements.MedicationName_Header);
                tableCell.PreferredWidth = new TableWidthUnit(medicationMeasurements.MedicationName_Size);
                tableCell.Background = System.Windows.Media.Color.FromRgb(215, 215, 215);
                tableRow.Cells.Add(tableCell);

                tableCell = new TableCell();
                tableCell.TextAlignment = medicationMeasurements.StrengthDisplay_Alignment;
                tableCell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                tableCell.VerticalAlignment = Telerik.Windows.Documents.Layout.RadVerticalAlignment.Top;
                AddHeaderCellValue(tableCell, medicationMeasurements.StrengthDisplayValue_Header);
                tableCell.PreferredWidth = new TableWidthUnit(medicationMeasurements.StrengthDisplay_Size);
                tableCell.Background = System.Windows.Media.Color.FromRgb(215, 215, 215);
                tableRow.Cells.Add(tableCell);

                tableCell = new TableCell();
                tableCell.TextAlignment = medicationMeasurements.DoseDisplay_Alignment;
                tableCell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                tableCell.VerticalAlignment = Telerik.Windows.Documents.Layout.RadVerticalAlignment.Top;
                AddHeaderCellValue(tableCell, medicationMeasurements.DoseDisplayValue_Header);
                tableCell.PreferredWidth = new TableWidthUnit(medicationMeasurements.DoseDisplay_Size);
                tableCell.Background = System.Windows.Media.Color.FromRgb(215, 215, 215);
                tableRow.Cells.Add(tableCell);

                tableCell = new TableCell();
                tableCell.TextAlignment = medicationMeasurements.HowTaken_Alignment;
                tableCell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                tableCell.VerticalAlignment = Telerik.Windows.Documents.Layout.RadVerticalAlignment.Top;
                AddHeaderCellValue(tableCell, medicationMeasurements.HowTaken_Header);
                tableCell.PreferredWidth = new TableWidthUnit(medicationMeasurements.HowTaken_Size);
                tableCell.Background = System.Windows.Media.Color.FromRgb(215, 215, 215);
                tableRow.Cells.Add(tableCell);

                tableCell = new TableCell();
                tableCell.TextAlignment = medicationMeasurements.HowOftenTaken_Alignment;
                tableCell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                tableCell.VerticalAlignment = Telerik.Windows.Documents.Layout.RadVerticalAlignment.Top;
                AddHeaderCellValue(tableCell, medicationMeasurements.HowOftenTaken_Header);
                tableCell.PreferredWidth = new TableWidthUnit(medicationMeasurements.HowOftenTaken_Size);
                tableCell.Background = System.Windows.Media.Color.FromRgb(215, 215, 215);
                tableRow.Cells.Add(tableCell);

                tableCell = new TableCell();
                tableCell.TextAlignment = medicationMeasurements.ReasonForTaking_Alignment;
                tableCell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                tableCell.VerticalAlignment = Telerik.Windows.Documents.Layout.RadVerticalAlignment.Top;
                AddHeaderCellValue(tableCell, medicationMeasurements.ReasonForTaking_Header);
                tableCell.PreferredWidth = new TableWidthUnit(medicationMeasurements.ReasonForTaking_Size);
                tableCell.Background = System.Windows.Media.Color.FromRgb(215, 215, 215);
                tableRow.Cells.Add(tableCell);

                tableCell = new TableCell();
                tableCell.TextAlignment = medicationMeasurements.Note_Alignment;
                tableCell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                tableCell.VerticalAlignment = Telerik.Windows.Documents.Layout.RadVerticalAlignment.Top;
                AddHeaderCellValue(tableCell, medicationMeasurements.Note_Header);
                tableCell.PreferredWidth = new TableWidthUnit(medicationMeasurements.Note_Size);
                tableCell.Background = System.Windows.Media.Color.FromRgb(215, 215, 215);
                tableRow.Cells.Add(tableCell);
            }

            // One table row is written per medication, in list order, with the seven cells in the
            // same order as the header so each value falls under its title.
            foreach (PDFExportMedicationData measurement in medicationMeasurements.MasterMedications)
            {
                tableRow = new TableRow();
                table.Rows.Add(tableRow);
                TableCell tableCell;

                tableCell = new TableCell();
                tableCell.TextAlignment = medicationMeasurements.MedicationName_Alignment;
                tableCell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 3, 2, 3);
                // A null field becomes an empty string, so every cell still gets a value and each
                // row keeps all seven cells. This keeps the columns aligned even when data is
                // missing.
                AddCellValue(tableCell, (measurement.MedicationName != null) ? measurement.MedicationName.ToString() : string.Empty, false);
                tableCell.PreferredWidth = new TableWidthUnit(medicationMeasurements.MedicationName_Size);
                tableRow.Cells.Add(tableCell);

                // The remaining cells repeat the same pattern with their own column properties.
                // The false passed to AddCellValue is the same for every body cell.
                tableCell = new TableCell();
                tableCell.TextAlignment = medicationMeasurements.StrengthDisplay_Alignment;
                tableCell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 3, 2, 3);
                AddCellValue(tableCell, (measurement.StrengthDisplayValue != null) ? measurement.StrengthDisplayValue : string.Empty, false);
                tableCell.PreferredWidth = new TableWidthUnit(medicationMeasurements.StrengthDisplay_Size);
                tableRow.Cells.Add(tableCell);

                tableCell = new TableCell();
                tableCell.TextAlignment = medicationMeasurements.DoseDisplay_Alignment;
                tableCell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 3, 2, 3);
                AddCellValue(tableCell, (measurement.DoseDisplayValue != null) ? measurement.DoseDisplayValue : string.Empty, false);
                tableCell.PreferredWidth = new TableWidthUnit(medicationMeasurements.DoseDisplay_Size);
                tableRow.Cells.Add(tableCell);

                tableCell = new TableCell();
                tableCell.TextAlignment = medicationMeasurements.HowTaken_Alignment;
                tableCell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 3, 2, 3);
                AddCellValue(tableCell, (measurement.HowTaken != null) ? measurement.HowTaken : string.Empty, false);
                tableCell.PreferredWidth = new TableWidthUnit(medicationMeasurements.HowTaken_Size);
                tableRow.Cells.Add(tableCell);

                tableCell = new TableCell();
                tableCell.TextAlignment = medicationMeasurements.HowOftenTaken_Alignment;
                tableCell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 3, 2, 3);
                AddCellValue(tableCell, (measurement.HowOftenTaken != null) ? measurement.HowOftenTaken : string.Empty, false);
                tableCell.PreferredWidth = new TableWidthUnit(medicationMeasurements.HowOftenTaken_Size);
                tableRow.Cells.Add(tableCell);

                tableCell = new TableCell();
                tableCell.TextAlignment = medicationMeasurements.ReasonForTaking_Alignment;
                tableCell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 3, 2, 3);
                AddCellValue(tableCell, (measurement.ReasonForTaking != null) ? measurement.ReasonForTaking : string.Empty, false);
                tableCell.PreferredWidth = new TableWidthUnit(medicationMeasurements.ReasonForTaking_Size);
                tableRow.Cells.Add(tableCell);

                tableCell = new TableCell();
                tableCell.TextAlignment = medicationMeasurements.Note_Alignment;
                tableCell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 3, 2, 3);
                // The note is the last column. A new column needs a header cell above and a body
                // cell here at the same position, or the values will shift under the wrong titles.
                AddCellValue(tableCell, (measurement.Note != null) ? measurement.Note : string.Empty, false);
                tableCell.PreferredWidth = new TableWidthUnit(medicationMeasurements.Note_Size);
                tableRow.Cells.Add(tableCell);
            }
        }
    }
}
