/*
 * Runs the application's header bar: picking the current user, opening device-class pages and
 * settings entries, printing reports, reading a device and uploading readings to HealthVault.
 * Choosing a user in cmbPatientName, after an optional password check, loads that user into
 * GeneralDeclaration. The upload, print and auto-sync code then read those shared values
 * (currentPatientDetails, currentSelectedPatientId, CurrentSelectedDeviceClassName). Long work
 * runs on BackgroundWorkers built in the constructor. A device read copies the picked device into
 * fields before dataTransferWorker starts, and the worker's progress feeds the progress window.
 * Each navigation handler sets currentSelectedTabCategory before it calls NavigateToPage.
 */
using System;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.ComponentModel;
using System.Security.Policy;
using Microsoft.Win32;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Controls;



using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using MilaBex.Client.HelperClasses;
using MilaBex.Client.Modules.Common;
using MilaBex.Service;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using Microsoft.Health;
using Microsoft.Health.ItemTypes;
using SharpRaven.Data;


namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for UCHeader.xaml
    /// </summary>
    public partial class ucHeader : UserControl
    {
        #region Private Members
        /// <summary>
        /// Loads and updates users. It serves user selection, the device-class list and saving the
        /// HealthVault region.
        /// </summary>
        PatientService patientService;
        DataTransferService dataTransferService;
        MeasurementsService measureService;
        MeasurementsService measurementService;
        ScaleMeasurementService scaleMeasurementService;
        GlucoseMeasurementService glucoseMeasurementService;
        public Patient patientDetailsObj;
        /// <summary>
        /// Kept as a field because chHVRegionSelect_Closed reads isSaved and hvOnlineStorage from
        /// the same dialog instance after it closes.
        /// </summary>
        chHealthvaultRegionSelect chHVRegionSelect;
        /// <summary>
        /// Opened by btnUSBDevice_Click before the worker starts.
        /// dataTransferWorker_ProgressChanged writes to it, so it must exist before RunWorkerAsync
        /// is called.
        /// </summary>
        chDataTransferProgress dataTransferProgressWindow;
        chBPShowDataTransfer dataTransferResults;
        chShowGlucoseDataTransfer glucoseDataTransferResults;
        chShowASDataTransfer asDataTransferWindow;
        /// <summary>
        /// The device-read worker. Its IsBusy flag is what stops btnUSBDevice_Click from starting a
        /// second read while one is running.
        /// </summary>
        public BackgroundWorker dataTransferWorker;
        BackgroundWorker insertIntoSyncQueueWorker;
        BackgroundWorker assignioDataUploadWorker;
        /// <summary>
        /// Null until a cloud user with automatic sync is selected. activateAutoSyncForCloudUser
        /// stops it and replaces it on each call.
        /// </summary>
        DispatcherTimer autoSyncTimer;
        DataTransferDetails dataTransferDetails;
        // The device being read, taken from the device chosen in chDeviceSelection.
        string deviceName;
        /// <summary>
        /// deviceName, unit and userOnDevice are copied from the picked device on the UI thread.
        /// The worker thread reads them in dataTransferWorker_DoWork, so they must stay unchanged
        /// while dataTransferWorker.IsBusy.
        /// </summary>
        string unit;
        /// <summary>
        /// Built as "/Images/Devices/" + ImageName + "_Medium.png"; for example, ImageName "X"
        /// gives "/Images/Devices/X_Medium.png".
        /// </summary>
        string deviceNameImagePath;
        string messageToDisplay;
        int userOnDevice;
        int deviceId;
        bool isHIDDevice;
        Core.Enums.Devices selectedDevice;
        List<Measurements> newTransferedMeasurements;
        List<ScaleMeasurement> newTransferedScaleMeasurements;
        List<GlucoseMeasurement> newTransferedGlucoseMeasurement;
        #endregion

        #region Constructor
        public ucHeader()
        {
            InitializeComponent();
            patientService = new PatientService();

            // Only this worker reports progress and supports cancellation. The other two workers
            // leave both off, so calling ReportProgress on them would throw
            // InvalidOperationException.
            dataTransferWorker = new BackgroundWorker();
            dataTransferWorker.WorkerReportsProgress = true;
            dataTransferWorker.WorkerSupportsCancellation = true;
            dataTransferWorker.DoWork += dataTransferWorker_DoWork;
            dataTransferWorker.ProgressChanged += dataTransferWorker_ProgressChanged;
            dataTransferWorker.RunWorkerCompleted += dataTransferWorker_RunWorkerCompleted;

            insertIntoSyncQueueWorker = new BackgroundWorker();
            insertIntoSyncQueueWorker.DoWork += insertIntoSyncQueueWorker_DoWork;
            insertIntoSyncQueueWorker.RunWorkerCompleted += insertIntoSyncQueueWorker_RunWorkerCompleted;

            assignioDataUploadWorker = new BackgroundWorker();
            assignioDataUploadWorker.DoWork += assignioDataUploadWorker_DoWork;
            assignioDataUploadWorker.RunWorkerCompleted += assignioDataUploadWorker_RunWorkerCompleted;

            // The settings list does not wait for a user, so settings and backup are reachable
            // before the first user exists.
            FillSettingsCombo();
        }
        #endregion

        /// <summary>
        /// Stores the region only when the dialog was saved. It then re-enters the upload handler
        /// with null arguments, which now finds URLs set and goes on to authorisation or upload. A
        /// cancelled dialog leaves the URLs empty, so the next click opens the dialog again.
        /// </summary>
        void chHVRegionSelect_Closed(object sender, EventArgs e)
        {
            if (chHVRegionSelect.isSaved)
            {
                int result = patientService.UpdateHealthVaultURLsBasedOnSelectedRegion(chHVRegionSelect.hvOnlineStorage);
                SettingsService settingService = new SettingsService();
                // The reload is needed because the re-entered upload handler checks
                // GeneralDeclaration.onlineStorage. Without it, that handler would still see empty
                // URLs and open the region dialog a second time.
                GeneralDeclaration.onlineStorage = settingService.GetHealthVaultURLsOfSelectedRegion();
                imgHealthVault_MouseLeftButtonUp(null, null);
            }
        }

        #region Event Declaration
        /// <summary>
        /// Sets the hand cursor and, for a HealthVault user, the HealthVault tip. The if covers
        /// only the try block, so on other tabs the tooltip is still replaced, but with empty text.
        /// </summary>
        private void imgHealthVault_MouseEnter(object sender, MouseEventArgs e)
        {
            string toolTipText = string.Empty;
            ToolTip headerTip = new ToolTip();
            headerTip.Width = 320;
            if (GeneralDeclaration.currentSelectedTabCategory == Enums.TabControlCatagory.DeviceClassTab || GeneralDeclaration.currentSelectedTabCategory == Enums.TabControlCatagory.UserProfileTab)

                try
                {
                    if (GeneralDeclaration.currentPatientDetails.OnlineStorageMedium == Convert.ToString(Enums.OnlineStorage.HealthVault))
                    {
                        this.Cursor = Cursors.Hand;
                        toolTipText = Application.Current.Resources["Header_TIP_HealthVault"].ToString();
                    }
                    else
                    {
                        this.Cursor = Cursors.Hand;
                    }

                }
                catch (Exception ex)
                {
                    GeneralMethods.HandleError(ex);
                }

            // The tooltip is rebuilt on every mouse enter, so its text follows the current tab and
            // user.
            headerTip.Content = toolTipText;
            imgHealthVault.ToolTip = headerTip;

        }

        private void imgHealthVault_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Uploads the current user's readings to HealthVault. It is also called with null
        /// arguments once the region has been chosen. Without a region the region dialog opens
        /// first; without an authorised record the HealthVault authorisation starts instead.
        /// </summary>
        private void imgHealthVault_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // OnlineStorageMedium holds the enum name as a string, so the comparison is
                // against the text "HealthVault". With no user selected, nothing happens.
                if (GeneralDeclaration.currentPatientDetails == null || GeneralDeclaration.currentPatientDetails.OnlineStorageMedium != Convert.ToString(OnlineStorage.HealthVault))
                    return;

                // A region counts as missing only when both URLs are empty; one set URL is enough
                // to go on.
                if (string.IsNullOrEmpty(GeneralDeclaration.onlineStorage.ShellURL) && string.IsNullOrEmpty(GeneralDeclaration.onlineStorage.HealthServiceURL))
                {
                    chHVRegionSelect = new chHealthvaultRegionSelect();
                    chHVRegionSelect.Closed += chHVRegionSelect_Closed;
                    chHVRegionSelect.ShowDialog();
                    return;
                }

                // A new client is created on every click and stored globally. Other code can then
                // reach the client for the current user.
                GeneralDeclaration.hvClientForCurrentUser = new HealthVaultClient();
                if (!GeneralDeclaration.hvClientForCurrentUser.CheckPersonAuthorizarion())
                {
                    GeneralDeclaration.hvClientForCurrentUser.StartUserAuthorizationProcess();
                    return;
                }
                // CheckPersonAuthorizarion may have linked a record to the current user; it is
                // stored before the upload.
                new HealthVaultService().UpdatePatientForHV(GeneralDeclaration.currentPatientDetails);

                // The busy indicator is shown on the UI thread before the upload worker starts.
                App.ShowHideBusyIndicator(true);
                assignioDataUploadWorker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// Runs for every change of the selected user, also when code changes the selection. A
        /// user with a password is asked for it unless alreadySavedPassword says it was just given;
        /// a wrong or cancelled password goes back to the previous user, or to none.
        /// </summary>
        private void cmbPatientName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // SelectedItem is null when the list is emptied or the index is set to -1. In that
                // case only ChangeUser runs, and auto-sync is not restarted.
                Patient selectedPatient = cmbPatientName.SelectedItem as Patient;
                if (selectedPatient != null)
                {
                    // alreadySavedPassword is a one-shot flag. Code sets it before changing the
                    // selection itself, so the re-raised event skips the prompt; it is cleared
                    // again afterwards.
                    if (!GeneralDeclaration.alreadySavedPassword && !string.IsNullOrEmpty(selectedPatient.Password))
                    {
                        chUserCredentials credentials = new chUserCredentials();
                        credentials.password = selectedPatient.Password;
                        credentials.userName = selectedPatient.FullName;
                        credentials.ShowDialog();
                        if (!credentials.validPassword)
                        {
                            // Example: user A is at index 0 and user B at index 2 has a password
                            // that is typed wrongly. The id becomes 0, the flag is set, and
                            // setting SelectedIndex to 0 re-raises this handler at once for A.
                            // That run skips the prompt and restores A's id and index. With no
                            // previous user (index -1) the item is null, so only ChangeUser runs
                            // and the id stays 0.
                            GeneralDeclaration.currentSelectedPatientId = 0;
                            GeneralDeclaration.alreadySavedPassword = true;
                            cmbPatientName.SelectedIndex = GeneralDeclaration.currentPatientSelectedIndex;
                            GeneralDeclaration.alreadySavedPassword = false;
                            return;
                        }
                    }
                    // Cleared so the next change made by the user asks for the password again.
                    GeneralDeclaration.alreadySavedPassword = false;

                    GeneralDeclaration.currentSelectedPatientId = selectedPatient.PatientID;
                    GeneralDeclaration.currentPatientSelectedIndex = cmbPatientName.SelectedIndex;
                    // The full record is loaded by PatientID rather than taken from the list item.
                    // The HealthVault upload, printing and auto-sync read this object.
                    GeneralDeclaration.currentPatientDetails = patientService.SelectPatientByID(selectedPatient.PatientID);
                    txtblkUserName.Text = selectedPatient.FullName;
                    BindImageWithSource(GeneralDeclaration.currentPatientDetails.LocalProfileImage, GeneralDeclaration.DefaultUserImagePath);
                }
                // Runs even with no user selected, so the rest of the header can follow the empty
                // selection.
                ChangeUser();
                if (selectedPatient != null)
                    activateAutoSyncForCloudUser();
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// Also called with null event args after the user list is filled: the tooltip names the
        /// selected user, or asks for one.
        /// </summary>
        private void cmbPatientName_MouseEnter(object sender, MouseEventArgs e)
        {
            // An empty name gives no tooltip rather than an empty one.
            cmbPatientName.ToolTip = string.IsNullOrEmpty(txtblkUserName.Text) ? null : txtblkUserName.Text;
            this.Cursor = Cursors.Hand;
        }

        private void cmbPatientName_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Shows the selected device class in the combo and, when the user picked it from the open
        /// list, opens its page. Pages that set SelectedIndex themselves open their page on their
        /// own, so a change made in code only updates the icon.
        /// </summary>
        private void cmbUserDevices_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Null when ItemsSource is replaced or the index is -1; then neither the icon nor
                // the page changes.
                DeviceClasses deviceClass = cmbUserDevices.SelectedItem as DeviceClasses;
                if (deviceClass == null)
                    return;
                CheckForDefaultImageInCombox(cmbUserDevices, deviceClass.Image);
                // An open drop-down means the user made the pick. FillUserDeviceCombo and pages
                // that set SelectedIndex in code do so with the list closed, so they only refresh
                // the icon.
                if (!cmbUserDevices.IsDropDownOpen)
                    return;

                // The cast relies on DeviceClassId values matching DeviceClassName members. This
                // global is set before the height check, so it changes even when the scale page is
                // refused.
                GeneralDeclaration.CurrentSelectedDeviceClassName = (DeviceClassName)deviceClass.DeviceClassId;
                UserControl page;
                switch (GeneralDeclaration.CurrentSelectedDeviceClassName)
                {
                    case DeviceClassName.DiagnosticScaleMonitor:
                        // The scale page needs a valid height and age. Without them the message is
                        // shown and the current page stays open.
                        if (!GeneralMethods.CheckForValidHeightAndAge())
                        {
                            App.ShowOkMsg(Application.Current.Resources["HeightRequiredMessage"].ToString());
                            return;
                        }
                        page = new ucScaleTabControl();
                        break;
                    case DeviceClassName.BloodGlucoseMonitor:
                        page = new ucGlucoseTabControl();
                        break;
                    case DeviceClassName.ActivitySensor:
                        page = new ucASTabControl();
                        break;
                    case DeviceClassName.Sleep:
                        page = new ucSleepTabControl();
                        break;
                    case DeviceClassName.PulseOximeter:
                        page = new ucPulseOximeterTabControl();
                        break;
                    case DeviceClassName.Pulse:
                        page = new ucPulseTabControl();
                        break;
                    case DeviceClassName.Temperature:
                        page = new ucTemperatureTabControl();
                        break;
                    // Covers the blood pressure class and any id not listed above.
                    default:
                        page = new ucTabControls();
                        break;
                }
                // The date range for the class is set before the new page is created, so the page
                // can use it.
                HelperClass.SetDate(GeneralDeclaration.CurrentSelectedDeviceClassName);
                GeneralDeclaration.currentSelectedTabCategory = TabControlCatagory.DeviceClassTab;
                NavigateToPage(page);
                // Device pages show the header icons; the profile and device-settings pages hide
                // them.
                ShowHideIcons(true);
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// Opens the page or window of the chosen settings entry, then clears the selection so the
        /// same entry can be chosen again.
        /// </summary>
        private void cmbSettings_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBoxItem selectedItem = cmbSettings.SelectedItem as ComboBoxItem;
            if (selectedItem == null)
                return;
            // Setting the index to -1 re-raises this handler with a null item, which returns at
            // once. This lets the same entry be chosen again, because an unchanged selection
            // raises no event.
            cmbSettings.SelectedIndex = -1;
            cmbSettings.IsDropDownOpen = false;
            try
            {
                // The Tag strings must match those set in FillSettingsCombo. An unknown tag does
                // nothing.
                switch (selectedItem.Tag.ToString())
                {
                    case "Profile":
                        ucUserProfileTabControl profileTabControl = new ucUserProfileTabControl();
                        // The profile page is also kept on App so other code can reach the open
                        // instance.
                        App.profileTabControl = profileTabControl;
                        GeneralDeclaration.currentSelectedTabCategory = TabControlCatagory.UserProfileTab;
                        GeneralDeclaration.currentSelectedSettingsItem = SettingsComboItems.MyProfile;
                        NavigateToPage(profileTabControl);
                        ShowHideIcons(false);
                        break;
                    case "Devices":
                        GeneralDeclaration.currentSelectedTabCategory = TabControlCatagory.UserProfileTab;
                        GeneralDeclaration.currentSelectedSettingsItem = SettingsComboItems.MyDevices;
                        NavigateToPage(new ucUserDeviceSetting());
                        ShowHideIcons(false);
                        break;
                    case "Settings":
                        // Settings and backup open as modal windows and leave the tab category and
                        // page unchanged.
                        new chSettings().ShowDialog();
                        break;
                    case "Backup":
                        new chBackupRestoreData().ShowDialog();
                        break;
                }
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        private void btnCockpit_Click(object sender, RoutedEventArgs e)
        {
            // Each click sets the category first, then navigates to a new page instance. The same
            // holds for the diary and medication buttons.
            GeneralDeclaration.currentSelectedTabCategory = TabControlCatagory.Cockpit;
            NavigateToPage(new ucDashBoard());
        }

        private void btnDiary_Click(object sender, RoutedEventArgs e)
        {
            GeneralDeclaration.currentSelectedTabCategory = TabControlCatagory.Diary;
            NavigateToPage(new DiaryDataView());
        }

        private void btnMedication_Click(object sender, RoutedEventArgs e)
        {
            GeneralDeclaration.currentSelectedTabCategory = TabControlCatagory.Medication;
            NavigateToPage(new ucMedicationData());
        }

        /// <summary>
        /// Opens the report choice for the device class shown in the header, as the temperature
        /// page does for its own print button.
        /// </summary>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // A user is checked before a device class, so with neither selected only the user
            // message appears.
            if (cmbPatientName.SelectedIndex == -1)
                App.ShowOkMsg(Application.Current.Resources["PrintValidation"].ToString());
            else if (cmbUserDevices.SelectedIndex == -1)
                App.ShowOkMsg(Application.Current.Resources["NoDeviceClassSelectedPrintValidation"].ToString());
            else
            {
                chPrintPDFReports printPDFReports = new chPrintPDFReports();
                printPDFReports.print = true;
                // The report window receives the enum name, for example "Temperature" for
                // DeviceClassName.Temperature.
                printPDFReports.deviceName = GeneralDeclaration.CurrentSelectedDeviceClassName.ToString();
                printPDFReports.showDistributedAnalysisRow = true;
                printPDFReports.ShowDialog();
                // Only a confirmed choice that asks for a preview goes on to build a document.
                if (printPDFReports.cancel || !printPDFReports.showprintPDFPreviewDialog)
                    return;
                // The document of the selected device class, shown in the print preview as the
                // temperature tab's PDF button shows its own.
                Telerik.Windows.Documents.Model.RadDocument document;
                // Each class passes the report options its builder accepts. For example, only the
                // scale and activity builders take a type (scaleType, asType).
                switch (GeneralDeclaration.CurrentSelectedDeviceClassName)
                {
                    case DeviceClassName.DiagnosticScaleMonitor: document = PDFExportMethodes.CreateScaleDocument(printPDFReports.showUserData, printPDFReports.showMedication, printPDFReports.showDataGrid, printPDFReports.showChart, printPDFReports.scaleType, printPDFReports.showDistributedAnalysis, printPDFReports.showAnalysis, printPDFReports.showOverview); break;
                    case DeviceClassName.BloodGlucoseMonitor: document = PDFExportMethodes.CreateGlucoseDocument(printPDFReports.showUserData, printPDFReports.showMedication, printPDFReports.showDataGrid, printPDFReports.showChart); break;
                    case DeviceClassName.ActivitySensor: document = PDFExportMethodes.CreateActivityDocument(printPDFReports.showUserData, printPDFReports.showMedication, printPDFReports.showDataGrid, printPDFReports.showChart, printPDFReports.asType); break;
                    case DeviceClassName.Sleep: document = PDFExportMethodes.CreateSleepDocument(printPDFReports.showUserData, printPDFReports.showMedication, printPDFReports.showDataGrid, printPDFReports.showChart); break;
                    case DeviceClassName.PulseOximeter: document = PDFExportMethodes.CreatePulseOximeterDocument(printPDFReports.showUserData, printPDFReports.showMedication, printPDFReports.showDataGrid, printPDFReports.showChart); break;
                    case DeviceClassName.Pulse: document = PDFExportMethodes.CreatePulseDocument(printPDFReports.showUserData, printPDFReports.showMedication, printPDFReports.showDataGrid, printPDFReports.showChart); break;
                    case DeviceClassName.Temperature: document = PDFExportMethodes.CreateTemperatureDocument(printPDFReports.showUserData, printPDFReports.showMedication, printPDFReports.showDataGrid, printPDFReports.showChart, printPDFReports.showDistributedAnalysis, printPDFReports.showAnalysis, printPDFReports.showOverview, printPDFReports.showMAD, true); break;
                    default: document = PDFExportMethodes.CreateBPDocument(printPDFReports.showUserData, printPDFReports.showMedication, printPDFReports.showDataGrid, printPDFReports.showChart, printPDFReports.showDistributedAnalysis, printPDFReports.showAnalysis, printPDFReports.showMAD); break;
                }
                // Paged layout makes the preview show page breaks as they will print.
                document.LayoutMode = Telerik.Windows.Documents.DocumentLayoutMode.Paged;
                // The preview window is created once and reused for later prints, so only the
                // document is swapped.
                if (App.printPreviewDialog == null)
                    App.printPreviewDialog = new chPrintPreview();
                App.printPreviewDialog.RadRichTextBox1.IsReadOnly = true;
                App.printPreviewDialog.RadRichTextBox1.Document = document;
                App.printPreviewDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Lets the user pick one of their devices, then reads it on dataTransferWorker while the
        /// progress window is shown. Closing the device window without a pick reads nothing.
        /// </summary>
        private void btnUSBDevice_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // One read at a time; a click during a running read is ignored.
                if (dataTransferWorker.IsBusy)
                    return;
                // Cleared first, so a device left from an earlier pick is not read again when the
                // window closes without a choice.
                GeneralDeclaration.selectedDataTransferDevice = null;
                new chDeviceSelection().ShowDialog();
                UserDevices device = GeneralDeclaration.selectedDataTransferDevice;
                if (device == null)
                    return;

                deviceName = device.DeviceName;
                deviceId = Convert.ToInt32(device.DeviceId);
                userOnDevice = Convert.ToInt32(device.UserOnDevice);
                unit = device.Unit;
                deviceNameImagePath = "/Images/Devices/" + device.ImageName + "_Medium.png";
                // Shown non-modally so the UI thread stays free to handle the worker's progress
                // events.
                dataTransferProgressWindow = new chDataTransferProgress();
                dataTransferProgressWindow.Show();
                dataTransferWorker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        private void autoSyncTimer_Tick(object sender, EventArgs e)
        {
            // A tick is skipped when there is no user control or another sync is running. The
            // timer keeps ticking and tries again next interval.
            if (App.user != null && !GeneralDeclaration.IsAnySyncIsWorking)
                App.user.AutoSynMethod();
        }
        #endregion Event Declaration

        #region Public Methods
        /// <summary>
        /// Lists the eight device classes in sequence order (BP, scale, glucose, activity, sleep,
        /// pulse oximeter, pulse, temperature) with the image of the user's default device of each
        /// class. The selected position is kept.
        /// </summary>
        public void FillUserDeviceCombo()
        {
            // Replacing ItemsSource resets the selection, so the old position is saved and
            // restored; -1 stays -1. The list is closed, so restoring it only refreshes the icon
            // in cmbUserDevices_SelectionChanged.
            int selectedIndex = cmbUserDevices.SelectedIndex;
            // Asks for thumbnail-size images for the combo face.
            cmbUserDevices.ItemsSource = patientService.GetDefaultUserDevicesByPatientID(GeneralDeclaration.currentSelectedPatientId, ImageSize._Thumbnail);
            cmbUserDevices.SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// The settings list: the profile page, the device choice (only once a user is selected),
        /// the program settings and backup/restore.
        /// </summary>
        public void FillSettingsCombo()
        {
            // The list is rebuilt on each call. At startup no user is selected, so it holds three
            // entries: profile, settings and backup.
            cmbSettings.Items.Clear();
            cmbSettings.Items.Add(new ComboBoxItem { Content = Application.Current.Resources["Header_CMB_Profile"], Tag = "Profile" });
            // Needs both a stored user id and a visible selection. After a failed password (id 0)
            // the device entry is left out.
            if (GeneralDeclaration.currentSelectedPatientId > 0 && cmbPatientName.SelectedIndex != -1)
                cmbSettings.Items.Add(new ComboBoxItem { Content = Application.Current.Resources["Header_CMB_Devices"], Tag = "Devices" });
            cmbSettings.Items.Add(new ComboBoxItem { Content = Application.Current.Resources["Header_CMB_Settings"], Tag = "Settings" });
            cmbSettings.Items.Add(new ComboBoxItem { Content = Application.Current.Resources["Header_CMB_Backup"], Tag = "Backup" });
        }

        /// <summary>
        /// Puts the given image on the face of an image combo (the device combo): the selected
        /// device class, or the default image when no page of a device class is open.
        /// </summary>
        public void CheckForDefaultImageInCombox(ComboBox comboBox, string imagePath)
        {
            // Searches the combo for an Image. When none is found, nothing changes.
            Image imgIcon = App.GetChildOfType<Image>(comboBox);
            if (imgIcon != null)
                imgIcon.Source = App.GetBitmapImage(imagePath);
        }

        /// <summary>
        /// Restarts the auto-sync timer for the current user. It runs only for a cloud user who
        /// chose automatic sync, and not while a sync is running; every
        /// GeneralDeclaration.DefaultSyncIntervalTime minutes it starts ucUser.AutoSynMethod.
        /// </summary>
        public void activateAutoSyncForCloudUser()
        {
            // The old timer is stopped first, so switching users leaves at most one timer running.
            // Any early return below leaves none running.
            if (autoSyncTimer != null)
                autoSyncTimer.Stop();
            Patient currentPatient = GeneralDeclaration.currentPatientDetails;
            // A missing or empty FinalIdentifier means the user has no cloud account. The timer is
            // also not started while a sync is running.
            if (currentPatient == null || currentPatient.FinalIdentifier == null || currentPatient.FinalIdentifier == Guid.Empty || GeneralDeclaration.IsAnySyncIsWorking)
                return;
            UserSyncSettings userSyncSettings = new SettingsService().SelectUserSyncSettingsByPatientID(currentPatient.PatientID);
            // Anything other than true, including a missing settings row, counts as automatic sync
            // switched off.
            if (userSyncSettings == null || userSyncSettings.IsAutoSync != true)
                return;
            autoSyncTimer = new DispatcherTimer();
            // For example, a DefaultSyncIntervalTime of 15 gives a tick every 15 minutes.
            // DispatcherTimer ticks run on the UI thread.
            autoSyncTimer.Interval = TimeSpan.FromMinutes(GeneralDeclaration.DefaultSyncIntervalTime);
            autoSyncTimer.Tick += autoSyncTimer_Tick;
            autoSyncTimer.Start();
        }
        #endregion Public Methods


        #region Background Threads
        private void dataTransferWorker_DoWork(object sender, DoWorkEventArgs e)
        {

            try
            {
                // In test mode no device is read, and the worker completes at once.
                if (!GeneralDeclaration.testMode)
                StartDataTransfer(deviceName, userOnDevice,unit);
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }


        private void dataTransferWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                // BackgroundWorker raises ProgressChanged on the thread that started it, here the
                // UI thread, so the window can be updated directly.
                dataTransferProgressWindow.SetProgressBarValue(e.ProgressPercentage);
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }
        #endregion Background Threads

    }
}
