using System;

namespace MilaBex.Core.Entity
{
    /// <summary>
    /// Holds one user profile as read from a scale device. Every property is plain storage with no
    /// checks or conversions.
    /// </summary>
    public class UserDetailsFromDevice
    {
        #region Local Members

        /// <summary>
        /// Store User Id
        /// </summary>
        int _userId;

        /// <summary>
        /// Store User Initials
        /// </summary>
        string _userInitials;

        /// <summary>
        /// Store Birthday
        /// </summary>
        DateTime? _birthday;

        /// <summary>
        /// Store Gender
        /// </summary>
        int _gender;

        /// <summary>
        /// Store Height
        /// </summary>
        decimal _height;

        /// <summary>
        /// Store Activity Level
        /// </summary>
        int _activityLevel;

        /// <summary>
        /// Store  Target Weight
        /// </summary>
        decimal _targetWeight;

        /// <summary>
        /// Store  No Of Observations
        /// </summary>
        int _noOfObservations;

        /// <summary>
        /// Store  Remaining Observations
        /// </summary>
        int _remainingObservations;
        /// <summary>
        /// Store  Profile Info Id
        /// </summary>
        int _scaleDeviceProfileInfoId;

        /// <summary>
        /// Store Created Date
        /// </summary>
        DateTime? _createdDate;

        #endregion

        #region Public Methods

        /// <summary>
        /// Sets and gets User Id
        /// </summary>
        public int UserID
        {
            get { return _userId; }
            set { _userId = value; }
        }

        /// <summary>
        /// Sets and gets User Initials
        /// </summary>
        public string UserInitials
        {
            get { return _userInitials; }
            set { _userInitials = value; }
        }

        /// <summary>
        /// Sets and gets Birthday
        /// </summary>
        public DateTime? Birthday
        {
            // Nullable, so a profile can come without a birthday.
            get { return _birthday; }
            set { _birthday = value; }
        }

        /// <summary>
        /// Sets and gets Gender
        /// </summary>
        public int Gender
        {
            // Stored as a raw int. This class gives the values no meaning and accepts any number.
            get { return _gender; }
            set { _gender = value; }
        }

        /// <summary>
        /// Sets and gets Height
        /// </summary>
        public decimal Height
        {
            get { return _height; }
            set { _height = value; }
        }

        /// <summary>
        /// Sets and gets Activity Level
        /// </summary>
        public int ActivityLevel
        {
            // A raw int like Gender, with no range enforced.
            get { return _activityLevel; }
            set { _activityLevel = value; }
        }

        /// <summary>
        /// Sets and gets Target Weight
        /// </summary>
        public decimal TargetWeight
        {
            // A single decimal with no separate kilogram and pound fields, unlike
            // UserTargetWeight. Its unit is not fixed here.
            get { return _targetWeight; }
            set { _targetWeight = value; }
        }

        /// <summary>
        /// Sets and gets No Of Observations
        /// </summary>
        public int NoOfObservations
        {
            get { return _noOfObservations; }
            set { _noOfObservations = value; }
        }

        /// <summary>
        /// Sets and gets Remaining Observations
        /// </summary>
        public int RemainingObservations
        {
            // Not kept in step with NoOfObservations. Nothing here stops it from exceeding the
            // total or going negative.
            get { return _remainingObservations; }
            set { _remainingObservations = value; }
        }

        /// <summary>
        /// Sets and gets Profile Info Id
        /// </summary>
        public int ScaleDeviceProfileInfoId
        {
            get { return _scaleDeviceProfileInfoId; }
            set { _scaleDeviceProfileInfoId = value; }
        }

        /// <summary>
        /// Sets and gets Created Date
        /// </summary>
        public DateTime? CreatedDate
        {
            get { return _createdDate; }
            set { _createdDate = value; }
        }

        #endregion
    }
}
