/*
 * Tests the pulse oximeter and pulse services on the database that ClientUserDatabase provides.
 * Readings are added through shared helpers and read back through the two 30-day list helpers.
 * Each test then checks the service's return strings and the stored fields after adding, editing,
 * charting or deleting. Every edit copies the id, device, source and revision from the stored row
 * and builds UpdatedSource from that source before calling the update. Every delete sends only the
 * id and UpdatedSource. One test switches the thread culture to German and restores it in a
 * finally block.
 */
namespace MilaBex.Tests
{
    /// <summary>
    /// Pulse oximeter readings as chPulseOximeterEditData saves them and pulse readings as chAddEditPulse
    /// saves them; their grids list them and their pages delete the ticked rows.
    /// </summary>
    public class PulseOximeterAndPulseTests : ClientUserDatabase
    {
        /// <summary>
        /// One instance of each service per test object, shared by the helpers below and by every
        /// test.
        /// </summary>
        private readonly PulseOximeterService oximeterService = new PulseOximeterService();
        private readonly PulseService pulseService = new PulseService();

        /// <summary>
        /// Lists the selected patient's oximeter readings from 29 days ago through today, 30
        /// calendar days in all. A null result becomes an empty list, so Single and Empty in the
        /// tests fail on the count rather than on a null.
        /// </summary>
        private List<PulseOximeter> OximeterReadings()
        {
            return oximeterService.SelectMeasurementsByPatientIdWithDateRange(GeneralDeclaration.currentSelectedPatientId, DateTime.Today.AddDays(-29), DateTime.Today) ?? new List<PulseOximeter>();
        }

        /// <summary>
        /// Same 30-day window and null-to-empty rule as OximeterReadings, for pulse readings.
        /// </summary>
        private List<PulseMeasurements> PulseReadings()
        {
            return pulseService.SelectMeasurementsByPatientIdWithDateRange(GeneralDeclaration.currentSelectedPatientId, DateTime.Today.AddDays(-29), DateTime.Today) ?? new List<PulseMeasurements>();
        }

        [Fact]
        public void PulseOximeterReadingIsAddedEditedListedAndDeleted()
        {
            DateTime day = DateTime.Today.AddDays(-1);
            Assert.Equal("1", AddOximeterReading(day, new TimeSpan(22, 0, 0), new TimeSpan(23, 30, 0), 96, 62));
            PulseOximeter measure = OximeterReadings().Single();
            // The expected Duration of 90 is the minutes from 22:00 to 23:30, and a newly added
            // reading starts at Revision 1.
            Assert.Equal(new object[] { day, day.AddHours(22), day.AddHours(23.5), 90, 96, 62, 1 }, new object[] { measure.StartDate, measure.StartTime, measure.EndTime, measure.Duration, measure.SPO2AvgVal, measure.PulseAvgVal, measure.Revision });

            // chPulseOximeterEditData in edit mode: the average oxygen is corrected and a comment added.
            measure.IsAddMode = false;
            // A fresh reading built as the edit dialog would build it; the lines below copy the
            // stored row's identity onto it, so the update targets that row.
            PulseOximeter measurement = OximeterReading(day, new TimeSpan(22, 0, 0), new TimeSpan(23, 30, 0), 95, 62);
            measurement.SPO2MaxVal = 98;
            measurement.Comment = "after a cold";
            measurement.IsAddedManually = measure.IsAddedManually;
            measurement.POMeasurementId = measure.POMeasurementId;
            // Revision is raised by one here, and the assertion below expects the stored row to
            // read 2, with CreatedDate unchanged from the first save.
            measurement.Revision = measure.Revision + 1;
            measurement.DeviceId = measure.DeviceId;
            measurement.Source = measure.Source;
            measurement.UpdatedSource = UpdatedSource(measurement.Source);
            Assert.Equal("1", oximeterService.UpdatePOMeasurementsManual(measurement));
            PulseOximeter edited = OximeterReadings().Single();
            Assert.Equal(new object[] { 95, 93, 98, "after a cold", 2, measure.CreatedDate }, new object[] { edited.SPO2AvgVal, edited.SPO2MinVal, edited.SPO2MaxVal, edited.Comment, edited.Revision, edited.CreatedDate });

            // ucPulseOximeterData deletes the ticked rows and reports how many went.
            var ticked = new PulseOximeter { POMeasurementId = edited.POMeasurementId, UpdatedSource = UpdatedSource(edited.Source) };
            // The delete returns a count, which ToString turns into "1" for one ticked row.
            Assert.Equal("1", oximeterService.DeleteSelectedPOMeasurements(new List<PulseOximeter> { ticked }).ToString());
            Assert.Empty(OximeterReadings());
        }

