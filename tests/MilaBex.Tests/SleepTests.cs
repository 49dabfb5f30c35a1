/*
 * Tests sleep records through SleepMeasurementsService: manual add, edit, list, delete, chart
 * data, device and cloud inserts, and duplicate detection. List() is the shared read path and
 * returns the current patient's records for the 30 days ending today, so every record a test
 * creates is dated inside that window. Manual entries go through the AddSleep helper. Device and
 * cloud nights are built as SleepMaster objects and passed to InsertMeasurements or
 * InsertUpdateSyncResponceforSleep.
 */
namespace MilaBex.Tests
{
    /// <summary>
    /// Sleep records as chSleepEditData saves them, ucSleepDataGrid lists them, ucSleepData deletes them
    /// and ucSleepBarChart charts them.
    /// </summary>
    public class SleepTests : ClientUserDatabase
    {
        /// <summary>
        /// xUnit makes a new class instance for each test, so each test gets its own service.
        /// </summary>
        private readonly SleepMeasurementsService service = new SleepMeasurementsService();

        private List<SleepMaster> List()
        {
            return service.SelectMeasurementsByPatientIdWithDateRange(GeneralDeclaration.currentSelectedPatientId, DateTime.Today.AddDays(-29), DateTime.Today);
        }

        [Fact]
        public void SleepIsAddedEditedListedAndDeleted()
        {
            // AddSleep with 7 hours and 20 minutes awake must be stored as TotalSleep 420 (7 × 60)
            // and Awake 20, at Revision 1.
            Assert.Equal("1", AddSleep(DateTime.Today.AddDays(-1), 7, 20));
            SleepMaster measure = List().Single();
            Assert.Equal(new object[] { DateTime.Today.AddDays(-1), 420, 20, true, 1 }, new object[] { measure.Date, measure.TotalSleep, measure.Awake, measure.IsAddedManually, measure.Revision });

            // chSleepEditData in edit mode: the record moves one day back with 8 hours of sleep.
            measure.IsAddMode = false;
            var measurement = new SleepMaster
            {
                PatientId = GeneralDeclaration.currentSelectedPatientId,
                Date = DateTime.Today.AddDays(-2),
                TotalSleep = 480,
                Awake = 30,
                GoalSleep = GeneralDeclaration.GoalSleep,
                IncludeInGraph = true,
                DeepSleep = 480,
                Comment = "restless",
                IsAddedManually = measure.IsAddedManually,
                IsUpdatedManually = false,
                SleepMasterId = measure.SleepMasterId,
                Revision = measure.Revision + 1,
                Source = measure.Source
            };
            measurement.UpdatedSource = UpdatedSource(measurement.Source);
            // The second argument is the day shift between the new date and the stored date:
            // (today − 2) − (today − 1) = −1 day.
            Assert.Equal("1", service.UpdateMeasurements(measurement, (measurement.Date.Value - measure.Date.Value).TotalDays));
            SleepMaster edited = List().Single();
            Assert.Equal(new object[] { DateTime.Today.AddDays(-2), 480, 30, "restless", 2 }, new object[] { edited.Date, edited.TotalSleep, edited.Awake, edited.Comment, edited.Revision });

            // ucSleepData deletes the ticked rows and reports how many went.
            var ticked = new SleepMaster { SleepMasterId = edited.SleepMasterId, UpdatedSource = UpdatedSource(edited.Source) };
            Assert.Equal(1, service.DeleteSelectedMeasurements(new List<SleepMaster> { ticked }));
            Assert.Empty(List());
        }

        [Fact]
        public void ChartShowsHoursPerPhase()
        {
            AddSleep(DateTime.Today.AddDays(-3), 7, 30);
            SleepChartSeriesData night = service.GetSleepChartData(GeneralDeclaration.currentPatientDetails.PatientID, DateTime.Today.AddDays(-6), DateTime.Today).Single();
            Assert.Equal(DateTime.Today.AddDays(-3), night.MeasurementDate);
            // For 7 hours with 30 minutes awake, the chart gives 7.0 hours deep, 0 light and 0.5
            // awake. TotalSleep is 7.5, the sum of deep and awake time.
            Assert.Equal(new[] { 7.0, 0.0, 0.5, 7.5 }, new[] { night.DeepSleep, night.LightSleep, night.Awake, night.TotalSleep });
            // The text label shows the 7 hours of sleep as "07:00", not the 7.5 total.
            Assert.Equal("07:00", night.TotalSleepValue);
        }

        [Fact]
        public void NightFromTheDeviceWithoutAwakeTimeIsStoredAndListed()
        {
            var night = new SleepMaster
            {
                PatientId = GeneralDeclaration.currentSelectedPatientId, Date = DateTime.Today.AddDays(-1), TotalSleep = 420, DeepSleep = 300,
                LightSleep = 120, GoalSleep = GeneralDeclaration.GoalSleep, IncludeInGraph = true, MeasurementMedicationRefToInsert = new List<MeasurementMedicationRef>()
            };
            // Awake is left unset and an empty medication-reference list is passed. The insert
            // must report one row and read back with Awake as null.
            Assert.Equal(1, service.InsertMeasurements(new List<SleepMaster> { night }));
            SleepMaster stored = List().Single();
            Assert.Equal(new object[] { 420, 300, null }, new object[] { stored.TotalSleep, stored.DeepSleep, stored.Awake });
        }

        [Fact]
        public void CloudNightWithoutAwakeTimeIsStoredAndUpdated()
        {
            // ucUser.SetDownloadRequestObject download: such a night, uploaded from another PC.
            var night = new SleepMaster
            {
                PatientId = GeneralDeclaration.currentSelectedPatientId, Date = DateTime.Today.AddDays(-1), TotalSleep = 420, DeepSleep = 300,
                LightSleep = 120, GoalSleep = GeneralDeclaration.GoalSleep, IncludeInGraph = true, CreatedDate = DateTime.Now, Revision = 1,
                GlobalTime = DateTime.UtcNow, Source = "IO314ABCDEFSLM000001"
            };
            Assert.Equal(new[] { 1 }, service.InsertUpdateSyncResponceforSleep(new List<SleepMaster> { night }, new List<SleepDetails>()));
            night.TotalSleep = 450;
            night.GlobalTime = DateTime.UtcNow.AddMinutes(1);
            // The second call has a later GlobalTime and TotalSleep 450 while Revision stays 1. It
            // must update the existing night, leaving Awake null.
            Assert.Equal(new[] { 1 }, service.InsertUpdateSyncResponceforSleep(new List<SleepMaster> { night }, new List<SleepDetails>()));
            SleepMaster stored = List().Single();
            Assert.Equal(new object[] { 450, null }, new object[] { stored.TotalSleep, stored.Awake });
        }

        [Fact]
        public void SecondNightOnTheSameDayIsADuplicate()
        {
            AddSleep(DateTime.Today.AddDays(-1), 7, 20);
            // A second manual entry on the same date returns this message instead of "1", and the
            // list still holds one night.
            Assert.Equal("Duplicate record found.", AddSleep(DateTime.Today.AddDays(-1), 6, 0));
            Assert.Single(List());
        }
    }
}
