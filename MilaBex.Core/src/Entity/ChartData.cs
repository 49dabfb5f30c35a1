/*
 * Holds the values for one blood pressure chart point or grade group as plain settable properties,
 * with no logic of its own. Colors, series counts and date texts are all filled in by whoever
 * builds the chart.
 */
using System;
using System.Collections.Generic;

namespace MilaBex.Core.Entity
{
    /// <summary>
    /// One point of the blood pressure charts, or one WHO grade group of the distribution chart
    /// with its points in AllData.
    /// </summary>
    public class ChartData
    {
        /// <summary>
        /// Nested list of the same type, so a group and its points share one shape. It stays null
        /// until a caller assigns it.
        /// </summary>
        public List<ChartData> AllData { get; set; }
        public string Comment { get; set; }
        public int? DeviceId { get; set; }
        public int Diastolic { get; set; }
        public Enums.WHOGrade Grade { get; set; }
        public bool? HeartRhythmDisturbance { get; set; }
        public bool IsManually { get; set; }
        public int MAD { get; set; }
        public string MADPointColor { get; set; }
        public string MeasurementDate { get; set; }
        public string MeasurementDateView { get; set; }
        public string MeasurementTime { get; set; }
        public string PointColor { get; set; }
        public int Pulse { get; set; }
        public string PulsePointColor { get; set; }
        public bool? RestIndicator { get; set; }
        public string SeriesColor { get; set; }
        public int SeriesCount { get; set; }
        public int Systolic { get; set; }
        public string SystolicPointColor { get; set; }
        public Enums.TimePeriod TimePeriod { get; set; }
        public DateTime dtMeasurementDate { get; set; }
    }
}
