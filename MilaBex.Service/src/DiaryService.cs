/*
 * Builds a patient's diary from several kinds of health records, using the flags of a DiaryFilter
 * to decide which record types are read. One method gathers the measurement dates of every enabled
 * type into a single list, newest day first. Another loads each enabled type's records for a date
 * range and groups them day by day into DiaryData entries, walking backward from startDate to
 * endDate. The remaining methods hand the saved filter settings straight to the diary repository.
 * Both query methods catch any exception and return null instead of throwing.
 */
using MilaBex.Data;
using MilaBex.Core.Entity;
using MilaBex.Core;
using System;
using System.Linq;
using System.Collections.Generic;

namespace MilaBex.Service
{
    public class DiaryService
    {
        ScaleMeasurementRepository scaleRepository = null;
        PulseOximeterRepository poRepository = null;
        PulseRepository paRepository = null;
        GlucoseMeasurementRepository glucoseRepository = null;
        MeasurementsRepository bpRepository = null;
        ASMeasurementRepository asRepository = null;
        SleepMeasurementRepository sleepRepository = null;
        DiaryRepository diaryRepository = null;
        MedicationTakenRepository medicationTakenRepositery = null;
        TemperatureRepository temperatureRepository = null;

        /// <summary>
        /// Each service instance creates and keeps its own repository per record type, and every
        /// query made through this instance goes through those repositories.
        /// </summary>
        public DiaryService()
        {
            scaleRepository = new ScaleMeasurementRepository();
            poRepository = new PulseOximeterRepository();
            paRepository = new PulseRepository();
            glucoseRepository = new GlucoseMeasurementRepository();
            bpRepository = new MeasurementsRepository();
            asRepository = new ASMeasurementRepository();
            sleepRepository = new SleepMeasurementRepository();
            diaryRepository = new DiaryRepository();
            medicationTakenRepositery = new MedicationTakenRepository();
            temperatureRepository = new TemperatureRepository();
        }

        /// <summary>
        /// Each checked flag appends that type's dates to one list, and unchecked types add
        /// nothing. With every flag off, the result is an empty list, not null.
        /// </summary>
        public List<DateTime> GetAllMeasurementDate(int patientId, DiaryFilter diaryFilter)
        {
            try
            {

                var valueOfList = new List<DateTime>();

                if (diaryFilter.IsScaleChecked)
                {

                    valueOfList = valueOfList.Concat(scaleRepository.GetAllScaleMeasurementDatesByPatientId(patientId, false).ToList()).ToList();
                }
                if (diaryFilter.IsBloodPressureChecked)
                {
                    valueOfList = valueOfList.Concat(bpRepository.SelectMeasurementDatesByPatientId(patientId, false).ToList()).ToList();
                }
                if (diaryFilter.IsGlucoseChecked)
                {
                    valueOfList = valueOfList.Concat(glucoseRepository.GetAllGlucoseMeasurementDateByPatientId(patientId, false).ToList()).ToList();
                }
                if (diaryFilter.IsSleepChecked)
                {
                    // Sleep dates are nullable and are unwrapped with Value, so a null entry
                    // throws, and the catch below turns that into a null result.
                    valueOfList = valueOfList.Concat(sleepRepository.GetAllSleepMeasurementDatesByPatientId(patientId, false).Select(d => { return d.Value; }).ToList()).ToList();
                }
                if (diaryFilter.IsActivityChecked)
                {
                    valueOfList = valueOfList.Concat(asRepository.GetAllASMeasurementDatesByPatientID(patientId, false).ToList()).ToList();
                }
                if (diaryFilter.IsPulseOximeterChecked)
                {
                    valueOfList = valueOfList.Concat(poRepository.SelectPoMeasurementDatesByPatientId(patientId, false).ToList()).ToList();
                }
                if (diaryFilter.IsPulseChecked)
                {
                    valueOfList = valueOfList.Concat(paRepository.SelectPuMeasurementDatesByPatientId(patientId, false).ToList()).ToList();
                }
                if (diaryFilter.IsAssociatedMedicationChecked)
                {
                    valueOfList = valueOfList.Concat(medicationTakenRepositery.SelectMedicationMeasurementDatesByPatientId(patientId, false).ToList()).ToList();
                }

                if (diaryFilter.IsTemperatureChecked)
                {
                    valueOfList = valueOfList.Concat(temperatureRepository.GetAllTemperatureMeasurementDatesByPatientId(patientId, false).ToList()).ToList();
                }

                // Distinct compares full DateTime values, so two records on the same day at 09:00
                // and 18:00 both stay in the list. Sorting is by the Date part only, and
                // OrderByDescending is stable, so same-day entries keep the order in which they
                // were appended.
                return valueOfList.Distinct().ToList().OrderByDescending(d => { return d.Date; }).ToList();
            }
            catch (Exception)
            {
                // Any failure, including a null diaryFilter, gives null rather than an empty list,
                // so callers must check for null.
                return null;
            }
        }

