/*
 * Its string members share their names with the computed display properties of ScaleMeasurement,
 * but here they are plain settable texts. They keep whatever unit and format they were filled with
 * and do not follow a later MetricFormat change. MeasurementDate stays a DateTime beside the Date
 * and Time texts.
 */
using System;

namespace MilaBex.Core.Entity
{
    /// <summary>
    /// One scale row of the PDF export, holding the display texts of the reading.
    /// </summary>
    public class PDFExportScaleMeasurementData
    {
        public DateTime MeasurementDate { get; set; }
        public string Date { get; set; }
        public string Time { get; set; }
        public string WeightDisplayString { get; set; }
        public string BodyFatPctString { get; set; }
        public string BodyFatPctUpperString { get; set; }
        public string BodyFatPctLowerString { get; set; }
        public string WaterPctString { get; set; }
        public string MusclePctString { get; set; }
        public string MusclePctUpperString { get; set; }
        public string MusclePctLowerString { get; set; }
        public string BoneMassDisplayString { get; set; }
        public string BMIString { get; set; }
        /// <summary>
        /// BMRKCal is the only number among the reading's values, and ScaleMeasurement has no
        /// display string for it, unlike AMRKcalString.
        /// </summary>
        public int BMRKCal { get; set; }
        public string AMRKcalString { get; set; }
        public string ActivityGradeString { get; set; }
        public string WaistCircumferenceDisplayString { get; set; }
        public string HipCircumferenceDisplayString { get; set; }
        public string WHRString { get; set; }
        public string TargetWeightDisplayString { get; set; }
        public string ImageForIsManually { get; set; }
        public string IncludeInGraph { get; set; }
        public string Comment { get; set; }
    }
}
