/*
 * Reads a patient's scale measurement history for synchronization and merges incoming WHR records
 * into the local UserWHRManagement table. The read path loads every history row for the patient
 * and labels each row with the name of its scale-class device. The merge path matches each
 * incoming record by Source, or else by patient, date and minute. It keeps whichever copy has the
 * later GlobalTime. Some statements run at once and the rest are queued. Both methods build their
 * SQL by concatenating values, and EscapeSqlLiteral doubles the quotes in the string values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using MilaBex.Core;
using MilaBex.Core.Entity;

namespace MilaBex.Data
{
    public partial class ScaleMeasurementRepository
    {
        
        #region Sync Selection get 
        /// <summary>
        /// To Select the ScaemMeasurement for Sync
        /// </summary>
        public List<ScaleMeasurement> Selectscalemeasurementsforsynchronization(int patientId)
        {
            // The device list is fetched outside the try block, so a failure here reaches the
            // caller instead of being logged. Only scale-class devices are kept for the name
            // lookup below.
            UserRepository UserRep = new UserRepository();
            var deviceList = UserRep.GetAllDevices().Where(t => t.DeviceClassId == (int)Enums.DeviceClassType.Scale).ToList();
            try
            {
                ConnectionClass connection = new ConnectionClass();
                // There is no IsDeleted filter, so soft-deleted history rows are returned too.
                string query = "SELECT * FROM ScaleMeasurement_History where PatientId= " + patientId;
                DataTable dr = connection.ExecuteQuery(query).Tables[0];
                // Columns read as non-nullable int, bool or DateTime throw on a database NULL. The
                // catch below then turns that into a null result. A NULL MeasurementTime becomes
                // DateTime.MinValue in both MeasurementTime and MeasurementTimeWithDate.
                List<ScaleMeasurement> Sync = dr.AsEnumerable().Select(data => new ScaleMeasurement
                {
                    ScaleMeasurementID = data.Field<int>("ScaleMeasurementID"),
                    PatientId = data.Field<int>("PatientId"),
                    MeasurementDate = data.Field<DateTime>("MeasurementDate"),
                    MeasurementTime = data.Field<DateTime?>("MeasurementTime") != null ? data.Field<DateTime>("MeasurementTime") : DateTime.MinValue,
                    MeasurementTimeWithDate = data.Field<DateTime?>("MeasurementTime") != null ? data.Field<DateTime>("MeasurementTime") : DateTime.MinValue,
                    WeightKg = HelperMethods.ConvertToDecimal(data.Field<decimal?>("WeightKg")),
                    WeightPound = HelperMethods.ConvertToDecimal(data.Field<decimal?>("WeightPound")),
                    BodyFatPct = data.Field<decimal?>("BodyFatPct"),
                    BodyFatPctUpper = data.Field<decimal?>("BodyFatPctUpper"),
                    BodyFatPctLower = data.Field<decimal?>("BodyFatPctLower"),
                    WaterPct = data.Field<decimal?>("WaterPct"),
                    MusclePct = data.Field<decimal?>("MusclePct"),
                    MusclePctUpper = data.Field<decimal?>("MusclePctUpper"),
                    MusclePctLower = data.Field<decimal?>("MusclePctLower"),
                    BoneMassKg = HelperMethods.ConvertToDecimal(data.Field<decimal?>("BoneMassKg")),
                    BoneMassPound = HelperMethods.ConvertToDecimal(data.Field<decimal?>("BoneMassPound")),
                    BMI = data.Field<decimal?>("BMI"),
                    BMRKCal = data.Field<int>("BMRKCal"),
                    AMRKCal = data.Field<int>("AMRKCal"),
                    ActivityGrade = data.Field<int>("ActivityGrade"),
                    Comment = data.Field<string>("Comment"),
                    GlobalTime = data.Field<DateTime?>("GlobalTime"),
                    IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                    StressLevel = data.Field<int>("StressLevel"),
                    IsAddedManually = data.Field<bool>("IsAddedManually"),
                    IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                    DeviceId = data.Field<int>("DeviceId"),
                    Revision = data.Field<int>("Revision"),
                    CreatedDate = data.Field<DateTime>("CreatedDate"),
                    UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                    DeletedDate = data.Field<DateTime?>("DeletedDate"),
                    IsNewRecord = data.Field<bool>("IsNewRecord"),
                    IsDeleted = data.Field<bool>("IsDeleted"),
                    Source = data.Field<string>("Source"),
                    Impedance = HelperMethods.ConvertToInt(data.Field<int?>("Impedance"))
                }).ToList();
                foreach (var item in Sync)
                {
                    // DeviceName stays null when the DeviceId matches no scale-class device. If
                    // several devices share the id, the first one wins.
                    item.DeviceName = deviceList.Where(t => t.DeviceId == item.DeviceId).Select(t => t.DeviceName).FirstOrDefault();
                }
                return Sync;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // Failure returns null, while a patient with no rows gets an empty list, so
                // callers must tell the two apart.
                return null;
            }   
        }
        #endregion

        #region Sync with server sqlce at insert,update
        /// <summary>
        /// Sync with server sqlce at insert,update
        /// </summary>
        public List<int> InsertUpdateSyncResponceforWHR(List<UserWHRManagement> userWHRData)
        {
            // One 1 is added for each record that is inserted or updated. Records that are skipped
            // add nothing, and a failure appends -1.
            List<int> returnValue = new List<int>();
            List<string> insertList = new List<string>();
            List<string> UpdateList = new List<string>();
            ConnectionClass connection = new ConnectionClass();
            try
            {
                #region Insert update to local

                foreach (UserWHRManagement userWhrItem in userWHRData)
                {
                    // A fresh connection object is created for each record. The batched lists at
                    // the end run on the last one created.
                    connection = new ConnectionClass();
                    // The existence check is scoped to
                    // GeneralDeclaration.currentSelectedPatientId, while the statements built
                    // below use the record's own PatientId.
                    string QrySlct = "select * from UserWHRManagement where Source = '" + EscapeSqlLiteral(userWhrItem.Source.ToString()) + "' AND PatientID = " + GeneralDeclaration.currentSelectedPatientId;
                    DataTable Dtsource = new DataTable();
                    Dtsource = connection.ExecuteQuery(QrySlct).Tables[0];
                    // No row carries this Source yet, so the code falls back to looking for a live
                    // row with the same patient, date and time.
                    if (Dtsource == null || Dtsource.Rows.Count == 0)
                    {
                        StringBuilder str = new StringBuilder();

                        #region To Get The History and Delete The record from the Main table
                        str.Append("Select * from UserWHRManagement where ");
                        str.Append(" PatientId = " + userWhrItem.PatientId + " And ");                     
                        // The date is compared as yyyyMMdd text and the time only to the minute. A
                        // stored 14:07:02 therefore matches an incoming 14:07:45.
                        str.Append(" Format(MeasurementDate,'yyyyMMdd') = '" + userWhrItem.MeasurementDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' And ");
                        str.Append(" Format(MeasurementTime,'hh:nn') = '" + userWhrItem.MeasurementTimeWithDate.Value.ToString("HH:mm", GeneralDeclaration.UserMachineCultureInfo) + "' And ");
                        str.Append(" IsDeleted = false ");
                        DataSet ds = new DataSet();
                        ds = connection.ExecuteQuery(str.ToString());
                        // Only the first matching row is looked at. It is deleted only when its
                        // GlobalTime is strictly older than the incoming one. The delete runs at
                        // once rather than with the batched statements, so its replacement insert
                        // is run at once as well.
                        bool replaced = false;
                        if (ds != null && ds.Tables[0].Rows.Count > 0 && Convert.ToDateTime(ds.Tables[0].Rows[0]["GlobalTime"]) < userWhrItem.GlobalTime)
                        {
                            List<UserWHRManagement> hist = new List<UserWHRManagement>();
                            hist.Add(new UserWHRManagement()
                            {
                                UserWHRId = Convert.ToInt32(ds.Tables[0].Rows[0]["UserWHRId"]),
                                UpdatedSource = GeneralMethods.UpdateSource(Enums.SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, Convert.ToString(ds.Tables[0].Rows[0]["Source"]))
                            });
                            // The replaced row's UpdatedSource is built from the PC prefix, the
                            // release version, the current patient's device and the row's stored
                            // Source.
                            DeleteUserWHRList(hist);
                            replaced = true;
                        }
                        #endregion 

                        // This repeats the test used for the delete. A record is inserted when
                        // there is no match, or when the first match is strictly older. If a match
                        // has the same GlobalTime (for example, both at 10:00) or a newer one, the
                        // record is dropped and nothing is added to returnValue.
                        if (ds == null || ds.Tables[0].Rows.Count == 0 || (ds.Tables[0].Rows.Count != 0 && Convert.ToDateTime(ds.Tables[0].Rows[0]["GlobalTime"]) < userWhrItem.GlobalTime))
                        {
                            StringBuilder insertQuery = new StringBuilder();
                            insertQuery.Append("Insert Into UserWHRManagement(MeasurementDate,MeasurementTime,WaistCircumferenceCm,HipCircumferenceCm,WaistCircumferenceInch,HipCircumferenceInch,WHR,PatientId,Comment,CreatedDate,UpdatedDate,DeletedDate,IsDeleted,Revision,RevisionCount,GlobalTime,[Source],[UpdatedSource],IsNewRecord) ");
                            insertQuery.Append("values( ");
                            // Dates and numbers are written as quoted strings formatted in the
                            // user's machine culture, so the database has to parse them in that
                            // same culture.
                            insertQuery.Append("'" + userWhrItem.MeasurementDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            insertQuery.Append("'" + userWhrItem.MeasurementTimeWithDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            insertQuery.Append("'" + userWhrItem.WaistCircumferenceCm.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            insertQuery.Append("'" + userWhrItem.HipCircumferenceCm.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            insertQuery.Append("'" + userWhrItem.WaistCircumferenceInches.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            insertQuery.Append("'" + userWhrItem.HipCircumferenceInches.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            insertQuery.Append("'" + userWhrItem.WHR.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            insertQuery.Append(userWhrItem.PatientId + ", ");
                            // A null Comment is written as NULL. Otherwise its single quotes are
                            // doubled before it is embedded.
                            if (userWhrItem.Comment == null) insertQuery.Append("NULL,");
                            else insertQuery.Append("'" + EscapeSqlLiteral(userWhrItem.Comment) + "',");
                            insertQuery.Append("'" + userWhrItem.CreatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            if (userWhrItem.UpdatedDate == null) insertQuery.Append("NULL,");
                            else insertQuery.Append("'" + userWhrItem.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            if (userWhrItem.DeletedDate == null) insertQuery.Append("NULL,");
                            else insertQuery.Append("'" + userWhrItem.DeletedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            // Concatenating a bool yields the text True or False.
                            insertQuery.Append(userWhrItem.IsDeleted + ",");
                            insertQuery.Append(userWhrItem.Revision + ",");
                            insertQuery.Append(userWhrItem.RevisionCount + ",");
                            insertQuery.Append("'" + userWhrItem.GlobalTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            insertQuery.Append("'" + EscapeSqlLiteral(userWhrItem.Source) + "',");
                            insertQuery.Append("'" + EscapeSqlLiteral(userWhrItem.UpdatedSource) + "',");
insertQuery.Append(userWhrItem.IsNewRecord + ")");

                            // The 1 is recorded before the statement runs, so a later failure
                            // leaves these 1s followed by -1.
                            returnValue.Add(1);
                            if (replaced) connection.ExecuteNonQueryList(new List<string> { insertQuery.ToString() });
                            else insertList.Add(insertQuery.ToString());
                        }
                    }
                    else if (Convert.ToDateTime(Dtsource.Rows[0]["GlobalTime"]) < userWhrItem.GlobalTime)
                    {
                        StringBuilder str = new StringBuilder();
                        str.Append("Update UserWHRManagement set ");
                        str.Append(" MeasurementDate = '" + userWhrItem.MeasurementDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                        str.Append(" MeasurementTime ='" + userWhrItem.MeasurementTimeWithDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                        str.Append(" WaistCircumferenceCm = '" + userWhrItem.WaistCircumferenceCm.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                        str.Append(" HipCircumferenceCm = '" + userWhrItem.HipCircumferenceCm.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                        str.Append(" WaistCircumferenceInch = '" + userWhrItem.WaistCircumferenceInches.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                        str.Append(" HipCircumferenceInch = '" + userWhrItem.HipCircumferenceInches.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                        str.Append(" WHR = '" + userWhrItem.WHR.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                        if (userWhrItem.Comment == null) str.Append(" Comment = NULL,");
                        else str.Append(" Comment = '" + EscapeSqlLiteral(userWhrItem.Comment.ToString(GeneralDeclaration.UserMachineCultureInfo)) + "', ");
                        str.Append(" CreatedDate = '" + userWhrItem.CreatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                        if (userWhrItem.UpdatedDate == null) str.Append("UpdatedDate=NULL,");
                        else str.Append(" UpdatedDate = '" + userWhrItem.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        if (userWhrItem.DeletedDate == null) str.Append("DeletedDate = Null,");
                        else str.Append("DeletedDate ='" + userWhrItem.DeletedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        str.Append(" Revision = " + userWhrItem.Revision + ",");
                         str.Append(" IsDeleted = " + userWhrItem.IsDeleted + ",");
                        str.Append(" RevisionCount =" + userWhrItem.RevisionCount + ",");
                        // An updated row is always marked as not new, whatever the incoming flag
                        // says.
                        str.Append(" IsNewRecord = false,");
                        str.Append(" UpdatedSource = '" + EscapeSqlLiteral(userWhrItem.UpdatedSource) + "',");
                        str.Append(" GlobalTime = '" + userWhrItem.GlobalTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "'");
                        // The WHERE clause filters on Source alone, so every row with this Source
                        // is updated, whatever its patient.
                        str.Append(" where Source = " + "'" + EscapeSqlLiteral(userWhrItem.Source.ToString()) + "' ");
                        UpdateList.Add(str.ToString());
                        returnValue.Add(1);
                    }
                }
                // Inserts that replace no entry, and all updates, are queued during the loop and
                // executed only here, inserts first. The lookups inside the loop therefore never see rows queued
                // earlier in the same call.
                connection.ExecuteNonQueryList(insertList);
                connection.ExecuteNonQueryList(UpdateList);
                #endregion
            }
            catch (Exception ex)
            {
                // Deletes and immediate inserts that already ran stay in place. If the failure
                // comes before the batch calls, the queued inserts and updates never run.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                returnValue.Add(-1);

            }

            return returnValue;
        }
        #endregion

        /// <summary>
        /// Doubling single quotes lets the value sit inside a single-quoted SQL literal; for
        /// example, it's becomes it''s. A null input returns null, which concatenation renders as
        /// nothing between the quotes.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
