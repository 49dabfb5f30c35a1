/*
 * Reads and writes the application's Settings row and each patient's UserSyncSettings row through
 * ConnectionClass, building SQL text by concatenation and passing text values through EscapeSql.
 * Local edits follow one path: UpdateSettings or the UserSyncSettings insert and update methods
 * change the row, read it back, and hand the fresh copy to a history method that serializes it to
 * JSON and queues it in SynchronizationQueue. Records received through synchronization take
 * another path, InsertUpdateSyncResponceforsettings, which writes a record only when no local row
 * already holds its values. State shared across calls lives in GeneralDeclaration, mainly the
 * selected patient id and the IsSynchronization flag. Errors are logged through
 * HelperMethods.ApplicationErrorLog and become null, 0, -1 or an empty string rather than being
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using MilaBex.Core.Utility;
using Newtonsoft.Json;
using MilaBex.Core;
namespace MilaBex.Data
{
    /// <summary>
    /// Each method opens its own ConnectionClass and the class keeps no fields, so an instance
    /// holds no state between calls. Reads of Settings map only the first row with FirstOrDefault,
    /// while the update statements on Settings carry no WHERE clause and so change every row of
    /// that table.
    /// </summary>
    public class SettingsRepository
    {
        /// <summary>
        /// Doubles single quotes so a text value stays inside its SQL literal.
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Example: it's becomes it''s, which the database reads back as it's. A null stays
            // null, and concatenated between two quotes it produces '', an empty text literal.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Header Form Load Function to populate settings data.
        /// </summary>
        /// <returns>Settings</returns>
        public Settings SelectSettings()
        {
            try
            {
                ConnectionClass connectionClass = new ConnectionClass();
                // The version column is queried and read as Vesrion in every method here; the
                // select list and the Field calls must use the same text or the lookup throws.
                string commandText = "select SettingID, DateFormat, TimeFormat, MetricFormat,RevisionCount,GlobalTime, [Language],Vesrion,Source, UpdateCheck from Settings";
                var dataTable = new DataTable();
                dataTable = connectionClass.ExecuteQuery(commandText).Tables[0];
                List<DataRow> settings = dataTable.AsEnumerable().Select(data => data).ToList();

                // Only the first row is mapped; an empty table gives null from FirstOrDefault
                // without an exception. MetricFormat1 parses the same text as MetricFormat with
                // Enum.Parse, which is case-sensitive, so text naming no Unit member throws and
                // the catch returns null. Is24Hours is true for "24-hours" in any casing, e.g.
                // "24-Hours", and false for "12-hours". IsAutomaticUpdateCheck turns the bool into
                // "True" or "False" and compares it to "true" ignoring case, which yields the
                // stored value; a NULL in UpdateCheck throws in Field<bool>.
                return dataTable.AsEnumerable().Select(data =>
                                        new Settings
                                        {
                                            SettingID = data.Field<int>("SettingID"),
                                            DateFormat = data.Field<string>("DateFormat"),
                                            TimeFormat = data.Field<string>("TimeFormat"),
                                            MetricFormat1 = (Unit)Enum.Parse(typeof(Unit), data.Field<string>("MetricFormat")),
                                            MetricFormat = data.Field<string>("MetricFormat"),
                                            Language = data.Field<string>("Language"),
                                            Source = data.Field<string>("Source"),
                                            RevisionCount = data.Field<int>("RevisionCount"),
                                            GlobalTime = data.Field<DateTime?>("GlobalTime"),
                                            Version = data.Field<string>("Vesrion"),
                                            Is24Hours = data.Field<string>("TimeFormat").Equals("24-hours", StringComparison.InvariantCultureIgnoreCase),
                                            IsAutomaticUpdateCheck = data.Field<bool>("UpdateCheck").ToString().Equals("true", StringComparison.InvariantCultureIgnoreCase)
                                        }).FirstOrDefault();
            }
            catch (Exception ex)
            {
                // The exception is swallowed here, so callers must read null as "settings could
                // not be read", as UpdateSettings does in its oldSettings check.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }
        /// <summary>
        /// get Application Version from Settings
        /// </summary>
        /// <returns>string</returns>
        public string GetApplicationVersion()
        {
            try
            {
                ConnectionClass connectionClass = new ConnectionClass();
                string commandText = "Select Vesrion from Settings";
                var dataTable = new DataTable();
                dataTable = connectionClass.ExecuteQuery(commandText).Tables[0];
                // With no Settings row FirstOrDefault gives null and reading Version throws; a
                // null Version throws at ToString as well. In both cases the catch logs it and the
                // caller gets an empty string.
                return (dataTable.AsEnumerable().Select(data => new Settings
                {
                    Version = data.Field<string>("Vesrion"),
                }).FirstOrDefault()).Version.ToString();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return string.Empty;
            }
        }
        /// <summary>
        /// Updates the Setting
        /// </summary>
        /// <param name="settings"></param>
        public int UpdateSettings(Settings settings)
        {

            try
            {
                // Read before the update runs. It is used only to decide whether the regenerated
                // Source is written; a null here, from a failed read or an empty table, leaves
                // Source unchanged.
                Settings oldSettings = SelectSettings();
                ConnectionClass connectionClass = new ConnectionClass();
                StringBuilder commandText = new StringBuilder();
                // Without a WHERE clause every row of Settings receives these values. Booleans and
                // numbers are concatenated without quotes, and a C# bool becomes True or False in
                // the text.
                commandText.Append("Update Settings set ");
                commandText.Append("[DateFormat] = '" + EscapeSql(settings.DateFormat) + "', ");
                commandText.Append("[TimeFormat] = '" + EscapeSql(settings.TimeFormat) + "', ");
                commandText.Append("[MetricFormat] = '" + EscapeSql(settings.MetricFormat) + "', ");
                commandText.Append("[Language] = '" + EscapeSql(settings.Language) + "', ");
                commandText.Append("[UpdateCheck] = " + settings.IsAutomaticUpdateCheck + ",");
                commandText.Append("[RevisionCount] = " + settings.RevisionCount + ",");
                string updatedSource = string.Empty;
                // Source is regenerated only for a selected patient whose id converts to a number
                // above zero, and only when GetPatientDeviceID returns an array whose second entry
                // is longer than 11 characters.
                if (GeneralDeclaration.currentSelectedPatientId.ConvertToInt32() > 0)
                {
                    string[] source = new string[2];
                    source = new UserRepository().GetPatientDeviceID(GeneralDeclaration.currentSelectedPatientId.ConvertToInt32());
                    if (source != null)
                    {
                        if (source[1].Length > 11)
                        {
                            // The three Substring calls need the first 11 characters: for a
                            // 12-character value they take characters 0–1, 2–4 and 5–10, which
                            // GenerateSource combines with the SET table prefix and 0.
                            updatedSource = GeneralMethods.GenerateSource(source[1].Substring(0, 2), source[1].Substring(2, 3), source[1].Substring(5, 6), TablePrefix.SET.ToString(), 0);
                            if (oldSettings != null)
                            {
                                commandText.Append("Source = '" + EscapeSql(updatedSource.ConvertToString()) + "',");
                            }
                        }
                    }
                }
                // UpdatedSource is taken as the caller passed it, while Source, when written, is
                // the value derived above.
                commandText.Append("UpdatedSource = '" + EscapeSql(settings.UpdatedSource) + "',");
                // GlobalTime is set to the current UTC time, written as text in the user machine's
                // culture format, so each successful save also moves GlobalTime.
                commandText.Append("[GlobalTime] = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "'");
                int result = connectionClass.ExecuteNonQuery(commandText.ToString());
                // result counts the affected rows. A snapshot is queued only when at least one row
                // changed, no synchronization is running and a patient is selected.
                // SelectSettingsForHistory runs after the update, so the queued JSON holds the new
                // values and the new GlobalTime.
                if (result > 0 && !GeneralDeclaration.IsSynchronization)
                {
                    if (GeneralDeclaration.currentSelectedPatientId.ConvertToInt32() > 0) { InsertSettingsHistory(SelectSettingsForHistory()); }
                }
                // Callers get the affected row count, or 0 when any step above threw.
                return result;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }

        /// <summary>
        /// Updates the Source of Settings from restore database when we restore Health mate 2.0 database  
        /// </summary>
        /// <param name="settings"></param>
        public int UpdateSettingsForSource(Settings settings)
        {

            try
            {
                ConnectionClass connectionClass = new ConnectionClass();
                StringBuilder commandText = new StringBuilder();
                commandText.Append("Update Settings set ");
                // Only Source changes, on every row, and nothing is queued for synchronization,
                // unlike UpdateSettings.
                commandText.Append("Source = '" + EscapeSql(settings.Source) + "'");
                return connectionClass.ExecuteNonQuery(commandText.ToString());
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }
        /// <summary>
        /// Delete Settings from History table when Delete Source is clicked.
        /// </summary>
        /// <param name="patientId"></param>
        public int DeletefromSettingsHistoryTable(int patientId)
        {
            try
            {
                ConnectionClass connectionClass = new ConnectionClass();
                // Removes every row of Settings_History; the caller gets the number of rows
                // deleted, or 0 after a logged error.
                string commandText = "DELETE FROM Settings_History ";
                return connectionClass.ExecuteNonQuery(commandText.ToString());
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }

        /// <summary>
        /// Reads all columns of the first Settings row, including the bookkeeping fields
        /// SelectSettings leaves out, such as UpdatedSource, the created, updated and deleted
        /// dates, Revision, the IsDeleted and IsNewRecord flags, DataUploadEnvironment,
        /// InterimVersion and FirstDayofWeek, to build the snapshot that InsertSettingsHistory
        /// serializes.
        /// </summary>
        public Settings SelectSettingsForHistory()
        {
            try
            {
                ConnectionClass connectionClass = new ConnectionClass();

                string commandText = "select * from Settings";
                var dataTable = new DataTable();
                dataTable = connectionClass.ExecuteQuery(commandText).Tables[0];
                List<DataRow> settings = dataTable.AsEnumerable().Select(data => data).ToList();

                // UpdateCheck, RevisionCount, IsDeleted, IsNewRecord and FirstDayofWeek are read
                // as non-nullable types, so a NULL in any of them throws and the method returns
                // null; the date columns and Revision accept NULL.
                return dataTable.AsEnumerable().Select(data =>
                                        new Settings
                                        {
                                            SettingID = data.Field<int>("SettingID"),
                                            DateFormat = data.Field<string>("DateFormat"),
                                            TimeFormat = data.Field<string>("TimeFormat"),
                                            MetricFormat = data.Field<string>("MetricFormat"),
                                            Language = data.Field<string>("Language"),
                                            IsAutomaticUpdateCheck = data.Field<bool>("UpdateCheck"),
                                            Version = data.Field<string>("Vesrion"),
                                            RevisionCount = data.Field<int>("RevisionCount"),
                                            Source = data.Field<string>("Source"),
                                            UpdatedSource = data.Field<string>("UpdatedSource"),
                                            GlobalTime = data.Field<DateTime?>("GlobalTime"),
                                            CreatedDate = data.Field<DateTime?>("CreatedDate"),
                                            UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                                            Revision = data.Field<int?>("Revision"),
                                            DeletedDate = data.Field<DateTime?>("DeletedDate"),
                                            IsDeleted = data.Field<bool>("IsDeleted"),
                                            IsNewRecord = data.Field<bool>("IsNewRecord"),
                                            DataUploadEnvironment = data.Field<string>("DataUploadEnvironment"),
                                            InterimVersion = data.Field<string>("InterimVersion"),
                                            FirstDayofWeek = data.Field<int>("FirstDayofWeek"),
                                        }).FirstOrDefault();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }


        /// <summary>
        /// Gets the Hearth Vault - Microsoft Online Services - URLs for currently selected region
        /// Also selects/specifies the ApplicationId / Client ID of HealthMate
        /// </summary>
        /// <returns>HVOnlineStorage data, type of HVOnlineStorage class</returns>
        public HVOnlineStorage GetHealthVaultURLsOfSelectedRegion()
        {
            try
            {
                var connectionClass = new ConnectionClass();

                var commandText = new StringBuilder();

                // OnlineStorage is read without a filter and only its first row is used.
                commandText.Append("Select ApplicationId, ShellURL, HealthServiceURL FROM OnlineStorage");

                var dataTable = new DataTable();

                dataTable = connectionClass.ExecuteQuery(commandText.ToString()).Tables[0];
                // With no row, data is null and the first Field call throws, so the caller gets
                // null from the catch rather than an object with empty URLs.
                DataRow data = dataTable.AsEnumerable().Select(data1 => data1).FirstOrDefault();


                // ApplicationId goes through HelperMethods.GetEmptyGUIDIfNull before being turned
                // into text; the two URLs are copied as stored, and a NULL column comes through as
                // null.
                return new HVOnlineStorage
                {
                    ApplicationId = HelperMethods.GetEmptyGUIDIfNull(data.Field<string>("ApplicationId")).ToString(),
                    ShellURL = data.Field<string>("ShellURL"),
                    HealthServiceURL = data.Field<string>("HealthServiceURL"),
                };

            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// Select Settings for sync 
        /// </summary>
        /// <returns></returns>
        public List<Settings> SelectSettingsforsynchronization()
        {
            try
            {
                ConnectionClass connectionClass = new ConnectionClass();
                connectionClass = new ConnectionClass();
                // Reads every row of Settings_History, not just the first, so the caller receives
                // all stored snapshots.
                string commandText = "select * from Settings_History ";
                var dataTable = new DataTable();
                dataTable = connectionClass.ExecuteQuery(commandText).Tables[0];

                // An empty history table gives an empty list while a failure gives null, so
                // callers can tell the two apart. Is24Hours and IsAutomaticUpdateCheck are derived
                // the same way as in SelectSettings.
                return (from data in dataTable.AsEnumerable()
                                          select new Settings()
                                          {
                                              SettingID = data.Field<int>("SettingID"),
                                              DateFormat = data.Field<string>("DateFormat"),
                                              TimeFormat = data.Field<string>("TimeFormat"),
                                              MetricFormat = data.Field<string>("MetricFormat"),
                                              Language = data.Field<string>("Language"),
                                              RevisionCount = data.Field<int>("RevisionCount"),
                                              GlobalTime = data.Field<DateTime?>("GlobalTime"),
                                              Is24Hours = data.Field<string>("TimeFormat").Equals("24-hours", StringComparison.InvariantCultureIgnoreCase),
                                              IsAutomaticUpdateCheck = data.Field<bool>("UpdateCheck").ToString().Equals("true", StringComparison.InvariantCultureIgnoreCase),
                                              Version = data.Field<string>("Vesrion"),
                                              InterimVersion = data.Field<string>("InterimVersion"),
                                              CreatedDate = data.Field<DateTime?>("CreatedDate"),
                                              IsNewRecord = data.Field<bool>("IsNewRecord"),
                                              IsDeleted = data.Field<bool>("IsDeleted"),
                                              FirstDayofWeek = data.Field<int>("FirstDayofWeek")
                                          }).ToList();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }
        /// <summary>
        /// Inserts the settings data for synchronization
        /// </summary>
        /// <param name="settingsData"></param>
        /// <returns></returns>
        public List<int> InsertUpdateSyncResponceforsettings(List<Settings> settingsData)
        {
            // result gets one entry per processed record in input order: 1 when the update was
            // sent, 0 when a matching local row made it unnecessary, and a final -1 if an
            // exception stopped the loop. Example: three records where the second matches and the
            // third throws give [1, 0, -1].
            var result = new List<int>();
            List<string> commandtextList = new List<string>();
            ConnectionClass connectionClass = new ConnectionClass();
            try
            {
                // A null settingsData throws at the foreach and the caller receives a list holding
                // only -1.
                foreach (var setting in settingsData)
                {
                    connectionClass = new ConnectionClass();
                    // A server record counts as already applied when a local row has the same date
                    // format, time format, units, language, first day of week, update check and
                    // deleted flag. In that case the record is skipped with result 0.
                    var query = "select * from Settings where [DateFormat] = '" + EscapeSql(setting.DateFormat.ConvertToString()) + "' and [TimeFormat] = '" + EscapeSql(setting.TimeFormat.ConvertToString()) + "' " +
                        "and  [MetricFormat] = '" + EscapeSql(setting.MetricFormat.ConvertToString()) + "' and [Language] = '" + EscapeSql(setting.Language.ConvertToString()) + "'" +
                        " and [FirstDayofWeek] = " + setting.FirstDayofWeek + " and [UpdateCheck] = " + setting.IsAutomaticUpdateCheck + " and IsDeleted = " + (setting.IsDeleted ?? false);
                    var dataTable1 = new DataTable();
                    dataTable1 = connectionClass.ExecuteQuery(query).Tables[0];
                    // No matching row means the local Settings do not already hold these values,
                    // so the record's values are written to Settings; a match skips the record.
                    if (dataTable1 == null || dataTable1.Rows.Count == 0)
                    {
                        StringBuilder commandText = new StringBuilder();
                        commandText.Append("Update Settings set ");
                        commandText.Append("[DateFormat] = '" + EscapeSql(setting.DateFormat.ConvertToString()) + "', ");
                        commandText.Append("[TimeFormat] = '" + EscapeSql(setting.TimeFormat.ConvertToString()) + "', ");
                        commandText.Append("[MetricFormat] = '" + EscapeSql(setting.MetricFormat.ConvertToString()) + "', ");
                        commandText.Append("[Language] = '" + EscapeSql(setting.Language.ConvertToString()) + "', ");
                        commandText.Append("[UpdateCheck] = " + setting.IsAutomaticUpdateCheck + ",");
                        commandText.Append("[RevisionCount] = " + setting.RevisionCount + ",");
                        commandText.Append("[FirstDayofWeek] = " + setting.FirstDayofWeek + ",");
                        // IsNewRecord is written as false here whatever the incoming record holds.
                        commandText.Append("IsNewRecord = false,");




                        // Each nullable date becomes the SQL keyword Null when empty; a present
                        // date is written as quoted text in the user machine's culture format, the
                        // same format used for GlobalTime in this class.
                        if (setting.CreatedDate == null)
                            commandText.Append("CreatedDate= Null,");
                        else
                            commandText.Append("CreatedDate ='" + setting.CreatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        if (setting.UpdatedDate == null)
                            commandText.Append("UpdatedDate =Null,");
                        else
                            commandText.Append("UpdatedDate ='" + setting.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        commandText.Append("Revision=" + (setting.Revision == 0 ? 0 : setting.Revision) + ",");
                        if (setting.DeletedDate == null)
                            commandText.Append("DeletedDate =Null,");
                        else
                            commandText.Append("DeletedDate ='" + setting.DeletedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        commandText.Append("UpdatedSource ='" + EscapeSql(setting.UpdatedSource) + "',");
                        // GlobalTime is copied from the record rather than set to now. It must
                        // have a value, since Value on an empty one throws and the catch ends the
                        // loop.
                        commandText.Append("[GlobalTime] = '" + setting.GlobalTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        commandText.Append("IsDeleted=" + setting.IsDeleted);

                        // The statement is added to commandtextList and the list is handed to
                        // ExecuteNonQueryList; 1 is recorded once that call returns without
                        // throwing.
                        commandtextList.Add(commandText.ToString());
                        connectionClass.ExecuteNonQueryList(commandtextList);
                        result.Add(1);
                    }
                    else
                        result.Add(0);
                }
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                result.Add(-1);
            }
            return result;
        }
        /// <summary>
        /// Insert Settings history
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        public int InsertSettingsHistory(Settings settings)
        {
            try
            {
                // A null snapshot, which SelectSettingsForHistory returns after a failed read,
                // queues nothing and returns 0.
                if (settings != null)
                {
                    var SynchronizationQueue = new SynchronizationQueue();
                    // The queue entry is tagged with the Settings name from MedicationTableList
                    // and the currently selected patient, and RecordData holds the object
                    // serialized to JSON with Newtonsoft.Json.
                    SynchronizationQueue.TableName = MedicationTableList.Settings.ToString();
                    SynchronizationQueue.UserId = GeneralDeclaration.currentSelectedPatientId;
                    string objectName = JsonConvert.SerializeObject(settings);
                    SynchronizationQueue.RecordData = objectName;
                    // The return value is whatever CommonRepository.InsertSynchronizationQueue
                    // reports.
                    return CommonRepository.InsertSynchronizationQueue(SynchronizationQueue);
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
        /// Check Valid Version To Restore Database
        /// </summary>
        /// <param name="ConnectionString"></param>
        /// <param name="supportVersion"></param>
        /// <returns></returns>
        public bool IsValidVersionToRestoreDB(string ConnectionString, string supportVersion)
        {
            // Starts false, so a null result or an empty table means the version is not accepted.
            bool result = false;
            try
            {
                var connectionClass = new ConnectionClass();

                var query = "select * from Settings";
                DataTable dataTable = new DataTable();
                // The query runs against the database given by the ConnectionString argument, not
                // the application's default connection.
                dataTable = connectionClass.ExecuteQueryWithConnectionString(query, ConnectionString);
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    // Only the first row's Vesrion is checked, with a case-sensitive substring
                    // test: a supportVersion of "2.0,2.1" accepts a stored "2.1". A null
                    // supportVersion throws and the catch returns false.
                    if (supportVersion.Contains(dataTable.Rows[0]["Vesrion"].ConvertToString()))
                    {
                        result = true;
                    }
                }
               
                return result;
            }
            catch (Exception ex)
            {
                result = false;
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return result;
            }
        }
        #region PCLSpecificMethods
        #region UserSyncSettings
        /// <summary>
        /// Selects the User Sync setting of a patient from database in WIN PC 
        /// </summary>
        /// <param name="patientID"></param>
        public UserSyncSettings SelectUserSyncSettingsByPatientID(int patientID)
        {
            try
            {
                var connectionClass = new ConnectionClass();
                // Deleted rows are skipped, so after DeletefromUserSyncSettingTable this finds
                // nothing for that patient. patientID is an int, so it enters the query text as
                // plain digits.
                var query = "select * from UserSyncSettings where IsDeleted = false AND UserId = " + patientID;
                DataTable dataTable = new DataTable();
                dataTable = connectionClass.ExecuteQuery(query).Tables[0];
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    List<DataRow> userSyncSettingData = dataTable.AsEnumerable().Select(data => data).ToList();

                    // Only the first matching row is mapped. No row and a failed read both give
                    // null, and InsertUserSyncSettingsHistory then queues nothing. Revision is
                    // read as a non-nullable int, so a NULL there throws and returns null.
                    return dataTable.AsEnumerable()
                                     .Select(data => new UserSyncSettings
                                     {
                                         SyncSettingsId = data.Field<int>("SyncSettingsId"),
                                         UserId = data.Field<int>("UserId"),
                                         IsAutoSync = data.Field<bool>("IsAutoSync").ToString().Equals("true", StringComparison.InvariantCultureIgnoreCase),
                                         SyncTimeInterval = data.Field<int>("SyncTimeInterval"),
                                         GlobalTime = data.Field<DateTime?>("GlobalTime"),
                                         Source = data.Field<string>("Source"),
                                         UpdatedSource = data.Field<string>("UpdatedSource").ConvertToString(),
                                         Revision = data.Field<int>("Revision"),
                                         AccessToken = data.Field<string>("AccessToken"),
                                         AccessTokenExpirationDateTime = data.Field<DateTime?>("AccessTokenExpirationDateTime")
                                     }).FirstOrDefault();
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }
        /// <summary>
        /// Inserts the User Sync setting Into database in WIN PC 
        /// </summary>
        /// <param name="userSyncSettingData"></param>
        public int InsertUserSyncSettings(UserSyncSettings userSyncSettingData)
        {
            try
            {
                var connectionClass = new ConnectionClass();
                var commandText = new StringBuilder();

                // IsDeleted is inserted as false and GlobalTime as the current UTC time;
                // UpdatedSource and AccessTokenExpirationDateTime are not in the column list, so
                // the insert leaves them to the table.
                commandText.Append("Insert Into [UserSyncSettings](UserId,IsAutoSync,SyncTimeInterval,IsDeleted,GlobalTime,Revision,AccessToken,Source) ");
                commandText.Append("values( ");
                commandText.Append(userSyncSettingData.UserId + ", ");
                // With auto-sync off the interval is stored as 0 whatever the caller passed; with
                // it on, SyncTimeInterval is written as given.
                if (userSyncSettingData.IsAutoSync.ConvertToBoolean())
                {
                    commandText.Append("true, ");
                    commandText.Append(userSyncSettingData.SyncTimeInterval + ", ");
                }
                else
                {
                    commandText.Append("false, ");
                    commandText.Append(0 + ", ");
                }

                commandText.Append("false, ");
                commandText.Append("'" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                commandText.Append(userSyncSettingData.Revision.ToString() + ", ");
                commandText.Append("'" + EscapeSql(userSyncSettingData.AccessToken) + "',");
                commandText.Append("'" + EscapeSql(userSyncSettingData.Source) + "')");
                var result = connectionClass.ExecuteNonQuery(commandText.ToString());
                // After a successful insert, the last used identity for UserSyncSettings is
                // recorded from the six characters of Source starting at index 14, then the row is
                // read back and queued for sync. Source needs at least 20 characters with an
                // integer in that range; otherwise the exception is raised after the insert and
                // the method returns -1.
                if (result > 0)
                {
                    new CommonRepository().UpdateLastUsedIdentity(userSyncSettingData.UserId, MedicationTableList.UserSyncSettings.ToString()
                , Convert.ToInt32(userSyncSettingData.Source.Substring(14, 6)));
                    InsertUserSyncSettingsHistory(SelectUserSyncSettingsByPatientID(userSyncSettingData.UserId));
                }

                return result;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // -1 marks a failure here, while UpdateUserSyncSettings returns 0 on failure.
                return -1;
            }
        }
        /// <summary>
        /// Updates the User Sync setting Into database in WIN PC 
        /// </summary>
        /// <param name="userSyncSettingData"></param>
        public int UpdateUserSyncSettings(UserSyncSettings userSyncSettingData)
        {
            try
            {
                var connectionClass = new ConnectionClass();
                var commandText = new StringBuilder();

                commandText.Append("Update UserSyncSettings set ");
                commandText.Append("[UserId] = " + userSyncSettingData.UserId + ", ");
                // IsAutoSync is written as a literal true or false from ConvertToBoolean.
                // SyncTimeInterval is written in both branches, unlike InsertUserSyncSettings,
                // which stores 0 when auto-sync is off.
                if (userSyncSettingData.IsAutoSync.ConvertToBoolean())
                {
                    commandText.Append("[IsAutoSync] = true,");
                    commandText.Append("[SyncTimeInterval] = " + userSyncSettingData.SyncTimeInterval.ConvertToInt32() + ", ");
                }
                else
                {
                    commandText.Append("[IsAutoSync] = false,");
                    commandText.Append("[SyncTimeInterval] = " + userSyncSettingData.SyncTimeInterval.ConvertToInt32() + ", ");
                }
                commandText.Append("[Revision] =  " + userSyncSettingData.Revision.ConvertToInt32() + ", ");
                commandText.Append("AccessToken = '" + EscapeSql(userSyncSettingData.AccessToken.ConvertToString()) + "',");
                commandText.Append("UpdatedSource = '" + EscapeSql(userSyncSettingData.UpdatedSource.ConvertToString()) + "',");
                // GlobalTime is reset to the current UTC time on each update, as in
                // UpdateSettings.
                commandText.Append("[GlobalTime] = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                // A user without a cloud account has no expiration time: it is written as Null.
                commandText.Append("[AccessTokenExpirationDateTime] = " + (userSyncSettingData.AccessTokenExpirationDateTime.HasValue ? "'" + userSyncSettingData.AccessTokenExpirationDateTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "'" : "Null"));
                // Only the patient's non-deleted row can change; if that row was soft-deleted,
                // result is 0 and nothing is queued.
                commandText.Append(" Where IsDeleted = false AND UserId = " + userSyncSettingData.UserId.ConvertToInt32());
                var result = connectionClass.ExecuteNonQuery(commandText.ToString());
                if (result > 0)
                {
                    // The row is read again after the update, so the queued history entry carries
                    // the stored values, including the new GlobalTime.
                    InsertUserSyncSettingsHistory(SelectUserSyncSettingsByPatientID(userSyncSettingData.UserId.ConvertToInt32()));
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
        /// Inserts UserSyncSettings in History Table 
        /// </summary>
        /// <param name="userSyncSettingData"></param>
        public int InsertUserSyncSettingsHistory(UserSyncSettings userSyncSettingData)
        {
            try
            {
                // A null row, which SelectUserSyncSettingsByPatientID returns when nothing matches
                // or the read fails, queues nothing and returns 0.
                if (userSyncSettingData != null)
                {
                    var synchronizationQueue = new SynchronizationQueue();
                    // Unlike InsertSettingsHistory, the entry is tagged with the row's own UserId
                    // rather than the globally selected patient.
                    synchronizationQueue.TableName = MedicationTableList.UserSyncSettings.ToString();
                    synchronizationQueue.UserId = userSyncSettingData.UserId.ConvertToInt32();
                    string objectName = JsonConvert.SerializeObject(userSyncSettingData);
                    synchronizationQueue.RecordData = objectName;
                    return CommonRepository.InsertSynchronizationQueue(synchronizationQueue);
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
        /// Marks the UserSyncSettings of a patient as deleted.
        /// </summary>
        /// <param name="patientId"></param>
        public int DeletefromUserSyncSettingTable(int patientId)
        {
            try
            {
                var connectionClass = new ConnectionClass();
                connectionClass = new ConnectionClass();
                StringBuilder commandText = new StringBuilder();
                // A soft delete: the row stays, IsDeleted becomes true, Revision goes up by one
                // and GlobalTime moves to now. Only rows with IsDeleted = false match, so a second
                // call for the same patient changes nothing and returns 0. Unlike the update
                // methods, nothing is queued for synchronization.
                commandText.Append("Update UserSyncSettings set ");
                commandText.Append("IsDeleted = true, ");
                commandText.Append("Revision = Revision + 1,");
                commandText.Append("GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "' ");
                commandText.Append("where IsDeleted = false AND UserId = " + patientId);
                return connectionClass.ExecuteNonQuery(commandText.ToString());
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }
        #endregion 

        #endregion
    }
}
