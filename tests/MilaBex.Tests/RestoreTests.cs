using System.IO;
using MilaBex.Data;

namespace MilaBex.Tests
{
    /// <summary>
    /// Restore of a backup through DataMigration as chBackupRestoreData.DoMigration calls it: the backup is
    /// a database filled through the services, the target the program's own database. The startup
    /// migration's Easyfit import (HelperClass.DataMigrationForCurrentUser) goes through DataMigration the same way.
    /// </summary>
    public class RestoreTests : TestDatabase
    {
        private static readonly DateTime BPDate = new DateTime(2024, 3, 5), GlucoseDate = new DateTime(2024, 3, 6);
        private static readonly TimeSpan BPTime = new TimeSpan(7, 45, 10), GlucoseTime = new TimeSpan(21, 5, 0);

        [Fact]
        public void SystemRestoreBringsTheUserWithReadingsDatesAndLinks()
        {
            string backup = MakeBackup(() => AddUserWithReadings("Ann", "Lee"));
            new PatientService().SelectPatient(); // the program's database, made from the template

            new DataMigration.DataMigrationRepository().ExportAccessData(GeneralDeclaration.UserMachineCultureInfo, backup, DatabasePath, string.Empty, Enums.MigrationMode.RestoreApplication.ToString());

            Patient ann = new PatientService().SelectPatient().Single();
            Assert.Equal("Lee", ann.LastName);
            AssertReadingsOf(ann.PatientID);
        }

        [Fact]
        public void SingleUserRestoreBringsOnlyTheChosenUser()
        {
            int ownId = AddUserWithReadings("Own", "User");
            int annId = 0;
            string backup = MakeBackup(() =>
            {
                annId = AddUserWithReadings("Ann", "Lee");
                AddUserWithReadings("Bob", "Other");
            });

            // hypbkpSingleData_Click: the copy keeps only the chosen user; hyprstSingleData_Click
            // finds no local user of that name, so it comes in as a new user.
            File.Copy(backup, backup + ".single");
            new PatientService().DeleteDataForBackUp(annId, backup + ".single");
            Assert.Equal(string.Empty, new PatientService().GetBackUpDataOfSingleUser(backup + ".single"));
            new DataMigration.DataMigrationRepository().ExportAccessData(GeneralDeclaration.UserMachineCultureInfo, backup + ".single", DatabasePath, string.Empty, Enums.MigrationMode.SingleUserApplication.ToString());

            List<Patient> patients = new PatientService().SelectPatient();
            Assert.Equal(new[] { "User", "Lee" }, patients.Select(patient => patient.LastName));
            Assert.NotEqual(annId, patients[1].PatientID);
            AssertReadingsOf(patients[1].PatientID);
            AssertReadingsOf(ownId);
        }

        [Fact]
        public void SingleUserRestoreReplacesTheUserOfTheSameName()
        {
            int ownId = AddUserWithReadings("Ann", "Lee");
            string backup = MakeBackup(() => AddUserWithReadings("Ann", "Lee"));

            // hyprstSingleData_Click finds Ann Lee here too; DoMigration deletes her before the import.
            Assert.Equal("Ann#Lee", new PatientService().GetBackUpDataOfSingleUser(backup));
            new PatientService().DeletePatientForRestoreData("Ann", "Lee");
            new DataMigration.DataMigrationRepository().ExportAccessData(GeneralDeclaration.UserMachineCultureInfo, backup, DatabasePath, string.Empty, Enums.MigrationMode.SingleUserApplication.ToString());

            AssertReadingsOf(new PatientService().SelectPatient().Single().PatientID);
            Assert.Empty(new MeasurementsService().SelectMeasurementsByPatientId(ownId));
        }

        [Fact]
        public void EasyfitUsersAreImportedOnlyIntoADatabaseWithoutUsers()
        {
            string easyfit = MakeBackup(() => AddUserWithReadings("Piet", "Jansen"));
            new PatientService().SelectPatient(); // the template that HelperClass.DataMigrationForCurrentUser copies to Temp

            // The first start imports Easyfit's users; a later upgrade finds them among the migrated ones.
            new DataMigration.EasyfitDataMigration().EasyfitMigartion(GeneralDeclaration.UserMachineCultureInfo, easyfit, DatabasePath, DatabasePath);
            new DataMigration.EasyfitDataMigration().EasyfitMigartion(GeneralDeclaration.UserMachineCultureInfo, easyfit, DatabasePath, DatabasePath);

            Assert.Equal(new[] { "Jansen" }, new PatientService().SelectPatient().Select(patient => patient.LastName));
        }

