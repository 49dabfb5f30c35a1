using System;
using System.Collections.Generic;
using System.Linq;
using MilaBex.Core;
using MilaBex.Core.Entity;
using MilaBex.Service;
using Xunit;

namespace MilaBex.Tests
{
    /// <summary>
    /// The medication list (chAddEditMedication, ucMedicationData), its links to readings
    /// (chMeasurementMedicationRef) and the intakes (DiaryMedicationOverview, chAddEditMedicationTaken).
    /// </summary>
    public class MedicationTests : ClientPatientDatabase
    {
        /// <summary>
        /// A medication as chAddEditMedication.GetValuesFromUserControl builds it in Add mode.
        /// </summary>
        private static Medication NewMedication(int patientId, string name)
        {
            return new Medication
            {
                PatientId = patientId, MedicationName = name, Strength = 500m, StrengthUnit = "Milligrams", Dose = 2m, DoseUnit = "Tablets",
                HowTaken = "Oral", HowOftenTaken = "twice a day", ReasonForTaking = "pain", Note = string.Empty, RevisionCount = 1,
                Source = GeneralMethods.GenerateSource(Enums.SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId,
                    Enums.TablePrefix.MED.ToString(), new CommonService().GetLastUsedIdentity(patientId, Enums.MedicationTableList.Medication.ToString()).Counter)
            };
        }

        [Fact]
        public void MedicationIsAddedEditedAndDeleted()
        {
            int patientId = CreatePatient("Anna", "Berg");
            var service = new MedicationService();

            Assert.Equal("1", service.InsertMedication(NewMedication(patientId, "Ibuprofen")));
            Medication saved = Assert.Single(service.SelectMedicationByPatientId(patientId));
            Assert.Equal(500m, saved.Strength);
            Assert.Equal("2 Tablets", saved.DoseDisplayValue);
            Assert.Equal("500 mg", saved.StrengthDisplayValue);
            Assert.Equal("Oral", saved.HowTakenDisplayValue);

            // Edit mode: the form's values against the loaded medication, then UpdateMedication.
            Medication edited = NewMedication(patientId, "Ibuprofen");
            edited.MedicationId = saved.MedicationId;
            edited.Dose = 1m;
            edited.RevisionCount = saved.RevisionCount + 1;
            edited.Source = saved.Source;
            edited.UpdatedSource = GeneralMethods.UpdateSource(Enums.SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, saved.Source);
            Assert.True(saved.CheckIfMedicationChanged(edited, Enums.OperationMode.Edit.ToString()));
            Assert.Equal("1", service.UpdateMedication(edited));
            Medication reread = Assert.Single(service.SelectMedicationByPatientId(patientId));
            Assert.Equal(1m, reread.Dose);
            Assert.Equal(2, reread.RevisionCount);
            Assert.False(reread.CheckIfMedicationChanged(edited, Enums.OperationMode.Edit.ToString()));

            Assert.Equal(1, service.DeleteMedicationList(new List<Medication> { reread }));
            Assert.Empty(service.SelectMedicationByPatientId(patientId));
        }

        [Fact]
        public void MedicationNameMayBeUsedOnceAPatientAndAgainAfterDeleting()
        {
            int patientId = CreatePatient("Anna", "Berg");
            int otherId = CreatePatient("Ben", "Cole");
            var service = new MedicationService();

            Assert.Equal("1", service.InsertMedication(NewMedication(patientId, "Aspirin")));
            Assert.Equal("Duplicate record found.", service.InsertMedication(NewMedication(patientId, "Aspirin")));
            Assert.Equal("1", service.InsertMedication(NewMedication(otherId, "Aspirin")));
            Assert.Equal("1", service.InsertMedication(NewMedication(patientId, "Ramipril")));

            // Renaming one medication to another's name is refused.
            Medication ramipril = service.SelectMedicationByPatientId(patientId).Single(m => m.MedicationName == "Ramipril");
            ramipril.PatientId = patientId;
            ramipril.MedicationName = "Aspirin";
            Assert.Equal("Duplicate record found.", service.UpdateMedication(ramipril));

            service.DeleteMedicationList(service.SelectMedicationByPatientId(patientId).Where(m => m.MedicationName == "Aspirin").ToList());
            Assert.Equal("1", service.InsertMedication(NewMedication(patientId, "Aspirin")));
        }

