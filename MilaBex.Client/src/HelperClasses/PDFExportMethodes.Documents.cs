/*
 * Builds the printable reports for blood pressure, glucose, activity, sleep, pulse oximeter, pulse
 * and temperature readings as Telerik RadDocuments. Each builder optionally writes the patient
 * details and the medication part, then gathers that device's readings for the GeneralDeclaration
 * date range once. It passes the count and a grid callback to AddGridPart, and passes the reading
 * dates and a chart callback to AddGraphsByMonth. Parts are appended in call order. Legends and
 * help text go into whatever section is last at that moment, so reordering calls moves them.
 * populateGlucoseGridData and populateActivityGridData turn entity rows into the export rows the
 * grids print.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using MilaBex.Service;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model;

namespace MilaBex.Client.HelperClasses
{
    /// <summary>
    /// The report documents of the devices other than the scale (CreateScaleDocument), built the
    /// same way from the parts the print dialog (chPrintPDFReports) offers: user data, medication,
    /// the data grid, one chart per month and the device's analysis parts.
    /// </summary>
    public static partial class PDFExportMethodes
    {
        #region Documents

        /// <summary>
        /// Create Blood Pressure Document
        /// </summary>
        public static RadDocument CreateBPDocument(Boolean showUserData = true, Boolean showMedicationData = true, Boolean showDataGrid = true, Boolean showChart = true, Boolean showDistributedAnalysis = true, Boolean showAnalysis = true, Boolean showMAD = false)
        {
            RadDocument radDocument = new RadDocument();
            if (showUserData)
                FillPatientDetailsForPrintPDF(radDocument, DeviceClassName.BloodPressureMonitor);
            if (showMedicationData)
                CreateMedicationDocument(radDocument);

            PDFExportMesurment measurement = new PDFExportMesurment();
            // The readings are gathered even when the grid is hidden, because the chart periods
            // are worked out from their dates.
            measurement.Measurments = populateBPGridData(true);
            if (showDataGrid)
            {
                // The MAD and WHO legends explain the grid's columns, so they follow it.
                if (AddGridPart(radDocument, measurement.Measurments.Count, "TabControl_TB_Analysis", () => CreateGridDocument(radDocument, measurement, true)))
                {
                    // AddGridPart returned true, so a section exists and Sections.Last() is the
                    // one the grid part was written to; the help text and WHO table follow the
                    // grid there.
                    CreateMAPHelp(radDocument.Sections.Last());
                    CreateWHOSpecification(radDocument.Sections.Last());
                }
            }
            // Readings without a MeasurementDate are left out here, since they cannot be placed in
            // any month.
            if (showChart)
                AddGraphsByMonth(measurement.Measurments.Where(m => m.MeasurementDate.HasValue).Select(m => m.MeasurementDate.Value), (sd, ed) => AddGraph(radDocument, sd, ed, showMAD));
            // Unlike the monthly charts, the distribution part covers the whole FromDate to ToDate
            // range in one call.
            if (showDistributedAnalysis)
                AddBPDistibutedGrpah(radDocument, GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
            // The analysis arrives as a finished Section and is appended after everything else.
            if (showAnalysis)
                radDocument.Sections.Add(AddBPAnanlysis());
            return radDocument;
        }

        /// <summary>
        /// Create Glucose Document
        /// </summary>
        public static RadDocument CreateGlucoseDocument(Boolean showUserData = true, Boolean showMedicationData = true, Boolean showDataGrid = true, Boolean showChart = true)
        {
            RadDocument radDocument = new RadDocument();
            if (showUserData)
                FillPatientDetailsForPrintPDF(radDocument, DeviceClassName.BloodGlucoseMonitor);
            if (showMedicationData)
                CreateMedicationDocument(radDocument);

            // A null result from the service becomes an empty list, so the grid part writes the
            // not-found note and the chart loop sees no dates.
            List<GlucoseMeasurement> glucoseMeasurements = new GlucoseMeasurementService().GetGlucoseMeasurementsByPatientIdWithDateRange(GeneralDeclaration.currentSelectedPatientId, GeneralDeclaration.FromDate, GeneralDeclaration.ToDate, false, "") ?? new List<GlucoseMeasurement>();
            if (showDataGrid)
            {
                // Export rows are built only for the grid; the charts use the entity dates
                // directly.
                PDFExportMesurmentGlucose measurement = new PDFExportMesurmentGlucose();
                measurement.glucoseMeasurement = populateGlucoseGridData(glucoseMeasurements);
                // The legend is written only when at least one reading was printed, since
                // AddGridPart returns false for an empty list.
                if (AddGridPart(radDocument, measurement.glucoseMeasurement.Count, "GlucoseTabControl_TB_GlucoseData", () => CreateGridDocumentGlucose(radDocument, measurement, true)))
                    CreateGlucoseLegend(radDocument.Sections.Last());
            }
            if (showChart)
                AddGraphsByMonth(glucoseMeasurements.Select(g => g.MeasurementDate), (sd, ed) => AddGlucoseGraph(radDocument, sd, ed));
            return radDocument;
        }

        /// <summary>
        /// Create Activity Document; asType chooses the chart's series.
        /// </summary>
        public static RadDocument CreateActivityDocument(Boolean showUserData = true, Boolean showMedicationData = true, Boolean showDataGrid = true, Boolean showChart = true, ASType asType = ASType.Step)
        {
            RadDocument radDocument = new RadDocument();
            if (showUserData)
                FillPatientDetailsForPrintPDF(radDocument, DeviceClassName.ActivitySensor);
            if (showMedicationData)
                CreateMedicationDocument(radDocument);

            // A null from GetFilteredActivityData is replaced by an empty list, so Count and
            // Select below work on no data.
            List<ASMeasurements> activityMeasurements = GetFilteredActivityData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate) ?? new List<ASMeasurements>();
            if (showDataGrid)
            {
                PDFExportMesurmentActivity measurement = new PDFExportMesurmentActivity();
                measurement.ActivityMeasurement = populateActivityGridData(activityMeasurements);
                // The result is ignored because the activity report has no legend to add after the
                // grid.
                AddGridPart(radDocument, measurement.ActivityMeasurement.Count, "ASTabControl_TB_ASData", () => CreateActivityGridDocument(radDocument, measurement, true));
            }
            // asType is handed to every monthly chart, so all of them show the same series.
            if (showChart)
                AddGraphsByMonth(activityMeasurements.Select(a => a.MeasurementDate), (sd, ed) => AddActivityGraph(radDocument, sd, ed, asType));
            return radDocument;
        }

        /// <summary>
        /// Create Sleep Document
        /// </summary>
        public static RadDocument CreateSleepDocument(Boolean showUserData = true, Boolean showMedicationData = true, Boolean showDataGrid = true, Boolean showChart = true)
        {
            RadDocument radDocument = new RadDocument();
            if (showUserData)
                FillPatientDetailsForPrintPDF(radDocument, DeviceClassName.Sleep);
            if (showMedicationData)
                CreateMedicationDocument(radDocument);

            PDFExportMesurmentSleep measurement = new PDFExportMesurmentSleep();
            // The ?? keeps Count at 0 rather than failing when no rows come back, which sends
            // AddGridPart to the not-found branch.
            measurement.sleepMeasurement = populateSleepGridData() ?? new List<PDFExportSleepMeasurementData>();
            if (showDataGrid)
                AddGridPart(radDocument, measurement.sleepMeasurement.Count, "SleepActivity_ExcelHeader", () => CreateGridDocumentSleep(radDocument, measurement, true));
            if (showChart)
            {
                AddGraphsByMonth(measurement.sleepMeasurement.Select(s => s.MeasurementDate), (sd, ed) => AddSleepGraph(radDocument, sd, ed));
                // The sleep legend goes after the last chart section and is written whether or not
                // any period had data.
                CreateSleepLegend(radDocument.Sections.Last());
            }
            return radDocument;
        }

        /// <summary>
        /// Create Pulse Oximeter Document
        /// </summary>
        public static RadDocument CreatePulseOximeterDocument(Boolean showUserData = true, Boolean showMedicationData = true, Boolean showDataGrid = true, Boolean showChart = true)
        {
            RadDocument radDocument = new RadDocument();
            if (showUserData)
                FillPatientDetailsForPrintPDF(radDocument, DeviceClassName.PulseOximeter);
            if (showMedicationData)
                CreateMedicationDocument(radDocument);

            PDFExportMesurmentPulseOximeter measurement = new PDFExportMesurmentPulseOximeter();
            measurement.PulseOximeterMeasurement = populatePulseOximeterGridData() ?? new List<PDFExportPulseOximeterMeasurementData>();
            if (showDataGrid)
                AddGridPart(radDocument, measurement.PulseOximeterMeasurement.Count, "PulseOximeter_ExcelHeader", () => CreateGridDocumentPulseOximeter(radDocument, measurement, true));
            if (showChart)
                AddGraphsByMonth(measurement.PulseOximeterMeasurement.Select(p => p.Date), (sd, ed) => AddPulseOximeterGraph(radDocument, sd, ed));
            return radDocument;
        }

        /// <summary>
        /// Create Pulse Document
        /// </summary>
        public static RadDocument CreatePulseDocument(Boolean showUserData = true, Boolean showMedicationData = true, Boolean showDataGrid = true, Boolean showChart = true)
        {
            RadDocument radDocument = new RadDocument();
            if (showUserData)
                FillPatientDetailsForPrintPDF(radDocument, DeviceClassName.Pulse);
            if (showMedicationData)
                CreateMedicationDocument(radDocument);

            PDFExportMesurmentPulse measurement = new PDFExportMesurmentPulse();
            measurement.PulseMeasurement = populatePulseGridData() ?? new List<PDFExportPulseMeasurementData>();
            if (showDataGrid)
                AddGridPart(radDocument, measurement.PulseMeasurement.Count, "Pulse_ExcelHeader", () => CreateGridDocumentPulse(radDocument, measurement, true));
            if (showChart)
                AddGraphsByMonth(measurement.PulseMeasurement.Select(p => p.MeasurementDate), (sd, ed) => AddPulseGraph(radDocument, sd, ed));
            return radDocument;
        }

        /// <summary>
        /// Create Temperature Document. The temperature report has user data, medication, grid and
        /// chart parts only; the other flags are taken as the print dialog hands them over and
        /// are not used.
        /// </summary>
        public static RadDocument CreateTemperatureDocument(Boolean showUserData, Boolean showMedicationData, Boolean showDataGrid, Boolean showChart, Boolean showDistributedAnalysis, Boolean showAnalysis, Boolean showOverview, Boolean showMAD, Boolean print)
        {
            RadDocument radDocument = new RadDocument();
            if (showUserData)
                FillPatientDetailsForPrintPDF(radDocument, DeviceClassName.Temperature);
            if (showMedicationData)
                CreateMedicationDocument(radDocument);

            PDFExportMesurmentTemperature measurement = new PDFExportMesurmentTemperature();
            measurement.temperatureMeasurement = populateTemperatureGridData() ?? new List<PDFExportTemperatureMeasurementData>();
            if (showDataGrid)
                AddGridPart(radDocument, measurement.temperatureMeasurement.Count, "Temperature_Print_Header", () => CreateGridDocumentTemperature(radDocument, measurement, true));
            if (showChart)
                AddGraphsByMonth(measurement.temperatureMeasurement.Select(t => t.Date), (sd, ed) => AddTemperatureGraph(radDocument, sd, ed));
            return radDocument;
        }

        #endregion

        #region Parts

        /// <summary>
        /// Writes the grid part as CreateScaleDocument does: the number of readings and the grid,
        /// or the bold title and the not-found note when there are none.
        /// </summary>
        /// <returns>Whether the grid was written</returns>
        private static bool AddGridPart(RadDocument document, int count, string titleKey, Action createGrid)
        {
            // The grid part is appended to the last section so it follows the user data and
            // medication parts written before it.
            Section section = document.Sections.LastOrDefault();
            if (section == null)
            {
                // On an empty document a section is made here, so callers can use Sections.Last()
                // after this method returns.
                section = new Section();
                document.Sections.Add(section);
            }

            Paragraph paragraph = new Paragraph();
            section.Blocks.Add(paragraph);
            paragraph.TextAlignment = RadTextAlignment.Left;
            Span span = new Span();
            span.ForeColor = Color.FromRgb(95, 95, 95);
            span.FontFamily = new FontFamily("Verdana");
            span.FontSize = 10;
            // With readings, the paragraph reads as a line break followed by the count; with none,
            // it is the bold part title.
            if (count > 0)
            {
                paragraph.Inlines.Add(new Span(FormattingSymbolLayoutBox.LINE_BREAK));
                // For count 12 the text is the Scale_Print_DataCount resource, a space, "12" and a
                // trailing space.
                span.Text = Application.Current.Resources["Scale_Print_DataCount"].ToString() + " " + count.ToString() + " ";
                paragraph.Inlines.Add(span);
                // createGrid runs after the count paragraph is in place, so a grid writer that
                // appends to this section puts its table below the count.
                createGrid();
            }
            else
            {
                // titleKey is read only in the empty case, so an empty part still shows which part
                // it is above the not-found note.
                span.Text = Application.Current.Resources[titleKey].ToString();
                span.FontWeight = FontWeights.Bold;
                paragraph.Inlines.Add(span);
                SetNoMeasurementsFound(section, Application.Current.Resources["PatientDetail_LB_Msg"].ToString());
            }
            // Callers use this to decide whether a legend belonging to the grid should follow.
            return count > 0;
        }

        /// <summary>
        /// Adds one chart per month from FromDate to ToDate as CreateScaleDocument does: a month
        /// without readings is merged with the following ones until one has readings, and no
        /// chart reaches past ToDate.
        /// </summary>
        private static void AddGraphsByMonth(IEnumerable<DateTime> measurementDates, Action<DateTime, DateTime> addGraph)
        {
            // The dates are materialised once because Any runs over them on every pass of the
            // inner loop.
            List<DateTime> dates = measurementDates.ToList();
            DateTime startDate = GeneralDeclaration.FromDate;
            while (startDate <= GeneralDeclaration.ToDate)
            {
                // The end is the last day of startDate's month: for 15 Jan, 15 Feb minus 15 days
                // gives 31 Jan; for 31 Jan, 28 Feb minus 28 days also gives 31 Jan.
                DateTime endDate = startDate.AddMonths(1).AddDays(-startDate.AddMonths(1).Day);
                DateTime graphEndDate = endDate;
                // Merging is tried only when the month ends by ToDate; a final month running past
                // ToDate is charted as is and clamped below.
                if (endDate.Date <= GeneralDeclaration.ToDate.Date)
                {
                    // While the current span holds no reading it is widened month by month, so
                    // empty months do not get a chart of their own.
                    while (!dates.Any(d => d >= startDate && d <= endDate))
                    {
                        // Reaching ToDate with still no reading ends the widening at ToDate, so
                        // the empty tail becomes one last period.
                        if (endDate.Date >= GeneralDeclaration.ToDate.Date)
                        {
                            graphEndDate = GeneralDeclaration.ToDate.Date;
                            break;
                        }
                        // Moves the end to the last day of the following month: 31 Jan becomes 1
                        // Feb, then 1 Mar, minus one day gives 28 Feb in a non-leap year.
                        endDate = endDate.AddDays(1).AddMonths(1).AddDays(-endDate.AddDays(1).AddMonths(1).Day);
                        graphEndDate = endDate;
                    }
                }

                // Example: FromDate 10 Jan, ToDate 20 Mar, readings only in March; January and
                // February are empty, the span widens to 31 Mar, and one chart covering 10 Jan to
                // 20 Mar is added.
                addGraph(startDate, graphEndDate.Date > GeneralDeclaration.ToDate.Date ? GeneralDeclaration.ToDate.Date : graphEndDate);
                // The next period starts the day after the unclamped end; when that end was past
                // ToDate, the loop stops.
                startDate = graphEndDate.AddDays(1);
            }
        }

        /// <summary>
        /// The glucose rows of the report, in the display unit of the current user.
        /// </summary>
        public static List<PDFExportGlucoseMeasurementData> populateGlucoseGridData(List<GlucoseMeasurement> glucoseMeasurements)
        {
            // DayDuration is looked up in the application resources by the key that
            // GetDurationForGlucoseMeasurements builds from the duration setting and the marking.
            // Flag columns carry "true" or an empty string for the image cells. The sugar level is
            // formatted with the app culture, so its decimal separator follows that culture.
            return glucoseMeasurements.Select(i => new PDFExportGlucoseMeasurementData()
            {
                Date = i.Date,
                Time = i.Time,
                DayDuration = Application.Current.Resources[HelperMethods.GetDurationForGlucoseMeasurements(Convert.ToInt32(i.DeviceClassDurationSettingId), Convert.ToInt32(i.Marking)).ToString()].ToString(),
                ImageForSports = i.Marking == Convert.ToInt16(GlucoseMealTiming.Post) ? "true" : string.Empty,
                SugarLeval = i.SugarLevelForSettingsUnit.ToString(GeneralDeclaration.CurrentAppCultureInfo),
                hBA1c = i.strhBA1c,
                BreadUnits = i.strBreadUnits,
                Insulin = i.strInsulin,
                InsulinLong = i.strInsulinLong,
                GlucoseTargetImage = HelperMethods.GetGlucoseTargetsGrade(i.SugarLevelForSettingsUnit, GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit).ToString(),
                ImageForIsManually = (i.IsAddedManually || i.IsUpdatedManually) ? "true" : string.Empty,
                IncludeInGraph = i.IncludeInGraph ? "true" : string.Empty,
                Comment = i.CommentWithMedication
            }).ToList();
        }

        /// <summary>
        /// The activity rows of the report: one per day, each with its sessions.
        /// </summary>
        public static List<PDFExportActivityMasterMeasurementData> populateActivityGridData(List<ASMeasurements> activityMeasurements)
        {
            // One master row per day, with that day's sessions copied into nested detail rows. The
            // manual flag becomes "true" or empty, while the detail IncludeInGraph is copied as
            // is.
            return activityMeasurements.Select(i => new PDFExportActivityMasterMeasurementData()
            {
                MeasurementDate = i.MeasurementDate,
                TotalStepsWalked = i.TotalStepsWalked,
                TotalStepsRun = i.TotalStepsRun,
                TotalNormalDuration = i.TotalNormalDuration,
                TotalIntensiveDuration = i.TotalIntensiveDuration,
                TotalNormalDistanceKm = i.TotalNormalDistanceKm,
                TotalIntensiveDistanceKm = i.TotalIntensiveDistanceKm,
                TotalNormalDistanceMile = i.TotalNormalDistanceMile,
                TotalIntensiveDistanceMile = i.TotalIntensiveDistanceMile,
                FatBurntGram = i.FatBurntGram,
                FatBurntOunce = i.FatBurntOunce,
                FatBurnt = i.FatBurntToDisplay,
                DailyKKcal = i.DailyKKcal,
                SmileLevel = i.SmileLevel,
                SmileLevelImage = i.SmileLevelImage,
                ASMeasurementDetails = i.ASMeasurementDetails.Select(d => new PDFExportActivityDetailMeasurementData()
                {
                    MeasurementDate = d.MeasurementDate,
                    MeasurementTime = d.MeasurementTime,
                    NormalDuration = d.NormalDuration,
                    IntensiveDuration = d.IntensiveDuration,
                    StepWalked = d.StepWalked,
                    StepRun = d.StepRun,
                    ImageForIsManually = (d.IsAddedManually || d.IsUpdatedManually) ? "true" : string.Empty,
                    IncludeInGraph = d.IncludeInGraph,
                    CommentWithMedication = d.CommentWithMedication
                }).ToList()
            }).ToList();
        }

        #endregion
    }
}
