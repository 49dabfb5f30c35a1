/*
 * Reads and writes waist-to-hip ratio (WHR) rows, device profile rows and target-weight history
 * rows by building SQL text and running it through ConnectionClass. Readers turn the first table
 * of each result into entity objects. Each public method opens its own ConnectionClass and runs
 * one statement, so the methods can be called in any order. Some methods store the connection in
 * the shared oConnectionClass field and others keep it in a local. Errors are caught and written
 * to the application error log, then replaced by a fixed value: null for readers, 0 for the delete
 * and a message string for the insert. Live-table readers skip rows flagged IsDeleted and read
 * only the time part of MeasurementTime, while the history readers return every row for the
 * patient, deleted ones included.
 */
using MilaBex.Core;
using MilaBex.Core.Entity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
namespace MilaBex.Data
{
    public partial class ScaleMeasurementRepository
    {

        /// <summary>
        /// This method used for only insert UserDetailsFromDevice including all values.
        /// </summary>
        /// <param name="userDetails">Parameter as UserDetailsFromDevice</param>
        /// <returns>The method return string</returns>
        public string InsertUserDetailsFromDevice(UserDetailsFromDevice userDetails)
        {
            // Any exception, including one from Birthday.Value when Birthday has no value, ends up
            // in the catch. The caller then gets the text "Error occurred." instead of an
            // exception.
            try
            {
                // The shared field is overwritten here, so the connection object from an earlier
                // call to any method that uses the field is replaced.
                oConnectionClass = new ConnectionClass();

                System.Text.StringBuilder SB_Insert = new System.Text.StringBuilder();
                // The value order appended below must match this column list position by position:
                // PatientID, HeightCm, DOB, Gender, ActivityLevel, TargetWeight, CreatedDate.
                SB_Insert.Append("Insert Into ScaleDeviceProfileInfo(PatientID, HeightCm, DOB, Gender, ActivityLevel, TargetWeight, CreatedDate) ");
                SB_Insert.Append("values( ");
                // UserID fills PatientID and is the only value appended without quotes, so it
                // reaches the statement as a bare numeric literal.
                SB_Insert.Append(userDetails.UserID + ", ");
                // Each remaining value goes through ToSqlTextLiteral, so height and the other
                // numbers are sent as quoted text and the database does the conversion.
                SB_Insert.Append(ToSqlTextLiteral(userDetails.Height) + ",");
                // Birthday must hold a value, or .Value throws before any SQL runs. The date text
                // follows UserMachineCultureInfo, so the stored DOB text depends on that culture.
                SB_Insert.Append(ToSqlTextLiteral(userDetails.Birthday.Value.ToString(GeneralDeclaration.UserMachineCultureInfo)) + ", ");
                SB_Insert.Append(ToSqlTextLiteral(userDetails.Gender) + ",");
                SB_Insert.Append(ToSqlTextLiteral(userDetails.ActivityLevel) + ",");
                SB_Insert.Append(ToSqlTextLiteral(userDetails.TargetWeight) + ",");
                // CreatedDate is the local clock time at the moment of the insert, formatted with
                // the same culture as DOB.
                SB_Insert.Append(ToSqlTextLiteral(System.DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo)) + ") ");
                // Whatever ExecuteNonQuery returns is passed back as its string form, so callers
                // compare text both for success and for the error message.
                var result = oConnectionClass.ExecuteNonQuery(SB_Insert.ToString());
                return result.ToString();

            }
            catch (Exception ex)
            {
                // Logs the exception before the fixed message replaces it.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return "Error occurred.";
            }
        }

        /// <summary>
        /// Formats a value as a quoted SQL text literal, doubling any embedded single quotes.
        /// </summary>
        /// <param name="value">Value to format</param>
        /// <returns>Quoted SQL text literal</returns>
        private static string ToSqlTextLiteral(object value)
        {
            // Convert.ToString gives an empty string for null, so a missing value becomes two
            // quotes with nothing between them rather than the word NULL.
            string text = Convert.ToString(value) ?? string.Empty;
            // Each single quote is doubled inside the outer quotes. For example, the text O'Neil
            // becomes 'O''Neil', and 5.5 becomes '5.5'.
            return "'" + text.Replace("'", "''") + "'";
        }

