using System;

namespace MilaBex.Core.Entity
{
    /// <summary>
    /// Class corresponding to the UserWHRManagement table.
    /// </summary>
    public class UserWHRManagement
    {
        #region Local Members

        /// <summary>
        /// Store User WHR Id
        /// </summary>
        int _userWHRId;

        /// <summary>
        /// Store Patient Id
        /// </summary>
        int _patientId;

        /// <summary>
        /// Store Measurement Date
        /// </summary>
        DateTime _measurementDate;

        /// <summary>
        /// Store Measurement Date String
        /// </summary>
        string _measurementDateString;

        /// <summary>
        /// Store Waist Circumference In Cm
        /// </summary>
        decimal _waistCircumferenceCm;

        /// <summary>
        /// Store Waist Circumference in Inches
        /// </summary>
        decimal _waistCircumferenceInches;

        /// <summary>
        /// Store Waist Circumference Display String
        /// </summary>
        string _waistCircumferenceDisplayString;

        /// <summary>
        /// Store Hip Circumference in cm
        /// </summary>
        decimal _hipCircumferenceCm;

        /// <summary>
        /// Store Hip Circumference In Inches
        /// </summary>
        decimal _hipCircumferenceInches;

        /// <summary>
        /// Store Hip Circumference Display String
        /// </summary>
        string _hipCircumferenceDisplayString;

        /// <summary>
        /// Store WHR
        /// </summary>
        decimal _whr;

        /// <summary>
        /// Store WHRString
        /// </summary>
        string _whrString;

        /// <summary>
        /// Store Any Related Comment
        /// </summary>
        string _comment;

        /// <summary>
        /// Store Created Date
        /// </summary>
        DateTime? _createdDate;

        /// <summary>
        /// Store Updated Date
        /// </summary>
        DateTime? _updatedDate;

        /// <summary>
        /// Store Revision
        /// </summary>
        int _revision;

        /// <summary>
        /// Store Deleted Date
        /// </summary>
        DateTime? _deletedDate;

        /// <summary>
        /// Store if the WHR is deleted
        /// </summary>
        bool _isDeleted;

        /// <summary>
        /// Store if the WHR is checked?
        /// </summary>
        bool _isChecked;

        /// <summary>
        /// Store if the WHR is add mode?
        /// </summary>
        bool _isAddMode;

        /// <summary>
        /// Store Measurement Time Without Date
        /// </summary>
        DateTime? _measurementTime;

        /// <summary>
        /// Store Measurement Time With Date
        /// </summary>
        DateTime? _measurementTimeWithDate;

        /// <summary>
        /// Store Measurement Time String
        /// </summary>
        string _measurementTimeString;

        /// <summary>
        /// Store Global Time
        /// </summary>
        DateTime? _globalTime;

        /// <summary>
        /// Store Source Operation Guid
        /// </summary>
        Guid _oldRecordIdentifier;

        /// <summary>
        /// Store Revision Count
        /// </summary>
        int _revisionCount;

        /// <summary>
        /// Store if new WHR
        /// </summary>
        bool _isNewRecord;

        /// <summary>
        /// Store Source
        /// </summary>
        string _source;

        /// <summary>
        /// Store Updated source
        /// </summary>
        string _updatedSource;


        #endregion

        #region Public Methods

        /// <summary>
        /// Sets and gets the User WHR Id
        /// </summary>
        public int UserWHRId
        {
            get { return _userWHRId; }
            set { _userWHRId = value; }
        }

        /// <summary>
        /// Sets and gets the Patient Id
        /// </summary>
        public int PatientId
        {
            get { return _patientId; }
            set { _patientId = value; }
        }

        /// <summary>
        /// Sets and gets the Measurement Date
        /// </summary>
        public DateTime MeasurementDate
        {
            // Non-nullable, so an unset measurement date reads back as DateTime.MinValue.
            // MeasurementTime and MeasurementTimeWithDate stay null when unset.
            get { return _measurementDate; }
            set { _measurementDate = value; }
        }

        /// <summary>
        /// Sets and gets the Measurement Date String
        /// </summary>
        public string MeasurementDateString
        {
            // Separate from MeasurementDate and not updated when that date changes.
            get { return _measurementDateString; }
            set { _measurementDateString = value; }
        }

        /// <summary>
        /// Sets and gets the Waist Circumference In Cm
        /// </summary>
        public decimal WaistCircumferenceCm
        {
            // No conversion to inches happens here. The centimetre, inch and display fields must
            // be set together to agree.
            get { return _waistCircumferenceCm; }
            set { _waistCircumferenceCm = value; }
        }

        /// <summary>
        /// Sets and gets the Waist Circumference In Inches
        /// </summary>
        public decimal WaistCircumferenceInches
        {
            get { return _waistCircumferenceInches; }
            set { _waistCircumferenceInches = value; }
        }

        /// <summary>
        /// Sets and gets the Waist Circumference Display String
        /// </summary>
        public string WaistCircumferenceDisplayString
        {
            get { return _waistCircumferenceDisplayString; }
            set { _waistCircumferenceDisplayString = value; }
        }

