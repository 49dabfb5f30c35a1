/*
 * Merges a batch of scale measurements into the ScaleMeasurement table and queues single records
 * for synchronization. The batch method first maps each measurement's device name to a scale
 * device id. It then matches each item against existing rows, first by Source and then by
 * identical content, and the GlobalTime comparison decides whether to insert, update or skip it.
 * Insert and update statements are collected in two lists and run only after the whole loop,
 * inserts first. The three history methods serialize one record to JSON and queue it under a table
 * name, and the lookup method reads one ScaleDeviceProfileInfo row.
 */
using MilaBex.Core;
using MilaBex.Core.Entity;
using Devices = MilaBex.Core.Entity.Devices;
using static MilaBex.Core.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace MilaBex.Data
{
    public partial class ScaleMeasurementRepository
    {
        #region Public Function


        /// <summary>
        /// To insert update sync data for scale
        /// </summary>
        /// <param name="scalemeasurementData">list data</param>
        /// <returns>list of response</returns>
        public List<int> InsertUpdateSyncResponceforscale(List<ScaleMeasurement> scalemeasurementData)
        {
            // Holds 1 for each queued insert or update and gets a single -1 if anything throws.
            // Skipped items add nothing, so its length can be shorter than the input list.
            List<int> responce = new List<int>();
            // The statements are collected here rather than run at once. Because of that, the
            // duplicate checks for later items in the same batch cannot see rows queued for
            // earlier items.
            List<string> _sqlInsertList = new List<string>();
            List<string> _sqlUpdateList = new List<string>();
            ConnectionClass oConnection = new ConnectionClass();
            UserRepository repository = new UserRepository();          

            // Only devices whose DeviceClassId equals the Scale device class are candidates for
            // the name lookup below.
            List<Devices> devicesDetail = repository.GetAllDevices().Where(t => t.DeviceClassId == (int?) DeviceClassType.Scale).ToList();          
            foreach (ScaleMeasurement measurement in scalemeasurementData)
            {
                // Measurements without a DeviceName keep whatever DeviceId they already carry.
                if (measurement.DeviceName != null)
                {
                    // If no scale device has this exact name, FirstOrDefault gives the default
                    // value of DeviceId, which then goes into the INSERT or UPDATE.
                    measurement.DeviceId = devicesDetail.Where(t => t.DeviceName == measurement.DeviceName).Select(c => c.DeviceId).FirstOrDefault();
                }
            }
            try
            {
                foreach (ScaleMeasurement scaleMeasurementData in scalemeasurementData)
                {
                    // A new connection object is created for each item. The one left after the
                    // last iteration runs the queued lists.
                    oConnection = new ConnectionClass();
                    // Matching by Source is scoped to the currently selected patient in
                    // GeneralDeclaration, not to the item's own PatientId. A null Source throws
                    // here, and the catch turns that into -1.
                    string queryTmp = "select * from ScaleMeasurement where Source = '" + EscapeSqlLiteral(scaleMeasurementData.Source.ToString()) + "' AND PatientID = "+ GeneralDeclaration.currentSelectedPatientId;
                    DataTable dtTmp = new DataTable();
                    dtTmp = oConnection.ExecuteQuery(queryTmp).Tables[0];
                    // No row has this Source, so the code next looks for an existing row with the
                    // same content before deciding whether to insert.
                    if (dtTmp == null || dtTmp.Rows.Count == 0)
                    {
                        StringBuilder query = new StringBuilder();

                        query.Append("Select * from ScaleMeasurement where ");
                        query.Append(" PatientId = " + scaleMeasurementData.PatientId + " And ");
                        // Dates are compared as yyyyMMdd text, so only the calendar day must
                        // match, whatever the stored time part.
                        query.Append(" Format(MeasurementDate,'yyyyMMdd') = '" + scaleMeasurementData.MeasurementDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' And ");
                        query.Append(" Format(MeasurementTime,'hh:nn:ss') = '" + scaleMeasurementData.MeasurementTimeWithDate.ToString("HH:mm:ss", GeneralDeclaration.UserMachineCultureInfo) + "' And ");
                        // The weights use englishCultureInfo so the number is written with a dot
                        // as a plain numeric literal. WeightKg and WeightPound must have values,
                        // or Value throws and the batch returns -1.
                        query.Append(" WeightKg = " + scaleMeasurementData.WeightKg.Value.ToString(GeneralDeclaration.englishCultureInfo) + " And ");
                        query.Append(" WeightPound = " + scaleMeasurementData.WeightPound.Value.ToString(GeneralDeclaration.englishCultureInfo) + " And ");
                        // A missing body-fat value must match a NULL column. Comparing with "=
                        // null" would never match.
                        if (scaleMeasurementData.BodyFatPct.HasValue)
                            query.Append(" BodyFatPct = " + scaleMeasurementData.BodyFatPct.Value.ToString(GeneralDeclaration.englishCultureInfo) + " And ");
                        else
                            query.Append(" BodyFatPct is null AND ");
                        // Rows that are already marked deleted are not treated as duplicates.
                        query.Append(" IsDeleted = false ");

                        DataSet ds = new DataSet();
                        ds = oConnection.ExecuteQuery(query.ToString());
                        // A content duplicate exists but its GlobalTime is older than the incoming
                        // one. For example, stored 10:00 and incoming 10:05 means the old row is
                        // removed and the new one inserted below. If the incoming GlobalTime is
                        // null, the lifted < comparison is false and nothing is removed.
                        if (ds != null && ds.Tables[0].Rows.Count > 0 && Convert.ToDateTime(ds.Tables[0].Rows[0]["GlobalTime"]) < scaleMeasurementData.GlobalTime)
                        {
                            List<ScaleMeasurement> list = (new List<ScaleMeasurement>()
                            {
                                new ScaleMeasurement()
                                {
                                    // Only the id and a freshly built UpdatedSource are filled in.
                                    // UpdatedSource combines the PC prefix, the release version,
                                    // the current patient's device id and the stored row's Source.
                                    ScaleMeasurementID = Convert.ToInt32(ds.Tables[0].Rows[0]["ScaleMeasurementID"]),
                                    UpdatedSource=GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, Convert.ToString(ds.Tables[0].Rows[0]["Source"]))
                                }

                            });
                            DeleteScaleMeasurementList(list);

                        }

                        // Inserts when there is no content duplicate, or when the duplicate was
                        // just replaced by the branch above. A duplicate with an equal or newer
                        // GlobalTime makes this item a no-op.
                        if (ds == null || ds.Tables[0].Rows.Count == 0 || Convert.ToDateTime(ds.Tables[0].Rows[0]["GlobalTime"]) < scaleMeasurementData.GlobalTime)
                        {
                            StringBuilder insertquery = new StringBuilder();

                            // Each following Append writes one value in the same order as this
                            // column list. Adding or moving a column means changing both places
                            // together.
                            insertquery.Append("Insert Into ScaleMeasurement(PatientId,MeasurementDate,MeasurementTime,WeightKg,WeightPound,BodyFatPct,BodyFatPctUpper,BodyFatPctLower,WaterPct,MusclePct,MusclePctUpper,MusclePctLower,BoneMassKg,BoneMassPound,BMI,BMRKCal,AMRKCal,ActivityGrade,WaistCircumferenceCm,HipCircumferenceCm,WHR,Comment,IncludeInGraph,StressLevel,IsAddedManually,IsUpdatedManually,DeviceId,CreatedDate,UpdatedDate,DeletedDate,RevisionCount,IsDeleted,IsNewRecord,[Source],[UpdatedSource],Impedance,GlobalTime) ");
                            insertquery.Append("values( ");
                            insertquery.Append(scaleMeasurementData.PatientId + ", ");
                            insertquery.Append("'" + scaleMeasurementData.MeasurementDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            // DateTime.MinValue marks a measurement without a time, which is
                            // stored as NULL.
                            if (scaleMeasurementData.MeasurementTimeWithDate.Equals(DateTime.MinValue))
                                insertquery.Append("Null, ");
                            else
                                insertquery.Append("'" + scaleMeasurementData.MeasurementTimeWithDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            // In the INSERT and UPDATE, numbers are written as quoted text in the
                            // user's machine culture. This differs from the englishCultureInfo
                            // numerals used in the lookup query.
                            insertquery.Append("'" + scaleMeasurementData.WeightKg.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            insertquery.Append("'" + scaleMeasurementData.WeightPound.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            // Each optional metric becomes SQL Null when it has no value, and
                            // otherwise becomes a quoted, culture-formatted string followed by a
                            // comma.
                            insertquery.Append((!scaleMeasurementData.BodyFatPct.HasValue ? "Null," : "'" + (scaleMeasurementData.BodyFatPct.Value.ToString(GeneralDeclaration.UserMachineCultureInfo)) + "',"));
                            insertquery.Append((!scaleMeasurementData.BodyFatPctUpper.HasValue ? "Null," : "'" + (scaleMeasurementData.BodyFatPctUpper.Value.ToString(GeneralDeclaration.UserMachineCultureInfo)) + "',"));
                            insertquery.Append((!scaleMeasurementData.BodyFatPctLower.HasValue ? "Null," : "'" + (scaleMeasurementData.BodyFatPctLower.Value.ToString(GeneralDeclaration.UserMachineCultureInfo)) + "',"));
                            insertquery.Append((!scaleMeasurementData.WaterPct.HasValue ? "Null," : "'" + (scaleMeasurementData.WaterPct.Value.ToString(GeneralDeclaration.UserMachineCultureInfo)) + "',"));
                            insertquery.Append((!scaleMeasurementData.MusclePct.HasValue ? "Null," : "'" + (scaleMeasurementData.MusclePct.Value.ToString(GeneralDeclaration.UserMachineCultureInfo)) + "',"));
                            insertquery.Append((!scaleMeasurementData.MusclePctUpper.HasValue ? "Null," : "'" + (scaleMeasurementData.MusclePctUpper.Value.ToString(GeneralDeclaration.UserMachineCultureInfo)) + "',"));
                            insertquery.Append((!scaleMeasurementData.MusclePctLower.HasValue ? "Null," : "'" + (scaleMeasurementData.MusclePctLower.Value.ToString(GeneralDeclaration.UserMachineCultureInfo)) + "',"));
                            insertquery.Append((!scaleMeasurementData.BoneMassKg.HasValue ? "Null," : "'" + (scaleMeasurementData.BoneMassKg.Value.ToString(GeneralDeclaration.UserMachineCultureInfo)) + "',"));
                            insertquery.Append((!scaleMeasurementData.BoneMassPound.HasValue ? "Null," : "'" + (scaleMeasurementData.BoneMassPound.Value.ToString(GeneralDeclaration.UserMachineCultureInfo)) + "',"));
                            insertquery.Append((!scaleMeasurementData.BMI.HasValue ? "Null," : "'" + (scaleMeasurementData.BMI.Value.ToString(GeneralDeclaration.UserMachineCultureInfo)) + "',"));
                            insertquery.Append(scaleMeasurementData.BMRKCal + ",");
                            insertquery.Append(scaleMeasurementData.AMRKCal + ",");
                            insertquery.Append(scaleMeasurementData.ActivityGrade + ",");
                            insertquery.Append((!scaleMeasurementData.WaistCircumferenceCm.HasValue ? "Null," : "'" + (scaleMeasurementData.WaistCircumferenceCm.Value.ToString(GeneralDeclaration.UserMachineCultureInfo)) + "',"));
                            insertquery.Append((!scaleMeasurementData.HipCircumferenceCm.HasValue ? "Null," : "'" + (scaleMeasurementData.HipCircumferenceCm.Value.ToString(GeneralDeclaration.UserMachineCultureInfo)) + "',"));
                            insertquery.Append((!scaleMeasurementData.WHR.HasValue ? "Null," : "'" + (scaleMeasurementData.WHR.Value.ToString(GeneralDeclaration.UserMachineCultureInfo)) + "',"));
                            // A null comment is stored as an empty string, not NULL. Single quotes
                            // are doubled so the text stays inside the literal.
                            insertquery.Append("'" + (scaleMeasurementData.Comment == null ? string.Empty : scaleMeasurementData.Comment.Replace("'", "''")).ToString() + "', ");
                            insertquery.Append(scaleMeasurementData.IncludeInGraph + ", ");
                            insertquery.Append(scaleMeasurementData.StressLevel + ", ");
                            insertquery.Append(scaleMeasurementData.IsAddedManually + ", ");
                            insertquery.Append(scaleMeasurementData.IsUpdatedManually + ",");
                            insertquery.Append(scaleMeasurementData.DeviceId + ",  ");
                            // CreatedDate must have a value, or Value throws and the batch ends
                            // with -1.
                            insertquery.Append("'" + scaleMeasurementData.CreatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            if (scaleMeasurementData.UpdatedDate == null)
                                insertquery.Append("NULL,");
                            else
                                insertquery.Append("'" + scaleMeasurementData.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            if (scaleMeasurementData.DeletedDate == null)
                                insertquery.Append("Null, ");
                            else
                                insertquery.Append("'" + scaleMeasurementData.DeletedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', "); //DeletedDate
                            // RevisionCount is inserted, but the Revision column is set only by
                            // the UPDATE path below.
                            insertquery.Append(scaleMeasurementData.RevisionCount.ToString() + ", "); //RevisionCount
                            insertquery.Append(scaleMeasurementData.IsDeleted + ",");
                            insertquery.Append(scaleMeasurementData.IsNewRecord + ",");
                            insertquery.Append("'" + EscapeSqlLiteral(scaleMeasurementData.Source) + "',");
                            insertquery.Append("'" + EscapeSqlLiteral(scaleMeasurementData.UpdatedSource) + "',");
                            // Both a null and a zero impedance are stored as NULL. For example, 0
                            // gives "Null," and 512 gives "512,".
                            insertquery.Append((scaleMeasurementData.Impedance != null && scaleMeasurementData.Impedance != 0 ? scaleMeasurementData.Impedance.ToString() : "Null") + ",");
                            insertquery.Append((scaleMeasurementData.GlobalTime != null ? "'" + scaleMeasurementData.GlobalTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "'" : "Null") + ")");

                            _sqlInsertList.Add(insertquery.ToString());
                            // Recorded as soon as the statement is queued. The statement has not
                            // run yet at this point.
                            responce.Add(1);
                        }

                    }
                    else if (Convert.ToDateTime(dtTmp.Rows[0]["GlobalTime"]) < scaleMeasurementData.GlobalTime)
                    {
                        StringBuilder query = new StringBuilder();

                        // Rewrites every column except PatientId and Source, and also sets
                        // Revision, which the INSERT does not write.
                        query.Append("Update scaleMeasurement set ");
                        query.Append(" MeasurementDate ='" + scaleMeasurementData.MeasurementDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                        if (scaleMeasurementData.MeasurementTimeWithDate.Equals(DateTime.MinValue))
                            query.Append("MeasurementTime = Null, ");
                        else
                            query.Append(" MeasurementTime ='" + scaleMeasurementData.MeasurementTimeWithDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                        query.Append(" WeightKg ='" + scaleMeasurementData.WeightKg.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                        query.Append(" WeightPound ='" + scaleMeasurementData.WeightPound.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                        query.Append(" BodyFatPct = " + (!scaleMeasurementData.BodyFatPct.HasValue ? "Null," : "'" + scaleMeasurementData.BodyFatPct.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', "));
                        query.Append(" BodyFatPctUpper = " + (!scaleMeasurementData.BodyFatPctUpper.HasValue ? "Null," : "'" + scaleMeasurementData.BodyFatPctUpper.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', "));
                        query.Append(" BodyFatPctLower = " + (!scaleMeasurementData.BodyFatPctLower.HasValue ? "Null," : "'" + scaleMeasurementData.BodyFatPctLower.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', "));
                        query.Append(" WaterPct = " + (!scaleMeasurementData.WaterPct.HasValue ? "Null," : "'" + scaleMeasurementData.WaterPct.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', "));
                        query.Append(" MusclePct = " + (!scaleMeasurementData.MusclePct.HasValue ? "Null," : "'" + scaleMeasurementData.MusclePct.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', "));
                        query.Append(" MusclePctUpper = " + (!scaleMeasurementData.MusclePctUpper.HasValue ? "Null," : "'" + scaleMeasurementData.MusclePctUpper.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', "));
                        query.Append(" MusclePctLower = " + (!scaleMeasurementData.MusclePctLower.HasValue ? "Null," : "'" + scaleMeasurementData.MusclePctLower.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', "));
                        query.Append(" BoneMassKg = " + (!scaleMeasurementData.BoneMassKg.HasValue ? "Null," : "'" + scaleMeasurementData.BoneMassKg.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', "));
                        query.Append(" BoneMassPound = " + (!scaleMeasurementData.BoneMassPound.HasValue ? "Null," : "'" + scaleMeasurementData.BoneMassPound.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', "));
                        query.Append(" BMI = " + (!scaleMeasurementData.BMI.HasValue ? "Null," : "'" + scaleMeasurementData.BMI.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', "));
                        query.Append(" BMRKCal=" + scaleMeasurementData.BMRKCal + ",");
                        query.Append(" AMRKCal=" + scaleMeasurementData.AMRKCal + ",");
                        query.Append(" ActivityGrade=" + scaleMeasurementData.ActivityGrade + ",");
                        query.Append(" WaistCircumferenceCm = " + (!scaleMeasurementData.WaistCircumferenceCm.HasValue ? "Null," : "'" + scaleMeasurementData.WaistCircumferenceCm.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', "));
                        query.Append(" HipCircumferenceCm = " + (!scaleMeasurementData.HipCircumferenceCm.HasValue ? "Null," : "'" + scaleMeasurementData.HipCircumferenceCm.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', "));
                        query.Append(" WHR =  " + (!scaleMeasurementData.WHR.HasValue ? "Null," : "'" + scaleMeasurementData.WHR.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', "));
                        query.Append(" Comment = " + "'" + (scaleMeasurementData.Comment == null ? string.Empty : scaleMeasurementData.Comment.Replace("'", "''")).ToString() + "', ");
                        query.Append(" IncludeInGraph=" + scaleMeasurementData.IncludeInGraph + ",");
                        query.Append(" StressLevel=" + scaleMeasurementData.StressLevel + ",");
                        query.Append(" IsAddedManually=" + scaleMeasurementData.IsAddedManually + ",");
                        query.Append(" IsUpdatedManually=" + scaleMeasurementData.IsUpdatedManually + ",");
                        query.Append(" DeviceId=" + scaleMeasurementData.DeviceId + ",");
                        query.Append(" CreatedDate='" + scaleMeasurementData.CreatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        if (scaleMeasurementData.UpdatedDate == null)
                            query.Append("UpdatedDate=Null,");
                        else
                            query.Append(" UpdatedDate='" + scaleMeasurementData.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        if (scaleMeasurementData.DeletedDate == null)
                            query.Append("DeletedDate =Null,");
                        else
                            query.Append("DeletedDate ='" + scaleMeasurementData.DeletedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        query.Append(" Revision=" + scaleMeasurementData.Revision + ",");
                        query.Append("RevisionCount =" + scaleMeasurementData.RevisionCount + ",");
                        query.Append(" IsDeleted = " + scaleMeasurementData.IsDeleted + ",");
                        // Updated rows are always marked as not new, whatever the incoming
                        // IsNewRecord says.
                        query.Append(" IsNewRecord = false,");
                        query.Append(" UpdatedSource = '" + EscapeSqlLiteral(scaleMeasurementData.UpdatedSource) + "',");
                        query.Append(" Impedance = " + (scaleMeasurementData.Impedance != null && scaleMeasurementData.Impedance != 0 ? scaleMeasurementData.Impedance.ToString() + ", " : "Null,"));
                        query.Append("GlobalTime = '" + (scaleMeasurementData.GlobalTime != null ? scaleMeasurementData.GlobalTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) : "Null,").ToString() + "'");
                        // The update targets rows by Source alone. Every row sharing that Source
                        // is rewritten, whichever patient it belongs to.
                        query.Append(" where Source = '" + EscapeSqlLiteral(scaleMeasurementData.Source.ToString()) + "' ");

                        _sqlUpdateList.Add(query.ToString());
                        responce.Add(1);
                    }
                }
                // Inserts run before updates, and both run only if the whole loop finished without
                // an exception.
                oConnection.ExecuteNonQueryList(_sqlInsertList);
                oConnection.ExecuteNonQueryList(_sqlUpdateList);
            }
            catch (Exception ex)
            {
                // The error is logged and -1 is appended after any 1s already collected, for
                // example [1, 1, -1]. Queued statements from before the failure are not executed.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                responce.Add(-1);
            }
            return responce;
        }




        /// <summary>
        ///  To insert update data for target weight
        /// </summary>
        /// <param name="userTargetWeight">data for target weight</param>
        /// <returns>sync value</returns>
        public int InsertUserTargetWeightHistory(UserTargetWeight userTargetWeight)
        {
            try
            {
                // A null argument queues nothing and returns 0, the same value the catch returns.
                if (userTargetWeight != null)
                {
                    // The whole target-weight record is serialized to JSON and queued under the
                    // UserTargetWeight table name with its patient as the user. The return value
                    // is whatever InsertSynchronizationQueue reports.
                    SynchronizationQueue syncData = new SynchronizationQueue();
                    syncData.TableName = MedicationTableList.UserTargetWeight.ToString();
                    syncData.UserId = userTargetWeight.PatientId;
                    syncData.RecordData = JsonConvert.SerializeObject(userTargetWeight);
                    return CommonRepository.InsertSynchronizationQueue(syncData);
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
        /// To insert update data for user Whr history
        /// </summary>
        /// <param name="userWHRManagement">data for whr</param>
        /// <returns>sync value</returns>
        public int InsertUserWHRHistory(UserWHRManagement userWHRManagement)
        {
            try
            {
                // Same pattern as the target-weight method: a null argument or an exception gives
                // 0.
                if (userWHRManagement != null)
                {
                    // Queues the serialized WHR record under the UserWHRManagement table name,
                    // keyed to its PatientId.
                    SynchronizationQueue syncData = new SynchronizationQueue();
                    syncData.TableName = MedicationTableList.UserWHRManagement.ToString();
                    syncData.UserId = userWHRManagement.PatientId;
                    syncData.RecordData = JsonConvert.SerializeObject(userWHRManagement);
                    return CommonRepository.InsertSynchronizationQueue(syncData);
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
        /// To insert update Scale measurement
        /// </summary>
        /// <param name="scaleMeasurement">data for measurement</param>
        /// <returns>sync value</returns>

        public int InsertScaleMeasurementHistory(ScaleMeasurement scaleMeasurement)
        {
            try
            {
                // Same queueing pattern again: null input or any exception returns 0 instead of
                // the queue result.
                if (scaleMeasurement != null)
                {
                    // The full measurement, including its Source and GlobalTime, goes into
                    // RecordData as JSON under the ScaleMeasurement table name.
                    SynchronizationQueue syncData = new SynchronizationQueue();
                    syncData.TableName = MedicationTableList.ScaleMeasurement.ToString();
                    syncData.UserId = scaleMeasurement.PatientId;
                    syncData.RecordData = JsonConvert.SerializeObject(scaleMeasurement);
                    return CommonRepository.InsertSynchronizationQueue(syncData);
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
        ///  To Get ScaleDeviceProfileInfo details by Id
        /// </summary>
        /// <param name="ID">ScaleDeviceProfileInfoId</param>
        /// <returns>profile details</returns>
        public UserDetailsFromDevice GetUserDetailsFromDeviceById(int ID)
        {
            try
            {
                // Uses the repository's shared oConnectionClass field rather than a local
                // connection, so this call replaces whatever instance that field held.
                oConnectionClass = new ConnectionClass();

                string UserProfileFromDevicesQuery = "select * from ScaleDeviceProfileInfo where  ScaleDeviceProfileInfoId = " + ID;

                DataTable dt = new DataTable();

                // Tables[0] holds the rows matching the id, which is expected to be zero or one
                // row.
                dt = oConnectionClass.ExecuteQuery(UserProfileFromDevicesQuery).Tables[0];

                // Returns null when no row matches, because FirstOrDefault on an empty sequence
                // gives null for this reference type.
                return (from data in dt.AsEnumerable()
                                                                  select new UserDetailsFromDevice
                                                                  {
                                                                      // Field<T> with a non-nullable T throws on a DB
                                                                      // NULL. A NULL in any of these columns therefore
                                                                      // makes the method log the error and return null.
                                                                      ScaleDeviceProfileInfoId = data.Field<int>("ScaleDeviceProfileInfoId"),
                                                                      UserID = data.Field<int>("PatientID"),
                                                                      Height = data.Field<decimal>("HeightCm"),
                                                                      Birthday = data.Field<DateTime>("DOB"),
                                                                      Gender = data.Field<Int16>("Gender"),
                                                                      ActivityLevel = data.Field<int>("ActivityLevel"),
                                                                      TargetWeight = data.Field<decimal>("TargetWeight"),
                                                                      CreatedDate = data.Field<DateTime>("CreatedDate")
                                                                  }).FirstOrDefault<UserDetailsFromDevice>();
            }
            catch (Exception ex)
            {
                // Query or conversion errors are logged and reported to the caller only as a null
                // result.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        #endregion Public Function

        #region Private Function

        /// <summary>
        /// Doubles single quotes so a value can be placed inside a SQL string literal
        /// </summary>
        /// <param name="value">value to escape</param>
        /// <returns>escaped text</returns>
        private static string EscapeSqlLiteral(object value)
        {
            // Convert.ToString turns a null object into an empty string before the quotes are
            // doubled. For example, O'Brien becomes O''Brien, which the callers wrap in single
            // quotes.
            return Convert.ToString(value).Replace("'", "''");
        }

        #endregion Private Function
    }
}
