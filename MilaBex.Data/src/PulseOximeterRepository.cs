/*
 * Reads and writes pulse oximeter measurements in the POMeasurements table. Each method builds SQL
 * text, runs it through a new ConnectionClass and copies each returned DataTable row, field by
 * field, into a PulseOximeter. Manual insert and update first compare the record against rows with
 * the same patient and averages to find overlapping time ranges, then write. After a successful
 * write they re-read the stored row and queue it as JSON for synchronization, unless
 * GeneralDeclaration.IsSynchronization is set. The sync import matches incoming records by Source,
 * builds insert and update statements and runs them as two batches after the loop. Deletes set
 * IsDeleted and remove linked medication references; apart from the two InsertPOMeasurementHistory
 * overloads, every public method logs exceptions and returns a failure value instead of throwing.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;

#endregion

namespace MilaBex.Data
{
    /// <summary>
    /// None of the methods read or write instance state: each creates its own ConnectionClass
    /// locally, so instances can be created per call without setup.
    /// </summary>
    public class PulseOximeterRepository
    {
        #region Private Variables
        private ConnectionClass oConnectionClass;

        #endregion

        #region Select methods
        /// <summary>
        /// Selects the pulse oximeter.
        /// </summary>
        /// <param name="id">The measurement id.</param>
        /// <returns></returns>
        public List<PulseOximeter> SelectPulseOximeter(int id)
        {
            try
            {
                ConnectionClass oConnectionClass = new ConnectionClass();
                // The id is an int, so it is written into the SQL as plain digits. The query has
                // no IsDeleted filter, so a soft-deleted row is returned as well.
                string sSql = "select * from POMeasurements WHERE POMeasurementId = " + id;
                DataTable dt = oConnectionClass.ExecuteQuery(sSql).Tables[0];
                // Each row becomes one PulseOximeter. No rows gives an empty list, while a failure
                // gives null from the catch below.
                return (from data in dt.AsEnumerable()
                          select new PulseOximeter()
                          {
                              // Field<T> with a non-nullable type throws when the column holds a
                              // database null, and that lands in the catch. Only UpdatedDate and
                              // DeletedDate are read as nullable. The string columns simply come
                              // back as null.
                              POMeasurementId = data.Field<int>("POMeasurementId"),
                              PatientId = data.Field<int>("PatientId"),
                              StartDate = data.Field<DateTime>("StartDate"),
                              StartTime = data.Field<DateTime>("StartTime"),
                              EndDate = data.Field<DateTime>("EndDate"),
                              EndTime = data.Field<DateTime>("EndTime"),
                              PulseMaxVal = data.Field<int>("PulseMaxVal"),
                              PulseMinVal = data.Field<int>("PulseMinVal"),
                              PulseAvgVal = data.Field<int>("PulseAvgVal"),
                              SPO2MaxVal = data.Field<int>("SPO2MaxVal"),
                              SPO2MinVal = data.Field<int>("SPO2MinVal"),
                              SPO2AvgVal = data.Field<int>("SPO2AvgVal"),
                              Duration = data.Field<int>("Duration"),
                              Comment = data.Field<string>("Comment"),
                              IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                              IsAddedManually = data.Field<bool>("IsAddedManually"),
                              IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                              DeviceId = data.Field<int>("DeviceId"),
                              CreatedDate = data.Field<DateTime>("CreatedDate"),
                              UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                              Revision = data.Field<int>("Revision"),
                              DeletedDate = data.Field<DateTime?>("DeletedDate"),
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
                // Any failure is logged and turned into null, including a missing table, a missing
                // column or a null in a non-nullable field. Callers must therefore treat null as
                // an error and an empty list as no match.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }


        /// <summary>
        /// Returns the distinct start dates of a patient's non-deleted measurements, newest first.
        /// With includeInGraph, only rows flagged for the graph whose start day is today or earlier
        /// are kept. Returns null on failure.
        /// </summary>
        public List<DateTime> SelectPoMeasurementDatesByPatientId(int patientId, bool includeInGraph)
        {
            try
            {
                ConnectionClass oConnectionClass = new ConnectionClass();
                string sSql = string.Empty;
                if (includeInGraph)
                {
                    // Both sides are compared as yyyyMMdd text. Fixed-width, year-first digits
                    // sort in calendar order, so the string comparison acts as a day comparison
                    // and ignores the time of day. Today is computed from the local clock.
                    sSql =
                        string.Concat("select distinct StartDate from POMeasurements where PatientId = ", patientId,
                                      " And IsDeleted = false And IncludeInGraph = true AND Format(StartDate,'yyyyMMdd') <= '",
                                      DateTime.Now.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo),
                                      "'  order by StartDate desc");
                }
                else
                {
                    // Without the graph filter, future-dated rows and rows excluded from the graph
                    // are included too.
                    sSql = string.Concat("select distinct StartDate from POMeasurements where PatientId = ", patientId,
                                                   " And IsDeleted = false order by StartDate desc");
                }
                DataTable dt = oConnectionClass.ExecuteQuery(sSql).Tables[0];
                // The select yields the value of the assignment, not the PulseOximeter. The
                // throwaway object is discarded, and each list item carries the date read from
                // StartDate.
                var sr = (from data in dt.AsEnumerable()
                          select new PulseOximeter().MeasurementDate = data.Field<DateTime>("StartDate")).ToList();

                var dateList = new List<DateTime>();
                foreach (var dDate in sr)
                {
                    // Value cannot be missing here, because every item was produced from a
                    // non-nullable Field<DateTime> read. A null StartDate would already have
                    // thrown above.
                    dateList.Add(dDate.Value);
                }
                return dateList;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// Finds the candidates for the overlap check used by the manual and sync writes:
        /// non-deleted rows of the same patient with equal PulseAvgVal and SPO2AvgVal. Times are
        /// not compared in SQL; the callers filter these rows by time range afterwards.
        /// </summary>
        public List<PulseOximeter> SelectPulseOximeterFromValue(PulseOximeter poMeasurement)
        {
            try
            {
                ConnectionClass oConnectionClass = new ConnectionClass();
                // All three values are ints, so they enter the SQL as digits. A record whose
                // averages differ by even one from a stored row never becomes a candidate,
                // whatever its times.
                string sSql = "select * from POMeasurements where Patientid = " + poMeasurement.PatientId +
                              " And PulseAvgVal=" + poMeasurement.PulseAvgVal + " AND SPO2AvgVal = "
                              + poMeasurement.SPO2AvgVal + " And IsDeleted = False";
                DataTable dt = oConnectionClass.ExecuteQuery(sSql).Tables[0];
                return (from data in dt.AsEnumerable()
                          select new PulseOximeter()
                          {
                              POMeasurementId = data.Field<int>("POMeasurementId"),
                              PatientId = data.Field<int>("PatientId"),
                              StartDate = data.Field<DateTime>("StartDate"),
                              StartTime = data.Field<DateTime>("StartTime"),
                              EndDate = data.Field<DateTime>("EndDate"),
                              EndTime = data.Field<DateTime>("EndTime"),
                              PulseMaxVal = data.Field<int>("PulseMaxVal"),
                              PulseMinVal = data.Field<int>("PulseMinVal"),
                              PulseAvgVal = data.Field<int>("PulseAvgVal"),
                              SPO2MaxVal = data.Field<int>("SPO2MaxVal"),
                              SPO2MinVal = data.Field<int>("SPO2MinVal"),
                              SPO2AvgVal = data.Field<int>("SPO2AvgVal"),
                              Duration = data.Field<int>("Duration"),
                              Comment = data.Field<string>("Comment"),
                              IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                              IsAddedManually = data.Field<bool>("IsAddedManually"),
                              IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                              DeviceId = data.Field<int>("DeviceId"),
                              CreatedDate = data.Field<DateTime>("CreatedDate"),
                              UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                              Revision = data.Field<int>("Revision"),
                              DeletedDate = data.Field<DateTime?>("DeletedDate"),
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
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }
        #endregion

		#region SelectPulseOximeterBySource
		/// <summary>
		/// Returns the first row whose Source equals the given text, or null when none matches or
		/// the query fails. Deleted rows are not excluded, and with several matches the query sets
		/// no order.
		/// </summary>
		public PulseOximeter SelectMeasurementsBySource(string source)
		{
			try
			{
				ConnectionClass oConnectionClass = new ConnectionClass();
				// EscapeSql doubles any single quote in the value, so a quote inside source stays
				// part of the literal instead of ending it.
				string sSql = "Select * from POMeasurements WHERE Source = '" + EscapeSql(source) + "'";
				DataTable dt = oConnectionClass.ExecuteQuery(sSql).Tables[0];
				return (from data in dt.AsEnumerable()
						  select new PulseOximeter()
                          {
                              POMeasurementId = data.Field<int>("POMeasurementId"),
                              PatientId = data.Field<int>("PatientId"),
                              StartDate = data.Field<DateTime>("StartDate"),
                              StartTime = data.Field<DateTime>("StartTime"),
                              EndDate = data.Field<DateTime>("EndDate"),
                              EndTime = data.Field<DateTime>("EndTime"),
                              PulseMaxVal = data.Field<int>("PulseMaxVal"),
                              PulseMinVal = data.Field<int>("PulseMinVal"),
                              PulseAvgVal = data.Field<int>("PulseAvgVal"),
                              SPO2MaxVal = data.Field<int>("SPO2MaxVal"),
                              SPO2MinVal = data.Field<int>("SPO2MinVal"),
                              SPO2AvgVal = data.Field<int>("SPO2AvgVal"),
                              Duration = data.Field<int>("Duration"),
                              Comment = data.Field<string>("Comment"),
                              IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                              IsAddedManually = data.Field<bool>("IsAddedManually"),
                              IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                              DeviceId = data.Field<int>("DeviceId"),
                              CreatedDate = data.Field<DateTime>("CreatedDate"),
                              UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                              Revision = data.Field<int>("Revision"),
                              DeletedDate = data.Field<DateTime?>("DeletedDate"),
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
		#endregion
       
        #region InsertPulseOximeterManual
        /// <summary>
        /// Inserts the pulse oximeter manual.
        /// </summary>
        /// <param name="pomeasurements">The pomeasurements.</param>
        /// <param name="insertMedicine">if set to <c>true</c> [insert medicine].</param>
        /// <returns></returns>
        public string InsertPulseOximeterManual(PulseOximeter pomeasurements, bool insertMedicine = false)
        {
            // Counts the rows written by the single INSERT. It is also what the method returns, as
            // text, when no duplicate is found.
            int iRowAffected = 0;
            try
            {
                ConnectionClass oConnectionClass = new ConnectionClass();
                // The caller's object is changed in place: CreatedDate is overwritten with the
                // local time of this call, whatever was passed in.
                pomeasurements.CreatedDate = System.DateTime.Now;
                StringBuilder sbQuery = new StringBuilder();
                string columnName = "";

                System.Data.DataTable dtPatients = new System.Data.DataTable();
                // Rebuilds StartTime from the calendar day of StartDate and the clock time of
                // StartTime. For example, a StartDate on day D and a StartTime holding
                // 08:15:30.250 on any day give day D at 08:15:30. Milliseconds are dropped, and
                // the caller's object keeps the combined value.
                pomeasurements.StartTime = new DateTime(
                    pomeasurements.StartDate.Year,
                    pomeasurements.StartDate.Month,
                    pomeasurements.StartDate.Day,
                    pomeasurements.StartTime.Hour,
                    pomeasurements.StartTime.Minute,
                    pomeasurements.StartTime.Second);

                // Does the same for the end, taking the day from EndDate. The overlap test below
                // needs both ends to be full date-times to compare correctly.
                pomeasurements.EndTime = new DateTime(
                    pomeasurements.EndDate.Year,
                    pomeasurements.EndDate.Month,
                    pomeasurements.EndDate.Day,
                    pomeasurements.EndTime.Hour,
                    pomeasurements.EndTime.Minute,
                    pomeasurements.EndTime.Second);

                // A null result means the lookup itself failed and was logged. The check below
                // then treats it like having no candidates, and the insert goes ahead.
                List<PulseOximeter> sr = SelectPulseOximeterFromValue(pomeasurements);

                if (sr != null && sr.Count > 0)
                {
                    // Operator precedence makes this four inclusive range tests joined by or.
                    // Touching ranges count: a stored 08:00–08:30 and a new 08:30–09:00 on the
                    // same day match, because the new StartTime equals the stored EndTime. Only
                    // the count of matches is used, so empty objects are selected.
                    var lst = (from d in sr.Where(d => (
                        pomeasurements.StartTime >= d.StartTime && pomeasurements.StartTime <= d.EndTime ||
                         pomeasurements.EndTime >= d.StartTime && pomeasurements.EndTime <= d.EndTime || d.StartTime >= pomeasurements.StartTime && d.StartTime <= pomeasurements.StartTime || d.EndTime >= pomeasurements.StartTime && d.EndTime <= pomeasurements.EndTime))
                               select new PulseOximeter()).ToList();
                    if (lst.Count > 0)
                    {
                        // Nothing is written in this case. The outcome is reported only through
                        // this text, so callers tell a duplicate from a row count or an error by
                        // comparing strings.
                        return "Duplicate record found.";
                    }
                }

                // The values below must follow this column list in order, one value for each of
                // its 27 columns. POMeasurementId is left out so the database assigns it; the new
                // value is read back after the insert.
                sbQuery.Append("Insert into POMeasurements (PatientId,StartDate,StartTime,EndDate,EndTime,PulseMaxVal,PulseMinVal,PulseAvgVal,SPO2MaxVal,SPO2MinVal,SPO2AvgVal,Duration,Comment,IncludeInGraph,IsAddedManually,IsUpdatedManually,DeviceId,CreatedDate,UpdatedDate,DeletedDate,Revision,IsDeleted,GlobalTime,IsNewRecord,Source,UpdatedSource,DeviceClientRelationshipId)values(");
                // Append Column Detail.      
                sbQuery.Append(pomeasurements.PatientId + ",");
                // Dates are written as quoted text in the user's culture, so the database must
                // parse them in the same culture.
                sbQuery.Append("'" + pomeasurements.StartDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                // StartTime is written as the culture's short date followed by a 24-hour clock
                // time, so the database receives a full date-time text rather than a time alone.
                sbQuery.Append("'" + pomeasurements.StartDate.ToString("d", GeneralDeclaration.UserMachineCultureInfo) + " " +
                               pomeasurements.StartTime.ToString("HH:mm:ss", GeneralDeclaration.UserMachineCultureInfo) + "',");
                sbQuery.Append("'" + pomeasurements.EndDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sbQuery.Append("'" + pomeasurements.StartDate.ToString("d", GeneralDeclaration.UserMachineCultureInfo) + " " +
                               pomeasurements.EndTime.ToString("HH:mm:ss", GeneralDeclaration.UserMachineCultureInfo) + "',");
                sbQuery.Append(pomeasurements.PulseMaxVal + ",");
                sbQuery.Append(pomeasurements.PulseMinVal + ",");
                sbQuery.Append(pomeasurements.PulseAvgVal + ",");
                sbQuery.Append(pomeasurements.SPO2MaxVal + ",");
                sbQuery.Append(pomeasurements.SPO2MinVal + ",");
                sbQuery.Append(pomeasurements.SPO2AvgVal + ",");
                sbQuery.Append(pomeasurements.Duration + ",");
                // A null Comment becomes an empty literal, because concatenating a null string
                // adds nothing between the quotes.
                sbQuery.Append("'" + EscapeSql(pomeasurements.Comment) + "',");
                // The bools are appended through bool.ToString, giving True or False, so the
                // database must accept these words as boolean literals.
                sbQuery.Append(pomeasurements.IncludeInGraph + ",");
                sbQuery.Append(pomeasurements.IsAddedManually + ",");
                sbQuery.Append(pomeasurements.IsUpdatedManually + ",");
                sbQuery.Append(pomeasurements.DeviceId + ",");
                sbQuery.Append("'" + pomeasurements.CreatedDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                // UpdatedDate and DeletedDate always start out NULL on a manually added row,
                // whatever the passed object holds.
                sbQuery.Append("NULL,");
                sbQuery.Append("NULL,");
                sbQuery.Append(pomeasurements.Revision + ",");
                sbQuery.Append(pomeasurements.IsDeleted + ",");
                // GlobalTime is stamped with the current UTC time rather than taken from the
                // caller. The sync import compares this value when deciding which copy is newer.
                sbQuery.Append("'" + DateTime.UtcNow.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sbQuery.Append(pomeasurements.IsNewRecord + ",");
                sbQuery.Append("'" + EscapeSql(pomeasurements.Source) + "',");
                // UpdatedSource always starts as NULL on a new row.
                sbQuery.Append("NULL,");
                sbQuery.Append(pomeasurements.DeviceClientRelationshipId + ")");
                // ExecuteNonQuery returns the number of rows affected. That number, not an
                // exception, decides whether the follow-up steps run.
                iRowAffected += oConnectionClass.ExecuteNonQuery(sbQuery.ToString());
                sbQuery.Clear();

                // Identity bookkeeping, the history entry and the medication references are
                // handled only once the row is actually in the table.
                if (iRowAffected != 0)
                {
                    // Source must have at least 20 characters, with the six characters from index
                    // 14 forming an integer. Otherwise Convert or Substring throws after the
                    // insert has run, and the method returns the error text.
                    new CommonRepository().UpdateLastUsedIdentity(pomeasurements.PatientId, MedicationTableList.POMeasurements.ToString(),
                        Convert.ToInt32(pomeasurements.Source.Substring(14, 6)));

                    // The highest id in the table is taken as the id of the row inserted just
                    // above. The history entry and the medication links both use this id.
                    string strQry = "select max(POMeasurementID) as result from POMeasurements";

                    System.Data.DataTable dtobj = new System.Data.DataTable();
                    dtobj = oConnectionClass.ExecuteQuery(strQry).Tables[0];
                    // FirstOrDefault gives 0 only if no row comes back. After a successful insert,
                    // the table holds at least this row.
                    int POMeasurementID = (from data in dtobj.AsEnumerable()
                                           select data.Field<int>("result")).FirstOrDefault();
                    // While GeneralDeclaration.IsSynchronization is set, writes add nothing to the
                    // synchronization queue.
                    if (!GeneralDeclaration.IsSynchronization)
                    {
                        // The row is re-read instead of serializing the caller's object, so the
                        // queued JSON holds the stored values, including the generated id and the
                        // stamped dates.
                        InsertPOMeasurementHistory(SelectPOMeasurementsByPOMeasurementId(POMeasurementID));
                    }

                    //Insert Medication
                    int medicationRefLastUsedIdentity = 0;
                    // The counter is fetched only when there are references to insert, and it is
                    // keyed by the PatientId of the first reference.
                    if (pomeasurements.MeasurementMedicationRefToInsert != null &&
                        pomeasurements.MeasurementMedicationRefToInsert.Count > 0)
                        medicationRefLastUsedIdentity =
                            new CommonRepository().GetLastUsedIdentity(
                                        pomeasurements.MeasurementMedicationRefToInsert[0].PatientId,
                                        MedicationTableList.MeasurementMedicationRef.ToString())
                                .Counter;
                    // A null MeasurementMedicationRefToInsert is taken as an empty list, as in the
                    // null check above.
                    foreach (var measurementMedicationRef in pomeasurements.MeasurementMedicationRefToInsert ?? new List<MeasurementMedicationRef>())
                    {
                        // Links each reference to the measurement just inserted. The caller's
                        // objects are modified in place.
                        measurementMedicationRef.POMeasurementID = POMeasurementID;
                        // Each reference gets a new Source built from the current counter, and the
                        // counter then moves on. For example, a Counter of 7 with three references
                        // gives them 7, 8 and 9 in list order.
                        measurementMedicationRef.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(),
                        GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(),
                        GeneralDeclaration.currentPatientDetails.DeviceId,
                        TablePrefix.MMR.ToString(), medicationRefLastUsedIdentity);
                        medicationRefLastUsedIdentity++;
                    }
                    MedicationRepository medicationRepository = new MedicationRepository();
                    // This receives the caller's list as it is, after the loop above has set the
                    // ids and Sources, together with the new measurement id.
                    medicationRepository.InsertSingleMeasurementMedicationRef(pomeasurements.MeasurementMedicationRefToInsert, DeviceClassName.PulseOximeter, POMeasurementID);
                }
                // Returns the affected row count as text, normally "1". A "0" means the insert
                // changed nothing, and none of the follow-up steps ran.
                return iRowAffected.ToString();
            }

            catch (Exception ex)
            {
                // Any exception from any step is logged and reported as this fixed text. Steps
                // that had already run, such as the insert itself, are not undone.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return "Error occurred.";
            }

        }
        #endregion
        #region UpdatePOMeasurementsManual
        /// <summary>
        /// Updates the POM easurements manual.
        /// </summary>
        /// <param name="poMeasurements">The po measurements.</param>
        /// <returns></returns>
        public string UpdatePOMeasurementsManual(PulseOximeter poMeasurements)
        {
            // Follows the same order as the insert: combine the dates and times, check for
            // overlaps, write, then queue history. The row is identified by POMeasurementId.
            try
            {
                ConnectionClass oConnectionClass = new ConnectionClass();
                StringBuilder sbQuery = new StringBuilder();
                // Merges the StartDate day with the StartTime clock, and below the EndDate day
                // with the EndTime clock, so the overlap test compares full date-times. The passed
                // object is updated in place.
                poMeasurements.StartTime = new DateTime(
                    poMeasurements.StartDate.Year,
                    poMeasurements.StartDate.Month,
                    poMeasurements.StartDate.Day,
                    poMeasurements.StartTime.Hour,
                    poMeasurements.StartTime.Minute,
                    poMeasurements.StartTime.Second);

                poMeasurements.EndTime = new DateTime(
                    poMeasurements.EndDate.Year,
                    poMeasurements.EndDate.Month,
                    poMeasurements.EndDate.Day,
                    poMeasurements.EndTime.Hour,
                    poMeasurements.EndTime.Minute,
                    poMeasurements.EndTime.Second);

                // Candidates are rows with the same patient and averages. A null from a failed
                // lookup skips the check.
                List<PulseOximeter> sr = SelectPulseOximeterFromValue(poMeasurements);

                if (sr != null && sr.Count > 0)
                {
                    // This is the same inclusive overlap test as in the insert, plus an id filter.
                    // The filter stops the row being edited from clashing with its own stored copy
                    // when its times stay the same.
                    var lst = (from d in sr.Where(d => (
                        poMeasurements.StartTime >= d.StartTime && poMeasurements.StartTime <= d.EndTime ||
                         poMeasurements.EndTime >= d.StartTime && poMeasurements.EndTime <= d.EndTime || d.StartTime >= poMeasurements.StartTime && d.StartTime <= poMeasurements.StartTime || d.EndTime >= poMeasurements.StartTime && d.EndTime <= poMeasurements.EndTime) && d.POMeasurementId != poMeasurements.POMeasurementId)
                               select new PulseOximeter()).ToList();
                    if (lst.Count > 0)
                    {
                        return "Duplicate record found.";
                    }
                }
                // A null Comment is stored as an empty string. Otherwise single quotes are
                // doubled, as EscapeSql does elsewhere.
                sbQuery.Append("Update POMeasurements set Comment = ");
                if (poMeasurements.Comment == null)
                    sbQuery.Append("'',");
                else
                    sbQuery.Append("'" + Convert.ToString(poMeasurements.Comment).Replace("'", "''") + "',");
              
                // StartDate and EndDate are written in UserMachineCultureInfo's default format,
                // and the database must read them back in that same culture.
                sbQuery.Append(" StartDate = '" + poMeasurements.StartDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sbQuery.Append(" StartTime = '" + poMeasurements.StartDate.ToString("d", GeneralDeclaration.UserMachineCultureInfo) + " " +
                               poMeasurements.StartTime.ToString("HH:mm:ss", GeneralDeclaration.UserMachineCultureInfo) + "',");
                sbQuery.Append(" EndDate = '" + poMeasurements.EndDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sbQuery.Append(" EndTime = '" + poMeasurements.StartDate.ToString("d", GeneralDeclaration.UserMachineCultureInfo) + " " +
                               poMeasurements.EndTime.ToString("HH:mm:ss", GeneralDeclaration.UserMachineCultureInfo) + "',");
                // Ints are appended as plain digits. Every column in the SET list is overwritten
                // with the passed values.
                sbQuery.Append(" PulseMaxVal = " + poMeasurements.PulseMaxVal + ",");
                sbQuery.Append(" PulseMinVal = " + poMeasurements.PulseMinVal + ",");
                sbQuery.Append(" PulseAvgVal = " + poMeasurements.PulseAvgVal + ",");
                sbQuery.Append(" SPO2MaxVal = " + poMeasurements.SPO2MaxVal + ",");
                sbQuery.Append(" SPO2MinVal = " + poMeasurements.SPO2MinVal + ",");
                sbQuery.Append(" SPO2AvgVal = " + poMeasurements.SPO2AvgVal + ",");
                sbQuery.Append(" Duration = " + poMeasurements.Duration + ",");
                sbQuery.Append(" IncludeInGraph = " + poMeasurements.IncludeInGraph + ",");
                sbQuery.Append(" IsAddedManually = " + poMeasurements.IsAddedManually + ",");
                sbQuery.Append(" IsUpdatedManually =" + poMeasurements.IsUpdatedManually + ",");
                sbQuery.Append(" DeviceId =" + poMeasurements.DeviceId + ",");
                // A missing UpdatedDate is written as NULL. A present one is quoted through its
                // default ToString, which uses the current thread culture rather than
                // UserMachineCultureInfo.
                if (poMeasurements.UpdatedDate == null || poMeasurements.UpdatedDate.ToString() == "")
                {
                    sbQuery.Append(" UpdatedDate = NULL,");
                }
                else
                {
                    sbQuery.Append(" UpdatedDate ='" + poMeasurements.UpdatedDate + "',");
                }

                // DeletedDate follows the same rule: NULL when missing, and the
                // current-thread-culture text when present.
                if (poMeasurements.DeletedDate == null || poMeasurements.DeletedDate.ToString() == "")
                {
                    sbQuery.Append(" DeletedDate = NULL,");
                }
                else
                {
                    sbQuery.Append(" DeletedDate ='" + poMeasurements.DeletedDate + "',");
                }
                // Revision is stored exactly as passed and is not incremented here. Only the
                // delete path increments it in SQL.
                sbQuery.Append(" Revision =" + poMeasurements.Revision + ",");
                sbQuery.Append(" IsDeleted =" + poMeasurements.IsDeleted + ",");
                // GlobalTime is refreshed to the current UTC time on every manual update. This
                // marks the local copy as newer when it is later compared during a sync.
                sbQuery.Append(" GlobalTime ='" + DateTime.UtcNow.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sbQuery.Append(" IsNewRecord =" + poMeasurements.IsNewRecord + ",");
                sbQuery.Append(" Source ='" + EscapeSql(poMeasurements.Source) + "',");
                sbQuery.Append(" UpdatedSource ='" + EscapeSql(poMeasurements.UpdatedSource) + "',");
                sbQuery.Append(" DeviceClientRelationshipId =" + poMeasurements.DeviceClientRelationshipId);
                // The IsDeleted condition means an update aimed at a deleted row matches nothing
                // and returns "0".
                sbQuery.Append(" where POMeasurementId = " + poMeasurements.POMeasurementId + " And IsDeleted = false");
                int rowAffected = oConnectionClass.ExecuteNonQuery(sbQuery.ToString());
                // History is queued only when a row really changed and no synchronization is
                // running. The row is re-read so the queued JSON holds the stored values.
                if (rowAffected > 0 && !GeneralDeclaration.IsSynchronization)
                    InsertPOMeasurementHistory(SelectPOMeasurementsByPOMeasurementId(poMeasurements.POMeasurementId));
                // Returns the row count as text. Callers compare it against "Duplicate record
                // found." and "Error occurred." to tell the outcomes apart.
                return rowAffected.ToString();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return "Error occurred.";
            }
        }
        #endregion
      
        #region SelectPOMeasurementsByPOMeasurementId
        /// <summary>
        /// Returns the row with this id, or null when there is none or the query fails. Deleted
        /// rows are included, which lets the delete path re-read a row it has just flagged and
        /// queue it.
        /// </summary>
        public PulseOximeter SelectPOMeasurementsByPOMeasurementId(int Id)
        {
            try
            {
                ConnectionClass oConnectionClass = new ConnectionClass();
                UserRepository ur = new UserRepository();
                string sSql = "Select * from POMeasurements WHERE POMeasurementId = " + Id +
                              " order by POMeasurements.StartDate, POMeasurements.StartTime";
                DataTable dt = oConnectionClass.ExecuteQuery(sSql).Tables[0];
                // FirstOrDefault yields null on an empty result. InsertPOMeasurementHistory then
                // quietly skips queuing.
                return (from data in dt.AsEnumerable()
                          select new PulseOximeter()
                          {
                              POMeasurementId = data.Field<int>("POMeasurementId"),
                              PatientId = data.Field<int>("PatientId"),
                              StartDate = data.Field<DateTime>("StartDate"),
                              StartTime = data.Field<DateTime>("StartTime"),
                              EndDate = data.Field<DateTime>("EndDate"),
                              EndTime = data.Field<DateTime>("EndTime"),
                              PulseMaxVal = data.Field<int>("PulseMaxVal"),
                              PulseMinVal = data.Field<int>("PulseMinVal"),
                              PulseAvgVal = data.Field<int>("PulseAvgVal"),
                              SPO2MaxVal = data.Field<int>("SPO2MaxVal"),
                              SPO2MinVal = data.Field<int>("SPO2MinVal"),
                              SPO2AvgVal = data.Field<int>("SPO2AvgVal"),
                              Duration = data.Field<int>("Duration"),
                              Comment = data.Field<string>("Comment"),
                              IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                              IsAddedManually = data.Field<bool>("IsAddedManually"),
                              IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                              DeviceId = data.Field<int>("DeviceId"),
                              CreatedDate = data.Field<DateTime>("CreatedDate"),
                              UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                              Revision = data.Field<int>("Revision"),
                              DeletedDate = data.Field<DateTime?>("DeletedDate"),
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
        #endregion

        #region Insert POMeasurement History

        /// <summary>
        /// Insert POMeasurement data to SynchronizationQueueTable
        /// </summary>
        /// <param name="POMeasurement"></param>
        public void InsertPOMeasurementHistory(PulseOximeter POMeasurement)
        {
            // A null argument queues nothing. This happens when the re-read before the call failed
            // or found no row.
            if (POMeasurement != null)
            {
                // One queue entry holds the whole record serialized with Json.NET, filed under the
                // POMeasurements table name and the measurement's PatientId.
                SynchronizationQueue patientSynchronizationQueue = new SynchronizationQueue
                {
                    TableName = MedicationTableList.POMeasurements.ToString(),
                    UserId = POMeasurement.PatientId,
                    RecordData = JsonConvert.SerializeObject(POMeasurement)
                };
                // This has no try/catch, so a failure here reaches the calling method's handler.
                CommonRepository.InsertSynchronizationQueue(patientSynchronizationQueue);
            }
        }

        #endregion

        #region SelectLastPOMeasurementsByPatientId
        /// <summary>
        /// Returns the non-deleted measurement with the latest StartDate for the patient, or null
        /// when there is none. Among rows sharing that StartDate, the query sets no order, so the
        /// database decides which one comes first.
        /// </summary>
        public PulseOximeter SelectLastPOMeasurementsByPatientId(int patientId)
        {
            try
            {
                ConnectionClass oConnectionClass = new ConnectionClass();
                string sSql = "SELECT * from POMeasurements WHERE POMeasurements.IsDeleted = false and POMeasurements.PatientId = " + patientId +
                              " order by POMeasurements.StartDate desc";
                DataTable dt = oConnectionClass.ExecuteQuery(sSql).Tables[0];
                return (from data in dt.AsEnumerable()
                          select new PulseOximeter()
                          {
                              POMeasurementId = data.Field<int>("POMeasurementId"),
                              PatientId = data.Field<int>("PatientId"),
                              StartDate = data.Field<DateTime>("StartDate"),
                              StartTime = data.Field<DateTime>("StartTime"),
                              EndDate = data.Field<DateTime>("EndDate"),
                              EndTime = data.Field<DateTime>("EndTime"),
                              PulseMaxVal = data.Field<int>("PulseMaxVal"),
                              PulseMinVal = data.Field<int>("PulseMinVal"),
                              PulseAvgVal = data.Field<int>("PulseAvgVal"),
                              SPO2MaxVal = data.Field<int>("SPO2MaxVal"),
                              SPO2MinVal = data.Field<int>("SPO2MinVal"),
                              SPO2AvgVal = data.Field<int>("SPO2AvgVal"),
                              Duration = data.Field<int>("Duration"),
                              Comment = data.Field<string>("Comment"),
                              IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                              IsAddedManually = data.Field<bool>("IsAddedManually"),
                              IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                              DeviceId = data.Field<int>("DeviceId"),
                              CreatedDate = data.Field<DateTime>("CreatedDate"),
                              UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                              Revision = data.Field<int>("Revision"),
                              DeletedDate = data.Field<DateTime?>("DeletedDate"),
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

        #endregion

        #region SelectPOMeasurementsByPatientIdWithDateRange
        /// <summary>
        /// Returns a patient's non-deleted measurements within optional date bounds, sorted by day
        /// and then by start time. DateTime.MinValue in either argument means that side has no
        /// bound.
        /// </summary>
        public List<PulseOximeter> SelectPOMeasurementsByPatientIdWithDateRange(int patientId, DateTime startDate, DateTime endDate)
        {
            try
            {
                ConnectionClass oConnectionClass = new ConnectionClass();
                string query;
                string wherecondition;
                // The check compares the full culture text of each argument with that of
                // DateTime.MinValue. Only a value whose text matches exactly, date and time alike,
                // counts as no bound. Both unset means no date filter.
                if (
                    startDate.ToString(GeneralDeclaration.UserMachineCultureInfo) == DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo) && endDate.ToString(GeneralDeclaration.UserMachineCultureInfo) == DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo))
                {
                    wherecondition = "";
                }
                else if (endDate.ToString(GeneralDeclaration.UserMachineCultureInfo) == DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo))
                    wherecondition = "Format(startDate,'yyyyMMdd') >= '" + startDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'";
                else if (startDate.ToString(GeneralDeclaration.UserMachineCultureInfo) == DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo))
                    wherecondition = "Format(startDate,'yyyyMMdd') <= '" + endDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'";
                else
                    wherecondition = "Format(startDate,'yyyyMMdd') >= '" + startDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'" +
                        " And Format(endDate,'yyyyMMdd') <= '" + endDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'";
                // Appending " And " lets the fixed IsDeleted test follow. With no bounds the text
                // becomes "PatientId = 5 And  IsDeleted = false", which is still valid SQL.
                if (!string.IsNullOrWhiteSpace(wherecondition))
                    wherecondition = wherecondition + " And ";
                query = "select * from  POMeasurements where PatientId = " + patientId + " And " +
                        wherecondition + " IsDeleted = false order by Format(startDate,'yyyyMMdd'),Format(StartTime,'hh:nn:ss') ";
                DataTable dt = oConnectionClass.ExecuteQuery(query).Tables[0];

                // Besides the row fields, each item gets CommentWithMedication and
                // MeasurementMedicationRefToInsert from GeneralMethods calls. These are keyed by
                // the row's id, Comment and Source, and made once per row.
                return (from data in dt.AsEnumerable()
                                         select new PulseOximeter()
                                         {
                                             POMeasurementId = data.Field<int>("POMeasurementId"),
                                             PatientId = data.Field<int>("PatientId"),
                                             StartDate = data.Field<DateTime>("StartDate"),
                                             StartTime = data.Field<DateTime>("StartTime"),
                                             EndDate = data.Field<DateTime>("EndDate"),
                                             EndTime = data.Field<DateTime>("EndTime"),
                                             PulseMaxVal = data.Field<int>("PulseMaxVal"),
                                             PulseMinVal = data.Field<int>("PulseMinVal"),
                                             PulseAvgVal = data.Field<int>("PulseAvgVal"),
                                             SPO2MaxVal = data.Field<int>("SPO2MaxVal"),
                                             SPO2MinVal = data.Field<int>("SPO2MinVal"),
                                             SPO2AvgVal = data.Field<int>("SPO2AvgVal"),
                                             Duration = data.Field<int>("Duration"),
                                             Comment = data.Field<string>("Comment"),
                                             IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                                             IsAddedManually = data.Field<bool>("IsAddedManually"),
                                             IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                                             DeviceId = data.Field<int>("DeviceId"),
                                             CreatedDate = data.Field<DateTime>("CreatedDate"),
                                             UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                                             Revision = data.Field<int>("Revision"),
                                             DeletedDate = data.Field<DateTime?>("DeletedDate"),
                                             IsDeleted = data.Field<bool>("IsDeleted"),
                                             GlobalTime = data.Field<DateTime>("GlobalTime"),
                                             IsNewRecord = data.Field<bool>("IsNewRecord"),
                                             Source = data.Field<string>("Source"),
                                             UpdatedSource = data.Field<string>("UpdatedSource"),
                                             CommentWithMedication = GeneralMethods.GetCommentWithMedication(data.Field<int>("POMeasurementId"), data.Field<string>("Comment")),
                                             DeviceClientRelationshipId = data.Field<int>("DeviceClientRelationshipId"),
                                             MeasurementMedicationRefToInsert = GeneralMethods.GetAssociatedMeasurementMedication(data.Field<int>("POMeasurementId"), data.Field<string>("Source"))
                                         }).ToList();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        #endregion

        #region InsertUpdateSyncResponceforPO

        /// <summary>
        /// Merges records received from synchronization. A record whose Source is not stored for
        /// the current patient is inserted, unless a newer or equally new overlapping row exists. A
        /// record whose Source is stored updates that row only when its GlobalTime is strictly
        /// newer. The statements are collected and run after the loop, inserts first. The result
        /// holds a 1 for each queued statement, followed by -1 if an exception occurred.
        /// </summary>
        public List<int> InsertUpdateSyncResponceforPO(List<PulseOximeter> PoData)
        {
            // Nothing is added for skipped records, so the count of 1s shows how many statements
            // were queued, not which records they belong to.
            List<int> rowAffectedlist = new List<int>();
            // Inserts and updates are kept in separate lists so each can run as one batch at the
            // end.
            List<string> insertQueries = new List<string>();
            List<string> updateQueries = new List<string>();
            ConnectionClass oConnectionClass = new ConnectionClass();

            try
            {
                foreach (var pomeasurements in PoData)
                {
                    // A new ConnectionClass is created for each record. The one from the last
                    // iteration runs both batches.
                    oConnectionClass = new ConnectionClass();
                    // Lookup is limited to GeneralDeclaration.currentSelectedPatientId, not the
                    // record's own PatientId. A null Source throws at ToString, and the catch
                    // appends -1 without running either batch.
                    string query = "select * from POMeasurements where Source = '" + EscapeSql(pomeasurements.Source.ToString()) +
                                   "' AND PatientID = " + GeneralDeclaration.currentSelectedPatientId;
                    System.Data.DataTable dtdat = new System.Data.DataTable();
                    dtdat = oConnectionClass.ExecuteQuery(query).Tables[0];
                    // No stored row with this Source means the record is new here, so it goes
                    // through the overlap check before any insert.
                    if (dtdat == null || dtdat.Rows.Count == 0)
                    {
                        StringBuilder sbQuery = new StringBuilder();
                        string columnName = "";
                        System.Data.DataTable dtPatients = new System.Data.DataTable();
                        // Combines the day and clock parts the same way as the manual insert, so
                        // the overlap test compares full date-times. The incoming object is
                        // modified in place.
                        pomeasurements.StartTime = new DateTime(
                    pomeasurements.StartDate.Year,
                    pomeasurements.StartDate.Month,
                    pomeasurements.StartDate.Day,
                    pomeasurements.StartTime.Hour,
                    pomeasurements.StartTime.Minute,
                    pomeasurements.StartTime.Second);

                        pomeasurements.EndTime = new DateTime(
                            pomeasurements.EndDate.Year,
                            pomeasurements.EndDate.Month,
                            pomeasurements.EndDate.Day,
                            pomeasurements.EndTime.Hour,
                            pomeasurements.EndTime.Minute,
                            pomeasurements.EndTime.Second);

                        // Starting with an empty list makes the insert condition below true when
                        // there are no candidates, or when the lookup failed and returned null.
                        List<PulseOximeter> sr = new List<PulseOximeter>();
                        List<PulseOximeter> record = SelectPulseOximeterFromValue(pomeasurements);

                        if (record != null && record.Count > 0)
                        {
                            // This is the same inclusive overlap test as the manual paths, but it
                            // keeps the matching rows themselves, because their GlobalTime and
                            // Source are needed.
                            sr = (from d in record.Where(d => (
                                pomeasurements.StartTime >= d.StartTime && pomeasurements.StartTime <= d.EndTime ||
                                 pomeasurements.EndTime >= d.StartTime && pomeasurements.EndTime <= d.EndTime || d.StartTime >= pomeasurements.StartTime && d.StartTime <= pomeasurements.StartTime || d.EndTime >= pomeasurements.StartTime && d.EndTime <= pomeasurements.EndTime))
                                       select d).ToList();
                            // An overlapping local row with the same averages that is older than
                            // the incoming record is soft-deleted, and its UpdatedSource is derived
                            // from that row's Source. The incoming record is then inserted in its
                            // place; a newer or equally new local row is kept, and the incoming
                            // record adds nothing to rowAffectedlist.
                            if (sr.Count > 0 && sr[0].GlobalTime < pomeasurements.GlobalTime)
                            {
                                // Only the id and a new UpdatedSource are filled in. These are the
                                // only fields DeleteSelectedPOMeasurements reads from each item.
                                List<PulseOximeter> lPO = new List<PulseOximeter>();
                                lPO.Add(new PulseOximeter()
                                {
                                    POMeasurementId = sr[0].POMeasurementId,
                                    UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, sr.FirstOrDefault().Source)
                                });
                                // This soft delete runs right away, not in the batches. It also
                                // removes the row's medication links, so it stays in effect even
                                // if the loop later fails and no batch runs.
                                DeleteSelectedPOMeasurements(lPO);
                            }
                        }
                        // Only the first overlapping candidate's GlobalTime is compared. If it is
                        // strictly older, the record is inserted in its place.
                        if (sr.Count == 0 || sr[0].GlobalTime < pomeasurements.GlobalTime)
                        {
                            sbQuery.Append("Insert into POMeasurements (PatientId,StartDate,StartTime,EndDate,EndTime,PulseMaxVal,PulseMinVal,PulseAvgVal,SPO2MaxVal,SPO2MinVal,SPO2AvgVal,Duration,Comment,IncludeInGraph,IsAddedManually,IsUpdatedManually,DeviceId,CreatedDate,UpdatedDate,DeletedDate,Revision,IsDeleted,GlobalTime,IsNewRecord,Source,UpdatedSource,DeviceClientRelationshipId) values(");
                            sbQuery.Append(pomeasurements.PatientId + ",");
                            // Dates in this statement are written through default ToString, which
                            // uses the current thread culture, while the manual insert uses
                            // UserMachineCultureInfo.
                            sbQuery.Append("'" + pomeasurements.StartDate + "',");
                            sbQuery.Append("'" + pomeasurements.StartTime + "',");
                            sbQuery.Append("'" + pomeasurements.EndDate + "',");
                            sbQuery.Append("'" + pomeasurements.EndTime + "',");
                            sbQuery.Append(pomeasurements.PulseMaxVal + ",");
                            sbQuery.Append(pomeasurements.PulseMinVal + ",");
                            sbQuery.Append(pomeasurements.PulseAvgVal + ",");
                            sbQuery.Append(pomeasurements.SPO2MaxVal + ",");
                            sbQuery.Append(pomeasurements.SPO2MinVal + ",");
                            sbQuery.Append(pomeasurements.SPO2AvgVal + ",");
                            sbQuery.Append(pomeasurements.Duration + ",");
                            sbQuery.Append("'" + EscapeSql(pomeasurements.Comment) + "',");
                            sbQuery.Append(pomeasurements.IncludeInGraph + ",");
                            sbQuery.Append(pomeasurements.IsAddedManually + ",");
                            sbQuery.Append(pomeasurements.IsUpdatedManually + ",");
                            sbQuery.Append(pomeasurements.DeviceId + ",");
                            // CreatedDate, UpdatedDate, DeletedDate, GlobalTime, Source and
                            // UpdatedSource are all taken from the incoming record, unlike the
                            // manual insert, which stamps its own values.
                            sbQuery.Append("'" + pomeasurements.CreatedDate + "',");
                            if (pomeasurements.UpdatedDate == null || pomeasurements.UpdatedDate.ToString() == "")
                            {
                                sbQuery.Append("NULL,");
                            }
                            else
                            {
                                sbQuery.Append("'" + pomeasurements.UpdatedDate + "',");
                            }
                            if (pomeasurements.DeletedDate == null || pomeasurements.DeletedDate.ToString() == "")
                            {
                                sbQuery.Append("NULL,");
                            }
                            else
                            {
                                sbQuery.Append("'" + pomeasurements.DeletedDate + "',");
                            }
                            sbQuery.Append(pomeasurements.Revision + ",");
                            sbQuery.Append(pomeasurements.IsDeleted + ",");
                            // Keeping the sender's GlobalTime means later sync comparisons use the
                            // time the sender recorded, not the time of this import.
                            sbQuery.Append("'" + pomeasurements.GlobalTime + "',");
                            sbQuery.Append(pomeasurements.IsNewRecord + ",");
                            sbQuery.Append("'" + EscapeSql(pomeasurements.Source) + "',");
                            sbQuery.Append("'" + EscapeSql(pomeasurements.UpdatedSource) + "',");
                            sbQuery.Append(pomeasurements.DeviceClientRelationshipId + ")");
                            // The statement is only queued here, but it is counted as 1 now. An
                            // exception before the batches run still leaves these entries,
                            // followed by -1.
                            insertQueries.Add(sbQuery.ToString());
                            rowAffectedlist.Add(1);
                        }
                    }
                    else
                    {
                        StringBuilder sbQuery = new StringBuilder();
                        // A stored row changes only when the incoming GlobalTime is strictly
                        // later. With equal times, nothing is queued and nothing is added to the
                        // result.
                        if (Convert.ToDateTime(dtdat.Rows[0]["GlobalTime"]) < pomeasurements.GlobalTime)
                        {
                            // Every column is overwritten from the incoming record, including
                            // CreatedDate and Source. Comment quotes are doubled by hand, and a
                            // null Comment is stored as an empty string.
                            sbQuery.Append("Update POMeasurements set Comment = ");
                            if (pomeasurements.Comment == null)
                                sbQuery.Append("'',");
                            else
                                sbQuery.Append("'" + Convert.ToString(pomeasurements.Comment).Replace("'", "''") + "',");
                            sbQuery.Append("PulseAvgVal = " + pomeasurements.PulseAvgVal + ",");
                            sbQuery.Append("StartDate = '" + pomeasurements.StartDate + "',");
                            sbQuery.Append("StartTime = '" + pomeasurements.StartTime + "',");
                            sbQuery.Append("EndDate = '" + pomeasurements.EndDate + "',");
                            sbQuery.Append("EndTime = '" + pomeasurements.EndTime + "',");
                            sbQuery.Append("PulseMaxVal = " + pomeasurements.PulseMaxVal + ",");
                            sbQuery.Append("PulseMinVal = " + pomeasurements.PulseMinVal + ",");
                            sbQuery.Append("SPO2MaxVal = " + pomeasurements.SPO2MaxVal + ",");
                            sbQuery.Append("SPO2MinVal = " + pomeasurements.SPO2MinVal + ",");
                            sbQuery.Append("SPO2AvgVal = " + pomeasurements.SPO2AvgVal + ",");
                            sbQuery.Append("Duration = " + pomeasurements.Duration + ",");
                            sbQuery.Append("IncludeInGraph = " + pomeasurements.IncludeInGraph + ",");
                            sbQuery.Append("IsAddedManually = " + pomeasurements.IsAddedManually + ",");
                            sbQuery.Append("IsUpdatedManually =" + pomeasurements.IsUpdatedManually + ",");
                            sbQuery.Append("DeviceId =" + pomeasurements.DeviceId + ",");
                            sbQuery.Append("CreatedDate ='" + pomeasurements.CreatedDate + "',");
                            // A missing UpdatedDate or DeletedDate becomes NULL. Present values
                            // are quoted in the current thread culture.
                            if (pomeasurements.UpdatedDate == null || pomeasurements.UpdatedDate.ToString() == "")
                            {
                                sbQuery.Append(" UpdatedDate = NULL,");
                            }
                            else
                            {
                                sbQuery.Append(" UpdatedDate ='" + pomeasurements.UpdatedDate + "',");
                            }

                            if (pomeasurements.DeletedDate == null || pomeasurements.DeletedDate.ToString() == "")
                            {
                                sbQuery.Append(" DeletedDate = NULL,");
                            }
                            else
                            {
                                sbQuery.Append(" DeletedDate ='" + pomeasurements.DeletedDate + "',");
                            }
                            sbQuery.Append("Revision =" + pomeasurements.Revision + ",");
                            sbQuery.Append("IsDeleted =" + pomeasurements.IsDeleted + ",");
                            sbQuery.Append("GlobalTime ='" + pomeasurements.GlobalTime + "',");
                            sbQuery.Append("IsNewRecord =" + pomeasurements.IsNewRecord + ",");
                            sbQuery.Append("Source ='" + EscapeSql(pomeasurements.Source) + "',");
                            sbQuery.Append("UpdatedSource ='" + EscapeSql(pomeasurements.UpdatedSource) + "',");
                            sbQuery.Append("DeviceClientRelationshipId =" + pomeasurements.DeviceClientRelationshipId);
                            // The update is matched by Source alone, without the patient condition
                            // used in the lookup above.
                            sbQuery.Append(" where Source = '" + EscapeSql(pomeasurements.Source.ToString()) + "'");
                            rowAffectedlist.Add(1);
                            updateQueries.Add(sbQuery.ToString());
                        }
                    }
                }
                // Insert statements run before update statements. The return values of
                // ExecuteNonQueryList are not read, so the result list does not show whether
                // individual statements succeeded.
                oConnectionClass.ExecuteNonQueryList(insertQueries);
                oConnectionClass.ExecuteNonQueryList(updateQueries);
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // A -1 is appended after any 1s already collected, so callers should check the
                // last element for failure. Soft deletes already made above are not undone.
                rowAffectedlist.Add(-1);
            }
            return rowAffectedlist;
        }
        #endregion

        #region GetChartTooltipData
        /// <summary>
        /// Returns all non-deleted measurements of the patient whose StartDate falls on the same
        /// calendar day as measurmentDate, ordered by start. Each item also gets its comment
        /// combined with medication text through GeneralMethods. Returns null on failure.
        /// </summary>
        public List<PulseOximeter> GetChartTooltipData(int patientId, DateTime measurmentDate, DateTime startTime)
        {
            try
            {
                ConnectionClass oConnectionClass = new ConnectionClass();

                // Comparing yyyyMMdd text matches the whole day regardless of time of day. The day
                // is formatted with UserMachineCultureInfo.
                string query = "select * FROM POMeasurements  where PatientId = " + patientId +
                                " And Format(StartDate,'yyyyMMdd') = '" + measurmentDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'" +
                                " And  IsDeleted = false order by StartDate, StartTime";
                DataTable dt = oConnectionClass.ExecuteQuery(query).Tables[0];

                return (from data in dt.AsEnumerable()
                                         select new PulseOximeter()
                                         {
                                             POMeasurementId = data.Field<int>("POMeasurementID"),
                                             PatientId = data.Field<int>("PatientId"),
                                             StartDate = data.Field<DateTime>("StartDate"),
                                             StartTime = data.Field<DateTime>("StartTime"),
                                             EndDate = data.Field<DateTime>("EndDate"),
                                             EndTime = data.Field<DateTime>("EndTime"),
                                             PulseMaxVal = data.Field<int>("PulseMaxVal"),
                                             PulseMinVal = data.Field<int>("PulseMinVal"),
                                             PulseAvgVal = data.Field<int>("PulseAvgVal"),
                                             SPO2MaxVal = data.Field<int>("SPO2MaxVal"),
                                             SPO2MinVal = data.Field<int>("SPO2MinVal"),
                                             SPO2AvgVal = data.Field<int>("SPO2AvgVal"),
                                             Duration = data.Field<int>("Duration"),
                                             Comment = data.Field<string>("Comment"),
                                             IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                                             IsAddedManually = data.Field<bool>("IsAddedManually"),
                                             IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                                             DeviceId = data.Field<int>("DeviceId"),
                                             CreatedDate = data.Field<DateTime>("CreatedDate"),
                                             UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                                             Revision = data.Field<int>("Revision"),
                                             DeletedDate = data.Field<DateTime?>("DeletedDate"),
                                             IsDeleted = data.Field<bool>("IsDeleted"),
                                             GlobalTime = data.Field<DateTime>("GlobalTime"),
                                             IsNewRecord = data.Field<bool>("IsNewRecord"),
                                             Source = data.Field<string>("Source"),
                                             UpdatedSource = data.Field<string>("UpdatedSource"),
                                             CommentWithMedication = GeneralMethods.GetCommentWithMedication(data.Field<int>("POMeasurementId"), data.Field<string>("Comment")),
                                             DeviceClientRelationshipId = data.Field<int>("DeviceClientRelationshipId")
                                         }).ToList();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }
        #endregion

        #region DeleteSelectedPOMeasurements

        /// <summary>
        /// Soft-deletes each listed measurement by id and returns how many rows changed, or 0 on
        /// failure. The caller cannot tell that 0 apart from nothing having been deleted.
        /// Medication links for every listed id are then removed, whatever the count.
        /// </summary>
        public int DeleteSelectedPOMeasurements(List<PulseOximeter> pomeasurements)
        {
            try
            {
                ConnectionClass connectionString = new ConnectionClass();
                int iRowAffected = 0;

                foreach (var POMeasurement in pomeasurements)
                {
                    StringBuilder strQuery = new StringBuilder();
                    // The row stays in the table. It is flagged deleted, its Revision is raised by
                    // one in SQL, and GlobalTime is stamped with UTC now so a sync treats this as
                    // the newest state.
                    strQuery.Append("Update POMeasurements set ");
                    strQuery.Append("IsDeleted = true, ");
                    strQuery.Append("UpdatedSource = '" + EscapeSql(POMeasurement.UpdatedSource) + "',");
                    strQuery.Append("Revision = Revision + 1,");
                    strQuery.Append("GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                    // DeletedDate uses local time while GlobalTime uses UTC. Both are written as
                    // UserMachineCultureInfo text.
                    strQuery.Append("DeletedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "' ");
                    // There is no IsDeleted condition, so listing an already deleted row deletes
                    // it again, bumps its Revision again and refreshes its dates.
                    strQuery.Append("where POMeasurementID = " + POMeasurement.POMeasurementId);
                    // The counts from each statement are summed. Three existing ids normally give
                    // 3.
                    iRowAffected += connectionString.ExecuteNonQuery(strQuery.ToString());
                }
                // History is queued only if at least one row changed. It is then attempted for
                // every listed id; an id with no row re-reads as null and is skipped by
                // InsertPOMeasurementHistory.
                if (iRowAffected > 0)
                {
                    //Insert updated data in Measurement History
                    foreach (PulseOximeter pulseOximeter in pomeasurements)
                    {
                        if (!GeneralDeclaration.IsSynchronization)
                            InsertPOMeasurementHistory(SelectPOMeasurementsByPOMeasurementId(pulseOximeter.POMeasurementId));
                    }
                }
                //Delete Medication Ref
                MedicationRepository oMedicationRepository = new MedicationRepository();
                // Only POMeasurementID is set on each reference. That id, together with
                // DeviceClassName.PulseOximeter, selects the links to remove.
                List<MeasurementMedicationRef> pMeasurementMedicationRef = new System.Collections.Generic.List<MeasurementMedicationRef>();
                foreach (var colMeasurementMedRef in pomeasurements)
                {
                    MeasurementMedicationRef _pMeasurementMedRef = new MeasurementMedicationRef();
                    _pMeasurementMedRef.POMeasurementID = colMeasurementMedRef.POMeasurementId;
                    pMeasurementMedicationRef.Add(_pMeasurementMedRef);
                }
                // This runs even when no measurement row was updated, so the links for the listed
                // ids are removed in any case.
                oMedicationRepository.DeleteMultipleMeasurementMedicationRef(pMeasurementMedicationRef, DeviceClassName.PulseOximeter);

                return iRowAffected;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }
        #endregion

        #region Insert Measurement History

        /// <summary>
        /// Insert POMeasurement data to SynchronizationQueueTable
        /// </summary>
        /// <param name="measurements"></param>
        public void InsertPOMeasurementHistory(Measurements measurements)
        {
            // Same as the PulseOximeter overload, but it serializes a Measurements object under
            // the POMeasurements table name. The compiler picks the overload from the argument's
            // static type. There is also no try/catch here.
            if (measurements != null)
            {
                SynchronizationQueue patientSynchronizationQueue = new SynchronizationQueue
                {
                    TableName = MedicationTableList.POMeasurements.ToString(),
                    UserId = measurements.PatientId,
                    RecordData = JsonConvert.SerializeObject(measurements)
                };
                CommonRepository.InsertSynchronizationQueue(patientSynchronizationQueue);
            }
        }

        #endregion

        #region GetAllPulseOxymeterDates

        /// <summary>
        /// To get dates of all pulse Oxymeter tests taken in past 
        /// </summary>
        /// <param name="patientId"></param>
        /// <param name="includeInGraph">Filter the data for measuremen to be display in chart</param>
        /// <returns></returns>
        public IEnumerable<DateTime> GetAllPOMeasurementDatesByPatientID(int patientId, bool includeInGraph)
        {
            try
            {
                ConnectionClass oConnectionClass = new ConnectionClass();

                string sSql = string.Empty;
                // Same filters as SelectPoMeasurementDatesByPatientId: with includeInGraph, only
                // graph rows whose start day is today or earlier are kept, and without it every
                // non-deleted date is returned.
                if (includeInGraph)
                {
                    sSql = string.Concat("select Distinct StartDate from POMeasurements where PatientId = ", patientId,
                                             "  and IsDeleted = false and IncludeInGraph = true AND Format(StartDate,'yyyyMMdd') <= '",
                                             DateTime.Now.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo),
                                             "' order by StartDate desc");
                }
                else
                {
                    sSql = string.Concat("select Distinct StartDate from POMeasurements where PatientId = ", patientId,
                                                   "  and IsDeleted = false order by StartDate desc");
                }

                DataTable dt = oConnectionClass.ExecuteQuery(sSql).Tables[0];
                // The assignment expression yields the StartDate value, so the list holds distinct
                // dates, newest first. The PulseOximeter objects are discarded. The result is a
                // materialized list, and null on failure.
                return (from data in dt.AsEnumerable()
                        select new PulseOximeter().StartDate = data.Field<DateTime>("StartDate")).ToList();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }
        #endregion

        #region Helper

        /// <summary>
        /// Escapes single quotes of a value written into a SQL string literal.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSql(string value)
        {
            // Doubles each single quote so the value can sit inside a quoted SQL literal: a'b
            // becomes a''b. A null passes through as null, which string concatenation then adds as
            // nothing.
            return value == null ? null : value.Replace("'", "''");
        }

        #endregion
    }
}
