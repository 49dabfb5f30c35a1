using System;

namespace MilaBex.Core.Entity
{
    /// <summary>
    /// Class corresponding to the UserTargetWeight table.
    /// </summary>
    public class UserTargetWeight
    {
        #region Local members

        /// <summary>
        /// Stores the target weight Id.
        /// </summary>
        private int _targetWeightId;

        /// <summary>
        /// Stores the patient Id.
        /// </summary>
        private int _patientId;

        /// <summary>
        /// Stores the target start date.
        /// </summary>
        private DateTime _targetStartDate;

        /// <summary>
        /// Stores the target start date string.
        /// </summary>
        private string _targetStartDateString;

        /// <summary>
        /// Stores the target date.
        /// </summary>
        private DateTime _targetDate;

        /// <summary>
        /// Stores the target date string.
        /// </summary>
        private string _targetDateString;

        /// <summary>
        /// Stores the current weight in kg.
        /// </summary>
        private decimal _currentWeightKg;

        /// <summary>
        /// Stores the current weight in pound.
        /// </summary>
        private decimal _currentWeightPound;

        /// <summary>
        /// Stores the current weight display string.
        /// </summary>
        private string _currentWeightDisplayString;

        /// <summary>
        /// Stores the target weight in kg.
        /// </summary>
        private decimal _targetWeightKg;

        /// <summary>
        /// Stores the target weight in pound.
        /// </summary>
        private decimal _targetWeightPound;

        /// <summary>
        /// Stores the target weight display string.
        /// </summary>
        private string _targetWeightDisplayString;

        /// <summary>
        /// Stores any related comment.
        /// </summary>
        private string _comment;

        /// <summary>
        /// Stores the creation date.
        /// </summary>
        private DateTime? _createdDate;

        /// <summary>
        /// Stores the created date string.
        /// </summary>
        private string _createdDateString;

        /// <summary>
        /// Stores the updated date.
        /// </summary>
        private DateTime? _updatedDate;

        /// <summary>
        /// Stores the deleted date.
        /// </summary>
        private DateTime? _deletedDate;

        /// <summary>
        /// Stores the revison.
        /// </summary>
        private int _revision;

        /// <summary>
        /// Stores the value indicating whether the target weight has been deleted.
        /// </summary>
        private bool _isDeleted;

        /// <summary>
        /// Stores the value indicating whether the target weight is checked.
        /// </summary>
        private bool _isChecked;

        /// <summary>
        /// Stores the value indicating whether the target weight is add mode.
        /// </summary>
        private bool _isAddMode;

        /// <summary>
        /// Stores the number of weeks.
        /// </summary>
        private int _weeks;

        /// <summary>
        /// Stores the number of days.
        /// </summary>
        private int _days;

        /// <summary>
        /// Stores the average weight in kg.
        /// </summary>
        private decimal _averageWeightKg;

        /// <summary>
        /// Stores the average weight in pound.
        /// </summary>
        private decimal _averageWeightPound;

        /// <summary>
        /// Stores the average weight display string.
        /// </summary>
        private string _averageWeightDisplayString;

        /// <summary>
        /// Stores the insert result.
        /// </summary>
        private int _insertResult;

        /// <summary>
        /// Stores the global time.
        /// </summary>
        private DateTime? _globalTime;

        /// <summary>
        /// Stores the source record Id.
        /// </summary>
        private Guid _oldRecordIdentifier;

        /// <summary>
        /// Stores the revision count.
        /// </summary>
        private int _revisionCount;

        /// <summary>
        /// Stores the value indicating whether this is the new record.
        /// </summary>
        private bool _isNewRecord;

        /// <summary>
        /// Stores the source.
        /// </summary>
        private string _source;

        /// <summary>
        /// Stores the Updated source.
        /// </summary>
        private string _updatedSource;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the target weight Id.
        /// </summary>
        /// <value>The target weight Id.</value>
        public int TargetWeightId
        {
            get { return _targetWeightId; }
            set { _targetWeightId = value; }
        }

        /// <summary>
        /// Gets or sets the patient Id.
        /// </summary>
        /// <value>The patient Id.</value>
        public int PatientId
        {
            get { return _patientId; }
            set { _patientId = value; }
        }

        /// <summary>
        /// Gets or sets the target start date.
        /// </summary>
        /// <value>The target start date.</value>
        public DateTime TargetStartDate
        {
            // This is a non-nullable DateTime, so a record never given a start date reads back as
            // DateTime.MinValue rather than null. Nothing here checks that it comes before
            // TargetDate.
            get { return _targetStartDate; }
            set { _targetStartDate = value; }
        }

