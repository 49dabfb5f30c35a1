/*
 * Reads and maintains the synchronization bookkeeping tables (SynchronizationQueue,
 * SyncRecordHistory, SynchronizationHistory and SynchronizationHistoryDetail) through
 * ConnectionClass. It builds each SQL statement as text, with numbers and dates inlined and table
 * names passed through EscapeSqlValue. Queue reads feed per-table counts into the shared
 * GeneralDeclaration.objUserSyncDownload. SyncRecordHistory rows are first inserted with a zero
 * LastsyncHistoryID, later overwritten per table and read back into a SyncDownload.
 * InsertSynchQueue copies each selected patient's records through other repositories' history
 * insert methods and then flags those patients, while the online-user methods check or clear queue
 * rows for patients reported by UserRepository. Most methods log exceptions and return a fallback,
 * but four have no catch and let exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using MilaBex.Core.Utility;
namespace MilaBex.Data
{
    /// <summary>
    /// The class keeps no state between calls apart from the oConnectionClass field. Each method
    /// opens its own ConnectionClass, so the methods can be called in any order except for the
    /// SyncRecordHistory insert-then-update pairing noted below.
    /// </summary>
    public class SynchronizationRepository
    {
        /// <summary>
        /// Five methods reassign this field to a new ConnectionClass on every call:
        /// GetJsonDataRecordsListByUserID, GetLastSyncTimeFromSyncHistory,
        /// InsertUpdateSyncHistoryDetail, UpdateSyncRecordHistory and
        /// GetSynchronizationHistoryDetailsBySynchMasterID. It therefore only ever holds the object
        /// from the latest such call. The remaining methods declare their own local instead.
        /// </summary>
        ConnectionClass oConnectionClass;

        /// <summary>
        /// Doubles every single quote so the value can sit between the quotes of a SQL string
        /// literal. For example, O'Brien becomes O''Brien. A null input returns null, and because
        /// C# string concatenation treats null as empty, a null table name ends up in the SQL as
        /// ''.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns a newly constructed SyncDownload. Null comes back only if that construction
        /// throws, after the exception has been logged.
        /// </summary>
        public SyncDownload UploadData(SynchronizationByJsonObject objSynchronizationByJsonObject)
        {
            try
            {
                return new SyncDownload();
            }
            catch (Exception ex)
            {
                //Log Exception
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// Loads every SynchronizationQueue row for the user as TableName/RecordData pairs. As a
        /// side effect, it refreshes the counters on the shared
        /// GeneralDeclaration.objUserSyncDownload, so other code reading that object sees the
        /// result of the latest call.
        /// </summary>
        public List<JsonDataRecordsList> GetJsonDataRecordsListByUserID(int UserID)
        {
            try
            {
                List<JsonDataRecordsList> ObjDataRecords = new List<JsonDataRecordsList>();
                oConnectionClass = new ConnectionClass();

                // UserID is an int, so its text is only digits with an optional minus sign when
                // appended to the WHERE clause.
                string sqlString = "SELECT * FROM SynchronizationQueue  WHERE UserId = " + UserID.ToString();

                DataTable dtRecords = new DataTable();

                // Only the first table of the returned DataSet is used, matching the single SELECT
                // sent.
                dtRecords = oConnectionClass.ExecuteQuery(sqlString).Tables[0];

                if (dtRecords != null && dtRecords.Rows.Count > 0)
                {
                    // Only TableName and RecordData are read, and other queue columns are ignored.
                    // Field<string> gives null for a DBNull cell rather than throwing.
                    ObjDataRecords = dtRecords.AsEnumerable().Select(data =>
                             new JsonDataRecordsList
                             {
                                 TableName      = data.Field<string>("TableName"),
                                 RecordData     = data.Field<string>("RecordData")
                             }).ToList();
                

                    // Each counter is the number of queued rows whose TableName equals the enum
                    // member's name exactly, using an ordinal, case-sensitive comparison. For
                    // example, rows named Medication, Medication and Patient set
                    // MedicationLastCount to 2 and UserLastCount to 1, and every counter with no
                    // matching row becomes 0. These assignments change the existing shared object
                    // in place, so any field not listed here, such as SettingsLastCount, keeps its
                    // previous value.
                    GeneralDeclaration.objUserSyncDownload.ASMeasurementDetailsLastCount = ObjDataRecords.Where(AS => AS.TableName.Equals(MedicationTableList.ASMeasurementDetails.ToString())).Count();
                    GeneralDeclaration.objUserSyncDownload.ASMeasurementsLastCount = ObjDataRecords.Where(AS => AS.TableName.Equals(MedicationTableList.ASMeasurements.ToString())).Count();
                    GeneralDeclaration.objUserSyncDownload.ASSettingsLastCount = ObjDataRecords.Where(AS => AS.TableName.Equals(MedicationTableList.ASSettings.ToString())).Count();
                    GeneralDeclaration.objUserSyncDownload.DeviceClassDurationSettingsLastCount = ObjDataRecords.Where(AS => AS.TableName.Equals(MedicationTableList.DeviceClassDurationSettings.ToString())).Count();
                    GeneralDeclaration.objUserSyncDownload.GlucoseMeasurementLastCount = ObjDataRecords.Where(AS => AS.TableName.Equals(MedicationTableList.GlucoseMeasurement.ToString())).Count();
                    GeneralDeclaration.objUserSyncDownload.GlucoseSettingsLastCount = ObjDataRecords.Where(AS => AS.TableName.Equals(MedicationTableList.GlucoseSettings.ToString())).Count();
                    GeneralDeclaration.objUserSyncDownload.MeasurementMedicationRefLastCount = ObjDataRecords.Where(AS => AS.TableName.Equals(MedicationTableList.MeasurementMedicationRef.ToString())).Count();
                    GeneralDeclaration.objUserSyncDownload.MeasurementsLastCount = ObjDataRecords.Where(AS => AS.TableName.Equals(MedicationTableList.Measurements.ToString())).Count();
                    GeneralDeclaration.objUserSyncDownload.MedicationLastCount = ObjDataRecords.Where(AS => AS.TableName.Equals(MedicationTableList.Medication.ToString())).Count();
                    GeneralDeclaration.objUserSyncDownload.ScaleMeasurementLastCount = ObjDataRecords.Where(AS => AS.TableName.Equals(MedicationTableList.ScaleMeasurement.ToString())).Count();
                    GeneralDeclaration.objUserSyncDownload.UserDevicesLastCount = ObjDataRecords.Where(AS => AS.TableName.Equals(MedicationTableList.UserDevices.ToString())).Count();
                    GeneralDeclaration.objUserSyncDownload.UserTargetWeightLastCount = ObjDataRecords.Where(AS => AS.TableName.Equals(MedicationTableList.UserTargetWeight.ToString())).Count();
                    // Queue rows for the Patient table are counted into UserLastCount.
                    // GetSyncRecordHistory uses the same Patient-to-UserLastCount pairing.
                    GeneralDeclaration.objUserSyncDownload.UserLastCount = ObjDataRecords.Where(AS => AS.TableName.Equals(MedicationTableList.Patient.ToString())).Count();
                    GeneralDeclaration.objUserSyncDownload.UserWHRManagementLastCount = ObjDataRecords.Where(AS => AS.TableName.Equals(MedicationTableList.UserWHRManagement.ToString())).Count();
                    GeneralDeclaration.objUserSyncDownload.SleepMasterLastCount = ObjDataRecords.Where(Sleep => Sleep.TableName.Equals(MedicationTableList.SleepMaster.ToString())).Count();
                    GeneralDeclaration.objUserSyncDownload.SleepDetailsLastCount = ObjDataRecords.Where(SleepDetail => SleepDetail.TableName.Equals(MedicationTableList.SleepDetails.ToString())).Count();
                    GeneralDeclaration.objUserSyncDownload.POMeasurementLastCount = ObjDataRecords.Where(PODetail => PODetail.TableName.Equals(MedicationTableList.POMeasurements.ToString())).Count();
                    GeneralDeclaration.objUserSyncDownload.PulseMeasurementsLastCount = ObjDataRecords.Where(pulseDetail => pulseDetail.TableName.Equals(MedicationTableList.PulseMeasurements.ToString())).Count();
                    GeneralDeclaration.objUserSyncDownload.TemperatureMeasurementLastCount = ObjDataRecords.Where(AS => AS.TableName.Equals(MedicationTableList.TemperatureMeasurements.ToString())).Count();
                    GeneralDeclaration.objUserSyncDownload.TemperatureSettingsLastCount = ObjDataRecords.Where(AS => AS.TableName.Equals(MedicationTableList.TemperatureSettings.ToString())).Count();
                    GeneralDeclaration.objUserSyncDownload.UserProfilePicLastCount = ObjDataRecords.Where(AS => AS.TableName.Equals(MedicationTableList.UserProfilePicture.ToString())).Count();

                }
                else
                {
                    // With no queued rows, the shared object is replaced wholesale, so all its
                    // counters return to SyncDownload's defaults. The caller then receives the
                    // empty list created above.
                    GeneralDeclaration.objUserSyncDownload = new SyncDownload();
                   
                }
                return ObjDataRecords;
            }
            catch (Exception ex)
            {
                //Log Exception
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // Null here signals a logged failure, distinct from the empty list returned when
                // the user simply has no queued rows. On failure, counters assigned before the
                // exception stay on the shared object.
                return null;
            }
        }
    

        /// <summary>
        /// This method is used get record from the downloadsyncdata table against the patient id
        /// </summary>
        /// <param name="patientId">patientId</param>
        /// <returns>SyncDownload</returns>
        public SyncDownload GetSyncRecordHistory(int patientId)
        {   
            // There is no try/catch in this method, so connection or query errors propagate to the
            // caller, unlike in the queue-reading methods around it.
            ConnectionClass oConnectionClass = new ConnectionClass();
            StringBuilder stbQuery = new StringBuilder();           
            // Selects the per-table bookmarks stored for this user, matching patientId against the
            // UserId column.
            stbQuery.Append("Select * from SyncRecordHistory where UserId = " + patientId);
            DataSet ds = oConnectionClass.ExecuteQuery(stbQuery.ToString());
            // LastsyncHistoryID is read as a non-nullable int, so each stored row is expected to
            // hold a number. InsertSyncRecordHistory writes 0 as the starting value.
            List<SyncRecordHistory> syncRecordHistoryList = ds.Tables[0].AsEnumerable().Select(data =>
                 new SyncRecordHistory
                 {
                     TableName = data.Field<string>("TableName"),
                     LastsyncHistoryID = data.Field<int>("LastsyncHistoryID"),
                 }).ToList();
            // ToList never returns null, so only the row count decides. A user with no rows gets
            // null rather than a SyncDownload of zeros.
            if (syncRecordHistoryList != null && syncRecordHistoryList.Count > 0)
            {
               // Each counter takes the LastsyncHistoryID of the first row whose TableName equals
               // the enum member's name. For example, a row (Medication, 42) sets
               // MedicationLastCount to 42. Unlike GetJsonDataRecordsListByUserID, this also fills
               // SettingsLastCount. Duplicate rows for one table are not merged, and only the
               // first in result order counts.
               return new SyncDownload
                        {
                            ASMeasurementDetailsLastCount = syncRecordHistoryList.Where(t => t.TableName == MedicationTableList.ASMeasurementDetails.ToString()).FirstOrDefault().LastsyncHistoryID,
                            ASMeasurementsLastCount = syncRecordHistoryList.Where(t => t.TableName == MedicationTableList.ASMeasurements.ToString()).ToList().FirstOrDefault().LastsyncHistoryID,
                            ASSettingsLastCount = syncRecordHistoryList.Where(t => t.TableName == MedicationTableList.ASSettings.ToString()).ToList().FirstOrDefault().LastsyncHistoryID,
                            DeviceClassDurationSettingsLastCount = syncRecordHistoryList.Where(t => t.TableName == MedicationTableList.DeviceClassDurationSettings.ToString()).ToList().FirstOrDefault().LastsyncHistoryID,
                            GlucoseMeasurementLastCount = syncRecordHistoryList.Where(t => t.TableName == MedicationTableList.GlucoseMeasurement.ToString()).ToList().FirstOrDefault().LastsyncHistoryID,
                            GlucoseSettingsLastCount = syncRecordHistoryList.Where(t => t.TableName == MedicationTableList.GlucoseSettings.ToString()).ToList().FirstOrDefault().LastsyncHistoryID,
                            MeasurementMedicationRefLastCount = syncRecordHistoryList.Where(t => t.TableName == MedicationTableList.MeasurementMedicationRef.ToString()).ToList().FirstOrDefault().LastsyncHistoryID,
                            MeasurementsLastCount = syncRecordHistoryList.Where(t => t.TableName == MedicationTableList.Measurements.ToString()).ToList().FirstOrDefault().LastsyncHistoryID,
                            MedicationLastCount = syncRecordHistoryList.Where(t => t.TableName == MedicationTableList.Medication.ToString()).ToList().FirstOrDefault().LastsyncHistoryID,
                            ScaleMeasurementLastCount = syncRecordHistoryList.Where(t => t.TableName == MedicationTableList.ScaleMeasurement.ToString()).ToList().FirstOrDefault().LastsyncHistoryID,
                            SettingsLastCount = syncRecordHistoryList.Where(t => t.TableName == MedicationTableList.Settings.ToString()).ToList().FirstOrDefault().LastsyncHistoryID,
                            UserLastCount = syncRecordHistoryList.Where(t => t.TableName == MedicationTableList.Patient.ToString()).ToList().FirstOrDefault().LastsyncHistoryID,
                            UserDevicesLastCount = syncRecordHistoryList.Where(t => t.TableName == MedicationTableList.UserDevices.ToString()).ToList().FirstOrDefault().LastsyncHistoryID,
                            UserTargetWeightLastCount = syncRecordHistoryList.Where(t => t.TableName == MedicationTableList.UserTargetWeight.ToString()).ToList().FirstOrDefault().LastsyncHistoryID,
                            UserWHRManagementLastCount = syncRecordHistoryList.Where(t => t.TableName == MedicationTableList.UserWHRManagement.ToString()).ToList().FirstOrDefault().LastsyncHistoryID,
                            SleepMasterLastCount = syncRecordHistoryList.Where(t => t.TableName == MedicationTableList.SleepMaster.ToString()).ToList().FirstOrDefault().LastsyncHistoryID,
                            SleepDetailsLastCount = syncRecordHistoryList.Where(t => t.TableName == MedicationTableList.SleepDetails.ToString()).ToList().FirstOrDefault().LastsyncHistoryID,
                            POMeasurementLastCount = syncRecordHistoryList.Where(t => t.TableName == MedicationTableList.POMeasurements.ToString()).ToList().FirstOrDefault().LastsyncHistoryID,
                            PulseMeasurementsLastCount = syncRecordHistoryList.Where(t => t.TableName == MedicationTableList.PulseMeasurements.ToString()).ToList().FirstOrDefault().LastsyncHistoryID,
                            TemperatureMeasurementLastCount = syncRecordHistoryList.Where(t => t.TableName == MedicationTableList.TemperatureMeasurements.ToString()).ToList().FirstOrDefault().LastsyncHistoryID,
                            TemperatureSettingsLastCount = syncRecordHistoryList.Where(t => t.TableName == MedicationTableList.TemperatureSettings.ToString()).ToList().FirstOrDefault().LastsyncHistoryID,
                            UserProfilePicLastCount = syncRecordHistoryList.Where(t => t.TableName == MedicationTableList.UserProfilePicture.ToString()).ToList().FirstOrDefault().LastsyncHistoryID
                        };
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Insert into sync record history method
        /// </summary>
        /// <param name="objSyncRecordHistoryList">objSyncRecordHistoryList</param>
        /// <returns>int</returns>
        public int InsertSyncRecordHistory(List<SyncRecordHistory> objSyncRecordHistoryList)
        {
            // Builds one INSERT statement per entry and sends them together through
            // ExecuteNonQueryList, returning its result. It returns 0 after a logged exception,
            // including one thrown while the statements are still being built.
            List<string> insertRecordHistoryList = new List<string>();
            try
            {
                ConnectionClass oConnectionClass = new ConnectionClass();
                foreach (SyncRecordHistory objSyncRecordHistory in objSyncRecordHistoryList)
                {
                    StringBuilder stbQuery = new StringBuilder();
                    stbQuery.Append("Insert Into SyncRecordHistory" + "(TableName,LastsyncHistoryID,UserId) ");
                    stbQuery.Append("values( ");
                    // Only TableName is escaped. A null entry in the list throws here and ends in
                    // the catch, so no statement from the batch is sent.
                    stbQuery.Append("'" + EscapeSqlValue(objSyncRecordHistory.TableName) + "', ");
                   
                    // LastsyncHistoryID always starts at 0, whatever the entry carries.
                    // UpdateSyncRecordHistory sets the real value later and creates no rows, so a
                    // new user/table pair must be inserted here before any update can take effect.
                    stbQuery.Append("0,");
                    // UserId is written as a quoted literal, unlike the unquoted numeric values in
                    // the other statements of this class.
                    stbQuery.Append("'" + objSyncRecordHistory.UserId + "')");
                    insertRecordHistoryList.Add(stbQuery.ToString());
                }

                return oConnectionClass.ExecuteNonQueryList(insertRecordHistoryList);
            }
            catch (Exception ex)
            {
                //Log Exception
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }

        /// <summary>
        /// This method is used to get last sync time
        /// </summary>
        /// <param name="patientId">patientId</param>
        /// <returns>DateTime</returns>
        public DateTime? GetLastSyncTimeFromSyncHistory(int patientId)
        {
            // There is no try/catch here, so a failed query, or a GlobalStartTime that
            // Convert.ToDateTime rejects, propagates to the caller.
            oConnectionClass = new ConnectionClass();
            DateTime? globalStartTime;
            // Picks the single most recent SynchronizationHistory row, ordered by StartTime, for
            // the patient whose Status column equals 5. The value returned is that row's
            // GlobalStartTime, not the StartTime used for ordering.
            String quert = "Select Top 1 * from SynchronizationHistory where PatientID = " + patientId + " And Status = 5 order by StartTime desc";
            DataSet ds = oConnectionClass.ExecuteQuery(quert);
            // When no such row exists, the fixed fallback date below is returned instead of null.
            // Despite the nullable return type, neither path yields null, so callers always
            // receive a concrete date.
            if (ds != null && ds.Tables[0].Rows.Count > 0)
            {
                globalStartTime = Convert.ToDateTime(ds.Tables[0].Rows[0]["GlobalStartTime"]);
                return globalStartTime;
            }
            else
                return new DateTime(1900, 1, 1);
        }
        
        /// <summary>
        /// This method is used to insert and update  SynchronizationHistoryDetail
        /// </summary>
        /// <param name="synchronizationHistoryDetails">synchronizationHistoryDetails</param>
        public void InsertUpdateSyncHistoryDetail(List<SynchronizationHistoryDetails> synchronizationHistoryDetails , bool isUpload)
        {
            // For each detail, an existing row is looked up by SynchronizationHistoryID plus
            // TableName and updated in place. A new row is created only on a download pass. There
            // is no catch, so a failure partway leaves earlier details written and stops the rest.
            oConnectionClass = new ConnectionClass();
            // dt is captured once before the loop, so every upload row updated in one call gets
            // the same UploadEndTime.
            DateTime dt = DateTime.Now;
            foreach (SynchronizationHistoryDetails synchronizationHistoryDetail in synchronizationHistoryDetails)
            {
                // TableName is escaped, while SynchronizationHistoryID is a number appended as
                // text.
                string sqlString =  "Select * from  SynchronizationHistoryDetail where SynchronizationHistoryID = "+synchronizationHistoryDetail.SynchronizationHistoryID+" and [TableName] = '"+EscapeSqlValue(synchronizationHistoryDetail.TableName)+"'";
                DataSet ds = oConnectionClass.ExecuteQuery(sqlString);
                // If several rows match, only the first one's SynchronizationHistoryDetailID is
                // used in the UPDATE built below, so the others stay unchanged.
                if(ds!= null && ds.Tables[0].Rows.Count >0)
                {
                    // UPDATE
                    StringBuilder stbQuery = new StringBuilder();
                    stbQuery.Append("Update SynchronizationHistoryDetail Set " + ""); 
                    // Upload updates touch only UploadStatus and UploadEndTime, and download
                    // updates touch only the four download columns. A download pass and an upload
                    // pass for the same table therefore fill one row without overwriting each
                    // other's fields.
                    if(isUpload)
                    {
                        stbQuery.Append("UploadStatus = " + synchronizationHistoryDetail.UploadStatus + ",");
                        // DateTime values here and in the statements below are written as their
                        // default ToString text inside quotes, which follows the current culture's
                        // date format.
                        stbQuery.Append("UploadEndTime = '" + dt + "'");
                    }
                    else
                    {
                        stbQuery.Append("DownloadStartTime = '" + synchronizationHistoryDetail.DownloadStartTime + "',");
                        stbQuery.Append("DownloadEndTime = '" + synchronizationHistoryDetail.DownloadEndTime + "',");
                        stbQuery.Append("DownloadedRecords = " + synchronizationHistoryDetail.DownloadedRecords + ",");
                        stbQuery.Append("DownloadStatus = " + synchronizationHistoryDetail.DownloadStatus);
                    }
                    // The update is keyed on the detail row's own id read back from the lookup,
                    // not on history id and table name, so it touches exactly one row.
                    stbQuery.Append(" where  SynchronizationHistoryDetailID = " + Convert.ToInt32(ds.Tables[0].Rows[0]["SynchronizationHistoryDetailID"]));
                    
                    oConnectionClass.ExecuteNonQuery(stbQuery.ToString());
                }
                else
                {
                    // An upload detail with no existing row is skipped without any write. In this
                    // method, upload columns are only ever set on a row that a download pass
                    // inserted earlier.
                    if(!isUpload)
                    {
                        // INSERT
                        StringBuilder stbQuery = new StringBuilder();
                        // The inserted row receives only the history id, table name and download
                        // fields. Upload columns stay at whatever the table assigns by default.
                        stbQuery.Append("Insert Into SynchronizationHistoryDetail" + "(SynchronizationHistoryID,TableName,DownloadStartTime,DownloadEndTime,DownloadedRecords,DownloadStatus ");
                        stbQuery.Append(") ");
                        stbQuery.Append("values( ");
                        stbQuery.Append(synchronizationHistoryDetail.SynchronizationHistoryID + ",");
                        stbQuery.Append("'" + EscapeSqlValue(synchronizationHistoryDetail.TableName) + "',");
                        stbQuery.Append("'" + synchronizationHistoryDetail.DownloadStartTime + "',");
                        stbQuery.Append("'" + synchronizationHistoryDetail.DownloadEndTime + "',");
                        stbQuery.Append(synchronizationHistoryDetail.DownloadedRecords + ",");
                        stbQuery.Append(synchronizationHistoryDetail.DownloadStatus);
                        
                        stbQuery.Append(") ");
                        oConnectionClass.ExecuteNonQuery(stbQuery.ToString());
                    }
                }

            }
        }

       
        /// <summary>
        /// Update SyncRecordHistory Method
        /// </summary>
        /// <param name="objSyncRecordHistoryList">objSyncRecordHistoryList</param>
        /// <returns>Updated Record</returns>
        public int UpdateSyncRecordHistory(List<SyncRecordHistory> objSyncRecordHistoryList)
        {
            // Builds one UPDATE per entry keyed on TableName and UserId and sends them as a single
            // ExecuteNonQueryList batch, returning its result. A pair never inserted by
            // InsertSyncRecordHistory matches no row and is left as is. There is no catch, so
            // errors reach the caller.
            List<string> insertRecordHistoryList = new List<string>();
            foreach (SyncRecordHistory objSyncRecordHistory in objSyncRecordHistoryList)
            {
                StringBuilder stbQuery = new StringBuilder();
                stbQuery.Append("Update SyncRecordHistory set  ");
                stbQuery.Append("LastsyncHistoryID = " + objSyncRecordHistory.LastsyncHistoryID);
                // TableName is escaped, and the two numbers are appended as text. For example,
                // LastsyncHistoryID 42 for table Medication and UserId 7 gives: set
                // LastsyncHistoryID = 42 where TableName = 'Medication' and UserId = 7.
                stbQuery.Append(" where TableName = '" + EscapeSqlValue(objSyncRecordHistory.TableName) + "' and  UserId = " + objSyncRecordHistory.UserId);
                insertRecordHistoryList.Add(stbQuery.ToString());
            }
            oConnectionClass = new ConnectionClass();
            return oConnectionClass.ExecuteNonQueryList(insertRecordHistoryList);
        }


        /// <summary>
        /// This method is used to get SynchronizationHistoryDetail on the basis of synchronisation history id
        /// </summary>
        /// <param name="syncHistoryId">syncHistoryId</param>
        /// <returns>List</returns>
        public List<SynchronizationHistoryDetails> GetSynchronizationHistoryDetailsBySynchMasterID(int syncHistoryId)
        {
            // Reads all SynchronizationHistoryDetail rows under one SynchronizationHistoryID. It
            // maps only the two ids, TableName, UploadStartTime, Source and UploadStatus. The
            // download columns written by InsertUpdateSyncHistoryDetail are not read back into the
            // returned objects.
            try
            {
                oConnectionClass = new ConnectionClass();

                string sqlString = "SELECT * FROM SynchronizationHistoryDetail  WHERE SynchronizationHistoryID = " + syncHistoryId.ToString();

                DataTable dtRecords = new DataTable();

                dtRecords = oConnectionClass.ExecuteQuery(sqlString).Tables[0];

                // Field<int> throws when UploadStatus or either id is NULL, while a NULL
                // UploadStartTime reads as the default DateTime. The catch below then returns null,
                // so null means the read failed, while an empty list means no rows exist.
                return dtRecords.AsEnumerable().Select(data =>
                         new SynchronizationHistoryDetails
                         {
                             SynchronizationHistoryDetailsID = data.Field<int>("SynchronizationHistoryDetailID"),
                             SynchronizationHistoryID = data.Field<int>("SynchronizationHistoryID"),
                             TableName = data.Field<string>("TableName"),
                             UploadStartTime = data.Field<DateTime?>("UploadStartTime") ?? default(DateTime),
                             Source = data.Field<string>("Source"),
                             UploadStatus = data.Field<int>("UploadStatus")
                         }).ToList();
            }
            catch (Exception ex)
            {
                //Log Exception
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// Removes every SynchronizationQueue row for the user and returns ExecuteNonQuery's
        /// result. After a logged exception it returns 0, which callers cannot tell apart from a
        /// zero result.
        /// </summary>
        public int DeletefromSynchronizationQueueTableByPatientID(int patientId)
        {
            try
            {
                ConnectionClass oConnectionClass = new ConnectionClass();
                string sqlString = "DELETE FROM SynchronizationQueue where UserID = " + patientId;

                return oConnectionClass.ExecuteNonQuery(sqlString.ToString());
            }
            catch (Exception ex)
            {
                //Log Exception
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }

        /// <summary>
        /// This method is used to check syncqueued table has data or not.
        /// </summary>
        /// <returns>bool</returns>
        public bool IsSynchronizationQueueHasdata(int PatientID = 0)
        {
            // A PatientID of 0 or less, the default, checks the whole queue, while a positive id
            // restricts the check to that user. Any matching row gives true, and an exception is
            // logged and reported as false, the same as an empty queue.
            try
            {
                bool result = false;
                ConnectionClass oConnetionClass = new ConnectionClass();
                StringBuilder stbQuery = new StringBuilder();
                stbQuery.Append("Select * from  SynchronizationQueue");
                if (PatientID > 0)
                    stbQuery.Append(" where  UserId = " + PatientID);
                DataSet ds = oConnetionClass.ExecuteQuery(stbQuery.ToString());
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    result = true;
                }
                return result;
            }
            catch (Exception ex)
            {
                //Log Exception
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return false;
            }
        }

        /// <summary>
        /// This method is used to check whether any patient is still pending insertion into syncqueued
        /// </summary>
        public bool IsInsertIntoSyncQueue(int PatientID = 0)
        {
            // The shared GeneralDeclaration.IsDeletefromSyncQueue flag is cleared first, so it
            // ends true only when this call finds a pending patient. An exception after this point
            // leaves it false and the method returns false.
            try
            {
                UserRepository objUserRepository = new UserRepository();
                List<Patient> patientList = new List<Patient>();
                List<Patient> patientList1 = new List<Patient>();
                bool result = false;
                GeneralDeclaration.IsDeletefromSyncQueue = false;
                // PatientID is passed unchanged to SelectPatientForSyncQueue, and this method does
                // no filtering of its own on it.
                patientList = objUserRepository.SelectPatientForSyncQueue(PatientID);
                if (patientList != null && patientList.Count > 0)
                {
                    // A patient counts as pending when IsInsertedInSyncQueue is false or null,
                    // Email converts to an empty string and FinalIdentifier converts to
                    // Guid.Empty. This first pass also requires UpgradedFromVersion to match
                    // GeneralDeclaration.version, compared as strings.
                    patientList1 = patientList.Where(P => (P.IsInsertedInSyncQueue ?? false) == false && P.UpgradedFromVersion.ToString() == GeneralDeclaration.version.ToString() && P.Email.ConvertToString() == string.Empty && P.FinalIdentifier.ConvertToGuid() == Guid.Empty).ToList();
                    if (patientList1 != null && patientList1.Count > 0)
                    {
                        GeneralDeclaration.IsDeletefromSyncQueue = true;
                        result = true;
                        return result;
                    }
                    // The second pass repeats the conditions with the version test reversed and
                    // has the same outcome when it matches. Together, the two passes accept a
                    // pending patient whatever its UpgradedFromVersion text.
                    patientList1 = patientList.Where(P => (P.IsInsertedInSyncQueue ?? false) == false && P.UpgradedFromVersion.ToString() != GeneralDeclaration.version.ToString() && P.Email.ConvertToString() == string.Empty && P.FinalIdentifier.ConvertToGuid() == Guid.Empty).ToList();
                    if (patientList1 != null && patientList1.Count > 0)
                    {
                        GeneralDeclaration.IsDeletefromSyncQueue = true;
                        result = true;
                        return result;
                    }

                }
                else
                {
                    result = false;
                }
                return result;
            }
            catch (Exception ex)
            {
                //Log Exception
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return false;
            }
        }

        /// <summary>
        /// This method is used to insert data into syncqueued
        /// </summary>
        public void InsertSynchQueue(int PatientID = 0)
        {
              // For each patient from SelectPatientForSyncQueue, every related record is reread by
              // its id and handed to the matching repository's history insert method, starting
              // with the patient row and following a fixed order of record kinds. Only after all
              // patients are processed does UpdatePatientForSyncQueue flag the list. An exception
              // anywhere is logged, stops further copying and skips that flagging, while history
              // rows already written stay.
              try
              {

                  UserRepository objUserRepository = new UserRepository();
                  List<Patient> patientList = new List<Patient>();
                    patientList = objUserRepository.SelectPatientForSyncQueue(PatientID);
                    
                    if (patientList != null && patientList.Count > 0)
                    {
                            foreach (Patient patient in patientList)
                            {

                                // Insert Data into Patient History Table
                                objUserRepository.InsertPatientHistory(objUserRepository.SelectPatientByIDForHistory(patient.PatientID));

                                // Insert into Device Duration
                                List<DeviceClassDurationSettings> deviceDurationSettingsList = new List<DeviceClassDurationSettings>();
                                // Every collection is checked for null and for a positive count
                                // before looping, so a repository returning null or an empty list
                                // simply skips that record kind for this patient.
                                deviceDurationSettingsList = objUserRepository.GetDeviceDurationSettingsByPatientID(patient.PatientID.ConvertToInt32());
                                if (deviceDurationSettingsList != null && deviceDurationSettingsList.Count > 0)
                                {
                                    
                                        foreach (DeviceClassDurationSettings deviceClassDuration in deviceDurationSettingsList)
                                        {
                                            objUserRepository.InsertDeviceClassDurationSettingHistory(objUserRepository.GetDeviceDurationSettingsById(deviceClassDuration.DeviceClassDurationSettingID));
                                        }
                                    
                                }

                                // Insert into Glucose setting
                                GlucoseSettings glucoseSettings = objUserRepository.SelectGlucoseSettingsByPatientID(patient.PatientID.ConvertToInt32());
                                // Glucose settings and AS settings are fetched as single objects
                                // per patient, so each produces at most one history insert.
                                if (glucoseSettings != null)
                                {
                                    objUserRepository.InsertGlucoseSettingsHistory(objUserRepository.SelectGlucoseSettingsById(glucoseSettings.GlucoseSettingID));
                                }

                                //Insert into ASSettings
                                ASSettings AsSettings = objUserRepository.SelectASSettingsByPatientID(patient.PatientID.ConvertToInt32());
                                if (AsSettings != null)
                                {
                                    objUserRepository.InsertASSettingsHistory(objUserRepository.SelectASSettingsById(AsSettings.ASSettingsID));
                                }

                                //Insert into UserDeviceHistory
                                List<UserDevices> userDevices = new List<UserDevices>();
                                userDevices = objUserRepository.GetUserDevicesByPatientID(patient.PatientID);
                                if (userDevices != null && userDevices.Count > 0)
                                {
                                    
                                        foreach (UserDevices device in userDevices)
                                        {
                                            objUserRepository.InsertUserDeviceHistory(objUserRepository.GetUserDevicesByUserDeviceId(device.DeviceId.ConvertToInt32()));
                                        }
                                    
                                }

                                // Repositories are created inside the patient loop, so each
                                // patient is handled by fresh repository instances.
                                MeasurementsRepository objMeasurementRepository = new MeasurementsRepository();

                                // Insert into MeasurementsHistory
                                List<Measurements> measurementsList = new List<Measurements>();
                                measurementsList = objMeasurementRepository.SelectMeasurementsByPatientId(patient.PatientID);
                                if (measurementsList != null && measurementsList.Count > 0)
                                {
                                    
                                        foreach (Measurements measurements in measurementsList)
                                        {
                                            // Measurements and glucose measurements are reread
                                            // with both the record id and the patient id, while
                                            // the other record kinds are reread by id alone.
                                            objMeasurementRepository.InsertMeasurementHistory(objMeasurementRepository.SelectMeasurementsByMeasurementId(measurements.MeasurementID, patient.PatientID));
                                        }
                                    
                                }

                                ScaleMeasurementRepository objScaleMeasurementRepository = new ScaleMeasurementRepository();

                                //Insert into UserTargetWeightHistory
                                List<UserTargetWeight> userTargetWeightList = new List<UserTargetWeight>();
                                userTargetWeightList = objScaleMeasurementRepository.GetUsertargetWeightByPatientId(patient.PatientID);
                                if (userTargetWeightList != null && userTargetWeightList.Count > 0)
                                {
                                        foreach (UserTargetWeight userTargetWeight in userTargetWeightList)
                                        {
                                            objScaleMeasurementRepository.InsertUserTargetWeightHistory(objScaleMeasurementRepository.GetUserTargetWeightById(userTargetWeight.TargetWeightId.ConvertToInt32()));
                                        }
                                }

                                // Insert into UserWHRManagement History
                                List<UserWHRManagement> userWHRManagementList = new List<UserWHRManagement>();
                                userWHRManagementList = objScaleMeasurementRepository.GetUserWHRByPatientId(patient.PatientID);
                                if (userWHRManagementList != null && userWHRManagementList.Count > 0)
                                {
                                    
                                        foreach (UserWHRManagement userWHRManagement in userWHRManagementList)
                                        {
                                            objScaleMeasurementRepository.InsertUserWHRHistory(objScaleMeasurementRepository.GetUserWHRById(userWHRManagement.UserWHRId.ConvertToInt32()));
                                        }
                                    
                                }

                                //Insert into ScaleMeasurementHistory
                                List<ScaleMeasurement> scaleMeasurementList = new List<ScaleMeasurement>();
                                scaleMeasurementList = objScaleMeasurementRepository.GetAllScaleMeasurementByPatientId(patient.PatientID);
                                if (scaleMeasurementList != null && scaleMeasurementList.Count > 0)
                                {
                                        foreach (ScaleMeasurement scalemeasurement in scaleMeasurementList)
                                        {
                                            objScaleMeasurementRepository.InsertScaleMeasurementHistory(objScaleMeasurementRepository.GetScaleMeasurementById(scalemeasurement.ScaleMeasurementID.ConvertToInt32()));
                                        }
                                    
                                }



                                GlucoseMeasurementRepository objGlucoseMeasurementRepository = new GlucoseMeasurementRepository();
                                //insert into GlucoseMeasurementHistory
                                List<GlucoseMeasurement> glucoseMeasurementList = new List<GlucoseMeasurement>();
                                glucoseMeasurementList = objGlucoseMeasurementRepository.GetAllGlucoseMeasurementByPatientId(patient.PatientID);
                                
                                if (glucoseMeasurementList != null && glucoseMeasurementList.Count > 0)
                                {
                                    
                                        foreach (GlucoseMeasurement glucoseMeasurement in glucoseMeasurementList)
                                        {
                                            objGlucoseMeasurementRepository.InsertGlucoseMeasurementHistory(objGlucoseMeasurementRepository.GetGlucoseMeasurementById(glucoseMeasurement.GlucoseMeasurementID, patient.PatientID));
                                        }
                                    
                                }


                                //Insert into Medication
                                List<Medication> medicationList = new List<Medication>();
                                MedicationRepository objMedicationRepository = new MedicationRepository();
                                medicationList = objMedicationRepository.SelectMedicationByPatientId(patient.PatientID.ConvertToInt32());
                                if (medicationList != null && medicationList.Count > 0)
                                {
                                   
                                        foreach (Medication medication in medicationList)
                                        {
                                            objMedicationRepository.InsertMedicationHistory(objMedicationRepository.SelectMedicationByIdForHistory(medication.MedicationId));
                                        }
                                    
                                }


                                //Insert into MeasurementMedicationRef
                                List<MeasurementMedicationRef> measMedList = new List<MeasurementMedicationRef>();
                                measMedList = objMedicationRepository.GetSelectedMeasurementMedicationRefByPatientID(patient.PatientID.ConvertToInt32());
                                if (measMedList != null && measMedList.Count > 0)
                                {

                                    foreach (MeasurementMedicationRef measMed in measMedList)
                                    {
                                        objMedicationRepository.InsertMeasurementMedicationRefHistory(objMedicationRepository.GetSelectedMedicinesByMedictationRefId(measMed.MeasurementMedicationRefId));
                                    }

                                }

                                //Insert into ASMeasurementsHistory
                                List<ASMeasurements> asMeasurementsList = new List<ASMeasurements>();
                                ASMeasurementRepository objASMeasurementsRepository = new ASMeasurementRepository();
                                asMeasurementsList = objASMeasurementsRepository.GetASMeasurementByPatientID(patient.PatientID.ConvertToInt32());
                                if (asMeasurementsList != null && asMeasurementsList.Count > 0)
                                {
                                    
                                        foreach (ASMeasurements asMeasurements in asMeasurementsList)
                                        {
                                            objASMeasurementsRepository.InsertIntoASMeasurementsHistory(objASMeasurementsRepository.SelectASMeasurementsById(asMeasurements.ASMeasurementId));
                                        }
                                    
                                }


                                List<ASMeasurementDetails> asMeasurementsDetailList = new List<ASMeasurementDetails>();
                                asMeasurementsDetailList = objASMeasurementsRepository.GetAllMeasurementsByPatientID(patient.PatientID.ConvertToInt32());
                                if (asMeasurementsDetailList != null && asMeasurementsDetailList.Count > 0)
                                {
                                    
                                        foreach (ASMeasurementDetails asMeasurementsDetail in asMeasurementsDetailList)
                                        {
                                            objASMeasurementsRepository.InsetASMeasurementDetailHistory(objASMeasurementsRepository.SelectASMeasurementsDetailsById(asMeasurementsDetail.ASMeasurementDetailID));
                                        }
                                    
                                }

                            }

                            // Called once with the full patientList and true after the loop, so
                            // patients are flagged together rather than one by one as each
                            // finishes.
                            objUserRepository.UpdatePatientForSyncQueue(patientList, true);

                        }

                } 
                catch (Exception ex)
                {
                    //Log Exception
                    HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                }

        }

        /// <summary>
        /// This method is used to delete syncqueued data of online users not yet marked as queued
        /// </summary>
        public void DeleteSyncQueueForOnlineUser()
        {
            // Online patients not yet flagged have all their queue rows deleted and are then
            // flagged through UpdatePatientForSyncQueue with true. An exception is logged and
            // skips any remaining work.
            try
            {
                UserRepository objUserRepository = new UserRepository();
                List<Patient> onlinePatientList = new List<Patient>();
                onlinePatientList = objUserRepository.SelectOnlinePatientForSyncQueue();
                if (onlinePatientList != null && onlinePatientList.Count > 0)
                {
                    // Patients already flagged (IsInsertedInSyncQueue true) are dropped here, so
                    // their queue rows are left in place.
                    onlinePatientList = onlinePatientList.Where(P => (P.IsInsertedInSyncQueue ?? false) == false).ToList();
                    if (onlinePatientList != null && onlinePatientList.Count > 0)
                    {
                        foreach (Patient patient in onlinePatientList)
                        {
                            // DeletefromSynchronizationQueueTableByPatientID catches and logs its
                            // own exceptions, so one failed delete neither stops this loop nor
                            // prevents the flagging that follows.
                            DeletefromSynchronizationQueueTableByPatientID(patient.PatientID);
                        }
                        // Flagging runs after every delete has been attempted, for the whole
                        // filtered list at once.
                        objUserRepository.UpdatePatientForSyncQueue(onlinePatientList, true);
                    }
                }
            }
            catch (Exception ex)
            {
                //Log Exception
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
            }

        }

        /// <summary>
        /// This method is used to check syncqueued table has data or not for online users.
        /// </summary>
        /// <returns>bool</returns>
        public bool IsAnyOnlineUserhaveSynchronizationQueuedata()
        {
            try
            {
                
                // Returns true when at least one SynchronizationQueue row belongs to a user id
                // from SelectOnlineUser. With no online users, no query is run and the answer is
                // false.
                bool result = false;
                List<int> OnlineUserlist = new List<int>();
                UserRepository userRepository = new UserRepository();
                OnlineUserlist = userRepository.SelectOnlineUser();
                if (OnlineUserlist != null && OnlineUserlist.Count>0)
                {
                    ConnectionClass oConnetionClass = new ConnectionClass();
                    StringBuilder stbQuery = new StringBuilder();
                    stbQuery.Append("Select * from  SynchronizationQueue");
                    string onlineUser = "";
                    // Builds a comma-separated id list. For example, ids 4 and 9 become 4, and 9,
                    // in turn, leaving 4,9, after the loop.
                    foreach (int userId in OnlineUserlist)
                    {
                        onlineUser = onlineUser + userId.ConvertToInt32().ToString()+",";
                    }
                    // Removes the trailing comma left by the loop. The list is non-empty here, so
                    // at least one id remains and the query reads: where UserId in (4,9 ).
                    if (onlineUser.EndsWith(","))
                        onlineUser = onlineUser.Remove(onlineUser.LastIndexOf(','));
                    stbQuery.Append(" where  UserId in (" + onlineUser + " ) ");
                    DataSet ds = oConnetionClass.ExecuteQuery(stbQuery.ToString());
                    if (ds != null && ds.Tables[0].Rows.Count > 0)
                    {
                        result = true;
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                //Log Exception
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return false;
            }
        }

        /// <summary>
        /// This method is used to delete records from 'SynchronizationQueue'
        /// </summary>
        /// <returns>int</returns>
        public int DeleteSynchronizationQueueTable(int patientId = 0)
        {
            // A patientId of 0 or less, the default, deletes every row in SynchronizationQueue. A
            // positive id deletes only that user's rows through a one-element IN list. Returns
            // ExecuteNonQuery's result, or 0 after a logged exception.
            try
            {
                ConnectionClass oConnectionClass = new ConnectionClass();
                string sqlString = "DELETE FROM SynchronizationQueue ";
                // With a positive id, the effect matches
                // DeletefromSynchronizationQueueTableByPatientID. Calling with no argument clears
                // the queue for every user.
                if (patientId > 0)
                    sqlString += " where  UserId in (" + patientId + " ) ";
                return oConnectionClass.ExecuteNonQuery(sqlString.ToString());
            }
            catch (Exception ex)
            {
                //Log Exception
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }
    }

    

}
