/*
 * Pushes the current patient's settings to the cloud and merges back what the server returns, then
 * prepares a bulk JSON upload. SynchronizationforSettingsTable runs four steps in a fixed order:
 * Settings, ASSettings, GlucoseSettings and DeviceClassDurationSettings. Each step opens a history
 * detail row under one shared sync history id, posts its table and upserts the rows the server
 * returns. It then marks the detail row as success or TableError and clears that table's local
 * history only when the counts match. SetDataForSynchronizationProcess builds one
 * SynchronizationByJsonObject of pending JSON records, registers detail rows for all tables and
 * stores the upload result in IsDataUploadedSucessfully.
 */
using MilaBex.Client.HelperClasses;
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using MilaBex.Service;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows;
using Telerik.Windows.Controls;
using System.IO;
using Newtonsoft.Json;
using Evmeria.Evmeria.RemoveHVCertificate;
using System.Security.Policy;
using System.Diagnostics;
using Microsoft.Win32;
using SharpRaven;
using SharpRaven.Data;
using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;
namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucUser.xaml
    /// </summary>
    public partial class ucUser : UserControl
    {
        /// <summary>
        /// Synchronise only the settings tables
        /// </summary>
        private void SynchronizationforSettingsTable()
        {
            PatientService _patientservice = new PatientService();

            SettingsService _settingservice = new SettingsService();

            HelperClass _helper = new HelperClass();

            // One client serves all four POSTs below, so every step goes through the same
            // configuration.
            HttpClient _client = _helper.GetHttpClientObject(false, "");

            // The returned id is the parent of all four detail rows and is sent as SourceSyncId in
            // each request, which lets the server tie the four posts to one local run.
            int syncHistoryId = _patientservice.InsertsynchronizationHistory(GeneralDeclaration.currentSelectedPatientId);
            // The identifier is read once and reused in every payload, so all four steps describe
            // the same patient identity.
            Guid TID = _patientservice.Selectfinalidentifierforcurrentuser(GeneralDeclaration.currentSelectedPatientId);

            Boolean IsSyncFailed = false;
            //Step 1:
            //Table Name is Settings
            Synchronization _settings = new Synchronization();
            // Unlike the later steps, this selection takes no patient id. The size of this list is
            // the expected count compared with the server's TotalProcessRecordsCounts further
            // down.
            _settings.settings = _settingservice.SelectSettingsforsynchronization().ToList();
            _settings.FinalIdentifier = TID;
            _settings.SourcePlateform = synchronizationPlatform.PC.ToString();
            _settings.DestinationPlateform = synchronizationPlatform.Cloud.ToString();
            _settings.SourceSyncId = Convert.ToInt64(syncHistoryId);


            //Maintain History Details
            SynchronizationHistoryDetails _syncHistoryDetails = new SynchronizationHistoryDetails();
            _syncHistoryDetails.SynchronizationHistoryID = syncHistoryId;
            _syncHistoryDetails.TableName = MedicationTableList.Settings.ToString();
            // The detail row is written before the request goes out. Its id is needed at the end
            // of the step to record the outcome, even when the HTTP call returns a failure status.
            int InsertesynchronizationHistoryDetailID = _patientservice.InsertsynchronizationHistoryDetail(_syncHistoryDetails);

            HttpResponseMessage response = null;


            // .Result blocks until the response arrives. An exception from the request leaves this
            // method at once, so the later steps never run and this detail row is not updated.
            response = _client.PostAsJsonAsync("Synchronization/PostProcessSynchronizationForSettingsTable/", _settings).Result;

            // The InProcess status is overwritten on every path below with success (counts
            // matched) or TableError (mismatch or HTTP failure).
            int eSynchistorydetailStatus = (int)SynchronizationStatus.InProcess;

            if (response.IsSuccessStatusCode)
            {
                var jsonstring = response.Content.ReadAsStringAsync().Result;
                StringReader sr = new StringReader(jsonstring);
                JsonReader reader = new JsonTextReader(sr);
                // The body is read as a string and deserialized into the same Synchronization
                // shape that was sent. Only the property for this step's table is used.
                Synchronization syncResponse = new JsonSerializer().Deserialize<Synchronization>(reader);
                //First Update or insert Setting table
                if (syncResponse.settings != null && syncResponse.settings.Count > 0)
                {
                    List<Settings> SettingsList = syncResponse.settings.ToList();
                    // Rows the server returns are upserted locally whenever any are present. This
                    // happens before the count check, so they are written even if that check then
                    // fails.
                    List<int> AddeduserIds = _settingservice.InsertUpdateSyncResponceforsettings(SettingsList);

                }
                //Delete from Setting History Table after sync done successfully if Total records count === Total Process COunt
                if (syncResponse.TotalProcessRecordsCounts == _settings.settings.Count)
                {
                    eSynchistorydetailStatus = (int)SyncStatus.success;
                    _settingservice.DeletefromSettingsHistoryTable(GeneralDeclaration.currentSelectedPatientId);
                }
                else
                {
                    eSynchistorydetailStatus = (int)SyncStatus.TableError;

                    IsSyncFailed = true;
                }
            }
            else
            {
                eSynchistorydetailStatus = (int)SyncStatus.TableError;

                IsSyncFailed = true;

                // On a non-success status the body is read only for the log message and the detail
                // is marked TableError. No local data changes.
                HelperMethods.ErrorLogforstring(GeneralDeclaration.applicationErrorLogFileName, "Synchronization Fail in Settings " + response.Content.ReadAsStringAsync().Result);
            }
            // This runs on every path that reaches it, so the detail row ends as either success or
            // TableError. A failure here does not stop the next step from running.
            _patientservice.UpdatesynchronizationHistoryDetail(eSynchistorydetailStatus, InsertesynchronizationHistoryDetailID);

            //Step2

            Synchronization _asSettings = new Synchronization();

            // From this step on, the selection is scoped to the current patient and materialized
            // with ToList, so the sent count stays fixed.
            _asSettings.asSettings = _patientservice.SelectASSettingsforSynchronization(GeneralDeclaration.currentSelectedPatientId).ToList();
            _asSettings.FinalIdentifier = TID;
            _asSettings.SourcePlateform = synchronizationPlatform.PC.ToString();
            _asSettings.DestinationPlateform = synchronizationPlatform.Cloud.ToString();
            _asSettings.SourceSyncId = Convert.ToInt64(syncHistoryId);
            SynchronizationHistoryDetails _syncHistoryDetails2 = new SynchronizationHistoryDetails();
            _syncHistoryDetails2.SynchronizationHistoryID = syncHistoryId;
            _syncHistoryDetails2.TableName = MedicationTableList.ASSettings.ToString();

            // A second detail row is opened under the same history id, one row per table in this
            // run.
            int InsertesynchronizationHistoryDetailID2 = _patientservice.InsertsynchronizationHistoryDetail(_syncHistoryDetails2);

            HttpResponseMessage response2 = null;

            // This step is independent of step 1's result. It is posted even if the Settings step
            // ended in TableError.
            response2 = _client.PostAsJsonAsync("Synchronization/PostProcessSynchronizationForASSettingsTable/", _asSettings).Result;

            int eSynchistorydetailStatus2 = (int)SynchronizationStatus.InProcess;

            if (response2.IsSuccessStatusCode)
            {
                var jsonstring = response2.Content.ReadAsStringAsync().Result;
                StringReader sr = new StringReader(jsonstring);
                JsonReader reader = new JsonTextReader(sr);
                Synchronization syncResponse = new JsonSerializer().Deserialize<Synchronization>(reader);
                //First Update or insert Setting table
                if (syncResponse.asSettings != null && syncResponse.asSettings.Count > 0)
                {
                    List<ASSettings> AsSettingsList = syncResponse.asSettings.ToList();
                    foreach (ASSettings eAsSetting in AsSettingsList)
                    {
                        // Returned rows are stamped with the current patient before the upsert, so
                        // they are stored against the local patient whatever id the server sent.
                        eAsSetting.PatientID = GeneralDeclaration.currentSelectedPatientId;
                    }
                    List<int> AddeduserIds = _patientservice.InsertUpdateSyncResponceforasSettings(AsSettingsList);

                }
                //Delete from Setting History Table after sync done successfully if Total records count === Total Process COunt
                if (syncResponse.TotalProcessRecordsCounts == _asSettings.asSettings.Count)
                {
                    eSynchistorydetailStatus2 = (int)SyncStatus.success;
                    _patientservice.DeletefromAsSettingsHistoryTable(GeneralDeclaration.currentSelectedPatientId);
                }
                else
                {
                    IsSyncFailed = true;

                    eSynchistorydetailStatus2 = (int)SyncStatus.TableError;

                }
            }
            else
            {
                IsSyncFailed = true;
                eSynchistorydetailStatus2 = (int)SyncStatus.TableError;

                // As in step 1, a non-success status only logs the body and marks the detail as
                // TableError. No local ASSettings rows change.
                HelperMethods.ErrorLogforstring(GeneralDeclaration.applicationErrorLogFileName, "Synchronization Fail in ASSettings " + response2.Content.ReadAsStringAsync().Result);
            }
            // This records the ASSettings outcome before step 3 opens its own detail row.
            _patientservice.UpdatesynchronizationHistoryDetail(eSynchistorydetailStatus2, InsertesynchronizationHistoryDetailID2);

            //Step3

            Synchronization _glucoseSettings = new Synchronization();

            // The GlucoseSettings selection follows the same per-patient pattern as step 2.
            _glucoseSettings.glucoseSettings = _patientservice.SelectGlucoseSettingsforSynchronization(GeneralDeclaration.currentSelectedPatientId).ToList();
            _glucoseSettings.FinalIdentifier = TID;
            _glucoseSettings.SourcePlateform = synchronizationPlatform.PC.ToString();
            _glucoseSettings.DestinationPlateform = synchronizationPlatform.Cloud.ToString();
            _glucoseSettings.SourceSyncId = Convert.ToInt64(syncHistoryId);
            //Maintain History Details
            SynchronizationHistoryDetails _syncHistoryDetails3 = new SynchronizationHistoryDetails();
            _syncHistoryDetails3.SynchronizationHistoryID = syncHistoryId;
            _syncHistoryDetails3.TableName = MedicationTableList.GlucoseSettings.ToString();
            int InsertesynchronizationHistoryDetailID3 = _patientservice.InsertsynchronizationHistoryDetail(_syncHistoryDetails3);
            HttpResponseMessage response3 = null;


            // The payload carries only glucoseSettings in its table data, alongside the shared
            // identifier and sync id.
            response3 = _client.PostAsJsonAsync("Synchronization/PostProcessSynchronizationForGlucoseSettingsTable/", _glucoseSettings).Result;

            int eSynchistorydetailStatus3 = (int)SynchronizationStatus.InProcess;

            if (response3.IsSuccessStatusCode)
            {
                var jsonstring = response3.Content.ReadAsStringAsync().Result;
                StringReader sr = new StringReader(jsonstring);
                JsonReader reader = new JsonTextReader(sr);
                Synchronization syncResponse = new JsonSerializer().Deserialize<Synchronization>(reader);
                //First Update or insert Setting table
                if (syncResponse.glucoseSettings != null && syncResponse.glucoseSettings.Count > 0)
                {
                    List<GlucoseSettings> GlucoseSettingsList = syncResponse.glucoseSettings.ToList();
                    foreach (GlucoseSettings eGlucose in GlucoseSettingsList)
                    {
                        // PatientId is overwritten for each returned row before the upsert, as in
                        // step 2.
                        eGlucose.PatientId = GeneralDeclaration.currentSelectedPatientId;
                    }
                    List<int> AddeduserIds = _patientservice.InsertUpdateSyncResponceforglucoseSettings(GlucoseSettingsList);

                }
                //Delete from Setting History Table after sync done successfully if Total records count === Total Process COunt
                if (syncResponse.TotalProcessRecordsCounts == _glucoseSettings.glucoseSettings.Count)
                {
                    eSynchistorydetailStatus3 = (int)SyncStatus.success;
                    _patientservice.DeletefromGlucoseSettingsHistoryTable(GeneralDeclaration.currentSelectedPatientId);
                }
                else
                {
                    eSynchistorydetailStatus3 = (int)SyncStatus.TableError;
                    IsSyncFailed = true;
                }
            }
            else
            {
                eSynchistorydetailStatus3 = (int)SyncStatus.TableError;
                IsSyncFailed = true;
                HelperMethods.ErrorLogforstring(GeneralDeclaration.applicationErrorLogFileName, "Synchronization Fail in GlucoseSettings " + response3.Content.ReadAsStringAsync().Result);
            }
            // The glucose outcome is written here, independent of the first two steps.
            _patientservice.UpdatesynchronizationHistoryDetail(eSynchistorydetailStatus3, InsertesynchronizationHistoryDetailID3);
            //Step4
            Synchronization _deviceClassSettings = new Synchronization();

            // Unlike the other steps, the result is assigned without ToList. The later Count
            // therefore reads whatever collection the service returns.
            _deviceClassSettings.deviceClassDurationSettings = _patientservice.SelectDeviceClassDurationsettingsforSynchronization(GeneralDeclaration.currentSelectedPatientId);
            _deviceClassSettings.FinalIdentifier = TID;
            _deviceClassSettings.SourcePlateform = synchronizationPlatform.PC.ToString();
            _deviceClassSettings.DestinationPlateform = synchronizationPlatform.Cloud.ToString();
            _deviceClassSettings.SourceSyncId = Convert.ToInt64(syncHistoryId);

            SynchronizationHistoryDetails _syncHistoryDetails4 = new SynchronizationHistoryDetails();

            _syncHistoryDetails4.SynchronizationHistoryID = syncHistoryId;
            _syncHistoryDetails4.TableName = MedicationTableList.DeviceClassDurationSettings.ToString();

            int InsertesynchronizationHistoryDetailID4 = _patientservice.InsertsynchronizationHistoryDetail(_syncHistoryDetails4);

            HttpResponseMessage response4 = null;


            // The last table is posted to its own endpoint under the same history id.
            response4 = _client.PostAsJsonAsync("Synchronization/PostProcessSynchronizationForDeviceClassDurationSettingsTable/", _deviceClassSettings).Result;

            int eSynchistorydetailStatus4 = (int)SynchronizationStatus.InProcess;

            if (response4.IsSuccessStatusCode)
            {
                var jsonstring = response4.Content.ReadAsStringAsync().Result;
                StringReader sr = new StringReader(jsonstring);
                JsonReader reader = new JsonTextReader(sr);
                Synchronization syncResponse = new JsonSerializer().Deserialize<Synchronization>(reader);
                //First Update or insert Setting table
                if (syncResponse.deviceClassDurationSettings != null && syncResponse.deviceClassDurationSettings.Count > 0)
                {
                    List<DeviceClassDurationSettings> deviceClassDurationSettingsList = syncResponse.deviceClassDurationSettings.ToList();
                    foreach (DeviceClassDurationSettings iDeviceClass in deviceClassDurationSettingsList)
                    {
                        // Each returned device class row is assigned to the current patient before
                        // the upsert.
                        iDeviceClass.PatientId = GeneralDeclaration.currentSelectedPatientId;
                    }
                    List<int> AddeduserIds = _patientservice.InsertUpdateSyncResponceforDeviceDurationSettings(deviceClassDurationSettingsList);

                }
                //Delete from Setting History Table after sync done successfully if Total records count === Total Process COunt
                if (syncResponse.TotalProcessRecordsCounts == _deviceClassSettings.deviceClassDurationSettings.Count)
                {
                    eSynchistorydetailStatus4 = (int)SyncStatus.success;
                    _patientservice.DeletefromDeviceDuartionSettingsHistoryTable(GeneralDeclaration.currentSelectedPatientId);
                }
                else
                {
                    IsSyncFailed = true;
                    eSynchistorydetailStatus4 = (int)SyncStatus.TableError;
                }
            }
            else
            {
                eSynchistorydetailStatus4 = (int)SyncStatus.TableError;

                IsSyncFailed = true;

                HelperMethods.ErrorLogforstring(GeneralDeclaration.applicationErrorLogFileName, "Synchronization Fail in DeviceClassSettings " + response4.Content.ReadAsStringAsync().Result);
            }
            // The method returns nothing. Each step's outcome is kept only in its detail row and,
            // on HTTP failure, in the error log.
            _patientservice.UpdatesynchronizationHistoryDetail(eSynchistorydetailStatus4, InsertesynchronizationHistoryDetailID4);
        }
        /// <summary>
        /// Synchronization and bulk up the data 
        /// </summary>
    
        private void SetDataForSynchronizationProcess()
        {
            // The flag is reset first, so it stays false if anything below throws before the
            // upload result is assigned.
            IsDataUploadedSucessfully = false;


            PatientService _patientservice = new PatientService();

            SynchronizationByJsonObject _synchronizationByJsonObject = new SynchronizationByJsonObject();

            Guid TID = _patientservice.Selectfinalidentifierforcurrentuser(GeneralDeclaration.currentSelectedPatientId);


            _synchronizationByJsonObject.FinalIdentifier = TID;
            _synchronizationByJsonObject.SourcePlateform = synchronizationPlatform.PC.ToString();
            _synchronizationByJsonObject.DestinationPlateform = synchronizationPlatform.Cloud.ToString();
            // The prefix is the enum name, the version number padded to three digits, and the
            // device id. For example, version 7 gives "PC" + "007" + DeviceId.
            _synchronizationByJsonObject.SourcePrefix = SoftwarePrefix.PC.ToString() + GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString().PadLeft(3, '0') + GeneralDeclaration.currentPatientDetails.DeviceId;
            // This path is flagged as a manual sync.
            _synchronizationByJsonObject.IsAutomaticSync = false;

            // The client time is local time, not UTC.
            _synchronizationByJsonObject.ClientDateTime = DateTime.Now;

            SynchronizationService _synchronizationService = new SynchronizationService();

            // The list starts empty so that it is never null, even if the lookup below throws.
            _synchronizationByJsonObject.jsonDataRecordsList = new List<JsonDataRecordsList>();
            try
            {
                // The pending JSON records for the current patient are materialized into the
                // payload.
                _synchronizationByJsonObject.jsonDataRecordsList = _synchronizationService.GetJsonDataRecordsListByUserID(GeneralDeclaration.currentSelectedPatientId).ToList();
            }
            catch (ArgumentNullException ex)
            {
                // Only ArgumentNullException is caught. It is reported to Sentry, and the payload
                // keeps the empty list. Any other exception leaves the method.
                var evt = new SentryEvent(ex);
                GeneralDeclaration.ravenClient.Capture(evt);

            }

            List<SynchronizationHistoryDetails> _lstsynchronizationHistoryDetails = new List<SynchronizationHistoryDetails>();

            // Counter is the last identity used for SynchronizationHistoryDetail for this patient.
            // It seeds the ids of the new detail rows.
            int counter = (new CommonService().GetLastUsedIdentity(GeneralDeclaration.currentSelectedPatientId, MedicationTableList.SynchronizationHistoryDetail.ToString())).Counter;

            // One detail row is built for every table under syncHistoryId, numbered on from
            // counter.
            _lstsynchronizationHistoryDetails = GeneralMethods.GenerateSynchronizationHistoryDetailsForAllTables(syncHistoryId, counter);

            // The stored counter advances only when at least one row was inserted. The new value
            // is read as the six characters at index 14 of the last row's Source. Source therefore
            // has to be at least 20 characters, and those six characters have to parse with
            // Convert.ToInt32.
            if (_patientservice.InsertsynchronizationHistoryDetailList(_lstsynchronizationHistoryDetails) > 0)
                new CommonService().UpdateLastUsedIdentity(GeneralDeclaration.currentSelectedPatientId, MedicationTableList.SynchronizationHistoryDetail.ToString(), Convert.ToInt32(_lstsynchronizationHistoryDetails.Last().Source.Substring(14, 6)));

            // The upload uses the bulk object and Token. Its result is the only value this method
            // leaves in IsDataUploadedSucessfully.
            IsDataUploadedSucessfully = UploadRequest(_synchronizationByJsonObject, Token);
        }

    }

}