        /// <summary>
        /// chMeasurementMedicationRef.GetSelectedMedication: the checked rows of the patient's medications.
        /// </summary>
        private static List<MeasurementMedicationRef> Checked(IEnumerable<Medication> medications, int? bpMeasurementId)
        {
            return medications.Select(m => new MeasurementMedicationRef
            {
                MedicationId = m.MedicationId, DoseDisplayValueOnly = m.DoseDisplayValueOnly, Dose = HelperMethods.ConvertToDecimal(m.DoseDisplayValueOnly),
                DoseUnit = m.DoseUnit, HowOftenTaken = m.HowOftenTaken, PatientId = GeneralDeclaration.currentSelectedPatientId, BPMeasurementId = bpMeasurementId
            }).ToList();
        }

        [Fact]
        public void MedicationIsLinkedToReadingsAndShownWithThem()
        {
            int patientId = CreatePatient("Anna", "Berg");
            var service = new MedicationService();
            service.InsertMedication(NewMedication(patientId, "Aspirin"));
            service.InsertMedication(NewMedication(patientId, "Ramipril"));
            ClientReadings.BloodPressure(patientId, DateTime.Today.AddHours(8), 120);
            ClientReadings.BloodPressure(patientId, DateTime.Today.AddHours(9), 130);
            List<int> readings = new MeasurementsService().SelectMeasurementsByPatientId(patientId).Select(m => m.MeasurementID).OrderBy(id => id).ToList();
            List<Medication> medications = service.SelectMedicationByPatientId(patientId);

            // Add mode on the first reading: both medications, then Edit mode keeps only Ramipril.
            Assert.Equal("2", service.InsertSingleMeasurementMedicationRef(Checked(medications, readings[0]), Enums.DeviceClassName.BloodPressureMonitor, readings[0]));
            Assert.Equal(new[] { "Aspirin", "Ramipril" }, service.SelectMedicationByMeasurementId(readings[0]).Select(m => m.MedicationName).OrderBy(n => n));
            GeneralDeclaration.CurrentSelectedDeviceClassName = Enums.DeviceClassName.BloodPressureMonitor;
            GeneralDeclaration.measurementMedicationRefForCurrentUser = service.SelectMeasurementMedicationRefs().Where(r => r.PatientId == patientId).ToList();
            Assert.Equal("Aspirin; Ramipril / after walk", GeneralMethods.GetCommentWithMedication(readings[0], "after walk"));
            Assert.Equal("1", service.InsertSingleMeasurementMedicationRef(Checked(medications.Where(m => m.MedicationName == "Ramipril"), readings[0]), Enums.DeviceClassName.BloodPressureMonitor, readings[0]));
            Assert.Equal("Ramipril", Assert.Single(service.SelectMedicationByMeasurementId(readings[0])).MedicationName);

            // MultiAdd: Aspirin on both readings, replacing what they had.
            Assert.Equal("2", service.InsertMultipleMeasurementMedicationRef(Checked(medications.Where(m => m.MedicationName == "Aspirin"), null), Enums.DeviceClassName.BloodPressureMonitor, readings));
            Assert.All(readings, id => Assert.Equal("Aspirin", Assert.Single(service.SelectMedicationByMeasurementId(id)).MedicationName));

            // Deleting a medication removes its links.
            service.DeleteMedicationList(medications.Where(m => m.MedicationName == "Aspirin").ToList());
            Assert.Empty(service.SelectMedicationByMeasurementId(readings[1]));
        }

