/*
 * Reads and writes a patient's device assignments and the device catalogue by building SQL text
 * and running it through ConnectionClass. Each public method creates a new ConnectionClass, runs
 * one or more queries, and maps the DataTable rows to entity objects with LINQ. On any exception
 * it logs to the application error log and returns a fallback value of false, 0 or null. Inserting
 * and updating UserDevices rows then call GetUserDevicesByUserDeviceId and InsertUserDeviceHistory
 * to record history, unless GeneralDeclaration.IsSynchronization is set.
 * GetUserDevicesByUserDeviceId itself calls GetAllDevices to fill in device name and unit. Because
 * nested calls replace the shared oConnectionClass field, code that runs after such a call uses
 * the newer instance.
 */
namespace MilaBex.Data
{
    using MilaBex.Core;
    using MilaBex.Core.Entity;
    using Devices = MilaBex.Core.Entity.Devices;
    using static MilaBex.Core.Enums;
    using MilaBex.Core.Utility;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text;

    public partial class UserRepository
    {
        /// <summary>
        /// Check If Patient Is Duplicate
        /// </summary>
        /// <param name="FirstName"></param>
        /// <param name="LastName"></param>
        /// <param name="patientId"></param>
        /// <returns>The Check If Patient Is Duplicate.</returns>        
        public bool CheckIfPatientIsDuplicate(string FirstName, string LastName, int patientId = 0)
        {
            // Stays false unless the query finds at least one matching row.
            bool isDuplicate = false;
            try
            {
                this.oConnectionClass = new ConnectionClass();
                // Matches on exact first and last name among non-deleted patients only. Both names
                // pass through EscapeSqlText, so O'Neil becomes O''Neil. The PatientID filter
                // leaves the patient being edited out of the count, so editing a patient does not
                // match itself. With the default patientId of 0, every name match counts, which
                // suits a patient not yet saved.
                string query = "SELECT PatientID FROM Patient  WHERE FirstName = '" + EscapeSqlText(FirstName) + "' AND LastName = '" + EscapeSqlText(LastName) + "' AND PatientID <> " + patientId + " AND IsDeleted = false";

                DataTable devices = new DataTable();
                // Tables[0] is the first result set of the query, and any row in it means a
                // duplicate exists.
                devices = this.oConnectionClass.ExecuteQuery(query).Tables[0];
                if (devices.Rows.Count > 0)
                    isDuplicate = true;
                else
                    isDuplicate = false;
                return isDuplicate;
            }
            catch (Exception ex)
            {
                // A failed check logs and reports "not a duplicate", so callers cannot tell an
                // error from a unique name.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return false;
            }
        }

