using System;
using System.Collections.Generic;
using System.Linq;
using MilaBex.Core;
using MilaBex.Core.Entity;
using MilaBex.Service;
using Newtonsoft.Json;
using Xunit;

namespace MilaBex.Tests
{
    /// <summary>
    /// The diary (DiaryDataView) and the dashboard's last readings (ucDashBoard).
    /// </summary>
    public class DiaryAndDashboardTests : ClientPatientDatabase
    {
        [Fact]
        public void DiaryListsTheDaysNewestFirstAndHonoursTheSavedFilter()
        {
            int patientId = CreatePatient("Anna", "Berg");
            DateTime today = DateTime.Today;
            Assert.Equal("1", ClientReadings.BloodPressure(patientId, today.AddDays(-3).AddHours(8), 120));
            Assert.Equal("1", ClientReadings.Glucose(patientId, today.AddDays(-1).AddHours(7)));
            Assert.Equal("1", ClientReadings.BloodPressure(patientId, today.AddDays(-1).AddHours(9), 130));
            Assert.Equal("1", ClientReadings.Temperature(patientId, today.AddHours(6)));

            // DiaryDataView.LoadComponents: the filter saved with the patient, read back from its JSON.
            var diaryService = new DiaryService();
            DiaryFilterJsonData saved = diaryService.GetDiaryFilterJsonData(patientId);
            DiaryFilter filter = JsonConvert.DeserializeObject<DiaryFilter>(saved.FilterData);
            List<DateTime> dates = diaryService.GetAllMeasurementDate(patientId, filter);
            Assert.Equal(new[] { today, today.AddDays(-1), today.AddDays(-3) }, dates.Select(d => d.Date).Distinct());
            List<DiaryData> days = diaryService.GetDiaryData(patientId, dates.First(), dates.Last(), filter);
            Assert.Equal(new[] { today, today.AddDays(-1), today.AddDays(-3) }, days.Select(d => d.MeasurementDate.Date));
            Assert.Equal(2, days[1].DayWiseData.Count);
            Assert.Contains(days[1].DayWiseData, o => o is GlucoseMeasurement);
            Assert.IsType<TemperatureMeasurement>(Assert.Single(days[0].DayWiseData));

            // DiaryDataView_Unloaded saves the check boxes; blood pressure unticked.
            filter.IsBloodPressureChecked = false;
            Assert.Equal("1", diaryService.UpdateDiaryFilterData(new DiaryFilterJsonData { PatientId = patientId, UserFilterData = filter, FilterData = JsonConvert.SerializeObject(filter) }));
            filter = JsonConvert.DeserializeObject<DiaryFilter>(diaryService.GetDiaryFilterJsonData(patientId).FilterData);
            Assert.False(filter.IsBloodPressureChecked);
            dates = diaryService.GetAllMeasurementDate(patientId, filter);
            Assert.Equal(new[] { today, today.AddDays(-1) }, dates.Select(d => d.Date).Distinct());
            days = diaryService.GetDiaryData(patientId, dates.First(), dates.Last(), filter);
            Assert.IsType<GlucoseMeasurement>(Assert.Single(days[1].DayWiseData));
        }

