/*
 * Drives the medication, medication-taken and diary services against the database the base class
 * provides, creating and selecting a user in each test. Medications are added, edited, kept unique
 * by name per patient and deleted. They are linked to blood pressure readings singly or in bulk,
 * and each new set of links replaces a reading's earlier set. Intakes are saved, found in the
 * diary under their day, edited, filtered out, and merged from the cloud by Source. Building a
 * reading's comment with its medication names relies on globals in GeneralDeclaration that the
 * test sets just before the call.
 */
namespace MilaBex.Tests
{
    /// <summary>
    /// The medication list (chAddEditMedication, ucMedicationData), its links to readings
    /// (chMeasurementMedicationRef) and the intakes (DiaryMedicationOverview, chAddEditMedicationTaken).
    /// </summary>
    public class MedicationTests : ClientDatabase
    {
        /// <summary>
        /// xUnit creates a new class instance per test, so this service holds nothing across tests.
        /// </summary>
        private readonly MedicationService service = new MedicationService();

        // A new user with Aspirin and Ramipril on the list.
        private int UserWithTwoMedications()
        {
            // The user is newly created and selected, so SelectMedicationByPatientId returns just
            // these two medications.
            int patientId = CreateAndSelectUser();
            service.InsertMedication(NewMedication(patientId, "Aspirin"));
            service.InsertMedication(NewMedication(patientId, "Ramipril"));
            return patientId;
        }

        /// <summary>
        /// Runs a medication through add, edit and delete. CheckIfMedicationChanged is true while
        /// the form's values differ from the loaded medication and false once they match.
        /// </summary>
        [Fact]
        public void MedicationIsAddedEditedAndDeleted()
        {
            int patientId = CreateAndSelectUser();

            Assert.Equal("1", service.InsertMedication(NewMedication(patientId, "Ibuprofen")));
            Medication saved = Assert.Single(service.SelectMedicationByPatientId(patientId));
            // The display strings are built from the stored fields: the dose with its unit, the
            // strength with its unit, and the route.
            Assert.Equal(500m, saved.Strength);
            Assert.Equal("2 Tablets", saved.DoseDisplayValue);
            Assert.Equal("500 mg", saved.StrengthDisplayValue);
            Assert.Equal("Oral", saved.HowTakenDisplayValue);

            // Edit mode: the form's values against the loaded medication, then UpdateMedication.
            Medication edited = NewMedication(patientId, "Ibuprofen");
            // The edit keeps the stored id and Source and raises RevisionCount by one, so the
            // reread record shows 2.
            edited.MedicationId = saved.MedicationId;
            edited.Dose = 1m;
            edited.RevisionCount = saved.RevisionCount + 1;
            edited.Source = saved.Source;
            edited.UpdatedSource = UpdatedSource(saved.Source);
            // Dose differs from the loaded value, so the edit counts as a change and may be saved.
            Assert.True(saved.CheckIfMedicationChanged(edited, Enums.OperationMode.Edit.ToString()));
            Assert.Equal("1", service.UpdateMedication(edited));
            Medication reread = Assert.Single(service.SelectMedicationByPatientId(patientId));
            Assert.Equal(1m, reread.Dose);
            Assert.Equal(2, reread.RevisionCount);
            // The reread record now matches the form, so nothing counts as changed any more.
            Assert.False(reread.CheckIfMedicationChanged(edited, Enums.OperationMode.Edit.ToString()));

            // DeleteMedicationList returns how many medications it removed.
            Assert.Equal(1, service.DeleteMedicationList(new List<Medication> { reread }));
            Assert.Empty(service.SelectMedicationByPatientId(patientId));
        }

