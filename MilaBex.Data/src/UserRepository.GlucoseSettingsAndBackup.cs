/*
 * Reads and writes per-patient glucose target settings and device-class duration time windows, and
 * supports checking and trimming a single patient's backup database file before restore. Each
 * method builds a SQL string, runs it through a ConnectionClass instance, and maps DataTable rows
 * onto entities with LINQ. When GeneralDeclaration.IsSynchronization is false, inserts and updates
 * of settings pass the row fetched by id to a history insert. Several methods assign the shared
 * oConnectionClass field instead of a local, so each call replaces the connection object the
 * others last left there. Backup methods open the file at a given path through a Jet OLEDB
 * connection string, while restore lookups run on the default connection. Outer failures are
 * logged and turned into 0, null or "-1" rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MilaBex.Core.Entity;
using System.Data.OleDb;
using MilaBex.Core;
using System.Data;

namespace MilaBex.Data
{
    public partial class UserRepository
    {
        /// <summary>
        /// Applies edited start and end times to each device duration setting by its id, skipping
        /// rows marked deleted. Returns the affected-row count of the last statement only, so a
        /// two-item list where the first matches and the second does not returns 0; an empty list
        /// also returns 0.
        /// </summary>
        public int UpdateDeviceDurations(List<DeviceClassDurationSettings> deviceClassDurationSettings)
        {
            try
            {
                int result = 0;
                // Assigns the shared field, not a local, so the connection object held by the
                // class is replaced here.
                oConnectionClass = new ConnectionClass();
                List<String> Arraydevicevalue = new List<String>();

                foreach (DeviceClassDurationSettings device in deviceClassDurationSettings)
                {
                    StringBuilder sbUpdate = new StringBuilder();
                    sbUpdate.Append("Update DeviceClassDurationSettings set ");
                    // Times are written as quoted text in the user machine's culture; a null
                    // StartTime or EndTime makes .Value throw, the catch returns 0, and items
                    // earlier in the list stay updated.
                    sbUpdate.Append("StartTime = '" + device.StartTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                    sbUpdate.Append("EndTime = '" + device.EndTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                    sbUpdate.Append("UpdatedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                    // Revision is incremented in SQL from its stored value, while RevisionCount is
                    // written as supplied by the caller.
                    sbUpdate.Append("Revision = Revision + 1, ");
                    sbUpdate.Append("RevisionCount = " + device.RevisionCount + ",");
                    sbUpdate.Append("UpdatedSource = '" + EscapeSqlText(device.UpdatedSource) + "',");
                    // GlobalTime stores the current UTC time, alongside UpdatedDate in local time.
                    sbUpdate.Append("GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "'");
                    sbUpdate.Append("where DeviceClassDurationSettingId = " + device.DeviceClassDurationSettingID);
                    sbUpdate.Append(" and IsDeleted = false");
                    result = oConnectionClass.ExecuteNonQuery(sbUpdate.ToString());
                    // History is written only when the update hit a row and no synchronization is
                    // running; the setting fetched by id through GetDeviceDurationSettingsById is
                    // what goes into the history insert.
                    if (result > 0 && !GeneralDeclaration.IsSynchronization)
                        InsertDeviceClassDurationSettingHistory(GetDeviceDurationSettingsById(device.DeviceClassDurationSettingID));
                }
                return result;
            }
            catch (Exception ex)
            {
                // Log Error Message
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // Returns 0 both on failure and when no row matched, so the caller can't tell the
                // two apart from the result.
                return 0;
            }
        }

        /// <summary>
        /// Sets the Source of every non-deleted duration row of the patient whose Duration text
        /// equals the item's Duration, so one item can change several rows. Unlike the update
        /// above, it writes no history and leaves RevisionCount and GlobalTime untouched.
        /// </summary>
        public int UpdateDeviceDurationsForSource(List<DeviceClassDurationSettings> deviceClassDurationSettings, int patientId)
        {
            try
            {
                int result = 0;
                // A local connection is used here, leaving the shared field as it was.
                ConnectionClass oConnectionClass = new ConnectionClass();
                List<String> Arraydevicevalue = new List<String>();

                foreach (DeviceClassDurationSettings device in deviceClassDurationSettings)
                {
                    StringBuilder sbUpdate = new StringBuilder();
                    sbUpdate.Append("Update DeviceClassDurationSettings set ");
                    sbUpdate.Append("Source= '" + EscapeSqlText(device.Source) + "',");
                    sbUpdate.Append("UpdatedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                    sbUpdate.Append("Revision = Revision + 1 ");
                    // Duration is matched as quoted text after ToString; a null Duration makes
                    // ToString throw and the method returns 0.
                    sbUpdate.Append("where Duration = '" + EscapeSqlText(device.Duration.ToString()) + "' and PatientId = " + patientId + " ");
                    sbUpdate.Append(" and IsDeleted = false");

                    // Each iteration overwrites result, so the return value is the row count for
                    // the last list item.
                    result = oConnectionClass.ExecuteNonQuery(sbUpdate.ToString());
                }
                return result;
            }
            catch (Exception ex)
            {
                // Log Error Message
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }

        /// <summary>
        /// Returns every non-deleted duration row for the patient, in the order the database yields
        /// them; an empty list means none exist, while null means the query or mapping failed.
        /// </summary>
        public List<DeviceClassDurationSettings> GetDurationnameforBPandGlucoseMeasurements(int patientId)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                string adoqueryGetDeviceClassSingle = "select * from DeviceClassDurationSettings where PatientID = " + patientId + " and IsDeleted=false";
                DataTable dt = new DataTable();
                dt = oConnectionClass.ExecuteQuery(adoqueryGetDeviceClassSingle).Tables[0];
                return (from data in dt.AsEnumerable()
                                             select new DeviceClassDurationSettings()
                                             {
                                                 // Field<DateTime> and Field<int> throw on a DBNull
                                                 // value, so one row with an empty StartTime, EndTime
                                                 // or PatientID turns the whole result into null via
                                                 // the catch.
                                                 DeviceClassDurationSettingID = data.Field<Int32>("DeviceClassDurationSettingId"),
                                                 StartTime = data.Field<DateTime>("StartTime"),
                                                 EndTime = data.Field<DateTime>("EndTime"),
                                                 PatientId = data.Field<int>("PatientID"),
                                                 Duration = data.Field<string>("Duration"),
                                                 Source = data.Field<string>("Source")
                                             }).ToList();
            }
            catch (Exception ex)
            {
                // Log Error Message
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// Removes all history rows for the patient, whether or not the live settings rows are
        /// deleted, and returns the number removed; 0 also stands for failure.
        /// </summary>
        public int DeletefromDeviceDuartionSettingsHistoryTable(int patientId)
        {
            try
            {
                var oConnectionClass = new ConnectionClass();
                var deletePatient = "DELETE FROM DeviceClassDurationSettings_History where PatientID = " + patientId;
                return oConnectionClass.ExecuteNonQuery(deletePatient.ToString());
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }

        /// <summary>
        /// Inserts one glucose settings row and, outside synchronization, records it in the history
        /// table. RevisionCount starts at 0 during synchronization and 1 otherwise, and the value
        /// is written back onto the passed object.
        /// </summary>
        public int InsertGlucoseSettings(GlucoseSettings glucoseSettings)
        {
            int result = 0;
            if (GeneralDeclaration.IsSynchronization)
                glucoseSettings.RevisionCount = 0;
            else
                glucoseSettings.RevisionCount = 1;
            try
            {
                ConnectionClass oConnectionClass = new ConnectionClass();
                StringBuilder glucoseSettingsQuery = new StringBuilder();
                // The column order in this list must match the order of the values appended below.
                glucoseSettingsQuery.Append("Insert into GlucoseSettings (PatientId, DisplayUnit, TargetStartValue_mmol, TargetEndValue_mmol, TargetStartValue_mgdl, TargetEndValue_mgdl, CreatedDate,RevisionCount,Source,GlobalTime) values(");
                glucoseSettingsQuery.Append(glucoseSettings.PatientId + ",");
                glucoseSettingsQuery.Append("'" + EscapeSqlText(glucoseSettings.DisplayUnit) + "',");
                // Convert.ToDecimal turns a null target into 0, so a missing mmol or mg/dL bound
                // is stored as 0 rather than left empty; values are formatted in the user culture
                // and quoted.
                glucoseSettingsQuery.Append("'" + Convert.ToDecimal(glucoseSettings.TargetStartValue_mmol).ToString(GeneralDeclaration.UserMachineCultureInfo) + "'" + ",");
                glucoseSettingsQuery.Append("'" + Convert.ToDecimal(glucoseSettings.TargetEndValue_mmol).ToString(GeneralDeclaration.UserMachineCultureInfo) + "'" + ",");
                glucoseSettingsQuery.Append("'" + Convert.ToDecimal(glucoseSettings.TargetStartValue_mgdl).ToString(GeneralDeclaration.UserMachineCultureInfo) + "'" + ",");
                glucoseSettingsQuery.Append("'" + Convert.ToDecimal(glucoseSettings.TargetEndValue_mgdl).ToString(GeneralDeclaration.UserMachineCultureInfo) + "'" + ",");
                glucoseSettingsQuery.Append("'" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                glucoseSettingsQuery.Append(glucoseSettings.RevisionCount.ToString() + ", ");
                // Source.ToString() throws on a null Source, which ends in the catch with result
                // still 0.
                glucoseSettingsQuery.Append("'" + EscapeSqlText(glucoseSettings.Source.ToString()) + "', ");
                glucoseSettingsQuery.Append("'" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "')");
                result += oConnectionClass.ExecuteNonQuery(glucoseSettingsQuery.ToString());
                if (result > 0)
                {
                    // The new id is taken as the highest GlucoseSettingId in the table, which is
                    // the inserted row only if no other insert happened in between.
                    string query = "select max(GlucoseSettingId) as result from GlucoseSettings";

                    DataTable dt = new DataTable();
                    dt = oConnectionClass.ExecuteQuery(query).Tables[0];
                    var lastInserted = (from data in dt.AsEnumerable()
                                      select new
                                      {
                                          result = data.Field<int>("result")
                                      }).FirstOrDefault();
                    // If the id query returns no row, lastInserted is null and dereferencing it
                    // throws; the catch then returns the insert's count because it was already
                    // added to result.
                    if (!GeneralDeclaration.IsSynchronization)
                        InsertGlucoseSettingsHistory(SelectGlucoseSettingsById(lastInserted.result));
                }
            }
            catch (Exception ex)
            {
                // Log Error Message
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // Returns whatever was counted before the failure: 0 if the insert failed, 1 if
                // only the history step failed.
                return result;
            }
            return result;
        }

        /// <summary>
        /// Updates one settings row by GlucoseSettingID and, outside synchronization, adds a
        /// history entry from the re-read row. Outside synchronization RevisionCount is bumped on
        /// the passed object first, e.g. 3 becomes 4 and 4 is written; during synchronization the
        /// incoming count is written unchanged.
        /// </summary>
        public int UpdateGlucoseSettings(GlucoseSettings glucoseSettings)
        {
            int result = 0;
            if (GeneralDeclaration.IsSynchronization)
            { }
            else
                glucoseSettings.RevisionCount = glucoseSettings.RevisionCount + 1;
            try
            {
                ConnectionClass oConnectionClass = new ConnectionClass();
                StringBuilder glucoseSettingsQuery = new StringBuilder();
                glucoseSettingsQuery.Append("Update GlucoseSettings set ");
                glucoseSettingsQuery.Append("DisplayUnit = '" + EscapeSqlText(glucoseSettings.DisplayUnit) + "', ");
                // Unlike the insert, the targets use .Value, so a null target throws and the
                // method returns 0 without updating.
                glucoseSettingsQuery.Append("TargetStartValue_mmol = '" + glucoseSettings.TargetStartValue_mmol.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                glucoseSettingsQuery.Append("TargetEndValue_mmol = '" + glucoseSettings.TargetEndValue_mmol.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                glucoseSettingsQuery.Append("TargetStartValue_mgdl = '" + glucoseSettings.TargetStartValue_mgdl.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                glucoseSettingsQuery.Append("TargetEndValue_mgdl = '" + glucoseSettings.TargetEndValue_mgdl.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                glucoseSettingsQuery.Append("UpdatedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                glucoseSettingsQuery.Append("UpdatedSource = '" + EscapeSqlText(glucoseSettings.UpdatedSource) + "', ");
                glucoseSettingsQuery.Append("RevisionCount = " + glucoseSettings.RevisionCount + ",");
                glucoseSettingsQuery.Append("GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                glucoseSettingsQuery.Append("Revision = Revision + 1 ");
                // The update does not filter on IsDeleted, so a deleted row can also be changed.
                glucoseSettingsQuery.Append("where GlucoseSettingId = " + glucoseSettings.GlucoseSettingID);
                result += oConnectionClass.ExecuteNonQuery(glucoseSettingsQuery.ToString());
                if (result > 0 && !GeneralDeclaration.IsSynchronization)
                    InsertGlucoseSettingsHistory(SelectGlucoseSettingsById(glucoseSettings.GlucoseSettingID));
            }
            catch (Exception ex)
            {
                // Log Error Message
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return result;
            }
            return result;
        }

        /// <summary>
        /// Replaces Source on every GlucoseSettings row of the patient, deleted ones included, and
        /// bumps Revision; no history entry is written and RevisionCount is left as it is.
        /// </summary>
        public int UpdateGlucoseSettingsForSource(GlucoseSettings glucoseSettings, int patientId)
        {
            int result = 0;
            try
            {
                ConnectionClass oConnectionClass = new ConnectionClass();
                StringBuilder glucoseSettingsQuery = new StringBuilder();
                glucoseSettingsQuery.Append("Update GlucoseSettings set ");
                glucoseSettingsQuery.Append("Source='" + EscapeSqlText(glucoseSettings.Source) + "',");
                glucoseSettingsQuery.Append("UpdatedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                glucoseSettingsQuery.Append("Revision = Revision + 1 ");
                glucoseSettingsQuery.Append("where PatientId = " + patientId);

                result += oConnectionClass.ExecuteNonQuery(glucoseSettingsQuery.ToString());

            }
            catch (Exception ex)
            {
                // Log Error Message
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return result;
            }
            return result;
        }

        /// <summary>
        /// Returns the patient's first non-deleted settings row, or null when none exists or
        /// reading fails; with several such rows, which comes first depends on database order. Only
        /// the columns mapped below are selected, so CreatedDate, Source and the other audit fields
        /// stay at their defaults on the result.
        /// </summary>
        public GlucoseSettings SelectGlucoseSettingsByPatientID(int patientId)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                string glucoseSettingsQuery = "select GlucoseSettingId, PatientId, DisplayUnit, TargetStartValue_mmol, TargetEndValue_mmol, TargetStartValue_mgdl, TargetEndValue_mgdl,RevisionCount,GlobalTime from GlucoseSettings where IsDeleted = false and PatientID = " + patientId;
                DataTable oDataTable = new DataTable();
                oDataTable = oConnectionClass.ExecuteQuery(glucoseSettingsQuery).Tables[0];

                return (from data in oDataTable.AsEnumerable()
                             select new GlucoseSettings()
                             {
                                 // RevisionCount is read as a non-nullable Int32, so a DBNull
                                 // there makes the method return null.
                                 GlucoseSettingID = data.Field<Int32>("GlucoseSettingId"),
                                 PatientId = data.Field<Int32>("PatientId"),
                                 DisplayUnit = data.Field<string>("DisplayUnit"),
                                 TargetStartValue_mmol = data.Field<decimal?>("TargetStartValue_mmol"),
                                 TargetEndValue_mmol = data.Field<decimal?>("TargetEndValue_mmol"),
                                 TargetStartValue_mgdl = data.Field<decimal?>("TargetStartValue_mgdl"),
                                 TargetEndValue_mgdl = data.Field<decimal?>("TargetEndValue_mgdl"),
                                 RevisionCount = data.Field<Int32>("RevisionCount"),
                                 GlobalTime = data.Field<DateTime?>("GlobalTime")
                             }).FirstOrDefault();
            }
            catch (Exception ex)
            {
                // Log Error Message
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// Reads every column of one row by id, without the IsDeleted filter, so a deleted row is
        /// still returned; the insert and update methods feed this result to the history insert.
        /// Returns null if no row has that id.
        /// </summary>
        public GlucoseSettings SelectGlucoseSettingsById(int Id)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                string glucoseSettingsQuery = "select *  from GlucoseSettings where  GlucoseSettingId = " + Id;
                DataTable oDataTable = new DataTable();
                oDataTable = oConnectionClass.ExecuteQuery(glucoseSettingsQuery).Tables[0];

                return (from data in oDataTable.AsEnumerable()
                             select new GlucoseSettings()
                             {
                                 GlucoseSettingID = data.Field<Int32>("GlucoseSettingId"),
                                 PatientId = data.Field<Int32>("PatientId"),
                                 DisplayUnit = data.Field<string>("DisplayUnit"),
                                 TargetStartValue_mmol = data.Field<decimal?>("TargetStartValue_mmol"),
                                 TargetEndValue_mmol = data.Field<decimal?>("TargetEndValue_mmol"),
                                 TargetStartValue_mgdl = data.Field<decimal?>("TargetStartValue_mgdl"),
                                 TargetEndValue_mgdl = data.Field<decimal?>("TargetEndValue_mgdl"),
                                 CreatedDate = data.Field<DateTime>("CreatedDate"),
                                 UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                                 Revision = data.Field<Int32>("Revision"),
                                 DeletedDate = data.Field<DateTime?>("DeletedDate"),
                                 IsDeleted = data.Field<bool>("IsDeleted"),
                                 RevisionCount = data.Field<Int32>("RevisionCount"),
                                 GlobalTime = data.Field<DateTime?>("GlobalTime"),
                                 IsNewRecord = data.Field<Boolean>("IsNewRecord"),
                                 Source = data.Field<string>("Source"),
                                 UpdatedSource = data.Field<string>("UpdatedSource")
                             }).FirstOrDefault();
            }
            catch (Exception ex)
            {
                // Log Error Message
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// Lists all non-deleted settings rows for every patient, including Source but not audit
        /// dates; an empty list when there are none, null on failure.
        /// </summary>
        public List<GlucoseSettings> SelectAllGlucoseSettings()
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                string glucoseSettingsQuery = "select GlucoseSettingId, PatientId, DisplayUnit, TargetStartValue_mmol, TargetEndValue_mmol, TargetStartValue_mgdl, TargetEndValue_mgdl,RevisionCount,GlobalTime,Source from GlucoseSettings where IsDeleted = false";
                DataTable oDataTable = new DataTable();
                oDataTable = oConnectionClass.ExecuteQuery(glucoseSettingsQuery).Tables[0];

                return (from data in oDataTable.AsEnumerable()
                             select new GlucoseSettings()
                             {
                                 GlucoseSettingID = data.Field<Int32>("GlucoseSettingId"),
                                 PatientId = data.Field<Int32>("PatientId"),
                                 DisplayUnit = data.Field<string>("DisplayUnit"),
                                 TargetStartValue_mmol = data.Field<decimal?>("TargetStartValue_mmol"),
                                 TargetEndValue_mmol = data.Field<decimal?>("TargetEndValue_mmol"),
                                 TargetStartValue_mgdl = data.Field<decimal?>("TargetStartValue_mgdl"),
                                 TargetEndValue_mgdl = data.Field<decimal?>("TargetEndValue_mgdl"),
                                 RevisionCount = data.Field<Int32>("RevisionCount"),
                                 GlobalTime = data.Field<DateTime?>("GlobalTime"),
                                 Source = data.Field<string>("Source")
                             }).ToList();
            }
            catch (Exception ex)
            {
                // Log Error Message
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// Removes all glucose history rows for the patient and returns how many went; 0 also
        /// stands for failure.
        /// </summary>
        public int DeletefromGlucoseSettingsHistoryTable(int patientId)
        {
            try
            {
                var oConnectionClass = new ConnectionClass();
                var deletePatient = "DELETE FROM GlucoseSettings_History where PatientID = " + patientId;
                return oConnectionClass.ExecuteNonQuery(deletePatient.ToString());
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }

        /// <summary>
        /// Opens the database file at Path, not the default database, and removes every non-deleted
        /// patient except PatientID, leaving one live patient in that file. Rows already marked
        /// deleted are kept. The return value is 0 in every path; the delete's row count is not
        /// kept.
        /// </summary>
        public int DeleteDataForBackUp(int PatientID, string Path)
        {
            int result = 0;
            try
            {
                ConnectionClass oConnectionClass = new ConnectionClass();
                // The connection string names the Jet 4.0 provider with the file path and the
                // application's database password; GetBackUpDataOfSingleUser builds the same form.
                string oOleDbConnectionString = string.Format("Provider=Microsoft.Jet.OLEDB.4.0;" +
                   "Data Source=" + Path + ";Persist Security Info=True; Jet OLEDB:Database Password={0}", GeneralDeclaration.password);
                StringBuilder sQuery;

                sQuery = new StringBuilder();
                sQuery.Append("Delete From Patient where PatientID <> " + PatientID + " and IsDeleted = false");
                oConnectionClass.ExecuteNonQueryWithConnectionString(sQuery.ToString(), oOleDbConnectionString);
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return result;
            }
            return result;
        }

        /// <summary>
        /// Checks a backup file before restore and reports who it belongs to. Returns "Wrong
        /// Database." when the file holds more than one non-deleted patient, "First#Last" when the
        /// single patient's names match a non-deleted patient in the local database, an empty
        /// string when they match none, and "-1" on failure.
        /// </summary>
        public string GetBackUpDataOfSingleUser(string Path)
        {
            string retVal;
            try
            {
                ConnectionClass oConnectionClass = new ConnectionClass();
                string oOleDbConnectionString = string.Format("Provider=Microsoft.Jet.OLEDB.4.0;" +
                   "Data Source=" + Path + ";Persist Security Info=True; Jet OLEDB:Database Password={0}", GeneralDeclaration.password);
                StringBuilder sQuery;

                sQuery = new StringBuilder();
                sQuery.Append("Select * From Patient where  IsDeleted = false");
                DataTable oDataTable = new DataTable();
                // This and the clearing update below run against the backup file. The name lookup
                // after it uses the default connection, which is the local database.
                oDataTable = oConnectionClass.ExecuteQueryWithConnectionString(sQuery.ToString(), oOleDbConnectionString);
                // HV_RecordID is filled from the column named HV_RecoedID, the name the Patient
                // table uses; the clearing update below uses the same spelling.
                var data1 = (from data in oDataTable.AsEnumerable()
                             select new Patient()
                             {
                                 PatientID = data.Field<Int32>("PatientID"),
                                 PatientNo = data.Field<string>("PatientNo"),
                                 FirstName = data.Field<string>("FirstName"),
                                 LastName = data.Field<string>("LastName"),
                                 DOB = data.Field<DateTime?>("DOB"),
                                 HouseNumber = data.Field<string>("HouseNumber"),
                                 Street = data.Field<string>("Street"),
                                 City = data.Field<string>("City"),
                                 State = data.Field<string>("State"),
                                 Country = data.Field<string>("Country"),
                                 Telephone1 = data.Field<string>("Telephone1"),
                                 Telephone2 = data.Field<string>("Telephone2"),
                                 TargetSystolic = data.Field<int?>("TargetSystolic"),
                                 TargetDiastolic = data.Field<int?>("TargetDiastolic"),
                                 HeightCm = data.Field<int?>("HeightCm"),
                                 HeightFeet = data.Field<int?>("HeightFeet"),
                                 HeightInch = data.Field<int?>("HeightInch"),
                                 Gender = data.Field<Int16?>("Gender"),
                                 Zipcode = data.Field<string>("Zipcode"),
                                 Unit = data.Field<Int16?>("Unit"),
                                 HV_ApplicationID = data.Field<string>("HV_ApplicationID"),
                                 HV_PersonID = data.Field<string>("HV_PersonID"),
                                 HV_RecordID = data.Field<string>("HV_RecoedID"),
                                 HV_IsProvisioned = data.Field<bool>("HV_IsProvisioned"),
                                 HV_Email = data.Field<string>("HV_Email"),
                                 Password=data.Field<string>("Password"),
                                 UserLevel =data.Field<string>("UserLevel"),
                                 LocalProfileImage = data.Field<byte[]>("ProfileImage"),
                                 OnlineStorageMedium = data.Field<string>("OnlineStorageMedium")
                             }).ToList();
                if (data1 != null)
                {
                    foreach (Patient item in data1)
                    {
                        try
                        {
                            // The picture is looked up by PatientID; a non-empty image replaces
                            // the one read from the backup, e.g. 2048 bytes gives ProfilePicture
                            // true and DefaultPicture false.
                            UserProfilePicture pic = SelectUserProfilePictureByPatientId(item.PatientID, false);
                            if (pic != null && pic.ImageData != null && pic.ImageData.Length > 0)
                            {
                                item.LocalProfileImage = pic.ImageData;
                                item.ProfilePicture = (item.LocalProfileImage != null ? (item.LocalProfileImage.Length > 0 ? true : false) : false);
                                item.DefaultPicture = (item.LocalProfileImage == null ? true : (item.LocalProfileImage.Length > 0 ? false : true));
                            }
                            else
                            {
                                item.LocalProfileImage = item.LocalProfileImage;
                                item.ProfilePicture = item.ProfilePicture;
                                item.DefaultPicture = item.DefaultPicture;
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure for one patient only resets that patient's picture to the
                            // default and the loop goes on; it is not logged.
                            item.LocalProfileImage = null;
                            item.ProfilePicture = false;
                            item.DefaultPicture = true;
                        }
                    }
                }

                // Only the count decides the outcome: with zero patients the else branch runs and
                // data1[0] throws, so the caller gets "-1" after the clearing update has already
                // run.
                if (data1.Count > 1)
                {
                    retVal = "Wrong Database.";
                }
                else
                {
                    StringBuilder sQuery1 = new StringBuilder();
                    // Clears the online-storage link fields on every patient row in the backup
                    // file, with no where clause, before the names are compared.
                    sQuery1.Append("Update [Patient] set HV_PersonID = '',HV_RecoedID='',HV_Email='',HV_IsProvisioned= false ");
                    oConnectionClass.ExecuteNonQueryWithConnectionString(sQuery1.ToString(), oOleDbConnectionString);


                    StringBuilder sQuery3 = new StringBuilder();
                    // The match is by first and last name only, both taken from the single backup
                    // patient.
                    sQuery3.Append("Select * From [Patient] where  IsDeleted = false and FirstName = '" + EscapeSqlText(data1[0].FirstName) + "' and LastName = '" + EscapeSqlText(data1[0].LastName) + "'");
                    DataSet oDataSet3 = new DataSet();
                    oDataSet3 = oConnectionClass.ExecuteQuery(sQuery3.ToString());
                    if (oDataSet3.Tables[0].Rows.Count > 0)
                    {
                        // The two names are joined with '#' and correspond to the FirstName and
                        // LastName parameters of DeletePatientForRestoreData.
                        retVal = data1[0].FirstName + "#" + data1[0].LastName;
                    }
                    else
                    {
                        retVal = "";
                    }
                }
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                retVal = "-1";
            }
            return retVal;
        }
        /// <summary>
        /// Deletes non-deleted patients in the default database whose first and last names both
        /// equal the given ones, which can be more than one row; returns the count, 0 on failure or
        /// no match.
        /// </summary>
        public int DeletePatientForRestoreData(string FirstName, string LastName)
        {
            try
            {

                oConnectionClass = new ConnectionClass();
                StringBuilder sQuery;
                sQuery = new StringBuilder();
                sQuery.Append("Delete From Patient where ");
                sQuery.Append("IsDeleted = false and ");
                sQuery.Append(" FirstName = '" + EscapeSqlText(FirstName) + "' and LastName = '" + EscapeSqlText(LastName) + "'" );
                return oConnectionClass.ExecuteNonQuery(sQuery.ToString());
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }
    }
}
