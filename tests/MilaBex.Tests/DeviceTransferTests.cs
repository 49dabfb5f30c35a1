/*
 * Feeds lists of DC.BloodPressure through SaveTransfer, which prepares them with
 * DataTransferService and inserts them with MeasurementsService. The tests then read back the
 * stored readings and the synchronization queue. Later transfers pass the same device list again,
 * so the tests show how readings stored before are recognised and how only the new ones are saved.
 */
namespace MilaBex.Tests
{
    /// <summary>
    /// Blood pressure readings from a device, handed on as ucHeader.ProcessBloodPressureData and
    /// chBPShowDataTransfer.SaveMeasurements hand them on.
    /// </summary>
    public class DeviceTransferTests : ClientUserDatabase
    {
        [Fact]
        public void TransferredReadingsAreSavedOnceAndNotAgainOnTheNextTransfer()
        {
            var fromDevice = new List<DC.BloodPressure>
            {
                new DC.BloodPressure { Date = new DateTime(2024, 3, 2), Time = new DateTime(2024, 3, 2, 7, 12, 5), Systolic = 131, Diastolic = 84, Pulse = 66, IsRegularHeartbitDetacted = true, IsValidSittingPossition = true },
                new DC.BloodPressure { Date = new DateTime(2024, 3, 2), Time = new DateTime(2024, 3, 2, 19, 40, 0), Systolic = 152, Diastolic = 97, Pulse = 81, IsRegularHeartbitDetacted = false, IsValidSittingPossition = true },
                new DC.BloodPressure { Date = new DateTime(2024, 3, 3), Time = new DateTime(2024, 3, 3, 13, 5, 30), Systolic = 118, Diastolic = 77, Pulse = 59, IsRegularHeartbitDetacted = true, IsValidSittingPossition = false }
            };

            // All three readings are new, so all three are saved.
            Assert.Equal(3, SaveTransfer(fromDevice));

            List<Measurements> stored = new MeasurementsService().SelectMeasurementsByPatientIdWithDateRange(SelectedPatientId, new DateTime(2024, 3, 1), new DateTime(2024, 3, 3));
            // Readings come back in date and time order, with the device's time kept to the
            // second.
            Assert.Equal(new[] { "2 07:12:05 131 84 66", "2 19:40:00 152 97 81", "3 13:05:30 118 77 59" },
                stored.Select(m => m.MeasurementDate.Value.Day + " " + m.MeasurementTime.Value.ToString("HH:mm:ss") + " " + m.Systolic + " " + m.Diastolic + " " + m.Pulse));
            // DeviceId holds the BM55 enum value passed to the preparation.
            Assert.All(stored, m => Assert.Equal((int)Enums.Devices.BM55, m.DeviceId));
            // The queue ucUser uploads names the monitor the readings came from.
            Assert.Equal(new[] { "BM55", "BM55", "BM55" }, new SynchronizationService().GetJsonDataRecordsListByUserID(SelectedPatientId)
                .Where(r => r.TableName == Enums.MedicationTableList.Measurements.ToString()).Select(r => Newtonsoft.Json.JsonConvert.DeserializeObject<Measurements>(r.RecordData).DeviceName));
            // The rhythm flag is inverted: only the second reading, without a regular heartbeat,
            // is stored as a disturbance.
            Assert.Equal(new bool?[] { false, true, false }, stored.Select(m => m.HeartRhythmDisturbance));
            // RestIndicator is likewise the opposite of IsValidSittingPossition, so only the third
            // reading, taken out of position, is marked.
            Assert.Equal(new bool?[] { false, false, true }, stored.Select(m => m.RestIndicator));

            // 999: every reading of the second transfer was already stored.
            Assert.Equal(999, SaveTransfer(fromDevice));
            // The count stays at three, so the repeated transfer added no rows.
            Assert.Equal(3, new MeasurementsService().SelectMeasurementsByPatientId(SelectedPatientId).Count);

            // A later transfer saves only its new reading, under a source not used before.
            fromDevice.Add(new DC.BloodPressure { Date = new DateTime(2024, 3, 4), Time = new DateTime(2024, 3, 4, 8, 0, 0), Systolic = 125, Diastolic = 82, Pulse = 63, IsRegularHeartbitDetacted = true, IsValidSittingPossition = true });
            Assert.Equal(1, SaveTransfer(fromDevice));
            // Four readings with four distinct sources: the new reading's Source differs from
            // those of the three earlier ones.
            Assert.Equal(4, new MeasurementsService().SelectMeasurementsByPatientIdWithDateRange(SelectedPatientId, new DateTime(2024, 3, 1), new DateTime(2024, 3, 4)).Select(m => m.Source).Distinct().Count());
        }

        [Fact]
        public void ReadingsOfADayFromTheDeviceAndByHandAreListedInTimeOrder()
        {
            var day = new DateTime(2024, 3, 2);
            SaveTransfer(new List<DC.BloodPressure>
            {
                new DC.BloodPressure { Date = day, Time = day.AddHours(6.5), Systolic = 131, Diastolic = 84, Pulse = 66 },
                new DC.BloodPressure { Date = day, Time = day.AddHours(18.75), Systolic = 152, Diastolic = 97, Pulse = 81 }
            });
            // A reading entered by hand at 13:05 falls between the two device readings.
            AddBloodPressure(day.AddHours(13).AddMinutes(5), 125);

            // The list of ucBPDataGrid and the PDF.
            Assert.Equal(new[] { "06:30", "13:05", "18:45" }, new MeasurementsService().SelectMeasurementsByPatientIdWithDateRange(SelectedPatientId, day, day).Select(m => m.MeasurementTime.Value.ToString("HH:mm")));
        }

        /// <summary>
        /// ucHeader.ProcessBloodPressureData for a one-user device (BM55 reports rhythm and posture), then
        /// chBPShowDataTransfer.SaveMeasurements with the reviewed list.
        /// </summary>
        private int SaveTransfer(List<DC.BloodPressure> fromDevice)
        {
            // Preparation takes the patient from GeneralDeclaration.currentSelectedPatientId,
            // which must be the patient the tests read back as SelectedPatientId.
            List<Measurements> reviewed = new DataTransferService().PrepareMeasurementsFromRecivedBloodPressureData(fromDevice, GeneralDeclaration.currentSelectedPatientId, (int)Enums.Devices.BM55, false);
            foreach (Measurements m in reviewed)
            {
                // Each prepared reading goes in as a new record at revision 1.
                m.RevisionCount = 1;
                m.IsNewRecord = true;
            }
            // The insert's result is the value the tests assert: 3, then 999, then 1.
            return new MeasurementsService().InsertMeasurements(reviewed);
        }
    }
}
