namespace MilaBex.Service
{
    using MilaBex.Core;
    using MilaBex.Core.Entity;
    using MilaBex.Data;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// This is a class for PulseService.
    /// </summary>
    public class PulseService
    {
        /// <summary>
        /// Created once per service instance and shared by the instance methods, though several
        /// methods below build their own repository per call instead.
        /// </summary>
        PulseRepository pulseRepository;

        /// <summary>
        /// Initializes a new instance of the <see cref="PulseService" /> class.
        /// </summary>
        public PulseService()
        {
            pulseRepository = new PulseRepository();
        }

        #region Users

        /// <summary>
        /// This method is used to return List of pulse by PatientID with Date Range.
        /// </summary>
        /// <param name="patientId">The integer type value of patient's id.</param>
        /// <param name="startDate">The date type value of start date to filter.</param>
        /// <param name="endDate">The date type value of end date to filter.</param>
        /// <returns>Returns a property with values of type <see cref="PulseMeasurements" />.</returns>
        public List<PulseMeasurements> SelectMeasurementsByPatientIdWithDateRange(int patientId, DateTime startDate, DateTime endDate)
        {
            var list = new List<PulseMeasurements>();
            // The empty list above is replaced by whatever the repository returns, so callers can
            // still get null here when the repository returns null.
            list = pulseRepository.SelectPUMeasurementsByPatientIdWithDateRange(patientId, startDate, endDate);

            if (list != null && list.Count > 0)
            {
                // Builds the display text from each row's measurement id and its own comment; rows
                // come back changed in place, so the caller sees the new value on the same
                // objects.
                foreach (var item in list)
                {
                    item.CommentWithMedication = GeneralMethods.GetCommentWithMedication(item.PulseMeasurementID, item.Comment);
                }
            }

            return list;
        }

        #endregion

        /// <summary>
        /// This method is used to select Pulse.
        /// </summary>
        /// <param name="id">The integer type value of Id.</param>
        /// <returns>Returns PulseMeasurements.</returns>
        public List<PulseMeasurements> SelectPulse(int id)
        {
            var list = new List<PulseMeasurements>();
            // The result may be null; the loop below is skipped for null or empty lists, and that
            // null value is passed on to the caller as is.
            list = pulseRepository.SelectPulse(id);

            if (list != null && list.Count > 0)
            {
                foreach (var item in list)
                {
                    item.CommentWithMedication = GeneralMethods.GetCommentWithMedication(item.PulseMeasurementID, item.Comment);
                }
            }

            return list;
        }

        /// <summary>
        /// This method is used to Insert Pulse manually.
        /// </summary>
        /// <param name="pumeasurements">PulseMeasurements</param>
        /// <returns>Returns inserted data.</returns>
        public string InsertPulseManual(PulseMeasurements pumeasurements, bool insertMedicine = false)
        {
            // The insert and its medicine option are left entirely to the repository; the returned
            // string is passed back unchanged for the caller to read.
            return pulseRepository.InsertPulseManual(pumeasurements, insertMedicine);
        }

        /// <summary>
        /// This method is used to Update PUMeasurements Manual.
        /// </summary>
        /// <param name="pumeasurements">Object of type <see cref="PulseMeasurements" /></param>
        /// <returns>Returns updated record status.</returns>
        public string UpdatePUMeasurementsManual(PulseMeasurements pumeasurements)
        {
            return pulseRepository.UpdatePUMeasurementsManual(pumeasurements);
        }

        /// <summary>
        /// This method is used to select PU Measurements By PUMeasurementId.
        /// </summary>
        /// <param name="Id">Takes up Id of integer data type.</param>
        /// <returns>Returns PU Measurements with Id.</returns>
        public PulseMeasurements SelectPUMeasurementsByPUMeasurementId(int Id)
        {
            var pumeasurements = new PulseMeasurements();
            // The new instance above is always overwritten, so a missing record returns null
            // rather than an empty object, and the empty block below changes nothing.
            pumeasurements = pulseRepository.SelectPUMeasurementsByPUMeasurementId(Id);
            if (pumeasurements != null)
            {
            }
            return pumeasurements;               
        }

