/*
 * Builds the scale-related parts of a Telerik RadDocument for PDF export by creating the
 * application's scale user controls off screen, fixing their size, hiding their interactive parts
 * and embedding each one in an InlineUIContainer inside a paragraph. The graph and overview
 * methods append a new section when their control reports data. Otherwise they write a title and a
 * no-measurements message into the document's last section, creating one if the document has none.
 * AddScaleAnalysis only returns its section, so the caller must add it. The grid helpers read the
 * current patient id and the global FromDate/ToDate to fetch measurements and flatten them into
 * export rows.
 */
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using MilaBex.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model;

namespace MilaBex.Client.HelperClasses
{
    public static partial class PDFExportMethodes
    {
        #region Scale
        /// <summary>
        /// Adds the scale graph for the given date range to the document
        /// </summary>
        static void AddScaleGraph(Telerik.Windows.Documents.Model.RadDocument document, DateTime sd, DateTime ed, ScaleToolTip scaleType)
        {
            Section section = null;
            // The control is built for the requested range, and its chartDataCount decides whether
            // a chart section or only a message is written.
            ucScalePulse scaleGraph = new ucScalePulse(sd, ed);
            if (scaleGraph.chartDataCount > 0)
            {
                section = new Section();

                // Title with date
                Paragraph headerInlines = new Paragraph();
                // The title call runs before headerInlines is added, so the paragraph holding the
                // chart follows whatever the title call adds to the section.
                SetDateRangeTitle(section, sd, ed, DeviceClassName.DiagnosticScaleMonitor);
                section.Blocks.Add(headerInlines);

                // Draw graph
                switch (scaleType)
                {
                    case ScaleToolTip.BodyFat:
                        {
                            scaleGraph.rbBF.IsChecked = true;
                            break;
                        }
                    case ScaleToolTip.Water:
                        {
                            scaleGraph.rbWaterPct.IsChecked = true;
                            break;
                        }
                    case ScaleToolTip.Muscle:
                        {
                            scaleGraph.rbMuscle.IsChecked = true;
                            break;
                        }
                }
                // The filter and add-image controls are collapsed so they do not appear in the
                // exported chart.
                scaleGraph.searchFilter.Visibility = Visibility.Collapsed;
                scaleGraph.grdAddImage.Visibility = Visibility.Collapsed;
                // This 630x1050 size matches the container size set below, so the chart fills its
                // inline box.
                scaleGraph.Height = 630;
                scaleGraph.Width = 1050;
                scaleGraph.HorizontalAlignment = HorizontalAlignment.Stretch;
                // Disabling the chart grid keeps the embedded chart static inside the document.
                scaleGraph.grdChartGridMain.IsEnabled = false;
                // Both handlers are called directly with null sender and args, so they must not
                // use either. The Loaded logic runs before the size handler lays out the chart.
                scaleGraph.ucScalePulse_Loaded(null, null);
                scaleGraph.Layoutroot_SizeChanged(null, null);
                InlineUIContainer container = new InlineUIContainer();
                container.UiElement = scaleGraph;

                container.Height = 630;
                container.Width = 1050;

                headerInlines.Inlines.Add(container);

                // The new section is added to the document only in the data branch.
                document.Sections.Add(section);
            }
            else
            {
                // With no data, the title and message go into the last existing section instead of
                // a new one. An empty document gets a fresh section first.
                section = document.Sections.LastOrDefault();
                if (section == null)
                {
                    section = new Section();
                    document.Sections.Add(section);
                }
                SetDateRangeTitle(section, sd, ed, DeviceClassName.DiagnosticScaleMonitor);
                SetNoMeasurementsFound(section, Application.Current.Resources["PatientDetail_LB_Msg"].ToString());
            }
        }

