/*
 * Holds one patient's record as plain state: identity, name, address, phone numbers,
 * blood-pressure targets, height and weight, account and sync flags, and references to per-patient
 * settings objects. Every member is a private backing field behind a property whose getter returns
 * the field and whose setter stores the value unchanged, with no validation, conversion or change
 * notification. Nothing in the class computes one value from another, so callers that change one
 * of a related group, such as WeightKg and WeightPound, must update the others themselves.
 * Reference-typed properties hand out and accept the same object instances rather than copies.
 */
using System;
using System.Collections.Generic;
using MilaBex.Core;
using MilaBex.Core.Entity;

namespace MilaBex.Core.Entity
{
    /// <summary>
    /// There is no explicit constructor, so a new instance starts with each field at its declared
    /// initializer or its type's default.
    /// </summary>
    public class Patient
    {
        #region Fields

        /// <summary>
        /// A non-nullable int, so a patient that has not been assigned an ID reads as 0 rather than
        /// null.
        /// </summary>
        private int _PatientID;
        private string _PatientNo;
        private string _FirstName;
        private string _LastName;
        /// <summary>
        /// Nullable so that an unknown birth date stays null instead of reading as
        /// DateTime.MinValue.
        /// </summary>
        private Nullable<System.DateTime> _DOB;
        private string _HouseNumber;
        private string _Street;
        private string _City;
        private string _State;
        private string _Country;
        private string _Telephone1;
        private string _Telephone2;
        /// <summary>
        /// Both targets are nullable ints; null means unset, and no range check or
        /// systolic-above-diastolic rule is applied on assignment.
        /// </summary>
        private Nullable<int> _TargetSystolic;
        private Nullable<int> _TargetDiastolic;
        /// <summary>
        /// Height is held in three independent fields; setting HeightCm to 170 leaves HeightFeet
        /// and HeightInch exactly as they were.
        /// </summary>
        private Nullable<int> _HeightCm;
        private Nullable<int> _HeightFeet;
        private Nullable<int> _HeightInch;
        /// <summary>
        /// Weight is held twice as decimal values with no conversion between them, so the two can
        /// disagree.
        /// </summary>
        private Nullable<decimal> _WeightKg;
        private Nullable<decimal> _WeightPound;
        /// <summary>
        /// Stored rather than derived: assigning height or weight does not recompute it.
        /// </summary>
        private Nullable<decimal> _BMI;
        /// <summary>
        /// The three timestamps are nullable and unordered; nothing ensures UpdatedDate or
        /// DeletedDate comes after CreatedDate.
        /// </summary>
        private Nullable<System.DateTime> _CreatedDate;
        private Nullable<System.DateTime> _UpdatedDate;
        private Nullable<System.DateTime> _DeletedDate;
        /// <summary>
        /// Starts at 0 and is separate from _RevisionCount; changing one never touches the other.
        /// </summary>
        private int _Revision;
        /// <summary>
        /// A three-state flag, so readers must treat null separately from false.
        /// </summary>
        private Nullable<bool> _IsDeleted;
        /// <summary>
        /// Both name strings are stored values and do not follow later edits to FirstName or
        /// LastName.
        /// </summary>
        private string _FullName;
        private string _FullNameToDisplay;
        /// <summary>
        /// Nullable shorts whose numeric meanings are defined outside this class; null means not
        /// set.
        /// </summary>
        private Nullable<short> _Unit;
        private Nullable<short> _Gender;
        private string _Zipcode;
        private Nullable<short> _UserOnDevice;
        /// <summary>
        /// The HV_ strings start null and the provisioned flag starts false; none of them is
        /// checked against another.
        /// </summary>
        private string _HV_ApplicationID;
        private string _HV_PersonID;
        private string _HV_RecordID;
        private bool _HV_IsProvisioned;
        private string _HV_Email;
        /// <summary>
        /// Starts null rather than as an empty list, so code iterating UserRoles must test for null
        /// first.
        /// </summary>
        private List<UserInRole> _UserRoles = null;
        private string _UserLevel;
        private string _OnlineStorageMedium;
        private string _Password;
        /// <summary>
        /// These two flags are independent of _Password; assigning Password sets neither of them.
        /// </summary>
        private Boolean _hasPassword;
        private Boolean _passwordChanged;
        /// <summary>
        /// _HasLastAccess and _HasLastAccessed are separate flags, both starting false; neither
        /// property affects the other.
        /// </summary>
        private Boolean _HasLastAccess = false;
        private string _PatientImage;
        private string _DefaultPatientImage;
        /// <summary>
        /// Held by reference, so changing the array's bytes after setting or getting it changes
        /// what this object holds.
        /// </summary>
        private byte[] _LocalProfileImage;
        private string _ProfileImage;
        /// <summary>
        /// Independent flags, both false at first; nothing here prevents both from being true
        /// together.
        /// </summary>
        private bool _ProfilePicture = false;
        private bool _DefaultPicture = false;

