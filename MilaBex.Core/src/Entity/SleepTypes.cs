/*
 * Defines three data holders for sleep records, with no logic between them beyond the list that
 * links them. SleepMaster holds one record's summary in minutes, a list of SleepDetails and a list
 * of medication references. Its computed properties turn those minutes into "hh:mm" strings and a
 * goal percentage. SleepChartSeriesData carries a similar summary as doubles, plus separate
 * integer minute fields that its formatting properties read. SleepDetails holds one timed sample
 * with a mode and a raw value. Every computed property reads the current field values on each get,
 * so results follow whatever was last assigned.
 */
using System;
using System.Collections.Generic;

namespace MilaBex.Core.Entity
{
    /// <summary>
    /// Summary of one sleep record. The Converted* properties treat TotalSleep, DeepSleep,
    /// LightSleep, Awake and GoalSleep as whole minutes, dividing by 60 to get hours.
    /// </summary>
    public class SleepMaster
    {
        /// <summary>
        /// Public field rather than a property, so code that enumerates only properties (data
        /// binding, many serializers) will not see PatientId.
        /// </summary>
        public int PatientId;
        int sleepMasterId;
        int _tempMeasurementID;
        bool _isAddMode;
        DateTime? date;
        int? totalSleep;
        int deepSleep;
        int lightSleep;
        int? awake;
        int goalSleep;
        string comment;
        string commentWithMedication;
        bool includeInGraph;
        bool isAddedManually;
        bool isUpdatedManually;
        int? deviceId;
        /// <summary>
        /// Non-nullable, so an object that was never assigned a creation time reports
        /// DateTime.MinValue rather than null.
        /// </summary>
        DateTime createdDate;
        DateTime? updatedDate;
        int revision;
        DateTime? deletedDate;
        bool deleted;
        DateTime? globalTime;
        string source;
        string updatedSource;
        bool checkAll;
        string seriesColor_deepSleep;
        string seriesColor_lightSleep;
        string seriesColor_awake;
        List<SleepDetails> lstSleepDetail;
        string deviceName;
        List<MeasurementMedicationRef> lstMeasurementMedicationRefToInsert;
        /// <summary>
        /// Only the detail list is created here, so SleepDetails is non-null on a new object while
        /// MeasurementMedicationRefToInsert stays null until a caller assigns it.
        /// </summary>
        public SleepMaster()
        { lstSleepDetail = new List<SleepDetails>(); }
        public int SleepMasterId
        {
            get { return sleepMasterId; }
            set { sleepMasterId = value; }
        }
        public int tempMeasurementID
        {
            get { return _tempMeasurementID; }
            set { _tempMeasurementID = value; }
        }
        public bool IsAddMode
        {
            get { return _isAddMode; }
            set { _isAddMode = value; }
        }
        public DateTime? Date
        {
            get { return date; }
            set { date = value; }
        }

