/*
 * Builds blood-pressure export rows and assembles a RadDocument for the scale report.
 * populateBPGridData loads the selected patient's measurements for the global date range through
 * GetFilteredBloodPressureData, sets the shared flag GeneralDeclaration.IsRestIndicatorShow and
 * maps each measurement to a PDFExportMesurmentData row. CreateScaleDocument appends optional
 * blocks to one document in a fixed order: patient details, medication, data grid, charts,
 * overview and analysis. GeneralDeclaration.FromDate, ToDate and currentSelectedPatientId are read
 * as shared state, so they must be set before either method is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using Devices = MilaBex.Core.Enums.Devices;
using MilaBex.Service;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model;

namespace MilaBex.Client.HelperClasses
{
    public static partial class PDFExportMethodes
    {
        /// <summary>
        /// Populate Grid data
        /// </summary>
        /// <param name="temp">The temp.</param>
        /// <returns>List of Graph Data</returns>
        public static List<PDFExportMesurmentData> populateBPGridData(bool temp)
        {
            List<Measurements> measurementData = null;

            // GetFilteredBloodPressureData returns null rather than an empty list when nothing is
            // found, so the check below covers both cases.
            measurementData = GetFilteredBloodPressureData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
            List<PDFExportMesurmentData> PDFExportMesurmentDataList = new List<PDFExportMesurmentData>();
            if (measurementData != null && measurementData.Count > 0)
            {
                // The double negation reads as "the device is one of BLE_BCG, BLE_BCG_WOW,
                // BLE_BCG_750 or BUC_019"; the flag turns true if at least one measurement comes
                // from such a device or was added manually.
                GeneralDeclaration.IsRestIndicatorShow = 
                    measurementData.Where(deviceId => !(deviceId.DeviceId.Value != Convert.ToInt32(Devices.BLE_BCG)
                        && deviceId.DeviceId.Value != Convert.ToInt32(Devices.BLE_BCG_WOW) 
                        && deviceId.DeviceId.Value != Convert.ToInt32(Devices.BLE_BCG_750)
                        && deviceId.DeviceId.Value != Convert.ToInt32(Devices.BUC_019)) || deviceId.IsAddedManually).ToList().Count > 0;

                // Systolic and Diastolic must hold values, because their Value is read for the WHO
                // grade; IncludeInGraph and ImageForIsManually carry "true" or an empty string
                // rather than a bool.
                PDFExportMesurmentDataList = measurementData.Select(i => new PDFExportMesurmentData()
                {
                    MeasurementDate = i.MeasurementDate,
                    Date = i.Date,
                    Time = i.Time,
                    DayDuration = i.TimePeriodCultured,
                    Systolic = i.Systolic,
                    Diastolic = i.Diastolic,
                    Pulse = i.Pulse,
                    MAD = i.MAD,
                    StressLevel = i.StressLevel,
                    HeartDisorder = i.HeartRhythmDisturbance,
                    RestingIndicator = i.RestIndicator,
                    ImageForWHO = HelperMethods.GetWHOGrade(i.Systolic.Value, (double)i.Diastolic.Value),
                    IncludeInGraph = i.IncludeInGraph ? "true" : string.Empty,
                    ImageForIsManually = (i.IsAddedManually || i.IsUpdatedManually) ? "true" : string.Empty,
                    Comment = i.CommentWithMedication
                }).ToList();
            }
            else
            {
                // With no data the rest indicator stays visible, and the caller gets an empty
                // list, not null.
                GeneralDeclaration.IsRestIndicatorShow = true;
            }

            return PDFExportMesurmentDataList;
        }

        /// <summary>
        /// Fill GetFilteredBloodPressureData
        /// </summary>
        public static List<Measurements> GetFilteredBloodPressureData(DateTime? fromDate, DateTime? toDate)
        {
            List<Measurements> applicationData = new List<Measurements>();

            //Step 1 - Get filter data
            MeasurementsService measurementService = new MeasurementsService();
            // A null fromDate or toDate goes through Convert.ToDateTime(object), which gives
            // DateTime.MinValue.
            applicationData = measurementService.SelectMeasurementsByPatientIdWithDateRange(GeneralDeclaration.currentSelectedPatientId, Convert.ToDateTime(fromDate), Convert.ToDateTime(toDate));

            //Step 2 - Return data if any
            if (applicationData != null)
            {
                // Both a null and an empty result end at the shared return null below.
                if (applicationData.Count > 0)
                {
                    return applicationData;
                }
            }
            return null;
        }

        /// <summary>
        /// Create Scale Document
        /// </summary>
        /// <returns></returns>
        public static RadDocument CreateScaleDocument(Boolean showUserData = true, Boolean showMedicationData = true, Boolean showDataGrid = true, Boolean showChart = true, ScaleToolTip scaleType = ScaleToolTip.IdealWeight, Boolean showDistributedAnalysis = true, Boolean showAnalysis = true, Boolean showOverview = true)
        {
            RadDocument radDocument = new RadDocument();

            // One instance is shared by the grid and chart blocks, so scale data is loaded only
            // once when both are requested.
            PDFExportMesurmentScale measurement = null;

            if (showUserData)
            {
                FillPatientDetailsForPrintPDF(radDocument, DeviceClassName.DiagnosticScaleMonitor);
            }

            if (showMedicationData)
            {
                CreateMedicationDocument(radDocument);
            }

            if (showDataGrid)
            {
                measurement = new PDFExportMesurmentScale();
                measurement.scaleMeasurement = (populateScaleGridData());

                // Create Section
                var section = radDocument.Sections.LastOrDefault();
                if (section == null)
                {
                    section = new Section();
                    radDocument.Sections.Add(section);
                }

                //Create Empty Paragraph to Add Some Space
                if (measurement.scaleMeasurement != null && measurement.scaleMeasurement.Any())
                {
                    // The paragraph opens with a line break for spacing, then shows the count
                    // label followed by the number of rows, e.g. "<label> 12 ".
                    var noMeasurements = new Paragraph();
                    section.Blocks.Add(noMeasurements);
                    noMeasurements.Inlines.Add(new Span(FormattingSymbolLayoutBox.LINE_BREAK));
                    noMeasurements.TextAlignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Left;
                    Span spanSystolicMeasure = new Span();
                    spanSystolicMeasure.Text = Application.Current.Resources["Scale_Print_DataCount"].ToString() + " " + measurement.scaleMeasurement.Count.ToString() + " ";
                    spanSystolicMeasure.ForeColor = System.Windows.Media.Color.FromRgb((byte)95, (byte)95, (byte)95);
                    spanSystolicMeasure.FontFamily = new System.Windows.Media.FontFamily("Verdana");
                    spanSystolicMeasure.FontSize = 10;
                    noMeasurements.Inlines.Add(spanSystolicMeasure);

                    //Create Grid
                    CreateGridDocumentScale(radDocument, measurement, true);

                    // The WHR legend follows the grid and is built only when rows exist.
                    var paraWHR = new Paragraph();
                    section.Blocks.Add(paraWHR);
                    paraWHR.TextAlignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Left;
                    Span spanWHR = new Span();
                    spanWHR.Text = "\n" + Application.Current.Resources["ShowWHR_TT_WHR"].ToString() + " = " + Application.Current.Resources["ShowWHR_TT_ToolTip"].ToString();
                    spanWHR.FontWeight = FontWeights.Bold;
                    spanWHR.ForeColor = System.Windows.Media.Color.FromRgb((byte)95, (byte)95, (byte)95);
                    spanWHR.FontFamily = new System.Windows.Media.FontFamily("Verdana");
                    spanWHR.FontSize = 10;
                    paraWHR.Inlines.Add(spanWHR);
                }
                else // Show Message
                {
                    // Create Empty Paragraph to Add Some Space
                    var noMeasurements = new Paragraph();
                    section.Blocks.Add(noMeasurements);
                    noMeasurements.TextAlignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Left;
                    Span spanSystolicMeasure = new Span();
                    spanSystolicMeasure.Text = Application.Current.Resources["ScaleTabControl_TB_ScaleData"].ToString();
                    spanSystolicMeasure.FontWeight = FontWeights.Bold;
                    spanSystolicMeasure.ForeColor = System.Windows.Media.Color.FromRgb((byte)95, (byte)95, (byte)95);
                    spanSystolicMeasure.FontFamily = new System.Windows.Media.FontFamily("Verdana");
                    spanSystolicMeasure.FontSize = 10;
                    noMeasurements.Inlines.Add(spanSystolicMeasure);

                    SetNoMeasurementsFound(section, Application.Current.Resources["PatientDetail_LB_Msg"].ToString());
                }
            }

            if (showChart)
            {
                // Loads the data here when the grid block was skipped.
                if (measurement == null)
                {
                    measurement = new PDFExportMesurmentScale();
                    measurement.scaleMeasurement = (populateScaleGridData());
                }

                // Splits the range into graphs of at least one calendar month; months without data
                // are merged into the following graph.
                DateTime startDate = GeneralDeclaration.FromDate;
                while (startDate <= GeneralDeclaration.ToDate)
                {
                    // Gives the last day of startDate's month: Jan 15 → Feb 15 → minus 15 days →
                    // Jan 31.
                    DateTime endDate = startDate.AddMonths(1).AddDays(-startDate.AddMonths(1).Day);
                    DateTime graphEndDate = endDate;
                    int count = 0;
                    // Merging only happens when the month ends inside the range; otherwise the
                    // graph end is clamped to ToDate below.
                    if (endDate.Date <= GeneralDeclaration.ToDate.Date)
                    {
                        // Extends endDate one month at a time until a period with data is found or
                        // ToDate is reached.
                        while (count == 0)
                        {
                            count = measurement.scaleMeasurement.Where(deviceId => deviceId.MeasurementDate >= startDate && deviceId.MeasurementDate <= endDate).Count();
                            if (count > 0)
                            {
                                graphEndDate = endDate;
                                break;
                            }
                            else if (endDate.Date >= GeneralDeclaration.ToDate.Date)
                            {
                                graphEndDate = GeneralDeclaration.ToDate.Date;
                                break;
                            }

                            graphEndDate = endDate;
                            // Moves to the end of the next month: Jan 31 → Feb 1 → Mar 1 → minus 1
                            // day → Feb 28 (or 29).
                            endDate = graphEndDate.AddDays(1).AddMonths(1).AddDays(-graphEndDate.AddDays(1).AddMonths(1).Day);
                        }
                    }

                    // Example with FromDate Jan 15, ToDate Mar 10 and data only in February:
                    // January is empty, so the first graph covers Jan 15–Feb 28; the next start is
                    // Mar 1, whose month end lies past ToDate, so the second graph is Mar 1–Mar
                    // 10.
                    AddScaleGraph(radDocument, startDate, graphEndDate.Date > GeneralDeclaration.ToDate.Date ? GeneralDeclaration.ToDate.Date : graphEndDate, scaleType);
                    // Starting the next graph the day after this one's end keeps graphs from
                    // overlapping and ends the loop once ToDate is passed.
                    startDate = graphEndDate.AddDays(1);
                }
            }

            if (showOverview)
            {
                // The overview always covers the whole range, not the monthly slices used by the
                // charts.
                AddScaleOverview(radDocument, GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
            }

            if (showAnalysis)
            {
                // The analysis is added as its own section after all earlier blocks.
                radDocument.Sections.Add(AddScaleAnalysis());
            }

            return radDocument;
        }
    }
}
