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
    /// Pulse oximeter readings as chPulseOximeterEditData saves them and pulse readings as chAddEditPulse
    /// saves them; their grids list them and their pages delete the ticked rows.
    /// </summary>
    public class PulseOximeterAndPulseTests : TestDatabase
    {
        private readonly PulseOximeterService oximeterService = new PulseOximeterService();
        private readonly PulseService pulseService = new PulseService();

        public PulseOximeterAndPulseTests()
        {
            ManualReadingPatient.Create();
        }

        // chPulseOximeterEditData.GetValuesFromUserControl and btnSave_Click in add mode.
        private string AddOximeterReading(DateTime date, TimeSpan start, TimeSpan end, int spo2Average, int pulseAverage)
        {
            var measurement = new PulseOximeter
            {
                PatientId = GeneralDeclaration.currentSelectedPatientId,
                MeasurementDate = date,
                MeasurementTime = new DateTime().Add(start),
                StartDate = date,
                EndDate = date,
                StartTime = new DateTime().Add(start),
                EndTime = new DateTime().Add(end),
                Duration = oximeterService.convertHourMinuteToMinutes((end - start).Hours, (end - start).Minutes),
                SPO2MaxVal = spo2Average + 1,
                SPO2MinVal = spo2Average - 2,
                SPO2AvgVal = spo2Average,
                PulseAvgVal = pulseAverage,
                Comment = "",
                IncludeInGraph = true,
                MeasurementMedicationRefToInsert = new List<MeasurementMedicationRef>(),
                IsAddedManually = true,
                IsUpdatedManually = false,
                RevisionCount = 1
            };
            measurement.DeviceClassDurationSettingId = HelperMethods.GetDeviceClassDurationSettingId(measurement.MeasurementTime, (int)Enums.DeviceClassName.PulseOximeter, measurement.PatientId);
            measurement.Source = ManualReadingPatient.Source(Enums.TablePrefix.POM, Enums.MedicationTableList.POMeasurements);
            return oximeterService.InsertPulseOximeterManual(measurement, true);
        }

        // chAddEditPulse.GetValuesFromUserControl and btnSave_Click in add mode (activity pulse, no resting rate).
        private string AddPulseReading(DateTime date, TimeSpan start, TimeSpan end, int average)
        {
            var measurement = new PulseMeasurements
            {
                PatientId = GeneralDeclaration.currentSelectedPatientId,
                MeasurementDate = date,
                StartTime = date.Add(start),
                EndTime = date.Add(end),
                Duration = pulseService.convertHourMinuteToMinutes((end - start).Hours, (end - start).Minutes),
                PulseMin = average - 10,
                PulseMax = average + 15,
                PulseAverage = average,
                RestingHeartRate = 0,
                Type = 1,
                Comment = "",
                IncludeInGraph = true,
                MeasurementMedicationRefToInsert = new List<MeasurementMedicationRef>(),
                IsAddedManually = true,
                IsUpdatedManually = false,
                RevisionCount = 1
            };
            measurement.DeviceClassDurationSettingId = HelperMethods.GetDeviceClassDurationSettingId(measurement.MeasurementTime, (int)Enums.DeviceClassName.Pulse, measurement.PatientId);
            measurement.Source = ManualReadingPatient.Source(Enums.TablePrefix.PUM, Enums.MedicationTableList.PulseMeasurements);
            return pulseService.InsertPulseManual(measurement, true);
        }

        private List<PulseOximeter> OximeterReadings()
        {
            return oximeterService.SelectMeasurementsByPatientIdWithDateRange(GeneralDeclaration.currentSelectedPatientId, DateTime.Today.AddDays(-29), DateTime.Today) ?? new List<PulseOximeter>();
        }

        private List<PulseMeasurements> PulseReadings()
        {
            return pulseService.SelectMeasurementsByPatientIdWithDateRange(GeneralDeclaration.currentSelectedPatientId, DateTime.Today.AddDays(-29), DateTime.Today) ?? new List<PulseMeasurements>();
        }

        [Fact]
        public void PulseOximeterReadingIsAddedEditedListedAndDeleted()
        {
            DateTime day = DateTime.Today.AddDays(-1);
            Assert.Equal("1", AddOximeterReading(day, new TimeSpan(22, 0, 0), new TimeSpan(23, 30, 0), 96, 62));
            PulseOximeter measure = OximeterReadings().Single();
            Assert.Equal(new object[] { day, day.AddHours(22), day.AddHours(23.5), 90, 96, 62 }, new object[] { measure.StartDate, measure.StartTime, measure.EndTime, measure.Duration, measure.SPO2AvgVal, measure.PulseAvgVal });

            // chPulseOximeterEditData in edit mode: the average oxygen is corrected and a comment added.
            measure.IsAddMode = false;
            var measurement = new PulseOximeter
            {
                PatientId = GeneralDeclaration.currentSelectedPatientId,
                MeasurementDate = day,
                MeasurementTime = new DateTime().Add(new TimeSpan(22, 0, 0)),
                StartDate = day,
                EndDate = day,
                StartTime = new DateTime().Add(new TimeSpan(22, 0, 0)),
                EndTime = new DateTime().Add(new TimeSpan(23, 30, 0)),
                Duration = 90,
                SPO2MaxVal = 98,
                SPO2MinVal = 93,
                SPO2AvgVal = 95,
                PulseAvgVal = 62,
                Comment = "after a cold",
                IncludeInGraph = true,
                IsAddedManually = measure.IsAddedManually,
                IsUpdatedManually = false,
                POMeasurementId = measure.POMeasurementId,
                RevisionCount = measure.RevisionCount + 1,
                DeviceId = measure.DeviceId,
                Source = measure.Source
            };
            measurement.UpdatedSource = ManualReadingPatient.UpdatedSource(Enums.SoftwarePrefix.Sys, measurement.Source);
            Assert.Equal("1", oximeterService.UpdatePOMeasurementsManual(measurement));
            PulseOximeter edited = OximeterReadings().Single();
            Assert.Equal(new object[] { 95, 93, 98, "after a cold" }, new object[] { edited.SPO2AvgVal, edited.SPO2MinVal, edited.SPO2MaxVal, edited.Comment });

            // ucPulseOximeterData deletes the ticked rows and reports how many went.
            var ticked = new PulseOximeter { POMeasurementId = edited.POMeasurementId, UpdatedSource = ManualReadingPatient.UpdatedSource(Enums.SoftwarePrefix.PO, edited.Source) };
            Assert.Equal("1", oximeterService.DeleteSelectedPOMeasurements(new List<PulseOximeter> { ticked }).ToString());
            Assert.Empty(OximeterReadings());
        }

        [Fact]
        public void OverlappingPulseOximeterReadingWithTheSameAveragesIsADuplicate()
        {
            DateTime day = DateTime.Today.AddDays(-2);
            AddOximeterReading(day, new TimeSpan(8, 0, 0), new TimeSpan(8, 30, 0), 97, 70);
            Assert.Equal("Duplicate record found.", AddOximeterReading(day, new TimeSpan(8, 15, 0), new TimeSpan(8, 45, 0), 97, 70));
            Assert.Equal("1", AddOximeterReading(day, new TimeSpan(8, 15, 0), new TimeSpan(8, 45, 0), 95, 70));
            Assert.Equal(2, OximeterReadings().Count);
        }

        [Fact]
        public void PulseReadingIsAddedEditedListedAndDeleted()
        {
            DateTime day = DateTime.Today.AddDays(-1);
            Assert.Equal("1", AddPulseReading(day, new TimeSpan(7, 0, 0), new TimeSpan(7, 40, 0), 88));
            PulseMeasurements measure = PulseReadings().Single();
            Assert.Equal(new object[] { day, day.AddHours(7), day.AddMinutes(460), 40, 78, 103, 88, 1 }, new object[] { measure.MeasurementDate, measure.StartTime, measure.EndTime, measure.Duration, measure.PulseMin, measure.PulseMax, measure.PulseAverage, measure.Type });

            // chAddEditPulse in edit mode: the reading is moved to the evening with a new average.
            measure.IsAddMode = false;
            var measurement = new PulseMeasurements
            {
                PatientId = GeneralDeclaration.currentSelectedPatientId,
                MeasurementDate = day,
                StartTime = day.AddHours(19),
                EndTime = day.AddHours(19.5),
                Duration = 30,
                PulseMin = 70,
                PulseMax = 110,
                PulseAverage = 92,
                Type = 1,
                Comment = "cycling",
                IncludeInGraph = true,
                IsAddedManually = measure.IsAddedManually,
                IsUpdatedManually = false,
                PulseMeasurementID = measure.PulseMeasurementID,
                RevisionCount = measure.RevisionCount + 1,
                DeviceId = measure.DeviceId,
                Source = measure.Source
            };
            measurement.UpdatedSource = ManualReadingPatient.UpdatedSource(Enums.SoftwarePrefix.BDH, measurement.Source);
            Assert.Equal("1", pulseService.UpdatePUMeasurementsManual(measurement));
            PulseMeasurements edited = PulseReadings().Single();
            Assert.Equal(new object[] { day.AddHours(19), 30, 92, "cycling" }, new object[] { edited.StartTime, edited.Duration, edited.PulseAverage, edited.Comment });

            // ucPulseData deletes the ticked rows and reports how many went.
            var ticked = new PulseMeasurements { PulseMeasurementID = edited.PulseMeasurementID, UpdatedSource = ManualReadingPatient.UpdatedSource(Enums.SoftwarePrefix.HM, edited.Source) };
            Assert.Equal("1", pulseService.DeleteSelectedPUMeasurements(new List<PulseMeasurements> { ticked }).ToString());
            Assert.Empty(PulseReadings());
        }

        [Fact]
        public void OverlappingPulseReadingIsADuplicate()
        {
            DateTime day = DateTime.Today.AddDays(-3);
            AddPulseReading(day, new TimeSpan(9, 0, 0), new TimeSpan(9, 30, 0), 80);
            Assert.Equal("Duplicate record found.", AddPulseReading(day, new TimeSpan(9, 20, 0), new TimeSpan(9, 50, 0), 80));
            Assert.Single(PulseReadings());
        }
    }
}
