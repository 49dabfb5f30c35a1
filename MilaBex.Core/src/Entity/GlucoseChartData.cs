using System;
using System.Collections.Generic;

namespace MilaBex.Core.Entity
{
    /// <summary>
    /// One point of the glucose charts: the average of one day and time block, or one target
    /// group of the distribution chart with its points in AllData.
    /// </summary>
    public class GlucoseChartData
    {
        public int PatientId { get; set; }
        public decimal SugarLevel { get; set; }
        public DateTime MeasurementDate { get; set; }
        public Enums.GlucoseTimeBlocks GlucoseTimeBlock { get; set; }
        public Enums.GlucoseTargetsGrade GlucoseTargetsGrade { get; set; }
        public string GlucoseTargetsGradeValue { get; set; }
        public string Unit { get; set; }
        public string Comment { get; set; }
        public bool IsManually { get; set; }
        public string SeriesColor { get; set; }
        public int SeriesCount { get; set; }
        public string PointColor { get; set; }
        public List<GlucoseChartData> AllData { get; set; }
    }
}
