/*
 * Holds the layout for a sleep-measurement table in a PDF export: a header text, a width and an
 * alignment for each of ten columns, plus the rows to print. The constructor reads most headers
 * from localized application resources and picks the comment header by the current patient's user
 * level, so GeneralDeclaration.currentPatientDetails must already be loaded before construction.
 * Widths and alignments get fixed defaults and the row list starts empty. Callers create an
 * instance, may change any property, then fill sleepMeasurement.
 */
using System.Collections.Generic;
using System.Windows;
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using Telerik.Windows.Documents;
using Telerik.Windows.Documents.Layout;

namespace MilaBex.Client
{
    public class PDFExportMesurmentSleep
    {
        #region properties

        public string Date_Header { get; set; }
        public string TotalSleep_Header { get; set; }
        public string DeepSleep_Header { get; set; }
        public string LightSleep_Header { get; set; }
        public string Awake_Header { get; set; }
        public string TargetAchieved_Header { get; set; }
        public string ImageForIsManually_Header { get; set; }
        public string IncludeInGraph_Header { get; set; }
        public string Comment_Header { get; set; }
        public string Analysis_Header { get; set; }

        public int Date_Size { get; set; }
        public int TotalSleep_Size { get; set; }
        public int DeepSleep_Size { get; set; }
        public int LightSleep_Size { get; set; }
        public int Awake_Size { get; set; }
        public int TargetAchieved_Size { get; set; }
        public int ImageForIsManually_Size { get; set; }
        public int IncludeInGraph_Size { get; set; }
        public int Analysis_Size { get; set; }
        public int Comment_Size { get; set; }

        public RadTextAlignment Date_Alignment { get; set; }
        public RadTextAlignment TotalSleep_Alignment { get; set; }
        public RadTextAlignment DeepSleep_Alignment { get; set; }
        public RadTextAlignment LightSleep_Alignment { get; set; }
        public RadTextAlignment Awake_Alignment { get; set; }
        public RadTextAlignment TargetAchieved_Alignment { get; set; }
        public RadTextAlignment ImageForIsManually_Alignment { get; set; }
        public RadTextAlignment IncludeInGraph_Alignment { get; set; }
        public RadTextAlignment Comment_Alignment { get; set; }
        public RadTextAlignment Analysis_Alignment { get; set; }
        
        /// <summary>
        /// Rows to print, one per measurement; starts empty and is filled by the caller after
        /// construction.
        /// </summary>
        public List<PDFExportSleepMeasurementData> sleepMeasurement { get; set; }
        #endregion properties

        public PDFExportMesurmentSleep()
        {
            // Each resource key must exist, since the value found is converted with ToString; the
            // headers below follow the same rule.
            Date_Header = Application.Current.Resources["SleepActivity_Master_DG_MeasurementDate"].ToString();
            TotalSleep_Header = Application.Current.Resources["SleepActivity_Master_DG_TotalSleep"].ToString();
            DeepSleep_Header = Application.Current.Resources["SleepActivity_Master_DG_TotalDeepSleep"].ToString();
            LightSleep_Header = Application.Current.Resources["SleepActivity_Master_DG_TotalLightSleep"].ToString();
            Awake_Header = Application.Current.Resources["SleepActivity_Master_DG_Awake"].ToString();
            TargetAchieved_Header = Application.Current.Resources["SleepActivity_TargetAchieved"].ToString();
            ImageForIsManually_Header = Application.Current.Resources["SleepActivity_Manual"].ToString();
            Analysis_Header = Application.Current.Resources["SleepActivity_Analysis"].ToString();

            // The user level is compared as text against the enum name, ignoring case with
            // invariant rules, so a stored "advanced" or "ADVANCED" both select the advanced
            // comment header; any other value, including other levels, gets the basic one.
            // UserLevel must not be null here, since Equals is called on it.
            if(GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), System.StringComparison.InvariantCultureIgnoreCase))
            {
                Comment_Header = Application.Current.Resources["Scale_DG_Comment"].ToString();
            }
            else
            {
                Comment_Header = Application.Current.Resources["Scale_DG_CommentBasic"].ToString();
            }

            // The default widths add up to 1010 across the ten columns, with the comment column
            // alone taking 300, so it has by far the most room for free text.
            Date_Size = 80;
            TotalSleep_Size = 80;
            DeepSleep_Size = 80;
            LightSleep_Size = 100;
            Awake_Size = 80;
            TargetAchieved_Size = 80;
            ImageForIsManually_Size = 70;
            IncludeInGraph_Size = 70;
            Analysis_Size = 70;
            Comment_Size = 300;

            // Date and comment read from the left, the sleep figures and target column are
            // centred, and the manual, graph and analysis columns sit on the right.
            Date_Alignment = RadTextAlignment.Left;
            TotalSleep_Alignment = RadTextAlignment.Center;
            DeepSleep_Alignment = RadTextAlignment.Center;
            LightSleep_Alignment = RadTextAlignment.Center;
            Awake_Alignment = RadTextAlignment.Center;
            TargetAchieved_Alignment = RadTextAlignment.Center;
            ImageForIsManually_Alignment = RadTextAlignment.Right;
            IncludeInGraph_Alignment = RadTextAlignment.Right;
            Comment_Alignment = RadTextAlignment.Left;
            Analysis_Alignment = RadTextAlignment.Right;

            // Starting with an empty list lets callers add rows without a null check.
            sleepMeasurement = new List<PDFExportSleepMeasurementData>();
        }
    }
}
