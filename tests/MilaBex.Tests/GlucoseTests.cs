/*
 * Exercises the glucose measurement service against the current user's database. Manual readings
 * are saved, refused as duplicates, edited, listed again after the display unit changes, and
 * deleted. Readings are graded per time slot for the distribution chart. Meter transfers are
 * converted, saved once, linked to medication and queued for synchronization. Each test reads back
 * through List, which covers the selected patient's last 30 days, so every reading a test adds is
 * dated one or two days back to fall inside that window. The unit switch writes the settings and
 * reloads them into GeneralDeclaration before the reading is listed again, and the listed values
 * then follow the new unit.
 */
namespace MilaBex.Tests
{
    /// <summary>
    /// Glucose readings as chAddEditGlucoseMeasurements saves them, listed by ucGlucoseData in the display
    /// unit chosen on ucGlucoseSetting and deleted there, graded by ucGlucoseDistributedAnalysis, and a
    /// meter's transfer (ucHeader, chShowGlucoseDataTransfer).
    /// </summary>
    public class GlucoseTests : ClientUserDatabase
    {
        /// <summary>
        /// xUnit builds a new class instance for every test, so this service instance carries
        /// nothing from one test to the next.
        /// </summary>
        private readonly GlucoseMeasurementService service = new GlucoseMeasurementService();

        /// <summary>
        /// Lists the selected patient's readings from 29 days ago through today.
        /// </summary>
        private List<GlucoseMeasurement> List()
        {
            return service.GetGlucoseMeasurementsByPatientIdWithDateRange(GeneralDeclaration.currentSelectedPatientId, DateTime.Today.AddDays(-29), DateTime.Today, false, "");
        }

