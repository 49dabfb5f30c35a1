/*
 * Holds one row as plain properties: the date, an optional time, both durations and both step
 * counts stay typed values, the manual marker and comment are text, and IncludeInGraph is a bool.
 */
using System;

namespace MilaBex.Core.Entity
{
    /// <summary>
    /// One activity session row of the PDF export.
    /// </summary>
    public class PDFExportActivityDetailMeasurementData
    {
        public DateTime MeasurementDate { get; set; }
        public DateTime? MeasurementTime { get; set; }
        public int? NormalDuration { get; set; }
        public int? IntensiveDuration { get; set; }
        public int? StepWalked { get; set; }
        public int? StepRun { get; set; }
        public string ImageForIsManually { get; set; }
        public bool IncludeInGraph { get; set; }
        public string CommentWithMedication { get; set; }
    }
}
