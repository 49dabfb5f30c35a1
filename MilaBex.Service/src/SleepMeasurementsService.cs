/*
 * Service layer for sleep measurements that mostly hands each call to a SleepMeasurementRepository
 * and returns its result unchanged. A few methods add work. GetSleepChartData turns stored minute
 * counts into hour values, "hh:mm" strings and series colours for a chart, keeping only records
 * flagged IncludeInGraph. The report selectors attach a comment-with-medication text to each
 * record. Most methods build a fresh repository per call, while the field created in the
 * constructor serves the filter, chart and last-measurement queries.
 */
using MilaBex.Core.Utility;
using MilaBex.Data;
using MilaBex.Core;
using MilaBex.Core.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
namespace MilaBex.Service
{
    public class SleepMeasurementsService
    {
        /// <summary>
        /// Shared repository used by SelectMeasurementsByPatientIdAndFilters,
        /// SelectMeasurementsByPatientIdAndFiltersForChart and
        /// SelectLastSleepMeasurementByPatientID; GetSleepChartData replaces it with a new instance
        /// on each call.
        /// </summary>
        private SleepMeasurementRepository sleepMeasurementsRepository;
        public SleepMeasurementsService()
        {
            sleepMeasurementsRepository = new SleepMeasurementRepository();
        }
        #region Service method implementations
        public List<SleepMaster> SelectMeasurements()
        {
            SleepMeasurementRepository dataRepository = new SleepMeasurementRepository();
            return dataRepository.SelectMeasurements();
        }


        /// <summary>
        /// for sleep chart
        /// </summary>
        /// <param name="patientId"></param>
        /// <param name="fromDate"></param>
        /// <param name="toDate"></param>
        /// <returns></returns>
        public List<SleepChartSeriesData> GetSleepChartData(int patientId, DateTime fromDate, DateTime toDate)
        {
            // Replaces the shared field, so later calls through the field use this new repository.
            sleepMeasurementsRepository = new SleepMeasurementRepository();
            List<SleepChartSeriesData> sleepChartSeriesData = new List<SleepChartSeriesData>();
            List<SleepMaster> sleepData = new List<SleepMaster>();
            // The repository may return null, which is handled below by returning the empty list
            // created above.
            sleepData = sleepMeasurementsRepository.SelectMeasurementsByPatientIdWithDateRange(patientId, fromDate, toDate);
            //graph data format
            if (sleepData != null)
            {
                // Every record must have Awake and TotalSleep set, because .Value on a null
                // nullable throws InvalidOperationException and aborts the whole projection.
                sleepChartSeriesData =
                    (from a in sleepData
                     select new SleepChartSeriesData
                     {
                         // Chart values are in hours rounded to one decimal, while the *InMinutes
                         // fields keep the raw minutes for the same record.
                         Awake = convertMinuteToHour(a.Awake.Value),
                         CheckAll = a.CheckAll,
                         Comment = a.Comment,
                         CreatedDate = a.CreatedDate,
                         DeepSleep = convertMinuteToHour(a.DeepSleep),
                         DeletedDate = a.DeletedDate,
                         DeviceId = a.DeviceId,
                         GlobalTime = a.GlobalTime,
                         GoalSleep = a.GoalSleep,
                         IncludeInGraph = a.IncludeInGraph,
                         IsAddedManually = a.IsAddedManually,
                         IsAddMode = a.IsAddMode,
                         isDeleted = a.isDeleted,
                         IsUpdatedManually = a.IsUpdatedManually,
                         LightSleep = convertMinuteToHour(a.LightSleep),
                         MeasurementDate = (DateTime)a.Date,
                         Revision = a.Revision,
                         SeriesColor_Awake = a.IsAddedManually ? "#1792F5" : "#15B4E7",
                         SeriesColor_lightSleep = a.IsAddedManually ? "#C6ECF7" : "#A8DBF0",
                         SeriesColor_deepSleep = a.IsAddedManually ? "#F8FDFF" : "#E9F6FB",
                         DeepSleepInMinutes = a.DeepSleep,
                         LightSleepInMinutes = a.LightSleep,
                         AwakeInMinutes = a.Awake.Value,
                         SleepMasterId = a.SleepMasterId,
                         Source = a.Source,
                         TotalSleep = convertMinuteToHour(a.DeepSleep + a.LightSleep + a.Awake.Value),
                         DeepSleepValue = convertMinuteToTime(a.DeepSleep),
                         LightSleepValue = (a.LightSleep == 0 && a.DeepSleep == 0) ? convertMinuteToTime(a.TotalSleep.Value) : convertMinuteToTime(a.LightSleep),
                         TotalSleepValue = convertMinuteToTime(a.TotalSleep.Value),
                         UpdatedDate = a.UpdatedDate,
                         UpdatedSource = a.UpdatedSource
                     }).ToList();

                // Filtering happens after projection, so records excluded from the graph are still
                // converted and must still satisfy the .Value reads above.
                sleepChartSeriesData = sleepChartSeriesData.Where(s => s.IncludeInGraph).ToList();
            }            
            return sleepChartSeriesData;
        }
        /// <summary>
        /// Splits minutes into whole hours and remainder; for example, 135 gives Hour 2 and Minutes
        /// 15, which formats as "02:15". Because "hh" prints only the hours component of the
        /// TimeSpan, totals of 24 hours or more wrap: 1500 minutes gives "01:00".
        /// </summary>
        public string convertToDateTime(int minutes)
        {
            int Hour;
            int Minutes;
            Hour = minutes / 60;
            Minutes = minutes - (Hour * 60);
            TimeSpan ts = new TimeSpan(Hour, Minutes, 0);
            return ts.ToString(@"hh\:mm");
        }
        /// <summary>
        /// Gives the same "hh:mm" text as convertToDateTime, with the same wrap past 24 hours; for
        /// example, 450 gives "07:30".
        /// </summary>
        public string convertMinuteToTime(int minute)
        {
            return TimeSpan.FromMinutes(minute).ToString(@"hh\:mm");
        }
        /// <summary>
        /// Converts minutes to fractional hours rounded to one decimal; for example, 90 gives 1.5
        /// and 100 gives 1.7.
        /// </summary>
        public double convertMinuteToHour(int minute)
        {            
            return Math.Round(TimeSpan.FromMinutes(minute).TotalHours,1);            
        }
        public double convertMinuteToHourValue(int minute)
        {
            return Math.Round(TimeSpan.FromMinutes(minute).TotalHours , 1);
        }
        /// <summary>
        /// Minutes above 59 carry into the hours; for example, (1, 75) gives 135.
        /// </summary>
        public int convertHourMinuteToMinutes(int hour, int minute)
        {
            TimeSpan ts = new TimeSpan(hour, minute, 0);
            return (int)ts.TotalMinutes;            
        }
        /// <summary>
        /// Selects data for sleep list
        /// </summary>
        /// <param name="patientId"></param>
        /// <returns></returns>
        public List<SleepMaster> SelectMeasurementsByPatientId(int patientId)
        {
            SleepMeasurementRepository dataRepository = new SleepMeasurementRepository();
           
            return dataRepository.SelectMeasurementsByPatientId(patientId);
        }

