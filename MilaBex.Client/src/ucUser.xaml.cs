/*
 * A WPF user control for viewing, adding, saving and removing a user profile, covering name, date
 * of birth with a derived age, height in imperial or metric units, roles, picture and cloud
 * sign-up fields. Loading the control runs DoPageLoad when the profile view is selected.
 * DoPageLoad either fills the form for the selected user or empties it through AddNewUser. Save
 * and Finish then go through ValidateAllControls. SaveData picks insert, update or a registration
 * dialog from patient and operationMode. btnFinish_Click posts the form to the server, stores the
 * returned user locally and refreshes the header combos. Much state is shared through the static
 * GeneralDeclaration, App.ucHeader and the request-failure flag.
 */
using MilaBex.Client.HelperClasses;
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using MilaBex.Core.Utility;
using MilaBex.Service;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Deployment.Application;
using System.IO;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls;
using System.ServiceModel;
using System.Configuration.Install;
using System.Security.Principal;
using System.ServiceProcess;
using Microsoft.Health;
using System.Web;
using System.Web.Script.Serialization;
using System.Security.Cryptography;
using Newtonsoft.Json;



namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucUser.xaml
    /// </summary>
    public partial class ucUser : System.Windows.Controls.UserControl
    {
        #region private members
        /// <summary>
        /// Text shown as the warning whenever ValidateAllControls returns false, in both
        /// btnFinish_Click and SaveData.
        /// </summary>
        private string validationMessage = string.Empty;
        private PatientService patientService = new PatientService();
        chUserSecurity userSecurity = new chUserSecurity();
        chRegistrationConfirmation registrationConfirmation = new chRegistrationConfirmation();
        chSignupToCloud chSignupToCloudWindow = new chSignupToCloud();
        readonly chUserImageCroping userImageCroping = new chUserImageCroping();
        bool invalidInput;
        /// <summary>
        /// The user shown on the form; null while adding. AddNewUser sets it to null, SaveData
        /// treats null as an insert, and btnRemove_Click refuses to delete when it is null.
        /// </summary>
        Patient patient;
        chHealthvaultRegionSelect chHVRegionSelect = new chHealthvaultRegionSelect();
        /// <summary>
        /// Add is set by AddNewUser and Edit after a successful btnFinish_Click; SaveData updates
        /// only when this is not Add and patient is set.
        /// </summary>
        OperationMode operationMode;
        /// <summary>
        /// Holds the user id that was selected at the moment AddNewUser emptied the form.
        /// </summary>
        int patientId;
        /// <summary>
        /// When true, the next dpDOB_SelectedDateChanged event is skipped once and the flag is
        /// reset; the date handler sets it after showing a date warning.
        /// </summary>
        public bool flag = false;
        chDataTransferProgress dataTransferProgressWindow;
        SettingsService settingService = new SettingsService();
        int syncHistoryId = 0;
        bool overallfailstatus = false;
        public string userPassword = null;
        public int newUserIndex;
        bool syncAfterUserCreation = false;
        bool isSystemSettingUpdate = false;
        /// <summary>
        /// One instance kept for the control's lifetime; btnFinish_Click overwrites its height,
        /// birth date, settings, source and culture before each post.
        /// </summary>
        Patient updateSiteUser = new Patient();
        DateTime downloadStartTime = new DateTime();
        private byte[] UserImageData;
        bool IsDataUploadedSucessfully = false;
        List<SynchronizationHistoryDetails> synchronizationHistoryDetailList;
        List<SynchronizationHistoryDetails> synchronizationHistoryDetailListUpload;
        List<SyncRecordHistory> syncRecordHistoryList;
        private ClientCallDetails objClientCallUpload;
        private ClientCallDetails objClientCallDownload;
        bool downloadStatus = true;
        UserSyncSettings userSyncSettings;
        bool isUploadComplete = false;
        bool isDownloadComplete = false;
        Synchronization downloadResponseForRefreshPage;
        bool IsRequestFailed = false;
        private BackgroundWorker datadownloadWorker;
        private BackgroundWorker datauplodWorker;
        bool isDeleteSyncQueue = false;
        string Token = string.Empty;
        #endregion
        #region Constructor
        /// <summary>
        /// Event handlers are connected right after the XAML is built. The Loaded handler runs on
        /// every load, not only on the first.
        /// </summary>
        public ucUser()
        {
            InitializeComponent();
            ConnectEventHandlers();
            Loaded += new RoutedEventHandler(ucUser_Loaded);
        }
        #endregion
        #region Events

        /// <summary>
        /// DoPageLoad runs only when either the global selected settings item or the profile tab's
        /// selected index is MyProfile. Otherwise the form keeps its earlier contents. The sender
        /// is then stored in App.user.
        /// </summary>
        public void ucUser_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (GeneralDeclaration.currentSelectedSettingsItem == SettingsComboItems.MyProfile)
                    DoPageLoad();
                else if (App.profileTabControl.tbUserProfileMainControl.SelectedIndex == (int)SettingsComboItems.MyProfile)
                    DoPageLoad();
                // A sender that is not a ucUser stores null, since the cast uses as.
                if (sender != null)
                    App.user = sender as ucUser;
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// The height, feet and age boxes all use the same ValidNumbers key filter.
        /// </summary>
        private void txtHeight_KeyDown(object sender, KeyEventArgs e)
        {
            HelperClasses.GeneralValidations.ValidNumbers(sender, e);
        }

        private void txtFeet_KeyDown(object sender, KeyEventArgs e)
        {
            HelperClasses.GeneralValidations.ValidNumbers(sender, e);
        }

        private void txtAge_KeyDown(object sender, KeyEventArgs e)
        {
            HelperClasses.GeneralValidations.ValidNumbers(sender, e);
        }

        /// <summary>
        /// Clearing the date text by keyboard also clears the age, since no date change may be
        /// raised for it.
        /// </summary>
        private void dpDOB_KeyUp(object sender, KeyEventArgs e)
        {
            if (dpDOB.Text == "")
                txtAge.Text = string.Empty;
        }

        /// <summary>
        /// Key presses in the date box are filtered by ValidDateCharacters.
        /// </summary>
        private void dpDOB_KeyDown(object sender, KeyEventArgs e)
        {
            HelperClasses.GeneralValidations.ValidDateCharacters(sender, e);
        }

        private void dpDOB_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // A set flag swallows exactly one date change, so the age is not recomputed and
                // the warnings are not repeated for it.
                if (flag)
                    flag = false;
                else
                {
                    if (dpDOB.SelectedDate != null)
                    {
                        // A future date only warns. The age below is still computed, so a date in
                        // a later year gives a negative age.
                        if (dpDOB.SelectedDate > DateTime.Now)
                        {
                            App.ShowErrorMsgWithResult((System.Windows.Application.Current.Resources["InputValidation_BirthDateInvalid"]).ToString());
                            flag = true;
                        }
                        // Only the years are compared. In 2024, a birth year of 1923 warns
                        // whatever its month, while any date in 1924 passes.
                        if ((dpDOB.SelectedDate.Value.Year) < ((DateTime.Now.Year) - 100))
                        {
                            var dobMinValue = DateTime.Now.AddYears(-100);
                            App.ShowErrorMsgWithResult(System.Windows.Application.Current.Resources["DOBMinValue"].ToString().Replace("[Date]", dobMinValue.ToShortDateString()));
                            flag = true;
                        }

                        // Age is the year difference, minus one when this year's birthday has not
                        // come yet. Example: on 10 March 2024 with a birth date of 15 June 1990,
                        // years is 34, March is before June so monthCheck is false, and the age
                        // becomes 33.
                        int years = DateTime.Now.Year - Convert.ToDateTime(dpDOB.SelectedDate).Year;
                        bool monthCheck = DateTime.Now.Month > dpDOB.SelectedDate.Value.Month || (DateTime.Now.Month == dpDOB.SelectedDate.Value.Month && DateTime.Now.Day >= dpDOB.SelectedDate.Value.Day);
                        if(!monthCheck)
                            years--;
                        txtAge.Text = years.ToString();
                    }
                    else
                    {
                        txtAge.Text = string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        private void txtWeight_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void txtFeetOrCm_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        /// <summary>
        /// Example: "12" or any larger whole number shows the inches warning once per text change,
        /// while "11" passes.
        /// </summary>
        private void txtInch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only warns; it does not clear the field. Text that can't be parsed as a whole
            // number is ignored here.
            int inchValue;
            if (txtInch.Text.Trim() != string.Empty && int.TryParse(txtInch.Text.Trim(), out inchValue) && inchValue > 11)
            {
                App.ShowWarningMsg(Application.Current.Resources["InputValidation_InchesInvalid"].ToString());
            }
        }

        /// <summary>
        /// Setting Handled to true drops the typed text before it reaches the box when any
        /// character fails AreAllValidChars; the weight and feet-or-cm boxes use the same rule.
        /// </summary>
        private void txtInch_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !GeneralValidations.AreAllValidChars(e.Text);
        }

        private void txtWeight_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !GeneralValidations.AreAllValidChars(e.Text);
        }

        private void txtFeetOrCm_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !GeneralValidations.AreAllValidChars(e.Text);
        }

        private void btnFinish_Click(object sender, RoutedEventArgs e)
        {
            if (ValidateAllControls())
            {
                // In imperial mode the boxes hold feet and inches, an empty box counts as 0, and
                // centimetres are derived from both values.
                if (GeneralDeclaration.settings.MetricFormat1 == Unit.Imperial)
                {
                    updateSiteUser.HeightFeet = Convert.ToInt16(txtFeetOrCm.Text.Trim() == string.Empty ? "0" : txtFeetOrCm.Text.Trim());
                    updateSiteUser.HeightInch = Convert.ToInt16(txtInch.Text.Trim() == string.Empty ? "0" : txtInch.Text.Trim());
                    int FeetValue = txtFeetOrCm.Text.Trim() == string.Empty ? 0 : Convert.ToInt16(txtFeetOrCm.Text.Trim());
                    int InchValue = txtInch.Text.Trim() == string.Empty ? 0 : Convert.ToInt16(txtInch.Text.Trim());
                    updateSiteUser.HeightCm = ConvertFeetAndInchesToCentimeters(FeetValue, InchValue);
                }
                else
                {
                    // In metric mode the single box holds centimetres, stored as entered. Feet and
                    // inches come from ConvertCentimetersToFeetAndInches as element 0 and element
                    // 1, and an empty box gives 0 for all three.
                    List<int> convertedValue = new List<int>();
                    if (txtFeetOrCm.Text.Trim() == string.Empty)
                    {
                        updateSiteUser.HeightFeet = 0;
                        updateSiteUser.HeightInch = 0;
                    }
                    else
                    {
                        convertedValue = ConvertCentimetersToFeetAndInches(Convert.ToInt16(txtFeetOrCm.Text.Trim()));
                        updateSiteUser.HeightFeet = convertedValue[0];
                        updateSiteUser.HeightInch = convertedValue[1];
                    }
                    updateSiteUser.HeightCm = Convert.ToInt16(txtFeetOrCm.Text.Trim() == string.Empty ? "0" : txtFeetOrCm.Text.Trim());
                }
                // An empty date picker gives DateTime.MinValue rather than null, since
                // SelectedDate is null then.
                if (dpDOB.Text != null)
                    updateSiteUser.DOB = dpDOB.SelectedDate ?? DateTime.MinValue;
                else
                    updateSiteUser.DOB = null;
                updateSiteUser.Settings = GeneralDeclaration.settings;
                // Source is SoftwarePrefix.PC followed by the release number padded to three
                // digits. For example, version 7 becomes "007" after the prefix.
                updateSiteUser.Source = SoftwarePrefix.PC + GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString().PadLeft(3, '0');
                updateSiteUser.culture = GeneralDeclaration.settings.Language.ConvertToString();
                HelperClass helperClass = new HelperClass();

                // Nothing is sent while an earlier request is marked as failed. The release sync
                // version is checked first only when IsCompareSyncVersion is set.
                if (!(GeneralDeclaration.IsRequestFailed))
                {
                    bool syncVersionStatus = true;
                    if (GeneralDeclaration.IsCompareSyncVersion)
                        syncVersionStatus = helperClass.CheckReleaseSyncVersion();
                    if (syncVersionStatus)
                    {
                        var httpClient = helperClass.GetHttpClientObject();

                        // Reading Result blocks the UI thread until the server answers.
                        var postCallForPatientSecurity = httpClient.PostAsJsonAsync<Patient>("User/PostUpdateRegistrationDetails/", updateSiteUser).Result;
                        if (postCallForPatientSecurity.IsSuccessStatusCode)
                        {
                            // The reply body is read as JSON into a Patient with Newtonsoft. A
                            // null result returns without any message.
                            string jsonContent = postCallForPatientSecurity.Content.ReadAsStringAsync().Result;
                            var sr = new StringReader(jsonContent);
                            var reader = new JsonTextReader(sr);
                            var serializer = new Newtonsoft.Json.JsonSerializer();
                            Patient patient = serializer.Deserialize<Patient>(reader);
                            if (patient == null) return;
                            // An empty reply has already returned above, so patient is set here.
                            patient.UserRoles = new List<MilaBex.Core.Entity.UserInRole>();
                            MilaBex.Core.Entity.UserInRole usRole = new MilaBex.Core.Entity.UserInRole();
                            if (chkAdminRole.IsChecked.HasValue)
                                usRole.IsSelected = chkAdminRole.IsChecked.Value;
                            usRole.RoleId = Convert.ToInt32(MilaBex.Core.Enums.UserInRole.Admin);
                            patient.UserRoles.Add(usRole);
                            usRole = new MilaBex.Core.Entity.UserInRole();
                            if (chkNormalRole.IsChecked.HasValue)
                                usRole.IsSelected = chkNormalRole.IsChecked.Value;
                            usRole.RoleId = Convert.ToInt32(MilaBex.Core.Enums.UserInRole.Normal);
                            patient.UserRoles.Add(usRole);
                            if (patient != null)
                            {

                                patient.UpgradedFromVersion = GeneralDeclaration.version.ToString();
                                patient.IsInsertedInSyncQueue = true;
                                // When the flag is set, the cloud password is taken from the
                                // EncryptedPassword in the server's reply.
                                if (GeneralDeclaration.IsResponseContainEncryptPwd)
                                    patient.CloudPassword = patient.EncryptedPassword.ToString();
                                // Appends a trace line to the application error log file under the
                                // local data path.
                                File.AppendAllText(GeneralDeclaration.LocalApplicationDataPath + "Logs\\" + GeneralDeclaration.applicationErrorLogFileName, "private void btnFinish_Click called." + Environment.NewLine);

                                // The id returned by the local insert is written to the patient
                                // and made the current user before it is checked for being
                                // positive.
                                int userid = patientService.InsertPatient(patient, patient.GlucoseSettings, patient.DeviceClassDurationSetting, patient.ActivitySensorSettings, chHVRegionSelect.hvOnlineStorage, patient.DiaryFilter, patient.TemperatureSettings);

                                patient.PatientID = userid;

                                GeneralDeclaration.currentSelectedPatientId = userid;
                                patientService.UpdateSourceForDefaultSettings(patient);

                                GeneralDeclaration.currentPatientDetails = patientService.SelectPatientByID(userid);

                                // Everything below, including the success message and the switch
                                // to edit mode, runs only for a positive id.
                                if (userid > 0)
                                {
                                    HelperClass helperCls = new HelperClass();
                                    helperCls.SelectSettingsForAllUsers();
                                    GeneralMethods.GetSettingsAndDevicesForCurrentUser(userid);

                                    InsertUpdateUserSyncSetting(userid, GeneralDeclaration.currentPatientDetails.DeviceId.ConvertToString(), string.Empty);
                                    App.ShowOkMsg(Application.Current.Resources["UserDataSaveSuccess"].ToString());
                                    // The user list and the region's HealthVault URLs are reloaded
                                    // before the header combo is refilled, so the new user can
                                    // appear there.
                                    GeneralDeclaration.patientList = patientService.SelectPatientFullName();
                                    GeneralDeclaration.onlineStorage = settingService.GetHealthVaultURLsOfSelectedRegion();
                                    operationMode = OperationMode.Edit;
                                    App.ucHeader.FillPatientCombo();
                                    txtblkHeadline.Visibility = System.Windows.Visibility.Collapsed;
                                    btnRemove.IsEnabled = true;
                                    // FindIndex gives -1 when the header's user is not in the
                                    // list, which clears the combo selection. The index stays 0
                                    // when ItemsSource is not a List of Patient.
                                    int newIndex = 0;
                                    List<Patient> patients = App.ucHeader.cmbPatientName.ItemsSource as List<Patient>;
                                    if (patients != null)
                                        newIndex = patients.FindIndex(t => t.PatientID == App.ucHeader.patientDetailsObj.PatientID);
                                    App.ucHeader.cmbPatientName.SelectedIndex = newIndex;
                                    // The current id is read back from the combo selection and
                                    // copied into the patient before its roles are written.
                                    GeneralDeclaration.currentSelectedPatientId = Convert.ToInt32(App.ucHeader.cmbPatientName.SelectedValue);
                                    App.ucHeader.FillSettingsCombo();
                                    patient.PatientID = GeneralDeclaration.currentSelectedPatientId;
                                    InsertInUserInRole(patient);
                                    DoPageLoad();
                                    App.ucHeader.stkPatientName.Visibility = System.Windows.Visibility.Visible;
                                    System.Windows.Controls.ComboBox deviceComboBox = App.ucHeader.cmbUserDevices;
                                    Image imgDeviceIcon = App.GetChildOfType<Image>(deviceComboBox);
                                    // Without an Image in the device combo, the method returns
                                    // here, so the device selection and medication buttons are
                                    // left as they were.
                                    if (imgDeviceIcon == null) return;
                                    BitmapImage noIconImageSource = new BitmapImage();
                                    noIconImageSource.BeginInit();
                                    noIconImageSource.UriSource = new Uri(@"/Images\icon_nodevice_sel.png", UriKind.Relative);
                                    noIconImageSource.EndInit();
                                    imgDeviceIcon.Source = noIconImageSource;
                                    imgDeviceIcon.Stretch = System.Windows.Media.Stretch.None;
                                    // Index -1 clears the device selection, matching the no-device
                                    // icon set above.
                                    App.ucHeader.cmbUserDevices.SelectedIndex = -1;

                                    // The two medication buttons are shown only for the Basic user
                                    // level, compared without regard to case.
                                    if (patient.UserLevel.Equals(UserLevel.Basic.ToString(), StringComparison.InvariantCultureIgnoreCase))                                               
                                    {
                                        App.ucHeader.btnMedication.Visibility = Visibility.Visible;
                                        App.ucHeader.btnMedication1.Visibility = Visibility.Visible;

                                    }
                                    else
                                    {
                                        App.ucHeader.btnMedication.Visibility = Visibility.Collapsed;
                                        App.ucHeader.btnMedication1.Visibility = Visibility.Collapsed;
                                    }
                                }
                            }

                        }
                        else
                        {
                            // A non-success HTTP status only shows the failure message; nothing is
                            // stored locally.
                            App.ShowOkMsg(Application.Current.Resources["ServerRequest_Msg_Failed"].ToString());
                        }
                    }
                    else
                    {
                        // A failed version check is reported as a version mismatch, unless the
                        // check raised the request-failed flag, which is then reset and reported
                        // as a failed request.
                        if (!GeneralDeclaration.IsRequestFailed)
                        {
                            App.ShowOkMsg(Application.Current.Resources["Synchronization_Version_NotMatched"].ToString());
                        }
                        else
                        {
                            GeneralDeclaration.IsRequestFailed = false;
                            App.ShowOkMsg(Application.Current.Resources["ServerRequest_Msg_Failed"].ToString());
                        }
                    }
                }
                else if (GeneralDeclaration.IsRequestFailed)
                {
                    // Resetting the flag lets the next click send the request again.
                    GeneralDeclaration.IsRequestFailed = false;
                    App.ShowOkMsg(Application.Current.Resources["ServerRequest_Msg_Failed"].ToString());
                }
            }
            else
            {
                App.ShowWarningMsg(validationMessage);
            }
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // The synchronization button is hidden even when the add is not carried out.
            btnSynchronization.Visibility = Visibility.Collapsed;

            try
            {
                // The form is emptied only when CheckForChanges(true) returns true. Any exception
                // is written to the error log and shown as a failed request.
                bool hasDataChanged = App.CheckForChanges(true);
                if (hasDataChanged)
                {
                    AddNewUser();
                }
            }
            catch (Exception exception)
            {
                string applicationErrorLogFileName = GeneralDeclaration.applicationErrorLogFileName;
                HelperMethods.ApplicationErrorLog(applicationErrorLogFileName, exception);
                App.ShowErrorMsg(Application.Current.Resources["ServerRequest_Msg_Failed"].ToString(), "");
            }
        }


        private void btnSave_Click(object sender, RoutedEventArgs e)
        {



            // The current user's details are reloaded from the service after SaveData, even when
            // validation failed and nothing was saved.
            SaveData(true);
            GeneralDeclaration.currentPatientDetails = patientService.SelectPatientByID(GeneralDeclaration.currentSelectedPatientId);
        }

        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A user must be on the form, so nothing is deleted while adding a new one.
                if (patient != null)
                {
                    bool flag = App.ShowYesNoMsg(Application.Current.Resources["ConfirmDeleteUser"].ToString(), "");
                    if (flag)
                    {
                        // The wait cursor is reset to the arrow after the delete, on both the
                        // normal and the exception path.
                        this.Cursor = System.Windows.Input.Cursors.Wait;
                        DeletePatient(patient.PatientID);
                        // When the header has no user selected after the delete, Cancel is
                        // disabled.
                        if (App.ucHeader.cmbPatientName.SelectedItem == null)
                            btnCancel.IsEnabled = false;
                    }
                }
                else
                {
                    App.ShowWarningMsg(Application.Current.Resources["DeleteValidation"].ToString());

                }
                this.Cursor = Cursors.Arrow;
            }
            catch (Exception ex)
            {
                this.Cursor = Cursors.Arrow;
                GeneralMethods.HandleError(ex);
            }
        }

        private void btnSignUpToCloud_Click(object sender, RoutedEventArgs e)
        {
            // A new window is made for each click, and its Closed handler is attached before it is
            // shown.
            chSignupToCloudWindow = new chSignupToCloud();
            chSignupToCloudWindow.Closed += chSignupToCloudWindow_Closed;
            chSignupToCloudWindow.ShowDialog();
            // After a true result, the e-mail and password boxes appear and the sign-up button is
            // hidden. The confirmation box is shown only for a new cloud account. The sync setting
            // controls are shown in both cases.
            if (chSignupToCloudWindow.DialogResult.Value)
            {
                if (GeneralDeclaration.IsAlreadyCloudUser)
                {
                    SetSignUpToCloudControlVisiblity(Visibility.Visible, Visibility.Collapsed, Visibility.Collapsed);
                }
                else
                {
                  
                    SetSignUpToCloudControlVisiblity(Visibility.Visible, Visibility.Visible, Visibility.Collapsed);
                }
                setVisiblityForSyncSettingControls(Visibility.Visible);

            }
        }


        #endregion

        #region Page load and save
        /// <summary>
        /// Shows the current user, or an empty form for a new user when no user is selected.
        /// </summary>
        public void DoPageLoad()
        {
            // Save is shown and Finish hidden. The units are applied before the patient details
            // are filled in. A positive current id shows that user in edit form, otherwise the
            // form is emptied for a new user.
            App.SetCurrentPage(PageType.UserControl, this);
            btnSave.Visibility = Visibility.Visible;
            btnFinish.Visibility = Visibility.Collapsed;
            UnitChange();
            FillPatientDetails();
            if (GeneralDeclaration.currentSelectedPatientId > 0)
            {
                txtblkHeadline.Visibility = Visibility.Collapsed;
                btnRemove.IsEnabled = true;
            }
            else
                AddNewUser();
        }

        /// <summary>
        /// Empties the form for a new user. Save then inserts instead of updating; Cancel goes back
        /// to the user selected before.
        /// </summary>
        public void AddNewUser()
        {
            // The previous selection is kept before patient is cleared. With patient null and mode
            // Add, the next SaveData inserts.
            patientId = GeneralDeclaration.currentSelectedPatientId;
            patient = null;
            operationMode = OperationMode.Add;
            ClearValues();
            txtblkHeadline.Visibility = Visibility.Visible;
            btnRemove.IsEnabled = false;
            txtEmail.IsReadOnly = false;
            // A new user starts with the cloud fields and sync settings hidden and only the
            // sign-up button shown.
            SetSignUpToCloudControlVisiblity(Visibility.Collapsed, Visibility.Collapsed, Visibility.Visible);
            setVisiblityForSyncSettingControls(Visibility.Collapsed);
        }

        /// <summary>
        /// Inserts a new user or updates the shown one. App.SaveUserDataOnCurrentPage calls it by
        /// name with false. Returns false when a field is missing or invalid.
        /// </summary>
        public bool SaveData(bool showSuccessmsg)
        {
            // Validation comes first. On failure the warning is shown and nothing is saved.
            if (!ValidateAllControls())
            {
                App.ShowWarningMsg(validationMessage);
                return false;
            }
            if (patient == null || operationMode == OperationMode.Add)
            {
                // An existing cloud user logs in to the account, whose profile is then brought in.
                if (GeneralDeclaration.IsAlreadyCloudUser && txtEmail.Visibility == Visibility.Visible)
                {
                    registrationConfirmation = new chRegistrationConfirmation();
                    registrationConfirmation.Closed += registrationConfirmation_Closed;
                    registrationConfirmation.ShowDialog();
                }
                else
                    Save(showSuccessmsg);
            }
            else
                Update(showSuccessmsg);
            // True means only that validation passed. It is returned whether the dialog, Save or
            // Update was used.
            return true;
        }

        /// <summary>
        /// The cloud fields: e-mail and cloud password, the password confirmation (only for a new
        /// cloud account) and the sign-up button.
        /// </summary>
        public void SetSignUpToCloudControlVisiblity(Visibility emailAndPasswordVisibility, Visibility confirmPasswordVisibility, Visibility signUpVisibility)
        {
            // Each chained assignment gives the label or border the same visibility as its input
            // box.
            bdEmail.Visibility = txtEmail.Visibility = emailAndPasswordVisibility;
            txtblkCloudPassword.Visibility = txtCloudPassword.Visibility = emailAndPasswordVisibility;
            txtblkCloudConfirmPassword.Visibility = txtCloudConfirmPassword.Visibility = confirmPasswordVisibility;
            btnSignUpToCloud.Visibility = signUpVisibility;
        }

        /// <summary>
        /// Shows the profile picture, or the empty picture when there is none.
        /// </summary>
        private void BindImageWithSource(byte[] imageData)
        {
            // Null and empty arrays both show the no-picture placeholder and hide the remove
            // button.
            if (imageData != null && imageData.Length > 0)
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                // OnLoad reads the whole stream during EndInit, so the image does not depend on
                // the MemoryStream afterwards.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = new MemoryStream(imageData);
                image.EndInit();
                // UniformToFill fills the border and keeps the aspect ratio, cropping the picture
                // if needed.
                brdUserImage.Background = new ImageBrush(image) { Stretch = Stretch.UniformToFill };
                brdUserImage.Visibility = Visibility.Visible;
                brdRemoveUserImage.Visibility = Visibility.Visible;
                brdNoUserImage.Visibility = Visibility.Collapsed;
            }
            else
            {
                brdUserImage.Background = null;
                brdUserImage.Visibility = Visibility.Collapsed;
                brdRemoveUserImage.Visibility = Visibility.Collapsed;
                brdNoUserImage.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// True, after a warning, when another user has the same first and last name.
        /// </summary>
        private bool CheckIfUserWithSameNameExists()
        {
            bool userExists = false;
            // The check runs only when both names are filled in; otherwise it returns false. The
            // current patient's id is passed along, or 0 while adding.
            if (!txtFirstName.Text.Trim().Equals(string.Empty) && !txtLastName.Text.Trim().Equals(string.Empty))
            {
                userExists = patientService.CheckIfPatientIsDuplicate(txtFirstName.Text.Trim(), txtLastName.Text, patient != null ? patient.PatientID : 0);
                if (userExists)
                    App.ShowWarningMsg(Application.Current.Resources["User_DuplicateUserName"].ToString());
            }
            return userExists;
        }
        #endregion





    }
}