        private bool _IsOnlineStorageUpdated;
        private bool _HasLastAccessed = false;
        /// <summary>
        /// Null until assigned; no clock is read by this class.
        /// </summary>
        private DateTime? _GlobalTime = null;
        private int _RevisionCount = 0;
        private bool _IsNewRecord;
        /// <summary>
        /// A non-nullable Guid that reads as Guid.Empty until set, while _FinalIdentifier and
        /// _KeyIdentifier start as null.
        /// </summary>
        private Guid _OldRecordIdentifier;
        private Guid? _FinalIdentifier = null;
        /// <summary>
        /// Kept apart from _FinalIdentifier; assigning one does not update the other, so the string
        /// and the Guid can differ.
        /// </summary>
        private string _FinalIdentifierString;
        private string _Email;
        private string _CloudPassword;
        /// <summary>
        /// Each settings object starts null and is not created on first access, so its property can
        /// return null.
        /// </summary>
        private Settings _Settings = null;
        /// <summary>
        /// Starts null, like _UserRoles, rather than as an empty list.
        /// </summary>
        private List<DeviceClassDurationSettings> _DeviceClassDurationSetting = null;
        private GlucoseSettings _GlucoseSettings = null;
        private DiaryFilter _DiaryFilter = null;
        private ASSettings _ActivitySensorSettings = null;
        private string _Source;
        /// <summary>
        /// Nullable flags such as this one can be null to mean not yet determined, while plain bool
        /// flags like _IsValidUser start false.
        /// </summary>
        private bool? _IsOldUser = null;
        private bool _IsValidUser = false;
        private bool? _IsAlreadyCloudUser = null;
        private bool _IsUpdateSiteUser = false;
        private Guid? _KeyIdentifier = null;
        private string _UpdatedSource;
        private string _DeviceId;
        private string _UpgradedFromVersion;
        private bool? _IsInsertedInSyncQueue = null;
        /// <summary>
        /// _EncryptedPassword, _Password and _CloudPassword are three unrelated strings; no
        /// encryption or comparison happens in this class.
        /// </summary>
        private string _EncryptedPassword;
        /// <summary>
        /// A free-form string with no check that it names a culture the runtime recognizes.
        /// </summary>
        private string _culture;
        private bool _sendMaxFailedPasswordAttemptEmail = false;
        private bool? _IsEmailAddressExists = null;
        private bool? _IsEmailVarified = null;
        /// <summary>
        /// The dictionary and the list are separate collections with no synchronization; adding an
        /// entry to one leaves the other unchanged.
        /// </summary>
        private Dictionary<string, AssociatedEmails> _AssociatedEmailsDictionary;
        private List<AssociatedEmails> _AssociatedEmails;
        private TemperatureSettings _TemperatureSettings = null;
        private UserProfilePicture _UserProfilePicture = null;

        #endregion Fields 

        #region Properties

        /// <summary>
        /// Accepts any int, including 0 and negatives, and does not check uniqueness against other
        /// instances.
        /// </summary>
        public int PatientID
        {
            get { return _PatientID; }
            set { _PatientID = value; }
        }