        /// <summary>
        /// startDate is the later bound and endDate the earlier one. That is why each repository
        /// receives endDate before startDate and why the loop below counts down.
        /// </summary>
        public List<DiaryData> GetDiaryData(int patientId, DateTime startDate, DateTime endDate, DiaryFilter diaryFilter)
        {
            try
            {
                var objectOfList = new List<object>();

                // The lists start empty, so the per-day loops for unchecked types do nothing
                // without extra flag checks.
                var scaleObjectList = new List<ScaleMeasurement>();
                var poObjectList = new List<PulseOximeter>();
                var puObjectList = new List<PulseMeasurements>();
                var glucoseObject = new List<GlucoseMeasurement>();
                var bpObject = new List<Measurements>();
                var asObject = new List<ASMeasurements>();
                var sleepObject = new List<SleepMaster>();
                var MedicationTaken = new List<MedicationTaken>();
                var dia = new List<DiaryData>();

                var tempObject = new List<TemperatureMeasurement>();

                if (diaryFilter.IsScaleChecked)
			    {
				    scaleObjectList = scaleRepository.GetScaleMeasurementsByPatientIdWithDateRange(patientId, endDate, startDate);
			    }
			    if (diaryFilter.IsBloodPressureChecked)
			    {
				    bpObject = bpRepository.SelectMeasurementsByPatientIdWithDateRange(patientId, endDate, startDate);
			    }
			    if (diaryFilter.IsGlucoseChecked)
			    {
				    glucoseObject = glucoseRepository.GetGlucoseMeasurementsByPatientIdWithDateRange(patientId, endDate, startDate, "");
			    }
			    if (diaryFilter.IsSleepChecked)
			    {
				    sleepObject = sleepRepository.SelectMeasurementsByPatientIdWithDateRange(patientId, endDate, startDate);
			    }
			    if (diaryFilter.IsActivityChecked)
			    {
				    asObject = asRepository.GetASMeasurementMasterByPatientIDForSelectedDateRange(patientId, endDate, startDate);
			    }
			    if (diaryFilter.IsPulseOximeterChecked)
			    {
				    poObjectList = poRepository.SelectPOMeasurementsByPatientIdWithDateRange(patientId, endDate, startDate);
			    }
			    if (diaryFilter.IsPulseChecked)
			    {
				    puObjectList = paRepository.SelectPUMeasurementsByPatientIdWithDateRange(patientId, endDate, startDate);
			    }
			    if (diaryFilter.IsAssociatedMedicationChecked)
			    {
				    MedicationTaken = medicationTakenRepositery.GetMedicationTakenByPatientIdWithDateRange(patientId, endDate, startDate);
			    }

                if (diaryFilter.IsTemperatureChecked)
			    {
				    tempObject = temperatureRepository.SelectTemperatureMeasurementsByPatientIdWithDateRange(patientId, endDate, startDate);
			    }

                // The loop steps back one day at a time and compares only Date parts. For example,
                // startDate on the 10th and endDate on the 8th gives three passes: the 10th, the
                // 9th and the 8th. If startDate is earlier than endDate, the loop never runs and
                // an empty list is returned. The time of day in startDate is carried into every
                // date value.
                for (DateTime date = startDate; date.Date >= endDate.Date; date = date.AddDays(-1))
                {
                    // A fresh list is needed for each day because the previous one now belongs to
                    // a DiaryData entry, and clearing it would empty that entry too.
                    objectOfList = new List<Object>();

                    foreach (ScaleMeasurement s in scaleObjectList)
			        {
				        if (date.Date == s.MeasurementDate.Date)
				        {
					        objectOfList.Add(s);
				        }
			        }
			        foreach (GlucoseMeasurement g in glucoseObject)
			        {
				        if (date.Date == g.MeasurementDate.Date)
				        {
					        objectOfList.Add(g);
				        }
			        }
			        // Blood pressure dates are nullable and are read through Value, so a record
			        // without a date throws and ends the whole call with null.
			        foreach (Measurements m in bpObject)
			        {
				        if (date.Date == m.MeasurementDate.Value.Date)
				        {
					        objectOfList.Add(m);
				        }
			        }
			        foreach (ASMeasurements a in asObject)
			        {
				        if (date.Date == a.MeasurementDate.Date)
				        {
					        objectOfList.Add(a);
				        }
			        }
			        foreach (SleepMaster s in sleepObject)
			        {
				        if (date.Date == s.Date.Value.Date)
				        {
					        objectOfList.Add(s);
				        }
			        }
			        // Pulse oximeter records are grouped by StartDate only, so a session running
			        // past midnight appears under the day it began.
			        foreach (PulseOximeter p in poObjectList)
			        {
				        if (date.Date == p.StartDate.Date)
				        {
					        objectOfList.Add(p);
				        }
			        }
			        foreach (PulseMeasurements p in puObjectList)
			        {
				        if (date.Date == p.MeasurementDate.Date)
				        {
					        objectOfList.Add(p);
				        }
			        }
			        foreach (MedicationTaken p in MedicationTaken)
			        {
				        // MedicationTakenDate is compared by its Date part, so a medication recorded
				        // at any time of day appears under that day.
				        if (date.Date == p.MedicationTakenDate.Date)
				        {
					        objectOfList.Add(p);
				        }
			        }

			        foreach (TemperatureMeasurement p in tempObject)
			        {
				        if (date.Date == p.MeasurementDate.Date)
				        {
					        objectOfList.Add(p);
				        }
			        }

                    // Days with no matching record are skipped, so the result holds only days that
                    // have data. The label is built from a two-digit day, the full month name and
                    // a four-digit year, formatted with the current culture.
                    if (objectOfList.Count > 0)
                        dia.Add(new DiaryData { DayWiseData = objectOfList, MeasurementDateString = date.ToString("dd MMMM yyyy"), MeasurementDate = date, PatientId = patientId });
                }


                // Entries come out newest day first, because the loop runs from startDate
                // downward.
                return dia;

            }
            catch (Exception)
            {
                // As in GetAllMeasurementDate, a failure anywhere in loading or grouping yields
                // null instead of a partial diary.
                return null;
            }
        }

        /// <summary>
        /// Passes the filter data straight through and returns whatever string the diary repository
        /// returns.
        /// </summary>
        public string InsertDiaryFilterData(DiaryFilterJsonData diaryMainData)
        {
            return diaryRepository.InsertDiaryFilterData(diaryMainData);
        }

        /// <summary>
        /// Like insert, this delegates entirely to the diary repository with no checks of its own.
        /// </summary>
        public string UpdateDiaryFilterData(DiaryFilterJsonData diaryMainData)
        {
            return diaryRepository.UpdateDiaryFilterData(diaryMainData);
        }

        /// <summary>
        /// Returns the repository's result for this patient unchanged.
        /// </summary>
        public DiaryFilterJsonData GetDiaryFilterJsonData(int patientId)
        {
            return diaryRepository.GetDiaryFilterJsonData(patientId);
        }

    }
}
