/*
 * Reads stored measurements from a connected health device and turns them into per-patient
 * transfer records held in the control's dataTransferDetails member. StartDataTransfer parses the
 * model name, creates the driver class for that model, calls its ReadData, and passes the
 * observation to the processor for the device's class: blood pressure, diagnostic scale, blood
 * glucose or activity sensor. The blood pressure and scale processors replace dataTransferDetails
 * and dataTransferService with fresh instances and copy the connection outcome. On success they
 * map each user key reported by the device to the patients linked to it through
 * patientService.GetAllUserDevices and the deviceId member. DataTransferService converts the raw
 * readings, and a port reported by most blood pressure devices is written back to
 * GeneralDeclaration.dataTransferPort, which the port-taking drivers read on their next call.
 */
using System.Collections.Generic;
using MilaBex.Service;
using System;
using System.Linq;
using Evmeria.DeviceCommunicator.SupportLib.Entity;
using MilaBex.Core.Entity;
using MilaBex.Core;
using Evmeria.DeviceCommunicator.SupportLib;
using System.Windows.Controls;

namespace MilaBex.Client
{

    public partial class ucHeader : UserControl
    {
        /// <summary>
        /// Entry point for one read. The result is not returned; it is left in dataTransferDetails,
        /// which the called processors assign. unit is forwarded only to the blood glucose
        /// processor, and userOnDevice goes to the blood pressure, scale and glucose processors but
        /// not to the activity sensor one.
        /// </summary>
        public void StartDataTransfer(string deviceName, int userOnDevice, string unit = "")
        {
            // Enum.Parse throws ArgumentException when deviceName is not a member name of
            // Core.Enums.Devices, so an unknown model stops here before any driver is created. The
            // parsed value is also kept in the selectedDevice member.
            selectedDevice = (Core.Enums.Devices)Enum.Parse(typeof(Core.Enums.Devices), deviceName);
            // These empty observations are placeholders. Each case overwrites the one for its
            // device class with the driver's ReadData result, and the others are not read in this
            // method.
            BloodPressureObservation bpObservation = new BloodPressureObservation();
            DiagnosticScaleObservation dsobservation = new DiagnosticScaleObservation();
            BloodGlucoseObservation bloodGlucoseResponse = new BloodGlucoseObservation();
            ActivitySensorObservation activitySensorObservation = new ActivitySensorObservation();
            switch (selectedDevice)
            {
                // Blood pressure models split by driver signature. BM58, BM65, BC58, BM47Connect
                // and BC80 are given GeneralDeclaration.dataTransferPort, while BM70, BM55, BM75
                // and BM85 call ReadData with no port. In every case the observation goes to
                // ProcessBloodPressureData.
                case Core.Enums.Devices.BM58:
                    Evmeria.DeviceCommunicator.SupportLib.Devices.BloodPressure.BM58 objBM58 = new Evmeria.DeviceCommunicator.SupportLib.Devices.BloodPressure.BM58();
                    bpObservation = objBM58.ReadData(GeneralDeclaration.dataTransferPort);
                    ProcessBloodPressureData(bpObservation, userOnDevice);
                    break;
                case Core.Enums.Devices.BM65:
                    Evmeria.DeviceCommunicator.SupportLib.Devices.BloodPressure.BM65 objBM65 = new Evmeria.DeviceCommunicator.SupportLib.Devices.BloodPressure.BM65();
                    bpObservation = objBM65.ReadData(GeneralDeclaration.dataTransferPort);
                    ProcessBloodPressureData(bpObservation, userOnDevice);
                    break;
                case Core.Enums.Devices.BM70:
                    Evmeria.DeviceCommunicator.SupportLib.Devices.BloodPressure.BM70 objBM70 = new Evmeria.DeviceCommunicator.SupportLib.Devices.BloodPressure.BM70();
                    bpObservation = objBM70.ReadData();
                    ProcessBloodPressureData(bpObservation, userOnDevice);
                    break;
                case Core.Enums.Devices.BC58:
                    Evmeria.DeviceCommunicator.SupportLib.Devices.BloodPressure.BC58 objBC58 = new Evmeria.DeviceCommunicator.SupportLib.Devices.BloodPressure.BC58();
                    bpObservation = objBC58.ReadData(GeneralDeclaration.dataTransferPort);
                    ProcessBloodPressureData(bpObservation, userOnDevice);
                    break;
                case Core.Enums.Devices.BF100:
                    // Scale models BF100, BG64, BF480 and BF105 all read without a port and go
                    // through ProcessDiagnosticScaleData, which applies its device-name check only
                    // for BF105.
                    Evmeria.DeviceCommunicator.SupportLib.Devices.DiagnosticScale.BF100 objBF100 = new Evmeria.DeviceCommunicator.SupportLib.Devices.DiagnosticScale.BF100();
                    dsobservation = objBF100.ReadData();
                    ProcessDiagnosticScaleData(dsobservation, userOnDevice);
                    break;
                case Core.Enums.Devices.BG64:
                    Evmeria.DeviceCommunicator.SupportLib.Devices.DiagnosticScale.BG64 objBG64 = new Evmeria.DeviceCommunicator.SupportLib.Devices.DiagnosticScale.BG64();
                    dsobservation = objBG64.ReadData();
                    ProcessDiagnosticScaleData(dsobservation, userOnDevice);
                    break;
                case Core.Enums.Devices.GL32:
                    // Glucose cases create dataTransferDetails and set its device class here,
                    // before the read. The blood pressure and scale cases leave that to their
                    // processors, which create the object themselves.
                    dataTransferDetails = new DataTransferDetails();
                    dataTransferDetails.deviceClassName = Core.Enums.DeviceClassName.BloodGlucoseMonitor;
                    Evmeria.DeviceCommunicator.SupportLib.Devices.BloodGlucose.GL32 objGL32 = new Evmeria.DeviceCommunicator.SupportLib.Devices.BloodGlucose.GL32();
                    bloodGlucoseResponse = objGL32.ReadData();
                    ProcessBloodGlucoseData(bloodGlucoseResponse, userOnDevice, unit);
                    break;
                case Core.Enums.Devices.GL40:
                    dataTransferDetails = new DataTransferDetails();
                    dataTransferDetails.deviceClassName = Core.Enums.DeviceClassName.BloodGlucoseMonitor;
                    Evmeria.DeviceCommunicator.SupportLib.Devices.BloodGlucose.GL40 objGL40 = new Evmeria.DeviceCommunicator.SupportLib.Devices.BloodGlucose.GL40();
                    bloodGlucoseResponse = objGL40.ReadData();
                    ProcessBloodGlucoseData(bloodGlucoseResponse, userOnDevice, unit);
                    break;
                case Core.Enums.Devices.GL44:
                    dataTransferDetails = new DataTransferDetails();
                    dataTransferDetails.deviceClassName = Core.Enums.DeviceClassName.BloodGlucoseMonitor;
                    Evmeria.DeviceCommunicator.SupportLib.Devices.BloodGlucose.GL44 objGL44 = new Evmeria.DeviceCommunicator.SupportLib.Devices.BloodGlucose.GL44();
                    bloodGlucoseResponse = objGL44.ReadData();
                    ProcessBloodGlucoseData(bloodGlucoseResponse, userOnDevice, unit);
                    break;
                case Core.Enums.Devices.GL43:
                    dataTransferDetails = new DataTransferDetails();
                    dataTransferDetails.deviceClassName = Core.Enums.DeviceClassName.BloodGlucoseMonitor;
                    Evmeria.DeviceCommunicator.SupportLib.Devices.BloodGlucose.GL43 objGL43 = new Evmeria.DeviceCommunicator.SupportLib.Devices.BloodGlucose.GL43();
                    bloodGlucoseResponse = objGL43.ReadData();
                    ProcessBloodGlucoseData(bloodGlucoseResponse, userOnDevice, unit);
                    break;
                case Core.Enums.Devices.GL50:
                    dataTransferDetails = new DataTransferDetails();
                    dataTransferDetails.deviceClassName = Core.Enums.DeviceClassName.BloodGlucoseMonitor;
                    Evmeria.DeviceCommunicator.SupportLib.Devices.BloodGlucose.GL50 objGL50 = new Evmeria.DeviceCommunicator.SupportLib.Devices.BloodGlucose.GL50();
                    bloodGlucoseResponse = objGL50.ReadData();
                    ProcessBloodGlucoseData(bloodGlucoseResponse, userOnDevice, unit);
                    break;
                // AS50 is the only activity sensor case. It also sets the device class before
                // reading, and its processor receives neither userOnDevice nor unit.
                case Core.Enums.Devices.AS50:
                    dataTransferDetails = new DataTransferDetails();
                    dataTransferDetails.deviceClassName = Core.Enums.DeviceClassName.ActivitySensor;
                    Evmeria.DeviceCommunicator.SupportLib.Devices.ActivitySensor.AS50 objAS50 = new Evmeria.DeviceCommunicator.SupportLib.Devices.ActivitySensor.AS50();
                    activitySensorObservation = objAS50.ReadData();
                    ProcessActivitySensorData(activitySensorObservation);
                    break;
                case Core.Enums.Devices.BM47Connect:
                    Evmeria.DeviceCommunicator.SupportLib.Devices.BloodPressure.BM47 objBM47 = new Evmeria.DeviceCommunicator.SupportLib.Devices.BloodPressure.BM47();
                    bpObservation = objBM47.ReadData(GeneralDeclaration.dataTransferPort);
                    ProcessBloodPressureData(bpObservation, userOnDevice);
                    break;
                case Core.Enums.Devices.BF480:
                    Evmeria.DeviceCommunicator.SupportLib.Devices.DiagnosticScale.BF480 objBF480 = new Evmeria.DeviceCommunicator.SupportLib.Devices.DiagnosticScale.BF480();
                    dsobservation = objBF480.ReadData();
                    ProcessDiagnosticScaleData(dsobservation, userOnDevice);
                    break;
                case Core.Enums.Devices.BM55:
                    Evmeria.DeviceCommunicator.SupportLib.Devices.BloodPressure.BM55 objBM55 = new Evmeria.DeviceCommunicator.SupportLib.Devices.BloodPressure.BM55();
                    bpObservation = objBM55.ReadData();
                    ProcessBloodPressureData(bpObservation, userOnDevice);
                    break;
                case Core.Enums.Devices.BM75:
                    Evmeria.DeviceCommunicator.SupportLib.Devices.BloodPressure.BM75 objBM75 = new Evmeria.DeviceCommunicator.SupportLib.Devices.BloodPressure.BM75();
                    bpObservation = objBM75.ReadData();
                    ProcessBloodPressureData(bpObservation, userOnDevice);
                    break;
                case Core.Enums.Devices.BM85:
                    Evmeria.DeviceCommunicator.SupportLib.Devices.BloodPressure.BM85 objBM85 = new Evmeria.DeviceCommunicator.SupportLib.Devices.BloodPressure.BM85();
                    bpObservation = objBM85.ReadData();
                    ProcessBloodPressureData(bpObservation, userOnDevice);
                    break;
                case Core.Enums.Devices.GL50EVO:
                    dataTransferDetails = new DataTransferDetails();
                    dataTransferDetails.deviceClassName = Core.Enums.DeviceClassName.BloodGlucoseMonitor;
                    Evmeria.DeviceCommunicator.SupportLib.Devices.BloodGlucose.GL50Evo objGL50EVO = new Evmeria.DeviceCommunicator.SupportLib.Devices.BloodGlucose.GL50Evo();
                    bloodGlucoseResponse = objGL50EVO.ReadData();
                    ProcessBloodGlucoseData(bloodGlucoseResponse, userOnDevice, unit);
                    break;
                case Core.Enums.Devices.BC80:
                    Evmeria.DeviceCommunicator.SupportLib.Devices.BloodPressure.BC80 objBC80 = new Evmeria.DeviceCommunicator.SupportLib.Devices.BloodPressure.BC80();
                    bpObservation = objBC80.ReadData(GeneralDeclaration.dataTransferPort);
                    ProcessBloodPressureData(bpObservation, userOnDevice);
                    break;
                case Core.Enums.Devices.BF105:
                    Evmeria.DeviceCommunicator.SupportLib.Devices.DiagnosticScale.BF105 objBF105 = new Evmeria.DeviceCommunicator.SupportLib.Devices.DiagnosticScale.BF105();
                    dsobservation = objBF105.ReadData();
                    ProcessDiagnosticScaleData(dsobservation, userOnDevice);
                    break;
                // These models fall through to a bare break: no driver is called and
                // dataTransferDetails keeps whatever it held before the call. Any enum value not
                // listed in the switch behaves the same way, because there is no default branch.
                case Core.Enums.Devices.PO30:
                case Core.Enums.Devices.DESKTOP:
                case Core.Enums.Devices.PROX110:
                case Core.Enums.Devices.EAR45:
                case Core.Enums.Devices.PROX100:
                case Core.Enums.Devices.PO80:
                case Core.Enums.Devices.PO60:
                case Core.Enums.Devices.PO40:
                case Core.Enums.Devices.PROX350:
                case Core.Enums.Devices.EM49:
                case Core.Enums.Devices.SLEEP1:
                case Core.Enums.Devices.SLEEP2:
                case Core.Enums.Devices.SLEEP3:
                case Core.Enums.Devices.SLEEP4:
                case Core.Enums.Devices.BC80Fi:
                case Core.Enums.Devices.EM59:
                    break;
            }
        }
        /// <summary>
        /// Builds a fresh DataTransferDetails for a blood pressure read, stores it in the
        /// dataTransferDetails member and also returns it. Unless the read succeeded with at least
        /// one observation, the result carries only the connection status, error code and class
        /// name, with an empty BPTransferedDataForAllUsers list.
        /// </summary>
        private DataTransferDetails ProcessBloodPressureData(BloodPressureObservation response, int userOnDevice)
        {
            // Replacing both members discards any earlier transfer result. The new service
            // instance performs the measurement conversion further down.
            dataTransferDetails = new DataTransferDetails();
            dataTransferService = new DataTransferService();
            dataTransferDetails.BPTransferedDataForAllUsers = new List<AllUsersBloodPresureTransferedData>();
            // Status and error code are copied before the success check, so a failed connection is
            // still reported to whoever reads dataTransferDetails.
            dataTransferDetails.connStatus = response.ConnectionStatus;
            dataTransferDetails.connErrorCode = response.ConnectionErrorCode;
            dataTransferDetails.deviceClassName = Core.Enums.DeviceClassName.BloodPressureMonitor;
            // Only a Success status leads to the port update and measurement mapping. Any other
            // status returns the record with just the copied connection fields.
            if (response.ConnectionStatus == Evmeria.DeviceCommunicator.SupportLib.Entity.General.ConnectionStatus.Success)
            {
                List<Evmeria.DeviceCommunicator.SupportLib.Measure.BloodPressure> bpMeasurements = new List<Evmeria.DeviceCommunicator.SupportLib.Measure.BloodPressure>();

                //These devices set up their data transfer port when the connection opens, so reset it only for other devices.
                if (deviceName != Core.Enums.Devices.BC58.ToString() && deviceName != Core.Enums.Devices.BC80.ToString())
                    GeneralDeclaration.dataTransferPort = response.dataTransferPort;

                //check to see if the response has some measurements.
                if ((response.AllObservations != null) && (response.AllObservations.Any()))
                {
                    // With exactly one user key in AllObservations, the readings are attributed to
                    // the patient currently selected in the client, whatever the key is. With two
                    // or more keys, each key is matched to patients through the user-device links.
                    if (response.AllObservations.Count == 1)
                    {
                        // Takes the measurement list of the only entry. A null or empty list adds
                        // nothing, so the result list stays empty.
                        bpMeasurements = response.AllObservations.FirstOrDefault().Value;
                        if ((bpMeasurements != null) && (bpMeasurements.Any()))
                        {
                            AllUsersBloodPresureTransferedData AllUsersBPTransferedData = new AllUsersBloodPresureTransferedData();
                            AllUsersBPTransferedData.PatientId = GeneralDeclaration.currentSelectedPatientId;
                            // Conversion uses currentSelectedPatientId, deviceId and isHIDDevice.
                            // UserOnDevice and PatientFullName are not set on this single-key
                            // record.
                            AllUsersBPTransferedData.BPMeasurements = dataTransferService.PrepareMeasurementsFromRecivedBloodPressureData(bpMeasurements, GeneralDeclaration.currentSelectedPatientId, deviceId, isHIDDevice);
                            AllUsersBPTransferedData.TotalMeasurements = AllUsersBPTransferedData.BPMeasurements.Count;
                            // Unlike the multi-key path, this record is added without a count
                            // check. A single-key read therefore yields one record whenever the
                            // device sent any measurements, even if conversion returns none.
                            dataTransferDetails.BPTransferedDataForAllUsers.Add(AllUsersBPTransferedData);
                        }
                    }
                    else
                    {
                        List<UserDevices> userDevices = new List<UserDevices>();
                        // If GetAllUserDevices returns null, no key is processed and the result
                        // list stays empty, even though measurements were read.
                        userDevices = patientService.GetAllUserDevices();
                        if (userDevices != null)
                        {
                            // Each entry of AllObservations pairs a user key on the device with
                            // that user's list of measurements.
                            foreach (var item in response.AllObservations)
                            {
                                AllUsersBloodPresureTransferedData AllUsersBPTransferedData = new AllUsersBloodPresureTransferedData();
                                // Selects links for this deviceId whose UserOnDevice equals the
                                // key and whose PatientId is above zero. A null PatientId fails
                                // the lifted > comparison, so patientId.Value below always has a
                                // value. For example, links (1 → 7), (1 → 9) and (2 → 0) give [7,
                                // 9] for key 1 and an empty list for key 2.
                                List<int?> patientIds = userDevices.Where(t => t.DeviceId == deviceId && t.UserOnDevice == item.Key && t.PatientId > 0).Select(t => t.PatientId).ToList();
                                if ((patientIds != null) && (patientIds.Any()))
                                {
                                    // Each linked patient gets a separate record, so a key shared
                                    // by two patients converts and lists the same readings twice,
                                    // once for each PatientId.
                                    foreach (var patientId in patientIds)
                                    {
                                        AllUsersBPTransferedData = new AllUsersBloodPresureTransferedData();
                                        AllUsersBPTransferedData.PatientId = patientId.Value;
                                        // The name comes from the cached
                                        // GeneralDeclaration.patientList and is null when that
                                        // list has no entry for the id.
                                        AllUsersBPTransferedData.PatientFullName = GeneralDeclaration.patientList.Where(t => t.PatientID == patientId).Select(t => t.FullName).FirstOrDefault();
                                        AllUsersBPTransferedData.UserOnDevice = item.Key;
                                        AllUsersBPTransferedData.BPMeasurements = dataTransferService.PrepareMeasurementsFromRecivedBloodPressureData(item.Value, patientId.Value, deviceId, isHIDDevice);
                                        AllUsersBPTransferedData.TotalMeasurements = AllUsersBPTransferedData.BPMeasurements.Count;
                                        // Records with no converted measurements are dropped, so a
                                        // key can produce no record at all.
                                        if (AllUsersBPTransferedData.TotalMeasurements > 0)
                                            dataTransferDetails.BPTransferedDataForAllUsers.Add(AllUsersBPTransferedData);
                                    }
                                }
                                else //if the user is not mapped, transfer anyway.
                                {
                                    // An unlinked key reuses the record built at the top of the
                                    // loop, with PatientId 0 and an empty name. With key 1 linked
                                    // to patients 7 and 9 and key 2 unlinked, the list ends with
                                    // up to three records: 7/key 1, 9/key 1 and 0/key 2.
                                    AllUsersBPTransferedData.PatientId = 0;
                                    AllUsersBPTransferedData.PatientFullName = string.Empty;
                                    AllUsersBPTransferedData.UserOnDevice = item.Key;
                                    // Conversion runs with patient id 0 for these unassigned
                                    // readings.
                                    AllUsersBPTransferedData.BPMeasurements = dataTransferService.PrepareMeasurementsFromRecivedBloodPressureData(item.Value, AllUsersBPTransferedData.PatientId, deviceId, isHIDDevice);
                                    AllUsersBPTransferedData.TotalMeasurements = AllUsersBPTransferedData.BPMeasurements.Count;
                                    if (AllUsersBPTransferedData.TotalMeasurements > 0)
                                        dataTransferDetails.BPTransferedDataForAllUsers.Add(AllUsersBPTransferedData);
                                }
                            }
                        }
                    }
                }
            }
            // The same object is stored in the member and returned. StartDataTransfer ignores the
            // return value and relies on the member.
            return dataTransferDetails;
        }
        /// <summary>
        /// Scale counterpart of ProcessBloodPressureData. It builds a fresh dataTransferDetails
        /// that includes the reported scale name, rejects a mismatching BF105 name, and then maps
        /// each user key in AllObservations to its linked patients, attaching the user profile the
        /// scale reported for that key. There is no single-key shortcut here: every key goes
        /// through the user-device links.
        /// </summary>
        private DataTransferDetails ProcessDiagnosticScaleData(DiagnosticScaleObservation diagnosticScaleObservation, int userOnDevice)
        {
            // As on the blood pressure path, both members are replaced, discarding any earlier
            // result.
            dataTransferDetails = new DataTransferDetails();
            dataTransferService = new DataTransferService();
            dataTransferDetails.ScaleTransferedDataForAllUsers = new List<AllUsersScaleTransferedData>();
            dataTransferDetails.connStatus = diagnosticScaleObservation.ConnectionStatus;
            dataTransferDetails.connErrorCode = diagnosticScaleObservation.ConnectionErrorCode;
            dataTransferDetails.deviceClassName = Core.Enums.DeviceClassName.DiagnosticScaleMonitor;
            // ScaleDeviceName is copied before any check, so it is present even in results marked
            // WrongDeviceName.
            dataTransferDetails.ScaleDeviceName = diagnosticScaleObservation.DeviceName;

            if (diagnosticScaleObservation.ConnectionStatus == Evmeria.DeviceCommunicator.SupportLib.Entity.General.ConnectionStatus.Success)
            {
                //For BF105 a reported device name that is not alphanumeric or does not match fails the connection
                if (deviceName == Core.Enums.Devices.BF105.ToString())
                {
                    // Only a non-empty reported name is checked, so an empty name passes. With the
                    // deviceName member equal to "BF105", a report of "BF105" passes and "BF100"
                    // fails the equality test. Any name rejected by
                    // GeneralMethods.IsAlphaNumericString also fails. The comparison uses the
                    // class member deviceName, not the parameter of StartDataTransfer.
                    if (diagnosticScaleObservation.DeviceName.Length > 0 && 
                        ((!GeneralMethods.IsAlphaNumericString(diagnosticScaleObservation.DeviceName)) || (diagnosticScaleObservation.DeviceName != deviceName)))
                    {
                        dataTransferDetails.connErrorCode = Core.Enums.ConnectionErrorCode.WrongDeviceName;
                        dataTransferDetails.connStatus = Core.Enums.ConnectionStatus.Failure;
                        // Returning here skips all measurement mapping, so a BF105 with a wrong
                        // name transfers nothing, even though the connection itself succeeded.
                        return dataTransferDetails;
                    }
                }

                //Datatransfer and measurement mapping operation
                if ((diagnosticScaleObservation.AllObservations != null) && (diagnosticScaleObservation.AllObservations.Any()))
                {
                    List<UserDevices> userDevices = new List<UserDevices>();
                    // Loaded once per read and filtered for each key in the loop below.
                    userDevices = patientService.GetAllUserDevices();
                    foreach (var item in diagnosticScaleObservation.AllObservations)
                    {
                        // This record and its blank UserDetails are used only when the key has no
                        // linked patient. The linked path builds new ones for each patient.
                        AllUsersScaleTransferedData AllUsersScaleTransferedData = new AllUsersScaleTransferedData();
                        AllUsersScaleTransferedData.UserDetails = new UserDetailsFromDevice();
                        // Same rule as for blood pressure: links for this deviceId whose
                        // UserOnDevice equals the key and whose PatientId is above zero.
                        List<int?> patientIds = userDevices.Where(t => t.DeviceId == deviceId && t.UserOnDevice == item.Key && t.PatientId > 0).Select(t => t.PatientId).ToList();
                        if ((patientIds != null) && (patientIds.Any()))
                        {
                            foreach (var patientId in patientIds)
                            {
                                AllUsersScaleTransferedData = new AllUsersScaleTransferedData();
                                AllUsersScaleTransferedData.UserDetails = new UserDetailsFromDevice();
                                AllUsersScaleTransferedData.PatientId = patientId.Value;
                                AllUsersScaleTransferedData.PatientFullName = GeneralDeclaration.patientList.Where(t => t.PatientID == patientId).Select(t => t.FullName).FirstOrDefault();
                                AllUsersScaleTransferedData.UserOnDevice = item.Key;
                                // Takes the first reported profile whose key equals the user key.
                                // If none matches, UserDetails stays the blank object created
                                // above, so the conversion receives its default ActivityLevel.
                                foreach (var userInfo in diagnosticScaleObservation.UserDetails)
                                {
                                    if (userInfo.Key == AllUsersScaleTransferedData.UserOnDevice)
                                    {
                                        AllUsersScaleTransferedData.UserDetails = new UserDetailsFromDevice();
                                        // UserID is set to the linked patient id, not to any value
                                        // reported by the device.
                                        AllUsersScaleTransferedData.UserDetails.UserID = patientId.Value;
                                        AllUsersScaleTransferedData.UserDetails.UserInitials = userInfo.Value.UserInitials;
                                        AllUsersScaleTransferedData.UserDetails.ActivityLevel = userInfo.Value.ActivityLevel;
                                        AllUsersScaleTransferedData.UserDetails.Birthday = userInfo.Value.Birthday;
                                        // Gender is stored as 1 for Male and 2 for any other value
                                        // the device reports.
                                        AllUsersScaleTransferedData.UserDetails.Gender = userInfo.Value.Gender == Evmeria.DeviceCommunicator.SupportLib.Entity.General.Gender.Male ? 1 : 2;
                                        // Height and TargetWeight are converted to decimal with
                                        // explicit casts from the device's values.
                                        AllUsersScaleTransferedData.UserDetails.Height = (decimal)userInfo.Value.Height;
                                        AllUsersScaleTransferedData.UserDetails.NoOfObservations = userInfo.Value.NoOfObservations;
                                        AllUsersScaleTransferedData.UserDetails.RemainingObservations = userInfo.Value.RemainingObservations;
                                        AllUsersScaleTransferedData.UserDetails.TargetWeight = (decimal)userInfo.Value.TargetWeight;
                                        break;
                                    }
                                }
                                // Conversion takes the key's measurements, the unit reported by
                                // the scale, the user's ActivityLevel and the patient id, so the
                                // profile lookup above has to run first.
                                AllUsersScaleTransferedData.ScaleMeasurements = dataTransferService.PrepareMeasurementsFromRecivedDiagnosticScaleData(item.Value, diagnosticScaleObservation.Unit, AllUsersScaleTransferedData.UserDetails.ActivityLevel, AllUsersScaleTransferedData.PatientId, deviceId);
                                AllUsersScaleTransferedData.TotalMeasurements = AllUsersScaleTransferedData.ScaleMeasurements.Count;
                                // Empty conversions are dropped, as on the blood pressure path.
                                if (AllUsersScaleTransferedData.TotalMeasurements > 0)
                                    dataTransferDetails.ScaleTransferedDataForAllUsers.Add(AllUsersScaleTransferedData);
                            }
                        }
                        else
                        {
                            // For an unlinked key, the record from the top of the loop is filled
                            // with PatientId 0 and an empty name.
                            AllUsersScaleTransferedData.PatientId = 0;
                            AllUsersScaleTransferedData.PatientFullName = string.Empty;
                            AllUsersScaleTransferedData.UserOnDevice = item.Key;
                            // The profile copy for an unlinked key leaves UserID and UserInitials
                            // unset, whereas the linked path sets both.
                            foreach (var userInfo in diagnosticScaleObservation.UserDetails)
                            {
                                if (userInfo.Key == AllUsersScaleTransferedData.UserOnDevice)
                                {
                                    AllUsersScaleTransferedData.UserDetails.ActivityLevel = userInfo.Value.ActivityLevel;
                                    AllUsersScaleTransferedData.UserDetails.Birthday = userInfo.Value.Birthday;
                                    AllUsersScaleTransferedData.UserDetails.Gender = userInfo.Value.Gender == Evmeria.DeviceCommunicator.SupportLib.Entity.General.Gender.Male ? 1 : 2;
                                    AllUsersScaleTransferedData.UserDetails.Height = (decimal)userInfo.Value.Height;
                                    AllUsersScaleTransferedData.UserDetails.NoOfObservations = userInfo.Value.NoOfObservations;
                                    AllUsersScaleTransferedData.UserDetails.RemainingObservations = userInfo.Value.RemainingObservations;
                                    AllUsersScaleTransferedData.UserDetails.TargetWeight = (decimal)userInfo.Value.TargetWeight;
                                    break;
                                }
                            }
                            // Conversion runs with patient id 0. ActivityLevel is the copied
                            // value, or the default when no profile matched the key.
                            AllUsersScaleTransferedData.ScaleMeasurements = dataTransferService.PrepareMeasurementsFromRecivedDiagnosticScaleData(item.Value, diagnosticScaleObservation.Unit, AllUsersScaleTransferedData.UserDetails.ActivityLevel, AllUsersScaleTransferedData.PatientId, deviceId);
                            AllUsersScaleTransferedData.TotalMeasurements = AllUsersScaleTransferedData.ScaleMeasurements.Count;
                            if (AllUsersScaleTransferedData.TotalMeasurements > 0)
                                dataTransferDetails.ScaleTransferedDataForAllUsers.Add(AllUsersScaleTransferedData);
                        }
                    }
                }
            }
            else
            {
                //For BF105 a reported device name that is not alphanumeric or does not match fails the connection
                if (deviceName == Core.Enums.Devices.BF105.ToString())
                {
                    // On a failed connection the same BF105 name test only replaces the error code
                    // and status. Nothing follows that would need skipping.
                    if (diagnosticScaleObservation.DeviceName.Length > 0 &&
                        ((!GeneralMethods.IsAlphaNumericString(diagnosticScaleObservation.DeviceName)) || (diagnosticScaleObservation.DeviceName != deviceName)))
                    {
                        dataTransferDetails.connErrorCode = Core.Enums.ConnectionErrorCode.WrongDeviceName;
                        dataTransferDetails.connStatus = Core.Enums.ConnectionStatus.Failure;
                    }
                }
            }
            // On failure this holds the device's status, error code and name with an empty
            // ScaleTransferedDataForAllUsers list, unless the BF105 check replaced the status and
            // code.
            return dataTransferDetails;
        }
    }
}
