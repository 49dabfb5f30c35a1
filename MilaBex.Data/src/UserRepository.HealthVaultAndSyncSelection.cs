/*
 * Reads and writes one patient's settings, profile and sync data by building SQL text and running
 * it through ConnectionClass. String values are spliced into the statement with single quotes
 * doubled, and numeric IDs are appended unquoted. Update and delete methods return the
 * affected-row count. Select methods map each row of the first result table onto an entity, and
 * the Select...forSynchronization methods read the _History tables filtered by patient ID. Some
 * methods reassign the class member oConnectionClass while others use a local of the same name.
 * Exceptions raised inside each try block are written to the application error log, and the method
 * returns 0 or null instead of rethrowing.
 */
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using MilaBex.Core.Utility;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

namespace MilaBex.Data
{
    /// <summary>
    /// This class holds all User related DB Access methods
    /// </summary>
    public partial class UserRepository
    {
        /// <summary>
        /// This method is used to Update the activity Sensor Settings in the database against the Clinis Source of record.
        /// </summary>
        /// <param name="activitySensorSettings"></param>
        /// <param name="patientId"></param>
        /// <returns></returns>
        public int UpdateActivitySensorSettingsForSource(ASSettings activitySensorSettings, int patientId)
        {
            // Stays 0 unless ExecuteNonQuery returns, so a failure before or during execution
            // reports zero affected rows.
            int rowEffected = 0;

            try
            {
                ConnectionClass oConnectionClass = new ConnectionClass();
                StringBuilder strActivitySensorSettings = new StringBuilder();

                strActivitySensorSettings.Append("Update ASSettings set ");
                // A null Source is written as an empty string. Doubling each single quote keeps a
                // value such as O'Brien inside the SQL literal, giving 'O''Brien'.
                strActivitySensorSettings.Append("Source= '" + (activitySensorSettings.Source ?? "").Replace("'", "''") + "',");
                // The timestamp is local time formatted with the user's machine culture, so the
                // text the database receives depends on that culture's date pattern.
                strActivitySensorSettings.Append("UpdatedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                // Revision is bumped in SQL from its stored value, so repeated calls keep
                // increasing it by one per call.
                strActivitySensorSettings.Append("Revision = Revision + 1 ");
                // The filter is only by patient, so every ASSettings row belonging to that patient
                // gets the same Source, date and revision bump.
                strActivitySensorSettings.Append("where PatientID = " + patientId);

                // Holds the number of rows the UPDATE touched; 0 means no ASSettings row exists
                // for the patient.
                rowEffected += oConnectionClass.ExecuteNonQuery(strActivitySensorSettings.ToString());
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // Returns the still-zero counter, so callers cannot tell a failed update from a
                // patient with no settings row.
                return rowEffected;
            }

            return rowEffected;
        }


        /// <summary>
        /// This method is used to Delete the data from AS settings History for Selected Patient
        /// </summary>
        /// <returns></returns>
        public int DeletefromAsSettingsHistoryTable(int patientId)
        {
            int result;
            try
            {
                ConnectionClass oConnectionClass = new ConnectionClass();

                // Removes every ASSettings_History row for the patient in one statement.
                string qryInsert = "DELETE FROM ASSettings_History where PatientID = " + patientId;

                result = oConnectionClass.ExecuteNonQuery(qryInsert.ToString());
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // Zero is returned on error as well as when nothing was deleted, so the two cases
                // look the same to a caller.
                return 0;
            }

            return result;
        }

        /// <summary>
        /// This method is used to Get Personal Health Vault Information For All Users
        /// </summary>
        /// <returns></returns>
        public List<HVRequiredFields> GetHealthVaultInformationForAllUsers()
        {

            string StrSql;
            DataTable oDataTable;
            try
            {
                // Assigns the class-level oConnectionClass rather than a local, so the connection
                // object is shared with other methods of this class that do the same.
                oConnectionClass = new ConnectionClass();
                // Soft-deleted patients are excluded; the column name HV_RecoedID must match the
                // table exactly as written.
                StrSql = "select PatientID, HV_PersonID, HV_RecoedID from Patient Where IsDeleted = false";
                oDataTable = new DataTable();

                // Only the first table of the returned DataSet is used.
                oDataTable = oConnectionClass.ExecuteQuery(StrSql).Tables[0];
                List<DataRow> listOfData = oDataTable.AsEnumerable().Select(data => data).ToList();


                var finalResult = new List<HVRequiredFields>();
                foreach (var item in listOfData)
                {
                    var hvrequiredFields = new HVRequiredFields();

                    // Field<int> throws on a DBNull PatientID, which drops into the catch and
                    // discards the whole list.
                    hvrequiredFields.PatientId = item.Field<int>("PatientID");
                    //in case of DBNull assaigning emptyGUID
                    hvrequiredFields.PersonId = HelperMethods.GetEmptyGUIDIfNull(item.Field<string>("HV_PersonID"));
                    hvrequiredFields.RecordId = HelperMethods.GetEmptyGUIDIfNull(item.Field<string>("HV_RecoedID"));

                    finalResult.Add(hvrequiredFields);
                }

                // An empty list comes back when there are no patients, which is distinct from the
                // null returned on error.
                return finalResult;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // Null here means the query or mapping failed, not that there were no rows.
                return null;
            }
        }

        /// <summary>
        /// This method is used to Get Health Vault Data By FirstName And LastName In UploadFile Folder
        /// </summary>
        /// <param name="FirstName"></param>
        /// <param name="LastName"></param>
        /// <returns></returns>
        public HVRequiredFields GetHealthVaultDataByFirstNameAndLastName(string FirstName, string LastName)
        {
            try
            {
                // Reuses the shared oConnectionClass member, as the other HealthVault and select
                // methods do.
                oConnectionClass = new ConnectionClass();

                var strBuilder = new StringBuilder();
                strBuilder.Append("select PatientID, HV_PersonID, HV_RecoedID From Patient where ");
                strBuilder.Append("IsDeleted = false and ");
                // Both names must match exactly. Nulls become empty strings and single quotes are
                // doubled, so FirstName "D'Ann" is sent as 'D''Ann'.
                strBuilder.Append(" FirstName = '" + (FirstName ?? "").Replace("'", "''") + "' and LastName = '" + (LastName ?? "").Replace("'", "''") + "'");


                DataTable oDataTable = new DataTable();
                oDataTable = oConnectionClass.ExecuteQuery(strBuilder.ToString()).Tables[0];
                // Only the first matching row is used; if two active patients share the same first
                // and last name, which one is returned depends on the row order the database
                // yields.
                var dataList = oDataTable.AsEnumerable().Select(data => data).FirstOrDefault();

                // With no matching row, control falls through to the final return null, the same
                // value returned on error.
                if (dataList != null)
                    return new HVRequiredFields
                    {
                        PatientId = dataList.Field<int>("PatientID"),
                        PersonId = HelperMethods.GetEmptyGUIDIfNull(dataList.Field<string>("HV_PersonID")),
                        RecordId = HelperMethods.GetEmptyGUIDIfNull(dataList.Field<string>("HV_RecoedID"))
                    };
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }

            return null;
        }

        /// <summary>
        /// This Method Is Used To Update The ShellURl and Health Service URl Based On Selected RegionRegion
        /// </summary>
        /// <param name="hvOnlineStorage"></param>
        /// <returns></returns>
        public int UpdateHealthVaultURLsBasedOnSelectedRegion(HVOnlineStorage hvOnlineStorage)
        {
            try
            {
                oConnectionClass = new ConnectionClass();

                StringBuilder strOnlineStorage = new StringBuilder();

                // The UPDATE has no WHERE clause, so every row in OnlineStorage receives the same
                // two URLs.
                strOnlineStorage.Append("Update OnlineStorage set ");
                // Null URLs are stored as empty strings, and quotes are doubled as elsewhere in
                // this class.
                strOnlineStorage.Append("ShellURL = '" + (hvOnlineStorage.ShellURL ?? "").Replace("'", "''") + "', ");
                strOnlineStorage.Append("HealthServiceURL = '" + (hvOnlineStorage.HealthServiceURL ?? "").Replace("'", "''") + "' ");

                // Returns how many OnlineStorage rows were rewritten, which is 0 if the table is
                // empty.
                return oConnectionClass.ExecuteNonQuery(strOnlineStorage.ToString());
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }

        /// <summary>
        /// This Method is Used To Retriev the Glucose Settings For the Selected Patient
        /// </summary>
        /// <param name="patientId"></param>
        /// <returns></returns>
        public List<GlucoseSettings> SelectGlucoseSettingsforSynchronization(int patientId)
        {
            string StrSql;
            DataTable oDataTable;
            try
            {
                oConnectionClass = new ConnectionClass();

                // Reads the history copy of the glucose settings, not the live GlucoseSettings
                // table.
                StrSql = "select * from GlucoseSettings_History where PatientID = " + patientId;
                oDataTable = new DataTable();
                oDataTable = oConnectionClass.ExecuteQuery(StrSql).Tables[0];

                // Columns read as non-nullable types (IDs, revisions, CreatedDate, flags) throw on
                // DBNull, which sends the method to the catch and returns null for the whole list.
                // Columns read as nullable types map DBNull to null.
                return oDataTable.AsEnumerable().Select(data => new GlucoseSettings
                {
                    GlucoseSettingID = data.Field<int>("GlucoseSettingId"),
                    PatientId = data.Field<int>("PatientId"),
                    DisplayUnit = data.Field<string>("DisplayUnit"),
                    TargetStartValue_mmol = data.Field<decimal?>("TargetStartValue_mmol"),
                    TargetEndValue_mmol = data.Field<decimal?>("TargetEndValue_mmol"),
                    TargetStartValue_mgdl = data.Field<decimal?>("TargetStartValue_mgdl"),
                    TargetEndValue_mgdl = data.Field<decimal?>("TargetEndValue_mgdl"),
                    RevisionCount = data.Field<int>("RevisionCount"),
                    GlobalTime = data.Field<DateTime?>("GlobalTime"),
                    Revision = data.Field<int>("Revision"),
                    CreatedDate = data.Field<DateTime>("CreatedDate"),
                    IsNewRecord = data.Field<bool>("IsNewRecord"),
                    IsDeleted = data.Field<bool>("IsDeleted"),
                    Source = data.Field<string>("Source")
                }).ToList();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// This Method is Used To Retrieve The Activity Sensor Settings For the selected Patient
        /// </summary>
        /// <param name="patientId"></param>
        /// <returns></returns>
        public List<ASSettings> SelectASSettingsforSynchronization(int patientId)
        {
            string StrSql;
            DataTable oDataTable;
            try
            {
                oConnectionClass = new ConnectionClass();

                // Selects all columns from ASSettings_History for one patient, so every history
                // row for that patient becomes one ASSettings entry.
                StrSql = "select * from ASSettings_History where PatientID = " + patientId;
                oDataTable = new DataTable();
                oDataTable = oConnectionClass.ExecuteQuery(StrSql).Tables[0];

                // Nullable int and decimal columns are passed through HelperMethods.ConvertToInt
                // and ConvertToDecimal before assignment. RevisionCount, Revision, CreatedDate and
                // the flags are read directly, so a DBNull in any of them aborts the list.
                return oDataTable.AsEnumerable().Select(data => new ASSettings
                {
                    ASSettingsID = HelperMethods.ConvertToInt(data.Field<int>("ASSettingsID")),
                    PatientID = HelperMethods.ConvertToInt(data.Field<int?>("PatientID")),
                    GoalSteps = HelperMethods.ConvertToInt(data.Field<int?>("GoalSteps")),
                    WeightPound = HelperMethods.ConvertToDecimal(data.Field<decimal?>("WeightPound")),
                    WeightKg = HelperMethods.ConvertToDecimal(data.Field<decimal?>("WeightKg")),
                    StrideWalkCM = HelperMethods.ConvertToInt(data.Field<int?>("StrideWalkCM")),
                    StrideWalkFt = HelperMethods.ConvertToInt(data.Field<int?>("StrideWalkFt")),
                    StrideWalkInch = HelperMethods.ConvertToInt(data.Field<int?>("StrideWalkInch")),
                    StrideRunCM = HelperMethods.ConvertToInt(data.Field<int?>("StrideRunCM")),
                    StrideRunFt = HelperMethods.ConvertToInt(data.Field<int?>("StrideRunFt")),
                    StrideRunInch = HelperMethods.ConvertToInt(data.Field<int?>("StrideRunInch")),
                    RevisionCount = data.Field<int>("RevisionCount"),
                    GlobalTime = data.Field<DateTime?>("GlobalTime"),
                    Revision = data.Field<int>("Revision"),
                    CreatedDate = data.Field<DateTime>("CreatedDate"),
                    IsNewRecord = data.Field<bool>("IsNewRecord"),
                    IsDeleted = data.Field<bool>("IsDeleted"),
                    Source = data.Field<string>("Source"),

                }).ToList();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // Null on any failure, while a patient with no history rows yields an empty list.
                return null;
            }
        }

        /// <summary>
        /// This Method is Used To Retrieve the Device Class Duration Settings For the Selected Patient
        /// </summary>
        /// <param name="patientId"></param>
        /// <returns></returns>
        public List<DeviceClassDurationSettings> SelectDeviceClassDurationsettingsforSynchronization(int patientId)
        {
            string StrSql;
            DataTable oDataTable;
            try
            {
                oConnectionClass = new ConnectionClass();

                // Duration is read as text, and StartTime and EndTime may be null in the history
                // rows.
                StrSql = "select * from DeviceClassDurationSettings_History where PatientID = " + patientId;
                oDataTable = new DataTable();
                oDataTable = oConnectionClass.ExecuteQuery(StrSql).Tables[0];


                // The lookup uses the column name DeviceClassDurationSettingId, while PatientID is
                // read with a different casing; each name must exist in the table as spelled.
                return oDataTable.AsEnumerable().Select(data => new DeviceClassDurationSettings
                {
                    DeviceClassDurationSettingID = data.Field<int>("DeviceClassDurationSettingId"),
                    PatientId = data.Field<int>("PatientID"),
                    DeviceClassId = data.Field<int>("DeviceClassId"),
                    Duration = data.Field<string>("Duration"),
                    StartTime = data.Field<DateTime?>("StartTime"),
                    EndTime = data.Field<DateTime?>("EndTime"),
                    RevisionCount = data.Field<int>("RevisionCount"),
                    GlobalTime = data.Field<DateTime?>("GlobalTime"),
                    Revision = data.Field<int>("Revision"),
                    CreatedDate = data.Field<DateTime>("CreatedDate"),
                    IsNewRecord = data.Field<bool>("IsNewRecord"),
                    IsDeleted = data.Field<bool>("IsDeleted"),
                    Source = data.Field<string>("Source"),

                }).ToList();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// This Method is Used To Retrieve the User Devices For the Selected User
        /// </summary>
        /// <param name="patientId"></param>
        /// <returns></returns>
        public List<UserDevices> SelectuserDevicesforSynchronization(int patientId)
        {
            // A separate UserRepository instance supplies the device catalogue.
            UserRepository _userRepo = new UserRepository();

            // This call sits outside the try block, so an exception from GetAllDevices is not
            // logged here and reaches the caller. The catalogue is materialized once and reused
            // for every user-device row.
            var deviceList = _userRepo.GetAllDevices().ToList();

            string StrSql;
            DataTable oDataTable;

            try
            {
                oConnectionClass = new ConnectionClass();
                // Reads the patient's device assignments from the history table, one UserDevices
                // entry per row.
                StrSql = "select * from UserDevices_History where PatientID = " + patientId;
                oDataTable = new DataTable();
                oDataTable = oConnectionClass.ExecuteQuery(StrSql).Tables[0];

                var finalDataList = oDataTable.AsEnumerable().Select(data => new UserDevices
                {
                    PatientId = data.Field<int>("PatientID"),
                    DeviceId = data.Field<int>("DeviceId"),
                    UserDeviceId = data.Field<int>("UserDeviceId"),
                    IsDefault = data.Field<bool>("IsDefault"),
                    UserOnDevice = data.Field<int>("UserOnDevice"),
                    IsSelected = data.Field<bool>("IsSelected"),
                    RevisionCount = data.Field<int>("RevisionCount"),
                    GlobalTime = data.Field<DateTime?>("GlobalTime"),
                    Revision = data.Field<int>("Revision"),
                    CreatedDate = data.Field<DateTime>("CreatedDate"),
                    IsNewRecord = data.Field<bool>("IsNewRecord"),
                    IsDeleted = data.Field<bool>("IsDeleted"),
                    UserDetectionLimits = data.Field<int?>("UserDetectionLimits"),
                    Source = data.Field<string>("Source"),
                    ScaleName = data.Field<string>("ScaleName"),
                    PowerSavingMode = data.Field<bool?>("PowerSavingMode"),

                }).ToList();

                // Each row is joined to the catalogue by DeviceId. For DeviceId 7, the name and
                // unit come from the first catalogue entry whose DeviceId is 7. If none matches,
                // FirstOrDefault leaves DeviceName null and passes the default unit into
                // ConvertToString.
                foreach (var item in finalDataList)
                {
                    item.DeviceName = (deviceList.Where(t => t.DeviceId == item.DeviceId).Select(t => t.DeviceName).FirstOrDefault());
                    // Scans the catalogue a second time rather than reusing the match found for
                    // DeviceName.
                    item.DeviceUnit = (deviceList.Where(t => t.DeviceId == item.DeviceId).Select(t => t.Unit).FirstOrDefault()).ConvertToString();
                }

                return finalDataList;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }


        /// <summary>
        /// This Method is Used To Retrieve the Patient Information For the Selected Patient
        /// </summary>
        /// <param name="patientId"></param>
        /// <returns></returns>
        public List<Patient> SelectPatientforSynchronization(int patientId)
        {
            string StrSql;
            DataTable oDataTable;
            try
            {
                oConnectionClass = new ConnectionClass();
                // Reads every Patient_History row for this patient, including columns such as
                // Password and HV_Email that are copied into the entity.
                StrSql = "select * from Patient_History where PatientID = " + patientId;
                oDataTable = new DataTable();
                oDataTable = oConnectionClass.ExecuteQuery(StrSql).Tables[0];

                // FullName joins the first and last name with one space. C# concatenation treats a
                // null part as empty, so a null LastName with FirstName "Ann" gives "Ann ".
                var finalData = oDataTable.AsEnumerable().Select(data => new Patient
                {
                    PatientID = data.Field<int>("PatientID"),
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
                    WeightKg = data.Field<decimal?>("WeightKg"),
                    WeightPound = data.Field<decimal?>("WeightPound"),
                    BMI = data.Field<decimal?>("BMI"),
                    Gender = data.Field<short?>("Gender"),
                    Zipcode = data.Field<string>("Zipcode"),
                    Unit = data.Field<short?>("Unit"),
                    HV_ApplicationID = data.Field<string>("HV_ApplicationID"),
                    HV_PersonID = data.Field<string>("HV_PersonID"),
                    HV_RecordID = data.Field<string>("HV_RecoedID"),
                    HV_IsProvisioned = data.Field<bool>("HV_IsProvisioned"),
                    HV_Email = data.Field<string>("HV_Email"),
                    Password = data.Field<string>("Password"),
                    UserLevel = data.Field<string>("UserLevel"),
                    OnlineStorageMedium = data.Field<string>("OnlineStorageMedium"),
                    RevisionCount = data.Field<int>("RevisionCount"),
                    HasLastAccessed = data.Field<bool>("HasLastAccessed"),
                    FullName = data.Field<string>("FirstName") + " " + data.Field<string>("LastName"),
                    Revision = data.Field<int>("Revision"),
                    GlobalTime = data.Field<DateTime?>("GlobalTime"),
                    CreatedDate = data.Field<DateTime>("CreatedDate"),
                    IsNewRecord = data.Field<bool>("IsNewRecord"),
                    IsDeleted = data.Field<bool>("IsDeleted"),
                    Source = data.Field<string>("Source")

                }).ToList();

                // UserLevel is overwritten to Advanced for every returned row, replacing the
                // value read from Patient_History.
                foreach (var item in finalData)
                {
                    item.UserLevel = UserLevel.Advanced.ToString();
                }

                return finalData;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// This Method is Used To Insert the Synchronization History For the selected patient
        /// </summary>
        /// <param name="patientId"></param>
        /// <returns></returns>
        public int InsertsynchronizationHistory(int patientId)
        {
            try
            {
                ConnectionClass oConnectionClass = new ConnectionClass();
                StringBuilder strSynchHistory = new StringBuilder();
                // Builds the record's Source text from the PC prefix, the current release version,
                // the current patient's device ID, the SYH table prefix and the last identity
                // counter stored for this patient and table. The counter must be read before the
                // insert so that it can be advanced afterwards.
                string source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, TablePrefix.SYH.ToString(), new CommonRepository().GetLastUsedIdentity(patientId, MedicationTableList.SynchronizationHistory.ToString()).Counter);

                // The INSERT records the start in local time and in UTC, both formatted with the
                // machine culture. The two end times are NULL, and the status is the integer value
                // of InProcess.
                strSynchHistory.Append("Insert" + " " + "Into");
                strSynchHistory.Append(" " + "SynchronizationHistory(StartTime,GlobalStartTime,EndTime,GlobalEndTime,PatientID,Status,Source " + ") " + "values(" + " ");
                strSynchHistory.Append("'" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "'" + ",");
                strSynchHistory.Append("'" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "'" + ",");
                strSynchHistory.Append("NULL" + ",");
                strSynchHistory.Append("NULL" + ",");
                strSynchHistory.Append(patientId + ",");
                strSynchHistory.Append((int)SynchronizationStatus.InProcess + ",");
                strSynchHistory.Append("'" + source + "') ");


                // Returns the inserted-row count, which decides whether the identity counter is
                // advanced.
                var result = oConnectionClass.ExecuteNonQuery(strSynchHistory.ToString());

                // The new counter is parsed from six characters of source starting at index 14.
                // This relies on GenerateSource placing the counter there: a shorter string makes
                // Substring throw, and a non-digit there makes Convert throw. Either goes to the
                // catch and returns 0 even though the row was already inserted.
                if (result > 0)
                    new CommonRepository().UpdateLastUsedIdentity(patientId, MedicationTableList.SynchronizationHistory.ToString(), Convert.ToInt32(source.Substring(14, 6)));

                // Takes the largest SynchronizationHistoryID in the whole table with no patient
                // filter, and that value is what the method returns.
                string StrSql = "select max(SynchronizationHistoryID) as result from SynchronizationHistory ";
                var oDataTable = new DataTable();
                oDataTable = oConnectionClass.ExecuteQuery(StrSql).Tables[0];

                // On an empty table, MAX yields a single NULL row, and Field<int> throws on it, so
                // the catch returns 0.
                return oDataTable.AsEnumerable().Select(data => data.Field<int>("result")).FirstOrDefault();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // Zero signals failure to callers, whether the insert, the identity update or the
                // ID lookup failed.
                return 0;
            }
        }
    }
}
