/*
 * Stores and reads patient medications and their links to device measurements in a local database,
 * building each SQL statement as text and running it through ConnectionClass. Every local insert,
 * update or soft delete reads the changed row back and serialises it into the synchronisation
 * queue, except while GeneralDeclaration.IsSynchronization is set. The InsertUpdateSync methods
 * take the other direction: they merge incoming records, matched by Source, and collect insert and
 * update statements that run as batches once the loop ends. Most methods store a new
 * ConnectionClass in the shared oConnectionClass field, and nested calls replace it, so the
 * instance a method ends on may differ from the one it began with.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;

namespace MilaBex.Data
{
    /// <summary>
    /// Holds no state besides the connection field. Dates and decimals pass through
    /// GeneralDeclaration.UserMachineCultureInfo on the way into SQL, and booleans are concatenated
    /// as C# text, so a true flag becomes the literal True in the statement.
    /// </summary>
    public class MedicationRepository
    {
        #region Medications
        /// <summary>
        /// Most methods overwrite this at their start, and any method they call overwrites it
        /// again. Some methods declare a local variable with the same name instead, which leaves
        /// the field as it was. DeleteMultipleMeasurementMedicationRefOnMedicationID is the only
        /// method that relies on a value already being here. It reaches that state because
        /// DeleteMedicationList calls it after setting the field.
        /// </summary>
        ConnectionClass oConnectionClass;

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL literal. Returns null for
        /// null, and concatenating null yields an empty literal ''.
        /// </summary>
        private static string EscapeSql(string value)
        {
            // For example, O'Neil becomes O''Neil, and the database reads that back as O'Neil.
            // Only the single quote is changed, and every other character passes through as it is.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns "Duplicate record found." if the patient already has a live medication with the
        /// same name. On success it returns the affected row count as text, and "Error occurred."
        /// if anything throws. Callers compare these strings.
        /// </summary>
        public string InsertMedication(Medication medication)
        {
            // Every step below, including the existence query, the insert, the identity update and
            // the history queueing, shares one catch. A failure at any step becomes the "Error
            // occurred." string and never an exception.
            try
            {
                // The same instance runs the duplicate check, the insert and the max-id read.
                // SelectMedicationByIdForHistory later replaces the field with its own instance.
                oConnectionClass = new ConnectionClass();
                var ifExistsQuery = new StringBuilder();
                ifExistsQuery.Append("Select MedicationName from [Medication] where ");
                // Only records that are not soft-deleted count as duplicates, so a deleted name
                // can be reused. The comparison is exact text as stored.
                ifExistsQuery.Append(" MedicationName = '" + EscapeSql(medication.MedicationName) + "' And PatientId = " + medication.PatientId + " And IsDeleted = false");
                DataSet ifExistsQueryResult = new DataSet();
                // ExecuteQuery returns a DataSet, and Tables[0] is the single result table of the
                // select.
                ifExistsQueryResult = oConnectionClass.ExecuteQuery(ifExistsQuery.ToString());
                // Any matching row is enough, however many there are. Rows for other patients or
                // soft-deleted rows never reach this table because of the filter above.
                if (ifExistsQueryResult.Tables[0].Rows.Count > 0)
                {
                    // This return comes before any write, so nothing is inserted and nothing is
                    // queued.
                    return "Duplicate record found.";
                }
                else
                {
                    var query = new StringBuilder();
                    // The sixteen columns here pair up one for one, in the same order, with the
                    // sixteen values appended below. Adding a column means adding its value at the
                    // matching position. IsDeleted, Revision, IsNewRecord and UpdatedSource are
                    // not written by this statement.
                    query.Append("Insert Into [Medication](PatientId,MedicationName,Strength,StrengthUnit,Dose,DoseUnit,HowTaken,HowOftenTaken,ReasonForTaking,[Note],CreatedDate,RevisionCount,GlobalTime,IsAutocomplete,MedicationMasterId,Source) ");
                    query.Append("values( ");
                    // PatientId is an integer and is concatenated without quotes.
                    query.Append(medication.PatientId + ", ");
                    // These string fields are dereferenced directly and must not be null, or the
                    // insert throws and is logged. MedicationName, Source and UpdatedSource go
                    // through EscapeSql, which passes null through.
                    query.Append("'" + medication.MedicationName.Replace("'", "''") + "', ");
                    // Decimals and dates are written in the user's machine culture. Reads and
                    // writes elsewhere in this class use the same culture, so they only round-trip
                    // when that culture stays the same.
                    query.Append("'" + medication.Strength.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                    // Each text field below is wrapped in quotes after its single quotes are
                    // doubled. A field holding "twice a day's" is therefore stored as the text
                    // twice a day's.
                    query.Append("'" + medication.StrengthUnit.Replace("'", "''") + "', ");
                    query.Append("'" + medication.Dose.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                    query.Append("'" + medication.DoseUnit.Replace("'", "''") + "',");
                    query.Append("'" + medication.HowTaken.Replace("'", "''") + "',");
                    query.Append("'" + medication.HowOftenTaken.Replace("'", "''") + "',");
                    query.Append("'" + medication.ReasonForTaking.Replace("'", "''") + "',");
                    query.Append("'" + medication.Note.Replace("'", "''") + "',");
                    // CreatedDate records local time. GlobalTime, two values further on, records
                    // UTC. A machine in UTC+2 that saves at 14:00 therefore writes 14:00 here and
                    // 12:00 into GlobalTime.
                    query.Append("'" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                    // RevisionCount is taken from the caller as it stands, and the insert does not
                    // set or increment it.
                    query.Append(medication.RevisionCount.ToString() + ", ");
                    // GlobalTime is stamped in UTC at write time. The synchronisation merges
                    // compare this value to decide which copy wins.
                    query.Append("'" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                    // A C# bool concatenates as True or False, and this text becomes the
                    // IsAutocomplete value.
                    query.Append(medication.IsAutoComplete + ",");
                    // A null master id is written as SQL Null here. The synchronisation insert and
                    // update write 0 in the same case.
                    if (medication.MedicationMasterId != null)
                        query.Append(medication.MedicationMasterId + ",");
                    else
                        query.Append("Null,");
                    query.Append("'" + EscapeSql(medication.Source) + "')");
                    // ExecuteNonQuery returns the affected row count, which is 1 for this
                    // single-row insert when it succeeds.
                    var response = oConnectionClass.ExecuteNonQuery(query.ToString());
                    // When the count is 0, the identity counter and history are left alone and the
                    // method returns "0".
                    if (response > 0)
                    {
                        // Source must be at least 20 characters long, and characters 14 to 19 must
                        // parse as an integer. Otherwise Substring or Convert throws after the row
                        // has been inserted, and the method returns "Error occurred." with no
                        // history queued. The parsed number becomes the patient's last used
                        // identity for the Medication table.
                        new CommonRepository().UpdateLastUsedIdentity(medication.PatientId, MedicationTableList.Medication.ToString(), Convert.ToInt32(medication.Source.Substring(14, 6)));

                        // The new id is taken as the table-wide maximum MedicationId, not one
                        // scoped to this patient. It is read right after the insert so the queued
                        // history describes the row just written. If the table is empty,
                        // FirstOrDefault yields 0.
                        var query1 = "select max(MedicationId) as result from [Medication]";
                        DataTable res = new DataTable();
                        res = oConnectionClass.ExecuteQuery(query1).Tables[0];
                        // The id from this read is the one passed to
                        // SelectMedicationByIdForHistory, so the queued copy comes from that row.
                        int Id = (from data in res.AsEnumerable()
                                  select data.Field<int>("result")).FirstOrDefault();
                        // While a synchronisation merge is running, no history is queued. This
                        // stops incoming records from being queued back for synchronisation.
                        if (!GeneralDeclaration.IsSynchronization)
                            InsertMedicationHistory(SelectMedicationByIdForHistory(Id));
                    }
                    // A successful insert returns "1". The duplicate check and the catch supply
                    // the other two possible strings.
                    return response.ToString();
                }
            }
            catch (Exception exe)
            {
                // The exception is written to the application error log file before the fixed
                // error string is returned.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exe);
                return "Error occurred.";
            }
        }
        /// <summary>
        /// Same return contract as InsertMedication. The duplicate check excludes this record's own
        /// id, so saving a record without renaming it does not report a duplicate.
        /// </summary>
        public string UpdateMedication(Medication medication)
        {
            // As in InsertMedication, every exception is turned into "Error occurred.".
            try
            {
                oConnectionClass = new ConnectionClass();
                // MedicationName is dereferenced here, before any write. A null name therefore
                // throws and leaves the stored row unchanged. The check also limits itself to live
                // rows of the caller's PatientId.
                string ifExistsQuery = "select MedicationName from Medication where MedicationId <> " + medication.MedicationId + " And MedicationName = '" + medication.MedicationName.Replace("'", "''") + "' And PatientId = " + medication.PatientId + " And Isdeleted = false";
                // Only the row count of this table is used, and the names it returns are never
                // read.
                DataTable ifExistsQueryResult = oConnectionClass.ExecuteQuery(ifExistsQuery).Tables[0];
                if (ifExistsQueryResult.Rows.Count > 0)
                {
                    // Nothing is written and nothing is queued when another live record of this
                    // patient has the new name.
                    return "Duplicate record found.";
                }
                else
                {
                    var query = new StringBuilder();
                    query.Append("Update Medication set ");
                    // PatientId is overwritten with the caller's value, so the object must carry
                    // the patient id and not only MedicationId.
                    query.Append("PatientId = " + medication.PatientId + ", ");
                    query.Append("MedicationName = '" + medication.MedicationName.Replace("'", "''") + "', ");
                    query.Append("Strength = '" + medication.Strength.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                    query.Append("StrengthUnit = '" + medication.StrengthUnit.Replace("'", "''") + "', ");
                    query.Append("Dose = '" + medication.Dose.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                    query.Append("DoseUnit = '" + medication.DoseUnit.Replace("'", "''") + "', ");
                    query.Append("HowTaken = '" + medication.HowTaken.Replace("'", "''") + "', ");
                    query.Append("HowOftenTaken = '" + medication.HowOftenTaken.Replace("'", "''") + "', ");
                    query.Append("ReasonForTaking = '" + medication.ReasonForTaking.Replace("'", "''") + "', ");
                    query.Append("[Note] = '" + medication.Note.Replace("'", "''") + "', ");
                    // UpdatedDate gets local time. CreatedDate and Source do not appear in this
                    // SET list, so they keep the values written at insert.
                    query.Append("UpdatedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                    // RevisionCount is taken from the caller, while Revision is incremented by the
                    // database. The two counters are maintained separately.
                    query.Append("RevisionCount = " + medication.RevisionCount + ",");

                    // A null UpdatedSource is written as an empty literal, because EscapeSql
                    // passes null through and concatenation turns it into nothing.
                    query.Append("UpdatedSource = '" + EscapeSql(medication.UpdatedSource) + "',");
                    // Every successful save moves GlobalTime forward to the current UTC time. The
                    // synchronisation merges then treat this row as newer than any copy stamped
                    // before the save.
                    query.Append("GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                    // IsAutoComplete is written as True or False text, as in the insert.
                    query.Append("IsAutocomplete = " + medication.IsAutoComplete + ",");
                    // Unlike the synchronisation update, which writes 0, a null master id clears
                    // the column to NULL here.
                    if (medication.MedicationMasterId == null)
                        query.Append("MedicationMasterId = NULL,");
                    else
                        query.Append("MedicationMasterId = " + medication.MedicationMasterId + ",");
                    // Revision is incremented in SQL so repeated saves advance it even if the
                    // caller's copy is stale.
                    query.Append("Revision = Revision + 1 ");
                    // The row is chosen by MedicationId alone. An id that matches nothing updates
                    // zero rows, and the method returns "0" without queueing history.
                    query.Append("where MedicationId = " + medication.MedicationId);
                    // The returned count drives both the history decision below and the string
                    // returned to the caller.
                    var response = oConnectionClass.ExecuteNonQuery(query.ToString());
                    if (response > 0)
                    {
                        // History is read back after the update so the queued copy carries the
                        // database-side Revision and timestamps.
                        if (!GeneralDeclaration.IsSynchronization)
                            InsertMedicationHistory(SelectMedicationByIdForHistory(medication.MedicationId));
                    }
                    // A one-row update returns "1".
                    return response.ToString();
                }
            }
            catch (Exception exe)
            {
                // The exception is logged before "Error occurred." is returned.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exe);
                return "Error occurred.";
            }
        }
        /// <summary>
        /// Soft-deletes each medication and returns the total number of rows changed. Returns 0 on
        /// an empty list or on failure. An empty list therefore queues nothing and leaves links
        /// untouched.
        /// </summary>
        public int DeleteMedicationList(List<Medication> medicationList)
        {
            // One catch covers the updates, the history reads and the link deletion. Updates that
            // already ran stay in the database even when a later step throws and the method
            // returns 0.
            try
            {
                // This assignment matters beyond the loop.
                // DeleteMultipleMeasurementMedicationRefOnMedicationID, called at the end, uses
                // the field without creating its own instance.
                oConnectionClass = new ConnectionClass();
                // The total is the sum of the per-item counts, so three ids of which one no longer
                // exists give 2.
                int response = 0;
                // A null list throws at this foreach, and the catch turns that into a return of 0.
                foreach (var value in medicationList)
                {
                    Medication medication = value;
                    var query = new StringBuilder();
                    query.Append("Update Medication set ");
                    query.Append("IsDeleted = true, ");
                    // UpdatedSource is the only caller-supplied value besides MedicationId that
                    // reaches the statement.
                    query.Append("UpdatedSource = '" + EscapeSql(medication.UpdatedSource) + "', ");
                    // Revision is advanced in SQL, so it grows by one for every delete call on a
                    // row, even one that is already deleted.
                    query.Append("Revision = Revision + 1, ");
                    // Both counters are incremented here, unlike UpdateMedication, where
                    // RevisionCount comes from the caller.
                    query.Append("RevisionCount = RevisionCount + 1,");

                    // GlobalTime is stamped in UTC and DeletedDate in local time, the same split
                    // as CreatedDate and GlobalTime in the insert.
                    query.Append("GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                    query.Append("DeletedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "' ");
                    // The WHERE has no IsDeleted condition. Deleting a record that is already
                    // soft-deleted still changes one row and counts toward the total.
                    query.Append("where MedicationId = " + medication.MedicationId);
                    // The affected count is added per item. The caller receives this running
                    // total.
                    response = response + oConnectionClass.ExecuteNonQuery(query.ToString());
                }
                // History is queued only after every update has run, and only when at least one
                // row changed. Each record is re-read, so the queued copy shows IsDeleted true.
                if (response > 0)
                {
                    // The list is walked a second time, so every item is re-read after all updates
                    // have run, in the same order as given.
                    foreach (var value in medicationList)
                    {
                        Medication medication = value;

                        // The flag is checked per item, but nothing in this loop changes it, so
                        // either every item is queued or none is.
                        if (!GeneralDeclaration.IsSynchronization)
                            InsertMedicationHistory(SelectMedicationByIdForHistory(medication.MedicationId));
                    }
                }

                // Each stub carries only MedicationId. That id is all the link deletion uses to
                // build its IN list and its WHERE clauses.
                List<MeasurementMedicationRef> lstMeasurementMedicationRef = new List<MeasurementMedicationRef>();
                foreach (var m in medicationList)
                {
                    MeasurementMedicationRef objMeasurementMedicationRef = new MeasurementMedicationRef();
                    objMeasurementMedicationRef.MedicationId = m.MedicationId;
                    lstMeasurementMedicationRef.Add(objMeasurementMedicationRef);
                }
                // Measurement links are soft-deleted only when some medication row changed. Every
                // id in the list is passed, including ids whose update matched nothing.
                if (response != 0)
                    DeleteMultipleMeasurementMedicationRefOnMedicationID(lstMeasurementMedicationRef);
                // The count reflects medication rows only. Link rows changed by the call above are
                // not added to it.
                return response;
            }
            catch (Exception exe)
            {
                // The exception is logged and the method returns 0, which is also what an empty
                // list returns.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exe);
                return 0;
            }
        }
        /// <summary>
        /// Hard-deletes history rows for one patient and returns the count, or 0 on failure.
        /// </summary>
        public int DeletefromMedicationHistoryTable(int patientId)
        {
            try
            {
                // This local connection shadows the field, so the field keeps whatever instance it
                // held before the call.
                ConnectionClass oConnectionClass = new ConnectionClass();
                // Unlike the Medication table, the history table is hard-deleted. The removed rows
                // cannot be restored from this table afterwards.
                string query = "DELETE FROM Medication_History where PatientID = " + patientId;
                // ExecuteNonQuery returns the number of history rows removed. A patient with none
                // returns 0, the same value the catch returns.
                return oConnectionClass.ExecuteNonQuery(query.ToString());
            }
            catch (Exception exe)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exe);
                return 0;
            }
        }
        /// <summary>
        /// Returns only live medications for the patient, with dose and strength display text built
        /// from the lookup tables. Returns null on failure and an empty list when there are none.
        /// </summary>
        public List<Medication> SelectMedicationByPatientId(int patientId)
        {
            try
            {
                // The connection and the lookup repository are created for each call and are not
                // kept beyond the method.
                oConnectionClass = new ConnectionClass();
                var commonRepository = new CommonRepository();
                // Rows come back in the database's order, and no ORDER BY is applied.
                var query = "select * from Medication where IsDeleted = false and PatientID=" + patientId;
                DataTable dt = new DataTable();
                dt = oConnectionClass.ExecuteQuery(query).Tables[0];
                // The lookup list is fetched for the current application culture. The same list
                // object is then assigned to lstDoseUnit on every returned medication, so a change
                // made through one item shows in all of them.
                var lookup = commonRepository.GetLookupDetailsByLookupName(Lookup.DoseUnit.ToString(), GeneralDeclaration.CurrentAppCulture);
                // First pass: DBNull in a non-nullable column makes Field<T> throw, so Strength
                // and Dose must be stored for every row.
                List<Medication> lstMedication = (from DataRow data1 in dt.AsEnumerable()
                                                  select new Medication()
                                                  {
                                                      // In this first pass the display values pair the
                                                      // number with the raw stored unit value. For
                                                      // example, Dose 2 with DoseUnit stored as a code
                                                      // gives that code after the number. The second pass
                                                      // replaces these values with lookup text whenever
                                                      // rows exist.
                                                      MedicationId = HelperMethods.ConvertToInt(data1.Field<int>("MedicationId")),
                                                      MedicationName = HelperMethods.ConvertToString(data1.Field<string>("MedicationName")),
                                                      Strength = HelperMethods.ConvertToDecimal(data1.Field<decimal>("Strength")),
                                                      StrengthUnit = HelperMethods.ConvertToString(data1.Field<string>("StrengthUnit")),
                                                      Dose = HelperMethods.ConvertToDecimal(data1.Field<decimal>("Dose")),
                                                      DoseUnit = HelperMethods.ConvertToString(data1.Field<string>("DoseUnit")),
                                                      HowTaken = HelperMethods.ConvertToString(data1.Field<string>("HowTaken")),
                                                      HowOftenTaken = HelperMethods.ConvertToString(data1.Field<string>("HowOftenTaken")),
                                                      ReasonForTaking = HelperMethods.ConvertToString(data1.Field<string>("ReasonForTaking")),
                                                      Note = HelperMethods.ConvertToString(data1.Field<string>("Note")),
                                                      Source = data1.Field<string>("Source"),
                                                      RevisionCount = data1.Field<int>("RevisionCount"),
                                                      GlobalTime = data1.Field<DateTime?>("GlobalTime"),
                                                      DoseDisplayValue = HelperMethods.ConvertToString(HelperMethods.ConvertToDecimal(data1.Field<decimal>("Dose"))) + " " + HelperMethods.ConvertToString(data1.Field<string>("DoseUnit")),
                                                      StrengthDisplayValue = HelperMethods.ConvertToString(HelperMethods.ConvertToDecimal(data1.Field<decimal>("Strength"))) + " " + HelperMethods.ConvertToString(data1.Field<string>("StrengthUnit")),
                                                      lstDoseUnit = lookup,
                                                  }).ToList();
                // The joins read the shared GeneralDeclaration.lstLookupDetails cache and not the
                // list fetched above, so the display text depends on what that cache holds when
                // this runs. PatientId is set in neither pass, so the returned items leave it
                // unset. DoseDisplayValueOnly uses Dose.ToString() in the current thread culture,
                // where a dose of 2.5 can show as 2,5.
                if (lstMedication != null && lstMedication.Count > 0)
                {
                    // Left joins keep medications whose unit or route has no matching lookup
                    // entry. Their display text becomes empty instead of the row being dropped. A
                    // value that matches two lookup entries produces duplicate rows.
                    return (from data in lstMedication
                                                         join ld in GeneralDeclaration.lstLookupDetails.Where(l => l.Name == Lookup.DoseUnit.ToString()) on data.DoseUnit equals ld.Value into lookuplist
                                                         from ld in lookuplist.DefaultIfEmpty()
                                                         join ld1 in GeneralDeclaration.lstLookupDetails.Where(l => l.Name == Lookup.StrengthUnit.ToString()) on data.StrengthUnit equals ld1.Value into lookuplist1
                                                         from ld1 in lookuplist1.DefaultIfEmpty()
                                                         join ld2 in GeneralDeclaration.lstLookupDetails.Where(l => l.Name == Lookup.HowTaken.ToString()) on data.HowTaken equals ld2.Value into lookuplist2
                                                         from ld2 in lookuplist2.DefaultIfEmpty()
                                                         select new Medication
                                                         {
                                                             // A zero dose shows as empty. Otherwise it shows the
                                                             // number plus the looked-up unit text, for example
                                                             // dose 2 with unit text "tablets" gives "2 tablets".
                                                             DoseDisplayValue = HelperMethods.ConvertToDecimal(data.Dose) == 0 ? string.Empty : HelperMethods.ConvertToString(HelperMethods.ConvertToDecimal(data.Dose)) + " " + (ld == null ? string.Empty : ld.DisplayText),
                                                             DoseUnitDisplayText = ld == null ? string.Empty : ld.DisplayText,
                                                             StrengthDisplayValue = HelperMethods.ConvertToDecimal(data.Strength) == 0 ? string.Empty : HelperMethods.ConvertToString(HelperMethods.ConvertToDecimal(data.Strength)) + " " + (ld1 == null ? string.Empty : ld1.DisplayText),
                                                             HowTakenDisplayValue = ld2 == null ? string.Empty : ld2.DisplayText,
                                                             MedicationId = data.MedicationId,
                                                             MedicationName = data.MedicationName,
                                                             Strength = data.Strength,
                                                             StrengthUnit = data.StrengthUnit,
                                                             Dose = data.Dose,
                                                             DoseUnit = data.DoseUnit,
                                                             HowTaken = data.HowTaken,
                                                             HowOftenTaken = data.HowOftenTaken,
                                                             ReasonForTaking = data.ReasonForTaking,
                                                             Note = data.Note,
                                                             RevisionCount = data.RevisionCount,
                                                             Source=data.Source,
                                                             GlobalTime=data.GlobalTime,
                                                             DoseDisplayValueOnly = (data.Dose > 0) ? data.Dose.ToString() : string.Empty,
                                                             DoseUnitLookupText = ld == null ? string.Empty : ld.DisplayText,
                                                             StrengthUnitLookupText = ld1 == null ? string.Empty : ld1.DisplayText,
                                                             lstDoseUnit=data.lstDoseUnit
                                                         }).ToList();
                }
                else
                {
                    // When the patient has no live rows, this is the empty list from the first
                    // pass and not null.
                    return lstMedication;
                }
            }
            catch (Exception exe)
            {
                // Null is returned only from this catch, which lets callers tell a failure apart
                // from a patient with no medications.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exe);
                return null;
            }
        }
        /// <summary>
        /// Same projection as SelectMedicationByPatientId, across all patients, also carrying
        /// PatientId, master id and the autocomplete flag.
        /// </summary>
        public List<Medication> SelectAllMedication()
        {
            try
            {
                // Everything after the query runs in memory, so the join cost grows with the total
                // number of live medications across all patients.
                oConnectionClass = new ConnectionClass();
                // Only these sixteen columns are selected. Fields such as CreatedDate, Revision
                // and UpdatedSource are therefore never filled on the returned objects.
                string query = "select MedicationId,PatientID,MedicationName,Strength,StrengthUnit,Dose,DoseUnit,HowTaken,HowOftenTaken,ReasonForTaking,[Note],RevisionCount,GlobalTime,IsAutocomplete,MedicationMasterId,Source from Medication where IsDeleted = false";
                DataTable data = new DataTable();
                data = oConnectionClass.ExecuteQuery(query).Tables[0];
                var commonRepository = new CommonRepository();
                // As in SelectMedicationByPatientId, one lookup list object is shared as
                // lstDoseUnit by every item.
                var lookup = commonRepository.GetLookupDetailsByLookupName(Lookup.DoseUnit.ToString(), GeneralDeclaration.CurrentAppCulture);
                List<Medication> lstMedication = (from DataRow data1 in data.AsEnumerable()
                                                  select new Medication()
                                                  {
                                                      // Field<int> and Field<decimal> throw on DBNull, so
                                                      // a NULL in MedicationId, PatientID, Strength, Dose
                                                      // or RevisionCount sends the whole call to the
                                                      // catch. MedicationMasterId and GlobalTime are read
                                                      // as nullable and accept NULL.
                                                      MedicationId = HelperMethods.ConvertToInt(data1.Field<int>("MedicationId")),
                                                      PatientId = HelperMethods.ConvertToInt(data1.Field<int>("PatientID")),
                                                      MedicationName = HelperMethods.ConvertToString(data1.Field<string>("MedicationName")),
                                                      Strength = HelperMethods.ConvertToDecimal(data1.Field<decimal>("Strength")),
                                                      StrengthUnit = HelperMethods.ConvertToString(data1.Field<string>("StrengthUnit")),
                                                      Dose = HelperMethods.ConvertToDecimal(data1.Field<decimal>("Dose")),
                                                      DoseUnit = HelperMethods.ConvertToString(data1.Field<string>("DoseUnit")),
                                                      HowTaken = HelperMethods.ConvertToString(data1.Field<string>("HowTaken")),
                                                      HowOftenTaken = HelperMethods.ConvertToString(data1.Field<string>("HowOftenTaken")),
                                                      ReasonForTaking = HelperMethods.ConvertToString(data1.Field<string>("ReasonForTaking")),
                                                      Note = HelperMethods.ConvertToString(data1.Field<string>("Note")),
                                                      Source = data1.Field<string>("Source"),
                                                      RevisionCount = data1.Field<int>("RevisionCount"),
                                                      GlobalTime = data1.Field<DateTime?>("GlobalTime"),
                                                      DoseDisplayValue = HelperMethods.ConvertToString(HelperMethods.ConvertToDecimal(data1.Field<decimal>("Dose"))) + " " + HelperMethods.ConvertToString(data1.Field<string>("DoseUnit")),
                                                      StrengthDisplayValue = HelperMethods.ConvertToString(HelperMethods.ConvertToDecimal(data1.Field<decimal>("Strength"))) + " " + HelperMethods.ConvertToString(data1.Field<string>("StrengthUnit")),
                                                      lstDoseUnit = lookup,
                                                      MedicationMasterId=data1.Field<int?>("MedicationMasterId"),
                                                      IsAutoComplete=HelperMethods.ConvertToBoolean(data1.Field<bool>("IsAutoComplete")),
                                                  }).ToList();
                // The left joins keep each medication even when a lookup is missing. See
                // SelectMedicationByPatientId.
                if (lstMedication != null && lstMedication.Count > 0)
                {
                    // The lookup joins match those of the per-patient method. The returned entries
                    // also copy PatientId, MedicationMasterId and IsAutoComplete from the first
                    // pass.
                    return (from data2 in lstMedication
                                                         join ld in GeneralDeclaration.lstLookupDetails.Where(l => l.Name == Lookup.DoseUnit.ToString()) on data2.DoseUnit equals ld.Value into lookuplist
                                                         from ld in lookuplist.DefaultIfEmpty()
                                                         join ld1 in GeneralDeclaration.lstLookupDetails.Where(l => l.Name == Lookup.StrengthUnit.ToString()) on data2.StrengthUnit equals ld1.Value into lookuplist1
                                                         from ld1 in lookuplist1.DefaultIfEmpty()
                                                         join ld2 in GeneralDeclaration.lstLookupDetails.Where(l => l.Name == Lookup.HowTaken.ToString()) on data2.HowTaken equals ld2.Value into lookuplist2
                                                         from ld2 in lookuplist2.DefaultIfEmpty()
                                                         select new Medication
                                                         {
                                                             // Carrying PatientId through lets callers group the
                                                             // medications of all patients by owner.
                                                             PatientId = data2.PatientId,
                                                             DoseDisplayValue = HelperMethods.ConvertToDecimal(data2.Dose) == 0 ? string.Empty : HelperMethods.ConvertToString(HelperMethods.ConvertToDecimal(data2.Dose)) + " " + (ld == null ? string.Empty : ld.DisplayText),
                                                             DoseUnitDisplayText = ld == null ? string.Empty : ld.DisplayText,
                                                             StrengthDisplayValue = HelperMethods.ConvertToDecimal(data2.Strength) == 0 ? string.Empty : HelperMethods.ConvertToString(HelperMethods.ConvertToDecimal(data2.Strength)) + " " + (ld1 == null ? string.Empty : ld1.DisplayText),
                                                             HowTakenDisplayValue = ld2 == null ? string.Empty : ld2.DisplayText,
                                                             MedicationId=data2.MedicationId,
                                                             MedicationName=data2.MedicationName,
                                                             Strength=data2.Strength,
                                                             StrengthUnit=data2.StrengthUnit,
                                                             Dose=data2.Dose,
                                                             DoseUnit=data2.DoseUnit,
                                                             HowTaken=data2.HowTaken,
                                                             HowOftenTaken=data2.HowOftenTaken,
                                                             ReasonForTaking=data2.ReasonForTaking,
                                                             Note=data2.Note,
                                                             Source=data2.Source,
                                                             RevisionCount=data2.RevisionCount,
                                                             GlobalTime=data2.GlobalTime,
                                                             DoseDisplayValueOnly=(data2.Dose>0)?data2.Dose.ToString():string.Empty,
                                                             DoseUnitLookupText = ld == null ? string.Empty : ld.DisplayText,
                                                             StrengthUnitLookupText = ld1 == null ? string.Empty : ld1.DisplayText,
                                                             lstDoseUnit = data2.lstDoseUnit,
                                                             MedicationMasterId=data2.MedicationMasterId,
                                                             IsAutoComplete=data2.IsAutoComplete,
                                                         }).ToList();
                }
                else
                {
                    // An empty list is returned when no live medication exists anywhere.
                    return lstMedication;
                }
            }
            catch (Exception exe)
            {
                // A failure is logged, and null is returned instead of a partial list.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exe);
                return null;
            }
        }
        /// <summary>
        /// Returns null both when the id is not found and when it belongs to a soft-deleted record.
        /// </summary>
        public Medication SelectMedicationById(int MedicationId)
        {
            try
            {
                // This is a single read with no lookup join, so the display fields of the result
                // stay unset.
                oConnectionClass = new ConnectionClass();
                // Because of the IsDeleted filter, a soft-deleted record reads as not found.
                // SelectMedicationByIdForHistory is the variant that still sees it.
                var query = "select * from Medication where IsDeleted = false and MedicationId =" + MedicationId;
                DataTable data = new DataTable();
                // MedicationId is the key, so the table holds at most one row.
                data = oConnectionClass.ExecuteQuery(query).Tables[0];

                // The values are taken straight through Field<T>, without the ConvertTo helpers.
                // PatientId, CreatedDate and the audit fields are not mapped, so the result cannot
                // be used to queue history.
                return (from DataRow data1 in data.AsEnumerable()
                                  select new Medication()
                                  {
                                      MedicationId = data1.Field<int>("MedicationId"),
                                      MedicationName = data1.Field<string>("MedicationName"),
                                      Strength = data1.Field<decimal>("Strength"),
                                      StrengthUnit = data1.Field<string>("StrengthUnit"),
                                      Dose = data1.Field<decimal>("Dose"),
                                      DoseUnit = data1.Field<string>("DoseUnit"),
                                      HowTaken = data1.Field<string>("HowTaken"),
                                      HowOftenTaken = data1.Field<string>("HowOftenTaken"),
                                      ReasonForTaking = data1.Field<string>("ReasonForTaking"),
                                      Note = data1.Field<string>("Note"),
                                      Source = data1.Field<string>("Source"),
                                      RevisionCount = data1.Field<int>("RevisionCount"),
                                      GlobalTime = data1.Field<DateTime?>("GlobalTime"),
                                  }).FirstOrDefault();
            }
            catch (Exception exe)
            {
                // A read failure and a missing row both end as null for the caller.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exe);
                return null;
            }
        }
        /// <summary>
        /// Looks a record up by Source regardless of its deleted state. When several rows share a
        /// Source, the first row returned wins.
        /// </summary>
        public Medication SelectMedicationBySource(string source)
        {
            try
            {
                // The connection is created for this one read only.
                oConnectionClass = new ConnectionClass();
                // A null source is written as an empty literal, so the query then matches rows
                // whose Source is stored as empty text.
                var query = "select * from Medication where  Source ='" + EscapeSql(source) + "'";
                DataTable data = new DataTable();
                data = oConnectionClass.ExecuteQuery(query).Tables[0];
                // Unlike the id lookup, this one also maps UpdatedSource. PatientId, CreatedDate
                // and IsDeleted stay unset, so the caller cannot see whether the match is a
                // deleted row.
                return (from DataRow data1 in data.AsEnumerable()
                                  select new Medication()
                                  {
                                      MedicationId = data1.Field<int>("MedicationId"),
                                      MedicationName = data1.Field<string>("MedicationName"),
                                      Strength = data1.Field<decimal>("Strength"),
                                      StrengthUnit = data1.Field<string>("StrengthUnit"),
                                      Dose = data1.Field<decimal>("Dose"),
                                      DoseUnit = data1.Field<string>("DoseUnit"),
                                      HowTaken = data1.Field<string>("HowTaken"),
                                      HowOftenTaken = data1.Field<string>("HowOftenTaken"),
                                      ReasonForTaking = data1.Field<string>("ReasonForTaking"),
                                      Note = data1.Field<string>("Note"),
                                      RevisionCount = data1.Field<int>("RevisionCount"),
                                      GlobalTime = data1.Field<DateTime?>("GlobalTime"),
                                      Source = data1.Field<string>("Source"),
                                      UpdatedSource = data1.Field<string>("UpdatedSource"),
                                  }).FirstOrDefault();
            }
            catch (Exception exe)
            {
                // On failure the method returns null, the same value as for an unknown Source.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exe);
                return null;
            }
        }
        /// <summary>
        /// Unlike SelectMedicationById, this includes deleted rows and every audit column. The
        /// history queue relies on it to capture deletions.
        /// </summary>
        public Medication SelectMedicationByIdForHistory(int MedicationId)
        {
            try
            {
                // This instance replaces the field. A caller that continues with the field
                // afterwards therefore uses this instance.
                oConnectionClass = new ConnectionClass();
                // No IsDeleted filter is applied, so a soft-deleted row is still returned with
                // IsDeleted true.
                var query = "select * from Medication where MedicationId =" + MedicationId;
                DataTable data = new DataTable();
                data = oConnectionClass.ExecuteQuery(query).Tables[0];

                // CreatedDate, Revision, IsDeleted, IsNewRecord and IsAutoComplete are read as
                // non-nullable. A NULL in any of them ends in the catch and returns null, and
                // InsertMedicationHistory then queues nothing.
                return (from DataRow data1 in data.AsEnumerable()
                                  select new Medication()
                                  {
                                      MedicationId = data1.Field<int>("MedicationId"),
                                      PatientId = data1.Field<int>("PatientId"),
                                      MedicationName = data1.Field<string>("MedicationName"),
                                      Strength = data1.Field<decimal>("Strength"),
                                      StrengthUnit = data1.Field<string>("StrengthUnit"),
                                      Dose = data1.Field<decimal>("Dose"),
                                      DoseUnit = data1.Field<string>("DoseUnit"),
                                      HowTaken = data1.Field<string>("HowTaken"),
                                      HowOftenTaken = data1.Field<string>("HowOftenTaken"),
                                      ReasonForTaking = data1.Field<string>("ReasonForTaking"),
                                      Note = data1.Field<string>("Note"),
                                      CreatedDate = data1.Field<DateTime>("CreatedDate"),
                                      UpdatedDate = data1.Field<DateTime?>("UpdatedDate"),
                                      Revision = HelperMethods.ConvertToInt(data1.Field<int>("Revision")),
                                      DeletedDate = data1.Field<DateTime?>("DeletedDate"),
                                      IsDeleted = data1.Field<bool>("IsDeleted"),
                                      RevisionCount = data1.Field<int>("RevisionCount"),
                                      GlobalTime = data1.Field<DateTime?>("GlobalTime"),
                                      IsNewRecord = data1.Field<bool>("IsNewRecord"),
                                      IsAutoComplete = data1.Field<bool>("IsAutoComplete"),
                                      MedicationMasterId = data1.Field<int?>("MedicationMasterId"),
                                      Source = data1.Field<string>("Source"),
                                      UpdatedSource = data1.Field<string>("UpdatedSource"),
                                  }).FirstOrDefault();
            }
            catch (Exception exe)
            {
                // The null returned here also reaches GetSelectedMedicinesByMedictationRefId,
                // whose read of .Source then throws into that method's own catch.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exe);
                return null;
            }
        }

        #endregion

        /// <summary>
        /// InsertMeasurementMedicationRef
        /// </summary>
        /// <param name="measurementMedicationRefObj"></param>
        /// <returns></returns>
        public string InsertMeasurementMedicationRef(MeasurementMedicationRef measurementMedicationRefObj)
        {
            // The single-link insert runs the same sequence as InsertMedication: the insert
            // itself, the identity counter, the max-id read and the history queueing.
            try
            {
                // The max-id read uses this instance. GetSelectedMedicinesByMedictationRefId then
                // replaces it.
                oConnectionClass = new ConnectionClass();
                var query = new StringBuilder();
                query.Append("INSERT INTO MeasurementMedicationRef");
                // There are sixteen columns, matched in order by the values below. SleepMasterId
                // and TemperatureMeasurementID are not in the list, so any value the object
                // carries for them is not stored.
                query.Append("(MedicationId, GlucoseMeasurementId, MeasurementID,ScaleMeasurementID,ASMeasurementDetailID, POMeasurementID,PulseMeasurementID, PatientId, Dose, DoseUnit, HowOftenTaken, CreatedDate, RevisionCount,GlobalTime,IsDeleted,Source)");
                query.Append("VALUES(");
                // MedicationId is an int, written unquoted and never checked against the
                // Medication table here.
                query.Append(measurementMedicationRefObj.MedicationId.ToString() + ",");
                // Each measurement id writes its digits or NULL. A link holding only glucose id 7
                // produces 7 followed by five NULLs in these positions.
                query.Append((measurementMedicationRefObj.GlucoseMeasurementId != null ? measurementMedicationRefObj.GlucoseMeasurementId.Value.ToString() : "NULL") + ",");
                // BPMeasurementId goes into the column named MeasurementID, and every read in this
                // class maps it back the same way.
                query.Append((measurementMedicationRefObj.BPMeasurementId != null ? measurementMedicationRefObj.BPMeasurementId.Value.ToString() : "NULL") + ",");
                query.Append((measurementMedicationRefObj.ScaleMeasurementId != null ? measurementMedicationRefObj.ScaleMeasurementId.Value.ToString() : "NULL") + ",");
                query.Append((measurementMedicationRefObj.ASMeasurementDetailId != null ? measurementMedicationRefObj.ASMeasurementDetailId.Value.ToString() : "NULL") + ",");
                query.Append((measurementMedicationRefObj.POMeasurementID != null ? measurementMedicationRefObj.POMeasurementID.Value.ToString() : "NULL") + ",");
                query.Append((measurementMedicationRefObj.PulseMeasurementID != null ? measurementMedicationRefObj.PulseMeasurementID.Value.ToString() : "NULL") + ",");
                query.Append(measurementMedicationRefObj.PatientId + ",");
                // Dose is written in the machine culture, as in the medication insert.
                query.Append("'" + measurementMedicationRefObj.Dose.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                query.Append("'" + EscapeSql(measurementMedicationRefObj.DoseUnit) + "',");
                query.Append("'" + EscapeSql(measurementMedicationRefObj.HowOftenTaken) + "',");
                // CreatedDate takes local time and the GlobalTime value two places later takes
                // UTC. Neither comes from the object.
                query.Append("'" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                query.Append(measurementMedicationRefObj.RevisionCount.ToString() + ", ");
                query.Append("'" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                // New links always start not deleted.
                query.Append("0,");
                query.Append("'" + EscapeSql(measurementMedicationRefObj.Source) + "')");
                // The affected row count decides whether the follow-up steps run.
                var response = oConnectionClass.ExecuteNonQuery(query.ToString());
                if (response > 0)
                {
                    // Source must be at least 20 characters long with digits in characters 14 to
                    // 19, or this line throws after the row has been inserted and the method
                    // returns "Error occurred.".
                    new CommonRepository().UpdateLastUsedIdentity(measurementMedicationRefObj.PatientId, MedicationTableList.MeasurementMedicationRef.ToString(), Convert.ToInt32(measurementMedicationRefObj.Source.Substring(14, 6)));

                    // The link's id is the table-wide maximum, read immediately after the insert.
                    var query1 = "select max(MeasurementMedicationId) as result from MeasurementMedicationRef";
                    DataTable res = new DataTable();
                    res = oConnectionClass.ExecuteQuery(query1).Tables[0];
                    // The id found here is used only to re-read the new link for the history
                    // queue.
                    int Id = (from data in res.AsEnumerable()
                              select data.Field<int>("result")).FirstOrDefault();
                    if (!GeneralDeclaration.IsSynchronization)
                        InsertMeasurementMedicationRefHistory(GetSelectedMedicinesByMedictationRefId(Id));
                }
                // A single successful insert returns "1".
                return response.ToString();
            }
            catch (Exception exe)
            {
                // A failure is logged, and the fixed error string is returned.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exe);
                return "Error occurred.";
            }
        }

        /// <summary>
        /// Inserts each link and counts successes. The count includes rows inserted before a
        /// failure only if nothing throws, because an exception returns "Error occurred." instead.
        /// </summary>
        public string InsertMeasurementMedicationRef(List<MeasurementMedicationRef> lstmeasurementMedicationRef)
        {
            // The batch insert writes every link in its own statement inside one try block.
            try
            {
                // This single instance runs every insert and max-id read in the loop, except where
                // GetSelectedMedicinesByMedictationRefId replaces it.
                oConnectionClass = new ConnectionClass();
                List<string> insertquery = new List<string>();
                // The counter counts only inserts that reported an affected row.
                int record = 0;
                // A null list throws here, and the method returns "Error occurred.".
                foreach (var res in lstmeasurementMedicationRef)
                {
                    var query = new StringBuilder();
                    query.Append("INSERT INTO MeasurementMedicationRef");
                    // There are seventeen columns, including TemperatureMeasurementID but not
                    // SleepMasterId. The values below follow the same order.
                    query.Append("(MedicationId, GlucoseMeasurementId, MeasurementID,ScaleMeasurementID,ASMeasurementDetailID, POMeasurementID,PulseMeasurementID,TemperatureMeasurementID, PatientId, Dose, DoseUnit, HowOftenTaken, CreatedDate,RevisionCount,GlobalTime, IsDeleted,Source)");
                    query.Append("VALUES(");
                    query.Append(res.MedicationId.ToString() + ",");
                    // Each nullable id writes NULL when it has no value.
                    query.Append((res.GlucoseMeasurementId != null ? res.GlucoseMeasurementId.Value.ToString() : "NULL") + ",");
                    query.Append((res.BPMeasurementId != null ? res.BPMeasurementId.Value.ToString() : "NULL") + ",");
                    query.Append((res.ScaleMeasurementId != null ? res.ScaleMeasurementId.Value.ToString() : "NULL") + ",");
                    query.Append((res.ASMeasurementDetailId != null ? res.ASMeasurementDetailId.Value.ToString() : "NULL") + ",");
                    query.Append((res.POMeasurementID != null ? res.POMeasurementID.Value.ToString() : "NULL") + ",");
                    query.Append((res.PulseMeasurementID != null ? res.PulseMeasurementID.Value.ToString() : "NULL") + ",");
                    query.Append((res.TemperatureMeasurementID != null ? res.TemperatureMeasurementID.Value.ToString() : "NULL") + ",");
                    query.Append(res.PatientId + ",");
                    // Dose uses the machine culture, as in the other inserts.
                    query.Append("'" + res.Dose.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                    query.Append("'" + EscapeSql(res.DoseUnit) + "',");
                    query.Append("'" + EscapeSql(res.HowOftenTaken) + "',");
                    query.Append("'" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                    query.Append(res.RevisionCount.ToString() + ", ");
                    query.Append("'" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                    // New links are inserted with IsDeleted set to 0.
                    query.Append("0,");
                    query.Append("'" + EscapeSql(res.Source) + "')");
                    // Each statement runs right away, so the rows already inserted stay in the
                    // database when a later item throws.
                    var response = oConnectionClass.ExecuteNonQuery(query.ToString());
                    if (response > 0)
                    {
                        // The same Source format rule applies to every item. The first malformed
                        // Source stops the loop with the earlier inserts already written.
                        new CommonRepository().UpdateLastUsedIdentity(res.PatientId, MedicationTableList.MeasurementMedicationRef.ToString(), Convert.ToInt32(res.Source.Substring(14, 6)));
                        // The counter goes up only after the identity update succeeds, so an item
                        // whose Source fails to parse is not counted even though its row exists.
                        record++;

                        var query1 = "select max(MeasurementMedicationId) as result from MeasurementMedicationRef";
                        DataTable data = new DataTable();
                        data = oConnectionClass.ExecuteQuery(query1).Tables[0];
                        // The new link is read back by the table-wide maximum id, as in the
                        // single-link insert.
                        int Id = (from data1 in data.AsEnumerable()
                                  select data1.Field<int>("result")).FirstOrDefault();
                        if (!GeneralDeclaration.IsSynchronization)
                            InsertMeasurementMedicationRefHistory(GetSelectedMedicinesByMedictationRefId(Id));
                    }
                }
                // With three successful inserts the method returns "3". An empty list returns "0".
                return record.ToString();
            }
            catch (Exception exe)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exe);
                return "Error occurred.";
            }
        }

        /// <summary>
        /// Replaces the medication links of one measurement. Existing live links for this
        /// measurement and device are soft-deleted and queued first, then the new list is inserted.
        /// A null list clears the measurement's links.
        /// </summary>
        public string InsertSingleMeasurementMedicationRef(List<MeasurementMedicationRef> measurementMedicationRefObj, DeviceClassName currentTab, int MeasurementID = 0)
        {
            // The steps run in this order: soft-delete the existing links, queue them, then insert
            // the new ones. A failure part way leaves the earlier steps in place.
            try
            {
                // SelectMedicationRefByMeasurementId and GetSelectedMedicinesByMedictationRefId
                // both replace this field, so the inserts below run on whichever instance was
                // created last.
                oConnectionClass = new ConnectionClass();
                // The counter counts only inserted rows. Soft-deleted links are not counted.
                int record = 0;
                List<MeasurementMedicationRef> lstSelectedMedicinesByMedictationId = new List<MeasurementMedicationRef>();
                // MeasurementID defaults to 0, which matches no existing link, so nothing is
                // soft-deleted for an unsaved measurement.
                lstSelectedMedicinesByMedictationId = SelectMedicationRefByMeasurementId(MeasurementID.ToString(), currentTab);
                // SelectMedicationRefByMeasurementId returns null on failure, and this foreach
                // then throws before any insert. The method returns "Error occurred." in that
                // case.
                foreach (var res in lstSelectedMedicinesByMedictationId)
                {
                    MeasurementMedicationRef medicinObj = res;
                    // The new UpdatedSource is built from the PC prefix, the release version
                    // number, the current patient's device id and the link's existing Source. It
                    // is stored on the object and then written in the statement below.
                    medicinObj.UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, medicinObj.Source);
                    var query = new StringBuilder();
                    // Only IsDeleted, UpdatedSource, GlobalTime and Revision change. RevisionCount
                    // and DeletedDate are not touched, unlike the medication soft delete.
                    query.Append("Update MeasurementMedicationRef SET IsDeleted = 1 ,UpdatedSource = '" + EscapeSql(medicinObj.UpdatedSource) + "', GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "' , Revision = Revision + 1 WHERE ");
                    // Each link is addressed by its own id, so only the rows returned by the
                    // selection are changed.
                    query.Append(" MeasurementMedicationId = " + medicinObj.MeasurementMedicationRefId);
                    var resp = oConnectionClass.ExecuteNonQuery(query.ToString());
                }
                // History is queued after all soft-deletes so each queued copy already shows
                // IsDeleted.
                foreach (var res in lstSelectedMedicinesByMedictationId)
                {
                    // Each link is re-read by id. GetSelectedMedicinesByMedictationRefId has no
                    // IsDeleted filter, so the soft-deleted state is what gets queued.
                    MeasurementMedicationRef medicinObj = res;

                    if (!GeneralDeclaration.IsSynchronization)
                        InsertMeasurementMedicationRefHistory(GetSelectedMedicinesByMedictationRefId(medicinObj.MeasurementMedicationRefId));
                }
                // A null list skips the insert phase, and the method returns "0" after the
                // removal.
                if (measurementMedicationRefObj != null)
                {
                    foreach (var res in measurementMedicationRefObj)
                    {
                        // The link's own measurement id properties are ignored. The MeasurementID
                        // parameter supplies the only id written.
                        MeasurementMedicationRef objSelectedMedicationData = res;
                        var query = new StringBuilder();
                        query.Append("INSERT INTO MeasurementMedicationRef");
                        // There are eighteen columns, including SleepMasterId and
                        // TemperatureMeasurementID. The eight device columns below follow this
                        // order: glucose, blood pressure, scale, activity, sleep, pulse oximeter,
                        // pulse, temperature.
                        query.Append("(MedicationId, GlucoseMeasurementId, MeasurementID,ScaleMeasurementID, ASMeasurementDetailID,SleepMasterId,POMeasurementID, PulseMeasurementID,TemperatureMeasurementID, PatientId, Dose, DoseUnit, HowOftenTaken, CreatedDate,RevisionCount,GlobalTime, IsDeleted,Source)");
                        query.Append("VALUES(");
                        query.Append(objSelectedMedicationData.MedicationId.ToString() + ",");
                        // Only the column belonging to currentTab receives the measurement id.
                        // Every other measurement column is NULL. For example, with PO and id 42,
                        // only POMeasurementID is 42.
                        query.Append((currentTab.Equals(DeviceClassName.BloodGlucoseMonitor) ? MeasurementID.ToString() : "NULL") + ",");
                        query.Append((currentTab.Equals(DeviceClassName.BloodPressureMonitor) ? MeasurementID.ToString() : "NULL") + ",");
                        query.Append((currentTab.Equals(DeviceClassName.DiagnosticScaleMonitor) ? MeasurementID.ToString() : "NULL") + ",");
                        query.Append((currentTab.Equals(DeviceClassName.ActivitySensor) ? MeasurementID.ToString() : "NULL") + ",");
                        query.Append((currentTab.Equals(DeviceClassName.Sleep) ? MeasurementID.ToString() : "NULL") + ",");
                        query.Append((currentTab.Equals(DeviceClassName.PulseOximeter) ? MeasurementID.ToString() : "NULL") + ",");
                        query.Append((currentTab.Equals(DeviceClassName.Pulse) ? MeasurementID.ToString() : "NULL") + ",");
                        query.Append((currentTab.Equals(DeviceClassName.Temperature) ? MeasurementID.ToString() : "NULL") + ",");
                        // PatientId comes from each item, not from the current patient.
                        query.Append(objSelectedMedicationData.PatientId + ",");
                        // Dose, DoseUnit and HowOftenTaken come from the item, so each link keeps
                        // its own dosing apart from the medication record.
                        query.Append("'" + objSelectedMedicationData.Dose.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        query.Append("'" + EscapeSql(objSelectedMedicationData.DoseUnit) + "',");
                        query.Append("'" + EscapeSql(objSelectedMedicationData.HowOftenTaken) + "',");
                        query.Append("'" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        query.Append(objSelectedMedicationData.RevisionCount.ToString() + ", ");
                        query.Append("'" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        query.Append("0,");
                        query.Append("'" + EscapeSql(objSelectedMedicationData.Source) + "')");
                        // Each insert runs at once and is not collected into a batch.
                        var responseInsertSelectedMedication = oConnectionClass.ExecuteNonQuery(query.ToString());
                        if (responseInsertSelectedMedication > 0)
                        {
                            // Each inserted row's Source must have a parsable integer at
                            // characters 14 to 19, as in InsertMedication.
                            new CommonRepository().UpdateLastUsedIdentity(objSelectedMedicationData.PatientId, MedicationTableList.MeasurementMedicationRef.ToString(), Convert.ToInt32(objSelectedMedicationData.Source.Substring(14, 6)));
                            // The counter goes up after the identity update has succeeded.
                            record++;

                            var query1 = "select max(MeasurementMedicationId) as result from MeasurementMedicationRef";
                            DataTable res2 = new DataTable();
                            res2 = oConnectionClass.ExecuteQuery(query1).Tables[0];
                            // The new link is read back by the table-wide maximum, as in the other
                            // link inserts.
                            int Id = (from data in res2.AsEnumerable()
                                      select data.Field<int>("result")).FirstOrDefault();
                            if (!GeneralDeclaration.IsSynchronization)
                                InsertMeasurementMedicationRefHistory(GetSelectedMedicinesByMedictationRefId(Id));
                        }
                    }
                }
                // The count reflects new rows only. For example, replacing two old links with
                // three new ones returns "3".
                return record.ToString();
            }
            catch (Exception exe)
            {
                // By the time of a failure, the soft-deletes and any earlier inserts may already
                // be committed.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exe);
                return "Error occurred.";
            }
        }
        /// <summary>
        /// Same replace-then-insert as InsertSingleMeasurementMedicationRef for several
        /// measurements. Each medication is linked to each measurement, so two measurements and
        /// three medications give six rows.
        /// </summary>
        public string InsertMultipleMeasurementMedicationRef(List<MeasurementMedicationRef> measurementMedicationRefObj, DeviceClassName currentTab, List<int> MeasurementID)
        {
            // This method follows the same pattern as the single-measurement replace. In addition,
            // it generates a new Source for every inserted row.
            try
            {
                // As in the single version, nested calls replace this field during the run.
                oConnectionClass = new ConnectionClass();
                int record = 0;
                // The flag marks whether the first id has been written yet, so no comma comes
                // before it.
                int n = 0;
                string MeasurementIDCommaSeparated = string.Empty;
                // Builds "1,2,3" for the IN list. An empty MeasurementID list leaves it empty, and
                // the IN clause then gets no values.
                foreach (var res in MeasurementID)
                {
                    // For example, ids 4, 9 and 12 give "4,9,12".
                    int id = res;
                    if (n == 0)
                    {
                        MeasurementIDCommaSeparated = id.ToString();
                        n++;
                    }
                    else
                        MeasurementIDCommaSeparated = MeasurementIDCommaSeparated + "," + id;
                }
                // The ids of all the measurements are gathered into one IN query, so one select
                // covers the existing links of every measurement.
                List<MeasurementMedicationRef> lstSelectedMedicineByMedicationId = new List<MeasurementMedicationRef>();
                lstSelectedMedicineByMedicationId = SelectMedicationRefByMeasurementId(MeasurementIDCommaSeparated, currentTab);
                // A null result from the selection throws here, and the method returns "Error
                // occurred.".
                foreach (MeasurementMedicationRef res in lstSelectedMedicineByMedicationId)
                {
                    MeasurementMedicationRef medicinObj = res;
                    medicinObj.UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, medicinObj.Source);
                    var query = new StringBuilder();
                    // This soft delete sets the same columns as the single version.
                    query.Append("Update MeasurementMedicationRef SET UpdatedSource = '" + EscapeSql(medicinObj.UpdatedSource) + "',IsDeleted = 1, GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "' , Revision = Revision + 1 WHERE ");
                    query.Append(" MeasurementMedicationId = " + medicinObj.MeasurementMedicationRefId);
                    var resp = oConnectionClass.ExecuteNonQuery(query.ToString());
                }
                // The queued copies are read after every soft delete, so they show IsDeleted true.
                foreach (MeasurementMedicationRef res in lstSelectedMedicineByMedicationId)
                {
                    MeasurementMedicationRef medicinObj = res;

                    if (!GeneralDeclaration.IsSynchronization)
                        InsertMeasurementMedicationRefHistory(GetSelectedMedicinesByMedictationRefId(medicinObj.MeasurementMedicationRefId));
                }
                // A null list stops the method after the removal, and it returns "0".
                if (measurementMedicationRefObj != null)
                {
                    // The patient of the first item supplies the identity counter for the whole
                    // batch. A non-null but empty list throws here.
                    int Lastupdatedid = new CommonRepository().GetLastUsedIdentity(measurementMedicationRefObj[0].PatientId, MedicationTableList.MeasurementMedicationRef.ToString()).Counter;
                    // The measurement ids drive the outer loop and the medications the inner loop,
                    // so the rows are inserted grouped by measurement.
                    foreach (var mId in MeasurementID)
                    {
                        foreach (var item in measurementMedicationRefObj)
                        {
                            // The loop variable is the caller's object, so the caller's list ends
                            // up holding the last generated Source for each item.
                            MeasurementMedicationRef objSelectedMedicationData = item;
                            // A fresh Source is generated for every row from the running counter.
                            // The same object is reused for each measurement, so its Source is
                            // overwritten each time.
                            objSelectedMedicationData.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, TablePrefix.MMR.ToString(), Lastupdatedid);
                            // The counter advances per generated row. The last used identity is
                            // also stored after each successful insert.
                            Lastupdatedid++;
                            var query = new StringBuilder();
                            query.Append("INSERT INTO MeasurementMedicationRef");
                            query.Append("(MedicationId, GlucoseMeasurementId, MeasurementID, ScaleMeasurementID, ASMeasurementDetailID,SleepMasterId, POMeasurementID, PulseMeasurementID,TemperatureMeasurementID, PatientId, Dose, DoseUnit, HowOftenTaken, CreatedDate,RevisionCount,GlobalTime, IsDeleted,Source)");
                            query.Append("VALUES(");
                            // MedicationId and the dosing fields come from the medication item,
                            // and the measurement id comes from mId.
                            query.Append(objSelectedMedicationData.MedicationId.ToString() + ",");
                            // mId goes into the one column that matches currentTab, in the same
                            // column order as the single-measurement insert.
                            query.Append((currentTab.Equals(DeviceClassName.BloodGlucoseMonitor) ? mId.ToString() : "NULL") + ",");
                            query.Append((currentTab.Equals(DeviceClassName.BloodPressureMonitor) ? mId.ToString() : "NULL") + ",");
                            query.Append((currentTab.Equals(DeviceClassName.DiagnosticScaleMonitor) ? mId.ToString() : "NULL") + ",");
                            query.Append((currentTab.Equals(DeviceClassName.ActivitySensor) ? mId.ToString() : "NULL") + ",");
                            query.Append((currentTab.Equals(DeviceClassName.Sleep) ? mId.ToString() : "NULL") + ",");
                            query.Append((currentTab.Equals(DeviceClassName.PulseOximeter) ? mId.ToString() : "NULL") + ",");
                            query.Append((currentTab.Equals(DeviceClassName.Pulse) ? mId.ToString() : "NULL") + ",");
                            query.Append((currentTab.Equals(DeviceClassName.Temperature) ? mId.ToString() : "NULL") + ",");
                            query.Append(objSelectedMedicationData.PatientId + ",");
                            query.Append("'" + objSelectedMedicationData.Dose.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            query.Append("'" + EscapeSql(objSelectedMedicationData.DoseUnit) + "',");
                            query.Append("'" + EscapeSql(objSelectedMedicationData.HowOftenTaken) + "',");
                            query.Append("'" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            query.Append(objSelectedMedicationData.RevisionCount.ToString() + ", ");
                            query.Append("'" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            query.Append("0,");
                            query.Append("'" + EscapeSql(objSelectedMedicationData.Source) + "')");
                            // A failed insert gets no identity update and no history, but
                            // Lastupdatedid has already moved on.
                            var response = oConnectionClass.ExecuteNonQuery(query.ToString());
                            if (response > 0)
                            {
                                // The identity is stored from the generated Source, so the parse
                                // relies on GenerateSource placing the counter at characters 14 to
                                // 19.
                                new CommonRepository().UpdateLastUsedIdentity(objSelectedMedicationData.PatientId, MedicationTableList.MeasurementMedicationRef.ToString(), Convert.ToInt32(objSelectedMedicationData.Source.Substring(14, 6)));
                                record++;

                                var query1 = "select max(MeasurementMedicationId) as result from MeasurementMedicationRef";
                                DataTable res2 = new DataTable();
                                res2 = oConnectionClass.ExecuteQuery(query1).Tables[0];
                                // The max-id read-back is repeated for every inserted row.
                                int Id = (from data in res2.AsEnumerable()
                                          select data.Field<int>("result")).FirstOrDefault();
                                if (!GeneralDeclaration.IsSynchronization)
                                    InsertMeasurementMedicationRefHistory(GetSelectedMedicinesByMedictationRefId(Id));
                            }
                        }
                    }
                }
                // For two measurements and three medications with all inserts succeeding, the
                // method returns "6".
                return record.ToString();
            }
            catch (Exception exe)
            {
                // Rows inserted before a failure stay in the database, and their identity updates
                // stay too.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exe);
                return "Error occurred.";
            }
        }
        /// <summary>
        /// Always returns null and never writes anything.
        /// </summary>
        public string UpdateMeasurementMedicationRef(MeasurementMedicationRef measurementMedicationRefObj)
        {
            try
            {
                return null;
            }
            catch (Exception exe)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exe);
                return "Error occurred.";
            }
        }
        /// <summary>
        /// Soft-deletes every live link of the given medications and queues history for each. Uses
        /// the connection already set on this instance, so a connection must have been created by
        /// an earlier call.
        /// </summary>
        public void DeleteMultipleMeasurementMedicationRefOnMedicationID(List<MeasurementMedicationRef> measurementMedicationRefDeletedList)
        {
            // Only the SQL failures inside this method are handled here. The caller receives no
            // result either way.
            try
            {
                // The id list is built from the MedicationId of every stub, in list order.
                string medIds = string.Empty;
                foreach (var m in measurementMedicationRefDeletedList)
                {
                    MeasurementMedicationRef measurementMedicationRefDeleted = m;
                    // For ids 5 and 8 the string becomes "5,8,", and the trim below turns it into
                    // "5,8".
                    medIds = medIds + measurementMedicationRefDeleted.MedicationId + ",";
                }
                // DeleteMedicationList calls this only after at least one row changed, so on that
                // path the list is not empty.
                if (!string.IsNullOrEmpty(medIds))
                    medIds = medIds.TrimEnd(new char[] { ',' });
                // The affected links are collected before the updates, because the query returns
                // only live links. Reading them afterwards would find none.
                List<MeasurementMedicationRef> lstMeasurementMedicationRefForHistory = SelectMEasurementMedicationRefByMedicationId(medIds);
                // This selection call has already stored a new connection in the field, so these
                // updates run on that instance.
                foreach (var m in measurementMedicationRefDeletedList)
                {
                    MeasurementMedicationRef measurementMedicationRefDeleted = m;
                    var query = new StringBuilder();
                    query.Append("Update MeasurementMedicationRef SET UpdatedSource = '" + EscapeSql(measurementMedicationRefDeleted.UpdatedSource) +
                        "' , IsDeleted = 1, GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) +
                        "' , Revision = Revision + 1 WHERE MedicationId =  " + measurementMedicationRefDeleted.MedicationId);
                    // The affected count is not used.
                    var resp = oConnectionClass.ExecuteNonQuery(query.ToString());
                }
                // The links are re-read by id after the updates, so each queued copy shows the
                // deleted state.
                foreach (var m in lstMeasurementMedicationRefForHistory)
                {
                    MeasurementMedicationRef mObj = m;
                    if (!GeneralDeclaration.IsSynchronization)
                        InsertMeasurementMedicationRefHistory(GetSelectedMedicinesByMedictationRefId(mObj.MeasurementMedicationRefId));
                }
            }
            catch (Exception exe)
            {
                // The error is logged, and nothing tells DeleteMedicationList that the link
                // removal failed.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exe);
            }
        }
        /// <summary>
        /// Soft-deletes the live links of the listed measurements of one device type. Items are
        /// identified by the id column matching deviceClassName.
        /// </summary>
        public void DeleteMultipleMeasurementMedicationRef(List<MeasurementMedicationRef> measurementMedicationRefDeletedList, DeviceClassName deviceClassName)
        {
            // Failures are only logged, because the method returns void.
            try
            {
                // The selection and history calls below replace this instance in turn.
                oConnectionClass = new ConnectionClass();
                string MeasurementIDCommaSeparated = string.Empty;
                int n = 0;
                // Only the one id property selected by deviceClassName is read from each item. The
                // other properties are ignored.
                foreach (var m in measurementMedicationRefDeletedList)
                {
                    MeasurementMedicationRef measurementMedicationRefDeleted = m;
                    if (n == 0)
                    {
                        // The first id starts the list and later ids are appended with commas. A
                        // null id prints as empty text.
                        if (deviceClassName == DeviceClassName.BloodPressureMonitor)
                            MeasurementIDCommaSeparated = measurementMedicationRefDeleted.BPMeasurementId.ToString();
                        else if (deviceClassName == DeviceClassName.BloodGlucoseMonitor)
                            MeasurementIDCommaSeparated = measurementMedicationRefDeleted.GlucoseMeasurementId.ToString();
                        else if (deviceClassName == DeviceClassName.DiagnosticScaleMonitor)
                            MeasurementIDCommaSeparated = measurementMedicationRefDeleted.ScaleMeasurementId.ToString();
                        else if (deviceClassName == DeviceClassName.ActivitySensor)
                            MeasurementIDCommaSeparated = measurementMedicationRefDeleted.ASMeasurementDetailId.ToString();
                        else if (deviceClassName == DeviceClassName.Sleep)
                            MeasurementIDCommaSeparated = measurementMedicationRefDeleted.SleepMasterId.ToString();
                        else if (deviceClassName == DeviceClassName.PulseOximeter)
                            MeasurementIDCommaSeparated = measurementMedicationRefDeleted.POMeasurementID.ToString();
                        else if (deviceClassName == DeviceClassName.Pulse)
                            MeasurementIDCommaSeparated = measurementMedicationRefDeleted.PulseMeasurementID.ToString();
                        else if (deviceClassName == DeviceClassName.Temperature)
                            MeasurementIDCommaSeparated = measurementMedicationRefDeleted.TemperatureMeasurementID.ToString();
                        // After the first item the flag switches to the else branch, so every
                        // later id is preceded by a comma. For blood pressure ids 3 and 7 the
                        // result is "3,7".
                        n++;
                    }
                    else
                    {
                        // When deviceClassName matches no branch, nothing is appended for this
                        // item.
                        if (deviceClassName == DeviceClassName.BloodPressureMonitor)
                            MeasurementIDCommaSeparated = MeasurementIDCommaSeparated + "," + measurementMedicationRefDeleted.BPMeasurementId.ToString();
                        else if (deviceClassName == DeviceClassName.BloodGlucoseMonitor)
                            MeasurementIDCommaSeparated = MeasurementIDCommaSeparated + "," + measurementMedicationRefDeleted.GlucoseMeasurementId.ToString();
                        else if (deviceClassName == DeviceClassName.DiagnosticScaleMonitor)
                            MeasurementIDCommaSeparated = MeasurementIDCommaSeparated + "," + measurementMedicationRefDeleted.ScaleMeasurementId.ToString();
                        else if (deviceClassName == DeviceClassName.ActivitySensor)
                            MeasurementIDCommaSeparated = MeasurementIDCommaSeparated + "," + measurementMedicationRefDeleted.ASMeasurementDetailId.ToString();
                        else if (deviceClassName == DeviceClassName.Sleep)
                            MeasurementIDCommaSeparated = MeasurementIDCommaSeparated + "," + measurementMedicationRefDeleted.SleepMasterId.ToString();
                        else if (deviceClassName == DeviceClassName.PulseOximeter)
                            MeasurementIDCommaSeparated = MeasurementIDCommaSeparated + "," + measurementMedicationRefDeleted.POMeasurementID.ToString();
                        else if (deviceClassName == DeviceClassName.Pulse)
                            MeasurementIDCommaSeparated = MeasurementIDCommaSeparated + "," + measurementMedicationRefDeleted.PulseMeasurementID.ToString();
                        else if (deviceClassName == DeviceClassName.Temperature)
                            MeasurementIDCommaSeparated = MeasurementIDCommaSeparated + "," + measurementMedicationRefDeleted.TemperatureMeasurementID.ToString();
                    }
                }
                List<MeasurementMedicationRef> lstSelectedMedicineByMedicationId = new List<MeasurementMedicationRef>();
                // Links are re-read by measurement id, so every live link on those measurements is
                // removed, not only the listed objects.
                lstSelectedMedicineByMedicationId = SelectMedicationRefByMeasurementId(MeasurementIDCommaSeparated, deviceClassName);
                // Each selected link is soft-deleted by its own id, with the same columns as the
                // replace methods.
                foreach (MeasurementMedicationRef res in lstSelectedMedicineByMedicationId)
                {
                    MeasurementMedicationRef medicinObj = res;
                    var query = new StringBuilder();
                    // UpdatedSource is derived from the current device and release and from the
                    // link's own Source, then written into the statement.
                    medicinObj.UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, medicinObj.Source);
                    query.Append("Update MeasurementMedicationRef SET UpdatedSource = '" + EscapeSql(medicinObj.UpdatedSource) + "',IsDeleted = 1 ,GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "' ,Revision = Revision + 1 WHERE  ");
                    query.Append(" MeasurementMedicationId = " + medicinObj.MeasurementMedicationRefId);
                    // The update count is not used.
                    var resp = oConnectionClass.ExecuteNonQuery(query.ToString());
                }
                // The history is read after all the soft deletes, so the queued copies show
                // IsDeleted true.
                foreach (MeasurementMedicationRef res in lstSelectedMedicineByMedicationId)
                {
                    MeasurementMedicationRef medicinObj = res;

                    if (!GeneralDeclaration.IsSynchronization)
                        InsertMeasurementMedicationRefHistory(GetSelectedMedicinesByMedictationRefId(medicinObj.MeasurementMedicationRefId));
                }
            }
            catch (Exception exe)
            {
                // The error is logged. Any soft deletes that ran before the failure are kept.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exe);
            }
        }

        /// <summary>
        /// Hard-deletes link history rows for one patient and returns the count, or 0 on failure.
        /// </summary>
        public int DeletefromMeasurementMedicationRefHistoryTable(int patientId)
        {
            // The method mirrors DeletefromMedicationHistoryTable for the link history table.
            try
            {
                // A local connection, so the shared field is left as it was.
                ConnectionClass oConnectionClass = new ConnectionClass();
                // History rows are removed outright, with no soft delete.
                string query = "DELETE FROM MeasurementMedicationRef_History where PatientID = " + patientId;
                // The method returns the number of rows removed. A patient with no rows returns 0.
                return oConnectionClass.ExecuteNonQuery(query.ToString());
            }
            catch (Exception exe)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exe);
                return 0;
            }
        }

        #region update old medication to medication history
        /// <summary>
        /// Reads history rows for the patient. A null or zero master id maps to 0.
        /// </summary>
        public List<Medication> SelectMedicationsforsynchronization(int patientId)
        {
            // The history table is read per patient and mapped with its audit columns.
            try
            {
                // The local connection shadows the field.
                ConnectionClass oConnectionClass = new ConnectionClass();
                // Every history row of the patient is returned, with no IsDeleted filter.
                string query = "SELECT * FROM Medication_History where PatientId= " + patientId;

                DataTable res = oConnectionClass.ExecuteQuery(query).Tables[0];
                // Strength and Dose go through ConvertToDecimal, while the rest use Field<T>
                // directly. UpdatedSource is not mapped, so the returned objects leave it unset.
                return (from data in res.AsEnumerable()
                                                 select new Medication()
                                                 {
                                                     MedicationId = data.Field<int>("MedicationId"),
                                                     PatientId = data.Field<int>("PatientId"),
                                                     MedicationName = data.Field<string>("MedicationName"),
                                                     Strength = HelperMethods.ConvertToDecimal(data.Field<decimal>("Strength")),
                                                     StrengthUnit = data.Field<string>("StrengthUnit"),
                                                     Dose = HelperMethods.ConvertToDecimal(data.Field<decimal>("Dose")),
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
                                                     MedicationMasterId = data.Field<int?>("MedicationMasterId") == null || data.Field<int?>("MedicationMasterId") == 0 ? 0 : data.Field<int?>("MedicationMasterId"),
                                                     IsAutoComplete = data.Field<bool>("IsAutocomplete"),
                                                     Source = data.Field<string>("Source"),
                                                 }).ToList();

            }
            catch (Exception exe)
            {
                // A failure returns null, which is different from the empty list returned for a
                // patient with no history.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exe);
                return null;
            }
        }
        /// <summary>
        /// Reads link history rows for one patient. Sleep and temperature ids are not mapped.
        /// </summary>
        public List<MeasurementMedicationRef> SelectMedicationrefforsynchronization(int patientId)
        {
            // The link history is read per patient, with no IsDeleted filter.
            try
            {
                // A local connection, so the field keeps its value.
                ConnectionClass oConnectionClass = new ConnectionClass();
                string query = "SELECT * FROM MeasurementMedicationRef_History where PatientId= " + patientId;
                DataTable data = oConnectionClass.ExecuteQuery(query).Tables[0];

                // UpdatedDate, DeletedDate and UpdatedSource are also left unmapped. The returned
                // objects carry only the fields listed here.
                return (from DataRow data1 in data.AsEnumerable()
                                                                               select new MeasurementMedicationRef()
                                                                               {
                                                                                   MeasurementMedicationRefId = data1.Field<int>("MeasurementMedicationId"),
                                                                                   MedicationId = data1.Field<int>("MedicationId"),
                                                                                   HowOftenTaken = data1.Field<string>("HowOftenTaken"),
                                                                                   Dose = data1.Field<decimal>("Dose"),
                                                                                   DoseUnit = data1.Field<string>("DoseUnit"),
                                                                                   GlucoseMeasurementId = data1.Field<int?>("GlucoseMeasurementId"),
                                                                                   BPMeasurementId = data1.Field<int?>("MeasurementID"),
                                                                                   ScaleMeasurementId = data1.Field<int?>("ScaleMeasurementID"),
                                                                                   ASMeasurementDetailId = data1.Field<int?>("ASMeasurementDetailID"),
                                                                                   POMeasurementID = data1.Field<int?>("POMeasurementID"),
                                                                                   PulseMeasurementID = data1.Field<int?>("PulseMeasurementID")
,
                                                                                   PatientId = data1.Field<int>("PatientID"),
                                                                                   CreatedDate = data1.Field<DateTime>("CreatedDate"),
                                                                                   RevisionCount = data1.Field<int>("RevisionCount"),
                                                                                   GlobalTime = data1.Field<DateTime?>("GlobalTime"),
                                                                                   Revision = HelperMethods.ConvertToInt(data1.Field<int>("Revision")),
                                                                                   IsNewRecord = data1.Field<bool>("IsNewRecord"),
                                                                                   IsDeleted = data1.Field<bool>("IsDeleted"),
                                                                                   Source = data1.Field<string>("Source"),
                                                                               }).ToList();
            }
            catch (Exception exe)
            {
                // A failure returns null, and an empty history returns an empty list.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exe);
                return null;
            }
        }
        /// <summary>
        /// Merges incoming medications into the local table. Each record becomes a queued insert
        /// when its Source is new for the current patient, or a queued update when it is known and
        /// newer. The result holds one 1 for every statement queued, followed by -1 if anything
        /// failed. For example, three incoming records where one is new, one is a newer copy of a
        /// known Source and one is older give [1,1].
        /// </summary>
        public List<int> InsertUpdateSyncResponceforMedications(List<Medication> medicationData)
        {
            // This list is the only result. Entries are added while statements are queued, before
            // any of them has run.
            List<int> responce = new List<int>();
            // The inserts and updates are kept in separate lists so that all inserts run before
            // any update.
            List<string> insertquery = new List<string>();
            List<string> updatequery = new List<string>();
            // This local connection is replaced on every iteration. The instance from the last
            // iteration runs both batches.
            ConnectionClass oConnectionClass = new ConnectionClass();
            // This call is outside the try and GetallmedicationMasterlist has no catch, so a
            // failure to read the master list reaches the caller as an exception and not as -1.
            List<MedicationMaster> lstAllMedicationMaster = GetallmedicationMasterlist();
            foreach (Medication mlist in medicationData)
            {
                // The master id is written onto the caller's own objects, so the caller's list is
                // changed even if the merge fails later.
                Medication objMedicationData = mlist;
                // Each incoming medication is given the id of the first active master row with
                // exactly the same name. When no name matches, FirstOrDefault leaves it null, and
                // the insert and update below then write 0.
                objMedicationData.MedicationMasterId = lstAllMedicationMaster.Where(t => t.MedicationName == objMedicationData.MedicationName).Select(t => t.MedicationId).FirstOrDefault();
            }
            try
            {
                // The second loop sees the master ids assigned in the first loop.
                foreach (Medication mlist in medicationData)
                {
                    Medication medication = mlist;
                    // Each record gets its own connection for its existence and duplicate checks.
                    oConnectionClass = new ConnectionClass();
                    // Matching is by Source, limited to the currently selected patient, not the
                    // PatientId carried by the incoming record. The duplicate-name check below
                    // uses medication.PatientId instead.
                    var ifExistsQuery = "select * from [Medication] where Source = '" +
                     EscapeSql(medication.Source.ToString()) + "' AND PatientID = " + GeneralDeclaration.currentSelectedPatientId + "";
                    // The DataTable created here is replaced by the query result on the next line.
                    DataTable ifExistsQueryResult = new DataTable();
                    ifExistsQueryResult = oConnectionClass.ExecuteQuery(ifExistsQuery).Tables[0];
                    // An empty result means this Source is new for the current patient.
                    if (ifExistsQueryResult == null || ifExistsQueryResult.Rows.Count == 0)
                    {
                        var duplicateQuery = new StringBuilder();
                        duplicateQuery.Append("Select * from [Medication] where ");
                        duplicateQuery.Append(" MedicationName = '" + EscapeSql(medication.MedicationName) + "' And PatientId = " + medication.PatientId + " And IsDeleted = false");
                        DataSet duplicateQueryResult = new DataSet();
                        // The whole DataSet is kept, and Tables[0] supplies both the row count and
                        // the GlobalTime compared below.
                        duplicateQueryResult = oConnectionClass.ExecuteQuery(duplicateQuery.ToString());
                        // A synchronised record with a new Source can share its name with a live
                        // local record. The incoming record wins only when its GlobalTime is
                        // strictly later. In that case the local record is soft-deleted through
                        // DeleteMedicationList, which also soft-deletes its measurement links and
                        // queues history. This runs before the insert text is built.
                        if (duplicateQueryResult != null && duplicateQueryResult.Tables[0].Rows.Count > 0
                            && medication.GlobalTime > Convert.ToDateTime(duplicateQueryResult.Tables[0].Rows[0]["GlobalTime"]))
                        {
                            // The list holds a single stub carrying only the local row's
                            // MedicationId and a freshly derived UpdatedSource, which is all
                            // DeleteMedicationList reads.
                            List<Medication> dlt = new List<Medication>();
                            dlt.Add(new Medication
                            {
                                MedicationId = Convert.ToInt32(duplicateQueryResult.Tables[0].Rows[0]["MedicationId"]),
                                UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(),GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(),
                                GeneralDeclaration.currentPatientDetails.DeviceId, Convert.ToString(duplicateQueryResult.Tables[0].Rows[0]["Source"])),
                            });
                            // DeleteMedicationList replaces the shared field and not this local
                            // connection, so the batches at the end are not affected by it.
                            DeleteMedicationList(dlt);
                        }
                        // This insert condition mirrors the delete above: insert when no live
                        // record has this name, or when the incoming GlobalTime is later. If the
                        // timestamps are equal or the local one is newer, the incoming record is
                        // dropped and nothing is added to the result list. The GlobalTime of the
                        // first matching row decides.
                        if (duplicateQueryResult == null || duplicateQueryResult.Tables[0].Rows.Count == 0
                            || medication.GlobalTime > Convert.ToDateTime(duplicateQueryResult.Tables[0].Rows[0]["GlobalTime"]))
                        {
                            var query = new StringBuilder();
                            // There are twenty-one columns, matched in order by the values below.
                            // Unlike the local insert, this one copies the remote Revision,
                            // UpdatedDate, DeletedDate, UpdatedSource and IsDeleted so the local
                            // row matches the incoming one. MedicationId is not written.
                            query.Append("Insert Into [Medication](PatientId,MedicationName,Strength,StrengthUnit,Dose,DoseUnit,HowTaken,HowOftenTaken,ReasonForTaking,[Note],CreatedDate,UpdatedDate,RevisionCount,Revision,DeletedDate,IsAutocomplete,MedicationMasterId,[Source],[UpdatedSource],GlobalTime,IsDeleted) ");
                            query.Append("values( ");
                            // PatientId comes from the incoming record here, while the existence
                            // check used the current selected patient.
                            query.Append(medication.PatientId + ", ");
                            query.Append("'" + medication.MedicationName.Replace("'", "''") + "', ");
                            query.Append("'" + medication.Strength.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            query.Append("'" + medication.StrengthUnit.Replace("'", "''") + "', ");
                            query.Append("'" + medication.Dose.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            query.Append("'" + medication.DoseUnit.Replace("'", "''") + "',");
                            query.Append("'" + medication.HowTaken.Replace("'", "''") + "',");
                            query.Append("'" + medication.HowOftenTaken.Replace("'", "''") + "',");
                            query.Append("'" + medication.ReasonForTaking.Replace("'", "''") + "',");
                            // Note goes through EscapeSql, so a null note becomes an empty
                            // literal. The other text fields use Replace directly and must not be
                            // null.
                            query.Append("'" + EscapeSql(medication.Note) + "',");
                            // CreatedDate must have a value. Reading Value on null throws, which
                            // sends the whole merge to the catch before either batch has run.
                            query.Append("'" + medication.CreatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            // A missing UpdatedDate is written as NULL, not as an empty string.
                            if (medication.UpdatedDate == null)
                                query.Append("NULL,");
                            else
                                query.Append("'" + medication.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");

                            query.Append(medication.RevisionCount.ToString() + ", ");
                            // Revision is copied from the incoming record and not incremented.
                            query.Append(medication.Revision.ToString() + ", ");
                            if (medication.DeletedDate == null)
                                query.Append("NULL,");
                            else
                                query.Append("'" + medication.DeletedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            query.Append(medication.IsAutoComplete + ",");
                            // A null master id is written as 0 here, while the local insert writes
                            // NULL for the same case.
                            if (medication.MedicationMasterId == null)
                                query.Append(0 + ",");
                            else
                                query.Append(medication.MedicationMasterId + ",");
                            query.Append("'" + EscapeSql(medication.Source) + "',");
                            query.Append("'" + EscapeSql(medication.UpdatedSource) + "',");
                            // GlobalTime must have a value. The incoming timestamp is stored
                            // unchanged, so later merges compare against the remote time.
                            query.Append("'" + medication.GlobalTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            // The incoming deleted state is kept, so a record that was deleted
                            // remotely is inserted already soft-deleted.
                            query.Append(medication.IsDeleted + ")");
                            // The statement is only collected here. It runs at the end of the
                            // method.
                            insertquery.Add(query.ToString());
                            responce.Add(1);
                        }
                    }
                    else
                    {
                        // For a Source that already exists, the local row is overwritten only when
                        // the incoming GlobalTime is strictly later. An equal or older incoming
                        // record is skipped without adding to the result list.
                        if (medication.GlobalTime > Convert.ToDateTime(ifExistsQueryResult.Rows[0]["GlobalTime"]))
                        {
                            var query = new StringBuilder();
                            // PatientId and Source are not in the SET list, so the local row keeps
                            // its owner and its key.
                            query.Append("Update Medication set ");
                            query.Append("MedicationName = '" + medication.MedicationName.Replace("'", "''") + "', ");
                            query.Append("Strength = '" + medication.Strength.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            query.Append("StrengthUnit = '" + medication.StrengthUnit.Replace("'", "''") + "', ");
                            query.Append("Dose = '" + medication.Dose.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            query.Append("DoseUnit = '" + medication.DoseUnit.Replace("'", "''") + "', ");
                            query.Append("HowTaken = '" + medication.HowTaken.Replace("'", "''") + "', ");
                            query.Append("HowOftenTaken = '" + medication.HowOftenTaken.Replace("'", "''") + "', ");
                            query.Append("ReasonForTaking = '" + medication.ReasonForTaking.Replace("'", "''") + "', ");
                            query.Append("[Note] = '" + EscapeSql(medication.Note) + "', ");
                            // CreatedDate is overwritten with the incoming value, unlike the local
                            // update, which never changes it.
                            query.Append("CreatedDate = '" + medication.CreatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            if (medication.UpdatedDate == null)
                                query.Append("UpdatedDate = Null,");
                            else
                                query.Append("UpdatedDate = '" + medication.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");

                            if (medication.DeletedDate == null)
                                query.Append("DeletedDate = Null,");
                            else
                                query.Append("DeletedDate ='" + medication.DeletedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            query.Append("RevisionCount = " + medication.RevisionCount + ",");
                            query.Append("IsDeleted = " + medication.IsDeleted + ",");
                            // IsNewRecord is cleared on every merged update.
                            query.Append("IsNewRecord = false ,");
                            query.Append("IsAutoComplete=" + medication.IsAutoComplete + ",");
                            // As in the insert, a null master id becomes 0.
                            if (medication.MedicationMasterId == null)
                                query.Append("MedicationMasterId=" + 0 + ",");
                            else
                                query.Append("MedicationMasterId=" + medication.MedicationMasterId + ",");
                            query.Append("UpdatedSource='" + EscapeSql(medication.UpdatedSource) + "',");
                            query.Append("GlobalTime = '" + medication.GlobalTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            // Revision is set to the incoming value, not advanced as in
                            // UpdateMedication.
                            query.Append("Revision = " + medication.Revision + "");
                            // The WHERE matches on Source alone, without the patient condition
                            // used by the existence check, so every row with this Source receives
                            // the update.
                            query.Append(" where Source = '" + EscapeSql(medication.Source.ToString()) + "' ");
                            // The update is collected and runs after all inserts.
                            updatequery.Add(query.ToString());
                            // One 1 is added per queued update, whether or not the statement later
                            // changes a row.
                            responce.Add(1);
                        }
                    }
                }
                // Statements are only collected inside the loop. All inserts run here, then all
                // updates. The delete at the duplicate check has already run against the database
                // before either list runs.
                oConnectionClass.ExecuteNonQueryList(insertquery);
                // The return value of ExecuteNonQueryList is not read, so the 1s in the result
                // count queued statements, not affected rows.
                oConnectionClass.ExecuteNonQueryList(updatequery);
            }
            catch (Exception ex)
            {
                // The error is logged before the failure marker is appended.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // On failure the list keeps the 1s already added and gains a trailing -1. Callers
                // must look for -1 rather than count the entries.
                responce.Add(-1);
            }
            // The list is returned even when it is empty, which happens when every incoming record
            // was skipped.
            return responce;
        }

        /// <summary>
        /// Merges master medication records. The existence check looks up the item's MedicationId,
        /// so an item whose id is not present is inserted. Otherwise it becomes an update by
        /// MedicationId.
        /// </summary>
        public List<int> InsertUpdateSyncResponceforMedicationMaster(List<MedicationMaster> medicationData)
        {
            // The result holds a single entry: 1 when both batches ran without throwing, or -1
            // when anything threw.
            List<int> responce = new List<int>();
            List<string> insertquery = new List<string>();
            List<string> updatequery = new List<string>();
            // Replaced on every iteration. The last instance runs both batches.
            ConnectionClass oConnectionClass = new ConnectionClass();
            try
            {

                foreach (MedicationMaster mlist in medicationData)
                {
                    MedicationMaster medication = mlist;
                    // Each item gets its own connection for the existence read.
                    oConnectionClass = new ConnectionClass();
                    // The query reads every master id with no WHERE, once per item. Inserts
                    // collected earlier in this loop have not run yet, so the check cannot see
                    // them.
                    var ifExistsQuery = "select MedicationId as result from [MedicationMaster] ";
                    DataTable ifExistsQueryResult = new DataTable();
                    ifExistsQueryResult = oConnectionClass.ExecuteQuery(ifExistsQuery).Tables[0];
                    // The item counts as new when no row has its MedicationId. Convert.ToInt32
                    // turns each cell into an int before the comparison.
                    if (ifExistsQueryResult == null || !ifExistsQueryResult.AsEnumerable().Any(row => Convert.ToInt32(row["result"]) == medication.MedicationId))
                    {
                        var query = new StringBuilder();
                        // MedicationId is not in the column list, so this insert does not give the
                        // row the incoming id. A later merge of the same item compares against
                        // whatever id the row actually received.
                        query.Append("Insert Into [MedicationMaster](MedicationName,CreatedDate,UpdatedDate,DeletedDate,RevisionCount,Revision,IsDeleted,IsUpdated,GlobalTime) ");
                        query.Append("values( ");
                        query.Append("'" + medication.MedicationName.Replace("'", "''") + "', ");
                        // CreatedDate is written without Value, so on this type it is non-nullable
                        // and always has a value to write.
                        query.Append("'" + medication.CreatedDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                        if (medication.UpdatedDate == null)
                            query.Append("Null,");
                        else
                            query.Append("'" + medication.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                        if (medication.DeletedDate == null)
                            query.Append("NULL,");
                        else
                            query.Append("'" + medication.DeletedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        query.Append(medication.RevisionCount.ToString() + ", ");
                        query.Append(medication.Revision.ToString() + ", ");
                        // IsDeleted and IsUpdated are written as True or False text.
                        query.Append(medication.IsDeleted + ",");
                        query.Append(medication.IsUpdated + ",");
                        // Unlike the medication merge, a null GlobalTime is allowed here and
                        // stored as NULL.
                        if (medication.GlobalTime == null)
                            query.Append("Null)");
                        else
                            query.Append("'" + medication.GlobalTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "')");
                        // The insert is collected and runs after the loop.
                        insertquery.Add(query.ToString());
                    }
                    else
                    {
                        var query = new StringBuilder();
                        query.Append("Update MedicationMaster set ");
                        // The MedicationName from the incoming record overwrites the local one.
                        // Merged medications then match by this new name when they look up their
                        // master id.
                        query.Append("MedicationName = '" + medication.MedicationName.Replace("'", "''") + "', ");
                        query.Append("CreatedDate = '" + medication.CreatedDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                        if (medication.UpdatedDate == null)
                            query.Append("UpdatedDate = Null,");
                        else
                            query.Append("UpdatedDate = '" + medication.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");

                        if (medication.DeletedDate == null)
                            query.Append("DeletedDate = Null,");
                        else
                            query.Append("DeletedDate ='" + medication.DeletedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        query.Append("RevisionCount = " + medication.RevisionCount + ",");
                        query.Append("IsDeleted = " + medication.IsDeleted + ",");
                        query.Append("IsUpdated = " + medication.IsUpdated + ",");
                        if (medication.GlobalTime == null)
                            query.Append("GlobalTime=Null,");
                        else
                            query.Append("GlobalTime = '" + medication.GlobalTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        // Revision is set from the incoming value, not incremented.
                        query.Append("Revision = " + medication.Revision);
                        // Updates are keyed by MedicationId, the same id the existence check
                        // matched on.
                        query.Append(" where MedicationId = " + medication.MedicationId + " ");
                        // The update is collected and runs after every insert.
                        updatequery.Add(query.ToString());
                    }
                }
                // All inserts run first, then all updates. The return values are not read.
                oConnectionClass.ExecuteNonQueryList(insertquery);
                oConnectionClass.ExecuteNonQueryList(updatequery);
                // A single 1 means the whole batch ran, regardless of item count. A -1 means it
                // failed.
                responce.Add(1);
            }
            catch (Exception ex)
            {
                // The error is logged, and -1 becomes the only entry in the list.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                responce.Add(-1);
            }
            return responce;
        }
        /// <summary>
        /// Inserts links whose Source is new for the current patient, and otherwise overwrites
        /// them. There is no GlobalTime comparison here, unlike medications. A successful run
        /// returns an empty list, and a failure returns a list holding -1.
        /// </summary>
        public List<int> InsertUpdateSyncResponceforMedicationsRef(List<MeasurementMedicationRef> measurementMedicationRefList)
        {
            // The list stays empty on success, so callers can only check it for -1.
            List<int> response = new List<int>();
            List<string> insertquery = new List<string>();
            List<string> updatequery = new List<string>();
            // Replaced per item, and the final instance runs both batches.
            ConnectionClass oConnectionClass = new ConnectionClass();
            try
            {
                foreach (var medicationRef in measurementMedicationRefList)
                {
                    // The loop variable is used as it is, and no copy is made.
                    MeasurementMedicationRef measurementMedicationRefObj = medicationRef;
                    // A new connection is created for each link's existence read.
                    oConnectionClass = new ConnectionClass();

                    // Matching uses Source and the currently selected patient, as in the
                    // medication merge. A null Source throws on ToString and aborts the merge.
                    var ifExistsQuery = "select * from [MeasurementMedicationRef] where Source = '" + EscapeSql(measurementMedicationRefObj.Source.ToString()) + "' AND PatientID = " + GeneralDeclaration.currentSelectedPatientId + "";
                    DataTable ifExistsQueryResult = new DataTable();
                    ifExistsQueryResult = oConnectionClass.ExecuteQuery(ifExistsQuery).Tables[0];
                    // No row for this Source and patient means the link is inserted.
                    if (ifExistsQueryResult == null || ifExistsQueryResult.Rows.Count == 0)
                    {
                        var query = new StringBuilder();
                        query.Append("INSERT INTO MeasurementMedicationRef");
                        // There are twenty-one columns matched by the values below. Revision and
                        // IsNewRecord are not written on insert.
                        query.Append("(MedicationId, GlucoseMeasurementId, MeasurementID,ScaleMeasurementID, ASMeasurementDetailID, SleepMasterId,POMeasurementID, PulseMeasurementID,TemperatureMeasurementID, PatientId, Dose, DoseUnit, HowOftenTaken, CreatedDate,UpdatedDate,DeletedDate,RevisionCount,GlobalTime,Source ,UpdatedSource, IsDeleted)");
                        query.Append("VALUES(");
                        // MedicationId is stored as the incoming number and is not mapped to a
                        // local medication id.
                        query.Append(measurementMedicationRefObj.MedicationId.ToString() + ",");
                        // A nullable int with a value prints its digits, for example 7. The null
                        // case writes NULL.
                        query.Append((measurementMedicationRefObj.GlucoseMeasurementId == null ? "NULL" : measurementMedicationRefObj.GlucoseMeasurementId.ToString()) + ",");
                        query.Append((measurementMedicationRefObj.BPMeasurementId == null ? "NULL" : measurementMedicationRefObj.BPMeasurementId.ToString()) + ",");
                        query.Append((measurementMedicationRefObj.ScaleMeasurementId == null ? "NULL" : measurementMedicationRefObj.ScaleMeasurementId.ToString()) + ",");
                        query.Append((measurementMedicationRefObj.ASMeasurementDetailId == null ? "NULL" : measurementMedicationRefObj.ASMeasurementDetailId.ToString()) + ",");
                        // SleepMasterId is written on insert here, although the update branch
                        // below never sets it.
                        query.Append((measurementMedicationRefObj.SleepMasterId == null ? "NULL" : measurementMedicationRefObj.SleepMasterId.ToString()) + ",");
                        query.Append((measurementMedicationRefObj.POMeasurementID == null ? "NULL" : measurementMedicationRefObj.POMeasurementID.ToString()) + ",");
                        query.Append((measurementMedicationRefObj.PulseMeasurementID == null ? "NULL" : measurementMedicationRefObj.PulseMeasurementID.ToString()) + ",");
                        query.Append((measurementMedicationRefObj.TemperatureMeasurementID == null ? "NULL" : measurementMedicationRefObj.TemperatureMeasurementID.ToString()) + ",");
                        // PatientId comes from the incoming link, not from the current selected
                        // patient.
                        query.Append(measurementMedicationRefObj.PatientId + ",");
                        // Dose uses the machine culture on insert.
                        query.Append("'" + measurementMedicationRefObj.Dose.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        query.Append("'" + EscapeSql(measurementMedicationRefObj.DoseUnit) + "',");
                        query.Append("'" + EscapeSql(measurementMedicationRefObj.HowOftenTaken) + "',");
                        // CreatedDate is non-nullable on this type and is always written.
                        query.Append("'" + measurementMedicationRefObj.CreatedDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");

                        // Missing dates are written as NULL.
                        if (measurementMedicationRefObj.UpdatedDate == null)
                            query.Append("Null,");
                        else
                            query.Append("'" + measurementMedicationRefObj.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        if (measurementMedicationRefObj.DeletedDate == null)
                            query.Append("Null,");
                        else
                            query.Append("'" + measurementMedicationRefObj.DeletedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        query.Append(measurementMedicationRefObj.RevisionCount.ToString() + ", ");
                        // GlobalTime must be set. Value on null throws and aborts the whole batch.
                        query.Append("'" + measurementMedicationRefObj.GlobalTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        // The incoming Source is kept, so later merges of the same link find this
                        // row.
                        query.Append("'" + EscapeSql(measurementMedicationRefObj.Source) + "',");
                        query.Append("'" + EscapeSql(measurementMedicationRefObj.UpdatedSource) + "',");
                        // The incoming deleted state is stored unchanged.
                        query.Append(measurementMedicationRefObj.IsDeleted + ")");
                        // The insert is collected and runs after the loop.
                        insertquery.Add(query.ToString());
                    }
                    else
                    {
                        var query1 = new StringBuilder();
                        query1.Append("Update MeasurementMedicationRef set ");
                        // MedicationId is written quoted, as text, in the update.
                        query1.Append("MedicationId = '" + measurementMedicationRefObj.MedicationId + "', ");
                        // Null measurement ids are skipped, so an incoming null never clears an
                        // existing column value.
                        if (measurementMedicationRefObj.GlucoseMeasurementId != null)
                            query1.Append("GlucoseMeasurementId = '" + measurementMedicationRefObj.GlucoseMeasurementId + "', ");
                        // BPMeasurementId is written to the column named MeasurementID.
                        if (measurementMedicationRefObj.BPMeasurementId != null)
                            query1.Append("MeasurementID = '" + measurementMedicationRefObj.BPMeasurementId + "', ");
                        if (measurementMedicationRefObj.ScaleMeasurementId != null)
                            query1.Append("ScaleMeasurementID = '" + measurementMedicationRefObj.ScaleMeasurementId + "', ");
                        if (measurementMedicationRefObj.POMeasurementID != null)
                            query1.Append("POMeasurementID = '" + measurementMedicationRefObj.POMeasurementID + "', ");
                        if (measurementMedicationRefObj.PulseMeasurementID != null)
                            query1.Append("PulseMeasurementID = '" + measurementMedicationRefObj.PulseMeasurementID + "', ");
                        if (measurementMedicationRefObj.ASMeasurementDetailId != null)
                            query1.Append("ASMeasurementDetailID = '" + measurementMedicationRefObj.ASMeasurementDetailId + "', ");
                        // There is no SleepMasterId branch, so an update never changes that
                        // column.
                        if (measurementMedicationRefObj.TemperatureMeasurementID != null)
                            query1.Append("TemperatureMeasurementID = '" + measurementMedicationRefObj.TemperatureMeasurementID + "', ");
                        // PatientId is overwritten from the incoming link.
                        query1.Append("PatientId = '" + measurementMedicationRefObj.PatientId + "', ");
                        // Dose is written with default ToString, not the machine culture used
                        // elsewhere.
                        query1.Append("Dose = '" + measurementMedicationRefObj.Dose + "', ");
                        query1.Append("DoseUnit = '" + EscapeSql(measurementMedicationRefObj.DoseUnit) + "', ");
                        query1.Append("HowOftenTaken = '" + EscapeSql(measurementMedicationRefObj.HowOftenTaken) + "', ");
                        // CreatedDate is overwritten with the incoming value.
                        query1.Append("CreatedDate = '" + measurementMedicationRefObj.CreatedDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                        if (measurementMedicationRefObj.UpdatedDate == null)
                            query1.Append("UpdatedDate = Null,");
                        else
                            query1.Append("UpdatedDate = '" + measurementMedicationRefObj.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");

                        if (measurementMedicationRefObj.DeletedDate == null)
                            query1.Append("DeletedDate = Null,");
                        else
                            query1.Append("DeletedDate ='" + measurementMedicationRefObj.DeletedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        // RevisionCount and IsDeleted are taken from the incoming link.
                        query1.Append("RevisionCount = " + measurementMedicationRefObj.RevisionCount + ",");
                        query1.Append("IsDeleted = " + measurementMedicationRefObj.IsDeleted + ",");
                        query1.Append("UpdatedSource = '" + EscapeSql(measurementMedicationRefObj.UpdatedSource) + "',");
                        // IsNewRecord is cleared on every merged update.
                        query1.Append("IsNewRecord = false ,");
                        // GlobalTime.Value throws on null here as well, which aborts the whole
                        // merge before either batch runs.
                        query1.Append("GlobalTime = '" + measurementMedicationRefObj.GlobalTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        // Revision is set from the incoming link and not advanced.
                        query1.Append("Revision = " + measurementMedicationRefObj.Revision);
                        // The WHERE has no patient condition, so every row with this Source is
                        // updated.
                        query1.Append(" where Source = '" + EscapeSql(measurementMedicationRefObj.Source.ToString()) + "' ");
                        // The update is collected and runs after all inserts.
                        updatequery.Add(query1.ToString());
                    }
                }
                // Inserts run before updates. The return values are ignored.
                oConnectionClass.ExecuteNonQueryList(insertquery);
                oConnectionClass.ExecuteNonQueryList(updatequery);
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // -1 is the only entry a caller can receive.
                response.Add(-1);
            }
            // An empty list means both batches ran without throwing.
            return response;
        }
        /// <summary>
        /// Reads active master medications. There is no try block, so a failure propagates to the
        /// caller.
        /// </summary>
        public List<MedicationMaster> GetallmedicationMasterlist()
        {
            // A local connection, so the shared field stays as it was.
            ConnectionClass oConnectionClass = new ConnectionClass();
            // Soft-deleted master rows are excluded, so a merged medication is never matched to a
            // deleted master name.
            string query = "select * from MedicationMaster where IsDeleted = false";
            DataTable data = new DataTable();
            data = oConnectionClass.ExecuteQuery(query).Tables[0];
            // Field<T> throws on DBNull in non-nullable columns such as CreatedDate, and that
            // exception reaches the caller.
            return (from DataRow data1 in data.AsEnumerable()
                                                        select new MedicationMaster()
                                                        {
                                                            MedicationId = data1.Field<int>("MedicationId"),
                                                            MedicationName = data1.Field<string>("MedicationName"),
                                                            CreatedDate = data1.Field<DateTime>("CreatedDate"),
                                                            UpdatedDate = data1.Field<DateTime?>("UpdatedDate"),
                                                            Revision = HelperMethods.ConvertToInt(data1.Field<int>("Revision")),
                                                            DeletedDate = data1.Field<DateTime?>("DeletedDate"),
                                                            IsDeleted = data1.Field<bool>("IsDeleted"),
                                                            RevisionCount = data1.Field<int>("RevisionCount"),
                                                            GlobalTime = data1.Field<DateTime?>("GlobalTime"),
                                                        }).ToList();
        }
        /// <summary>
        /// Returns null, not an empty list, when the patient has no live links.
        /// </summary>
        public List<MeasurementMedicationRef> GetSelectedMeasurementMedicationRefByPatientID(int patientId)
        {
            // Failures and an empty result both come back as null.
            try
            {
                // The connection is created for this one read.
                oConnectionClass = new ConnectionClass();
                string query = "SELECT * FROM MeasurementMedicationRef where IsDeleted = 0";
                // The patient filter is appended to the live-only condition.
                query = query + " and PatientId=" + patientId;
                DataTable res = new DataTable();
                res = oConnectionClass.ExecuteQuery(query).Tables[0];
                // This check is the reason an empty result returns null.
                if (res != null && res.Rows.Count > 0)
                {
                    // SleepMasterId is not mapped, so links made from sleep records show no
                    // measurement id here. DoseDisplayValueOnly is empty for a zero dose and
                    // otherwise the dose in the current culture.
                    return (from data in res.AsEnumerable()
                                                               select new MeasurementMedicationRef
                                                               {
                                                                   MedicationId = data.Field<int>("MedicationId"),
                                                                   MeasurementMedicationRefId = data.Field<int>("MeasurementMedicationId"),
                                                                   HowOftenTaken = data.Field<string>("HowOftenTaken"),
                                                                   Dose = data.Field<decimal>("Dose"),
                                                                   DoseDisplayValueOnly = data.Field<decimal>("Dose") > 0 ? data.Field<decimal>("Dose").ToString() : string.Empty,
                                                                   DoseUnit = data.Field<string>("DoseUnit"),
                                                                   GlucoseMeasurementId = data.Field<int?>("GlucoseMeasurementId"),
                                                                   BPMeasurementId = data.Field<int?>("MeasurementID"),
                                                                   ScaleMeasurementId = data.Field<int?>("ScaleMeasurementID"),
                                                                   ASMeasurementDetailId = data.Field<int?>("ASMeasurementDetailID"),
                                                                   POMeasurementID = data.Field<int?>("POMeasurementID"),
                                                                   PulseMeasurementID = data.Field<int?>("PulseMeasurementID"),
                                                                   TemperatureMeasurementID = data.Field<int?>("TemperatureMeasurementID"),
                                                                   PatientId = data.Field<int>("PatientID"),
                                                                   Source = data.Field<string>("Source"),
                                                               }).ToList();
                }
                else
                    return null;
            }
            catch (Exception exe)
            {
                // A failure is logged and null is returned, the same as for no rows.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exe);
                return null;
            }
        }
        #endregion

        #region Measurement Medication Ref
        /// <summary>
        /// GetSelectedMedicinesByMedictationRefId
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public MeasurementMedicationRef GetSelectedMedicinesByMedictationRefId(int Id)
        {
            // The delete paths rely on this lookup to queue a link after its soft delete. The
            // method also fills in the Source of every record the link refers to.
            try
            {
                // Each call replaces the shared field, and the repositories called below create
                // their own connections.
                oConnectionClass = new ConnectionClass();
                // There is no IsDeleted filter, so soft-deleted links can be read and queued.
                string query = "SELECT * FROM MeasurementMedicationRef where MeasurementMedicationId = " + Id;
                DataTable data = new DataTable();
                data = oConnectionClass.ExecuteQuery(query).Tables[0];

                // MeasurementMedicationId is the key, so at most one row comes back.
                // FirstOrDefault returns null when there is none.
                var lstMeasurementMedication = (from DataRow data1 in data.AsEnumerable()
                                                select new MeasurementMedicationRef()
                                                {
                                                    MeasurementMedicationRefId = data1.Field<int>("MeasurementMedicationId"),
                                                    MedicationId = data1.Field<int>("MedicationId"),
                                                    GlucoseMeasurementId = data1.Field<int?>("GlucoseMeasurementId"),
                                                    BPMeasurementId = data1.Field<int?>("MeasurementID"),
                                                    ScaleMeasurementId = data1.Field<int?>("ScaleMeasurementID"),
                                                    ASMeasurementDetailId = data1.Field<int?>("ASMeasurementDetailID"),
                                                    SleepMasterId = data1.Field<int?>("SleepMasterId"),
                                                    POMeasurementID = data1.Field<int?>("POMeasurementID"),
                                                    PulseMeasurementID = data1.Field<int?>("PulseMeasurementID"),
                                                    TemperatureMeasurementID = data1.Field<int?>("TemperatureMeasurementID"),
                                                    PatientId = data1.Field<int>("PatientID"),
                                                    Dose = data1.Field<decimal>("Dose"),
                                                    DoseUnit = data1.Field<string>("DoseUnit"),
                                                    HowOftenTaken = data1.Field<string>("HowOftenTaken"),
                                                    CreatedDate = data1.Field<DateTime>("CreatedDate"),
                                                    UpdatedDate = data1.Field<DateTime?>("UpdatedDate"),
                                                    Revision = HelperMethods.ConvertToInt(data1.Field<int>("Revision")),
                                                    DeletedDate = data1.Field<DateTime?>("DeletedDate"),
                                                    IsDeleted = data1.Field<bool>("IsDeleted"),
                                                    RevisionCount = data1.Field<int>("RevisionCount"),
                                                    GlobalTime = data1.Field<DateTime?>("GlobalTime"),
                                                    IsNewRecord = data1.Field<bool>("IsNewRecord"),
                                                    Source = data1.Field<string>("Source"),
                                                    UpdatedSource = data1.Field<string>("UpdatedSource"),
                                                }).FirstOrDefault();
                // With no row the method returns null, and the history methods then queue nothing.
                if (lstMeasurementMedication != null)
                {
                    // The medication is read with SelectMedicationByIdForHistory, so a link to a
                    // soft-deleted medication still gets its Source. When the medication row is
                    // missing, .Source throws and the catch returns null.
                    lstMeasurementMedication.MedicationRecordSource = SelectMedicationByIdForHistory(lstMeasurementMedication.MedicationId).Source;
                    // Each populated measurement id gets the Source of the record it points to.
                    // The queued JSON therefore carries those sources next to the numeric ids.
                    if (lstMeasurementMedication.GlucoseMeasurementId.HasValue)
                        lstMeasurementMedication.GlucoseMeasurementRecordSource = new GlucoseMeasurementRepository().GetGlucoseMeasurementById(lstMeasurementMedication.GlucoseMeasurementId.Value).Source;
                    if (lstMeasurementMedication.BPMeasurementId.HasValue)
                        lstMeasurementMedication.BPMeasurementsRecordSource = new MeasurementsRepository().SelectMeasurementsByMeasurementId(lstMeasurementMedication.BPMeasurementId.Value).Source;
                    if (lstMeasurementMedication.ScaleMeasurementId.HasValue)
                        lstMeasurementMedication.ScaleMeasurementRecordSource = new ScaleMeasurementRepository().GetScaleMeasurementById(lstMeasurementMedication.ScaleMeasurementId.Value).Source;
                    if (lstMeasurementMedication.ASMeasurementDetailId.HasValue)
                        lstMeasurementMedication.ASMeasurementDetailsRecordSource = new ASMeasurementRepository().SelectASMeasurementsDetailsById(lstMeasurementMedication.ASMeasurementDetailId.Value).Source;
                    if (lstMeasurementMedication.SleepMasterId.HasValue)
                        lstMeasurementMedication.SleepMasterRecordSource = new SleepMeasurementRepository().SelectMeasurementsByMeasurementId(lstMeasurementMedication.SleepMasterId.Value).Source;
                    // The pulse oximeter and pulse repositories return lists, and the first entry
                    // is taken. When the list is empty, .Source throws and the whole lookup
                    // returns null.
                    if (lstMeasurementMedication.POMeasurementID.HasValue)
                        lstMeasurementMedication.POMeasurementRecordSource = new PulseOximeterRepository().SelectPulseOximeter(lstMeasurementMedication.POMeasurementID.Value).FirstOrDefault().Source;
                    if (lstMeasurementMedication.PulseMeasurementID.HasValue)
                        lstMeasurementMedication.PulseMeasurementRecordSource = new PulseRepository().SelectPulse(lstMeasurementMedication.PulseMeasurementID.Value).FirstOrDefault().Source;
                    if (lstMeasurementMedication.TemperatureMeasurementID.HasValue)
                        lstMeasurementMedication.TemperatureMeasurementRecordSource = new TemperatureRepository().SelectTemperatureMeasurementsByTemperatureMeasurementID(lstMeasurementMedication.TemperatureMeasurementID.Value).Source;
                }
                // The returned object carries every audit field and the related record sources.
                // The history methods serialise it as it is.
                return lstMeasurementMedication;
            }
            catch (Exception exe)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exe);
                return null;
            }
        }

        /// <summary>
        /// Filters by which measurement column is populated. A device type without a branch, such
        /// as SE, returns links of every type.
        /// </summary>
        public List<MeasurementMedicationRef> GetSelectedMedicinesByPatientID(int patientId, DeviceClassName deviceClassName)
        {
            // Only live links of one patient are returned, filtered by device type.
            string query;
            try
            {
                // The connection is created for this read.
                oConnectionClass = new ConnectionClass();
                // SleepMasterId is not in the column list, so sleep is one of the device types
                // without a branch.
                query = "SELECT MedicationId,HowOftenTaken,Dose,DoseUnit,GlucoseMeasurementId,MeasurementID,ScaleMeasurementID,ASMeasurementDetailID,POMeasurementID,PulseMeasurementID,TemperatureMeasurementID,PatientID,Source FROM MeasurementMedicationRef where IsDeleted = 0";
                if (deviceClassName == DeviceClassName.BloodGlucoseMonitor)
                {
                    query = query + " and GlucoseMeasurementId is not null";
                }
                else if (deviceClassName == DeviceClassName.BloodPressureMonitor)
                {
                    query = query + " and MeasurementID is not null";
                }
                else if (deviceClassName == DeviceClassName.DiagnosticScaleMonitor)
                {
                    query = query + " and ScaleMeasurementID is not null";
                }
                else if (deviceClassName == DeviceClassName.ActivitySensor)
                {
                    query = query + " and ASMeasurementDetailID is not null";
                }
                else if (deviceClassName == DeviceClassName.PulseOximeter)
                {
                    query = query + " and POMeasurementID is not null";
                }
                else if (deviceClassName == DeviceClassName.Pulse)
                {
                    query = query + " and PulseMeasurementID is not null";
                }
                else if (deviceClassName == DeviceClassName.Temperature)
                {
                    query = query + " and TemperatureMeasurementID is not null";
                }
                // The patient filter comes last, after any device condition.
                query = query + " and PatientId=" + patientId;
                DataTable data = new DataTable();
                data = oConnectionClass.ExecuteQuery(query).Tables[0];
                // DoseDisplayValueOnly is empty for a zero dose and otherwise the dose in the
                // current culture.
                return (from DataRow data1 in data.AsEnumerable()
                                                           select new MeasurementMedicationRef()
                                                           {
                                                               MedicationId = data1.Field<int>("MedicationId"),
                                                               HowOftenTaken = data1.Field<string>("HowOftenTaken"),
                                                               Dose = data1.Field<decimal>("Dose"),
                                                               DoseDisplayValueOnly = data1.Field<decimal>("Dose") > 0 ? data1.Field<decimal>("Dose").ToString() : string.Empty,
                                                               DoseUnit = data1.Field<string>("DoseUnit"),
                                                               GlucoseMeasurementId = data1.Field<int?>("GlucoseMeasurementId"),
                                                               BPMeasurementId = data1.Field<int?>("MeasurementID"),
                                                               ScaleMeasurementId = data1.Field<int?>("ScaleMeasurementID"),
                                                               ASMeasurementDetailId = data1.Field<int?>("ASMeasurementDetailID"),
                                                               POMeasurementID = data1.Field<int?>("POMeasurementID"),
                                                               PulseMeasurementID = data1.Field<int?>("PulseMeasurementID"),
                                                               TemperatureMeasurementID = data1.Field<int?>("TemperatureMeasurementID"),
                                                               PatientId = data1.Field<int>("PatientID"),
                                                               Source = data1.Field<string>("Source"),
                                                           }).ToList();
            }
            catch (Exception exe)
            {
                // A failure returns null and an empty result returns an empty list.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exe);
                return null;
            }
        }

        /// <summary>
        /// SelectMedicationByMeasurementId
        /// </summary>
        /// <param name="MeasurementId"></param>
        /// <returns></returns>
        public List<Medication> SelectMedicationByMeasurementId(int MeasurementId, DeviceClassName deviceClassName)
        {
            // Returns the medications linked to one measurement.
            string query;
            try
            {
                // The connection is created for this read.
                oConnectionClass = new ConnectionClass();
                // The subquery's parenthesis opens here and is closed after the device condition.
                // Only the link's IsDeleted is checked, so a soft-deleted medication with a live
                // link is still returned.
                query = "SELECT MedicationId, MedicationName FROM Medication where MedicationId in (SELECT DISTINCT(MedicationId) FROM MeasurementMedicationRef WHERE (IsDeleted = 0)";
                if (deviceClassName == DeviceClassName.BloodGlucoseMonitor)
                {
                    // For example, glucose measurement 42 adds "and GlucoseMeasurementId = 42"
                    // inside the subquery.
                    query = query + " and GlucoseMeasurementId = " + MeasurementId;
                }
                else if (deviceClassName == DeviceClassName.BloodPressureMonitor)
                {
                    query = query + " and MeasurementID = " + MeasurementId;
                }
                else if (deviceClassName == DeviceClassName.DiagnosticScaleMonitor)
                {
                    query = query + " and ScaleMeasurementID = " + MeasurementId;
                }
                else if (deviceClassName == DeviceClassName.ActivitySensor)
                {
                    query = query + " and ASMeasurementDetailID = " + MeasurementId;
                }
                else if (deviceClassName == DeviceClassName.Sleep)
                {
                    query = query + " and SleepMasterId = " + MeasurementId;
                }
                else if (deviceClassName == DeviceClassName.PulseOximeter)
                {
                    query = query + " and POMeasurementID = " + MeasurementId;
                }
                else if (deviceClassName == DeviceClassName.Pulse)
                {
                    query = query + " and PulseMeasurementID = " + MeasurementId;
                }
                else if (deviceClassName == DeviceClassName.Temperature)
                {
                    query = query + " and TemperatureMeasurementID = " + MeasurementId;
                }

                // This closes the IN subquery. A device type without a branch returns every
                // medication that has any live link.
                query = query + ")";
                DataTable data = new DataTable();
                data = oConnectionClass.ExecuteQuery(query).Tables[0];
                // Only the name and id are mapped. The other medication fields stay unset.
                return (from DataRow data1 in data.AsEnumerable()
                                             select new Medication()
                                             {
                                                 MedicationName = data1.Field<string>("MedicationName"),
                                                 MedicationId = data1.Field<int>("MedicationId"),
                                             }).ToList();
            }
            catch (Exception exe)
            {
                // A failure returns null.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exe);
                return null;
            }
        }
        /// <summary>
        /// SelectMedicationRefByMeasurementId
        /// </summary>
        /// <param name="MeasurementId"></param>
        /// <returns></returns>
        public List<MeasurementMedicationRef> SelectMedicationRefByMeasurementId(string MeasurementId, DeviceClassName deviceClassName)
        {
            // Takes either one id or a comma-separated list, such as "4,9", and returns the live
            // links of those measurements.
            string query;
            try
            {
                // The connection is created here. The callers then continue on this instance.
                oConnectionClass = new ConnectionClass();
                // Only live links are matched, so links that are already deleted are not
                // soft-deleted a second time.
                query = "SELECT * FROM MeasurementMedicationRef where IsDeleted = 0  ";
                if (deviceClassName == DeviceClassName.BloodGlucoseMonitor)
                {
                    query = query + " and GlucoseMeasurementId in ( " + MeasurementId;
                }
                else if (deviceClassName == DeviceClassName.BloodPressureMonitor)
                {
                    // For blood pressure with "4,9", the query gets "and MeasurementID in ( 4,9".
                    query = query + " and MeasurementID in ( " + MeasurementId;
                }
                else if (deviceClassName == DeviceClassName.DiagnosticScaleMonitor)
                {
                    query = query + " and ScaleMeasurementID in ( " + MeasurementId;
                }
                else if (deviceClassName == DeviceClassName.ActivitySensor)
                {
                    query = query + " and ASMeasurementDetailID in ( " + MeasurementId;
                }
                else if (deviceClassName == DeviceClassName.Sleep)
                {
                    query = query + " and SleepMasterId in ( " + MeasurementId;
                }
                else if (deviceClassName == DeviceClassName.PulseOximeter)
                {
                    query = query + " and POMeasurementID in ( " + MeasurementId;
                }
                else if (deviceClassName == DeviceClassName.Pulse)
                {
                    query = query + " and PulseMeasurementID in ( " + MeasurementId;
                }
                else if (deviceClassName == DeviceClassName.Temperature)
                {
                    query = query + " and TemperatureMeasurementID in ( " + MeasurementId;
                }

                // This closes the IN list opened by the matching branch. For a device type without
                // a branch, only this parenthesis is appended.
                query = query + ")";

                DataTable data = new DataTable();
                data = oConnectionClass.ExecuteQuery(query).Tables[0];
                // Only the link id and Source are mapped, which is what the soft-delete loops and
                // UpdateSource use.
                return (from DataRow data1 in data.AsEnumerable()
                                                               select new MeasurementMedicationRef()
                                                               {
                                                                   MeasurementMedicationRefId = data1.Field<int>("MeasurementMedicationId"),
                                                                   Source = data1.Field<string>("Source"),
                                                               }).ToList();
            }
            catch (Exception exe)
            {
                // A failure returns null, and callers that iterate the result then throw into
                // their own catch.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exe);
                return null;
            }
        }
        /// <summary>
        /// Returns zero or one live link by its id.
        /// </summary>
        public List<MeasurementMedicationRef> SelectMedicationByMedicationRefId(int measurementMedicationId)
        {
            string query;
            try
            {
                // The connection is created for this read.
                oConnectionClass = new ConnectionClass();
                // Only the dosing fields and Source are selected. The measurement ids are left
                // unset.
                query = "SELECT MedicationId,HowOftenTaken,Dose,DoseUnit,Source FROM " +
                    "MEasurementMedicationRef WHERE MeasurementMedicationId = " + measurementMedicationId.ToString() + " AND IsDeleted = 0";
                DataTable data = new DataTable();
                data = oConnectionClass.ExecuteQuery(query).Tables[0];
                // A deleted or unknown id gives an empty list.
                return (from DataRow data1 in data.AsEnumerable()
                                                           select new MeasurementMedicationRef()
                                                           {
                                                               MedicationId = data1.Field<int>("MedicationId"),
                                                               HowOftenTaken = data1.Field<string>("HowOftenTaken"),
                                                               Dose = data1.Field<decimal>("Dose"),
                                                               DoseUnit = data1.Field<string>("DoseUnit"),
                                                               Source = data1.Field<string>("Source"),

                                                           }).ToList();
            }
            catch (Exception exe)
            {
                // A failure returns null.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exe);
                return null;
            }
        }
        /// <summary>
        /// medicationId is a comma-separated list. An empty string makes IN () invalid, and the
        /// method returns null.
        /// </summary>
        public List<MeasurementMedicationRef> SelectMEasurementMedicationRefByMedicationId(string medicationId)
        {
            string query;
            try
            {
                // This replaces the shared field.
                // DeleteMultipleMeasurementMedicationRefOnMedicationID then runs its updates on
                // this instance.
                oConnectionClass = new ConnectionClass();
                // The medicationId text is inserted into the IN list unchanged. For example, "5,8"
                // selects the live links of medications 5 and 8.
                query = "SELECT * FROM " +
                    "MEasurementMedicationRef WHERE MedicationId in ( " + medicationId + " ) AND IsDeleted = 0";
                DataTable data = new DataTable();
                data = oConnectionClass.ExecuteQuery(query).Tables[0];
                // MeasurementMedicationRefId is mapped so the deleted links can be re-read one by
                // one for history.
                return (from DataRow data1 in data.AsEnumerable()
                                                           select new MeasurementMedicationRef()
                                                           {
                                                               MeasurementMedicationRefId = data1.Field<int>("MeasurementMedicationId"),
                                                               MedicationId = data1.Field<int>("MedicationId"),
                                                               HowOftenTaken = data1.Field<string>("HowOftenTaken"),
                                                               Dose = data1.Field<decimal>("Dose"),
                                                               DoseUnit = data1.Field<string>("DoseUnit"),
                                                               Source = data1.Field<string>("Source"),
                                                               UpdatedSource = data1.Field<string>("UpdatedSource"),

                                                           }).ToList();
            }
            catch (Exception exe)
            {
                // A failure returns null.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exe);
                return null;
            }
        }

        /// <summary>
        /// Only links whose link and medication are both live.
        /// </summary>
        public List<MeasurementMedicationRef> SelectMeasurementMedicationRefs()
        {
            try
            {
                // A local connection.
                ConnectionClass oConnectionClass = new ConnectionClass();
                // Links and medications are read across all patients. The inner join drops links
                // whose medication row is missing, and both IsDeleted conditions drop deleted
                // records.
                string query = "SELECT MeasurementMedicationRef.MedicationId, Medication.MedicationName, MeasurementMedicationRef.GlucoseMeasurementId, MeasurementMedicationRef.MeasurementID,MeasurementMedicationRef.ScaleMeasurementID, MeasurementMedicationRef.ASMeasurementDetailID,MeasurementMedicationRef.SleepMasterId,MeasurementMedicationRef.POMeasurementID, MeasurementMedicationRef.PulseMeasurementID,MeasurementMedicationRef.TemperatureMeasurementID, MeasurementMedicationRef.PatientId, MeasurementMedicationRef.HowOftenTaken,MeasurementMedicationRef.Dose, MeasurementMedicationRef.DoseUnit FROM (MeasurementMedicationRef INNER JOIN Medication ON MeasurementMedicationRef.MedicationId = Medication.MedicationId) WHERE (MeasurementMedicationRef.IsDeleted = 0 AND Medication.IsDeleted = 0)";
                DataTable data = new DataTable();
                data = oConnectionClass.ExecuteQuery(query).Tables[0];
                // The dose display uses the link's own dose, not the medication's.
                return (from DataRow data1 in data.AsEnumerable()
                                                               select new MeasurementMedicationRef()
                                                               {
                                                                   MedicationId = data1.Field<int>("MedicationId"),
                                                                   PatientId = data1.Field<int>("PatientId"),
                                                                   MedicationName = data1.Field<string>("MedicationName"),
                                                                   BPMeasurementId = data1.Field<int?>("MeasurementID"),
                                                                   GlucoseMeasurementId = data1.Field<int?>("GlucoseMeasurementId"),
                                                                   ScaleMeasurementId = data1.Field<int?>("ScaleMeasurementID"),
                                                                   ASMeasurementDetailId = data1.Field<int?>("ASMeasurementDetailID"),
                                                                   SleepMasterId = data1.Field<int?>("SleepMasterId"),
                                                                   POMeasurementID = data1.Field<int?>("POMeasurementID"),
                                                                   PulseMeasurementID = data1.Field<int?>("PulseMeasurementID"),
                                                                   TemperatureMeasurementID = data1.Field<int?>("TemperatureMeasurementID"),
                                                                   HowOftenTaken = data1.Field<string>("HowOftenTaken"),
                                                                   Dose = data1.Field<decimal>("Dose"),
                                                                   DoseDisplayValueOnly = data1.Field<decimal>("Dose") > 0 ? data1.Field<decimal>("Dose").ToString() : string.Empty,
                                                                   DoseUnit = data1.Field<string>("DoseUnit"),
                                                               }).ToList();
            }
            catch (Exception exe)
            {
                // A failure returns null.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exe);
                return null;
            }
        }

        /// <summary>
        /// SelectMedication
        /// </summary>
        /// <returns></returns>
        public List<MeasurementMedicationRef> SelectMedications()
        {
            try
            {
                // A local connection.
                ConnectionClass oConnectionClass = new ConnectionClass();
                // Only the link's IsDeleted is checked, so links to soft-deleted medications are
                // included, unlike in SelectMeasurementMedicationRefs.
                string query = "SELECT     MeasurementMedicationRef.MedicationId, Medication.MedicationName, MeasurementMedicationRef.GlucoseMeasurementId, MeasurementMedicationRef.MeasurementID, MeasurementMedicationRef.PatientId FROM (MeasurementMedicationRef INNER JOIN Medication ON MeasurementMedicationRef.MedicationId = Medication.MedicationId) WHERE (MeasurementMedicationRef.IsDeleted = 0)";
                DataTable data = new DataTable();
                data = oConnectionClass.ExecuteQuery(query).Tables[0];
                // Only the blood pressure and glucose ids are mapped. Links for other device types
                // appear with both ids null.
                return (from DataRow data1 in data.AsEnumerable()
                                                               select new MeasurementMedicationRef()
                                                               {
                                                                   MedicationId = data1.Field<int>("MedicationId"),
                                                                   MedicationName = data1.Field<string>("MedicationName"),
                                                                   BPMeasurementId = data1.Field<int?>("MeasurementID"),
                                                                   GlucoseMeasurementId = data1.Field<int?>("GlucoseMeasurementId"),
                                                               }).ToList();
            }
            catch (Exception exe)
            {
                // A failure returns null.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exe);
                return null;
            }
        }

        /// <summary>
        /// Reads live user medication rows across all users.
        /// </summary>
        public List<UserMedication> SelectAllUserMedication()
        {
            try
            {
                // The connection is created for this read.
                oConnectionClass = new ConnectionClass();
                // The UserMedication table is read with no user filter.
                string query = "select * from UserMedication where IsDeleted = false";
                DataTable data = new DataTable();
                data = oConnectionClass.ExecuteQuery(query).Tables[0];
                // JsonData is returned as raw text and not parsed here.
                return (from DataRow data1 in data.AsEnumerable()
                                                          select new UserMedication()
                                                          {
                                                              MeasurementMedicationId = data1.Field<int>("MeasurementMedicationId"),
                                                              UserRecordIdentifier = data1.Field<string>("UserRecordIdentifier"),
                                                              MeasurementRecordIdentifier = data1.Field<string>("MeasurementRecordIdentifier"),
                                                              JsonData = data1.Field<string>("JsonData"),
                                                              IsDeleted = data1.Field<bool>("IsDeleted")
                                                          }).ToList();
            }
            catch (Exception exe)
            {
                // A failure returns null.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exe);
                return null;
            }
        }

        /// <summary>
        /// Queues the full record, serialised as JSON, for synchronisation under the Medication
        /// table name. A null record queues nothing and returns empty.
        /// </summary>
        public string InsertMedicationHistory(Medication medication)
        {
            // Every local write path in this class sends the record it has just re-read here.
            try
            {
                if (medication != null)
                {
                    // UserId is set from the record's PatientId, so a record without PatientId,
                    // such as one from SelectMedicationById, is queued under 0.
                    SynchronizationQueue synchronizationQueue = new SynchronizationQueue()
                    {
                        TableName = MedicationTableList.Medication.ToString(),
                        UserId = medication.PatientId,
                        RecordData = JsonConvert.SerializeObject(medication)
                    };
                    // The record is serialised with Newtonsoft's default settings, so every public
                    // property goes into RecordData, including the display text fields.
                    return CommonRepository.InsertSynchronizationQueue(synchronizationQueue).ToString();
                }
                // An empty string means nothing was queued.
                return string.Empty;
            }
            catch (Exception exe)
            {
                // A failure is logged, and the error string is returned. The write that triggered
                // it has already been committed.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exe);
                return "Error occurred.";
            }
        }

        /// <summary>
        /// Queues a link the same way under the MeasurementMedicationRef table name. A null record
        /// is ignored.
        /// </summary>
        public string InsertMeasurementMedicationRefHistory(MeasurementMedicationRef measurementMedicationRefObj)
        {
            // Every link write path passes its re-read record here.
            try
            {
                if (measurementMedicationRefObj != null)
                {
                    // The queued JSON includes the related record sources filled in by
                    // GetSelectedMedicinesByMedictationRefId.
                    SynchronizationQueue synchronizationQueue = new SynchronizationQueue()
                    {
                        TableName = MedicationTableList.MeasurementMedicationRef.ToString(),
                        UserId = measurementMedicationRefObj.PatientId,
                        RecordData = JsonConvert.SerializeObject(measurementMedicationRefObj)
                    };
                    // The queue insert is a static call on CommonRepository.
                    return CommonRepository.InsertSynchronizationQueue(synchronizationQueue).ToString();
                }
                // An empty string means nothing was queued.
                return string.Empty;
            }
            catch (Exception exe)
            {
                // A failure is logged, and the error string is returned.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exe);
                return "Error occurred.";
            }
        }
        #endregion
    }
}
