/*
 * Writes patient report spreadsheets. Two methods write activity-sensor and temperature readings
 * into the shared objExcelReport workbook, starting from the row number where the caller's patient
 * block ends. Each adds a localized header row and one or more rows per measurement, then writes a
 * title row with the date range at the top. A third method builds a separate XLS document with the
 * patient's personal details and hands it to a page-specific writer before saving it to a file.
 * All captions come from Application.Current.Resources. Failures in the first two are logged with
 * the supplied version string and close the Excel application instead of propagating.
 */
using System;
using System.Collections.Generic;

using MilaBex.Core;
using MilaBex.Service;
using MilaBex.Core.Entity;
using System.Windows;

using System.IO;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Documents.FormatProviders.Pdf;
using Telerik.Windows.Documents.Model;
using System.Globalization;

namespace MilaBex.Client.HelperClasses
{
    /// <summary>
    /// This class is implemented to generate the Excel report for the user measurements.
    /// </summary>
    public partial class ExcelExportMethods
    {

        #region EXPORT TO EXCEL

        #region ACTIVITY

        /// <summary>
        /// This function is used to generate Activity Sensor Data in Excel
        /// </summary>
        /// <param name="patientId"> To select the user for view the data</param>
        /// <param name="patienDetailRow"> The last row of the user details</param>
        /// <param name="fromDate"> To select the start date of the measurement</param>
        /// <param name="toDate">To select the end date of the measurement</param>
        public void ExportActivitySensorMeasurementData(int patientId, int patienDetailRow, DateTime fromDate, DateTime toDate, string strVersion)
        {
            // Everything, including the title row, runs inside one try block. A failure partway
            // leaves the cells already written, and the catch closes the Excel application.
            try
            {
                List<ASMeasurements> arrAs = new List<ASMeasurements>();
                // The service instance is stored in the class field rather than a local, so it
                // replaces any instance created by an earlier export.
                asMeasurementService = new ASMeasurementService();

                // Get the measurements.
                arrAs = asMeasurementService.GetAllMasterChildRecord(patientId, fromDate, toDate);
                string strComment = string.Empty;
                // Null and empty results both take the else branch. That branch writes a single
                // no-data line at the fixed row 17 instead of using patienDetailRow.
                if (arrAs != null && arrAs.Count > 0)
                {
                    // Adding two leaves one blank row between the user-detail block and the
                    // header. For example, if the details end on row 14, the header goes on row
                    // 16.
                    patienDetailRow = patienDetailRow + 2;
                    // The bold Arial 10 range spans A to K, while the header captions below fill
                    // columns 1 through 9.
                    objExcelReport.SetRange("A" + patienDetailRow, "K" + patienDetailRow);
                    // j walks the top-level header columns starting at A. i serves the detail
                    // blocks and starts at column 2 (B), so detail rows are indented one column.
                    int j = 1;
                    int i = 2;
                    objExcelReport.SetFont(clsExcelReport.FontName.Arial.ToString(), 10, true, clsExcelReport.ExcelColor.Black);
                    objExcelReport.InsertValue(patienDetailRow, j++, Application.Current.Resources["ASActivity_Excel_MeasurementDate"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                    objExcelReport.InsertValue(patienDetailRow, j++, Application.Current.Resources["ASActivity_Excel_TotalStepsWalked"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                    objExcelReport.InsertValue(patienDetailRow, j++, Application.Current.Resources["ASActivity_Excel_TotalStepsRun"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                    objExcelReport.InsertValue(patienDetailRow, j++, Application.Current.Resources["ASActivity_Excel_TotalNormalDuration"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                    objExcelReport.InsertValue(patienDetailRow, j++, Application.Current.Resources["ASActivity_Excel_TotalIntensiveDuration"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                    // Only the two distance captions depend on the unit setting. The value cells
                    // further down use the same Display properties in either case, so the header
                    // order and column count stay the same.
                    if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))
                    {
                        objExcelReport.InsertValue(patienDetailRow, j++, Application.Current.Resources["ASActivity_Excel_TotalDistanceWalkedMiles"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                        objExcelReport.InsertValue(patienDetailRow, j++, Application.Current.Resources["ASActivity_Excel_TotalDistanceRunMiles"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                    }
                    else
                    {
                        objExcelReport.InsertValue(patienDetailRow, j++, Application.Current.Resources["ASActivity_Excel_TotalDistanceWalked"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                        objExcelReport.InsertValue(patienDetailRow, j++, Application.Current.Resources["ASActivity_Excel_TotalDistanceRun"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                    }
                    objExcelReport.InsertValue(patienDetailRow, j++, Application.Current.Resources["ASActivity_Excel_FatBurnt"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                    objExcelReport.InsertValue(patienDetailRow, j++, Application.Current.Resources["ASActivity_Excel_CalorieConsumption"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");

                    // The header range is released before the data loop. SetRange("B16") then
                    // selects a single cell for the loop, and the release after the loop closes
                    // it.
                    objExcelReport.ReleaseRangeObject();
                    objExcelReport.SetRange("B16");
                    // The comment-column caption is chosen once, from the globally current
                    // patient's user level (Advanced, compared case-insensitively, versus anything
                    // else). It is reused in every day's detail header.
                    if (GeneralDeclaration.currentPatientDetails.UserLevel.Equals(Core.Enums.UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        strComment = Application.Current.Resources["ASActivity_Excel_Comment"].ToString();
                    else
                        strComment = Application.Current.Resources["ASActivity_Excel_CommentBasic"].ToString();

                    // Each measurement day produces a block: a summary row, a bold detail header,
                    // one row per detail entry and a trailing blank row. For example, from header
                    // row 16, a day with two details uses rows 17 (summary), 18 (detail header),
                    // 19–20 (details) and 21 (blank), and the next day's summary lands on 22.
                    for (int k = 0; k < arrAs.Count; k++)
                    {
                        // Days without any detail entries are skipped completely, so they get no
                        // summary row either.
                        if (arrAs[k].ASMeasurementDetails.Count > 0)
                        {
                            patienDetailRow++;
                            int m1 = 1;
                            // The summary row starts in column A with the day's date, stripped of
                            // its time. The eight totals follow in the same order as the header
                            // captions.
                            objExcelReport.InsertDateTimeValue(patienDetailRow, m1++, Convert.ToDateTime(arrAs[k].MeasurementDate).Date, typeof(DateTime), currentCulture.ToString());
                            objExcelReport.InsertValue(patienDetailRow, m1++, Convert.ToString(arrAs[k].TotalStepsWalked), typeof(int), GeneralDeclaration.settings.Language, "two", "Left");
                            objExcelReport.InsertValue(patienDetailRow, m1++, Convert.ToString(arrAs[k].TotalStepsRun), typeof(int), currentCulture.ToString(), "two", "Left");
                            objExcelReport.InsertValue(patienDetailRow, m1++, Convert.ToString(arrAs[k].TotalNormalDuration), typeof(int), currentCulture.ToString(), "two", "Left");
                            objExcelReport.InsertValue(patienDetailRow, m1++, Convert.ToString(arrAs[k].TotalIntensiveDuration), typeof(int), currentCulture.ToString(), "two", "Left");
                            // Distances are inserted from the Display properties as they are,
                            // while the neighbouring numeric values go through Convert.ToString.
                            objExcelReport.InsertValue(patienDetailRow, m1++, arrAs[k].TotalNormalDistanceDisplay, typeof(decimal), currentCulture.ToString(), "two", "Left");
                            objExcelReport.InsertValue(patienDetailRow, m1++, arrAs[k].TotalIntensiveDistanceDisplay, typeof(decimal), currentCulture.ToString(), "two", "Left");
                            objExcelReport.InsertValue(patienDetailRow, m1++, Convert.ToString(arrAs[k].FatBurntToDisplay), typeof(int), currentCulture.ToString(), "two", "Left");
                            objExcelReport.InsertValue(patienDetailRow, m1++, Convert.ToString(arrAs[k].DailyKKcalToDisplay), typeof(decimal), currentCulture.ToString(), "two", "Left");

                            // The detail header sits on the row right below the summary and gets
                            // its own bold range covering A to K.
                            patienDetailRow++;
                            i = 2;
                            objExcelReport.SetRange("A" + patienDetailRow, "K" + patienDetailRow);
                            objExcelReport.SetFont(clsExcelReport.FontName.Arial.ToString(), 10, true, clsExcelReport.ExcelColor.Black);
                            objExcelReport.InsertValue(patienDetailRow, i++, Application.Current.Resources["ASActivity_Excel_Detail_MeasurementDate"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                            objExcelReport.InsertValue(patienDetailRow, i++, Application.Current.Resources["ASActivity_Excel_Detail_MeasurementTime"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                            objExcelReport.InsertValue(patienDetailRow, i++, Application.Current.Resources["ASActivity_Excel_Detail_NormalDuration"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                            objExcelReport.InsertValue(patienDetailRow, i++, Application.Current.Resources["ASActivity_Excel_Detail_IntensiveDuration"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                            objExcelReport.InsertValue(patienDetailRow, i++, Application.Current.Resources["ASActivity_Excel_Detail_StepsWalked"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                            objExcelReport.InsertValue(patienDetailRow, i++, Application.Current.Resources["ASActivity_Excel_Detail_StepsRun"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                            objExcelReport.InsertValue(patienDetailRow, i++, Application.Current.Resources["ASActivity_Excel_ABR_Manual"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                            objExcelReport.InsertValue(patienDetailRow, i++, Application.Current.Resources["ASActivity_Excel_ABR_IncludedinAnalysis"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                            // The last caption is the level-dependent comment text selected before
                            // the loop.
                            objExcelReport.InsertValue(patienDetailRow, i++, strComment, typeof(string), currentCulture.ToString(), "two", "Left");
                            // The header's range is released before the detail rows are written;
                            // those rows again start from column B.
                            objExcelReport.ReleaseRangeObject();


                            // Detail entries are written inside each day in the order the service
                            // returned them.
                            foreach (ASMeasurementDetails as1 in arrAs[k].ASMeasurementDetails)
                            {
                                patienDetailRow++;
                                // Each detail row restarts at column 2 so it lines up under the
                                // detail captions rather than under the summary columns.
                                i = 2;
                                // Date and time are passed as short culture-formatted strings.
                                // Both go through Convert.ToDateTime, so MeasurementTime must also
                                // be convertible to a DateTime.
                                objExcelReport.InsertValue(patienDetailRow, i++, Convert.ToDateTime(as1.MeasurementDate).ToShortDateString(), typeof(DateTime), currentCulture.ToString(), "two", "Left");

                                objExcelReport.InsertValue(patienDetailRow, i++, Convert.ToDateTime(as1.MeasurementTime).ToShortTimeString(), typeof(TimeSpan), currentCulture.ToString(), "two", "Left");
                                objExcelReport.InsertValue(patienDetailRow, i++, Convert.ToString(as1.NormalDuration), typeof(int), currentCulture.ToString(), "two", "Left");
                                objExcelReport.InsertValue(patienDetailRow, i++, Convert.ToString(as1.IntensiveDuration), typeof(int), currentCulture.ToString(), "two", "Left");
                                objExcelReport.InsertValue(patienDetailRow, i++, Convert.ToString(as1.StepWalked), typeof(int), currentCulture.ToString(), "two", "Left");
                                objExcelReport.InsertValue(patienDetailRow, i++, Convert.ToString(as1.StepRun), typeof(int), currentCulture.ToString(), "two", "Left");

                                // The manual column reads Yes when the entry was added or edited
                                // by hand. It reads No only when neither flag is set.
                                if (as1.IsAddedManually || as1.IsUpdatedManually)
                                    objExcelReport.InsertValue(patienDetailRow, i++, Application.Current.Resources["MessageYes"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                                else
                                    objExcelReport.InsertValue(patienDetailRow, i++, Application.Current.Resources["MessageNo"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");

                                // IncludeInGraph decides the Yes or No in the included-in-analysis
                                // column.
                                if (as1.IncludeInGraph)
                                    objExcelReport.InsertValue(patienDetailRow, i++, Application.Current.Resources["MessageYes"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                                else
                                    objExcelReport.InsertValue(patienDetailRow, i++, Application.Current.Resources["MessageNo"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");

                                // The entry's CommentWithMedication text fills the last column,
                                // under the comment caption chosen from the user level.
                                objExcelReport.InsertValue(patienDetailRow, i++, Convert.ToString(as1.CommentWithMedication), typeof(string), currentCulture.ToString(), "two", "Left");
                            }
                            // Leaves a blank row after each day's detail list, separating it from
                            // the next day's summary.
                            patienDetailRow++;
                        }
                    }
                    // Ends the single-cell range opened at B16 before the loop.
                    objExcelReport.ReleaseRangeObject();

                }
                else
                {
                    // With no measurements, a merged A17:J17 cell holds the localized no-data
                    // message. Row 17 is fixed and does not depend on the patienDetailRow
                    // argument.
                    objExcelReport.SetRange("A17", "J17");
                    objExcelReport.MergeCells(true);
                    objExcelReport.SetFont(clsExcelReport.FontName.Arial.ToString(), 10, true, clsExcelReport.ExcelColor.Black);
                    objExcelReport.InsertValue(17, 1, Application.Current.Resources["NoMesurmentData"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                    objExcelReport.ReleaseRangeObject();
                }

                // The title row is written after the body in both branches. The report title is
                // merged over A1 to D1, the from date goes in column 5 (E), the localized "to"
                // word in column 6 (F) and the to date in column 7 (G). Each date is truncated to
                // midnight.
                objExcelReport.SetRange("A1", "D1");
                objExcelReport.SetFont(clsExcelReport.FontName.Arial.ToString(), 10, true, clsExcelReport.ExcelColor.Black);
                objExcelReport.MergeCells(true);
                objExcelReport.InsertValue(1, 1, Application.Current.Resources["ASActivity_Excel_Print_Header"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                objExcelReport.SetRange("E1", "G1");
                objExcelReport.InsertDateTimeValue(1, 5, Convert.ToDateTime(fromDate).Date, typeof(DateTime), currentCulture.ToString());
                objExcelReport.SetFont(clsExcelReport.FontName.Arial.ToString(), 10, true, clsExcelReport.ExcelColor.Black);
                objExcelReport.InsertValueForSet(1, 6, Application.Current.Resources["ASActivity_Excel_TB_to"].ToString(), typeof(string), currentCulture.ToString());
                objExcelReport.InsertDateTimeValue(1, 7, Convert.ToDateTime(toDate).Date, typeof(DateTime), currentCulture.ToString());
                // These releases close the title-row ranges opened above.
                objExcelReport.ReleaseRangeObject();
                objExcelReport.ReleaseRangeObject();
                objExcelReport.ReleaseRangeObject();

            }
            catch (Exception e)
            {
                // The error is logged to the Excel error log file together with strVersion, and
                // the Excel application is closed. The exception is not rethrown, so the caller
                // carries on.
                HelperMethods.ExcelErrorLog(GeneralDeclaration.excelErrorLogFileName.ToString(), e, strVersion);
                objExcelReport.CloseExcelApplication();
            }
        }
        #endregion ACTIVITY

        #region TEMPERATURE MEASUREMENT

        /// <summary>
        /// This function is used to generate Temperature Measurement Data in Excel
        /// </summary>
        /// <param name="patientId">to select the user for view the data</param>
        /// <param name="patienDetailRow">the last row of the user details</param>
        /// <param name="fromDate">to select the start date of the measurement</param>
        /// <param name="toDate">to select the end date of the measurement</param>
        public void ExportTemperatureMeasurementData(int patientId, int patienDetailRow, DateTime fromDate, DateTime toDate, string strVersion)
        {
            // Follows the same order as the activity export: service call, header, rows, then
            // title row. One catch logs the error and closes Excel.
            try
            {
                List<TemperatureMeasurement> temperatureMeasurements = new List<TemperatureMeasurement>();
                temperatureMeasurementService = new TemperatureService();

                //Get the measurements.
                temperatureMeasurements = temperatureMeasurementService.SelectTemperatureMeasurementsByPatientIdAndFiltersForChart(patientId, fromDate, toDate);
                string strComment = string.Empty;
                HelperClass helperClass = new HelperClass();

                // Null or empty results fall through to the no-data message at fixed row 17, as in
                // the activity export.
                if (temperatureMeasurements != null && temperatureMeasurements.Count > 0)
                {
                    // The header row is two below the passed row and fills columns A to D, while
                    // the bold range is set wider, to M.
                    patienDetailRow = patienDetailRow + 2;
                    objExcelReport.SetRange("A" + patienDetailRow, "M" + patienDetailRow);
                    int j = 1;
                    objExcelReport.SetFont(clsExcelReport.FontName.Arial.ToString(), 10, true, clsExcelReport.ExcelColor.Black);
                    objExcelReport.InsertValue(patienDetailRow, j++, Application.Current.Resources["Scale_DG_Date"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                    objExcelReport.InsertValue(patienDetailRow, j++, Application.Current.Resources["Scale_DG_Time"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                    objExcelReport.InsertValue(patienDetailRow, j++, Application.Current.Resources["Temperature_Value"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                    // The comment caption is kept in strComment but used only for this header
                    // cell.
                    strComment = Application.Current.Resources["Analysis_DG_Comment"].ToString();
                    objExcelReport.InsertValue(patienDetailRow, j++, strComment, typeof(string), currentCulture.ToString(), "two", "Left");
                    objExcelReport.ReleaseRangeObject();

                    // B16 is selected as a single-cell range for the data loop and released after
                    // it.
                    objExcelReport.SetRange("B16");
                    // Incrementing once here and then writing at patienDetailRow + k puts the
                    // readings on consecutive rows right under the header. For example, with the
                    // header on row 16, reading 0 goes to row 17 and reading 3 to row 20, with no
                    // blank rows between.
                    patienDetailRow++;

                    for (int k = 0; k < temperatureMeasurements.Count; k++)
                    {
                        int m = 1;
                        // Date and time are written as the preformatted display strings, typed as
                        // string, so these cells hold text rather than date values.
                        objExcelReport.InsertValue(patienDetailRow + k, m++, temperatureMeasurements[k].DateToDisplay, typeof(string), currentCulture.ToString(), "two", "Left");
                        objExcelReport.InsertValue(patienDetailRow + k, m++, temperatureMeasurements[k].TimeToDisplay, typeof(string), currentCulture.ToString(), "two", "Left");

                        // A null combined average becomes an empty string, which leaves the cell
                        // blank.
                        objExcelReport.InsertValue(patienDetailRow + k, m++, Convert.ToString(temperatureMeasurements[k].AvgValueAndAvgValueSemi == null ? string.Empty : temperatureMeasurements[k].AvgValueAndAvgValueSemi), typeof(string), currentCulture.ToString(), "two", "Left");
                        objExcelReport.InsertValue(patienDetailRow + k, m++, Convert.ToString(temperatureMeasurements[k].CommentWithMedication), typeof(string), currentCulture.ToString(), "two", "Left");
                    }
                    objExcelReport.ReleaseRangeObject();
                }
                else
                {
                    objExcelReport.SetRange("A17", "J17");
                    objExcelReport.MergeCells(true);
                    objExcelReport.SetFont(clsExcelReport.FontName.Arial.ToString(), 10, true, clsExcelReport.ExcelColor.Black);
                    objExcelReport.InsertValue(17, 1, Application.Current.Resources["NoMesurmentData"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                    objExcelReport.ReleaseRangeObject();
                }

                // The localized temperature header is merged over A1:D1, followed by the from
                // date, the "to" word and the to date in E1, F1 and G1.
                objExcelReport.SetRange("A1", "D1");
                objExcelReport.SetFont(clsExcelReport.FontName.Arial.ToString(), 10, true, clsExcelReport.ExcelColor.Black);
                objExcelReport.MergeCells(true);
                objExcelReport.InsertValue(1, 1, Application.Current.Resources["Analysis_Print_TemperatureHeader"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                objExcelReport.SetRange("E1", "G1");
                objExcelReport.InsertDateTimeValue(1, 5, Convert.ToDateTime(fromDate).Date, typeof(DateTime), currentCulture.ToString());
                objExcelReport.SetFont(clsExcelReport.FontName.Arial.ToString(), 10, true, clsExcelReport.ExcelColor.Black);
                objExcelReport.InsertValueForSet(1, 6, Application.Current.Resources["Analysis_TB_to"].ToString(), typeof(string), currentCulture.ToString());
                objExcelReport.InsertDateTimeValue(1, 7, Convert.ToDateTime(toDate).Date, typeof(DateTime), currentCulture.ToString());
                objExcelReport.ReleaseRangeObject();
                objExcelReport.ReleaseRangeObject();
                objExcelReport.ReleaseRangeObject();
            }
            catch (Exception e)
            {
                // The error is logged with strVersion and Excel is closed; the exception goes no
                // further.
                HelperMethods.ExcelErrorLog(GeneralDeclaration.excelErrorLogFileName.ToString(), e, strVersion);
                objExcelReport.CloseExcelApplication();
            }
        }
        #endregion TEMPERATURE MEASUREMENT

        #region USER DETAILS

        /// <summary>
        /// This function is used to generate User Detail in Excel
        /// </summary>
        public void ExportUserDetail(Patient oPatient, string pageName, DateTime fromDate, DateTime toDate, string strFileName)
        {
            // A standalone XLS document object is used here instead of the shared objExcelReport.
            // It is filled in memory and written to disk only by Save at the end.
            XLSExportDemo.ExcelDocument oExcel = new XLSExportDemo.ExcelDocument();
            // The code page is set from the current culture's ANSI code page before anything is
            // written.
            oExcel.CodePage = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ANSICodePage;
            // Age stays 0 when there is no date of birth, and a 0 later prints as an empty cell.
            int age = 0;
            if (oPatient.DOB != null)
            {
                // The year difference drops by one when this year's birthday has not arrived yet.
                // For example, a difference of 30 becomes 29 when today's month equals the birth
                // month but today's day is earlier.
                age = DateTime.Now.Year - Convert.ToDateTime(oPatient.DOB).Year;
                if (DateTime.Now.Month < Convert.ToDateTime(oPatient.DOB).Month || (DateTime.Now.Month == Convert.ToDateTime(oPatient.DOB).Month && DateTime.Now.Day < Convert.ToDateTime(oPatient.DOB).Day))
                    age--;
            }
            else
                oPatient.DOB = null;

            // FileMode.Create creates the file at strFileName, or empties an existing one, as soon
            // as this line runs and before any cell is written.
            System.IO.FileStream fstream = new System.IO.FileStream(strFileName, System.IO.FileMode.Create);
            int mainRow = 0;
            int subRow = 0;
            // Labels and values both begin at row 2: mainRow drives label column 0 and subRow
            // drives value column 1. Each value branch below must advance subRow exactly once so
            // every value stays beside its label.
            mainRow = mainRow + 2;
            oExcel.WriteCell(mainRow++, 0, Application.Current.Resources["Analysis_Excel_Gender"].ToString());
            oExcel.WriteCell(mainRow++, 0, Application.Current.Resources["Analysis_Excel_FirstName"].ToString());
            oExcel.WriteCell(mainRow++, 0, Application.Current.Resources["Analysis_Excel_LastName"].ToString());
            oExcel.WriteCell(mainRow++, 0, Application.Current.Resources["Analysis_Excel_DOB"].ToString());
            oExcel.WriteCell(mainRow++, 0, Application.Current.Resources["Analysis_Excel_AgeYears"].ToString());
            oExcel.WriteCell(mainRow++, 0, Application.Current.Resources["Analysis_Excel_Street"].ToString());
            oExcel.WriteCell(mainRow++, 0, Application.Current.Resources["Analysis_Excel_City"].ToString());
            oExcel.WriteCell(mainRow++, 0, Application.Current.Resources["Analysis_Excel_ZipCode"].ToString());
            // Metric uses the centimetre caption, and Imperial or any other unit uses the default
            // height caption. This matches the value branches below.
            if (GeneralDeclaration.settings.MetricFormat1 == Core.Enums.Unit.Imperial)
            {
                oExcel.WriteCell(mainRow++, 0, Application.Current.Resources["Analysis_Excel_Height"].ToString());
            }
            else if (GeneralDeclaration.settings.MetricFormat1 == Core.Enums.Unit.Metric)
            {
                oExcel.WriteCell(mainRow++, 0, Application.Current.Resources["Analysis_Excel_Height_Centimeter"].ToString());
            }
            else
            {
                oExcel.WriteCell(mainRow++, 0, Application.Current.Resources["Analysis_Excel_Height"].ToString());
            }

            oExcel.WriteCell(mainRow++, 0, Application.Current.Resources["Analysis_Excel_UserLevel"].ToString());
            oExcel.WriteCell(mainRow++, 0, Application.Current.Resources["Analysis_Excel_OnlineStorage"].ToString());
            oExcel.ColumnWidth(0, 200);
            oExcel.ColumnWidth(1, 100);
            // Bolds column 0 from row 2 up to and including the final mainRow value.
            for (int i = 2; i <= mainRow; i++)
            {
                oExcel[i, 0].Font = new System.Drawing.Font("Calibri", 11f, System.Drawing.FontStyle.Bold);
            }
            subRow = subRow + 2;
            // A gender matching neither enum value leaves the cell empty but still moves to the
            // next row.
            if (oPatient.Gender == Convert.ToInt16(Core.Enums.Gender.Male))
                oExcel.WriteCell(subRow++, 1, Application.Current.Resources["Analysis_Excel_Male"].ToString());
            else if (oPatient.Gender == Convert.ToInt16(Core.Enums.Gender.Female))
                oExcel.WriteCell(subRow++, 1, Application.Current.Resources["Analysis_Excel_Female"].ToString());
            else
                subRow++;
            oExcel.WriteCell(subRow++, 1, oPatient.FirstName);
            oExcel.WriteCell(subRow++, 1, oPatient.LastName);
            if (oPatient.DOB != null)
            {
                // The date of birth is written as a right-aligned date value rebuilt from its
                // year, month and day, so any time part of DOB is dropped.
                oExcel.Cell(subRow, 1).Alignment = XLSExportDemo.Alignment.Right;
                DateTime dt = new DateTime(((DateTime)oPatient.DOB).Year, ((DateTime)oPatient.DOB).Month, ((DateTime)oPatient.DOB).Day);
                // The stored value is that midnight moved back two hours. For example, 00:00 on
                // the 14th becomes 22:00 on the 13th.
                oExcel.Cell(subRow++, 1).Value = dt.AddHours(-2);
            }
            else
                subRow++;
            // An age of zero covers both a missing date of birth and a patient under one year;
            // both show an empty cell.
            oExcel.WriteCell(subRow++, 1, (age == 0) ? string.Empty : Convert.ToString(age));
            oExcel.WriteCell(subRow++, 1, oPatient.Street);
            oExcel.WriteCell(subRow++, 1, oPatient.City);
            oExcel.WriteCell(subRow++, 1, oPatient.Zipcode);
            // Imperial height is written as feet-and-inches text, so HeightFeet 5 and HeightInch 9
            // give 5' 9''. Metric writes HeightCm, and any other unit writes an empty string.
            if (GeneralDeclaration.settings.MetricFormat1 == Core.Enums.Unit.Imperial)
                oExcel.WriteCell(subRow++, 1, Convert.ToString(oPatient.HeightFeet) + "' " + Convert.ToString(oPatient.HeightInch) + "''");
            else if (GeneralDeclaration.settings.MetricFormat1 == Core.Enums.Unit.Metric)
                oExcel.WriteCell(subRow++, 1, Convert.ToString(oPatient.HeightCm));
            else
                oExcel.WriteCell(subRow++, 1, "");
            // A null user level leaves the cell empty. Otherwise Advanced (case-insensitive) gets
            // the advanced caption and every other value gets the basic caption.
            if (oPatient.UserLevel != null)
            {
                if (oPatient.UserLevel.Equals(Core.Enums.UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    oExcel.WriteCell(subRow++, 1, Application.Current.Resources["Analysis_Excel_AdvanceLevel"].ToString());
                else
                    oExcel.WriteCell(subRow++, 1, Application.Current.Resources["Analysis_Excel_BasicLevel"].ToString());
            }
            else
                subRow++;
            // None and null advance the row without writing a value, while HealthVault writes its
            // caption.
            if (oPatient.OnlineStorageMedium != null)
            {
                if (oPatient.OnlineStorageMedium.Equals(Core.Enums.OnlineStorage.None.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    subRow++;
                if (oPatient.OnlineStorageMedium.Equals(Core.Enums.OnlineStorage.HealthVault.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    oExcel.WriteCell(subRow++, 1, Application.Current.Resources["Analysis_Excel_HealthVault"].ToString());
            }
            else
                subRow++;

            // subRow now marks where the detail block ends and is passed as the starting row to
            // the page-specific writer, which adds its measurements to the same oExcel document. A
            // page name matching none of these leaves only the user details in the file.
            if (pageName.Equals(Core.Enums.ExcelExportPageName.BPMeasurement.ToString(), StringComparison.InvariantCultureIgnoreCase))
                ExportMeasurementDataForNoExcel(oPatient.PatientID, subRow, fromDate, toDate, oPatient.UserLevel, oExcel);
            else if (pageName.Equals(Core.Enums.ExcelExportPageName.ScaleMeasurement.ToString(), StringComparison.InvariantCultureIgnoreCase))
                ExportScaleMeasurementDataForNoExcel(oPatient.PatientID, subRow, fromDate, toDate, oPatient.UserLevel, oExcel);
            else if (pageName.Equals(Core.Enums.ExcelExportPageName.GlucoseMeasurement.ToString(), StringComparison.InvariantCultureIgnoreCase))
                ExportGlucoseMeasurementDataForNoExcel(oPatient.PatientID, subRow, fromDate, toDate, oPatient.UserLevel, oExcel);
            else if (pageName.Equals(Core.Enums.ExcelExportPageName.ActivityMeasurement.ToString(), StringComparison.InvariantCultureIgnoreCase))
                ExportActivityMeasurementDataForNoExcel(oPatient.PatientID, subRow, fromDate, toDate, oPatient.UserLevel, oExcel);
            else if (pageName.Equals(Core.Enums.ExcelExportPageName.SleepMeasurement.ToString(), StringComparison.InvariantCultureIgnoreCase))
                ExportSleepMeasurementDataForNoExcel(oPatient.PatientID, subRow, fromDate, toDate, oPatient.UserLevel, oExcel);
            else if (pageName.Equals(Core.Enums.ExcelExportPageName.PulseOximeterMeasurement.ToString(), StringComparison.InvariantCultureIgnoreCase))
                ExportPulseOximeterMeasurementDataForNoExcel(oPatient.PatientID, subRow, fromDate, toDate, oPatient.UserLevel, oExcel);
            else if (pageName.Equals(Core.Enums.ExcelExportPageName.PulseMeasurement.ToString(), StringComparison.InvariantCultureIgnoreCase))
                ExportPulseMeasurementDataForNoExcel(oPatient.PatientID, subRow, fromDate, toDate, oPatient.UserLevel, oExcel);
            else if (pageName.Equals(Core.Enums.ExcelExportPageName.TemperatureMeasurement.ToString(), StringComparison.InvariantCultureIgnoreCase))
                ExportTemperatureMeasurementDataForNoExcel(oPatient.PatientID, subRow, fromDate, toDate, oPatient.UserLevel, oExcel);

            // Save runs after the page writer so its rows are included, and closing the stream
            // completes the file on disk.
            oExcel.Save(fstream);
            fstream.Close();
        }
        #endregion USER DETAILS

        #endregion EXPORT TO EXCEL

    }
}
