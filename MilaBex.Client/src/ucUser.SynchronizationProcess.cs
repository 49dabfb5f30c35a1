/*
 * Sends the selected patient's local rows to the cloud server and stores what the server sends
 * back. It works one table at a time, in a fixed order that starts with the patient record and
 * ends with the measurement–medication references. SynchronizationProcess first creates a
 * sync-history row and picks a change cutoff. For each table it then builds a Synchronization
 * payload carrying the shared FinalIdentifier, history id, PC-to-Cloud platforms and cutoff,
 * inserts a detail row, posts the payload and blocks for the reply. A successful reply is parsed
 * and its rows are saved locally; for most tables the local history is cleared only when the
 * server's processed count matches the count sent. The results are left in the members
 * syncHistoryId, overallfailstatus, isSystemSettingUpdate and syncAfterUserCreation.
 */
#region Library Files

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MilaBex.Service;
using MilaBex.Client.HelperClasses;
using Telerik.Windows.Controls;
using System.Net.Http;
using Newtonsoft.Json;
using MilaBex.Core.Entity;
using Newtonsoft.Json.Linq;
using System.IO;

#endregion

namespace MilaBex.Client
{
    public partial class ucUser : UserControl
    {
        /// <summary>
        /// synchronization of complete process
        /// </summary>
        
