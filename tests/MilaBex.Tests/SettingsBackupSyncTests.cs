/*
 * Tests how settings, single-user backups and cloud synchronization are saved, each test using the
 * user database and selected user that the ClientUserDatabase base class provides. Each test
 * builds entity objects the way the UI forms would, saves them through PatientService,
 * SettingsService, MedicationService or SynchronizationService, and then reads them back and
 * compares fields. Most updates first raise RevisionCount or set UpdatedSource. The cloud-download
 * tests pass records to the InsertUpdateSyncResponce methods with a GlobalTime chosen to be newer
 * or older than the stored one. Several tests also read the synchronization queue with
 * GetJsonDataRecordsListByUserID and deserialize its JSON with Newtonsoft.Json.
 */
using System.IO;
using MilaBex.Data;
using Newtonsoft.Json;

namespace MilaBex.Tests
{
    /// <summary>
    /// Program settings (chSettings), per-device settings (ucUserDeviceSetting, ucBPSetting,
    /// ucGlucoseSetting, ucASSetting), the backup of one user (chBackupRestoreData) and the data
    /// handed to and taken from the cloud synchronization.
    /// </summary>
    public class SettingsBackupSyncTests : ClientUserDatabase
    {
        [Fact]
        public void ProgramSettingsAreSaved()
        {
            var service = new SettingsService();
            // The stored settings are read first so the update can reuse their SettingID and
            // Language. The Metric and 24-hour asserts fix the starting values, so the asserts
            // further down show a real change.
            Settings stored = service.SelectSettings();
            Assert.Equal(Enums.Unit.Metric, stored.MetricFormat1);
            Assert.True(stored.Is24Hours);

            // chSettings.GetSettingsDetailsFromUserControl after FillControls.
            var settings = new Settings
            {
                SettingID = stored.SettingID, DateFormat = "MM/dd/yyyy", TimeFormat = "12-hours", MetricFormat = Enums.Unit.Imperial.ToString(),
                Language = stored.Language, RevisionCount = stored.RevisionCount + 1, IsAutomaticUpdateCheck = false
            };
            // UpdateSettings must report one affected row. RevisionCount is sent as one above the
            // stored value, and the saved record must carry that same value (stored + 1).
            Assert.Equal(1, service.UpdateSettings(settings));
            Settings saved = service.SelectSettings();
            Assert.Equal("MM/dd/yyyy", saved.DateFormat);
            // Setting TimeFormat to "12-hours" must read back as Is24Hours false, and the Imperial
            // enum name in MetricFormat must read back as MetricFormat1 Imperial. So the saved
            // strings must map back onto these typed properties.
            Assert.False(saved.Is24Hours);
            Assert.Equal(Enums.Unit.Imperial, saved.MetricFormat1);
            Assert.False(saved.IsAutomaticUpdateCheck);
            Assert.Equal(stored.RevisionCount + 1, saved.RevisionCount);
        }