        /// <summary>
        /// Select the sleep measurements with the dataRange for report module
        /// </summary>
        /// <param name="patientId"></param>
        /// <returns></returns>
        public List<SleepMaster> SelectMeasurementsByPatientIdWithDateRange(int patientId, DateTime startDate, DateTime endDate)
        {
            SleepMeasurementRepository dataRepository = new SleepMeasurementRepository();
            List<SleepMaster> sleepDatatoReport = new List<SleepMaster>();
            // A null result is returned as null and an empty list is returned as is; only
            // non-empty lists are enriched.
            sleepDatatoReport = dataRepository.SelectMeasurementsByPatientIdWithDateRange(patientId, startDate, endDate);

            if (sleepDatatoReport != null)
            {
                if (sleepDatatoReport.Count > 0)
                {
                    foreach (var item in sleepDatatoReport)
                    {
                        // Builds the report comment for each record from its id and plain comment,
                        // modifying the returned objects in place.
                        item.CommentWithMedication = GeneralMethods.GetCommentWithMedication(item.SleepMasterId, item.Comment);
                    }

                }
            }

            return sleepDatatoReport;
        }

        public List<DateTime > SelectMeasurementDatesByPatientId(int patientId, bool includeInGraph)
        {
            SleepMeasurementRepository dataRepository = new SleepMeasurementRepository();
            return dataRepository.SelectMeasurementDatesByPatientId(patientId, includeInGraph);
        }

