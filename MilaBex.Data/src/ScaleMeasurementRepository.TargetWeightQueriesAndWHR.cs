/*
 * Reads patient target-weight rows from the UserTargetWeight table and writes waist and hip
 * measurement rows to UserWHRManagement, using SQL text built by concatenation and run through
 * ConnectionClass. The read methods map each DataRow into a UserTargetWeight, match days by
 * comparing Format(...,'yyyyMMdd') with a date formatted the same way in C#, and most of them skip
 * rows flagged IsDeleted. The write methods insert, update or soft-delete a measurement. When a
 * change touches at least one row, they re-read that row with GetUserWHRById and pass it to
 * InsertUserWHRHistory, so the history copy holds the stored state rather than the caller's
 * object. The single-row writers do this only outside synchronization. Every method first replaces
 * the shared oConnectionClass field, catches all exceptions, logs them to the application error
 * log and returns null or 0 instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MilaBex.Core;
using System.Data;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using System.Data.SqlClient;

namespace MilaBex.Data
{
    public partial class ScaleMeasurementRepository
    {

        #region TargetWeight 

        /// <summary>
        /// Get User Target Weight by Id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public UserTargetWeight GetUserTargetWeightById(int id)
        {
            // Because the catch swallows everything, a caller gets null both when no row has this
            // id and when the query or the mapping failed; only the error log tells the two apart.
            try
            {
                oConnectionClass = new ConnectionClass();

                // Unlike the other target-weight reads, this one does not filter on IsDeleted, so
                // a soft-deleted row is still returned, with IsDeleted and DeletedDate filled in.
                string Query = "select * from UserTargetWeight where TargetWeightId = " + id + "";

                DataTable dtTargetWeight = new DataTable();
                dtTargetWeight = oConnectionClass.ExecuteQuery(Query).Tables[0];

                // Field<T> with a non-nullable T throws on a DBNull cell, so a NULL in any
                // DateTime, decimal, int or bool column sends the call to the catch and it returns
                // null; only UpdatedDate, DeletedDate and GlobalTime are read as nullable.
                // CurrentWeightKg comes from the column named CurrentWeight. FirstOrDefault yields
                // null when no row matches.
                return (from data in dtTargetWeight.AsEnumerable()
                                           select new UserTargetWeight
                                           {
                                               TargetWeightId = data.Field<int>("TargetWeightId"),
                                               TargetStartDate = data.Field<DateTime>("TargetStartDate"),
                                               CurrentWeightKg = data.Field<decimal>("CurrentWeight"),
                                               CurrentWeightPound = data.Field<decimal>("CurrentWeightPound"),
                                               TargetDate = data.Field<DateTime>("TargetDate"),
                                               TargetWeightKg = data.Field<decimal>("TargetWeightKg"),
                                               TargetWeightPound = data.Field<decimal>("TargetWeightPound"),

                                               PatientId = data.Field<int>("PatientId"),
                                               Comment = data.Field<string>("Comment"),
                                               CreatedDate = data.Field<DateTime>("CreatedDate"),
                                               UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                                               Revision = data.Field<int>("Revision"),

                                               DeletedDate = data.Field<DateTime?>("DeletedDate"),
                                               IsDeleted = data.Field<bool>("IsDeleted"),
                                               RevisionCount = data.Field<int>("RevisionCount"),
                                               GlobalTime = data.Field<DateTime?>("GlobalTime"),

                                               IsNewRecord = data.Field<bool>("IsNewRecord"),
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
        /// Get Target Weight by Patient id
        /// </summary>
        /// <param name="patientId"></param>
        /// <returns></returns>
        public List<UserTargetWeight> GetUsertargetWeightByPatientId(int patientId)
        {
            // Returns an empty list when the patient has no active targets and null when anything
            // throws, so callers must check for both.
            try
            {
                oConnectionClass = new ConnectionClass();

                // Only active rows are returned, and only a subset of columns is mapped:
                // UpdatedDate, DeletedDate, IsDeleted, IsNewRecord and UpdatedSource keep their
                // default values on the returned objects.
                string query = "select * from UserTargetWeight where PatientId = " + patientId + " and  IsDeleted = false";

                DataTable dtTargetWeight = new DataTable();
                dtTargetWeight = oConnectionClass.ExecuteQuery(query).Tables[0];

                // Sorting happens in memory after mapping because the SQL has no ORDER BY. OrderBy
                // is stable, so targets sharing a TargetStartDate keep the order in which the
                // query returned them.
                return (from data in dtTargetWeight.AsEnumerable()
                                                 select new UserTargetWeight
                                                 {
                                                     TargetWeightId = data.Field<int>("TargetWeightId"),
                                                     PatientId = data.Field<int>("PatientId"),

                                                     TargetStartDate = data.Field<DateTime>("TargetStartDate"),
                                                     CurrentWeightKg = HelperMethods.ConvertToDecimal(data.Field<decimal>("CurrentWeight")),
                                                     CurrentWeightPound = HelperMethods.ConvertToDecimal(data.Field<decimal>("CurrentWeightPound")),
                                                     TargetDate = data.Field<DateTime>("TargetDate"),
                                                     TargetWeightKg = HelperMethods.ConvertToDecimal(data.Field<decimal>("TargetWeightKg")),
                                                     TargetWeightPound = HelperMethods.ConvertToDecimal(data.Field<decimal>("TargetWeightPound")),
                                                     Comment = data.Field<string>("Comment"),
                                                     Revision = data.Field<int>("Revision"),

                                                     RevisionCount = data.Field<int>("RevisionCount"),
                                                     GlobalTime = data.Field<DateTime?>("GlobalTime"),

                                                     CreatedDate = data.Field<DateTime>("CreatedDate"),
                                                     Source = data.Field<string>("Source")
                                                 }).ToList().OrderBy(t=>t.TargetStartDate).ToList();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// Get Target Weight by Target Weight id
        /// </summary>
        /// <param name="targetWeightId"></param>
        /// <returns></returns>
        public UserTargetWeight GetUsertargetWeightByTargetWeightId(int targetWeightId)
        {
            // Maps the same column subset as GetUsertargetWeightByPatientId. An id that exists
            // only as a soft-deleted row yields null here, while GetUserTargetWeightById still
            // returns it.
            try
            {
                oConnectionClass = new ConnectionClass();

                string query = "select * from UserTargetWeight where TargetWeightId = " + targetWeightId + " and  IsDeleted = false";

                DataTable dtTargetWeight = new DataTable();
                dtTargetWeight = oConnectionClass.ExecuteQuery(query).Tables[0];

                return (from data in dtTargetWeight.AsEnumerable()
                                                     select new UserTargetWeight
                                                     {
                                                         TargetWeightId = data.Field<int>("TargetWeightId"),
                                                         PatientId = data.Field<int>("PatientId"),

                                                         TargetStartDate = data.Field<DateTime>("TargetStartDate"),
                                                         CurrentWeightKg = HelperMethods.ConvertToDecimal(data.Field<decimal>("CurrentWeight")),
                                                         CurrentWeightPound = HelperMethods.ConvertToDecimal(data.Field<decimal>("CurrentWeightPound")),
                                                         TargetDate = data.Field<DateTime>("TargetDate"),
                                                         TargetWeightKg = HelperMethods.ConvertToDecimal(data.Field<decimal>("TargetWeightKg")),
                                                         TargetWeightPound = HelperMethods.ConvertToDecimal(data.Field<decimal>("TargetWeightPound")),
                                                         Comment = data.Field<string>("Comment"),
                                                         Revision = data.Field<int>("Revision"),

                                                         RevisionCount = data.Field<int>("RevisionCount"),
                                                         GlobalTime = data.Field<DateTime?>("GlobalTime"),

                                                         CreatedDate = data.Field<DateTime>("CreatedDate"),
                                                         Source = data.Field<string>("Source")
                                                     }).FirstOrDefault();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// Get Target Weight by Date and Patient Id
        /// </summary>
        /// <param name="patientId"></param>
        /// <param name="targetDate"></param>
        /// <returns></returns>
        public UserTargetWeight GetTargetWeightByDateandPatientId(int patientId, DateTime targetDate)
        {
            try
            {
                oConnectionClass = new ConnectionClass();

                // Both sides of the day match are eight-digit year-month-day text, so the time of
                // day stored in TargetDate is ignored and any target on that calendar day matches.
                // The C# value is formatted with GeneralDeclaration.UserMachineCultureInfo, so its
                // year comes from that culture's calendar.
                string query = "select * from UserTargetWeight where PatientId = " + patientId + " and  Format(TargetDate,'yyyyMMdd')  = '"+
                    targetDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo)+
                    "' and  IsDeleted = false  ";

                DataTable dtTargetWeight = new DataTable();
                dtTargetWeight = oConnectionClass.ExecuteQuery(query).Tables[0];

                // When several active targets fall on the same day, the query has no ORDER BY, so
                // the row FirstOrDefault picks depends on the order the database returns.
                return (from data in dtTargetWeight.AsEnumerable()
                                                     select new UserTargetWeight
                                                     {
                                                         TargetWeightId = data.Field<int>("TargetWeightId"),
                                                         PatientId = data.Field<int>("PatientId"),

                                                         TargetStartDate = data.Field<DateTime>("TargetStartDate"),
                                                         CurrentWeightKg = HelperMethods.ConvertToDecimal(data.Field<decimal>("CurrentWeight")),
                                                         CurrentWeightPound = HelperMethods.ConvertToDecimal(data.Field<decimal>("CurrentWeightPound")),
                                                         TargetDate = data.Field<DateTime>("TargetDate"),
                                                         TargetWeightKg = HelperMethods.ConvertToDecimal(data.Field<decimal>("TargetWeightKg")),
                                                         TargetWeightPound = HelperMethods.ConvertToDecimal(data.Field<decimal>("TargetWeightPound")),
                                                         Comment = data.Field<string>("Comment"),
                                                         Revision = data.Field<int>("Revision"),

                                                         RevisionCount = data.Field<int>("RevisionCount"),
                                                         GlobalTime = data.Field<DateTime?>("GlobalTime"),

                                                         CreatedDate = data.Field<DateTime>("CreatedDate"),
                                                         Source = data.Field<string>("Source")
                                                     }).FirstOrDefault();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }
        
        /// <summary>
        /// Get previous target weight by Patient id , Date and StartDate
        /// </summary>
        /// <param name="patientId"></param>
        /// <param name="targetDate"></param>
        /// <param name="startDate"></param>
        /// <returns>previousTargetWeight</returns>
        public decimal GetPreviousTargetWeightByDateandPatientId(int patientId, DateTime targetDate, DateTime startDate)
        {
            // Returns 0 both when no earlier target exists in the window and when the query fails,
            // so a 0 cannot be read as a real target weight of zero.
            try
            {
                oConnectionClass = new ConnectionClass();
                // The subquery finds the latest TargetDate whose day is strictly before
                // targetDate's day and on or after startDate's day, among this patient's active
                // rows. The outer query then takes TargetWeightKg from active rows of the same
                // patient whose TargetDate equals that exact value, time included. Example: active
                // targets of 70 kg on day 3 and 68 kg on day 7, targetDate on day 10 and startDate
                // on day 1; MAX picks the day-7 value and the method returns 68. With startDate on
                // day 8, MAX is NULL, IN matches nothing and the result is 0.
                string query = "SELECT TargetWeightKg FROM UserTargetWeight WHERE (TargetDate IN " +
                                " (SELECT MAX(TargetDate) AS DT " +
                                "  FROM UserTargetWeight U " +
                                "   WHERE PatientId = " + patientId + " and  Format(TargetDate,'yyyyMMdd') < '" + 
                                targetDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) +
                                "' and         Format(TargetDate,'yyyyMMdd')  >= '" +
                                startDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) +
                                 "' and  IsDeleted = false)) and PatientId = " + patientId + " and IsDeleted = false";

                DataTable dtTargetWeight = new DataTable();
                dtTargetWeight = oConnectionClass.ExecuteQuery(query).Tables[0];

                // If several active rows share that exact TargetDate, only the first returned row
                // is used. Convert.ToDecimal throws on a DBNull cell, which ends in the catch and
                // a return of 0.
                return dtTargetWeight.Rows.Count > 0 ? Convert.ToDecimal(dtTargetWeight.Rows[0]["TargetWeightKg"]) : 0;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }

        /// <summary>
        /// Get list of target weight by patient id and start and end date
        /// </summary>
        /// <param name="patientId"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public List<UserTargetWeight> GetUsertargetWeightByPatientIdAndDateRange(int patientId, DateTime startDate,
            DateTime endDate)
        {
            // Returns null on failure and an empty list when nothing matches.
            try
            {
                oConnectionClass = new ConnectionClass();

                // Both bounds are inclusive and compared by day only, so a target at any time on
                // endDate's day is included.
                string query = "select * from UserTargetWeight where PatientId = " + patientId +
                               " and Format(TargetDate,'yyyyMMdd') >= '" + startDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) +
                               "' and Format(TargetDate,'yyyyMMdd') <= '" + endDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) +
                               "' and  IsDeleted = false";

                DataTable dtTargetWeight = new DataTable();
                dtTargetWeight = oConnectionClass.ExecuteQuery(query).Tables[0];

                // Only the dates, weights, RevisionCount, GlobalTime and Comment are mapped;
                // TargetWeightId and PatientId stay 0, so these objects do not identify their
                // source rows. The results are ordered by TargetDate in memory.
                return (from data in dtTargetWeight.AsEnumerable()
                                                           select new UserTargetWeight
                                                           {
                                                               TargetStartDate = data.Field<DateTime>("TargetStartDate"),
                                                               TargetDate = data.Field<DateTime>("TargetDate"),
                                                               CurrentWeightKg = HelperMethods.ConvertToDecimal(data.Field<decimal>("CurrentWeight")),
                                                               CurrentWeightPound = HelperMethods.ConvertToDecimal(data.Field<decimal>("CurrentWeightPound")),
                                                               TargetWeightKg = HelperMethods.ConvertToDecimal(data.Field<decimal>("TargetWeightKg")),
                                                               TargetWeightPound = HelperMethods.ConvertToDecimal(data.Field<decimal>("TargetWeightPound")),
                                                               RevisionCount = data.Field<int>("RevisionCount"),
                                                               GlobalTime = data.Field<DateTime?>("GlobalTime"),
                                                               Comment = data.Field<string>("Comment"),

                                                           }).ToList().OrderBy(t=>t.TargetDate).ToList();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        #endregion

        #region Waist and Hip Circumference Method

        /// <summary>
        /// Insert User Waist and Hip Circumference
        /// </summary>
        /// <param name="userWHR"></param>
        /// <returns></returns>
        public int InsertUserWHR(UserWHRManagement userWHR)
        {
            // Result codes: -1 when an active measurement already exists for the same patient, day
            // and minute; 0 when the insert affected no row or anything threw; otherwise the
            // affected-row count from ExecuteNonQuery.
            int insertStatus = 0;
            try
            {
                oConnectionClass = new ConnectionClass();

                StringBuilder sbCheckIsExist = new StringBuilder();

                sbCheckIsExist = new StringBuilder();
                sbCheckIsExist.Append("Select * from UserWHRManagement where ");
                sbCheckIsExist.Append(" PatientId = " + userWHR.PatientId + " And ");
                // The duplicate check compares day text and hour:minute text, so seconds are
                // ignored and two readings taken within the same minute count as duplicates.
                sbCheckIsExist.Append(" Format(MeasurementDate,'yyyyMMdd') = '" +
                    userWHR.MeasurementDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' And ");
                // MeasurementTime.Value throws when MeasurementTime is null, which ends in the
                // catch and returns 0 before anything is written.
                sbCheckIsExist.Append(" Format(MeasurementTime,'hh:nn') = '" +
                    userWHR.MeasurementTime.Value.ToString("HH:mm", GeneralDeclaration.UserMachineCultureInfo) + "' And ");
                sbCheckIsExist.Append(" IsDeleted = false ");

                DataSet dtWHR = new DataSet();
                dtWHR = oConnectionClass.ExecuteQuery(sbCheckIsExist.ToString());

                // If ExecuteQuery returns null, the duplicate check is skipped and the insert goes
                // ahead.
                if (dtWHR != null)
                {
                    if (dtWHR.Tables[0].Rows.Count > 0)
                    {
                            insertStatus = -1;
                            return insertStatus;
                    }
                }

                StringBuilder sbInserttargetWeight = new StringBuilder();
                // The column list and the values appended below must stay in the same order:
                // thirteen columns and thirteen values. The entity's ...Inches properties feed the
                // ...Inch columns. IsDeleted, Revision, UpdatedDate and UpdatedSource are not
                // written here.
                sbInserttargetWeight.Append("Insert Into UserWHRManagement(MeasurementDate,MeasurementTime,WaistCircumferenceCm,HipCircumferenceCm,WaistCircumferenceInch,HipCircumferenceInch,WHR,PatientId,Comment,CreatedDate,RevisionCount,GlobalTime,Source) ");
                sbInserttargetWeight.Append("values( ");

                // Dates and numbers are written as quoted text formatted with
                // UserMachineCultureInfo, so they reach the database in that culture's date format
                // and decimal separator. The measurement date and time are stored in full, while
                // the duplicate check above compared only their day and minute.
                sbInserttargetWeight.Append("'" + userWHR.MeasurementDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                sbInserttargetWeight.Append("'" + userWHR.MeasurementTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                sbInserttargetWeight.Append("'" + userWHR.WaistCircumferenceCm.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                sbInserttargetWeight.Append("'" + userWHR.HipCircumferenceCm.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                sbInserttargetWeight.Append("'" + userWHR.WaistCircumferenceInches.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                sbInserttargetWeight.Append("'" + userWHR.HipCircumferenceInches.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                sbInserttargetWeight.Append("'" + userWHR.WHR.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                sbInserttargetWeight.Append(userWHR.PatientId + ", ");
                // Embedded single quotes are doubled so the text stays a single SQL string
                // literal; a null comment is stored as empty text.
                sbInserttargetWeight.Append("'" + (userWHR.Comment ?? string.Empty).Replace("'", "''") + "'," );
                // CreatedDate uses local time, while GlobalTime, two values later, uses UTC from a
                // separate DateTime.Now read.
                sbInserttargetWeight.Append("'" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                sbInserttargetWeight.Append(userWHR.RevisionCount.ToString() + ", ");
                sbInserttargetWeight.Append("'" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sbInserttargetWeight.Append("'" + (userWHR.Source ?? string.Empty).Replace("'", "''") + "')");

                insertStatus = oConnectionClass.ExecuteNonQuery(sbInserttargetWeight.ToString());

                if (insertStatus > 0)
                {
                    // Six characters from index 14 of Source are parsed as an int for the identity
                    // bookkeeping. A null or shorter Source, or non-digits at that position,
                    // throws here after the row is already inserted, and the catch then returns 0.
                    new CommonRepository().UpdateLastUsedIdentity(userWHR.PatientId, MedicationTableList.UserWHRManagement.ToString(), Convert.ToInt32(userWHR.Source.Substring(14, 6)));
                    // The new row's id is taken as the largest UserWHRId in the whole table; the
                    // query does not filter by patient.
                    string query = "select max(UserWHRId) as result from UserWHRManagement";
                    DataTable dtUserWHR = new DataTable();
                    dtUserWHR = oConnectionClass.ExecuteQuery(query).Tables[0];
                    // FirstOrDefault gives 0 if the read returns no row.
                    int userWHRId = dtUserWHR.AsEnumerable().Select(data => data.Field<int>("result")).FirstOrDefault();
                    // Outside synchronization, the history entry is built from a fresh read of the
                    // row, so it carries the new UserWHRId and the stored values.
                    if (!GeneralDeclaration.IsSynchronization)
                        InsertUserWHRHistory(GetUserWHRById(userWHRId));
                }

                return insertStatus;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }

        /// <summary>
        /// Update User Waist and Hip Circumference
        /// </summary>
        /// <param name="userWHR"></param>
        /// <returns></returns>
        public int UpdateUserWHR(UserWHRManagement userWHR)
        {
            // Returns the affected-row count, or 0 when the row is missing, already soft-deleted,
            // or anything threw.
            try
            {
                oConnectionClass = new ConnectionClass();

                StringBuilder sbUpdatetargetWeight = new StringBuilder();
                sbUpdatetargetWeight.Append("Update UserWHRManagement set ");
                // Every editable column, PatientId included, is overwritten from the entity, so
                // the caller must pass a fully populated object. A null MeasurementTime throws at
                // .Value below and yields 0.
                sbUpdatetargetWeight.Append(" PatientId = " + userWHR.PatientId + ", ");
                sbUpdatetargetWeight.Append(" MeasurementDate = '" +
                    userWHR.MeasurementDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                sbUpdatetargetWeight.Append(" MeasurementTime =" +
                         "'" + userWHR.MeasurementTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                sbUpdatetargetWeight.Append(" WaistCircumferenceCm = '" + userWHR.WaistCircumferenceCm.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                sbUpdatetargetWeight.Append(" HipCircumferenceCm = '" + userWHR.HipCircumferenceCm.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                sbUpdatetargetWeight.Append(" WaistCircumferenceInch = '" + userWHR.WaistCircumferenceInches.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                sbUpdatetargetWeight.Append(" HipCircumferenceInch = '" + userWHR.HipCircumferenceInches.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                sbUpdatetargetWeight.Append(" WHR = '" + userWHR.WHR.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                // As in the insert, a null comment is stored as empty text.
                sbUpdatetargetWeight.Append(" Comment = '" + (userWHR.Comment ?? string.Empty).ToString(GeneralDeclaration.UserMachineCultureInfo).Replace("'", "''") + "', ");
                sbUpdatetargetWeight.Append(" UpdatedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                // Revision and RevisionCount are stored exactly as the caller supplies them. This
                // update does not increment them, whereas both deletes add 1 to RevisionCount in
                // SQL.
                sbUpdatetargetWeight.Append(" Revision = " + userWHR.Revision + ",");
                sbUpdatetargetWeight.Append(" RevisionCount =" + userWHR.RevisionCount + ",");
                // Source is left unchanged; the origin of this edit goes into UpdatedSource, with
                // quotes doubled.
                sbUpdatetargetWeight.Append(" UpdatedSource ='" + (userWHR.UpdatedSource ?? string.Empty).Replace("'", "''") + "',");
                sbUpdatetargetWeight.Append(" GlobalTime = '"
+ DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "'");
                // The IsDeleted = false guard means a soft-deleted row is never edited; in that
                // case the method returns 0 and writes no history.
                sbUpdatetargetWeight.Append(" where UserWHRId = "
                    + userWHR.UserWHRId + " and IsDeleted = false");

                int updateStatus = oConnectionClass.ExecuteNonQuery(sbUpdatetargetWeight.ToString());

                if (updateStatus > 0)
                {
                    // Outside synchronization, history is taken from a re-read of the row after
                    // the update rather than from the caller's object.
                    if (!GeneralDeclaration.IsSynchronization)
                        InsertUserWHRHistory(GetUserWHRById(userWHR.UserWHRId));
                }

                return updateStatus;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }
        
        /// <summary>
        /// Delete User Waist and Hip Circumference
        /// </summary>
        /// <param name="userWHRId"></param>
        /// <returns></returns>
        public int DeleteUserWHR(int userWHRId)
        {
            // This is a soft delete: the row stays in the table with IsDeleted set, and it is then
            // re-read by id to build the history entry.
            try
            {
                oConnectionClass = new ConnectionClass();

                StringBuilder sbDeleteTargetWeight = new StringBuilder();
                sbDeleteTargetWeight.Append("Update UserWHRManagement set ");
                sbDeleteTargetWeight.Append("IsDeleted = true, ");
                sbDeleteTargetWeight.Append(" RevisionCount = RevisionCount + 1,");
                sbDeleteTargetWeight.Append(" GlobalTime = '"
+ DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sbDeleteTargetWeight.Append("DeletedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "' ");
                // There is no IsDeleted filter here, so deleting an already-deleted row succeeds
                // again, adds another 1 to RevisionCount and replaces DeletedDate. This method
                // does not change UpdatedSource.
                sbDeleteTargetWeight.Append("where UserWHRId = " + userWHRId);

                int deleteStatus = oConnectionClass.ExecuteNonQuery(sbDeleteTargetWeight.ToString());

                if (deleteStatus > 0)
                {
                    if (!GeneralDeclaration.IsSynchronization)
                        InsertUserWHRHistory(GetUserWHRById(userWHRId));
                }

                return deleteStatus;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }

        /// <summary>
        /// Soft-deletes each entry in the list with its own UPDATE and returns the summed
        /// affected-row count. An empty list returns 0, and a null list throws into the catch and
        /// returns 0. Because each UPDATE is sent separately, if one throws, rows already updated
        /// stay deleted while the method still returns 0.
        /// </summary>
        public int DeleteUserWHRList(List<UserWHRManagement> userWHRManagementList)
        {
            try
            {
                oConnectionClass = new ConnectionClass();

                int deleteStatus = 0;

                foreach (UserWHRManagement UserWHRManagement in userWHRManagementList)
                {
                    UserWHRManagement userWHR = UserWHRManagement;
                    StringBuilder sbDeleteTargetWeight = new StringBuilder();
                    sbDeleteTargetWeight.Append("Update UserWHRManagement set ");
                    sbDeleteTargetWeight.Append("IsDeleted = true, ");
                    // Unlike DeleteUserWHR, this sets each row's UpdatedSource from its entity, so
                    // the caller must fill UpdatedSource on every item.
                    sbDeleteTargetWeight.Append("UpdatedSource = '" + (userWHR.UpdatedSource ?? string.Empty).Replace("'", "''") + "', ");
                    sbDeleteTargetWeight.Append(" RevisionCount = RevisionCount + 1,");
                    sbDeleteTargetWeight.Append(" GlobalTime = '"
                        + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                    sbDeleteTargetWeight.Append("DeletedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "' ");
                    sbDeleteTargetWeight.Append("where UserWHRId  = " + userWHR.UserWHRId);

                    // Apart from UpdatedSource, only UserWHRId is read from each item. An item
                    // listed twice is updated twice, gets RevisionCount raised twice, and is
                    // counted twice.
                    deleteStatus = deleteStatus + oConnectionClass.ExecuteNonQuery(sbDeleteTargetWeight.ToString());
                }
                // Once any row was affected, history is written for every listed item, including
                // items whose own update matched nothing. Unlike the single-row methods, this
                // happens regardless of GeneralDeclaration.IsSynchronization.
                if (deleteStatus > 0)
                {
                    foreach (UserWHRManagement UserWHRManagement in userWHRManagementList)
                    {
                        UserWHRManagement userWHR = UserWHRManagement;
                        InsertUserWHRHistory(GetUserWHRById(userWHR.UserWHRId));
                    }
                }

                return deleteStatus;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }
        #endregion
    }
}
