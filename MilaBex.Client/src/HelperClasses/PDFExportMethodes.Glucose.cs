/*
 * Builds the glucose part of a PDF export in a Telerik RadDocument: a bordered measurement table,
 * a three-entry colour legend, and a chart section. CreateGridDocumentGlucose writes the table
 * into the document's first section, with an optional grey header row followed by one row per
 * measurement. Each column takes its alignment and preferred width from the
 * PDFExportMesurmentGlucose object, so header and data cells share one layout source.
 * AddGlucoseGraph renders a ucGlucosePulse control for a date range into a new section, or adds a
 * title and a no-measurements message to the last section when the chart has no data. Cell text is
 * written through the shared helpers AddHeaderCellValue and AddCellValue.
 */
using System;
using System.Linq;
using static MilaBex.Core.Enums;
using Telerik.Windows.Controls;
using System.Windows;
using MilaBex.Core;
using Telerik.Windows.Documents.Model;
using System.Windows.Media;
using Telerik.Windows.Documents.Layout;
using MilaBex.Core.Entity;

namespace MilaBex.Client.HelperClasses
{
    /// <summary>
    /// Contains helper methodes to create customized pdf export for all measurement type.
    /// </summary>
    public static partial class PDFExportMethodes
    {
        #region GlucoseMethodes
        /// <summary>
        /// Creates the grid document glucose.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="measurment">The measurment.</param>
        /// <param name="isShowColumnHeaders">if set to <c>true</c> [is show column headers].</param>
        public static void CreateGridDocumentGlucose(RadDocument document, PDFExportMesurmentGlucose measurment, bool isShowColumnHeaders = true)
        {
            // The table goes into the first section, not the last. A document with no sections
            // gets a new empty one, so the method also works on a blank RadDocument.
            Section section = document.Sections.FirstOrDefault();
            if (section == null)
            {
                section = new Section();
                document.Sections.Add(section);
            }

            // The table is appended after any blocks already in the section. Calling this method
            // twice on the same document therefore stacks a second table below the first rather
            // than replacing it.
            Table table = new Table();
            // A single 1.0-wide mid-grey (150,150,150) border is applied to the whole table, so
            // header and data cells need no borders of their own.
            table.Borders = new TableBorders(new Border(1.0f, BorderStyle.Single, Color.FromRgb(150, 150, 150)));
            section.Blocks.Add(table);

            // When isShowColumnHeaders is false, no header row is built and the first data row
            // becomes the table's first row. Column widths still apply, because every data cell
            // sets its own PreferredWidth from the same size properties.
            if (isShowColumnHeaders)
            {
                TableRow headerRow = new TableRow();
                table.Rows.Add(headerRow);

                // Each header cell follows one pattern. It takes the column's alignment, top
                // alignment and the shared padding, gets its caption from measurment through
                // AddHeaderCellValue, and is sized from the column's *_Size value. It is then
                // shaded light grey (215,215,215), which only header cells receive.
                TableCell datecells = new TableCell();
                datecells.TextAlignment = measurment.Date_Alignment;//Important
                datecells.Padding = new Padding(2, 5, 2, 0);
                datecells.VerticalAlignment = RadVerticalAlignment.Top;//Important
                AddHeaderCellValue(datecells, measurment.Date_Header);//Important
                // The *_Size value is cast to float before the TableWidthUnit is built from it.
                // For example, a Date_Size of 80 becomes 80f, which the layout uses as the
                // preferred width of this column.
                datecells.PreferredWidth = new TableWidthUnit((float)measurment.Date_Size);
                datecells.Background = Color.FromRgb(215, 215, 215);
                headerRow.Cells.Add(datecells);

                TableCell timecells = new TableCell();
                timecells.TextAlignment = measurment.Time_Alignment;//Important
                timecells.VerticalAlignment = RadVerticalAlignment.Top;
                timecells.Padding = new Padding(2, 5, 2, 0);
                AddHeaderCellValue(timecells, measurment.Time_Header);//Important
                timecells.PreferredWidth = new TableWidthUnit((float)measurment.Time_Size);
                timecells.Background = Color.FromRgb(215, 215, 215);
                headerRow.Cells.Add(timecells);

                TableCell dayduration = new TableCell();
                dayduration.TextAlignment = measurment.DayDuration_Alignment;//Important
                dayduration.Padding = new Padding(2, 5, 2, 0);
                dayduration.VerticalAlignment = RadVerticalAlignment.Top;//Important
                AddHeaderCellValue(dayduration, measurment.DayDuration_Header);//Important
                dayduration.PreferredWidth = new TableWidthUnit((float)measurment.DayDuration_Size);
                dayduration.Background = Color.FromRgb(215, 215, 215);
                headerRow.Cells.Add(dayduration);

                TableCell ImageForSports = new TableCell();
                ImageForSports.TextAlignment = measurment.ImageForSports_Alignment;//Important
                ImageForSports.Padding = new Padding(2, 5, 2, 0);
                ImageForSports.VerticalAlignment = RadVerticalAlignment.Top;//Important
                AddHeaderCellValue(ImageForSports, measurment.ImageForSports_Header);//Important
                ImageForSports.PreferredWidth = new TableWidthUnit((float)measurment.ImageForSports_Size);
                ImageForSports.Background = Color.FromRgb(215, 215, 215);
                headerRow.Cells.Add(ImageForSports);

                // From here the blood-sugar column's alignment is reused by the HbA1c, bread-unit,
                // insulin and long-acting insulin headers. HbA1c and bread units also take their
                // width from SugarLeval_Size.
                TableCell SugarLeval = new TableCell();
                SugarLeval.TextAlignment = measurment.SugarLeval_Alignment;//Important
                SugarLeval.Padding = new Padding(2, 5, 2, 0);
                SugarLeval.VerticalAlignment = RadVerticalAlignment.Top;//Important
                AddHeaderCellValue(SugarLeval, measurment.SugarLeval_Header);//Important
                SugarLeval.PreferredWidth = new TableWidthUnit((float)measurment.SugarLeval_Size);
                SugarLeval.Background = Color.FromRgb(215, 215, 215);
                headerRow.Cells.Add(SugarLeval);

                // The HbA1c, bread-unit, insulin and long-insulin headers have their own caption
                // properties. Their alignment, however, comes from SugarLeval_Alignment, so
                // changing that one value realigns all five headers.
                TableCell HbA1c = new TableCell();
                HbA1c.TextAlignment = measurment.SugarLeval_Alignment;//Important
                HbA1c.Padding = new Padding(2, 5, 2, 0);
                HbA1c.VerticalAlignment = RadVerticalAlignment.Top;//Important
                AddHeaderCellValue(HbA1c, measurment.hBA1C_Header);//Important
                HbA1c.PreferredWidth = new TableWidthUnit((float)measurment.SugarLeval_Size); ;
                HbA1c.Background = Color.FromRgb(215, 215, 215);
                headerRow.Cells.Add(HbA1c);

                TableCell BreadUnit = new TableCell();
                BreadUnit.TextAlignment = measurment.SugarLeval_Alignment;//Important
                BreadUnit.Padding = new Padding(2, 5, 2, 0);
                BreadUnit.VerticalAlignment = RadVerticalAlignment.Top;//Important
                AddHeaderCellValue(BreadUnit, measurment.Bread_Header);//Important
                BreadUnit.PreferredWidth = new TableWidthUnit((float)measurment.SugarLeval_Size);
                BreadUnit.Background = Color.FromRgb(215, 215, 215);
                headerRow.Cells.Add(BreadUnit);

                TableCell Insulin = new TableCell();
                Insulin.TextAlignment = measurment.SugarLeval_Alignment;//Important
                Insulin.Padding = new Padding(2, 5, 2, 0);
                Insulin.VerticalAlignment = RadVerticalAlignment.Top;//Important
                AddHeaderCellValue(Insulin, measurment.Insulin_Header);//Important
                Insulin.PreferredWidth = new TableWidthUnit((float)measurment.Insulin_Size);
                Insulin.Background = Color.FromRgb(215, 215, 215);
                headerRow.Cells.Add(Insulin);

                TableCell InsulinLong = new TableCell();
                InsulinLong.TextAlignment = measurment.SugarLeval_Alignment;//Important
                InsulinLong.Padding = new Padding(2, 5, 2, 0);
                InsulinLong.VerticalAlignment = RadVerticalAlignment.Top;//Important
                AddHeaderCellValue(InsulinLong, measurment.InsulinLong_Header);//Important
                InsulinLong.PreferredWidth = new TableWidthUnit((float)measurment.InsulinLong_Size);
                InsulinLong.Background = Color.FromRgb(215, 215, 215);
                headerRow.Cells.Add(InsulinLong);

                // The target-image, manual-entry and include-in-graph columns get text captions in
                // the header row like every other column. Only their data cells are written
                // through the three-argument AddCellValue.
                TableCell ImageGlucoseTarget = new TableCell();
                ImageGlucoseTarget.TextAlignment = measurment.GlucoseTargetImage_Alignment;//Important
                ImageGlucoseTarget.Padding = new Padding(2, 5, 2, 0);
                ImageGlucoseTarget.VerticalAlignment = RadVerticalAlignment.Top;//Important
                AddHeaderCellValue(ImageGlucoseTarget, measurment.GlucoseTargetImage_Header);  //Important
                ImageGlucoseTarget.PreferredWidth = new TableWidthUnit((float)measurment.GlucoseTargetImage_Size);
                ImageGlucoseTarget.Background = Color.FromRgb(215, 215, 215);
                headerRow.Cells.Add(ImageGlucoseTarget);

                TableCell ImageForIsManually = new TableCell();
                ImageForIsManually.TextAlignment = measurment.ImageForIsManually_Alignment;//Important
                ImageForIsManually.Padding = new Padding(2, 5, 2, 0);
                ImageForIsManually.VerticalAlignment = RadVerticalAlignment.Top;//Important
                AddHeaderCellValue(ImageForIsManually, measurment.ImageForIsManually_Header);//Important     
                ImageForIsManually.PreferredWidth = new TableWidthUnit((float)measurment.ImageForIsManually_Size);
                ImageForIsManually.Background = Color.FromRgb(215, 215, 215);
                headerRow.Cells.Add(ImageForIsManually);

                TableCell IncludeInGraph = new TableCell();
                IncludeInGraph.TextAlignment = measurment.IncludeInGraph_Alignment;//Important
                IncludeInGraph.Padding = new Padding(2, 5, 2, 0);
                IncludeInGraph.VerticalAlignment = RadVerticalAlignment.Top;//Important
                AddHeaderCellValue(IncludeInGraph, measurment.IncludeInGraph_Header);//Important
                IncludeInGraph.PreferredWidth = new TableWidthUnit((float)measurment.IncludeInGraph_Size);
                IncludeInGraph.Background = Color.FromRgb(215, 215, 215);
                headerRow.Cells.Add(IncludeInGraph);

                // The comment column is the last header cell and the last data cell. Its position
                // must stay last in both loops so the header still lines up with the values
                // beneath it.
                TableCell CommentCell = new TableCell();
                CommentCell.TextAlignment = measurment.Comment_Alignment;//Important
                CommentCell.Padding = new Padding(2, 5, 2, 0);
                CommentCell.VerticalAlignment = RadVerticalAlignment.Top;//Important
                AddHeaderCellValue(CommentCell, measurment.Comment_Header);//Important
                CommentCell.PreferredWidth = new TableWidthUnit((float)measurment.Comment_Size);
                CommentCell.Background = Color.FromRgb(215, 215, 215);
                headerRow.Cells.Add(CommentCell);
            }

            // One data row is added per entry in measurment.glucoseMeasurement, in the
            // collection's order. An empty collection leaves only the header row, or an empty
            // table when headers are off. The collection itself must not be null, because foreach
            // would throw.
            foreach (PDFExportGlucoseMeasurementData item in measurment.glucoseMeasurement)
            {
                // The row is added to the table before its cells are created. The cells are then
                // appended one by one, so the order of the blocks below sets the column order.
                TableRow datarow = new TableRow();
                table.Rows.Add(datarow);

                // Data cells repeat the header's alignment, padding and width for their column.
                // They get no background and no explicit vertical alignment. A value is written
                // only after the cell's alignment and padding are set.
                TableCell Datacell = new TableCell();
                Datacell.TextAlignment = measurment.Date_Alignment;
                Datacell.Padding = new Padding(2, 5, 2, 0);
                // A null Date is turned into an empty string before AddCellValue is called, so the
                // cell always gets some text, even if it is blank. Every nullable field below
                // follows this same pattern.
                AddCellValue(Datacell, item.Date != null ? item.Date.ToString() : string.Empty);//Important
                Datacell.PreferredWidth = new TableWidthUnit((float)measurment.Date_Size);
                datarow.Cells.Add(Datacell);

                TableCell TimeCell = new TableCell();
                TimeCell.TextAlignment = measurment.Time_Alignment;
                TimeCell.Padding = new Padding(2, 5, 2, 0);
                AddCellValue(TimeCell, item.Time != null ? item.Time.ToString() : string.Empty);//Important
                TimeCell.PreferredWidth = new TableWidthUnit((float)measurment.Time_Size);
                datarow.Cells.Add(TimeCell);

                TableCell DayDuration = new TableCell();
                DayDuration.TextAlignment = measurment.DayDuration_Alignment;
                DayDuration.Padding = new Padding(2, 5, 2, 0);
                AddCellValue(DayDuration, item.DayDuration != null ? item.DayDuration.ToString() : string.Empty);//Important    
                DayDuration.PreferredWidth = new TableWidthUnit((float)measurment.DayDuration_Size);
                datarow.Cells.Add(DayDuration);

                TableCell ImageForSports = new TableCell();
                ImageForSports.TextAlignment = measurment.ImageForSports_Alignment;
                ImageForSports.Padding = new Padding(2, 5, 2, 0);
                // The sports-image value is passed with its column name as a third argument. Only
                // the four image and flag columns (ImageForSports, GlucoseTargetImage,
                // ImageForIsManually, IncludeInGraph) use this form; all other cells call the
                // two-argument AddCellValue.
                AddCellValue(ImageForSports, item.ImageForSports != null ? item.ImageForSports.ToString() : string.Empty, "ImageForSports");//Important
                ImageForSports.PreferredWidth = new TableWidthUnit((float)measurment.ImageForSports_Size);
                datarow.Cells.Add(ImageForSports);

                TableCell SugarLeval = new TableCell();
                SugarLeval.TextAlignment = measurment.SugarLeval_Alignment;
                SugarLeval.Padding = new Padding(2, 5, 2, 0);
                AddCellValue(SugarLeval, item.SugarLeval != null ? item.SugarLeval.ToString() : string.Empty); //Important
                SugarLeval.PreferredWidth = new TableWidthUnit((float)measurment.SugarLeval_Size);
                datarow.Cells.Add(SugarLeval);

                // The HbA1c, bread-unit, insulin and long-insulin data cells all use
                // SugarLeval_Alignment and SugarLeval_Size, so these columns follow the
                // blood-sugar column's settings.
                TableCell HbA1c = new TableCell();
                HbA1c.TextAlignment = measurment.SugarLeval_Alignment;
                HbA1c.Padding = new Padding(2, 5, 2, 0);
                AddCellValue(HbA1c, item.hBA1c != null ? item.hBA1c.ToString() : string.Empty);//Important    
                HbA1c.PreferredWidth = new TableWidthUnit((float)measurment.SugarLeval_Size);
                datarow.Cells.Add(HbA1c);

                TableCell BreadUnit = new TableCell();
                BreadUnit.TextAlignment = measurment.SugarLeval_Alignment;
                BreadUnit.Padding = new Padding(2, 5, 2, 0);
                AddCellValue(BreadUnit, item.BreadUnits != null ? item.BreadUnits.ToString() : string.Empty);//Important     
                BreadUnit.PreferredWidth = new TableWidthUnit((float)measurment.SugarLeval_Size);
                datarow.Cells.Add(BreadUnit);

                TableCell Insulin = new TableCell();
                Insulin.TextAlignment = measurment.SugarLeval_Alignment;
                Insulin.Padding = new Padding(2, 5, 2, 0);
                AddCellValue(Insulin, item.Insulin != null ? item.Insulin.ToString() : string.Empty);//Important        
                Insulin.PreferredWidth = new TableWidthUnit((float)measurment.SugarLeval_Size);
                datarow.Cells.Add(Insulin);

                TableCell InsulinLong = new TableCell();
                InsulinLong.TextAlignment = measurment.SugarLeval_Alignment;
                InsulinLong.Padding = new Padding(2, 5, 2, 0);
                AddCellValue(InsulinLong, item.InsulinLong != null ? item.InsulinLong.ToString() : string.Empty);//Important       
                InsulinLong.PreferredWidth = new TableWidthUnit((float)measurment.SugarLeval_Size);
                datarow.Cells.Add(InsulinLong);

                // The target-image cell uses 0 as the second padding value where other cells use
                // 5. Its value is converted with ToString directly, with no null check, so
                // GlucoseTargetImage must be non-null for every item.
                TableCell targetImage = new TableCell();
                targetImage.TextAlignment = measurment.GlucoseTargetImage_Alignment;
                targetImage.Padding = new Padding(2, 0, 2, 0);
                AddCellValue(targetImage, item.GlucoseTargetImage.ToString(), "GlucoseTargetImage");//Important             
                targetImage.PreferredWidth = new TableWidthUnit((float)measurment.GlucoseTargetImage_Size);
                datarow.Cells.Add(targetImage);

                TableCell ImageForIsManually = new TableCell();
                ImageForIsManually.TextAlignment = measurment.ImageForIsManually_Alignment;
                // The last three data cells use 0 as the third padding value, while their header
                // cells use 2. This applies only to the data rows.
                ImageForIsManually.Padding = new Padding(2, 5, 0, 0);
                AddCellValue(ImageForIsManually, item.ImageForIsManually != null ? item.ImageForIsManually.ToString() : string.Empty, "ImageForIsManually");//Important   
                ImageForIsManually.PreferredWidth = new TableWidthUnit((float)measurment.ImageForIsManually_Size);
                datarow.Cells.Add(ImageForIsManually);

                TableCell IncludeInGraph = new TableCell();
                IncludeInGraph.TextAlignment = measurment.IncludeInGraph_Alignment;
                IncludeInGraph.Padding = new Padding(2, 5, 0, 0);
                AddCellValue(IncludeInGraph, item.IncludeInGraph != null ? item.IncludeInGraph.ToString() : string.Empty, "IncludeInGraph");//Important
                IncludeInGraph.PreferredWidth = new TableWidthUnit((float)measurment.IncludeInGraph_Size);
                datarow.Cells.Add(IncludeInGraph);

                TableCell CommentCell = new TableCell();
                CommentCell.TextAlignment = measurment.Comment_Alignment;
                CommentCell.Padding = new Padding(2, 5, 0, 0);
                // Comment text is passed through ToString only when it is non-null. A missing
                // comment becomes an empty cell instead of throwing.
                AddCellValue(CommentCell, item.Comment != null ? item.Comment.ToString() : string.Empty);//Important         
                CommentCell.PreferredWidth = new TableWidthUnit((float)measurment.Comment_Size);
                datarow.Cells.Add(CommentCell);
            }
        }

