/*
 * Pushes the selected patient's local synchronization data to the cloud service and pulls cloud
 * data back. Both calls are blocking JSON POSTs over an HttpClient built by HelperClass, with a
 * ten-minute timeout. UploadRequest posts the payload and reads the reply as a SyncDownload of
 * per-table counts. It compares each count with the one in GeneralDeclaration.objUserSyncDownload,
 * saves one history detail per table, sets the overall status on the history row named by
 * syncHistoryId, and clears the patient's queue when every detail succeeded. DownloadRequest
 * returns the deserialized Synchronization, or null. Both set IsRequestFailed on a non-success
 * HTTP status and log exceptions instead of throwing them.
 */
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using MilaBex.Core.Utility;
using MilaBex.Service;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Net.Http.Headers;
using System.Linq.Expressions;
using Telerik.Windows.Controls;
using System.Net;
using Evmeria.Evmeria.RemoveHVCertificate;
using System.Windows.Forms;
using System.Windows.Threading;
using MilaBex.Client.HelperClasses;
using Newtonsoft.Json;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucUser.xaml
    /// </summary>
    public partial class ucUser : System.Windows.Controls.UserControl
    {
        #region "Upload Request"

        /// <summary>
        /// Returns true only when the server answered with success and the last table compared had
        /// matching counts, or when the reply deserialized to null. It returns false for a missing
        /// required token, a non-success status or any exception.
        /// GeneralDeclaration.objUserSyncDownload must already hold the local per-table counts, and
        /// syncHistoryId must name the history row to update, before this is called.
        /// </summary>
        private bool UploadRequest(SynchronizationByJsonObject objSynchronizationByJsonObject, string Token = "")
        {
            try
            {
                // The helper builds the configured HttpClient here; its CompressHttpData result
                // below is not what gets posted.
                HelperClass objHelperClass = new HelperClass();
                // When a token is required but none was passed, the method stops before any
                // request is made. IsRequestFailed is left unchanged on this path, so callers see
                // only the false result.
                if (GeneralDeclaration.IsTokenRequired && Token == string.Empty)
                {
                    return false;
                }
                // The first argument tells the helper whether to attach the token itself, which is
                // why the header line below is skipped when IsTokenRequired is true.
                HttpClient httpClient = objHelperClass.GetHttpClientObject(GeneralDeclaration.IsTokenRequired, Token);
                // The raw token is sent as the Authorization header value with no scheme prefix.
                // It is added only when GetHttpClientObject has not already set it from the token.
                if (GeneralDeclaration.IsTokenAuthorised && !GeneralDeclaration.IsTokenRequired)
                    httpClient.DefaultRequestHeaders.Add("Authorization", Token);
                // Timeout must be set before the client sends its first request, because
                // HttpClient throws InvalidOperationException if it is changed afterwards. Ten
                // minutes allows for large uploads; when it elapses, the blocked .Result call
                // throws and the catch block returns false.
                httpClient.Timeout = new TimeSpan(0, 10, 0);
                HttpResponseMessage httpResponse = null;
                // Will hold the server's reply, whose *LastCount properties are compared with the
                // local counts table by table.
                SyncDownload downloadSyncRequest = null;
                var synchronizationService = new SynchronizationService();
                var content = objHelperClass.CompressHttpData(objSynchronizationByJsonObject);

                // PostAsJsonAsync serializes objSynchronizationByJsonObject itself, and .Result
                // blocks the calling thread until the response arrives. A transport failure or
                // timeout surfaces as an AggregateException, which the catch block logs before
                // returning false.
                httpResponse = httpClient.PostAsJsonAsync("Synchronization/PostUploadDataFromCloud/", objSynchronizationByJsonObject).Result;

                // The field is reset before any table is checked, so the details saved below come
                // only from this upload and not from an earlier call on the same control.
                synchronizationHistoryDetailListUpload = new List<SynchronizationHistoryDetails>();
                // Starts as true and is overwritten by every table check that runs, so its final
                // value is the outcome of the last table whose local count is above zero. For
                // example, a mismatch on Medication followed by a match on UserProfilePic leaves
                // it true.
                bool isRecordCountMatched = true;
                // Only a 2xx status gets past here; any other status takes the else branch, which
                // marks the request failed and leaves the history row untouched.
                if (httpResponse.IsSuccessStatusCode)
                {
                    DateTime requestCompletedTime = DateTime.Now;
                    // The body is read as a string and deserialized with Newtonsoft.Json; an empty
                    // body makes Deserialize return null.
                    var result = httpResponse.Content.ReadAsStringAsync().Result;
                    StringReader stringReader = new StringReader(result);
                    JsonTextReader reader = new JsonTextReader(stringReader);
                    downloadSyncRequest = new JsonSerializer().Deserialize<SyncDownload>(reader);
                    // When the reply deserializes to null, no detail is recorded and no history is
                    // updated, yet the method still returns the initial true.
                    if (downloadSyncRequest != null)
                    {
                        // Each table follows the same pattern. A table whose local count is zero
                        // or negative is skipped and gets no history detail. Otherwise, equal
                        // counts record Success and different counts record InProcess. For
                        // example, a local count of 12 against a server count of 12 gives Success,
                        // while 12 against 10 gives InProcess and sets the flag to false.
                        if (GeneralDeclaration.objUserSyncDownload.ASMeasurementDetailsLastCount > 0)
                        {
                            // Only exact equality counts as a match, so a server count higher than
                            // the local one is also recorded as InProcess.
                            if (downloadSyncRequest.ASMeasurementDetailsLastCount == GeneralDeclaration.objUserSyncDownload.ASMeasurementDetailsLastCount)
                            {
                                isRecordCountMatched = true;
                                AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList.ASMeasurementDetails, (int)SynchronizationStatus.Success);
                            }
                            else
                            {
                                isRecordCountMatched = false;
                                AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList.ASMeasurementDetails, (int)SynchronizationStatus.InProcess);
                            }
                        }
                        // Tables are checked one after another in a fixed order, and this order
                        // decides which comparison sets the final value of isRecordCountMatched.
                        if (GeneralDeclaration.objUserSyncDownload.ASMeasurementsLastCount > 0)
                        {
                            if (downloadSyncRequest.ASMeasurementsLastCount == GeneralDeclaration.objUserSyncDownload.ASMeasurementsLastCount)
                            {
                                isRecordCountMatched = true;
                                AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList.ASMeasurements, (int)SynchronizationStatus.Success);
                            }
                            else
                            {
                                isRecordCountMatched = false;
                                AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList.ASMeasurements, (int)SynchronizationStatus.InProcess);
                            }
                        }
                        if (GeneralDeclaration.objUserSyncDownload.ASSettingsLastCount > 0)
                        {
                            if (downloadSyncRequest.ASSettingsLastCount == GeneralDeclaration.objUserSyncDownload.ASSettingsLastCount)
                            {
                                isRecordCountMatched = true;
                                AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList.ASSettings, (int)SynchronizationStatus.Success);
                            }
                            else
                            {
                                isRecordCountMatched = false;
                                AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList.ASSettings, (int)SynchronizationStatus.InProcess);
                            }
                        }
                        // The DeviceClassDurationSettings table is checked on the same
                        // skip-when-zero and match-or-InProcess rule.
                        if (GeneralDeclaration.objUserSyncDownload.DeviceClassDurationSettingsLastCount > 0)
                        {
                            if (downloadSyncRequest.DeviceClassDurationSettingsLastCount == GeneralDeclaration.objUserSyncDownload.DeviceClassDurationSettingsLastCount)
                            {
                                isRecordCountMatched = true;
                                AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList.DeviceClassDurationSettings, (int)SynchronizationStatus.Success);
                            }
                            else
                            {
                                isRecordCountMatched = false;
                                AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList.DeviceClassDurationSettings, (int)SynchronizationStatus.InProcess);
                            }
                        }
                        if (GeneralDeclaration.objUserSyncDownload.GlucoseMeasurementLastCount > 0)
                        {
                            if (downloadSyncRequest.GlucoseMeasurementLastCount == GeneralDeclaration.objUserSyncDownload.GlucoseMeasurementLastCount)
                            {
                                isRecordCountMatched = true;
                                AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList.GlucoseMeasurement, (int)SynchronizationStatus.Success);
                            }
                            else
                            {
                                isRecordCountMatched = false;
                                AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList.GlucoseMeasurement, (int)SynchronizationStatus.InProcess);
                            }
                        }
                        if (GeneralDeclaration.objUserSyncDownload.GlucoseSettingsLastCount > 0)
                        {
                            if (downloadSyncRequest.GlucoseSettingsLastCount == GeneralDeclaration.objUserSyncDownload.GlucoseSettingsLastCount)
                            {
                                isRecordCountMatched = true;
                                AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList.GlucoseSettings, (int)SynchronizationStatus.Success);
                            }
                            else
                            {
                                isRecordCountMatched = false;
                                AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList.GlucoseSettings, ((int)SynchronizationStatus.InProcess));
                            }
                        }
                        // The MeasurementMedicationRef table is checked in the same way, and its
                        // entry is tagged with the table of the same name.
                        if (GeneralDeclaration.objUserSyncDownload.MeasurementMedicationRefLastCount > 0)
                        {
                            if (downloadSyncRequest.MeasurementMedicationRefLastCount == GeneralDeclaration.objUserSyncDownload.MeasurementMedicationRefLastCount)
                            {
                                isRecordCountMatched = true;
                                AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList.MeasurementMedicationRef, (int)SynchronizationStatus.Success);
                            }
                            else
                            {
                                isRecordCountMatched = false;
                                AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList.MeasurementMedicationRef, (int)SynchronizationStatus.InProcess);
                            }
                        }
                        if (GeneralDeclaration.objUserSyncDownload.MeasurementsLastCount > 0)
                        {
                            if (downloadSyncRequest.MeasurementsLastCount == GeneralDeclaration.objUserSyncDownload.MeasurementsLastCount)
                            {
                                isRecordCountMatched = true;
                                AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList.Measurements, (int)SynchronizationStatus.Success);
                            }
                            else
                            {
                                isRecordCountMatched = false;
                                AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList.Measurements, (int)SynchronizationStatus.InProcess);
                            }
                        }
                        // Medication is compared here, and again after the pulse check below, so a
                        // positive Medication count adds two details with the same outcome.
                        if (GeneralDeclaration.objUserSyncDownload.MedicationLastCount > 0)
                        {
                            if (downloadSyncRequest.MedicationLastCount == GeneralDeclaration.objUserSyncDownload.MedicationLastCount)
                            {
                                isRecordCountMatched = true;
                                AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList.Medication, (int)SynchronizationStatus.Success);
                            }
                            else
                            {
                                isRecordCountMatched = false;
                                AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList.Medication, (int)SynchronizationStatus.InProcess);
                            }
                        }
                        if (GeneralDeclaration.objUserSyncDownload.ScaleMeasurementLastCount > 0)
                        {
                            if (downloadSyncRequest.ScaleMeasurementLastCount == GeneralDeclaration.objUserSyncDownload.ScaleMeasurementLastCount)
                            {
                                isRecordCountMatched = true;
                                AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList.ScaleMeasurement, (int)SynchronizationStatus.Success);
                            }
                            else
                            {
                                isRecordCountMatched = false;
                                AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList.ScaleMeasurement, (int)SynchronizationStatus.InProcess);
                            }
                        }
                        if (GeneralDeclaration.objUserSyncDownload.UserDevicesLastCount > 0)
                        {
                            if (downloadSyncRequest.UserDevicesLastCount == GeneralDeclaration.objUserSyncDownload.UserDevicesLastCount)
                            {
                                isRecordCountMatched = true;
                                AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList.UserDevices, (int)SynchronizationStatus.Success);
                            }
                            else
                            {
                                isRecordCountMatched = false;
                                AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList.UserDevices, (int)SynchronizationStatus.InProcess);
                            }
                        }
                        if (GeneralDeclaration.objUserSyncDownload.UserTargetWeightLastCount > 0)
                        {
                            if (downloadSyncRequest.UserTargetWeightLastCount == GeneralDeclaration.objUserSyncDownload.UserTargetWeightLastCount)
                            {
                                isRecordCountMatched = true;
                                AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList.UserTargetWeight, (int)SynchronizationStatus.Success);
                            }
                            else
                            {
                                isRecordCountMatched = false;
                                AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList.UserTargetWeight, (int)SynchronizationStatus.InProcess);
                            }
                        }
                        // The user row count is recorded under the Patient member of
                        // MedicationTableList, not under a member named after User.
                        if (GeneralDeclaration.objUserSyncDownload.UserLastCount > 0)
                        {
                            if (downloadSyncRequest.UserLastCount == GeneralDeclaration.objUserSyncDownload.UserLastCount)
                            {
                                isRecordCountMatched = true;
                                AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList.Patient, (int)SynchronizationStatus.Success);
                            }
                            else
                            {
                                isRecordCountMatched = false;
                                AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList.Patient, (int)SynchronizationStatus.InProcess);
                            }
                        }
                        if (GeneralDeclaration.objUserSyncDownload.UserWHRManagementLastCount > 0)
                        {
                            if (downloadSyncRequest.UserWHRManagementLastCount == GeneralDeclaration.objUserSyncDownload.UserWHRManagementLastCount)
                            {
                                isRecordCountMatched = true;
                                // The history detail for this table is recorded under the
                                // UserWHRManagement member of MedicationTableList.
                                AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList.UserWHRManagement, (int)SynchronizationStatus.Success);
                            }
                            else
                            {
                                isRecordCountMatched = false;
                                AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList.UserWHRManagement, (int)SynchronizationStatus.InProcess);
                            }
                        }

                        // The sleep tables are checked as a pair, master first and then details,
                        // each on its own count.
                        if (GeneralDeclaration.objUserSyncDownload.SleepMasterLastCount > 0)
                        {
                            if (downloadSyncRequest.SleepMasterLastCount == GeneralDeclaration.objUserSyncDownload.SleepMasterLastCount)
                            {
                                isRecordCountMatched = true;
                                AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList.SleepMaster, (int)SynchronizationStatus.Success);
                            }
                            else
                            {
                                isRecordCountMatched = false;
                                AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList.SleepMaster, (int)SynchronizationStatus.InProcess);
                            }
                        }

                        if (GeneralDeclaration.objUserSyncDownload.SleepDetailsLastCount > 0)
                        {
                            if (downloadSyncRequest.SleepDetailsLastCount == GeneralDeclaration.objUserSyncDownload.SleepDetailsLastCount)
                            {
                                isRecordCountMatched = true;
                                AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList.SleepDetails, (int)SynchronizationStatus.Success);
                            }
                            else
                            {
                                isRecordCountMatched = false;
                                AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList.SleepDetails, (int)SynchronizationStatus.InProcess);
                            }
                        }

                        // The count property is the singular POMeasurementLastCount, but the
                        // detail is recorded under the plural POMeasurements member.
                        if (GeneralDeclaration.objUserSyncDownload.POMeasurementLastCount > 0)
                        {
                            if (downloadSyncRequest.POMeasurementLastCount == GeneralDeclaration.objUserSyncDownload.POMeasurementLastCount)
                            {
                                isRecordCountMatched = true;
                                AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList.POMeasurements, (int)SynchronizationStatus.Success);
                            }
                            else
                            {
                                isRecordCountMatched = false;
                                AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList.POMeasurements, (int)SynchronizationStatus.InProcess);
                            }
                        }

                        // The PulseMeasurements table is checked on the same rule; the count
                        // property and the table member share one name.
                        if (GeneralDeclaration.objUserSyncDownload.PulseMeasurementsLastCount > 0)
                        {
                            if (downloadSyncRequest.PulseMeasurementsLastCount == GeneralDeclaration.objUserSyncDownload.PulseMeasurementsLastCount)
                            {
                                isRecordCountMatched = true;
                                AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList.PulseMeasurements, (int)SynchronizationStatus.Success);
                            }
                            else
                            {
                                isRecordCountMatched = false;
                                AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList.PulseMeasurements, (int)SynchronizationStatus.InProcess);
                            }
                        }

                        // This check compares MedicationLastCount, the same pair of counts as the
                        // Medication check above, and records the result under Medication again.
                        if (GeneralDeclaration.objUserSyncDownload.MedicationLastCount > 0)
                        {
                            if (downloadSyncRequest.MedicationLastCount == GeneralDeclaration.objUserSyncDownload.MedicationLastCount)
                            {
                                isRecordCountMatched = true;
                                AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList.Medication, (int)SynchronizationStatus.Success);
                            }
                            else
                            {
                                isRecordCountMatched = false;
                                AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList.Medication, (int)SynchronizationStatus.InProcess);
                            }
                        }

                        // The singular TemperatureMeasurementLastCount is recorded under the
                        // plural TemperatureMeasurements member.
                        if (GeneralDeclaration.objUserSyncDownload.TemperatureMeasurementLastCount > 0)
                        {
                            if (downloadSyncRequest.TemperatureMeasurementLastCount == GeneralDeclaration.objUserSyncDownload.TemperatureMeasurementLastCount)
                            {
                                isRecordCountMatched = true;
                                AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList.TemperatureMeasurements, (int)SynchronizationStatus.Success);
                            }
                            else
                            {
                                isRecordCountMatched = false;
                                AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList.TemperatureMeasurements, (int)SynchronizationStatus.InProcess);
                            }
                        }

                        if (GeneralDeclaration.objUserSyncDownload.TemperatureSettingsLastCount > 0)
                        {
                            if (downloadSyncRequest.TemperatureSettingsLastCount == GeneralDeclaration.objUserSyncDownload.TemperatureSettingsLastCount)
                            {
                                isRecordCountMatched = true;
                                AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList.TemperatureSettings, (int)SynchronizationStatus.Success);
                            }
                            else
                            {
                                isRecordCountMatched = false;
                                AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList.TemperatureSettings, (int)SynchronizationStatus.InProcess);
                            }
                        }

                        // The UserProfilePicLastCount comparison is recorded under
                        // UserProfilePicture, the last table checked and therefore the last one
                        // that can set isRecordCountMatched.
                        if (GeneralDeclaration.objUserSyncDownload.UserProfilePicLastCount > 0)
                        {
                            if (downloadSyncRequest.UserProfilePicLastCount == GeneralDeclaration.objUserSyncDownload.UserProfilePicLastCount)
                            {
                                isRecordCountMatched = true;
                                AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList.UserProfilePicture, (int)SynchronizationStatus.Success);
                            }
                            else
                            {
                                isRecordCountMatched = false;
                                AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList.UserProfilePicture, (int)SynchronizationStatus.InProcess);
                            }
                        }

                        // All collected details are saved in one call after every table has been
                        // compared. The true argument goes to InsertUpdateSyncHistoryDetail
                        // together with the list built during this upload.
                        synchronizationService.InsertUpdateSyncHistoryDetail(synchronizationHistoryDetailListUpload, true);

                        // The overall history row gets Success or InProcess from the final value
                        // of isRecordCountMatched, not from a scan of every detail, so it can read
                        // Success while an earlier table is still InProcess.
                        patientService.UpdatesynchronizationHistory(isRecordCountMatched ? (int)SynchronizationStatus.Success : (int)SynchronizationStatus.InProcess, syncHistoryId);

                        // When no table had a positive local count, the list is empty and the
                        // queue is kept, even though the upload itself succeeded.
                        if (synchronizationHistoryDetailListUpload != null && synchronizationHistoryDetailListUpload.Count > 0)
                        {
                            // Finds the first detail not marked Success. Convert.ToInt32 turns the
                            // enum into its underlying integer so that it can be compared with the
                            // stored UploadStatus.
                            SynchronizationHistoryDetails objPendingSynchronizationHistoryDetails = synchronizationHistoryDetailListUpload.Where(s => s.UploadStatus != Convert.ToInt32(SynchronizationStatus.Success)).FirstOrDefault();
                            // A null here means every recorded detail succeeded, which is the only
                            // case in which the patient's queued entries are removed.
                            if (objPendingSynchronizationHistoryDetails == null)
                            {
                                // Queue rows are deleted by patient id, using the patient
                                // currently selected in GeneralDeclaration, not an id carried in
                                // the upload payload.
                                synchronizationService.DeletefromSynchronizationQueueTableByPatientID(GeneralDeclaration.currentSelectedPatientId);
                            }
                        }
                    }
                }
                else
                {
                    // IsRequestFailed is set only for a non-success HTTP status. Exceptions and
                    // the missing-token case return false without setting it.
                    IsRequestFailed = true;
                    return false;
                }
                // Returns the flag as left by the last table comparison that ran, or true when no
                // comparison ran.
                return isRecordCountMatched;
            }
            catch (Exception ex)
            {
                // Every exception, including those from deserialization and the service calls, is
                // written to the application error log and reported as false, so nothing
                // propagates to the caller.
                HelperMethods.ErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return false;
            }
        }



        #endregion

        #region "Download Request"

        /// <summary>
        /// Asks the cloud service for data using the given SyncDownload request. Returns the
        /// deserialized Synchronization on success, and null when a required token is missing, the
        /// status is not a success, the body deserializes to null or an exception occurs. Callers
        /// can tell these cases apart only through IsRequestFailed, which is set for a non-success
        /// status alone.
        /// </summary>
        public Synchronization DownloadRequest(SyncDownload downloadSyncRequest, string Token = "")
        {
            try
            {
                HelperClass objHelperClass = new HelperClass();
                // Same token guard as the upload: with a required token missing, no request is
                // sent and IsRequestFailed is not touched.
                if (GeneralDeclaration.IsTokenRequired && Token == string.Empty)
                {
                    return null;
                }
                // When the helper has not attached the token, the raw token is added as the
                // Authorization header below for authorised setups, as in the upload path.
                HttpClient httpClient = objHelperClass.GetHttpClientObject(GeneralDeclaration.IsTokenRequired, Token);
                if (GeneralDeclaration.IsTokenAuthorised && !GeneralDeclaration.IsTokenRequired)
                    httpClient.DefaultRequestHeaders.Add("Authorization", Token);
                // Set before the POST, since HttpClient rejects Timeout changes after its first
                // request.
                httpClient.Timeout = new TimeSpan(0, 10, 0);
                HttpResponseMessage httpResponse = null;
                Synchronization synchronization = null;
                // Blocks on .Result until the response arrives or the ten-minute timeout ends in
                // an exception that the catch block handles.
                httpResponse = httpClient.PostAsJsonAsync("Synchronization/PostDownloadDataFromCloud/", downloadSyncRequest).Result;
                // On success the body is deserialized directly; no per-table counts are checked on
                // this path.
                if (httpResponse.IsSuccessStatusCode)
                {
                    var result = httpResponse.Content.ReadAsStringAsync().Result;
                    StringReader stringReader = new StringReader(result);
                    JsonTextReader reader = new JsonTextReader(stringReader);
                    // Newtonsoft.Json fills the Synchronization object from the whole response
                    // body. A body of null or an empty body leaves synchronization null, the same
                    // value the failure paths return.
                    synchronization = new JsonSerializer().Deserialize<Synchronization>(reader);
                }
                else
                {
                    // Marks the failure for the caller; synchronization stays null and is returned
                    // below.
                    IsRequestFailed = true;
                }
                // Null here means either a non-success status or an empty reply, and
                // IsRequestFailed tells these two apart.
                return synchronization;
            }
            catch (Exception ex)
            {
                // Errors are logged to the application error log file and turned into a null
                // result rather than rethrown.
                HelperMethods.ErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        #endregion

        #region "Background worker Completed Event handler"

        private void SynchronizationWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

        }

        #endregion
    }
}
