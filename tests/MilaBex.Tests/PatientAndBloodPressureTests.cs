/*
 * The static import lets the tests name the enum types without the Enums prefix. Users are created
 * through the base helpers and then checked through PatientService and SettingsService. The checks
 * cover the defaults a new user receives, duplicate-name detection, editing, deletion, and filling
 * in missing details. Hand-entered blood pressure readings go through MeasurementsService: they
 * are inserted, refused as duplicates, edited, deleted, averaged by time period, and graded into
 * WHO pie buckets. Cloud readings are merged by Source. The averaging and pie checks set
 * GeneralDeclaration.bloodPresureSearchTimeSlots before each query to choose the periods.
 */
using static MilaBex.Core.Enums;

namespace MilaBex.Tests
{
    /// <summary>
    /// User profiles and blood pressure by hand, through the services as ucUser, chBPEditData,
    /// ucBPData, ucBPDataGrid and ucBPAnalysis call them.
    /// </summary>
    public class PatientAndBloodPressureTests : ClientDatabase
    {
        /// <summary>
        /// A newly created user gets the region passed in, a full name, an mg/dL glucose display,
        /// one temperature settings row, six duration windows in a fixed order, an AS settings row
        /// and a diary filter.
        /// </summary>
        [Fact]
        public void NewUserIsListedWithTheDefaultsItNeeds()
        {
            // ucHeader: no HealthVault region is stored yet, so chHealthvaultRegionSelect asks for one.
            Assert.Equal("", new SettingsService().GetHealthVaultURLsOfSelectedRegion().ShellURL);
            var region = new HVOnlineStorage { ShellURL = GeneralDeclaration.healthVaultUKShellUrl, HealthServiceURL = GeneralDeclaration.healthVaultUKHealthServiceUrl };
            // The region is handed to CreateUser, which stores it. The region lookup then returns
            // its shell URL.
            int patientId = CreateUser(PatientFromForm("Jörg", "O'Neill", Gender.Male), region);

            Assert.True(patientId > 0);
            Assert.Equal(region.ShellURL, new SettingsService().GetHealthVaultURLsOfSelectedRegion().ShellURL);
            var patientService = new PatientService();
            // FullName joins the first and last names with one space, and the accented and
            // apostrophe characters come back unchanged.
            Assert.Equal("Jörg O'Neill", patientService.SelectPatientFullName().Single(p => p.PatientID == patientId).FullName);
            Assert.Equal(GlucoseUnit.mg_dL.ToString(), patientService.SelectGlucoseSettingsByPatientID(patientId).DisplayUnit);
            Assert.Single(new TemperatureService().SelectAllTemperatureSettings(), t => t.PatientId == patientId);
            // The windows come back in this order: morning and evening first, then the meal slots
            // and bedtime.
            Assert.Equal(new[] { "Morning", "Evening", "Breakfast", "Lunch", "Dinner", "Bedtime" },
                patientService.GetAllDeviceDurationSettings().Where(d => d.PatientId == patientId).Select(d => d.Duration));
            Assert.Equal(patientId, patientService.SelectASSettingsByPatientID(patientId).PatientID);
            Assert.NotNull(new DiaryService().GetDiaryFilterJsonData(patientId).FilterData);
        }

        /// <summary>
        /// Creating a second user gives that user six windows and leaves the selected user's
        /// windows in GeneralDeclaration untouched.
        /// </summary>
        [Fact]
        public void UserAddedWhileAnotherIsSelectedGetsTheDefaultTimeWindows()
        {
            CreateAndSelectUser();
            // Each window's patient id and Source are captured as strings, so the global list can
            // be compared before and after.
            string[] selectedWindows = GeneralDeclaration.DurationSettingsForCurrentUser.Select(d => d.PatientId + d.Source).ToArray();

            // ucUser.Save with Anna selected (the profile page's Add).
            int patientId = CreateUser(PatientFromForm("Jörg", "O'Neill", Gender.Male));

            Assert.Equal(new[] { "Morning", "Evening", "Breakfast", "Lunch", "Dinner", "Bedtime" },
                new PatientService().GetAllDeviceDurationSettings().Where(d => d.PatientId == patientId).Select(d => d.Duration));
            Assert.Equal(selectedWindows, GeneralDeclaration.DurationSettingsForCurrentUser.Select(d => d.PatientId + d.Source));
        }

