/*
 * Reads and writes sleep measurements in the SleepMaster table and their detail rows in
 * SleepDetails, building each SQL statement as text and running it through ConnectionClass. The
 * local insert, update and selected-delete methods reload the rows they changed and push them as
 * JSON into the synchronization queue, unless GeneralDeclaration.IsSynchronization is set. Deletes
 * are soft: rows get IsDeleted true plus deleted and global timestamps. The two sync methods merge
 * server records by Source, letting the copy with the later GlobalTime win, and re-point incoming
 * details to local master ids. Most public methods log exceptions and return 0, null or an error
 * string instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlTypes;
using System.Data;
using MilaBex.Core;
using MilaBex.Core.Entity;
using Devices = MilaBex.Core.Entity.Devices;
using static MilaBex.Core.Enums;
using Newtonsoft.Json;

namespace MilaBex.Data
{
    /// <summary>
    /// Holds no fields of its own. Each query method creates its own ConnectionClass, and the only
    /// shared state is the GeneralDeclaration statics (current patient, culture, release, sync and
    /// duplicate flags), so those must be set before these methods are called.
    /// </summary>
    public class SleepMeasurementRepository
    {
        #region Insert Methods

        /// <summary>
        /// Add new multiple measurements.
        /// </summary>
        /// <param name="measurements">Details of the new measurements to be added.</param>
        /// <returns>Returns result of the query's execution (in Integer value).</returns>
        public int InsertMeasurements(List<SleepMaster> measurements)
        {
            // Running total of inserted rows. It is also what the catch returns, so a batch that
            // fails partway reports only the rows written before the failure.
            var result = 0;
            try
            {
                ConnectionClass con = new ConnectionClass();
                StringBuilder insertQuery = new StringBuilder();
                // The whole batch is treated as one patient's: the first item's PatientId drives
                // the duplicate lookup and the identity counter. An empty list makes
                // FirstOrDefault return null, so this line throws and the catch returns 0.
                int patientId = measurements.FirstOrDefault().PatientId;
                // Filled from SelectMeasurementsByPatientId, which has no IsDeleted filter, so
                // rows marked deleted also count as existing in the duplicate check below.
                List<SleepMaster> oMeasurements = new List<SleepMaster>();
                // get all measurements based on PatientId
                oMeasurements = SelectMeasurementsByPatientId(patientId);

                List<SleepMaster> oMeasurementstoAdd = new List<SleepMaster>();
                // Medication references from every inserted measurement are gathered here and
                // written in one call after the loop.
                List<MeasurementMedicationRef> oRefMedicationToAdd = new List<MeasurementMedicationRef>();
                // if measurements not exist with same value
                foreach (var measurement in measurements)
                {
                    // A batch item is a duplicate when a stored row has the same calendar day
                    // (time of day ignored) and equal TotalSleep, DeepSleep, LightSleep, Awake and
                    // GoalSleep; both Date values must be non-null for the casts. Example: same
                    // day and values but a different Comment still counts as a duplicate and is
                    // skipped.
                    SleepMaster ifMeasurementsExist = oMeasurements.Where(measures =>
                             ((DateTime)measures.Date).Date == (((DateTime)measurement.Date).Date)
                             && measures.TotalSleep == measurement.TotalSleep
                             && measures.DeepSleep == measurement.DeepSleep
                             && measures.LightSleep == measurement.LightSleep
                             && measures.Awake == measurement.Awake
                             && measures.GoalSleep == measurement.GoalSleep
                             ).FirstOrDefault();

                    if (ifMeasurementsExist == null)
                    {
                        oMeasurementstoAdd.Add(measurement);
                    }
                }

                // Counter used to build each new row's Source; it is post-incremented per row.
                // With a stored counter of 5 and three new rows the sources use 5, 6 and 7, and
                // lastUsedCounter ends at 8, the value written back after the loop.
                int lastUsedCounter = new CommonRepository()
                          .GetLastUsedIdentity(patientId, MedicationTableList.SleepMaster.ToString()).Counter;
                // Null until the first measurement that has medication references; afterwards it
                // holds the next free reference counter, so later measurements continue the
                // sequence instead of rereading the stored value.
                int? nextRefCounter = null;

                foreach (var data in oMeasurementstoAdd)
                {
                    // Source is generated here for every inserted row, replacing any value the
                    // caller set.
                    data.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(),
                  GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(),
                  GeneralDeclaration.currentPatientDetails.DeviceId,
                  TablePrefix.SLM.ToString(), lastUsedCounter++);

                    // Values go into the statement as literals: numbers through the user's
                    // culture, text with single quotes doubled, and booleans as their True or
                    // False text.
                    insertQuery.Append("Insert Into SleepMaster (PatientId,TotalSleep,DeepSleep,LightSleep,Awake,GoalSleep,[Date],Comment,IncludeInGraph,IsAddedManually,IsUpdatedManually,DeviceId,CreatedDate,GlobalTime,Source) values(");

                    insertQuery.Append(data.PatientId + ",");
                    insertQuery.Append(data.TotalSleep.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + ",");
                    insertQuery.Append(data.DeepSleep.ToString(GeneralDeclaration.UserMachineCultureInfo) + ",");
                    insertQuery.Append(data.LightSleep.ToString(GeneralDeclaration.UserMachineCultureInfo) + ",");
                    // Awake is optional and a null writes SQL NULL; TotalSleep is read through
                    // .Value and must have a value.
                    if (data.Awake != null)
                        insertQuery.Append(data.Awake + ",");
                    else
                        insertQuery.Append("NULL,");
                    insertQuery.Append(data.GoalSleep + ",");
                    // Date is stored with its time of day in the user's culture format; the
                    // duplicate checks elsewhere compare only its yyyyMMdd form.
                    insertQuery.Append("'" + ((DateTime)data.Date).ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");

                    // A null comment is stored as an empty string, not NULL, the same way the
                    // update methods write it.
                    if (data.Comment == null)
                        insertQuery.Append("'',");
                    else
                        insertQuery.Append("'" + Convert.ToString(data.Comment).Replace("'", "''") + "',");

                    insertQuery.Append(data.IncludeInGraph + ",");
                    insertQuery.Append(data.IsAddedManually + ",");
                    insertQuery.Append(data.IsUpdatedManually + ",");

                    // A missing device is stored as 0 rather than NULL.
                    if (data.DeviceId == null)
                        insertQuery.Append("0,");
                    else
                        insertQuery.Append(data.DeviceId + ",");

                    // CreatedDate is local time and GlobalTime is UTC; GlobalTime is the value the
                    // sync methods compare to decide which copy is newer.
                    insertQuery.Append("'" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                    insertQuery.Append("'" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                    insertQuery.Append("'" + (data.Source ?? string.Empty).Replace("'", "''") + "')");

                    var executeResult = con.ExecuteNonQuery(insertQuery.ToString());
                    result = result + executeResult;
                    //History: Insert data to SynchronizationQueue when created in local
                    if (executeResult != 0)
                    {
                        // Stores the counter read back from the new Source, six characters
                        // starting at index 14, so the stored identity follows the row just
                        // written. Source must be at least 20 characters long, otherwise Substring
                        // throws into the catch.
                        new CommonRepository().UpdateLastUsedIdentity(data.PatientId, MedicationTableList.SleepMaster.ToString(), Convert.ToInt32(data.Source.Substring(14, 6)));
                        // The new row's id is taken as the largest SleepMasterId in the table, so
                        // this has to run straight after the insert, before anything else adds a
                        // SleepMaster row.
                        string sqlQuerys = "select max(SleepMasterId) as result from SleepMaster";
                        DataTable dt = new DataTable();
                        dt = con.ExecuteQuery(sqlQuerys).Tables[0];
                        var id = dt.AsEnumerable().Select(row => row.Field<int>("result")).FirstOrDefault();

                        // History is skipped while a sync is running, so rows written during sync
                        // are not queued back.
                        if (!GeneralDeclaration.IsSynchronization)
                        {
                            // Reloads the row by id so the queued JSON carries the values the
                            // insert did not set, such as SleepMasterId and Revision.
                            InsertSleepMeasurementHistory(SelectMeasurementsByMeasurementId(id));
                        }
                        int lastUsedCounters = 0;
                        // The medication reference counter is read once, at the first measurement
                        // with references, using the patient of that first reference.
                        if (data.MeasurementMedicationRefToInsert != null && data.MeasurementMedicationRefToInsert.Count > 0)
                            lastUsedCounters = nextRefCounter ?? new CommonRepository()
                           .GetLastUsedIdentity(data.MeasurementMedicationRefToInsert[0].PatientId, MedicationTableList.MeasurementMedicationRef.ToString()).Counter;
                        // Example: stored reference counter 10; the first measurement with two
                        // references gets sources built from 10 and 11 and leaves nextRefCounter
                        // at 12, and a later measurement with one reference then uses 12.
                        if (data.MeasurementMedicationRefToInsert != null && data.MeasurementMedicationRefToInsert.Count > 0)
                        {
                            foreach (var measurement in data.MeasurementMedicationRefToInsert)
                            {
                                // Links each reference to the new local master id before it is
                                // collected.
                                measurement.SleepMasterId = id;

                                measurement.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(),
                         GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(),
                         GeneralDeclaration.currentPatientDetails.DeviceId,
                         TablePrefix.MMR.ToString(), lastUsedCounters);
                                lastUsedCounters++;
                                oRefMedicationToAdd.Add(measurement);
                            }
                            nextRefCounter = lastUsedCounters;
                        }
                    }
                    // The builder is reused across iterations, so clearing it keeps the next row's
                    // INSERT from being appended to this one.
                    insertQuery.Clear();
                }

                MedicationRepository obj = new MedicationRepository();
                // Called even when the list is empty; references of items skipped as duplicates
                // are never added to it.
                obj.InsertMeasurementMedicationRef(oRefMedicationToAdd);


                // Writes the post-incremented counter, one past the last value used in a Source,
                // after the per-row updates above; with no new rows it writes back the value just
                // read.
                new CommonRepository().UpdateLastUsedIdentity(patientId,
                        MedicationTableList.SleepMaster.ToString(), lastUsedCounter);
                // 999 marks a batch in which every item was a duplicate, which tells it apart from
                // the 0 returned by the catch; an empty oMeasurementstoAdd with result 0 is the
                // only way to reach it.
                if (result == 0 && oMeasurementstoAdd != null && oMeasurementstoAdd.Count == 0)
                {
                    result = 999;
                }
                return result;
            }
            catch (Exception ex)
            {
                // Logs and returns the partial count; rows, counters and history written before
                // the failure stay in place.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return result;
            }
        }

        /// <summary>
        /// Add new sleep measurement manually from App.
        /// </summary>
        /// <param name="measurements">Details of a new measurement to be added.</param>
        /// <returns>Returns result of the query's execution (as string).</returns>
        public string InsertMeasurementsManual(SleepMaster measurements, bool insertMedicine = false)
        {
            var result = 0;
            string resultstring;

            try
            {
                ConnectionClass con = new ConnectionClass();

                // Sets CreatedDate on the caller's object; the INSERT itself writes a fresh
                // DateTime.Now for that column.
                measurements.CreatedDate = DateTime.Now;
                StringBuilder insertQuery = new StringBuilder();

                string query = "";

                DataTable dt = new DataTable();
                // Any non-deleted row of the same patient on the same calendar day blocks the
                // insert whatever its values, unlike the batch insert, which compares all the
                // sleep values.
                query = "select * from SleepMaster where Patientid = " + measurements.PatientId + " And Format(Date,'yyyyMMdd') = '" + ((DateTime)measurements.Date).ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'" + " And Isdeleted = false";
                dt = con.ExecuteQuery(query).Tables[0];

                if (dt.Rows.Count > 0)
                {
                    // Returned as a message; callers must tell it apart from the numeric row count
                    // that comes back as text on success.
                    resultstring = "Duplicate record found.";
                    return resultstring;
                }
                else
                {
                    // Unlike the batch insert, this statement also writes Revision, and it uses
                    // the Source already on the object instead of generating one.
                    insertQuery.Append("Insert Into SleepMaster (PatientId,TotalSleep,DeepSleep,LightSleep,Awake,GoalSleep,[Date],Comment,IncludeInGraph,IsAddedManually,IsUpdatedManually,DeviceId,CreatedDate,Revision,GlobalTime,Source) values(");

                    insertQuery.Append(measurements.PatientId + ",");
                    insertQuery.Append(measurements.TotalSleep.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + ",");
                    insertQuery.Append(measurements.DeepSleep.ToString(GeneralDeclaration.UserMachineCultureInfo) + ",");
                    insertQuery.Append(measurements.LightSleep.ToString(GeneralDeclaration.UserMachineCultureInfo) + ",");
                    // Awake must have a value here; a null makes .Value throw and the method
                    // returns "Error occurred.".
                    insertQuery.Append(measurements.Awake.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + ",");
                    // GoalSleep comes from the global GeneralDeclaration setting, not from the
                    // measurement passed in.
                    insertQuery.Append(GeneralDeclaration.GoalSleep.ToString(GeneralDeclaration.UserMachineCultureInfo) + ",");
                    insertQuery.Append("'" + ((DateTime)measurements.Date).ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");

                    if (measurements.Comment == null)
                        insertQuery.Append("'',");
                    else
                        insertQuery.Append("'" + Convert.ToString(measurements.Comment).Replace("'", "''") + "',");

                    insertQuery.Append(measurements.IncludeInGraph + ",");
                    insertQuery.Append(measurements.IsAddedManually + ",");
                    insertQuery.Append(measurements.IsUpdatedManually + ",");

                    if (measurements.DeviceId == null)
                        insertQuery.Append("0,");
                    else
                        insertQuery.Append(measurements.DeviceId + ",");

                    insertQuery.Append("'" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                    insertQuery.Append(measurements.Revision.ToString() + ", ");
                    insertQuery.Append("'" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                    insertQuery.Append("'" + (measurements.Source ?? string.Empty).Replace("'", "''") + "')");

                    result = result + con.ExecuteNonQuery(insertQuery.ToString());

                    insertQuery.Clear();
                }

                //History: Insert data to SynchronizationQueue when created in local
                if (result != 0)
                {
                    // The caller's Source must carry the counter in six characters from index 14;
                    // it is parsed back and stored as the last used SleepMaster identity.
                    new CommonRepository().UpdateLastUsedIdentity(measurements.PatientId, MedicationTableList.SleepMaster.ToString(), Convert.ToInt32(measurements.Source.Substring(14, 6)));

                    // The new row's id is read as the table's largest SleepMasterId, which relies
                    // on nothing else inserting in between.
                    string sqlQuerys = "select max(SleepMasterId) as result from SleepMaster";
                    DataTable dt1 = new DataTable();
                    dt1 = con.ExecuteQuery(sqlQuerys).Tables[0];
                    var id = dt1.AsEnumerable().Select(data => data.Field<int>("result")).FirstOrDefault();

                    if (!GeneralDeclaration.IsSynchronization)
                    {
                        InsertSleepMeasurementHistory(SelectMeasurementsByMeasurementId(id));
                    }

                    // The stored reference counter is read only when there are references, and
                    // each reference then takes the next number. Example: counter 4 and three
                    // references give sources built from 4, 5 and 6.
                    int lastUsedCounters = 0;
                    if (measurements.MeasurementMedicationRefToInsert != null && measurements.MeasurementMedicationRefToInsert.Count > 0)
                        lastUsedCounters = new CommonRepository()
                       .GetLastUsedIdentity(measurements.MeasurementMedicationRefToInsert[0].PatientId, MedicationTableList.MeasurementMedicationRef.ToString()).Counter;
                    // The list itself must be non-null here; the guard above only covers the
                    // counter read, and an empty list simply does nothing.
                    foreach (var measurement in measurements.MeasurementMedicationRefToInsert)
                    {
                        measurement.SleepMasterId = id;

                        measurement.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(),
                 GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(),
                 GeneralDeclaration.currentPatientDetails.DeviceId,
                 TablePrefix.MMR.ToString(), lastUsedCounters);
                        lastUsedCounters++;

                    }

                    MedicationRepository medRepo = new MedicationRepository();
                    // Passes the new master id and the Sleep device class so the references are
                    // written against this measurement.
                    medRepo.InsertSingleMeasurementMedicationRef(measurements.MeasurementMedicationRefToInsert, DeviceClassName.Sleep, id);
                }

                // On success this is the affected-row count as text.
                resultstring = result.ToString();
                return resultstring;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // Any failure, including one after the row was written, gives this same message.
                resultstring = "Error occurred.";
                return resultstring;
            }
        }


        #endregion

        #region Delete Methods

        /// <summary>
        /// Delete all records in Measurement table by Patient Id
        /// </summary>
        /// <param name="patientId">Id of the patient whose measurements need to be deleted</param>
        /// <returns>Returns result of the query's execution (in Integer value).</returns>
        public int DeleteAllMeasurements(int patientId)
        {
            try
            {
                ConnectionClass con = new ConnectionClass();
                // Soft delete of every live row of the patient: IsDeleted set, Revision raised by
                // one, GlobalTime in UTC and DeletedDate in local time. Detail rows, medication
                // references and history are not touched here.
                string sqlQuery = "Update SleepMaster set IsDeleted = true,Revision = Revision + 1,GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "', DeletedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "' where PatientId = " + patientId + " And IsDeleted = false";

                // Returns the number of rows marked, which is 0 when the patient had no live rows.
                return con.ExecuteNonQuery(sqlQuery);
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }

        /// <summary>
        /// Delete records from Measurement table for specified patient Id and date range
        /// </summary>
        /// <param name="patientId">The patient ID</param>
        /// <param name="startDate">Range start date</param>
        /// <param name="endDate">Range end date</param>
        /// <returns>Returns result of the query's execution (in Integer value)</returns>
        public int DeleteMeasurementsByPatientIdWithDateRange(int patientId, DateTime startDate, DateTime endDate)
        {
            try
            {
                ConnectionClass con = new ConnectionClass();
                string filter = string.Empty;
                // DateTime.MinValue in either parameter leaves that side open. Both open: no date
                // filter, so every live row of the patient is deleted. Only end open: from
                // startDate on. Only start open: up to endDate. Both set: an inclusive day range
                // compared as yyyyMMdd strings.
                if(startDate.ToString(GeneralDeclaration.UserMachineCultureInfo) != DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo) || endDate.ToString(GeneralDeclaration.UserMachineCultureInfo) != DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo))
                {
                    if( endDate.ToString(GeneralDeclaration.UserMachineCultureInfo) == DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo))
                        filter = "Format(Date,'yyyyMMdd') >= '" + startDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'";
                    else if(startDate.ToString(GeneralDeclaration.UserMachineCultureInfo) == DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo))
                        filter = "Format(Date,'yyyyMMdd') <= '" + endDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'";
                    else
                        filter = "Format(Date,'yyyyMMdd') >= '" + startDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' And Format(Date,'yyyyMMdd') <= '" + endDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'";
                }

                // The trailing And joins the filter to the IsDeleted condition; with no filter the
                // query reads "PatientId = n And  IsDeleted = false".
                if (!string.IsNullOrWhiteSpace(filter))
                    filter += " And ";

                // Same soft-delete columns as DeleteAllMeasurements; detail rows and history are
                // not touched.
                string sqlQuery = "Update SleepMaster set IsDeleted = true,Revision = Revision + 1,GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "', DeletedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "' where PatientId = " + patientId + " And " + filter + " IsDeleted = false";

                return con.ExecuteNonQuery(sqlQuery);
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }

        /// <summary>
        /// Delete selected (multiple) records in Measurement table.
        /// </summary>

        public int DeleteSelectedMeasurements(List<SleepMaster> measurements)
        {
            try
            {
                ConnectionClass con = new ConnectionClass();
                int result = 0;
                // Each master is soft-deleted by id with its UpdatedSource and a Revision
                // increment, then all its detail rows are soft-deleted; that detail step queues
                // its own history when no sync is running.
                foreach (var measurement in measurements)
                {
                    StringBuilder deleteQuery = new StringBuilder();

                    deleteQuery.Append("Update SleepMaster set ");
                    deleteQuery.Append("IsDeleted = true, ");
                    deleteQuery.Append("UpdatedSource = '" + (measurement.UpdatedSource ?? string.Empty).Replace("'", "''") + "',");
                    deleteQuery.Append("Revision = Revision + 1,");
                    deleteQuery.Append(" GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                    deleteQuery.Append("DeletedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "' ");
                    deleteQuery.Append("where SleepMasterId  = " + measurement.SleepMasterId);
                    result = result + con.ExecuteNonQuery(deleteQuery.ToString());
                    // Its return value is not added to result, so the count returned covers master
                    // rows only.
                    DeleteSleepDetailsBySleepMasterId(measurement.SleepMasterId);
                }

                // Sync code sets this flag to 1 before calling, so master history is not queued
                // when an older same-day row is being replaced.
                if (GeneralDeclaration.isDuplicateCheck == 0)
                {
                    // The rows are reloaded after the update, so the queued JSON shows IsDeleted
                    // true and the raised Revision.
                    foreach (var measurement in measurements)
                    {
                        if (!GeneralDeclaration.IsSynchronization)
                            //History: Insert deleted data to SynchronizationQueue
                            InsertSleepMeasurementHistory(SelectMeasurementsByMeasurementId(measurement.SleepMasterId));
                    }
                }

                MedicationRepository obj = new MedicationRepository();

                // Only SleepMasterId is filled in; it is the key the medication repository deletes
                // the Sleep references by.
                List<MeasurementMedicationRef> measure = new List<MeasurementMedicationRef>();
                foreach (var item in measurements)
                {
                    MeasurementMedicationRef measurementRef = new MeasurementMedicationRef();
                    measurementRef.SleepMasterId = item.SleepMasterId;
                    measure.Add(measurementRef);
                }
                obj.DeleteMultipleMeasurementMedicationRef(measure, DeviceClassName.Sleep);
                // Reset here so the flag affects only this one call.
                GeneralDeclaration.isDuplicateCheck = 0;
                return result;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }

        /// <summary>
        /// Delete selected (multiple) records in SleepDetails table.
        /// </summary>
        public int DeleteSelectedSleepDetail(List<SleepDetails> measurements)
        {
            try
            {
                ConnectionClass con = new ConnectionClass();
                int result = 0;
                // Each listed detail is soft-deleted by SleepDetailId without a Revision change;
                // then every detail of the same master is soft-deleted too, so passing one detail
                // marks all details of that master.
                foreach (var measurement in measurements)
                {
                    StringBuilder deleteQuery = new StringBuilder();

                    deleteQuery.Append("Update SleepDetails set ");
                    deleteQuery.Append("IsDeleted = true, ");
                    deleteQuery.Append("UpdatedSource = '" + (measurement.UpdatedSource ?? string.Empty).Replace("'", "''") + "',");
                    deleteQuery.Append(" GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                    deleteQuery.Append("DeletedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "' ");
                    deleteQuery.Append("where SleepDetailId  = " + measurement.SleepDetailId);
                    result = result + con.ExecuteNonQuery(deleteQuery.ToString());
                    // SleepMasterId must have a value, or .Value throws and the method returns 0.
                    DeleteSleepDetailsBySleepMasterId(measurement.SleepMasterId.Value);
                }

                // Reads the duplicate flag but does not reset it, unlike
                // DeleteSelectedMeasurements.
                if (GeneralDeclaration.isDuplicateCheck == 0)
                {
                    // History is queued for all details of the master, reloaded after the update.
                    foreach (var measurement in measurements)
                    {
                        if (!GeneralDeclaration.IsSynchronization)
                            //History: Insert deleted data to SynchronizationQueue
                            InsertSleepDetailHistory(SelectSleepDetailsRecordsBySleepMasterId(measurement.SleepMasterId));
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

        // Delete sleep details for a sleepmasterID
        public int DeleteSleepDetailsBySleepMasterId(int sleepMasterID)
        {
            try
            {
                ConnectionClass con = new ConnectionClass();
                int result = 0;

                // The select runs inside the try, so a failure here is logged and gives 0.
                List<SleepDetails> oSleepDetail = SelectSleepDetailsRecordsBySleepMasterId(sleepMasterID);
                // The update runs only when the master has detail rows; without any the method
                // returns 0 and queues nothing.
                if (oSleepDetail.Count > 0 && oSleepDetail != null)
                {
                    StringBuilder query = new StringBuilder();
                    // Marks all details of the master, including ones already deleted, with new
                    // GlobalTime and DeletedDate; Revision is not touched.
                    query.Append("Update SleepDetails set GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                    query.Append("DeletedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                    query.Append("IsDeleted = true");
                    query.Append(" where SleepMasterId = " + sleepMasterID);
                    result = con.ExecuteNonQuery(query.ToString());
                    // Each reloaded detail becomes its own queue entry through
                    // InsertSleepDetailHistory.
                    if (!GeneralDeclaration.IsSynchronization)
                        InsertSleepDetailHistory(SelectSleepDetailsRecordsBySleepMasterId(sleepMasterID));
                }
                return result;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }


        #endregion

        #region Update Methods

        /// <summary>
        /// Updates a measurement based upon its measurement id and  returns result of the query's execution.
        /// </summary>
        /// <param name="oMeasurements">The measurement to be updated.</param>
        /// <returns>Returns result of the query's execution (in Integer value).</returns>
        public int UpdateMeasurementById(SleepMaster oMeasurements)
        {
            try
            {
                ConnectionClass con = new ConnectionClass();

                StringBuilder updateQuery = new StringBuilder();
                // Overwrites every editable column from the object, GoalSleep included; Revision
                // is written as given, so the caller supplies any increment.
                updateQuery.Append("Update SleepMaster set Comment = ");
                if (oMeasurements.Comment == null)
                    updateQuery.Append("'',");
                else
                    updateQuery.Append("'" + Convert.ToString(oMeasurements.Comment).Replace("'", "''") + "',");

                updateQuery.Append("TotalSleep = " + oMeasurements.TotalSleep + ",");
                updateQuery.Append("DeepSleep = " + oMeasurements.DeepSleep + ",");
                updateQuery.Append("LightSleep = " + oMeasurements.LightSleep + ",");
                updateQuery.Append("Awake = " + oMeasurements.Awake + ",");
                updateQuery.Append("GoalSleep = " + oMeasurements.GoalSleep + ",");
                updateQuery.Append("[Date] = '" + ((DateTime)oMeasurements.Date).ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                updateQuery.Append("IncludeInGraph = " + oMeasurements.IncludeInGraph + ",");
                updateQuery.Append("Revision = " + oMeasurements.Revision + ",");
                updateQuery.Append("GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                updateQuery.Append("IsAddedManually = " + oMeasurements.IsAddedManually + ",");
                updateQuery.Append("IsUpdatedManually = " + oMeasurements.IsUpdatedManually + ",");

                if (oMeasurements.DeviceId == null)
                    updateQuery.Append("DeviceId = 0,");
                else
                    updateQuery.Append("DeviceId = " + oMeasurements.DeviceId + ",");

                // UpdatedDate comes from the object through a cast, so it must be set before
                // calling.
                updateQuery.Append("UpdatedDate = '" + ((DateTime)oMeasurements.UpdatedDate).ToString(GeneralDeclaration.UserMachineCultureInfo) + "'");

                // Rows marked deleted are not updated and give a count of 0.
                updateQuery.Append(" where SleepMasterId = " + oMeasurements.SleepMasterId + " And IsDeleted = false");
                int result = con.ExecuteNonQuery(updateQuery.ToString());

                //History:  Update data to SynchronizationQueue
                if (result > 0 && !GeneralDeclaration.IsSynchronization)
                {
                    // Reloads the row so the queued JSON matches what was stored.
                    InsertSleepMeasurementHistory(SelectMeasurementsByMeasurementId(oMeasurements.SleepMasterId));
                }
                return con.ExecuteNonQuery(updateQuery.ToString());
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }

        /// <summary>
        /// Edits a measurement after a duplicate check and shifts its detail timestamps by
        /// dayDifference whole days. Returns the affected count as text, "Duplicate record found."
        /// or "Error occurred.".
        /// </summary>
        public string UpdateMeasurements(SleepMaster oMeasurements, double dayDifference)
        {
            try
            {
                ConnectionClass con = new ConnectionClass();
                StringBuilder updateQuery = new StringBuilder();


                string query = "";

                DataTable dt = new DataTable();
                // A duplicate is another live row (different id) of the same patient on the same
                // day with all five sleep values equal; changing any one value or the day avoids
                // the match.
                query = "select * from SleepMaster where SleepMasterId <> " + oMeasurements.SleepMasterId + " And PatientId = " + oMeasurements.PatientId + " And TotalSleep = " + oMeasurements.TotalSleep.ToString()
                    + " And DeepSleep = " + oMeasurements.DeepSleep.ToString()
                    + " And LightSleep = " + oMeasurements.LightSleep.ToString()
                    + " And Awake = " + oMeasurements.Awake.ToString()
                    + " And GoalSleep = " + oMeasurements.GoalSleep.ToString()
                    + " And Format(Date,'yyyyMMdd') = '" + ((DateTime)oMeasurements.Date).ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'" + " And Isdeleted = false";
                dt = con.ExecuteQuery(query).Tables[0];
                if (dt.Rows.Count > 0)
                {
                    return "Duplicate record found.";
                }

                updateQuery.Append("Update SleepMaster set Comment = ");
                if (oMeasurements.Comment == null)
                    updateQuery.Append("'',");
                else
                    updateQuery.Append("'" + Convert.ToString(oMeasurements.Comment).Replace("'", "''") + "',");

                // GoalSleep is not updated here, unlike UpdateMeasurementById, and UpdatedDate is
                // the current local time rather than a value from the object.
                updateQuery.Append("TotalSleep = " + oMeasurements.TotalSleep + ",");
                updateQuery.Append("DeepSleep = " + oMeasurements.DeepSleep + ",");
                updateQuery.Append("LightSleep = " + oMeasurements.LightSleep + ",");
                updateQuery.Append("Awake = " + oMeasurements.Awake + ",");
                updateQuery.Append("[Date] = '" + ((DateTime)oMeasurements.Date).ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                updateQuery.Append("IncludeInGraph = " + oMeasurements.IncludeInGraph + ",");
                updateQuery.Append("Revision = " + oMeasurements.Revision + ",");
                updateQuery.Append("GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                updateQuery.Append("IsAddedManually = " + oMeasurements.IsAddedManually + ",");
                updateQuery.Append("IsUpdatedManually = " + oMeasurements.IsUpdatedManually + ",");
                if (oMeasurements.DeviceId == null)
                    updateQuery.Append("DeviceId = 0,");
                else
                    updateQuery.Append("DeviceId = " + oMeasurements.DeviceId + ",");

                // A null UpdatedSource is written as an empty string, with single quotes doubled
                // otherwise.
                updateQuery.Append("UpdatedSource = '" + (oMeasurements.UpdatedSource ?? string.Empty).Replace("'", "''") + "',");

                updateQuery.Append("UpdatedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "'");

                updateQuery.Append(" where SleepMasterId = " + oMeasurements.SleepMasterId + " And IsDeleted = false");
                int result = con.ExecuteNonQuery(updateQuery.ToString());
                int commonResult = 0;

                // Details are shifted only when the master row was updated, so a missing or
                // deleted master leaves them as they are.
                if (result > 0)
                {
                    commonResult = UpdateSleepDetailRecords(oMeasurements.SleepMasterId, dayDifference);
                }

                //History:  Update data to SynchronizationQueue
                if (result > 0 && !GeneralDeclaration.IsSynchronization)
                {
                    InsertSleepMeasurementHistory(SelectMeasurementsByMeasurementId(oMeasurements.SleepMasterId));
                }

                // Detail history is queued separately, only when at least one detail row was
                // shifted.
                if (commonResult > 0 && !GeneralDeclaration.IsSynchronization)
                {
                    InsertSleepDetailHistory(SelectSleepDetailsRecordsBySleepMasterId(oMeasurements.SleepMasterId));
                }
                return result.ToString();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return "Error occurred.";
            }
        }

        public int UpdateSleepDetailRecords(int sleepMasterId, double dayDifference)
        {
            try
            {
                ConnectionClass con = new ConnectionClass();
                int result = 0;

                // The list only serves to check that details exist; with none, no update runs and
                // 0 is returned.
                List<SleepDetails> oSleepDetail = SelectSleepDetailsRecordsBySleepMasterId(sleepMasterId);
                if (oSleepDetail.Count > 0)
                {
                    StringBuilder query = new StringBuilder();
                    query.Append("Update SleepDetails set GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                    // DateAdd with "d" adds whole days in the database. Example: dayDifference 3
                    // moves every detail timestamp three days later and -1 moves it one day
                    // earlier; all details of the master move, deleted ones included.
                    query.Append("[DateTime] = DateAdd(\"d\", " + dayDifference + ", [DateTime]), ");
                    query.Append("UpdatedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "'");
                    query.Append(" where SleepMasterId = " + sleepMasterId);
                    result = con.ExecuteNonQuery(query.ToString());
                }
                return result;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }

        #endregion

        #region Select Methods

        /// <summary>
        /// Selects record from Measurement Table based upon its MeasurementID.
        /// </summary>
        /// <param name="Id">The Id of the Measurement entry required to select.</param>
        /// <returns>Measurement from table based upon MeasurementID parameter passed.</returns>
        public SleepMaster SelectMeasurementsByMeasurementId(int Id)
        {
            try
            {
                ConnectionClass con = new ConnectionClass();
                UserRepository rep = new UserRepository();
                // No IsDeleted filter: deleted rows are returned too, which lets history written
                // after a delete record the deleted state.
                string sqlQuery = "Select * from SleepMaster WHERE SleepMasterId = " + Id;
                DataTable dt = con.ExecuteQuery(sqlQuery).Tables[0];
                // Returns null when the id is not found or a read fails; DeviceId is read as
                // non-nullable here, unlike in the other select methods.
                return dt.AsEnumerable().Select(data => new SleepMaster
                {
                    SleepMasterId = data.Field<int>("SleepMasterId"),
                    PatientId = data.Field<int>("PatientId"),
                    TotalSleep = data.Field<int>("TotalSleep"),
                    DeepSleep = data.Field<int>("DeepSleep"),
                    LightSleep = data.Field<int>("LightSleep"),
                    Awake = data.Field<int?>("Awake"),
                    Date = data.Field<DateTime>("Date"),
                    Comment = data.Field<string>("Comment"),
                    GoalSleep = data.Field<int>("GoalSleep"),
                    IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                    IsAddedManually = data.Field<bool>("IsAddedManually"),
                    IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                    DeviceId = data.Field<int>("DeviceId"),
                    CreatedDate = data.Field<DateTime>("CreatedDate"),
                    UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                    Revision = data.Field<int>("Revision"),
                    DeletedDate = data.Field<DateTime?>("DeletedDate"),
                    isDeleted = data.Field<bool>("IsDeleted"),
                    GlobalTime = data.Field<DateTime?>("GlobalTime"),
                    Source = data.Field<string>("Source"),
                    UpdatedSource = data.Field<string>("UpdatedSource")
                }).FirstOrDefault();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// Selects details present in SleepDetails table based upon sleepmaster id.
        /// </summary>
        public SleepDetails SelectSleepDetailsBySleepMasterId(int? id)
        {
            ConnectionClass con = new ConnectionClass();
            UserRepository rep = new UserRepository();
            // No try block, so a null id throws at .Value and query errors reach the caller.
            // Returns the first detail of the master, deleted or not, or null when it has none.
            string sqlQuery = "Select * from SleepDetails WHERE SleepMasterId = " + id.Value;
            DataTable dt = con.ExecuteQuery(sqlQuery).Tables[0];
            return dt.AsEnumerable().Select(data => new SleepDetails
            {
                SleepDetailId = data.Field<int>("SleepDetailId"),
                SleepMasterId = data.Field<int>("SleepMasterId"),
                ByteValue = data.Field<int?>("ByteValue"),
                Datetime = data.Field<DateTime?>("Datetime"),
                DeviceId = data.Field<int?>("DeviceId"),
                GlobalTime = data.Field<DateTime?>("GlobalTime"),
                PatientId = data.Field<int>("PatientId"),
                SleepMode = data.Field<int?>("SleepMode"),
                CreatedDate = data.Field<DateTime>("CreatedDate"),
                Source = data.Field<string>("Source"),
            }).FirstOrDefault();
        }

        /// <summary>
        /// Returns every detail row of the master, deleted ones included, as a list that is empty
        /// when none exist; with no try block, failures reach the caller's catch.
        /// </summary>
        public List<SleepDetails> SelectSleepDetailsRecordsBySleepMasterId(int? id)
        {
            ConnectionClass con = new ConnectionClass();
            string sqlQuery = "Select * from SleepDetails WHERE SleepMasterId = " + id.Value;
            DataTable dt = con.ExecuteQuery(sqlQuery).Tables[0];
            return dt.AsEnumerable().Select(data => new SleepDetails
            {
                SleepDetailId = data.Field<int>("SleepDetailId"),
                SleepMasterId = data.Field<int>("SleepMasterId"),
                ByteValue = data.Field<int?>("ByteValue"),
                Datetime = data.Field<DateTime?>("Datetime"),
                DeviceId = data.Field<int?>("DeviceId"),
                GlobalTime = data.Field<DateTime?>("GlobalTime"),
                PatientId = data.Field<int>("PatientId"),
                SleepMode = data.Field<int?>("SleepMode"),
                CreatedDate = data.Field<DateTime>("CreatedDate"),
                Source = data.Field<string>("Source"),
                UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                UpdatedSource = data.Field<string>("UpdatedSource"),
                DeletedDate = data.Field<DateTime?>("DeletedDate"),
                IsDeleted = data.Field<bool>("IsDeleted"),
            }).ToList();
        }

        /// <summary>
        /// Selects Measurement's details based upon Source.
        /// </summary>
        /// <param name="source">Source of the measurement whose details are to be fetched.</param>
        /// <returns>Returns measurement's details based upon Source.</returns>
        public SleepMaster SelectMeasurementsBySource(string source)
        {

            try
            {
                ConnectionClass con = new ConnectionClass();
                // Source is compared exactly with quotes doubled; a null source searches for an
                // empty string. A row of any patient can match, and deleted rows are included.
                string sqlQuery = "Select * from SleepMaster WHERE Source = '" + (source ?? string.Empty).Replace("'", "''") + "'";
                DataTable dt = con.ExecuteQuery(sqlQuery).Tables[0];
                return dt.AsEnumerable().Select(data => new SleepMaster
                {
                    SleepMasterId = data.Field<int>("SleepMasterId"),
                    PatientId = data.Field<int>("PatientId"),
                    TotalSleep = data.Field<int>("TotalSleep"),
                    DeepSleep = data.Field<int>("DeepSleep"),
                    LightSleep = data.Field<int>("LightSleep"),
                    Awake = data.Field<int?>("Awake"),
                    GoalSleep = data.Field<int>("GoalSleep"),
                    Date = data.Field<DateTime>("Date"),
                    Comment = data.Field<string>("Comment"),
                    IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                    IsAddedManually = data.Field<bool>("IsAddedManually"),
                    IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                    DeviceId = data.Field<int?>("DeviceId"),
                    CreatedDate = data.Field<DateTime>("CreatedDate"),
                    UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                    Revision = data.Field<int>("Revision"),
                    DeletedDate = data.Field<DateTime?>("DeletedDate"),
                    isDeleted = data.Field<bool>("IsDeleted"),
                    GlobalTime = data.Field<DateTime?>("GlobalTime"),
                    Source = data.Field<string>("Source"),
                    UpdatedSource = data.Field<string>("UpdatedSource")
                }).FirstOrDefault();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// Selects all Measurement from Measurement Table.
        /// </summary>
        /// <returns>Details all Measurement present in Measurement table.</returns>
        public List<SleepMaster> SelectMeasurements()
        {
            try
            {
                ConnectionClass con = new ConnectionClass();
                // Every row of every patient, deleted ones included; null on failure.
                DataTable dt = con.ExecuteQuery("SELECT * from SleepMaster").Tables[0];
                return dt.AsEnumerable().Select(data => new SleepMaster
                {
                    SleepMasterId = data.Field<int>("SleepMasterId"),
                    PatientId = data.Field<int>("PatientId"),
                    Date = data.Field<DateTime>("Date"),
                    TotalSleep = data.Field<int>("TotalSleep"),
                    DeepSleep = data.Field<int>("DeepSleep"),
                    LightSleep = data.Field<int>("LightSleep"),
                    Awake = data.Field<int?>("Awake"),
                    GoalSleep = data.Field<int>("GoalSleep"),
                    Revision = data.Field<int>("Revision"),
                    Comment = data.Field<string>("Comment"),
                    IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                    CreatedDate = data.Field<DateTime>("CreatedDate"),
                    UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                    DeletedDate = data.Field<DateTime?>("DeletedDate"),
                    isDeleted = data.Field<bool>("IsDeleted"),
                    IsAddedManually = data.Field<bool>("IsAddedManually"),
                    DeviceId = data.Field<int?>("DeviceId"),
                    IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                    GlobalTime = data.Field<DateTime?>("GlobalTime"),
                    Source = data.Field<string>("Source"),
                    UpdatedSource = data.Field<string>("UpdatedSource")
                }).ToList();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// Selects all Measurement from Measurement Table based upon patient id.
        /// </summary>
        /// <returns>Details all Measurement present in Measurement table.</returns>
        public List<SleepMaster> SelectMeasurementsByPatientId(int patientId)
        {
            try
            {
                ConnectionClass con = new ConnectionClass();
                // All rows of the patient, deleted ones included, in no set order; the batch
                // insert's duplicate check works on this list.
                string sqlQuery = "select * from SleepMaster where PatientId = " + patientId;
                DataTable dt = con.ExecuteQuery(sqlQuery).Tables[0];
                return dt.AsEnumerable().Select(data => new SleepMaster
                {
                    SleepMasterId = data.Field<int>("SleepMasterId"),
                    PatientId = data.Field<int>("PatientId"),
                    Date = data.Field<DateTime>("Date"),
                    TotalSleep = data.Field<int>("TotalSleep"),
                    DeepSleep = data.Field<int>("DeepSleep"),
                    LightSleep = data.Field<int>("LightSleep"),
                    Awake = data.Field<int?>("Awake"),
                    GoalSleep = data.Field<int>("GoalSleep"),
                    Revision = data.Field<int>("Revision"),
                    Comment = data.Field<string>("Comment"),
                    IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                    CreatedDate = data.Field<DateTime>("CreatedDate"),
                    UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                    DeletedDate = data.Field<DateTime?>("DeletedDate"),
                    isDeleted = data.Field<bool>("IsDeleted"),
                    IsAddedManually = data.Field<bool>("IsAddedManually"),
                    DeviceId = data.Field<int?>("DeviceId"),
                    IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                    GlobalTime = data.Field<DateTime?>("GlobalTime"),
                    Source = data.Field<string>("Source"),
                    UpdatedSource = data.Field<string>("UpdatedSource")
                }).ToList();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// Select all measurements for the specifed patient Id and date range
        /// </summary>
        /// <param name="patientId">The patient ID</param>
        /// <param name="startDate">Range start date</param>
        /// <param name="endDate">Range end date</param>
        /// <returns>Collection of sleep measurements</returns>
        public List<SleepMaster> SelectMeasurementsByPatientIdWithDateRange(int patientId, DateTime startDate, DateTime endDate)
        {
            try
            {
                ConnectionClass con = new ConnectionClass();
                string filter = string.Empty;
                // Same MinValue rules as DeleteMeasurementsByPatientIdWithDateRange: MinValue
                // leaves that side open, and both open means no date filter.
                if (startDate.ToString(GeneralDeclaration.UserMachineCultureInfo) != DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo) || endDate.ToString(GeneralDeclaration.UserMachineCultureInfo) != DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo))
                {
                    if (endDate.ToString(GeneralDeclaration.UserMachineCultureInfo) == DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo))
                        filter = "Format(Date,'yyyyMMdd') >= '" + startDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'";
                    else if (startDate.ToString(GeneralDeclaration.UserMachineCultureInfo) == DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo))
                        filter = "Format(Date,'yyyyMMdd') <= '" + endDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'";
                    else
                        filter = "Format(Date,'yyyyMMdd') >= '" + startDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' And Format(Date,'yyyyMMdd') <= '" + endDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'";
                }

                if (!string.IsNullOrWhiteSpace(filter))
                    filter += " And ";

                    // Only live rows, sorted by day string, so rows on the same day have no set
                    // order among themselves.
                    string sqlQuery = "select * from  SleepMaster where PatientId = " + patientId + " And " + filter + " IsDeleted = false order by Format(Date,'yyyyMMdd')";
                DataTable dt = con.ExecuteQuery(sqlQuery).Tables[0];
                // Manually added rows get the first color of each pair and device rows the second.
                // Each row also makes a separate medication lookup by its id and Source, so the
                // work grows with the number of rows.
                return dt.AsEnumerable().Select(data => new SleepMaster
                {
                    SleepMasterId = data.Field<int>("SleepMasterId"),
                    PatientId = data.Field<int>("PatientId"),
                    TotalSleep = data.Field<int>("TotalSleep"),
                    DeepSleep = data.Field<int>("DeepSleep"),
                    LightSleep = data.Field<int>("LightSleep"),
                    Awake = data.Field<int?>("Awake"),
                    GoalSleep = data.Field<int>("GoalSleep"),
                    Date = data.Field<DateTime>("Date"),
                    Revision = data.Field<int>("Revision"),
                    Comment = data.Field<string>("Comment"),
                    IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                    DeviceId = data.Field<int?>("DeviceId"),
                    IsAddedManually = data.Field<bool>("IsAddedManually"),
                    SeriesColor_awake = data.Field<bool>("IsAddedManually") ? "#1792F5" : "#15B4E7",
                    SeriesColor_lightSleep = data.Field<bool>("IsAddedManually") ? "#C6ECF7" : "#A8DBF0",
                    SeriesColor_deepSleep = data.Field<bool>("IsAddedManually") ? "#F8FDFF" : "#E9F6FB",
                    IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                    GlobalTime = data.Field<DateTime?>("GlobalTime"),
                    CheckAll = false,
                    Source = data.Field<string>("Source"),
                     MeasurementMedicationRefToInsert  = GeneralMethods.GetAssociatedMeasurementMedication(data.Field<int>("SleepMasterId"),data.Field<string>("Source"))
                }).ToList();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// Select sleep measurement dates for the specified patient ID.
        /// </summary>
        /// <param name="patientId">The patient ID</param>
        /// <param name="includeInGraph">True to select only the measurements which are to be included in the graph</param>
        /// <returns>Collection of measurement dates.</returns>
        public List<DateTime> SelectMeasurementDatesByPatientId(int patientId, bool includeInGraph)
        {
            try
            {
                ConnectionClass con = new ConnectionClass();

                string sqlQuery = string.Empty;
                // With includeInGraph, only graph rows dated today or earlier count; otherwise
                // every live row does. DISTINCT works on the full stored value, so two rows on one
                // day at different times give two entries.
                if (includeInGraph)
                {
                    sqlQuery = "select distinct Date from SleepMaster where PatientId = " + patientId + " And IsDeleted = false And IncludeInGraph = true AND Format(Date,'yyyyMMdd') <= '" + DateTime.Now.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'  order by Date desc";
                }
                else
                {
                    sqlQuery = "select distinct Date from SleepMaster where PatientId = " + patientId + " And IsDeleted = false order by Date desc";
                }


                DataTable dt = con.ExecuteQuery(sqlQuery).Tables[0];
                // The assignment expression yields the value just stored in Date, so this builds a
                // list of those dates; the SleepMaster objects themselves are discarded.
                var list = dt.AsEnumerable().Select(data => new SleepMaster().Date = data.Field<DateTime>("Date")).ToList();
                List<DateTime> result = new List<DateTime>();
                // Each date is cast back to DateTime; the order stays newest first.
                if (list != null)
                    foreach (DateTime? date in list)
                        result.Add((DateTime)date);

                return result;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// Selects the last sleep measurment record from Measurement Table based upon PatientId.
        /// </summary>
        /// <param name="patientId">The Id of the Patient whose last measurements are to be fetched.</param>
        /// <returns>Last sleep measuremt record.</returns>
        public SleepMaster SelectLastSleepMeasuemtnByPatientId(int patientId)
        {
            try
            {
                ConnectionClass con = new ConnectionClass();
                // Latest live row by Date, or null if there is none; only the listed columns are
                // filled, so fields such as Comment and Revision keep their defaults.
                string sqlQuery = "select PatientId, [Date], TotalSleep, DeepSleep, LightSleep, Awake, GoalSleep,SleepMasterId, GlobalTime, Source, DeviceId from SleepMaster where PatientId = " + patientId + " AND IsDeleted = false order by Date desc";
                DataTable dt = con.ExecuteQuery(sqlQuery).Tables[0];

                return dt.AsEnumerable().OrderByDescending(data => data.Field<DateTime>("Date")).Select(data => new SleepMaster
                {
                    SleepMasterId = data.Field<int>("SleepMasterId"),
                    PatientId = data.Field<int>("PatientId"),
                    Date = data.Field<DateTime>("Date"),
                    TotalSleep = data.Field<int>("TotalSleep"),
                    DeepSleep = data.Field<int>("DeepSleep"),
                    LightSleep = data.Field<int>("LightSleep"),
                    Awake = data.Field<int?>("Awake"),
                    GoalSleep = data.Field<int>("GoalSleep"),
                    DeviceId = data.Field<int?>("DeviceId"),

                    GlobalTime = data.Field<DateTime?>("GlobalTime"),
                    Source = data.Field<string>("Source"),

                }).FirstOrDefault();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// Selects all sleep measurement dates with filter for the specified patient ID
        /// </summary>
        /// <param name="patientId">The patient ID</param>
        /// <param name="includeInGraph">True to include only graph data</param>
        /// <returns>Collection of distinct dates</returns>
        public List<DateTime?> GetAllSleepMeasurementDatesByPatientId(int patientId, bool includeInGraph)
        {
            try
            {
                ConnectionClass con = new ConnectionClass();

                con = new ConnectionClass();
                string sqlQuery = string.Empty;

                if (includeInGraph)
                {
                    // Same filters as SelectMeasurementDatesByPatientId, but the nullable dates
                    // are returned directly.
                    sqlQuery = "select Distinct [Date] from SleepMaster where PatientId = " + patientId + "  and IsDeleted = false and IncludeInGraph = true" + " AND Format([Date],'yyyyMMdd') <= '" + DateTime.Now.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' order by [Date] desc";
                }
                else
                {
                    sqlQuery = "select Distinct [Date] from SleepMaster where PatientId = " + patientId + "  and IsDeleted = false order by [Date] desc";
                }

                DataTable dt = con.ExecuteQuery(sqlQuery).Tables[0];
                // Same assignment-expression pattern as above; values come newest first.
                return dt.AsEnumerable().Select(data => new SleepMaster().Date = data.Field<DateTime>("Date")).ToList();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }
        #endregion
        #region  History
        /// <summary>
        /// Queues one JSON snapshot of the measurement for sync, tagged with the SleepMaster table
        /// name and the patient id as UserId; a null argument queues nothing.
        /// </summary>
        public void InsertSleepMeasurementHistory(SleepMaster sleepMeasurement)
        {

            if (sleepMeasurement != null)
            {
                SynchronizationQueue synchronizationQueue = new SynchronizationQueue
                {
                    TableName = MedicationTableList.SleepMaster.ToString(),
                    UserId = sleepMeasurement.PatientId,
                    RecordData = JsonConvert.SerializeObject(sleepMeasurement)
                };
                CommonRepository.InsertSynchronizationQueue(synchronizationQueue);
            }
        }

        /// <summary>
        /// Queues one JSON entry per detail row, tagged with the SleepDetails table name; null or
        /// empty input does nothing.
        /// </summary>
        public void InsertSleepDetailHistory(List<SleepDetails> sleepDetails)
        {
            if (sleepDetails != null && sleepDetails.Count > 0)
            {
                foreach (var item in sleepDetails)
                {
                    SynchronizationQueue synchronizationQueue = new SynchronizationQueue
                    {
                        TableName = MedicationTableList.SleepDetails.ToString(),
                        UserId = item.PatientId,
                        RecordData = JsonConvert.SerializeObject(item)
                    };
                    CommonRepository.InsertSynchronizationQueue(synchronizationQueue);
                }
            }
        }


        #endregion


        #region  Synchronization

        #region  insertupdatesyncresponce

        /// <summary>
        /// For insert and update Sleepmaster Data From the response during sync
        /// </summary>
        /// <param name="sleepData"></param>
        /// <returns></returns>
        public List<int> InsertUpdateSyncResponceforSleep(List<MilaBex.Core.Entity.SleepMaster> sleepData, List<SleepDetails> sleepDetail)
        {
            // Gets a 1 for each record inserted or updated and a single -1 if an exception stops
            // the loop; records skipped as older add nothing.
            List<int> res = new List<int>();

            List<string> queryList = new List<string>();
            List<string> queryListupdate = new List<string>();
            UserRepository RouserRepo = new UserRepository();
            List<DeviceClassDurationSettings> durationNames = new List<DeviceClassDurationSettings>();
            durationNames = RouserRepo.GetDurationnameforBPandGlucoseMeasurements(GeneralDeclaration.currentSelectedPatientId);

            // Server records name their device, which is mapped to a local id among the
            // Sleep-class devices. An unmatched name gives the default id, and a record without a
            // name keeps its DeviceId.
            List<Devices> deviceList = RouserRepo.GetAllDevices().Where(t => t.DeviceClassId == (int)DeviceClassName.Sleep).ToList();

            foreach (var item in sleepData)
            {
                if (item.DeviceName != null)
                {
                    item.DeviceId = deviceList.Where(t => t.DeviceName == item.DeviceName).Select(b => b.DeviceId).FirstOrDefault();
                }
            }


            ConnectionClass con = new ConnectionClass();
            try
            {
                foreach (var item in sleepData)
                {
                    con = new ConnectionClass();
                    // A record is taken to be the same on both sides when Source matches, scoped
                    // to the currently selected patient rather than the record's own PatientId.
                    string query = "select * from SleepMaster where Source = '" + item.Source.ToString().Replace("'", "''") + "'" + " AND PatientID = " + GeneralDeclaration.currentSelectedPatientId + "";
                    DataTable dt = new DataTable();
                    dt = con.ExecuteQuery(query).Tables[0];

                    if ((dt == null || dt.Rows.Count == 0))
                    {
                        StringBuilder str = new StringBuilder();
                        string query1 = "";

                        DataTable dt1 = new DataTable();
                        // With no Source match, a live row of the same patient on the same day is
                        // a rival copy.
                        query1 = "select * from SleepMaster where Patientid = " + item.PatientId + " And Format(Date,'yyyyMMdd') = '" + ((DateTime)item.Date).ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'" + " And Isdeleted = false";
                        dt1 = con.ExecuteQuery(query1).Tables[0];

                        // if duplicate
                        if (dt1 != null && dt1.Rows.Count > 0 && (Convert.ToDateTime(dt1.Rows[0]["GlobalTime"]) < item.GlobalTime))
                        {
                            // have to delete old record
                            List<SleepMaster> toDelete = new List<SleepMaster>();
                            // The local same-day row is replaced only when its GlobalTime is older
                            // than the incoming one; it is soft-deleted with an UpdatedSource
                            // derived from its own Source.
                            toDelete.Add(new SleepMaster
                            {
                                SleepMasterId = Convert.ToInt32(dt1.Rows[0]["SleepMasterId"]),
                                UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(),
                   GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(),
                   GeneralDeclaration.currentPatientDetails.DeviceId,
                    Convert.ToString(dt1.Rows[0]["Source"]))
                            });
                            // Makes DeleteSelectedMeasurements skip queuing history for the
                            // replaced row; that method resets the flag afterwards.
                            GeneralDeclaration.isDuplicateCheck = 1;
                            DeleteSelectedMeasurements(toDelete);
                        }

                        // Insert when there was no rival or the rival just lost. A rival with
                        // equal or newer GlobalTime, or an incoming record without GlobalTime,
                        // means the record is skipped. Example: local row at 08:00 UTC, incoming
                        // at 09:00 replaces it; incoming at 07:00 is dropped.
                        if (dt1 == null || dt1.Rows.Count == 0 || (Convert.ToDateTime(dt1.Rows[0]["GlobalTime"]) < item.GlobalTime))
                        {
                            // The server-side master id, kept to find this record's details in
                            // sleepDetail before they are pointed at the new local id.
                            int oldsleepId = item.SleepMasterId;

                            // Every column, Revision, IsDeleted, both sources and GlobalTime
                            // included, is copied from the server record; Source must be non-null.
                            str.Append("Insert Into SleepMaster (PatientId,TotalSleep,DeepSleep,LightSleep,Awake,GoalSleep,[Date],Comment,IncludeInGraph,IsAddedManually,IsUpdatedManually,DeviceId,CreatedDate,UpdatedDate,DeletedDate,Revision,IsDeleted,[Source],[UpdatedSource],GlobalTime) values(");

                            str.Append(item.PatientId + ",");
                            str.Append(item.TotalSleep.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + ",");
                            str.Append(item.DeepSleep.ToString(GeneralDeclaration.UserMachineCultureInfo) + ",");
                            str.Append(item.LightSleep.ToString(GeneralDeclaration.UserMachineCultureInfo) + ",");
                            if (item.Awake != null)
                                str.Append(item.Awake.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + ",");
                            else
                                str.Append("NULL,");
                            str.Append(item.GoalSleep.ToString(GeneralDeclaration.UserMachineCultureInfo) + ",");
                            str.Append("'" + ((DateTime)item.Date).ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");

                            if (item.Comment == null)
                                str.Append("'',");
                            else
                                str.Append("'" + Convert.ToString(item.Comment).Replace("'", "''") + "',");

                            str.Append(item.IncludeInGraph + ",");
                            str.Append(item.IsAddedManually + ",");
                            str.Append(item.IsUpdatedManually + ",");

                            if (item.DeviceId == null)
                                str.Append("0,");
                            else
                                str.Append(item.DeviceId + ",");

                            // CreatedDate comes from the server record, not the local clock.
                            str.Append("'" + item.CreatedDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");

                            if (item.UpdatedDate == null)
                                str.Append("Null,");
                            else
                                str.Append("'" + ((DateTime)item.UpdatedDate).ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");

                            if (item.DeletedDate == null)
                                str.Append("NULL,");
                            else
                                str.Append("'" + ((DateTime)item.DeletedDate).ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");

                            str.Append(item.Revision.ToString() + ", ");
                            str.Append(item.isDeleted + ",");
                            str.Append("'" + item.Source.Replace("'", "''") + "',");
                            str.Append("'" + (item.UpdatedSource ?? string.Empty).Replace("'", "''") + "',");
                            str.Append("'" + ((DateTime)item.GlobalTime).ToString(GeneralDeclaration.UserMachineCultureInfo) + "')");
                            queryList.Add(str.ToString());

                            // Runs at once rather than being collected, since the new local id is
                            // read right after it.
                            con.ExecuteNonQuery(str.ToString());
                            // The new id is read as the table's largest SleepMasterId.
                            string sqlQuerys = "select max(SleepMasterId) as result from SleepMaster";
                            DataTable dts = new DataTable();
                            dts = con.ExecuteQuery(sqlQuerys).Tables[0];
                            var id = dts.AsEnumerable().Select(data => data.Field<int>("result")).FirstOrDefault();

                            if (sleepDetail != null && sleepDetail.Count > 0)
                            {
                                // Details that pointed at the server id are moved to the new local
                                // id and merged through InsertUpdateSleepDetailForSync.
                                var details = sleepDetail.Where(data => data.SleepMasterId == oldsleepId).ToList();
                                foreach (var det in details)
                                {
                                    det.SleepMasterId = id;
                                }

                                if (details != null && details.Count > 0)
                                    InsertUpdateSleepDetailForSync(details);
                            }

                            res.Add(1);
                        }
                    }
                    else
                    {
                        // When Source already exists locally, the server copy overwrites it only
                        // if the local GlobalTime is older; otherwise nothing changes and nothing
                        // is added to the result.
                        StringBuilder str = new StringBuilder();
                        //for  update process

                        if ((Convert.ToDateTime(dt.Rows[0]["GlobalTime"]) < item.GlobalTime))
                        {
                            // Overwrites every column except Source and UpdatedSource, matching by
                            // Source instead of id; IsDeleted and DeletedDate come from the
                            // server, so a delete made there is applied here.
                            str.Append("Update SleepMaster set Comment = ");
                            if (item.Comment == null)
                                str.Append("'',");
                            else
                                str.Append("'" + Convert.ToString(item.Comment).Replace("'", "''") + "',");

                            str.Append("TotalSleep = " + item.TotalSleep + ",");
                            str.Append("DeepSleep = " + item.DeepSleep + ",");
                            str.Append("LightSleep = " + item.LightSleep + ",");
                            if (item.Awake != null)
                                str.Append("Awake = " + item.Awake + ",");
                            else
                                str.Append("Awake = NULL,");
                            str.Append("GoalSleep = " + item.GoalSleep + ",");
                            str.Append("[Date] = '" + ((DateTime)item.Date).ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            str.Append("IncludeInGraph = " + item.IncludeInGraph + ",");
                            str.Append("Revision = " + item.Revision + ",");
                            // GlobalTime takes the server's value, so the same record arriving
                            // again compares equal and is skipped.
                            str.Append("GlobalTime = '" + ((DateTime)item.GlobalTime).ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            str.Append("IsAddedManually = " + item.IsAddedManually + ",");
                            str.Append("IsUpdatedManually = " + item.IsUpdatedManually + ",");

                            if (item.DeviceId == null)
                                str.Append("DeviceId = 0,");
                            else
                                str.Append("DeviceId = " + item.DeviceId + ",");

                            if (item.DeletedDate == null)
                                str.Append("DeletedDate = Null,");
                            else
                                str.Append("DeletedDate ='" + ((DateTime)item.DeletedDate).ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");

                            str.Append(" IsDeleted = " + item.isDeleted + ",");
                            str.Append(" CreatedDate = '" + item.CreatedDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");

                            if (item.UpdatedDate == null)
                                str.Append("UpdatedDate = Null");
                            else
                                str.Append(" UpdatedDate = '" + ((DateTime)item.UpdatedDate).ToString(GeneralDeclaration.UserMachineCultureInfo) + "'");

                            str.Append(" where Source = '" + item.Source.ToString().Replace("'", "''") + "'");

                            con.ExecuteNonQuery(str.ToString());

                            // On update, only the details of this master are passed on, re-pointed
                            // to its local id. The detail method matches each row by its own Source.
                            if (sleepDetail != null && sleepDetail.Count > 0)
                            {
                                int oldsleepId = item.SleepMasterId;
                                var details = sleepDetail.Where(data => data.SleepMasterId == oldsleepId).ToList();
                                foreach (var det in details)
                                {
                                    det.SleepMasterId = Convert.ToInt32(dt.Rows[0]["SleepMasterId"]);
                                }
                                if (details.Count > 0)
                                    InsertUpdateSleepDetailForSync(details);
                            }

                            res.Add(1);
                            queryListupdate.Add(str.ToString());
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // The -1 follows any 1s already collected; records after the failing one are not
                // processed.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                res.Add(-1);
            }
            return res;
        }

        /// <summary>
        /// To Insert or Update sleep details to the database while syncing
        /// </summary>
        /// <param name="sleepDetail"></param>
        /// <returns></returns>
        public List<int> InsertUpdateSleepDetailForSync(List<SleepDetails> sleepDetail)
        {
            // Gets a 1 for each statement collected, not for each row later changed, plus -1 if an
            // exception occurs.
            List<int> res = new List<int>();

            List<string> queryList = new List<string>();
            List<string> queryListupdate = new List<string>();
            ConnectionClass con = new ConnectionClass();
            try
            {
                // Rival deletes run during the loop, while inserts and updates are collected and
                // run after it, inserts first; an exception inside the loop means none of the
                // collected statements run.
                foreach (var item in sleepDetail)
                {
                    con = new ConnectionClass();
                    // Details are matched by Source, scoped to the currently selected patient.
                    string query = "select * from SleepDetails where Source = '" + item.Source.ToString().Replace("'", "''") + "'" + " AND PatientID = " + GeneralDeclaration.currentSelectedPatientId + "";
                    DataTable dt = new DataTable();
                    dt = con.ExecuteQuery(query).Tables[0];

                    if ((dt == null || dt.Rows.Count == 0))
                    {
                        StringBuilder str = new StringBuilder();
                        string query1 = "";

                        DataTable dt1 = new DataTable();
                        // A live detail of the same patient on the same day of Datetime is a rival
                        // copy; Datetime must be set for the cast.
                        query1 = "select * from SleepDetails where PatientId = " + item.PatientId + " And Format(Datetime,'yyyyMMdd') = '" + ((DateTime)item.Datetime).ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'" + " And Isdeleted = false";
                        dt1 = con.ExecuteQuery(query1).Tables[0];

                        // if duplicate
                        if (dt1 != null && dt1.Rows.Count > 0 && (Convert.ToDateTime(dt1.Rows[0]["GlobalTime"]) < item.GlobalTime))
                        {
                            // have to delete old record
                            List<SleepDetails> toDelete = new List<SleepDetails>();
                            // An older rival is deleted at once through DeleteSelectedSleepDetail,
                            // which marks every detail of the rival's master, not only this one.
                            toDelete.Add(new SleepDetails
                            {
                                SleepMasterId =Convert.ToInt32(dt1.Rows[0]["SleepMasterId"]),
                                SleepDetailId = Convert.ToInt32(dt1.Rows[0]["SleepDetailId"]),
                                UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(),
                   GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(),
                   GeneralDeclaration.currentPatientDetails.DeviceId,
                    Convert.ToString(dt1.Rows[0]["Source"]))
                            });
                            // Stops DeleteSelectedSleepDetail from queuing history for the listed
                            // details; that method leaves the flag set.
                            GeneralDeclaration.isDuplicateCheck = 1;
                            DeleteSelectedSleepDetail(toDelete);
                        }


                        // Because inserts are deferred, later details of the same day in this
                        // batch do not see earlier ones; they only see rows already stored, which
                        // an earlier delete in this loop may have marked.
                        if (dt1 == null || dt1.Rows.Count == 0 || (Convert.ToDateTime(dt1.Rows[0]["GlobalTime"]) < item.GlobalTime))
                        {
                            // SleepMasterId, ByteValue, SleepMode and DeviceId are read with
                            // .Value and must all be set; the master sync re-points SleepMasterId
                            // to a local id before calling.
                            str.Append("Insert Into SleepDetails (PatientId,SleepMasterId,[DateTime],ByteValue,SleepMode,DeviceId,CreatedDate,GlobalTime,Source,IsDeleted) values(");

                            str.Append(item.PatientId + ",");
                            str.Append(item.SleepMasterId.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + ",");
                            str.Append("'" + ((DateTime)item.Datetime).ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            str.Append(item.ByteValue.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + ",");
                            str.Append(item.SleepMode.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + ",");
                            str.Append(item.DeviceId.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + ",");
                            str.Append("'" + item.CreatedDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            str.Append("'" + ((DateTime)item.GlobalTime).ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            str.Append("'" + item.Source.Replace("'", "''") + "',");
                            str.Append(item.IsDeleted + ")");
                            // Collected, not run: all inserts execute together after the loop.
                            queryList.Add(str.ToString());
                            res.Add(1);
                        }
                    }
                    else
                    {
                        StringBuilder str = new StringBuilder();
                        //for  update process

                        if ((Convert.ToDateTime(dt.Rows[0]["GlobalTime"]) < item.GlobalTime))
                        {
                            // Updates only GlobalTime, IsDeleted and the timestamp; ByteValue,
                            // SleepMode and the master link stay as stored. The timestamp is
                            // written with default formatting rather than the user's culture.
                            str.Append("Update SleepDetails set GlobalTime = '" + ((DateTime)item.GlobalTime).ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            str.Append("IsDeleted = " + item.IsDeleted + ",");
                            str.Append("[DateTime]='" + item.Datetime + "'");
                            str.Append(" where Source = '" + item.Source.ToString().Replace("'", "''") + "'");
                            res.Add(1);
                            queryListupdate.Add(str.ToString());
                        }
                    }
                }

                // execute insert query
                con.ExecuteNonQueryList(queryList);
                // execute update query
                con.ExecuteNonQueryList(queryListupdate);
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                res.Add(-1);
            }
            return res;
        }

        #endregion
        #endregion
    }
}
