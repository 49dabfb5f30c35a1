/*
 * Builds a bordered measurement table in a Telerik RadDocument and appends it to the document's
 * last section. The content comes from a PDFExportMesurment object, which supplies the header
 * text, alignment and width for each column, plus the list of row data. CreateGridDocument reads
 * shared static state from GeneralDeclaration once: the current patient's user level and the
 * IsRestIndicatorShow flag. Those two flags decide which optional columns appear in the header row
 * and in every data row, so the cell counts stay in step. The header row is optional, and cell
 * text goes through AddHeaderCellValue and AddCellValue.
 */
namespace MilaBex.Client.HelperClasses
{
    #region ASSEMBLIES REQUIRED TO ACHIEVE THE FUNCTIONALIES OF THIS FILE
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using MilaBex.Core;
    using static MilaBex.Core.Enums;
    using MilaBex.Core.Entity;
    using MilaBex.Service;
    using Telerik.Windows.Documents.Model;
    using Telerik.Windows.Documents.Layout;
    #endregion

    /// <summary>
    /// HelperClass to export PDFDocument
    /// </summary>
    public static partial class PDFExportMethodes
    {
        /// <summary>
        /// Create Pdf for mesurment
        /// </summary>
        /// <param name="document">RadDocument data</param>
        /// <param name="measurmen">PDFExportMesurment data</param>
        /// <param name="isShowColumnHeaders">bool data</param>
        public static void CreateGridDocument(RadDocument document, PDFExportMesurment measurmen, bool isShowColumnHeaders = true)
        {
            // New tables are placed in the document's last existing section, after any content
            // already there. A document with no sections gets a fresh one, because the table needs
            // a section whose Blocks it can join.
            Section section = document.Sections.LastOrDefault();
            if (section == null)
            {
                section = new Section();

                document.Sections.Add(section);
            }

            Table table = new Table();
            // One border style, a 1-point single line in mid-gray (150, 150, 150), is set on the
            // table as a whole rather than on each cell.
            table.Borders = new TableBorders(new Border(1f, BorderStyle.Single, Color.FromRgb(150, 150, 150)));
            // The table is attached to the section while it is still empty. Rows added to
            // table.Rows afterwards are part of the document without any further step.
            section.Blocks.Add(table);

            ////Check the User Level
            var ifUserIsNormal = GeneralDeclaration.currentPatientDetails != null
                                && GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase);

            // ifUserIsNormal is true only when a current patient record exists and its UserLevel
            // string equals UserLevel.Advanced, ignoring case. This flag also requires
            // IsRestIndicatorShow, so a resting-indicator column can never appear without the
            // heart-disorder column.
            var ifUserIsNormalAndBPIndicatorIsShow = ifUserIsNormal && GeneralDeclaration.IsRestIndicatorShow;


            // These two variables are reused for every row and cell. Each block must assign a new
            // TableCell before setting properties, or it would change and re-add the previous
            // cell.
            TableRow row;
            TableCell cell;

