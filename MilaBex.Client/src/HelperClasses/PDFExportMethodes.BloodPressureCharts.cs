/*
 * Builds pieces of a Telerik RadDocument for a blood pressure PDF export. Table cells turn grade
 * names and flag columns into coloured bullets or check marks. Live WPF chart and analysis
 * controls are embedded through InlineUIContainer. Small legend tables explain the WHO grades and
 * MAD. AddGraph and AddBPDistibutedGrpah add a new section when their control reports data;
 * otherwise they write a heading and a no-measurements message into the document's last section.
 * AddBPAnanlysis only returns its section, so the caller must add it. CreateWHOSpecification
 * builds its legend through AddWhoSpecification, which uses AddSectionImage and
 * AddHeaderCellValue.
 */
using static MilaBex.Core.Enums;
using Telerik.Windows.Documents.FormatProviders.Pdf;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model;

using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace MilaBex.Client.HelperClasses
{
    public static partial class PDFExportMethodes
    {
        /// <summary>
        /// Adds the cell value.
        /// </summary>
        /// <param name="cell">The cell.</param>
        /// <param name="value">The value.</param>
        /// <param name="colUniqueName">Name of the col unique.</param>
        public static void AddCellValue(TableCell cell, string value, string colUniqueName)
        {
            // Every call appends one new paragraph holding one span, so calling this twice on the
            // same cell stacks two lines in that cell.
            Paragraph paragraph = new Paragraph();
            cell.Blocks.Add(paragraph);
            // Null, empty and whitespace values become a single space, so the later Equals and
            // Trim calls never see null. colUniqueName gets no such guard and must not be null.
            if (string.IsNullOrWhiteSpace(value))
                value = " ";
            Span span = new Span();
            // 18pt is the default for bullets and plain text; the check-mark branches lower it to
            // 12pt.
            span.FontSize = 18.0;
            // Column names are matched ignoring case. A column matching no branch prints its value
            // unchanged in bold Verdana 18pt with the default colour.
            if (colUniqueName.Equals("ImageForWHO", StringComparison.InvariantCultureIgnoreCase))
            {
                // Grades are matched against enum member names via nameof, so renaming a WHOGrade
                // member changes the text that matches. Optimum, Normal and HighNormal share one
                // green; a value naming no grade stays as literal text. For example, "grade2"
                // becomes an orange bullet.
                if (value.Equals(nameof(WHOGrade.Optimum), StringComparison.InvariantCultureIgnoreCase) || value.Equals(nameof(WHOGrade.Normal), StringComparison.InvariantCultureIgnoreCase) || value.Equals(nameof(WHOGrade.HighNormal), StringComparison.InvariantCultureIgnoreCase))
                {
                    value = "•";
                    span.ForeColor = System.Windows.Media.Color.FromRgb(101, 194, 148);
                }
                else if (value.Equals(nameof(WHOGrade.Grade2), StringComparison.InvariantCultureIgnoreCase))
                {
                    value = "•";
                    span.ForeColor = System.Windows.Media.Color.FromRgb(249, 164, 80);
                }
                else if (value.Equals(nameof(WHOGrade.Grade3), StringComparison.InvariantCultureIgnoreCase))
                {
                    value = "•";
                    span.ForeColor = System.Windows.Media.Color.FromRgb(240, 59, 67);
                }
                else if (value.Equals(nameof(WHOGrade.Grade1), StringComparison.InvariantCultureIgnoreCase))
                {
                    value = "•";
                    span.ForeColor = System.Windows.Media.Color.FromRgb(255, 212, 87);
                }
            }
            else if (colUniqueName.Equals("IncludeInGraph", StringComparison.InvariantCultureIgnoreCase) || colUniqueName.Equals("ImageForIsManually", StringComparison.InvariantCultureIgnoreCase) || colUniqueName.Equals("ImageForSports", StringComparison.InvariantCultureIgnoreCase))
            {

                // Any non-blank text becomes a check mark. A blank input was already turned into "
                // " above, and it trims to empty, so it stays a space. The padding, colour and
                // 12pt size below apply in both cases.
                if (value.Trim() != string.Empty)
                {
                    value = "√";
                }
                cell.Padding = new Padding(0, 5, 2, 0);
                span.ForeColor = System.Windows.Media.Color.FromRgb(85, 157, 207);
                span.FontSize = 12.0;
            }
            else if (colUniqueName.Equals("GlucoseTargetImage", StringComparison.InvariantCultureIgnoreCase))
            {
                // Bullet colours come from application resources. Each resource must exist and be
                // a SolidColorBrush: the cast fails on a non-Brush, and the as-cast yields null,
                // so .Color would throw. An unmatched glucose value is printed as plain text.
                if (value.Equals(nameof(GlucoseTargetsGrade.BelowTarget), StringComparison.InvariantCultureIgnoreCase))
                {
                    value = "•";
                    var brush = (System.Windows.Media.Brush)System.Windows.Application.Current.Resources["WHORedColor"];
                    System.Windows.Media.SolidColorBrush colorval = brush as System.Windows.Media.SolidColorBrush;
                    span.ForeColor = colorval.Color;
                }
                else if (value.Equals(nameof(GlucoseTargetsGrade.WithinTarget), StringComparison.InvariantCultureIgnoreCase))
                {
                    value = "•";
                    var brush = (System.Windows.Media.Brush)System.Windows.Application.Current.Resources["WHOGreenColor"];
                    System.Windows.Media.SolidColorBrush colorval = brush as System.Windows.Media.SolidColorBrush;
                    span.ForeColor = colorval.Color;
                }
                else if (value.Equals(nameof(GlucoseTargetsGrade.AboveTarget), StringComparison.InvariantCultureIgnoreCase))
                {
                    value = "•";
                    var brush = (System.Windows.Media.Brush)System.Windows.Application.Current.Resources["WHOBlueColor"];
                    System.Windows.Media.SolidColorBrush colorval = brush as System.Windows.Media.SolidColorBrush;
                    span.ForeColor = colorval.Color; 
                }
            }
            else if(colUniqueName.Equals("HeartDisorder", StringComparison.InvariantCultureIgnoreCase))
            {
                // Only "True" (any case) gets the check mark, padding, colour and 12pt size. Every
                // other value, including "False", becomes a space at the default 18pt, unlike the
                // IncludeInGraph group, which styles the cell either way.
                if (value.Equals("True", StringComparison.InvariantCultureIgnoreCase))
                {
                    value = "√";
                    cell.Padding = new Padding(0, 5, 2, 0);
                    span.ForeColor = System.Windows.Media.Color.FromRgb(85, 157, 207);
                    span.FontSize = 12.0;
                }
                else
                {
                    value = " ";
                }
            }
            else if (colUniqueName.Equals("RestingIndicator", StringComparison.InvariantCultureIgnoreCase))
            {
                // Same rule as HeartDisorder: only "True" gives a styled check mark, and anything
                // else prints as a blank space.
                if (value.Equals("True", StringComparison.InvariantCultureIgnoreCase))
                {
                    value = "√";
                    cell.Padding = new Padding(0, 5, 2, 0);
                    span.ForeColor = System.Windows.Media.Color.FromRgb(85, 157, 207);
                    span.FontSize = 12.0;
                }
                else
                {
                    value=" ";
                }
            }
            // Bold Verdana is applied after all branches, so it holds for every column.
            span.FontWeight = System.Windows.FontWeights.Bold;
            span.FontFamily = new System.Windows.Media.FontFamily("Verdana");
            span.Text = value;
            paragraph.Inlines.Add(span);
        }
                               
        /// <summary>
        /// Adds the graph.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="sd">The sd.</param>
        /// <param name="ed">The ed.</param>
        /// <param name="showMAD">The show MAD.</param>
        private static void AddGraph(RadDocument document, DateTime sd, DateTime ed, bool showMAD = true)
        {
            // Which section receives the content depends on whether the chart has data.
            Section section;

            // The control is built for the sd–ed range. Its chartDataCount decides between
            // embedding the chart and writing a message; a count of zero takes the message path.
            ucBPPulse chart = new ucBPPulse(sd, ed);
            if (chart.chartDataCount > 0)
            {
                section = new Section();
                Paragraph para = new Paragraph();
                // The title goes into the new section before the chart paragraph is added further
                // down.
                SetDateRangeTitle(section, sd, ed, DeviceClassName.BloodPressureMonitor);
                // Search filter and add-image parts are hidden, and the chart grid is disabled, so
                // the embedded control shows only the chart.
                chart.grdSearchFilter.Visibility = Visibility.Collapsed;
                chart.grdAddImage.Visibility = Visibility.Collapsed;
                // The control's 640×1050 size matches the container size set below, so the chart
                // fills its container exactly.
                chart.Height = 640;
                chart.Width = 1050;
                chart.grdChartGridMain.IsEnabled = false;
                // showMAD defaults to true. The MAD series, its legend text and its legend panel
                // are switched together so the legend never shows a hidden series.
                if (showMAD)
                {
                    chart.seriesMADSeries.Visibility = Telerik.Windows.Controls.Charting.SeriesVisibility.Visible;
                    chart.txtMADCHartLegend.Visibility = Visibility.Visible;
                    chart.stkMadChartLegend.Visibility = Visibility.Visible;
                }
                else
                {
                    chart.seriesMADSeries.Visibility = Telerik.Windows.Controls.Charting.SeriesVisibility.Collapsed;
                    chart.txtMADCHartLegend.Visibility = Visibility.Collapsed;
                    chart.stkMadChartLegend.Visibility = Visibility.Collapsed;
                }
                // The layout-updated handler is called directly with null sender and arguments, so
                // it must not use them. It runs the control's layout logic now instead of waiting
                // for an event.
                chart.Layoutroot_LayoutUpdated(null, null);
                section.Blocks.Add(para);
                InlineUIContainer container = new InlineUIContainer();
                container.UiElement = chart;
                container.Height = 640;
                container.Width = 1050;
                para.Inlines.Add(container);
                // A new section is appended only when there is data to chart.
                document.Sections.Add(section);
            }
            else
            {
                // With no data, the title and message go into the last existing section so no
                // extra section is made. A new section is created only when the document has none.
                section = document.Sections.LastOrDefault();
                if (section == null)
                {
                    section = new Section();
                    document.Sections.Add(section);
                }
                SetDateRangeTitle(section, sd, ed, DeviceClassName.BloodPressureMonitor);
                // The message text is a resource lookup; the key must exist, since ToString on a
                // missing entry would throw.
                SetNoMeasurementsFound(section, Application.Current.Resources["PatientDetail_LB_Msg"].ToString());
            }
        }
        /// <summary>
        /// Adds the BP distibuted graph.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="sd">The sd.</param>
        /// <param name="ed">The ed.</param>
        private static void AddBPDistibutedGrpah(RadDocument document, DateTime sd, DateTime ed)
        {
            Section section;
            // Same pattern as AddGraph: chartDataCount chooses between embedding the distribution
            // chart and writing a message.
            ucDistributedAnalysis distributionAnalysis = new ucDistributedAnalysis(sd, ed);
            if (distributionAnalysis.chartDataCount > 0)
            {
                section = new Section();
                // tit is added before para, so the heading sits above the embedded control.
                Paragraph para = new Paragraph(), tit = new Paragraph();
                section.Blocks.Add(tit);
                section.Blocks.Add(para);
                // Heading style: left-aligned, bold Verdana 10pt, grey (95,95,95). The no-data
                // branch repeats the same style.
                tit.TextAlignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Left;
                Span addspan = new Span();
                addspan.Text = Application.Current.Resources["TabControl_TB_DistributedAnalysis"].ToString();
                addspan.FontWeight = FontWeights.Bold;
                addspan.ForeColor = System.Windows.Media.Color.FromRgb(95, 95, 95);
                addspan.FontFamily = new System.Windows.Media.FontFamily("Verdana");
                addspan.FontSize = 10;
                tit.Inlines.Add(addspan);
                // Filter, add image and WHO button are hidden. The chart border and pie chart are
                // forced visible, and the pie is disabled so it is shown only as a picture.
                distributionAnalysis.searchFilter.Visibility = Visibility.Collapsed;
                distributionAnalysis.imgAdd.Visibility = Visibility.Collapsed;
                distributionAnalysis.chartBorder.Visibility = Visibility.Visible;
                distributionAnalysis.rdcPieChart.Visibility = Visibility.Visible;
                distributionAnalysis.btnWHO.Visibility = Visibility.Collapsed;
                distributionAnalysis.rdcPieChart.IsEnabled = false;
                // The control is 580×950 inside a 640×1050 container, leaving spare room around
                // it.
                distributionAnalysis.Height = 580;
                distributionAnalysis.Width = 950;
                InlineUIContainer container = new InlineUIContainer();
                container.UiElement = distributionAnalysis;
                container.Height = 640;
                container.Width = 1050;
                para.Inlines.Add(container);
                document.Sections.Add(section);
            }
            else
            {
                // Unlike AddGraph's no-data path, no date-range title is written here; only the
                // heading and the message go into the last or new section.
                section = document.Sections.LastOrDefault();
                if (section == null)
                {
                    section = new Section();
                    document.Sections.Add(section);
                }
                Paragraph tit = new Paragraph();
                section.Blocks.Add(tit);
                tit.TextAlignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Left;
                Span addspan = new Span();
                addspan.Text = Application.Current.Resources["TabControl_TB_DistributedAnalysis"].ToString();
                addspan.FontWeight = FontWeights.Bold;
                addspan.ForeColor = System.Windows.Media.Color.FromRgb(95, 95, 95);
                addspan.FontFamily = new System.Windows.Media.FontFamily("Verdana");
                addspan.FontSize = 10;
                tit.Inlines.Add(addspan);
                SetNoMeasurementsFound(section, Application.Current.Resources["PatientDetail_LB_Msg"].ToString());
            }
        }
        /// <summary>
        /// Adds the BP ananlysis.
        /// </summary>
        public static Section AddBPAnanlysis()
        {
            // The section is returned, not added to any document, and the caller must insert it.
            // There is no data-count check, so the analysis control is always embedded.
            Section section = new Section();
            // tit is added before para, so the heading comes first.
            Paragraph tit = new Paragraph(), para = new Paragraph();
            section.Blocks.Add(tit);
            section.Blocks.Add(para);
            tit.TextAlignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Left;
            Span addspan = new Span();
            addspan.Text = Application.Current.Resources["TabControl_TB_DataAnalysis"].ToString();
            addspan.FontWeight = FontWeights.Bold;
            addspan.ForeColor = System.Windows.Media.Color.FromRgb(95, 95, 95);
            addspan.FontFamily = new System.Windows.Media.FontFamily("Verdana");
            addspan.FontSize = 10;
            tit.Inlines.Add(addspan);
            // The control is disabled and has its filter and add button hidden before its values
            // are set.
            ucBPAnalysis analyisis = new ucBPAnalysis(true);
            analyisis.searchFilter.Visibility = Visibility.Collapsed;
            analyisis.imgAdd.Visibility = Visibility.Collapsed;
            analyisis.gridBPAnalysis.IsEnabled = false;
            // The control's computed values are passed straight back into setAnalysis, so the
            // embedded snapshot shows them before it is placed in the document.
            analyisis.setAnalysis(analyisis.getAnalysisValues());
            analyisis.btnWHO.Visibility = Visibility.Collapsed;
            // All eighteen min/max marker images are collapsed: morning, evening and all-day,
            // times systolic, diastolic and pulse, times min and max (3×3×2).
            analyisis.imgMorningSystolicMax.Visibility = Visibility.Collapsed;
            analyisis.imgMorningDiastolicMax.Visibility = Visibility.Collapsed;
            analyisis.imgMorningPulseMax.Visibility = Visibility.Collapsed;
            analyisis.imgMorningSystolicMin.Visibility = Visibility.Collapsed;
            analyisis.imgMorningDiastolicMin.Visibility = Visibility.Collapsed;
            analyisis.imgMorningPulseMin.Visibility = Visibility.Collapsed;
            analyisis.imgEveningSystolicMax.Visibility = Visibility.Collapsed;
            analyisis.imgEveningDiastolicMax.Visibility = Visibility.Collapsed;
            analyisis.imgEveningPulseMax.Visibility = Visibility.Collapsed;
            analyisis.imgEveningSystolicMin.Visibility = Visibility.Collapsed;
            analyisis.imgEveningDiastolicMin.Visibility = Visibility.Collapsed;
            analyisis.imgEveningPulseMin.Visibility = Visibility.Collapsed;
            analyisis.imgAllDaySystolicMin.Visibility = Visibility.Collapsed;
            analyisis.imgAllDayDiastolicMin.Visibility = Visibility.Collapsed;
            analyisis.imgAllDayPulseMin.Visibility = Visibility.Collapsed;
            analyisis.imgAllDaySystolicMax.Visibility = Visibility.Collapsed;
            analyisis.imgAllDayDiastolicMax.Visibility = Visibility.Collapsed;
            analyisis.imgAllDayPulseMax.Visibility = Visibility.Collapsed;
            // The control is 580×850 inside a 580×950 container, so it has extra horizontal room.
            analyisis.Height = 580;
            analyisis.Width = 850;
            InlineUIContainer container = new InlineUIContainer();
            container.UiElement = analyisis;
            container.Height = 580;
            container.Width = 950;
            para.Inlines.Add(container);
            return section;
        }

        /// <summary>
        /// Creates the MAP help.
        /// </summary>
        /// <param name="section">The section.</param>
        public static void CreateMAPHelp(Section section)
        {
            // Support line
            Paragraph para = new Paragraph();
            Span spanEmpty = new Span();
            // A line break at 5pt forms a thin spacer paragraph before the table.
            Span span = new Span(FormattingSymbolLayoutBox.LINE_BREAK);
            span.FontSize = 5;
            para.Inlines.Add(span);
            section.Blocks.Add(para);
            // Create table
            Table tbl = new Table();
            // Grey single-line border of width 1 around the table.
            tbl.Borders = new TableBorders(new Border(1, BorderStyle.Single, System.Windows.Media.Color.FromRgb(143, 143, 143)));
            section.Blocks.Add(tbl);
            TableRow tblRow = new TableRow();
            tbl.Rows.Add(tblRow);
            // One row of three cells: the MAD label (preferred width 30), an "=" cell (5) and the
            // explanation text (200), all written through AddHeaderCellValue.
            TableCell tblCell_Title = new TableCell();
            tblCell_Title.TextAlignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Left;
            tblCell_Title.VerticalAlignment = Telerik.Windows.Documents.Layout.RadVerticalAlignment.Center;
            tblCell_Title.Padding = new Telerik.Windows.Documents.Layout.Padding(0, 1, 10, 0);
            tblCell_Title.PreferredWidth = new TableWidthUnit(30);
            PDFExportMethodes.AddHeaderCellValue(tblCell_Title, Application.Current.Resources["DataGrid_HD_MAD"].ToString());
            tblRow.Cells.Add(tblCell_Title);

            TableCell tblCell_empty = new TableCell();
            tblCell_empty.TextAlignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Left;
            tblCell_empty.VerticalAlignment = Telerik.Windows.Documents.Layout.RadVerticalAlignment.Center;
            tblCell_empty.Padding = new Telerik.Windows.Documents.Layout.Padding(0, 1, 10, 0);
            tblCell_empty.PreferredWidth = new TableWidthUnit(5);
            // The middle cell holds only "=", so the row reads as label = explanation.
            PDFExportMethodes.AddHeaderCellValue(tblCell_empty, "=");
            tblRow.Cells.Add(tblCell_empty);


            TableCell tblCell = new TableCell();
            tblCell.TextAlignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Left;
            tblCell.VerticalAlignment = Telerik.Windows.Documents.Layout.RadVerticalAlignment.Center;
            tblCell.PreferredWidth = new TableWidthUnit(200);
            // The explanation cell gets no padding, unlike the two cells before it.
            PDFExportMethodes.AddHeaderCellValue(tblCell, Application.Current.Resources["BP_MAD_ToolTip"].ToString());
            tblRow.Cells.Add(tblCell);
        }
        /// <summary>
        /// Creates the WHO specification.
        /// </summary>
        /// <param name="section">The section.</param>
        public static void CreateWHOSpecification(Section section)
        {
            // Support line
            Paragraph para = new Paragraph();
            Span spanEmpty = new Span();
            // Same 5pt line-break spacer as in CreateMAPHelp.
            Span span = new Span(FormattingSymbolLayoutBox.LINE_BREAK);
            span.FontSize = 5;
            para.Inlines.Add(span);
            section.Blocks.Add(para);
            Table table = new Table();
            // The heading table uses white border lines, unlike the grey-bordered legend table
            // below it.
            table.Borders = new TableBorders(new Border(1, BorderStyle.Single, System.Windows.Media.Color.FromRgb(255, 255, 255)));
            TableRow tableRow = new TableRow();
            table.Rows.Add(tableRow);
            TableCell cell = new TableCell();
            tableRow.Cells.Add(cell);
            cell.TextAlignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Left;
            cell.VerticalAlignment = Telerik.Windows.Documents.Layout.RadVerticalAlignment.Center;
            AddHeaderCellValue(cell, Application.Current.Resources["Header_TT_WHO"].ToString());
            section.Blocks.Add(table);
            // The legend table has one row. Each AddWhoSpecification call adds two cells, a
            // coloured bullet and its label, so six grades give twelve cells.
            Table innerTable = new Table();
            innerTable.Borders = new TableBorders(new Border(1, BorderStyle.Single, System.Windows.Media.Color.FromRgb(143, 143, 143)));
            section.Blocks.Add(innerTable);

            TableRow innerTableRow = new TableRow();
            innerTable.Rows.Add(innerTableRow);
            // Grades are listed from Grade3 down to Optimum. The grade name passed in picks the
            // bullet colour in AddSectionImage.
            AddWhoSpecification(innerTableRow, nameof(WHOGrade.Grade3), Application.Current.Resources["DistributedAnalysis_LegendName_Grade3"].ToString());
            AddWhoSpecification(innerTableRow, nameof(WHOGrade.Grade2), Application.Current.Resources["DistributedAnalysis_LegendName_Grade2"].ToString());
            AddWhoSpecification(innerTableRow, nameof(WHOGrade.Grade1), Application.Current.Resources["DistributedAnalysis_LegendName_Grade1"].ToString());
            // HighNormal gets a text cell width of 85 instead of the default 60.
            AddWhoSpecification(innerTableRow, nameof(WHOGrade.HighNormal), Application.Current.Resources["DistributedAnalysis_LegendName_HighNormal"].ToString(), 85);
            AddWhoSpecification(innerTableRow, nameof(WHOGrade.Normal), Application.Current.Resources["DistributedAnalysis_LegendName_Normal"].ToString());
            AddWhoSpecification(innerTableRow, nameof(WHOGrade.Optimum), Application.Current.Resources["DistributedAnalysis_LegendName_Optimal"].ToString());
            // HeaderTopMargin is set on the section passed in, so it affects that whole section,
            // not just this legend.
            section.HeaderTopMargin = 2000;

        }

        /// <summary>
        /// Creates the grade cell.
        /// </summary>
        /// <param name="tableRow">The table row.</param>
        /// <param name="imageName">Name of the image.</param>
        /// <param name="imageText">The image text.</param>
        /// <param name="cellWidth">The width of the text cell.</param>
        public static void AddWhoSpecification(TableRow tableRow, string imageName, string imageText, int cellWidth = 60)
        {

            // Bullet cell with preferred width 10. AddSectionImage later overrides the Center
            // vertical alignment set here with Top.
            TableCell imageCell = new TableCell();
            imageCell.TextAlignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Left;
            imageCell.VerticalAlignment = Telerik.Windows.Documents.Layout.RadVerticalAlignment.Center;
            imageCell.Padding = new Telerik.Windows.Documents.Layout.Padding(0, 1, 2, 0);
            imageCell.PreferredWidth = new TableWidthUnit(10);
            // imageName must be a WHOGrade member name to get a coloured bullet; any other text is
            // printed as it is.
            AddSectionImage(imageCell, imageName);
            tableRow.Cells.Add(imageCell);

            // Label cell. Its width comes from cellWidth, 60 by default, and its text is written
            // through AddHeaderCellValue.
            TableCell tableCell = new TableCell();
            tableCell.TextAlignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Left;
            tableCell.VerticalAlignment = Telerik.Windows.Documents.Layout.RadVerticalAlignment.Center;
            tableCell.Padding = new Telerik.Windows.Documents.Layout.Padding(0, 1, 10, 0);
            tableCell.PreferredWidth = new TableWidthUnit(cellWidth);
            AddHeaderCellValue(tableCell, imageText);
            tableRow.Cells.Add(tableCell);
        }
        /// <summary>
        /// Adds the section image.
        /// </summary>
        /// <param name="cell">The cell.</param>
        /// <param name="value">The value.</param>
        public static void AddSectionImage(TableCell cell, string value)
        {
            // Uses the same grade-to-colour mapping as the ImageForWHO branch of AddCellValue.
            // Each call appends one paragraph with one span to the cell.
            Paragraph paragraph = new Paragraph();
            cell.Blocks.Add(paragraph);
            // Forces top alignment, overriding whatever alignment the caller set on the cell.
            cell.VerticalAlignment = Telerik.Windows.Documents.Layout.RadVerticalAlignment.Top;
            // Null or blank values become a single space, so the Equals calls below never see
            // null.
            if (string.IsNullOrWhiteSpace(value))
                value = " ";
            Span span = new Span();
            // Optimum, Normal and HighNormal share green; Grade1 is yellow, Grade2 orange and
            // Grade3 red. An unmatched value is printed as text in the default colour.
            if (value.Equals(nameof(WHOGrade.Optimum), StringComparison.InvariantCultureIgnoreCase) || value.Equals(nameof(WHOGrade.Normal), StringComparison.InvariantCultureIgnoreCase) || value.Equals(nameof(WHOGrade.HighNormal), StringComparison.InvariantCultureIgnoreCase))
            {
                value = "•";
                span.ForeColor = System.Windows.Media.Color.FromRgb(101, 194, 148);
            }
            else if (value.Equals(nameof(WHOGrade.Grade2), StringComparison.InvariantCultureIgnoreCase))
            {
                value = "•";
                span.ForeColor = System.Windows.Media.Color.FromRgb(249, 164, 80);
            }
            else if (value.Equals(nameof(WHOGrade.Grade3), StringComparison.InvariantCultureIgnoreCase))
            {
                value = "•";
                span.ForeColor = System.Windows.Media.Color.FromRgb(240, 59, 67);
            }
            else if (value.Equals(nameof(WHOGrade.Grade1), StringComparison.InvariantCultureIgnoreCase))
            {
                value = "•";
                span.ForeColor = System.Windows.Media.Color.FromRgb(255, 212, 87);
            }
            span.FontWeight = System.Windows.FontWeights.Bold;
            // 18pt bold Verdana, the same bullet size as in AddCellValue's WHO column.
            span.FontSize = 18;
            span.FontFamily = new System.Windows.Media.FontFamily("Verdana");
            span.Text = value;
            paragraph.Inlines.Add(span);
        }
    }
}
