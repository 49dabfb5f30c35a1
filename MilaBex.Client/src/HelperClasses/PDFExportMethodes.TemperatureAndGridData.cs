/*
 * Loads a patient's pulse, sleep, pulse-oximeter and temperature measurements and reshapes them
 * into row objects for PDF export, and builds the temperature chart and table inside a Telerik
 * RadDocument. The GetFiltered methods query a service for
 * GeneralDeclaration.currentSelectedPatientId over a date range and return null instead of an
 * empty list. The populate grid methods read the shared GeneralDeclaration.FromDate and ToDate,
 * project each record into an export row, and on an empty result set
 * GeneralDeclaration.IsRestIndicatorShow to true and return null, so callers must null-check.
 * AddTemperatureGraph embeds a chart control or a no-measurements message, and
 * CreateGridDocumentTemperature appends a bordered table of temperature rows.
 */
#region All Using

using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using MilaBex.Core.Entity;
using MilaBex.Service;
using static MilaBex.Core.Enums;
using System.Windows.Markup;
using System.Xml.XPath;
using MilaBex.Core;
using Telerik.Windows.Documents.FormatProviders.Pdf;
using Telerik.Windows.Documents.Model;
using System.Windows.Media;
using Telerik.Windows.Documents.Layout;
using System.Windows;

#endregion

namespace MilaBex.Client.HelperClasses
{
    public static partial class PDFExportMethodes
    {
        #region Convert To BaseResultSet - Generic method

