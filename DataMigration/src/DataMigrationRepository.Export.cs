using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace DataMigration
{
    public partial class DataMigrationRepository
    {
        private OleDbConnection oleDbOldConnection = null;
        private OleDbConnection oleDbNewConnection = null;
        public CultureInfo cultureInfo;
        /// <summary>
        /// Autonumber column of each table that is copied. These columns are never inserted, so the
        /// target assigns fresh ids.
        /// </summary>
        Dictionary<string, string> autoIncrement;
        /// <summary>
        /// Old-to-new id map used for each foreign key column, by column name.
        /// </summary>
        Dictionary<string, Dictionary<int, int>> idMaps;

        /// <summary>
        /// Copies the user data of the database at oldDatabasePath into a newer one. With tempPath
        /// (startup migration) the data goes into tempPath, which the caller then puts in place with
        /// ReplaceDatabase. Without it (restore) the data goes into a copy of currentSetupPath that
        /// replaces currentSetupPath when no step failed.
        /// </summary>
        public void ExportAccessData(CultureInfo cultureInfo, string oldDatabasePath, string currentSetupPath, string tempPath = "", string DataMigrationMode = "")
        {
            try
            {
                errorLogPath = currentSetupPath.Replace("Database\\Evmeria.mdb", "");
                this.cultureInfo = cultureInfo;
                if (!DataMigrationMode.Equals(Enums1.MigrationMode.DataMigrationMode.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    CreateCopyOfDatabase(currentSetupPath);
                if (!string.IsNullOrEmpty(tempPath))
                    newDatabasePath = tempPath;
                dataBasePath = currentSetupPath;
                oldConnectionString = string.Format(@"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + oldDatabasePath + ";Persist Security Info=True; Jet OLEDB:Database Password={0}", DataMigrationDefaultValues.password);
                newConnectionString = string.Format(@"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + newDatabasePath + ";Persist Security Info=True; Jet OLEDB:Database Password={0}", DataMigrationDefaultValues.password);
                AutoIncrementDictionary();

                if (!string.IsNullOrWhiteSpace(oldDatabasePath) && File.Exists(oldDatabasePath))
                {
                    DataTable oldTableName = GetTablesName(oldConnectionString, DataMigrationMode);
                    DataTable newTableName = GetTablesName(newConnectionString, DataMigrationMode);
                    openConnection();
                    VersionNr = GetCurrentVersion();

                    // Restore empties the target tables first, so the copied rows do not sit next
                    // to rows already there.
                    if (DataMigrationMode.Equals(Enums1.MigrationMode.RestoreApplication.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        foreach (DataRow table in newTableName.Rows)
                            ExecuteNonQueryWithConnectionString("Delete From " + Convert.ToString(table["TABLE_NAME"]), oleDbNewConnection);
                    }

                    // Tables in both databases whose key is known, those with a priority first (in
                    // that order, so Patient comes before the tables that refer to it), then the rest.
                    foreach (bool hasPriority in new[] { true, false })
                    {
                        foreach (DataRow table in oldTableName.Rows)
                        {
                            string strTableName = Convert.ToString(table["TABLE_NAME"]);
                            if ((table["TablePriority"] != DBNull.Value) != hasPriority || !autoIncrement.ContainsKey(strTableName)
                                || newTableName.Select("TABLE_NAME = '" + strTableName + "'").Length == 0)
                                continue;
                            if (strTableName.Equals(Enums1.tableName.DeviceClassDurationSettings.ToString(), StringComparison.InvariantCultureIgnoreCase))
                                isExistsDeviceClassDurationSettings = true;
                            if (strTableName.Equals(Enums1.tableName.GlucoseSettings.ToString(), StringComparison.InvariantCultureIgnoreCase))
                                isExistsGlucoseSettings = true;
                            if (strTableName.Equals(Enums1.tableName.ASSettings.ToString(), StringComparison.InvariantCultureIgnoreCase))
                                isExistsAsSettings = true;
                            if (strTableName.Equals(Enums1.tableName.TemperatureSettings.ToString(), StringComparison.InvariantCultureIgnoreCase))
                                isExistsTemperatureSettings = true;
                            if (strTableName.Equals(Enums1.tableName.UserProfilePicture.ToString(), StringComparison.InvariantCultureIgnoreCase))
                                isExistsUserProfilePicture = true;
                            if (strTableName.Equals(Enums1.tableName.SyncRecordHistory.ToString(), StringComparison.InvariantCultureIgnoreCase))
                                isSyncRecordHistory = true;
                            buildInsertQuery(strTableName, DataMigrationMode);
                        }
                    }

                    // Settings tables the old database lacks get default rows for each copied user;
                    // readings are then matched to their time windows.
                    if (!isExistsDeviceClassDurationSettings)
                        InsertDefaultDataInDeviceClassDurationSetting();
                    else
                    {
                        UpdateBPMeasurementData();
                        UpdateGlucoseMeasurementData();
                    }
                    if (!isExistsGlucoseSettings)
                        InsertDefaultDataInGlucoseSettings();
                    if (!isExistsAsSettings)
                        InsertDefaultDataInAsSettings();
                    if (!isExistsTemperatureSettings)
                        InsertDefaultDataInTemperatureSettings();
                    if (!isExistsUserProfilePicture)
                        InsertDefaultDataInUserProfilePicture();
                    if (!isSyncRecordHistory)
                        InsertDataintoSynchRecordHistory();

                    // Fixes that depend on the version of the old database.
                    UpdateASSettingsInNewDatabase(oleDbOldConnection, oleDbNewConnection);
                    UpdateExistingASMeasurements(oleDbOldConnection, oleDbNewConnection);
                    UpdatePatientDataForSyncQueueInsertion(oleDbOldConnection, oleDbNewConnection, DataMigrationMode);
                    UpdateExistingGL50EvoGlucoseMeasurements(oleDbOldConnection, oleDbNewConnection);
                    AddPulseOxiInSyncRecordHistory(oleDbOldConnection, oleDbNewConnection);
                    AddPulseInSyncRecordHistory(oleDbOldConnection, oleDbNewConnection);
                    AddTemperatureInSyncRecordHistory(oleDbOldConnection, oleDbNewConnection);
                    UpdateUserPassword(oleDbOldConnection, oleDbNewConnection, DataMigrationMode);
                    InsertDefaultDataForUserSyncSettings(oleDbOldConnection, oleDbNewConnection);
                }
                closeConnection();

                // Without tempPath the working copy replaces the setup database only if no step
                // reported an error.
                if (string.IsNullOrEmpty(tempPath) && !errorOccur && File.Exists(newDatabasePath))
                {
                    CopyFile(newDatabasePath, dataBasePath);
                    Directory.Delete(Path.GetDirectoryName(newDatabasePath), true);
                }
            }
            catch (Exception ex)
            {
                errorOccur = true;
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);
            }
            finally
            {
                closeConnection();
            }
        }

        /// <summary>
        /// Copies the setup database into RestoreFolder beside it and points newDatabasePath at the
        /// copy.
        /// </summary>
        private void CreateCopyOfDatabase(string DatabasePath)
        {
            try
            {
                if (File.Exists(DatabasePath))
                {
                    string folderPath = Path.Combine(Path.GetDirectoryName(DatabasePath), "RestoreFolder");
                    if (Directory.Exists(folderPath))
                        Directory.Delete(folderPath, true);
                    Directory.CreateDirectory(folderPath);
                    newDatabasePath = Path.Combine(folderPath, Path.GetFileName(DatabasePath));
                    File.Copy(DatabasePath, newDatabasePath);
                }
            }
            catch (Exception ex)
            {
                errorOccur = true;
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);
            }
        }

        /// <summary>
        /// Names the autonumber column of each table and the id map of each foreign key column.
        /// </summary>
        public void AutoIncrementDictionary()
        {
            autoIncrement = new Dictionary<string, string>
            {
                { "Settings", "SettingID" }, { "Patient", "PatientID" }, { "DeviceClassDurationSettings", "DeviceClassDurationSettingId" },
                { "GlucoseSettings", "GlucoseSettingId" }, { "Measurements", "MeasurementID" }, { "UserDevices", "UserDeviceID" },
                { "UsersInRole", "UserInRoleId" }, { "UserTargetWeight", "TargetWeightId" }, { "ScaleMeasurement", "ScaleMeasurementID" },
                { "GlucoseMeasurement", "GlucoseMeasurementID" }, { "UserWHRManagement", "UserWHRId" }, { "Medication", "MedicationId" },
                { "ScaleDeviceProfileInfo", "ScaleDeviceProfileInfoId" }, { "ASSettings", "ASSettingsID" }, { "ASMeasurements", "ASMeasurementID" },
                { "ASMeasurementDetails", "ASMeasurementDetailID" }, { "SleepMaster", "SleepMasterId" }, { "SleepDetails", "SleepDetailId" },
                { "POMeasurements", "POMeasurementID" }, { "PulseMeasurements", "PulseMeasurementID" }, { "TemperatureSettings", "TemperatureSettingsID" },
                { "TemperatureMeasurements", "TemperatureMeasurementID" }, { "MedicationTaken", "MedicationTakenId" },
                { "MeasurementMedicationRef", "MeasurementMedicationId" }, { "SynchronizationHistory", "SynchronizationHistoryID" },
                { "SynchronizationHistoryDetail", "SynchronizationHistoryDetailID" }, { "MedicationMaster", "MedicationId" },
                { "SyncRecordHistory", "ID" }, { "SynchronizationQueue", "ID" }, { "UserSyncSettings", "SyncSettingsId" },
                { "UserProfilePicture", "UserProfilePictureId" }, { "DiaryFilter", "ID" }, { "UserMedication", "MeasurementMedicationId" }
            };
            idMaps = new Dictionary<string, Dictionary<int, int>>(StringComparer.InvariantCultureIgnoreCase)
            {
                { "PatientID", PatientIDs }, { "UserId", PatientIDs }, { "MeasurementID", MeasurementIDs }, { "GlucoseMeasurementID", GlucoseMeasurementIDs },
                { "ScaleMeasurementID", ScaleMeasurementIDs }, { "MedicationId", MedicationIDs }, { "ASMeasurementID", asMasterIDs },
                { "ASMeasurementDetailID", asMeasurementDetailID }, { "SleepMasterId", SleepMeasurementIDs }, { "SleepDetailId", SleepMeasurementDetailIDs },
                { "POMeasurementID", PulseOximeterMeasurementIDs }, { "PulseMeasurementID", PulseMeasurementIDs },
                { "TemperatureMeasurementID", TemperatureMeasurementIDs }, { "DeviceClassDurationSettingId", DeviceClassDurationSetting },
                { "GlucoseSettingId", GlucoseSettingIds }, { "ASSettingsID", AsSettingIds }, { "TemperatureSettingsID", TemperatureSettingIds },
                { "UserProfilePictureId", UserProfilePictureIds }, { "ScaleDeviceProfileInfoId", scaleDeviceProfileInfoIds },
                { "UserDeviceID", userDevicesIds }, { "TargetWeightId", userTargetWeightIds }, { "UserWHRId", userWHRManagementIds },
                { "MeasurementMedicationId", measurmentMedicationRefIds }, { "SynchronizationHistoryID", SynIDs }, { "MedicationTakenId", MedicationTakenIDs }
            };
        }

        /// <summary>
        /// Builds the values part of one INSERT, matching BindInsertQueryColumNames: the values are
        /// taken from dr by column name in schema order. The table's own key is left out and kept
        /// as oldId; foreign keys get their new ids (an unknown user keeps its id, another unknown
        /// key becomes Null). A missing Source is generated from latestCounterId, a missing
        /// GlobalTime is the current UTC time.
        /// </summary>
        public string BindInsertQueryValues(DataTable oldTableSchema, string tableName, DataRow dr, bool isSourceColumnExists, bool isGlobalTime, int latestCounterId)
        {
            try
            {
                StringBuilder queryValues = new StringBuilder();
                string incrementIdColumnName = autoIncrement.Where(tables => tables.Key == tableName).Select(tables => tables.Value).FirstOrDefault();

                for (int i = 0; i < oldTableSchema.Rows.Count; i++)
                {
                    string columnName = Convert.ToString(oldTableSchema.Rows[i]["ColumnName"]);
                    string dataType = Convert.ToString(oldTableSchema.Rows[i]["DataType"]);
                    object value = dr.Table.Columns.Contains(columnName) ? dr[columnName] : DBNull.Value;

                    if (columnName.Equals(incrementIdColumnName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (value != DBNull.Value)
                            oldId = Convert.ToInt32(value);
                    }
                    else if (columnName.Equals(Enums1.ColumnName.DeviceClassDurationSettingId.ToString(), StringComparison.InvariantCultureIgnoreCase) && !tableName.ToLower().Contains("_history"))
                        continue;
                    else if (idMaps.ContainsKey(columnName))
                    {
                        if (string.IsNullOrWhiteSpace(Convert.ToString(value)))
                            queryValues.Append("Null,");
                        else if (idMaps[columnName].ContainsKey(Convert.ToInt32(value)))
                            queryValues.Append(idMaps[columnName][Convert.ToInt32(value)] + ",");
                        else if (idMaps[columnName] == PatientIDs)
                            queryValues.Append(Convert.ToInt32(value) + ",");
                        else
                            queryValues.Append("Null,");
                    }
                    else if (dataType.Equals("String", StringComparison.InvariantCultureIgnoreCase))
                        queryValues.Append("'" + Convert.ToString(value).Replace("'", "''") + "',");
                    else if (dataType.Equals("DateTime", StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (Convert.ToString(value).Trim() == "")
                            queryValues.Append("Null,");
                        else
                            queryValues.Append("'" + Convert.ToDateTime(value).ToString(cultureInfo) + "',");
                    }
                    else if (dataType.Equals("Decimal", StringComparison.InvariantCultureIgnoreCase) || dataType.Equals("Double", StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (!string.IsNullOrEmpty(Convert.ToString(value)))
                            queryValues.Append("'" + Convert.ToDecimal(value).ToString(cultureInfo) + "',");
                        else
                            queryValues.Append("0,");
                    }
                    else if (dataType.Equals("Byte[]", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The image is bound as @Pic by the caller.
                        LocalProfileImage = value == DBNull.Value ? null : (byte[])value;
                        queryValues.Append(LocalProfileImage != null && LocalProfileImage.Length > 0 ? "@Pic," : "Null,");
                    }
                    else
                    {
                        if (Convert.ToString(value).Trim() == "")
                            queryValues.Append("0,");
                        else
                            queryValues.Append(value + ",");
                    }
                }

                if (queryValues.ToString().EndsWith(","))
                {
                    Enums1.tableName table;
                    if (!isSourceColumnExists)
                        queryValues.Append("'" + GenerateSource(Enum.TryParse(tableName, true, out table) ? GetTablePrefixFromTableName(table) : "", latestCounterId) + "',");
                    if (!isGlobalTime)
                        queryValues.Append("'" + DateTime.Now.ToUniversalTime().ToString(cultureInfo) + "',");
                    string query = queryValues.ToString().Substring(0, queryValues.Length - 1) + ")";
                    queryValues.Clear();
                    queryValues.Append(query);
                }
                return queryValues.ToString();
            }
            catch (Exception ex)
            {
                errorOccur = true;
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);
                return null;
            }
        }

        /// <summary>
        /// Failures here are only logged and return 0, so a rejected statement does not stop the
        /// migration.
        /// </summary>
        public int ExecuteNonQueryWithConnectionString(string strQuery, OleDbConnection oleDbConnection)
        {
            return ExecuteNonQueryWithConnectionStringForPatientTable(strQuery, oleDbConnection, null);
        }

        /// <summary>
        /// Runs the statements one by one without a transaction and returns how many ran, or 0 when
        /// one fails (the ones before it stay applied).
        /// </summary>
        public int ExecuteNonQueryWithConnectionString(List<string> strQuery, OleDbConnection oleDbConnection)
        {
            int counter = 0;
            try
            {
                foreach (string query in strQuery)
                {
                    new OleDbCommand(query, oleDbConnection).ExecuteNonQuery();
                    counter++;
                }
                return counter;
            }
            catch (Exception ex)
            {
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);
                return 0;
            }
        }

        /// <summary>
        /// Returns null on failure.
        /// </summary>
        public DataTable ExecuteQueryWithConnectionString(string strQuery, OleDbConnection oleDbConnection)
        {
            try
            {
                OleDbDataAdapter sda = new OleDbDataAdapter(new OleDbCommand(strQuery, oleDbConnection));
                DataSet ds = new DataSet();
                sda.Fill(ds);
                return ds.Tables[0];
            }
            catch (Exception ex)
            {
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);
                return null;
            }
        }

        /// <summary>
        /// Runs an INSERT built by BindInsertQueryValues whose image, when there is one, is the
        /// parameter @Pic.
        /// </summary>
        public int ExecuteNonQueryWithConnectionStringForPatientTable(string strQuery, OleDbConnection oleDbConnection, byte[] image)
        {
            try
            {
                OleDbCommand cmd = new OleDbCommand(strQuery, oleDbConnection);
                if (image != null && image.Length > 0)
                    cmd.Parameters.Add("@Pic", OleDbType.Binary).Value = image;
                return cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);
                return 0;
            }
        }

        public int ExecuteNonQueryWithConnectionStringForUserProfilePicTable(string strQuery, OleDbConnection oleDbConnection, byte[] image)
        {
            return ExecuteNonQueryWithConnectionStringForPatientTable(strQuery, oleDbConnection, image);
        }

        /// <summary>
        /// Opens both databases, once; later calls keep the open connections.
        /// </summary>
        private void openConnection()
        {
            if (oleDbOldConnection == null)
            {
                oleDbOldConnection = new OleDbConnection();
                oleDbOldConnection.ConnectionString = oldConnectionString;
            }
            if (oleDbNewConnection == null)
            {
                oleDbNewConnection = new OleDbConnection();
                oleDbNewConnection.ConnectionString = newConnectionString;
            }
            if (oleDbOldConnection.State != ConnectionState.Open)
                oleDbOldConnection.Open();
            if (oleDbNewConnection.State != ConnectionState.Open)
                oleDbNewConnection.Open();
        }

        private void closeConnection()
        {
            if (oleDbOldConnection != null)
                oleDbOldConnection.Close();
            if (oleDbNewConnection != null)
                oleDbNewConnection.Close();
        }

        /// <summary>
        /// Runs after the Patient table is copied: a user without an online storage medium gets None.
        /// </summary>
        public void UpdateOnlineStorage()
        {
            ExecuteNonQueryWithConnectionString("Update " + Enums1.tableName.Patient.ToString() + " set OnlineStorageMedium = 'None' where OnlineStorageMedium Is null ", oleDbNewConnection);
        }

        /// <summary>
        /// Clears the HealthVault link of every user: the link belongs to the application the data
        /// came from. Not run for a single-user restore, which would clear the other users' links.
        /// </summary>
        public void UpdateHVDetialsInPatientTable()
        {
            ExecuteNonQueryWithConnectionString("Update " + Enums1.tableName.Patient.ToString() + " set HV_ApplicationID = '', HV_PersonID = '', HV_RecoedID = '', HV_IsProvisioned = false, HV_Email = ''", oleDbNewConnection);
        }

        /// <summary>
        /// Gives the new database a HealthVault application id when it has none yet.
        /// </summary>
        public void CreateHealthVaultApplicationId()
        {
            try
            {
                DataTable dtOnlineStorage = ExecuteQueryWithConnectionString("select ApplicationId from " + Enums1.tableName.OnlineStorage.ToString(), oleDbNewConnection);
                if (dtOnlineStorage != null && dtOnlineStorage.Rows.Count > 0 && string.IsNullOrWhiteSpace(Convert.ToString(dtOnlineStorage.Rows[0]["ApplicationId"])))
                {
                    OleDbCommand cmd = new OleDbCommand("Update " + Enums1.tableName.OnlineStorage.ToString() + " set ApplicationId = @ApplicationId", oleDbNewConnection);
                    cmd.Parameters.AddWithValue("@ApplicationId", Guid.NewGuid().ToString());
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                errorOccur = true;
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);
            }
        }
    }
}