        /// <summary>
        /// The duplicate check compares first and last name. Passing the user's own id excludes
        /// that record, so an edit does not clash with itself, and a different surname does not
        /// match.
        /// </summary>
        [Fact]
        public void UserWithTheSameNameIsCaughtUnlessItIsTheOneBeingEdited()
        {
            int patientId = CreateUser(PatientFromForm("Jörg", "O'Neill", Gender.Male));
            var patientService = new PatientService();

            Assert.True(patientService.CheckIfPatientIsDuplicate("Jörg", "O'Neill"));
            Assert.False(patientService.CheckIfPatientIsDuplicate("Jörg", "O'Neill", patientId));
            Assert.False(patientService.CheckIfPatientIsDuplicate("Jörg", "Neill"));
        }

        [Fact]
        public void UserIsEditedAndDeleted()
        {
            int patientId = CreateAndSelectUser("Jörg", "O'Neill", Gender.Male);
            Patient stored = GeneralDeclaration.currentPatientDetails;
            var patientService = new PatientService();

            // ucUser.Update: the form's values with the stored id, device and an updated source.
            Patient edited = PatientFromForm("Jörg", "Brandt", Gender.Male);
            edited.PatientID = patientId;
            edited.City = "Neu-Ulm";
            // UpdatedSource and DeviceId come from the stored patient, not from the form values.
            edited.UpdatedSource = UpdatedSource(stored.Source);
            edited.DeviceId = stored.DeviceId;
            edited.UpdatedDate = DateTime.Now;
            // UpdatePatient returns the number of rows written, one here.
            Assert.Equal(1, patientService.UpdatePatient(edited));
            // ucUser.InsertUpdateUserSyncSetting after Save, then after the edit: a user without a cloud account.
            var settingsService = new SettingsService();
            // A sync settings row is inserted and then updated with a raised revision and an
            // UpdatedSource derived from its Source. Each call reports one row.
            var sync = new UserSyncSettings { UserId = patientId, IsAutoSync = false, AccessToken = "", Revision = 1, Source = Source(TablePrefix.USS, 0) };
            Assert.Equal(1, settingsService.InsertUserSyncSettings(sync));
            sync.Revision++;
            sync.UpdatedSource = UpdatedSource(sync.Source);
            Assert.Equal(1, settingsService.UpdateUserSyncSettings(sync));

            Patient reread = patientService.SelectPatientByID(patientId);
            // The reread FullName is rebuilt from the new last name.
            Assert.Equal(new[] { "Brandt", "Neu-Ulm", "Jörg Brandt" }, new[] { reread.LastName, reread.City, reread.FullName });
            Assert.Equal("Jörg Brandt", patientService.SelectPatientFullName().Single(p => p.PatientID == patientId).FullName);

            // Deletion removes the user from the name list, and the name no longer counts as a
            // duplicate.
            Assert.Equal(1, patientService.DeletePatient(patientId));
            Assert.DoesNotContain(patientService.SelectPatientFullName(), p => p.PatientID == patientId);
            Assert.False(patientService.CheckIfPatientIsDuplicate("Jörg", "Brandt"));
        }

        /// <summary>
        /// Direct SQL blanks LastName and DOB. FindUsersWithMissingDetails must still list the
        /// user, and UpdateMissingDetails must store the picked birth date.
        /// </summary>
        [Fact]
        public void MissingBirthDateIsFilledInForAUserWithoutASurname()
        {
            int patientId = CreateUser(PatientFromForm("Jörg", "O'Neill", Gender.Male));
            // A profile kept from an older database: no surname (NULL) and no birth date.
            new MilaBex.Data.ConnectionClass().ExecuteNonQuery("Update Patient set LastName = NULL, DOB = NULL where PatientID = " + patientId);
            var patientService = new PatientService();

            // MainWindow lists the user for chAddMissingInformation, where only the birth date is picked.
            Patient listed = patientService.FindUsersWithMissingDetails().Single(p => p.PatientID == patientId);
            listed.DOB = new DateTime(1980, 5, 1);
            // UpdateMissingDetails returns how many users it updated.
            Assert.Equal(1, patientService.UpdateMissingDetails(new List<Patient> { listed }));
            Assert.Equal(new DateTime(1980, 5, 1), patientService.SelectPatientByID(patientId).DOB);
        }