        [Fact]
        public void OverlappingPulseOximeterReadingWithTheSameAveragesIsADuplicate()
        {
            DateTime day = DateTime.Today.AddDays(-2);
            AddOximeterReading(day, new TimeSpan(8, 0, 0), new TimeSpan(8, 30, 0), 97, 70);
            // 08:15–08:45 overlaps the stored 08:00–08:30, and the averages are again 97 and 70,
            // so the insert is refused.
            Assert.Equal("Duplicate record found.", AddOximeterReading(day, new TimeSpan(8, 15, 0), new TimeSpan(8, 45, 0), 97, 70));
            // The same overlapping times with an oxygen average of 95 instead of 97 are accepted,
            // which is why two readings remain.
            Assert.Equal("1", AddOximeterReading(day, new TimeSpan(8, 15, 0), new TimeSpan(8, 45, 0), 95, 70));
            Assert.Equal(2, OximeterReadings().Count);
        }

        [Fact]
        public void PulseOximeterReadingWithoutAMedicationListIsSaved()
        {
            PulseOximeter measurement = OximeterReading(DateTime.Today.AddDays(-1), new TimeSpan(9, 0, 0), new TimeSpan(9, 20, 0), 96, 68);
            measurement.Source = Source(Enums.TablePrefix.POM, Enums.MedicationTableList.POMeasurements);
            // A null medication list must not stop the insert; the reading is still stored with
            // its average of 96.
            measurement.MeasurementMedicationRefToInsert = null;
            Assert.Equal("1", oximeterService.InsertPulseOximeterManual(measurement, true));
            Assert.Equal(96, OximeterReadings().Single().SPO2AvgVal);
        }

        [Fact]
        public void CloudOximeterReadingReplacesAnOlderLocalCopyAndOneOfAnotherDayIsAdded()
        {
            // ucUser.SynchronizationProcess: readings uploaded from another PC under their own sources.
            DateTime day = DateTime.Today.AddDays(-2);
            Assert.Equal("1", AddOximeterReading(day, new TimeSpan(8, 0, 0), new TimeSpan(8, 30, 0), 97, 70));
            // Builds a reading that matches the local 08:00–08:30 reading in times and averages.
            // It carries its own source and a GlobalTime one minute ahead of now.
            Func<DateTime, string, PulseOximeter> fromCloud = (date, source) =>
            {
                PulseOximeter reading = OximeterReading(date, new TimeSpan(8, 0, 0), new TimeSpan(8, 30, 0), 97, 70);
                reading.CreatedDate = DateTime.Now;
                reading.GlobalTime = DateTime.UtcNow.AddMinutes(1);
                reading.Source = source;
                return reading;
            };
            // One result of 1 is expected for each cloud reading: the first has the same day as
            // the local reading, the second falls on the next day.
            Assert.Equal(new[] { 1, 1 }, oximeterService.InsertUpdateSyncResponceforpo(new List<PulseOximeter> { fromCloud(day, "IO314ABCDEFPOM000001"), fromCloud(day.AddDays(1), "IO314ABCDEFPOM000002") }));
            // Only the two cloud sources remain, so the local reading of that day gave way to the
            // cloud copy instead of standing beside it.
            Assert.Equal(new[] { "IO314ABCDEFPOM000001", "IO314ABCDEFPOM000002" }, OximeterReadings().Select(m => m.Source));
        }