        [Fact]
        public void DeviceSettingsAreSaved()
        {
            var patientService = new PatientService();

            // ucUserDeviceSetting: BM58 (user 2 on the device) chosen and default, the other devices not.
            List<UserDevices> devices = patientService.GetAllDevices().OrderBy(d => d.DeviceClassId).Select(d => new UserDevices
            {
                PatientId = SelectedPatientId, DeviceId = d.DeviceId, IsSelected = d.DeviceId == 1, IsDefault = d.DeviceId == 1, UserOnDevice = d.DeviceId == 1 ? 2 : 0,
                Source = Source(Enums.TablePrefix.USD, Enums.MedicationTableList.UserDevices), UpdatedDate = DateTime.Now
            }).ToList();
            // One row is built for each device, ordered by DeviceClassId. Only DeviceId 1 is
            // selected and default, and it holds user slot 2; every other device gets slot 0.
            patientService.UserDevicesInsertUpdate(devices);
            UserDevices bm58 = patientService.GetDefaultUserDeviceByPatientIDForDeviceClasses(SelectedPatientId, (int)Enums.DeviceClassName.BloodPressureMonitor);
            // The default blood pressure monitor must come back as DeviceId 1 with UserOnDevice 2,
            // which are the two values set above.
            Assert.Equal(new int?[] { 1, 2 }, new[] { bm58.DeviceId, bm58.UserOnDevice });

            // ucBPSetting: BM70 chosen as well, as user 1; the morning ends at 10:00.
            List<UserDevices> stored = patientService.GetUserDevicesByPatientIDWithoutDefault(SelectedPatientId);
            // Each row takes the Source that the first save gave its device, matched by DeviceId.
            // Single throws if a device has no stored row, so the save above must run first.
            // DeviceId <= 2 selects devices 1 and 2, and device 2 gets user slot 1.
            List<UserDevices> bpDevices = GeneralDeclaration.AllDevices.Where(d => d.DeviceClassId == (int)Enums.DeviceClassName.BloodPressureMonitor).Select(d => new UserDevices
            {
                PatientId = SelectedPatientId, DeviceId = d.DeviceId, IsSelected = d.DeviceId <= 2, IsDefault = d.DeviceId == 1, UserOnDevice = d.DeviceId == 1 ? 2 : d.DeviceId == 2 ? 1 : 0,
                Source = stored.Single(s => s.DeviceId == d.DeviceId).Source, UpdatedDate = DateTime.Now
            }).ToList();
            List<DeviceClassDurationSettings> durations = patientService.GetDeviceDurationSettingsByPatientIDAndDeviceClassId(SelectedPatientId, (int)Enums.DeviceClassName.BloodPressureMonitor);
            DeviceClassDurationSettings morning = durations.Single(d => d.Duration == Enums.TimePeriod.Morning.ToString());
            // Only the time of day changes: the date of EndTime is kept and 10 hours are added.
            // Value assumes EndTime is not null.
            morning.EndTime = morning.EndTime.Value.Date.AddHours(10);
            // RevisionCount rises on every duration row, not just the morning one, and the whole
            // list is saved together.
            durations.ForEach(d => d.RevisionCount++);
            Assert.Equal(1, patientService.UpdateDeviceDurations(durations));
            patientService.UserDevicesInsertUpdate(bpDevices);
            // Only TimeOfDay is compared, so the date part of the stored EndTime does not matter.
            Assert.Equal(new TimeSpan(10, 0, 0), patientService.GetDeviceDurationSettingsByPatientIDAndDeviceClassId(SelectedPatientId, (int)Enums.DeviceClassName.BloodPressureMonitor)
                .Single(d => d.Duration == Enums.TimePeriod.Morning.ToString()).EndTime.Value.TimeOfDay);
            // The selected devices of the blood pressure class, sorted by ID, must be exactly 1
            // and 2.
            Assert.Equal(new int?[] { 1, 2 }, patientService.GetUserDevicesByDeviceClass(SelectedPatientId, (int)Enums.DeviceClassName.BloodPressureMonitor).Where(d => d.IsSelected).Select(d => d.DeviceId).OrderBy(id => id));

            // ucGlucoseSetting: display in mmol/L with a target of 80 to 140 mg/dL.
            GlucoseSettings glucose = patientService.SelectGlucoseSettingsByPatientID(SelectedPatientId);
            glucose.DisplayUnit = Enums.GlucoseUnit.mmol_L.ToString();
            glucose.TargetStartValue_mgdl = 80m;
            // Each target is stored in both units, and the mmol values come from ConvertMGDLtoMMOL
            // so they match 80 and 140 mg/dL. Only the mg/dL pair is checked after saving.
            glucose.TargetStartValue_mmol = GeneralMethods.ConvertMGDLtoMMOL(80m);
            glucose.TargetEndValue_mgdl = 140m;
            glucose.TargetEndValue_mmol = GeneralMethods.ConvertMGDLtoMMOL(140m);
            // UpdatedSource is derived from the record's own Source before the update.
            glucose.UpdatedSource = UpdatedSource(glucose.Source);
            Assert.Equal(1, patientService.UpdateGlucoseSettings(glucose));
            GlucoseSettings savedGlucose = patientService.SelectGlucoseSettingsByPatientID(SelectedPatientId);
            Assert.Equal(Enums.GlucoseUnit.mmol_L.ToString(), savedGlucose.DisplayUnit);
            Assert.Equal(new decimal?[] { 80m, 140m }, new[] { savedGlucose.TargetStartValue_mgdl, savedGlucose.TargetEndValue_mgdl });

            // ucASSetting: a goal of 8000 steps and a walking stride of 70 cm.
            ASSettings activity = patientService.SelectASSettingsByPatientID(SelectedPatientId);
            activity.GoalSteps = 8000;
            activity.StrideWalkCM = 70;
            // RevisionCount rises before UpdateActivitySensorSettings, which must report one row.
            activity.RevisionCount++;
            Assert.Equal(1, patientService.UpdateActivitySensorSettings(activity));
            ASSettings savedActivity = patientService.SelectASSettingsByPatientID(SelectedPatientId);
            Assert.Equal(new int?[] { 8000, 70 }, new[] { savedActivity.GoalSteps, savedActivity.StrideWalkCM });
        }

