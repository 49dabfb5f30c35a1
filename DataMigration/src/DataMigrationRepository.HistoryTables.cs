/*
 * Builds the value half of SQL INSERT statements that copy rows into history tables, and runs
 * those statements against the new database. BindInsertQueryValuesForHistoryTables turns one
 * DataRow into a comma-separated value list. It skips the table's auto-increment column and quotes
 * or formats each value by the column's data type. When asked, it replaces id columns with the ids
 * held in the field dictionaries. InsertDataIntoHistoryTablesFromMainTables puts the column text
 * and the value text together for each row. It runs patient rows one at a time with their image
 * bytes and sends all other rows as one batch. GetExistingDatabaseMetricFormat reads the unit
 * setting from the old database and falls back to Imperial.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Data.OleDb;
using System.Data;
using System.Windows.Forms;




namespace DataMigration
{
    public partial class DataMigrationRepository
    {
        /// <summary>
        /// Paths and connection strings shared by the methods of this class. The value builder
        /// reads only errorLogPath, and the insert method reads only newConnectionString.
        /// </summary>
        string oldApplicationPath = string.Empty;
        bool oldStressLevel = false;
        bool newStressLevel = false;
        bool oldUserLevel = false;
        bool newUserLevel = false;
        string newDatabasePath = string.Empty;
        string dataBasePath = string.Empty;
        string oldConnectionString = string.Empty;
        string newConnectionString = string.Empty;
        /// <summary>
        /// Each dictionary is keyed by an id value read from a source row. The value stored under
        /// that key is written into the INSERT text in place of the source id. The lookups only
        /// happen when BindInsertQueryValuesForHistoryTables is called with
        /// isInsertedFromMasterTables set to true.
        /// </summary>
        Dictionary<int, int> PatientIDs = new Dictionary<int, int>();
        Dictionary<int, int> MeasurementIDs = new Dictionary<int, int>();
        Dictionary<int, int> DeviceClassDurationSetting = new Dictionary<int, int>();
        Dictionary<int, int> GlucoseSettingIds = new Dictionary<int, int>();
        Dictionary<int, int> AsSettingIds = new Dictionary<int, int>();
        Dictionary<int, int> TemperatureSettingIds = new Dictionary<int, int>();
        Dictionary<int, int> scaleDeviceProfileInfoIds = new Dictionary<int, int>();
        Dictionary<int, int> userDevicesIds = new Dictionary<int, int>();
        Dictionary<int, int> userTargetWeightIds = new Dictionary<int, int>();
        Dictionary<int, int> userWHRManagementIds = new Dictionary<int, int>();
        Dictionary<int, int> measurmentMedicationRefIds = new Dictionary<int, int>();
        Dictionary<int, int> SynIDs = new Dictionary<int, int>();
        Dictionary<int, int> GlucoseMeasurementIDs = new Dictionary<int, int>();
        Dictionary<int, int> ScaleMeasurementIDs = new Dictionary<int, int>();
        Dictionary<int, int> asMasterIDs = new Dictionary<int, int>();
        Dictionary<int, int> MedicationIDs = new Dictionary<int, int>();
        Dictionary<int, int> asMeasurementDetailID = new Dictionary<int, int>();
        Dictionary<int, int> userSyncSettingIDs = new Dictionary<int, int>();
        Dictionary<int, int> SleepMeasurementIDs = new Dictionary<int, int>();
        Dictionary<int, int> SleepMeasurementDetailIDs = new Dictionary<int, int>();
        Dictionary<int, int> PulseOximeterMeasurementIDs = new Dictionary<int, int>();
        Dictionary<int, int> PulseOximeterMeasurementDetailIDs = new Dictionary<int, int>();
        Dictionary<int, int> PulseMeasurementIDs = new Dictionary<int, int>();
        Dictionary<int, int> TemperatureMeasurementIDs = new Dictionary<int, int>();
        Dictionary<int, int> DiaryFilterIDs = new Dictionary<int, int>();
        Dictionary<int, int> UserMedicationIDs = new Dictionary<int, int>();
        Dictionary<int, int> MedicationTakenIDs = new Dictionary<int, int>();
        Dictionary<int, int> UserProfilePictureIds = new Dictionary<int, int>();
        /// <summary>
        /// Holds the bytes of the last Byte[] column seen by the value builder. The patient-table
        /// insert reads this field after each row's values are built, so it must be read before the
        /// next row is bound.
        /// </summary>
        Byte[] LocalProfileImage = null;
        int oldId = 0, newId = 0;
        bool isExistsDeviceClassDurationSettings = false;
        bool isExistsGlucoseSettings = false;
        bool isExistsAsSettings = false;
        bool isExistsTemperatureSettings = false;
        bool isExistsUserProfilePicture = false;
        bool isSyncRecordHistory = false;
        /// <summary>
        /// Set to true when building a value list throws, so callers can see afterwards that some
        /// row failed.
        /// </summary>
        bool errorOccur = false;
        /// <summary>
        /// Folder handed to the error logger together with the file name "Data Migration.txt".
        /// </summary>
        string errorLogPath = string.Empty;

        /// <summary>
        /// Returns the value list for one row: one entry per schema column except the
        /// auto-increment column. An optional GUID and an optional UTC timestamp are appended, and
        /// the trailing comma is replaced by ")". No opening parenthesis is added here.
        /// isRecordIdentifier and isGlobalTime, when false, add those two extra values.
        /// isInsertedFromMasterTables turns on id remapping. On any exception it returns null.
        /// </summary>
        public string BindInsertQueryValuesForHistoryTables(DataTable oldTableSchema, string tableName, DataRow dr, bool isRecordIdentifier, bool isGlobalTime, bool isInsertedFromMasterTables)
        {

            StringBuilder sbQueryValues;
            try
            {
                sbQueryValues = new StringBuilder();

                // Looks up the auto-increment column name registered for tableName. When there is
                // no entry, x is null, the loop's condition fails for every column, and nothing is
                // appended, so the method returns an empty string.
                var x = autoIncrement.Where(tables => tables.Key.Equals(tableName)).Select(tables => tables.Value).FirstOrDefault();

                // The index i is used for both oldTableSchema.Rows and dr, so the schema rows must
                // list columns in the same order as the row's fields.
                for (int i = 0; i < oldTableSchema.Rows.Count; i++)
                {
                    // The auto-increment column is the only column left out of the value list.
                    if (x != null && !x.Equals(Convert.ToString(oldTableSchema.Rows[i]["ColumnName"])))
                    {
                        // Every remapping branch first checks isInsertedFromMasterTables, and
                        // column names are compared case-insensitively against the enum member
                        // names. When the flag is false, all these branches are passed over and
                        // the value is written by data type further down.
                        if (isInsertedFromMasterTables && Convert.ToString(oldTableSchema.Rows[i]["ColumnName"]).Equals(Enums1.ColumnName.PatientID.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (!String.IsNullOrWhiteSpace(Convert.ToString(dr[i])))
                            {
                                // A PatientID that has no entry keeps its source value, unlike the
                                // other remapped ids. For example, with PatientIDs {7→42}, the
                                // value 7 writes "42," and the value 9 writes "9,".
                                if (PatientIDs.ContainsKey(Convert.ToInt32(dr[i])))
                                {
                                    sbQueryValues.Append(PatientIDs[Convert.ToInt32(dr[i])] + ",");
                                }
                                else
                                    sbQueryValues.Append(Convert.ToInt32(dr[i]) + ",");
                            }
                            else
                            {
                                sbQueryValues.Append("Null,");
                            }
                        }

                        else if (isInsertedFromMasterTables && Convert.ToString(oldTableSchema.Rows[i]["ColumnName"]).Equals(Enums1.ColumnName.MeasurementID.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (!String.IsNullOrWhiteSpace(Convert.ToString(dr[i])))
                            {
                                // A MeasurementID with no entry in the map is written as Null
                                // instead of keeping the source id. A blank value is also written
                                // as Null.
                                if (MeasurementIDs.ContainsKey(Convert.ToInt32(dr[i])))
                                {
                                    sbQueryValues.Append(MeasurementIDs[Convert.ToInt32(dr[i])] + ",");
                                }
                                else
                                    sbQueryValues.Append("Null,");
                            }
                            else
                            {
                                sbQueryValues.Append("Null,");
                            }
                        }
                        else if (isInsertedFromMasterTables && Convert.ToString(oldTableSchema.Rows[i]["ColumnName"]).Equals(Enums1.ColumnName.GlucoseMeasurementID.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (!String.IsNullOrWhiteSpace(Convert.ToString(dr[i])))
                            {
                                // Same pattern as MeasurementID: the mapped id if found, otherwise
                                // Null.
                                if (GlucoseMeasurementIDs.ContainsKey(Convert.ToInt32(dr[i])))
                                {
                                    sbQueryValues.Append(GlucoseMeasurementIDs[Convert.ToInt32(dr[i])] + ",");
                                }
                                else
                                    sbQueryValues.Append("Null,");
                            }
                            else
                            {
                                sbQueryValues.Append("Null,");
                            }
                        }
                        else if (isInsertedFromMasterTables && Convert.ToString(oldTableSchema.Rows[i]["ColumnName"]).Equals(Enums1.ColumnName.ScaleMeasurementID.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (!String.IsNullOrWhiteSpace(Convert.ToString(dr[i])))
                            {
                                if (ScaleMeasurementIDs.ContainsKey(Convert.ToInt32(dr[i])))
                                {
                                    sbQueryValues.Append(ScaleMeasurementIDs[Convert.ToInt32(dr[i])] + ",");
                                }
                                else
                                    sbQueryValues.Append("Null,");
                            }
                            else
                            {
                                sbQueryValues.Append("Null,");
                            }
                        }
                        else if (isInsertedFromMasterTables && Convert.ToString(oldTableSchema.Rows[i]["ColumnName"]).Equals(Enums1.ColumnName.MedicationId.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (!String.IsNullOrWhiteSpace(Convert.ToString(dr[i])))
                            {
                                if (MedicationIDs.ContainsKey(Convert.ToInt32(dr[i])))
                                {
                                    sbQueryValues.Append(MedicationIDs[Convert.ToInt32(dr[i])] + ",");
                                }
                                else
                                    sbQueryValues.Append("Null,");
                            }
                            else
                            {
                                sbQueryValues.Append("Null,");
                            }
                        }
                        else if (isInsertedFromMasterTables && Convert.ToString(oldTableSchema.Rows[i]["ColumnName"]).Equals(Enums1.ColumnName.ASMeasurementDetailID.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (!String.IsNullOrWhiteSpace(Convert.ToString(dr[i])))
                            {
                                // An ASMeasurementDetailID column is looked up in
                                // asMeasurementDetailID, while ASMeasurementID below uses
                                // asMasterIDs.
                                if (asMeasurementDetailID.ContainsKey(Convert.ToInt32(dr[i])))
                                {
                                    sbQueryValues.Append(asMeasurementDetailID[Convert.ToInt32(dr[i])] + ",");
                                }
                                else
                                    sbQueryValues.Append("Null,");
                            }
                            else
                            {
                                sbQueryValues.Append("Null,");
                            }
                        }
                        else if (isInsertedFromMasterTables && Convert.ToString(oldTableSchema.Rows[i]["ColumnName"]).Equals(Enums1.ColumnName.ASMeasurementID.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (!String.IsNullOrWhiteSpace(Convert.ToString(dr[i])))
                            {
                                if (asMasterIDs.ContainsKey(Convert.ToInt32(dr[i])))
                                {
                                    sbQueryValues.Append(asMasterIDs[Convert.ToInt32(dr[i])] + ",");
                                }
                                else
                                    sbQueryValues.Append("Null,");
                            }
                            else
                            {
                                sbQueryValues.Append("Null,");
                            }
                        }
                        else if (isInsertedFromMasterTables && Convert.ToString(oldTableSchema.Rows[i]["ColumnName"]).Equals(Enums1.ColumnName.SleepMasterId.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (!String.IsNullOrWhiteSpace(Convert.ToString(dr[i])))
                            {
                                // A column named SleepMasterId is remapped through
                                // SleepMeasurementIDs, and SleepDetailId below goes through
                                // SleepMeasurementDetailIDs.
                                if (SleepMeasurementIDs.ContainsKey(Convert.ToInt32(dr[i])))
                                {
                                    sbQueryValues.Append(SleepMeasurementIDs[Convert.ToInt32(dr[i])] + ",");
                                }
                                else
                                    sbQueryValues.Append("Null,");
                            }
                            else
                            {
                                sbQueryValues.Append("Null,");
                            }
                        }
                        else if (isInsertedFromMasterTables && Convert.ToString(oldTableSchema.Rows[i]["ColumnName"]).Equals(Enums1.ColumnName.SleepDetailId.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (!String.IsNullOrWhiteSpace(Convert.ToString(dr[i])))
                            {
                                if (SleepMeasurementDetailIDs.ContainsKey(Convert.ToInt32(dr[i])))
                                {
                                    sbQueryValues.Append(SleepMeasurementDetailIDs[Convert.ToInt32(dr[i])] + ",");
                                }
                                else
                                    sbQueryValues.Append("Null,");
                            }
                            else
                            {
                                sbQueryValues.Append("Null,");
                            }
                        }
                        else if (isInsertedFromMasterTables && Convert.ToString(oldTableSchema.Rows[i]["ColumnName"]).Equals(Enums1.ColumnName.POMeasurementID.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (!String.IsNullOrWhiteSpace(Convert.ToString(dr[i])))
                            {
                                // A POMeasurementID column is remapped through
                                // PulseOximeterMeasurementIDs, with Null for unknown or blank
                                // values.
                                if (PulseOximeterMeasurementIDs.ContainsKey(Convert.ToInt32(dr[i])))
                                {
                                    sbQueryValues.Append(PulseOximeterMeasurementIDs[Convert.ToInt32(dr[i])] + ",");
                                }
                                else
                                    sbQueryValues.Append("Null,");
                            }
                            else
                            {
                                sbQueryValues.Append("Null,");
                            }
                        }
                        else if (isInsertedFromMasterTables && Convert.ToString(oldTableSchema.Rows[i]["ColumnName"]).Equals(Enums1.ColumnName.POMeasurementID.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (!String.IsNullOrWhiteSpace(Convert.ToString(dr[i])))
                            {
                                if (PulseOximeterMeasurementDetailIDs.ContainsKey(Convert.ToInt32(dr[i])))
                                {
                                    sbQueryValues.Append(PulseOximeterMeasurementDetailIDs[Convert.ToInt32(dr[i])] + ",");
                                }
                                else
                                    sbQueryValues.Append("Null,");
                            }
                            else
                            {
                                sbQueryValues.Append("Null,");
                            }
                        }
                        else if (isInsertedFromMasterTables && Convert.ToString(oldTableSchema.Rows[i]["ColumnName"]).Equals(Enums1.ColumnName.PulseMeasurementID.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (!String.IsNullOrWhiteSpace(Convert.ToString(dr[i])))
                            {
                                if (PulseMeasurementIDs.ContainsKey(Convert.ToInt32(dr[i])))
                                {
                                    sbQueryValues.Append(PulseMeasurementIDs[Convert.ToInt32(dr[i])] + ",");
                                }
                                else
                                    sbQueryValues.Append("Null,");
                            }
                            else
                            {
                                sbQueryValues.Append("Null,");
                            }
                        }
                        else if (isInsertedFromMasterTables && Convert.ToString(oldTableSchema.Rows[i]["ColumnName"]).Equals(Enums1.ColumnName.TemperatureMeasurementID.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (!String.IsNullOrWhiteSpace(Convert.ToString(dr[i])))
                            {
                                if (TemperatureMeasurementIDs.ContainsKey(Convert.ToInt32(dr[i])))
                                {
                                    sbQueryValues.Append(TemperatureMeasurementIDs[Convert.ToInt32(dr[i])] + ",");
                                }
                                else
                                    sbQueryValues.Append("Null,");
                            }
                            else
                            {
                                sbQueryValues.Append("Null,");
                            }
                        }
                        else if (isInsertedFromMasterTables && Convert.ToString(oldTableSchema.Rows[i]["ColumnName"]).Equals(Enums1.ColumnName.ID.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (!String.IsNullOrWhiteSpace(Convert.ToString(dr[i])))
                            {
                                // A column named ID is remapped through DiaryFilterIDs, since this
                                // is the first branch that matches the ID name.
                                if (DiaryFilterIDs.ContainsKey(Convert.ToInt32(dr[i])))
                                {
                                    sbQueryValues.Append(DiaryFilterIDs[Convert.ToInt32(dr[i])] + ",");
                                }
                                else
                                    sbQueryValues.Append("Null,");
                            }
                            else
                            {
                                sbQueryValues.Append("Null,");
                            }
                        }

                        else if (isInsertedFromMasterTables && Convert.ToString(oldTableSchema.Rows[i]["ColumnName"]).Equals(Enums1.ColumnName.ID.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (!String.IsNullOrWhiteSpace(Convert.ToString(dr[i])))
                            {
                                if (UserMedicationIDs.ContainsKey(Convert.ToInt32(dr[i])))
                                {
                                    sbQueryValues.Append(UserMedicationIDs[Convert.ToInt32(dr[i])] + ",");
                                }
                                else
                                    sbQueryValues.Append("Null,");
                            }
                            else
                            {
                                sbQueryValues.Append("Null,");
                            }
                        }

                        else if (isInsertedFromMasterTables && Convert.ToString(oldTableSchema.Rows[i]["ColumnName"]).Equals(Enums1.ColumnName.DeviceClassDurationSettingId.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            // For the setting and profile id columns from here on, a value found
                            // in its dictionary is written as the new id. A blank value is written
                            // as Null.
                            if (!String.IsNullOrWhiteSpace(Convert.ToString(dr[i])))
                            {
                                if (DeviceClassDurationSetting.ContainsKey(Convert.ToInt32(dr[i])))
                                {
                                    sbQueryValues.Append(DeviceClassDurationSetting[Convert.ToInt32(dr[i])] + ",");
                                }
                            }
                            else
                                sbQueryValues.Append("Null,");
                        }
                        else if (isInsertedFromMasterTables && Convert.ToString(oldTableSchema.Rows[i]["ColumnName"]).Equals(Enums1.ColumnName.GlucoseSettingId.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (!String.IsNullOrWhiteSpace(Convert.ToString(dr[i])))
                            {
                                if (GlucoseSettingIds.ContainsKey(Convert.ToInt32(dr[i])))
                                {
                                    sbQueryValues.Append(GlucoseSettingIds[Convert.ToInt32(dr[i])] + ",");
                                }
                            }
                            else
                                sbQueryValues.Append("Null,");
                        }
                        else if (isInsertedFromMasterTables && Convert.ToString(oldTableSchema.Rows[i]["ColumnName"]).Equals(Enums1.ColumnName.ASSettingsID.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (!String.IsNullOrWhiteSpace(Convert.ToString(dr[i])))
                            {
                                if (AsSettingIds.ContainsKey(Convert.ToInt32(dr[i])))
                                {
                                    sbQueryValues.Append(AsSettingIds[Convert.ToInt32(dr[i])] + ",");
                                }
                            }
                            else
                                sbQueryValues.Append("Null,");
                        }
                        else if (isInsertedFromMasterTables && Convert.ToString(oldTableSchema.Rows[i]["ColumnName"]).Equals(Enums1.ColumnName.TemperatureSettingsID.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (!String.IsNullOrWhiteSpace(Convert.ToString(dr[i])))
                            {
                                if (TemperatureSettingIds.ContainsKey(Convert.ToInt32(dr[i])))
                                {
                                    sbQueryValues.Append(TemperatureSettingIds[Convert.ToInt32(dr[i])] + ",");
                                }
                            }
                            else
                                sbQueryValues.Append("Null,");
                        }
                        else if (isInsertedFromMasterTables && Convert.ToString(oldTableSchema.Rows[i]["ColumnName"]).Equals(Enums1.ColumnName.UserProfilePictureId.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (!String.IsNullOrWhiteSpace(Convert.ToString(dr[i])))
                            {
                                if (UserProfilePictureIds.ContainsKey(Convert.ToInt32(dr[i])))
                                {
                                    sbQueryValues.Append(UserProfilePictureIds[Convert.ToInt32(dr[i])] + ",");
                                }
                            }
                            else
                                sbQueryValues.Append("Null,");
                        }
                        else if (isInsertedFromMasterTables && Convert.ToString(oldTableSchema.Rows[i]["ColumnName"]).Equals(Enums1.ColumnName.ScaleDeviceProfileInfoId.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (!String.IsNullOrWhiteSpace(Convert.ToString(dr[i])))
                            {
                                if (scaleDeviceProfileInfoIds.ContainsKey(Convert.ToInt32(dr[i])))
                                {
                                    sbQueryValues.Append(scaleDeviceProfileInfoIds[Convert.ToInt32(dr[i])] + ",");
                                }
                            }
                            else
                                sbQueryValues.Append("Null,");
                        }
                        else if (isInsertedFromMasterTables && Convert.ToString(oldTableSchema.Rows[i]["ColumnName"]).Equals(Enums1.ColumnName.UserDeviceID.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (!String.IsNullOrWhiteSpace(Convert.ToString(dr[i])))
                            {
                                if (userDevicesIds.ContainsKey(Convert.ToInt32(dr[i])))
                                {
                                    sbQueryValues.Append(userDevicesIds[Convert.ToInt32(dr[i])] + ",");
                                }
                            }
                            else
                                sbQueryValues.Append("Null,");
                        }
                        else if (isInsertedFromMasterTables && Convert.ToString(oldTableSchema.Rows[i]["ColumnName"]).Equals(Enums1.ColumnName.TargetWeightId.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (!String.IsNullOrWhiteSpace(Convert.ToString(dr[i])))
                            {
                                if (userTargetWeightIds.ContainsKey(Convert.ToInt32(dr[i])))
                                {
                                    sbQueryValues.Append(userTargetWeightIds[Convert.ToInt32(dr[i])] + ",");
                                }
                            }
                            else
                                sbQueryValues.Append("Null,");
                        }
                        else if (isInsertedFromMasterTables && Convert.ToString(oldTableSchema.Rows[i]["ColumnName"]).Equals(Enums1.ColumnName.UserWHRId.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (!String.IsNullOrWhiteSpace(Convert.ToString(dr[i])))
                            {
                                if (userWHRManagementIds.ContainsKey(Convert.ToInt32(dr[i])))
                                {
                                    sbQueryValues.Append(userWHRManagementIds[Convert.ToInt32(dr[i])] + ",");
                                }
                            }
                            else
                                sbQueryValues.Append("Null,");
                        }
                        else if (isInsertedFromMasterTables && Convert.ToString(oldTableSchema.Rows[i]["ColumnName"]).Equals(Enums1.ColumnName.MeasurementMedicationId.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (!String.IsNullOrWhiteSpace(Convert.ToString(dr[i])))
                            {
                                if (measurmentMedicationRefIds.ContainsKey(Convert.ToInt32(dr[i])))
                                {
                                    sbQueryValues.Append(measurmentMedicationRefIds[Convert.ToInt32(dr[i])] + ",");
                                }
                            }
                            else
                                sbQueryValues.Append("Null,");
                        }
                        else if (Convert.ToString(oldTableSchema.Rows[i]["DataType"]).Equals("String", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Text is wrapped in single quotes, with each embedded quote doubled.
                            // For example, O'Brien is written as 'O''Brien',. A null value becomes
                            // '' because Convert.ToString returns an empty string.
                            sbQueryValues.Append("'" + Convert.ToString(dr[i]).Replace("'", "''") + "',");

                        }
                        else if (Convert.ToString(oldTableSchema.Rows[i]["DataType"]).Equals("DateTime", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // A blank date is written as Null. Any other date is quoted and
                            // formatted with the cultureInfo field, so the target must parse that
                            // culture's date format.
                            if ((Convert.ToString(dr[i])).Trim() == "")
                                sbQueryValues.Append("Null,");
                            else
                                sbQueryValues.Append("'" + (Convert.ToDateTime(dr[i])).ToString(cultureInfo) + "',");
                        }
                        else if (Convert.ToString(oldTableSchema.Rows[i]["DataType"]).Equals("Decimal", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // A decimal is formatted with cultureInfo and quoted, for example
                            // '2.5' under a culture that uses a point. An empty value is written
                            // as an unquoted 0, not as Null.
                            if (!string.IsNullOrEmpty(Convert.ToString(dr[i])))
                                sbQueryValues.Append("'" + Convert.ToDecimal(dr[i]).ToString(cultureInfo) + "',");
                            else
                                sbQueryValues.Append("0,");
                        }
                        else if (Convert.ToString(oldTableSchema.Rows[i]["DataType"]).Equals("Double", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Doubles follow the same rule as decimals: quoted, formatted with
                            // cultureInfo, and 0 when empty.
                            if (!string.IsNullOrEmpty(Convert.ToString(dr[i])))
                                sbQueryValues.Append("'" + Convert.ToDouble(dr[i]).ToString(cultureInfo) + "',");
                            else
                                sbQueryValues.Append("0,");
                        }
                        else if (Convert.ToString(oldTableSchema.Rows[i]["DataType"]).Equals("Byte[]", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // The bytes are not put into the text. The list gets the @Pic
                            // placeholder, and the bytes stay in LocalProfileImage for the patient
                            // insert to pass as a parameter.
                            LocalProfileImage = (dr[i] == System.DBNull.Value) ? null : (Byte[])dr[i];
                            // With no image or a zero-length image, Null is written for this
                            // column, so the value list keeps one entry per column.
                            if (LocalProfileImage != null && LocalProfileImage.Length > 0)
                                sbQueryValues.Append("@Pic,");
                            else
                                sbQueryValues.Append("Null,");
                        }
                        else
                        {
                            // Every other type is written unquoted as the value's own ToString,
                            // for example 12 gives "12," and a bool gives "True,". A blank value
                            // becomes 0.
                            if ((Convert.ToString(dr[i])).Trim() == "")
                                sbQueryValues.Append("0,");
                            else
                                sbQueryValues.Append(dr[i] + ",");
                        }
                    }
                }

                // The tail is only added when at least one value was written, so an empty list is
                // returned unchanged.
                if (sbQueryValues.ToString().EndsWith(","))
                {
                    // A fresh GUID is added as an extra value only when the caller says the row
                    // has no record identifier of its own.
                    if (!isRecordIdentifier)
                        sbQueryValues.Append("'" + Guid.NewGuid() + "',");
                    // The current time, converted to UTC and formatted with cultureInfo, is added
                    // only when isGlobalTime is false.
                    if (!isGlobalTime)
                        sbQueryValues.Append("'" + DateTime.Now.ToUniversalTime().ToString(cultureInfo) + "',");

                    // Drops the last comma and closes the list. For example, "5,'abc'," becomes
                    // "5,'abc')".
                    string queryValues = sbQueryValues.ToString().Substring(0, sbQueryValues.ToString().Length - 1) + ")";
                    sbQueryValues.Clear();
                    sbQueryValues.Append(queryValues);
                }
                return sbQueryValues.ToString();
            }
            catch (Exception ex)
            {
                // The failure is logged and null is returned. A StringBuilder ignores an appended
                // null, so the caller's query would then hold only its column text.
                errorOccur = true;
                DataMigrationDefaultValues.ApplicationErrorLog(errorLogPath, "Data Migration.txt", ex);
                return null;
            }
        }

        /// <summary>
        /// Copies every row of oldTableName into newTableName within the new database. The column
        /// text is built once from the target schema, and the values are built from the source
        /// schema with no GUID, no timestamp and no id remapping. Ids are therefore copied
        /// unchanged.
        /// </summary>
        public void InsertDataIntoHistoryTablesFromMainTables(string oldTableName, string newTableName)
        {
            StringBuilder sbInsertIntoNewTableColumnNames = new StringBuilder();
            StringBuilder sbInsertIntoNewTableQuery = new StringBuilder();

            List<string> insertQuery = new List<string>();
            DataTable tableSchemaInfoNew = GetTableSchemaInfo(newConnectionString, newTableName);
            // Both schemas are read through newConnectionString, so the source table is looked up
            // in the new database too.
            DataTable tableSchemaInfoOld = GetTableSchemaInfo(newConnectionString, oldTableName);
            DataTable oldTableData = null;
            // The source rows are read through oleDbNewConnection, which matches the schema read
            // above.
            oldTableData = GetTableData(oleDbNewConnection, oldTableName);

            // Built once and reused as the prefix of every row's statement.
            sbInsertIntoNewTableColumnNames.Append(BindInsertQueryColumNames(tableSchemaInfoNew, newTableName, true, true));

            for (int j = 0; j < oldTableData.Rows.Count; j++)
            {
                // Cleared for each row so that each statement holds just the column prefix and
                // that row's values.
                sbInsertIntoNewTableQuery.Clear();
                sbInsertIntoNewTableQuery.Append(sbInsertIntoNewTableColumnNames);
                DataRow dr = oldTableData.NewRow();
                dr = oldTableData.Rows[j];
                // The true, true, false arguments skip the GUID and the timestamp and turn off id
                // remapping, so stored values are copied as they are.
                sbInsertIntoNewTableQuery.Append(BindInsertQueryValuesForHistoryTables(tableSchemaInfoOld, newTableName, dr, true, true, false));
                // Table names that contain "patient" in any case, for example "PatientHistory",
                // are run right away, row by row. This passes the image that the value builder
                // just left in LocalProfileImage, so each row gets its own picture.
                if (newTableName.ToLower().Contains("patient"))
                    ExecuteNonQueryWithConnectionStringForPatientTable(sbInsertIntoNewTableQuery.ToString(), oleDbNewConnection, LocalProfileImage);
                else
                    insertQuery.Add(sbInsertIntoNewTableQuery.ToString());
            }

            // All non-patient statements collected above are run together after the loop, through
            // the same connection.
            if(!newTableName.ToLower().Contains("patient"))
                ExecuteNonQueryWithConnectionString(insertQuery, oleDbNewConnection);
        }

        /// <summary>
        /// Returns the MetricFormat value from the first row of the old database's Settings table.
        /// It returns Imperial when there is no table, no row or a blank value, or when reading the
        /// row throws.
        /// </summary>
        public string GetExistingDatabaseMetricFormat()
        {
            // Opens the connections before the query. The old connection field of this instance is
            // then passed to a separate repository object that runs the query.
            openConnection();
            string selectQuery = "select * from Settings";
            DataTable dataTable = new DataTable();
            DataMigrationRepository dataMigrationRepo = new DataMigrationRepository();
            dataTable = dataMigrationRepo.ExecuteQueryWithConnectionString(selectQuery, oleDbOldConnection);

            try
            {
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    // Only the first Settings row is read. A value made of only spaces counts as
                    // empty, but a non-blank value is returned untrimmed.
                    if (!dataTable.Rows[0]["MetricFormat"].ToString().Trim().Equals(String.Empty))
                        return dataTable.Rows[0]["MetricFormat"].ToString();
                    else
                        return Enums1.Unit.Imperial.ToString();
                }
                else
                    return Enums1.Unit.Imperial.ToString();
            }
            catch(Exception)
            {
                // Any error while reading the row falls back to the same Imperial default.
                return Enums1.Unit.Imperial.ToString();
            }
        }

        /// <summary>
        /// Eighteen culture names, shared by every instance because the array is static.
        /// </summary>
        public static string[] supportedCulture = new[] { "en-US", "de-DE", "es-ES", "fr-FR", "it-IT", "nl-NL", "sv-SE", "pl-PL", "pt-PT", "el-GR", "da-DK", "sl-SI", "hu-HU", "ro-RO", "sk-SK", "fi-FI", "cs-CZ", "bg-BG" };

        /// <summary>
        /// Static and empty at start, so any value stored in it is seen by every instance.
        /// </summary>
        public static string VersionNr = string.Empty;
    }
}
