/*
 * Plain data holders for devices, roles, account login, e-mail and profile-picture records, and
 * PDF activity export rows. Each class keeps private backing fields behind public get/set
 * properties that store and return values unchanged, with no validation or links between fields.
 * The one exception is PDFExportActivityMasterMeasurementData. Its two distance-display properties
 * read the app-wide GeneralDeclaration settings and culture each time they are read, so their text
 * can change when those globals change. No other state is shared, and no call order is needed
 * beyond assigning a value before reading it.
 */
using System;
using System.Collections.Generic;



namespace MilaBex.Core.Entity
{
    #region UserDevices
    /// <summary>
    /// Device-assignment record built on Devices, with its own identifiers, audit dates, revision
    /// data and display fields. The parameterless constructor sets nothing, so value-type members
    /// start at their language defaults and strings and nullables start as null.
    /// </summary>
    public class UserDevices: Devices
    {
        private int _UserDeviceId;
        /// <summary>
        /// Nullable here, unlike the non-nullable PatientId in UserInRole and UserProfilePicture,
        /// so copying between them needs an explicit choice for the null case.
        /// </summary>
        private int? _PatientId;
        private int? _DeviceId;
        /// <summary>
        /// IsSelected and IsDefault are separate flags; nothing in this class stops both being true
        /// or both false.
        /// </summary>
        private bool _IsSelected;
        private bool _IsDefault;
        private int? _UserOnDevice;
        /// <summary>
        /// The three nullable audit dates are independent: setting UpdatedDate or DeletedDate does
        /// not touch CreatedDate.
        /// </summary>
        private DateTime? _CreatedDate;
        private DateTime? _UpdatedDate;
        private int? _Revision;
        /// <summary>
        /// IsDeleted and DeletedDate are not kept in step here; marking deleted leaves the date
        /// null unless the caller sets it too.
        /// </summary>
        private bool _IsDeleted;
        private DateTime? _DeletedDate;
        private string _UserOnDeviceDisplayText;
        private DateTime? _GlobalTime;
        /// <summary>
        /// A non-nullable count kept apart from the nullable Revision above; a fresh instance has
        /// Revision null but RevisionCount 0.
        /// </summary>
        private Int32 _RevisionCount;
        /// <summary>
        /// IsNewRecord and OldRecordIdentifier are independent; neither is set from the other.
        /// </summary>
        private bool _IsNewRecord;
        private Guid _OldRecordIdentifier;
        /// <summary>
        /// Duration is held as free text rather than a time span, so any arithmetic on it needs
        /// parsing by the caller.
        /// </summary>
        private string _DeviceDuration;
        private string _DeviceName;
        private string _DeviceUnit;
        private string _Source;
        private int? _UserDetectionLimits;
        private string _ScaleName;
        /// <summary>
        /// Nullable bool, so code reading it must handle three states: true, false and unset.
        /// </summary>
        private bool? _PowerSavingMode;
        private int? _Sequence;
        private string _UpdatedSource;
        public int UserDeviceId
        {
            get { return _UserDeviceId; }
            set { _UserDeviceId = value; }
        }
        public int? PatientId
        {
            get { return _PatientId; }
            set { _PatientId = value; }
        }
        public int? DeviceId
        {
            get { return _DeviceId; }
            set { _DeviceId = value; }
        }
        public bool IsSelected
        {
            get { return _IsSelected; }
            set { _IsSelected = value; }
        }
        public bool IsDefault
        {
            get { return _IsDefault; }
            set { _IsDefault = value; }
        }
        public int? UserOnDevice
        {
            get { return _UserOnDevice; }
            set { _UserOnDevice = value; }
        }
        public DateTime? CreatedDate
        {
            get { return _CreatedDate; }
            set { _CreatedDate = value; }
        }
        public DateTime? UpdatedDate
        {
            get { return _UpdatedDate; }
            set { _UpdatedDate = value; }
        }
        public int? Revision
        {
            get { return _Revision; }
            set { _Revision = value; }
        }
        public bool IsDeleted
        {
            get { return _IsDeleted; }
            set { _IsDeleted = value; }
        }
        public DateTime? DeletedDate
        {
            get { return _DeletedDate; }
            set { _DeletedDate = value; }
        }
        public string UserOnDeviceDisplayText
        {
            get { return _UserOnDeviceDisplayText; }
            set { _UserOnDeviceDisplayText = value; }
        }
        public DateTime? GlobalTime
        {
            get { return _GlobalTime; }
            set { _GlobalTime = value; }
        }
        public Int32 RevisionCount
        {
            get { return _RevisionCount; }
            set { _RevisionCount = value; }
        }
        public bool IsNewRecord
        {
            get { return _IsNewRecord; }
            set { _IsNewRecord = value; }
        }
        public Guid OldRecordIdentifier
        {
            get { return _OldRecordIdentifier; }
            set { _OldRecordIdentifier = value; }
        }
        public string DeviceDuration
        {
            get { return _DeviceDuration; }
            set { _DeviceDuration = value; }
        }
        public string DeviceName
        {
            get { return _DeviceName; }
            set { _DeviceName = value; }
        }
        public string DeviceUnit
        {
            get { return _DeviceUnit; }
            set { _DeviceUnit = value; }
        }
        public string Source
        {
            get { return _Source; }
            set { _Source = value; }
        }
        public int? UserDetectionLimits
        {
            get { return _UserDetectionLimits; }
            set { _UserDetectionLimits = value; }
        }
        public string ScaleName
        {
            get { return _ScaleName; }
            set { _ScaleName = value; }
        }
        public bool? PowerSavingMode
        {
            get { return _PowerSavingMode; }
            set { _PowerSavingMode = value; }
        }
        public int? Sequence
        {
            get { return _Sequence; }
            set { _Sequence = value; }
        }
        public string UpdatedSource
        {
            get { return _UpdatedSource; }
            set { _UpdatedSource = value; }
        }
        public UserDevices()
        {
        }
    }
    #endregion

