/*
 * Shows scale measurements transferred from a device in a shared data grid, checks the device
 * user's details against the current patient, and saves the records on a background thread. The
 * caller fills newScaleMeasurementList and userDetail before the window loads, because the Loaded
 * handler binds that list and reads those details. Save starts the BackgroundWorker, which reads
 * the grid's items back through the Dispatcher, stamps them and inserts them through
 * ScaleMeasurementService. The completion handler passes the insert count to ShowResult on the UI
 * thread, which closes the window and raises OnInsert on success. Closing asks before discarding
 * grid edits that were never saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MilaBex.Core;
using MilaBex.Core.Entity;
using MilaBex.Service;
using static MilaBex.Core.Enums;
using CustomControlsLib;
using System.ComponentModel;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ChScaleShowDataTransfer.xaml
    /// </summary>
    public partial class chScaleShowDataTransfer : Window
    {
        /// <summary>
        /// Runs SaveScaleMeasurements off the UI thread so the busy indicator can stay responsive
        /// during the insert.
        /// </summary>
        private BackgroundWorker dataTransferWorker;
        private ScaleMeasurementService scaleMeasurementService;
        /// <summary>
        /// Read by the Loaded handler for binding and date counts, then replaced in
        /// SaveScaleMeasurements by whatever the grid currently holds.
        /// </summary>
        public List<ScaleMeasurement> newScaleMeasurementList;
        public event RoutedEventHandler OnInsert;
        /// <summary>
        /// Needed outside test mode, where Birthday.Value is read, so Birthday must have a value;
        /// it is also passed to the insert.
        /// </summary>
        public UserDetailsFromDevice userDetail;
        /// <summary>
        /// Set before the window closes after a successful save, so the Closing handler skips the
        /// discard prompt.
        /// </summary>
        public bool IsDataSaved = false;

        #region Constructors
        /// <summary>
        /// Constructor: Default
        /// </summary>
        public chScaleShowDataTransfer()
        {
            InitializeComponent();

            Owner = Application.Current.MainWindow;

            scaleMeasurementService = new ScaleMeasurementService();
            dataTransferWorker = new BackgroundWorker();
            dataTransferWorker.DoWork += new DoWorkEventHandler(dataTransferWorker_DoWork);
            dataTransferWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(dataTransferWorker_RunWorkerCompleted);
            this.Loaded += new RoutedEventHandler(chScaleShowDataTransfer_Loaded);
            this.Closing += new CancelEventHandler(chScaleShowDataTransfer_Closing);
            // btnSave_Click and btnCancel_Click test App.busyIndicator.IsBusy, so pointing it at
            // this window's indicator makes those checks reflect this window.
            App.busyIndicator = this.dataTransferBusyIndicator;
            newScaleMeasurementList = new List<ScaleMeasurement>();
        }
        #endregion

        #region Events

        private void chScaleShowDataTransfer_Loaded(object sender, RoutedEventArgs e)
        {
            // Set before any data is bound.
            scaleDataGrid.gridOwner = GridOwner.DataTransfer;
            ShowHideInfoMessage();

            // Rebinds the list the caller supplied.
            BindDataToDataGrid(newScaleMeasurementList);


            scaleDataGrid.ShowStressLevelForAdvanceUser();

            // In test mode the device details panel stays hidden and userDetail is not read.
            if (!GeneralDeclaration.testMode)
            {
                //*** Display device user details
                stkUserDetails.Visibility = System.Windows.Visibility.Visible;
                txtblkGenderValue.Text = userDetail.Gender == (int)Gender.Male ? Application.Current.Resources["User_TB_Male"].ToString() : Application.Current.Resources["User_TB_Female"].ToString();
                txtblkBirthDateValue.Text = userDetail.Birthday.Value.ToShortDateString();
                txtblkHeightValue.Text = (userDetail.Height).ToString();
                //*** Display warning message for not matched details with device
                if (userDetail.Gender != GeneralDeclaration.currentPatientDetails.Gender.Value) txtblkGenderNotMatched.Visibility = Visibility.Visible;
                // Each mismatch warning appears only for the field that differs, so several can
                // show at once.
                if (userDetail.Height != GeneralDeclaration.currentPatientDetails.HeightCm) txtblkHeightNotMatched.Visibility = Visibility.Visible;
                if (userDetail.Birthday != GeneralDeclaration.currentPatientDetails.DOB) txtblkBirthDateNotMatched.Visibility = Visibility.Visible;
            }

            // These four grid columns are collapsed for transferred data.
            scaleDataGrid.dgTargetWeightColumn.Visibility = System.Windows.Visibility.Collapsed;
            scaleDataGrid.dgWaistCircumferenceCm.Visibility = System.Windows.Visibility.Collapsed;
            scaleDataGrid.dgHipCircumferenceCm.Visibility = System.Windows.Visibility.Collapsed;
            scaleDataGrid.dgWHR.Visibility = System.Windows.Visibility.Collapsed;

        }

        /// <summary>
        /// Bind the data to datagrid
        /// </summary>
        /// <param name="scaleMeasurementList"></param>
        private void BindDataToDataGrid(List<ScaleMeasurement> scaleMeasurementList)
        {
            // Clearing first makes the grid refresh even when the same list instance is assigned
            // again.
            scaleDataGrid.dgDataArea.ItemsSource = null;
            scaleDataGrid.dgDataArea.ItemsSource = scaleMeasurementList;
            // Count shown with a leading space, for example " 12".
            scaleDataGrid.txtblkCount.Text = " " + scaleMeasurementList.Count;
        }

        /// <summary>
        /// To validate on transferred page is closing , and prompt the user before the page is closed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chScaleShowDataTransfer_Closing(object sender, CancelEventArgs e)
        {
            //*** If grid data updated through edit option,prompt the user when closing the window
            if (scaleDataGrid.IsDataChanged && !IsDataSaved)
            {
                // The [val] placeholder is removed and [val1] becomes a line break before the text
                // is shown.
                string message = Application.Current.Resources["PageChangesDiscardMeasurements"].ToString();
                string source = Application.Current.Resources["ShowDataTransfer_TT_TransferredDataFromDevice"].ToString();
                message = message.Replace("[val]", "");
                message = message.Replace("[val1]", "\n");
                bool result = App.ShowYesNoMsg(message, "");
                // Answering no cancels the close and keeps the edited grid open.
                if (!result)
                {
                    e.Cancel = true;
                    return;
                }
            }
            // Reached when nothing was edited, the data was saved, or the user agreed to discard.
            e.Cancel = false;
        }

        /// <summary>
        /// Saving the health data into database
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataTransferWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The returned insert count becomes e.Result for the completion handler.
            e.Result = SaveScaleMeasurements();
        }

        private void dataTransferWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A failed worker is reported as 0, which ShowResult treats as a failed save; e.Result
            // is read only when there is no error.
            this.Dispatcher.BeginInvoke(new Action<int>(ShowResult), e.Error != null ? 0 : e.Result);
        }

        /// <summary>
        /// Save multiple health measurements
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Skips the click while a save is already running, so the worker is never started
                // twice.
                if (!App.busyIndicator.IsBusy)
                {
                    App.ShowHideBusyIndicator(true);
                    dataTransferWorker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                // Restores the cursor after an error starting the save.
                GeneralMethods.HandleError(ex);
                this.Cursor = System.Windows.Input.Cursors.Arrow;
            }
        }

        /// <summary>
        /// To cancel and close the page
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing is ignored while a save is in progress.
            if (!App.busyIndicator.IsBusy && !dataTransferWorker.IsBusy)
            {
                this.DialogResult = false;
            }
        }
        #endregion

        #region functions
        /// <summary>
        /// Display a message to user if they are transferring past and future dated records
        /// </summary>
        private void ShowHideInfoMessage()
        {
            // A record is future dated when its date is after today and past dated when it is
            // before GeneralDeclaration.pastDate. Example: with 10 records, 2 future and 3 past,
            // only the future message shows ("2 of 10"), because the past message sits in the else
            // branch.
            int futureDatedCount = newScaleMeasurementList.Where(d => d.MeasurementDate.Date > DateTime.Now.Date).ToList().Count;
            int pastDatedCount = newScaleMeasurementList.Where(d => d.MeasurementDate.Date < GeneralDeclaration.pastDate.Date).ToList().Count;
            int overAllRecord = newScaleMeasurementList.Count;

            if (futureDatedCount > 0 || pastDatedCount > 0)
            {
                stkInfoMessage.Visibility = System.Windows.Visibility.Visible;
                if (futureDatedCount > 0)
                {
                    txtblkFurureRecords.Visibility = System.Windows.Visibility.Visible;
                    txtblkFurureRecords.Text = Application.Current.Resources["ShowDataTransfer_TB_FutureDateRecords"].ToString().Replace("[val1]", futureDatedCount.ToString()).Replace("[val2]", overAllRecord.ToString());
                }
                else if (pastDatedCount > 0)
                {
                    txtblkPastDateRecords.Visibility = System.Windows.Visibility.Visible;
                    txtblkPastDateRecords.Text = Application.Current.Resources["ShowDataTransfer_TB_PastDateRecords"].ToString().Replace("[pastdate]", GeneralDeclaration.pastDate.ToShortDateString()).Replace("[val1]", pastDatedCount.ToString()).Replace("[val2]", overAllRecord.ToString());
                }
            }
        }

        /// <summary>
        /// To save scale measurements
        /// </summary>
        /// <returns></returns>
        private int SaveScaleMeasurements()
        {
            int result = 0;
            // Runs on the worker thread, so the grid's ItemsSource is read through
            // Dispatcher.Invoke; if it is not a List of ScaleMeasurement the cast gives null and
            // the method returns 0.
            newScaleMeasurementList = this.Dispatcher.Invoke(new Func<object>(() => scaleDataGrid.dgDataArea.ItemsSource)) as List<ScaleMeasurement>;
            if (newScaleMeasurementList != null && newScaleMeasurementList.Count > 0)
            {
                //*** Unique fields are added to particular object
                foreach (ScaleMeasurement objHealthMeasurement in newScaleMeasurementList)
                {
                    // Every record is stamped with revision 1 before the insert.
                    objHealthMeasurement.RevisionCount = 1;
                }
                //*** Insert data to database
                scaleMeasurementService = new ScaleMeasurementService();
                // The service's return value is the count ShowResult tests.
                result = scaleMeasurementService.InsertScaleMeasurement(newScaleMeasurementList, userDetail);
            }
            return result;
        }

        private void ShowResult(int result)
        {
            App.ShowHideBusyIndicator(false);
            // Any count of 1 or more is a success; IsDataSaved is set before DialogResult closes
            // the window so Closing does not prompt.
            if (result >= 1)
            {
                App.ShowOkMsg(Application.Current.Resources["SaveMeasurementMessage1"].ToString());
                IsDataSaved = true;
                this.DialogResult = false;
                this.Cursor = System.Windows.Input.Cursors.Arrow;
                // Listeners receive null for both sender and arguments.
                if (OnInsert != null)
                {
                    OnInsert(null, null);
                }
            }
            else
            {
                // On 0 the window stays open with the grid unchanged, so the user can retry.
                this.Cursor = System.Windows.Input.Cursors.Arrow;
                App.ShowWarningMsg(Application.Current.Resources["WarningMessage"].ToString());
            }

        }

        #endregion
    }
}
