using System;
using System.Collections.Generic;

namespace MilaBex.Core.Entity
{
    /// <summary>
    /// One point of the scale charts: the averages of one day or month, or one weight of the
    /// distribution chart with the number of days at it in SeriesCount. AllData holds the readings
    /// of a point.
    /// </summary>
    public class ScaleChartData
    {
        public int PatientId { get; set; }
        public DateTime MeasurementDate { get; set; }
        public decimal? Weight { get; set; }
        public decimal? BodyFatPct { get; set; }
        public decimal? BodyFatPctLower { get; set; }
        public decimal? BodyFatPctUpper { get; set; }
        public decimal? MusclePct { get; set; }
        public decimal? MusclePctLower { get; set; }
        public decimal? MusclePctUpper { get; set; }
        public decimal? WaterPct { get; set; }
        public string Comment { get; set; }
        public string SeriesColor { get; set; }
        public int SeriesCount { get; set; }
        public string PointColor { get; set; }
        public string PulsePointColor { get; set; }
        public int TargetWeightPointSize { get; set; }
        public List<ScaleMeasurement> AllData { get; set; }
    }
}
