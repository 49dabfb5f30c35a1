/*
 * Reads and writes Patient and UserProfilePicture rows by building SQL text for ConnectionClass.
 * String values go through EscapeSqlValue, and dates are formatted with the culture held in
 * GeneralDeclaration. A patient counts as online when the row is not deleted and has a non-empty
 * EmailId and FinalIdentifier, and blanking FinalIdentifier removes the patient from those
 * queries. Local picture inserts and updates write the row first, then store the bytes through
 * UpdateImageDataAsBinary, and, if that passes outside synchronization, re-read the row and queue
 * it as JSON. Incoming synchronized pictures are compared by GlobalTime with the stored row, then
 * updated or inserted. Each public method catches exceptions, logs them through
 * HelperMethods.ApplicationErrorLog and returns a fallback value instead of rethrowing.
 */
namespace MilaBex.Data
{
    #region General

    using MilaBex.Core;
    using MilaBex.Core.Entity;
    using static MilaBex.Core.Enums;
    using MilaBex.Core.Utility;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text;
    #endregion

    /// <summary>
    /// UserRepository Class
    /// </summary>
    public partial class UserRepository
    {
        #region Select Data From Database

        #region Patient

        /// <summary>
        /// This method is used to Select online patients for the synchronization queue
        /// </summary>
        /// <returns>List of Patient</returns>
        public List<Patient> SelectOnlinePatientForSyncQueue()
        {
            try
            {
                // The connection is kept in the shared oConnectionClass member. The WHERE filter
                // here (not deleted, non-empty EmailId, non-empty FinalIdentifier) is the same
                // online-patient rule used by SelectOnlineUser and IsPatientOnlineUser, so a
                // change to one should be matched in the others.
                oConnectionClass = new ConnectionClass();
                string query = "Select PatientID,EmailId,FinalIdentifier,UpgradedFromVersion,IsInsertedInSyncQueue " +
                               "from Patient where IsDeleted = false and EmailId <> '' and FinalIdentifier <> ''";

                DataTable dtResult = new DataTable();
                // Only the first table of the returned set is read. When no patient qualifies, the
                // method returns null rather than an empty list, so callers see null both for
                // "none found" and for a logged failure.
                dtResult = oConnectionClass.ExecuteQuery(query).Tables[0];
                if (dtResult != null && dtResult.Rows.Count > 0)
                {
                    // Each row becomes a Patient carrying only the selected columns. Field<int>
                    // throws on a database null PatientID, and new Guid throws on a
                    // FinalIdentifier that is not GUID text. A null or empty FinalIdentifier
                    // becomes Guid.Empty instead. Any exception during the projection lands in the
                    // catch, so one bad row discards the whole list and the method returns null.
                    return dtResult.AsEnumerable().Select(data =>

                                                    new Patient
                                                    {
                                                        PatientID = data.Field<int>("PatientID"),
                                                        UpgradedFromVersion = data.Field<string>("UpgradedFromVersion"),
                                                        IsInsertedInSyncQueue = data.Field<bool?>("IsInsertedInSyncQueue"),
                                                        FinalIdentifier = new Guid((data.Field<string>("FinalIdentifier") != null && data.Field<string>("FinalIdentifier") != string.Empty) ? data.Field<string>("FinalIdentifier") : Guid.Empty.ToString()),
                                                        Email = data.Field<string>("EmailId")
                                                    }).ToList();
                }
                else return null;
            }
            catch (Exception ex)
            {
                // Logs to the application error file and returns null, just as the empty-result
                // case does.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }


        /// <summary>
        /// Setting FinalIdentifier to an empty string takes the patient out of every online query
        /// in this file, since each of them requires FinalIdentifier &lt;&gt; ''. The method
        /// returns ExecuteNonQuery's result, or 0 after a logged exception.
        /// </summary>
        public int UpdatePatientFinalIdentifierByPatientID(int patientID)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                StringBuilder updateQuery = new StringBuilder();
                updateQuery.Append("Update Patient set ");
                updateQuery.Append("[FinalIdentifier] = '' , ");
                // UpdatedDate is local time written as text in the user's culture format, so the
                // stored text depends on GeneralDeclaration.UserMachineCultureInfo.
                updateQuery.Append("UpdatedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "' ");
                // patientID is an int, so it is appended without quotes and needs no escaping.
                updateQuery.Append("where PatientID = " + patientID);
                return oConnectionClass.ExecuteNonQuery(updateQuery.ToString());
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }


        /// <summary>
        /// This method is used to update cloud password
        /// </summary>
        /// <returns>returns int </returns>
        public int UpdatePatientCloudPassword(string cloudPassword, int PatientID)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                StringBuilder updateQuery = new StringBuilder();
                updateQuery.Append("Update Patient set ");
                // The password is embedded as a quoted literal, and EscapeSqlValue doubles any
                // single quote so the literal stays closed. Only CloudPassword changes;
                // UpdatedDate is left as it was.
                updateQuery.Append("CloudPassword = '" + EscapeSqlValue(cloudPassword) + "' ");
                updateQuery.Append("where PatientID = " + PatientID);
                return oConnectionClass.ExecuteNonQuery(updateQuery.ToString());
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // Returns 0 on failure, so a caller cannot tell an error apart from a PatientID
                // that matched no row.
                return 0;
            }
        }


