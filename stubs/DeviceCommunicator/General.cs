// Plain stand-in for the device communication library: its general enums; no device is ever connected.
namespace Evmeria.DeviceCommunicator.SupportLib.Entity.General
{
    /// <summary>
    /// The connection states, given as the program's own values, since an observation's
    /// status is both stored in the program's enum and compared with these.
    /// </summary>
    public static class ConnectionStatus
    {
        public const MilaBex.Core.Enums.ConnectionStatus Success = MilaBex.Core.Enums.ConnectionStatus.Success;
    }

    /// <summary>
    /// Gender stored in a scale's user profile.
    /// </summary>
    public enum Gender
    {
        Male,
        Female
    }

    /// <summary>
    /// Weight unit a scale reports in.
    /// </summary>
    public enum Unit
    {
        Kg,
        Lb,
        St
    }

    /// <summary>
    /// Meal marking of a glucose reading.
    /// </summary>
    public enum MeasurementType
    {
        BloodGlucoseRegularMeasure,
        BloodGlucoseAfterMealMeasure,
        BloodGlucoseFastingMeasure
    }
}
