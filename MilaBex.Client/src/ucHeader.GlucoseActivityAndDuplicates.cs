/*
 * Turns device transfer responses into measurement lists, then filters those lists against
 * readings already stored for a patient, and shows a patient image. The two Process methods each
 * build a new DataTransferDetails in the shared dataTransferDetails field. They copy the
 * connection status and error code, and pass readings to DataTransferService only when the
 * connection succeeded. The RemoveExisting methods load the stored readings through a measurement
 * service and keep only incoming readings with no stored match; in test mode they also fill in IDs
 * and default values. The blood pressure and scale versions work per patient in a list and set
 * selection, password and count flags. The glucose and activity versions use
 * GeneralDeclaration.currentSelectedPatientId, and the glucose version leaves its result in the
 * newTransferedGlucoseMeasurement field instead of returning it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using MilaBex.Core;
using System.Data;
using MilaBex.Service;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using Evmeria.DeviceCommunicator.SupportLib.Entity;
using Evmeria.DeviceCommunicator.SupportLib.Measure;
using Evmeria.DeviceCommunicator.SupportLib.Entity.General;
using ConnectionStatus = MilaBex.Core.Enums.ConnectionStatus;
using Devices = MilaBex.Core.Enums.Devices;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucHeader.xaml
    /// </summary>
    public partial class ucHeader : UserControl
    {
        /// <summary>
        /// Returns the same object it stores in the shared dataTransferDetails field, so any
        /// details from an earlier call are replaced. Status and error code are copied on every
        /// call, but glucoseMeasurementList is filled only on Success with a non-empty list of
        /// readings for the chosen user.
        /// </summary>
        private DataTransferDetails ProcessBloodGlucoseData(BloodGlucoseObservation bloodGlucoseReponse, int userOnDevice, string unit)
        {
            dataTransferDetails = new DataTransferDetails();
            dataTransferDetails.connStatus = bloodGlucoseReponse.ConnectionStatus;
            dataTransferDetails.connErrorCode = bloodGlucoseReponse.ConnectionErrorCode;
            dataTransferDetails.deviceClassName = DeviceClassName.BloodGlucoseMonitor;

            if (bloodGlucoseReponse.ConnectionStatus == ConnectionStatus.Success)
            {
                List<BloodGlucose> bloodGlucoseDetail = new List<BloodGlucose>();
                // With exactly one entry, that entry is used whatever its key; for example, a
                // meter holding only user 3's readings is still read when userOnDevice is 1.
                if (bloodGlucoseReponse.AllObservations != null && bloodGlucoseReponse.AllObservations.Count == 1)
                    bloodGlucoseDetail = bloodGlucoseReponse.AllObservations.FirstOrDefault().Value;
                else if (bloodGlucoseReponse.AllObservations != null)
                {
                    // With several entries, the first one whose key equals userOnDevice wins; if
                    // none matches, the empty list stays and no measurements are prepared.
                    foreach (var observation in bloodGlucoseReponse.AllObservations)
                    {
                        if (observation.Key == userOnDevice)
                        {
                            bloodGlucoseDetail = observation.Value;
                            break;
                        }
                    }
                }

                // A null or empty list leaves glucoseMeasurementList as the new
                // DataTransferDetails created it, while connStatus still reports Success.
                if (bloodGlucoseDetail != null && bloodGlucoseDetail.Any())
                {
                    DataTransferService dService = new DataTransferService();
                    dataTransferDetails.glucoseMeasurementList = dService.PrepareMeasurementsFromRecivedGlucoseData(bloodGlucoseDetail, deviceId, unit);
                }
            }

            return dataTransferDetails;
        }

        /// <summary>
        /// Works like the glucose version, but readings are prepared only when both the daily and
        /// the hourly observation sets are non-null and non-empty; if either is missing,
        /// ASMeasurementList is left unset even on Success.
        /// </summary>
        private DataTransferDetails ProcessActivitySensorData(ActivitySensorObservation activitySensorReponse)
        {
            dataTransferDetails = new DataTransferDetails();
            dataTransferDetails.connStatus = activitySensorReponse.ConnectionStatus;
            dataTransferDetails.connErrorCode = activitySensorReponse.ConnectionErrorCode;
            dataTransferDetails.deviceClassName = DeviceClassName.ActivitySensor;

            if (activitySensorReponse.ConnectionStatus == ConnectionStatus.Success)
            {
                List<ActivitySensorDailyRecord> sensorDailyRecord = new List<ActivitySensorDailyRecord>();

                if (activitySensorReponse.AllDailyObservations != null && activitySensorReponse.AllDailyObservations.Any() && activitySensorReponse.AllHourlyObservations != null && activitySensorReponse.AllHourlyObservations.Any())
                {
                    DataTransferService dService = new DataTransferService();
                    dataTransferDetails.ASMeasurementList = dService.PrepareMeasurementsFromRecivedActivitySensorData(activitySensorReponse.AllDailyObservations, activitySensorReponse.AllHourlyObservations, deviceId);
                }
            }

            return dataTransferDetails;
        }

        /// <summary>
        /// Changes each item in place and returns the same list. Patients with an ID above zero
        /// lose readings that are already stored and get their selection and password flags set.
        /// Items with an ID of zero or less keep all their readings, are left unselected, and get
        /// the localized unknown-user name.
        /// </summary>
        public List<AllUsersBloodPresureTransferedData> RemoveExistingBloodPressureData(List<AllUsersBloodPresureTransferedData> transferedMeasurements)
        {
            List<Measurements> datatableMeasurements;
            foreach (var data in transferedMeasurements)
            {
                if (data.PatientId > 0)
                {
                    // newTransferedMeasurements is a class field that is recreated for each
                    // patient and becomes that patient's BPMeasurements list, so each patient ends
                    // up with a list of their own.
                    newTransferedMeasurements = new List<Measurements>();
                    datatableMeasurements = new List<Measurements>();
                    measurementService = new MeasurementsService();
                    datatableMeasurements = measurementService.SelectMeasurementsByPatientId(data.PatientId);
                    // The counter restarts for each patient and advances only for new readings, so
                    // three new readings for a patient get temporary IDs 1, 2 and 3 whatever the
                    // total count.
                    Int32 tempMeasurementCounter = 1;
                    // This loops over a copy of the list, and BPMeasurements is replaced after the
                    // loop. A reading counts as already stored when its date and time of day
                    // equal a stored one's for this patient.
                    foreach (Measurements measurement in data.BPMeasurements.ToArray())
                    {
                        // Both sides need MeasurementDate and MeasurementTime values, because
                        // .Value throws on null. The time comparison includes seconds, so a stored
                        // 08:15:00 and an incoming 08:15:30 on the same date are treated as
                        // different readings.
                        var rowToDelete = datatableMeasurements.Where(c => c.MeasurementDate.Value.Date == measurement.MeasurementDate.Value.Date && c.MeasurementTime.Value.TimeOfDay == measurement.MeasurementTime.Value.TimeOfDay).FirstOrDefault();

                        if (rowToDelete == null)
                        {
                            // Outside test mode, new readings are added as received; only in test
                            // mode does this fill in the patient, duration setting, device,
                            // temporary ID, manual flags, graph flag and a stress level of 5.
                            if (GeneralDeclaration.testMode)
                            {
                                measurement.PatientId = data.PatientId;
                                measurement.DeviceClassDurationSettingId = HelperMethods.GetDeviceClassDurationSettingId(measurement.MeasurementTime, Convert.ToInt32(DeviceClassName.BloodPressureMonitor), measurement.PatientId);
                                measurement.tempMeasurementID = tempMeasurementCounter;
                                measurement.DeviceId = deviceId;
                                measurement.IsAddedManually = false;
                                measurement.IsUpdatedManually = false;
                                measurement.IncludeInGraph = true;
                                measurement.StressLevel = 5;
                                tempMeasurementCounter++;
                            }
                            newTransferedMeasurements.Add(measurement);
                        }
                    }
                    data.BPMeasurements = newTransferedMeasurements;
                    data.IsSaved = false;

                    // A patient missing from patientList, or with a null password, gives an empty
                    // string through the ?? operator and is treated as having no password.
                    string patientsPassword = GeneralDeclaration.patientList.Where(p => p.PatientID == data.PatientId).Select(d => d.Password).FirstOrDefault() ?? string.Empty;
                    // A patient with a password starts unselected and asks for it; a patient
                    // without one starts selected only when at least one new reading remains.
                    if (!patientsPassword.Equals(string.Empty))
                    {
                        data.PatientPassword = patientsPassword;
                        data.IsChecked = false;
                        data.AskForPassword = true;
                    }
                    else
                    {
                        data.IsChecked = newTransferedMeasurements.Count > 0 ? true : false;
                        data.AskForPassword = false;
                        data.PatientPassword = string.Empty;
                    }
                }
                else
                {
                    data.IsSaved = false;
                    data.IsChecked = false;
                    data.AskForPassword = false;
                    data.PatientPassword = string.Empty;
                    // The display name is replaced by the localized unknown-user text from the
                    // application resources.
                    data.PatientFullName = Application.Current.Resources["ScaleAllUserTransferredData_TB_UnknownUser"].ToString();
                }

                // TotalMeasurements is not set here, so the duplicate count depends on the caller
                // having filled it. For example, a total of 10 with 7 new readings gives 3
                // duplicates; for an unknown user nothing is removed, so duplicates are the total
                // minus the full list count.
                data.NewMeasurements = data.BPMeasurements.Count;
                data.DuplicateMeasurements = data.TotalMeasurements - data.NewMeasurements;

            }
            return transferedMeasurements;
        }

        /// <summary>
        /// Mirrors the blood pressure version, with fewer fields filled in test mode: no duration
        /// setting ID and no IsUpdatedManually flag are set.
        /// </summary>
        private List<AllUsersScaleTransferedData> RemoveExistingDiagnosticScaleData(List<AllUsersScaleTransferedData> transferedMeasurements)
        {
            List<ScaleMeasurement> datatableMeasurements; ;
            foreach (var data in transferedMeasurements)
            {
                if (data.PatientId > 0)
                {
                    // This follows the blood pressure version's test-mode enrichment and password
                    // handling; a reading counts as stored on an exact MeasurementTime match.
                    newTransferedScaleMeasurements = new List<ScaleMeasurement>();
                    datatableMeasurements = new List<ScaleMeasurement>();
                    scaleMeasurementService = new ScaleMeasurementService();
                    datatableMeasurements = scaleMeasurementService.GetAllScaleMeasurementByPatientId(data.PatientId);
                    Int32 tempMeasurementCounter = 1;
                    foreach (ScaleMeasurement measurement in data.ScaleMeasurements.ToArray())
                    {
                        // Unlike the date and time-of-day check for blood pressure, this compares
                        // the whole MeasurementTime value, so only a stored reading with an
                        // identical value marks an incoming one as a duplicate.
                        var rowToDelete = datatableMeasurements.Where(c => c.MeasurementTime == measurement.MeasurementTime).FirstOrDefault();

                        if (rowToDelete == null)
                        {
                            if (GeneralDeclaration.testMode)
                            {
                                measurement.PatientId = data.PatientId;
                                measurement.DeviceId = deviceId;
                                measurement.TempScaleMeasurementId = tempMeasurementCounter;
                                measurement.IncludeInGraph = true;
                                measurement.IsAddedManually = false;
                                measurement.StressLevel = 5;
                                tempMeasurementCounter++;
                            }
                            newTransferedScaleMeasurements.Add(measurement);
                        }
                    }
                    data.ScaleMeasurements = newTransferedScaleMeasurements;
                    data.IsSaved = false;

                    string patientsPassword = GeneralDeclaration.patientList.Where(p => p.PatientID == data.PatientId).Select(d => d.Password).FirstOrDefault() ?? string.Empty;
                    if (!patientsPassword.Equals(string.Empty))
                    {
                        data.PatientPassword = patientsPassword;
                        data.IsChecked = false;
                        data.AskForPassword = true;
                    }
                    else
                    {
                        data.IsChecked = newTransferedScaleMeasurements.Count > 0 ? true : false;
                        data.AskForPassword = false;
                        data.PatientPassword = string.Empty;
                    }
                }
                else
                {
                    data.IsSaved = false;
                    data.IsChecked = false;
                    data.AskForPassword = false;
                    data.PatientPassword = string.Empty;
                    data.PatientFullName = Application.Current.Resources["ScaleAllUserTransferredData_TB_UnknownUser"].ToString();                    
                }

                // Counted after filtering, as in the blood pressure version; an unknown user's
                // list is never filtered, so all of its readings count as new.
                data.NewMeasurements = data.ScaleMeasurements.Count;
                data.DuplicateMeasurements = data.TotalMeasurements - data.NewMeasurements;
            }

            return transferedMeasurements;
        }

        /// <summary>
        /// Writes its result to the newTransferedGlucoseMeasurement field, which callers must read
        /// after this returns. The input list is not shortened, but the readings it keeps are
        /// changed in place.
        /// </summary>
        private void RemoveExistingGlucoseData(List<GlucoseMeasurement> transferedMeasurements)
        {
            newTransferedGlucoseMeasurement = new List<GlucoseMeasurement>();
            List<GlucoseMeasurement> datatableMeasurements = new List<GlucoseMeasurement>();
            glucoseMeasurementService = new GlucoseMeasurementService();
            datatableMeasurements = glucoseMeasurementService.GetAllGlucoseMeasurementByPatientId(GeneralDeclaration.currentSelectedPatientId);
            Int32 tempMeasurementCounter = 1;
            foreach (GlucoseMeasurement measurement in transferedMeasurements)
            {
                // GetValueOrDefault makes a missing time compare as midnight, so an incoming
                // reading with no time matches a stored 00:00 reading on the same date and is
                // dropped.
                var rowToDelete = datatableMeasurements.Where(c => c.MeasurementDate.Date == measurement.MeasurementDate.Date && c.MeasurementTime.GetValueOrDefault().TimeOfDay == measurement.MeasurementTime.GetValueOrDefault().TimeOfDay).FirstOrDefault();
                if (rowToDelete == null)
                {
                    if (GeneralDeclaration.testMode)
                    {
                        // The display setting decides which stored value is the settings-unit
                        // value. With mg_dL, the settings unit gets SugarLevelMgDL and the device
                        // unit gets SugarLevelMMOLL; a display unit matching neither leaves both
                        // fields as they were.
                        if (GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit.Equals(GlucoseUnit.mg_dL.ToString()))
                        {
                            measurement.SugarLevelForSettingsUnit = measurement.SugarLevelMgDL;
                            measurement.SugarLevelForDeviceUnit = measurement.SugarLevelMMOLL;
                        }
                        else if (GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit.Equals(GlucoseUnit.mmol_L.ToString()))
                        {
                            measurement.SugarLevelForSettingsUnit = measurement.SugarLevelMMOLL;
                            measurement.SugarLevelForDeviceUnit = measurement.SugarLevelMgDL;
                        }

                        measurement.PatientId = GeneralDeclaration.currentSelectedPatientId;
                        // The settings-unit text is formatted with an empty unit, and the
                        // device-unit text with the unit field.
                        measurement.SugarLevelStringForSettingsUnit = GeneralMethods.GetSugarLevelDisplayValue(measurement.SugarLevelForSettingsUnit, string.Empty);
                        measurement.SugarLevelStringForDeviceUnit = GeneralMethods.GetSugarLevelDisplayValue(measurement.SugarLevelForDeviceUnit, unit);
                        measurement.DeviceId = deviceId;
                        measurement.Unit = unit;
                        measurement.DeviceClassDurationSettingId = HelperMethods.GetDeviceClassDurationSettingId(measurement.MeasurementTime, Convert.ToInt32(DeviceClassName.BloodGlucoseMonitor), measurement.PatientId);
                        // The resource key comes from the duration setting ID (0 when null) and
                        // the reading's Marking, so this line needs the duration setting ID
                        // assigned just above.
                        measurement.DayDuration = Application.Current.Resources[HelperMethods.GetDurationForGlucoseMeasurements(measurement.DeviceClassDurationSettingId ?? 0, (int)measurement.Marking).ToString()].ToString();
                        measurement.TempMeasurementID = tempMeasurementCounter;
                        measurement.IncludeInGraph = true;
                        measurement.GlucoseTargetColor = GeneralMethods.GetGlucoseTargetColor(measurement.SugarLevelForSettingsUnit, GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit);

                        tempMeasurementCounter++;
                    }
                    else
                        measurement.DayDuration = Application.Current.Resources[HelperMethods.GetDurationForGlucoseMeasurements(measurement.DeviceClassDurationSettingId ?? 0,(int) measurement.Marking).ToString()].ToString();
                    newTransferedGlucoseMeasurement.Add(measurement);
                }
            }
        }

        /// <summary>
        /// Filters the hourly details of each day, gives kept details and days temporary IDs,
        /// recomputes the daily totals from what remains, drops days left with no details, and
        /// returns the rest sorted by date. Input day objects are changed even when they are
        /// dropped.
        /// </summary>
        private List<ASMeasurements> RemoveExistingActivitySensorData(List<ASMeasurements> transferedMeasurements)
        {
            bool isExisting = false;
            newTransferedGlucoseMeasurement = new List<GlucoseMeasurement>();
            List<ASMeasurementDetails> aSMeasurementDetails = new List<ASMeasurementDetails>();
            ASMeasurementService aSMeasurementService = new ASMeasurementService();
            aSMeasurementDetails = aSMeasurementService.GetAllMeasurementsByPatientID(GeneralDeclaration.currentSelectedPatientId);
            List<ASMeasurements> newMeasurements = new List<ASMeasurements>();
            int tempMeasurementID = 1;
            int tempMeasurementDetailID = 1;
            foreach (ASMeasurements dailyMeasurements in transferedMeasurements)
            {
                List<ASMeasurementDetails> tempHourlyMeasurements = new List<ASMeasurementDetails>();
                foreach (ASMeasurementDetails hourlymesurements in dailyMeasurements.ASMeasurementDetails)
                {
                    isExisting = false;
                    // A stored detail counts as a match only when its MeasurementTime equals the
                    // incoming one exactly.
                    var rowToDelete = aSMeasurementDetails.Where(c => c.MeasurementTime == hourlymesurements.MeasurementTime).FirstOrDefault();
                    if (rowToDelete != null)
                    {
                        string Source = rowToDelete.Source.ToString();
                        int? _deviceID = rowToDelete.DeviceId;
                        int deviceId = Convert.ToInt32(Devices.AS50);
                        // The null check comes second but does not matter here, since comparing a
                        // null int? with an int already yields false.
                        if (_deviceID == deviceId && _deviceID != null)
                        {
                            //dont delete
                            isExisting = true;

                        }
                        else
                        {
                            if (Source.StartsWith("IO") || Source.StartsWith("AN"))
                            {
                                isExisting = true;
                            }
                        }
                    }
                    if (!isExisting)
                    {
                        // A detail is added only when no stored detail shares its MeasurementTime,
                        // so any stored match keeps it out, whatever isExisting was set to above.
                        var todelete = aSMeasurementDetails.Where(c => c.MeasurementTime == hourlymesurements.MeasurementTime).FirstOrDefault();
                        if (todelete == null)
                        {
                            // Detail IDs keep counting across days, but the day ID advances only
                            // when a day is kept. For example, day one keeps details 1 to 3 with
                            // ID 1; day two keeps none and is dropped; day three then reuses ID 2
                            // and its details start at 4.
                            hourlymesurements.ASMeasurementDetailID = tempMeasurementDetailID;
                            hourlymesurements.ASMeasurementId = tempMeasurementID;
                            hourlymesurements.PatientID = GeneralDeclaration.currentSelectedPatientId;
                            tempHourlyMeasurements.Add(hourlymesurements);
                            tempMeasurementDetailID++;
                        }
                    }
                }
                dailyMeasurements.PatientID = GeneralDeclaration.currentSelectedPatientId;
                dailyMeasurements.ASMeasurementId = tempMeasurementID;
                dailyMeasurements.ASMeasurementDetails.Clear();
                // Sorting uses MeasurementTime.Value, so every kept detail needs a time.
                dailyMeasurements.ASMeasurementDetails.AddRange(tempHourlyMeasurements.OrderBy(t => t.MeasurementTime.Value).ToList());

                // Totals are rebuilt from the kept hours only, so a day whose hours were partly
                // stored before shows just the new hours' steps and durations.
                dailyMeasurements.TotalStepsWalked = tempHourlyMeasurements.Sum(t => t.StepWalked);
                dailyMeasurements.TotalStepsRun = tempHourlyMeasurements.Sum(t => t.StepRun);
                dailyMeasurements.TotalSteps = dailyMeasurements.TotalStepsWalked + dailyMeasurements.TotalStepsRun;
                // IntensiveDuration and NormalDuration must have values on every kept detail, or
                // .Value throws.
                dailyMeasurements.TotalIntensiveDuration = tempHourlyMeasurements.Sum(t => t.IntensiveDuration.Value);
                dailyMeasurements.TotalNormalDuration = tempHourlyMeasurements.Sum(t => t.NormalDuration.Value);
                dailyMeasurements.TotalDuration = dailyMeasurements.TotalNormalDuration + dailyMeasurements.TotalIntensiveDuration;
                // Walking and running distances come from the step totals and the walk and run
                // stride lengths in centimetres; both strides must be set, or .Value throws.
                dailyMeasurements.TotalNormalDistanceKm = GeneralMethods.GetDistanceBasedOnStepsWalked(dailyMeasurements.TotalStepsWalked.Value, dailyMeasurements.StrideWalkCm.Value);
                dailyMeasurements.TotalIntensiveDistanceKm = GeneralMethods.GetDistanceBasedOnStepsWalked(dailyMeasurements.TotalStepsRun.Value, dailyMeasurements.StrideRunCm.Value);
                dailyMeasurements.TotalDistanceKm = dailyMeasurements.TotalNormalDistanceKm + dailyMeasurements.TotalIntensiveDistanceKm;
                // Miles are converted from each kilometre part on its own and then added together.
                dailyMeasurements.TotalNormalDistanceMile = GeneralMethods.ConvertKmToMiles(dailyMeasurements.TotalNormalDistanceKm.Value);
                dailyMeasurements.TotalIntensiveDistanceMile = GeneralMethods.ConvertKmToMiles(dailyMeasurements.TotalIntensiveDistanceKm.Value);
                dailyMeasurements.TotalDistanceMile = dailyMeasurements.TotalNormalDistanceMile + dailyMeasurements.TotalIntensiveDistanceMile;

                if (dailyMeasurements.ASMeasurementDetails.Count > 0)
                {
                    newMeasurements.Add(dailyMeasurements);
                    tempMeasurementID++;
                }

            }
            // Days are ordered only by calendar date, so two kept days with the same date keep
            // their relative order, because OrderBy is stable.
            return newMeasurements.OrderBy(t => t.MeasurementDate.Date).ToList();
        }

        /// <summary>
        /// Decodes the stored bytes with System.Drawing and re-encodes them as a BMP stream that
        /// WPF's BitmapImage reads. Null or empty data falls back to the relative image path given
        /// as PaitentImage.
        /// </summary>
        private void BindImageWithSource(byte[] data, string PaitentImage)
        {
            if (data != null && data.Length > 0)
            {
                byte[] memData = data;
                System.IO.MemoryStream stream = new System.IO.MemoryStream();
                stream.Write(memData, 0, memData.Length);
                // The stream is rewound after writing so that Image.FromStream reads from the
                // first byte; a byte array that is not a valid image makes FromStream throw
                // ArgumentException.
                stream.Position = 0;
                System.Drawing.Image img = System.Drawing.Image.FromStream(stream);
                System.Windows.Media.Imaging.BitmapImage image = new System.Windows.Media.Imaging.BitmapImage();
                image.BeginInit();
                MemoryStream ms = new MemoryStream();
                img.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                // The BMP stream must be rewound before it is set as StreamSource, because EndInit
                // reads the image from the stream's current position.
                ms.Seek(0, System.IO.SeekOrigin.Begin);
                image.StreamSource = ms;
                image.EndInit();
                imgPatient.Source = image;
            }
            else
                imgPatient.Source = App.GetBitmapImage(PaitentImage,System.UriKind.Relative);
        }
    }
}
