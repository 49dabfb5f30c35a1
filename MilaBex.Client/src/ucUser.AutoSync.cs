/*
 * Drives one automatic synchronisation run of the selected patient's data for ucUser.
 * AutoSynMethod checks connectivity and the shared flags, records a sync-history row, optionally
 * obtains a token, and starts an upload and a download BackgroundWorker side by side. State is
 * shared through GeneralDeclaration flags (IsAnySyncIsWorking, IsAutoSyncIsWorking,
 * IsRequestFailed, IsTokenAuthorised) and through fields of the partial class such as
 * syncHistoryId, Token and the two workers. refreshCurrentRenderingPageAfterAutoSync reads
 * downloadResponseForRefreshPage and reloads only the page on screen, and only when that result
 * holds rows the page shows. CheckAvailableAccessTokenIsExpiredOrNot asks the central API to
 * confirm the stored access token, while resetAutoSyncFlag and killAutoSync return the shared
 * flags to idle.
 */
using MilaBex.Client.HelperClasses;
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using MilaBex.Core.Utility;
using MilaBex.Service;
using System;
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls; 

namespace MilaBex.Client
{
    public partial class ucUser : UserControl
    {

        #region AutoSyncMethod
        /// <summary>
        /// Starts one synchronisation run when the machine is online; with no connection it returns
        /// without touching any state. It sets WPF controls (btnSynchronization, the busy
        /// indicator), so it has to run on the UI thread; the transfer itself happens on the two
        /// workers it starts.
        /// </summary>
        public void AutoSynMethod()
        {
            if (new HelperClass().IsConnectedToInternet())
            {
                try
                {
                    // IsRequestFailed makes the method skip exactly one run: with the flag true
                    // nothing starts and the outer else only clears it. Example: call 1 sees true
                    // and resets it to false; call 2 sees false and syncs.
                    if (!GeneralDeclaration.IsRequestFailed)
                    {
                        bool isKeepFlowContinue = true;
                        // When version comparison is on, CheckReleaseSyncVersion decides whether
                        // to go on; a false result returns before any flag, button or history row
                        // is changed, so nothing has to be undone.
                        if (GeneralDeclaration.IsCompareSyncVersion)
                            isKeepFlowContinue = new HelperClass().CheckReleaseSyncVersion();

                        if (isKeepFlowContinue)
                        {
                            // Per-run state is reset before the history insert, so if
                            // InsertsynchronizationHistory throws, syncHistoryId is still 0 and
                            // the catch updates id 0 rather than the previous run's row.
                            overallfailstatus = false;
                            syncHistoryId = 0;
                            // The button is disabled and IsAnySyncIsWorking raised before the
                            // workers exist; both the token-rejection branch and the catch undo
                            // these two steps because no worker will start on those paths.
                            btnSynchronization.IsEnabled = false;
                            GeneralDeclaration.IsAnySyncIsWorking = true;
                            patientService = new PatientService();
                            // The returned id is kept in syncHistoryId so the failure paths below
                            // update the same row this run created.
                            syncHistoryId = patientService.InsertsynchronizationHistory(GeneralDeclaration.currentSelectedPatientId);

                            // Fresh workers are built on every run and their handlers attached
                            // before RunWorkerAsync; both support cancellation so killAutoSync can
                            // signal them.
                            datauplodWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
                            datauplodWorker.DoWork += datauplodWorker_DoWork;
                            datauplodWorker.RunWorkerCompleted += datauplodWorker_RunWorkerCompleted;

                            datadownloadWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
                            datadownloadWorker.DoWork += datadownloadWorker_DoWork;
                            datadownloadWorker.RunWorkerCompleted += datadownloadWorker_RunWorkerCompleted;

                            // With tokens required, GenerateToken fills objClientCallDownload,
                            // which is read right after it; without tokens the workers start
                            // straight away and the busy indicator is not raised.
                            if (GeneralDeclaration.IsTokenRequired)
                            {
                                GenerateToken();

                                // Sync runs only when GenerateToken left a non-empty access token
                                // and the server reports the user as Valid. Otherwise neither
                                // worker starts, the history row is marked failed and the sync
                                // button and IsAnySyncIsWorking are released.
                                if (objClientCallDownload != null && objClientCallDownload.CurrentAccessToken != Guid.Empty
                                    && objClientCallDownload.userStatus.Equals(UserStatus.Valid.ToString(), StringComparison.CurrentCultureIgnoreCase))
                                {
                                    //Save Client Details
                                    Token = objClientCallDownload.LoginPlatform.ToString() + "#" + objClientCallDownload.FinalIdentifier.ToString() + "#" + objClientCallDownload.CurrentAccessToken.ToString();

                                    // The expiration is read with .Value, so a null expiration
                                    // throws InvalidOperationException and control goes to the
                                    // catch, which writes status 4 for this run.
                                    UpdateUserSyncSetting(objClientCallDownload.AccessTokenExpirationDateTime.Value, GeneralDeclaration.currentSelectedPatientId, GeneralDeclaration.currentPatientDetails.DeviceId, objClientCallDownload.CurrentAccessToken.ToString(), objClientCallDownload.SyncIntervalTime);

                                    // The busy indicator is raised only on this token path.
                                    if (!SynchronizationBusyIndicator.IsBusy)
                                        SynchronizationBusyIndicator.IsBusy = true;

                                    // Both workers are started back to back and run concurrently;
                                    // nothing here makes the upload finish before the download
                                    // begins.
                                    GeneralDeclaration.IsAutoSyncIsWorking = true;
                                    datauplodWorker.RunWorkerAsync();
                                    datadownloadWorker.RunWorkerAsync();
                                }
                                else
                                {
                                    patientService.UpdatesynchronizationHistory(4, syncHistoryId);
                                    btnSynchronization.IsEnabled = true;
                                    GeneralDeclaration.IsAnySyncIsWorking = false;
                                }
                            }
                            else
                            {
                                // Same start sequence as the token path, but without saving client
                                // details, updating the user sync settings or showing the busy
                                // indicator.
                                GeneralDeclaration.IsAutoSyncIsWorking = true;
                                datauplodWorker.RunWorkerAsync();
                                datadownloadWorker.RunWorkerAsync();
                            }
                        }
                        else
                        {
                            if (GeneralDeclaration.IsRequestFailed)
                            {
                            }
                            else
                            {
                                //Update Only Sync Flag
                                GeneralDeclaration.IsRequestFailed = false;
                            }
                        }
                    }
                    else
                    {
                        //Update Only Sync Flag
                        GeneralDeclaration.IsRequestFailed = false;
                    }
                }
                catch (Exception exc)
                {
                    // Any exception in the try, for example from InsertsynchronizationHistory,
                    // GenerateToken or the settings update, lands here; it writes status 4 as the
                    // token-rejection branch does, re-enables the button and clears
                    // IsAnySyncIsWorking before logging.
                    patientService.UpdatesynchronizationHistory(4, syncHistoryId);
                    btnSynchronization.IsEnabled = true;
                    GeneralDeclaration.IsAnySyncIsWorking = false;
                    HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, exc);
                }
            }
            //No Internet Conectivity
            else
            {
            }
        }

