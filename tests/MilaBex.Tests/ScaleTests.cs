/*
 * Tests ScaleMeasurementService on the database that ClientUserDatabase provides. It covers manual
 * weight readings, target weights, waist-to-hip ratios, readings prepared from a scale transfer,
 * and readings synced from the cloud. Edits copy the stored id, source and revision onto a freshly
 * built object and derive UpdatedSource from the source. Deletes pass only the id and
 * UpdatedSource and return how many rows went. Manual readings are checked through List, a 30-day
 * window ending today.
 */
namespace MilaBex.Tests
{
    /// <summary>
    /// Scale readings as chAddEditScaleMeasurement saves them, listed by ucScaleDataGrid, deleted by
    /// ucScaleData and shown by ucOverviewOfScale; target weights (chAddEditTargetWeight, chShowTargetWeight),
    /// waist-to-hip ratios (chAddEditWHR, ChShowWHR) and a scale's transfer (ucHeader, ChScaleShowDataTransfer).
    /// </summary>
    public class ScaleTests : ClientUserDatabase
    {
        /// <summary>
        /// One service instance per test object, shared by List and by every test.
        /// </summary>
        private readonly ScaleMeasurementService service = new ScaleMeasurementService();

        private List<ScaleMeasurement> List()
        {
            // Returns the selected patient's scale readings from 29 days ago through today.
            return service.GetScaleMeasurementsByPatientIdWithDateRange(GeneralDeclaration.currentSelectedPatientId, DateTime.Today.AddDays(-29), DateTime.Today, false);
        }

        [Fact]
        public void ReadingIsAddedEditedListedShownLastAndDeleted()
        {
            DateTime day = DateTime.Today.AddDays(-2);
            Assert.Equal("1", service.InsertManualScaleMeasurement(ScaleByHand(day, new TimeSpan(7, 30, 0), 72.5m, 21.4m)));
            // The same day, time and values as the reading just saved are refused as a duplicate.
            Assert.Equal("Duplicate record found.", service.InsertManualScaleMeasurement(ScaleByHand(day, new TimeSpan(7, 30, 0), 72.5m, 21.4m)));
            // This reading is five days old, still inside List's 30-day window, so the delete
            // below counts two rows.
            Assert.Equal("1", service.InsertManualScaleMeasurement(ScaleByHand(day.AddDays(-3), new TimeSpan(7, 0, 0), 73m, 22m)));

            // The other reading lies on another day, so this filter picks out the first one.
            ScaleMeasurement stored = List().Single(m => m.MeasurementDate.Date == day);
            Assert.Equal(72.5m, stored.WeightKg);
            Assert.Equal(21.4m, stored.BodyFatPct);
            Assert.True(stored.IsAddedManually);

            // Edit: the weight is typed anew; GetValuesFromUserControl keeps the stored identity and source.
            ScaleMeasurement edited = ScaleByHand(day, new TimeSpan(7, 30, 0), 71.8m, 21.4m);
            edited.IsAddMode = false;
            edited.ScaleMeasurementID = stored.ScaleMeasurementID;
            edited.Source = stored.Source;
            // The stored Revision is kept as it is, and RevisionCount is set to 1 on the edited
            // object.
            edited.Revision = stored.Revision;
            edited.RevisionCount = 1;
            edited.UpdatedSource = UpdatedSource(stored.Source);
            Assert.Equal("1", service.UpdateManualScaleMeasurement(edited));

            // ucOverviewOfScale: the latest reading.
            ScaleMeasurement last = service.SelectLastScaleMeasurementByPatientId(GeneralDeclaration.currentSelectedPatientId);
            Assert.Equal(71.8m, last.WeightKg);

            // ucScaleData: only the id and an updated source travel to the delete.
            var toDelete = List().Select(m => new ScaleMeasurement { ScaleMeasurementID = m.ScaleMeasurementID, UpdatedSource = UpdatedSource(m.Source) }).ToList();
            // The return value is the number of rows deleted, 2 here.
            Assert.Equal(2, service.DeleteScaleMeasurementList(toDelete));
            Assert.Empty(List());
        }

        [Fact]
        public void ReadingWithoutAMedicationListIsSaved()
        {
            ScaleMeasurement measure = ScaleByHand(DateTime.Today.AddDays(-1), new TimeSpan(8, 0, 0), 70m, null);
            // A null medication list must not stop the insert.
            measure.MeasurementMedicationRefToInsert = null;
            Assert.Equal("1", service.InsertManualScaleMeasurement(measure));
            Assert.Equal(70m, List().Single().WeightKg);
        }