        /// <summary>
        /// Fetches the current patient's pulse records between the two dates and returns them with
        /// medication text merged into each comment, or null when the service returns null or
        /// nothing. A null fromDate or toDate becomes DateTime.MinValue through Convert.ToDateTime,
        /// so a missing bound turns into the earliest possible date.
        /// </summary>
        public static List<PulseMeasurements> GetFilteredPulseData(DateTime? fromDate, DateTime? toDate)
        {
            List<PulseMeasurements> lstMeasurements = new List<PulseMeasurements>();
            PulseService services = new PulseService();

            lstMeasurements = services.SelectMeasurementsByPatientIdWithDateRange(GeneralDeclaration.currentSelectedPatientId, Convert.ToDateTime(fromDate), Convert.ToDateTime(toDate));

            if (lstMeasurements != null && lstMeasurements.Count > 0)
            {
                foreach (var item in lstMeasurements)
                {
                    // Overwrites Comment in place on each returned entity, so the caller receives
                    // the combined comment rather than the stored one.
                    item.Comment = GeneralMethods.GetCommentWithMedication(item.PulseMeasurementID, item.Comment);
                }

                return lstMeasurements;
            }
            else
            {
                // Null, not an empty list, signals "no data"; populatePulseGridData relies on this
                // by checking both null and Count.
                return null;
            }
        }
        /// <summary>
        /// Builds sleep export rows for the shared FromDate/ToDate range; returns null and raises
        /// the rest indicator flag when there is nothing to show.
        /// </summary>
        public static List<MilaBex.Core.Entity.PDFExportSleepMeasurementData> populateSleepGridData()
        {
            var lstMeasurements = GetFilteredSleepData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
            List<MilaBex.Core.Entity.PDFExportSleepMeasurementData> filterData = null;

            string TotalSleep;

            if (lstMeasurements != null && lstMeasurements.Count > 0)
            {
                foreach (var item in lstMeasurements)
                {
                    TotalSleep = item.ConvertedTotalSleep;
                }

                if (lstMeasurements != null && lstMeasurements.Count > 0)
                {
                    // Every sleep record must have a Date, because Date.Value throws
                    // InvalidOperationException on a null. Boolean flags become strings:
                    // IncludeInGraph is "true" or empty, and a record added or updated manually
                    // gets the gray tick image path, otherwise empty.
                    filterData = lstMeasurements.Select(i => new PDFExportSleepMeasurementData()
                    {
                        MeasurementDate = i.Date.Value,
                        ConvertedTotalSleep = i.ConvertedTotalSleep,
                        ConvertedDeepSleep = i.ConvertedTotalDeepSleep,
                        ConvertedLightSleep = i.ConvertedTotalLightSleep,
                        ConvertedAwake = i.ConvertedTotalAwake,
                        TargetAchieved = i.TargetAcheived,
                        IncludeInGraph = i.IncludeInGraph ? "true" : string.Empty,
                        ImageForIsManually = (i.IsAddedManually || i.IsUpdatedManually) ? "/Images\\true_gray.png" : string.Empty,
                        Comment = i.Comment
                    }).ToList();
                }
            }
            else
            {
                // The flag is only ever set to true here, never cleared, so it stays set for the
                // caller to read after any grid with no data.
                GeneralDeclaration.IsRestIndicatorShow = true;
            }

            return filterData;
        }
        /// <summary>
        /// Builds pulse-oximeter export rows from the shared date range. MeasurementDate holds
        /// StartDate as a short date string in the current culture, while Date keeps the raw
        /// StartDate value alongside it.
        /// </summary>
        public static List<MilaBex.Core.Entity.PDFExportPulseOximeterMeasurementData> populatePulseOximeterGridData()
        {
            var lstMeasurements = GetFilteredPulseOximeterData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
            List<MilaBex.Core.Entity.PDFExportPulseOximeterMeasurementData> filterData = null;
            if (lstMeasurements != null && lstMeasurements.Count > 0)
            {
                filterData = lstMeasurements.Select(i => new PDFExportPulseOximeterMeasurementData()
                {
                    MeasurementDate = i.StartDate.ToShortDateString(),
                    Date = i.StartDate,
                    Converted_PulseOximeter_Start_time = i.ConvertedStartTime,
                    Converted_PulseOximeter_End_time = i.ConvertedEndTime,
                    Converted_PulseOximeter_Duration = i.ConvertedDuration,
                    Converted_PulseOximeter_Sp02_Min = i.ConvertedSPO2MinVal,
                    Converted_PulseOximeter_Sp02_Max = i.ConvertedSPO2MaxVal,
                    PulseOximeter_Sp02_Average = i.SPO2AvgVal,
                    PulseOximeter_Pulse_Or_min_Average_For_Grid = i.PulseAvgVal,
                    IncludeInGraph = i.IncludeInGraph ? "true" : string.Empty,
                    ImageForIsManually = (i.IsAddedManually || i.IsUpdatedManually) ? "/Images\\true_gray.png" : string.Empty,
                    Comment = i.Comment
                }).ToList();
            }
            else
            {
                // Same empty-data handling as the other grids: the shared indicator flag is set
                // and null is returned.
                GeneralDeclaration.IsRestIndicatorShow = true;
            }
            return filterData;
        }
        /// <summary>
        /// Adds a temperature chart for sd to ed to the document, or, when the chart has no data
        /// points, writes the date-range title and a "no measurements" message into the existing
        /// last section instead.
        /// </summary>
        private static void AddTemperatureGraph(RadDocument document, DateTime sd, DateTime ed)
        {
            Section section;
            var ucTemperature = new ucTemperatureChart(sd, ed);
            // The chart's data list is filled before chartDataCount is read below, which decides
            // between the chart branch and the message branch.
            ucTemperature.dataList = ucTemperature.PrepareDataForChart();
            // The control's size is pinned to 1050 by 640, the same size given to the
            // InlineUIContainer below, so the embedded element and its container match.
            ucTemperature.MinWidth = 1050;
            ucTemperature.Width = 1050;
            ucTemperature.MinHeight = 640;
            ucTemperature.Height = 640;

            if (ucTemperature.chartDataCount > 0)
            {
                // A new section is created only when there is data; SetDateRangeTitle runs on it
                // before the chart paragraph is appended to its blocks.
                section = new Section();
                var paragraph = new Paragraph();
                SetDateRangeTitle(section, sd, ed, MilaBex.Core.Enums.DeviceClassName.Temperature);
                section.Blocks.Add(paragraph);

                ucTemperature.HorizontalAlignment = HorizontalAlignment.Stretch;
                // Collapses the chart's search filter grid so only the chart itself appears in the
                // exported page.
                ucTemperature.grdSearchFilter.Visibility = Visibility.Collapsed;
                InlineUIContainer uicontainer = new InlineUIContainer();
                uicontainer.UiElement = ucTemperature;
                uicontainer.Height = 640;
                uicontainer.Width = 1050;
                paragraph.Inlines.Add(uicontainer);

                document.Sections.Add(section);
            }
            else
            {
                // With no data, the message goes into the last existing section rather than a new
                // one; a section is created only if the document has none.
                section = document.Sections.LastOrDefault();
                if (section == null)
                {
                    section = new Section();
                    document.Sections.Add(section);
                }
                SetDateRangeTitle(section, sd, ed, MilaBex.Core.Enums.DeviceClassName.Temperature);
                // The message text comes from the application resource key PatientDetail_LB_Msg.
                SetNoMeasurementsFound(section, Application.Current.Resources["PatientDetail_LB_Msg"].ToString());
            }
        }

