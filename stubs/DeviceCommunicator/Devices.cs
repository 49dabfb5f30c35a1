// Plain stand-in for the device communication library: the device readers; no device is ever connected.
using MilaBex.Core;
using Evmeria.DeviceCommunicator.SupportLib.Entity;

namespace Evmeria.DeviceCommunicator.SupportLib.Devices
{
    /// <summary>
    /// A device model. Some models are called with the stored transfer port and some without.
    /// </summary>
    public class Device<T> where T : DeviceObservation, new()
    {
        /// <summary>
        /// No device is ever connected here.
        /// </summary>
        public bool CheckIfDeviceIsConnected(string port = null)
        {
            return false;
        }

        /// <summary>
        /// Reports that no device is connected.
        /// </summary>
        public T ReadData(string port = null)
        {
            return new T { ConnectionStatus = Enums.ConnectionStatus.Failure, ConnectionErrorCode = Enums.ConnectionErrorCode.NoDeviceDetected };
        }
    }
}

namespace Evmeria.DeviceCommunicator.SupportLib.Devices.BloodPressure
{
    public class BM47 : Device<BloodPressureObservation> { }
    public class BM55 : Device<BloodPressureObservation> { }
    public class BM58 : Device<BloodPressureObservation> { }
    public class BM65 : Device<BloodPressureObservation> { }
    public class BM70 : Device<BloodPressureObservation> { }
    public class BM75 : Device<BloodPressureObservation> { }
    public class BM85 : Device<BloodPressureObservation> { }
    public class BC58 : Device<BloodPressureObservation> { }
    public class BC80 : Device<BloodPressureObservation> { }
}

namespace Evmeria.DeviceCommunicator.SupportLib.Devices.DiagnosticScale
{
    public class BF100 : Device<DiagnosticScaleObservation> { }
    public class BF105 : Device<DiagnosticScaleObservation> { }
    public class BF480 : Device<DiagnosticScaleObservation> { }
    public class BG64 : Device<DiagnosticScaleObservation> { }
}

namespace Evmeria.DeviceCommunicator.SupportLib.Devices.BloodGlucose
{
    public class GL32 : Device<BloodGlucoseObservation> { }
    public class GL40 : Device<BloodGlucoseObservation> { }
    public class GL43 : Device<BloodGlucoseObservation> { }
    public class GL44 : Device<BloodGlucoseObservation> { }
    public class GL50 : Device<BloodGlucoseObservation> { }
    public class GL50Evo : Device<BloodGlucoseObservation> { }
}

namespace Evmeria.DeviceCommunicator.SupportLib.Devices.ActivitySensor
{
    public class AS50 : Device<ActivitySensorObservation> { }
}
