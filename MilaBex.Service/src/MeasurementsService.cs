using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using MilaBex.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MilaBex.Service
{
    public class MeasurementsService
    {
        ///// METHODS /////

        /// <summary>
        /// Method to Select all the measurements.
        /// </summary>
        /// <returns>Returns a list of Measurements objects.</returns>
		public List<Measurements> SelectMeasurements()
        {
            // Every method creates a new repository per call. No repository state is kept between
            // calls in this service.
            MeasurementsRepository measurementManager = new MeasurementsRepository();
            return measurementManager.SelectMeasurements();
        }

        /// <summary>
        /// Method to Select the measurement for the specified patient.
        /// </summary>
        /// <param name="patientId">Specifies the patient id for whom the measurements are to be selected.</param>
        /// <returns>Returns a list of Measurements objects.</returns>
        public List<Measurements> SelectMeasurementsByPatientId(Int32 patientId)
        {
            MeasurementsRepository measurementManager = new MeasurementsRepository();
            return measurementManager.SelectMeasurementsByPatientId(patientId);
        }

        /// <summary>
        /// Method to Select the measurement for the specified patient with date range.
        /// </summary>
        /// <param name="patientId">Specifies the patient id for whom the measurements are to be selected.</param>
        /// <param name="startDate">Specifies the start date for which the measurements are to be selected.</param>
        /// <param name="endDate">Specifies the end date for which the measurements are to be selected.</param>
        /// <returns>Returns a list of Measurements objects.</returns>
        public List<Measurements> SelectMeasurementsByPatientIdWithDateRange(Int32 patientId, DateTime startDate, DateTime endDate)
        {
            MeasurementsRepository measurementManager = new MeasurementsRepository();
            return measurementManager.SelectMeasurementsByPatientIdWithDateRange(patientId, startDate, endDate);
        }

        /// <summary>
        /// Method to Select the dates for which measurements are processed.
        /// </summary>
        /// <param name="patientId">Specifies the patient id for whom the measurements are to be selected.</param>
        /// <returns>Returns a list of DateTime objects.</returns>
        public List<DateTime> SelectMeasurementDatesByPatientId(Int32 patientId, Boolean includeInGraph)
        {
            MeasurementsRepository measurementManager = new MeasurementsRepository();
            return measurementManager.SelectMeasurementDatesByPatientId(patientId, includeInGraph);
        }

        /// <summary>
        /// Method to Select the measurement for the specified patient group by day for distributed analysis.
        /// </summary>
        /// <param name="patientId">Specifies the patient id for whom the measurements are to be selected.</param>
        /// <param name="startDate">Specifies the start date for which the measurements are to be selected.</param>
        /// <param name="endDate">Specifies the end date for which the measurements are to be selected.</param>
        /// <returns>Returns a list of ChartData lists.</returns>
        public List<List<ChartData>> SelectMeasurementsByPatientIdForDistributedAnalysis(Int32 patientId, DateTime startDate, DateTime endDate)
        {
            MeasurementsRepository measurementManager = new MeasurementsRepository();
            List<Measurements> measurements = measurementManager.SelectMeasurementsByPatientIdWithDateRange(patientId, startDate, endDate);

            // Null is returned when the repository gives null or when no measurement in the range
            // has IncludeInGraph set. Any single graph-eligible measurement lets the whole range
            // through, including ones not marked for the graph.
            if (measurements != null && measurements.Any(m => m.IncludeInGraph))
            {
                List<List<ChartData>> data = new List<List<ChartData>>();

                // The global time-slot selection decides the shape of the result: without
                // RESTOFTHEDAY it holds two lists, morning first and evening second, and with
                // it a single list built from every measurement in range. Callers index the result
                // by position, so this order must stay fixed.
                if (!GeneralDeclaration.bloodPresureSearchTimeSlots.Contains(TimePeriod.RESTOFTHEDAY))
                {
                    List<Measurements> morningMeasurements = GeneralDeclaration.bloodPresureSearchTimeSlots.Contains(TimePeriod.Morning) ? HelperMethods.SelectMeasurementsByFilterCriteria(measurements, TimePeriod.Morning) : new List<Measurements>();
                    List<Measurements> eveningMeasurements = GeneralDeclaration.bloodPresureSearchTimeSlots.Contains(TimePeriod.Evening) ? HelperMethods.SelectMeasurementsByFilterCriteria(measurements, TimePeriod.Evening) : new List<Measurements>();
                    // Returns null rather than two empty lists when neither enabled slot matched
                    // anything, so callers see the same "no data" signal as when nothing in range
                    // is marked for the graph.
                    if (morningMeasurements.Count == 0 && eveningMeasurements.Count == 0) { return null; }
                    data.Add(HelperMethods.GetAverageMeasurementsByDayForDistributedAnalysis(morningMeasurements, TimePeriod.Morning));
                    data.Add(HelperMethods.GetAverageMeasurementsByDayForDistributedAnalysis(eveningMeasurements, TimePeriod.Evening));                    
                }
                else
                {
                    data.Add(HelperMethods.GetAverageMeasurementsByDayForDistributedAnalysis(measurements, TimePeriod.RESTOFTHEDAY));                    
                }

                return data;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Method to Select the measurement for the specified patient and the filters.
        /// </summary>
        /// <param name="patientId">Specifies the patient id for whom the measurements are to be selected.</param>
        /// <param name="startDate">Specifies the start date for which the measurements are to be selected.</param>
        /// <param name="endDate">Specifies the end date for which the measurements are to be selected.</param>
        /// <param name="isMorning">Specifies if the filter Morning is ON.</param>
        /// <param name="isDayTime">Specifies if the filter Day Time is ON.</param>
        /// <param name="isNight">Specifies if the filter Night is ON.</param>
        /// <param name="isEvening">Specifies if the filter Evening is ON.</param>
        /// <returns>Returns a list of Measurements objects.</returns>
        public List<List<Measurements>> SelectMeasurementsByPatientIdAndFiltersForAverage(Int32 patientId, DateTime startDate, DateTime endDate, Boolean isMorning, Boolean isDayTime, Boolean isNight, Boolean isEvening)
        {
            MeasurementsRepository measurementManager = new MeasurementsRepository();
            List<Measurements> measurements = measurementManager.SelectMeasurementsByPatientIdWithDateRange(patientId, startDate, endDate);
            // Null signals that nothing was recorded in the range, and the caller must handle it.
            // An empty outer list is never returned.
            if (measurements == null || measurements.Count == 0) { return null; }

            List<List<Measurements>> data = new List<List<Measurements>>();
            List<DateTime> measurementDates = new List<DateTime>();
            // Builds one entry per calendar day from startDate to endDate inclusive, keeping the
            // time of day of startDate. For example, 1 March to 3 March gives three dates. If
            // startDate is after endDate the list stays empty.
            for (DateTime date = startDate; date <= endDate; date = date.AddDays(1))
            {
                measurementDates.Add(date);
            }

            // With no filter switched on, every filter is treated as on, so an unfiltered call
            // averages all time periods instead of returning empty series.
            if (!(isMorning || isDayTime || isEvening || isNight))
            {
                isNight = isEvening = isDayTime = isMorning = true;
            }
            // Measurements without a Duration are relabelled as manual entries before grouping.
            // This mutates the objects returned by the repository, so they fall only into the
            // manual series below and not into morning or evening.
            foreach (Measurements measurement in measurements)
            {
                if (string.IsNullOrEmpty(measurement.Duration))
                    measurement.TimePeriod = TimePeriod.RESTOFTHEDAY;
            }
            List<Measurements> morningMeasurements = isMorning ? HelperMethods.SelectMeasurementsByFilterCriteria(measurements, TimePeriod.Morning) : new List<Measurements>();
            List<Measurements> eveningMeasurements = isEvening ? HelperMethods.SelectMeasurementsByFilterCriteria(measurements, TimePeriod.Evening) : new List<Measurements>();
            // Manual measurements are always included, regardless of the morning and evening
            // flags. The isDayTime and isNight flags only affect the all-off check above.
            List<Measurements> manualMeasurements = HelperMethods.SelectMeasurementsByFilterCriteria(measurements, TimePeriod.RESTOFTHEDAY);

            // The result always holds three lists in this order: morning, evening, manual. An
            // empty list still yields an entry, so callers can index by position.
            data.Add(HelperMethods.GetAverageDataByTime(morningMeasurements, measurementDates, TimePeriod.Morning));
            data.Add(HelperMethods.GetAverageDataByTime(eveningMeasurements, measurementDates, TimePeriod.Evening));
            data.Add(HelperMethods.GetAverageDataByTime(manualMeasurements, measurementDates, TimePeriod.RESTOFTHEDAY));

            return data;
        }

        /// <summary>
        /// Method to Select the measurement for the specified patient and the filters.
        /// </summary>
        /// <param name="patientId">Specifies the patient id for whom the measurements are to be selected.</param>
        /// <param name="startDate">Specifies the start date for which the measurements are to be selected.</param>
        /// <param name="endDate">Specifies the end date for which the measurements are to be selected.</param>
        /// <param name="isMorning">Specifies if the filter Morning is ON.</param>
        /// <param name="isDayTime">Specifies if the filter Day Time is ON.</param>
        /// <param name="isNight">Specifies if the filter Night is ON.</param>
        /// <param name="isEvening">Specifies if the filter Evening is ON.</param>
        /// <returns>Returns a list of Measurements objects.</returns>
		public List<Measurements> SelectMeasurementsByPatientIdAndFilters(Int32 patientId, DateTime startDate, DateTime endDate, bool isMorning = false, bool isDayTime = false, bool isNight = false, bool isEvening = false)
        {
            MeasurementsRepository measurementManager = new MeasurementsRepository();
            List<Measurements> measurements = measurementManager.SelectMeasurementsByPatientIdWithDateRange(patientId, startDate, endDate);
            // Ordered by measurement date for display. The filter parameters are accepted but not
            // applied here. A null result from the repository gives an empty list.
            return (measurements ?? new List<Measurements>()).OrderBy(a => a.MeasurementDate).ToList();
        }

        /// <summary>
        /// Method to Select the measurement for the specified patient and the filters for over time chart.
        /// </summary>
        /// <param name="patientId">Specifies the patient id for whom the measurements are to be selected.</param>
        /// <param name="startDate">Specifies the start date for which the measurements are to be selected.</param>
        /// <param name="endDate">Specifies the end date for which the measurements are to be selected.</param>
        /// <returns>Returns a list of ChartData objects.</returns>
        public List<ChartData> SelectMeasurementsByPatientIdAndFiltersForChart(Int32 patientId, DateTime startDate, DateTime endDate)
        {
            MeasurementsRepository measurementManager = new MeasurementsRepository();
            List<Measurements> measurements = measurementManager.SelectMeasurementsByPatientIdWithDateRange(patientId, startDate, endDate);

            // Null is returned when there is nothing graph-eligible in the range, matching the
            // distributed-analysis method.
            if (measurements == null || measurements.Count(m => m.IncludeInGraph) == 0)
                return null;
            else
            {
                List<ChartData> objChartData = new List<ChartData>();
                // When the manual slot is not selected, keeps only measurements marked for the
                // graph and whose TimePeriod is one of the selected slots. When it is selected,
                // all measurements in range, including those not marked for the graph, reach the
                // daily average.
                if (!GeneralDeclaration.bloodPresureSearchTimeSlots.Contains(TimePeriod.RESTOFTHEDAY))
                    measurements = measurements.Where(m => m.IncludeInGraph && GeneralDeclaration.bloodPresureSearchTimeSlots.Contains(m.TimePeriod)).ToList();
                objChartData = HelperMethods.GetAverageMeasurementsByDay(measurements);
                return objChartData;
            }
        }

        /// <summary>
        /// Method to Select the last measurement for the specified patient.
        /// </summary>
        /// <param name="patientId">Specifies the patient id for whom the measurements are to be selected.</param>
        /// <returns>Returns a Measurements object.</returns>
        public Measurements SelectLastMeasurementsByPatientId(Int32 patientId)
        {
            MeasurementsRepository measurementManager = new MeasurementsRepository();
            return measurementManager.SelectLastMeasurementsByPatientId(patientId);
        }

        /// <summary>
        /// Method to Generate the average measurement of the specified patient.
        /// </summary>
        /// <param name="patientId">Specifies the patient for whom the average has to be completed.</param>
        /// <returns>Returns a list of Measurements objects.</returns>
        public List<Measurements> GenerateAverageData(Int32 patientId)
        {
            MeasurementsRepository measurementManager = new MeasurementsRepository();
            return measurementManager.GenerateAverageData(patientId);
        }

        /// <summary>
        /// Method to Insert the measurements downloaded from the user's PC.
        /// </summary>
        /// <param name="measurements">Specifies the measurement listings for which the insert has to be completed.</param>
        /// <returns>Returns a Integer value i.e. '0' or '1'.</returns>
		public Int32 InsertMeasurements(List<Measurements> measurements)
        {
            MeasurementsRepository measurementManager = new MeasurementsRepository();
            return measurementManager.InsertMeasurements(measurements);
        }

        /// <summary>
        /// Method to Insert the measurement assessed by the user.
        /// </summary>
        /// <param name="measurements">Specifies the measurement for which the insert has to be completed.</param>
        /// <returns>Returns a string value.</returns>
        public string InsertMeasurementsSingle(Measurements measurements, Boolean insertMedicine = false)
        {
            MeasurementsRepository measurementManager = new MeasurementsRepository();
            // insertMedicine defaults to false and is passed straight through to the manual-insert
            // path of the repository.
            return measurementManager.InsertMeasurementsManual(measurements, insertMedicine);
        }

        /// <summary>
        /// Method to Update the measurement by id of the specified patient.
        /// </summary>
        /// <param name="measurements">Specifies the measurement listings for which the update has to be completed.</param>
        /// <returns>Returns a Integer value i.e. '0' or '1'.</returns>
        public Int32 UpdateMeasurementById(Measurements measurements)
        {
            MeasurementsRepository measurementManager = new MeasurementsRepository();
            return measurementManager.UpdateMeasurementById(measurements);
        }

        /// <summary>
        /// Method to Update the measurement of the specified patient.
        /// </summary>
        /// <param name="measurements">Specifies the measurement for which the update has to be completed.</param>
        /// <returns>Returns a string value.</returns>
        public string UpdateMeasurements(Measurements measurements)
        {
            MeasurementsRepository measurementManager = new MeasurementsRepository();
            return measurementManager.UpdateMeasurements(measurements);
        }

        /// <summary>
        /// Method to Delete the history of measurements of the specified patient.
        /// </summary>
        /// <param name="patientId">Specifies the patient for whom the measurements' history has to be deleted.</param>
        /// <returns>Returns a Integer value i.e. '0' or '1'.</returns>
        public Int32 DeletefromBPMeasurementHistoryTable(Int32 patientId)
        {
            MeasurementsRepository measurementManager = new MeasurementsRepository();
            return measurementManager.DeletefromBPMeasurementHistoryTable(patientId);
        }

        /// <summary>
        /// Method to Delete all the measurements of the specified patient.
        /// </summary>
        /// <param name="patientId">Specifies the patient for whom the measurements have to be deleted.</param>
        /// <returns>Returns a Integer value i.e. '0' or '1'.</returns>
        public Int32 DeleteAllMeasurements(Int32 patientId)
        {
            MeasurementsRepository measurementManager = new MeasurementsRepository();
            return measurementManager.DeleteAllMeasurements(patientId);
        }

        /// <summary>
        /// Method to Delete the measurements of the specified patient with a date range.
        /// </summary>
        /// <param name="patientId">Specifies the patient for whom the measurements have to be deleted.</param>
        /// <param name="startDate">Specifies the start date for which the measurements have to be processed.</param>
        /// <param name="endDate">Specifies the end date for which the measurements have to be processed.</param>
        /// <returns>Returns a Integer value i.e. '0' or '1'.</returns>
        public Int32 DeleteMeasurementsByPatientIdWithDateRange(Int32 patientId, DateTime startDate, DateTime endDate)
        {
            MeasurementsRepository measurementManager = new MeasurementsRepository();
            return measurementManager.DeleteMeasurementsByPatientIdWithDateRange(patientId, startDate, endDate);
        }

        /// <summary>
        /// Method to Delete the selected measurements of the specified patient.
        /// </summary>
        /// <param name="measurementList">Specifies the measurement list which should be deleted.</param>
        /// <returns>Returns a Integer value i.e. '0' or '1'.</returns>
        public Int32 DeleteSelectedMeasurements(List<Measurements> measurementList)
        {
            MeasurementsRepository measurementManager = new MeasurementsRepository();
            return measurementManager.DeleteSelectedMeasurements(measurementList);
        }

        /// <summary>
        /// Method to Prepare data for pie chart for WHO grade
        /// </summary>
        /// <param name="source">Specifies the measurement data.</param>
        /// <returns>Returns a list of ChartData.</returns>
        public List<ChartData> PrepareDataForPieChart(List<ChartData> source)
        {
            // Each source item's SeriesColor is overwritten in place with the colour of its own
            // systolic and diastolic grade, so the caller's list is changed as well.
            foreach (ChartData data in source)
            {
                data.SeriesColor = HelperMethods.GetChartAreaColor(data.Systolic, data.Diastolic);
            }

            // Six fixed buckets, one per WHO grade, always appear even when their count is zero,
            // so the pie chart keeps a stable legend. Each takes its grade's colour from
            // GetChartAreaColor, where grades 4 to 6 share one colour.
            List<ChartData> objChartData = new List<ChartData>();
            objChartData.Add(new ChartData { Grade = WHOGrade.Grade1 });
            objChartData.Add(new ChartData { Grade = WHOGrade.Grade2 });
            objChartData.Add(new ChartData { Grade = WHOGrade.Grade3 });
            objChartData.Add(new ChartData { Grade = WHOGrade.HighNormal });
            objChartData.Add(new ChartData { Grade = WHOGrade.Normal });
            objChartData.Add(new ChartData { Grade = WHOGrade.Optimum });

            foreach (var item in objChartData)
            {
                item.SeriesColor = HelperMethods.GetChartAreaColor(item.Grade);
                // Only readings with positive systolic, diastolic and pulse values are counted, so
                // placeholder or incomplete days with zeros are left out of the slice sizes.
                item.AllData = source.Where(a => a.Grade == item.Grade && a.Systolic > 0 && a.Diastolic > 0 && a.Pulse > 0).ToList();
                item.SeriesCount = item.AllData.Count;
            }

            // Sorting by Grade fixes the slice order regardless of the order the buckets were
            // added.
            objChartData = objChartData.OrderBy(f => f.Grade).ToList();
            return objChartData;
        }

        /// <summary>
        /// Method to Fetch the chart tool tip and other details to be displayed in the chart control.
        /// </summary>
        /// <returns>Returns a list of ChartData.</returns>
        public List<ChartData> GetChartTooltipData(Int32 patientId, DateTime measurmentDate, TimePeriod timePeriod)
        {
            MeasurementsRepository measurmentsRepository = new MeasurementsRepository();
            // The repository rows are filtered again by the same time period, so only entries
            // matching that slot reach the tooltip.
            List<Measurements> measurements = HelperMethods.SelectMeasurementsByFilterCriteria(measurmentsRepository.GetChartTooltipData(patientId, measurmentDate, timePeriod), timePeriod);
            // Systolic, Diastolic, Pulse and MeasurementTime are read with .Value, so any row
            // where one of them is null throws InvalidOperationException here. The two flags map a
            // null to false.
            return measurements.Select(m => new ChartData
            {
                Diastolic = m.Diastolic.Value,
                Systolic = m.Systolic.Value,
                Pulse = m.Pulse.Value,
                SeriesColor = HelperMethods.GetChartAreaColor(m.Systolic.Value, m.Diastolic.Value),
                MeasurementTime = m.MeasurementTime.Value.ToString(GeneralMethods.TimeFormat(), GeneralDeclaration.englishCultureInfo),
                Comment = m.Comment,
                IsManually = m.IsAddedManually || m.IsUpdatedManually,
                HeartRhythmDisturbance = m.HeartRhythmDisturbance == true ? true : false,
                RestIndicator = m.RestIndicator == true ? true : false,
                DeviceId = m.DeviceId == null ? (Int32?)null : m.DeviceId
            }
            ).ToList();
        }

        /// <summary>
        /// Returns the measurements of the patient that the repository selects for synchronization.
        /// </summary>
        public List<Measurements> SelectMeasurementsforsynchronization(Int32 patientId)
        {
            MeasurementsRepository measurementManager = new MeasurementsRepository();
            return measurementManager.SelectMeasurementsforsynchronization(patientId);
        }

        /// <summary>
        /// Hands the sync response records to the repository to insert or update, and returns the
        /// list of integers that the repository produces.
        /// </summary>
        public List<int> InsertUpdateSyncResponceforbp(List<Measurements> bpData)
        {
            MeasurementsRepository measurementManager = new MeasurementsRepository();
            return measurementManager.InsertUpdateSyncResponceforbp(bpData);
        }

    }
}
