/*
 * Keeps ASMeasurements master rows, which hold totals per patient and calendar day, in step with
 * the ASMeasurementDetails rows beneath them. It builds each SQL statement as concatenated text
 * and runs it through the shared connectionClass field. InsertIntoASMeasurements writes a master
 * with totals from the entity and goal settings from the current user. It then stores the identity
 * counter carried in Source and, outside synchronization, a history copy.
 * UpdateManualASMeasurementDetails rejects duplicates and saves an edited detail; when the date
 * moves, it reattaches the detail to the new day's master or creates one through
 * InsertIntoASMeasurements, then rebuilds or deletes the old master.
 * GetASMeasurementDetailsByPatientIDForSelectedDateRange reads one master's non-deleted details
 * within an optional date range.
 */
using MilaBex.Core;
using static MilaBex.Core.Enums;
using MilaBex.Core.Entity;
using System;
using System.Text;
using System.Data;
using System.Security;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;

namespace MilaBex.Data
{
    public partial class ASMeasurementRepository
    {
        /// <summary>
        /// To insert AS Measurements syncronizing data
        /// </summary>
        public int InsertIntoASMeasurements(ASMeasurements asMeasurements)
        {
            // Any failure in this method is logged. A failure before the new row's id is read,
            // such as a null .Value on the nullable totals, returns 0; once the id is read, a
            // later failure, such as a Source too short for the identity parse, still returns it.
            int insertID = 0;
            try
            {
                StringBuilder queryBuilder = new StringBuilder();
                // The row is written as one INSERT whose column list, split over two Append calls,
                // must stay in the same order as the values appended after it: 29 columns and 29
                // values, so a new column needs its value added at the matching position.
                queryBuilder.Append("Insert Into ASMeasurements(PatientId,MeasurementDate,TotalDuration,TotalNormalDuration,TotalIntensiveDuration,TotalSteps,TotalStepsWalked,TotalStepsRun,TotalDistanceKm,TotalNormalDistanceKm,TotalIntensiveDistanceKm,TotalDistanceMiles,TotalNormalDistanceMiles,TotalIntensiveDistanceMiles,StrideWalkCm,StrideRunCm,BMR,Goal,GoalUnit,CalorieGoal,IsPartiallyTransferData,SmileLevel,DailyCalConsumption,FatBurntGram,FatBurntOunce,");
                queryBuilder.Append("CreatedDate,RevisionCount,GlobalTime,Source) ");
                queryBuilder.Append("values( ");
                // PatientID here, and IsPartiallyTransferData and RevisionCount further down, are
                // written unquoted; every other value is wrapped in single quotes and left to the
                // database to convert to the column type.
                queryBuilder.Append(asMeasurements.PatientID + ", ");
                // Dates and numbers are rendered with GeneralDeclaration.UserMachineCultureInfo,
                // so the text the database receives follows that culture's date format and decimal
                // separator.
                queryBuilder.Append("'" + asMeasurements.MeasurementDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                queryBuilder.Append("'" + asMeasurements.TotalDuration.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                queryBuilder.Append("'" + asMeasurements.TotalNormalDuration.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                queryBuilder.Append("'" + asMeasurements.TotalIntensiveDuration.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                queryBuilder.Append("'" + asMeasurements.TotalSteps.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                queryBuilder.Append("'" + asMeasurements.TotalStepsWalked.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                queryBuilder.Append("'" + asMeasurements.TotalStepsRun.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                queryBuilder.Append("'" + asMeasurements.TotalDistanceKm.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                queryBuilder.Append("'" + asMeasurements.TotalNormalDistanceKm.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                queryBuilder.Append("'" + asMeasurements.TotalIntensiveDistanceKm.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                queryBuilder.Append("'" + asMeasurements.TotalDistanceMile.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                queryBuilder.Append("'" + asMeasurements.TotalNormalDistanceMile.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                queryBuilder.Append("'" + asMeasurements.TotalIntensiveDistanceMile.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                queryBuilder.Append("'" + asMeasurements.StrideWalkCm.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                queryBuilder.Append("'" + asMeasurements.StrideRunCm.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                // BMR, Goal, GoalUnit and CalorieGoal come from
                // GeneralDeclaration.ASSettingForCurrentUser rather than from asMeasurements, so
                // the row keeps the current user's settings as they are at insert time; the Goal
                // column takes GoalSteps.
                queryBuilder.Append("'" + GeneralDeclaration.ASSettingForCurrentUser.BMR.Value + "', ");
                queryBuilder.Append("'" + GeneralDeclaration.ASSettingForCurrentUser.GoalSteps + "', ");
                queryBuilder.Append("'" + GeneralDeclaration.ASSettingForCurrentUser.GoalUnit.Value + "', ");
                queryBuilder.Append("'" + GeneralDeclaration.ASSettingForCurrentUser.CalorieGoal.Value + "', ");
                // bool.ToString gives True or False, which goes in as an unquoted literal for the
                // boolean column.
                queryBuilder.Append(asMeasurements.IsPartiallyTransferData.ToString(GeneralDeclaration.UserMachineCultureInfo) + ", ");
                queryBuilder.Append("'" + asMeasurements.SmileLevel.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                // DailyKKcal fills the DailyCalConsumption column.
                queryBuilder.Append("'" + asMeasurements.DailyKKcal.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                queryBuilder.Append("'" + asMeasurements.FatBurntGram.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                queryBuilder.Append("'" + asMeasurements.FatBurntOunce.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                // CreatedDate takes local machine time, and GlobalTime, two values later, takes a
                // separate DateTime.Now call converted to UTC.
                queryBuilder.Append("'" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                queryBuilder.Append(asMeasurements.RevisionCount.ToString() + ", ");
                queryBuilder.Append("'" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                // A null Source is stored as an empty string, and each single quote is doubled so
                // the literal stays closed; for example, a'b is sent as 'a''b'.
                queryBuilder.Append("'" + (asMeasurements.Source ?? string.Empty).Replace("'", "''") + "')");
                int resultRows = connectionClass.ExecuteNonQuery(queryBuilder.ToString());
                // Zero affected rows skips the id lookup, the identity update and the history
                // write, so 0 is returned. On success, the six characters at index 14 of Source
                // are parsed as the identity counter. Source must therefore be at least 20
                // characters with digits there, or the catch returns the id without the counter
                // update and the history write.
                if (resultRows != 0)
                {
                    // The new row's id is taken as the highest ASMeasurementID in the table, read
                    // by a second query after the insert; an empty result makes FirstOrDefault
                    // give 0.
                    string query = "select max(ASMeasurementID) as result from ASMeasurements";
                    DataTable dt = new DataTable();
                    dt = connectionClass.ExecuteQuery(query).Tables[0];
                    insertID = dt.AsEnumerable().Select(data => data.Field<int>("result")).FirstOrDefault();
                    //Update last used identity
                    new CommonRepository().UpdateLastUsedIdentity(asMeasurements.PatientID, MedicationTableList.ASMeasurements.ToString(), Convert.ToInt32(asMeasurements.Source.Substring(14, 6)));
                    // History is written only outside synchronization, from the row that
                    // SelectASMeasurementsById reads back with the new id.
                    if (!GeneralDeclaration.IsSynchronization)
                        InsertIntoASMeasurementsHistory(this.SelectASMeasurementsById(insertID));
                }
                return insertID;
            }
            catch (Exception ex)
            {
                // Exceptions are logged to the application error log file and not rethrown, so
                // callers see only the returned id.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return insertID;
            }
        }

        /// <summary>
        /// To update regarding details
        /// </summary>
        public string UpdateManualASMeasurementDetails(ASMeasurementDetails asMeasurementDetails, bool IsMeasurementDateChanged)
        {
            // Returns "Duplicate record found.", "Error occurred.", or the string result of the
            // master update or delete. When the date changed and the old master has neither
            // remaining details nor a row that can be read, it returns "1".
            try
            {
                // The shared connectionClass field is replaced here; InsertIntoASMeasurements uses
                // that field without creating one, so in the new-master branch below it runs on
                // this instance.
                connectionClass = new ConnectionClass();
                // The original master id is captured before ASMeasurementId is reassigned further
                // down, so the cleanup at the end still targets the master that the detail left.
                int asMeasurementsID = asMeasurementDetails.ASMeasurementId;
                StringBuilder duplicateDataQueryBuilder = new StringBuilder();
                duplicateDataQueryBuilder.Append("Select PatientId from ASMeasurementDetails where ");
                duplicateDataQueryBuilder.Append(" PatientId = " + asMeasurementDetails.PatientID + " And ");
                // The day is matched by comparing both sides as yyyyMMdd text, so any time of day
                // stored in MeasurementDate does not affect the match.
                duplicateDataQueryBuilder.Append(" Format(MeasurementDate,'yyyyMMdd') = '" + asMeasurementDetails.MeasurementDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' And ");
                // Times are compared to the minute: the detail's MeasurementTime is rendered as
                // 24-hour HH:mm, so 14:05:30 becomes 14:05 and seconds are ignored.
                // MeasurementTime.Value throws when the time is unset, which ends in "Error
                // occurred.".
                duplicateDataQueryBuilder.Append(" Format(MeasurementTime,'hh:nn') = '" + asMeasurementDetails.MeasurementTime.Value.ToString("HH:mm", GeneralDeclaration.UserMachineCultureInfo) + "' And Isdeleted = false ");
                // Leaving out the detail's own id keeps an edit that keeps its time from matching
                // itself.
                duplicateDataQueryBuilder.Append(" AND ASMeasurementDetailID <> " + asMeasurementDetails.ASMeasurementDetailID);
                DataSet dt = connectionClass.ExecuteQuery(duplicateDataQueryBuilder.ToString());
                // GetAS80MeasurementsByPatientWithDateRange is asked about this patient over the
                // single day of MeasurementDate, with this detail's id passed. A non-empty list
                // counts as a duplicate too.
                List<ASMeasurementDetails> existingDataInThisDate = this.GetAS80MeasurementsByPatientWithDateRange(asMeasurementDetails.PatientID, asMeasurementDetails.MeasurementDate, asMeasurementDetails.MeasurementDate, asMeasurementDetails.ASMeasurementDetailID);


                // Either check stops the method before any write, so a rejected edit changes
                // nothing.
                if ((existingDataInThisDate != null && existingDataInThisDate.Count > 0) || dt.Tables[0].Rows.Count > 0)
                {
                    return "Duplicate record found.";
                }
                else if (!IsMeasurementDateChanged) //Update ASMeasurementDetails data
                {
                    //Update Details data
                    this.UpdateASMeasurementDetailsData(asMeasurementDetails);

                    //Update Master data of ASMeasurements
                    ASMeasurements asMeasurements = new ASMeasurements();
                    // The detail is saved before this read, so the list, and the totals rebuilt
                    // from it, include the edited values.
                    List<ASMeasurementDetails> lstDetails = new List<ASMeasurementDetails>();
                    lstDetails = GetAllMeasurementDetailsByASMeasurementMasterId(asMeasurementDetails.ASMeasurementId);

                    // GeneralMethods.GetASMeasurementsToInsert builds master totals from the
                    // detail list for the given date; setting ASMeasurementId next ties the
                    // rebuilt object to the existing master row.
                    asMeasurements = GeneralMethods.GetASMeasurementsToInsert(lstDetails, asMeasurementDetails.MeasurementDate);
                    asMeasurements.ASMeasurementId = asMeasurementDetails.ASMeasurementId;
                    // UpdatedSource is derived from the first detail's ASMeasurementSource. An
                    // empty list throws here, and the method returns "Error occurred." after the
                    // detail has already been saved.
                    asMeasurements.UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, lstDetails[0].ASMeasurementSource);
                    // During synchronization nothing is read, and RevisionCount stays as
                    // GetASMeasurementsToInsert set it. Otherwise the stored count is raised by
                    // one, so 4 becomes 5, and a missing row reads as 0 and gives 1.
                    if (GeneralDeclaration.IsSynchronization)
                    {
                    }
                    else
                    {
                        StringBuilder strRevisionCount = new StringBuilder();
                        strRevisionCount.Append("Select RevisionCount from ASMeasurements where ");
                        strRevisionCount.Append(" PatientId = " + asMeasurements.PatientID + " And ");
                        strRevisionCount.Append(" ASMeasurementId = " + asMeasurements.ASMeasurementId);

                        DataTable revisionTable = connectionClass.ExecuteQuery(strRevisionCount.ToString()).Tables[0];
                        var RevisionCount = revisionTable.AsEnumerable().Select(data => data.Field<int>("RevisionCount")).FirstOrDefault();
                        asMeasurements.RevisionCount = RevisionCount + 1;
                    }
                    // This branch returns here; the old-master cleanup further down runs only when
                    // the date changed.
                    return UpdateASMeasurementMasterData(asMeasurements, true);
                }
                // With the date changed, the target is a non-deleted master for the same patient
                // on the new day, matched as yyyyMMdd text; if several match, the first row in
                // descending MeasurementDate order is used.
                string selectQuery = "select * from ASMeasurements where PatientId = " + asMeasurementDetails.PatientID + " AND Format(MeasurementDate,'yyyyMMdd') = '" + asMeasurementDetails.MeasurementDate.Date.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'  AND IsDeleted = false order by MeasurementDate desc";
                DataTable dataTable = new DataTable();
                dataTable = connectionClass.ExecuteQuery(selectQuery).Tables[0];
                ASMeasurements asMeasurement = new ASMeasurements();
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    List<ASMeasurementDetails> getMeasurementDetails = new List<ASMeasurementDetails>();
                    // Only the first row is mapped. The object is used below only for its
                    // ASMeasurementId, Source and RevisionCount; BMR, goals and the other columns
                    // not read here stay at their defaults.
                    asMeasurement = dataTable.AsEnumerable().Select(data => new ASMeasurements
                                                {
                                                    ASMeasurementId = data.Field<int>("ASMeasurementID"),
                                                    PatientID = data.Field<int>("PatientId"),
                                                    MeasurementDate = data.Field<DateTime>("MeasurementDate"),
                                                    TotalDuration = data.Field<int?>("TotalDuration"),
                                                    TotalIntensiveDuration = data.Field<int?>("TotalIntensiveDuration"),
                                                    TotalNormalDuration = data.Field<int?>("TotalNormalDuration"),
                                                    TotalSteps = data.Field<int?>("TotalSteps"),
                                                    TotalStepsRun = data.Field<int?>("TotalStepsRun"),
                                                    TotalStepsWalked = data.Field<int?>("TotalStepsWalked"),
                                                    SmileLevel = data.Field<int?>("SmileLevel"),
                                                    DeviceId = data.Field<int?>("DeviceId"),
                                                    StrideRunCm = data.Field<int>("StrideRunCm"),
                                                    StrideWalkCm = data.Field<int>("StrideWalkCm"),
                                                    TotalDistanceKm = data.Field<decimal?>("TotalDistanceKm"),
                                                    TotalNormalDistanceKm = data.Field<decimal?>("TotalNormalDistanceKm"),
                                                    TotalIntensiveDistanceKm = data.Field<decimal?>("TotalIntensiveDistanceKm"),
                                                    TotalDistanceMile = data.Field<decimal?>("TotalDistanceMiles"),
                                                    TotalNormalDistanceMile = data.Field<decimal?>("TotalNormalDistanceMiles"),
                                                    TotalIntensiveDistanceMile = data.Field<decimal?>("TotalIntensiveDistanceMiles"),
                                                    Source = data.Field<string>("Source"),
                                                    RevisionCount = data.Field<int>("RevisionCount")
                                                }).FirstOrDefault();
                }

                // A master exists on the new day, so the detail is moved under it, and that
                // master's totals are rebuilt from all its details, now including this one.
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    asMeasurementDetails.ASMeasurementId = asMeasurement.ASMeasurementId;
                    //Update Details data
                    this.UpdateASMeasurementDetailsData(asMeasurementDetails);

                    //Update Master data of ASMeasurements
                    ASMeasurements asMeasurements = new ASMeasurements();
                    List<ASMeasurementDetails> lstDetails = new List<ASMeasurementDetails>();
                    lstDetails = GetAllMeasurementDetailsByASMeasurementMasterId(asMeasurementDetails.ASMeasurementId);

                    asMeasurements = GeneralMethods.GetASMeasurementsToInsert(lstDetails, asMeasurementDetails.MeasurementDate);
                    asMeasurements.ASMeasurementId = asMeasurementDetails.ASMeasurementId;
                    // UpdatedSource here is built from the target master's stored Source, not from
                    // a detail's.
                    asMeasurements.UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, asMeasurement.Source);
                    // As on the same date, the revision count is raised outside synchronization.
                    if (!GeneralDeclaration.IsSynchronization)
                        asMeasurements.RevisionCount = asMeasurement.RevisionCount + 1;
                    // The update's result is not returned; control falls through so that the
                    // master the detail left can be rebuilt or removed.
                    UpdateASMeasurementMasterData(asMeasurements, true);
                }
                else
                {
                    // No master exists on the new day, so a new one is built with totals from this
                    // single detail alone.
                    List<ASMeasurementDetails> asMeasureDetails = new List<ASMeasurementDetails>();
                    asMeasureDetails.Add(asMeasurementDetails);
                    ASMeasurements asMeasurements = new ASMeasurements();
                    asMeasurements = GeneralMethods.GetASMeasurementsToInsert(asMeasureDetails, asMeasurementDetails.MeasurementDate);
                    // Source is generated from the patient's last used identity counter for the
                    // ASMeasurements table. InsertIntoASMeasurements later reads the counter back
                    // out of Source and stores it as the last used identity, so both steps depend
                    // on that layout.
                    asMeasurements.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, TablePrefix.ASM.ToString(), new CommonRepository().GetLastUsedIdentity(asMeasurements.PatientID, MedicationTableList.ASMeasurements.ToString()).Counter);
                    // A new master starts at revision 1 outside synchronization, as a manual entry's.
                    if (!GeneralDeclaration.IsSynchronization)
                        asMeasurements.RevisionCount = 1;

                    // The detail is saved only after the insert so it can carry the new master id.
                    // A failed insert returns 0; the detail then stays where it was and the error
                    // is returned.
                    int ASMeasurementMasterId = InsertIntoASMeasurements(asMeasurements);
                    if (ASMeasurementMasterId == 0)
                        return "Error occurred.";
                    // Save ASMeasurements ID seperately in ASMeasurementDetails table.
                    asMeasurementDetails.ASMeasurementId = ASMeasurementMasterId;
                    this.UpdateASMeasurementDetailsData(asMeasurementDetails);
                }

                // asMeasurementsID still holds the master the detail belonged to before the move,
                // so these are the details left behind there.
                List<ASMeasurementDetails> existingDetailData = new List<ASMeasurementDetails>();
                existingDetailData = GetAllMeasurementDetailsByASMeasurementMasterId(asMeasurementsID);

                // The old master is read again for its Source and RevisionCount, which feed the
                // UpdatedSource and the revision set below.
                ASMeasurements asMeasurement1 = SelectASMeasurementsById(asMeasurementsID);
                if (existingDetailData != null && existingDetailData.Count > 0)
                {
                    // Details remain, so the old master's totals are rebuilt from them, dated by
                    // the first remaining detail. Its revision is raised outside synchronization,
                    // and the update's string result is returned.
                    ASMeasurements asMeasurements = GeneralMethods.GetASMeasurementsToInsert(existingDetailData, existingDetailData.FirstOrDefault().MeasurementDate);
                    asMeasurements.ASMeasurementId = asMeasurementsID;
                    asMeasurements.UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, asMeasurement1.Source);
                    if (!GeneralDeclaration.IsSynchronization)
                        asMeasurements.RevisionCount = asMeasurement1.RevisionCount + 1;
                    return UpdateASMeasurementMasterData(asMeasurements, true);                    
                }
                else
                {
                    // No details remain: if the old master can still be read, it gets an
                    // UpdatedSource and is passed alone in a list to
                    // DeleteASMeasurementMasterData, whose int result is returned as text.
                    if (asMeasurement1 != null)
                    {
                        asMeasurement1.UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, asMeasurement1.Source);
                        List<ASMeasurements> asMeasurement2 = new List<ASMeasurements>();
                        asMeasurement2.Add(asMeasurement1);
                        //delete master record if no more details exist for that ASMeasurement
                        int deleteReslut = DeleteASMeasurementMasterData(asMeasurement2);
                        return deleteReslut.ToString();                        
                    }
                }
                // Reached only when the old master has no details left and could not be read.
                return "1";
            }
            catch (Exception ex)
            {
                // Any exception is logged and reported as "Error occurred."; writes made before
                // the throw are not undone here.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return "Error occurred.";
            }
        }

        /// <summary>
        /// To select AS Measurements Details by patientId and additional date field
        /// </summary>
        public List<ASMeasurementDetails> GetASMeasurementDetailsByPatientIDForSelectedDateRange(int patientId, DateTime startDate, DateTime endDate, int ASMeasurementID)
        {
            try
            {
                // A new ConnectionClass is assigned to the shared field before this query runs.
                connectionClass = new ConnectionClass();
                string whereCndition;
                // DateTime.MinValue in either parameter leaves that side of the range open. Each
                // date is compared to MinValue through its culture text, which matches when the
                // value is MinValue.
                if ((startDate.ToString(GeneralDeclaration.UserMachineCultureInfo) != DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo)) || ((endDate.ToString(GeneralDeclaration.UserMachineCultureInfo) != DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo))))
                {
                    // Only a start gives rows on or after that day, and only an end gives rows on
                    // or before it. Both give a between test, inclusive at each end, and neither
                    // gives no date filter. Comparing yyyyMMdd strings orders days correctly
                    // because each part is fixed-width and the most significant part comes first.
                    if (endDate.ToString(GeneralDeclaration.UserMachineCultureInfo) == DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo))
                        whereCndition = "Format(MeasurementDate,'yyyyMMdd') >= '" + startDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'";
                    else if (startDate.ToString(GeneralDeclaration.UserMachineCultureInfo) == DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo))
                        whereCndition = "Format(MeasurementDate,'yyyyMMdd') <= '" + endDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'";
                    else
                        whereCndition = "Format(MeasurementDate,'yyyyMMdd') between  '" + startDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' And '" + endDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'";
                }
                else
                    whereCndition = "";
                // A non-empty filter gets a trailing And so it can sit directly before the
                // IsDeleted test in the query.
                if (!string.IsNullOrWhiteSpace(whereCndition))
                    whereCndition += " And ";

                // Rows are limited to one master, one patient and non-deleted details, and are
                // sorted by day only, so this query does not set the order of details within a
                // day.
                var sQuery = "select PatientId, MeasurementDate,MeasurementTime,NormalDuration,IntensiveDuration, StepWalked,StepRun, DeviceId,ASMeasurementID,ASMeasurementDetailID,RevisionCount,GlobalTime,IsAddedManually,IncludeInGraph,Comment,Source from ASMeasurementDetails where ASMeasurementID = " + ASMeasurementID + " And PatientId = " + patientId + " And " + whereCndition + " IsDeleted = false order by Format(MeasurementDate,'yyyyMMdd')";

                List<ASMeasurementDetails> lstDetais = new List<ASMeasurementDetails>();
                DataTable tblDatails = connectionClass.ExecuteQuery(sQuery).Tables[0];
                if (tblDatails != null)
                {

                    // Each row becomes an ASMeasurementDetails. The non-nullable Field<int> and
                    // Field<bool> reads throw on a database null, which ends in the catch with a
                    // null result. CommentWithMedication is built per row from the detail id and
                    // Comment.
                    lstDetais = tblDatails.AsEnumerable().Select(data => new ASMeasurementDetails()
                                                                            {
                                                                                ASMeasurementId = data.Field<int>("ASMeasurementID"),
                                                                                ASMeasurementDetailID = data.Field<int>("ASMeasurementDetailID"),
                                                                                PatientID = data.Field<int>("PatientId"),
                                                                                MeasurementDate = data.Field<DateTime>("MeasurementDate"),
                                                                                MeasurementTime = data.Field<DateTime>("MeasurementTime"),
                                                                                NormalDuration = data.Field<int>("NormalDuration"),
                                                                                IntensiveDuration = data.Field<int>("IntensiveDuration"),
                                                                                StepWalked = data.Field<int>("StepWalked"),
                                                                                StepRun = data.Field<int>("StepRun"),
                                                                                Comment = data.Field<string>("Comment"),
                                                                                DeviceId = data.Field<int?>("DeviceId"),
                                                                                RevisionCount = data.Field<int>("RevisionCount"),
                                                                                GlobalTime = data.Field<DateTime?>("GlobalTime"),
                                                                                IsAddedManually = data.Field<bool>("IsAddedManually"),
                                                                                IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                                                                                Source = data.Field<string>("Source"),
                                                                                CommentWithMedication = GeneralMethods.GetCommentWithMedication(data.Field<int>("ASMeasurementDetailID"), data.Field<string>("Comment"))
                                                                            }).ToList<ASMeasurementDetails>();
                }
                // The mapped details are copied into a new list in the same order, and a table
                // with no rows gives an empty list.
                List<ASMeasurementDetails> lstInsertDetails = new List<ASMeasurementDetails>();
                foreach (var data in lstDetais)
                {
                    lstInsertDetails.Add(data);
                }

                return lstInsertDetails;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // Failure returns null rather than an empty list, so callers must check for both.
                return null;
            }
        }
    }
}
