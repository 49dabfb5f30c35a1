/*
 * Exports a patient's profile and the measurements of one page to a spreadsheet, either through
 * Excel automation or through an ExcelDocument writer that needs no Excel. SaveDataToExcel reads
 * the Excel version from the registry and opens a workbook through clsExcelReport. It writes the
 * profile rows from GetProfileForExcel, then passes the last profile row to the measurement writer
 * chosen by page name. Each no-Excel writer loads readings from a service and builds a heading
 * list and one value list per reading under the same conditions. WriteTableForNoExcel and
 * WriteRowForNoExcel place these lists, and Text, Texts and YesNo resolve every label from the
 * application resources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Win32;
using MilaBex.Core;
using MilaBex.Core.Entity;
using MilaBex.Service;
using static MilaBex.Core.Enums;

namespace MilaBex.Client.HelperClasses
{
    public partial class ExcelExportMethods
    {
        #region EXPORT TO EXCEL

        /// <summary>
        /// Writes the user's profile and the measurements of the page into a new workbook through
        /// Excel and saves it as file. The profile fills rows 3 to 13 (labels in column A, values
        /// in column B), so the measurement writers start below row 14 as their fixed rows expect.
        /// </summary>
        /// <returns>The file written</returns>
        public string SaveDataToExcel(Patient patient, string pageName, DateTime fromDate, DateTime toDate, string file)
        {
            // The version is read as the export workers read it ("Excel.Application.16" gives 16);
            // the colour columns are written only above GeneralDeclaration.ExcelVersion.
            string strVersion = Registry.ClassesRoot.OpenSubKey("Excel.Application\\CurVer", false).GetValue("").ToString().Split('.')[2];
            // Kept in the class field excelVersion as a number, while each writer below also
            // receives the raw string strVersion; the registry value needs at least three
            // dot-separated parts or the Split indexing throws.
            excelVersion = Convert.ToInt32(strVersion);

            // A new report object is put in objExcelReport for this export; application, workbook
            // and sheet are opened in that order before any cell is written.
            objExcelReport = new clsExcelReport();
            objExcelReport.ExcelFileName = file;
            objExcelReport.OpenExcelApplication();
            objExcelReport.OpenWorkBook();
            // The sheet is named from the patient's first and last name joined by a space, passed
            // through GetValidSheetName before use.
            objExcelReport.OpenWorkSheet(objExcelReport.GetValidSheetName(patient.FirstName + " " + patient.LastName));

            // Profile rows start at row 3; with the eleven entries of GetProfileForExcel the loop
            // leaves row at 14, so row - 1 hands 13 to the writer.
            int row = 3;
            foreach (KeyValuePair<string, object> item in GetProfileForExcel(patient))
            {
                objExcelReport.SetRange("A" + row);
                objExcelReport.SetFont(clsExcelReport.FontName.Calibri.ToString(), 11, true, clsExcelReport.ExcelColor.Black);
                // The key is a resource key, so column A shows the localized label; a key absent
                // from the resources makes ToString throw.
                objExcelReport.InsertValue(row, 1, Application.Current.Resources[item.Key].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                objExcelReport.ReleaseRangeObject();
                // Only the birth date arrives as a DateTime and goes through InsertDateTimeValue
                // so it stays a date; every other value, null included, goes through
                // Convert.ToString, which turns null into an empty string.
                if (item.Value is DateTime)
                    objExcelReport.InsertDateTimeValue(row, 2, (DateTime)item.Value, typeof(DateTime), currentCulture.ToString());
                else
                    objExcelReport.InsertValue(row, 2, Convert.ToString(item.Value), typeof(string), currentCulture.ToString(), "two", "Left");
                row++;
            }

            // The writers are given the last row of the profile.
            if (pageName == ExcelExportPageName.BPMeasurement.ToString())
                ExportMeasurementData(patient.PatientID, row - 1, fromDate, toDate, strVersion, patient.UserLevel);
            else if (pageName == ExcelExportPageName.ScaleMeasurement.ToString())
                ExportScaleMeasurementData(patient.PatientID, row - 1, fromDate, toDate, strVersion, patient.UserLevel);
            else if (pageName == ExcelExportPageName.GlucoseMeasurement.ToString())
                ExportGlucoseMeasurementData(patient.PatientID, row - 1, fromDate, toDate, strVersion);
            else if (pageName == ExcelExportPageName.ActivityMeasurement.ToString())
                ExportActivitySensorMeasurementData(patient.PatientID, row - 1, fromDate, toDate, strVersion);
            else if (pageName == ExcelExportPageName.SleepMeasurement.ToString())
                ExportSleepMeasurementData(patient.PatientID, row - 1, fromDate, toDate, strVersion);
            else if (pageName == ExcelExportPageName.PulseOximeterMeasurement.ToString())
                ExportPulseOximeterMeasurementData(patient.PatientID, row - 1, fromDate, toDate, strVersion);
            else if (pageName == ExcelExportPageName.PulseMeasurement.ToString())
                ExportPulseMeasurementData(patient.PatientID, row - 1, fromDate, toDate, strVersion);
            else if (pageName == ExcelExportPageName.TemperatureMeasurement.ToString())
                ExportTemperatureMeasurementData(patient.PatientID, row - 1, fromDate, toDate, strVersion);

            // When pageName matches none of the pages, no writer runs and the workbook is saved
            // with the profile alone; the path returned is read from the report after saving and
            // closing.
            objExcelReport.SaveAsWorksheet();
            objExcelReport.CloseWorkbook(false);
            objExcelReport.CloseExcelApplication();
            return objExcelReport.strExcelFile;
        }

        /// <summary>
        /// The profile rows of the Excel path, as ExportUserDetail writes them without Excel:
        /// resource key of the label and the value (a DateTime for the birth date).
        /// </summary>
        private List<KeyValuePair<string, object>> GetProfileForExcel(Patient patient)
        {
            // Age is the difference in years, less one when this year's birthday has not come yet:
            // born in June, exported in March with a year difference of 24, gives 23. It stays 0
            // without a birth date, and 0 becomes an empty cell, which also covers a child under
            // one year.
            int age = 0;
            if (patient.DOB != null)
            {
                age = DateTime.Now.Year - patient.DOB.Value.Year;
                if (DateTime.Now.Month < patient.DOB.Value.Month || (DateTime.Now.Month == patient.DOB.Value.Month && DateTime.Now.Day < patient.DOB.Value.Day))
                    age--;
            }
            // MetricFormat1 picks the height format: Imperial gives feet and inches such as 5'
            // 11'', Metric gives centimetres under the centimetre label, and any other value an
            // empty string under the plain label.
            Unit unit = GeneralDeclaration.settings.MetricFormat1;
            // Genders other than male or female give null, which ends up as an empty cell in
            // column B.
            string gender = patient.Gender == Convert.ToInt16(Gender.Male) ? "Analysis_Excel_Male" : patient.Gender == Convert.ToInt16(Gender.Female) ? "Analysis_Excel_Female" : null;
            // A null level stays null; any non-null level other than Advanced, compared ignoring
            // case, counts as basic.
            string userLevel = patient.UserLevel == null ? null : patient.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase) ? "Analysis_Excel_AdvanceLevel" : "Analysis_Excel_BasicLevel";
            // Only HealthVault storage, compared ignoring case, gets a value; any other or missing
            // medium leaves the row's value empty.
            bool isHealthVault = patient.OnlineStorageMedium != null && patient.OnlineStorageMedium.Equals(OnlineStorage.HealthVault.ToString(), StringComparison.InvariantCultureIgnoreCase);

            // The list order is the row order in columns A and B, and its count decides where the
            // profile ends and so which row is handed to the measurement writer.
            return new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("Analysis_Excel_Gender", gender == null ? null : Application.Current.Resources[gender]),
                new KeyValuePair<string, object>("Analysis_Excel_FirstName", patient.FirstName),
                new KeyValuePair<string, object>("Analysis_Excel_LastName", patient.LastName),
                new KeyValuePair<string, object>("Analysis_Excel_DOB", patient.DOB == null ? null : (object)patient.DOB.Value.Date),
                new KeyValuePair<string, object>("Analysis_Excel_AgeYears", age == 0 ? string.Empty : Convert.ToString(age)),
                new KeyValuePair<string, object>("Analysis_Excel_Street", patient.Street),
                new KeyValuePair<string, object>("Analysis_Excel_City", patient.City),
                new KeyValuePair<string, object>("Analysis_Excel_ZipCode", patient.Zipcode),
                new KeyValuePair<string, object>(unit == Unit.Metric ? "Analysis_Excel_Height_Centimeter" : "Analysis_Excel_Height",
                    unit == Unit.Imperial ? Convert.ToString(patient.HeightFeet) + "' " + Convert.ToString(patient.HeightInch) + "''" : unit == Unit.Metric ? Convert.ToString(patient.HeightCm) : string.Empty),
                new KeyValuePair<string, object>("Analysis_Excel_UserLevel", userLevel == null ? null : Application.Current.Resources[userLevel]),
                new KeyValuePair<string, object>("Analysis_Excel_OnlineStorage", isHealthVault ? Application.Current.Resources["Analysis_Excel_HealthVault"] : null)
            };
        }

        #endregion EXPORT TO EXCEL

        #region EXPORT WITHOUT EXCEL

        // The writers below lay out the same columns as their Excel counterparts (without the
        // colour columns, which need Excel), from the row after the profile on: the title and date
        // range on the first row, one empty row, the headings, then one row per reading.

        private void ExportMeasurementDataForNoExcel(int patientId, int row, DateTime fromDate, DateTime toDate, string userLevel, XLSExportDemo.ExcelDocument oExcel)
        {
            List<Measurements> list = new MeasurementsService().SelectMeasurementsByPatientIdAndFilters(patientId, fromDate, toDate, false, false, false, false);
            // ShowRestIndicator runs on the loaded list before
            // GeneralDeclaration.IsRestIndicatorShow is read below, so the rest column is decided
            // after this call.
            new HelperClass().ShowRestIndicator(list);
            // isProf and showRest each add one heading and one value per row under the same
            // condition, keeping columns aligned: a basic user gets 10 columns, an advanced user
            // 11, and 12 when the rest indicator is also shown.
            bool isProf = userLevel != null && userLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase);
            bool showRest = isProf && GeneralDeclaration.IsRestIndicatorShow;
            List<object> header = Texts("Analysis_DG_Date", "Analysis_DG_Time", "Analysis_DG_DayDuration", "Analysis_DG_ABR_Systolic", "Analysis_DG_ABR_Diastolic", "Analysis_DG_Pulse", "PatientDetail_TT_MAD");
            if (isProf)
                header.Add(Text("Analysis_DG_HeartRhythmDisorder"));
            if (showRest)
                header.Add(Text("Analysis_Excel_RestingIndicator"));
            // The comment heading depends on the level, but the comment stays the last column
            // either way.
            header.AddRange(Texts("Analysis_DG_ABR_Manual", "Analysis_DG_ABR_IncludedinAnalysis", isProf ? "Analysis_DG_Comment" : "Analysis_DG_CommentBasic"));

            // A null list is passed as null rows, which WriteTableForNoExcel treats as empty and
            // answers with the no-data note.
            WriteTableForNoExcel(oExcel, row, "Analysis_Print_BloodPressureHeader", "Analysis_TB_to", fromDate, toDate, header, list == null ? null : list.Select(m =>
            {
                // A missing date leaves the first cell empty; the time is formatted with the
                // current culture's short time pattern, and TimePeriod None gives an empty
                // day-period cell instead of a looked-up text.
                List<object> values = new List<object> { m.MeasurementDate.HasValue ? (object)m.MeasurementDate.Value.Date : null, Convert.ToDateTime(m.MeasurementTime).ToShortTimeString(),
                    m.TimePeriod != TimePeriod.None ? Text("PatientDetail_CHK_" + m.TimePeriod.ToString()) : string.Empty, m.Systolic, m.Diastolic, m.Pulse, m.MAD };
                if (isProf)
                    values.Add(YesNo(Convert.ToBoolean(m.HeartRhythmDisturbance)));
                if (showRest)
                    values.Add(YesNo(Convert.ToBoolean(m.RestIndicator)));
                // Manual is Yes when the reading was either added or edited by hand.
                values.AddRange(new object[] { YesNo(m.IsAddedManually || m.IsUpdatedManually), YesNo(m.IncludeInGraph), m.CommentWithMedication });
                return values;
            }));
        }

        private void ExportScaleMeasurementDataForNoExcel(int patientId, int row, DateTime fromDate, DateTime toDate, string userLevel, XLSExportDemo.ExcelDocument oExcel)
        {
            List<ScaleMeasurement> list = new ScaleMeasurementService().GetScaleMeasurementsByPatientIdWithDateRange(patientId, fromDate, toDate, false);
            // Column order is date, time, weight, body fat, seven advanced body values, BMI, six
            // advanced metabolic and circumference values, then target weight, manual, included
            // and comment: 9 columns for a basic user, 22 for an advanced one.
            bool isProf = userLevel != null && userLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase);
            // Units follow settings.MetricFormat as a string, separate from MetricFormat1 used for
            // the profile height; pound and inch columns apply only when it matches Imperial.
            bool isImperial = HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial");
            List<object> header = Texts("Scale_DG_Date", "Scale_DG_Time", isImperial ? "Scale_DG_WeightPound" : "Scale_DG_WeightKG", "Scale_DG_BodyFat");
            if (isProf)
                header.AddRange(Texts("Scale_DG_BodyFatAbove", "Scale_DG_BodyFatDown", "Scale_DG_Water", "Scale_DG_MusclePercentage", "Scale_DG_MuscleShareAbove", "Scale_DG_MuscleShareBelow", isImperial ? "Scale_DG_BoneMassPound" : "Scale_DG_BoneMassKG"));
            header.Add(Text("Scale_DG_BMI"));
            if (isProf)
                header.AddRange(Texts("Scale_DG_BMR", "Scale_DG_AMR", "Scale_DG_ActivityLevel", isImperial ? "Scale_DG_WaistCircumferenceInch" : "Scale_DG_WaistCircumference", isImperial ? "Scale_DG_HipCircumferenceInch" : "Scale_DG_HipCircumference", "Scale_DG_WHR"));
            // The comment heading follows the level of GeneralDeclaration.currentPatientDetails,
            // not the userLevel parameter that decides the advanced columns.
            header.AddRange(Texts(isImperial ? "Scale_Excel_TergetWeightPound" : "Scale_Excel_TergetWeightKg", "Scale_DG_ABR_Manual", "Scale_Excel_ABR_IncludedinAnalysis",
                GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase) ? "Scale_DG_Comment" : "Scale_DG_CommentBasic"));

            WriteTableForNoExcel(oExcel, row, "Scale_Print_Header", "Scale_TB_to", fromDate, toDate, header, list == null ? null : list.Select(s =>
            {
                List<object> values = new List<object> { s.MeasurementDate.Date, s.Time, isImperial ? s.WeightPound : s.WeightKg, s.BodyFatPct };
                if (isProf)
                    values.AddRange(new object[] { s.BodyFatPctUpper, s.BodyFatPctLower, s.WaterPct, s.MusclePct, s.MusclePctUpper, s.MusclePctLower, isImperial ? s.BoneMassPound : s.BoneMassKg });
                values.Add(s.BMI);
                // A BMR, AMR or activity grade of 0 is written as null, leaving the cell empty
                // instead of showing 0.
                if (isProf)
                    values.AddRange(new object[] { s.BMRKCal == 0 ? null : (object)s.BMRKCal, s.AMRKCal == 0 ? null : (object)s.AMRKCal, s.ActivityGrade == 0 ? null : (object)s.ActivityGrade,
                        isImperial ? s.WaistCircumferenceInches : s.WaistCircumferenceCm, isImperial ? s.HipCircumferenceInches : s.HipCircumferenceCm, s.WHR });
                values.AddRange(new object[] { isImperial ? s.TargetWeightPound : s.TargetWeightKg, YesNo(s.IsAddedManually || s.IsUpdatedManually), YesNo(s.IncludeInGraph), s.CommentWithMedication });
                return values;
            }));
        }

        private void ExportGlucoseMeasurementDataForNoExcel(int patientId, int row, DateTime fromDate, DateTime toDate, string userLevel, XLSExportDemo.ExcelDocument oExcel)
        {
            List<GlucoseMeasurement> list = new GlucoseMeasurementService().GetGlucoseMeasurementsByPatientIdWithDateRange(patientId, fromDate, toDate, false, "");
            string unit = GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit;
            // The display unit is compared with mg_dL ignoring case; any other unit uses the
            // mmol/L bounds and values.
            bool isMgdl = unit.Equals(GlucoseUnit.mg_dL.ToString(), StringComparison.InvariantCultureIgnoreCase);
            decimal max = isMgdl ? GeneralDeclaration.glucoseMgDlMaxValue : GeneralDeclaration.glucoseMmolMaxValue;
            decimal min = isMgdl ? GeneralDeclaration.glucoseMgDlMinValue : GeneralDeclaration.glucoseMmolMinValue;
            List<object> header = Texts("Glucose_DG_Date", "Glucose_DG_Time", "Glucose_DG_TimePeriod", "Glucose_Excel_ABR_Sports", "Glucose_DG_SugarLevel", "GlucoseAddEdit_TB_hBA1c", "GlucoseAddEdit_TB_BreadUnits",
                "GlucoseAddEdit_TB_Insulin", "GlucoseAddEdit_TB_InsulinLong", "Glucose_DG_ABR_Manual", "Glucose_Excel_ABR_IncludedinAnalysis",
                GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase) ? "Glucose_DG_Comment" : "Glucose_DG_CommentBasic");
            // The sugar heading at index 4 gets the unit appended with underscores turned to
            // slashes, so mg_dL shows as mg/dL.
            header[4] = header[4] + " " + unit.Replace('_', '/');

            WriteTableForNoExcel(oExcel, row, "Glucose_Print_Header", "Glucose_TB_to", fromDate, toDate, header, list == null ? null : list.Select(g =>
            {
                // The range check uses SugarLevelForSettingsUnit, while an in-range cell shows
                // SugarLevelMgDL or SugarLevelMMOLL for the display unit; a value at or above max
                // shows the High text and at or below min the Low text, so both bounds themselves
                // count as out of range.
                decimal sugar = Convert.ToDecimal(g.SugarLevelForSettingsUnit);
                // The time-period text is looked up with the result of
                // GetDurationForGlucoseMeasurements as resource key, and the sports column is Yes
                // only when Marking equals the Post meal timing.
                return new List<object> { g.MeasurementDate.Date, Convert.ToDateTime(g.MeasurementTime).ToShortTimeString(),
                    Text(HelperMethods.GetDurationForGlucoseMeasurements(Convert.ToInt32(g.DeviceClassDurationSettingId), Convert.ToInt32(g.Marking)).ToString()),
                    YesNo(g.Marking == Convert.ToInt16(GlucoseMealTiming.Post)),
                    sugar >= max ? Text("Glucose_SugarLevel_High") : sugar <= min ? Text("Glucose_SugarLevel_Low") : (object)(isMgdl ? g.SugarLevelMgDL : g.SugarLevelMMOLL),
                    g.strhBA1c, g.strBreadUnits, g.strInsulin, g.strInsulinLong, YesNo(g.IsAddedManually || g.IsUpdatedManually), YesNo(g.IncludeInGraph),
                    GeneralMethods.GetCommentWithMedication(g.GlucoseMeasurementID, g.Comment) };
            }));
        }

        private void ExportActivityMeasurementDataForNoExcel(int patientId, int row, DateTime fromDate, DateTime toDate, string userLevel, XLSExportDemo.ExcelDocument oExcel)
        {
            List<ASMeasurements> list = new ASMeasurementService().GetAllMasterChildRecord(patientId, fromDate, toDate);
            bool isImperial = HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial");
            // Distance headings switch to miles for Imperial, while the values come from the
            // Display properties of each day as loaded.
            List<object> header = Texts("ASActivity_Excel_MeasurementDate", "ASActivity_Excel_TotalStepsWalked", "ASActivity_Excel_TotalStepsRun", "ASActivity_Excel_TotalNormalDuration", "ASActivity_Excel_TotalIntensiveDuration",
                isImperial ? "ASActivity_Excel_TotalDistanceWalkedMiles" : "ASActivity_Excel_TotalDistanceWalked", isImperial ? "ASActivity_Excel_TotalDistanceRunMiles" : "ASActivity_Excel_TotalDistanceRun",
                "ASActivity_Excel_FatBurnt", "ASActivity_Excel_CalorieConsumption");
            List<object> detailHeader = Texts("ASActivity_Excel_Detail_MeasurementDate", "ASActivity_Excel_Detail_MeasurementTime", "ASActivity_Excel_Detail_NormalDuration", "ASActivity_Excel_Detail_IntensiveDuration",
                "ASActivity_Excel_Detail_StepsWalked", "ASActivity_Excel_Detail_StepsRun", "ASActivity_Excel_ABR_Manual", "ASActivity_Excel_ABR_IncludedinAnalysis",
                GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase) ? "ASActivity_Excel_Comment" : "ASActivity_Excel_CommentBasic");

            // Each day with details is followed by the headings of its details (from column B on),
            // the details and one empty row, as in the Excel path.
            row = WriteTableForNoExcel(oExcel, row, "ASActivity_Excel_Print_Header", "ASActivity_Excel_TB_to", fromDate, toDate, header, null, list != null && list.Count > 0);
            // The table writer gets no rows but hasRows when any day exists, so it writes only the
            // headings and returns the row after them; with no days it writes the no-data note and
            // nothing follows.
            if (list != null)
            {
                // Days without details are skipped entirely, so a list whose days all lack details
                // leaves just the headings.
                foreach (ASMeasurements day in list.Where(a => a.ASMeasurementDetails.Count > 0))
                {
                    // Day totals start in the first column; the detail headings and details start
                    // one column to the right of them.
                    WriteRowForNoExcel(oExcel, row++, 0, new List<object> { Convert.ToDateTime(day.MeasurementDate).Date, day.TotalStepsWalked, day.TotalStepsRun, day.TotalNormalDuration, day.TotalIntensiveDuration,
                        day.TotalNormalDistanceDisplay, day.TotalIntensiveDistanceDisplay, day.FatBurntToDisplay, day.DailyKKcalToDisplay }, false);
                    WriteRowForNoExcel(oExcel, row++, 1, detailHeader, true);
                    foreach (ASMeasurementDetails detail in day.ASMeasurementDetails)
                        WriteRowForNoExcel(oExcel, row++, 1, new List<object> { Convert.ToDateTime(detail.MeasurementDate).Date, Convert.ToDateTime(detail.MeasurementTime).ToShortTimeString(), detail.NormalDuration, detail.IntensiveDuration,
                            detail.StepWalked, detail.StepRun, YesNo(detail.IsAddedManually || detail.IsUpdatedManually), YesNo(detail.IncludeInGraph), detail.CommentWithMedication }, false);
                    // Skips one row so an empty line separates each day's block from the next.
                    row++;
                }
            }
        }

        private void ExportSleepMeasurementDataForNoExcel(int patientId, int row, DateTime fromDate, DateTime toDate, string userLevel, XLSExportDemo.ExcelDocument oExcel)
        {
            List<SleepMaster> list = new SleepMeasurementsService().SelectMeasurementsByPatientIdAndFilters(patientId, fromDate, toDate, false, false, false, false);
            // Nine headings match the nine values written per night; a night without a date leaves
            // its first cell empty.
            WriteTableForNoExcel(oExcel, row, "SleepActivity_ExcelHeader", "Analysis_TB_to", fromDate, toDate,
                Texts("SleepActivity_Master_DG_MeasurementDate", "SleepActivity_Master_DG_TotalSleep", "SleepActivity_Master_DG_TotalDeepSleep", "SleepActivity_Master_DG_TotalLightSleep", "SleepActivity_Master_DG_Awake",
                    "SleepActivity_TargetAchieved", "Analysis_DG_ABR_Manual", "Analysis_DG_ABR_IncludedinAnalysis", "Analysis_DG_Comment"),
                list == null ? null : list.Select(s => new List<object> { s.Date.HasValue ? (object)s.Date.Value.Date : null, s.ConvertedTotalSleep, s.ConvertedTotalDeepSleep, s.ConvertedTotalLightSleep,
                    s.ConvertedTotalAwake, s.TargetAcheived, YesNo(s.IsAddedManually || s.IsUpdatedManually), YesNo(s.IncludeInGraph), s.CommentWithMedication }));
        }

        private void ExportPulseOximeterMeasurementDataForNoExcel(int patientId, int row, DateTime fromDate, DateTime toDate, string userLevel, XLSExportDemo.ExcelDocument oExcel)
        {
            List<PulseOximeter> list = new PulseOximeterService().SelectPOMeasurementsByPatientIdAndFilters(patientId, fromDate, toDate, false, false, false, false);
            // A reading without a converted start date leaves its date cell empty; the eleven
            // headings match the eleven values per reading.
            WriteTableForNoExcel(oExcel, row, "DashBoard_TB_HDR_PulseOximeter", "Analysis_TB_to", fromDate, toDate,
                Texts("PulseOximeter_Date", "PulseOximeter_Start_time", "PulseOximeter_End_time", "PulseOximeter_Duration", "PulseOximeter_Sp02_Min", "PulseOximeter_Sp02_Max", "PulseOximeter_Sp02_Average",
                    "PulseOximeter_Pulse_Or_min_Average", "Analysis_DG_ABR_Manual", "Analysis_DG_ABR_IncludedinAnalysis", "Analysis_DG_Comment"),
                list == null ? null : list.Select(p => new List<object> { p.ConvertedStartDate == null ? null : (object)Convert.ToDateTime(p.ConvertedStartDate).Date, p.ConvertedStartTime, p.ConvertedEndTime, p.ConvertedDuration,
                    p.SPO2MinVal, p.SPO2MaxVal, p.SPO2AvgVal, p.PulseAvgVal, YesNo(p.IsAddedManually || p.IsUpdatedManually), YesNo(p.IncludeInGraph), p.CommentWithMedication }));
        }

        private void ExportPulseMeasurementDataForNoExcel(int patientId, int row, DateTime fromDate, DateTime toDate, string userLevel, XLSExportDemo.ExcelDocument oExcel)
        {
            List<PulseMeasurements> list = new PulseService().SelectPUMeasurementsByPatientIdAndFilters(patientId, fromDate, toDate, false, false, false, false);
            // Shares the date, time and duration headings with the pulse oximeter table; the
            // eighth column holds the resting heart rate.
            WriteTableForNoExcel(oExcel, row, "DashBoard_TB_HDR_Pulse", "Analysis_TB_to", fromDate, toDate,
                Texts("PulseOximeter_Date", "PulseOximeter_Start_time", "PulseOximeter_End_time", "PulseOximeter_Duration", "DataAnalysis_TXT_Min", "DataAnalysis_TXT_Max", "DataAnalysis_TXT_Average",
                    "Pulse_RHR", "Analysis_DG_ABR_Manual", "Analysis_DG_ABR_IncludedinAnalysis", "Analysis_DG_Comment"),
                list == null ? null : list.Select(p => new List<object> { p.ConvertedMeasurementDate == null ? null : (object)Convert.ToDateTime(p.ConvertedMeasurementDate).Date, p.ConvertedStartTime, p.ConvertedEndTime,
                    p.ConvertedDuration, p.PulseMin, p.PulseMax, p.PulseAverage, p.RestingHeartRate, YesNo(p.IsAddedManually || p.IsUpdatedManually), YesNo(p.IncludeInGraph), p.CommentWithMedication }));
        }

        private void ExportTemperatureMeasurementDataForNoExcel(int patientId, int row, DateTime fromDate, DateTime toDate, string userLevel, XLSExportDemo.ExcelDocument oExcel)
        {
            List<TemperatureMeasurement> list = new TemperatureService().SelectTemperatureMeasurementsByPatientIdAndFiltersForChart(patientId, fromDate, toDate);
            // A null combined value is written as an empty string, so that cell gets empty text
            // instead of being skipped.
            WriteTableForNoExcel(oExcel, row, "Analysis_Print_TemperatureHeader", "Analysis_TB_to", fromDate, toDate,
                Texts("Scale_DG_Date", "Scale_DG_Time", "Temperature_Value", "Analysis_DG_Comment"),
                list == null ? null : list.Select(t => new List<object> { t.DateToDisplay, t.TimeToDisplay, t.AvgValueAndAvgValueSemi ?? string.Empty, t.CommentWithMedication }));
        }

        /// <summary>
        /// Writes the title and date range on the first row, then from two rows below row the
        /// headings and the rows, or the no-data note when there are none.
        /// </summary>
        /// <returns>The row after the last one written</returns>
        private int WriteTableForNoExcel(XLSExportDemo.ExcelDocument oExcel, int row, string titleKey, string toKey, DateTime fromDate, DateTime toDate, List<object> header, IEnumerable<List<object>> rows, bool hasRows = false)
        {
            // The title row always goes to row 0, whatever row is passed: title in column 0,
            // columns 1 to 3 left empty by the nulls, the from date in column 4, the to text in 5
            // and the to date in 6.
            WriteRowForNoExcel(oExcel, 0, 0, new List<object> { Text(titleKey), null, null, null, fromDate.Date, Text(toKey), toDate.Date }, true);
            // rows is enumerated once here, so the callers' Select lambdas run at this point; null
            // counts as no rows.
            List<List<object>> values = rows == null ? new List<List<object>>() : rows.ToList();
            row = row + 1;
            // hasRows lets a caller that writes its own rows, as the activity writer does, get the
            // headings even with an empty row list.
            if (values.Count == 0 && !hasRows)
            {
                // The note takes the headings' row and the row after it is returned: row 13 puts
                // the note on 14 and returns 15.
                WriteRowForNoExcel(oExcel, row, 0, Texts("NoMesurmentData"), true);
                return row + 1;
            }
            // Headings go to row + 1 and readings follow: row 13 with three readings puts headings
            // on 14, readings on 15 to 17, and returns 18.
            WriteRowForNoExcel(oExcel, row++, 0, header, true);
            foreach (List<object> value in values)
                WriteRowForNoExcel(oExcel, row++, 0, value, false);
            return row;
        }

        /// <summary>
        /// Writes the values into one row from column on; dates keep their type so that the
        /// sheet shows them as dates, and a null leaves its cell empty.
        /// </summary>
        private void WriteRowForNoExcel(XLSExportDemo.ExcelDocument oExcel, int row, int column, List<object> values, bool bold)
        {
            foreach (object value in values)
            {
                // A null skips the write but still advances the column, so later values keep their
                // positions.
                if (value != null)
                {
                    // DateTime, int, decimal and double keep their type; any other value, such as
                    // a short, float or bool, is written as its ToString text.
                    oExcel.Cell(row, column).Value = value is DateTime || value is int || value is decimal || value is double ? value : value.ToString();
                    // Bold is set per written cell, so empty heading cells get no font.
                    if (bold)
                        oExcel.Cell(row, column).Font = new System.Drawing.Font("Calibri", 11f, System.Drawing.FontStyle.Bold);
                }
                column++;
            }
        }

        private static string Text(string key)
        {
            // Every key must exist in the application resources; a missing key gives null and
            // ToString throws.
            return Application.Current.Resources[key].ToString();
        }

        private static List<object> Texts(params string[] keys)
        {
            // Returns a List<object> so callers can add further texts and values to the same
            // heading list.
            return keys.Select(key => (object)Text(key)).ToList();
        }

        private static string YesNo(bool value)
        {
            // Gives the localized yes or no text, so these cells hold strings rather than
            // booleans.
            return Text(value ? "MessageYes" : "MessageNo");
        }

        #endregion EXPORT WITHOUT EXCEL
    }
}