        public void SynchronizationProcess()
        {
            // Initialize Classes
            MeasurementsService measurementSrvObj = new MeasurementsService();
            // The blocks below call select, save and history-delete methods on these objects
            // according to the table being sent. patientSrvObj also inserts the run's history row
            // and inserts and updates every detail row.
            GlucoseMeasurementService glucoseMeasurementSrvObj = new GlucoseMeasurementService();
            ScaleMeasurementService scaleSrvObj = new ScaleMeasurementService();
            MedicationService medicationSrvObj = new MedicationService();
            PatientService patientSrvObj = new PatientService ();
            SettingsService settingSrvObj = new SettingsService ();
            ASMeasurementService asSrvObj = new ASMeasurementService ();
            CommonService commonSrvObj = new CommonService();
            TemperatureService tempServiceObj = new TemperatureService();
            HelperClass HelpObj = new HelperClass();
            // One HttpClient from the helper is used for every request in the run. The endpoint
            // paths passed to PostAsJsonAsync are relative, so each call resolves against whatever
            // base address that client carries.
            HttpClient clientobj = HelpObj.GetHttpClientObject(false);
            // The history row is created before any table is sent, because every per-table detail
            // row below points at this syncHistoryId and each request carries it as SourceSyncId.
            syncHistoryId = patientSrvObj.InsertsynchronizationHistory(MilaBex.Core.GeneralDeclaration.currentSelectedPatientId);
            // The cutoff starts at 1900-01-01 and is kept only when syncAfterUserCreation is set,
            // so the first sync after a user is created sends an end time earlier than any stored
            // change; otherwise the last sync date is used.
            DateTime synchronizationenddatetime = new DateTime(1900, 1, 1);
            // The chosen cutoff is computed once, before any table is sent, so every table in a
            // run shares it. It is copied into every payload except the devices one, which carries
            // its own fixed time.
            if (!syncAfterUserCreation)
                synchronizationenddatetime = patientSrvObj.GetLastSyncdate();
            // The identifier is read once for the current patient. The same Guid goes into every
            // request of the run, together with the history id.
            Guid FinalIdentifier = patientSrvObj.Selectfinalidentifierforcurrentuser(MilaBex.Core.GeneralDeclaration.currentSelectedPatientId);

            //User

            Synchronization unsyncedUserDetails = new Synchronization();
            // ToList fixes the rows being sent. The Count of that list is the figure later
            // compared with the server's TotalProcessRecordsCounts for the Patient table.
            unsyncedUserDetails.userDetails = patientSrvObj.SelectPatientforSynchronization(MilaBex.Core.GeneralDeclaration.currentSelectedPatientId).ToList();
            unsyncedUserDetails.FinalIdentifier = FinalIdentifier;
            // Every payload in this method uses the same pair of platform strings, built from the
            // enum member names with ToString. The source is PC and the destination is Cloud for
            // all tables.
            unsyncedUserDetails.SourcePlateform = MilaBex.Core.Enums.synchronizationPlatform.PC.ToString();
            unsyncedUserDetails.DestinationPlateform = MilaBex.Core.Enums.synchronizationPlatform.Cloud.ToString();
            unsyncedUserDetails.SourceSyncId = syncHistoryId;
            unsyncedUserDetails.SynchronizationEndTime = synchronizationenddatetime;
            // Each table gets its own SynchronizationHistoryDetails row under the run's history
            // id. The TableName values come from MedicationTableList for every table in this
            // method, including tables that hold no medication data.
            MilaBex.Core.Entity.SynchronizationHistoryDetails obj = new MilaBex.Core.Entity.SynchronizationHistoryDetails();
            obj.SynchronizationHistoryID = syncHistoryId;
            // The user payload's detail row is recorded under the Patient entry, so history for
            // this first request appears as Patient, not User.
            obj.TableName = MilaBex.Core.Enums.MedicationTableList.Patient.ToString();
            // The detail row is inserted before the POST and updated after it, so a table whose
            // request fails still has a row. If the request or parsing throws, the row keeps
            // whatever status it was created with, and the tables after it are not sent.
            int tableid = patientSrvObj.InsertsynchronizationHistoryDetail(obj);
            // If the request fails before any HTTP response exists, .Result throws an
            // AggregateException instead of returning a status. Neither branch below then runs,
            // and this block writes nothing to the error log.
            HttpResponseMessage postedResult = null;
            // .Result blocks the calling thread until the server answers. Every table below does
            // the same, so the tables are sent strictly one after another in this order.
            postedResult = clientobj.PostAsJsonAsync("Synchronization/PostProcessSynchronizationForUserTable/", unsyncedUserDetails).Result;
            // The success value set here is always overwritten in one of the two branches below;
            // it only gives the variable a definite value.
            int status = (int)MilaBex.Core.Enums.SyncStatus.success;
            // IsSuccessStatusCode is true only for 2xx statuses. Any other reply, such as a 4xx or
            // 5xx, goes to the else branch.
            if (postedResult.IsSuccessStatusCode)
            {
                // The body is read synchronously into a string, wrapped in a StringReader and
                // parsed by a new JsonSerializer with default settings. Every block repeats this
                // same read-and-parse sequence for its own reply.
                string jsonstring = postedResult.Content.ReadAsStringAsync().Result;
                StringReader sr = new StringReader(jsonstring);
                JsonTextReader reader = new JsonTextReader(sr);
                // The reply is parsed into the same Synchronization type that was sent. Each block
                // reads only the list for its own table plus TotalProcessRecordsCounts and ignores
                // the rest of the object.
                Synchronization syncResponse = new JsonSerializer().Deserialize<Synchronization>(reader);
                // Patient rows from the reply are saved as returned, without the PatientId
                // reassignment that most later tables apply. A null or empty list skips only the
                // save; the count check below still runs.
                if (syncResponse.userDetails != null && syncResponse.userDetails.Count > 0)
                {
                    List<Patient> patients = syncResponse.userDetails.ToList();
                    List<int> ListErrorCode = patientSrvObj.InsertUpdateSyncResponceforpatient(patients);
                }

                // The local count sent is compared with the count the server reports as processed.
                if (unsyncedUserDetails.userDetails.Count == syncResponse.TotalProcessRecordsCounts)
                {
                    status = (int)MilaBex.Core.Enums.SyncStatus.success;
                    // The patient history is cleared only when every sent record was counted as
                    // processed. On a count mismatch it stays, so the same changes are picked up
                    // again on the next run.
                    patientSrvObj.DeletefromPatientHistoryTable(MilaBex.Core.GeneralDeclaration.currentSelectedPatientId);
                }
                else
                {
                    // Example: 3 patient rows are sent and the reply reports 2 processed. This
                    // branch runs, the patient history is kept, and the Patient detail row is
                    // marked TableError.
                    status = (int)MilaBex.Core.Enums.SyncStatus.TableError;
                    overallfailstatus = true;
                }
            }
            else
            {
                // A non-success status leaves the patient history untouched, so the same changes
                // are sent again on the next run. The reply body is never parsed as data on this
                // path.
                overallfailstatus = true;
                status = (int)MilaBex.Core.Enums.SyncStatus.TableError;
                // The response body is read even on a failed status so that the server's error
                // text goes into the application error log.
                MilaBex.Core.HelperMethods.ErrorLogforstring(MilaBex.Core.GeneralDeclaration.applicationErrorLogFileName, "Synchronization UserDetails " + postedResult.Content.ReadAsStringAsync().Result);
            }
            // This records the status for this table only. overallfailstatus is only ever set to
            // true in this method, so one failing table marks the whole run without stopping later
            // tables.
            patientSrvObj.UpdatesynchronizationHistoryDetail(status, tableid);
            //Settings
            Synchronization unsyncedsettings = new Synchronization();
            // This select takes no patient id, unlike every other select in the method. The
            // settings history delete below is still scoped by the current patient id.
            unsyncedsettings.settings = settingSrvObj.SelectSettingsforsynchronization().ToList();
            unsyncedsettings.FinalIdentifier = FinalIdentifier;
            unsyncedsettings.SourcePlateform = MilaBex.Core.Enums.synchronizationPlatform.PC.ToString();
            unsyncedsettings.DestinationPlateform = MilaBex.Core.Enums.synchronizationPlatform.Cloud.ToString();
            unsyncedsettings.SourceSyncId = syncHistoryId;
            unsyncedsettings.SynchronizationEndTime = synchronizationenddatetime;
            MilaBex.Core.Entity.SynchronizationHistoryDetails obj1 = new MilaBex.Core.Entity.SynchronizationHistoryDetails();
            obj1.SynchronizationHistoryID = syncHistoryId;
            obj1.TableName = MilaBex.Core.Enums.MedicationTableList.Settings.ToString();
            // The Settings detail row is inserted only after the Patient row has received its
            // final status. Detail rows are therefore created in the same order the tables are
            // sent.
            int tableid1 = patientSrvObj.InsertsynchronizationHistoryDetail(obj1);
            HttpResponseMessage postedResult1 = null;
            // By this point the Patient block's local save and any history deletion have already
            // run.
            postedResult1 = clientobj.PostAsJsonAsync("Synchronization/PostProcessSynchronizationForSettingsTable/", unsyncedsettings).Result;
            int status1 = (int)MilaBex.Core.Enums.SyncStatus.success;
            if (postedResult1.IsSuccessStatusCode)
            {
                string jsonstring = postedResult1.Content.ReadAsStringAsync().Result;
                StringReader sr = new StringReader(jsonstring);
                JsonTextReader reader = new JsonTextReader(sr);
                Synchronization syncResponse = new JsonSerializer().Deserialize<Synchronization>(reader);
                if (syncResponse.settings != null && syncResponse.settings.Count > 0)
                {
                    // Settings from the reply are saved as returned, with no patient stamping, and
                    // through settingSrvObj rather than patientSrvObj.
                    List<MilaBex.Core.Entity.Settings> settings = syncResponse.settings.ToList();
                    List<int> ListErrorCode = settingSrvObj.InsertUpdateSyncResponceforsettings(settings);
                    // isSystemSettingUpdate is raised only when the save returns at least one code
                    // and the first code is 1. Other codes leave it unchanged.
                    if (ListErrorCode.Count > 0 && ListErrorCode[0] == 1)
                        isSystemSettingUpdate = true;
                }
                // The settings history is cleared only when the server's processed count equals
                // the number of settings sent. An empty send with a zero count also counts as
                // success.
                if (syncResponse.TotalProcessRecordsCounts == unsyncedsettings.settings.Count)
                {
                    status1 = (int)MilaBex.Core.Enums.SyncStatus.success;
                    settingSrvObj.DeletefromSettingsHistoryTable(MilaBex.Core.GeneralDeclaration.currentSelectedPatientId);
                }
                else
                {
                    // Example: 4 settings are sent and 5 are reported processed. This still ends
                    // here, because the test is strict equality, not at-least, and the settings
                    // history is kept.
                    status1 = (int)MilaBex.Core.Enums.SyncStatus.TableError;
                    overallfailstatus = true;
                }
            }
            else
            {
                status1 = (int)MilaBex.Core.Enums.SyncStatus.TableError;
                overallfailstatus = true;
                // The logged text starts with a short table label, so entries from the different
                // blocks can be told apart in the shared application error log. The wording of the
                // label varies from block to block.
                MilaBex.Core.HelperMethods.ErrorLogforstring(MilaBex.Core.GeneralDeclaration.applicationErrorLogFileName, "Synchronization Fail in Settings " + postedResult1.Content.ReadAsStringAsync().Result);
            }

            // The status is written on both paths and replaces the value the detail row was
            // created with. A finished Settings row therefore shows either success or TableError.
            patientSrvObj.UpdatesynchronizationHistoryDetail(status1, tableid1);

            // Devices

            Synchronization Add_Devices = new Synchronization();
            // The devices request sends no local rows and uses this fixed end time instead of the
            // last sync date. The server's reply alone decides which devices are stored.
            Add_Devices.SynchronizationEndTime = Convert.ToDateTime("01.01.2000 11:30:45");
            // Apart from the fixed end time, the devices payload carries the same FinalIdentifier,
            // platforms and SourceSyncId as the others. It holds no device list, so the server
            // receives no local devices to process.
            Add_Devices.FinalIdentifier = FinalIdentifier;
            Add_Devices.SourcePlateform = MilaBex.Core.Enums.synchronizationPlatform.PC.ToString();
            Add_Devices.DestinationPlateform = MilaBex.Core.Enums.synchronizationPlatform.Cloud.ToString();
            Add_Devices.SourceSyncId = syncHistoryId;
            SynchronizationHistoryDetails devicesyncHistoryDetailscreation = new SynchronizationHistoryDetails();
            devicesyncHistoryDetailscreation.SynchronizationHistoryID = syncHistoryId;
            devicesyncHistoryDetailscreation.TableName = MilaBex.Core.Enums.MedicationTableList.Devices.ToString();
            // The Devices detail row is created and later updated like every other. Each run that
            // gets this far has a Devices entry even though no local rows are sent.
            int tableid2 = patientSrvObj.InsertsynchronizationHistoryDetail(devicesyncHistoryDetailscreation);
            HttpResponseMessage postedResult2 = null;
            postedResult2 = clientobj.PostAsJsonAsync("Synchronization/PostProcessSynchronizationForDevicesTable/", Add_Devices).Result;
            int status2 = (int)MilaBex.Core.Enums.SyncStatus.success;
            if (postedResult2.IsSuccessStatusCode)
            {
                string jsonstring = postedResult2.Content.ReadAsStringAsync().Result;
                StringReader sr = new StringReader(jsonstring);
                JsonTextReader reader = new JsonTextReader(sr);
                Synchronization syncResponse = new JsonSerializer().Deserialize<Synchronization>(reader);
                if (syncResponse.devices != null && syncResponse.devices.Count > 0)
                {
                    List<MilaBex.Core.Entity.Devices> devices = syncResponse.devices.ToList();
                    // Devices are saved through patientSrvObj.InsertUpdateDevice as they arrive,
                    // without PatientId being set, unlike the user devices in the next block.
                    List<int> errorcode = patientSrvObj.InsertUpdateDevice(devices);
                }
                // Devices have no count check and no history deletion, so any successful HTTP
                // status marks this table as success, whether or not the reply had devices.
                status2 = (int)MilaBex.Core.Enums.SyncStatus.success;
            }
            else
            {
                // A failed devices request flags the run but changes no local rows, since this
                // block deletes no history on either path.
                status2 = (int)MilaBex.Core.Enums.SyncStatus.TableError;
                overallfailstatus = true;
                MilaBex.Core.HelperMethods.ErrorLogforstring(MilaBex.Core.GeneralDeclaration.applicationErrorLogFileName, "Synchronization Fail in Device " + postedResult2.Content.ReadAsStringAsync().Result);
            }
            patientSrvObj.UpdatesynchronizationHistoryDetail(status2, tableid2);

            //UserDevices
            Synchronization Userdevices = new Synchronization();
            // User devices are selected for the current patient and turned into a list. That
            // list's Count is the number compared with the server's processed count further down.
            Userdevices.userDevices = patientSrvObj.SelectuserDevicesforSynchronization(MilaBex.Core.GeneralDeclaration.currentSelectedPatientId).ToList();
            Userdevices.FinalIdentifier = FinalIdentifier;
            Userdevices.SourcePlateform = MilaBex.Core.Enums.synchronizationPlatform.PC.ToString();
            Userdevices.DestinationPlateform = MilaBex.Core.Enums.synchronizationPlatform.Cloud.ToString();
            Userdevices.SourceSyncId = syncHistoryId;
            Userdevices.SynchronizationEndTime = synchronizationenddatetime;
            MilaBex.Core.Entity.SynchronizationHistoryDetails devicesyncHistoryDetails = new MilaBex.Core.Entity.SynchronizationHistoryDetails();
            devicesyncHistoryDetails.SynchronizationHistoryID = syncHistoryId;
            devicesyncHistoryDetails.TableName = MilaBex.Core.Enums.MedicationTableList.UserDevices.ToString();
            int tableiduserDevices = patientSrvObj.InsertsynchronizationHistoryDetail(devicesyncHistoryDetails);
            HttpResponseMessage postedResult3 = null;
            postedResult3 = clientobj.PostAsJsonAsync("Synchronization/PostProcessSynchronizationForUserDevicesTable/", Userdevices).Result;
            int status3 = (int)MilaBex.Core.Enums.SyncStatus.success;
            if (postedResult3.IsSuccessStatusCode)
            {
                string jsonstring = postedResult3.Content.ReadAsStringAsync().Result;
                StringReader sr = new StringReader(jsonstring);
                JsonTextReader reader = new JsonTextReader(sr);
                Synchronization syncResponse = new JsonSerializer().Deserialize<Synchronization>(reader);
                // A null userDevices list in the reply is handled like an empty one. Nothing is
                // saved, and the count check below still decides the status.
                if (syncResponse.userDevices != null && syncResponse.userDevices.Count > 0)
                {
                    List<MilaBex.Core.Entity.UserDevices> userdevices = syncResponse.userDevices.ToList();
                    foreach (MilaBex.Core.Entity.UserDevices userdevice in userdevices)
                    {
                        // Every record returned is stamped with the current patient before saving,
                        // so the stored rows belong to the patient being synced whatever id the
                        // reply carried.
                        userdevice.PatientId = MilaBex.Core.GeneralDeclaration.currentSelectedPatientId;
                    }
                    List<int> ListErrorCode = patientSrvObj.InsertUpdateSyncResponceforuserDevices(userdevices);
                }
                // Success compares the number of user devices sent with the server's processed
                // count. Only a match clears the local user-devices history.
                if (Userdevices.userDevices.Count == syncResponse.TotalProcessRecordsCounts)
                {
                    status3 = (int)MilaBex.Core.Enums.SyncStatus.success;
                    // Example: 2 user devices are sent and TotalProcessRecordsCounts is 2. That
                    // reaches this delete, and the UserDevices detail row is recorded as success.
                    patientSrvObj.DeletefromUserDevicesHistoryTable(MilaBex.Core.GeneralDeclaration.currentSelectedPatientId);
                }
                else
                {
                    overallfailstatus = true;
                    status3 = (int)MilaBex.Core.Enums.SyncStatus.TableError;
                }
            }
            else
            {
                // A non-success status keeps the user-devices history, just as a count mismatch
                // does.
                status3 = (int)MilaBex.Core.Enums.SyncStatus.TableError;
                overallfailstatus = true;
                MilaBex.Core.HelperMethods.ErrorLogforstring(MilaBex.Core.GeneralDeclaration.applicationErrorLogFileName, "Synchronization Fail in UserDevices " + postedResult3.Content.ReadAsStringAsync().Result);
            }
            patientSrvObj.UpdatesynchronizationHistoryDetail(status3, tableiduserDevices);

            //All UserTargetWeight

            Synchronization unsyncedUserTargetWeight = new Synchronization();
            // Target weights are selected, saved and cleared through scaleSrvObj, not
            // patientSrvObj. Only the detail-row bookkeeping goes through patientSrvObj.
            unsyncedUserTargetWeight.userTargetWeight = scaleSrvObj.SelectUserTaregetweightforsynchronization(MilaBex.Core.GeneralDeclaration.currentSelectedPatientId).ToList();
            unsyncedUserTargetWeight.FinalIdentifier = FinalIdentifier;
            unsyncedUserTargetWeight.SourcePlateform = MilaBex.Core.Enums.synchronizationPlatform.PC.ToString();
            unsyncedUserTargetWeight.DestinationPlateform = MilaBex.Core.Enums.synchronizationPlatform.Cloud.ToString();
            unsyncedUserTargetWeight.SourceSyncId = syncHistoryId;
            unsyncedUserTargetWeight.SynchronizationEndTime = synchronizationenddatetime;
            MilaBex.Core.Entity.SynchronizationHistoryDetails userTargetWeight = new MilaBex.Core.Entity.SynchronizationHistoryDetails();
            userTargetWeight.SynchronizationHistoryID = syncHistoryId;
            userTargetWeight.TableName = MilaBex.Core.Enums.MedicationTableList.UserTargetWeight.ToString();
            int tableid4 = patientSrvObj.InsertsynchronizationHistoryDetail(userTargetWeight);
            HttpResponseMessage postedResult4 = null;
            // The target-weight payload is posted only after the user-devices block has finished,
            // including its history deletion when the counts matched.
            postedResult4 = clientobj.PostAsJsonAsync("Synchronization/PostProcessSynchronizationForUserTargetWeightsTable/", unsyncedUserTargetWeight).Result;
            int status4 = (int)MilaBex.Core.Enums.SyncStatus.success;
            if (postedResult4.IsSuccessStatusCode)
            {
                string jsonstring = postedResult4.Content.ReadAsStringAsync().Result;
                StringReader sr = new StringReader(jsonstring);
                JsonTextReader reader = new JsonTextReader(sr);
                Synchronization syncResponse = new JsonSerializer().Deserialize<Synchronization>(reader);
                if (syncResponse.userTargetWeight != null && syncResponse.userTargetWeight.Count > 0)
                {
                    List<MilaBex.Core.Entity.UserTargetWeight> targetWeights = syncResponse.userTargetWeight.ToList();
                    foreach (MilaBex.Core.Entity.UserTargetWeight targetWeight in targetWeights)
                    {
                        // The returned target-weight rows are reassigned to the current patient
                        // before the local insert or update.
                        targetWeight.PatientId = MilaBex.Core.GeneralDeclaration.currentSelectedPatientId;
                    }
                    // InsertUpdateSyncResponceforTargetweight receives the list after every
                    // entry's PatientId has been overwritten.
                    List<int> ListErrorCode = scaleSrvObj.InsertUpdateSyncResponceforTargetweight(targetWeights);
                }
                // Equal counts clear the target-weight history for this patient. Any difference
                // keeps the history and flags the run as failed.
                if (unsyncedUserTargetWeight.userTargetWeight.Count == syncResponse.TotalProcessRecordsCounts)
                {
                    status4 = (int)MilaBex.Core.Enums.SyncStatus.success;
                    scaleSrvObj.DeletefromUserTargetWeightHistoryTable(MilaBex.Core.GeneralDeclaration.currentSelectedPatientId);
                }
                else
                {
                    // Example: 1 target weight is sent and 0 are reported processed. That lands
                    // here: the history stays and overallfailstatus becomes true.
                    overallfailstatus = true;
                    status4 = (int)MilaBex.Core.Enums.SyncStatus.TableError;
                }
            }
            else
            {
                status4 = (int)MilaBex.Core.Enums.SyncStatus.TableError;
                overallfailstatus = true;
                MilaBex.Core.HelperMethods.ErrorLogforstring(MilaBex.Core.GeneralDeclaration.applicationErrorLogFileName, "Synchronization Fail in UserTargetWeight " + postedResult4.Content.ReadAsStringAsync().Result);
            }
            patientSrvObj.UpdatesynchronizationHistoryDetail(status4, tableid4);

            // All UserWHR
            Synchronization unsyncedUserWHR = new Synchronization();
            // The WHR rows also come from scaleSrvObj, which both saves the reply and clears the
            // WHR history below.
            unsyncedUserWHR.userWHRManagements = scaleSrvObj.SelectUserWHRforsynchronization(MilaBex.Core.GeneralDeclaration.currentSelectedPatientId).ToList();
            unsyncedUserWHR.FinalIdentifier = FinalIdentifier;
            unsyncedUserWHR.SourcePlateform = MilaBex.Core.Enums.synchronizationPlatform.PC.ToString();
            unsyncedUserWHR.DestinationPlateform = MilaBex.Core.Enums.synchronizationPlatform.Cloud.ToString();
            unsyncedUserWHR.SourceSyncId = syncHistoryId;
            unsyncedUserWHR.SynchronizationEndTime = synchronizationenddatetime;
            MilaBex.Core.Entity.SynchronizationHistoryDetails userWHR = new MilaBex.Core.Entity.SynchronizationHistoryDetails();
            userWHR.SynchronizationHistoryID = syncHistoryId;
            userWHR.TableName = MilaBex.Core.Enums.MedicationTableList.UserWHRManagement.ToString();
            // tableid6, postedResult6 and status6 belong to this WHR block, while tableid5 is used
            // by the device-duration block further down.
            int tableid6 = patientSrvObj.InsertsynchronizationHistoryDetail(userWHR);
            HttpResponseMessage postedResult6 = null;
            postedResult6 = clientobj.PostAsJsonAsync("Synchronization/PostProcessSynchronizationForUserWHRManagementsTable/", unsyncedUserWHR).Result;
            int status6 = (int)MilaBex.Core.Enums.SyncStatus.success;
            if (postedResult6.IsSuccessStatusCode)
            {
                string jsonstring = postedResult6.Content.ReadAsStringAsync().Result;
                StringReader sr = new StringReader(jsonstring);
                JsonTextReader reader = new JsonTextReader(sr);
                Synchronization syncResponse = new JsonSerializer().Deserialize<Synchronization>(reader);
                if (syncResponse.userWHRManagements != null && syncResponse.userWHRManagements.Count > 0)
                {
                    List<MilaBex.Core.Entity.UserWHRManagement> whrManagements = syncResponse.userWHRManagements.ToList();
                    foreach (MilaBex.Core.Entity.UserWHRManagement whrManagement in whrManagements)
                    {
                        // The returned WHR rows get the current patient id before they are saved.
                        whrManagement.PatientId = MilaBex.Core.GeneralDeclaration.currentSelectedPatientId;
                    }
                    List<int> ListErrorCode = scaleSrvObj.InsertUpdateSyncResponceforWHR(whrManagements);
                }
                // The WHR history is deleted only when the server processed exactly as many rows
                // as were sent.
                if (unsyncedUserWHR.userWHRManagements.Count == syncResponse.TotalProcessRecordsCounts)
                {
                    status6 = (int)MilaBex.Core.Enums.SyncStatus.success;
                    scaleSrvObj.DeletefromUserWHRManagementHistoryTable(MilaBex.Core.GeneralDeclaration.currentSelectedPatientId);
                }
                else
                {
                    overallfailstatus = true;
                    status6 = (int)MilaBex.Core.Enums.SyncStatus.TableError;
                }
            }
            else
            {
                // A failed WHR request leaves the WHR history in place and flags the run. The next
                // block is still sent.
                overallfailstatus = true;
                status6 = (int)MilaBex.Core.Enums.SyncStatus.TableError;
                MilaBex.Core.HelperMethods.ErrorLogforstring(MilaBex.Core.GeneralDeclaration.applicationErrorLogFileName, "Synchronization Fail in UserWHR " + postedResult6.Content.ReadAsStringAsync().Result);
            }
            patientSrvObj.UpdatesynchronizationHistoryDetail(status6, tableid6);
            // ASSettings

            Synchronization unsyncedASSettingDetails = new Synchronization();
            // AS settings are selected, saved and cleared through patientSrvObj, the same object
            // that keeps the detail rows.
            unsyncedASSettingDetails.asSettings = patientSrvObj.SelectASSettingsforSynchronization(MilaBex.Core.GeneralDeclaration.currentSelectedPatientId).ToList();
            unsyncedASSettingDetails.FinalIdentifier = FinalIdentifier;
            unsyncedASSettingDetails.SourcePlateform = MilaBex.Core.Enums.synchronizationPlatform.PC.ToString();
            unsyncedASSettingDetails.DestinationPlateform = MilaBex.Core.Enums.synchronizationPlatform.Cloud.ToString();
            unsyncedASSettingDetails.SourceSyncId = syncHistoryId;
            unsyncedASSettingDetails.SynchronizationEndTime = synchronizationenddatetime;
            MilaBex.Core.Entity.SynchronizationHistoryDetails obj7 = new MilaBex.Core.Entity.SynchronizationHistoryDetails();
            obj7.SynchronizationHistoryID = syncHistoryId;
            obj7.TableName = MilaBex.Core.Enums.MedicationTableList.ASSettings.ToString();
            int tableid7 = patientSrvObj.InsertsynchronizationHistoryDetail(obj7);
            HttpResponseMessage postedResult7 = null;
            postedResult7 = clientobj.PostAsJsonAsync("Synchronization/PostProcessSynchronizationForASSettingsTable/", unsyncedASSettingDetails).Result;
            int status7 = (int)MilaBex.Core.Enums.SyncStatus.success;
            if (postedResult7.IsSuccessStatusCode)
            {
                string jsonstring = postedResult7.Content.ReadAsStringAsync().Result;
                StringReader sr = new StringReader(jsonstring);
                JsonTextReader reader = new JsonTextReader(sr);
                Synchronization syncResponse = new JsonSerializer().Deserialize<Synchronization>(reader);
                if (syncResponse.asSettings != null && syncResponse.asSettings.Count > 0)
                {
                    List<MilaBex.Core.Entity.ASSettings> asSettings = syncResponse.asSettings.ToList();
                    foreach (MilaBex.Core.Entity.ASSettings asSetting in asSettings)
                    {
                        // The entity uses PatientID here, not PatientId. The stamping has the same
                        // effect as in the other tables.
                        asSetting.PatientID = MilaBex.Core.GeneralDeclaration.currentSelectedPatientId;
                    }
                    List<int> ListErrorCode = patientSrvObj.InsertUpdateSyncResponceforasSettings(asSettings);
                }
                // A count match clears the AS settings history. A mismatch leaves it to be resent
                // next time.
                if (syncResponse.TotalProcessRecordsCounts == unsyncedASSettingDetails.asSettings.Count)
                {
                    status7 = (int)MilaBex.Core.Enums.SyncStatus.success;
                    patientSrvObj.DeletefromAsSettingsHistoryTable(MilaBex.Core.GeneralDeclaration.currentSelectedPatientId);
                }
                else
                {
                    // Example: 2 AS settings are sent and 1 is reported processed. That gives
                    // TableError here, and the AS settings history is kept.
                    status7 = (int)MilaBex.Core.Enums.SyncStatus.TableError;
                    overallfailstatus = true;
                }
            }
            else
            {
                overallfailstatus = true;
                status7 = (int)MilaBex.Core.Enums.SyncStatus.TableError;
                MilaBex.Core.HelperMethods.ErrorLogforstring(MilaBex.Core.GeneralDeclaration.applicationErrorLogFileName, "Synchronization Fail in ASSettings " + postedResult7.Content.ReadAsStringAsync().Result);
            }
            patientSrvObj.UpdatesynchronizationHistoryDetail(status7, tableid7);

            //GlucoseSettings
            Synchronization unsyncedGlucosesettings = new Synchronization();
            // Glucose settings, like AS settings, are handled by patientSrvObj, not by
            // glucoseMeasurementSrvObj.
            unsyncedGlucosesettings.glucoseSettings = patientSrvObj.SelectGlucoseSettingsforSynchronization(MilaBex.Core.GeneralDeclaration.currentSelectedPatientId).ToList();
            unsyncedGlucosesettings.FinalIdentifier = FinalIdentifier;
            unsyncedGlucosesettings.SourcePlateform = MilaBex.Core.Enums.synchronizationPlatform.PC.ToString();
            unsyncedGlucosesettings.DestinationPlateform = MilaBex.Core.Enums.synchronizationPlatform.Cloud.ToString();
            unsyncedGlucosesettings.SourceSyncId = syncHistoryId;
            unsyncedGlucosesettings.SynchronizationEndTime = synchronizationenddatetime;
            MilaBex.Core.Entity.SynchronizationHistoryDetails obj4 = new MilaBex.Core.Entity.SynchronizationHistoryDetails();
            obj4.SynchronizationHistoryID = syncHistoryId;
            obj4.TableName = MilaBex.Core.Enums.MedicationTableList.GlucoseSettings.ToString();
            // tableid3 here pairs with postedResult8 and status8. The numeric suffixes do not
            // follow the block order, so match each tableid, postedResult and status by block when
            // editing.
            int tableid3 = patientSrvObj.InsertsynchronizationHistoryDetail(obj4);
            HttpResponseMessage postedResult8 = null;
            postedResult8 = clientobj.PostAsJsonAsync("Synchronization/PostProcessSynchronizationForGlucoseSettingsTable/", unsyncedGlucosesettings).Result;
            int status8 = (int)MilaBex.Core.Enums.SyncStatus.success;
            if (postedResult8.IsSuccessStatusCode)
            {
                string jsonstring = postedResult8.Content.ReadAsStringAsync().Result;
                StringReader sr = new StringReader(jsonstring);
                JsonTextReader reader = new JsonTextReader(sr);
                Synchronization syncResponse = new JsonSerializer().Deserialize<Synchronization>(reader);
                if (syncResponse.glucoseSettings != null && syncResponse.glucoseSettings.Count > 0)
                {
                    List<MilaBex.Core.Entity.GlucoseSettings> gluco = syncResponse.glucoseSettings.ToList();
                    foreach (MilaBex.Core.Entity.GlucoseSettings glc in gluco)
                    {
                        // Glucose settings from the reply are tied to the current patient before
                        // they are stored.
                        glc.PatientId = MilaBex.Core.GeneralDeclaration.currentSelectedPatientId;
                    }
                    List<int> ListErrorCode = patientSrvObj.InsertUpdateSyncResponceforglucoseSettings(gluco);
                }
                // The glucose settings history is cleared only on an exact processed-count match.
                if (syncResponse.TotalProcessRecordsCounts == unsyncedGlucosesettings.glucoseSettings.Count)
                {
                    status8 = (int)MilaBex.Core.Enums.SyncStatus.success;
                    // Only the glucose settings history is removed here. The glucose measurement
                    // history is cleared separately in its own block.
                    patientSrvObj.DeletefromGlucoseSettingsHistoryTable(MilaBex.Core.GeneralDeclaration.currentSelectedPatientId);
                }
                else
                {
                    status8 = (int)MilaBex.Core.Enums.SyncStatus.TableError;
                    overallfailstatus = true;
                }
            }
            else
            {
                status8 = (int)MilaBex.Core.Enums.SyncStatus.TableError;
                overallfailstatus = true;
                MilaBex.Core.HelperMethods.ErrorLogforstring(MilaBex.Core.GeneralDeclaration.applicationErrorLogFileName, "Synchronization Fail in GlucoseSettings " + postedResult8.Content.ReadAsStringAsync().Result);
            }
            patientSrvObj.UpdatesynchronizationHistoryDetail(status8, tableid3);

            //DeviceClassDurrationSettings

            Synchronization unsyncedDeviceDurationSettingDetails = new Synchronization();
            // This list is assigned without ToList, unlike the other tables. Its Count is read at
            // the check below.
            unsyncedDeviceDurationSettingDetails.deviceClassDurationSettings = patientSrvObj.SelectDeviceClassDurationsettingsforSynchronization(MilaBex.Core.GeneralDeclaration.currentSelectedPatientId);
            unsyncedDeviceDurationSettingDetails.FinalIdentifier = FinalIdentifier;
            unsyncedDeviceDurationSettingDetails.SourcePlateform = MilaBex.Core.Enums.synchronizationPlatform.PC.ToString();
            unsyncedDeviceDurationSettingDetails.DestinationPlateform = MilaBex.Core.Enums.synchronizationPlatform.Cloud.ToString();
            unsyncedDeviceDurationSettingDetails.SourceSyncId = syncHistoryId;
            unsyncedDeviceDurationSettingDetails.SynchronizationEndTime = synchronizationenddatetime;
            MilaBex.Core.Entity.SynchronizationHistoryDetails obj3 = new MilaBex.Core.Entity.SynchronizationHistoryDetails();
            obj3.SynchronizationHistoryID = syncHistoryId;
            obj3.TableName = MilaBex.Core.Enums.MedicationTableList.DeviceClassDurationSettings.ToString();
            int tableid5 = patientSrvObj.InsertsynchronizationHistoryDetail(obj3);
            HttpResponseMessage postedResult5 = null;
            postedResult5 = clientobj.PostAsJsonAsync("Synchronization/PostProcessSynchronizationForDeviceClassDurationSettingsTable/", unsyncedDeviceDurationSettingDetails).Result;
            int status5 = (int)MilaBex.Core.Enums.SyncStatus.success;
            if (postedResult5.IsSuccessStatusCode)
            {
                string jsonstring = postedResult5.Content.ReadAsStringAsync().Result;
                StringReader sr = new StringReader(jsonstring);
                JsonTextReader reader = new JsonTextReader(sr);
                Synchronization syncResponse = new JsonSerializer().Deserialize<Synchronization>(reader);
                if (syncResponse.deviceClassDurationSettings != null && syncResponse.deviceClassDurationSettings.Count > 0)
                {
                    List<MilaBex.Core.Entity.DeviceClassDurationSettings> dev = syncResponse.deviceClassDurationSettings.ToList();
                    foreach (MilaBex.Core.Entity.DeviceClassDurationSettings devde in dev)
                    {
                        // The duration settings returned are stamped with the current patient
                        // before saving.
                        devde.PatientId = MilaBex.Core.GeneralDeclaration.currentSelectedPatientId;
                    }
                    List<int> ListErrorCode = patientSrvObj.InsertUpdateSyncResponceforDeviceDurationSettings(dev);
                }
                // The device duration history is cleared only when the processed count equals the
                // number sent.
                if (syncResponse.TotalProcessRecordsCounts == unsyncedDeviceDurationSettingDetails.deviceClassDurationSettings.Count)
                {
                    status5 = (int)MilaBex.Core.Enums.SyncStatus.success;
                    // The device-duration history is removed for the current patient only after
                    // the reply's rows have been saved above.
                    patientSrvObj.DeletefromDeviceDuartionSettingsHistoryTable(MilaBex.Core.GeneralDeclaration.currentSelectedPatientId);
                }
                else
                {
                    status5 = (int)MilaBex.Core.Enums.SyncStatus.TableError;
                    overallfailstatus = true;
                }
            }
            else
            {
                status5 = (int)MilaBex.Core.Enums.SyncStatus.TableError;
                overallfailstatus = true;
                // The log label reads DeviceClassSettings, while the detail row's TableName is
                // DeviceClassDurationSettings. Search for both when tracing a failure of this
                // table.
                MilaBex.Core.HelperMethods.ErrorLogforstring(MilaBex.Core.GeneralDeclaration.applicationErrorLogFileName, "Synchronization Fail in DeviceClassSettings " + postedResult5.Content.ReadAsStringAsync().Result);

            }
            patientSrvObj.UpdatesynchronizationHistoryDetail(status5, tableid5);
            //MedicationMaster
            Synchronization unsyncedmedicationMaster = new Synchronization();
            // Medication master sends no local rows, only the sync metadata. The reply's list is
            // saved as returned, without patient stamping.
            unsyncedmedicationMaster.SynchronizationEndTime = synchronizationenddatetime;
            // Unlike the devices request, medication master uses the shared cutoff, not a fixed
            // end time.
            unsyncedmedicationMaster.FinalIdentifier = FinalIdentifier;
            unsyncedmedicationMaster.SourcePlateform = MilaBex.Core.Enums.synchronizationPlatform.PC.ToString();
            unsyncedmedicationMaster.DestinationPlateform = MilaBex.Core.Enums.synchronizationPlatform.Cloud.ToString();
            unsyncedmedicationMaster.SourceSyncId = syncHistoryId;
            MilaBex.Core.Entity.SynchronizationHistoryDetails obj11 = new MilaBex.Core.Entity.SynchronizationHistoryDetails();
            obj11.SynchronizationHistoryID = syncHistoryId;
            obj11.TableName = MilaBex.Core.Enums.MedicationTableList.MedicationMaster.ToString();
            // tableid9 pairs with postedResult10 and status10 in this block.
            int tableid9 = patientSrvObj.InsertsynchronizationHistoryDetail(obj11);
            HttpResponseMessage postedResult10 = null;
            postedResult10 = clientobj.PostAsJsonAsync("Synchronization/PostProcessSynchronizationForMedicationMasterTable/", unsyncedmedicationMaster).Result;
            int status10 = (int)MilaBex.Core.Enums.SyncStatus.success;
            if (postedResult10.IsSuccessStatusCode)
            {
                string jsonstring = postedResult10.Content.ReadAsStringAsync().Result;
                StringReader sr = new StringReader(jsonstring);
                JsonTextReader reader = new JsonTextReader(sr);
                Synchronization syncResponse = new JsonSerializer().Deserialize<Synchronization>(reader);
                if (syncResponse.medicationsMaster != null && syncResponse.medicationsMaster.Count > 0)
                {
                    List<MilaBex.Core.Entity.MedicationMaster> meds = syncResponse.medicationsMaster.ToList();
                    // medicationSrvObj saves the master list. The same object later selects and
                    // saves medications and medication references.
                    List<int> ListErrorCode = medicationSrvObj.InsertUpdateSyncResponceforMedicationMaster(meds);
                }
                // Like devices, medication master is marked success on any successful HTTP status,
                // with no count check and no history deletion.
                status10 = (int)MilaBex.Core.Enums.SyncStatus.success;
            }
            else
            {
                status10 = (int)MilaBex.Core.Enums.SyncStatus.TableError;
                overallfailstatus = true;
                MilaBex.Core.HelperMethods.ErrorLogforstring(MilaBex.Core.GeneralDeclaration.applicationErrorLogFileName, "Synchronization Fail in MedicationMaster " + postedResult10.Content.ReadAsStringAsync().Result);
            }
            patientSrvObj.UpdatesynchronizationHistoryDetail(status10, tableid9);
            //Glucose Measurement
            Synchronization unsyncedglucoseMeasurements = new Synchronization();
            // Glucose measurements are selected through glucoseMeasurementSrvObj, which also saves
            // the reply and deletes the glucose measurement history below.
            unsyncedglucoseMeasurements.glucoseMeasurement = glucoseMeasurementSrvObj.SelectMeasurementsforsynchronization(MilaBex.Core.GeneralDeclaration.currentSelectedPatientId).ToList();
            unsyncedglucoseMeasurements.FinalIdentifier = FinalIdentifier;
            unsyncedglucoseMeasurements.SourcePlateform = MilaBex.Core.Enums.synchronizationPlatform.PC.ToString();
            unsyncedglucoseMeasurements.DestinationPlateform = MilaBex.Core.Enums.synchronizationPlatform.Cloud.ToString();
            unsyncedglucoseMeasurements.SourceSyncId = syncHistoryId;
            unsyncedglucoseMeasurements.SynchronizationEndTime = synchronizationenddatetime;
            MilaBex.Core.Entity.SynchronizationHistoryDetails obj5 = new MilaBex.Core.Entity.SynchronizationHistoryDetails();
            obj5.SynchronizationHistoryID = syncHistoryId;
            obj5.TableName = MilaBex.Core.Enums.MedicationTableList.GlucoseMeasurement.ToString();
            int tableid11 = patientSrvObj.InsertsynchronizationHistoryDetail(obj5);
            HttpResponseMessage postedResult11 = null;
            postedResult11 = clientobj.PostAsJsonAsync("Synchronization/PostProcessSynchronizationForGlucoseMeasurementsTable/", unsyncedglucoseMeasurements).Result;
            int status11 = (int)MilaBex.Core.Enums.SyncStatus.success;
            if (postedResult11.IsSuccessStatusCode)
            {
               string jsonstring = postedResult11.Content.ReadAsStringAsync().Result;
                StringReader sr = new StringReader(jsonstring);
                JsonTextReader reader = new JsonTextReader(sr);
                Synchronization syncResponse = new JsonSerializer().Deserialize<Synchronization>(reader);
                if (syncResponse.glucoseMeasurement != null && syncResponse.glucoseMeasurement.Count > 0)
                {
                    List<MilaBex.Core.Entity.GlucoseMeasurement> glu = syncResponse.glucoseMeasurement.ToList();
                    foreach (MilaBex.Core.Entity.GlucoseMeasurement glus in glu)
                    {
                        // Glucose measurements from the reply are reassigned to the current
                        // patient before the insert or update.
                        glus.PatientId = MilaBex.Core.GeneralDeclaration.currentSelectedPatientId;
                    }
                    List<int> ListErrorCode = glucoseMeasurementSrvObj.InsertUpdateSyncResponceforglucose(glu);
                }
                // The glucose measurement history is cleared only when every sent measurement was
                // counted as processed.
                if (syncResponse.TotalProcessRecordsCounts == unsyncedglucoseMeasurements.glucoseMeasurement.Count)
                {
                    status11 = (int)MilaBex.Core.Enums.SyncStatus.success;
                    glucoseMeasurementSrvObj.DeletefromGlucoseMeasurementHistoryTable(MilaBex.Core.GeneralDeclaration.currentSelectedPatientId);
                }
                else
                {
                    // Example: 10 glucose readings are sent and 9 are reported processed. That
                    // lands here, so the whole glucose history is kept, not just the one
                    // unprocessed reading.
                    overallfailstatus = true;
                    status11 = (int)MilaBex.Core.Enums.SyncStatus.TableError;
                }
            }
            else
            {
                status11 = (int)MilaBex.Core.Enums.SyncStatus.TableError;
                overallfailstatus = true;
                MilaBex.Core.HelperMethods.ErrorLogforstring(MilaBex.Core.GeneralDeclaration.applicationErrorLogFileName, "Synchronization Fail in GlucoseMeasurements " + postedResult11.Content.ReadAsStringAsync().Result);
            }
            patientSrvObj.UpdatesynchronizationHistoryDetail(status11, tableid11);
            //BP Measurements
            Synchronization unsyncedBPMeasurementDetails = new Synchronization();
            // BP measurements go through measurementSrvObj for the select, the save and the
            // history delete.
            unsyncedBPMeasurementDetails.bpMeasurement = measurementSrvObj.SelectMeasurementsforsynchronization(MilaBex.Core.GeneralDeclaration.currentSelectedPatientId).ToList();
            unsyncedBPMeasurementDetails.FinalIdentifier = FinalIdentifier;
            unsyncedBPMeasurementDetails.SourcePlateform = MilaBex.Core.Enums.synchronizationPlatform.PC.ToString();
            unsyncedBPMeasurementDetails.DestinationPlateform = MilaBex.Core.Enums.synchronizationPlatform.Cloud.ToString();
            unsyncedBPMeasurementDetails.SourceSyncId = syncHistoryId;
            unsyncedBPMeasurementDetails.SynchronizationEndTime = synchronizationenddatetime;
            MilaBex.Core.Entity.SynchronizationHistoryDetails obj17 = new MilaBex.Core.Entity.SynchronizationHistoryDetails();
            obj17.SynchronizationHistoryID = syncHistoryId;
            // The detail row is named Measurements, while the endpoint path says BPMeasurements.
            // The history table shows the former, as does the log label in the failure branch.
            obj17.TableName = MilaBex.Core.Enums.MedicationTableList.Measurements.ToString();
            int tableid17 = patientSrvObj.InsertsynchronizationHistoryDetail(obj17);
            HttpResponseMessage postedResult17 = null;
            postedResult17 = clientobj.PostAsJsonAsync("Synchronization/PostProcessSynchronizationForBPMeasurementsTable/", unsyncedBPMeasurementDetails).Result;
            int status17 = (int)MilaBex.Core.Enums.SyncStatus.success;
            if (postedResult17.IsSuccessStatusCode)
            {
                string jsonstring = postedResult17.Content.ReadAsStringAsync().Result;
                StringReader sr = new StringReader(jsonstring);
                JsonTextReader reader = new JsonTextReader(sr);
                Synchronization syncResponse = new JsonSerializer().Deserialize<Synchronization>(reader);
                if (syncResponse.bpMeasurement != null && syncResponse.bpMeasurement.Count > 0)
                {
                    List<MilaBex.Core.Entity.Measurements> all = syncResponse.bpMeasurement.ToList();
                    foreach (MilaBex.Core.Entity.Measurements measurement in all)
                    {
                        // The BP measurements returned are stamped with the current patient before
                        // saving.
                        measurement.PatientId = MilaBex.Core.GeneralDeclaration.currentSelectedPatientId;
                    }
                    List<int> ListErrorCode = measurementSrvObj.InsertUpdateSyncResponceforbp(all);
                }
                // A processed-count match clears the BP measurement history. Otherwise the run is
                // flagged as failed and the history is kept.
                if (syncResponse.TotalProcessRecordsCounts == unsyncedBPMeasurementDetails.bpMeasurement.Count)
                {
                    status17 = (int)MilaBex.Core.Enums.SyncStatus.success;
                    // The BP history delete runs only after the reply's rows have been stored
                    // above. If that save throws, the history is left untouched.
                    measurementSrvObj.DeletefromBPMeasurementHistoryTable(MilaBex.Core.GeneralDeclaration.currentSelectedPatientId);
                }
                else
                {
                    overallfailstatus = true;
                    status17 = (int)MilaBex.Core.Enums.SyncStatus.TableError;
                }
            }
            else
            {
                status17 = (int)MilaBex.Core.Enums.SyncStatus.TableError;
                overallfailstatus = true;
                MilaBex.Core.HelperMethods.ErrorLogforstring(MilaBex.Core.GeneralDeclaration.applicationErrorLogFileName, "Synchronization Fail in Measurements " + postedResult17.Content.ReadAsStringAsync().Result);
            }
            patientSrvObj.UpdatesynchronizationHistoryDetail(status17, tableid17);
            //Scale Measurements
            Synchronization unsyncedScaleMeasurementDetails = new Synchronization();
            // Scale measurements are the third table handled by scaleSrvObj, after target weights
            // and WHR.
            unsyncedScaleMeasurementDetails.scaleMeasurement = scaleSrvObj.Selectscalemeasurementsforsynchronization(MilaBex.Core.GeneralDeclaration.currentSelectedPatientId).ToList();
            unsyncedScaleMeasurementDetails.FinalIdentifier = FinalIdentifier;
            unsyncedScaleMeasurementDetails.SourcePlateform = MilaBex.Core.Enums.synchronizationPlatform.PC.ToString();
            unsyncedScaleMeasurementDetails.DestinationPlateform = MilaBex.Core.Enums.synchronizationPlatform.Cloud.ToString();
            unsyncedScaleMeasurementDetails.SourceSyncId = syncHistoryId;
            unsyncedScaleMeasurementDetails.SynchronizationEndTime = synchronizationenddatetime;
            MilaBex.Core.Entity.SynchronizationHistoryDetails obj16 = new MilaBex.Core.Entity.SynchronizationHistoryDetails();
            obj16.SynchronizationHistoryID = syncHistoryId;
            obj16.TableName = MilaBex.Core.Enums.MedicationTableList.ScaleMeasurement.ToString();
            int tableid16 = patientSrvObj.InsertsynchronizationHistoryDetail(obj16);
            HttpResponseMessage postedResult16 = null;
            postedResult16 = clientobj.PostAsJsonAsync("Synchronization/PostProcessSynchronizationForScaleMeasurementsTable/", unsyncedScaleMeasurementDetails).Result;
            int status16 = (int)MilaBex.Core.Enums.SyncStatus.success;
            if (postedResult16.IsSuccessStatusCode)
            {
                string jsonstring = postedResult16.Content.ReadAsStringAsync().Result;
                StringReader sr = new StringReader(jsonstring);
                JsonTextReader reader = new JsonTextReader(sr);
                Synchronization syncResponse = new JsonSerializer().Deserialize<Synchronization>(reader);
                if (syncResponse.scaleMeasurement != null && syncResponse.scaleMeasurement.Count > 0)
                {
                    List<MilaBex.Core.Entity.ScaleMeasurement> all = syncResponse.scaleMeasurement.ToList();
                    foreach (MilaBex.Core.Entity.ScaleMeasurement measurement in all)
                    {
                        // Scale measurements from the reply get the current patient id before they
                        // are stored.
                        measurement.PatientId = MilaBex.Core.GeneralDeclaration.currentSelectedPatientId;
                    }
                    List<int> ListErrorCode = scaleSrvObj.InsertUpdateSyncResponceforscale(all);
                }
                // The scale history is deleted only when the processed count equals the number of
                // scale rows sent.
                if (syncResponse.TotalProcessRecordsCounts == unsyncedScaleMeasurementDetails.scaleMeasurement.Count)
                {
                    status16 = (int)MilaBex.Core.Enums.SyncStatus.success;
                    scaleSrvObj.DeletefromScaleMeasurementHistoryTable(MilaBex.Core.GeneralDeclaration.currentSelectedPatientId);
                }
                else
                {
                    // Example: 3 scale readings sent with 3 reported processed would reach the
                    // delete above. Any other reported count ends here.
                    overallfailstatus = true;
                    status16 = (int)MilaBex.Core.Enums.SyncStatus.TableError;
                }
            }
            else
            {
                status16 = (int)MilaBex.Core.Enums.SyncStatus.TableError;
                overallfailstatus = true;
                MilaBex.Core.HelperMethods.ErrorLogforstring(MilaBex.Core.GeneralDeclaration.applicationErrorLogFileName, "Synchronization Fail in ScaleMeasurements " + postedResult16.Content.ReadAsStringAsync().Result);
            }
            patientSrvObj.UpdatesynchronizationHistoryDetail(status16, tableid16);
            // AS Measurements and details
            Synchronization unsyncedasMeasurementdetails = new Synchronization();
            // The AS payload sets its metadata before loading its two lists. All of it is set
            // before the POST, so the order of these assignments does not change what is sent.
            unsyncedasMeasurementdetails.FinalIdentifier = FinalIdentifier;
            unsyncedasMeasurementdetails.SourcePlateform = MilaBex.Core.Enums.synchronizationPlatform.PC.ToString();
            unsyncedasMeasurementdetails.DestinationPlateform = MilaBex.Core.Enums.synchronizationPlatform.Cloud.ToString();
            unsyncedasMeasurementdetails.SourceSyncId = syncHistoryId;
            unsyncedasMeasurementdetails.SynchronizationEndTime = synchronizationenddatetime;
            // Measurements and their details go in one request, so both lists are loaded here
            // before the single POST.
            unsyncedasMeasurementdetails.asMeasurement = asSrvObj.SelectASMeasurementsforsynchronization(MilaBex.Core.GeneralDeclaration.currentSelectedPatientId).ToList();
            unsyncedasMeasurementdetails.asMeasurementDetails = asSrvObj.SelectASDetailsforsynchronization(MilaBex.Core.GeneralDeclaration.currentSelectedPatientId).ToList();
            MilaBex.Core.Entity.SynchronizationHistoryDetails obj20 = new MilaBex.Core.Entity.SynchronizationHistoryDetails();
            obj20.SynchronizationHistoryID = syncHistoryId;
            obj20.TableName = MilaBex.Core.Enums.MedicationTableList.ASMeasurementDetails.ToString();
            // Two detail rows are created for this one request, one for details and one for
            // measurements. Both receive the same status at the end.
            int tableid20 = patientSrvObj.InsertsynchronizationHistoryDetail(obj20);
            MilaBex.Core.Entity.SynchronizationHistoryDetails obj12 = new MilaBex.Core.Entity.SynchronizationHistoryDetails();
            obj12.SynchronizationHistoryID = syncHistoryId;
            obj12.TableName = MilaBex.Core.Enums.MedicationTableList.ASMeasurements.ToString();
            // The ASMeasurements detail row is created second, right after the
            // ASMeasurementDetails row. Both rows exist before the single request is posted.
            int tableid12 = patientSrvObj.InsertsynchronizationHistoryDetail(obj12);
            HttpResponseMessage postedResult20 = null;
            postedResult20 = clientobj.PostAsJsonAsync("Synchronization/PostProcessSynchronizationForASMeasurementsTable/", unsyncedasMeasurementdetails).Result;
            int status20 = (int)MilaBex.Core.Enums.SyncStatus.success;
            if (postedResult20.IsSuccessStatusCode)
            {
                string jsonstring = postedResult20.Content.ReadAsStringAsync().Result;
                StringReader sr = new StringReader(jsonstring);
                JsonTextReader reader = new JsonTextReader(sr);
                Synchronization syncResponse = new JsonSerializer().Deserialize<Synchronization>(reader);
                // The reply is saved only when both lists are present and non-empty. If either
                // list is empty, nothing from the reply is stored locally.
                if (syncResponse.asMeasurement != null && syncResponse.asMeasurementDetails != null && syncResponse.asMeasurement.Count > 0 && syncResponse.asMeasurementDetails.Count > 0)
                {
                    List<MilaBex.Core.Entity.ASMeasurements> measurements = syncResponse.asMeasurement.ToList();
                    List<MilaBex.Core.Entity.ASMeasurementDetails> measurementdetails = syncResponse.asMeasurementDetails.ToList();
                    foreach (MilaBex.Core.Entity.ASMeasurements measurement in measurements)
                    {
                        // Measurements and details from the reply are both stamped with the
                        // current patient, using the PatientID spelling these two entities share.
                        measurement.PatientID = MilaBex.Core.GeneralDeclaration.currentSelectedPatientId;
                    }
                    foreach (MilaBex.Core.Entity.ASMeasurementDetails measurementDetail in measurementdetails)
                    {
                        measurementDetail.PatientID = MilaBex.Core.GeneralDeclaration.currentSelectedPatientId;
                    }
                    // Measurements and details are passed together in one call, so the service
                    // receives both sides at once.
                    List<int> ListErrorCode = asSrvObj.InsertUpdateAsMeasurements(measurements, measurementdetails);
                }
                // Success is judged only on the number of measurements sent, not on the details. A
                // match clears both history tables.
                if (unsyncedasMeasurementdetails.asMeasurement.Count == syncResponse.TotalProcessRecordsCounts)
                {
                    status20 = (int)MilaBex.Core.Enums.SyncStatus.success;
                    // The details history is cleared before the measurements history, in the same
                    // order as the detail rows above were created.
                    asSrvObj.DeletefromASDetailsHistoryTable(MilaBex.Core.GeneralDeclaration.currentSelectedPatientId);
                    asSrvObj.DeletefromASMeasurementsHistoryTable(MilaBex.Core.GeneralDeclaration.currentSelectedPatientId);
                }
                else
                {
                    // Example: 5 measurements and 12 details are sent. If the reply reports 5
                    // processed, the table is a success. If it reports 17, the total of both
                    // lists, it ends here as TableError.
                    overallfailstatus = true;
                    status20 = (int)MilaBex.Core.Enums.SyncStatus.TableError;
                }
            }
            else
            {
                // A non-success status keeps both AS history tables, since neither delete above is
                // reached.
                status20 = (int)MilaBex.Core.Enums.SyncStatus.TableError;
                overallfailstatus = true;
                MilaBex.Core.HelperMethods.ErrorLogforstring(MilaBex.Core.GeneralDeclaration.applicationErrorLogFileName, "Synchronization Fail in ASMeasurements " + postedResult20.Content.ReadAsStringAsync().Result);
            }
            // The same status is written to both the details row and the measurements row.
            patientSrvObj.UpdatesynchronizationHistoryDetail(status20, tableid20);
            patientSrvObj.UpdatesynchronizationHistoryDetail(status20, tableid12);
            // Medications
            Synchronization unsyncedmedicationDetails = new Synchronization();
            unsyncedmedicationDetails.FinalIdentifier = FinalIdentifier;
            // Medications are assigned after FinalIdentifier here, unlike most blocks. The order
            // has no effect, because the payload is read only at the POST.
            unsyncedmedicationDetails.medication = medicationSrvObj.SelectMedicationsforsynchronization(MilaBex.Core.GeneralDeclaration.currentSelectedPatientId).ToList();
            unsyncedmedicationDetails.SourcePlateform = MilaBex.Core.Enums.synchronizationPlatform.PC.ToString();
            unsyncedmedicationDetails.DestinationPlateform = MilaBex.Core.Enums.synchronizationPlatform.Cloud.ToString();
            unsyncedmedicationDetails.SourceSyncId = syncHistoryId;
            unsyncedmedicationDetails.SynchronizationEndTime = synchronizationenddatetime;
            MilaBex.Core.Entity.SynchronizationHistoryDetails obj10 = new MilaBex.Core.Entity.SynchronizationHistoryDetails();
            obj10.SynchronizationHistoryID = syncHistoryId;
            obj10.TableName = MilaBex.Core.Enums.MedicationTableList.Medication.ToString();
            // tableid8 pairs with postedResult9 and status9 here. tableid9 belongs to medication
            // master.
            int tableid8 = patientSrvObj.InsertsynchronizationHistoryDetail(obj10);
            HttpResponseMessage postedResult9 = null;
            postedResult9 = clientobj.PostAsJsonAsync("Synchronization/PostProcessSynchronizationForMedicationTable/", unsyncedmedicationDetails).Result;
            int status9 = (int)MilaBex.Core.Enums.SyncStatus.success;
            if (postedResult9.IsSuccessStatusCode)
            {
                string jsonstring = postedResult9.Content.ReadAsStringAsync().Result;
                StringReader sr = new StringReader(jsonstring);
                JsonTextReader reader = new JsonTextReader(sr);
                Synchronization syncResponse = new JsonSerializer().Deserialize<Synchronization>(reader);
                if (syncResponse.medication != null && syncResponse.medication.Count > 0)
                {
                    List<MilaBex.Core.Entity.Medication> medss = syncResponse.medication.ToList();
                    foreach (MilaBex.Core.Entity.Medication med in medss)
                    {
                        // Medications returned are stamped with the current patient before the
                        // insert or update.
                        med.PatientId = MilaBex.Core.GeneralDeclaration.currentSelectedPatientId;
                    }
                    // InsertUpdateSyncResponceforMedications stores the returned medications after
                    // their PatientId has been overwritten.
                    List<int> ListErrorCode = medicationSrvObj.InsertUpdateSyncResponceforMedications(medss);
                }
                // The medication history is cleared only when the processed count equals the
                // number of medications sent.
                if (unsyncedmedicationDetails.medication.Count == syncResponse.TotalProcessRecordsCounts)
                {
                    status9 = (int)MilaBex.Core.Enums.SyncStatus.success;
                    medicationSrvObj.DeletefromMedicationHistoryTable(MilaBex.Core.GeneralDeclaration.currentSelectedPatientId);
                }
                else
                {
                    // Example: 6 medications are sent and 4 are reported processed. That gives
                    // TableError, and the medication history stays for the next run.
                    overallfailstatus = true;
                    status9 = (int)MilaBex.Core.Enums.SyncStatus.TableError;
                }
            }
            else
            {
                status9 = (int)MilaBex.Core.Enums.SyncStatus.TableError;
                overallfailstatus = true;
                MilaBex.Core.HelperMethods.ErrorLogforstring(MilaBex.Core.GeneralDeclaration.applicationErrorLogFileName, "Synchronization Fail in Medications " + postedResult9.Content.ReadAsStringAsync().Result);
            }

            patientSrvObj.UpdatesynchronizationHistoryDetail(status9, tableid8);
            //Lookup
            Synchronization unsyncedLookup = new Synchronization();
            // Lookup sends no local rows. The reply fills both lookup lists, if it carries them.
            unsyncedLookup.SynchronizationEndTime = synchronizationenddatetime;
            // Lookup is the third request that sends no local rows, after devices and medication
            // master. Like medication master, it uses the shared cutoff.
            unsyncedLookup.FinalIdentifier = FinalIdentifier;
            unsyncedLookup.SourcePlateform = MilaBex.Core.Enums.synchronizationPlatform.PC.ToString();
            unsyncedLookup.DestinationPlateform = MilaBex.Core.Enums.synchronizationPlatform.Cloud.ToString();
            unsyncedLookup.SourceSyncId = syncHistoryId;
            MilaBex.Core.Entity.SynchronizationHistoryDetails obj9 = new MilaBex.Core.Entity.SynchronizationHistoryDetails();
            obj9.SynchronizationHistoryID = syncHistoryId;
            obj9.TableName = MilaBex.Core.Enums.MedicationTableList.LookUpDetails.ToString();
            // The lookup detail row is named LookUpDetails, even though both details and master
            // lookups are saved from this one request.
            int tableid19 = patientSrvObj.InsertsynchronizationHistoryDetail(obj9);
            HttpResponseMessage postedResult19 = null;
            postedResult19 = clientobj.PostAsJsonAsync("Synchronization/PostProcessSynchronizationForLookupTable/", unsyncedLookup).Result;
            int status19 = (int)MilaBex.Core.Enums.SyncStatus.success;
            if (postedResult19.IsSuccessStatusCode)
            {
                string jsonstring = postedResult19.Content.ReadAsStringAsync().Result;
                StringReader sr = new StringReader(jsonstring);
                JsonTextReader reader = new JsonTextReader(sr);
                Synchronization syncResponse = new JsonSerializer().Deserialize<Synchronization>(reader);
                // Lookups are saved only when both the details and the master lists are present
                // and non-empty; one list alone is ignored.
                if (syncResponse.lookupDetails != null && syncResponse.lookupMaster != null && syncResponse.lookupDetails.Count > 0 && syncResponse.lookupMaster.Count > 0)
                {
                    List<MilaBex.Core.Entity.LookupDetails> lookupDetails = syncResponse.lookupDetails.ToList();
                    List<MilaBex.Core.Entity.LookupMaster> lookupMaster = syncResponse.lookupMaster.ToList();
                    // Both lookup lists go to commonSrvObj in one call, the only use of that
                    // object in this method.
                    List<int> result = commonSrvObj.InsertUpdateSyncResponceforlookupdetails(lookupDetails, lookupMaster);
                }
                // Any successful HTTP status marks lookups as success. There is no count check and
                // no history to clear.
                status19 = (int)MilaBex.Core.Enums.SyncStatus.success;
            }
            else
            {
                // A failed lookup request logs the body under the LookupDetails label and flags
                // the run. The lookup lists already stored locally are left as they were.
                status19 = (int)MilaBex.Core.Enums.SyncStatus.TableError;
                overallfailstatus = true;
                MilaBex.Core.HelperMethods.ErrorLogforstring(MilaBex.Core.GeneralDeclaration.applicationErrorLogFileName, "Synchronization Fail in LookupDetails " + postedResult19.Content.ReadAsStringAsync().Result);
            }

            patientSrvObj.UpdatesynchronizationHistoryDetail(status19, tableid19);
            // Medication Ref Measurements
            Synchronization unsyncedmedicationRefDetails = new Synchronization();
            unsyncedmedicationRefDetails.SynchronizationEndTime = synchronizationenddatetime;
            unsyncedmedicationRefDetails.FinalIdentifier = FinalIdentifier;
            // The medication references are sent after medications and measurements in this
            // method.
            unsyncedmedicationRefDetails.measurementMedicationRef = medicationSrvObj.SelectMedicationrefforsynchronization(MilaBex.Core.GeneralDeclaration.currentSelectedPatientId).ToList();
            unsyncedmedicationRefDetails.SourcePlateform = MilaBex.Core.Enums.synchronizationPlatform.PC.ToString();
            unsyncedmedicationRefDetails.DestinationPlateform = MilaBex.Core.Enums.synchronizationPlatform.Cloud.ToString();
            unsyncedmedicationRefDetails.SourceSyncId = syncHistoryId;
            MilaBex.Core.Entity.SynchronizationHistoryDetails obj13 = new MilaBex.Core.Entity.SynchronizationHistoryDetails();
            obj13.SynchronizationHistoryID = syncHistoryId;
            obj13.TableName = MilaBex.Core.Enums.MedicationTableList.MeasurementMedicationRef.ToString();
            // The reference detail row is the last detail row created in the run.
            int tableid13 = patientSrvObj.InsertsynchronizationHistoryDetail(obj13);
            HttpResponseMessage postedResult13 = null;
            postedResult13 = clientobj.PostAsJsonAsync("Synchronization/PostProcessSynchronizationForMeasurementMedicationRefTable/", unsyncedmedicationRefDetails).Result;
            int status13 = (int)MilaBex.Core.Enums.SyncStatus.success;
            if (postedResult13.IsSuccessStatusCode)
            {
                string jsonstring = postedResult13.Content.ReadAsStringAsync().Result;
                StringReader sr = new StringReader(jsonstring);
                JsonTextReader reader = new JsonTextReader(sr);
                Synchronization syncResponse = new JsonSerializer().Deserialize<Synchronization>(reader);
                if (syncResponse.measurementMedicationRef != null && syncResponse.measurementMedicationRef.Count > 0)
                {
                    List<MilaBex.Core.Entity.MeasurementMedicationRef> medrefs = syncResponse.measurementMedicationRef.ToList();
                    foreach (MilaBex.Core.Entity.MeasurementMedicationRef medref in medrefs)
                    {
                        // Returned references are tied to the current patient before they are
                        // saved.
                        medref.PatientId = MilaBex.Core.GeneralDeclaration.currentSelectedPatientId;
                    }
                    // The stamped references are saved through medicationSrvObj, as the
                    // medications were.
                    List<int> ListErrorCode = medicationSrvObj.InsertUpdateSyncResponceforMedicationsRef(medrefs);
                }
                // The reference history is deleted only on an exact match between the number sent
                // and the number processed.
                if (unsyncedmedicationRefDetails.measurementMedicationRef.Count == syncResponse.TotalProcessRecordsCounts)
                {
                    status13 = (int)MilaBex.Core.Enums.SyncStatus.success;
                    // Example: 8 references sent with 8 reported processed reaches this delete. 8
                    // sent with 0 reported leaves the reference history in place.
                    medicationSrvObj.DeletefromMeasurementMedicationRefHistoryTable(MilaBex.Core.GeneralDeclaration.currentSelectedPatientId);
                }
                else
                {
                    overallfailstatus = true;
                    status13 = (int)MilaBex.Core.Enums.SyncStatus.TableError;
                }
            }
            else
            {
                status13 = (int)MilaBex.Core.Enums.SyncStatus.TableError;
                overallfailstatus = true;
                MilaBex.Core.HelperMethods.ErrorLogforstring(MilaBex.Core.GeneralDeclaration.applicationErrorLogFileName, "Synchronization Fail in Medication Ref " + postedResult13.Content.ReadAsStringAsync().Result);
            }

            // Only detail rows receive statuses in this method. The run-level history row created
            // at the start gets no status from here.
            patientSrvObj.UpdatesynchronizationHistoryDetail(status13, tableid13);
            // Clearing the flag here means the next call takes the cutoff from GetLastSyncdate
            // instead of 1900-01-01. It is reached only if no table above throws, because no step
            // catches exceptions.
            syncAfterUserCreation = false;
            // The method always ends here after the last table. The outcome is read from
            // overallfailstatus and the stored detail statuses, not from a return value.
            return;
        }
    }
}