        [Fact]
        public void MedicationTakenIsSavedShownInTheDiaryAndEdited()
        {
            int patientId = CreatePatient("Anna", "Berg");
            var service = new MedicationService();
            service.InsertMedication(NewMedication(patientId, "Aspirin"));
            service.InsertMedication(NewMedication(patientId, "Ramipril"));
            DateTime day = DateTime.Today.AddDays(-1);

            // DiaryMedicationOverview.btnSave_Click_1 for the two checked medications at 08:30.
            int counter = new CommonService().GetLastUsedIdentity(patientId, Enums.MedicationTableList.MedicationTaken.ToString()).Counter;
            List<MedicationTaken> taken = service.SelectMedicationByPatientId(patientId).Select((m, i) => new MedicationTaken
            {
                MedicationName = m.MedicationName, MedicationSource = m.Source, MedicationId = m.MedicationId, PatientId = patientId, MedicationTakenDate = day,
                MedicationTakenTime = new DateTime().Add(new TimeSpan(8, 30, 0)), Dose = m.Dose, DoseUnit = m.DoseUnit, Strength = m.Strength, StrengthUnit = m.StrengthUnit,
                HowTaken = m.HowTaken, HowOftenTaken = m.HowOftenTaken, ReasonForTaking = m.ReasonForTaking, Note = m.Note, CreatedDate = DateTime.Now, GlobalTime = DateTime.UtcNow,
                Source = GeneralMethods.GenerateSource(Enums.SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, Enums.TablePrefix.MET.ToString(), counter + i)
            }).ToList();
            var takenService = new MedicationTakenService();
            Assert.Equal(new[] { 0, 0 }, takenService.InsertMedicationTaken(taken));
            // The same intakes again are reported as already there.
            Assert.Equal(new[] { 1, 1 }, takenService.InsertMedicationTaken(taken));

            var filter = new DiaryFilter();
            var diaryService = new DiaryService();
            Assert.Equal(day, Assert.Single(diaryService.GetAllMeasurementDate(patientId, filter)));
            DiaryData diaryDay = Assert.Single(diaryService.GetDiaryData(patientId, day, day, filter));
            List<MedicationTaken> shown = diaryDay.DayWiseData.Cast<MedicationTaken>().OrderBy(m => m.MedicationName).ToList();
            Assert.Equal(new[] { "Aspirin", "Ramipril" }, shown.Select(m => m.MedicationName));
            Assert.Equal(new TimeSpan(8, 30, 0), shown[0].MedicationTakenTime.TimeOfDay);

            // chAddEditMedicationTaken in Edit mode: Aspirin at 09:15, one tablet.
            MedicationTaken edited = shown[0];
            edited.MedicationTakenTime = new DateTime().Add(new TimeSpan(9, 15, 0));
            edited.Dose = 1m;
            edited.UpdatedSource = GeneralMethods.UpdateSource(Enums.SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, edited.Source);
            Assert.Equal("1", takenService.UpdateMedicationTaken(edited));
            MedicationTaken reread = diaryService.GetDiaryData(patientId, day, day, filter).Single().DayWiseData.Cast<MedicationTaken>().Single(m => m.MedicationName == "Aspirin");
            Assert.Equal(new TimeSpan(9, 15, 0), reread.MedicationTakenTime.TimeOfDay);
            Assert.Equal(1m, reread.Dose);

            filter.IsAssociatedMedicationChecked = false;
            Assert.Empty(diaryService.GetAllMeasurementDate(patientId, filter));
        }

        [Fact]
        public void AddFormCountsAsChangedOnceAnythingIsEntered()
        {
            var loaded = new Medication();
            var empty = new Medication { MedicationName = string.Empty, StrengthUnit = string.Empty, DoseUnit = string.Empty, HowTaken = string.Empty, HowOftenTaken = string.Empty, ReasonForTaking = string.Empty, Note = string.Empty };
            Assert.False(loaded.CheckIfMedicationChanged(empty, Enums.OperationMode.Add.ToString()));
            empty.Note = "x";
            Assert.True(loaded.CheckIfMedicationChanged(empty, Enums.OperationMode.Add.ToString()));
        }
    }

    /// <summary>
    /// A fresh database with the statics App.OnStartup sets, and patients made as ucUser.Save makes them.
    /// </summary>
    public abstract class ClientPatientDatabase : TestDatabase
    {
        protected ClientPatientDatabase()
        {
            var commonService = new CommonService();
            GeneralDeclaration.settings = new SettingsService().SelectSettings();
            GeneralDeclaration.lstLookupDetails = commonService.GetAllLookupDetails(GeneralDeclaration.CurrentAppCulture);
            GeneralDeclaration.CurrentReleaseVersion = commonService.GetVersionDetail();
            GeneralDeclaration.AllDevices = new PatientService().GetAllDevices();
        }

