// Plain stand-in for the device communication library: what a read returns; no device is ever connected.
using System;
using System.Collections.Generic;
using MilaBex.Core;
using Evmeria.DeviceCommunicator.SupportLib.Entity.General;

namespace Evmeria.DeviceCommunicator.SupportLib.Entity
{
    /// <summary>
    /// Outcome of one read from a device.
    /// </summary>
    public class DeviceObservation
    {
        public Enums.ConnectionStatus ConnectionStatus { get; set; }

        public Enums.ConnectionErrorCode ConnectionErrorCode { get; set; }
    }

    /// <summary>
    /// Blood pressure readings per user on the device.
    /// </summary>
    public class BloodPressureObservation : DeviceObservation
    {
        public Dictionary<int, List<Measure.BloodPressure>> AllObservations { get; set; }

        public string dataTransferPort { get; set; }
    }

    /// <summary>
    /// Scale readings and stored profiles per user on the device.
    /// </summary>
    public class DiagnosticScaleObservation : DeviceObservation
    {
        public Dictionary<int, List<Measure.DiagnosticScale>> AllObservations { get; set; }

        public Dictionary<int, ScaleUserInfo> UserDetails { get; set; }

        public string DeviceName { get; set; } = string.Empty;

        public Unit Unit { get; set; }
    }

    /// <summary>
    /// A user profile stored on a scale.
    /// </summary>
    public class ScaleUserInfo
    {
        public string UserInitials { get; set; }

        public int ActivityLevel { get; set; }

        public DateTime? Birthday { get; set; }

        public Gender Gender { get; set; }

        public int Height { get; set; }

        public double TargetWeight { get; set; }

        public int NoOfObservations { get; set; }

        public int RemainingObservations { get; set; }
    }

    /// <summary>
    /// Glucose readings per user on the device.
    /// </summary>
    public class BloodGlucoseObservation : DeviceObservation
    {
        public Dictionary<int, List<Measure.BloodGlucose>> AllObservations { get; set; }
    }

    /// <summary>
    /// Daily and hourly records of an activity sensor.
    /// </summary>
    public class ActivitySensorObservation : DeviceObservation
    {
        public List<Measure.ActivitySensorDailyRecord> AllDailyObservations { get; set; }

        public List<Measure.ActivitySensorHourlyRecord> AllHourlyObservations { get; set; }
    }
}
