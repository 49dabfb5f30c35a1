/*
 * Service layer for glucose readings: most methods pass straight through to
 * GlucoseMeasurementRepository, while import, listing and chart methods add logic on top. Device
 * imports are checked against the patient's stored readings before insert. Listing methods fill
 * display fields such as SugarLevelForSettingsUnit, UnitDisplayText and the target image or
 * colour, using a unit held in GeneralDeclaration. The two chart methods load readings through
 * GetGlucoseMeasurementsByPatientIdWithDateRange, group them by day and time block, average each
 * group and pin it to a fixed hour of its day. Shared state lives in GeneralDeclaration statics
 * (selected patient, display units, chosen time slots), and GetAllGlucoseMeasurementByPatientId
 * overwrites GlucoseMeasurementUnit as a side effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MilaBex.Core.Entity;
using MilaBex.Data;
using static MilaBex.Core.Enums;
using MilaBex.Core;

namespace MilaBex.Service 
{
    public class GlucoseMeasurementService
    {
        /// <summary>
        /// Created once in the constructor and used by every method except the two synchronization
        /// methods, which each build their own repository instance.
        /// </summary>
        private GlucoseMeasurementRepository glucoseMeasurementRepository;
        /// <summary>
        /// Stays null until GetAllGlucoseMeasurementByPatientId assigns a new PatientService; no
        /// other method reads it.
        /// </summary>
        private PatientService patientService;

        public GlucoseMeasurementService()
        {
            glucoseMeasurementRepository = new GlucoseMeasurementRepository();
        }

        /// <summary>
        /// Stores a batch of imported readings and returns a count whose meaning depends on the
        /// branch taken: rows reported by the repository, or the number of input items when the
        /// device serial number is new.
        /// </summary>
        public int InsertGlucoseMeasurement(List<GlucoseMeasurement> glucoseMeasurements)
        {
            List<GlucoseMeasurement> glucoseMeasurementsExists = new List<GlucoseMeasurement>();
            List<GlucoseMeasurement> glucoseMeasurementsNotExists = new List<GlucoseMeasurement>();
            List<GlucoseMeasurement> allGlucoseMeasurement = new List<GlucoseMeasurement>();

            // The whole batch is treated as coming from one patient and device: the first item
            // supplies PatientId here and SerialNumber and DeviceId below. An empty list makes
            // FirstOrDefault return null, so the list must hold at least one reading.
            int patientID = glucoseMeasurements.FirstOrDefault().PatientId;

            // Counts stored rows for this serial number under
            // GeneralDeclaration.currentSelectedPatientId rather than patientID. Whether the count
            // is zero decides which of the two GL50 branches runs.
            var rowCountFromDB = glucoseMeasurementRepository.GetGlucoseMeasurementCount(glucoseMeasurements[0].SerialNumber, GeneralDeclaration.currentSelectedPatientId);

            // Loaded once, so every incoming reading is matched in memory rather than by a query
            // per item.
            allGlucoseMeasurement = glucoseMeasurementRepository.GetAllGlucoseMeasurementByPatientId(patientID);
            // Only GL50 EVO imports are checked for duplicates; readings from any other
            // device are inserted as given, so re-importing them stores them again.
            if (glucoseMeasurements[0].DeviceId == (int) MilaBex.Core.Enums.Devices.GL50Evo_mgdL ||  glucoseMeasurements[0].DeviceId == (int) MilaBex.Core.Enums.Devices.GL50EVO)
            {
                // The serial number is already on record, so only readings with no stored match
                // are inserted and matches are dropped.
                if (rowCountFromDB > 0)
                {
                    foreach (GlucoseMeasurement item in glucoseMeasurements)
                    {
                        // A match needs the same calendar day, the same time of day and the same
                        // mmol/L value. For example, 07:30 at 5.6 matches a stored 07:30 at 5.6 on
                        // that day. A missing MeasurementTime reads as 00:00, so it matches a
                        // stored midnight reading or another missing time.
                        var measure = allGlucoseMeasurement.Where(measures => measures.MeasurementDate.Date == item.MeasurementDate.Date && measures.MeasurementTime.GetValueOrDefault().TimeOfDay == item.MeasurementTime.GetValueOrDefault().TimeOfDay && measures.SugarLevelMMOLL == item.SugarLevelMMOLL).FirstOrDefault();

                        if (measure == null)
                        {
                            glucoseMeasurementsNotExists.Add(item);
                        }
                    }

                    // The result is whatever the repository returns for the filtered list, which
                    // is empty when every reading was already stored.
                    return glucoseMeasurementRepository.InsertGlucoseMeasurement(glucoseMeasurementsNotExists);
                }
                else
                {
                    // The serial number is not yet on record, but the same readings may already be
                    // stored without it. Those are stamped with the serial number instead of being
                    // inserted again.
                    int returnResult = 0;
                    foreach (GlucoseMeasurement item in glucoseMeasurements)
                    {
                        var measure = allGlucoseMeasurement.Where(measures => measures.MeasurementDate.Date == item.MeasurementDate.Date && measures.MeasurementTime.GetValueOrDefault().TimeOfDay == item.MeasurementTime.GetValueOrDefault().TimeOfDay && measures.SugarLevelMMOLL == item.SugarLevelMMOLL).FirstOrDefault();

                        if (measure == null)
                        {
                            glucoseMeasurementsNotExists.Add(item);

                             // Counted on both paths, so the return value equals the number of
                             // input readings, not the number of rows inserted.
                             returnResult++;
                        }
                        else
                        {
                             // Collects the stored record, not the incoming item, so the serial
                             // number update works on rows that already exist.
                             glucoseMeasurementsExists.Add(measure);
                             returnResult++;
                        }
                    }

                    // Its return value is discarded. This branch reports returnResult instead.
                    glucoseMeasurementRepository.InsertGlucoseMeasurement(glucoseMeasurementsNotExists);
                    // Every matched row gets the serial number of the batch's first reading.
                    glucoseMeasurementRepository.UpdateGlucoseMeasurementWithSerialNumber(glucoseMeasurementsExists, glucoseMeasurements.FirstOrDefault().SerialNumber);

                    return returnResult;
                }
            }
            else
            {
                // Devices other than the two GL50 EVO variants skip the duplicate check entirely.
                return glucoseMeasurementRepository.InsertGlucoseMeasurement(glucoseMeasurements);
            }
        }

        /// <summary>
        /// Returns the repository's string result unchanged.
        /// </summary>
        public string InsertManualGlucoseMeasurement(GlucoseMeasurement glucoseMeasurement)
        {
            return glucoseMeasurementRepository.InsertManualGlucoseMeasurement(glucoseMeasurement);
        }

        public string UpdateManualGlucoseMeasurement(GlucoseMeasurement glucoseMeasurement)
        {
            return glucoseMeasurementRepository.UpdateManualGlucoseMeasurement(glucoseMeasurement);
        }

        public int DeleteGlucoseMeasurement(int glucoseMeasurementID)
        {
            return glucoseMeasurementRepository.DeleteGlucoseMeasurement(glucoseMeasurementID);
        }

        public int DeleteGlucoseMeasurementList(List<GlucoseMeasurement> glucoseMeasurementList)
        {
            return glucoseMeasurementRepository.DeleteGlucoseMeasurementList(glucoseMeasurementList);
        }

        /// <summary>
        /// Removes the patient's rows from the measurement history table and returns the
        /// repository's count.
        /// </summary>
        public int DeletefromGlucoseMeasurementHistoryTable(int patientId)
        {
            return glucoseMeasurementRepository.DeletefromGlucoseMeasurementHistoryTable(patientId);

        }

        public List<GlucoseMeasurement> GetAllGlucoseMeasurement()
        {
            return glucoseMeasurementRepository.GetAllGlucoseMeasurement();
        }

        /// <summary>
        /// Loads all of a patient's readings and fills the display fields. It first settles the
        /// display unit into the shared GeneralDeclaration.GlucoseMeasurementUnit, which later code
        /// also reads.
        /// </summary>
        public List<GlucoseMeasurement> GetAllGlucoseMeasurementByPatientId(int patientId)
        {
            List<GlucoseMeasurement> glucoseMeasurements = new List<GlucoseMeasurement>();

            glucoseMeasurements = glucoseMeasurementRepository.GetAllGlucoseMeasurementByPatientId(patientId);

            // A fresh PatientService is created on every call and kept in the field.
            patientService = new PatientService();
            UserDevices patientDevice = new UserDevices();
            // Looks up the patient's default device of the blood glucose monitor class. A null
            // result means no default device is set.
            patientDevice = patientService.GetDefaultUserDeviceByPatientIDForDeviceClasses(patientId, Convert.ToInt32(DeviceClassName.BloodGlucoseMonitor));

            if(patientDevice != null)
            {
                // A named default device gives its own unit (UserDevices is a Devices).
                // Without a named device the unit comes from the GlucoseMeasurementUnit app
                // setting, and ToString throws if that key is absent.
                if(!string.IsNullOrWhiteSpace(patientDevice.DeviceName))
                    GeneralDeclaration.GlucoseMeasurementUnit = patientDevice.Unit;
                else
                    GeneralDeclaration.GlucoseMeasurementUnit = System.Configuration.ConfigurationManager.AppSettings["GlucoseMeasurementUnit"].ToString();


            }
            else
            {
                // No default device: the unit falls back to the app setting, with the same
                // exception if the key is absent.
                GeneralDeclaration.GlucoseMeasurementUnit = System.Configuration.ConfigurationManager.AppSettings["GlucoseMeasurementUnit"].ToString();
            }

            // Picks, for each reading, the value expressed in the display unit.
            foreach (var item in glucoseMeasurements)
            {
                // The comparison is case-insensitive with the invariant culture. A reading whose
                // Unit is null throws here.
                if (!item.Unit.Equals(GeneralDeclaration.GlucoseMeasurementUnit, StringComparison.InvariantCultureIgnoreCase))
                {
                    // Assumes the display unit is the other one of the two. An mg/dL reading shown
                    // in mmol/L gets ConvertMGDLtoMMOL(SugarLevelMgDL), and the reverse for
                    // mmol/L. A unit that is neither leaves SugarLevelForSettingsUnit as loaded.
                    if (item.Unit.Equals(GlucoseUnit.mg_dL.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        item.SugarLevelForSettingsUnit = GeneralMethods.ConvertMGDLtoMMOL(item.SugarLevelMgDL);
                    else if (item.Unit.Equals(GlucoseUnit.mmol_L.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        item.SugarLevelForSettingsUnit = GeneralMethods.ConvertMMOLtoMGDL(item.SugarLevelMMOLL);
                }
                else
                {
                    // When the units match, the field for the matched unit is used.
                    if (item.Unit.Equals(GlucoseUnit.mmol_L.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        item.SugarLevelForSettingsUnit = item.SugarLevelMMOLL;
                    else
                        item.SugarLevelForSettingsUnit = item.SugarLevelMgDL;
                }

                // UnitDisplayText is set only for readings with a non-blank unit. The others keep
                // the value they were loaded with.
                if (!item.Unit.Trim().Equals(string.Empty))
                {
                   item.UnitDisplayText = GeneralDeclaration.GlucoseMeasurementUnit;
                }

                // The target image is judged on the converted value, together with the display
                // unit it is expressed in.
                item.GlucoseTargetImage = GeneralMethods.GetGlucoseTargetImage(item.SugarLevelForSettingsUnit, GeneralDeclaration.GlucoseMeasurementUnit);
            }

            return glucoseMeasurements;
        }

        /// <summary>
        /// Loads readings in a date range and fills their display fields from the current user's
        /// glucose setting. The unit argument is passed through to the repository. The chart
        /// methods call this with the default unit "" and applyGroupby false.
        /// </summary>
        public List<GlucoseMeasurement> GetGlucoseMeasurementsByPatientIdWithDateRange(int patientId, DateTime startDate, DateTime endDate,bool applyGroupby = false, string unit = "")
        {
            List<GlucoseMeasurement> glucoseMeasurements = new List<GlucoseMeasurement>();

            glucoseMeasurements = glucoseMeasurementRepository.GetGlucoseMeasurementsByPatientIdWithDateRange(patientId, startDate, endDate, unit);

            if (glucoseMeasurements != null && glucoseMeasurements.Count > 0)
            {
                foreach (GlucoseMeasurement item in glucoseMeasurements)
                {
                    // The display unit here comes from GlucoseSettingForCurrentUser, not from
                    // GeneralDeclaration.GlucoseMeasurementUnit.
                    item.UnitDisplayText = GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit;

                    // Plain Equals is case-sensitive, so DisplayUnit must match the enum name
                    // exactly. If it matches neither name, SugarLevelForSettingsUnit keeps
                    // whatever the repository set.
                    if (GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit.Equals(GlucoseUnit.mg_dL.ToString()))
                        item.SugarLevelForSettingsUnit = item.SugarLevelMgDL;

                    if (GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit.Equals(GlucoseUnit.mmol_L.ToString()))
                        item.SugarLevelForSettingsUnit = item.SugarLevelMMOLL;

                    item.GlucoseTargetImage = GeneralMethods.GetGlucoseTargetImage(item.SugarLevelForSettingsUnit, GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit);
                    item.GlucoseTargetColor = GeneralMethods.GetGlucoseTargetColor(item.SugarLevelForSettingsUnit, GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit);
                    // This text becomes the tooltip comment of each chart point in
                    // SelectGlucoseMeasurementsByPatientIdAndFiltersForChart.
                    item.CommentWithMedication = GeneralMethods.GetCommentWithMedication(item.GlucoseMeasurementID, item.Comment);
                }
            }
           
            return glucoseMeasurements;
        }

        public List<GlucoseMeasurement> GetLastGlucoseMeasurementByPatientId(int patientId)
        {
            return glucoseMeasurementRepository.GetLastGlucoseMeasurement(patientId);
        }

        /// <summary>
        /// Builds line-chart points: one averaged value per patient, day and time block, limited to
        /// the time slots chosen in GeneralDeclaration.glucoseSearchTimeSlots. Each point is placed
        /// at a fixed hour and sorted by time.
        /// </summary>
        public List<GlucoseChartData> SelectGlucoseMeasurementsByPatientIdAndFiltersForChart(int patientId,DateTime fromDate,DateTime toDate)
        {
            List<GlucoseChartData> GlucoseChartData = new List<GlucoseChartData>();
          
            List<GlucoseMeasurement> dataForGlucoseChart = new List<GlucoseMeasurement>();

            // Display values are already filled here, so the averages below are in the current
            // user's display unit.
            dataForGlucoseChart = GetGlucoseMeasurementsByPatientIdWithDateRange(patientId, fromDate, toDate);
            if (dataForGlucoseChart != null && dataForGlucoseChart.Count > 0)
            {
                foreach (var item in dataForGlucoseChart)
                {
                    // DayDuration holds a GlucoseTimeBlocks name as a string, derived from the
                    // device's duration setting and the reading's Marking.
                    item.DayDuration = HelperMethods.GetDurationForGlucoseMeasurements(item.DeviceClassDurationSettingId.GetValueOrDefault(), (int)item.Marking).ToString();
                }

                // Enum.Parse throws if DayDuration is not a GlucoseTimeBlocks name. Readings
                // outside the chosen slots are dropped before grouping.
                dataForGlucoseChart = dataForGlucoseChart.Where(data => GeneralDeclaration.glucoseSearchTimeSlots.Contains((GlucoseTimeBlocks)Enum.Parse(typeof(GlucoseTimeBlocks), data.DayDuration))).ToList();

                foreach (var item in dataForGlucoseChart)
                {
                    item.DayDuration = HelperMethods.GetDurationForGlucoseMeasurements(item.DeviceClassDurationSettingId.GetValueOrDefault(), (int)item.Marking).ToString();
                }

                // Only readings marked IncludeInGraph and not invalid are averaged. For example,
                // two pre-breakfast readings of 5.0 and 7.0 on the same day become one point of
                // 6.0.
                GlucoseChartData = dataForGlucoseChart.Where(g => g.IncludeInGraph == true && g.IsInvalidData == false).ToList()
                                     .GroupBy(m => new { m.PatientId, m.MeasurementDate.Date, m.DayDuration })
                                     .Select(grm => new MilaBex.Core.Entity.GlucoseChartData
                                     {
                                         PatientId = grm.Key.PatientId,
                                         SugarLevel = grm.Average(t => t.SugarLevelForSettingsUnit),
                                         MeasurementDate = grm.Key.Date,
                                         GlucoseTimeBlock = (GlucoseTimeBlocks)Enum.Parse(typeof(GlucoseTimeBlocks), grm.Key.DayDuration),
                                         SeriesColor="#FFFFFF",
                                         SeriesCount=6,
                                         PointColor="#AAAAAA"
                                     }).ToList();

                foreach(var item in GlucoseChartData )
                {
                    
                    // Matches readings by day and block from the slot-filtered list. This list
                    // still holds readings excluded from the graph or marked invalid, so their
                    // comments also reach the point's tooltip.
                    var manualData = dataForGlucoseChart.Where(s=> s.MeasurementDate.Date == item.MeasurementDate.Date && (GlucoseTimeBlocks)Enum.Parse(typeof(GlucoseTimeBlocks), s.DayDuration) == item.GlucoseTimeBlock).ToList();

                    foreach (var mdata in manualData)
                    {
                        // Each reading's comment is appended on its own line, and the text starts
                        // from the point's initially empty Comment.
                        item.Comment = item.Comment + mdata.CommentWithMedication + Environment.NewLine;

                        // A single manually added or edited reading is enough to restyle the whole
                        // averaged point.
                        if (mdata.IsAddedManually || mdata.IsUpdatedManually)
                        {
                            item.IsManually = true;
                            item.PointColor = "#FFFFFF";
                            item.SeriesCount = 10;
                        }
                    }

                    DateTime measurementTime = item.MeasurementDate;
                    // Each block gets a fixed hour three hours apart, from 03:00 for pre-breakfast
                    // to 21:00 for bedtime, so the points of one day plot in meal order.
                    switch (item.GlucoseTimeBlock)
                    {
                        
                        case GlucoseTimeBlocks.Pre_Breakfast:
                            item.MeasurementDate = new DateTime(measurementTime.Year, measurementTime.Month, measurementTime.Day, 3, 0, 0);
                            break;
                        case GlucoseTimeBlocks.Post_Breakfast:
                            item.MeasurementDate = new DateTime(measurementTime.Year, measurementTime.Month, measurementTime.Day, 6, 0, 0);
                            break;
                        case GlucoseTimeBlocks.Pre_Lunch:
                            item.MeasurementDate = new DateTime(measurementTime.Year, measurementTime.Month, measurementTime.Day, 9, 0, 0);
                            break;
                        case GlucoseTimeBlocks.Post_Lunch:
                            item.MeasurementDate = new DateTime(measurementTime.Year, measurementTime.Month, measurementTime.Day, 12, 0, 0);
                            break;
                        case GlucoseTimeBlocks.Pre_Dinner:
                            item.MeasurementDate = new DateTime(measurementTime.Year, measurementTime.Month, measurementTime.Day, 15, 0, 0);
                            break;
                        case GlucoseTimeBlocks.Post_Dinner:
                            item.MeasurementDate = new DateTime(measurementTime.Year, measurementTime.Month, measurementTime.Day, 18, 0, 0);
                            break;
                        case GlucoseTimeBlocks.Bedtime:
                            item.MeasurementDate = new DateTime(measurementTime.Year, measurementTime.Month, measurementTime.Day, 21, 0, 0);
                            break;
                        // Any other block sits at midnight of its day.
                        default:
                            item.MeasurementDate = new DateTime(measurementTime.Year, measurementTime.Month, measurementTime.Day, 0, 0, 0);
                            break;
                    }
                }

                // The sort works on the hours set above, so points run by day and then by block.
                return GlucoseChartData.OrderBy(r => r.MeasurementDate).ToList();
            }
            else
            {
                // No readings in the range gives an empty list rather than null.
                return new List<GlucoseChartData>();
            }
        }

        /// <summary>
        /// Builds a distribution chart: the averaged points are sorted into three fixed buckets
        /// (below, within and above target), each listing its points and their count.
        /// </summary>
        public List<GlucoseChartData> SelectGlucoseMeasurementsByPatientIdAndFiltersForDistributedChart(int patientId, DateTime fromDate, DateTime toDate)
        {
            List<GlucoseChartData> GlucoseChartData = new List<GlucoseChartData>();

            // Loaded exactly as for the line chart, with display values in the current user's
            // unit.
            List<GlucoseMeasurement> dataForGlucoseChart = GetGlucoseMeasurementsByPatientIdWithDateRange(patientId, fromDate, toDate);

            foreach (var item in dataForGlucoseChart)
            {
                item.DayDuration = HelperMethods.GetDurationForGlucoseMeasurements(item.DeviceClassDurationSettingId.GetValueOrDefault(), (int)item.Marking).ToString();
            }

            // Unit is part of the group key, so readings of different units on the same day and
            // block form separate points. The slot filter runs on the group keys after grouping.
            GlucoseChartData = dataForGlucoseChart.Where(g => g.IncludeInGraph == true && g.IsInvalidData == false).ToList()
                                     .GroupBy(m => new { m.PatientId, m.MeasurementDate.Date, m.DayDuration, m.Unit })
                                      .Where(grm => GeneralDeclaration.glucoseSearchTimeSlots.Contains((GlucoseTimeBlocks)Enum.Parse(typeof(GlucoseTimeBlocks), grm.Key.DayDuration)))
                                     .Select(grm => new MilaBex.Core.Entity.GlucoseChartData
                                     {
                                         PatientId = grm.Key.PatientId,
                                         SugarLevel = grm.Average(t => t.SugarLevelForSettingsUnit),
                                         MeasurementDate = grm.Key.Date,
                                         GlucoseTimeBlock = (GlucoseTimeBlocks)Enum.Parse(typeof(GlucoseTimeBlocks), grm.Key.DayDuration),
                                         SeriesCount = 6,
                                         PointColor = "#AAAAAA",
                                         Unit = grm.Key.Unit
                                     }).ToList();

            if (GlucoseChartData != null && GlucoseChartData.Count > 0)
            {
                foreach (var item in GlucoseChartData)
                {
                    // Colour and grade are judged on the group average, in the user's display
                    // unit.
                    item.SeriesColor = HelperMethods.GetColorForGlucoseData(Convert.ToDecimal(item.SugarLevel), GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit);
                    item.GlucoseTargetsGrade = HelperMethods.GetGlucoseTargetsGrade(Convert.ToDecimal(item.SugarLevel), GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit);

                    // Same hour placement as the line chart, so points of the two charts line up
                    // by block.
                    DateTime measurementTime = item.MeasurementDate;
                    switch (item.GlucoseTimeBlock)
                    {

                        case GlucoseTimeBlocks.Pre_Breakfast:
                            item.MeasurementDate = new DateTime(measurementTime.Year, measurementTime.Month, measurementTime.Day, 3, 0, 0);
                            break;
                        case GlucoseTimeBlocks.Post_Breakfast:
                            item.MeasurementDate = new DateTime(measurementTime.Year, measurementTime.Month, measurementTime.Day, 6, 0, 0);
                            break;
                        case GlucoseTimeBlocks.Pre_Lunch:
                            item.MeasurementDate = new DateTime(measurementTime.Year, measurementTime.Month, measurementTime.Day, 9, 0, 0);
                            break;
                        case GlucoseTimeBlocks.Post_Lunch:
                            item.MeasurementDate = new DateTime(measurementTime.Year, measurementTime.Month, measurementTime.Day, 12, 0, 0);
                            break;
                        case GlucoseTimeBlocks.Pre_Dinner:
                            item.MeasurementDate = new DateTime(measurementTime.Year, measurementTime.Month, measurementTime.Day, 15, 0, 0);
                            break;
                        case GlucoseTimeBlocks.Post_Dinner:
                            item.MeasurementDate = new DateTime(measurementTime.Year, measurementTime.Month, measurementTime.Day, 18, 0, 0);
                            break;
                        case GlucoseTimeBlocks.Bedtime:
                            item.MeasurementDate = new DateTime(measurementTime.Year, measurementTime.Month, measurementTime.Day, 21, 0, 0);
                            break;
                        default:
                            item.MeasurementDate = new DateTime(measurementTime.Year, measurementTime.Month, measurementTime.Day, 0, 0, 0);
                            break;
                    }
                }

                // The bucket colours are fixed here and are independent of the per-point
                // SeriesColor set above.
                List<GlucoseChartData> targetGradeData = new List<GlucoseChartData>();

                targetGradeData.Add(new GlucoseChartData { GlucoseTargetsGrade = GlucoseTargetsGrade.BelowTarget, SeriesColor = "Orange" });
                targetGradeData.Add(new GlucoseChartData { GlucoseTargetsGrade = GlucoseTargetsGrade.WithinTarget, SeriesColor = "#55ca8a" });
                targetGradeData.Add(new GlucoseChartData { GlucoseTargetsGrade = GlucoseTargetsGrade.AboveTarget, SeriesColor = "#ff5555" });

                foreach (var glucoseChartData in targetGradeData)
                {
                    // Points with an average of zero or less fall into no bucket. A bucket with no
                    // points still appears, with a count of 0.
                    glucoseChartData.AllData = GlucoseChartData.Where(a => a.GlucoseTargetsGrade == glucoseChartData.GlucoseTargetsGrade && a.SugarLevel > 0).ToList();
                    glucoseChartData.SeriesCount = glucoseChartData.AllData.Count;
                }

                // All three buckets are returned whenever at least one grouped point exists.
                return targetGradeData;
            }
            else
            {
                return new List<GlucoseChartData>();
            }
        }


        public List<DateTime> GetAllGlucoseMeasurementDateByPatientId(int patientId, bool includeInGraph)
        {
            // Returns the dates from the repository. The includeInGraph flag is passed through for
            // the repository to apply.
            return glucoseMeasurementRepository.GetAllGlucoseMeasurementDateByPatientId(patientId, includeInGraph);
        }


        /// <summary>
        /// Uses a newly created repository instance rather than the field.
        /// </summary>
        public List<GlucoseMeasurement> SelectMeasurementsforsynchronization(int patientId)
        {
            MilaBex.Data.GlucoseMeasurementRepository GlucosemeasurementRepository = new MilaBex.Data.GlucoseMeasurementRepository();
            return GlucosemeasurementRepository.SelectMeasurementsforsynchronization(patientId);
        }

        /// <summary>
        /// Passes the synchronization data to a newly created repository instance and returns its
        /// list of ids unchanged.
        /// </summary>
        public List<int> InsertUpdateSyncResponceforglucose(List<MilaBex.Core.Entity.GlucoseMeasurement> glucoseData)
        {
            MilaBex.Data.GlucoseMeasurementRepository dataglucoseMeasurement = new MilaBex.Data.GlucoseMeasurementRepository();
            return dataglucoseMeasurement.InsertUpdateSyncResponceforglucose(glucoseData);
        }
    }
}
