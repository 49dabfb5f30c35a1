/*
 * Runs the cloud synchronization side of the user screen. Two BackgroundWorkers prepare the
 * download and upload requests, and their completion handlers share the isUploadComplete and
 * isDownloadComplete flags, so the handler that finishes second calls UploadDownloadCompleted,
 * which records the outcome, reloads settings and re-enables the sync button. The login helpers
 * GenerateToken and GenerateDeviceId call the cloud API and branch on the returned user status,
 * which can delete the local patient or reset its identifier. ProcessExistingCloudUser stores a
 * cloud user locally, gets a device id, writes its sync settings and then starts a sync.
 */
namespace MilaBex.Client
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using MilaBex.Core;
    using MilaBex.Core.Entity;
    using static MilaBex.Core.Enums;
    using MilaBex.Core.Utility;
    using MilaBex.Service;
    using System.IO;
    using System.ComponentModel;
    using Newtonsoft.Json;
    using Client.Modules.User;
    using Core;
    using Client.HelperClasses;

    /// <summary>
    /// ucUser.xaml  interaction logic
    /// </summary>
    public partial class ucUser : UserControl
    {
        /// <summary>
        /// Marks the download half as done. If the upload half has already set its flag, this
        /// handler finishes the whole sync. For example, if the upload ends first, isUploadComplete
        /// is already true here, so both flags are cleared and completion runs once.
        /// </summary>
        private void datadownloadWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A worker that killAutoSync cancelled finishes without counting towards a sync.
            if (((BackgroundWorker)sender).CancellationPending)
                return;
            // Below condition is true when Both Pc Service and Tablet Service Finished syncing the data.
            isDownloadComplete = true;
            // If the workers were started from the UI thread, both completion handlers run on it,
            // so the two flags are checked and set by one handler at a time.
            if (isUploadComplete && isDownloadComplete)
            {
                // Clears both flags before finishing, so the next upload/download pair starts
                // counting from false.
                isUploadComplete = false;
                isDownloadComplete = false;
                UploadDownloadCompleted();
                resetAutoSyncFlag();

                // Only the download handler refreshes the rendered page, and only when a download
                // response was kept for that purpose. The upload handler has no such step.
                if (downloadResponseForRefreshPage != null)
                    refreshCurrentRenderingPageAfterAutoSync();
            }
        }

        private void datadownloadWorker_DoWork(object sender, DoWorkEventArgs e)
        {
             // Runs on the worker thread. Whatever SetDownloadRequestObject leaves in shared
             // fields is read later by the completion handlers.
             SetDownloadRequestObject();           
        }


        /// <summary>
        /// Mirrors the download handler for the upload half. A cancelled worker returns without
        /// setting its flag, so a cancelled pair never reaches UploadDownloadCompleted.
        /// </summary>
        private void datauplodWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (((BackgroundWorker)sender).CancellationPending)
                return;
            // Below condition is true when Both Pc Service and Tablet Service Finished syncing the data.
            isUploadComplete = true;
            if (isUploadComplete && isDownloadComplete)
            {
                isUploadComplete = false;
                isDownloadComplete = false;
                UploadDownloadCompleted();
                resetAutoSyncFlag();
            }
        }

        private void datauplodWorker_DoWork(object sender, DoWorkEventArgs e)
        {
           // Runs on the worker thread and prepares the data to upload.
           SetDataForSynchronizationProcess();
        }

        /// <summary>
        /// Fetches the device id that the cloud assigns to this patient for the PC software and
        /// stores it locally. It returns the id, or an empty string when login returns nothing or
        /// any step throws. When a token is required, it first logs in with the patient's
        /// FinalIdentifier and logs out again at the end.
        /// </summary>
        public string GenerateDeviceId(Patient objPatient, int patientId)
		{
			try
			{
				var tempDeviceId = string.Empty;
				var helperClass = new HelperClass();
				ClientCallDetails objClientCall = null;
                string User = string.Empty;
                SelectedButton clientResponse;
                if (GeneralDeclaration.IsTokenRequired)
				{
					// Sets the selected patient id before logging in, so code that reads the
					// global during login sees this patient.
					GeneralDeclaration.currentSelectedPatientId = patientId;
					objClientCall = helperClass.LogINToAPI(objPatient.FinalIdentifier.ConvertToGuid());

					if(objClientCall != null)
					{
						// A usable login needs both a non-empty access token and the Valid status.
						// Only then is the platform#identifier#token string built for the HTTP
						// client.
						if(objClientCall.CurrentAccessToken != Guid.Empty && objClientCall.userStatus.Equals(UserStatus.Valid.ToString(), StringComparison.CurrentCultureIgnoreCase))
						{
                            User = objClientCall.LoginPlatform.ToString() + "#" + objClientCall.FinalIdentifier.ToString() + "#" + objClientCall.CurrentAccessToken.ToString();
						}
						else if(objClientCall.userStatus.Equals(UserStatus.InValid.ToString(), StringComparison.CurrentCultureIgnoreCase))
						{
							OpenReEnterPasswordWindow();
                        }
						else if (objClientCall.userStatus.Equals(UserStatus.Locked.ToString(), StringComparison.CurrentCultureIgnoreCase))
						{
							App.ShowOkMsg(Application.Current.Resources["PasswordAttemptExceedsMessage"].ToString());
						}
						else if (objClientCall.userStatus.Equals(UserStatus.Deleted.ToString(), StringComparison.CurrentCultureIgnoreCase))
						{
							// Re-enables sync and clears the global busy flag before the modal
							// prompt, so the screen is usable whatever the user picks.
							btnSynchronization.IsEnabled = true;
							GeneralDeclaration.IsAnySyncIsWorking = false;
							clientResponse = App.ShowDeleteUserOptionMsg(Application.Current.Resources["ProfileNotExistsOncloudMessage"].ToString());

							// Ok removes the local patient and Cancel resets its cloud identifier.
							// Any other button, such as closing the box, does neither here.
							if (clientResponse.ToString().Equals(SelectedButton.Ok.ToString()))
							{
								DeletePatient(patientId);
							}
							else if(clientResponse.ToString().Equals(SelectedButton.Cancel.ToString()))
							{
								UpdatePatientFinalIdentifier(patientId);
							}
						}
					}
					else
					{
						// A null login result ends the method with an empty id, and no device-id
						// request or logout is made.
						tempDeviceId = string.Empty;
						return tempDeviceId;
					}
				}

                var httpClient = helperClass.GetHttpClientObject(GeneralDeclaration.IsTokenRequired, User.ConvertToString());

				HttpResponseMessage apiResponse = null;

                apiResponse = null;

                // The release number is left-padded to three digits. For example, VersionNr 7
                // becomes "007" and 42 becomes "042", while 1234 stays "1234" because PadLeft
                // never truncates.
                var api = string.Concat("User/GetDeviceIdForDevice?FinalIdentifier=", objPatient.FinalIdentifier, "&SoftwareType=", SoftwarePrefix.PC.ToString(), "&ReleaseVersion=", GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString().PadLeft(3, '0'));
				// Blocks the calling thread (here the UI thread when called from
				// ProcessExistingCloudUser) until the HTTP call and body read complete.
				apiResponse = httpClient.GetAsync(api).Result;


                if (apiResponse != null)
				{
					string apiResult = apiResponse.Content.ReadAsStringAsync().Result;
					var stringReader = new StringReader(apiResult);
					var jsonReader = new JsonTextReader(stringReader);
					var deserializer = new JsonSerializer();
					// The body is read as a single JSON string value. Whatever comes back is
					// written to the patient record as its device id.
					tempDeviceId =  deserializer.Deserialize<string>(jsonReader);
					patientService.UpdatePatientForDeviceId(patientId, tempDeviceId);
				}

				// Logs out only the session opened above. When an exception occurs before this
				// point, the catch skips the logout.
				if (GeneralDeclaration.IsTokenRequired && objClientCall != null)
					helperClass.LogOutToAPI(objClientCall);

				return tempDeviceId.ToString();
			}
			catch (Exception ex)
			{
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);

               return string.Empty;
            }

        }

        /// <summary>
        /// Adds one per-table download result to the pending detail list. Start time comes from the
        /// shared downloadStartTime field and end time is the moment of this call, so call it right
        /// after the table's download finishes.
        /// </summary>
        public void AddRecordInSynchronizationHistoryDetailList(MedicationTableList tableName, int count, int status)
        {
            synchronizationHistoryDetailList.Add(new SynchronizationHistoryDetails
            {
                DownloadStartTime = downloadStartTime,
                DownloadEndTime = DateTime.Now,
                SynchronizationHistoryID = syncHistoryId,
                TableName = tableName.ToString(),
                DownloadedRecords = count,
                DownloadStatus = status,

            });

        }

        /// <summary>
        /// Upload details carry only the table, the history id and the status, with no timing or
        /// record count.
        /// </summary>
        public void AddRecordInSynchronizationHistoryDetailListForUpload(MedicationTableList tableName, int status)
        {
            synchronizationHistoryDetailListUpload.Add(new SynchronizationHistoryDetails
            {
                TableName = tableName.ToString(),
                SynchronizationHistoryID = syncHistoryId,
                UploadStatus = status,
            });

        }

        /// <summary>
        /// Remembers the last synced history id per table for the selected patient. Convert.ToInt32
        /// throws OverflowException if count is outside the int range.
        /// </summary>
        public void AddRecordInSyncRecordHistoryList(MedicationTableList tableName, long count)
        {
            syncRecordHistoryList.Add(
                new SyncRecordHistory
                {
                    TableName = tableName.ToString(),
                    UserId= GeneralDeclaration.currentSelectedPatientId,
                    LastsyncHistoryID=Convert.ToInt32(count)
                });
        }

      
        #region [Methods]
        /// <summary>
        /// used to after Upload and Download completed it called
        /// </summary>
        public void UploadDownloadCompleted()
        {
            // Runs once per sync, after both workers have finished. A failed request takes
            // precedence; otherwise the download and upload results decide which history status is
            // written. The finish steps after the if/else re-enable the sync button, clear the
            // busy flag and log out the download session, but an exception in the try skips them.
            try
            {
                //Request has failed IsRequestFailed is ture for manually Sync 
                if (IsRequestFailed)
                {
                    IsRequestFailed = false;
                    // During auto sync every message box in this method is suppressed, and only
                    // the busy indicator and history are updated.
                    SynchronizationBusyIndicator.IsBusy = false;
                    if(!GeneralDeclaration.IsAutoSyncIsWorking)
                    App.ShowOkMsg(Application.Current.Resources["ServerRequest_Msg_Failed"].ToString());
                }
                else
                {
                    // The sync counts as successful only when the download and the upload both
                    // succeeded. For example, downloadStatus true with a failed upload still
                    // writes DownloadIsFailWithErrors.
                    if (downloadStatus && IsDataUploadedSucessfully)
                        overallfailstatus = false;
                    else
                        overallfailstatus = true;

                    SynchronizationBusyIndicator.IsBusy = false;

                    if (overallfailstatus)
                    {
                        patientService.UpdatesynchronizationHistory((int)SyncStatus.DownloadIsFailWithErrors, syncHistoryId);
                        if(!GeneralDeclaration.IsAutoSyncIsWorking)
                        App.ShowOkMsg(Application.Current.Resources["UserSynchronizationFail"].ToString());
                    }

                    else
                    {
                        patientService.UpdatesynchronizationHistory((int)SyncStatus.DownSuccess, syncHistoryId);
                        HelperClass helperClass = new HelperClass();

                        // Reloads the settings of all users and then of the current user, so the
                        // page reload below shows the downloaded values.
                        helperClass.SelectSettingsForAllUsers();
                        GeneralMethods.GetSettingsAndDevicesForCurrentUser(GeneralDeclaration.currentSelectedPatientId);

                        // When system settings were downloaded, the app is shut down and
                        // relaunched instead of reloading the page.
                        if (isSystemSettingUpdate)
                        {
                            if(!GeneralDeclaration.IsAutoSyncIsWorking)
                            App.ShowOkMsg(Application.Current.Resources["UserSynchronizationSuccess"] + " " + Application.Current.Resources["CloseMessage"].ToString());

                            GeneralDeclaration.quitApplicationFromMainForm = false;
                            Application.Current.Shutdown();
                            System.Windows.Forms.Application.Restart();
                        }
                        else
                        {
                            DoPageLoad();
                            if(!GeneralDeclaration.IsAutoSyncIsWorking)
                            App.ShowOkMsg(Application.Current.Resources["UserSynchronizationSuccess"].ToString());
                        }

                        RefreshHeaderCombo();
                        // Cleared so the next sync only restarts the app if it downloads settings
                        // again.
                        isSystemSettingUpdate = false;
                    }
                }
                btnSynchronization.IsEnabled = true;
                GeneralDeclaration.IsAnySyncIsWorking = false;
                // Closes the download session that GenerateToken opened and stored in
                // objClientCallDownload.
                if (objClientCallDownload != null && objClientCallDownload.CurrentAccessToken != null)
                {
                    var helperClass = new HelperClass();
                    helperClass.LogOutToAPI(objClientCallDownload);
                }
            }
            catch (Exception ex)
            {
                HelperMethods.ExcelErrorLog(GeneralDeclaration.applicationErrorLogFileName.ToString(), ex, "");
                if(!GeneralDeclaration.IsAutoSyncIsWorking)
                App.ShowErrorMsg(Application.Current.Resources["ServerRequest_Msg_Failed"].ToString(), "");
            }
        }

     

        /// <summary>
        /// used to generate token using username and password
        /// </summary>
        private void GenerateToken()
        {
            // Logs in with an empty Guid and keeps the session in objClientCallDownload, which
            // UploadDownloadCompleted later logs out. Each failing status re-enables the sync
            // button and clears the busy flag. A Valid status or a null result leaves both as they
            // are.
            Token = string.Empty;
            HelperClass helperClass = new HelperClass();
            objClientCallDownload = helperClass.LogINToAPI(default(Guid));
            if (objClientCallDownload != null)
            {
                if (objClientCallDownload.userStatus.Equals(UserStatus.InValid.ToString(), StringComparison.CurrentCultureIgnoreCase))
                {
                    btnSynchronization.IsEnabled = true;
                    GeneralDeclaration.IsAnySyncIsWorking = false;
                    OpenReEnterPasswordWindow();
                }
                else if (objClientCallDownload.userStatus.Equals(UserStatus.Locked.ToString(), StringComparison.CurrentCultureIgnoreCase))
                {
                    btnSynchronization.IsEnabled = true;
                    GeneralDeclaration.IsAnySyncIsWorking = false;
                    App.ShowOkMsg(Application.Current.Resources["PasswordAttemptExceedsMessage"].ToString());
                    // Unlike GenerateDeviceId, a Locked account here also removes the local
                    // patient after the message.
                    DeletePatient(patient.PatientID);
                }
                else if (objClientCallDownload.userStatus.Equals(UserStatus.Deleted.ToString(), StringComparison.CurrentCultureIgnoreCase))
                {
                    btnSynchronization.IsEnabled = true;
                    GeneralDeclaration.IsAnySyncIsWorking = false;
                    SelectedButton clientResponse = App.ShowDeleteUserOptionMsg(Application.Current.Resources["ProfileNotExistsOncloudMessage"].ToString());

                    if (clientResponse.ToString().Equals(SelectedButton.Ok.ToString(), StringComparison.CurrentCultureIgnoreCase))
                    {
                        DeletePatient(patient.PatientID);
                    }
                    else if (clientResponse.ToString().Equals(SelectedButton.Cancel.ToString(), StringComparison.CurrentCultureIgnoreCase) || clientResponse.ToString().Equals(SelectedButton.X.ToString(), StringComparison.CurrentCultureIgnoreCase))
                    {
                        UpdatePatientFinalIdentifier(patient.PatientID);
                    }
                }
                else if (objClientCallDownload.userStatus.Equals(UserStatus.None.ToString(), StringComparison.CurrentCultureIgnoreCase))
                {
                    btnSynchronization.IsEnabled = true;
                    GeneralDeclaration.IsAnySyncIsWorking = false;
                    App.ShowOkMsg(Application.Current.Resources["ServerRequest_Msg_Failed"].ToString());
                }
            }
        }
        private void OpenReEnterPasswordWindow()
        {
            var reEnterPassword = new chReEnterPassword();
            reEnterPassword = new chReEnterPassword();
            reEnterPassword.Closed += new EventHandler(reEnterPassword_Closed);
            // ShowDialog blocks until the password window closes.
            reEnterPassword.ShowDialog();
        }

        private void reEnterPassword_Closed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Clears the patient's cloud link through the service and refreshes the displayed details
        /// only when at least one row changed.
        /// </summary>
        private void UpdatePatientFinalIdentifier(int updtpatientID)
        {
            int noOfRecodUpdated = new PatientService().UpdatePatientFinalIdentifierByPatientID(updtpatientID);
            if (noOfRecodUpdated > 0)
            {

                FillPatientDetails();
            }
        }
        /// <summary>
        /// used to insert existing cloud user
        /// </summary>
        /// <param name="objPatient"></param>
        public void ProcessExistingCloudUser(Patient objPatient)
        {

            // Either switches the screen into completing an existing site user, or stores a new
            // cloud user locally and starts its first sync. Steps in the insert branch depend on
            // order: the patient id from InsertPatient feeds GenerateDeviceId, and the patient is
            // re-read afterwards so the sync settings get the stored device id.
            patient = objPatient;
            PatientService patientService = new PatientService();
            // Update path: no database write happens here, only the Finish button and a prompt to
            // enter the birth date.
            if (patient.IsUpdateSiteUser)//If true then update
            {
                updateSiteUser = patient;
                btnSave.Visibility = Visibility.Collapsed;
                btnFinish.Visibility = Visibility.Visible;
                FillPatientDetailsFromPatientObj(updateSiteUser);
                App.ShowOkMsg(Application.Current.Resources["EnterBirthDate"].ToString());
            }
            else
            {
                // When the response carried an encrypted password, it becomes the stored cloud
                // password.
                if (GeneralDeclaration.IsResponseContainEncryptPwd) //if Response contains Encrypt Password then assign it to CloudPassword 
                    patient.CloudPassword = patient.EncryptedPassword.ToString();

                patient.UpgradedFromVersion = GeneralDeclaration.version.ToString();
                patient.IsInsertedInSyncQueue = true;

                // Fills in default temperature settings and profile picture only when the cloud
                // user lacks them, each with a freshly generated source.
                if (patient.TemperatureSettings == null)
                {
                    patient.TemperatureSettings = new TemperatureSettings();
                    patient.TemperatureSettings = GeneralMethods.CreateDefaultTemperatureSettings();

                    patient.TemperatureSettings.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), patient.DeviceId, TablePrefix.TMS.ToString(),0);
                }
                if (patient.UserProfilePicture == null)
                {
                    patient.UserProfilePicture = new UserProfilePicture();
                    patient.UserProfilePicture = GeneralMethods.CreateDefaultUserProfilePicture();

                    patient.UserProfilePicture.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), patient.DeviceId, TablePrefix.UPP.ToString(), 0);
                }
                File.AppendAllText(GeneralDeclaration.LocalApplicationDataPath + @"Logs\" + GeneralDeclaration.applicationErrorLogFileName, "public void ProcessExistingCloudUser() InsertPatient Method called." + "\r\n");
                // InsertPatient receives the patient's own settings plus the online storage from
                // chHVRegionSelect and an empty DiaryFilter. The new id is written back to the
                // patient.
                int iPatientID = patientService.InsertPatient(patient, patient.GlucoseSettings, patient.DeviceClassDurationSetting, patient.ActivitySensorSettings, chHVRegionSelect.hvOnlineStorage, new DiaryFilter(), patient.TemperatureSettings);
                patient.PatientID = iPatientID;

                //Update source to default settings
                patientService.UpdateSourceForDefaultSettings(patient);

                // The returned id is not used. GenerateDeviceId writes it to the database, and the
                // SelectPatientByID just below reads it back.
                GenerateDeviceId(patient, iPatientID);

                GeneralDeclaration.currentPatientDetails = patientService.SelectPatientByID(iPatientID);
                GeneralDeclaration.currentSelectedPatientId = iPatientID;
                FillPatientDetailsFromPatientObj(GeneralDeclaration.currentPatientDetails);
                
                HelperClass helperClass = new HelperClass();
                helperClass.SelectSettingsForAllUsers();

                GeneralMethods.GetSettingsAndDevicesForCurrentUser(iPatientID);

                // New sync settings start with an empty access token and interval 0. The
                // automatic/manual choice is taken from the radio button.
                InsertUpdateUserSyncSetting(GeneralDeclaration.currentSelectedPatientId, GeneralDeclaration.currentPatientDetails.DeviceId.ConvertToString(), string.Empty, 0);
                
                App.ShowOkMsg(Application.Current.Resources["UserDataSaveSuccess"].ToString());

                // For Updating authentication Properties and Updated selected GeneralDeclaration.patientId and PatientName
                GeneralDeclaration.patientList = patientService.SelectPatientFullName();
                GeneralDeclaration.onlineStorage = settingService.GetHealthVaultURLsOfSelectedRegion();
                operationMode = OperationMode.Edit;

                App.ucHeader.FillPatientCombo();
                txtblkHeadline.Visibility = Visibility.Collapsed;
                btnRemove.IsEnabled = true;

                // FindIndex returns -1 when the patient is not in the header list, which clears
                // the selection. Convert.ToInt32 of the resulting null SelectedValue then gives 0.
                int index = 0;
                List<Patient> pList = App.ucHeader.cmbPatientName.ItemsSource as List<Patient>;

                if (pList != null)
                    index = pList.FindIndex((Patient t) => t.PatientID == App.ucHeader.patientDetailsObj.PatientID);

                App.ucHeader.cmbPatientName.SelectedIndex = index;
                GeneralDeclaration.currentSelectedPatientId = Convert.ToInt32(App.ucHeader.cmbPatientName.SelectedValue);

                App.ucHeader.FillSettingsCombo();

                patient.PatientID = GeneralDeclaration.currentSelectedPatientId;



                patient.UserRoles = new List<MilaBex.Core.Entity.UserInRole>();
                var userInRole = new MilaBex.Core.Entity.UserInRole();

                // An indeterminate checkbox leaves IsSelected at its default. The role is always
                // Normal.
                if (chkNormalRole.IsChecked != null)
                    userInRole.IsSelected = (bool)chkNormalRole.IsChecked;
                userInRole.RoleId =Convert.ToInt32(MilaBex.Core.Enums.UserInRole.Normal);

                patient.UserRoles.Add(userInRole);
                InsertInUserInRole(patient);

                DoPageLoad();



                App.ucHeader.stkPatientName.Visibility = Visibility.Visible;
                System.Windows.Controls.ComboBox cmbUserDevices = App.ucHeader.cmbUserDevices;
                Image image = App.GetChildOfType<Image>(cmbUserDevices);
                // Without an Image inside the device combo, the method returns here, skipping the
                // medication buttons and the sync start below.
                if (image == null)
                    return;

                BitmapImage b = new BitmapImage();
                b.BeginInit();
                // Shows the no-device icon and clears the device selection, because the new user
                // has no device chosen yet.
                b.UriSource = new System.Uri(@"/Images\icon_nodevice_sel.png", UriKind.Relative);
                b.EndInit();
                image.Source = b;
                image.Stretch = Stretch.None;
                App.ucHeader.cmbUserDevices.SelectedIndex = -1;

                // Medication buttons are shown only for the Advanced user level, compared ignoring
                // case.
                if (patient.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    App.ucHeader.btnMedication.Visibility = Visibility.Visible;
                    App.ucHeader.btnMedication1.Visibility = Visibility.Visible;
                }
                else
                {
                    App.ucHeader.btnMedication.Visibility = Visibility.Collapsed;
                    App.ucHeader.btnMedication1.Visibility = Visibility.Collapsed;
                }

                // If the auto sync configer the set flag for new user then sync time interval start and stop
                // should be configured for new user by stoping current timer form another user.
                GeneralDeclaration.StartTimerAfterUserCreation = true;
                // Stops the current auto-sync run before starting a manual sync for the new user.
                // The flag set just above tells later code to start that user's timer.
                killAutoSync();
                btnSynchronization_Click(null, null);
            }

            return;
        }

        /// <summary>
        /// Shows the interval fields only while automatic sync is checked. IsChecked.Value throws
        /// InvalidOperationException if the radio button's state is null.
        /// </summary>
        private void setSyncIntervalControlVisiblity()
        {
            if (rdbAutomaticSync.IsChecked.Value)
            {
                txtblkInterval.Visibility = txtblkMandotoryInterval.Visibility = txtInterval.Visibility = txtblkIntervalSecond.Visibility = Visibility.Visible;
            }
            else
            {
                txtblkInterval.Visibility = txtblkMandotoryInterval.Visibility = txtInterval.Visibility = txtblkIntervalSecond.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The interval fields receive the given visibility first and are then set again from the
        /// radio state. So Visible still hides them under manual sync, and Collapsed still shows
        /// them under automatic sync.
        /// </summary>
        private void setVisiblityForSyncSettingControls(Visibility showUserSyncSettingControls)
        {
            txtblkSyncInterval.Visibility = txtblkSyncIntervalStar.Visibility = rdbAutomaticSync.Visibility = rdbManualSync.Visibility  = showUserSyncSettingControls;
            txtblkInterval.Visibility = txtblkMandotoryInterval.Visibility = txtInterval.Visibility = txtblkIntervalSecond.Visibility = showUserSyncSettingControls;
            setSyncIntervalControlVisiblity();
        }
        /// <summary>
        /// Loads the patient's sync settings into the controls. When none exist, a blank object
        /// replaces the field, and the controls keep their previous values.
        /// </summary>
        private void FillSyncSettingForPatientByPatientID(int selPatientID)
        {
            userSyncSettings = settingService.SelectUserSyncSettingsByPatientID(selPatientID);
            if (userSyncSettings != null)
            {
                rdbAutomaticSync.IsChecked = userSyncSettings.IsAutoSync.ConvertToBoolean();
                txtInterval.Text = userSyncSettings.SyncTimeInterval.ConvertToInt32().ConvertToString();
            }
            else
                userSyncSettings = new UserSyncSettings();

            setSyncIntervalControlVisiblity();
        }
        /// <summary>
        /// Saves the shared userSyncSettings field for a patient. Whether to insert or update
        /// depends on whether the database already has a record for that patient, but the values
        /// come from the field and the radio button. Exceptions are only logged, and the caller is
        /// not told.
        /// </summary>
        public void InsertUpdateUserSyncSetting(int insertpatientID = 0, string deviceID = "", string currentUserAccessToken = "", int currentSyncIntervalTime = 0)
        {
            try
            {
                UserSyncSettings existingUserSyncSettings = settingService.SelectUserSyncSettingsByPatientID(insertpatientID);
                if (userSyncSettings == null)
                    userSyncSettings = new UserSyncSettings();

                userSyncSettings.IsAutoSync = rdbAutomaticSync.IsChecked.ConvertToBoolean();
                userSyncSettings.SyncTimeInterval = currentSyncIntervalTime;
                userSyncSettings.UserId = insertpatientID;
                userSyncSettings.AccessToken = currentUserAccessToken;
                


                if (existingUserSyncSettings == null)
                {
                    // Insert Operation.
                    userSyncSettings.Revision = 1;
                    // The numeric part of the new source (six characters from index 14) is
                    // recorded as the last used identity for this table before the insert. A
                    // shorter or non-numeric source throws and is caught below.
                    userSyncSettings.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), deviceID, TablePrefix.USS.ToString(), 0);

                    CommonService common = new CommonService();
                    common.UpdateLastUsedIdentity(GeneralDeclaration.currentSelectedPatientId, MedicationTableList.UserSyncSettings.ToString(), Convert.ToInt32(userSyncSettings.Source.Substring(14, 6)));

                    settingService.InsertUserSyncSettings(userSyncSettings);
                }
                else
                {
                    // Update Operation.
                    userSyncSettings.Revision = userSyncSettings.Revision + 1;
                    userSyncSettings.Source = userSyncSettings.Source;
                    // UpdatedSource is built from the existing source and this device id.
                    userSyncSettings.UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), deviceID, userSyncSettings.Source);

                    settingService.UpdateUserSyncSettings(userSyncSettings);
                }
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
            }
        }
		
		
		  /// <summary>
		  /// Same insert-or-update flow as InsertUpdateUserSyncSetting, but it also stores the
		  /// access token's expiration time.
		  /// </summary>
		  public void UpdateUserSyncSetting(DateTime AccessTokenExpirationDateTime, int insertpatientID = 0, string deviceID = "", string currentUserAccessToken = "", int currentSyncIntervalTime = 0)
        {
            try
            {
                UserSyncSettings existingUserSyncSettings = settingService.SelectUserSyncSettingsByPatientID(insertpatientID);
                if (userSyncSettings == null)
                    userSyncSettings = new UserSyncSettings();

                userSyncSettings.IsAutoSync = rdbAutomaticSync.IsChecked.ConvertToBoolean();
                userSyncSettings.SyncTimeInterval = currentSyncIntervalTime;
                userSyncSettings.UserId = insertpatientID;
                userSyncSettings.AccessToken = currentUserAccessToken;
                userSyncSettings.AccessTokenExpirationDateTime = AccessTokenExpirationDateTime;


                if (existingUserSyncSettings == null)
                {
                    // Insert Operation.
                    userSyncSettings.Revision = 1;
                    userSyncSettings.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), deviceID, TablePrefix.USS.ToString(), 0);

                    CommonService common = new CommonService();
                    // As on insert in InsertUpdateUserSyncSetting, the identity counter is taken
                    // from characters 14 to 19 of the generated source.
                    common.UpdateLastUsedIdentity(GeneralDeclaration.currentSelectedPatientId, MedicationTableList.UserSyncSettings.ToString(), Convert.ToInt32(userSyncSettings.Source.Substring(14, 6)));

                    settingService.InsertUserSyncSettings(userSyncSettings);
                }
                else
                {
                    // Update Operation.
                    userSyncSettings.Revision = userSyncSettings.Revision + 1;
                    userSyncSettings.Source = userSyncSettings.Source;
                    // The update keeps the existing source and records this device in
                    // UpdatedSource.
                    userSyncSettings.UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), deviceID, userSyncSettings.Source);

                    settingService.UpdateUserSyncSettings(userSyncSettings);
                }
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
            }
        }
        #endregion [Methods]
    }
}