        /// <summary>
        /// Reads Date.Value, so the getter throws InvalidOperationException whenever Date is null;
        /// the format follows the current culture's short date pattern.
        /// </summary>
        public string DateString
        {
            get
            {
                return Date.Value.ToShortDateString();
            }
        }
        public int? TotalSleep
        {
            get { return totalSleep; }
            set { totalSleep = value; }
        }
        public int DeepSleep
        {
            get { return deepSleep; }
            set { deepSleep = value; }
        }
        public int LightSleep
        {
            get { return lightSleep; }
            set { lightSleep = value; }
        }
        public int? Awake
        {
            get { return awake; }
            set { awake = value; }
        }
        public int GoalSleep
        {
            get { return goalSleep; }
            set { goalSleep = value; }
        }
        public string Comment
        {
            get { return comment; }
            set { comment = value; }
        }
        public string CommentWithMedication
        {
            get { return commentWithMedication; }
            set { commentWithMedication = value; }
        }
        public bool IncludeInGraph
        {
            get { return includeInGraph; }
            set { includeInGraph = value; }
        }
        public bool IsAddedManually
        {
            get { return isAddedManually; }
            set { isAddedManually = value; }
        }
        public bool IsUpdatedManually
        {
            get { return isUpdatedManually; }
            set { isUpdatedManually = value; }
        }
        public int? DeviceId
        {
            get { return deviceId; }
            set { deviceId = value; }
        }
        public DateTime CreatedDate
        {
            get { return createdDate; }
            set { createdDate = value; }
        }
        public DateTime? UpdatedDate
        {
            get { return updatedDate; }
            set { updatedDate = value; }
        }
        public int Revision 
        {
            get { return revision; }
            set { revision = value; }
        }
        public DateTime? DeletedDate
        {
            get { return deletedDate; }
            set { deletedDate = value; }
        }
        /// <summary>
        /// Backed by the field named deleted; DeletedDate is stored separately and neither is set
        /// from the other.
        /// </summary>
        public bool isDeleted
        {
            get { return deleted; }
            set { deleted = value; }
        }
        public DateTime? GlobalTime
        {
            get { return globalTime; }
            set { globalTime = value; }
        }
        public string Source
        {
            get { return source; }
            set { source = value; }
        }
        public string UpdatedSource
        {
            get { return updatedSource; }
            set { updatedSource = value; }
        }
        public bool CheckAll
        {
            get { return checkAll; }
            set { checkAll = value; }
        }
        public string SeriesColor_deepSleep
        {
            get { return seriesColor_deepSleep; }
            set { seriesColor_deepSleep = value; }
        }
        public string SeriesColor_lightSleep
        {
            get { return seriesColor_lightSleep; }
            set { seriesColor_lightSleep = value; }
        }
        public string SeriesColor_awake
        {
            get { return seriesColor_awake; }
            set { seriesColor_awake = value; }
        }
        /// <summary>
        /// The setter replaces the list reference outright, so assigning null here makes later
        /// reads of SleepDetails return null despite the constructor.
        /// </summary>
        public List<SleepDetails> SleepDetails
        {
            get
            {
                return lstSleepDetail;
            }
            set
            {
                lstSleepDetail = value;
            }
        }
        public string DeviceName
        {
            get { return deviceName; }
            set { deviceName = value; }
        }
        public List<MeasurementMedicationRef> MeasurementMedicationRefToInsert 
        {
            get { return lstMeasurementMedicationRefToInsert; }
            set { lstMeasurementMedicationRefToInsert = value; }
        }
        /// <summary>
        /// Percentage of the goal reached, counting only deep plus light sleep; TotalSleep and
        /// Awake play no part. Example: DeepSleep 120, LightSleep 300, GoalSleep 480 gives 420 /
        /// 480 * 100 = 87.5, truncated by the int cast to "87 %". Results above 100 are not capped,
        /// and a GoalSleep of 0 returns an empty string instead of dividing.
        /// </summary>
        public string TargetAcheived
        {
            get
            {


                if (this.GoalSleep != 0)
                {
                    // Converting to double before dividing keeps the fraction; with int division,
                    // 420 / 480 would give 0.
                    double goal = System.Convert.ToDouble(this.DeepSleep + this.LightSleep) / System.Convert.ToDouble(this.GoalSleep) * 100;
                    string newAch = ((int)goal).ToString();
                    return newAch + " %";

                }
                else
                    return string.Empty;

            }
        }
        /// <summary>
        /// Formats TotalSleep minutes as hours and minutes. Example: 450 gives 7 hours and 30
        /// minutes, printed "07:30". The "hh" specifier prints only the hours component of the
        /// TimeSpan, so 1500 minutes (25 hours) normalises to 1 day 1 hour and prints "01:00". A
        /// negative value prints without its sign.
        /// </summary>
        public string ConvertedTotalSleep
        {
            get
            {
                // Both tests are needed: comparing a null int? with 0 is false, and the (int) cast
                // below would throw on null. Null and zero yield "0", not the "0:00" used by the
                // deep, light and goal properties.
                if (this.TotalSleep == 0 || this.TotalSleep == null)
                { return ("0"); }
                else
                {
                    // Subtracting hours * 60 leaves the minutes within the hour, so the TimeSpan
                    // gets an hour count and a remainder of 0–59 for non-negative input.
                    int hour_Tosleep = (int)this.TotalSleep / 60;
                    int remaingmins_Tosleep = (int)(this.TotalSleep - (hour_Tosleep * 60));
                    TimeSpan timespanToSleep = new TimeSpan(hour_Tosleep, remaingmins_Tosleep, 0);
                    return timespanToSleep.ToString("hh':'mm");
                }

                
            }
        }
        /// <summary>
        /// Same conversion as ConvertedTotalSleep applied to Awake. Null or zero gives "0", and 90
        /// minutes gives "01:30".
        /// </summary>
        public string ConvertedTotalAwake
        {
            get
            {
                if (this.Awake == 0 || this.Awake == null)
                { return ("0"); }
                else { int hour_Toawake = (int)this.Awake / 60;
                int remaingmins_Toawake = (int)(this.Awake - (hour_Toawake * 60));
                TimeSpan timespanToAwake = new TimeSpan(hour_Toawake, remaingmins_Toawake, 0);
                return timespanToAwake.ToString("hh':'mm"); }
            }
        }
        /// <summary>
        /// DeepSleep is a plain int, so only zero is special-cased, giving "0:00". Example: 75
        /// becomes 1 hour 15 minutes, shown "01:15".
        /// </summary>
        public string ConvertedTotalDeepSleep
        {
            get
            {
                if (this.DeepSleep == 0)
                { return ("0:00"); }
                else
                {
                    int hour_deep = this.DeepSleep / 60;
                    int remaingmins_deep = this.DeepSleep - (hour_deep * 60);
                    TimeSpan timespandeep = new TimeSpan(hour_deep, remaingmins_deep, 0);
                    return timespandeep.ToString("hh':'mm");

                }
            }
        }
        /// <summary>
        /// Same conversion for LightSleep. Zero gives "0:00", and 200 minutes gives 3 hours 20
        /// minutes, shown "03:20".
        /// </summary>
        public string ConvertedTotalLightSleep
        {
            get
            {
                if (this.LightSleep == 0)
                { return ("0:00"); }
                else
                {
                    int hour_light = this.LightSleep / 60;
                    int remaingmins_light = this.LightSleep - (hour_light * 60);
                    TimeSpan timespanlight = new TimeSpan(hour_light, remaingmins_light, 0);
                    return timespanlight.ToString("hh':'mm");
                }
            }
        }
        /// <summary>
        /// Same conversion for GoalSleep. Zero gives "0:00", and 480 gives "08:00"; 1440 (24 hours)
        /// shows "00:00" because the day part is dropped.
        /// </summary>
        public string ConvertedGoalSleep
        {
            get
            {
                if (this.GoalSleep == 0)
                { return ("0:00"); }
                else
                {
                    int hour_goal = this.GoalSleep / 60;
                    int remaingmins_goal = this.GoalSleep - (hour_goal * 60);
                    TimeSpan timespangoal = new TimeSpan(hour_goal, remaingmins_goal, 0);
                    return timespangoal.ToString("hh':'mm");
                }
            }
        }
    }
    /// <summary>
    /// Chart-oriented summary in which the sleep amounts are doubles and the minute values used for
    /// labels are kept in separate int properties. It has no constructor and no detail list.
    /// </summary>
    public class SleepChartSeriesData
    {
        /// <summary>
        /// Public field, not a property, like the PatientId in SleepMaster.
        /// </summary>
        public int PatientId;
        int sleepMasterId;
        bool _isAddMode;
        /// <summary>
        /// Non-nullable, unlike SleepMaster.Date, so an unset value reads as DateTime.MinValue.
        /// </summary>
        DateTime measurementDate;
        double totalSleep;
        double deepSleep;
        double lightSleep;
        double awake;
        int goalSleep;
        string comment;
        bool includeInGraph;
        bool isAddedManually;
        bool isUpdatedManually;
        int? deviceId;
        DateTime createdDate;
        DateTime? updatedDate;
        int revision;
        DateTime? deletedDate;
        bool deleted;
        DateTime? globalTime;
        string source;
        string updatedSource;
        bool checkAll;
        string seriesColor_deepSleep;
        string seriesColor_lightSleep;
        string seriesColor_Awake;
        public int SleepMasterId
        {
            get { return sleepMasterId; }
            set { sleepMasterId = value; }
        }
        public bool IsAddMode
        {
            get { return _isAddMode; }
            set { _isAddMode = value; }
        }
        public DateTime MeasurementDate
        {
            get { return measurementDate; }
            set { measurementDate = value; }
        }
        public double TotalSleep
        {
            get { return totalSleep; }
            set { totalSleep = value; }
        }
        public double DeepSleep
        {
            get { return deepSleep; }
            set { deepSleep = value; }
        }
        public double LightSleep
        {
            get { return lightSleep; }
            set { lightSleep = value; }
        }
        public double Awake
        {
            get { return awake; }
            set { awake = value; }
        }
        public int GoalSleep
        {
            get { return goalSleep; }
            set { goalSleep = value; }
        }
        public string Comment
        {
            get { return comment; }
            set { comment = value; }
        }
        public bool IncludeInGraph
        {
            get { return includeInGraph; }
            set { includeInGraph = value; }
        }
        public bool IsAddedManually
        {
            get { return isAddedManually; }
            set { isAddedManually = value; }
        }
        public bool IsUpdatedManually
        {
            get { return isUpdatedManually; }
            set { isUpdatedManually = value; }
        }
        public int? DeviceId
        {
            get { return deviceId; }
            set { deviceId = value; }
        }
        public DateTime CreatedDate
        {
            get { return createdDate; }
            set { createdDate = value; }
        }
        public DateTime? UpdatedDate
        {
            get { return updatedDate; }
            set { updatedDate = value; }
        }
        public int Revision
        {
            get { return revision; }
            set { revision = value; }
        }
        public DateTime? DeletedDate
        {
            get { return deletedDate; }
            set { deletedDate = value; }
        }
        public bool isDeleted
        {
            get { return deleted; }
            set { deleted = value; }
        }
        public DateTime? GlobalTime
        {
            get { return globalTime; }
            set { globalTime = value; }
        }
        public string Source
        {
            get { return source; }
            set { source = value; }
        }
        public string UpdatedSource
        {
            get { return updatedSource; }
            set { updatedSource = value; }
        }
        public bool CheckAll
        {
            get { return checkAll; }
            set { checkAll = value; }
        }
        public string SeriesColor_deepSleep
        {
            get { return seriesColor_deepSleep; }
            set { seriesColor_deepSleep = value; }
        }
        public string SeriesColor_lightSleep
        {
            get { return seriesColor_lightSleep; }
            set { seriesColor_lightSleep = value; }
        }
        public string SeriesColor_Awake
        {
            get { return seriesColor_Awake; }
            set { seriesColor_Awake = value; }
        }
        /// <summary>
        /// Returns 0.2 on every read, independent of any field in the object.
        /// </summary>
        public double TotalSleepBarHeight
        {
            get
            {
                return Convert.ToDouble(0.2);

            }
        }
        /// <summary>
        /// Pre-formatted label strings that the caller assigns; nothing in the class derives them
        /// from the numeric fields.
        /// </summary>
        private string totalSleepValue;
        private string deepSleepValue;
        private string lightSleepValue;
        public string TotalSleepValue
        {
            get { return totalSleepValue; }
            set { totalSleepValue = value; }
        }
        public string DeepSleepValue
        {
            get { return deepSleepValue; }
            set { deepSleepValue = value; }
        }
        public string LightSleepValue
        {
            get { return lightSleepValue; }
            set { lightSleepValue = value; }
        }
        /// <summary>
        /// Minute counts kept apart from the double DeepSleep, LightSleep and Awake values; nothing
        /// here keeps the two sets consistent, so callers must set both.
        /// </summary>
        int deepSleepInMinutes;
        int lightSleepInMinutes;
        int awakeInMinutes;
        public int DeepSleepInMinutes
        {
            get { return deepSleepInMinutes; }
            set { deepSleepInMinutes = value; }

        }
        /// <summary>
        /// The zero test reads the double DeepSleep, while the text comes from DeepSleepInMinutes.
        /// If DeepSleep is 0, the result is "0:00" whatever the minutes hold. If DeepSleep is
        /// non-zero and the minutes are 0, the result is "00:00". Example: DeepSleepInMinutes 95
        /// gives 1 hour 35 minutes, shown "01:35".
        /// </summary>
        public string ConvertedTotalDeepSleep
        {
            get
            {
                if (this.DeepSleep == 0)
                { return ("0:00"); }
                else
                {
                    int hour_deep = DeepSleepInMinutes / 60;
                    int remaingmins_deep = DeepSleepInMinutes - (hour_deep * 60);
                    TimeSpan timespandeep = new TimeSpan(hour_deep, remaingmins_deep, 0);
                    return timespandeep.ToString("hh':'mm");
                }
            }
        }
        public int LightSleepInMinutes
        {
            get { return lightSleepInMinutes; }
            set { lightSleepInMinutes = value; }
        }
        /// <summary>
        /// Mirrors ConvertedTotalDeepSleep. It tests LightSleep for zero but formats
        /// LightSleepInMinutes; 330 minutes gives "05:30".
        /// </summary>
        public string ConvertedTotalLightSleep
        {
            get
            {
                if (this.LightSleep == 0)
                { return ("0:00"); }
                else
                {
                    int hour_light = LightSleepInMinutes / 60;
                    int remaingmins_light = LightSleepInMinutes - (hour_light * 60);
                    TimeSpan timespanlight = new TimeSpan(hour_light, remaingmins_light, 0);
                    return timespanlight.ToString("hh':'mm");

                }
            }
        }
        public int AwakeInMinutes
        {
            get { return awakeInMinutes; }
            set { awakeInMinutes = value; }
        }
        /// <summary>
        /// Tests Awake for zero and formats AwakeInMinutes. The zero case returns "0", as in
        /// SleepMaster.ConvertedTotalAwake, rather than "0:00"; 45 minutes gives "00:45".
        /// </summary>
        public string ConvertedTotalAwake
        {
            get
            {
                if (this.Awake == 0)
                { return ("0"); }
                else
                {
                    int hour_awake = AwakeInMinutes / 60;
                    int remaingmins_awake = AwakeInMinutes - (hour_awake * 60);
                    TimeSpan timespanawake = new TimeSpan(hour_awake, remaingmins_awake, 0);
                    return timespanawake.ToString("hh':'mm");
                }
            }
        }
    }
    /// <summary>
    /// One timed sample of a sleep record, holding only stored values and no computed properties.
    /// It carries a nullable SleepMasterId and may sit in a SleepMaster's SleepDetails list.
    /// </summary>
    public class SleepDetails
    {

