/*
 * Writes a patient's scale measurements for a date range into the worksheet held by
 * objExcelReport. It fetches the records through ScaleMeasurementService, then writes a bold
 * header row and one row per record below the patient details, followed by a WHR note, and finally
 * the title and date range in row 1. Two switches shape the columns in every header and every
 * cell: the userLevel argument and the Imperial or metric setting. Advanced adds thirteen columns,
 * giving 22 against 9 otherwise. The unit setting picks pound and inch fields or kilogram and
 * centimetre fields. Errors are logged and the Excel application is closed; the exception is not
 * rethrown.
 */
using MilaBex.Core;
using MilaBex.Core.Entity;
using MilaBex.Service;
using System;
using System.Collections.Generic;
using System.Windows;

namespace MilaBex.Client.HelperClasses
{
    public partial class ExcelExportMethods
    {
        /// <summary>
        ///  Method Used To Export huge scaleMeasurementRecords
        /// </summary>
        public void ExportScaleMeasurementData(int patientId, int patienDetailRow, DateTime fromDate, DateTime toDate, string strVersion,string userLevel)
        {
            // Any exception from the fetch, the resource lookups or the Excel calls below ends in
            // the single catch at the bottom.
            try
            {
                List<ScaleMeasurement> scaleMeasurementRecords = new List<ScaleMeasurement>();
                int rowIndex;
                // A new service is assigned to the class-level field on each call, so the field
                // holds the instance from the most recent export.
                scaleMeasurementService = new ScaleMeasurementService();
                // The trailing false is passed through to the service unchanged. A null or empty
                // result takes the no-data branch further down rather than failing.
                scaleMeasurementRecords = scaleMeasurementService.GetScaleMeasurementsByPatientIdWithDateRange(patientId, fromDate, toDate,false);
                //This is to get the comment with medication. For basicUser command names will be having diffenent name                
                string commnetWithMedication = string.Empty;
                // The comment column's header text follows the level stored in
                // GeneralDeclaration.currentPatientDetails. Every other Advanced column is decided
                // by the userLevel argument, so the two can disagree if the caller passes a
                // different level.
                if (GeneralDeclaration.currentPatientDetails.UserLevel.Equals(Core.Enums.UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    commnetWithMedication = Application.Current.Resources["Scale_DG_Comment"].ToString();
                }
                else
                {
                    commnetWithMedication = Application.Current.Resources["Scale_DG_CommentBasic"].ToString();
                }
                //To display Measurement data.
                if (scaleMeasurementRecords != null && scaleMeasurementRecords.Count > 0)
                {
                    // Worked example: with patienDetailRow 14 passed in, the header goes on row
                    // 16, row 15 stays empty, and the first record goes on row 17.
                    patienDetailRow = patienDetailRow + 2; //This is to leave one row empty between patient reference and measurement data.

                    #region Header
                    //To highlight column header.
                    objExcelReport.SetRange("A" + Convert.ToInt32(patienDetailRow), "V" + Convert.ToInt32(patienDetailRow));

                    // colIndex starts at 1, and each InsertValue uses it and then increments it,
                    // so a header's column is its position in the sequence below. For Advanced it
                    // ends at 22 (column V), matching the highlighted range. Basic users fill only
                    // 9 columns, A to I.
                    int colIndex = 1;
                    //Assign Column Header
                    objExcelReport.SetFont(clsExcelReport.FontName.Calibri.ToString(), 10, true, clsExcelReport.ExcelColor.BLACK);
                    // Date and Time are the first two columns at every user level; the body loop
                    // writes the record's date and time into columns 1 and 2 to match.
                    objExcelReport.InsertValue(patienDetailRow, colIndex++, Application.Current.Resources["Scale_DG_Date"].ToString(), typeof(string), currentCulture.ToString(),"two","Left");
                    objExcelReport.InsertValue(patienDetailRow, colIndex++, Application.Current.Resources["Scale_DG_Time"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                    // Units are chosen by comparing settings.MetricFormat with "Imperial". Any
                    // other value, including an unexpected one, falls to the kilogram header,
                    // which is the same test the body uses when picking the weight field.
                    if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))
                        objExcelReport.InsertValue(patienDetailRow, colIndex++, Application.Current.Resources["Scale_DG_WeightPound"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                    else
                        objExcelReport.InsertValue(patienDetailRow, colIndex++, Application.Current.Resources["Scale_DG_WeightKG"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                    // Body fat appears for every level, as column 4.
                    objExcelReport.InsertValue(patienDetailRow, colIndex++, Application.Current.Resources["Scale_DG_BodyFat"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                    // First Advanced block: seven columns, from the body fat upper bound through
                    // bone mass. Its order must stay in step with the matching block inside the
                    // loop, which tests the same userLevel, or values land under the wrong
                    // headers.
                    if (userLevel.Equals(Core.Enums.UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        objExcelReport.InsertValue(patienDetailRow, colIndex++, Application.Current.Resources["Scale_DG_BodyFatAbove"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                        objExcelReport.InsertValue(patienDetailRow, colIndex++, Application.Current.Resources["Scale_DG_BodyFatDown"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");

                        objExcelReport.InsertValue(patienDetailRow, colIndex++, Application.Current.Resources["Scale_DG_Water"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");

                        objExcelReport.InsertValue(patienDetailRow, colIndex++, Application.Current.Resources["Scale_DG_MusclePercentage"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                        objExcelReport.InsertValue(patienDetailRow, colIndex++, Application.Current.Resources["Scale_DG_MuscleShareAbove"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                        objExcelReport.InsertValue(patienDetailRow, colIndex++, Application.Current.Resources["Scale_DG_MuscleShareBelow"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                                                
                        // Bone mass follows the same unit switch as weight.
                        if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))
                            objExcelReport.InsertValue(patienDetailRow, colIndex++, Application.Current.Resources["Scale_DG_BoneMassPound"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                        else
                            objExcelReport.InsertValue(patienDetailRow, colIndex++, Application.Current.Resources["Scale_DG_BoneMassKG"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                    }
                    // BMI comes after the first Advanced block, so it is column 5 for basic users
                    // and column 12 for Advanced.
                    objExcelReport.InsertValue(patienDetailRow, colIndex++, Application.Current.Resources["Scale_DG_BMI"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                    // Second Advanced block: six columns covering BMR, AMR, activity level, waist,
                    // hip and WHR, which occupy columns 13 to 18.
                    if (userLevel.Equals(Core.Enums.UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        objExcelReport.InsertValue(patienDetailRow, colIndex++, Application.Current.Resources["Scale_DG_BMR"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                        objExcelReport.InsertValue(patienDetailRow, colIndex++, Application.Current.Resources["Scale_DG_AMR"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                        objExcelReport.InsertValue(patienDetailRow, colIndex++, Application.Current.Resources["Scale_DG_ActivityLevel"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");

                        // Waist and hip headers switch between inch and centimetre labels
                        // together, so both columns always use the same unit.
                        if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))
                        {
                            objExcelReport.InsertValue(patienDetailRow, colIndex++, Application.Current.Resources["Scale_DG_WaistCircumferenceInch"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                            objExcelReport.InsertValue(patienDetailRow, colIndex++, Application.Current.Resources["Scale_DG_HipCircumferenceInch"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                        }
                        else
                        {
                            objExcelReport.InsertValue(patienDetailRow, colIndex++, Application.Current.Resources["Scale_DG_WaistCircumference"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                            objExcelReport.InsertValue(patienDetailRow, colIndex++, Application.Current.Resources["Scale_DG_HipCircumference"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                        }
                       
                        // WHR is the last Advanced-only column. The note written under the data
                        // explains it.
                        objExcelReport.InsertValue(patienDetailRow, colIndex++, Application.Current.Resources["Scale_DG_WHR"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                    }
                    // Target weight is column 6 for basic users and column 19 for Advanced.
                    if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))
                        objExcelReport.InsertValue(patienDetailRow, colIndex++, Application.Current.Resources["Scale_Excel_TergetWeightPound"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                    else
                        objExcelReport.InsertValue(patienDetailRow, colIndex++, Application.Current.Resources["Scale_Excel_TergetWeightKg"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                    // The manual-entry column is filled with Yes or No for each record.
                    objExcelReport.InsertValue(patienDetailRow, colIndex++, Application.Current.Resources["Scale_DG_ABR_Manual"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                    // The included-in-analysis column reflects each record's IncludeInGraph flag.
                    objExcelReport.InsertValue(patienDetailRow, colIndex++, Application.Current.Resources["Scale_Excel_ABR_IncludedinAnalysis"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                    // The comment header uses the level-dependent text chosen before the header
                    // was written, and it is always the last column.
                    objExcelReport.InsertValue(patienDetailRow, colIndex++, commnetWithMedication, typeof(string), currentCulture.ToString(), "two", "Left");

                    // The header range is released before the body is written. A single cell is
                    // then selected.
                    objExcelReport.ReleaseRangeObject();
                    objExcelReport.SetRange("B16");
                    #endregion                    
                    #region Body

                    //To insert data to respective rows and column
                    patienDetailRow = patienDetailRow + 1; // inoreder to sync with body in table view

                    // Record i goes to row patienDetailRow + i, so rows follow the order the
                    // service returned, with no gaps between them.
                    for (rowIndex = 0; rowIndex < scaleMeasurementRecords.Count; rowIndex++)
                    {
                        // colIndex is reset for each record so every row starts again at column A
                        // and lines up with the headers.
                        colIndex = 1;

                            // Only the date part of MeasurementDate is written; the time of day
                            // comes from the separate Time field in column 2.
                            objExcelReport.InsertDateTimeValue(patienDetailRow + rowIndex, colIndex++, Convert.ToDateTime(scaleMeasurementRecords[rowIndex].MeasurementDate).Date, typeof(DateTime), currentCulture.ToString());
                            // Time is formatted with settings.Language, whereas the other cells
                            // use currentCulture.
                            objExcelReport.InsertValue(patienDetailRow + rowIndex, colIndex++, scaleMeasurementRecords[rowIndex].Time, typeof(TimeSpan), GeneralDeclaration.settings.Language, "two", "Left");
                            // A missing weight is written as 0 rather than left blank, with zero
                            // decimal places. The same null-to-0 rule applies to every nullable
                            // decimal written below.
                            if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))
                                objExcelReport.InsertDecimalValue(patienDetailRow + rowIndex, colIndex++, scaleMeasurementRecords[rowIndex].WeightPound.HasValue ? scaleMeasurementRecords[rowIndex].WeightPound.Value : 0, typeof(Decimal), currentCulture.ToString(), Core.Enums.DecimalPlaceForExcelExport.zero.ToString());
                            else
                                objExcelReport.InsertDecimalValue(patienDetailRow + rowIndex, colIndex++, scaleMeasurementRecords[rowIndex].WeightKg.HasValue ? scaleMeasurementRecords[rowIndex].WeightKg.Value : 0, typeof(Decimal), currentCulture.ToString(), Core.Enums.DecimalPlaceForExcelExport.zero.ToString());

                            // Body fat percentage uses zero decimal places, like weight.
                            objExcelReport.InsertDecimalValue(patienDetailRow + rowIndex, colIndex++, scaleMeasurementRecords[rowIndex].BodyFatPct.HasValue ? scaleMeasurementRecords[rowIndex].BodyFatPct.Value : 0, typeof(Decimal), currentCulture.ToString(), Core.Enums.DecimalPlaceForExcelExport.zero.ToString());
                            // Advanced values are written in exactly the header order: upper and
                            // lower body fat, water, muscle with its upper and lower bounds, then
                            // bone mass.
                            if (userLevel.Equals(Core.Enums.UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
                            {
                                // The upper and lower bounds are separate nullable fields. Each
                                // one becomes 0 on its own when missing.
                                objExcelReport.InsertDecimalValue(patienDetailRow + rowIndex, colIndex++, scaleMeasurementRecords[rowIndex].BodyFatPctUpper.HasValue ? scaleMeasurementRecords[rowIndex].BodyFatPctUpper.Value : 0, typeof(Decimal), currentCulture.ToString(), Core.Enums.DecimalPlaceForExcelExport.zero.ToString());
                                objExcelReport.InsertDecimalValue(patienDetailRow + rowIndex, colIndex++, scaleMeasurementRecords[rowIndex].BodyFatPctLower.HasValue ? scaleMeasurementRecords[rowIndex].BodyFatPctLower.Value : 0, typeof(Decimal), currentCulture.ToString(), Core.Enums.DecimalPlaceForExcelExport.zero.ToString());

                                objExcelReport.InsertDecimalValue(patienDetailRow + rowIndex, colIndex++, scaleMeasurementRecords[rowIndex].WaterPct.HasValue ? scaleMeasurementRecords[rowIndex].WaterPct.Value : 0, typeof(Decimal), currentCulture.ToString(), Core.Enums.DecimalPlaceForExcelExport.zero.ToString());
                                objExcelReport.InsertDecimalValue(patienDetailRow + rowIndex, colIndex++, scaleMeasurementRecords[rowIndex].MusclePct.HasValue ? scaleMeasurementRecords[rowIndex].MusclePct.Value : 0, typeof(Decimal), currentCulture.ToString(), Core.Enums.DecimalPlaceForExcelExport.zero.ToString());
                                objExcelReport.InsertDecimalValue(patienDetailRow + rowIndex, colIndex++, scaleMeasurementRecords[rowIndex].MusclePctUpper.HasValue ? scaleMeasurementRecords[rowIndex].MusclePctUpper.Value : 0, typeof(Decimal), currentCulture.ToString(), Core.Enums.DecimalPlaceForExcelExport.zero.ToString());
                                objExcelReport.InsertDecimalValue(patienDetailRow + rowIndex, colIndex++, scaleMeasurementRecords[rowIndex].MusclePctLower.HasValue ? scaleMeasurementRecords[rowIndex].MusclePctLower.Value : 0, typeof(Decimal), currentCulture.ToString(), Core.Enums.DecimalPlaceForExcelExport.zero.ToString());
                               
                                // The bone mass field is picked by the same MetricFormat test as
                                // its header.
                                if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))
                                {
                                    objExcelReport.InsertDecimalValue(patienDetailRow + rowIndex, colIndex++, scaleMeasurementRecords[rowIndex].BoneMassPound.HasValue ? scaleMeasurementRecords[rowIndex].BoneMassPound.Value : 0, typeof(Decimal), currentCulture.ToString(), Core.Enums.DecimalPlaceForExcelExport.zero.ToString());
                                }
                                else
                                {
                                    objExcelReport.InsertDecimalValue(patienDetailRow + rowIndex, colIndex++, scaleMeasurementRecords[rowIndex].BoneMassKg.HasValue ? scaleMeasurementRecords[rowIndex].BoneMassKg.Value : 0, typeof(Decimal), currentCulture.ToString(), Core.Enums.DecimalPlaceForExcelExport.zero.ToString());
                                }
                            }
                            // BMI is written for every level at zero decimal places.
                            objExcelReport.InsertDecimalValue(patienDetailRow + rowIndex, colIndex++, scaleMeasurementRecords[rowIndex].BMI.HasValue ? scaleMeasurementRecords[rowIndex].BMI.Value : 0, typeof(Decimal), currentCulture.ToString(), Core.Enums.DecimalPlaceForExcelExport.zero.ToString());
                            // This block must mirror the second Advanced header block, with six
                            // values in the same order.
                            if (userLevel.Equals(Core.Enums.UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
                            {
                                // The integer energy values use the opposite rule to the decimals:
                                // 0 becomes an empty cell instead of a written 0. For example, a
                                // BMR of 0 shows blank, while 1650 is written as its ToString()
                                // text.
                                objExcelReport.InsertValue(patienDetailRow + rowIndex, colIndex++, (scaleMeasurementRecords[rowIndex].BMRKCal) == 0 ? "" : (scaleMeasurementRecords[rowIndex].BMRKCal).ToString(), typeof(int), currentCulture.ToString(), "two", "Left");
                                objExcelReport.InsertValue(patienDetailRow + rowIndex, colIndex++, (scaleMeasurementRecords[rowIndex].AMRKCal) == 0 ? "" : (scaleMeasurementRecords[rowIndex].AMRKCal).ToString(), typeof(int), currentCulture.ToString(), "two", "Left");
                                // Activity grade follows the same rule, so a grade of 0 leaves the
                                // cell empty.
                                objExcelReport.InsertValue(patienDetailRow + rowIndex, colIndex++, (scaleMeasurementRecords[rowIndex].ActivityGrade) == 0 ? "" : (scaleMeasurementRecords[rowIndex].ActivityGrade).ToString(), typeof(int), currentCulture.ToString(), "two", "Left");

                                // Waist and hip use two decimal places, unlike the whole-number
                                // body values.
                                if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))
                                {
                                    objExcelReport.InsertDecimalValue(patienDetailRow + rowIndex, colIndex++, scaleMeasurementRecords[rowIndex].WaistCircumferenceCm.HasValue ? scaleMeasurementRecords[rowIndex].WaistCircumferenceInches.Value : 0, typeof(Decimal), currentCulture.ToString(), Core.Enums.DecimalPlaceForExcelExport.two.ToString());
                                    objExcelReport.InsertDecimalValue(patienDetailRow + rowIndex, colIndex++, scaleMeasurementRecords[rowIndex].HipCircumferenceCm.HasValue ? scaleMeasurementRecords[rowIndex].HipCircumferenceInches.Value : 0, typeof(Decimal), currentCulture.ToString(), Core.Enums.DecimalPlaceForExcelExport.two.ToString());
                                }
                                else
                                {
                                    objExcelReport.InsertDecimalValue(patienDetailRow + rowIndex, colIndex++, scaleMeasurementRecords[rowIndex].WaistCircumferenceCm.HasValue ? scaleMeasurementRecords[rowIndex].WaistCircumferenceCm.Value : 0, typeof(Decimal), currentCulture.ToString(), Core.Enums.DecimalPlaceForExcelExport.two.ToString());
                                    objExcelReport.InsertDecimalValue(patienDetailRow + rowIndex, colIndex++, scaleMeasurementRecords[rowIndex].HipCircumferenceCm.HasValue ? scaleMeasurementRecords[rowIndex].HipCircumferenceCm.Value : 0, typeof(Decimal), currentCulture.ToString(), Core.Enums.DecimalPlaceForExcelExport.two.ToString());
                                }

                                // WHR is written with a single decimal place.
                                objExcelReport.InsertDecimalValue(patienDetailRow + rowIndex, colIndex++, scaleMeasurementRecords[rowIndex].WHR.HasValue ? scaleMeasurementRecords[rowIndex].WHR.Value : 0, typeof(Decimal), currentCulture.ToString(), Core.Enums.DecimalPlaceForExcelExport.single.ToString());
                            }
                            // Target weight has no null check here. It goes through
                            // Convert.ToDecimal with UserMachineCultureInfo, and that culture
                            // governs the parse whenever the stored value is text.
                            if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))
                            {
                                objExcelReport.InsertDecimalValue(patienDetailRow + rowIndex, colIndex++, Convert.ToDecimal(scaleMeasurementRecords[rowIndex].TargetWeightPound, GeneralDeclaration.UserMachineCultureInfo), typeof(Decimal), currentCulture.ToString(), Core.Enums.DecimalPlaceForExcelExport.zero.ToString());
                            }
                            else
                            {
                                objExcelReport.InsertDecimalValue(patienDetailRow + rowIndex, colIndex++, Convert.ToDecimal(scaleMeasurementRecords[rowIndex].TargetWeightKg, GeneralDeclaration.UserMachineCultureInfo), typeof(Decimal), currentCulture.ToString(), Core.Enums.DecimalPlaceForExcelExport.zero.ToString());
                            }

                            // Yes when the record was either added or updated by hand; No only
                            // when neither flag is set.
                            if (scaleMeasurementRecords[rowIndex].IsAddedManually || scaleMeasurementRecords[rowIndex].IsUpdatedManually)
                                objExcelReport.InsertValue(patienDetailRow + rowIndex, colIndex++, Application.Current.Resources["MessageYes"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                            else
                                objExcelReport.InsertValue(patienDetailRow + rowIndex, colIndex++, Application.Current.Resources["MessageNo"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");

                            // IncludeInGraph fills the included-in-analysis column.
                            if (scaleMeasurementRecords[rowIndex].IncludeInGraph)
                                objExcelReport.InsertValue(patienDetailRow + rowIndex, colIndex++, Application.Current.Resources["MessageYes"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                            else
                                objExcelReport.InsertValue(patienDetailRow + rowIndex, colIndex++, Application.Current.Resources["MessageNo"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                            // The record's comment is converted with Convert.ToString and fills
                            // the final column.
                            objExcelReport.InsertValue(patienDetailRow + rowIndex, colIndex++, Convert.ToString(scaleMeasurementRecords[rowIndex].CommentWithMedication), typeof(string), currentCulture.ToString(), "two", "Left");
                    }
                    //to display wher tool tip
                    int lastRowIndex = patienDetailRow + scaleMeasurementRecords.Count + 1;
                    // Worked example: with the body starting on row 17 and three records on rows
                    // 17 to 19, lastRowIndex is 17 + 3 + 1 = 21, which leaves row 20 empty before
                    // the note.
                    objExcelReport.SetRange("A" + lastRowIndex, "B" + lastRowIndex);
                    // The note uses Times New Roman 11 bold, unlike the Calibri 10 header row.
                    objExcelReport.SetFont(clsExcelReport.FontName.Times_New_Roman.ToString(), 11, true, clsExcelReport.ExcelColor.BLACK);
                    // The WHR label goes in column A.
                    objExcelReport.InsertValue(lastRowIndex, 1, Application.Current.Resources["ShowWHR_TT_WHR"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                    // The explanatory text goes in column B, beside the label.
                    objExcelReport.InsertValue(lastRowIndex, 2, Application.Current.Resources["ShowWHR_TT_ToolTip"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");

                    // The note range is released before the code moves on to row 1.
                    objExcelReport.ReleaseRangeObject();
                    #endregion
                }
                else
                {
                    //Nothing to dispaly.
                    objExcelReport.SetRange("A17", "J17");
                    // The no-data path writes to the fixed row 17 across A to J and ignores
                    // patienDetailRow. No header row is written in this case.
                    objExcelReport.MergeCells(true);
                    objExcelReport.SetFont(clsExcelReport.FontName.Calibri.ToString(), 10, true, clsExcelReport.ExcelColor.BLACK);
                    // The message is written into the first cell of the merged block.
                    objExcelReport.InsertValue(17, 1, Application.Current.Resources["NoMesurmentData"].ToString(), typeof(string), currentCulture.ToString(), "two", "Left");
                    // The no-data range is released before the title row is written.
                    objExcelReport.ReleaseRangeObject();

                }
                //To display Patient Refernce data

                objExcelReport.SetRange("A1", "D1");
                // Row 1 is filled on both paths, after the measurement section, and its first four
                // cells are merged under the title.
                objExcelReport.SetFont(clsExcelReport.FontName.Calibri.ToString(), 10, true, clsExcelReport.ExcelColor.BLACK);
                objExcelReport.MergeCells(true);
                // The print header title goes into A1.
                objExcelReport.InsertValue(1, 1, Application.Current.Resources["Scale_Print_Header"].ToString(), typeof(string), currentCulture.ToString(),"two","Left");
                objExcelReport.SetRange("E1", "G1");
                // fromDate is reduced to its date part and placed in E1.
                objExcelReport.InsertDateTimeValue(1, 5, Convert.ToDateTime(fromDate).Date, typeof(DateTime), currentCulture.ToString());
                objExcelReport.SetFont(clsExcelReport.FontName.Calibri.ToString(), 10, true, clsExcelReport.ExcelColor.BLACK);
                // The "to" label sits in F1, between the two dates.
                objExcelReport.InsertValueForSet(1, 6, Application.Current.Resources["Scale_TB_to"].ToString(), typeof(string), currentCulture.ToString());
                // toDate, also reduced to its date part, goes in G1, so the range reads from, to,
                // until.
                objExcelReport.InsertDateTimeValue(1, 7, Convert.ToDateTime(toDate).Date, typeof(DateTime), currentCulture.ToString());
                // The title range is released once the three date cells are written.
                objExcelReport.ReleaseRangeObject();

                // Two more releases follow the one above, with no range set between them.
                objExcelReport.ReleaseRangeObject();
                objExcelReport.ReleaseRangeObject();
            }
            catch (Exception ex)
            {
                // The error is written to the Excel error log file together with strVersion. The
                // exception is not rethrown, so the caller is not told the export failed.
                HelperMethods.ExcelErrorLog(GeneralDeclaration.excelErrorLogFileName.ToString(), ex, strVersion);
                // The Excel application is closed after any failure, whatever had already been
                // written to the sheet.
                objExcelReport.CloseExcelApplication();
            }
        }
    }
}
