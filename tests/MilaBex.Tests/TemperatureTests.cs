/*
 * Runs temperature readings through TemperatureService and checks them through List, which reads
 * back the current patient's rows. The first test switches the user to Fahrenheit, then adds,
 * edits and deletes one reading, checking the stored Celsius value and the shown text at each
 * step. Other tests cover a save with no medication list, rejecting an exact duplicate, comments
 * on averaged daily points, and a cloud sync whose older unit setting must leave the newer local
 * one in place.
 */
namespace MilaBex.Tests
{
    /// <summary>
    /// Temperature readings as chAddEditTemperatureMeasurement saves them in the unit chosen on
    /// ucTemperatureSetting, listed by ucTemperatureDataGrid and deleted by ucTemperatureData.
    /// </summary>
    public class TemperatureTests : ClientUserDatabase
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own service.
        /// </summary>
        private readonly TemperatureService service = new TemperatureService();

        /// <summary>
        /// Covers the 30 days ending today (Today−29 through Today), so the readings the tests
        /// place one or two days back fall inside it.
        /// </summary>
        private List<TemperatureMeasurement> List()
        {
            return service.SelectTemperatureMeasurementsByPatientIdWithDateRange(GeneralDeclaration.currentSelectedPatientId, DateTime.Today.AddDays(-29), DateTime.Today);
        }

        [Fact]
        public void ReadingIsAddedEditedListedAndDeletedInTheUsersUnit()
        {
            // ucTemperatureSetting.SaveData with Fahrenheit ticked, then the settings reloaded for the user.
            TemperatureSettings current = GeneralDeclaration.TemperatureSettingsForCurrentUser;
            // The steps below assume the user starts in Celsius; the change to Fahrenheit is what
            // makes the later values differ from what was typed.
            Assert.Equal((int)Enums.TemperatureUnit.Celsius, current.TemperatureUnit);
            var settings = new TemperatureSettings
            {
                TemperatureSettingsID = current.TemperatureSettingsID,
                PatientId = current.PatientId,
                TemperatureUnit = (int)Enums.TemperatureUnit.Fahrenheit,
                GlobalTime = current.GlobalTime,
                UpdatedSource = UpdatedSource(current.Source)
            };
            // 1 is the number of settings rows updated.
            Assert.Equal(1, service.UpdateTemperatureSettings(settings));
            // The all-users list and the current-user settings are both reloaded after the update,
            // and the next assert checks the reloaded unit.
            GeneralDeclaration.TemperatureSettingsForAllUsers = service.SelectAllTemperatureSettings();
            GeneralMethods.GetSettingsAndDevicesForCurrentUser(GeneralDeclaration.currentSelectedPatientId);
            Assert.Equal((int)Enums.TemperatureUnit.Fahrenheit, GeneralDeclaration.TemperatureSettingsForCurrentUser.TemperatureUnit);

            DateTime day = DateTime.Today.AddDays(-1);
            Assert.Equal("1", AddInFahrenheit(day, new TimeSpan(7, 30, 0), 100.4m));
            TemperatureMeasurement measure = List().Single();
            // The value is stored in Celsius and shown in the user's unit: (100.4 − 32) × 5 / 9 =
            // 38.00.
            Assert.Equal(new object[] { day.AddHours(7.5), 38.00m, "100.4 °F" }, new object[] { measure.MeasurementTime, measure.Celsius, measure.AvgValueAndAvgValueSemi });

            // chAddEditTemperatureMeasurement in edit mode: a later time and a lower value.
            measure.IsAddMode = false;
            TemperatureMeasurement edited = InFahrenheit(day, new TimeSpan(8, 0, 0), 99.5m);
            edited.Comment = "after paracetamol";
            edited.IsAddedManually = measure.IsAddedManually;
            edited.IsUpdatedManually = false;
            edited.IsAddMode = false;
            // The ID, source and device are copied from the stored row so that the update targets
            // that same record.
            edited.TemperatureMeasurementID = measure.TemperatureMeasurementID;
            edited.Source = measure.Source;
            edited.DeviceId = measure.DeviceId;
            edited.UpdatedSource = UpdatedSource(edited.Source);
            Assert.Equal("1", service.UpdateTemperatureMeasurementById(edited));
            measure = List().Single();
            // (99.5 − 32) × 5 / 9 = 37.50, and the new time of 08:00 replaces 07:30.
            Assert.Equal(new object[] { day.AddHours(8), 37.50m, "99.5 °F", "after paracetamol" }, new object[] { measure.MeasurementTime, measure.Celsius, measure.AvgValueAndAvgValueSemi, measure.Comment });

            // ucTemperatureData deletes the ticked rows and reports how many went.
            var ticked = new TemperatureMeasurement { TemperatureMeasurementID = measure.TemperatureMeasurementID, UpdatedSource = UpdatedSource(measure.Source) };
            // The result is the number of rows deleted, here 1.
            Assert.Equal(1, service.DeleteSelectedTemperatureMeasurement(new List<TemperatureMeasurement> { ticked }));
            Assert.Empty(List());
        }

