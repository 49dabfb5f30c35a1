/*
 * Carries the outcome of a device data transfer: connection status and error code, device class,
 * and lists of blood pressure, glucose, scale and AS measurements, plus a scale device name.
 */
using System.Collections.Generic;

namespace MilaBex.Core.Entity
{
    public class DataTransferDetails
    {
        public Enums.ConnectionStatus connStatus;
        public Enums.ConnectionErrorCode connErrorCode;
        public List<AllUsersBloodPresureTransferedData> BPTransferedDataForAllUsers;
        public Enums.DeviceClassName deviceClassName;
        public List<GlucoseMeasurement> glucoseMeasurementList;
        public List<AllUsersScaleTransferedData> ScaleTransferedDataForAllUsers;
        public List<ASMeasurements> ASMeasurementList;
        public string ScaleDeviceName;
    }
}
