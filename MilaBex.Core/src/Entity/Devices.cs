/*
 * Device record derived from DeviceClasses that adds its own id, name, supported-user count, image
 * name, unit, unit display text and a nullable PC-device flag. It redeclares DeviceClassId,
 * Sequence, CreatedDate and IsDeleted with new, so each of these has two independent stores, and
 * the one that is read depends on the static type of the reference.
 */
using System;

namespace MilaBex.Core.Entity
{
    public class Devices : DeviceClasses
    {
        private int _deviceId;
        public int DeviceId
        {
            get { return _deviceId; }
            set { _deviceId = value; }
        }

        private int? _deviceClassId;
        /// <summary>
        /// This hides the base int DeviceClassId with a nullable one. Code holding a DeviceClasses
        /// reference still sees the base value, which is 0 unless it is set through that type.
        /// </summary>
        public new int? DeviceClassId
        {
            get { return _deviceClassId; }
            set { _deviceClassId = value; }
        }

        private string _deviceName;
        public string DeviceName
        {
            get { return _deviceName; }
            set { _deviceName = value; }
        }

        private int _noOfUserSupported;
        public int NoOfUserSupported
        {
            get { return _noOfUserSupported; }
            set { _noOfUserSupported = value; }
        }

        private int _sequence;
        public new int Sequence
        {
            get { return _sequence; }
            set { _sequence = value; }
        }

        private string _imageName;
        public string ImageName
        {
            get { return _imageName; }
            set { _imageName = value; }
        }

        private DateTime? _createdDate;
        public new DateTime? CreatedDate
        {
            get { return _createdDate; }
            set { _createdDate = value; }
        }

        private bool _isDeleted;
        public new bool IsDeleted
        {
            get { return _isDeleted; }
            set { _isDeleted = value; }
        }

        private string _unit;
        public string Unit
        {
            get { return _unit; }
            set { _unit = value; }
        }

        private string _unitDisplayText;
        public string UnitDisplayText
        {
            get { return _unitDisplayText; }
            set { _unitDisplayText = value; }
        }
        private bool? _isPCDevice;
        public bool? IsPCDevice
        {
            get { return _isPCDevice; }
            set { _isPCDevice = value; }
        }

        /// <summary>
        /// Every field is left at its type default, and the base copy constructor is not reused
        /// here.
        /// </summary>
        public Devices()
        {
        }
    }
}
