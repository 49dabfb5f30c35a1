/*
 * Reads column metadata and table contents from OLE DB sources, copies files, and writes default
 * rows and corrective updates into the target database for a data migration. GetTableSchemaInfo
 * turns provider schema metadata into a two-column name/type table. Each InsertDefaultData method
 * drops the first column from that table and passes it, with flags for whether Source and
 * GlobalTime columns exist, to shared INSERT builders, then runs one statement per prepared row.
 * The Update methods read each patient's duration settings and stamp the matching setting id onto
 * measurement rows by time of day; PrepareDataForDeviceClassDurationSetting builds eight such
 * settings per patient in memory. Every method except the two table-list builders catches its own
 * exceptions, sets errorOccur and logs them instead of throwing, so callers must check errorOccur
 * or a null result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;

using System.Data.SqlClient;
using DataMigration.BusinessRepository;
using System.IO;
using System.Xml.Linq;



namespace DataMigration
{
    public partial class DataMigrationRepository
    {

        #region Table Schema for Tables

        /// <summary>
        /// Opens its own connection from connectionString, runs a SELECT * against TableName only
        /// to read its result metadata, and returns a table named Schema. That table has one row
        /// per result column, holding the column name and a short type name, in the order the
        /// provider reports the columns. On any failure, including an unknown table, it sets
        /// errorOccur, writes to the error log and returns null, so callers that index into the
        /// result must expect that null.
        /// </summary>
        public DataTable GetTableSchemaInfo(String connectionString, String TableName)
        {
            OleDbConnection oleDbConnection;
            try
            {
                oleDbConnection = new OleDbConnection();
                oleDbConnection.ConnectionString = connectionString;
                oleDbConnection.Open();
                // Both output columns are strings, so DataType holds a trimmed type name such as
                // Int32 or String rather than a Type object.
                DataTable schema = new DataTable
                {
                    TableName = "Schema"
                };
                schema.Columns.AddRange(new DataColumn[] {
                    new DataColumn("ColumnName",typeof(System.String)),
                    new DataColumn("DataType",typeof(System.String))});

                OleDbCommand command = new OleDbCommand("select * from " + TableName, oleDbConnection);
                // KeyInfo asks the provider to include key and base-table metadata in the schema.
                // No data rows are read from this reader; only its schema table is used below.
                OleDbDataReader reader = command.ExecuteReader(CommandBehavior.KeyInfo);
                // GetSchemaTable yields one row per result column, with fields including
                // ColumnName and DataType, where DataType is a System.Type.
                DataTable dt = reader.GetSchemaTable();
                // The name TableSchema becomes the element name of each row when WriteXml
                // serializes the table. The Descendants("TableSchema") query below depends on it,
                // so renaming one without the other leaves the query with no matches and an empty
                // Schema table.
                dt.TableName = "TableSchema";
                StringWriter writer = new StringWriter();
                dt.WriteXml(writer);

                //Loads XML document with the Table Schema column Values
                XDocument xdoc = new XDocument();
                xdoc = XDocument.Parse(writer.ToString());
                // For each serialized schema row, this keeps ColumnName and reduces DataType to a
                // short name. For example, a serialized value of the form "System.Int32, <assembly
                // details>" splits on the first comma to "System.Int32", and removing "System."
                // leaves "Int32". A value without a comma passes through the split unchanged and
                // only loses the prefix.
                List<ColumnSchemaEntry<String, String>> query = xdoc.Descendants("TableSchema").Select(Q => new ColumnSchemaEntry<String, String>(Q.Element("ColumnName").Value, Q.Element("DataType").Value.Split(',')[0].Replace("System.", ""))).ToList();


                //Assign the Schema Values from XML to Schema DataTable        
                foreach (ColumnSchemaEntry<String, String> item in query)
                {
                    // Copies each name/type pair into the output table in the same order, so row 0
                    // is the first column of the queried table; the insert methods rely on that
                    // position.
                    var row = schema.NewRow();
                    row["ColumnName"] = item.Name;
                    row["DataType"] = item.DataType;
                    schema.Rows.Add(row);
                }
                oleDbConnection.Close();
                return schema;
            }
            catch (Exception ex)
            {
                this.errorOccur = true;
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);
                return null;
            }
        }
        #endregion

        #region GetTableData

        public DataTable GetTableData(OleDbConnection oleDbConnection, String strTableName)
        {
            try
            {
                // The table name is concatenated verbatim, so strTableName must already be a table
                // reference the provider accepts, including any brackets it needs.
                string strQuery = "Select * from " + strTableName;

                // The query runs on the caller's connection, so opening and closing that
                // connection is up to the caller. Any failure yields null and sets errorOccur.
                return ExecuteQueryWithConnectionString(strQuery, oleDbConnection);
            }
            catch (Exception ex)
            {
                this.errorOccur = true;
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);
                return null;
            }
        }
        #endregion

        #region GetTableData For Medication Ref History

        public DataTable GetTableDataForMedicationRefHistory(OleDbConnection oleDbConnection, String strTableName)
        {
            try
            {
                // Returns only the rows whose GlucoseMeasurementId has a value; rows with a null
                // id are left out of the result.
                string strQuery = "Select * from " + strTableName + " where GlucoseMeasurementId IS NOT NULL";
                return ExecuteQueryWithConnectionString(strQuery, oleDbConnection);
            }
            catch (Exception ex)
            {
                this.errorOccur = true;
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);
                return null;
            }
        }
        #endregion

        #region MoveFile

        public void MoveFile(String strSourceFileName, String strDestinationFileName)
        {
            try
            {
                // This copies rather than moves: the source file stays where it is, and the
                // overwrite flag replaces any existing destination file. Errors are logged and set
                // errorOccur, and nothing is rethrown.
                File.Copy(strSourceFileName, strDestinationFileName, true);
            }
            catch (Exception ex)
            {
                this.errorOccur = true;
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);
            }
        }
        #endregion


        #region CommonLists


        /// <summary>
        /// Builds a new list on every call, so callers may reorder or modify it freely. The
        /// Priority values run from 1 to 31 in list order, each one equal to its position plus one.
        /// Settings appears at priority 1 here and also in SetMasterTables.
        /// </summary>
        public List<ListofTables> SetChildTables()
        {
            return new List<ListofTables>
                {new ListofTables{TableName =  Enums1.tableName.Settings.ToString(),Priority =1} ,
                 new ListofTables{TableName =  Enums1.tableName.Patient.ToString(),Priority =2} ,
                 new ListofTables{TableName =  Enums1.tableName.DeviceClassDurationSettings.ToString(),Priority =3},
                 new ListofTables{TableName =  Enums1.tableName.GlucoseSettings.ToString(),Priority =4},
                 new ListofTables{TableName =  Enums1.tableName.Measurements.ToString(),Priority =5},
                 new ListofTables{TableName =  Enums1.tableName.UserDevices.ToString(),Priority =6},
                 new ListofTables{TableName =  Enums1.tableName.UsersInRole.ToString(),Priority =7},
                 new ListofTables{TableName =  Enums1.tableName.UserTargetWeight.ToString(),Priority =8},
                 new ListofTables{TableName =  Enums1.tableName.ScaleMeasurement.ToString(),Priority =9},
                 new ListofTables{TableName =  Enums1.tableName.GlucoseMeasurement.ToString(),Priority =10},
                 new ListofTables{TableName =  Enums1.tableName.UserWHRManagement.ToString(),Priority =11},
                 new ListofTables{TableName =  Enums1.tableName.Medication.ToString(),Priority =12},
                 new ListofTables{TableName =  Enums1.tableName.ScaleDeviceProfileInfo.ToString(),Priority =13},
                 new ListofTables{TableName =  Enums1.tableName.ASSettings.ToString(),Priority =14},
                 new ListofTables{TableName =  Enums1.tableName.ASMeasurements.ToString(),Priority =15},
                 new ListofTables{TableName =  Enums1.tableName.ASMeasurementDetails.ToString(),Priority =16},
                 new ListofTables{TableName =  Enums1.tableName.SleepMaster.ToString(),Priority =17},
                 new ListofTables{TableName =  Enums1.tableName.SleepDetails.ToString(),Priority =18},
                 new ListofTables{TableName =  Enums1.tableName.POMeasurements.ToString(),Priority =19},
                 new ListofTables{TableName =  Enums1.tableName.PulseMeasurements.ToString(),Priority =20},
                 new ListofTables{TableName =  Enums1.tableName.TemperatureSettings.ToString(),Priority =21},
                 new ListofTables{TableName =  Enums1.tableName.TemperatureMeasurements.ToString(),Priority =22},
                 new ListofTables{TableName =  Enums1.tableName.MedicationTaken.ToString(),Priority =23},
                 new ListofTables{TableName =  Enums1.tableName.MeasurementMedicationRef.ToString(),Priority =24},
                 new ListofTables{TableName =  Enums1.tableName.SynchronizationHistory.ToString(),Priority =25},
                 new ListofTables{TableName =  Enums1.tableName.SynchronizationHistoryDetail.ToString(),Priority =26},
                 new ListofTables{TableName =  Enums1.tableName.MedicationMaster.ToString(),Priority =27},
                 new ListofTables{TableName =  Enums1.tableName.SyncRecordHistory.ToString(),Priority =28},
                 new ListofTables{TableName =  Enums1.tableName.SynchronizationQueue.ToString(),Priority =29},
                 new ListofTables{TableName =  Enums1.tableName.UserSyncSettings.ToString(),Priority =30},
                 new ListofTables{TableName =  Enums1.tableName.UserProfilePicture.ToString(),Priority =31}};
        }

        /// <summary>
        /// Like SetChildTables, this returns a new list on each call, here with nine entries whose
        /// Priority values run from 1 to 9 in list order.
        /// </summary>
        public List<ListofTables> SetMasterTables()
        {
            return new List<ListofTables>
                {new ListofTables{TableName =  Enums1.tableName.Settings.ToString(),Priority =1} ,
                 new ListofTables{TableName =  Enums1.tableName.DeviceClasses.ToString(),Priority =2} ,
                 new ListofTables{TableName =  Enums1.tableName.Devices.ToString(),Priority =3},
                 new ListofTables{TableName =  Enums1.tableName.OnlineStorage.ToString(),Priority =4},
                 new ListofTables{TableName =  Enums1.tableName.RoleMaster.ToString(),Priority =5},
                 new ListofTables{TableName =  Enums1.tableName.LookupMaster.ToString(),Priority =6},
                 new ListofTables{TableName =  Enums1.tableName.LookupDetails.ToString(),Priority =7},
                 new ListofTables{TableName =  Enums1.tableName.LastUsedIdentity.ToString(),Priority =8},
                 new ListofTables{TableName =  Enums1.tableName.ReleaseVersionMaster.ToString(),Priority =9}
                };

        }
        #endregion

        #region InsertDefaultDataInGlucoseSettings

        /// <summary>
        /// Inserts the rows produced by PrepareDataForGlucoseSettings into GlucoseSettings on
        /// oleDbNewConnection. The column layout is read from the live table through
        /// newConnectionString, so the inserted columns follow the target schema rather than the
        /// prepared table's columns.
        /// </summary>
        public void InsertDefaultDataInGlucoseSettings()
        {
            try
            {
                DataTable dtGlucoseSettingsData = new DataTable();
                dtGlucoseSettingsData = PrepareDataForGlucoseSettings();

                StringBuilder strInsertQuery = new StringBuilder();
                StringBuilder finalQuery = new StringBuilder();
                DataTable columSchemaGlucoseSettings = new DataTable();
                // If the schema read fails, the result is null and Rows[0] throws. The catch below
                // then logs that exception and inserts nothing.
                columSchemaGlucoseSettings = GetTableSchemaInfo(newConnectionString, Enums1.tableName.GlucoseSettings.ToString());
                // Deleting row 0 and calling AcceptChanges physically removes the table's first
                // column from the schema. As a result it appears in neither the column list nor
                // the value list of the generated INSERT.
                columSchemaGlucoseSettings.Rows[0].Delete();
                columSchemaGlucoseSettings.AcceptChanges();
                bool IsSourceColumnAvaialble = false;
                bool IsGlobalTime = false;
                // The comparison ignores case, so a column named source or GLOBALTIME also sets
                // its flag. The column and value builders both receive the same flags, which keeps
                // their two lists in step.
                for (int i = 0; i < columSchemaGlucoseSettings.Rows.Count; i++)
                {
                    if (Convert.ToString(columSchemaGlucoseSettings.Rows[i]["ColumnName"]).Equals("Source", StringComparison.InvariantCultureIgnoreCase)) IsSourceColumnAvaialble = true;
                    if (Convert.ToString(columSchemaGlucoseSettings.Rows[i]["ColumnName"]).Equals("GlobalTime", StringComparison.InvariantCultureIgnoreCase)) IsGlobalTime = true;
                }
                //Insert Column Names
                strInsertQuery.Append(BindInsertQueryColumNames(columSchemaGlucoseSettings, Enums1.tableName.GlucoseSettings.ToString(), IsSourceColumnAvaialble, IsGlobalTime));

                // The column-list prefix is built once and reused for every row; only the values
                // part is rebuilt per row. An empty prepared table executes no statement at all.
                for (int i = 0; i < dtGlucoseSettingsData.Rows.Count; i++)
                {
                    // finalQuery is reused across iterations, so without this Clear each statement
                    // would carry all the earlier rows' text.
                    finalQuery.Clear();
                    DataRow dr = dtGlucoseSettingsData.NewRow();
                    dr = dtGlucoseSettingsData.Rows[i];
                    finalQuery.Append(strInsertQuery);
                    finalQuery.Append(BindInsertQueryValues(columSchemaGlucoseSettings, Enums1.tableName.GlucoseSettings.ToString(), dr, IsSourceColumnAvaialble, IsGlobalTime, 0));
                    // Each row is a separate statement. If one insert throws, the catch ends the
                    // method: earlier rows stay inserted and the remaining rows are skipped.
                    ExecuteNonQueryWithConnectionString(finalQuery.ToString(), oleDbNewConnection);
                }
            }
            catch (Exception ex)
            {
                this.errorOccur = true;
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);
            }
        }

        #endregion

        #region InsertDefaultDataInASSettings


        /// <summary>
        /// Same flow as the glucose defaults, but the rows come from PrepareDataForAsSetting and go
        /// into ASSettings. The first ASSettings column is again excluded from the INSERT.
        /// </summary>
        public void InsertDefaultDataInAsSettings()
        {
            try
            {
                DataTable dtAsSettingsData = new DataTable();
                dtAsSettingsData = PrepareDataForAsSetting();

                StringBuilder strInsertQuery = new StringBuilder();
                StringBuilder finalQuery = new StringBuilder();
                DataTable columSchemaASSettings = new DataTable();
                columSchemaASSettings = GetTableSchemaInfo(newConnectionString, Enums1.tableName.ASSettings.ToString());
                columSchemaASSettings.Rows[0].Delete();
                columSchemaASSettings.AcceptChanges();
                bool IsSourceColumnAvaialble = false;
                bool IsGlobalTime = false;
                for (int i = 0; i < columSchemaASSettings.Rows.Count; i++)
                {
                    if (Convert.ToString(columSchemaASSettings.Rows[i]["ColumnName"]).Equals("Source", StringComparison.InvariantCultureIgnoreCase)) IsSourceColumnAvaialble = true;
                    if (Convert.ToString(columSchemaASSettings.Rows[i]["ColumnName"]).Equals("GlobalTime", StringComparison.InvariantCultureIgnoreCase)) IsGlobalTime = true;
                }
                //Insert Column Names
                strInsertQuery.Append(BindInsertQueryColumNames(columSchemaASSettings, Enums1.tableName.ASSettings.ToString(), IsSourceColumnAvaialble, IsGlobalTime));

                for (int i = 0; i < dtAsSettingsData.Rows.Count; i++)
                {
                    finalQuery.Clear();
                    DataRow dr = dtAsSettingsData.NewRow();
                    dr = dtAsSettingsData.Rows[i];
                    finalQuery.Append(strInsertQuery);
                    finalQuery.Append(BindInsertQueryValues(columSchemaASSettings, Enums1.tableName.ASSettings.ToString(), dr, IsSourceColumnAvaialble, IsGlobalTime, 0));
                    ExecuteNonQueryWithConnectionString(finalQuery.ToString(), oleDbNewConnection);
                }
            }
            catch (Exception ex)
            {
                this.errorOccur = true;
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);
            }
        }

        #endregion

        #region InsertDefaultDataInTemperatueSettings


        /// <summary>
        /// Same flow, with the rows from PrepareDataForTemperatureSetting inserted into
        /// TemperatureSettings, one statement per row.
        /// </summary>
        public void InsertDefaultDataInTemperatureSettings()
        {
            try
            {
                DataTable dtTempSettingsData = new DataTable();
                dtTempSettingsData = PrepareDataForTemperatureSetting();

                StringBuilder strInsertQuery = new StringBuilder();
                StringBuilder finalQuery = new StringBuilder();
                DataTable columSchemaTempSettings = new DataTable();
                columSchemaTempSettings = GetTableSchemaInfo(newConnectionString, Enums1.tableName.TemperatureSettings.ToString());
                columSchemaTempSettings.Rows[0].Delete();
                columSchemaTempSettings.AcceptChanges();
                bool IsSourceColumnAvaialble = false;
                bool IsGlobalTime = false;
                for (int i = 0; i < columSchemaTempSettings.Rows.Count; i++)
                {
                    if (Convert.ToString(columSchemaTempSettings.Rows[i]["ColumnName"]).Equals("Source", StringComparison.InvariantCultureIgnoreCase)) IsSourceColumnAvaialble = true;
                    if (Convert.ToString(columSchemaTempSettings.Rows[i]["ColumnName"]).Equals("GlobalTime", StringComparison.InvariantCultureIgnoreCase)) IsGlobalTime = true;
                }
                //Insert Column Names
                strInsertQuery.Append(BindInsertQueryColumNames(columSchemaTempSettings, Enums1.tableName.TemperatureSettings.ToString(), IsSourceColumnAvaialble, IsGlobalTime));

                for (int i = 0; i < dtTempSettingsData.Rows.Count; i++)
                {
                    finalQuery.Clear();
                    DataRow dr = dtTempSettingsData.NewRow();
                    dr = dtTempSettingsData.Rows[i];
                    finalQuery.Append(strInsertQuery);
                    finalQuery.Append(BindInsertQueryValues(columSchemaTempSettings, Enums1.tableName.TemperatureSettings.ToString(), dr, IsSourceColumnAvaialble, IsGlobalTime, 0));
                    ExecuteNonQueryWithConnectionString(finalQuery.ToString(), oleDbNewConnection);
                }
            }
            catch (Exception ex)
            {
                this.errorOccur = true;
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);
            }
        }

        #endregion

        #region InsertDefaultDataInUserProfilePicture


        /// <summary>
        /// Same flow, with the rows from PrepareDataForUserProfilePicture inserted into
        /// UserProfilePicture. A failure while reading the schema or on any row stops the method
        /// and is logged.
        /// </summary>
        public void InsertDefaultDataInUserProfilePicture()
        {
            try
            {
                DataTable dtUserProfilePic = new DataTable();
                dtUserProfilePic = PrepareDataForUserProfilePicture();

                StringBuilder strInsertQuery = new StringBuilder();
                StringBuilder finalQuery = new StringBuilder();
                DataTable columSchemaUserProfilePic = new DataTable();
                columSchemaUserProfilePic = GetTableSchemaInfo(newConnectionString, Enums1.tableName.UserProfilePicture.ToString());
                columSchemaUserProfilePic.Rows[0].Delete();
                columSchemaUserProfilePic.AcceptChanges();
                bool IsSourceColumnAvaialble = false;
                bool IsGlobalTime = false;
                for (int i = 0; i < columSchemaUserProfilePic.Rows.Count; i++)
                {
                    if (Convert.ToString(columSchemaUserProfilePic.Rows[i]["ColumnName"]).Equals("Source", StringComparison.InvariantCultureIgnoreCase)) IsSourceColumnAvaialble = true;
                    if (Convert.ToString(columSchemaUserProfilePic.Rows[i]["ColumnName"]).Equals("GlobalTime", StringComparison.InvariantCultureIgnoreCase)) IsGlobalTime = true;
                }
                //Insert Column Names
                strInsertQuery.Append(BindInsertQueryColumNames(columSchemaUserProfilePic, Enums1.tableName.UserProfilePicture.ToString(), IsSourceColumnAvaialble, IsGlobalTime));

                for (int i = 0; i < dtUserProfilePic.Rows.Count; i++)
                {
                    finalQuery.Clear();
                    DataRow dr = dtUserProfilePic.NewRow();
                    dr = dtUserProfilePic.Rows[i];
                    finalQuery.Append(strInsertQuery);
                    finalQuery.Append(BindInsertQueryValues(columSchemaUserProfilePic, Enums1.tableName.UserProfilePicture.ToString(), dr, IsSourceColumnAvaialble, IsGlobalTime, 0));
                    ExecuteNonQueryWithConnectionString(finalQuery.ToString(), oleDbNewConnection);
                }
            }
            catch (Exception ex)
            {
                this.errorOccur = true;
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);
            }
        }

        #endregion

        #region UpdateBPMeasurementData

        /// <summary>
        /// For every entry in PatientIDs, this reads that patient's DeviceClassId 1 duration
        /// settings from the target database. Each setting's id is then written onto the patient's
        /// Measurements rows whose MeasurementTime falls inside that setting's time-of-day window.
        /// The id goes into DeviceClassDurationSettingId, so this must run after the settings rows
        /// exist in DeviceClassDurationSettings.
        /// </summary>
        public void UpdateBPMeasurementData()
        {
            try
            {

                string query = string.Empty;
                foreach (var item in PatientIDs)
                {
                    // The patient filter uses item.Value of each PatientIDs entry.
                    // PrepareDataForDeviceClassDurationSetting stores item.Key instead, so the
                    // settings only match if the rows under that Value carry the same patient id.
                    query = "select * from " + Enums1.tableName.DeviceClassDurationSettings.ToString() + " where  DeviceClassId = 1 and " +
                        Enums1.ColumnName.PatientID.ToString() + " = " + item.Value;
                    DataTable dtDeviceclassSetting = new DataTable();
                    dtDeviceclassSetting = ExecuteQueryWithConnectionString(query, oleDbNewConnection);
                    // Settings are applied in the order the query returns them, one UPDATE each.
                    // Windows use inclusive BETWEEN bounds, so a measurement exactly on a shared
                    // boundary gets the id of whichever setting is processed last.
                    for (int i = 0; i < dtDeviceclassSetting.Rows.Count; i++)
                    {

                        StringBuilder finalQuery = new StringBuilder();
                        finalQuery.Append("Update " + Enums1.tableName.Measurements.ToString() + " set ");
                        finalQuery.Append(Enums1.ColumnName.DeviceClassDurationSettingId.ToString() + " = " +
                            Convert.ToInt32(dtDeviceclassSetting.Rows[i]["DeviceClassDurationSettingId"]));

                        finalQuery.Append(" where " + Enums1.ColumnName.PatientID.ToString() + " = " + item.Value + " and");
                        // A Night window wraps past midnight, so it is split into two ranges. For
                        // example, with StartTime 22:00 and EndTime 06:00, a reading at 23:30
                        // matches the first range, 02:15 matches the second, and 12:00 matches
                        // neither. The match against "Night" ignores case, and no other Duration
                        // value gets this split.
                        if (Convert.ToString(dtDeviceclassSetting.Rows[i]["Duration"]).Equals("Night", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // The outer parentheses keep the OR inside the time test. Without
                            // them, the PatientID condition would bind only to the first range,
                            // and the second range would update every patient's rows.
                            finalQuery.Append("  (TimeValue(MeasurementTime) between TimeValue('" +
                                Convert.ToDateTime(dtDeviceclassSetting.Rows[i]["StartTime"]).ToString(cultureInfo) +
                                "') and TimeValue('23:59:59')   ");
                            finalQuery.Append(" or TimeValue(MeasurementTime) between   TimeValue('00:00:00') and TimeValue('" +
                                Convert.ToDateTime(dtDeviceclassSetting.Rows[i]["EndTime"]).ToString(cultureInfo) +
                                "') ) ");

                        }
                        else
                        {
                            // A single range is used for all other durations. The formatted
                            // StartTime and EndTime include a date portion, which TimeValue drops,
                            // so only the time of day is compared.
                            finalQuery.Append("  TimeValue(MeasurementTime) between TimeValue('" +
                                Convert.ToDateTime(dtDeviceclassSetting.Rows[i]["StartTime"]).ToString(cultureInfo) + "') and TimeValue('" +
                                Convert.ToDateTime(dtDeviceclassSetting.Rows[i]["EndTime"]).ToString(cultureInfo) + "')");
                        }
                        // A failing update, such as one from a null DeviceClassDurationSettingId
                        // that Convert.ToInt32 cannot convert, ends the whole method. Patients not
                        // yet processed keep their old values.
                        ExecuteNonQueryWithConnectionString(finalQuery.ToString(), oleDbNewConnection);
                    }

                }
            }
            catch (Exception ex)
            {
                this.errorOccur = true;
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);
            }
        }


        #endregion

        #region UpdateGlucoseMeasurementData

        /// <summary>
        /// Mirrors the BP update, using DeviceClassId 2 settings and writing to GlucoseMeasurement
        /// rows instead of Measurements.
        /// </summary>
        public void UpdateGlucoseMeasurementData()
        {
            try
            {
                string query = string.Empty;
                foreach (var item in PatientIDs)
                {
                    // DeviceClassId 2 matches the breakfast, lunch, dinner and bedtime rows that
                    // PrepareDataForDeviceClassDurationSetting creates.
                    query = "select * from " + Enums1.tableName.DeviceClassDurationSettings.ToString() + " where  DeviceClassId = 2 and " +
                        Enums1.ColumnName.PatientID.ToString() + " = " + item.Value;
                    DataTable dtDeviceclassSetting = new DataTable();
                    dtDeviceclassSetting = ExecuteQueryWithConnectionString(query, oleDbNewConnection);
                    for (int i = 0; i < dtDeviceclassSetting.Rows.Count; i++)
                    {
                        StringBuilder finalQuery = new StringBuilder();
                        finalQuery.Append("Update " + Enums1.tableName.GlucoseMeasurement.ToString() + " set ");
                        finalQuery.Append(Enums1.ColumnName.DeviceClassDurationSettingId.ToString() + " = " +
                            Convert.ToInt32(dtDeviceclassSetting.Rows[i]["DeviceClassDurationSettingId"]));

                        finalQuery.Append(" where " + Enums1.ColumnName.PatientID.ToString() + " = " + item.Value + " and  ");
                        // Here BedTime is the window treated as wrapping past midnight. The rule
                        // is the same as for Night in the BP update: StartTime to 23:59:59, or
                        // 00:00:00 to EndTime.
                        if (Convert.ToString(dtDeviceclassSetting.Rows[i]["Duration"]).Equals("BedTime", StringComparison.InvariantCultureIgnoreCase))
                        {
                            finalQuery.Append("  (TimeValue(MeasurementTime) between TimeValue('" +
                                Convert.ToDateTime(dtDeviceclassSetting.Rows[i]["StartTime"]).ToString(cultureInfo) +
                                "') and TimeValue('23:59:59')   ");
                            finalQuery.Append(" or TimeValue(MeasurementTime) between   TimeValue('00:00:00') and TimeValue('" +
                                Convert.ToDateTime(dtDeviceclassSetting.Rows[i]["EndTime"]).ToString(cultureInfo) +
                                "') ) ");

                        }
                        else
                        {
                            finalQuery.Append("  TimeValue(MeasurementTime) between TimeValue('" +
                                Convert.ToDateTime(dtDeviceclassSetting.Rows[i]["StartTime"]).ToString(cultureInfo) + "') and TimeValue('" +
                                Convert.ToDateTime(dtDeviceclassSetting.Rows[i]["EndTime"]).ToString(cultureInfo) + "')");
                        }
                        ExecuteNonQueryWithConnectionString(finalQuery.ToString(), oleDbNewConnection);
                    }

                }
            }
            catch (Exception ex)
            {
                this.errorOccur = true;
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);
            }
        }

        #endregion

        #region UpdateStressLevel


        /// <summary>
        /// Has no WHERE clause, so every row in Measurements on the given connection gets the same
        /// StressLevel value, and any earlier values are replaced.
        /// </summary>
        public void UpdateStressLevel(OleDbConnection oleDbConnection)
        {

            try
            {
                string query = "Update Measurements Set StressLevel = " + DataMigrationDefaultValues.stressLevelValue;
                ExecuteNonQueryWithConnectionString(query, oleDbConnection);
            }
            catch (Exception ex)
            {
                this.errorOccur = true;
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);
            }

        }



        #endregion

        #region UpdateUserLevel


        /// <summary>
        /// Sets UserLevel on every Patient row. The value is wrapped in single quotes, so it is
        /// stored as text.
        /// </summary>
        public void UpdateUserLevel(OleDbConnection oleDbConnection)
        {
            try
            {
                string query = "Update Patient Set UserLevel = '" + DataMigrationDefaultValues.Userlevel + "'";
                ExecuteNonQueryWithConnectionString(query, oleDbConnection);
            }
            catch (Exception ex)
            {
                this.errorOccur = true;
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);
            }
        }


        #endregion

        #region PrepareDataForDeviceClassDurationSetting
        /// <summary>
        /// Builds an in-memory settings table with eight rows per PatientIDs entry and returns it
        /// without writing anything to a database. Returns null on failure, after setting
        /// errorOccur.
        /// </summary>
        public DataTable PrepareDataForDeviceClassDurationSetting()
        {
            try
            {

                // Only PatientID, DeviceClassId, Duration, StartTime, EndTime, CreatedDate and
                // IsDeleted are filled below. The other eight of the fifteen columns stay DBNull
                // in every row.
                DataTable dt = new DataTable { TableName = "deviceClassDurationSettings" };
                dt.Columns.AddRange(new DataColumn[] {
                    new DataColumn("PatientID",typeof(int)),
                    new DataColumn("DeviceClassId",typeof(int)),
                    new DataColumn("Duration",typeof(string)),
                    new DataColumn("StartTime",typeof(DateTime)),
                    new DataColumn("EndTime",typeof(DateTime)),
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



                #region Insert Data in Memory Table

                // For example, three entries in PatientIDs produce 24 rows: four per patient with
                // DeviceClassId 2 and four with DeviceClassId 1.
                foreach (var item in PatientIDs)
                {
                    // The DeviceClassId 2 group covers breakfast, lunch, dinner and bedtime. Its
                    // Duration text comes from DataMigrationDefaultValues.
                    DataRow drBreakfast = dt.NewRow();
                    drBreakfast["DeviceClassId"] = 2;
                    drBreakfast["PatientID"] = item.Key;
                    drBreakfast["Duration"] = DataMigrationDefaultValues.BreakfastDuration;
                    // new DateTime() is 0001-01-01 00:00, so adding a TimeSpan of, for instance,
                    // 07:30 gives 0001-01-01 07:30. Only the time of day carries meaning, which is
                    // all that TimeValue compares in the update methods.
                    drBreakfast["StartTime"] = new DateTime().Add(DataMigrationDefaultValues.breakfastStartTime);
                    drBreakfast["EndTime"] = new DateTime().Add(DataMigrationDefaultValues.breakfastEndTime);
                    // DateTime.Now is read separately for each row, so rows in one run can differ
                    // by a few ticks of local time.
                    drBreakfast["CreatedDate"] = DateTime.Now;
                    drBreakfast["IsDeleted"] = false;
                    dt.Rows.Add(drBreakfast);


                    DataRow drLunch = dt.NewRow();
                    drLunch["DeviceClassId"] = 2;
                    drLunch["PatientID"] = item.Key;
                    drLunch["Duration"] = DataMigrationDefaultValues.LunchDuration;
                    drLunch["StartTime"] = new DateTime().Add(DataMigrationDefaultValues.lunchStartTime);
                    drLunch["EndTime"] = new DateTime().Add(DataMigrationDefaultValues.lunchEndTime);
                    drLunch["CreatedDate"] = DateTime.Now;
                    drLunch["IsDeleted"] = false;
                    dt.Rows.Add(drLunch);


                    DataRow drDinner = dt.NewRow();
                    drDinner["DeviceClassId"] = 2;
                    drDinner["PatientID"] = item.Key;
                    drDinner["Duration"] = DataMigrationDefaultValues.DinnerDuration;
                    drDinner["StartTime"] = new DateTime().Add(DataMigrationDefaultValues.dinnerStartTime);
                    drDinner["EndTime"] = new DateTime().Add(DataMigrationDefaultValues.dinnerEndTime);
                    drDinner["CreatedDate"] = DateTime.Now;
                    drDinner["IsDeleted"] = false;
                    dt.Rows.Add(drDinner);


                    DataRow drBedtime = dt.NewRow();
                    drBedtime["DeviceClassId"] = 2;
                    drBedtime["PatientID"] = item.Key;
                    drBedtime["Duration"] = DataMigrationDefaultValues.BedTimeDuration;
                    drBedtime["StartTime"] = new DateTime().Add(DataMigrationDefaultValues.bedStartTime);
                    drBedtime["EndTime"] = new DateTime().Add(DataMigrationDefaultValues.bedEndTime);
                    drBedtime["CreatedDate"] = DateTime.Now;
                    drBedtime["IsDeleted"] = false;
                    dt.Rows.Add(drBedtime);


                    // The DeviceClassId 1 group covers morning, daytime, evening and night. These
                    // are the settings that UpdateBPMeasurementData reads.
                    DataRow drMorning = dt.NewRow();
                    drMorning["DeviceClassId"] = 1;
                    drMorning["PatientID"] = item.Key;
                    drMorning["Duration"] = DataMigrationDefaultValues.MorningDuration;
                    drMorning["StartTime"] = new DateTime().Add(DataMigrationDefaultValues.morningStartTime);
                    drMorning["EndTime"] = new DateTime().Add(DataMigrationDefaultValues.morningEndTime);
                    drMorning["CreatedDate"] = DateTime.Now;
                    drMorning["IsDeleted"] = false;
                    dt.Rows.Add(drMorning);

                    DataRow drDaytime = dt.NewRow();
                    drDaytime["DeviceClassId"] = 1;
                    drDaytime["PatientID"] = item.Key;
                    drDaytime["Duration"] = DataMigrationDefaultValues.DayTimeDuration;
                    drDaytime["StartTime"] = new DateTime().Add(DataMigrationDefaultValues.dayTimeStartTime);
                    drDaytime["EndTime"] = new DateTime().Add(DataMigrationDefaultValues.dayTimeEndTime);
                    drDaytime["CreatedDate"] = DateTime.Now;
                    drDaytime["IsDeleted"] = false;
                    dt.Rows.Add(drDaytime);


                    DataRow drEvening = dt.NewRow();
                    drEvening["DeviceClassId"] = 1;
                    drEvening["PatientID"] = item.Key;
                    drEvening["Duration"] = DataMigrationDefaultValues.EveningDuration;
                    drEvening["StartTime"] = new DateTime().Add(DataMigrationDefaultValues.eveningStartTime);
                    drEvening["EndTime"] = new DateTime().Add(DataMigrationDefaultValues.eveningEndTime);
                    drEvening["CreatedDate"] = DateTime.Now;
                    drEvening["IsDeleted"] = false;
                    dt.Rows.Add(drEvening);


                    DataRow drNight = dt.NewRow();
                    drNight["DeviceClassId"] = 1;
                    drNight["PatientID"] = item.Key;
                    // The wrap-around split in UpdateBPMeasurementData applies only if
                    // NightDuration equals "Night" ignoring case. In the same way, BedTimeDuration
                    // must equal "BedTime" for the glucose update to split its window.
                    drNight["Duration"] = DataMigrationDefaultValues.NightDuration;
                    drNight["StartTime"] = new DateTime().Add(DataMigrationDefaultValues.nightStartTime);
                    drNight["EndTime"] = new DateTime().Add(DataMigrationDefaultValues.nightEndTime);
                    drNight["CreatedDate"] = DateTime.Now;
                    drNight["IsDeleted"] = false;
                    dt.Rows.Add(drNight);




                }

                #endregion
                // The table is returned only after rows have been added for every patient. Any
                // exception instead returns null, so no partial table reaches the caller.
                return dt;
            }
            catch (Exception ex)
            {
                this.errorOccur = true;
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);
                return null;
            }
        }
        #endregion

    }
}
