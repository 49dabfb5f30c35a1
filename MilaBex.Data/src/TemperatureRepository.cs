/*
 * Stores, reads and merges patient temperature readings and the per-patient temperature unit
 * setting by building SQL text and running it through ConnectionClass. Local edits (manual insert,
 * update, soft delete, settings insert and update) each re-read the changed row and queue it as
 * JSON for synchronization, but only while GeneralDeclaration.IsSynchronization is false. The two
 * InsertUpdateSync methods go the other way: they merge incoming records, letting the copy with
 * the later GlobalTime win. Measurement rows are also tied to medication reference rows handled by
 * MedicationRepository. Failures are written to the application error log and turned into a fixed
 * return value, not rethrown.
 */
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace MilaBex.Data
{
    /// <summary>
    /// Holds no state of its own; every method opens its own ConnectionClass. The only shared state
    /// is read from GeneralDeclaration: the culture used for formatting, the synchronization flag,
    /// and the current patient and device.
    /// </summary>
    public class TemperatureRepository
    {
        /// <summary>
        /// Turns any value into SQL string-literal text by doubling each single quote, so "O'Neil"
        /// becomes "O''Neil". Convert.ToString of a null object gives an empty string, so a null
        /// value ends up as '' in the query. Callers add the surrounding quotes themselves.
        /// </summary>
        private static string EscapeSqlText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        #region Temperature

        /// <summary>
        /// Adds one manually entered reading and returns the affected-row count as text ("1"),
        /// "Duplicate record found." or "Error occurred.". On success it also records the last used
        /// identity, queues the new row for synchronization and stores the linked medication
        /// references. Callers must compare against these strings, not parse a number.
        /// </summary>
        public string InsertTemperatureMeasurementManual(TemperatureMeasurement temperatureMeasurement)
        {
            int success = 0;
            try
            {
                ConnectionClass ObjDBHelper = new ConnectionClass();
                StringBuilder Query = new StringBuilder();
                DataTable ResultDataTable = new DataTable();
                //cheeck to see if a duplicate entry is present
                string sql_DuplicateEntryChecking = string.Empty;
                // The time clause is added only when a time is given. Without a time, a reading on
                // the same day with equal values counts as a duplicate whatever its stored time.
                string condition = string.Empty;
                if (temperatureMeasurement.MeasurementTime != null)
                {
                    condition = " And Format(MeasurementTime,'hh:nn:ss') = '" + temperatureMeasurement.MeasurementTime.Value.ToString("HH:mm:ss", GeneralDeclaration.UserMachineCultureInfo) + "'";
                }
                // A duplicate is any non-deleted row of the same patient on the same calendar day
                // (compared as yyyyMMdd text), with the same time when one is given, and with
                // Celsius and Fahrenheit equal after rounding to two places. For example, 37.456
                // rounds to 37.46 and is compared as the text "37.46" against the database's own
                // '0.00' formatting of the stored value.
                sql_DuplicateEntryChecking = "select * from TemperatureMeasurements where Format(MeasurementDate,'yyyyMMdd') = '" + temperatureMeasurement.MeasurementDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'" + condition + " And Format([Celsius],'0.00') = '" + Math.Round(temperatureMeasurement.Celsius, 2).ToString("0.00", GeneralDeclaration.UserMachineCultureInfo) + "' And Format([Fahrenheit],'0.00') = '" + Math.Round(temperatureMeasurement.Fahrenheit, 2).ToString("0.00", GeneralDeclaration.UserMachineCultureInfo) + "' And PatientId = " + temperatureMeasurement.PatientId + " And Isdeleted = false";
                ResultDataTable = ObjDBHelper.ExecuteQuery(sql_DuplicateEntryChecking).Tables[0];
                // Any match stops the method before anything is written, so no identity, history
                // or medication rows are touched.
                if (ResultDataTable.Rows.Count > 0)
                {
                    return "Duplicate record found.";
                }
                // The column list and the appended values below must stay in the same order,
                // because values are matched to columns by position.
                Query.Append("Insert Into TemperatureMeasurements (PatientId,MeasurementDate,MeasurementTime,Celsius,Fahrenheit,HasFever,MeasurementType,IncludeInGraph,IsAddedManually,IsUpdatedManually,Comment,GlobalTime,IsNewRecord,Source,CreatedDate,IsDeleted) values(");
                Query.Append(temperatureMeasurement.PatientId + ",");
                Query.Append("'" + temperatureMeasurement.MeasurementDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                // A missing time and a time equal to DateTime.MinValue are both stored as Null.
                // The duplicate check above still adds a time clause for a MinValue time, since
                // that check only looks at null.
                if (temperatureMeasurement.MeasurementTime == null || temperatureMeasurement.MeasurementTime.Equals(DateTime.MinValue))
                    Query.Append("Null, ");
                else
                    Query.Append("'" + temperatureMeasurement.MeasurementTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                Query.Append("'" + temperatureMeasurement.Celsius.ToString(GeneralDeclaration.UserMachineCultureInfo) + "'" + ",");
                Query.Append("'" + temperatureMeasurement.Fahrenheit.ToString(GeneralDeclaration.UserMachineCultureInfo) + "'" + ",");
                // Boolean properties are appended through their default text, "True" or "False",
                // and the query relies on the database reading these as boolean literals.
                Query.Append(temperatureMeasurement.HasFever + ", ");
                Query.Append(temperatureMeasurement.MeasurementType + ",");
                Query.Append(temperatureMeasurement.IncludeInGraph + ", ");
                Query.Append(temperatureMeasurement.IsAddedManually + ", ");
                Query.Append(temperatureMeasurement.IsUpdatedManually + ",");
                // Unlike most text fields here, Comment is used without a null guard. A null
                // comment throws, which ends in the catch block and gives "Error occurred.".
                Query.Append("'" + temperatureMeasurement.Comment.Replace("'", "''") + "',");
                // GlobalTime is stamped with the current UTC time, while CreatedDate further down
                // uses local time. The sync merge compares GlobalTime against incoming UTC values.
                Query.Append("'" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                Query.Append(temperatureMeasurement.IsNewRecord + ", ");
                Query.Append("'" + EscapeSqlText(temperatureMeasurement.Source) + "',");
                Query.Append("'" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                Query.Append(temperatureMeasurement.IsDeleted + ")");
                // success holds the number of rows the insert reported, normally 0 or 1.
                success += ObjDBHelper.ExecuteNonQuery(Query.ToString());
                Query.Clear();
                // All follow-up steps run only after a row was actually inserted.
                if (success != 0)
                {
                    CommonRepository objCommonRepository = new CommonRepository();
                    // Source must be at least 20 characters long, with digits in the six
                    // characters from index 14, because those are parsed as the identity counter.
                    // Shorter or non-numeric text throws here after the insert has already run, so
                    // the row stays but the method reports "Error occurred.".
                    objCommonRepository.UpdateLastUsedIdentity(temperatureMeasurement.PatientId, MedicationTableList.TemperatureMeasurements.ToString(), Convert.ToInt32(temperatureMeasurement.Source.Substring(14, 6)));

                    // The new row's ID is taken as the highest TemperatureMeasurementID in the
                    // whole table. This holds only if IDs grow with each insert and no other
                    // insert happens between the two queries.
                    string sql_SelectTemperatureID = "select max(TemperatureMeasurementID) as result from TemperatureMeasurements";
                    DataTable DT = new DataTable();
                    DT = ObjDBHelper.ExecuteQuery(sql_SelectTemperatureID).Tables[0];
                    int TemperatureMeasurementID = DT.AsEnumerable().Select(data => data.Field<int>("result")).FirstOrDefault();
                    // The new row is re-read and queued for upload only outside synchronization,
                    // so rows arriving from a sync are not sent back.
                    if (!GeneralDeclaration.IsSynchronization)
                        InsertTemperatureMeasurementHistory(SelectTemperatureMeasurementsByTemperatureMeasurementID(TemperatureMeasurementID));
                    int Counter = 0;
                    // The starting counter is read once for the patient of the first reference,
                    // then increased locally for each further reference instead of being re-read.
                    if (temperatureMeasurement.MeasurementMedicationRefToInsert != null && temperatureMeasurement.MeasurementMedicationRefToInsert.Count > 0)
                        Counter = objCommonRepository.GetLastUsedIdentity(temperatureMeasurement.MeasurementMedicationRefToInsert[0].PatientId, MedicationTableList.MeasurementMedicationRef.ToString()).Counter;
                    // Each reference is pointed at the new measurement and given a generated
                    // Source. For example, with a last used counter of 12 and three references,
                    // the counters 12, 13 and 14 go into the three sources. A null list is treated
                    // as empty.
                    foreach (MeasurementMedicationRef measurementMedicationRef in temperatureMeasurement.MeasurementMedicationRefToInsert ?? new List<MeasurementMedicationRef>())
                    {
                        measurementMedicationRef.TemperatureMeasurementID = TemperatureMeasurementID;
                        measurementMedicationRef.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, TablePrefix.MMR.ToString(), Counter);
                        Counter += 1;
                    }
                    MedicationRepository medicationRepository = new MedicationRepository();
                    // The list is passed on as the caller gave it, which may be null when there
                    // were no references to insert.
                    medicationRepository.InsertSingleMeasurementMedicationRef(temperatureMeasurement.MeasurementMedicationRefToInsert, DeviceClassName.Temperature, TemperatureMeasurementID);
                }
                // The count is returned as text to share one return type with the two fixed
                // messages above.
                return success.ToString();
            }
            catch (Exception ex)
            {
                // Any exception from a query, the Source parsing or the follow-up repositories
                // ends up here. Work that already ran before the exception is not undone.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return "Error occurred.";
            }

        }

        /// <summary>
        /// Edits an existing reading in place and returns the affected-row count as text ("1" or
        /// "0"), "Duplicate record found." or "Error occurred.". It then queues the updated row for
        /// synchronization.
        /// </summary>
        public string UpdateTemperatureMeasurementById(TemperatureMeasurement temperatureMeasurement)
        {
            try
            {
                ConnectionClass objDBHelper = new ConnectionClass();
                StringBuilder Query = new StringBuilder();
                string sql_DuplicateEntryChecking = string.Empty;
                DataTable ResultDataTable = new DataTable();
                string condition = string.Empty;
                if (temperatureMeasurement.MeasurementTime != null)
                {
                    condition = " And Format(MeasurementTime,'hh:nn:ss') = '" + temperatureMeasurement.MeasurementTime.Value.ToString("HH:mm:ss", GeneralDeclaration.UserMachineCultureInfo) + "'";
                }
                // This uses the same duplicate rule as the manual insert, but excludes the row
                // being edited, so saving a reading with its values unchanged is not reported as
                // its own duplicate.
                sql_DuplicateEntryChecking = "select * from TemperatureMeasurements where TemperatureMeasurementID <> " + temperatureMeasurement.TemperatureMeasurementID + " And Format(MeasurementDate,'yyyyMMdd') = '" + temperatureMeasurement.MeasurementDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'" + condition + " And Format([Celsius],'0.00') = '" + Math.Round(temperatureMeasurement.Celsius, 2).ToString("0.00", GeneralDeclaration.UserMachineCultureInfo) + "' And Format([Fahrenheit],'0.00') = '" + Math.Round(temperatureMeasurement.Fahrenheit, 2).ToString("0.00", GeneralDeclaration.UserMachineCultureInfo) + "' And PatientId = " + temperatureMeasurement.PatientId + " And Isdeleted = false";
                ResultDataTable = objDBHelper.ExecuteQuery(sql_DuplicateEntryChecking).Tables[0];
                if (ResultDataTable.Rows.Count > 0)
                {
                    return "Duplicate record found.";
                }
                Query.Append("Update TemperatureMeasurements set Comment = ");
                // A null comment is stored as an empty string rather than Null.
                if (temperatureMeasurement.Comment == null)
                    Query.Append("'',");
                else
                    Query.Append("'" + Convert.ToString(temperatureMeasurement.Comment).Replace("'", "''") + "',");
                Query.Append("MeasurementDate ='" + temperatureMeasurement.MeasurementDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                // As in the insert, a missing or DateTime.MinValue time clears the stored time.
                if (temperatureMeasurement.MeasurementTime == null || temperatureMeasurement.MeasurementTime.Equals(DateTime.MinValue))
                    Query.Append("MeasurementTime=Null, ");
                else
                    Query.Append("MeasurementTime ='" + temperatureMeasurement.MeasurementTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                Query.Append(" Celsius ='" + temperatureMeasurement.Celsius.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                Query.Append(" Fahrenheit ='" + temperatureMeasurement.Fahrenheit.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                Query.Append("UpdatedSource = '" + EscapeSqlText(temperatureMeasurement.UpdatedSource) + "',");
                Query.Append("GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                Query.Append("UpdatedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                Query.Append("IncludeInGraph =" + temperatureMeasurement.IncludeInGraph + ",");
                // Any edit made through this method marks the row as manually updated, whatever
                // flag the caller set.
                Query.Append("IsUpdatedManually =" + (true) + ",");
                // Revision is increased by one on the database side. The sync merge later copies
                // an incoming Revision over the local one unchanged.
                Query.Append("Revision = Revision+1");
                // Deleted rows are not updated. For them the count is 0, the method returns "0"
                // and no history is queued.
                Query.Append(" where TemperatureMeasurementID = " + temperatureMeasurement.TemperatureMeasurementID + " And IsDeleted = false");
                int success = objDBHelper.ExecuteNonQuery(Query.ToString());
                if (success > 0)
                {
                    if (!GeneralDeclaration.IsSynchronization)
                        InsertTemperatureMeasurementHistory(SelectTemperatureMeasurementsByTemperatureMeasurementID(temperatureMeasurement.TemperatureMeasurementID));
                }
                // Returns the affected-row count as text, in line with the other outcomes.
                return success.ToString();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return "Error occurred.";
            }
        }

        /// <summary>
        /// Soft-deletes each listed reading and returns the total number of rows marked deleted, or
        /// 0 on error. When at least one row changed, it also queues every listed row for
        /// synchronization and removes the linked medication references. Only
        /// TemperatureMeasurementID is read from each item.
        /// </summary>
        public int DeleteSelectedTemperatureMeasurement(List<TemperatureMeasurement> Temperatures)
        {
            try
            {
                ConnectionClass ObjDBHelper = new ConnectionClass();
                int success = 0;
                // Each reading gets its own UPDATE, run immediately. An exception part way through
                // leaves the earlier readings deleted.
                foreach (TemperatureMeasurement temperature in Temperatures)
                {
                    TemperatureMeasurement tempTemperature = temperature;
                    StringBuilder Query = new StringBuilder();
                    Query.Append("Update TemperatureMeasurements set ");
                    Query.Append("IsDeleted = true, ");
                    Query.Append("GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                    Query.Append("DeletedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "' ");
                    // The IsDeleted = false filter makes deleting a row twice harmless: the second
                    // time it counts 0 and does not move DeletedDate.
                    Query.Append("where TemperatureMeasurementID  = " + tempTemperature.TemperatureMeasurementID + " And IsDeleted = false");
                    success += ObjDBHelper.ExecuteNonQuery(Query.ToString());
                }
                // A single changed row is enough to run the follow-up for the whole list.
                if (success > 0)
                {
                    // Every listed ID is re-read and queued, including IDs whose update counted 0
                    // here, provided a row with that ID still exists.
                    foreach (TemperatureMeasurement temperature in Temperatures)
                    {
                        TemperatureMeasurement tempTemperature = temperature;
                        if (!GeneralDeclaration.IsSynchronization)
                            InsertTemperatureMeasurementHistory(SelectTemperatureMeasurementsByTemperatureMeasurementID(tempTemperature.TemperatureMeasurementID));
                    }

                    // The references are built only to carry the measurement IDs whose medication
                    // links should be removed.
                    List<MeasurementMedicationRef> measurementMedicationRefs = new List<MeasurementMedicationRef>();
                    foreach (TemperatureMeasurement temperature in Temperatures)
                    {
                        MeasurementMedicationRef tempInsert = new MeasurementMedicationRef();
                        tempInsert.TemperatureMeasurementID = temperature.TemperatureMeasurementID;
                        measurementMedicationRefs.Add(tempInsert);
                    }

                    MedicationRepository obj_MedicationRepository = new MedicationRepository();
                    // DeviceClassName.Temperature tells the medication repository which kind of
                    // measurement these IDs belong to.
                    obj_MedicationRepository.DeleteMultipleMeasurementMedicationRef(measurementMedicationRefs, DeviceClassName.Temperature);
                }
                // The sum counts rows, not readings. For example, three IDs of which one was
                // already deleted give 2.
                return success;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }

        /// <summary>
        /// Loads one reading by ID, including its comment merged with medication text. Returns null
        /// when no row has that ID, and also when any error occurs.
        /// </summary>
        public TemperatureMeasurement SelectTemperatureMeasurementsByTemperatureMeasurementID(int Id)
        {
            try
            {
                ConnectionClass ObjDBHelper = new ConnectionClass();
                string sql_SelectTemperatureID = "Select * from TemperatureMeasurements WHERE TemperatureMeasurementID = " + Id + "";
                DataTable _dt = ObjDBHelper.ExecuteQuery(sql_SelectTemperatureID).Tables[0];
                // Field<T> with a non-nullable type throws on a database Null, so a row with, for
                // example, an empty DeviceId makes this method log the error and return null.
                return _dt.AsEnumerable().Select(data =>
                           new TemperatureMeasurement
                           {
                               TemperatureMeasurementID = data.Field<int>("TemperatureMeasurementID"),
                               PatientId = data.Field<int>("PatientId"),
                               MeasurementDate = data.Field<DateTime>("MeasurementDate"),
                               MeasurementTime = data.Field<DateTime?>("MeasurementTime"),
                               Fahrenheit = data.Field<decimal>("Fahrenheit"),
                               Celsius = data.Field<decimal>("Celsius"),
                               HasFever = data.Field<bool>("HasFever"),
                               MeasurementType = data.Field<int>("MeasurementType"),
                               Comment = data.Field<string>("Comment"),
                               IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                               IsAddedManually = data.Field<bool>("IsAddedManually"),
                               IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                               DeviceId = data.Field<int>("DeviceId"),
                               CreatedDate = data.Field<DateTime>("CreatedDate"),
                               UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                               DeletedDate = data.Field<DateTime?>("DeletedDate"),
                               IsDeleted = data.Field<bool>("IsDeleted"),
                               GlobalTime = data.Field<DateTime>("GlobalTime"),
                               IsNewRecord = data.Field<bool>("IsNewRecord"),
                               Source = data.Field<string>("Source"),
                               UpdatedSource = data.Field<string>("UpdatedSource"),
                               CommentWithMedication = GeneralMethods.GetCommentWithMedication(data.Field<int>("TemperatureMeasurementID"), data.Field<string>("Comment")),
                           }).FirstOrDefault();
            }
            catch (Exception ex)
            {
                // A null result here looks the same as "not found" to callers such as the history
                // queueing, which then does nothing.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// Returns the non-deleted readings whose PatientId equals the first argument, with dates
        /// from startDate to endDate inclusive, sorted by MeasurementDate. Returns null on error.
        /// </summary>
        public List<TemperatureMeasurement> SelectTemperatureMeasurementsByPatientIdWithDateRange(int TemperatureId, DateTime startDate, DateTime endDate)
        {
            try
            {
                ConnectionClass ObjDBHelper = new ConnectionClass();
                string condition2 = string.Empty;
                // Dates are compared as yyyyMMdd text, so the time of day on startDate and endDate
                // is ignored. A reading late on the end day is still included.
                condition2 = "Format(MeasurementDate,'yyyyMMdd') >= '" + startDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' And Format(MeasurementDate,'yyyyMMdd') <= '" + endDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'";
                // condition2 is never empty at this point, so the trailing " And " is always
                // added. It joins the date range to the IsDeleted filter in the query below.
                if (!string.IsNullOrWhiteSpace(condition2))
                    condition2 += " And ";
                // Ordering is by date only, so readings on the same day come back in whatever
                // order the database returns them.
                string sql_SelectTemperatureID = "Select * from TemperatureMeasurements  WHERE PatientId = " + TemperatureId + " And " + condition2 + " IsDeleted = false order by MeasurementDate";
                DataTable _dt = ObjDBHelper.ExecuteQuery(sql_SelectTemperatureID).Tables[0];
                // HasFever, MeasurementType and DeviceId are not read here and keep their default
                // values in the result. Revision and the associated medication references are
                // filled only by this query method.
                return _dt.AsEnumerable().Select(data =>
                           new TemperatureMeasurement
                           {
                               PatientId = data.Field<int>("PatientId"),
                               MeasurementDate = data.Field<DateTime>("MeasurementDate"),
                               MeasurementTime = data.Field<DateTime?>("MeasurementTime"),
                               Celsius = data.Field<decimal>("Celsius"),
                               Fahrenheit = data.Field<decimal>("Fahrenheit"),
                               IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                               IsAddedManually = data.Field<bool>("IsAddedManually"),
                               IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                               Comment = data.Field<string>("Comment"),
                               GlobalTime = data.Field<DateTime>("GlobalTime"),
                               TemperatureMeasurementID = data.Field<int>("TemperatureMeasurementID"),
                               CreatedDate = data.Field<DateTime>("CreatedDate"),
                               UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                               UpdatedSource = data.Field<string>("UpdatedSource"),
                               Source = data.Field<string>("Source"),
                               DeletedDate = data.Field<DateTime?>("DeletedDate"),
                               IsDeleted = data.Field<bool>("IsDeleted"),
                               Revision = data.Field<int>("Revision"),
                               CommentWithMedication = GeneralMethods.GetCommentWithMedication(data.Field<int>("TemperatureMeasurementID"), data.Field<string>("Comment")),
                               MeasurementMedicationRefToInsert = GeneralMethods.GetAssociatedMeasurementMedication(data.Field<int>("TemperatureMeasurementID"), data.Field<string>("Source")),
                           }).ToList();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// Queues a reading as JSON in the synchronization queue under the TemperatureMeasurements
        /// table name and the reading's patient. A null reading is skipped without error.
        /// Exceptions from serializing or queueing are not caught here and reach the caller.
        /// </summary>
        public void InsertTemperatureMeasurementHistory(TemperatureMeasurement Temperature)
        {
            if (Temperature != null)
            {
                SynchronizationQueue obj_synchronizationQueue = new SynchronizationQueue()
                {
                    TableName = MedicationTableList.TemperatureMeasurements.ToString(),
                    UserId = Temperature.PatientId,
                    RecordData = JsonConvert.SerializeObject(Temperature),
                };
                CommonRepository.InsertSynchronizationQueue(obj_synchronizationQueue);
            }
        }

        /// <summary>
        /// Returns the distinct measurement dates of a patient's non-deleted readings, newest
        /// first, or null on error.
        /// </summary>
        public List<DateTime> GetAllTemperatureMeasurementDatesByPatientId(int patientId, bool includeInGraph)
        {
            try
            {
                ConnectionClass ObjDBHelper = new ConnectionClass();
                string queryString = string.Empty;
                // For graph use, only readings flagged IncludeInGraph count, and dates after today
                // (compared as yyyyMMdd text) are left out.
                if (includeInGraph)
                {
                    queryString = "select Distinct MeasurementDate from TemperatureMeasurements where PatientId = " + patientId + "  and IsDeleted = false and IncludeInGraph = true AND Format(MeasurementDate,'yyyyMMdd') <= '" + DateTime.Now.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'  order by MeasurementDate desc";
                }
                else
                {
                    // Without the graph filter, future dates and readings excluded from the graph
                    // are returned too.
                    queryString = "select Distinct MeasurementDate from TemperatureMeasurements where PatientId = " + patientId + "  and IsDeleted = false order by MeasurementDate desc";
                }
                DataTable TemperatureDatatatable = new DataTable();
                TemperatureDatatatable = ObjDBHelper.ExecuteQuery(queryString).Tables[0];
                List<DateTime> TemperatureMeasureDates;

                // Each row is mapped through a temporary TemperatureMeasurement only to read its
                // MeasurementDate, so the result is a plain list of DateTime values.
                TemperatureMeasureDates = TemperatureDatatatable.AsEnumerable().Select(data => new TemperatureMeasurement()
                {
                    MeasurementDate = data.Field<DateTime>("MeasurementDate"),
                }.MeasurementDate).ToList();
                return TemperatureMeasureDates;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// Merges readings received from synchronization into the local table. Incoming rows are
        /// matched first by Source, then by equal content, and the copy with the later GlobalTime
        /// wins. Returns one 1 for each insert or update queued; an error adds a -1. The queued
        /// statements run together only after every item has been checked.
        /// </summary>
        public List<int> InsertUpdateSyncResponceforTemperature(List<TemperatureMeasurement> TemperatureData)
        {
            List<int> result = new List<int>();
            List<string> insertData = new List<string>(); List<string> updateData = new List<string>();
            ConnectionClass ObjDBHelper = new ConnectionClass();
            try
            {
                // Items are processed in list order, and each lookup sees the database as it was
                // before this call's queued statements run. Two incoming items for the same new
                // Source would therefore both be queued as inserts.
                foreach (TemperatureMeasurement _temp in TemperatureData)
                {
                    // This changes the caller's object, so its GlobalTime stays in UTC after the
                    // call. All comparisons and writes below use the UTC value.
                    _temp.GlobalTime = _temp.GlobalTime.ToUniversalTime();
                    // The Source lookup is limited to the currently selected patient from
                    // GeneralDeclaration, not to the incoming item's PatientId.
                    string sql_DuplicateEntryChecking = "select * from TemperatureMeasurements where Source = '" + EscapeSqlText(_temp.Source.ToString()) + "' AND PatientId = " + GeneralDeclaration.currentSelectedPatientId + "";
                    DataTable ResultTable = new DataTable();
                    ResultTable = ObjDBHelper.ExecuteQuery(sql_DuplicateEntryChecking).Tables[0];

                    // Not found by Source: the incoming reading is either new here or the same
                    // reading already stored under another Source.
                    if (ResultTable == null || ResultTable.Rows.Count == 0)
                    {
                        string condition = string.Empty;
                        // A time clause is added only when the incoming reading has a time. The
                        // clause ends in "And" so the IsDeleted filter can follow it.
                        if (_temp.MeasurementTime != null)
                        {
                            condition = " Format(MeasurementTime,'hh:nn:ss') = '" + _temp.MeasurementTime.Value.ToString("HH:mm:ss", GeneralDeclaration.UserMachineCultureInfo) + "' And";
                        }
                        StringBuilder queryBuilder = new StringBuilder();
                        queryBuilder.Append("Select * from TemperatureMeasurements where ");
                        queryBuilder.Append(" PatientId = " + _temp.PatientId + " And ");
                        queryBuilder.Append(" Format(MeasurementDate,'yyyyMMdd') = '" + _temp.MeasurementDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' And ");
                        // Celsius and Fahrenheit are compared as exact numbers written with
                        // englishCultureInfo, not rounded as in the manual duplicate check. For
                        // example, 37.5 and 37.50 match, but 37.45 and 37.46 do not.
                        queryBuilder.Append(" Celsius = " + _temp.Celsius.ToString(GeneralDeclaration.englishCultureInfo) + " And ");
                        queryBuilder.Append(" Fahrenheit = " + _temp.Fahrenheit.ToString(GeneralDeclaration.englishCultureInfo) + " And ");
                        queryBuilder.Append(condition);
                        queryBuilder.Append(" IsDeleted = false ");
                        DataSet resultTable = new DataSet();
                        resultTable = ObjDBHelper.ExecuteQuery(queryBuilder.ToString());
                        // A same-content local row that is older than the incoming one is
                        // soft-deleted before the incoming copy is inserted. Only the first
                        // matching row is checked.
                        if (resultTable != null && resultTable.Tables[0].Rows.Count > 0 && Convert.ToDateTime(resultTable.Tables[0].Rows[0]["GlobalTime"]) < _temp.GlobalTime)
                        {
                            List<TemperatureMeasurement> _listtemperatureMeasurements = new List<TemperatureMeasurement>();
                            _listtemperatureMeasurements.Add(new TemperatureMeasurement()
                            {
                                TemperatureMeasurementID = Convert.ToInt32(resultTable.Tables[0].Rows[0]["TemperatureMeasurementID"]),
                                UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, Convert.ToString(resultTable.Tables[0].Rows[0]["Source"])),
                            });
                            // This delete runs immediately, not in the batch below. Its history
                            // and medication cleanup also follow the IsSynchronization flag.
                            // UpdatedSource is filled here, but the delete method only reads the
                            // ID.
                            DeleteSelectedTemperatureMeasurement(_listtemperatureMeasurements);
                        }
                        // An insert is queued when there is no same-content row or the local one
                        // is older. An equal or newer local copy means nothing is queued and
                        // nothing is added to the result.
                        if (resultTable == null || resultTable.Tables[0].Rows.Count == 0 || Convert.ToDateTime(resultTable.Tables[0].Rows[0]["GlobalTime"]) < _temp.GlobalTime)
                        {
                            StringBuilder Query = new StringBuilder();
                            Query.Append("Insert Into TemperatureMeasurements (PatientId,MeasurementDate,MeasurementTime,Fahrenheit,Celsius,HasFever,MeasurementType,Comment,IncludeInGraph,IsAddedManually,IsUpdatedManually,DeviceId,CreatedDate,UpdatedDate,Revision,DeletedDate,IsDeleted,GlobalTime,IsNewRecord,Source,UpdatedSource,DeviceClientRelationshipId) values(");
                            Query.Append(_temp.PatientId + ",");
                            Query.Append("'" + _temp.MeasurementDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            if (_temp.MeasurementTime == null)
                            { Query.Append("NULL,"); }
                            else
                            { Query.Append("'" + _temp.MeasurementTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',"); }
                            Query.Append("'" + _temp.Fahrenheit.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            Query.Append("'" + _temp.Celsius.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            Query.Append(_temp.HasFever + ",  ");
                            // A MeasurementType of 0 is replaced with FOREHEAD, both on the object
                            // and in the stored row.
                            if (_temp.MeasurementType == 0)
                            {
                                _temp.MeasurementType = (int)TemperatureMeasurementType.FOREHEAD;
                            }
                            Query.Append(_temp.MeasurementType + ",  ");
                            Query.Append("'" + (_temp.Comment ?? string.Empty).Replace("'", "''") + "',");
                            Query.Append(_temp.IncludeInGraph + ",  ");
                            Query.Append(_temp.IsAddedManually + ",  ");
                            Query.Append(_temp.IsUpdatedManually + ",  ");
                            Query.Append(_temp.DeviceId + ",  ");
                            Query.Append("'" + _temp.CreatedDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            if (_temp.UpdatedDate == null)
                                Query.Append("NULL,");
                            else
                                Query.Append("'" + _temp.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            Query.Append(_temp.Revision.ToString() + ", ");
                            if (_temp.DeletedDate == null)
                                Query.Append("Null, ");
                            else
                                Query.Append("'" + _temp.DeletedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            Query.Append(_temp.IsDeleted + ",");
                            Query.Append("'" + _temp.GlobalTime.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            Query.Append(_temp.IsNewRecord + ",");
                            Query.Append("'" + EscapeSqlText(_temp.Source) + "',");
                            Query.Append("'" + EscapeSqlText(_temp.UpdatedSource) + "',");
                            Query.Append("'" + EscapeSqlText(_temp.DeviceClientRelationshipId) + "'");
                            Query.Append(")");
                            // The statement is only collected here. Nothing is written until the
                            // list is executed after the loop.
                            insertData.Add(Query.ToString());
                            // Each 1 stands for one queued statement, not for a confirmed row
                            // change.
                            result.Add(1);

                        }
                    }
                    else
                    {
                        // Found by Source: the local row is overwritten only when its GlobalTime
                        // is strictly earlier than the incoming one. Equal times keep the local
                        // row.
                        if (Convert.ToDateTime(ResultTable.Rows[0]["GlobalTime"]) < _temp.GlobalTime)
                        {
                            StringBuilder Query = new StringBuilder();
                            Query.Append("Update TemperatureMeasurements set ");
                            Query.Append("MeasurementDate ='" + _temp.MeasurementDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            // A missing incoming time becomes DateTime.MinValue text here, unlike
                            // the insert path, which writes Null.
                            Query.Append("MeasurementTime = '" + _temp.MeasurementTime.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            Query.Append("Fahrenheit ='" + _temp.Fahrenheit.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            Query.Append("Celsius ='" + _temp.Celsius.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            Query.Append("HasFever = " + _temp.HasFever + ",");
                            // The same 0-to-FOREHEAD rule as the insert path is applied inline, so
                            // the incoming object itself is left unchanged on this path.
                            Query.Append("MeasurementType = " + (_temp.MeasurementType == 0 ? (int)TemperatureMeasurementType.FOREHEAD : _temp.MeasurementType) + ",");
                            Query.Append("Comment =");
                            if (_temp.Comment == null)
                                Query.Append("'',");
                            else
                                Query.Append("'" + Convert.ToString(_temp.Comment).Replace("'", "''") + "',");
                            Query.Append("IncludeInGraph = " + _temp.IncludeInGraph + ",");
                            Query.Append("IsAddedManually = " + _temp.IsAddedManually + ",");
                            Query.Append("IsUpdatedManually = " + _temp.IsUpdatedManually + ",");
                            Query.Append("DeviceId = " + _temp.DeviceId + ",");
                            if (_temp.UpdatedDate == null)
                                Query.Append("UpdatedDate=Null,");
                            else
                                Query.Append(" UpdatedDate='" + _temp.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            Query.Append("Revision = " + _temp.Revision + ",");
                            if (_temp.DeletedDate == null)
                                Query.Append("DeletedDate = Null,");
                            else
                                Query.Append("DeletedDate ='" + _temp.DeletedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            Query.Append("IsDeleted = " + _temp.IsDeleted + ",");
                            // GlobalTime is already UTC from the start of the loop, and
                            // ToUniversalTime on a UTC value leaves it unchanged.
                            Query.Append("GlobalTime = '" + _temp.GlobalTime.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo).ToString() + "',");
                            Query.Append("IsNewRecord = " + _temp.IsNewRecord + ",");
                            Query.Append("UpdatedSource = '" + EscapeSqlText(_temp.UpdatedSource) + "',");
                            Query.Append("DeviceClientRelationshipId = '" + EscapeSqlText(_temp.DeviceClientRelationshipId) + "'");
                            // The update matches on Source alone, without the patient filter used
                            // in the lookup.
                            Query.Append(" where Source = '" + EscapeSqlText(_temp.Source) + "'");
                            updateData.Add(Query.ToString());
                            result.Add(1);

                        }

                    }
                }

                // Inserts run before updates, each as one list. If an exception was thrown earlier
                // in the loop, neither list runs.
                ObjDBHelper.ExecuteNonQueryList(insertData);
                ObjDBHelper.ExecuteNonQueryList(updateData);
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // The -1 is added after any 1 values already collected, so callers should look for
                // -1 anywhere in the list rather than just checking its length.
                result.Add(-1);
                return result;
            }
            return result;
        }


        #endregion

        #region TemperatureSettings
        /// <summary>
        /// Creates a patient's temperature unit setting and returns the affected-row count. When
        /// that count is positive and no sync is running, it also reads the new row back and queues
        /// it for synchronization.
        /// </summary>
        public int InsertTemperatureSettings(TemperatureSettings TemperatureSettings)
        {
            int success = 0;
            // This second connection is used only for the query that finds the new ID.
            ConnectionClass objDBHelper1 = new ConnectionClass();
            try
            {
                ConnectionClass ObjDBHelper = new ConnectionClass();
                StringBuilder Query = new StringBuilder();
                Query.Append("Insert into TemperatureSettings (PatientId, TemperatureUnit, Source,CreatedDate,IsNewRecord, GlobalTime) values(");
                Query.Append(TemperatureSettings.PatientId + ",");
                Query.Append("'" + TemperatureSettings.TemperatureUnit + "',");
                Query.Append("'" + EscapeSqlText(TemperatureSettings.Source.ToString()) + "', ");
                Query.Append("'" + TemperatureSettings.CreatedDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                // IsNewRecord is always stored as true, whatever the argument holds.
                Query.Append(true + ", ");
                Query.Append("'" + TemperatureSettings.GlobalTime.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "')");
                success += ObjDBHelper.ExecuteNonQuery(Query.ToString());
                if (success > 0)
                {

                    // As with measurements, the highest TemperatureSettingsID in the table is
                    // taken as the row just inserted.
                    string sql_SelectID = "select max(TemperatureSettingsID) as result from TemperatureSettings";
                    DataTable DT = new DataTable();
                    DT = objDBHelper1.ExecuteQuery(sql_SelectID).Tables[0];
                    int TemperatureSettingsID = DT.AsEnumerable().Select(data => data.Field<int>("result")).FirstOrDefault();
                    if (!GeneralDeclaration.IsSynchronization)
                        InsertTemperatureSettingsHistory(SelectTemperatureSettingsById(TemperatureSettingsID));
                }
                // Returns the number of rows the insert reported.
                return success;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // success keeps any count gained before the exception, so a failure after the
                // insert still returns 1.
                return success;
            }

        }

        /// <summary>
        /// Changes the unit of one settings row by ID, stamping the local update time and UTC
        /// GlobalTime, then queues the row for synchronization outside a sync. Returns the
        /// affected-row count, or whatever count was reached when an exception occurred.
        /// </summary>
        public int UpdateTemperatureSettings(TemperatureSettings TemperatureSettings)
        {
            int success = 0;
            try
            {
                ConnectionClass ObjDBHelper = new ConnectionClass();
                StringBuilder Query = new StringBuilder();
                Query.Append("Update TemperatureSettings set ");
                Query.Append("TemperatureUnit = '" + TemperatureSettings.TemperatureUnit + "', ");
                Query.Append("UpdatedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                Query.Append("UpdatedSource = '" + EscapeSqlText(TemperatureSettings.UpdatedSource) + "', ");
                Query.Append("GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "'");
                // Unlike the measurement update, there is no IsDeleted filter, so a deleted
                // settings row can still be changed.
                Query.Append("where TemperatureSettingsID = " + TemperatureSettings.TemperatureSettingsID + "");
                success += ObjDBHelper.ExecuteNonQuery(Query.ToString());
                if (success > 0)
                {
                    if (!GeneralDeclaration.IsSynchronization)
                        InsertTemperatureSettingsHistory(SelectTemperatureSettingsById(TemperatureSettings.TemperatureSettingsID));
                }
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return success;
            }
            return success;

        }

        /// <summary>
        /// Loads one settings row by ID. Returns null when there is none or when any error occurs.
        /// </summary>
        public TemperatureSettings SelectTemperatureSettingsById(int Id)
        {
            try
            {
                ConnectionClass ObjDBHelper = new ConnectionClass();
                string sql_SelectLocalSettingsID = "select *  from TemperatureSettings where  TemperatureSettingsID = " + Id;
                DataTable _dt = new DataTable();
                _dt = ObjDBHelper.ExecuteQuery(sql_SelectLocalSettingsID).Tables[0];
                // Only the first row is used. A database Null in a non-nullable column such as
                // IsDeleted throws and leads to the null return.
                return _dt.AsEnumerable().Select(data =>
                         new TemperatureSettings
                         {
                             TemperatureSettingsID = data.Field<int>("TemperatureSettingsID"),
                             PatientId = data.Field<int>("PatientId"),
                             TemperatureUnit = data.Field<int>("TemperatureUnit"),
                             CreatedDate = data.Field<DateTime>("CreatedDate"),
                             UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                             IsDeleted = data.Field<bool>("IsDeleted"),
                             IsNewRecord = data.Field<bool>("IsNewRecord"),
                             GlobalTime = data.Field<DateTime>("GlobalTime"),
                             Source = data.Field<string>("Source"),
                             UpdatedSource = data.Field<string>("UpdatedSource"),
                         }).FirstOrDefault();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// Returns the settings rows of every patient, reading only ID, patient, unit, GlobalTime
        /// and the two source fields. Other properties keep their defaults. Returns null on error.
        /// </summary>
        public List<TemperatureSettings> SelectAllTemperatureSettings()
        {
            try
            {
                ConnectionClass ObjDBHelper = new ConnectionClass();
                // The column list must cover every column read by the mapping below, because Field
                // on a missing column throws.
                string strQuery = "select TemperatureSettingsID, PatientId, TemperatureUnit, GlobalTime, Source, UpdatedSource from TemperatureSettings";
                DataTable dt = new DataTable();
                dt = ObjDBHelper.ExecuteQuery(strQuery).Tables[0];
                return dt.AsEnumerable().Select(data =>
                         new TemperatureSettings
                         {
                             TemperatureSettingsID = data.Field<int>("TemperatureSettingsID"),
                             PatientId = data.Field<int>("PatientId"),
                             TemperatureUnit = data.Field<int>("TemperatureUnit"),
                             GlobalTime = data.Field<DateTime>("GlobalTime"),
                             Source = data.Field<string>("Source"),
                             UpdatedSource = data.Field<string>("UpdatedSource"),
                         }).ToList();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// Queues a settings row as JSON under the TemperatureSettings table name. Returns the
        /// queue's result, or 0 when the argument is null or an error occurs.
        /// </summary>
        public int InsertTemperatureSettingsHistory(TemperatureSettings TemperatureSettings)
        {
            try
            {
                if (TemperatureSettings != null)
                {
                    SynchronizationQueue obj_synchronizationQueue = new SynchronizationQueue()
                    {
                        TableName = MedicationTableList.TemperatureSettings.ToString(),
                        UserId = TemperatureSettings.PatientId,
                        RecordData = JsonConvert.SerializeObject(TemperatureSettings),
                    };
                    // Passes on the value returned by CommonRepository unchanged.
                    return CommonRepository.InsertSynchronizationQueue(obj_synchronizationQueue);
                }
                else
                {
                    // Null happens when the read-back after an insert or update found no row.
                    // Nothing is queued in that case.
                    return 0;
                }
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }
        /// <summary>
        /// Merges incoming settings rows: match by Source for the current patient, else fall back
        /// to any row of that patient, else insert. The later GlobalTime wins. Returns a single 1
        /// after the whole loop, or a -1 if anything failed, whatever number of rows changed.
        /// </summary>
        public List<int> InsertUpdateSyncResponceforTemperatureSettings(List<TemperatureSettings> TemperaturesettingsData)
        {
            List<int> result = new List<int>();
            ConnectionClass objDBHelper = new ConnectionClass();
            List<string> mediactioninsertData = new List<string>();
            try
            {
                ConnectionClass objDBHelper1 = new ConnectionClass();
                foreach (TemperatureSettings obj in TemperaturesettingsData)
                {
                    // Like the measurement merge, this converts the caller's object to UTC in
                    // place before any comparison.
                    obj.GlobalTime = obj.GlobalTime.ToUniversalTime();
                    objDBHelper1 = new ConnectionClass();
                    // The lookup uses the globally selected patient, not obj.PatientId.
                    string strQuery = "select * from TemperatureSettings where Source = '" + EscapeSqlText(obj.Source.ToString()) + "' AND PatientID = " + GeneralDeclaration.currentSelectedPatientId + "";
                    DataTable dt = new DataTable();
                    dt = objDBHelper1.ExecuteQuery(strQuery).Tables[0];

                    // A row with the same Source exists, so its values are replaced only when the
                    // incoming copy is newer.
                    if (dt != null && dt.Rows.Count > 0)
                    {

                        // Equal GlobalTime values keep the local row unchanged.
                        if (Convert.ToDateTime(dt.Rows[0]["GlobalTime"]) < obj.GlobalTime)
                        {
                            StringBuilder Query = new StringBuilder();
                            Query.Append("Update TemperatureSettings set ");
                            Query.Append("TemperatureUnit = '" + obj.TemperatureUnit + "', ");
                            Query.Append("GlobalTime = '" + obj.GlobalTime.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            Query.Append("UpdatedSource = '" + EscapeSqlText(obj.UpdatedSource) + "',");
                            if (obj.UpdatedDate == null)
                                Query.Append("UpdatedDate=Null");
                            else
                                Query.Append(" UpdatedDate='" + obj.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "' ");
                            // This update matches on Source only.
                            Query.Append(" where Source = '" + EscapeSqlText(obj.Source.ToString()) + "' ");
                            mediactioninsertData.Add(Query.ToString());
                            objDBHelper.ExecuteNonQueryList(mediactioninsertData);
                        }
                    }
                    else
                    {
                        // No row with this Source: any existing row of the current patient stands
                        // for the same setting under a different Source.
                        string sqlquery = "select * from TemperatureSettings where PatientID = " + GeneralDeclaration.currentSelectedPatientId + "";
                        DataTable _dt = new DataTable();
                        _dt = objDBHelper.ExecuteQuery(sqlquery).Tables[0];
                        if (_dt != null && _dt.Rows.Count > 0)
                        {

                            // Only the first row of the patient is compared.
                            if (Convert.ToDateTime(_dt.Rows[0]["GlobalTime"]) < obj.GlobalTime)
                            {
                                StringBuilder Query = new StringBuilder();
                                Query.Append("Update TemperatureSettings set ");
                                Query.Append("TemperatureUnit = '" + obj.TemperatureUnit + "', ");
                                Query.Append("GlobalTime = '" + obj.GlobalTime.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                                Query.Append("UpdatedSource = '" + EscapeSqlText(obj.UpdatedSource) + "',");
                                if (obj.UpdatedDate == null)
                                    Query.Append("UpdatedDate=Null");
                                else
                                    Query.Append(" UpdatedDate='" + obj.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "' ");
                                // This update matches on obj.PatientId, so it changes every
                                // settings row of that patient, while the lookup above used the
                                // selected patient.
                                Query.Append(" where PatientId = " + obj.PatientId);
                                mediactioninsertData.Add(Query.ToString());
                                objDBHelper.ExecuteNonQueryList(mediactioninsertData);
                            }
                            else
                            {
                                // If the local row is newer or equally new, its unit and time
                                // are kept and only the incoming Source replaces the local one.
                                // After that, later merges can match this row by Source.
                                StringBuilder Query = new StringBuilder();
                                Query.Append("Update TemperatureSettings set ");
                                Query.Append("Source = '" + EscapeSqlText(obj.Source) + "'");
                                Query.Append(" where PatientId = " + obj.PatientId);
                                mediactioninsertData.Add(Query.ToString());
                                objDBHelper.ExecuteNonQueryList(mediactioninsertData);
                            }
                        }
                        else
                        {

                            // The patient has no settings row yet, so the incoming one is inserted
                            // with IsNewRecord set to true.
                            StringBuilder Query = new StringBuilder();
                            Query.Append("Insert into TemperatureSettings (PatientId, TemperatureUnit, Source,CreatedDate,IsNewRecord, GlobalTime) values(");
                            Query.Append(obj.PatientId + ",");
                            Query.Append("'" + obj.TemperatureUnit + "',");
                            Query.Append("'" + EscapeSqlText(obj.Source.ToString()) + "', ");
                            Query.Append("'" + obj.CreatedDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            Query.Append(true + ", ");
                            Query.Append("'" + obj.GlobalTime.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "')");
                            objDBHelper.ExecuteNonQuery(Query.ToString());
                        }
                    }
                }

                // One 1 is added only after every item has been processed without an exception.
                result.Add(1);

            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // Statements run before the error have already been executed and are not undone.
                result.Add(-1);
                return result;
            }
            return result;
        }

        /// <summary>
        /// Returns a patient's non-deleted reading with the greatest MeasurementTime, or null when
        /// there is none or an error occurs. Ordering uses MeasurementTime only, so MeasurementDate
        /// has no part in which row comes first.
        /// </summary>
        public TemperatureMeasurement SelectLastTemperatureMeasurementByPatientId(int patientId)
        {
            try
            {
                ConnectionClass ObjDBHelper = new ConnectionClass();
                // Every non-deleted row of the patient is loaded even though only the first one is
                // used.
                string sql_SelectTemperatureID = "SELECT * from TemperatureMeasurements Where TemperatureMeasurements.IsDeleted = false  and TemperatureMeasurements.PatientId = " + patientId + " order by TemperatureMeasurements.MeasurementTime desc";
                DataTable _dt = ObjDBHelper.ExecuteQuery(sql_SelectTemperatureID).Tables[0];
                // Empty results return null directly, which matches what FirstOrDefault would give
                // anyway.
                if (_dt != null && _dt.Rows.Count > 0)
                {
                    return _dt.AsEnumerable().Select(data =>
                               new TemperatureMeasurement
                               {
                                   TemperatureMeasurementID = data.Field<int>("TemperatureMeasurementID"),
                                   PatientId = data.Field<int>("PatientId"),
                                   MeasurementDate = data.Field<DateTime>("MeasurementDate"),
                                   MeasurementTime = data.Field<DateTime?>("MeasurementTime"),
                                   Fahrenheit = data.Field<decimal>("Fahrenheit"),
                                   Celsius = data.Field<decimal>("Celsius"),
                                   HasFever = data.Field<bool>("HasFever"),
                                   MeasurementType = data.Field<int>("MeasurementType"),
                                   Comment = data.Field<string>("Comment"),
                                   IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                                   IsAddedManually = data.Field<bool>("IsAddedManually"),
                                   IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                                   DeviceId = data.Field<int>("DeviceId"),
                                   CreatedDate = data.Field<DateTime>("CreatedDate"),
                                   UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                                   DeletedDate = data.Field<DateTime?>("DeletedDate"),
                                   IsDeleted = data.Field<bool>("IsDeleted"),
                                   GlobalTime = data.Field<DateTime>("GlobalTime"),
                                   IsNewRecord = data.Field<bool>("IsNewRecord"),
                                   Source = data.Field<string>("Source"),
                                   UpdatedSource = data.Field<string>("UpdatedSource"),
                                   CommentWithMedication = GeneralMethods.GetCommentWithMedication(data.Field<int>("TemperatureMeasurementID"), data.Field<string>("Comment")),
                               }).FirstOrDefault();
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// Finds a reading by its Source, including deleted rows, since there is no IsDeleted
        /// filter. Returns null when nothing matches or on error.
        /// </summary>
        public TemperatureMeasurement SelectMeasurementsBySource(string source)
        {
            try
            {
                ConnectionClass ObjDBHelper = new ConnectionClass();
                // A null source is searched as an empty string, and single quotes are doubled just
                // as EscapeSqlText would do.
                string sql_SelectMeasurementsBySource = "Select * from TemperatureMeasurements WHERE Source = '" + (source ?? string.Empty).Replace("'", "''") + "'";
                DataTable _dt = ObjDBHelper.ExecuteQuery(sql_SelectMeasurementsBySource).Tables[0];
                // Several rows with the same Source would all be mapped, but only the first is
                // returned.
                return _dt.AsEnumerable().Select(data =>
                           new TemperatureMeasurement
                           {
                               TemperatureMeasurementID = data.Field<int>("TemperatureMeasurementID"),
                               PatientId = data.Field<int>("PatientId"),
                               MeasurementDate = data.Field<DateTime>("MeasurementDate"),
                               MeasurementTime = data.Field<DateTime?>("MeasurementTime"),
                               Fahrenheit = data.Field<decimal>("Fahrenheit"),
                               Celsius = data.Field<decimal>("Celsius"),
                               HasFever = data.Field<bool>("HasFever"),
                               MeasurementType = data.Field<int>("MeasurementType"),
                               Comment = data.Field<string>("Comment"),
                               IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                               IsAddedManually = data.Field<bool>("IsAddedManually"),
                               IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                               DeviceId = data.Field<int>("DeviceId"),
                               CreatedDate = data.Field<DateTime>("CreatedDate"),
                               UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                               DeletedDate = data.Field<DateTime?>("DeletedDate"),
                               IsDeleted = data.Field<bool>("IsDeleted"),
                               GlobalTime = data.Field<DateTime>("GlobalTime"),
                               IsNewRecord = data.Field<bool>("IsNewRecord"),
                               Source = data.Field<string>("Source"),
                               UpdatedSource = data.Field<string>("UpdatedSource"),
                               CommentWithMedication = GeneralMethods.GetCommentWithMedication(data.Field<int>("TemperatureMeasurementID"), data.Field<string>("Comment")),
                           }).FirstOrDefault();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        #endregion

    }
}
