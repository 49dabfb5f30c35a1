/*
 * Writes readings and a profile picture for SelectedPatientId through MeasurementsRepository and
 * UserRepository, then reads them back through their select methods and compares them field by
 * field. The base class ClientUserDatabase supplies that patient and the database the repositories
 * open. Each test counts what comes back, so it needs the patient to start with no readings.
 */
using MilaBex.Data;

namespace MilaBex.Tests
{
    /// <summary>
    /// Readings and a profile picture written and read back through the repositories on a
    /// fresh database made from the shipped schema.
    /// </summary>
    public class DataRepositoryTests : ClientUserDatabase
    {
        [Fact]
        public void ManualReadingIsReadBackByPatientAndDateRange()
        {
            var repository = new MeasurementsRepository();
            // The apostrophes in the comment check that quoted text is stored and read back as
            // typed.
            Measurements reading = ReadingByHand(new DateTime(2024, 3, 5), new TimeSpan(13, 7, 42), 142, 91, 77, "after 'lunch'");

            // InsertMeasurementsManual reports success as the string "1".
            Assert.Equal("1", repository.InsertMeasurementsManual(reading, true));

            // A range whose start and end are the same day still finds that day's reading, so both
            // ends are included.
            Measurements stored = repository.SelectMeasurementsByPatientIdWithDateRange(SelectedPatientId, new DateTime(2024, 3, 5), new DateTime(2024, 3, 5)).Single();
            // The last four values were not given to ReadingByHand; they come back as no rhythm
            // disturbance, at rest, added by hand and a stress level of 5.
            Assert.Equal(new object[] { 142, 91, 77, "after 'lunch'", false, true, true, 5.0 },
                new object[] { stored.Systolic, stored.Diastolic, stored.Pulse, stored.Comment, stored.HeartRhythmDisturbance, stored.RestIndicator, stored.IsAddedManually, stored.StressLevel });
            // Date and time go in apart, but the stored MeasurementDate carries the time of day as
            // well.
            Assert.Equal(new DateTime(2024, 3, 5, 13, 7, 42), stored.MeasurementDate);
            Assert.Equal(new TimeSpan(13, 7, 42), stored.MeasurementTime.Value.TimeOfDay);
            Assert.Equal(reading.Source, stored.Source);
            // The days after the reading give an empty list, not null.
            Assert.Empty(repository.SelectMeasurementsByPatientIdWithDateRange(SelectedPatientId, new DateTime(2024, 3, 6), new DateTime(2024, 3, 9)));
        }

        [Fact]
        public void ReadingsComeBackInDateOrderWithoutDeletedOnes()
        {
            var repository = new MeasurementsRepository();
            // The days go in out of order; even days get 21:30 and odd days 7:30, and systolic is
            // 120 plus the day, so days 12, 3, 28 and 9 store 132, 123, 148 and 129.
            foreach (var day in new[] { 12, 3, 28, 9 })
                Assert.Equal("1", repository.InsertMeasurementsManual(ReadingByHand(new DateTime(2024, 2, day), new TimeSpan(day % 2 == 0 ? 21 : 7, 30, 0), 120 + day, 80, 60), true));
            // A second reading on 9 February at 6:15 comes before that day's 7:30 reading, which
            // tests the order within a day.
            Assert.Equal("1", repository.InsertMeasurementsManual(ReadingByHand(new DateTime(2024, 2, 9), new TimeSpan(6, 15, 0), 150, 95, 70), true));

            List<Measurements> all = repository.SelectMeasurementsByPatientIdWithDateRange(SelectedPatientId, new DateTime(2024, 2, 1), new DateTime(2024, 2, 29));
            // Sorted by date, then time: day 3, then day 9 at 6:15 (150) and 7:30 (129), then days
            // 12 and 28.
            Assert.Equal(new[] { 3, 9, 9, 12, 28 }, all.Select(m => m.MeasurementDate.Value.Day));
            Assert.Equal(new[] { 123, 150, 129, 132, 148 }, all.Select(m => m.Systolic.Value));

            // DeleteSelectedMeasurements returns the number of readings it removed.
            Assert.Equal(1, repository.DeleteSelectedMeasurements(all.Where(m => m.Systolic == 129).ToList()));

            Assert.Equal(new[] { 123, 150, 132, 148 }, repository.SelectMeasurementsByPatientIdWithDateRange(SelectedPatientId, new DateTime(2024, 2, 1), new DateTime(2024, 2, 29)).Select(m => m.Systolic.Value));
        }

        [Fact]
        public void ProfilePictureBytesComeBackUnchanged()
        {
            // 3000 bytes of i times 7 modulo 256; as 7 and 256 share no factor, every byte value
            // occurs, and a change of length or order would show.
            byte[] picture = Enumerable.Range(0, 3000).Select(i => (byte)(i * 7 % 256)).ToArray();
            var repository = new UserRepository();

            Assert.Equal(1, repository.InsertUserProfilePicture(new UserProfilePicture { PatientId = SelectedPatientId, ImageData = picture, Source = "PC001******UPP000001" }));

            Assert.Equal(picture, repository.SelectUserProfilePictureById(SelectedPatientId).ImageData);
            // The patient's LocalProfileImage is a second way to read the picture, and it must
            // return the same bytes.
            Assert.Equal(picture, repository.SelectPatientByID(SelectedPatientId).LocalProfileImage);
        }
    }
}