        [Fact]
        public void TargetWeightIsAddedEditedShownAndDeletedAndAnOverlappingOneRefused()
        {
            // chAddEditTargetWeight.btnSave_Click in add mode (metric).
            Func<DateTime, DateTime, UserTargetWeight> target = (start, end) =>
            {
                // Builds a target from 80 kg to 75 kg, with the pound fields converted from
                // kilograms.
                var t = new UserTargetWeight
                {
                    PatientId = GeneralDeclaration.currentSelectedPatientId, TargetStartDate = start, TargetDate = end,
                    CurrentWeightKg = 80m, CurrentWeightPound = HelperMethods.ConvertToDecimal(GeneralMethods.ConvertKgToPound(80, true)),
                    TargetWeightKg = 75m, TargetWeightPound = HelperMethods.ConvertToDecimal(GeneralMethods.ConvertKgToPound(75, true)),
                    Comment = "summer", CreatedDate = DateTime.Now, RevisionCount = 1
                };
                t.Source = Source(Enums.TablePrefix.UTW, Enums.MedicationTableList.UserTargetWeight);
                return t;
            };
            // An InsertResult above zero marks a new target running from today to 60 days ahead.
            Assert.True(service.InsertUserTargetWeight(target(DateTime.Today, DateTime.Today.AddDays(60))).InsertResult > 0);
            // A target running from day 30 to day 90 overlaps the stored one, which ends on day
            // 60.
            UserTargetWeight overlapping = service.InsertUserTargetWeight(target(DateTime.Today.AddDays(30), DateTime.Today.AddDays(90)));
            Assert.Equal(-1, overlapping.InsertResult);
            // The refused insert returns -1 and carries day 60 as its TargetDate, the end date of
            // the stored target.
            Assert.Equal(DateTime.Today.AddDays(60), overlapping.TargetDate);

            // chShowTargetWeight and ucOverviewOfScale list the targets; editing changes the comment only.
            UserTargetWeight stored = service.GetUsertargetWeightByPatientId(GeneralDeclaration.currentSelectedPatientId).Single();
            Assert.Equal(75m, stored.TargetWeightKg);
            stored.Comment = "by July";
            stored.RevisionCount++;
            stored.UpdatedSource = UpdatedSource(stored.Source);
            // Only the comment and RevisionCount change; a result above zero means the update took
            // effect.
            Assert.True(service.UpdateUserTargetWeight(stored) > 0);
            Assert.Equal("by July", service.GetUsertargetWeightByPatientId(GeneralDeclaration.currentSelectedPatientId).Single().Comment);

            // Delete needs only the id and the UpdatedSource built for the edit.
            var toDelete = new List<UserTargetWeight> { new UserTargetWeight { TargetWeightId = stored.TargetWeightId, UpdatedSource = stored.UpdatedSource } };
            Assert.Equal(1, service.DeleteUsertargetWeightList(toDelete));
            Assert.Empty(service.GetUsertargetWeightByPatientId(GeneralDeclaration.currentSelectedPatientId));
        }

        [Fact]
        public void WaistToHipRatioIsAddedEditedListedAndDeletedAndASecondAtTheSameMinuteRefused()
        {
            // chAddEditWHR.GetValuesFromUserControl in add mode (metric), with the ratio as the dialog shows it.
            Func<UserWHRManagement> whr = () =>
            {
                var w = new UserWHRManagement
                {
                    PatientId = GeneralDeclaration.currentSelectedPatientId, MeasurementDate = DateTime.Today.AddDays(-1),
                    WaistCircumferenceCm = 85m, WaistCircumferenceInches = Math.Round(85m / 2.54m, 0),
                    HipCircumferenceCm = 100m, HipCircumferenceInches = Math.Round(100m / 2.54m, 0),
                    RevisionCount = 1, WHR = 0.85m, Comment = "", MeasurementTime = new DateTime().Add(new TimeSpan(8, 15, 0))
                };
                w.Source = Source(Enums.TablePrefix.UWM, Enums.MedicationTableList.UserWHRManagement);
                return w;
            };
            Assert.True(service.InsertUserWHR(whr()) > 0);
            // A second ratio on the same date at 08:15 is refused with -1.
            Assert.Equal(-1, service.InsertUserWHR(whr()));

            // ChShowWHR lists them; chAddEditWHR in edit mode changes the comment.
            UserWHRManagement stored = service.GetUserWHRByPatientId(GeneralDeclaration.currentSelectedPatientId).Single();
            Assert.Equal(0.85m, stored.WHR);
            // The stored inch value is the 33 rounded above.
            Assert.Equal(33m, stored.WaistCircumferenceInches);
            stored.Comment = "after run";
            stored.UpdatedSource = UpdatedSource(stored.Source);
            Assert.True(service.UpdateUserWHR(stored) > 0);
            Assert.Equal("after run", service.GetUserWHRByPatientId(GeneralDeclaration.currentSelectedPatientId).Single().Comment);

            var toDelete = new List<UserWHRManagement> { new UserWHRManagement { UserWHRId = stored.UserWHRId, UpdatedSource = stored.UpdatedSource } };
            Assert.Equal(1, service.DeleteUserWHRList(toDelete));
            Assert.Empty(service.GetUserWHRByPatientId(GeneralDeclaration.currentSelectedPatientId));
        }

