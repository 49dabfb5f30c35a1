/*
 * Reads and writes glucose readings: each method builds SQL text, runs it through ConnectionClass
 * and maps the returned DataTable rows onto GlucoseMeasurement objects. Deletes are soft: rows get
 * IsDeleted set, their Revision counters raised and a UTC GlobalTime stamp. Most local writes end
 * by re-reading the row by ID and passing it to InsertGlucoseMeasurementHistory, which queues a
 * JSON snapshot. The single and batch inserts also give each new row a Source string built from a
 * per-patient counter kept by CommonRepository, and hand medication links to MedicationRepository.
 * The synchronization pair reads the history table and merges incoming records by Source and
 * GlobalTime.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using MilaBex.Core;
using MilaBex.Core.Entity;
using Devices = MilaBex.Core.Entity.Devices;
using static MilaBex.Core.Enums;
using System.Data.SqlClient;
using Newtonsoft.Json;

namespace MilaBex.Data
{
    /// <summary>
    /// Groups all glucose table access behind one connection field. Most methods catch their own
    /// exceptions, log them to the application error log and turn them into 0, null or an error
    /// string. Callers therefore have to check return values rather than rely on exceptions.
    /// </summary>
    public class GlucoseMeasurementRepository
    {
        /// <summary>
        /// Most methods replace this with a fresh ConnectionClass before use. When one method calls
        /// another, such as the batch insert calling GetAllGlucoseMeasurementByPatientId, the field
        /// is replaced mid-call, and the caller's later statements run on the replacement.
        /// </summary>
        ConnectionClass oConnectionClass;

        /// <summary>
        /// Doubles each single quote so the text can sit inside a quoted SQL literal: it's becomes
        /// it''s. A null input returns null, and string concatenation then yields '' in the query,
        /// so a null Unit or Source is written as an empty string.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Batch insert for one patient. It drops readings that already exist, inserts the rest one
        /// statement at a time and assigns each a Source. Each inserted row is then queued for
        /// history, its medication links get their own Source and the new row ID, and all links are
        /// inserted together at the end. It returns the number of rows inserted, or 0 on any
        /// exception.
        /// </summary>
        public int InsertGlucoseMeasurement(List<GlucoseMeasurement> lstGlucoseMeasurement)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                int result = 0;
                // The whole list is taken to belong to the first item's patient, and that patient
                // drives both the duplicate lookup and the identity counter. An empty list makes
                // FirstOrDefault return null, so reading PatientId throws, and the catch logs it
                // and returns 0.
                int patientId = lstGlucoseMeasurement.FirstOrDefault().PatientId;
                List<GlucoseMeasurement> existingEntries = new List<GlucoseMeasurement>();
                List<GlucoseMeasurement> measurementToBeInserted = new List<GlucoseMeasurement>();
                List<MeasurementMedicationRef> measurementMedicationRefToBeInserted = new List<MeasurementMedicationRef>();

                // This is loaded once, before any insert, so two identical readings inside the
                // same input list are both inserted. If the lookup fails it returns null, and the
                // Where below then throws into the catch.
                existingEntries = GetAllGlucoseMeasurementByPatientId(patientId);

                foreach (GlucoseMeasurement item in lstGlucoseMeasurement)
                {
                    // A reading counts as existing when its calendar date, its time of day (a
                    // missing time counts as midnight) and its mmol value all match a stored,
                    // non-deleted row. The mg/dL value is not compared. The stored mmol values
                    // were rounded to one decimal by the loader.
                    GlucoseMeasurement result1 = existingEntries.Where(measures => measures.MeasurementDate.Date == item.MeasurementDate.Date &&
                        measures.MeasurementTime.GetValueOrDefault().TimeOfDay == item.MeasurementTime.GetValueOrDefault().TimeOfDay 
                        && measures.SugarLevelMMOLL == item.SugarLevelMMOLL
                        ).FirstOrDefault();

                    if (result1 == null)
                    {
                        measurementToBeInserted.Add(item);
                    }
                }
                // Last Source counter used for this patient's glucose rows. It is advanced once
                // per inserted reading and written back after the loop.
                int counter = new CommonRepository().GetLastUsedIdentity(patientId, MedicationTableList.GlucoseMeasurement.ToString()).Counter;
                // Stays null until a measurement with links has read the link counter. After that
                // it carries the next free link number from one measurement to the next.
                int? nextRefCounter = null;
                foreach (GlucoseMeasurement glucMeasurement in measurementToBeInserted)
                {
                    // Post-increment: if the stored counter is 10 and three readings are new,
                    // their Sources use 10, 11 and 12, and counter ends at 13.
                    glucMeasurement.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(),
                        GeneralDeclaration.currentPatientDetails.DeviceId, TablePrefix.GLM.ToString(), counter++);
                    // Validity is judged from the mg/dL value only, even when the reading came in
                    // as mmol.
                    bool isInvalidData = HelperMethods.CheckForInvalidSugerLevel(glucMeasurement.SugarLevelMgDL, GlucoseUnit.mg_dL);
                    StringBuilder sb = new StringBuilder();
                    // The VALUES list below must follow this column order exactly. Each Append
                    // adds one value and its trailing comma, so adding a column means editing both
                    // places in step.
                    sb.Append("Insert Into GlucoseMeasurement(PatientId,MeasurementDate,MeasurementTime,SugarLevel_mgdl,SugarLevel_mmol,hBA1c,BreadUnits,InsulinLong,Insulin,Comment,IncludeInGraph,StressLevel,IsAddedManually,IsUpdatedManually,DeviceId,Unit,DeviceClassDurationSettingId, Marking, IsInvalidData, CreatedDate,RevisionCount,GlobalTime,Source,SerialNumber) ");
                    sb.Append("values( ");
                    sb.Append(glucMeasurement.PatientId + ", ");
                    // Dates and numbers are written as quoted text in the user's machine culture.
                    // The database has to parse them with the same culture, so a decimal comma or
                    // a day-first date works only where the two agree.
                    sb.Append("'" + glucMeasurement.MeasurementDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                    sb.Append("'" + glucMeasurement.MeasurementTime.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                    sb.Append("'" + glucMeasurement.SugarLevelMgDL.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                    sb.Append("'" + glucMeasurement.SugarLevelMMOLL.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                    sb.Append("'" + glucMeasurement.hBA1c.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                    sb.Append("'" + glucMeasurement.BreadUnits.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                    sb.Append("'" + glucMeasurement.InsulinLong.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                    sb.Append("'" + glucMeasurement.Insulin.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                    // ConvertToString runs first, so a null comment is turned into text before the
                    // quote doubling, instead of throwing as it does in the manual insert.
                    sb.Append("'" + HelperMethods.ConvertToString(glucMeasurement.Comment).Replace("'", "''") + "', ");
                    // A C# bool concatenates as True or False, which the SQL dialect in use reads
                    // as a boolean literal. This applies to every bool in these statements.
                    sb.Append(glucMeasurement.IncludeInGraph + ", ");
                    // A missing stress level is stored as 5 in this batch path. The manual insert
                    // and the sync insert store 0 instead.
                    if (!glucMeasurement.StressLevel.HasValue)
                        sb.Append("5,");
                    else
                        sb.Append(glucMeasurement.StressLevel + ", ");
                    sb.Append(glucMeasurement.IsAddedManually + ", ");
                    sb.Append(glucMeasurement.IsUpdatedManually +",");
                    // A missing device is stored as 0, not NULL.
                    if (!glucMeasurement.DeviceId.HasValue)
                        sb.Append("0,");
                    else
                        sb.Append(glucMeasurement.DeviceId + ",  ");
                    sb.Append("'" + EscapeSqlValue(glucMeasurement.Unit) + "',  ");
                    sb.Append(glucMeasurement.DeviceClassDurationSettingId + ", ");
                    sb.Append(glucMeasurement.Marking + ", ");
                    sb.Append(isInvalidData + ", ");
                    // CreatedDate takes local time while GlobalTime takes UTC. GlobalTime is the
                    // value the sync merge compares.
                    sb.Append("'" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                    sb.Append(glucMeasurement.RevisionCount.ToString() + ", ");
                    sb.Append("'" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                    sb.Append("'" + EscapeSqlValue(glucMeasurement.Source) + "',");
                    sb.Append("'" + EscapeSqlValue(glucMeasurement.SerialNumber) + "')");
                    // Rows from earlier loop passes stay inserted even if a later statement
                    // throws, because there is no transaction around the loop.
                    int rowAffected = oConnectionClass.ExecuteNonQuery(sb.ToString());
                    result = result + rowAffected;
                    // Identity bookkeeping, history and links run only when the insert reported a
                    // changed row.
                    if (rowAffected != 0)
                    {

                        // Reads six characters from index 14 of the generated Source as an integer
                        // and stores it as the last used identity. A Source shorter than 20
                        // characters makes Substring throw.
                        new CommonRepository().UpdateLastUsedIdentity(glucMeasurement.PatientId, MedicationTableList.GlucoseMeasurement.ToString(), Convert.ToInt32(glucMeasurement.Source.Substring(14,6)));
                        // Takes the highest GlucoseMeasurementID in the whole table as the row
                        // just inserted. This holds only as long as no other insert lands in
                        // between.
                        string query = "select max(GlucoseMeasurementID) as result from GlucoseMeasurement";
                        DataTable dt = new DataTable();
                        dt = oConnectionClass.ExecuteQuery(query).Tables[0];
                        int GlucoseMeasurementID= dt.AsEnumerable().Select(data => data.Field<int>("result")).FirstOrDefault();

                        // During synchronization no history snapshot is queued, so records
                        // arriving from sync are not echoed back into the queue.
                        if(!GeneralDeclaration.IsSynchronization)
                            InsertGlucoseMeasurementHistory(GetGlucoseMeasurementById(GlucoseMeasurementID));

                        // Medication sync
                        int counter1 = 0;

                        // The medication link counter is read once, at the first measurement with
                        // links, keyed on that first link's patient.
                        if (glucMeasurement.MeasurementMedicationRefToInsert != null && glucMeasurement.MeasurementMedicationRefToInsert.Count > 0)
                            counter1 = nextRefCounter ?? new CommonRepository().GetLastUsedIdentity(glucMeasurement.MeasurementMedicationRefToInsert[0].PatientId,
                                MedicationTableList.MeasurementMedicationRef.ToString()).Counter;

                        // A null link list is skipped, and so is an empty one, whose loop runs
                        // zero times.
                        if (glucMeasurement.MeasurementMedicationRefToInsert != null)
                        {
                            foreach (MeasurementMedicationRef measure in glucMeasurement.MeasurementMedicationRefToInsert)
                            {
                                // Every link points at the newly read row ID, not at anything the
                                // caller supplied.
                                measure.GlucoseMeasurementId = GlucoseMeasurementID;
                                measure.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(),
                                            GeneralDeclaration.currentPatientDetails.DeviceId, TablePrefix.MMR.ToString(), counter1);
                                counter1++;
                                // Keeps the numbering running across measurements. If the stored
                                // counter is 40 and the first reading has two links, they get 40
                                // and 41, and the next reading's links start at 42 without another
                                // read.
                                nextRefCounter = counter1;
                                measurementMedicationRefToBeInserted.Add(measure);
                            }
                        }
                    }
                }
                // All links collected from every measurement are inserted in one call after the
                // loop. If an exception happens earlier, none of them is inserted, even for
                // readings already written.
                MedicationRepository medication = new MedicationRepository();
                medication.InsertMeasurementMedicationRef(measurementMedicationRefToBeInserted);
                
                // Writes the final counter, which is one past the last number used: with three
                // readings starting at 10, 13 is stored here, after the per-row calls recorded 10,
                // 11 and 12.
                new CommonRepository().UpdateLastUsedIdentity(patientId, MedicationTableList.GlucoseMeasurement.ToString(), counter);

                // The sum of rows reported by each insert. It can be less than the input size when
                // readings were dropped as existing.
                return result;
            }
            catch (Exception ex)
            {
                // Catches failures from any step, including the empty-list case. Whatever was
                // already inserted is not rolled back.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }
        /// <summary>
        /// Inserts one hand-entered reading after checking for a matching non-deleted row. It
        /// returns "Duplicate record found.", the affected row count as text (normally "1", "0" if
        /// nothing was written) or "Error occurred." on an exception. The caller must supply Source
        /// already generated, since it is stored as given.
        /// </summary>
        public string InsertManualGlucoseMeasurement(GlucoseMeasurement ManualGlucoseMeasurement)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                StringBuilder stbSelect = new StringBuilder();
                // The duplicate test matches patient, calendar day, time of day, both sugar values
                // and IsDeleted = false. Unit, device and comment are not compared.
                stbSelect.Append("Select PatientId from GlucoseMeasurement where ");
                stbSelect.Append(" PatientId = " + ManualGlucoseMeasurement.PatientId + " And ");
                // Dates and times are compared as formatted text on both sides, yyyyMMdd for the
                // day and hours:minutes:seconds for the time. A missing time is compared as
                // midnight.
                stbSelect.Append(" Format(MeasurementDate,'yyyyMMdd') = '" + ManualGlucoseMeasurement.MeasurementDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' And ");
                stbSelect.Append(" Format(MeasurementTime,'hh:nn:ss') = '" + ManualGlucoseMeasurement.MeasurementTime.GetValueOrDefault().ToString("HH:mm:ss", GeneralDeclaration.UserMachineCultureInfo) + "' And ");
                // The sugar values are unquoted numeric literals here, so they are formatted with
                // englishCultureInfo to get a dot as the decimal separator. The insert below
                // quotes them in the user's culture instead.
                stbSelect.Append(" SugarLevel_mgdl = " + ManualGlucoseMeasurement.SugarLevelMgDL.ToString(GeneralDeclaration.englishCultureInfo) + " And ");
                stbSelect.Append(" SugarLevel_mmol = " + ManualGlucoseMeasurement.SugarLevelMMOLL.ToString(GeneralDeclaration.englishCultureInfo) + " And IsDeleted = false");
                DataSet ds = oConnectionClass.ExecuteQuery(stbSelect.ToString());
                // Any matching row, however many, blocks the insert.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    return "Duplicate record found.";
                }
                bool isInvalidData = HelperMethods.CheckForInvalidSugerLevel(ManualGlucoseMeasurement.SugarLevelMgDL, GlucoseUnit.mg_dL);

                StringBuilder sb = new StringBuilder();
                // Same layout as the batch insert but without SerialNumber, which is left to the
                // database.
                sb.Append("Insert Into GlucoseMeasurement(PatientId,MeasurementDate,MeasurementTime,SugarLevel_mgdl, SugarLevel_mmol ,hBA1c,BreadUnits,InsulinLong,Insulin,Comment,IncludeInGraph,StressLevel,IsAddedManually,IsUpdatedManually,DeviceId,Unit, DeviceClassDurationSettingId, Marking, IsInvalidData, CreatedDate,RevisionCount,GlobalTime,Source) ");
                sb.Append("values( ");
                sb.Append(ManualGlucoseMeasurement.PatientId + ", ");
                sb.Append("'" + ManualGlucoseMeasurement.MeasurementDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                sb.Append("'" + ManualGlucoseMeasurement.MeasurementTime.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                sb.Append("'" + ManualGlucoseMeasurement.SugarLevelMgDL.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                sb.Append("'" + ManualGlucoseMeasurement.SugarLevelMMOLL.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                sb.Append("'" + ManualGlucoseMeasurement.hBA1c.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                sb.Append("'" + ManualGlucoseMeasurement.BreadUnits.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                sb.Append("'" + ManualGlucoseMeasurement.InsulinLong.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                sb.Append("'" + ManualGlucoseMeasurement.Insulin.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                // Comment must not be null here: Replace would throw and the method would return
                // "Error occurred.".
                sb.Append("'" + ManualGlucoseMeasurement.Comment.Replace("'", "''") + "', ");
                sb.Append(ManualGlucoseMeasurement.IncludeInGraph + ", ");
                // A missing stress level is stored as 0 in this path.
                if (!ManualGlucoseMeasurement.StressLevel.HasValue)
                    sb.Append("0,");
                else
                    sb.Append(ManualGlucoseMeasurement.StressLevel + ", ");
                sb.Append(ManualGlucoseMeasurement.IsAddedManually + ", ");
                sb.Append(ManualGlucoseMeasurement.IsUpdatedManually + ",");
                if (!ManualGlucoseMeasurement.DeviceId.HasValue)
                    sb.Append("0,");
                else
                    sb.Append(ManualGlucoseMeasurement.DeviceId + ",  ");
                sb.Append("'" + EscapeSqlValue(ManualGlucoseMeasurement.Unit) + "',  ");
                sb.Append(ManualGlucoseMeasurement.DeviceClassDurationSettingId + ", ");
                sb.Append(ManualGlucoseMeasurement.Marking + ", ");
                sb.Append(isInvalidData + ", ");
                sb.Append("'" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                sb.Append(ManualGlucoseMeasurement.RevisionCount.ToString() + ", ");
                sb.Append("'" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                // The caller's Source goes in unchanged and must be at least 20 characters long
                // for the Substring after the insert.
                sb.Append("'" + EscapeSqlValue(ManualGlucoseMeasurement.Source) + "')");

                int rowAffected = oConnectionClass.ExecuteNonQuery(sb.ToString());
                if (rowAffected != 0)
                {

                    // Records the counter embedded in the caller's Source as the patient's last
                    // used glucose identity.
                    new CommonRepository().UpdateLastUsedIdentity(ManualGlucoseMeasurement.PatientId, MedicationTableList.GlucoseMeasurement.ToString(), Convert.ToInt32(ManualGlucoseMeasurement.Source.Substring(14, 6)));
                    // Same table-wide maximum as the batch insert, used as the ID of the row just
                    // written.
                    string query = "select max(GlucoseMeasurementID) as result from GlucoseMeasurement";
                    DataTable dt = new DataTable();
                    dt = oConnectionClass.ExecuteQuery(query).Tables[0];
                    int GlucoseMeasurementID = dt.AsEnumerable().Select(data => data.Field<int>("result")).FirstOrDefault();

                    if (!GeneralDeclaration.IsSynchronization)
                        InsertGlucoseMeasurementHistory(GetGlucoseMeasurementById(GlucoseMeasurementID));

                    // The link counter is read fresh for each manual insert, keyed on the first
                    // link's patient.
                    int counter = 0;
                    if (ManualGlucoseMeasurement.MeasurementMedicationRefToInsert != null && ManualGlucoseMeasurement.MeasurementMedicationRefToInsert.Count > 0)
                        counter = new CommonRepository().GetLastUsedIdentity(ManualGlucoseMeasurement.MeasurementMedicationRefToInsert[0].PatientId,
                            MedicationTableList.MeasurementMedicationRef.ToString()).Counter;

                    // A null MeasurementMedicationRefToInsert is taken as an empty list, as in the
                    // null check above. An empty list leaves the counter at 0 and inserts no links.
                    foreach (MeasurementMedicationRef measure in ManualGlucoseMeasurement.MeasurementMedicationRefToInsert ?? new List<MeasurementMedicationRef>())
                    {
                        // Links take the new row ID and consecutive Source numbers starting at the
                        // stored counter: a counter of 7 and three links give 7, 8 and 9. The
                        // counter is not written back in this method.
                        measure.GlucoseMeasurementId = GlucoseMeasurementID;
                        measure.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(),
                                    GeneralDeclaration.currentPatientDetails.DeviceId, TablePrefix.MMR.ToString(), counter);
                        counter++;
                    }

                    MedicationRepository medication = new MedicationRepository();
                    // Called whenever the row was inserted, even when the link list is null or
                    // empty, and given the device class and the new row ID.
                    medication.InsertSingleMeasurementMedicationRef(ManualGlucoseMeasurement.MeasurementMedicationRefToInsert, DeviceClassName.BloodGlucoseMonitor, GlucoseMeasurementID);
                }
            
                // The row count is returned as text, so callers must tell "1" apart from the two
                // message strings.
                return rowAffected.ToString();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return "Error occurred.";
            }
        }
        /// <summary>
        /// Edits a reading in place after checking that no other non-deleted row already has the
        /// same values. It returns "Duplicate record found.", the affected row count as text or
        /// "Error occurred.". A deleted or missing ID updates nothing and returns "0".
        /// </summary>
        public string UpdateManualGlucoseMeasurement(GlucoseMeasurement GlucoseMeasurement)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                StringBuilder stbSelect = new StringBuilder();
                // Same duplicate test as the manual insert, with the extra conditions below.
                stbSelect.Append("Select PatientId,GlucoseMeasurementID from GlucoseMeasurement where ");
                stbSelect.Append(" PatientId = " + GlucoseMeasurement.PatientId + " And ");
                stbSelect.Append(" Format(MeasurementDate,'yyyyMMdd') = '" + GlucoseMeasurement.MeasurementDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' And ");
                stbSelect.Append(" Format(MeasurementTime,'hh:nn:ss') = '" + GlucoseMeasurement.MeasurementTime.GetValueOrDefault().ToString("HH:mm:ss", GeneralDeclaration.UserMachineCultureInfo) + "' And ");
                stbSelect.Append(" SugarLevel_mgdl = " + GlucoseMeasurement.SugarLevelMgDL.ToString(GeneralDeclaration.englishCultureInfo) + " And ");
                stbSelect.Append(" SugarLevel_mmol = " + GlucoseMeasurement.SugarLevelMMOLL.ToString(GeneralDeclaration.englishCultureInfo) + " And ");
                // The reading being edited is excluded, so saving it unchanged is not reported as
                // a duplicate. Unit narrows the check further than the insert check does.
                stbSelect.Append(" GlucoseMeasurementID <> " + GlucoseMeasurement.GlucoseMeasurementID + " And ");
                stbSelect.Append(" Unit =  '" + EscapeSqlValue(GlucoseMeasurement.Unit) + "' And ");
                stbSelect.Append(" IsDeleted = false ");
                DataSet ds = oConnectionClass.ExecuteQuery(stbSelect.ToString());
                // The dataset is null-checked here, unlike the insert's check, before its first
                // table is read.
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    return "Duplicate record found.";
                }
                // Validity is recomputed from the new mg/dL value, so editing the sugar level can
                // flip IsInvalidData either way.
                bool isInvalidData = HelperMethods.CheckForInvalidSugerLevel(GlucoseMeasurement.SugarLevelMgDL, GlucoseUnit.mg_dL);
               
                StringBuilder sb = new StringBuilder();
                // PatientId, DeviceId, Source, SerialNumber and CreatedDate are not in this SET
                // list, so an edit cannot change them.
                sb.Append("Update GlucoseMeasurement set ");
                sb.Append(" MeasurementDate ='" + GlucoseMeasurement.MeasurementDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                sb.Append(" MeasurementTime ='" + GlucoseMeasurement.MeasurementTime.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                sb.Append(" SugarLevel_mgdl='" + GlucoseMeasurement.SugarLevelMgDL.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sb.Append(" hBA1c='" + GlucoseMeasurement.hBA1c.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sb.Append(" BreadUnits='" + GlucoseMeasurement.BreadUnits.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sb.Append(" InsulinLong='" + GlucoseMeasurement.InsulinLong.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sb.Append(" Insulin='" + GlucoseMeasurement.Insulin.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                // Comment must not be null, or Replace throws and the method returns "Error
                // occurred.".
                sb.Append(" Comment = '" + GlucoseMeasurement.Comment.Replace("'", "''") + "', ");
                sb.Append(" IncludeInGraph=" + GlucoseMeasurement.IncludeInGraph + ",");
                if (!GlucoseMeasurement.StressLevel.HasValue)
                    sb.Append("StressLevel = 0,");
                else
                    sb.Append("StressLevel = " + GlucoseMeasurement.StressLevel + ", ");
                sb.Append(" IsAddedManually=" + GlucoseMeasurement.IsAddedManually + ",");
                sb.Append(" IsUpdatedManually=" + GlucoseMeasurement.IsUpdatedManually + ",");
                sb.Append(" Marking=" + GlucoseMeasurement.Marking + ",");
                sb.Append(" IsInvalidData=" + isInvalidData + ",");
                sb.Append(" SugarLevel_mmol='" + GlucoseMeasurement.SugarLevelMMOLL.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sb.Append(" DeviceClassDurationSettingId=" + GlucoseMeasurement.DeviceClassDurationSettingId + ",");
                sb.Append(" UpdatedDate='" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                // Revision is raised by the database, so it counts edits even when the caller's
                // copy is stale. RevisionCount is overwritten with whatever the caller holds.
                sb.Append(" Revision = Revision + 1,");
                sb.Append(" RevisionCount =" + GlucoseMeasurement.RevisionCount + ",");
                // The caller must have computed UpdatedSource beforehand. A null value is stored
                // as an empty string.
                sb.Append(" UpdatedSource ='" + EscapeSqlValue(GlucoseMeasurement.UpdatedSource) + "',");
                sb.Append("GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");

                sb.Append(" Unit='" + EscapeSqlValue(GlucoseMeasurement.Unit) + "' ");
                // IsDeleted = false keeps a soft-deleted reading from being edited back to life.
                sb.Append(" where GlucoseMeasurementID = " + GlucoseMeasurement.GlucoseMeasurementID + " And IsDeleted = false");
                int rowAffected = oConnectionClass.ExecuteNonQuery(sb.ToString());
                // A history snapshot is queued only when a row really changed and no
                // synchronization is running. It is read after the update, so it carries the new
                // values.
                if (rowAffected > 0 && !GeneralDeclaration.IsSynchronization)
                    InsertGlucoseMeasurementHistory(GetGlucoseMeasurementById(GlucoseMeasurement.GlucoseMeasurementID));
                return rowAffected.ToString();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return "Error occurred.";
            }
        }
        /// <summary>
        /// Stamps one serial number onto each given reading. Before each update, UpdatedSource is
        /// rebuilt from the reading's own Source. Nothing is returned, and failures are only
        /// logged.
        /// </summary>
        public void UpdateGlucoseMeasurementWithSerialNumber(List<GlucoseMeasurement> glucoseMeasurements,string serialNumber)
        {
            try
            {
                foreach (GlucoseMeasurement item in glucoseMeasurements)
                {
                    // Convert.ToString turns a null Source into an empty string before
                    // UpdateSource sees it. The new value is also kept on the caller's object.
                    item.UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(),
                           GeneralDeclaration.currentPatientDetails.DeviceId, Convert.ToString(item.Source));
                    // Each reading gets its own connection object and its own statement.
                    oConnectionClass = new ConnectionClass();
                    StringBuilder sb = new StringBuilder();
                    sb.Append("Update GlucoseMeasurement set ");
                    sb.Append(" SerialNumber='" + EscapeSqlValue(serialNumber) + "',");
                    sb.Append(" UpdatedDate='" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                    sb.Append(" GlobalTime= '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                    sb.Append(" UpdatedSource ='" + EscapeSqlValue(item.UpdatedSource) + "'");

                    // Soft-deleted readings are skipped by the IsDeleted filter and so get no
                    // serial number.
                    sb.Append(" where GlucoseMeasurementID = " + item.GlucoseMeasurementID + " And IsDeleted = false");
                    int rowAffected = oConnectionClass.ExecuteNonQuery(sb.ToString());
                    // Each reading whose row changed gets its own history snapshot, unless a sync
                    // is running.
                    if (rowAffected > 0 && !GeneralDeclaration.IsSynchronization)
                        InsertGlucoseMeasurementHistory(GetGlucoseMeasurementById(item.GlucoseMeasurementID));

                }
            }
            catch (Exception ex)
            {
                // An exception ends the loop: readings before the failing one keep their new
                // serial number and the rest are not touched.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
            }

        }
        /// <summary>
        /// Soft-deletes a single reading by ID and returns the affected row count, or 0 on an
        /// exception.
        /// </summary>
        public int DeleteGlucoseMeasurement(int glucoseMeasurementID)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                StringBuilder sb = new StringBuilder();
                sb.Append("Update GlucoseMeasurement set ");
                sb.Append("IsDeleted = true, ");
                sb.Append(" Revision = Revision + 1,");
                // Both counters are raised in the database. Calling this twice on the same row
                // raises them twice, because the WHERE clause does not filter on IsDeleted.
                sb.Append(" RevisionCount = RevisionCount + 1,");
                sb.Append(" GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sb.Append("DeletedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "' ");

                // Unlike the list version, this path sets no UpdatedSource, queues no history
                // snapshot and leaves medication links in place.
                sb.Append("where GlucoseMeasurementID = " + glucoseMeasurementID);
                return oConnectionClass.ExecuteNonQuery(sb.ToString());
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }
        /// <summary>
        /// Soft-deletes a list of readings and then queues their history. It then removes their
        /// blood glucose medication links and returns the total rows updated, or 0 on an exception.
        /// The sync merge calls this to retire a local row that an incoming record replaces.
        /// </summary>
        public int DeleteGlucoseMeasurementList(List<MilaBex.Core.Entity.GlucoseMeasurement> GlucoseMeasurementList)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                int rowAffected = 0;
                int result = 0;
                string strResult = string.Empty;
                GlucoseMeasurement glucoseData;

                // Every row is updated before any snapshot is taken. If one update throws, no
                // history and no link removal happen for any row.
                foreach (GlucoseMeasurement item in GlucoseMeasurementList)
                {
                    glucoseData = item;
                    StringBuilder sb = new StringBuilder();
                    sb.Append("Update GlucoseMeasurement set ");
                    sb.Append("IsDeleted = true, ");
                    // The caller's UpdatedSource is stored. A null value is written as an empty
                    // string.
                    sb.Append("UpdatedSource = '" + EscapeSqlValue(glucoseData.UpdatedSource) + "',");
                    sb.Append("Revision = Revision + 1,");
                    sb.Append(" RevisionCount = RevisionCount + 1,");
                    sb.Append(" GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                    sb.Append("DeletedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "' ");
                    sb.Append("where GlucoseMeasurementID  = " + glucoseData.GlucoseMeasurementID);
                    rowAffected = rowAffected + oConnectionClass.ExecuteNonQuery(sb.ToString());

                }
                // Snapshots are taken after the deletes, and GetGlucoseMeasurementById does not
                // filter deleted rows. The queued JSON therefore shows IsDeleted true, the raised
                // revisions and DeletedDate.
                foreach (GlucoseMeasurement item in GlucoseMeasurementList)
                {
                    glucoseData = item;
                    if (!GeneralDeclaration.IsSynchronization)
                        InsertGlucoseMeasurementHistory(GetGlucoseMeasurementById(glucoseData.GlucoseMeasurementID));

                }
                // Each placeholder link carries only the measurement ID. That ID, together with
                // the device class, is what DeleteMultipleMeasurementMedicationRef is given.
                List<MeasurementMedicationRef> measurementMedicationRefToBeDeleted = new List<MeasurementMedicationRef>();
                foreach (GlucoseMeasurement glucose in GlucoseMeasurementList)
                {
                    MeasurementMedicationRef measureMedicationRef = new MeasurementMedicationRef();
                    measureMedicationRef.GlucoseMeasurementId = glucose.GlucoseMeasurementID;
                    measurementMedicationRefToBeDeleted.Add(measureMedicationRef);                  
                }
                MedicationRepository medication = new MedicationRepository();
                medication.DeleteMultipleMeasurementMedicationRef(measurementMedicationRefToBeDeleted, DeviceClassName.BloodGlucoseMonitor);
                // Links are removed whatever the row counts were, so an ID that matched no row
                // still has its links targeted.
                return rowAffected;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }
        /// <summary>
        /// Hard-deletes every history row of a patient and returns the number removed, or 0 on an
        /// exception.
        /// </summary>
        public int DeletefromGlucoseMeasurementHistoryTable(int patientId)
        {
            try
            {
                ConnectionClass Conn = new ConnectionClass();

                string strquery = "DELETE FROM GlucoseMeasurement_History where PatientID = " + patientId;

                return Conn.ExecuteNonQuery(strquery.ToString());

            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }
        /// <summary>
        /// Counts a patient's non-deleted readings that carry the given serial number. All columns
        /// are fetched and counted on the client. An exception returns 0, the same as no match.
        /// </summary>
        public int GetGlucoseMeasurementCount(string serialNumber,int patientId)
        {
            int count = 0;
            try
            {
                oConnectionClass = new ConnectionClass();
                string strquery = "select * from GlucoseMeasurement where SerialNumber= '" + EscapeSqlValue(serialNumber) + "' and IsDeleted = false and PatientId = "+patientId;
                DataTable dt = oConnectionClass.ExecuteQuery(strquery).Tables[0];

                count = dt.AsEnumerable().Count();
                return count;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return count;
            }
        }
        /// <summary>
        /// this method for select all Glucose Measurements
        /// </summary>
        /// <returns></returns>
        public List<GlucoseMeasurement> GetAllGlucoseMeasurement()
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                // TimeValue keeps only the time part of MeasurementTime under the same column
                // name. Rows for all patients are returned, deleted ones excluded, in no stated
                // order.
                string strquery = "select TimeValue(MeasurementTime) as MeasurementTime,PatientId, MeasurementDate, SugarLevel_mgdl, SugarLevel_mmol,hBA1c,BreadUnits,InsulinLong,Insulin, Comment, IncludeInGraph, StressLevel, IsAddedManually, Unit, IsUpdatedManually, DeviceId, DeviceClassDurationSettingId, Marking,RevisionCount,GlobalTime, GlucoseMeasurementID,Source from GlucoseMeasurement where   IsDeleted = false ";
                DataTable dt = oConnectionClass.ExecuteQuery(strquery).Tables[0];

                // MeasurementDate is rebuilt as the stored day plus the time of day from
                // MeasurementTime: a day at midnight with a time of 07:45 gives that day at 07:45.
                // A null time makes Field<DateTime> throw. The projection runs lazily inside
                // ToList, still within the try, so any row failure logs and returns null.
                var list = dt.AsEnumerable().Select(data =>
                {
                    return new GlucoseMeasurement
                    {
                        GlucoseMeasurementID = data.Field<int>("GlucoseMeasurementID"),
                        PatientId = HelperMethods.ConvertToInt(data.Field<int>("PatientId")),
                        MeasurementDate = data.Field<DateTime>("MeasurementDate").Date.Add(data.Field<DateTime>("MeasurementTime").TimeOfDay),
                        MeasurementTime = data.Field<DateTime>("MeasurementTime"),
                        SugarLevelMgDL = data.Field<decimal?>("SugarLevel_mgdl") == null ? new decimal(0) : data.Field<decimal>("SugarLevel_mgdl"),
                        SugarLevelMMOLL = data.Field<decimal?>("SugarLevel_mmol") == null ? new decimal(0) : data.Field<decimal>("SugarLevel_mmol"),
                        hBA1c = data.Field<decimal>("hBA1c"),
                        BreadUnits = data.Field<decimal>("BreadUnits"),
                        InsulinLong = data.Field<decimal>("InsulinLong"),
                        Insulin = data.Field<decimal>("Insulin"),
                        SugarLevelStringForSettingsUnit = (data.Field<decimal?>("SugarLevel_mgdl") == null ? new decimal(0) : data.Field<decimal>("SugarLevel_mgdl")).ToString(),
                        Comment = data.Field<string>("Comment"),
                        CommentWithMedication = GeneralMethods.GetCommentWithMedication(data.Field<int>("GlucoseMeasurementID"), data.Field<string>("Comment")),
                        IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                        IsAddedManually = data.Field<bool>("IsAddedManually"),
                        IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                        Unit = data.Field<string>("Unit"),
                        DeviceClassDurationSettingId = data.Field<int?>("DeviceClassDurationSettingId") == null ? 0 : data.Field<int>("DeviceClassDurationSettingId"),
                        Marking = Convert.ToInt16(data.Field<short?>("Marking") == null ? 0 : data.Field<short>("Marking")),
                        Source = data.Field<string>("Source"),
                        GlobalTime = data.Field<DateTime?>("GlobalTime")
                    };
                });
                // CommentWithMedication is computed once per row by GeneralMethods, so the cost of
                // the result grows with the number of rows.
                return list.ToList();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // Callers get null, not an empty list, when anything fails.
                return null;
            }
            finally
            {
            }
        }
        /// <summary>
        /// this method for select Glucose Measurement
        /// </summary>
        /// <param name="patientId"></param>
        /// <returns></returns>
        public List<GlucoseMeasurement> GetAllGlucoseMeasurementByPatientId(int patientId)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                // Same time handling as the all-patients query, limited to one patient, and it
                // also returns SerialNumber. The batch insert uses this list as its set of
                // existing readings.
                string strquery = "select TimeValue(MeasurementTime) as MeasurementTime,PatientId, MeasurementDate, SugarLevel_mgdl, SugarLevel_mmol,hBA1c,BreadUnits,InsulinLong,Insulin, Comment, IncludeInGraph, StressLevel, IsAddedManually, Unit, IsUpdatedManually, DeviceId, DeviceClassDurationSettingId, Marking,RevisionCount,GlobalTime, GlucoseMeasurementID,Source,SerialNumber from GlucoseMeasurement where PatientId = " + patientId + "  and IsDeleted = false ";
                DataTable dt = oConnectionClass.ExecuteQuery(strquery).Tables[0];

                // SugarLevelMMOLL is rounded to one decimal here, unlike the other readers: a
                // stored 5.55 becomes 5.6 (Math.Round uses banker's rounding on exact halves).
                // StressLevel and DeviceId keep their nulls.
                var list = dt.AsEnumerable().Select(data =>
                {
                    return new GlucoseMeasurement
                    {
                        GlucoseMeasurementID = data.Field<int>("GlucoseMeasurementID"),
                        PatientId = data.Field<int>("PatientId"),
                        MeasurementDate = data.Field<DateTime>("MeasurementDate").Date.Add(data.Field<DateTime>("MeasurementTime").TimeOfDay),
                        MeasurementTime = data.Field<DateTime?>("MeasurementTime"),
                        SugarLevelMgDL = data.Field<decimal?>("SugarLevel_mgdl") == null ? new decimal(0) : data.Field<decimal>("SugarLevel_mgdl"),
                        hBA1c = data.Field<decimal>("hBA1c"),
                        BreadUnits = data.Field<decimal>("BreadUnits"),
                        InsulinLong = data.Field<decimal>("InsulinLong"),
                        Insulin = data.Field<decimal>("Insulin"),
                        SugarLevelStringForSettingsUnit = (data.Field<decimal?>("SugarLevel_mgdl") == null ? new decimal(0) : data.Field<decimal>("SugarLevel_mgdl")).ToString(),
                        Comment = data.Field<string>("Comment"),
                        IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                        StressLevel = data.Field<int?>("StressLevel"),
                        IsAddedManually = data.Field<bool>("IsAddedManually"),
                        IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                        Unit = data.Field<string>("Unit"),
                        DeviceId = data.Field<int?>("DeviceId"),
                        DeviceClassDurationSettingId = data.Field<int?>("DeviceClassDurationSettingId") == null ? 0 : data.Field<int>("DeviceClassDurationSettingId"),
                        Marking = Convert.ToInt16(data.Field<short?>("Marking") == null ? 0 : data.Field<short>("Marking")),
                        Source = data.Field<string>("Source"),
                        GlobalTime = data.Field<DateTime?>("GlobalTime"),
                        SugarLevelMMOLL = data.Field<decimal?>("SugarLevel_mmol") == null ? new decimal(0) : Math.Round(data.Field<decimal>("SugarLevel_mmol"), 1),
                        SerialNumber = data.Field<string>("SerialNumber")

                    };
                });
                // The list is built inside the try, so a bad row gives null rather than a partial
                // list.
                return list.ToList();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
            finally
            {
            }
        }

        /// <summary>
        /// this method for select Glucose Measurement Date by PatientId
        /// </summary>
        /// <param name="patientId"></param>
        /// <returns></returns>
        public List<DateTime> GetAllGlucoseMeasurementDateByPatientId(int patientId, bool includeInGraph)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                string strquery = string.Empty;
                // With includeInGraph the dates are limited to graphed readings on or before
                // today. Comparing yyyyMMdd text gives the same order as comparing the dates,
                // because the format is fixed-width and starts with the year. Without the flag,
                // every non-deleted date of the patient is returned.
                if (includeInGraph)
                {
                    strquery = "select Distinct MeasurementDate from GlucoseMeasurement where PatientId = " + patientId +
                               "  and IsDeleted = false and IncludeInGraph = true AND Format(MeasurementDate,'yyyyMMdd') <= '" + DateTime.Now.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) +
                               "' order by MeasurementDate desc";
                }
                else
                {
                    strquery = "select Distinct MeasurementDate from GlucoseMeasurement where PatientId = " + patientId + "  and IsDeleted = false order by MeasurementDate desc";
                }
                DataTable dt = oConnectionClass.ExecuteQuery(strquery).Tables[0];

                // A throwaway GlucoseMeasurement is built only to read its MeasurementDate back,
                // so the result is simply the column values, newest first. Distinct is applied to
                // the stored value, so two values on the same day but with different time parts
                // stay separate entries.
                var list = dt.AsEnumerable().Select(data => new GlucoseMeasurement
                {
                    MeasurementDate = data.Field<DateTime>("MeasurementDate"),
                }.MeasurementDate);
                return list.ToList();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // Returns null on any error, not an empty list.
                return null;
            }
            finally
            {
            }
        }
        /// <summary>
        /// this method for get Glucose Measurement by dates and patient id
        /// </summary>
        /// <param name="patientId"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public List<GlucoseMeasurement> GetGlucoseMeasurementsByPatientIdWithDateRange(int patientId, DateTime startDate, DateTime endDate, string unit)
        {
            try
            {
                ConnectionClass conn = new ConnectionClass();

                // DateTime.MinValue marks an open end, tested by comparing culture-formatted text.
                // Both ends at MinValue give no date condition. Only the end at MinValue gives
                // MeasurementDate on or after the start day. Only the start at MinValue gives on
                // or before the end day. Otherwise BETWEEN covers both days inclusively. Only the
                // day part is compared, so times within a day never exclude a row.
                string strCondition = (startDate.ToString(GeneralDeclaration.UserMachineCultureInfo) == DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo)
                                        && (endDate.ToString(GeneralDeclaration.UserMachineCultureInfo) == DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo))) ? "" :
                                        endDate.ToString(GeneralDeclaration.UserMachineCultureInfo) == DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo) ? "Format(MeasurementDate,'yyyyMMdd') >= '" + startDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'" :
                                        startDate.ToString(GeneralDeclaration.UserMachineCultureInfo) == DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo) ? "Format(MeasurementDate,'yyyyMMdd') <= '" + endDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'" : "Format(MeasurementDate,'yyyyMMdd') between  '" + startDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' And '" + endDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'";

                // A non-empty date condition ends in " And " so it can sit between PatientId and
                // IsDeleted in the query below. With no date and no unit the WHERE reads PatientId
                // = n And IsDeleted = false.
                if (!string.IsNullOrWhiteSpace(strCondition))
                {
                    strCondition += " And ";
                }

                // The unit filter is added only when a unit is given, also followed by " And ".
                if (!string.IsNullOrWhiteSpace(unit))
                {
                    strCondition = strCondition + " [Unit] = '" + EscapeSqlValue(unit) + "'";
                    strCondition += " And ";
                }
                // Results are sorted by day, then by time of day, oldest first.
                string strquery = "select TimeValue(MeasurementTime) as MeasurementTime,PatientId, MeasurementDate, SugarLevel_mgdl, SugarLevel_mmol,hBA1c,BreadUnits,InsulinLong,Insulin, Comment, IncludeInGraph, StressLevel, IsAddedManually, Unit, IsUpdatedManually, DeviceId, DeviceClassDurationSettingId, Marking, IsInvalidData,RevisionCount,GlobalTime, GlucoseMeasurementID,Source,SerialNumber from GlucoseMeasurement where PatientId = " + patientId + " And " + strCondition + " IsDeleted = false order by Format(MeasurementDate,'yyyyMMdd'), TimeValue(MeasurementTime)";

                DataTable dt = conn.ExecuteQuery(strquery).Tables[0];

                // Each row also gets DayDuration from the duration setting ID and Marking, and its
                // linked medication read through GetAssociatedMeasurementMedication with the row's
                // ID and Source. That is one extra lookup per row.
                var list = dt.AsEnumerable().Select(data =>
                {
                    return new GlucoseMeasurement
                    {
                        GlucoseMeasurementID = data.Field<int>("GlucoseMeasurementID"),
                        PatientId = data.Field<int>("PatientId"),
                        MeasurementDate = data.Field<DateTime>("MeasurementDate").Date.Add(data.Field<DateTime>("MeasurementTime").TimeOfDay),
                        MeasurementTime = data.Field<DateTime?>("MeasurementTime"),
                        SugarLevelMgDL = data.Field<decimal?>("SugarLevel_mgdl") == null ? new decimal(0) : data.Field<decimal>("SugarLevel_mgdl"),
                        hBA1c = data.Field<decimal>("hBA1c"),
                        BreadUnits = data.Field<decimal>("BreadUnits"),
                        InsulinLong = data.Field<decimal>("InsulinLong"),
                        Insulin = data.Field<decimal>("Insulin"),
                        SugarLevelStringForSettingsUnit = (data.Field<decimal?>("SugarLevel_mgdl") == null ? new decimal(0) : data.Field<decimal>("SugarLevel_mgdl")).ToString(),
                        StressLevel = data.Field<int?>("StressLevel"),
                        Comment = data.Field<string>("Comment"),
                        IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                        IsAddedManually = data.Field<bool>("IsAddedManually"),
                        IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                        IsInvalidData = data.Field<bool>("IsInvalidData"),
                        Unit = data.Field<string>("Unit"),
                        SerialNumber = data.Field<string>("SerialNumber"),
                        DeviceId = data.Field<int?>("DeviceId"),
                        GlobalTime = data.Field<DateTime?>("GlobalTime"),
                        SugarLevelMMOLL = data.Field<decimal?>("SugarLevel_mmol") == null ? new decimal(0) : data.Field<decimal>("SugarLevel_mmol"),
                        DeviceClassDurationSettingId = data.Field<int?>("DeviceClassDurationSettingId") == null ? 0 : data.Field<int>("DeviceClassDurationSettingId"),
                        Marking = Convert.ToInt16(data.Field<short?>("Marking") == null ? 0 : data.Field<short>("Marking")),
                        DayDuration = HelperMethods.GetDurationForGlucoseMeasurements(data.Field<int>("DeviceClassDurationSettingId"), data.Field<short>("Marking")).ToString(),
                        Source = data.Field<string>("Source"),
                        MeasurementMedicationRefToInsert = GeneralMethods.GetAssociatedMeasurementMedication(data.Field<int>("GlucoseMeasurementID"), data.Field<string>("Source"))
                    };
                });
                // The list is materialized inside the try, so a failure on any row returns null.
                return list.ToList();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }
        /// <summary>
        /// this method for select Glucose Measurement by paient id for home dashboard
        /// </summary>
        /// <param name="patientId"></param>
        /// <returns></returns>
        public List<GlucoseMeasurement> GetLastGlucoseMeasurement(int patientId)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                // Returns every non-deleted row whose MeasurementDate equals the patient's largest
                // MeasurementDate, newest time first. The time part is aliased MeasurementTime1 so
                // it does not clash with the selected MeasurementTime column.
                string strquery = "Select TimeValue(MeasurementTime) as MeasurementTime1,PatientId, MeasurementDate, SugarLevel_mgdl, SugarLevel_mmol, hBA1c,BreadUnits,InsulinLong,Insulin, Comment, IncludeInGraph, StressLevel, IsAddedManually, Unit, IsUpdatedManually, DeviceId, DeviceClassDurationSettingId, Marking,RevisionCount,GlobalTime, GlucoseMeasurementID from GlucoseMeasurement where PatientId = " + patientId + " and IsDeleted = false and MeasurementDate in (Select Max (MeasurementDate) from GlucoseMeasurement where PatientId =" + patientId + " and IsDeleted = false group by PatientId) order by MeasurementDate desc, MeasurementTime desc ";
                DataTable dt = oConnectionClass.ExecuteQuery(strquery).Tables[0];

                // Here MeasurementDate is the stored value as is, not combined with the time of
                // day as in the other list readers. DayDuration is filled the same way as in the
                // date-range reader.
                var list = dt.AsEnumerable().Select(data =>
                {
                    return new GlucoseMeasurement
                    {
                        GlucoseMeasurementID = data.Field<int>("GlucoseMeasurementID"),
                        PatientId = HelperMethods.ConvertToInt(data.Field<int>("PatientId")),
                        MeasurementDate = data.Field<DateTime>("MeasurementDate"),
                        MeasurementTime = data.Field<DateTime>("MeasurementTime1"),
                        SugarLevelMgDL = data.Field<decimal?>("SugarLevel_mgdl") == null ? new decimal(0) : data.Field<decimal>("SugarLevel_mgdl"),
                        SugarLevelStringForSettingsUnit = (data.Field<decimal?>("SugarLevel_mgdl") == null ? new decimal(0) : data.Field<decimal>("SugarLevel_mgdl")).ToString(),
                        hBA1c = data.Field<decimal>("hBA1c"),
                        BreadUnits = data.Field<decimal>("BreadUnits"),
                        InsulinLong = data.Field<decimal>("InsulinLong"),
                        Insulin = data.Field<decimal>("Insulin"),
                        Comment = data.Field<string>("Comment"),
                        IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                        IsAddedManually = data.Field<bool>("IsAddedManually"),
                        IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                        Unit = data.Field<string>("Unit"),
                        DayDuration = HelperMethods.GetDurationForGlucoseMeasurements(data.Field<int>("DeviceClassDurationSettingId"), data.Field<short>("Marking")).ToString(),
                        SugarLevelMMOLL = data.Field<decimal?>("SugarLevel_mmol") == null ? new decimal(0) : data.Field<decimal>("SugarLevel_mmol"),
                        DeviceClassDurationSettingId = data.Field<int?>("DeviceClassDurationSettingId") == null ? 0 : data.Field<int>("DeviceClassDurationSettingId"),
                        Marking = Convert.ToInt16(data.Field<short?>("Marking") == null ? 0 : data.Field<short>("Marking")),
                        GlobalTime = data.Field<DateTime?>("GlobalTime")
                    };
                });
                // A patient without readings gives an empty list, and an error gives null.
                return list.ToList();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
            finally
            {
            }
        }
        /// <summary>
        /// this method for get Glucose Measurement by Id
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public GlucoseMeasurement GetGlucoseMeasurementById(int Id)
        {
            try
            {
                // Duration settings are read for the globally selected patient, not for the
                // patient of the row being fetched. Use the two-argument overload when they
                // differ.
                UserRepository DeviceDataobjs = new UserRepository();
                List<DeviceClassDurationSettings> objDeviceclas = new List<DeviceClassDurationSettings>();
                objDeviceclas = DeviceDataobjs.GetDurationnameforBPandGlucoseMeasurements(GeneralDeclaration.currentSelectedPatientId);

                // Only devices of class 2 are loaded. DeviceName and DeviceUnit are taken from the
                // one matching the row's DeviceId.
                List<Devices> objDevice = DeviceDataobjs.GetAllDevices().Where(t => t.DeviceClassId == (int)DeviceClassName.BloodGlucoseMonitor && t.DeviceClassId != null).ToList();

                oConnectionClass = new ConnectionClass();
                // Deleted rows are not filtered out, so this also returns soft-deleted readings.
                // The history snapshots taken after a delete rely on this.
                string strquery = "select * from GlucoseMeasurement where GlucoseMeasurementID = " + Id;
                DataTable dt = oConnectionClass.ExecuteQuery(strquery).Tables[0];

                // MeasurementTimeWithDate holds the full stored time value, or MinValue when it is
                // null. MeasurementTime itself is left unset. Non-nullable fields such as
                // SugarLevel_mgdl or Revision throw on a NULL column, which leads to a null
                // result.
                var glucoseMeasurementData = dt.AsEnumerable().Select(data =>
                new GlucoseMeasurement
                {
                    GlucoseMeasurementID = data.Field<int>("GlucoseMeasurementID"),
                    PatientId = HelperMethods.ConvertToInt(data.Field<int>("PatientId")),
                    MeasurementDate = data.Field<DateTime>("MeasurementDate"),
                    MeasurementTimeWithDate = data.Field<DateTime?>("MeasurementTime") == null ? System.DateTime.MinValue : data.Field<DateTime>("MeasurementTime"),
                    SugarLevelMgDL = data.Field<decimal>("SugarLevel_mgdl"),
                    SugarLevelMMOLL = data.Field<decimal>("SugarLevel_mmol"),
                    SerialNumber = data.Field<string>("SerialNumber"),
                    hBA1c = data.Field<decimal>("hBA1c"),
                    BreadUnits = data.Field<decimal>("BreadUnits"),
                    InsulinLong = data.Field<decimal>("InsulinLong"),
                    Insulin = data.Field<decimal>("Insulin"),
                    SugarLevelStringForSettingsUnit = (data.Field<decimal?>("SugarLevel_mgdl") == null ? new decimal(0) : data.Field<decimal>("SugarLevel_mgdl")).ToString(),
                    Comment = data.Field<string>("Comment"),
                    IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                    StressLevel = data.Field<int?>("StressLevel"),
                    IsAddedManually = data.Field<bool>("IsAddedManually"),
                    IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                    Unit = data.Field<string>("Unit"),
                    DeviceId = data.Field<int?>("DeviceId"),
                    DeviceClassDurationSettingId = data.Field<int>("DeviceClassDurationSettingId"),
                    IsInvalidData = data.Field<bool>("IsInvalidData"),
                    Marking = data.Field<short>("Marking"),
                    CreatedDate = data.Field<DateTime>("CreatedDate"),
                    UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                    Revision = data.Field<int>("Revision"),
                    DeletedDate = data.Field<DateTime?>("DeletedDate"),
                    IsDeleted = data.Field<bool>("IsDeleted"),
                    RevisionCount = data.Field<int>("RevisionCount"),
                    GlobalTime = data.Field<DateTime?>("GlobalTime"),
                    IsNewRecord = data.Field<bool>("IsNewRecord"),
                    Source = data.Field<string>("Source"),
                    UpdatedSource = data.Field<string>("UpdatedSource"),
                }).FirstOrDefault();

                // An unknown ID gives no row, so FirstOrDefault returns null and the enrichment is
                // skipped.
                if (glucoseMeasurementData != null)
                {
                    // Duration name, device name and device unit are filled only when a matching
                    // setting or device exists. Otherwise they keep the default of their type.
                    glucoseMeasurementData.DeviceDuration = objDeviceclas.Where(t => t.DeviceClassDurationSettingID == glucoseMeasurementData.DeviceClassDurationSettingId).Select(b => b.Duration).FirstOrDefault();
                    glucoseMeasurementData.DeviceName = objDevice.Where(t => t.DeviceId == glucoseMeasurementData.DeviceId).Select(t => t.DeviceName).FirstOrDefault();
                    glucoseMeasurementData.DeviceUnit = objDevice.Where(t => t.DeviceId == glucoseMeasurementData.DeviceId).Select(t => t.Unit).FirstOrDefault();
                }
                return glucoseMeasurementData;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
            finally
            {
            }
        }
        /// <summary>
        /// Same as the one-argument overload, except that the duration settings come from the given
        /// patient. The row query itself is still by ID only, and does not check that the row
        /// belongs to that patient.
        /// </summary>
        public GlucoseMeasurement GetGlucoseMeasurementById(int Id, int patientID)
        {
            try
            {
                UserRepository DeviceDataobjs = new UserRepository();
                List<DeviceClassDurationSettings> objDeviceclas = new List<DeviceClassDurationSettings>();
                objDeviceclas = DeviceDataobjs.GetDurationnameforBPandGlucoseMeasurements(patientID);

                // Only blood glucose monitor devices are considered when naming the row's device.
                List<Devices> objDevice = DeviceDataobjs.GetAllDevices().Where(t => t.DeviceClassId == (int)DeviceClassName.BloodGlucoseMonitor && t.DeviceClassId != null).ToList();

                oConnectionClass = new ConnectionClass();
                string strquery = "select * from GlucoseMeasurement where GlucoseMeasurementID = " + Id;
                DataTable dt = oConnectionClass.ExecuteQuery(strquery).Tables[0];

                var glucoseMeasurementData = dt.AsEnumerable().Select(data =>
                new GlucoseMeasurement
                {
                    GlucoseMeasurementID = data.Field<int>("GlucoseMeasurementID"),
                    PatientId = HelperMethods.ConvertToInt(data.Field<int>("PatientId")),
                    MeasurementDate = data.Field<DateTime>("MeasurementDate"),
                    MeasurementTimeWithDate = data.Field<DateTime?>("MeasurementTime") == null ? System.DateTime.MinValue : data.Field<DateTime>("MeasurementTime"),
                    SugarLevelMgDL = data.Field<decimal>("SugarLevel_mgdl"),
                    SugarLevelMMOLL = data.Field<decimal>("SugarLevel_mmol"),
                    hBA1c = data.Field<decimal>("hBA1c"),
                    BreadUnits = data.Field<decimal>("BreadUnits"),
                    InsulinLong = data.Field<decimal>("InsulinLong"),
                    Insulin = data.Field<decimal>("Insulin"),
                    SugarLevelStringForSettingsUnit = (data.Field<decimal?>("SugarLevel_mgdl") == null ? new decimal(0) : data.Field<decimal>("SugarLevel_mgdl")).ToString(),
                    Comment = data.Field<string>("Comment"),
                    IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                    StressLevel = data.Field<int?>("StressLevel"),
                    IsAddedManually = data.Field<bool>("IsAddedManually"),
                    IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                    Unit = data.Field<string>("Unit"),
                    DeviceId = data.Field<int?>("DeviceId"),
                    DeviceClassDurationSettingId = data.Field<int>("DeviceClassDurationSettingId"),
                    IsInvalidData = data.Field<bool>("IsInvalidData"),
                    Marking = data.Field<short>("Marking"),
                    CreatedDate = data.Field<DateTime>("CreatedDate"),
                    UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                    Revision = data.Field<int>("Revision"),
                    DeletedDate = data.Field<DateTime?>("DeletedDate"),
                    IsDeleted = data.Field<bool>("IsDeleted"),
                    RevisionCount = data.Field<int>("RevisionCount"),
                    GlobalTime = data.Field<DateTime?>("GlobalTime"),
                    IsNewRecord = data.Field<bool>("IsNewRecord"),
                    Source = data.Field<string>("Source"),
                    UpdatedSource = data.Field<string>("UpdatedSource"),
                }).FirstOrDefault();

                if (glucoseMeasurementData != null)
                {
                    glucoseMeasurementData.DeviceDuration = objDeviceclas.Where(t => t.DeviceClassDurationSettingID == glucoseMeasurementData.DeviceClassDurationSettingId).Select(b => b.Duration).FirstOrDefault();
                    glucoseMeasurementData.DeviceName = objDevice.Where(t => t.DeviceId == glucoseMeasurementData.DeviceId).Select(t => t.DeviceName).FirstOrDefault();
                    glucoseMeasurementData.DeviceUnit = objDevice.Where(t => t.DeviceId == glucoseMeasurementData.DeviceId).Select(t => t.Unit).FirstOrDefault();
                }
                return glucoseMeasurementData;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
            finally
            {
            }
        }

        /// <summary>
        /// this method for get Glucose Measurement by source
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public GlucoseMeasurement GetGlucoseMeasurementBySource(string source)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                // Finds a row by its Source string, deleted or not, and returns the first match or
                // null. No device or duration enrichment is done, and MeasurementTime is read
                // straight into a non-nullable DateTime, so a NULL time leads to null.
                string strquery = "select * from GlucoseMeasurement where Source = '" + EscapeSqlValue(source) + "'";
                DataTable dt = oConnectionClass.ExecuteQuery(strquery).Tables[0];

                return dt.AsEnumerable().Select(data =>
                new GlucoseMeasurement
                {
                    GlucoseMeasurementID = data.Field<int>("GlucoseMeasurementID"),
                    PatientId = HelperMethods.ConvertToInt(data.Field<int>("PatientId")),
                    MeasurementDate = data.Field<DateTime>("MeasurementDate"),
                    MeasurementTime = data.Field<DateTime>("MeasurementTime"),
                    SugarLevelMgDL = data.Field<decimal>("SugarLevel_mgdl"),
                    SugarLevelMMOLL = data.Field<decimal>("SugarLevel_mmol"),
                    hBA1c = data.Field<decimal>("hBA1c"),
                    BreadUnits = data.Field<decimal>("BreadUnits"),
                    InsulinLong = data.Field<decimal>("InsulinLong"),
                    Insulin = data.Field<decimal>("Insulin"),
                    SugarLevelStringForSettingsUnit = (data.Field<decimal?>("SugarLevel_mgdl") == null ? new decimal(0) : data.Field<decimal>("SugarLevel_mgdl")).ToString(),
                    Comment = data.Field<string>("Comment"),
                    IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                    StressLevel = data.Field<int?>("StressLevel"),
                    IsAddedManually = data.Field<bool>("IsAddedManually"),
                    IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                    Unit = data.Field<string>("Unit"),
                    DeviceId = data.Field<int?>("DeviceId"),
                    DeviceClassDurationSettingId = data.Field<int>("DeviceClassDurationSettingId"),
                    IsInvalidData = data.Field<bool>("IsInvalidData"),
                    Marking = data.Field<short>("Marking"),
                    CreatedDate = data.Field<DateTime>("CreatedDate"),
                    UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                    Revision = data.Field<int>("Revision"),
                    DeletedDate = data.Field<DateTime?>("DeletedDate"),
                    IsDeleted = data.Field<bool>("IsDeleted"),
                    RevisionCount = data.Field<int>("RevisionCount"),
                    GlobalTime = data.Field<DateTime?>("GlobalTime"),
                    IsNewRecord = data.Field<bool>("IsNewRecord"),
                    Source = data.Field<string>("Source"),
                    UpdatedSource = data.Field<string>("UpdatedSource"),
                }).FirstOrDefault();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Builds the outgoing sync list from the history table, one entry per queued row of the
        /// patient, with device and duration names added. The settings and device lookups run
        /// before the try, so their exceptions reach the caller, while query errors return null.
        /// </summary>
        public List<GlucoseMeasurement> SelectMeasurementsforsynchronization(int patientId)
        {
            UserRepository DeviceDataobjs = new UserRepository();
            List<DeviceClassDurationSettings> objDeviceclas = new List<DeviceClassDurationSettings>();
            objDeviceclas = DeviceDataobjs.GetDurationnameforBPandGlucoseMeasurements(patientId);

            List<Devices> objDevice = DeviceDataobjs.GetAllDevices().Where(t => t.DeviceClassId == (int)DeviceClassName.BloodGlucoseMonitor && t.DeviceClassId != null).ToList();
            try
            {
                ConnectionClass Conn = new ConnectionClass();

                // Every history row of the patient is returned, including repeated snapshots of
                // the same reading and snapshots of deleted ones.
                string strquery = "SELECT * FROM GlucoseMeasurement_History where PatientId= " + patientId;

                DataTable dtresult = Conn.ExecuteQuery(strquery).Tables[0];

                // MeasurementDate combines the stored day with the time of day, as in the list
                // readers. MeasurementTime and MeasurementTimeWithDate both take the full stored
                // time, and DeviceClassDurationSettingId keeps a null.
                var glucoseList = dtresult.AsEnumerable().Select(data =>
                new GlucoseMeasurement
                {
                    GlucoseMeasurementID = data.Field<int>("GlucoseMeasurementID"),
                    PatientId = data.Field<int>("PatientId"),
                    MeasurementDate = data.Field<DateTime>("MeasurementDate").Date.Add(data.Field<DateTime>("MeasurementTime").TimeOfDay),
                    MeasurementTime = data.Field<DateTime?>("MeasurementTime"),
                    MeasurementTimeWithDate = data.Field<DateTime?>("MeasurementTime"),
                    SugarLevelMgDL = data.Field<decimal>("SugarLevel_mgdl"),
                    StressLevel = data.Field<int?>("StressLevel"),
                    hBA1c = data.Field<decimal>("hBA1c"),
                    BreadUnits = data.Field<decimal>("BreadUnits"),
                    InsulinLong = data.Field<decimal>("InsulinLong"),
                    Insulin = data.Field<decimal>("Insulin"),
                    SugarLevelStringForSettingsUnit = (data.Field<decimal?>("SugarLevel_mgdl") == null ? new decimal(0) : data.Field<decimal>("SugarLevel_mgdl")).ToString(),
                    Comment = data.Field<string>("Comment"),
                    IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                    IsAddedManually = data.Field<bool>("IsAddedManually"),
                    IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                    IsInvalidData = data.Field<bool>("IsInvalidData"),
                    Unit = data.Field<string>("Unit"),
                    Revision = data.Field<int>("Revision"),
                    CreatedDate = data.Field<DateTime?>("CreatedDate"),
                    GlobalTime = data.Field<DateTime?>("GlobalTime"),
                    DeviceId = data.Field<int?>("DeviceId"),
                    SugarLevelMMOLL = data.Field<decimal>("SugarLevel_mmol"),
                    DeviceClassDurationSettingId = data.Field<int?>("DeviceClassDurationSettingId"),
                    IsNewRecord = data.Field<bool>("IsNewRecord"),
                    IsDeleted = data.Field<bool>("IsDeleted"),
                    Source = data.Field<string>("Source"),
                    Marking = Convert.ToInt16(data.Field<short?>("Marking") == null ? 0 : data.Field<short>("Marking"))
                }).ToList();
                // Names are attached so the receiving side can map them back to its own IDs. The
                // merge method below does this reverse mapping from DeviceDuration and DeviceName
                // plus DeviceUnit.
                foreach (var item in glucoseList)
                {
                    item.DeviceDuration = objDeviceclas.Where(t => t.DeviceClassDurationSettingID == item.DeviceClassDurationSettingId).Select(b => b.Duration).FirstOrDefault();
                    item.DeviceName = objDevice.Where(t => t.DeviceId == item.DeviceId).Select(t => t.DeviceName).FirstOrDefault();
                    item.DeviceUnit = objDevice.Where(t => t.DeviceId == item.DeviceId).Select(t => t.Unit).FirstOrDefault();
                }
                return glucoseList;

            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }
        /// <summary>
        /// Merges incoming sync records into the local table. It first maps duration and device
        /// names to local IDs, then matches each record by Source for the selected patient. New
        /// records are collected as INSERTs and newer ones as UPDATEs, and both batches run at the
        /// end. The result holds -1 for each update that matched a content duplicate, then 1 on
        /// success, or -1 appended on an exception.
        /// </summary>
        public List<int> InsertUpdateSyncResponceforglucose(List<GlucoseMeasurement> glucoseData)
        {
            List<int> result = new List<int>();

            List<string> insert = new List<string>();
            List<string> update = new List<string>();

            ConnectionClass Conn = new ConnectionClass();
            UserRepository DeviceDataobjs = new UserRepository();
            List<DeviceClassDurationSettings> objDeviceclas = new List<DeviceClassDurationSettings>();
            // Settings and devices come from the globally selected patient, and that patient is
            // also the one each Source lookup below is scoped to.
            objDeviceclas = DeviceDataobjs.GetDurationnameforBPandGlucoseMeasurements(GeneralDeclaration.currentSelectedPatientId);

            List<Devices> objDevice = DeviceDataobjs.GetAllDevices().Where(t => t.DeviceClassId == (int)DeviceClassName.BloodGlucoseMonitor && t.DeviceClassId != null).ToList();

            // This mapping loop runs outside the try, so an exception here reaches the caller and
            // no insert or update runs.
            foreach (var item in glucoseData)
            {
                // Maps the record's duration name to this installation's setting ID. With no
                // match, FirstOrDefault gives 0, which triggers the fallbacks.
                item.DeviceClassDurationSettingId = (objDeviceclas.Where(t => t.Duration == item.DeviceDuration).Select(b => b.DeviceClassDurationSettingID).FirstOrDefault());

                // Falls back to the setting whose time window strictly contains the reading's time
                // of day. A reading exactly at a StartTime or EndTime matches nothing.
                // MeasurementTime, StartTime and EndTime must have values or Value throws.
                if (item.DeviceClassDurationSettingId == 0 && item.DeviceClassDurationSettingId != null)
                {
                    item.DeviceClassDurationSettingId = (objDeviceclas.Where(t => t.StartTime.Value.TimeOfDay < item.MeasurementTime.Value.TimeOfDay && t.EndTime.Value.TimeOfDay > item.MeasurementTime.Value.TimeOfDay).Select(b => b.DeviceClassDurationSettingID).FirstOrDefault());
                    // When no window fits either, the Breakfast block is used. If that also does
                    // not exist, the ID stays 0 and is stored as 0.
                    if (item.DeviceClassDurationSettingId == 0 && item.DeviceClassDurationSettingId != null)
                    {
                        item.DeviceClassDurationSettingId = (objDeviceclas.Where(t => t.Duration == SettingsGlucoseTimeBlocks.Breakfast.ToString()).Select(b => b.DeviceClassDurationSettingID).FirstOrDefault());

                    }
                }

                // The device is resolved by name and unit together. Records without a DeviceName
                // keep the DeviceId they came with.
                if (item.DeviceName != null)
                {
                    item.DeviceId = (objDevice.Where(t => t.DeviceName == item.DeviceName && t.Unit == item.DeviceUnit).Select(c => c.DeviceId).FirstOrDefault());
                }

            }

            try
            {
                foreach (var item in glucoseData)
                {
                    Conn = new ConnectionClass();

                    // Scoped to the selected patient, not to item.PatientId. A null Source makes
                    // ToString throw, which drops the whole batch into the catch before anything
                    // is executed.
                    string CheckQuery = "select * from GlucoseMeasurement where Source = '" + EscapeSqlValue(item.Source.ToString()) + "' AND PatientID = " + GeneralDeclaration.currentSelectedPatientId;
                    DataTable dt = new DataTable();
                    dt = Conn.ExecuteQuery(CheckQuery).Tables[0];

                    //Insert
                    if (dt == null || dt.Rows.Count == 0)
                    {
                        // No row with this Source exists, so a row with the same content is
                        // searched for instead, compared on day, time of day (from
                        // MeasurementTimeWithDate) and both sugar values.
                        StringBuilder stbSelect = new StringBuilder();
                        stbSelect.Append("Select * from GlucoseMeasurement where ");
                        stbSelect.Append(" PatientId = " + item.PatientId + " And ");
                        stbSelect.Append(" Format(MeasurementDate,'yyyyMMdd') = '" + item.MeasurementDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' And ");
                        stbSelect.Append(" Format(MeasurementTime,'hh:nn:ss') = '" + item.MeasurementTimeWithDate.GetValueOrDefault().ToString("HH:mm:ss", GeneralDeclaration.UserMachineCultureInfo) + "' And ");
                        stbSelect.Append(" SugarLevel_mgdl = " + item.SugarLevelMgDL.ToString(GeneralDeclaration.englishCultureInfo) + " And ");
                        stbSelect.Append(" SugarLevel_mmol = " + item.SugarLevelMMOLL.ToString(GeneralDeclaration.englishCultureInfo) + " And Isdeleted = false ");


                        DataSet ds = Conn.ExecuteQuery(stbSelect.ToString());

                        // A content match whose GlobalTime is older than the incoming one is
                        // retired at once through DeleteGlucoseMeasurementList. That write happens
                        // right away, outside the batch, so it stays even if the batch later
                        // fails.
                        if (ds != null && ds.Tables[0].Rows.Count > 0)
                        {
                            // Only the first matching row is compared and retired when several
                            // match.
                            bool res = Convert.ToDateTime(ds.Tables[0].Rows[0]["GlobalTime"]) < item.GlobalTime;

                            if (res == true)
                            {
                                List<GlucoseMeasurement> glucose = new List<GlucoseMeasurement>();
                                // The retired row's UpdatedSource is derived from that local row's
                                // own Source, not from the incoming record.
                                glucose.Add(new GlucoseMeasurement { GlucoseMeasurementID = Convert.ToInt32(ds.Tables[0].Rows[0]["GlucoseMeasurementID"]), UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(),
                                                       GeneralDeclaration.currentPatientDetails.DeviceId, Convert.ToString(ds.Tables[0].Rows[0]["Source"])) });
                                DeleteGlucoseMeasurementList(glucose);

                            }
                        }
                        // The record is inserted when no content match exists or when the local
                        // match is older. With a local GlobalTime of 10:00, an incoming 10:05 is
                        // inserted and an incoming 10:00 is skipped. A null incoming GlobalTime
                        // makes the comparison false, so it is skipped as well.
                        bool resnew = ds == null || ds.Tables[0].Rows.Count == 0 || Convert.ToDateTime(ds.Tables[0].Rows[0]["GlobalTime"]) < item.GlobalTime;
                        if (resnew == true)
                        {
                            bool isInvalidData = HelperMethods.CheckForInvalidSugerLevel(item.SugarLevelMgDL, GlucoseUnit.mg_dL);
                            StringBuilder sb = new StringBuilder();
                            // Unlike the local inserts, every audit column (Revision, IsDeleted,
                            // IsNewRecord, Source, UpdatedSource, GlobalTime) is copied from the
                            // incoming record, so the row keeps the sender's identity.
                            sb.Append("Insert Into GlucoseMeasurement(PatientId,MeasurementDate,MeasurementTime,SugarLevel_mgdl, SugarLevel_mmol ,hBA1c,BreadUnits,InsulinLong,Insulin, Comment,IncludeInGraph,StressLevel,IsAddedManually,IsUpdatedManually,DeviceId,Unit, DeviceClassDurationSettingId, Marking,Sports, IsInvalidData, CreatedDate,UpdatedDate,DeletedDate,Revision,RevisionCount,IsDeleted,IsNewRecord,[Source],UpdatedSource,SerialNumber,GlobalTime) ");
                            sb.Append("values( ");
                            sb.Append(item.PatientId + ", ");
                            sb.Append("'" + item.MeasurementDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            sb.Append("'" + item.MeasurementTimeWithDate.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            sb.Append("'" + item.SugarLevelMgDL.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                            sb.Append("'" + item.SugarLevelMMOLL.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                            sb.Append("'" + item.hBA1c.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                            sb.Append("'" + item.BreadUnits.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                            sb.Append("'" + item.InsulinLong.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                            sb.Append("'" + item.Insulin.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                            // A null comment is stored as SQL NULL here, rather than as text.
                            if (item.Comment == null) sb.Append("Null,");
                            else sb.Append("'" + item.Comment.Replace("'", "''") + "', ");
                            sb.Append(item.IncludeInGraph + ", ");
                            if (!item.StressLevel.HasValue)
                                sb.Append("0,");
                            else
                                sb.Append(item.StressLevel + ", ");
                            sb.Append(item.IsAddedManually + ", ");
                            sb.Append(item.IsUpdatedManually + ",");
                            if (!item.DeviceId.HasValue)
                                sb.Append("0,");
                            else
                                sb.Append(item.DeviceId + ",  ");
                            sb.Append("'" + EscapeSqlValue(item.Unit) + "',  ");
                            sb.Append(item.DeviceClassDurationSettingId + ", ");
                            sb.Append(item.Marking + ", ");
                            sb.Append(item.Sports + ", ");
                            sb.Append(isInvalidData + ", ");
                            // CreatedDate must have a value: Value throws otherwise and the whole
                            // batch is abandoned in the catch.
                            sb.Append("'" + item.CreatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            if (!item.UpdatedDate.HasValue)
                                sb.Append("Null,");
                            else
                            {
                                sb.Append("'" + item.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            }
                            if (!item.DeletedDate.HasValue)
                                sb.Append("Null,");
                            else
                            {
                                sb.Append("'" + item.DeletedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            }
                            sb.Append(item.Revision.ToString() + ", ");
                            sb.Append(item.RevisionCount.ToString() + ", ");
                            sb.Append(item.IsDeleted + ",");
                            sb.Append(item.IsNewRecord + ",");
                            sb.Append("'" + EscapeSqlValue(item.Source) + "',");
                            sb.Append("'" + EscapeSqlValue(item.UpdatedSource) + "',");
                            sb.Append("'" + EscapeSqlValue(item.SerialNumber) + "',");
                            // GlobalTime must have a value for the same reason. The statement is
                            // queued, not executed.
                            sb.Append("'" + item.GlobalTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "')");
                            insert.Add(sb.ToString());
                        }

                    }
                    else
                    {
                        // A record already known by Source is rewritten only when the local
                        // GlobalTime is strictly older. Equal or newer local rows win and produce
                        // no statement.
                        bool result1 = Convert.ToDateTime(dt.Rows[0]["GlobalTime"]) < item.GlobalTime;
                        if (result1 == true)
                        {
                            // Checks whether another non-deleted row with the same content and
                            // unit already exists.
                            StringBuilder stbSelect = new StringBuilder();
                            stbSelect.Append("Select PatientId,GlucoseMeasurementID from GlucoseMeasurement where ");
                            stbSelect.Append(" PatientId = " + item.PatientId + " And ");
                            stbSelect.Append(" Format(MeasurementDate,'yyyyMMdd') = '" + item.MeasurementDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' And ");
                            stbSelect.Append(" Format(MeasurementTime,'hh:nn:ss') = '" + item.MeasurementTimeWithDate.GetValueOrDefault().ToString("HH:mm:ss", GeneralDeclaration.UserMachineCultureInfo) + "' And ");
                            stbSelect.Append(" SugarLevel_mgdl = " + item.SugarLevelMgDL.ToString(GeneralDeclaration.englishCultureInfo) + " And ");
                            stbSelect.Append(" SugarLevel_mmol = " + item.SugarLevelMMOLL.ToString(GeneralDeclaration.englishCultureInfo) + " And ");
                            stbSelect.Append(" Unit =  '" + EscapeSqlValue(item.Unit) + "' And ");
                            stbSelect.Append(" IsDeleted = false ");
                            DataSet ds = Conn.ExecuteQuery(stbSelect.ToString());
                            // A duplicate is only reported as a -1 in the result: the update below
                            // is still queued.
                            if (ds != null && ds.Tables[0].Rows.Count > 0)
                            {
                                result.Add(-1);
                            }
                            bool isInvalidData = HelperMethods.CheckForInvalidSugerLevel(item.SugarLevelMgDL, GlucoseUnit.mg_dL);

                            StringBuilder sb = new StringBuilder();
                            sb.Append("Update GlucoseMeasurement set ");
                            sb.Append(" MeasurementDate ='" + item.MeasurementDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            sb.Append(" MeasurementTime ='" + item.MeasurementTimeWithDate.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            sb.Append(" SugarLevel_mgdl='" + item.SugarLevelMgDL.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            sb.Append(" hBA1c='" + item.hBA1c.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            sb.Append(" BreadUnits='" + item.BreadUnits.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            sb.Append(" InsulinLong='" + item.InsulinLong.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            sb.Append(" Insulin='" + item.Insulin.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            if (item.Comment == null) sb.Append("Comment=Null,");
                            else sb.Append(" Comment = '" + item.Comment.Replace("'", "''") + "', ");
                            sb.Append(" IncludeInGraph=" + item.IncludeInGraph + ",");

                            if (!item.StressLevel.HasValue)
                                sb.Append("StressLevel = 0,");
                            else
                                sb.Append("StressLevel = " + item.StressLevel + ", ");
                            sb.Append(" IsAddedManually=" + item.IsAddedManually + ",");
                            sb.Append(" IsUpdatedManually=" + item.IsUpdatedManually + ",");
                            sb.Append(" Marking=" + item.Marking + ",");
                            sb.Append(" IsInvalidData=" + isInvalidData + ",");
                            sb.Append(" SugarLevel_mmol='" + item.SugarLevelMMOLL.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            sb.Append(" DeviceClassDurationSettingId=" + item.DeviceClassDurationSettingId + ",");
                            // A missing device is written as 0, matching the insert paths.
                            if (!item.DeviceId.HasValue)
                                sb.Append("DeviceId = 0,");
                            else
                                sb.Append(" DeviceId = " + item.DeviceId + ", ");
                            sb.Append(" CreatedDate = '" + item.CreatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            if (!item.UpdatedDate.HasValue)
                                sb.Append("UpdatedDate = Null,");
                            else
                            {
                                sb.Append(" UpdatedDate = '" + item.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            }
                            if (!item.DeletedDate.HasValue)
                                sb.Append("DeletedDate = Null,");
                            else
                            {
                                sb.Append("DeletedDate ='" + item.DeletedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            }
                            // Revision and RevisionCount are copied from the incoming record
                            // rather than raised locally.
                            sb.Append(" Revision = " + item.Revision + ",");
                            sb.Append(" IsDeleted = " + item.IsDeleted + ",");
                            // IsNewRecord is always cleared on update, whereas an insert copies
                            // the incoming flag.
                            sb.Append(" IsNewRecord = false,");
                            sb.Append(" RevisionCount =" + item.RevisionCount + ",");
                            sb.Append(" UpdatedSource = '" + EscapeSqlValue(item.UpdatedSource) + "',");
                            sb.Append(" SerialNumber = '" + EscapeSqlValue(item.SerialNumber) + "',");
                            sb.Append(" GlobalTime = '" + item.GlobalTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            sb.Append(" Unit='" + EscapeSqlValue(item.Unit) + "' ");
                            // The row is chosen by Source alone, without the patient filter used
                            // for the lookup above.
                            sb.Append(" where Source = '" + EscapeSqlValue(item.Source.ToString()) + "' ");
                            update.Add(sb.ToString());
                        }
                    }



                }

                // All inserts run before all updates, after every record has been examined.
                // Everything the batch methods execute comes after any deletes already made in the
                // loop.
                Conn.ExecuteNonQueryList(insert);
                Conn.ExecuteNonQueryList(update);
                // The success marker is appended after any -1 entries: for example [-1, 1] when
                // one update hit a content duplicate, and [1] otherwise.
                result.Add(1);


            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // On an exception, nothing from the batches is executed if the failure came before
                // the calls above. Any earlier -1 entries remain ahead of this one.
                result.Add(-1);
            }
            return result;


        }

        /// <summary>
        /// Queues a JSON snapshot of the reading in the synchronization queue under the glucose
        /// table name, with the patient ID as UserId. A null reading, as returned by a failed or
        /// empty lookup, is ignored. Exceptions are not caught here and reach the caller.
        /// </summary>
        public void InsertGlucoseMeasurementHistory(GlucoseMeasurement glucoseMeasurement)
        {
            if (glucoseMeasurement != null)
            {

                SynchronizationQueue synchronizationQueue = new SynchronizationQueue();
                synchronizationQueue.TableName = MedicationTableList.GlucoseMeasurement.ToString();
                synchronizationQueue.UserId = glucoseMeasurement.PatientId;
                // The whole object is serialized, including the device and duration names added by
                // GetGlucoseMeasurementById, so the queued record can be mapped on the other side.
                synchronizationQueue.RecordData = JsonConvert.SerializeObject(glucoseMeasurement);

                CommonRepository.InsertSynchronizationQueue(synchronizationQueue);
            }
        }
    }
}