        /// <summary>
        /// Creates the glucose legend.
        /// </summary>
        /// <param name="section">The section.</param>
        public static void CreateGlucoseLegend(Section section)
        {
            // A line-break span in a 5-point font is placed in its own paragraph before the
            // legend. This gives a small, fixed gap between whatever the section already holds and
            // the legend table.
            Paragraph paragraph1 = new Paragraph();
            Span span1 = new Span(FormattingSymbolLayoutBox.LINE_BREAK);
            span1.FontSize = 5;
            paragraph1.Inlines.Add(span1);
            section.Blocks.Add(paragraph1);

            // The legend table is given a border with BorderStyle.None, so the colour entries
            // appear without grid lines even though a border colour is supplied.
            Table table1 = new Table();
            table1.Borders = new TableBorders(new Border(1.0f, BorderStyle.None, Color.FromRgb(143, 143, 143)));
            section.Blocks.Add(table1);
            // All three legend entries share one row. Each AddGlocoseLegendPart call appends two
            // cells, a bullet and a label, so the row ends up with six cells in the order too low,
            // within range, too high.
            TableRow tableRow = new TableRow();
            table1.Rows.Add(tableRow);

            // The colours are orange for too low, green for within range and red for too high. The
            // label texts come from application resources, so each resource key must exist; a
            // missing key yields null and the ToString call fails.
            AddGlocoseLegendPart(tableRow, Color.FromRgb(255, 165, 0), Application.Current.Resources["GlucosePulse_TB_TooLow"].ToString());
            AddGlocoseLegendPart(tableRow, Color.FromRgb(85, 202, 138), Application.Current.Resources["GlucosePulse_TB_Within"].ToString());
            AddGlocoseLegendPart(tableRow, Color.FromRgb(255, 85, 85), Application.Current.Resources["GlucosePulse_TB_TooHigh"].ToString());
            // The header top margin is set on the section that was passed in. This changes the
            // layout of that whole section, not just the legend.
            section.HeaderTopMargin = 2000;
        }