        [Fact]
        public void PulseOximeterReadingKeepsItsDayOnADayFirstMachine()
        {
            // App.OnStartup on a German machine: dates are written and read day first.
            var started = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Both the thread culture and GeneralDeclaration.UserMachineCultureInfo are set to
            // German, so day-first formatting applies on both paths.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            GeneralDeclaration.UserMachineCultureInfo = new System.Globalization.CultureInfo("de-DE");
            try
            {
                // Day 11 and month 12 are both valid months. If the date were read month-first it
                // would become 12 November, and the assertions below would catch the shift.
                DateTime day = new DateTime(2026, 12, 11);
                Assert.Equal("1", AddOximeterReading(day, new TimeSpan(8, 10, 0), new TimeSpan(8, 40, 0), 96, 70));
                PulseOximeter measure = OximeterReadings().Single();
                // 490 and 520 minutes after midnight are 08:10 and 08:40, the times given when
                // adding.
                Assert.Equal(new[] { day.AddMinutes(490), day.AddMinutes(520) }, new[] { measure.StartTime, measure.EndTime });
                // The duplicate check must also match the stored row under German formatting.
                Assert.Equal("Duplicate record found.", AddOximeterReading(day, new TimeSpan(8, 10, 0), new TimeSpan(8, 40, 0), 96, 70));

                measure.Comment = "after a walk";
                measure.UpdatedSource = UpdatedSource(measure.Source);
                Assert.Equal("1", oximeterService.UpdatePOMeasurementsManual(measure));
                // After the update, the start time must still be on the same day and at 08:10.
                Assert.Equal(day.AddMinutes(490), OximeterReadings().Single().StartTime);
            }
            finally
            {
                // Restores the culture saved before the test, so later tests run under it again.
                System.Threading.Thread.CurrentThread.CurrentCulture = started;
            }
        }

        [Fact]
        public void ChartsAverageTheTickedReadingsOfADayAndLeaveOutRestingRates()
        {
            DateTime day = DateTime.Today.AddDays(-1);
            AddOximeterReading(day, new TimeSpan(8, 0, 0), new TimeSpan(8, 30, 0), 96, 72);
            // This evening reading is added with false. The chart day below still averages 96 and
            // 72, the values of the morning reading alone.
            AddOximeterReading(day, new TimeSpan(20, 0, 0), new TimeSpan(20, 30, 0), 92, 80, false);
            PulseOximeter oximeterDay = Assert.Single(oximeterService.SelectPOMeasurementsByPatientIdAndFiltersForChart(SelectedPatientId, day, day));
            Assert.Equal(new[] { 96, 72 }, new[] { oximeterDay.SPO2AvgVal, oximeterDay.PulseAvgVal });

            // A resting rate (type 2) has no min, average or max.
            AddPulseReading(day, new TimeSpan(7, 0, 0), new TimeSpan(7, 40, 0), 88);
            // Added with false like the evening oximeter reading, so its 120 does not count in the
            // chart day.
            AddPulseReading(day, new TimeSpan(19, 0, 0), new TimeSpan(19, 30, 0), 120, 1, false);
            // Type 2 is the resting rate, which the chart leaves out.
            AddPulseReading(day, new TimeSpan(6, 0, 0), new TimeSpan(6, 5, 0), 58, 2);
            PulseMeasurements pulseDay = Assert.Single(pulseService.SelectPUMeasurementsByPatientIdAndFiltersForChart(SelectedPatientId, day, day));
            // The chart's min, average and max are 78, 88 and 103, the same values stored for the
            // 88 reading in PulseReadingIsAddedEditedListedAndDeleted. So only the morning type 1
            // reading counts.
            Assert.Equal(new[] { 78, 88, 103 }, new[] { pulseDay.PulseMin, pulseDay.PulseAverage, pulseDay.PulseMax });
        }

