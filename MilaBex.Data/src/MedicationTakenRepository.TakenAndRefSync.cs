/*
 * Brings incoming medication-taken records and measurement-medication links into the local
 * database, and reads medication masters and links back into entity lists. For each incoming
 * MedicationTaken, a lookup by Source under the currently selected patient decides between an
 * insert and an update. An insert is also guarded by a duplicate check on patient, date, time and
 * medication source, and GlobalTime comparisons pick the newer copy. The SQL text is queued during
 * the loop and run as batches afterwards, with older duplicates handed to
 * DeleteSelectedMeasurements for soft deletion. The link sync only inserts rows whose Source is
 * new, and every text value passes through EscapeSqlText before it is placed in a quoted literal.
 */
namespace MilaBex.Data
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using MilaBex.Core;
    using MilaBex.Core.Entity;
    using static MilaBex.Core.Enums;


    public partial class MedicationTakenRepository
    {
        /// <summary>
        /// Returns one 1 for each queued insert or update; items whose stored copy is equal or
        /// newer add nothing. For example, with three items (one new, one newer than its stored
        /// row, one older than its stored row) the result is [1, 1]. An empty input yields an empty
        /// list, and the batches run with nothing in them.
        /// </summary>
        public List<int> InsertUpdateSyncResponceforMedicationTaken(List<MedicationTaken> medicationTakenData)
        {
            List<int> result = new List<int>();
            // Holds only the id and UpdatedSource of each older duplicate, which is all
            // DeleteSelectedMeasurements reads.
            List<MedicationTaken> pendingDeletes = new List<MedicationTaken>();

            List<string> insertStringList = new List<string>();
            List<string> updateStringList = new List<string>();
            ConnectionClass objDL = new ConnectionClass();
            try
            {
                foreach (var item in medicationTakenData)
                {
                    // A fresh connection object is made for each item; the instance left after the
                    // loop (or the initial one, when the input is empty) runs the batches.
                    objDL = new ConnectionClass();
                    // The Source lookup is scoped to GeneralDeclaration.currentSelectedPatientId,
                    // not to item.PatientId, while the insert below writes item.PatientId.
                    var selectQuery = "select * from MedicationTaken where Source = '" + EscapeSqlText(item.Source.ToString()) + "' AND PatientID = " + GeneralDeclaration.currentSelectedPatientId;
                    var dt = new DataTable();

                    dt = objDL.ExecuteQuery(selectQuery).Tables[0];

                    if (dt is null || dt.Rows.Count == 0)
                    {
                        // Insert
                        var queryString = new StringBuilder();
                        var querystrIschkingDuplicate = string.Empty;
                        var dtCheckDuplicate = new DataTable();
                        // The stored date and time are formatted to text in the database and
                        // compared with the item's date as yyyyMMdd and its time as HH:mm:ss. Only
                        // undeleted rows with the same MedicationSource count as duplicates.
                        querystrIschkingDuplicate = "select * from MedicationTaken where Patientid = " + item.PatientId + " And Format(MedicationTakenDate,'yyyyMMdd') = '" + item.MedicationTakenDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' And Format(MedicationTakenTime,'hh:nn:ss') = '" + item.MedicationTakenTime.ToString("HH:mm:ss", GeneralDeclaration.UserMachineCultureInfo) + "' And MedicationSource = '" + EscapeSqlText(item.MedicationSource) + "' And Isdeleted = false";
                        dtCheckDuplicate = objDL.ExecuteQuery(querystrIschkingDuplicate).Tables[0];
                        // Only the first duplicate row is compared. If its GlobalTime is older
                        // than the incoming one, it is soft-deleted after the queued inserts
                        // have run, so the newer copy replaces it.
                        if (dtCheckDuplicate != null && dtCheckDuplicate.Rows.Count > 0 && Convert.ToDateTime(dtCheckDuplicate.Rows[0]["GlobalTime"]) < item.GlobalTime)
                        {
                            var objMedicationtaken = new List<MedicationTaken>();
                            objMedicationtaken.Add(new MedicationTaken() { MedicationTakenId = Convert.ToInt32(dtCheckDuplicate.Rows[0]["MedicationTakenId"]), UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, Convert.ToString(dtCheckDuplicate.Rows[0]["Source"])) });

                            pendingDeletes.AddRange(objMedicationtaken);
                        }
                        // The insert goes ahead when there is no duplicate or when the first
                        // duplicate is older. For example, if the duplicate's GlobalTime is 10:00
                        // and the incoming one is 10:05, the insert is queued and the duplicate is
                        // queued for deletion; if the incoming one is 09:55, the item is dropped.
                        if (dtCheckDuplicate == null || dtCheckDuplicate.Rows.Count == 0 || Convert.ToDateTime(dtCheckDuplicate.Rows[0]["GlobalTime"]) < item.GlobalTime)
                        {

                            queryString.Append("INSERT INTO MedicationTaken");
                            // The 18 columns listed here must stay in the same order as the values
                            // appended below.
                            queryString.Append("(PatientId,MedicationId, MedicationTakenDate, MedicationTakenTime,MedicationName,Strength,StrengthUnit,Dose,DoseUnit,HowTaken,HowOftenTaken,ReasonForTaking,[Note],CreatedDate,GlobalTime,Source,MedicationSource,IsDeleted)");
                            queryString.Append("VALUES(");
                            queryString.Append(item.PatientId + ",");
                            queryString.Append(item.MedicationId + ",'");
                            // Dates and times are written as quoted text in the user machine's
                            // culture.
                            queryString.Append(item.MedicationTakenDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "','");
                            queryString.Append(item.MedicationTakenTime.ToString(GeneralDeclaration.UserMachineCultureInfo) + "','");
                            queryString.Append(EscapeSqlText(item.MedicationName) + "',");
                            // Numbers use the invariant culture, so 2.5 is written as 2.5 and not
                            // 2,5, whatever the machine's locale.
                            queryString.Append(Convert.ToString(item.Strength, CultureInfo.InvariantCulture) + ",'");
                            // On insert, a null text field becomes an empty string; the update
                            // path below writes NULL instead.
                            if (item.StrengthUnit != null)
                                queryString.Append(EscapeSqlText(item.StrengthUnit) + "',");
                            else
                                queryString.Append("',");

                            queryString.Append(Convert.ToString(item.Dose, CultureInfo.InvariantCulture) + ",");

                            if (item.DoseUnit != null)
                                queryString.Append("'" + EscapeSqlText(item.DoseUnit) + "',");
                            else
                                queryString.Append("'',");

                            if (item.HowTaken != null)
                                queryString.Append("'" + EscapeSqlText(item.HowTaken) + "',");
                            else
                                queryString.Append("'',");

                            if (item.HowOftenTaken != null)
                                queryString.Append("'" + EscapeSqlText(item.HowOftenTaken) + "',");
                            else
                                queryString.Append("'',");

                            if (item.ReasonForTaking != null)
                                queryString.Append("'" + EscapeSqlText(item.ReasonForTaking) + "',");
                            else
                                queryString.Append("'',");

                            // The trailing quote opens the literal for CreatedDate.
                            if (item.Note != null)
                                queryString.Append("'" + EscapeSqlText(item.Note) + "','");
                            else
                                queryString.Append("'','");

                            // CreatedDate and GlobalTime must be non-null. A null throws, the
                            // catch adds -1, and none of the queued statements run.
                            queryString.Append(item.CreatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "','");
                            queryString.Append(item.GlobalTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "','");
                            queryString.Append(EscapeSqlText(item.Source) + "','");
                            queryString.Append(EscapeSqlText(item.MedicationSource) + "',");
                            // A bool concatenated into the string is written as True or False.
                            queryString.Append(item.IsDeleted + ")");

                            insertStringList.Add(queryString.ToString());
                            result.Add(1);
                        }
                    }
                    else
                    {
                        var q = new StringBuilder();
                        // The stored row is replaced only when its GlobalTime is older; an equal
                        // or newer stored row is left untouched and adds nothing to the result.
                        if (Convert.ToDateTime(dt.Rows[0]["GlobalTime"]) < item.GlobalTime)
                        {
                            q.Append("Update MedicationTaken set Note = ");
                            if (item.Note == null)
                                q.Append("'',");
                            else
                                q.Append("'" + Convert.ToString(item.Note).Replace("'", "''") + "',");
                            q.Append("MedicationTakenDate = '" + item.MedicationTakenDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            q.Append("MedicationTakenTime = '" + item.MedicationTakenTime.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            q.Append("MedicationName = '" + EscapeSqlText(item.MedicationName) + "',");
                            q.Append("Strength = " + Convert.ToString(item.Strength, CultureInfo.InvariantCulture) + ",");
                            if (item.StrengthUnit != null)
                            {
                                q.Append("StrengthUnit = '" + EscapeSqlText(item.StrengthUnit) + "',");
                            }
                            else
                            {
                                q.Append("StrengthUnit = NULL,");
                            }
                            q.Append("Dose = " + Convert.ToString(item.Dose, CultureInfo.InvariantCulture) + ",");
                            if (item.DoseUnit != null)
                            {
                                q.Append("DoseUnit = '" + EscapeSqlText(item.DoseUnit) + "',");
                            }
                            else
                            {
                                q.Append("DoseUnit = NULL,");
                            }
                            if (item.HowTaken != null)
                            {
                                q.Append("HowTaken = '" + EscapeSqlText(item.HowTaken) + "',");
                            }
                            else
                            {
                                q.Append("HowTaken = NULL,");
                            }
                            if (item.HowOftenTaken != null)
                            {
                                q.Append("HowOftenTaken = '" + EscapeSqlText(item.HowOftenTaken) + "',");
                            }
                            else
                            {
                                q.Append("HowOftenTaken = NULL,");
                            }
                            if (item.ReasonForTaking != null)
                            {
                                q.Append("ReasonForTaking = '" + EscapeSqlText(item.ReasonForTaking) + "',");
                            }
                            else
                            {
                                q.Append("ReasonForTaking = NULL,");
                            }

                            q.Append("GlobalTime = '" + item.GlobalTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            // This is the last SET column, so it has no trailing comma. Source,
                            // MedicationSource and CreatedDate are never changed by the update.
                            q.Append(" IsDeleted = " + item.IsDeleted);
                            // The WHERE clause uses the same Source and patient as the select at
                            // the top of the loop, so it updates the row that was compared.
                            q.Append(" where Source = '" + EscapeSqlText(item.Source.ToString()) + "' AND PatientID = " + GeneralDeclaration.currentSelectedPatientId);
                            result.Add(1);
                            updateStringList.Add(q.ToString());
                        }
                    }
                }

                // All statements run only after every item has been checked, with inserts before
                // updates. The select queries in the loop therefore see the table as it was before
                // this batch. Older duplicates are soft-deleted once the inserts have run.
                objDL.ExecuteNonQueryList(insertStringList);
                // The count returned here is ignored. Errors inside DeleteSelectedMeasurements are
                // logged there and return 0, so the updates still run.
                if (pendingDeletes.Count > 0)
                    this.DeleteSelectedMeasurements(pendingDeletes);
                objDL.ExecuteNonQueryList(updateStringList);
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // After a failure, -1 is appended after any 1s already collected. If the failure
                // happens inside the loop, none of the queued statements run.
                result.Add(-1);
            }

            return result;
        }

        /// <summary>
        /// Soft-deletes each given row by MedicationTakenId and returns the total number of
        /// affected rows, using only MedicationTakenId and UpdatedSource from each item. An empty
        /// list returns 0. An exception is logged and returns 0, even if some updates had already
        /// run.
        /// </summary>
        public int DeleteSelectedMeasurements(List<MedicationTaken> measurements)
        {
            try
            {
                ConnectionClass objDL = new ConnectionClass();
                int count = 0;
                foreach (var measurement in measurements)
                {
                    StringBuilder q = new StringBuilder();
                    q.Append("Update MedicationTaken set ");
                    q.Append("IsDeleted = true, ");
                    q.Append("UpdatedSource = '" + EscapeSqlText(measurement.UpdatedSource) + "',");
                    // GlobalTime is stamped with the current UTC time, while DeletedDate below
                    // gets local time.
                    q.Append(" GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                    q.Append("DeletedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "' ");
                    q.Append("where MedicationTakenId  = " + measurement.MedicationTakenId);

                    // An id that matches no row adds 0 to the count.
                    count += objDL.ExecuteNonQuery(q.ToString());
                }

                // History is written only when at least one row changed, and never while a
                // synchronization is in progress. Deletes made from the sync path
                // (InsertUpdateSyncResponceforMedicationTaken) therefore leave no history entry.
                if (count > 0)
                    foreach (var measurement in measurements)
                    {
                        // Once any row has changed, history is written for every item in the list,
                        // including ids that matched no row. Each item is fetched by its id after
                        // the update.
                        if (!GeneralDeclaration.IsSynchronization)
                            this.InsertMeasurementHistory(this.SelectMeasurementsByMeasurementId(measurement.MedicationTakenId));
                    }
                return count;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }

        /// <summary>
        /// Inserts link rows whose Source does not yet exist for the selected patient. Rows that
        /// already exist are left as they are, whatever their GlobalTime. The result is empty on
        /// success and [-1] after a logged failure.
        /// </summary>
        public List<int> InsertUpdateSyncResponceforMedicationsRef(List<MeasurementMedicationRef> measurementMedicationRefList)
        {
            List<int> result = new List<int>();

            List<string> insertStringList = new List<string>();
            List<string> updateStringList = new List<string>();
            ConnectionClass objDL = new ConnectionClass();
            try
            {
                foreach (var item in measurementMedicationRefList)
                {
                    objDL = new ConnectionClass();
                    var selectQuery = "select * from [MeasurementMedicationRef] where Source = '" + EscapeSqlText(item.Source.ToString()) + "' AND PatientID = " + GeneralDeclaration.currentSelectedPatientId;
                    var dt = new DataTable();

                    dt = objDL.ExecuteQuery(selectQuery).Tables[0];

                    if (dt is null || dt.Rows.Count == 0)
                    {
                        // Insert
                        var queryString = new StringBuilder();
                        queryString.Append("INSERT INTO MeasurementMedicationRef");
                        // These 20 columns must match the order of the values below.
                        // BPMeasurementId is written to the MeasurementID column, and
                        // GetSelectedMeasurementMedicationRefByPatientID maps it back the same
                        // way.
                        queryString.Append("(MedicationId, GlucoseMeasurementId, MeasurementID,ScaleMeasurementID, ASMeasurementDetailID, SleepMasterId,POMeasurementID, PulseMeasurementID, PatientId, Dose, DoseUnit, HowOftenTaken, CreatedDate,UpdatedDate,DeletedDate,RevisionCount,GlobalTime,Source ,UpdatedSource, IsDeleted)");
                        queryString.Append("VALUES(");
                        queryString.Append(item.MedicationId + ",");
                        // A missing measurement id is written as a bare NULL; otherwise the number
                        // is written unquoted.
                        queryString.Append((item.GlucoseMeasurementId == null ? "NULL" : item.GlucoseMeasurementId.ToString()) + ",");
                        queryString.Append((item.BPMeasurementId == null ? "NULL" : item.BPMeasurementId.ToString()) + ",");
                        queryString.Append((item.ScaleMeasurementId == null ? "NULL" : item.ScaleMeasurementId.ToString()) + ",");
                        queryString.Append((item.ASMeasurementDetailId == null ? "NULL" : item.ASMeasurementDetailId.ToString()) + ",");
                        queryString.Append((item.SleepMasterId == null ? "NULL" : item.SleepMasterId.ToString()) + ",");
                        queryString.Append((item.POMeasurementID == null ? "NULL" : item.POMeasurementID.ToString()) + ",");
                        queryString.Append((item.PulseMeasurementID == null ? "NULL" : item.PulseMeasurementID.ToString()) + ",");

                        queryString.Append(item.PatientId + ",");
                        // Dose is quoted and formatted in the user machine's culture, so 2.5
                        // becomes '2,5' under a culture that uses a decimal comma.
                        queryString.Append("'" + item.Dose.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        // EscapeSqlText passes null through, and concatenating null gives an empty
                        // string, so a null DoseUnit or HowOftenTaken is stored as ''.
                        queryString.Append("'" + EscapeSqlText(item.DoseUnit) + "',");
                        queryString.Append("'" + EscapeSqlText(item.HowOftenTaken) + "',");
                        queryString.Append("'" + item.CreatedDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        if (item.UpdatedDate == null)
                            queryString.Append("Null" + ",");
                        else
                            queryString.Append("'" + item.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");

                        if (item.DeletedDate == null)
                            queryString.Append("Null" + ",");
                        else
                            queryString.Append("'" + item.DeletedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");

                        queryString.Append(item.RevisionCount + ", ");
                        // A null GlobalTime throws here, and the whole batch is skipped with -1
                        // added to the result.
                        queryString.Append("'" + item.GlobalTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        queryString.Append("'" + EscapeSqlText(item.Source) + "',");
                        queryString.Append("'" + EscapeSqlText(item.UpdatedSource) + "',");
                        queryString.Append(item.IsDeleted + ")");

                        insertStringList.Add(queryString.ToString());
                    }
                }

                objDL.ExecuteNonQueryList(insertStringList);
                objDL.ExecuteNonQueryList(updateStringList);
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                result.Add(-1);
            }

            return result;
        }

        /// <summary>
        /// Reads every undeleted medication master, with no exception handling, so database errors
        /// reach the caller. A DBNull in a non-nullable column, such as CreatedDate or
        /// RevisionCount, makes Field throw.
        /// </summary>
        public List<MedicationMaster> GetallmedicationMasterlist()
        {
            ConnectionClass objDL = new ConnectionClass();
            string q = "select * from MedicationMaster where IsDeleted = false";
            DataTable dt = new DataTable();

            dt = objDL.ExecuteQuery(q).Tables[0];
            return dt.AsEnumerable().Select(data => new MedicationMaster
            {
                MedicationId = data.Field<int>("MedicationId"),
                MedicationName = data.Field<string>("MedicationName"),
                CreatedDate = data.Field<DateTime>("CreatedDate"),
                UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                Revision = HelperMethods.ConvertToInt(data.Field<int>("Revision")),
                DeletedDate = data.Field<DateTime?>("DeletedDate"),
                IsDeleted = data.Field<bool>("IsDeleted"),
                RevisionCount = data.Field<int>("RevisionCount"),
                GlobalTime = data.Field<DateTime?>("GlobalTime"),
            }).ToList();
        }

        /// <summary>
        /// Returns the undeleted links for patientId, or null both when there are none and after a
        /// logged error, so callers must check for null. SleepMasterId, the dates and GlobalTime
        /// are not read back. The shared oConnectionClass field is replaced on each call.
        /// </summary>
        public List<MeasurementMedicationRef> GetSelectedMeasurementMedicationRefByPatientID(int patientId)
        {
            try
            {

                this.oConnectionClass = new ConnectionClass();
                var query = "SELECT * FROM MeasurementMedicationRef where IsDeleted = 0";
                query = query + " and PatientId=" + patientId;
                DataTable dt = new DataTable();
                dt = oConnectionClass.ExecuteQuery(query).Tables[0];
                if (dt != null && dt.Rows.Count > 0)
                {
                    return dt.AsEnumerable().Select(data => new MeasurementMedicationRef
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
                        PatientId = data.Field<int>("PatientID"),
                        Source = data.Field<string>("Source"),
                    }).ToList();

                }
            }
            catch (Exception ex)
            {
                MilaBex.Core.HelperMethods.ApplicationErrorLog(MilaBex.Core.GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
            return null;
        }

        /// <summary>
        /// Doubles single quotes so the text fits inside a quoted SQL literal, so it's becomes
        /// it''s. Null stays null, and concatenating it yields an empty string.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

    }
}