    #region UserInRoles
    /// <summary>
    /// Links a patient to a role by id. All fields are value types, so an unset instance reports 0
    /// for both ids and false for IsSelected rather than null.
    /// </summary>
    public class UserInRole
    {
        private int _UserInRoleId;
        private int _PatientId;
        private int _RoleId;
        private bool _IsSelected;
        public int UserInRoleId
        {
            get { return _UserInRoleId; }
            set { _UserInRoleId = value; }
        }
        public int PatientId
        {
            get { return _PatientId; }
            set { _PatientId = value; }
        }
        public int RoleId
        {
            get { return _RoleId; }
            set { _RoleId = value; }
        }
        public bool IsSelected
        {
            get { return _IsSelected; }
            set { _IsSelected = value; }
        }
        public UserInRole()
        {
        }
    }
    #endregion

    #region HVRequiredField
    /// <summary>
    /// Groups a patient id with two Guid identifiers. Nothing here checks that they belong
    /// together.
    /// </summary>
    public class HVRequiredFields
    {
        private int _PatientId;
        private Guid _PersonId;
        private Guid _RecordId;
        public int PatientId
        {
            get { return _PatientId; }
            set { _PatientId = value; }
        }
        public Guid PersonId
        {
            get { return _PersonId; }
            set { _PersonId = value; }
        }
        public Guid RecordId
        {
            get { return _RecordId; }
            set { _RecordId = value; }
        }
        public HVRequiredFields()
        {
        }
    }
    #endregion

    #region Model for HVOnlineStorage
    /// <summary>
    /// Holds three connection strings exactly as assigned; no URL format is checked and each is
    /// null until set.
    /// </summary>
    public class HVOnlineStorage
    {
        private string _ApplicationId;
        private string _ShellURL;
        private string _HealthServiceURL;

