/*
 * Describes a four-column temperature table for PDF export, with columns for date, time,
 * temperature value and comment. Each column gets a header read from the WPF application's
 * resources, a fixed width and an alignment, and the table holds an empty list for its rows. The
 * constructor reads Application.Current and GeneralDeclaration.currentPatientDetails, so both must
 * be ready first.
 */
using System.Collections.Generic;
using System.Windows;
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using F = Telerik.Windows.Documents.Layout;

namespace MilaBex.Client
{
    public class PDFExportMesurmentTemperature
    {
        public PDFExportMesurmentTemperature()
        {

            //Creating header for Temperature Mesurement PDF
            Temperature_Date_Header = Application.Current.Resources["Analysis_DG_Date"].ToString();
            Temperature_Time_Header = Application.Current.Resources["Scale_DG_Time"].ToString();
            Temperature_Value_Header = Application.Current.Resources["Temperature"].ToString();

            // Advanced users, matched case-insensitively on "Advanced", get the "PONote" label;
            // the pulse table uses a different key for this case. Every other level gets the same
            // basic comment label as the pulse table.
            if (GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(),
                System.StringComparison.InvariantCultureIgnoreCase))
            {
                Comment_Header = Application.Current.Resources["PONote"].ToString();
            }
            else
            {
                Comment_Header = Application.Current.Resources["Analysis_DG_CommentBasic"].ToString();
            }

            //For setting size
            Temperature_Date_Size = 120;
            Temperature_Time_Size = 120;
            Temperature_Value_Size = 100;
            // The four widths total 640, so this table is far narrower than the 1145-wide pulse
            // layout.
            Comment_Size = 300;

            //For setting alignment
            Temperature_Date_Alignment = F.RadTextAlignment.Left;
            Temperature_Time_Alignment = F.RadTextAlignment.Left;
            // Only the temperature value is right-aligned, since it is the one numeric column.
            Temperature_Value_Alignment = F.RadTextAlignment.Right;
            Comment_Alignment = F.RadTextAlignment.Left;

            // Created empty so rows can be added without a null check. The property name starts in
            // lowercase, unlike PulseMeasurement, so references must use this exact spelling.
            temperatureMeasurement = new List<PDFExportTemperatureMeasurementData>();
        }

        public string Temperature_Date_Header { set; get; }
        public string Temperature_Time_Header { set; get; }
        public string Temperature_Value_Header { set; get; }
        public string Comment_Header { set; get; }

        public int Temperature_Date_Size { set; get; }
        public int Temperature_Time_Size { set; get; }
        public int Temperature_Value_Size { set; get; }
        public int Comment_Size { set; get; }

        public F.RadTextAlignment Temperature_Date_Alignment { get; set; }
        public F.RadTextAlignment Temperature_Time_Alignment { get; set; }
        public F.RadTextAlignment Temperature_Value_Alignment { get; set; }
        public F.RadTextAlignment Comment_Alignment { get; set; } 

        public List<PDFExportTemperatureMeasurementData> temperatureMeasurement { set; get; }
    }


}
