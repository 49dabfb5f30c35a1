/*
 * Writes a patient's pulse or glucose measurements for a date range into the Excel report held in
 * the shared objExcelReport field, one method per measurement kind. Each method loads the records
 * from its service and writes a bold header row two rows below the row it is given. It then writes
 * one row per record beneath that header, or a merged "no measurement data" notice on row 17 when
 * nothing comes back. Last, it writes the report title and the from/to dates into row 1. Errors
 * are logged with the caller's version string and the Excel application is closed instead of
 * rethrowing, so a failed export returns normally to the caller.
 */
#region Namespace

using MilaBex.Core;
using MilaBex.Core.Entity;
using MilaBex.Service;
using Helper = MilaBex.Core.HelperMethods;
using Enum = MilaBex.Core.Enums;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using System.Linq;
using Microsoft.Win32;
using System.Net.NetworkInformation;

#endregion Namespace
namespace MilaBex.Client.HelperClasses
{
    public partial class ExcelExportMethods
    {
        #region ExportPulseMeasurementData
        /// <summary>
        /// Writes the pulse table starting two rows below patienDetailRow. The patienDetailRow
        /// changes are made to a value parameter, so they never reach the caller, and the caller
        /// cannot read back where the table ended.
        /// </summary>
        public void ExportPulseMeasurementData(int patientId, int patienDetailRow, DateTime fromDate, DateTime toDate, string strVersion)
        {
            // Any exception from loading or writing, including a missing resource key, ends here
            // and is caught below. Cells already written stay in the sheet.
            try
            {
                #region Dynamic column for 'Add_update_perform_Manually' and  'Set_In_Graph'

                // The new list is replaced by the service result on the next lines, so only the
                // returned list, which may be null, is used afterwards.
                List<PulseMeasurements> lstPUMeasurements = new List<PulseMeasurements>();
                PUMeasurementService = new PulseService();
                // The four trailing false flags go to the pulse service as filters; the rows come
                // back in the order the service returns them and are written in that order.
                lstPUMeasurements = PUMeasurementService.SelectPUMeasurementsByPatientIdAndFilters(patientId, fromDate, toDate, false, false, false, false);
                string strAddUpdatePerformManually = string.Empty;
                HelperClass hc = new HelperClass();
                #endregion Dynamic column for 'Add_update_perform_Manually' and  'Set_In_Graph'
                // Both a null result and an empty list go to the "no data" branch, so the table
                // header is written only when at least one record exists.
                if (lstPUMeasurements != null && lstPUMeasurements.Count > 0)
                {
                    // +2  for space between patient main details and patient pulse measurement details.
                    patienDetailRow = patienDetailRow + 2;

                    #region Insert  pulse measurement details

                    // Set bolder and backcolor for pulse Detail Datagrid
                    objExcelReport.SetRange("A" + patienDetailRow, "M" + patienDetailRow);
                    // Column counter for the header row. Each InsertValue post-increments it, so
                    // the order of the calls below sets the column order: Date in column 1 through
                    // Comment in column 11.
                    int patienPulseDetailCol = 1;

                    // The bold Arial 10 black font is applied to the A:M range set just above,
                    // which covers the whole header row.
                    objExcelReport.SetFont(Convert.ToString(clsExcelReport.FontName.Arial), 10, true, clsExcelReport.ExcelColor.Black);
                    objExcelReport.InsertValue(patienDetailRow, patienPulseDetailCol++, Application.Current.Resources["PulseOximeter_Date"].ToString(), typeof(string), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                    objExcelReport.InsertValue(patienDetailRow, patienPulseDetailCol++, Application.Current.Resources["PulseOximeter_Start_time"].ToString(), typeof(string), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                    objExcelReport.InsertValue(patienDetailRow, patienPulseDetailCol++, Application.Current.Resources["PulseOximeter_End_time"].ToString(), typeof(string), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                    objExcelReport.InsertValue(patienDetailRow, patienPulseDetailCol++, Application.Current.Resources["PulseOximeter_Duration"].ToString(), typeof(string), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                    objExcelReport.InsertValue(patienDetailRow, patienPulseDetailCol++, Application.Current.Resources["DataAnalysis_TXT_Min"].ToString(), typeof(int), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                    objExcelReport.InsertValue(patienDetailRow, patienPulseDetailCol++, Application.Current.Resources["DataAnalysis_TXT_Max"].ToString(), typeof(int), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                    objExcelReport.InsertValue(patienDetailRow, patienPulseDetailCol++, Application.Current.Resources["DataAnalysis_TXT_Average"].ToString(), typeof(int), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                    objExcelReport.InsertValue(patienDetailRow, patienPulseDetailCol++, Application.Current.Resources["Pulse_RHR"].ToString(), typeof(string), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                    objExcelReport.InsertValue(patienDetailRow, patienPulseDetailCol++, Application.Current.Resources["Analysis_DG_ABR_Manual"].ToString(), typeof(string), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                    objExcelReport.InsertValue(patienDetailRow, patienPulseDetailCol++, Application.Current.Resources["Analysis_DG_ABR_IncludedinAnalysis"].ToString(), typeof(string), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                    // The comment header text is read into a variable before it is written. It
                    // always comes from the same resource key here, unlike the glucose export,
                    // where the user level picks the key.
                    strAddUpdatePerformManually = Application.Current.Resources["Analysis_DG_Comment"].ToString();
                    objExcelReport.InsertValue(patienDetailRow, patienPulseDetailCol++, strAddUpdatePerformManually, typeof(string), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                    objExcelReport.ReleaseRangeObject();
                    // Moves the current range to B16 after the header range is released, before
                    // the data rows are written.
                    objExcelReport.SetRange("B16");

                    #endregion Insert  pulse measurement details

                    #region Insert value in excel for pulse measurement  Details

                    // Moves to the first data row, right below the header. If the caller passes
                    // 14, the header lands on row 16 and record i lands on row 17 + i.
                    patienDetailRow++;
                    for (int i = 0; i < lstPUMeasurements.Count; i++)
                    {
                        // Each record restarts at column 1. Its cells must follow the same order
                        // as the header calls above, or values shift under the wrong headings.
                        int colCount = 1;
                        // A missing date leaves column 1 empty but still advances the column, so
                        // the start time stays in column 2 under its header.
                        if (lstPUMeasurements[i].ConvertedMeasurementDate == null)
                        {
                            colCount++;
                        }
                        else
                        {
                            // Only the date part is written, so any time of day in the converted
                            // date is dropped here; start and end times have their own columns.
                            objExcelReport.InsertDateTimeValue(patienDetailRow + i, colCount++, Convert.ToDateTime(lstPUMeasurements[i].ConvertedMeasurementDate).Date, typeof(DateTime), currentCulture.ToString());
                        }
                        // Start time, end time, duration, min, max, average and resting heart rate
                        // are each converted to a string first. A null value therefore gives an
                        // empty string rather than an exception.
                        objExcelReport.InsertValue(patienDetailRow + i, colCount++, Convert.ToString((lstPUMeasurements[i].ConvertedStartTime)), typeof(int), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                        objExcelReport.InsertValue(patienDetailRow + i, colCount++, Convert.ToString((lstPUMeasurements[i].ConvertedEndTime)), typeof(int), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                        objExcelReport.InsertValue(patienDetailRow + i, colCount++, Convert.ToString((lstPUMeasurements[i].ConvertedDuration)), typeof(int), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                        objExcelReport.InsertValue(patienDetailRow + i, colCount++, Convert.ToString((lstPUMeasurements[i].PulseMin)), typeof(int), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                        objExcelReport.InsertValue(patienDetailRow + i, colCount++, Convert.ToString((lstPUMeasurements[i].PulseMax)), typeof(int), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                        objExcelReport.InsertValue(patienDetailRow + i, colCount++, Convert.ToString((lstPUMeasurements[i].PulseAverage)), typeof(int), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                        objExcelReport.InsertValue(patienDetailRow + i, colCount++, Convert.ToString((lstPUMeasurements[i].RestingHeartRate)), typeof(int), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                        // Records added by hand and records edited by hand both show the localized
                        // "Yes" in the manual column; only records with neither flag set show
                        // "No".
                        if (lstPUMeasurements[i].IsAddedManually || lstPUMeasurements[i].IsUpdatedManually)
                            objExcelReport.InsertValue(patienDetailRow + i, colCount++, Application.Current.Resources["MessageYes"].ToString(), typeof(string), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                        else
                            objExcelReport.InsertValue(patienDetailRow + i, colCount++, Application.Current.Resources["MessageNo"].ToString(), typeof(string), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                        // The included-in-analysis column mirrors the record's IncludeInGraph flag
                        // as a localized Yes/No.
                        if (lstPUMeasurements[i].IncludeInGraph)
                            objExcelReport.InsertValue(patienDetailRow + i, colCount++, Application.Current.Resources["MessageYes"].ToString(), typeof(string), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                        else
                            objExcelReport.InsertValue(patienDetailRow + i, colCount++, Application.Current.Resources["MessageNo"].ToString(), typeof(string), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                        // The comment column uses the CommentWithMedication value already on the
                        // record; this method does not build it, unlike the glucose export.
                        objExcelReport.InsertValue(patienDetailRow + i, colCount++, Convert.ToString(lstPUMeasurements[i].CommentWithMedication), typeof(string), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                    }
                    // Releases the range after all data rows are written. The loop writes by row
                    // and column number, so it does not depend on the range set before it.
                    objExcelReport.ReleaseRangeObject();

                    #endregion Insert value in excel for pulse measurement  Details
                }
                else
                {
                    //no data found in Pulse measurement table
                    objExcelReport.SetRange("A" + 17, "J" + 17);
                    // The notice is written into the merged A17:J17 block at a fixed row 17,
                    // whatever row number the caller passed in.
                    objExcelReport.MergeCells(true);
                    objExcelReport.SetFont(Convert.ToString(clsExcelReport.FontName.Arial), 10, true, clsExcelReport.ExcelColor.Black);
                    // Row 17, column 1 is the top-left cell of the merged block, so the localized
                    // "no measurement data" text spans the merged width.
                    objExcelReport.InsertValue(17, 1, Application.Current.Resources["NoMesurmentData"].ToString(), typeof(string), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                    objExcelReport.ReleaseRangeObject();
                }

                #region Insert from and to date value, name of printed table

                // The title block is written last, after the table, but it always goes to row 1
                // and so does not depend on how many rows were written.
                objExcelReport.SetRange("A1", "D1");
                objExcelReport.SetFont(Convert.ToString(clsExcelReport.FontName.Arial), 10, true, clsExcelReport.ExcelColor.Black);
                objExcelReport.MergeCells(true);
                objExcelReport.InsertValue(1, 1, Application.Current.Resources["DashBoard_TB_HDR_Pulse"].ToString(), typeof(string), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                // E1:G1 holds the date range: from date in E1 (column 5), the localized "to" word
                // in F1 (column 6), and to date in G1 (column 7).
                objExcelReport.SetRange("E1", "G1");
                objExcelReport.InsertDateTimeValue(1, 5, Convert.ToDateTime(fromDate).Date, typeof(DateTime), currentCulture.ToString());
                objExcelReport.SetFont(Convert.ToString(clsExcelReport.FontName.Arial), 10, true, clsExcelReport.ExcelColor.Black);
                // InsertValueForSet writes the connecting word between the two dates without the
                // decimal-place and alignment arguments used by the other text cells.
                objExcelReport.InsertValueForSet(1, 6, Application.Current.Resources["Analysis_TB_to"].ToString(), typeof(string), currentCulture.ToString());
                objExcelReport.InsertDateTimeValue(1, 7, Convert.ToDateTime(toDate).Date, typeof(DateTime), currentCulture.ToString());
                objExcelReport.ReleaseRangeObject();
                objExcelReport.ReleaseRangeObject();
                objExcelReport.ReleaseRangeObject();

                #endregion Insert from and to date value, name of printed table
            }
            catch (Exception ex)
            {
                // The error goes to the Excel error log file together with the caller's version
                // string. The Excel application is then closed, so the caller must not go on
                // writing to objExcelReport after a failure.
                HelperMethods.ExcelErrorLog(GeneralDeclaration.excelErrorLogFileName.ToString(), ex, strVersion);
                objExcelReport.CloseExcelApplication();
            }
        }
        #endregion   ExportPulseMeasurementData


        #region ExportGlucoseMeasurementData
        /// <summary>
        /// Writes the glucose table the same way as the pulse export, adding a value-dependent
        /// sugar level cell, an optional colored target column and a legend. The target column and
        /// legend depend on excelVersion being greater than GeneralDeclaration.ExcelVersion.
        /// </summary>
        public void ExportGlucoseMeasurementData(int patientId, int patienDetailRow, DateTime fromDate, DateTime toDate, string strVersion)
        {
            try
            {
                #region Dynamic column for 'Add_update_perform_Manually' and  'Set_In_Graph'

                // Overwritten by the service result two lines down. The false flag and empty
                // string are the service's filter arguments for this export.
                List<GlucoseMeasurement> lstGlucoseMeasurement = new List<GlucoseMeasurement>();
                glucoseMeasurementService = new GlucoseMeasurementService();
                lstGlucoseMeasurement = glucoseMeasurementService.GetGlucoseMeasurementsByPatientIdWithDateRange(patientId, fromDate, toDate, false, "");
                string strAddUpdatePerformManually = string.Empty;
                // The user level of the current patient picks the comment header: Advanced users
                // get the Glucose_DG_Comment text, and any other level, compared
                // case-insensitively, gets the basic variant.
                if (GeneralDeclaration.currentPatientDetails.UserLevel.Equals(Enum.UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    strAddUpdatePerformManually = Application.Current.Resources["Glucose_DG_Comment"].ToString();
                }
                else
                {
                    strAddUpdatePerformManually = Application.Current.Resources["Glucose_DG_CommentBasic"].ToString();
                }
                #endregion Dynamic column for 'Add_update_perform_Manually' and  'Set_In_Graph'
                // A null or empty result skips the header and rows and writes the merged "no data"
                // notice on row 17 instead.
                if (lstGlucoseMeasurement != null && lstGlucoseMeasurement.Count > 0)
                {
                    // +2  for space between patient main details and patient glucose measurement details.
                    patienDetailRow = patienDetailRow + 2;

                    #region Insert  glucose measurement details

                    // Set bolder and backcolor for glucose Detail Datagrid
                    objExcelReport.SetRange("A" + patienDetailRow, "K" + patienDetailRow);
                    // Header column counter. The header has 12 columns, or 13 when the target
                    // column is added, and the data loop below must write cells in exactly this
                    // order.
                    int patienGlucoseDetailCol = 1;

                    objExcelReport.SetFont(Convert.ToString(clsExcelReport.FontName.Arial), 10, true, clsExcelReport.ExcelColor.Black);
                    objExcelReport.InsertValue(patienDetailRow, patienGlucoseDetailCol++, Application.Current.Resources["Glucose_DG_Date"].ToString(), typeof(string), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                    objExcelReport.InsertValue(patienDetailRow, patienGlucoseDetailCol++, Application.Current.Resources["Glucose_DG_Time"].ToString(), typeof(string), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                    objExcelReport.InsertValue(patienDetailRow, patienGlucoseDetailCol++, Application.Current.Resources["Glucose_DG_TimePeriod"].ToString(), typeof(string), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                    objExcelReport.InsertValue(patienDetailRow, patienGlucoseDetailCol++, Application.Current.Resources["Glucose_Excel_ABR_Sports"].ToString(), typeof(string), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                    // The sugar level header carries the unit name from the user's glucose setting
                    // with underscores turned into slashes. For example, mg_dL becomes mg/dL and
                    // mmol_L becomes mmol/L.
                    objExcelReport.InsertValue(patienDetailRow, patienGlucoseDetailCol++, Application.Current.Resources["Glucose_DG_SugarLevel"].ToString() + " " + GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit.ToString().Replace('_', '/'), typeof(string), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                    objExcelReport.InsertValue(patienDetailRow, patienGlucoseDetailCol++, Application.Current.Resources["GlucoseAddEdit_TB_hBA1c"].ToString(), typeof(string), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                    objExcelReport.InsertValue(patienDetailRow, patienGlucoseDetailCol++, Application.Current.Resources["GlucoseAddEdit_TB_BreadUnits"].ToString(), typeof(string), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                    objExcelReport.InsertValue(patienDetailRow, patienGlucoseDetailCol++, Application.Current.Resources["GlucoseAddEdit_TB_Insulin"].ToString(), typeof(string), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                    objExcelReport.InsertValue(patienDetailRow, patienGlucoseDetailCol++, Application.Current.Resources["GlucoseAddEdit_TB_InsulinLong"].ToString(), typeof(string), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                    // The target column exists only when excelVersion is greater than
                    // GeneralDeclaration.ExcelVersion. The data loop checks the same condition, so
                    // headers and cells stay aligned in both cases.
                    if (excelVersion > GeneralDeclaration.ExcelVersion)
                    {
                        objExcelReport.InsertValue(patienDetailRow, patienGlucoseDetailCol++, Application.Current.Resources["Glucose_DG_ABR_Targets"].ToString(), typeof(string), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                    }
                    // When the target column is absent, the manual, included-in-analysis and
                    // comment headers each move one column to the left; the data loop shifts the
                    // same way.
                    objExcelReport.InsertValue(patienDetailRow, patienGlucoseDetailCol++, Application.Current.Resources["Glucose_DG_ABR_Manual"].ToString(), typeof(string), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                    objExcelReport.InsertValue(patienDetailRow, patienGlucoseDetailCol++, Application.Current.Resources["Glucose_Excel_ABR_IncludedinAnalysis"].ToString(), typeof(string), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                    // The comment header text chosen by user level above is placed in the last
                    // column.
                    objExcelReport.InsertValue(patienDetailRow, patienGlucoseDetailCol++, strAddUpdatePerformManually, typeof(string), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                    objExcelReport.ReleaseRangeObject();
                    objExcelReport.SetRange("B16");

                    #endregion Insert  glucose measurement details

                    #region Insert value in excel for glucose measurement  Details

                    // First data row, directly under the header. With 14 passed in, the header is
                    // on row 16 and record i goes to row 17 + i.
                    patienDetailRow++;
                    for (int i = 0; i < lstGlucoseMeasurement.Count; i++)
                    {
                        int patienGlucoseInfoCol = 1;
                        // The time-of-day label is looked up from a resource key that the helper
                        // builds from the record's device class duration setting and its Marking
                        // value. The result is written back onto the record before its cell is
                        // filled.
                        lstGlucoseMeasurement[i].DayDuration = Application.Current.Resources[Helper.GetDurationForGlucoseMeasurements(Convert.ToInt32(lstGlucoseMeasurement[i].DeviceClassDurationSettingId), Convert.ToInt32(lstGlucoseMeasurement[i].Marking)).ToString()].ToString();
                        Decimal maxSugarLevel, minSugarLevel;
                        // Passed to every InsertDecimalValue call below as its read-only argument
                        // for the sugar level cell.
                        bool isReadOnly = true;
                        // Only the date part of MeasurementDate goes to column 1; the time is
                        // written separately in column 2.
                        objExcelReport.InsertDateTimeValue(patienDetailRow + i, patienGlucoseInfoCol++, Convert.ToDateTime(lstGlucoseMeasurement[i].MeasurementDate).Date, typeof(DateTime), currentCulture.ToString());
                        // The time is formatted with ToShortTimeString and passed with the
                        // language from the settings instead of currentCulture, unlike the other
                        // cells.
                        objExcelReport.InsertValue(patienDetailRow + i, patienGlucoseInfoCol++, Convert.ToDateTime(lstGlucoseMeasurement[i].MeasurementTime).ToShortTimeString(), typeof(TimeSpan), GeneralDeclaration.settings.Language, Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                        objExcelReport.InsertValue(patienDetailRow + i, patienGlucoseInfoCol++, lstGlucoseMeasurement[i].DayDuration, typeof(string), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                        // The fourth column shows the localized "Yes" only when Marking equals
                        // GlucoseMealTiming.Post, and "No" for every other marking.
                        if (lstGlucoseMeasurement[i].Marking == Convert.ToInt16(Enum.GlucoseMealTiming.Post))
                            objExcelReport.InsertValue(patienDetailRow + i, patienGlucoseInfoCol++, Application.Current.Resources["MessageYes"].ToString(), typeof(string), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                        else
                            objExcelReport.InsertValue(patienDetailRow + i, patienGlucoseInfoCol++, Application.Current.Resources["MessageNo"].ToString(), typeof(string), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                        // Thresholds are reset for each record, then set from the display unit
                        // below. For a unit that is neither mg/dL nor mmol/L, they stay at zero
                        // and are not used.
                        maxSugarLevel = (decimal)0;
                        minSugarLevel = (decimal)0;
                        // The unit comparison ignores case. The chosen unit decides both the
                        // thresholds and which stored value, SugarLevelMgDL or SugarLevelMMOLL,
                        // goes into the cell.
                        if (GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit.Equals(Enum.GlucoseUnit.mg_dL.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            maxSugarLevel = (decimal)GeneralDeclaration.glucoseMgDlMaxValue;
                            minSugarLevel = (decimal)GeneralDeclaration.glucoseMgDlMinValue;

                            // The comparison uses SugarLevelForSettingsUnit, which is read in the
                            // user's display unit. A value equal to the maximum already counts as
                            // high, and one equal to the minimum counts as low.
                            if (Convert.ToDecimal(lstGlucoseMeasurement[i].SugarLevelForSettingsUnit) >= maxSugarLevel)
                            {
                                // Out-of-range values show the localized High text, right-aligned
                                // and with an empty decimal-place argument, instead of a number.
                                objExcelReport.InsertValue(patienDetailRow + i, patienGlucoseInfoCol++, Application.Current.Resources["Glucose_SugarLevel_High"].ToString(), typeof(string), currentCulture.ToString(), "", Enum.TextAlignmentForExcel.Right.ToString());
                            }
                            else if (Convert.ToDecimal(lstGlucoseMeasurement[i].SugarLevelForSettingsUnit) <= minSugarLevel)
                            {
                                objExcelReport.InsertValue(patienDetailRow + i, patienGlucoseInfoCol++, Application.Current.Resources["Glucose_SugarLevel_Low"].ToString(), typeof(string), currentCulture.ToString(), "", Enum.TextAlignmentForExcel.Right.ToString());
                            }
                            else
                            {
                                // An in-range mg/dL value is written as a decimal with two decimal
                                // places.
                                objExcelReport.InsertDecimalValue(patienDetailRow + i, patienGlucoseInfoCol++, lstGlucoseMeasurement[i].SugarLevelMgDL, typeof(Decimal), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), isReadOnly);
                            }
                        }
                        else if (GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit.Equals(Enum.GlucoseUnit.mmol_L.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            // The mmol/L thresholds are used directly, without the decimal cast
                            // applied to the mg/dL ones.
                            maxSugarLevel = GeneralDeclaration.glucoseMmolMaxValue;
                            minSugarLevel = GeneralDeclaration.glucoseMmolMinValue;

                            if (Convert.ToDecimal(lstGlucoseMeasurement[i].SugarLevelForSettingsUnit) >= maxSugarLevel)
                            {
                                objExcelReport.InsertValue(patienDetailRow + i, patienGlucoseInfoCol++, Application.Current.Resources["Glucose_SugarLevel_High"].ToString(), typeof(string), currentCulture.ToString(), "", Enum.TextAlignmentForExcel.Right.ToString());
                            }
                            else if (Convert.ToDecimal(lstGlucoseMeasurement[i].SugarLevelForSettingsUnit) <= minSugarLevel)
                            {
                                objExcelReport.InsertValue(patienDetailRow + i, patienGlucoseInfoCol++, Application.Current.Resources["Glucose_SugarLevel_Low"].ToString(), typeof(string), currentCulture.ToString(), "", Enum.TextAlignmentForExcel.Right.ToString());
                            }
                            else
                            {
                                // In mmol/L the in-range value is written with a single decimal
                                // place, using the stored mmol/L value rather than the
                                // settings-unit value used for the range check.
                                objExcelReport.InsertDecimalValue(patienDetailRow + i, patienGlucoseInfoCol++, lstGlucoseMeasurement[i].SugarLevelMMOLL, typeof(Decimal), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.single.ToString(), isReadOnly);
                            }
                        }
                        else
                            patienGlucoseInfoCol++;
                        // HbA1c, bread units, insulin and long-acting insulin are written as the
                        // record's ready-made string fields, left-aligned, with no number
                        // formatting.
                        objExcelReport.InsertValue(patienDetailRow + i, patienGlucoseInfoCol++, lstGlucoseMeasurement[i].strhBA1c, typeof(string), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                        objExcelReport.InsertValue(patienDetailRow + i, patienGlucoseInfoCol++, lstGlucoseMeasurement[i].strBreadUnits, typeof(string), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                        objExcelReport.InsertValue(patienDetailRow + i, patienGlucoseInfoCol++, lstGlucoseMeasurement[i].strInsulin, typeof(string), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                        objExcelReport.InsertValue(patienDetailRow + i, patienGlucoseInfoCol++, lstGlucoseMeasurement[i].strInsulinLong, typeof(string), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                        // The target column gets no text, only a background color.
                        // GetGlucoseTargetColor works it out from the record's settings-unit sugar
                        // level and the display unit.
                        if (excelVersion > GeneralDeclaration.ExcelVersion)
                        {
                            objExcelReport.SetColorofCell(patienDetailRow + i, patienGlucoseInfoCol++,
                                GeneralMethods.GetGlucoseTargetColor(lstGlucoseMeasurement[i].SugarLevelForSettingsUnit, GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit));
                        }
                        // The manual column shows "Yes" when the record was added or updated by
                        // hand, in the same way as the pulse export.
                        if (lstGlucoseMeasurement[i].IsAddedManually || lstGlucoseMeasurement[i].IsUpdatedManually)
                            objExcelReport.InsertValue(patienDetailRow + i, patienGlucoseInfoCol++, Application.Current.Resources["MessageYes"].ToString(), typeof(string), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                        else
                            objExcelReport.InsertValue(patienDetailRow + i, patienGlucoseInfoCol++, Application.Current.Resources["MessageNo"].ToString(), typeof(string), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                        if (lstGlucoseMeasurement[i].IncludeInGraph)
                            objExcelReport.InsertValue(patienDetailRow + i, patienGlucoseInfoCol++, Application.Current.Resources["MessageYes"].ToString(), typeof(string), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                        else
                            objExcelReport.InsertValue(patienDetailRow + i, patienGlucoseInfoCol++, Application.Current.Resources["MessageNo"].ToString(), typeof(string), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                        // The comment with medication is rebuilt from the record's ID and plain
                        // comment and stored back on the record before it is written to the last
                        // column.
                        lstGlucoseMeasurement[i].CommentWithMedication = GeneralMethods.GetCommentWithMedication(lstGlucoseMeasurement[i].GlucoseMeasurementID, lstGlucoseMeasurement[i].Comment);
                        objExcelReport.InsertValue(patienDetailRow + i, patienGlucoseInfoCol++, lstGlucoseMeasurement[i].CommentWithMedication, typeof(string), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                    }
                    // Releases the range once every data row has been written.
                    objExcelReport.ReleaseRangeObject();

                    #endregion Insert value in excel for glucose measurement  Details
                }
                else
                {
                    //no data found in glucose measurement table
                    objExcelReport.SetRange("A" + 17, "J" + 17);
                    objExcelReport.MergeCells(true);
                    objExcelReport.SetFont(Convert.ToString(clsExcelReport.FontName.Arial), 10, true, clsExcelReport.ExcelColor.Black);
                    // Same fixed row-17 notice as the pulse export, merged across A17:J17.
                    objExcelReport.InsertValue(17, 1, Application.Current.Resources["NoMesurmentData"].ToString(), typeof(string), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                    objExcelReport.ReleaseRangeObject();
                }


                // The legend is added only when the target column was written and at least one
                // record exists, so it never appears under the "no data" notice.
                if (excelVersion > GeneralDeclaration.ExcelVersion && lstGlucoseMeasurement.Count > 0)
                {
                    // At this point patienDetailRow is the first data row, so adding the record
                    // count gives the row just after the last record. For example, first data row
                    // 17 with 3 records puts the legend at row 20.
                    InsertGlucoseLegend(patienDetailRow + lstGlucoseMeasurement.Count);
                }
                #region Insert from and to date value, name of printed table

                // The glucose title and date range go into row 1 with the same A1:D1 and E1:G1
                // layout as the pulse export, but with glucose-specific resource keys.
                objExcelReport.SetRange("A1", "D1");
                objExcelReport.SetFont(Convert.ToString(clsExcelReport.FontName.Arial), 10, true, clsExcelReport.ExcelColor.Black);
                objExcelReport.MergeCells(true);
                // The merged A1:D1 block holds the localized glucose print header.
                objExcelReport.InsertValue(1, 1, Application.Current.Resources["Glucose_Print_Header"].ToString(), typeof(string), currentCulture.ToString(), Enum.DecimalPlaceForExcelExport.two.ToString(), Enum.TextAlignmentForExcel.Left.ToString());
                objExcelReport.SetRange("E1", "G1");
                objExcelReport.InsertDateTimeValue(1, 5, Convert.ToDateTime(fromDate).Date, typeof(DateTime), currentCulture.ToString());
                objExcelReport.SetFont(Convert.ToString(clsExcelReport.FontName.Arial), 10, true, clsExcelReport.ExcelColor.Black);
                // The glucose export uses its own resource key for the "to" word between the two
                // dates.
                objExcelReport.InsertValueForSet(1, 6, Application.Current.Resources["Glucose_TB_to"].ToString(), typeof(string), currentCulture.ToString());
                objExcelReport.InsertDateTimeValue(1, 7, Convert.ToDateTime(toDate).Date, typeof(DateTime), currentCulture.ToString());
                objExcelReport.ReleaseRangeObject();
                objExcelReport.ReleaseRangeObject();
                objExcelReport.ReleaseRangeObject();

                #endregion Insert from and to date value, name of printed table
            }
            catch (Exception ex)
            {
                // As in the pulse export, the error is logged with the version string and Excel is
                // closed without rethrowing.
                HelperMethods.ExcelErrorLog(GeneralDeclaration.excelErrorLogFileName.ToString(), ex, strVersion);
                objExcelReport.CloseExcelApplication();
            }
        }
        #endregion  ExportGlucoseMeasurementData
    }
}
