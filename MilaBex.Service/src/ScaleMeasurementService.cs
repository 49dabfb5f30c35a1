/*
 * Serves scale readings, target weights and WHR records to callers, mostly by passing each call
 * straight to the ScaleMeasurementRepository held in a field. The chart methods work differently:
 * they read one patient's readings for a date range, keep only those flagged for the graph, and
 * average them per day, per month or per rounded weight into ScaleChartData points. They read
 * shared state in GeneralDeclaration (the current patient, the unit setting) and write to it
 * (IsUpperLowerShow, idealWeightDictionary). So the current patient and settings must be set
 * before any chart method runs, because they are dereferenced without a null check.
 */
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using MilaBex.Data;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlTypes;
using System;

namespace MilaBex.Service
{
    /// <summary>
    /// Holds no state besides one repository. Its methods either forward to that repository or
    /// reshape what it returns for charts.
    /// </summary>
    public class ScaleMeasurementService
    {
        /// <summary>
        /// Created in the constructor and replaced by GetUserDetailsFromDeviceById. The first three
        /// sync methods ignore it and build their own repository.
        /// </summary>
        private ScaleMeasurementRepository scaleMeasurementRepository;

        public ScaleMeasurementService()
        {
            scaleMeasurementRepository = new ScaleMeasurementRepository();
        }

        /// <summary>
        /// Returns the id from the measurement insert whether or not the device details insert that
        /// follows succeeds, since that call's result is not read.
        /// </summary>
        public int InsertScaleMeasurement(List<ScaleMeasurement> scaleMeasurement, UserDetailsFromDevice userDetailsFromDevice)
        {
            int id = 0;
            // Device user details are saved only when the measurement insert reports a positive
            // id, so a failed insert stores nothing else.
            id = scaleMeasurementRepository.InsertScaleMeasurement(scaleMeasurement);
            if (id > 0)
                scaleMeasurementRepository.InsertUserDetailsFromDevice(userDetailsFromDevice);
            return id;
        }

        /// <summary>
        /// Same insert as the overload above, but it never stores device user details, whatever id
        /// comes back.
        /// </summary>
        public int InsertScaleMeasurement(List<ScaleMeasurement> scaleMeasurement)
        {
            int id = 0;
            id = scaleMeasurementRepository.InsertScaleMeasurement(scaleMeasurement);
            return id;
        }

        /// <summary>
        /// The manual insert and update return whatever string the repository produces, while the
        /// device insert returns an int id, so callers check the two paths differently.
        /// </summary>
        public string InsertManualScaleMeasurement(ScaleMeasurement scaleMeasurement)
        {
            return scaleMeasurementRepository.InsertManualScaleMeasurement(scaleMeasurement);
        }

        /// <summary>
        /// Returns the repository's int result unchanged. This service adds no validation of its
        /// own.
        /// </summary>
        public int UpdateScaleMeasurement(ScaleMeasurement scaleMeasurement)
        {
            return scaleMeasurementRepository.UpdateScaleMeasurement(scaleMeasurement);
        }

        public string UpdateManualScaleMeasurement(ScaleMeasurement scaleMeasurement)
        {
           return scaleMeasurementRepository.UpdateManualScaleMeasurement(scaleMeasurement);
        }

        /// <summary>
        /// Deletes by id. The list overload below takes whole entities, and the repository chooses
        /// what it reads from them.
        /// </summary>
        public int DeleteScaleMeasurement(int scaleMeasurementID)
        {
            return scaleMeasurementRepository.DeleteScaleMeasurement(scaleMeasurementID);
        }

        public int DeleteScaleMeasurementList(List<ScaleMeasurement> scaleMeasurementList)
        {
            return scaleMeasurementRepository.DeleteScaleMeasurementList(scaleMeasurementList); 
        }

        /// <summary>
        /// Returns every reading with no patient or date filter.
        /// </summary>
        public List<ScaleMeasurement> GetAllScaleMeasurement()
        {
            return scaleMeasurementRepository.GetAllScaleMeasurement();
        }

