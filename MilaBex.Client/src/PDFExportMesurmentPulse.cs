/*
 * Describes the column layout of a pulse-measurement table for PDF export. The constructor reads
 * each column's header text from the running WPF application's resource dictionary, gives each
 * column a fixed width and a Telerik text alignment, and creates an empty row list. The header,
 * size and alignment properties for one column share a name prefix. Construct it only after
 * Application.Current exists and GeneralDeclaration.currentPatientDetails is populated, because
 * the constructor reads both.
 */
using System.Collections.Generic;
using System.Windows;
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using F = Telerik.Windows.Documents.Layout;

namespace MilaBex.Client
{
    public class PDFExportMesurmentPulse
    {
        public PDFExportMesurmentPulse()
        {
            //Creating header for Pulse Mesurement PDF
            Date_Header = Application.Current.Resources["PulseOximeter_Date"].ToString();
            // Each lookup calls ToString on the resource value. A key missing from the resources
            // yields null, so it throws here and aborts the whole construction.
            Pulse_Start_Time_Header = Application.Current.Resources["PulseOximeter_Start_time"].ToString();
            Pulse_End_Time_Header = Application.Current.Resources["PulseOximeter_End_time"].ToString();
            Pulse_Duration_Header = Application.Current.Resources["PulseOximeter_Duration"].ToString();
            // The three statistic columns reuse the generic data-analysis labels for minimum,
            // maximum and average instead of pulse-specific keys.
            Pulse_Pulse_Min_Header = Application.Current.Resources["DataAnalysis_TXT_Min"].ToString();
            Pulse_Pulse_Max_Header = Application.Current.Resources["DataAnalysis_TXT_Max"].ToString();
            Pulse_Pulse_Average_Header = Application.Current.Resources["DataAnalysis_TXT_Average"].ToString();
            Pulse_RHR_Header = Application.Current.Resources["Pulse_RHR"].ToString();
            ImageForIsManually_Header = Application.Current.Resources["SleepActivity_Manual"].ToString();
            Analysis_Header = Application.Current.Resources["SleepActivity_Analysis"].ToString();

            // The current patient's user level picks the comment label. A case-insensitive match
            // with the enum name "Advanced" (for example "advanced") gets the advanced label. Any
            // other value, including an empty string, gets the basic one. A null UserLevel would
            // throw here.
            if (GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(),
                System.StringComparison.InvariantCultureIgnoreCase))
            {
                Comment_Header = Application.Current.Resources["Analysis_DG_Comment"].ToString();
            }

            else
            {
                Comment_Header = Application.Current.Resources["Analysis_DG_CommentBasic"].ToString();
            }

            //For setting size 
            Date_Size = 80;
            Pulse_Start_Time_Size = 80;
            Pulse_End_Time_Size = 80;
            Pulse_Duration_Size = 75;
            Pulse_Pulse_Min_Size = 75;
            Pulse_Pulse_Max_Size = 75;
            Pulse_Pulse_Average_Size = 85;
            Pulse_RHR_Size = 85;
            ImageForIsManually_Size = 70;
            IncludeInGraph_Size = 70;
            Analysis_Size = 70;
            // The comment column is the widest at 300, which brings the twelve widths to a total
            // of 1145.
            Comment_Size = 300;

            //For setting alignment
            Date_Alignment = F.RadTextAlignment.Left;
            Pulse_Start_Time_Alignment = F.RadTextAlignment.Left;
            Pulse_End_Time_Alignment = F.RadTextAlignment.Left;
            Pulse_Duration_Alignment = F.RadTextAlignment.Left;
            // The numeric pulse values (minimum, maximum, average and RHR) are right-aligned so
            // their digits line up. The date and time columns above stay left-aligned.
            Pulse_Pulse_Min_Alignment = F.RadTextAlignment.Right;
            Pulse_Pulse_Max_Alignment = F.RadTextAlignment.Right;
            Pulse_Pulse_Average_Alignment = F.RadTextAlignment.Right;
            Pulse_RHR_Alignment = F.RadTextAlignment.Right;
            // The ImageForIsManually, IncludeInGraph and Analysis columns are centered in their
            // narrow 70-wide cells.
            ImageForIsManually_Alignment = F.RadTextAlignment.Center;
            IncludeInGraph_Alignment = F.RadTextAlignment.Center;
            Analysis_Alignment = F.RadTextAlignment.Center;
            Comment_Alignment = F.RadTextAlignment.Left;

            // Starts as an empty list rather than null, so callers can add rows right after
            // construction.
            PulseMeasurement = new List<PDFExportPulseMeasurementData>();
        }

        /// <summary>
        /// Every setting is publicly settable. A caller can override any header, width or alignment
        /// on one instance after the constructor has filled in the defaults.
        /// </summary>
        public string Date_Header { set; get; }
        public string Pulse_Start_Time_Header { set; get; }
        public string Pulse_End_Time_Header { set; get; }
        public string Pulse_Duration_Header { set; get; }
        public string Pulse_Pulse_Min_Header { set; get; }
        public string Pulse_Pulse_Max_Header { set; get; }
        public string Pulse_Pulse_Average_Header { set; get; }
        public string Pulse_RHR_Header { set; get; }
        public string ImageForIsManually_Header { set; get; }
        public string IncludeInGraph_Header { set; get; }
        public string Comment_Header { set; get; }
        public string Analysis_Header { set; get; }
        public int Date_Size { get; set; }
        public int Pulse_Start_Time_Size { get; set; }
        public int Pulse_End_Time_Size { get; set; }
        public int Pulse_Duration_Size { get; set; }
        public int Pulse_Pulse_Min_Size { get; set; }
        public int Pulse_Pulse_Max_Size { get; set; }
        public int Pulse_Pulse_Average_Size { get; set; }
        public int Pulse_RHR_Size { get; set; }
        public int ImageForIsManually_Size { get; set; }
        public int IncludeInGraph_Size { get; set; }
        public int Analysis_Size { set; get; }
        public int Comment_Size { set; get; }
        public F.RadTextAlignment Date_Alignment { get; set; }
        public F.RadTextAlignment Pulse_Start_Time_Alignment { get; set; }
        public F.RadTextAlignment Pulse_End_Time_Alignment { get; set; }
        public F.RadTextAlignment Pulse_Duration_Alignment { get; set; }
        public F.RadTextAlignment Pulse_Pulse_Min_Alignment { get; set; }
        public F.RadTextAlignment Pulse_Pulse_Max_Alignment { get; set; }
        public F.RadTextAlignment Pulse_Pulse_Average_Alignment { get; set; }
        public F.RadTextAlignment Pulse_RHR_Alignment { get; set; }
        public F.RadTextAlignment Comment_Alignment { get; set; }
        public F.RadTextAlignment ImageForIsManually_Alignment { set; get; }
        public F.RadTextAlignment IncludeInGraph_Alignment { set; get; }
        public F.RadTextAlignment Analysis_Alignment { set; get; }

        public List<PDFExportPulseMeasurementData> PulseMeasurement { set; get; }
    }
}
