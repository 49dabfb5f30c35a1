/*
 * Builds and rewrites record source strings, seeds the per-patient LastUsedIdentity and
 * SyncRecordHistory tables, inserts SynchronizationQueue rows, and patches migrated data in the
 * new database according to the old database's version. Source strings follow a fixed layout that
 * GenerateSource builds and UpdateSource rewrites in place, and both use the static VersionNr.
 * Seeding works in two steps: static generators build lists of default objects, then each item
 * becomes an INSERT string run through ExecuteNonQueryWithConnectionString on oleDbNewConnection.
 * The update methods first read the old version from the old Settings table and then change rows
 * in the new database. Most failures are caught, written to the migration log and flagged in the
 * shared errorOccur field rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Windows.Forms;
namespace DataMigration
{
    public partial class DataMigrationRepository
    {
        /// <summary>
        /// This method returns table prefix based upon table name.
        /// </summary>
        /// <param name="tableName">Enum containing name of the table whose prefix is to be found.</param>
        /// <returns>Returns prefix of the table.</returns>
        public string GetTablePrefixFromTableName(Enums1.tableName tableName)
        {
            // Starts empty, so a table with no case below, such as UserSyncSettings or
            // MedicationMaster, yields an empty prefix. Passed to GenerateSource, that gives a
            // source three characters shorter.
            string tablePrefix = string.Empty;
            // Each case maps a table to a three-letter TablePrefix member, and the prefix text is
            // the member's name: Measurements gives "MEA" and Patient gives "USE".
            switch (tableName)
            {
                case Enums1.tableName.ASMeasurementDetails:
                    tablePrefix = Enums1.TablePrefix.ASD.ToString();
                    break;
                case Enums1.tableName.ASMeasurements:
                    tablePrefix = Enums1.TablePrefix.ASM.ToString();
                    break;
                case Enums1.tableName.ASSettings:
                    tablePrefix = Enums1.TablePrefix.ASS.ToString();
                    break;
                case Enums1.tableName.TemperatureSettings:
                    tablePrefix = Enums1.TablePrefix.TMS.ToString();
                    break;
                case Enums1.tableName.DeviceClassDurationSettings:
                    tablePrefix = Enums1.TablePrefix.DDS.ToString();
                    break;
                case Enums1.tableName.GlucoseMeasurement:
                    tablePrefix = Enums1.TablePrefix.GLM.ToString();
                    break;
                case Enums1.tableName.GlucoseSettings:
                    tablePrefix = Enums1.TablePrefix.GLS.ToString();
                    break;
                case Enums1.tableName.MeasurementMedicationRef:
                    tablePrefix = Enums1.TablePrefix.MMR.ToString();
                    break;
                case Enums1.tableName.Measurements:
                    tablePrefix = Enums1.TablePrefix.MEA.ToString();
                    break;
                case Enums1.tableName.Medication:
                    tablePrefix = Enums1.TablePrefix.MED.ToString();
                    break;
                case Enums1.tableName.ScaleMeasurement:
                    tablePrefix = Enums1.TablePrefix.SCM.ToString();
                    break;
                case Enums1.tableName.Settings:
                    tablePrefix = Enums1.TablePrefix.SET.ToString();
                    break;
                case Enums1.tableName.UserDevices:
                    tablePrefix = Enums1.TablePrefix.USD.ToString();
                    break;
                case Enums1.tableName.UserTargetWeight:
                    tablePrefix = Enums1.TablePrefix.UTW.ToString();
                    break;
                case Enums1.tableName.Patient:
                    tablePrefix = Enums1.TablePrefix.USE.ToString();
                    break;
                case Enums1.tableName.UserWHRManagement:
                    tablePrefix = Enums1.TablePrefix.UWM.ToString();
                    break;
                case Enums1.tableName.Devices:
                    tablePrefix = Enums1.TablePrefix.DEV.ToString();
                    break;
                case Enums1.tableName.SynchronizationHistory:
                    tablePrefix = Enums1.TablePrefix.SYH.ToString();
                    break;
                case Enums1.tableName.SynchronizationHistoryDetail:
                    tablePrefix = Enums1.TablePrefix.SHD.ToString();
                    break;
                case Enums1.tableName.SleepMaster:
                    tablePrefix = Enums1.TablePrefix.SLM.ToString();
                    break;
                case Enums1.tableName.SleepDetails:
                    tablePrefix = Enums1.TablePrefix.SLD.ToString();
                    break;
                case Enums1.tableName.POMeasurements:
                    tablePrefix = Enums1.TablePrefix.POM.ToString();
                    break;
                case Enums1.tableName.PulseMeasurements:
                    tablePrefix = Enums1.TablePrefix.PUM.ToString();
                    break;
                case Enums1.tableName.TemperatureMeasurements:
                    tablePrefix = Enums1.TablePrefix.TEM.ToString();
                    break;
                case Enums1.tableName.MedicationTaken:
                    tablePrefix = Enums1.TablePrefix.MMT.ToString();
                    break;
                case Enums1.tableName.UserProfilePicture:
                    tablePrefix = Enums1.TablePrefix.UPP.ToString();
                    break;

            }
            return tablePrefix;
        }        

        /// <summary>
        /// Fetche current version from ReleaseVersionMaster
        /// </summary>
        /// <returns>Returns the version number, or an empty string if none is found.</returns>
        public string GetCurrentVersion()
        {
            try
            {
                // Only the first row's VersionNr is read; any further rows are ignored.
                string querryString = @"select VersionNr from ReleaseVersionMaster";
                DataTable dtReleaseVersion = new DataTable();
                dtReleaseVersion = ExecuteQueryWithConnectionString(querryString, oleDbNewConnection);
                // A null table, no rows, or a blank or whitespace-only value all give "".
                if (dtReleaseVersion != null && dtReleaseVersion.Rows.Count > 0)
                {
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(dtReleaseVersion.Rows[0]["VersionNr"])))
                        return Convert.ToString(dtReleaseVersion.Rows[0]["VersionNr"]);
                    else return "";
                }
                else
                    return "";
            }
            catch (Exception ex)
            {
                // The exception is not rethrown, so a caller sees "" both for a missing version
                // and for a failed read; only errorOccur and the log tell them apart.
                errorOccur = true;
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);
                return "";
            }
        }

        /// <summary>
        /// Generates source by using record number and other source parameters.
        /// </summary>
        /// <param name="tablePrefix">Prefix of the table.</param>
        /// <param name="recordNumber">Number whose record is to be source.</param>
        /// <param name="deviceId">Id of the device. Default value is "******"</param>
        /// <returns>Returns source generated with parameters.</returns>
        public static string GenerateSource(string tablePrefix, int recordNumber = 0, string deviceId = "******")
        {
            // A null or empty device id is replaced by the six-character default so the device
            // part keeps its width.
            if (string.IsNullOrEmpty(deviceId))
            {
                deviceId = "******";
            }
            string strSource = string.Empty;
            // The layout is "PC", the version left-padded to three digits, the device id, the
            // table prefix, then recordNumber + 1 padded to six digits. Example: VersionNr "37",
            // default device id, prefix "MEA" and recordNumber 4 give "PC" + "037" + "******" +
            // "MEA" + "000005" = "PC037******MEA000005", 20 characters. Because of the + 1, record
            // 0 becomes 000001. PadLeft never truncates, so a version longer than three digits or
            // a count above 999999 lengthens the string.
            strSource = Enums1.SoftwarePrefix.PC.ToString() + VersionNr.PadLeft(3, '0') + deviceId + tablePrefix + (recordNumber + 1).ToString().PadLeft(6, '0');
            return strSource;
        }
        #region ReleaseVersion

        /// <summary>
        /// To Genrate Data By Release Version.
        /// </summary>
        /// <param name="source">source </param>
        /// <param name="deviceId">deviceId</param>
        /// <returns>Source</returns>
        public static string UpdateSource(string source, string deviceId = "******")
        {
            // A null or empty source returns string.Empty and is never parsed.
            if (!string.IsNullOrEmpty(source))
            {
                // This relies on the layout built by GenerateSource: characters 0-1 are the
                // software prefix, 2-4 the version and 5-10 the device id. Each part is replaced
                // only at its stated position.
                source = Enums1.SoftwarePrefix.PC.ToString() + source.Substring(2);
                // The version at positions 2-4 is replaced with the current static VersionNr, so a
                // rewritten source carries the running version. Example: "PC030******MEA000005"
                // with VersionNr "37" becomes "PC037******MEA000005".
                source = source.Substring(0, 2) + VersionNr.PadLeft(3, '0') + source.Substring(5);
                // Exactly six characters are dropped for the device id. A deviceId of another
                // length therefore changes the string's length and moves the table prefix and
                // counter, and a null deviceId removes the device part. A source shorter than 11
                // characters makes Substring throw ArgumentOutOfRangeException, which is not
                // caught here.
                source = source.Substring(0, 5) + deviceId + source.Substring(11);
                return source;
            }
            else
                return string.Empty;
        }
        #endregion
        #region LastUsedIdentity

        /// <summary>
        /// Generates LastUsedIdentity with default value for all tables and add them in a list.
        /// </summary>
        /// <param name="patientId">Id of the patient.</param>
        /// <returns>Returns the list of LastUsedIdentity containing record of all tables.</returns>
        public static List<LastUsedIdentity> GenerateLastUsedIdentityForAllTables(int patientId)
        {
            // Builds one row per table for the patient. Patient's Counter starts at 1 and every
            // other table's at 0. Convert.ToInt16 throws OverflowException for a patientId outside
            // -32768 to 32767, so the list can only be built for ids in that range.
            return new List<LastUsedIdentity>()
             {
                new LastUsedIdentity(){Counter=1,TableName=Enums1.tableName.Patient.ToString(),UserId=Convert.ToInt16(patientId)},
                new LastUsedIdentity(){Counter=0,TableName=Enums1.tableName.DeviceClassDurationSettings.ToString(),UserId=Convert.ToInt16(patientId)},
                new LastUsedIdentity(){Counter=0,TableName=Enums1.tableName.ASMeasurementDetails.ToString(),UserId=Convert.ToInt16(patientId)},
                new LastUsedIdentity(){Counter=0,TableName=Enums1.tableName.ASMeasurements.ToString(),UserId=Convert.ToInt16(patientId)},
                new LastUsedIdentity(){Counter=0,TableName=Enums1.tableName.Measurements.ToString(),UserId=Convert.ToInt16(patientId)},
                new LastUsedIdentity(){Counter=0,TableName=Enums1.tableName.GlucoseMeasurement.ToString(),UserId=Convert.ToInt16(patientId)},
                new LastUsedIdentity(){Counter=0,TableName=Enums1.tableName.SleepMaster.ToString(),UserId=Convert.ToInt16(patientId)},
                new LastUsedIdentity(){Counter=0,TableName=Enums1.tableName.SleepDetails.ToString(),UserId=Convert.ToInt16(patientId)},
                new LastUsedIdentity(){Counter=0,TableName=Enums1.tableName.POMeasurements.ToString(),UserId=Convert.ToInt16(patientId)},
                new LastUsedIdentity(){Counter=0,TableName=Enums1.tableName.PulseMeasurements.ToString(),UserId=Convert.ToInt16(patientId)},
                new LastUsedIdentity(){Counter=0,TableName=Enums1.tableName.TemperatureMeasurements.ToString(),UserId=Convert.ToInt16(patientId)},
                new LastUsedIdentity(){Counter=0,TableName=Enums1.tableName.MedicationTaken.ToString(),UserId=Convert.ToInt16(patientId)},
                new LastUsedIdentity(){Counter=0,TableName=Enums1.tableName.MeasurementMedicationRef.ToString(),UserId=Convert.ToInt16(patientId)},
                new LastUsedIdentity(){Counter=0,TableName=Enums1.tableName.Medication.ToString(),UserId=Convert.ToInt16(patientId)},
                new LastUsedIdentity(){Counter=0,TableName=Enums1.tableName.ScaleMeasurement.ToString(),UserId=Convert.ToInt16(patientId)},
                new LastUsedIdentity(){Counter=0,TableName=Enums1.tableName.UserDevices.ToString(),UserId=Convert.ToInt16(patientId)},
                new LastUsedIdentity(){Counter=0,TableName=Enums1.tableName.UserTargetWeight.ToString(),UserId=Convert.ToInt16(patientId)},
                new LastUsedIdentity(){Counter=0,TableName=Enums1.tableName.UserWHRManagement.ToString(),UserId=Convert.ToInt16(patientId)},
                new LastUsedIdentity(){Counter=0,TableName=Enums1.tableName.SynchronizationHistory.ToString(),UserId=Convert.ToInt16(patientId)},
                new LastUsedIdentity(){Counter=0,TableName=Enums1.tableName.SynchronizationHistoryDetail.ToString(),UserId=Convert.ToInt16(patientId)},
                new LastUsedIdentity(){Counter=0,TableName=Enums1.tableName.UserSyncSettings.ToString(),UserId=Convert.ToInt16(patientId)}

             };
        }

        /// <summary>
        /// Inserts the last used identity into LastUsedIdentity table.
        /// </summary>
        /// <param name="lastUsedIdentityList">List of objects containing last used identity.</param>
        /// <returns>Returns 1 on success else 0.</returns>
        public int InsertLastUsedIdentity(List<LastUsedIdentity> lastUsedIdentityList)
        {
            // One INSERT string is collected per item, and the whole list is passed to
            // ExecuteNonQueryWithConnectionString in a single call. An empty input list passes an
            // empty list.
            List<string> strQueryList = new List<string>();
            foreach (LastUsedIdentity lastUsedIdentity in lastUsedIdentityList)
            {
                StringBuilder strQuery = new StringBuilder();
                strQuery.Append("Insert Into LastUsedIdentity([TableName],[Counter],UserId) values(");
                // TableName is the only text value and is quoted after its single quotes are
                // doubled; Counter and UserId are written as bare numbers.
                strQuery.Append("'" + EscapeSqlValue(lastUsedIdentity.TableName) + "',");
                strQuery.Append(lastUsedIdentity.Counter + ",");
                strQuery.Append(lastUsedIdentity.UserId + ")");
                strQueryList.Add(strQuery.ToString());
            }
            // There is no try/catch in this method, so an exception from building or running the
            // queries reaches the caller.
            return ExecuteNonQueryWithConnectionString(strQueryList, oleDbNewConnection);
        }

        /// <summary>
        /// This method updates last used identity for required record.
        /// </summary>
        /// <param name="patientId">Id of the patient whose value needs to be updated.</param>
        /// <param name="tableName">Name of the table whose value needs to be updated.</param>
        /// <param name="counter">New value of the counter.</param>
        /// <returns>Returns 1 on success else 0.</returns>
        public int UpdateLastUsedIdentity(int patientId, string tableName, int counter)
        {
            try
            {
                // Only the row matching both TableName and UserId is changed; when none matches,
                // no row is created.
                string strQuery = "Update [LastUsedIdentity] SET [Counter] = " + counter + " where TableName =  '" + EscapeSqlValue(tableName) + "' and  UserId = " + patientId;
                return ExecuteNonQueryWithConnectionString(strQuery, oleDbNewConnection);
            }
            catch (Exception)
            {
                // Here the exception is not written to the log; only errorOccur is set and 0
                // returned.
                errorOccur = true;
                return 0;
            }
        }
        #endregion

        #region SyncRecordHistory

        /// <summary>
        /// Generates SyncRecordHistory with default value for all tables and add them in a list.
        /// </summary>
        /// <param name="patientId">Id of the patient.</param>
        /// <returns>Returns the list of SyncRecordHistory containing record of all tables.</returns>
        public static List<SyncRecordHistory> GenerateSyncRecordHistory(int patientId)
        {
            // Builds one row per table for the patient, with only TableName and UserId set;
            // InsertSyncRecordHistory supplies the history id. The table set differs from
            // GenerateLastUsedIdentityForAllTables: it adds the settings tables, MedicationMaster
            // and UserProfilePicture, and leaves out SynchronizationHistory,
            // SynchronizationHistoryDetail and UserSyncSettings.
            return new List<SyncRecordHistory>()
             {
                new SyncRecordHistory(){TableName=Enums1.tableName.ASMeasurementDetails.ToString(),UserId=patientId},
                new SyncRecordHistory(){TableName=Enums1.tableName.ASMeasurements.ToString(),UserId=patientId},
                new SyncRecordHistory(){TableName=Enums1.tableName.SleepDetails.ToString(),UserId=patientId},
                new SyncRecordHistory(){TableName=Enums1.tableName.SleepMaster.ToString(),UserId=patientId},
                new SyncRecordHistory(){TableName=Enums1.tableName.POMeasurements.ToString(),UserId=patientId},
                new SyncRecordHistory(){TableName=Enums1.tableName.PulseMeasurements.ToString(),UserId=patientId},
                new SyncRecordHistory(){TableName=Enums1.tableName.TemperatureMeasurements.ToString(),UserId=patientId},
                new SyncRecordHistory(){TableName=Enums1.tableName.MedicationTaken.ToString(),UserId=patientId},
                new SyncRecordHistory(){TableName=Enums1.tableName.Measurements.ToString(),UserId=patientId},
                new SyncRecordHistory(){TableName=Enums1.tableName.GlucoseMeasurement.ToString(),UserId=patientId},
                new SyncRecordHistory(){TableName=Enums1.tableName.MeasurementMedicationRef.ToString(),UserId=patientId},
                new SyncRecordHistory(){TableName=Enums1.tableName.Medication.ToString(),UserId=patientId},
                new SyncRecordHistory(){TableName=Enums1.tableName.ScaleMeasurement.ToString(),UserId=patientId},
                new SyncRecordHistory(){TableName=Enums1.tableName.Patient.ToString(),UserId=patientId},
                new SyncRecordHistory(){TableName=Enums1.tableName.UserDevices.ToString(),UserId=patientId},
                new SyncRecordHistory(){TableName=Enums1.tableName.UserTargetWeight.ToString(),UserId=patientId},
                new SyncRecordHistory(){TableName=Enums1.tableName.UserWHRManagement.ToString(),UserId=patientId},
                new SyncRecordHistory(){TableName=Enums1.tableName.MedicationMaster.ToString(),UserId=patientId},
                new SyncRecordHistory(){TableName=Enums1.tableName.DeviceClassDurationSettings.ToString(),UserId=patientId},
                new SyncRecordHistory(){TableName=Enums1.tableName.ASSettings.ToString(),UserId=patientId},
                new SyncRecordHistory(){TableName=Enums1.tableName.TemperatureSettings.ToString(),UserId=patientId},
                new SyncRecordHistory(){TableName=Enums1.tableName.GlucoseSettings.ToString(),UserId=patientId},
                new SyncRecordHistory(){TableName=Enums1.tableName.Settings.ToString(),UserId=patientId},
                new SyncRecordHistory(){TableName=Enums1.tableName.UserProfilePicture.ToString(),UserId=patientId},
             };
        }
        /// <summary>
        /// Inserts records into SyncRecordHistory table.
        /// </summary>
        /// <param name="objSyncRecordHistoryList">List of objects containing records for SyncRecordHistory table..</param>
        /// <returns>Returns 1 on success else 0.</returns>
        public int InsertSyncRecordHistory(List<SyncRecordHistory> objSyncRecordHistoryList)
        {
            // Queries are collected first and run together at the end. An exception while building
            // or running them is logged, sets errorOccur and returns 0.
            List<string> strQueryList = new List<string>();
            try
            {
                foreach (SyncRecordHistory SyncRecordHistory in objSyncRecordHistoryList)
                {
                    StringBuilder strQuery = new StringBuilder();
                    strQuery.Append("Insert Into SyncRecordHistory(TableName,LastsyncHistoryID,UserId) ");
                    strQuery.Append("values( ");
                    strQuery.Append("'" + EscapeSqlValue(SyncRecordHistory.TableName) + "', ");
                    // LastsyncHistoryID always starts at 0 for a new row.
                    strQuery.Append("0,");
                    // UserId is written inside quotes here, while InsertLastUsedIdentity writes it
                    // as a bare number.
                    strQuery.Append("'" + SyncRecordHistory.UserId + "')");
                    strQueryList.Add(strQuery.ToString());
                }
                return ExecuteNonQueryWithConnectionString(strQueryList, oleDbNewConnection);
            }
            catch (Exception ex)
            {
                errorOccur = true;
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);
                return 0;
            }
        }
        /// <summary>
        /// This method inserts data into SyncRecordHistory table for all patients and all tables in patient database.
        /// </summary>
        private void InsertDataintoSynchRecordHistory()
        {
            // GetPatients returns null after a failure and an empty list for an empty Patient
            // table; both cases skip the loop.
            List<int> patientIds = GetPatients();
            if (patientIds != null && patientIds.Count > 0)
            {
                foreach (int patientId in patientIds)
                {
                    // Each patient's rows are inserted as a separate batch, and the result is not
                    // checked, so a failed batch for one patient does not stop the loop.
                    InsertSyncRecordHistory(GenerateSyncRecordHistory(patientId));
                }
            }
        }
        /// <summary>
        /// This method returns list of patients from patient table.
        /// </summary>
        /// <returns>Returns list of patients.</returns>
        private List<int> GetPatients()
        {
            try
            {
                List<int> patientIds = new List<int>();
                // The query runs on oleDbNewConnection, so the ids come from the new database.
                string strQuerry = "select  PatientID  from Patient";
                DataTable dtPatientIds = new DataTable();
                dtPatientIds = ExecuteQueryWithConnectionString(strQuerry, oleDbNewConnection);
                if (dtPatientIds != null && dtPatientIds.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtPatientIds.Rows)
                    {
                        // Convert.ToInt32 throws InvalidCastException on a DBNull PatientID. That
                        // lands in the catch below, and every id collected so far is discarded.
                        patientIds.Add(Convert.ToInt32(dr["PatientID"]));
                    }
                }
                return patientIds;
            }
            catch (Exception ex)
            {
                errorOccur = true;
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);
                // A failed read returns null, while an empty table returns an empty list.
                return null;
            }
        }

        #endregion

        #region SynchronizationQueue

        /// <summary>
        /// This method inserts data into SynchronizationQueue table from main table.
        /// </summary>
        /// <param name="newTableName">Name of the table whose data is processed.</param>
        public void InsertDataIntoSynchronizationQueueFromMainTables(string newTableName)
        {
            StringBuilder strQuery = new StringBuilder();
            StringBuilder strColumn = new StringBuilder();
            List<string> rowData = new List<string>();
            DataTable newTableSchema = GetTableSchemaInfo(newConnectionString, newTableName);
            DataTable dataToProcess = null;
            // Rows are read from the new database; an empty or null result means nothing is
            // queued.
            dataToProcess = GetTableData(oleDbNewConnection, newTableName);
            if (dataToProcess != null && dataToProcess.Rows.Count > 0)
            {
                // Each object in the returned list is inserted with its own call, and the results
                // of InsertSynchronizationQueue are not checked.
                List<SynchronizationQueue> lstqueue = GetSynchronizationQueueList(newTableName, dataToProcess);
                foreach (SynchronizationQueue objqueue in lstqueue)
                    InsertSynchronizationQueue(objqueue);
            }
        }

        /// <summary>
        /// This method gets list of record to be inserted into SynchronizationQueue from row of table.
        /// </summary>
        /// <param name="newTableName">Name of the table which is processed.</param>
        /// <param name="dataToProcess">Data of the table</param>
        /// <returns>Returns list of SynchronizationQueue object to be inserted.</returns>
        private List<SynchronizationQueue> GetSynchronizationQueueList(string newTableName, DataTable dataToProcess)
        {
            try
            {
                List<SynchronizationQueue> lstqueue = new List<SynchronizationQueue>();
                if (dataToProcess != null && dataToProcess.Rows.Count > 0)
                {
                    return lstqueue;
                }
                return null;
            }
            catch(Exception)
            {
                return null;
            }
        }
        private void GetPatientSynchronizationQueue(DataTable dataToProcess)
        { 
        }
        /// <summary>
        /// Inserts the data into the synchronization queue table.
        /// </summary>
        /// <param name="objSynchronizationQueue">Object containing data to be inserted.</param>
        /// <returns>Returns 1 on success else returns 0.</returns>
        public int InsertSynchronizationQueue(SynchronizationQueue objSynchronizationQueue)
        {
            try
            {
                StringBuilder strQuery = new StringBuilder();
                strQuery.Append("Insert Into SynchronizationQueue(UserId,TableName,RecordData) ");
                strQuery.Append("values( ");
                // A UserId of zero or below is written as a single-space literal instead of a
                // number.
                if (objSynchronizationQueue.UserId > 0)
                    strQuery.Append("'" + objSynchronizationQueue.UserId + "', ");
                else
                    strQuery.Append("' ',");
                // A null TableName likewise becomes a single-space literal.
                if (objSynchronizationQueue.TableName == null)
                    strQuery.Append("' ',");
                else
                    strQuery.Append("'" + EscapeSqlValue(objSynchronizationQueue.TableName) + "', ");
                // RecordData is quoted after its single quotes are doubled. When it is null,
                // EscapeSqlValue returns null, and the string concatenation produces the empty
                // literal ''.
                strQuery.Append("'" + EscapeSqlValue(objSynchronizationQueue.RecordData) + "')");
                // Each call sends exactly one statement, so every queued record is a separate call
                // to ExecuteNonQueryWithConnectionString.
                return ExecuteNonQueryWithConnectionString(strQuery.ToString(), oleDbNewConnection);
            }
            catch (Exception ex)
            {
                errorOccur = true;
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);
                return 0;
            }
        }

        /// <summary>
        /// Doubles single quotes so that a value can be placed inside a quoted SQL literal.
        /// </summary>
        /// <param name="value">Value to be escaped.</param>
        /// <returns>Returns the escaped value, or null if the value is null.</returns>
        private static string EscapeSqlValue(string value)
        {
            // Example: O'Brien becomes O''Brien, which SQL reads back as O'Brien. Only single
            // quotes are changed; a null value stays null.
            return value == null ? null : value.Replace("'", "''");
        }

        #endregion

        #region ASSettings

        /// <summary>
        /// Fills missing values of ASSettings records with defaults. This method runs only when the old database version is 2.2, 3.0, 3.1 or 3.2.
        /// </summary>
        /// <param name="oleDBOldConnection">Connection to the old database schema.</param>
        /// <param name="oleDBNewconnection">Connection to the new database schema.</param>
        private void UpdateASSettingsInNewDatabase(OleDbConnection oleDBOldConnection, OleDbConnection oleDBNewconnection)
        {
            try
            {
                //Setting culture info
                CultureInfo NewCulture = (CultureInfo)Thread.CurrentThread.CurrentCulture.Clone();
                // Clone is used so that only this copy gets the 24-hour long time pattern and ':'
                // separator, and the thread's own culture is not altered. Numbers formatted with
                // the copy still use the thread culture's decimal separator.
                NewCulture.DateTimeFormat.LongTimePattern = "HH:mm:ss";
                NewCulture.DateTimeFormat.TimeSeparator = ":";
                CultureInfo currentCult = NewCulture;
                // The old database's version is read from the first row of its Settings table,
                // column "Vesrion".
                string strQuerry = "Select * from " + Enums1.tableName.Settings.ToString();
                string Version = string.Empty;
                DataTable dtversion = ExecuteQueryWithConnectionString(strQuerry, oleDBOldConnection);
                if (dtversion != null && dtversion.Rows.Count > 0)
                {
                    try
                    {
                        Version = dtversion.Rows[0]["Vesrion"].ToString();
                    }
                    catch (Exception ex)
                    {
                        // A missing column or other read failure is logged and leaves Version
                        // empty. An empty Version matches none of the versions below, so no
                        // setting is changed.
                        Version = string.Empty;
                        errorOccur = true;
                        DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);
                    }
                    // Only these four exact strings start the update; "3.3" or "2.2.0", for
                    // example, do nothing.
                    if (Version == "2.2" || Version == "3.0" || Version == "3.1" || Version == "3.2")
                    {
                        //Fetch patients
                        string strQuery = "select * from Patient";
                        // Patients come from the new database. Each patient row also supplies
                        // Gender, HeightCm and DOB for the BMR calculation below.
                        DataTable dtASSettings = ExecuteQueryWithConnectionString(strQuery, oleDBNewconnection);
                        if (dtASSettings != null && dtASSettings.Rows.Count > 0)
                        {
                            for (int j = 0; j < dtASSettings.Rows.Count; j++)
                            {
                                int patientId = Convert.ToInt32(dtASSettings.Rows[j]["PatientID"].ToString());
                                string strAsSettingsQUery = "select * from ASSettings where PatientID = " + patientId;
                                // Values are read only from the first ASSettings row, but the
                                // update below writes to every ASSettings row with this PatientID.
                                DataTable dtAsSetting = ExecuteQueryWithConnectionString(strAsSettingsQUery, oleDBNewconnection);
                                if (dtAsSetting.Rows.Count > 0)
                                {
                                    // Each Convert here throws on an empty or non-numeric field.
                                    // That exception ends the whole method through the outer
                                    // catch, so later patients are not updated.
                                    int GoalUnit = Convert.ToInt32(dtAsSetting.Rows[0]["GoalUnit"].ToString());

                                    #region to fix sleep goal issue

                                    int GoalSleep = Convert.ToInt32(dtAsSetting.Rows[0]["GoalSleep"].ToString());

                                    #endregion
                                    int AlarmMinute = Convert.ToInt32(dtAsSetting.Rows[0]["AlarmMinute"].ToString());
                                    int AlarmHour = Convert.ToInt32(dtAsSetting.Rows[0]["AlarmHour"].ToString());
                                    string UDID = dtAsSetting.Rows[0]["UDID"].ToString();
                                    decimal CalorieBurnedPerStep = Convert.ToDecimal(dtAsSetting.Rows[0]["CalorieBurnedPerStep"].ToString());
                                    int BMR = Convert.ToInt32(dtAsSetting.Rows[0]["BMR"].ToString());
                                    int CalorieGoal = Convert.ToInt32(dtAsSetting.Rows[0]["CalorieGoal"].ToString());
                                    decimal WeightKg = Convert.ToDecimal(dtAsSetting.Rows[0]["WeightKg"].ToString());
                                    decimal WeightPound = Convert.ToDecimal(dtAsSetting.Rows[0]["WeightPound"].ToString());
                                    #region Get default values
                                    // Zero counts as missing: each zero field below is replaced by
                                    // its DataMigrationDefaultValues value, and non-zero values
                                    // are kept.
                                    if (GoalUnit == 0)
                                        GoalUnit = DataMigrationDefaultValues.GoalUnit;

                                    #region to fix sleep goal issue

                                    if (GoalSleep == 0)
                                        GoalSleep = DataMigrationDefaultValues.GoalSleep;

                                    #endregion

                                    if (AlarmMinute == 0)
                                        AlarmMinute = DataMigrationDefaultValues.AlarmMinute;

                                    if (AlarmHour == 0)
                                        AlarmHour = DataMigrationDefaultValues.AlarmHour;

                                    if (UDID == "")
                                        UDID = DataMigrationDefaultValues.UDID;

                                    if (CalorieBurnedPerStep == 0)
                                        CalorieBurnedPerStep = DataMigrationDefaultValues.CalorieBurnedPerStep;

                                    // Kilograms and pounds are defaulted as a pair only when
                                    // WeightKg is 0. A zero WeightPound with a non-zero WeightKg
                                    // stays 0.
                                    if (WeightKg == 0)
                                    {
                                        WeightKg = DataMigrationDefaultValues.WeightKg;
                                        WeightPound = DataMigrationDefaultValues.WeightPound;
                                    }

                                    string Gender = dtASSettings.Rows[j]["Gender"].ToString();
                                    // A stored Gender of "1" means Male; any other value,
                                    // including empty, is treated as Female.
                                    if (Gender.Equals("1"))
                                        Gender = "Male";
                                    else
                                        Gender = "Female";
                                    int HeightCm = Convert.ToInt32(dtASSettings.Rows[j]["HeightCm"].ToString());

                                    DateTime Today = DateTime.Today;
                                    DateTime DOB = Convert.ToDateTime(dtASSettings.Rows[j]["DOB"]);
                                    TimeSpan t = Today - DOB;
                                    // Age is whole years from days divided by 365, ignoring leap
                                    // days; 10,000 days gives 27.
                                    int Age = t.Days / 365;
                                    // BMR is computed only when the stored BMR is 0, using the
                                    // possibly defaulted WeightKg together with HeightCm and Age.
                                    // Example for a male of 80 kg, 180 cm, age 30: 66.473 +
                                    // 1100.08 + 900.594 - 202.65 = 1864.497, rounded to 1864.
                                    if (BMR == 0)
                                    {
                                        if (Gender.ToString().Equals("Male"))
                                        {
                                            BMR = Convert.ToInt32(Math.Round(66.473 + (13.751 * Convert.ToDouble(WeightKg)) + (5.0033 * (HeightCm)) - (6.755 * Age), 0));
                                        }
                                        else
                                            BMR = Convert.ToInt32(Math.Round((655.0955 + (9.463 * Convert.ToDouble(WeightKg)) + (1.8496 * (HeightCm)) - (4.6756 * Age)), 0));
                                    }

                                    if (CalorieGoal == 0)
                                        CalorieGoal = DataMigrationDefaultValues.CalorieGoal;
                                    #endregion
                                    // Every listed column is written back, even when unchanged.
                                    // Values are formatted with currentCult, so decimals use the
                                    // thread culture's separator, and several numeric values are
                                    // sent as quoted text.
                                    string strUpdateASSettings = "update ASSettings set WeightPound = '" + WeightPound.ToString(currentCult) + "', WeightKg = '" + WeightKg.ToString(currentCult) + "', GoalUnit = " + GoalUnit.ToString(currentCult) + ", GoalSleep = " + GoalSleep.ToString(currentCult) + ", AlarmMinute = " + AlarmMinute.ToString(currentCult) + ", AlarmHour = " + AlarmHour.ToString(currentCult) + ", UDID = '" + EscapeSqlValue(UDID) + "', CalorieBurnedPerStep = '" + CalorieBurnedPerStep.ToString(currentCult) + "' , BMR = '" + BMR.ToString(currentCult) + "', CalorieGoal = '" + CalorieGoal.ToString(currentCult) + "' where PatientID = " + patientId;
                                    // The result of the update is not checked.
                                    ExecuteNonQueryWithConnectionString(strUpdateASSettings, oleDBNewconnection);
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                errorOccur = true;
                // Any exception in the patient loop ends processing for all remaining patients;
                // updates already executed stay in place.
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);
            }
        }


        #endregion
        #region ASMeasurements
        /// <summary>
        /// Updates BMR, Goal, GoalUnit and CalorieGoal for all records of ASMeasurements table. 
        /// </summary>
        /// <param name="oleDBOldConnection">Connection to the old database schema.</param>
        /// <param name="oleDBNewconnection">Connection to the new database schema.</param>
        private void UpdateExistingASMeasurements(OleDbConnection oleDBOldConnection, OleDbConnection oleDBNewconnection)
        {
            try
            {
                // The thread culture is used as is here, without the adjusted time-format copy
                // made in UpdateASSettingsInNewDatabase.
                CultureInfo currentCult = Thread.CurrentThread.CurrentCulture;
                string strQuery = "Select * from " + Enums1.tableName.Settings.ToString();
                string Version = string.Empty;
                DataTable dtversion = ExecuteQueryWithConnectionString(strQuery, oleDBOldConnection);
                if (dtversion != null && dtversion.Rows.Count > 0)
                {
                    try
                    {
                        Version = dtversion.Rows[0]["Vesrion"].ToString();
                    }
                    catch (Exception)
                    {
                        // A failed version read is not logged and does not set errorOccur; it only
                        // leaves Version empty, which skips the update.
                        Version = string.Empty;
                    }
                    // These are the same four versions as for ASSettings, so both methods act on
                    // the same old databases.
                    if (Version == "2.2" || Version == "3.0" || Version == "3.1" || Version == "3.2")
                    {
                        string strQuery1 = "select * from Patient";
                        DataTable dt = ExecuteQueryWithConnectionString(strQuery1, oleDBNewconnection);
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            for (int j = 0; j < dt.Rows.Count; j++)
                            {
                                int patientId = Convert.ToInt32(dt.Rows[j]["PatientID"].ToString());
                                string strQuery2 = "select * from ASMeasurements where PatientID = " + patientId;
                                DataTable dtasMeasurement = ExecuteQueryWithConnectionString(strQuery2, oleDBNewconnection);
                                // Patients without ASMeasurements rows are skipped, and their
                                // ASSettings are never read.
                                if (dtasMeasurement.Rows.Count > 0)
                                {
                                    string strAssettings = "select * from ASSettings where PatientId = " + patientId;
                                    DataTable dtAsSettings = ExecuteQueryWithConnectionString(strAssettings, oleDBNewconnection);
                                    // Values come from the first ASSettings row. A patient with
                                    // measurements but no settings row makes Rows[0] throw, and
                                    // the outer catch stops all remaining patients. Goal is taken
                                    // from the GoalSteps column.
                                    int BMR = Convert.ToInt32(dtAsSettings.Rows[0]["BMR"].ToString());
                                    int Goal = Convert.ToInt32(dtAsSettings.Rows[0]["GoalSteps"].ToString());
                                    int GoalUnit = Convert.ToInt32(dtAsSettings.Rows[0]["GoalUnit"].ToString());
                                    int CalorieGoal = Convert.ToInt32(dtAsSettings.Rows[0]["CalorieGoal"].ToString());
                                    for (int i = 0; i < dtasMeasurement.Rows.Count; i++)
                                    {
                                        // The WHERE clause matches every ASMeasurements row of the
                                        // patient, so each statement sets the same four values on
                                        // all of them.
                                        string strUpdateQuery = "update ASMeasurements set BMR = '" + BMR.ToString(currentCult) + "', Goal = '" + Goal.ToString(currentCult) + "', GoalUnit = '" + GoalUnit.ToString(currentCult) + "', CalorieGoal = '" + CalorieGoal.ToString(currentCult) + "' where PatientId = " + patientId;
                                        ExecuteNonQueryWithConnectionString(strUpdateQuery, oleDBNewconnection);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                errorOccur = true;
                // Errors are logged and flagged; updates already executed for earlier patients are
                // kept.
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);
            }
        }

        #endregion

        #region Patient
        /// <summary>
        /// Updates IsInsertedInSyncQueue, UpgradedFromVersion and UserLevel in Patient table for each patient of the old database found in the new one.
        /// </summary>
        /// <param name="oleDBOldConnection">Connection to the old database schema.</param>
        /// <param name="oleDBNewconnection">Connection to the new database schema.</param>
        private void UpdatePatientDataForSyncQueueInsertion(OleDbConnection oleDBOldConnection, OleDbConnection oleDBNewconnection, string DataMigrationMode = "")
        {
            try
            {
                //Get old db version
                string strQuery = "Select * from " + Enums1.tableName.Settings.ToString();
                string Version = string.Empty;
                // The version is read as in the methods above. Here a failed read leaves Version
                // empty, but the patient update still runs and writes that empty string as
                // UpgradedFromVersion.
                DataTable dtversion = ExecuteQueryWithConnectionString(strQuery, oleDBOldConnection);
                if (dtversion != null && dtversion.Rows.Count > 0)
                {
                    try
                    {
                        Version = dtversion.Rows[0]["Vesrion"].ToString();
                    }
                    catch (Exception)
                    {
                        Version = string.Empty;
                    }
                    string UpgradedFromVersion = string.Empty;
                    string UserID = string.Empty;
                    string strQueryString = " Select * from " + Enums1.tableName.Patient.ToString();
                    // Patients are read from the old database and matched to new-database patients
                    // by name.
                    DataTable dtPatient = ExecuteQueryWithConnectionString(strQueryString, oleDBOldConnection);
                    if (dtPatient != null && dtPatient.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dtPatient.Rows)
                        {
                            if (dr != null)
                            {
                                UpgradedFromVersion = UserID = string.Empty;
                                // UpgradedFromVersion holds the old row's FirstName and UserID its
                                // LastName. Both are reset first so values from a previous row
                                // cannot carry over.
                                UpgradedFromVersion = dr["FirstName"].ToString();
                                UserID = dr["LastName"].ToString();
                                // Rows with an empty first or last name are skipped.
                                if (UpgradedFromVersion != string.Empty && UserID != string.Empty)
                                {
                                    int patientId = 0;
                                    // Only patients in the new database with IsDeleted false and
                                    // matching first and last names are considered; when several
                                    // match, the first returned row is used.
                                    string strExistingPatientExists = "select PatientID  from Patient where IsDeleted = false ";
                                    strExistingPatientExists += "and FirstName = '" + EscapeSqlValue(UpgradedFromVersion) + "' and LastName = '" + EscapeSqlValue(UserID) + "' ";
                                    DataTable dtexistingPatientRecord = ExecuteQueryWithConnectionString(strExistingPatientExists, oleDBNewconnection);
                                    if (dtexistingPatientRecord != null && dtexistingPatientRecord.Rows.Count > 0)
                                    {
                                        patientId = int.Parse(dtexistingPatientRecord.Rows[0]["PatientID"].ToString());

                                        if (patientId > 0)
                                        {
                                            StringBuilder strQueryBuilder = new StringBuilder();
                                            strQueryBuilder.Append("Update " + Enums1.tableName.Patient.ToString() + " set ");
                                            strQueryBuilder.Append("[UpgradedFromVersion] = '" + EscapeSqlValue(Version.ToString()) + "', ");
                                            // Concatenating the bool false puts the text False
                                            // into the SQL, which sets the flag to false.
                                            strQueryBuilder.Append("[IsInsertedInSyncQueue] = " + false + " , ");
                                            // UserLevel is set to Advanced for every matched
                                            // patient, whatever its previous value.
                                            strQueryBuilder.Append("[UserLevel] = '" + Enums1.UserLevel.Advanced.ToString() + "' ");
                                            strQueryBuilder.Append(" where " + Enums1.ColumnName.PatientID.ToString() + " = " + patientId + " ");
                                            // The update runs on the oleDbNewConnection field,
                                            // while the lookup above used the oleDBNewconnection
                                            // parameter.
                                            ExecuteNonQueryWithConnectionString(strQueryBuilder.ToString(), oleDbNewConnection);

                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                errorOccur = true;
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);
            }
        }
        #endregion

        #region GlucoseMeasurement
        /// <summary>
        /// This method updates glucose data only for GL50 Evo and Glucose transmitter
        /// </summary>
        /// <param name="oleDBOldConnection">Connection to the old database schema.</param>
        /// <param name="oleDBNewconnection">Connection to the new database schema.</param>
        private void UpdateExistingGL50EvoGlucoseMeasurements(OleDbConnection oleDBOldConnection, OleDbConnection oleDBNewconnection)
        {
            try
            {
                CultureInfo currentCult = Thread.CurrentThread.CurrentCulture;
                string strQuery = "Select * from " + Enums1.tableName.Settings.ToString();
                string Version = string.Empty;
                DataTable dtversion = ExecuteQueryWithConnectionString(strQuery, oleDBOldConnection);
                if (dtversion != null && dtversion.Rows.Count > 0)
                {
                    try
                    {
                        Version = dtversion.Rows[0]["Vesrion"].ToString();
                    }
                    catch (Exception)
                    {
                        Version = string.Empty;
                    }
                    // Runs only when the old version is exactly 3.5, 3.6 or 3.7, a different set
                    // from the ASSettings and ASMeasurements updates.
                    if (Version == "3.7" || Version == "3.6" || Version == "3.5")
                    {
                        // Order matters: for devices 24 and 25, readings stored as exactly 1.1
                        // mmol/L are first zeroed in both units, so the recalculation below yields
                        // 0 for them. Only rows whose Source starts with PC are touched, which
                        // matches sources built by GenerateSource.
                        string strQuery2 = "update GlucoseMeasurement set SugarLevel_mgdl=0, SugarLevel_mmol=0 where SugarLevel_mmol=1.1 and (DeviceId=24 or DeviceId=25) and Source like 'PC%'";
                        ExecuteNonQueryWithConnectionString(strQuery2, oleDBNewconnection);
                        // mmol/L is recomputed as mg/dL divided by 18, rounded to one decimal: 180
                        // gives 10.0 and 100 gives 5.6.
                        string strQuery3 = "update GlucoseMeasurement set SugarLevel_mmol=Round(SugarLevel_mgdl/18,1) where DeviceId in (6,7,8,9,10,11,12,13,24,25) and Source like 'PC%'";
                        ExecuteNonQueryWithConnectionString(strQuery3, oleDBNewconnection);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure in either statement is logged and flagged. If the second statement
                // fails, the first one's changes remain.
                errorOccur = true;
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);
            }
        }

        #endregion
    }
}