        /// <summary>
        /// Get device id and source for patient
        /// </summary>
        /// <returns>Device id and source for patient</returns>
        public string[] GetPatientDeviceID(int patientID)
        {
            // Slot 0 holds the device id and slot 1 the source. Slot 0 starts as the fixed string
            // assigned below, so a patient with no matching row gets that string plus a null
            // source, while an exception returns null instead of an array.
            string[] result = new string[2];
            result[0] = "******";
            try
            {
                ConnectionClass conn = new ConnectionClass();
                // Deleted patients are excluded, so a deleted PatientID yields the default array
                // described above.
                string _selectAppVersion = "Select DeviceId , Source from Patient where IsDeleted = false " +
                                            "and PatientID=" + patientID;
                DataTable dtResult = new DataTable();
                dtResult = conn.ExecuteQuery(_selectAppVersion).Tables[0];
                if (dtResult != null && dtResult.Rows.Count != 0)
                {
                    // Only the first matching row is used, and each column passes through
                    // ConvertToString before it is stored on the temporary Patient.
                    var _objGlobal = dtResult.AsEnumerable().Select(data =>

                                                    new Patient
                                                    {
                                                        DeviceId = data.Field<string>("DeviceId").ConvertToString(),
                                                        Source = data.Field<string>("Source").ConvertToString()
                                                    }).FirstOrDefault();
                    if (_objGlobal != null)
                    {
                        // Values pass through ConvertToString a second time as they are copied
                        // into the result array.
                        result[0] = _objGlobal.DeviceId.ConvertToString();
                        result[1] = _objGlobal.Source.ConvertToString();
                    }
                    else
                    {
                        result[0] = "******";
                        result[1] = string.Empty;
                    }
                    return result;

                }
                else return result;
            }
            catch (Exception ex)
            {
                // On failure the whole array is replaced by null, so callers need a null check as
                // well as the placeholder check.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// This method is used to Select all online patient Id
        /// </summary>
        /// <returns>List of Patient Id</returns>
        public List<int> SelectOnlineUser()
        {
            try
            {
                // Returns only PatientID values under the shared online filter. The result is null
                // when no patient qualifies or when the query fails, and a non-null result always
                // holds at least one id.
                oConnectionClass = new ConnectionClass();
                string query = "Select PatientID from Patient where IsDeleted = false and EmailId <> '' and FinalIdentifier <> ''";

                DataTable dtResult = new DataTable();
                dtResult = oConnectionClass.ExecuteQuery(query).Tables[0];
                if (dtResult != null && dtResult.Rows.Count > 0)
                {
                    // Field<int> already yields an int; ConvertToInt32 is applied to it as it
                    // stands.
                    return dtResult.AsEnumerable().Select(data => data.Field<int>("PatientID").ConvertToInt32()).ToList();
                }
                else return null;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// This method is used to check whether the patient is an online user
        /// </summary>
        /// <returns>True if the patient is an online user</returns>
        public bool IsPatientOnlineUser(int patientID)
        {
            try
            {
                bool isOnlineUser = false;
                oConnectionClass = new ConnectionClass();
                // Select * is used only to test whether a row exists; the returned columns are
                // never read.
                string query = "Select * from Patient where IsDeleted = false and EmailId <> '' and FinalIdentifier <> '' and PatientID = " + patientID;

                DataTable dtResult = new DataTable();
                dtResult = oConnectionClass.ExecuteQuery(query).Tables[0];
                if (dtResult != null && dtResult.Rows.Count > 0)
                {
                    isOnlineUser = true;
                }
                else
                    isOnlineUser = false;
                return isOnlineUser;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // A failed query reports false, the same as a patient who is not online.
                return false;
            }

        }
        #endregion
        #endregion

        #region  Update

        #region Patient

        #region Public method

        /// <summary>
        /// This method is used to update Temperature Settings For Source
        /// </summary>
        /// <param name="tempratureSettings">It is an Entity class for TemperatureSettings</param>
        /// <param name="patientId">It is an Id of patient</param>
        /// <returns>Returns int</returns>
        public int UpdateTempratureSettingsForSource(TemperatureSettings tempratureSettings, int patientId)
        {
            int returnVar = 0;
            try
            {
                // Rewrites Source and stamps UpdatedDate on every TemperatureSettings row of the
                // given patient; no other column changes.
                ConnectionClass conn = new ConnectionClass();
                StringBuilder _insertErrorLogQuery = new StringBuilder();
                _insertErrorLogQuery.Append("Update TemperatureSettings set ");
                _insertErrorLogQuery.Append("Source='" + EscapeSqlValue(tempratureSettings.Source) + "',");
                _insertErrorLogQuery.Append("UpdatedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "' ");
                _insertErrorLogQuery.Append("where PatientId = " + patientId);
                // returnVar starts at 0, so the method returns ExecuteNonQuery's result directly,
                // or 0 if the statement throws before it is assigned.
                returnVar += conn.ExecuteNonQuery(_insertErrorLogQuery.ToString());
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return returnVar;
            }
            return returnVar;
        }
        #endregion

        #region  General
        /// <summary>
        /// Creates the picture row, then stores the bytes, then optionally queues history; each
        /// step runs only after the previous one succeeds. If UserProfilePicture is null, the
        /// property access throws, the exception is logged, and the method returns 0.
        /// </summary>
        public int InsertUserProfilePicture(UserProfilePicture UserProfilePicture)
        {

            int returnVar = 0;
            ConnectionClass conn = new ConnectionClass();

            try
            {
                // With null or zero-length ImageData nothing is written and 0 is returned.
                if ((UserProfilePicture.ImageData != null && UserProfilePicture.ImageData.Length > 0))
                {
                    ConnectionClass _conn = new ConnectionClass();
                    StringBuilder _insertQuery = new StringBuilder();
                    // ImageData is not part of the INSERT. The bytes are written afterwards by
                    // UpdateImageDataAsBinary, which is why that call waits for a successful
                    // insert.
                    _insertQuery.Append("Insert into UserProfilePicture (PatientId, CreatedDate, Source, GlobalTime) values(");
                    _insertQuery.Append(UserProfilePicture.PatientId + ",");
                    // CreatedDate is local time, while GlobalTime below is the same moment
                    // converted to UTC. Both are written as text in the user's culture format.
                    _insertQuery.Append("'" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                    _insertQuery.Append("'" + EscapeSqlValue(UserProfilePicture.Source.ToString()) + "', ");
                    _insertQuery.Append("'" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "')");

                    returnVar += _conn.ExecuteNonQuery(_insertQuery.ToString());
                    // If the insert reports no rows, the image and history steps are skipped and
                    // that count is returned.
                    if (returnVar > 0)
                    {
                        int retVal = UpdateImageDataAsBinary(UserProfilePicture);
                        // History is queued only when the image write returns
                        // ExecutionStatus.Passed and GeneralDeclaration.IsSynchronization is
                        // false. The row is re-read through SelectUserProfilePictureById so the
                        // queued JSON carries the stored columns, including the database-assigned
                        // UserProfilePictureId, rather than the caller's object.
                        if (retVal == (int)ExecutionStatus.Passed && !GeneralDeclaration.IsSynchronization)
                            InsertUserProfilePictureHistory(SelectUserProfilePictureById(UserProfilePicture.PatientId));//Update History
                    }
                }
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // returnVar may already hold the insert count here. For example, if the insert
                // succeeds and the image write throws, the method still returns the insert count
                // even though no bytes were stored.
                return returnVar;
            }
            return returnVar;
        }

        /// <summary>
        /// Follows the same three steps as InsertUserProfilePicture, but updates an existing row
        /// instead of creating one.
        /// </summary>
        public int UpdateUserProfilePicture(UserProfilePicture UserProfilePicture)
        {

            int returnVar = 0;
            try
            {
                // A deletion goes through even without image bytes. For example, ImageData null
                // with IsDeleted true updates the row, while ImageData null with IsDeleted false
                // writes nothing and returns 0.
                if ((UserProfilePicture.ImageData != null && UserProfilePicture.ImageData.Length > 0) || UserProfilePicture.IsDeleted)
                {
                    ConnectionClass _conn = new ConnectionClass();
                    StringBuilder _insertQuery = new StringBuilder();
                    _insertQuery.Append("Update UserProfilePicture set ");
                    // The bool is concatenated directly, so the SQL text contains True or False.
                    _insertQuery.Append("IsDeleted = " + UserProfilePicture.IsDeleted + ", ");
                    _insertQuery.Append("UpdatedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                    _insertQuery.Append("UpdatedSource = '" + EscapeSqlValue(UserProfilePicture.UpdatedSource) + "', ");
                    _insertQuery.Append("GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "'");
                    // The filter is PatientId only, so every picture row of that patient receives
                    // the same IsDeleted, UpdatedSource and timestamps.
                    _insertQuery.Append("where PatientId = " + UserProfilePicture.PatientId);

                    returnVar += _conn.ExecuteNonQuery(_insertQuery.ToString());
                    if (returnVar > 0)
                    {
                        // The image write and the history queueing behave as in
                        // InsertUserProfilePicture, so a deleted picture is also re-read and
                        // queued when the image step passes.
                        int retVal = UpdateImageDataAsBinary(UserProfilePicture);
                        if (retVal == (int)ExecutionStatus.Passed && !GeneralDeclaration.IsSynchronization)
                            InsertUserProfilePictureHistory(SelectUserProfilePictureById(UserProfilePicture.PatientId));//Update History
                    }
                }
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return returnVar;
            }
            return returnVar;
        }

        /// <summary>
        /// Despite the parameter name, Id is compared with PatientId, not UserProfilePictureId.
        /// Deleted rows are included, and the first row found is returned, or null when the patient
        /// has none.
        /// </summary>
        public UserProfilePicture SelectUserProfilePictureById(int Id)
        {
            try
            {

                ConnectionClass _conn = new ConnectionClass();
                string _selectQuery = "select *  from UserProfilePicture where  PatientId = " + Id;
                DataTable dtResult = new DataTable();
                dtResult = _conn.ExecuteQuery(_selectQuery).Tables[0];

                // Field<byte[]> and the nullable date fields accept database nulls. The bool and
                // non-nullable DateTime fields throw on null, which sends the call to the catch
                // and returns null.
                return dtResult.AsEnumerable().Select(data =>
                                                new UserProfilePicture
                                                {
                                                    UserProfilePictureId = data.Field<int>("UserProfilePictureId"),
                                                    PatientId = data.Field<int>("PatientId"),
                                                    ImageData = data.Field<byte[]>("ImageData"),
                                                    IsDeleted = data.Field<bool>("IsDeleted"),
                                                    DeletedDate = data.Field<DateTime?>("DeletedDate"),
                                                    CreatedDate = data.Field<DateTime>("CreatedDate"),
                                                    UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                                                    GlobalTime = data.Field<DateTime>("GlobalTime"),
                                                    Source = data.Field<string>("Source"),
                                                    UpdatedSource = data.Field<string>("UpdatedSource")
                                                }).FirstOrDefault();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// Returns every picture row, deleted ones included. The result is an empty list when the
        /// table is empty and null only after a logged failure.
        /// </summary>
        public List<UserProfilePicture> SelectAllUserProfilePicture()
        {
            try
            {

                ConnectionClass _conn = new ConnectionClass();
                string _selectQuery = "select UserProfilePictureId, PatientId, ImageData, IsDeleted, DeletedDate, CreatedDate, UpdatedDate, " +
                                      "GlobalTime, Source, UpdatedSource from UserProfilePicture";
                DataTable dtResult = new DataTable();
                dtResult = _conn.ExecuteQuery(_selectQuery).Tables[0];

                return dtResult.AsEnumerable().Select(data =>
                                                new UserProfilePicture
                                                {
                                                    UserProfilePictureId = data.Field<int>("UserProfilePictureId"),
                                                    PatientId = data.Field<int>("PatientId"),
                                                    ImageData = data.Field<byte[]>("ImageData"),
                                                    IsDeleted = data.Field<bool>("IsDeleted"),
                                                    DeletedDate = data.Field<DateTime?>("DeletedDate"),
                                                    CreatedDate = data.Field<DateTime>("CreatedDate"),
                                                    UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                                                    GlobalTime = data.Field<DateTime>("GlobalTime"),
                                                    Source = data.Field<string>("Source"),
                                                    UpdatedSource = data.Field<string>("UpdatedSource")
                                                }).ToList();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// It inserts all the updated details of the UserProfilePicture table into the SynchronizationQueue table
        /// </summary>
        /// <param name="UserProfilePicture">UserProfilePicture Entity has date to be inserted or updated in the SynchronizationQueue table</param>
        /// <returns>1 if the data stored, otherwise 0</returns>
        public int InsertUserProfilePictureHistory(UserProfilePicture UserProfilePicture)
        {
            try
            {
                // A null argument returns 0. This is the case when the re-read in the insert and
                // update methods found no row.
                if (UserProfilePicture != null)
                {
                    // TableName is the enum member's name. The whole entity, including the image
                    // bytes, is serialized by Newtonsoft.Json as RecordData, so the queued payload
                    // grows with the picture size.
                    SynchronizationQueue _History = new SynchronizationQueue()
                    {
                        TableName = MedicationTableList.UserProfilePicture.ToString(),
                        UserId = UserProfilePicture.PatientId,
                        RecordData = Newtonsoft.Json.JsonConvert.SerializeObject(UserProfilePicture)
                    };
                    // Returns whatever CommonRepository.InsertSynchronizationQueue reports for the
                    // queued record.
                    return CommonRepository.InsertSynchronizationQueue(_History);
                }
                else
                    return 0;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }

        /// <summary>
        /// Merges pictures received from synchronization into the local table, deciding for each
        /// item whether to update, overwrite or insert. The result always holds one element:
        /// ExecutionStatus.Passed if the loop finishes, or Failed if any item throws, which also
        /// stops the items after it.
        /// </summary>
        public List<int> InsertUpdateSyncResponceforUserProfilePicture(List<UserProfilePicture> UserProfilePictureData)
        {
            List<int> retVal = new List<int>();
            // Declared once for the whole loop. Each update branch appends its statement here and
            // then passes the entire list to ExecuteNonQueryList.
            List<string> _InsertUpdateQueries = new List<string>();

            ConnectionClass conn = new ConnectionClass();

            try
            {
                foreach (UserProfilePicture _UserProfilePictureData in UserProfilePictureData)
                {
                    _UserProfilePictureData.GlobalTime = _UserProfilePictureData.GlobalTime;
                    // A new ConnectionClass is created for each incoming item and reused for that
                    // item's lookups and writes.
                    conn = new ConnectionClass();

                    // The existence check uses GeneralDeclaration.currentSelectedPatientId
                    // together with the item's Source. The UPDATE statements, by contrast, filter
                    // on the item's own PatientId.
                    string queryGetGlobalTimeStamp = "select * from UserProfilePicture where Source = '" + EscapeSqlValue(_UserProfilePictureData.Source.ToString()) + "' AND PatientID = " + GeneralDeclaration.currentSelectedPatientId;

                    DataTable dtTempResult = new DataTable();
                    dtTempResult = conn.ExecuteQuery(queryGetGlobalTimeStamp).Tables[0];
                    if (dtTempResult != null && dtTempResult.Rows.Count > 0)
                    {
                        // The stored row is overwritten only if it is older. For example, with a
                        // stored GlobalTime of 10:00 and an incoming 10:05 the row is updated,
                        // while an incoming 09:55 leaves it untouched.
                        if (Convert.ToDateTime(dtTempResult.Rows[0]["GlobalTime"]) < _UserProfilePictureData.GlobalTime)
                        {
                            StringBuilder updateBuilder = new StringBuilder();
                            updateBuilder.Append("Update UserProfilePicture set ");
                            updateBuilder.Append("IsDeleted = " + _UserProfilePictureData.IsDeleted + ", ");
                            // The incoming GlobalTime is written as received, without UTC
                            // conversion, in the user's culture format.
                            updateBuilder.Append("GlobalTime = '" + _UserProfilePictureData.GlobalTime.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            updateBuilder.Append("UpdatedSource = '" + EscapeSqlValue(_UserProfilePictureData.UpdatedSource) + "',");
                            // A missing UpdatedDate is written as SQL Null, so the local value is
                            // cleared rather than kept.
                            if (_UserProfilePictureData.UpdatedDate == null)
                                updateBuilder.Append("UpdatedDate=Null");
                            else
                                updateBuilder.Append(" UpdatedDate='" + _UserProfilePictureData.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "' ");
                            // The WHERE clause filters on Source and PatientId, so only this
                            // patient's row with this Source is updated.
                            updateBuilder.Append(" where Source = '" + EscapeSqlValue(_UserProfilePictureData.Source.ToString()) + "' AND PatientId = " + _UserProfilePictureData.PatientId);

                            _InsertUpdateQueries.Add(updateBuilder.ToString());
                            // The image bytes are written only if ExecuteNonQueryList reports a
                            // positive count; the status returned by UpdateImageDataAsBinary is
                            // not checked.
                            int SyncCount = conn.ExecuteNonQueryList(_InsertUpdateQueries);
                            if (SyncCount > 0)
                            {
                                int updateImageStatus = UpdateImageDataAsBinary(_UserProfilePictureData);
                            }
                        }
                    }
                    else
                    {
                        // No stored row has this Source, so the lookup falls back to any picture
                        // row of the selected patient and compares against the first one found.
                        string queryGetGlobalTimeStampTest = "select * from UserProfilePicture where PatientID = " + GeneralDeclaration.currentSelectedPatientId;

                        DataTable dtTempResultTest = new DataTable();
                        dtTempResultTest = conn.ExecuteQuery(queryGetGlobalTimeStampTest).Tables[0];
                        if (dtTempResultTest != null && dtTempResultTest.Rows.Count > 0)
                        {
                            // When the incoming item is newer, the update keeps the stored Source
                            // and changes only IsDeleted, GlobalTime, UpdatedSource and
                            // UpdatedDate.
                            if (Convert.ToDateTime(dtTempResultTest.Rows[0]["GlobalTime"]) < _UserProfilePictureData.GlobalTime)
                            {
                                StringBuilder updateBuilder = new StringBuilder();
                                updateBuilder.Append("Update UserProfilePicture set ");
                                updateBuilder.Append("IsDeleted = " + _UserProfilePictureData.IsDeleted + ", ");
                                updateBuilder.Append("GlobalTime = '" + _UserProfilePictureData.GlobalTime.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                                updateBuilder.Append("UpdatedSource = '" + EscapeSqlValue(_UserProfilePictureData.UpdatedSource) + "',");
                                if (_UserProfilePictureData.UpdatedDate == null)
                                    updateBuilder.Append("UpdatedDate=Null");
                                else
                                    updateBuilder.Append(" UpdatedDate='" + _UserProfilePictureData.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "' ");
                                updateBuilder.Append(" where PatientId = " + _UserProfilePictureData.PatientId);

                                _InsertUpdateQueries.Add(updateBuilder.ToString());
                                int SyncCount = conn.ExecuteNonQueryList(_InsertUpdateQueries);
                                if (SyncCount > 0)
                                {
                                    int updateImageStatus = UpdateImageDataAsBinary(_UserProfilePictureData);
                                }
                            }
                            else
                            {
                                // When the incoming item is not newer, the row is still
                                // overwritten, and this branch also replaces Source. For example,
                                // stored 10:05 with Source A and incoming 10:00 with Source B
                                // leaves the row at 10:00 with Source B.
                                StringBuilder updateBuilder = new StringBuilder();
                                updateBuilder.Append("Update UserProfilePicture set ");
                                updateBuilder.Append("IsDeleted = " + _UserProfilePictureData.IsDeleted + ", ");
                                updateBuilder.Append("GlobalTime = '" + _UserProfilePictureData.GlobalTime.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                                updateBuilder.Append("Source = '" + EscapeSqlValue(_UserProfilePictureData.Source) + "',");
                                updateBuilder.Append("UpdatedSource = '" + EscapeSqlValue(_UserProfilePictureData.UpdatedSource) + "',");
                                if (_UserProfilePictureData.UpdatedDate == null)
                                    updateBuilder.Append("UpdatedDate=Null");
                                else
                                    updateBuilder.Append(" UpdatedDate='" + _UserProfilePictureData.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "' ");
                                updateBuilder.Append(" where PatientId = " + _UserProfilePictureData.PatientId);

                                _InsertUpdateQueries.Add(updateBuilder.ToString());
                                int SyncCount = conn.ExecuteNonQueryList(_InsertUpdateQueries);
                                if (SyncCount > 0)
                                {
                                    int updateImageStatus = UpdateImageDataAsBinary(_UserProfilePictureData);
                                }
                            }
                        }
                        else
                        {
                            // The patient has no picture row at all, so one is inserted from the
                            // incoming values; ImageData is filled afterwards by
                            // UpdateImageDataAsBinary.
                            StringBuilder intsertBuilder = new StringBuilder();
                            intsertBuilder.Append("Insert into UserProfilePicture (PatientId, Source,CreatedDate, GlobalTime) values(");
                            intsertBuilder.Append(_UserProfilePictureData.PatientId + ",");
                            intsertBuilder.Append("'" + EscapeSqlValue(_UserProfilePictureData.Source.ToString()) + "', ");
                            // CreatedDate is taken from the incoming item rather than from the
                            // local clock.
                            intsertBuilder.Append("'" + _UserProfilePictureData.CreatedDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            // Unlike the update branches, the insert converts GlobalTime with
                            // ToUniversalTime before formatting it.
                            intsertBuilder.Append("'" + _UserProfilePictureData.GlobalTime.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "')");

                            int SyncCount = conn.ExecuteNonQuery(intsertBuilder.ToString());
                            if (SyncCount > 0)
                            {
                                int updateImageStatus = UpdateImageDataAsBinary(_UserProfilePictureData);
                            }
                        }
                    }
                }
                // Reached only after every item has been processed without an exception.
                retVal.Add((int)ExecutionStatus.Passed);
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // Items handled before the exception keep their changes; the item that threw and
                // any after it are left unprocessed.
                retVal.Add((int)ExecutionStatus.Failed);
            }
            return retVal;
        }

        /// <summary>
        /// This method is used to update user profile picture for source
        /// </summary>
        /// <param name="userProfilePicture">It is an UserProfilePicture Entity class</param>
        /// <param name="patientId">It is an id of patient</param>
        /// <returns>Returns int</returns>
        public int UpdateUserProfilePictureForSource(UserProfilePicture userProfilePicture, int patientId)
        {
            int returnVar = 0;
            try
            {
                // Replaces Source on every picture row of the patient and stamps UpdatedDate with
                // local time; IsDeleted and GlobalTime are left unchanged.
                ConnectionClass conn = new ConnectionClass();
                StringBuilder _insertErrorLogQuery = new StringBuilder();
                _insertErrorLogQuery.Append("Update UserProfilePicture set ");
                _insertErrorLogQuery.Append("Source='" + EscapeSqlValue(userProfilePicture.Source) + "',");
                _insertErrorLogQuery.Append("UpdatedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "' ");
                _insertErrorLogQuery.Append("where PatientId = " + patientId);
                returnVar += conn.ExecuteNonQuery(_insertErrorLogQuery.ToString());
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return returnVar;
            }
            return returnVar;
        }

        /// <summary>
        /// Method to return user profile picture
        /// </summary>
        /// <param name="patientId">Patient id</param>
        /// <param name="isDeleted">flag is checking user profile picture deleted or not</param>
        /// <returns>Returns UserProfilePicture</returns>
        public UserProfilePicture SelectUserProfilePictureByPatientId(int patientId, bool isDeleted = false)
        {
            try
            {

                ConnectionClass _conn = new ConnectionClass();
                // isDeleted defaults to false, so a default call sees only live pictures. Passing
                // true returns a deleted one instead, and the bool is written into the SQL as True
                // or False.
                string _selectQuery = "SELECT * from UserProfilePicture " +
                                      "WHERE UserProfilePicture.IsDeleted = " + isDeleted + " and UserProfilePicture.PatientId = " + patientId;
                DataTable dtResult = new DataTable();
                dtResult = _conn.ExecuteQuery(_selectQuery).Tables[0];

                // Returns the first matching row, or null when none matches. A database null in a
                // non-nullable column throws, and the catch then also returns null.
                return dtResult.AsEnumerable().Select(data =>
                                                new UserProfilePicture
                                                {
                                                    UserProfilePictureId = data.Field<int>("UserProfilePictureId"),
                                                    PatientId = data.Field<int>("PatientId"),
                                                    ImageData = data.Field<byte[]>("ImageData"),
                                                    IsDeleted = data.Field<bool>("IsDeleted"),
                                                    DeletedDate = data.Field<DateTime?>("DeletedDate"),
                                                    CreatedDate = data.Field<DateTime>("CreatedDate"),
                                                    UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                                                    GlobalTime = data.Field<DateTime>("GlobalTime"),
                                                    Source = data.Field<string>("Source"),
                                                    UpdatedSource = data.Field<string>("UpdatedSource")
                                                }).FirstOrDefault();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }

        }

        public UserProfilePicture SelectUserProfilePictureForUser(int patientId)
        {
            try
            {

                ConnectionClass _conn = new ConnectionClass();
                // Unlike SelectUserProfilePictureByPatientId, no IsDeleted filter is applied, so a
                // deleted picture can be returned.
                string _selectQuery = "SELECT * from UserProfilePicture " +
                                      "WHERE UserProfilePicture.PatientId = " + patientId;
                DataTable dtResult = new DataTable();
                dtResult = _conn.ExecuteQuery(_selectQuery).Tables[0];

                return dtResult.AsEnumerable().Select(data =>
                                                new UserProfilePicture
                                                {
                                                    UserProfilePictureId = data.Field<int>("UserProfilePictureId"),
                                                    PatientId = data.Field<int>("PatientId"),
                                                    ImageData = data.Field<byte[]>("ImageData"),
                                                    IsDeleted = data.Field<bool>("IsDeleted"),
                                                    DeletedDate = data.Field<DateTime?>("DeletedDate"),
                                                    CreatedDate = data.Field<DateTime>("CreatedDate"),
                                                    UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                                                    GlobalTime = data.Field<DateTime>("GlobalTime"),
                                                    Source = data.Field<string>("Source"),
                                                    UpdatedSource = data.Field<string>("UpdatedSource")
                                                }).FirstOrDefault();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }

        }

        /// <summary>
        /// Escapes a value for use inside a quoted SQL string literal
        /// </summary>
        /// <param name="value">Value to be escaped</param>
        /// <returns>Escaped value, empty if the value is null</returns>
        private static string EscapeSqlValue(object value)
        {
            // Doubles each single quote so the value stays inside its surrounding literal. For
            // example, it's becomes it''s. Only quotes are changed; every other character passes
            // through unchanged.
            return Convert.ToString(value).Replace("'", "''");
        }

        #endregion
        #endregion
        #endregion
    }
}