        /// <summary>
        /// Builds temperature export rows from the shared date range, taking the value from
        /// AvgValueAndAvgValueSemi and the comment from CommentWithMedication.
        /// </summary>
        public static List<PDFExportTemperatureMeasurementData> populateTemperatureGridData()
        {
            var lstMeasurements = GetFilteredTemperatureData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
            List<PDFExportTemperatureMeasurementData> filterData = null;
            if (lstMeasurements != null && lstMeasurements.Count > 0)
            {
                filterData = lstMeasurements.Select(i => new PDFExportTemperatureMeasurementData()
                {
                    Date = i.MeasurementDate,
                    Time = i.MeasurementTime,
                    Value = i.AvgValueAndAvgValueSemi,
                    Comment = i.CommentWithMedication
                }).ToList();
            }
            else
            {
                GeneralDeclaration.IsRestIndicatorShow = true;
            }
            return filterData;
        }

        /// <summary>
        /// Appends a table of temperature measurements to the document's first section, creating
        /// one if the document has none. With several sections, the table always lands in the
        /// first, unlike AddTemperatureGraph, which writes its message into the last.
        /// </summary>
        public static void CreateGridDocumentTemperature(RadDocument document, PDFExportMesurmentTemperature measurment, bool isShowColumnHeaders = true)
        {
            var section = document.Sections.FirstOrDefault();
            if (section == null)
            {
                section = new Section();
                document.Sections.Add(section);
            }
            var table = new Table();
            // set the borders of the table.
            table.Borders = new TableBorders(
                new Border(1, BorderStyle.Single, Color.FromRgb(150, 150, 150)));
            section.Blocks.Add(table);

            // isAdvancedUser is false when no patient details are loaded.
            bool isAdvancedUser = (GeneralDeclaration.currentPatientDetails != null && GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase));

            // When false, the table gets only data rows; each call still creates its own table.
            if (isShowColumnHeaders)
            {
                TableRow row = new TableRow();
                table.Rows.Add(row);

                // Add cells.
                TableCell cell = new TableCell();
                cell.TextAlignment = measurment.Temperature_Date_Alignment;
                cell.Padding = new Padding(5, 5, 2, 0);
                cell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(cell, measurment.Temperature_Date_Header);
                cell.PreferredWidth = new TableWidthUnit((float)measurment.Temperature_Date_Size);
                cell.Background = Color.FromRgb(215, 215, 215);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.TextAlignment = measurment.Temperature_Time_Alignment;
                cell.Padding = new Padding(5, 5, 2, 0);
                cell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(cell, measurment.Temperature_Time_Header);
                cell.PreferredWidth = new TableWidthUnit((float)measurment.Temperature_Time_Size);
                cell.Background = Color.FromRgb(215, 215, 215);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.TextAlignment = measurment.Temperature_Value_Alignment;
                cell.Padding = new Padding(5, 5, 5, 0);
                cell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(cell, measurment.Temperature_Value_Header);
                cell.PreferredWidth = new TableWidthUnit((float)measurment.Temperature_Value_Size);
                cell.Background = Color.FromRgb(215, 215, 215);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.TextAlignment = measurment.Comment_Alignment;
                cell.Padding = new Padding(5, 5, 5, 0);
                cell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(cell, measurment.Comment_Header);
                cell.PreferredWidth = new TableWidthUnit((float)measurment.Comment_Size);
                cell.Background = Color.FromRgb(215, 215, 215);
                row.Cells.Add(cell);
            }