        /// <summary>
        /// This method is used to select PU Measurements By Patient Id.
        /// </summary>
        /// <param name="patientId">Takes up patientId of integer data type.</param>
        /// <returns>Returns PU Measurements with patient Id.</returns>
        public PulseMeasurements SelectLastPUMeasurementsByPatientId(int patientId)
        {
            var pumeasurements = new PulseMeasurements();
            // Returns exactly what the repository gives, including null when the patient has no
            // reading.
            pumeasurements = pulseRepository.SelectLastPUMeasurementsByPatientId(patientId);

            return pumeasurements;
        }


        /// <summary>
        /// This method is used to Insert Update Sync Responce for pa.
        /// </summary>
        /// <param name="paData">List of PulseMeasurements</param>
        /// <returns>Listof Int</returns>
        public List<int> InsertUpdateSyncResponceforpa(List<PulseMeasurements> paData)
        {
            // Uses a fresh repository rather than the shared field; the returned list of integers
            // comes straight from the repository.
            PulseRepository pulse = new PulseRepository();
            return pulse.InsertUpdateSyncResponceforPA(paData);
        }


        /// <summary>
        /// This method is used to select PU Measurements By Patient Id And Filters.
        /// </summary>
        /// <param name="patientId">patientId</param>
        /// <param name="startDate">startDate</param>
        /// <param name="endDate">endDate</param>
        /// <param name="isMorning">isMorning</param>
        /// <param name="isDayTime">isDayTime</param>
        /// <param name="isNight">isNight</param>
        /// <param name="isEvening">isEvening</param>
        /// <returns>Returns a List of PU measurements ordered by measurement date.</returns>
        public List<PulseMeasurements> SelectPUMeasurementsByPatientIdAndFilters(int patientId, DateTime startDate, DateTime endDate, bool isMorning = false, bool isDayTime = false, bool isNight = false, bool isEvening = false)
        {
            // The time-of-day flags are accepted but never read, so every reading in the date
            // range is returned whatever the flags say.
            List<PulseMeasurements> fitleredList = pulseRepository.SelectPUMeasurementsByPatientIdWithDateRange(patientId, startDate, endDate);

            if (fitleredList != null && fitleredList.Count > 0)
            {
                foreach (var item in fitleredList)
                {
                    item.CommentWithMedication = GeneralMethods.GetCommentWithMedication(item.PulseMeasurementID, item.Comment);
                }
            }
            // Treats a null repository result as an empty list, and sorts
            // by MeasurementDate ascending; OrderBy keeps rows with equal dates in their fetched
            // order.
            return (fitleredList ?? new List<PulseMeasurements>()).OrderBy(a => a.MeasurementDate).ToList();
        }

        /// <summary>
        /// This method is used to select PU Measurements to display in Chart.
        /// </summary>
        /// <param name="patientId">patientId</param>
        /// <param name="startDate">startDate</param>
        /// <param name="endDate">endDate</param>
        /// <returns>Returns a List result of PU measurements averaged per day, or null when none is included in the graph.</returns>
        public List<PulseMeasurements> SelectPUMeasurementsByPatientIdAndFiltersForChart(int patientId,DateTime startDate, DateTime endDate)
        {
            PulseRepository pumeasurements = new PulseRepository();
            List<PulseMeasurements> source = pumeasurements.SelectPUMeasurementsByPatientIdWithDateRange(patientId, startDate, endDate);

            // Null is returned both when nothing is fetched and when no row is marked
            // IncludeInGraph, so callers must check for null before charting; excluded rows and
            // resting rates (type 2, no min, average or max) are left out of the averages.
            if (source == null || source.Count(m => m.IncludeInGraph) == 0)
            {
                return null;
            }
            List<PulseMeasurements> averageValues = new List<PulseMeasurements>();

            averageValues = HelperMethods.GetAveragePUMeasurementsByDay(source.Where(m => m.IncludeInGraph && m.Type != (int)Enums.PUMeasurementType.RHR).ToList());

            return averageValues;
        }

