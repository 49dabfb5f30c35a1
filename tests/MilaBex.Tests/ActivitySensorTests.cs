/*
 * Drives ASMeasurementService, DataTransferService and the repository through the client's
 * activity flows. These are manual entries grouped into one master per day, edits that change an
 * entry's steps or move it to another day, the chart rows, a sensor transfer of daily and hourly
 * records, and downloads that change or delete a day. Each test starts from the ClientUserDatabase
 * base constructor with a new user chosen. It then reads state back through Masters and removes
 * rows through Delete. Totals are checked after every step, so later assertions rely on the order
 * of the calls before them.
 */
namespace MilaBex.Tests
{
    /// <summary>
    /// Activity entries as chAddEditASMeasurement saves them, the day masters and their details as
    /// ucASData and ucASDataGrid list and delete them, the day chart (ucActivitySensorBarChart) and a
    /// sensor's transfer (ucHeader, chShowASDataTransfer).
    /// </summary>
    public class ActivitySensorTests : ClientUserDatabase
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so this service and the state it
        /// holds are never shared between tests.
        /// </summary>
        private readonly ASMeasurementService service = new ASMeasurementService();

        /// <summary>
        /// Today minus 29 days through today is thirty days inclusive. Every test here uses days
        /// from three days ago to today, so all of their masters fall inside this window.
        /// </summary>
        private List<ASMeasurements> Masters()
        {
            // Reads GeneralDeclaration.currentSelectedPatientId, which the base constructor's
            // SelectUser set to the user created for this test.
            return service.GetAllMasterChildRecord(GeneralDeclaration.currentSelectedPatientId, DateTime.Today.AddDays(-29), DateTime.Today);
        }

        // ucASData in the detail view: the ticked details with an updated source.
        private int Delete(ASMeasurementDetails detail)
        {
            // Builds a new detail carrying only the two ids, the tick and an UpdatedSource derived
            // from the stored Source, rather than passing the stored detail back.
            var toDelete = new List<ASMeasurementDetails> { new ASMeasurementDetails { ASMeasurementId = detail.ASMeasurementId, ASMeasurementDetailID = detail.ASMeasurementDetailID, CheckAll = true, UpdatedSource = UpdatedSource(detail.Source) } };
            // Each call removes one row, and the tests expect the result 1 for it.
            return service.DeleteSelectedASMeausrements(toDelete, true);
        }

        [Fact]
        public void EntryMakesTheDaysMasterAndAnEditMovesItToAnotherDay()
        {
            // Two days ago keeps both this day and the next one inside the window Masters reads.
            DateTime day = DateTime.Today.AddDays(-2);
            // An 8 o'clock entry with 3000 walked and 500 run steps, and 30 normal and 10
            // intensive minutes; "1" is the success answer.
            Assert.Equal("1", AddActivity(day, 8, 3000, 500, 30, 10));
            // A second entry at the same date and hour is refused even with other values, and it
            // changes nothing: the totals below still come from the first entry only.
            Assert.Equal("Duplicate record found.", AddActivity(day, 8, 1000, 0, 10, 0));

            ASMeasurements master = Masters().Single();
            Assert.Equal(day, master.MeasurementDate);
            // Walked plus run: 3000 + 500 = 3500.
            Assert.Equal(3500, master.TotalSteps);
            // Durations are stored in seconds: 30 × 60 + 10 × 60 = 2400.
            Assert.Equal(2400, master.TotalDuration);
            // Only one detail exists, which confirms the refused duplicate left no row.
            ASMeasurementDetails entry = service.getDetails(master.ASMeasurementId).Single();
            Assert.True(entry.IsAddedManually);

            // chAddEditASMeasurement.GetValuesToSave in edit mode: first the steps, then the day.
            Func<DateTime, int, ASMeasurementDetails> edited = (date, walked) => new ASMeasurementDetails
            {
                ASMeasurementId = entry.ASMeasurementId, ASMeasurementDetailID = entry.ASMeasurementDetailID,
                MeasurementDate = date, MeasurementTime = new DateTime().Date.AddHours(8), NormalDuration = 1800, IntensiveDuration = 600,
                StepWalked = walked, StepRun = 500, Comment = "", PatientID = GeneralDeclaration.currentSelectedPatientId, IncludeInGraph = true,
                RevisionCount = entry.RevisionCount + 1, Source = entry.Source, IsAddedManually = true,
                UpdatedSource = UpdatedSource(entry.Source)
            };
            // With false the day stays the same. The total becomes 4000 + 500 = 4500, replacing
            // the entry's old 3500 rather than adding to it.
            Assert.Equal("1", service.UpdateManualASMeasurementDetails(edited(day, 4000), false));
            // Still a single master, now holding the edited entry's steps.
            Assert.Equal(4500, Masters().Single().TotalSteps);
            // With true and the date one day later, the entry moves. There is still exactly one
            // master, now on the new day and carrying the same 4500.
            Assert.Equal("1", service.UpdateManualASMeasurementDetails(edited(day.AddDays(1), 4000), true));
            master = Masters().Single();
            Assert.Equal(day.AddDays(1), master.MeasurementDate);
            Assert.Equal(4500, master.TotalSteps);

            // ucASData: deleting the day's only entry drops its master.
            Assert.Equal(1, Delete(service.getDetails(master.ASMeasurementId).Single()));
            // The moved entry was the only one, so no master is left in the window.
            Assert.Empty(Masters());
        }