        /// <summary>
        /// Adds the glocose legend part.
        /// </summary>
        /// <param name="tableRow">The table row.</param>
        /// <param name="color">The color.</param>
        /// <param name="val">The value to add.</param>
        private static void AddGlocoseLegendPart(TableRow tableRow, Color color, string val)
        {
            // The first cell, 10 units wide, holds a large bold Verdana bullet in the entry's
            // colour. This bullet is the only place the colour appears; the label cell beside it
            // uses the normal header text style.
            TableCell cell11 = new TableCell();
            cell11.TextAlignment = RadTextAlignment.Left;
            cell11.VerticalAlignment = RadVerticalAlignment.Center;
            cell11.Padding = new Padding(0, 1, 2, 0);
            cell11.PreferredWidth = new TableWidthUnit(10.00);
            Paragraph paragrapgType = new Paragraph();
            cell11.Blocks.Add(paragrapgType);
            // This assignment replaces the Center alignment set a few lines above, so the bullet
            // cell ends up aligned to the top.
            cell11.VerticalAlignment = RadVerticalAlignment.Top;
            Span spantype = new Span();
            spantype.FontWeight = FontWeights.Bold;
            spantype.FontSize = 18;
            spantype.FontFamily = new FontFamily("Verdana");
            spantype.Text = "•";
            spantype.ForeColor = color;
            paragrapgType.Inlines.Add(spantype);
            tableRow.Cells.Add(cell11);

            // The second cell, 80 units wide, carries the label through AddHeaderCellValue. Its
            // larger third padding value (10) separates this entry from the next bullet in the
            // row.
            TableCell cell12 = new TableCell();
            cell12.TextAlignment = RadTextAlignment.Left;
            cell12.VerticalAlignment = RadVerticalAlignment.Center;
            cell12.Padding = new Padding(0, 1, 10, 0);
            cell12.PreferredWidth = new TableWidthUnit(80.00);
            AddHeaderCellValue(cell12, val);
            tableRow.Cells.Add(cell12);
        }