        [Fact]
        public void DashboardShowsTheLastReadingOfEachKind()
        {
            int patientId = CreatePatient("Anna", "Berg");
            DateTime today = DateTime.Today;
            foreach (DateTime day in new[] { today.AddDays(-2), today.AddDays(-1) })
            {
                int value = day == today.AddDays(-1) ? 1 : 0;
                Assert.Equal("1", ClientReadings.BloodPressure(patientId, day.AddHours(8), 120 + value));
                Assert.Equal("1", ClientReadings.Glucose(patientId, day.AddHours(7), 100 + value));
                Assert.Equal("1", ClientReadings.Scale(patientId, day.AddHours(7), 70 + value));
                Assert.Equal("1", ClientReadings.Activity(patientId, day.AddHours(10), 1000 + value));
                Assert.Equal("1", ClientReadings.Sleep(patientId, day, 400 + value));
                Assert.Equal("1", ClientReadings.PulseOximeter(patientId, day.AddHours(11), 95 + value));
                Assert.Equal("1", ClientReadings.Pulse(patientId, day.AddHours(12), 60 + value));
                Assert.Equal("1", ClientReadings.Temperature(patientId, day.AddHours(6), 36.5m + value));
            }

            Assert.Equal(121, new MeasurementsService().SelectLastMeasurementsByPatientId(patientId).Systolic);
            Assert.Equal(101m, new GlucoseMeasurementService().GetLastGlucoseMeasurementByPatientId(patientId).Single().SugarLevelMgDL);
            Assert.Equal(71m, new ScaleMeasurementService().SelectLastScaleMeasurementByPatientId(patientId).WeightKg);
            Assert.Equal(1001, new ASMeasurementService().SelectLastASMeasurementByPatientID(patientId).TotalStepsWalked);
            Assert.Equal(401, new SleepMeasurementsService().SelectLastSleepMeasurementByPatientID(patientId).TotalSleep);
            Assert.Equal(96, new PulseOximeterService().SelectLastPOMeasurementsByPatientId(patientId).SPO2AvgVal);
            Assert.Equal(61, new PulseService().SelectLastPUMeasurementsByPatientId(patientId).PulseAverage);
            Assert.Equal(37.5m, new TemperatureService().SelectLastTemperatureMeasurementByPatientId(patientId).Celsius);
        }

        [Fact]
        public void DashboardOfAPatientWithoutReadingsIsEmpty()
        {
            int patientId = CreatePatient("Anna", "Berg");
            Assert.Null(new MeasurementsService().SelectLastMeasurementsByPatientId(patientId));
            Assert.Empty(new GlucoseMeasurementService().GetLastGlucoseMeasurementByPatientId(patientId));
            Assert.Null(new ScaleMeasurementService().SelectLastScaleMeasurementByPatientId(patientId));
            Assert.Null(new TemperatureService().SelectLastTemperatureMeasurementByPatientId(patientId));
        }
    }

    /// <summary>
    /// Manual readings saved through the services as the add dialogs save them.
    /// </summary>
    internal static class ClientReadings
    {
        private static int counter;

        internal static string Source(Enums.TablePrefix tablePrefix)
        {
            return GeneralMethods.GenerateSource(Enums.SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, tablePrefix.ToString(), ++counter);
        }

        internal static string BloodPressure(int patientId, DateTime time, int systolic)
        {
            return new MeasurementsService().InsertMeasurementsSingle(new Measurements
            {
                PatientId = patientId, MeasurementDate = time.Date, MeasurementTime = new DateTime().Add(time.TimeOfDay), Systolic = systolic, Diastolic = 80, Pulse = 70,
                Comment = string.Empty, HeartRhythmDisturbance = false, RestIndicator = true, StressLevel = 0, IsAddedManually = true, RevisionCount = 1, Source = Source(Enums.TablePrefix.MEA),
                DeviceClassDurationSettingId = HelperMethods.GetDeviceClassDurationSettingId(new DateTime().Add(time.TimeOfDay), (int)Enums.DeviceClassName.BloodPressureMonitor, patientId),
                MeasurementMedicationRefToInsert = new List<MeasurementMedicationRef>()
            }, true);
        }

        internal static string Glucose(int patientId, DateTime time, decimal mgdl = 100m)
        {
            return new GlucoseMeasurementService().InsertManualGlucoseMeasurement(new GlucoseMeasurement
            {
                PatientId = patientId, MeasurementDate = time.Date, MeasurementTime = new DateTime().Add(time.TimeOfDay), SugarLevelMgDL = mgdl, SugarLevelMMOLL = GeneralMethods.ConvertMGDLtoMMOL(mgdl),
                Comment = string.Empty, Unit = Enums.GlucoseUnit.mg_dL.ToString(), IsAddedManually = true, RevisionCount = 1, Source = Source(Enums.TablePrefix.GLM), MeasurementMedicationRefToInsert = new List<MeasurementMedicationRef>(),
                DeviceClassDurationSettingId = GeneralDeclaration.DurationSettingsForCurrentUser.First(d => d.Duration == Enums.SettingsGlucoseTimeBlocks.Breakfast.ToString()).DeviceClassDurationSettingID
            });
        }