        [Fact]
        public void MigrationIntoAFreshDatabaseBringsTheScaleProfileOfTheUser()
        {
            // MilaBex.Data's migration in DataMigrationMode: an older database moved into a copy of the template.
            string backup = MakeBackup(() =>
            {
                StartApp();
                CreateAndSelectUser("Zed", "One");
                int annId = CreateAndSelectUser("Ann", "Lee");
                new PatientService().DeletePatientForRestoreData("Zed", "One");
                new ScaleMeasurementService().InsertUserDetailsFromDevice(new UserDetailsFromDevice { UserID = annId, Height = 170m, Birthday = new DateTime(1980, 5, 1), Gender = 2, ActivityLevel = 3, TargetWeight = 65m });
            });
            new PatientService().SelectPatient(); // the template
            string copy = Path.Combine(DatabaseFolder, "Temp", "Evmeria.mdb");
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(DatabasePath, copy);

            new MilaBex.Data.DataMigrationRepository().ExportAccessData(backup, DatabasePath, copy, Enums.MigrationMode.DataMigrationMode.ToString());

            UserDetailsFromDevice profile = new ScaleMeasurementService().GetUserDetailsFromDeviceById();
            Assert.Equal(new object[] { new PatientService().SelectPatient().Single().PatientID, 170m }, new object[] { profile?.UserID, profile?.Height });
        }

        /// <summary>
        /// Fills a fresh database file beside the target through the services, then points the
        /// program back at the target.
        /// </summary>
        private string MakeBackup(Action fill)
        {
            string backup = Path.Combine(DatabaseFolder, "Backup.evmeria");
            string target = ConnectionClass.strConnectionString;
            ConnectionClass.strConnectionString = ConnectionStringFor(backup);
            fill();
            ConnectionClass.strConnectionString = target;
            return backup;
        }

        private static void AssertReadingsOf(int patientId)
        {
            Measurements bp = new MeasurementsService().SelectMeasurementsByPatientId(patientId).Single();
            Assert.Equal(new int?[] { 131, 85 }, new[] { bp.Systolic, bp.Diastolic });
            Assert.Equal(BPDate, bp.MeasurementDate.Value.Date);
            Assert.Equal(BPTime, bp.MeasurementTime.Value.TimeOfDay);

            // The glucose list grades readings by the user's targets, as after selecting the user.
            GeneralDeclaration.GlucoseSettingForCurrentUser = new PatientService().SelectAllGlucoseSettings().Single(settings => settings.PatientId == patientId);
            GlucoseMeasurement glucose = new GlucoseMeasurementService().GetAllGlucoseMeasurementByPatientId(patientId).Single();
            Assert.Equal(112m, glucose.SugarLevelMgDL);
            Assert.Equal(GlucoseDate, glucose.MeasurementDate.Date);
            Assert.Equal(GlucoseTime, glucose.MeasurementTime.Value.TimeOfDay);

            Medication medication = new MedicationService().SelectMedicationByPatientId(patientId).Single();
            Medication linked = new MedicationService().SelectMedicationByMeasurementId(glucose.GlucoseMeasurementID, Enums.DeviceClassName.BloodGlucoseMonitor).Single();
            Assert.Equal(new object[] { "Ramipril", medication.MedicationId }, new object[] { linked.MedicationName, linked.MedicationId });
        }

        /// <summary>
        /// A user as ucUser.Save makes one, with a blood pressure reading (chBPEditData) and a glucose
        /// reading that names a medication (chAddEditMedication, chAddEditGlucoseMeasurements).
        /// </summary>
        private static int AddUserWithReadings(string firstName, string lastName)
        {
            // Each user after a fresh start of the program on that database.
            StartApp();
            int patientId = CreateAndSelectUser(firstName, lastName);
            Assert.Equal("1", new MedicationService().InsertMedication(NewMedication(patientId, "Ramipril")));
            Assert.Equal("1", AddBloodPressure(BPDate + BPTime, 131, 85));
            Assert.Equal("1", AddInMgDl(GlucoseDate, GlucoseTime, 112m, Enums.SettingsGlucoseTimeBlocks.Dinner, Enums.GlucoseMealTiming.Pre, Checked(new MedicationService().SelectMedicationByPatientId(patientId), null)));
            return patientId;
        }
    }
}