        public List<ScaleMeasurement> GetAllScaleMeasurementByPatientId(int patientId)
        {
            return scaleMeasurementRepository.GetAllScaleMeasurementByPatientId(patientId);
        }

        /// <summary>
        /// includeInGraph is forwarded unchanged, and this method does no filtering of its own.
        /// </summary>
        public List<DateTime> GetAllScaleMeasurementDatesByPatientId(int patientId,bool includeInGraph)
        {
            return scaleMeasurementRepository.GetAllScaleMeasurementDatesByPatientId(patientId, includeInGraph);
        }

        /// <summary>
        /// With applyGroupby false, the repository list is returned exactly as fetched, including
        /// readings not flagged for the graph.
        /// </summary>
        public List<ScaleMeasurement> GetScaleMeasurementsByPatientIdWithDateRange(int patientId, DateTime startDate, DateTime endDate, bool applyGroupby = false)
        {
            List<ScaleMeasurement> scaleMeasurementList = scaleMeasurementRepository.GetScaleMeasurementsByPatientIdWithDateRange(patientId, startDate, endDate);

            // Worked example: graph-included weights of 70, 0, null and 72 kg give an average over
            // 70 and 72 only, so WeightKg becomes 71. Each other field is averaged over its own
            // set of non-zero readings, so different fields can rest on different readings.
            if (applyGroupby)
            {
                // A single group per patient is formed, so the result holds at most one row: the
                // range average of each field over graph-included readings, ignoring null and zero
                // values. Fields not assigned here, such as dates and ids, keep their default
                // values.
                scaleMeasurementList = scaleMeasurementList.Where(s => s.IncludeInGraph == true).GroupBy(s => new { s.PatientId }).Select(sg => new ScaleMeasurement
                {
                    PatientId = sg.Key.PatientId,
                    WeightKg = HelperMethods.ConvertToDecimal(sg.Where(s => s.WeightKg != null && s.WeightKg > 0).Average(s => s.WeightKg)),
                    WeightPound = HelperMethods.ConvertToDecimal(sg.Where(s => s.WeightPound != null && s.WeightPound > 0).Average(s => s.WeightPound)),
                    BodyFatPct = HelperMethods.ConvertToDecimal(sg.Where(s => s.BodyFatPct != null && s.BodyFatPct > 0).Average(s => s.BodyFatPct)),
                    WaterPct = HelperMethods.ConvertToDecimal(sg.Where(s => s.WaterPct != null && s.WaterPct > 0).Average(s => s.WaterPct)),
                    MusclePct = HelperMethods.ConvertToDecimal(sg.Where(s => s.MusclePct != null && s.MusclePct > 0).Average(s => s.MusclePct)),
                    BoneMassKg = HelperMethods.ConvertToDecimal(sg.Where(s => s.BoneMassKg != null && s.BoneMassKg > 0).Average(s => s.BoneMassKg)),
                    BoneMassPound = HelperMethods.ConvertToDecimal(sg.Where(s => s.BoneMassPound != null && s.BoneMassPound > 0).Average(s => s.BoneMassPound))
                }).ToList();
            }

            // Either the raw repository list or the single averaged row, depending on
            // applyGroupby.
            return scaleMeasurementList;
        }

        /// <summary>
        ///  Get Avg Scale Measurement
        /// </summary>
        /// <param name="patientId"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public ScaleMeasurement GetAvgScaleMeasurementsByPatientIdWithDateRange(int patientId, DateTime startDate, DateTime endDate)
        {
            // Here the averaging is done by the repository, unlike the in-memory grouping in
            // GetScaleMeasurementsByPatientIdWithDateRange.
            return scaleMeasurementRepository.GetAverageScaleMeasurementsByPatientIdWithDateRange(patientId, startDate, endDate);
        }

        /// <summary>
        /// This and the next method call two separate repository queries and pass their results
        /// straight through.
        /// </summary>
        public ScaleMeasurement SelectLastScaleMeasurementByPatientId(int patientId)
        {
            return scaleMeasurementRepository.GetLastScaleMeasurementByPatientId(patientId);
        }