        internal static string Scale(int patientId, DateTime time, decimal kg)
        {
            return new ScaleMeasurementService().InsertManualScaleMeasurement(new ScaleMeasurement
            {
                PatientId = patientId, MeasurementDate = time.Date, MeasurementTime = new DateTime().Add(time.TimeOfDay), WeightKg = kg, WeightPound = Math.Round(kg * 2.20462m, 1),
                Comment = string.Empty, IsAddedManually = true, RevisionCount = 1, Source = Source(Enums.TablePrefix.SCM),
                MeasurementMedicationRefToInsert = new List<MeasurementMedicationRef>()
            });
        }

        internal static string Activity(int patientId, DateTime time, int steps)
        {
            return new ASMeasurementService().InsertManualASMeasurement(new ASMeasurementDetails
            {
                PatientID = patientId, MeasurementDate = time.Date, MeasurementTime = new DateTime().Add(time.TimeOfDay), NormalDuration = 30, IntensiveDuration = 0, StepWalked = steps, StepRun = 0,
                Comment = string.Empty, IsAddedManually = true, RevisionCount = 1, Source = Source(Enums.TablePrefix.ASD),
                MeasurementMedicationRefToInsert = new List<MeasurementMedicationRef>()
            });
        }

        internal static string Sleep(int patientId, DateTime day, int minutes)
        {
            return new SleepMeasurementsService().InsertMeasurementsSingle(new SleepMaster
            {
                PatientId = patientId, Date = day, TotalSleep = minutes, DeepSleep = 100, LightSleep = minutes - 100, Awake = 0,
                Comment = string.Empty, IsAddedManually = true, Source = Source(Enums.TablePrefix.SLM),
                MeasurementMedicationRefToInsert = new List<MeasurementMedicationRef>()
            });
        }

        internal static string PulseOximeter(int patientId, DateTime start, int spo2)
        {
            return new PulseOximeterService().InsertPulseOximeterManual(new PulseOximeter
            {
                PatientId = patientId, StartDate = start.Date, StartTime = start, EndDate = start.Date, EndTime = start.AddMinutes(10), Duration = 600,
                SPO2AvgVal = spo2, SPO2MinVal = spo2, SPO2MaxVal = spo2, PulseAvgVal = 70, PulseMinVal = 70, PulseMaxVal = 70,
                Comment = string.Empty, IsAddedManually = true, CreatedDate = DateTime.Now, IsNewRecord = true, Source = Source(Enums.TablePrefix.POM),
                MeasurementMedicationRefToInsert = new List<MeasurementMedicationRef>()
            });
        }

        internal static string Pulse(int patientId, DateTime start, int average)
        {
            return new PulseService().InsertPulseManual(new PulseMeasurements
            {
                PatientId = patientId, MeasurementDate = start.Date, StartTime = start, EndTime = start.AddMinutes(10), Duration = 600,
                PulseAverage = average, PulseMin = average, PulseMax = average, RestingHeartRate = average,
                Comment = string.Empty, IsAddedManually = true, CreatedDate = DateTime.Now, IsNewRecord = true, Source = Source(Enums.TablePrefix.PUM),
                MeasurementMedicationRefToInsert = new List<MeasurementMedicationRef>()
            });
        }

        internal static string Temperature(int patientId, DateTime time, decimal celsius = 36.5m)
        {
            return new TemperatureService().InsertTemperatureMeasurementSingle(new TemperatureMeasurement
            {
                PatientId = patientId, MeasurementDate = time.Date, MeasurementTime = time, Celsius = celsius, Fahrenheit = celsius * 9 / 5 + 32,
                Comment = string.Empty, IsAddedManually = true, IsNewRecord = true, Source = Source(Enums.TablePrefix.TEM),
                MeasurementMedicationRefToInsert = new List<MeasurementMedicationRef>()
            });
        }
    }
}
