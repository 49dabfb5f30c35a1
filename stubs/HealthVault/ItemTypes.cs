// Stand-in for the HealthVault SDK's item types: plain data classes holding what the program
// puts in them. The type ids are this stand-in's own.
using System;
using System.Collections.Generic;

namespace Microsoft.Health.ItemTypes
{
    public class Weight : HealthRecordItem
    {
        public static readonly Guid TypeId = new Guid("4ed0c560-b11e-4f2a-b738-90092f601c53");

        public WeightValue Value { get; set; }
    }

    public class BloodPressure : HealthRecordItem
    {
        public static readonly Guid TypeId = new Guid("7e5bdfaa-d307-41f2-b05b-f5e0213520cb");

        public HealthServiceDateTime When { get; set; }

        public int Systolic { get; set; }

        public int Diastolic { get; set; }

        public int? Pulse { get; set; }

        public bool? IrregularHeartbeatDetected { get; set; }
    }

    public class BloodGlucose : HealthRecordItem
    {
        public static readonly Guid TypeId = new Guid("81d5a1cd-02a6-4756-9ca1-9a89f1ba7320");

        public BloodGlucose()
        {
            this.When = new HealthServiceDateTime();
        }

        public HealthServiceDateTime When { get; set; }

        public BloodGlucoseMeasurement Value { get; set; }

        public CodableValue GlucoseMeasurementType { get; set; }

        public CodableValue MeasurementContext { get; set; }

        public Normalcy? ReadingNormalcy { get; set; }

        public bool? IsControlTest { get; set; }

        public bool? OutsideOperatingTemperature { get; set; }
    }

    public class BodyComposition : HealthRecordItem
    {
        public static readonly Guid TypeId = new Guid("3cbbcb68-b175-4aef-827d-5db5f62328d3");

        public ApproximateDateTime When { get; set; }

        public CodableValue MeasurementName { get; set; }

        public CodableValue MeasurementMethod { get; set; }

        public BodyCompositionValue Value { get; set; }
    }

    public class Medication : HealthRecordItem
    {
        public static readonly Guid TypeId = new Guid("df5a4da7-8263-4610-a10e-3a00aa47d5f0");

        public CodableValue Name { get; set; }

        public GeneralMeasurement Strength { get; set; }

        public GeneralMeasurement Dose { get; set; }

        public GeneralMeasurement Frequency { get; set; }

        public CodableValue Route { get; set; }

        public CodableValue Indication { get; set; }
    }

    public class Exercise : HealthRecordItem
    {
        public static readonly Guid TypeId = new Guid("67601408-48d1-4e26-8e4b-53c98d08e6d2");

        public ApproximateDateTime When { get; set; }

        public string Title { get; set; }

        public CodableValue Activity { get; set; }

        public Length Distance { get; set; }

        /// <summary>
        /// In minutes; null when not given.
        /// </summary>
        public double? Duration { get; set; }
    }

    public enum Normalcy
    {
        Normal
    }

    public class HealthServiceDate
    {
        public HealthServiceDate(int year, int month, int day)
        {
            this.Year = year;
            this.Month = month;
            this.Day = day;
        }

        public int Year { get; set; }

        public int Month { get; set; }

        public int Day { get; set; }
    }

    public class HealthServiceDateTime
    {
        public HealthServiceDateTime()
        {
        }

        public HealthServiceDateTime(HealthServiceDate date, ApproximateTime time)
        {
            this.Date = date;
            this.Time = time;
        }

        public HealthServiceDate Date { get; set; }

        public ApproximateTime Time { get; set; }
    }

    public class ApproximateDate
    {
        public ApproximateDate(int year, int month, int day)
        {
            this.Year = year;
            this.Month = month;
            this.Day = day;
        }

        public int Year { get; set; }

        public int Month { get; set; }

        public int Day { get; set; }
    }

    /// <summary>
    /// A time of day whose seconds may be left out.
    /// </summary>
    public class ApproximateTime
    {
        public ApproximateTime(int hour, int minute, int second)
        {
            this.Hour = hour;
            this.Minute = minute;
            this.Second = second;
        }

        public int Hour { get; set; }

        public int Minute { get; set; }

        public int? Second { get; set; }
    }

    /// <summary>
    /// A date with or without a time of day.
    /// </summary>
    public class ApproximateDateTime
    {
        public ApproximateDateTime(ApproximateDate date)
        {
            this.ApproximateDate = date;
        }

        public ApproximateDateTime(ApproximateDate date, ApproximateTime time) : this(date)
        {
            this.ApproximateTime = time;
        }

        public ApproximateDate ApproximateDate { get; set; }

        public ApproximateTime ApproximateTime { get; set; }
    }

    /// <summary>
    /// One code from a named vocabulary.
    /// </summary>
    public class CodedValue
    {
        public string Value { get; set; }

        public string Family { get; set; }

        public string VocabularyName { get; set; }

        public string Version { get; set; }
    }

    /// <summary>
    /// Free text.
    /// </summary>
    public class CodableValue
    {
        public CodableValue(string text)
        {
            this.Text = text;
        }

        public CodableValue(string text, CodedValue code) : this(text)
        {
        }

        public string Text { get; set; }

        public override string ToString()
        {
            return this.Text;
        }
    }

    /// <summary>
    /// A value as shown to the person, with its units.
    /// </summary>
    public class DisplayValue
    {
        public DisplayValue()
        {
        }

        public DisplayValue(double value, string units)
        {
            this.Value = value;
            this.Units = units;
        }

        public double Value { get; set; }

        public string Units { get; set; }

        public string UnitsCode { get; set; }
    }

    public class WeightValue
    {
        public WeightValue(double kilograms)
        {
            this.Kilograms = kilograms;
        }

        public WeightValue(double kilograms, DisplayValue displayValue) : this(kilograms)
        {
            this.DisplayValue = displayValue;
        }

        public double Kilograms { get; set; }

        public DisplayValue DisplayValue { get; set; }
    }

    public class Length
    {
        public Length(double meters, DisplayValue displayValue)
        {
            this.Value = meters;
            this.DisplayValue = displayValue;
        }

        /// <summary>
        /// In meters.
        /// </summary>
        public double Value { get; set; }

        public DisplayValue DisplayValue { get; set; }
    }

    public class BodyCompositionValue
    {
        public WeightValue MassValue { get; set; }

        /// <summary>
        /// A fraction: 0.235 is 23.5 percent.
        /// </summary>
        public double? PercentValue { get; set; }
    }

    public class BloodGlucoseMeasurement
    {
        public double Value { get; set; }

        public DisplayValue DisplayValue { get; set; }
    }

    /// <summary>
    /// A measurement's structured values.
    /// </summary>
    public class GeneralMeasurement
    {
        public GeneralMeasurement(string display)
        {
            this.Structured = new List<StructuredMeasurement>();
        }

        public List<StructuredMeasurement> Structured { get; private set; }
    }

    public class StructuredMeasurement
    {
        public double Value { get; set; }

        public CodableValue Units { get; set; }
    }
}