        [Fact]
        public void ReadingWithoutAMedicationListIsSaved()
        {
            TemperatureMeasurement measure = InFahrenheit(DateTime.Today.AddDays(-1), new TimeSpan(7, 0, 0), 98.6m);
            measure.Source = Source(Enums.TablePrefix.TEM, Enums.MedicationTableList.TemperatureMeasurements);
            // The insert must still succeed when there are no medication links to write.
            measure.MeasurementMedicationRefToInsert = null;
            Assert.Equal("1", service.InsertTemperatureMeasurementSingle(measure));
            // (98.6 − 32) × 5 / 9 = 37.00.
            Assert.Equal(37.00m, List().Single().Celsius);
        }

        [Fact]
        public void SameValueAtTheSameTimeIsADuplicate()
        {
            DateTime day = DateTime.Today.AddDays(-2);
            AddInFahrenheit(day, new TimeSpan(21, 15, 0), 98.6m);
            // The same value at the same minute is refused with a message rather than "1".
            Assert.Equal("Duplicate record found.", AddInFahrenheit(day, new TimeSpan(21, 15, 0), 98.6m));
            // The same value 30 minutes later is a separate reading, so the patient ends with two
            // rows.
            Assert.Equal("1", AddInFahrenheit(day, new TimeSpan(21, 45, 0), 98.6m));
            Assert.Equal(2, List().Count);
        }

        [Fact]
        public void AveragedPointsCarryOnlyTheCommentsOfTheirOwnTime()
        {
            DateTime day = DateTime.Today.AddDays(-1);
            TemperatureMeasurement morning = InFahrenheit(day, new TimeSpan(7, 0, 0), 98.6m);
            morning.Comment = "on waking";
            TemperatureMeasurement evening = InFahrenheit(day, new TimeSpan(21, 0, 0), 100.4m);
            evening.Comment = "after paracetamol";
            List<TemperatureMeasurement> points = HelperMethods.GetAverageTemperatureMeasurementsByDay(new List<TemperatureMeasurement> { morning, evening });
            // Each point keeps only the comment of its own reading, followed by a newline, in time
            // order.
            Assert.Equal(new[] { "on waking" + Environment.NewLine, "after paracetamol" + Environment.NewLine }, points.Select(m => m.Comment));
        }

        [Fact]
        public void OlderCloudUnitSettingDoesNotUndoANewerLocalChange()
        {
            // ucTemperatureSetting.SaveData with Fahrenheit ticked.
            TemperatureSettings current = GeneralDeclaration.TemperatureSettingsForCurrentUser;
            current.TemperatureUnit = (int)Enums.TemperatureUnit.Fahrenheit;
            current.UpdatedSource = UpdatedSource(current.Source);
            // This local change is newer than the cloud record's GlobalTime, which is one hour
            // back.
            Assert.Equal(1, service.UpdateTemperatureSettings(current));

            // ucUser.SetDownloadRequestObject download: the user's Celsius setting made earlier on another device.
            var fromCloud = new TemperatureSettings
            {
                PatientId = GeneralDeclaration.currentSelectedPatientId, TemperatureUnit = (int)Enums.TemperatureUnit.Celsius,
                CreatedDate = DateTime.Now.AddDays(-1), GlobalTime = DateTime.UtcNow.AddHours(-1), Source = "IO314ABCDEFTMS000001"
            };
            // The sync reports 1 for the one record it handled.
            Assert.Equal(new[] { 1 }, service.InsertUpdateSyncResponceforTemperatureSettings(new List<TemperatureSettings> { fromCloud }));
            // The stored unit must stay Fahrenheit despite that sync result.
            Assert.Equal((int)Enums.TemperatureUnit.Fahrenheit, service.SelectAllTemperatureSettings().Single(t => t.PatientId == GeneralDeclaration.currentSelectedPatientId).TemperatureUnit);
        }
    }
}
