/*
 * A WPF dialog that previews glucose measurements handed in through newGlucoseMeasurementList,
 * lets the user edit rows through the embedded glucoseDataGrid, and saves them on a
 * BackgroundWorker. The caller sets the list before the window loads, because the Loaded handler
 * and ShowHideInfoMessage read it at once. Edits come back through the grid's OnGlucoseUpdate
 * event and are copied into the same measurement objects. Save runs saveMeasurements on the
 * worker, which reads the grid's current ItemsSource through the dispatcher and inserts it via
 * GlucoseMeasurementService. The inserted count then goes to showResult on the UI thread, which
 * reports it, closes the dialog and raises OnInsert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using MilaBex.Core;
using MilaBex.Core.Entity;
using MilaBex.Service;
using System.Windows.Controls;
using System.Windows.Input;
using static MilaBex.Core.Enums;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for chShowGlucoseDataTransfer.xaml
    /// </summary>
    public partial class chShowGlucoseDataTransfer : Window
    {
        #region Variables

        /// <summary>
        /// Created and wired in the Loaded handler; btnSave_Click starts it so the database insert
        /// runs off the UI thread.
        /// </summary>
        private BackgroundWorker dataTransferWorker;

        GlucoseMeasurementService glucoseMeasurementService;

        /// <summary>
        /// Rows to preview and save, assigned by the caller before the window is shown; grid edits
        /// mutate these same objects.
        /// </summary>
        public List<GlucoseMeasurement> newGlucoseMeasurementList;

        public List<GlucoseMeasurement> scaleMeasurement = new List<GlucoseMeasurement>();

        /// <summary>
        /// Filled by saveMeasurements from the grid's ItemsSource; showResult compares its Count
        /// with the inserted count.
        /// </summary>
        public List<GlucoseMeasurement> glucoseMeasurementsToInsert;

        /// <summary>
        /// Raised with null sender and arguments after an insert of at least one row.
        /// </summary>
        public event RoutedEventHandler OnInsert;

        #endregion

        #region CTOR
        /// <summary>
        /// constructor
        /// </summary>
        public chShowGlucoseDataTransfer()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(chShowGlucoseDataTransfer_Loaded);
            Closing += new System.ComponentModel.CancelEventHandler(chShowGlucoseDataTransfer_Closing);

            this.Owner = System.Windows.Application.Current.MainWindow;

        }
        #endregion

        #region EVENTS
        /// <summary>
        /// Window load event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chShowGlucoseDataTransfer_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Points the app-wide busy indicator at this window's own, so
                // App.ShowHideBusyIndicator calls during a save show progress here; the Closing
                // handler puts back the main window's indicator.
                App.busyIndicator = dataTransferBusyIndicator;
                glucoseDataGrid.gridOwner = GridOwner.DataTransfer;

                //Hide check column and check all checkbox
                glucoseDataGrid.chkCol.Visibility = Visibility.Collapsed;
                glucoseDataGrid.chkSelectAll.Visibility = Visibility.Collapsed;

                glucoseDataGrid.txtblkDataCount.Text = Application.Current.Resources["Analysis_TB_DataCountForDataTransfer"].ToString();

                glucoseDataGrid.OnGlucoseUpdate += new RoutedEventHandler(glucoseDataGrid_OnGlucoseUpdate);
                ShowHideInfoMessage();

                //Clear previous binding
                glucoseDataGrid.dgGlucoseMeasurement.ItemsSource = null;

                if (newGlucoseMeasurementList != null && newGlucoseMeasurementList.Count > 0)
                {
                    // Only the first row's unit is compared, ignoring case, with the user's
                    // display unit; on a match the device-unit column is hidden.
                    if (newGlucoseMeasurementList.FirstOrDefault().Unit.Equals(GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit, StringComparison.InvariantCultureIgnoreCase))
                        glucoseDataGrid.sugarLevelForDeviceUnitColumn.Visibility = Visibility.Collapsed;
                    else
                        glucoseDataGrid.sugarLevelForDeviceUnitColumn.Visibility = Visibility.Visible;

                    glucoseDataGrid.dgGlucoseMeasurement.ItemsSource = newGlucoseMeasurementList;
                    glucoseDataGrid.txtblkCount.Text = " " + newGlucoseMeasurementList.Count;
                }
                else
                    glucoseDataGrid.txtblkCount.Text = "0";


                // A new worker is built and wired on each load, with DoWork producing the count
                // and RunWorkerCompleted handing it to the UI thread.
                dataTransferWorker = new BackgroundWorker();
                dataTransferWorker.DoWork += new DoWorkEventHandler(dataTransferWorker_DoWork);
                dataTransferWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(dataTransferWorker_RunWorkerCompleted);

            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);

            }
        }

        private void chShowGlucoseDataTransfer_Closing(object sender, CancelEventArgs e)
        {
            //Assign the main window busy indicator to App no progress on this window
            App.busyIndicator = App.mainWindow.busyIndicator;
        }


        /// <summary>
        /// Copies the edited fields into the row whose TempMeasurementID matches the grid's edit
        /// form, then binds the grid to a fresh list of the same objects; clearing ItemsSource
        /// first and assigning a new list makes the grid redraw.
        /// </summary>
        private void glucoseDataGrid_OnGlucoseUpdate(object sender, RoutedEventArgs e)
        {
            List<GlucoseMeasurement> listGlucoseMeasurement = new List<GlucoseMeasurement>();
            glucoseDataGrid.dgGlucoseMeasurement.ItemsSource = null;

            foreach (GlucoseMeasurement item in newGlucoseMeasurementList)
            {
                if (item.TempMeasurementID == glucoseDataGrid.editGlucoseMeasurement.glucoseMeasurementToInsert.TempMeasurementID)
                {
                    item.MeasurementDate = glucoseDataGrid.editGlucoseMeasurement.glucoseMeasurementToInsert.MeasurementDate;
                    item.MeasurementTime = glucoseDataGrid.editGlucoseMeasurement.glucoseMeasurementToInsert.MeasurementTime;
                    item.Marking = glucoseDataGrid.editGlucoseMeasurement.glucoseMeasurementToInsert.Marking;
                    item.DeviceClassDurationSettingId = glucoseDataGrid.editGlucoseMeasurement.glucoseMeasurementToInsert.DeviceClassDurationSettingId;
                    // The day-duration text is a resource looked up by the string form of the
                    // helper's result, using the duration setting id (0 when null) and Marking as
                    // an int.
                    item.DayDuration = Application.Current.Resources[HelperMethods.GetDurationForGlucoseMeasurements(item.DeviceClassDurationSettingId.GetValueOrDefault(), (int)item.Marking).ToString()].ToString();

                    item.Unit = glucoseDataGrid.editGlucoseMeasurement.glucoseMeasurementToInsert.Unit;
                    item.IncludeInGraph = glucoseDataGrid.editGlucoseMeasurement.glucoseMeasurementToInsert.IncludeInGraph;
                    item.Comment = glucoseDataGrid.editGlucoseMeasurement.glucoseMeasurementToInsert.Comment;
                    item.UpdatedDate = DateTime.Now;
                    item.Revision = 1;
                    item.MeasurementMedicationRefToInsert = glucoseDataGrid.editGlucoseMeasurement.memoryUpdatedMedications;


                    // With medications the display comment becomes the comment plus the names
                    // joined by "; ", e.g. comment "X" and names A, B give "X / A; B"; with no
                    // comment the result is just "A; B".
                    if (glucoseDataGrid.editGlucoseMeasurement.memoryUpdatedMedications != null && glucoseDataGrid.editGlucoseMeasurement.memoryUpdatedMedications.Any())
                    {
                        List<string> listMedicationsName = glucoseDataGrid.editGlucoseMeasurement.memoryUpdatedMedications.Select(t => t.MedicationName).ToList();
                        string medicationInString = string.Empty;
                        if (listMedicationsName != null && listMedicationsName.Any())
                        {
                            foreach (string medicationname in listMedicationsName)
                            {
                                if (!string.IsNullOrEmpty(medicationInString))
                                    medicationInString += "; ";

                                medicationInString += medicationname;
                            }

                            if (!string.IsNullOrEmpty(item.Comment))
                                medicationInString = " / " + medicationInString;
                        }

                        item.CommentWithMedication = item.Comment + medicationInString;
                    }
                    else
                    {
                        // No medications, so the display comment is the plain comment.
                        item.CommentWithMedication = item.Comment;
                    }
                }
                listGlucoseMeasurement.Add(item);
            }

            glucoseDataGrid.dgGlucoseMeasurement.ItemsSource = listGlucoseMeasurement;
        }

        /// <summary>
        /// Save button click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Starting only when the indicator is not busy keeps a second click from calling
                // RunWorkerAsync while the worker still runs.
                if (!App.busyIndicator.IsBusy)
                {
                    App.ShowHideBusyIndicator(true);
                    dataTransferWorker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
                this.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Cancel button click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window when it was opened with ShowDialog.
            this.DialogResult = false;
        }

        #endregion

        #region Backgroungd worker
        /// <summary>
        /// Performs the background operation
        /// </summary>
        /// <param name="sender">Event raiser</param>
        /// <param name="e">Event arguments</param>
        private void dataTransferWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The inserted count becomes e.Result and reaches RunWorkerCompleted.
            e.Result = saveMeasurements();
        }

        /// <summary>
        /// This event handler deals with the results of the background operation.
        /// </summary>
        /// <param name="sender">Event raiser</param>
        /// <param name="e">Event arguments</param>

        private void dataTransferWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // An exception thrown inside saveMeasurements arrives here as e.Error; the indicator
            // is hidden and showResult is skipped.
            if (e.Error != null)
            {
                App.ShowHideBusyIndicator(false);
                GeneralMethods.HandleError(e.Error);
                return;
            }
            // Queues showResult on the window's dispatcher, passing the boxed count.
            this.Dispatcher.BeginInvoke(new Action<int>(showResult), e.Result);
        }

        #endregion

        private void ShowHideInfoMessage()
        {
            // A row counts as future when its date is after today, or it is today with a time of
            // day later than now; e.g. at 10:00 a row today at 11:30 counts, while a row today
            // with no time uses midnight and does not.
            int futureRecCnt = newGlucoseMeasurementList.Where(d => d.MeasurementDate.Date > DateTime.Now.Date
                                    || (d.MeasurementDate.Date >= DateTime.Now.Date && d.MeasurementTime.GetValueOrDefault().TimeOfDay > DateTime.Now.TimeOfDay)).ToList().Count;

            // Rows dated before the configured past-date threshold.
            int pasteDateCnt = newGlucoseMeasurementList.Where(d => d.MeasurementDate.Date < GeneralDeclaration.pastDate.Date).ToList().Count;

            int totalRecCount = newGlucoseMeasurementList.Count;

            if (futureRecCnt > 0 || pasteDateCnt > 0)
            {
                stkInfoMessage.Visibility = Visibility.Visible;

                // Only one message is shown: when future rows exist, the past-date message stays
                // hidden even if past rows exist too.
                if (futureRecCnt > 0)
                {
                    txtblkFurureRecords.Visibility = Visibility.Visible;
                    txtblkFurureRecords.Text = Application.Current.Resources["ShowDataTransfer_TB_FutureDateRecords"].ToString().Replace("[val1]", futureRecCnt.ToString())
                        .Replace("[val2]", totalRecCount.ToString());

                }
                else if (pasteDateCnt > 0)
                {
                    txtblkPastDateRecords.Visibility = Visibility.Visible;
                    txtblkPastDateRecords.Text = Application.Current.Resources["ShowDataTransfer_TB_PastDateRecords"].ToString().Replace("[pastdate]", GeneralDeclaration.pastDate.ToShortDateString()).Replace("[val1]", pasteDateCnt.ToString())
                        .Replace("[val2]", totalRecCount.ToString());
                }
            }

        }

        /// <summary>
        /// Save the measuremnt to database
        /// </summary>
        /// <returns>Returns inserted measurements count</returns>
        private int saveMeasurements()
        {
            // Stays 0 when the list is empty or the grid source is not a List of measurements,
            // which leads showResult to the warning branch.
            int result = 0;
            if (newGlucoseMeasurementList != null && newGlucoseMeasurementList.Count > 0)
            {
                glucoseMeasurementService = new GlucoseMeasurementService();

                glucoseMeasurementsToInsert = new List<GlucoseMeasurement>();

                // The worker thread cannot touch the grid, so ItemsSource is read through
                // Dispatcher.Invoke; after an edit it is the rebuilt list, holding the same
                // objects as newGlucoseMeasurementList.
                glucoseMeasurementsToInsert = this.Dispatcher.Invoke(new Func<List<GlucoseMeasurement>>(() => glucoseDataGrid.dgGlucoseMeasurement.ItemsSource as List<GlucoseMeasurement>));

                if (glucoseMeasurementsToInsert != null)
                {
                    foreach (GlucoseMeasurement item in glucoseMeasurementsToInsert)
                    {
                        // Each row is stamped with the selected patient and a revision count of 1
                        // just before the insert, which also changes the objects bound to the
                        // grid.
                        item.PatientId = GeneralDeclaration.currentSelectedPatientId;
                        item.RevisionCount = 1;
                    }
                    // The service's return value is used as the number of rows actually inserted.
                    result = glucoseMeasurementService.InsertGlucoseMeasurement(glucoseMeasurementsToInsert);
                }
            }
            return result;
        }

        /// <summary>
        /// Show the result of the insert
        /// </summary>
        /// <param name="result">Inserted measurement count</param>
        private void showResult(int result)
        {
            App.ShowHideBusyIndicator(false);

            // At least one inserted row counts as success; zero shows the warning and leaves the
            // dialog open.
            if (result >= 1)
            {
                // Placeholders get total rows, rows not inserted and rows inserted; e.g. 10 rows
                // with 8 inserted give 10, 2 and 8. If the count exceeds the list size, only the
                // first message line is shown.
                if (glucoseMeasurementsToInsert.Count >= result)
                {
                    string str = Application.Current.Resources["SaveMeasurementMessage1"] + "\n\n" + Application.Current.Resources["SaveMeasurementMessage2"] + "\n" + Application.Current.Resources["SaveMeasurementMessage3"] + "\n" + Application.Current.Resources["SaveMeasurementMessage4"];


                    str = str.Replace("[VALUE1]", Convert.ToString(glucoseMeasurementsToInsert.Count));
                    str = str.Replace("[VALUE2]", Convert.ToString(glucoseMeasurementsToInsert.Count - result));
                    str = str.Replace("[VALUE3]", Convert.ToString(result));
                    App.ShowOkMsg(str);
                }
                else
                {
                    App.ShowOkMsg(Application.Current.Resources["SaveMeasurementMessage1"].ToString());
                }

                // The dialog is closed before OnInsert is raised so listeners react after it is
                // gone.
                this.DialogResult = false;
                this.Cursor = Cursors.Arrow;

                OnInsert?.Invoke(null, null);

            }
            else
            {
                this.Cursor = Cursors.Arrow;
                App.ShowWarningMsg(Application.Current.Resources["WarningMessage"].ToString());
            }
            // Hides the indicator on the warning path as well.
            App.ShowHideBusyIndicator(false);
        }
    }
}
