/*
 * Reads and writes per-patient device selections, role memberships and device-class duration
 * settings by building SQL text and running it through a new ConnectionClass on each call. Query
 * results come back as DataTable rows that are projected into entity lists. Every method catches
 * any exception, logs it to the application error log and returns null, 0 or nothing instead of
 * throwing. The insert-or-update methods read what already exists for the patient of the first
 * list item, insert what is missing, then update the supplied rows. When
 * GeneralDeclaration.IsSynchronization is false, writes also stamp revision counts and source
 * strings, and new duration settings get a history row; during synchronization these are left as
 * supplied.
 */
using MilaBex.Core;
using MilaBex.Core.Entity;
using UserInRole = MilaBex.Core.Entity.UserInRole;
using Devices = MilaBex.Core.Entity.Devices;
using UserRole = MilaBex.Core.Entity.UserRole;
using static MilaBex.Core.Enums;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace MilaBex.Data
{
    public partial class UserRepository
    {
        /// <summary>
        /// Returns selected, non-deleted device assignments together with their device details,
        /// sorted by the device Sequence column. The inner joins with DeviceClasses and Patient
        /// select no columns, but they drop any row whose class or patient is missing or flagged
        /// deleted. On any error it logs and returns null rather than an empty list, so callers
        /// must check for null.
        /// </summary>
        public List<UserDevices> GetAllUserDevices()
        {
            try
            {
                // oConnectionClass is a shared field that every method in this class reassigns, so
                // the instance belongs to whichever call ran last.
                oConnectionClass = new ConnectionClass();
                StringBuilder strquery = new StringBuilder();
                // The joins are nested in parentheses, one pair per join, and the filters use
                // true/false literals; a join added here must follow the same nesting.
                strquery.Append("SELECT UserDevices.UserDeviceID, UserDevices.PatientID, UserDevices.DeviceId, UserDevices.IsSelected, UserDevices.IsDefault,UserDevices.UserOnDevice,UserDevices.Revision,UserDevices.RevisionCount,UserDevices.GlobalTime, ");
                strquery.Append(" Devices.DeviceName,Devices.DeviceClassId,Devices.ImageName,Devices.NoOfUserSupported ,Devices.Unit");
                strquery.Append(" FROM (((UserDevices INNER JOIN  Devices ON UserDevices.DeviceId = Devices.DeviceId ) ");
                strquery.Append("  INNER JOIN  DeviceClasses ON Devices.DeviceClassId = DeviceClasses.DeviceClassID )  ");
                strquery.Append("  INNER JOIN  Patient ON UserDevices.PatientID = Patient.PatientID )  ");
                strquery.Append(" WHERE  UserDevices.IsSelected = true and UserDevices.IsDeleted = false and  Devices.IsDeleted = false and  DeviceClasses.IsDeleted = false and Patient.IsDeleted = false");
                strquery.Append(" order by [Devices.Sequence]  ");
                DataTable dt = new DataTable();
                dt = oConnectionClass.ExecuteQuery(strquery.ToString()).Tables[0];

                // UserOnDevice and GlobalTime are read as nullable, so NULL columns map to null.
                // The other int and bool fields throw on a NULL value, which ends in the catch and
                // returns null for the whole list.
                return dt.AsEnumerable().Select(data => new UserDevices
                {
                    PatientId = data.Field<int>("PatientID"),
                    DeviceId = data.Field<int>("DeviceId"),
                    DeviceClassId = data.Field<int>("DeviceClassId"),
                    UserDeviceId = data.Field<int>("UserDeviceId"),
                    IsDefault = data.Field<bool>("IsDefault"),
                    IsSelected = data.Field<bool>("IsSelected"),
                    DeviceName = data.Field<string>("DeviceName"),
                    ImageName = data.Field<string>("ImageName"),
                    UserOnDevice = data.Field<int?>("UserOnDevice"),
                    NoOfUserSupported = data.Field<int>("NoOfUserSupported"),
                    Revision = data.Field<int>("Revision"),
                    RevisionCount = data.Field<int>("RevisionCount"),
                    GlobalTime = data.Field<DateTime?>("GlobalTime"),
                    Unit = data.Field<string>("Unit")
                }).ToList();
            }
            catch (Exception ex) { HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex); return null; }
        }

        /// <summary>
        /// Returns the names of devices selected by any non-deleted patient. Unlike
        /// GetAllUserDevices, it does not filter on UserDevices.IsDeleted or on the device class.
        /// Distinct keeps one entry per name when several patients select the same device, in
        /// first-seen order.
        /// </summary>
        public List<string> GetAllSelectedUserDevices()
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                string strquery = "";
                strquery = "SELECT Devices.DeviceName  FROM ((UserDevices INNER JOIN Devices ON Devices.DeviceId = UserDevices.DeviceId) INNER JOIN Patient ON Patient.PatientID = UserDevices.PatientID)  WHERE (Patient.IsDeleted = false) AND (Devices.IsDeleted = false) AND (UserDevices.IsSelected = true)";
                DataTable dt = new DataTable();
                dt = oConnectionClass.ExecuteQuery(strquery.ToString()).Tables[0];
                return dt.AsEnumerable().Select(ds => ds.Field<string>("DeviceName")).Distinct().ToList();
            }
            catch (Exception ex) { HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex); return null; }

        }

        /// <summary>
        /// Removes every UserDevices_History row for the patient and returns the number deleted. It
        /// also returns 0 when nothing matched, so 0 does not by itself signal an error.
        /// </summary>
        public int DeletefromUserDevicesHistoryTable(int patientId)
        {
            try
            {
                ConnectionClass connection = new ConnectionClass();
                string strquery1 = "DELETE FROM UserDevices_History where PatientID = " + patientId + "";

                return connection.ExecuteNonQuery(strquery1.ToString());
            }
            catch (Exception ex) { HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex); return 0; }
        }


        /// <summary>
        /// To Insert and update values in UserDevices for specific User
        /// </summary>
        public int UserDevicesInsertUpdate(List<UserDevices> userDevices)
        {
            try
            {
                int rowAffects = 0;
                oConnectionClass = new ConnectionClass();
                List<UserDevices> result = new List<UserDevices>();

                // Only the first item's PatientId is used, so every supplied row is treated as
                // belonging to that patient. An empty list throws here, which is logged, and the
                // method returns 0.
                result = GetUserDevicesByPatientIDWithoutDefault(userDevices[0].PatientId);
                if (result.Count == 0 || result == null)
                {
                    // When the patient has no rows yet, each supplied row is inserted as given and
                    // rowAffects is the sum of the insert counts.
                    foreach (UserDevices items in userDevices)
                    {
                        UserDevices data = items;
                        // Outside synchronization a new row starts at revision 1 and gets a Source
                        // built from the PC prefix, the release version, the current device id,
                        // the USD table prefix and the patient's last used identity counter for
                        // UserDevices.
                        if (!GeneralDeclaration.IsSynchronization)
                        {
                            data.RevisionCount = 1;
                            data.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, TablePrefix.USD.ToString(), new CommonRepository().GetLastUsedIdentity(data.PatientId.Value, MedicationTableList.UserDevices.ToString()).Counter);
                        }
                        rowAffects += InsertUserDevices(data);
                    }
                }
                else if (result.Count > 0)
                {
                    // When rows exist, each catalog device that has no row for this patient gets
                    // an unselected, non-default placeholder row. For example, with catalog
                    // devices 1, 2 and 3 and existing rows for 1 and 3, only device 2 is inserted.
                    List<Devices> alldevices = new List<Devices>();
                    alldevices = GetAllDevices();
                    for (int i = 0; i < alldevices.Count; i++)
                    {
                        bool flag = false;
                        for (int j = 0; j < result.Count; j++)
                        {
                            if (result[j].DeviceId == alldevices[i].DeviceId) flag = true;
                        }
                        if (!flag)
                        {
                            UserDevices insertuserdevicedata = new UserDevices();
                            insertuserdevicedata.PatientId = userDevices[0].PatientId;
                            insertuserdevicedata.DeviceId = alldevices[i].DeviceId;
                            // Unlike the first branch, this branch generates the Source even
                            // during synchronization; only RevisionCount depends on the flag.
                            insertuserdevicedata.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, TablePrefix.USD.ToString(), new CommonRepository().GetLastUsedIdentity(insertuserdevicedata.PatientId.Value, MedicationTableList.UserDevices.ToString()).Counter);
                            insertuserdevicedata.IsSelected = false;
                            insertuserdevicedata.IsDefault = false;
                            insertuserdevicedata.UserOnDevice = null;
                            if (!GeneralDeclaration.IsSynchronization)
                            {
                                insertuserdevicedata.RevisionCount = 1;
                            }
                            // Placeholder inserts are not added to rowAffects, so the returned
                            // count reflects only the update below.
                            InsertUserDevices(insertuserdevicedata);
                        }
                    }
                    foreach (UserDevices items in userDevices)
                    {
                        UserDevices data = items;
                        if (!GeneralDeclaration.IsSynchronization)
                        {
                            // The revision is incremented from whatever value the supplied row
                            // carries, and UpdatedSource is derived from that row's existing
                            // Source.
                            data.RevisionCount = data.RevisionCount + 1;
                            data.UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, data.Source);
                        }
                    }
                    // This assignment replaces rowAffects rather than adding to it.
                    rowAffects = UpdateUserDevice(userDevices);
                }
                return rowAffects;
            }
            catch (Exception ex) { HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex); return 0; }
        }

        /// <summary>
        /// Inserts one role link. IsSelected is written through bool.ToString as True or False,
        /// which the SQL reads as a boolean literal. Returns the affected row count, or 0 on error.
        /// </summary>
        public int InsertUserInRole(UserInRole userRole)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                StringBuilder strquery = new StringBuilder();
                strquery.Append("Insert Into UsersInRole(PatientID,RoleId,IsSelected) ");
                strquery.Append("values( ");
                strquery.Append(userRole.PatientId + ", ");
                strquery.Append(userRole.RoleId + ", ");
                strquery.Append(userRole.IsSelected + ") ");
                return oConnectionClass.ExecuteNonQuery(strquery.ToString());
            }
            catch (Exception ex) { HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex); return 0; }
        }
        /// <summary>
        /// Rewrites PatientID, RoleId and IsSelected for each item, matched by UserInRoleId, and
        /// sums the affected counts. If an item fails partway, updates already executed stay in
        /// place, but the method returns 0.
        /// </summary>
        public int UpdateUserInRole(List<UserInRole> lstuserInRole)
        {
            try
            {
                int rowAffects = 0;
                oConnectionClass = new ConnectionClass();
                foreach (UserInRole item in lstuserInRole)
                {
                    StringBuilder strquery = new StringBuilder();

                    strquery.Append("UPDATE UsersInRole SET ");
                    strquery.Append("PatientID = " + item.PatientId + ", ");
                    strquery.Append("RoleId = " + item.RoleId + ", ");
                    strquery.Append("IsSelected = " + item.IsSelected + " ");
                    strquery.Append("WHERE UserInRoleId = " + item.UserInRoleId);
                    rowAffects += oConnectionClass.ExecuteNonQuery(strquery.ToString());
                }
                return rowAffects;
            }
            catch (Exception ex) { HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex); return 0; }
        }
        /// <summary>
        /// Changes only IsSelected, matched by patient and role rather than by id, so every row
        /// sharing that pair is updated.
        /// </summary>
        public int UpdateUserInRoleByPatientIDandRoleId(List<UserInRole> lstuserInRole)
        {
            try
            {
                int rowAffects = 0;
                oConnectionClass = new ConnectionClass();
                foreach (UserInRole item in lstuserInRole)
                {
                    StringBuilder strquery = new StringBuilder();

                    strquery.Append("UPDATE UsersInRole SET ");
                    strquery.Append("IsSelected = " + item.IsSelected + " ");
                    strquery.Append("WHERE PatientID = " + item.PatientId + " and RoleId = " + item.RoleId + "");
                    rowAffects += oConnectionClass.ExecuteNonQuery(strquery.ToString());
                }
                return rowAffects;
            }
            catch (Exception ex) { HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex); return 0; }
        }
        /// <summary>
        /// Synchronizes the role links of the first item's patient with the supplied list. If the
        /// read fails and returns null, nothing is written. If the patient has no links, every item
        /// is inserted. Otherwise only roles not yet present are inserted, and then IsSelected is
        /// updated for all supplied items.
        /// </summary>
        public void InsertUpdateForUserInRole(List<UserInRole> lstUserInRole)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                List<UserInRole> result = new List<UserInRole>();
                // An empty list throws here; the exception is logged and nothing is written.
                result = GetUserInRoleByPatientID(lstUserInRole[0].PatientId);
                RoleRepository oRoleRepsoitory = new RoleRepository();
                List<UserRole> allresult = new List<UserRole>();
                allresult = oRoleRepsoitory.GetAllRole();
                if (result != null)
                {
                    if (result.Count == 0)
                    {
                        foreach (UserInRole items in lstUserInRole)
                        {
                            InsertUserInRole(items);
                        }
                    }
                    else if (result.Count > 0)
                    {
                        // For example, with existing roles 1 and 2 and supplied roles 2 and 3,
                        // role 3 is inserted, the update below sets IsSelected for 2 and 3, and
                        // role 1 is left untouched.
                        for (int i = 0; i < lstUserInRole.Count; i++)
                        {
                            bool flag = false;
                            for (int j = 0; j < result.Count; j++)
                            {
                                if (lstUserInRole[i].RoleId == result[j].RoleId) flag = true;
                            }
                            if (!flag)
                            {
                                InsertUserInRole(lstUserInRole[i]);
                            }
                        }
                        // Items inserted just above are updated again here; this only re-applies
                        // the IsSelected value they were inserted with.
                        UpdateUserInRoleByPatientIDandRoleId(lstUserInRole);
                    }
                }
            }
            catch (Exception ex) { HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex); }
        }
        /// <summary>
        /// To get all values from table UserInRole
        /// </summary>
        public List<UserInRole> GetAllUserInRole()
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                // Reads every link for every patient, including unselected ones.
                string strquery = "select * from UsersInRole ";
                DataTable dt = new DataTable();
                dt = oConnectionClass.ExecuteQuery(strquery).Tables[0];
                // A NULL in any of the four columns makes the cast throw, and the whole call then
                // returns null.
                return dt.AsEnumerable().Select(data => new UserInRole
                {
                    UserInRoleId = data.Field<int>("UserInRoleId"),
                    PatientId = data.Field<int>("PatientId"),
                    RoleId = data.Field<int>("RoleId"),
                    IsSelected = data.Field<bool>("IsSelected")
                }).ToList();
            }
            catch (Exception ex) { HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex); return null; }
        }
        /// <summary>
        /// To get values from table UserInRole for specific User
        /// </summary>
        public List<UserInRole> GetUserInRoleByPatientID(int patientId)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                // Returns an empty list when the patient has no links and null only on error;
                // InsertUpdateForUserInRole relies on this difference to choose between inserting
                // and skipping.
                string strquery = "select * from UsersInRole where PatientID = " + patientId + "";
                DataTable dt = new DataTable();
                dt = oConnectionClass.ExecuteQuery(strquery).Tables[0];
                return dt.AsEnumerable().Select(data => new UserInRole
                {
                    UserInRoleId = data.Field<int>("UserInRoleId"),
                    PatientId = data.Field<int>("PatientID"),
                    RoleId = data.Field<int>("RoleId"),
                    IsSelected = data.Field<bool>("IsSelected")
                }).ToList();
            }
            catch (Exception ex) { HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex); return null; }
        }
        /// <summary>
        /// To get values from table DeviceClassDurationSettings for specific User and For specific DeviceClass
        /// </summary>
        public List<DeviceClassDurationSettings> GetDeviceDurationSettingsByPatientIDAndDeviceClassId(int? patientID, int? deviceClassId)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                // A null patientID or deviceClassId is concatenated as empty text, which makes the
                // statement invalid. That ends in the catch, and the method returns null. Source
                // is not selected, so it stays unset on the returned items.
                string strquery = "select  DeviceClassDurationSettingId, PatientID, DeviceClassId, Duration, StartTime, EndTime,RevisionCount,GlobalTime from DeviceClassDurationSettings where PatientID = " + patientID + "  and DeviceClassId = " + deviceClassId + " and IsDeleted=false";
                DataTable dt = new DataTable();
                dt = oConnectionClass.ExecuteQuery(strquery).Tables[0];
                return dt.AsEnumerable().Select(data => new DeviceClassDurationSettings
                {
                    DeviceClassDurationSettingID = data.Field<int>("DeviceClassDurationSettingId"),
                    PatientId = data.Field<int>("PatientID"),
                    DeviceClassId = data.Field<int>("DeviceClassId"),
                    Duration = data.Field<string>("Duration"),
                    StartTime = data.Field<DateTime?>("StartTime"),
                    EndTime = data.Field<DateTime?>("EndTime"),
                    RevisionCount = data.Field<int>("RevisionCount"),
                    GlobalTime = data.Field<DateTime?>("GlobalTime")
                }).ToList();
            }
            catch (Exception ex) { HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex); return null; }
        }
        /// <summary>
        /// To get all values from table DeviceClassDurationSettings 
        /// </summary>
        public List<DeviceClassDurationSettings> GetAllDeviceDurationSettings()
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                // Returns non-deleted settings for all patients and, unlike the per-patient query,
                // also fills Source.
                string strquery = "select  DeviceClassDurationSettingId, PatientID, DeviceClassId, Duration, StartTime, EndTime,RevisionCount,GlobalTime,[Source] from DeviceClassDurationSettings where IsDeleted=false";
                DataTable dt = new DataTable();
                dt = oConnectionClass.ExecuteQuery(strquery).Tables[0];
                return dt.AsEnumerable().Select(data => new DeviceClassDurationSettings
                {
                    DeviceClassDurationSettingID = data.Field<int>("DeviceClassDurationSettingId"),
                    PatientId = data.Field<int>("PatientID"),
                    DeviceClassId = data.Field<int>("DeviceClassId"),
                    Duration = data.Field<string>("Duration"),
                    StartTime = data.Field<DateTime?>("StartTime"),
                    EndTime = data.Field<DateTime?>("EndTime"),
                    RevisionCount = data.Field<int>("RevisionCount"),
                    GlobalTime = data.Field<DateTime?>("GlobalTime"),
                    Source = data.Field<string>("Source")
                }).ToList();
            }
            catch (Exception ex) { HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex); return null; }
        }
        /// <summary>
        /// To get value from table DeviceClassDurationSettings using DeviceClassDurationSettings
        /// </summary>
        public DeviceClassDurationSettings GetDeviceDurationSettingsById(int id)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                // Selects by id regardless of IsDeleted, and FirstOrDefault yields null when the
                // id does not exist. CreatedDate, Revision, IsDeleted and IsNewRecord are read as
                // non-nullable, so NULL in any of them makes the call return null.
                string strquery = "select  * from DeviceClassDurationSettings where DeviceClassDurationSettingId = " + id;
                DataTable dt = new DataTable();
                dt = oConnectionClass.ExecuteQuery(strquery).Tables[0];
                return dt.AsEnumerable().Select(data => new DeviceClassDurationSettings
                {
                    DeviceClassDurationSettingID = data.Field<int>("DeviceClassDurationSettingId"),
                    PatientId = data.Field<int>("PatientID"),
                    DeviceClassId = data.Field<int>("DeviceClassId"),
                    Duration = data.Field<string>("Duration"),
                    StartTime = data.Field<DateTime?>("StartTime"),
                    EndTime = data.Field<DateTime?>("EndTime"),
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
            catch (Exception ex) { HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex); return null; }
        }
        /// <summary>
        /// To inset values into table DeviceClassDurationSettings
        /// </summary>
        public int InsertDeviceDuration(List<DeviceClassDurationSettings> deviceDurations)
        {
            try
            {
                // result holds only the last insert's count, not a sum; an empty list returns 0
                // without touching the database.
                int result = 0;
                List<string> strQuery = new List<string>();
                foreach (DeviceClassDurationSettings item in deviceDurations)
                {
                    oConnectionClass = new ConnectionClass();
                    StringBuilder strquery = new StringBuilder();
                    strquery.Append("Insert Into DeviceClassDurationSettings(PatientID,DeviceClassId,Duration,StartTime,EndTime,RevisionCount,GlobalTime,CreatedDate,Revision,IsDeleted,Source ");
                    strquery.Append(") ");
                    strquery.Append("values( ");
                    strquery.Append(item.PatientId + ",");
                    strquery.Append(item.DeviceClassId + ",");
                    // A null Duration is written as an empty string, and embedded single quotes
                    // are doubled so the literal stays intact.
                    strquery.Append("'" + (item.Duration ?? string.Empty).Replace("'", "''") + "',");
                    // StartTime and EndTime must have values; a null throws, the method returns 0,
                    // and items inserted earlier in the loop stay inserted. Dates are formatted
                    // with the user machine culture.
                    strquery.Append("'" + item.StartTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "' ,");
                    strquery.Append("'" + item.EndTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "' ,");
                    strquery.Append(item.RevisionCount + ", ");
                    // GlobalTime is stamped with the current UTC time and CreatedDate with local
                    // time; Revision starts at 0 and IsDeleted at false.
                    strquery.Append("'" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                    strquery.Append("'" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',0,false, ");
                    strquery.Append("'" + (item.Source ?? string.Empty).Replace("'", "''") + "'");
                    strquery.Append(") ");
                    result = oConnectionClass.ExecuteNonQuery(strquery.ToString());
                    if (result > 0)
                    {
                        // The new row's id is taken as the table maximum, which assumes the row
                        // just inserted holds the highest id.
                        string strMaxIdQuery = "select max(DeviceClassDurationSettingId) as result from DeviceClassDurationSettings";
                        DataTable data = new DataTable();
                        data = oConnectionClass.ExecuteQuery(strMaxIdQuery).Tables[0];
                        // If the table returns no row, FirstOrDefault gives 0.
                        int deviceID = data.AsEnumerable().Select(row => row.Field<int>("result")).FirstOrDefault();
                        // Outside synchronization the freshly inserted row is re-read by id, so
                        // the history entry receives the stored values, including CreatedDate and
                        // Revision.
                        if (!GeneralDeclaration.IsSynchronization)
                            InsertDeviceClassDurationSettingHistory(GetDeviceDurationSettingsById(deviceID));
                    }
                }

                return result;
            }
            catch (Exception ex) { HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex); return 0; }
        }
    }
}
