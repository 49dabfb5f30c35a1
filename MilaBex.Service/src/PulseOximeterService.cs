namespace MilaBex.Service
{
    using MilaBex.Core;
    using MilaBex.Core.Entity;
    using MilaBex.Data;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// This is a class for PulseOximeterService.
    /// </summary>
    public class PulseOximeterService
    {
        /// <summary>
        /// Created once per service instance; several methods below still build their own
        /// repository per call.
        /// </summary>
        PulseOximeterRepository pulseOximeterRepository;


        /// <summary>
        /// Initializes a new instance of the <see cref="PulseOximeterService" /> class.
        /// </summary>
        public PulseOximeterService()
        {
            pulseOximeterRepository = new PulseOximeterRepository();
        }

        #region Users

        /// <summary>
        /// This method is used to return List of pulse oximeter by PatientID with Date Range.
        /// </summary>
        /// <param name="patientId">The integer type value of patient's id.</param>
        /// <param name="startDate">The date type value of start date to filter.</param>
        /// <param name="endDate">The date type value of end date to filter.</param>
        /// <returns>Returns a property with values of type <see cref="PulseOximeter" />.</returns>
        public List<PulseOximeter> SelectMeasurementsByPatientIdWithDateRange(int patientId, DateTime startDate, DateTime endDate)
        {
            var list = new List<PulseOximeter>();
            // The empty list above is replaced by the repository result, which may be null; the
            // guarded loop leaves a null result untouched.
            list = pulseOximeterRepository.SelectPOMeasurementsByPatientIdWithDateRange(patientId, startDate, endDate);

            if (list != null && list.Count > 0)
            {
                foreach (var item in list)
                {
                    // Pulse oximeter rows are keyed by POMeasurementId when the medication text is
                    // attached, and the text is written back onto the fetched objects.
                    item.CommentWithMedication = GeneralMethods.GetCommentWithMedication(item.POMeasurementId, item.Comment);
                }
            }

            return list;
        }

        #endregion

        /// <summary>
        /// This method is used to select pulse oximeter.
        /// </summary>
        /// <param name="id">The integer type value of Id.</param>
        /// <returns>Returns PulseOximeter.</returns>
        public List<PulseOximeter> SelectPulseOximeter(int id)
        {
            var list = new List<PulseOximeter>();
            // A null or empty result skips the loop and goes back to the caller unchanged.
            list = pulseOximeterRepository.SelectPulseOximeter(id);

            if (list != null && list.Count > 0)
            {
                foreach (var item in list)
                {
                    item.CommentWithMedication = GeneralMethods.GetCommentWithMedication(item.POMeasurementId, item.Comment);
                }
            }

            return list;
        }

        /// <summary>
        /// This method is used to Insert Pulse Oximeter manually.
        /// </summary>
        /// <param name="pomeasurements">PulseOximeter</param>
        /// <returns>Returns inserted data.</returns>
        public string InsertPulseOximeterManual(PulseOximeter pomeasurements, bool insertMedicine = false)
        {
            // The insert and its medicine option are left to the repository; its status string
            // comes back unchanged.
            return pulseOximeterRepository.InsertPulseOximeterManual(pomeasurements, insertMedicine);
        }

        /// <summary>
        /// This method is used to Update POMeasurements Manual.
        /// </summary>
        /// <param name="pomeasurements">Object of type <see cref="PulseOximeter" /></param>
        /// <returns>Returns updated record status.</returns>
        public string UpdatePOMeasurementsManual(PulseOximeter pomeasurements)
        {
            return pulseOximeterRepository.UpdatePOMeasurementsManual(pomeasurements);
        }

        /// <summary>
        /// This method is used to select PO Measurements By POMeasurementId.
        /// </summary>
        /// <param name="Id">Takes up Id of integer data type.</param>
        /// <returns>Returns PO Measurements with Id.</returns>
        public PulseOximeter SelectPOMeasurementsByPOMeasurementId(int Id)
        {
            var pomeasurements = new PulseOximeter();
            // The placeholder instance is always overwritten, so a missing record gives null; the
            // empty block below has no effect.
            pomeasurements = pulseOximeterRepository.SelectPOMeasurementsByPOMeasurementId(Id);
            if (pomeasurements != null)
            {
            }
            return pomeasurements;
        }

        /// <summary>
        /// This method is used to select PO Measurements By Patient Id.
        /// </summary>
        /// <param name="patientId">Takes up patientId of integer data type.</param>
        /// <returns>Returns PO Measurements with patient Id.</returns>
        public PulseOximeter SelectLastPOMeasurementsByPatientId(int patientId)
        {
            var pomeasurements = new PulseOximeter();
            // Returns whatever the repository gives, null included when nothing is found.
            pomeasurements = pulseOximeterRepository.SelectLastPOMeasurementsByPatientId(patientId);

            return pomeasurements;
        }

        /// <summary>
        /// This method is used to Insert Update Sync Responce for po.
        /// </summary>
        /// <param name="poData">List of PulseOximeter</param>
        /// <returns>Listof Int</returns>
        public List<int> InsertUpdateSyncResponceforpo(List<PulseOximeter> poData)
        {
            // A fresh repository is used here instead of the shared field.
            PulseOximeterRepository po = new PulseOximeterRepository();
            return po.InsertUpdateSyncResponceforPO(poData);
        }


        /// <summary>
        /// This method is used to select PO Measurements By Patient Id And Filters.
        /// </summary>
        /// <param name="patientId">patientId</param>
        /// <param name="startDate">startDate</param>
        /// <param name="endDate">endDate</param>
        /// <param name="isMorning">isMorning</param>
        /// <param name="isDayTime">isDayTime</param>
        /// <param name="isNight">isNight</param>
        /// <param name="isEvening">isEvening</param>
        /// <returns>Returns a List of pulse oximeter measurements ordered by start date.</returns>
        public List<PulseOximeter> SelectPOMeasurementsByPatientIdAndFilters(int patientId, DateTime startDate, DateTime endDate, bool isMorning = false, bool isDayTime = false, bool isNight = false, bool isEvening = false)
        {
            // The morning, daytime, night and evening flags are never read; the whole date range
            // is returned.
            List<PulseOximeter> fitleredList = pulseOximeterRepository.SelectPOMeasurementsByPatientIdWithDateRange(patientId, startDate, endDate);

            if (fitleredList != null && fitleredList.Count > 0)
            {
                foreach (var item in fitleredList)
                {
                    item.CommentWithMedication = GeneralMethods.GetCommentWithMedication(item.POMeasurementId, item.Comment);
                }
            }
            // Sorted by StartDate, not a measurement date as in the pulse service; a null
            // repository result gives an empty list.
            return (fitleredList ?? new List<PulseOximeter>()).OrderBy(a => a.StartDate).ToList();
        }

        /// <summary>
        /// This method is used to select PO Measurements to display in Chart.
        /// </summary>
        /// <param name="patientId">patientId</param>
        /// <param name="startDate">startDate</param>
        /// <param name="endDate">endDate</param>
        /// <returns>Returns a List result of PO Measurements which are to be displayed in Chart.</returns>
        public List<PulseOximeter> SelectPOMeasurementsByPatientIdAndFiltersForChart(int patientId,DateTime startDate, DateTime endDate)
        {
            PulseOximeterRepository pomeasurements = new PulseOximeterRepository();
            List<PulseOximeter> source = pomeasurements.SelectPOMeasurementsByPatientIdWithDateRange(patientId, startDate, endDate);

            // Returns null when there is no data or no row has IncludeInGraph set; otherwise the
            // rows with IncludeInGraph set go to the daily averaging helper.
            if (source == null || source.Count(m => m.IncludeInGraph) == 0)
            {
                return null;
            }
            List<PulseOximeter> averageValues = new List<PulseOximeter>();

            averageValues = HelperMethods.GetAveragePOMeasurementsByDay(source.Where(m => m.IncludeInGraph).ToList());

            return averageValues;
        }

        /// <summary>
        /// This method is used to delete selected PO measurements.
        /// </summary>
        /// <param name="measurementsToDelete">List of PO measurement.</param>
        /// <returns>Returns the list of deleted PO measurement.</returns>
        public object DeleteSelectedPOMeasurements(List<PulseOximeter> measurementsToDelete)
        {
            PulseOximeterRepository po = new PulseOximeterRepository();
            return po.DeleteSelectedPOMeasurements(measurementsToDelete);
        }

        /// <summary>
        /// This method is used to convert minute to hour value.
        /// </summary>
        /// <param name="minute">Minute to convert.</param>
        /// <returns>Returns Hour Value.</returns>
        public double convertMinuteToHourValue(int minute)
        {
            // Rounded to one decimal, so 45 minutes gives 0.8 hours.
            return Math.Round(TimeSpan.FromMinutes(minute).TotalHours, 1);
        }

        /// <summary>
        /// This method is used to convert hour and minute to minutes.
        /// </summary>
        /// <param name="hour">Hour value.</param>
        /// <param name="minute">Minute value.</param>
        /// <returns>Returns value of Minutes.</returns>
        public int convertHourMinuteToMinutes(int hour, int minute)
        {
            // Extra minutes carry into hours, so hour 2 and minute 30 give 150; a total out of
            // TimeSpan range throws.
            TimeSpan timeSpanToConvert = new TimeSpan(hour, minute, 0);
            return (int)timeSpanToConvert.TotalMinutes;
        }

        /// <summary>
        /// This method is used to get chart tooltip data.
        /// </summary>
        /// <param name="patientId">patientId</param>
        /// <param name="StartDate">StartDate</param>
        /// <param name="StartTime">StartTime</param>
        /// <returns>Returns a List of PO measurements.</returns>
        public List<PulseOximeter> GetChartTooltipData(int patientId, DateTime StartDate, DateTime StartTime)
        {
            PulseOximeterRepository pomeasurements = new PulseOximeterRepository();
            List<PulseOximeter> source = pomeasurements.GetChartTooltipData(patientId, StartDate, StartTime);

            // SeriesColor is worked out again from the average SpO2 and pulse values for each
            // tooltip row; only the fields listed here are copied into the new objects.
            return source.Select(m => new PulseOximeter()
            {
                SPO2AvgVal = m.SPO2AvgVal,
                PatientId = m.PatientId,
                StartDate = m.StartDate,
                StartTime = m.StartTime,
                EndTime = m.EndTime,
                PulseAvgVal = m.PulseAvgVal,
                Duration = m.Duration,
                CommentWithMedication = m.CommentWithMedication,
                SeriesColor = HelperMethods.GetChartAreaColor(m.SPO2AvgVal, m.PulseAvgVal),
                Comment = m.Comment
            }).ToList();
        }

        /// <summary>
        /// This method is used to get all PO Measurements Dates by Patient ID.
        /// </summary>
        /// <param name="patientId">patientId</param>
        /// <param name="includeInGraph">includeInGraph</param>
        /// <returns>Returns a list of Date of PO measurenments.</returns>
        public IEnumerable<DateTime> GetAllPOMeasurementDatesByPatientID(int patientId, bool includeInGraph)
        {
            // The includeInGraph flag is passed through and the repository does all the filtering.
            return pulseOximeterRepository.GetAllPOMeasurementDatesByPatientID(patientId, includeInGraph);
        }
    }
}