        /// <summary>
        /// Public field rather than a property, as in the other two classes.
        /// </summary>
        public int PatientId;
        int sleepDetailId;
        int? sleepMasterId;
        /// <summary>
        /// Nullable timestamp, beside the non-nullable MeasurementTimeWithDate below, which reads
        /// DateTime.MinValue until assigned.
        /// </summary>
        DateTime ?datetime;
        DateTime measurementTimeWithDate;
        /// <summary>
        /// Nullable, so a sample may carry no raw value; callers reading it as int must handle
        /// null.
        /// </summary>
        int? byteValue;
        int? sleepMode;
        bool includeInGraph;
        bool isAddedManually;
        bool isUpdatedManually;
        Guid? keyIdentifier;
        int? deviceId;
        DateTime createdDate;
        DateTime? updatedDate;
        int revision;
        /// <summary>
        /// The CreatedBy, UpdatedBy and DeletedBy values are nullable Guids, so each may be absent
        /// independently of the matching date fields.
        /// </summary>
        Guid? createdBy;
        Guid? updatedBy;
        Guid? deletedBy;
        bool deleted;
        /// <summary>
        /// Nullable bool, so it has three states: true, false, and null for never set.
        /// </summary>
        bool? isUpdated;
        DateTime? globalTime;
        string source;
        string updatedSource;
        bool isNewRecord;
        /// <summary>
        /// Backing field for the public lastRecordOfHistoryTable property; it is a long, unlike the
        /// int identifiers elsewhere.
        /// </summary>
        long lastRecordOfHistoryTable_;
        DateTime? deletedDate;
        public int SleepDetailId
        {
            get { return sleepDetailId; }
            set { sleepDetailId = value; }
        }
        public int? SleepMasterId
        {
            get { return sleepMasterId; }
            set { sleepMasterId = value; }
        }
        public DateTime? Datetime
        {
            get { return datetime; }
            set { datetime = value; }
        }
        public DateTime MeasurementTimeWithDate
        {
            get { return measurementTimeWithDate; }
            set { measurementTimeWithDate = value; }
        }
        public int? ByteValue
        {
            get { return byteValue; }
            set { byteValue = value; }
        }
        public int? SleepMode
        {
            get { return sleepMode; }
            set { sleepMode = value; }
        }
        public bool IncludeInGraph
        {
            get { return includeInGraph; }
            set { includeInGraph = value; }
        }
        public bool IsAddedManually
        {
            get { return isAddedManually; }
            set { isAddedManually = value; }
        }
        public bool IsUpdatedManually
        {
            get { return isUpdatedManually; }
            set { isUpdatedManually = value; }
        }
        public Guid? KeyIdentifier
        {
            get { return keyIdentifier; }
            set { keyIdentifier = value; }
        }
        public int? DeviceId
        {
            get { return deviceId; }
            set { deviceId = value; }
        }
        public DateTime CreatedDate
        {
            get { return createdDate; }
            set { createdDate = value; }
        }
        public DateTime? UpdatedDate
        {
            get { return updatedDate; }
            set { updatedDate = value; }
        }
        public int Revision
        {
            get { return revision; }
            set { revision = value; }
        }
        public Guid? CreatedBy
        {
            get { return createdBy; }
            set { createdBy = value; }
        }
        public Guid? UpdatedBy
        {
            get { return updatedBy; }
            set { updatedBy = value; }
        }
        public Guid? DeletedBy
        {
            get { return deletedBy; }
            set { deletedBy = value; }
        }
        /// <summary>
        /// Backed by the field deleted; DeletedDate and DeletedBy are separate values that this
        /// flag does not set.
        /// </summary>
        public bool IsDeleted
        {
            get { return deleted; }
            set { deleted = value; }
        }
        public bool? IsUpdated
        {
            get { return isUpdated; }
            set { isUpdated = value; }
        }
        public DateTime? GlobalTime
        {
            get { return globalTime; }
            set { globalTime = value; }
        }
        public string Source
        {
            get { return source; }
            set { source = value; }
        }
        public string UpdatedSource
        {
            get { return updatedSource; }
            set { updatedSource = value; }
        }
        /// <summary>
        /// Plain flag with no logic; nothing in this class sets it from SleepDetailId or any other
        /// field.
        /// </summary>
        public bool IsNewRecord
        {
            get { return isNewRecord; }
            set { isNewRecord = value; }
        }
        public long lastRecordOfHistoryTable
        {
            get { return lastRecordOfHistoryTable_; }
            set { lastRecordOfHistoryTable_ = value; }
        }
        public DateTime? DeletedDate
        {
            get { return deletedDate; }
            set { deletedDate = value; }
        }
    }
}
