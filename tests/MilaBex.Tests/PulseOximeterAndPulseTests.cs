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

        // chPulseOximeterEditData.GetValuesFromUserControl in add mode; the edit test changes what differs.
        private PulseOximeter OximeterReading(DateTime date, TimeSpan start, TimeSpan end, int spo2Average, int pulseAverage)
        {
            return new PulseOximeter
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
        }

        // chPulseOximeterEditData.btnSave_Click in add mode.
        private string AddOximeterReading(DateTime date, TimeSpan start, TimeSpan end, int spo2Average, int pulseAverage)
        {
            PulseOximeter measurement = OximeterReading(date, start, end, spo2Average, pulseAverage);
            measurement.DeviceClassDurationSettingId = HelperMethods.GetDeviceClassDurationSettingId(measurement.MeasurementTime, (int)Enums.DeviceClassName.PulseOximeter, measurement.PatientId);
            measurement.Source = ManualReadingPatient.Source(Enums.TablePrefix.POM, Enums.MedicationTableList.POMeasurements);
            return oximeterService.InsertPulseOximeterManual(measurement, true);
        }

        // chAddEditPulse.GetValuesFromUserControl in add mode (activity pulse, no resting rate); the edit test
        // changes what differs.
        private PulseMeasurements PulseReading(DateTime date, TimeSpan start, TimeSpan end, int average)
        {
            return new PulseMeasurements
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
        }

        // chAddEditPulse.btnSave_Click in add mode.
        private string AddPulseReading(DateTime date, TimeSpan start, TimeSpan end, int average)
        {
            PulseMeasurements measurement = PulseReading(date, start, end, average);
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
            PulseOximeter measurement = OximeterReading(day, new TimeSpan(22, 0, 0), new TimeSpan(23, 30, 0), 95, 62);
            measurement.SPO2MaxVal = 98;
            measurement.Comment = "after a cold";
            measurement.IsAddedManually = measure.IsAddedManually;
            measurement.POMeasurementId = measure.POMeasurementId;
            measurement.RevisionCount = measure.RevisionCount + 1;
            measurement.DeviceId = measure.DeviceId;
            measurement.Source = measure.Source;
            measurement.UpdatedSource = ManualReadingPatient.UpdatedSource(Enums.SoftwarePrefix.PC, measurement.Source);
            Assert.Equal("1", oximeterService.UpdatePOMeasurementsManual(measurement));
            PulseOximeter edited = OximeterReadings().Single();
            Assert.Equal(new object[] { 95, 93, 98, "after a cold" }, new object[] { edited.SPO2AvgVal, edited.SPO2MinVal, edited.SPO2MaxVal, edited.Comment });

            // ucPulseOximeterData deletes the ticked rows and reports how many went.
            var ticked = new PulseOximeter { POMeasurementId = edited.POMeasurementId, UpdatedSource = ManualReadingPatient.UpdatedSource(Enums.SoftwarePrefix.PC, edited.Source) };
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
            PulseMeasurements measurement = PulseReading(day, new TimeSpan(19, 0, 0), new TimeSpan(19, 30, 0), 92);
            measurement.PulseMin = 70;
            measurement.PulseMax = 110;
            measurement.Comment = "cycling";
            measurement.IsAddedManually = measure.IsAddedManually;
            measurement.PulseMeasurementID = measure.PulseMeasurementID;
            measurement.RevisionCount = measure.RevisionCount + 1;
            measurement.DeviceId = measure.DeviceId;
            measurement.Source = measure.Source;
            measurement.UpdatedSource = ManualReadingPatient.UpdatedSource(Enums.SoftwarePrefix.PC, measurement.Source);
            Assert.Equal("1", pulseService.UpdatePUMeasurementsManual(measurement));
            PulseMeasurements edited = PulseReadings().Single();
            Assert.Equal(new object[] { day.AddHours(19), 30, 92, "cycling" }, new object[] { edited.StartTime, edited.Duration, edited.PulseAverage, edited.Comment });

            // ucPulseData deletes the ticked rows and reports how many went.
            var ticked = new PulseMeasurements { PulseMeasurementID = edited.PulseMeasurementID, UpdatedSource = ManualReadingPatient.UpdatedSource(Enums.SoftwarePrefix.PC, edited.Source) };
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
