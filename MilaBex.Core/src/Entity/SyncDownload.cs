/*
 * Carries one download request as plain settable properties with no logic. Each table has an int
 * LastCount, and the request also carries the client's time, a last sync date, a Guid, platform
 * texts, a source prefix and whether the sync was automatic.
 */
using System;

namespace MilaBex.Core.Entity
{
    /// <summary>
    /// Request of a cloud download: the last record counts per table and the source of the request.
    /// </summary>
    public class SyncDownload
    {
        public int ASMeasurementDetailsLastCount { get; set; }
        public int ASMeasurementsLastCount { get; set; }
        public int ASSettingsLastCount { get; set; }
        /// <summary>
        /// Both DateTime members are not nullable, so a request built without them carries
        /// DateTime.MinValue.
        /// </summary>
        public DateTime ClientDateTime { get; set; }
        public string CurrentPlateformVersions { get; set; }
        public int DeviceClassDurationSettingsLastCount { get; set; }
        public Guid FinalIdentifier { get; set; }
        public int GlucoseMeasurementLastCount { get; set; }
        public int GlucoseSettingsLastCount { get; set; }
        /// <summary>
        /// False unless it is set, so a request that never assigns it reads as not automatic.
        /// </summary>
        public bool IsAutomaticSync { get; set; }
        /// <summary>
        /// This is one date for all the download tables, while the counts are kept per table.
        /// </summary>
        public DateTime LastSyncDateForDownlaodTables { get; set; }
        public int MeasurementMedicationRefLastCount { get; set; }
        public int MeasurementsLastCount { get; set; }
        public int MedicationLastCount { get; set; }
        public int MedicationTakenLastCount { get; set; }
        public int POMeasurementLastCount { get; set; }
        public int PulseMeasurementsLastCount { get; set; }
        public int ScaleMeasurementLastCount { get; set; }
        public int SettingsLastCount { get; set; }
        public int SleepDetailsLastCount { get; set; }
        public int SleepMasterLastCount { get; set; }
        public string SourcePlateform { get; set; }
        public string SourcePrefix { get; set; }
        public int TemperatureMeasurementLastCount { get; set; }
        public int TemperatureSettingsLastCount { get; set; }
        public int UserDevicesLastCount { get; set; }
        public int UserLastCount { get; set; }
        public int UserMedicationLastCount { get; set; }
        public int UserProfilePicLastCount { get; set; }
        public int UserTargetWeightLastCount { get; set; }
        public int UserWHRManagementLastCount { get; set; }
    }
}
