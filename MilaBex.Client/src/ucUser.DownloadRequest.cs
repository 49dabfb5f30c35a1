/*
 * Builds a download request for the currently selected patient, sends it through DownloadRequest
 * with Token, and stores each table section of the response in local storage through the matching
 * service. The method works through class fields: downloadStatus collects the overall result,
 * while synchronizationHistoryDetailList and syncRecordHistoryList gather one entry per stored
 * table. It also sets downloadStartTime, downloadResponseForRefreshPage and, for settings,
 * isSystemSettingUpdate. The request is built first, then each non-empty section is written in a
 * fixed order, and only after that are both history lists saved. A null response skips all storage
 * and returns false.
 */
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using MilaBex.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;


namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucUser.xaml
    /// </summary>
    public partial class ucUser : UserControl, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Method to set download data transfer object.
        /// </summary>
        /// <returns>Returns download status</returns>
        public Boolean SetDownloadRequestObject()
        {
            // downloadStatus starts true and is only ever set to false later. If one table fails,
            // the method returns false, but the remaining tables are still processed.
            downloadStatus = true;
            // Reset on every call so entries from an earlier run are not saved again.
            // AddRecordInSyncRecordHistoryList fills it, and UpdateSyncRecordHistory saves it at
            // the end.
            syncRecordHistoryList = new List<SyncRecordHistory>();
            // The patientService field gets a new instance here. The patient, devices, user
            // devices, AS settings, glucose settings and duration settings sections below all use
            // it.
            patientService = new PatientService();
            // The same instance reads the sync record history here and saves both history lists at
            // the end.
            SynchronizationService objSynchronizationService = new SynchronizationService();
            SyncDownload objSyncDownload = new SyncDownload();
            // The request starts from the stored sync record history of the selected patient. The
            // assignments below overwrite or add individual fields on it.
            objSyncDownload = objSynchronizationService.GetSyncRecordHistory(GeneralDeclaration.currentSelectedPatientId);
            // The final identifier comes from the patient service and is looked up for the same
            // selected patient id.
            objSyncDownload.FinalIdentifier = patientService.Selectfinalidentifierforcurrentuser(GeneralDeclaration.currentSelectedPatientId);
            objSyncDownload.SourcePlateform = synchronizationPlatform.PC.ToString();
            // The prefix joins the enum name, the release version padded to three digits and the
            // device id. For example, version 7 and device id "AB12" give "PC007AB12". PadLeft
            // never truncates, so version 1234 stays "1234".
            objSyncDownload.SourcePrefix = SoftwarePrefix.PC.ToString() + GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString().PadLeft(3, '0') + GeneralDeclaration.currentPatientDetails.DeviceId;
            // A second SynchronizationService instance supplies the last sync time for this
            // patient. Its Value is read directly, so the request depends on that history lookup
            // returning a value.
            objSyncDownload.LastSyncDateForDownlaodTables = new SynchronizationService().GetLastSyncTimeFromSyncHistory(GeneralDeclaration.currentSelectedPatientId).Value;
            // Taken just before the request is sent, so the start time comes before any server
            // work and any local writes.
            downloadStartTime = DateTime.Now;
            // This request is marked as not automatic. The client time below is captured
            // separately from downloadStartTime, so the two values can differ slightly.
            objSyncDownload.IsAutomaticSync = false;
            objSyncDownload.ClientDateTime = DateTime.Now;
            // Unlike SourcePrefix, this joins the enum name with GeneralDeclaration.version as it
            // is. There is no padding and no device id.
            objSyncDownload.CurrentPlateformVersions = SoftwarePrefix.PC.ToString() + GeneralDeclaration.version;
            // DownloadRequest sends the request with the Token field. A null result is treated as
            // a failed download below.
            var response = DownloadRequest(objSyncDownload, Token);

            // The response is kept for refreshing the page even when it is null. This happens
            // before the null check.
            downloadResponseForRefreshPage = response;
            // Reset here so the detail entries from this run alone are saved at the end.
            synchronizationHistoryDetailList = new List<SynchronizationHistoryDetails>();

            if (response != null)
            {
                // One status list is reused by every section, and each service call replaces it. A
                // -1 anywhere in the returned list marks that section as failed.
                List<int> status = new List<int>();
                // Every section follows the same pattern: it runs only when the list is non-null
                // and non-empty, stores the rows, and clears downloadStatus on any -1. It then
                // adds a detail entry with the row count and code 4 when -1 is present, or 5
                // otherwise. Most sections also add a record history entry with the server's last
                // count.
                if (response.userDetails != null && response.userDetails.Count > 0)
                {
                    // The patient rows are stored as they come. Unlike later sections, their
                    // PatientId is not overwritten first.
                    status = patientService.InsertUpdateSyncResponceforpatient(response.userDetails);
                    if (status.Contains(-1))
                        downloadStatus = false;
                    AddRecordInSynchronizationHistoryDetailList(MedicationTableList.Patient, response.userDetails.Count,
                        status.Contains(-1)
                            ? 4
                            : 5);
                    // The last count comes from the objSyncDownload echoed back in the response,
                    // not from the request object built above.
                    AddRecordInSyncRecordHistoryList(MedicationTableList.Patient, response.objSyncDownload.UserLastCount);

                }
                // Settings are compared with the current in-memory settings before storing, so the
                // class knows whether system settings changed.
                if (response.settings != null && response.settings.Count > 0)
                {
                    // When no settings are loaded yet, isSystemSettingUpdate is not assigned here
                    // and keeps whatever value it already had.
                    if (GeneralDeclaration.settings != null)
                    {
                        string language = GeneralDeclaration.settings.Language;
                        string timeFormat = GeneralDeclaration.settings.TimeFormat;
                        string dateFormat = GeneralDeclaration.settings.DateFormat;
                        string metricFormat = GeneralDeclaration.settings.MetricFormat;
                        // Only the first incoming settings row is compared. Any further rows are
                        // still stored, but they do not affect the flag.
                        var setting = response.settings.First();
                        // All four values must match exactly, using string Equals, for the flag to
                        // be false. For example, local Language "en" against incoming "de" sets it
                        // to true.
                        if (language.Equals(setting.Language) && timeFormat.Equals(setting.TimeFormat) && dateFormat.Equals(setting.DateFormat) && metricFormat.Equals(setting.MetricFormat))
                            isSystemSettingUpdate = false;
                        else
                            isSystemSettingUpdate = true;
                    }
                    SettingsService objSettingsService = new SettingsService();
                    // The settings are stored after the comparison, so the comparison sees the
                    // values that were in memory before this download.
                    status = objSettingsService.InsertUpdateSyncResponceforsettings(response.settings);
                    if (status.Contains(-1))
                        downloadStatus = false;
                    AddRecordInSynchronizationHistoryDetailList(MedicationTableList.Settings, response.settings.Count, status.Contains(-1) ? 4 : 5);
                    AddRecordInSyncRecordHistoryList(MedicationTableList.Settings, response.objSyncDownload.SettingsLastCount);
                }
                // Devices get only a detail entry and no record history entry. Their PatientId is
                // not rewritten.
                if (response.devices != null && response.devices.Count > 0)
                {
                    status = patientService.InsertUpdateDevice(response.devices);
                    if (status.Contains(-1))
                        downloadStatus = false;
                    AddRecordInSynchronizationHistoryDetailList(MedicationTableList.Devices, response.devices.Count, status.Contains(-1) ? 4 : 5);
                }
                if (response.userDevices != null && response.userDevices.Count > 0)
                {
                    // Every user device is tied to the selected patient before storage, whatever
                    // patient id the server sent.
                    foreach (var item in response.userDevices) item.PatientId = GeneralDeclaration.currentSelectedPatientId;
                    status = patientService.InsertUpdateSyncResponceforuserDevices(response.userDevices);
                    if (status.Contains(-1))
                        downloadStatus = false;
                    AddRecordInSynchronizationHistoryDetailList(MedicationTableList.UserDevices, response.userDevices.Count, status.Contains(-1) ? 4 : 5);
                    AddRecordInSyncRecordHistoryList(MedicationTableList.UserDevices, response.objSyncDownload.UserDevicesLastCount);
                }
                if (response.userTargetWeight != null && response.userTargetWeight.Count > 0)
                {
                    // The target weight rows are tied to the selected patient, then stored through
                    // a ScaleMeasurementService created just for this section.
                    foreach (var item in response.userTargetWeight) item.PatientId = GeneralDeclaration.currentSelectedPatientId;
                    ScaleMeasurementService objScaleMeasurementService = new ScaleMeasurementService();
                    status = objScaleMeasurementService.InsertUpdateSyncResponceforTargetweight(response.userTargetWeight);
                    if (status.Contains(-1))
                        downloadStatus = false;
                    AddRecordInSynchronizationHistoryDetailList(MedicationTableList.UserTargetWeight, response.userTargetWeight.Count, status.Contains(-1) ? 4 : 5);
                    AddRecordInSyncRecordHistoryList(MedicationTableList.UserTargetWeight, response.objSyncDownload.UserTargetWeightLastCount);
                }
                if (response.userWHRManagements != null && response.userWHRManagements.Count > 0)
                {
                    // WHR rows use a separate ScaleMeasurementService instance from the target
                    // weight section.
                    foreach (var item in response.userWHRManagements) item.PatientId = GeneralDeclaration.currentSelectedPatientId;
                    ScaleMeasurementService objScaleMeasurementService = new ScaleMeasurementService();
                    status = objScaleMeasurementService.InsertUpdateSyncResponceforWHR(response.userWHRManagements);
                    if (status.Contains(-1))
                        downloadStatus = false;
                    AddRecordInSynchronizationHistoryDetailList(MedicationTableList.UserWHRManagement, response.userWHRManagements.Count, status.Contains(-1) ? 4 : 5);
                    AddRecordInSyncRecordHistoryList(MedicationTableList.UserWHRManagement, response.objSyncDownload.UserWHRManagementLastCount);
                }

                if (response.asSettings != null && response.asSettings.Count > 0)
                {
                    // These rows expose PatientID with a capital D. Each is set to the selected
                    // patient before storage.
                    foreach (var item in response.asSettings) item.PatientID = GeneralDeclaration.currentSelectedPatientId;
                    status = patientService.InsertUpdateSyncResponceforasSettings(response.asSettings);
                    if (status.Contains(-1))
                        downloadStatus = false;
                    AddRecordInSynchronizationHistoryDetailList(MedicationTableList.ASSettings, response.asSettings.Count, status.Contains(-1) ? 4 : 5);
                    AddRecordInSyncRecordHistoryList(MedicationTableList.ASSettings, response.objSyncDownload.ASSettingsLastCount);
                }
                if (response.glucoseSettings != null && response.glucoseSettings.Count > 0)
                {
                    // The global gets the same list reference before the loop below. Because the
                    // items are objects changed in place, it also sees the rewritten PatientId
                    // values.
                    GeneralDeclaration.GlucoseSettingsForAllUsers = response.glucoseSettings;
                    foreach (var item in response.glucoseSettings) item.PatientId = GeneralDeclaration.currentSelectedPatientId;
                    status = patientService.InsertUpdateSyncResponceforglucoseSettings(response.glucoseSettings);
                    if (status.Contains(-1))
                        downloadStatus = false;
                    AddRecordInSynchronizationHistoryDetailList(MedicationTableList.GlucoseSettings, response.glucoseSettings.Count, status.Contains(-1) ? 4 : 5);
                    AddRecordInSyncRecordHistoryList(MedicationTableList.GlucoseSettings, response.objSyncDownload.GlucoseSettingsLastCount);
                }

                if (response.deviceClassDurationSettings != null && response.deviceClassDurationSettings.Count > 0)
                {
                    // Duration settings are tied to the selected patient and stored through the
                    // shared patientService.
                    foreach (var item in response.deviceClassDurationSettings) item.PatientId = GeneralDeclaration.currentSelectedPatientId;
                    status = patientService.InsertUpdateSyncResponceforDeviceDurationSettings(response.deviceClassDurationSettings);
                    if (status.Contains(-1))
                        downloadStatus = false;
                    AddRecordInSynchronizationHistoryDetailList(MedicationTableList.DeviceClassDurationSettings, response.deviceClassDurationSettings.Count, status.Contains(-1) ? 4 : 5);
                    AddRecordInSyncRecordHistoryList(MedicationTableList.DeviceClassDurationSettings, response.objSyncDownload.DeviceClassDurationSettingsLastCount);
                }
                // The medication master rows are tied to the selected patient, but only a detail
                // entry is added and no record history entry.
                if (response.medicationsMaster != null && response.medicationsMaster.Count > 0)
                {
                    foreach (var item in response.medicationsMaster)
                        item.PatientId = GeneralDeclaration.currentSelectedPatientId;
                    var objMedicationService = new MedicationService();
                    status = objMedicationService.InsertUpdateSyncResponceforMedicationMaster(response.medicationsMaster);
                    if (status.Contains(-1))
                        downloadStatus = false;
                    AddRecordInSynchronizationHistoryDetailList(MedicationTableList.MedicationMaster, response.medicationsMaster.Count, status.Contains(-1) ? 4 : 5);
                }
                // Glucose measurements are tied to the selected patient and stored through their
                // own service. They get both a detail and a record history entry.
                if (response.glucoseMeasurement != null && response.glucoseMeasurement.Count > 0)
                {
                    foreach (var item in response.glucoseMeasurement) item.PatientId = GeneralDeclaration.currentSelectedPatientId;
                    GlucoseMeasurementService objGlucoseMeasurementService = new GlucoseMeasurementService();
                    status = objGlucoseMeasurementService.InsertUpdateSyncResponceforglucose(response.glucoseMeasurement);
                    if (status.Contains(-1))
                        downloadStatus = false;
                    AddRecordInSynchronizationHistoryDetailList(MedicationTableList.GlucoseMeasurement, response.glucoseMeasurement.Count, status.Contains(-1) ? 4 : 5);
                    AddRecordInSyncRecordHistoryList(MedicationTableList.GlucoseMeasurement, response.objSyncDownload.GlucoseMeasurementLastCount);
                }
                // Blood pressure rows are recorded under the Measurements table name in both
                // history lists.
                if (response.bpMeasurement != null && response.bpMeasurement.Count > 0)
                {
                    foreach (var item in response.bpMeasurement) item.PatientId = GeneralDeclaration.currentSelectedPatientId;
                    MeasurementsService objMeasurementsService = new MeasurementsService();
                    status = objMeasurementsService.InsertUpdateSyncResponceforbp(response.bpMeasurement);
                    if (status.Contains(-1))
                        downloadStatus = false;
                    AddRecordInSynchronizationHistoryDetailList(MedicationTableList.Measurements, response.bpMeasurement.Count, status.Contains(-1) ? 4 : 5);
                    AddRecordInSyncRecordHistoryList(MedicationTableList.Measurements, response.objSyncDownload.MeasurementsLastCount);
                }
                // The local variable is named like the blood pressure service, but it holds a
                // ScaleMeasurementService.
                if (response.scaleMeasurement != null && response.scaleMeasurement.Count > 0)
                {
                    foreach (var item in response.scaleMeasurement) item.PatientId = GeneralDeclaration.currentSelectedPatientId;
                    ScaleMeasurementService objMeasurementsService = new ScaleMeasurementService();
                    status = objMeasurementsService.InsertUpdateSyncResponceforscale(response.scaleMeasurement);
                    if (status.Contains(-1))
                        downloadStatus = false;
                    AddRecordInSynchronizationHistoryDetailList(MedicationTableList.ScaleMeasurement, response.scaleMeasurement.Count, status.Contains(-1) ? 4 : 5);
                    AddRecordInSyncRecordHistoryList(MedicationTableList.ScaleMeasurement, response.objSyncDownload.ScaleMeasurementLastCount);
                }
                if (response.asMeasurement != null && response.asMeasurement.Count > 0)
                {
                    // The measurement rows are always tied to the selected patient. Detail rows
                    // are rewritten only when that list is non-empty.
                    foreach (var item in response.asMeasurement) item.PatientID = GeneralDeclaration.currentSelectedPatientId;
                    if (response.asMeasurementDetails != null && response.asMeasurementDetails.Count > 0)
                    {
                        foreach (var item in response.asMeasurementDetails) item.PatientID = GeneralDeclaration.currentSelectedPatientId;
                    }
                    ASMeasurementService objASMeasurementService = new ASMeasurementService();
                    // Both lists go to one service call, so a single status list decides the code
                    // for the measurement and detail entries.
                    status = objASMeasurementService.InsertUpdateAsMeasurements(response.asMeasurement, response.asMeasurementDetails);
                    if (status.Contains(-1))
                        downloadStatus = false;
                    AddRecordInSynchronizationHistoryDetailList(MedicationTableList.ASMeasurements, response.asMeasurement.Count, status.Contains(-1) ? 4 : 5);
                    // A detail entry for the detail rows is added only when there are any. Both
                    // record history entries below are added whenever measurements were present,
                    // even with no detail rows.
                    if (response.asMeasurementDetails != null && response.asMeasurementDetails.Count > 0)
                    {
                        AddRecordInSynchronizationHistoryDetailList(MedicationTableList.ASMeasurementDetails, response.asMeasurementDetails.Count, status.Contains(-1) ? 4 : 5);
                    }
                    AddRecordInSyncRecordHistoryList(MedicationTableList.ASMeasurements, response.objSyncDownload.ASMeasurementsLastCount);
                    AddRecordInSyncRecordHistoryList(MedicationTableList.ASMeasurementDetails, response.objSyncDownload.ASMeasurementDetailsLastCount);
                }
                if (response.medication != null && response.medication.Count > 0)
                {
                    // Medications are tied to the selected patient and stored through a new
                    // MedicationService, separate from the master section's instance.
                    foreach (var item in response.medication) item.PatientId = GeneralDeclaration.currentSelectedPatientId;
                    var objMedicationService = new MedicationService();
                    status = objMedicationService.InsertUpdateSyncResponceforMedications(response.medication);
                    if (status.Contains(-1))
                        downloadStatus = false;
                    AddRecordInSynchronizationHistoryDetailList(MedicationTableList.Medication, response.medication.Count, status.Contains(-1) ? 4 : 5);
                    AddRecordInSyncRecordHistoryList(MedicationTableList.Medication, response.objSyncDownload.MedicationLastCount);
                }
                // Both lookup lists must be non-null, but only the detail list's count is checked.
                // The rows are stored without setting any patient id, and no record history entry
                // is added.
                if (response.lookupDetails != null && response.lookupMaster != null && response.lookupDetails.Count > 0)
                {
                    CommonService objCommonService = new CommonService();
                    status = objCommonService.InsertUpdateSyncResponceforlookupdetails(response.lookupDetails, response.lookupMaster);
                    if (status.Contains(-1))
                        downloadStatus = false;
                    AddRecordInSynchronizationHistoryDetailList(MedicationTableList.LookUpDetails, response.lookupDetails.Count, status.Contains(-1) ? 4 : 5);
                }
                // SleepMaster decides whether this section runs, while SleepDetails is only
                // checked for null. An empty details list therefore still gets a detail entry with
                // count 0 and a record history entry.
                if (response.SleepMaster != null && response.SleepMaster.Count > 0)
                {
                    foreach (var item in response.SleepMaster) item.PatientId = GeneralDeclaration.currentSelectedPatientId;
                    if (response.SleepDetails != null)
                    {
                        foreach (var item in response.SleepDetails) item.PatientId = GeneralDeclaration.currentSelectedPatientId;
                    }
                    SleepMeasurementsService objSleepMeasurementsService = new SleepMeasurementsService();
                    // Master and detail rows are stored in one call, and its status list sets the
                    // code for both detail entries.
                    status = objSleepMeasurementsService.InsertUpdateSyncResponceforSleep(response.SleepMaster, response.SleepDetails);
                    if (status.Contains(-1))
                        downloadStatus = false;
                    AddRecordInSynchronizationHistoryDetailList(MedicationTableList.SleepMaster, response.SleepMaster.Count, status.Contains(-1) ? 4 : 5);
                    if (response.SleepDetails != null)
                    {
                        AddRecordInSynchronizationHistoryDetailList(MedicationTableList.SleepDetails, response.SleepDetails.Count, status.Contains(-1) ? 4 : 5);
                    }
                    AddRecordInSyncRecordHistoryList(MedicationTableList.SleepMaster, response.objSyncDownload.SleepMasterLastCount);
                    if (response.SleepDetails != null)
                    {
                        AddRecordInSyncRecordHistoryList(MedicationTableList.SleepDetails, response.objSyncDownload.SleepDetailsLastCount);
                    }
                }
                if (response.POMeasurements != null && response.POMeasurements.Count > 0)
                {
                    // Pulse oximeter rows are tied to the selected patient before storage.
                    foreach (var item in response.POMeasurements) item.PatientId = GeneralDeclaration.currentSelectedPatientId;
                    var objPulseOximeterService = new PulseOximeterService();
                    status = objPulseOximeterService.InsertUpdateSyncResponceforpo(response.POMeasurements);
                    if (status.Contains(-1))
                        downloadStatus = false;
                    AddRecordInSynchronizationHistoryDetailList(MedicationTableList.POMeasurements, response.POMeasurements.Count, status.Contains(-1) ? 4 : 5);
                    AddRecordInSyncRecordHistoryList(MedicationTableList.POMeasurements, response.objSyncDownload.POMeasurementLastCount);
                }
                if (response.PulseMeasurements != null && response.PulseMeasurements.Count > 0)
                {
                    // Pulse rows go through PulseService with its own insert method, separate from
                    // the oximeter section.
                    foreach (var item in response.PulseMeasurements) item.PatientId = GeneralDeclaration.currentSelectedPatientId;
                    var objPulseService = new PulseService();
                    status = objPulseService.InsertUpdateSyncResponceforpa(response.PulseMeasurements);
                    if (status.Contains(-1))
                        downloadStatus = false;
                    AddRecordInSynchronizationHistoryDetailList(MedicationTableList.PulseMeasurements, response.PulseMeasurements.Count, status.Contains(-1) ? 4 : 5);
                    AddRecordInSyncRecordHistoryList(MedicationTableList.PulseMeasurements, response.objSyncDownload.PulseMeasurementsLastCount);
                }
                if (response.TemperatureMeasurements != null && response.TemperatureMeasurements.Count > 0)
                {
                    // Temperature measurements and temperature settings below each create their
                    // own TemperatureService instance.
                    foreach (var item in response.TemperatureMeasurements) item.PatientId = GeneralDeclaration.currentSelectedPatientId;
                    var objTemperatureService = new TemperatureService();
                    status = objTemperatureService.InsertUpdateSyncResponceforTemperature(response.TemperatureMeasurements);
                    if (status.Contains(-1))
                        downloadStatus = false;
                    AddRecordInSynchronizationHistoryDetailList(MedicationTableList.TemperatureMeasurements, response.TemperatureMeasurements.Count, status.Contains(-1) ? 4 : 5);
                    AddRecordInSyncRecordHistoryList(MedicationTableList.TemperatureMeasurements, response.objSyncDownload.TemperatureMeasurementLastCount);
                }
                if (response.TemperatureSettings != null && response.TemperatureSettings.Count > 0)
                {
                    // Temperature settings are tied to the selected patient, even though they are
                    // settings rather than measurements.
                    foreach (var item in response.TemperatureSettings) item.PatientId = GeneralDeclaration.currentSelectedPatientId;
                    var objTemperatureService = new TemperatureService();
                    status = objTemperatureService.InsertUpdateSyncResponceforTemperatureSettings(response.TemperatureSettings);
                    if (status.Contains(-1))
                        downloadStatus = false;
                    AddRecordInSynchronizationHistoryDetailList(MedicationTableList.TemperatureSettings, response.TemperatureSettings.Count, status.Contains(-1) ? 4 : 5);
                    AddRecordInSyncRecordHistoryList(MedicationTableList.TemperatureSettings, response.objSyncDownload.TemperatureSettingsLastCount);
                }
                if (response.measurementMedicationRef != null && response.measurementMedicationRef.Count > 0)
                {
                    // Measurement-to-medication links are stored through a third MedicationService
                    // instance.
                    foreach (var item in response.measurementMedicationRef) item.PatientId = GeneralDeclaration.currentSelectedPatientId;
                    var objMedicationService = new MedicationService();
                    status = objMedicationService.InsertUpdateSyncResponceforMedicationsRef(response.measurementMedicationRef);
                    if (status.Contains(-1))
                        downloadStatus = false;
                    AddRecordInSynchronizationHistoryDetailList(MedicationTableList.MeasurementMedicationRef, response.measurementMedicationRef.Count, status.Contains(-1) ? 4 : 5);
                    AddRecordInSyncRecordHistoryList(MedicationTableList.MeasurementMedicationRef, response.objSyncDownload.MeasurementMedicationRefLastCount);
                }
                if (response.MedicationTaken != null && response.MedicationTaken.Count > 0)
                {
                    // Medication taken rows are tied to the selected patient and stored through
                    // MedicationTakenService.
                    foreach (var item in response.MedicationTaken) item.PatientId = GeneralDeclaration.currentSelectedPatientId;
                    var objMedicationTakenService = new MedicationTakenService();
                    status = objMedicationTakenService.InsertUpdateSyncResponceforMedicationTaken(response.MedicationTaken);
                    if (status.Contains(-1))
                        downloadStatus = false;
                    AddRecordInSynchronizationHistoryDetailList(MedicationTableList.MedicationTaken, response.MedicationTaken.Count, status.Contains(-1) ? 4 : 5);
                    AddRecordInSyncRecordHistoryList(MedicationTableList.MedicationTaken, response.objSyncDownload.MedicationTakenLastCount);
                }
                if (response.UserProfilePicture != null && response.UserProfilePicture.Count > 0)
                {
                    foreach (var item in response.UserProfilePicture) item.PatientId = GeneralDeclaration.currentSelectedPatientId;
                    // A new PatientService is created here instead of using the patientService
                    // field.
                    var objPatientService = new PatientService();
                    status = objPatientService.InsertUpdateSyncResponceforUserProfilePicture(response.UserProfilePicture);
                    if (status.Contains(-1))
                        downloadStatus = false;
                    AddRecordInSynchronizationHistoryDetailList(MedicationTableList.UserProfilePicture, response.UserProfilePicture.Count, status.Contains(-1) ? 4 : 5);
                    // The profile picture section is the last one stored, so its entries are the
                    // final ones in both history lists before they are saved.
                    AddRecordInSyncRecordHistoryList(MedicationTableList.UserProfilePicture, response.objSyncDownload.UserProfilePicLastCount);
                }
                // Both lists are saved only here, once, after all sections have run. A failed
                // section is therefore still recorded, with code 4, rather than stopping the save.
                objSynchronizationService.InsertUpdateSyncHistoryDetail(synchronizationHistoryDetailList, false);
                objSynchronizationService.UpdateSyncRecordHistory(syncRecordHistoryList);
            }
            else
            {
                // With no response, nothing is stored and no history is saved. The two history
                // lists stay as they were reset at the start.
                downloadStatus = false;
            }
            // True only when a response arrived and no section's status list contained -1.
            return downloadStatus;
        }
    }
}
