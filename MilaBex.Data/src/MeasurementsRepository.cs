/*
 * Stores, reads and soft-deletes blood-pressure readings (systolic, diastolic, pulse and their
 * flags) for patients by building SQL text and running it through ConnectionClass. Most writes
 * follow one path: insert or update the Measurements row, then, unless
 * GeneralDeclaration.IsSynchronization is set, re-read the row with
 * SelectMeasurementsByMeasurementId and pass it to InsertMeasurementHistory, which queues a JSON
 * copy for synchronization. Inserts also advance per-patient counters kept by CommonRepository,
 * from which each row's Source is built, and link medication references through
 * MedicationRepository. Deletes on Measurements set IsDeleted, raise RevisionCount and stamp a UTC
 * GlobalTime instead of removing rows, and the sync merge compares GlobalTime to decide whether an
 * incoming record replaces the local one. Nearly every method catches its own exceptions, logs
 * them and returns 0, null or an error string instead of throwing.
 */
namespace MilaBex.Data
{
    #region Using References
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text;
    using MilaBex.Core;
    using MilaBex.Core.Entity;
    using MilaBex.Core.Utility;
    using Devices = MilaBex.Core.Entity.Devices;
    using static Core.Enums;
    using Newtonsoft.Json;
    #endregion Using References

