/*
 * Gathers the settings for one blood pressure PDF table. The constructor reads each column heading
 * from the running application's resources and sets fixed widths and alignments. It also starts
 * with an empty reading list. The caller then sets Comment_Header and adds rows to Measurments
 * before the table is drawn, so an object built and used straight away has a null comment heading
 * and no readings.
 */
using System.Collections.Generic;
using System.Windows;
using MilaBex.Core.Entity;
using F = Telerik.Windows.Documents.Layout;

namespace MilaBex.Client
{
    /// <summary>
    /// Holds the column layout for the blood pressure report: one heading, width and alignment per
    /// column, plus the readings to print. The comment heading is set by CreateGridDocument, which
    /// picks it by user level.
    /// </summary>
    public class PDFExportMesurment
    {
        /// <summary>
        /// Needs Application.Current with the language resources loaded. If a key is missing, the
        /// resource indexer returns null and the ToString call throws, so every key read here must
        /// exist in each loaded dictionary.
        /// </summary>
        public PDFExportMesurment()
        {
            //Creating header for BP Mesurement PDF
            Date_Header = Application.Current.Resources["Analysis_DG_Date"].ToString();
            Time_Header = Application.Current.Resources["Analysis_DG_Time"].ToString();
            DayDuration_Header = Application.Current.Resources["Analysis_DG_DayDuration"].ToString();
            Systolic_Header = Application.Current.Resources["Analysis_DG_ABR_Systolic"].ToString();
            Diastolic_Header = Application.Current.Resources["Analysis_DG_ABR_Diastolic"].ToString();
            Pulse_Header = Application.Current.Resources["Analysis_DG_Pulse"].ToString();
            // The MAD heading comes from a tooltip key rather than a grid key, so changing that
            // tooltip text also changes the PDF heading.
            MAD_Header = Application.Current.Resources["PatientDetail_TT_MAD"].ToString();
            ImageForWHO_Header = Application.Current.Resources["Analysis_DG_WHOSpecification"].ToString();
            HeartDisorder_Header = Application.Current.Resources["Analysis_DG_HeartRhythmDisorder"].ToString();
            RestingIndicator_Header = Application.Current.Resources["Analysis_Excel_RestingIndicator"].ToString();
            ImageForIsManually_Header = Application.Current.Resources["Analysis_DG_ABR_Manual"].ToString();
            IncludeInGraph_Header = Application.Current.Resources["Analysis_DG_ABR_IncludedinAnalysis"].ToString();

            //For setting size
            Date_Size = 80;
            // With Date's 80, the widths add up to 1110, and the comment column takes 300 of that.
            // Widening one column without narrowing another grows the width the table needs.
            Time_Size = 60;
            DayDuration_Size = 80;
            Systolic_Size = 60;
            Diastolic_Size = 60;
            Pulse_Size = 60;
            MAD_Size = 60;
            ImageForWHO_Size = 70;
            HeartDisorder_Size = 70;
            RestingIndicator_Size = 70;
            ImageForIsManually_Size = 70;
            IncludeInGraph_Size = 70;
            // Comment gets a width and an alignment here, but its heading is left null until the
            // caller sets it.
            Comment_Size = 300;

            //For setting alignment
            Date_Alignment = F.RadTextAlignment.Left;
            // Date, time and day period align left as text. The readings align right so digits of
            // different lengths line up. The five marker and image columns are centred.
            Time_Alignment = F.RadTextAlignment.Left;
            DayDuration_Alignment = F.RadTextAlignment.Left;
            Systolic_Alignment = F.RadTextAlignment.Right;
            Diastolic_Alignment = F.RadTextAlignment.Right;
            Pulse_Alignment = F.RadTextAlignment.Right;
            MAD_Alignment = F.RadTextAlignment.Right;
            ImageForWHO_Alignment = F.RadTextAlignment.Center;
            HeartDisorder_Alignment = F.RadTextAlignment.Center;
            RestingIndicator_Alignment = F.RadTextAlignment.Center;
            ImageForIsManually_Alignment = F.RadTextAlignment.Center;
            IncludeInGraph_Alignment = F.RadTextAlignment.Center;
            Comment_Alignment = F.RadTextAlignment.Left;

            // The list starts empty rather than null, so callers can add readings straight away.
            // If no rows are added, the table prints no readings.
            Measurments = new List<PDFExportMesurmentData>();
        }

        /// <summary>
        /// Each column is described by three properties that share a prefix: _Header, _Size and
        /// _Alignment. A new column needs all three set in the constructor.
        /// </summary>
        public string Date_Header { set; get; }
        public string Time_Header { set; get; }
        public string DayDuration_Header { set; get; }
        public string Systolic_Header { set; get; }
        public string Diastolic_Header { set; get; }
        public string Pulse_Header { set; get; }
        public string MAD_Header { set; get; }
        public string ImageForWHO_Header { set; get; }
        public string HeartDisorder_Header { set; get; }
        public string RestingIndicator_Header { set; get; }
        public string ImageForIsManually_Header { set; get; }
        public string IncludeInGraph_Header { set; get; }
        /// <summary>
        /// This is the only header the constructor does not assign, so it stays null until set.
        /// </summary>
        public string Comment_Header { set; get; }
        public int Date_Size { get; set; }
        public int Time_Size { get; set; }
        public int DayDuration_Size { get; set; }
        public int Systolic_Size { get; set; }
        public int Diastolic_Size { get; set; }
        public int Pulse_Size { get; set; }
        public int MAD_Size { get; set; }
        public int ImageForWHO_Size { get; set; }
        public int HeartDisorder_Size { get; set; }
        public int RestingIndicator_Size { get; set; }
        public int ImageForIsManually_Size { get; set; }
        public int IncludeInGraph_Size { get; set; }
        public int Comment_Size { get; set; }
        public F.RadTextAlignment Date_Alignment { get; set; }
        public F.RadTextAlignment Time_Alignment { get; set; }
        public F.RadTextAlignment DayDuration_Alignment { get; set; }
        public F.RadTextAlignment Systolic_Alignment { get; set; }
        public F.RadTextAlignment Diastolic_Alignment { get; set; }
        public F.RadTextAlignment Pulse_Alignment { get; set; }
        public F.RadTextAlignment MAD_Alignment { get; set; }
        public F.RadTextAlignment ImageForWHO_Alignment { get; set; }
        public F.RadTextAlignment HeartDisorder_Alignment { get; set; }
        public F.RadTextAlignment RestingIndicator_Alignment { get; set; }
        public F.RadTextAlignment ImageForIsManually_Alignment { get; set; }
        public F.RadTextAlignment IncludeInGraph_Alignment { get; set; }
        public F.RadTextAlignment Comment_Alignment { get; set; }

        /// <summary>
        /// Assigning replaces the whole list, and a null value is stored as given.
        /// </summary>
        public List<PDFExportMesurmentData> Measurments { set; get; }
    }
}
