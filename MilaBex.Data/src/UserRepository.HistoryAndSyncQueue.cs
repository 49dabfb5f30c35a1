/*
 * Keeps the local database in step with sync work: it writes newer server copies of user devices
 * and device records, queues JSON snapshots of patient settings for upload, records upload
 * history, and reads the identity and credentials that sync calls need. Most writers build SQL
 * text by concatenation, putting each text value through EscapeSqlText and each date through
 * GeneralDeclaration.UserMachineCultureInfo. The five history methods queue rows under the table
 * names Patient, DeviceClassDurationSettings, GlucoseSettings, ASSettings and UserDevices, which
 * are the same names DeleteSynchronizationQueueByPatientID later removes for a patient. Failures
 * are logged to the application error log and reported as 0, -1 or null instead of being rethrown,
 * except where a method has no try block.
 */
namespace MilaBex.Data
{
    using MilaBex.Core;
    using MilaBex.Core.Entity;
    using Devices = MilaBex.Core.Entity.Devices;
    using static MilaBex.Core.Enums;
    using MilaBex.Core.Utility;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text;

    public partial class UserRepository
    {
        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal, for example
        /// it's becomes it''s; null becomes an empty string, so the column gets '' rather than
        /// NULL.
        /// </summary>
        private static string EscapeSqlText(object value)
        {
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }
        /// <summary>
        /// Applies server copies of user devices only where a local row already exists for the same
        /// Source and the currently selected patient and the incoming GlobalTime is later; items
        /// with no local row are skipped, not inserted. Returns a one-element list: 1 when the
        /// batch ran, -1 when anything inside the try failed.
        /// </summary>
        public List<int> InsertUpdateSyncResponceforuserDevices(List<UserDevices> userDevicesData)
        {
            List<int> lstResult = new List<int>();
            List<string> suerdeviceList = new List<string>();
            ConnectionClass oConnectionClass = new ConnectionClass();
            UserRepository userRepository = new UserRepository();
            // This lookup and the loop below sit outside the try, so an error here, or a null
            // input list, reaches the caller instead of producing -1.
            List<Devices> alldevices = userRepository.GetAllDevices().ToList();
            foreach (var item in userDevicesData)
            {
                // Replaces each DeviceId with the matching id from the Devices list, or with the
                // default value of its type when no local device matches.
                item.DeviceId = alldevices.Where(c => c.DeviceId == item.DeviceId).Select(c => c.DeviceId).FirstOrDefault();
            }
            try
            {
                foreach (var item in userDevicesData)
                {
                    // A new connection object is made per item, and the one from the last pass
                    // runs the whole batch; with an empty input the first one runs an empty list.
                    oConnectionClass = new ConnectionClass();
                    //Update UserDevice
                    String sqlquery1 = "select * from UserDevices where Source = '" + EscapeSqlText(item.Source) + "' AND PatientID = " + GeneralDeclaration.currentSelectedPatientId;
                    DataTable dr = new DataTable();
                    dr = oConnectionClass.ExecuteQuery(sqlquery1.ToString()).Tables[0];
                    // Only the first matching row's GlobalTime is compared, but the update's WHERE
                    // clause hits every row with this Source and patient.
                    if (dr != null && dr.Rows.Count > 0)
                    {
                        DateTime date = Convert.ToDateTime(dr.Rows[0]["GlobalTime"]);
                        // If the incoming GlobalTime is null, the lifted comparison is false and
                        // the item is skipped, so an update always has a GlobalTime value for the
                        // .Value call below.
                        if (date < item.GlobalTime)
                        {
                            StringBuilder strUpdate = new StringBuilder();
                            strUpdate.Append("Update UserDevices set ");
                            // Booleans concatenate as True or False, and nullable numbers that are
                            // null concatenate as empty text.
                            strUpdate.Append("IsSelected = " + item.IsSelected + ", ");
                            strUpdate.Append("IsDefault = " + item.IsDefault + ", ");
                            if (item.UserOnDevice != null)
                                strUpdate.Append("UserOnDevice = " + item.UserOnDevice + ", ");
                            // The NULL branches end in a bare comma and the value branches in
                            // comma plus space; either way the next column follows directly.
                            if (item.UpdatedDate == null)
                                strUpdate.Append("UpdatedDate = Null,");
                            else
                                strUpdate.Append("UpdatedDate = '" + item.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            if (item.DeletedDate == null)
                                strUpdate.Append("DeletedDate = Null,");
                            else
                                strUpdate.Append("DeletedDate = '" + item.DeletedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            // CreatedDate.Value throws when CreatedDate is null, which sends the
                            // whole call to the catch and returns -1 with nothing written.
                            strUpdate.Append("CreatedDate = '" + item.CreatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            strUpdate.Append("RevisionCount = " + item.RevisionCount + ",");
                            strUpdate.Append("GlobalTime = '" + item.GlobalTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            strUpdate.Append("Revision =" + item.Revision + ", ");
                            strUpdate.Append("IsDeleted = " + item.IsDeleted + ",");
                            strUpdate.Append("ScaleName = '" + EscapeSqlText(item.ScaleName) + "',");
                            strUpdate.Append("PowerSavingMode = " + item.PowerSavingMode + ",");
                            strUpdate.Append("UpdatedSource = '" + EscapeSqlText(item.UpdatedSource) + "',");
                            // A missing detection limit is stored as 0, not NULL.
                            if (item.UserDetectionLimits != null)
                                strUpdate.Append("UserDetectionLimits=" + item.UserDetectionLimits + ",");
                            else
                                strUpdate.Append("UserDetectionLimits=" + 0 + ",");
                            // Applying a server copy always marks the row as no longer new.
                            strUpdate.Append("IsNewRecord = false, ");
                            strUpdate.Append("DeviceId = " + item.DeviceId);
                            strUpdate.Append(" where Source = '" + EscapeSqlText(item.Source) + "' AND PatientID = " + GeneralDeclaration.currentSelectedPatientId);
                            suerdeviceList.Add(strUpdate.ToString());
                        }
                    }
                }
                // All updates are built first and executed together in one list call, so a failure
                // while building any item means none of them run.
                oConnectionClass.ExecuteNonQueryList(suerdeviceList);
                lstResult.Add(1);
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                lstResult.Add(-1);
            }
            return lstResult;
        }
        /// <summary>
        /// Queues a JSON snapshot of the glucose settings under the GlucoseSettings table name for
        /// the settings' PatientId; returns the queue insert's result, or 0 for null input or any
        /// error, so 0 does not tell the two apart.
        /// </summary>
        public int InsertGlucoseSettingsHistory(GlucoseSettings glucoseSettings)
        {
            try
            {
                if (glucoseSettings != null)
                {
                    SynchronizationQueue syncQ = new SynchronizationQueue()
                    {
                        TableName = MedicationTableList.GlucoseSettings.ToString(),
                        UserId = glucoseSettings.PatientId,
                        RecordData = JsonConvert.SerializeObject(glucoseSettings)
                    };
                    return CommonRepository.InsertSynchronizationQueue(syncQ);
                }
                return 0;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }
        /// <summary>
        /// Same pattern as the glucose history, but the ASSettings PatientID goes through
        /// ConvertToInt32 before it becomes the queue's UserId.
        /// </summary>
        public int InsertASSettingsHistory(ASSettings aSSettings)
        {
            try
            {
                if (aSSettings != null)
                {
                    SynchronizationQueue syncQ = new SynchronizationQueue()
                    {
                        TableName = MedicationTableList.ASSettings.ToString(),
                        UserId = aSSettings.PatientID.ConvertToInt32(),
                        RecordData = JsonConvert.SerializeObject(aSSettings)
                    };
                    return CommonRepository.InsertSynchronizationQueue(syncQ);
                }
                return 0;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }
        /// <summary>
        /// Queues a JSON snapshot of a device-class duration setting for its PatientId; null input
        /// or an error yields 0.
        /// </summary>
        public int InsertDeviceClassDurationSettingHistory(Core.Entity.DeviceClassDurationSettings deviceClassDurationSettings)
        {
            try
            {
                if (deviceClassDurationSettings != null)
                {
                    SynchronizationQueue syncQ = new SynchronizationQueue()
                    {
                        TableName = MedicationTableList.DeviceClassDurationSettings.ToString(),
                        UserId = deviceClassDurationSettings.PatientId,
                        RecordData = JsonConvert.SerializeObject(deviceClassDurationSettings)
                    };
                    return CommonRepository.InsertSynchronizationQueue(syncQ);
                }
                return 0;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }
        /// <summary>
        /// Queues the patient as JSON under the Patient table name; 0 means null input or failure.
        /// </summary>
        public int InsertPatientHistory(Patient patient)
        {
            try
            {
                if (patient != null)
                {
                    // This sets IsNewRecord to false on the caller's own object before
                    // serializing, so the snapshot and the caller's instance both carry false
                    // afterwards.
                    patient.IsNewRecord = false;
                    SynchronizationQueue syncQ = new SynchronizationQueue()
                    {
                        TableName = MedicationTableList.Patient.ToString(),
                        UserId = patient.PatientID,
                        RecordData = JsonConvert.SerializeObject(patient)
                    };
                    return CommonRepository.InsertSynchronizationQueue(syncQ);
                }
                return 0;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }
        /// <summary>
        /// Queues a JSON snapshot of one user device, converting its PatientId with ConvertToInt32
        /// for the UserId; 0 on null input or error.
        /// </summary>
        public int InsertUserDeviceHistory(UserDevices userDevice)
        {
            try
            {
                if (userDevice != null)
                {
                    SynchronizationQueue syncQ = new SynchronizationQueue()
                    {
                        TableName = MedicationTableList.UserDevices.ToString(),
                        UserId = userDevice.PatientId.ConvertToInt32(),
                        RecordData = JsonConvert.SerializeObject(userDevice)
                    };
                    return CommonRepository.InsertSynchronizationQueue(syncQ);
                }
                return 0;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }
        /// <summary>
        /// Reads the stored FinalIdentifier text for a non-deleted patient and turns it into a
        /// Guid; no row, a NULL column or empty text all give Guid.Empty. There is no try block, so
        /// query errors and text that Guid cannot parse reach the caller.
        /// </summary>
        public Guid Selectfinalidentifierforcurrentuser(Int32 patientId)
        {
            ConnectionClass oConnectionClass = new ConnectionClass();
            string strSql = String.Concat("Select FinalIdentifier as result from Patient where IsDeleted = false and PatientID=", (object)patientId);
            DataTable dtResult = new DataTable();
            dtResult = oConnectionClass.ExecuteQuery(strSql.ToString()).Tables[0];
            if (dtResult != null && dtResult.Rows.Count != 0)
            {
                // Field<string> maps a database NULL to null, which the next check turns into
                // Guid.Empty; only the first row is read.
                string response = dtResult.AsEnumerable().Select(data => data.Field<string>("result")).FirstOrDefault();
                if (response != null && response != string.Empty)
                {
                    return new Guid(response);
                }
                else
                    return Guid.Empty;
            }
            else
                return Guid.Empty;
        }
        /// <summary>
        /// Upserts device records by DeviceId: ids not found in Devices get an INSERT and found ids
        /// get an UPDATE. Returns a one-element list, 1 on success or -1 after any error.
        /// </summary>
        public List<int> InsertUpdateDevice(List<Devices> allDevices)
        {
            List<int> result = new List<int>();
            List<string> deviceList = new List<string>();
            // Inserts and updates are kept apart so that all inserts run before any update.
            List<string> deviceList1 = new List<string>();
            ConnectionClass oConnectionClass = new ConnectionClass();
            try
            {
                foreach (var item in allDevices)
                {
                    oConnectionClass = new ConnectionClass();
                    string strSqlInner = String.Concat("select DeviceId as result from [Devices] where DeviceId = ", item.DeviceId);
                    DataTable dtTable = new DataTable();
                    dtTable = oConnectionClass.ExecuteQuery(strSqlInner).Tables[0];
                    // Existence is checked against the table before anything executes, so a
                    // DeviceId that appears twice in the input and is absent from the table
                    // produces two inserts.
                    if (dtTable == null || dtTable.Rows.Count == 0)
                    {
                        StringBuilder strInsert = new StringBuilder();
                        strInsert.Append("Insert Into [Devices](DeviceId,DeviceClassId,DeviceName,Unit,NoOfUserSupported,ImageName,Sequence,CreatedDate,IsDeleted,IsShowDevice) ");
                        strInsert.Append("values( ");
                        strInsert.Append(item.DeviceId + ", ");
                        strInsert.Append(item.DeviceClassId + ", ");
                        // DeviceName is escaped directly with Replace, so a null DeviceName throws
                        // and the call returns -1.
                        strInsert.Append("'" + item.DeviceName.Replace("'", "''") + "', ");
                        if (item.Unit == null) strInsert.Append("Null,"); else strInsert.Append("'" + EscapeSqlText(item.Unit.ToString(GeneralDeclaration.UserMachineCultureInfo)) + "', ");
                        strInsert.Append(item.NoOfUserSupported + ", ");
                        if (item.ImageName == null) strInsert.Append("Null,"); else strInsert.Append("'" + EscapeSqlText(item.ImageName.ToString(GeneralDeclaration.UserMachineCultureInfo)) + "', ");
                        strInsert.Append(item.Sequence + ",");
                        strInsert.Append("'" + item.CreatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        strInsert.Append(item.IsDeleted + ",");
                        // The IsPCDevice flag is stored in the IsShowDevice column; null counts as
                        // false.
                        if (item.IsPCDevice == null || item.IsPCDevice == false)
                            strInsert.Append("" + false + ")");
                        else
                            strInsert.Append("" + item.IsPCDevice + ")");
                        deviceList.Add(strInsert.ToString());
                    }
                    else
                    {
                        StringBuilder strUpdate = new StringBuilder();
                        strUpdate.Append("Update Devices set ");
                        // The update also writes DeviceId, which the WHERE clause already fixes to
                        // the same value.
                        strUpdate.Append("DeviceId = " + item.DeviceId + ", ");
                        strUpdate.Append("DeviceClassId = " + item.DeviceClassId + ", ");
                        strUpdate.Append("DeviceName = '" + item.DeviceName.Replace("'", "''") + "', ");
                        strUpdate.Append("CreatedDate = '" + item.CreatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                        strUpdate.Append("NoOfUserSupported = " + item.NoOfUserSupported + ",");
                        strUpdate.Append("IsDeleted = " + item.IsDeleted + ",");
                        if (item.IsPCDevice == null || item.IsPCDevice == false)
                            strUpdate.Append("IsShowDevice=False,");
                        else
                            strUpdate.Append("IsShowDevice = " + item.IsPCDevice + ",");
                        // Unit is converted with the parameterless ToString here but with the
                        // machine culture in the insert branch.
                        if (item.Unit == null) strUpdate.Append("Unit=Null,"); else strUpdate.Append("Unit = '" + EscapeSqlText(item.Unit.ToString()) + "',");
                        if (item.ImageName == null) strUpdate.Append("ImageName=Null,"); else strUpdate.Append("ImageName = '" + EscapeSqlText(item.ImageName.ToString(GeneralDeclaration.UserMachineCultureInfo)) + "',");
                        strUpdate.Append("Sequence = " + item.Sequence);
                        strUpdate.Append(" where deviceId = " + item.DeviceId + " ");
                        deviceList1.Add(strUpdate.ToString());
                    }
                }
                // Inserts run as one list call, then updates as a second; if the first call
                // throws, the updates never run.
                oConnectionClass.ExecuteNonQueryList(deviceList);
                oConnectionClass.ExecuteNonQueryList(deviceList1);
                result.Add(1);
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                result.Add(-1);
            }
            return result;
        }
        /// <summary>
        /// Inserts one LastUsedIdentity row per item, recording its table name, counter and user
        /// id, and returns the list call's result. There is no try block, so errors reach the
        /// caller.
        /// </summary>
        public int InsertLastUsedIdentity(List<LastUsedIdentity> lastUsedIdentityList)
        {
            List<string> queryString = new List<string>();
            foreach (var item in lastUsedIdentityList)
            {
                // Assigns the class-level oConnectionClass field, not a local; with an empty input
                // the field keeps whatever it already held and that object runs the empty list.
                oConnectionClass = new ConnectionClass();
                StringBuilder strQuery = new StringBuilder();
                strQuery.Append("Insert Into LastUsedIdentity([TableName],[Counter],UserId) values(");
                strQuery.Append("'" + EscapeSqlText(item.TableName) + "',");
                strQuery.Append(item.Counter + ",");
                strQuery.Append(item.UserId + ")");
                queryString.Add(strQuery.ToString());
            }
            return oConnectionClass.ExecuteNonQueryList(queryString);
        }
        /// <summary>
        /// Inserts one SynchronizationHistoryDetail row per item, each executed separately. It
        /// returns only the last statement's result, 0 for an empty list, or 0 after an error, by
        /// which point earlier rows have already been executed.
        /// </summary>
        public int InsertsynchronizationHistoryDetailList(List<Core.Entity.SynchronizationHistoryDetails> syncDetailHistoryLst)
        {
            try
            {
                int result = 0;
                ConnectionClass oConnectionClass = new ConnectionClass();
                foreach (var item in syncDetailHistoryLst)
                {
                    StringBuilder strQry = new StringBuilder();
                    strQry.Append("Insert Into SynchronizationHistoryDetail(SynchronizationHistoryID,UploadStartTime,UploadEndTime,TableName,UploadedRecords,UploadStatus,Source ");
                    strQry.Append(") ");
                    strQry.Append("values( ");
                    strQry.Append(item.SynchronizationHistoryID + ",");
                    strQry.Append("'" + item.UploadStartTime.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                    // UploadEndTime is always written as NULL here, whatever the item holds.
                    strQry.Append("NULL,");
                    strQry.Append("'" + EscapeSqlText(item.TableName) + "',");
                    strQry.Append(item.UploadedRecords + ",");
                    // UploadStatus is concatenated as is, so it goes into the SQL as its ToString
                    // text.
                    strQry.Append(item.UploadStatus + ",");
                    strQry.Append("'" + EscapeSqlText(item.Source) + "'");
                    strQry.Append(") ");
                    result = oConnectionClass.ExecuteNonQuery(strQry.ToString());
                }
                return result;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }
        /// <summary>
        /// Removes a patient's queued rows for the five table names the history methods use, with
        /// one DELETE per name. Only the UserDevices delete's result is returned; an error partway
        /// leaves the earlier deletes executed and returns 0.
        /// </summary>
        public int DeleteSynchronizationQueueByPatientID(int patientId)
        {
            try
            {
                ConnectionClass oConnectionClass = new ConnectionClass();
                string sqlQuery = "DELETE FROM SynchronizationQueue where " +
                    " TableName = 'Patient' and " +
                    " UserId = " + patientId;
                int result = oConnectionClass.ExecuteNonQuery(sqlQuery.ToString());

                sqlQuery = "DELETE FROM SynchronizationQueue where " +
                 " TableName = 'DeviceClassDurationSettings' " +
                  " and UserId = " + patientId;
                result = oConnectionClass.ExecuteNonQuery(sqlQuery.ToString());

                sqlQuery = "DELETE FROM SynchronizationQueue where " +
                 " TableName = 'GlucoseSettings' " +
                 "and UserId = " + patientId;
                result = oConnectionClass.ExecuteNonQuery(sqlQuery.ToString());

                sqlQuery = "DELETE FROM SynchronizationQueue where " +
                 " TableName = 'ASSettings' " +
                 "and UserId = " + patientId;
                result = oConnectionClass.ExecuteNonQuery(sqlQuery.ToString());

                sqlQuery = "DELETE FROM SynchronizationQueue where " +
                 " TableName = 'UserDevices' " +
                 " and UserId = " + patientId;
                result = oConnectionClass.ExecuteNonQuery(sqlQuery.ToString());
                return result;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }
        /// <summary>
        /// Loads a patient's non-deleted device-class duration settings. An empty list means no
        /// rows and null means an error. A NULL in any column read as int, such as RevisionCount,
        /// makes Field&lt;int&gt; throw and the whole call return null.
        /// </summary>
        public List<DeviceClassDurationSettings> GetDeviceDurationSettingsByPatientID(int? patientID)
        {
            try
            {
                // Uses the shared class-level connection field, replacing whatever it held.
                oConnectionClass = new ConnectionClass();
                string query = "select  DeviceClassDurationSettingId, PatientID, DeviceClassId, Duration, StartTime, EndTime,RevisionCount,GlobalTime from DeviceClassDurationSettings where PatientID = " + patientID + " and IsDeleted=false";
                var dtResult = new DataTable();
                dtResult = oConnectionClass.ExecuteQuery(query).Tables[0];
                return dtResult.AsEnumerable().Select(data => new DeviceClassDurationSettings()
                {
                    DeviceClassDurationSettingID = data.Field<int>("DeviceClassDurationSettingId"),
                    PatientId = data.Field<int>("PatientID"),
                    DeviceClassId = data.Field<int>("DeviceClassId"),
                    Duration = data.Field<string>("Duration"),
                    StartTime = data.Field<DateTime?>("StartTime"),
                    EndTime = data.Field<DateTime?>("EndTime"),
                    RevisionCount = data.Field<int>("RevisionCount"),
                    GlobalTime = data.Field<DateTime?>("GlobalTime")
                }).ToList();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }
        /// <summary>
        /// Lists non-deleted patients with their sync-queue fields. A PatientID of 0 or less
        /// applies no filter and returns every patient, while a positive id narrows the list to
        /// that patient. Errors give null.
        /// </summary>
        public List<Patient> SelectPatientForSyncQueue(int PatientID = 0)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                string strSql = "select PatientID,UpgradedFromVersion,IsInsertedInSyncQueue,FinalIdentifier,EmailId  from Patient where IsDeleted = false";
                if (PatientID > 0)
                {
                    strSql = strSql + " and PatientID = " + PatientID;
                }
                var dtResult = new DataTable();
                dtResult = oConnectionClass.ExecuteQuery(strSql.ToString()).Tables[0];
                return dtResult.AsEnumerable().Select(data => new Patient()
                {
                    PatientID = data.Field<int>("PatientID"),
                    UpgradedFromVersion = data.Field<string>("UpgradedFromVersion"),
                    IsInsertedInSyncQueue = data.Field<Boolean?>("IsInsertedInSyncQueue"),
                    FinalIdentifier = ((data.Field<string>("FinalIdentifier") != null && data.Field<string>("FinalIdentifier") != string.Empty) ? new Guid(data.Field<string>("FinalIdentifier")) : Guid.Empty),
                    Email = data.Field<string>("EmailId")
                }).ToList();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }
        /// <summary>
        /// Sets IsInsertedInSyncQueue to the given flag for each listed patient, one UPDATE per
        /// patient. A null or empty list does nothing. Errors are logged and swallowed, and
        /// patients updated before the error stay updated.
        /// </summary>
        public void UpdatePatientForSyncQueue(List<Patient> lstPatient, bool IsInsertedInSyncQueue)
        {
            try
            {
                if (lstPatient != null && lstPatient.Count > 0)
                {
                    foreach (var item in lstPatient)
                    {
                        oConnectionClass = new ConnectionClass();
                        StringBuilder strUpdate = new StringBuilder();
                        strUpdate.Append("Update Patient set ");
                        // The bool concatenates as True or False.
                        strUpdate.Append("IsInsertedInSyncQueue = " + IsInsertedInSyncQueue + " ");
                        strUpdate.Append("where PatientID = " + item.PatientID);
                        int result = oConnectionClass.ExecuteNonQuery(strUpdate.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
            }
        }
        /// <summary>
        /// Stores the associated-email JSON text as is and, when the list has a primary entry, also
        /// sets EmailId to that entry's address. Text that is not valid JSON for the list makes
        /// deserialization throw, so no update runs and the error is only logged.
        /// </summary>
        public void UpdatePatientAssociatedEmail(string associatedEmail, int patientId)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                StringBuilder strUpdate = new StringBuilder();
                strUpdate.Append("Update Patient set ");
                strUpdate.Append("AssociatedEmails = '" + EscapeSqlText(associatedEmail) + "'");
                // The login address (EmailId) stays on the list's primary address.
                AssociatedEmails primary = JsonConvert.DeserializeObject<List<AssociatedEmails>>(associatedEmail)?.FirstOrDefault(e => e.IsPrimary);
                // With no entry marked primary, or JSON null, EmailId keeps its current value and
                // only AssociatedEmails changes.
                if (primary != null)
                    strUpdate.Append(", EmailId = '" + EscapeSqlText(primary.Email) + "'");
                strUpdate.Append(" where PatientID = " + patientId);
                var result = oConnectionClass.ExecuteNonQuery(strUpdate.ToString());
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
            }
        }
        /// <summary>
        /// Builds the details a web API call needs for a patient. It first tries the patient joined
        /// with its UserSyncSettings row, which supplies the access token, its expiry and the sync
        /// interval. If there is no such row, it falls back to the patient alone, leaving those
        /// three at their defaults. It returns null when no non-deleted patient matches or on any
        /// error.
        /// </summary>
        public ClientCallDetails GetWEBAPIAccessDetailsByPatientID(int patientId)
        {
            ConnectionClass oConnectionClass = new ConnectionClass();
            string strSql = String.Concat("Select EmailId,FinalIdentifier,CloudPassword from Patient where IsDeleted = false and PatientID=", (object)patientId);
            string strSqlInner = String.Concat("Select Patient.EmailId,Patient.FinalIdentifier,Patient.CloudPassword,UserSyncSettings.AccessToken,UserSyncSettings.AccessTokenExpirationDateTime,UserSyncSettings.SyncTimeInterval from (Patient INNER JOIN UserSyncSettings ON Patient.PatientID = UserSyncSettings.UserId) where Patient.IsDeleted = false and PatientID =", (object)patientId);
            DataTable dtResult = new DataTable();
            DataTable dtTable = new DataTable();
            try
            {
                // The joined query runs first; only when it returns no rows is the patient-only
                // query run.
                dtResult = oConnectionClass.ExecuteQuery(strSqlInner.ToString()).Tables[0];
                if (dtResult != null && dtResult.Rows.Count !=0)
                {
                    // A NULL SyncTimeInterval makes Field<int> throw, so the method returns null
                    // rather than falling back to the patient-only result.
                    return dtResult.AsEnumerable().Select(data => new ClientCallDetails
                    {
                        Username = data.Field<string>("EmailId"),
                        FinalIdentifier = ((data.Field<string>("FinalIdentifier") != null && data.Field<string>("FinalIdentifier") != string.Empty) ? new Guid(data.Field<string>("FinalIdentifier")) : Guid.Empty),
                        Password = data.Field<string>("CloudPassword"),
                        AccessToken = ((data.Field<string>("AccessToken") != null && data.Field<string>("AccessToken") != string.Empty) ? new Guid(data.Field<string>("AccessToken")) : Guid.Empty),
                        LoginPlatform = LoginPlatform.PC.ToString(),
                        AccessTokenExpirationDateTime = data.Field<DateTime?>("AccessTokenExpirationDateTime"),
                        SyncIntervalTime = data.Field<int>("SyncTimeInterval"),
                    }).FirstOrDefault();
                }
                else
                {
                    dtTable = oConnectionClass.ExecuteQuery(strSql.ToString()).Tables[0];
                    if (dtTable != null && dtTable.Rows.Count != 0)
                    {
                        // The fallback fills only the username, identifier, password and platform;
                        // LoginPlatform is always PC on both paths.
                        return dtTable.AsEnumerable().Select(data => new ClientCallDetails
                        {
                            Username = data.Field<string>("EmailId"),
                            FinalIdentifier = ((data.Field<string>("FinalIdentifier") != null && data.Field<string>("FinalIdentifier") != string.Empty) ? new Guid(data.Field<string>("FinalIdentifier")) : Guid.Empty),
                            Password = data.Field<string>("CloudPassword"),
                            LoginPlatform =  LoginPlatform.PC.ToString(),
                        }).FirstOrDefault();
                    }
                    else
                        return null;

                }
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }
    }
}