    /// <summary>
    /// this class is the measurement repository class which contains all the functionality related to the Measurements data
    /// </summary>
    public class MeasurementsRepository
    {
        /// <summary>
        /// this method would insert bulk measuremnts
        /// </summary>
        /// <param name="measurements">mesaurements list to be inserted</param>
        /// <returns>count inserted into database</returns>
        public int InsertMeasurements(List<Measurements> measurements)
        {
            // Inserts a batch of readings for one patient, skipping those already stored, and
            // returns the number of rows inserted; medication references of the inserted readings
            // are linked in one call at the end.
            int count = 0;
            ConnectionClass connectionClass;
            connectionClass = new ConnectionClass();

            StringBuilder sbCommand = new StringBuilder();

            try
            {
                // The patient id of the first entry drives the duplicate lookup and both identity
                // counter calls, so every reading in the list is expected to belong to that
                // patient. An empty list makes FirstOrDefault return null, the property access
                // throws, and the method logs the error and returns 0.
                int patientId = measurements.FirstOrDefault().PatientId;

                //// Get the Measurements from the Database
                var dbMeasurements = new List<Measurements>();
                // Only live rows come back from SelectMeasurementsByPatientId, so a reading that
                // matches a soft-deleted row is inserted again. If that call fails it returns
                // null, and the Where below then throws into the catch.
                dbMeasurements = this.SelectMeasurementsByPatientId(patientId);

                var measurementsToInsert = new List<Measurements>();
                var measurementMedicationRefsToInsert = new List<MeasurementMedicationRef>();

                foreach (var measurement in measurements)
                {
                    // A reading counts as already stored when a live row has the same calendar
                    // day, the same time of day and equal systolic, diastolic and pulse. For
                    // example, an incoming 120/80 with pulse 70 at 08:15:00 is skipped if a live
                    // row of that day holds exactly those values, while a difference of one second
                    // or one beat makes it new. Entries are compared only with the rows read
                    // before the loop, not with each other.
                    var isExist = dbMeasurements.Where(measures =>
                                       measures.MeasurementDate.Value.Date == measurement.MeasurementDate.Value.Date
                                       && measures.MeasurementTime.Value.TimeOfDay == measurement.MeasurementTime.Value.TimeOfDay
                                       && measures.Systolic == measurement.Systolic && measures.Diastolic == measurement.Diastolic
                                       && measures.Pulse == measurement.Pulse).FirstOrDefault();

                    if (isExist == null)
                    {
                        measurementsToInsert.Add(measurement);
                    }
                }

                CommonRepository commonRepository;
                commonRepository = new CommonRepository();

                // The last used Measurements counter of this patient seeds currentCounter; each
                // reading in the loop takes the current value for its Source and then increments
                // it, whether or not its insert later succeeds.
                var commonIdentityResult = commonRepository.GetLastUsedIdentity(patientId, MedicationTableList.Measurements.ToString());

                int currentCounter = commonIdentityResult.Counter;
                // nextMedRefCounter stays null until the first reading that has medication
                // references, then carries the next free reference counter from one reading to the
                // next so their Sources keep counting up within this call.
                int? nextMedRefCounter = null;

                //// Loop through the Measurements list and insert each Measurement into database
                foreach (Measurements oMeasurements in measurementsToInsert)
                {
                    // The Source is built here by GenerateSource from the PC prefix, the current
                    // release version, the device id of the current patient details, the MEA table
                    // prefix and the counter, and it replaces any Source the caller set.
                    oMeasurements.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(),
                                                                         GeneralDeclaration.currentPatientDetails.DeviceId, TablePrefix.MEA.ToString(), currentCounter++);

                    // The VALUES list must match this column list position by position; each
                    // optional value below is written either as a literal or as NULL so that no
                    // position shifts.
                    sbCommand.Append(
                        "Insert Into Measurements (PatientId,Systolic,Diastolic,Pulse,HeartRhythmDisorder,RestingIndicator,MeasurementDate,MeasurementTime,Comment,IncludeInGraph,StressLevel,IsAddedManually,IsUpdatedManually,DeviceId,DeviceClassDurationSettingId,CreatedDate,RevisionCount,GlobalTime,Source) values(");
                    sbCommand.Append(oMeasurements.PatientId + ",");
                    // Numbers and dates are formatted with the user's machine culture, and the
                    // database must accept those texts. Systolic, Diastolic, Pulse,
                    // MeasurementDate and MeasurementTime are read with .Value, so a null in any
                    // of them throws and stops the remaining readings and the medication-reference
                    // insert.
                    sbCommand.Append(oMeasurements.Systolic.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + ",");
                    sbCommand.Append(oMeasurements.Diastolic.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + ",");
                    sbCommand.Append(oMeasurements.Pulse.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + ",");
                    // Nullable flags are written as the .NET text of a bool, True or False, or as
                    // the keyword NULL when absent; IncludeInGraph, IsAddedManually and
                    // IsUpdatedManually further down are written the same way without a NULL case.
                    if (oMeasurements.HeartRhythmDisturbance.HasValue)
                    {
                        sbCommand.Append(oMeasurements.HeartRhythmDisturbance + ",");
                    }
                    else
                    {
                        sbCommand.Append("NULL,");
                    }

                    if (oMeasurements.RestIndicator.HasValue)
                    {
                        sbCommand.Append(oMeasurements.RestIndicator + ",");
                    }
                    else
                    {
                        sbCommand.Append("NULL,");
                    }

                    // MeasurementDate and MeasurementTime are written as two separate quoted
                    // culture strings, each with its full date and time text.
                    sbCommand.Append("'" + oMeasurements.MeasurementDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                    sbCommand.Append("'" + oMeasurements.MeasurementTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                    //// Replace with double single quotes
                    if (oMeasurements.Comment == null)
                        sbCommand.Append("'',");
                    else
                        sbCommand.Append("'" + Convert.ToString(oMeasurements.Comment).Replace("'", "''") + "',");
                    sbCommand.Append(oMeasurements.IncludeInGraph + ",");                                       //// IncludeInGraph
                    // A null stress level is stored as 5 on this path. The manual insert stores
                    // NULL instead.
                    if (oMeasurements.StressLevel == null)
                        sbCommand.Append("5,");
                    else
                        sbCommand.Append(oMeasurements.StressLevel + ",");
                    //// StressLevel
                    sbCommand.Append(oMeasurements.IsAddedManually + ",");                                      //// IsAddedManually  
                    sbCommand.Append(oMeasurements.IsUpdatedManually + ",");                                    //// IsUpdatedManually  
                    //// DeviceId
                    if (oMeasurements.DeviceId == null)
                        sbCommand.Append("0,");
                    else
                        sbCommand.Append(oMeasurements.DeviceId + ",");

                    // DeviceClassDurationSettingId is appended directly; a missing DeviceId just
                    // before it is stored as 0 rather than NULL.
                    sbCommand.Append(oMeasurements.DeviceClassDurationSettingId + ",");                         //// DeviceClassDurationSettingId 
                    // CreatedDate is the local clock at insert time and GlobalTime the same moment
                    // in UTC; GlobalTime is the stamp the sync merge compares to decide which copy
                    // of a reading is newer.
                    sbCommand.Append("'" + System.DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");  //// Created date
                    // RevisionCount is copied from the object as given, not incremented, on a
                    // fresh insert.
                    sbCommand.Append(oMeasurements.RevisionCount.ToString() + ", ");
                    sbCommand.Append("'" + System.DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                    sbCommand.Append("'" + (oMeasurements.Source ?? string.Empty).Replace("'", "''") + "')");

     // Each reading runs as its own statement and its reported row count is added to count; a
     // reading that inserts nothing skips the identity update, history entry and reference linking
     // below but has still used up a counter value.
     int insertedCount = connectionClass.ExecuteNonQuery(sbCommand.ToString());
                    count = count + insertedCount;

                    // After a successful insert the counter is saved at once by parsing the six
                    // characters at index 14 of the new Source as an integer, so a Source shorter
                    // than 20 characters, or with non-digits there, throws into the catch.
                    if (insertedCount != 0)
                    {
                        ////    // Update Last used device Identity count
                        new CommonRepository().UpdateLastUsedIdentity(oMeasurements.PatientId, MedicationTableList.Measurements.ToString(), Convert.ToInt32(oMeasurements.Source.Substring(14, 6)));

                        // The new row's id is taken as the largest MeasurementId in the whole
                        // table, with no patient filter, and is used both for the history entry
                        // and for the medication references.
                        string selectCommand = "select max(MeasurementId) as result from Measurements";
                        DataTable dt1 = new DataTable();
                        dt1 = connectionClass.ExecuteQuery(selectCommand).Tables[0];
                        var measureID = dt1.AsEnumerable().Select(data => data.Field<int>("result")).FirstOrDefault();

                        // When GeneralDeclaration.IsSynchronization is set no queue entry is made;
                        // otherwise the row is re-read by id, which adds its DeviceDuration label
                        // and DeviceName, and queued through InsertMeasurementHistory.
                        if (!GeneralDeclaration.IsSynchronization)
                            this.InsertMeasurementHistory(this.SelectMeasurementsByMeasurementId(measureID));

                        var currentMedRefCounter = 0;
                        // The medication-ref counter is read once, at the first measurement with
                        // refs, and is taken from that first ref's patient.
                        if (oMeasurements.MeasurementMedicationRefToInsert != null && oMeasurements.MeasurementMedicationRefToInsert.Count > 0)
                            currentMedRefCounter = nextMedRefCounter ?? new CommonRepository().GetLastUsedIdentity(oMeasurements.MeasurementMedicationRefToInsert[0].PatientId, MedicationTableList.MeasurementMedicationRef.ToString()).Counter;

                        // Example: with a stored reference counter of 40 and two references on the
                        // first reading, they get Sources built with 40 and 41 and
                        // nextMedRefCounter becomes 42; a later reading with one reference gets 42
                        // without another lookup.
                        if (oMeasurements.MeasurementMedicationRefToInsert != null && oMeasurements.MeasurementMedicationRefToInsert.Count > 0)
                        {
                            var medRefForThisMed = oMeasurements.MeasurementMedicationRefToInsert;
                            medRefForThisMed.ForEach(measurementMedicationRef =>
                            {
                                // Each reference is tied to the new row's id and given a Source
                                // with the MMR table prefix; the objects are changed in place and
                                // collected for one batch insert after the loop.
                                measurementMedicationRef.BPMeasurementId = measureID;
                                measurementMedicationRef.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(),
                                    GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, TablePrefix.MMR.ToString(), currentMedRefCounter);
                                currentMedRefCounter++;
                                measurementMedicationRefsToInsert.Add(measurementMedicationRef);
                            });
                            nextMedRefCounter = currentMedRefCounter;
                        }
                    }
                    // Clearing the builder at the end of each iteration keeps every
                    // ExecuteNonQuery call to a single INSERT statement.
                    sbCommand.Clear();
                }

                // Now insert the measurment medication ref table also
                MedicationRepository medicationRepository;
                medicationRepository = new MedicationRepository();

                // All collected references go in one call after every reading is processed; if an
                // exception stops the loop, no reference of this call is inserted, even for
                // readings already stored.
                medicationRepository.InsertMeasurementMedicationRef(measurementMedicationRefsToInsert);

                // The Measurements counter is saved once more with currentCounter, which by now
                // has been incremented once per reading attempted in the loop, for example 10
                // becoming 13 after three readings.
                new CommonRepository().UpdateLastUsedIdentity(patientId, MedicationTableList.Measurements.ToString(), currentCounter);

                // When the whole input consisted of duplicates nothing was attempted, and the
                // method returns 999 instead of 0; if some readings were new but none inserted, 0
                // is returned.
                if (count == 0 && measurementsToInsert != null && measurementsToInsert.Count == 0)
                {
                    count = 999;
                }
            }
            catch (Exception ex)
            {
                // The error is logged and swallowed; the method then returns whatever count held
                // when the exception happened, so rows inserted before it are still counted.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
            }
            return count;
        }

        /// <summary>
        /// this method would insert data of measurements table
        /// </summary>
        /// <param name="measurements">measurement object</param>
        /// <param name="insertMedicine">insert medicine or note</param>
        /// <returns>insertion status</returns>
        public string InsertMeasurementsManual(Measurements measurements, bool insertMedicine = false)
        {
            // Inserts one reading and returns a string: the inserted row count as text, Duplicate
            // record found. when a live row with the same values exists, or Error occurred. after
            // a logged exception. Unlike the bulk insert it keeps the caller's Source instead of
            // generating one.
            int count = 0;
            string returnValue;

            ConnectionClass connectionClass;

            try
            {
                connectionClass = new ConnectionClass();
                measurements.CreatedDate = DateTime.Now;

                StringBuilder sbCommand = new StringBuilder();

                string selectCommand = "";
                DataTable dt = new DataTable();
                // The duplicate check runs in the database: patient, systolic, diastolic and pulse
                // must be equal, the date as yyyyMMdd text must match, and the time formatted with
                // the database pattern hh:nn:ss, in which nn means minutes, must equal the .NET
                // HH:mm:ss text. Soft-deleted rows are ignored.
                selectCommand = "select * from Measurements where Patientid = " + measurements.PatientId + " And Systolic = " + measurements.Systolic.Value.ToString() + " And Diastolic = " + measurements.Diastolic.Value.ToString() +
                                                           " And Pulse = " + measurements.Pulse.Value.ToString() + " And Format(MeasurementDate,'yyyyMMdd') = '" + measurements.MeasurementDate.Value.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) +
                                           "' And Format(MeasurementTime,'hh:nn:ss') = '" + measurements.MeasurementTime.Value.ToString("HH:mm:ss", GeneralDeclaration.UserMachineCultureInfo) + "' And Isdeleted = false";

                dt = connectionClass.ExecuteQuery(selectCommand).Tables[0];

                // A match ends the method before anything is written, and the text result lets the
                // caller tell a duplicate apart from a row count.
                if (dt.Rows.Count > 0)
                {
                    return "Duplicate record found.";
                }

                sbCommand.Append("Insert Into Measurements (PatientId,Systolic,Diastolic,Pulse,HeartRhythmDisorder,RestingIndicator,MeasurementDate,MeasurementTime,Comment,IncludeInGraph,StressLevel,IsAddedManually,IsUpdatedManually,DeviceId,DeviceClassDurationSettingId,CreatedDate,RevisionCount,GlobalTime,Source) values(");
                sbCommand.Append(measurements.PatientId + ",");
                sbCommand.Append(measurements.Systolic.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + ",");
                sbCommand.Append(measurements.Diastolic.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + ",");
                sbCommand.Append(measurements.Pulse.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + ",");
                if (measurements.HeartRhythmDisturbance.HasValue)
                {
                    sbCommand.Append(measurements.HeartRhythmDisturbance + ",");
                }
                else
                {
                    sbCommand.Append("NULL,");
                }

                if (measurements.RestIndicator.HasValue)
                {
                    sbCommand.Append(measurements.RestIndicator + ",");
                }
                else
                {
                    sbCommand.Append("NULL,");
                }

                sbCommand.Append("'" + measurements.MeasurementDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sbCommand.Append("'" + measurements.MeasurementTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                //// Replace with double single quotes
                if (measurements.Comment == null)
                    sbCommand.Append("'',");
                else
                    sbCommand.Append("'" + Convert.ToString(measurements.Comment).Replace("'", "''") + "',");
                sbCommand.Append(measurements.IncludeInGraph + ",");                                       //// IncludeInGraph
                if (measurements.StressLevel.HasValue)
                {
                    sbCommand.Append(measurements.StressLevel + ",");
                }
                else
                {
                    sbCommand.Append("NULL,");
                }
                //// StressLevel
                sbCommand.Append(measurements.IsAddedManually + ",");                                      //// IsAddedManually  
                sbCommand.Append(measurements.IsUpdatedManually + ",");                                    //// IsUpdatedManually  
                //// DeviceId
                if (measurements.DeviceId == null)
                    sbCommand.Append("0,");
                else
                    sbCommand.Append(measurements.DeviceId + ",");

                sbCommand.Append(measurements.DeviceClassDurationSettingId + ",");                         //// DeviceClassDurationSettingId 
                sbCommand.Append("'" + System.DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");  //// Created date
                sbCommand.Append(measurements.RevisionCount.ToString() + ", ");
                sbCommand.Append("'" + System.DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                // The caller's Source is stored as given, with apostrophes doubled; a null Source
                // is written as an empty string here.
                sbCommand.Append("'" + (measurements.Source ?? string.Empty).Replace("'", "''") + "')");

                count = count + connectionClass.ExecuteNonQuery(sbCommand.ToString());

                sbCommand.Clear();

                // On success the patient's Measurements counter is set from the six characters at
                // index 14 of the caller's Source, so a null or short Source throws at this point,
                // after the row is already stored, and the method returns Error occurred.
                if (count != 0)
                {
                    ////    // Update Last used device Identity count
                    new CommonRepository().UpdateLastUsedIdentity(measurements.PatientId, MedicationTableList.Measurements.ToString(), Convert.ToInt32(measurements.Source.Substring(14, 6)));

                    // As in the bulk insert, the largest MeasurementId in the table is taken as
                    // the new row's id for the history entry and the medication references.
                    string selectCommand1 = "select max(MeasurementId) as result from Measurements";
                    DataTable dt1 = new DataTable();
                    dt1 = connectionClass.ExecuteQuery(selectCommand1).Tables[0];
                    var measureID = dt1.AsEnumerable().Select(data => data.Field<int>("result")).FirstOrDefault();

                    if (!GeneralDeclaration.IsSynchronization)
                        this.InsertMeasurementHistory(this.SelectMeasurementsByMeasurementId(measureID));

                    // The reference counter starts at the last used value stored for the first
                    // reference's patient and goes up by one per reference, so with a stored
                    // counter of 7 two references get Sources built with 7 and 8.
                    var currentCounter = 0;
                    if (measurements.MeasurementMedicationRefToInsert != null && measurements.MeasurementMedicationRefToInsert.Count > 0)
                        currentCounter = new CommonRepository().GetLastUsedIdentity(measurements.MeasurementMedicationRefToInsert[0].PatientId, MedicationTableList.MeasurementMedicationRef.ToString()).Counter;

                    // A null MeasurementMedicationRefToInsert is taken as an empty list, as in the
                    // null check above.
                    var medRefForThisMed = measurements.MeasurementMedicationRefToInsert ?? new List<MeasurementMedicationRef>();
                    medRefForThisMed.ForEach(measurementMedicationRef =>
                    {
                        measurementMedicationRef.BPMeasurementId = measureID;
                        measurementMedicationRef.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(),
                            GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, TablePrefix.MMR.ToString(), currentCounter);

                        currentCounter++;
                    });

                    MedicationRepository medicineRepository;
                    medicineRepository = new MedicationRepository();
                    // The references, now carrying the new id and their Sources, are passed on
                    // together with the blood-pressure device class and the new id.
                    medicineRepository.InsertSingleMeasurementMedicationRef(measurements.MeasurementMedicationRefToInsert, DeviceClassName.BloodPressureMonitor, measureID);
                }

                // The count is returned as text, 1 after the single inserted row.
                returnValue = count.ToString();

            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                returnValue = "Error occurred.";
            }

            return returnValue;
        }

        /// <summary>
        /// this method would delete all measurements for a patient
        /// </summary>
        /// <param name="patientId">patient Id</param>
        /// <returns>deletion status</returns>
        public int DeleteAllMeasurements(int patientId)
        {
            // Soft-deletes every live reading of the patient in one statement: IsDeleted is set,
            // RevisionCount goes up by one, GlobalTime gets the UTC time and DeletedDate the local
            // time. It returns the number of rows changed, or 0 on error, and neither queues
            // synchronization entries nor touches medication references.
            try
            {
                ConnectionClass connectionClass = new ConnectionClass();
                string sbCommand = "Update Measurements set IsDeleted = true,RevisionCount = RevisionCount + 1,GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) +
                    "', DeletedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "' where PatientId = " + patientId +
                    " And IsDeleted = false";
                return connectionClass.ExecuteNonQuery(sbCommand);
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }

        /// <summary>
        /// this method would delete the measurements after giving the date range
        /// </summary>
        /// <param name="patientId">patient Id</param>
        /// <param name="startDate">start date for deletion</param>
        /// <param name="endDate">end date for deletion</param>
        /// <returns>deletion status</returns>
        public int DeleteMeasurementsByPatientIdWithDateRange(int patientId, DateTime startDate, DateTime endDate)
        {
            try
            {
                ConnectionClass connectionClass = new ConnectionClass();

                // The bounds are compared as yyyyMMdd text, which sorts like the dates because
                // every part has fixed width with leading zeros; both bounds are inclusive, so a
                // range from one day to the same day covers that whole day.
                string sqlQuery;
                // Dates are compared with MinValue through their culture strings; MinValue means
                // "no bound". With both bounds at MinValue the filter stays empty and the command
                // below leaves it out, so every live reading of the patient is deleted.
                if (startDate.ToString(GeneralDeclaration.UserMachineCultureInfo) != DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo) || endDate.ToString(GeneralDeclaration.UserMachineCultureInfo) != DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo))
                {
                    // if date values are proper and checkbox filter check candition is ok
                    if (endDate.ToString(GeneralDeclaration.UserMachineCultureInfo) == DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo))
                        // with start date only
                        sqlQuery = "Format(MeasurementDate,'yyyyMMdd') >= '" + startDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'";
                    else if (startDate.ToString(GeneralDeclaration.UserMachineCultureInfo) == DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo))
                        // with end date only
                        sqlQuery = "Format(MeasurementDate,'yyyyMMdd') <= '" + endDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'";
                    else
                        sqlQuery = "Format(MeasurementDate,'yyyyMMdd') >= '" + startDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' And Format(MeasurementDate,'yyyyMMdd') <= '" + endDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'";
                }
                else
                    sqlQuery = "";

                // Trace with both bounds set: the WHERE reads PatientId = id And the two Format
                // comparisons And IsDeleted = false; with no bounds the middle part is dropped and
                // only the patient and IsDeleted conditions remain. Rows already soft-deleted in
                // the range keep their earlier DeletedDate because of the IsDeleted filter.
                string sbCommand = "Update Measurements set IsDeleted = true,RevisionCount = RevisionCount + 1,GlobalTime = '"
                   + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) +
                    "', DeletedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "' where PatientId = " + patientId + " And " +
                    (sqlQuery == "" ? "" : sqlQuery + " And ") + "IsDeleted = false";

                return connectionClass.ExecuteNonQuery(sbCommand);
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }

        /// <summary>
        /// this method would delete the selected measurements
        /// </summary>
        /// <param name="measurements">measurements list</param>
        /// <returns>deletion status</returns>
        public int DeleteSelectedMeasurements(List<Measurements> measurements)
        {
            try
            {
                ConnectionClass connectionClass = new ConnectionClass();
                // deleteSelectedItems totals the rows changed across all per-item updates and is
                // the method's result.
                int deleteSelectedItems = 0;
                foreach (Measurements item in measurements)
                {
                    Measurements bpItem = item;
                    StringBuilder sbCommand = new StringBuilder();
                    // Each item becomes its own UPDATE keyed by MeasurementId: it is marked
                    // deleted, takes the caller's UpdatedSource, and both Revision and
                    // RevisionCount go up by one, while the bulk deletes raise only RevisionCount.
                    // There is no IsDeleted filter, so an already deleted row is stamped again and
                    // counted.
                    sbCommand.Append("Update Measurements set ");
                    sbCommand.Append("IsDeleted = true, ");
                    sbCommand.Append("UpdatedSource = '" + (bpItem.UpdatedSource ?? string.Empty).Replace("'", "''") + "',");
                    sbCommand.Append("Revision = Revision + 1,");
                    sbCommand.Append(" RevisionCount = RevisionCount + 1,");
                    sbCommand.Append(" GlobalTime = '" + System.DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                    sbCommand.Append("DeletedDate = '" + System.DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "' ");
                    sbCommand.Append("where MeasurementId  = " + bpItem.MeasurementID);

                    deleteSelectedItems = deleteSelectedItems + connectionClass.ExecuteNonQuery(sbCommand.ToString());
                }

                // History entries are queued only if at least one row changed, but then one is
                // queued for every item in the list, each re-read from the database after its
                // update.
                if (deleteSelectedItems > 0)
                {
                    foreach (Measurements item in measurements)
                    {
                        Measurements bpItem = item;
                        if (!GeneralDeclaration.IsSynchronization)
                            this.InsertMeasurementHistory(this.SelectMeasurementsByMeasurementId(bpItem.MeasurementID));
                    }
                }

                List<MeasurementMedicationRef> measurementMedicationRefData = new List<MeasurementMedicationRef>();
                MedicationRepository medicationRepository = new MedicationRepository();

                // Medication references are removed for every listed measurement whatever the
                // update counts were; each placeholder carries only the measurement id and is
                // passed with the blood-pressure device class.
                foreach (Measurements item in measurements)
                {
                    MeasurementMedicationRef ameasurementMedicationRef = new MeasurementMedicationRef();
                    ameasurementMedicationRef.BPMeasurementId = item.MeasurementID;
                    measurementMedicationRefData.Add(ameasurementMedicationRef);
                }
                medicationRepository.DeleteMultipleMeasurementMedicationRef(measurementMedicationRefData, DeviceClassName.BloodPressureMonitor);
                return deleteSelectedItems;
            }
            catch (Exception ex)
            {
                // Reaching here after the updates ran still returns 0, although some rows may
                // already be marked deleted.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }


        /// <summary>
        /// This method would Delete the data from the bp measurement history table for selected patient ID
        /// </summary>
        /// <param name="patientId">patient Id</param>
        /// <returns>deletion status</returns>
        public int DeletefromBPMeasurementHistoryTable(int patientId)
        {
            try
            {
                ConnectionClass connectionClass = new ConnectionClass();
                // Unlike the other deletes this removes rows outright, from Measurements_History,
                // for the given patient id, and returns the number removed; the Measurements table
                // is not touched. SelectMeasurementsforsynchronization reads this same table.
                string sqlCommand = "DELETE FROM Measurements_History where PatientID = " + patientId;
                return connectionClass.ExecuteNonQuery(sqlCommand.ToString());
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }

        /// <summary>
        /// this method would update the data of Measurments table with respect to ID
        /// </summary>
        /// <param name="oMeasurements">measurement object</param>
        /// <returns>records updated</returns>
        public int UpdateMeasurementById(Measurements oMeasurements)
        {
            try
            {
                // Overwrites every editable column of one live row from the object, with no
                // duplicate check and no history entry. Revision and RevisionCount are written as
                // given rather than incremented, so the caller supplies the new values.
                // StressLevel and UpdatedDate are read with .Value, so a null in either throws and
                // the method returns 0, the same result as when no live row has that id.
                ConnectionClass connectionClass = new ConnectionClass();
                StringBuilder sbCommand = new StringBuilder();
                sbCommand.Append("Update Measurements set Comment = ");
                if (oMeasurements.Comment == null)
                    sbCommand.Append("'',");
                else
                    sbCommand.Append("'" + Convert.ToString(oMeasurements.Comment).Replace("'", "''") + "',");
                sbCommand.Append("Systolic = " + oMeasurements.Systolic + ",");
                sbCommand.Append("Diastolic = " + oMeasurements.Diastolic + ",");
                sbCommand.Append("Pulse = " + oMeasurements.Pulse + ",");
                if (oMeasurements.HeartRhythmDisturbance.HasValue)
                {
                    sbCommand.Append("HeartRhythmDisorder = " + oMeasurements.HeartRhythmDisturbance + ",");
                }
                else
                {
                    sbCommand.Append("HeartRhythmDisorder = NULL,");
                }

                if (oMeasurements.RestIndicator.HasValue)
                {
                    sbCommand.Append("RestingIndicator = " + oMeasurements.RestIndicator + ",");
                }
                else
                {
                    sbCommand.Append("RestingIndicator = NULL,");
                }

                sbCommand.Append("MeasurementDate = '" + oMeasurements.MeasurementDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sbCommand.Append("MeasurementTime = '" + oMeasurements.MeasurementTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sbCommand.Append("IncludeInGraph = " + oMeasurements.IncludeInGraph + ",");
                sbCommand.Append("Revision = " + oMeasurements.Revision + ",");
                sbCommand.Append("RevisionCount = " + oMeasurements.RevisionCount + ",");
                sbCommand.Append("GlobalTime = '" + System.DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sbCommand.Append("StressLevel = " + oMeasurements.StressLevel.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + ",");
                sbCommand.Append("IsAddedManually = " + oMeasurements.IsAddedManually + ",");
                sbCommand.Append("IsUpdatedManually = " + oMeasurements.IsUpdatedManually + ",");
                //// DeviceId
                if (oMeasurements.DeviceId == null)
                    sbCommand.Append("DeviceId = 0,");
                else
                    sbCommand.Append("DeviceId = " + oMeasurements.DeviceId + ",");

                sbCommand.Append("DeviceClassDurationSettingId = " + oMeasurements.DeviceClassDurationSettingId + ",");
                sbCommand.Append("UpdatedDate = '" + oMeasurements.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "'");

                // The IsDeleted filter leaves a soft-deleted row unchanged, and 0 is returned for
                // it.
                sbCommand.Append(" where MeasurementID = " + oMeasurements.MeasurementID + " And IsDeleted = false");
                return connectionClass.ExecuteNonQuery(sbCommand.ToString());
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }

        /// <summary>
        /// this method would update the Measurements
        /// </summary>
        /// <param name="oMeasurements">measurement object</param>
        /// <returns>Return success or failed</returns>
        public string UpdateMeasurements(Measurements oMeasurements)
        {
            try
            {
                // Writes the same column set as UpdateMeasurementById, but first rejects an edit
                // that would duplicate another live reading, stamps UpdatedDate with the current
                // local time instead of the object's value, writes UpdatedSource, and queues a
                // history entry after a successful update unless a synchronization is running. The
                // result is the changed row count as text, Duplicate record found., or Error
                // occurred.
                ConnectionClass connectionClass = new ConnectionClass();
                StringBuilder sbCommand = new StringBuilder();

                string selectCommand = "";
                DataTable dt = new DataTable();
                // MeasurementID <> the row's own id keeps the edited row from matching itself, so
                // saving a reading with unchanged values is not reported as a duplicate.
                selectCommand = "select * from Measurements where MeasurementID <> " + oMeasurements.MeasurementID + " And Patientid = " + oMeasurements.PatientId +
                    " And Systolic = " + oMeasurements.Systolic.Value.ToString() + " And Diastolic = " + oMeasurements.Diastolic.Value.ToString() +
                    " And Pulse = " + oMeasurements.Pulse.Value.ToString() + " And Format(MeasurementDate,'yyyyMMdd') = '" + oMeasurements.MeasurementDate.Value.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' And Format(MeasurementTime,'hh:nn:ss') = '"
                    + oMeasurements.MeasurementTime.Value.ToString("HH:mm:ss", GeneralDeclaration.UserMachineCultureInfo) + "' And Isdeleted = false";

                dt = connectionClass.ExecuteQuery(selectCommand).Tables[0];

                if (dt.Rows.Count > 0)
                {
                    return "Duplicate record found.";
                }

                sbCommand.Append("Update Measurements set Comment = ");
                if (oMeasurements.Comment == null)
                    sbCommand.Append("'',");
                else
                    sbCommand.Append("'" + Convert.ToString(oMeasurements.Comment).Replace("'", "''") + "',");
                sbCommand.Append("Systolic = " + oMeasurements.Systolic + ",");
                sbCommand.Append("Diastolic = " + oMeasurements.Diastolic + ",");
                sbCommand.Append("Pulse = " + oMeasurements.Pulse + ",");

                if (oMeasurements.HeartRhythmDisturbance.HasValue)
                {
                    sbCommand.Append("HeartRhythmDisorder = " + oMeasurements.HeartRhythmDisturbance + ",");
                }
                else
                {
                    sbCommand.Append("HeartRhythmDisorder = NULL,");
                }

                if (oMeasurements.RestIndicator.HasValue)
                {
                    sbCommand.Append("RestingIndicator = " + oMeasurements.RestIndicator + ",");
                }
                else
                {
                    sbCommand.Append("RestingIndicator = NULL,");
                }

                sbCommand.Append("MeasurementDate = '" + oMeasurements.MeasurementDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sbCommand.Append("MeasurementTime = '" + oMeasurements.MeasurementTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sbCommand.Append("IncludeInGraph = " + oMeasurements.IncludeInGraph + ",");
                sbCommand.Append("Revision = " + oMeasurements.Revision + ",");
                sbCommand.Append("RevisionCount = " + oMeasurements.RevisionCount + ",");
                sbCommand.Append("GlobalTime = '" + System.DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sbCommand.Append("StressLevel = " + oMeasurements.StressLevel.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + ",");
                sbCommand.Append("IsAddedManually = " + oMeasurements.IsAddedManually + ",");
                sbCommand.Append("IsUpdatedManually = " + oMeasurements.IsUpdatedManually + ",");
                //// DeviceId
                if (oMeasurements.DeviceId == null)
                    sbCommand.Append("DeviceId = 0,");
                else
                    sbCommand.Append("DeviceId = " + oMeasurements.DeviceId + ",");

                sbCommand.Append("DeviceClassDurationSettingId = " + oMeasurements.DeviceClassDurationSettingId + ",");
                sbCommand.Append("UpdatedSource = '" + (oMeasurements.UpdatedSource ?? string.Empty).Replace("'", "''") + "',");
                sbCommand.Append("UpdatedDate = '" + System.DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "'");

                sbCommand.Append(" where MeasurementID = " + oMeasurements.MeasurementID + " And IsDeleted = false");
                int status = connectionClass.ExecuteNonQuery(sbCommand.ToString());

                // The history entry is built from a fresh read of the row, so it holds the values
                // as stored plus the duration label and device name added by
                // SelectMeasurementsByMeasurementId.
                if (status > 0)
                    if (!GeneralDeclaration.IsSynchronization)
                        this.InsertMeasurementHistory(this.SelectMeasurementsByMeasurementId(oMeasurements.MeasurementID));

                return (status).ToString();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return "Error occurred.";
            }
        }

        /// <summary>
        /// this method would get the measurements by the measurement ID
        /// </summary>
        /// <param name="Id">id of measurement</param>
        /// <returns>measurement object</returns>
        public Measurements SelectMeasurementsByMeasurementId(int Id)
        {
            try
            {
                // Returns one reading by id, whether or not it is soft-deleted, with two additions
                // that travel in the queued JSON: DeviceDuration as a label and DeviceName. The
                // duration settings are those of GeneralDeclaration.currentSelectedPatientId, not
                // of the row's own patient. Returns null when the id does not exist or any step
                // throws.
                ConnectionClass connectionClass = new ConnectionClass();
                UserRepository userRepository = new UserRepository();

                List<DeviceClassDurationSettings> deviceDurationList = new List<DeviceClassDurationSettings>();
                deviceDurationList = userRepository.GetDurationnameforBPandGlucoseMeasurements(GeneralDeclaration.currentSelectedPatientId);

                // Only devices of the blood-pressure monitor class are kept, so DeviceName is
                // looked up among those devices alone.
                List<Devices> devicesList = userRepository.GetAllDevices().Where(t => t.DeviceClassId == (int)DeviceClassName.BloodPressureMonitor && t.DeviceClassId != null).ToList();

                string selectCommand = "Select * from Measurements WHERE MeasurementID = " + Id;

                DataTable returnDataTable = connectionClass.ExecuteQuery(selectCommand).Tables[0];
                // Only MeasurementTimeWithDate is filled from the MeasurementTime column here, not
                // MeasurementTime, and a NULL column gives DateTime.MinValue. Columns read as
                // Field<bool> or Field<int>, such as IncludeInGraph or Revision, must not be NULL,
                // or the cast throws and null is returned.
                var measurementsData = returnDataTable.AsEnumerable().Select(data => new Measurements
                {
                    MeasurementID = data.Field<int>("MeasurementID"),
                    PatientId = data.Field<int>("PatientId"),
                    Systolic = data.Field<int?>("Systolic"),
                    Diastolic = data.Field<int?>("Diastolic"),
                    Pulse = data.Field<int?>("Pulse"),
                    MeasurementDate = data.Field<DateTime?>("MeasurementDate"),
                    MeasurementTimeWithDate = (data.Field<DateTime?>("MeasurementTime").HasValue) ? data.Field<DateTime>("MeasurementTime") : DateTime.MinValue,
                    Comment = data.Field<string>("Comment"),
                    IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                    StressLevel = data.Field<double?>("StressLevel"),
                    IsAddedManually = data.Field<bool>("IsAddedManually"),
                    IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                    DeviceId = data.Field<int?>("DeviceId"),
                    DeviceClassDurationSettingId = data.Field<int?>("DeviceClassDurationSettingId").ConvertToInt(),
                    HeartRhythmDisturbance = data.Field<bool?>("HeartRhythmDisorder"),
                    RestIndicator = data.Field<bool?>("RestingIndicator"),
                    CreatedDate = data.Field<DateTime>("CreatedDate"),
                    UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                    Revision = data.Field<int>("Revision"),
                    DeletedDate = data.Field<DateTime?>("DeletedDate"),
                    IsDeleted = data.Field<bool>("IsDeleted"),
                    RevisionCount = data.Field<int>("RevisionCount"),
                    GlobalTime = data.Field<DateTime?>("GlobalTime"),
                    IsNewRecord = data.Field<bool>("IsNewRecord"),
                    Source = data.Field<string>("Source"),
                    UpdatedSource = data.Field<string>("UpdatedSource")
                }).FirstOrDefault();

                if (measurementsData != null)
                {
                    // A missing setting leaves Duration null, and the check below then turns it
                    // into RESTOFTHEDAY.
                    measurementsData.DeviceDuration = deviceDurationList.Where(t => t.DeviceClassDurationSettingID == measurementsData.DeviceClassDurationSettingId).Select(b => b.Duration).FirstOrDefault();

                    // Only the Morning and Evening periods are kept; every other duration, null
                    // included, is reported as RESTOFTHEDAY. The sync insert reverses this mapping.
                    if (measurementsData.DeviceDuration != TimePeriod.Morning.ToString() && measurementsData.DeviceDuration != TimePeriod.Evening.ToString())
                        measurementsData.DeviceDuration = TimePeriod.RESTOFTHEDAY.ToString();

                    // DeviceName is the name of the device of the class with this row's DeviceId.
                    measurementsData.DeviceName = devicesList.Where(t => t.DeviceId == measurementsData.DeviceId).Select(t => t.DeviceName).FirstOrDefault();
                }

                return measurementsData;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// this method would get the measurements with the measurement history ID
        /// </summary>
        /// <param name="Id">measurements history ID</param>
        /// <param name="patientId">patient id</param>
        /// <returns>measurement object</returns>
        public Measurements SelectMeasurementsByMeasurementId(int Id, int patientId)
        {
            try
            {
                // Performs the same read and enrichment as the single-argument overload, except
                // that the duration settings are loaded for the patientId passed in; the id is
                // still looked up in Measurements by MeasurementID.
                ConnectionClass connectionClass = new ConnectionClass();
                UserRepository userRepository = new UserRepository();

                List<DeviceClassDurationSettings> deviceDurationList = new List<DeviceClassDurationSettings>();
                deviceDurationList = userRepository.GetDurationnameforBPandGlucoseMeasurements(patientId);

                List<Devices> devicesList = userRepository.GetAllDevices().Where(t => t.DeviceClassId == (int)DeviceClassName.BloodPressureMonitor && t.DeviceClassId != null).ToList();

                string selectCommand = "Select * from Measurements WHERE MeasurementID = " + Id;

                DataTable returnDataTable = connectionClass.ExecuteQuery(selectCommand).Tables[0];
                var measurementsData = returnDataTable.AsEnumerable().Select(data => new Measurements
                {
                    MeasurementID = data.Field<int>("MeasurementID"),
                    PatientId = data.Field<int>("PatientId"),
                    Systolic = data.Field<int?>("Systolic"),
                    Diastolic = data.Field<int?>("Diastolic"),
                    Pulse = data.Field<int?>("Pulse"),
                    MeasurementDate = data.Field<DateTime?>("MeasurementDate"),
                    MeasurementTimeWithDate = (data.Field<DateTime?>("MeasurementTime").HasValue) ? data.Field<DateTime>("MeasurementTime") : DateTime.MinValue,
                    Comment = data.Field<string>("Comment"),
                    IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                    StressLevel = data.Field<double?>("StressLevel"),
                    IsAddedManually = data.Field<bool>("IsAddedManually"),
                    IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                    DeviceId = data.Field<int?>("DeviceId"),
                    DeviceClassDurationSettingId = data.Field<int?>("DeviceClassDurationSettingId").ConvertToInt(),
                    HeartRhythmDisturbance = data.Field<bool?>("HeartRhythmDisorder"),
                    RestIndicator = data.Field<bool?>("RestingIndicator"),
                    CreatedDate = data.Field<DateTime>("CreatedDate"),
                    UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                    Revision = data.Field<int>("Revision"),
                    DeletedDate = data.Field<DateTime?>("DeletedDate"),
                    IsDeleted = data.Field<bool>("IsDeleted"),
                    RevisionCount = data.Field<int>("RevisionCount"),
                    GlobalTime = data.Field<DateTime?>("GlobalTime"),
                    IsNewRecord = data.Field<bool>("IsNewRecord"),
                    Source = data.Field<string>("Source"),
                    UpdatedSource = data.Field<string>("UpdatedSource")
                }).FirstOrDefault();

                if (measurementsData != null)
                {
                    measurementsData.DeviceDuration = deviceDurationList.Where(t => t.DeviceClassDurationSettingID == measurementsData.DeviceClassDurationSettingId).Select(b => b.Duration).FirstOrDefault();

                    if (measurementsData.DeviceDuration != TimePeriod.Morning.ToString() && measurementsData.DeviceDuration != TimePeriod.Evening.ToString())
                        measurementsData.DeviceDuration = TimePeriod.RESTOFTHEDAY.ToString();

                    // DeviceName stays null when DeviceId is null or names no blood-pressure
                    // monitor.
                    measurementsData.DeviceName = devicesList.Where(t => t.DeviceId == measurementsData.DeviceId).Select(t => t.DeviceName).FirstOrDefault();
                }

                return measurementsData;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// this method would get the measurements data by source
        /// </summary>
        /// <param name="source">source parameter</param>
        /// <returns>measurement object</returns>
        public Measurements SelectMeasurementsBySource(string source)
        {
            try
            {
                ConnectionClass connectionClass = new ConnectionClass();
                // Finds a reading by its Source text, soft-deleted rows included, and returns the
                // first match or null; a null source searches for an empty Source. Unlike the
                // by-id reads, MeasurementTime is filled and no duration label or device name is
                // added.
                string selectCommand = "Select * from Measurements WHERE Source = '" + (source ?? string.Empty).Replace("'", "''") + "'";

                DataTable returnDataTable = connectionClass.ExecuteQuery(selectCommand).Tables[0];
                return returnDataTable.AsEnumerable().Select(data => new Measurements
                {
                    MeasurementID = data.Field<int>("MeasurementID"),
                    PatientId = data.Field<int>("PatientId"),
                    Systolic = data.Field<int?>("Systolic"),
                    Diastolic = data.Field<int?>("Diastolic"),
                    Pulse = data.Field<int?>("Pulse"),
                    MeasurementDate = data.Field<DateTime?>("MeasurementDate"),
                    MeasurementTime = data.Field<DateTime?>("MeasurementTime"),
                    Comment = data.Field<string>("Comment"),
                    IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                    StressLevel = data.Field<double?>("StressLevel"),
                    IsAddedManually = data.Field<bool>("IsAddedManually"),
                    IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                    DeviceId = data.Field<int?>("DeviceId"),
                    DeviceClassDurationSettingId = data.Field<int?>("DeviceClassDurationSettingId").ConvertToInt(),
                    HeartRhythmDisturbance = data.Field<bool?>("HeartRhythmDisorder"),
                    RestIndicator = data.Field<bool?>("RestingIndicator"),
                    CreatedDate = data.Field<DateTime>("CreatedDate"),
                    UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                    Revision = data.Field<int>("Revision"),
                    DeletedDate = data.Field<DateTime?>("DeletedDate"),
                    IsDeleted = data.Field<bool>("IsDeleted"),
                    RevisionCount = data.Field<int>("RevisionCount"),
                    GlobalTime = data.Field<DateTime?>("GlobalTime"),
                    IsNewRecord = data.Field<bool>("IsNewRecord"),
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
        /// this method would get the measurements if the id is not provided
        /// </summary>
        /// <returns>measurements list</returns>
        public List<Measurements> SelectMeasurements()
        {
            try
            {
                ConnectionClass connectionClass;
                connectionClass = new ConnectionClass();

                // Reads the live readings of every patient, not one, newest first. The INNER JOIN
                // keeps only readings whose duration setting exists and is not deleted, so
                // readings without such a setting are left out.
                DataTable returnDataTable = connectionClass.ExecuteQuery("SELECT TimeValue(Measurements.MeasurementTime) as MeasurementTime, Measurements.*, DeviceClassDurationSettings.Duration FROM (Measurements INNER JOIN DeviceClassDurationSettings ON Measurements.DeviceClassDurationSettingId = DeviceClassDurationSettings.DeviceClassDurationSettingId) where DeviceClassDurationSettings.IsDeleted = false and Measurements.IsDeleted = false order by Measurements.MeasurementDate desc, Measurements.MeasurementTime desc").Tables[0];
                // MeasurementDate is rebuilt from the date part of MeasurementDate plus the time
                // of day of MeasurementTime, so a reading stored for some day with a time of 14:30
                // becomes that day at 14:30. TimePeriod is parsed case-insensitively from Duration
                // and MAD reads both pressures with .Value; a Duration that names no TimePeriod
                // member, or a missing pressure, throws and the whole result becomes null.
                return returnDataTable.AsEnumerable().Select(data => new Measurements()
                {
                    MeasurementID = data.Field<int>("MeasurementID"),
                    PatientId = data.Field<int>("PatientId"),
                    Systolic = data.Field<int?>("Systolic"),
                    Diastolic = data.Field<int?>("Diastolic"),
                    Pulse = data.Field<int?>("Pulse"),
                    HeartRhythmDisturbance = data.Field<bool?>("HeartRhythmDisorder"),
                    RestIndicator = data.Field<bool?>("RestingIndicator"),
                    MeasurementDate = new DateTime(data.Field<DateTime?>("MeasurementDate").Value.Date.Add(data.Field<DateTime?>("MeasurementTime").Value.TimeOfDay).Ticks),
                    MeasurementTime = data.Field<DateTime?>("MeasurementTime"),
                    Revision = data.Field<int>("Revision"),
                    Comment = data.Field<string>("Comment"),
                    IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                    IsDeleted = data.Field<bool>("IsDeleted"),
                    TimePeriod = (TimePeriod)Enum.Parse(typeof(TimePeriod), data.Field<string>("Duration"), true),
                    ImageForWHO = HelperMethods.GetWHOSpecificationImage(data.Field<int?>("Systolic"), data.Field<int?>("Diastolic")),
                    StressLevel = data.Field<double?>("StressLevel"),
                    IsAddedManually = data.Field<bool>("IsAddedManually"),
                    DeviceId = data.Field<int?>("DeviceId"),
                    IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                    RevisionCount = data.Field<int>("RevisionCount"),
                    GlobalTime = data.Field<DateTime?>("GlobalTime"),

                    //// Calculate Regular MAD Value for SYS and Dia
                    MAD = GeneralMethods.CalculateMADValue(data.Field<int?>("Systolic").Value, data.Field<int?>("Diastolic").Value)
                }).ToList();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// this method would fetch the measurement data by Patient ID
        /// </summary>
        /// <param name="patientId">patient Id</param>
        /// <returns>measurement list</returns>
        public List<Measurements> SelectMeasurementsByPatientId(int patientId)
        {
            try
            {
                ConnectionClass connectionClass;
                connectionClass = new ConnectionClass();
                // The LEFT JOIN keeps readings whose duration setting is missing, unlike
                // SelectMeasurements; live rows of one patient come back newest first by date and
                // then time. This is the list the bulk insert checks duplicates against.
                string selectCommand = "select TimeValue(Measurements.MeasurementTime) as MeasurementTime, Measurements.*, DeviceClassDurationSettings.Duration FROM (Measurements LEFT JOIN DeviceClassDurationSettings ON Measurements.DeviceClassDurationSettingId = DeviceClassDurationSettings.DeviceClassDurationSettingId) where Measurements.PatientId = " + patientId + " And Measurements.IsDeleted = false  order by MeasurementDate desc, MeasurementTime desc";

                DataTable returnDataTable = connectionClass.ExecuteQuery(selectCommand).Tables[0];
                // MeasurementDate is rebuilt as date plus time of day as in SelectMeasurements,
                // while the pressures for MAD pass through HelperMethods.ConvertToInt instead of
                // .Value.
                var measurements = returnDataTable.AsEnumerable().Select(data => new Measurements
                {
                    MeasurementID = data.Field<int>("MeasurementID"),
                    PatientId = data.Field<int>("PatientId"),
                    Systolic = data.Field<int?>("Systolic"),
                    Diastolic = data.Field<int?>("Diastolic"),
                    Pulse = data.Field<int?>("Pulse"),
                    HeartRhythmDisturbance = data.Field<bool?>("HeartRhythmDisorder"),
                    RestIndicator = data.Field<bool?>("RestingIndicator"),
                    MeasurementDate = new DateTime(data.Field<DateTime?>("MeasurementDate").Value.Date.Add(data.Field<DateTime?>("MeasurementTime").Value.TimeOfDay).Ticks),
                    MeasurementTime = data.Field<DateTime?>("MeasurementTime"),
                    CreatedDate = data.Field<DateTime?>("CreatedDate"),
                    UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                    DeletedDate = data.Field<DateTime?>("DeletedDate"),
                    Revision = data.Field<int>("Revision"),
                    Comment = data.Field<string>("Comment"),
                    IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                    IsDeleted = data.Field<bool>("IsDeleted"),
                    ImageForWHO = HelperMethods.GetWHOSpecificationImage(data.Field<int?>("Systolic"), data.Field<int?>("Diastolic")),
                    StressLevel = data.Field<double?>("StressLevel"),
                    DeviceId = data.Field<int?>("DeviceId"),
                    IsAddedManually = data.Field<bool>("IsAddedManually"),
                    IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                    RevisionCount = data.Field<int>("RevisionCount"),
                    GlobalTime = data.Field<DateTime?>("GlobalTime"),

                    //// Calculate Regular MAD Value for SYS and Dia
                    MAD = GeneralMethods.CalculateMADValue(HelperMethods.ConvertToInt(data.Field<int?>("Systolic")), HelperMethods.ConvertToInt(data.Field<int?>("Diastolic")))
                }).ToList();

                if (measurements != null)
                {
                    foreach (Measurements item in measurements)
                    {
                        // Empty durations are skipped so Enum.Parse is not fed an empty string.
                        if (!string.IsNullOrEmpty(item.Duration))
                            item.TimePeriod = (TimePeriod)Enum.Parse(typeof(TimePeriod), item.Duration, true);
                    }
                }

                return measurements;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// this method would select the measurements by patient id with the specified Date range
        /// </summary>
        /// <param name="patientId">patient Id</param>
        /// <param name="startDate">start  date to filter</param>
        /// <param name="endDate">end date to filter</param>
        /// <returns>measurement list</returns>
        public List<Measurements> SelectMeasurementsByPatientIdWithDateRange(int patientId, DateTime startDate, DateTime endDate)
        {
            try
            {
                ConnectionClass connectionClass;
                connectionClass = new ConnectionClass();

                string sqlQuery;
                // Bounds work as in DeleteMeasurementsByPatientIdWithDateRange: MinValue means no
                // bound and the yyyyMMdd comparisons are inclusive.
                if (startDate.ToString(GeneralDeclaration.UserMachineCultureInfo) != DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo) || endDate.ToString(GeneralDeclaration.UserMachineCultureInfo) != DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo))
                {
                    // if date values are proper and checkbox filter check candition is ok
                    if (endDate.ToString(GeneralDeclaration.UserMachineCultureInfo) == DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo))
                        // with start date only
                        sqlQuery = "Format(MeasurementDate,'yyyyMMdd') >= '" + startDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'";
                    else if (startDate.ToString(GeneralDeclaration.UserMachineCultureInfo) == DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo))
                        // with end date only
                        sqlQuery = "Format(MeasurementDate,'yyyyMMdd') <= '" + endDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'";
                    else
                        sqlQuery = "Format(MeasurementDate,'yyyyMMdd') >= '" + startDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' And Format(MeasurementDate,'yyyyMMdd') <= '" + endDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'";
                }
                else
                    sqlQuery = "";

                // for adding the and query if the sqlQuery contains values
                if (!string.IsNullOrWhiteSpace(sqlQuery))
                    sqlQuery += " And ";

                // Trace with only a start bound: sqlQuery ends in And, giving PatientId = id And
                // Format(MeasurementDate,'yyyyMMdd') >= 'start' And Measurements.IsDeleted =
                // false; with no bounds it reads PatientId = id And Measurements.IsDeleted =
                // false. Rows come oldest first, by day text and then time of day.
                string selectCommand = "select TimeValue(Measurements.MeasurementTime) as MeasurementTime, Measurements.*, DeviceClassDurationSettings.Duration FROM (Measurements LEFT JOIN DeviceClassDurationSettings ON Measurements.DeviceClassDurationSettingId = DeviceClassDurationSettings.DeviceClassDurationSettingId) where " +
                    " Measurements.PatientId = " + patientId + " And " + sqlQuery + " Measurements.IsDeleted = false order by Format(MeasurementDate,'yyyyMMdd'), TimeValue(MeasurementTime)";

                DataTable returnDataTable = connectionClass.ExecuteQuery(selectCommand).Tables[0];

                // Each row also calls GetCommentWithMedication and
                // GetAssociatedMeasurementMedication with its id and Source, so those lookups run
                // once per reading in range. The associated medication list is placed in
                // MeasurementMedicationRefToInsert, Duration is copied, and CheckAll starts false.
                var measurements = returnDataTable.AsEnumerable().Select(data => new Measurements
                {
                    MeasurementID = data.Field<int>("MeasurementID"),
                    PatientId = data.Field<int>("PatientId"),
                    Systolic = data.Field<int?>("Systolic"),
                    Diastolic = data.Field<int?>("Diastolic"),
                    Pulse = data.Field<int?>("Pulse"),
                    HeartRhythmDisturbance = data.Field<bool?>("HeartRhythmDisorder"),
                    RestIndicator = data.Field<bool?>("RestingIndicator"),
                    MeasurementDate = new DateTime(data.Field<DateTime?>("MeasurementDate").Value.Date.Add(data.Field<DateTime?>("MeasurementTime").Value.TimeOfDay).Ticks),
                    MeasurementTime = data.Field<DateTime?>("MeasurementTime"),
                    Revision = data.Field<int>("Revision"),
                    Comment = data.Field<string>("Comment"),
                    IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                    StressLevel = data.Field<double?>("StressLevel"),
                    DeviceId = data.Field<int?>("DeviceId"),
                    IsAddedManually = data.Field<bool>("IsAddedManually"),
                    IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                    RevisionCount = data.Field<int>("RevisionCount"),
                    GlobalTime = data.Field<DateTime?>("GlobalTime"),
                    //// Calculate Regular MAD Value for SYS and Dia
                    MAD = GeneralMethods.CalculateMADValue(data.Field<int?>("Systolic").Value, data.Field<int?>("Diastolic").Value),
                    CheckAll = false,
                    // Gets the comment with the medication
                    CommentWithMedication = GeneralMethods.GetCommentWithMedication(data.Field<int>("MeasurementID"), data.Field<string>("Comment")),
                    Duration = data.Field<string>("Duration"),
                    Source = data.Field<string>("Source"),
                    MeasurementMedicationRefToInsert = GeneralMethods.GetAssociatedMeasurementMedication(data.Field<int>("MeasurementID"), data.Field<string>("Source"))
                }).ToList();

                foreach (Measurements item in measurements)
                {
                    if (!string.IsNullOrEmpty(item.Duration))
                        item.TimePeriod = (TimePeriod)Enum.Parse(typeof(TimePeriod), item.Duration, true);
                }

                return measurements;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// this method would get the average data for a patient
        /// </summary>
        /// <param name="patientId">patient Id</param>
        /// <returns>measurement list</returns>
        public List<Measurements> GenerateAverageData(int patientId)
        {
            try
            {
                ConnectionClass connectionClass;
                connectionClass = new ConnectionClass();
                // Averages systolic, diastolic and pulse over the live readings that share a
                // patient and a stored MeasurementDate value; for example readings of 120, 130 and
                // 140 systolic with that date give AvgSystolic 130. Grouping is on the stored
                // value itself, not on a formatted day, and each average is read as a double.
                string selectCommand = "select PatientId,MeasurementDate,AVG(Systolic) AS AvgSystolic,AVG(Diastolic) AS AvgDiastolic,AVG(Pulse) AS AvgPulse from Measurements " +
                  " where PatientId = " + patientId + " And IsDeleted = false " +
                  " group by PatientId,MeasurementDate";

                DataTable returnDataTable = connectionClass.ExecuteQuery(selectCommand).Tables[0];
                return returnDataTable.AsEnumerable().Select(data => new Measurements
                {
                    PatientId = data.Field<int>("PatientId"),
                    MeasurementDate = data.Field<DateTime?>("MeasurementDate"),
                    AvgSystolic = data.Field<double>("AvgSystolic"),
                    AvgDiastolic = data.Field<double>("AvgDiastolic"),
                    AvgPulse = data.Field<double>("AvgPulse")
                }).ToList();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// this method would to get the tooltip data for the BP chart
        /// </summary>
        /// <param name="patientId">patient Id</param>
        /// <param name="measurmentDate">measurement date</param>
        /// <param name="timePeriod">time period</param>
        /// <returns>measurement list</returns>
        public List<Measurements> GetChartTooltipData(int patientId, DateTime measurmentDate, TimePeriod timePeriod)
        {
            try
            {
                ConnectionClass connectionClass;
                connectionClass = new ConnectionClass();
                // Returns the live readings of one calendar day, matched as yyyyMMdd text, oldest
                // first by date and then time.
                string selectCommand = "select TimeValue(Measurements.MeasurementTime) as MeasurementTime, Measurements.*, DeviceClassDurationSettings.Duration FROM (Measurements LEFT JOIN DeviceClassDurationSettings ON Measurements.DeviceClassDurationSettingId = DeviceClassDurationSettings.DeviceClassDurationSettingId) where Measurements.PatientId = "
                     + patientId + " And Format(MeasurementDate,'yyyyMMdd') = '" + measurmentDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' And " +
                      "  Measurements.IsDeleted = false order by MeasurementDate, MeasurementTime";
                DataTable returnDataTable = connectionClass.ExecuteQuery(selectCommand).Tables[0];
                // Comment is replaced by the text GetCommentWithMedication returns for the row,
                // and GlobalTime is read as a non-nullable DateTime, so a row without GlobalTime
                // makes the cast throw and the call return null.
                var measurements = returnDataTable.AsEnumerable().Select(data => new Measurements
                {
                    MeasurementID = data.Field<int>("MeasurementId"),
                    Diastolic = data.Field<int?>("Diastolic"),
                    Systolic = data.Field<int?>("Systolic"),
                    Pulse = data.Field<int?>("Pulse"),
                    HeartRhythmDisturbance = data.Field<bool?>("HeartRhythmDisorder"),
                    RestIndicator = data.Field<bool?>("RestingIndicator"),
                    MeasurementTime = data.Field<DateTime?>("MeasurementTime"),
                    IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                    Comment = GeneralMethods.GetCommentWithMedication(data.Field<int>("MeasurementId"), data.Field<string>("Comment")),
                    IsAddedManually = data.Field<bool>("IsAddedManually"),
                    IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                    RevisionCount = data.Field<int>("RevisionCount"),
                    GlobalTime = data.Field<DateTime>("GlobalTime"),
                    DeviceId = data.Field<int?>("DeviceId"),
                    Duration = data.Field<string>("Duration"),
                }).ToList();

                foreach (Measurements item in measurements)
                {
                    if (!string.IsNullOrEmpty(item.Duration))
                        item.TimePeriod = (TimePeriod)Enum.Parse(typeof(TimePeriod), item.Duration, true);
                }

                return measurements;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }


        /// <summary>
        /// this method would get the measurement dates for a patient
        /// </summary>
        /// <param name="patientId">patient Id</param>
        /// <param name="includeInGraph">include the values in the chart or not</param>
        /// <returns>measurement list</returns>
        public List<DateTime> SelectMeasurementDatesByPatientId(int patientId, bool includeInGraph)
        {
            try
            {
                ConnectionClass connectionClass;
                connectionClass = new ConnectionClass();
                string selectCommand = string.Empty;

                // With includeInGraph, only readings flagged for the chart and dated no later than
                // today, compared as yyyyMMdd text, are used; without it every live reading
                // counts. In both cases each distinct stored MeasurementDate appears once, newest
                // first.
                if (includeInGraph)
                {
                    selectCommand = "select distinct MeasurementDate from Measurements where PatientId = " + patientId + " And IsDeleted = false And IncludeInGraph = true AND Format(MeasurementDate,'yyyyMMdd') <= '" + DateTime.Now.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'  order by MeasurementDate desc";
                }
                else
                {
                    selectCommand = "select distinct MeasurementDate from Measurements where PatientId = " + patientId + " And IsDeleted = false order by MeasurementDate desc";
                }

                DataTable returnDataTable = connectionClass.ExecuteQuery(selectCommand).Tables[0];
                // The assignment inside Select yields the assigned value, so each row produces
                // just its nullable date and the temporary Measurements object is dropped.
                List<DateTime?> nullableDateTime = returnDataTable.AsEnumerable().Select(data => new Measurements().MeasurementDate = data.Field<DateTime?>("MeasurementDate")).ToList();

                List<DateTime> dateTime = new List<DateTime>();
                // A NULL MeasurementDate makes .Value throw, which ends in the catch with a null
                // result.
                foreach (DateTime? date in nullableDateTime)
                    dateTime.Add(date.Value);

                return dateTime;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// this method would get the last measurement for a patient
        /// </summary>
        /// <param name="patientId">patient Id</param>
        /// <returns>measurement list</returns>
        public Measurements SelectLastMeasurementsByPatientId(int patientId)
        {
            try
            {
                ConnectionClass connectionClass;
                connectionClass = new ConnectionClass();
                // All live readings of the patient are read newest first and only the first is
                // kept, so the result is the latest by date and then time, or null when none
                // exist. MeasurementDate is kept as stored here rather than rebuilt with the time
                // of day.
                string selectCommand = "SELECT TimeValue(Measurements.MeasurementTime) as MeasurementTime, Measurements.*, DeviceClassDurationSettings.Duration FROM (Measurements Left JOIN DeviceClassDurationSettings" +
                    " ON Measurements.DeviceClassDurationSettingId = DeviceClassDurationSettings.DeviceClassDurationSettingId) where Measurements.IsDeleted = false  and Measurements.PatientId = " + patientId + " order by Measurements.MeasurementDate desc, Measurements.MeasurementTime desc";

                DataTable returnDataTable = connectionClass.ExecuteQuery(selectCommand).Tables[0];
                Measurements measurements = returnDataTable.AsEnumerable().Select(data => new Measurements
                {
                    MeasurementID = data.Field<int>("MeasurementID"),
                    PatientId = data.Field<int>("PatientId"),
                    Systolic = data.Field<int?>("Systolic"),
                    Diastolic = data.Field<int?>("Diastolic"),
                    Pulse = data.Field<int?>("Pulse"),
                    HeartRhythmDisturbance = data.Field<bool?>("HeartRhythmDisorder"),
                    RestIndicator = data.Field<bool?>("RestingIndicator"),
                    MeasurementDate = data.Field<DateTime?>("MeasurementDate"),
                    MeasurementTime = data.Field<DateTime?>("MeasurementTime"),
                    CreatedDate = data.Field<DateTime?>("CreatedDate"),
                    UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                    DeletedDate = data.Field<DateTime?>("DeletedDate"),
                    Revision = data.Field<int>("Revision"),
                    Comment = data.Field<string>("Comment"),
                    IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                    IsDeleted = data.Field<bool>("IsDeleted"),
                    ImageForWHO = HelperMethods.GetWHOSpecificationImage(data.Field<int?>("Systolic"), data.Field<int?>("Diastolic")),
                    StressLevel = data.Field<double?>("StressLevel"),
                    IsAddedManually = data.Field<bool>("IsAddedManually"),
                    DeviceId = data.Field<int?>("DeviceId"),
                    IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                    RevisionCount = data.Field<int>("RevisionCount"),
                    GlobalTime = data.Field<DateTime?>("GlobalTime"),
                    Duration = data.Field<string>("Duration"),
                }).FirstOrDefault();

                if (measurements != null)
                {
                    // TimePeriod is set only when Duration is present; the LEFT JOIN leaves
                    // Duration empty for readings without a setting.
                    if (!string.IsNullOrEmpty(measurements.Duration))
                    {
                        measurements.TimePeriod = (TimePeriod)Enum.Parse(typeof(TimePeriod), measurements.Duration, true);
                    }
                }

                return measurements;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }


        /// <summary>
        /// method to synchronize the records form database
        /// </summary>
        /// <param name="patientId">passing patient id</param>
        /// <returns>list of measurements</returns>
        public List<Measurements> SelectMeasurementsforsynchronization(int patientId)
        {

            // The duration settings and the blood-pressure device list are loaded before the try
            // block, so a failure there reaches the caller instead of being logged.
            UserRepository userRepository = new UserRepository();

            List<DeviceClassDurationSettings> deviceDurationList = new List<DeviceClassDurationSettings>();
            deviceDurationList = userRepository.GetDurationnameforBPandGlucoseMeasurements(patientId);
            List<Devices> devicesList = userRepository.GetAllDevices().Where(t => t.DeviceClassId == (int)DeviceClassName.BloodPressureMonitor && t.DeviceClassId != null).ToList();

            try
            {
                // Declare variables
                ConnectionClass connectionClass;
                string selectCommand;
                DataTable dt;

                connectionClass = new ConnectionClass();
                // Reads Measurements_History for the patient with no IsDeleted filter, so deleted
                // entries come back too, each with its IsDeleted flag.
                selectCommand = "SELECT * FROM Measurements_History where PatientId= " + patientId;
                dt = connectionClass.ExecuteQuery(selectCommand).Tables[0];

                // Store records into list
                List<Measurements> measurements = dt.AsEnumerable()
                                .Select(data => new Measurements
                                {
                                    MeasurementID = data.Field<int>("MeasurementID"),
                                    PatientId = data.Field<int>("PatientId"),
                                    Systolic = data.Field<int?>("Systolic"),
                                    Diastolic = data.Field<int?>("Diastolic"),
                                    Pulse = data.Field<int?>("Pulse"),
                                    HeartRhythmDisturbance = data.Field<bool?>("HeartRhythmDisorder"),
                                    RestIndicator = data.Field<bool?>("RestingIndicator"),
                                    MeasurementDate = new DateTime(data.Field<DateTime?>("MeasurementDate").Value.Date.Add(data.Field<DateTime?>("MeasurementTime").Value.TimeOfDay).Ticks),
                                    MeasurementTime = data.Field<DateTime?>("MeasurementTime"),
                                    MeasurementTimeWithDate = data.Field<DateTime?>("MeasurementTime"),
                                    Revision = data.Field<int>("Revision"),
                                    Comment = data.Field<string>("Comment"),
                                    IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                                    IsDeleted = data.Field<bool>("IsDeleted"),
                                    IsAddedManually = data.Field<bool>("IsAddedManually"),
                                    CreatedDate = data.Field<DateTime?>("CreatedDate"),
                                    DeviceId = data.Field<int?>("DeviceId"),
                                    DeviceClassDurationSettingId = data.Field<int?>("DeviceClassDurationSettingId").ConvertToInt(),
                                    IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                                    GlobalTime = data.Field<DateTime?>("GlobalTime"),
                                    IsNewRecord = data.Field<bool>("IsNewRecord"),
                                    Source = data.Field<string>("Source"),
                                }).ToList();

                // Rows were mapped with MeasurementDate rebuilt as date plus time of day and
                // MeasurementTimeWithDate holding the raw time column; the sync insert reads
                // MeasurementTimeWithDate both for its duplicate check and for the stored time.
                foreach (var item in measurements)
                {
                    item.DeviceDuration = deviceDurationList.Where(t => t.DeviceClassDurationSettingID == item.DeviceClassDurationSettingId).Select(b => b.Duration).FirstOrDefault();

                    // Same Morning/Evening mapping as the single-record select, so outgoing rows carry
                    // a duration label instead of a local id.
                    if (item.DeviceDuration != TimePeriod.Morning.ToString() && item.DeviceDuration != TimePeriod.Evening.ToString())
                        item.DeviceDuration = TimePeriod.RESTOFTHEDAY.ToString();

                    // A DeviceId that names no blood-pressure monitor leaves DeviceName null, and
                    // the receiving side then keeps whatever DeviceId the record carries.
                    item.DeviceName = devicesList.Where(t => t.DeviceId == item.DeviceId).Select(t => t.DeviceName).FirstOrDefault();
                }

                return measurements;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }


        /// <summary>
        /// method to insert records from bp device 
        /// </summary>
        /// <param name="bpData"> list of synchronized records</param>
        /// <returns>returns list of integer value to check for success or failure status</returns>
        public List<int> InsertUpdateSyncResponceforbp(List<Measurements> bpData)
        {
            // add record to table
            List<int> status = new List<int>();
            // Statements are collected in two lists and run only after every record has been
            // examined, inserts first and then updates, while older duplicates found along the way
            // are soft-deleted at once.
            List<string> insertCommand = new List<string>();
            List<string> updateCommand = new List<string>();

            UserRepository userRepository = new UserRepository();

            List<DeviceClassDurationSettings> deviceDurationList = new List<DeviceClassDurationSettings>();
            // Labels are resolved against the settings of
            // GeneralDeclaration.currentSelectedPatientId, and that same patient is used for the
            // Source lookup below.
            deviceDurationList = userRepository.GetDurationnameforBPandGlucoseMeasurements(GeneralDeclaration.currentSelectedPatientId);
            List<Devices> devicesList = userRepository.GetAllDevices().Where(t => t.DeviceClassId == (int)DeviceClassName.BloodPressureMonitor && t.DeviceClassId != null).ToList();

            // Device-specific labels are turned back into local ids. Only Morning and
            // Evening map to a duration setting; every other value stores 0. A DeviceName
            // that matches no device leaves DeviceId as 0 via FirstOrDefault.
            foreach (var item in bpData)
            {
                if (item.DeviceDuration == TimePeriod.Morning.ToString() || item.DeviceDuration == TimePeriod.Evening.ToString())
                    item.DeviceClassDurationSettingId = deviceDurationList.Where(t => t.Duration == item.DeviceDuration).Select(b => b.DeviceClassDurationSettingID).FirstOrDefault();
                else
                    item.DeviceClassDurationSettingId = 0;

                if (item.DeviceName != null)
                    item.DeviceId = devicesList.Where(t => t.DeviceName == item.DeviceName).Select(b => b.DeviceId).FirstOrDefault();
            }

            // check for duplicate record
            ConnectionClass connectionClass = new ConnectionClass();

            try
            {
                foreach (var data in bpData)
                {
                    connectionClass = new ConnectionClass();
                    // A record is first matched by Source within the current patient, with no
                    // IsDeleted filter, so a soft-deleted local copy with the same Source is
                    // updated rather than inserted again.
                    string command = "select * from Measurements where " +
                                     "Source = '" + data.Source.ToString().Replace("'", "''") + "' AND PatientID = " + GeneralDeclaration.currentSelectedPatientId;

                    DataTable dt = new DataTable();
                    dt = connectionClass.ExecuteQuery(command).Tables[0];

                    // No row has this Source, so the record is new here, but an identical live
                    // reading may already exist under a different Source.
                    if (dt == null || dt.Rows.Count == 0)
                    {
                        // to check measurements is exits or not
                        StringBuilder sbCommand = new StringBuilder();
                        string selectCommand = "";
                        DataTable returnDataTable = new DataTable();
                        // The content check matches on the record's own PatientId, the three
                        // values, the day as yyyyMMdd and the time as HH:mm:ss from
                        // MeasurementTimeWithDate; a null MeasurementDate is formatted from its
                        // default value instead of throwing.
                        selectCommand = "select * from Measurements where Patientid = " + data.PatientId + " And Systolic = " + data.Systolic.Value.ToString() + " And Diastolic = " + data.Diastolic.Value.ToString() +
                                                                   " And Pulse = " + data.Pulse.Value.ToString() + " And Format(MeasurementDate,'yyyyMMdd') = '" + data.MeasurementDate.GetValueOrDefault().ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) +
                                                   "' And Format(MeasurementTime,'hh:nn:ss') = '" + data.MeasurementTimeWithDate.Value.ToString("HH:mm:ss", GeneralDeclaration.UserMachineCultureInfo) + "' And Isdeleted = false";

                        returnDataTable = connectionClass.ExecuteQuery(selectCommand).Tables[0];


                        // When the local duplicate has an earlier GlobalTime it is soft-deleted
                        // through DeleteSelectedMeasurements, which also removes its medication
                        // references, with an UpdatedSource built from its own Source. If the
                        // local GlobalTime is equal or later, the incoming record is dropped and
                        // adds nothing to status.
                        if (returnDataTable != null && returnDataTable.Rows.Count > 0 && Convert.ToDateTime(returnDataTable.Rows[0]["GlobalTime"]) < data.GlobalTime)
                        {
                            List<Measurements> measurmentsList = new List<Measurements>();
                            measurmentsList.Add(new Measurements
                            {
                                MeasurementID = Convert.ToInt32(returnDataTable.Rows[0]["MeasurementId"]),
                                UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(),
                                GeneralDeclaration.currentPatientDetails.DeviceId, Convert.ToString(returnDataTable.Rows[0]["Source"])),
                            });

                            DeleteSelectedMeasurements(measurmentsList);
                        }

                        // The record is queued for insert when there is no duplicate or the
                        // duplicate was just deleted; the GlobalTime test repeats the one above.
                        if (returnDataTable == null || returnDataTable.Rows.Count == 0 || (Convert.ToDateTime(returnDataTable.Rows[0]["GlobalTime"]) < data.GlobalTime))
                        {
                            // Unlike the local inserts, this one writes the sender's CreatedDate,
                            // UpdatedDate, DeletedDate, Revision, RevisionCount, IsDeleted,
                            // IsNewRecord, Source, UpdatedSource and GlobalTime, so the row keeps
                            // the sender's stamps.
                            sbCommand.Append("Insert Into Measurements (PatientId,Systolic,Diastolic,Pulse,HeartRhythmDisorder,RestingIndicator,MeasurementDate,MeasurementTime,Comment,IncludeInGraph,StressLevel,IsAddedManually,IsUpdatedManually,DeviceId,DeviceClassDurationSettingId,CreatedDate,UpdatedDate,DeletedDate,Revision,RevisionCount,IsDeleted,IsNewRecord,[Source],[UpdatedSource],GlobalTime) values(");
                            sbCommand.Append(data.PatientId + ",");
                            sbCommand.Append(data.Systolic.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + ",");
                            sbCommand.Append(data.Diastolic.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + ",");
                            sbCommand.Append(data.Pulse.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + ",");
                            if (data.HeartRhythmDisturbance.HasValue)
                            {
                                sbCommand.Append(data.HeartRhythmDisturbance + ",");
                            }
                            else
                            {
                                sbCommand.Append("NULL,");
                            }

                            if (data.RestIndicator.HasValue)
                            {
                                sbCommand.Append(data.RestIndicator + ",");
                            }
                            else
                            {
                                sbCommand.Append("NULL,");
                            }

                            sbCommand.Append("'" + data.MeasurementDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            // The stored time comes from MeasurementTimeWithDate, or its default
                            // when null, not from MeasurementTime.
                            sbCommand.Append("'" + data.MeasurementTimeWithDate.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            //// Replace with double single quotes
                            if (data.Comment == null)
                                sbCommand.Append("'',");
                            else
                                sbCommand.Append("'" + Convert.ToString(data.Comment).Replace("'", "''") + "',");
                            sbCommand.Append(data.IncludeInGraph + ",");                                       //// IncludeInGraph
                            if (data.StressLevel.HasValue)
                            {
                                sbCommand.Append(data.StressLevel + ",");                                      //// StressLevel
                            }
                            else
                            {
                                sbCommand.Append("NULL,");
                            }
                            sbCommand.Append(data.IsAddedManually + ",");                                      //// IsAddedManually  
                            sbCommand.Append(data.IsUpdatedManually + ",");                                    //// IsUpdatedManually  
                            //// DeviceId
                            if (data.DeviceId == null)
                                sbCommand.Append("0,");
                            else
                                sbCommand.Append(data.DeviceId + ",");

                            sbCommand.Append(data.DeviceClassDurationSettingId + ",");                         //// DeviceClassDurationSettingId 
                            // CreatedDate and GlobalTime are read with .Value, so a record missing
                            // either throws and ends the whole run with -1 appended to status,
                            // before any collected statement has run; duplicates already
                            // soft-deleted stay deleted.
                            sbCommand.Append("'" + data.CreatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");  //// Created date

                            if (data.UpdatedDate == null)
                                sbCommand.Append("Null,");
                            else
                                sbCommand.Append("'" + data.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");

                            if (data.DeletedDate == null)
                                sbCommand.Append("NULL,");
                            else
                                sbCommand.Append("'" + data.DeletedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");

                            sbCommand.Append(data.Revision.ToString() + ", ");
                            sbCommand.Append(data.RevisionCount.ToString() + ", ");
                            sbCommand.Append(data.IsDeleted + ",");
                            sbCommand.Append(data.IsNewRecord + ",");
                            sbCommand.Append("'" + data.Source.Replace("'", "''") + "',");
                            sbCommand.Append("'" + (data.UpdatedSource ?? string.Empty).Replace("'", "''") + "',");
                            sbCommand.Append("'" + data.GlobalTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "')");
                            insertCommand.Add(sbCommand.ToString());
                            // A 1 is added to status per queued insert or update, so status counts
                            // queued statements rather than rows the statements later change.
                            status.Add(1);
                        }
                    }
                    else
                    {
                        // A row with this Source exists: it is overwritten only when its
                        // GlobalTime is earlier than the record's, otherwise nothing is queued for
                        // this record.
                        StringBuilder sbCommand = new StringBuilder();
                        if (Convert.ToDateTime(dt.Rows[0]["GlobalTime"]) < data.GlobalTime)
                        {
                            sbCommand.Append("Update Measurements set Comment = ");
                            if (data.Comment == null)
                                sbCommand.Append("'',");
                            else
                                sbCommand.Append("'" + Convert.ToString(data.Comment).Replace("'", "''") + "',");
                            sbCommand.Append("Systolic = " + data.Systolic + ",");
                            sbCommand.Append("Diastolic = " + data.Diastolic + ",");
                            sbCommand.Append("Pulse = " + data.Pulse + ",");
                            if (data.HeartRhythmDisturbance.HasValue)
                            {
                                sbCommand.Append("HeartRhythmDisorder = " + data.HeartRhythmDisturbance + ",");
                            }
                            else
                            {
                                sbCommand.Append("HeartRhythmDisorder = NULL,");
                            }

                            if (data.RestIndicator.HasValue)
                            {
                                sbCommand.Append("RestingIndicator = " + data.RestIndicator + ",");
                            }
                            else
                            {
                                sbCommand.Append("RestingIndicator = NULL,");
                            }

                            sbCommand.Append("MeasurementDate = '" + data.MeasurementDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            sbCommand.Append("MeasurementTime = '" + data.MeasurementTimeWithDate.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            sbCommand.Append("IncludeInGraph = " + data.IncludeInGraph + ",");
                            sbCommand.Append("Revision = " + data.Revision + ",");
                            sbCommand.Append("RevisionCount = " + data.RevisionCount + ",");
                            sbCommand.Append("GlobalTime = '" + data.GlobalTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            if (data.StressLevel.HasValue)
                            {
                                sbCommand.Append("StressLevel = " + data.StressLevel.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + ",");
                            }
                            else
                            {
                                sbCommand.Append("StressLevel = NULL,");
                            }
                            sbCommand.Append("IsAddedManually = " + data.IsAddedManually + ",");
                            sbCommand.Append("IsUpdatedManually = " + data.IsUpdatedManually + ",");
                            //// DeviceId
                            if (data.DeviceId == null)
                                sbCommand.Append("DeviceId = 0,");
                            else
                                sbCommand.Append("DeviceId = " + data.DeviceId + ",");

                            sbCommand.Append("DeviceClassDurationSettingId = " + data.DeviceClassDurationSettingId + ",");
                            if (data.DeletedDate == null)
                                sbCommand.Append("DeletedDate = Null,");
                            else
                                sbCommand.Append("DeletedDate ='" + data.DeletedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");

                            sbCommand.Append(" IsDeleted = " + data.IsDeleted + ",");
                            // IsNewRecord is set to false on update, while the insert copies it
                            // from the record.
                            sbCommand.Append(" IsNewRecord = false,");
                            sbCommand.Append(" CreatedDate = '" + data.CreatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");

                            if (data.UpdatedDate == null)
                                sbCommand.Append("UpdatedDate = Null");
                            else
                                sbCommand.Append(" UpdatedDate = '" + data.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "'");

                            // The UPDATE is keyed by Source alone, without the patient filter used
                            // when the row was found.
                            sbCommand.Append(" where Source = '" + data.Source.ToString().Replace("'", "''") + "'");
                            status.Add(1);
                            updateCommand.Add(sbCommand.ToString());
                        }
                    }
                }

                //// Insert Data
                connectionClass.ExecuteNonQueryList(insertCommand);
                // Updates run after all inserts, and their results are neither checked nor added
                // to status.
                connectionClass.ExecuteNonQueryList(updateCommand);
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // The list can then hold both the 1 entries added before the failure and this -1.
                status.Add(-1);
            }
            return status;
        }

        /// <summary>
        /// this method would queue the measurement for synchronization
        /// </summary>
        /// <param name="measurements">measurement object</param>
        public void InsertMeasurementHistory(Measurements measurements)
        {
            // A null argument, which the selects return when a row is missing or a read fails, is
            // ignored and nothing is queued.
            if (measurements != null)
            {
                // The whole Measurements object, including DeviceDuration and DeviceName when set,
                // is serialized to JSON into RecordData under the Measurements table name, with
                // the patient id as UserId.
                SynchronizationQueue synchronizationQueue = new SynchronizationQueue
                {
                    TableName = MedicationTableList.Measurements.ToString(),
                    UserId = measurements.PatientId,
                    RecordData = JsonConvert.SerializeObject(measurements)
                };

                CommonRepository.InsertSynchronizationQueue(synchronizationQueue);
            }
        }
    }
}
