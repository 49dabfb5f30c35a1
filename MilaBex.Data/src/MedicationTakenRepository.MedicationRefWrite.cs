/*
 * Writes MeasurementMedicationRef rows, which link a patient's medication doses to a measurement
 * of one device kind, and soft-deletes them. Each write is built as one SQL string, with text
 * values quote-escaped by EscapeSqlLiteral and sent through the shared oConnectionClass field.
 * After each successful insert, the table's last-used identity counter is set from the row's
 * Source. Then the newest MeasurementMedicationId is read back, and, unless
 * GeneralDeclaration.IsSynchronization is set, a history row is written for it. The replace-style
 * methods first soft-delete the measurement's existing links, write their history, and only then
 * insert the new set.
 */
#region Namespaces
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
#endregion
namespace MilaBex.Data
{
    public partial class MedicationTakenRepository
    {
        #region Public Methods

        /// <summary>
        /// Insert into MeasurementMedicationRef
        /// </summary>
        /// <param name="measurementMedicationRefObj"></param>
        /// <returns>Returns the number of inserted rows</returns>
        public string InsertMeasurementMedicationRef(MeasurementMedicationRef measurementMedicationRefObj)
        {
            // Any exception is logged and turned into the string "Error occurred.", so callers
            // must compare the returned string rather than rely on an exception. Rows written
            // before the failure are not undone here.
            try
            {
                // The repository-wide connection field is replaced on every call, so later calls
                // in the same partial class that use oConnectionClass work on this new instance.
                oConnectionClass = new ConnectionClass();
                StringBuilder oStringBuilder = new StringBuilder();
                oStringBuilder.Append("INSERT INTO MeasurementMedicationRef");
                // There are sixteen columns and the values below must follow the same order.
                // BPMeasurementId is written into the MeasurementID column, and the nullable IDs
                // become the literal NULL when they have no value.
                oStringBuilder.Append("(MedicationId, GlucoseMeasurementId, MeasurementID,ScaleMeasurementID,ASMeasurementDetailID,POMeasurementID,PulseMeasurementID,PatientId, Dose, DoseUnit, HowOftenTaken, CreatedDate, RevisionCount,GlobalTime,IsDeleted,Source)");
                oStringBuilder.Append("VALUES(");

                oStringBuilder.Append(measurementMedicationRefObj.MedicationId.ToString() + ",");
                oStringBuilder.Append((measurementMedicationRefObj.GlucoseMeasurementId.HasValue ? measurementMedicationRefObj.GlucoseMeasurementId.Value.ToString() : "NULL") + ",");
                oStringBuilder.Append((measurementMedicationRefObj.BPMeasurementId.HasValue ? measurementMedicationRefObj.BPMeasurementId.Value.ToString() : "NULL") + ",");
                oStringBuilder.Append((measurementMedicationRefObj.ScaleMeasurementId.HasValue ? measurementMedicationRefObj.ScaleMeasurementId.Value.ToString() : "NULL") + ",");
                oStringBuilder.Append((measurementMedicationRefObj.ASMeasurementDetailId.HasValue ? measurementMedicationRefObj.ASMeasurementDetailId.Value.ToString() : "NULL") + ",");
                oStringBuilder.Append((measurementMedicationRefObj.POMeasurementID.HasValue ? measurementMedicationRefObj.POMeasurementID.Value.ToString() : "NULL") + ",");
                oStringBuilder.Append((measurementMedicationRefObj.PulseMeasurementID.HasValue ? measurementMedicationRefObj.PulseMeasurementID.Value.ToString() : "NULL") + ",");
                // PatientId is appended without quotes, so it is written as a numeric literal.
                oStringBuilder.Append(measurementMedicationRefObj.PatientId + ",");
                // Dose is quoted and formatted with the user machine culture, so its decimal
                // separator follows that culture.
                oStringBuilder.Append("'" + measurementMedicationRefObj.Dose.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                // EscapeSqlLiteral doubles single quotes and turns null into an empty string, so a
                // null DoseUnit is stored as ''.
                oStringBuilder.Append("'" + EscapeSqlLiteral(measurementMedicationRefObj.DoseUnit) + "',");
                oStringBuilder.Append("'" + EscapeSqlLiteral(measurementMedicationRefObj.HowOftenTaken) + "',");
                // CreatedDate uses local time and GlobalTime below uses UTC, both formatted with
                // the same culture, so the two values of one row differ by the machine's UTC
                // offset.
                oStringBuilder.Append("'" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                oStringBuilder.Append(measurementMedicationRefObj.RevisionCount.ToString() + ", ");
                oStringBuilder.Append("'" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                // New rows always start with IsDeleted = 0.
                oStringBuilder.Append("0,");
                oStringBuilder.Append("'" + EscapeSqlLiteral(measurementMedicationRefObj.Source) + "')");


                // Result is the affected-row count. The follow-up identity and history work only
                // runs when at least one row was inserted.
                int Result = oConnectionClass.ExecuteNonQuery(oStringBuilder.ToString());
                if (Result > 0)
                {
                    // Characters 14 to 19 of Source (offset 14, length 6) are parsed as the
                    // last-used identity for this patient and table. A Source shorter than 20
                    // characters, or one with non-digits there, throws and ends in the catch block
                    // after the row is already inserted.
                    new CommonRepository().UpdateLastUsedIdentity(measurementMedicationRefObj.PatientId, Convert.ToString(MedicationTableList.MeasurementMedicationRef), Convert.ToInt32(measurementMedicationRefObj.Source.Substring(14, 6)));

                    // The highest MeasurementMedicationId in the whole table is taken to be the
                    // row just inserted, and that ID is used to load it for the history entry.
                    string str = "select max(MeasurementMedicationId) as result from MeasurementMedicationRef";

                    DataTable dt = new DataTable();
                    dt = oConnectionClass.ExecuteQuery(str).Tables[0];
                    // FirstOrDefault gives 0 when the result table has no rows.
                    int medicationRefID = dt.AsEnumerable().Select(data => data.Field<int>("result")).FirstOrDefault();
                    // During synchronization no history rows are written, so only local edits
                    // produce history.
                    if (!GeneralDeclaration.IsSynchronization)
                        InsertMeasurementMedicationRefHistory(GetSelectedMedicinesByMedictationRefId(medicationRefID));
                }
                // On success this is the affected-row count from the single insert, usually "1",
                // returned as text.
                return Result.ToString();

            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return "Error occurred.";
            }
            finally
            {
            }
        }
        /// <summary>
        /// List overload of the insert above. Each item gets the same statement, identity update
        /// and history step, one database call per item. The return value counts only items whose
        /// insert affected a row.
        /// </summary>
        public string InsertMeasurementMedicationRef(List<MeasurementMedicationRef> lstmeasurementMedicationRef)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                List<string> lstStrSelect = new List<string>();
                int TotalRecords = 0;
                // An empty list runs no statements and returns "0".
                foreach (MeasurementMedicationRef measurementMedicationRefObj in lstmeasurementMedicationRef)
                {
                    StringBuilder oStringBuilder = new StringBuilder();
                    oStringBuilder.Append("INSERT INTO MeasurementMedicationRef");
                    // This column list and value order match the single-item overload.
                    // BPMeasurementId again lands in MeasurementID.
                    oStringBuilder.Append("(MedicationId, GlucoseMeasurementId, MeasurementID,ScaleMeasurementID,ASMeasurementDetailID, POMeasurementID, PulseMeasurementID, PatientId, Dose, DoseUnit, HowOftenTaken, CreatedDate,RevisionCount,GlobalTime, IsDeleted,Source)");
                    oStringBuilder.Append("VALUES(");

                    oStringBuilder.Append(measurementMedicationRefObj.MedicationId.ToString() + ",");
                    oStringBuilder.Append((measurementMedicationRefObj.GlucoseMeasurementId.HasValue ? measurementMedicationRefObj.GlucoseMeasurementId.Value.ToString() : "NULL") + ",");
                    oStringBuilder.Append((measurementMedicationRefObj.BPMeasurementId.HasValue ? measurementMedicationRefObj.BPMeasurementId.Value.ToString() : "NULL") + ",");
                    oStringBuilder.Append((measurementMedicationRefObj.ScaleMeasurementId.HasValue ? measurementMedicationRefObj.ScaleMeasurementId.Value.ToString() : "NULL") + ",");
                    oStringBuilder.Append((measurementMedicationRefObj.ASMeasurementDetailId.HasValue ? measurementMedicationRefObj.ASMeasurementDetailId.Value.ToString() : "NULL") + ",");
                    oStringBuilder.Append((measurementMedicationRefObj.POMeasurementID.HasValue ? measurementMedicationRefObj.POMeasurementID.Value.ToString() : "NULL") + ",");
                    oStringBuilder.Append((measurementMedicationRefObj.PulseMeasurementID.HasValue ? measurementMedicationRefObj.PulseMeasurementID.Value.ToString() : "NULL") + ",");
                    oStringBuilder.Append(measurementMedicationRefObj.PatientId + ",");
                    oStringBuilder.Append("'" + measurementMedicationRefObj.Dose.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                    oStringBuilder.Append("'" + EscapeSqlLiteral(measurementMedicationRefObj.DoseUnit) + "',");
                    oStringBuilder.Append("'" + EscapeSqlLiteral(measurementMedicationRefObj.HowOftenTaken) + "',");
                    oStringBuilder.Append("'" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                    oStringBuilder.Append(measurementMedicationRefObj.RevisionCount.ToString() + ", ");
                    oStringBuilder.Append("'" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                    oStringBuilder.Append("0,");
                    oStringBuilder.Append("'" + EscapeSqlLiteral(measurementMedicationRefObj.Source) + "')");


                    // Each item is sent on its own. A failure on the third item leaves the first
                    // two inserted and returns "Error occurred." instead of a count.
                    int Result = oConnectionClass.ExecuteNonQuery(oStringBuilder.ToString());
                    if (Result > 0)
                    {
                        new CommonRepository().UpdateLastUsedIdentity(measurementMedicationRefObj.PatientId, Convert.ToString(MedicationTableList.MeasurementMedicationRef), Convert.ToInt32(measurementMedicationRefObj.Source.Substring(14, 6)));
                        // TotalRecords grows only after the identity update succeeds, so an
                        // exception in that step leaves the row inserted but uncounted.
                        TotalRecords++;

                        string str = "select max(MeasurementMedicationId) as result from MeasurementMedicationRef";

                        DataTable dt = new DataTable();
                        dt = oConnectionClass.ExecuteQuery(str).Tables[0];
                        int medicationRefID=dt.AsEnumerable().Select(data => data.Field<int>("result")).FirstOrDefault();
                        if (!GeneralDeclaration.IsSynchronization)
                            InsertMeasurementMedicationRefHistory(GetSelectedMedicinesByMedictationRefId(medicationRefID));
                    }
                }
                // For example, three items that each insert one row return "3".
                return TotalRecords.ToString();

            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return "Error occurred.";
            }
            finally
            {
            }
        }
        /// <summary>
        /// Replaces the medication links of one measurement. The existing links are found by
        /// MeasurementID and currentTab, then soft-deleted, and each given item is inserted with
        /// currentTab choosing which measurement column gets MeasurementID. The item's own
        /// measurement IDs are ignored. MeasurementID defaults to 0.
        /// </summary>
        public string InsertSingleMeasurementMedicationRef(List<MeasurementMedicationRef> measurementMedicationRefObj,DeviceClassName currentTab, int MeasurementID=0)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                int TotalRecords = 0; MeasurementMedicationRef measurementMedicationRefDeleteObj;

                List<MeasurementMedicationRef> medListMeasurement = new List<MeasurementMedicationRef>();
                // The ID is passed as a string because SelectMedicationRefByMeasurementId also
                // takes comma-separated lists from the multiple-measurement method.
                medListMeasurement = SelectMedicationRefByMeasurementId(Convert.ToString(MeasurementID), currentTab);
                foreach (var item in medListMeasurement)
                {
                    measurementMedicationRefDeleteObj = new MeasurementMedicationRef();
                    measurementMedicationRefDeleteObj = item;                 

                    // UpdatedSource is rebuilt from the PC prefix, the release version, the
                    // current device and the row's existing Source before the soft delete.
                    measurementMedicationRefDeleteObj.UpdatedSource = GeneralMethods.UpdateSource(Convert.ToString(SoftwarePrefix.PC), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, measurementMedicationRefDeleteObj.Source);               

                    StringBuilder oStringBuilderDeleteQuery = new StringBuilder();
                    // The soft delete sets IsDeleted to 1, stamps UTC GlobalTime and increments
                    // Revision. It is matched only by MeasurementMedicationId, so exactly the rows
                    // found above are affected.
                    oStringBuilderDeleteQuery.Append("Update MeasurementMedicationRef SET IsDeleted = 1 ,UpdatedSource = '" + EscapeSqlLiteral(measurementMedicationRefDeleteObj.UpdatedSource) + "', GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "' , Revision = Revision + 1 WHERE " + " MeasurementMedicationId = " + measurementMedicationRefDeleteObj.MeasurementMedicationRefId);
                    oConnectionClass.ExecuteNonQuery(oStringBuilderDeleteQuery.ToString());                  
                }

                // History is written in a second pass, after all soft deletes, so each reloaded
                // row already shows IsDeleted = 1.
                foreach (var item in medListMeasurement)
                {
                    measurementMedicationRefDeleteObj = new MeasurementMedicationRef();
                    measurementMedicationRefDeleteObj = item; 
                    if (!GeneralDeclaration.IsSynchronization)
                        InsertMeasurementMedicationRefHistory(GetSelectedMedicinesByMedictationRefId(measurementMedicationRefDeleteObj.MeasurementMedicationRefId));
                }
                

                // A null list means the call only clears the measurement's existing links and
                // returns "0".
                if (measurementMedicationRefObj != null)
                {
                    foreach (MeasurementMedicationRef measurementMedicationRefObjdata in measurementMedicationRefObj)
                    {
                        MeasurementMedicationRef measurementMedicationRefObj1 = new MeasurementMedicationRef();
                        measurementMedicationRefObj1 = measurementMedicationRefObjdata;
                        StringBuilder oStringBuilder = new StringBuilder();
                        oStringBuilder.Append("INSERT INTO MeasurementMedicationRef");
                        // This list has seventeen columns, adding SleepMasterId. The seven
                        // conditional values that follow map by position: BloodGlucoseMonitor to
                        // GlucoseMeasurementId, BloodPressureMonitor to MeasurementID,
                        // DiagnosticScaleMonitor to ScaleMeasurementID, ActivitySensor to
                        // ASMeasurementDetailID, Sleep to SleepMasterId, PulseOximeter to
                        // POMeasurementID, Temperature to PulseMeasurementID.
                        oStringBuilder.Append("(MedicationId, GlucoseMeasurementId, MeasurementID,ScaleMeasurementID, ASMeasurementDetailID,SleepMasterId,POMeasurementID, PulseMeasurementID, PatientId, Dose, DoseUnit, HowOftenTaken, CreatedDate,RevisionCount,GlobalTime, IsDeleted,Source)");
                        oStringBuilder.Append("VALUES(");

                        oStringBuilder.Append(measurementMedicationRefObj1.MedicationId.ToString() + ",");
                        // Exactly one of the seven columns receives MeasurementID when currentTab
                        // matches one of these seven values. For any other tab, all seven are
                        // NULL.
                        oStringBuilder.Append((currentTab.Equals(DeviceClassName.BloodGlucoseMonitor) ? MeasurementID.ToString() : "NULL") + ",");
                        oStringBuilder.Append((currentTab.Equals(DeviceClassName.BloodPressureMonitor) ? MeasurementID.ToString() : "NULL") + ",");
                        oStringBuilder.Append((currentTab.Equals(DeviceClassName.DiagnosticScaleMonitor) ? MeasurementID.ToString() : "NULL") + ",");
                        oStringBuilder.Append((currentTab.Equals(DeviceClassName.ActivitySensor) ? MeasurementID.ToString() : "NULL") + ",");
                        oStringBuilder.Append((currentTab.Equals(DeviceClassName.Sleep) ? MeasurementID.ToString() : "NULL") + ",");
                        oStringBuilder.Append((currentTab.Equals(DeviceClassName.PulseOximeter) ? MeasurementID.ToString() : "NULL") + ",");
                        oStringBuilder.Append((currentTab.Equals(DeviceClassName.Temperature) ? MeasurementID.ToString() : "NULL") + ",");
                        oStringBuilder.Append(measurementMedicationRefObj1.PatientId + ",");
                        oStringBuilder.Append("'" + measurementMedicationRefObj1.Dose.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        oStringBuilder.Append("'" + EscapeSqlLiteral(measurementMedicationRefObj1.DoseUnit) + "',");
                        oStringBuilder.Append("'" + EscapeSqlLiteral(measurementMedicationRefObj1.HowOftenTaken) + "',");
                        oStringBuilder.Append("'" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        oStringBuilder.Append(measurementMedicationRefObj1.RevisionCount.ToString() + ", ");
                        oStringBuilder.Append("'" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        oStringBuilder.Append("0,");
                        oStringBuilder.Append("'" + EscapeSqlLiteral(measurementMedicationRefObj1.Source) + "')");


                        int Result = oConnectionClass.ExecuteNonQuery(oStringBuilder.ToString());
                        if (Result > 0)
                        {
                            // The identity counter is taken from the item's existing Source, which
                            // this method does not regenerate.
                            new CommonRepository().UpdateLastUsedIdentity(measurementMedicationRefObj1.PatientId, Convert.ToString(MedicationTableList.MeasurementMedicationRef), Convert.ToInt32(measurementMedicationRefObj1.Source.Substring(14, 6)));
                            TotalRecords++;

                            string str1 = "select max(MeasurementMedicationId) as result from MeasurementMedicationRef";

                            DataTable dt1 = new DataTable();
                            dt1 = oConnectionClass.ExecuteQuery(str1).Tables[0];
                            int medicationRefID = dt1.AsEnumerable().Select(data => data.Field<int>("result")).FirstOrDefault();
                            if (!GeneralDeclaration.IsSynchronization)
                                InsertMeasurementMedicationRefHistory(GetSelectedMedicinesByMedictationRefId(medicationRefID));

                        }
                    }
                }
                // Counts only the inserted rows, not the soft-deleted ones. For example, two old
                // links replaced by three new ones return "3".
                return TotalRecords.ToString();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return "Error occurred.";
            }
            finally
            {
            }
        }
        /// <summary>
        /// Gives the same medication set to several measurements of one device kind. All their
        /// existing links are soft-deleted, then every medication is inserted once per measurement
        /// ID, each with a freshly generated Source.
        /// </summary>
        public string InsertMultipleMeasurementMedicationRef(List<MeasurementMedicationRef> measurementMedicationRefObj, DeviceClassName currentTab, List<int> MeasurementID)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                int TotalRecords = 0; MeasurementMedicationRef measurementMedicationRefDeleteObj;
                
                int Result = 0;
                int j = 0;
                string medicationStrMeasurement = string.Empty;
                // Builds a comma-separated ID list. For MeasurementID [12, 15, 20], the first pass
                // sets "12" and marks j, and later passes append, giving "12,15,20". An empty list
                // leaves the string empty.
                foreach (var item in MeasurementID)
                {
                    int dataNewItem = item;
                    if (j == 0)
                    {
                        medicationStrMeasurement = dataNewItem.ToString();
                        j++;
                    }
                    else
                        medicationStrMeasurement = medicationStrMeasurement + "," + dataNewItem;
                }
           
                List<MeasurementMedicationRef> medListMeasurement = new List<MeasurementMedicationRef>();
                // One lookup covers every listed measurement, and currentTab selects which
                // measurement column is matched.
                medListMeasurement = SelectMedicationRefByMeasurementId(medicationStrMeasurement, currentTab);
                foreach (var item in medListMeasurement)
                {
                    measurementMedicationRefDeleteObj = new MeasurementMedicationRef();
                    measurementMedicationRefDeleteObj = item;

                    measurementMedicationRefDeleteObj.UpdatedSource = GeneralMethods.UpdateSource(Convert.ToString(SoftwarePrefix.PC), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, measurementMedicationRefDeleteObj.Source); ;                 

                    StringBuilder oStringBuilderDeleteQuery = new StringBuilder();
                    // Same soft delete as the single-measurement method: IsDeleted = 1, UTC
                    // GlobalTime, Revision + 1, keyed by MeasurementMedicationId.
                    oStringBuilderDeleteQuery.Append("Update MeasurementMedicationRef SET UpdatedSource = '" + EscapeSqlLiteral(measurementMedicationRefDeleteObj.UpdatedSource) + "',IsDeleted = 1, GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "' , Revision = Revision + 1 WHERE " + " MeasurementMedicationId = " + measurementMedicationRefDeleteObj.MeasurementMedicationRefId);
                    oConnectionClass.ExecuteNonQuery(oStringBuilderDeleteQuery.ToString());                  
                }
           
                // History for the deleted rows is written only after all of them are flagged.
                foreach (var item in medListMeasurement)
                {
                    measurementMedicationRefDeleteObj = new MeasurementMedicationRef();
                    measurementMedicationRefDeleteObj = item;
                    if (!GeneralDeclaration.IsSynchronization)
                        InsertMeasurementMedicationRefHistory(GetSelectedMedicinesByMedictationRefId(measurementMedicationRefDeleteObj.MeasurementMedicationRefId));
                }
                
                // A null list stops after the soft deletes, and "0" is returned.
                if (measurementMedicationRefObj != null)
                {
                    // The counter is read once, using the first item's PatientId, so an empty but
                    // non-null list throws here and returns "Error occurred." after the deletes
                    // have already run.
                    var LastSyncIdentityItem = new CommonRepository().GetLastUsedIdentity(measurementMedicationRefObj[0].PatientId, Convert.ToString(MedicationTableList.MeasurementMedicationRef));
                    int lastSyncIdentity = LastSyncIdentityItem.Counter;
                    // Measurements form the outer loop and medications the inner one. For 3
                    // measurement IDs and 2 medications, six rows are inserted in the order m1-a,
                    // m1-b, m2-a, m2-b, m3-a, m3-b.
                    foreach (var mes in MeasurementID)
                    {
                        foreach (MeasurementMedicationRef measurementMedicationRefObjdata in measurementMedicationRefObj)
                        {
                            MeasurementMedicationRef measurementMedicationRefObj1 = new MeasurementMedicationRef();
                            measurementMedicationRefObj1 = measurementMedicationRefObjdata;
                            // Each row gets a new Source built from the running counter, which
                            // then increases by one. With a counter of 40, the six rows above use
                            // 40 through 45. Because the same item objects are reused for every
                            // measurement, their Source is overwritten on each pass.
                            measurementMedicationRefObj1.Source = GeneralMethods.GenerateSource(Convert.ToString(SoftwarePrefix.PC), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, Convert.ToString(TablePrefix.MMR), lastSyncIdentity);
                            lastSyncIdentity++;
                            StringBuilder oStringBuilder = new StringBuilder();
                            oStringBuilder.Append("INSERT INTO MeasurementMedicationRef");
                            oStringBuilder.Append("(MedicationId, GlucoseMeasurementId, MeasurementID, ScaleMeasurementID, ASMeasurementDetailID,SleepMasterId, POMeasurementID, PulseMeasurementID, PatientId, Dose, DoseUnit, HowOftenTaken, CreatedDate,RevisionCount,GlobalTime, IsDeleted,Source)");
                            oStringBuilder.Append("VALUES(");
                            oStringBuilder.Append(measurementMedicationRefObj1.MedicationId.ToString() + ",");
                            oStringBuilder.Append((currentTab.Equals(DeviceClassName.BloodGlucoseMonitor) ? mes.ToString() : "NULL") + ",");
                            oStringBuilder.Append((currentTab.Equals(DeviceClassName.BloodPressureMonitor) ? mes.ToString() : "NULL") + ",");
                            oStringBuilder.Append((currentTab.Equals(DeviceClassName.DiagnosticScaleMonitor) ? mes.ToString() : "NULL") + ",");
                            oStringBuilder.Append((currentTab.Equals(DeviceClassName.ActivitySensor) ? mes.ToString() : "NULL") + ",");
                            oStringBuilder.Append((currentTab.Equals(DeviceClassName.Sleep) ? mes.ToString() : "NULL") + ",");
                            oStringBuilder.Append((currentTab.Equals(DeviceClassName.PulseOximeter) ? mes.ToString() : "NULL") + ",");
                            oStringBuilder.Append((currentTab.Equals(DeviceClassName.Temperature) ? mes.ToString() : "NULL") + ",");
                            oStringBuilder.Append(measurementMedicationRefObj1.PatientId + ",");
                            oStringBuilder.Append("'" + measurementMedicationRefObj1.Dose.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            oStringBuilder.Append("'" + EscapeSqlLiteral(measurementMedicationRefObj1.DoseUnit) + "',");
                            oStringBuilder.Append("'" + EscapeSqlLiteral(measurementMedicationRefObj1.HowOftenTaken) + "',");
                            oStringBuilder.Append("'" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            oStringBuilder.Append(measurementMedicationRefObj1.RevisionCount.ToString() + ", ");
                            oStringBuilder.Append("'" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            oStringBuilder.Append("0,");
                            oStringBuilder.Append("'" + EscapeSqlLiteral(measurementMedicationRefObj1.Source) + "')");


                            // Result is shared across iterations and only tells whether the latest
                            // insert affected a row.
                            Result = oConnectionClass.ExecuteNonQuery(oStringBuilder.ToString());
                            if (Result > 0)
                            {
                                // The stored identity is reparsed from the just-generated Source,
                                // so it follows lastSyncIdentity as rows are written.
                                new CommonRepository().UpdateLastUsedIdentity(measurementMedicationRefObj1.PatientId, Convert.ToString(MedicationTableList.MeasurementMedicationRef), Convert.ToInt32(measurementMedicationRefObj1.Source.Substring(14, 6)));
                                TotalRecords++;

                                string str1 = "select max(MeasurementMedicationId) as result from MeasurementMedicationRef";

                                DataTable dt1 = new DataTable();
                                dt1 = oConnectionClass.ExecuteQuery(str1).Tables[0];
                                int medicationRefID = dt1.AsEnumerable().Select(data => data.Field<int>("result")).FirstOrDefault();
                                if (!GeneralDeclaration.IsSynchronization)
                                    InsertMeasurementMedicationRefHistory(GetSelectedMedicinesByMedictationRefId(medicationRefID));

                            }
                        }
                    }
                }
                // Counts all rows inserted across every measurement and medication pair, six in
                // the example above.
                return TotalRecords.ToString();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return "Error occurred.";
            }
            finally
            {
            }
        }
        /// <summary>
        /// Update Database
        /// </summary>
        /// <param name="measurementMedicationRefObj"></param>
        /// <returns></returns>
        public string UpdateMeasurementMedicationRef(MeasurementMedicationRef measurementMedicationRefObj)
        {
            try
            {
                return null;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return "Error occurred.";
            }
            finally
            {
            }
        }      

        /// <summary>
        /// Soft-deletes every MeasurementMedicationRef row whose MedicationId matches any given
        /// item, then writes history for those rows. Unlike the insert methods, this one does not
        /// create a new ConnectionClass and uses whatever oConnectionClass already holds, so a
        /// connection must have been set by an earlier call on this repository.
        /// </summary>
        public void DeleteMultipleMeasurementMedicationRefOnMedicationID(List<MeasurementMedicationRef> measurementMedicationRefDeletedList)
        {
            try
            {
                // Collects MedicationIds as "4,7," and trims the trailing comma to "4,7". The list
                // is empty when no items are passed.
                String medicationStr = string.Empty;
                MeasurementMedicationRef oItemHistory = new MeasurementMedicationRef();
                foreach (var item in measurementMedicationRefDeletedList)
                {
                    oItemHistory = item;
                    medicationStr = medicationStr + oItemHistory.MedicationId + ",";
                }
                if (!string.IsNullOrEmpty(medicationStr)) medicationStr = medicationStr.TrimEnd(',');

                List<MeasurementMedicationRef> medList = new List<MeasurementMedicationRef>();
                // The matching rows are read before the update so their MeasurementMedicationId
                // values are known for the history step.
                medList = SelectMEasurementMedicationRefByMedicationId(medicationStr);

                foreach (MeasurementMedicationRef measurementMedicationRefObj in measurementMedicationRefDeletedList)
                {
                    MeasurementMedicationRef measurementMedicationRef = new MeasurementMedicationRef();
                    measurementMedicationRef = measurementMedicationRefObj;
                    StringBuilder builder = new StringBuilder();
                    // The WHERE clause uses only MedicationId, so every link to that medication is
                    // flagged, whatever its patient or measurement. UpdatedSource is taken as
                    // given on the item and is not regenerated here.
                    builder.Append("Update MeasurementMedicationRef SET UpdatedSource = '" + EscapeSqlLiteral(measurementMedicationRef.UpdatedSource) + "' , IsDeleted = 1, GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "' , Revision = Revision + 1 WHERE MedicationId =  " + measurementMedicationRef.MedicationId);
                    oConnectionClass.ExecuteNonQuery(builder.ToString());                  
                }

                // History is written from the rows captured before the update, each reloaded by
                // ID, so it reflects their deleted state.
                foreach (var item in medList)
                {
                    oItemHistory = item;                   
                    if (!GeneralDeclaration.IsSynchronization)
                        InsertMeasurementMedicationRefHistory(GetSelectedMedicinesByMedictationRefId(oItemHistory.MeasurementMedicationRefId));
                }
                

            }
            catch (Exception ex)
            {
                // Errors are only logged. The method returns nothing, so callers cannot tell
                // whether the deletes ran.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
            }
        }       
        #endregion

        /// <summary>
        /// Prepares any value for placement inside a single-quoted SQL literal. For example, "it's"
        /// becomes "it''s", and null becomes an empty string, so the statement still has a closed
        /// pair of quotes.
        /// </summary>
        private static string EscapeSqlLiteral(object value)
        {
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }

    }
}