        [Fact]
        public void ActivitySettingsKeepTheirFractionOfACaloriePerStep()
        {
            // ucUser.Save stored the rate worked out from the default weight, 0.04401 kcal a step.
            var patientService = new PatientService();
            // The expected rate is recomputed by CalorieBurnedPerStep. Both the per-patient select
            // and the all-users listing must return exactly this decimal.
            decimal rate = GeneralMethods.CalorieBurnedPerStep();
            Assert.Equal(rate, patientService.SelectASSettingsByPatientID(SelectedPatientId).CalorieBurnedPerStep);
            Assert.Equal(rate, patientService.SelectAllActivitySensorSettings().Single(s => s.PatientID == SelectedPatientId).CalorieBurnedPerStep);
        }

        [Fact]
        public void ActivitySettingsAreListedAndQueuedWithTheirStoredGoalAlarmAndDeviceFields()
        {
            // ucASSetting: a goal of 8000 steps.
            var patientService = new PatientService();
            ASSettings stored = patientService.SelectASSettingsByPatientID(SelectedPatientId);
            stored.GoalSteps = 8000;
            stored.RevisionCount++;
            // Only GoalSteps and RevisionCount change. The other stored fields are what the queued
            // copies are checked against.
            Assert.Equal(1, patientService.UpdateActivitySensorSettings(stored));

            // What is queued for the cloud (the user's new settings and the change) carries the stored values.
            Func<ASSettings, object[]> fields = s => new object[] { s.GoalUnit, s.AlarmStatus, s.MACAddress, s.UDID, s.Over100PctGoal, s.ActiveMode, s.isGoalReached };
            List<ASSettings> queued = new SynchronizationService().GetJsonDataRecordsListByUserID(SelectedPatientId)
                .Where(r => r.TableName == Enums.MedicationTableList.ASSettings.ToString()).Select(r => JsonConvert.DeserializeObject<ASSettings>(r.RecordData)).ToList();
            Assert.Equal(2, queued.Count);
            Assert.All(queued, q => Assert.Equal(fields(stored), fields(q)));
            // Over100PctGoal is true on the stored record, so the comparison above matched a set
            // flag and not just a default false.
            Assert.True(stored.Over100PctGoal);
            // HelperClass.SelectSettingsForAllUsers lists the device address as stored.
            Assert.Equal(stored.MACAddress, patientService.SelectAllActivitySensorSettings().Single(s => s.PatientID == SelectedPatientId).MACAddress);
        }

        [Fact]
        public void SavingUserDevicesReportsTheRowsWritten()
        {
            // ucUserDeviceSetting saves the devices of a user who has none yet, then saves them again.
            var patientService = new PatientService();
            // A factory, so each save gets fresh objects. It builds a row for every device, with
            // only DeviceId 1 selected and default.
            Func<List<UserDevices>> chosen = () => patientService.GetAllDevices().Select(d => new UserDevices
            {
                PatientId = SelectedPatientId, DeviceId = d.DeviceId, IsSelected = d.DeviceId == 1, IsDefault = d.DeviceId == 1, UserOnDevice = 0, UpdatedDate = DateTime.Now,
                Source = Source(Enums.TablePrefix.USD, Enums.MedicationTableList.UserDevices)
            }).ToList();
            // Precondition: the user has no device rows yet.
            Assert.Empty(patientService.GetUserDevicesByPatientIDWithoutDefault(SelectedPatientId));
            // The first save must report one row per device. The second save only has to report a
            // positive count, so its exact number is not fixed.
            Assert.Equal(chosen().Count, patientService.UserDevicesInsertUpdate(chosen()));
            Assert.True(patientService.UserDevicesInsertUpdate(chosen()) > 0);
        }