        /// <summary>
        /// Names are unique per patient. The same name for another patient is accepted, renaming
        /// onto an existing name is refused, and deleting a medication frees its name.
        /// </summary>
        [Fact]
        public void MedicationNameMayBeUsedOnceAPatientAndAgainAfterDeleting()
        {
            int patientId = CreateAndSelectUser();
            int otherId = CreateAndSelectUser("Ben", "Cole");

            Assert.Equal("1", service.InsertMedication(NewMedication(patientId, "Aspirin")));
            Assert.Equal("Duplicate record found.", service.InsertMedication(NewMedication(patientId, "Aspirin")));
            Assert.Equal("1", service.InsertMedication(NewMedication(otherId, "Aspirin")));
            Assert.Equal("1", service.InsertMedication(NewMedication(patientId, "Ramipril")));

            // Renaming one medication to another's name is refused.
            Medication ramipril = service.SelectMedicationByPatientId(patientId).Single(m => m.MedicationName == "Ramipril");
            ramipril.PatientId = patientId;
            ramipril.MedicationName = "Aspirin";
            // The refused rename returns the same message string as a refused insert.
            Assert.Equal("Duplicate record found.", service.UpdateMedication(ramipril));

            // The list is filtered from this patient's medications only, so the other patient's
            // Aspirin stays.
            service.DeleteMedicationList(service.SelectMedicationByPatientId(patientId).Where(m => m.MedicationName == "Aspirin").ToList());
            Assert.Equal("1", service.InsertMedication(NewMedication(patientId, "Aspirin")));
        }

        /// <summary>
        /// Medications are linked to two hand-entered blood pressure readings, and each insert
        /// replaces the links a reading already had.
        /// </summary>
        [Fact]
        public void MedicationIsLinkedToReadingsAndShownWithThem()
        {
            int patientId = UserWithTwoMedications();
            AddBloodPressure(DateTime.Today.AddHours(8), 120);
            AddBloodPressure(DateTime.Today.AddHours(9), 130);
            // The ids are sorted so that readings[0] is the first reading added.
            List<int> readings = new MeasurementsService().SelectMeasurementsByPatientId(patientId).Select(m => m.MeasurementID).OrderBy(id => id).ToList();
            List<Medication> medications = service.SelectMedicationByPatientId(patientId);

            // Add mode on the first reading: both medications, then Edit mode keeps only Ramipril.
            Assert.Equal("2", service.InsertSingleMeasurementMedicationRef(Checked(medications, readings[0]), Enums.DeviceClassName.BloodPressureMonitor, readings[0]));
            Assert.Equal(new[] { "Aspirin", "Ramipril" }, service.SelectMedicationByMeasurementId(readings[0]).Select(m => m.MedicationName).OrderBy(n => n));
            GeneralDeclaration.CurrentSelectedDeviceClassName = Enums.DeviceClassName.BloodPressureMonitor;
            // The device class and the cached link list are set before the comment is built,
            // because GetCommentWithMedication receives only the reading id and the comment.
            GeneralDeclaration.measurementMedicationRefForCurrentUser = service.SelectMeasurementMedicationRefs().Where(r => r.PatientId == patientId).ToList();
            // The medication names are joined with "; ", and the reading's comment follows after "
            // / ".
            Assert.Equal("Aspirin; Ramipril / after walk", GeneralMethods.GetCommentWithMedication(readings[0], "after walk"));
            // A second single insert for the same reading replaces its links. With only Ramipril
            // checked, it writes one link and Aspirin drops off.
            Assert.Equal("1", service.InsertSingleMeasurementMedicationRef(Checked(medications.Where(m => m.MedicationName == "Ramipril"), readings[0]), Enums.DeviceClassName.BloodPressureMonitor, readings[0]));
            Assert.Equal("Ramipril", Assert.Single(service.SelectMedicationByMeasurementId(readings[0])).MedicationName);

            // MultiAdd: Aspirin on both readings, replacing what they had.
            Assert.Equal("2", service.InsertMultipleMeasurementMedicationRef(Checked(medications.Where(m => m.MedicationName == "Aspirin"), null), Enums.DeviceClassName.BloodPressureMonitor, readings));
            Assert.All(readings, id => Assert.Equal("Aspirin", Assert.Single(service.SelectMedicationByMeasurementId(id)).MedicationName));

            // Deleting a medication removes its links.
            service.DeleteMedicationList(medications.Where(m => m.MedicationName == "Aspirin").ToList());
            // After the bulk step the second reading had only Aspirin, so it ends with no
            // medication.
            Assert.Empty(service.SelectMedicationByMeasurementId(readings[1]));
        }

