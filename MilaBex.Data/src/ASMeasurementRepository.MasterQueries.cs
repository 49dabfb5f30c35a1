/*
 * Reads summary rows from the ASMeasurements table and their child rows from ASMeasurementDetails,
 * and soft-deletes summary rows. Each method builds its SQL text by string concatenation, runs it
 * through a new ConnectionClass kept in the shared connectionClass field, and maps the rows of the
 * first result table onto entity objects with DataRow.Field. The date-range read first loads the
 * summaries and then calls GetAllMeasurementDetailsByASMeasurementMasterId once per summary. The
 * delete updates each row, then rereads it and writes a history copy. Every method catches any
 * exception, logs it, and returns null or 0 instead of throwing.
 */
using MilaBex.Core;
using MilaBex.Core.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace MilaBex.Data
{
    public partial class ASMeasurementRepository
    {
        #region Public Methods

        /// <summary>
        /// To Get ASMeasurements data within the selected date Range
        /// </summary>
        /// <param name="patientId"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public List<ASMeasurements> GetASMeasurementMasterByPatientIDForSelectedDateRange(int patientId,
            DateTime startDate, DateTime endDate)
        {
            try
            {
                // Each method in this part replaces the shared connectionClass field with a fresh
                // instance at its start, so the field holds the connection of whichever call ran
                // last.
                connectionClass = new ConnectionClass();

                string dateRangeCondition;

                // A date whose culture-formatted text equals that of DateTime.MinValue counts as
                // not given. The four branches cover both dates given (between), only the start
                // (>=), only the end (<=), and neither (no range at all).
                if (startDate.ToString(GeneralDeclaration.UserMachineCultureInfo) != DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo) &&
                    endDate.ToString(GeneralDeclaration.UserMachineCultureInfo) != DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo))
                {
                    // Both sides are fixed-width yyyyMMdd strings, so text comparison orders them
                    // the same way as the dates themselves. The range therefore selects whole
                    // days, with both ends included, and ignores time of day. A start and end on
                    // the same day match only that day.
                    dateRangeCondition = "Format(MeasurementDate,'yyyyMMdd') between  '" + startDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) +
                                         "' And '" + endDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'";
                }
                else if (endDate.ToString(GeneralDeclaration.UserMachineCultureInfo) == DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo) &&
                         startDate.ToString(GeneralDeclaration.UserMachineCultureInfo) != DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo))
                    dateRangeCondition = "Format(MeasurementDate,'yyyyMMdd') >= '" + startDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'";
                else if (startDate.ToString(GeneralDeclaration.UserMachineCultureInfo) == DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo) &&
                         endDate.ToString(GeneralDeclaration.UserMachineCultureInfo) != DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo))
                    dateRangeCondition = "Format(MeasurementDate,'yyyyMMdd') <= '" + endDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) +
                                         "'";
                else
                    dateRangeCondition = "";


                // The trailing " And " joins the range to the IsDeleted test. With no range, the
                // clause reads "PatientId = N And  IsDeleted = false", which is still valid.
                if (!string.IsNullOrWhiteSpace(dateRangeCondition))
                    dateRangeCondition = dateRangeCondition + " And ";

                var strSQL =
                    "select " +
                    "PatientId, MeasurementDate, DailyCalConsumption,FatBurntGram,FatBurntOunce,SmileLevel,TotalDuration, TotalNormalDuration, TotalIntensiveDuration, TotalSteps, " +
                    "TotalStepsWalked, TotalStepsRun, TotalDistanceKm,TotalNormalDistanceKm,TotalIntensiveDistanceKm,TotalDistanceMiles,TotalNormalDistanceMiles,TotalIntensiveDistanceMiles,StrideWalkCm,StrideRunCm,DeviceId,ASMeasurementID," +
                    "RevisionCount,GlobalTime,Source " +
                    "from ASMeasurements " +
                    "where PatientId = " + patientId + " And " + dateRangeCondition + " IsDeleted = false order by Format(MeasurementDate,'yyyyMMdd')";


                var asMeasurementMaster = new List<ASMeasurements>();

                // The outer table is filled before the Select runs, so the nested detail calls can
                // replace connectionClass without disturbing the rows being mapped here.
                var dataTable = connectionClass.ExecuteQuery(strSQL).Tables[0];
                if (dataTable != null)
                {
                    // Each summary runs one more query to load its details, so a range of N days
                    // costs N + 1 round trips. The duration, step and stride columns are read as
                    // nullable, so a NULL there is kept as null on the item.
                    asMeasurementMaster = dataTable.AsEnumerable()
                        .Select(data => new ASMeasurements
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
                            TotalDistanceKm = data.Field<decimal?>("TotalDistanceKm"),
                            TotalNormalDistanceKm = data.Field<decimal?>("TotalNormalDistanceKm"),
                            TotalIntensiveDistanceKm = data.Field<decimal?>("TotalIntensiveDistanceKm"),
                            TotalDistanceMile = data.Field<decimal?>("TotalDistanceMiles"),
                            TotalNormalDistanceMile = data.Field<decimal?>("TotalNormalDistanceMiles"),
                            TotalIntensiveDistanceMile = data.Field<decimal?>("TotalIntensiveDistanceMiles"),
                            StrideWalkCm = data.Field<int?>("StrideWalkCm"),
                            StrideRunCm = data.Field<int?>("StrideRunCm"),
                            DeviceId = data.Field<int?>("DeviceId"),
                            DailyKKcal = data.Field<decimal>("DailyCalConsumption"),
                            FatBurntGram = data.Field<decimal?>("FatBurntGram"),
                            FatBurntOunce = data.Field<decimal?>("FatBurntOunce"),
                            Source = data.Field<string>("Source"),
                            RevisionCount = data.Field<int>("RevisionCount"),
                            GlobalTime = data.Field<DateTime?>("GlobalTime"),
                            ASMeasurementDetails = GetAllMeasurementDetailsByASMeasurementMasterId(
                                    data.Field<int>("ASMeasurementID")
                                )
                        }).ToList();
                }

                // A summary is kept only when its details list is non-null and non-empty. The
                // details query returns null when no non-deleted detail has a non-zero duration or
                // step count, so a summary holding only zero-valued entries is left out of the
                // result.
                var tempList = new List<ASMeasurements>();
                foreach (var item in asMeasurementMaster)
                {
                    if (item.ASMeasurementDetails != null && item.ASMeasurementDetails.Count > 0)
                    {
                        // Each pass overwrites MeasurementMedicationRefToInsert and Time, so only
                        // the last detail's values remain. The details come ordered by day and
                        // then MeasurementTime, so the last one is the latest. With three details
                        // in a day, Time ends up holding the third one's time.
                        foreach (var detail in item.ASMeasurementDetails)
                        {
                            item.MeasurementMedicationRefToInsert =
                                GeneralMethods.GetAssociatedMeasurementMedication(detail.ASMeasurementDetailID, detail.Source);
                            // Value throws when a detail has no MeasurementTime; the catch block
                            // then makes the whole call return null.
                            item.Time = detail.MeasurementTime.Value;
                        }

                        tempList.Add(item);
                    }
                }

                return tempList;

            }
            catch (Exception exception)
            {
                // On any failure the caller gets null rather than an empty list, and must tell
                // these two results apart.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exception);
                return null;
            }

        }

        /// <summary>
        /// Gets the last asMeasurement Data based on the patientID
        /// </summary>
        /// <param name="patientId">patientID</param>
        /// <returns>object of strong type ASMeasurements</returns>
        public ASMeasurements SelectLastASMeasurementByPatientID(int patientId)
        {
            try
            {
                connectionClass = new ConnectionClass();

                // Only the duration, step, smile, revision and time columns are selected.
                // Distance, calorie, fat, stride, device and source properties therefore stay at
                // their defaults on the returned object.
                var strSQL =
                    "select " +
                    "PatientId, MeasurementDate, TotalDuration, TotalNormalDuration, TotalIntensiveDuration, TotalSteps, TotalStepsWalked, " +
                    "TotalStepsRun, SmileLevel,ASMeasurementID,RevisionCount,GlobalTime from ASMeasurements where PatientId = " + patientId + " AND IsDeleted = false order by MeasurementDate desc";

                var dataTable = connectionClass.ExecuteQuery(strSQL).Tables[0];

                // The rows are sorted again in memory, newest MeasurementDate first.
                // FirstOrDefault returns that row, or null when the patient has no non-deleted
                // rows. OrderByDescending is stable, so rows sharing a date keep the order the
                // database returned.
                return dataTable.AsEnumerable().OrderByDescending(data => data.Field<DateTime>("MeasurementDate"))
                    .Select(data => new ASMeasurements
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
                        RevisionCount = data.Field<int>("RevisionCount"),
                        GlobalTime = data.Field<DateTime?>("GlobalTime")
                    }

                    ).ToList().FirstOrDefault();

            }
            catch (Exception exception)
            {
                // Null here means either an error or no rows, and the caller cannot tell which.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exception);
                return null;
            }

        }

        /// <summary>
        /// Get the all masureIds for which Steps are deleted due to change in step Stride Configuration
        /// </summary>
        /// <returns></returns>
        public List<ASMeasurementDetails> GetAllMeasurementIdsForDeletedASMeasurementDetails(List<int> measurementIds)
        {
            try
            {
                connectionClass = new ConnectionClass();

                // The counter i only records whether the first id has been written, so commas fall
                // between ids and never before the first. For ids 7, 12 and 30 the list becomes
                // "7,12,30".
                int i = 0;
                string strIds = string.Empty;

                // Neither table is filtered on IsDeleted, so detail rows come back whether or not
                // they are marked deleted. The master's Source is aliased as ASMeasurementSource
                // so it does not clash with the detail's Source column.
                var strSQL =
                    "select " +
                    "MeasurementTime,ASMeasurementDetails.PatientId, ASMeasurementDetails.MeasurementDate,ASMeasurementDetails.Source,ASMeasurements.Source As ASMeasurementSource, " +
                    " NormalDuration, IntensiveDuration, IncludeInGraph, IsAddedManually, IsAddedManually, IsUpdatedManually, StepWalked, " +
                    "StepRun, ASMeasurementDetailID,ASMeasurementDetails.ASMeasurementID, Comment,StrideRunCm,StrideWalkCm,ASMeasurementDetails.RevisionCount,ASMeasurementDetails.GlobalTime  from ASMeasurementDetails,ASMeasurements " +
                    "where ASMeasurementDetails.ASMeasurementID = ASMeasurements.ASMeasurementID and ASMeasurementDetails.ASMeasurementDetailID IN ( ";

                // A null list throws here and the method returns null. An empty list leaves
                // nothing between the brackets of "IN ( )".
                foreach (int item in measurementIds)
                {
                    if (i == 0)
                    {
                        strIds = item.ToString();
                        i++;
                    }
                    else
                        strIds = strIds + "," + item;
                }

                // Closes the IN list opened at the end of the SQL text above.
                strSQL = strSQL + strIds + ")";


                var dataTable = connectionClass.ExecuteQuery(strSQL).Tables[0];
                if (dataTable != null)
                {
                    // After mapping, the rows are sorted in memory by MeasurementDate, newest
                    // first; rows sharing a date keep the database order.
                    return dataTable.AsEnumerable()
                        .Select(data => new ASMeasurementDetails
                        {
                            ASMeasurementDetailID = data.Field<int>("ASMeasurementDetailID"),
                            ASMeasurementId = data.Field<int>("ASMeasurementID"),
                            PatientID = data.Field<int>("PatientId"),
                            MeasurementDate = data.Field<DateTime>("MeasurementDate"),
                            MeasurementTime = data.Field<DateTime?>("MeasurementTime"),
                            NormalDuration = data.Field<int?>("NormalDuration"),
                            IntensiveDuration = data.Field<int?>("IntensiveDuration"),
                            IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                            IsAddedManually = data.Field<bool>("IsAddedManually"),
                            IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                            StepWalked = data.Field<int?>("StepWalked"),
                            StepRun = data.Field<int?>("StepRun"),
                            Comment = data.Field<string>("Comment"),
                            StrideRunCm = data.Field<int?>("StrideRunCm"),
                            StrideWalkCm = data.Field<int?>("StrideWalkCm"),
                            Source = data.Field<string>("Source"),
                            ASMeasurementSource = data.Field<string>("ASMeasurementSource"),
                            RevisionCount = data.Field<int>("RevisionCount"),
                            GlobalTime = data.Field<DateTime?>("GlobalTime"),

                            CommentWithMedication = GeneralMethods.GetCommentWithMedication
                                    (
                                        data.Field<int>("ASMeasurementDetailID"),
                                        data.Field<string>("Comment")
                                    )

                        }).ToList().OrderByDescending(data => data.MeasurementDate).ToList();

                }

                // Reached only when the first result table is null.
                return null;
            }
            catch (Exception exception)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exception);
                return null;
            }
        }

        /// <summary>
        /// Used to delete the measurement data
        /// </summary>
        /// <param name="ASMeasurementList">List<ASMeasurements></ASMeasurements></param>
        /// <returns>int</returns>
        public int DeleteASMeasurementMasterData(List<ASMeasurements> ASMeasurementList)
        {
            try
            {
                connectionClass = new ConnectionClass();

                // result adds up the affected-row counts of all the updates. Three items that each
                // match one row give 3.
                int result = 0;
                foreach (var item in ASMeasurementList)
                {
                    var obj = item;
                    var strSqlBuilder = new System.Text.StringBuilder();
                    strSqlBuilder.Append(" Update ASMeasurements");
                    strSqlBuilder.Append(" set IsDeleted = true ,");
                    // Replace doubles every single quote so the text stays inside the quoted SQL
                    // literal; a null UpdatedSource is written as an empty string.
                    strSqlBuilder.Append(" UpdatedSource = '" + (obj.UpdatedSource ?? string.Empty).Replace("'", "''") + "',");
                    // The row is marked deleted, not removed. RevisionCount goes up by one in SQL,
                    // GlobalTime gets the current UTC time and DeletedDate the local time, both
                    // formatted with the user's culture.
                    strSqlBuilder.Append(" RevisionCount = RevisionCount + 1 , ");
                    strSqlBuilder.Append(" GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "' ,");
                    strSqlBuilder.Append(" DeletedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "'");
                    strSqlBuilder.Append(" Where ASMeasurementID =" + obj.ASMeasurementId);

                    // Each item runs as its own statement. If a later one throws, the earlier
                    // updates stay applied while the method still returns 0.
                    result = result + connectionClass.ExecuteNonQuery(strSqlBuilder.ToString());
                }

                // History is written only when at least one row changed and the shared
                // isDuplicateCheck flag is 0. When those hold, every item in the list is
                // processed, including any whose update matched no row.
                if (result > 0)
                {
                    if (GeneralDeclaration.isDuplicateCheck == 0)
                    {
                        foreach (var item in ASMeasurementList)
                        {
                            var obj = item;
                            // History is skipped while IsSynchronization is set. Otherwise the row
                            // is read back after the update, so the history copy carries
                            // IsDeleted, the new RevisionCount and the new GlobalTime.
                            if (!GeneralDeclaration.IsSynchronization)
                                InsertIntoASMeasurementsHistory(SelectASMeasurementsById(obj.ASMeasurementId));
                        }
                    }
                }
                // The flag is reset after each successful call, so a nonzero value set by a caller
                // suppresses history for one delete only. The exception path returns before
                // reaching this reset.
                GeneralDeclaration.isDuplicateCheck = 0;
                return result;
            }
            catch (Exception exception)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exception);
                // 0 on failure is the same value returned when no row matched.
                return 0;
            }
        }

        /// <summary>
        /// Gets all the Child entities of asMeasurement(ASMeasurementDetails) based on the ASMeasurementID
        /// </summary>
        /// <param name="asMeasurementId">ASMeasurementID</param>
        /// <returns> List<AsMeasurementDetails/></returns>
        public List<ASMeasurementDetails> GetAllMeasurementDetailsByASMeasurementMasterId(int asMeasurementId)
        {
            try
            {
                connectionClass = new ConnectionClass();

                // The join with ASMeasurements only supplies the master's Source as
                // ASMeasurementSource. A detail is kept when any one of its four measures is
                // non-zero, and only the detail's own IsDeleted is checked. Rows are ordered by
                // day and then MeasurementTime, which is the order the date-range read relies on
                // when it keeps the last detail's values.
                var strSQL =
                    "select " +
                    "MeasurementTime,ASMeasurementDetails.PatientId, ASMeasurementDetails.MeasurementDate,ASMeasurementDetails.Source,ASMeasurements.Source As ASMeasurementSource, " +
                    " NormalDuration, IntensiveDuration, IncludeInGraph, IsAddedManually, IsAddedManually, IsUpdatedManually, StepWalked, " +
                    "StepRun, ASMeasurementDetailID,ASMeasurementDetails.ASMeasurementID, Comment,StrideRunCm,StrideWalkCm,ASMeasurementDetails.RevisionCount,ASMeasurementDetails.GlobalTime,ASMeasurementDetails.DeviceId  from ASMeasurementDetails,ASMeasurements " +
                    "where ASMeasurementDetails.ASMeasurementID = ASMeasurements.ASMeasurementID and ASMeasurementDetails.ASMeasurementID = " +
                    asMeasurementId + " And (NormalDuration <> 0 or  IntensiveDuration <> 0 or StepWalked <> 0 or  StepRun <> 0) " +
                    " And  ASMeasurementDetails.IsDeleted = false order by Format(ASMeasurementDetails.MeasurementDate,'yyyyMMdd'), ASMeasurementDetails.MeasurementTime";

                var dataTable = connectionClass.ExecuteQuery(strSQL).Tables[0];
                // When no row qualifies, the method returns null rather than an empty list, and
                // callers check for null.
                if (dataTable != null && dataTable.Rows.Count > 0)
                {


                    return dataTable.AsEnumerable()
                        .Select(data => new ASMeasurementDetails
                        {
                            ASMeasurementDetailID = data.Field<int>("ASMeasurementDetailID"),
                            ASMeasurementId = data.Field<int>("ASMeasurementID"),
                            PatientID = data.Field<int>("PatientId"),
                            MeasurementDate = data.Field<DateTime>("MeasurementDate"),
                            MeasurementTime = data.Field<DateTime?>("MeasurementTime"),
                            NormalDuration = data.Field<int?>("NormalDuration"),
                            IntensiveDuration = data.Field<int?>("IntensiveDuration"),
                            StepWalked = data.Field<int?>("StepWalked"),
                            StepRun = data.Field<int?>("StepRun"),
                            IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                            IsAddedManually = data.Field<bool>("IsAddedManually"),
                            IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                            Comment = data.Field<string>("Comment"),
                            StrideRunCm = data.Field<int?>("StrideRunCm"),
                            StrideWalkCm = data.Field<int?>("StrideWalkCm"),
                            Source = data.Field<string>("Source"),
                            DeviceId = data.Field<int?>("DeviceId"),
                            ASMeasurementSource = data.Field<string>("ASMeasurementSource"),
                            RevisionCount = data.Field<int>("RevisionCount"),
                            GlobalTime = data.Field<DateTime?>("GlobalTime"),

                            CommentWithMedication = GeneralMethods.GetCommentWithMedication
                                                    (
                                                        data.Field<int>("ASMeasurementDetailID"),
                                                        data.Field<string>("Comment")
                                                    ),
                            IsChecked=false

                        }).ToList();
                }

                    // Also reached when the first result table is null.
                    return null;
            }
            catch (Exception exception)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exception);
                return null;
            }

        }

        /// <summary>
        /// Gets the distinct measurement dates of the patient
        /// </summary>
        /// <param name="patientId"></param>
        /// <returns></returns>
        public List<DateTime> GetAllASMeasurementDatesByPatientID(int patientId, bool includeInGraph)
        {
            try
            {
                connectionClass = new ConnectionClass();
                var strSql = "";
                
                // With includeInGraph set, only rows marked IncludeInGraph and dated today or
                // earlier are read; the check compares yyyyMMdd strings, so entries with a future
                // date are left out. Without it, every non-deleted date is returned.
                if(includeInGraph)
                {
                        strSql = "select Distinct MeasurementDate from ASMeasurementDetails where PatientId = "
                                + patientId + "  and IsDeleted = false and IncludeInGraph = true AND Format(MeasurementDate,'yyyyMMdd') <= '" + 
                                DateTime.Now.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' order by MeasurementDate desc";

                }
                else
                {
                    // Distinct is applied to the stored MeasurementDate values as they are, and
                    // the newest comes first.
                    strSql = "select Distinct MeasurementDate from ASMeasurementDetails where PatientId = "
                    + patientId + "  and IsDeleted = false order by MeasurementDate desc";
                   
                }

                var dataTable = connectionClass.ExecuteQuery(strSql).Tables[0];

                // The GlucoseMeasurement object is built only to read its MeasurementDate back, so
                // the list holds the column values in the SQL order.
                return dataTable.AsEnumerable()
                    .Select(data =>
                            new GlucoseMeasurement
                            {
                                MeasurementDate = data.Field<DateTime>("MeasurementDate")
                            }.MeasurementDate)
                    .ToList();
            }
            catch (Exception exception)
            {
                // On failure the caller gets null, not an empty list.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exception);
                return null;
            }
        }

        /// <summary>
        /// Get All the measurements by patient ID
        /// </summary>
        /// <param name="patientId"></param>
        /// <returns></returns>
        public List<ASMeasurementDetails> GetAllMeasurementsByPatientID(int patientId)
        {
            try
            {
                connectionClass = new ConnectionClass();

                // There is no join, so ASMeasurementSource and the stride properties stay unset.
                // The same non-zero filter as the per-master query applies. Rows are ordered by
                // day only, so the query does not fix their order within a day.
                var strSQL =
                    "select MeasurementTime,PatientId, MeasurementDate, NormalDuration, IntensiveDuration, IncludeInGraph, IsAddedManually, IsAddedManually, IsUpdatedManually, StepWalked, " +
                    "StepRun, ASMeasurementDetailID,ASMeasurementID, Comment,RevisionCount,GlobalTime,Source,DeviceId from ASMeasurementDetails where PatientId = "
                    +
                    patientId + " And (NormalDuration <> 0 or  IntensiveDuration <> 0 or StepWalked <> 0 or  StepRun <> 0) " +
                    " And  IsDeleted = false order by Format(MeasurementDate,'yyyyMMdd')";

                var dataTable = connectionClass.ExecuteQuery(strSQL).Tables[0];

                // Unlike GetAllMeasurementDetailsByASMeasurementMasterId, this method returns an
                // empty list when no row qualifies.
                return dataTable.AsEnumerable()
                    .Select(data => new ASMeasurementDetails
                    {
                        ASMeasurementDetailID = data.Field<int>("ASMeasurementDetailID"),
                        ASMeasurementId = data.Field<int>("ASMeasurementID"),
                        PatientID = data.Field<int>("PatientId"),
                        MeasurementDate = data.Field<DateTime>("MeasurementDate"),
                        MeasurementTime = data.Field<DateTime?>("MeasurementTime"),
                        NormalDuration = data.Field<int?>("NormalDuration"),
                        IntensiveDuration = data.Field<int?>("IntensiveDuration"),
                        IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                        IsAddedManually = data.Field<bool>("IsAddedManually"),
                        IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                        StepWalked = data.Field<int?>("StepWalked"),
                        StepRun = data.Field<int?>("StepRun"),
                        Source = data.Field<string>("Source"),
                        DeviceId = data.Field<int?>("DeviceId"),
                        RevisionCount = data.Field<int>("RevisionCount"),
                        GlobalTime = data.Field<DateTime?>("GlobalTime"),
                        Comment = data.Field<string>("Comment"),

                        CommentWithMedication = GeneralMethods.GetCommentWithMedication
                                                    (
                                                        data.Field<int>("ASMeasurementDetailID"),
                                                        data.Field<string>("Comment")
                                                    )

                    }).ToList();

            }
            catch (Exception exception)
            {
                // Null here means the query or the mapping threw, for example on a NULL in a
                // column read as a non-nullable type.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exception);
                return null;
            }

        }

        #endregion Public Methods
    }
}