        [Fact]
        public void TransferredReadingsAreSavedOnceAndAWeightOutOfRangeIsDropped()
        {
            // ucHeader.ProcessDiagnosticScaleData for a scale user mapped to the patient.
            GeneralDeclaration.patientList = new PatientService().SelectPatientFullName();
            DateTime day = DateTime.Today.AddDays(-1);
            var readings = new List<DC.DiagnosticScale>
            {
                new DC.DiagnosticScale { Date = day, Time = day.AddHours(6.5), WeightInKG = 68.4m, WeightInLb = 150.8m, BodyFat = 24.1m, Water = 55.2m, Muscles = 38.3m, BonesInKG = 3.1m, BonesInLb = 6.8m, AMR = 2400, BMR = 1500 },
                new DC.DiagnosticScale { Date = day, Time = day.AddHours(7), WeightInKG = 160m, WeightInLb = 352.7m }
            };
            // The reading is prepared in kilograms for patient SelectedPatientId and device BF100.
            // The second reading, at 160 kg, is expected to be dropped.
            Func<List<ScaleMeasurement>> prepare = () => new DataTransferService().PrepareMeasurementsFromRecivedDiagnosticScaleData(readings, Evmeria.DeviceCommunicator.SupportLib.Entity.General.Unit.Kg, 3, SelectedPatientId, (int)Enums.Devices.BF100);
            List<ScaleMeasurement> prepared = prepare();
            // Only the 68.4 kg reading is left after preparation.
            Assert.Equal(68.4m, prepared.Single().WeightKg);
            // The expected BMI assumes a height of 1.70 m: 68.4 / 2.89 = 23.67, rounded to 23.7.
            Assert.Equal(Math.Round(68.4m / (1.70m * 1.70m), 1), Math.Round(prepared.Single().BMI.Value, 1));

            // ChScaleShowDataTransfer.SaveScaleMeasurements: saved with the scale user's profile.
            var user = new UserDetailsFromDevice { UserID = SelectedPatientId, ActivityLevel = 3, Gender = 2, Height = 170, Birthday = new DateTime(1980, 5, 1) };
            // Each prepared reading is given RevisionCount 1 before saving.
            prepared.ForEach(m => m.RevisionCount = 1);
            // One reading is saved. The stored row below takes its pound weight from the reading,
            // 150.8, and its activity grade from the user profile, 3.
            Assert.Equal(1, service.InsertScaleMeasurement(prepared, user));
            ScaleMeasurement stored = List().Single();
            Assert.Equal(150.8m, stored.WeightPound);
            Assert.Equal(3, stored.ActivityGrade);
            // Transferred readings are stored as not added by hand.
            Assert.False(stored.IsAddedManually);

            // The same transfer again stores nothing (999: every reading was there).
            Assert.Equal(999, service.InsertScaleMeasurement(prepare(), user));
            Assert.Single(List());
        }

        [Fact]
        public void CloudReadingTakesTheIdOfTheScaleItNames()
        {
            // ucUser.SynchronizationProcess: a reading uploaded from another PC, where the BG64 has another id.
            DateTime day = DateTime.Today.AddDays(-1);
            var fromCloud = new ScaleMeasurement
            {
                PatientId = SelectedPatientId, MeasurementDate = day, MeasurementTimeWithDate = day.AddHours(7), WeightKg = 70m, WeightPound = 154.3m,
                DeviceId = 12, DeviceName = "BG64", IncludeInGraph = true, CreatedDate = DateTime.Now, GlobalTime = DateTime.UtcNow, RevisionCount = 1, Source = "IO314ABCDEFSCM000001"
            };
            // One result of 1 is expected for the single synced reading.
            Assert.Equal(new[] { 1 }, service.InsertUpdateSyncResponceforscale(new List<ScaleMeasurement> { fromCloud }));
            // The stored DeviceId is the local id of BG64, not the 12 the cloud reading carried.
            Assert.Equal((int)Enums.Devices.BG64, List().Single().DeviceId);
        }
    }
}
