/*
 * Adds readings of several kinds for SelectedPatientId through the base class's helpers and the
 * services, then reads them back the way the diary and the dashboard do. The diary test
 * round-trips its filter as JSON through DiaryService, so a saved change to the filter alters
 * which dates and readings come back. The dashboard tests ask each service for its last reading
 * and expect the newer of two days, or null and empty results when there are no readings.
 */
using Newtonsoft.Json;

namespace MilaBex.Tests
{
    /// <summary>
    /// The diary (DiaryDataView) and the dashboard's last readings (ucDashBoard).
    /// </summary>
    public class DiaryAndDashboardTests : ClientUserDatabase
    {
        [Fact]
        public void DiaryListsTheDaysNewestFirstAndHonoursTheSavedFilter()
        {
            // Blood pressure is the only reading three days back, while yesterday also has glucose
            // and today a temperature, so unticking blood pressure later removes one whole day.
            DateTime today = DateTime.Today;
            Assert.Equal("1", AddBloodPressure(today.AddDays(-3).AddHours(8), 120));
            Assert.Equal("1", AddInMgDl(today.AddDays(-1), TimeSpan.FromHours(7), 100m));
            Assert.Equal("1", AddBloodPressure(today.AddDays(-1).AddHours(9), 130));
            Assert.Equal("1", AddInFahrenheit(today, TimeSpan.FromHours(6), 97.7m));

            // DiaryDataView.LoadComponents: the filter saved with the patient, read back from its JSON.
            var diaryService = new DiaryService();
            DiaryFilterJsonData saved = diaryService.GetDiaryFilterJsonData(SelectedPatientId);
            DiaryFilter filter = JsonConvert.DeserializeObject<DiaryFilter>(saved.FilterData);
            List<DateTime> dates = diaryService.GetAllMeasurementDate(SelectedPatientId, filter);
            // Dates come newest first; Distinct is applied before comparing, as yesterday has two
            // readings.
            Assert.Equal(new[] { today, today.AddDays(-1), today.AddDays(-3) }, dates.Select(d => d.Date).Distinct());
            // GetDiaryData takes the newest and the oldest date as its range, in that order, and
            // returns one entry per day.
            List<DiaryData> days = diaryService.GetDiaryData(SelectedPatientId, dates.First(), dates.Last(), filter);
            Assert.Equal(new[] { today, today.AddDays(-1), today.AddDays(-3) }, days.Select(d => d.MeasurementDate.Date));
            // days[1] is yesterday, with its glucose and blood pressure readings, while days[0] is
            // today, with only the temperature.
            Assert.Equal(2, days[1].DayWiseData.Count);
            Assert.Contains(days[1].DayWiseData, o => o is GlucoseMeasurement);
            Assert.IsType<TemperatureMeasurement>(Assert.Single(days[0].DayWiseData));

            // DiaryDataView_Unloaded saves the check boxes; blood pressure unticked.
            filter.IsBloodPressureChecked = false;
            // The filter is saved both as an object and as JSON, and the check below reads it back
            // from FilterData.
            Assert.Equal("1", diaryService.UpdateDiaryFilterData(new DiaryFilterJsonData { PatientId = SelectedPatientId, UserFilterData = filter, FilterData = JsonConvert.SerializeObject(filter) }));
            filter = JsonConvert.DeserializeObject<DiaryFilter>(diaryService.GetDiaryFilterJsonData(SelectedPatientId).FilterData);
            Assert.False(filter.IsBloodPressureChecked);
            dates = diaryService.GetAllMeasurementDate(SelectedPatientId, filter);
            // Without blood pressure, the day three days back has nothing left and drops out.
            Assert.Equal(new[] { today, today.AddDays(-1) }, dates.Select(d => d.Date).Distinct());
            days = diaryService.GetDiaryData(SelectedPatientId, dates.First(), dates.Last(), filter);
            // Yesterday keeps only its glucose reading.
            Assert.IsType<GlucoseMeasurement>(Assert.Single(days[1].DayWiseData));
        }

        [Fact]
        public void DashboardShowsTheLastReadingOfEachKind()
        {
            DateTime today = DateTime.Today;
            // Two days are filled, and each value on the later day is one higher, so the last
            // reading of every kind can be recognised.
            foreach (DateTime day in new[] { today.AddDays(-2), today.AddDays(-1) })
            {
                // value is 1 for yesterday and 0 for the day before.
                int value = day == today.AddDays(-1) ? 1 : 0;
                Assert.Equal("1", AddBloodPressure(day.AddHours(8), 120 + value));
                Assert.Equal("1", AddInMgDl(day, TimeSpan.FromHours(7), 100 + value));
                Assert.Equal("1", new ScaleMeasurementService().InsertManualScaleMeasurement(ScaleByHand(day, TimeSpan.FromHours(7), 70 + value, null)));
                Assert.Equal("1", AddActivity(day, 10, 1000 + value, 0, 30, 0));
                Assert.Equal("1", AddSleep(day, 6, 0, 40 + value, 300));
                Assert.Equal("1", AddOximeterReading(day, TimeSpan.FromHours(11), new TimeSpan(11, 10, 0), 95 + value, 70));
                Assert.Equal("1", AddPulseReading(day, TimeSpan.FromHours(12), new TimeSpan(12, 10, 0), 60 + value, 0));
                // 97.7 F is 36.5 C; yesterday's 97.7 + 1.8 = 99.5 F reads back as 37.5 C below.
                Assert.Equal("1", AddInFahrenheit(day, TimeSpan.FromHours(6), 97.7m + value * 1.8m));
            }

            // Each assertion expects yesterday's value, one above the day before's.
            Assert.Equal(121, new MeasurementsService().SelectLastMeasurementsByPatientId(SelectedPatientId).Systolic);
            Assert.Equal(101m, new GlucoseMeasurementService().GetLastGlucoseMeasurementByPatientId(SelectedPatientId).Single().SugarLevelMgDL);
            Assert.Equal(71m, new ScaleMeasurementService().SelectLastScaleMeasurementByPatientId(SelectedPatientId).WeightKg);
            Assert.Equal(1001, new ASMeasurementService().SelectLastASMeasurementByPatientID(SelectedPatientId).TotalStepsWalked);
            Assert.Equal(401, new SleepMeasurementsService().SelectLastSleepMeasurementByPatientID(SelectedPatientId).TotalSleep);
            Assert.Equal(96, new PulseOximeterService().SelectLastPOMeasurementsByPatientId(SelectedPatientId).SPO2AvgVal);
            Assert.Equal(61, new PulseService().SelectLastPUMeasurementsByPatientId(SelectedPatientId).PulseAverage);
            // Temperature is read in Celsius, though it was entered in Fahrenheit.
            Assert.Equal(37.5m, new TemperatureService().SelectLastTemperatureMeasurementByPatientId(SelectedPatientId).Celsius);
        }

        [Fact]
        public void DashboardOfAPatientWithoutReadingsIsEmpty()
        {
            // With no readings, the lookups that return one reading give null, while the glucose
            // lookup gives an empty list.
            Assert.Null(new MeasurementsService().SelectLastMeasurementsByPatientId(SelectedPatientId));
            Assert.Empty(new GlucoseMeasurementService().GetLastGlucoseMeasurementByPatientId(SelectedPatientId));
            Assert.Null(new ScaleMeasurementService().SelectLastScaleMeasurementByPatientId(SelectedPatientId));
            Assert.Null(new TemperatureService().SelectLastTemperatureMeasurementByPatientId(SelectedPatientId));
        }
    }
}