        [Fact]
        public void DayChartShowsEachDaysStepsDistanceAndCalories()
        {
            DateTime day = DateTime.Today.AddDays(-2);
            // One entry on each of two consecutive days; the second has no run steps and no
            // intensive minutes.
            AddActivity(day, 8, 3000, 500, 30, 10);
            AddActivity(day.AddDays(1), 9, 4000, 0, 40, 0);

            // Seven days ending today, but only days with data produce a row, so two rows come
            // back.
            List<ASChartData> chart = service.GetActivitySensorChartData(GeneralDeclaration.currentSelectedPatientId, DateTime.Today.AddDays(-6), DateTime.Today);
            Assert.Equal(2, chart.Count);
            ASChartData first = chart.Single(c => c.MeasurementDate == day);
            Assert.Equal(3000, first.StepWalked);
            Assert.Equal(500, first.StepRun);
            // 30 normal minutes stored as 1800 seconds.
            Assert.Equal(1800, first.NormalDuration);
            Assert.True(first.IsManually);
            // The chart's calorie figure is the master's DailyKKcal multiplied by 1000.
            Assert.Equal(Masters().Single(m => m.MeasurementDate == day).DailyKKcal * 1000, first.DailyCalConsumption);
            // Distance comes from the walked steps only, with the chosen user's walk stride
            // setting.
            Assert.Equal(GeneralMethods.GetDistanceBasedOnStepsWalked(3000, GeneralDeclaration.ASSettingForCurrentUser.StrideWalkCM.Value), first.NormalDistanceKm);
            // A run count entered as 0 reaches the chart as null.
            Assert.Null(chart.Single(c => c.MeasurementDate == day.AddDays(1)).StepRun);
        }

        [Fact]
        public void TransferredDayIsSavedOnceAndDeletingItsHoursRebuildsThenDropsIt()
        {
            // ucHeader.ProcessActivitySensorData for an AS50.
            DateTime day = DateTime.Today.AddDays(-1);
            // DailyKKcal arrives as 215050 with a walk stride of 70 cm; these are the sensor's own
            // day figures.
            var daily = new List<DC.ActivitySensorDailyRecord> { new DC.ActivitySensorDailyRecord { Date = day, DailyKKcal = 215050, FatBurnt = 56.68, WalkStride = 70, RunStride = 100, SmileLevel = 2 } };
            // Three hours, of which hour 8 has every count at zero.
            var hourly = new List<DC.ActivitySensorHourlyRecord>
            {
                new DC.ActivitySensorHourlyRecord { Date = day, hourNo = 7, TotalActivityTime = 50, AreobicActivityTime = 20, StepsWalk = 3000, StepsRun = 1000 },
                new DC.ActivitySensorHourlyRecord { Date = day, hourNo = 8, TotalActivityTime = 0, AreobicActivityTime = 0, StepsWalk = 0, StepsRun = 0 },
                new DC.ActivitySensorHourlyRecord { Date = day, hourNo = 12, TotalActivityTime = 30, AreobicActivityTime = 0, StepsWalk = 2000, StepsRun = 0 }
            };
            // A function rather than a value, so that the repeat transfer below gets a freshly
            // prepared list of its own.
            Func<List<ASMeasurements>> prepare = () => new DataTransferService().PrepareMeasurementsFromRecivedActivitySensorData(daily, hourly, (int)Enums.Devices.AS50);
            ASMeasurements prepared = prepare().Single();
            // The all-zero hour 8 is dropped, leaving hours 7 and 12.
            Assert.Equal(2, prepared.ASMeasurementDetails.Count);
            // 215050 / 100 = 2150.50.
            Assert.Equal(2150.50m, prepared.DailyKKcal);
            // 3000 + 1000 + 2000 = 6000, walked and run together.
            Assert.Equal(6000, prepared.TotalSteps);
            // Distance uses only the walked steps, 3000 + 2000 = 5000, with the 70 cm stride from
            // the sensor record rather than the user's setting.
            Assert.Equal(GeneralMethods.GetDistanceBasedOnStepsWalked(5000, 70), prepared.TotalNormalDistanceKm);

            // chShowASDataTransfer.saveMeasurements.
            prepared.RevisionCount = 1;
            // The master and each kept hour start at revision 1.
            prepared.ASMeasurementDetails.ForEach(d => d.RevisionCount = 1);
            // The result is 2, matching the two kept hours of the one day.
            Assert.Equal(2, service.InsertASMeasurements(new List<ASMeasurements> { prepared }));
            // The same day transferred again is not inserted a second time; the result is 0 and
            // the totals below are unchanged.
            Assert.Equal(0, service.InsertASMeasurements(prepare()));
            ASMeasurements master = Masters().Single();
            Assert.Equal(6000, master.TotalSteps);
            // Sorting by time makes hours[0] the 7 o'clock hour and hours[1] the 12 o'clock hour.
            List<ASMeasurementDetails> hours = service.getDetails(master.ASMeasurementId).OrderBy(d => d.MeasurementTime).ToList();
            Assert.Equal(new int?[] { 3000, 2000 }, hours.Select(d => d.StepWalked));

            // ucASData in the detail view: one hour deleted rebuilds the day from the other, the last drops it.
            Assert.Equal(1, Delete(hours[0]));
            Assert.Equal(2000, Masters().Single().TotalSteps);
            // The last remaining hour goes, and the day's master goes with it.
            Assert.Equal(1, Delete(hours[1]));
            Assert.Empty(Masters());
        }