        /// <summary>
        /// Runs a manual reading through add, edit, unit switch and delete. A second add with the
        /// same day, time, value, slot and timing gets the duplicate message, and once the reading
        /// is deleted the same slot accepts a new value.
        /// </summary>
        [Fact]
        public void ReadingIsAddedEditedListedInBothDisplayUnitsAndDeleted()
        {
            DateTime day = DateTime.Today.AddDays(-1);
            // The insert reports success as the string "1". 126 mg/dL is stored with 7.0 mmol/L
            // beside it (126 / 18), as the asserts below show.
            Assert.Equal("1", AddInMgDl(day, new TimeSpan(9, 0, 0), 126m, Enums.SettingsGlucoseTimeBlocks.Breakfast, Enums.GlucoseMealTiming.Post));
            Assert.Equal("Duplicate record found.", AddInMgDl(day, new TimeSpan(9, 0, 0), 126m, Enums.SettingsGlucoseTimeBlocks.Breakfast, Enums.GlucoseMealTiming.Post));

            GlucoseMeasurement stored = List().Single();
            // Under the default mg/dL display unit, SugarLevelForSettingsUnit gives back the mg/dL
            // value, and UnitDisplayText names that unit.
            Assert.Equal(Enums.GlucoseUnit.mg_dL.ToString(), stored.UnitDisplayText);
            Assert.Equal(126m, stored.SugarLevelForSettingsUnit);
            Assert.Equal(7.0m, stored.SugarLevelMMOLL);

            // Edit mode: the typed value anew, identity and source kept from the reading.
            var edited = new GlucoseMeasurement
            {
                PatientId = stored.PatientId, MeasurementDate = stored.MeasurementDate, MeasurementTime = stored.MeasurementTime,
                Unit = stored.Unit, SugarLevelMgDL = 140m, SugarLevelMMOLL = GeneralMethods.ConvertMGDLtoMMOL(140m), IncludeInGraph = true,
                Marking = stored.Marking, DeviceClassDurationSettingId = stored.DeviceClassDurationSettingId, Comment = "after walk",
                UpdatedDate = DateTime.Now, Revision = 1, RevisionCount = 1, IsAddedManually = true,
                GlucoseMeasurementID = stored.GlucoseMeasurementID, Source = stored.Source
            };
            // UpdatedSource is derived from the stored Source, and the id and Source themselves
            // are carried over unchanged from the listed reading.
            edited.UpdatedSource = UpdatedSource(stored.Source);
            // The update also reports success as "1". The new value of 140 goes in together with
            // its mmol/L counterpart, computed by GeneralMethods.
            Assert.Equal("1", service.UpdateManualGlucoseMeasurement(edited));

            // ucGlucoseSetting.SaveData with mmol/L ticked, then the settings reloaded for the user.
            GlucoseSettings settings = GeneralDeclaration.GlucoseSettingForCurrentUser;
            settings.DisplayUnit = Enums.GlucoseUnit.mmol_L.ToString();
            // The settings object is the global one, so the new unit and the raised revision are
            // already in memory before the database write.
            settings.RevisionCount++;
            var patientService = new PatientService();
            // UpdateGlucoseSettings returns the number of rows written, one for this user.
            Assert.Equal(1, patientService.UpdateGlucoseSettings(settings));
            // The all-users list is read back from the database first, and the current user's
            // settings and devices are then picked out of it, before the reading is listed again.
            GeneralDeclaration.GlucoseSettingsForAllUsers = patientService.SelectAllGlucoseSettings();
            GeneralMethods.GetSettingsAndDevicesForCurrentUser(GeneralDeclaration.currentSelectedPatientId);

            stored = List().Single();
            Assert.Equal(Enums.GlucoseUnit.mmol_L.ToString(), stored.UnitDisplayText);
            // 140 / 18 = 7.78, shown rounded to one decimal as 7.8, while the stored mg/dL value
            // stays at 140.
            Assert.Equal(7.8m, stored.SugarLevelForSettingsUnit);
            Assert.Equal(140m, stored.SugarLevelMgDL);
            Assert.Equal("after walk", stored.Comment);

            // Deletion uses only the id and UpdatedSource, so a bare row carrying those two values
            // is passed instead of the listed object.
            var toDelete = new List<GlucoseMeasurement> { new GlucoseMeasurement { GlucoseMeasurementID = stored.GlucoseMeasurementID, UpdatedSource = stored.UpdatedSource } };
            // DeleteGlucoseMeasurementList returns how many rows it removed.
            Assert.Equal(1, service.DeleteGlucoseMeasurementList(toDelete));
            Assert.Empty(List());
            // The deleted reading may be entered again.
            Assert.Equal("1", AddInMgDl(day, new TimeSpan(9, 0, 0), 140m, Enums.SettingsGlucoseTimeBlocks.Breakfast, Enums.GlucoseMealTiming.Post));
        }

        /// <summary>
        /// Four readings across three slots are entered the day before yesterday, plus an
        /// out-of-range one yesterday. The seven-day chart must then yield exactly one group per
        /// grade.
        /// </summary>
        [Fact]
        public void DistributionChartGradesEachSlotsAverageAgainstTheUsersTargetsAndLeavesOutAnImpossibleReading()
        {
            // The default targets are 70 to 160 mg/dL.
            DateTime day = DateTime.Today.AddDays(-2);
            // With the helper's default slot and timing, 06:30 lands in Pre_Breakfast (asserted
            // below). 60 is under the lower target of 70.
            AddInMgDl(day, new TimeSpan(6, 30, 0), 60m);
            AddInMgDl(day, new TimeSpan(12, 0, 0), 120m, Enums.SettingsGlucoseTimeBlocks.Lunch);
            // The two post-dinner readings share a slot and are averaged: (200 + 180) / 2 = 190,
            // above the upper target of 160.
            AddInMgDl(day, new TimeSpan(19, 30, 0), 200m, Enums.SettingsGlucoseTimeBlocks.Dinner, Enums.GlucoseMealTiming.Post);
            AddInMgDl(day, new TimeSpan(20, 0, 0), 180m, Enums.SettingsGlucoseTimeBlocks.Dinner, Enums.GlucoseMealTiming.Post);
            // 12 mg/dL is below what a meter can read: stored, but flagged invalid.
            AddInMgDl(day.AddDays(1), new TimeSpan(12, 0, 0), 12m, Enums.SettingsGlucoseTimeBlocks.Lunch);
            // The invalid reading is still listed, only flagged. The lunch group counting one
            // series below shows it is left out of grading; had it counted, 12 and 120 would
            // average 66 and fall below target.
            Assert.True(List().Single(m => m.SugarLevelMgDL == 12m).IsInvalidData);

            List<GlucoseChartData> groups = service.SelectGlucoseMeasurementsByPatientIdAndFiltersForDistributedChart(GeneralDeclaration.currentSelectedPatientId, DateTime.Today.AddDays(-6), DateTime.Today);
            // Groups come back ordered below, within, above, and each of them holds a single
            // series.
            Assert.Equal("BelowTarget WithinTarget AboveTarget", string.Join(" ", groups.Select(g => g.GlucoseTargetsGrade)));
            Assert.Equal(new[] { 1, 1, 1 }, groups.Select(g => g.SeriesCount));
            Assert.Equal(Enums.GlucoseTimeBlocks.Pre_Breakfast, groups[0].AllData.Single().GlucoseTimeBlock);
            Assert.Equal(190m, groups[2].AllData.Single().SugarLevel);
            Assert.Equal(Enums.GlucoseTimeBlocks.Post_Dinner, groups[2].AllData.Single().GlucoseTimeBlock);
        }

