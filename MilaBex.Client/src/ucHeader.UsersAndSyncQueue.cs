/*
 * Keeps the header's patient selection, icons and per-user views in step with the chosen patient,
 * and drives two background workers. When the patient changes, ChangeUser reloads settings,
 * devices and medication for GeneralDeclaration.currentSelectedPatientId and reloads whichever tab
 * category is open. It then calls InsertDataInSyncQueue, which may start
 * insertIntoSyncQueueWorker. InsertDataInSyncQueue turns the busy indicator on before starting its
 * worker, and both worker completion handlers turn it off. The upload worker passes its result to
 * its completion handler through the messageToDisplay field, and most of the flow reads and writes
 * GeneralDeclaration statics rather than passing values.
 */
using MilaBex.Client.HelperClasses;
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using MilaBex.Service;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;


namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucHeader.xaml
    /// </summary>
    public partial class ucHeader : UserControl
    {
        #region Event Handlers:
        /// <summary>
        /// Refreshes medication data and the visible view after an insert. Medication is reloaded
        /// first for all users and then for the current patient, before any view reloads. The
        /// Cockpit reloads through the dashboard. Any other category reloads the tab control for
        /// the current device class at currentSelectedTabIndex, passing true as the second
        /// argument.
        /// </summary>
        private void dataTransferResults_OnInsert(object sender, RoutedEventArgs e)
        {
            try
            {
                HelperClass helperObj = new HelperClass();
                helperObj.SelectMedicationForAllUsers( MedicationDataType.Medication);
                helperObj.SelectMedicationAndMedicationRefByPatientId(GeneralDeclaration.currentSelectedPatientId);
                if (GeneralDeclaration.currentSelectedTabCategory == TabControlCatagory.Cockpit)
                {
                    App.dashBoard.DoPageLoad();
                }
                else
                {
                    // Each device class has its own tab control, and a class not listed in this
                    // chain leaves the current view as it is.
                    if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.BloodPressureMonitor)
                        App.tabControl.LoadUserControl(GeneralDeclaration.currentSelectedTabIndex, true);
                    else if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.DiagnosticScaleMonitor)
                        App.scaleTabControl.LoadUserControl(GeneralDeclaration.currentSelectedTabIndex, true);
                    else if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.BloodGlucoseMonitor)
                        App.glucoseTabControl.LoadUserControl(GeneralDeclaration.currentSelectedTabIndex, true);
                    else if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.ActivitySensor)
                        App.asTabControl.LoadUserControl(GeneralDeclaration.currentSelectedTabIndex,true);
                    else if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.Sleep)
                        App.sleepTabControl.LoadUserControl(GeneralDeclaration.currentSelectedTabIndex,true);
                    else if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.PulseOximeter)
                        App.pulseOximeterTabControl.LoadUserControl(GeneralDeclaration.currentSelectedTabIndex,true);
                    else if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.Pulse)
                        App.pulseTabControl.LoadUserControl(GeneralDeclaration.currentSelectedTabIndex, true); 
                }
            }
            catch (Exception ex)
            {
                // Any exception from the medication or view reloads goes to the shared error
                // handler instead of escaping the event handler.
                GeneralMethods.HandleError(ex);
            }
        }
        #endregion

        #region BackgroundWorker
        /// <summary>
        /// Runs after insertIntoSyncQueueWorker finishes and hides the busy indicator that
        /// InsertDataInSyncQueue showed before starting the worker.
        /// </summary>
        private void insertIntoSyncQueueWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            App.ShowHideBusyIndicator(false);
        }

        /// <summary>
        /// Runs on a background thread and reads the patient id from GeneralDeclaration when the
        /// work starts, so the id used is whatever is current at that moment. An exception thrown
        /// here reaches RunWorkerCompleted through e.Error, and the completion handler still hides
        /// the indicator.
        /// </summary>
        private void insertIntoSyncQueueWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            HelperClass helperObj = new HelperClass();
            helperObj.InsertIntoSynchQueue(GeneralDeclaration.currentSelectedPatientId);
        }

        /// <summary>
        /// Shows the upload result after the worker finishes. messageToDisplay is written by
        /// assignioDataUploadWorker_DoWork. A null value means there is nothing to report, so only
        /// the busy indicator is hidden.
        /// </summary>
        private void assignioDataUploadWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                App.ShowHideBusyIndicator(false);
                if (messageToDisplay != null)
                {
                    App.ShowOkMsg(messageToDisplay);
                }
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// Performs the upload on a worker thread and stores the returned text in messageToDisplay
        /// for the completion handler. If the upload throws, the error is handled here and
        /// messageToDisplay keeps whatever value it held before.
        /// </summary>
        private void assignioDataUploadWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Thread-pool threads do not take on the UI thread's culture, so both cultures are
                // set to the startup culture first. This makes culture-dependent formatting and
                // resource lookups during the upload follow that culture.
                System.Threading.Thread.CurrentThread.CurrentCulture = GeneralDeclaration.startupCultureInfo;
                System.Threading.Thread.CurrentThread.CurrentUICulture = GeneralDeclaration.startupCultureInfo;
                messageToDisplay = HealthVaultUpload.HealthVaultAssignioUpload();
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }
        #endregion
        #region Public Methods:

        /// <summary>
        /// Shows a page by replacing the single child of the main navigation border, so the
        /// previous page is removed rather than stacked.
        /// </summary>
        public void NavigateToPage(UserControl objUsercontrol)
        {
            App.MainPageNavigationBorder.Child = objUsercontrol;
        }

        /// <summary>
        /// Loads HealthVault details for all users, binds the patient combo to
        /// GeneralDeclaration.patientList and sets header visibility from the patient count. With
        /// no patients, the combo and the new-patient image are hidden. With one patient, that
        /// patient is selected. With several, the user-name text shows a prompt. When
        /// GeneralDeclaration.IsSelectUser is set, the current patient is selected afterwards.
        /// </summary>
        public void FillPatientCombo()
        {
            try
            {
                patientService = new PatientService();
                GeneralDeclaration.HVPatientDetails = patientService.GetHealthVaultInformationForAllUsers();
                // Keeps the patient with the highest PatientID; for ids 3, 7 and 5 that is the
                // patient with id 7. FirstOrDefault yields null if the list is empty.
                patientDetailsObj = GeneralDeclaration.patientList.OrderByDescending(data => data.PatientID).FirstOrDefault();
                cmbPatientName.ItemsSource = GeneralDeclaration.patientList;
                // With this path, SelectedValue returns the selected Patient's PatientID.
                // ChangeUser and ShowHideIcons test it for null to tell whether a patient is
                // chosen.
                cmbPatientName.SelectedValuePath = "PatientID";
                if (GeneralDeclaration.patientList == null || !GeneralDeclaration.patientList.Any())
                {
                    imgNewPatient.Visibility = Visibility.Collapsed;
                    cmbPatientName.Visibility = Visibility.Collapsed;
                    App.ucHeader.txtblkUserName.Text = string.Empty;
                }
                else
                {
                    imgNewPatient.Visibility = Visibility.Visible;
                    cmbPatientName.Visibility = Visibility.Visible;
                    txtblkUserName.Visibility = Visibility.Visible;

                    // A single patient is selected automatically. With several, none is chosen
                    // here unless the IsSelectUser block below picks one.
                    if (GeneralDeclaration.patientList.Count == 1)
                        cmbPatientName.SelectedIndex = 0;
                    else
                    {
                        App.ucHeader.txtblkUserName.Text = Application.Current.Resources["MainWindow_TT_UserChild"].ToString();
                        // Calls the combo's mouse-enter and mouse-leave handlers directly, with
                        // null event arguments, so their code runs without any pointer movement.
                        cmbPatientName_MouseEnter(cmbPatientName, null);
                        cmbPatientName_MouseLeave(cmbPatientName,null);
                    }
                }

                // FindIndex returns -1 when the current patient id is not in the list, and a
                // SelectedIndex of -1 clears the combo's selection. For ids 3, 7 and 5 and a
                // current id of 5, index 2 is selected.
                if (GeneralDeclaration.IsSelectUser)
                {
                    int index=0;
                    var patientDetails = App.ucHeader.cmbPatientName.ItemsSource as List<Patient>;
                    index = patientDetails.FindIndex(t => t.PatientID== GeneralDeclaration.currentSelectedPatientId) ;

                    cmbPatientName.SelectedIndex = index;

                }
                   
            }
            catch (Exception ex)
            { GeneralMethods.HandleError(ex); }
        }
        #endregion

        #region Methods Related to Buttons Visibility and Icons
        /// <summary>
        /// Maps a connection error code to localized text from the application resources.
        /// NoDeviceDetected reads GeneralDeclaration.currentSelectedDeviceClass, while NoDataFound
        /// reads dataTransferDetails.deviceClassName. Codes that are not listed fall back to the
        /// generic no-device text.
        /// </summary>
        private string ConnectionErrorMessage(ConnectionErrorCode errorCode)
        {
            string connectionErrorMessage = string.Empty;
            switch (errorCode)
            {
                case ConnectionErrorCode.NoDeviceDriverDetected:
                    connectionErrorMessage = Application.Current.Resources["TransferError_NoDeviceDriverInstalled"].ToString();
                    break;

                case ConnectionErrorCode.NoDeviceDetected:
                    if (GeneralDeclaration.currentSelectedDeviceClass == DeviceClassName.BloodPressureMonitor)
                        connectionErrorMessage = Application.Current.Resources["TransferError_NoDeviceBloodPressure"].ToString();
                    else
                        connectionErrorMessage = Application.Current.Resources["TransferError_NoDevice"].ToString();
                    break;

                // Only four device classes have their own no-data text. For any other class, the
                // method returns the empty string it started with.
                case ConnectionErrorCode.NoDataFound:
                    if (dataTransferDetails.deviceClassName == DeviceClassName.BloodPressureMonitor)
                        connectionErrorMessage = Application.Current.Resources["TransferError_NoDataFoundBP"].ToString();
                    else if (dataTransferDetails.deviceClassName == DeviceClassName.DiagnosticScaleMonitor)
                        connectionErrorMessage = Application.Current.Resources["TransferError_NoDataFoundScale"].ToString();
                    else if (dataTransferDetails.deviceClassName == DeviceClassName.BloodGlucoseMonitor)
                        connectionErrorMessage = Application.Current.Resources["TransferError_NoDataFoundGlucose"].ToString();
                    else if (dataTransferDetails.deviceClassName == DeviceClassName.ActivitySensor)
                        connectionErrorMessage = Application.Current.Resources["TransferError_NoDataFoundAS"].ToString();
                    break;

                case ConnectionErrorCode.DeviceNeedsToBeDetectedAgain:
                    connectionErrorMessage = Application.Current.Resources["TransferError_DetectAgain"].ToString();
                    break;

                case ConnectionErrorCode.DataTransferFailure:
                    connectionErrorMessage = Application.Current.Resources["TransferError_TransferFailure"].ToString();
                    break;


                case ConnectionErrorCode.DeviceNeedsToReset:
                    connectionErrorMessage = Application.Current.Resources["TransferError_PressReset"].ToString();
                    break;

                default:
                    connectionErrorMessage = Application.Current.Resources["TransferError_NoDevice"].ToString();
                    break;
            }
            return connectionErrorMessage;
        }

        /// <summary>
        /// Sets header control visibility in two independent groups. doShow decides the device
        /// border and the print and USB buttons, including their second copies. Whether a patient
        /// is selected decides the new-patient image and the Cockpit and Diary buttons. So
        /// ShowHideIcons(false) with a patient selected still leaves Cockpit and Diary visible.
        /// </summary>
        public void ShowHideIcons(bool doShow=true)
        {
          
              if(doShow)
            {
                brdUserDevice.Visibility = Visibility.Visible;
                btnPrint.Visibility = Visibility.Visible;
                btnPrint1.Visibility = Visibility.Visible;
                btnUSBDevice.Visibility = Visibility.Visible;
                btnUSBDevice1.Visibility = Visibility.Visible;
                
            }
            else
            {
                brdUserDevice.Visibility = Visibility.Collapsed;
                btnPrint.Visibility = Visibility.Collapsed;
                btnPrint1.Visibility = Visibility.Collapsed;
                btnUSBDevice.Visibility = Visibility.Collapsed;
                btnUSBDevice1.Visibility = Visibility.Collapsed;
            }
            if (cmbPatientName.SelectedValue == null)
            {
                imgNewPatient.Visibility = Visibility.Collapsed;
                btnCockpit.Visibility = Visibility.Collapsed;
                btnCockpit1.Visibility = Visibility.Collapsed;
                btnDiary.Visibility = Visibility.Collapsed;
            }
            else
            {
                imgNewPatient.Visibility = Visibility.Visible;
                btnCockpit.Visibility = Visibility.Visible;
                btnCockpit1.Visibility = Visibility.Visible;
                btnDiary.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// ChangeUser calls this before GetSettingsAndDevicesForCurrentUser, so during a patient
        /// change FillSettingsCombo runs before that user's settings and devices are loaded.
        /// </summary>
        public void CheckForUsers()
        {
            FillSettingsCombo();

            // Icons are hidden when there are no users, when no user is selected, or when the
            // home page is open.
            if ((cmbPatientName.Items.Count) == 0 || cmbPatientName.SelectedIndex == -1 || GeneralDeclaration.currentSelectedTabCategory== TabControlCatagory.HomePage)
                ShowHideIcons(false);
            else
                ShowHideIcons();
        }

        /// <summary>
        /// Applies a patient change, reading the id from
        /// GeneralDeclaration.currentSelectedPatientId rather than from the combo. With no patient
        /// selected, it only disables profile loading. Otherwise it loads that patient's settings,
        /// devices and medication, and may warn about server time. It then reloads the open tab
        /// category and aligns the device combo with the current device class. Last, it shows the
        /// medication buttons and may queue synchronization.
        /// </summary>
        private void ChangeUser()
        {
            if (cmbPatientName.SelectedValue != null)
            {
                GeneralDeclaration.IsPatientSelectionChanged = true;
                CheckForUsers();
                GeneralMethods.GetSettingsAndDevicesForCurrentUser(GeneralDeclaration.currentSelectedPatientId);
                FillUserDeviceCombo();
                HelperClass helperObj = new HelperClass();
                helperObj.SelectMedicationAndMedicationRefByPatientId(GeneralDeclaration.currentSelectedPatientId);
                // The server time check runs only for a patient whose FinalIdentifier is neither
                // null nor Guid.Empty.
                if (!(GeneralDeclaration.currentPatientDetails.FinalIdentifier == null || GeneralDeclaration.currentPatientDetails.FinalIdentifier == Guid.Empty))
                {
                    // If an earlier request already failed, short-circuiting skips
                    // CheckServerUTCTime and the failure message is shown instead. Otherwise
                    // IsRequestFailed is read again after the check, so its value at that point
                    // decides whether the failure message appears.
                    if (!GeneralDeclaration.IsRequestFailed && helperObj.CheckServerUTCTime())
                    {
                        App.ShowOkMsg(Application.Current.Resources["Header_ServerTimeDifference"].ToString());
                    }
                    else if (GeneralDeclaration.IsRequestFailed)
                    {
                        // The flag is cleared before the message is shown, so the same failure is
                        // reported only once.
                        GeneralDeclaration.IsRequestFailed = false;
                        App.ShowOkMsg(Application.Current.Resources["ServerRequest_Msg_Failed"].ToString());
                    }
                }
                // On the device tab, the device combo index follows class order, from
                // BloodPressureMonitor at 0 through Pulse at 6. Temperature uses its
                // DeviceDropDownIndex value instead. The matching tab control then reloads at
                // currentSelectedTabIndex.
                if (GeneralDeclaration.currentSelectedTabCategory == TabControlCatagory.DeviceClassTab)
                {
                    if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.BloodPressureMonitor)
                    {
                        cmbUserDevices.SelectedIndex = 0;
                        App.tabControl.LoadUserControl(GeneralDeclaration.currentSelectedTabIndex,true);
                    }
                    else if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.DiagnosticScaleMonitor)
                    {
                        cmbUserDevices.SelectedIndex = 1;
                        App.scaleTabControl.LoadUserControl(GeneralDeclaration.currentSelectedTabIndex,true);
                    }
                    else if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.BloodGlucoseMonitor)
                    {
                        cmbUserDevices.SelectedIndex = 2;
                        App.glucoseTabControl.LoadUserControl(GeneralDeclaration.currentSelectedTabIndex,true);
                    }
                    else if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.ActivitySensor)
                    {
                        cmbUserDevices.SelectedIndex = 3;
                        App.asTabControl.LoadUserControl(GeneralDeclaration.currentSelectedTabIndex,true);
                    }
                    else if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.Sleep)
                    {
                        cmbUserDevices.SelectedIndex = 4;
                        App.sleepTabControl.LoadUserControl(GeneralDeclaration.currentSelectedTabIndex,true);
                    }
                    else if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.PulseOximeter)
                    {
                        cmbUserDevices.SelectedIndex = 5;
                        App.pulseOximeterTabControl.LoadUserControl(GeneralDeclaration.currentSelectedTabIndex, true);
                    }
                    else if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.Pulse)
                    {
                        cmbUserDevices.SelectedIndex = 6;
                        App.pulseTabControl.LoadUserControl(GeneralDeclaration.currentSelectedTabIndex, true);
                    }
                    else if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.Temperature)
                    {
                        cmbUserDevices.SelectedIndex = (int)DeviceDropDownIndex.Temperature;
                        App.temperatureTabControl.LoadUserControl(GeneralDeclaration.currentSelectedTabIndex);
                    }
                }
                else if (GeneralDeclaration.currentSelectedTabCategory == TabControlCatagory.UserProfileTab)
                {
                    // On the profile tab, loading is re-enabled for the selected patient and the
                    // device combo uses the same index mapping. The profile control then reloads
                    // whichever inner tab is currently selected.
                    if (App.profileTabControl != null)
                        App.profileTabControl.EnableLoadControls();
                    if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.BloodPressureMonitor)
                        cmbUserDevices.SelectedIndex = 0;
                    else if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.DiagnosticScaleMonitor)
                        cmbUserDevices.SelectedIndex = 1;
                    else if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.BloodGlucoseMonitor)
                        cmbUserDevices.SelectedIndex = 2;
                    else if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.ActivitySensor)
                        cmbUserDevices.SelectedIndex = 3;
                    else if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.Sleep)
                        cmbUserDevices.SelectedIndex = 4;
                    else if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.PulseOximeter)
                        cmbUserDevices.SelectedIndex = 5;
                    else if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.Pulse)
                        cmbUserDevices.SelectedIndex = 6;
                    else if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.Temperature)
                        cmbUserDevices.SelectedIndex = (int)DeviceDropDownIndex.Temperature;
                    if (App.profileTabControl != null)
                        App.profileTabControl.LoadUserControl(App.profileTabControl.tbUserProfileMainControl.SelectedIndex);
                }
                else if (GeneralDeclaration.currentSelectedTabCategory == TabControlCatagory.HomePage)
                {
                    // The home page only refreshes its device details, and the device combo index
                    // is left unchanged here.
                    if (App.homePage != null)
                        App.homePage.FillUserDeviceDetails();
                }
                else if (GeneralDeclaration.currentSelectedTabCategory == TabControlCatagory.Cockpit)
                {
                    // The Cockpit reloads the dashboard before the device combo index is set with
                    // the same mapping as the device tab.
                    if (App.dashBoard != null)
                        App.dashBoard.DoPageLoad();
                    if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.BloodPressureMonitor)
                        cmbUserDevices.SelectedIndex = 0;
                    else if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.DiagnosticScaleMonitor)
                        cmbUserDevices.SelectedIndex = 1;
                    else if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.BloodGlucoseMonitor)
                        cmbUserDevices.SelectedIndex = 2;
                    else if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.ActivitySensor)
                        cmbUserDevices.SelectedIndex = 3;
                    else if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.Sleep)
                        cmbUserDevices.SelectedIndex = 4;
                    else if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.PulseOximeter)
                        cmbUserDevices.SelectedIndex = 5;
                    else if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.Pulse)
                        cmbUserDevices.SelectedIndex = 6;
                    else if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.Temperature)
                        cmbUserDevices.SelectedIndex = (int)DeviceDropDownIndex.Temperature;
                }
                else if (GeneralDeclaration.currentSelectedTabCategory == TabControlCatagory.Medication)
                {
                    // The medication view reloads for the new patient, and then the device combo
                    // follows the current device class.
                    if (App.medicationData != null)
                        App.medicationData.DoPageLoad();
                    if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.BloodPressureMonitor)
                        cmbUserDevices.SelectedIndex = 0;
                    else if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.DiagnosticScaleMonitor)
                        cmbUserDevices.SelectedIndex = 1;
                    else if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.BloodGlucoseMonitor)
                        cmbUserDevices.SelectedIndex = 2;
                    else if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.ActivitySensor)
                        cmbUserDevices.SelectedIndex = 3;
                    else if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.Sleep)
                        cmbUserDevices.SelectedIndex = 4;
                    else if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.PulseOximeter)
                        cmbUserDevices.SelectedIndex = 5;
                    else if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.Pulse)
                        cmbUserDevices.SelectedIndex = 6;
                    else if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.Temperature)
                        cmbUserDevices.SelectedIndex = (int)DeviceDropDownIndex.Temperature;
                }
                else if (GeneralDeclaration.currentSelectedTabCategory == TabControlCatagory.Diary)
                {
                    // The diary gets a newly constructed view placed in the navigation border
                    // rather than reloading an existing one.
                    DiaryDataView diaryData = new DiaryDataView();
                   
                    App.MainPageNavigationBorder.Child = diaryData;
                }
                // The medication buttons are shown for any selected patient. Synchronization is
                // checked last, after the open view has been reloaded.
                btnMedication.Visibility = Visibility.Visible;
                btnMedication1.Visibility = Visibility.Visible;
                InsertDataInSyncQueue();
            }
            else
            {
                // With no patient selected, the profile tab's load controls are disabled if that
                // tab exists.
                if (App.profileTabControl != null)
                    App.profileTabControl.DisableLoadControls();
            }
        }
        #endregion

        #region Insert Data In Sync Queue
        /// <summary>
        /// Starts background insertion into the synchronization queue for the current patient when
        /// the service reports it is needed. If the busy indicator is already showing, nothing
        /// starts and the request is dropped rather than deferred. The indicator is turned on here
        /// and turned off by insertIntoSyncQueueWorker_RunWorkerCompleted.
        /// </summary>
        private void InsertDataInSyncQueue()
        {
            SynchronizationService synchronizationService = new SynchronizationService();
            bool isInsertIntoSyncQueue= synchronizationService.IsInsertIntoSyncQueue(GeneralDeclaration.currentSelectedPatientId);
            if (isInsertIntoSyncQueue)
            {         

                if (!App.busyIndicator.IsBusy)
                {
                    App.ShowHideBusyIndicator(true);
                    // When GeneralDeclaration.IsDeletefromSyncQueue is set, the flag is cleared
                    // and the patient's existing queue rows are deleted on this thread before the
                    // worker starts. As a result, the delete runs at most once each time the flag
                    // is set.
                    if (GeneralDeclaration.IsDeletefromSyncQueue)
                    {
                        GeneralDeclaration.IsDeletefromSyncQueue = false;
                        SynchronizationService sobj = new SynchronizationService();
                        sobj.DeletefromSynchronizationQueueTableByPatientID(GeneralDeclaration.currentSelectedPatientId);
                    }
                    // DoWork reads currentSelectedPatientId again on the worker thread rather than
                    // receiving it as an argument.
                    insertIntoSyncQueueWorker.RunWorkerAsync();
                }
            }
        }

        #endregion
    }
}
