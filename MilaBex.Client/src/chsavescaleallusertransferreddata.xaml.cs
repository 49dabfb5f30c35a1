/*
 * Shows the measurements read from a device, one row per device user, and saves the rows the
 * operator picks, for either a diagnostic scale or a blood pressure monitor as chosen by
 * datatransferDeviceClass. The caller fills the matching source list and device class before the
 * window loads; Loaded, each checkbox click and each detail save rebuild the grid from that list.
 * Save runs SaveScaleMeasurements or SaveBPMeasurements on a BackgroundWorker, and the integer it
 * returns reaches ShowResult on the UI thread through RunWorkerCompleted. App.busyIndicator points
 * at this window's indicator while it is open. OnInsert is raised after a successful save, or on
 * closing with DialogResult false when some rows were already saved from the detail dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using MilaBex.Core.Entity;
using MilaBex.Core;
using MilaBex.Service;
using static MilaBex.Core.Enums;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for chSaveScaleAllUserTransferredData.xaml
    /// </summary>
    public partial class chSaveScaleAllUserTransferredData : Window
    {
        /// <summary>
        /// Source rows in blood pressure mode, assigned by the caller before Loaded; each entry
        /// holds one device user's BPMeasurements together with its IsChecked, IsSaved and password
        /// flags.
        /// </summary>
        public List<AllUsersBloodPresureTransferedData> BPTransferedMeasurements;
        /// <summary>
        /// Rows picked by the last blood pressure save: the grid items whose IsChecked is true.
        /// </summary>
        public List<AllUsersBloodPresureTransferedData> BPTransferedMeasurementsToSave ;
        MeasurementsService measurementService;
        chBPShowDataTransfer bpDataTransferResults;

        /// <summary>
        /// Source rows in scale mode. The grid always shows a new list that holds these same
        /// objects, so flags set on a grid row also change the entry here.
        /// </summary>
        public List<AllUsersScaleTransferedData> scaleTransferedMeasurements;
        public List<AllUsersScaleTransferedData> scaleTransferedMeasurementsToSave;
        ScaleMeasurementService scaleMeasurementService;
        chScaleShowDataTransfer scaleDataTransferResults;
        /// <summary>
        /// Chooses the branch in every handler; only DiagnosticScale and BloodPresure are handled,
        /// and any other value leaves the grid empty and the worker result unset.
        /// </summary>
        public DataTransferDeviceClass datatransferDeviceClass;
        /// <summary>
        /// Runs the save off the UI thread; it is wired once in the constructor and reused for each
        /// Save click.
        /// </summary>
        BackgroundWorker dataTransferWorker;
        /// <summary>
        /// Password prompt for protected rows; CheckBox_Click replaces it with a new dialog for
        /// each prompt.
        /// </summary>
        chUserCredentials userCredentials;

        //Event raised after transfered data is inserted into database
        public event RoutedEventHandler OnInsert;
        /// <summary>
        /// Wires the worker and window events and creates the lists and services that the save
        /// methods fill and replace later.
        /// </summary>
        public chSaveScaleAllUserTransferredData()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            dataTransferWorker = new BackgroundWorker();
            dataTransferWorker.DoWork += dataTransferWorker_DoWork;
            dataTransferWorker.RunWorkerCompleted += dataTransferWorker_RunWorkerCompleted;
            Loaded += chSaveScaleAllUserTransferredData_Loaded;
            Closing += chSaveScaleAllUserTransferredData_Closing;
            BPTransferedMeasurementsToSave = new List<AllUsersBloodPresureTransferedData>();
            measurementService = new MeasurementsService();
            scaleTransferedMeasurementsToSave = new List<AllUsersScaleTransferedData>();
            scaleMeasurementService = new ScaleMeasurementService();
            userCredentials = new chUserCredentials();
            // App.ShowHideBusyIndicator works through App.busyIndicator, so pointing it here makes
            // the save progress show in this window; Closing sets it back to the main window's
            // indicator.
            App.busyIndicator = dataTransferBusyIndicator;
        }

        /// <summary>
        /// Registers this window in App.chScaleTransferedData, in both modes, and fills the grid
        /// for the chosen device class.
        /// </summary>
        void chSaveScaleAllUserTransferredData_Loaded(object sender, RoutedEventArgs e)
        {
            if(sender != null)
            App.chScaleTransferedData = sender as chSaveScaleAllUserTransferredData;
            if (datatransferDeviceClass == DataTransferDeviceClass.DiagnosticScale)
                BindScaleAllUserTransferred();
            else if (datatransferDeviceClass == DataTransferDeviceClass.BloodPresure)
                BindBPAllUserTransferred();
        }

        /// <summary>
        /// Gives the busy indicator back to the main window first, so it is restored however the
        /// window closes.
        /// </summary>
        void chSaveScaleAllUserTransferredData_Closing(object sender, CancelEventArgs e)
        {
            App.busyIndicator = App.mainWindow.busyIndicator;
            // Counts saved rows in the grid. Example: three users, one saved through the detail
            // dialog, then Cancel: one saved row and DialogResult false, so OnInsert fires once
            // and the caller learns that data went in even though Save was never used.
            if (datatransferDeviceClass == DataTransferDeviceClass.DiagnosticScale)
            {
                //if datatransfer is done then raise event to redirect
                if ((dgDataArea.ItemsSource as List<AllUsersScaleTransferedData>).Where(d => d.IsSaved).ToList().Count > 0
                        && DialogResult == false)
                {
                    if (OnInsert != null)
                        OnInsert(null, null);
                }
            }
            else if (datatransferDeviceClass == DataTransferDeviceClass.BloodPresure)
            {
                //if datatransfer is done then raise event to redirect
                if ((dgDataArea.ItemsSource as List<AllUsersBloodPresureTransferedData>).Where(d => d.IsSaved).ToList().Count > 0
                    && DialogResult == false)
                {
                    if (OnInsert != null)
                        OnInsert(null, null);
                }
            }
        }

        #region Background Worker
        /// <summary>
        /// Runs on the worker thread and stores the save method's status code in e.Result for
        /// RunWorkerCompleted.
        /// </summary>
        void dataTransferWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (datatransferDeviceClass == DataTransferDeviceClass.DiagnosticScale)
                e.Result = SaveScaleMeasurements();
            else if (datatransferDeviceClass == DataTransferDeviceClass.BloodPresure)
                e.Result = SaveBPMeasurements();
        }

        /// <summary>
        /// On an exception from the save, the indicator is hidden and the error handled, ShowResult
        /// is skipped and the window stays open.
        /// </summary>
        void dataTransferWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                App.ShowHideBusyIndicator(false);
                GeneralMethods.HandleError(e.Error);
                return;
            }
            // Queues ShowResult on the window's dispatcher; e.Result is unboxed to the int status
            // code from the save method.
            this.Dispatcher.BeginInvoke(new Action<int>(ShowResult), e.Result);
        }
        #endregion

        //this method is for scale and bp when select or deselect checkbox
        void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Only a click that leaves the box checked can prompt for a password; unchecking never
            // prompts. Each branch ends with a rebind so the grid shows the IsChecked value held
            // in the row object.
            if (datatransferDeviceClass == DataTransferDeviceClass.DiagnosticScale)
            {

                if ((sender as CheckBox).IsChecked == true)
                {
                    AllUsersScaleTransferedData Users = new AllUsersScaleTransferedData();
                    Users = (sender as CheckBox).DataContext as AllUsersScaleTransferedData;
                    // Reads the clicked row's data from the checkbox's DataContext.
                    if (Users.AskForPassword)
                    {
                        // The prompt gets the row's stored password and patient name, and
                        // validPassword is read once the modal dialog has returned.
                        userCredentials = new chUserCredentials();
                        userCredentials.password = Users.PatientPassword;
                        userCredentials.userName = Users.PatientFullName;
                        userCredentials.ShowDialog();
                        // A correct password clears AskForPassword, so later clicks on this row do
                        // not prompt again while the window is open; a wrong one or a closed
                        // prompt forces the row back to unchecked.
                        if (userCredentials.validPassword)
                        {
                            Users.IsChecked = true;
                            Users.AskForPassword = false;
                        }
                        else
                        {
                            Users.IsChecked = false;
                            Users.AskForPassword = true;
                        }

                    }
                }
                BindScaleAllUserTransferred();
            }

            else if (datatransferDeviceClass == DataTransferDeviceClass.BloodPresure)
            {
                // Same checked-only password flow as the scale branch, applied to a blood pressure
                // row.
                if ((sender as CheckBox).IsChecked == true)
                {
                    AllUsersBloodPresureTransferedData Users = new AllUsersBloodPresureTransferedData();
                    Users = (sender as CheckBox).DataContext as AllUsersBloodPresureTransferedData;

                    if (Users.AskForPassword)
                    {
                        userCredentials = new chUserCredentials();
                        userCredentials.password = Users.PatientPassword;
                        userCredentials.userName = Users.PatientFullName;
                        userCredentials.ShowDialog();
                        if (userCredentials.validPassword)
                        {
                            Users.IsChecked = true;
                            Users.AskForPassword = false;
                        }
                        else
                        {
                            Users.IsChecked = false;
                            Users.AskForPassword = true;
                        }
                    }
                }
                BindBPAllUserTransferred();
            }
        }

        /// <summary>
        /// Opens the detail dialog for the selected row with a copy of its measurements and
        /// subscribes to its OnInsert so a save made there marks the row saved. The scale dialog
        /// also gets the row's UserDetails; the blood pressure dialog is flagged as showing
        /// device-transferred data.
        /// </summary>
        void imgVeiwDetails_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (datatransferDeviceClass == DataTransferDeviceClass.DiagnosticScale)
            {
                scaleDataTransferResults = new chScaleShowDataTransfer();
                scaleDataTransferResults.newScaleMeasurementList = GetCurrentUserScaleMeasurements();
                scaleDataTransferResults.OnInsert += scaleDataTransferResults_OnInsert;
                scaleDataTransferResults.userDetail = (dgDataArea.SelectedItem as AllUsersScaleTransferedData).UserDetails;
                scaleDataTransferResults.ShowDialog();
            }
            else if (datatransferDeviceClass == DataTransferDeviceClass.BloodPresure)
            {
                bpDataTransferResults = new chBPShowDataTransfer();
                bpDataTransferResults.newMeasurementList = GetCurrentUserBPMeasurements();
                bpDataTransferResults.IsDataTransferedFromBM70 = true;
                bpDataTransferResults.OnInsert += bpDataTransferResults_OnInsert;
                bpDataTransferResults.ShowDialog();
            }
        }
        /// <summary>
        /// This method return the bp meausurement of currently clicked user
        /// </summary>
        /// <returns>List has one element</returns>
        List<Measurements> GetCurrentUserBPMeasurements()
        {
            // Takes the first source entry whose PatientId equals the selected row's and copies
            // each of its measurements field by field into new Measurements objects, so edits in
            // the detail dialog do not change the source list. Comment goes into
            // CommentWithMedication, and fields not assigned here, such as RevisionCount, keep a
            // new object's defaults.
            var BpDataByPatientId = BPTransferedMeasurements.Where(d => d.PatientId == (dgDataArea.SelectedItem as AllUsersBloodPresureTransferedData).PatientId).FirstOrDefault().BPMeasurements;
            List<Measurements> BpDataByPatientIdCoy = new List<Measurements>();
            foreach (var item in BpDataByPatientId)
            {
                Measurements eachMeasurementCopy = new Measurements();
                eachMeasurementCopy.DeviceId = item.DeviceId;
                eachMeasurementCopy.CommentWithMedication = item.Comment;
                eachMeasurementCopy.PatientId = item.PatientId;
                eachMeasurementCopy.Systolic = item.Systolic;
                eachMeasurementCopy.Diastolic = item.Diastolic;
                eachMeasurementCopy.Pulse = item.Pulse;
                eachMeasurementCopy.MeasurementDate = item.MeasurementDate;
                eachMeasurementCopy.MeasurementTime = item.MeasurementTime;
                eachMeasurementCopy.TimePeriod = item.TimePeriod;
                eachMeasurementCopy.ImageForWHO = item.ImageForWHO;
                eachMeasurementCopy.StressLevel = item.StressLevel;
                eachMeasurementCopy.IncludeInGraph = item.IncludeInGraph;
                eachMeasurementCopy.tempMeasurementID = item.tempMeasurementID;
                eachMeasurementCopy.IsIrregularHeartbitDetected = item.IsIrregularHeartbitDetected;
                eachMeasurementCopy.HeartRhythmDisturbance = item.HeartRhythmDisturbance;
                eachMeasurementCopy.IsInvalidSittingPosition = item.IsInvalidSittingPosition;
                eachMeasurementCopy.RestIndicator = item.RestIndicator;
                eachMeasurementCopy.MAD = item.MAD;
                eachMeasurementCopy.DeviceClassDurationSettingId = item.DeviceClassDurationSettingId;
                BpDataByPatientIdCoy.Add(eachMeasurementCopy);
            }
            return BpDataByPatientIdCoy;
        }

        List<ScaleMeasurement> GetCurrentUserScaleMeasurements()
        {
            // Same lookup for the scale: the first entry with the selected row's PatientId, so if
            // two rows share a PatientId the first one's measurements are shown. Each
            // ScaleMeasurement is copied into a new object, including ScaleMeasurementID and
            // TempScaleMeasurementId.
            var scaleDataByPatientId = scaleTransferedMeasurements.Where(d => d.PatientId == (dgDataArea.SelectedItem as AllUsersScaleTransferedData).PatientId)
                                                                    .FirstOrDefault().ScaleMeasurements;
            List<ScaleMeasurement> scaleDataByPatientIdCoy = new List<ScaleMeasurement>();
            foreach (var scaleMeasurement in scaleDataByPatientId)
            {
                ScaleMeasurement scaleDataByPatientIdCoyEach = new ScaleMeasurement();
                scaleDataByPatientIdCoyEach.ActivityGrade = scaleMeasurement.ActivityGrade;
                scaleDataByPatientIdCoyEach.AMRKCal = scaleMeasurement.AMRKCal;
                scaleDataByPatientIdCoyEach.BMI = scaleMeasurement.BMI;
                scaleDataByPatientIdCoyEach.BMRKCal = scaleMeasurement.BMRKCal;
                scaleDataByPatientIdCoyEach.BodyFatPct = scaleMeasurement.BodyFatPct;
                scaleDataByPatientIdCoyEach.BodyFatPctLower = scaleMeasurement.BodyFatPctLower;
                scaleDataByPatientIdCoyEach.BodyFatPctUpper = scaleMeasurement.BodyFatPctUpper;
                scaleDataByPatientIdCoyEach.BoneMassKg = scaleMeasurement.BoneMassKg;
                scaleDataByPatientIdCoyEach.BoneMassPound = scaleMeasurement.BoneMassPound;
                scaleDataByPatientIdCoyEach.CheckAll = scaleMeasurement.CheckAll;
                scaleDataByPatientIdCoyEach.Comment = scaleMeasurement.Comment;
                scaleDataByPatientIdCoyEach.DataTransferUnit = scaleMeasurement.DataTransferUnit;
                scaleDataByPatientIdCoyEach.DeviceId = scaleMeasurement.DeviceId;
                scaleDataByPatientIdCoyEach.HipCircumferenceCm = scaleMeasurement.HipCircumferenceCm;
                scaleDataByPatientIdCoyEach.HipCircumferenceInches = scaleMeasurement.HipCircumferenceInches;
                scaleDataByPatientIdCoyEach.IdealWeight = scaleMeasurement.IdealWeight;
                scaleDataByPatientIdCoyEach.IncludeInGraph = scaleMeasurement.IncludeInGraph;
                scaleDataByPatientIdCoyEach.IsAddMode = scaleMeasurement.IsAddMode;
                scaleDataByPatientIdCoyEach.IsAddedManually = scaleMeasurement.IsAddedManually;
                scaleDataByPatientIdCoyEach.IsUpdatedManually = scaleMeasurement.IsUpdatedManually;
                scaleDataByPatientIdCoyEach.MeasurementDate = scaleMeasurement.MeasurementDate;
                scaleDataByPatientIdCoyEach.MeasurementTime = scaleMeasurement.MeasurementTime;
                scaleDataByPatientIdCoyEach.MusclePct = scaleMeasurement.MusclePct;
                scaleDataByPatientIdCoyEach.MusclePctLower = scaleMeasurement.MusclePctLower;
                scaleDataByPatientIdCoyEach.MusclePctUpper = scaleMeasurement.MusclePctUpper;
                scaleDataByPatientIdCoyEach.PatientId = scaleMeasurement.PatientId;
                scaleDataByPatientIdCoyEach.ScaleMeasurementID = scaleMeasurement.ScaleMeasurementID;
                scaleDataByPatientIdCoyEach.StressLevel = scaleMeasurement.StressLevel;
                scaleDataByPatientIdCoyEach.TargetWeightKg = scaleMeasurement.TargetWeightKg;
                scaleDataByPatientIdCoyEach.TargetWeightPound = scaleMeasurement.TargetWeightPound;
                scaleDataByPatientIdCoyEach.TempScaleMeasurementId = scaleMeasurement.TempScaleMeasurementId;
                scaleDataByPatientIdCoyEach.WaistCircumferenceCm = scaleMeasurement.WaistCircumferenceCm;
                scaleDataByPatientIdCoyEach.WaistCircumferenceInches = scaleMeasurement.WaistCircumferenceInches;
                scaleDataByPatientIdCoyEach.WaterPct = scaleMeasurement.WaterPct;
                scaleDataByPatientIdCoyEach.WeightKg = scaleMeasurement.WeightKg;
                scaleDataByPatientIdCoyEach.WeightPound = scaleMeasurement.WeightPound;
                scaleDataByPatientIdCoyEach.WHR = scaleMeasurement.WHR;

                scaleDataByPatientIdCoy.Add(scaleDataByPatientIdCoyEach);
            }

            return scaleDataByPatientIdCoy;
        }

        //Triggers when scale data is saved into database after data transfer
        void scaleDataTransferResults_OnInsert(object sender, RoutedEventArgs e)
        {
            //Loops through all measurements
            foreach (AllUsersScaleTransferedData dat in scaleTransferedMeasurements)
            {
                //Checks if this is the currently selected data
                if (dat == dgDataArea.SelectedItem as AllUsersScaleTransferedData)
                {
                    //Makes the measurement unchecked and marks it as saved
                    dat.IsChecked = false;
                    // IsSaved is what the Closing handler counts when it decides whether to raise
                    // OnInsert.
                    dat.IsSaved = true;
                }
            }
            // Rebinding makes the grid read the changed IsChecked and IsSaved values of the
            // selected row.
            BindScaleAllUserTransferred();
        }

        //Triggers when bp data is saved into database after data transfer
        void bpDataTransferResults_OnInsert(object sender, RoutedEventArgs e)
        {
            //Loops through all measurements
            foreach (AllUsersBloodPresureTransferedData dat in BPTransferedMeasurements)
            {
                //Checks if this is the currently selected data
                if (dat == dgDataArea.SelectedItem as AllUsersBloodPresureTransferedData)
                {
                    //Makes the measurement unchecked and marks it as saved
                    dat.IsChecked = false;
                    // Same as the scale case: a saved row is counted by the Closing handler.
                    dat.IsSaved = true;
                }
            }
            // Rebind so the grid shows the row as saved and unchecked.
            BindBPAllUserTransferred();
        }

        /// <summary>
        /// The busy-indicator check stops a second click from starting the worker while a save is
        /// running; RunWorkerAsync throws InvalidOperationException if the worker is already busy.
        /// </summary>
        void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (App.busyIndicator.IsBusy == false)
                {
                    App.ShowHideBusyIndicator(true);
                    dataTransferWorker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
                Cursor = Cursors.Arrow;
            }
        }

        void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel does nothing while a save is in progress; setting DialogResult false closes
            // the dialog, and the Closing handler then decides whether to raise OnInsert.
            if (App.busyIndicator.IsBusy == false && dataTransferWorker.IsBusy == false)
            {
                DialogResult = false;
            }
        }

        #region Methods

        /// <summary>
        /// Clears ItemsSource first and then assigns a fresh list of the same row objects, so the
        /// grid reads every row's values again. The note shows when two entries share a
        /// UserOnDevice value: for values 1, 1, 2 there are 2 distinct values and 3 entries, so it
        /// becomes visible and is sized to the grid's width. This code never hides it again.
        /// </summary>
        void BindScaleAllUserTransferred()
        {
            dgDataArea.ItemsSource = null;
            List<int> userIdOnDevice = scaleTransferedMeasurements.Select(d => d.UserOnDevice).Distinct().ToList();
            if (userIdOnDevice.Count < scaleTransferedMeasurements.Count)
            {
                txtblkUserOnMemoryNote.Visibility = Visibility.Visible;
                txtblkUserOnMemoryNote.MaxWidth = dgDataArea.ActualWidth;
            }
            if (scaleTransferedMeasurements != null && scaleTransferedMeasurements.Count > 0)
            {
                List<AllUsersScaleTransferedData> scaleTransferedMeasurementsCoy = new List<AllUsersScaleTransferedData>();
                foreach (AllUsersScaleTransferedData UserScaleMeaurement in scaleTransferedMeasurements)
                {
                    scaleTransferedMeasurementsCoy.Add(UserScaleMeaurement);
                }
                dgDataArea.ItemsSource = scaleTransferedMeasurementsCoy;
            }
        }

        int SaveScaleMeasurements()
        {
            int result = 0;
            // Runs on the BackgroundWorker thread, so dgDataArea.ItemsSource is read through the
            // Dispatcher and must be set before Save is clicked. When every row's checkbox is
            // disabled the method returns -2 without touching the database; otherwise it goes on
            // to the checked rows.
            List<AllUsersScaleTransferedData> gridItems = Dispatcher.Invoke(new Func<object>(() => dgDataArea.ItemsSource)) as List<AllUsersScaleTransferedData>;
            // Counts rows whose checkbox is disabled. Example: 4 rows with 4 disabled gives -2; 4
            // rows with 1 disabled goes on to the checked rows.
            int UnchangeablecheckboxCount = gridItems.Where(d => d.IsCheckBoxEnabled == false).ToList().Count;
            if (UnchangeablecheckboxCount != gridItems.ToList().Count)
            {
                // Only rows with IsChecked true are saved; the list is kept in
                // scaleTransferedMeasurementsToSave.
                scaleTransferedMeasurementsToSave = gridItems
                                                            .Where(d => d.IsChecked == true).ToList();
                if (scaleTransferedMeasurementsToSave != null && scaleTransferedMeasurementsToSave.Count > 0)
                {
                    foreach (var singleuser in scaleTransferedMeasurementsToSave)
                    {
                        if (singleuser.ScaleMeasurements != null && singleuser.ScaleMeasurements.Count > 0)
                        {
                            // Every measurement is stamped with revision count 1 before the
                            // insert.
                            foreach (var item in singleuser.ScaleMeasurements)
                                item.RevisionCount = 1;

                            // A new service is made for each user; the insert also receives the
                            // row's UserDetails.
                            scaleMeasurementService = new ScaleMeasurementService();
                            // Each checked user is inserted separately; the loop stops at the first
                            // insert that does not succeed, so ShowResult reports that result
                            // rather than a later user's success.
                            result = scaleMeasurementService.InsertScaleMeasurement(singleuser.ScaleMeasurements, singleuser.UserDetails);
                            if (result <= 0)
                                break;
                        }
                    }
                }
                else
                    result = -1; //No data to save
            }
            else
                result = -2;// Data already saved        
            // If every checked user has a null or empty measurement list, no insert runs and 0 is
            // returned, which ShowResult shows as a warning.
            return result;
        }

        /// <summary>
        /// Same rebuild as the scale grid: fresh list, same row objects, and the
        /// shared-UserOnDevice note.
        /// </summary>
        void BindBPAllUserTransferred()
        {
            dgDataArea.ItemsSource = null;
            List<int> userIdOnDevice = BPTransferedMeasurements.Select(d => d.UserOnDevice).Distinct().ToList();
            if (userIdOnDevice.Count < BPTransferedMeasurements.Count)
            {
                txtblkUserOnMemoryNote.Visibility = Visibility.Visible;
                txtblkUserOnMemoryNote.MaxWidth = dgDataArea.ActualWidth;
            }
            if (BPTransferedMeasurements != null && BPTransferedMeasurements.Count > 0)
            {
                List<AllUsersBloodPresureTransferedData> BPTransferedMeasurementsCoy = new List<AllUsersBloodPresureTransferedData>();
                foreach (AllUsersBloodPresureTransferedData UserBPMeaurement in BPTransferedMeasurements)
                {
                    BPTransferedMeasurementsCoy.Add(UserBPMeaurement);
                }
                dgDataArea.ItemsSource = BPTransferedMeasurementsCoy;
            }
        }

        int SaveBPMeasurements()
        {
            int result = 0;
            // The grid can only be read on the UI thread, so its ItemsSource is fetched through
            // Dispatcher.Invoke; -2 is returned when every checkbox is disabled.
            List<AllUsersBloodPresureTransferedData> gridItems = Dispatcher.Invoke(new Func<object>(() => dgDataArea.ItemsSource)) as List<AllUsersBloodPresureTransferedData>;
            int UnchangeablecheckboxCount = gridItems.Where(d => d.IsCheckBoxEnabled == false).ToList().Count;
            if (UnchangeablecheckboxCount != gridItems.ToList().Count)
            {
                // Only checked rows are saved; when none are checked the result is -1.
                BPTransferedMeasurementsToSave = gridItems
                                                            .Where(d => d.IsChecked == true).ToList();
                if (BPTransferedMeasurementsToSave != null && BPTransferedMeasurementsToSave.Count > 0)
                {
                    foreach (var singleuser in BPTransferedMeasurementsToSave)
                    {
                        if (singleuser.BPMeasurements != null && singleuser.BPMeasurements.Count > 0)
                        {
                            // One service per user, and every measurement is stamped with revision
                            // count 1 before the insert.
                            measurementService = new MeasurementsService();
                            foreach (var item in singleuser.BPMeasurements)
                                item.RevisionCount = 1;

                            // Each checked user is inserted separately; the loop stops at the first
                            // insert that does not succeed, so ShowResult reports that result. A
                            // user whose BPMeasurements is null or empty leaves result unchanged.
                            result = measurementService.InsertMeasurements(singleuser.BPMeasurements);
                            if (result <= 0)
                                break;
                        }
                    }

                }
                else
                    result = -1; //No data to save
            }
            else
                result = -2;//Data already saved            
            // As in the scale save, 0 comes back when no checked user had any measurements to
            // insert.
            return result;
        }

        /// <summary>
        /// Runs on the UI thread and maps the save status to a message: above 0 success, 0 a
        /// warning, -1 nothing to save, -2 already saved. Any other negative value only hides the
        /// indicator and shows nothing.
        /// </summary>
        void ShowResult(int result)
        {
            App.ShowHideBusyIndicator(false);
            if (result > 0)
            {
                App.ShowOkMsg(App.Current.Resources["SaveMeasurementMessage1"].ToString());
                // Setting DialogResult to true closes the dialog; the Closing handler checks for
                // DialogResult false, so OnInsert is raised only by the explicit call below.
                DialogResult = true;
                Cursor = Cursors.Arrow;

                if (OnInsert != null)
                    OnInsert(null, null);
            }
            else if (result == 0)
            {
                Cursor = Cursors.Arrow;
                App.ShowWarningMsg(App.Current.Resources["WarningMessage"].ToString());
            }//update query error
            else if (result == -1)
            {
                Cursor = Cursors.Arrow;
                App.ShowWarningMsg(App.Current.Resources["NoDataToSaved"].ToString());
            }
            else if (result == -2)
            {
                Cursor = Cursors.Arrow;
                App.ShowOkMsg(App.Current.Resources["DataAlreadySaved"].ToString());
            }
        }
        #endregion 

    }
}