        /// <summary>
        /// Gets or sets the TargetStartDate string.
        /// </summary>
        /// <value>The TargetStartDate string.</value>
        public string TargetStartDateString
        {
            // Not formatted from TargetStartDate. Changing the date leaves this string untouched
            // until it is assigned again.
            get { return _targetStartDateString; }
            set { _targetStartDateString = value; }
        }

        /// <summary>
        /// Gets or sets the target date.
        /// </summary>
        /// <value>The target date.</value>
        public DateTime TargetDate
        {
            // Non-nullable like TargetStartDate, so an unset target date reads back as
            // DateTime.MinValue.
            get { return _targetDate; }
            set { _targetDate = value; }
        }

        /// <summary>
        /// Gets or sets target date string.
        /// </summary>
        /// <value>The target date string.</value>
        public string TargetDateString
        {
            // Held apart from TargetDate and not refreshed when that date changes.
            get { return _targetDateString; }
            set { _targetDateString = value; }
        }

        /// <summary>
        /// Gets or sets the current weight in kg.
        /// </summary>
        /// <value>The current weight in kg.</value>
        public decimal CurrentWeightKg
        {
            // Plain storage with no conversion. Assigning the kilogram value leaves
            // CurrentWeightPound and CurrentWeightDisplayString as they were, so all three must be
            // set together to agree.
            get { return _currentWeightKg; }
            set { _currentWeightKg = value; }
        }

        /// <summary>
        /// Gets or sets the current weight in pound.
        /// </summary>
        /// <value>The current weight in pound.</value>
        public decimal CurrentWeightPound
        {
            get { return _currentWeightPound; }
            set { _currentWeightPound = value; }
        }

        /// <summary>
        /// Gets or sets the current weight display string.
        /// </summary>
        /// <value>The current weight display string.</value>
        public string CurrentWeightDisplayString
        {
            get { return _currentWeightDisplayString; }
            set { _currentWeightDisplayString = value; }
        }

        /// <summary>
        /// Gets or sets the target weight in kg.
        /// </summary>
        /// <value>The target weight in kg.</value>
        public decimal TargetWeightKg
        {
            // Same rule as the current weight: the kilogram, pound and display values of the
            // target are independent fields. Nothing here checks that the target differs from the
            // current weight or lies below it.
            get { return _targetWeightKg; }
            set { _targetWeightKg = value; }
        }

        /// <summary>
        /// Gets or sets the target weight in pound.
        /// </summary>
        /// <value>The target weight in pound.</value>
        public decimal TargetWeightPound
        {
            get { return _targetWeightPound; }
            set { _targetWeightPound = value; }
        }

        /// <summary>
        /// Gets or sets the target weight display string.
        /// </summary>
        /// <value>The target weight display string.</value>
        public string TargetWeightDisplayString
        {
            get { return _targetWeightDisplayString; }
            set { _targetWeightDisplayString = value; }
        }

        /// <summary>
        /// Gets or sets the any related comment.
        /// </summary>
        /// <value>Any related comment.</value>
        public string Comment
        {
            get { return _comment; }
            set { _comment = value; }
        }

        /// <summary>
        /// Gets or sets the creation date.
        /// </summary>
        /// <value>The creation date.</value>
        public DateTime? CreatedDate
        {
            // Nullable, so a record can exist without a creation date. CreatedDateString is not
            // derived from it.
            get { return _createdDate; }
            set { _createdDate = value; }
        }

        /// <summary>
        /// Gets or sets the created date string.
        /// </summary>
        /// <value>The created date string.</value>
        public string CreatedDateString
        {
            get { return _createdDateString; }
            set { _createdDateString = value; }
        }

        /// <summary>
        /// Gets or sets the updated date.
        /// </summary>
        /// <value>The updated date.</value>
        public DateTime? UpdatedDate
        {
            get { return _updatedDate; }
            set { _updatedDate = value; }
        }

        /// <summary>
        /// Gets or sets the deleted date.
        /// </summary>
        /// <value>The deleted date.</value>
        public DateTime? DeletedDate
        {
            // Nullable, so null can stand for a record with no deletion date.
            get { return _deletedDate; }
            set { _deletedDate = value; }
        }

        /// <summary>
        /// Gets or sets the revison.
        /// </summary>
        /// <value>The revison.</value>
        public int Revision
        {
            // Revision and RevisionCount are distinct fields with no link between them, and no
            // setter here increments either one.
            get { return _revision; }
            set { _revision = value; }
        }