        /// <summary>
        /// Doubles single quotes so that a text value can be used inside a quoted SQL literal.
        /// </summary>
        /// <param name="value">The text value.</param>
        /// <returns>The escaped text.</returns>
        private static string EscapeSqlText(string value)
        {
            // Doubling each quote keeps the text inside its literal, so it's becomes it''s. Null
            // stays null, and C# concatenation then writes nothing between the surrounding quotes,
            // giving ''.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Deletefrom PatientHistory Table
        /// </summary>
        /// <returns>Deletefrom PatientHistory Table</returns>
        public int DeletefromPatientHistoryTable(int patientId)
        {
            try
            {
                // This local shadows the oConnectionClass field, so this method leaves the shared
                // field untouched.
                var oConnectionClass = new ConnectionClass();
                StringBuilder query = new StringBuilder();
                // Removes every Patient_History row for the patient in one statement, not one row
                // at a time.
                query = query.Append("DELETE FROM Patient_History where PatientID = " + patientId);
                // Returns the affected-row count, so 0 can mean either that no history existed or
                // that an error was logged.
                return oConnectionClass.ExecuteNonQuery(query.ToString());
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }

        /// <summary>
        /// This method gets the all list of devices classes.
        /// </summary>
        /// <returns>The devices classes.</returns>
        public List<DeviceClasses> GetAllDeviceClasses()
        {
            try
            {
                this.oConnectionClass = new ConnectionClass();
                // Only non-deleted classes are returned, ordered by their Sequence column.
                // Sequence is bracketed in the SQL text.
                string query = "select  DeviceClassID, Name, ImageName, Sequence from DeviceClasses where IsDeleted=false order by [Sequence]";

                DataTable devicesClass = new DataTable();
                devicesClass = this.oConnectionClass.ExecuteQuery(query).Tables[0];
                // Field<int> throws on a database null in DeviceClassID or Sequence. That
                // exception reaches the catch, and the whole list comes back as null, not just the
                // bad row.
                return (from data in devicesClass.AsEnumerable()
                                                       select new DeviceClasses
                                                       {
                                                           DeviceClassId = data.Field<int>("DeviceClassID"),
                                                           DeviceClassName = data.Field<string>("Name"),
                                                           Image = data.Field<string>("ImageName"),
                                                           Sequence = data.Field<int>("Sequence")
                                                       }).ToList();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }
        /// <summary>
        /// This method gets the all list of devices.
        /// </summary>
        /// <returns>The devices.</returns>
        public List<Devices> GetAllDevices()
        {
            try
            {
                this.oConnectionClass = new ConnectionClass();
                // Returns visible, non-deleted devices in Sequence order and leaves out the device
                // named BF800. Because GetUserDevicesByUserDeviceId looks names and units up in
                // this list, any device filtered out here gets no name there.
                string query = "select  DeviceId, DeviceClassId, DeviceName, Unit, NoOfUserSupported, ImageName, Sequence from Devices where IsDeleted = false  and IsShowDevice = true and DeviceName <> 'BF800' order by [Sequence]";

                {
                    DataTable devices = new DataTable();
                    // The mapping below reads "DeviceClassID" although the query selects
                    // DeviceClassId. DataRow lookup by column name falls back to a
                    // case-insensitive match, so both spellings resolve.
                    devices = this.oConnectionClass.ExecuteQuery(query).Tables[0];
                    return (from data in devices.AsEnumerable()
                                                select new Devices
                                                {
                                                    // Sequence is selected for ordering only and is not
                                                    // copied onto the entity.
                                                    DeviceId = data.Field<int>("DeviceId"),
                                                    DeviceClassId = data.Field<int>("DeviceClassID"),
                                                    DeviceName = data.Field<string>("DeviceName"),
                                                    ImageName = data.Field<string>("ImageName"),
                                                    NoOfUserSupported = data.Field<int>("NoOfUserSupported"),
                                                    Unit = data.Field<string>("Unit")
                                                }).ToList();
                }
            }
            catch (Exception ex)
            {
                // Callers that chain ToList() on this result will throw on the null returned here.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// This method inserts the user device.
        /// </summary>
        /// <param name="userDevice">The user device.</param>
        /// <returns>The Row affected.</returns>
        public int InsertUserDevices(UserDevices userDevice)
        {
            try
            {
                this.oConnectionClass = new ConnectionClass();
                var query = new StringBuilder();
                // UserOnDevice is added to the column list only when it has a value. The matching
                // value is appended under the same condition further down, so the column count and
                // value count stay equal.
                query.Append("Insert Into UserDevices(PatientID,DeviceId,IsSelected,IsDefault,CreatedDate,Revision,IsDeleted,RevisionCount,GlobalTime,Source ");
                if (userDevice.UserOnDevice != null)
                {
                    query.Append(",UserOnDevice ");
                }
                query.Append(") ");
                query.Append("values( ");
                // Numbers and bools are written through their ToString text. For example,
                // IsSelected true becomes True in the SQL.
                query.Append(userDevice.PatientId + ",");
                query.Append(userDevice.DeviceId + ",");
                query.Append(userDevice.IsSelected + ",");
                query.Append(userDevice.IsDefault + ",");
                // CreatedDate is local time formatted with the user's machine culture. Revision
                // starts at 0 and IsDeleted at false.
                query.Append("'" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',0,false, ");
                //The revision counter is local but the written-in-time is global:
                query.Append(userDevice.RevisionCount.ToString() + ", ");
                // GlobalTime is the same moment in UTC, formatted with the same culture, so rows
                // can be compared across machines.
                query.Append("'" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                // Source is the only text value and is quote-escaped.
                query.Append("'" + EscapeSqlText(userDevice.Source) + "'");
                if (userDevice.UserOnDevice != null)
                {
                    query.Append("," + userDevice.UserOnDevice);
                }
                query.Append(") ");
                // The affected-row count decides whether the follow-up steps run.
                int result = this.oConnectionClass.ExecuteNonQuery(query.ToString());

                //Update the global counter if insert successful:
                if (result > 0)
                {
                    CommonRepository cr = new CommonRepository();
                    // Passes the patient, the table name taken from the enum, and the integer
                    // parsed from Source characters 14 to 19. PatientId must have a value, and
                    // Source must be at least 20 characters with digits in that range. Otherwise
                    // Value, Substring or Convert.ToInt32 throws, and the method returns 0 even
                    // though the row was already inserted.
                    cr.UpdateLastUsedIdentity(userDevice.PatientId.Value, MedicationTableList.UserDevices.ToString(), Convert.ToInt32(userDevice.Source.Substring(14, 6)));

                    // The new row is located as the highest UserDeviceID in the whole table, so
                    // this step depends on IDs rising with each insert.
                    string query1 = "select max(UserDeviceID) as result from UserDevices";

                    DataTable resultValues = new DataTable();
                    resultValues = this.oConnectionClass.ExecuteQuery(query1).Tables[0];
                    int userDeviceID = (from data in resultValues.AsEnumerable()
                                        select data.Field<int>("result")).FirstOrDefault();
                    // A history row is written only outside synchronization. It is read back
                    // through GetUserDevicesByUserDeviceId so that the stored values, not the
                    // input object, are recorded.
                    if (!GeneralDeclaration.IsSynchronization)
                        this.InsertUserDeviceHistory(GetUserDevicesByUserDeviceId(userDeviceID));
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
        /// This method Update the user device.
        /// </summary>
        /// <param name="allUserDevices">The user devices to update.</param>
        /// <returns>The Row affected.</returns>
        public int UpdateUserDevice(List<UserDevices> allUserDevices)
        {
            try
            {
                // Reassigned on each pass, so the return value is the affected count of the last
                // device only. An empty list returns 0.
                int result = 0;
                List<string> lstmachineNotAssign = new List<string>();
                // One connection object serves the loop, but GetUserDevicesByUserDeviceId replaces
                // this field, so later passes use the newer instance.
                this.oConnectionClass = new ConnectionClass();
                foreach (UserDevices userDevice in allUserDevices)
                {
                    var query = new StringBuilder();
                    query.Append("Update UserDevices set ");
                    query.Append("IsSelected = " + userDevice.IsSelected+", ");
                    query.Append("IsDefault = " + userDevice.IsDefault + ", ");
                    // Leaving UserOnDevice null keeps the stored value instead of overwriting it
                    // with NULL.
                    if(userDevice.UserOnDevice!=null)
                        query.Append("UserOnDevice = " + userDevice.UserOnDevice + ", ");
                    // UpdatedDate must have a value, or Value throws. The catch then returns 0,
                    // although devices earlier in the list have already been updated.
                    query.Append("UpdatedDate = '" + userDevice.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                    query.Append("RevisionCount = " + userDevice.RevisionCount + ",");
                    query.Append("GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                    query.Append("UpdatedSource = '" + EscapeSqlText(userDevice.UpdatedSource) + "',");
                    // Revision is incremented in SQL from the stored value, whereas RevisionCount
                    // is taken as given by the caller.
                    query.Append("Revision = Revision + 1 ");
                    // Rows are matched by patient and device among non-deleted rows rather than by
                    // UserDeviceID, so one statement can change several rows.
                    query.Append("where PatientId = " + userDevice.PatientId);
                    query.Append(" and IsDeleted = false");
                    query.Append(" and DeviceId = " + userDevice.DeviceId);
                    result = this.oConnectionClass.ExecuteNonQuery(query.ToString());
                    // A history row is added only when something changed and no synchronization is
                    // running.
                    if (result > 0 && !GeneralDeclaration.IsSynchronization)
                    {
                        // Looks up the row just updated using the same patient and device filter
                        // as the update.
                        string query1 = "select UserDeviceID  from UserDevices where PatientId = " + userDevice.PatientId + " and IsDeleted = false and DeviceId = " + userDevice.DeviceId;

                        DataTable NumberOfRecords = new DataTable();
                        NumberOfRecords = this.oConnectionClass.ExecuteQuery(query1).Tables[0];
                        int UserDeviceID = (from data in NumberOfRecords.AsEnumerable()
                                            select data.Field<int>("UserDeviceID")).FirstOrDefault();
                        this.InsertUserDeviceHistory(GetUserDevicesByUserDeviceId(UserDeviceID));
                    }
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
        /// This method gets the user devices.
        /// </summary>
        /// <param name="patientID">The patient ID.</param>        
        /// <returns>The list of user indentify devices.</returns>
        public List<UserDevices> GetUserDevicesByPatientIDWithoutDefault(int? patientID)
        {
            List<UserDevices> allUserDevices = new List<UserDevices>();
            try
            {
                this.oConnectionClass = new ConnectionClass();
                // Returns selected and unselected assignments alike, unlike
                // GetUserDevicesByPatientID. A null patientID leaves nothing after the equals
                // sign, so the query fails and the method returns null.
                string query =
                    "select UserDeviceID, PatientID, DeviceId, IsSelected, IsDefault, UserOnDevice,RevisionCount,GlobalTime,Source from UserDevices where PatientID = " +
                    patientID + "  and IsDeleted=false";

                DataTable resultTable = new DataTable();
                resultTable = this.oConnectionClass.ExecuteQuery(query).Tables[0];
                return (from data in resultTable.AsEnumerable()
                                      select new UserDevices
                                      {
                                          // "UserDeviceId" resolves to the selected UserDeviceID
                                          // column by the case-insensitive name lookup.
                                          PatientId = data.Field<int>("PatientID"),
                                          DeviceId = data.Field<int>("DeviceId"),
                                          UserDeviceId = data.Field<int>("UserDeviceId"),
                                          IsDefault = data.Field<Boolean>("IsDefault"),
                                          IsSelected = data.Field<Boolean>("IsSelected"),
                                          UserOnDevice = data.Field<int?>("UserOnDevice"),
                                          Source = data.Field<string>("Source"),
                                          RevisionCount = data.Field<int>("RevisionCount"),
                                          GlobalTime = data.Field<DateTime?>("GlobalTime")
                                      }).ToList();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }


        /// <summary>
        /// This method gets the user devices.
        /// </summary>
        /// <param name="Id">The GUserDevice ID.</param>        
        /// <returns>The list of user indentify devices.</returns>
        public UserDevices GetUserDevicesByUserDeviceId(int Id)
        {
            UserDevices userDevice = new UserDevices();
            try
            {
                List<Devices> Devices = new List<Devices>();
                // The catalogue is loaded first so that name and unit can be filled in below. If
                // GetAllDevices returns null, ToList throws, and this method returns null.
                Devices = GetAllDevices().ToList();
                this.oConnectionClass = new ConnectionClass();
                string query =
                    "select * from UserDevices where UserDeviceID = " + Id;

                DataTable resultTable = new DataTable();
                resultTable = this.oConnectionClass.ExecuteQuery(query).Tables[0];
                // select * supplies every column mapped here, so renaming or dropping any of them
                // in the table makes Field throw, and the method then returns null. An unknown Id
                // gives no rows, and FirstOrDefault returns null.
                userDevice = (from data in resultTable.AsEnumerable()
                              select new UserDevices
                              {
                                  UserDeviceId = data.Field<int>("UserDeviceId"),
                                  PatientId = data.Field<int>("PatientID"),
                                  DeviceId = data.Field<int>("DeviceId"),
                                  IsSelected = data.Field<Boolean>("IsSelected"),
                                  IsDefault = data.Field<Boolean>("IsDefault"),
                                  UserOnDevice = data.Field<int?>("UserOnDevice"),
                                  CreatedDate = data.Field<DateTime>("CreatedDate"),
                                  UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                                  Revision = data.Field<int>("Revision"),
                                  DeletedDate = data.Field<DateTime?>("DeletedDate"),
                                  IsDeleted = data.Field<Boolean>("IsDeleted"),
                                  RevisionCount = data.Field<int>("RevisionCount"),
                                  GlobalTime = data.Field<DateTime?>("GlobalTime"),
                                  IsNewRecord = data.Field<Boolean>("IsNewRecord"),
                                  UserDetectionLimits = data.Field<int?>("UserDetectionLimits"),
                                  Source = data.Field<string>("Source"),
                                  ScaleName = data.Field<string>("ScaleName"),
                                  PowerSavingMode = data.Field<bool?>("PowerSavingMode"),
                                  UpdatedSource = data.Field<string>("UpdatedSource")
                              }).FirstOrDefault();
                // Skips enrichment when no row was found, and null is returned as it is.
                if (userDevice != null)
                {
                    // Devices missing from the filtered catalogue, such as hidden ones, get a null
                    // DeviceName.
                    userDevice.DeviceName = (from t in Devices
                                             where t.DeviceId == userDevice.DeviceId
                                             select t.DeviceName).FirstOrDefault();
                    // The unit is looked up the same way as the name and then passed through
                    // ConvertToString.
                    userDevice.DeviceUnit = (from t in Devices
                                             where t.DeviceId == userDevice.DeviceId
                                             select t.Unit).FirstOrDefault().ConvertToString();
                    // DeviceClassId is set to 0 here instead of being read from the catalogue
                    // entry.
                    userDevice.DeviceClassId = 0;
                }
                return userDevice;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }



        /// <summary>
        /// This method gets the user devices.
        /// </summary>
        /// <param name="patientID">The patient ID.</param>        
        /// <returns>The list of user indentify devices.</returns>
        public List<UserDevices> GetUserDevicesByPatientID(int patientID)
        {
            List<UserDevices> allUserDevices = new List<UserDevices>();
            try
            {
                this.oConnectionClass = new ConnectionClass();
                // Only selected, non-deleted assignments are returned. Fewer fields are mapped
                // than elsewhere, so UserOnDevice, Source and the device details stay at their
                // defaults.
                string query =
                    "select * from UserDevices where PatientID = " +
                    patientID + " and IsSelected = true and IsDeleted=false";

                DataTable resultTable = new DataTable();
                resultTable = this.oConnectionClass.ExecuteQuery(query).Tables[0];
                return (from data in resultTable.AsEnumerable()
                                      select new UserDevices
                                      {
                                          PatientId = data.Field<int>("PatientID"),
                                          DeviceId = data.Field<int>("DeviceId"),
                                          UserDeviceId = data.Field<int>("UserDeviceId"),
                                          IsDefault = data.Field<Boolean>("IsDefault"),
                                          IsSelected = data.Field<Boolean>("IsSelected"),
                                          RevisionCount = data.Field<int>("RevisionCount"),
                                          GlobalTime = data.Field<DateTime?>("GlobalTime")
                                      }).ToList();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// This method gets the device class.
        /// </summary>
        /// <param name="patientID">The patient ID.</param>        
        /// <param name="deviceClassID">The device class ID.</param>        
        /// <returns>The user identify devices.</returns>
        public List<UserDevices> GetUserDevicesByDeviceClass(int patientID, int deviceClassID)
        {
            try
            {
                this.oConnectionClass = new ConnectionClass();
                StringBuilder query = new StringBuilder();
                // Device name, image, user capacity and unit come from the joined Devices row, so
                // callers get display data without a second lookup.
                query.Append("SELECT UserDevices.UserDeviceID, UserDevices.PatientID, UserDevices.DeviceId, UserDevices.IsSelected, UserDevices.IsDefault,UserDevices.UserOnDevice,UserDevices.Revision,UserDevices.RevisionCount,UserDevices.GlobalTime, ");
                query.Append(" Devices.DeviceName, Devices.ImageName,Devices.NoOfUserSupported ,Devices.Unit");
                // The nested parentheses group the two inner joins. A device appears only if both
                // its Devices row and its DeviceClasses row exist.
                query.Append(" FROM ((UserDevices INNER JOIN  Devices ON UserDevices.DeviceId = Devices.DeviceId  ) ");
                query.Append("  INNER JOIN  DeviceClasses ON Devices.DeviceClassId = DeviceClasses.DeviceClassID )  ");
                // The assignment, device and class must all be non-deleted, and the assignment
                // must be selected. Filtering by DeviceClasses.DeviceClassID restricts the list to
                // one class.
                query.Append(" WHERE UserDevices.PatientID = " + patientID + " and UserDevices.IsSelected = true and UserDevices.IsDeleted = false and  Devices.IsDeleted = false and  DeviceClasses.IsDeleted = false and  DeviceClasses.DeviceClassID = " + deviceClassID);
                // Rows come back in the catalogue's Sequence order.
                query.Append(" order by [Devices.Sequence]  ");

                DataTable devices = new DataTable();
                devices = this.oConnectionClass.ExecuteQuery(query.ToString()).Tables[0];
                return (from data in devices.AsEnumerable()
                                                select new UserDevices
                                                {
                                                    PatientId = data.Field<int>("PatientID"),
                                                    DeviceId = data.Field<int>("DeviceId"),
                                                    UserDeviceId = data.Field<int>("UserDeviceId"),
                                                    IsDefault = data.Field<Boolean>("IsDefault"),
                                                    IsSelected = data.Field<Boolean>("IsSelected"),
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
            catch (Exception ex)
            {
                // An empty class gives an empty list, whereas a failure gives null.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }


        /// <summary>
        /// This method gets the device class.
        /// </summary>
        /// <param name="patientID">The patient ID.</param>              
        /// <param name="deviceClassId">The device class ID.</param>        
        /// <returns>The user identify devices.</returns>
        public UserDevices GetDefaultUserDeviceByPatientIDForDeviceClasses(int patientID, int deviceClassId)
        {
            try
            {
                this.oConnectionClass = new ConnectionClass();
                StringBuilder query = new StringBuilder();
                query.Append("SELECT UserDevices.UserDeviceID, UserDevices.PatientID, UserDevices.DeviceId, UserDevices.IsSelected, UserDevices.IsDefault,UserDevices.UserOnDevice,UserDevices.Revision,UserDevices.RevisionCount,UserDevices.GlobalTime, ");
                query.Append(" Devices.DeviceName, Devices.ImageName,Devices.NoOfUserSupported, Devices.Unit ");
                // Joins Devices only and filters on Devices.DeviceClassId, so a deleted
                // DeviceClasses row does not hide the result here, unlike in
                // GetUserDevicesByDeviceClass.
                query.Append(" FROM (UserDevices INNER JOIN  Devices ON UserDevices.DeviceId = Devices.DeviceId  ) ");
                // Requires the assignment to be both selected and default for the class.
                query.Append(" WHERE UserDevices.PatientID = " + patientID + " and UserDevices.IsSelected = true and UserDevices.IsDefault = true and Devices.DeviceClassId = " + deviceClassId + "  and UserDevices.IsDeleted = false and  Devices.IsDeleted = false   ");
                query.Append(" order by [Devices.Sequence]  ");
                DataTable devices = new DataTable();
                devices = this.oConnectionClass.ExecuteQuery(query.ToString()).Tables[0];
                // If several defaults exist, the one earliest in Sequence order is returned. When
                // none exists, the result is null, the same as on failure.
                return (from data in devices.AsEnumerable()
                                          select new UserDevices
                                          {
                                              PatientId = data.Field<int>("PatientID"),
                                              DeviceId = data.Field<int>("DeviceId"),
                                              UserDeviceId = data.Field<int>("UserDeviceId"),
                                              IsDefault = data.Field<Boolean>("IsDefault"),
                                              IsSelected = data.Field<Boolean>("IsSelected"),
                                              DeviceName = data.Field<string>("DeviceName"),
                                              ImageName = data.Field<string>("ImageName"),
                                              UserOnDevice = data.Field<int?>("UserOnDevice"),
                                              NoOfUserSupported = data.Field<int>("NoOfUserSupported"),
                                              Revision = data.Field<int>("Revision"),
                                              RevisionCount = data.Field<int>("RevisionCount"),
                                              GlobalTime = data.Field<DateTime?>("GlobalTime"),
                                              Unit = data.Field<string>("Unit")
                                          }).FirstOrDefault();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }
    }
}