        public string ApplicationId
        {
            get { return _ApplicationId; }
            set { _ApplicationId = value; }
        }
        public string ShellURL
        {
            get { return _ShellURL; }
            set { _ShellURL = value; }
        }
        public string HealthServiceURL
        {
            get { return _HealthServiceURL; }
            set { _HealthServiceURL = value; }
        }
        public HVOnlineStorage()
        {
        }
    }
    #endregion

    #region Client Call Details
    /// <summary>
    /// Carries login credentials, token data and a sync interval in one object. Expanded properties
    /// are written on single lines, but they behave the same as the expanded ones elsewhere in this
    /// file.
    /// </summary>
    public class ClientCallDetails
    {
        private string _Username;
        private string _Password;
        private Guid _FinalIdentifier;
        private string _LoginPlatform;
        /// <summary>
        /// CurrentAccessToken and AccessToken are separate values; assigning one leaves the other
        /// unchanged.
        /// </summary>
        private Guid _CurrentAccessToken;
        private string _userStatus;
        private Guid _AccessToken;
        /// <summary>
        /// A plain int with no unit or range enforced here; it is 0 until assigned.
        /// </summary>
        private int _SyncIntervalTime;
        /// <summary>
        /// Nullable, so "no expiry recorded" is distinct from any real date; DateTime.MinValue
        /// would not signal this.
        /// </summary>
        private DateTime? _AccessTokenExpirationDateTime;

        public string Username { get { return _Username; } set { _Username = value; } }
        public string Password { get { return _Password; } set { _Password = value; } }
        public Guid FinalIdentifier { get { return _FinalIdentifier; } set { _FinalIdentifier = value; } }
        public string LoginPlatform { get { return _LoginPlatform; } set { _LoginPlatform = value; } }
        public Guid CurrentAccessToken { get { return _CurrentAccessToken; } set { _CurrentAccessToken = value; } }
        /// <summary>
        /// Named with a lowercase first letter, unlike LoginAccessToken.UserStatus, so copying
        /// between the two classes by exact member name will not pair them.
        /// </summary>
        public string userStatus { get { return _userStatus; } set { _userStatus = value; } }
        public Guid AccessToken { get { return _AccessToken; } set { _AccessToken = value; } }
        public int SyncIntervalTime { get { return _SyncIntervalTime; } set { _SyncIntervalTime = value; } }
        public DateTime? AccessTokenExpirationDateTime
        {
            get { return _AccessTokenExpirationDateTime; }
            set { _AccessTokenExpirationDateTime = value; }
        }
        public ClientCallDetails()
        {
        }

    }
    #endregion

    #region LoginAccessToken
    /// <summary>
    /// Holds the same four token fields as ClientCallDetails, and the account's FinalIdentifier;
    /// nothing in either class copies values between them.
    /// </summary>
    public class LoginAccessToken
    {
        private Guid _AccessToken;
        private string _UserStatus;
        private int _SyncIntervalTime;
        private DateTime? _AccessTokenExpirationDateTime;
        private Guid _FinalIdentifier;
        public Guid AccessToken { get { return _AccessToken; } set { _AccessToken = value; } }
        /// <summary>
        /// The one member here without a matching field in ClientCallDetails' token group, though
        /// ClientCallDetails has its own FinalIdentifier.
        /// </summary>
        public Guid FinalIdentifier { get { return _FinalIdentifier; } set { _FinalIdentifier = value; } }
        public string UserStatus { get { return _UserStatus; } set { _UserStatus = value; } }
        public int SyncIntervalTime { get { return _SyncIntervalTime; } set { _SyncIntervalTime = value; } }
        public DateTime? AccessTokenExpirationDateTime
        {
            get { return _AccessTokenExpirationDateTime; }
            set { _AccessTokenExpirationDateTime = value; }
        }
        public LoginAccessToken()
        {
        }
    }
    #endregion