            // When this is false, the table holds only data rows, and Comment_Header keeps
            // whatever value the caller gave it.
            if (isShowColumnHeaders)
            {
                row = new TableRow();
                table.Rows.Add(row);

                // Header cells share a gray background (215, 215, 215), top vertical alignment and
                // padding (2, 5, 2, 0). Only the alignment, text and width come from the
                // per-column settings.
                cell = new TableCell();
                cell.TextAlignment = measurmen.Date_Alignment;
                cell.Padding = new Padding(2, 5, 2, 0);
                cell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(cell, measurmen.Date_Header);
                // The width is cast to float for TableWidthUnit. Data cells read the same Size
                // field, so header and data columns get matching preferred widths.
                cell.PreferredWidth = new TableWidthUnit((float)measurmen.Date_Size);
                cell.Background = Color.FromRgb(215, 215, 215);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.TextAlignment = measurmen.Time_Alignment;
                cell.VerticalAlignment = RadVerticalAlignment.Top;
                cell.Padding = new Padding(2, 5, 2, 0);
                AddHeaderCellValue(cell, measurmen.Time_Header);
                cell.PreferredWidth = new TableWidthUnit((float)measurmen.Time_Size);
                cell.Background = Color.FromRgb(215, 215, 215);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.TextAlignment = measurmen.DayDuration_Alignment;
                cell.VerticalAlignment = RadVerticalAlignment.Top;
                cell.Padding = new Padding(2, 5, 2, 0);
                AddHeaderCellValue(cell, measurmen.DayDuration_Header);
                cell.PreferredWidth = new TableWidthUnit((float)measurmen.DayDuration_Size);
                cell.Background = Color.FromRgb(215, 215, 215);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.TextAlignment = measurmen.Systolic_Alignment;
                cell.VerticalAlignment = RadVerticalAlignment.Top;
                cell.Padding = new Padding(2, 5, 2, 0);
                AddHeaderCellValue(cell, measurmen.Systolic_Header);
                cell.PreferredWidth = new TableWidthUnit((float)measurmen.Systolic_Size);
                cell.Background = Color.FromRgb(215, 215, 215);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.TextAlignment = measurmen.Diastolic_Alignment;
                cell.VerticalAlignment = RadVerticalAlignment.Top;
                cell.Padding = new Padding(2, 5, 2, 0);
                AddHeaderCellValue(cell, measurmen.Diastolic_Header);
                cell.PreferredWidth = new TableWidthUnit((float)measurmen.Diastolic_Size);
                cell.Background = Color.FromRgb(215, 215, 215);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.TextAlignment = measurmen.Pulse_Alignment;
                cell.VerticalAlignment = RadVerticalAlignment.Top;
                cell.Padding = new Padding(2, 5, 2, 0);
                AddHeaderCellValue(cell, measurmen.Pulse_Header);
                cell.PreferredWidth = new TableWidthUnit((float)measurmen.Pulse_Size);
                cell.Background = Color.FromRgb(215, 215, 215);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.TextAlignment = measurmen.MAD_Alignment;
                cell.VerticalAlignment = RadVerticalAlignment.Top;
                cell.Padding = new Padding(2, 5, 2, 0);
                AddHeaderCellValue(cell, measurmen.MAD_Header);
                cell.PreferredWidth = new TableWidthUnit((float)measurmen.MAD_Size);
                cell.Background = Color.FromRgb(215, 215, 215);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.TextAlignment = measurmen.ImageForWHO_Alignment;
                cell.VerticalAlignment = RadVerticalAlignment.Top;
                cell.Padding = new Padding(2, 5, 2, 0);
                AddHeaderCellValue(cell, measurmen.ImageForWHO_Header);
                cell.PreferredWidth = new TableWidthUnit((float)measurmen.ImageForWHO_Size);
                cell.Background = Color.FromRgb(215, 215, 215);
                row.Cells.Add(cell);
                ////Shows only for advanced user level
                if (ifUserIsNormal)
                {
                    //add heartdisorder column for advanced user level
                    cell = new TableCell();
                    // The column order is Date, Time, DayDuration, Systolic, Diastolic, Pulse, MAD
                    // and ImageForWHO, then the optional HeartDisorder and RestingIndicator, then
                    // ImageForIsManually, IncludeInGraph and Comment. That gives 11 columns by
                    // default, 12 for an Advanced user, and 13 when IsRestIndicatorShow is also
                    // set.
                    cell.TextAlignment = measurmen.HeartDisorder_Alignment;
                    cell.VerticalAlignment = RadVerticalAlignment.Top;
                    cell.Padding = new Padding(2, 5, 2, 0);
                    AddHeaderCellValue(cell, measurmen.HeartDisorder_Header);
                    cell.PreferredWidth = new TableWidthUnit((float)measurmen.HeartDisorder_Size);
                    cell.Background = Color.FromRgb(215, 215, 215);
                    row.Cells.Add(cell);
                }
                //Shows only for advanced user level
                if (ifUserIsNormalAndBPIndicatorIsShow)
                {
                    // This header cell must use the same condition as the matching data cell
                    // below. Otherwise the header and data rows would have different cell counts.
                    cell = new TableCell();
                    cell.TextAlignment = measurmen.RestingIndicator_Alignment;
                    cell.VerticalAlignment = RadVerticalAlignment.Top;
                    cell.Padding = new Padding(2, 5, 2, 0);
                    AddHeaderCellValue(cell, measurmen.RestingIndicator_Header);
                    cell.PreferredWidth = new TableWidthUnit((float)measurmen.RestingIndicator_Size);
                    cell.Background = Color.FromRgb(215, 215, 215);
                    row.Cells.Add(cell);
                }
                cell = new TableCell();
                cell.TextAlignment = measurmen.ImageForIsManually_Alignment;
                cell.VerticalAlignment = RadVerticalAlignment.Top;
                cell.Padding = new Padding(2, 5, 2, 0);
                AddHeaderCellValue(cell, measurmen.ImageForIsManually_Header);
                cell.PreferredWidth = new TableWidthUnit((float)measurmen.ImageForIsManually_Size);
                cell.Background = Color.FromRgb(215, 215, 215);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.TextAlignment = measurmen.IncludeInGraph_Alignment;
                cell.VerticalAlignment = RadVerticalAlignment.Top;
                cell.Padding = new Padding(2, 5, 2, 0);
                AddHeaderCellValue(cell, measurmen.IncludeInGraph_Header);
                cell.PreferredWidth = new TableWidthUnit((float)measurmen.IncludeInGraph_Size);
                cell.Background = Color.FromRgb(215, 215, 215);
                row.Cells.Add(cell);
                // The user level is read again here rather than through ifUserIsNormal. The result
                // is written back onto the caller's measurmen object, replacing any Comment_Header
                // it already held.
                if (GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    // The header text is looked up in application resources: Scale_PDF_Comment for
                    // Advanced users, and Scale_DG_CommentBasic for any other level.
                    measurmen.Comment_Header = Application.Current.Resources["Scale_PDF_Comment"].ToString();
                }
                else
                {
                    measurmen.Comment_Header = Application.Current.Resources["Scale_DG_CommentBasic"].ToString();
                }
                // Comment is always the last column, whichever optional columns are present.
                cell = new TableCell();
                cell.TextAlignment = measurmen.Comment_Alignment;
                cell.VerticalAlignment = RadVerticalAlignment.Top;
                cell.Padding = new Padding(2, 5, 2, 0);
                AddHeaderCellValue(cell, measurmen.Comment_Header);
                cell.PreferredWidth = new TableWidthUnit((float)measurmen.Comment_Size);
                cell.Background = Color.FromRgb(215, 215, 215);
                row.Cells.Add(cell);
            }