        /// <summary>
        /// Select the sleep measurements with the filters for report module
        /// </summary>
        /// <param name="patientId"></param>
        /// <returns></returns>
        public List<SleepMaster> SelectMeasurementsByPatientIdAndFilters(int patientId, DateTime startDate, DateTime endDate, bool isMorning = false, bool isDayTime = false, bool isNight = false, bool isEvening = false)
        {
            SleepMeasurementRepository dataRepository = new SleepMeasurementRepository();
            // Reads through the shared field, not the local repository created on the line above.
            var sleepDatatoReport = sleepMeasurementsRepository.SelectMeasurementsByPatientIdWithDateRange(patientId, startDate, endDate);
            if (sleepDatatoReport != null)
            {
                if (sleepDatatoReport.Count > 0)
                {
                    foreach (var item in sleepDatatoReport)
                    {
                        item.CommentWithMedication = GeneralMethods.GetCommentWithMedication(item.SleepMasterId, item.Comment);
                    }

                }

            }
            // A null repository result is returned as null; otherwise records are ordered by date.
            return sleepDatatoReport == null ? null : sleepDatatoReport.OrderBy(a => a.Date).ToList();
        }

        public List<ChartData> SelectMeasurementsByPatientIdAndFiltersForChart(int patientId, DateTime startDate, DateTime endDate)
        {
            MeasurementsRepository measurementsRepository = new MeasurementsRepository();
            var sleepDatatoReport = sleepMeasurementsRepository.SelectMeasurementsByPatientIdWithDateRange(patientId, startDate, endDate);
            // Returns null when the repository returns null or when no record has IncludeInGraph
            // set.
            if (sleepDatatoReport == null || sleepDatatoReport.Count(m => m.IncludeInGraph) == 0)
                return null;
            return new List<ChartData>();
        }

        public List<DateTime?> GetAllSleepMeasurementDatesByPatientId(int patientId, bool includeInGraph)
        {
            SleepMeasurementRepository dataRepository = new SleepMeasurementRepository();
            return dataRepository.GetAllSleepMeasurementDatesByPatientId(patientId, includeInGraph);
        }

        public SleepMaster SelectLastSleepMeasurementByPatientID(int patientId)
        {
            // Reads through the shared field instead of a per-call repository.
            return sleepMeasurementsRepository.SelectLastSleepMeasuemtnByPatientId(patientId);
        }

        public int InsertMeasurements(List<SleepMaster> measurements)
        {
            SleepMeasurementRepository dataRepository = new SleepMeasurementRepository();
            return dataRepository.InsertMeasurements(measurements);
        }
        public string InsertMeasurementsSingle(SleepMaster measurements, bool insertMedicine = false)
        {
            SleepMeasurementRepository dataRepository = new SleepMeasurementRepository();
            // Routes a single record to the repository's manual insert, passing insertMedicine
            // through; it defaults to false.
            return dataRepository.InsertMeasurementsManual(measurements, insertMedicine);
        }

        public int UpdateMeasurementById(SleepMaster measurements)
        {
            SleepMeasurementRepository dataRepository = new SleepMeasurementRepository();
            return dataRepository.UpdateMeasurementById(measurements);
        }

        public string UpdateMeasurements(SleepMaster measurements, double dayDifference)
        {
            SleepMeasurementRepository dataRepository = new SleepMeasurementRepository();
            // Passes dayDifference to the repository unchanged; this method does no date
            // arithmetic of its own.
            return dataRepository.UpdateMeasurements(measurements, dayDifference);
        }

        public int DeleteAllMeasurements(int patientId)
        {
            SleepMeasurementRepository dataRepository = new SleepMeasurementRepository();
            return dataRepository.DeleteAllMeasurements(patientId);
        }

        public int DeleteMeasurementsByPatientIdWithDateRange(int patientId, DateTime startDate, DateTime endDate)
        {
            SleepMeasurementRepository dataRepository = new SleepMeasurementRepository();
            return dataRepository.DeleteMeasurementsByPatientIdWithDateRange(patientId, startDate, endDate);
        }

        public int DeleteSelectedMeasurements(List<SleepMaster> measurementList)
        {
            SleepMeasurementRepository dataRepository = new SleepMeasurementRepository();
            return dataRepository.DeleteSelectedMeasurements(measurementList);
        }
        /// <summary>
        /// Master records and their detail rows go to the repository together in one call, which
        /// returns a list of ints.
        /// </summary>
        public List<int> InsertUpdateSyncResponceforSleep(List<SleepMaster> sleepData, List<SleepDetails> sleepDetail)
        {
            var sleepMeasurementRepository = new SleepMeasurementRepository();
            return sleepMeasurementRepository.InsertUpdateSyncResponceforSleep(sleepData, sleepDetail);
        }
        #endregion
    }
}