        public string PatientNo
        {
            get { return _PatientNo; }
            set { _PatientNo = value; }
        }

        public string FirstName
        {
            get { return _FirstName; }
            set { _FirstName = value; }
        }

        public string LastName
        {
            get { return _LastName; }
            set { _LastName = value; }
        }

        /// <summary>
        /// Accepts any date, including a future one, because the setter stores it as given.
        /// </summary>
        public Nullable<System.DateTime> DOB
        {
            get { return _DOB; }
            set { _DOB = value; }
        }

        public string HouseNumber
        {
            get { return _HouseNumber; }
            set { _HouseNumber = value; }
        }

        public string Street
        {
            get { return _Street; }
            set { _Street = value; }
        }

        public string City
        {
            get { return _City; }
            set { _City = value; }
        }

        public string State
        {
            get { return _State; }
            set { _State = value; }
        }

        public string Country
        {
            get { return _Country; }
            set { _Country = value; }
        }

        public string Telephone1
        {
            get { return _Telephone1; }
            set { _Telephone1 = value; }
        }

        public string Telephone2
        {
            get { return _Telephone2; }
            set { _Telephone2 = value; }
        }

        public Nullable<int> TargetSystolic
        {
            get { return _TargetSystolic; }
            set { _TargetSystolic = value; }
        }

        public Nullable<int> TargetDiastolic
        {
            get { return _TargetDiastolic; }
            set { _TargetDiastolic = value; }
        }

        public Nullable<int> HeightCm
        {
            get { return _HeightCm; }
            set { _HeightCm = value; }
        }

        public Nullable<int> HeightFeet
        {
            get { return _HeightFeet; }
            set { _HeightFeet = value; }
        }

        public Nullable<int> HeightInch
        {
            get { return _HeightInch; }
            set { _HeightInch = value; }
        }

        public Nullable<decimal> WeightKg
        {
            get { return _WeightKg; }
            set { _WeightKg = value; }
        }

        public Nullable<decimal> WeightPound
        {
            get { return _WeightPound; }
            set { _WeightPound = value; }
        }

        /// <summary>
        /// Returns only what was last assigned; after HeightCm = 170 and WeightKg = 68, BMI still
        /// reads null unless a caller also sets it.
        /// </summary>
        public Nullable<decimal> BMI
        {
            get { return _BMI; }
            set { _BMI = value; }
        }

        public Nullable<System.DateTime> CreatedDate
        {
            get { return _CreatedDate; }
            set { _CreatedDate = value; }
        }

        public Nullable<System.DateTime> UpdatedDate
        {
            get { return _UpdatedDate; }
            set { _UpdatedDate = value; }
        }

        public Nullable<System.DateTime> DeletedDate
        {
            get { return _DeletedDate; }
            set { _DeletedDate = value; }
        }

        /// <summary>
        /// A plain int with no automatic increment; callers that track edits must raise it
        /// themselves.
        /// </summary>
        public int Revision
        {
            get { return _Revision; }
            set { _Revision = value; }
        }

        public Nullable<bool> IsDeleted
        {
            get { return _IsDeleted; }
            set { _IsDeleted = value; }
        }

        /// <summary>
        /// Assigning FirstName "A" and LastName "B" leaves FullName at its earlier value, which is
        /// null on a new instance.
        /// </summary>
        public string FullName
        {
            get { return _FullName; }
            set { _FullName = value; }
        }

        public string FullNameToDisplay
        {
            get { return _FullNameToDisplay; }
            set { _FullNameToDisplay = value; }
        }

        public Nullable<short> Unit
        {
            get { return _Unit; }
            set { _Unit = value; }
        }

        public Nullable<short> Gender
        {
            get { return _Gender; }
            set { _Gender = value; }
        }

        public string Zipcode
        {
            get { return _Zipcode; }
            set { _Zipcode = value; }
        }

        public Nullable<short> UserOnDevice
        {
            get { return _UserOnDevice; }
            set { _UserOnDevice = value; }
        }