    #region ValidateUser
    /// <summary>
    /// Pairs an e-mail and password with a verification flag and a dictionary of AssociatedEmails
    /// entries. It has no constructor, so the dictionary stays null until assigned.
    /// </summary>
    public class ValidateUser
    {
        private String _Email;
        private String _Password;
        private Boolean _IsEmailVerified;
        /// <summary>
        /// Reading entries before assignment throws NullReferenceException. Whoever creates the
        /// dictionary picks the key comparer; one built without a comparer matches string keys
        /// case-sensitively.
        /// </summary>
        private Dictionary<String, AssociatedEmails> _AssociatedEmails;

        public String Email
        {
            get { return _Email; }
            set { _Email = value; }
        }

        public String Password
        {
            get { return _Password; }
            set { _Password = value; }
        }

        public bool IsEmailVerified
        {
            get { return _IsEmailVerified; }
            set { _IsEmailVerified = value; }
        }

        public Dictionary<String, AssociatedEmails> AssociatedEmails
        {
            get { return _AssociatedEmails; }
            set { _AssociatedEmails = value; }
        }
    }
    #endregion

    #region Login
    /// <summary>
    /// Minimal two-field login input using auto-properties with lowercase names, unlike the other
    /// classes here.
    /// </summary>
    public class Login
    {
        public string userName { get; set; }

        public string password { get; set; }
    }
    #endregion

    #region Associated Emails
    /// <summary>
    /// Per-address account state: verification, deletion, primary flag, failed attempts and
    /// lockout. Every field is a value type or string, so an unset instance reports false, 0 or
    /// DateTime.MinValue rather than null.
    /// </summary>
    public class AssociatedEmails
    {
        private String _Email;
        private Boolean _IsEmailVerified;
        private Boolean _IsDeleted;
        private Boolean _IsPrimary;
        private DateTime _CreatedDate;
        /// <summary>
        /// The count and IsLockedOut are not tied together here: raising the count never sets
        /// IsLockedOut, and clearing the lock does not reset the count.
        /// </summary>
        private Int32 _FailedPasswordAttemptCount;
        private Boolean _IsLockedOut;
        /// <summary>
        /// Non-nullable, so a never-locked address still returns DateTime.MinValue; check
        /// IsLockedOut or the value itself before treating it as a real date.
        /// </summary>
        private DateTime _LastLockoutDate;
        /// <summary>
        /// Only stores the flag; nothing in this class sends anything or reads the attempt count to
        /// set it.
        /// </summary>
        private Boolean _sendMaxFailedPasswordAttemptEmail;
        private Boolean _IsRegistrationCompleted;

        public String Email
        {
            get { return _Email; }
            set { _Email = value; }
        }

        public Boolean IsEmailVerified
        {
            get { return _IsEmailVerified; }
            set { _IsEmailVerified = value; }
        }

        public Boolean IsDeleted
        {
            get { return _IsDeleted; }
            set { _IsDeleted = value; }
        }

        public Boolean IsPrimary
        {
            get { return _IsPrimary; }
            set { _IsPrimary = value; }
        }

        public DateTime CreatedDate
        {
            get { return _CreatedDate; }
            set { _CreatedDate = value; }
        }

        public Int32 FailedPasswordAttemptCount
        {
            get { return _FailedPasswordAttemptCount; }
            set { _FailedPasswordAttemptCount = value; }
        }

        public Boolean IsLockedOut
        {
            get { return _IsLockedOut; }
            set { _IsLockedOut = value; }
        }

        public DateTime LastLockoutDate
        {
            get { return _LastLockoutDate; }
            set { _LastLockoutDate = value; }
        }

        public Boolean sendMaxFailedPasswordAttemptEmail
        {
            get { return _sendMaxFailedPasswordAttemptEmail; }
            set { _sendMaxFailedPasswordAttemptEmail = value; }
        }

        public Boolean IsRegistrationCompleted
        {
            get { return _IsRegistrationCompleted; }
            set { _IsRegistrationCompleted = value; }
        }
    }
    #endregion

