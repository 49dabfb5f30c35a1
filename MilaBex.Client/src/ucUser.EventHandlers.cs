/*
 * Handles the events of the user profile screen: the sync button, cancel, password security, the
 * online storage choice, the profile photo and the height unit fields. Sync starts only when the
 * global IsAnySyncIsWorking flag is clear and an internet connection is found. It then writes a
 * history row, optionally gets a token, and runs one upload and one download BackgroundWorker at
 * the same time. Both photo handlers send the chosen file through the chImageWindow cropper, read
 * the cropped file's bytes into UserImageData and pass them to BindImageWithSource. The security
 * handlers keep userPassword in step with the dialog and the stored patient record, and update the
 * lock visuals and the header combo.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net.Http.Headers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MilaBex.Client.HelperClasses;
using MilaBex.Client.Modules.User;
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using MilaBex.Service;
using Telerik.Windows.Controls;



#endregion


namespace MilaBex.Client
{
    /// <summary>
    ///     Interaction logic for ucUser.xaml
    /// </summary>
    public partial class ucUser
    {
        #region event

        /// <summary>
        /// Runs on the UI thread; every check before the workers start is synchronous, and any
        /// exception in it is caught below and reported as a failed synchronization.
        /// </summary>
        private void btnSynchronization_Click(object sender, RoutedEventArgs e)
        {

            // Shared flag that keeps two sync runs from overlapping; it is set before the workers
            // start, and on the success path this method leaves it set.
            if (!GeneralDeclaration.IsAnySyncIsWorking)
            {
                var objHclass = new HelperClass();
                if (objHclass.IsConnectedToInternet())
                {
                    try
                    {
                        if (!GeneralDeclaration.IsRequestFailed)
                        {
                            // Defaults to true, so the release version is compared only when
                            // IsCompareSyncVersion is on.
                            var compVersion = true;
                            if (GeneralDeclaration.IsCompareSyncVersion)
                                compVersion = objHclass.CheckReleaseSyncVersion();
                            if (compVersion)
                            {
                                // Both fields are reset before each run, so a new run does not
                                // inherit the fail status or history id of the previous one.
                                overallfailstatus = false;
                                syncHistoryId = 0;
                                // disable sync icon while synchronizing
                                btnSynchronization.IsEnabled =false;
                                GeneralDeclaration.IsAnySyncIsWorking = true;
                                patientService = new PatientService();
                                // The returned id identifies this run's history row; the failure
                                // paths below update that same row with status code 4.
                                syncHistoryId = patientService.InsertsynchronizationHistory(GeneralDeclaration.currentSelectedPatientId);
                                // Both workers are created new on every run, and each gets its own
                                // DoWork and completion handler.
                                datauplodWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
                                datauplodWorker.DoWork += datauplodWorker_DoWork;
                                datauplodWorker.RunWorkerCompleted += datauplodWorker_RunWorkerCompleted;
                                datadownloadWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
                                datadownloadWorker.DoWork += datadownloadWorker_DoWork;
                                datadownloadWorker.RunWorkerCompleted += datadownloadWorker_RunWorkerCompleted;
                                if (GeneralDeclaration.IsTokenRequired)
                                {
                                    GenerateToken();
                                    // A token counts as usable only if the download client exists,
                                    // its access token is not Guid.Empty, and its userStatus
                                    // equals UserStatus.Valid's name, ignoring case.
                                    if (objClientCallDownload != null &&
                                        objClientCallDownload.CurrentAccessToken != Guid.Empty &&
                                        objClientCallDownload.userStatus.Equals(
                                            UserStatus.Valid.ToString(),
                                            StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        // Joins three parts with "#": platform "P", identifier
                                        // "abc" and a token GUID give "P#abc#" followed by the
                                        // GUID.
                                        Token = objClientCallDownload.LoginPlatform + "#" + objClientCallDownload.FinalIdentifier +
                                                "#" + objClientCallDownload.CurrentAccessToken;
                                        // AccessTokenExpirationDateTime is nullable; if it has no
                                        // value, .Value throws, and the catch block below ends the
                                        // run.
                                        UpdateUserSyncSetting(objClientCallDownload.AccessTokenExpirationDateTime.Value,
                                            GeneralDeclaration.currentSelectedPatientId,
                                            GeneralDeclaration.currentPatientDetails.DeviceId,
                                            objClientCallDownload.CurrentAccessToken.ToString(),
                                            objClientCallDownload.SyncIntervalTime);
                                        // The indicator is switched on only if it is not already
                                        // busy.
                                        if (!SynchronizationBusyIndicator.IsBusy)
                                            SynchronizationBusyIndicator.IsBusy = true;
                                        // The upload and download workers start back to back and
                                        // run at the same time, not one after the other.
                                        datauplodWorker.RunWorkerAsync();
                                        datadownloadWorker.RunWorkerAsync();
                                    }
                                    else
                                    {
                                        // With no usable token, the run is marked in history with
                                        // code 4 and the button and flag are released, because no
                                        // worker will run to do it.
                                        patientService.UpdatesynchronizationHistory(4, syncHistoryId);
                                        // enable sync icon again.
                                        btnSynchronization.IsEnabled = true;
                                        GeneralDeclaration.IsAnySyncIsWorking = false;
                                    }
                                }
                                else
                                {
                                    if (!SynchronizationBusyIndicator.IsBusy)
                                        SynchronizationBusyIndicator.IsBusy = true;
                                    datauplodWorker.RunWorkerAsync();
                                    datadownloadWorker.RunWorkerAsync();
                                }
                            }
                            else
                            {
                                // The flag is read again here because CheckReleaseSyncVersion ran
                                // after the first check; the two branches choose between a
                                // version-mismatch message and a failed-request message.
                                if (!GeneralDeclaration.IsRequestFailed)
                                {
                                    GeneralDeclaration.IsRequestFailed = false;
                                    App.ShowOkMsg(Application.Current.Resources["Synchronization_Version_NotMatched"].ToString());
                                }
                                else
                                    App.ShowOkMsg(Application.Current.Resources["ServerRequest_Msg_Failed"].ToString());
                            }
                        }
                        else
                        {
                            // The failed-request flag is cleared after being reported, so the next
                            // click tries the request again.
                            GeneralDeclaration.IsRequestFailed = false;
                            App.ShowOkMsg(Application.Current.Resources["ServerRequest_Msg_Failed"].ToString());
                        }
                    }
                    catch (Exception ex)
                    {
                        // Undoes the state set before the failure: the history row gets code 4,
                        // the button is enabled again and the busy flag is cleared, so the user
                        // can retry.
                        patientService.UpdatesynchronizationHistory(4, syncHistoryId);
                        // enable sync icon again.
                        btnSynchronization.IsEnabled = true;
                        GeneralDeclaration.IsAnySyncIsWorking = false;
                        HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                        App.ShowErrorMsg(Application.Current.Resources["UserSynchronizationFail"].ToString(), "");
                    }
                }
                else
                    App.ShowErrorMsg(Application.Current.Resources["UserSynchronizationInternet"].ToString(), "");
            }
            else
            {
                App.ShowErrorMsg(Application.Current.Resources["Synchronization_Msg_AlreadyInProgress"].ToString(), "");
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Nothing happens unless CheckForChanges(true) reports that the user may leave the
                // unsaved edits.
                var canContinue = App.CheckForChanges(true);
                if (canContinue)
                {
                    // In Add or Login mode, the current patient is reloaded from storage and the
                    // page is rebuilt from it.
                    if (operationMode.Equals(OperationMode.Add) || operationMode.Equals(OperationMode.Login))
                    {
                        GeneralDeclaration.currentPatientDetails =
                            patientService.SelectPatientByID(GeneralDeclaration.currentSelectedPatientId);
                        DoPageLoad();
                    }
                    else if(operationMode.Equals(OperationMode.AddNewandSupport))
                    {
						txtblkHeadline.Visibility = Visibility.Collapsed;

						// Puts the header's patient selection back to the index saved in
						// GeneralDeclaration.
						App.ucHeader.cmbPatientName.SelectedIndex = GeneralDeclaration.currentPatientSelectedIndex;

						// If a patient was already loaded and patientId is known, that patient is
						// reloaded; otherwise the page is loaded afresh.
						if (GeneralDeclaration.currentPatientDetails != null && patientId != -1)
                            GeneralDeclaration.currentPatientDetails = patientService.SelectPatientByID(patientId);
                        else
                            DoPageLoad();
                    }

					// With no patients left in the header combo, the headline is shown again and
					// removal is disabled, since there is no profile to remove.
					if (App.ucHeader.cmbPatientName.Items.Count == 0)
                    {
                        txtblkHeadline.Visibility = Visibility.Visible;
                        btnRemove.IsEnabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
            // Runs after the try/catch, so the sync flag is cleared even when cancel failed or the
            // user chose to stay.
            GeneralDeclaration.IsAnySyncIsWorking = false;
        }

        private void btnUserSecurity_Click(object sender, MouseButtonEventArgs e)
        {
            // A new dialog is made on every click; with no current password it opens in Add mode,
            // and otherwise in Update mode with the old password passed in.
            userSecurity = new chUserSecurity();
            if (string.IsNullOrEmpty(userPassword))
                userSecurity.windowType = SecurityMode.Add;
            else
            {
                userSecurity.windowType = SecurityMode.Update;
                userSecurity.oldPassword = userPassword;
            }
            // The Closed handler is attached before ShowDialog, because ShowDialog blocks until
            // the window has closed.
            userSecurity.Closed += userSecurity_Closed;
            userSecurity.ShowDialog();
        }

        private void btnBMI_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnRemoveUserSecurity_Click(object sender, MouseButtonEventArgs e)
        {
            // The device selection is saved before the confirmation and refresh, so that if
            // nothing was selected beforehand it can be reset to none at the end.
            var checkCurrentlyLogin = App.ucHeader.cmbUserDevices.SelectedIndex;
            var blnYesNo = App.ShowYesNoMsg(Application.Current.Resources["User_ConfirmEmptyPassword"].ToString(), "");
            if (blnYesNo)
            {
                userPassword = string.Empty;
                patientService = new PatientService();
                // The stored password is cleared only for a patient that already has an id; for an
                // unsaved profile only the in-memory value is emptied.
                if (GeneralDeclaration.currentSelectedPatientId > 0)
                    patientService.UpdatePatientPassword(GeneralDeclaration.currentSelectedPatientId, userPassword);
                App.ShowOkMsg(Application.Current.Resources["User_RemovePasswordSuccess"].ToString());
                brdRemoveUserSecurity.Visibility = Visibility.Collapsed;
                brdUserSecurity.ToolTip = Application.Current.Resources["User_TT_SetSecurity"];
                txtblkPasswordValue.Text = Application.Current.Resources["User_TT_SecurityWarning"].ToString();
                // A NaN width lets the text block size itself to the warning text again after a
                // fixed width was set for the masked password.
                txtblkPasswordValue.SetValue(WidthProperty, double.NaN);
                // The header combo is refreshed only when a patient is selected in it.
                if (!(App.ucHeader.cmbPatientName.SelectedIndex == -1))
                    RefreshHeaderCombo();
            }

            if (checkCurrentlyLogin == -1)
            {
                App.ucHeader.cmbUserDevices.SelectedIndex = -1;
            }
        }


        private void rdHealthVault_Click(object sender, RoutedEventArgs e)
        {
            // The region dialog opens only when neither the shell URL nor the health service URL
            // is set yet.
            if (string.IsNullOrEmpty(GeneralDeclaration.onlineStorage.ShellURL) &&
                string.IsNullOrEmpty(GeneralDeclaration.onlineStorage.HealthServiceURL))
            {
                chHVRegionSelect = new chHealthvaultRegionSelect();
                chHVRegionSelect.Closed += HVRegiontRegionSelect_Closed;
                chHVRegionSelect.ShowDialog();
            }
        }

        private void rdbAutomaticSync_Click(object sender, RoutedEventArgs e)
        {
            setSyncIntervalControlVisiblity();
        }

        private void rdbManualSync_Click(object sender, RoutedEventArgs e)
        {
            setSyncIntervalControlVisiblity();
        }
        #endregion

        #region Events

        private void HVRegiontRegionSelect_Closed(object sender, EventArgs e)
        {
            // If the user closed the region dialog without saving, the storage choice goes back to
            // None.
            if (!chHVRegionSelect.isSaved)
                rdNone.IsChecked = true;
        }

        /// <summary>
        /// First and last name both run the same duplicate-name check when they lose focus; errors
        /// are reported instead of escaping the handler.
        /// </summary>
        private void txtFirstName_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                    CheckIfUserWithSameNameExists();
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        private void txtLastName_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                    CheckIfUserWithSameNameExists();
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }


        private void dpDOB_LostFocus(object sender, RoutedEventArgs e)
        {
             flag = false;
        }

        private void brdRemoveUserImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (App.ShowYesNoMsg(Application.Current.Resources["DeleteImage"].ToString(), "") == true)
            {
                // Clearing the data and binding null removes the current photo.
                UserImageData = null;
                BindImageWithSource(UserImageData);
            }
        }
        #endregion

        #region Miscelaenous

        private void brdUserImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var path = string.Empty;
            var dialog = new System.Windows.Forms.OpenFileDialog();
            // The filter only limits what the dialog lists, so the extension is checked again
            // after a file is chosen.
            dialog.Filter = "Images|*.png;*.jpg;*.jpeg;*.bmp;*.gif";

            var allowedExtensions = new List<string>();
            allowedExtensions.AddRange(new[] {".png", ".jpg", ".jpeg", ".bmp", ".gif"});
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (!dialog.FileName.Equals(string.Empty))
                {
                    var file = new FileInfo(dialog.FileName);
                    // The extension is lowercased before the check, so "photo.PNG" is accepted the
                    // same as "photo.png".
                    if (allowedExtensions.Contains(file.Extension.ToLower()))
                    {
                        var imageWindow = new chImageWindow();
                        imageWindow.UcImageCropper.ImageUrl = imageWindow.ImageUrl = file.FullName;

                        imageWindow.ShowDialog();
                        // path stays empty when the cropper produced no file, and then the read
                        // below is skipped.
                        path = string.IsNullOrWhiteSpace(imageWindow.UcImageCropper.CropedImageUrl) ? "" : imageWindow.UcImageCropper.CropedImageUrl;
                    }
                    else
                        MessageBox.Show("Invalid file type");
                }
                else
                    MessageBox.Show("You did pick a file to use");
            }

            if (!path.Trim().Equals(string.Empty))
            {
                // The whole cropped file is read into one byte array, and that array becomes both
                // the stored image data and the displayed source.
                FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
                var blob = new byte[fs.Length];
                fs.Read(blob, 0, Convert.ToInt32(fs.Length));
                fs.Close();
                UserImageData = blob;

                BindImageWithSource(blob);
            }
        }

        private void userSecurity_Closed(object sender, EventArgs e)
        {
            // Nothing changes unless the security dialog reports a changed password.
            if (userSecurity.passwordChanged)
            {
                userPassword = userSecurity.password;
                if (string.IsNullOrEmpty(userPassword))
                {
                    // An empty password brings back the unlocked look: tinted background, open
                    // lock and the warning text.
                    SecurityTextBG.Background = new SolidColorBrush(Color.FromRgb(229, 239, 244));
                    OpenLock.Visibility = Visibility.Visible;
                    ChangeSecurityImage.Visibility = Visibility.Collapsed;
                    brdUserSecurity.ToolTip = Application.Current.Resources["User_TT_SetSecurity"];
                    txtblkPasswordValue.Text = Application.Current.Resources["User_TT_SecurityWarning"].ToString();
                    // Fixes the width at the width the text block currently has.
                    txtblkPasswordValue.Width = txtblkPasswordValue.ActualWidth;
                }
                else
                {
                    SecurityTextBG.Background = Brushes.White;
                    // A set password is shown in a fixed 65-wide, left-aligned field.
                    txtblkPasswordValue.Width = 65;
                    txtblkPasswordValue.HorizontalAlignment = HorizontalAlignment.Left;
                    OpenLock.Visibility = Visibility.Collapsed;
                    ChangeSecurityImage.Visibility = Visibility.Visible;
                    // The shown text is built from "*" and the password's length, not from its
                    // characters.
                    txtblkPasswordValue.Text = HelperMethods.GetSpecificChar("*", userPassword.Length);
                    brdRemoveUserSecurity.Visibility = Visibility.Visible;
                    brdUserSecurity.ToolTip = Application.Current.Resources["User_TT_UpdateSecurity"];
                    if (!(App.ucHeader.cmbPatientName.SelectedIndex == -1))
                    {
                        // Marks the password as saved and refreshes the header, but only when a
                        // patient is selected there.
                        GeneralDeclaration.alreadySavedPassword = true;
                        RefreshHeaderCombo();
                    }
                }
            }
        }

        /// <summary>
        /// DialogResult is a bool?, so "== true" rejects both false and a window closed with no
        /// result, and in those cases neither branch runs.
        /// </summary>
        private void registrationConfirmation_Closed(object sender, EventArgs e)
        {
            // A valid login to the existing account brings its profile in as this PC's user; Proceed
            // as local user or the Register link saves the form as a new profile.
            if (registrationConfirmation.DialogResult == true && GeneralDeclaration.IsAlreadyCloudUser && registrationConfirmation.objPatient != null)
                ProcessExistingCloudUser(registrationConfirmation.objPatient);
            else if (registrationConfirmation.DialogResult == true && !GeneralDeclaration.IsAlreadyCloudUser)
                Save();
        }

        private void chSignupToCloudWindow_Closed(object sender, EventArgs e)
        {
        }

        private void userImageCroping_Closed(object sender, EventArgs e)
        {
            // The cropper's bytes are taken only when it reports that a crop was made.
            if (userImageCroping.blnImageCroped)
            {
                var data = userImageCroping.datapic;
                UserImageData = data;

                BindImageWithSource(data);
            }
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var path = string.Empty;
            // With an existing photo, the stored bytes are cropped again; without one, the user
            // picks a file, as in brdUserImage_MouseLeftButtonDown.
            if (UserImageData != null && UserImageData.Length > 0)
            {
                var tempPath = Path.GetTempPath();

                // The name is built from the current minute and millisecond: minute 5 and
                // millisecond 42 give "Temp542.jpg" in the temp folder.
                tempPath = tempPath + "Temp" + DateTime.Now.Minute + DateTime.Now.Millisecond;

                tempPath += ".jpg";

                // FileMode.Create overwrites any file that already has that name.
                FileStream stream = new FileStream(tempPath, FileMode.Create, FileAccess.Write);
                stream.Write(UserImageData, 0, UserImageData.Length);
                stream.Close();

                var imageWindow = new chImageWindow();
                // The cropper opens the temporary copy, because it takes a file path and not
                // bytes.
                imageWindow.UcImageCropper.ImageUrl = imageWindow.ImageUrl = tempPath;

                imageWindow.ShowDialog();
                path = string.IsNullOrWhiteSpace(imageWindow.UcImageCropper.CropedImageUrl) ? "" : imageWindow.UcImageCropper.CropedImageUrl;
            }
            else
            {
                var dialog = new System.Windows.Forms.OpenFileDialog();
                dialog.Filter = "Images|*.png;*.jpg;*.jpeg;*.bmp;*.gif";

                var allowedExtensions = new List<string>();
                allowedExtensions.AddRange(new[] {".png", ".jpg", ".jpeg", ".bmp", ".gif"});
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    if (!dialog.FileName.Equals(string.Empty))
                    {
                        var file = new FileInfo(dialog.FileName);
                        if (allowedExtensions.Contains(file.Extension.ToLower()))
                        {
                            var imageWindow = new chImageWindow();
                            imageWindow.UcImageCropper.ImageUrl = imageWindow.ImageUrl = file.FullName;

                            imageWindow.ShowDialog();
                            path = string.IsNullOrWhiteSpace(imageWindow.UcImageCropper.CropedImageUrl)
                                ? ""
                                : imageWindow.UcImageCropper.CropedImageUrl;
                        }
                        else
                            MessageBox.Show("Invalid file type");
                    }
                    else
                        MessageBox.Show("You did pick a file to use");
                }
            }

            // The read step here works as in the other photo handler, so the cropped file replaces
            // UserImageData.
            if (!path.Trim().Equals(string.Empty))
            {
                FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
                var blob = new byte[fs.Length];
                fs.Read(blob, 0, Convert.ToInt32(fs.Length));
                fs.Close();
                UserImageData = blob;

                BindImageWithSource(blob);
            }
        }

        

        private void UnitChange()
        {
            // The "Imperial" setting shows feet and inches fields; any other setting shows one
            // centimetre field, with the inch box hidden but still taking up its space.
            if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))
            {
                txtblkFeet.Text = Application.Current.Resources["User_TB_Feet"].ToString();
                txtInch.Visibility = Visibility.Visible;
                txtblkInches.Text = Application.Current.Resources["User_TB_Inches"].ToString();
            }
            else
            {
                txtblkFeet.Text = Application.Current.Resources["User_TB_Centimeter"].ToString();
                txtInch.Visibility = Visibility.Hidden;
                txtblkInches.Text = string.Empty;
            }
            // Both height boxes are cleared in either case, so no value typed in the old unit
            // stays.
            txtInch.Text = string.Empty;
            txtFeetOrCm.Text = string.Empty;
        }

        /// <summary>
        /// Returns true for an empty string, so a blank optional field passes.
        /// </summary>
        private static bool ValidDoubleValue(string doublestr)
        {
            try
            {
                // double.Parse uses the current culture, so whether "1.5" or "1,5" is valid
                // depends on the system's settings.
                if (doublestr != string.Empty)
                    double.Parse(doublestr);
            }
            catch (Exception ex)
            {
                // A value that fails to parse is sent to Sentry through the SharpRaven client
                // before false is returned; null also ends up here, because double.Parse throws on
                // it.
                SharpRaven.Data.SentryEvent myEvent = new SharpRaven.Data.SentryEvent(ex);
                GeneralDeclaration.ravenClient.Capture(myEvent);
                return false;
            }
            return true;
        }

        #endregion
    }
}