        /// <summary>
        /// Adds the glucose graph.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="sd">The sd.</param>
        /// <param name="ed">The ed.</param>
        private static void AddGlucoseGraph(RadDocument document, DateTime sd, DateTime ed)
        {
            Section section;
            // The control is built for the sd–ed range, and chartDataCount is read from it to
            // choose between a rendered chart and a text message.
            ucGlucosePulse element = new ucGlucosePulse(sd, ed);

            // With data, the chart always gets a fresh section holding the date-range title and
            // one paragraph. That section is added to the document only after it is fully filled
            // in.
            if (element.chartDataCount > 0)
            {
                section = new Section();
                Paragraph paragraphGraph = new Paragraph();
                SetDateRangeTitle(section, sd, ed, DeviceClassName.BloodGlucoseMonitor);
                section.Blocks.Add(paragraphGraph);
                // The search filter and the add-image grid are collapsed, and the chart grid is
                // disabled. This leaves only the chart itself visible in the exported image.
                element.searchFilter.Visibility = System.Windows.Visibility.Collapsed;
                element.grdAddImage.Visibility = System.Windows.Visibility.Collapsed;
                // The control is fixed at 1050 by 630. The InlineUIContainer below is given the
                // same size, so the chart fills its slot in the paragraph exactly.
                element.Height = 630;
                element.Width = 1050;
                element.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                element.grdChartGridMain.IsEnabled = false;
                // The Loaded and LayoutUpdated handlers are called directly with null sender and
                // arguments. Both handlers must therefore work without those parameters, and they
                // run after the size and visibility settings above.
                element.ucGlucosePulse_Loaded(null, null);
                element.Layoutroot_LayoutUpdated(null, null);
                // The search-filter grid is collapsed after the handlers have run, so this setting
                // is the last one applied before the control is wrapped.
                element.grdSearchfilter.Visibility = System.Windows.Visibility.Collapsed;
                // The control is wrapped in an InlineUIContainer placed inside the paragraph. This
                // is how the WPF chart is embedded as an inline element of the document.
                InlineUIContainer container = new InlineUIContainer();
                container.UiElement = element;
                container.Height = 630;
                container.Width = 1050;
                paragraphGraph.Inlines.Add(container);
                document.Sections.Add(section);
            }
            else
            {
                // Without data, no new section is created. The title and message go into the
                // document's last section instead, or into a new one if the document has none.
                section = document.Sections.LastOrDefault();
                if (section == null)
                {
                    section = new Section();
                    document.Sections.Add(section);
                }
                SetDateRangeTitle(section, sd, ed, DeviceClassName.BloodGlucoseMonitor);
                // The no-measurements text is read from application resources under
                // PatientDetail_LB_Msg and added after the date-range title in the same section.
                SetNoMeasurementsFound(section, Application.Current.Resources["PatientDetail_LB_Msg"].ToString());
            }
        }
        #endregion
    }
}