    #region user profile
    /// <summary>
    /// Stores one profile image as raw bytes with the same soft-delete and audit fields used by
    /// UserDevices. CreatedDate and GlobalTime are non-nullable, while UpdatedDate and DeletedDate
    /// may be null.
    /// </summary>
    public class UserProfilePicture
    {
        private int _UserProfilePictureId;
        private int _PatientId;
        private byte[] _ImageData;
        private bool _IsDeleted;
        private DateTime? _DeletedDate;
        private DateTime _CreatedDate;
        private DateTime? _UpdatedDate;
        private DateTime _GlobalTime;
        private string _Source;
        private string _UpdatedSource;
        public int UserProfilePictureId
        {
            get { return _UserProfilePictureId; }
            set { _UserProfilePictureId = value; }
        }
        public int PatientId
        {
            get { return _PatientId; }
            set { _PatientId = value; }
        }
        /// <summary>
        /// The getter returns the same array instance the setter received. Changing its bytes
        /// through any reference changes this object's image, and a null assignment is stored as
        /// is.
        /// </summary>
        public byte[] ImageData
        {
            get { return _ImageData; }
            set { _ImageData = value; }
        }
        public bool IsDeleted
        {
            get { return _IsDeleted; }
            set { _IsDeleted = value; }
        }
        public DateTime? DeletedDate
        {
            get { return _DeletedDate; }
            set { _DeletedDate = value; }
        }
        public DateTime? UpdatedDate
        {
            get { return _UpdatedDate; }
            set { _UpdatedDate = value; }
        }
        public DateTime CreatedDate
        {
            get { return _CreatedDate; }
            set { _CreatedDate = value; }
        }
        public DateTime GlobalTime
        {
            get { return _GlobalTime; }
            set { _GlobalTime = value; }
        }
        public string Source
        {
            get { return _Source; }
            set { _Source = value; }
        }
        public string UpdatedSource
        {
            get { return _UpdatedSource; }
            set { _UpdatedSource = value; }
        }
        public UserProfilePicture()
        {
        }
    }
    #endregion

    #region PDFExportMasterMeasurementData
    /// <summary>
    /// One day's activity totals for PDF export, holding both metric and imperial values side by
    /// side plus a list of detail rows. The two Display properties choose between the unit sets
    /// when read.
    /// </summary>
    public class PDFExportActivityMasterMeasurementData
    {
        /// <summary>
        /// The only non-nullable measurement member; an unset row reports DateTime.MinValue.
        /// </summary>
        private DateTime _MeasurementDate;
        private int? _TotalStepsWalked;
        private int? _TotalStepsRun;
        private int? _TotalNormalDuration;
        private int? _TotalIntensiveDuration;
        private decimal? _TotalNormalDistanceKm;
        private decimal? _TotalIntensiveDistanceKm;
        private decimal? _TotalNormalDistanceMile;
        private decimal? _TotalIntensiveDistanceMile;
        private decimal? _FatBurntGram;
        private decimal? _FatBurntOunce;
        /// <summary>
        /// Free-text companion to the two numeric fat fields; nothing here fills it from them.
        /// </summary>
        private string _FatBurnt;
        private decimal? _DailyKKcal;
        private int? _SmileLevel;
        private string _SmileLevelImage;