        public ScaleMeasurement GetLastAddedScaleMeasurementByPatientId(int patientId)
        {
            return scaleMeasurementRepository.GetLastAddedScaleMeasurementByPatientId(patientId);
        }

        /// <summary>
        /// isMonth picks monthly points with empty months filled in; otherwise the points are per
        /// calendar day, with comments and manual-entry markers. Either way the result is sorted by
        /// date.
        /// </summary>
        public List<ScaleChartData> SelectScaleMeasurementsByPatientIdAndFiltersForChart(int patientId, DateTime startDate, DateTime endDate, bool isMonth = false)
        {
           
            // Replaced by the grouped list in either branch. The initial empty list matters only
            // as a starting value.
            List<ScaleChartData> returnValue = new List<ScaleChartData>();
            List<ScaleMeasurement> scaleMeasurementList = scaleMeasurementRepository.GetScaleMeasurementsByPatientIdWithDateRange(patientId, startDate, endDate);
            // When the repository returns null, this method also returns null, not an empty list.
            if(scaleMeasurementList != null)
            {
                // Readings not flagged for the graph are dropped here, so they affect neither the
                // plotted values nor the IsUpperLowerShow decision below.
                scaleMeasurementList = scaleMeasurementList.Where(s => s.IncludeInGraph == true).ToList();

                // This sets the shared IsUpperLowerShow flag as a side effect. It is true only for
                // Advanced-level patients who have a manual reading or one from the BF100 in the range;
                // every other case clears it.
                if (GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    // Count() greater than zero works as an existence test. One manual reading or
                    // one BF100 reading in the whole range is enough.
                    if (scaleMeasurementList.Where(m => m.IsAddedManually == true || m.DeviceId == (int)Enums.Devices.BF100).Count() > 0)
                    {
                        GeneralDeclaration.IsUpperLowerShow = true;
                    }
                    else
                    {
                        GeneralDeclaration.IsUpperLowerShow = false;
                    }
                }
                else
                {
                    GeneralDeclaration.IsUpperLowerShow = false;
                }

                // The same unit choice is made again in
                // SelectScaleMeasurementsByPatientIdForDistributedAnalysis.
                bool isUnitInPound = false;
                // The comparison is ordinal and case-sensitive, so any MetricFormat value other
                // than exactly "Imperial" falls back to kilograms.
                if (string.Equals(GeneralDeclaration.settings.MetricFormat, "Imperial"))
                    isUnitInPound = true;
                else
                    isUnitInPound = false;

                // In monthly mode only the month loops fill gaps. The daily mode leaves days with
                // no readings absent.
                if (isMonth)
                {
                    // Year is part of the key, so the same month in two years forms two groups.
                    // Weight reads .Value, so each included reading needs a weight in the chosen
                    // unit. The mean is rounded to one decimal away from zero, so 70.25 becomes
                    // 70.3. Each point is stamped on the first of its month at midnight, which the
                    // filler loop below relies on for matching.
                    returnValue = scaleMeasurementList.GroupBy(m => new { m.PatientId, m.MeasurementDate.Date.Year, m.MeasurementDate.Date.Month }).OrderBy(grm => grm.Key.Year)
              .ThenBy(grm => grm.Key.Month)
              .Select(grm => new ScaleChartData
              {
                  PatientId = patientId,
                  Weight = isUnitInPound ? Math.Round(grm.Average(t => t.WeightPound.Value), 1, MidpointRounding.AwayFromZero) : Math.Round(grm.Average(t => t.WeightKg.Value), 1, MidpointRounding.AwayFromZero),
                  MeasurementDate = new DateTime(grm.Key.Year, grm.Key.Month, 1, 0, 0, 0),
                  SeriesColor = "#FFFFFF",
                  TargetWeightPointSize = 6,
                  SeriesCount = 6,
                  PointColor = "#AAAAAA",
                  PulsePointColor = "#333333"
              }).ToList();

                    // Body composition values are filled in after grouping, one month at a time,
                    // from readings whose year and month match the point.
                    foreach (ScaleChartData item in returnValue)
                    {
                        // Matches on year and month, the same parts as the group key, so each
                        // point sees exactly the readings of its own group.
                        List<ScaleMeasurement> tempScaleMeasurementList = scaleMeasurementList.Where(s => s.MeasurementDate.Date.Year == item.MeasurementDate.Date.Year && s.MeasurementDate.Date.Month == item.MeasurementDate.Date.Month).ToList();
                        
                        // Zero and null values are filtered out before averaging, so a reading
                        // with no body composition data does not pull the average down. If every
                        // value is filtered out, the nullable Average returns null and the field
                        // stays empty rather than zero.
                        item.BodyFatPct = tempScaleMeasurementList.Where(m =>  m.BodyFatPct.HasValue && m.BodyFatPct.Value > 0).Average(m => m.BodyFatPct);
                        item.BodyFatPctLower = tempScaleMeasurementList.Where(m =>  m.BodyFatPctLower.HasValue && m.BodyFatPctLower.Value > 0).Average(m => m.BodyFatPctLower);
                        item.BodyFatPctUpper = tempScaleMeasurementList.Where(m => m.BodyFatPctUpper.HasValue && m.BodyFatPctUpper.Value > 0).Average(m => m.BodyFatPctUpper);
                        item.MusclePct = tempScaleMeasurementList.Where(m => m.MusclePct.HasValue && m.MusclePct.Value > 0).Average(m => m.MusclePct);
                        item.MusclePctLower = tempScaleMeasurementList.Where(m =>  m.MusclePctLower.HasValue && m.MusclePctLower.Value > 0).Average(m => m.MusclePctLower);
                        item.MusclePctUpper = tempScaleMeasurementList.Where(m =>  m.MusclePctUpper.HasValue && m.MusclePctUpper.Value > 0).Average(m => m.MusclePctUpper);
                        item.WaterPct = tempScaleMeasurementList.Where(m => m.WaterPct.HasValue && m.WaterPct.Value > 0).Average(m => m.WaterPct);
                    }

                    // Adding data for missing months/ dates..
                    for (int year = startDate.Year; year <= endDate.Year; year++)
                    {
                        // Every year after the first starts from January, while the first year
                        // starts at startDate's month. For example, a range from mid-November to
                        // early February of the next year yields November, December, January and
                        // February.
                        int month = 1;
                        if (year == startDate.Year)
                            month = startDate.Month;

                        // The month counter is declared outside this loop so the start-year offset
                        // set above carries into it.
                        for (; month <= 12; month++)
                        {
                            // Built at midnight on the first, the same form as the grouped
                            // MeasurementDate, so the Date comparison below finds existing months.
                            DateTime tempDT = new DateTime(year, month, 1);

                            // A linear scan over every point for each month. found stays true once
                            // any point matches.
                            bool found = false;
                            foreach (ScaleChartData r in returnValue)
                            {
                                if (r.MeasurementDate.Date == tempDT.Date)
                                    found = true;
                            }
                            // A filler point has only the date, the patient and the display
                            // values. Weight and all percentages stay at their defaults.
                            if (!found)
                            {
                                returnValue.Add(new ScaleChartData
                                {
                                    PatientId = patientId,
                                    MeasurementDate = tempDT,
                                    SeriesColor = "#FFFFFF",
                                    TargetWeightPointSize = 6,
                                    SeriesCount = 6,
                                    PointColor = "#AAAAAA",
                                    PulsePointColor = "#333333"
                                });
                            }
                            // Without this break, the last year would be filled all the way to
                            // December, past endDate.
                            if (year == endDate.Year && month == endDate.Month)
                            {
                                // Ends the inner loop at endDate's month. The outer loop then
                                // stops too, because year has reached endDate.Year.
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // PatientId is part of the key, but every reading comes from a single patient
                    // query, so the groups are effectively per calendar day.
                    returnValue = scaleMeasurementList.GroupBy(m => new { m.PatientId, m.MeasurementDate.Date }).OrderBy(grm => grm.Key.Date)
                    .Select(grm => new ScaleChartData
                    {
                        PatientId = patientId,
                        Weight = isUnitInPound ? Math.Round(grm.Average(t => t.WeightPound.Value), 1, MidpointRounding.AwayFromZero) : Math.Round(grm.Average(t => t.WeightKg.Value), 1, MidpointRounding.AwayFromZero),
                        MeasurementDate = new DateTime(grm.Key.Date.Year, grm.Key.Date.Month, grm.Key.Date.Day, 12, 0, 0),
                        SeriesColor = "#FFFFFF",
                        TargetWeightPointSize = 6,
                        SeriesCount = 6,
                        PointColor = "#AAAAAA",
                        PulsePointColor = "#333333"
                    }).ToList();

                    // Each daily point is stamped at noon, but the matching below compares only
                    // .Date, so the time of day plays no part in finding its readings.
                    foreach (ScaleChartData item in returnValue)
                    {
                        // These are all graph-included readings from that calendar day, used for
                        // the percentages, the comments and the manual flag.
                        List<ScaleMeasurement> tempScaleMeasurementList = scaleMeasurementList.Where(s => s.MeasurementDate.Date == item.MeasurementDate.Date).ToList();

                        // These averages follow the same rules as the monthly branch: zero and
                        // null are skipped, and the field stays null when nothing is left.
                        item.BodyFatPct = tempScaleMeasurementList.Where(m => m.BodyFatPct.HasValue && m.BodyFatPct.Value > 0).Average(m => m.BodyFatPct);
                        item.BodyFatPctLower = tempScaleMeasurementList.Where(m => m.BodyFatPctLower.HasValue && m.BodyFatPctLower.Value > 0).Average(m => m.BodyFatPctLower);
                        item.BodyFatPctUpper = tempScaleMeasurementList.Where(m => m.BodyFatPctUpper.HasValue && m.BodyFatPctUpper.Value > 0).Average(m => m.BodyFatPctUpper);
                        item.MusclePct = tempScaleMeasurementList.Where(m => m.MusclePct.HasValue && m.MusclePct.Value > 0).Average(m => m.MusclePct);
                        item.MusclePctLower = tempScaleMeasurementList.Where(m => m.MusclePctLower.HasValue && m.MusclePctLower.Value > 0).Average(m => m.MusclePctLower);
                        item.MusclePctUpper = tempScaleMeasurementList.Where(m => m.MusclePctUpper.HasValue && m.MusclePctUpper.Value > 0).Average(m => m.MusclePctUpper);
                        item.WaterPct = tempScaleMeasurementList.Where(m => m.WaterPct.HasValue && m.WaterPct.Value > 0).Average(m => m.WaterPct);


                        // Comments from every reading on the same day are joined into one string,
                        // each followed by a newline.
                        foreach (ScaleMeasurement s in tempScaleMeasurementList)
                        {
                            // If item.Comment starts out null, C# string concatenation treats it
                            // as empty, so the first comment is simply the text plus a newline.
                            if (!string.IsNullOrEmpty(s.Comment))
                                item.Comment += s.Comment + Environment.NewLine;

                            // If any reading that day was entered or edited by hand, the whole
                            // daily point is marked with the manual colours and a size of 10.
                            if (s.IsAddedManually == true || s.IsUpdatedManually == true)
                            {
                                // The marker stays set once any reading matches, because later
                                // readings in the loop never clear it.
                                item.PointColor = "#FFFFFF";
                                item.PulsePointColor = "#FFFFFF";
                                item.SeriesCount = 10;
                            }
                        }
                    }
                }

                // The filler entries were appended after the grouped months, so this final sort is
                // needed to put them back in date order.
                return returnValue.OrderBy(r => r.MeasurementDate).ToList();
            }
            // Reached only when the repository returned null.
            return null;
        }

        /// <summary>
        /// Produces a histogram: one entry per whole-number weight, counting the days whose average
        /// rounded to it, sorted by weight and coloured by band.
        /// </summary>
        public List<ScaleChartData> SelectScaleMeasurementsByPatientIdForDistributedAnalysis(int patientId, DateTime startDate, DateTime endDate)
        {
            // Replaced twice below, first by the daily points and then by the weight buckets.
            List<ScaleChartData> returnValue = new List<ScaleChartData>();
            // The repository result is filtered straight away, with no null check, unlike the
            // chart method above.
            List<ScaleMeasurement> scaleMeasurementList = scaleMeasurementRepository.GetScaleMeasurementsByPatientIdWithDateRange(patientId, startDate, endDate).Where(s => s.IncludeInGraph == true).ToList();

            // Uses the same exact, case-sensitive check for "Imperial" as the chart method. Any
            // other value means kilograms.
            bool isUnitInPound = false;
            if (string.Equals(GeneralDeclaration.settings.MetricFormat, "Imperial"))
                isUnitInPound = true;
            else
                isUnitInPound = false;

            // Each day is first collapsed to one average weight, rounded to a whole number. Days
            // are then counted per rounded weight, so SeriesCount is the number of days spent at
            // that weight. For example, days averaging 70.4, 69.6 and 71.5 give 70 twice and 72
            // once.
            returnValue = scaleMeasurementList.GroupBy(m => new { m.PatientId, m.MeasurementDate.Date }).OrderBy(grm => grm.Key.Date)
                .Select(grm => new ScaleChartData
                {
                    PatientId = patientId,
                    Weight = isUnitInPound ? Math.Round(grm.Average(t => t.WeightPound.Value), 0, MidpointRounding.AwayFromZero) : Math.Round(grm.Average(t => t.WeightKg.Value), 0, MidpointRounding.AwayFromZero),
                    MeasurementDate = grm.Key.Date
                }).ToList();

            // This also fills the weight bands that GetWeightColor reads below. Without a HeightCm
            // the current patient has no bands, rather than those of an earlier patient.
            decimal normalWeight = 0;
            // The band setup has to run before the bucket grouping below, because GetWeightColor
            // is called during that projection.
            if (GeneralDeclaration.currentPatientDetails.HeightCm.HasValue)
                normalWeight = HelperMethods.GetIdealWeightFromHeight(GeneralDeclaration.currentPatientDetails.HeightCm.Value);
            else
                GeneralDeclaration.idealWeightDictionary = new Dictionary<Enums.WeightType, List<double>>();

            // The second grouping merges days that share a rounded weight. The output entries keep
            // only the patient, weight, day count and colour, and MeasurementDate is left at its
            // default.
            returnValue = returnValue.GroupBy(s => new { s.PatientId, s.Weight }).OrderBy(grm => grm.Key.Weight)
                .Select(grm => new ScaleChartData
                {
                    PatientId = patientId,
                    Weight = grm.Key.Weight,
                    SeriesCount = grm.Count(),
                    SeriesColor = HelperMethods.GetWeightColor(Convert.ToDouble(grm.Key.Weight.Value))
                }).ToList();

            // The list is ordered by weight, not by date, unlike the chart method.
            return returnValue;
        }

        /// <summary>
        /// Stores device details without inserting a measurement, unlike the two-argument
        /// InsertScaleMeasurement.
        /// </summary>
        public void InsertUserDetailsFromDevice(UserDetailsFromDevice userDetails)
        {
            scaleMeasurementRepository.InsertUserDetailsFromDevice(userDetails);
        }

        /// <summary>
        /// Target weight reads and writes below are forwarded unchanged to the repository.
        /// </summary>
        public List<UserTargetWeight> GetUsertargetWeightByPatientIdAndDateRange(int patientId, DateTime startDate, DateTime endDate)
        {
            return scaleMeasurementRepository.GetUsertargetWeightByPatientIdAndDateRange(patientId, startDate, endDate);
        }

        /// <summary>
        /// Returns the object the repository gives back, not an id.
        /// </summary>
        public UserTargetWeight InsertUserTargetWeight(UserTargetWeight userTargetWeight)
        {
            return scaleMeasurementRepository.InsertUserTargetWeight(userTargetWeight);
        }

        public int UpdateUserTargetWeight(UserTargetWeight userTargetWeight)
        {
            return scaleMeasurementRepository.UpdateUserTargetWeight(userTargetWeight);
        }

        /// <summary>
        /// Forwards to a separate repository call from UpdateUserTargetWeight.
        /// </summary>
        public int UpdateUserTargetWeightComment(UserTargetWeight userTargetWeight)
        {
            return scaleMeasurementRepository.UpdateUserTargetWeightComment(userTargetWeight);
        }

        public int DeleteUsertargetWeight(int targetWeightId)
        {
            return scaleMeasurementRepository.DeleteUsertargetWeight(targetWeightId);
        }

        /// <summary>
        /// Like DeleteScaleMeasurementList, it takes whole entities rather than ids.
        /// </summary>
        public int DeleteUsertargetWeightList(List<UserTargetWeight> userTargetWeightList)
        {
            return scaleMeasurementRepository.DeleteUsertargetWeightList(userTargetWeightList);
        }

        public List<UserTargetWeight> GetUsertargetWeightByPatientId(int patientId)
        {
            return scaleMeasurementRepository.GetUsertargetWeightByPatientId(patientId);
        }

        public UserTargetWeight GetUsertargetWeightByTargetWeightId(int targetWeightId)
        {
            return scaleMeasurementRepository.GetUsertargetWeightByTargetWeightId(targetWeightId);
        }
        #region WHR Functions

        /// <summary>
        /// WHR records are forwarded unchanged. This service adds no checks.
        /// </summary>
        public int InsertUserWHR(UserWHRManagement userWHR)
        {
            return scaleMeasurementRepository.InsertUserWHR(userWHR);
        }

        public int UpdateUserWHR(UserWHRManagement userWHR)
        {
            return scaleMeasurementRepository.UpdateUserWHR(userWHR);
        }

        public int DeleteUserWHR(int UserWHRId)
        {
            return scaleMeasurementRepository.DeleteUserWHR(UserWHRId);
        }

        public int DeleteUserWHRList(List<UserWHRManagement> userWHRManagementList)
        {
            return scaleMeasurementRepository.DeleteUserWHRList(userWHRManagementList);
        }

        /// <summary>
        /// This and the next two methods clear per-patient history tables by patient id, not by
        /// record id.
        /// </summary>
        public int DeletefromUserWHRManagementHistoryTable(int patientId)
        {
            return scaleMeasurementRepository.DeletefromUserWHRManagementHistoryTable(patientId);
        }

        public int DeletefromUserTargetWeightHistoryTable(int patientId)
        {
            return scaleMeasurementRepository.DeletefromUserTargetWeightHistoryTable(patientId);
        }

        public int DeletefromScaleMeasurementHistoryTable(int patientId)
        {
            return scaleMeasurementRepository.DeletefromScaleMeasurementHistoryTable(patientId);
        }

        public List<UserWHRManagement> GetUserWHRByPatientId(int patientId)
        {
            return scaleMeasurementRepository.GetUserWHRByPatientId(patientId);
        }

        /// <summary>
        /// The id is passed to the repository's GetUserWHRByWHRId.
        /// </summary>
        public UserWHRManagement GetUserWHRByTargetWeightId(int UserWHRId)
        {
            return scaleMeasurementRepository.GetUserWHRByWHRId(UserWHRId);
        }

        /// <summary>
        /// Looks up one record by patient and date. The match rule on measurementDate belongs to
        /// the repository.
        /// </summary>
        public UserWHRManagement GetUserWHRByDateandPatientId(int patientId, DateTime measurementDate)
        {
            return scaleMeasurementRepository.GetUserWHRByDateandPatientId(patientId, measurementDate);
        }

        public List<UserWHRManagement> GetUserWHRByPatientIdAndDateRange(int patientId, DateTime startDate, DateTime endDate)
        {
            return scaleMeasurementRepository.GetUserWHRByPatientIdAndDateRange(patientId, startDate, endDate);
        }
        #endregion
        #region sync code

        /// <summary>
        /// Select UserTaregets(targetweightforsynchronization)
        /// </summary>
        /// <param name="patientId"></param>
        /// <returns></returns>
        public List<UserTargetWeight> SelectUserTaregetweightforsynchronization(int patientId)
        {
            // These sync methods use a fresh local repository that shadows the field. The
            // instance's own repository is left as it was.
            ScaleMeasurementRepository scaleMeasurementRepository = new ScaleMeasurementRepository();
            // Only this local repository is used here, and it is discarded when the method
            // returns.
            return scaleMeasurementRepository.SelectUserTaregetweightforsynchronization(patientId);
        }
        /// <summary>
        /// SelectUserWHR (WHR data for synchro)
        /// </summary>
        /// <param name="patientId"></param>
        /// <returns></returns>
        public List<UserWHRManagement> SelectUserWHRforsynchronization(int patientId)
        {
            // Built locally in the same way as in SelectUserTaregetweightforsynchronization.
            ScaleMeasurementRepository scaleMeasurementRepository = new ScaleMeasurementRepository();
            return scaleMeasurementRepository.SelectUserWHRforsynchronization(patientId);
        }
        /// <summary>
        /// Select scalemeasurement (For synchro)
        /// </summary>
        /// <param name="patientId"></param>
        /// <returns></returns>
        public List<ScaleMeasurement> Selectscalemeasurementsforsynchronization(int patientId)
        {
            // Built locally as well. The field is left untouched.
            ScaleMeasurementRepository scaleMeasurementRepository = new ScaleMeasurementRepository();
            return scaleMeasurementRepository.Selectscalemeasurementsforsynchronization(patientId);
        }
        /// <summary>
        /// InsertUpdateSyncResponceforWHR
        /// </summary>
        /// <param name="userWHRData"></param>
        /// <returns></returns>
        public List<int> InsertUpdateSyncResponceforWHR(List<UserWHRManagement> userWHRData)
        {
            // The three sync-response writers use the shared field, unlike the three sync
            // selectors above, and return the repository's list of ints unchanged.
            return scaleMeasurementRepository.InsertUpdateSyncResponceforWHR(userWHRData);
        }
        /// <summary>
        /// InsertUpdateSyncResponceforTargetweight
        /// </summary>
        /// <param name="userTargetweightData"></param>
        /// <returns></returns>
        public List<int> InsertUpdateSyncResponceforTargetweight(List<UserTargetWeight> userTargetweightData)
        {
            // Forwards the whole list in one call and returns the repository's ints.
            return scaleMeasurementRepository.InsertUpdateSyncResponceforTargetweight(userTargetweightData);
        }
        /// <summary>
        /// InsertUpdateSyncRespceForScale
        /// </summary>
        /// <param name="scalemeasurementData"></param>
        /// <returns></returns>
        public List<int> InsertUpdateSyncResponceforscale(List<ScaleMeasurement> scalemeasurementData)
        {
            // Same pattern as the two sync writers above, for scale readings.
            return scaleMeasurementRepository.InsertUpdateSyncResponceforscale(scalemeasurementData);
        }
        #endregion
    
        /// <summary>
        /// Takes no id parameter, even though the name ends in ById.
        /// </summary>
        public UserDetailsFromDevice GetUserDetailsFromDeviceById()
        {
            // This replaces the instance's repository field before reading, so later calls on this
            // service use the new repository. Device user details are always read with id 1.
            scaleMeasurementRepository = new ScaleMeasurementRepository();
            // The fixed id 1 means only that single device details row is ever read through this
            // service.
            return scaleMeasurementRepository.GetUserDetailsFromDeviceById(1);
        }
    }
}