        /// <summary>
        /// A meter transfer reporting in mmol/L is prepared from the raw device data and saved, and
        /// an identical second transfer is skipped.
        /// </summary>
        [Fact]
        public void TransferredReadingsAreSavedOnce()
        {
            // ucHeader.ProcessBloodGlucoseData for a GL50 reporting in mmol/L.
            DateTime day = DateTime.Today.AddDays(-1);
            var readings = new List<DC.BloodGlucose>
            {
                new DC.BloodGlucose { Date = day, Time = day.AddHours(7), SugarInmgdL = 110, SugarInmmolL = 6.12m, SerialNumber = "GL50-1", MeasurementType = Evmeria.DeviceCommunicator.SupportLib.Entity.General.MeasurementType.BloodGlucoseFastingMeasure },
                new DC.BloodGlucose { Date = day, Time = day.AddHours(13.5), SugarInmgdL = 150, SugarInmmolL = 8.33m, SerialNumber = "GL50-1", MeasurementType = Evmeria.DeviceCommunicator.SupportLib.Entity.General.MeasurementType.BloodGlucoseAfterMealMeasure }
            };
            // Kept as a delegate so the same raw data can be prepared a second time into new
            // objects, rather than reusing the batch whose revision counts were already set.
            Func<List<GlucoseMeasurement>> prepare = () => new DataTransferService().PrepareMeasurementsFromRecivedGlucoseData(readings, (int)Enums.Devices.GL50, Enums.GlucoseUnit.mmol_L.ToString());
            List<GlucoseMeasurement> prepared = prepare();
            // Raw mmol/L values are rounded to one decimal: 6.12 becomes 6.1 and 8.33 becomes 8.3.
            Assert.Equal(new[] { 6.1m, 8.3m }, prepared.Select(m => m.SugarLevelMMOLL));
            // The slot follows from the time and the measurement type. A fasting reading at 07:00
            // is Pre_Breakfast, and an after-meal reading at 13:30 is Post_Lunch.
            Assert.Equal(new[] { Enums.GlucoseTimeBlocks.Pre_Breakfast.ToString(), Enums.GlucoseTimeBlocks.Post_Lunch.ToString() }, prepared.Select(m => m.DayDuration));

            // chShowGlucoseDataTransfer.saveMeasurements.
            prepared.ForEach(m => m.RevisionCount = 1);
            // InsertGlucoseMeasurement returns how many rows it added. The listed values are the
            // mg/dL 110 and 150 because the user's display unit is still mg/dL, not the meter's
            // mmol/L.
            Assert.Equal(2, service.InsertGlucoseMeasurement(prepared));
            Assert.Equal(new[] { 110m, 150m }, List().OrderBy(m => m.MeasurementTime).Select(m => m.SugarLevelForSettingsUnit));
            Assert.All(List(), m => Assert.Equal("GL50-1", m.SerialNumber));

            // The same transfer again adds nothing.
            Assert.Equal(0, service.InsertGlucoseMeasurement(prepare()));
            // After the repeated transfer only the first two rows exist, matching the zero it
            // returned.
            Assert.Equal(2, List().Count);
        }

