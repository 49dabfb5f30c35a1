/*
 * Holds one row as plain settable properties: the sleep durations and the target result arrive as
 * preformatted strings, and only MeasurementDate stays a DateTime.
 */
using System;

namespace MilaBex.Core.Entity
{
    /// <summary>
    /// One sleep row of the PDF export.
    /// </summary>
    public class PDFExportSleepMeasurementData
    {
        public DateTime MeasurementDate { get; set; }
        public string ConvertedTotalSleep { get; set; }
        public string ConvertedDeepSleep { get; set; }
        public string ConvertedLightSleep { get; set; }
        public string ConvertedAwake { get; set; }
        public string TargetAchieved { get; set; }
        public string IncludeInGraph { get; set; }
        public string ImageForIsManually { get; set; }
        public string Comment { get; set; }
    }
}
