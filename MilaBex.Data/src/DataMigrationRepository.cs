/*
 * Copies rows from an older Access (.mdb) database into a database with a newer schema through Jet
 * OLE DB, then puts the result in place of the application's database file. ExportAccessData
 * drives the run: it prepares a working copy, optionally compacts it, lists and orders the tables,
 * and calls buildInsertQuery for each table, which builds text INSERT statements from
 * BindInsertQueryColumNames and BindInsertQueryValues. Patient rows are inserted one at a time so
 * PatientIDs can map each old patient id to its new auto-number, and later tables, profile images
 * and default settings read that map. Most methods log exceptions to "Data Migration.txt" under
 * currentPath and set errorOccur instead of rethrowing, and errorOccur decides whether the result
 * is copied back.
 */
using MilaBex.Core;
using MilaBex.Data;
using JRO;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace MilaBex.Data
{
    /// <summary>
    /// Run state lives in fields such as PatientIDs, imgs and errorOccur, which are filled during
    /// ExportAccessData and are not cleared by any method shown, so a second call on the same
    /// instance starts with the first call's data.
    /// </summary>
    public class DataMigrationRepository
    {
        /// <summary>
        /// openConnection assigns this connection but never opens it. Reads on it go through the
        /// data adapter in ExecuteQueryWithConnectionString, which opens and closes a closed
        /// connection around each Fill.
        /// </summary>
        private OleDbConnection oleDbOldConnection = null;
        /// <summary>
        /// openConnection opens this connection, every INSERT and UPDATE into the working copy
        /// shares it, and closeConnection closes it.
        /// </summary>
        private OleDbConnection oleDbNewConnection = null;
        DatabaseFileRepository databasefile = new DatabaseFileRepository();
        string oldApplicationPath = string.Empty;
        /// <summary>
        /// These four flags are set by buildInsertQuery when a table's old or new schema contains a
        /// StressLevel or UserLevel column. Nothing resets them between tables, so once set they
        /// stay set for later tables in the same run.
        /// </summary>
        bool oldStressLevel = false;
        bool newStressLevel = false;
        bool oldUserLevel = false;
        bool newUserLevel = false;
        /// <summary>
        /// The working copy that receives migrated rows. It is the RestoreFolder copy made by
        /// CreateCopyOfDatabase, or tempPath when that is given.
        /// </summary>
        string newDatabasePath = string.Empty;
        /// <summary>
        /// The live database path that the finished working copy is moved or copied onto at the end
        /// of ExportAccessData.
        /// </summary>
        string dataBasePath = string.Empty;
        string oldConnectionString = string.Empty;
        string newConnectionString = string.Empty;
        /// <summary>
        /// Used to format dates, decimals and doubles into the SQL literals built by
        /// BindInsertQueryValues and to format the time windows in the measurement updates.
        /// </summary>
        public CultureInfo cultureInfo;
        /// <summary>
        /// Maps a table name to its auto-number column. The Bind methods leave that column out of
        /// every INSERT so the new database assigns fresh ids.
        /// </summary>
        Dictionary<string, string> autoIncrement;
        /// <summary>
        /// Maps an old PatientID to the PatientID the new database gave the same patient.
        /// buildInsertQuery fills it from the Patient table, and every later PatientID value is
        /// rewritten through it.
        /// </summary>
        Dictionary<int, int> PatientIDs = new Dictionary<int, int>();
        /// <summary>
        /// Per-row scratch for the Patient table: BindInsertQueryValues stores the skipped
        /// auto-number in oldId, and buildInsertQuery reads the new one into newId.
        /// </summary>
        int oldId = 0;
        int newId = 0;
        /// <summary>
        /// True when the old database already has the table. ExportAccessData uses these flags to
        /// choose between inserting default rows and relinking the existing rows.
        /// </summary>
        bool isExistsDeviceClassDurationSettings = false;
        bool isExistsGlucoseSettings = false;
        /// <summary>
        /// Profile images gathered by BindInsertQueryValues, keyed by the row's old PatientID, and
        /// written afterwards by UpdateProfileImage through a binary parameter.
        /// </summary>
        Dictionary<int, byte[]> imgs = new Dictionary<int, byte[]>();
        /// <summary>
        /// Set by most catch blocks; when tempPath is empty it stops the working copy from being
        /// copied over the live database. Failures inside the two
        /// ExecuteNonQueryWithConnectionString overloads are logged but do not set it.
        /// </summary>
        bool errorOccur = false;
        /// <summary>
        /// Folder that receives "Data Migration.txt". ExportAccessData sets it first, so the catch
        /// blocks that run before that point write relative to the process's current directory.
        /// </summary>
        string currentPath = string.Empty;

        /// <summary>
        /// oldDatabasePath is the source, currentSetupPath is the live database, and tempPath
        /// optionally names the working copy. In DataMigrationMode no RestoreFolder copy is made,
        /// no compaction runs and the thread culture is used. RestoreApplication also empties every
        /// table of the working copy before compacting. Any other mode value, including the empty
        /// default, copies and compacts only.
        /// </summary>
        public void ExportAccessData(string oldDatabasePath, string currentSetupPath, string tempPath = "", string DataMigrationMode = "")
        {
            try
            {
                // Log files go to the setup root. For example, "X:\Setup\Database\Evmeria.mdb"
                // gives "X:\Setup\" and the log "X:\Setup\Data Migration.txt".
                currentPath = currentSetupPath.Replace(@"Database\Evmeria.mdb", "");
                // In DataMigrationMode SQL literals follow the current thread's culture; any other
                // mode uses GeneralDeclaration.UserMachineCultureInfo.
                if (DataMigrationMode.Equals(MilaBex.Core.Enums.MigrationMode.DataMigrationMode.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    cultureInfo = Thread.CurrentThread.CurrentCulture;
                else
                    cultureInfo = GeneralDeclaration.UserMachineCultureInfo;                

                if (!DataMigrationMode.Equals(MilaBex.Core.Enums.MigrationMode.DataMigrationMode.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    // In the non-migration modes the working copy is a fresh copy of the live
                    // database in a RestoreFolder next to it.
                    CreateCopyOfDatabase(currentSetupPath);
                }

                // This runs after CreateCopyOfDatabase, so a non-empty tempPath takes precedence
                // over the RestoreFolder copy.
                if (!string.IsNullOrEmpty(tempPath))
                    newDatabasePath = tempPath;
                dataBasePath = currentSetupPath;
                // Both connection strings share the same Jet provider and the password from
                // DataMigrationDefaultValues; only the data source differs.
                oldConnectionString = string.Format(@"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + oldDatabasePath + ";Persist Security Info=True; Jet OLEDB:Database Password={0}", DataMigrationDefaultValues.password);
                newConnectionString = string.Format(@"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + newDatabasePath + ";Persist Security Info=True; Jet OLEDB:Database Password={0}", DataMigrationDefaultValues.password);
                // This must run before any table is migrated, because both Bind methods look up
                // the auto-number column in autoIncrement.
                AutoIncrementDictionary();
                // With a blank old path no rows are migrated, but the file handling after
                // closeConnection still runs.
                if (!string.IsNullOrWhiteSpace(oldDatabasePath.Trim())) // If Old Database path Is available
                {
                    if (File.Exists(oldDatabasePath))
                    {
                        // GetTablesName drops the master tables and sorts by migration priority. A
                        // null result makes the Rows access below throw, and the outer catch logs
                        // it.
                        DataTable oldTableName = GetTablesName(oldConnectionString, DataMigrationMode); // Get All TableName From Old Database
                        DataTable newTableName = GetTablesName(newConnectionString, DataMigrationMode); // Get All TableName From New Database

                        // Emptying and compaction work on newDatabasePath itself, so they finish
                        // before openConnection opens the shared connection on that file.
                        if (!DataMigrationMode.Equals(MilaBex.Core.Enums.MigrationMode.DataMigrationMode.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (DataMigrationMode.Equals(MilaBex.Core.Enums.MigrationMode.RestoreApplication.ToString(), StringComparison.InvariantCultureIgnoreCase))
                            {
                                // RestoreApplication clears all listed tables of the working copy
                                // first, so restored rows do not sit beside the rows copied from
                                // the live database.
                                DeleteDataAndCompactDatabase(newTableName);
                            }
                            ComapctDatabase(newDatabasePath);
                        }                       

                        // Opening happens after compaction, because ComapctDatabase copies the
                        // compacted file over newDatabasePath.
                        openConnection();

                        // Old tables that do not exist in the new database are dropped from the
                        // list. For example, an old table named Archive with no match among the
                        // new names is removed and never migrated.
                        for (int i = 0; i < oldTableName.Rows.Count; i++)//Remove Non-Existing tables in Old Database compared to New Database
                        {
                            bool notDelete = false;
                            for (int j = 0; j < newTableName.Rows.Count; j++)
                            {
                                if (Convert.ToString(oldTableName.Rows[i]["TABLE_NAME"]).Equals(Convert.ToString(newTableName.Rows[j]["TABLE_NAME"]), StringComparison.InvariantCultureIgnoreCase))
                                {
                                    notDelete = true;
                                }
                            }
                            if (!notDelete)
                            {
                                oldTableName.Rows[i].Delete();
                                // AcceptChanges takes the deleted row out of the table, and i--
                                // keeps the row that moves into this index from being skipped.
                                oldTableName.AcceptChanges();
                                i--;
                            }
                        }

                        // Tables migrate in the TablePriority order from GetTablesName, so
                        // Settings and Patient run before tables whose PatientID must be remapped
                        // through PatientIDs.
                        for (int i = 0; i < oldTableName.Rows.Count; i++)
                        {
                            if (Convert.ToString(oldTableName.Rows[i]["TABLE_NAME"]).Equals(MilaBex.Core.Enums.tableName.DeviceClassDurationSettings.ToString(), StringComparison.InvariantCultureIgnoreCase)) //Check Existance of DeviceClassDurationSetting Table in Old Database
                            {
                                isExistsDeviceClassDurationSettings = true;
                            }
                            if (Convert.ToString(oldTableName.Rows[i]["TABLE_NAME"]).Equals(MilaBex.Core.Enums.tableName.GlucoseSettings.ToString(), StringComparison.InvariantCultureIgnoreCase)) //Check Existance of GlucoseSetting Table in Old Database
                            {
                                isExistsGlucoseSettings = true;
                            }
                            //Migrate Data
                            buildInsertQuery(Convert.ToString(oldTableName.Rows[i]["TABLE_NAME"]), DataMigrationMode);
                        }

                        // The new database's table list decides whether default settings are
                        // created. A DeviceClassDurationSettings table that was not in the old
                        // database gets default rows for every migrated patient.
                        for (int i = 0; i < newTableName.Rows.Count; i++)
                        {
                            if (Convert.ToString(newTableName.Rows[i]["TABLE_NAME"]).Equals(MilaBex.Core.Enums.tableName.DeviceClassDurationSettings.ToString(), StringComparison.InvariantCultureIgnoreCase))
                            {
                                if (!isExistsDeviceClassDurationSettings)//If DeviceClassDurationSetting Table Doesn't Exists in Old Database , Then Insert Default Data
                                {
                                    // InsertDefaultDataInDeviceClassDurationSetting also runs both
                                    // measurement updates after inserting, so the measurements are
                                    // linked either way.
                                    InsertDefaultDataInDeviceClassDurationSetting();
                                }
                                else //Udate BPMeasurement Data and GlucoseMeasurement Data
                                {
                                    // The settings were migrated, so only the measurements'
                                    // DeviceClassDurationSettingId links, which the INSERTs left
                                    // out, need to be filled in.
                                    UpdateBPMeasurementData();
                                    UpdateGlucoseMeasurementData();
                                }

                            }
                            if (Convert.ToString(newTableName.Rows[i]["TABLE_NAME"]).Equals(MilaBex.Core.Enums.tableName.GlucoseSettings.ToString(), StringComparison.InvariantCultureIgnoreCase))
                            {
                                if (!isExistsGlucoseSettings)//If GlucoseSetting Table Doesn't Exists in Old Database , Then Insert Default Data
                                {
                                    InsertDefaultDataInGlucoseSettings();
                                }
                            }
                        }
                    }
                }

                // The shared connection is closed before the database file is moved or
                // overwritten.
                closeConnection();

                // With a tempPath the working copy replaces the live file whatever errorOccur
                // holds, and the temporary folder is removed.
                if (!string.IsNullOrEmpty(tempPath))
                {
                    MoveFile(newDatabasePath, dataBasePath);
                    RemoveTempFolder(tempPath);
                    if (!string.IsNullOrWhiteSpace(oldDatabasePath))
                    {
                        // The old database and its folder are removed only when the old path
                        // differs from the live database path.
                        if (!oldDatabasePath.Equals(dataBasePath, StringComparison.InvariantCultureIgnoreCase))
                            RemoveDatabaseFolder(oldDatabasePath);
                    }
                }
                else
                {
                    // Without a tempPath the working copy is copied back only when no logged error
                    // set errorOccur.
                    if (!errorOccur)
                    {
                        CopyFile(newDatabasePath, dataBasePath);
                        // CopyFile already deletes this folder when it succeeds, so the Exists
                        // check keeps the second delete from failing.
                        if (Directory.Exists(newDatabasePath.Replace(@"\Evmeria.mdb", "")))
                            Directory.Delete(newDatabasePath.Replace(@"\Evmeria.mdb", ""), true);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception here, including one from ComapctDatabase, which has no catch of
                // its own, ends the run at that point and is appended to the log.
                errorOccur = true;
                File.AppendAllText(currentPath + @"Data Migration.txt", ex.ToString() + Environment.NewLine);
            }
            finally
            {
                // Runs even after an error, so the shared connection is not left open on the
                // working copy.
                closeConnection();
            }
        }

        /// <summary>
        /// Copies the live database into a RestoreFolder beside it and points newDatabasePath at
        /// the copy. If the source is missing or the copy fails, newDatabasePath keeps its previous
        /// value.
        /// </summary>
        private void CreateCopyOfDatabase(string DatabasePath)
        {
            try
            {
                if (File.Exists(DatabasePath))
                {
                    // For example, "X:\Setup\Database\Evmeria.mdb" gives
                    // "X:\Setup\Database\RestoreFolder".
                    string folderPath = DatabasePath.Replace(@"\Evmeria.mdb", "") + @"\RestoreFolder"; //Create Folder Temp         
                    // An existing RestoreFolder is deleted first; File.Copy without overwrite
                    // would throw if the target file were already there.
                    if (Directory.Exists(folderPath))
                        Directory.Delete(folderPath, true);
                    Directory.CreateDirectory(folderPath);
                    File.Copy(DatabasePath, folderPath + @"\Evmeria.mdb");

                    if (File.Exists(folderPath + @"\Evmeria.mdb"))
                        newDatabasePath = folderPath + @"\Evmeria.mdb";
                }
            }
            catch (Exception ex)
            {
                errorOccur = true;
                File.AppendAllText(currentPath + @"Data Migration.txt", ex.ToString() + Environment.NewLine);
            }
        }

        /// <summary>
        /// Migrates one table: it reads both schemas and the old rows, drops old columns the new
        /// schema lacks, builds one INSERT per row, runs the statements, and then applies the
        /// follow-up updates for images, online storage, stress level and user level.
        /// </summary>
        public void buildInsertQuery(string strTableName, string MigrationMode = "")
        {
            try
            {
                StringBuilder queryForColumn = new StringBuilder();
                StringBuilder queryValue = new StringBuilder();

                List<string> queries = new List<string>();

                // Each schema is read on its own connection, while the old rows come through
                // oleDbOldConnection.
                DataTable oldTableSchema = GetTableSchemaInfo(oldConnectionString, strTableName);
                DataTable newTableSchema = GetTableSchemaInfo(newConnectionString, strTableName);

                DataTable oldTableData = GetTableData(oleDbOldConnection, strTableName);
                DataTable newTableData = null;
                try
                {
                    newTableData = GetTableData(oleDbNewConnection, strTableName);
                }
                catch (Exception)
                {
                }
                //Check For Availability Of Stresslevel Column in New Database
                for (int i = 0; i < newTableSchema.Rows.Count; i++)
                {
                    if (newTableSchema.Rows[i]["ColumnName"].ToString().Equals("StressLevel", StringComparison.InvariantCultureIgnoreCase))
                    {
                        newStressLevel = true;
                    }
                    else
                    {
                        if (newTableSchema.Rows[i]["ColumnName"].ToString().Equals("UserLevel", StringComparison.InvariantCultureIgnoreCase))
                        {
                            newUserLevel = true;
                        }
                    }
                }

                bool removeColumn = false;
                // An old column is kept only if the new schema has a column of the same name,
                // compared without regard to case (removeColumn becomes true on a match). An
                // unmatched column is removed from both the data and the schema, so data column i
                // and schema row i stay aligned for BindInsertQueryValues, which reads values by
                // position.
                for (int i = 0; i < oldTableSchema.Rows.Count; i++)
                {
                    removeColumn = false;

                    for (int j = 0; j < newTableSchema.Rows.Count; j++)
                    {
                        if (Convert.ToString(oldTableSchema.Rows[i]["ColumnName"]).Equals(newTableSchema.Rows[j]["ColumnName"].ToString(), StringComparison.InvariantCultureIgnoreCase))
                            removeColumn = true;
                    }
                    if (!removeColumn)
                    {
                        oldTableData.Columns.Remove(oldTableSchema.Rows[i]["ColumnName"].ToString());
                        oldTableSchema.Rows[i].Delete();
                        // The schema row leaves the table here, and i-- keeps the next column from
                        // being skipped.
                        i--;
                    }
                }

                // The column part "Insert Into T([A],[B]) values (" is built once and shared by
                // every row of the table.
                queryForColumn.Append(BindInsertQueryColumNames(oldTableSchema, strTableName));

                // oldStressLevel and oldUserLevel record whether the surviving old columns include
                // these; if they do not but the new schema does, defaults are written after the
                // rows are inserted.
                for (int i = 0; i < oldTableSchema.Rows.Count; i++)
                {
                    if (Convert.ToString(oldTableSchema.Rows[i]["ColumnName"]).Equals("StressLevel", StringComparison.InvariantCultureIgnoreCase))
                        oldStressLevel = true;
                    if (Convert.ToString(oldTableSchema.Rows[i]["ColumnName"]).Equals("UserLevel", StringComparison.InvariantCultureIgnoreCase))
                        oldUserLevel = true;
                }

                for (int i = 0; i < oldTableData.Rows.Count; i++)
                {
                    // oldId and newId are cleared for each row so a Patient row whose insert fails
                    // does not reuse the previous row's mapping.
                    oldId = 0;
                    newId = 0;
                    queryValue.Clear();
                    queryValue.Append(queryForColumn);

                    DataRow dr = oldTableData.NewRow();
                    dr = oldTableData.Rows[i];

                    // For the Patient table, this call also stores the row's old auto-number in
                    // oldId.
                    queryValue.Append(BindInsertQueryValues(oldTableSchema, strTableName, dr));

                    int inserted = 0;
                    // Patient rows run one by one because the new id is read with MAX(PatientID)
                    // right after each insert; rows of other tables are batched and run after the
                    // loop.
                    if (strTableName.Equals(MilaBex.Core.Enums.tableName.Patient.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        inserted = ExecuteNonQueryWithConnectionString(queryValue.ToString(), oleDbNewConnection);
                    else
                        queries.Add(queryValue.ToString());

                    // For example, inserting old patient 7 when the highest existing id is 14
                    // makes MAX return 15, so PatientIDs gets 7 → 15.
                    if (strTableName.Equals(MilaBex.Core.Enums.tableName.Patient.ToString(), StringComparison.InvariantCultureIgnoreCase) && inserted > 0)
                        newId = GetMaxID(MilaBex.Core.Enums.tableName.Patient.ToString(), MilaBex.Core.Enums.ColumnName.PatientID.ToString(), oleDbNewConnection);
                    // Only a successful insert with a positive new id adds a mapping, so later
                    // rows for a patient whose insert failed find no entry.
                    if (newId > 0)
                        PatientIDs.Add(oldId, newId);
                }

                if (!strTableName.Equals(MilaBex.Core.Enums.tableName.Patient.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    ExecuteNonQueryWithConnectionString(queries, oleDbNewConnection);

                // This runs after every table with the shared imgs dictionary and writes each
                // image onto the patient's new id.
                UpdateProfileImage(imgs, oleDbNewConnection);

                if (strTableName.Equals(MilaBex.Core.Enums.tableName.Patient.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    // After the Patient rows are in, a null OnlineStorageMedium becomes 'None'.
                    UpdateOnlineStorage();
                }
                
                if (!oldStressLevel && newStressLevel)
                {
                    // Every Measurements row gets the default stress level when the new schema has
                    // the column and the migrated columns did not.
                    UpdateStressLevel(oleDbNewConnection);
                }
                if (!oldUserLevel && newUserLevel)
                {
                    UpdateUserLevel(oleDbNewConnection);
                }
            }
            catch (Exception ex)
            {
                errorOccur = true;
                File.AppendAllText(currentPath + @"Data Migration.txt", ex.ToString() + Environment.NewLine);
            }
        }

        /// <summary>
        /// Returns the largest value of columnName, or 0 when the table is empty (MAX gives null),
        /// the query fails, or an exception occurs. For example, ids 3, 9 and 15 give 15.
        /// </summary>
        private int GetMaxID(string tableName, string columnName, OleDbConnection oleDbConnection)
        {
            try
            {
                string queryGetID = "select Max(" + columnName + ") As MaxID from " + tableName; ;
                DataTable dtGetId = new DataTable();
                dtGetId = ExecuteQueryWithConnectionString(queryGetID, oleDbConnection);
                if (dtGetId.Rows.Count > 0)
                {
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(dtGetId.Rows[0]["MaxID"])))
                        return Convert.ToInt32(dtGetId.Rows[0]["MaxID"]);
                    else
                        return 0;
                }
                else
                    return 0;
            }
            catch (Exception ex)
            {
                errorOccur = true;
                File.AppendAllText(currentPath + @"Data Migration.txt", ex.ToString() + Environment.NewLine);
                return 0;
            }
        }

        /// <summary>
        /// Lists the user tables of a database in migration order. Master tables are removed except
        /// Settings in RestoreApplication mode, and the rest are sorted by the priorities from
        /// SetChildTables. Returns null after logging if anything throws.
        /// </summary>
        public DataTable GetTablesName(string connectionString, string DataMigrationMode)
        {
            try
            {
                OleDbConnection oleDbConnection = new OleDbConnection();
                oleDbConnection.ConnectionString = connectionString;
                oleDbConnection.Open();
                // The fourth restriction value keeps only objects of type "TABLE", so views and
                // system tables are not listed.
                DataTable dtTableNames = oleDbConnection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });

                // TablePriority is added to the schema rows so the DataView below can sort by it.
                DataColumn dtTablePriority = new DataColumn();
                dtTablePriority.ColumnName = "TablePriority";
                dtTablePriority.DataType = typeof(Int32);
                dtTableNames.Columns.Add(dtTablePriority);

                List<ListofTables> listTables = SetChildTables();
                List<ListofTables> listMasterTables = SetMasterTables();

                // A table that appears in SetMasterTables is deleted from the list unless it is
                // Settings and the mode is RestoreApplication; this mode test is case-sensitive,
                // unlike the others in this class.
                for (int i = 0; i < dtTableNames.Rows.Count; i++)
                {
                    for (int j = 0; j < listMasterTables.Count; j++)
                    {
                        if (Convert.ToString(dtTableNames.Rows[i]["TABLE_NAME"]).Equals(listMasterTables[j].TableName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (!Convert.ToString(dtTableNames.Rows[i]["TABLE_NAME"]).Equals(MilaBex.Core.Enums.tableName.Settings.ToString(), StringComparison.InvariantCultureIgnoreCase) || !DataMigrationMode.Equals(MilaBex.Core.Enums.MigrationMode.RestoreApplication.ToString()))
                            {
                                dtTableNames.Rows[i].Delete(); // Remove Not Required Tables
                                break;
                            }
                        }
                    }
                }

                // AcceptChanges removes the rows marked deleted before priorities are assigned.
                dtTableNames.AcceptChanges();

                // Each remaining table takes its priority from SetChildTables; a table missing
                // from that list keeps DBNull.
                for (int i = 0; i < dtTableNames.Rows.Count; i++)
                {
                    for (int j = 0; j < listTables.Count; j++)
                    {
                        if (Convert.ToString(dtTableNames.Rows[i]["TABLE_NAME"]).Equals(listTables[j].TableName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // The priority is written as a string and converted to Int32 by the
                            // column's type.
                            dtTableNames.Rows[i]["TablePriority"] = Convert.ToString(listTables[j].Priority);
                            break;
                        }

                    }
                }

                // DBNull sorts lowest, so tables without a priority come first, followed by
                // Settings (1), Patient (2) and so on up to ScaleDeviceProfileInfo (12).
                DataView dv = dtTableNames.DefaultView;
                dv.Sort = "TablePriority";
                dtTableNames = dv.ToTable();

                oleDbConnection.Close();
                return dtTableNames;
            }
            catch (Exception ex)
            {
                errorOccur = true;
                File.AppendAllText(currentPath + @"Data Migration.txt", ex.ToString() + Environment.NewLine);
                return null;
            }
        }

        /// <summary>
        /// Returns one row per column of TableName, with ColumnName and a short DataType name, in
        /// the same order as the columns of "select *". Returns null after logging on failure.
        /// </summary>
        public DataTable GetTableSchemaInfo(string connectionString, string TableName)
        {
            try
            {
                OleDbConnection oleDbConnection = new OleDbConnection();
                oleDbConnection.ConnectionString = connectionString;
                oleDbConnection.Open();

                DataTable dtTableSchema = new DataTable() { TableName = "Schema" };
                dtTableSchema.Columns.AddRange(new DataColumn[]
                {
                new DataColumn("ColumnName", typeof(string)),
                new DataColumn("DataType", typeof(string)),
                });
                OleDbCommand cmd = new OleDbCommand("select * from " + TableName, oleDbConnection);
                // KeyInfo asks the provider for key and column metadata along with the result, so
                // GetSchemaTable has complete column information.
                OleDbDataReader dr = cmd.ExecuteReader(CommandBehavior.KeyInfo);
                DataTable dtSchemaTable = dr.GetSchemaTable();
                dtSchemaTable.TableName = "TableSchema";

                StringWriter sw = new StringWriter();
                // The schema table goes through XML so that ColumnName and DataType can be read as
                // plain text.
                dtSchemaTable.WriteXml(sw);

                XDocument doc = new XDocument();
                doc = XDocument.Parse(sw.ToString());

                // DataType keeps the text before the first comma with "System." removed; for
                // example "System.Decimal, mscorlib" becomes "Decimal". BindInsertQueryValues
                // compares against these short names.
                var tableSchema = doc.Descendants("TableSchema").Select(Q => new ColumnSchemaEntry<string, string>(Q.Element("ColumnName").Value, Q.Element("DataType").Value.Split(',')[0].Replace("System.",""))).ToList();

                foreach (ColumnSchemaEntry<string, string> columnInfo in tableSchema)
                {
                    DataRow dr1 = dtTableSchema.NewRow();
                    dr1["ColumnName"] = columnInfo.Name;
                    dr1["DataType"] = columnInfo.DataType;
                    dtTableSchema.Rows.Add(dr1);
                }
                oleDbConnection.Close();
                return dtTableSchema;
            }
            catch (Exception ex)
            {
                errorOccur = true;
                File.AppendAllText(currentPath + @"Data Migration.txt", ex.ToString() + Environment.NewLine);
                return null;
            }
        }

        /// <summary>
        /// Returns every row of the table through ExecuteQueryWithConnectionString, or null when
        /// the query fails.
        /// </summary>
        public DataTable GetTableData(OleDbConnection oleDbConnection, string strTableName)
        {
            try
            {
                string strQuery = "Select * from " + strTableName;
                return ExecuteQueryWithConnectionString(strQuery, oleDbConnection);
            }
            catch (Exception ex)
            {
                errorOccur = true;
                File.AppendAllText(currentPath + @"Data Migration.txt", ex.ToString() + Environment.NewLine);
                return null;
            }
        }

        /// <summary>
        /// Any existing destination file is deleted first, because File.Move fails when the
        /// destination exists.
        /// </summary>
        public void MoveFile(string strSourceFileName, string strDestinationFileName)
        {
            try
            {
                if (File.Exists(strDestinationFileName))
                    File.Delete(strDestinationFileName);
                File.Move(strSourceFileName, strDestinationFileName);
            }
            catch (Exception ex)
            {
                errorOccur = true;
                File.AppendAllText(currentPath + @"Data Migration.txt", ex.ToString() + Environment.NewLine);
            }
        }

        /// <summary>
        /// Overwrites the destination, then deletes the folder holding the source, found by
        /// removing "\Evmeria.mdb" from the path.
        /// </summary>
        public void CopyFile(string strSourceFileName, string strDestinationFileName)
        {
            try
            {
                File.Copy(strSourceFileName, strDestinationFileName, true);
                Directory.Delete(strSourceFileName.Replace(@"\Evmeria.mdb", ""), true);
            }
            catch (Exception ex)
            {
                errorOccur = true;
                File.AppendAllText(currentPath + @"Data Migration.txt", ex.ToString() + Environment.NewLine);
            }
        }

        /// <summary>
        /// Deletes the folder that contains the given database path, together with everything in
        /// it.
        /// </summary>
        public void RemoveTempFolder(string tempFolderPath)
        {
            try
            {
                if (Directory.Exists(tempFolderPath.Replace(@"\Evmeria.mdb", "")))
                    Directory.Delete(tempFolderPath.Replace(@"\Evmeria.mdb", ""), true);
            }
            catch (Exception ex)
            {
                errorOccur = true;
                File.AppendAllText(currentPath + @"Data Migration.txt", ex.ToString() + Environment.NewLine);
            }
        }

        /// <summary>
        /// Migration priorities: lower numbers migrate first. Settings and Patient lead so that
        /// PatientIDs is filled before any table whose PatientID needs remapping.
        /// </summary>
        public List<ListofTables> SetChildTables()
        {
            List<ListofTables> listTables = new List<ListofTables>();
            listTables.Add(new ListofTables { TableName = MilaBex.Core.Enums.tableName.Settings.ToString(), Priority = 1 });
            listTables.Add(new ListofTables { TableName = MilaBex.Core.Enums.tableName.Patient.ToString(), Priority = 2 });
            listTables.Add(new ListofTables { TableName = MilaBex.Core.Enums.tableName.DeviceClassDurationSettings.ToString(), Priority = 3 });
            listTables.Add(new ListofTables { TableName = MilaBex.Core.Enums.tableName.GlucoseSettings.ToString(), Priority = 4 });
            listTables.Add(new ListofTables { TableName = MilaBex.Core.Enums.tableName.Measurements.ToString(), Priority = 5 });
            listTables.Add(new ListofTables { TableName = MilaBex.Core.Enums.tableName.UserDevices.ToString(), Priority = 6 });
            listTables.Add(new ListofTables { TableName = MilaBex.Core.Enums.tableName.UsersInRole.ToString(), Priority = 7 });
            listTables.Add(new ListofTables { TableName = MilaBex.Core.Enums.tableName.UserTargetWeight.ToString(), Priority = 8 });
            listTables.Add(new ListofTables { TableName = MilaBex.Core.Enums.tableName.ScaleMeasurement.ToString(), Priority = 9 });
            listTables.Add(new ListofTables { TableName = MilaBex.Core.Enums.tableName.GlucoseMeasurement.ToString(), Priority = 10 });
            listTables.Add(new ListofTables { TableName = MilaBex.Core.Enums.tableName.UserWHRManagement.ToString(), Priority = 11 });
            listTables.Add(new ListofTables { TableName = MilaBex.Core.Enums.tableName.ScaleDeviceProfileInfo.ToString(), Priority = 12 });
            return listTables;
        }

        /// <summary>
        /// Tables that GetTablesName leaves out of migration; Settings is kept only in
        /// RestoreApplication mode.
        /// </summary>
        public List<ListofTables> SetMasterTables()
        {
            List<ListofTables> listTables = new List<ListofTables>();
            listTables.Add(new ListofTables { TableName = MilaBex.Core.Enums.tableName.Settings.ToString(), Priority = 1 });
            listTables.Add(new ListofTables { TableName = MilaBex.Core.Enums.tableName.DeviceClasses.ToString(), Priority = 2 });
            listTables.Add(new ListofTables { TableName = MilaBex.Core.Enums.tableName.Devices.ToString(), Priority = 3 });
            listTables.Add(new ListofTables { TableName = MilaBex.Core.Enums.tableName.OnlineStorage.ToString(), Priority = 4 });
            listTables.Add(new ListofTables { TableName = MilaBex.Core.Enums.tableName.RoleMaster.ToString(), Priority = 5 });
            return listTables;
        }

        public List<ListofTables> SetDefaultTables()
        {
            List<ListofTables> listTables = new List<ListofTables>();
            listTables.Add(new ListofTables { TableName = MilaBex.Core.Enums.tableName.DeviceClassDurationSettings.ToString(), Priority = 1 });
            listTables.Add(new ListofTables { TableName = MilaBex.Core.Enums.tableName.GlucoseSettings.ToString(), Priority = 2 });
            return listTables;
        }

        public List<ListofTables> SetAffectedTables()
        {
            List<ListofTables> listTables = new List<ListofTables>();
            listTables.Add(new ListofTables { TableName = MilaBex.Core.Enums.tableName.Measurements.ToString(), Priority = 1 });
            listTables.Add(new ListofTables { TableName = MilaBex.Core.Enums.tableName.GlucoseMeasurement.ToString(), Priority = 2 });
            return listTables;
        }

        /// <summary>
        /// Creates the default duration-window rows for every migrated patient in the new
        /// DeviceClassDurationSettings table, one INSERT at a time, then links measurements to
        /// those windows.
        /// </summary>
        public void InsertDefaultDataInDeviceClassDurationSetting()
        {
            try
            {
                DataMigrationDefaultValues dmdv = new DataMigrationDefaultValues();
                DataTable dtNewTableData = new DataTable();
                // The prepared rows hold old PatientIDs; BindInsertQueryValues turns each into the
                // new id through PatientIDs.
                dtNewTableData = PrepareDataForDeviceClassDurationSetting();

                StringBuilder queryForColumn = new StringBuilder();
                StringBuilder queryValue = new StringBuilder();

                DataTable tableSchema = new DataTable();
                tableSchema = GetTableSchemaInfo(newConnectionString, MilaBex.Core.Enums.tableName.DeviceClassDurationSettings.ToString());

                // The first column of the new table's schema is dropped. Values are then read by
                // position, so the prepared table's columns must follow the new table's column
                // order from its second column on.
                tableSchema.Rows[0].Delete();
                tableSchema.AcceptChanges();

                queryForColumn.Append(BindInsertQueryColumNames(tableSchema, MilaBex.Core.Enums.tableName.DeviceClassDurationSettings.ToString()));

                for (int i = 0; i < dtNewTableData.Rows.Count; i++)
                {
                    queryValue.Clear();
                    DataRow dr = dtNewTableData.NewRow();
                    dr = dtNewTableData.Rows[i];
                    queryValue.Append(queryForColumn);
                    queryValue.Append(BindInsertQueryValues(tableSchema, MilaBex.Core.Enums.tableName.DeviceClassDurationSettings.ToString(), dr));
                    // Each statement runs on its own; a failure is logged and returns 0, and the
                    // other rows are still inserted.
                    ExecuteNonQueryWithConnectionString(queryValue.ToString(), oleDbNewConnection);
                }
                // The new windows now exist, so measurements of the migrated patients can be
                // linked to them.
                UpdateBPMeasurementData();
                UpdateGlucoseMeasurementData();
            }
            catch (Exception ex)
            {
                errorOccur = true;
                File.AppendAllText(currentPath + @"Data Migration.txt", ex.ToString() + Environment.NewLine);
            }
        }

        /// <summary>
        /// Inserts one default GlucoseSettings row per migrated patient, with the first schema
        /// column dropped in the same way as for the duration settings.
        /// </summary>
        public void InsertDefaultDataInGlucoseSettings()
        {
            try
            {
                DataTable dtNewTableData = new DataTable();
                dtNewTableData = PrepareDataForGlucoseSettings();

                StringBuilder queryForColumn = new StringBuilder();
                StringBuilder queryValue = new StringBuilder();

                DataTable tableSchema = new DataTable();
                tableSchema = GetTableSchemaInfo(newConnectionString, MilaBex.Core.Enums.tableName.GlucoseSettings.ToString());

                tableSchema.Rows[0].Delete();
                tableSchema.AcceptChanges();

                queryForColumn.Append(BindInsertQueryColumNames(tableSchema, MilaBex.Core.Enums.tableName.GlucoseSettings.ToString()));

                for (int i = 0; i < dtNewTableData.Rows.Count; i++)
                {
                    queryValue.Clear();
                    DataRow dr = dtNewTableData.NewRow();
                    dr = dtNewTableData.Rows[i];
                    queryValue.Append(queryForColumn);
                    queryValue.Append(BindInsertQueryValues(tableSchema, MilaBex.Core.Enums.tableName.DeviceClassDurationSettings.ToString(), dr));
                    ExecuteNonQueryWithConnectionString(queryValue.ToString(), oleDbNewConnection);
                }
            }
            catch (Exception ex)
            {
                errorOccur = true;
                File.AppendAllText(currentPath + @"Data Migration.txt", ex.ToString() + Environment.NewLine);
            }

        }

        /// <summary>
        /// For each migrated patient, reads that patient's DeviceClassId 1 windows and sets
        /// DeviceClassDurationSettingId on the Measurements rows whose time of day falls inside
        /// each window.
        /// </summary>
        public void UpdateBPMeasurementData()
        {
            try
            {
                foreach (KeyValuePair<int, int> dictionary in PatientIDs)
                {
                    // dictionary.Value is the patient's new id, since the settings rows were
                    // written with new ids.
                    string strquery = "select * from " + MilaBex.Core.Enums.tableName.DeviceClassDurationSettings.ToString() + " where " + " DeviceClassId = 1 and " + MilaBex.Core.Enums.ColumnName.PatientID.ToString() + " = " + dictionary.Value;
                    DataTable dtDeviceClassDurationSettings = new DataTable();

                    dtDeviceClassDurationSettings = ExecuteQueryWithConnectionString(strquery, oleDbNewConnection);
                    for (int i = 0; i < dtDeviceClassDurationSettings.Rows.Count; i++)
                    {
                        StringBuilder queryValue = new StringBuilder();

                        queryValue.Append("Update " + MilaBex.Core.Enums.tableName.Measurements.ToString() + " set ");
                        queryValue.Append(MilaBex.Core.Enums.ColumnName.DeviceClassDurationSettingId.ToString() + " = " + Convert.ToInt32(dtDeviceClassDurationSettings.Rows[i]["DeviceClassDurationSettingId"]));
                        queryValue.Append(" where " + MilaBex.Core.Enums.ColumnName.PatientID.ToString() + " = " + dictionary.Value + " and");
                        // A "Night" window crosses midnight, so it is split into two ranges. For
                        // example, 22:00 to 05:59 matches 23:30 through the first range and 02:15
                        // through the second.
                        if (Convert.ToString(dtDeviceClassDurationSettings.Rows[i]["Duration"]).Equals("Night", StringComparison.InvariantCultureIgnoreCase))
                        {
                            queryValue.Append("  (TimeValue(MeasurementTime) between TimeValue('" + Convert.ToDateTime(dtDeviceClassDurationSettings.Rows[i]["StartTime"]).ToString(cultureInfo) + "') and TimeValue('23:59:59')   ");
                            queryValue.Append(" or TimeValue(MeasurementTime) between   TimeValue('00:00:00') and TimeValue('" + Convert.ToDateTime(dtDeviceClassDurationSettings.Rows[i]["EndTime"]).ToString(cultureInfo) + "') ) ");
                        }
                        else
                        {
                            // Other windows lie within one day and match with a single BETWEEN on
                            // the time of day.
                            queryValue.Append("  TimeValue(MeasurementTime) between TimeValue('" + Convert.ToDateTime(dtDeviceClassDurationSettings.Rows[i]["StartTime"]).ToString(cultureInfo) + "') and TimeValue('" + Convert.ToDateTime(dtDeviceClassDurationSettings.Rows[i]["EndTime"]).ToString(cultureInfo) + "')");
                        }
                        // A null result from the select makes the Rows access throw; the catch
                        // logs it and the remaining patients are not updated.
                        ExecuteNonQueryWithConnectionString(queryValue.ToString(), oleDbNewConnection);
                    }
                }
            }
            catch (Exception ex)
            {
                errorOccur = true;
                File.AppendAllText(currentPath + @"Data Migration.txt", ex.ToString() + Environment.NewLine);
            }
        }

        /// <summary>
        /// Does the same for GlucoseMeasurement using the DeviceClassId 2 windows, where "BedTime"
        /// is the window that crosses midnight.
        /// </summary>
        public void UpdateGlucoseMeasurementData()
        {
            try
            {
                foreach (KeyValuePair<int, int> dictionary in PatientIDs)
                {
                    string strquery = "select * from " + MilaBex.Core.Enums.tableName.DeviceClassDurationSettings.ToString() + " where " + " DeviceClassId = 2 and " + MilaBex.Core.Enums.ColumnName.PatientID.ToString() + " = " + dictionary.Value;
                    DataTable dtDeviceClassDurationSetting = new DataTable();

                    dtDeviceClassDurationSetting = ExecuteQueryWithConnectionString(strquery, oleDbNewConnection);
                    for (int i = 0; i < dtDeviceClassDurationSetting.Rows.Count; i++)
                    {
                        StringBuilder queryValue = new StringBuilder();

                        queryValue.Append("Update " + MilaBex.Core.Enums.tableName.GlucoseMeasurement.ToString() + " set ");
                        queryValue.Append(MilaBex.Core.Enums.ColumnName.DeviceClassDurationSettingId.ToString() + " = " + Convert.ToInt32(dtDeviceClassDurationSetting.Rows[i]["DeviceClassDurationSettingId"]));
                        queryValue.Append(" where " + MilaBex.Core.Enums.ColumnName.PatientID.ToString() + " = " + dictionary.Value + " and  ");
                        // For example, a BedTime window of 21:00 to 04:00 matches 22:10 in the
                        // first range and 01:30 in the second.
                        if (Convert.ToString(dtDeviceClassDurationSetting.Rows[i]["Duration"]).Equals("BedTime", StringComparison.InvariantCultureIgnoreCase))
                        {
                            queryValue.Append("  (TimeValue(MeasurementTime) between TimeValue('" + Convert.ToDateTime(dtDeviceClassDurationSetting.Rows[i]["StartTime"]).ToString(cultureInfo) + "') and TimeValue('23:59:59')   ");
                            queryValue.Append(" or TimeValue(MeasurementTime) between   TimeValue('00:00:00') and TimeValue('" + Convert.ToDateTime(dtDeviceClassDurationSetting.Rows[i]["EndTime"]).ToString(cultureInfo) + "') ) ");
                        }
                        else
                        {
                            queryValue.Append("  TimeValue(MeasurementTime) between TimeValue('" + Convert.ToDateTime(dtDeviceClassDurationSetting.Rows[i]["StartTime"]).ToString(cultureInfo) + "') and TimeValue('" + Convert.ToDateTime(dtDeviceClassDurationSetting.Rows[i]["EndTime"]).ToString(cultureInfo) + "')");
                        }
                        ExecuteNonQueryWithConnectionString(queryValue.ToString(), oleDbNewConnection);
                    }
                }
            }
            catch (Exception ex)
            {
                errorOccur = true;
                File.AppendAllText(currentPath + @"Data Migration.txt", ex.ToString() + Environment.NewLine);
            }
        }

        /// <summary>
        /// Writes each collected image to the Patient row with the mapped new id. The bytes travel
        /// as a parameter because the INSERTs leave ProfileImage out.
        /// </summary>
        private void UpdateProfileImage(Dictionary<int, byte[]> images, OleDbConnection conn)
        {
            OleDbCommand cmd = null;
            OleDbParameter prm = null;
            try
            {
                int PatientID;
                foreach (KeyValuePair<int, byte[]> row in images)
                {
                    // The key is the old PatientID. A patient whose insert failed has no entry
                    // in PatientIDs, so its image is skipped.
                    if (row.Value != null && PatientIDs.ContainsKey(row.Key))
                    {
                        PatientID = PatientIDs[row.Key];
                        cmd = new OleDbCommand("Update Patient set [ProfileImage]=@file where PatientID = " + PatientID + "", conn);
                        // OleDb binds parameters by position, so this single parameter fills @file
                        // in the statement.
                        prm = cmd.Parameters.Add("@file", OleDbType.Binary);
                        prm.Value = row.Value;
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                errorOccur = true;
                File.AppendAllText(currentPath + @"Data Migration.txt", ex.ToString() + Environment.NewLine);
            }
        }

        /// <summary>
        /// Sets every Measurements row's StressLevel to the default value, with no WHERE clause.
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
                errorOccur = true;
                File.AppendAllText(currentPath + @"Data Migration.txt", ex.ToString() + Environment.NewLine);
            }
        }
        /// <summary>
        /// Sets every Patient row's UserLevel to the default value, written as a quoted text
        /// literal.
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
                errorOccur = true;
                File.AppendAllText(currentPath + @"Data Migration.txt", ex.ToString() + Environment.NewLine);
            }
        }
        /// <summary>
        /// Builds eight default window rows per migrated patient: four with the BloodGlucoseMonitor
        /// class and four with the BloodPressureMonitor class. UpdatedDate, Revision and
        /// DeletedDate stay DBNull, which BindInsertQueryValues writes as Null, 0 and Null. Returns
        /// null after logging on failure.
        /// </summary>
        public DataTable PrepareDataForDeviceClassDurationSetting()
        {
            try
            {
                DataTable dtDeviceClassDuration = new DataTable() { TableName = "deviceClassDurationSettings" };

                #region Add Columns to table.
                // Values are read by position, so this column order has to match the new table's
                // columns after its first one.
                dtDeviceClassDuration.Columns.AddRange(new DataColumn[]
                {
                new DataColumn("PatientID", typeof (Int32)),
                new DataColumn("DeviceClassId", typeof (Int32)),
                new DataColumn("Duration", typeof (string)),
                new DataColumn("StartTime", typeof (DateTime)),
                new DataColumn("EndTime", typeof (DateTime)),
                new DataColumn("CreatedDate", typeof (DateTime)),
                new DataColumn("UpdatedDate", typeof (DateTime)),
                new DataColumn("Revision", typeof (Int32)),
                new DataColumn("DeletedDate", typeof (DateTime)),
                new DataColumn("IsDeleted", typeof (bool)),
                });
                #endregion

                foreach (KeyValuePair<int, int> dictionary in PatientIDs)
                {
                    #region Breakfast
                    DataRow dr = dtDeviceClassDuration.NewRow();
                    dr["DeviceClassId"] = (int)MilaBex.Core.Enums.DeviceClassName.BloodGlucoseMonitor;
                    // The key is the old PatientID; the INSERT builder maps it to the new id.
                    dr["PatientID"] = dictionary.Key;
                    dr["Duration"] = DataMigrationDefaultValues.BreakfastDuration;
                    // new DateTime() is midnight of year 1, so adding a TimeSpan gives a value
                    // with only a time of day, for example a 07:00 span gives 0001-01-01 07:00:00.
                    // The later updates compare only the time part through TimeValue.
                    dr["StartTime"] = new DateTime().Add(DataMigrationDefaultValues.breakfastStartTime);
                    dr["EndTime"] = new DateTime().Add(DataMigrationDefaultValues.breakfastEndTime);
                    dr["CreatedDate"] = DateTime.Now;
                    dr["IsDeleted"] = false;
                    dtDeviceClassDuration.Rows.Add(dr);
                    #endregion
                    #region Lunch
                    DataRow dr1 = dtDeviceClassDuration.NewRow();
                    dr1["DeviceClassId"] = (int)MilaBex.Core.Enums.DeviceClassName.BloodGlucoseMonitor;
                    dr1["PatientID"] = dictionary.Key;
                    dr1["Duration"] = DataMigrationDefaultValues.LunchDuration;
                    dr1["StartTime"] = new DateTime().Add(DataMigrationDefaultValues.lunchStartTime);
                    dr1["EndTime"] = new DateTime().Add(DataMigrationDefaultValues.lunchEndTime);
                    dr1["CreatedDate"] = DateTime.Now;
                    dr1["IsDeleted"] = false;
                    dtDeviceClassDuration.Rows.Add(dr1);
                    #endregion
                    #region Dinner
                    DataRow dr2 = dtDeviceClassDuration.NewRow();
                    dr2["DeviceClassId"] = (int)MilaBex.Core.Enums.DeviceClassName.BloodGlucoseMonitor;
                    dr2["PatientID"] = dictionary.Key;
                    dr2["Duration"] = DataMigrationDefaultValues.DinnerDuration;
                    dr2["StartTime"] = new DateTime().Add(DataMigrationDefaultValues.dinnerStartTime);
                    dr2["EndTime"] = new DateTime().Add(DataMigrationDefaultValues.dinnerEndTime);
                    dr2["CreatedDate"] = DateTime.Now;
                    dr2["IsDeleted"] = false;
                    dtDeviceClassDuration.Rows.Add(dr2);
                    #endregion
                    #region BEDTIME
                    DataRow dr3 = dtDeviceClassDuration.NewRow();
                    dr3["DeviceClassId"] = (int)MilaBex.Core.Enums.DeviceClassName.BloodGlucoseMonitor;
                    dr3["PatientID"] = dictionary.Key;
                    dr3["Duration"] = DataMigrationDefaultValues.BedTimeDuration;
                    dr3["StartTime"] = new DateTime().Add(DataMigrationDefaultValues.bedStartTime);
                    dr3["EndTime"] = new DateTime().Add(DataMigrationDefaultValues.bedEndTime);
                    dr3["CreatedDate"] = DateTime.Now;
                    dr3["IsDeleted"] = false;
                    dtDeviceClassDuration.Rows.Add(dr3);
                    #endregion
                    #region Morning
                    DataRow dr4 = dtDeviceClassDuration.NewRow();
                    dr4["DeviceClassId"] = (int)MilaBex.Core.Enums.DeviceClassName.BloodPressureMonitor;
                    dr4["PatientID"] = dictionary.Key;
                    dr4["Duration"] = DataMigrationDefaultValues.MorningDuration;
                    dr4["StartTime"] = new DateTime().Add(DataMigrationDefaultValues.morningStartTime);
                    dr4["EndTime"] = new DateTime().Add(DataMigrationDefaultValues.morningEndTime);
                    dr4["CreatedDate"] = DateTime.Now;
                    dr4["IsDeleted"] = false;
                    dtDeviceClassDuration.Rows.Add(dr4);
                    #endregion
                    #region Daytime
                    DataRow dr5 = dtDeviceClassDuration.NewRow();
                    dr5["DeviceClassId"] = (int)MilaBex.Core.Enums.DeviceClassName.BloodPressureMonitor;
                    dr5["PatientID"] = dictionary.Key;
                    dr5["Duration"] = DataMigrationDefaultValues.DayTimeDuration;
                    dr5["StartTime"] = new DateTime().Add(DataMigrationDefaultValues.dayTimeStartTime);
                    dr5["EndTime"] = new DateTime().Add(DataMigrationDefaultValues.dayTimeEndTime);
                    dr5["CreatedDate"] = DateTime.Now;
                    dr5["IsDeleted"] = false;
                    dtDeviceClassDuration.Rows.Add(dr5);
                    #endregion
                    #region Evening
                    DataRow dr6 = dtDeviceClassDuration.NewRow();
                    dr6["DeviceClassId"] = (int)MilaBex.Core.Enums.DeviceClassName.BloodPressureMonitor;
                    dr6["PatientID"] = dictionary.Key;
                    dr6["Duration"] = DataMigrationDefaultValues.EveningDuration;
                    dr6["StartTime"] = new DateTime().Add(DataMigrationDefaultValues.eveningStartTime);
                    dr6["EndTime"] = new DateTime().Add(DataMigrationDefaultValues.eveningEndTime);
                    dr6["CreatedDate"] = DateTime.Now;
                    dr6["IsDeleted"] = false;
                    dtDeviceClassDuration.Rows.Add(dr6);
                    #endregion
                    #region Night
                    DataRow dr7 = dtDeviceClassDuration.NewRow();
                    dr7["DeviceClassId"] = (int)MilaBex.Core.Enums.DeviceClassName.BloodPressureMonitor;
                    dr7["PatientID"] = dictionary.Key;
                    dr7["Duration"] = DataMigrationDefaultValues.NightDuration;
                    dr7["StartTime"] = new DateTime().Add(DataMigrationDefaultValues.nightStartTime);
                    dr7["EndTime"] = new DateTime().Add(DataMigrationDefaultValues.nightEndTime);
                    dr7["CreatedDate"] = DateTime.Now;
                    dr7["IsDeleted"] = false;
                    dtDeviceClassDuration.Rows.Add(dr7);
                    #endregion
                }

                return dtDeviceClassDuration;
            }
            catch (Exception ex)
            {
                errorOccur = true;
                File.AppendAllText(currentPath + @"Data Migration.txt", ex.ToString() + Environment.NewLine);
                return null;
            }
        }

        /// <summary>
        /// Builds one default glucose-settings row per migrated patient with the default unit and
        /// target ranges in both mg/dL and mmol columns. Returns null after logging on failure.
        /// </summary>
        public DataTable PrepareDataForGlucoseSettings()
        {
            try
            {
                DataTable dtGlucoseSettings = new DataTable() { TableName = "glucoseSettingsDefault" };

                #region Add Columns to table.
                // As with the duration rows, the column order has to match the new table's columns
                // after its first one.
                dtGlucoseSettings.Columns.AddRange(new DataColumn[]
                {
                new DataColumn("PatientID", typeof (Int32)),
                new DataColumn("DisplayUnit", typeof (string)),
                new DataColumn("TargetStartValue_mmol", typeof (decimal)),
                new DataColumn("TargetEndValue_mmol", typeof (decimal)),
                new DataColumn("TargetStartValue_mgdl", typeof (decimal)),
                new DataColumn("TargetEndValue_mgdl", typeof (decimal)),
                new DataColumn("CreatedDate", typeof (DateTime)),
                new DataColumn("UpdatedDate", typeof (DateTime)),
                new DataColumn("Revision", typeof (Int32)),
                new DataColumn("DeletedDate", typeof (DateTime)),
                new DataColumn("IsDeleted", typeof (bool)),
                });
                #endregion

                foreach (KeyValuePair<int, int> dictionary in PatientIDs)
                {
                    #region GlucoseSettings
                    DataRow dr = dtGlucoseSettings.NewRow();
                    dr["PatientID"] = dictionary.Key;
                    dr["DisplayUnit"] = DataMigrationDefaultValues.DefaultUnit;
                    dr["TargetStartValue_mgdl"] = DataMigrationDefaultValues.mgdlStartTarget;
                    dr["TargetEndValue_mgdl"] = DataMigrationDefaultValues.mgdlEndTarget;
                    dr["TargetStartValue_mmol"] = DataMigrationDefaultValues.mmolStartTarget;
                    dr["TargetEndValue_mmol"] = DataMigrationDefaultValues.mmolEndTarget;
                    dr["CreatedDate"] = DateTime.Now;
                    dr["IsDeleted"] = false;
                    dtGlucoseSettings.Rows.Add(dr);
                    #endregion
                }

                return dtGlucoseSettings;
            }
            catch (Exception ex)
            {
                errorOccur = true;
                File.AppendAllText(currentPath + @"Data Migration.txt", ex.ToString() + Environment.NewLine);
                return null;
            }
        }

        /// <summary>
        /// Builds "Insert Into T([A],[B]) values (" from the schema rows, leaving out the table's
        /// auto-number column, DeviceClassDurationSettingId and ProfileImage. Returns an empty
        /// string after logging on failure.
        /// </summary>
        public string BindInsertQueryColumNames(DataTable oldTableSchema, string tableName)
        {
            try
            {
                StringBuilder queryColumnNames = new StringBuilder();
                // The table name is matched exactly, case included. A table without an entry
                // yields null, Trim then throws, and the catch returns "".
                string incrementIdColumnName = autoIncrement.Where(tables => tables.Key.Equals(tableName)).Select(tables => tables.Value).FirstOrDefault();

                queryColumnNames.Append("Insert Into " + tableName + "(");

                for (int i = 0; i < oldTableSchema.Rows.Count; i++)
                {
                    // An empty auto-number name adds no columns at all.
                    if (!incrementIdColumnName.Trim().Equals(string.Empty))
                    {
                        if (!Convert.ToString(oldTableSchema.Rows[i]["ColumnName"]).Equals(incrementIdColumnName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // This link is filled in afterwards by the measurement updates, so it
                            // is never part of the INSERT.
                            if (Convert.ToString(oldTableSchema.Rows[i]["ColumnName"]).Equals(MilaBex.Core.Enums.ColumnName.DeviceClassDurationSettingId.ToString(), StringComparison.InvariantCultureIgnoreCase))
                                continue;
                            // Images are written separately by UpdateProfileImage.
                            if (Convert.ToString(oldTableSchema.Rows[i]["ColumnName"]).Equals("ProfileImage", StringComparison.InvariantCultureIgnoreCase))
                                continue;
                            queryColumnNames.Append("[" + Convert.ToString(oldTableSchema.Rows[i]["ColumnName"]) + "],");
                        }
                    }
                }

                // The trailing comma becomes ") values (". For example "Insert Into
                // Patient([Name],[Age]," becomes "Insert Into Patient([Name],[Age]) values (".
                // With no columns the text stays unchanged.
                if (queryColumnNames.ToString().Trim().EndsWith(","))
                {
                    string query = queryColumnNames.ToString().Substring(0, queryColumnNames.Length - 1) + ") values (";
                    queryColumnNames.Clear();
                    queryColumnNames.Append(query);
                }
                return queryColumnNames.ToString();
            }
            catch (Exception ex)
            {
                errorOccur = true;
                File.AppendAllText(currentPath + @"Data Migration.txt", ex.ToString() + Environment.NewLine);
                return "";
            }
        }

        /// <summary>
        /// Builds the value list for one row in the same column order and with the same exclusions
        /// as BindInsertQueryColumNames, reading dr by position. The column list leaves out only
        /// ProfileImage while this method leaves out every Byte[] column, so the two line up only
        /// while ProfileImage is a table's single binary column.
        /// </summary>
        public string BindInsertQueryValues(DataTable oldTableSchema, string tableName, DataRow dr)
        {
            try
            {
                StringBuilder queryValues = new StringBuilder();
                // The same exact-match lookup as in BindInsertQueryColumNames; a missing table
                // makes Trim throw, and the method returns null.
                string incrementIdColumnName = autoIncrement.Where(tables => tables.Key.Equals(tableName)).Select(tables => tables.Value).FirstOrDefault();

                for (int i = 0; i < oldTableSchema.Rows.Count; i++)
                {
                    if (!incrementIdColumnName.Trim().Equals(string.Empty))
                    {
                        if (!Convert.ToString(oldTableSchema.Rows[i]["ColumnName"]).Equals(incrementIdColumnName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // PatientID values are replaced with the new id from PatientIDs. A row
                            // whose old id has no mapping gets no value here, so its INSERT has
                            // one value fewer than columns and fails when run; the executor logs
                            // it.
                            if (Convert.ToString(oldTableSchema.Rows[i]["ColumnName"]).Equals(MilaBex.Core.Enums.ColumnName.PatientID.ToString(), StringComparison.InvariantCultureIgnoreCase))
                            {
                                if (PatientIDs.ContainsKey(Convert.ToInt32(dr[i])))
                                {
                                    int PatientID = PatientIDs[Convert.ToInt32(dr[i])];
                                    queryValues.Append(PatientID + ",");
                                }
                            }
                            else
                            {
                                if (Convert.ToString(oldTableSchema.Rows[i]["ColumnName"]).Equals(MilaBex.Core.Enums.ColumnName.DeviceClassDurationSettingId.ToString(), StringComparison.InvariantCultureIgnoreCase))
                                    continue;
                                // Text is quoted with single quotes doubled; for example O'Neil
                                // becomes 'O''Neil'.
                                if (Convert.ToString(oldTableSchema.Rows[i]["DataType"]).Equals("String", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    queryValues.Append("'" + Convert.ToString(dr[i]).Replace("'", "''") + "',");
                                }
                                else if (Convert.ToString(oldTableSchema.Rows[i]["DataType"]).Equals("DateTime", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    // An empty date becomes Null; any other date is quoted in
                                    // cultureInfo's format.
                                    if (Convert.ToString(dr[i]).Trim() == "")
                                        queryValues.Append("Null,");
                                    else
                                        queryValues.Append("'" + Convert.ToDateTime(dr[i]).ToString(cultureInfo) + "',");
                                }
                                else if (Convert.ToString(oldTableSchema.Rows[i]["DataType"]).Equals("Decimal", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    // Decimals are quoted in cultureInfo's format and empty values
                                    // become 0. For example 5.5 becomes '5,5' under a culture that
                                    // uses a comma separator.
                                    if (!string.IsNullOrEmpty(Convert.ToString(dr[i])))
                                        queryValues.Append("'" + Convert.ToDecimal(dr[i]).ToString(cultureInfo) + "',");
                                    else                                   
                                        queryValues.Append("0,");
                                }
                                else if (Convert.ToString(oldTableSchema.Rows[i]["DataType"]).Equals("Double", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    if (!string.IsNullOrEmpty(Convert.ToString(dr[i])))
                                        queryValues.Append("'" + Convert.ToDouble(dr[i]).ToString(cultureInfo) + "',");
                                    else
                                        queryValues.Append("0,");
                                }
                                else if (Convert.ToString(oldTableSchema.Rows[i]["DataType"]).Equals("Byte[]", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    // Binary data adds no value to the statement; it goes into
                                    // imgs under the row's PatientID column, so the table must
                                    // have that column. Dictionary.Add throws if the same id
                                    // appears twice.
                                    byte[] ImagesDat = dr[i] == DBNull.Value ? (byte[])null : (byte[])dr[i];
                                    imgs.Add(Convert.ToInt32(dr["PatientID"]), ImagesDat);
                                }
                                else
                                {
                                    // Every other type is written as its plain text, with blanks
                                    // written as 0.
                                    if (Convert.ToString(dr[i]).Trim() == "")
                                        queryValues.Append("0,");
                                    else
                                        queryValues.Append(dr[i] + ",");
                                }
                            }
                        }
                        else
                        {
                            // The skipped auto-number of a Patient row is kept as oldId, which
                            // buildInsertQuery maps to the new id.
                            if (tableName.Equals(MilaBex.Core.Enums.tableName.Patient.ToString(), StringComparison.InvariantCultureIgnoreCase))
                                oldId = Convert.ToInt32(dr[i]);
                        }
                    }
                }

                // The trailing comma becomes the closing parenthesis. For example "'Ann',32,"
                // becomes "'Ann',32)".
                if (queryValues.ToString().EndsWith(","))
                {
                    string query = queryValues.ToString().Substring(0, queryValues.ToString().Length - 1) + ")";
                    queryValues.Clear();
                    queryValues.Append(query);
                }
                return queryValues.ToString();
            }
            catch (Exception ex)
            {
                errorOccur = true;
                File.AppendAllText(currentPath + @"Data Migration.txt", ex.ToString() + Environment.NewLine);
                return null;
            }
        }

        /// <summary>
        /// Runs one statement on the given connection and returns the rows affected. Any exception
        /// is logged and 0 is returned, which is how buildInsertQuery tells that a Patient insert
        /// failed.
        /// </summary>
        public int ExecuteNonQueryWithConnectionString(string strQuery, OleDbConnection oleDbConnection)
        {
            OleDbCommand cmd = new OleDbCommand(strQuery);
            try
            {
                cmd.Connection = oleDbConnection;
                cmd.CommandText = strQuery;
                cmd.CommandType = CommandType.Text;
                return cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                File.AppendAllText(currentPath + @"Data Migration.txt", ex.ToString() + Environment.NewLine);
                return 0;
            }
        }

        /// <summary>
        /// Runs the statements one by one without a transaction. If one throws, it is logged, the
        /// others still run, and the method returns the count that succeeded.
        /// </summary>
        public int ExecuteNonQueryWithConnectionString(List<string> strQuery, OleDbConnection oleDbConnection)
        {
            // One command object is reused; each pass sets its text again before executing.
            OleDbCommand cmd = new OleDbCommand();

            int counter = 0;
            for (int i = 0; i < strQuery.Count; i++)
            {
                try
                {
                    cmd.Connection = oleDbConnection;
                    cmd.CommandText = strQuery[i];
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();
                    counter++;
                }
                catch (Exception ex)
                {
                    File.AppendAllText(currentPath + @"Data Migration.txt", ex.ToString() + Environment.NewLine);
                }
            }
            return counter;
        }

        /// <summary>
        /// Runs a query and returns the first result table, or null after logging on failure.
        /// </summary>
        public DataTable ExecuteQueryWithConnectionString(string strQuery, OleDbConnection oleDbConnection)
        {
            OleDbCommand cmd = new OleDbCommand(strQuery);
            try
            {
                cmd.Connection = oleDbConnection;
                cmd.CommandText = strQuery;
                cmd.CommandType = CommandType.Text;
                OleDbDataAdapter sda = new OleDbDataAdapter(cmd);
                DataSet ds = new DataSet();
                // Fill opens the connection if it is closed and closes it again afterwards, which
                // is how the unopened oleDbOldConnection can still be read.
                sda.Fill(ds);
                return ds.Tables[0];
            }
            catch (Exception ex)
            {
                File.AppendAllText(currentPath + @"Data Migration.txt", ex.ToString() + Environment.NewLine);
                return null;
            }
        }

        /// <summary>
        /// Creates both connections but opens only the one to the working copy; calling it again
        /// replaces both objects with new ones.
        /// </summary>
        private void openConnection()
        {
            oleDbOldConnection = new OleDbConnection();
            oleDbOldConnection.ConnectionString = oldConnectionString;

            oleDbNewConnection = new OleDbConnection();
            oleDbNewConnection.ConnectionString = newConnectionString;
            oleDbNewConnection.Open();
        }

        /// <summary>
        /// Only the working-copy connection is closed, since the old one is never left open.
        /// Closing an already closed connection does nothing, so this can be called more than once.
        /// </summary>
        private void closeConnection()
        {
            if (oleDbNewConnection != null)
                oleDbNewConnection.Close();
        }

        /// <summary>
        /// Deletes the old database file, then its folder only if the folder is left with no files
        /// and no subfolders.
        /// </summary>
        public void RemoveDatabaseFolder(string DatabaseFolderPath)
        {
            try
            {
                if (File.Exists(DatabaseFolderPath))
                    File.Delete(DatabaseFolderPath);

                // For example, "X:\Old\Evmeria.mdb" leaves the folder "X:\Old".
                DatabaseFolderPath = DatabaseFolderPath.Replace(@"\Evmeria.mdb", "");
                string[] files = Directory.GetFiles(DatabaseFolderPath);
                string[] directories = Directory.GetDirectories(DatabaseFolderPath);

                if (files.Length == 0 && directories.Length == 0)
                    Directory.Delete(DatabaseFolderPath);

            }
            catch (Exception ex)
            {
                File.AppendAllText(currentPath + @"Data Migration.txt", ex.ToString() + Environment.NewLine);
            }
        }

        /// <summary>
        /// Rebuilt on every call. Of the twelve tables listed in SetChildTables, every one has an
        /// entry here, so their inserts always leave out an auto-number column.
        /// </summary>
        public void AutoIncrementDictionary()
        {
            autoIncrement = new Dictionary<string, string>();
            autoIncrement.Add(MilaBex.Core.Enums.tableName.Settings.ToString(), "SettingID");
            autoIncrement.Add(MilaBex.Core.Enums.tableName.Patient.ToString(), "PatientID");
            autoIncrement.Add(MilaBex.Core.Enums.tableName.ScaleDeviceProfileInfo.ToString(), "ScaleDeviceProfileInfoId");
            autoIncrement.Add(MilaBex.Core.Enums.tableName.DeviceClassDurationSettings.ToString(), "DeviceClassDurationSettingId");
            autoIncrement.Add(MilaBex.Core.Enums.tableName.Measurements.ToString(), "MeasurementID");
            autoIncrement.Add(MilaBex.Core.Enums.tableName.GlucoseMeasurement.ToString(), "GlucoseMeasurementID");
            autoIncrement.Add(MilaBex.Core.Enums.tableName.ScaleMeasurement.ToString(), "ScaleMeasurementID");
            autoIncrement.Add(MilaBex.Core.Enums.tableName.GlucoseSettings.ToString(), "GlucoseSettingId");
            autoIncrement.Add(MilaBex.Core.Enums.tableName.UserDevices.ToString(), "UserDeviceID");
            autoIncrement.Add(MilaBex.Core.Enums.tableName.UsersInRole.ToString(), "UserInRoleId");
            autoIncrement.Add(MilaBex.Core.Enums.tableName.UserTargetWeight.ToString(), "TargetWeightId");            
            autoIncrement.Add(MilaBex.Core.Enums.tableName.UserWHRManagement.ToString(), "UserWHRId");
        }

        /// <summary>
        /// Compacts the database at path into a Compact subfolder beside newDatabasePath and copies
        /// the compacted file back over path. It has no catch, so any failure propagates to
        /// ExportAccessData and ends the run.
        /// </summary>
        public void ComapctDatabase(string path)
        {
            if (File.Exists(newDatabasePath.Replace(@"\Evmeria.mdb", "")))
                File.Delete(newDatabasePath.Replace(@"\Evmeria.mdb", ""));

            // The compacted output is always written under the folder of newDatabasePath, whatever
            // folder path is in.
            if (!Directory.Exists(newDatabasePath.Replace(@"\Evmeria.mdb", "") + @"\Compact"))
                Directory.CreateDirectory(newDatabasePath.Replace(@"\Evmeria.mdb", "") + @"\Compact");

            JetEngine compactDb = null;
            // The JRO JetEngine COM object is created from its class id and performs the
            // compaction.
            compactDb = (JetEngine)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("DE88C160-FF2C-11D1-BB6F-00C04FAE22DA")));
            string targetCompact = newDatabasePath.Replace(@"\Evmeria.mdb", "") + @"\Compact\Evmeria.mdb";

            string sourceConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + path + ";Persist Security Info=True; Jet OLEDB:Database Password=" + DataMigrationDefaultValues.password + ";";
            string targetConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + targetCompact + ";Jet OLEDB:Engine Type=5;Jet OLEDB:Database Password=" + DataMigrationDefaultValues.password + ";";

            // The source and target connection strings use the same password, so the compacted
            // file opens with the same connection strings as before.
            compactDb.CompactDatabase(sourceConnectionString, targetConnectionString);
            // Overwriting path means later connections to it see the compacted file.
            File.Copy(targetCompact, path,true);
        }

        /// <summary>
        /// Deletes every row from each listed table on a connection that it opens and closes
        /// itself. A failing DELETE is logged and the remaining tables are still emptied.
        /// </summary>
        public void DeleteDataAndCompactDatabase(DataTable dt)
        {
            openConnection();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                StringBuilder queryValues = new StringBuilder();
                queryValues.Append("Delete From "+ Convert.ToString(dt.Rows[i]["TABLE_NAME"]));
                ExecuteNonQueryWithConnectionString(queryValues.ToString(), oleDbNewConnection);
            }
            closeConnection();
        }

        /// <summary>
        /// Patients migrated with no online-storage value get 'None'. It runs on the shared
        /// connection, so openConnection must already have run.
        /// </summary>
        public void UpdateOnlineStorage()
        {
            StringBuilder queryUpdateOnlineStorage = new StringBuilder(); // Query To Update OnlineStorage to None From Null

            queryUpdateOnlineStorage.Append("Update " + MilaBex.Core.Enums.tableName.Patient.ToString() + " set OnlineStorageMedium = 'None' where OnlineStorageMedium Is null ");
            ExecuteNonQueryWithConnectionString(queryUpdateOnlineStorage.ToString(), oleDbNewConnection);
        }

    }
}
