/*
 * Service layer for temperature measurements and temperature settings that passes calls to a
 * TemperatureRepository. Single-record insert, update and delete, report and last-value queries,
 * and sync upserts each build a fresh repository per call. The settings update and select-all
 * calls use the repository held in a field. Only the chart query adds logic of its own, keeping
 * the records flagged IncludeInGraph.
 */
using MilaBex.Core.Entity;
using MilaBex.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MilaBex.Service
{
    public class TemperatureService
    {
        /// <summary>
        /// The field has the same name as its type; only UpdateTemperatureSettings and
        /// SelectAllTemperatureSettings use it.
        /// </summary>
        TemperatureRepository TemperatureRepository = new TemperatureRepository();
        #region TemperatureService method implementations       

        public string InsertTemperatureMeasurementSingle(TemperatureMeasurement TemperatureData)
        {
            TemperatureRepository dataRepository = new TemperatureRepository();
            // The repository's manual-insert path is used for a single record, and its string
            // result is returned unchanged.
            return dataRepository.InsertTemperatureMeasurementManual(TemperatureData);
        }

        //Update single measurement
        public string UpdateTemperatureMeasurementById(TemperatureMeasurement TemperatureData)
        {
            TemperatureRepository dataRepository = new TemperatureRepository();
            return dataRepository.UpdateTemperatureMeasurementById(TemperatureData);
        }

        // DL Method to delete selected temperature measurements
        public int DeleteSelectedTemperatureMeasurement(List<TemperatureMeasurement> measurementList)
        {
            TemperatureRepository dataRepository = new TemperatureRepository();
            return dataRepository.DeleteSelectedTemperatureMeasurement(measurementList);
        }

        /// <summary>
        /// Selects the temperature measurement for report module
        /// </summary>
        /// <param name="patientId"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public List<TemperatureMeasurement> SelectTemperatureMeasurementsByPatientIdWithDateRange(int patientId, DateTime startDate, DateTime endDate)
        {
            TemperatureRepository dataRepository = new TemperatureRepository();
            // Records are returned as the repository gives them, with no graph filter and no
            // reordering.
            return dataRepository.SelectTemperatureMeasurementsByPatientIdWithDateRange(patientId, startDate, endDate);
        }

        //select last temperature measurement 
        public TemperatureMeasurement SelectLastTemperatureMeasurementByPatientId(int patientId)
        {
            TemperatureRepository dataRepository = new TemperatureRepository();
            return dataRepository.SelectLastTemperatureMeasurementByPatientId(patientId);
        }

        //Synchronization components       
        public List<int> InsertUpdateSyncResponceforTemperature(List<TemperatureMeasurement> TemperatureData)
        {
            var temperatureRepository = new TemperatureRepository();
            // Returns the repository's list of ints for the synced batch without inspecting it.
            return temperatureRepository.InsertUpdateSyncResponceforTemperature(TemperatureData);
        }     
        #endregion

        public int UpdateTemperatureSettings(TemperatureSettings TemperatureSettings)
        {
            return TemperatureRepository.UpdateTemperatureSettings(TemperatureSettings);
        }

        public List<TemperatureSettings> SelectAllTemperatureSettings()
        {
            return TemperatureRepository.SelectAllTemperatureSettings();
        }
        public List<int> InsertUpdateSyncResponceforTemperatureSettings(List<TemperatureSettings> temperaturesettingsData)
        {
            var temperatureRepository = new TemperatureRepository();
            // Settings records from sync go through a per-call repository, while the other
            // settings methods use the field.
            return temperatureRepository.InsertUpdateSyncResponceforTemperatureSettings(temperaturesettingsData);
        }

        public List<TemperatureMeasurement> SelectTemperatureMeasurementsByPatientIdAndFiltersForChart(int patientId, DateTime fromDate, DateTime toDate)
        {
            TemperatureRepository dataRepository = new TemperatureRepository();
            List<TemperatureMeasurement> TemperatureDatatoReport = new List<TemperatureMeasurement>();
            // A null repository result passes through to the null return below.
            TemperatureDatatoReport = dataRepository.SelectTemperatureMeasurementsByPatientIdWithDateRange(patientId, fromDate, toDate);
            if (TemperatureDatatoReport != null)
            {
                // Keeps only records flagged IncludeInGraph, so a range with none of them gives an
                // empty list rather than null.
                TemperatureDatatoReport = TemperatureDatatoReport.Where(t => t.IncludeInGraph).ToList();
            }
            if (TemperatureDatatoReport == null)
                return null;
            return TemperatureDatatoReport;
        }
    }

}
