/*
 * Brings records in a new OleDb database up to date after migration from an old one, with each
 * step gated on the version string read from the first row of the Settings table. Three methods
 * give each patient a SyncRecordHistory row, with LastsyncHistoryID 0, for one measurement table
 * (POMeasurements, PulseMeasurements or TemperatureMeasurements) when the history read for that
 * patient has no row for it. Another copies each old patient's CloudPassword, passed through
 * CryptorEngine.Encrypt, onto the new patient with the same first and last name. The last inserts
 * a default UserSyncSettings row for each matched patient and records its identity. All five
 * methods catch every exception, set the shared errorOccur flag and log to errorLogPath.
 */
#region NameSpace

using System;
using System.Data;
using System.Data.OleDb;
using System.Text;
using System.Threading;
using System.Globalization;
using Enums = DataMigration.Enums1;

#endregion

namespace DataMigration
{

    public partial class DataMigrationRepository
    {
        #region PulseOxiInSyncRecordHistory


        /// <summary>
        ///  AddPulseOxiInSyncRecordHistory
        /// </summary>
        private void AddPulseOxiInSyncRecordHistory(OleDbConnection oleDBOldConnection, OleDbConnection oleDBNewconnection)
        {
            // Any exception from the queries or conversions below ends the whole method early. The
            // final catch handles it, so patients not yet reached get no row.
            try
            {
                CultureInfo culture = Thread.CurrentThread.CurrentCulture;
                string queryGetVersion = "Select * from " + Enums.tableName.Settings.ToString();
                string Version = string.Empty;


                // Only the first Settings row is read. A null result or an empty table leaves
                // Version empty, and the method then does nothing.
                DataTable dtVersion = ExecuteQueryWithConnectionString(queryGetVersion, oleDBOldConnection);
                if (dtVersion != null)
                {
                    if (dtVersion.Rows.Count > 0)
                    {
                        try
                        {
                            // If the column is missing, the indexer throws and the inner catch
                            // turns that into an empty version. A DBNull value also gives an empty
                            // string through ToString.
                            Version = dtVersion.Rows[0]["Vesrion"].ToString();
                        }
                        catch (Exception ex)
                        {
                            Version = string.Empty;
                        }

                        // The version is matched as an exact string, so '3.5' through '3.7' run
                        // this step while '3.4' or '3.8' skip it entirely. The temperature step
                        // accepts a wider list.
                        if (Version == "3.7" || Version == "3.6" || Version == "3.5") // Ver 3.5
                        {
                            #region Patient

                            string queryPatient = "select * from Patient";
                            // Patients are read through the class field oleDbNewConnection. A null
                            // or empty result means no rows are inserted.
                            DataTable dtPatient = ExecuteQueryWithConnectionString(queryPatient, oleDbNewConnection);
                            if (dtPatient != null && dtPatient.Rows != null && dtPatient.Rows.Count > 0)
                            {
                                for (int iPatient = 0; iPatient < dtPatient.Rows.Count; iPatient++)
                                {
                                    // The flag is reset for each patient and set to 1 as soon as
                                    // any of that patient's history rows names POMeasurements.
                                    int countPOTableName = 0;
                                    // PatientID goes through a string into Convert.ToInt32, so a
                                    // DBNull or non-numeric value throws FormatException into the
                                    // outer catch.
                                    string querySyncRecordHistory = "select * from SyncRecordHistory where UserId = " + Convert.ToInt32(dtPatient.Rows[iPatient]["PatientID"].ToString()); ;
                                    // History rows are read through the class field
                                    // oleDbOldConnection, filtered by the numeric user id.
                                    DataTable dtSyncRecordHistory = ExecuteQueryWithConnectionString(querySyncRecordHistory, oleDbOldConnection);
                                    for (int iCount = 0; iCount < dtSyncRecordHistory.Rows.Count; iCount++)
                                    {

                                        string TableName = Convert.ToString(dtSyncRecordHistory.Rows[iCount]["TableName"]);
                                        // Matching ignores case. For example, a patient with rows
                                        // for PulseMeasurements and pomeasurements gets no insert,
                                        // while a patient with only PulseMeasurements gets one.
                                        if (TableName.Equals(Enums.tableName.POMeasurements.ToString(), StringComparison.InvariantCultureIgnoreCase))
                                            countPOTableName = 1;
                                    }

                                    if (countPOTableName == 0)
                                    {
                                        // The new row starts the table's sync position at zero for
                                        // this patient. The table name is a literal that matches
                                        // the enum name compared above.
                                        string queryInsert = "Insert Into SyncRecordHistory(TableName,LastsyncHistoryID,UserId) values('POMeasurements',0," + Convert.ToInt32(dtPatient.Rows[iPatient]["PatientID"].ToString()) + ")";
                                        ExecuteNonQueryWithConnectionString(queryInsert, oleDbNewConnection);

                                    }
                                }
                            }
                            #endregion
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                // errorOccur stays set after the method returns, because the exception itself is
                // not rethrown.
                errorOccur = true;
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);

            }

        }
        #endregion

        #region PulseInSyncRecordHistory


        /// <summary>
        ///  AddPulseInSyncRecordHistory
        /// </summary>
        private void AddPulseInSyncRecordHistory(OleDbConnection oleDBOldConnection, OleDbConnection oleDBNewconnection)
        {
            // This step follows the same flow as the POMeasurements step, applied to
            // PulseMeasurements. Any exception ends the loop for all remaining patients.
            try
            {
                CultureInfo culture = Thread.CurrentThread.CurrentCulture;
                string queryGetVersion = "Select * from " + Enums.tableName.Settings.ToString();
                string Version = string.Empty;


                DataTable dtVersion = ExecuteQueryWithConnectionString(queryGetVersion, oleDBOldConnection);
                if (dtVersion != null)
                {
                    if (dtVersion.Rows.Count > 0)
                    {
                        try
                        {
                            Version = dtVersion.Rows[0]["Vesrion"].ToString();
                        }
                        catch (Exception ex)
                        {
                            Version = string.Empty;
                        }

                        // The same three versions as the POMeasurements step apply, so 3.8 and
                        // later skip this step.
                        if (Version == "3.7" || Version == "3.6" || Version == "3.5") // Ver 3.5
                        {
                            #region Patient

                            string queryPatient = "select * from Patient";
                            DataTable dtPatient = ExecuteQueryWithConnectionString(queryPatient, oleDbNewConnection);
                            if (dtPatient != null && dtPatient.Rows != null && dtPatient.Rows.Count > 0)
                            {
                                for (int iPatient = 0; iPatient < dtPatient.Rows.Count; iPatient++)
                                {
                                    // The flag is reset for each patient and becomes 1 when a
                                    // PulseMeasurements history row is found.
                                    int countPulseTableName = 0;
                                    string querySyncRecordHistory = "select * from SyncRecordHistory where UserId = " + Convert.ToInt32(dtPatient.Rows[iPatient]["PatientID"].ToString()); ;
                                    DataTable dtSyncRecordHistory = ExecuteQueryWithConnectionString(querySyncRecordHistory, oleDbOldConnection);
                                    for (int iCount = 0; iCount < dtSyncRecordHistory.Rows.Count; iCount++)
                                    {

                                        string TableName = Convert.ToString(dtSyncRecordHistory.Rows[iCount]["TableName"]);
                                        // The comparison ignores case, so any casing of
                                        // PulseMeasurements counts as already present.
                                        if (TableName.Equals(Enums.tableName.PulseMeasurements.ToString(), StringComparison.InvariantCultureIgnoreCase))
                                            countPulseTableName = 1;
                                    }

                                    if (countPulseTableName == 0)
                                    {
                                        // The row is inserted with LastsyncHistoryID 0 for the
                                        // patient whose id was used in the lookup above.
                                        string queryInsert = "Insert Into SyncRecordHistory(TableName,LastsyncHistoryID,UserId) values('PulseMeasurements',0," + Convert.ToInt32(dtPatient.Rows[iPatient]["PatientID"].ToString()) + ")";
                                        ExecuteNonQueryWithConnectionString(queryInsert, oleDbNewConnection);

                                    }
                                }
                            }
                            #endregion
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                // The failure is logged, errorOccur is set, and the remaining patients are
                // skipped.
                errorOccur = true;
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);

            }

        }
        #endregion

        #region TemperatureInSyncRecordHistory

        /// <summary>
        ///  AddTemperatureInSyncRecordHistory
        /// </summary>
        private void AddTemperatureInSyncRecordHistory(OleDbConnection oleDBOldConnection, OleDbConnection oleDBNewconnection)
        {
            // This step has the same flow as the pulse steps but targets TemperatureMeasurements.
            try
            {
                CultureInfo culture = Thread.CurrentThread.CurrentCulture;
                string queryGetVersion = "Select * from " + Enums.tableName.Settings.ToString();
                string Version = string.Empty;


                DataTable dtVersion = ExecuteQueryWithConnectionString(queryGetVersion, oleDBOldConnection);
                if (dtVersion != null)
                {
                    if (dtVersion.Rows.Count > 0)
                    {
                        try
                        {
                            Version = dtVersion.Rows[0]["Vesrion"].ToString();
                        }
                        catch (Exception ex)
                        {
                            Version = string.Empty;
                        }

                        // Eight version strings, 3.5 through 3.12, run this step. For example,
                        // Version '3.9' adds TemperatureMeasurements rows but skips both pulse
                        // steps, and '3.10' is matched as text, not as a number.
                        if (Version == "3.12" || Version == "3.11" || Version == "3.10" || Version == "3.9" || Version == "3.8" || Version == "3.7" || Version == "3.6" || Version == "3.5") // Ver 3.5
                        {
                            #region Patient

                            string queryPatient = "select * from Patient";
                            DataTable dtPatient = ExecuteQueryWithConnectionString(queryPatient, oleDbNewConnection);
                            if (dtPatient != null && dtPatient.Rows != null && dtPatient.Rows.Count > 0)
                            {
                                for (int iPatient = 0; iPatient < dtPatient.Rows.Count; iPatient++)
                                {
                                    // The flag is reset for each patient and set when a
                                    // TemperatureMeasurements history row exists.
                                    int countTemperatureMeasurementTableName = 0;
                                    string querySyncRecordHistory = "select * from SyncRecordHistory where UserId = " + Convert.ToInt32(dtPatient.Rows[iPatient]["PatientID"].ToString()); ;
                                    DataTable dtSyncRecordHistory = ExecuteQueryWithConnectionString(querySyncRecordHistory, oleDbOldConnection);
                                    for (int iCount = 0; iCount < dtSyncRecordHistory.Rows.Count; iCount++)
                                    {

                                        string TableName = Convert.ToString(dtSyncRecordHistory.Rows[iCount]["TableName"]);
                                        // Case is ignored, so 'temperaturemeasurements' also
                                        // prevents the insert.
                                        if (TableName.Equals(Enums.tableName.TemperatureMeasurements.ToString(), StringComparison.InvariantCultureIgnoreCase))
                                            countTemperatureMeasurementTableName = 1;
                                    }

                                    if (countTemperatureMeasurementTableName == 0)
                                    {
                                        // A zero LastsyncHistoryID is inserted for patients whose
                                        // history had no temperature entry.
                                        string queryInsert = "Insert Into SyncRecordHistory(TableName,LastsyncHistoryID,UserId) values('TemperatureMeasurements',0," + Convert.ToInt32(dtPatient.Rows[iPatient]["PatientID"].ToString()) + ")";
                                        ExecuteNonQueryWithConnectionString(queryInsert, oleDbNewConnection);

                                    }
                                }
                            }
                            #endregion
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                // As in the other steps, the exception is logged and swallowed, and the error flag
                // is set.
                errorOccur = true;
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);

            }

        }
        #endregion

        #region Change Password (For 3.1)

        private void UpdateUserPassword(OleDbConnection oleDBOldConnection, OleDbConnection oleDBNewconnection, string DataMigrationMode = "")
        {
            try
            {
                string queryGetVersion = "Select * from " + Enums.tableName.Settings.ToString();
                string versionOld = string.Empty;
                string versionNew = string.Empty;

                // Both databases are queried with the same Settings statement. If either result is
                // null or empty, both versions stay empty and the step is skipped.
                DataTable dtVersionOld = ExecuteQueryWithConnectionString(queryGetVersion, oleDBOldConnection);
                DataTable dtVersionNew = ExecuteQueryWithConnectionString(queryGetVersion, oleDBNewconnection);
                if (dtVersionOld != null && dtVersionOld.Rows.Count > 0 && dtVersionNew != null && dtVersionNew.Rows.Count > 0)
                {
                    try
                    {
                        // One failed read blanks both versions, so a missing column in either
                        // database skips the step.
                        versionOld = dtVersionOld.Rows[0]["Vesrion"].ToString();
                        versionNew = dtVersionNew.Rows[0]["Vesrion"].ToString();
                    }
                    catch (Exception ex)
                    {
                        versionOld = string.Empty;
                        versionNew = string.Empty;
                    }
                }
                // The exact pair old '3.0' and new '3.1' is required. For example, old 3.0 with
                // new 3.2 does nothing.
                if (versionOld != string.Empty && versionOld == "3.0" && versionNew != string.Empty && versionNew == "3.1")
                {
                    // Below  for update password
                    string patientFirstName = string.Empty;
                    string patientLastName = string.Empty;
                    string patientCloudPassword = string.Empty;
                    string patientCloudPasswordurlEncode = string.Empty;

                    // Only non-deleted patients with a non-empty EmailId and FinalIdentifier are
                    // read from the old database. Rows where either column is NULL also fail the
                    // <> test and are excluded.
                    string queryPatient = " Select * from " + Enums.tableName.Patient.ToString() + " where IsDeleted = false and EmailId <> '' and FinalIdentifier <> '' ";
                    DataTable dtPatient = ExecuteQueryWithConnectionString(queryPatient, oleDBOldConnection);
                    if (dtPatient != null && dtPatient.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dtPatient.Rows)
                        {
                            if (dr != null)
                            {
                                patientCloudPasswordurlEncode = patientCloudPassword = patientLastName = patientFirstName = string.Empty;
                                patientFirstName = dr["FirstName"].ToString();
                                patientLastName = dr["LastName"].ToString();
                                patientCloudPassword = dr["CloudPassword"].ToString();
                                // The value later written to the new database is this Encrypt
                                // result, not the plain CloudPassword read from the old row.
                                patientCloudPasswordurlEncode = CryptorEngine.Encrypt(patientCloudPassword,true);
                                // Rows without a first name, last name or password are skipped,
                                // because the name pair is the only key used to find the patient
                                // in the new database.
                                if (patientFirstName != string.Empty && patientLastName != string.Empty && patientCloudPassword != string.Empty
                                  )
                                {

                                    int patientId = 0;
                                    string querySyncUpdate = "select PatientID  from Patient where IsDeleted = false ";

                                    // Single quotes are doubled so that a name like O'Brien
                                    // becomes O''Brien inside the SQL literal.
                                    querySyncUpdate = querySyncUpdate + "and FirstName = '" + patientFirstName.Replace("'", "''") + "' and LastName = '" + patientLastName.Replace("'", "''") + "' ";
                                    DataTable dtUser = ExecuteQueryWithConnectionString(querySyncUpdate, oleDBNewconnection);
                                    if (dtUser != null && dtUser.Rows.Count > 0)
                                    {
                                        // When several new patients share the name, only the first
                                        // returned row is updated. int.Parse throws on a
                                        // non-numeric PatientID, which ends the method through the
                                        // outer catch.
                                        patientId = int.Parse(dtUser.Rows[0]["PatientID"].ToString());
                                        if (patientId > 0)
                                        {
                                            StringBuilder builderUpdate = new StringBuilder();
                                            builderUpdate.Append("Update " + Enums.tableName.Patient.ToString() + " set ");
                                            builderUpdate.Append("[CloudPassword] = '" + patientCloudPasswordurlEncode + "' ");
                                            builderUpdate.Append(" where " + Enums.ColumnName.PatientID.ToString() + " = " + patientId + " ");
                                            // The update is sent through the class field
                                            // oleDbNewConnection and writes only the CloudPassword
                                            // column for the matched PatientID.
                                            ExecuteNonQueryWithConnectionString(builderUpdate.ToString(), oleDbNewConnection);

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
                // A failure on any patient stops the remaining updates. Rows already updated keep
                // their new passwords.
                errorOccur = true;
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);

            }
        }

        #endregion

        #region For UserSyncSettings

        /// <summary>
        /// Insert Default Data
        /// </summary>
        public void InsertDefaultDataForUserSyncSettings(OleDbConnection oleDBOldConnection, OleDbConnection oleDBNewConnection)
        {
            try
            {
                string queryGetVersion = "Select * from " + Enums.tableName.Settings.ToString();
                string Version = string.Empty;

                DataTable dtVersion = ExecuteQueryWithConnectionString(queryGetVersion, oleDBOldConnection);
                if (dtVersion != null)
                {
                    if (dtVersion.Rows.Count > 0)
                    {
                        try
                        {
                            Version = dtVersion.Rows[0]["Vesrion"].ToString();
                        }
                        catch (Exception ex)
                        {
                            Version = string.Empty;
                        }
                    }
                }

                // This step runs only when the old version is 2.2 or 3.0. For example, 3.1 or 3.5
                // leave UserSyncSettings untouched.
                if (Version != string.Empty && (Version == "2.2" || Version == "3.0"))
                {
                    string patientFirstName = string.Empty;
                    string patientLastName = string.Empty;
                    // Non-deleted patients are read from the old database. The same variable is
                    // reused for the per-patient lookup below.
                    string querySyncUpdate = " Select * from " + Enums.tableName.Patient.ToString() + " where IsDeleted = false ";
                    DataTable dtPatient = ExecuteQueryWithConnectionString(querySyncUpdate, oleDBOldConnection);
                    if (dtPatient != null && dtPatient.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dtPatient.Rows)
                        {
                            if (dr != null)
                            {
                                patientFirstName = patientLastName = string.Empty;
                                patientFirstName = dr["FirstName"].ToString();
                                patientLastName = dr["LastName"].ToString();
                                // Both names must be non-empty, because they form the only key
                                // used to find the patient in the new database.
                                if (patientFirstName != string.Empty && patientLastName != string.Empty)
                                {
                                    int patientID = 0;
                                    string patientDeviceId = "";
                                    querySyncUpdate = "select * from Patient where IsDeleted = false ";
                                    querySyncUpdate = querySyncUpdate + "and FirstName = '" + patientFirstName.Replace("'", "''") + "' and LastName = '" + patientLastName.Replace("'", "''") + "' ";
                                    // The patient is matched in the new database by first and last
                                    // name with quotes doubled. The first matching row supplies
                                    // both PatientID and DeviceId.
                                    DataTable dtUser = ExecuteQueryWithConnectionString(querySyncUpdate, oleDBNewConnection);
                                    if (dtUser != null && dtUser.Rows.Count > 0)
                                    {
                                        patientID = int.Parse(dtUser.Rows[0]["PatientID"].ToString());
                                        patientDeviceId = dtUser.Rows[0]["DeviceId"].ToString();
                                        if (patientID > 0)
                                        {
                                            // The Source text is built from the USS prefix, 0 and
                                            // the patient's DeviceId. Its characters from index 14
                                            // onward feed the identity update below.
                                            string recordSource = GenerateSource(Enums.TablePrefix.USS.ToString(), 0, patientDeviceId.ToString());

                                            StringBuilder builderInsert = new StringBuilder();
                                            // The defaults are auto sync off, interval 30, not
                                            // deleted, GlobalTime set to the current UTC time,
                                            // Revision 0 and an empty AccessToken.
                                            builderInsert.Append("Insert Into [UserSyncSettings](UserId,IsAutoSync,SyncTimeInterval,IsDeleted,GlobalTime,Revision,AccessToken,Source) ");
                                            builderInsert.Append("values( ");
                                            builderInsert.Append("" + patientID + ", ");
                                            builderInsert.Append("false, ");
                                            builderInsert.Append("" + 30 + ", ");
                                            builderInsert.Append("false, ");
                                            // The time is formatted with the class field
                                            // cultureInfo and quoted, so the stored text follows
                                            // that culture's date pattern.
                                            builderInsert.Append("'" + DateTime.Now.ToUniversalTime().ToString(cultureInfo) + "',");
                                            builderInsert.Append("" + 0 + ", ");
                                            builderInsert.Append("'',");
                                            builderInsert.Append("'" + recordSource + "')");
                                            // The affected-row count gates the identity update, so
                                            // nothing is recorded when the insert adds no row.
                                            int count = ExecuteNonQueryWithConnectionString(builderInsert.ToString(), oleDBNewConnection);
                                            if (count > 0)
                                            {
                                                // Six characters from index 14 of Source are parsed
                                                // as the identity. A Source shorter than 20
                                                // characters makes Substring throw, and non-digits
                                                // make Convert.ToInt32 throw; either one stops the
                                                // loop through the outer catch.
                                                UpdateLastUsedIdentity(patientID, Enums.tableName.UserSyncSettings.ToString(), Convert.ToInt32(recordSource.Substring(14, 6)));
                                            }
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
                // Rows inserted before the failure remain in the new database. Only the error flag
                // and the log record the failure.
                errorOccur = true;
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);

            }
        }

        #endregion
    }
}
