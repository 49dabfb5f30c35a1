using System;

namespace DataMigration
{
    /// <summary>
    /// A table name with its place in the copy order.
    /// </summary>
    public class ListofTables
    {
        public string TableName { get; set; }
        public int Priority { get; set; }
    }

    /// <summary>
    /// One counter per table name and user in LastUsedIdentity.
    /// </summary>
    public class LastUsedIdentity
    {
        public string TableName { get; set; }
        public int Counter { get; set; }
        public int UserId { get; set; }
    }

    public class SyncRecordHistory
    {
        public string TableName { get; set; }
        public int UserId { get; set; }
    }

    public class SynchronizationQueue
    {
        public int UserId { get; set; }
        public string TableName { get; set; }
        public string RecordData { get; set; }
    }

    public class PatientWiseDeviceId
    {
        public int PatientId { get; set; }
        public string DeviceId { get; set; }
    }
}

namespace DataMigration.BusinessRepository
{
    /// <summary>
    /// A column name and the name of its data type, as read from a table's schema.
    /// </summary>
    public class ColumnSchemaEntry<TName, TDataType>
    {
        public ColumnSchemaEntry(TName name, TDataType dataType)
        {
            Name = name;
            DataType = dataType;
        }

        public TName Name { get; set; }
        public TDataType DataType { get; set; }
    }
}