        /// <summary>
        /// Intakes for two medications are saved, reported as existing on a repeat, found in the
        /// diary for their day, edited, and then hidden by the diary filter.
        /// </summary>
        [Fact]
        public void MedicationTakenIsSavedShownInTheDiaryAndEdited()
        {
            int patientId = UserWithTwoMedications();
            DateTime day = DateTime.Today.AddDays(-1);

            // DiaryMedicationOverview.btnSave_Click_1 for the two checked medications at 08:30.
            int counter = new CommonService().GetLastUsedIdentity(patientId, Enums.MedicationTableList.MedicationTaken.ToString()).Counter;
            List<MedicationTaken> taken = service.SelectMedicationByPatientId(patientId).Select((m, i) => new MedicationTaken
            {
                MedicationName = m.MedicationName, MedicationSource = m.Source, MedicationId = m.MedicationId, PatientId = patientId, MedicationTakenDate = day,
                MedicationTakenTime = new DateTime().Add(new TimeSpan(8, 30, 0)), Dose = m.Dose, DoseUnit = m.DoseUnit, Strength = m.Strength, StrengthUnit = m.StrengthUnit,
                HowTaken = m.HowTaken, HowOftenTaken = m.HowOftenTaken, ReasonForTaking = m.ReasonForTaking, Note = m.Note, CreatedDate = DateTime.Now, GlobalTime = DateTime.UtcNow,
                Source = Source(Enums.TablePrefix.MET, counter + i)
            }).ToList();
            var takenService = new MedicationTakenService();
            // One flag comes back per intake: 0 when it was inserted and 1 when it already
            // existed. The repeat therefore gives 1, 1 and adds nothing.
            Assert.Equal(new[] { 0, 0 }, takenService.InsertMedicationTaken(taken));
            // The same intakes again are reported as already there.
            Assert.Equal(new[] { 1, 1 }, takenService.InsertMedicationTaken(taken));

            var filter = new DiaryFilter();
            var diaryService = new DiaryService();
            // The intake day is the only date, because the new user has nothing else recorded.
            Assert.Equal(day, Assert.Single(diaryService.GetAllMeasurementDate(patientId, filter)));
            DiaryData diaryDay = Assert.Single(diaryService.GetDiaryData(patientId, day, day, filter));
            // DayWiseData holds the day's entries as a general list. The cast works because only
            // intakes exist for this user.
            List<MedicationTaken> shown = diaryDay.DayWiseData.Cast<MedicationTaken>().OrderBy(m => m.MedicationName).ToList();
            Assert.Equal(new[] { "Aspirin", "Ramipril" }, shown.Select(m => m.MedicationName));
            Assert.Equal(new TimeSpan(8, 30, 0), shown[0].MedicationTakenTime.TimeOfDay);

            // chAddEditMedicationTaken in Edit mode: Aspirin at 09:15, one tablet.
            MedicationTaken edited = shown[0];
            // Intake times are carried on the default date, so only the time of day is compared.
            edited.MedicationTakenTime = new DateTime().Add(new TimeSpan(9, 15, 0));
            edited.Dose = 1m;
            // UpdatedSource is derived from the Source the diary returned for this intake.
            edited.UpdatedSource = UpdatedSource(edited.Source);
            Assert.Equal("1", takenService.UpdateMedicationTaken(edited));
            MedicationTaken reread = diaryService.GetDiaryData(patientId, day, day, filter).Single().DayWiseData.Cast<MedicationTaken>().Single(m => m.MedicationName == "Aspirin");
            Assert.Equal(new TimeSpan(9, 15, 0), reread.MedicationTakenTime.TimeOfDay);
            Assert.Equal(1m, reread.Dose);

            // With associated medication unticked the diary leaves intakes out, and the only date
            // disappears.
            filter.IsAssociatedMedicationChecked = false;
            Assert.Empty(diaryService.GetAllMeasurementDate(patientId, filter));
        }

