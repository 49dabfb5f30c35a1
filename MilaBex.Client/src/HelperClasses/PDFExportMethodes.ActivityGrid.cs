/*
 * Builds one bordered table of activity measurements and appends it to the last section of a
 * Telerik RadDocument, creating a section first if the document has none. Each call adds a new
 * table, so calling it several times on the same document stacks tables in one section. An
 * optional grey header row and a thin spacer come first. Then each master entry that has detail
 * records adds its own totals row, a grey sub-header row, one row per detail record, and a taller
 * spacer before the next group. Every layout choice (alignment, preferred width, header text) is
 * read from the passed settings object, and cell content goes through the AddHeaderCellValue,
 * AddCellValue and AddCellImage helpers.
 */
using System;
using System.Linq;
using System.Windows.Media;
using MilaBex.Core.Entity;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model;
using Border = Telerik.Windows.Documents.Model.Border;

namespace MilaBex.Client.HelperClasses
{
    public static partial class PDFExportMethodes
    {
        #region ActivityMeasurement
        /// <summary>
        /// Appends the activity table to document using the column texts, alignments and widths
        /// held in measurmen. Setting isShowColumnHeaders to false leaves out both the top header
        /// row and the 5-unit spacer under it, so the first master row becomes the table's first
        /// row. Rows are added in order to a single table, so the grid order is fixed: header,
        /// spacer, then one group per master entry with details.
        /// </summary>
        public static void CreateActivityGridDocument(RadDocument document, PDFExportMesurmentActivity measurmen, Boolean isShowColumnHeaders = true)
        {
            // Reuses the document's last section so the table follows any content already there;
            // on an empty document LastOrDefault returns null and the branch below supplies a
            // fresh section.
            Section section = document.Sections.LastOrDefault();
            if (null == section)
            {
                section = new Section();
                document.Sections.Add(section);
            }
            // The table is added to the section before it has any rows, and rows are then appended
            // to table.Rows; the grey single-line border set here is the default for every cell
            // unless a cell overrides it, as the spacer rows do.
            Telerik.Windows.Documents.Model.Table table = new Telerik.Windows.Documents.Model.Table();
            table.Borders = new TableBorders(new Border(1, BorderStyle.Single, Color.FromRgb(150, 150, 150)));
            section.Blocks.Add(table);

            #region Header Column
            // The top header has ten cells, one per master column, and every cell uses the same
            // padding, top alignment and light grey background. Only the text, alignment and
            // preferred width change from cell to cell. The widths set here, together with the
            // master row widths, fix the column widths for the whole table.
            if (isShowColumnHeaders)
            {
                TableRow headerRow = new TableRow();
                table.Rows.Add(headerRow);
                TableCell tableCell = new TableCell();
                // The header cell takes the same alignment property as the date cell in each
                // master row, so a header and its values line up the same way.
                tableCell.TextAlignment = measurmen.MeasurementDate_Alignment;
                tableCell.Padding = new Padding(2, 5, 2, 0);
                tableCell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(tableCell, measurmen.MeasurementDate_Header);
                // The Date_Size property gives this column's preferred width; the master rows
                // below set the same width for the same column.
                tableCell.PreferredWidth = new TableWidthUnit(measurmen.Date_Size);
                tableCell.Background = Color.FromRgb(215, 215, 215);
                headerRow.Cells.Add(tableCell);

                tableCell = new TableCell();
                tableCell.TextAlignment = measurmen.TotalStepsWalked_Alignment;
                tableCell.Padding = new Padding(2, 5, 2, 0);
                tableCell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(tableCell, measurmen.TotalStepsWalked_Header);
                tableCell.PreferredWidth = new TableWidthUnit(measurmen.TotalStepsWalked_Size);
                tableCell.Background = Color.FromRgb(215, 215, 215);
                headerRow.Cells.Add(tableCell);

                tableCell = new TableCell();
                tableCell.TextAlignment = measurmen.TotalStepsRun_Alignment;
                tableCell.Padding = new Padding(2, 5, 2, 0);
                tableCell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(tableCell, measurmen.TotalStepsRun_Header);
                tableCell.PreferredWidth = new TableWidthUnit(measurmen.TotalStepsRun_Size);
                tableCell.Background = Color.FromRgb(215, 215, 215);
                headerRow.Cells.Add(tableCell);

                tableCell = new TableCell();
                tableCell.TextAlignment = measurmen.TotalNormalDuration_Alignment;
                tableCell.Padding = new Padding(2, 5, 2, 0);
                tableCell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(tableCell, measurmen.TotalNormalDuration_Header);
                tableCell.PreferredWidth = new TableWidthUnit(measurmen.TotalNormalDuration_Size);
                tableCell.Background = Color.FromRgb(215, 215, 215);
                headerRow.Cells.Add(tableCell);

                tableCell = new TableCell();
                tableCell.TextAlignment = measurmen.TotalIntensiveDuration_Alignment;
                tableCell.Padding = new Padding(2, 5, 2, 0);
                tableCell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(tableCell, measurmen.TotalIntensiveDuration_Header);
                tableCell.PreferredWidth = new TableWidthUnit(measurmen.TotalIntensiveDuration_Size);
                tableCell.Background = Color.FromRgb(215, 215, 215);
                headerRow.Cells.Add(tableCell);

                tableCell = new TableCell();
                tableCell.TextAlignment = measurmen.TotalNormalDistanceKm_Alignment;
                tableCell.Padding = new Padding(2, 5, 2, 0);
                tableCell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(tableCell, measurmen.TotalNormalDistanceKm_Header);
                tableCell.PreferredWidth = new TableWidthUnit(measurmen.TotalNormalDistanceKm_Size);
                tableCell.Background = Color.FromRgb(215, 215, 215);
                headerRow.Cells.Add(tableCell);

                tableCell = new TableCell();
                tableCell.TextAlignment = measurmen.TotalIntensiveDistanceKm_Alignment;
                tableCell.Padding = new Padding(2, 5, 2, 0);
                tableCell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(tableCell, measurmen.TotalIntensiveDistanceKm_Header);
                tableCell.PreferredWidth = new TableWidthUnit(measurmen.TotalIntensiveDistanceKm_Size);
                tableCell.Background = Color.FromRgb(215, 215, 215);
                headerRow.Cells.Add(tableCell);

                tableCell = new TableCell();
                tableCell.TextAlignment = measurmen.FatBurnt_Alignment;
                tableCell.Padding = new Padding(2, 5, 2, 0);
                tableCell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(tableCell, measurmen.FatBurnt_Header);
                tableCell.PreferredWidth = new TableWidthUnit(measurmen.FatBurnt_Size);
                tableCell.Background = Color.FromRgb(215, 215, 215);
                headerRow.Cells.Add(tableCell);

                tableCell = new TableCell();
                tableCell.TextAlignment = measurmen.DailyKKcal_Alignment;
                tableCell.Padding = new Padding(2, 5, 2, 0);
                tableCell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(tableCell, measurmen.DailyKKcal_Header);
                tableCell.PreferredWidth = new TableWidthUnit(measurmen.DailyKKcal_Size);
                tableCell.Background = Color.FromRgb(215, 215, 215);
                headerRow.Cells.Add(tableCell);

                // The tenth column holds the smile level; the comment column of the detail rows
                // also uses SmileLevel_Size, so both end up in the same tenth column.
                tableCell = new TableCell();
                tableCell.TextAlignment = measurmen.SmileLevel_Alignment;
                tableCell.Padding = new Padding(2, 5, 2, 0);
                tableCell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(tableCell, measurmen.SmileLevel_Header);
                tableCell.PreferredWidth = new TableWidthUnit(measurmen.SmileLevel_Size);
                tableCell.Background = Color.FromRgb(215, 215, 215);
                headerRow.Cells.Add(tableCell);

                // A 5-unit spacer row separates the header from the first group.
                TableRow emptyRow = new TableRow();
                emptyRow.Height = 5;
                table.Rows.Add(emptyRow);
                TableCell tableEmptyCell = new TableCell();
                // ColumnSpan of 10 makes the single cell cover all ten columns, so the spacer
                // never adds a column of its own.
                tableEmptyCell.ColumnSpan = 10;
                tableEmptyCell.TextAlignment = measurmen.Comment_SubAlignment;
                AddCellValue(tableEmptyCell, "", false);
                // A preferred width of zero leaves the width to the spanned columns, and the
                // zero-width borders with style None hide this cell's lines, so the spacer shows
                // as a gap rather than a drawn empty row.
                tableEmptyCell.PreferredWidth = new TableWidthUnit(0);
                tableEmptyCell.Borders = new TableCellBorders(new Border(0, BorderStyle.None, Color.FromRgb(150, 150, 150)));
                emptyRow.Cells.Add(tableEmptyCell);
            }
            #endregion

            // count holds the 1-based number of the group being written and is compared with the
            // list size to leave out the spacer after the last group. Example: with three entries
            // that all have details, count is 1, 2 and 3 in turn, so spacers go after the first
            // and second groups only.
            int count = 1;
            foreach (PDFExportActivityMasterMeasurementData masterdata in measurmen.ActivityMeasurement)
            {
                // Entries with a null or empty detail list produce no rows at all, not even their
                // totals row, and count is not advanced for them.
                if (masterdata.ASMeasurementDetails != null && masterdata.ASMeasurementDetails.Count > 0)
                {
                    // master data
                    TableRow masterRow = new TableRow();
                    // The master row shows the day's totals in the same ten columns as the top
                    // header, with the same alignment and width for each column.
                    table.Rows.Add(masterRow);
                    TableCell tableCell = new TableCell();
                    tableCell.TextAlignment = measurmen.MeasurementDate_Alignment;
                    tableCell.Padding = new Padding(2, 5, 2, 0);
                    // Only the date part is printed, as a short date string, so any time component
                    // of MeasurementDate is dropped; the format follows the current culture.
                    AddCellValue(tableCell, masterdata.MeasurementDate.Date.ToShortDateString(), false);
                    tableCell.PreferredWidth = new TableWidthUnit(measurmen.Date_Size);
                    masterRow.Cells.Add(tableCell);

                    tableCell = new TableCell();
                    tableCell.TextAlignment = measurmen.TotalStepsWalked_Alignment;
                    tableCell.Padding = new Padding(2, 5, 2, 0);
                    // Nullable totals that hold no value print as an empty cell rather than a
                    // zero; when a value is present, ToString on the nullable gives the text of
                    // that value.
                    AddCellValue(tableCell, masterdata.TotalStepsWalked.HasValue ? masterdata.TotalStepsWalked.ToString() : string.Empty, false);
                    tableCell.PreferredWidth = new TableWidthUnit(measurmen.TotalStepsWalked_Size);
                    masterRow.Cells.Add(tableCell);

                    tableCell = new TableCell();
                    tableCell.TextAlignment = measurmen.TotalStepsRun_Alignment;
                    tableCell.Padding = new Padding(2, 5, 2, 0);
                    AddCellValue(tableCell, masterdata.TotalStepsRun.HasValue ? masterdata.TotalStepsRun.ToString() : string.Empty, false);
                    tableCell.PreferredWidth = new TableWidthUnit(measurmen.TotalStepsRun_Size);
                    masterRow.Cells.Add(tableCell);

                    tableCell = new TableCell();
                    tableCell.TextAlignment = measurmen.TotalNormalDuration_Alignment;
                    tableCell.Padding = new Padding(2, 5, 2, 0);
                    AddCellValue(tableCell, masterdata.TotalNormalDuration.HasValue ? masterdata.TotalNormalDuration.ToString() : string.Empty, false);
                    tableCell.PreferredWidth = new TableWidthUnit(measurmen.TotalNormalDuration_Size);
                    masterRow.Cells.Add(tableCell);

                    tableCell = new TableCell();
                    tableCell.TextAlignment = measurmen.TotalIntensiveDuration_Alignment;
                    tableCell.Padding = new Padding(2, 5, 2, 0);
                    AddCellValue(tableCell, masterdata.TotalIntensiveDuration.HasValue ? masterdata.TotalIntensiveDuration.ToString() : string.Empty, false);
                    tableCell.PreferredWidth = new TableWidthUnit(measurmen.TotalIntensiveDuration_Size);
                    masterRow.Cells.Add(tableCell);

                    tableCell = new TableCell();
                    tableCell.TextAlignment = measurmen.TotalNormalDistanceKm_Alignment;
                    tableCell.Padding = new Padding(2, 5, 2, 0);
                    // The distance columns use display values that are checked against null
                    // instead of HasValue, so an unset value gives an empty cell.
                    AddCellValue(tableCell, masterdata.TotalNormalDistanceDisplay != null ? masterdata.TotalNormalDistanceDisplay.ToString() : string.Empty, false);
                    tableCell.PreferredWidth = new TableWidthUnit(measurmen.TotalNormalDistanceKm_Size);
                    masterRow.Cells.Add(tableCell);

                    tableCell = new TableCell();
                    tableCell.TextAlignment = measurmen.TotalIntensiveDistanceKm_Alignment;
                    tableCell.Padding = new Padding(2, 5, 2, 0);
                    AddCellValue(tableCell, masterdata.TotalIntensiveDistanceDisplay != null ? masterdata.TotalIntensiveDistanceDisplay.ToString() : string.Empty, false);
                    tableCell.PreferredWidth = new TableWidthUnit(measurmen.TotalIntensiveDistanceKm_Size);
                    masterRow.Cells.Add(tableCell);

                    tableCell = new TableCell();
                    tableCell.TextAlignment = measurmen.FatBurnt_Alignment;
                    tableCell.Padding = new Padding(2, 5, 2, 0);
                    // FatBurnt is checked against null rather than HasValue, and ToString gives
                    // its text when it is set.
                    AddCellValue(tableCell, masterdata.FatBurnt != null ? masterdata.FatBurnt.ToString() : string.Empty, false);
                    tableCell.PreferredWidth = new TableWidthUnit(measurmen.FatBurnt_Size);
                    masterRow.Cells.Add(tableCell);

                    tableCell = new TableCell();
                    tableCell.TextAlignment = measurmen.DailyKKcal_Alignment;
                    tableCell.Padding = new Padding(2, 5, 2, 0);
                    AddCellValue(tableCell, masterdata.DailyKKcal.HasValue ? masterdata.DailyKKcal.ToString() : string.Empty, false);
                    tableCell.PreferredWidth = new TableWidthUnit(measurmen.DailyKKcal_Size);
                    masterRow.Cells.Add(tableCell);

                    tableCell = new TableCell();
                    tableCell.TextAlignment = measurmen.SmileLevel_Alignment;
                    // The smile cell is the only master cell with bottom padding of 5; others use
                    // 0. Its content is passed to AddCellImage, not AddCellValue, as a string,
                    // empty when SmileLevelImage is null.
                    tableCell.Padding = new Padding(2, 5, 2, 5);
                    AddCellImage(tableCell, masterdata.SmileLevelImage != null ? masterdata.SmileLevelImage.ToString() : string.Empty, false);
                    tableCell.PreferredWidth = new TableWidthUnit(measurmen.SmileLevel_Size);
                    masterRow.Cells.Add(tableCell);
                    
                    //Child
                    TableRow headersecondRow = new TableRow();
                    // The sub-header row is written once per group, right after its master row, so
                    // every group carries its own column titles for the detail rows below it. None
                    // of its cells sets a preferred width; column widths come from the header and
                    // master rows.
                    table.Rows.Add(headersecondRow);
                    tableCell = new TableCell();
                    tableCell.TextAlignment = measurmen.MeasurementDate_Alignment;
                    tableCell.Padding = new Padding(2, 5, 2, 0);
                    tableCell.VerticalAlignment = RadVerticalAlignment.Top;
                    // The first sub-header cell is blank but still grey, leaving the date column
                    // free so the detail rows read as indented under the master date.
                    AddHeaderCellValue(tableCell, "");
                    tableCell.Background = Color.FromRgb(215, 215, 215);
                    headersecondRow.Cells.Add(tableCell);

                    tableCell = new TableCell();
                    tableCell.TextAlignment = measurmen.MeasurementDate_SubAlignment;
                    tableCell.Padding = new Padding(2, 5, 2, 0);
                    tableCell.VerticalAlignment = RadVerticalAlignment.Top;
                    // The sub-headers from this cell on label the detail columns: date, time,
                    // normal and intensive duration, walked and run steps, the manual-entry
                    // marker, the graph flag and the comment.
                    AddHeaderCellValue(tableCell, measurmen.MeasurementDate_SubHeader);
                    tableCell.Background = Color.FromRgb(215, 215, 215);
                    headersecondRow.Cells.Add(tableCell);

                    tableCell = new TableCell();
                    tableCell.TextAlignment = measurmen.MeasurementTime_SubAlignment;
                    tableCell.Padding = new Padding(2, 5, 2, 0);
                    tableCell.VerticalAlignment = RadVerticalAlignment.Top;
                    AddHeaderCellValue(tableCell, measurmen.MeasurementTime_SubHeader);
                    tableCell.Background = Color.FromRgb(215, 215, 215);
                    headersecondRow.Cells.Add(tableCell);

                    tableCell = new TableCell();
                    tableCell.TextAlignment = measurmen.NormalDuration_SubAlignment;
                    tableCell.Padding = new Padding(2, 5, 2, 0);
                    tableCell.VerticalAlignment = RadVerticalAlignment.Top;
                    AddHeaderCellValue(tableCell, measurmen.NormalDuration_SubHeader);
                    tableCell.Background = Color.FromRgb(215, 215, 215);
                    headersecondRow.Cells.Add(tableCell);

                    tableCell = new TableCell();
                    tableCell.TextAlignment = measurmen.IntensiveDuration_SubAlignment;
                    tableCell.Padding = new Padding(2, 5, 2, 0);
                    tableCell.VerticalAlignment = RadVerticalAlignment.Top;
                    AddHeaderCellValue(tableCell, measurmen.IntensiveDuration_SubHeader);
                    tableCell.Background = Color.FromRgb(215, 215, 215);
                    headersecondRow.Cells.Add(tableCell);

                    tableCell = new TableCell();
                    tableCell.TextAlignment = measurmen.StepWalked_SubAlignment;
                    tableCell.Padding = new Padding(2, 5, 2, 0);
                    tableCell.VerticalAlignment = RadVerticalAlignment.Top;
                    AddHeaderCellValue(tableCell, measurmen.StepWalked_SubHeader);
                    tableCell.Background = Color.FromRgb(215, 215, 215);
                    headersecondRow.Cells.Add(tableCell);

                    tableCell = new TableCell();
                    tableCell.TextAlignment = measurmen.StepRun_SubAlignment;
                    tableCell.Padding = new Padding(2, 5, 2, 0);
                    tableCell.VerticalAlignment = RadVerticalAlignment.Top;
                    AddHeaderCellValue(tableCell, measurmen.StepRun_SubHeader);
                    tableCell.Background = Color.FromRgb(215, 215, 215);
                    headersecondRow.Cells.Add(tableCell);

                    tableCell = new TableCell();
                    tableCell.TextAlignment = measurmen.ImageForIsManually_Alignment;
                    tableCell.Padding = new Padding(2, 5, 2, 0);
                    tableCell.VerticalAlignment = RadVerticalAlignment.Top;
                    AddHeaderCellValue(tableCell, measurmen.ImageForIsManually_SubHeader);
                    tableCell.Background = Color.FromRgb(215, 215, 215);
                    headersecondRow.Cells.Add(tableCell);

                    tableCell = new TableCell();
                    tableCell.TextAlignment = measurmen.IncludeInGraph_SubAlignment;
                    tableCell.Padding = new Padding(2, 5, 2, 0);
                    tableCell.VerticalAlignment = RadVerticalAlignment.Top;
                    AddHeaderCellValue(tableCell, measurmen.IncludeInGraph_SubHeader);
                    tableCell.Background = Color.FromRgb(215, 215, 215);
                    headersecondRow.Cells.Add(tableCell);

                    tableCell = new TableCell();
                    tableCell.TextAlignment = measurmen.Comment_SubAlignment;
                    tableCell.Padding = new Padding(2, 5, 2, 0);
                    tableCell.VerticalAlignment = RadVerticalAlignment.Top;
                    AddHeaderCellValue(tableCell, measurmen.Comment_SubHeader);
                    tableCell.Background = Color.FromRgb(215, 215, 215);
                    headersecondRow.Cells.Add(tableCell);

                    // One row per detail record, in the order of the ASMeasurementDetails list;
                    // each row has ten cells to match the sub-header row above it.
                    foreach (PDFExportActivityDetailMeasurementData detaildata in masterdata.ASMeasurementDetails)
                    {
                        TableRow detailRow = new TableRow();
                        table.Rows.Add(detailRow);

                        // The first detail cell is always empty, so the detail values start in the
                        // second column, under the sub-header titles.
                        tableCell = new TableCell();
                        tableCell.TextAlignment = measurmen.MeasurementDate_Alignment;
                        tableCell.Padding = new Padding(2, 5, 2, 0);
                        AddCellValue(tableCell, string.Empty, false);
                        detailRow.Cells.Add(tableCell);

                        tableCell = new TableCell();
                        tableCell.TextAlignment = measurmen.MeasurementDate_SubAlignment;
                        tableCell.Padding = new Padding(2, 5, 2, 0);
                        // As in the master row, only the date part of the detail's MeasurementDate
                        // is printed, as a culture-dependent short date.
                        AddCellValue(tableCell, detaildata.MeasurementDate.Date.ToShortDateString(), false);
                        detailRow.Cells.Add(tableCell);

                        tableCell = new TableCell();
                        tableCell.TextAlignment = measurmen.MeasurementTime_SubAlignment;
                        tableCell.Padding = new Padding(2, 5, 2, 0);
                        // The time is printed as a short time string when present; a detail with
                        // no MeasurementTime gets an empty cell.
                        AddCellValue(tableCell, detaildata.MeasurementTime.HasValue ? detaildata.MeasurementTime.Value.ToShortTimeString() : string.Empty, false);
                        detailRow.Cells.Add(tableCell);

                        tableCell = new TableCell();
                        tableCell.TextAlignment = measurmen.NormalDuration_SubAlignment;
                        tableCell.Padding = new Padding(2, 5, 2, 0);
                        // Durations and step counts follow the master row rule: an empty cell when
                        // the nullable has no value, otherwise its text.
                        AddCellValue(tableCell, detaildata.NormalDuration.HasValue ? detaildata.NormalDuration.ToString() : string.Empty, false);
                        detailRow.Cells.Add(tableCell);

                        tableCell = new TableCell();
                        tableCell.TextAlignment = measurmen.IntensiveDuration_SubAlignment;
                        tableCell.Padding = new Padding(2, 5, 2, 0);
                        AddCellValue(tableCell, detaildata.IntensiveDuration.HasValue ? detaildata.IntensiveDuration.ToString() : string.Empty, false);
                        detailRow.Cells.Add(tableCell);

                        tableCell = new TableCell();
                        tableCell.TextAlignment = measurmen.StepWalked_SubAlignment;
                        tableCell.Padding = new Padding(2, 5, 2, 0);
                        AddCellValue(tableCell, detaildata.StepWalked.HasValue ? detaildata.StepWalked.ToString() : string.Empty, false);
                        detailRow.Cells.Add(tableCell);

                        tableCell = new TableCell();
                        tableCell.TextAlignment = measurmen.StepRun_SubAlignment;
                        tableCell.Padding = new Padding(2, 5, 2, 0);
                        AddCellValue(tableCell, detaildata.StepRun.HasValue ? detaildata.StepRun.ToString() : string.Empty, false);
                        detailRow.Cells.Add(tableCell);

                        tableCell = new TableCell();
                        tableCell.TextAlignment = measurmen.ImageForIsManually_Alignment;
                        tableCell.Padding = new Padding(2, 5, 2, 0);
                        // This call passes a string tag instead of the bool that every other
                        // AddCellValue call here uses, so a different overload handles this cell;
                        // the value is empty when ImageForIsManually is null.
                        AddCellValue(tableCell, detaildata.ImageForIsManually != null ? detaildata.ImageForIsManually.ToString() : string.Empty, "ImageForIsManually");
                        tableCell.PreferredWidth = new TableWidthUnit(measurmen.ImageForIsManually_Size);
                        detailRow.Cells.Add(tableCell);

                        tableCell = new TableCell();
                        tableCell.TextAlignment = measurmen.IncludeInGraph_SubAlignment;
                        tableCell.Padding = new Padding(2, 5, 2, 0);
                        // IncludeInGraph is converted with ToString with no null or HasValue
                        // check, and goes through the same tagged overload with its own tag.
                        AddCellValue(tableCell, detaildata.IncludeInGraph.ToString(), "IncludeInGraph");
                        tableCell.PreferredWidth = new TableWidthUnit(measurmen.IncludeInGraph_Size);
                        detailRow.Cells.Add(tableCell);

                        tableCell = new TableCell();
                        tableCell.TextAlignment = measurmen.Comment_SubAlignment;
                        tableCell.Padding = new Padding(2, 5, 2, 0);
                        AddCellValue(tableCell, detaildata.CommentWithMedication != null ? detaildata.CommentWithMedication.ToString() : string.Empty, false);
                        // The comment cell's width is taken from SmileLevel_Size, the width of the
                        // tenth master column, so the comment stays in line with the smile column
                        // above.
                        tableCell.PreferredWidth = new TableWidthUnit(measurmen.SmileLevel_Size);
                        detailRow.Cells.Add(tableCell);
                    }

                    // A 30-unit spacer separates this group from the next one; it is left out when
                    // count equals the size of the full ActivityMeasurement list, which is the
                    // case for the last group when every entry has details.
                    if (measurmen.ActivityMeasurement.Count != count)
                    {
                        TableRow emptyRow = new TableRow();
                        // This spacer is built like the 5-unit one under the header: one
                        // borderless cell spanning all ten columns. Only its height of 30 differs,
                        // which makes the gap between groups larger.
                        emptyRow.Height = 30;
                        table.Rows.Add(emptyRow);
                        TableCell tableEmptyCell = new TableCell();
                        tableEmptyCell.ColumnSpan = 10;
                        tableEmptyCell.TextAlignment = measurmen.Comment_SubAlignment;
                        AddCellValue(tableEmptyCell, "", false);
                        tableEmptyCell.PreferredWidth = new TableWidthUnit(0);
                        tableEmptyCell.Borders = new TableCellBorders(new Border(0, BorderStyle.None, Color.FromRgb(150, 150, 150)));
                        emptyRow.Cells.Add(tableEmptyCell);
                    }
                    // count only advances for entries that wrote rows, because the increment sits
                    // inside the details check.
                    count++;
                }
            }
        }
        #endregion
    }
}