        /// <summary>
        /// Unlike the other two builders, this one takes no date range and does not check for empty
        /// data. It returns its section without adding it to a document.
        /// </summary>
        static Section AddScaleAnalysis()
        {
            Section section = new Section();

            Paragraph scaleAnalysisTextParagraph = new Paragraph();
            Paragraph scaleAnalysisImageParagraph = new Paragraph();

            // The text paragraph is added before the image paragraph, so the bold title sits above
            // the chart.
            section.Blocks.Add(scaleAnalysisTextParagraph);
            section.Blocks.Add(scaleAnalysisImageParagraph);

            scaleAnalysisTextParagraph.TextAlignment = RadTextAlignment.Left;
            Span scaleAnalysisTitle = new Span();
            scaleAnalysisTitle.Text = Application.Current.Resources["ScaleTabControl_TB_ScaleAnalysis"].ToString();
            scaleAnalysisTitle.FontWeight = FontWeights.Bold;
            scaleAnalysisTitle.ForeColor = Color.FromRgb(95, 95, 95);
            scaleAnalysisTitle.FontFamily = new FontFamily("Verdana");
            scaleAnalysisTitle.FontSize = 10;
            scaleAnalysisTextParagraph.Inlines.Add(scaleAnalysisTitle);

            ucScaleAnalysis scaleAnalysisChart = new ucScaleAnalysis(true);
            scaleAnalysisChart.searchFilter.Visibility = Visibility.Collapsed;
            scaleAnalysisChart.imgAdd.Visibility = Visibility.Collapsed;
            // DoPageLoad runs before PrepareDataForChart, and the prepared result is passed
            // straight to UpdateChartDataSource.
            scaleAnalysisChart.DoPageLoad();
            scaleAnalysisChart.UpdateChartDataSource(scaleAnalysisChart.PrepareDataForChart());
            scaleAnalysisChart.Height = 630;
            scaleAnalysisChart.Width = 1050;
            scaleAnalysisChart.grdChartGridMain.IsEnabled = false;
            // Group2 is disabled as well as the chart grid, leaving no interactive part in the
            // export.
            scaleAnalysisChart.Group2.IsEnabled = false;
            scaleAnalysisChart.VerticalAlignment = VerticalAlignment.Center;

            InlineUIContainer scaleAnalysisContainer = new InlineUIContainer();
            scaleAnalysisContainer.UiElement = scaleAnalysisChart;


            scaleAnalysisContainer.Height = 630;
            scaleAnalysisContainer.Width = 1050;

            scaleAnalysisImageParagraph.Inlines.Add(scaleAnalysisContainer);

            return section;
        }

