namespace DataMigration
{
    public class Enums1
    {
        /// <summary>
        /// All Table names are available here to maintain the Application consistence
        /// </summary>
        public enum tableName
        {
            /// <summary>
            /// Members take their values from position, starting at 0. Inserting or reordering
            /// members shifts every later value, so any stored or compared integer would then point
            /// at a different table.
            /// </summary>
            Patient,
            ScaleDeviceProfileInfo,
            Measurements,
            UserDevices,
            UsersInRole,
            UserTargetWeight,
            GlucoseMeasurement,
            ScaleMeasurement,
            Settings,
            DeviceClasses,
            Devices,
            OnlineStorage,
            RoleMaster,
            DeviceClassDurationSettings,
            GlucoseSettings,
            UserWHRManagement,
            Medication,
            LookupDetails,
            LookupMaster,
            MeasurementMedicationRef,
            ASSettings,
            ASMeasurementDetails,
            ASMeasurements,
            MedicationMaster,
            SynchronizationHistory,
            SynchronizationHistoryDetail,
            SynchronizationQueue,
            SyncRecordHistory,
            LastUsedIdentity,
            ReleaseVersionMaster,
            UserSyncSettings,
            SleepMaster,
            SleepDetails,
            POMeasurements,
            PulseMeasurements,
            DiaryFilter,
            UserMedication,
            MedicationTaken,
            TemperatureMeasurements,
            TemperatureSettings,
            UserProfilePicture
        }
        /// <summary>
        /// Unit in which user Measurement is stored
        /// </summary>
        public enum Unit
        {
            /// <summary>
            /// Imperial is pinned to 1, so Metric is 2 and no member has the value 0; a zero read
            /// from storage or a default(Unit) field matches neither name.
            /// </summary>
            Imperial=1,
            Metric
        }

        /// <summary>
        /// Temperature Unit
        /// </summary>
        public enum TemperatureUnit
        {
            /// <summary>
            /// Fahrenheit is 0, so it is the value of any TemperatureUnit field that was never set.
            /// Reordering these two members would swap the stored meaning.
            /// </summary>
            Fahrenheit,
            Celsius   
        }

        /// <summary>
        /// All Column names are available here to maintain the Application consistence
        /// </summary>
        public enum ColumnName
        {
            /// <summary>
            /// Primary Key of Patient Table
            /// </summary>
            PatientID,
            /// <summary>
            /// column of measurements table
            /// </summary>
            StressLevel,
            /// <summary>
            /// Userlevel column for user table
            /// </summary>
            UserLevel,
            DeviceClassDurationSettingId,
            /// <summary>
            /// Measurement Id 
            /// </summary>
            MeasurementID,
            /// <summary>
            /// Primary key for GlucoseMeasurement table
            /// </summary>
            GlucoseMeasurementID,
            /// <summary>
            /// Primary Key for Medication
            /// </summary>
            MedicationId,
            /// <summary>
            /// Primary key for ASMeasurement table
            /// </summary>
            ASMeasurementID,
            /// <summary>
            /// Primary Key for ScaleMeasurement table
            /// </summary>
            ScaleMeasurementID,
            /// <summary>
            /// Primary Key for ASMeasurementDetail table
            /// </summary>
            ASMeasurementDetailID,
            SynchronizationHistoryID,
            ASSettingsID,
            GlucoseSettingId,
            MeasurementMedicationId,
            ScaleDeviceProfileInfoId,
            SettingID,
            UserDeviceID,
            TargetWeightId,
            UserWHRId,
            UserId,
            SleepMasterId,
            SleepDetailId,
            POMeasurementID,
            PulseMeasurementID,
            MedicationTakenId,
            ID,
            SyncSettingsId,
            TemperatureMeasurementID,
            TemperatureSettingsID,
            UserProfilePictureId
        }
        
        /// <summary>
        /// Table prefixes for corresponding tables
        /// </summary>
        public enum TablePrefix
        {
            /// <summary>
            /// Each member is a three-letter code and its spelling is the prefix itself. Values
            /// follow declaration order, so new prefixes go at the end to keep existing values
            /// unchanged.
            /// </summary>
            ASD,
            ASM,
            ASS,
            BPI,
            CLM,
            CLD,
            DDS,
            DEV,
            GLI,
            GLM,
            GLS,
            MMR,
            MEA,
            MED,
            MDM,
            PRO,
            PRD,
            SCI,
            SCM,
            SET,
            SLM,
            SLD,
            USE,
            USD,
            UTW,
            UWM,
            SYH,
            SHD,
            USS,
            POM,
            PUM,
            MMT,
            TEM,
            TMS,
            UPP
        }
        /// <summary>
        /// Table prefixes for corresponding Software
        /// </summary>
        public enum SoftwarePrefix
        {
            /// <summary>
            /// Each member is a two-letter code, and its spelling is the prefix text.
            /// </summary>
            IO,
            AN,
            PC,
            WE,
            WI
        }

        /// <summary>
        /// User level 
        /// </summary>
        public enum UserLevel
        {
            /// <summary>
            /// Lowest level of user
            /// </summary>
            Basic,
            Advanced
           
        }
        /// <summary>
        /// Migration Mode - defines the application use, how to utilize that application, according to which portal will be visible to customer.
        /// </summary>
        public enum MigrationMode
        {            
            /// <summary>
            /// DataMigrationMode is 0, so it is the mode of any unset MigrationMode value.
            /// </summary>
            DataMigrationMode,            
            RestoreApplication,
            SingleUserApplication            
        }
        /// <summary>
        /// Goal Unit
        /// </summary>
        public enum GoalUnit
        {
            Steps,
            /// <summary>
            /// The lowercase spelling carries through to any text produced with ToString or matched
            /// with Enum.Parse without ignoreCase.
            /// </summary>
            calories
            
        }
    }
}