        [Fact]
        public void ChartDaysCarryOnlyTheCommentsOfTheirOwnDay()
        {
            DateTime day = DateTime.Today.AddDays(-2);
            // Two consecutive days, each with its own comment, written to both an oximeter reading
            // and a pulse reading.
            foreach (var dayAndComment in new[] { Tuple.Create(day, "slept badly"), Tuple.Create(day.AddDays(1), "after a walk") })
            {
                PulseOximeter oximeter = OximeterReading(dayAndComment.Item1, new TimeSpan(8, 0, 0), new TimeSpan(8, 30, 0), 96, 72);
                oximeter.Comment = dayAndComment.Item2;
                oximeter.Source = Source(Enums.TablePrefix.POM, Enums.MedicationTableList.POMeasurements);
                Assert.Equal("1", oximeterService.InsertPulseOximeterManual(oximeter, true));
                PulseMeasurements pulse = PulseReading(dayAndComment.Item1, new TimeSpan(7, 0, 0), new TimeSpan(7, 40, 0), 88);
                pulse.Comment = dayAndComment.Item2;
                pulse.Source = Source(Enums.TablePrefix.PUM, Enums.MedicationTableList.PulseMeasurements);
                Assert.Equal("1", pulseService.InsertPulseManual(pulse, true));
            }
            // Each chart day's comment ends with Environment.NewLine, and neither day carries the
            // other day's comment.
            var expected = new[] { "slept badly" + Environment.NewLine, "after a walk" + Environment.NewLine };
            Assert.Equal(expected, oximeterService.SelectPOMeasurementsByPatientIdAndFiltersForChart(SelectedPatientId, day, day.AddDays(1)).Select(m => m.Comment));
            Assert.Equal(expected, pulseService.SelectPUMeasurementsByPatientIdAndFiltersForChart(SelectedPatientId, day, day.AddDays(1)).Select(m => m.Comment));
        }

        [Fact]
        public void PulseReadingIsAddedEditedListedAndDeleted()
        {
            DateTime day = DateTime.Today.AddDays(-1);
            Assert.Equal("1", AddPulseReading(day, new TimeSpan(7, 0, 0), new TimeSpan(7, 40, 0), 88));
            PulseMeasurements measure = PulseReadings().Single();
            // Duration 40 is 07:00 to 07:40, and EndTime is 460 minutes after midnight, which is
            // 07:40. The first reading is Type 1, Revision 1.
            Assert.Equal(new object[] { day, day.AddHours(7), day.AddMinutes(460), 40, 78, 103, 88, 1, 1 }, new object[] { measure.MeasurementDate, measure.StartTime, measure.EndTime, measure.Duration, measure.PulseMin, measure.PulseMax, measure.PulseAverage, measure.Type, measure.Revision });

            // chAddEditPulse in edit mode: the reading is moved to the evening with a new average.
            measure.IsAddMode = false;
            // The new times move the reading to 19:00–19:30, so the stored Duration is expected to
            // become 30.
            PulseMeasurements measurement = PulseReading(day, new TimeSpan(19, 0, 0), new TimeSpan(19, 30, 0), 92);
            measurement.PulseMin = 70;
            measurement.PulseMax = 110;
            measurement.Comment = "cycling";
            measurement.IsAddedManually = measure.IsAddedManually;
            measurement.PulseMeasurementID = measure.PulseMeasurementID;
            measurement.Revision = measure.Revision + 1;
            measurement.DeviceId = measure.DeviceId;
            measurement.Source = measure.Source;
            measurement.UpdatedSource = UpdatedSource(measurement.Source);
            Assert.Equal("1", pulseService.UpdatePUMeasurementsManual(measurement));
            PulseMeasurements edited = PulseReadings().Single();
            // StartTime, Duration, average, comment and the raised revision of 2 must all come
            // back from the stored row.
            Assert.Equal(new object[] { day.AddHours(19), 30, 92, "cycling", 2 }, new object[] { edited.StartTime, edited.Duration, edited.PulseAverage, edited.Comment, edited.Revision });

            // ucPulseData deletes the ticked rows and reports how many went.
            var ticked = new PulseMeasurements { PulseMeasurementID = edited.PulseMeasurementID, UpdatedSource = UpdatedSource(edited.Source) };
            // The delete count, turned into "1", must match the single ticked row.
            Assert.Equal("1", pulseService.DeleteSelectedPUMeasurements(new List<PulseMeasurements> { ticked }).ToString());
            Assert.Empty(PulseReadings());
        }

        [Fact]
        public void OverlappingPulseReadingIsADuplicate()
        {
            DateTime day = DateTime.Today.AddDays(-3);
            AddPulseReading(day, new TimeSpan(9, 0, 0), new TimeSpan(9, 30, 0), 80);
            // 09:20–09:50 overlaps 09:00–09:30 and the average of 80 is the same, so the insert is
            // refused and one reading remains.
            Assert.Equal("Duplicate record found.", AddPulseReading(day, new TimeSpan(9, 20, 0), new TimeSpan(9, 50, 0), 80));
            Assert.Single(PulseReadings());
        }
    }
}
