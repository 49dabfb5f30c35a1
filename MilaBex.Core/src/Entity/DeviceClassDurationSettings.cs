/*
 * Plain data record that links a patient and a device class to a duration string with optional
 * start and end times. It also carries bookkeeping values: created, updated and deleted dates, a
 * revision number and a separate revision count, a deletion flag, a global time, a new-record flag
 * with a Guid for the earlier record, and two source strings. Every property only stores and
 * returns its backing field, with no validation or defaults beyond those of the type itself.
 */
using System;

namespace MilaBex.Core.Entity
{
    public class DeviceClassDurationSettings
    {
        #region Properties
        private int _deviceClassDurationSettingID;
        public int DeviceClassDurationSettingID
        {
            get { return _deviceClassDurationSettingID; }
            set { _deviceClassDurationSettingID = value; }
        }

        private int _patientId;
        public int PatientId
        {
            get { return _patientId; }
            set { _patientId = value; }
        }

        private int _deviceClassId;
        public int DeviceClassId
        {
            get { return _deviceClassId; }
            set { _deviceClassId = value; }
        }

        /// <summary>
        /// Duration is free text rather than a TimeSpan, so no format is enforced here, and
        /// StartTime and EndTime are not checked against it.
        /// </summary>
        private string _duration;
        public string Duration
        {
            get { return _duration; }
            set { _duration = value; }
        }

        private DateTime? _startTime;
        public DateTime? StartTime
        {
            get { return _startTime; }
            set { _startTime = value; }
        }

        private DateTime? _endTime;
        public DateTime? EndTime
        {
            get { return _endTime; }
            set { _endTime = value; }
        }

        private DateTime? _createdDate;
        public DateTime? CreatedDate
        {
            get { return _createdDate; }
            set { _createdDate = value; }
        }

        private DateTime? _updatedDate;
        public DateTime? UpdatedDate
        {
            get { return _updatedDate; }
            set { _updatedDate = value; }
        }

        private int _revision;
        public int Revision
        {
            get { return _revision; }
            set { _revision = value; }
        }

        private DateTime? _deletedDate;
        public DateTime? DeletedDate
        {
            get { return _deletedDate; }
            set { _deletedDate = value; }
        }

        /// <summary>
        /// IsDeleted is nullable, so a record can be neither marked deleted nor undeleted, and it
        /// is set independently of DeletedDate.
        /// </summary>
        private bool? _isDeleted;
        public bool? IsDeleted
        {
            get { return _isDeleted; }
            set { _isDeleted = value; }
        }

        private DateTime? _globalTime;
        public DateTime? GlobalTime
        {
            get { return _globalTime; }
            set { _globalTime = value; }
        }

        /// <summary>
        /// RevisionCount is an auto-property separate from Revision, so setting one leaves the
        /// other unchanged.
        /// </summary>
        public int RevisionCount { get; set; }

        private bool _isNewRecord;
        public bool IsNewRecord
        {
            get { return _isNewRecord; }
            set { _isNewRecord = value; }
        }

        private Guid _oldRecordIdentifier;
        public Guid OldRecordIdentifier
        {
            get { return _oldRecordIdentifier; }
            set { _oldRecordIdentifier = value; }
        }

        private string _Source;

        public string Source
        {
            get { return _Source; }
            set { _Source = value; }
        }

        /// <summary>
        /// UpdatedSource has its own backing field, so changing it does not alter Source.
        /// </summary>
        private string _UpdatedSource;

        public string UpdatedSource
        {
            get { return _UpdatedSource; }
            set { _UpdatedSource = value; }
        }


        #endregion
    }
}