        #region WHR

        /// <summary>
        /// This method deleting Full records from UserWHRManagement_History
        /// </summary>
        /// <param name="patientId">patientId as Integar</param>
        /// <returns>int</returns>
        public int DeletefromUserWHRManagementHistoryTable(int patientId)
        {
            // 0 comes back both when the delete fails and when the patient has no history rows, so
            // the return value alone does not tell these cases apart.
            try
            {
                // Uses a local connection and leaves the shared oConnectionClass field as it was.
                ConnectionClass connectionClass = new ConnectionClass();
                // Removes every history row for the patient with no IsDeleted condition. patientId
                // is an int, so the text holds only digits, for example "... where PatientID =
                // 42".
                String query = "DELETE FROM UserWHRManagement_History where PatientID = " + patientId;
                // Returns the count that ExecuteNonQuery reports.
                return connectionClass.ExecuteNonQuery(query.ToString());
            }
            catch (Exception e)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, e);
                return 0;
            }
        }

        /// <summary>
        /// This method used for Getting all the WHRs based on Patient Id.
        /// </summary>
        /// <param name="patientId">int</param>
        /// <returns>List of UserWHRManagement</returns>
        public List<UserWHRManagement> GetUserWHRByPatientId(int patientId)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                // TimeValue keeps only the time of day of MeasurementTime. The aliased column
                // comes before *, so the time-only value is the first MeasurementTime column that
                // Field reads by name below. Soft-deleted rows are left out.
                string query = "select TimeValue(MeasurementTime) as MeasurementTime,* from UserWHRManagement where PatientId = " + patientId + " and  IsDeleted = false";
                DataTable dtSettings = new DataTable();
                // Only the first table of the returned set is used. If the set holds no table, the
                // indexer throws and the catch returns null.
                dtSettings = oConnectionClass.ExecuteQuery(query).Tables[0];

                // Field<T> throws InvalidCastException for a NULL in any non-nullable column. The
                // catch then makes the whole call return null. GlobalTime is the only nullable
                // field mapped here.
                // An empty list means the patient has no live WHR rows. null means the query or
                // the mapping failed.
                return dtSettings.AsEnumerable().Select(data => new UserWHRManagement
                {
                    UserWHRId = data.Field<int>("UserWHRId"),
                    MeasurementDate = data.Field<DateTime>("MeasurementDate"),
                    MeasurementTime = data.Field<DateTime>("MeasurementTime"),
                    WaistCircumferenceCm = data.Field<Decimal>("WaistCircumferenceCm"),
                    HipCircumferenceCm = data.Field<Decimal>("HipCircumferenceCm"),
                    WaistCircumferenceInches = data.Field<Decimal>("WaistCircumferenceInch"),
                    HipCircumferenceInches = data.Field<Decimal>("HipCircumferenceInch"),
                    WHR = data.Field<Decimal>("WHR"),
                    PatientId = data.Field<int>("PatientId"),
                    Comment =  data.Field<string>("Comment"),
                    Revision= data.Field<int>("Revision"),
                    Source = data.Field<string>("Source"),
                    RevisionCount = data.Field<int>("RevisionCount"),
                    GlobalTime = data.Field<DateTime?>("GlobalTime"),
                    CreatedDate = data.Field<DateTime>("CreatedDate"),
                }).ToList();
            }
            catch (Exception e)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, e);
                return null;
            }

        }

        /// <summary>
        /// This method used for Getting the WHR based on WHR Id.
        /// </summary>
        /// <param name="userWHRId">int</param>
        /// <returns>UserWHRManagement</returns>
        public UserWHRManagement GetUserWHRByWHRId(int userWHRId)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                // Soft-deleted rows are excluded, so a deleted id and an id that does not exist
                // both give null.
                String query = "select TimeValue(MeasurementTime) as MeasurementTime,* from UserWHRManagement where UserWHRId = " + userWHRId + " and  IsDeleted = false";
                DataTable dtSettings = new DataTable();
                // As in the other readers, a result with no table throws and becomes null through
                // the catch.
                dtSettings = oConnectionClass.ExecuteQuery(query).Tables[0];

                // Select is lazy, so FirstOrDefault maps only the first row. A NULL in one of its
                // non-nullable columns still throws and yields null. When no row matches, the
                // result is null without any error being logged.
                return dtSettings.AsEnumerable().Select(data => new UserWHRManagement
                {
                    UserWHRId = data.Field<int>("UserWHRId"),
                    PatientId = data.Field<int>("PatientId"),
                    MeasurementDate = data.Field<DateTime>("MeasurementDate"),
                    MeasurementTime = data.Field<DateTime>("MeasurementTime"),
                    WaistCircumferenceCm = data.Field<Decimal>("WaistCircumferenceCm"),
                    HipCircumferenceCm = data.Field<Decimal>("HipCircumferenceCm"),
                    WaistCircumferenceInches = data.Field<Decimal>("WaistCircumferenceInch"),
                    HipCircumferenceInches = data.Field<Decimal>("HipCircumferenceInch"),
                    WHR = data.Field<Decimal>("WHR"),
                    Comment = data.Field<string>("Comment"),
                    Revision = data.Field<int>("Revision"),
                    Source = data.Field<string>("Source"),
                    RevisionCount = data.Field<int>("RevisionCount"),
                    GlobalTime = data.Field<DateTime?>("GlobalTime"),
                    CreatedDate = data.Field<DateTime>("CreatedDate"),
                }).FirstOrDefault();
            }
            catch (Exception e)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, e);
                return null;
            }

        }

        /// <summary>
        /// This method used for Getting the WHR based on WHR Date.
        /// </summary>
        /// <param name="patientId">int</param>
        /// <param name="measurementDate">DateTime</param>
        /// <returns>UserWHRManagement</returns>
        public UserWHRManagement GetUserWHRByDateandPatientId(int patientId, DateTime measurementDate)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                // Both sides are compared as eight-digit yyyyMMdd text, so the time of day in
                // MeasurementDate and in measurementDate is ignored and only the calendar day must
                // match.
                String query = "select TimeValue(MeasurementTime) as MeasurementTime,* from UserWHRManagement where PatientId = " + patientId + " and  Format(MeasurementDate,'yyyyMMdd')  = '" + measurementDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' and  IsDeleted = false  ";
                DataTable dtWHRs = new DataTable();
                // A missing result table throws here and is turned into null by the catch.
                dtWHRs = oConnectionClass.ExecuteQuery(query).Tables[0];
                
                // If the patient has several live rows on that day, only the first one returned is
                // mapped. The query has no ORDER BY, so which row comes first is not fixed by this
                // code.
                return dtWHRs.AsEnumerable().Select(data => new UserWHRManagement
                {
                    UserWHRId = data.Field<int>("UserWHRId"),
                    PatientId = data.Field<int>("PatientId"),
                    MeasurementDate = data.Field<DateTime>("MeasurementDate"),
                    MeasurementTime = data.Field<DateTime>("MeasurementTime"),
                    WaistCircumferenceCm = data.Field<Decimal>("WaistCircumferenceCm"),
                    HipCircumferenceCm = data.Field<Decimal>("HipCircumferenceCm"),
                    WaistCircumferenceInches = data.Field<Decimal>("WaistCircumferenceInch"),
                    HipCircumferenceInches = data.Field<Decimal>("HipCircumferenceInch"),
                    WHR = data.Field<Decimal>("WHR"),
                    Comment = data.Field<string>("Comment"),
                    Revision = data.Field<int>("Revision"),
                    Source = data.Field<string>("Source"),
                    RevisionCount = data.Field<int>("RevisionCount"),
                    GlobalTime = data.Field<DateTime?>("GlobalTime"),
                    CreatedDate = data.Field<DateTime>("CreatedDate"),
                }).FirstOrDefault();
            }
            catch (Exception e)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, e);
                return null;
            }

        }

        /// <summary>
        /// This method used for get the WHR based on date Ranges
        /// </summary>
        /// <param name="patientId">int</param>
        /// <param name="startDate">DateTime</param>
        /// <param name="endDate">DateTime</param>
        /// <returns>List of UserWHRManagement</returns>
        public List<UserWHRManagement> GetUserWHRByPatientIdAndDateRange(int patientId, DateTime startDate, DateTime endDate)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                // Both bounds are inclusive. yyyyMMdd puts the year first and pads month and day
                // to two digits, so text order equals date order; for example, 20231231 sorts
                // before 20240101. A startDate later than endDate gives an empty list.
                String query = "select TimeValue(MeasurementTime) as MeasurementTime,* from UserWHRManagement where PatientId = " + patientId + " and Format(MeasurementDate,'yyyyMMdd') >= '" + startDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' and Format(MeasurementDate,'yyyyMMdd') <= '" + endDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' and  IsDeleted = false";

                DataTable dtSettings = new DataTable();
                dtSettings = oConnectionClass.ExecuteQuery(query).Tables[0];

                // Only a subset of fields is filled. UserWHRId, PatientId, Revision and
                // CreatedDate keep their default values, so UserWHRId is 0 in every returned
                // object.
                return dtSettings.AsEnumerable().Select(data => new UserWHRManagement
                {
                    MeasurementDate = data.Field<DateTime>("MeasurementDate"),
                    MeasurementTime = data.Field<DateTime>("MeasurementTime"),
                    WaistCircumferenceCm = data.Field<Decimal>("WaistCircumferenceCm"),
                    HipCircumferenceCm = data.Field<Decimal>("HipCircumferenceCm"),
                    WaistCircumferenceInches = data.Field<Decimal>("WaistCircumferenceInch"),
                    HipCircumferenceInches = data.Field<Decimal>("HipCircumferenceInch"),
                    WHR = data.Field<Decimal>("WHR"),
                    Source = data.Field<string>("Source"),
                    RevisionCount = data.Field<int>("RevisionCount"),
                    GlobalTime = data.Field<DateTime?>("GlobalTime"),
                    Comment = data.Field<string>("Comment")
                }).ToList();
            }
            catch (Exception e)
            {
                // null here means the query or the mapping failed. An empty list means no live
                // rows fell inside the range.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, e);
                return null;
            }

        }

        /// <summary>
        /// This method used for Getting the full WHR record based on its Id, deleted records included.
        /// </summary>
        /// <param name="id">int</param>
        /// <returns>UserWHRManagement</returns>
        public UserWHRManagement GetUserWHRById(int id)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                // Has no IsDeleted condition and no TimeValue, so soft-deleted rows are returned
                // and MeasurementTime keeps its date part.
                String query = "select * from UserWHRManagement where UserWHRId = " + id;
                DataTable dtWHRs = new DataTable();
                dtWHRs = oConnectionClass.ExecuteQuery(query).Tables[0];

                // A missing id gives null without an error. A row that exists but has a NULL in
                // any non-nullable field mapped below also gives null, through the catch.
                return dtWHRs.AsEnumerable().Select(data => new UserWHRManagement
                {
                    UserWHRId = data.Field<int>("UserWHRId"),
                    MeasurementDate = data.Field<DateTime>("MeasurementDate"),
                    MeasurementTimeWithDate = data.Field<DateTime?>("MeasurementTime").HasValue ? data.Field<DateTime>("MeasurementTime") : DateTime.MinValue,
                    WaistCircumferenceCm = data.Field<Decimal>("WaistCircumferenceCm"),
                    HipCircumferenceCm = data.Field<Decimal>("HipCircumferenceCm"),
                    WaistCircumferenceInches = data.Field<Decimal>("WaistCircumferenceInch"),
                    HipCircumferenceInches = data.Field<Decimal>("HipCircumferenceInch"),
                    WHR = data.Field<Decimal>("WHR"),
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
                    UpdatedSource = data.Field<string>("UpdatedSource"),
                }).FirstOrDefault();
            }
            catch (Exception e)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, e);
                return null;
            }

        }
        #endregion

        /// <summary>
        /// This method used for selecting the UserTargetWeight history of a patient for synchronization.
        /// </summary>
        /// <param name="patientId">int</param>
        /// <returns>List of UserTargetWeight</returns>
        public List<UserTargetWeight> SelectUserTaregetweightforsynchronization(int patientId)
        {
            try
            {

                // Uses a local connection rather than the shared field.
                ConnectionClass connectionClass = new ConnectionClass();
                // Reads the history table with no IsDeleted condition, so deleted entries are
                // included and carry their IsDeleted flag.
                string query = "SELECT * FROM UserTargetWeight_History where PatientId= " + patientId;
                DataTable dtUserTargetSettings = new DataTable();
                // A missing result table throws and is turned into null by the catch.
                dtUserTargetSettings = connectionClass.ExecuteQuery(query).Tables[0];

                // HelperMethods.ConvertToDecimal receives a value that Field<decimal> has already
                // read. A NULL weight column throws inside Field<decimal> before the conversion
                // runs, so the method returns null.
                // An empty list means nothing is pending for this patient. null means the read
                // failed.
                return dtUserTargetSettings.AsEnumerable().Select(data => new UserTargetWeight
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
                    GlobalTime = data.Field<DateTime?>("GlobalTime"),
                    CreatedDate = data.Field<DateTime>("CreatedDate"),
                    IsNewRecord = data.Field<bool>("IsNewRecord"),
                    IsDeleted = data.Field<bool>("IsDeleted"),
                    Source = data.Field<string>("Source"),
                }).ToList();

            }
            catch (Exception e)
            {
                // Logs the failure. The null returned next tells the caller the read failed, as
                // opposed to an empty list.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, e);
                return null;
            }
        }


        /// <summary>
        /// This method used for selecting the WHR history of a patient for synchronization.
        /// </summary>
        /// <param name="patientId">int</param>
        /// <returns>List of UserWHRManagement</returns>
        public List<UserWHRManagement> SelectUserWHRforsynchronization(int patientId)
        {
            try
            {

                // Uses a local connection rather than the shared field.
                ConnectionClass connectionClass = new ConnectionClass();
                // Reads every history row for the patient, with no date or IsDeleted filter.
                string query = "SELECT * FROM UserWHRManagement_History where PatientId= "+ patientId;
                DataTable dtUserWeightSettings = new DataTable();
                // A missing result table throws and is turned into null by the catch.
                dtUserWeightSettings = connectionClass.ExecuteQuery(query).Tables[0];

                // Unlike the live-table readers, MeasurementTime here is the raw column with its
                // date part. It is copied into both MeasurementTime and MeasurementTimeWithDate. A
                // NULL in that column throws, and the method then returns null.
                // Deleted history entries are returned with IsDeleted set, so the deletion is also
                // part of what gets synchronised.
                return dtUserWeightSettings.AsEnumerable().Select(data => new UserWHRManagement
                {
                    UserWHRId = data.Field<int>("UserWHRId"),
                    PatientId = data.Field<int>("PatientId"),
                    MeasurementDate = data.Field<DateTime>("MeasurementDate"),
                    MeasurementTime = data.Field<DateTime>("MeasurementTime"),
                    MeasurementTimeWithDate = data.Field<DateTime>("MeasurementTime"),
                    WaistCircumferenceCm = data.Field<Decimal>("WaistCircumferenceCm"),
                    HipCircumferenceCm = data.Field<Decimal>("HipCircumferenceCm"),
                    WaistCircumferenceInches = data.Field<Decimal>("WaistCircumferenceInch"),
                    HipCircumferenceInches = data.Field<Decimal>("HipCircumferenceInch"),
                    WHR = data.Field<Decimal>("WHR"),
                    Comment = data.Field<string>("Comment"),
                    Revision = data.Field<int>("Revision"),
                    GlobalTime = data.Field<DateTime?>("GlobalTime"),
                    CreatedDate = data.Field<DateTime>("CreatedDate"),
                    IsNewRecord = data.Field<bool>("IsNewRecord"),
                    IsDeleted = data.Field<bool>("IsDeleted"),
                    Source = data.Field<string>("Source"),
                }).ToList();

            }
            catch (Exception e)
            {
                // Logs the failure. The null returned next tells the caller the read failed, as
                // opposed to an empty list.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, e);
                return null;
            }
        }
    }
}
