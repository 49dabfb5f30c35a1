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
    /// Temperature readings as chAddEditTemperatureMeasurement saves them in the unit chosen on
    /// ucTemperatureSetting, listed by ucTemperatureDataGrid and deleted by ucTemperatureData.
    /// </summary>
    public class TemperatureTests : TestDatabase
    {
        private readonly TemperatureService service = new TemperatureService();

        public TemperatureTests()
        {
            ManualReadingPatient.Create();
        }

        // chAddEditTemperatureMeasurement.GetValuesFromUserControl with Fahrenheit ticked, as btnSave_Click
        // then completes it in add mode.
        private string AddInFahrenheit(DateTime date, TimeSpan time, decimal fahrenheit)
        {
            var measure = new TemperatureMeasurement
            {
                MeasurementDate = date,
                MeasurementTime = date.Add(time),
                Comment = "",
                IncludeInGraph = true,
                IsAddedManually = true,
                MeasurementType = (int)Enums.TemperatureMeasurementType.FOREHEAD,
                IsNewRecord = true,
                Fahrenheit = fahrenheit,
                Celsius = Math.Round(((fahrenheit - 32) * 5) / 9, 2),
                IsAddMode = true,
                UpdatedDate = DateTime.Now,
                PatientId = GeneralDeclaration.currentSelectedPatientId,
                MeasurementMedicationRefToInsert = new List<MeasurementMedicationRef>()
            };
            measure.Source = ManualReadingPatient.Source(Enums.TablePrefix.TEM, Enums.MedicationTableList.TemperatureMeasurements);
            return service.InsertTemperatureMeasurementSingle(measure);
        }

        private List<TemperatureMeasurement> List()
        {
            return service.SelectTemperatureMeasurementsByPatientIdWithDateRange(GeneralDeclaration.currentSelectedPatientId, DateTime.Today.AddDays(-29), DateTime.Today);
        }

        [Fact]
        public void ReadingIsAddedEditedListedAndDeletedInTheUsersUnit()
        {
            // ucTemperatureSetting.SaveData with Fahrenheit ticked, then the settings reloaded for the user.
            TemperatureSettings current = GeneralDeclaration.TemperatureSettingsForCurrentUser;
            Assert.Equal((int)Enums.TemperatureUnit.Celsius, current.TemperatureUnit);
            var settings = new TemperatureSettings
            {
                TemperatureSettingsID = current.TemperatureSettingsID,
                PatientId = current.PatientId,
                TemperatureUnit = (int)Enums.TemperatureUnit.Fahrenheit,
                GlobalTime = current.GlobalTime,
                UpdatedSource = ManualReadingPatient.UpdatedSource(Enums.SoftwarePrefix.PC, current.Source)
            };
            Assert.Equal(1, service.UpdateTemperatureSettings(settings));
            GeneralDeclaration.TemperatureSettingsForAllUsers = service.SelectAllTemperatureSettings();
            GeneralMethods.GetSettingsAndDevicesForCurrentUser(GeneralDeclaration.currentSelectedPatientId);
            Assert.Equal((int)Enums.TemperatureUnit.Fahrenheit, GeneralDeclaration.TemperatureSettingsForCurrentUser.TemperatureUnit);

            DateTime day = DateTime.Today.AddDays(-1);
            Assert.Equal("1", AddInFahrenheit(day, new TimeSpan(7, 30, 0), 100.4m));
            TemperatureMeasurement measure = List().Single();
            Assert.Equal(new object[] { day.AddHours(7.5), 38.00m, "100.4 °F" }, new object[] { measure.MeasurementTime, measure.Celsius, measure.AvgValueAndAvgValueSemi });

            // chAddEditTemperatureMeasurement in edit mode: a later time and a lower value.
            measure.IsAddMode = false;
            var edited = new TemperatureMeasurement
            {
                MeasurementDate = day,
                MeasurementTime = day.Add(new TimeSpan(8, 0, 0)),
                Comment = "after paracetamol",
                IncludeInGraph = true,
                IsAddedManually = measure.IsAddedManually,
                IsUpdatedManually = false,
                MeasurementType = (int)Enums.TemperatureMeasurementType.FOREHEAD,
                IsNewRecord = true,
                Fahrenheit = 99.5m,
                Celsius = Math.Round(((99.5m - 32) * 5) / 9, 2),
                IsAddMode = false,
                UpdatedDate = DateTime.Now,
                PatientId = GeneralDeclaration.currentSelectedPatientId,
                TemperatureMeasurementID = measure.TemperatureMeasurementID,
                Source = measure.Source,
                DeviceId = measure.DeviceId,
                MeasurementMedicationRefToInsert = new List<MeasurementMedicationRef>()
            };
            edited.UpdatedSource = ManualReadingPatient.UpdatedSource(Enums.SoftwarePrefix.PC, edited.Source);
            Assert.Equal("1", service.UpdateTemperatureMeasurementById(edited));
            measure = List().Single();
            Assert.Equal(new object[] { day.AddHours(8), 37.50m, "99.5 °F", "after paracetamol" }, new object[] { measure.MeasurementTime, measure.Celsius, measure.AvgValueAndAvgValueSemi, measure.Comment });

            // ucTemperatureData deletes the ticked rows and reports how many went.
            var ticked = new TemperatureMeasurement { TemperatureMeasurementID = measure.TemperatureMeasurementID, UpdatedSource = ManualReadingPatient.UpdatedSource(Enums.SoftwarePrefix.PC, measure.Source) };
            Assert.Equal(1, service.DeleteSelectedTemperatureMeasurement(new List<TemperatureMeasurement> { ticked }));
            Assert.Empty(List());
        }

        [Fact]
        public void SameValueAtTheSameTimeIsADuplicate()
        {
            DateTime day = DateTime.Today.AddDays(-2);
            AddInFahrenheit(day, new TimeSpan(21, 15, 0), 98.6m);
            Assert.Equal("Duplicate record found.", AddInFahrenheit(day, new TimeSpan(21, 15, 0), 98.6m));
            Assert.Equal("1", AddInFahrenheit(day, new TimeSpan(21, 45, 0), 98.6m));
            Assert.Equal(2, List().Count);
        }
    }
}
