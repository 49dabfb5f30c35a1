using System;
using System.Collections.Generic;
using MilaBex.Core;
using MilaBex.Core.Entity;
using MilaBex.Service;
using static MilaBex.Core.Enums;

namespace MilaBex.Tests
{
    /// <summary>
    /// The steps the client takes before a handler runs, done through the same services: the start
    /// (App.OnStartup), creating a user (ucUser.Save) and choosing it (chSelectUser), and a reading
    /// built as chBPEditData.GetValuesFromUserControl builds it in add mode.
    /// </summary>
    internal static class ClientSteps
    {
        /// <summary>App.OnStartup: the release version and the blood pressure analysis filter.</summary>
        public static void StartApp()
        {
            GeneralDeclaration.CurrentReleaseVersion = new CommonService().GetVersionDetail();
            GeneralDeclaration.bloodPresureSearchTimeSlots = new List<TimePeriod> { TimePeriod.RESTOFTHEDAY };
            GeneralDeclaration.currentSelectedPatientId = 0;
            GeneralDeclaration.currentPatientDetails = new Patient();
            LoadSettingsForAllUsers();
        }

        /// <summary>The fields ucUser.GetPatientDetailsFromUserControl fills from the form (metric).</summary>
        public static Patient PatientFromForm(string firstName, string lastName)
        {
            return new Patient
            {
                UserRoles = new List<Core.Entity.UserInRole>
                {
                    new Core.Entity.UserInRole { RoleId = Convert.ToInt32(Enums.UserInRole.Admin), IsSelected = true },
                    new Core.Entity.UserInRole { RoleId = Convert.ToInt32(Enums.UserInRole.Normal), IsSelected = false }
                },
                PatientNo = "0", FirstName = firstName, LastName = lastName, DOB = new DateTime(1961, 4, 12),
                HouseNumber = string.Empty, Street = "Lindenweg 4", City = "Ulm", State = string.Empty, Country = string.Empty,
                Telephone1 = string.Empty, Telephone2 = string.Empty, Email = string.Empty, CloudPassword = string.Empty,
                Gender = (short)Gender.Male, HeightFeet = 5, HeightInch = 10, HeightCm = 178,
                UserLevel = UserLevel.Advanced.ToString(), OnlineStorageMedium = OnlineStorage.None.ToString(),
                Password = string.Empty, Unit = 0, Zipcode = "89073"
            };
        }

        /// <summary>
        /// ucUser.Save for a new user: default settings with their sources, then PatientService.InsertPatient.
        /// Returns the new id.
        /// </summary>
        public static int CreateUser(Patient patient, byte[] picture = null)
        {
            string version = GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString();
            patient.LocalProfileImage = picture;
            patient.DeviceId = "******";
            patient.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), version, patient.DeviceId, TablePrefix.USE.ToString(), 0);

            GlucoseSettings glucoseSettings = GeneralMethods.CreateDefaultGlucoseSettings();
            glucoseSettings.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), version, patient.DeviceId, TablePrefix.GLS.ToString(), 0);
            var durations = new List<DeviceClassDurationSettings>();
            durations.AddRange(GeneralMethods.CreateDefaultDeviceClassDurationForBloodPresure());
            durations.AddRange(GeneralMethods.CreateDefaultDeviceClassDurationForGlucose());
            for (int i = 0; i < durations.Count; i++)
                durations[i].Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), version, patient.DeviceId, TablePrefix.DDS.ToString(), i);
            TemperatureSettings temperatureSettings = GeneralMethods.CreateDefaultTemperatureSettings();
            temperatureSettings.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), version, patient.DeviceId, TablePrefix.TMS.ToString(), 0);
            GeneralMethods.height = patient.HeightCm.Value;
            GeneralMethods.age = (DateTime.Today - patient.DOB.Value).Days / 365;
            GeneralMethods.gender = Gender.Male;
            ASSettings asSettings = GeneralMethods.CreateDefaultASSettings();
            asSettings.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), version, patient.DeviceId, TablePrefix.ASS.ToString(), 0);
            patient.UpgradedFromVersion = GeneralDeclaration.version;
            patient.IsInsertedInSyncQueue = true;

            int patientId = new PatientService().InsertPatient(patient, glucoseSettings, durations, asSettings, new HVOnlineStorage(), new DiaryFilter(), temperatureSettings);
            LoadSettingsForAllUsers();
            return patientId;
        }

        /// <summary>chSelectUser: the chosen user becomes the current one.</summary>
        public static void SelectUser(int patientId)
        {
            GeneralDeclaration.currentSelectedPatientId = patientId;
            GeneralDeclaration.currentPatientDetails = new PatientService().SelectPatientByID(patientId);
        }

        /// <summary>A new user, created and chosen.</summary>
        public static int CreateAndSelectUser(string firstName, string lastName)
        {
            int patientId = CreateUser(PatientFromForm(firstName, lastName));
            SelectUser(patientId);
            return patientId;
        }

        /// <summary>
        /// chBPEditData.GetValuesFromUserControl in add mode, with the source btnSave_Click gives it.
        /// </summary>
        public static Measurements ReadingByHand(DateTime date, TimeSpan time, int systolic, int diastolic, int pulse, string comment = "")
        {
            var measurement = new Measurements
            {
                PatientId = GeneralDeclaration.currentSelectedPatientId,
                MeasurementDate = date,
                MeasurementTime = new DateTime().Add(time),
                Systolic = systolic,
                Diastolic = diastolic,
                Pulse = pulse,
                Comment = comment,
                HeartRhythmDisturbance = false,
                RestIndicator = true,
                IncludeInGraph = true,
                StressLevel = 5,
                MeasurementMedicationRefToInsert = new List<MeasurementMedicationRef>(),
                IsAddedManually = true,
                IsUpdatedManually = false,
                RevisionCount = 1
            };
            measurement.DeviceClassDurationSettingId = HelperMethods.GetDeviceClassDurationSettingId(measurement.MeasurementTime, Convert.ToInt32(DeviceClassName.BloodPressureMonitor), measurement.PatientId);
            measurement.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, TablePrefix.MEA.ToString(), new CommonService().GetLastUsedIdentity(measurement.PatientId, MedicationTableList.Measurements.ToString()).Counter);
            return measurement;
        }

        /// <summary>HelperClass.SelectSettingsForAllUsers: the duration settings the readings are sorted by.</summary>
        private static void LoadSettingsForAllUsers()
        {
            GeneralDeclaration.DurationSettingsForAllUsers = new List<DeviceClassDurationSettings>();
            GeneralDeclaration.DurationSettingsForAllUsers.AddRange(new PatientService().GetAllDeviceDurationSettings());
        }
    }
}