            // One table row per entry in temperatureMeasurement; an empty list yields a
            // header-only table, and a null list would make the foreach throw.
            foreach (PDFExportTemperatureMeasurementData i in measurment.temperatureMeasurement)
            {
                TableRow datarow = new TableRow();
                table.Rows.Add(datarow);

                TableCell datacell = new TableCell();
                datacell.TextAlignment = measurment.Temperature_Date_Alignment;
                datacell.Padding = new Padding(5, 5, 2, 0);
                // Date and time cells use DateToDisplay and TimeToDisplay rather than the raw Date
                // and Time fields filled by populateTemperatureGridData.
                AddCellValue(datacell, i.DateToDisplay, false);
                datacell.PreferredWidth = new TableWidthUnit((float)measurment.Temperature_Date_Size);
                datarow.Cells.Add(datacell);

                datacell = new TableCell();
                datacell.TextAlignment = measurment.Temperature_Time_Alignment;
                datacell.Padding = new Padding(5, 5, 2, 0);
                AddCellValue(datacell, i.TimeToDisplay, false);
                datacell.PreferredWidth = new TableWidthUnit((float)measurment.Temperature_Time_Size);
                datarow.Cells.Add(datacell);

                datacell = new TableCell();
                datacell.TextAlignment = measurment.Temperature_Value_Alignment;
                datacell.Padding = new Padding(5, 5, 2, 0);
                // A null value or comment is written as an empty string, so every row keeps all
                // four cells.
                AddCellValue(datacell, i.Value != null ? i.Value.ToString() : string.Empty, false);
                datacell.PreferredWidth = new TableWidthUnit((float)measurment.Temperature_Value_Size);
                datarow.Cells.Add(datacell);

                datacell = new TableCell();
                datacell.TextAlignment = measurment.Comment_Alignment;
                datacell.Padding = new Padding(5, 5, 0, 0);
                AddCellValue(datacell, i.Comment != null ? i.Comment.ToString() : string.Empty, false);
                datacell.PreferredWidth = new TableWidthUnit((float)measurment.Comment_Size);
                datarow.Cells.Add(datacell);
            }
        }
        /// <summary>
        /// Same pattern as GetFilteredPulseData for temperature records: null bounds become
        /// DateTime.MinValue, each comment is merged with medication text in place, and null is
        /// returned when nothing is found.
        /// </summary>
        public static List<MilaBex.Core.Entity.TemperatureMeasurement> GetFilteredTemperatureData(DateTime? fromDate, DateTime? toDate)
        {
            List<MilaBex.Core.Entity.TemperatureMeasurement> lstMeasurements = new List<MilaBex.Core.Entity.TemperatureMeasurement>(); ;
            TemperatureService services = new TemperatureService();

            lstMeasurements = services.SelectTemperatureMeasurementsByPatientIdWithDateRange(GeneralDeclaration.currentSelectedPatientId, Convert.ToDateTime(fromDate), Convert.ToDateTime(toDate));
            if (lstMeasurements != null && lstMeasurements.Count > 0)
            {
                foreach (var item in lstMeasurements)
                {
                    item.Comment = GeneralMethods.GetCommentWithMedication(item.TemperatureMeasurementID, item.Comment);
                }

                return lstMeasurements;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Builds pulse export rows from the shared date range. Each row carries both string forms
        /// (Converted_ fields) and raw values of start, end, duration, min, max, average and
        /// resting heart rate. For example, a PulseMin of 62 appears as the string "62" and the
        /// number 62.
        /// </summary>
        public static List<MilaBex.Core.Entity.PDFExportPulseMeasurementData> populatePulseGridData()
        {
            var lstMeasurements = GetFilteredPulseData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
            List<MilaBex.Core.Entity.PDFExportPulseMeasurementData> filterData = null;
            if (lstMeasurements != null && lstMeasurements.Count > 0)
            {
                filterData = lstMeasurements.Select(i => new PDFExportPulseMeasurementData()
                {
                    MeasurementDate = i.MeasurementDate,
                    strMeasurementDate = i.MeasurementDate.ToShortDateString(),
                    Converted_Pulse_Start_time = i.ConvertedStartTime,
                    Converted_Pulse_End_time = i.ConvertedEndTime,
                    Converted_Pulse_Duration = i.ConvertedDuration,
                    Converted_Pulse_Pulse_Min = i.PulseMin.ToString(),
                    Converted_Pulse_Pulse_Max = i.PulseMax.ToString(),
                    Converted_Pulse_Pulse_Average = i.PulseAverage.ToString(),

                    Converted_Pulse_RHR = i.RestingHeartRate.ToString(),
                    Pulse_Start_time = i.StartTime,
                    Pulse_End_time = i.EndTime,
                    Pulse_Duration = i.Duration,
                    Pulse_Pulse_Min = i.PulseMin,
                    Pulse_Pulse_Max = i.PulseMax,
                    Pulse_Pulse_Average = i.PulseAverage,
                    Pulse_RHR = i.RestingHeartRate,
                    IncludeInGraph = i.IncludeInGraph ? "true" : string.Empty,
                    ImageForIsManually = (i.IsAddedManually || i.IsUpdatedManually) ? "/Images\\true_gray.png" : string.Empty,
                    Comment = i.CommentWithMedication
                }).ToList();
            }
            else
            {
                // In this method the empty case returns null directly after setting the indicator
                // flag, which gives the same result as falling through to return filterData.
                GeneralDeclaration.IsRestIndicatorShow = true;
                return null;
            }
            return filterData;
        }
        #endregion
    }
}