        /// <summary>
        /// MedicationTakenDate carries a 14:30 time here, yet the diary still files the intake
        /// under its calendar day.
        /// </summary>
        [Fact]
        public void MedicationTakenWithItsTimeInTheDateIsShownUnderThatDay()
        {
            int patientId = UserWithTwoMedications();
            DateTime day = DateTime.Today.AddDays(-1);
            Medication aspirin = service.SelectMedicationByPatientId(patientId).Single(m => m.MedicationName == "Aspirin");
            var taken = new MedicationTaken
            {
                MedicationName = aspirin.MedicationName, MedicationSource = aspirin.Source, MedicationId = aspirin.MedicationId, PatientId = patientId,
                MedicationTakenDate = day.AddHours(14.5), MedicationTakenTime = new DateTime().AddHours(14.5), Dose = aspirin.Dose, DoseUnit = aspirin.DoseUnit,
                Strength = aspirin.Strength, StrengthUnit = aspirin.StrengthUnit, HowTaken = aspirin.HowTaken, CreatedDate = DateTime.Now, GlobalTime = DateTime.UtcNow,
                Source = Source(Enums.TablePrefix.MET, Enums.MedicationTableList.MedicationTaken, patientId)
            };
            Assert.Equal(new[] { 0 }, new MedicationTakenService().InsertMedicationTaken(new List<MedicationTaken> { taken }));

            DiaryData diaryDay = Assert.Single(new DiaryService().GetDiaryData(patientId, day, day, new DiaryFilter()));
            Assert.Equal("Aspirin", Assert.IsType<MedicationTaken>(Assert.Single(diaryDay.DayWiseData)).MedicationName);
        }

        /// <summary>
        /// In Add mode the form is compared with an empty Medication. Empty strings count as
        /// nothing entered, so the form counts as unchanged until one field, here Note, has text.
        /// </summary>
        [Fact]
        public void AddFormCountsAsChangedOnceAnythingIsEntered()
        {
            var loaded = new Medication();
            var empty = new Medication { MedicationName = string.Empty, StrengthUnit = string.Empty, DoseUnit = string.Empty, HowTaken = string.Empty, HowOftenTaken = string.Empty, ReasonForTaking = string.Empty, Note = string.Empty };
            Assert.False(loaded.CheckIfMedicationChanged(empty, Enums.OperationMode.Add.ToString()));
            empty.Note = "x";
            Assert.True(loaded.CheckIfMedicationChanged(empty, Enums.OperationMode.Add.ToString()));
        }

        /// <summary>
        /// A cloud intake is merged by its Source. The first call inserts it, and a second call
        /// with the same Source and a later GlobalTime updates the stored intake.
        /// </summary>
        [Fact]
        public void MedicationTakenFromTheCloudIsStoredAndThenUpdatedBySource()
        {
            int patientId = UserWithTwoMedications();
            DateTime day = DateTime.Today.AddDays(-1);
            Medication aspirin = service.SelectMedicationByPatientId(patientId).Single(m => m.MedicationName == "Aspirin");
            var fromCloud = new MedicationTaken
            {
                MedicationName = aspirin.MedicationName, MedicationSource = aspirin.Source, MedicationId = aspirin.MedicationId, PatientId = patientId,
                MedicationTakenDate = day, MedicationTakenTime = new DateTime().Add(new TimeSpan(8, 30, 0)), Strength = aspirin.Strength, StrengthUnit = aspirin.StrengthUnit,
                DoseUnit = aspirin.DoseUnit, HowTaken = aspirin.HowTaken, HowOftenTaken = aspirin.HowOftenTaken, ReasonForTaking = aspirin.ReasonForTaking, Note = "",
                CreatedDate = DateTime.Now, GlobalTime = DateTime.UtcNow, Revision = 1, Source = "IO314ABCDEFMET000001"
            };
            // No service or handler calls this merge yet, so the repository is called directly.
            var repository = new MilaBex.Data.MedicationTakenRepository();
            // Single on both levels requires that the merge left one diary day with exactly one
            // intake.
            Func<MedicationTaken> stored = () => new DiaryService().GetDiaryData(patientId, day, day, new DiaryFilter()).Single().DayWiseData.Cast<MedicationTaken>().Single();

            repository.InsertUpdateSyncResponceforMedicationMaster(new List<MedicationTaken> { fromCloud });
            // HowTaken reads back as Oral, the route copied from the Aspirin medication.
            Assert.Equal(new object[] { "Aspirin", "Oral" }, new object[] { stored().MedicationName, stored().HowTaken });

            // The same Source again updates that intake.
            fromCloud.MedicationName = "Aspirin forte";
            fromCloud.GlobalTime = DateTime.UtcNow.AddMinutes(1);
            // Because the Source is the same, the renamed record replaces the stored name instead
            // of adding a second intake, which would make stored fail.
            repository.InsertUpdateSyncResponceforMedicationMaster(new List<MedicationTaken> { fromCloud });
            Assert.Equal("Aspirin forte", stored().MedicationName);
        }
    }
}