        [Fact]
        public void DownloadedChangeOfADayKeepsItsGoalUnit()
        {
            // One entry yesterday gives one master for the test to change.
            Assert.Equal("1", AddActivity(DateTime.Today.AddDays(-1), 8, 3000, 500, 30, 10));
            var repository = new MilaBex.Data.ASMeasurementRepository();
            // The repository returns the full stored row, which is then changed as if it came back
            // from another device.
            ASMeasurements fromCloud = repository.SelectASMeasurementsById(Masters().Single().ASMeasurementId);

            // ucUser.SetDownloadRequestObject download: the same day, changed later on another device.
            fromCloud.Goal = 9000;
            fromCloud.GoalUnit = 2;
            // A GlobalTime five minutes after now makes the downloaded master later than the
            // stored one.
            fromCloud.GlobalTime = DateTime.UtcNow.AddMinutes(5);
            // The empty detail list means only the master's own fields arrive.
            service.InsertUpdateAsMeasurements(new List<ASMeasurements> { fromCloud }, new List<ASMeasurementDetails>());
            ASMeasurements stored = repository.SelectASMeasurementsById(fromCloud.ASMeasurementId);
            Assert.Equal(9000, stored.Goal);
            // The stored row takes both the new goal and its unit.
            Assert.Equal(2, stored.GoalUnit);
        }

        [Fact]
        public void DownloadedChangeOfAnOlderDayStaysOnThatDay()
        {
            DateTime day = DateTime.Today.AddDays(-2);
            // Two days with one entry each, so a change to the first can be checked against the
            // second.
            Assert.Equal("1", AddActivity(day, 8, 3000, 500, 30, 10));
            Assert.Equal("1", AddActivity(day.AddDays(1), 9, 4000, 0, 40, 0));
            var repository = new MilaBex.Data.ASMeasurementRepository();
            ASMeasurements fromCloud = repository.SelectASMeasurementsById(Masters().Single(m => m.MeasurementDate == day).ASMeasurementId);
            // The day's single detail, read back in full through the repository.
            ASMeasurementDetails hour = repository.SelectASMeasurementsDetailsById(service.getDetails(fromCloud.ASMeasurementId).Single().ASMeasurementDetailID);

            // ucUser.SetDownloadRequestObject download: the older day's entry got more steps on another device.
            fromCloud.GlobalTime = hour.GlobalTime = DateTime.UtcNow.AddMinutes(5);
            hour.StepWalked = 5000;
            // Points the detail at the existing master of the same day.
            hour.ASMeasurementOldId = fromCloud.ASMeasurementId;
            service.InsertUpdateAsMeasurements(new List<ASMeasurements> { fromCloud }, new List<ASMeasurementDetails> { hour });
            // The downloaded detail now holds 5000 walked plus the stored 500 run, giving 5500.
            Assert.Equal(5500, Masters().Single(m => m.MeasurementDate == day).TotalSteps);
            // The following day keeps its own 4000 and takes nothing from the change.
            Assert.Equal(4000, Masters().Single(m => m.MeasurementDate == day.AddDays(1)).TotalSteps);
        }

