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
    /// Sleep records as chSleepEditData saves them, ucSleepDataGrid lists them, ucSleepData deletes them
    /// and ucSleepBarChart charts them.
    /// </summary>
    public class SleepTests : TestDatabase
    {
        private readonly SleepMeasurementsService service = new SleepMeasurementsService();

        public SleepTests()
        {
            ManualReadingPatient.Create();
        }

        // chSleepEditData.GetValuesFromUserControl and btnSave_Click in add mode.
        private string Add(DateTime date, int hours, int awakeMinutes)
        {
            var measurement = new SleepMaster
            {
                PatientId = GeneralDeclaration.currentSelectedPatientId,
                Date = date,
                TotalSleep = service.convertHourMinuteToMinutes(hours, 0),
                Awake = service.convertHourMinuteToMinutes(0, awakeMinutes),
                GoalSleep = GeneralDeclaration.GoalSleep,
                IncludeInGraph = true,
                DeepSleep = service.convertHourMinuteToMinutes(hours, 0),
                Comment = "",
                MeasurementMedicationRefToInsert = new List<MeasurementMedicationRef>(),
                IsAddedManually = true,
                IsUpdatedManually = false,
                Revision = 1
            };
            measurement.Source = ManualReadingPatient.Source(Enums.TablePrefix.SLM, Enums.MedicationTableList.SleepMaster);
            return service.InsertMeasurementsSingle(measurement, true);
        }

        private List<SleepMaster> List()
        {
            return service.SelectMeasurementsByPatientIdWithDateRange(GeneralDeclaration.currentSelectedPatientId, DateTime.Today.AddDays(-29), DateTime.Today);
        }

        [Fact]
        public void SleepIsAddedEditedListedAndDeleted()
        {
            Assert.Equal("1", Add(DateTime.Today.AddDays(-1), 7, 20));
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
            measurement.UpdatedSource = ManualReadingPatient.UpdatedSource(Enums.SoftwarePrefix.PC, measurement.Source);
            Assert.Equal("1", service.UpdateMeasurements(measurement, (measurement.Date.Value - measure.Date.Value).TotalDays));
            SleepMaster edited = List().Single();
            Assert.Equal(new object[] { DateTime.Today.AddDays(-2), 480, 30, "restless", 2 }, new object[] { edited.Date, edited.TotalSleep, edited.Awake, edited.Comment, edited.Revision });

            // ucSleepData deletes the ticked rows and reports how many went.
            var ticked = new SleepMaster { SleepMasterId = edited.SleepMasterId, UpdatedSource = ManualReadingPatient.UpdatedSource(Enums.SoftwarePrefix.PC, edited.Source) };
            Assert.Equal(1, service.DeleteSelectedMeasurements(new List<SleepMaster> { ticked }));
            Assert.Empty(List());
        }

        [Fact]
        public void ChartShowsHoursPerPhase()
        {
            Add(DateTime.Today.AddDays(-3), 7, 30);
            SleepChartSeriesData night = service.GetSleepChartData(GeneralDeclaration.currentPatientDetails.PatientID, DateTime.Today.AddDays(-6), DateTime.Today).Single();
            Assert.Equal(DateTime.Today.AddDays(-3), night.MeasurementDate);
            Assert.Equal(new[] { 7.0, 0.0, 0.5, 7.5 }, new[] { night.DeepSleep, night.LightSleep, night.Awake, night.TotalSleep });
            Assert.Equal("07:00", night.TotalSleepValue);
        }

        [Fact]
        public void SecondNightOnTheSameDayIsADuplicate()
        {
            Add(DateTime.Today.AddDays(-1), 7, 20);
            Assert.Equal("Duplicate record found.", Add(DateTime.Today.AddDays(-1), 6, 0));
            Assert.Single(List());
        }
    }

    /// <summary>
    /// A patient saved the way ucUser.Save does on a fresh install, then selected as the header does, with
    /// the settings and release version App.OnStartup loads. Used by the sleep, pulse and temperature tests.
    /// </summary>
    internal static class ManualReadingPatient
    {
        internal static int Create()
        {
            GeneralDeclaration.settings = new SettingsService().SelectSettings();
            GeneralDeclaration.CurrentReleaseVersion = new CommonService().GetVersionDetail();
            GeneralDeclaration.currentSelectedPatientId = 0;
            var patient = new Patient
            {
                UserRoles = new List<UserInRole>
                {
                    new UserInRole { IsSelected = true, RoleId = (int)Enums.UserInRole.Admin },
                    new UserInRole { IsSelected = false, RoleId = (int)Enums.UserInRole.Normal }
                },
                PatientNo = "0", FirstName = "Mila", LastName = "Test", DOB = new DateTime(1980, 5, 1),
                HouseNumber = "", Street = "", City = "", State = "", Country = "", Telephone1 = "", Telephone2 = "",
                Email = "", CloudPassword = "", Gender = (short)Enums.Gender.Female, HeightFeet = 5, HeightInch = 7, HeightCm = 170,
                UserLevel = Enums.UserLevel.Advanced.ToString(), OnlineStorageMedium = Enums.OnlineStorage.None.ToString(),
                Password = "", Unit = 0, Zipcode = "", DeviceId = "******",
                UpgradedFromVersion = GeneralDeclaration.version.ToString(), IsInsertedInSyncQueue = true
            };
            patient.Source = SettingSource(Enums.TablePrefix.USE, 0);
            GlucoseSettings glucoseSettings = GeneralMethods.CreateDefaultGlucoseSettings();
            glucoseSettings.Source = SettingSource(Enums.TablePrefix.GLS, 0);
            var durations = new List<DeviceClassDurationSettings>();
            durations.AddRange(GeneralMethods.CreateDefaultDeviceClassDurationForBloodPresure());
            durations.AddRange(GeneralMethods.CreateDefaultDeviceClassDurationForGlucose());
            for (int i = 0; i < durations.Count; i++)
                durations[i].Source = SettingSource(Enums.TablePrefix.DDS, i);
            TemperatureSettings temperatureSettings = GeneralMethods.CreateDefaultTemperatureSettings();
            temperatureSettings.Source = SettingSource(Enums.TablePrefix.TMS, 0);
            GeneralMethods.height = 170;
            GeneralMethods.age = 44;
            GeneralMethods.gender = Enums.Gender.Female;
            ASSettings asSettings = GeneralMethods.CreateDefaultASSettings();
            asSettings.Source = SettingSource(Enums.TablePrefix.ASS, 0);
            var patientService = new PatientService();
            int id = patientService.InsertPatient(patient, glucoseSettings, durations, asSettings, new HVOnlineStorage(), new DiaryFilter(), temperatureSettings);
            Assert.True(id > 0);

            // HelperClass.SelectSettingsForAllUsers and GetUserDevicesForAllUsers, then the header's selection.
            GeneralDeclaration.GlucoseSettingsForAllUsers = patientService.SelectAllGlucoseSettings();
            GeneralDeclaration.DurationSettingsForAllUsers = patientService.GetAllDeviceDurationSettings();
            GeneralDeclaration.ASSettingsForAllUsers = patientService.SelectAllActivitySensorSettings();
            GeneralDeclaration.TemperatureSettingsForAllUsers = new TemperatureService().SelectAllTemperatureSettings();
            GeneralDeclaration.UserProfilePictureForAllUsers = patientService.SelectAllUserProfilePicture();
            GeneralDeclaration.AllUserDevices = patientService.GetAllUserDevices();
            GeneralDeclaration.currentSelectedPatientId = id;
            GeneralDeclaration.currentPatientDetails = patientService.SelectPatientByID(id);
            GeneralMethods.GetSettingsAndDevicesForCurrentUser(id);
            return id;
        }

        private static string SettingSource(Enums.TablePrefix tablePrefix, int index)
        {
            return GeneralMethods.GenerateSource(Enums.SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), "******", tablePrefix.ToString(), index);
        }

        internal static string UpdatedSource(Enums.SoftwarePrefix softwarePrefix, string source)
        {
            return GeneralMethods.UpdateSource(softwarePrefix.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, source);
        }

        /// <summary>
        /// A new manual reading's Source as the add dialogs build it: software prefix, version, the patient's
        /// device id, table prefix and the next counter of the table. The repositories read the counter back
        /// from characters 14 to 19 and store it under the table's LastUsedIdentity row, so the prefixes are
        /// the two-letter PC and the table's own three letters, and the counter is that table's row.
        /// </summary>
        internal static string Source(Enums.TablePrefix tablePrefix, Enums.MedicationTableList counterTable)
        {
            return GeneralMethods.GenerateSource(Enums.SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, tablePrefix.ToString(),
                new CommonService().GetLastUsedIdentity(GeneralDeclaration.currentSelectedPatientId, counterTable.ToString()).Counter);
        }
    }
}
