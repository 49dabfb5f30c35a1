/*
 * Builds the sleep, pulse-oximeter and pulse parts of an exported report on a Telerik RadDocument.
 * CreateGridDocumentSleep appends a sleep-measurement table to the document's first section, and
 * CreateSleepLegend adds one bordered row of coloured bullets with labels. The three Add*Graph
 * methods each build a chart control for a date range. When the control has data, they put it into
 * a new section; otherwise they write a title and a "no measurements" message into the last
 * section. GetFilteredSleepData and GetFilteredPulseOximeterData load records for
 * GeneralDeclaration.currentSelectedPatientId and rewrite each comment through
 * GeneralMethods.GetCommentWithMedication. Labels come from Application.Current.Resources, so
 * those keys must exist when any of this runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Layout;
using MilaBex.Core.Entity;
using MilaBex.Core;

namespace MilaBex.Client.HelperClasses
{
    public static partial class PDFExportMethodes
    {
        /// <summary>
        /// Column order is fixed by the order in which cells are added, and the header row and
        /// every data row add them in the same nine-column order. The width and alignment of each
        /// cell come from the matching *_Size and *_Alignment members of measurment, so both rows
        /// line up only while those pairs stay in step. The analysis data cell is the exception: it
        /// reads IncludeInGraph_Alignment and IncludeInGraph_Size, while its header reads the
        /// Analysis_ pair.
        /// </summary>
        public static void CreateGridDocumentSleep(RadDocument document, PDFExportMesurmentSleep measurment, bool isShowColumnHeaders = true)
        {
            // The table goes into the first existing section, after any blocks already in it. A
            // new section is created only when the document has none, so document must not be
            // null.
            Section section = document.Sections.FirstOrDefault();
            if (section == null)
            {
                section = new Section();
                document.Sections.Add(section);
            }

            Table table = new Table();
            // A single 1-wide dotted grey (150,150,150) border spec is used for the whole table.
            table.Borders = new TableBorders(new Border(1, BorderStyle.Dotted, Color.FromRgb(150, 150, 150)));
            section.Blocks.Add(table);

            bool IsForAssitant = GeneralDeclaration.currentPatientDetails != null && GeneralDeclaration.currentPatientDetails.UserLevel.Equals(Enums.UserLevel.Advanced.ToString(),StringComparison.InvariantCultureIgnoreCase);

            #region Show Column Headers
            // When this is false, the table starts straight with data rows. A second call can then
            // add further rows in a new table without repeating the header.
            if (isShowColumnHeaders)
            {
                // Every header cell uses the same padding (2,5,2,0), top vertical alignment and
                // light grey (215,215,215) background. Only the text, alignment and width change
                // per column.
                TableRow headerTableRow = new TableRow();
                table.Rows.Add(headerTableRow);

                TableCell dateHeaderTableCell = new TableCell();
                dateHeaderTableCell.TextAlignment = measurment.Date_Alignment;
                dateHeaderTableCell.Padding = new Padding(2, 5, 2, 0);
                dateHeaderTableCell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(dateHeaderTableCell, measurment.Date_Header);
                dateHeaderTableCell.PreferredWidth = new TableWidthUnit(measurment.Date_Size);
                dateHeaderTableCell.Background = Color.FromRgb(215, 215, 215);
                headerTableRow.Cells.Add(dateHeaderTableCell);

                TableCell totalSleepHeaderTableCell = new TableCell();
                totalSleepHeaderTableCell.TextAlignment = measurment.TotalSleep_Alignment;
                totalSleepHeaderTableCell.Padding = new Padding(2, 5, 2, 0);
                totalSleepHeaderTableCell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(totalSleepHeaderTableCell, measurment.TotalSleep_Header);
                totalSleepHeaderTableCell.PreferredWidth = new TableWidthUnit(measurment.TotalSleep_Size);
                totalSleepHeaderTableCell.Background = Color.FromRgb(215, 215, 215);
                headerTableRow.Cells.Add(totalSleepHeaderTableCell);

                TableCell deepSleepHeaderTableCell = new TableCell();
                deepSleepHeaderTableCell.TextAlignment = measurment.DeepSleep_Alignment;
                deepSleepHeaderTableCell.Padding = new Padding(2, 5, 2, 0);
                deepSleepHeaderTableCell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(deepSleepHeaderTableCell, measurment.DeepSleep_Header);
                deepSleepHeaderTableCell.PreferredWidth = new TableWidthUnit(measurment.DeepSleep_Size);
                deepSleepHeaderTableCell.Background = Color.FromRgb(215, 215, 215);
                headerTableRow.Cells.Add(deepSleepHeaderTableCell);

                TableCell lightSleepHeaderTableCell = new TableCell();
                lightSleepHeaderTableCell.TextAlignment = measurment.LightSleep_Alignment;
                lightSleepHeaderTableCell.Padding = new Padding(2, 5, 2, 0);
                lightSleepHeaderTableCell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(lightSleepHeaderTableCell, measurment.LightSleep_Header);
                lightSleepHeaderTableCell.PreferredWidth = new TableWidthUnit(measurment.LightSleep_Size);
                lightSleepHeaderTableCell.Background = Color.FromRgb(215, 215, 215);
                headerTableRow.Cells.Add(lightSleepHeaderTableCell);

                TableCell AwakeHeaderTableCell = new TableCell();
                AwakeHeaderTableCell.TextAlignment = measurment.Awake_Alignment;
                AwakeHeaderTableCell.Padding = new Padding(2, 5, 2, 0);
                AwakeHeaderTableCell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(AwakeHeaderTableCell, measurment.Awake_Header);
                AwakeHeaderTableCell.PreferredWidth = new TableWidthUnit(measurment.Awake_Size);
                AwakeHeaderTableCell.Background = Color.FromRgb(215, 215, 215);
                headerTableRow.Cells.Add(AwakeHeaderTableCell);

                TableCell TargetAchievedHeaderTableCell = new TableCell();
                TargetAchievedHeaderTableCell.TextAlignment = measurment.TargetAchieved_Alignment;
                TargetAchievedHeaderTableCell.Padding = new Padding(2, 5, 2, 0);
                TargetAchievedHeaderTableCell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(TargetAchievedHeaderTableCell, measurment.TargetAchieved_Header);
                TargetAchievedHeaderTableCell.PreferredWidth = new TableWidthUnit(measurment.TargetAchieved_Size);
                TargetAchievedHeaderTableCell.Background = Color.FromRgb(215, 215, 215);
                headerTableRow.Cells.Add(TargetAchievedHeaderTableCell);

                TableCell imageForIsManuallyHeaderTableCell = new TableCell();
                imageForIsManuallyHeaderTableCell.TextAlignment = measurment.ImageForIsManually_Alignment;
                imageForIsManuallyHeaderTableCell.Padding = new Padding(2, 5, 2, 0);
                imageForIsManuallyHeaderTableCell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(imageForIsManuallyHeaderTableCell, measurment.ImageForIsManually_Header);
                imageForIsManuallyHeaderTableCell.PreferredWidth = new TableWidthUnit(measurment.ImageForIsManually_Size);
                imageForIsManuallyHeaderTableCell.Background = Color.FromRgb(215, 215, 215);
                headerTableRow.Cells.Add(imageForIsManuallyHeaderTableCell);

                TableCell analysisHeaderTableCell = new TableCell();
                analysisHeaderTableCell.TextAlignment = measurment.Analysis_Alignment;
                analysisHeaderTableCell.Padding = new Padding(2, 5, 2, 0);
                analysisHeaderTableCell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(analysisHeaderTableCell, measurment.Analysis_Header);
                analysisHeaderTableCell.PreferredWidth = new TableWidthUnit(measurment.Analysis_Size);
                analysisHeaderTableCell.Background = Color.FromRgb(215, 215, 215);
                headerTableRow.Cells.Add(analysisHeaderTableCell);

                TableCell commentHeaderTableCell = new TableCell();
                commentHeaderTableCell.TextAlignment = measurment.Comment_Alignment;
                commentHeaderTableCell.Padding = new Padding(2, 5, 2, 0);
                commentHeaderTableCell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(commentHeaderTableCell, measurment.Comment_Header);
                commentHeaderTableCell.PreferredWidth = new TableWidthUnit(measurment.Comment_Size);
                commentHeaderTableCell.Background = Color.FromRgb(215, 215, 215);
                headerTableRow.Cells.Add(commentHeaderTableCell);
            }
            #endregion

            // One row is added for each entry, in list order. If the list is empty, the table
            // holds only the header row, or no rows at all when headers are off.
            // measurment.sleepMeasurement must not be null, or the foreach throws.
            foreach (PDFExportSleepMeasurementData pulse in measurment.sleepMeasurement)
            {
                TableRow tableRow = new TableRow();
                table.Rows.Add(tableRow);

                // Data cells skip the header background and vertical alignment and keep the table
                // defaults. Only text alignment, padding and width are set here.
                TableCell dateTableCell = new TableCell();
                dateTableCell.TextAlignment = measurment.Date_Alignment;
                dateTableCell.Padding = new Padding(2, 5, 2, 0);
                // Each value is guarded so that a null becomes empty cell text instead of a
                // NullReferenceException from ToString.
                AddCellValue(dateTableCell, pulse.MeasurementDate != null ? pulse.MeasurementDate.ToString() : string.Empty, false);
                dateTableCell.PreferredWidth = new TableWidthUnit(measurment.Date_Size);
                tableRow.Cells.Add(dateTableCell);

                TableCell totalSleepTableCell = new TableCell();
                totalSleepTableCell.TextAlignment = measurment.TotalSleep_Alignment;
                totalSleepTableCell.Padding = new Padding(2, 5, 2, 0);
                AddCellValue(totalSleepTableCell, pulse.ConvertedTotalSleep!=null? pulse.ConvertedTotalSleep.ToString() :string.Empty, false);
                totalSleepTableCell.PreferredWidth = new TableWidthUnit(measurment.TotalSleep_Size);
                tableRow.Cells.Add(totalSleepTableCell);

                TableCell deepSleepTableCell = new TableCell();
                deepSleepTableCell.TextAlignment = measurment.DeepSleep_Alignment;
                deepSleepTableCell.Padding = new Padding(2, 5, 2, 0);
                AddCellValue(deepSleepTableCell, pulse.ConvertedDeepSleep != null ? pulse.ConvertedDeepSleep.ToString() : string.Empty, false);
                deepSleepTableCell.PreferredWidth = new TableWidthUnit(measurment.DeepSleep_Size);
                tableRow.Cells.Add(deepSleepTableCell);

                TableCell lightSleepTableCell = new TableCell();
                lightSleepTableCell.TextAlignment = measurment.LightSleep_Alignment;
                lightSleepTableCell.Padding = new Padding(2, 5, 2, 0);
                AddCellValue(lightSleepTableCell, pulse.ConvertedLightSleep != null ? pulse.ConvertedLightSleep.ToString() : string.Empty, false);
                lightSleepTableCell.PreferredWidth = new TableWidthUnit(measurment.LightSleep_Size);
                tableRow.Cells.Add(lightSleepTableCell);


                TableCell awakeTableCell = new TableCell();
                awakeTableCell.TextAlignment = measurment.Awake_Alignment;
                awakeTableCell.Padding = new Padding(2, 5, 2, 0);
                // Unlike its neighbours, this value has no null guard, so pulse.ConvertedAwake
                // must be non-null or this line throws.
                AddCellValue(awakeTableCell, pulse.ConvertedAwake.ToString(), false);
                awakeTableCell.PreferredWidth = new TableWidthUnit(measurment.Awake_Size);
                tableRow.Cells.Add(awakeTableCell);

             
                TableCell TargetAchievedTableCell = new TableCell();
                TargetAchievedTableCell.TextAlignment = measurment.TargetAchieved_Alignment;
                TargetAchievedTableCell.Padding = new Padding(2, 5, 2, 0);
                AddCellValue(TargetAchievedTableCell, pulse.TargetAchieved != null ? pulse.TargetAchieved.ToString() : string.Empty, false);
                TargetAchievedTableCell.PreferredWidth = new TableWidthUnit(measurment.TargetAchieved_Size);
                tableRow.Cells.Add(TargetAchievedTableCell);

                TableCell imageForIsManuallyTableCell = new TableCell();
                imageForIsManuallyTableCell.TextAlignment = measurment.ImageForIsManually_Alignment;
                // The last three data cells use right padding 0 where the earlier columns use 2,
                // so their content sits closer to the right border.
                imageForIsManuallyTableCell.Padding = new Padding(2, 5, 0, 0);
                // Passing a column-name string instead of the bool picks the other AddCellValue
                // overload. The string ToString produces is handed to that overload for this
                // column.
                AddCellValue(imageForIsManuallyTableCell, pulse.ImageForIsManually != null ? pulse.ImageForIsManually.ToString() : string.Empty, "ImageForIsManually");
                imageForIsManuallyTableCell.PreferredWidth = new TableWidthUnit(measurment.ImageForIsManually_Size);
                tableRow.Cells.Add(imageForIsManuallyTableCell);

                TableCell analysisTableCell = new TableCell();
                analysisTableCell.TextAlignment = measurment.IncludeInGraph_Alignment;
                analysisTableCell.Padding = new Padding(2, 5, 0, 0);
                // This uses the same string-key overload as the image column, keyed
                // "IncludeInGraph", with the IncludeInGraph width and alignment.
                AddCellValue(analysisTableCell, pulse.IncludeInGraph != null ? pulse.IncludeInGraph.ToString() : string.Empty, "IncludeInGraph");
                analysisTableCell.PreferredWidth = new TableWidthUnit(measurment.IncludeInGraph_Size);
                tableRow.Cells.Add(analysisTableCell);

                TableCell commentTableCell = new TableCell();
                commentTableCell.TextAlignment = measurment.Comment_Alignment;
                commentTableCell.Padding = new Padding(2, 5, 0, 0);
                AddCellValue(commentTableCell, pulse.Comment != null ? pulse.Comment.ToString() : string.Empty, false);
                commentTableCell.PreferredWidth = new TableWidthUnit(measurment.Comment_Size);
                tableRow.Cells.Add(commentTableCell);
            }
        }

        /// <summary>
        /// The legend is a spacer paragraph followed by a one-row table. Each AddSleepLegendPart
        /// call adds a bullet cell and a label cell, so the finished row has six cells: orange,
        /// green and red bullets, each followed by its localized label.
        /// </summary>
        public static void CreateSleepLegend(Section section)
        {
            Paragraph p = new Paragraph();
            // A line-break span at font size 5 makes a thin gap between the preceding content and
            // the legend table.
            Span empty = new Span(FormattingSymbolLayoutBox.LINE_BREAK);
            empty.FontSize = 5;
            p.Inlines.Add(empty);
            section.Blocks.Add(p);

            Table table = new Table();
            // The legend border is solid and darker grey (143,143,143), while the data grid border
            // is dotted.
            table.Borders = new TableBorders(new Border(1, BorderStyle.Single, Color.FromRgb(143,143,143)));
            section.Blocks.Add(table);

            TableRow tableRow = new TableRow();
            table.Rows.Add(tableRow);


            // Each label is taken from Application.Current.Resources by key. A missing key gives
            // null, and ToString then throws.
            AddSleepLegendPart(tableRow, Color.FromRgb(255, 165, 0), Application.Current.Resources["GlucosePulse_TB_TooLow"].ToString());
            AddSleepLegendPart(tableRow, Color.FromRgb(85, 202, 138), Application.Current.Resources["GlucosePulse_TB_Within"].ToString());
            AddSleepLegendPart(tableRow, Color.FromRgb(255, 85, 85), Application.Current.Resources["GlucosePulse_TB_TooHigh"].ToString());
            // This changes the top margin of the header for the whole section the legend was added
            // to, not only the legend's own area.
            section.HeaderTopMargin = 2000;
        }
        /// <summary>
        /// This appends two cells to tableRow. The first is 10 wide and holds a bold 18-point
        /// Verdana bullet drawn in the given colour. The second is 80 wide and holds val, written
        /// through the same helper as the grid headers.
        /// </summary>
        private static void AddSleepLegendPart(TableRow tableRow, Color color, string val)
        {
            TableCell tableCell = new TableCell();
            tableCell.TextAlignment = RadTextAlignment.Left;
            tableCell.VerticalAlignment = RadVerticalAlignment.Center;
            tableCell.Padding = new Padding(0, 1, 2, 0);
            tableCell.PreferredWidth = new TableWidthUnit(10);
            Paragraph paragraph2 = new Paragraph();
            tableCell.Blocks.Add(paragraph2);
            // This replaces the Center set a few lines above, so the bullet cell aligns to the top
            // while the label cell stays centred.
            tableCell.VerticalAlignment = RadVerticalAlignment.Top;
            Span span2 = new Span();
            span2.FontWeight = FontWeights.Bold;
            span2.FontSize = 18;
            span2.FontFamily = new FontFamily("Verdana");
            span2.Text = "•";
            span2.ForeColor = color;
            paragraph2.Inlines.Add(span2);
            tableRow.Cells.Add(tableCell);

            TableCell col2 = new TableCell();
            col2.TextAlignment = RadTextAlignment.Left;
            col2.VerticalAlignment = RadVerticalAlignment.Center;
            // The right padding of 10 on the label separates each label from the next bullet in
            // the same row.
            col2.Padding = new Padding(0, 1, 10, 0);
            col2.PreferredWidth = new TableWidthUnit(80);
            AddHeaderCellValue(col2, val);
            tableRow.Cells.Add(col2);
        }

        /// <summary>
        /// The chart control is built first, and its chartDataCount decides the layout. When it is
        /// above zero, the chart goes into a fresh section that is appended to the end of the
        /// document. When it is zero, no section is added for the chart; the title and message go
        /// into the last existing section.
        /// </summary>
        private static void AddSleepGraph(RadDocument document, DateTime sd, DateTime ed)
        {
            Section section;
            ucSleepBarChart ctl = new ucSleepBarChart(sd, ed);

            if (ctl.chartDataCount > 0)
            {
                section = new Section();

                Paragraph paragraph = new Paragraph();
                // The title is applied to the new section before the chart paragraph is added to
                // it.
                SetDateRangeTitle(section, sd, ed, (Core.Enums.DeviceClassName.Sleep));

                section.Blocks.Add(paragraph);

                // The search filter and add-image areas are collapsed and the chart grid is
                // disabled, so only the plotted chart appears in the export.
                ctl.searchFilter.Visibility = Visibility.Collapsed;
                ctl.grdAddImage.Visibility = Visibility.Collapsed;
                // The control is fixed at 1050 by 630, and the container below uses the same size
                // so that the embedded element and its reserved space match.
                ctl.Height = 630;
                ctl.Width = 1050;
                ctl.HorizontalAlignment = HorizontalAlignment.Stretch;
                ctl.grdChartGridMain.IsEnabled = false;
                // Both handlers are called directly with null sender and event args, so neither
                // may dereference its parameters. They run here, before the control is placed into
                // the document.
                ctl.ucSleepBarChart_Loaded(null, null);
                ctl.Layoutroot_LayoutUpdated(null, null);
                ctl.grdSearchfilter.Visibility = Visibility.Collapsed;

                InlineUIContainer uiContainer = new InlineUIContainer();
                uiContainer.UiElement = ctl;
                uiContainer.Height = 630;
                uiContainer.Width = 1050;

                paragraph.Inlines.Add(uiContainer);

                document.Sections.Add(section);
            }
            else
            {
                // With no data, output is added to the last section, so the message follows the
                // previous content. A section is created only when the document is still empty.
                section = document.Sections.LastOrDefault();
                if (section == null)
                {
                    section = new Section();
                    document.Sections.Add(section);
                }

                SetDateRangeTitle(section, sd, ed, (Core.Enums.DeviceClassName.Sleep));

                // PatientDetail_LB_Msg is the resource key for the message text. The chart control
                // is built but not added in this branch.
                SetNoMeasurementsFound(section, Application.Current.Resources["PatientDetail_LB_Msg"].ToString());
            }
        }

        /// <summary>
        /// This follows the same pattern as AddSleepGraph. The height is 640 instead of 630, the
        /// load handler is ucPOPulse_Loaded, and HorizontalAlignment is not set.
        /// </summary>
        private static void AddPulseOximeterGraph(RadDocument document, DateTime sd, DateTime ed)
        {
            Section section;
            ucPulseOximeterGraph ctl = new ucPulseOximeterGraph(sd, ed);

            if (ctl.chartDataCount > 0)
            {
                section = new Section();

                Paragraph paragraph = new Paragraph();
                SetDateRangeTitle(section, sd, ed, (Core.Enums.DeviceClassName.PulseOximeter));

                section.Blocks.Add(paragraph);

                ctl.searchFilter.Visibility = Visibility.Collapsed;
                ctl.grdAddImage.Visibility = Visibility.Collapsed;
                ctl.Height = 640;
                ctl.Width = 1050;
                ctl.grdChartGridMain.IsEnabled = false;
                // As in the sleep graph, these handlers are called with null arguments and must
                // tolerate that.
                ctl.ucPOPulse_Loaded(null, null);
                ctl.Layoutroot_LayoutUpdated(null, null);
                ctl.grdSearchFilter.Visibility = Visibility.Collapsed;

                InlineUIContainer uiContainer = new InlineUIContainer();
                uiContainer.UiElement = ctl;
                uiContainer.Height = 640;
                uiContainer.Width = 1050;

                paragraph.Inlines.Add(uiContainer);

                document.Sections.Add(section);
            }
            else
            {
                section = document.Sections.LastOrDefault();
                if (section == null)
                {
                    section = new Section();
                    document.Sections.Add(section);
                }

                SetDateRangeTitle(section, sd, ed, (Core.Enums.DeviceClassName.PulseOximeter));

                SetNoMeasurementsFound(section, Application.Current.Resources["PatientDetail_LB_Msg"].ToString());
            }
        }

        /// <summary>
        /// Unlike the other two graphs, this one fills dataList through PrepareDataForChart and
        /// sets its size before the data check. It calls no load or layout handler.
        /// </summary>
        private static void AddPulseGraph(RadDocument document, DateTime sd, DateTime ed)
        {
            Section section;

            ucPulseGraph ctl = new ucPulseGraph(sd, ed);
            // The data is prepared before chartDataCount is read at the check below.
            ctl.dataList = ctl.PrepareDataForChart();

            // Setting MinWidth and MinHeight equal to Width and Height stops the control from
            // being laid out smaller than 1050 by 640.
            ctl.MinWidth = ctl.Width = 1050d;
            ctl.MinHeight = ctl.Height = 640d;

            if (ctl.chartDataCount > 0)
            {
                section = new Section();

                Paragraph paragraph = new Paragraph();
                SetDateRangeTitle(section, sd, ed, (Core.Enums.DeviceClassName.Pulse));

                section.Blocks.Add(paragraph);

                ctl.HorizontalAlignment = HorizontalAlignment.Stretch;
                // Only the search filter is collapsed here. This control has no add-image area or
                // main grid disabling in this path.
                ctl.grdSearchFilter.Visibility = Visibility.Collapsed;
                InlineUIContainer uiContainer = new InlineUIContainer();
                uiContainer.UiElement = ctl;
                uiContainer.Height = 640;
                uiContainer.Width = 1050;

                paragraph.Inlines.Add(uiContainer);

                document.Sections.Add(section);
            }
            else
            {
                section = document.Sections.LastOrDefault();
                if (section == null)
                {
                    section = new Section();
                    document.Sections.Add(section);
                }

                SetDateRangeTitle(section, sd, ed, (Core.Enums.DeviceClassName.Pulse));

                SetNoMeasurementsFound(section, Application.Current.Resources["PatientDetail_LB_Msg"].ToString());
            }
        }

        /// <summary>
        /// A null fromDate or toDate reaches Convert.ToDateTime as a null object and becomes
        /// DateTime.MinValue. Both a null result and an empty result are returned as null, never as
        /// an empty list, so callers must check for null. Otherwise the service's list is returned
        /// with each Comment replaced in place.
        /// </summary>
        public static List<SleepMaster> GetFilteredSleepData(DateTime? fromDate, DateTime? toDate)
        {
            List<SleepMaster> result = new List<SleepMaster>();
            Service.SleepMeasurementsService ctl = new Service.SleepMeasurementsService();
            result = ctl.SelectMeasurementsByPatientIdWithDateRange(GeneralDeclaration.currentSelectedPatientId, Convert.ToDateTime(fromDate), Convert.ToDateTime(toDate));
            if (result != null && result.Count > 0)
            {
                foreach (SleepMaster _objSleep in result)
                {
                    // The comment is rebuilt from the record's SleepMasterId and its current text,
                    // and the returned objects keep this merged text.
                    _objSleep.Comment = GeneralMethods.GetCommentWithMedication(_objSleep.SleepMasterId, _objSleep.Comment);
                }
                return result;
            }
            return null;
        }
        /// <summary>
        /// This works like GetFilteredSleepData for pulse-oximeter records. Comments are merged
        /// using POMeasurementId, and a null or empty service result again comes back as null.
        /// </summary>
        public static List<PulseOximeter> GetFilteredPulseOximeterData(DateTime? fromDate, DateTime? toDate)
        {
            List<PulseOximeter> result = new List<PulseOximeter>();
            Service.PulseOximeterService ctl = new Service.PulseOximeterService();
            result = ctl.SelectMeasurementsByPatientIdWithDateRange(GeneralDeclaration.currentSelectedPatientId, Convert.ToDateTime(fromDate), Convert.ToDateTime(toDate));
            if (result != null && result.Count > 0)
            {
                foreach (PulseOximeter _objPulse in result)
                {
                    _objPulse.Comment = GeneralMethods.GetCommentWithMedication(_objPulse.POMeasurementId, _objPulse.Comment);
                }
                return result;
            }
            return null;
        }
    }
}
