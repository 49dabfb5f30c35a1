/*
 * Moves medication records between the local database and a synchronization process. The read
 * methods load rows from Medication, MeasurementMedicationRef and their _History tables into
 * entity lists. The queue methods serialize one entity to JSON and add it to a synchronization
 * queue, tagged with a table name and the patient. The apply methods take incoming records, look
 * each one up by its Source text, and build insert or update SQL strings. These strings are
 * collected and run in two batches after the loop, so nothing is written until every record has
 * been processed. Failures are logged and reported as null, an error text, or -1 in a result list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using MilaBex.Core;
using MilaBex.Core.Entity;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using static MilaBex.Core.Enums;

namespace MilaBex.Data
{
    public partial class MedicationTakenRepository
    {
        /// <summary>
        /// Returns one item per MeasurementMedicationRef row with IsDeleted = 0, joined to
        /// Medication so that each link carries the medication name.
        /// </summary>
        public List<MeasurementMedicationRef> SelectMedications()
        {
            try
            {
                ConnectionClass objConn = new ConnectionClass();
                string strQuery = "SELECT     MeasurementMedicationRef.MedicationId, Medication.MedicationName, MeasurementMedicationRef.GlucoseMeasurementId, MeasurementMedicationRef.MeasurementID, MeasurementMedicationRef.PatientId " +
                                    "FROM (MeasurementMedicationRef INNER JOIN Medication ON MeasurementMedicationRef.MedicationId = Medication.MedicationId) WHERE (MeasurementMedicationRef.IsDeleted = 0)";

                DataTable dt = new DataTable();
                // Only the first table of the returned DataSet is read. The query produces exactly
                // one table.
                dt = objConn.ExecuteQuery(strQuery).Tables[0];

                // The MeasurementID column is mapped to BPMeasurementId. Both measurement ids are
                // read as int? so that a NULL column becomes null instead of throwing.
                // MedicationId is read as a non-nullable int, so a NULL there throws
                // InvalidCastException and ends in the catch below.
                return (from data in dt.AsEnumerable()
                                           select new MeasurementMedicationRef
                                           {
                                               MedicationId = data.Field<int>("MedicationId"),
                                               MedicationName = data.Field<string>("MedicationName"),
                                               BPMeasurementId = data.Field<int?>("MeasurementID"),
                                               GlucoseMeasurementId = data.Field<int?>("GlucoseMeasurementId"),
                                           }).ToList();
            }
            catch (Exception ex)
            {
                // Any failure, including a missing column or a bad cast, is logged and turned into
                // a null result. Callers must test for null, because a query with no matching rows
                // gives an empty list instead.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// Queues a Medication for synchronization under the MedicationTaken table name, with the
        /// whole object serialized as JSON. It returns the queue insert result as text, an empty
        /// string for null input, or "Error occurred." if an exception is raised. Callers tell
        /// these three outcomes apart by the returned string.
        /// </summary>
        public string InsertMedicationHistory(Medication medication)
        {
            try
            {
                if (medication != null)
                {
                    // UserId comes from the medication's PatientId, so each queue entry is tied to
                    // the patient who owns the record.
                    SynchronizationQueue synchronization = new SynchronizationQueue()
                    {
                        TableName = MedicationTableList.MedicationTaken.ToString(),
                        UserId = medication.PatientId,
                        RecordData = JsonConvert.SerializeObject(medication)
                    };
                    return CommonRepository.InsertSynchronizationQueue(synchronization).ToString();
                }
                return string.Empty;
            }
            catch (Exception exe)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exe);
                return "Error occurred.";
            }
        }

        /// <summary>
        /// Works like InsertMedicationHistory, but tags the entry with the MeasurementMedicationRef
        /// table name and serializes the link object. The return values are the same: queue result
        /// text, empty string for null input, or "Error occurred.".
        /// </summary>
        public string InsertMeasurementMedicationRefHistory(MeasurementMedicationRef measurementMedicationRefObj)
        {
            try
            {
                if (measurementMedicationRefObj != null)
                {
                    SynchronizationQueue synchronization = new SynchronizationQueue()
                    {
                        TableName = MedicationTableList.MeasurementMedicationRef.ToString(),
                        UserId = measurementMedicationRefObj.PatientId,
                        RecordData = JsonConvert.SerializeObject(measurementMedicationRefObj)
                    };
                    return CommonRepository.InsertSynchronizationQueue(synchronization).ToString();
                }
                return string.Empty;
            }
            catch (Exception exe)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exe);
                return "Error occurred.";
            }
        }

        /// <summary>
        /// Loads every Medication_History row for the patient, deleted or not, for sending to
        /// synchronization. patientId is an int, so it is appended to the query as plain digits.
        /// </summary>
        public List<Medication> SelectMedicationsforsynchronization(int patientId)
        {
            try
            {
                ConnectionClass objConn = new ConnectionClass();
                string strQuery = "SELECT * FROM Medication_History where PatientId= " + patientId;

                DataTable dt = objConn.ExecuteQuery(strQuery).Tables[0];

                return (from data in dt.AsEnumerable()
                                      select new Medication
                                      {
                                          // Strength, Dose and Revision are read as non-nullable
                                          // types before the helper conversions, so a NULL in any
                                          // of them throws, and the method returns null through
                                          // the catch. MedicationMasterId is normalized so that it
                                          // is never null: a NULL column gives 0, 0 stays 0, and 7
                                          // stays 7.
                                          MedicationId = data.Field<int>("MedicationId"),
                                          PatientId = data.Field<int>("PatientId"),
                                          MedicationName = data.Field<string>("MedicationName"),
                                          Strength = HelperMethods.ConvertToDecimal(data.Field<Decimal>("Strength")),
                                          StrengthUnit = data.Field<string>("StrengthUnit"),
                                          Dose = HelperMethods.ConvertToDecimal(data.Field<Decimal>("Dose")),
                                          DoseUnit = data.Field<string>("DoseUnit"),
                                          HowTaken = data.Field<string>("HowTaken"),
                                          HowOftenTaken = data.Field<string>("HowOftenTaken"),
                                          ReasonForTaking = data.Field<string>("ReasonForTaking"),
                                          Note = data.Field<string>("Note"),
                                          CreatedDate = data.Field<DateTime>("CreatedDate"),
                                          UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                                          DeletedDate = data.Field<DateTime?>("DeletedDate"),
                                          RevisionCount = data.Field<int>("RevisionCount"),
                                          GlobalTime = data.Field<DateTime?>("GlobalTime"),
                                          Revision = HelperMethods.ConvertToInt(data.Field<int>("Revision")),
                                          IsNewRecord = data.Field<bool>("IsNewRecord"),
                                          IsDeleted = data.Field<bool>("IsDeleted"),
                                          MedicationMasterId = data.Field<int?>("MedicationMasterId") != null && data.Field<int?>("MedicationMasterId") != 0 ? data.Field<int?>("MedicationMasterId") : 0,
                                          IsAutoComplete = data.Field<bool>("IsAutocomplete"),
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
        /// Loads every MeasurementMedicationRef_History row for the patient. It maps
        /// MeasurementMedicationId to MeasurementMedicationRefId and MeasurementID to
        /// BPMeasurementId, and keeps every measurement-type id nullable.
        /// </summary>
        public List<MeasurementMedicationRef> SelectMedicationrefforsynchronization(int patientId)
        {
            try
            {
                ConnectionClass objConn = new ConnectionClass();
                string strQuery = "SELECT * FROM MeasurementMedicationRef_History where PatientId= " + patientId;
                DataTable dt = objConn.ExecuteQuery(strQuery).Tables[0];

                return (from data in dt.AsEnumerable()
                                      select new MeasurementMedicationRef
                                      {
                                          MeasurementMedicationRefId = data.Field<int>("MeasurementMedicationId"),
                                          MedicationId = data.Field<int>("MedicationId"),
                                          HowOftenTaken = data.Field<string>("HowOftenTaken"),
                                          Dose = data.Field<decimal>("Dose"),
                                          DoseUnit = data.Field<string>("DoseUnit"),
                                          GlucoseMeasurementId = data.Field<int?>("GlucoseMeasurementId"),
                                          BPMeasurementId = data.Field<int?>("MeasurementID"),
                                          ScaleMeasurementId = data.Field<int?>("ScaleMeasurementID"),
                                          ASMeasurementDetailId = data.Field<int?>("ASMeasurementDetailID"),
                                          POMeasurementID = data.Field<int?>("POMeasurementID"),
                                          PulseMeasurementID = data.Field<int?>("PulseMeasurementID"),
                                          PatientId = data.Field<int>("PatientID"),
                                          CreatedDate = data.Field<DateTime>("CreatedDate"),
                                          RevisionCount = data.Field<int>("RevisionCount"),
                                          GlobalTime = data.Field<DateTime?>("GlobalTime"),
                                          Revision = HelperMethods.ConvertToInt(data.Field<int>("Revision")),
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
        /// Applies incoming Medication records to the local Medication table. Each record is first
        /// linked to a medication master entry. An existing row with the same Source is updated
        /// only when the incoming GlobalTime is later. A record with a new Source is inserted
        /// unless the same patient already has a same-named, undeleted medication with an equal or
        /// later GlobalTime. The returned list holds one 1 for each statement queued, plus a
        /// trailing -1 if an error occurred.
        /// </summary>
        public List<int> InsertUpdateSyncResponceforMedications(List<Medication> medicationData)
        {
            List<int> flag = new List<int>();
            List<string> insert = new List<string>();
            List<string> Update = new List<string>();
            ConnectionClass objconn = new ConnectionClass();
            // The master list is loaded once and reused for every record. This lookup runs before
            // the try block, so an exception here reaches the caller instead of being logged.
            List<MedicationMaster> masterList = GetallmedicationMasterlist();
            foreach (var medication in medicationData)
            {
                // A master entry matches only if all seven fields are equal. Otherwise
                // FirstOrDefault leaves the default id, which is later written as 0. For example,
                // a record whose ReasonForTaking differs from every master entry ends up with
                // MedicationMasterId 0.
                medication.MedicationMasterId = masterList.Where(m => m.MedicationName == medication.MedicationName && m.Strength == medication.Strength && m.Dose == medication.Dose && m.Unit == medication.DoseUnit && m.Type == medication.HowTaken && m.HowOften == medication.HowOftenTaken && m.Reason == medication.ReasonForTaking).Select(t => t.MedicationId).FirstOrDefault();
            }
            try
            {
                foreach (var mTaken in medicationData)
                {
                    objconn = new ConnectionClass();
                    // The Source lookup is filtered by the currently selected patient id from
                    // GeneralDeclaration, not by the record's own PatientId. Single quotes in
                    // Source are doubled so that they stay inside the literal.
                    string selectSql = "select * from [Medication] where Source = '" + mTaken.Source.ToString().Replace("'", "''") + "' AND PatientID = " + GeneralDeclaration.currentSelectedPatientId;
                    DataTable dataTable = new DataTable();
                    dataTable = objconn.ExecuteQuery(selectSql).Tables[0];
                    // No local row shares this Source, so the record is a candidate for insertion.
                    if (dataTable == null || dataTable.Rows.Count == 0)
                    {
                        StringBuilder quer = new StringBuilder();
                        quer.Append("Select * from [Medication] where ");
                        // This second lookup uses the record's PatientId and the medication name.
                        // Only the first matching row is examined after this.
                        quer.Append(" MedicationName = '" + EscapeSqlText(mTaken.MedicationName) + "' And PatientId = " + mTaken.PatientId + " And IsDeleted = false");
                        DataSet dsSameRecord = new DataSet();
                        dsSameRecord = objconn.ExecuteQuery(quer.ToString());
                        // An older same-named medication is deleted before the new one is
                        // inserted. For example, with a stored GlobalTime of 10:00 and an incoming
                        // one of 11:00, the old row is deleted. DeleteMedicationList runs
                        // immediately, while the insert waits for the batch at the end, so a later
                        // exception does not restore the deleted row. If the incoming GlobalTime
                        // is null, the lifted < comparison is false.
                        if (dsSameRecord != null && dsSameRecord.Tables[0].Rows.Count > 0 && (Convert.ToDateTime(dsSameRecord.Tables[0].Rows[0]["GlobalTime"]) < mTaken.GlobalTime))
                        {
                            List<Medication> delList = new List<Medication>();
                            delList.Add(new Medication()
                            {
                                MedicationId = Convert.ToInt32(dsSameRecord.Tables[0].Rows[0]["MedicationId"]),
                                UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, Convert.ToString(dsSameRecord.Tables[0].Rows[0]["Source"]))
                            });
                            DeleteMedicationList(delList);
                        }
                        // An insert happens when there is no same-named medication, or when the
                        // existing one is older. Continuing the example, a stored time of 12:00
                        // against an incoming 11:00 queues nothing and adds no flag entry.
                        if (dsSameRecord == null || dsSameRecord.Tables[0].Rows.Count == 0 || (Convert.ToDateTime(dsSameRecord.Tables[0].Rows[0]["GlobalTime"]) < mTaken.GlobalTime))
                        {
                            StringBuilder query = new StringBuilder();
                            // The values appended below must follow this column order exactly.
                            // IsNewRecord is not listed, so inserted rows take the table's default
                            // for it.
                            query.Append("Insert Into [Medication](PatientId,MedicationName,Strength,StrengthUnit,Dose,DoseUnit,HowTaken,HowOftenTaken,ReasonForTaking,[Note],CreatedDate,UpdatedDate,RevisionCount,Revision,DeletedDate,IsAutocomplete,MedicationMasterId,[Source],[UpdatedSource],GlobalTime,IsDeleted) ");
                            query.Append("values( ");
                            query.Append(mTaken.PatientId + ", ");
                            query.Append("'" + mTaken.MedicationName.Replace("'", "''") + "', ");
                            // Decimals are formatted with the user's machine culture and written
                            // as quoted text. The stored value therefore depends on that culture's
                            // decimal separator.
                            query.Append("'" + mTaken.Strength.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            query.Append("'" + mTaken.StrengthUnit.Replace("'", "''") + "', ");
                            query.Append("'" + mTaken.Dose.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            query.Append("'" + mTaken.DoseUnit.Replace("'", "''") + "',");
                            query.Append("'" + mTaken.HowTaken.Replace("'", "''") + "',");
                            query.Append("'" + mTaken.HowOftenTaken.Replace("'", "''") + "',");
                            query.Append("'" + mTaken.ReasonForTaking.Replace("'", "''") + "',");
                            query.Append("'" + EscapeSqlText(mTaken.Note) + "',");
                            // CreatedDate is required. If it is null, .Value throws, the catch
                            // adds -1, and none of the queued statements run. GlobalTime is
                            // treated the same way further down.
                            query.Append("'" + mTaken.CreatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            if (mTaken.UpdatedDate == null)
                                query.Append("NULL,");
                            else
                                query.Append("'" + mTaken.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            query.Append(mTaken.RevisionCount + ", ");
                            query.Append(mTaken.Revision + ", ");
                            if (mTaken.DeletedDate == null)
                                query.Append("NULL,");
                            else
                                query.Append("'" + mTaken.DeletedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            // A C# bool concatenates as True or False, so the SQL receives those
                            // words as literals.
                            query.Append(mTaken.IsAutoComplete + ",");
                            // Both null and 0 master ids are written as 0.
                            if (mTaken.MedicationMasterId == null || mTaken.MedicationMasterId == 0)
                                query.Append(0 + ",");
                            else
                                query.Append(mTaken.MedicationMasterId + ",");
                            query.Append("'" + EscapeSqlText(mTaken.Source) + "',");
                            query.Append("'" + EscapeSqlText(mTaken.UpdatedSource) + "',");
                            query.Append("'" + mTaken.GlobalTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            query.Append(mTaken.IsDeleted + ")");
                            // Each queued insert adds a 1, so the number of 1 values equals the
                            // number of statements prepared for both batches.
                            insert.Add(query.ToString());
                            flag.Add(1);
                        }
                    }
                    else
                    {
                        // An existing Source row is overwritten only if its stored GlobalTime is
                        // strictly earlier than the incoming one. An equal GlobalTime leaves the
                        // row unchanged.
                        if (Convert.ToDateTime(dataTable.Rows[0]["GlobalTime"]) < mTaken.GlobalTime)
                        {
                            StringBuilder com = new StringBuilder();
                            com.Append("Update Medication set ");
                            com.Append("MedicationName = '" + mTaken.MedicationName.Replace("'", "''") + "', ");
                            com.Append("Strength = '" + mTaken.Strength.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            com.Append("StrengthUnit = '" + mTaken.StrengthUnit.Replace("'", "''") + "', ");
                            com.Append("Dose = '" + mTaken.Dose.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            com.Append("DoseUnit = '" + mTaken.DoseUnit.Replace("'", "''") + "', ");
                            com.Append("HowTaken = '" + mTaken.HowTaken.Replace("'", "''") + "', ");
                            com.Append("HowOftenTaken = '" + mTaken.HowOftenTaken.Replace("'", "''") + "', ");
                            com.Append("ReasonForTaking = '" + mTaken.ReasonForTaking.Replace("'", "''") + "', ");
                            com.Append("[Note] = '" + EscapeSqlText(mTaken.Note) + "', ");
                            com.Append("CreatedDate = '" + mTaken.CreatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            if (mTaken.UpdatedDate == null)
                                com.Append("UpdatedDate = Null,");
                            else
                                com.Append("UpdatedDate = '" + mTaken.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            if (mTaken.DeletedDate == null)
                                com.Append("DeletedDate = Null,");
                            else
                                com.Append("DeletedDate ='" + mTaken.DeletedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            com.Append("RevisionCount = " + mTaken.RevisionCount + ",");
                            com.Append("IsDeleted = " + mTaken.IsDeleted + ",");
                            // An updated row is marked as no longer new, while inserts leave
                            // IsNewRecord to the table default.
                            com.Append("IsNewRecord = false ,");
                            com.Append("IsAutoComplete=" + mTaken.IsAutoComplete + ",");
                            if (mTaken.MedicationMasterId == null || mTaken.MedicationMasterId == 0)
                                com.Append("MedicationMasterId=" + 0 + ",");
                            else
                                com.Append("MedicationMasterId=" + mTaken.MedicationMasterId + ",");
                            com.Append("UpdatedSource='" + EscapeSqlText(mTaken.UpdatedSource) + "',");
                            com.Append("GlobalTime = '" + mTaken.GlobalTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            com.Append("Revision = " + mTaken.Revision);
                            // The update is keyed by Source alone, so it changes every row with
                            // that Source, regardless of patient.
                            com.Append(" where Source = '" + mTaken.Source.ToString().Replace("'", "''") + "' ");
                            Update.Add(com.ToString());
                            flag.Add(1);
                        }
                    }
                }
                // Inserts run before updates. Both batches use the connection created for the last
                // record in the loop.
                objconn.ExecuteNonQueryList(insert);
                objconn.ExecuteNonQueryList(Update);
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // The -1 is appended after any 1 values already added. Callers should test for -1
                // rather than rely on the count.
                flag.Add(-1);
            }
            return flag;
        }

        /// <summary>
        /// Applies incoming records to the MedicationTaken table, matched by Source. A record with
        /// an unknown Source is inserted. Otherwise the existing row is updated with no GlobalTime
        /// comparison, so the incoming data always replaces the stored data.
        /// </summary>
        public List<string> InsertUpdateSyncResponceforMedicationMaster(List<MedicationTaken> measurementsToTaken)
        {
            List<int> flag = new List<int>();
            List<string> insert = new List<string>();
            List<string> Update = new List<string>();
            ConnectionClass objconn = new ConnectionClass();
            try
            {
                foreach (MedicationTaken mTaken in measurementsToTaken)
                {
                    objconn = new ConnectionClass();
                    // This lookup has no patient filter, so a matching Source from any patient
                    // counts as an existing row.
                    string selectSql = "select MedicationTakenId as result from [MedicationTaken] where Source = '" + EscapeSqlText(mTaken.Source) + "'";
                    DataTable dataTable = new DataTable();
                    dataTable = objconn.ExecuteQuery(selectSql).Tables[0];
                    if (dataTable == null || dataTable.Rows.Count == 0)
                    {
                        StringBuilder quer = new StringBuilder();
                        // Unlike the Medication path, this path accepts a null GlobalTime and
                        // writes it as Null.
                        quer.Append("Insert Into [MedicationTaken](MedicationName,CreatedDate,UpdatedDate,DeletedDate,Revision,IsDeleted,GlobalTime,MedicationId,PatientId,MedicationTakenDate,MedicationTakenTime,Strength,StrengthUnit,DoseUnit,HowTaken,HowOftenTaken,ReasonForTaking,Note,Source) ");
                        quer.Append("values( ");
                        quer.Append("'" + mTaken.MedicationName.Replace("'", "''") + "', ");
                        quer.Append("'" + mTaken.CreatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                        if (mTaken.UpdatedDate == null)
                            quer.Append("Null,");
                        else
                            quer.Append("'" + mTaken.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                        if (mTaken.DeletedDate == null)
                            quer.Append("NULL,");
                        else
                            quer.Append("'" + mTaken.DeletedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        quer.Append(mTaken.Revision + ", ");
                        quer.Append(mTaken.IsDeleted + ",");
                        if (mTaken.GlobalTime == null)
                            quer.Append("Null,");
                        else
                            quer.Append("'" + mTaken.GlobalTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        quer.Append(mTaken.MedicationId + ",");
                        quer.Append(mTaken.PatientId + ", ");
                        // The value is cast to object so that Convert.ToString returns an empty
                        // string for null. A missing date or time is therefore stored as ''.
                        quer.Append("'" + Convert.ToString((object)mTaken.MedicationTakenDate).Replace("'", "''") + "',");
                        quer.Append("'" + Convert.ToString((object)mTaken.MedicationTakenTime).Replace("'", "''") + "',");
                        quer.Append("'" + mTaken.Strength.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                        quer.Append("'" + mTaken.StrengthUnit.Replace("'", "''") + "', ");
                        quer.Append("'" + mTaken.DoseUnit.Replace("'", "''") + "',");
                        quer.Append("'" + mTaken.HowTaken.Replace("'", "''") + "',");
                        quer.Append("'" + mTaken.HowOftenTaken.Replace("'", "''") + "',");
                        quer.Append("'" + mTaken.ReasonForTaking.Replace("'", "''") + "',");
                        // Note is escaped with Replace directly, so a null Note throws. The catch
                        // logs the error, and neither batch runs.
                        quer.Append("'" + mTaken.Note.Replace("'", "''") + "',");
                        quer.Append("'" + EscapeSqlText(mTaken.Source) + "')");
                        insert.Add(quer.ToString());
                    }
                    else
                    {
                        // The update rewrites only the name, the dates, IsDeleted, GlobalTime and
                        // Revision. Strength, units, dose details, MedicationId, PatientId and
                        // Note keep their stored values.
                        StringBuilder com = new StringBuilder();
                        com.Append("Update MedicationTaken set ");
                        com.Append("MedicationName = '" + mTaken.MedicationName.Replace("'", "''") + "', ");
                        com.Append("CreatedDate = '" + mTaken.CreatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        if (mTaken.UpdatedDate == null)
                            com.Append("UpdatedDate = Null,");
                        else
                            com.Append("UpdatedDate = '" + mTaken.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        if (mTaken.DeletedDate == null)
                            com.Append("DeletedDate = Null,");
                        else
                            com.Append("DeletedDate ='" + mTaken.DeletedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        com.Append("IsDeleted = " + mTaken.IsDeleted + ",");
                        if (mTaken.GlobalTime == null)
                            com.Append("GlobalTime=Null,");
                        else
                            com.Append("GlobalTime = '" + mTaken.GlobalTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        com.Append("Revision = " + mTaken.Revision);
                        com.Append(" where Source = '" + EscapeSqlText(mTaken.Source) + "' ");
                        Update.Add(com.ToString());
                    }
                }
                // Both batches run only after every record has been turned into SQL, so a failure
                // while building any record stops all writes for this call.
                objconn.ExecuteNonQueryList(insert);
                objconn.ExecuteNonQueryList(Update);
                flag.Add(1);
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                flag.Add(-1);
            }
            return null;
        }

    }
}