        /// <summary>
        /// Both prepared readings carry the same checked medication. The link rows read back carry
        /// two different Source values, one for each reading.
        /// </summary>
        [Fact]
        public void MedicationTickedOnTwoTransferredReadingsIsLinkedUnderTwoSources()
        {
            // chShowGlucoseDataTransfer: the patient's medication ticked on both readings before saving.
            var medicationService = new MedicationService();
            int patientId = GeneralDeclaration.currentSelectedPatientId;
            medicationService.InsertMedication(NewMedication(patientId, "Metformin"));
            DateTime day = DateTime.Today.AddDays(-1);
            var readings = new List<DC.BloodGlucose>
            {
                new DC.BloodGlucose { Date = day, Time = day.AddHours(7), SugarInmgdL = 110, SugarInmmolL = 6.12m, SerialNumber = "GL50-1", MeasurementType = Evmeria.DeviceCommunicator.SupportLib.Entity.General.MeasurementType.BloodGlucoseFastingMeasure },
                new DC.BloodGlucose { Date = day, Time = day.AddHours(13.5), SugarInmgdL = 150, SugarInmmolL = 8.33m, SerialNumber = "GL50-1", MeasurementType = Evmeria.DeviceCommunicator.SupportLib.Entity.General.MeasurementType.BloodGlucoseAfterMealMeasure }
            };
            List<GlucoseMeasurement> prepared = new DataTransferService().PrepareMeasurementsFromRecivedGlucoseData(readings, (int)Enums.Devices.GL50, Enums.GlucoseUnit.mmol_L.ToString());
            // Checked gets no measurement id here, because the readings are only inserted on the
            // next line. Each link travels with its reading in MeasurementMedicationRefToInsert.
            prepared.ForEach(m => { m.RevisionCount = 1; m.MeasurementMedicationRefToInsert = Checked(medicationService.SelectMedicationByPatientId(patientId), null); });
            Assert.Equal(2, service.InsertGlucoseMeasurement(prepared));

            List<MeasurementMedicationRef> links = medicationService.GetSelectedMedicinesByPatientID(patientId, Enums.DeviceClassName.BloodGlucoseMonitor);
            // Two distinct sources show that each reading got its own link row instead of sharing
            // one.
            Assert.Equal(2, links.Select(l => l.Source).Distinct().Count());
        }

        /// <summary>
        /// The meter appears once per unit under a single DeviceName. The mg/dL row's name is
        /// looked up, and the other row with that name gives the mmol/L device id.
        /// </summary>
        [Fact]
        public void SwitchingAMetersUnitFindsTheMeterInTheOtherUnit()
        {
            // ucGlucoseSetting.ChangeGlucoseDevicesByUnit for a mg/dL user turning GL50 to mmol/L: the
            // row of the same DeviceName is shown.
            int deviceIdToHide = (int)Enums.Devices.GL50_mgdL;
            string deviceName = GeneralDeclaration.AllDevices.Where(data => data.DeviceId == deviceIdToHide).Select(data => data.DeviceName).FirstOrDefault();
            // If no other row shares the name, FirstOrDefault yields 0, which the assert would
            // reject.
            int deviceIdToShow = GeneralDeclaration.AllDevices.Where(data => data.DeviceName == deviceName && data.DeviceId != deviceIdToHide).Select(data => data.DeviceId).FirstOrDefault();
            Assert.Equal((int)Enums.Devices.GL50, deviceIdToShow);
        }