        /// <summary>
        /// The patient ucUser.GetPatientDetailsFromUserControl and Save build, saved with its default
        /// settings; it becomes the selected patient.
        /// </summary>
        protected static int CreatePatient(string firstName, string lastName)
        {
            var patient = new Patient
            {
                PatientNo = "0", FirstName = firstName, LastName = lastName, DOB = new DateTime(1970, 5, 1), HouseNumber = string.Empty,
                Street = string.Empty, City = string.Empty, State = string.Empty, Country = string.Empty, Telephone1 = string.Empty,
                Telephone2 = string.Empty, Email = string.Empty, CloudPassword = string.Empty, Gender = (short)Enums.Gender.Female,
                HeightCm = 170, HeightFeet = 5, HeightInch = 7, UserLevel = Enums.UserLevel.Advanced.ToString(),
                OnlineStorageMedium = Enums.OnlineStorage.None.ToString(), Password = string.Empty, Unit = 0, Zipcode = string.Empty,
                UserRoles = new List<UserInRole>(), DeviceId = "******", UpgradedFromVersion = GeneralDeclaration.version, IsInsertedInSyncQueue = true
            };
            // The defaults come from the selected patient's settings once one is selected.
            GeneralDeclaration.currentSelectedPatientId = 0;
            string version = GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString();
            patient.Source = GeneralMethods.GenerateSource(Enums.SoftwarePrefix.PC.ToString(), version, patient.DeviceId, Enums.TablePrefix.USE.ToString(), 0);
            GlucoseSettings glucoseSettings = GeneralMethods.CreateDefaultGlucoseSettings();
            glucoseSettings.Source = GeneralMethods.GenerateSource(Enums.SoftwarePrefix.PC.ToString(), version, patient.DeviceId, Enums.TablePrefix.GLS.ToString(), 0);
            var durations = new List<DeviceClassDurationSettings>();
            durations.AddRange(GeneralMethods.CreateDefaultDeviceClassDurationForBloodPresure());
            durations.AddRange(GeneralMethods.CreateDefaultDeviceClassDurationForGlucose());
            for (int i = 0; i < durations.Count; i++)
                durations[i].Source = GeneralMethods.GenerateSource(Enums.SoftwarePrefix.PC.ToString(), version, patient.DeviceId, Enums.TablePrefix.DDS.ToString(), i);
            TemperatureSettings temperatureSettings = GeneralMethods.CreateDefaultTemperatureSettings();
            temperatureSettings.Source = GeneralMethods.GenerateSource(Enums.SoftwarePrefix.PC.ToString(), version, patient.DeviceId, Enums.TablePrefix.TMS.ToString(), 0);
            GeneralMethods.height = 170;
            GeneralMethods.age = 50;
            GeneralMethods.gender = Enums.Gender.Female;
            ASSettings asSettings = GeneralMethods.CreateDefaultASSettings();
            asSettings.Source = GeneralMethods.GenerateSource(Enums.SoftwarePrefix.PC.ToString(), version, patient.DeviceId, Enums.TablePrefix.ASS.ToString(), 0);

            int patientId = new PatientService().InsertPatient(patient, glucoseSettings, durations, asSettings, new HVOnlineStorage(), new DiaryFilter(), temperatureSettings);
            Assert.NotEqual(0, patientId);
            // HelperClass.SelectSettingsForAllUsers after the save.
            var patientService = new PatientService();
            GeneralDeclaration.GlucoseSettingsForAllUsers = patientService.SelectAllGlucoseSettings();
            GeneralDeclaration.DurationSettingsForAllUsers = patientService.GetAllDeviceDurationSettings();
            GeneralDeclaration.ASSettingsForAllUsers = patientService.SelectAllActivitySensorSettings();
            GeneralDeclaration.TemperatureSettingsForAllUsers = new TemperatureService().SelectAllTemperatureSettings();
            GeneralDeclaration.UserProfilePictureForAllUsers = patientService.SelectAllUserProfilePicture();
            GeneralDeclaration.AllUserDevices = patientService.GetAllUserDevices();
            GeneralMethods.GetSettingsAndDevicesForCurrentUser(patientId);
            GeneralDeclaration.currentSelectedPatientId = patientId;
            GeneralDeclaration.currentPatientDetails = new PatientService().SelectPatientByID(patientId);
            return patientId;
        }
    }
}
