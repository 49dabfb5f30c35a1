/*
 * Reports, as the string "true" or "false", whether any non-deleted patient with both an email and
 * a final identifier still has rows in SynchronizationQueue of the local database.
 * IsDataExistsForOnlineUser opens the connection and calls CheckOnlineUser, which reads those
 * patients and asks IsDataExistsInSynchronizationQueueForPatient about each one. That per-patient
 * check uses the connection stored in the oleDbConnection field, so it depends on
 * IsDataExistsForOnlineUser having set and opened it first. Errors are logged to
 * SynchronizationRepository.txt.
 */
using DataMigration;
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Data.OleDb;
using System.Data;
namespace DataMigration
{
    public class SynchronizationRepository
    {
        private  OleDbConnection oleDbConnection = null;
        private string errorLogPath = string.Empty;
        /// <summary>
        /// Uses the database in the startup folder's Database subfolder if that file exists,
        /// otherwise the one under the local application data folder.
        /// </summary>
        private string dataBasePath = File.Exists(Application.StartupPath + "\\Database\\Evmeria.mdb") == true ? Application.StartupPath + "\\Database\\Evmeria.mdb" : new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)).FullName + "\\Evmeria\\Evmeria HealthManager\\Database\\Evmeria.mdb";
        string ConnectionString = string.Empty;
        /// <summary>
        /// Only ever set to true, and never reset, so once a match is found later calls on the same
        /// instance also report "true".
        /// </summary>
        private bool isDataExistsForOnlineUser = false;

        public string IsDataExistsForOnlineUser()
        {

            try
            {
                // Cutting "Database\Evmeria.mdb" off the path leaves the folder that holds the
                // Database folder, where the error log is written.
                errorLogPath = dataBasePath.Replace("Database\\Evmeria.mdb", "");
                ConnectionString = string.Format("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + dataBasePath + ";Persist Security Info=True; Jet OLEDB:Database Password={0}", DataMigrationDefaultValues.password);
                oleDbConnection = new OleDbConnection();
                oleDbConnection.ConnectionString = ConnectionString;
                oleDbConnection.Open();
                CheckOnlineUser(oleDbConnection);
                oleDbConnection.Close();
                return isDataExistsForOnlineUser == true ? "true" : "false";
            }
            catch (Exception e)
            {
                // Closes the connection only if it was opened, then logs and answers "false" as if
                // nothing were pending.
                if (oleDbConnection.State == ConnectionState.Open)
                    oleDbConnection.Close();
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "SynchronizationRepository.txt", e);
                return "false";                
            }
        }

        private void CheckOnlineUser(OleDbConnection oleDbConnection)
        {
            try
            {
                // A NULL in EmailId or FinalIdentifier also fails the <> '' test, so such patients
                // are not counted as online users.
                string str = "Select PatientID,EmailId,FinalIdentifier,UpgradedFromVersion,IsInsertedInSyncQueue from Patient where IsDeleted = false and EmailId <> '' and FinalIdentifier <> '' ";
                DataTable dtOnlinePatients = ExecuteQueryWithConnectionString(str, oleDbConnection);
                {
                    if (dtOnlinePatients != null && dtOnlinePatients.Rows.Count > 0)
                    {
                        try
                        {
                            // The loop does not stop at the first match; every patient is checked
                            // and each match sets the same flag.
                            foreach (DataRow dr in dtOnlinePatients.Rows)
                            {
                                {
                                    // PatientID goes through its string form; a value that is not
                                    // an integer throws, is logged below, and ends the loop.
                                    if (IsDataExistsInSynchronizationQueueForPatient(Convert.ToInt32(dr["PatientID"].ToString())))
                                    {
                                        isDataExistsForOnlineUser = true;
                                    }
                                }
                            }
                        }
                        catch (Exception er)
                        {
                            DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "SynchronizationRepository.txt", er);
                        }
                    }
                }
            }
            catch (Exception er)
            {
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "SynchronizationRepository.txt", er);
            }
        }

        private bool IsDataExistsInSynchronizationQueueForPatient(int patientID)
        {
            try
            {
                bool isSyncDataPending = false;
                // An id of zero or less returns false without a query.
                if (patientID > 0)
                {
                    StringBuilder query = new StringBuilder();
                    query.Append("Select * from  SynchronizationQueue " +
                        " where " + " UserId = " + patientID);
                    DataTable dtt = ExecuteQueryWithConnectionString(query.ToString(),oleDbConnection);
                    // A null table, which the query helper returns after a failed query, counts as
                    // pending. For example, a query error for patient 7 still marks data as
                    // existing.
                    if (dtt == null || dtt.Rows.Count > 0)
                    {
                        isSyncDataPending = true;
                    }
                }
                return isSyncDataPending;
            }
            catch (Exception e)
            {
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "SynchronizationRepository.txt", e);
                return false;
            }
        }

        public DataTable ExecuteQueryWithConnectionString(string strQuery, OleDbConnection oleDbConnection)
        {
            OleDbCommand dbCommand = new OleDbCommand(strQuery);
            try
            {
                dbCommand.Connection = oleDbConnection;
                dbCommand.CommandText = strQuery;
                dbCommand.CommandType = CommandType.Text;
                OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCommand);
                DataSet objDataSet = new DataSet();
                dataAdapter.Fill(objDataSet);
                // A single SELECT fills one table, so Tables[0] holds its rows; on any error the
                // method logs and returns null instead.
                return objDataSet.Tables[0];
            }
            catch (Exception e)
            {
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath,"SynchronizationRepository.txt",e);
                return null;
            }
            finally
            {
            }
        }
    }
}
