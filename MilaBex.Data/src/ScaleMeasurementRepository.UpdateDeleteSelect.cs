/*
 * Updates, soft-deletes and reads rows of the ScaleMeasurement table by building SQL text from
 * entity values and sending it through a ConnectionClass held in the shared oConnectionClass
 * field. Most methods replace that field with a new instance on entry. An update first searches
 * for another live row with the same patient, date, time, weights and body fat, and stops if it
 * finds one. After a successful update or single delete outside synchronization, the row is read
 * back by GetScaleMeasurementById and passed to InsertScaleMeasurementHistory; the list delete
 * does this for every item and also clears linked medication references. Failures are logged and
 * reported as an error string, 0 or null.
 */
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace MilaBex.Data
{
    public partial class ScaleMeasurementRepository
    {
        /// <summary>
        /// Returns one of three kinds of text: "Duplicate record found.", "Error occurred." or the
        /// affected row count as a string such as "1". A count of "0" means no live row has this
        /// ScaleMeasurementID, because the update only matches rows with IsDeleted false. Callers
        /// must tell these apart by comparing the strings.
        /// </summary>
        public string UpdateManualScaleMeasurement(ScaleMeasurement ScaleMeasurement)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                StringBuilder SelectquerySB = new StringBuilder();
                // The duplicate probe looks for a different, non-deleted row of the same patient
                // whose date, time, both weights and body fat all match the entity being saved.
                SelectquerySB.Append("Select * from ScaleMeasurement where ");
                SelectquerySB.Append(" PatientId = " + ScaleMeasurement.PatientId + " And ");
                // Both sides are compared as yyyyMMdd text, so only the calendar day matters: any
                // time part stored in MeasurementDate is ignored.
                SelectquerySB.Append(" Format(MeasurementDate,'yyyyMMdd') = '" + ScaleMeasurement.MeasurementDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' And ");
                // With no MeasurementTime, GetValueOrDefault yields DateTime.MinValue, so the
                // probe compares against "00:00:00". A time of 14:05:09 is compared as "14:05:09".
                SelectquerySB.Append(" Format(MeasurementTime,'hh:nn:ss') = '" + ScaleMeasurement.MeasurementTime.GetValueOrDefault().ToString("HH:mm:ss", GeneralDeclaration.UserMachineCultureInfo) + "' And ");
                // WeightKg.Value and WeightPound.Value throw when the weight is null; the catch
                // below then turns that into "Error occurred." before any update runs.
                SelectquerySB.Append(" WeightKg = " + ScaleMeasurement.WeightKg.Value.ToString(GeneralDeclaration.englishCultureInfo) + " And ");
                SelectquerySB.Append(" WeightPound = " + ScaleMeasurement.WeightPound.Value.ToString(GeneralDeclaration.englishCultureInfo) + " And ");
                // A missing body fat must be matched with "Is Null", because "= Null" never
                // matches a row in SQL.
                SelectquerySB.Append((ScaleMeasurement.BodyFatPct.HasValue ? " BodyFatPct = " + ScaleMeasurement.BodyFatPct.Value.ToString(GeneralDeclaration.englishCultureInfo) : " BodyFatPct Is Null") + " And ");
                // Excluding the row's own ID keeps the record being edited from counting as its
                // own duplicate.
                SelectquerySB.Append(" ScaleMeasurementID <> " + ScaleMeasurement.ScaleMeasurementID + " And ");
                SelectquerySB.Append(" IsDeleted = false ");
                DataSet dsMeasurementCount = new DataSet();
                dsMeasurementCount = oConnectionClass.ExecuteQuery(SelectquerySB.ToString());
                // Any matching row blocks the save; nothing is written in that case.
                if (dsMeasurementCount.Tables[0].Rows.Count > 0)
                    return "Duplicate record found.";
                StringBuilder querysb = new StringBuilder();
                querysb.Append("Update ScaleMeasurement set ");
                querysb.Append(" MeasurementDate ='" + ScaleMeasurement.MeasurementDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                // A null time and a time equal to DateTime.MinValue are both stored as Null, so
                // the empty default from the read methods does not become a real value.
                if (!ScaleMeasurement.MeasurementTime.HasValue || ScaleMeasurement.MeasurementTime.Equals(DateTime.MinValue))
                    querysb.Append("MeasurementTime = Null, ");
                else
                    querysb.Append(" MeasurementTime ='" + ScaleMeasurement.MeasurementTime.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                querysb.Append(" WeightKg ='" + ScaleMeasurement.WeightKg.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                querysb.Append(" WeightPound ='" + ScaleMeasurement.WeightPound.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                // Each nullable decimal column gets either a bare Null or a quoted value followed
                // by a comma, so the SET list stays well formed whichever branch is taken.
                querysb.Append(" BodyFatPct = " + ((!ScaleMeasurement.BodyFatPct.HasValue) ? "Null," : "'" + ScaleMeasurement.BodyFatPct.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', "));
                querysb.Append(" BodyFatPctUpper = " + ((!ScaleMeasurement.BodyFatPctUpper.HasValue) ? "Null," : "'" + ScaleMeasurement.BodyFatPctUpper.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', "));
                querysb.Append(" BodyFatPctLower = " + ((!ScaleMeasurement.BodyFatPctLower.HasValue) ? "Null," : "'" + ScaleMeasurement.BodyFatPctLower.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', "));
                querysb.Append(" WaterPct = " + ((!ScaleMeasurement.WaterPct.HasValue) ? "Null," : "'" + ScaleMeasurement.WaterPct.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', "));
                querysb.Append(" MusclePct = " + ((!ScaleMeasurement.MusclePct.HasValue) ? "Null," : "'" + ScaleMeasurement.MusclePct.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', "));
                querysb.Append(" MusclePctUpper = " + ((!ScaleMeasurement.MusclePctUpper.HasValue) ? "Null," : "'" + ScaleMeasurement.MusclePctUpper.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', "));
                querysb.Append(" MusclePctLower = " + ((!ScaleMeasurement.MusclePctLower.HasValue) ? "Null," : "'" + ScaleMeasurement.MusclePctLower.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', "));
                querysb.Append(" BoneMassKg = " + ((!ScaleMeasurement.BoneMassKg.HasValue) ? "Null," : "'" + ScaleMeasurement.BoneMassKg.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', "));
                querysb.Append(" BoneMassPound = " + ((!ScaleMeasurement.BoneMassPound.HasValue) ? "Null," : "'" + ScaleMeasurement.BoneMassPound.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', "));
                querysb.Append(" BMI = " + ((!ScaleMeasurement.BMI.HasValue) ? "Null," : "'" + ScaleMeasurement.BMI.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', "));
                // The int and bool properties are appended with their default string form; for
                // example, IncludeInGraph true becomes True in the SQL.
                querysb.Append(" BMRKCal=" + ScaleMeasurement.BMRKCal + ",");
                querysb.Append(" AMRKCal=" + ScaleMeasurement.AMRKCal + ",");
                querysb.Append(" ActivityGrade=" + ScaleMeasurement.ActivityGrade + ",");
                querysb.Append(" WaistCircumferenceCm = " + ((!ScaleMeasurement.WaistCircumferenceCm.HasValue) ? "Null," : "'" + ScaleMeasurement.WaistCircumferenceCm.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', "));
                querysb.Append(" HipCircumferenceCm = " + ((!ScaleMeasurement.HipCircumferenceCm.HasValue) ? "Null," : "'" + ScaleMeasurement.HipCircumferenceCm.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', "));
                querysb.Append(" WHR =  " + ((!ScaleMeasurement.WHR.HasValue) ? "Null," : "'" + ScaleMeasurement.WHR.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', "));
                // Doubling single quotes keeps a quote inside the comment from ending the SQL
                // string. A null Comment throws here and the method returns "Error occurred."
                querysb.Append(" Comment = '" + ScaleMeasurement.Comment.Replace("'", "''") + "', ");
                querysb.Append(" IncludeInGraph=" + ScaleMeasurement.IncludeInGraph + ",");
                querysb.Append(" StressLevel=" + ScaleMeasurement.StressLevel + ",");
                querysb.Append(" IsAddedManually=" + ScaleMeasurement.IsAddedManually + ",");
                querysb.Append(" IsUpdatedManually=" + ScaleMeasurement.IsUpdatedManually + ",");
                querysb.Append(" DeviceId=" + ScaleMeasurement.DeviceId + ",");
                // UpdatedDate takes local time, while GlobalTime below takes the same moment in
                // UTC.
                querysb.Append(" UpdatedDate='" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                // Revision and RevisionCount are written exactly as the entity carries them; this
                // method does not increment them, unlike the delete methods.
                querysb.Append(" Revision=" + ScaleMeasurement.Revision + ",");
                querysb.Append("RevisionCount =" + ScaleMeasurement.RevisionCount + ",");
                querysb.Append("UpdatedSource ='" + (ScaleMeasurement.UpdatedSource ?? string.Empty).Replace("'", "''") + "',");
                querysb.Append("GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "'");
                // Restricting to IsDeleted false means a soft-deleted row is left untouched and
                // the result is 0.
                querysb.Append(" where ScaleMeasurementID = " + ScaleMeasurement.ScaleMeasurementID + " And IsDeleted = false");
                int result = oConnectionClass.ExecuteNonQuery(querysb.ToString());
                // History is written only when a row changed and synchronization is off. The row
                // is reloaded so the history gets the stored values, including the fresh
                // UpdatedDate.
                if (result > 0 && !GeneralDeclaration.IsSynchronization)
                    InsertScaleMeasurementHistory(GetScaleMeasurementById(ScaleMeasurement.ScaleMeasurementID));
                return result.ToString();
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so callers only see the fixed error text.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return "Error occurred.";
            }

        }

        /// <summary>
        /// Soft-deletes one row by setting IsDeleted, raising RevisionCount by one in SQL and
        /// stamping GlobalTime in UTC and DeletedDate in local time. It returns the affected row
        /// count, or 0 on any exception.
        /// </summary>
        public int DeleteScaleMeasurement(int scaleMeasurementID)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                StringBuilder querysb = new StringBuilder();
                querysb.Append("Update ScaleMeasurement set ");
                querysb.Append("IsDeleted = true, ");
                querysb.Append(" RevisionCount = RevisionCount + 1,");
                querysb.Append(" GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                querysb.Append("DeletedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "' ");
                // No IsDeleted filter is applied, so a row that is already deleted still matches,
                // and each call raises its RevisionCount again.
                querysb.Append("where ScaleMeasurementID = " + scaleMeasurementID);
                int result = oConnectionClass.ExecuteNonQuery(querysb.ToString());
                // GetScaleMeasurementById does not filter on IsDeleted, so it can read back the
                // row that was just marked deleted for the history entry.
                if (result > 0 && !GeneralDeclaration.IsSynchronization)
                    InsertScaleMeasurementHistory(GetScaleMeasurementById(scaleMeasurementID));
                return result;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }


        /// <summary>
        /// Soft-deletes each listed measurement, records history for each and removes their
        /// medication references. It returns the total number of rows updated. An empty list
        /// returns 0 after an empty medication-reference call; a null list throws and also returns
        /// 0.
        /// </summary>
        public int DeleteScaleMeasurementList(List<ScaleMeasurement> scaleMeasurementList)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                int result = 0;
                // One query per item runs on the same connection object, and each affected-row
                // count is added to result. For example, three items of which one ID no longer
                // exists give 2.
                foreach (var scaleMeasurement in scaleMeasurementList)
                {
                    StringBuilder querysb = new StringBuilder();
                    querysb.Append("Update ScaleMeasurement set ");
                    querysb.Append("IsDeleted = true, ");
                    // Unlike DeleteScaleMeasurement, this path also records the caller's
                    // UpdatedSource, with null stored as an empty string.
                    querysb.Append("UpdatedSource = '" + (scaleMeasurement.UpdatedSource ?? string.Empty).Replace("'", "''") + "', ");
                    querysb.Append(" RevisionCount = RevisionCount + 1,");
                    querysb.Append(" GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                    querysb.Append("DeletedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "' ");
                    querysb.Append("where ScaleMeasurementID  = " + scaleMeasurement.ScaleMeasurementID);
                    result += oConnectionClass.ExecuteNonQuery(querysb.ToString());
                }
                // History is written for every item, whether or not its update changed a row, and
                // without the IsSynchronization check used by the single-item methods. The update
                // loop has already finished, so the oConnectionClass field that
                // GetScaleMeasurementById replaces is no longer used here.
                foreach (var scaleMeasurement in scaleMeasurementList)
                {
                    InsertScaleMeasurementHistory(GetScaleMeasurementById(scaleMeasurement.ScaleMeasurementID));
                }
                // Only ScaleMeasurementId is filled on each reference; it is the key used to
                // select the references to remove.
                var measurementMedicationRef = new List<MeasurementMedicationRef>();
                foreach (var ScaleMeasurement in scaleMeasurementList)
                {
                    var MeasurementMedicationRef = new MeasurementMedicationRef();
                    MeasurementMedicationRef.ScaleMeasurementId = ScaleMeasurement.ScaleMeasurementID;
                    measurementMedicationRef.Add(MeasurementMedicationRef);
                }
                var objMedicationRepository = new MedicationRepository();
                // The device class tells the medication repository that these IDs refer to scale
                // measurements.
                objMedicationRepository.DeleteMultipleMeasurementMedicationRef(measurementMedicationRef,
                    DeviceClassName.DiagnosticScaleMonitor);
                return result;
            }
            catch (Exception ex)
            {
                // Any exception, including one after some rows were already updated, makes the
                // method return 0.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }
        /// <summary>
        /// Physically removes every history row of one patient and returns how many were deleted,
        /// or 0 on error. The main ScaleMeasurement rows are left as they are.
        /// </summary>
        public int DeletefromScaleMeasurementHistoryTable(int patientId)
        {
            try
            {
                var objConnectionClass = new ConnectionClass();
                // Uses a local connection instead of the shared field. The query is already a
                // string, so ToString below returns it unchanged.
                var querysb = string.Concat("DELETE FROM ScaleMeasurement_History where PatientID = ", patientId);
                return objConnectionClass.ExecuteNonQuery(querysb.ToString());
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }
        /// <summary>
        /// Loads every non-deleted measurement of all patients. It returns an empty list when there
        /// are none and null when the query or a row conversion throws.
        /// </summary>
        public List<ScaleMeasurement> GetAllScaleMeasurement()
        {
            List<ScaleMeasurement> scaleDataList;
            try
            {
                oConnectionClass = new ConnectionClass();
                // No patient filter is applied; callers that need one patient must filter the
                // result themselves.
                var queryStr = "select * from ScaleMeasurement where  IsDeleted = false";
                DataTable dt = new DataTable();
                dt = oConnectionClass.ExecuteQuery(queryStr).Tables[0];
                // A null MeasurementTime becomes DateTime.MinValue, which
                // UpdateManualScaleMeasurement stores back as Null. Field<int> and Field<bool>
                // throw on a database null, which sends the whole call to the catch.
                // CommentWithMedication is built per row from the row's ID and comment.
                scaleDataList = dt.AsEnumerable().Select(data => new ScaleMeasurement()
                {
                    ScaleMeasurementID = data.Field<Int32>("ScaleMeasurementID"),
                    PatientId = data.Field<Int32>("PatientId"),
                    MeasurementDate = data.Field<DateTime>("MeasurementDate"),
                    MeasurementTime = data.Field<DateTime?>("MeasurementTime").HasValue ? data.Field<DateTime>("MeasurementTime") : DateTime.MinValue,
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
                    WaistCircumferenceCm = data.Field<decimal?>("WaistCircumferenceCm"),
                    HipCircumferenceCm = data.Field<decimal?>("HipCircumferenceCm"),
                    WHR = data.Field<decimal?>("WHR"),
                    Comment = data.Field<string>("Comment"),
                    IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                    StressLevel = data.Field<Int32>("StressLevel"),
                    RevisionCount = data.Field<int>("RevisionCount"),
                    GlobalTime = data.Field<DateTime?>("GlobalTime"),
                    IsAddedManually = data.Field<bool>("IsAddedManually"),
                    IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                    DeviceId = data.Field<int>("DeviceId"),
                    CommentWithMedication = GeneralMethods.GetCommentWithMedication(data.Field<int>("ScaleMeasurementID"), data.Field<string>("Comment"))
                }).ToList();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                scaleDataList = null;
            }
            return scaleDataList;
        }
        /// <summary>
        /// Loads one row by ID, including soft-deleted rows. It returns null when no row matches or
        /// any step throws; the update and delete methods feed this result into history.
        /// </summary>
        public ScaleMeasurement GetScaleMeasurementById(int id)
        {
            ScaleMeasurement scaleMeasurement;
            try
            {
                oConnectionClass = new ConnectionClass();
                var userRepository = new UserRepository();
                // Only devices of the scale device class are kept, so DeviceName is resolved
                // solely against those devices.
                var deviceList = userRepository.GetAllDevices().Where(t => t.DeviceClassId == (int)DeviceClassName.DiagnosticScaleMonitor).ToList();
                var queryStr = "select * from ScaleMeasurement where  ScaleMeasurementID = " + id;
                DataTable dt = new DataTable();
                dt = oConnectionClass.ExecuteQuery(queryStr).Tables[0];
                // The stored time goes into MeasurementTimeWithDate, with DateTime.MinValue when
                // it is null, and FirstOrDefault gives null when the ID has no row.
                scaleMeasurement = dt.AsEnumerable().Select(data => new ScaleMeasurement()
                {
                    ScaleMeasurementID = data.Field<Int32>("ScaleMeasurementID"),
                    PatientId = data.Field<Int32>("PatientId"),
                    MeasurementDate = data.Field<DateTime>("MeasurementDate"),
                    MeasurementTimeWithDate = data.Field<DateTime?>("MeasurementTime").HasValue ? data.Field<DateTime>("MeasurementTime") : DateTime.MinValue,
                    WeightKg = data.Field<decimal?>("WeightKg"),
                    WeightPound = data.Field<decimal?>("WeightPound"),
                    BodyFatPct = data.Field<decimal?>("BodyFatPct"),
                    BodyFatPctUpper = data.Field<decimal?>("BodyFatPctUpper"),
                    BodyFatPctLower = data.Field<decimal?>("BodyFatPctLower"),
                    WaterPct = data.Field<decimal?>("WaterPct"),
                    MusclePct = data.Field<decimal?>("MusclePct"),
                    MusclePctUpper = data.Field<decimal?>("MusclePctUpper"),
                    MusclePctLower = data.Field<decimal?>("MusclePctLower"),
                    BoneMassKg = data.Field<decimal?>("BoneMassKg"),
                    BoneMassPound = data.Field<decimal?>("BoneMassPound"),
                    BMI = data.Field<decimal?>("BMI"),
                    BMRKCal = data.Field<int>("BMRKCal"),
                    AMRKCal = data.Field<int>("AMRKCal"),
                    ActivityGrade = data.Field<int>("ActivityGrade"),
                    WaistCircumferenceCm = data.Field<decimal?>("WaistCircumferenceCm"),
                    HipCircumferenceCm = data.Field<decimal?>("HipCircumferenceCm"),
                    WHR = data.Field<decimal?>("WHR"),
                    Comment = data.Field<string>("Comment"),
                    IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                    StressLevel = data.Field<Int32>("StressLevel"),
                    IsAddedManually = data.Field<bool>("IsAddedManually"),
                    IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                    DeviceId = data.Field<int>("DeviceId"),
                    CreatedDate = data.Field<DateTime>("CreatedDate"),
                    UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                    Revision = data.Field<int>("Revision"),
                    DeletedDate = data.Field<DateTime?>("DeletedDate"),
                    IsDeleted = data.Field<bool>("IsDeleted"),
                    RevisionCount = data.Field<int>("RevisionCount"),
                    GlobalTime = data.Field<DateTime?>("GlobalTime"),
                    IsNewRecord = data.Field<bool>("IsNewRecord"),
                    Source = data.Field<string>("Source"),
                    Impedance = HelperMethods.ConvertToInt(data.Field<int?>("Impedance")),
                    UpdatedSource = data.Field<string>("UpdatedSource")
                }).FirstOrDefault();

                if (scaleMeasurement != null)
                {
                    // MeasurementTime is cleared, so a record from this method carries its time
                    // only in MeasurementTimeWithDate.
                    scaleMeasurement.MeasurementTime = null;
                    // DeviceName stays null when the row's DeviceId matches none of the scale
                    // devices.
                    scaleMeasurement.DeviceName = deviceList.Where(t => t.DeviceId == scaleMeasurement.DeviceId).Select(t => t.DeviceName).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // The error is logged and null is returned, the same result as a missing row.
                scaleMeasurement = null;
            }
            return scaleMeasurement;
        }
    }
}