        /// <summary>
        /// This method is used to delete selected PU measurements.
        /// </summary>
        /// <param name="measurementsToDelete">List of PU measurement.</param>
        /// <returns>Returns the list of deleted PU measurement.</returns>
        public object DeleteSelectedPUMeasurements(List<PulseMeasurements> measurementsToDelete)
        {
            PulseRepository pulse = new PulseRepository();
            return pulse.DeleteSelectedPUMeasurements(measurementsToDelete);
        }

        /// <summary>
        /// This method is used to convert minute to hour value.
        /// </summary>
        /// <param name="minute">Minute to convert.</param>
        /// <returns>Returns Hour Value.</returns>
        public double convertMinuteToHourValue(int minute)
        {
            // Rounded to one decimal, so 95 minutes gives 1.6 hours and 100 minutes gives 1.7.
            return Math.Round(TimeSpan.FromMinutes(minute).TotalHours,1);
        }

        /// <summary>
        /// This method is used to convert hour and minute to minutes.
        /// </summary>
        /// <param name="hour">Hour value.</param>
        /// <param name="minute">Minute value.</param>
        /// <returns>Returns value of Minutes.</returns>
        public int convertHourMinuteToMinutes(int hour, int minute)
        {
            // The TimeSpan constructor normalises overflow, so hour 1 and minute 75 give 135; an
            // out-of-range total throws ArgumentOutOfRangeException.
            TimeSpan timeSpanToConvert = new TimeSpan(hour, minute, 0);
            return (int)timeSpanToConvert.TotalMinutes;
        }

        /// <summary>
        /// This method is used to get chart tooltip data.
        /// </summary>
        /// <param name="patientId">patientId</param>
        /// <param name="StartDate">StartDate</param>
        /// <param name="StartTime">StartTime</param>
        /// <returns>Returns a List of PU measurements.</returns>
        public List<PulseMeasurements> GetChartTooltipData(int patientId, DateTime StartDate, DateTime StartTime)
        {
            PulseRepository pumeasurements = new PulseRepository();
            List<PulseMeasurements> source = pumeasurements.GetChartTooltipData(patientId, StartDate, StartTime);

            // Copies only the fields the tooltip shows into new objects, so later changes to the
            // result do not touch the fetched rows; a null source throws here.
            return source.Select(m => new PulseMeasurements()
            {
                MeasurementDate = m.MeasurementDate,
                PatientId = m.PatientId,
                StartTime = m.StartTime,
                EndTime = m.EndTime,
                Duration = m.Duration,
                PulseMin = m.PulseMin,
                PulseMax = m.PulseMax,
                PulseAverage = m.PulseAverage,
                RestingHeartRate = m.RestingHeartRate,
                Type = m.Type,
                PulseRawData = m.PulseRawData,
                CommentWithMedication = m.CommentWithMedication,
                Comment = m.Comment
            }).ToList();
        }

        /// <summary>
        /// This method is used to get all PU measurements dates by patient ID.
        /// </summary>
        /// <param name="patientId">patientId</param>
        /// <param name="includeInGraph">includeInGraph</param>
        /// <returns>Returns a list of Date of PU measurenments.</returns>
        public IEnumerable<DateTime> GetAllPUMeasurementDatesByPatientID(int patientId, bool includeInGraph)
        {
            // Passes the includeInGraph flag straight to the repository, which decides how it
            // filters the dates.
            return pulseRepository.GetAllPUMeasurementDatesByPatientID(patientId, includeInGraph);
        }
    }
}
