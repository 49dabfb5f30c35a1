namespace MilaBex.Core.Entity
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Pulse oximeter Model
    /// </summary>
    public class PulseOximeter
    {
        /// <summary>
        /// get or set pulse oximeter measurement id.
        /// </summary>
        private int pomeasurementID;

        /// <summary>
        /// get or set patient id.
        /// </summary>
        private int patientId;

        /// <summary>
        /// get or set Duration.
        /// </summary>
        private int duration;

        /// <summary>
        /// get or set  SPO2MinVal.
        /// </summary>
        private int spo2MinVal;

        /// <summary>
        /// get or set SPO2MaxVal.
        /// </summary>
        private int spo2MaxVal;

        /// <summary>
        /// get or set SPO2AvgVal.
        /// </summary>
        private int spo2AvgVal;

        /// <summary>
        /// get or set pulseMinVal.
        /// </summary>
        private int pulseMinVal;

        /// <summary>
        /// get or set PulseMaxVal.
        /// </summary>
        private int pulseMaxVal;

        /// <summary>
        /// get or set PulseAvgVal.
        /// </summary>
        private int pulseAvgVal;

        /// <summary>
        /// get or set AvgSPO2AvgVal.
        /// </summary>
        private double avgSPO2AvgVal;

        /// <summary>
        /// get or set AvgPulseAvgVal.
        /// </summary>
        private double avgPulseAvgVal;

        /// <summary>
        /// get or set DeviceId.
        /// </summary>
        private int deviceId;

        /// <summary>
        /// get or set Revision.
        /// </summary>
        private int revision;

        /// <summary>
        /// get or set RevisionCount.
        /// </summary>
        private int revisionCount;

        /// <summary>
        /// get or set Sequence.
        /// </summary>
        private int sequence;

        /// <summary>
        /// get or set DeviceClientRelationshipId.
        /// </summary>
        private int deviceClientRelationshipId;

        /// <summary>
        /// get or set StartDate.
        /// </summary>
        private DateTime startDate;

        /// <summary>
        /// get or set StartTime.
        /// </summary>
        private DateTime startTime;

        /// <summary>
        /// get or set EndDate.
        /// </summary>
        private DateTime endDate;

        /// <summary>
        /// get or set EndTime.
        /// </summary>
        private DateTime endTime;

        /// <summary>
        /// get or set CreatedDate.
        /// </summary>
        private DateTime createdDate;

        /// <summary>
        /// get or set updated date.
        /// </summary>
        private Nullable<DateTime> updatedDate;
        /// <summary>
        /// get or set deletedDate date.
        /// </summary>
        private Nullable<DateTime> deletedDate;

        /// <summary>
        /// get or set global time.
        /// </summary>
        private DateTime globalTime;

        /// <summary>
        /// get or set Comment.
        /// </summary>
        private string comment;

        /// <summary>
        /// get or set DeviceName.
        /// </summary>
        private string deviceName;

        /// <summary>
        /// get or set MedicationName.
        /// </summary>
        private string medicationName;

        /// <summary>
        /// get or set DeviceClientRelationshipSource.
        /// </summary>
        private string deviceClientRelationshipSource;

        /// <summary>
        /// get or set Source.
        /// </summary>
        private string source;

        /// <summary>
        /// get or set UpdatedSource.
        /// </summary>
        private string updatedSource;

        /// <summary>
        /// get or set CommentWithMedication.
        /// </summary>
        private string commentWithMedication;

        /// <summary>
        /// get or set IncludeInGraph.
        /// </summary>
        private bool includeInGraph;

        /// <summary>
        /// get or set IsAddedManually.
        /// </summary>
        private bool isAddedManually;

        /// <summary>
        /// get or set IsUpdatedManually.
        /// </summary>
        private bool isUpdatedManually;

        /// <summary>
        /// get or set IsDeleted.
        /// </summary>
        private bool isDeleted;

        /// <summary>
        /// get or set IsNewRecord.
        /// </summary>
        private bool isNewRecord;

        /// <summary>
        /// get or set IsInvalidData
        /// </summary>
        private bool isInvalidData;

        /// <summary>
        /// get or set CheckAll. 
        /// </summary>
        private bool checkAll;

        /// <summary>
        /// get or set check wheather add or edit mode.
        /// </summary>
        private bool isAddMode;

        /// <summary>
        /// get or set MedicationRefId.
        /// </summary>
        private List<MeasurementMedicationRef> medicationRefs;

        /// <summary>
        /// get or set MeasurementMedicationRefToInsert.
        /// </summary>
        private List<MeasurementMedicationRef> measurementMedicationRefToInsert;

        /// <summary>
        /// get or set PointColor.
        /// </summary>
        private string pointColor;

        /// <summary>
        /// get or set SPO2AvgValPointColor.
        /// </summary>
        private string sPO2AvgValPointColor;

        /// <summary>
        /// get or set PulsePointColor.
        /// </summary>
        private string pulsePointColor;


        /// <summary>
        /// get or set SeriesColor.
        /// </summary>
        private string seriesColor;

        /// <summary>
        /// get or set SeriesCount.
        /// </summary>
        private int seriesCount;

        /// <summary>
        /// get or set MeasurementDateView.
        /// </summary>
        private string measurementDateView;


        /// <summary>
        /// get or set MeasurementDate.
        /// </summary>
        private Nullable<DateTime> measurementDate;

        /// <summary>
        /// get or set MeasurementTime.
        /// </summary>
        private Nullable<DateTime> measurementTime;


        /// <summary>
        /// get or set MeasurementID.
        /// </summary>
        private int measurementID;

        /// <summary>
        /// get or set tempMeasurementID.
        /// </summary>
        private int tempMeasurementId;

        /// <summary>
        /// get or set DeviceClassDurationSettingId.
        /// </summary>
        private int pulseOximeterClassDurationSettingId;

        /// <summary>
        /// get or set AllData.
        /// </summary>
        private List<PulseOximeter> allData;

        #region Properties

        /// <summary>
        /// Gets or sets POMeasurementId
        /// </summary>
        public int POMeasurementId
        {
            // POMeasurementId and MeasurementID have separate backing fields, and nothing in this
            // class keeps them equal.
            get { return pomeasurementID; }
            set { pomeasurementID = value; }
        }

        /// <summary>
        /// Gets or sets PatientId
        /// </summary>
        public int PatientId
        {
            get
            {
                return patientId;
            }
            set
            {
                patientId = value;
            }
        }

        /// <summary>
        /// Gets or sets Duration
        /// </summary>
        public int Duration
        {
            // Held in minutes, because ConvertedDuration reads it with TimeSpan.FromMinutes. A
            // value of 0 is shown as "00:00".
            get { return duration; }
            set { duration = value; }
        }

        /// <summary>
        /// Gets or sets SPO2MinVal
        /// </summary>
        public int SPO2MinVal
        {
            get { return spo2MinVal; }
            set { spo2MinVal = value; }
        }

        /// <summary>
        /// Gets or sets SPO2MaxVal
        /// </summary>
        public int SPO2MaxVal
        {
            get { return spo2MaxVal; }
            set { spo2MaxVal = value; }
        }

        /// <summary>
        /// Gets or sets SPO2AvgVal
        /// </summary>
        public int SPO2AvgVal
        {
            get { return spo2AvgVal; }
            set { spo2AvgVal = value; }
        }

        /// <summary>
        /// Gets or sets PulseMinVal
        /// </summary>
        public int PulseMinVal
        {
            get { return pulseMinVal; }
            set { pulseMinVal = value; }
        }

        /// <summary>
        /// Gets or sets PulseMaxVal
        /// </summary>
        public int PulseMaxVal
        {
            get { return pulseMaxVal; }
            set { pulseMaxVal = value; }
        }

        /// <summary>
        /// Gets or sets PulseAvgVal
        /// </summary>
        public int PulseAvgVal
        {
            get { return pulseAvgVal; }
            set { pulseAvgVal = value; }
        }

        /// <summary>
        /// Gets or sets AvgSPO2AvgVal
        /// </summary>
        public double AvgSPO2AvgVal
        {
            // A double, unlike the whole-number SPO2AvgVal, so it keeps fractions. Nothing in this
            // class ties the two values together.
            get { return avgSPO2AvgVal; }
            set { avgSPO2AvgVal = value; }
        }

        /// <summary>
        /// Gets or sets AvgPulseAvgVal
        /// </summary>
        public double AvgPulseAvgVal
        {
            // A double, unlike the whole-number PulseAvgVal. Neither property updates the other.
            get { return avgPulseAvgVal; }
            set { avgPulseAvgVal = value; }
        }

        /// <summary>
        /// Gets or sets DeviceId
        /// </summary>
        public int DeviceId
        {
            get { return deviceId; }
            set { deviceId = value; }
        }

        /// <summary>
        /// Gets or sets Revision
        /// </summary>
        public int Revision
        {
            get { return revision; }
            set { revision = value; }
        }

        /// <summary>
        /// Gets or sets RevisionCount
        /// </summary>
        public int RevisionCount
        {
            get { return revisionCount; }
            set { revisionCount = value; }
        }

        /// <summary>
        /// Gets or sets Sequence
        /// </summary>
        public int Sequence
        {
            get { return sequence; }
            set { sequence = value; }
        }

        /// <summary>
        /// Gets or sets DeviceClientRelationshipId
        /// </summary>
        public int DeviceClientRelationshipId
        {
            get { return deviceClientRelationshipId; }
            set { deviceClientRelationshipId = value; }
        }

        /// <summary>
        /// Gets or sets StartDate
        /// </summary>
        public DateTime StartDate
        {
            // StartDate and StartTime are separate values. The display properties read only the
            // date of one and only the time of the other, so each needs to hold just its own part
            // correctly.
            get { return startDate; }
            set { startDate = value; }
        }
        /// <summary>
        /// Gets ConvertedStartDate
        /// </summary>
        public String ConvertedStartDate
        {
            get
            {
                // Only the date part of StartDate is shown, in the current culture's short date
                // pattern, so the text follows the user's regional settings. The time of day comes
                // from StartTime through ConvertedStartTime.
                return StartDate.ToShortDateString();
            }

        }

        /// <summary>
        /// Gets or sets StartTime
        /// </summary>
        public DateTime StartTime
        {
            get { return startTime; }
            set { startTime = value; }
        }

        /// <summary>
        /// Gets ConvertedStartTime
        /// </summary>
        public String ConvertedStartTime
        {
            get
            {
                // The 12-hour text uses the invariant culture, so the designator is always "AM" or
                // "PM" and the separator a colon, whatever the Windows regional settings are. For
                // example, 14:05 becomes "02:05 PM".
                if (!GeneralDeclaration.settings.Is24Hours)
                    return StartTime.ToString("hh:mm tt", System.Globalization.CultureInfo.InvariantCulture);
                else
                {
                    // The 24-hour text keeps the current culture but quotes the colon, so the
                    // separator stays ":" and 14:05 becomes "14:05". The setting is read on every
                    // get, so switching modes shows on the next read without touching the record.
                    if (GeneralDeclaration.settings.Is24Hours)
                        return StartTime.ToString("HH':'mm");
                    else
                        return "0";
                }
            }

        }

        /// <summary>
        /// Gets or sets EndDate
        /// </summary>
        public DateTime EndDate
        {
            get { return endDate; }
            set { endDate = value; }
        }
        /// <summary>
        /// Gets ConvertedEndDate
        /// </summary>
        public String ConvertedEndDate
        {
            get
            {
                return EndDate.ToShortDateString();
            }

        }

        /// <summary>
        /// Gets or sets EndTime
        /// </summary>
        public DateTime EndTime
        {
            get { return endTime; }
            set { endTime = value; }
        }
        /// <summary>
        /// Gets ConvertedEndTime
        /// </summary>
        public String ConvertedEndTime
        {
            get
            {
                // Same rule as ConvertedStartTime: the 12-hour text uses the invariant culture, so
                // 09:30 becomes "09:30 AM" with a fixed designator.
                if (!GeneralDeclaration.settings.Is24Hours)
                    return EndTime.ToString("hh:mm tt", System.Globalization.CultureInfo.InvariantCulture);
                else
                {
                    // The 24-hour text quotes the colon so it stays ":" under any culture, and
                    // 21:30 becomes "21:30".
                    if (GeneralDeclaration.settings.Is24Hours)
                        return EndTime.ToString("HH':'mm");
                    else
                        return "0";
                }
            }

        }


        /// <summary>
        /// Gets ConvertedDurtion
        /// </summary>
        public string ConvertedDuration
        {
            get
            {
                // Zero stands for no duration and skips the TimeSpan step. Every other value,
                // including negatives, goes through it.
                if (Duration != 0)
                {
                    // Duration is taken as whole minutes. The hh specifier shows only the hours
                    // component, 0 to 23, so 90 gives "01:30" but 1500 minutes (a day and an hour)
                    // gives "01:00". Custom TimeSpan formats print no sign, so -90 also gives
                    // "01:30".
                    TimeSpan time = TimeSpan.FromMinutes(Duration);
                    return time.ToString(@"hh\:mm");
                }
                else
                {
                    // This is the same text the formatting path would give for zero minutes, so an
                    // unset duration and a zero duration both read "00:00".
                    return "00:00";
                }
            }
        }

        /// <summary>
        /// Gets ConvertedSPO2MinVal
        /// </summary>
        public string ConvertedSPO2MinVal
        {
            get
            {
                // A zero minimum counts as no reading and yields null instead of "0". Any other
                // value, negative included, becomes its current-culture integer text.
                if (SPO2MinVal != 0)
                {

                    return SPO2MinVal.ToString();
                }
                else
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// Gets ConvertedSPO2MaxVal
        /// </summary>
        public string ConvertedSPO2MaxVal
        {
            get
            {
                // Same rule as ConvertedSPO2MinVal: zero yields null, and any other value yields
                // its integer text.
                if (SPO2MaxVal != 0)
                {
                    return SPO2MaxVal.ToString();
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Gets or sets CreatedDate
        /// </summary>
        public DateTime CreatedDate
        {
            get { return createdDate; }
            set { createdDate = value; }
        }


        /// <summary>
        /// Gets or sets updated Date.
        /// </summary>
        public Nullable<DateTime> UpdatedDate
        {
            // Nullable, unlike CreatedDate. Readers must check HasValue first, because Value
            // throws InvalidOperationException when it is empty.
            get { return updatedDate; }
            set { updatedDate = value; }
        }

        /// <summary>
        /// Gets or sets DeletedDate
        /// </summary>
        public Nullable<DateTime> DeletedDate
        {
            // Nullable like UpdatedDate. Check HasValue before reading Value. IsDeleted is a
            // separate flag, and nothing here keeps the two in step.
            get { return deletedDate; }
            set { deletedDate = value; }
        }


        /// <summary>
        /// Gets or sets GlobalTime
        /// </summary>
        public DateTime GlobalTime
        {
            get { return globalTime; }
            set { globalTime = value; }
        }

        /// <summary>
        /// Gets or sets Comment
        /// </summary>
        public string Comment
        {
            get { return comment; }
            set { comment = value; }
        }

        /// <summary>
        /// Gets or sets DeviceName
        /// </summary>
        public string DeviceName
        {
            get
            {
                return deviceName;
            }

            set
            {
                deviceName = value;
            }
        }

        /// <summary>
        /// Gets or sets MedicationName
        /// </summary>
        public string MedicationName
        {
            get
            {
                return medicationName;
            }

            set
            {
                medicationName = value;
            }
        }

        /// <summary>
        /// Gets or sets DeviceClientRelationshipSource
        /// </summary>
        public string DeviceClientRelationshipSource
        {
            get { return deviceClientRelationshipSource; }
            set { deviceClientRelationshipSource = value; }
        }

        /// <summary>
        /// Gets or sets Source
        /// </summary>
        public string Source
        {
            get { return source; }
            set { source = value; }
        }

        /// <summary>
        /// Gets or sets UpdatedSource
        /// </summary>
        public string UpdatedSource
        {
            get { return updatedSource; }
            set { updatedSource = value; }
        }

        /// <summary>
        /// Gets or sets CommentWithMedication
        /// </summary>
        public string CommentWithMedication
        {
            get { return commentWithMedication; }
            set { commentWithMedication = value; }
        }

        /// <summary>
        /// Gets or sets IncludeInGraph
        /// </summary>
        public bool IncludeInGraph
        {
            get
            {
                return includeInGraph;
            }
            set
            {
                includeInGraph = value;
            }
        }

        /// <summary>
        /// Gets or sets IsAddedManually.
        /// </summary>
        public bool IsAddedManually
        {
            get
            {
                return this.isAddedManually;
            }

            set
            {
                // Stored independently of IsUpdatedManually. Either flag alone makes
                // ShowImageForIsManualy true.
                this.isAddedManually = value;
            }
        }

        /// <summary>
        /// Gets or sets IsUpdatedManually.
        /// </summary>
        public bool IsUpdatedManually
        {
            get
            {
                return this.isUpdatedManually;
            }

            set
            {
                this.isUpdatedManually = value;
            }
        }

        /// <summary>
        /// Gets or sets IsDeleted.
        /// </summary>
        public bool IsDeleted
        {
            get
            {
                return this.isDeleted;
            }

            set
            {
                this.isDeleted = value;
            }
        }

        /// <summary>
        /// Gets or sets IsNewRecord.
        /// </summary>
        public bool IsNewRecord
        {
            get
            {
                return this.isNewRecord;
            }

            set
            {
                this.isNewRecord = value;
            }
        }

        /// <summary>
        /// Gets or sets IsInvalidData.
        /// </summary>
        public bool IsInvalidData
        {
            get
            {
                return this.isInvalidData;
            }

            set
            {
                this.isInvalidData = value;
            }
        }

        /// <summary>
        /// Gets or sets CheckAll.
        /// </summary>
        public bool CheckAll
        {
            get
            {
                return this.checkAll;
            }

            set
            {
                this.checkAll = value;
            }
        }

        /// <summary>
        /// Gets or sets check wheather add or edit mode.
        /// </summary>
        public bool IsAddMode
        {
            get
            {
                return this.isAddMode;
            }

            set
            {
                this.isAddMode = value;
            }
        }

        /// <summary>
        /// Gets or sets MedicationRefId
        /// </summary>
        public List<MeasurementMedicationRef> medicationRefList
        {
            get
            {
                // Returns the stored list itself, not a copy, so a caller's changes show in this
                // record. It stays null until something assigns it, because no initializer sets
                // it.
                return medicationRefs;
            }

            set
            {
                medicationRefs = value;
            }
        }

        /// <summary>
        /// Gets or sets MeasurementMedicationRefToInsert
        /// </summary>
        public List<MeasurementMedicationRef> MeasurementMedicationRefToInsert
        {
            get
            {
                // Returns the stored list itself, not a copy. It is null until assigned and is
                // independent of medicationRefList.
                return measurementMedicationRefToInsert;
            }

            set
            {
                measurementMedicationRefToInsert = value;
            }
        }

        /// <summary>
        /// Gets ShowImageForIsManualy or IsUpdatedManualy
        /// </summary>
        public bool ShowImageForIsManualy
        {
            get
            {
                // True when either manual flag is set. Nothing is stored; the two flags are read
                // on each get, so setting either one changes this at once.
                if (IsUpdatedManually == true || IsAddedManually == true)
                    return true;
                else
                    return false;
            }
        }
        /// <summary>
        /// Gets or sets PointColor
        /// </summary>
        public string PointColor
        {
            get
            {
                return this.pointColor;
            }

            set
            {
                this.pointColor = value;
            }
        }

        /// <summary>
        /// Gets or sets SPO2AvgValPointColor
        /// </summary>
        public string SPO2AvgValPointColor
        {
            get
            {
                return this.sPO2AvgValPointColor;
            }

            set
            {
                this.sPO2AvgValPointColor = value;
            }
        }

        /// <summary>
        /// Gets or sets PulsePointColor
        /// </summary>
        public string PulsePointColor
        {
            get
            {
                return this.pulsePointColor;
            }

            set
            {
                this.pulsePointColor = value;
            }
        }


        /// <summary>
        /// Gets or sets SeriesColor
        /// </summary>
        public string SeriesColor
        {
            get
            {
                return this.seriesColor;
            }

            set
            {
                this.seriesColor = value;
            }
        }

        /// <summary>
        /// Gets or sets SeriesCount
        /// </summary>
        public int SeriesCount
        {
            // A plain stored count. Nothing here checks it against SeriesColor or the number of
            // records in AllData.
            get
            {
                return this.seriesCount;
            }

            set
            {
                this.seriesCount = value;
            }
        }

        /// <summary>
        /// Gets or sets MeasurementDateView
        /// </summary>
        public string MeasurementDateView
        {
            // A plain stored string, not derived from MeasurementDate. The two can differ unless
            // whoever sets them keeps them in step.
            get
            {
                return measurementDateView;
            }
            set
            {
                measurementDateView = value;
            }
        }

        /// <summary>
        /// Gets or sets MeasurementDate
        /// </summary>
        public Nullable<DateTime> MeasurementDate
        {
            // Nullable, unlike StartDate. Readers must check HasValue before using Value.
            get
            {
                return measurementDate;
            }
            set
            {
                measurementDate = value;
            }
        }

        /// <summary>
        /// Gets or sets MeasurementTime
        /// </summary>
        public Nullable<DateTime> MeasurementTime
        {
            get
            {
                return measurementTime;
            }
            set
            {
                measurementTime = value;
            }
        }

        /// <summary>
        /// Gets or sets MeasurementID
        /// </summary>
        public int MeasurementID
        {
            get { return measurementID; }
            set { measurementID = value; }
        }

        /// <summary>
        /// Gets or sets tempMeasurementID
        /// </summary>
        public int tempMeasurementID
        {
            // Kept apart from MeasurementID and POMeasurementId. None of the three setters changes
            // another.
            get { return this.tempMeasurementId; }
            set { tempMeasurementId = value; }
        }
        /// <summary>
        /// Gets or sets DeviceClassDurationSettingId
        /// </summary>
        public int DeviceClassDurationSettingId
        {
            get
            {
                // The public name differs from the backing field name. Anything that binds or maps
                // by name sees DeviceClassDurationSettingId.
                return this.pulseOximeterClassDurationSettingId;
            }
            set
            {
                this.pulseOximeterClassDurationSettingId = value;
            }
        }

        /// <summary>
        /// Gets or sets AllData
        /// </summary>
        public List<PulseOximeter> AllData
        {
            get
            {
                // Returns the stored list itself and is null until assigned. Its items are the
                // same type as this record, and nothing here fills them in from this instance.
                return allData;
            }

            set
            {
                allData = value;
            }
        }

        #endregion
    }
}