        /// <summary>
        /// Passing DateTime.MinValue for both range ends still lists yesterday's reading, while the
        /// unit argument keeps only readings saved in that unit.
        /// </summary>
        [Fact]
        public void ReadingsOfOneUnitAreListedWithoutDates()
        {
            Assert.Equal("1", AddInMgDl(DateTime.Today.AddDays(-1), new TimeSpan(9, 0, 0), 126m));
            Func<Enums.GlucoseUnit, List<GlucoseMeasurement>> inUnit = unit => service.GetGlucoseMeasurementsByPatientIdWithDateRange(GeneralDeclaration.currentSelectedPatientId, DateTime.MinValue, DateTime.MinValue, false, unit.ToString());
            Assert.Equal(126m, Assert.Single(inUnit(Enums.GlucoseUnit.mg_dL)).SugarLevelMgDL);
            Assert.Empty(inUnit(Enums.GlucoseUnit.mmol_L));
        }

        /// <summary>
        /// A null medication list must not stop a manual insert, which still reports "1".
        /// </summary>
        [Fact]
        public void ReadingSavedWithoutAMedicationListIsReportedSaved()
        {
            // The time is carried on the default date, so only its time of day matters. The
            // duration setting is the current user's first window.
            var measure = new GlucoseMeasurement
            {
                PatientId = SelectedPatientId, MeasurementDate = DateTime.Today.AddDays(-1), MeasurementTime = new DateTime().AddHours(9),
                Unit = Enums.GlucoseUnit.mg_dL.ToString(), SugarLevelMgDL = 126m, SugarLevelMMOLL = 7.0m, IncludeInGraph = true, Comment = "",
                IsAddedManually = true, RevisionCount = 1, DeviceClassDurationSettingId = GeneralDeclaration.DurationSettingsForCurrentUser.First().DeviceClassDurationSettingID,
                MeasurementMedicationRefToInsert = null, Source = Source(Enums.TablePrefix.GLM, Enums.MedicationTableList.GlucoseMeasurement)
            };
            Assert.Equal("1", service.InsertManualGlucoseMeasurement(measure));
            Assert.Equal(126m, List().Single().SugarLevelMgDL);
        }

        /// <summary>
        /// After a transfer, the synchronization queue holds one JSON record for the glucose table,
        /// and that JSON names the meter and the unit it reported in.
        /// </summary>
        [Fact]
        public void ReadingQueuedForSynchronizationNamesTheMeterItCameFrom()
        {
            // A GL50 transfer (chShowGlucoseDataTransfer.saveMeasurements), then the queue ucUser uploads.
            DateTime day = DateTime.Today.AddDays(-1);
            // No measurement type is given here, unlike in the other transfer readings.
            var readings = new List<DC.BloodGlucose> { new DC.BloodGlucose { Date = day, Time = day.AddHours(7), SugarInmgdL = 110, SugarInmmolL = 6.12m, SerialNumber = "GL50-1" } };
            List<GlucoseMeasurement> prepared = new DataTransferService().PrepareMeasurementsFromRecivedGlucoseData(readings, (int)Enums.Devices.GL50, Enums.GlucoseUnit.mmol_L.ToString());
            prepared.ForEach(m => m.RevisionCount = 1);
            Assert.Equal(1, service.InsertGlucoseMeasurement(prepared));

            // Single fails unless exactly one glucose record is queued for the one reading saved.
            string queued = new SynchronizationService().GetJsonDataRecordsListByUserID(SelectedPatientId).Single(r => r.TableName == Enums.MedicationTableList.GlucoseMeasurement.ToString()).RecordData;
            // The queued JSON is read back with Newtonsoft.Json into the same entity type to get
            // at the device fields.
            GlucoseMeasurement sent = Newtonsoft.Json.JsonConvert.DeserializeObject<GlucoseMeasurement>(queued);
            Assert.Equal(new[] { "GL50", Enums.GlucoseUnit.mmol_L.ToString() }, new[] { sent.DeviceName, sent.DeviceUnit });
        }
    }
}
