/*
 * Copies a database's tables into a new database row by row, and handles the file work around it:
 * copying the migrated file into place, deleting temporary and old database folders, and listing
 * tables in copy order. GetTablesName drops the tables named by SetMasterTables and sorts the rest
 * by the priorities from SetChildTables. buildInsertQuery is then run once per table. Each copied
 * row's old-to-new id pair goes into a per-table dictionary. Later tables rely on the PatientIDs
 * map, filled while the Patient table is copied, to find their user's new id, so Patient has to be
 * copied before the tables that refer to it. Every method logs its exceptions to "Data
 * Migration.txt" and does not rethrow; most of them also set errorOccur.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Text;
using System.Windows.Forms;
using System.IO;
using Enums = DataMigration.Enums1;

namespace DataMigration
{
    public partial class DataMigrationRepository
    {
        /// <summary>
        /// Copies every row of one table from the old connection to the new one, keeping only
        /// columns that both schemas share. For each row it builds an INSERT from a shared column
        /// list, runs it, reads back the new key and records the old-to-new id pair in that table's
        /// map. After the rows it runs follow-up updates that depend on the table and on
        /// MigrationMode. An empty MigrationMode matches none of the mode checks, so
        /// HealthVault-related steps, including UpdateHVDetialsInPatientTable on the Patient table,
        /// are skipped.
        /// </summary>
        public void buildInsertQuery(string strTableName, string MigrationMode = "")
        {
            // Any exception ends the copy of this table. It is logged and sets errorOccur, and
            // rows already inserted stay in the new database.
            try
            {
                StringBuilder sbColumnName = new StringBuilder();
                StringBuilder sbValue = new StringBuilder();
                // These flags drive the Source and GlobalTime handling in the column and value
                // builders. smSourceExist and smGlobalTimeExist describe the old schema, and the
                // new* pair describe the target schema.
                bool smSourceExist = false;
                bool smGlobalTimeExist = false;
                bool newSmSourceExist = false;
                bool newSmGlobalTimeExist = false;
                // These record whether the target table has a PatientId or UserId column. They
                // decide whether each row must be mapped to a copied user and whether
                // LastUsedIdentity is kept up to date.
                bool PatientIdExist = false;
                bool UserIdExist = false;

                // The column list comes from the old schema and is trimmed to columns the new
                // schema also has. The data is always read from the old connection.
                DataTable dtOld = GetTableSchemaInfo(oldConnectionString, strTableName);
                DataTable dt = GetTableSchemaInfo(newConnectionString, strTableName);

                DataTable dtResult = GetTableData(oleDbOldConnection, strTableName);
                int i = 0;
                for (; i < dt.Rows.Count; i++)
                {
                    // StressLevel and UserLevel are skipped here, so they never set the other
                    // flags. The newStressLevel and newUserLevel fields are only ever set to true
                    // in this method and are never reset, so a value set during an earlier table
                    // call carries over into later calls.
                    if (dt.Rows[i]["ColumnName"].ToString().Equals("StressLevel", StringComparison.InvariantCultureIgnoreCase))
                    {
                        newStressLevel = true;
                        continue;
                    }
                    else if (dt.Rows[i]["ColumnName"].ToString().Equals("UserLevel", StringComparison.InvariantCultureIgnoreCase))
                    {
                        newUserLevel = true;
                        continue;
                    }
                    else
                    {
                        if (Convert.ToString(dt.Rows[i]["ColumnName"]).Equals("Source", StringComparison.InvariantCultureIgnoreCase))
                            newSmSourceExist = true;
                        if (Convert.ToString(dt.Rows[i]["ColumnName"]).Equals("GlobalTime", StringComparison.InvariantCultureIgnoreCase))
                            newSmGlobalTimeExist = true;
                        if (Convert.ToString(dt.Rows[i]["ColumnName"]).ToLower().Equals(Enums.ColumnName.PatientID.ToString().ToLower(), StringComparison.InvariantCultureIgnoreCase))
                            PatientIdExist = true;
                        if (Convert.ToString(dt.Rows[i]["ColumnName"]).ToLower().Equals(Enums.ColumnName.UserId.ToString().ToLower(), StringComparison.InvariantCultureIgnoreCase))
                            UserIdExist = true;
                    }
                }
                // The old schema is scanned the same way. This records whether the source already
                // had StressLevel, UserLevel, Source and GlobalTime.
                int j = 0;
                for (; j < dtOld.Rows.Count; j++)
                {
                    if (Convert.ToString(dtOld.Rows[j]["ColumnName"]).Equals("StressLevel", StringComparison.InvariantCultureIgnoreCase))
                    {
                        oldStressLevel = true;
                        continue;
                    }
                    if (Convert.ToString(dtOld.Rows[j]["ColumnName"]).Equals("UserLevel", StringComparison.InvariantCultureIgnoreCase))
                    {
                        oldUserLevel = true;
                        continue;
                    }
                    if (Convert.ToString(dtOld.Rows[j]["ColumnName"]).Equals("Source", StringComparison.InvariantCultureIgnoreCase))
                        smSourceExist = true;
                    if (Convert.ToString(dtOld.Rows[j]["ColumnName"]).Equals("GlobalTime", StringComparison.InvariantCultureIgnoreCase))
                        smGlobalTimeExist = true;
                }

                // When neither schema has Source, smSourceExist is forced to true, and the same
                // holds for GlobalTime. After this, smSourceExist is false only when the old table
                // lacks the column and the new table has it.
                if (!smSourceExist && !newSmSourceExist)
                    smSourceExist = true;
                if (!smGlobalTimeExist && !newSmGlobalTimeExist)
                    smGlobalTimeExist = true;

                bool exist = false;
                Dictionary<int, string> lstNotMatchingColumn = new Dictionary<int, string>();

                // Collects the old columns that the new table lacks, keyed by their row index in
                // dtOld, with a case-insensitive name match.
                for (j = 0; j < dtOld.Rows.Count; j++)
                {
                    exist = false;
                    for (i = 0; i < dt.Rows.Count; i++)
                    {
                        if (Convert.ToString(dtOld.Rows[j]["ColumnName"]).Equals(dt.Rows[i]["ColumnName"].ToString(), StringComparison.InvariantCultureIgnoreCase))
                            exist = true;
                    }
                    if (!exist)
                    {
                        lstNotMatchingColumn.Add(j, dtOld.Rows[j]["ColumnName"].ToString());
                    }
                }

                // count shifts each stored index down by the rows already removed before it,
                // because the code treats each deletion as moving later rows up by one. For
                // example, if columns 2 and 5 are missing, index 2 is deleted, then 5 - 1 = 4. The
                // same column is also removed from dtResult so the row values line up with the
                // trimmed schema.
                int count = 0;
                foreach (KeyValuePair<int, string> pair in lstNotMatchingColumn)
                {
                    if (pair.Value != null)
                    {
                        dtOld.Rows[Convert.ToInt32(pair.Key) - count].Delete();
                        dtResult.Columns.Remove(pair.Value);
                        count++;
                    }
                }

                // The column part of the INSERT is built once per table and reused as the prefix
                // of every row's statement.
                sbColumnName.Append(BindInsertQueryColumNames(dtOld, strTableName, smSourceExist, smGlobalTimeExist));

                // oldId and newId are shared fields, cleared for each row. oldId is not assigned
                // anywhere else in this method, so its value when the id pair is recorded comes
                // from the calls made in between.
                for (j = 0; j < dtResult.Rows.Count; j++)
                {
                    oldId = 0;
                    newId = 0;

                    // sbValue is rebuilt for each row: the shared column prefix followed by that
                    // row's values.
                    sbValue.Clear();
                    sbValue.Append(sbColumnName);
                    DataRow drRow = dtResult.NewRow();
                    drRow = dtResult.Rows[j];
                    int latestCounterId = 0;

                    // Patient rows are built with a counter of 0 and are not matched against
                    // PatientIDs.
                    if (strTableName.Equals(Enums.tableName.Patient.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        latestCounterId = 0;
                        sbValue.Append(BindInsertQueryValues(dtOld, strTableName, drRow, smSourceExist, smGlobalTimeExist, latestCounterId));
                    }
                    else
                    {
                        int patientIds = 0;
                        // PatientIDs maps old user ids to new ones. The row's PatientId is tried
                        // first, then its UserId. If the table has neither column, patientIds
                        // stays 0 and the counter is looked up for UserId 0.
                        if (PatientIdExist && PatientIDs.ContainsKey(Convert.ToInt32(dtResult.Rows[j]["PatientId"])))
                            patientIds = PatientIDs[Convert.ToInt32(dtResult.Rows[j]["PatientId"])];
                        else if (UserIdExist && PatientIDs.ContainsKey(Convert.ToInt32(dtResult.Rows[j]["UserId"])))
                            patientIds = PatientIDs[Convert.ToInt32(dtResult.Rows[j]["UserId"])];
                        // Rows of no copied user (id 0, or a user the backup no longer holds)
                        // stay behind.
                        else if (PatientIdExist || UserIdExist)
                            continue;
                        // Reads the current LastUsedIdentity counter for this table and the row's
                        // new user. The row is built with that counter, and after the insert the
                        // stored counter is set to counter + 1, so consecutive rows of one user
                        // get 7, then 8, and so on.
                        latestCounterId = GetLatestCounterByTableNameandPatientID(strTableName, patientIds, oleDbNewConnection);
                        sbValue.Append(BindInsertQueryValues(dtOld, strTableName, drRow, smSourceExist, smGlobalTimeExist, latestCounterId));
                    }

                    // Only the Patient path returns an affected-row count. The other two
                    // executors' results are ignored. The match is a substring check, so any table
                    // whose name contains "patient" (or "userprofilepicture") takes that path.
                    int inserted = 0;
                    if (strTableName.ToLower().Contains("patient"))
                        inserted = ExecuteNonQueryWithConnectionStringForPatientTable(sbValue.ToString(), oleDbNewConnection, LocalProfileImage);
                    else if (strTableName.ToLower().Contains("userprofilepicture"))
                        ExecuteNonQueryWithConnectionStringForUserProfilePicTable(sbValue.ToString(), oleDbNewConnection, LocalProfileImage);
                    else
                        ExecuteNonQueryWithConnectionString(sbValue.ToString(), oleDbNewConnection);

                    // After the insert, the new id is read as the largest value in the table's key
                    // column. This assumes the row just inserted holds the highest id. A patient
                    // whose insert failed gets no new id.
                    if (strTableName.Equals(Enums.tableName.Patient.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        newId = inserted > 0 ? GetMaxID(Enums.tableName.Patient.ToString(), Enums.ColumnName.PatientID.ToString(), oleDbNewConnection) : 0;

                    else if (strTableName.Equals(Enums.tableName.Measurements.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        newId = GetMaxID(Enums.tableName.Measurements.ToString(), Enums.ColumnName.MeasurementID.ToString(), oleDbNewConnection);

                    else if (strTableName.Equals(Enums.tableName.GlucoseMeasurement.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        newId = GetMaxID(Enums.tableName.GlucoseMeasurement.ToString(), Enums.ColumnName.GlucoseMeasurementID.ToString(), oleDbNewConnection);

                    else if (strTableName.Equals(Enums.tableName.ScaleMeasurement.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        newId = GetMaxID(Enums.tableName.ScaleMeasurement.ToString(), Enums.ColumnName.ScaleMeasurementID.ToString(), oleDbNewConnection);

                    else if (strTableName.Equals(Enums.tableName.Medication.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        newId = GetMaxID(Enums.tableName.Medication.ToString(), Enums.ColumnName.MedicationId.ToString(), oleDbNewConnection);

                    else if (strTableName.Equals(Enums.tableName.ASMeasurements.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        newId = GetMaxID(Enums.tableName.ASMeasurements.ToString(), Enums.ColumnName.ASMeasurementID.ToString(), oleDbNewConnection);

                    else if (strTableName.Equals(Enums.tableName.ASMeasurementDetails.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        newId = GetMaxID(Enums.tableName.ASMeasurementDetails.ToString(), Enums.ColumnName.ASMeasurementDetailID.ToString(), oleDbNewConnection);

                    else if (strTableName.Equals(Enums.tableName.DeviceClassDurationSettings.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        newId = GetMaxID(Enums.tableName.DeviceClassDurationSettings.ToString(), Enums.ColumnName.DeviceClassDurationSettingId.ToString(), oleDbNewConnection);

                    else if (strTableName.Equals(Enums.tableName.SleepMaster.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        newId = GetMaxID(Enums.tableName.SleepMaster.ToString(), Enums.ColumnName.SleepMasterId.ToString(), oleDbNewConnection);

                    else if (strTableName.Equals(Enums.tableName.SleepDetails.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        newId = GetMaxID(Enums.tableName.SleepDetails.ToString(), Enums.ColumnName.SleepDetailId.ToString(), oleDbNewConnection);

                    else if (strTableName.Equals(Enums.tableName.POMeasurements.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        newId = GetMaxID(Enums.tableName.POMeasurements.ToString(), Enums.ColumnName.POMeasurementID.ToString(), oleDbNewConnection);

                    else if (strTableName.Equals(Enums.tableName.PulseMeasurements.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        newId = GetMaxID(Enums.tableName.PulseMeasurements.ToString(), Enums.ColumnName.PulseMeasurementID.ToString(), oleDbNewConnection);

                    else if (strTableName.Equals(Enums.tableName.TemperatureMeasurements.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        newId = GetMaxID(Enums.tableName.TemperatureMeasurements.ToString(), Enums.ColumnName.TemperatureMeasurementID.ToString(), oleDbNewConnection);

                    else if (strTableName.Equals(Enums.tableName.DiaryFilter.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        newId = GetMaxID(Enums.tableName.DiaryFilter.ToString(), Enums.ColumnName.ID.ToString(), oleDbNewConnection);

                    else if (strTableName.Equals(Enums.tableName.UserMedication.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        newId = GetMaxID(Enums.tableName.UserMedication.ToString(), Enums.ColumnName.MeasurementMedicationId.ToString(), oleDbNewConnection);

                    else if (strTableName.Equals(Enums.tableName.MedicationTaken.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        newId = GetMaxID(Enums.tableName.MedicationTaken.ToString(), Enums.ColumnName.MedicationTakenId.ToString(), oleDbNewConnection);

                    else if (strTableName.Equals(Enums.tableName.SynchronizationHistory.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        newId = GetMaxID(Enums.tableName.SynchronizationHistory.ToString(), Enums.ColumnName.SynchronizationHistoryID.ToString(), oleDbNewConnection);

                    else if (strTableName.Equals(Enums.tableName.GlucoseSettings.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        newId = GetMaxID(Enums.tableName.GlucoseSettings.ToString(), Enums.ColumnName.GlucoseSettingId.ToString(), oleDbNewConnection);

                    else if (strTableName.Equals(Enums.tableName.ASSettings.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        newId = GetMaxID(Enums.tableName.ASSettings.ToString(), Enums.ColumnName.ASSettingsID.ToString(), oleDbNewConnection);

                    else if (strTableName.Equals(Enums.tableName.TemperatureSettings.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        newId = GetMaxID(Enums.tableName.TemperatureSettings.ToString(), Enums.ColumnName.TemperatureSettingsID.ToString(), oleDbNewConnection);

                    else if (strTableName.Equals(Enums.tableName.UserProfilePicture.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        newId = GetMaxID(Enums.tableName.UserProfilePicture.ToString(), Enums.ColumnName.UserProfilePictureId.ToString(), oleDbNewConnection);

                    else if (strTableName.Equals(Enums.tableName.UserWHRManagement.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        newId = GetMaxID(Enums.tableName.UserWHRManagement.ToString(), Enums.ColumnName.UserWHRId.ToString(), oleDbNewConnection);

                    else if (strTableName.Equals(Enums.tableName.UserTargetWeight.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        newId = GetMaxID(Enums.tableName.UserTargetWeight.ToString(), Enums.ColumnName.TargetWeightId.ToString(), oleDbNewConnection);

                    else if (strTableName.Equals(Enums.tableName.ScaleDeviceProfileInfo.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        newId = GetMaxID(Enums.tableName.ScaleDeviceProfileInfo.ToString(), Enums.ColumnName.ScaleDeviceProfileInfoId.ToString(), oleDbNewConnection);

                    else if (strTableName.Equals(Enums.tableName.UserDevices.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        newId = GetMaxID(Enums.tableName.UserDevices.ToString(), Enums.ColumnName.UserDeviceID.ToString(), oleDbNewConnection);

                    else if (strTableName.Equals(Enums.tableName.MeasurementMedicationRef.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        newId = GetMaxID(Enums.tableName.MeasurementMedicationRef.ToString(), Enums.ColumnName.MeasurementMedicationId.ToString(), oleDbNewConnection);

                    // Records old id → new id for the table just inserted into. Pairs with newId 0
                    // are skipped. Dictionary.Add throws if oldId is already a key, and the outer
                    // catch then stops the copy of this whole table.
                    if (newId > 0 && strTableName.Equals(Enums.tableName.Patient.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        PatientIDs.Add(oldId, newId);
                    else if (newId > 0 && strTableName.Equals(Enums.tableName.Measurements.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        MeasurementIDs.Add(oldId, newId);
                    else if (newId > 0 && strTableName.Equals(Enums.tableName.GlucoseMeasurement.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        GlucoseMeasurementIDs.Add(oldId, newId);
                    else if (newId > 0 && strTableName.Equals(Enums.tableName.ScaleMeasurement.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        ScaleMeasurementIDs.Add(oldId, newId);
                    else if (newId > 0 && strTableName.Equals(Enums.tableName.Medication.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        MedicationIDs.Add(oldId, newId);
                    else if (newId > 0 && strTableName.Equals(Enums.tableName.ASMeasurements.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        asMasterIDs.Add(oldId, newId);
                    else if (newId > 0 && strTableName.Equals(Enums.tableName.ASMeasurementDetails.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        asMeasurementDetailID.Add(oldId, newId);
                    else if (newId > 0 && strTableName.Equals(Enums.tableName.SleepMaster.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        SleepMeasurementIDs.Add(oldId, newId);
                    else if (newId > 0 && strTableName.Equals(Enums.tableName.SleepDetails.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        SleepMeasurementDetailIDs.Add(oldId, newId);
                    else if (newId > 0 && strTableName.Equals(Enums.tableName.POMeasurements.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        PulseOximeterMeasurementIDs.Add(oldId, newId);
                    else if (newId > 0 && strTableName.Equals(Enums.tableName.PulseMeasurements.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        PulseMeasurementIDs.Add(oldId, newId);
                    else if (newId > 0 && strTableName.Equals(Enums.tableName.TemperatureMeasurements.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        TemperatureMeasurementIDs.Add(oldId, newId);
                    else if (newId > 0 && strTableName.Equals(Enums.tableName.DiaryFilter.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        DiaryFilterIDs.Add(oldId, newId);
                    else if (newId > 0 && strTableName.Equals(Enums.tableName.UserMedication.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        UserMedicationIDs.Add(oldId, newId);
                    else if (newId > 0 && strTableName.Equals(Enums.tableName.MedicationTaken.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        MedicationTakenIDs.Add(oldId, newId);
                    else if (newId > 0 && strTableName.Equals(Enums.tableName.DeviceClassDurationSettings.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        DeviceClassDurationSetting.Add(oldId, newId);
                    else if (newId > 0 && strTableName.Equals(Enums.tableName.SynchronizationHistory.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        SynIDs.Add(oldId, newId);
                    else if (newId > 0 && strTableName.Equals(Enums.tableName.GlucoseSettings.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        GlucoseSettingIds.Add(oldId, newId);
                    else if (newId > 0 && strTableName.Equals(Enums.tableName.ASSettings.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        AsSettingIds.Add(oldId, newId);
                    else if (newId > 0 && strTableName.Equals(Enums.tableName.TemperatureSettings.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        TemperatureSettingIds.Add(oldId, newId);
                    else if (newId > 0 && strTableName.Equals(Enums.tableName.UserProfilePicture.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        UserProfilePictureIds.Add(oldId, newId);
                    else if (newId > 0 && strTableName.Equals(Enums.tableName.UserWHRManagement.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        userWHRManagementIds.Add(oldId, newId);
                    else if (newId > 0 && strTableName.Equals(Enums.tableName.UserTargetWeight.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        userTargetWeightIds.Add(oldId, newId);
                    else if (newId > 0 && strTableName.Equals(Enums.tableName.ScaleDeviceProfileInfo.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        scaleDeviceProfileInfoIds.Add(oldId, newId);
                    else if (newId > 0 && strTableName.Equals(Enums.tableName.UserDevices.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        userDevicesIds.Add(oldId, newId);
                    else if (newId > 0 && strTableName.Equals(Enums.tableName.MeasurementMedicationRef.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        measurmentMedicationRefIds.Add(oldId, newId);


                    // Tables tied to a user keep LastUsedIdentity in step. For child tables the
                    // mapped user's counter is set to the value used plus one. If a row has both
                    // PatientId and UserId and both map, the update runs twice. For the Patient
                    // table, identity rows are generated for the new patient id and inserted.
                    if (PatientIdExist || UserIdExist)
                    {
                        if (!strTableName.ToLower().Contains("patient"))
                        {
                            if (PatientIdExist && PatientIDs.ContainsKey(Convert.ToInt32(dtResult.Rows[j]["PatientId"])))
                                UpdateLastUsedIdentity(PatientIDs[Convert.ToInt32(dtResult.Rows[j]["PatientId"])], strTableName, latestCounterId + 1);
                            if (UserIdExist && PatientIDs.ContainsKey(Convert.ToInt32(dtResult.Rows[j]["UserId"])))
                                UpdateLastUsedIdentity(PatientIDs[Convert.ToInt32(dtResult.Rows[j]["UserId"])], strTableName, latestCounterId + 1);
                        }
                        else
                        {
                            InsertLastUsedIdentity(GenerateLastUsedIdentityForAllTables(newId));
                        }
                    }
                }

                // These steps run once after all rows. Online storage is always updated after
                // Patient, and the HV details step runs except in SingleUserApplication mode.
                if (strTableName.Equals(Enums.tableName.Patient.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    UpdateOnlineStorage();
                    if (!MigrationMode.Equals(Enums.MigrationMode.SingleUserApplication.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        UpdateHVDetialsInPatientTable();

                }
                // A column that exists only in the target schema is filled in afterwards by a
                // separate update on the new database.
                if (!oldStressLevel && newStressLevel)
                {
                    UpdateStressLevel(oleDbNewConnection);
                }
                if (!oldUserLevel && newUserLevel)
                {
                    UpdateUserLevel(oleDbNewConnection);
                }
                // This runs at the end of every buildInsertQuery call in DataMigrationMode, not
                // only for one table.
                if (MigrationMode.Equals(Enums.MigrationMode.DataMigrationMode.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    CreateHealthVaultApplicationId();
                // smSourceExist is false only when the target added a Source column the old table
                // lacked. In that case every patient's DeviceId is reset.
                if (strTableName.ToLower().Contains("patient") && !smSourceExist)
                {
                    UpdatePatientsDeviceID(oleDbNewConnection);
                }
            }
            catch (Exception ex)
            {
                // The error is recorded in errorOccur and in the log file, and is not rethrown to
                // the caller.
                errorOccur = true;
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);
            }
        }

        /// <summary>
        /// Sets DeviceId to a fixed literal on every Patient row in the new database. There is no
        /// WHERE clause.
        /// </summary>
        private void UpdatePatientsDeviceID(OleDbConnection oleDbNewConnection)
        {
            try
            {
                StringBuilder query = new StringBuilder();
                query.Append("Update " + Enums.tableName.Patient.ToString() + " set  DeviceId = '******' ");
                ExecuteNonQueryWithConnectionString(query.ToString(), oleDbNewConnection);
            }
            catch (Exception ex)
            {
                errorOccur = true;
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);
            }
        }

        /// <summary>
        /// Returns the Counter stored in LastUsedIdentity for a table and user. It returns 0 when
        /// no row matches, when the query result is null, or on error, so callers cannot tell these
        /// cases apart.
        /// </summary>
        public int GetLatestCounterByTableNameandPatientID(string strTableName, int patientId, OleDbConnection oleDbConnection)
        {
            try
            {
                // Single quotes in the table name are doubled for the SQL literal, and a null name
                // becomes empty. patientId is an int, so it is appended as a bare number.
                string sSql = "select Counter from LastUsedIdentity  WHERE TableName = '" + (strTableName ?? string.Empty).Replace("'", "''") + "' and UserId = " + patientId;
                DataTable dtCounter = new DataTable();
                dtCounter = ExecuteQueryWithConnectionString(sSql, oleDbConnection);
                if (dtCounter != null && dtCounter.Rows.Count > 0)
                {
                    // Only the first matching row is read if several exist.
                    return Convert.ToInt32(dtCounter.Rows[0]["Counter"]);
                }

                return 0;
            }
            catch (Exception ex)
            {
                errorOccur = true;
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);
                return 0;
            }
        }

        /// <summary>
        /// Inserts the default rows from PrepareDataForDeviceClassDurationSetting into
        /// DeviceClassDurationSettings on the new database, then updates BP and glucose measurement
        /// data. Failures are logged and set errorOccur.
        /// </summary>
        public void InsertDefaultDataInDeviceClassDurationSetting()
        {
            try
            {
                DataMigrationDefaultValues mDefaultValues = new DataMigrationDefaultValues();
                DataTable dtDeviceClassDurationSetting = new DataTable();
                dtDeviceClassDurationSetting = PrepareDataForDeviceClassDurationSetting();
                StringBuilder sbColumnName = new StringBuilder();
                StringBuilder sbValue = new StringBuilder();
                DataTable dt = new DataTable();
                dt = GetTableSchemaInfo(newConnectionString, Enums.tableName.DeviceClassDurationSettings.ToString());

                // The first schema row is dropped and the change is committed, so that column is
                // left out of both the column list and the values. An empty schema makes Rows[0]
                // throw, which the catch logs.
                dt.Rows[0].Delete();
                dt.AcceptChanges();

                bool smSourceExist = false;
                bool smGlobalTimeExist = false;

                int i = 0;
                for (; i < dt.Rows.Count; i++)
                {
                    if (Convert.ToString(dt.Rows[i]["ColumnName"]).Equals("Source", StringComparison.InvariantCultureIgnoreCase))
                        smSourceExist = true;
                    if (Convert.ToString(dt.Rows[i]["ColumnName"]).Equals("GlobalTime", StringComparison.InvariantCultureIgnoreCase))
                        smGlobalTimeExist = true;
                }

                sbColumnName.Append(BindInsertQueryColumNames(dt, Enums.tableName.DeviceClassDurationSettings.ToString(), smSourceExist, smGlobalTimeExist));

                for (i = 0; i < dtDeviceClassDurationSetting.Rows.Count; i++)
                {
                    sbValue.Clear();
                    DataRow drRow = dtDeviceClassDurationSetting.NewRow();
                    drRow = dtDeviceClassDurationSetting.Rows[i];
                    sbValue.Append(sbColumnName);

                    // The row index i is passed as the counter, so the default rows get 0, 1, 2
                    // and so on, not a value read from LastUsedIdentity.
                    sbValue.Append(BindInsertQueryValues(dt, Enums.tableName.DeviceClassDurationSettings.ToString(), drRow, smSourceExist, smGlobalTimeExist, i));

                    ExecuteNonQueryWithConnectionString(sbValue.ToString(), oleDbNewConnection);

                }
                // These updates run after every default row has been inserted.
                UpdateBPMeasurementData();
                UpdateGlucoseMeasurementData();
            }
            catch (Exception ex)
            {
                errorOccur = true;
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);
            }
        }

        /// <summary>
        /// CopyFile, it Copies files from source to destination if source file is exist
        /// </summary>
        /// <param name="strSourceFileName">source file Path(Temp database path)</param>
        /// <param name="strDestinationFileName">Destination file path(Target database)</param>
        public void CopyFile(string strSourceFileName, string strDestinationFileName)
        {
            try
            {
                // Overwrites the destination if it exists. A missing source or a null path throws,
                // which is logged and sets errorOccur.
                File.Copy(strSourceFileName, strDestinationFileName, true);
            }
            catch (Exception ex)
            {
                errorOccur = true;
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);
            }
        }
        /// <summary>
        /// RemoveTempFolder, it removes the TempFolder path and the file which is there into that
        /// </summary>
        /// <param name="tempFolderPath"> TempFolder path along with file (.mdb)</param>
        public void RemoveTempFolder(string tempFolderPath)
        {
            // A null path throws inside the try and is logged, so callers check for null first.
            try
            {
                // The folder is the path with the "\Evmeria.mdb" suffix removed. It is deleted
                // recursively, together with everything in it.
                if (Directory.Exists(tempFolderPath.Replace("\\Evmeria.mdb", "")))
                    Directory.Delete(tempFolderPath.Replace("\\Evmeria.mdb", ""), true);
            }
            catch (Exception ex)
            {
                errorOccur = true;
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);
            }
        }
        /// <summary>
        /// RemoveDatabaseFolder, it removes the database file and its folder if the folder is empty afterwards
        /// </summary>
        /// <param name="DatabaseFolderPath">Database folder path along with file (.mdb)</param>
        public void RemoveDatabaseFolder(string DatabaseFolderPath)
        {
            // Deletes the database file, then removes its folder only if nothing else remains in
            // it. The folder delete is non-recursive.
            try
            {
                if (File.Exists(DatabaseFolderPath))
                    File.Delete(DatabaseFolderPath);
                // For example "X\Evmeria.mdb" becomes folder "X". Replace is case-sensitive and
                // removes every occurrence, so a path with a different file name is passed through
                // unchanged.
                DatabaseFolderPath = DatabaseFolderPath.Replace("\\Evmeria.mdb", "");
                string[] files = Directory.GetFiles(DatabaseFolderPath);
                string[] dirs = Directory.GetDirectories(DatabaseFolderPath);
                if (files.Length == 0 && dirs.Length == 0)
                    Directory.Delete(DatabaseFolderPath);
            }
            catch (Exception ex)
            {
                // Unlike the other handlers, this catch does not set errorOccur, so a failed
                // cleanup does not mark the migration as failed.
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);
            }
        }

        /// <summary>
        /// ReplaceDatabase, it is used to copy the data from one path to another path and also remove the parent database folder
        /// </summary>
        /// <param name="dataBasePath">Destination Database path</param>
        /// <param name="tempFolderPath">Source database path along with file (.mdb)-temp</param>
        /// <param name="oldDatabasePath">Source database path along with file (.mdb)-target</param>
        public void ReplaceDatabase(string dataBasePath, string tempFolderPath, string oldDatabasePath)
        {
            // The copy runs first, so the migrated temp database is in place before its folder is
            // deleted. A failed copy is only logged, and the deletions below still go ahead.
            CopyFile(tempFolderPath, dataBasePath);
            if (!string.IsNullOrEmpty(tempFolderPath))
            {
                RemoveTempFolder(tempFolderPath);
                if (!string.IsNullOrWhiteSpace(oldDatabasePath))
                {
                    // The old database is removed only when it is not the file just written.
                    // Deleting it when the paths match, compared case-insensitively, would delete
                    // the copy made above.
                    if (!oldDatabasePath.Equals(dataBasePath, StringComparison.InvariantCultureIgnoreCase))
                        RemoveDatabaseFolder(oldDatabasePath);
                }
            }
        }

        /// <summary>
        /// Returns the largest value in a key column, used as the id of the row just inserted. The
        /// names are put into the SQL as they are, and callers pass enum names.
        /// </summary>
        private int GetMaxID(string tableName, string columnName, OleDbConnection oleDbConnection)
        {
            try
            {
                string sSql = "select Max(" + columnName + ") As MaxID from " + tableName;
                DataTable dtMax = new DataTable();
                dtMax = ExecuteQueryWithConnectionString(sSql, oleDbConnection);

                //from the above table we selected max of particular column.
                //if the table contains data then return max value,if not return 0
                if (dtMax.Rows.Count > 0)
                {
                    // Max over an empty table gives DBNull, which Convert.ToString turns into an
                    // empty string, so this returns 0.
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(dtMax.Rows[0]["MaxID"])))

                        return Convert.ToInt32(dtMax.Rows[0]["MaxID"]);

                    else
                        return 0;
                }


                return 0;
            }
            catch (Exception ex)
            {
                errorOccur = true;
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);
                // Errors also return 0, the same value as an empty table.
                return 0;
            }
        }

        /// <summary>
        /// GetTablesName, it Retrieves all tables name which is there in database, ordered by table priority
        /// </summary>
        /// <param name="connectionString">connection string </param>
        /// <param name="DataMigrationMode">migration mode</param>
        /// <returns> Tables name</returns>
        public DataTable GetTablesName(string connectionString, string DataMigrationMode)
        {
            // Lists the user tables (type "TABLE") of a database and returns them ordered by copy
            // priority. It returns null on error.
            try
            {
                OleDbConnection oleDbConnection = new OleDbConnection();
                oleDbConnection.ConnectionString = connectionString;
                oleDbConnection.Open();
                DataTable dt = oleDbConnection.GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Tables,
                                                       new object[] { null, null, null, "TABLE" });
                DataColumn TablePriority = new DataColumn();
                TablePriority.ColumnName = "TablePriority";
                TablePriority.DataType = typeof(System.Int32);
                dt.Columns.Add(TablePriority);
                // SetMasterTables lists the tables to leave out. SetChildTables supplies the
                // priority for each table that will be copied.
                List<ListofTables> lstMasterTable = SetChildTables();
                List<ListofTables> lstMasterTable1 = SetMasterTables();
                int i = 0;

                for (; i < dt.Rows.Count; i++)
                {
                    for (int j = 0; j < lstMasterTable1.Count; j++)
                    {
                        if (Convert.ToString(dt.Rows[i]["TABLE_NAME"]).Equals(lstMasterTable1[j].TableName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // A listed table is removed unless it is Settings and the mode is
                            // RestoreApplication. That is the only case in which a listed table is
                            // kept. The mode comparison here is case-sensitive.
                            if (!Convert.ToString(dt.Rows[i]["TABLE_NAME"]).Equals(Enums.tableName.Settings.ToString(), StringComparison.InvariantCultureIgnoreCase)
                                || !DataMigrationMode.Equals(Enums.MigrationMode.RestoreApplication.ToString()))
                            {
                                dt.Rows[i].Delete();
                                break;
                            }

                        }
                    }
                }
                // Commits the deletions so the priority pass only sees the remaining tables.
                dt.AcceptChanges();

                for (i = 0; i < dt.Rows.Count; i++)
                {
                    for (int j = 0; j < lstMasterTable.Count; j++)
                    {
                        if (Convert.ToString(dt.Rows[i]["TABLE_NAME"]).Equals(lstMasterTable[j].TableName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // The priority is written as a string into an Int32 column, which
                            // converts it. Tables not in the list keep DBNull.
                            dt.Rows[i]["TablePriority"] = Convert.ToString(lstMasterTable[j].Priority);
                            break;
                        }
                    }
                }
                DataView dv = dt.DefaultView;
                // The sort is numeric because the column is Int32. A DataView ascending sort puts
                // DBNull first, so tables with no priority come before prioritised ones.
                dv.Sort = "TablePriority";
                dt = dv.ToTable();
                // The connection is closed only on the success path.
                oleDbConnection.Close();
                return dt;
            }
            catch (Exception ex)
            {
                errorOccur = true;
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);
                return null;
            }

        }
    }
}
