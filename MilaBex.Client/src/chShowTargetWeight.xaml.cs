/*
 * Lists the current patient's target weights in a grid and lets the user add, edit, check and
 * delete them. Loading and deleting run on BackgroundWorkers. SearchTargetWeight shows the busy
 * indicator and disables the add and delete icons. The fill worker then fetches and formats rows
 * through GetTargetWeightValues, and UpdateTargetWeightgridSource binds them and re-enables the
 * icons. Deleting copies the checked rows into targetWeightsToDelete; the delete worker sends that
 * list to the service, and its completion handler uses it to pick a message before reloading. Adds
 * and deletes set IsListUpdated, so closing the window then raises OnUpdate.
 */
using MilaBex.Core;
using MilaBex.Core.Entity;
using MilaBex.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Controls;
using System.ComponentModel;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for chShowTargetWeight.xaml
    /// </summary>
    public partial class chShowTargetWeight : Window
    {
        /// <summary>
        /// Loads rows off the UI thread and is started only from SearchTargetWeight; its DoWork
        /// catches errors, so a failed load arrives as a null result.
        /// </summary>
        private BackgroundWorker fillTargetWeightWorker;
        private BackgroundWorker deleteTargetWeightWorker;
        /// <summary>
        /// Assigned inside the delete worker's DoWork, so a new instance is created on the worker
        /// thread for each delete; GetTargetWeightValues uses its own local instance instead.
        /// </summary>
        private ScaleMeasurementService targetWeightService;
        private chAddEditTargetWeight addTargetWeight;
        /// <summary>
        /// Row currently selected in the grid, or null when nothing is selected; the double-click
        /// handler passes this same object to the edit dialog.
        /// </summary>
        private UserTargetWeight targetWeight;
        private chAddEditTargetWeight editData;
        /// <summary>
        /// Written by the delete click handler before the worker starts, then read by the worker
        /// and by its completion handler; each entry holds only the Id and UpdatedSource of a
        /// checked row.
        /// </summary>
        private List<UserTargetWeight> targetWeightsToDelete;
        /// <summary>
        /// Set after an insert, or after the delete worker completes even with an error;
        /// Window_Closing reads it. Edits made through double-click reload the grid but leave it
        /// unchanged.
        /// </summary>
        private bool IsListUpdated = false;
        /// <summary>
        /// Raised with null sender and null arguments when the window closes after a change.
        /// </summary>
        public event RoutedEventHandler OnUpdate;


        public chShowTargetWeight()
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            // Header setup and the first load run in the Loaded handler rather than in the
            // constructor.
            this.Loaded += new RoutedEventHandler(chShowTargetWeight_Loaded);

            #region Backgroundworkers
            fillTargetWeightWorker = new BackgroundWorker();
            fillTargetWeightWorker.DoWork += new DoWorkEventHandler(fillTargetWeightWorker_DoWork);
            fillTargetWeightWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(fillTargetWeightWorker_RunWorkerCompleted);
            deleteTargetWeightWorker = new BackgroundWorker();
            deleteTargetWeightWorker.DoWork += new DoWorkEventHandler(deleteTargetWeightWorker_DoWork);
            deleteTargetWeightWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(deleteTargetWeightWorker_RunWorkerCompleted);
            #endregion
        }

        /// <summary>
        /// Shows the delete result and refreshes the list.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void deleteTargetWeightWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The indicator is hidden first because SearchTargetWeight below starts nothing while
            // App.busyIndicator.IsBusy is true.
            App.ShowHideBusyIndicator(false);
            // An exception thrown by the service in DoWork arrives here as e.Error; otherwise
            // e.Result is the service's return value as a string, followed by singular or plural
            // text chosen by how many rows were sent.
            if (e.Error != null)
                GeneralMethods.HandleError(e.Error);
            else if (targetWeightsToDelete.Count == 1)
                App.ShowOkMsg(e.Result + " " + Application.Current.Resources["SingleMeasurementDelete"].ToString());
            else
                App.ShowOkMsg(e.Result + " " + Application.Current.Resources["MultipleMeasurementDelete"].ToString());
            // The grid is reloaded and the flag set whether or not the delete succeeded.
            SearchTargetWeight();
            IsListUpdated = true;
        }

        /// <summary>
        /// Worker for delete
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void deleteTargetWeightWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The worker runs on a pool thread, so the startup culture is applied to that thread
            // before calling the service.
            Thread.CurrentThread.CurrentCulture = GeneralDeclaration.startupCultureInfo;
            targetWeightService = new ScaleMeasurementService();
            // There is no try/catch here: a service exception ends the worker and reaches the
            // completion handler through e.Error.
            e.Result = targetWeightService.DeleteUsertargetWeightList(targetWeightsToDelete).ToString();
        }

        /// <summary>
        /// When the window loaded, sets the resources as per metric setting and search target weights.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void chShowTargetWeight_Loaded(object sender, RoutedEventArgs e)
        {
            // "Imperial" selects pound and ounce headers and any other setting selects kilogram
            // and gram headers, matching the units GetTargetWeightValues formats for display.
            if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))
            {
                dgCurrentWeight.Header = Application.Current.Resources["ShowTargetWeight_HDR_CurrentWeightPound"].ToString();
                dgTargetWeightColumn.Header = Application.Current.Resources["ShowTargetWeight_HDR_TergetWeightPound"].ToString();
                dgAverageWeight.Header = Application.Current.Resources["ShowTargetWeight_HDR_AverageWeightOunces"].ToString();
            }
            else
            {
                dgCurrentWeight.Header = Application.Current.Resources["ShowTargetWeight_HDR_CurrentWeightKg"].ToString();
                dgTargetWeightColumn.Header = Application.Current.Resources["ShowTargetWeight_HDR_TergetWeightKg"].ToString();
                dgAverageWeight.Header = Application.Current.Resources["ShowTargetWeight_HDR_AverageWeightGm"].ToString();
            }
            SearchTargetWeight();
        }

        /// <summary>
        /// On closing the window raises OnUpdate if the list was changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // OnUpdate is raised only after a change, and only when something has subscribed to
            // it.
            if (IsListUpdated)
                if (OnUpdate != null)
                    OnUpdate(null, null);
        }

        /// <summary>
        /// Checks all target weights in the grid.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            // Acts only when ItemsSource is a List<UserTargetWeight>, as set by
            // UpdateTargetWeightgridSource; with no rows loaded the cast yields null and nothing
            // changes.
            var collectionTargetWeight = dgTargetWeight.ItemsSource as List<UserTargetWeight>;
            List<UserTargetWeight> selectedCollection = new List<UserTargetWeight>();
            UserTargetWeight collectionTargetWeightEntity = null;
            if (collectionTargetWeight != null)
            {
                foreach (var data in collectionTargetWeight)
                {
                    collectionTargetWeightEntity = new UserTargetWeight();
                    // The flag is set on the bound objects themselves, so the new list holds the
                    // same instances that the delete handler later filters by IsChecked.
                    data.IsChecked = true;
                    collectionTargetWeightEntity = data;
                    selectedCollection.Add(collectionTargetWeightEntity);
                }
                // Setting ItemsSource to null and then to a new list makes the DataGrid rebuild
                // its rows and show the changed check boxes.
                dgTargetWeight.ItemsSource = null;
                dgTargetWeight.ItemsSource = selectedCollection;

            }

        }

        /// <summary>
        /// Unchecks all target weights in the grid.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkSelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            // Mirrors chkSelectAll_Checked with IsChecked cleared and the same rebinding.
            var collectionTargetWeight = dgTargetWeight.ItemsSource as List<UserTargetWeight>;

            List<UserTargetWeight> selectedCollection = new List<UserTargetWeight>();
            UserTargetWeight collectionTargetWeightEntity = null;
            if (collectionTargetWeight != null)
            {
                foreach (var data in collectionTargetWeight)
                {
                    collectionTargetWeightEntity = new UserTargetWeight();
                    data.IsChecked = false;
                    collectionTargetWeightEntity = data;
                    selectedCollection.Add(collectionTargetWeightEntity);
                }
                dgTargetWeight.ItemsSource = null;
                dgTargetWeight.ItemsSource = selectedCollection;

            }
        }

        /// <summary>
        /// Changes the pointer coursor when mouse enter the trash icon.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imgDelete_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        /// <summary>
        /// Changes the pointer coursor to normal when mouse leaves.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imgDelete_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// On clicking the trash icon, shows confirmation message and deletes the data 
        /// if yes button clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imgDelete_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var collectionTargetWeight = dgTargetWeight.ItemsSource as List<UserTargetWeight>;

                if (collectionTargetWeight != null)
                {
                    // Each checked row becomes a new UserTargetWeight carrying only its
                    // TargetWeightId and an UpdatedSource built from the PC prefix, the release
                    // version, the current patient's device id and the row's own Source.
                    targetWeightsToDelete = collectionTargetWeight.Where(data => data.IsChecked == true)
                                                       .Select(data => new UserTargetWeight
                                                       {
                                                           TargetWeightId = data.TargetWeightId,
                                                           UpdatedSource = GeneralMethods.UpdateSource(Enums.SoftwarePrefix.PC.ToString(),
                                                           GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, data.Source)
                                                       }).ToList();

                    // With zero checked rows the handler shows a warning and starts no delete.
                    if (targetWeightsToDelete.Count < 1)
                    {
                        App.ShowWarningMsg(Application.Current.Resources["SelectTargetWeightWarning"].ToString());
                    }
                    else
                    {
                        bool choice = App.ShowYesNoMsg(Application.Current.Resources["ConfirmTargetWeightDelete"].ToString(), "");
                        if (choice)
                        {
                            // The indicator stays visible until the delete completion handler
                            // hides it.
                            App.ShowHideBusyIndicator(true);
                            deleteTargetWeightWorker.RunWorkerAsync();
                        }
                    }
                }
                else
                {
                    // ItemsSource is null when the last load found no rows.
                    App.ShowWarningMsg(Application.Current.Resources["NoTargetWeightFoundToDelete"].ToString());
                }
                // Restores the arrow cursor set by imgDelete_MouseEnter once the click has been
                // handled.
                this.Cursor = Cursors.Arrow;
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// On clicking opens the add target weight page.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imgAdd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The add dialog gets a fresh entity marked IsAddMode; the grid reloads only when the
            // dialog raises OnInsert, not when it simply closes.
            addTargetWeight = new chAddEditTargetWeight();
            addTargetWeight.targetWeight = new UserTargetWeight();
            addTargetWeight.targetWeight.IsAddMode = true;
            addTargetWeight.OnInsert += new RoutedEventHandler(addTargetWeight_OnInsert);
            addTargetWeight.ShowDialog();
        }

        /// <summary>
        /// Updates the grid with newly added target weight.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void addTargetWeight_OnInsert(object sender, RoutedEventArgs e)
        {
            SearchTargetWeight();
            IsListUpdated = true;
        }

        /// <summary>
        /// When double-clicking on a datagrid row, opens add/edit target weight window and loads with selected
        /// target weight data.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgDataArea_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Uses the row captured by SelectionChanged; a double-click with nothing selected does
            // nothing.
            if (targetWeight != null)
            {
                editData = new chAddEditTargetWeight();
                // The selected grid object itself goes to the dialog with IsAddMode false, and the
                // grid reloads after ShowDialog returns, whatever the outcome.
                targetWeight.IsAddMode = false;
                editData.targetWeight = targetWeight;
                editData.ShowDialog();
                SearchTargetWeight();
            }
        }

        /// <summary>
        /// Assigns the selected row in datagrid to the selected target weight.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgTargetWeight_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The "as" cast gives null when the selection is cleared, which disables editing
                // by double-click.
                targetWeight = dgTargetWeight.SelectedItem as UserTargetWeight;
                GeneralDeclaration.isGridSelectionChange = true;
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// Executes a bakcround process to fill the grid with data.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void fillTargetWeightWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // ToShortDateString in GetTargetWeightValues formats with this thread's culture,
                // so the startup culture is set on the worker thread first.
                Thread.CurrentThread.CurrentCulture = GeneralDeclaration.startupCultureInfo;
                e.Result = GetTargetWeightValues();
            }
            catch (Exception ex)
            {
                // A caught exception leaves e.Result null, so the grid then shows its empty state.
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// Updates the grid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void fillTargetWeightWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Queues UpdateTargetWeightgridSource on the window's dispatcher with the loaded
                // list, which is null when nothing was found or loading failed.
                this.Dispatcher.BeginInvoke(new Action<List<UserTargetWeight>>(UpdateTargetWeightgridSource), e.Result);
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// Iniate search process and performs busyindicator related operations.
        /// </summary>
        public void SearchTargetWeight()
        {
            // A search requested while the busy indicator is showing is ignored.
            if (!App.busyIndicator.IsBusy)
            {
                App.busyIndicator.BusyContent = Application.Current.Resources["BusyIndicator_Loading"];
                App.ShowHideBusyIndicator(true);
                // Add and delete stay disabled until UpdateTargetWeightgridSource re-enables them.
                imgAdd.IsEnabled = false;
                imgDelete.IsEnabled = false;
                fillTargetWeightWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Returns target weight data.
        /// </summary>
        /// <returns></returns>
        public List<UserTargetWeight> GetTargetWeightValues()
        {
            // When called from the fill worker this runs off the UI thread and touches only the
            // entities, not controls.
            List<UserTargetWeight> ltargetWeights = new List<UserTargetWeight>();
            ScaleMeasurementService targetWeightService = new ScaleMeasurementService();
            ltargetWeights = targetWeightService.GetUsertargetWeightByPatientId(GeneralDeclaration.currentSelectedPatientId);
            if (ltargetWeights != null && ltargetWeights.Count > 0)
            {
                int noOfDays;
                foreach (UserTargetWeight tw in ltargetWeights)
                {
                    tw.TargetStartDateString = tw.TargetStartDate.ToShortDateString();
                    tw.TargetDateString = tw.TargetDate.ToShortDateString();
                    tw.CreatedDateString = tw.CreatedDate == null ? string.Empty : tw.CreatedDate.Value.ToShortDateString();
                    // The count includes both the start and the target date: dates 14 days apart
                    // give 15, shown as Weeks 2 and Days 1.
                    noOfDays = tw.TargetDate.Date.Subtract(tw.TargetStartDate.Date).Days + 1; //+1 becuse noyt inlcuding todays
                    tw.Weeks = noOfDays / 7;
                    tw.Days = noOfDays % 7;
                    // Average daily change, converted to grams (kg × 1000) and ounces (lb × 16):
                    // 80 kg current and 77 kg target over 15 days give 3 × 1000 / 15 = 200 g per
                    // day; a target above the current weight gives a negative value.
                    tw.AverageWeightKg = (tw.CurrentWeightKg - tw.TargetWeightKg) * 1000 / noOfDays;
                    tw.AverageWeightPound = (tw.CurrentWeightPound - tw.TargetWeightPound) * 16 / noOfDays;

                    // Weights are shown with one decimal and the average with two, formatted with
                    // the application culture rather than the thread culture.
                    if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))
                    {
                        tw.CurrentWeightDisplayString = tw.CurrentWeightPound.ToString("N1", GeneralDeclaration.CurrentAppCultureInfo);
                        tw.TargetWeightDisplayString = tw.TargetWeightPound.ToString("N1", GeneralDeclaration.CurrentAppCultureInfo);
                        tw.AverageWeightDisplayString = tw.AverageWeightPound.ToString("N2", GeneralDeclaration.CurrentAppCultureInfo);
                    }
                    else
                    {
                        tw.CurrentWeightDisplayString = tw.CurrentWeightKg.ToString("N1", GeneralDeclaration.CurrentAppCultureInfo);
                        tw.TargetWeightDisplayString = tw.TargetWeightKg.ToString("N1", GeneralDeclaration.CurrentAppCultureInfo);
                        tw.AverageWeightDisplayString = tw.AverageWeightKg.ToString("N2", GeneralDeclaration.CurrentAppCultureInfo);
                    }
                    // Every loaded row starts unchecked, so any reload clears the delete
                    // selection.
                    tw.IsChecked = false;

                }
                // The method returns null, not an empty list, when the service returns null or no
                // rows.
                return ltargetWeights;
            }
            else
                return null;
        }

        /// <summary>
        /// Updates Grid with target weight data.
        /// </summary>
        /// <param name="targetWeights"></param>
        public void UpdateTargetWeightgridSource(List<UserTargetWeight> targetWeights)
        {
            // The old source is cleared first, so the grid never keeps showing stale rows.
            dgTargetWeight.ItemsSource = null;
            // Null and empty results both hide the grid and show the no-data message with the
            // count set to "0".
            if (targetWeights != null && targetWeights.Count > 0)
            {
                dgTargetWeight.Visibility = Visibility.Visible;
                txtblkCount.Visibility = Visibility.Visible;
                txtblkTargetWeightCount.Visibility = Visibility.Visible;
                lblMsg.Visibility = Visibility.Hidden;
                dgTargetWeight.ItemsSource = targetWeights;
                txtblkCount.Text = targetWeights.Count.ToString();
            }
            else
            {
                dgTargetWeight.Visibility = Visibility.Hidden;
                txtblkCount.Visibility = Visibility.Hidden;
                txtblkTargetWeightCount.Visibility = Visibility.Hidden;
                lblMsg.Visibility = Visibility.Visible;
                txtblkCount.Text = "0";
            }

            // Whatever the result, the indicator is hidden and the icons re-enabled, which ends
            // the cycle that SearchTargetWeight began.
            App.ShowHideBusyIndicator(false);
            imgAdd.IsEnabled = true;
            imgDelete.IsEnabled = true;
        }
    }
}
