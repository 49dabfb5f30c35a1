/*
 * Declares plain data types: a table name paired with a priority, enums naming tables, columns,
 * device classes and migration modes, and a generic column-schema pair.
 */
namespace MilaBex.Data {

    public class ListofTables {
        private string tableName;
        /// <summary>
        /// Defaults to 0 until set, and the property adds no checks.
        /// </summary>
        private int priority;

        public string TableName {
            get { return tableName; }
            set { tableName = value; }
        }

        public int Priority {
            get { return priority; }
            set { priority = value; }
        }
    }

    public class Enums1 {

        public Enums1() {

        }

        /// <summary>
        /// Values are implicit, running from Patient = 0 to UserWHRManagement = 15, so reordering
        /// members changes their numbers.
        /// </summary>
        public enum tableName {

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
            UserWHRManagement
        }

        public enum ColumnName {
            PatientID,
            StressLevel,
            UserLevel,
            DeviceClassDurationSettingId
        }

        /// <summary>
        /// Numbers are explicit and not in declaration order, so casting 2 yields
        /// BloodGlucoseMonitor even though it is listed last.
        /// </summary>
        public enum DeviceClassName {
            BloodPressureMonitor = 1,
            DiagnosticScaleMonitor = 3,
            BloodGlucoseMonitor = 2
        }

        public enum MigrationMode {
            DataMigrationMode = 0,
            RestoreApplication = 1,
            SingleUserApplication = 2
        }
    }

    /// <summary>
    /// A column name and the name of its data type, as read from a table's schema.
    /// </summary>
    public class ColumnSchemaEntry<TName, TDataType> {
        /// <summary>
        /// Both properties keep public setters, so the pair can be changed after construction.
        /// </summary>
        public ColumnSchemaEntry(TName name, TDataType dataType) {
            Name = name;
            DataType = dataType;
        }

        public TName Name { get; set; }
        public TDataType DataType { get; set; }
    }
}
