// Plain stand-in for the device communication library: the readings a device sends; no device is ever connected.
using System;
using Evmeria.DeviceCommunicator.SupportLib.Entity.General;

namespace Evmeria.DeviceCommunicator.SupportLib.Measure
{
    /// <summary>
    /// One blood pressure reading: Date holds the day, Time the clock time.
    /// </summary>
    public class BloodPressure
    {
        public DateTime Date { get; set; }

        public DateTime Time { get; set; }

        public int Systolic { get; set; }

        public int Diastolic { get; set; }

        public int Pulse { get; set; }

        public bool IsRegularHeartbitDetacted { get; set; }

        public bool IsValidSittingPossition { get; set; }
    }

    /// <summary>
    /// One scale reading.
    /// </summary>
    public class DiagnosticScale
    {
        public DateTime Date { get; set; }

        public DateTime Time { get; set; }

        public decimal WeightInKG { get; set; }

        public decimal WeightInLb { get; set; }

        public decimal WeightInSt { get; set; }

        public decimal BodyFat { get; set; }

        public decimal UpperBodyFat { get; set; }

        public decimal LowerBodyFat { get; set; }

        public decimal Water { get; set; }

        public decimal Muscles { get; set; }

        public decimal UpperBodyMuscles { get; set; }

        public decimal LowerBodyMuscles { get; set; }

        public decimal BonesInKG { get; set; }

        public decimal BonesInLb { get; set; }

        public decimal BonesInSt { get; set; }

        public int AMR { get; set; }

        public int BMR { get; set; }
    }

    /// <summary>
    /// One glucose reading.
    /// </summary>
    public class BloodGlucose
    {
        public DateTime Date { get; set; }

        public DateTime Time { get; set; }

        public int SugarInmgdL { get; set; }

        public decimal SugarInmmolL { get; set; }

        public string SerialNumber { get; set; }

        public MeasurementType MeasurementType { get; set; }
    }

    /// <summary>
    /// One day of an activity sensor; DailyKKcal is sent multiplied by 100.
    /// </summary>
    public class ActivitySensorDailyRecord
    {
        public DateTime Date { get; set; }

        public int DailyKKcal { get; set; }

        public double FatBurnt { get; set; }

        public int WalkStride { get; set; }

        public int RunStride { get; set; }

        public int SmileLevel { get; set; }
    }

    /// <summary>
    /// One hour of an activity sensor.
    /// </summary>
    public class ActivitySensorHourlyRecord
    {
        public DateTime Date { get; set; }

        public int hourNo { get; set; }

        public int TotalActivityTime { get; set; }

        public int AreobicActivityTime { get; set; }

        public int StepsWalk { get; set; }

        public int StepsRun { get; set; }
    }
}
