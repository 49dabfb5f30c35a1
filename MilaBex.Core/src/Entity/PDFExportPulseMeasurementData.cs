/*
 * Carries one pulse measurement record as a plain mutable data object, where each property reads
 * and writes its own private field with no validation, conversion or side effects. Each DateTime
 * or int value has a separate string counterpart, and nothing here keeps the pair in step, so
 * whoever fills an instance must set both.
 */
using System;

namespace MilaBex.Core.Entity
{
    public class PDFExportPulseMeasurementData
    {
        /// <summary>
        /// Backs strMeasurementDate and is independent of measurementDate and converted_Date, so
        /// the three date forms can disagree if only one is assigned.
        /// </summary>
        private string measurementDateString;
        private DateTime measurementDate;
        private string converted_Date;
        private DateTime pulse_Start_time;
        private string converted_Pulse_Start_time;
        private DateTime pulse_End_time;
        private string converted_Pulse_End_time;
        /// <summary>
        /// The int fields default to 0, which cannot be told apart from a stored value of zero.
        /// </summary>
        private int pulse_Duration;
        private string converted_Pulse_Duration;
        private int pulse_Pulse_Min;
        private string converted_Pulse_Pulse_Min;
        private int pulse_Pulse_Max;
        private string converted_Pulse_Pulse_Max;
        private int pulse_Pulse_Average;
        private string converted_Pulse_Pulse_Average;
        private int pulse_RHR;
        private string converted_Pulse_RHR;
        private string comment;
        /// <summary>
        /// This field and includeInGraph are strings rather than bool, so any text is accepted and
        /// its meaning is left to the reading code.
        /// </summary>
        private string imageForIsManually;
        private string includeInGraph;

        /// <summary>
        /// The property name differs from its field name, so code that binds by name must use
        /// strMeasurementDate.
        /// </summary>
        public string strMeasurementDate { get => measurementDateString; set => measurementDateString = value; }
        public DateTime MeasurementDate { get => measurementDate; set => measurementDate = value; }
        public string Converted_Date { get => converted_Date; set => converted_Date = value; }
        public DateTime Pulse_Start_time { get => pulse_Start_time; set => pulse_Start_time = value; }
        public string Converted_Pulse_Start_time { get => converted_Pulse_Start_time; set => converted_Pulse_Start_time = value; }
        public DateTime Pulse_End_time { get => pulse_End_time; set => pulse_End_time = value; }
        public string Converted_Pulse_End_time { get => converted_Pulse_End_time; set => converted_Pulse_End_time = value; }
        public int Pulse_Duration { get => pulse_Duration; set => pulse_Duration = value; }
        public string Converted_Pulse_Duration { get => converted_Pulse_Duration; set => converted_Pulse_Duration = value; }
        public int Pulse_Pulse_Min { get => pulse_Pulse_Min; set => pulse_Pulse_Min = value; }
        public string Converted_Pulse_Pulse_Min { get => converted_Pulse_Pulse_Min; set => converted_Pulse_Pulse_Min = value; }
        public int Pulse_Pulse_Max { get => pulse_Pulse_Max; set => pulse_Pulse_Max = value; }
        public string Converted_Pulse_Pulse_Max { get => converted_Pulse_Pulse_Max; set => converted_Pulse_Pulse_Max = value; }
        public int Pulse_Pulse_Average { get => pulse_Pulse_Average; set => pulse_Pulse_Average = value; }
        public string Converted_Pulse_Pulse_Average { get => converted_Pulse_Pulse_Average; set => converted_Pulse_Pulse_Average = value; }
        public int Pulse_RHR { get => pulse_RHR; set => pulse_RHR = value; }
        public string Converted_Pulse_RHR { get => converted_Pulse_RHR; set => converted_Pulse_RHR = value; }
        public string Comment { get => comment; set => comment = value; }
        public string ImageForIsManually { get => imageForIsManually; set => imageForIsManually = value; }
        public string IncludeInGraph { get => includeInGraph; set => includeInGraph = value; }

        /// <summary>
        /// Leaves every field at its default: strings null, ints 0, DateTimes DateTime.MinValue.
        /// </summary>
        public PDFExportPulseMeasurementData() { }
    }
}
