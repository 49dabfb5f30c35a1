/*
 * Holds date, time, unit, language and update-check preferences alongside record-keeping values:
 * revision counters, created, updated and deleted timestamps, a deletion flag and source tags.
 * Every member is a private field behind a get/set property that stores and returns the value
 * unchanged, so nothing here validates input, derives one value from another or keeps related
 * values consistent.
 */
using System;

namespace MilaBex.Core.Entity
{
    public class Settings
    {
        private int settingId;
        private string dateFormat;
        private string timeFormat;
        private bool is24Hours;
        private string metricFormat;
        /// <summary>
        /// MetricFormat1 is an Enums.Unit stored apart from the string MetricFormat; setting either
        /// leaves the other as it was, so code reading one will not see changes made through the
        /// other.
        /// </summary>
        private Enums.Unit metricFormat1;
        private string language;
        private bool isAutomaticUpdateCheck;
        private string version;
        /// <summary>
        /// This timestamp and the created, updated and deleted dates are nullable and stay null
        /// until assigned, so readers must check HasValue before using them.
        /// </summary>
        private DateTime? globalTime;
        private int revisionCount;
        private DateTime? createdDate;
        private DateTime? updatedDate;
        private DateTime? deletedDate;
        /// <summary>
        /// Revision is a nullable int kept apart from the non-nullable RevisionCount, which starts
        /// at 0; neither property updates the other.
        /// </summary>
        private int? revision;
        /// <summary>
        /// IsDeleted is a three-state bool?, so null, false and true are distinct; IsNewRecord
        /// below it is a plain bool that defaults to false.
        /// </summary>
        private bool? isDeleted;
        private bool isNewRecord;
        private string dataUploadEnvironment;
        private string interimVersion;
        private Guid oldRecordIdentifier;
        /// <summary>
        /// FirstDayofWeek is a plain int with no range check, so any integer can be stored.
        /// </summary>
        private int firstDayofWeek;
        private string source;
        private string updatedSource;

        public int SettingID { get { return this.settingId; } set { this.settingId = value; } }
        public string DateFormat { get { return this.dateFormat; } set { this.dateFormat = value; } }
        public string TimeFormat { get { return this.timeFormat; } set { this.timeFormat = value; } }
        public bool Is24Hours { get { return this.is24Hours; } set { this.is24Hours = value; } }
        public string MetricFormat { get { return this.metricFormat; } set { this.metricFormat = value; } }
        public Enums.Unit MetricFormat1 { get { return this.metricFormat1; } set { this.metricFormat1 = value; } }
        public string Language { get { return this.language; } set { this.language = value; } }
        public bool IsAutomaticUpdateCheck { get { return this.isAutomaticUpdateCheck; } set { this.isAutomaticUpdateCheck = value; } }
        public string Version { get { return this.version; } set { this.version = value; } }
        public DateTime? GlobalTime { get { return this.globalTime; } set { this.globalTime = value; } }
        public int RevisionCount { get { return this.revisionCount; } set { this.revisionCount = value; } }
        public DateTime? CreatedDate { get { return this.createdDate; } set { this.createdDate = value; } }
        public DateTime? UpdatedDate { get { return this.updatedDate; } set { this.updatedDate = value; } }
        public DateTime? DeletedDate { get { return this.deletedDate; } set { this.deletedDate = value; } }
        public int? Revision { get { return this.revision; } set { this.revision = value; } }
        public bool? IsDeleted { get { return this.isDeleted; } set { this.isDeleted = value; } }
        public bool IsNewRecord { get { return this.isNewRecord; } set { this.isNewRecord = value; } }
        public string DataUploadEnvironment { get { return this.dataUploadEnvironment; } set { this.dataUploadEnvironment = value; } }
        public string InterimVersion { get { return this.interimVersion; } set { this.interimVersion = value; } }
        public Guid OldRecordIdentifier { get { return this.oldRecordIdentifier; } set { this.oldRecordIdentifier = value; } }
        public int FirstDayofWeek { get { return this.firstDayofWeek; } set { this.firstDayofWeek = value; } }
        public string Source { get { return this.source; } set { this.source = value; } }
        public string UpdatedSource { get { return this.updatedSource; } set { this.updatedSource = value; } }
    }
}
