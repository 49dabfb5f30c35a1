using System;

namespace MilaBex.Core.Entity
{
    /// <summary>
    /// One pulse oximeter row of the PDF export; MeasurementDate is the short date text of Date.
    /// </summary>
    public class PDFExportPulseOximeterMeasurementData
    {
        public string MeasurementDate { get; set; }
        public DateTime Date { get; set; }
        public string Converted_PulseOximeter_Start_time { get; set; }
        public string Converted_PulseOximeter_End_time { get; set; }
        public string Converted_PulseOximeter_Duration { get; set; }
        public string Converted_PulseOximeter_Sp02_Min { get; set; }
        public string Converted_PulseOximeter_Sp02_Max { get; set; }
        public int PulseOximeter_Sp02_Average { get; set; }
        public int PulseOximeter_Pulse_Or_min_Average_For_Grid { get; set; }
        public string IncludeInGraph { get; set; }
        public string ImageForIsManually { get; set; }
        public string Comment { get; set; }
    }
}