        /// <summary>
        /// Returns true only when the central API's LoginToAPI answer carries the same access token
        /// that is stored in the user sync settings for the current patient. No patient selected
        /// (id 0 or less), missing settings, a null stored token, a non-success HTTP status or an
        /// unreadable body all give false. IsTokenAuthorised is cleared at entry and set again only
        /// on the true path.
        /// </summary>
        public bool CheckAvailableAccessTokenIsExpiredOrNot()
        {
            GeneralDeclaration.IsTokenAuthorised = false;
            string AccessToken = string.Empty;

            UserSyncSettings _userSyncSettings;
            if (GeneralDeclaration.currentSelectedPatientId > 0)
            {
                HelperClass helperClass = new HelperClass();
                ClientCallDetails objClientCall = helperClass.GetClientCallDetails();
                SettingsService _settingsService = new SettingsService();
                _userSyncSettings = _settingsService.SelectUserSyncSettingsByPatientID(GeneralDeclaration.currentSelectedPatientId);
                if (_userSyncSettings == null || _userSyncSettings.AccessToken == null)
                    return false;
                AccessToken = _userSyncSettings.AccessToken == string.Empty ? "" : _userSyncSettings.AccessToken;

                // tk has the same platform#identifier#token layout as Token in AutoSynMethod and
                // is sent verbatim as the Authorization header.
                string tk = objClientCall.LoginPlatform.ToString() + "#" + objClientCall.FinalIdentifier.ToString() + "#" + AccessToken.ToString();


                // A new HttpClient is built per call, accepting JSON, with its base address from
                // GeneralDeclaration.EvmeriaHealthManagerCentralWebAPI. The relative path of the
                // POST is resolved against it, so if that address lacks a trailing slash its last
                // path segment is replaced.
                HttpClient httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                httpClient.DefaultRequestHeaders.Add("Authorization", tk);
                httpClient.BaseAddress = new Uri(GeneralDeclaration.EvmeriaHealthManagerCentralWebAPI);

                // The stored token string is converted to a Guid and placed in the request body as
                // the call's access token.
                objClientCall.AccessToken = AccessToken.ConvertToGuid();
                if (ExtensionMethods.ConvertToString(objClientCall.Password) != string.Empty)
                    objClientCall.Password = ExtensionMethods.ConvertToString(objClientCall.Password);


                //Communication between Local DB to API
                if (objClientCall != null)
                {
                    HttpResponseMessage response = null;
                    // .Result blocks the calling thread until the POST completes; when called on
                    // the UI thread the window does not respond during that wait.
                    response = httpClient.PostAsJsonAsync<ClientCallDetails>("Common/LoginToAPI/", objClientCall).Result;
                    if (response.IsSuccessStatusCode)
                    {

                        var strContent = response.Content.ReadAsStringAsync().Result;

                        // The body is read as a string and deserialized with Newtonsoft.Json into
                        // LoginAccessToken; a null result takes the else branch and ends in false.
                        System.IO.StringReader stringReader = new System.IO.StringReader(strContent);
                        Newtonsoft.Json.JsonTextReader txtReader = new Newtonsoft.Json.JsonTextReader(stringReader);
                        Newtonsoft.Json.JsonSerializer Serializer = new Newtonsoft.Json.JsonSerializer();
                        LoginAccessToken objLoginResponse = Serializer.Deserialize<LoginAccessToken>(txtReader);

                        if (objLoginResponse != null)
                        {
                            objClientCall.userStatus = objLoginResponse.UserStatus;
                            objClientCall.CurrentAccessToken = objLoginResponse.AccessToken.ConvertToGuid();
                            
                                // The comparison is an ordinal string match: the server token
                                // passes through ConvertToGuid and Guid.ToString(), which gives
                                // the lowercase, hyphenated format, so a stored value in upper
                                // case or without hyphens yields false even for the same GUID.
                                // Only the token decides the result; the user status copied above
                                // is not consulted.
                                if (AccessToken == objClientCall.CurrentAccessToken.ToString())
                                {
                                    Token = tk;
                                    GeneralDeclaration.IsTokenAuthorised = true;
                                    return true;
                                }
                                else
                                    return false;
                        }
                        else
                        {
                            objClientCall.userStatus = UserStatus.None.ToString();
                            objClientCall.CurrentAccessToken = Guid.Empty;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
                // Reached only when the response body deserialized to null.
                return false;
            }
            else
                return false;

        }
        #endregion AutoSyncMethod

        /// <summary>
        /// Reloads the view of the selected tab category only when downloadResponseForRefreshPage
        /// holds at least one row of a kind that view shows; null or empty lists cause no reload.
        /// Afterwards, if StartTimerAfterUserCreation is set, auto sync is re-armed once.
        /// </summary>
        public void refreshCurrentRenderingPageAfterAutoSync()
        {
            // Within the device tab the branches are exclusive: only the branch for
            // CurrentSelectedDeviceClassName can match, and it reloads that class's tab control at
            // currentSelectedTabIndex.
            if (GeneralDeclaration.currentSelectedTabCategory == TabControlCatagory.DeviceClassTab)
            {
                // Master (for bp) 
                if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.BloodPressureMonitor &&
                    (downloadResponseForRefreshPage.bpMeasurement != null && downloadResponseForRefreshPage.bpMeasurement.Count > 0))
                {
                    App.tabControl.LoadUserControl(GeneralDeclaration.currentSelectedTabIndex, true);
                }

                // Master (for (scale, userWHR)) 
                else if ((GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.DiagnosticScaleMonitor &&
                    (downloadResponseForRefreshPage.scaleMeasurement != null && downloadResponseForRefreshPage.scaleMeasurement.Count > 0 ||
                    (downloadResponseForRefreshPage.userTargetWeight != null && downloadResponseForRefreshPage.userTargetWeight.Count > 0 ||
                    (downloadResponseForRefreshPage.userWHRManagements != null && downloadResponseForRefreshPage.userWHRManagements.Count > 0)))))
                {
                    App.scaleTabControl.LoadUserControl(GeneralDeclaration.currentSelectedTabIndex, true);
                }
                else if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.BloodGlucoseMonitor &&
                    (downloadResponseForRefreshPage.glucoseMeasurement != null && downloadResponseForRefreshPage.glucoseMeasurement.Count > 0))
                {
                    App.glucoseTabControl.LoadUserControl(GeneralDeclaration.currentSelectedTabIndex, true);
                }
                else if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.ActivitySensor && 
                    ((downloadResponseForRefreshPage.asMeasurement != null && downloadResponseForRefreshPage.asMeasurement.Count > 0) ||
                    (downloadResponseForRefreshPage.asMeasurementDetails != null && downloadResponseForRefreshPage.asMeasurementDetails.Count > 0)))
                {
                    App.asTabControl.LoadUserControl(GeneralDeclaration.currentSelectedTabIndex, true);
                }
                else if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.Sleep &&
                    ((downloadResponseForRefreshPage.SleepMaster != null && downloadResponseForRefreshPage.SleepMaster.Count > 0) ||
                    (downloadResponseForRefreshPage.SleepDetails != null && downloadResponseForRefreshPage.SleepDetails.Count > 0)))
                {
                    App.sleepTabControl.LoadUserControl(GeneralDeclaration.currentSelectedTabIndex, true);
                }
                else if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.PulseOximeter &&
                    (downloadResponseForRefreshPage.POMeasurements != null && downloadResponseForRefreshPage.POMeasurements.Count > 0))
                {
                    App.pulseOximeterTabControl.LoadUserControl(GeneralDeclaration.currentSelectedTabIndex, true);
                }
                else if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.Temperature &&
                    (downloadResponseForRefreshPage.TemperatureMeasurements != null && downloadResponseForRefreshPage.TemperatureMeasurements.Count > 0))
                {
                    // Unlike the other device branches, the temperature tab control is called with
                    // the index alone.
                    App.temperatureTabControl.LoadUserControl(GeneralDeclaration.currentSelectedTabIndex);
                }
                else if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.Pulse &&
                  (downloadResponseForRefreshPage.PulseMeasurements != null && downloadResponseForRefreshPage.PulseMeasurements.Count > 0))
                {
                    App.pulseTabControl.LoadUserControl(GeneralDeclaration.currentSelectedTabIndex, true);
                }
            }
            else if (GeneralDeclaration.currentSelectedTabCategory == TabControlCatagory.UserProfileTab)
            {
                // tabIndex is SelectedIndex minus one with -1 clamped to 0, so SelectedIndex 0 and
                // 1 both map to the user page (0), and SelectedIndex 4 maps to 3, the glucose
                // settings. A SelectedIndex of -1 gives -2 and matches no page.
                int tabIndex = App.profileTabControl.tbUserProfileMainControl.SelectedIndex - 1 == -1 ? 0 : App.profileTabControl.tbUserProfileMainControl.SelectedIndex - 1;
                //user
                if (App.user != null && tabIndex == 0 && ((downloadResponseForRefreshPage.userDetails != null && downloadResponseForRefreshPage.userDetails.Count > 0) ||
                        (downloadResponseForRefreshPage.UserProfilePicture != null && downloadResponseForRefreshPage.UserProfilePicture.Count > 0)))
                {
                    App.user.DoPageLoad();
                }

                //BP Settings
                if (App.bpSettings != null && tabIndex == 1 &&
             ((downloadResponseForRefreshPage.deviceClassDurationSettings != null && downloadResponseForRefreshPage.deviceClassDurationSettings.Count > 0) ||
                             (downloadResponseForRefreshPage.userDevices != null && downloadResponseForRefreshPage.userDevices.Count > 0) ||
                             (downloadResponseForRefreshPage.devices != null && downloadResponseForRefreshPage.devices.Count > 0)))
                {
                        App.bpSettings.DoPageLoad();
                }

                //Balance Scale Settings
                if (App.scaleSettings != null && tabIndex == 2 &&
                   ((downloadResponseForRefreshPage.userDevices != null && downloadResponseForRefreshPage.userDevices.Count > 0) ||
                               (downloadResponseForRefreshPage.devices != null && downloadResponseForRefreshPage.devices.Count > 0)))
                {
                    App.scaleSettings.DoPageLoad();
                }

                //Glucose Settings
                if (App.glucoseSettings != null && tabIndex == 3 &&
                  ((downloadResponseForRefreshPage.deviceClassDurationSettings != null && downloadResponseForRefreshPage.deviceClassDurationSettings.Count > 0) ||
                                (downloadResponseForRefreshPage.glucoseSettings != null && downloadResponseForRefreshPage.glucoseSettings.Count > 0)))
                {
                    
                        App.glucoseSettings.DoPageLoad();
                   
                }

                //AS Settings
                if (App.ASSetting != null && tabIndex == 4 && (downloadResponseForRefreshPage.asSettings != null && downloadResponseForRefreshPage.asSettings.Count > 0))
                {
                    App.ASSetting.DoPageLoad();
                }
                //Temperature Settings
                if (App.temperatureSettings != null && tabIndex == 6 && (downloadResponseForRefreshPage.TemperatureSettings != null && downloadResponseForRefreshPage.TemperatureSettings.Count > 0))
                {
                    App.temperatureSettings.DoPageLoad();
                }

            }
            else if (GeneralDeclaration.currentSelectedTabCategory == TabControlCatagory.Diary)
            {
                // && binds tighter than ||, so this reads as (Diary and bp rows) or any of the
                // other lists. This branch is entered only for Diary, so the category test is
                // always true and any non-empty list reloads the dashboard.
                if (GeneralDeclaration.currentSelectedTabCategory == TabControlCatagory.Diary &&
                    (downloadResponseForRefreshPage.bpMeasurement != null && downloadResponseForRefreshPage.bpMeasurement.Count > 0) ||
                     (downloadResponseForRefreshPage.scaleMeasurement != null && downloadResponseForRefreshPage.scaleMeasurement.Count > 0) ||
                     (downloadResponseForRefreshPage.userWHRManagements != null && downloadResponseForRefreshPage.userWHRManagements.Count > 0) ||
                     (downloadResponseForRefreshPage.userTargetWeight != null && downloadResponseForRefreshPage.userTargetWeight.Count > 0) ||
                     (downloadResponseForRefreshPage.glucoseMeasurement != null && downloadResponseForRefreshPage.glucoseMeasurement.Count > 0) ||
                     (downloadResponseForRefreshPage.asMeasurement != null && downloadResponseForRefreshPage.asMeasurement.Count > 0) ||
                     (downloadResponseForRefreshPage.asMeasurementDetails != null && downloadResponseForRefreshPage.asMeasurementDetails.Count > 0) ||
                     (downloadResponseForRefreshPage.SleepMaster != null && downloadResponseForRefreshPage.SleepMaster.Count > 0) ||
                     (downloadResponseForRefreshPage.SleepDetails != null && downloadResponseForRefreshPage.SleepDetails.Count > 0) ||
                     (downloadResponseForRefreshPage.POMeasurements != null && downloadResponseForRefreshPage.POMeasurements.Count > 0) ||
                     (downloadResponseForRefreshPage.PulseMeasurements != null && downloadResponseForRefreshPage.PulseMeasurements.Count > 0) ||
                     (downloadResponseForRefreshPage.TemperatureMeasurements != null && downloadResponseForRefreshPage.TemperatureMeasurements.Count > 0) ||
                    (downloadResponseForRefreshPage.glucoseSettings != null && downloadResponseForRefreshPage.glucoseSettings.Count > 0) ||
                    (downloadResponseForRefreshPage.TemperatureSettings != null && downloadResponseForRefreshPage.TemperatureSettings.Count > 0))
                {
                    if (App.dashBoard != null)
                        App.dashBoard.DoPageLoad();
                }

            }
            else if (GeneralDeclaration.currentSelectedTabCategory == TabControlCatagory.Medication)
            {
                // Same precedence as the Diary test: either medication master rows or medication
                // rows reload the medication view, which is skipped when App.medicationData is
                // null.
                if (GeneralDeclaration.currentSelectedTabCategory == TabControlCatagory.Medication &&
                    (downloadResponseForRefreshPage.medicationsMaster != null && downloadResponseForRefreshPage.medicationsMaster.Count > 0) ||
                     (downloadResponseForRefreshPage.medication != null && downloadResponseForRefreshPage.medication.Count > 0))
                {
                    if (App.medicationData != null)
                        App.medicationData.DoPageLoad();
                }
            }
            else if (GeneralDeclaration.currentSelectedTabCategory == TabControlCatagory.Diary)
            {
                if (GeneralDeclaration.currentSelectedTabCategory == TabControlCatagory.Diary &&
                    (downloadResponseForRefreshPage.bpMeasurement != null && downloadResponseForRefreshPage.bpMeasurement.Count > 0) ||
                    (downloadResponseForRefreshPage.scaleMeasurement != null && downloadResponseForRefreshPage.scaleMeasurement.Count > 0) ||
                    (downloadResponseForRefreshPage.userWHRManagements != null && downloadResponseForRefreshPage.userWHRManagements.Count > 0) ||
                    (downloadResponseForRefreshPage.userTargetWeight != null && downloadResponseForRefreshPage.userTargetWeight.Count > 0) ||
                    (downloadResponseForRefreshPage.glucoseMeasurement != null && downloadResponseForRefreshPage.glucoseMeasurement.Count > 0) ||
                    (downloadResponseForRefreshPage.asMeasurement != null && downloadResponseForRefreshPage.asMeasurement.Count > 0) ||
                    (downloadResponseForRefreshPage.asMeasurementDetails != null && downloadResponseForRefreshPage.asMeasurementDetails.Count > 0) ||
                    (downloadResponseForRefreshPage.SleepMaster != null && downloadResponseForRefreshPage.SleepMaster.Count > 0) ||
                    (downloadResponseForRefreshPage.SleepDetails != null && downloadResponseForRefreshPage.SleepDetails.Count > 0) ||
                    (downloadResponseForRefreshPage.POMeasurements != null && downloadResponseForRefreshPage.POMeasurements.Count > 0) ||
                    (downloadResponseForRefreshPage.PulseMeasurements != null && downloadResponseForRefreshPage.PulseMeasurements.Count > 0) ||
                    (downloadResponseForRefreshPage.TemperatureMeasurements != null && downloadResponseForRefreshPage.TemperatureMeasurements.Count > 0) ||
                    (downloadResponseForRefreshPage.glucoseSettings != null && downloadResponseForRefreshPage.glucoseSettings.Count > 0) ||
                    (downloadResponseForRefreshPage.TemperatureSettings != null && downloadResponseForRefreshPage.TemperatureSettings.Count > 0) ||
                     (downloadResponseForRefreshPage.medicationsMaster != null && downloadResponseForRefreshPage.medicationsMaster.Count > 0) ||
                     (downloadResponseForRefreshPage.medication != null && downloadResponseForRefreshPage.medication.Count > 0) ||
                     (downloadResponseForRefreshPage.measurementMedicationRef != null && downloadResponseForRefreshPage.measurementMedicationRef.Count > 0))
                {
                    DiaryDataView diaryDataView = new DiaryDataView();
                    App.MainPageNavigationBorder.Child = diaryDataView;
                }

            }

            // The flag is cleared first so this block runs once per setting, and the shared flags
            // are reset before activateAutoSyncForCloudUser so the header starts from an idle
            // state.
            if (GeneralDeclaration.StartTimerAfterUserCreation)
            {
                //If keep alive started after creating user then again activate autoSync
                GeneralDeclaration.StartTimerAfterUserCreation = false;

                resetAutoSyncFlag();

                App.ucHeader.activateAutoSyncForCloudUser();
            }
        }

        /// <summary>
        /// Returns the shared sync state to idle: no auto or other sync marked running, token not
        /// authorised, and DefaultSyncIntervalTime back to 60. It cancels nothing itself;
        /// killAutoSync pairs it with worker cancellation.
        /// </summary>
        public void resetAutoSyncFlag()
        {
            GeneralDeclaration.IsAutoSyncIsWorking = false;
            GeneralDeclaration.DefaultSyncIntervalTime = 60;
            GeneralDeclaration.IsAnySyncIsWorking = false;
            GeneralDeclaration.IsTokenAuthorised = false;
        }

        /// <summary>
        /// CancelAsync only requests cancellation. The sync workers are made with
        /// WorkerSupportsCancellation, so both get the request, and their completed handlers
        /// then skip the completion step. Any exception is swallowed here so the flags are always
        /// reset.
        /// </summary>
        public void killAutoSync()
        {
            try
            {
                // A worker field is null if no sync has created it yet, so CancelAsync is called
                // only on workers that exist.
                if (datauplodWorker != null)
                    datauplodWorker.CancelAsync();
                if (datadownloadWorker != null)
                    datadownloadWorker.CancelAsync();
            }
            catch (Exception)
            {
                
            }
            // Flags are reset right away; a running worker's DoWork makes one call and goes on to
            // its end, but its completion no longer counts towards a sync.
            resetAutoSyncFlag();
        }
    }
}