        [Fact]
        public void DownloadedDeletionOfADaysOnlyEntryDropsThatDay()
        {
            Assert.Equal("1", AddActivity(DateTime.Today.AddDays(-1), 8, 3000, 500, 30, 10));
            var repository = new MilaBex.Data.ASMeasurementRepository();
            ASMeasurements fromCloud = repository.SelectASMeasurementsById(Masters().Single().ASMeasurementId);
            ASMeasurementDetails hour = repository.SelectASMeasurementsDetailsById(service.getDetails(fromCloud.ASMeasurementId).Single().ASMeasurementDetailID);

            // ucUser.SetDownloadRequestObject download: the day's only entry was deleted on another device.
            hour.GlobalTime = DateTime.UtcNow.AddMinutes(5);
            // The download marks the day's only detail as deleted.
            hour.IsDeleted = true;
            hour.ASMeasurementOldId = fromCloud.ASMeasurementId;
            service.InsertUpdateAsMeasurements(new List<ASMeasurements> { fromCloud }, new List<ASMeasurementDetails> { hour });
            // The master is still found by id but is flagged deleted, rather than being gone.
            Assert.True(repository.SelectASMeasurementsById(fromCloud.ASMeasurementId).IsDeleted);
        }

        [Fact]
        public void MovingEntriesToOtherDaysRaisesTheRevisionOfEachDayTouched()
        {
            // Three days ago, so that day plus two is yesterday and still inside Masters' window.
            DateTime day = DateTime.Today.AddDays(-3);
            Assert.Equal("1", AddActivity(day, 8, 3000, 500, 30, 10));
            // A 9 o'clock entry on the same day gives that master two details.
            Assert.Equal("1", AddActivity(day, 9, 1000, 0, 10, 0));
            Assert.Equal("1", AddActivity(day.AddDays(1), 10, 4000, 0, 40, 0));
            // Revisions keyed by date; each day has exactly one master, so the dates are unique
            // keys.
            Dictionary<DateTime, int> before = Masters().ToDictionary(m => m.MeasurementDate, m => m.RevisionCount);

            // chAddEditASMeasurement in edit mode: the 8 o'clock entry to the next day, then the other one to a day with no entry.
            Func<int, DateTime, string> move = (walked, date) =>
            {
                // Finds the entry on the original day by its walked steps, since 3000 and 1000
                // tell the two entries apart.
                ASMeasurementDetails entry = service.getDetails(Masters().Single(m => m.MeasurementDate == day).ASMeasurementId).Single(d => d.StepWalked == walked);
                entry.PatientID = GeneralDeclaration.currentSelectedPatientId;
                entry.MeasurementDate = date;
                entry.UpdatedSource = UpdatedSource(entry.Source);
                // The fetched detail itself, with its date changed, is saved, and true marks the
                // date change.
                return service.UpdateManualASMeasurementDetails(entry, true);
            };
            Assert.Equal("1", move(3000, day.AddDays(1)));
            // The day the entry left gains one revision.
            Assert.Equal(before[day] + 1, Masters().Single(m => m.MeasurementDate == day).RevisionCount);
            // The day the entry joined also gains one revision.
            Assert.Equal(before[day.AddDays(1)] + 1, Masters().Single(m => m.MeasurementDate == day.AddDays(1)).RevisionCount);
            // Moves the remaining entry of the original day to day plus two, where no master
            // exists yet.
            Assert.Equal("1", move(1000, day.AddDays(2)));
            // That newly created master starts at revision 1.
            Assert.Equal(1, Masters().Single(m => m.MeasurementDate == day.AddDays(2)).RevisionCount);
        }

        [Fact]
        public void TransferredDayWithoutHoursKeepsTheStoredTotals()
        {
            DateTime day = DateTime.Today.AddDays(-1);
            // The stored day has 3000 walked and 500 run steps.
            Assert.Equal("1", AddActivity(day, 8, 3000, 500, 30, 10));

            // chShowASDataTransfer.saveMeasurements: the sensor's record of that day brings no hours of its own.
            var fromSensor = new ASMeasurements { PatientID = GeneralDeclaration.currentSelectedPatientId, MeasurementDate = day, StrideWalkCm = 70, StrideRunCm = 100, DeviceId = (int)Enums.Devices.AS50, RevisionCount = 1 };
            // Its result is not checked; only the stored master below matters.
            service.InsertASMeasurements(new List<ASMeasurements> { fromSensor });
            ASMeasurements master = Masters().Single();
            // The stored 3500 survives, because the transfer brings no hours to rebuild it from.
            Assert.Equal(3500, master.TotalSteps);
            // The distance is recomputed from the stored 3000 walked steps with the sensor's 70 cm
            // stride.
            Assert.Equal(GeneralMethods.GetDistanceBasedOnStepsWalked(3000, 70), master.TotalNormalDistanceKm);
        }
    }
}