        [Fact]
        public void BackupOfOneUserKeepsOnlyThatUser()
        {
            AddBloodPressure(DateTime.Today.AddHours(8), 120);
            int benId = CreateAndSelectUser("Ben", "Cole");
            // Readings are added before and after Ben is created: 120 at 08:00 and 140 at 09:00.
            // Only the 120 reading belongs to the user that the backup keeps.
            AddBloodPressure(DateTime.Today.AddHours(9), 140);

            // hypbkpSingleData_Click: the whole database is copied, then the copy is trimmed.
            string copy = Path.Combine(DatabaseFolder, "Anna Berg.evmeria");
            // File.Copy throws if the target already exists, so DatabaseFolder must not hold a
            // file with this name.
            File.Copy(DatabasePath, copy);
            // DeleteDataForBackUp works on the copy's path and must return 0.
            Assert.Equal(0, new PatientService().DeleteDataForBackUp(SelectedPatientId, copy));

            // The live database still lists both patients.
            Assert.Equal(2, new PatientService().SelectPatient().Count);
            // Changes the static connection string, so every service created after this line reads
            // the copy instead of the live database.
            ConnectionClass.strConnectionString = ConnectionStringFor(copy);
            Patient anna = Assert.Single(new PatientService().SelectPatient());
            Assert.Equal(SelectedPatientId, anna.PatientID);
            Assert.Equal(120, Assert.Single(new MeasurementsService().SelectMeasurementsByPatientId(SelectedPatientId)).Systolic);
            // Ben's reading must be absent from the copy, while the kept user's single reading is
            // 120.
            Assert.Empty(new MeasurementsService().SelectMeasurementsByPatientId(benId));
        }

        [Fact]
        public void ChangesAreHandedToTheSynchronizationAndCloudRecordsAreStored()
        {
            var medicationService = new MedicationService();
            var syncService = new SynchronizationService();
            // The new user's own records wait in the queue.
            int queued = syncService.GetJsonDataRecordsListByUserID(SelectedPatientId).Count;
            Assert.True(syncService.IsSynchronizationQueueHasdata(SelectedPatientId));

            Medication medication = NewMedication(SelectedPatientId, "Aspirin");
            // InsertMedication reports success as the string "1".
            Assert.Equal("1", medicationService.InsertMedication(medication));
            AddBloodPressure(DateTime.Today.AddHours(8), 120);

            List<JsonDataRecordsList> records = syncService.GetJsonDataRecordsListByUserID(SelectedPatientId);
            // Exactly two entries are added, one for the medication and one for the reading.
            Assert.Equal(queued + 2, records.Count);
            Medication sent = JsonConvert.DeserializeObject<Medication>(records.Single(r => r.TableName == Enums.MedicationTableList.Medication.ToString()).RecordData);
            Assert.Equal(new object[] { "Aspirin", medication.Source }, new object[] { sent.MedicationName, sent.Source });
            // Shared static counters in objUserSyncDownload must each read 1 after one medication
            // and one reading.
            Assert.Equal(1, GeneralDeclaration.objUserSyncDownload.MedicationLastCount);
            Assert.Equal(1, GeneralDeclaration.objUserSyncDownload.MeasurementsLastCount);
            Assert.NotNull(medicationService.SelectMedicationsforsynchronization(SelectedPatientId));
            Assert.NotNull(new MeasurementsService().SelectMeasurementsforsynchronization(SelectedPatientId));

            // ucUser.SetDownloadRequestObject download: a medication made on another device, then a later change of it.
            var fromCloud = new Medication
            {
                PatientId = SelectedPatientId, MedicationName = "Ramipril", Strength = 5m, StrengthUnit = "Milligrams", Dose = 1m, DoseUnit = "Tablets", HowTaken = "Oral",
                HowOftenTaken = string.Empty, ReasonForTaking = string.Empty, Note = string.Empty, RevisionCount = 1, CreatedDate = DateTime.Now.AddDays(-1),
                GlobalTime = DateTime.UtcNow.AddDays(-1), Source = "IO314ABCDEFMED000001"
            };
            // The first download inserts the record and returns a one-element list holding 1.
            Assert.Equal(new[] { 1 }, medicationService.InsertUpdateSyncResponceforMedications(new List<Medication> { fromCloud }));
            Assert.Equal(5m, medicationService.SelectMedicationByPatientId(SelectedPatientId).Single(m => m.MedicationName == "Ramipril").Strength);
            fromCloud.Strength = 10m;
            fromCloud.RevisionCount = 2;
            // GlobalTime moves to now and RevisionCount to 2, so this copy is newer than the
            // stored one and is applied.
            fromCloud.GlobalTime = DateTime.UtcNow;
            Assert.Equal(new[] { 1 }, medicationService.InsertUpdateSyncResponceforMedications(new List<Medication> { fromCloud }));
            // An older copy of the same record changes nothing.
            fromCloud.Strength = 20m;
            // A GlobalTime two days back is older than the stored change, so no result is returned
            // and Strength stays 10 rather than 20.
            fromCloud.GlobalTime = DateTime.UtcNow.AddDays(-2);
            Assert.Empty(medicationService.InsertUpdateSyncResponceforMedications(new List<Medication> { fromCloud }));
            Assert.Equal(10m, medicationService.SelectMedicationByPatientId(SelectedPatientId).Single(m => m.MedicationName == "Ramipril").Strength);
            // What came from the cloud is not queued to be sent back.
            Assert.Equal(queued + 2, syncService.GetJsonDataRecordsListByUserID(SelectedPatientId).Count);
        }

