/*
 * Builds parts of a Telerik RadDocument for PDF export: a patient details block, an activity chart
 * section, and the contents of table cells. FillPatientDetailsForPrintPDF loads the globally
 * selected patient through PatientService. It packs localized labels and values into six rows of
 * six strings, adds a section with a bold title naming the device class and the global
 * FromDate–ToDate range, then passes each row to AddDataRows to fill a table. AddActivityGraph
 * either embeds a configured activity bar chart control in a new section or, when there is no
 * chart data, writes a no-data message into the last section. The cell helpers and
 * SetNoMeasurementsFound share one text style: Verdana 10 in gray RGB(95,95,95).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Documents.Model;
using MilaBex.Core.Entity;

namespace MilaBex.Client.HelperClasses
{
    public static partial class PDFExportMethodes
    {
        /// <summary>
        /// Reads global state (selected patient id, unit settings, FromDate/ToDate) and application
        /// resources. Every resource key used here must exist, because each indexer result is
        /// converted with ToString.
        /// </summary>
        public static void FillPatientDetailsForPrintPDF(RadDocument document, MilaBex.Core.Enums.DeviceClassName deviceClassName = Core.Enums.DeviceClassName.BloodPressureMonitor)
        {   
            // A patient id of 0 means no patient is selected, and the method returns without
            // adding anything to the document.
            if (MilaBex.Core.GeneralDeclaration.currentSelectedPatientId != 0)
            {
                MilaBex.Core.Entity.PDFExportUserInformation userInfo = new MilaBex.Core.Entity.PDFExportUserInformation();
                // Each entry is one table row of six strings, read as three label/value pairs for
                // the left, middle and right columns. Rows are kept in display order.
                List<MilaBex.Core.Entity.PDFExportUserInformation> userDetails = new List<MilaBex.Core.Entity.PDFExportUserInformation>();
                MilaBex.Service.PatientService serviceObj = new MilaBex.Service.PatientService();
                Patient patient = serviceObj.SelectPatientByID(MilaBex.Core.GeneralDeclaration.currentSelectedPatientId);

                // If the lookup returns no patient, the document is left untouched, with no
                // section, title or table.
                if (patient != null)
                {
                    userInfo = new MilaBex.Core.Entity.PDFExportUserInformation();
                    userInfo.headerAndValues = new List<string>();
                    userInfo.headerAndValues.Add((System.Windows.Application.Current.Resources["User_TB_Gender"]).ToString());
                    // Any Gender value other than Male shows the female label.
                    if (patient.Gender == (int)MilaBex.Core.Enums.Gender.Male)
                    {
                        userInfo.headerAndValues.Add((System.Windows.Application.Current.Resources["User_TB_Male"]).ToString());
                    }
                    else
                    {
                        userInfo.headerAndValues.Add((System.Windows.Application.Current.Resources["User_TB_Female"]).ToString());
                    }
                    // The middle pair stays blank so Street lands in the right-hand pair, in line
                    // with ZipCode, City and Height in the rows below.
                    userInfo.headerAndValues.Add(string.Empty);
                    userInfo.headerAndValues.Add(string.Empty);
                    userInfo.headerAndValues.Add((System.Windows.Application.Current.Resources["User_TB_Street"]).ToString());
                    userInfo.headerAndValues.Add(patient.Street);
                    userDetails.Add(userInfo);

                    userInfo = new MilaBex.Core.Entity.PDFExportUserInformation();
                    userInfo.headerAndValues = new List<string>();
                    userInfo.headerAndValues.Add((System.Windows.Application.Current.Resources["User_TB_FirstName"]).ToString());
                    userInfo.headerAndValues.Add(patient.FirstName);
                    userInfo.headerAndValues.Add(string.Empty);
                    userInfo.headerAndValues.Add(string.Empty);
                    userInfo.headerAndValues.Add((System.Windows.Application.Current.Resources["User_TB_ZipCode"]).ToString());
                    userInfo.headerAndValues.Add(patient.Zipcode);
                    userDetails.Add(userInfo);

                    userInfo = new MilaBex.Core.Entity.PDFExportUserInformation();
                    userInfo.headerAndValues = new List<string>();
                    userInfo.headerAndValues.Add((System.Windows.Application.Current.Resources["User_TB_LastName"]).ToString());
                    userInfo.headerAndValues.Add(patient.LastName);
                    userInfo.headerAndValues.Add(string.Empty);
                    userInfo.headerAndValues.Add(string.Empty);
                    userInfo.headerAndValues.Add((System.Windows.Application.Current.Resources["User_TB_City"]).ToString());
                    userInfo.headerAndValues.Add(patient.City);
                    userDetails.Add(userInfo);

                    userInfo = new MilaBex.Core.Entity.PDFExportUserInformation();
                    userInfo.headerAndValues = new List<string>();
                    userInfo.headerAndValues.Add((System.Windows.Application.Current.Resources["User_TB_DOB"]).ToString());
                    // DOB is nullable, so a missing date gives an empty value cell instead of a
                    // formatted date.
                    userInfo.headerAndValues.Add(patient.DOB != null ? patient.DOB.Value.ToShortDateString() : string.Empty);
                    userInfo.headerAndValues.Add((System.Windows.Application.Current.Resources["User_TB_AgeYears"]).ToString());
                    if (patient.DOB != null)
                    {
                        // Age starts as the difference in years and drops by one if this year's
                        // birthday has not yet come. Example: a year difference of 34, a birth
                        // month of 5 and a current month of 3 gives 33. With the same month, birth
                        // day 20 and current day 10, the result is also 33.
                        int age = DateTime.Now.Year - Convert.ToDateTime(patient.DOB).Year;
                        if (DateTime.Now.Month < Convert.ToDateTime(patient.DOB).Month || (DateTime.Now.Month == Convert.ToDateTime(patient.DOB).Month && DateTime.Now.Day < Convert.ToDateTime(patient.DOB).Day))
                            age--;
                        userInfo.headerAndValues.Add(age.ToString());
                    }
                    else
                    {
                        userInfo.headerAndValues.Add(string.Empty);
                    }
                    userInfo.headerAndValues.Add((System.Windows.Application.Current.Resources["User_TB_Height"]).ToString());
                    // The height unit follows the global metric setting: Imperial shows feet and
                    // inches as 5'11", any other unit shows the centimetre value as stored.
                    if (MilaBex.Core.GeneralDeclaration.settings.MetricFormat1 == MilaBex.Core.Enums.Unit.Imperial)
                    {
                        userInfo.headerAndValues.Add(patient.HeightFeet.ToString() + "'" + patient.HeightInch.ToString() + "\"");
                    }
                    else
                    {
                        userInfo.headerAndValues.Add(patient.HeightCm.ToString());
                    }
                    userDetails.Add(userInfo);

                    userInfo = new MilaBex.Core.Entity.PDFExportUserInformation();
                    userInfo.headerAndValues = new List<string>();
                    // The first two pairs are blank so the user level appears only in the
                    // right-hand column.
                    userInfo.headerAndValues.Add(string.Empty);
                    userInfo.headerAndValues.Add(string.Empty);
                    userInfo.headerAndValues.Add(string.Empty);
                    userInfo.headerAndValues.Add(string.Empty);
                    userInfo.headerAndValues.Add((System.Windows.Application.Current.Resources["User_TB_UserLevel"]).ToString());
                    // Compared case-insensitively with the enum name Advanced. Any other text,
                    // such as "basic" or an empty string, shows the basic level label.
                    if (patient.UserLevel.Equals(MilaBex.Core.Enums.UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    {                     
                        userInfo.headerAndValues.Add((System.Windows.Application.Current.Resources["User_RB_AdvanceLevel"]).ToString());
                    }
                    else
                    {
                        userInfo.headerAndValues.Add((System.Windows.Application.Current.Resources["User_RB_BasicLevel"]).ToString());
                    }
                    userDetails.Add(userInfo);

                    userInfo = new MilaBex.Core.Entity.PDFExportUserInformation();
                    userInfo.headerAndValues = new List<string>();
                    userInfo.headerAndValues.Add(string.Empty);
                    userInfo.headerAndValues.Add(string.Empty);
                    userInfo.headerAndValues.Add(string.Empty);
                    userInfo.headerAndValues.Add(string.Empty);
                    userInfo.headerAndValues.Add((System.Windows.Application.Current.Resources["User_TB_OnlineStorage"]).ToString());
                    // When OnlineStorageMedium is null, this row ends with the label and has five
                    // entries. "None" in any letter case gives an empty value, and any other text
                    // shows the User_RB_HealthVault resource string.
                    if (patient.OnlineStorageMedium != null)
                    {
                        if (patient.OnlineStorageMedium.Equals(MilaBex.Core.Enums.OnlineStorage.None.ToString(), StringComparison.InvariantCultureIgnoreCase))
                            userInfo.headerAndValues.Add(string.Empty);
                        else
                            userInfo.headerAndValues.Add((System.Windows.Application.Current.Resources["User_RB_HealthVault"]).ToString());
                    }
                    userDetails.Add(userInfo);

                    
                    // Add Section
                    Telerik.Windows.Documents.Model.Section section = new Telerik.Windows.Documents.Model.Section();
                    // The new section is appended after any sections already in the document, so
                    // the patient block follows earlier content.
                    document.Sections.Add(section);

                    // Add Paragraph
                    Telerik.Windows.Documents.Model.Paragraph paragraph = new Telerik.Windows.Documents.Model.Paragraph();
                    section.Blocks.Add(paragraph);
                    paragraph.TextAlignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Left;


                    Telerik.Windows.Documents.Model.Span spanText = new Telerik.Windows.Documents.Model.Span();
                    // The title's resource key depends on the device class. All eight branches
                    // append the same " from - to" range built from the global FromDate and
                    // ToDate, formatted as short dates in the current culture. A device class
                    // outside these eight leaves Text unassigned.
                    if (MilaBex.Core.Enums.DeviceClassName.BloodPressureMonitor == deviceClassName)
                    {
                        spanText.Text = (System.Windows.Application.Current.Resources["Analysis_Print_BloodPressureHeader"]).ToString() + " " + MilaBex.Core.GeneralDeclaration.FromDate.ToShortDateString() + " - " + MilaBex.Core.GeneralDeclaration.ToDate.ToShortDateString();
                    }
                    else if (MilaBex.Core.Enums.DeviceClassName.DiagnosticScaleMonitor == deviceClassName)
                    {
                        spanText.Text = (System.Windows.Application.Current.Resources["Analysis_Print_ScaleHeader"]).ToString() + " " + MilaBex.Core.GeneralDeclaration.FromDate.ToShortDateString() + " - " + MilaBex.Core.GeneralDeclaration.ToDate.ToShortDateString();
                    }
                    else if (MilaBex.Core.Enums.DeviceClassName.BloodGlucoseMonitor == deviceClassName)
                    {
                        spanText.Text = (System.Windows.Application.Current.Resources["Analysis_Print_GlucoseHeader"]).ToString() + " " + MilaBex.Core.GeneralDeclaration.FromDate.ToShortDateString() + " - " + MilaBex.Core.GeneralDeclaration.ToDate.ToShortDateString();
                    }
                    else if (MilaBex.Core.Enums.DeviceClassName.ActivitySensor == deviceClassName)
                    {
                        spanText.Text = (System.Windows.Application.Current.Resources["ASDataGrid_Print_ActivityHeader"]).ToString() + " " + MilaBex.Core.GeneralDeclaration.FromDate.ToShortDateString() + " - " + MilaBex.Core.GeneralDeclaration.ToDate.ToShortDateString();
                    }
                    else if (MilaBex.Core.Enums.DeviceClassName.Sleep == deviceClassName)
                    {
                        spanText.Text = (System.Windows.Application.Current.Resources["SleepActivity_ExcelHeader"]).ToString() + " " + MilaBex.Core.GeneralDeclaration.FromDate.ToShortDateString() + " - " + MilaBex.Core.GeneralDeclaration.ToDate.ToShortDateString();
                    }
                    else if (MilaBex.Core.Enums.DeviceClassName.PulseOximeter == deviceClassName)
                    {
                        spanText.Text = (System.Windows.Application.Current.Resources["PulseOximeter_ExcelHeader"]).ToString() + " " + MilaBex.Core.GeneralDeclaration.FromDate.ToShortDateString() + " - " + MilaBex.Core.GeneralDeclaration.ToDate.ToShortDateString();
                    }
                    else if (MilaBex.Core.Enums.DeviceClassName.Pulse == deviceClassName)
                    {
                        spanText.Text = (System.Windows.Application.Current.Resources["Pulse_ExcelHeader"]).ToString() + " " + MilaBex.Core.GeneralDeclaration.FromDate.ToShortDateString() + " - " + MilaBex.Core.GeneralDeclaration.ToDate.ToShortDateString();
                    }
                    else if (MilaBex.Core.Enums.DeviceClassName.Temperature == deviceClassName)
                    {
                        spanText.Text = (System.Windows.Application.Current.Resources["Temperature_Print_Header"]).ToString() + " " + MilaBex.Core.GeneralDeclaration.FromDate.ToShortDateString() + " - " + MilaBex.Core.GeneralDeclaration.ToDate.ToShortDateString();
                    }
                    
                    // Same bold Verdana 10 gray as the header cells, so the title matches the
                    // table text.
                    spanText.FontWeight = FontWeights.Bold;
                    spanText.ForeColor = Color.FromRgb(95, 95, 95);
                    spanText.FontFamily = new FontFamily("Verdana");
                    spanText.FontSize = 10;

                    paragraph.Inlines.Add(spanText);

                    // Fill document here:
                    Telerik.Windows.Documents.Model.Table table = new Telerik.Windows.Documents.Model.Table();
                    // The table border is 1 wide, single style, in white (RGB 255,255,255).
                    table.Borders = new TableBorders(new Telerik.Windows.Documents.Model.Border(1, Telerik.Windows.Documents.Model.BorderStyle.Single, Color.FromRgb(255, 255, 255)));
                    section.Blocks.Add(table);

                    // Rows are added in the order they were built. The fixed indexes 0 to 5 match
                    // the six rows appended to userDetails above.
                    AddDataRows(table, userDetails[0]);
                    AddDataRows(table, userDetails[1]);
                    AddDataRows(table, userDetails[2]);
                    AddDataRows(table, userDetails[3]);
                    AddDataRows(table, userDetails[4]);
                    AddDataRows(table, userDetails[5]);
                }
            }
        }

        /// <summary>
        /// Embeds an activity bar chart for the sd–ed range, showing the measure chosen by asType.
        /// With no chart data, it adds only a title and a no-data message.
        /// </summary>
        private static void AddActivityGraph(RadDocument document, DateTime sd, DateTime ed, MilaBex.Core.Enums.ASType asType)
        {
            Telerik.Windows.Documents.Model.Section section;
            ucActivitySensorBarChart activityGraphObj = new ucActivitySensorBarChart(sd, ed);

            // chartDataCount is read right after construction with sd and ed. It decides between
            // embedding the chart and writing the no-data message.
            if (activityGraphObj.chartDataCount > 0)
            {
                     section = new Telerik.Windows.Documents.Model.Section();
                     Telerik.Windows.Documents.Model.Paragraph paragraph = new Telerik.Windows.Documents.Model.Paragraph();

                    // SetDateRangeTitle runs before the chart paragraph is added, so any blocks it
                    // puts into the section come before the chart.
                    SetDateRangeTitle(section, sd, ed, MilaBex.Core.Enums.DeviceClassName.ActivitySensor);

                    // Checking one of the radio buttons picks the measure the chart shows. Any
                    // asType outside the four listed falls back to the step chart, like Step
                    // itself.
                    switch (asType)
                    {
                        case MilaBex.Core.Enums.ASType.Step:
                            activityGraphObj.rbStepChart.IsChecked = true;
                            break;
                        case MilaBex.Core.Enums.ASType.Distance:
                            activityGraphObj.rbDistanceChart.IsChecked = true;
                            break;
                        case MilaBex.Core.Enums.ASType.Duretion:
                            activityGraphObj.rbDuretionChart.IsChecked = true;
                            break;
                        case MilaBex.Core.Enums.ASType.Calories:
                            activityGraphObj.rbCaloriesChart.IsChecked = true;
                            break;
                        default:
                            activityGraphObj.rbStepChart.IsChecked = true;
                            break;
                    }

                    // Hides the search filter and add-image grids and disables the main chart
                    // grid. This leaves only the chart for the exported page.
                    activityGraphObj.grdSearchfilter.Visibility = Visibility.Collapsed;
                    activityGraphObj.grdAddImage.Visibility = Visibility.Collapsed;
                    // The control's 640 x 1050 size matches the InlineUIContainer size set below,
                    // so the chart fills its container.
                    activityGraphObj.Height = 640;
                    activityGraphObj.Width = 1050;
                    activityGraphObj.grdChartGridMain.IsEnabled = false;
                    // The layout handler is called directly with null sender and arguments, so it
                    // runs now, before the control is placed in the document.
                    activityGraphObj.Layoutroot_LayoutUpdated(null, null);
                    section.Blocks.Add(paragraph);

                    Telerik.Windows.Documents.Model.InlineUIContainer uiContainer = new Telerik.Windows.Documents.Model.InlineUIContainer();
                    uiContainer.UiElement = activityGraphObj;
                    uiContainer.Height = 640;
                    uiContainer.Width = 1050;
                    paragraph.Inlines.Add(uiContainer);
                    document.Sections.Add(section);
            }
            else
            {
                // No new section is made here. The title and message go at the end of the last
                // existing section, and a section is created only if the document has none.
                section = document.Sections.LastOrDefault();
                if (section == null)
                {
                    section = new Telerik.Windows.Documents.Model.Section();
                    document.Sections.Add(section);
                }
                SetDateRangeTitle(section, sd, ed, MilaBex.Core.Enums.DeviceClassName.ActivitySensor);
                SetNoMeasurementsFound(section, (System.Windows.Application.Current.Resources["ASChart_TB_NoDataMsg"]).ToString());
            }

        }

        /// <summary>
        /// Adds one paragraph holding a single styled span to the cell. Text is regular weight
        /// unless bold is true, in Verdana 10 gray.
        /// </summary>
        public static void AddCellValue(Telerik.Windows.Documents.Model.TableCell cell, string value, bool bold = false)
        {
            Telerik.Windows.Documents.Model.Paragraph paragraph = new Telerik.Windows.Documents.Model.Paragraph();
            cell.Blocks.Add(paragraph);

            // Null, empty or whitespace-only values become one space, so the cell still gets a
            // span with non-empty text.
            if (string.IsNullOrWhiteSpace(value))
                value = " ";

            Telerik.Windows.Documents.Model.Span spanText = new Telerik.Windows.Documents.Model.Span();

            if (bold)
            {
                spanText.FontWeight = FontWeights.Bold;
            }
            spanText.FontSize = 10;
            spanText.ForeColor = Color.FromRgb(95, 95, 95);
            spanText.FontFamily = new FontFamily("Verdana");
            spanText.Text = value;

            paragraph.Inlines.Add(spanText);
        }

        /// <summary>
        /// Fills a bold header cell. A value of the form "label*path.png" puts an image from the
        /// path before the label text. Example: "Pulse*icon.png" gives the icon image followed by
        /// "Pulse".
        /// </summary>
        public static void AddHeaderCellValue(Telerik.Windows.Documents.Model.TableCell cell, string value)
        {
            Telerik.Windows.Documents.Model.Paragraph paragraph = new Telerik.Windows.Documents.Model.Paragraph();
            // Split runs on the raw value, before the whitespace check further down, so value must
            // not be null here.
            string[] arr = value.Split('*');
            cell.Blocks.Add(paragraph);
            if (arr.Length == 2)
            {
                // Only the second part is checked, and with Contains instead of an ending match. A
                // second part such as "x.png.bak" also produces an image.
                if (arr[1].Contains(".png"))
                {
                    Telerik.Windows.Documents.Model.ImageInline imageInline = new Telerik.Windows.Documents.Model.ImageInline();
                    imageInline.UriSource = new Uri(arr[1], UriKind.RelativeOrAbsolute);
                    paragraph.Inlines.Add(imageInline);
                }
            }
            Telerik.Windows.Documents.Model.Span spanText = new Telerik.Windows.Documents.Model.Span();
            spanText.FontSize = 10;
            spanText.FontWeight = FontWeights.Bold;
            spanText.ForeColor = Color.FromRgb(95, 95, 95);
            spanText.FontFamily = new FontFamily("Verdana");
            // add some text in the inserted image's paragraph
            if (string.IsNullOrWhiteSpace(value))
                value = " ";
            // The text choice looks at the whole value, not just the split parts. "a*b*c.png"
            // splits into three parts, so no image is added and the text is "a". "x.png" without
            // '*' shows "x.png" as text.
            if (value.Contains(".png"))
                spanText.Text = arr[0].ToString();
            else
                spanText.Text = value;
            paragraph.Inlines.Add(spanText);
        }

        /// <summary>
        /// Puts only an image in the cell, with value taken as a relative or absolute URI. No text
        /// span is added.
        /// </summary>
        public static void AddCellImage(Telerik.Windows.Documents.Model.TableCell cell, string value, bool bold = false)
        {
            Telerik.Windows.Documents.Model.Paragraph paragraph = new Telerik.Windows.Documents.Model.Paragraph();
            cell.Blocks.Add(paragraph);
            Telerik.Windows.Documents.Model.ImageInline imgInline = new Telerik.Windows.Documents.Model.ImageInline();
            imgInline.UriSource = new Uri(value, UriKind.RelativeOrAbsolute);
            paragraph.Inlines.Add(imgInline);

        }

        /// <summary>
        /// Appends a left-aligned, regular-weight message paragraph at the end of the given
        /// section, in the shared Verdana 10 gray style. AddActivityGraph calls it after the date
        /// range title when there is no chart data.
        /// </summary>
        private static void SetNoMeasurementsFound(Telerik.Windows.Documents.Model.Section section, string msg)
        {
            Telerik.Windows.Documents.Model.Paragraph paragraph = new Telerik.Windows.Documents.Model.Paragraph();
            section.Blocks.Add(paragraph);
            paragraph.TextAlignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Left;

            Telerik.Windows.Documents.Model.Span spanText = new Telerik.Windows.Documents.Model.Span();
            spanText.Text = msg;
            spanText.ForeColor = Color.FromRgb(95, 95, 95);
            spanText.FontFamily = new FontFamily("Verdana");
            spanText.FontSize = 10;

            paragraph.Inlines.Add(spanText);
        }
    }
}