        /// <summary>
        /// Sets and gets the Hip Circumference In Cm
        /// </summary>
        public decimal HipCircumferenceCm
        {
            // Same rule as the waist: centimetres, inches and display string are independent. A
            // zero hip value is accepted as it is.
            get { return _hipCircumferenceCm; }
            set { _hipCircumferenceCm = value; }
        }

        /// <summary>
        /// Sets and gets the Hip Circumference In Inches
        /// </summary>
        public decimal HipCircumferenceInches
        {
            get { return _hipCircumferenceInches; }
            set { _hipCircumferenceInches = value; }
        }

        /// <summary>
        /// Sets and gets the Hip Circumference Display String
        /// </summary>
        public string HipCircumferenceDisplayString
        {
            get { return _hipCircumferenceDisplayString; }
            set { _hipCircumferenceDisplayString = value; }
        }

        /// <summary>
        /// Sets and gets the WHR
        /// </summary>
        public decimal WHR
        {
            // Stored as given and not recomputed from the waist and hip values. After either
            // circumference changes, this must be set again to match; for example, a waist of 80
            // cm over a hip of 100 cm gives 0.80.
            get { return _whr; }
            set { _whr = value; }
        }

        /// <summary>
        /// Sets and gets the WHRString
        /// </summary>
        public string WHRString
        {
            // Not formatted from WHR; the number and its string are assigned separately.
            get { return _whrString; }
            set { _whrString = value; }
        }

        /// <summary>
        /// Sets and gets Any Related Comment
        /// </summary>
        public string Comment
        {
            get { return _comment; }
            set { _comment = value; }
        }

        /// <summary>
        /// Sets and gets the Created Date
        /// </summary>
        public DateTime? CreatedDate
        {
            get { return _createdDate; }
            set { _createdDate = value; }
        }

        /// <summary>
        /// Sets and gets the Updated Date
        /// </summary>
        public DateTime? UpdatedDate
        {
            get { return _updatedDate; }
            set { _updatedDate = value; }
        }

        /// <summary>
        /// Sets and gets the Revision
        /// </summary>
        public int Revision
        {
            // Revision and RevisionCount are separate fields, and no setter here increments either
            // one.
            get { return _revision; }
            set { _revision = value; }
        }

        /// <summary>
        /// Sets and gets the Deleted Date
        /// </summary>
        public DateTime? DeletedDate
        {
            get { return _deletedDate; }
            set { _deletedDate = value; }
        }

        /// <summary>
        /// Sets and gets if the WHR is deleted
        /// </summary>
        public bool IsDeleted
        {
            // Setting the flag stamps no DeletedDate, and setting DeletedDate leaves the flag as
            // it was.
            get { return _isDeleted; }
            set { _isDeleted = value; }
        }

        /// <summary>
        /// Sets and gets if the WHR is checked?
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; }
        }

        /// <summary>
        /// Sets and gets if the WHR is add mode?
        /// </summary>
        public bool IsAddMode
        {
            get { return _isAddMode; }
            set { _isAddMode = value; }
        }

        /// <summary>
        /// Sets and gets the Measurement Time Without Date
        /// </summary>
        public DateTime? MeasurementTime
        {
            // Held apart from MeasurementDate and MeasurementTimeWithDate. Nothing here combines
            // them or checks them against each other.
            get { return _measurementTime; }
            set { _measurementTime = value; }
        }

        /// <summary>
        /// Sets and gets the Measurement Time With Date
        /// </summary>
        public DateTime? MeasurementTimeWithDate
        {
            get { return _measurementTimeWithDate; }
            set { _measurementTimeWithDate = value; }
        }

        /// <summary>
        /// Sets and gets the Measurement Time String
        /// </summary>
        public string MeasurementTimeString
        {
            // Not formatted from MeasurementTime; it changes only when assigned.
            get { return _measurementTimeString; }
            set { _measurementTimeString = value; }
        }

        /// <summary>
        /// Sets and gets the Global Time
        /// </summary>
        public DateTime? GlobalTime
        {
            get { return _globalTime; }
            set { _globalTime = value; }
        }

        /// <summary>
        /// Sets and gets the Source Operation Guid
        /// </summary>
        public Guid OldRecordIdentifier
        {
            // A Guid rather than a Guid?, so it can never be null.
            get { return _oldRecordIdentifier; }
            set { _oldRecordIdentifier = value; }
        }

        /// <summary>
        /// Sets and gets the Revision Count
        /// </summary>
        public int RevisionCount
        {
            get { return _revisionCount; }
            set { _revisionCount = value; }
        }

        /// <summary>
        /// Sets and gets if new WHR
        /// </summary>
        public bool IsNewRecord
        {
            // Not linked to UserWHRId or IsAddMode; each is set on its own.
            get { return _isNewRecord; }
            set { _isNewRecord = value; }
        }

        /// <summary>
        /// Sets and gets Source
        /// </summary>
        public string Source
        {
            // Source and UpdatedSource are free text stored as given, with null or empty values
            // kept.
            get { return _source; }
            set { _source = value; }
        }

        /// <summary>
        /// Sets and gets Updated source
        /// </summary>
        public string UpdatedSource
        {
            get { return _updatedSource; }
            set { _updatedSource = value; }
        }

        #endregion
    }
}