        public string HV_ApplicationID
        {
            get { return _HV_ApplicationID; }
            set { _HV_ApplicationID = value; }
        }

        public string HV_PersonID
        {
            get { return _HV_PersonID; }
            set { _HV_PersonID = value; }
        }

        public string HV_RecordID
        {
            get { return _HV_RecordID; }
            set { _HV_RecordID = value; }
        }

        public bool HV_IsProvisioned
        {
            get { return _HV_IsProvisioned; }
            set { _HV_IsProvisioned = value; }
        }

        public string HV_Email
        {
            get { return _HV_Email; }
            set { _HV_Email = value; }
        }

        /// <summary>
        /// The getter returns the stored list itself, so Add or Remove on the result changes this
        /// patient's roles directly.
        /// </summary>
        public List<UserInRole> UserRoles
        {
            get { return _UserRoles; }
            set { _UserRoles = value; }
        }

        public string UserLevel
        {
            get { return _UserLevel; }
            set { _UserLevel = value; }
        }

        public string OnlineStorageMedium
        {
            get { return _OnlineStorageMedium; }
            set { _OnlineStorageMedium = value; }
        }

        /// <summary>
        /// Stores the string exactly as given; no hashing happens here.
        /// </summary>
        public string Password
        {
            get { return _Password; }
            set { _Password = value; }
        }

        public Boolean hasPassword
        {
            get { return _hasPassword; }
            set { _hasPassword = value; }
        }

        public Boolean passwordChanged
        {
            get { return _passwordChanged; }
            set { _passwordChanged = value; }
        }

        public Boolean HasLastAccess
        {
            get { return _HasLastAccess; }
            set { _HasLastAccess = value; }
        }

        public string PatientImage
        {
            get { return _PatientImage; }
            set { _PatientImage = value; }
        }

        public string DefaultPatientImage
        {
            get { return _DefaultPatientImage; }
            set { _DefaultPatientImage = value; }
        }

        /// <summary>
        /// Assigning null clears the stored image, and readers must handle a null array.
        /// </summary>
        public byte[] LocalProfileImage
        {
            get { return _LocalProfileImage; }
            set { _LocalProfileImage = value; }
        }

        public string ProfileImage
        {
            get { return _ProfileImage; }
            set { _ProfileImage = value; }
        }

        public bool ProfilePicture
        {
            get { return _ProfilePicture; }
            set { _ProfilePicture = value; }
        }

        public bool DefaultPicture
        {
            get { return _DefaultPicture; }
            set { _DefaultPicture = value; }
        }

        public bool IsOnlineStorageUpdated
        {
            get { return _IsOnlineStorageUpdated; }
            set { _IsOnlineStorageUpdated = value; }
        }

        public bool HasLastAccessed
        {
            get { return _HasLastAccessed; }
            set { _HasLastAccessed = value; }
        }

        public DateTime? GlobalTime
        {
            get { return _GlobalTime; }
            set { _GlobalTime = value; }
        }

        /// <summary>
        /// Starts at 0 and is stored separately from Revision.
        /// </summary>
        public int RevisionCount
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

        /// <summary>
        /// A nullable Guid, so callers must check HasValue before using .Value on a record where it
        /// has not been assigned.
        /// </summary>
        public Guid? FinalIdentifier
        {
            get { return _FinalIdentifier; }
            set { _FinalIdentifier = value; }
        }

        public string FinalIdentifierString
        {
            get { return _FinalIdentifierString; }
            set { _FinalIdentifierString = value; }
        }

        public string Email
        {
            get { return _Email; }
            set { _Email = value; }
        }

        public string CloudPassword
        {
            get { return _CloudPassword; }
            set { _CloudPassword = value; }
        }

        /// <summary>
        /// The setter stores the reference it receives, so later changes made through the caller's
        /// reference show up here.
        /// </summary>
        public Settings Settings
        {
            get { return _Settings; }
            set { _Settings = value; }
        }

        public List<DeviceClassDurationSettings> DeviceClassDurationSetting
        {
            get { return _DeviceClassDurationSetting; }
            set { _DeviceClassDurationSetting = value; }
        }

