/*
 * Builds three worksheet sections for one patient and a date range: blood pressure readings, sleep
 * records, and pulse oximeter records. Each method loads its records through a service and writes
 * a bold header row two rows below patienDetailRow, with one data row per record beneath it. When
 * no records are found, it writes a merged message in row 17 instead. In every case it then writes
 * a title into A1:D1 and the from and to dates into E1 and G1, with a linking word in F1. All
 * three share the class fields objExcelReport, currentCulture and excelVersion. Each cell is
 * written with an explicit row and column, and a range is set with SetRange for formatting before
 * ReleaseRangeObject clears it.
 */
#region using

using System;
using System.Collections.Generic;
using System.Windows;

using MilaBex.Core;
using MilaBex.Core.Entity;
using MilaBex.Service;

#endregion

namespace MilaBex.Client.HelperClasses
{
    public partial class ExcelExportMethods
    {
        #region Export measurement data
        /// <summary>
        /// To export measurement data (Blood pressure)
        /// </summary>
        public void ExportMeasurementData(int patientId, int patienDetailRow, DateTime fromDate, DateTime toDate, string strVersion, string userLevel)
        {
            // Any exception in the export is logged and the Excel application is closed here;
            // nothing is rethrown, so the caller cannot tell a failed export from a finished one.
            try
            {

                // The empty list is replaced at once by the service result, so the null check
                // below is still what guards the data rows.
                List<Measurements> measurementList = new List<Measurements>();
                measurementsService = new MeasurementsService();
                // Records are fetched for this patient between fromDate and toDate; the four
                // boolean filter arguments are all passed as false.
                measurementList = measurementsService.SelectMeasurementsByPatientIdAndFilters(patientId, fromDate, toDate, false, false, false, false);

                string strComment = string.Empty;

                #region To show resting indicator values
                // The helper is called before the null/empty check and before the header and row
                // loops read GeneralDeclaration.IsRestIndicatorShow and each RestIndicator; no
                // return value is used.
                HelperClass helpr = new HelperClass();
                helpr.ShowRestIndicator(measurementList);
                #endregion

                if (measurementList != null && measurementList.Count > 0)
                {
                    // The header goes two rows below the given patient detail row, e.g.
                    // patienDetailRow 14 puts the header in row 16.
                    patienDetailRow = patienDetailRow + 2;
                    // A to M is 13 columns, the most this header can need: 7 fixed, 1 for the WHO
                    // colour, 2 for advanced users, then manual, included and comment.
                    objExcelReport.SetRange("A" + patienDetailRow, "M" + patienDetailRow);
                    // Columns are 1-based and advance after every insert, so each column's
                    // position depends on which optional headers were written; the row loop must
                    // add the same optional columns in the same order.
                    int countExcelCol = 1;
                    // Formats the header range set just above (Calibri 10, bold, black), so only
                    // header cells get this style.
                    objExcelReport.SetFont(clsExcelReport.FontName.Calibri.ToString(), 10, true, clsExcelReport.ExcelColor.black);
                    objExcelReport.InsertValue(patienDetailRow, countExcelCol++, Application.Current.Resources["Analysis_DG_Date"].ToString(), typeof(string), currentCulture.ToString(), "two","Left");
                    objExcelReport.InsertValue(patienDetailRow, countExcelCol++, Application.Current.Resources["Analysis_DG_Time"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                    objExcelReport.InsertValue(patienDetailRow, countExcelCol++, Application.Current.Resources["Analysis_DG_DayDuration"].ToString(), typeof(string),  currentCulture.ToString(), "two", "Left");
                    objExcelReport.InsertValue(patienDetailRow, countExcelCol++, Application.Current.Resources["Analysis_DG_ABR_Systolic"].ToString(), typeof(int), currentCulture.ToString(), "two", "Left");
                    objExcelReport.InsertValue(patienDetailRow, countExcelCol++, Application.Current.Resources["Analysis_DG_ABR_Diastolic"].ToString(), typeof(int), currentCulture.ToString(), "two", "Left");
                    objExcelReport.InsertValue(patienDetailRow, countExcelCol++, Application.Current.Resources["Analysis_DG_Pulse"].ToString(), typeof(int), currentCulture.ToString(), "two", "Left");
                    objExcelReport.InsertValue(patienDetailRow, countExcelCol++, Application.Current.Resources["PatientDetail_TT_MAD"].ToString(), typeof(int), currentCulture.ToString(), "two", "Left");
                    // The WHO column exists only when excelVersion is above
                    // GeneralDeclaration.ExcelVersion; the same test in the row loop colours a
                    // cell instead of writing text, and gates the legend after the rows.
                    if (excelVersion > GeneralDeclaration.ExcelVersion)
                    {
                        objExcelReport.InsertValue(patienDetailRow, countExcelCol++, Application.Current.Resources["Analysis_DG_WHOSpecification"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left"); //Activity-1635
                    }
                    // The comparison ignores case, so "advanced" in any casing turns on the heart
                    // rhythm column, the optional resting column and the advanced comment heading.
                    if (userLevel.Equals(Enums.UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The comment heading is only chosen here; it is written last, after the
                        // manual and included columns, so it stays the final column for both user
                        // levels.
                        strComment = Application.Current.Resources["Analysis_DG_Comment"].ToString();
                        objExcelReport.InsertValue(patienDetailRow, countExcelCol++, Application.Current.Resources["Analysis_DG_HeartRhythmDisorder"].ToString(), typeof(int), currentCulture.ToString(), "two", "Left");
                        #region To show resting indicator column
                        // The resting column header depends on a global flag that the row loop
                        // reads again; if the flag changed between the two reads, every later
                        // column in the data rows would shift.
                        if (GeneralDeclaration.IsRestIndicatorShow)
                        {
                            objExcelReport.InsertValue(patienDetailRow, countExcelCol++, Application.Current.Resources["Analysis_Excel_RestingIndicator"].ToString(), typeof(int), currentCulture.ToString(), "two", "Left");
                        }
                        #endregion
                    }
                    else
                        strComment = Application.Current.Resources["Analysis_DG_CommentBasic"].ToString();

                    // These three columns are written for every user level and always follow the
                    // optional ones.
                    objExcelReport.InsertValue(patienDetailRow, countExcelCol++, Application.Current.Resources["Analysis_DG_ABR_Manual"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                    objExcelReport.InsertValue(patienDetailRow, countExcelCol++, Application.Current.Resources["Analysis_DG_ABR_IncludedinAnalysis"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                    objExcelReport.InsertValue(patienDetailRow, countExcelCol++, strComment, typeof(string), currentCulture.ToString(), "two", "Left");
                    // The header range is released before the data rows set their own range.
                    objExcelReport.ReleaseRangeObject();

                    // A fixed cell, B16, becomes the current range while rows are written,
                    // whatever patienDetailRow is; it is released after the loop.
                    objExcelReport.SetRange("B16");
                    // Data starts on the row after the header; record i goes in row
                    // patienDetailRow + i, e.g. with the header in row 16, record 0 lands in row
                    // 17 and record 3 in row 20.
                    patienDetailRow = patienDetailRow + 1;

                    for (int i = 0; i < measurementList.Count; i++)
                    {
                        string strTimePeriod = string.Empty;

                        // When TimePeriod is None, the cell stays empty. Otherwise the resource
                        // key is "PatientDetail_CHK_" plus the enum name, so each other TimePeriod
                        // value needs a matching resource entry.
                        if (measurementList[i].TimePeriod != Enums.TimePeriod.None)
                            strTimePeriod =  Application.Current.Resources["PatientDetail_CHK_" + measurementList[i].TimePeriod.ToString()].ToString();

                        int excelCol = 1;
                        // A record without a date only advances the column, leaving column 1 blank
                        // so every later value stays under its header.
                        if (!measurementList[i].MeasurementDate.HasValue)
                            excelCol++;
                        else
                        {
                           // Only the date part is written through InsertDateTimeValue, so the
                           // cell holds a date value rather than text.
                           DateTime convertedDate=  Convert.ToDateTime(measurementList[i].MeasurementDate);
                           objExcelReport.InsertDateTimeValue(patienDetailRow + i, excelCol++, convertedDate.Date, typeof(DateTime), currentCulture.ToString());//Activity-1559 To convert date to default excel format
                        }

                        // The time is written as the current culture's short time string. A null
                        // time converts to DateTime.MinValue and shows as midnight. This cell
                        // passes the language setting where the other cells pass currentCulture.
                        objExcelReport.InsertValue(patienDetailRow + i, excelCol++, Convert.ToDateTime(measurementList[i].MeasurementTime).ToShortTimeString(), typeof(TimeSpan), GeneralDeclaration.settings.Language, "two", "Left");
                        objExcelReport.InsertValue(patienDetailRow + i, excelCol++, Convert.ToString(strTimePeriod), typeof(string), currentCulture.ToString(), "two", "Left");
                        // Values go through Convert.ToString, so a null systolic, diastolic, pulse
                        // or MAD value gives an empty cell, not zero.
                        objExcelReport.InsertValue(patienDetailRow + i, excelCol++, Convert.ToString(measurementList[i].Systolic), typeof(int), currentCulture.ToString(), "two", "Left");
                        objExcelReport.InsertValue(patienDetailRow + i, excelCol++, Convert.ToString(measurementList[i].Diastolic), typeof(int), currentCulture.ToString(), "two", "Left");
                        objExcelReport.InsertValue(patienDetailRow + i, excelCol++, Convert.ToString(measurementList[i].Pulse), typeof(int), currentCulture.ToString(), "two", "Left");
                        objExcelReport.InsertValue(patienDetailRow + i, excelCol++, Convert.ToString(measurementList[i].MAD), typeof(int), currentCulture.ToString(), "two", "Left");

                        // The WHO column gets a colour and no value. The colour comes from
                        // systolic and diastolic through HelperMethods; null readings convert to 0
                        // before the colour is chosen.
                        if (excelVersion > GeneralDeclaration.ExcelVersion)
                        {
                            #region Insert cell color based on the systolic and diastolic values
                            objExcelReport.SetColorofCell(patienDetailRow + i, excelCol++, HelperMethods.GetChartAreaColorForExcel(Convert.ToInt32(measurementList[i].Systolic), Convert.ToInt32(measurementList[i].Diastolic)));
                            #endregion
                        }

                        // This test must match the header test above, or the heart rhythm and
                        // resting cells would sit under the wrong headings.
                        if (userLevel.Equals(Enums.UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Convert.ToBoolean turns a null disturbance flag into false, so a
                            // missing value shows as the "No" text.
                            if (Convert.ToBoolean(measurementList[i].HeartRhythmDisturbance))
                                objExcelReport.InsertValue(patienDetailRow + i, excelCol++, Application.Current.Resources["MessageYes"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                            else
                                objExcelReport.InsertValue(patienDetailRow + i, excelCol++, Application.Current.Resources["MessageNo"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");

                            #region To show resting indicator
                            if (GeneralDeclaration.IsRestIndicatorShow)
                            {
                                // A null RestIndicator converts to false and shows as "No", like
                                // the heart rhythm column.
                                if (Convert.ToBoolean(measurementList[i].RestIndicator))
                                    objExcelReport.InsertValue(patienDetailRow + i, excelCol++, Application.Current.Resources["MessageYes"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                                else
                                    objExcelReport.InsertValue(patienDetailRow + i, excelCol++, Application.Current.Resources["MessageNo"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                            }
                            #endregion

                        }
                        // A record that was either added by hand or edited by hand is marked Yes;
                        // only records touched in neither way show No.
                        if (measurementList[i].IsAddedManually || measurementList[i].IsUpdatedManually)
                            objExcelReport.InsertValue(patienDetailRow + i, excelCol++, Application.Current.Resources["MessageYes"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                        else
                            objExcelReport.InsertValue(patienDetailRow + i, excelCol++, Application.Current.Resources["MessageNo"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");

                        // IncludeInGraph fills the column headed as included in analysis.
                        if (measurementList[i].IncludeInGraph)
                            objExcelReport.InsertValue(patienDetailRow + i, excelCol++, Application.Current.Resources["MessageYes"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                        else
                            objExcelReport.InsertValue(patienDetailRow + i, excelCol++, Application.Current.Resources["MessageNo"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");

                        // The comment text is written as the last column, matching the comment
                        // heading chosen earlier.
                        objExcelReport.InsertValue(patienDetailRow + i, excelCol++, Convert.ToString(measurementList[i].CommentWithMedication), typeof(string), currentCulture.ToString(), "two", "Left");

                    }
                    // Releases the B16 range held while the rows were written.
                    objExcelReport.ReleaseRangeObject();

                }
                else
                {
                    // With no records, the message is merged across A17:J17. This is always row
                    // 17, not a row worked out from patienDetailRow.
                    objExcelReport.SetRange("A17", "J17");                    
                    objExcelReport.MergeCells(true);
                    objExcelReport.SetFont(clsExcelReport.FontName.Calibri.ToString(), 10, true, clsExcelReport.ExcelColor.black);
                    objExcelReport.InsertValue(17, 1, Application.Current.Resources["NoMesurmentData"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                    
                    objExcelReport.ReleaseRangeObject();                    
                }

                // The legend is added only when rows were written and the colour column exists.
                // Its row, patienDetailRow + Count, is the row after the last record, e.g. rows 17
                // to 21 for five records put the legend at 22.
                if (excelVersion > GeneralDeclaration.ExcelVersion && measurementList.Count > 0)
                {
                    #region Excel access bp colors
                    //Activity-1708
                    InsertBPLegend(patienDetailRow + measurementList.Count);
                    #endregion
                }

                // The title block runs after the data or the no-data message, so row 1 is filled
                // in both cases.
                objExcelReport.SetRange("A1", "D1");
                objExcelReport.SetFont(clsExcelReport.FontName.Calibri.ToString(), 10, true, clsExcelReport.ExcelColor.black);
                objExcelReport.MergeCells(true);
                objExcelReport.InsertValue(1, 1, Application.Current.Resources["Analysis_Print_BloodPressureHeader"].ToString(), typeof(string), currentCulture.ToString(), "two","Left");         
                

                // The from date goes in E1, the linking word from resources in F1 and the to date
                // in G1, each date without its time part.
                objExcelReport.SetRange("E1", "G1");
                objExcelReport.InsertDateTimeValue(1, 5, Convert.ToDateTime(fromDate).Date, typeof(DateTime), currentCulture.ToString());
                objExcelReport.SetFont(clsExcelReport.FontName.Calibri.ToString(), 10, true, clsExcelReport.ExcelColor.black);
                objExcelReport.InsertValueForSet(1, 6, Application.Current.Resources["Analysis_TB_to"].ToString(), typeof(string), currentCulture.ToString());
                objExcelReport.InsertDateTimeValue(1, 7, Convert.ToDateTime(toDate).Date, typeof(DateTime), currentCulture.ToString());

                // Releases the range objects still held from the title and date blocks before the
                // method returns.
                objExcelReport.ReleaseRangeObject();
                objExcelReport.ReleaseRangeObject();
                objExcelReport.ReleaseRangeObject();
            }
            catch (Exception ep) 
            {
                // The error is logged with the caller's version string, and Excel is closed so no
                // half-written workbook stays open.
                HelperMethods.ExcelErrorLog(GeneralDeclaration.excelErrorLogFileName.ToString(), ep, strVersion);
                objExcelReport.CloseExcelApplication();
            }
        }
        #endregion

        #region Export sleep data

        /// <summary>
        /// To export measurement data (sleep)
        /// </summary>
        public void ExportSleepMeasurementData(int patientId, int patienDetailRow, DateTime fromDate, DateTime toDate, string strVersion)
        {
            // Same error handling as the blood pressure export: log, close Excel, no rethrow.
            try
            {

                List<SleepMaster> SleepMeasurementList = new List<SleepMaster>();
                sleepMeasurementService = new SleepMeasurementsService();
                // Sleep records are fetched for the patient and date range with all four filter
                // flags false; the null check below guards the result.
                SleepMeasurementList = sleepMeasurementService.SelectMeasurementsByPatientIdAndFilters(patientId, fromDate, toDate, false, false, false, false);
                string strComment = string.Empty;
                HelperClass helpr = new HelperClass();
                if (SleepMeasurementList != null && SleepMeasurementList.Count > 0)
                {
                    // The header row is placed two rows below the patient detail row, as in the
                    // blood pressure export.
                    patienDetailRow = patienDetailRow + 2;
                    // The header range spans A to M, though this section writes only nine columns.
                    objExcelReport.SetRange("A" + patienDetailRow, "M" + patienDetailRow);
                    int countExcelCol = 1;
                    objExcelReport.SetFont(clsExcelReport.FontName.Calibri.ToString(), 10, true, clsExcelReport.ExcelColor.black);

                    // Sleep columns have no user level or Excel version variants, so header and
                    // row layout always match: date, four sleep values, target, manual, included,
                    // comment.
                    objExcelReport.InsertValue(patienDetailRow, countExcelCol++, Application.Current.Resources["SleepActivity_Master_DG_MeasurementDate"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                    objExcelReport.InsertValue(patienDetailRow, countExcelCol++, Application.Current.Resources["SleepActivity_Master_DG_TotalSleep"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                    objExcelReport.InsertValue(patienDetailRow, countExcelCol++, Application.Current.Resources["SleepActivity_Master_DG_TotalDeepSleep"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                    objExcelReport.InsertValue(patienDetailRow, countExcelCol++, Application.Current.Resources["SleepActivity_Master_DG_TotalLightSleep"].ToString(), typeof(int), currentCulture.ToString(), "two", "Left");
                    objExcelReport.InsertValue(patienDetailRow, countExcelCol++, Application.Current.Resources["SleepActivity_Master_DG_Awake"].ToString(), typeof(int), currentCulture.ToString(), "two", "Left");
                    objExcelReport.InsertValue(patienDetailRow, countExcelCol++, Application.Current.Resources["SleepActivity_TargetAchieved"].ToString(), typeof(int), currentCulture.ToString(), "two", "Left");
                    objExcelReport.InsertValue(patienDetailRow, countExcelCol++, Application.Current.Resources["Analysis_DG_ABR_Manual"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                    objExcelReport.InsertValue(patienDetailRow, countExcelCol++, Application.Current.Resources["Analysis_DG_ABR_IncludedinAnalysis"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                    // Unlike the blood pressure export, the sleep section always uses the full
                    // comment heading, whatever the user level.
                    strComment = Application.Current.Resources["Analysis_DG_Comment"].ToString();
                    objExcelReport.InsertValue(patienDetailRow, countExcelCol++, strComment, typeof(string), currentCulture.ToString(), "two", "Left");

                    objExcelReport.ReleaseRangeObject();

                    // The same fixed B16 range is held while rows are written; row i again lands
                    // at patienDetailRow + i after this increment.
                    objExcelReport.SetRange("B16");
                    patienDetailRow = patienDetailRow + 1;

                    for (int i = 0; i < SleepMeasurementList.Count; i++)
                    {

                        int excelCol = 1;
                        // A record without a date only advances the column, so its sleep values
                        // still start in column 2.
                        if (!SleepMeasurementList[i].Date.HasValue)
                            excelCol++;
                        else
                        {
                            // Only the date part is written, as a date cell rather than text.
                            DateTime convertedDate = Convert.ToDateTime(SleepMeasurementList[i].Date);
                            objExcelReport.InsertDateTimeValue(patienDetailRow + i, excelCol++, convertedDate.Date, typeof(DateTime),currentCulture.ToString());//Activity-1559 To convert date to default excel format
                        }

                        // The sleep durations and target come from the entity's Converted
                        // properties and TargetAcheived. Each is written through Convert.ToString,
                        // so null values leave empty cells.
                        objExcelReport.InsertValue(patienDetailRow + i, excelCol++, Convert.ToString(SleepMeasurementList[i].ConvertedTotalSleep), typeof(int), currentCulture.ToString(), "two", "Left");
                        objExcelReport.InsertValue(patienDetailRow + i, excelCol++, Convert.ToString(SleepMeasurementList[i].ConvertedTotalDeepSleep), typeof(int), currentCulture.ToString(), "two", "Left");
                        objExcelReport.InsertValue(patienDetailRow + i, excelCol++, Convert.ToString(SleepMeasurementList[i].ConvertedTotalLightSleep), typeof(int), currentCulture.ToString(), "two", "Left");
                        objExcelReport.InsertValue(patienDetailRow + i, excelCol++, Convert.ToString(SleepMeasurementList[i].ConvertedTotalAwake), typeof(int), currentCulture.ToString(), "two", "Left");
                        objExcelReport.InsertValue(patienDetailRow + i, excelCol++, Convert.ToString(SleepMeasurementList[i].TargetAcheived), typeof(int), currentCulture.ToString(), "two", "Left");

                        // Added or edited by hand gives Yes in the manual column.
                        if (SleepMeasurementList[i].IsAddedManually || SleepMeasurementList[i].IsUpdatedManually)
                            objExcelReport.InsertValue(patienDetailRow + i, excelCol++, Application.Current.Resources["MessageYes"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                        else
                            objExcelReport.InsertValue(patienDetailRow + i, excelCol++, Application.Current.Resources["MessageNo"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");

                        // IncludeInGraph fills the included in analysis column.
                        if (SleepMeasurementList[i].IncludeInGraph)
                            objExcelReport.InsertValue(patienDetailRow + i, excelCol++, Application.Current.Resources["MessageYes"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                        else
                            objExcelReport.InsertValue(patienDetailRow + i, excelCol++, Application.Current.Resources["MessageNo"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");

                        // The comment text is the last column, matching the header.
                        objExcelReport.InsertValue(patienDetailRow + i, excelCol++, Convert.ToString(SleepMeasurementList[i].CommentWithMedication), typeof(string), currentCulture.ToString(), "two", "Left");

                    }
                    // Releases the B16 range after the rows.
                    objExcelReport.ReleaseRangeObject();

                }
                else
                {
                    // With no sleep records, the message goes in merged A17:J17, the same fixed
                    // row as in the other exports.
                    objExcelReport.SetRange("A17", "J17");
                    objExcelReport.MergeCells(true);
                    objExcelReport.SetFont(clsExcelReport.FontName.Calibri.ToString(), 10, true, clsExcelReport.ExcelColor.black);
                    objExcelReport.InsertValue(17, 1, Application.Current.Resources["NoMesurmentData"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");

                    objExcelReport.ReleaseRangeObject();
                }

                // The title is written after the data or message, so it appears even when there
                // are no records.
                objExcelReport.SetRange("A1", "D1");
                objExcelReport.SetFont(clsExcelReport.FontName.Calibri.ToString(), 10, true, clsExcelReport.ExcelColor.black);
                objExcelReport.MergeCells(true);
                objExcelReport.InsertValue(1, 1, Application.Current.Resources["SleepActivity_ExcelHeader"].ToString(), typeof(string), currentCulture.ToString(), "two","Left");
          


                // Writes the date range row: from date in E1, linking word in F1 and to date in
                // G1, each as a date without time.
                objExcelReport.SetRange("E1", "G1");
                objExcelReport.InsertDateTimeValue(1, 5, Convert.ToDateTime(fromDate).Date, typeof(DateTime), currentCulture.ToString());
                objExcelReport.SetFont(clsExcelReport.FontName.Calibri.ToString(), 10, true, clsExcelReport.ExcelColor.black);
                objExcelReport.InsertValueForSet(1, 6, Application.Current.Resources["Analysis_TB_to"].ToString(), typeof(string), currentCulture.ToString());
                objExcelReport.InsertDateTimeValue(1, 7, Convert.ToDateTime(toDate).Date, typeof(DateTime), currentCulture.ToString());

                // Releases the ranges still held from the title and date blocks.
                objExcelReport.ReleaseRangeObject();
                objExcelReport.ReleaseRangeObject();
                objExcelReport.ReleaseRangeObject();
            }
            catch (Exception ep) 
            {
                // Logs the failure with the version string and closes Excel; the exception does
                // not reach the caller.
                HelperMethods.ExcelErrorLog(GeneralDeclaration.excelErrorLogFileName.ToString(), ep, strVersion);
                objExcelReport.CloseExcelApplication();
            }
        }

        #endregion

        #region Export Pulseoximeter data

        /// <summary>
        /// To export pulseoxemeter measurement data
        /// </summary>
        public void ExportPulseOximeterMeasurementData(int patientId, int patienDetailRow, DateTime fromDate, DateTime toDate, string strVersion)
        {
            // Same error handling as the other exports: any failure is logged and Excel is closed.
            try
            {
                List<PulseOximeter> POMeasurementList = new List<PulseOximeter>();
                POMeasurementService = new PulseOximeterService();
                // Pulse oximeter records come from a separate service method, again with all four
                // filter flags false.
                POMeasurementList = POMeasurementService.SelectPOMeasurementsByPatientIdAndFilters(patientId, fromDate, toDate, false, false, false, false);

                string strComment = string.Empty;
                HelperClass helpr = new HelperClass();
                if (POMeasurementList != null && POMeasurementList.Count > 0)
                {
                    // The header row sits two rows below the patient detail row.
                    patienDetailRow = patienDetailRow + 2;
                    objExcelReport.SetRange("A" + patienDetailRow, "M" + patienDetailRow);
                    int countExcelCol = 1;
                    objExcelReport.SetFont(clsExcelReport.FontName.Calibri.ToString(), 10, true, clsExcelReport.ExcelColor.black);

                    // Eleven fixed columns: date, start, end, duration, three SpO2 values, average
                    // pulse, manual, included and comment. The row loop writes them in this same
                    // order.
                    objExcelReport.InsertValue(patienDetailRow, countExcelCol++, Application.Current.Resources["PulseOximeter_Date"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                    objExcelReport.InsertValue(patienDetailRow, countExcelCol++, Application.Current.Resources["PulseOximeter_Start_time"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                    objExcelReport.InsertValue(patienDetailRow, countExcelCol++, Application.Current.Resources["PulseOximeter_End_time"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                    objExcelReport.InsertValue(patienDetailRow, countExcelCol++, Application.Current.Resources["PulseOximeter_Duration"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                    objExcelReport.InsertValue(patienDetailRow, countExcelCol++, Application.Current.Resources["PulseOximeter_Sp02_Min"].ToString(), typeof(int), currentCulture.ToString(), "two", "Left");
                    objExcelReport.InsertValue(patienDetailRow, countExcelCol++, Application.Current.Resources["PulseOximeter_Sp02_Max"].ToString(), typeof(int), currentCulture.ToString(), "two", "Left");
                    objExcelReport.InsertValue(patienDetailRow, countExcelCol++, Application.Current.Resources["PulseOximeter_Sp02_Average"].ToString(), typeof(int), currentCulture.ToString(), "two", "Left");
                    objExcelReport.InsertValue(patienDetailRow, countExcelCol++, Application.Current.Resources["PulseOximeter_Pulse_Or_min_Average"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                    objExcelReport.InsertValue(patienDetailRow, countExcelCol++, Application.Current.Resources["Analysis_DG_ABR_Manual"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                    objExcelReport.InsertValue(patienDetailRow, countExcelCol++, Application.Current.Resources["Analysis_DG_ABR_IncludedinAnalysis"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                    strComment = Application.Current.Resources["Analysis_DG_Comment"].ToString();
                    objExcelReport.InsertValue(patienDetailRow, countExcelCol++, strComment, typeof(string), currentCulture.ToString(), "two", "Left");

                    objExcelReport.ReleaseRangeObject();

                    // The same fixed B16 range is held while rows are written; record i goes to
                    // row patienDetailRow + i.
                    objExcelReport.SetRange("B16");
                    patienDetailRow = patienDetailRow + 1;

                    for (int i = 0; i < POMeasurementList.Count; i++)
                    {

                        int excelCol = 1;
                        // A record is treated as undated when ConvertedStartDate is null; its
                        // column is skipped and left blank.
                        if (POMeasurementList[i].ConvertedStartDate == null)
                            excelCol++;
                        else
                        {
                            // The date part of the start date is written as a date cell.
                            DateTime convertedDate = Convert.ToDateTime(POMeasurementList[i].ConvertedStartDate);
                            objExcelReport.InsertDateTimeValue(patienDetailRow + i, excelCol++, convertedDate.Date, typeof(DateTime),currentCulture.ToString());//Activity-1559 To convert date to default excel format
                        }

                        // Start time, end time and duration are written as the entity gives them,
                        // through Convert.ToString, so null values leave empty cells.
                        objExcelReport.InsertValue(patienDetailRow + i, excelCol++, Convert.ToString(POMeasurementList[i].ConvertedStartTime), typeof(int), currentCulture.ToString(), "two", "Left");
                        objExcelReport.InsertValue(patienDetailRow + i, excelCol++, Convert.ToString(POMeasurementList[i].ConvertedEndTime), typeof(int), currentCulture.ToString(), "two", "Left");
                        objExcelReport.InsertValue(patienDetailRow + i, excelCol++, Convert.ToString(POMeasurementList[i].ConvertedDuration), typeof(int),currentCulture.ToString(), "two", "Left");
                        // The SpO2 minimum, maximum and average, and the average pulse, follow in
                        // header order; null values become empty cells.
                        objExcelReport.InsertValue(patienDetailRow + i, excelCol++, Convert.ToString(POMeasurementList[i].SPO2MinVal), typeof(int), currentCulture.ToString(), "two", "Left");
                        objExcelReport.InsertValue(patienDetailRow + i, excelCol++, Convert.ToString(POMeasurementList[i].SPO2MaxVal), typeof(int), currentCulture.ToString(), "two", "Left");
                        objExcelReport.InsertValue(patienDetailRow + i, excelCol++, Convert.ToString(POMeasurementList[i].SPO2AvgVal), typeof(int),currentCulture.ToString(), "two", "Left");
                        objExcelReport.InsertValue(patienDetailRow + i, excelCol++, Convert.ToString(POMeasurementList[i].PulseAvgVal), typeof(int), currentCulture.ToString(), "two", "Left");
                        // Added or edited by hand gives Yes in the manual column.
                        if (POMeasurementList[i].IsAddedManually || POMeasurementList[i].IsUpdatedManually)
                            objExcelReport.InsertValue(patienDetailRow + i, excelCol++, Application.Current.Resources["MessageYes"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                        else
                            objExcelReport.InsertValue(patienDetailRow + i, excelCol++, Application.Current.Resources["MessageNo"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");

                        // IncludeInGraph fills the included in analysis column.
                        if (POMeasurementList[i].IncludeInGraph)
                            objExcelReport.InsertValue(patienDetailRow + i, excelCol++, Application.Current.Resources["MessageYes"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                        else
                            objExcelReport.InsertValue(patienDetailRow + i, excelCol++, Application.Current.Resources["MessageNo"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");

                        // The comment text ends each row.
                        objExcelReport.InsertValue(patienDetailRow + i, excelCol++, Convert.ToString(POMeasurementList[i].CommentWithMedication), typeof(string), currentCulture.ToString(), "two", "Left");

                    }
                    // Releases the B16 range after the rows.
                    objExcelReport.ReleaseRangeObject();

                }
                else
                {
                    // With no pulse oximeter records, the message is merged across A17:J17.
                    objExcelReport.SetRange("A17", "J17");
                    objExcelReport.MergeCells(true);
                    objExcelReport.SetFont(clsExcelReport.FontName.Calibri.ToString(), 10, true, clsExcelReport.ExcelColor.black);
                    objExcelReport.InsertValue(17, 1, Application.Current.Resources["NoMesurmentData"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");

                    objExcelReport.ReleaseRangeObject();
                }

                // The section title in A1:D1 is written in both the data and no-data cases.
                objExcelReport.SetRange("A1", "D1");
                objExcelReport.SetFont(clsExcelReport.FontName.Calibri.ToString(), 10, true, clsExcelReport.ExcelColor.black);
                objExcelReport.MergeCells(true);
                objExcelReport.InsertValue(1, 1, Application.Current.Resources["DashBoard_TB_HDR_PulseOximeter"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
 

                // Writes the date range row: from date in E1, linking word in F1 and to date in
                // G1.
                objExcelReport.SetRange("E1", "G1");
                objExcelReport.InsertDateTimeValue(1, 5, Convert.ToDateTime(fromDate).Date, typeof(DateTime), currentCulture.ToString());
                objExcelReport.SetFont(clsExcelReport.FontName.Calibri.ToString(), 10, true, clsExcelReport.ExcelColor.black);
                objExcelReport.InsertValueForSet(1, 6, Application.Current.Resources["Analysis_TB_to"].ToString(), typeof(string), currentCulture.ToString());
                objExcelReport.InsertDateTimeValue(1, 7, Convert.ToDateTime(toDate).Date, typeof(DateTime), currentCulture.ToString());

                // Releases the ranges still held from the title and date blocks.
                objExcelReport.ReleaseRangeObject();
                objExcelReport.ReleaseRangeObject();
                objExcelReport.ReleaseRangeObject();
            }
            catch (Exception ep) 
            {
                // Logs the failure with the version string and closes Excel; the caller continues
                // as if the export had run.
                HelperMethods.ExcelErrorLog(GeneralDeclaration.excelErrorLogFileName.ToString(), ep, strVersion);
                objExcelReport.CloseExcelApplication();
            }
        }

        #endregion
    }
}
