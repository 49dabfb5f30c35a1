/*
 * Stores and reads pulse measurements in the PulseMeasurements table. Each method builds SQL text,
 * runs it through ConnectionClass and maps the DataTable rows into PulseMeasurements objects field
 * by field. Manual inserts and updates first look for a non-deleted row of the same patient with
 * equal pulse values whose time span overlaps, and write only if none is found. After a write,
 * unless GeneralDeclaration.IsSynchronization is set, they reload the row and queue it as JSON
 * through InsertPUMeasurementHistory. InsertUpdateSyncResponceforPA matches incoming records by
 * Source, or else by day and start minute, lets the newer GlobalTime win, and runs the collected
 * insert and update statements after its loop. Deletion is soft: it marks rows deleted, raises
 * Revision and removes linked medication references.
 */
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace MilaBex.Data
{
    /// <summary>
    /// Repository class for PulseMeasurements database functions
    /// </summary>
    public class PulseRepository
    {
        /// <summary>
        /// Connection helper kept on the instance. Most methods assign a new ConnectionClass here
        /// when they start, so it holds whatever the latest call created. InsertPulseManual and
        /// UpdatePUMeasurementsManual call SelectPulseFromValue, which reassigns it, so they go on
        /// with the helper that call made. InsertUpdateSyncResponceforPA and
        /// DeleteSelectedPUMeasurements declare a local of the same name that hides this field.
        /// </summary>
        ConnectionClass oConnectionClass;

        /// <summary>
        /// Doubles single quotes so a value can be placed inside a quoted SQL literal
        /// </summary>
        /// <param name="value">Value to escape</param>
        /// <returns>Escaped value</returns>
        private static string EscapeSql(string value)
        {
            // A null value becomes the empty string, so a null is written as '' and never as NULL.
            // Each single quote is doubled, so the input it's becomes it''s, which the SQL reads
            // back as it's inside '...'.
            return (value ?? string.Empty).Replace("'", "''");
        }

        /// <summary>
        /// Function to get Pulse List based on PulseMeasurementId
        /// </summary>
        /// <param name="id">PulseMeasurementId</param>
        /// <returns>Returns List</returns>
        public List<PulseMeasurements> SelectPulse(int id)
        {
            // Any failure is logged and turns into null. That includes a DBNull in a column read
            // as a non-nullable type. Callers must therefore tell null (an error) apart from an
            // empty list (no row with that ID).
            try
            {
                oConnectionClass = new ConnectionClass();
                // id is an int, so only its decimal text reaches the statement. There is no
                // IsDeleted filter, so a soft-deleted row is returned too.
                string sqlstr = "select * from PulseMeasurements WHERE PulseMeasurementID = " + id;
                // Only the first table of the returned DataSet is read, here and in every other
                // query method.
                DataTable dt = oConnectionClass.ExecuteQuery(sqlstr).Tables[0];

                // For value types such as int, DateTime and bool, Field<T> throws on DBNull, so
                // only UpdatedDate and DeletedDate may be NULL in the database. String columns
                // come back as null. Like SelectMeasurementsBySource, this mapping leaves
                // CommentWithMedication unset.
                return dt.AsEnumerable()
                    .Select(data => new PulseMeasurements()
                    {
                        //Set Pulse measurements value from database
                        PulseMeasurementID = data.Field<int>("PulseMeasurementID"),
                        PatientId = data.Field<int>("PatientId"),
                        MeasurementDate = data.Field<DateTime>("MeasurementDate"),
                        StartTime = data.Field<DateTime>("StartTime"),
                        EndTime = data.Field<DateTime>("EndTime"),
                        PulseMin = data.Field<int>("PulseMin"),
                        PulseMax = data.Field<int>("PulseMax"),
                        PulseAverage = data.Field<int>("PulseAverage"),
                        RestingHeartRate = data.Field<int>("RestingHeartRate"),
                        Type = data.Field<int>("Type"),
                        PulseRawData = data.Field<string>("PulseRawData"),
                        Duration = data.Field<int>("Duration"),
                        Comment = data.Field<string>("Comment"),
                        IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                        IsAddedManually = data.Field<bool>("IsAddedManually"),
                        IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                        DeviceId = data.Field<int>("DeviceId"),
                        CreatedDate = data.Field<DateTime>("CreatedDate"),
                        UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                        DeletedDate = data.Field<DateTime?>("DeletedDate"),
                        Revision = data.Field<int>("Revision"),
                        IsDeleted = data.Field<bool>("IsDeleted"),
                        GlobalTime = data.Field<DateTime>("GlobalTime"),
                        IsNewRecord = data.Field<bool>("IsNewRecord"),
                        Source = data.Field<string>("Source"),
                        UpdatedSource = data.Field<string>("UpdatedSource"),
                        DeviceClientRelationshipId = data.Field<int>("DeviceClientRelationshipId")
                    }).ToList();
            }
            catch (Exception ex)
            {
                // The exception goes to the application error log named in GeneralDeclaration and
                // is not rethrown.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// Function to get distinct Dates based on Patient Id
        /// </summary>
        /// <param name="patientId">Patient Id</param>
        /// <returns>Returns List</returns>
        public List<DateTime> SelectPuMeasurementDatesByPatientId(int patientId, bool includeInGraph)
        {
            // Returns the distinct MeasurementDate values of the patient's non-deleted rows,
            // newest first. With includeInGraph it keeps only rows flagged IncludeInGraph whose
            // day is not after today.
            try
            {
                oConnectionClass = new ConnectionClass();
                string sqlstr = string.Empty;
                // The day limit compares yyyyMMdd strings. Their fixed width makes text order
                // equal date order: day 09 of a month ends in 09 and sorts before day 10, which
                // ends in 10. Future-dated rows therefore drop out of the graph list.
                if (includeInGraph)
                    sqlstr = "select distinct MeasurementDate from PulseMeasurements where PatientId = " + patientId + " And IsDeleted = false And IncludeInGraph = true AND Format(MeasurementDate,'yyyyMMdd') <= '" + DateTime.Now.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'  order by MeasurementDate desc";
                else
                    sqlstr = "select distinct MeasurementDate from PulseMeasurements where PatientId = " + patientId + " And IsDeleted = false order by MeasurementDate desc";
                // DISTINCT applies to the stored value as a whole. If two rows on the same day
                // hold different time parts, both values come back.
                DataTable dt = oConnectionClass.ExecuteQuery(sqlstr).Tables[0];

                // The lambda's assignment expression yields the DateTime read from the row. The
                // temporary PulseMeasurements it assigns to is not kept.
                List<DateTime> measurementDates = dt.AsEnumerable().Select(data => new PulseMeasurements().MeasurementDate = data.Field<DateTime>("MeasurementDate")).ToList();
                List<DateTime> pummeasurementDates = new List<DateTime>();

                // Copies the dates one by one into the returned list, keeping the descending order
                // of the query.
                foreach (DateTime pumeasurementDate in measurementDates)
                    pummeasurementDates.Add(pumeasurementDate);

                return pummeasurementDates;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // Null signals an error. A patient without measurements gets an empty list
                // instead.
                return null;
            }
        }

        /// <summary>
        /// To get pulse based on values
        /// </summary>
        /// <param name="puMeasurement"></param>
        /// <returns></returns>
        public List<PulseMeasurements> SelectPulseFromValue(PulseMeasurements puMeasurement)
        {
            // Finds the patient's non-deleted rows whose PulseMin, PulseMax, PulseAverage and
            // RestingHeartRate all equal the given ones. Times are not compared here;
            // InsertPulseManual and UpdatePUMeasurementsManual apply an overlap test to the
            // result.
            try
            {
                oConnectionClass = new ConnectionClass();
                // All five values are ints and go in as decimal text. A difference in any one of
                // them means the row is not a candidate duplicate.
                string strQuery = "select * from PulseMeasurements where Patientid = " + puMeasurement.PatientId +
                           " And PulseMin=" + puMeasurement.PulseMin +
                           " AND PulseMax = " + puMeasurement.PulseMax +
                           " AND PulseAverage = " + puMeasurement.PulseAverage +
                           " AND RestingHeartRate = " + puMeasurement.RestingHeartRate +
                           " And IsDeleted = False";

                DataTable dtQueryData = oConnectionClass.ExecuteQuery(strQuery).Tables[0];

                // Each row also gets CommentWithMedication from GeneralMethods, keyed on the row's
                // ID and comment. That is one extra call per candidate row.
                return dtQueryData.AsEnumerable()
                    .Select(data => new PulseMeasurements()
                    {
                        //Set Pulse measurements value from database
                        PulseMeasurementID = data.Field<int>("PulseMeasurementID"),
                        PatientId = data.Field<int>("PatientId"),
                        MeasurementDate = data.Field<DateTime>("MeasurementDate"),
                        StartTime = data.Field<DateTime>("StartTime"),
                        EndTime = data.Field<DateTime>("EndTime"),
                        PulseMin = data.Field<int>("PulseMin"),
                        PulseMax = data.Field<int>("PulseMax"),
                        PulseAverage = data.Field<int>("PulseAverage"),
                        RestingHeartRate = data.Field<int>("RestingHeartRate"),
                        Type = data.Field<int>("Type"),
                        PulseRawData = data.Field<string>("PulseRawData"),
                        Duration = data.Field<int>("Duration"),
                        Comment = data.Field<string>("Comment"),
                        IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                        IsAddedManually = data.Field<bool>("IsAddedManually"),
                        IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                        DeviceId = data.Field<int>("DeviceId"),
                        CreatedDate = data.Field<DateTime>("CreatedDate"),
                        UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                        DeletedDate = data.Field<DateTime?>("DeletedDate"),
                        Revision = data.Field<int>("Revision"),
                        IsDeleted = data.Field<bool>("IsDeleted"),
                        GlobalTime = data.Field<DateTime>("GlobalTime"),
                        IsNewRecord = data.Field<bool>("IsNewRecord"),
                        Source = data.Field<string>("Source"),
                        UpdatedSource = data.Field<string>("UpdatedSource"),
                        DeviceClientRelationshipId = data.Field<int>("DeviceClientRelationshipId"),
                        CommentWithMedication = GeneralMethods.GetCommentWithMedication(data.Field<int>("PulseMeasurementID"), data.Field<string>("Comment"))
                    }).ToList();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // A null here makes InsertPulseManual and UpdatePUMeasurementsManual skip their
                // duplicate check and go on writing, since both test for null before looking at
                // the list.
                return null;
            }
        }

        /// <summary>
        /// Method for select pulse and type from source
        /// </summary>
        /// <param name="source">Value as string</param>
        /// <returns>Returns Data</returns>
        public PulseMeasurements SelectMeasurementsBySource(string source)
        {
            // Looks up a row by its Source string, whether deleted or not. Returns the first
            // mapped row, or null when nothing matches or the query fails.
            try
            {
                oConnectionClass = new ConnectionClass();
                // EscapeSql doubles any quotes in source. A null source becomes '' and so matches
                // rows whose Source is empty.
                string strQuery = "Select * from PulseMeasurements WHERE Source = '" + EscapeSql(source) + "'";
                DataTable dtQueryData = oConnectionClass.ExecuteQuery(strQuery).Tables[0];

                // FirstOrDefault over an unordered query: if several rows share a Source, the
                // database decides which one comes back. Select is lazy, so only that row is
                // mapped.
                return dtQueryData.AsEnumerable()
                    .Select(data => new PulseMeasurements()
                    {
                        //Set Pulse measurements value from database
                        PulseMeasurementID = data.Field<int>("PulseMeasurementID"),
                        PatientId = data.Field<int>("PatientId"),
                        MeasurementDate = data.Field<DateTime>("MeasurementDate"),
                        StartTime = data.Field<DateTime>("StartTime"),
                        EndTime = data.Field<DateTime>("EndTime"),
                        PulseMin = data.Field<int>("PulseMin"),
                        PulseMax = data.Field<int>("PulseMax"),
                        PulseAverage = data.Field<int>("PulseAverage"),
                        RestingHeartRate = data.Field<int>("RestingHeartRate"),
                        Type = data.Field<int>("Type"),
                        PulseRawData = data.Field<string>("PulseRawData"),
                        Duration = data.Field<int>("Duration"),
                        Comment = data.Field<string>("Comment"),
                        IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                        IsAddedManually = data.Field<bool>("IsAddedManually"),
                        IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                        DeviceId = data.Field<int>("DeviceId"),
                        CreatedDate = data.Field<DateTime>("CreatedDate"),
                        UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                        DeletedDate = data.Field<DateTime?>("DeletedDate"),
                        Revision = data.Field<int>("Revision"),
                        IsDeleted = data.Field<bool>("IsDeleted"),
                        GlobalTime = data.Field<DateTime>("GlobalTime"),
                        IsNewRecord = data.Field<bool>("IsNewRecord"),
                        Source = data.Field<string>("Source"),
                        UpdatedSource = data.Field<string>("UpdatedSource"),
                        DeviceClientRelationshipId = data.Field<int>("DeviceClientRelationshipId")
                    }).FirstOrDefault();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// Method for insert pulse values manually
        /// </summary>
        /// <param name="pumeasurements"></param>
        /// <param name="insertMedicine"></param>
        /// <returns></returns>
        public string InsertPulseManual(PulseMeasurements pumeasurements, bool insertMedicine = false)
        {
            // Rows affected by the insert. Its string form is the return value, so callers get the
            // count as text, or one of the two message strings.
            int result = 0;
            try
            {
                oConnectionClass = new ConnectionClass();
                // This sets CreatedDate on the caller's object. The inserted CreatedDate column is
                // built from its own DateTime.Now further down, not from this property.
                pumeasurements.CreatedDate = DateTime.Now;
                StringBuilder sb = new StringBuilder();

                string strNewIdQuery = "";
                DataTable dtquery = new DataTable();

                //Check for duplicate records..
                List<PulseMeasurements> tempPumesurements = SelectPulseFromValue(pumeasurements);

                //if pu Measurments is not emty and more than one rows then duplicate found return...
                if (tempPumesurements != null && tempPumesurements.Count > 0)
                {
                    // Overlap test against each same-value candidate, with both ends inclusive. An
                    // existing 10:00–10:30 and a new 10:30–10:45 overlap because the new start
                    // equals the old end. A new span enclosing an old one is caught by the last
                    // two clauses. Only the number of matches is used.
                    var data = tempPumesurements.Where(d =>
                                                        (pumeasurements.StartTime >= d.StartTime && pumeasurements.StartTime <= d.EndTime) ||
                                                        (pumeasurements.EndTime >= d.StartTime && pumeasurements.EndTime <= d.EndTime) ||
                                                        (d.StartTime >= pumeasurements.StartTime && d.StartTime <= pumeasurements.EndTime) ||
                                                        (d.EndTime >= pumeasurements.StartTime && d.EndTime <= pumeasurements.EndTime)).Select(d => new PulseMeasurements() { }).ToList();

                    // Returning here writes nothing and touches no history, identity counter or
                    // medication references.
                    if (data.Count > 0)
                        return "Duplicate record found.";
                }


                // The column order here must match the order of the values appended below.
                // PulseRawData is not among the columns, so a manual insert does not set it.
                sb.Append("Insert into PulseMeasurements (");
                sb.Append("PatientId,");
                sb.Append("MeasurementDate,");
                sb.Append("StartTime,");
                sb.Append("EndTime,");
                sb.Append("PulseMin,");
                sb.Append("PulseMax,");
                sb.Append("PulseAverage,");
                sb.Append("RestingHeartRate,");
                sb.Append("[Type],");
                sb.Append("Duration,");
                sb.Append("Comment,");
                sb.Append("IncludeInGraph,");
                sb.Append("IsAddedManually,");
                sb.Append("IsUpdatedManually,");
                sb.Append("DeviceId,");
                sb.Append("CreatedDate,");
                sb.Append("UpdatedDate,");
                sb.Append("DeletedDate,");
                sb.Append("Revision,");
                sb.Append("IsDeleted,");
                sb.Append("GlobalTime,");
                sb.Append("IsNewRecord,");
                sb.Append("Source,");
                sb.Append("UpdatedSource,");
                sb.Append("DeviceClientRelationshipId)");
                // Values follow in column order. Booleans go in through bool.ToString as True or
                // False, and integers as bare decimal text.
                sb.Append("values(");

                //add patientId
                sb.Append(pumeasurements.PatientId + ",");

                //add measurement date, start time, end time
                sb.Append("'" + pumeasurements.MeasurementDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                // Dates are quoted in the format of GeneralDeclaration.UserMachineCultureInfo, so
                // the database has to parse that culture's date and time text.
                sb.Append("'" + pumeasurements.StartTime.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sb.Append("'" + pumeasurements.EndTime.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sb.Append(pumeasurements.PulseMin + ",");
                sb.Append(pumeasurements.PulseMax + ",");
                sb.Append(pumeasurements.PulseAverage + ",");
                sb.Append(pumeasurements.RestingHeartRate + ",");

                //type of measurement (0 manual, 1 device)
                sb.Append(pumeasurements.Type + ",");

                //duration
                sb.Append(pumeasurements.Duration + ",");

                //comment
                sb.Append("'" + EscapeSql(pumeasurements.Comment) + "',");

                //include in graoh
                sb.Append(pumeasurements.IncludeInGraph + ",");

                //always true for manual entry
                sb.Append(pumeasurements.IsAddedManually + ",");

                //he button was pressed manually
                sb.Append(pumeasurements.IsUpdatedManually + ",");

                // we are not using client')s device, hence 0 ... this may change in future
                if (pumeasurements.DeviceId == null)
                    sb.Append("0,");
                else
                    sb.Append(pumeasurements.DeviceId + ",");

                //created date (timestamp at the moment of creating)
                sb.Append("'" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");

                //updated date
                sb.Append("NULL,");

                //deleted date
                sb.Append("NULL,");

                //Revision
                sb.Append(pumeasurements.Revision + ",");

                //isDeleted
                sb.Append(pumeasurements.IsDeleted + ",");

                //GlobalTime
                sb.Append("'" + DateTime.UtcNow.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");

                //IsNewRecord
                sb.Append(pumeasurements.IsNewRecord + ",");

                // Source is quoted and escaped like Comment. It is also parsed after the insert,
                // in the identity step below.
                sb.Append("'" + EscapeSql(pumeasurements.Source) + "',");
                //Updated source
                sb.Append("NULL,");
                sb.Append(pumeasurements.DeviceClientRelationshipId + ")");

                // One statement runs, so result is this insert's affected-row count.
                result += oConnectionClass.ExecuteNonQuery(sb.ToString());

                sb.Clear();

                // The identity counter, history and medication references are handled only when a
                // row was written.
                if (result != 0)
                {
                    // Stores a counter for this patient and the PulseMeasurements table through
                    // CommonRepository. The counter is the six characters starting at index 14 of
                    // Source, parsed as an integer. Source must have at least 20 characters with a
                    // number there. Otherwise the exception lands in the catch after the row is
                    // already stored.
                    new CommonRepository().UpdateLastUsedIdentity(pumeasurements.PatientId, MedicationTableList.PulseMeasurements.ToString(), Convert.ToInt32(pumeasurements.Source.Substring(14, 6)));

                    // The largest ID in the whole table is taken as the new row's ID. This holds
                    // only while IDs increase and no other row is inserted between the two
                    // statements.
                    strNewIdQuery = strNewIdQuery = "select max(PulseMeasurementID) as result from PulseMeasurements";
                    dtquery = new DataTable();

                    dtquery = oConnectionClass.ExecuteQuery(strNewIdQuery).Tables[0];

                    // FirstOrDefault yields 0 when no row comes back. A NULL maximum would make
                    // Field<int> throw.
                    int PumeasurementId = dtquery.AsEnumerable().Select(data => data.Field<int>("result")).FirstOrDefault();

                    // While GeneralDeclaration.IsSynchronization is set, nothing is queued for the
                    // server.
                    if (!GeneralDeclaration.IsSynchronization)
                    {
                        // Re-reads the stored row by the derived ID, so the queued JSON carries
                        // the values as the database holds them, including CommentWithMedication.
                        InsertPUMeasurementHistory(SelectPUMeasurementsByPUMeasurementId(PumeasurementId));
                    }

                    // Starting counter for the Sources of the medication references. It stays 0
                    // when there are none to insert.
                    int lastCount = 0;
                    // The counter is looked up for the patient of the first reference and the
                    // MeasurementMedicationRef table name.
                    if (pumeasurements.MeasurementMedicationRefToInsert != null && pumeasurements.MeasurementMedicationRefToInsert.Count > 0)
                        lastCount = new CommonRepository().GetLastUsedIdentity(pumeasurements.MeasurementMedicationRefToInsert[0].PatientId, MedicationTableList.MeasurementMedicationRef.ToString()).Counter;

                    foreach (MeasurementMedicationRef pumesurereffrance in pumeasurements.MeasurementMedicationRefToInsert)
                    {
                        // Each reference is pointed at the new measurement, so the rows written
                        // below link to it.
                        pumesurereffrance.PulseMeasurementID = PumeasurementId;
                        // GenerateSource combines the PC prefix, the release version, the current
                        // patient's device ID, the MMR table prefix and the running counter. With
                        // lastCount 5, three references get counters 5, 6 and 7.
                        pumesurereffrance.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(),
                            GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId,
                            TablePrefix.MMR.ToString(), lastCount);

                        lastCount++;
                    }
                    MedicationRepository medicationRepository = new MedicationRepository();

                    // All references are written in one call, tagged with DeviceClassName.Pulse
                    // and the new measurement ID.
                    medicationRepository.InsertSingleMeasurementMedicationRef(pumeasurements.MeasurementMedicationRefToInsert, DeviceClassName.Pulse, PumeasurementId);
                }

                return result.ToString();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // This text is returned for any exception. It does not tell whether the insert
                // itself had already run.
                return "Error occurred.";
            }
        }

        /// <summary>
        /// Method for update pulse values
        /// </summary>
        /// <param name="puMeasurements"></param>
        /// <returns></returns>
        public string UpdatePUMeasurementsManual(PulseMeasurements puMeasurements)
        {
            // Rewrites a non-deleted row, found by PulseMeasurementID, from the given object. It
            // first runs the same overlap check as InsertPulseManual. Returns the affected-row
            // count as text, or a message.
            try
            {
                oConnectionClass = new ConnectionClass();
                StringBuilder sb = new StringBuilder();

                //Check for duplicate records..
                List<PulseMeasurements> tempPumesurements = SelectPulseFromValue(puMeasurements);

                //if pu Measurments is not emty and more than one rows then duplicate found return...
                if (tempPumesurements != null && tempPumesurements.Count > 0)
                {
                    // The extra ID clause keeps the edited row from clashing with itself.
                    // Otherwise, changing 10:00–10:30 to 10:05–10:30 would overlap its own stored
                    // span and be rejected.
                    var data = tempPumesurements.Where(d =>
                                                        ((puMeasurements.StartTime >= d.StartTime && puMeasurements.StartTime <= d.EndTime) ||
                                                        (puMeasurements.EndTime >= d.StartTime && puMeasurements.EndTime <= d.EndTime) ||
                                                        (d.StartTime >= puMeasurements.StartTime && d.StartTime <= puMeasurements.EndTime) ||
                                                        (d.EndTime >= puMeasurements.StartTime && d.EndTime <= puMeasurements.EndTime)) &&
                                                        d.PulseMeasurementID != puMeasurements.PulseMeasurementID
                                                        ).Select(d => new PulseMeasurements() { }).ToList();

                    if (data.Count > 0)
                        return "Duplicate record found.";
                }

                // PatientId and CreatedDate are never set by this statement. PulseRawData is set
                // only when it has a value; every other column is rewritten from the object.
                sb.Append("Update PulseMeasurements set ");
                // A null comment is stored as an empty string rather than NULL. Other comments
                // have their quotes doubled.
                if (puMeasurements.Comment == null)
                    sb.Append("Comment = '',");
                else
                    sb.Append("Comment = '" + Convert.ToString(puMeasurements.Comment).Replace("'", "''") + "',");
                sb.Append(" MeasurementDate = '" + puMeasurements.MeasurementDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sb.Append(" StartTime = '" + puMeasurements.StartTime.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sb.Append(" EndTime = '" + puMeasurements.EndTime.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sb.Append(" PulseMin = " + puMeasurements.PulseMin + ",");
                sb.Append(" PulseMax = " + puMeasurements.PulseMax + ",");
                sb.Append(" PulseAverage = " + puMeasurements.PulseAverage + ",");
                sb.Append(" RestingHeartRate = " + puMeasurements.RestingHeartRate + ",");
                sb.Append(" [Type] = " + puMeasurements.Type + ",");

                // With null or empty raw data the column is left out of the SET list, so the
                // stored raw data stays as it was.
                if (puMeasurements.PulseRawData != null && puMeasurements.PulseRawData.ToString() != "")
                    sb.Append(" PulseRawData ='" + EscapeSql(puMeasurements.PulseRawData) + "',");
                sb.Append(" Duration = " + puMeasurements.Duration + ",");
                sb.Append(" IncludeInGraph = " + puMeasurements.IncludeInGraph + ",");
                sb.Append(" IsAddedManually = " + puMeasurements.IsAddedManually + ",");
                sb.Append(" IsUpdatedManually =" + puMeasurements.IsUpdatedManually + ",");
                sb.Append(" DeviceId =" + puMeasurements.DeviceId + ",");
                // UpdatedDate defaults to now when unset. A supplied value is written through
                // DateTime's default string form, not through UserMachineCultureInfo.
                if (puMeasurements.UpdatedDate == null || puMeasurements.UpdatedDate.ToString() == "")
                {
                    sb.Append(" UpdatedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                }
                else
                {
                    sb.Append(" UpdatedDate = '" + puMeasurements.UpdatedDate + "',");
                }
                // A missing DeletedDate writes NULL and clears any stored value.
                if (puMeasurements.DeletedDate == null || puMeasurements.DeletedDate.ToString() == "")
                {
                    sb.Append(" DeletedDate = NULL,");
                }
                else
                {
                    sb.Append(" DeletedDate ='" + puMeasurements.DeletedDate + "',");
                }
                sb.Append(" Revision =" + puMeasurements.Revision + ",");
                sb.Append(" IsDeleted =" + puMeasurements.IsDeleted + ",");
                // GlobalTime is set to the current UTC time on every edit. This copy then wins
                // GlobalTime comparisons against older copies during sync.
                sb.Append(" GlobalTime ='" + DateTime.UtcNow.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sb.Append(" IsNewRecord =" + puMeasurements.IsNewRecord + ",");
                sb.Append(" Source ='" + EscapeSql(puMeasurements.Source) + "',");
                sb.Append(" UpdatedSource ='" + EscapeSql(puMeasurements.UpdatedSource) + "',");
                sb.Append(" DeviceClientRelationshipId =" + puMeasurements.DeviceClientRelationshipId);
                // The IsDeleted = false guard makes an update of a soft-deleted row affect 0 rows.
                // The method then returns "0" and queues nothing.
                sb.Append(" where PulseMeasurementID = " + puMeasurements.PulseMeasurementID + " And IsDeleted = false");

                int result = oConnectionClass.ExecuteNonQuery(sb.ToString());

                // History is queued only when a row really changed and synchronization is not
                // flagged.
                if (result > 0)
                {
                    if (!GeneralDeclaration.IsSynchronization)
                        InsertPUMeasurementHistory(SelectPUMeasurementsByPUMeasurementId(puMeasurements.PulseMeasurementID));
                }
                return result.ToString();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return "Error occurred.";
            }
        }

        /// <summary>
        /// Method for select pulse measurement based on primary id
        /// </summary>
        /// <param name="Id">Id as int</param>
        /// <returns>Returns Pulse measurement</returns>
        public PulseMeasurements SelectPUMeasurementsByPUMeasurementId(int Id)
        {
            // Loads one row by primary key, deleted or not, with CommentWithMedication filled.
            // Returns null when the ID is absent or on error, and InsertPUMeasurementHistory then
            // queues nothing.
            try
            {
                oConnectionClass = new ConnectionClass();
                string strQuery = "Select * from PulseMeasurements WHERE PulseMeasurementID = " + Id + " order by PulseMeasurements.MeasurementDate, PulseMeasurements.StartTime";
                DataTable dtQueryData = oConnectionClass.ExecuteQuery(strQuery).Tables[0];
                UserRepository repository = new UserRepository();

                return dtQueryData.AsEnumerable()
                    .Select(data => new PulseMeasurements()
                    {
                        //Set Pulse measurements value from database
                        PulseMeasurementID = data.Field<int>("PulseMeasurementID"),
                        PatientId = data.Field<int>("PatientId"),
                        MeasurementDate = data.Field<DateTime>("MeasurementDate"),
                        StartTime = data.Field<DateTime>("StartTime"),
                        EndTime = data.Field<DateTime>("EndTime"),
                        PulseMin = data.Field<int>("PulseMin"),
                        PulseMax = data.Field<int>("PulseMax"),
                        PulseAverage = data.Field<int>("PulseAverage"),
                        RestingHeartRate = data.Field<int>("RestingHeartRate"),
                        Type = data.Field<int>("Type"),
                        PulseRawData = data.Field<string>("PulseRawData"),
                        Duration = data.Field<int>("Duration"),
                        Comment = data.Field<string>("Comment"),
                        IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                        IsAddedManually = data.Field<bool>("IsAddedManually"),
                        IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                        DeviceId = data.Field<int>("DeviceId"),
                        CreatedDate = data.Field<DateTime>("CreatedDate"),
                        UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                        DeletedDate = data.Field<DateTime?>("DeletedDate"),
                        Revision = data.Field<int>("Revision"),
                        IsDeleted = data.Field<bool>("IsDeleted"),
                        GlobalTime = data.Field<DateTime>("GlobalTime"),
                        IsNewRecord = data.Field<bool>("IsNewRecord"),
                        Source = data.Field<string>("Source"),
                        UpdatedSource = data.Field<string>("UpdatedSource"),
                        DeviceClientRelationshipId = data.Field<int>("DeviceClientRelationshipId"),
                        CommentWithMedication = GeneralMethods.GetCommentWithMedication(data.Field<int>("PulseMeasurementID"), data.Field<string>("Comment"))
                    }).FirstOrDefault();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }

        }

        /// <summary>
        /// Insert Pulse measurement history
        /// </summary>
        /// <param name="PUMeasurement"></param>
        public void InsertPUMeasurementHistory(PulseMeasurements PUMeasurement)
        {
            // Serializes the whole measurement to JSON with Newtonsoft and queues it under the
            // PulseMeasurements table name, with the patient as the user. A null measurement, as
            // returned by a failed or empty lookup, queues nothing.
            if (PUMeasurement != null)
            {
                //Insert queue for user to send it on the server...
                SynchronizationQueue synchronizationQueue = new SynchronizationQueue()
                {
                    TableName = MedicationTableList.PulseMeasurements.ToString(),
                    UserId = PUMeasurement.PatientId,
                    RecordData = JsonConvert.SerializeObject(PUMeasurement)
                };

                //insert queue 
                CommonRepository.InsertSynchronizationQueue(synchronizationQueue);
            }
        }

        /// <summary>
        /// Method for get records based on patientId
        /// </summary>
        /// <param name="patientId"></param>
        public PulseMeasurements SelectLastPUMeasurementsByPatientId(int patientId)
        {
            // Returns the patient's most recent non-deleted measurement, or null when the patient
            // has none or the query fails.
            try
            {
                oConnectionClass = new ConnectionClass();
                //We need take records based on start time to msgs window...
                string strQuery = "SELECT * from PulseMeasurements WHERE PulseMeasurements.IsDeleted = false and PulseMeasurements.PatientId = " + patientId +
                    " order by PulseMeasurements.MeasurementDate desc, PulseMeasurements.StartTime desc";
                DataTable dtResult = oConnectionClass.ExecuteQuery(strQuery).Tables[0];

                // The query sorts by day, newest first, then by latest start time, so the top row
                // is the latest. All the patient's rows are fetched, but Select is lazy, so only
                // the first is mapped and GetCommentWithMedication runs once.
                return dtResult.AsEnumerable()
                    .Select(data => new PulseMeasurements()
                    {
                        //Set Pulse measurements value from database
                        PulseMeasurementID = data.Field<int>("PulseMeasurementID"),
                        PatientId = data.Field<int>("PatientId"),
                        MeasurementDate = data.Field<DateTime>("MeasurementDate"),
                        StartTime = data.Field<DateTime>("StartTime"),
                        EndTime = data.Field<DateTime>("EndTime"),
                        PulseMin = data.Field<int>("PulseMin"),
                        PulseMax = data.Field<int>("PulseMax"),
                        PulseAverage = data.Field<int>("PulseAverage"),
                        RestingHeartRate = data.Field<int>("RestingHeartRate"),
                        Type = data.Field<int>("Type"),
                        PulseRawData = data.Field<string>("PulseRawData"),
                        Duration = data.Field<int>("Duration"),
                        Comment = data.Field<string>("Comment"),
                        IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                        IsAddedManually = data.Field<bool>("IsAddedManually"),
                        IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                        DeviceId = data.Field<int>("DeviceId"),
                        CreatedDate = data.Field<DateTime>("CreatedDate"),
                        UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                        DeletedDate = data.Field<DateTime?>("DeletedDate"),
                        Revision = data.Field<int>("Revision"),
                        IsDeleted = data.Field<bool>("IsDeleted"),
                        GlobalTime = data.Field<DateTime>("GlobalTime"),
                        IsNewRecord = data.Field<bool>("IsNewRecord"),
                        Source = data.Field<string>("Source"),
                        UpdatedSource = data.Field<string>("UpdatedSource"),
                        DeviceClientRelationshipId = data.Field<int>("DeviceClientRelationshipId"),
                        CommentWithMedication = GeneralMethods.GetCommentWithMedication(data.Field<int>("PulseMeasurementID"), data.Field<string>("Comment"))
                    }).FirstOrDefault();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// Function to select Pulse Measurement based on user ID and date range
        /// </summary>
        /// <param name="patientId">Patient Id</param>
        /// <returns>Returns PulseMeasurements Grid</returns>
        public List<PulseMeasurements> SelectPUMeasurementsByPatientIdWithDateRange(int patientId, DateTime startDate, DateTime endDate)
        {
            // Loads the patient's non-deleted rows, optionally limited to a day range, each with
            // its comment text and linked medication references. A bound equal to
            // DateTime.MinValue counts as open.
            try
            {
                oConnectionClass = new ConnectionClass();
                string strWhereCondition;
                // Each bound is compared with MinValue through their formatted strings in
                // UserMachineCultureInfo. If both are unset, no date filter is added.
                if (startDate.ToString(GeneralDeclaration.UserMachineCultureInfo) != DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo) ||
                    endDate.ToString(GeneralDeclaration.UserMachineCultureInfo) != DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo))
                {
                    // With only a start, rows on or after that day are kept; with only an end,
                    // rows on or before it. With both, the range is inclusive, so a start and end
                    // on the same day select exactly that day.
                    if (endDate.ToString(GeneralDeclaration.UserMachineCultureInfo) == DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo))
                        strWhereCondition = "Format(MeasurementDate,'yyyyMMdd') >= '" + startDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'";
                    else if (startDate.ToString(GeneralDeclaration.UserMachineCultureInfo) == DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo))
                        strWhereCondition = "Format(MeasurementDate,'yyyyMMdd') <= '" + endDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'";
                    else
                        strWhereCondition = "Format(MeasurementDate,'yyyyMMdd') >= '" + startDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' And Format(MeasurementDate,'yyyyMMdd') <= '" + endDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'";
                }
                else
                {
                    strWhereCondition = "";
                }
                // The trailing " And " joins the date filter to the IsDeleted test. Without a
                // filter the statement simply reads "PatientId = n And  IsDeleted = false".
                if (!string.IsNullOrWhiteSpace(strWhereCondition))
                    strWhereCondition += " And ";
                // Rows are ordered by day as fixed-width yyyyMMdd text, so text order equals date
                // order, then by formatted start time.
                string strSelectQuery = "select * from  PulseMeasurements where PatientId = " + patientId +
                    " And " + strWhereCondition + " IsDeleted = false order by Format(MeasurementDate,'yyyyMMdd'),Format(StartTime,'hh:nn:ss') ";

                DataTable dtResult = oConnectionClass.ExecuteQuery(strSelectQuery).Tables[0];

                // Besides CommentWithMedication, each row gets MeasurementMedicationRefToInsert
                // from GeneralMethods, keyed by ID and Source. That is two helper calls per row.
                return dtResult.AsEnumerable()
                   .Select(data => new PulseMeasurements()
                   {
                       //Set Pulse measurements value from database
                       PulseMeasurementID = data.Field<int>("PulseMeasurementID"),
                       PatientId = data.Field<int>("PatientId"),
                       MeasurementDate = data.Field<DateTime>("MeasurementDate"),
                       StartTime = data.Field<DateTime>("StartTime"),
                       EndTime = data.Field<DateTime>("EndTime"),
                       PulseMin = data.Field<int>("PulseMin"),
                       PulseMax = data.Field<int>("PulseMax"),
                       PulseAverage = data.Field<int>("PulseAverage"),
                       RestingHeartRate = data.Field<int>("RestingHeartRate"),
                       Type = data.Field<int>("Type"),
                       PulseRawData = data.Field<string>("PulseRawData"),
                       Duration = data.Field<int>("Duration"),
                       Comment = data.Field<string>("Comment"),
                       IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                       IsAddedManually = data.Field<bool>("IsAddedManually"),
                       IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                       DeviceId = data.Field<int>("DeviceId"),
                       CreatedDate = data.Field<DateTime>("CreatedDate"),
                       UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                       DeletedDate = data.Field<DateTime?>("DeletedDate"),
                       Revision = data.Field<int>("Revision"),
                       IsDeleted = data.Field<bool>("IsDeleted"),
                       GlobalTime = data.Field<DateTime>("GlobalTime"),
                       IsNewRecord = data.Field<bool>("IsNewRecord"),
                       Source = data.Field<string>("Source"),
                       UpdatedSource = data.Field<string>("UpdatedSource"),
                       DeviceClientRelationshipId = data.Field<int>("DeviceClientRelationshipId"),
                       CommentWithMedication = GeneralMethods.GetCommentWithMedication(data.Field<int>("PulseMeasurementID"), data.Field<string>("Comment")),
                       MeasurementMedicationRefToInsert = GeneralMethods.GetAssociatedMeasurementMedication(data.Field<int>("PulseMeasurementID"), data.Field<string>("Source"))
                   }).ToList();
            }
            catch (Exception ex)
            {
                // The caller gets null rather than an empty list when the query or any row mapping
                // fails.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// Function to Insert Or Update to PulseMeasurements in client side database 
        /// </summary>
        /// <param name="PuData">puData List</param>
        /// <returns>Returns Success or Failure</returns>
        public List<int> InsertUpdateSyncResponceforPA(List<PulseMeasurements> PuData)
        {
            // Gets a 1 for each record queued for insert or update, and a -1 if an exception
            // occurred. Records older than the local copy add nothing, so an empty list means
            // nothing newer arrived.
            List<int> syncList = new List<int>();
            // Statements are only collected during the loop; they run together after it.
            List<string> recordListInsert = new List<string>();
            List<string> recordListUpdate = new List<string>();
            // This local hides the field and is replaced again for every record.
            ConnectionClass oConnectionClass = new ConnectionClass();
            try
            {
                //Update Start and End
                foreach (PulseMeasurements puData in PuData)
                {
                    // StartTime and EndTime take the calendar day of MeasurementDate with their
                    // own hour, minute and second; milliseconds are dropped. For example, a
                    // StartTime of 23:10:05 on any day becomes 23:10:05 on the measurement's day.
                    // The caller's objects are changed.
                    puData.StartTime = new DateTime(puData.MeasurementDate.Year, puData.MeasurementDate.Month, puData.MeasurementDate.Day, puData.StartTime.Hour, puData.StartTime.Minute, puData.StartTime.Second);
                    puData.EndTime = new DateTime(puData.MeasurementDate.Year, puData.MeasurementDate.Month, puData.MeasurementDate.Day, puData.EndTime.Hour, puData.EndTime.Minute, puData.EndTime.Second);

                    oConnectionClass = new ConnectionClass();

                    // First match is by Source, including deleted rows. The patient filter uses
                    // GeneralDeclaration.currentSelectedPatientId, while the fallback below uses
                    // puData.PatientId.
                    string sqlstr = "select * from PulseMeasurements where Source = '" + EscapeSql(puData.Source.ToString()) + "' AND PatientID = " + GeneralDeclaration.currentSelectedPatientId;
                    DataTable dt = new DataTable();
                    dt = oConnectionClass.ExecuteQuery(sqlstr).Tables[0];

                    // If no row has this Source, the code falls back to a non-deleted row of the
                    // same patient on the same day that starts in the same minute.
                    if (dt == null || dt.Rows.Count == 0)
                    {
                        StringBuilder sbCondi = new StringBuilder();
                        sbCondi.Append("Select * from PulseMeasurements where ");
                        sbCondi.Append(" PatientId = " + puData.PatientId + " And ");
                        sbCondi.Append(" Format(MeasurementDate,'yyyyMMdd') = '" + puData.MeasurementDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' And ");
                        // Start times are compared to the minute, since nn is minutes in this
                        // Format syntax and the .NET side uses HH:mm. Starts at 08:15:40 and
                        // 08:15:05 therefore match.
                        sbCondi.Append(" Format(StartTime,'hh:nn') = '" + puData.StartTime.ToString("HH:mm", GeneralDeclaration.UserMachineCultureInfo) + "' And ");
                        sbCondi.Append(" IsDeleted = false ");

                        DataSet dsResult = new DataSet();
                        dsResult = oConnectionClass.ExecuteQuery(sbCondi.ToString());

                        // Only the first such row is checked. If its GlobalTime is older than the
                        // incoming one, it is soft-deleted at once, with an UpdatedSource derived
                        // from its own Source.
                        if (dsResult != null && dsResult.Tables[0].Rows.Count > 0 && Convert.ToDateTime(dsResult.Tables[0].Rows[0]["GlobalTime"]) < puData.GlobalTime)
                        {
                            List<PulseMeasurements> measurements = new List<PulseMeasurements>();
                            measurements.Add(new PulseMeasurements() { PulseMeasurementID = Convert.ToInt32(dsResult.Tables[0].Rows[0]["PulseMeasurementID"]), UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, Convert.ToString(dsResult.Tables[0].Rows[0]["Source"])) });
                            // DeleteSelectedPUMeasurements runs its statements immediately,
                            // outside the batched lists. It queues history unless synchronization
                            // is flagged and removes that row's medication references.
                            DeleteSelectedPUMeasurements(measurements);
                        }

                        // Inserts when nothing matched by day and minute, or when the local match
                        // was older and was just deleted. An equal or newer local GlobalTime keeps
                        // the local row and skips the record.
                        if (dsResult == null || dsResult.Tables[0].Rows.Count == 0 || Convert.ToDateTime(dsResult.Tables[0].Rows[0]["GlobalTime"]) < puData.GlobalTime)
                        {
                            //Insert new values
                            recordListInsert.Add(GenerateInsertQuery(puData));
                            syncList.Add(1);
                        }
                    }
                    else
                    {
                        // Matched by Source: the record is applied only when the local GlobalTime
                        // is strictly older, so an equal time counts as already current. The
                        // update targets every row with that Source.
                        if (Convert.ToDateTime(dt.Rows[0]["GlobalTime"]) < puData.GlobalTime)
                        {
                            recordListUpdate.Add(GenerateUpdateQuery(puData));
                            syncList.Add(1);
                        }
                    }
                }
                // Inserts run before updates, and both run only after every record has been
                // examined. A failure in the loop therefore leaves both lists unexecuted, apart
                // from the soft-deletes already done in the loop above.
                oConnectionClass.ExecuteNonQueryList(recordListInsert);
                oConnectionClass.ExecuteNonQueryList(recordListUpdate);
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);

                // -1 is appended after any 1s already collected, so a caller must look for -1
                // rather than just check whether the list is empty.
                syncList.Add(-1);
            }
            //Return 1 if success
            return syncList;
        }

        /// <summary>
        /// Function to Select Detail based on type for tooltip(hover effect)
        /// </summary>
        /// <param name="patientId">Patient Id</param>
        /// <param name="measurmentDate">Measurement date</param>
        /// <param name="startTime">Start time</param>
        /// <returns></returns>
        public List<PulseMeasurements> GetChartTooltipData(int patientId, DateTime measurmentDate, DateTime startTime)
        {
            // Returns all of the patient's non-deleted rows on the day of measurmentDate, ordered
            // by date and start time, each with CommentWithMedication filled.
            try
            {
                oConnectionClass = new ConnectionClass();
                // Only the day part of measurmentDate matters, through the yyyyMMdd text
                // comparison.
                string strSelectQuery = "select * FROM PulseMeasurements " +
                                        " where PatientId = " + patientId + " And Format(MeasurementDate,'yyyyMMdd') = '"
                                        + measurmentDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) +
                                        "' And  IsDeleted = false order by MeasurementDate, StartTime";

                DataTable dtPuMeasurmentCollection = oConnectionClass.ExecuteQuery(strSelectQuery).Tables[0];

                return dtPuMeasurmentCollection.AsEnumerable()
                   .Select(data => new PulseMeasurements()
                   {
                       //Set Pulse measurements value from database
                       PulseMeasurementID = data.Field<int>("PulseMeasurementID"),
                       PatientId = data.Field<int>("PatientId"),
                       MeasurementDate = data.Field<DateTime>("MeasurementDate"),
                       StartTime = data.Field<DateTime>("StartTime"),
                       EndTime = data.Field<DateTime>("EndTime"),
                       PulseMin = data.Field<int>("PulseMin"),
                       PulseMax = data.Field<int>("PulseMax"),
                       PulseAverage = data.Field<int>("PulseAverage"),
                       RestingHeartRate = data.Field<int>("RestingHeartRate"),
                       Type = data.Field<int>("Type"),
                       PulseRawData = data.Field<string>("PulseRawData"),
                       Duration = data.Field<int>("Duration"),
                       Comment = data.Field<string>("Comment"),
                       IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                       IsAddedManually = data.Field<bool>("IsAddedManually"),
                       IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                       DeviceId = data.Field<int>("DeviceId"),
                       CreatedDate = data.Field<DateTime>("CreatedDate"),
                       UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                       DeletedDate = data.Field<DateTime?>("DeletedDate"),
                       Revision = data.Field<int>("Revision"),
                       IsDeleted = data.Field<bool>("IsDeleted"),
                       GlobalTime = data.Field<DateTime>("GlobalTime"),
                       IsNewRecord = data.Field<bool>("IsNewRecord"),
                       Source = data.Field<string>("Source"),
                       UpdatedSource = data.Field<string>("UpdatedSource"),
                       DeviceClientRelationshipId = data.Field<int>("DeviceClientRelationshipId"),
                       CommentWithMedication = GeneralMethods.GetCommentWithMedication(data.Field<int>("PulseMeasurementID"), data.Field<string>("Comment"))
                   }).ToList();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// Function to Delete PUMeasurements
        /// </summary>
        /// <param name="pumeasurements"></param>
        /// <returns></returns>
        public int DeleteSelectedPUMeasurements(List<PulseMeasurements> pumeasurements)
        {
            // Soft-deletes each given row by ID, then queues history and removes linked medication
            // references. Returns the total number of rows changed, or 0 on error.
            try
            {
                ConnectionClass oConnectionClass = new ConnectionClass();
                int result = 0;
                foreach (PulseMeasurements pumeasurement in pumeasurements)
                {
                    // Only the PulseMeasurementID and UpdatedSource of each input object are read.
                    StringBuilder strDeleteQuery = new StringBuilder();
                    strDeleteQuery.Append("Update PulseMeasurements set ");
                    // The row is kept and only flagged; the readers that filter on IsDeleted =
                    // false stop returning it.
                    strDeleteQuery.Append("IsDeleted = true, ");
                    strDeleteQuery.Append("UpdatedSource = '" + EscapeSql(pumeasurement.UpdatedSource) + "',");
                    // Revision is raised in SQL from its stored value, so the caller's Revision is
                    // ignored.
                    strDeleteQuery.Append("Revision = Revision + 1,");
                    // GlobalTime gets the current UTC time, so during sync the deletion compares
                    // as newer than earlier copies.
                    strDeleteQuery.Append("GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                    strDeleteQuery.Append("DeletedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "' ");
                    // There is no IsDeleted guard, so deleting an already-deleted row still counts
                    // as affected and raises Revision again.
                    strDeleteQuery.Append("where PulseMeasurementID = " + pumeasurement.PulseMeasurementID);
                    // Each statement runs at once. An exception midway leaves earlier rows deleted
                    // and skips history and medication cleanup.
                    result += oConnectionClass.ExecuteNonQuery(strDeleteQuery.ToString());
                }

                // When at least one row changed, history is queued for every given row. Each row
                // is re-read first, so its JSON shows IsDeleted as true.
                if (result > 0)
                {
                    foreach (PulseMeasurements pumeasurement in pumeasurements)
                    {
                        if (!GeneralDeclaration.IsSynchronization)
                            InsertPUMeasurementHistory(SelectPUMeasurementsByPUMeasurementId(pumeasurement.PulseMeasurementID));
                    }
                }
                
                //Delete mediciane ref as well....
                {
                    // Medication references are removed for every given ID, even when result is 0.
                    MedicationRepository medicationRepository = new MedicationRepository();
                    List<MeasurementMedicationRef> measurementMedicationRefs = new List<MeasurementMedicationRef>();

                    foreach (var pumeasurements_item in pumeasurements)
                    {
                        MeasurementMedicationRef ref_item = new MeasurementMedicationRef();
                        ref_item.PulseMeasurementID = pumeasurements_item.PulseMeasurementID;
                        measurementMedicationRefs.Add(ref_item);
                    }

                    // DeviceClassName.Pulse tells the medication repository which measurement ID
                    // column the references use.
                    medicationRepository.DeleteMultipleMeasurementMedicationRef(measurementMedicationRefs, DeviceClassName.Pulse);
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
        /// Generate Insert query for synchronization off.....
        /// </summary>
        /// <returns></returns> 
        private string GenerateInsertQuery(PulseMeasurements puData)
        {
            // Builds the INSERT for a record arriving through sync. Unlike InsertPulseManual, it
            // writes PulseRawData and takes UpdatedDate, DeletedDate and UpdatedSource from the
            // record. CreatedDate and GlobalTime are set to the local current time.
            StringBuilder sbInsert = new StringBuilder();
            sbInsert.Append("Insert into PulseMeasurements (");
            sbInsert.Append("PatientId,");
            sbInsert.Append("MeasurementDate,");
            sbInsert.Append("StartTime,");
            sbInsert.Append("EndTime,");
            sbInsert.Append("PulseMin,");
            sbInsert.Append("PulseMax,");
            sbInsert.Append("PulseAverage,");
            sbInsert.Append("RestingHeartRate,");
            sbInsert.Append("[Type],");
            sbInsert.Append("PulseRawData,");
            sbInsert.Append("Duration,");
            sbInsert.Append("Comment,");
            sbInsert.Append("IncludeInGraph,");
            sbInsert.Append("IsAddedManually,");
            sbInsert.Append("IsUpdatedManually,");
            sbInsert.Append("DeviceId,");
            sbInsert.Append("CreatedDate,");
            sbInsert.Append("UpdatedDate,");
            sbInsert.Append("DeletedDate,");
            sbInsert.Append("Revision,");
            sbInsert.Append("IsDeleted,");
            sbInsert.Append("GlobalTime,");
            sbInsert.Append("IsNewRecord,");
            sbInsert.Append("Source,");
            sbInsert.Append("UpdatedSource,");
            sbInsert.Append("DeviceClientRelationshipId) values(");
            sbInsert.Append(puData.PatientId + ",");
            sbInsert.Append("'" + puData.MeasurementDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
            sbInsert.Append("'" + puData.StartTime.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
            sbInsert.Append("'" + puData.EndTime.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
            sbInsert.Append(puData.PulseMin + ",");
            sbInsert.Append(puData.PulseMax + ",");
            sbInsert.Append(puData.PulseAverage + ",");
            sbInsert.Append(puData.RestingHeartRate + ",");
            sbInsert.Append(puData.Type + ",");
            // Null or empty raw data is written as an empty string.
            if (puData.PulseRawData != null && puData.PulseRawData.ToString() != "")
            {
                sbInsert.Append("'" + EscapeSql(puData.PulseRawData) + "',");
            }
            else
            {
                sbInsert.Append("'',");
            }
            sbInsert.Append(puData.Duration + ",");
            sbInsert.Append("'" + EscapeSql(puData.Comment) + "',");
            sbInsert.Append(puData.IncludeInGraph + ",");
            sbInsert.Append(puData.IsAddedManually + ",");
            sbInsert.Append(puData.IsUpdatedManually + ",");
            sbInsert.Append(puData.DeviceId + ",");
            sbInsert.Append("'" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
            // A supplied UpdatedDate or DeletedDate goes in through DateTime's default string
            // form, not UserMachineCultureInfo.
            if (puData.UpdatedDate == null || puData.UpdatedDate.ToString() == "")
            {
                sbInsert.Append("NULL,");
            }
            else
            {
                sbInsert.Append("'" + puData.UpdatedDate + "',");
            }

            if (puData.DeletedDate == null || puData.DeletedDate.ToString() == "")
            {
                sbInsert.Append("NULL,");
            }
            else
            {
                sbInsert.Append("'" + puData.DeletedDate + "',");
            }
            sbInsert.Append(puData.Revision + ",");
            sbInsert.Append(puData.IsDeleted + ",");
            // GlobalTime is the local UTC time of this insert, not puData.GlobalTime.
            sbInsert.Append("'" + DateTime.UtcNow.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
            sbInsert.Append(puData.IsNewRecord + ",");
            sbInsert.Append("'" + EscapeSql(puData.Source) + "',");
            sbInsert.Append("'" + EscapeSql(puData.UpdatedSource) + "',");
            sbInsert.Append(puData.DeviceClientRelationshipId + ")");

            return sbInsert.ToString();
        }

        /// <summary>
        /// Generate Update query for synchronization off......
        /// </summary>
        /// <returns></returns> 
        private string GenerateUpdateQuery(PulseMeasurements puData)
        {
            // Builds an UPDATE that rewrites all columns except PatientId from puData, including
            // CreatedDate, for the rows sharing its Source.
            StringBuilder sbUpdate = new StringBuilder();

            sbUpdate.Append("Update PulseMeasurements set ");
            if (puData.Comment == null)
                sbUpdate.Append("Comment = '',");
            else
                sbUpdate.Append("Comment = '" + Convert.ToString(puData.Comment).Replace("'", "''") + "',");
            sbUpdate.Append(" MeasurementDate = '" + puData.MeasurementDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
            sbUpdate.Append(" StartTime = '" + puData.StartTime.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
            sbUpdate.Append(" EndTime = '" + puData.EndTime.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
            sbUpdate.Append(" PulseMin = " + puData.PulseMin + ",");
            sbUpdate.Append(" PulseMax = " + puData.PulseMax + ",");
            sbUpdate.Append(" PulseAverage = " + puData.PulseAverage + ",");
            sbUpdate.Append(" RestingHeartRate = " + puData.RestingHeartRate + ",");
            sbUpdate.Append(" [Type] = " + puData.Type + ",");

            // Null raw data becomes an empty string. Unlike UpdatePUMeasurementsManual, which
            // leaves the column alone, this overwrites stored raw data.
            if (puData.PulseRawData == null)
                sbUpdate.Append(" PulseRawData = '',");
            else
                sbUpdate.Append(" PulseRawData = '" + EscapeSql(puData.PulseRawData) + "',");

            sbUpdate.Append(" Duration = " + puData.Duration + ",");
            sbUpdate.Append(" IncludeInGraph = " + puData.IncludeInGraph + ",");
            sbUpdate.Append(" IsAddedManually = " + puData.IsAddedManually + ",");
            sbUpdate.Append(" IsUpdatedManually = " + puData.IsUpdatedManually + ",");
            // CreatedDate comes from the record, through DateTime's default string form.
            sbUpdate.Append(" CreatedDate = '" + puData.CreatedDate + "',");
            sbUpdate.Append(" DeviceId = " + puData.DeviceId + ",");

            if (puData.UpdatedDate == null || puData.UpdatedDate.ToString() == "")
            {
                sbUpdate.Append(" UpdatedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
            }
            else
            {
                sbUpdate.Append(" UpdatedDate = '" + puData.UpdatedDate + "',");
            }
            if (puData.DeletedDate == null || puData.DeletedDate.ToString() == "")
            {
                sbUpdate.Append(" DeletedDate = NULL,");
            }
            else
            {
                sbUpdate.Append(" DeletedDate = '" + puData.DeletedDate + "',");
            }
            sbUpdate.Append(" Revision = " + puData.Revision + ",");
            sbUpdate.Append(" IsDeleted = " + puData.IsDeleted + ",");
            // GlobalTime is reset to the local UTC time, not taken from the record.
            sbUpdate.Append(" GlobalTime = '" + DateTime.UtcNow.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
            sbUpdate.Append(" IsNewRecord = " + puData.IsNewRecord + ",");
            sbUpdate.Append(" Source = '" + EscapeSql(puData.Source) + "',");
            sbUpdate.Append(" UpdatedSource = '" + EscapeSql(puData.UpdatedSource) + "',");
            sbUpdate.Append(" DeviceClientRelationshipId = " + puData.DeviceClientRelationshipId);
            // Matches by Source alone, with no patient or IsDeleted filter, so every row carrying
            // that Source is overwritten, deleted ones included.
            sbUpdate.Append(" where Source = '" + EscapeSql(puData.Source.ToString()) + "'");

            return sbUpdate.ToString();
        }

        /// <summary>
        /// Insert Pulse measurement history
        /// </summary>
        /// <param name="measurements"></param>
        public void InsertPUMeasurementHistory(Measurements measurements)
        {
            // Queues a Measurements object the same way as the PulseMeasurements overload. The
            // entry is still filed under the PulseMeasurements table name, with its PatientId as
            // the user.
            if (measurements != null)
            {
                //Insert queue for user to send it on the server...
                SynchronizationQueue synchronizationQueue = new SynchronizationQueue()
                {
                    TableName = MedicationTableList.PulseMeasurements.ToString(),
                    UserId = measurements.PatientId,
                    RecordData = JsonConvert.SerializeObject(measurements)
                };

                //insert queue 
                CommonRepository.InsertSynchronizationQueue(synchronizationQueue);
            }
        }

        /// <summary>
        /// Method for get measurements dates
        /// </summary>
        /// <param name="patientId"></param>
        /// <returns></returns>
        public IEnumerable<DateTime> GetAllPUMeasurementDatesByPatientID(int patientId, bool includeInGraph)
        {
            // Runs the same two queries as SelectPuMeasurementDatesByPatientId, newest date first.
            // With includeInGraph the IncludeInGraph flag and the not-after-today limit apply.
            try
            {
                oConnectionClass = new ConnectionClass();
                string sqlstr = string.Empty;
                if (includeInGraph)
                    sqlstr = "select Distinct MeasurementDate from PulseMeasurements where PatientId = " + patientId +
                                    "  and IsDeleted = false and IncludeInGraph = true AND Format(MeasurementDate,'yyyyMMdd') <= '" + DateTime.Now.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' order by MeasurementDate desc";
                else
                    sqlstr = "select Distinct MeasurementDate from PulseMeasurements where PatientId = " + patientId + "  and IsDeleted = false order by MeasurementDate desc";
                DataTable dt = oConnectionClass.ExecuteQuery(sqlstr).Tables[0];

                // The list is returned directly as IEnumerable. As in the other date method, the
                // lambda's assignment yields just the DateTime.
                return dt.AsEnumerable()
                         .Select(data => new PulseMeasurements().MeasurementDate = data.Field<DateTime>("MeasurementDate")).ToList();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // Null here means an error; no matching dates gives an empty sequence instead.
                return null;
            }
        }
    }
}
