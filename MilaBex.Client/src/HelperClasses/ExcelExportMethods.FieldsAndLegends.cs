/*
 * Helps the Excel export. It sorts a glucose reading into one of three report colors using the
 * configured target thresholds for the user's unit. It builds the export file name from the
 * member's names and a page title, with an extension picked from the Excel version. It writes
 * colored legend blocks for blood pressure and glucose into the sheet through objExcelReport. The
 * two legend writers are instance methods that take the last used row and write below it, so
 * objExcelReport must be assigned first.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using MilaBex.Core;
using MilaBex.Service;
using static MilaBex.Core.Enums;

namespace MilaBex.Client.HelperClasses
{
    public partial class ExcelExportMethods
    {
        #region Private Members
        /// <summary>
        /// Read once by this field initializer when the instance is created, so a later change to
        /// GeneralDeclaration.UserMachineCultureInfo is not picked up; the legend writers pass its
        /// name string to every InsertValue call.
        /// </summary>
        CultureInfo currentCulture = GeneralDeclaration.UserMachineCultureInfo;
        /// <summary>
        /// Dereferenced without a null check by InsertBPLegend and InsertGlucoseLegend, so it has
        /// to hold the open report before either of them is called.
        /// </summary>
        clsExcelReport objExcelReport;
        /// <summary>
        /// Major version of the installed Excel, set by SaveDataToExcel.
        /// </summary>
        int excelVersion;
        MeasurementsService measurementsService;
        ScaleMeasurementService scaleMeasurementService;
        GlucoseMeasurementService glucoseMeasurementService;
        ASMeasurementService asMeasurementService;
        SleepMeasurementsService sleepMeasurementService;
        PulseOximeterService POMeasurementService;
        PulseService PUMeasurementService;
        TemperatureService temperatureMeasurementService;
        #endregion

        #region Public Methods...
        /// <summary>
        /// Used to return a  color for Glucose report based on user settings unit.
        /// </summary>
        /// <param name="SugarLevelForSettingsUnit">Sugar value in user settings unit</param>
        /// <param name="unit">user settings unit</param>
        /// <returns></returns>
        public static XLSExportDemo.ExcelColor GetGlucoseForNoExcel(decimal SugarLevelForSettingsUnit, string unit)
        {
            // The unit must match a GlucoseUnit name ignoring case; any other unit skips both
            // blocks and ends at the final Glucose1 return, and a null unit throws here.
            if (unit.Equals(GlucoseUnit.mg_dL.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                // Above-target is a strict comparison, while the within-target range on the next
                // check includes both of its ends.
                if (SugarLevelForSettingsUnit > Convert.ToDecimal(GeneralDeclaration.mgdlAboveTarget))
                    return XLSExportDemo.ExcelColor.Glucose1;
                if (SugarLevelForSettingsUnit >= Convert.ToDecimal(GeneralDeclaration.mgdlWithinTargetStart) && SugarLevelForSettingsUnit <= Convert.ToDecimal(GeneralDeclaration.mgdlWithinTargetEnd))
                    return XLSExportDemo.ExcelColor.Glucose2;
                if (SugarLevelForSettingsUnit < Convert.ToDecimal(GeneralDeclaration.mgdlBelowTarget))
                    return XLSExportDemo.ExcelColor.Glucose3;
            }
            else if (unit.Equals(GlucoseUnit.mmol_L.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                // The mmol/L thresholds are converted with the user machine culture as format
                // provider, while the mg/dL ones above use the conversion without a provider.
                if (SugarLevelForSettingsUnit > Convert.ToDecimal(GeneralDeclaration.mmolAboveTarget, GeneralDeclaration.UserMachineCultureInfo))
                    return XLSExportDemo.ExcelColor.Glucose1;
                if (SugarLevelForSettingsUnit >= Convert.ToDecimal(GeneralDeclaration.mmolWithinTargetStart, GeneralDeclaration.UserMachineCultureInfo) && SugarLevelForSettingsUnit <= Convert.ToDecimal(GeneralDeclaration.mmolWithinTargetEnd, GeneralDeclaration.UserMachineCultureInfo))
                    return XLSExportDemo.ExcelColor.Glucose2;
                if (SugarLevelForSettingsUnit < Convert.ToDecimal(GeneralDeclaration.mmolBelowTarget, GeneralDeclaration.UserMachineCultureInfo))
                    return XLSExportDemo.ExcelColor.Glucose3;
            }
            // Reached for unknown units and for readings that sit in a gap between the ranges;
            // with hypothetical thresholds of 140 for within-end and 180 for above-target, a
            // reading of 150 matches no check and gets Glucose1.
            return XLSExportDemo.ExcelColor.Glucose1;
        }

        /// <summary>
        /// Used to return a file name used to Export the File
        /// </summary>
        /// <param name="FirstName">Currently User Selected Members's First Name</param>
        /// <param name="LastName">Currently User Selected Members's Last Name</param>
        /// <param name="PageName">Page Name</param>
        /// <returns>A File Name</returns>
        public static string GetFileName(string FirstName, string LastName, string PageName, int excelVersion = 0)
        {
            // Only these four page keys are swapped for their localized text from the application
            // resources; any other PageName goes into the name unchanged, and a missing resource
            // key yields null so the ToString call throws.
            if (PageName == ExcelExportPageName.Dashboard.ToString())
                PageName = Application.Current.Resources[ExcelExportPageName.Dashboard.ToString()].ToString();
            else if (PageName == ExcelExportPageName.DistributedAnalysis.ToString())
                PageName = Application.Current.Resources[ExcelExportPageName.DistributedAnalysis.ToString()].ToString();
            else if (PageName == ExcelExportPageName.DistributionAnalysis.ToString())
                PageName = Application.Current.Resources[ExcelExportPageName.DistributionAnalysis.ToString()].ToString();
            else if (PageName == ExcelExportPageName.TargetsAnalysis.ToString())
                PageName = Application.Current.Resources[ExcelExportPageName.TargetsAnalysis.ToString()].ToString();
            // For example FirstName "First", LastName "Last" and a page title T give "First
            // Last(T)" before the extension is appended.
            string name = FirstName + " " + LastName + "(" + PageName + ")";
            // With the default excelVersion of 0, or any version not above
            // GeneralDeclaration.ExcelVersion, the name ends in .xls; only a newer version gets
            // .xlsx.
            if (excelVersion > GeneralDeclaration.ExcelVersion)
                name += ".xlsx";
            else
                name += ".xls";

            return name;
        }
        #endregion

        #region Private Methods...
        /// <summary>
        /// This method will used to Insert the Legend of the Bp Values.
        /// </summary>
        /// <param name="rowNumber"></param>
        private void InsertBPLegend(int rowNumber)
        {
            // Leaves one blank row below the given row. Tracing rowNumber 10: the MAD label and
            // its tooltip go on row 11, row 12 stays blank, the WHO heading is on row 13, and the
            // six grade rows fill rows 14 to 19.
            rowNumber++;
            objExcelReport.SetRange("A" + rowNumber, "A" + rowNumber);
            // Heading cells get SetFont right after SetRange selects column A of their row; the
            // grade rows written after ReleaseRangeObject get no such call.
            objExcelReport.SetFont(clsExcelReport.FontName.Calibri.ToString(), 11, true, clsExcelReport.ExcelColor.Black);
            objExcelReport.InsertValue(rowNumber, 1, Application.Current.Resources["DataGrid_HD_MAD"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
            // The post-increment writes column 2 on the same row as the label and then moves on;
            // the increment on the next line adds the blank row.
            objExcelReport.InsertValue(rowNumber++, 2, Application.Current.Resources["BP_MAD_ToolTip"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
            rowNumber++;
            objExcelReport.SetRange("A" + rowNumber, "A" + rowNumber);
            objExcelReport.SetFont(clsExcelReport.FontName.Calibri.ToString(), 11, true, clsExcelReport.ExcelColor.Black);
            objExcelReport.InsertValue(rowNumber++, 1, Application.Current.Resources["Header_TT_WHO"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
            objExcelReport.ReleaseRangeObject();
            objExcelReport.InsertValue(rowNumber, 1, Application.Current.Resources["DistributedAnalysis_LegendName_Grade3"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
            // Label text goes in column 1 and the swatch color in column 2 of the same row; the
            // post-increment then advances to the next grade.
            objExcelReport.SetColorofCell(rowNumber++, 2, "#f03b43");

            objExcelReport.InsertValue(rowNumber, 1, Application.Current.Resources["DistributedAnalysis_LegendName_Grade2"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
            objExcelReport.SetColorofCell(rowNumber++, 2, "#f9a450");

            objExcelReport.InsertValue(rowNumber, 1, Application.Current.Resources["DistributedAnalysis_LegendName_Grade1"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
            objExcelReport.SetColorofCell(rowNumber++, 2, "#ffd457");

            objExcelReport.InsertValue(rowNumber, 1, Application.Current.Resources["DistributedAnalysis_LegendName_HighNormal"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
            // High normal, normal and optimal all use the same green, so these three rows share
            // one swatch color in the sheet.
            objExcelReport.SetColorofCell(rowNumber++, 2, "#65c294");

            objExcelReport.InsertValue(rowNumber, 1, Application.Current.Resources["DistributedAnalysis_LegendName_Normal"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
            objExcelReport.SetColorofCell(rowNumber++, 2, "#65c294");

            objExcelReport.InsertValue(rowNumber, 1, Application.Current.Resources["DistributedAnalysis_LegendName_Optimal"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
            objExcelReport.SetColorofCell(rowNumber++, 2, "#65c294");
        }

        /// <summary>
        /// This method will used to Insert the Legend of the Glucose Values.
        /// </summary>
        /// <param name="rowNumber"></param>
        private void InsertGlucoseLegend(int rowNumber)
        {
            // Starts two rows below the given row and has no MAD block; from rowNumber 10 the WHO
            // heading is row 12, and the too-low, within and too-high rows are 13, 14 and 15.
            rowNumber = rowNumber + 2;
            objExcelReport.SetRange("A" + rowNumber, "A" + rowNumber);
            objExcelReport.SetFont(clsExcelReport.FontName.Calibri.ToString(), 11, true, clsExcelReport.ExcelColor.Black);
            objExcelReport.InsertValue(rowNumber++, 1, Application.Current.Resources["Header_TT_WHO"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
            objExcelReport.ReleaseRangeObject();
            objExcelReport.InsertValue(rowNumber, 1, Application.Current.Resources["GlucoseDistributedAnalysis_TB_TooLow"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
            objExcelReport.SetColorofCell(rowNumber++, 2, "#ffa500");

            objExcelReport.InsertValue(rowNumber, 1, Application.Current.Resources["GlucoseDistributedAnalysis_TB_Within"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
            objExcelReport.SetColorofCell(rowNumber++, 2, "#55ca8a");

            objExcelReport.InsertValue(rowNumber, 1, Application.Current.Resources["GlucoseDistributedAnalysis_TB_TooHigh"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
            objExcelReport.SetColorofCell(rowNumber++, 2, "#ff5555");
        }
        #endregion
    }
}
