/*
 * Records the progress of synchronization runs and applies downloaded records to the local
 * settings and patient tables. The history methods stamp end times and a status on a run and on
 * each per-table detail row, and GetLastSyncdate reads back the UTC end time of the latest
 * successful run for the current patient. The four InsertUpdateSyncResponce methods look up each
 * incoming record by its Source and GeneralDeclaration.currentSelectedPatientId. They overwrite
 * the local row only when its stored GlobalTime is older than the incoming one, so the newer
 * GlobalTime wins. Errors raised inside each try block are logged and turned into a fallback
 * return value instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using MilaBex.Core.Entity;
using MilaBex.Core;

namespace MilaBex.Data
{
    public partial class UserRepository
    {
        #region SynchronizationHistory

        #region int UpdatesynchronizationHistory(int status, int synchronizationHistoryID)
        /// <summary>
        /// Closes a run. EndTime gets local time and GlobalEndTime gets UTC, both formatted with
        /// the user machine culture, and the status is stored. Returns the affected-row count,
        /// which is 0 when no row has this id or when an error is logged.
        /// </summary>
        public int UpdatesynchronizationHistory(int status, int synchronizationHistoryID)
        {
            int userResult = 0;
            try
            {
                var connection = new ConnectionClass();
                StringBuilder sqlCommand = new StringBuilder();
                sqlCommand.Append("UPDATE SynchronizationHistory set ");
                sqlCommand.Append("EndTime = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                // GlobalEndTime is the column GetLastSyncdate reads, so this UTC value is what
                // later counts as the run's sync date.
                sqlCommand.Append("GlobalEndTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                sqlCommand.Append("Status = '" + status + "' ");
                sqlCommand.Append("where SynchronizationHistoryID = " + synchronizationHistoryID);
                // userResult starts at 0, so an exception before this line makes both return paths
                // give 0.
                userResult = userResult + connection.ExecuteNonQuery(sqlCommand.ToString());
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
              
                return userResult;
            }
            return userResult;
        }
        #endregion

        #region int InsertsynchronizationHistoryDetail(SynchronizationHistoryDetails syncDetailHistory)
        /// <summary>
        /// Adds a detail row for one table within a run and returns the new row's id, so the caller
        /// can close it later through UpdatesynchronizationHistoryDetail. Returns 0 when an error
        /// is logged.
        /// </summary>
        public int InsertsynchronizationHistoryDetail(SynchronizationHistoryDetails syncDetailHistory)
        {
            try
            {
                var connection = new ConnectionClass();
                var sqlCommand = new StringBuilder();
                sqlCommand.Append("Insert Into SynchronizationHistoryDetail(SynchronizationHistoryID,EndTime,TableName ");
                sqlCommand.Append(") ");
                sqlCommand.Append("values( ");
                sqlCommand.Append(syncDetailHistory.SynchronizationHistoryID + ",");
                // EndTime starts as NULL and is filled in only when the table's work is closed.
                sqlCommand.Append("NULL,");
                // Single quotes are doubled so the name stays inside the SQL text literal. A null
                // TableName throws on ToString, and the catch returns 0.
                sqlCommand.Append("'" + syncDetailHistory.TableName.ToString().Replace("'", "''") + "'");
                sqlCommand.Append(") ");
                // The affected-row count is not checked, so the id lookup below runs even if
                // nothing was inserted.
                connection.ExecuteNonQuery(sqlCommand.ToString());
                // Assumes the row just inserted holds the highest SynchronizationHistoryDetailID,
                // so the maximum is taken as its id.
                string query = "select max(SynchronizationHistoryDetailID) as result from SynchronizationHistoryDetail ";
                DataTable data = new DataTable();
                data = connection.ExecuteQuery(query).Tables[0];


                // The aggregate query yields a single row, and its value is returned as the new
                // id.
                return data.AsEnumerable().Select(data1 => data1.Field<int>("result")).FirstOrDefault();

            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }

        }
        #endregion

        #region int UpdatesynchronizationHistoryDetail(int status, int synchronizationHistoryDetailID)
        /// <summary>
        /// Closes one detail row by setting EndTime to local time and storing the status. Unlike
        /// the run itself, no UTC end time is written here. Returns 0 when no row matches or an
        /// error is logged.
        /// </summary>
        public int UpdatesynchronizationHistoryDetail(int status, int synchronizationHistoryDetailID)
        {
            int userResult = 0;
            try
            {
                var connection = new ConnectionClass();
                StringBuilder sqlCommand = new StringBuilder();
                sqlCommand.Append("UPDATE SynchronizationHistoryDetail set ");
                sqlCommand.Append("EndTime = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                sqlCommand.Append("Status = '" + status + "' ");
                sqlCommand.Append("where SynchronizationHistoryDetailID = " + synchronizationHistoryDetailID);
                userResult = userResult + connection.ExecuteNonQuery(sqlCommand.ToString());
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return userResult;
            }
            return userResult;
        }
        #endregion

        #region public DateTime GetLastSyncdate()
        /// <summary>
        /// Returns the UTC end time of the current patient's most recent run that finished with
        /// Success status. DateTime.MinValue stands for "no such run" and is also returned when an
        /// error is logged.
        /// </summary>
        public DateTime GetLastSyncdate()
        {
            try
            {
                var connection = new ConnectionClass();
                // Runs that UpdatesynchronizationHistory has not closed still have a NULL EndTime
                // and are skipped. Ordering by SynchronizationHistoryID descending picks the run
                // created last, not the one with the latest end time.
                string query = "select top 1 GlobalEndTime from SynchronizationHistory where  EndTime IS NOT NULL and Status = " + (int)Enums.SynchronizationStatus.Success + " AND PatientId = "  + GeneralDeclaration.currentSelectedPatientId + " order by SynchronizationHistoryID  desc";
                DataTable data = new DataTable();
                data = connection.ExecuteQuery(query).Tables[0];
                // Convert.ToString turns DBNull into an empty string. A run with no GlobalEndTime
                // therefore falls through to MinValue instead of failing the cast in
                // Field<DateTime>.
                if (data != null && data.Rows.Count > 0 && !string.IsNullOrEmpty(Convert.ToString(data.Rows[0]["GlobalEndTime"])))
                {
                    var response = data.AsEnumerable().Select(data1 => (DateTime?)data1.Field<DateTime>("GlobalEndTime")).FirstOrDefault();
                    return response.Value;
                }
                return DateTime.MinValue;

            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return DateTime.MinValue;
            }

        }
        #endregion

        #endregion
       

        #region public List<int> InserUpdateSyncResponceforDeviceDurationSettings(List<Core.Entity.DeviceClassDurationSettings> devicesettingsData)
        /// <summary>
        /// Applies downloaded duration settings. A record with no local row of the same Source for
        /// the current patient is skipped, so nothing is inserted here. Update statements are
        /// queued and sent together after the loop. The result always holds exactly one code: 1
        /// when the batch call returned, -1 when an error was logged.
        /// </summary>
        public List<int> InsertUpdateSyncResponceforDeviceDurationSettings(List<DeviceClassDurationSettings> devicesettingsData)
        {
            List<int> StatusCodes = new List<int>();
            List<string> sqlList = new List<string>();
            var connection = new ConnectionClass();
            try
            {
                foreach (var data in devicesettingsData)
                {
                    // Each lookup gets a new connection. The last one created is also used to send
                    // the batch.
                    connection = new ConnectionClass();
                    string query = "select *  from DeviceClassDurationSettings where Source = '" + data.Source.ToString().Replace("'", "''") + "' AND PatientID = " + GeneralDeclaration.currentSelectedPatientId;
                    DataTable dataTable = new DataTable();
                    dataTable = connection.ExecuteQuery(query).Tables[0];
                    // For example, a local GlobalTime of 10:00 and an incoming 10:05 queue an
                    // update. An equal or earlier incoming time leaves the row as it is.
                    if (dataTable != null && dataTable.Rows.Count > 0)
                    {
                        // When the incoming GlobalTime is null, the lifted comparison is false, so
                        // such a record never overwrites a local row.
                        if (Convert.ToDateTime(dataTable.Rows[0]["GlobalTime"]) < data.GlobalTime)
                        {
                            StringBuilder sqlCommand = new StringBuilder();
                            sqlCommand.Append("Update DeviceClassDurationSettings set ");
                            // StartTime, EndTime and GlobalTime must have values. Calling .Value
                            // on a null throws before the batch is sent, so not one of the queued
                            // updates from this call reaches the database.
                            sqlCommand.Append("StartTime = '" + data.StartTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            sqlCommand.Append("EndTime = '" + data.EndTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");                           
                            // Revision and RevisionCount are copied from the incoming record, so
                            // the local counters match the sender's rather than being raised here.
                            sqlCommand.Append("Revision = " + data.Revision + ",");
                            sqlCommand.Append("RevisionCount = " + data.RevisionCount + ",");
                            sqlCommand.Append("IsNewRecord = false,");
                            sqlCommand.Append("GlobalTime = '" + data.GlobalTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");                          
                            // Each optional date is written as SQL Null when it has no value, and
                            // as a quoted culture-formatted value otherwise.
                            if (!data.CreatedDate.HasValue) sqlCommand.Append("CreatedDate= Null,");
                            else sqlCommand.Append("CreatedDate ='" + data.CreatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            if (!data.UpdatedDate.HasValue) sqlCommand.Append("UpdatedDate =Null,");
                            else sqlCommand.Append("UpdatedDate ='" + data.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            sqlCommand.Append("UpdatedSource = '" + (data.UpdatedSource ?? string.Empty).Replace("'", "''") + "',");
                            if (!data.DeletedDate.HasValue) sqlCommand.Append("DeletedDate =Null,");
                            else sqlCommand.Append("DeletedDate ='" + data.DeletedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            // The bool is appended in its .NET text form, True or False, which the
                            // database must accept as a boolean literal.
                            sqlCommand.Append("IsDeleted=" + data.IsDeleted + "");
                            sqlCommand.Append(" where Source = '" + data.Source.ToString().Replace("'", "''") + "' ");
                            sqlList.Add(sqlCommand.ToString());
                        }
                    }
                }
                // Runs only after every incoming record has been checked. When no record was
                // newer, the list is empty.
                connection.ExecuteNonQueryList(sqlList);
                // A 1 only means the batch call returned without an exception. It does not say how
                // many rows changed.
                StatusCodes.Add(1);
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                StatusCodes.Add(-1);
            }

            return StatusCodes;
        }
        #endregion

        #region InsertUpdateSyncResponceforasSettings(List<Core.Entity.ASSettings> assettingsData)
        /// <summary>
        /// Applies downloaded activity settings in the same way as the duration settings: matched
        /// by Source and current patient, overwritten only when the incoming GlobalTime is later,
        /// and sent as one batch. Returns a single status code, 1 or -1.
        /// </summary>
        public List<int> InsertUpdateSyncResponceforasSettings(List<ASSettings> assettingsData)
        {
            List<int> StatusCodes = new List<int>();
            List<string> sqlList = new List<string>();
            var connection = new ConnectionClass();
            try
            {
                foreach (var data in assettingsData)
                {
                    connection = new ConnectionClass();
                    string query = "select * from ASSettings where Source = '" + data.Source.ToString().Replace("'", "''") + "' AND PatientID = " + GeneralDeclaration.currentSelectedPatientId;
                    DataTable dataTable = new DataTable();
                    dataTable = connection.ExecuteQuery(query).Tables[0];
                    if (dataTable != null && dataTable.Rows.Count > 0)
                    {
                        if (Convert.ToDateTime(dataTable.Rows[0]["GlobalTime"]) < data.GlobalTime)
                        {
                            StringBuilder sqlCommand = new StringBuilder();
                            sqlCommand.Append("Update ASSettings set ");
                            sqlCommand.Append("GoalSteps = '" + data.GoalSteps + "', ");
                            // Every weight and stride value must have a value, because .Value on a
                            // null throws. The exception cancels the whole batch.
                            sqlCommand.Append("WeightPound = '" + data.WeightPound.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            sqlCommand.Append("WeightKg = '" + data.WeightKg.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            sqlCommand.Append("StrideWalkCm = '" + data.StrideWalkCM.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            sqlCommand.Append("StrideWalkFt = '" + data.StrideWalkFt.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            sqlCommand.Append("StrideWalkInch = '" + data.StrideWalkInch.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            sqlCommand.Append("StrideRunCM = '" + data.StrideRunCM.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            sqlCommand.Append("StrideRunFt = '" + data.StrideRunFt.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            sqlCommand.Append("RevisionCount = '" + data.RevisionCount + "',");
                            sqlCommand.Append("GlobalTime = '" + data.GlobalTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            sqlCommand.Append("StrideRunInch = '" + data.StrideRunInch.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            sqlCommand.Append("Revision = '" + data.Revision + "', ");
                            sqlCommand.Append("IsNewRecord = false ,");
                            sqlCommand.Append("UpdatedSource = '" + (data.UpdatedSource ?? string.Empty).Replace("'", "''") + "',");
                            // Unlike UpdatedDate and DeletedDate, CreatedDate has no Null branch,
                            // so an incoming record without it throws and cancels the batch.
                            sqlCommand.Append("CreatedDate ='" + data.CreatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            if (!data.UpdatedDate.HasValue) sqlCommand.Append("UpdatedDate =Null,");
                            else sqlCommand.Append("UpdatedDate ='" + data.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            if (!data.DeletedDate.HasValue) sqlCommand.Append("DeletedDate =Null,");
                            else sqlCommand.Append("DeletedDate ='" + data.DeletedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            sqlCommand.Append("IsDeleted=" + data.IsDeleted + "");
                            sqlCommand.Append(" where Source = '" + data.Source.ToString().Replace("'", "''") + "' ");
                            sqlList.Add(sqlCommand.ToString());
                        }
                    }
                }
                // The queued statements go out together, so either all are sent or, after an
                // earlier error, none are.
                connection.ExecuteNonQueryList(sqlList);
                StatusCodes.Add(1);
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                StatusCodes.Add(-1);
            }

            return StatusCodes;
        }
        #endregion

        #region public List<int> InsertUpdateSyncResponceforglucoseSettings(List<Core.Entity.GlucoseSettings> glucosesettingsData)
        /// <summary>
        /// Applies downloaded glucose settings with the same lookup, GlobalTime comparison and
        /// batching as the other settings methods. Returns a single status code, 1 or -1.
        /// </summary>
        public List<int> InsertUpdateSyncResponceforglucoseSettings(List<GlucoseSettings> glucosesettingsData)
        {
            List<int> StatusCodes = new List<int>();
            List<string> sqlList = new List<string>();
            var connection = new ConnectionClass();
            try
            {
                foreach (var data in glucosesettingsData)
                {
                    connection = new ConnectionClass();
                    string query = "select * from GlucoseSettings where Source = '" + data.Source.ToString().Replace("'", "''") + "' AND PatientID = " + GeneralDeclaration.currentSelectedPatientId;
                    DataTable dataTable = new DataTable();
                    dataTable = connection.ExecuteQuery(query).Tables[0];
                    if (dataTable != null && dataTable.Rows.Count > 0)
                    {
                        if (Convert.ToDateTime(dataTable.Rows[0]["GlobalTime"]) < data.GlobalTime)
                        {
                            StringBuilder sqlCommand = new StringBuilder();
                            sqlCommand.Append("Update GlucoseSettings set ");
                            // A null DisplayUnit is stored as an empty string, and single quotes
                            // are doubled.
                            sqlCommand.Append("DisplayUnit = '" + (data.DisplayUnit ?? string.Empty).Replace("'", "''") + "', ");
                            // The mmol and mg/dl targets are stored exactly as received. No unit
                            // conversion happens here, and all four must have values.
                            sqlCommand.Append("TargetStartValue_mmol = '" + data.TargetStartValue_mmol.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            sqlCommand.Append("TargetEndValue_mmol = '" + data.TargetEndValue_mmol.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            sqlCommand.Append("TargetStartValue_mgdl = '" + data.TargetStartValue_mgdl.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            sqlCommand.Append("TargetEndValue_mgdl = '" + data.TargetEndValue_mgdl.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            sqlCommand.Append("RevisionCount = " + data.RevisionCount + ",");
                            sqlCommand.Append("GlobalTime = '" + data.GlobalTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            sqlCommand.Append("Revision = " + data.Revision + ",");
                            // CreatedDate is required here as well. A null value throws and
                            // cancels every queued update.
                            sqlCommand.Append("CreatedDate ='" + data.CreatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            sqlCommand.Append("UpdatedSource = '" + (data.UpdatedSource ?? string.Empty).Replace("'", "''") + "',");
                            if (!data.UpdatedDate.HasValue) sqlCommand.Append("UpdatedDate =Null,");
                            else sqlCommand.Append("UpdatedDate ='" + data.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            sqlCommand.Append("IsNewRecord = false,");
                            if (!data.DeletedDate.HasValue) sqlCommand.Append("DeletedDate =Null,");
                            else sqlCommand.Append("DeletedDate ='" + data.DeletedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            sqlCommand.Append("IsDeleted=" + data.IsDeleted + "");
                            sqlCommand.Append(" where Source = '" + data.Source.ToString().Replace("'", "''") + "' ");
                            sqlList.Add(sqlCommand.ToString());
                        }
                    }
                }
                connection.ExecuteNonQueryList(sqlList);
                StatusCodes.Add(1);
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                StatusCodes.Add(-1);
            }

            return StatusCodes;
        }
        #endregion

        #region public List<int> InsertUpdateSyncResponceforpatient(List<Core.Entity.Patient> patientData)
        /// <summary>
        /// Applies downloaded patient records with the same Source and GlobalTime rule. Here the
        /// statement list is sent and a 1 is added inside the loop, once for each incoming record.
        /// The result therefore holds one 1 per processed record, followed by -1 when an error
        /// stops the loop.
        /// </summary>
        public List<int> InsertUpdateSyncResponceforpatient(List<Core.Entity.Patient> patientData)
        {
            List<int> StatusCodes = new List<int>();
            List<string> sqlList = new List<string>();
            var connection = new ConnectionClass();
            try
            {
                foreach (var data in patientData)
                {
                    connection = new ConnectionClass();                   
                    // Unlike the settings methods, a null Source is replaced by an empty string
                    // instead of throwing.
                    string query = "select * from Patient where Source = '" + (data.Source ?? string.Empty).Replace("'", "''") + "' AND PatientID = " + GeneralDeclaration.currentSelectedPatientId;
                    DataTable dataTable = new DataTable();
                    dataTable = connection.ExecuteQuery(query).Tables[0];
                    if (dataTable != null && dataTable.Rows.Count > 0)
                    {
                        if (Convert.ToDateTime(dataTable.Rows[0]["GlobalTime"]) < data.GlobalTime)
                        {
                            StringBuilder sqlCommand = new StringBuilder();
                            sqlCommand.Append("Update Patient set ");
                            // FirstName and LastName must not be null, because Replace on a null
                            // throws and the catch adds -1.
                            sqlCommand.Append("FirstName = '" + data.FirstName.Replace("'", "''") + "', ");
                            sqlCommand.Append("LastName = '" + data.LastName.Replace("'", "''") + "', ");
                            // A null DOB or DateTime.MinValue is written as Null. For example, an
                            // incoming DOB of MinValue clears the stored birth date.
                            if(data.DOB != null && !data.DOB.Equals(DateTime.MinValue)) sqlCommand.Append("DOB = '" + data.DOB.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            else sqlCommand.Append("DOB = Null, ");
                            // Optional address fields that are null are stored as empty strings,
                            // and single quotes are doubled.
                            sqlCommand.Append("HouseNumber = '" + (data.HouseNumber == null ? string.Empty : data.HouseNumber.Replace("'", "''")).ToString() + "', ");
                            sqlCommand.Append("Street = '" + (data.Street == null ? string.Empty : data.Street.Replace("'", "''")).ToString() + "', ");
                            sqlCommand.Append("City = '" + (data.City == null ? string.Empty : data.City.Replace("'", "''")).ToString() + "', ");
                            sqlCommand.Append("State = '" + (data.State == null ? string.Empty : data.State.Replace("'", "''")).ToString() + "', ");
                            sqlCommand.Append("Country = '" + (data.Country == null ? string.Empty : data.Country.Replace("'", "''")).ToString() + "', ");
                            // The three height values are written without quotes as numbers in the
                            // user machine culture. Each one must have a value.
                            sqlCommand.Append("HeightCm = " + data.HeightCm.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + ", ");
                            sqlCommand.Append("HeightFeet = " + data.HeightFeet.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + ", ");
                            sqlCommand.Append("HeightInch = " + data.HeightInch.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + ", ");
                            sqlCommand.Append("CreatedDate = '" + data.CreatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");                           
                            if (!data.UpdatedDate.HasValue) sqlCommand.Append("UpdatedDate =Null,");
                            else sqlCommand.Append("UpdatedDate = '" + data.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            if (!data.DeletedDate.HasValue) sqlCommand.Append("DeletedDate =Null,");
                            else sqlCommand.Append("DeletedDate ='" + data.DeletedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            sqlCommand.Append("Revision =" + data.Revision + ", ");
                            sqlCommand.Append("RevisionCount = " + data.RevisionCount + ",");
                            sqlCommand.Append("UpdatedSource = '" + (data.UpdatedSource ?? string.Empty).Replace("'", "''") + "',");
                            sqlCommand.Append("[Source] = '" + (data.Source ?? string.Empty).Replace("'", "''") + "',");
                            if (!data.Unit.HasValue) sqlCommand.Append("Unit=Null,");
                            else sqlCommand.Append("Unit = " + data.Unit.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + ", ");
                            // Gender is written only when present. Otherwise the SET list leaves
                            // the column's current value untouched. ProfileImage below follows the
                            // same rule, using LocalProfileImage.
                            if(data.Gender != null) sqlCommand.Append("Gender = "+data.Gender.Value.ToString(GeneralDeclaration.UserMachineCultureInfo)+", ");
                            sqlCommand.Append("Zipcode = '" + (data.Zipcode == null ? string.Empty : data.Zipcode).ToString().Replace("'", "''") + "', ");
                            if (data.LocalProfileImage != null) sqlCommand.Append("ProfileImage = '" + data.LocalProfileImage.ToString().Replace("'", "''") + "', ");
                            // When IsOnlineStorageUpdated is true, the HV_ columns are blanked and
                            // HV_IsProvisioned is set to false. Otherwise the incoming HV_ values
                            // are copied, with nulls stored as empty text, and HV_IsProvisioned is
                            // set to true.
                            if (data.IsOnlineStorageUpdated)
                            {
                                sqlCommand.Append("HV_ApplicationID = '' ,");
                                sqlCommand.Append("HV_PersonID = '' ,");
                                sqlCommand.Append("HV_RecoedID = '' ,");
                                sqlCommand.Append("HV_Email = '' ,");
                                sqlCommand.Append("HV_IsProvisioned = false ,");

                            }
                            else
                            {
                                sqlCommand.Append("HV_ApplicationID = '" + (data.HV_ApplicationID != null ? data.HV_ApplicationID : string.Empty).ToString().Replace("'", "''") + "' ,");
                                sqlCommand.Append("HV_PersonID = '" + (data.HV_PersonID != null ? data.HV_PersonID : string.Empty).ToString().Replace("'", "''") + "' ,");
                                sqlCommand.Append("HV_RecoedID = '" + (data.HV_RecordID != null ? data.HV_RecordID : string.Empty).ToString().Replace("'", "''") + "' ,");
                                sqlCommand.Append("HV_Email = '" + (data.HV_Email != null ? data.HV_Email : string.Empty).ToString().Replace("'", "''") + "' ,");
                                sqlCommand.Append("HV_IsProvisioned = true ,");

                            }
                            sqlCommand.Append("GlobalTime = '" + data.GlobalTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            sqlCommand.Append("IsNewRecord = false,");
                            sqlCommand.Append("IsDeleted=" + data.IsDeleted + "");
                            sqlCommand.Append(" where Source = '" + (data.Source ?? string.Empty).Replace("'", "''") + "' ");
                            sqlList.Add(sqlCommand.ToString());
                            // AssociatedEmails goes in a separate UPDATE as Json.NET text. A null
                            // list serializes to the text null.
                            sqlCommand = new StringBuilder();
                            sqlCommand.Append("Update Patient set ");                            
                            sqlCommand.Append("AssociatedEmails = '" + Newtonsoft.Json.JsonConvert.SerializeObject(data.AssociatedEmails).Replace("'", "''") + "'");
                            sqlCommand.Append(" where Source = '" + (data.Source ?? string.Empty).Replace("'", "''") + "'");
                            sqlList.Add(sqlCommand.ToString());
                        }                    
                    }
                    // Runs for every incoming record, even when no local row matched or the local
                    // row was newer.
                    connection.ExecuteNonQueryList(sqlList);
                    StatusCodes.Add(1);
                }
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                StatusCodes.Add(-1);
            }

            return StatusCodes;
        }
        #endregion
    }
}
