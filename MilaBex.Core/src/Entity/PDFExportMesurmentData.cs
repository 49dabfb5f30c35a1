/*
 * Mixes raw nullable readings with texts that are already formatted: Systolic, Diastolic, Pulse,
 * MAD and StressLevel stay numbers, while Date, Time and DayDuration are strings beside the typed
 * MeasurementDate.
 */
using System;

namespace MilaBex.Core.Entity
{
    /// <summary>
    /// One blood pressure row of the PDF export.
    /// </summary>
    public class PDFExportMesurmentData
    {
        public DateTime? MeasurementDate { get; set; }
        public string Date { get; set; }
        public string Time { get; set; }
        public string DayDuration { get; set; }
        public int? Systolic { get; set; }
        public int? Diastolic { get; set; }
        public int? Pulse { get; set; }
        public int? MAD { get; set; }
        public double? StressLevel { get; set; }
        public bool? HeartDisorder { get; set; }
        public bool? RestingIndicator { get; set; }
        /// <summary>
        /// Despite its name, this holds the WHOGrade value itself, not an image.
        /// </summary>
        public Enums.WHOGrade ImageForWHO { get; set; }
        public string IncludeInGraph { get; set; }
        public string ImageForIsManually { get; set; }
        public string Comment { get; set; }
    }
}