        public DateTime MeasurementDate
        {
            get { return _MeasurementDate; }
            set { _MeasurementDate = value; }
        }
        public int? TotalStepsWalked
        {
            get { return _TotalStepsWalked; }
            set { _TotalStepsWalked = value; }
        }
        public int? TotalStepsRun
        {
            get { return _TotalStepsRun; }
            set { _TotalStepsRun = value; }
        }
        public int? TotalNormalDuration
        {
            get { return _TotalNormalDuration; }
            set { _TotalNormalDuration = value; }
        }
        public int? TotalIntensiveDuration
        {
            get { return _TotalIntensiveDuration; }
            set { _TotalIntensiveDuration = value; }
        }
        public decimal? TotalNormalDistanceKm
        {
            get { return _TotalNormalDistanceKm; }
            set { _TotalNormalDistanceKm = value; }
        }
        public decimal? TotalIntensiveDistanceKm
        {
            get { return _TotalIntensiveDistanceKm; }
            set { _TotalIntensiveDistanceKm = value; }
        }
        public decimal? TotalNormalDistanceMile
        {
            get { return _TotalNormalDistanceMile; }
            set { _TotalNormalDistanceMile = value; }
        }
        public decimal? TotalIntensiveDistanceMile
        {
            get { return _TotalIntensiveDistanceMile; }
            set { _TotalIntensiveDistanceMile = value; }
        }
        public decimal? FatBurntGram
        {
            get { return _FatBurntGram; }
            set { _FatBurntGram = value; }
        }
        public decimal? FatBurntOunce
        {
            get { return _FatBurntOunce; }
            set { _FatBurntOunce = value; }
        }
        public string FatBurnt
        {
            get { return _FatBurnt; }
            set { _FatBurnt = value; }
        }
        public decimal? DailyKKcal
        {
            get { return _DailyKKcal; }
            set { _DailyKKcal = value; }
        }
        public int? SmileLevel
        {
            get { return _SmileLevel; }
            set { _SmileLevel = value; }
        }
        public string SmileLevelImage
        {
            get { return _SmileLevelImage; }
            set { _SmileLevelImage = value; }
        }
        /// <summary>
        /// Read-only, computed on every access from the current settings and culture, so two reads
        /// can differ if those globals change in between.
        /// </summary>
        public string TotalNormalDistanceDisplay
        {
            get
            {
                // The Km value alone decides whether anything is shown. If it is null or not above
                // 0, the result is "0" even when the Mile value is positive. Otherwise, when
                // CheckStringEquality matches MetricFormat to "Imperial", the Mile value is
                // formatted. A null Mile value converts to 0 through Convert.ToDecimal. Example
                // under an en-US culture: Km 3.76 and Mile 2.34 with Imperial selected gives
                // "2.3"; otherwise "3.8". Km 1234.56 gives "1,234.6" because N1 adds group
                // separators.
                return TotalNormalDistanceKm != null && TotalNormalDistanceKm > 0 ? (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial") ? Convert.ToDecimal(TotalNormalDistanceMile).ToString("N1", GeneralDeclaration.CurrentAppCultureInfo) : Convert.ToDecimal(TotalNormalDistanceKm).ToString("N1", GeneralDeclaration.CurrentAppCultureInfo)) : "0";
            }
        }
        public string TotalIntensiveDistanceDisplay
        {
            get
            {
                // Same rule as the normal-distance display, applied to the intensive pair. Example
                // under an en-US culture: Km 0, Mile 1.5 gives "0" whatever format is set. Km 5.04
                // with a non-Imperial format gives "5.0".
                return TotalIntensiveDistanceKm != null && TotalIntensiveDistanceKm > 0 ? (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial") ? Convert.ToDecimal(TotalIntensiveDistanceMile).ToString("N1", GeneralDeclaration.CurrentAppCultureInfo) : Convert.ToDecimal(TotalIntensiveDistanceKm).ToString("N1", GeneralDeclaration.CurrentAppCultureInfo)) : "0";
            }
        }
        /// <summary>
        /// Null until assigned. The property hands out this same list instance, so adding rows
        /// through the getter changes this object's contents.
        /// </summary>
        private List<PDFExportActivityDetailMeasurementData> _ASMeasurementDetails;

        public List<PDFExportActivityDetailMeasurementData> ASMeasurementDetails
        {
            get { return _ASMeasurementDetails; }
            set { _ASMeasurementDetails = value; }
        }
    }
    #endregion
}