        /// <summary>
        /// Gets or sets the value indicating whether the target weight has been deleted.
        /// </summary>
        /// <value>Value indicating whether the target weight has been deleted.</value>
        public bool IsDeleted
        {
            // IsDeleted and DeletedDate are separate fields. Setting the flag stamps no date, and
            // a non-null DeletedDate does not set the flag.
            get { return _isDeleted; }
            set { _isDeleted = value; }
        }

        /// <summary>
        /// Gets or sets the value indicating whether the target weight is checked.
        /// </summary>
        /// <value>Value indicating whether the target weight is checked.</value>
        public bool IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; }
        }

        /// <summary>
        /// Gets or sets the value indicating whether the target weight is add mode.
        /// </summary>
        /// <value>Value indicating whether the target weight is add mode.</value>
        public bool IsAddMode
        {
            // Not tied to IsNewRecord, so the two flags can differ on the same record.
            get { return _isAddMode; }
            set { _isAddMode = value; }
        }

        /// <summary>
        /// Gets or sets the weeks.
        /// </summary>
        /// <value>The weeks.</value>
        public int Weeks
        {
            // Weeks and Days are plain counts that are set separately. Neither is worked out here
            // from TargetStartDate and TargetDate, and no range or sign is enforced on them.
            get { return _weeks; }
            set { _weeks = value; }
        }

        /// <summary>
        /// Gets or sets the days.
        /// </summary>
        /// <value>The days.</value>
        public int Days
        {
            // Not limited to less than seven and not combined with Weeks; the two are stored
            // exactly as given.
            get { return _days; }
            set { _days = value; }
        }

        /// <summary>
        /// Gets or sets the average weight in kg.
        /// </summary>
        /// <value>The average weight in kg.</value>
        public decimal AverageWeightKg
        {
            // The average is stored as assigned and is not computed here from any set of readings.
            // Its pound and display counterparts must be set alongside it.
            get { return _averageWeightKg; }
            set { _averageWeightKg = value; }
        }

        /// <summary>
        /// Gets or sets the average weight in pound.
        /// </summary>
        /// <value>The average weight in pound.</value>
        public decimal AverageWeightPound
        {
            get { return _averageWeightPound; }
            set { _averageWeightPound = value; }
        }

        /// <summary>
        /// Gets or sets the average weight display string.
        /// </summary>
        /// <value>The average weight display string.</value>
        public string AverageWeightDisplayString
        {
            get { return _averageWeightDisplayString; }
            set { _averageWeightDisplayString = value; }
        }

        /// <summary>
        /// Gets or sets the insert result.
        /// </summary>
        /// <value>The insert result.</value>
        public int InsertResult
        {
            // Holds whatever number the caller stores. This class gives that number no meaning and
            // checks no range.
            get { return _insertResult; }
            set { _insertResult = value; }
        }

        /// <summary>
        /// Gets or sets the global time.
        /// </summary>
        /// <value>The global time.</value>
        public DateTime? GlobalTime
        {
            // Nullable, and stays null unless assigned.
            get { return _globalTime; }
            set { _globalTime = value; }
        }

        /// <summary>
        /// Gets or sets the source record Id.
        /// </summary>
        /// <value>The source record Id.</value>
        public Guid OldRecordIdentifier
        {
            // A Guid rather than a Guid?, so this can never be null and always holds some value,
            // even when none was assigned.
            get { return _oldRecordIdentifier; }
            set { _oldRecordIdentifier = value; }
        }

        /// <summary>
        /// Gets or sets the revision count.
        /// </summary>
        /// <value>The revision count.</value>
        public int RevisionCount
        {
            // Not changed when Revision changes; both must be kept by whoever writes the record.
            get { return _revisionCount; }
            set { _revisionCount = value; }
        }

        /// <summary>
        /// Gets or sets the value indicating whether this is the new record.
        /// </summary>
        /// <value>Value indicating whether this is the new record.</value>
        public bool IsNewRecord
        {
            // Independent of TargetWeightId. Nothing here ties this flag to whether an Id has been
            // assigned.
            get { return _isNewRecord; }
            set { _isNewRecord = value; }
        }

        /// <summary>
        /// Gets or sets the source.
        /// </summary>
        /// <value>The source.</value>
        public string Source
        {
            // Source and UpdatedSource are free text with no check, and a null or empty value is
            // kept as given.
            get { return _source; }
            set { _source = value; }
        }

        /// <summary>
        /// Gets or sets the Updated source.
        /// </summary>
        /// <value>The Updated source.</value>
        public string UpdatedSource
        {
            get { return _updatedSource; }
            set { _updatedSource = value; }
        }

        #endregion
    }
}