        public GlucoseSettings GlucoseSettings
        {
            get { return _GlucoseSettings; }
            set { _GlucoseSettings = value; }
        }

        public DiaryFilter DiaryFilter
        {
            get { return _DiaryFilter; }
            set { _DiaryFilter = value; }
        }

        public ASSettings ActivitySensorSettings
        {
            get { return _ActivitySensorSettings; }
            set { _ActivitySensorSettings = value; }
        }

        public string Source
        {
            get { return _Source; }
            set { _Source = value; }
        }

        /// <summary>
        /// Nullable flags such as this one can be null, true or false; code that tests them with if
        /// needs GetValueOrDefault or an explicit comparison.
        /// </summary>
        public bool? IsOldUser
        {
            get { return _IsOldUser; }
            set { _IsOldUser = value; }
        }

        public bool IsValidUser
        {
            get { return _IsValidUser; }
            set { _IsValidUser = value; }
        }

        public bool? IsAlreadyCloudUser
        {
            get { return _IsAlreadyCloudUser; }
            set { _IsAlreadyCloudUser = value; }
        }

        public bool IsUpdateSiteUser
        {
            get { return _IsUpdateSiteUser; }
            set { _IsUpdateSiteUser = value; }
        }

        public Guid? KeyIdentifier
        {
            get { return _KeyIdentifier; }
            set { _KeyIdentifier = value; }
        }

        public string UpdatedSource
        {
            get { return _UpdatedSource; }
            set { _UpdatedSource = value; }
        }

        public string DeviceId
        {
            get { return _DeviceId; }
            set { _DeviceId = value; }
        }

        public string UpgradedFromVersion
        {
            get { return _UpgradedFromVersion; }
            set { _UpgradedFromVersion = value; }
        }

        public bool? IsInsertedInSyncQueue
        {
            get { return _IsInsertedInSyncQueue; }
            set { _IsInsertedInSyncQueue = value; }
        }

        /// <summary>
        /// Holds whatever string is assigned, independent of Password; setting one does not clear
        /// or derive the other.
        /// </summary>
        public string EncryptedPassword
        {
            get { return _EncryptedPassword; }
            set { _EncryptedPassword = value; }
        }

        public string culture
        {
            get { return _culture; }
            set { _culture = value; }
        }

        /// <summary>
        /// Starts false and is changed only by this setter.
        /// </summary>
        public bool sendMaxFailedPasswordAttemptEmail
        {
            get { return _sendMaxFailedPasswordAttemptEmail; }
            set { _sendMaxFailedPasswordAttemptEmail = value; }
        }

        public bool? IsEmailAddressExists
        {
            get { return _IsEmailAddressExists; }
            set { _IsEmailAddressExists = value; }
        }

        /// <summary>
        /// Nullable, so an unchecked address reads as null rather than false.
        /// </summary>
        public bool? IsEmailVarified
        {
            get { return _IsEmailVarified; }
            set { _IsEmailVarified = value; }
        }

        /// <summary>
        /// Starts null and can be replaced whole by the setter; a caller must create the dictionary
        /// before adding entries.
        /// </summary>
        public Dictionary<string, AssociatedEmails> AssociatedEmailsDictionary
        {
            get { return _AssociatedEmailsDictionary; }
            set { _AssociatedEmailsDictionary = value; }
        }

        public List<AssociatedEmails> AssociatedEmails
        {
            get { return _AssociatedEmails; }
            set { _AssociatedEmails = value; }
        }

        public TemperatureSettings TemperatureSettings
        {
            get { return _TemperatureSettings; }
            set { _TemperatureSettings = value; }
        }

        /// <summary>
        /// Separate from ProfileImage, LocalProfileImage and ProfilePicture; setting one picture
        /// member leaves the others unchanged.
        /// </summary>
        public UserProfilePicture UserProfilePicture
        {
            get { return _UserProfilePicture; }
            set { _UserProfilePicture = value; }
        }

        #endregion Properties 
    }
}
