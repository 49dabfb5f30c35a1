/*
 * Holds one patient's setting as plain properties. TemperatureUnit is a bare int, which
 * TemperatureMeasurement compares against the Fahrenheit enum member cast to int, so any other
 * number is shown as Celsius.
 */
using System;

namespace MilaBex.Core.Entity
{
    /// <summary>
    /// Temperature unit of a patient: 0 Fahrenheit, 1 Celsius.
    /// </summary>
    public class TemperatureSettings
    {
        public DateTime CreatedDate { get; set; }
        public DateTime GlobalTime { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsNewRecord { get; set; }
        public int PatientId { get; set; }
        public string Source { get; set; }
        public int TemperatureSettingsID { get; set; }
        public int TemperatureUnit { get; set; }
        public DateTime? UpdatedDate { get; set; }
        public string UpdatedSource { get; set; }
    }
}