        static void AddScaleOverview(Telerik.Windows.Documents.Model.RadDocument document, DateTime sd, DateTime ed)
        {
            Section section = new Section();

            ucOverviewOfScale ucScaleOverviewScreen = new ucOverviewOfScale(true);
            // The Loaded handler is invoked with nulls before isLastDataFound and txtblkDate are
            // read below.
            ucScaleOverviewScreen.ucOverviewOfScale_Loaded(null, null);
            if (ucScaleOverviewScreen.isLastDataFound)
            {
                section = new Section();
                Paragraph scaleOverviewImageParagraph = new Paragraph();
                Paragraph scaleOverviewTextParagraph = new Paragraph();

                section.Blocks.Add(scaleOverviewTextParagraph);
                section.Blocks.Add(scaleOverviewImageParagraph);

                scaleOverviewTextParagraph.TextAlignment = RadTextAlignment.Left; //for date and time section
                Span dateRangeText = new Span();
                // The title joins the overview resource text, " : " and the control's date text,
                // for example "<Overview> : <date shown by the control>".
                dateRangeText.Text = Application.Current.Resources["ScaleTabControl_TB_Overview"].ToString() + " : " + ucScaleOverviewScreen.txtblkDate.Text;
                dateRangeText.FontWeight = FontWeights.Bold;
                dateRangeText.ForeColor = Color.FromRgb(95, 95, 95);
                dateRangeText.FontFamily = new FontFamily("Verdana");
                dateRangeText.FontSize = 10;
                scaleOverviewTextParagraph.Inlines.Add(dateRangeText);

                // DoPageLoad runs after the title has already copied txtblkDate.
                ucScaleOverviewScreen.DoPageLoad();
                // Setting Max, Min and Width (and the heights below) to one value pins the control
                // at 900x550. It is centred inside the larger 1050x640 container.
                ucScaleOverviewScreen.MaxWidth = ucScaleOverviewScreen.MinWidth = ucScaleOverviewScreen.Width = 900;
                ucScaleOverviewScreen.MaxHeight = ucScaleOverviewScreen.MinHeight = ucScaleOverviewScreen.Height = 550;
                // The date panel is collapsed because the date already appears in the title. The
                // four info icons are hidden as well.
                ucScaleOverviewScreen.stkDate.Visibility = Visibility.Collapsed;
                ucScaleOverviewScreen.imgBMI_info_black.Visibility = Visibility.Collapsed;
                ucScaleOverviewScreen.imgBodyFAT_info_black.Visibility = Visibility.Collapsed;
                ucScaleOverviewScreen.imgWaterLevel_info_black.Visibility = Visibility.Collapsed;
                ucScaleOverviewScreen.imgMuscle_info_black.Visibility = Visibility.Collapsed;
                ucScaleOverviewScreen.VerticalAlignment = VerticalAlignment.Center;
                ucScaleOverviewScreen.HorizontalAlignment = HorizontalAlignment.Center;
                InlineUIContainer container = new InlineUIContainer();
                container.UiElement = ucScaleOverviewScreen;


                container.Height = 640;
                container.Width = 1050;

                scaleOverviewImageParagraph.Inlines.Add(container);

                document.Sections.Add(section);


            }
            else
            {
                // Without data the same title is still written, followed by the no-measurements
                // message, in the last section or a new one if the document is empty.
                section = document.Sections.LastOrDefault();
                if (section == null)
                {
                    section = new Section();
                    document.Sections.Add(section);
                }
                Paragraph scaleOverviewTextParagraph = new Paragraph();

                section.Blocks.Add(scaleOverviewTextParagraph);

                scaleOverviewTextParagraph.TextAlignment = RadTextAlignment.Left; //for date and time section
                Span dateRangeText = new Span();
                dateRangeText.Text = Application.Current.Resources["ScaleTabControl_TB_Overview"].ToString() + " : " + ucScaleOverviewScreen.txtblkDate.Text;
                dateRangeText.FontWeight = FontWeights.Bold;
                dateRangeText.ForeColor = Color.FromRgb(95, 95, 95);
                dateRangeText.FontFamily = new FontFamily("Verdana");
                dateRangeText.FontSize = 10;
                scaleOverviewTextParagraph.Inlines.Add(dateRangeText);


                SetNoMeasurementsFound(section, Application.Current.Resources["PatientDetail_LB_Msg"].ToString());
            }
        }
        /// <summary>
        /// A null fromDate or toDate reaches the service as DateTime.MinValue, because
        /// Convert.ToDateTime on a null value returns MinValue. The method returns null, not an
        /// empty list, when the service yields nothing, so callers must check for null.
        /// </summary>
        public static List<ScaleMeasurement> GetFilteredScaleData(DateTime? fromDate, DateTime? toDate)
        {
            List<ScaleMeasurement> data = new List<ScaleMeasurement>();
            ScaleMeasurementService ScaleMeasurementService = new ScaleMeasurementService();

            // The query uses the globally selected patient id, not a parameter.
            data = ScaleMeasurementService.GetScaleMeasurementsByPatientIdWithDateRange(GeneralDeclaration.currentSelectedPatientId, Convert.ToDateTime(fromDate),
                Convert.ToDateTime(toDate), false);

            if (data != null && data.Count > 0)
                return data;
            else
                return null;
        }
        /// <summary>
        /// Fetches measurements for the global FromDate/ToDate and maps each one to a
        /// PDFExportScaleMeasurementData row, in the order the service returned them.
        /// </summary>
        public static List<PDFExportScaleMeasurementData> populateScaleGridData()
        {
            List<ScaleMeasurement> scaleMeasurements = null;
            scaleMeasurements = GetFilteredScaleData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
            List<PDFExportScaleMeasurementData> list = new List<PDFExportScaleMeasurementData>();
            if (scaleMeasurements != null && scaleMeasurements.Count > 0)
            {
                // The two boolean flags become strings for the export grid. ShowImageForIsManualy
                // becomes the gray tick image path or an empty string, and IncludeInGraph becomes
                // "true" or an empty string. Comment takes CommentWithMedication.
                list = scaleMeasurements
                        .Select(i => new
                        PDFExportScaleMeasurementData
                        {
                            MeasurementDate = i.MeasurementDate,
                            Date = i.Date,
                            Time = i.Time,
                            WeightDisplayString = i.WeightDisplayString,
                            BodyFatPctString = i.BodyFatPctString,
                            BodyFatPctUpperString = i.BodyFatPctUpperString,
                            BodyFatPctLowerString = i.BodyFatPctLowerString,
                            WaterPctString = i.WaterPctString,
                            MusclePctString = i.MusclePctString,
                            MusclePctUpperString = i.MusclePctUpperString,
                            MusclePctLowerString = i.MusclePctLowerString,
                            BoneMassDisplayString = i.BoneMassDisplayString,
                            BMIString = i.BMIString,
                            BMRKCal = i.BMRKCal,
                            AMRKcalString = i.AMRKcalString,
                            ActivityGradeString = i.ActivityGradeString,
                            WaistCircumferenceDisplayString = i.WaistCircumferenceDisplayString,
                            HipCircumferenceDisplayString = i.HipCircumferenceDisplayString,
                            WHRString = i.WHRString,
                            TargetWeightDisplayString = i.TargetWeightDisplayString,
                            ImageForIsManually = i.ShowImageForIsManualy ? @"/Images\true_gray.png" : string.Empty,
                            IncludeInGraph = i.IncludeInGraph ? "true":string.Empty,
                            Comment = i.CommentWithMedication
                        }
                    ).ToList();
            }

            // Unlike GetFilteredScaleData, this never returns null. When nothing is found it
            // returns the empty list created above.
            return list;
        }


        #endregion

    }
}
