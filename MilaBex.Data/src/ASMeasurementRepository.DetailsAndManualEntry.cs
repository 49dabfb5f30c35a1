/*
 * Reads, soft-deletes, inserts and updates activity-sensor measurement detail rows and their
 * parent ASMeasurements rows by building SQL text and running it through ConnectionClass. Most
 * writes that change rows are followed, depending on global flags, by re-reading the detail row
 * with SelectASMeasurementsDetailsById and handing it to InsetASMeasurementDetailHistory. Deletes
 * and manual inserts also maintain MeasurementMedicationRef rows through MedicationRepository.
 * Shared state in GeneralDeclaration (isDuplicateCheck, IsSynchronization, UserMachineCultureInfo)
 * decides whether history is written and how dates and numbers are formatted. Failures are logged
 * and turned into null, 0 or "Error occurred." instead of being thrown.
 */
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace MilaBex.Data
{
    public partial class ASMeasurementRepository
    {
        /// <summary>
        /// Select ASMeasurements Details.
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public ASMeasurementDetails SelectASMeasurementsDetailsById(int Id)
        {
            try
            {
                UserRepository userRepository = new UserRepository();

                // Only DeviceClassId is used to filter here, so this list holds every
                // activity-sensor device known to UserRepository, whichever patient the row
                // belongs to.
                var Devices = userRepository.GetAllDevices().Where(t => t.DeviceClassId == (int)DeviceClassName.ActivitySensor).ToList();
                ConnectionClass connection = new ConnectionClass();
                // Id is an int, so it is appended as a bare number with no quoting.
                string strSQL = "SELECT * FROM ASMeasurementDetails where ASMeasurementDetailID= " + Id;
                DataTable table = connection.ExecuteQuery(strSQL).Tables[0];
                // Field<int>, Field<DateTime> and Field<Boolean> throw on a DBNull column, and
                // that lands in the catch below. A null MeasurementTime becomes DateTime.MinValue
                // instead. FirstOrDefault yields null when no row has this ID.
                var ASMeasurementsList = table.AsEnumerable().Select(data => new ASMeasurementDetails
                {
                    ASMeasurementDetailID = data.Field<int>("ASMeasurementDetailID"),
                    ASMeasurementId = data.Field<int>("ASMeasurementID"),
                    PatientID = data.Field<int>("PatientId"),
                    MeasurementDate = data.Field<DateTime>("MeasurementDate"),
                    MeasurementTimeWithDate = data.Field<DateTime?>("MeasurementTime") != null ? data.Field<DateTime>("MeasurementTime") : DateTime.MinValue,
                    NormalDuration = data.Field<int?>("NormalDuration"),
                    IntensiveDuration = data.Field<int?>("IntensiveDuration"),
                    StepWalked = data.Field<int?>("StepWalked"),
                    StepRun = data.Field<int?>("StepRun"),
                    DeviceId = data.Field<int?>("DeviceId"),
                    Comment = data.Field<string>("Comment"),
                    IncludeInGraph = data.Field<Boolean>("IncludeInGraph"),
                    IsAddedManually = data.Field<Boolean>("IsAddedManually"),
                    IsUpdatedManually = data.Field<Boolean>("IsUpdatedManually"),
                    CreatedDate = data.Field<DateTime>("CreatedDate"),
                    UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                    Revision = HelperMethods.ConvertToInt(data.Field<int>("Revision")),
                    DeletedDate = data.Field<DateTime?>("DeletedDate"),
                    IsDeleted = data.Field<Boolean>("IsDeleted"),
                    RevisionCount = data.Field<int>("RevisionCount"),
                    GlobalTime = data.Field<DateTime?>("GlobalTime"),
                    IsNewRecord = data.Field<Boolean>("IsNewRecord"),
                    Source = data.Field<string>("Source"),
                    UpdatedSource = data.Field<string>("UpdatedSource"),
                    CommentWithMedication = GeneralMethods.GetCommentWithMedication(data.Field<int>("ASMeasurementDetailID"), data.Field<string>("Comment")),
                }).FirstOrDefault();
                // The guard keeps a missing row from causing a NullReferenceException, so "not
                // found" comes back as null.
                if (ASMeasurementsList != null)
                {
                    // DeviceName is the name of the first activity-sensor device in the list, not
                    // one matched against the row's DeviceId. With no such device it is null.
                    ASMeasurementsList.DeviceName = Devices.Select(t => t.DeviceName).FirstOrDefault();
                }
                // The row is returned whatever its IsDeleted value, which lets the delete path
                // below re-read rows it has just soft-deleted.
                return ASMeasurementsList;
            }
            catch (Exception Exc)
            {
                // Query and mapping errors come back as null, the same value as a missing row, so
                // callers cannot tell the two apart.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, Exc);
                return null;
            }
        }

        /// <summary>
        /// Select ASMeasurements Details.
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public ASMeasurementDetails SelectASMeasurementsDetailsBySource(string source)
        {
            try
            {
                ConnectionClass connection = new ConnectionClass();
                // A null source becomes an empty string. Single quotes are doubled so the value
                // stays inside the SQL literal, e.g. ab'c is sent as 'ab''c'.
                string strSQL = "SELECT * FROM ASMeasurementDetails where Source= '" + (source ?? string.Empty).Replace("'", "''") + "'";
                DataTable table = connection.ExecuteQuery(strSQL).Tables[0];
                // The mapping is the same as in the ID lookup, but DeviceName is not filled in. If
                // several rows share the source, the first one the query returns wins.
                return table.AsEnumerable().Select(data => new ASMeasurementDetails
                {
                    ASMeasurementDetailID = data.Field<int>("ASMeasurementDetailID"),
                    ASMeasurementId = data.Field<int>("ASMeasurementID"),
                    PatientID = data.Field<int>("PatientId"),
                    MeasurementDate = data.Field<DateTime>("MeasurementDate"),
                    MeasurementTimeWithDate = data.Field<DateTime?>("MeasurementTime") != null ? data.Field<DateTime>("MeasurementTime") : DateTime.MinValue,
                    NormalDuration = data.Field<int?>("NormalDuration"),
                    IntensiveDuration = data.Field<int?>("IntensiveDuration"),
                    StepWalked = data.Field<int?>("StepWalked"),
                    StepRun = data.Field<int?>("StepRun"),
                    DeviceId = data.Field<int?>("DeviceId"),
                    Comment = data.Field<string>("Comment"),
                    IncludeInGraph = data.Field<Boolean>("IncludeInGraph"),
                    IsAddedManually = data.Field<Boolean>("IsAddedManually"),
                    IsUpdatedManually = data.Field<Boolean>("IsUpdatedManually"),
                    CreatedDate = data.Field<DateTime>("CreatedDate"),
                    UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                    Revision = HelperMethods.ConvertToInt(data.Field<int>("Revision")),
                    DeletedDate = data.Field<DateTime?>("DeletedDate"),
                    IsDeleted = data.Field<Boolean>("IsDeleted"),
                    RevisionCount = data.Field<int>("RevisionCount"),
                    GlobalTime = data.Field<DateTime?>("GlobalTime"),
                    IsNewRecord = data.Field<Boolean>("IsNewRecord"),
                    Source = data.Field<string>("Source"),
                    UpdatedSource = data.Field<string>("UpdatedSource"),
                    CommentWithMedication = GeneralMethods.GetCommentWithMedication(data.Field<int>("ASMeasurementDetailID"), data.Field<string>("Comment")),
                }).FirstOrDefault();
            }
            catch (Exception Exc)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, Exc);
                return null;
            }
        }

        /// <summary>
        /// Delete Selected ASMeausrements.
        /// </summary>
        /// <param name="ASMeasurementDetailList"></param>
        /// <returns></returns>
        public int DeleteSelectedASMeausrements(List<ASMeasurementDetails> ASMeasurementDetailList)
        {
            try
            {
                // This assigns the class-level connectionClass field, which
                // UpdateASMeasurementMasterData and UpdateASMeasurementDetailsData use without
                // creating their own instance.
                connectionClass = new ConnectionClass();

                int affectedRows = 0;
                string updateMessage = string.Empty;
                // Each detail gets its own UPDATE statement, and affectedRows adds up the counts,
                // so three rows that each match give 3.
                foreach (ASMeasurementDetails asDetail in ASMeasurementDetailList)
                {
                    var asDetails = asDetail;
                    StringBuilder sb = new StringBuilder();
                    sb.Append("Update ASMeasurementDetails ");
                    // This is a soft delete. The row stays in the table with IsDeleted set,
                    // RevisionCount is raised inside SQL, and Revision is not touched.
                    sb.Append("set IsDeleted = true,");
                    sb.Append("UpdatedSource = '" + (asDetails.UpdatedSource ?? string.Empty).Replace("'", "''") + "' ,");
                    sb.Append("RevisionCount = RevisionCount + 1,");
                    // GlobalTime stores UTC while DeletedDate stores local time, and both are
                    // formatted with the user's machine culture.
                    sb.Append("GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                    sb.Append("DeletedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "' ");
                    sb.Append("Where ASMeasurementDetailID = " + asDetails.ASMeasurementDetailID);
                    affectedRows = affectedRows + connectionClass.ExecuteNonQuery(sb.ToString());
                }
                // History is written only when at least one row changed and isDuplicateCheck is 0.
                // Even then, every item in the list is re-read, including any whose own update
                // matched nothing.
                if (affectedRows > 0)
                {
                    if (GeneralDeclaration.isDuplicateCheck == 0)
                    {
                        foreach (ASMeasurementDetails asDetail in ASMeasurementDetailList)
                        {
                            var asDetails = asDetail;
                            // The re-read row already has IsDeleted true, so the history entry
                            // records the deleted state.
                            InsetASMeasurementDetailHistory(this.SelectASMeasurementsDetailsById(asDetails.ASMeasurementDetailID));
                        }
                    }
                }

                // Each reference carries only the detail ID, which is enough for
                // DeleteMultipleMeasurementMedicationRef to find the linked medication rows.
                List<MeasurementMedicationRef> measurementMedicationRefList = new List<MeasurementMedicationRef>();
                foreach (ASMeasurementDetails asMeasurementDetail in ASMeasurementDetailList)
                {
                    MeasurementMedicationRef measurementMedicationRef = new MeasurementMedicationRef();
                    measurementMedicationRef.ASMeasurementDetailId = asMeasurementDetail.ASMeasurementDetailID;
                    measurementMedicationRefList.Add(measurementMedicationRef);
                }
                MedicationRepository medicationRepository = new MedicationRepository();
                // This runs even when no detail row was updated.
                medicationRepository.DeleteMultipleMeasurementMedicationRef(measurementMedicationRefList, DeviceClassName.ActivitySensor);

                // The flag is reset only when the method completes without an exception. A caller
                // that sets it to a non-zero value suppresses history for this one call.
                GeneralDeclaration.isDuplicateCheck = 0;
                return affectedRows;
            }
            catch (Exception Exc)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, Exc);
                return 0;
            }
        }
        /// <summary>
        /// Physically removes all ASMeasurements_History rows of the patient. It returns the
        /// deleted row count, or 0 on error, so 0 can also mean nothing matched.
        /// </summary>
        public int DeletefromASMeasurementsHistoryTable(int patientId)
        {
            try
            {
                ConnectionClass connectionClass = new ConnectionClass();
                string sb = "DELETE FROM ASMeasurements_History where PatientID = " + patientId;
                return connectionClass.ExecuteNonQuery(sb.ToString());
            }
            catch (Exception Exc)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, Exc);
                return 0;
            }
        }
        /// <summary>
        /// Physically removes all ASMeasurementDetails_History rows of the patient, with the same
        /// return convention as DeletefromASMeasurementsHistoryTable.
        /// </summary>
        public int DeletefromASDetailsHistoryTable(int patientId)
        {
            try
            {
                ConnectionClass connectionClass = new ConnectionClass();
                string sb = "DELETE FROM ASMeasurementDetails_History where PatientID = " + patientId;
                return connectionClass.ExecuteNonQuery(sb.ToString());
            }
            catch (Exception Exc)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, Exc);
                return 0;
            }
        }
        /// <summary>
        /// Insert Manual AS Measurement.
        /// </summary>
        /// <param name="asDetails"></param>
        /// <returns></returns>
        public string InsertManualASMeasurement(ASMeasurementDetails asDetails)
        {
            try
            {
                connectionClass = new ConnectionClass();

                // A record counts as a duplicate when a non-deleted row has the same patient, the
                // same day and the same hour:minute. Seconds are ignored on both sides, e.g.
                // 14:05:37 and 14:05:02 both compare as "14:05".
                StringBuilder sbDuplicate = new StringBuilder();
                sbDuplicate.Append("Select PatientId from ASMeasurementDetails where ");
                sbDuplicate.Append(" PatientId = " + asDetails.PatientID + " And ");
                sbDuplicate.Append(" Format(MeasurementDate,'yyyyMMdd') = '" + asDetails.MeasurementDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' And ");
                // MeasurementTime.Value throws when the time is null, and the method then returns
                // "Error occurred." before any duplicate check runs.
                sbDuplicate.Append(" Format(MeasurementTime,'hh:nn') = '" + asDetails.MeasurementTime.Value.ToString(("HH:mm"), GeneralDeclaration.UserMachineCultureInfo) + "' And Isdeleted = false ");
                DataSet dtDuplicate = connectionClass.ExecuteQuery(sbDuplicate.ToString());
                if (dtDuplicate.Tables[0].Rows.Count > 0)
                {
                    // A duplicate produces a message string instead of a row count, so callers
                    // must compare the returned text.
                    return "Duplicate record found.";
                }

                StringBuilder sb = new StringBuilder();
                sb.Append("Insert Into ASMeasurementDetails(PatientId,ASMeasurementID,MeasurementDate,MeasurementTime,NormalDuration,IntensiveDuration,StepWalked,StepRun,Comment,IncludeInGraph,IsAddedManually,IsUpdatedManually,DeviceId,CreatedDate,RevisionCount,GlobalTime,Source) ");
                sb.Append("values( ");
                sb.Append(asDetails.PatientID + ", ");
                sb.Append(asDetails.ASMeasurementId + ", ");
                // NormalDuration, IntensiveDuration, StepWalked, StepRun and Comment must all be
                // non-null; otherwise .Value or Replace throws into the catch.
                sb.Append("'" + asDetails.MeasurementDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                sb.Append("'" + asDetails.MeasurementTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                sb.Append("'" + asDetails.NormalDuration.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                sb.Append("'" + asDetails.IntensiveDuration.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                sb.Append("'" + asDetails.StepWalked.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                sb.Append("'" + asDetails.StepRun.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                sb.Append("'" + asDetails.Comment.Replace("'", "''") + "', ");
                // The C# booleans are appended with their default string form, True or False,
                // unquoted.
                sb.Append(asDetails.IncludeInGraph + ", ");
                sb.Append(asDetails.IsAddedManually + ", ");
                sb.Append(asDetails.IsUpdatedManually + ",");
                // A missing DeviceId is stored as 0, not NULL.
                if (!asDetails.DeviceId.HasValue)
                    sb.Append("0,");
                else
                    sb.Append(asDetails.DeviceId + ",  ");
                // CreatedDate uses local time and GlobalTime uses UTC. Revision and IsDeleted are
                // not in the column list, so the table's own defaults apply.
                sb.Append("'" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                sb.Append(asDetails.RevisionCount.ToString() + ", ");
                sb.Append("'" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sb.Append("'" + (asDetails.Source ?? string.Empty).Replace("'", "''") + "')");
                
                int affectedRows = connectionClass.ExecuteNonQuery(sb.ToString());
                if (affectedRows != 0)
                {
                    CommonRepository commonRepository = new CommonRepository();
                    // The six characters starting at index 14 of Source are parsed as an integer
                    // and stored as the patient's LastUsedIdentity counter. A shorter or
                    // non-numeric Source throws here, after the insert has already run.
                    commonRepository.UpdateLastUsedIdentity(asDetails.PatientID, MedicationTableList.ASMeasurementDetails.ToString(), Convert.ToInt32(asDetails.Source.Substring(14,6))); // updating counter in LastUsedIdentity table for medicationds.

                    // The new row's ID is read back as the largest ASMeasurementDetailID in the
                    // whole table.
                    string strSQL = "select max(ASMeasurementDetailID) as result from ASMeasurementDetails";
                    DataTable ASMeasurementDetailIdList = new DataTable();
                    ASMeasurementDetailIdList = connectionClass.ExecuteQuery(strSQL).Tables[0];
                    int ASMeasurementDetailID = ASMeasurementDetailIdList.AsEnumerable().Select(data => data.Field<int>("result")).FirstOrDefault();
                    // During synchronization no history row is written for the insert.
                    if (!GeneralDeclaration.IsSynchronization)
                        InsetASMeasurementDetailHistory(this.SelectASMeasurementsDetailsById(ASMeasurementDetailID));

                    int lastCounter = 0;
                    // The starting counter comes from the LastUsedIdentity entry for
                    // MeasurementMedicationRef of the first reference's patient. With no
                    // references it stays 0.
                    if (asDetails.MeasurementMedicationRefToInsert != null && asDetails.MeasurementMedicationRefToInsert.Count > 0)
                        lastCounter = commonRepository.GetLastUsedIdentity(asDetails.MeasurementMedicationRefToInsert[0].PatientId, MedicationTableList.MeasurementMedicationRef.ToString()).Counter;
                    // Each reference is linked to the new detail ID and gets a source built from
                    // consecutive counters, e.g. a stored counter of 7 and three references give
                    // 7, 8 and 9.
                    foreach (MeasurementMedicationRef measurementMedicationRef in asDetails.MeasurementMedicationRefToInsert)
                    {
                        measurementMedicationRef.ASMeasurementDetailId = ASMeasurementDetailID;
                        measurementMedicationRef.Source = GeneralMethods.GenerateSource(
                            SoftwarePrefix.PC.ToString(),
                            GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(),
                            GeneralDeclaration.currentPatientDetails.DeviceId,
                            TablePrefix.MMR.ToString(),
                            lastCounter);
                        lastCounter++;
                    }
                    MedicationRepository measurementMedicationRepository = new MedicationRepository();
                    // All prepared references are inserted together under the activity-sensor
                    // device class.
                    measurementMedicationRepository.InsertSingleMeasurementMedicationRef(asDetails.MeasurementMedicationRefToInsert, DeviceClassName.ActivitySensor, ASMeasurementDetailID);
                }

                // The result is the inserted row count as text, normally "1". Callers have to tell
                // it apart from the duplicate and error messages.
                return affectedRows.ToString();
            }
            catch (Exception Exc)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, Exc);
                return "Error occurred.";
            }
        }

        /// <summary>
        /// Rewrites the totals of a non-deleted ASMeasurements row. Every nullable total must have
        /// a value, or .Value throws and "Error occurred." is returned. Revision is incremented in
        /// SQL, while RevisionCount is taken from the caller unchanged. The shared connectionClass
        /// field must already be set, for example by DeleteSelectedASMeausrements or
        /// InsertManualASMeasurement. When isInsertInQueue is true and a row changed, the updated
        /// row is re-read and copied to the history table.
        /// </summary>
        public string UpdateASMeasurementMasterData(ASMeasurements asMeasurements, bool isInsertInQueue = true)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("Update ASMeasurements set ");
                sb.Append(" SmileLevel ='" + asMeasurements.SmileLevel.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sb.Append(" TotalDuration = '" + asMeasurements.TotalDuration.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sb.Append(" TotalNormalDuration= '" + asMeasurements.TotalNormalDuration.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sb.Append(" TotalIntensiveDuration= '" + asMeasurements.TotalIntensiveDuration.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sb.Append(" TotalSteps= '" + asMeasurements.TotalSteps.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sb.Append(" TotalStepsWalked= '" + asMeasurements.TotalStepsWalked.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sb.Append(" TotalStepsRun= '" + asMeasurements.TotalStepsRun.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sb.Append(" TotalDistanceKm= '" + asMeasurements.TotalDistanceKm.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sb.Append(" TotalNormalDistanceKm= '" + asMeasurements.TotalNormalDistanceKm.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sb.Append(" TotalIntensiveDistanceKm= '" + asMeasurements.TotalIntensiveDistanceKm.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sb.Append(" TotalDistanceMiles= '" + asMeasurements.TotalDistanceMile.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sb.Append(" TotalNormalDistanceMiles= '" + asMeasurements.TotalNormalDistanceMile.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sb.Append(" TotalIntensiveDistanceMiles= '" + asMeasurements.TotalIntensiveDistanceMile.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sb.Append(" DailyCalConsumption= '" + asMeasurements.DailyKKcal.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sb.Append(" BMR= '" + asMeasurements.BMR.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sb.Append(" StrideWalkCm= '" + asMeasurements.StrideWalkCm.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sb.Append(" StrideRunCm= '" + asMeasurements.StrideRunCm.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sb.Append(" UpdatedDate='" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sb.Append(" UpdatedSource='" + (asMeasurements.UpdatedSource ?? string.Empty).Replace("'", "''") + "',");
                sb.Append("RevisionCount = " + asMeasurements.RevisionCount + ",");
                sb.Append("GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sb.Append(" Revision = Revision + 1 ");
                // The IsDeleted filter makes updates to soft-deleted rows match nothing, which
                // returns "0" and skips the history insert.
                sb.Append(" where ASMeasurementID = " + asMeasurements.ASMeasurementId + " And IsDeleted = false");

                int affectedRows = connectionClass.ExecuteNonQuery((sb.ToString()));
                if (affectedRows > 0 && isInsertInQueue)
                    this.InsertIntoASMeasurementsHistory(SelectASMeasurementsById(asMeasurements.ASMeasurementId));
                return affectedRows.ToString();
            }
            catch (Exception Exc)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, Exc);
                return "Error occurred.";
            }
        }
        /// <summary>
        /// Overwrites every editable column of a non-deleted detail row and stamps UpdatedDate
        /// (local time) and GlobalTime (UTC). RevisionCount comes from the caller, and Revision is
        /// incremented in SQL. The ID columns are written as quoted text, and the nullable
        /// measurement fields and Comment must be non-null. This method also relies on the
        /// connectionClass field being assigned beforehand.
        /// </summary>
        public string UpdateASMeasurementDetailsData(ASMeasurementDetails asMeasurementDetail)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("Update ASMeasurementDetails set ");
                sb.Append(" ASMeasurementID ='" + asMeasurementDetail.ASMeasurementId.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sb.Append(" PatientId ='" + asMeasurementDetail.PatientID.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sb.Append(" MeasurementDate ='" + asMeasurementDetail.MeasurementDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                sb.Append(" MeasurementTime ='" + asMeasurementDetail.MeasurementTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                sb.Append(" NormalDuration= '" + asMeasurementDetail.NormalDuration.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sb.Append(" IntensiveDuration= '" + asMeasurementDetail.IntensiveDuration.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sb.Append(" StepWalked= '" + asMeasurementDetail.StepWalked.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sb.Append(" StepRun= '" + asMeasurementDetail.StepRun.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sb.Append(" Comment = '" + asMeasurementDetail.Comment.Replace("'", "''") + "', ");
                sb.Append(" IncludeInGraph=" + asMeasurementDetail.IncludeInGraph + ",");
                sb.Append(" IsAddedManually=" + asMeasurementDetail.IsAddedManually + ",");
                sb.Append(" IsUpdatedManually=" + asMeasurementDetail.IsUpdatedManually + ",");
                sb.Append(" UpdatedDate='" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sb.Append(" UpdatedSource='" + (asMeasurementDetail.UpdatedSource ?? string.Empty).Replace("'", "''") + "',");
                sb.Append("RevisionCount = " + asMeasurementDetail.RevisionCount + ",");
                sb.Append("GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sb.Append(" Revision = Revision + 1 ");
                sb.Append(" where ASMeasurementDetailID = " + asMeasurementDetail.ASMeasurementDetailID + " And IsDeleted = false");

                int affectedRows = connectionClass.ExecuteNonQuery((sb.ToString()));
                // The history copy is taken only when a row actually changed and no
                // synchronization is running, so synchronized updates leave the history table as
                // it is.
                if (affectedRows > 0 && !GeneralDeclaration.IsSynchronization)
                    InsetASMeasurementDetailHistory(this.SelectASMeasurementsDetailsById(asMeasurementDetail.ASMeasurementDetailID));
                // The result is the affected row count as text, e.g. "0" when the ID is unknown or
                // the row is soft-deleted.
                return affectedRows.ToString();
            }
            catch (Exception Exc)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, Exc);
                return "Error occurred.";
            }
        }
    }
}
