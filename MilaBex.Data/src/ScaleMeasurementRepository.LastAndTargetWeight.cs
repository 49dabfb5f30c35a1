/*
 * Reads a patient's latest scale measurement and maintains the patient's target-weight periods in
 * the UserTargetWeight table. Each SQL statement is built as text and run through a new
 * ConnectionClass created on every call. Each public method catches all exceptions, writes them to
 * the application error log and reports failure through its return value (null, 0, or InsertResult
 * = 0) instead of throwing. Target-weight inserts, updates and deletes pass the object returned by
 * GetUserTargetWeightById to InsertUserTargetWeightHistory, but only while
 * GeneralDeclaration.IsSynchronization is false. Deletes are soft: they set IsDeleted and stamp
 * GlobalTime in UTC, while DeletefromUserTargetWeightHistoryTable removes history rows outright.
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
        /// <summary>
        /// Gets the last scale measurement by patient id.
        /// </summary>
        public ScaleMeasurement GetLastScaleMeasurementByPatientId(int patientId)
        {
            try
            {
                // Each call replaces the class-level oConnectionClass with a new ConnectionClass,
                // and every query in this method runs through the instance created here.
                oConnectionClass = new ConnectionClass();

                // Sorting newest first by date, then time, then highest ScaleMeasurementID makes
                // the first row the latest non-deleted measurement, and rows that share a date and
                // time are still ordered the same way every time.
                string query = "select * from ScaleMeasurement where IsDeleted = false and PatientId = " + patientId +
                                " order by MeasurementDate desc, MeasurementTime desc, ScaleMeasurementID desc";
                DataTable dataTable = oConnectionClass.ExecuteQuery(query).Tables[0];

                // Select is deferred, so FirstOrDefault projects only the first row, and an empty
                // table yields null. A null MeasurementTime becomes DateTime.MinValue. A null in
                // any column read as int or bool makes Field throw, which lands in the catch and
                // returns null. MusclePct is the one decimal copied as a raw nullable instead of
                // going through HelperMethods.ConvertToDecimal.
                var scaleMeasurementResults = dataTable.AsEnumerable().Select(data => new ScaleMeasurement
                {
                    ScaleMeasurementID = data.Field<int>("ScaleMeasurementID"),
                    PatientId = data.Field<int>("PatientId"),
                    MeasurementDate = data.Field<DateTime>("MeasurementDate"),
                    MeasurementTime = data.Field<DateTime?>("MeasurementTime").HasValue ? data.Field<DateTime>("MeasurementTime") : DateTime.MinValue,
                    WeightKg = HelperMethods.ConvertToDecimal(data.Field<decimal?>("WeightKg")),
                    WeightPound = HelperMethods.ConvertToDecimal(data.Field<decimal?>("WeightPound")),
                    BodyFatPct = HelperMethods.ConvertToDecimal(data.Field<decimal?>("BodyFatPct")),
                    BodyFatPctUpper = HelperMethods.ConvertToDecimal(data.Field<decimal?>("BodyFatPctUpper")),
                    BodyFatPctLower = HelperMethods.ConvertToDecimal(data.Field<decimal?>("BodyFatPctLower")),
                    WaterPct = HelperMethods.ConvertToDecimal(data.Field<decimal?>("WaterPct")),
                    MusclePct = data.Field<decimal?>("MusclePct"),
                    MusclePctUpper = HelperMethods.ConvertToDecimal(data.Field<decimal?>("MusclePctUpper")),
                    MusclePctLower = HelperMethods.ConvertToDecimal(data.Field<decimal?>("MusclePctLower")),
                    BoneMassKg = HelperMethods.ConvertToDecimal(data.Field<decimal?>("BoneMassKg")),
                    BoneMassPound = HelperMethods.ConvertToDecimal(data.Field<decimal?>("BoneMassPound")),
                    BMI = HelperMethods.ConvertToDecimal(data.Field<decimal?>("BMI")),
                    BMRKCal = data.Field<int>("BMRKCal"),
                    AMRKCal = data.Field<int>("AMRKCal"),
                    ActivityGrade = data.Field<int>("ActivityGrade"),
                    WaistCircumferenceCm = HelperMethods.ConvertToDecimal(data.Field<decimal?>("WaistCircumferenceCm")),
                    HipCircumferenceCm = HelperMethods.ConvertToDecimal(data.Field<decimal?>("HipCircumferenceCm")),
                    WHR = HelperMethods.ConvertToDecimal(data.Field<decimal?>("WHR")),
                    Comment = data.Field<string>("Comment"),
                    IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                    StressLevel = data.Field<int>("StressLevel"),
                    RevisionCount = data.Field<int>("RevisionCount"),
                    GlobalTime = data.Field<DateTime?>("GlobalTime"),
                    IsAddedManually = data.Field<bool>("IsAddedManually"),
                    IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                    DeviceId = data.Field<int>("DeviceId")

                }).FirstOrDefault();

                // Waist and hip values are overlaid only when a measurement was found; with no
                // measurement the second query is never run.
                if (scaleMeasurementResults != null)
                {
                    // Passing the measurement date as both start and end asks for the waist and
                    // hip records of that single day.
                    var WHRList = GetUserWHRByPatientIdAndDateRange(patientId, scaleMeasurementResults.MeasurementDate, scaleMeasurementResults.MeasurementDate);        
                    foreach (var WHR in WHRList)
                    {
                        // DateTime equality includes the time of day, so only records with exactly
                        // the same MeasurementDate are used; if several match, the last one in the
                        // list overwrites the earlier ones.
                        if (scaleMeasurementResults.MeasurementDate == WHR.MeasurementDate)
                        {
                            // All five waist and hip fields are replaced together so the
                            // circumferences, inch values and ratio come from one record,
                            // discarding the values read from the ScaleMeasurement row.
                            scaleMeasurementResults.HipCircumferenceCm = WHR.HipCircumferenceCm;
                            scaleMeasurementResults.WaistCircumferenceCm = WHR.WaistCircumferenceCm;
                            scaleMeasurementResults.HipCircumferenceInches = WHR.HipCircumferenceInches;
                            scaleMeasurementResults.WaistCircumferenceInches = WHR.WaistCircumferenceInches;
                            scaleMeasurementResults.WHR = WHR.WHR;
                        }
                    }                    
                }                                
                return scaleMeasurementResults;
            }
            catch (Exception ex)
            {
                // Any failure, including a null in a non-nullable column, is logged and reported
                // as null, which callers cannot tell apart from a patient with no measurements.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }

        }

        /// <summary>
        /// Gets the last added scale measurement by patient id
        /// </summary>
        /// <param name="patientId"></param>
        /// <returns>Last added measurement for the user</returns>
        public ScaleMeasurement GetLastAddedScaleMeasurementByPatientId(int patientId)
        {
            try
            {
                oConnectionClass = new ConnectionClass();

                 // Uses the same ordering as GetLastScaleMeasurementByPatientId, so "last" means
                 // latest by measurement date and time, not insertion order. The narrower column
                 // list leaves ScaleMeasurementID, PatientId, the upper and lower ranges,
                 // circumferences, comment and flags at their defaults on the returned object.
                 string query = "select MeasurementDate,MeasurementTime,WeightKg,WeightPound,BodyFatPct,WaterPct,MusclePct,BoneMassKg,BoneMassPound,BMRKCal,AMRKCal,BMI,ActivityGrade,RevisionCount,GlobalTime " +
                                "from ScaleMeasurement where PatientId = " + patientId + " and IsDeleted = false Order By MeasurementDate desc, MeasurementTime desc, ScaleMeasurementID desc";
                DataTable dataTable = new DataTable();
                dataTable = oConnectionClass.ExecuteQuery(query).Tables[0];
                // Unlike the full read, nullable decimals are copied straight from the row without
                // HelperMethods.ConvertToDecimal, and no waist and hip overlay is applied.
                return dataTable.AsEnumerable().Select(data => new ScaleMeasurement
                {
                    MeasurementDate = data.Field<DateTime>("MeasurementDate"),
                    MeasurementTime = data.Field<DateTime?>("MeasurementTime").HasValue ? data.Field<DateTime>("MeasurementTime") : DateTime.MinValue,
                    WeightKg = data.Field<decimal?>("WeightKg"),
                    WeightPound = data.Field<decimal?>("WeightPound"),
                    BodyFatPct = data.Field<decimal?>("BodyFatPct"),
                    WaterPct = data.Field<decimal?>("WaterPct"),
                    MusclePct = data.Field<decimal?>("MusclePct"),
                    BoneMassKg = data.Field<decimal?>("BoneMassKg"),
                    BoneMassPound = data.Field<decimal?>("BoneMassPound"),
                    BMRKCal = data.Field<int>("BMRKCal"),
                    AMRKCal = data.Field<int>("AMRKCal"),
                    BMI = data.Field<decimal?>("BMI"),
                    ActivityGrade = data.Field<int>("ActivityGrade"),
                    RevisionCount = data.Field<int>("RevisionCount"),
                    GlobalTime = data.Field<DateTime?>("GlobalTime"),
                }).FirstOrDefault();
            }
              
            catch (Exception ex)
            {
                // Failures return null, the same value as an empty result.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// Inserts the User target weight.
        /// </summary>
        /// <param name="userTargetWeight">The user target weight.</param>
        public UserTargetWeight InsertUserTargetWeight(UserTargetWeight userTargetWeight)
        {
            try
            {
                oConnectionClass = new ConnectionClass();

                StringBuilder strQuery = new StringBuilder();

                //First check if entry already there in db with same date combination of target weight start date,current date
                strQuery.Append("Select * from UserTargetWeight where ");
                // The overlap search covers only this patient's rows, and the parenthesised OR
                // group and the IsDeleted filter both apply within them.
                strQuery.Append(" PatientId = " + userTargetWeight.PatientId + " And ");
                // Both sides are compared as yyyyMMdd strings, which sort like the dates they
                // encode and ignore the time of day. This first pair matches an existing period
                // that strictly surrounds the new start date.
                strQuery.Append("(( Format(TargetStartDate,'yyyyMMdd') < '" + userTargetWeight.TargetStartDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' And ");
                strQuery.Append(" Format(TargetDate,'yyyyMMdd') > '" + userTargetWeight.TargetStartDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' )Or ");

                // Matches an existing period that strictly surrounds the new end date.
                strQuery.Append("( Format(TargetStartDate,'yyyyMMdd') < '" + userTargetWeight.TargetDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' And ");
                strQuery.Append(" Format(TargetDate,'yyyyMMdd') > '" + userTargetWeight.TargetDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' )Or ");

                // Matches an existing period whose start lies strictly inside the new period.
                strQuery.Append("( Format(TargetStartDate,'yyyyMMdd') > '" + userTargetWeight.TargetStartDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' And ");
                strQuery.Append(" Format(TargetStartDate,'yyyyMMdd') < '" + userTargetWeight.TargetDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' )Or ");

                // Matches an existing period whose end lies strictly inside the new period. With
                // day numbers, existing 10–20 and new 15–25 is caught by the first pair (10 < 15
                // and 20 > 15) and also by this one (20 > 15 and 20 < 25).
                strQuery.Append("( Format(TargetDate,'yyyyMMdd') > '" + userTargetWeight.TargetStartDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' And ");
                strQuery.Append(" Format(TargetDate,'yyyyMMdd') < '" + userTargetWeight.TargetDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' )Or ");

                // Catches an exact duplicate period, which the strict tests above miss. Because
                // every other test is strict, periods that only share a boundary day, such as
                // existing 10–20 and new 20–30, match none of the five and are inserted.
                strQuery.Append("( Format(TargetStartDate,'yyyyMMdd') = '" + userTargetWeight.TargetStartDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' And ");
                strQuery.Append(" Format(TargetDate,'yyyyMMdd') = '" + userTargetWeight.TargetDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' )) And ");
                // Soft-deleted periods never block a new one.
                strQuery.Append("  IsDeleted = false ");

                DataSet resultSet = new DataSet();
                resultSet = oConnectionClass.ExecuteQuery(strQuery.ToString());

                // Any overlapping row stops the insert.
                if (resultSet.Tables[0].Rows.Count > 0)
                {
                    // The parameter is reassigned to a new object built from the first overlapping
                    // row, so the caller's own object is left untouched. InsertResult = -1 marks
                    // this case only on the returned object. A null in any non-nullable column
                    // here throws before the assignment, and the catch then marks the caller's
                    // object with 0.
                    userTargetWeight = resultSet.Tables[0].AsEnumerable().Select(data => new UserTargetWeight
                    {
                        TargetWeightId = data.Field<int>("TargetWeightId"),
                        PatientId = data.Field<int>("PatientId"),
                        TargetStartDate = data.Field<DateTime>("TargetStartDate"),
                        CurrentWeightKg = data.Field<decimal>("CurrentWeight"),
                        CurrentWeightPound = data.Field<decimal>("CurrentWeightPound"),
                        TargetDate = data.Field<DateTime>("TargetDate"),
                        TargetWeightKg = data.Field<decimal>("TargetWeightKg"),
                        TargetWeightPound = data.Field<decimal>("TargetWeightPound"),
                        Comment = data.Field<string>("Comment"),
                        Revision = data.Field<int>("Revision"),
                        Source = data.Field<string>("Source"),
                        RevisionCount = data.Field<int>("RevisionCount"),
                        GlobalTime = data.Field<DateTime?>("GlobalTime"),
                        CreatedDate = data.Field<DateTime>("CreatedDate"),
                        InsertResult = -1
                    }).FirstOrDefault();

                    return userTargetWeight;
                }
                else // Else insert new one 
                {
                    StringBuilder strInsertUserTargetWeight = new StringBuilder();
                    // TargetWeightId is not in the column list; its value is read back afterwards.
                    // CreatedDate and GlobalTime are generated here rather than taken from the
                    // object.
                    strInsertUserTargetWeight.Append("Insert Into UserTargetWeight(PatientId,TargetStartDate,CurrentWeight,CurrentWeightPound,TargetDate,TargetWeightKg,TargetWeightPound,Comment,CreatedDate,RevisionCount,GlobalTime,Source) ");
                    strInsertUserTargetWeight.Append("values( ");
                    strInsertUserTargetWeight.Append(userTargetWeight.PatientId + ", ");
                    // Dates and weights are written with the ToString output of
                    // UserMachineCultureInfo, so the statement text follows that culture's date
                    // and decimal formats.
                    strInsertUserTargetWeight.Append("'" + userTargetWeight.TargetStartDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                    strInsertUserTargetWeight.Append("'" + userTargetWeight.CurrentWeightKg.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                    strInsertUserTargetWeight.Append("'" + userTargetWeight.CurrentWeightPound.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                    strInsertUserTargetWeight.Append("'" + userTargetWeight.TargetDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                    strInsertUserTargetWeight.Append("'" + userTargetWeight.TargetWeightKg.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                    strInsertUserTargetWeight.Append("'" + userTargetWeight.TargetWeightPound.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                    // EscapeSqlText returns null for a null Comment, and concatenating null adds
                    // nothing, so a null comment is stored as an empty string.
                    strInsertUserTargetWeight.Append("'" + EscapeSqlText(userTargetWeight.Comment) + "',");
                    // CreatedDate is local time while GlobalTime is UTC, matching the update and
                    // delete methods.
                    strInsertUserTargetWeight.Append("'" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                    // RevisionCount is stored exactly as supplied by the caller.
                    strInsertUserTargetWeight.Append(userTargetWeight.RevisionCount.ToString() + ", ");
                    strInsertUserTargetWeight.Append("'" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                    strInsertUserTargetWeight.Append("'" + EscapeSqlText(userTargetWeight.Source) + "')");

                    // InsertResult holds the number of affected rows, not the new id; a positive
                    // value marks success.
                    userTargetWeight.InsertResult = oConnectionClass.ExecuteNonQuery(strInsertUserTargetWeight.ToString());                 
                    if (userTargetWeight.InsertResult > 0)
                    {
                        // The number passed to UpdateLastUsedIdentity is parsed from the six
                        // characters of Source starting at index 14. Source therefore needs at
                        // least 20 characters with an integer there. Otherwise the exception is
                        // raised after the row is already written, and the catch reports
                        // InsertResult 0.
                        new CommonRepository().UpdateLastUsedIdentity(userTargetWeight.PatientId, Enums.MedicationTableList.UserTargetWeight.ToString(), Convert.ToInt32(userTargetWeight.Source.Substring(14,6)));
                        string str;
                        // The new id is taken as the highest TargetWeightId in the whole table,
                        // not just this patient's rows, so this relies on the just-inserted row
                        // holding that maximum.
                        str = "select max(TargetWeightId) as result from UserTargetWeight";
                        DataTable dataTable = new DataTable();
                        dataTable = oConnectionClass.ExecuteQuery(str).Tables[0];

                        int result = dataTable.AsEnumerable().Select(data => data.Field<int>("result")).FirstOrDefault();
                        // History is written only outside synchronization, from the object
                        // GetUserTargetWeightById returns for the new id.
                        if (!GeneralDeclaration.IsSynchronization)
                            InsertUserTargetWeightHistory(GetUserTargetWeightById(result));
                    }
                    // Returns the caller's values plus the row count; TargetWeightId on this
                    // object is not set to the new id.
                    return userTargetWeight;   
                }             
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // Callers therefore see three outcomes in InsertResult: -1 for an overlap found,
                // positive for inserted, and 0 for failed.
                userTargetWeight.InsertResult = 0;
                return userTargetWeight;
            }
        }

        /// <summary>
        /// Updates the User target weight.
        /// </summary>
        /// <param name="userTargetWeight">The user target weight.</param>
        public int UpdateUserTargetWeight(UserTargetWeight userTargetWeight)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                StringBuilder strQuery = new StringBuilder();

                // Overwrites every editable column of one non-deleted row. PatientId is also
                // written from the object, so a different value there moves the row to that
                // patient.
                strQuery.Append("Update UserTargetWeight set ");
                strQuery.Append(" PatientId =" + userTargetWeight.PatientId + ", ");
                strQuery.Append(" TargetStartDate ='" + userTargetWeight.TargetStartDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                strQuery.Append(" CurrentWeight ='" + userTargetWeight.CurrentWeightKg.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                strQuery.Append(" CurrentWeightPound ='" + userTargetWeight.CurrentWeightPound.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                strQuery.Append(" TargetDate ='" + userTargetWeight.TargetDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                strQuery.Append(" TargetWeightKg ='" + userTargetWeight.TargetWeightKg.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                strQuery.Append(" TargetWeightPound ='" + userTargetWeight.TargetWeightPound.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                // Comment must be non-null, because calling ToString on null throws and the catch
                // turns that into a return of 0. string.ToString with a format provider returns
                // the same text.
                strQuery.Append(" Comment ='" + EscapeSqlText(userTargetWeight.Comment.ToString(GeneralDeclaration.UserMachineCultureInfo)) + "', ");
                strQuery.Append(" UpdatedDate='" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                // Revision and RevisionCount are written as supplied and are not incremented here,
                // unlike the deletes, which add 1 to RevisionCount in SQL.
                strQuery.Append(" Revision=" + userTargetWeight.Revision + ",");
                strQuery.Append(" RevisionCount =" + userTargetWeight.RevisionCount + ",");
                strQuery.Append(" UpdatedSource ='" + EscapeSqlText(userTargetWeight.UpdatedSource) + "',");
                strQuery.Append(" GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "'");
                // The IsDeleted filter means updating a soft-deleted row affects nothing and
                // returns 0, the same value as a failure.
                strQuery.Append(" where TargetWeightId = " + userTargetWeight.TargetWeightId + " and IsDeleted = false");

                int recordCount = oConnectionClass.ExecuteNonQuery(strQuery.ToString());
                // History is recorded only when a row actually changed and synchronization is not
                // running.
                if (recordCount > 0)
                    if (!GeneralDeclaration.IsSynchronization)
                        InsertUserTargetWeightHistory(GetUserTargetWeightById(userTargetWeight.TargetWeightId));
                return recordCount;
            }
            catch(Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }

        /// <summary>
        /// Updates the User target weight comments.
        /// </summary>
        /// <param name="userTargetWeight">The user target weight.</param>
        public int UpdateUserTargetWeightComment(UserTargetWeight userTargetWeight)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                StringBuilder strQuery = new StringBuilder();

                strQuery.Append("Update UserTargetWeight set ");
                // Follows the same rules as the full update but changes only Comment, the
                // timestamps and the revision numbers; Source and UpdatedSource are left as they
                // were, and Comment must be non-null.
                strQuery.Append(" Comment ='" + EscapeSqlText(userTargetWeight.Comment.ToString(GeneralDeclaration.UserMachineCultureInfo)) + "', ");
                strQuery.Append(" UpdatedDate='" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                strQuery.Append(" Revision=" + userTargetWeight.Revision + ",");
                strQuery.Append(" RevisionCount =" + userTargetWeight.RevisionCount + ",");
                strQuery.Append(" GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "'");
                strQuery.Append(" where TargetWeightId = " + userTargetWeight.TargetWeightId + " and IsDeleted = false");

                int recordCount = oConnectionClass.ExecuteNonQuery(strQuery.ToString());
                if (recordCount > 0)
                    if (!GeneralDeclaration.IsSynchronization)
                        InsertUserTargetWeightHistory(GetUserTargetWeightById(userTargetWeight.TargetWeightId));
                return recordCount;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }

        /// <summary>
        /// Deletes the usertarget weight.
        /// </summary>
        /// <param name="targetWeightId">The target weight id.</param>
        public int DeleteUsertargetWeight(int targetWeightId)
        {
            try
            {
                oConnectionClass = new ConnectionClass();

                StringBuilder strQuery = new StringBuilder();
                // The row stays in the table with IsDeleted set, so every read and update here
                // that filters on IsDeleted stops seeing it.
                strQuery.Append("Update UserTargetWeight set ");
                strQuery.Append("IsDeleted = true, ");
                // RevisionCount is incremented in SQL instead of taken from the caller. The WHERE
                // clause has no IsDeleted filter, so deleting an already deleted row succeeds
                // again and bumps the count again.
                strQuery.Append("RevisionCount = RevisionCount + 1,");
                strQuery.Append("GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                strQuery.Append("DeletedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "' ");
                strQuery.Append("where TargetWeightId = " + targetWeightId);

                int recordCount = oConnectionClass.ExecuteNonQuery(strQuery.ToString());
                if (recordCount > 0)
                    if (!GeneralDeclaration.IsSynchronization)
                        InsertUserTargetWeightHistory(GetUserTargetWeightById(targetWeightId));
                // Returns the affected row count, which is 0 when the id does not exist or the
                // statement failed.
                return recordCount;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }

         /// <summary>
        /// Deletes the usertarget weight list.
        /// </summary>
        /// <param name="UserTargetWeightList">The user target weight list.</param>
        public int DeleteUsertargetWeightList(List<UserTargetWeight> UserTargetWeightList)
        {
            try
            {
                oConnectionClass = new ConnectionClass();

                // Accumulates affected rows over all items; an empty list runs no queries and
                // returns 0.
                int count = 0;
                
                foreach (UserTargetWeight userWeight in UserTargetWeightList)
                {
                    StringBuilder strQuery = new StringBuilder();
                    strQuery.Append("Update UserTargetWeight set ");
                    strQuery.Append("IsDeleted = true, ");
                    strQuery.Append("RevisionCount = RevisionCount + 1,");
                    // Unlike DeleteUsertargetWeight, this variant also records each item's
                    // UpdatedSource.
                    strQuery.Append("UpdatedSource = '" + EscapeSqlText(userWeight.UpdatedSource) + "',");
                    strQuery.Append("GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                    strQuery.Append("DeletedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "' ");
                    strQuery.Append("where TargetWeightId = " + userWeight.TargetWeightId);

                   // Each update runs as its own statement; if one throws, the ones before it stay
                   // applied and the method still returns 0.
                   count = count + oConnectionClass.ExecuteNonQuery(strQuery.ToString());
                }

                // History is written in a second pass after all updates, for every item in the
                // list whether or not its update affected a row.
                foreach (UserTargetWeight userWeight in UserTargetWeightList)
                {
                    if (!GeneralDeclaration.IsSynchronization)
                        InsertUserTargetWeightHistory(GetUserTargetWeightById(userWeight.TargetWeightId));
                }

                return count;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }

        /// <summary>
        /// Deletefroms the user target weight history table.
        /// </summary>
        /// <param name="patientId">The patient id.</param>
        public int DeletefromUserTargetWeightHistoryTable(int patientId)
        {

            try
            {
                // A local ConnectionClass is declared here, shadowing the class-level
                // oConnectionClass, which keeps whatever it held before.
                ConnectionClass oConnectionClass = new ConnectionClass();

                // A hard delete of every history row for the patient; the UserTargetWeight rows
                // themselves are untouched.
                string strDelete = "DELETE FROM UserTargetWeight_History where PatientID = " + patientId;
                // Returns the number of history rows removed, or 0 on failure.
                return oConnectionClass.ExecuteNonQuery(strDelete.ToString());
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }

        /// <summary>
        /// Doubles single quotes so a text value can sit inside a quoted SQL literal.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            // Doubling each quote keeps the text inside one SQL string literal, so it's becomes
            // it''s. Null passes through as null, which string concatenation then treats as empty.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