            // Each entry in Measurments produces one table row, in list order. An empty list
            // leaves only the header row, or an empty table when headers are off. Measurments must
            // not be null, because foreach would throw.
            foreach (PDFExportMesurmentData data in measurmen.Measurments)
            {
                row = new TableRow();
                table.Rows.Add(row);

                // Data cells get no background and no vertical alignment. They keep only the
                // alignment and width of their column.
                cell = new TableCell();
                cell.TextAlignment = measurmen.Date_Alignment;
                // The text columns Date, Time and DayDuration have padding (2, 5, 0, 0), space on
                // the left. The numeric columns below use (0, 5, 2, 0), which moves that space to
                // the right.
                cell.Padding = new Padding(2, 5, 0, 0);
                // A missing value becomes an empty string, so the cell is still created and the
                // row keeps its full column count. For example, a null Date gives an empty first
                // cell rather than a row that is one cell short.
                AddCellValue(cell, data.Date != null ? data.Date.ToString() : string.Empty);
                cell.PreferredWidth = new TableWidthUnit((float)measurmen.Date_Size);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.TextAlignment = measurmen.Time_Alignment;
                cell.Padding = new Padding(2, 5, 0, 0);
                AddCellValue(cell, data.Time != null ? data.Time.ToString() : string.Empty);
                cell.PreferredWidth = new TableWidthUnit((float)measurmen.Time_Size);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.TextAlignment = measurmen.DayDuration_Alignment;
                cell.Padding = new Padding(2, 5, 0, 0);
                AddCellValue(cell, data.DayDuration != null ? data.DayDuration.ToString() : string.Empty);
                cell.PreferredWidth = new TableWidthUnit((float)measurmen.DayDuration_Size);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.TextAlignment = measurmen.Systolic_Alignment;
                cell.Padding = new Padding(0, 5, 2, 0);
                // Systolic, Diastolic, Pulse and MAD are nullable and checked with HasValue. A
                // reading of 120 prints as "120", and a missing reading gives an empty cell.
                AddCellValue(cell, data.Systolic.HasValue ? data.Systolic.ToString() : string.Empty);
                cell.PreferredWidth = new TableWidthUnit((float)measurmen.Systolic_Size);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.TextAlignment = measurmen.Diastolic_Alignment;
                cell.Padding = new Padding(0, 5, 2, 0);
                AddCellValue(cell, data.Diastolic.HasValue ? data.Diastolic.ToString() : string.Empty);
                cell.PreferredWidth = new TableWidthUnit((float)measurmen.Diastolic_Size);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.TextAlignment = measurmen.Pulse_Alignment;
                cell.Padding = new Padding(0, 5, 2, 0);
                AddCellValue(cell, data.Pulse.HasValue ? data.Pulse.ToString() : string.Empty);
                cell.PreferredWidth = new TableWidthUnit((float)measurmen.Pulse_Size);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.TextAlignment = measurmen.MAD_Alignment;
                cell.Padding = new Padding(0, 5, 2, 0);
                AddCellValue(cell, data.MAD.HasValue ? data.MAD.ToString() : string.Empty);
                cell.PreferredWidth = new TableWidthUnit((float)measurmen.MAD_Size);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.TextAlignment = measurmen.ImageForWHO_Alignment;
                // ImageForWHO, HeartDisorder and RestingIndicator cells use padding (2, 0, 0, 0).
                // Unlike the text cells, they have no top padding.
                cell.Padding = new Padding(2, 0, 0, 0);
                // Unlike the text columns, this call passes the column name as a third argument to
                // AddCellValue. The same is done for HeartDisorder, RestingIndicator,
                // ImageForIsManually and IncludeInGraph.
                AddCellValue(cell, data.ImageForWHO.ToString(), "ImageForWHO");
                cell.PreferredWidth = new TableWidthUnit((float)measurmen.ImageForWHO_Size);
                row.Cells.Add(cell);
                //Shows only for advanced user level
                if (ifUserIsNormal)
                {
                    // The condition matches the header block exactly, so this cell lines up under
                    // the HeartDisorder header.
                    cell = new TableCell();
                    cell.TextAlignment = measurmen.HeartDisorder_Alignment;
                    cell.Padding = new Padding(2, 0, 0, 0);
                    // A null HeartDisorder is passed as an empty string, but it is still tagged
                    // with its column name.
                    AddCellValue(cell, data.HeartDisorder.HasValue ? data.HeartDisorder.ToString() : string.Empty, "HeartDisorder");
                    cell.PreferredWidth = new TableWidthUnit((float)measurmen.HeartDisorder_Size);
                    row.Cells.Add(cell);
                }
                //Shows only for advanced user level
                if (ifUserIsNormalAndBPIndicatorIsShow)
                {
                    // This cell is added only when the resting-indicator header was also added,
                    // keeping this column under its own header.
                    cell = new TableCell();
                    cell.TextAlignment = measurmen.RestingIndicator_Alignment;
                    cell.Padding = new Padding(2, 0, 0, 0);
                    AddCellValue(cell, data.RestingIndicator.HasValue ? data.RestingIndicator.ToString() : string.Empty, "RestingIndicator");
                    cell.PreferredWidth = new TableWidthUnit((float)measurmen.RestingIndicator_Size);
                    row.Cells.Add(cell);
                }
                cell = new TableCell();
                cell.TextAlignment = measurmen.ImageForIsManually_Alignment;
                // ImageForIsManually and IncludeInGraph also pass a column name, but they use the
                // text-style padding with a top padding of 5.
                cell.Padding = new Padding(2, 5, 0, 0);
                AddCellValue(cell, data.ImageForIsManually != null ? data.ImageForIsManually.ToString() : string.Empty, "ImageForIsManually");
                cell.PreferredWidth = new TableWidthUnit((float)measurmen.ImageForIsManually_Size);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.TextAlignment = measurmen.IncludeInGraph_Alignment;
                cell.Padding = new Padding(2, 5, 0, 0);
                // IncludeInGraph falls back to an empty string when null, the same way as the
                // other reference-typed values.
                AddCellValue(cell, data.IncludeInGraph != null ? data.IncludeInGraph.ToString() : string.Empty, "IncludeInGraph");
                cell.PreferredWidth = new TableWidthUnit((float)measurmen.IncludeInGraph_Size);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.TextAlignment = measurmen.Comment_Alignment;
                cell.Padding = new Padding(2, 5, 0, 0);
                // The comment text is written as is. Its width comes from Comment_Size, which is
                // set the same way with or without a header row.
                AddCellValue(cell, data.Comment != null ? data.Comment.ToString() : string.Empty);
                cell.PreferredWidth = new TableWidthUnit((float)measurmen.Comment_Size);
                row.Cells.Add(cell);
            }
        }

    }
}
