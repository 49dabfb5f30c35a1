/*
 * Moves a Patient between this user-profile form and the patient store.
 * FillPatientDetailsFromPatientObj copies a stored patient into the form fields and the security
 * and cloud panels, then puts the control in edit mode. Save and Update read the form back through
 * GetPatientDetailsFromUserControl and stop if CheckIfUserWithSameNameExists reports a clash.
 * Otherwise they write through PatientService and refresh the shared GeneralDeclaration lists and
 * the header control App.ucHeader. DeletePatient removes a patient with its dependent rows and
 * resets the form when no patient stays selected. UserImageData carries the profile picture from
 * filling to saving, and the unit helpers at the end convert weight and height between metric and
 * imperial.
 */
using MilaBex.Client.HelperClasses;
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using MilaBex.Core.Utility;
using MilaBex.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SharpRaven.Data;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaktionslogik für ucUser.xaml
    /// </summary>
    public partial class ucUser : UserControl
    {
        /// <summary>
        /// Fill patientdetails from patient object
        /// </summary>
        /// <param name="patientObjToFill"></param>
        public void FillPatientDetailsFromPatientObj(Patient patientObjToFill)
        {
            // A null patient only hides the cloud sign-up and sync-setting controls. Edit mode at
            // the end of the method is set in both branches.
            if (patientObjToFill != null)
            {
                if (patientObjToFill.DOB.HasValue)
                {
                    // ToShortDateString formats with the current culture, so the date picker
                    // receives text in the regional short-date format.
                    dpDOB.Text = patientObjToFill.DOB.Value.ToShortDateString();
                }
                // Any Gender value other than Male, including an unset one, checks the female
                // button.
                if (patientObjToFill.Gender == (short)Gender.Male)
                {
                    rbMale.IsChecked = true;
                }
                else
                {
                    rbFemale.IsChecked = true;
                }
                // The address and name boxes take the stored strings as they are; null values
                // leave the boxes empty.
                txtCity.Text = patientObjToFill.City;
                txtZipcode.Text = patientObjToFill.Zipcode;
                txtFirstName.Text = patientObjToFill.FirstName;
                txtLastName.Text = patientObjToFill.LastName;
                txtStreet.Text = patientObjToFill.Street;

                // Imperial mode splits the height across two boxes, feet in txtFeetOrCm and inches
                // in txtInch. Metric mode shows whole centimetres in txtFeetOrCm alone.
                if (GeneralDeclaration.settings.MetricFormat1 == Unit.Imperial)
                {
                    // Each of the next two blocks blanks its own box when its part is null or
                    // zero. The blocks at 78 and 83 then put "0" into the empty box if the other
                    // part has a value. Example: HeightFeet 5 and HeightInch null give a feet box
                    // of "5" and an inch box that is first blanked and then set to "0".
                    if (!(patientObjToFill.HeightInch != 0 && patientObjToFill.HeightInch != null) && !(patientObjToFill.HeightFeet != null && patientObjToFill.HeightFeet != 0))
                    {
                        txtFeetOrCm.Text = string.Empty;
                    }
                    else if (patientObjToFill.HeightFeet == 0 || patientObjToFill.HeightFeet == null)
                    {
                        txtFeetOrCm.Text = string.Empty;
                    }
                    else
                    {
                        txtFeetOrCm.Text = patientObjToFill.HeightFeet.ToString();
                    }

                    // This mirrors the feet logic for the inch box: a null or zero inch part stays
                    // blank here, whatever the feet value.
                    if (!(patientObjToFill.HeightFeet != null && patientObjToFill.HeightFeet != 0) && !(patientObjToFill.HeightInch != null && patientObjToFill.HeightInch != 0))
                    {
                        txtInch.Text = string.Empty;
                    }
                    else if (patientObjToFill.HeightInch == null || patientObjToFill.HeightInch == 0)
                    {
                        txtInch.Text = string.Empty;
                    }
                    else
                    {
                        txtInch.Text = patientObjToFill.HeightInch.ToString();
                    }

                    // This only applies when inches are positive and feet are missing. Example:
                    // feet null and inches 10 show "0" and "10".
                    if ((patientObjToFill.HeightFeet == null || patientObjToFill.HeightFeet == 0) && (patientObjToFill.HeightInch > 0 && patientObjToFill.HeightInch != null))
                    {
                        txtFeetOrCm.Text = "0";
                    }

                    if ((patientObjToFill.HeightInch == null || patientObjToFill.HeightInch == 0) && (patientObjToFill.HeightFeet > 0 && patientObjToFill.HeightFeet != null))
                    {
                        txtInch.Text = "0";
                    }
                }
                else
                {
                    // A null or zero height in centimetres leaves the box empty rather than
                    // showing 0.
                    if (!(patientObjToFill.HeightCm != null && patientObjToFill.HeightCm != 0))
                    {
                        txtFeetOrCm.Text = string.Empty;
                    }
                    else
                    {
                        txtFeetOrCm.Text = patientObjToFill.HeightCm.ToString();
                    }
                }

                // The loaded patient can now be cancelled back to, so Cancel is enabled.
                btnCancel.IsEnabled = true;
                // User level and storage medium are stored as enum names in strings. A stored
                // value matching neither name leaves both radio buttons as they were.
                if (patientObjToFill.UserLevel == UserLevel.Advanced.ToString())
                    rdAdvanceLevel.IsChecked = true;
                else if (patientObjToFill.UserLevel == UserLevel.Basic.ToString())
                    rdBasicLevel.IsChecked = true;
                if (patientObjToFill.OnlineStorageMedium == OnlineStorage.HealthVault.ToString())
                    rdHealthVault.IsChecked = true;
                else if (patientObjToFill.OnlineStorageMedium == OnlineStorage.None.ToString())
                    rdNone.IsChecked = true;
                // Save and Update copy UserImageData into the patient they write and then clear
                // it. Setting it here keeps the current picture when an edit is saved.
                UserImageData = patientObjToFill.LocalProfileImage;
                BindImageWithSource(patientObjToFill.LocalProfileImage);
                // Without a password the panel shows the open lock and the set-security tooltip,
                // and hides the remove button. With a password, the value is kept in userPassword
                // for later use.
                if (string.IsNullOrEmpty(patientObjToFill.Password))
                {
                    SecurityTextBG.Background = new SolidColorBrush(Color.FromRgb(229, 239, 244));
                    OpenLock.Visibility = Visibility.Visible;
                    ChangeSecurityImage.Visibility = Visibility.Collapsed;
                    brdUserSecurity.ToolTip = Application.Current.Resources["User_TT_SetSecurity"];
                    txtblkPasswordValue.Text = Application.Current.Resources["User_TT_SecurityWarning"].ToString();
                    brdRemoveUserSecurity.Visibility = Visibility.Collapsed;
                }
                else
                {
                    SecurityTextBG.Background = Brushes.White;
                    OpenLock.Visibility = Visibility.Collapsed;
                    ChangeSecurityImage.Visibility = Visibility.Visible;
                    userPassword = patientObjToFill.Password;
                    // The password is shown as one asterisk per character; an 8-character password
                    // becomes eight asterisks.
                    txtblkPasswordValue.Text = HelperMethods.GetSpecificChar("*", patientObjToFill.Password.Length);
                    brdUserSecurity.ToolTip = Application.Current.Resources["User_TT_UpdateSecurity"];
                    brdRemoveUserSecurity.Visibility = Visibility.Visible;
                }


                // A null or empty FinalIdentifier is treated as not yet linked to the cloud. The
                // email field stays editable, and the stored email decides between showing sync
                // settings and showing sign-up.
                if (patientObjToFill.FinalIdentifier == null || patientObjToFill.FinalIdentifier == Guid.Empty)
                {
                    if (patientObjToFill.Email.ConvertToString() != string.Empty)
                    {
                        // Hidden, unlike Collapsed, keeps the third control's layout space while
                        // it is invisible.
                        SetSignUpToCloudControlVisiblity(Visibility.Collapsed, Visibility.Collapsed,Visibility.Hidden);
                        setVisiblityForSyncSettingControls(Visibility.Visible);
                    }
                    else
                    {
                        SetSignUpToCloudControlVisiblity(Visibility.Collapsed, Visibility.Collapsed, Visibility.Visible);
                        setVisiblityForSyncSettingControls(Visibility.Collapsed);
                    }
                    txtEmail.IsReadOnly = false;
                }
                else
                {
                    // A linked patient has its email shown and locked, since the identifier is
                    // tied to it.
                    SetSignUpToCloudControlVisiblity(Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed);
                    setVisiblityForSyncSettingControls(Visibility.Visible);
                    txtEmail.Visibility = Visibility.Visible;
                    bdEmail.Visibility = Visibility.Visible;
                    txtEmail.IsReadOnly = true;
                    txtEmail.Text = patientObjToFill.Email;
                }

                // Role rows are matched by RoleId against the int values of the Admin and Normal
                // enum members. Rows with any other id are ignored.
                if (patientObjToFill.UserRoles != null)
                {
                    foreach (Core.Entity.UserInRole userInRole in patientObjToFill.UserRoles)
                    {
                        if (userInRole.RoleId.Equals(Convert.ToInt32(Core.Enums.UserInRole.Admin)))
                            chkAdminRole.IsChecked = userInRole.IsSelected;
                        else if (userInRole.RoleId.Equals(Convert.ToInt32(Core.Enums.UserInRole.Normal)))
                            chkNormalRole.IsChecked = userInRole.IsSelected;
                    }
                }

            }
            else
            {
                SetSignUpToCloudControlVisiblity(Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed);
                setVisiblityForSyncSettingControls(Visibility.Collapsed);
            }
            // The mode is set last, so the form is in edit mode even when no patient was passed.
            operationMode = OperationMode.Edit;
        }

        /// <summary>
        /// method to save user details
        /// </summary>
        public void Save(bool showSuccessmsg = true, string deviceId = "******", string source = "", List<AssociatedEmails> associatedEmails = null)
        {
            // A fresh PatientService is created for every save and assigned to the shared field
            // that later steps reuse.
            patientService = new PatientService();
            Patient patientobj = GetPatientDetailsFromUserControl();
            App.gender = patientobj.Gender == (short)Gender.Male ? Gender.Male : Gender.Female;
            App.height = patientobj.HeightCm.Value;
            DateTime Current_Date = System.DateTime.Today;
            patientobj.AssociatedEmails = associatedEmails;
            DateTime DOB_of_Patient = (DateTime)patientobj.DOB;
            TimeSpan difference = Current_Date - DOB_of_Patient;

            // Age is whole years by integer division of days by 365, without counting leap days.
            // For example, 11,000 days gives 30.
            App.age = difference.Days / 365;

            // When another user has the same name, nothing is stored and only the Save caption is
            // reset at the end.
            if (!CheckIfUserWithSameNameExists())
            {
                patientobj.LocalProfileImage = UserImageData;
                patientobj.DeviceId = deviceId;
                // Every profile made on this PC has the same device id, so its number (after the
                // highest profile id) keeps its Source apart: statements find a profile by Source.
                if (string.IsNullOrEmpty(source))
                    patientobj.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), patientobj.DeviceId, TablePrefix.USE.ToString(), patientService.SelectPatientFullName().Select(p => p.PatientID).DefaultIfEmpty().Max());
                else
                    patientobj.Source = source;

                // Every default settings record gets a Source built from the same prefix, release
                // version and device id as the patient, plus its own table prefix. Glucose,
                // temperature and AS settings use index 0.
                GlucoseSettings GlucoseSettingsToUpdate = new GlucoseSettings();
                GlucoseSettingsToUpdate = GeneralMethods.CreateDefaultGlucoseSettings();
                GlucoseSettingsToUpdate.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), patientobj.DeviceId, TablePrefix.GLS.ToString(), 0);

                List<DeviceClassDurationSettings> DevicedurationSettingsToUpdate = new List<DeviceClassDurationSettings>();
                DevicedurationSettingsToUpdate.AddRange(GeneralMethods.CreateDefaultDeviceClassDurationForBloodPresure(true));
                DevicedurationSettingsToUpdate.AddRange(GeneralMethods.CreateDefaultDeviceClassDurationForGlucose(true));
                // Duration settings are numbered 0, 1, 2 and so on in list order, blood pressure
                // entries first and then glucose entries, which keeps each Source distinct.
                int iSettingsIndex = 0;
                foreach (DeviceClassDurationSettings item in DevicedurationSettingsToUpdate)
                {
                    item.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), patientobj.DeviceId, TablePrefix.DDS.ToString(), iSettingsIndex);
                    iSettingsIndex++;
                }
                TemperatureSettings TemperatureSettingsToUpdate = new TemperatureSettings();
                TemperatureSettingsToUpdate = GeneralMethods.CreateDefaultTemperatureSettings();
                TemperatureSettingsToUpdate.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), patientobj.DeviceId, TablePrefix.TMS.ToString(), 0);

                ASSettings AsSettingsToUpdate = new ASSettings();
                // These static fields must be set before CreateDefaultASSettings is called on the
                // next line.
                GeneralMethods.height = App.height;
                GeneralMethods.age = App.age;
                GeneralMethods.gender = App.gender;
                AsSettingsToUpdate = GeneralMethods.CreateDefaultASSettings();
                AsSettingsToUpdate.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), patientobj.DeviceId, TablePrefix.ASS.ToString(), 0);

                patientobj.UpgradedFromVersion = GeneralDeclaration.version.ToString();
                // The new patient is flagged as already entered in the sync queue.
                patientobj.IsInsertedInSyncQueue = true;

                DiaryFilter diaryFilter = new DiaryFilter();

                // A line is appended to the application error log in the local data folder before
                // the insert.
                System.IO.File.AppendAllText(GeneralDeclaration.LocalApplicationDataPath + "Logs\\" + GeneralDeclaration.applicationErrorLogFileName, "public void Save() InsertPatient Method called." + Environment.NewLine);
                // The patient and all of its default settings go to the store in one call. A
                // non-zero result is used as the new patient id at 240, and zero means failure.
                long result = patientService.InsertPatient(patientobj, GlucoseSettingsToUpdate, DevicedurationSettingsToUpdate, AsSettingsToUpdate, chHVRegionSelect.hvOnlineStorage, diaryFilter, TemperatureSettingsToUpdate);
                HelperClass _objHelper = new HelperClass();
                // Settings for all users are reloaded so the new user's defaults are in memory.
                _objHelper.SelectSettingsForAllUsers();
                // The picture is cleared once it has been written, so a later save does not reuse
                // it.
                UserImageData = null;

                if (result != 0)
                {
                    InsertUpdateUserSyncSetting((int)result, patientobj.DeviceId.ConvertToString(), String.Empty, 0);
                    // With showSuccessmsg false, only the sync setting is written. The header
                    // refresh, role insert, page reload and device reset below are all skipped.
                    if (showSuccessmsg)
                    {
                        App.ShowOkMsg(Application.Current.Resources["UserDataSaveSuccess"].ToString());
                        //Refreshing current patient list and currently opened control.
                        GeneralDeclaration.patientList = patientService.SelectPatientFullName();
                        // The HealthVault URLs for the selected region are reloaded into the
                        // shared onlineStorage.
                        GeneralDeclaration.onlineStorage = settingService.GetHealthVaultURLsOfSelectedRegion();
                        operationMode = OperationMode.Edit;
                        if (!string.IsNullOrEmpty(patientobj.Password))
                            GeneralDeclaration.alreadySavedPassword = true;
                        //Refreshing header control with new patient user detail
                        App.ucHeader.FillPatientCombo();
                        txtblkHeadline.Visibility = Visibility.Collapsed;
                        btnRemove.IsEnabled = true;

                        // The header combo is re-selected on the patient held in the header's
                        // patientDetailsObj. FindIndex returns -1 when that patient is absent,
                        // which clears the selection.
                        int selectedIndex = 0;
                        List<Patient> listOfPatient = App.ucHeader.cmbPatientName.ItemsSource as List<Patient>;
                        if (listOfPatient != null)
                            selectedIndex = listOfPatient.FindIndex(t => t.PatientID == App.ucHeader.patientDetailsObj.PatientID);
                        App.ucHeader.cmbPatientName.SelectedIndex = selectedIndex;
                        // The combo's selected value becomes the shared current patient id, which
                        // the code after it depends on.
                        GeneralDeclaration.currentSelectedPatientId = Convert.ToInt32(App.ucHeader.cmbPatientName.SelectedValue);

                        //Refresh device collection to show only registered devices
                        App.ucHeader.FillSettingsCombo();
                        // The id stored on the patient comes from the combo selection, not from
                        // result. InsertInUserInRole then stamps that id on every role row.
                        patientobj.PatientID = GeneralDeclaration.currentSelectedPatientId;
                        InsertInUserInRole(patientobj);

                        // DoPageLoad reloads the page for the selected patient before the header's
                        // device controls are reset.
                        DoPageLoad();
                        App.ucHeader.stkPatientName.Visibility = Visibility.Visible;
                        var comboBox = App.ucHeader.cmbUserDevices;
                        // If the device combo has no Image child, the method returns here. The
                        // medication buttons and the Save caption at 303 are then left unchanged.
                        var imgIcon = App.GetChildOfType<Image>(comboBox);

                        if (imgIcon == null)
                            return;

                        var bitmapImage = new BitmapImage();
                        bitmapImage.BeginInit();
                        // The device icon is reset to the no-device image, and the selection is
                        // cleared below, so no device appears chosen for the new user.
                        bitmapImage.UriSource = new Uri("/Images\\icon_nodevice_sel.png", UriKind.Relative);
                        bitmapImage.EndInit();
                        imgIcon.Source = bitmapImage;
                        imgIcon.Stretch = Stretch.None;

                        App.ucHeader.cmbUserDevices.SelectedIndex = -1;
                        // The level match ignores case. Only the advanced level shows the two
                        // medication buttons; Hidden keeps their space in the header.
                        if (patientobj.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            App.ucHeader.btnMedication.Visibility = Visibility.Visible;
                            App.ucHeader.btnMedication1.Visibility = Visibility.Visible;

                        }
                        else
                        {
                            App.ucHeader.btnMedication.Visibility = Visibility.Hidden;
                            App.ucHeader.btnMedication1.Visibility = Visibility.Hidden;

                        }

                    }
                }
                else
                {
                    // A zero result shows the save error. The sync setting and the header are not
                    // touched.
                    App.ShowErrorMsg(Application.Current.Resources["DataSaveError"].ToString(), "");
                }
            }
            // The Save caption is restored on every path that reaches the end of the method.
            tblxSave.Text = Application.Current.Resources["Save"].ToString();
        }

        public void InsertInUserInRole(Patient patientobj)
        {
            {
                // Every role row gets GeneralDeclaration.currentSelectedPatientId, not
                // patientobj.PatientID. UserRoles must be non-null for the loop to run.
                foreach (Core.Entity.UserInRole user in patientobj.UserRoles)
                {
                    user.PatientId = GeneralDeclaration.currentSelectedPatientId;
                }
                patientService = new PatientService();
                // All role rows are sent in one insert-or-update call.
                patientService.InsertUpdateForUserInRole(patientobj.UserRoles);
            }
        }

        /// <summary>
        /// method to save user details
        /// </summary>
        public void Update(bool showSuccessmsg = true, string updatedSource = "", string deviceId = "")
        {
            // The device combo's selection is recorded first, so an empty selection (-1) can be
            // restored at the end after the refreshes.
            int selectedIndex = App.ucHeader.cmbUserDevices.SelectedIndex;

            Patient patientobj = GetPatientDetailsFromUserControl();
            // The form does not carry the id, so it is taken from the loaded patient field.
            patientobj.PatientID = patient.PatientID;
            
            //if updatedSource is not empty then take it as updatedsource
            if (string.IsNullOrEmpty(updatedSource))
            {
                // Unless the caller supplies one, UpdatedSource is derived from the loaded
                // patient's DeviceId and original Source.
                patientobj.UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), patient.DeviceId, patient.Source);
            }
            else
                patientobj.UpdatedSource = updatedSource;

            // A non-empty deviceId argument replaces the loaded patient's device id; otherwise the
            // stored one is kept.
            if (!string.IsNullOrEmpty(deviceId))
                patientobj.DeviceId = deviceId;
            else
                patientobj.DeviceId = patient.DeviceId;
            // A name clash skips the whole update, including the success and error messages.
            if (!CheckIfUserWithSameNameExists())
            {
                patientobj.UpdatedDate = System.DateTime.Now;
                patientobj.LocalProfileImage = UserImageData;

                // When the storage choice changed and the machine is online, the current patient's
                // HealthVault authorization is removed. This runs only if both person and record
                // ids are non-empty, non-zero GUIDs. A failure is reported to Sentry and a
                // HealthVault certificate is recreated.
                if (patientobj.IsOnlineStorageUpdated)
                {
                    HelperClass _classHelper = new HelperClass();
                    if (_classHelper.IsConnectedToInternet())
                    {
                        // These ids come from GeneralDeclaration.currentPatientDetails, which is
                        // the header's current patient, not patientobj.
                        if (GeneralDeclaration.currentPatientDetails.HV_PersonID != null &&
                              GeneralDeclaration.currentPatientDetails.HV_PersonID != string.Empty &&
                              new Guid(GeneralDeclaration.currentPatientDetails.HV_PersonID) != System.Guid.Empty &&
                              GeneralDeclaration.currentPatientDetails.HV_RecordID != null &&
                              GeneralDeclaration.currentPatientDetails.HV_RecordID != string.Empty &&
                              new Guid(GeneralDeclaration.currentPatientDetails.HV_RecordID) != System.Guid.Empty)
                        {
                            try
                            {
                                GeneralDeclaration.hvClientForCurrentUser = new MilaBex.Core.Entity.HealthVaultClient();
                                GeneralDeclaration.hvClientForCurrentUser.DeAuthorizePerson(new Guid(GeneralDeclaration.currentPatientDetails.HV_PersonID), new Guid(GeneralDeclaration.currentPatientDetails.HV_RecordID));
                            }
                            catch (System.Exception ex)
                            {
                               var e  = new SentryEvent(ex);
                               GeneralDeclaration.ravenClient.Capture(e);
                                
                                _classHelper.CreateHealthVaultCertificateOnException();
                            }
                        }
                    }                    
                }
                
                // HealthVault information for all users is reloaded before every update, whether
                // or not the storage choice changed.
                GeneralDeclaration.HVPatientDetails = patientService.GetHealthVaultInformationForAllUsers();
                
                // A non-zero result counts as success; zero shows the update error.
                int result = patientService.UpdatePatient(patientobj);
                UserImageData = null;
                if (result != 0)
                {
                    InsertUpdateUserSyncSetting(patientobj.PatientID, patientobj.DeviceId.ConvertToString(), String.Empty, 0);
                    // When both stored URLs are empty, the region selected in chHVRegionSelect is
                    // written and the URLs are reloaded from settings.
                    if (string.IsNullOrEmpty(GeneralDeclaration.onlineStorage.ShellURL) && string.IsNullOrEmpty(GeneralDeclaration.onlineStorage.HealthServiceURL))
                    {
                        int HVUpdateInfo = patientService.UpdateHealthVaultURLsBasedOnSelectedRegion(chHVRegionSelect.hvOnlineStorage);
                        GeneralDeclaration.onlineStorage = settingService.GetHealthVaultURLsOfSelectedRegion();
                    }
                    if (showSuccessmsg)
                    {
                        // Roles are written only on the path that shows the success message, so a
                        // silent update leaves role rows unchanged.
                        InsertInUserInRole(patientobj);
                        App.ShowOkMsg(Application.Current.Resources["UserDataUpdateSuccess"].ToString());
                        operationMode = OperationMode.Edit;
                        RefreshHeaderCombo();
                        //Set header combo to same user whose data was updated
                        App.ucHeader.cmbPatientName.SelectedValue = GeneralDeclaration.currentSelectedPatientId;
                    }
                }
                else
                    App.ShowErrorMsg(Application.Current.Resources["DataUpdateError"].ToString(), "");
            }
            // An empty device selection is restored here after the header refresh.
            if (selectedIndex == -1)
                App.ucHeader.cmbUserDevices.SelectedIndex = -1;


        }
        
        /// <summary>
        /// Method Refreshes header combo after update or delete.
        /// </summary>
        static void RefreshHeaderCombo()
        {
            // alreadySavedPassword is true only while the header combo is refilled and reselected,
            // then reset to false. IsSelectUser is left set.
            GeneralDeclaration.alreadySavedPassword = true;
            GeneralDeclaration.IsSelectUser = true;
            //Refreshing current patient list and currently opened control.
            GeneralDeclaration.patientList = new PatientService().SelectPatientFullName();
            //Refreshing header control with new patient user detail
            App.ucHeader.FillPatientCombo();
            // The combo is re-selected on the shared current patient id, which the refill itself
            // does not change.
            App.ucHeader.cmbPatientName.SelectedValue = GeneralDeclaration.currentSelectedPatientId;
            GeneralDeclaration.alreadySavedPassword = false;
        }

        /// <summary>
        /// The HealthVault checks and the removal below use currentPatientDetails and
        /// currentSelectedPatientId, not id, so they act on the header's current patient.
        /// </summary>
        private void DeletePatient(int id)
        {
            // Measurements, sync settings and queue entries are deleted only when the patient
            // delete succeeds.
            int response = patientService.DeletePatient(id);
            // These services are used only when the patient delete succeeds.
            MeasurementsService _measuremmentService = new MeasurementsService();
            SettingsService _settingService = new SettingsService();
            SynchronizationService _syncService = new SynchronizationService();
            if (response != 0)
            {
                _measuremmentService.DeleteAllMeasurements(id);
                _settingService.DeletefromUserSyncSettingTable(id);
                _syncService.DeletefromSynchronizationQueueTableByPatientID(id);
                // Authorization is removed only when both HealthVault ids are non-empty, non-zero
                // GUIDs.
                if (GeneralDeclaration.currentPatientDetails.HV_PersonID != null &&
                                 GeneralDeclaration.currentPatientDetails.HV_PersonID != string.Empty &&
                                 new Guid(GeneralDeclaration.currentPatientDetails.HV_PersonID) != System.Guid.Empty &&
                                 GeneralDeclaration.currentPatientDetails.HV_RecordID != null &&
                                 GeneralDeclaration.currentPatientDetails.HV_RecordID != string.Empty &&
                                 new Guid(GeneralDeclaration.currentPatientDetails.HV_RecordID) != System.Guid.Empty)
                {
                    HelperClass _helper = new HelperClass();
                    if (_helper.IsConnectedToInternet())
                    {
                        try
                        {
                            GeneralDeclaration.hvClientForCurrentUser = new MilaBex.Core.Entity.HealthVaultClient();
                            GeneralDeclaration.hvClientForCurrentUser.DeAuthorizePerson(new Guid(GeneralDeclaration.currentPatientDetails.HV_PersonID), new Guid(GeneralDeclaration.currentPatientDetails.HV_RecordID));
                            
                        }
                        catch (System.Exception)
                        {
                           
                            _helper.CreateHealthVaultCertificateOnException();
                        }
                    }
                    HealthVaultService _serviceHV = new HealthVaultService();
                    _serviceHV.RemoveHealthVaultInformation(GeneralDeclaration.currentSelectedPatientId);
                }

                // On success the form is cleared and the header list is rebuilt from the store.
                App.ShowOkMsg(Application.Current.Resources["UserDataDeleteSuccess"].ToString());
                ClearValues();
                
                GeneralDeclaration.patientList = patientService.SelectPatientFullName();
                App.ucHeader.FillPatientCombo();
                // When the refill leaves no patient selected, the security panel returns to the
                // unsecured look and the user controls are disabled. The form then starts a new
                // user in Add mode.
                if (App.ucHeader.cmbPatientName.SelectedIndex == -1)
                {
                    SecurityTextBG.Background = new SolidColorBrush(Color.FromRgb(229, 239, 244));
                    OpenLock.Visibility = Visibility.Visible;
                    ChangeSecurityImage.Visibility = Visibility.Collapsed;
                    brdUserSecurity.ToolTip = Application.Current.Resources["User_TT_SetSecurity"];
                    txtblkPasswordValue.Text = Application.Current.Resources["User_TT_SecurityWarning"].ToString();

                    // If other users remain, the header shows the pick-a-user prompt; otherwise
                    // its name text is cleared.
                    if (App.ucHeader.cmbPatientName.Items.Count != 0)
                        App.ucHeader.txtblkUserName.Text = Application.Current.Resources["MainWindow_TT_UserChild"].ToString();
                    else
                        App.ucHeader.txtblkUserName.Text = String.Empty;

                    App.profileTabControl.DisableLoadControls();
                    btnCancel.IsEnabled = false;
                    btnRemove.IsEnabled = false;
                    AddNewUser();
                    App.ucHeader.CheckForUsers();
                    operationMode = OperationMode.Add;
                }
                else
                    btnRemove.IsEnabled = true;
            }
            else
                App.ShowErrorMsg(Application.Current.Resources["DataDeleteError"].ToString(), "");

            // This check runs after both outcomes; the headline shows whenever the header list is
            // empty.
            if (App.ucHeader.cmbPatientName.Items.Count == 0)
                txtblkHeadline.Visibility = Visibility.Visible;
        }
     

        /// <summary>
        /// The conversion multiplies by 2.20462; for example, 70 kg gives 154.3234 lb. Zero maps to
        /// zero.
        /// </summary>
        private double ConvertKgToPound(double kg)
        {
            if (kg != 0)
            {
                return 2.20462 * kg;
            }
            else
                return 0;
        }

        /// <summary>
        /// This is the inverse of ConvertKgToPound: 154.3234 lb gives 70 kg. Zero returns 0
        /// directly.
        /// </summary>
        private double ConvertPoundToKg(double pound)
        {
            if (pound != 0)
            {
                return Convert.ToDouble(pound / 2.20462);
            }
            else
                return 0;
        }

        //convert feet and inches to centimenters.
        private int ConvertFeetAndInchesToCentimeters(int feet, int inches)
        {
            // Feet and inches are combined into total inches, then multiplied by 2.54 and rounded.
            // The result is clamped to 40 to 220 cm, and only a zero total of both parts returns 0
            // unclamped.
            int centimeters = 0;
            if (feet != 0)
            {
                // Example: 5 ft 9 in gives 69 inches, 175.26 and then 175 cm. Math.Round uses
                // banker's rounding, so 25 inches (63.5) gives 64.
                inches = inches + (feet * 12);
                centimeters = Convert.ToInt32(Math.Round(inches * 2.54, 0));
                // Checking value with upper and lower limit
                if (centimeters > 220)
                    centimeters = 220;
                else if (centimeters < 40)
                    centimeters = 40;

                return centimeters;
            }

            if (inches != 0)
            {
                // Inches alone follow the same rules: 10 inches gives 25.4, rounded to 25 and then
                // raised to the 40 cm minimum.
                centimeters = Convert.ToInt32(Math.Round(inches * 2.54, 0));
                // Checking value with upper and lower limit
                if (centimeters > 220)
                    centimeters = 220;
                else if (centimeters < 40)
                    centimeters = 40;
                return centimeters;
            }

            return 0;
        }

        /// <summary>
        /// The result always has two items, feet at index 0 and inches at index 1. Zero cm gives
        /// [0, 0].
        /// </summary>
        private List<int> ConvertCentimetersToFeetAndInches(int cms)
        {
            List<int> feetAndInches = new List<int>();
            if (cms != 0)
            {
                // Centimetres become total inches, clamped to 16 to 87, then split into feet and
                // inches. Example: 175 cm gives 68.9, rounded to 69, which is [5, 9].
                int totalInches = Convert.ToInt32(Math.Round(cms * 0.3937008, 0));
                // Checking value with upper and lower limit
                if (totalInches > 87)
                    totalInches = 87;
                else if (totalInches < 16)
                    totalInches = 16;

                feetAndInches.Add(totalInches / 12);
                feetAndInches.Add(totalInches % 12);
            }
            else
            {
                feetAndInches.Add(0);
                feetAndInches.Add(0);
            }


            return feetAndInches;
        }

        /// <summary>
        /// The text is parsed with the current culture. Null or unparsable text is passed to
        /// GeneralMethods.HandleError and returns 0, so bad input and a real zero look the same to
        /// the caller.
        /// </summary>
        private double convertToDbl(string dblString)
        {
            try
            {
                return double.Parse(dblString);
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
                return 0;
            }
        }

        /// <summary>
        /// Integers are handled the same way: parse failures, including overflow and null, are sent
        /// to HandleError and turned into 0.
        /// </summary>
        private int convertToInt(string intString)
        {
            try
            {
                return int.Parse(intString);
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
                return 0;
            }
        }
    }
}