        /// <summary>
        /// A second insert with identical date, time and values is refused. An edit moved onto the
        /// 19:00 reading's time and values is refused the same way.
        /// </summary>
        [Fact]
        public void BloodPressureByHandIsAddedEditedAndDeleted()
        {
            int patientId = CreateAndSelectUser("Jörg", "O'Neill", Gender.Male);
            var service = new MeasurementsService();
            var day = new DateTime(2024, 3, 5);

            // The insert reports success as the string "1".
            Assert.Equal("1", service.InsertMeasurementsSingle(ReadingByHand(day, new TimeSpan(12, 30, 0), 135, 85, 72), true));
            Assert.Equal("Duplicate record found.", service.InsertMeasurementsSingle(ReadingByHand(day, new TimeSpan(12, 30, 0), 135, 85, 72), true));
            Assert.Equal("1", service.InsertMeasurementsSingle(ReadingByHand(day, new TimeSpan(19, 0, 0), 128, 80, 64), true));

            // chBPEditData in edit mode: the grid row is the loaded reading, the form gives the new values.
            Measurements loaded = service.SelectMeasurementsByPatientIdWithDateRange(patientId, day, day).First();
            Measurements edit = ReadingByHand(day, new TimeSpan(12, 45, 0), 138, 86, 70, "edited");
            // The edit keeps the id, manual flag and Source from the loaded row and raises
            // RevisionCount by one, which the grid shows as 2.
            edit.MeasurementID = loaded.MeasurementID;
            edit.IsAddedManually = loaded.IsAddedManually;
            edit.RevisionCount = loaded.RevisionCount + 1;
            edit.Source = loaded.Source;
            edit.UpdatedSource = UpdatedSource(loaded.Source);
            Assert.Equal("1", service.UpdateMeasurements(edit));
            // The same edit object is reused, now matching the 19:00 reading exactly.
            edit.MeasurementTime = new DateTime().Add(new TimeSpan(19, 0, 0));
            edit.Systolic = 128; edit.Diastolic = 80; edit.Pulse = 64;
            Assert.Equal("Duplicate record found.", service.UpdateMeasurements(edit));

            // The grid covers six days back to the reading day, and its first row is the edited
            // 12:45 reading, as the checked values show.
            List<Measurements> grid = service.SelectMeasurementsByPatientIdWithDateRange(patientId, day.AddDays(-6), day);
            Assert.Equal(new object[] { 138, 86, 70, "edited", new TimeSpan(12, 45, 0), 2 },
                new object[] { grid[0].Systolic, grid[0].Diastolic, grid[0].Pulse, grid[0].Comment, grid[0].MeasurementTime.Value.TimeOfDay, grid[0].RevisionCount });

            // ucBPData: the ticked rows, each with its id and an updated source.
            var ticked = new List<Measurements> { new Measurements { MeasurementID = grid[0].MeasurementID, UpdatedSource = UpdatedSource(grid[0].Source) } };
            // Only the id and UpdatedSource are set on a ticked row. One row is removed, and the
            // 19:00 reading with systolic 128 remains.
            Assert.Equal(1, service.DeleteSelectedMeasurements(ticked));
            Assert.Equal(new int?[] { 128 }, service.SelectMeasurementsByPatientIdWithDateRange(patientId, day.AddDays(-6), day).Select(m => m.Systolic));
        }

        [Fact]
        public void AnalysisAveragesAndWhoPieBucketsCoverSeveralDays()
        {
            int patientId = CreateAndSelectUser("Jörg", "O'Neill", Gender.Male);
            var service = new MeasurementsService();
            var readings = new[]
            {
                ReadingByHand(new DateTime(2024, 3, 1), new TimeSpan(12, 30, 0), 145, 92, 70),
                ReadingByHand(new DateTime(2024, 3, 1), new TimeSpan(14, 0, 0), 135, 88, 66),
                ReadingByHand(new DateTime(2024, 3, 2), new TimeSpan(13, 0, 0), 118, 76, 60),
                ReadingByHand(new DateTime(2024, 3, 3), new TimeSpan(12, 0, 0), 165, 101, 80),
                ReadingByHand(new DateTime(2024, 3, 4), new TimeSpan(7, 0, 0), 182, 112, 75)
            };
            // Five readings over four days: two on the first, and one each on the next three.
            foreach (var reading in readings)
                Assert.Equal("1", service.InsertMeasurementsSingle(reading, true));
            DateTime from = new DateTime(2024, 3, 1), to = new DateTime(2024, 3, 7);

            // ucBPAnalysis with Morning and Evening ticked (ucSearchFilter.chkTimePeriod_Click): morning, evening
            // and the readings outside the user's durations, averaged by day.
            GeneralDeclaration.bloodPresureSearchTimeSlots = new List<TimePeriod> { TimePeriod.Morning, TimePeriod.Evening };
            // The result holds one list per period, three in all. Index 0 is the morning and index
            // 2 the readings outside the user's windows.
            List<List<Measurements>> averages = service.SelectMeasurementsByPatientIdAndFiltersForAverage(patientId, from, to, true, true, true, true);
            Assert.Equal(3, averages.Count);
            // Only the 07:00 reading on day 4 falls in the morning, so its day average is the
            // reading itself: 182/112, pulse 75.
            Assert.Equal(new[] { "4 182 112 75" }, averages[0].Select(a => a.MeasurementDate.Value.Day + " " + a.AvgSystolic + " " + a.AvgDiastolic + " " + a.AvgPulse));
            // The midday readings fall outside the windows and are averaged per day. Day 1 gives
            // (145+135)/2 = 140, (92+88)/2 = 90 and (70+66)/2 = 68.
            Assert.Equal(new[] { "1 140 90 68", "2 118 76 60", "3 165 101 80" },
                averages[2].Select(a => a.MeasurementDate.Value.Day + " " + a.AvgSystolic + " " + a.AvgDiastolic + " " + a.AvgPulse));

            // The WHO pie over the daily averages of every reading in range.
            GeneralDeclaration.bloodPresureSearchTimeSlots = new List<TimePeriod> { TimePeriod.RESTOFTHEDAY };
            // Single requires the distributed analysis to return one list of daily averages for
            // this period.
            List<ChartData> pie = service.PrepareDataForPieChart(service.SelectMeasurementsByPatientIdForDistributedAnalysis(patientId, from, to).Single());
            // The daily averages grade as day 1 140/90 Grade1, day 2 118/76 Optimum, day 3 165/101
            // Grade2 and day 4 182/112 Grade3. HighNormal and Normal have no day, yet are still
            // listed with 0.
            Assert.Equal(new[] { "Grade3 1", "Grade2 1", "Grade1 1", "HighNormal 0", "Normal 0", "Optimum 1" }, pie.Select(b => b.Grade + " " + b.SeriesCount));
            // Each slice takes the colour the program gives its grade everywhere else.
            Assert.All(pie, b => Assert.Equal(HelperMethods.GetChartAreaColor(b.Grade), b.SeriesColor));
        }

