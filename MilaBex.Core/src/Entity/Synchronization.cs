/*
 * Plain data holders with only auto-properties and no logic, so each keeps whatever callers
 * assign. Synchronization bundles one list per record kind with counters, GUID identifiers and
 * source and destination platform strings in a single object. SynchronizationByJsonObject instead
 * carries records as pairs of a table name and a string payload, which is the same pairing
 * SynchronizationQueue rows use. SynchronizationHistoryDetails and SyncRecordHistory hold
 * per-table bookkeeping: upload and download timings, record counts and statuses, and a last
 * history ID per table and user.
 */
using System;
using System.Collections.Generic;


namespace MilaBex.Core.Entity
{
    /// <summary>
    /// No list is initialized, so on a new instance every list property is null until assigned, and
    /// code that reads one must check for null or assign it first.
    /// </summary>
    public class Synchronization
    {
        public List<GlucoseMeasurement> glucoseMeasurement { get; set; }
        public List<Measurements> bpMeasurement { get; set; }
        public List<ScaleMeasurement> scaleMeasurement { get; set; }
        public List<ASMeasurements> asMeasurement { get; set; }
        public List<ASMeasurementDetails> asMeasurementDetails { get; set; }
        public List<Medication> medication { get; set; }

        public List<MeasurementMedicationRef> measurementMedicationRef { get; set; }
        public List<ASSettings> asSettings { get; set; }
        public List<DeviceClassDurationSettings> deviceClassDurationSettings { get; set; }
        public List<GlucoseSettings> glucoseSettings { get; set; }
        public List<Settings> settings { get; set; }
        public List<UserTargetWeight> userTargetWeight { get; set; }
        public List<UserWHRManagement> userWHRManagements { get; set; }
        public List<UserDevices> userDevices { get; set; }
        public List<LookupMaster> lookupMaster { get; set; }
        public List<LookupDetails> lookupDetails { get; set; }
        public List<Patient> userDetails { get; set; }
        public List<Devices> devices { get; set; }
        public List<MedicationMaster> medicationsMaster { get; set; }
        public List<SleepMaster> SleepMaster { get; set; }
        public List<SleepDetails> SleepDetails { get; set; }
        public List<PulseOximeter> POMeasurements { get; set; }
        public List<PulseMeasurements> PulseMeasurements { get; set; }

        public List<MedicationTaken> MedicationTaken { get; set; }

        public Guid FinalIdentifier { get; set; }

        public string SourcePlateform { get; set; }

        public string DestinationPlateform { get; set; }

        public long SourceSyncId { get; set; }

        public long UserDataSynchronizationID { get; set; }

        /// <summary>
        /// The counts fall into three groups: general, medication and AS details. They are plain
        /// ints with no link to the sizes of the lists above, so nothing here keeps them in step.
        /// </summary>
        public int InsertedCount { get; set; }

        public int UpdatedCount { get; set; }

        public int DeletedCount { get; set; }

        public int InsertedCountMedication { get; set; }

        public int UpdatedCountMedication { get; set; }

        public int DeletedCountMedication { get; set; }

        public int asDetailsInsertedCount { get; set; }

        public int asDetailsUpdatedCount { get; set; }

        public int asDetailsDeletedCount { get; set; }

        /// <summary>
        /// An unset DateTime stays at DateTime.MinValue, which is the only sign here that no end
        /// time was recorded.
        /// </summary>
        public DateTime SynchronizationEndTime { get; set; }

        public Guid UserIdentifier { get; set; }

        /// <summary>
        /// Every Guid identifier below defaults to Guid.Empty until assigned.
        /// </summary>
        public Guid MedicationKeyIdentifier { get; set; }
        public Guid MeasurementMedicationKeyIdentifier { get; set; }

        public Guid MeasurementKeyIdentifier { get; set; }

        public Guid asSettingsKeyIdentifier { get; set; }

        public Guid asMeasurementsKeyIdentifier { get; set; }

        public Guid asMeasurementDetailsKeyIdentifier { get; set; }

        public Guid deviceClassDurationSettingKeyIdentifier { get; set; }

        public Guid glucoseMeasurementKeyIdentifier { get; set; }

        public int TotalProcessRecordsCounts { get; set; }

        public SyncDownload objSyncDownload { get; set; }

        public string[] ProductOverviewImageList { get; set; }

        public string[] ProductOverviewDetailsImageList { get; set; }

        public List<TemperatureMeasurement> TemperatureMeasurements { get; set; }

        public List<TemperatureSettings> TemperatureSettings { get; set; }

        public List<UserProfilePicture> UserProfilePicture { get; set; }

    }
    public class SynchronizationHistoryDetails
    {
        public int SynchronizationHistoryDetailsID { get; set; }
        public int SynchronizationHistoryID { get; set; }
        public string TableName { get; set; }
        public DateTime UploadStartTime { get; set; }
        public DateTime UploadEndTime { get; set; }
        public int UploadedRecords { get; set; }
        /// <summary>
        /// The statuses are bare ints, and this type defines no meaning for their values.
        /// </summary>
        public int UploadStatus { get; set; }
        public DateTime DownloadStartTime { get; set; }
        public DateTime DownloadEndTime { get; set; }
        public int DownloadedRecords { get; set; }
        public int DownloadStatus { get; set; }
        public string Source { get; set; }
    }
    public class SynchronizationQueue
    {
        public int ID { get; set; }
        public int UserId { get; set; }
        public string TableName { get; set; }
        /// <summary>
        /// RecordData is an untyped string, so how its content is read depends on TableName and on
        /// the code that consumes it.
        /// </summary>
        public string RecordData { get; set; }
    }
    public class SyncRecordHistory
    {
        public int ID { get; set; }
        public string TableName { get; set; }
        /// <summary>
        /// Pairs a table name and user with an int history ID; nothing in this type enforces one
        /// row per pair.
        /// </summary>
        public int LastsyncHistoryID { get; set; }
        public int UserId { get; set; }
    }
    public class SynchronizationByJsonObject
    {
        public List<JsonDataRecordsList> jsonDataRecordsList { get; set; }

        public Guid FinalIdentifier { get; set; }

        public string SourcePlateform { get; set; }

        public string DestinationPlateform { get; set; }
        public string SourcePrefix { get; set; }

        /// <summary>
        /// Nullable, so null can mean the flag was not provided, kept apart from an explicit false.
        /// </summary>
        public bool? IsAutomaticSync { get; set; }

        /// <summary>
        /// Null when no client time was sent, rather than DateTime.MinValue.
        /// </summary>
        public DateTime? ClientDateTime { get; set; }
    }

    /// <summary>
    /// Same table-name and payload shape as SynchronizationQueue, without its ID and UserId.
    /// </summary>
    public class JsonDataRecordsList
    {
        public string TableName { get; set; }

        public string RecordData { get; set; }
    }
}
