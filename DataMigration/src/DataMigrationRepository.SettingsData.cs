/*
 * Builds in-memory DataTables of default settings, one row per key in the shared PatientIDs
 * dictionary, for glucose targets, activity-sensor goals and strides, temperature unit and an
 * empty profile picture, and builds the column-list prefix of an INSERT statement. Each Prepare
 * method defines its schema, fills only some columns from DataMigrationDefaultValues or helpers,
 * and leaves the rest DBNull. If any step throws, the method sets the shared errorOccur flag,
 * writes to the error log and returns null. The temperature and profile-picture builders first
 * read the metric format and the patient-to-device list, then pass each patient's device id to
 * GenerateSource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace DataMigration
{
    public partial class DataMigrationRepository
    {

        #region [ New DataMigration ]

        /// <summary>
        /// Function to Prepare default Glucose Settings data for each patient
        /// </summary>
        /// <returns></returns>
        public DataTable PrepareDataForGlucoseSettings()
        {
            // Callers get null rather than a partial table when anything below throws, so they
            // must check the result before using it.
            try
            {
                DataTable dtGlucose = new DataTable() { TableName = "glucoseSettingsDefault" };

                #region [ Add rows to Datatable ]

                // Columns not assigned in the loop, such as UpdatedDate, Revision, DeletedDate,
                // RevisionCount, GlobalTime, IsNewRecord, Source and UpdatedSource, stay DBNull in
                // every row.
                dtGlucose.Columns.AddRange(new DataColumn[]
                {
                    new DataColumn("PatientID", typeof(int)),
                    new DataColumn("DisplayUnit",typeof(string)),
                    new DataColumn("TargetStartValue_mmol",typeof(decimal)),
                    new DataColumn("TargetEndValue_mmol",typeof(decimal)),
                    new DataColumn("TargetStartValue_mgdl",typeof(decimal)),
                    new DataColumn("TargetEndValue_mgdl",typeof(decimal)),
                    new DataColumn("CreatedDate",typeof(DateTime)),
                    new DataColumn("UpdatedDate",typeof(DateTime)),
                    new DataColumn("Revision",typeof(int)),
                    new DataColumn("DeletedDate",typeof(DateTime)),
                    new DataColumn("IsDeleted",typeof(bool)),
                    new DataColumn("RevisionCount",typeof(int)),
                    new DataColumn("GlobalTime",typeof(DateTime)),
                    new DataColumn("IsNewRecord",typeof(bool)),
                    new DataColumn("Source",typeof(string)),
                    new DataColumn("UpdatedSource",typeof(string))
                });

                #endregion [ Add rows to Datatable ]

                #region [ prepare data ]

                // Only the dictionary key is used as the patient id; the value is ignored. An
                // empty PatientIDs gives a table with columns but no rows.
                foreach (KeyValuePair<int, int> item in PatientIDs)
                {
                    DataRow dr = dtGlucose.NewRow();
                    dr["PatientID"] = item.Key;
                    // The mg/dL and mmol targets are copied from separate defaults and are not
                    // converted from each other here.
                    dr["DisplayUnit"] = DataMigrationDefaultValues.DefaultUnit;
                    dr["TargetStartValue_mgdl"] = DataMigrationDefaultValues.mgdlStartTarget;
                    dr["TargetEndValue_mgdl"] = DataMigrationDefaultValues.mgdlEndTarget;
                    dr["TargetStartValue_mmol"] = DataMigrationDefaultValues.mmolStartTarget;
                    dr["TargetEndValue_mmol"] = DataMigrationDefaultValues.mmolEndTarget;
                    // DateTime.Now is local time and is read again for each row, so CreatedDate
                    // can differ slightly between patients.
                    dr["CreatedDate"] = DateTime.Now;
                    dr["IsDeleted"] = false;
                    dtGlucose.Rows.Add(dr);

                }

                #endregion [ prepare data ]

                return dtGlucose;
            }
            catch (Exception ex)
            {
                // errorOccur is shared repository state, so one failure here stays visible to
                // later steps even though null is returned.
                errorOccur = true;
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);
                return null;
            }
        }
        /// <summary>
        /// Function to Prepare default Activity Sensor Settings data for each patient
        /// </summary>
        /// <returns></returns>
        public DataTable PrepareDataForAsSetting()
        {
            // Same failure contract as the glucose builder: log, set errorOccur and return null.
            try
            {
                DataTable dtAsSetting = new DataTable() { TableName = "ASSettings" };

                #region [ Add rows to Datatable ]

                // GoalUnit, MACAddress, UDID, ActiveMode, BMR, IsGoalReached and the audit columns
                // are declared but never assigned below, so they remain DBNull.
                dtAsSetting.Columns.AddRange(new DataColumn[]
                {
                    new DataColumn("PatientID", typeof(int)),
                    new DataColumn("GoalSteps", typeof(string)),
                    new DataColumn("WeightPound", typeof(decimal)),
                    new DataColumn("WeightKg", typeof(decimal)),
                    new DataColumn("StrideWalkCm", typeof(int)),
                    new DataColumn("StrideWalkFt", typeof(int)),
                    new DataColumn("StrideWalkInch", typeof(int)),
                    new DataColumn("StrideRunCm", typeof(int)),
                    new DataColumn("StrideRunFt", typeof(int)),
                    new DataColumn("StrideRunInch", typeof(int)),
                    new DataColumn("GoalUnit", typeof(int)),
                    new DataColumn("GoalSleep", typeof(int)),
                    new DataColumn("AlarmStatus", typeof(int)),
                    new DataColumn("AlarmMinute", typeof(int)),
                    new DataColumn("AlarmHour", typeof(int)),
                    new DataColumn("MACAddress", typeof(int)),
                    new DataColumn("UDID", typeof(int)),
                    new DataColumn("Over100PctGoal", typeof(int)),
                    new DataColumn("ActiveMode", typeof(int)),
                    new DataColumn("CalorieBurnedPerStep", typeof(int)),
                    new DataColumn("BMR", typeof(int)),
                    new DataColumn("CalorieGoal", typeof(int)),
                    new DataColumn("IsGoalReached", typeof(int)),
                    new DataColumn("CreatedDate",typeof(DateTime)),
                    new DataColumn("UpdatedDate",typeof(DateTime)),
                    new DataColumn("Revision",typeof(int)),
                    new DataColumn("DeletedDate",typeof(DateTime)),
                    new DataColumn("IsDeleted",typeof(bool)),
                    new DataColumn("RevisionCount",typeof(int)),
                    new DataColumn("GlobalTime",typeof(DateTime)),
                    new DataColumn("IsNewRecord",typeof(bool)),
                    new DataColumn("Source",typeof(string)),
                    new DataColumn("UpdatedSource",typeof(string))
                });

                #endregion [ Add rows to Datatable ]

                #region [ prepare data ]

                foreach (KeyValuePair<int, int> item in PatientIDs)
                {
                    DataRow dr = dtAsSetting.NewRow();
                    dr["PatientID"] = item.Key;
                    dr["GoalSteps"] = DataMigrationDefaultValues.TargetSteps;
                    dr["StrideWalkCm"] = DataMigrationDefaultValues.WalkStride;
                    // The helper always returns two items, feet at index 0 and inches at index 1.
                    // It is called per patient, but the input is the same default each time, so
                    // every row gets the same split.
                    List<int> walkStrides = ConvertCentimetersToFeetAndInches(DataMigrationDefaultValues.WalkStride);
                    dr["StrideWalkFt"] = walkStrides[0];
                    dr["StrideWalkInch"] = walkStrides[1];
                    dr["StrideRunCm"] = DataMigrationDefaultValues.RunStride;
                    List<int> runstrides = ConvertCentimetersToFeetAndInches(DataMigrationDefaultValues.RunStride);
                    dr["StrideRunFt"] = runstrides[0];
                    dr["StrideRunInch"] = runstrides[1];
                    dr["CreatedDate"] = DateTime.Now;
                    dr["IsDeleted"] = false;

                    // Pound and kilogram weights come from two separate defaults; nothing here
                    // checks that they agree.
                    dr["WeightPound"] = DataMigrationDefaultValues.WeightPound;
                    dr["WeightKg"] = DataMigrationDefaultValues.WeightKg;
                    dr["GoalSleep"] = DataMigrationDefaultValues.GoalSleep;
                    dr["AlarmStatus"] = DataMigrationDefaultValues.AlarmStatus;
                    dr["AlarmMinute"] = DataMigrationDefaultValues.AlarmMinute;
                    dr["AlarmHour"] = DataMigrationDefaultValues.AlarmHour;
                    dr["Over100PctGoal"] = DataMigrationDefaultValues.Over100PctGoal;
                    dr["CalorieBurnedPerStep"] = DataMigrationDefaultValues.CalorieBurnedPerStep;
                    dr["CalorieGoal"] = DataMigrationDefaultValues.CalorieGoal;
                    dtAsSetting.Rows.Add(dr);
                }

                #endregion [ prepare data ]

                return dtAsSetting;
            }
            catch (Exception ex)
            {
                errorOccur = true;
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);
                return null;
            }
        }

        /// <summary>
        /// Function to Prepare default Temperature Settings data for each patient
        /// </summary>
        /// <returns></returns>
        public DataTable PrepareDataForTemperatureSetting()
        {
            try
            {
                // Both lookups run once before the loop. GetDeviceIdForIndividualPatient queries
                // the database, and any error from it is caught by this method's catch.
                string ExistingDatabaseMetricFormat = GetExistingDatabaseMetricFormat();
                List<PatientWiseDeviceId> lstPatientDevice = GetDeviceIdForIndividualPatient();

                DataTable dtTemperatureSetting = new DataTable() { TableName = "TemperatureSettings" };

                dtTemperatureSetting.Columns.AddRange(new DataColumn[]
                {
                    new DataColumn("PatientId", typeof(int)),
                    new DataColumn("TemperatureUnit",typeof(int)),
                    new DataColumn("CreatedDate",typeof(DateTime)),
                    new DataColumn("UpdatedDate",typeof(DateTime)),
                    new DataColumn("Revision",typeof(int)),
                    new DataColumn("DeletedDate",typeof(DateTime)),
                    new DataColumn("IsDeleted",typeof(bool)),
                    new DataColumn("GlobalTime",typeof(DateTime)),
                    new DataColumn("IsNewRecord",typeof(bool)),
                    new DataColumn("Source",typeof(string)),
                    new DataColumn("UpdatedSource",typeof(string))
                });
                foreach (KeyValuePair<int, int> item in PatientIDs)
                {

                    DataRow dr = dtTemperatureSetting.NewRow();
                    dr["PatientId"] = item.Key;
                    // The unit depends only on the metric format, so every patient gets the same
                    // value: 0 for Imperial, otherwise 1.
                    dr["TemperatureUnit"] = GetDefaultTemperatureUnit(ExistingDatabaseMetricFormat);
                    dr["CreatedDate"] = DateTime.Now;
                    // GlobalTime is stored in UTC while CreatedDate is local time. This table also
                    // sets Revision and IsNewRecord, which the glucose and activity tables leave
                    // null.
                    dr["GlobalTime"] = DateTime.Now.ToUniversalTime();
                    dr["Revision"] = 0;
                    dr["IsDeleted"] = false;
                    dr["IsNewRecord"] = true;

                    // Takes the DeviceId of the first non-deleted patient row whose id equals the
                    // key. If the patient is missing from that list, FirstOrDefault yields null
                    // and GenerateSource receives null.
                    dr["Source"] = GenerateSource(Enums1.TablePrefix.TMS.ToString(), 1, lstPatientDevice.Where(t => t.PatientId.Equals(item.Key)).Select(t => t.DeviceId).FirstOrDefault());

                    dtTemperatureSetting.Rows.Add(dr);
                }

                return dtTemperatureSetting;
            }
            catch (Exception ex)
            {
                errorOccur = true;
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);
                return null;
            }
        }

        /// <summary>
        /// Function to get the device id of each patient that is not deleted.
        /// </summary>
        /// <returns></returns>
        public List<PatientWiseDeviceId> GetDeviceIdForIndividualPatient()
        {
            // Runs before the query so that oleDbNewConnection is ready for
            // ExecuteQueryWithConnectionString.
            openConnection();
            string sqlQuery = "select * from Patient where IsDeleted = false ";
            DataTable dtPatient = ExecuteQueryWithConnectionString(sqlQuery, oleDbNewConnection);
            List<PatientWiseDeviceId> lstPatientDevice = new List<PatientWiseDeviceId>();
            // A null or empty result gives an empty list, never null, so the callers' Where
            // lookups simply find no device.
            if (dtPatient != null && dtPatient.Rows.Count > 0)
            {
                foreach (DataRow row in dtPatient.Rows)
                {
                    // int.Parse throws if PatientID is DBNull or not numeric, and this method has
                    // no catch, so the exception reaches the caller. A DBNull DeviceId becomes an
                    // empty string through ToString.
                    lstPatientDevice.Add(new PatientWiseDeviceId() { PatientId = int.Parse(row["PatientID"].ToString()), DeviceId = row["DeviceId"].ToString() });
                }
            }
            return lstPatientDevice;
        }

        /// <summary>
        /// Function to Prepare default User Profile Picture data for each patient
        /// </summary>
        /// <returns></returns>
        public DataTable PrepareDataForUserProfilePicture()
        {
            try
            {
                // The format is passed to GetDefaultUserProfilePicture, which ignores it.
                string ExistingDatabaseMetricFormat = GetExistingDatabaseMetricFormat();

                List<PatientWiseDeviceId> lstPatientDevice = GetDeviceIdForIndividualPatient();

                DataTable dtUserProfilePicture = new DataTable() { TableName = "UserProfilePicture" };

                dtUserProfilePicture.Columns.AddRange(new DataColumn[]
                {
                    new DataColumn("PatientId", typeof(int)),
                    new DataColumn("ImageData",typeof(byte[])),
                    new DataColumn("IsDeleted",typeof(bool)),
                    new DataColumn("CreatedDate",typeof(DateTime)),
                    new DataColumn("UpdatedDate",typeof(DateTime)),
                    new DataColumn("DeletedDate",typeof(DateTime)),
                    new DataColumn("GlobalTime",typeof(DateTime)),
                    new DataColumn("Source",typeof(string)),
                    new DataColumn("UpdatedSource",typeof(string))
                });

                foreach (KeyValuePair<int, int> item in PatientIDs)
                {

                    DataRow dr = dtUserProfilePicture.NewRow();
                    dr["PatientId"] = item.Key;
                    // Each row receives a new zero-length byte array rather than DBNull, so
                    // ImageData is non-null but empty.
                    dr["ImageData"] = GetDefaultUserProfilePicture(ExistingDatabaseMetricFormat);
                    dr["CreatedDate"] = DateTime.Now;
                    dr["GlobalTime"] = DateTime.Now.ToUniversalTime();
                    dr["IsDeleted"] = false;

                    // The device lookup works as in the temperature table, but uses the UPP
                    // prefix.
                    dr["Source"] = GenerateSource(Enums1.TablePrefix.UPP.ToString(), 1, lstPatientDevice.Where(t => t.PatientId.Equals(item.Key)).Select(t => t.DeviceId).FirstOrDefault());

                    dtUserProfilePicture.Rows.Add(dr);
                }

                return dtUserProfilePicture;
            }
            catch (Exception ex)
            {
                errorOccur = true;
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Function to return default value for Temperature.
        /// </summary>
        /// <param name="MetricFormat"></param>
        /// <returns></returns>
        public static int GetDefaultTemperatureUnit(string MetricFormat)
        {
            // Exact, case-sensitive comparison with the enum name: "Imperial" gives 0, while
            // "imperial", an empty string or null gives 1.
            return MetricFormat == Convert.ToString(Enums1.Unit.Imperial) ? 0 : 1;
        }

        /// <summary>
        /// Function to return default (empty) User Profile Picture
        /// </summary>
        /// <param name="MetricFormat"></param>
        /// <returns></returns>
        public static byte[] GetDefaultUserProfilePicture(string MetricFormat)
        {
            return new byte[] { };
        }

        /// <summary>
        /// Function to convert centimeters to feet and inches
        /// </summary>
        /// <param name="cms">centimeters</param>
        /// <returns></returns>
        public static List<int> ConvertCentimetersToFeetAndInches(int cms)
        {
            // The list always ends with exactly two entries, feet then inches, including for zero
            // input.
            List<int> feetAndInches = new List<int>();
            if (!cms.Equals(0))
            {
                // cms × 0.3937008 gives inches, which are rounded to a whole number with
                // Math.Round's default to-even midpoint rule and then split by 12. Example: 70 cm
                // → 27.559 in → 28 → 2 ft (28/12) and 4 in (28%12). For negative input, integer
                // division truncates toward zero, so -70 gives -2 and -4.
                feetAndInches.Add((Convert.ToInt32(Math.Round((cms * 0.3937008), 0))) / 12);
                feetAndInches.Add((Convert.ToInt32(Math.Round((cms * 0.3937008), 0))) % 12);
            }
            else
            {
                // Zero maps straight to 0 ft 0 in, the same result the formula would give.
                feetAndInches.Add(0);
                feetAndInches.Add(0);
            }
            return feetAndInches;
        }




        /// <summary>
        /// Method to return BindInsertQueryColumNames.
        /// </summary>
        /// <param name="oldTableSchema"></param>
        /// <param name="tableName"></param>
        /// <param name="isSourceColumnExists"></param>
        /// <param name="isGlobalTime"></param>
        /// <returns></returns>
        public string BindInsertQueryColumNames(DataTable oldTableSchema, string tableName, bool isSourceColumnExists, bool isGlobalTime)
        {
            try
            {
                StringBuilder strQuery = new StringBuilder();
                string primaryKeyColumType = string.Empty;

                // Finds the key column name for tableName in autoIncrement. If the table is
                // absent, FirstOrDefault yields null, Trim throws, and the catch below returns an
                // empty string.
                primaryKeyColumType = autoIncrement.Where(tables => tables.Key == tableName).Select(tables => tables.Value).FirstOrDefault();

                strQuery.Append("Insert Into " + tableName + "(");

                for (int i = 0; i < oldTableSchema.Rows.Count; i++)
                {
                    // A column is kept only when a key name was found, the column is not that key
                    // (case-insensitive), and it is not DeviceClassDurationSettingId unless the
                    // table name contains "_history". Example: "Foo_History" keeps that column,
                    // and "Foo" drops it. An empty key name excludes every column.
                    if (!primaryKeyColumType.Trim().Equals(string.Empty) && !Convert.ToString(oldTableSchema.Rows[i]["ColumnName"]).Equals(primaryKeyColumType, StringComparison.InvariantCultureIgnoreCase) &&
                    !(Convert.ToString(oldTableSchema.Rows[i]["ColumnName"]).Equals(Enums1.ColumnName.DeviceClassDurationSettingId.ToString(), StringComparison.InvariantCultureIgnoreCase) && !tableName.ToLower().Contains("_history")))
                    {
                            strQuery.Append("[" + Convert.ToString(oldTableSchema.Rows[i]["ColumnName"]) + "],");
                    }
                }
                // A trailing comma means at least one column was added. Only then is the list
                // closed. Otherwise the result stays the unterminated "Insert Into name(".
                if (strQuery.ToString().Trim().EndsWith(","))
                {
                    // Source and GlobalTime are appended when their flags are false, so the caller
                    // must supply values for them in that position.
                    if (!isSourceColumnExists) strQuery.Append("[Source],");
                    if (!isGlobalTime) strQuery.Append("[GlobalTime],");
                    // Drops the last comma and opens the values list, e.g. "Insert Into
                    // T([A],[B]," becomes "Insert Into T([A],[B]) values (". The caller must
                    // append the values and the closing parenthesis.
                    string insertColumnsValue = strQuery.ToString().Substring(0, strQuery.Length - 1) + ") values (";

                    strQuery.Clear();
                    strQuery.Append(insertColumnsValue);
                }

                return strQuery.ToString();
            }
            catch (Exception ex)
            {
                // On failure the caller gets an empty string rather than null, and the shared
                // errorOccur flag is set.
                errorOccur = true;
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);
                return "";
            }
        }  
    }
}