        /// <summary>
        /// A reading with no stress level and no medication list still inserts, and StressLevel
        /// reads back as null.
        /// </summary>
        [Fact]
        public void BloodPressureWithoutAStressLevelOrMedicationListIsSaved()
        {
            int patientId = CreateAndSelectUser();
            var service = new MeasurementsService();
            Measurements reading = ReadingByHand(new DateTime(2024, 3, 5), new TimeSpan(8, 0, 0), 130, 85, 70);
            reading.StressLevel = null;
            reading.MeasurementMedicationRefToInsert = null;
            Assert.Equal("1", service.InsertMeasurementsSingle(reading, true));
            Assert.Null(service.SelectMeasurementsByPatientId(patientId).Single().StressLevel);
        }

        [Fact]
        public void CloudBloodPressureWithoutAStressLevelIsStoredAndUpdated()
        {
            // ucUser.SynchronizationProcess: a reading from another device that brings no stress level, then a later change of it.
            int patientId = CreateAndSelectUser();
            var service = new MeasurementsService();
            var fromCloud = new Measurements
            {
                PatientId = patientId, Systolic = 128, Diastolic = 82, Pulse = 66, MeasurementDate = new DateTime(2024, 3, 5),
                MeasurementTimeWithDate = new DateTime(2024, 3, 5, 8, 0, 0), IncludeInGraph = true, RevisionCount = 1,
                CreatedDate = DateTime.Now, GlobalTime = DateTime.UtcNow.AddMinutes(-5), Source = "IO314ABCDEFMEA000001"
            };
            // One value comes back per record, and the first merge inserts the reading and reports
            // 1.
            Assert.Equal(new[] { 1 }, service.InsertUpdateSyncResponceforbp(new List<Measurements> { fromCloud }));
            fromCloud.Systolic = 135;
            fromCloud.GlobalTime = DateTime.UtcNow;
            // The same Source with a newer GlobalTime updates the row instead of adding one, so
            // Single finds systolic 135.
            Assert.Equal(new[] { 1 }, service.InsertUpdateSyncResponceforbp(new List<Measurements> { fromCloud }));
            Assert.Equal(135, service.SelectMeasurementsByPatientId(patientId).Single().Systolic);
        }

        /// <summary>
        /// DateTime.MinValue for both range ends deletes every reading of the user, here two
        /// readings eight days apart, and returns how many were removed.
        /// </summary>
        [Fact]
        public void DeletingReadingsWithoutDatesDeletesThemAll()
        {
            int patientId = CreateAndSelectUser();
            var service = new MeasurementsService();
            AddBloodPressure(new DateTime(2024, 3, 1, 8, 0, 0), 120);
            AddBloodPressure(new DateTime(2024, 3, 9, 8, 0, 0), 140);
            Assert.Equal(2, service.DeleteMeasurementsByPatientIdWithDateRange(patientId, DateTime.MinValue, DateTime.MinValue));
            Assert.Empty(service.SelectMeasurementsByPatientId(patientId));
        }
    }
}