        [Fact]
        public void CloudMedicationWithoutNoteIsStoredAndUpdated()
        {
            var medicationService = new MedicationService();
            // Like the previous cloud medication but with Note left unset. RevisionCount stays 1
            // on the update, and only GlobalTime moves forward, yet the new Strength of 10 must
            // still be stored.
            var fromCloud = new Medication
            {
                PatientId = SelectedPatientId, MedicationName = "Ramipril", Strength = 5m, StrengthUnit = "Milligrams", Dose = 1m, DoseUnit = "Tablets", HowTaken = "Oral",
                HowOftenTaken = string.Empty, ReasonForTaking = string.Empty, RevisionCount = 1, CreatedDate = DateTime.Now.AddDays(-1),
                GlobalTime = DateTime.UtcNow.AddDays(-1), Source = "IO314ABCDEFMED000001"
            };
            Assert.Equal(new[] { 1 }, medicationService.InsertUpdateSyncResponceforMedications(new List<Medication> { fromCloud }));
            fromCloud.Strength = 10m;
            fromCloud.GlobalTime = DateTime.UtcNow;
            Assert.Equal(new[] { 1 }, medicationService.InsertUpdateSyncResponceforMedications(new List<Medication> { fromCloud }));
            Assert.Equal(10m, medicationService.SelectMedicationByPatientId(SelectedPatientId).Single(m => m.MedicationName == "Ramipril").Strength);
        }

        [Fact]
        public void CloudMasterMedicationIsStoredNextToExistingOnes()
        {
            var medicationService = new MedicationService();
            var aspirin = new MedicationMaster { MedicationId = 1, MedicationName = "Aspirin", CreatedDate = DateTime.Now, GlobalTime = DateTime.UtcNow };
            var ramipril = new MedicationMaster { MedicationId = 2, MedicationName = "Ramipril", CreatedDate = DateTime.Now, GlobalTime = DateTime.UtcNow };
            // The two master entries, with IDs 1 and 2, are inserted in separate calls. Both must
            // then be listed, compared after sorting by name.
            Assert.Equal(new[] { 1 }, medicationService.InsertUpdateSyncResponceforMedicationMaster(new List<MedicationMaster> { aspirin }));
            Assert.Equal(new[] { 1 }, medicationService.InsertUpdateSyncResponceforMedicationMaster(new List<MedicationMaster> { ramipril }));
            Assert.Equal(new[] { "Aspirin", "Ramipril" }, medicationService.GetallmedicationMasterlist().Select(m => m.MedicationName).OrderBy(n => n));
        }

        [Fact]
        public void CloudPictureOfOneUserLeavesAnotherUsersPictureAlone()
        {
            // ucUser.Save: two users made on this PC, each with a picture.
            var patientService = new PatientService();
            Patient ben = PatientFromForm("Ben", "Cole");
            ben.LocalProfileImage = new byte[] { 1, 2, 3 };
            int benId = CreateUser(ben);
            Patient cara = PatientFromForm("Cara", "Dahl");
            cara.LocalProfileImage = new byte[] { 4, 5, 6 };
            // Ben is only created, while Cara is created and also selected. Each gets a different
            // three-byte picture.
            int caraId = SelectUser(CreateUser(cara));

            // ucUser.SetDownloadRequestObject download for Cara: her picture was removed on another device.
            UserProfilePicture removed = patientService.SelectAllUserProfilePicture().Single(p => p.PatientId == caraId);
            removed.IsDeleted = true;
            removed.ImageData = null;
            removed.GlobalTime = DateTime.UtcNow.AddMinutes(1);
            removed.UpdatedSource = "IO314ABCDEFUPP000001";
            patientService.InsertUpdateSyncResponceforUserProfilePicture(new List<UserProfilePicture> { removed });

            // Only Cara's picture is cleared, and Ben's bytes must come back unchanged.
            Assert.Null(patientService.SelectPatientByID(caraId).LocalProfileImage);
            Assert.Equal(new byte[] { 1, 2, 3 }, patientService.SelectPatientByID(benId).LocalProfileImage);
        }

