/*
 * Handles the end of a background transfer from a measuring device: it closes the progress window,
 * then turns the result into messages and result dialogs for blood pressure, diagnostic scale,
 * blood glucose or activity sensor data. In test mode it builds the transfer sets from
 * measurements already stored through the service classes instead of reading a device result. In
 * both paths each set goes through a RemoveExisting method for its data type before counts are
 * shown. The dialog that saves the new data is wired to dataTransferResults_OnInsert before it
 * opens modally. The handler relies on class state such as deviceName, deviceId,
 * dataTransferDetails, isHIDDevice and newTransferedGlucoseMeasurement, and on globals in
 * GeneralDeclaration.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Windows.Documents;
using System.ComponentModel;
using CustomControlsLib;
using MilaBex.Core;
using static MilaBex.Core.Enums;
using MilaBex.Core.Entity;
using Evmeria.DeviceCommunicator.SupportLib.Entity;
using MilaBex.Service;
using System.Collections.Generic;
using static MilaBex.Core.Entity.CustomMessageBox;
using MilaBex.Client.HelperClasses;
using System.Xml.Serialization;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucHeader.xaml
    /// </summary>
    public partial class ucHeader : System.Windows.Controls.UserControl
    {

        /// <summary>
        /// Has the RunWorkerCompletedEventHandler signature, but only e.Cancelled is read from the
        /// arguments; the transfer data comes from the dataTransferDetails field. It branches first
        /// on GeneralDeclaration.testMode and then on device class. Within each class, the device
        /// name picks between a per-user dialog and a single-list dialog. Every branch ends in
        /// either a result dialog or a message box.
        /// </summary>
        public void dataTransferWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Everything runs inside one try block, so an exception from a service, a resource
            // lookup or a dialog goes to GeneralMethods.HandleError and does not leave the
            // completion handler.
            try
            {
                // The progress window's timer is stopped before the window is closed, so it no
                // longer runs once the window is gone.
                dataTransferProgressWindow.stopTimer();

                dataTransferProgressWindow.Close();
                // Reused by every branch for the text of the message box or of the log entry.
                string strMessage = string.Empty;


                // In test mode no device data is read; each device class builds its transfer set
                // from stored measurements, mostly capped at 20 with Take(20), and then follows
                // the same filter-and-show steps as the live path.
                if (GeneralDeclaration.testMode)
                {
                    // Convert.ToInt32 on the DeviceClassName enum value gives its underlying
                    // number, which is compared with the DeviceClassId of the device picked for
                    // transfer.
                    if (GeneralDeclaration.selectedDataTransferDevice.DeviceClassId == Convert.ToInt32(DeviceClassName.BloodPressureMonitor))
                    {
                        measureService = new MeasurementsService();
                        // The first 20 stored blood pressure measurements, in the order
                        // SelectMeasurements returns them, act as the transferred data for every
                        // later step of this branch.
                        List<Measurements> measurements = measureService.SelectMeasurements().Take(20).ToList();

                        List<AllUsersBloodPresureTransferedData> transferedBpDataForAllUsers = new List<AllUsersBloodPresureTransferedData>();

                        // For the AS150, BM96, BM400BT and BM380 names, matched without regard to
                        // case, measurements are grouped per user slot on the device and per
                        // patient linked to that slot. Any other name gets a single group for the
                        // selected patient.
                        if (deviceName.Equals(MilaBex.Core.Enums.Devices.AS150.ToString(), StringComparison.InvariantCultureIgnoreCase) || deviceName.Equals(MilaBex.Core.Enums.Devices.BM96.ToString(), StringComparison.InvariantCultureIgnoreCase) || deviceName.Equals(MilaBex.Core.Enums.Devices.BM400BT.ToString(), StringComparison.InvariantCultureIgnoreCase) || deviceName.Equals(MilaBex.Core.Enums.Devices.BM380.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {


                            List<UserDevices> tempUserDevices = new List<UserDevices>();
                            // Reads every user-device link; the filters below keep only the rows
                            // for the current deviceId.
                            tempUserDevices = patientService.GetAllUserDevices();

                            List<int?> userOnDeviceList = new List<int?>();
                            // Collects the distinct, non-null user slot numbers linked to this
                            // device. Example: rows (device 5, slot 1, patient 10), (device 5,
                            // slot 1, patient 11) and (device 5, slot 2, patient 12) give slots 1
                            // and 2.
                            userOnDeviceList = tempUserDevices.Where(d => d.DeviceId == deviceId && d.UserOnDevice != null).Select(d => d.UserOnDevice).Distinct().ToList();

                            foreach (var userOnDevice in userOnDeviceList)
                            {

                                // Patients linked to this device under this slot. In the example
                                // above, slot 1 gives patients 10 and 11, and each of them becomes
                                // a separate entry.
                                List<int?> patientIdsList = tempUserDevices.Where(d => d.DeviceId == deviceId && d.UserOnDevice == userOnDevice).Select(d => d.PatientId).ToList();

                                if (patientIdsList != null && patientIdsList.Count > 0)
                                {

                                    foreach (var patientId in patientIdsList)
                                    {

                                        AllUsersBloodPresureTransferedData transferedBpData = new AllUsersBloodPresureTransferedData();
                                        transferedBpData.PatientId = patientId.Value;
                                        // The display name is looked up in the cached
                                        // GeneralDeclaration.patientList by patient id.
                                        transferedBpData.PatientFullName = GeneralDeclaration.patientList.Where(p => p.PatientID == patientId).FirstOrDefault().FullName;
                                        transferedBpData.UserOnDevice = userOnDevice.Value;
                                        // A measurement belongs to this entry when its PatientId
                                        // matches and its SystemSerialNumber equals the user slot
                                        // number. At most 20 are kept for each entry.
                                        transferedBpData.BPMeasurements = measurements.Where(d => d.PatientId == patientId && d.SystemSerialNumber == userOnDevice).Take(20).ToList();
                                        transferedBpData.TotalMeasurements = transferedBpData.BPMeasurements.Count;
                                        // Entries with no matching measurements are dropped, so
                                        // the list only holds patients who have data.
                                        if (transferedBpData.TotalMeasurements > 0)
                                            transferedBpDataForAllUsers.Add(transferedBpData);
                                    }
                                }
                                else
                                {
                                    // Used when a slot has no patient rows: the entry carries
                                    // PatientId 0 and an empty name. It is filled with up to 20
                                    // measurements whose PatientId is 0, whatever their slot.
                                    AllUsersBloodPresureTransferedData transferedBpData = new AllUsersBloodPresureTransferedData();
                                    transferedBpData.PatientId = 0;
                                    transferedBpData.PatientFullName = string.Empty;
                                    transferedBpData.UserOnDevice = userOnDevice.Value;
                                    transferedBpData.BPMeasurements = measurements.Where(d => d.PatientId == 0).Take(20).ToList();
                                    transferedBpData.TotalMeasurements = transferedBpData.BPMeasurements.Count;
                                    if (transferedBpData.TotalMeasurements > 0)
                                        transferedBpDataForAllUsers.Add(transferedBpData);

                                }

                            }

                        }
                        else
                        {


                            // Devices outside the four-name group get one entry for the currently
                            // selected patient, holding every fetched measurement. The entry is
                            // added only when at least one measurement exists.
                            AllUsersBloodPresureTransferedData transferedBpData = new AllUsersBloodPresureTransferedData();
                            transferedBpData.PatientId = GeneralDeclaration.currentSelectedPatientId;
                            transferedBpData.BPMeasurements = measurements;
                            transferedBpData.TotalMeasurements = measurements.Count;
                            if (measurements.Count > 0)
                                transferedBpDataForAllUsers.Add(transferedBpData);

                        }



                        // The list returned by RemoveExistingBloodPressureData replaces the local
                        // one. The messages below read NewMeasurements and DuplicateMeasurements
                        // from the returned entries.
                        transferedBpDataForAllUsers = RemoveExistingBloodPressureData(transferedBpDataForAllUsers);

                        // Same four-name test as above, negated. Single-group devices show a count
                        // message and then chBPShowDataTransfer; the grouped devices go straight
                        // to the per-user save window.
                        if (!deviceName.Equals(MilaBex.Core.Enums.Devices.AS150.ToString(), StringComparison.InvariantCultureIgnoreCase) && !deviceName.Equals(MilaBex.Core.Enums.Devices.BM96.ToString(), StringComparison.InvariantCultureIgnoreCase) && !deviceName.Equals(MilaBex.Core.Enums.Devices.BM400BT.ToString(), StringComparison.InvariantCultureIgnoreCase) && !deviceName.Equals(MilaBex.Core.Enums.Devices.BM380.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            // With a single group, only the first entry counts. Success needs at
                            // least one entry whose NewMeasurements is above zero; otherwise the
                            // no-data message is shown.
                            if (transferedBpDataForAllUsers != null && transferedBpDataForAllUsers.Count > 0 && transferedBpDataForAllUsers.FirstOrDefault().NewMeasurements > 0)
                            {
                                // Joins four resource strings into one template. [VAL1] is then
                                // replaced by the total, [VAL2] by the duplicates and [VAL3] by
                                // the new count. Example: 20 read and 5 already stored give 20, 5
                                // and 15.
                                strMessage = Application.Current.Resources["TransferSuccess1"].ToString() + "\n\n" + Application.Current.Resources["TransferSuccess2"].ToString() + "\n" + Application.Current.Resources["TransferSuccess3"].ToString() + "\n" + Application.Current.Resources["TransferSuccess4"].ToString();

                                strMessage = strMessage.Replace("[VAL1]", Convert.ToString(transferedBpDataForAllUsers.FirstOrDefault().TotalMeasurements));
                                strMessage = strMessage.Replace("[VAL2]", Convert.ToString(transferedBpDataForAllUsers.FirstOrDefault().DuplicateMeasurements));
                                strMessage = strMessage.Replace("[VAL3]", Convert.ToString(transferedBpDataForAllUsers.FirstOrDefault().NewMeasurements));
                                // The count message is modal and comes before the result dialog,
                                // so the user confirms the counts first.
                                App.ShowOkMsg(strMessage);

                                // A fresh chBPShowDataTransfer replaces whatever the
                                // dataTransferResults field held, and it gets the first entry's
                                // measurement list.
                                dataTransferResults = new chBPShowDataTransfer();
                                dataTransferResults.newMeasurementList = new List<Measurements>();
                                dataTransferResults.newMeasurementList = transferedBpDataForAllUsers.FirstOrDefault().BPMeasurements;
                                // The insert handler is subscribed before ShowDialog, because
                                // ShowDialog blocks until the dialog closes and any insert the
                                // dialog raises must already reach dataTransferResults_OnInsert.
                                dataTransferResults.OnInsert += new RoutedEventHandler(dataTransferResults_OnInsert);
                                dataTransferResults.ShowDialog();
                            }
                            else
                            {
                                // The resource key gives the localized text; the trailing comment
                                // shows its English form.
                                strMessage = Application.Current.Resources["NoDataFoundOnTransfer"].ToString(); //"There are no measurements on the selected device.";
                                App.ShowOkMsg(strMessage);
                            }
                        }
                        else
                        {
                            // Grouped devices skip the count message. The per-user window gets the
                            // whole filtered list and is flagged as blood pressure data so it
                            // knows which list to use.
                            if (transferedBpDataForAllUsers != null && transferedBpDataForAllUsers.Count > 0)
                            {
                                chSaveScaleAllUserTransferredData allUserTransferredDataWindow = new chSaveScaleAllUserTransferredData();
                                allUserTransferredDataWindow.BPTransferedMeasurements = transferedBpDataForAllUsers;
                                allUserTransferredDataWindow.datatransferDeviceClass = DataTransferDeviceClass.BloodPresure;
                                allUserTransferredDataWindow.OnInsert += new RoutedEventHandler(dataTransferResults_OnInsert);
                                allUserTransferredDataWindow.ShowDialog();
                            }
                            else
                            {
                                strMessage = Application.Current.Resources["NoDataFoundOnTransfer"].ToString();//"There are no measurements on the selected device.";
                                App.ShowOkMsg(strMessage);
                            }
                        }
                    }
                    else if (GeneralDeclaration.selectedDataTransferDevice.DeviceClassId == Convert.ToInt32(DeviceClassName.DiagnosticScaleMonitor))
                    {


                        // The scale branch mirrors the grouped blood pressure flow. The service
                        // list is not capped; instead each per-user entry keeps at most 20 scale
                        // measurements.
                        scaleMeasurementService = new ScaleMeasurementService();

                        List<ScaleMeasurement> measurements = scaleMeasurementService.GetAllScaleMeasurement();
                        List<UserDevices> tempUserDevices = new List<UserDevices>();
                        tempUserDevices = patientService.GetAllUserDevices();

                        List<int?> userOnDeviceList = new List<int?>();
                        // Distinct, non-null user slots for the current deviceId, gathered the
                        // same way as in the blood pressure branch.
                        userOnDeviceList = tempUserDevices.Where(d => d.DeviceId == deviceId && d.UserOnDevice != null).Select(d => d.UserOnDevice).Distinct().ToList();


                        List<AllUsersScaleTransferedData> transferedScaleDataForAllUsers = new List<AllUsersScaleTransferedData>();


                        foreach (var userOnDevice in userOnDeviceList)
                        {

                            // Each patient linked to this slot gets its own entry, which is added
                            // only if it has measurements.
                            List<int?> patientIdsList = tempUserDevices.Where(d => d.DeviceId == deviceId && d.UserOnDevice == userOnDevice).Select(d => d.PatientId).ToList();

                            if (patientIdsList != null && patientIdsList.Count > 0)
                            {

                                foreach (var patientId in patientIdsList)
                                {

                                    AllUsersScaleTransferedData transferedScaleData = new AllUsersScaleTransferedData();
                                    transferedScaleData.PatientId = patientId.Value;
                                    transferedScaleData.PatientFullName = GeneralDeclaration.patientList.Where(p => p.PatientID == patientId).FirstOrDefault().FullName;
                                    transferedScaleData.UserOnDevice = userOnDevice.Value;
                                    // A scale measurement is matched on PatientId and on a
                                    // SystemSerialNumber equal to the slot number, up to 20 per
                                    // entry.
                                    transferedScaleData.ScaleMeasurements = measurements.Where(d => d.PatientId == patientId && d.SystemSerialNumber == userOnDevice).Take(20).ToList();
                                    transferedScaleData.TotalMeasurements = transferedScaleData.ScaleMeasurements.Count;

                                    if (transferedScaleData.TotalMeasurements > 0)
                                        transferedScaleDataForAllUsers.Add(transferedScaleData);
                                }
                            }
                            else
                            {
                                // With no patient rows for a slot, the entry uses PatientId 0 and
                                // is filled with up to 20 measurements whose PatientId is 0.
                                AllUsersScaleTransferedData transferedScaleData = new AllUsersScaleTransferedData();
                                transferedScaleData.PatientId = 0;
                                transferedScaleData.PatientFullName = string.Empty;
                                transferedScaleData.UserOnDevice = userOnDevice.Value;
                                transferedScaleData.ScaleMeasurements = measurements.Where(d => d.PatientId == 0).Take(20).ToList();
                                transferedScaleData.TotalMeasurements = transferedScaleData.ScaleMeasurements.Count;

                                if (transferedScaleData.TotalMeasurements > 0)
                                    transferedScaleDataForAllUsers.Add(transferedScaleData);
                            }

                        }


                        // The filtered list replaces the local one before the empty check, so a
                        // set whose every measurement is already stored ends in the no-data
                        // message.
                        transferedScaleDataForAllUsers = RemoveExistingDiagnosticScaleData(transferedScaleDataForAllUsers);

                        if (transferedScaleDataForAllUsers != null && transferedScaleDataForAllUsers.Count > 0)
                        {
                            // The same per-user window as for blood pressure is used.
                            // datatransferDeviceClass tells it to work with
                            // scaleTransferedMeasurements.
                            chSaveScaleAllUserTransferredData allUserTransferredDataWindow = new chSaveScaleAllUserTransferredData();
                            allUserTransferredDataWindow.scaleTransferedMeasurements = transferedScaleDataForAllUsers;
                            allUserTransferredDataWindow.datatransferDeviceClass = DataTransferDeviceClass.DiagnosticScale;
                            allUserTransferredDataWindow.OnInsert += new RoutedEventHandler(dataTransferResults_OnInsert);
                            allUserTransferredDataWindow.ShowDialog();
                        }
                        else
                        {
                            strMessage = Application.Current.Resources["NoDataFoundOnTransfer"].ToString();//"There are no measurements on the selected device.";
                            App.ShowOkMsg(strMessage);
                        }


                    }
                    else if (GeneralDeclaration.selectedDataTransferDevice.DeviceClassId == Convert.ToInt32(DeviceClassName.BloodGlucoseMonitor))
                    {
                        // The glucose result dialog is created up front; its list is set only when
                        // new measurements remain.
                        glucoseDataTransferResults = new chShowGlucoseDataTransfer();
                        glucoseDataTransferResults.newGlucoseMeasurementList = new List<GlucoseMeasurement>();
                        glucoseMeasurementService = new GlucoseMeasurementService();
                        // The first 20 stored glucose measurements act as the transferred data.
                        List<GlucoseMeasurement> glucoseMeasurements = glucoseMeasurementService.GetAllGlucoseMeasurement().Take(20).ToList();
                        // The return value is not used; this call's outcome is read from the
                        // newTransferedGlucoseMeasurement field, so it must run before the check
                        // on the next line.
                        RemoveExistingGlucoseData(glucoseMeasurements);
                        if (newTransferedGlucoseMeasurement != null && newTransferedGlucoseMeasurement.Count > 0)
                        {
                            strMessage = Application.Current.Resources["TransferSuccess1"].ToString() + "\n\n" + Application.Current.Resources["TransferSuccess2"].ToString() + "\n" + Application.Current.Resources["TransferSuccess3"].ToString() + "\n" + Application.Current.Resources["TransferSuccess4"].ToString();
                            strMessage = strMessage.Replace("[VAL1]", Convert.ToString(glucoseMeasurements.Count));
                            // Duplicates are derived as total minus new. Example: 20 read and 12
                            // new give [VAL2] = 8 and [VAL3] = 12.
                            strMessage = strMessage.Replace("[VAL2]", Convert.ToString(glucoseMeasurements.Count - newTransferedGlucoseMeasurement.Count));
                            strMessage = strMessage.Replace("[VAL3]", Convert.ToString(newTransferedGlucoseMeasurement.Count));
                            App.ShowOkMsg(strMessage);
                            glucoseDataTransferResults.newGlucoseMeasurementList = newTransferedGlucoseMeasurement;
                            glucoseDataTransferResults.OnInsert += new RoutedEventHandler(dataTransferResults_OnInsert);
                            glucoseDataTransferResults.ShowDialog();

                        }
                        else
                        {
                            strMessage = Application.Current.Resources["NoDataFoundOnTransfer"].ToString(); //"There are no measurements on the selected device.";
                            App.ShowOkMsg(strMessage);
                        }
                    }
                    else if (GeneralDeclaration.selectedDataTransferDevice.DeviceClassId == Convert.ToInt32(DeviceClassName.ActivitySensor))
                    {
                        // The activity sensor branch copies each stored measurement, keeps only
                        // details dated up to now, drops measurements left with no details,
                        // filters out stored data, and then shows counts and the result window.
                        asDataTransferWindow = new chShowASDataTransfer();

                        asDataTransferWindow.lstASMeasurements = new List<ASMeasurements>();

                        ASMeasurementService asMeasurementService = new ASMeasurementService();

                        // Up to 20 stored activity sensor measurements stand in for the device
                        // read.
                        List<ASMeasurements> lstMeasurements = asMeasurementService.GetAllActivitySensorMeasurements().Take(20).ToList();

                        List<ASMeasurements> lstToSaveMeasurements = new List<ASMeasurements>();

                        List<ASMeasurements> finalMeasurements = new List<ASMeasurements>();

                        ASMeasurements objASMeasurements = new ASMeasurements();

                        List<ASMeasurementDetails> lstMeasurementDetails = new List<ASMeasurementDetails>();

                        foreach (var item in lstMeasurements)
                        {
                            // A new object is built for each source measurement, so the detail
                            // filtering below does not touch the service's objects.
                            objASMeasurements = new ASMeasurements();
                            objASMeasurements.ASMeasurementId = item.ASMeasurementId;
                            objASMeasurements.CreatedDate = item.CreatedDate;
                            // Null DailyKKcal, FatBurntGram and FatBurntOunce become 0; the other
                            // fields are copied as they are.
                            objASMeasurements.DailyKKcal = item.DailyKKcal == null ? 0 : item.DailyKKcal;
                            objASMeasurements.MeasurementDate = item.MeasurementDate;
                            objASMeasurements.FatBurntGram = item.FatBurntGram == null ? 0 : item.FatBurntGram;
                            objASMeasurements.FatBurntOunce = item.FatBurntOunce == null ? 0 : item.FatBurntOunce;
                            objASMeasurements.PatientID = item.PatientID;
                            objASMeasurements.SmileLevel = item.SmileLevel;
                            objASMeasurements.StrideRunCm = item.StrideRunCm;
                            objASMeasurements.StrideWalkCm = item.StrideWalkCm;
                            objASMeasurements.TotalDistanceKm = item.TotalDistanceKm;
                            objASMeasurements.TotalDistanceMile = item.TotalDistanceMile;
                            objASMeasurements.TotalDuration = item.TotalDuration;
                            objASMeasurements.TotalIntensiveDistanceKm = item.TotalIntensiveDistanceKm;
                            objASMeasurements.TotalIntensiveDistanceMile = item.TotalIntensiveDistanceMile;
                            objASMeasurements.TotalIntensiveDuration = item.TotalIntensiveDuration;
                            objASMeasurements.TotalNormalDistanceKm = item.TotalNormalDistanceKm;
                            objASMeasurements.TotalNormalDistanceMile = item.TotalNormalDistanceMile;
                            objASMeasurements.TotalNormalDuration = item.TotalNormalDuration;
                            objASMeasurements.TotalSteps = item.TotalSteps;
                            objASMeasurements.TotalStepsRun = item.TotalStepsRun;
                            objASMeasurements.TotalStepsWalked = item.TotalStepsWalked;

                            // A fresh detail list for each measurement, so kept details never
                            // carry over from the previous item.
                            lstMeasurementDetails = new List<ASMeasurementDetails>();

                            foreach (var subitem in item.ASMeasurementDetails)
                            {
                                // Keeps details dated before today, and today's details whose time
                                // is not later than now. Example: at 14:00, a detail from today at
                                // 13:30 is kept, one from today at 15:00 is dropped, and one from
                                // yesterday at 23:00 is kept.
                                if (subitem.MeasurementDate.Date < DateTime.Now.Date || (subitem.MeasurementDate.Date == DateTime.Now.Date && subitem.MeasurementTime.Value.TimeOfDay <= DateTime.Now.TimeOfDay))
                                {
                                    lstMeasurementDetails.Add(subitem);
                                }
                            }

                            // A measurement whose details were all dropped is not queued for
                            // saving.
                            if (lstMeasurementDetails != null && lstMeasurementDetails.Count > 0)
                            {
                                objASMeasurements.ASMeasurementDetails.AddRange(lstMeasurementDetails);
                                lstToSaveMeasurements.Add(objASMeasurements);
                            }
                        }

                        // RemoveExistingActivitySensorData returns the measurements to offer for
                        // saving; that result decides between the count message and the no-data
                        // message.
                        finalMeasurements = RemoveExistingActivitySensorData(lstToSaveMeasurements);

                        if (finalMeasurements != null && finalMeasurements.Count > 0)
                        {
                            int totalCount = 0;
                            int duplicateCount = 0;
                            int newCount = 0;

                            // Adds up the detail counts across the returned measurements, skipping
                            // any whose detail list is null or empty.
                            foreach (var item in finalMeasurements)
                            {
                                if (item.ASMeasurementDetails != null && item.ASMeasurementDetails.Count > 0)
                                    totalCount += item.ASMeasurementDetails.Count;
                            }

                            // newCount is summed over the same finalMeasurements list, and
                            // duplicateCount is the difference of the two totals.
                            newCount = finalMeasurements.Sum(d => d.ASMeasurementDetails.Count);
                            duplicateCount = totalCount - newCount;

                            strMessage = Application.Current.Resources["TransferSuccess1"].ToString() + "\n\n" + Application.Current.Resources["TransferSuccess2"].ToString() + "\n" + Application.Current.Resources["TransferSuccess3"].ToString() + "\n" + Application.Current.Resources["TransferSuccess4"].ToString();
                            strMessage = strMessage.Replace("[VAL1]", Convert.ToString(totalCount));
                            strMessage = strMessage.Replace("[VAL2]", Convert.ToString(duplicateCount));
                            strMessage = strMessage.Replace("[VAL3]", Convert.ToString(newCount));
                            App.ShowOkMsg(strMessage);
                            // A fresh window is built for display, with the measurements ordered
                            // by the date part of MeasurementDate, so entries from the same day
                            // keep their relative order.
                            asDataTransferWindow = new chShowASDataTransfer();
                            asDataTransferWindow.lstASMeasurements = finalMeasurements.OrderBy(t => t.MeasurementDate.Date).ToList();
                            asDataTransferWindow.OnInsert += new RoutedEventHandler(dataTransferResults_OnInsert);
                            asDataTransferWindow.ShowDialog();
                        }
                        else
                        {
                            strMessage = Application.Current.Resources["NoDataFoundOnTransfer"].ToString(); //"There are no measurements on the selected device.";
                            App.ShowOkMsg(strMessage);
                        }
                    }

                }
                else
                {

                    // In live mode the log is written first, then the worker's result is examined.
                    CommonMethods.WriteLog();

                    // e.Cancelled is true when the background work was cancelled; that case goes
                    // straight to the DataTransferFailure error at the end.
                    if (!e.Cancelled)
                    {

                        // A successful connection is handled by device class. A non-success status
                        // is reported with the error code that the transfer itself set.
                        if (dataTransferDetails != null && dataTransferDetails.connStatus == ConnectionStatus.Success)
                        {

                            if (dataTransferDetails.deviceClassName == DeviceClassName.BloodPressureMonitor)
                            {
                                // An empty or missing per-user list is treated as no device
                                // detected, not as "no data", and is shown as an error with the
                                // help icon.
                                if (dataTransferDetails.BPTransferedDataForAllUsers != null && dataTransferDetails.BPTransferedDataForAllUsers.Any())
                                {
                                    // The result of RemoveExistingBloodPressureData is written
                                    // back into dataTransferDetails, so later readers of the field
                                    // see the filtered list.
                                    dataTransferDetails.BPTransferedDataForAllUsers = RemoveExistingBloodPressureData(dataTransferDetails.BPTransferedDataForAllUsers);

                                    if (dataTransferDetails != null && dataTransferDetails.BPTransferedDataForAllUsers.Count > 0)
                                    {

                                        //when it's SerialPort type of Bp, above dataTransferDetails.BPTransferedDataForAllUsers.Count will be 1 even no data
                                        //that's why hre FirsOrDefault is added and next field in strMessage is checked for whether it is > than 0
                                        if (!deviceName.Equals(MilaBex.Core.Enums.Devices.AS150.ToString(), StringComparison.InvariantCultureIgnoreCase) && !deviceName.Equals(MilaBex.Core.Enums.Devices.BM96.ToString(), StringComparison.InvariantCultureIgnoreCase) && !deviceName.Equals(MilaBex.Core.Enums.Devices.BM400BT.ToString(), StringComparison.InvariantCultureIgnoreCase) && !deviceName.Equals(MilaBex.Core.Enums.Devices.BM380.ToString(), StringComparison.InvariantCultureIgnoreCase) && !isHIDDevice && !deviceName.Equals(MilaBex.Core.Enums.Devices.BM77.ToString(), StringComparison.InvariantCultureIgnoreCase))
                                        {

                                            isHIDDevice = false;

                                            // Only the first entry is examined, in line with the
                                            // comment above. When its NewMeasurements is 0, the
                                            // no-data message is shown.
                                            if (dataTransferDetails != null && dataTransferDetails.BPTransferedDataForAllUsers.FirstOrDefault().NewMeasurements > 0)
                                            {
                                                strMessage = Application.Current.Resources["TransferSuccess1"].ToString() + "\n\n" + Application.Current.Resources["TransferSuccess2"].ToString() + "\n" + Application.Current.Resources["TransferSuccess3"].ToString() + "\n" + Application.Current.Resources["TransferSuccess4"].ToString();

                                                strMessage = strMessage.Replace("[VAL1]", Convert.ToString(dataTransferDetails.BPTransferedDataForAllUsers.FirstOrDefault().TotalMeasurements));
                                                strMessage = strMessage.Replace("[VAL2]", Convert.ToString(dataTransferDetails.BPTransferedDataForAllUsers.FirstOrDefault().DuplicateMeasurements));
                                                strMessage = strMessage.Replace("[VAL3]", Convert.ToString(dataTransferDetails.BPTransferedDataForAllUsers.FirstOrDefault().NewMeasurements));
                                                App.ShowOkMsg(strMessage);
                                                // The same count text that the user saw is also
                                                // written to the application error log file.
                                                MilaBex.Core.HelperMethods.ErrorLogforstring(GeneralDeclaration.applicationErrorLogFileName, strMessage);
                                                dataTransferResults = new chBPShowDataTransfer();
                                                dataTransferResults.newMeasurementList = new List<Measurements>();
                                                // The dialog gets only the first entry's
                                                // measurements.
                                                dataTransferResults.newMeasurementList = dataTransferDetails.BPTransferedDataForAllUsers.FirstOrDefault().BPMeasurements;
                                                dataTransferResults.OnInsert += new RoutedEventHandler(dataTransferResults_OnInsert);
                                                dataTransferResults.ShowDialog();
                                            }
                                            else
                                                App.ShowOkMsg(Application.Current.Resources["NoDataFoundOnTransfer"].ToString()); //"There are no measurements on the selected device.");
                                        }
                                        else
                                        {
                                            if (dataTransferDetails != null && dataTransferDetails.BPTransferedDataForAllUsers.Count > 0)
                                            {
                                                chSaveScaleAllUserTransferredData allUserTransferredDataWindow = new chSaveScaleAllUserTransferredData();
                                                allUserTransferredDataWindow.BPTransferedMeasurements = dataTransferDetails.BPTransferedDataForAllUsers;
                                                allUserTransferredDataWindow.datatransferDeviceClass = DataTransferDeviceClass.BloodPresure;
                                                allUserTransferredDataWindow.OnInsert += new RoutedEventHandler(dataTransferResults_OnInsert);
                                                // The log line is written after the modal window
                                                // closes. Its count is the number of entries in the
                                                // per-user list, not the number of measurements.
                                                allUserTransferredDataWindow.ShowDialog();

                                                strMessage = "Number of measurements transferred : " + allUserTransferredDataWindow.BPTransferedMeasurements.Count();
                                                MilaBex.Core.HelperMethods.ErrorLogforstring(GeneralDeclaration.applicationErrorLogFileName, strMessage);
                                            }
                                            else
                                            {
                                                // With nothing left after filtering, a zero count is
                                                // logged before the no-data message is shown.
                                                strMessage = "Number of measurements transferred : 0";
                                                MilaBex.Core.HelperMethods.ErrorLogforstring(GeneralDeclaration.applicationErrorLogFileName, strMessage);

                                                App.ShowOkMsg(Application.Current.Resources["NoDataFoundOnTransfer"].ToString()); //"There are no measurements on the selected device.");
                                            }

                                        }
                                    }

                                    else
                                    {
                                        // Reached when the filtered list is empty.
                                        App.ShowOkMsg(Application.Current.Resources["NoDataFoundOnTransfer"].ToString());
                                    }
                                }
                                else
                                {
                                    // Missing device data is reported as NoDeviceDetected.
                                    // messageBoxHelpIcon is set before ShowErrorMsg so the help
                                    // icon is in place when the error box is built, and
                                    // deviceNameImagePath supplies the device picture.
                                    strMessage = Application.Current.Resources["TransferError"].ToString() + "\n\n" + ConnectionErrorMessage(ConnectionErrorCode.NoDeviceDetected);
                                    App.messageBoxHelpIcon = MessageBoxIcon.HelpIconForErrorMessagesTransfer;
                                    App.ShowErrorMsg(strMessage, deviceNameImagePath);
                                }
                            }

                            else if (dataTransferDetails.deviceClassName == DeviceClassName.BloodGlucoseMonitor)
                            {


                                // The glucose flow relies on RemoveExistingGlucoseData setting
                                // newTransferedGlucoseMeasurement, the same as in test mode.
                                if (dataTransferDetails.glucoseMeasurementList != null && dataTransferDetails.glucoseMeasurementList.Any())
                                {
                                    RemoveExistingGlucoseData(dataTransferDetails.glucoseMeasurementList);
                                    dataTransferProgressWindow.Close();
                                    if (newTransferedGlucoseMeasurement != null && newTransferedGlucoseMeasurement.Any())
                                    {
                                        strMessage = Application.Current.Resources["TransferSuccess1"].ToString() + "\n\n" + Application.Current.Resources["TransferSuccess2"].ToString() + "\n" + Application.Current.Resources["TransferSuccess3"].ToString() + "\n" + Application.Current.Resources["TransferSuccess4"].ToString();
                                        strMessage = strMessage.Replace("[VAL1]", Convert.ToString(dataTransferDetails.glucoseMeasurementList.Count));
                                        // Duplicates are derived as total read minus new. Example:
                                        // 30 read and 30 new give [VAL2] = 0 and [VAL3] = 30.
                                        strMessage = strMessage.Replace("[VAL2]", Convert.ToString(dataTransferDetails.glucoseMeasurementList.Count - newTransferedGlucoseMeasurement.Count));
                                        strMessage = strMessage.Replace("[VAL3]", Convert.ToString(newTransferedGlucoseMeasurement.Count));
                                        App.ShowOkMsg(strMessage);
                                        MilaBex.Core.HelperMethods.ErrorLogforstring(GeneralDeclaration.applicationErrorLogFileName, strMessage);
                                        glucoseDataTransferResults = new chShowGlucoseDataTransfer();
                                        glucoseDataTransferResults.newGlucoseMeasurementList = new List<GlucoseMeasurement>();
                                        // The dialog gets only the new glucose measurements, not
                                        // the full list read from the device.
                                        glucoseDataTransferResults.newGlucoseMeasurementList = newTransferedGlucoseMeasurement;
                                        glucoseDataTransferResults.OnInsert += new RoutedEventHandler(dataTransferResults_OnInsert);
                                        glucoseDataTransferResults.ShowDialog();
                                    }
                                    else
                                    {

                                        App.ShowOkMsg(Application.Current.Resources["NoDataFoundOnTransfer"].ToString()); //"There are no measurements on the selected device.");
                                        // For the log entry, the TransferSuccess3 template has
                                        // [VAL2] replaced by the total number read, since every
                                        // read measurement was already stored.
                                        strMessage = Application.Current.Resources["TransferSuccess3"].ToString();
                                        strMessage = strMessage.Replace("[VAL2]", Convert.ToString(dataTransferDetails.glucoseMeasurementList.Count));
                                        MilaBex.Core.HelperMethods.ErrorLogforstring(GeneralDeclaration.applicationErrorLogFileName, strMessage);
                                    }

                                }
                                else
                                {

                                    strMessage = Application.Current.Resources["TransferError"].ToString() + "\n\n" + ConnectionErrorMessage(ConnectionErrorCode.NoDeviceDetected);
                                    App.messageBoxHelpIcon = MessageBoxIcon.HelpIconForErrorMessagesTransfer;
                                    App.ShowErrorMsg(strMessage, deviceNameImagePath);
                                }

                            }

                            else if (dataTransferDetails.deviceClassName == DeviceClassName.DiagnosticScaleMonitor)
                            {
                                // Checks that the scale that answered fits the chosen device.
                                // BF915 and BF950 need the reported scale name to equal
                                // deviceName. BF480 and HomeDiagnostics accept any reported scale
                                // except BF915. Any other pairing ends in WrongScaleDeviceError.
                                if ((deviceName.Equals(MilaBex.Core.Enums.Devices.BF915.ToString(), StringComparison.InvariantCultureIgnoreCase) && dataTransferDetails.ScaleDeviceName.Equals(deviceName, StringComparison.InvariantCultureIgnoreCase)) ||
                                    (deviceName.Equals(MilaBex.Core.Enums.Devices.BF480.ToString(), StringComparison.InvariantCultureIgnoreCase) && !dataTransferDetails.ScaleDeviceName.Equals(MilaBex.Core.Enums.Devices.BF915.ToString(), StringComparison.InvariantCultureIgnoreCase)) ||
                                    (deviceName.Equals(MilaBex.Core.Enums.Devices.HomeDiagnostics.ToString(), StringComparison.InvariantCultureIgnoreCase) && !dataTransferDetails.ScaleDeviceName.Equals(MilaBex.Core.Enums.Devices.BF915.ToString(), StringComparison.InvariantCultureIgnoreCase)) ||
                                    (deviceName.Equals(MilaBex.Core.Enums.Devices.BF950.ToString(), StringComparison.InvariantCultureIgnoreCase) && dataTransferDetails.ScaleDeviceName.Equals(deviceName, StringComparison.InvariantCultureIgnoreCase)))
                                {
                                    if (dataTransferDetails.ScaleTransferedDataForAllUsers != null && dataTransferDetails.ScaleTransferedDataForAllUsers.Any())
                                    {
                                        int numOfMeasurementsTransferred = 0;
                                        int numOfDuplicateMeasurements = 0;
                                        // The filtered per-user list is written back into
                                        // dataTransferDetails before its count is checked.
                                        dataTransferDetails.ScaleTransferedDataForAllUsers = RemoveExistingDiagnosticScaleData(dataTransferDetails.ScaleTransferedDataForAllUsers);

                                        if (dataTransferDetails != null && dataTransferDetails.ScaleTransferedDataForAllUsers.Count > 0)
                                        {
                                            chSaveScaleAllUserTransferredData allUserTransferredDataWindow = new chSaveScaleAllUserTransferredData();
                                            allUserTransferredDataWindow.scaleTransferedMeasurements = dataTransferDetails.ScaleTransferedDataForAllUsers;
                                            allUserTransferredDataWindow.datatransferDeviceClass = DataTransferDeviceClass.DiagnosticScale;

                                            // Adds NewMeasurements and DuplicateMeasurements
                                            // across all user entries. Example: entries with 3 new
                                            // and 1 duplicate, and with 2 new and 0 duplicates,
                                            // log 5 transferred and 1 duplicate.
                                            for (int i = 0; i < allUserTransferredDataWindow.scaleTransferedMeasurements.Count; i++)
                                            {
                                                numOfMeasurementsTransferred += allUserTransferredDataWindow.scaleTransferedMeasurements[i].NewMeasurements;
                                                numOfDuplicateMeasurements += allUserTransferredDataWindow.scaleTransferedMeasurements[i].DuplicateMeasurements;
                                            }
                                            strMessage = "Number of measurements transferred : " + numOfMeasurementsTransferred;
                                            strMessage = strMessage + "\nDuplicate measurements transferred : " + numOfDuplicateMeasurements;
                                            MilaBex.Core.HelperMethods.ErrorLogforstring(GeneralDeclaration.applicationErrorLogFileName, strMessage);

                                            // The counts are only logged here; the user sees the
                                            // per-user window without a count message.
                                            allUserTransferredDataWindow.OnInsert += new RoutedEventHandler(dataTransferResults_OnInsert);
                                            allUserTransferredDataWindow.ShowDialog();
                                        }
                                        else
                                        {
                                            strMessage = "Number of measurements transferred : 0";
                                            MilaBex.Core.HelperMethods.ErrorLogforstring(GeneralDeclaration.applicationErrorLogFileName, strMessage);

                                            App.ShowOkMsg(Application.Current.Resources["NoDataFoundOnTransfer"].ToString());
                                        }

                                    }
                                    else
                                    {
                                        strMessage = Application.Current.Resources["TransferError"].ToString() + "\n\n" + ConnectionErrorMessage(ConnectionErrorCode.NoDeviceDetected);
                                        App.messageBoxHelpIcon = MessageBoxIcon.HelpIconForErrorMessagesTransfer;
                                        App.ShowErrorMsg(strMessage, deviceNameImagePath);
                                    }
                                }
                                else
                                {
                                    // The localized text has [DeviceName] replaced by the chosen
                                    // device name. An empty image path is passed, so this error
                                    // box gets no device picture.
                                    App.ShowErrorMsg(Application.Current.Resources["WrongScaleDeviceError"].ToString().Replace("[DeviceName]", deviceName), "");
                                }

                            }
                            else if (dataTransferDetails.deviceClassName == DeviceClassName.ActivitySensor)
                            {
                                if (dataTransferDetails.ASMeasurementList != null && dataTransferDetails.ASMeasurementList.Any())
                                {
                                    List<ASMeasurements> lstToSaveMeasurements = new List<ASMeasurements>();

                                    // The filtered list is kept apart from
                                    // dataTransferDetails.ASMeasurementList, so the unfiltered
                                    // list can still supply the total below.
                                    lstToSaveMeasurements = RemoveExistingActivitySensorData(dataTransferDetails.ASMeasurementList);

                                    dataTransferProgressWindow.Close();

                                    if (lstToSaveMeasurements != null && lstToSaveMeasurements.Any())
                                    {
                                        int totalCount = 0;
                                        int duplicateCount = 0;
                                        int newCount = 0;

                                        // The total comes from the unfiltered list and the new
                                        // count from the filtered one. Example: 10 details read
                                        // and 6 left after filtering give 10 total, 4 duplicates
                                        // and 6 new.
                                        totalCount = dataTransferDetails.ASMeasurementList.Sum(d => d.ASMeasurementDetails.Count);
                                        newCount = lstToSaveMeasurements.Sum(d => d.ASMeasurementDetails.Count);
                                        duplicateCount = totalCount - newCount;

                                        strMessage = Application.Current.Resources["TransferSuccess1"].ToString() + "\n\n" + Application.Current.Resources["TransferSuccess2"].ToString() + "\n" + Application.Current.Resources["TransferSuccess3"].ToString() + "\n" + Application.Current.Resources["TransferSuccess4"].ToString();
                                        strMessage = strMessage.Replace("[VAL1]", Convert.ToString(totalCount));
                                        strMessage = strMessage.Replace("[VAL2]", Convert.ToString(duplicateCount));
                                        strMessage = strMessage.Replace("[VAL3]", Convert.ToString(newCount));

                                        App.ShowOkMsg(strMessage);

                                        MilaBex.Core.HelperMethods.ErrorLogforstring(GeneralDeclaration.applicationErrorLogFileName, strMessage);
                                        asDataTransferWindow = new chShowASDataTransfer();
                                        // Measurements are shown ordered by the date part of
                                        // MeasurementDate.
                                        asDataTransferWindow.lstASMeasurements = lstToSaveMeasurements.OrderBy(t => t.MeasurementDate.Date).ToList();
                                        asDataTransferWindow.OnInsert += new RoutedEventHandler(dataTransferResults_OnInsert);
                                        asDataTransferWindow.ShowDialog();
                                    }
                                    else
                                    {
                                        // A zero count is logged when every measurement was
                                        // already stored.
                                        strMessage = "Number of measurements transferred : 0";
                                        MilaBex.Core.HelperMethods.ErrorLogforstring(GeneralDeclaration.applicationErrorLogFileName, strMessage);

                                        App.ShowOkMsg(Application.Current.Resources["NoDataFoundOnTransfer"].ToString()); //"There are no measurements on the selected device.");
                                    }
                                }
                                else
                                {
                                    // An empty activity list is reported as no device detected,
                                    // the same as for the other device classes.
                                    strMessage = Application.Current.Resources["TransferError"].ToString() + "\n\n" + ConnectionErrorMessage(ConnectionErrorCode.NoDeviceDetected);
                                    App.messageBoxHelpIcon = MessageBoxIcon.HelpIconForErrorMessagesTransfer;
                                    App.ShowErrorMsg(strMessage, deviceNameImagePath);
                                }
                            }
                        }
                        else
                        {
                            // Reached when dataTransferDetails is null or its connection status is
                            // not Success. The message uses the connErrorCode that the transfer
                            // reported.
                            strMessage = Application.Current.Resources["TransferError"].ToString() + "\n\n" + ConnectionErrorMessage(dataTransferDetails.connErrorCode);
                            App.messageBoxHelpIcon = MessageBoxIcon.HelpIconForErrorMessagesTransfer;
                            App.ShowErrorMsg(strMessage, deviceNameImagePath);
                            // After the error box, the error code and the device class are passed
                            // to CheckForMissingDrivers.
                            new HelperClass().CheckForMissingDrivers(dataTransferDetails.connErrorCode, dataTransferDetails.deviceClassName);

                        }
                    }
                    else
                    {
                        // A cancelled worker is always reported as DataTransferFailure, whatever
                        // dataTransferDetails holds.
                        strMessage = Application.Current.Resources["TransferError"].ToString() + "\n\n" + ConnectionErrorMessage(ConnectionErrorCode.DataTransferFailure);
                        App.messageBoxHelpIcon = MessageBoxIcon.HelpIconForErrorMessagesTransfer;
                        App.ShowErrorMsg(strMessage, deviceNameImagePath);
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception raised in either mode ends here.
                GeneralMethods.HandleError(ex);
            }
        }
    }
}
