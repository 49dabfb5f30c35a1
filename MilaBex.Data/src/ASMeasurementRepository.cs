/*
 * Reads a patient's activity measurement detail rows and their master rows from the database
 * through ConnectionClass, and turns the DataTable rows into ASMeasurementDetails and
 * ASMeasurements objects. The two range methods build the same optional date clause from startDate
 * and endDate, where DateTime.MinValue leaves that end open. One then filters the details by AS80
 * device or by an "AN"/"IO" source; the other keeps only details whose master is in the list that
 * GetASMeasurementMasterByPatientIDForSelectedDateRange returns for the same range, and copies
 * each master's daily calorie value onto them. The third method maps one master row by its ID.
 * Each method catches any exception, writes it to the application error log and returns null, so
 * null signals a failure while an empty list means nothing matched.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using Newtonsoft.Json;

#pragma warning disable 1591
namespace MilaBex.Data
{
    public partial class ASMeasurementRepository
    {
        /// <summary>
        /// Connection used by the two range methods. Each call assigns a new ConnectionClass here
        /// before running its queries, so the value left from an earlier call is never reused.
        /// </summary>
        private ConnectionClass connectionClass;

        /// <summary>
        /// Gets the AS80 measurements by patient with date range.
        /// </summary>
        /// <param name="patientId">The patient identifier.</param>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <returns></returns>
        public List<ASMeasurementDetails> GetAS80MeasurementsByPatientWithDateRange(
            int patientId,
            DateTime startDate,
            DateTime endDate,
            int ASDetailId = 0)
        {
            // Holds the optional date condition, including its trailing " And ", that is spliced
            // into the WHERE clause. It stays empty when neither date is given.
            string startTimeEntered = string.Empty;

            // Any exception inside this block is logged by the catch and ends in a null result
            // instead of reaching the caller.
            try
            {
                // The new connection is stored in the shared field because the loop below runs
                // more queries through it.
                this.connectionClass = new ConnectionClass();
                // Dates are compared as text formatted with the user's culture, not as DateTime
                // values, so a date counts as unset only when its formatted text equals
                // DateTime.MinValue's. If both are unset, no date condition is added and every
                // date matches.
                if (startDate.ToString(GeneralDeclaration.UserMachineCultureInfo) != DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo) || endDate.ToString(GeneralDeclaration.UserMachineCultureInfo) != DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo))
                {
                    // Only one end set gives a one-sided bound; both set give an inclusive
                    // BETWEEN. Each date is written as eight digits, e.g. one day after
                    // DateTime.MinValue becomes '00010102', so comparing these strings gives the
                    // same order as comparing the dates.
                    if (startDate.ToString(GeneralDeclaration.UserMachineCultureInfo) == DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo))
                        startTimeEntered = "Format(ASMeasurementDetails.MeasurementDate,'yyyyMMdd') <= '" + endDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'";
                    else if (endDate.ToString(GeneralDeclaration.UserMachineCultureInfo) == DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo))
                        startTimeEntered = "Format(ASMeasurementDetails.MeasurementDate,'yyyyMMdd') >= '" + startDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'";
                    else
                        startTimeEntered = "Format(ASMeasurementDetails.MeasurementDate,'yyyyMMdd') between  '" + startDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' And '" + endDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'";
                }
                // The connector lets the date condition sit directly before the IsDeleted test.
                // When no dates were given, the query reads "And  ASMeasurementDetails.IsDeleted =
                // false" with nothing in between.
                if (!string.IsNullOrWhiteSpace(startTimeEntered))
                    startTimeEntered += " And ";

                // Joins each detail to its master, keeps the patient's non-deleted rows in which
                // at least one of the two durations or two step counts is non-zero, and sorts by
                // the formatted day. A row whose four values are all NULL fails every "<> 0" test
                // and is left out. DeviceId is read from the master table here.
                string query = "select ASMeasurements.DeviceId,MeasurementTime,ASMeasurementDetails.PatientId, ASMeasurementDetails.MeasurementDate, NormalDuration, IntensiveDuration, IncludeInGraph, IsAddedManually, IsUpdatedManually, StepWalked, StepRun, ASMeasurementDetailID,ASMeasurementDetails.ASMeasurementID, Comment,StrideRunCm,StrideWalkCm,ASMeasurementDetails.RevisionCount,ASMeasurementDetails.GlobalTime,ASMeasurementDetails.Source,ASMeasurements.Source As ASMeasurementSource from ASMeasurementDetails,ASMeasurements where ASMeasurementDetails.ASMeasurementID = ASMeasurements.ASMeasurementID and ASMeasurementDetails.PatientId = " + patientId + " And (NormalDuration <> 0 or  IntensiveDuration <> 0 or StepWalked <> 0 or  StepRun <> 0)  And " + startTimeEntered + " ASMeasurementDetails.IsDeleted = false order by Format(ASMeasurementDetails.MeasurementDate,'yyyyMMdd')";

                // Only the first table of the returned DataSet is read.
                DataTable dataListOfAsMeasurements = this.connectionClass.ExecuteQuery(query).Tables[0];

                // Every row becomes one object. DeviceId is checked as a nullable int first, so a
                // NULL becomes 0 instead of making Field<int> throw. CommentWithMedication is
                // built from the detail ID and the raw comment.
                var lstAll = dataListOfAsMeasurements.AsEnumerable().Select(
                                    data => new ASMeasurementDetails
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
                                        DeviceId =
                                            data.Field<int?>("DeviceId") == null
                                                ? 0
                                                : data.Field<int>("DeviceId"),
                                        CommentWithMedication =
                                            GeneralMethods.GetCommentWithMedication(
                                                 data.Field<int>("ASMeasurementDetailID"),
                                                 data.Field<string>("Comment"))
                                    }).ToList();

                // This keeps only entries whose device is the AS80 or whose Source starts
                // with "AN" or "IO". All other entries are dropped.
                List<ASMeasurementDetails> lstDevice = new List<ASMeasurementDetails>();
                // Items are visited in query order, by date. A match on ASDetailId, or an
                // AS80/"AN"/"IO" hit in the lookup, ends the loop early, so the result can stop at
                // that point.
                foreach (var it in lstAll)
                {
                    // Reaching the detail whose ID equals ASDetailId returns only the items
                    // collected before it, and that detail itself is left out.
                    if (it.ASMeasurementDetailID == ASDetailId)
                        return lstDevice;
                    // Looks up the master DeviceId of the detail named by ASDetailId, not of the
                    // current item. Because this text is the same on every pass, the same row is
                    // fetched again each iteration.
                    string queryAS = "select ASMeasurementDetails.MeasurementDate,ASMeasurements.DeviceId from ASMeasurementDetails,ASMeasurements where ASMeasurementDetails.ASMeasurementID = ASMeasurements.ASMeasurementID and ASMeasurementDetails.PatientId = " + patientId + " And  ASMeasurementDetails.IsDeleted = false And ASMeasurementDetails.ASMeasurementDetailID = " + ASDetailId;
                    DataTable dtresult = this.connectionClass.ExecuteQuery(queryAS).Tables[0];
                    // When that lookup finds no row, for example when no non-deleted detail of
                    // this patient has that ID, this block is skipped and only the per-item test
                    // below decides.
                    if (dtresult.Rows.Count > 0)
                    {
                        // A master added by hand has no DeviceId; as in the list above it counts
                        // as 0 rather than failing the conversion.
                        string deviceId = dtresult.Rows[0]["DeviceId"].ToString();
                        // If the referenced detail's master belongs to the AS80, the current item
                        // is added and the list is returned at once. So with such an ASDetailId
                        // the result is at most the items kept earlier plus the first item
                        // examined here.
                        if (HelperMethods.ConvertToInt(deviceId) == Convert.ToInt32(MilaBex.Core.Enums.Devices.AS80))
                        {
                            lstDevice.Add(it);
                            return lstDevice;
                        }
                        else if (it.Source.StartsWith("AN") || it.Source.StartsWith("IO"))
                        {
                            lstDevice.Add(it);
                            return lstDevice;
                        }
                    }
                    // The item's DeviceId, already 0 for a NULL column, goes through a string
                    // round trip before the comparison with the AS80 enum value.
                    string itemDeviceId = it.DeviceId.ToString();
                    // AS80 items are kept. Otherwise an item is kept only if its own Source begins
                    // with "AN" or "IO". A null Source throws at StartsWith, and the catch turns
                    // that into a null result.
                    if (Convert.ToInt32(itemDeviceId) == Convert.ToInt32(MilaBex.Core.Enums.Devices.AS80))
                    {
                        lstDevice.Add(it);
                    }
                    else if (it.Source.StartsWith("AN") || it.Source.StartsWith("IO"))
                    {
                        lstDevice.Add(it);
                    }
                }
                // Reached only when the loop neither hit ASDetailId nor returned from the lookup
                // branch. The list holds every AS80 or "AN"/"IO" item, still in date order, and is
                // empty when none qualified.
                return lstDevice;
            }
            catch (Exception exception)
            {
                // The error is written to the application error log file. The null that follows is
                // the only sign of failure the caller gets.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exception);
                return null;
            }
        }





        /// <summary>
        /// Gets the AS80 measurements by patient with date range.
        /// </summary>
        /// <param name="patientId">The patient identifier.</param>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <returns></returns>
        public List<ASMeasurementDetails> GetASMeasurementsByPatientIdWithDateRange(int patientId, DateTime startDate, DateTime endDate)
        {
            // Same optional date condition as in the AS80 method, ending in " And " when set.
            string startTimeEntered = string.Empty;

            // Exceptions from either query or from the master lookup are caught below and yield
            // null.
            try
            {
                // Replaces the shared connection before the detail query runs.
                this.connectionClass = new ConnectionClass();
                // An unset date is recognised by its culture-formatted text matching
                // DateTime.MinValue. With both unset, the query has no date limit.
                if (startDate.ToString(GeneralDeclaration.UserMachineCultureInfo) != DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo) || endDate.ToString(GeneralDeclaration.UserMachineCultureInfo) != DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo))
                {
                    if (startDate.ToString(GeneralDeclaration.UserMachineCultureInfo) == DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo))
                        startTimeEntered = "Format(ASMeasurementDetails.MeasurementDate,'yyyyMMdd') <= '" + endDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'";
                    else if (endDate.ToString(GeneralDeclaration.UserMachineCultureInfo) == DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo))
                        startTimeEntered = "Format(ASMeasurementDetails.MeasurementDate,'yyyyMMdd') >= '" + startDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'";
                    else
                        startTimeEntered = "Format(ASMeasurementDetails.MeasurementDate,'yyyyMMdd') between  '" + startDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' And '" + endDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'";
                }
                // Keeps the WHERE clause valid by joining the date condition to the IsDeleted test
                // that follows.
                if (!string.IsNullOrWhiteSpace(startTimeEntered))
                    startTimeEntered += " And ";

                // Same join and non-zero activity filter as the AS80 query, but DeviceId is taken
                // from the detail table. DailyCalConsumption is selected but not mapped below; the
                // value comes from the master list instead.
                string query = "select DailyCalConsumption,MeasurementTime,ASMeasurementDetails.PatientId, ASMeasurementDetails.MeasurementDate, NormalDuration, IntensiveDuration, IncludeInGraph, IsAddedManually, IsUpdatedManually, StepWalked, StepRun, ASMeasurementDetailID,ASMeasurementDetails.ASMeasurementID, Comment,StrideRunCm,StrideWalkCm,ASMeasurementDetails.RevisionCount,ASMeasurementDetails.GlobalTime,ASMeasurementDetails.Source,ASMeasurementDetails.DeviceId,ASMeasurements.Source As ASMeasurementSource from ASMeasurementDetails,ASMeasurements where ASMeasurementDetails.ASMeasurementID = ASMeasurements.ASMeasurementID and ASMeasurementDetails.PatientId = " + patientId + " And (NormalDuration <> 0 or  IntensiveDuration <> 0 or StepWalked <> 0 or  StepRun <> 0)  And " + startTimeEntered + " ASMeasurementDetails.IsDeleted = false order by Format(ASMeasurementDetails.MeasurementDate,'yyyyMMdd')";

                // Reads the first table of the result.
                DataTable dataListOfAsMeasurements = this.connectionClass.ExecuteQuery(query).Tables[0];

                // Maps each row to a detail object. A NULL DeviceId becomes 0, and
                // DailyCalConsumption stays unset until the master loop.
                var lstAll = dataListOfAsMeasurements.AsEnumerable().Select(
                                    data => new ASMeasurementDetails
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
                                        DeviceId =
                                            data.Field<int?>("DeviceId") == null
                                                ? 0
                                                : data.Field<int>("DeviceId"),
                                        ASMeasurementSource = data.Field<string>("ASMeasurementSource"),
                                        RevisionCount = data.Field<int>("RevisionCount"),
                                        GlobalTime = data.Field<DateTime?>("GlobalTime"),
                                        CommentWithMedication =
                                            GeneralMethods.GetCommentWithMedication(
                                                 data.Field<int>("ASMeasurementDetailID"),
                                                 data.Field<string>("Comment"))
                                    }).ToList();

                // The masters are fetched for the same patient and dates. They decide which
                // details are returned and in what order.
                List<ASMeasurements> lstDate = GetASMeasurementMasterByPatientIDForSelectedDateRange(patientId, startDate, endDate);
                List<ASMeasurementDetails> lstDevice = new List<ASMeasurementDetails>();
                // If this list is null, the foreach throws and the catch returns null. An empty
                // list gives an empty result.
                foreach (var ASMeasurement in lstDate)
                {
                    var ids = ASMeasurement.ASMeasurementId;
                    // Picks the details belonging to this master. Details whose master is not in
                    // the list are never added, and a master listed twice would add its details
                    // twice.
                    var lstDD = lstAll.Where(d => d.ASMeasurementId == ids).ToList();
                    foreach (var it in lstDD)
                    {
                        // Copies the master's daily calorie value onto each of its details. This
                        // changes the objects in lstAll itself.
                        it.DailyCalConsumption = ASMeasurement.DailyCalConsumption;
                        lstDevice.Add(it);
                    }
                }
                // The order follows the master list first, then the date order of the query within
                // each master.
                return lstDevice;
            }
            catch (Exception exception)
            {
                // Logs the failure; callers must treat null as an error rather than as "no data".
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exception);
                return null;
            }
        }


        /// <summary>
        /// Selects the AS measurements by identifier.
        /// </summary>
        /// <param name="Id">The identifier.</param>
        /// <returns></returns>
        public ASMeasurements SelectASMeasurementsById(int Id)
        {
            try
            {
                // Uses a local connection, so the shared field keeps whatever the range methods
                // last stored.
                ConnectionClass connection = new ConnectionClass();

                // Reads every column of the master row with this ID. The mapping below depends on
                // those column names, e.g. TotalDistanceMiles feeding TotalDistanceMile.
                string query = "SELECT * FROM ASMeasurements where ASMeasurementID= " + Id;

                DataTable dataListOfASMeasurements = connection.ExecuteQuery(query).Tables[0];

                // Maps the first row, or gives null when there is none. Nullable MeasurementDate
                // and CreatedDate fall back to DateTime.MinValue, while Field<int> and
                // Field<decimal> on a NULL column throw and end in the catch.
                ASMeasurements objASMeasurements = dataListOfASMeasurements.AsEnumerable().Select(data =>
                                                                                                new ASMeasurements
                                                                                                {
                                                                                                    ASMeasurementId = data.Field<int>("ASMeasurementID"),
                                                                                                    PatientID = data.Field<int>("PatientId"),
                                                                                                    MeasurementDate = (data.Field<DateTime?>("MeasurementDate") == null) ? DateTime.MinValue : data.Field<DateTime>("MeasurementDate"),
                                                                                                    DailyCalConsumption = data.Field<decimal>("DailyCalConsumption"),
                                                                                                    FatBurntGram = data.Field<decimal>("FatBurntGram"),
                                                                                                    FatBurntOunce = data.Field<decimal>("FatBurntOunce"),
                                                                                                    SmileLevel = data.Field<int?>("SmileLevel"),
                                                                                                    TotalDuration = data.Field<int?>("TotalDuration"),
                                                                                                    TotalNormalDuration = data.Field<int?>("TotalNormalDuration"),
                                                                                                    TotalIntensiveDuration = data.Field<int?>("TotalIntensiveDuration"),
                                                                                                    TotalSteps = data.Field<int?>("TotalSteps"),
                                                                                                    TotalStepsWalked = data.Field<int?>("TotalStepsWalked"),
                                                                                                    TotalStepsRun = data.Field<int?>("TotalStepsRun"),
                                                                                                    TotalDistanceKm = data.Field<decimal>("TotalDistanceKm"),
                                                                                                    TotalNormalDistanceKm = data.Field<decimal>("TotalNormalDistanceKm"),
                                                                                                    TotalIntensiveDistanceKm = data.Field<decimal>("TotalIntensiveDistanceKm"),
                                                                                                    TotalDistanceMile = data.Field<decimal>("TotalDistanceMiles"),
                                                                                                    TotalNormalDistanceMile = data.Field<decimal>("TotalNormalDistanceMiles"),
                                                                                                    TotalIntensiveDistanceMile = data.Field<decimal>("TotalIntensiveDistanceMiles"),
                                                                                                    StrideWalkCm = data.Field<int>("StrideWalkCm"),
                                                                                                    StrideRunCm = data.Field<int>("StrideRunCm"),
                                                                                                    DeviceId = data.Field<int?>("DeviceId"),
                                                                                                    CreatedDate = (data.Field<DateTime?>("CreatedDate") == null) ? DateTime.MinValue : data.Field<DateTime>("CreatedDate"),
                                                                                                    UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                                                                                                    Revision = HelperMethods.ConvertToInt(data.Field<int>("Revision")),
                                                                                                    DeletedDate = data.Field<DateTime?>("DeletedDate"),
                                                                                                    IsDeleted = data.Field<bool>("IsDeleted"),
                                                                                                    RevisionCount = data.Field<int>("RevisionCount"),
                                                                                                    GlobalTime = data.Field<DateTime?>("GlobalTime"),
                                                                                                    IsNewRecord = data.Field<bool>("IsNewRecord"),
                                                                                                    Source = data.Field<string>("Source"),
                                                                                                    UpdatedSource = data.Field<string>("UpdatedSource"),
                                                                                                    Goal = data.Field<int>("Goal"),
                                                                                                    BMR = data.Field<int>("BMR"),
                                                                                                    GoalUnit = data.Field<int>("GoalUnit"),
                                                                                                    CalorieGoal = data.Field<int>("CalorieGoal"),
                                                                                                    IsPartiallyTransferData = data.Field<bool>("IsPartiallyTransferData"),
                                                                                                }
                                                                                                ).FirstOrDefault();
                // Rows[0] is read straight from the table. With no matching row this throws, so an
                // unknown ID returns null through the catch instead of an object.
                string dailyCal = dataListOfASMeasurements.Rows[0]["DailyCalConsumption"].ToString();
                // A DBNull value turns into an empty string, so DailyKKcal is set from the
                // DailyCalConsumption text only when the column holds a value.
                if (dailyCal != string.Empty)
                    objASMeasurements.DailyKKcal = Convert.ToDecimal(dataListOfASMeasurements.Rows[0]["DailyCalConsumption"].ToString());
                // Returns the mapped master, with DailyKKcal equal to DailyCalConsumption when
                // that column was not NULL.
                return objASMeasurements;
            }
            catch (Exception exception)
            {
                // Logs any failure, including the missing-row case above, and returns null.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exception);
                return null;
            }
        }
    }
}
