/*
 * Shows measurements read from a device in a dialog grid and saves them through
 * MeasurementsService on a background worker. The caller must assign newMeasurementList before the
 * window loads, because the Loaded handler counts and binds it without a null check. Save reads
 * the rows back from the grid, so edits made there are what gets inserted. The worker thread
 * fetches the grid rows through the Dispatcher, marks each row as new, and inserts them.
 * ShowResult then reports the counts on the UI thread, raises OnInsert and closes. While the
 * window is open, App.busyIndicator points at this window's indicator, and Closing points it back
 * at the main window's.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using MilaBex.Core;
using MilaBex.Core.Entity;
using System.ComponentModel;
using MilaBex.Service;
using Telerik.Windows.Controls;
using System.Windows.Controls;
using System.Windows.Input;
using static MilaBex.Core.Enums;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for chBPShowDataTransfer.xaml
    /// </summary>
    public partial class chBPShowDataTransfer : Window
    {
        /// <summary>
        /// Created anew on each save inside SaveMeasurements, on the worker thread.
        /// </summary>
        MeasurementsService measurementService;

        public List<Measurements> newMeasurementList;
        /// <summary>
        /// Holds the rows sent to the service; ShowResult compares its Count with the inserted
        /// count to report skipped rows.
        /// </summary>
        public List<Measurements> measurementsToInsert;
        /// <summary>
        /// Raised with null sender and arguments after a save inserts at least one row.
        /// </summary>
        public event RoutedEventHandler OnInsert;

        private BackgroundWorker dataTransferWorker;

        /// <summary>
        /// Set by the caller; only Closing reads it, to decide whether unsaved edits trigger a
        /// prompt.
        /// </summary>
        public bool IsDataTransferedFromBM70 = false;
        /// <summary>
        /// Set by ShowResult before it closes the window, so Closing does not ask about discarding
        /// rows that were just saved.
        /// </summary>
        private bool IsDataSaved = false;
        #region *** Constructors ***

        public chBPShowDataTransfer()
        {
            InitializeComponent();
            // Owning the dialog by the main window keeps it above that window.
            this.Owner = Application.Current.MainWindow;
            dataTransferWorker = new BackgroundWorker();
            dataTransferWorker.DoWork += new DoWorkEventHandler(dataTransferWorker_DoWork);
            dataTransferWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(dataTransferWorker_RunWorkerCompleted);
            this.Loaded += new RoutedEventHandler(chShowDataTransfer_Loaded);
            this.Closing += new System.ComponentModel.CancelEventHandler(chBPShowDataTransfer_Closing);
        }

        #endregion *** Constructors ***
      

        #region *** Events ***

        /// <summary>
        /// Besides binding the rows, this redirects App.busyIndicator to this window's indicator,
        /// so App.ShowHideBusyIndicator drives it during the save.
        /// </summary>
        private void chShowDataTransfer_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender != null)
                    App.chBPDataTransfer = sender as chBPShowDataTransfer;

                //Prepare UI and bind data to it
                BPDataGrid.gridOwner = GridOwner.DataTransfer;
                ShowHideInfoMessage();
                BindDataToDataGrid(newMeasurementList);

                App.busyIndicator = dataTransferBusyIndicator;
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        private void chDataTransferDateIssueWindow_Closed(object sender, EventArgs e)
        {
        }

        private void chBPShowDataTransfer_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The busy indicator is handed back before the prompt, so it stays with the main
            // window even when closing is cancelled.
            App.busyIndicator = App.mainWindow.busyIndicator;
            // The discard prompt appears only when the grid has edits, nothing was saved, and the
            // data came from the device.
            if (BPDataGrid.IsAnyRecordModified && IsDataSaved == false && this.IsDataTransferedFromBM70)
            {
                string message = (Application.Current.Resources["PageChangesDiscardMeasurements"]).ToString();
                string MessageTitle = (Application.Current.Resources["ShowDataTransfer_TT_TransferredDataFromDevice"]).ToString();
                // The resource text's [val] placeholder is removed and [val1] becomes a line
                // break.
                message = message.Replace("[val]", string.Empty);
                message = message.Replace("[val1]", "\n");
                bool? deleteRecord = App.ShowYesNoMsg(message, "");

                // Only an explicit "no" keeps the window open; true or null lets it close.
                if (deleteRecord == false)
                {
                    e.Cancel = true;
                    return;
                }
            }

            e.Cancel = false;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<Measurements> measurements = new List<Measurements>();
                // Rows come from the grid's ItemsSource rather than newMeasurementList, so the
                // list currently bound (possibly rebound by ShiftDataToNextDay) is what gets
                // checked and saved.
                measurements = this.BPDataGrid.dgDataArea.ItemsSource as List<Measurements>;

                if (measurements != null && measurements.Count > 0)
                {
                    // Any row whose short date text contains "1904" blocks the whole save with a
                    // message.
                    List<Measurements> f = measurements.Where(bp => bp.MeasurementDate.Value.ToShortDateString().Contains("1904")).ToList();

                    if (f != null && f.Count > 0)
                    {
                        App.ShowOkMsg(Convert.ToString(Application.Current.Resources["BP_Device_InvalidData"]));
                        return;
                    }
                }


                // Starting the worker only when idle prevents a second click from calling
                // RunWorkerAsync while it is still running.
                if (App.busyIndicator.IsBusy == false)
                {
                    App.ShowHideBusyIndicator(true);
                    //Show busy indicator and start worker thread
                    dataTransferWorker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
                this.Cursor = Cursors.Arrow;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        #endregion *** Events ***

        #region *** Methods ***

        private void dataTransferWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread; the returned inserted count reaches RunWorkerCompleted as
            // e.Result.
            e.Result = this.SaveMeasurements();
        }

        private void dataTransferWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // On a worker exception the indicator is hidden and the error reported; ShowResult is
            // skipped and the window stays open.
            if (e.Error != null)
            {
                App.ShowHideBusyIndicator(false);
                this.Cursor = Cursors.Arrow;
                GeneralMethods.HandleError(e.Error);
                return;
            }
            this.Dispatcher.BeginInvoke(new Action<int>(ShowResult), e.Result);
        }

        private void ShowHideInfoMessage()
        {
            // A row is in the future if its date is after today, or it is today with a later time;
            // for example, at 10:00 a row today at 11:00 counts and one at 09:00 does not.
            int samplesWithFutureDate = newMeasurementList.Where(d => d.MeasurementDate.Value.Date > DateTime.Now.Date ||
                 (d.MeasurementDate.Value.Date >= DateTime.Now.Date && d.MeasurementTime.Value.TimeOfDay > DateTime.Now.TimeOfDay)).ToList().Count;
            int samplesWithPastDate = newMeasurementList.Where(d => d.MeasurementDate.Value.Date < GeneralDeclaration.pastDate.Date).ToList().Count;

            int totalSamples = newMeasurementList.Count;

            // Counts rows dated in year 1904; these suppress the past-date message.
            int tempcount = newMeasurementList.Where(d => d.MeasurementDate.Value.Year == 1904).ToList().Count;
            // The future-date message takes precedence; the past-date text shows only when there
            // are no future rows and no 1904 rows; the whole panel is hidden when past and 1904
            // rows coexist, even if a future message was set.
            if (samplesWithFutureDate > 0 || samplesWithPastDate > 0)
            {
                stkInfoMessage.Visibility = Visibility.Visible;
                if (samplesWithFutureDate > 0)
                {
                    txtblkFurureRecords.Visibility = Visibility.Visible;
                    txtblkFurureRecords.Text = Application.Current.Resources["ShowDataTransfer_TB_FutureDateRecords"].ToString().Replace("[val1]", samplesWithFutureDate.ToString()).Replace("[val2]", totalSamples.ToString());
                }
                else if (samplesWithPastDate > 0)
                {
                    if (tempcount == 0)
                    {
                        txtblkPastDateRecords.Visibility = Visibility.Visible;
                        txtblkPastDateRecords.Text = Application.Current.Resources["ShowDataTransfer_TB_PastDateRecords"].ToString().Replace("[pastdate]", GeneralDeclaration.pastDate.ToShortDateString()).Replace("[val1]", samplesWithPastDate.ToString()).Replace("[val2]", totalSamples.ToString());
                    }
                }

                if (samplesWithPastDate > 0 && tempcount > 0)
                {
                    stkInfoMessage.Visibility = Visibility.Hidden;
                }
            }
        }

        private void BindDataToDataGrid(List<Measurements> BPMeasurementList)
        {
            // Clearing ItemsSource first makes the grid refresh even when the same list instance
            // is bound again.
            BPDataGrid.dgDataArea.ItemsSource = null;
            BPDataGrid.dgDataArea.ItemsSource = BPMeasurementList;
            BPDataGrid.txtblkCount.Text = " " + BPMeasurementList.Count;

            if (GeneralDeclaration.IsRestIndicatorShow)
            {
                BPDataGrid.dgRestIndicator.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                BPDataGrid.dgRestIndicator.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Returns 0 without touching the service when newMeasurementList is null or empty, or when
        /// the grid has no rows.
        /// </summary>
        private int SaveMeasurements()
        {
            int result = 0;
            if (this.newMeasurementList != null && this.newMeasurementList.Count > 0)
            {
                measurementService = new MeasurementsService();
                measurementsToInsert = new List<Measurements>();
                // The grid is a UI object, so the worker reads its ItemsSource through
                // Dispatcher.Invoke on the UI thread.
                measurementsToInsert = this.Dispatcher.Invoke(new Func<object>(() => this.BPDataGrid.dgDataArea.ItemsSource)) as List<Measurements>;

                if (measurementsToInsert != null && measurementsToInsert.Count > 0)
                {
                    // These are the grid's own row objects, so marking them with revision 1 and as
                    // new changes the bound rows themselves.
                    foreach (Measurements m in measurementsToInsert)
                    {
                        m.RevisionCount = 1;
                        m.IsNewRecord = true;
                    }
                }

                if (measurementsToInsert != null && measurementsToInsert.Count > 0)
                    result = measurementService.InsertMeasurements(measurementsToInsert);
            }
            return result;
        }

        private void ShowResult(int result)
        {
            App.ShowHideBusyIndicator(false);
            // A result of 0 or less shows a warning and leaves the window open, so the user can
            // retry.
            if (result >= 1)
            {
                // The counts fill the message placeholders; for example, with 10 rows and 7
                // inserted, VALUE1 is 10, VALUE2 is 3 and VALUE3 is 7; when more rows are reported
                // than were sent, only the first line is shown.
                if (measurementsToInsert.Count >= result)
                {
                    String msg;

                    msg = String.Concat(Application.Current.Resources["SaveMeasurementMessage1"], "\n\n",
                                Application.Current.Resources["SaveMeasurementMessage2"], "\n",
                                Application.Current.Resources["SaveMeasurementMessage3"], "\n",
                                Application.Current.Resources["SaveMeasurementMessage4"]);

                    //Replace Placeholders with actual values
                    msg = msg.Replace("[VALUE1]", Convert.ToString(measurementsToInsert.Count));
                    msg = msg.Replace("[VALUE2]", Convert.ToString(measurementsToInsert.Count - result));
                    msg = msg.Replace("[VALUE3]", Convert.ToString(result));

                    App.ShowOkMsg(msg);
                }
                else
                {
                    App.ShowOkMsg(Application.Current.Resources["SaveMeasurementMessage1"].ToString());
                }
                // IsDataSaved must be set before DialogResult, because setting DialogResult closes
                // the window and runs Closing.
                IsDataSaved = true;
                this.DialogResult = false;
                this.Cursor = Cursors.Arrow;
                this.OnInsert(null, null);
                
            }
            else
            {
                this.Cursor = Cursors.Arrow;
                App.ShowWarningMsg(Application.Current.Resources["WarningMessage"].ToString());
            }

            App.ShowHideBusyIndicator(false);
        }

        private void ShiftDataToNextDay()
        {
            try
            {
                // In January the previous year is used, so the cut-off is the most recent 1 March
                // already past.
                int currentyear = DateTime.Now.Year;

                List<Measurements> measurements = new List<Measurements>();
                measurementsToInsert = new List<Measurements>();
                measurements = this.BPDataGrid.dgDataArea.ItemsSource as List<Measurements>;
                DateTime limitdate;
                Measurements modifiedMeasurement;

                if (measurements != null && measurements.Count > 0)
                {
                    if (System.DateTime.Now.Month < 2)
                    {
                        currentyear = DateTime.Now.Year - 1;
                    }

                     // Rows on or after 1 March of the chosen year move one day later; rows in
                     // 1904 are set to that 1 March and are not shifted further.
                     limitdate = new DateTime(currentyear, 3, 1);                    
                    foreach (Measurements measurement in measurements)
                    {
                        // The new instance is replaced at once by the grid row, so
                        // measurementsToInsert ends up holding the grid's own changed objects.
                        modifiedMeasurement = new Measurements();
                        measurement.RevisionCount = 1;
                        measurement.IsNewRecord = true;                        

                        if (measurement.MeasurementDate.Value.Year == 1904)
                        {
                            measurement.MeasurementDate = new DateTime(currentyear > 0 ? currentyear : DateTime.Now.Year, 3, 1);
                        }
                        else if (measurement.MeasurementDate.Value >= limitdate)
                        {
                            measurement.MeasurementDate = measurement.MeasurementDate.Value.AddDays(1);
                        }
                        

                        modifiedMeasurement = measurement;                        
                        measurementsToInsert.Add(modifiedMeasurement);

                    }
                }

                if (measurementsToInsert != null && measurementsToInsert.Count > 0)
                {
                    // The rebound list is a new list sorted newest first, so the grid count and
                    // later saves use this ordering.
                    BindDataToDataGrid(measurementsToInsert.OrderByDescending(t => t.MeasurementDate.Value).ToList());                    
                }
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }
        #endregion *** Methods ***
    }
}