        [Fact]
        public void CloudDeviceChoiceOfOneUserLeavesAnotherUsersDevicesAlone()
        {
            // ucUserDeviceSetting: Anna and Ben, both made on this PC, choose the BM58.
            var patientService = new PatientService();
            // Builds rows for every device for the given patient, with only device 1 chosen and
            // default. No Source is set here.
            Func<int, List<UserDevices>> bm58Chosen = id => patientService.GetAllDevices().Select(d => new UserDevices
            {
                PatientId = id, DeviceId = d.DeviceId, IsSelected = d.DeviceId == 1, IsDefault = d.DeviceId == 1, UserOnDevice = 0, UpdatedDate = DateTime.Now
            }).ToList();
            patientService.UserDevicesInsertUpdate(bm58Chosen(SelectedPatientId));
            int benId = CreateAndSelectUser("Ben", "Cole");
            patientService.UserDevicesInsertUpdate(bm58Chosen(benId));

            // ucUser.SetDownloadRequestObject download for Ben: the BM58 given up on another device.
            var givenUp = new UserDevices
            {
                PatientId = benId, DeviceId = 1, IsSelected = false, IsDefault = false, UserOnDevice = 0, PowerSavingMode = false, CreatedDate = DateTime.Now,
                GlobalTime = DateTime.UtcNow.AddMinutes(1), Revision = 1, RevisionCount = 2, UpdatedSource = "IO314ABCDEFUSD000001",
                Source = patientService.GetUserDevicesByPatientIDWithoutDefault(benId).Single(d => d.DeviceId == 1).Source
            };
            // givenUp uses Ben's stored Source for device 1, so the download refers to that row.
            // Its GlobalTime is one minute ahead and its RevisionCount is 2.
            Assert.Equal(new[] { 1 }, patientService.InsertUpdateSyncResponceforuserDevices(new List<UserDevices> { givenUp }));

            // Ben no longer has a default blood pressure monitor. The first user's default is
            // still device 1, and ?. makes a missing row fail the equality instead of throwing.
            Assert.Null(patientService.GetDefaultUserDeviceByPatientIDForDeviceClasses(benId, (int)Enums.DeviceClassName.BloodPressureMonitor));
            Assert.Equal(1, patientService.GetDefaultUserDeviceByPatientIDForDeviceClasses(SelectedPatientId, (int)Enums.DeviceClassName.BloodPressureMonitor)?.DeviceId);
        }

        [Fact]
        public void TheNextUploadStartsAfterTheLastSuccessfulSynchronization()
        {
            // ucUser.SynchronizationProcess: with no finished synchronization the cut-off is the earliest date.
            var patientService = new PatientService();
            // Before any synchronization has finished, the cut-off is DateTime.MinValue.
            Assert.Equal(DateTime.MinValue, patientService.GetLastSyncdate());

            // ucUser.UploadRequest: a synchronization ends with success, a later one does not.
            DateTime start = DateTime.UtcNow.AddSeconds(-1);
            // The ID returned by InsertsynchronizationHistory goes straight into
            // UpdatesynchronizationHistory, which sets that run's status to Success. The second
            // run is set to Fail.
            patientService.UpdatesynchronizationHistory((int)Enums.SynchronizationStatus.Success, patientService.InsertsynchronizationHistory(SelectedPatientId));
            DateTime end = DateTime.UtcNow.AddSeconds(1);
            patientService.UpdatesynchronizationHistory((int)Enums.SynchronizationStatus.Fail, patientService.InsertsynchronizationHistory(SelectedPatientId));

            // The cut-off must fall within a second on either side of the successful run.
            Assert.InRange(patientService.GetLastSyncdate(), start, end);
        }
    }
}
