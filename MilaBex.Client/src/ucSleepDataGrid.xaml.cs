/*
 * Shows a patient's sleep measurements in a data grid with row checkboxes, a select-all checkbox,
 * a double-click editor and a sort that is kept across reloads. UpdateGridSource is where new data
 * comes in, and it behaves differently depending on gridOwner. On the data tab it switches
 * controls on the owning SleepData page and reapplies the remembered sort. In data-transfer mode
 * it only rebinds the grid. The edit dialog reports back either through OnUpdate, which reloads
 * the page, or through OnMemoryUpdate, which patches the in-memory row. Both gridOwner and
 * SleepData must be set before the control loads or receives data.
 */
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace MilaBex.Client
{
    public partial class ucSleepDataGrid : UserControl
    {
        #region Variables

        /// <summary>
        /// Set on every selection change and read by the double-click handler. A null value means
        /// nothing is selected, and the user gets a validation message instead of the editor.
        /// </summary>
        private SleepMaster currentSelectedMeasurement = null;
        /// <summary>
        /// Becomes true only after an in-memory edit in editData_OnMemoryUpdate. Nothing in this
        /// class resets it.
        /// </summary>
        public bool IsAnyRecordModified = false;
        /// <summary>
        /// Raised by InnerCheckBox_UnChecked just before it unchecks select-all.
        /// chkSelectAll_Unchecked then clears only this flag and leaves the other rows checked.
        /// </summary>
        public bool SingleRecordUnselected = false;
        private chSleepEditData editData = null;
        public ucSleepData SleepData = null;
        public GridOwner gridOwner;
        /// <summary>
        /// The sort direction, column name and column index are captured in dgDataArea_Sorting.
        /// UpdateGridSource reapplies them each time it rebinds ItemsSource.
        /// </summary>
        private ListSortDirection sortDirection = ListSortDirection.Ascending;
        /// <summary>
        /// While this is empty, no column has been sorted yet and UpdateGridSource adds no sort.
        /// </summary>
        private string sortColumnName = string.Empty;
        public int sortColumnIndex = 0;
        public List<SleepMaster> gridSource;

        #endregion Variables

        #region Constructor

        public ucSleepDataGrid()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(ucSleepDataGrid_Loaded);
        }

        #endregion Constructor

        #region Events

        //While changing the patient check GridOwner type, Case : Data Transfer

        private void ucSleepDataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // gridOwner is read when the control loads, so it must be assigned before the control
            // is shown. In transfer mode the checkbox column and select-all are hidden, and the
            // count label text comes from application resources.
            if (gridOwner == GridOwner.DataTransfer)
            {
                chkCol.Visibility = Visibility.Hidden;
                txtblkDataCount.Text = System.Windows.Application.Current.Resources["Analysis_TB_DataCountForDataTransfer"].ToString();
                chkSelectAll.Visibility = Visibility.Hidden;
            }
        }

        #region Button Events

        private void dgDataArea_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The 'as' cast yields null when there is no selection. The shared grid-selection
                // flag is set on every change here.
                currentSelectedMeasurement = dgDataArea.SelectedItem as SleepMaster;
                //check selection change
                GeneralDeclaration.isGridSelectionChange = true;
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// To check all datas
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            // Nothing happens unless ItemsSource is a List<SleepMaster>. Items.Refresh redraws the
            // rows so their checkboxes show the new CheckAll values.
            List<SleepMaster> list = dgDataArea.ItemsSource as List<SleepMaster>;

            if (list != null)
            {
                foreach (SleepMaster measureItem in list)
                {
                    measureItem.CheckAll = true;
                }

                dgDataArea.Items.Refresh();
            }
        }

        /// <summary>
        /// To check un selected datas
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkSelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            // When a single row was unchecked, select-all is cleared only to show that not every
            // row is checked. The other rows keep their state and the flag is reset for the next
            // change.
            if (!SingleRecordUnselected)
            {
                List<SleepMaster> list = dgDataArea.ItemsSource as List<SleepMaster>;

                if (list != null)
                {
                    foreach (SleepMaster measureItem in list)
                    {
                        measureItem.CheckAll = false;
                    }

                    dgDataArea.Items.Refresh();
                }
            }
            else
            {
                //to change record level selection in grid level select all checkbox when a single record selection is changed by user.
                SingleRecordUnselected = false;
            }
        }

        /// <summary>
        /// To open a record to update
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgDataArea_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (currentSelectedMeasurement != null)
                {
                    // A new dialog is created and wired on each double-click. It is kept in a
                    // field because editData_OnMemoryUpdate later reads editData.measurement.
                    editData = new chSleepEditData();
                    editData.measure = currentSelectedMeasurement;
                    editData.measure.IsAddMode = false;
                    editData.OnUpdate += editAnalysis_OnUpdate;
                    editData.OnMemoryUpdate += editData_OnMemoryUpdate;

                    // In transfer mode the dialog receives the row's pending medications and runs
                    // in "MemoryUpdate" mode, which reports back through OnMemoryUpdate.
                    if (gridOwner == GridOwner.DataTransfer)
                    {
                        editData.memoryUpdatedMedications = currentSelectedMeasurement.MeasurementMedicationRefToInsert;
                        editData.operationMode = "MemoryUpdate";
                    }
                    // ShowDialog blocks until the editor closes. Its events fire back into this
                    // control.
                    editData.ShowDialog();
                }
                else
                    App.ShowOkMsg(System.Windows.Application.Current.Resources["UpdateValidation"].ToString());
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        #endregion Button Events

        /// <summary>
        /// Loading row
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgDataArea_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Rows dated after the current time are tinted AliceBlue. The explicit transparent
            // branch makes sure a reused row does not keep an earlier tint.
            SleepMaster objMeasurement = (e.Row.DataContext as SleepMaster);
            if (objMeasurement.Date > DateTime.Now)
            {
                e.Row.Background = new SolidColorBrush(Colors.AliceBlue);
            }
            else
            {
                e.Row.Background = new SolidColorBrush(Colors.Transparent);
            }
        }

        #endregion Events

        #region CheckAll Events

        /// <summary>
        /// For inner checkbox check
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InnerCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Select-all is only ever turned on here, and only when every row's CheckAll is now
            // true.
            if (chkSelectAll.IsChecked != true)
                chkSelectAll.IsChecked = isAllDataSelected();
        }

        /// <summary>
        /// For inner checkbox unchecked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InnerCheckBox_UnChecked(object sender, RoutedEventArgs e)
        {
            // The flag is raised before unchecking select-all, so its Unchecked handler does not
            // clear every other row.
            if (chkSelectAll.IsChecked == true)
            {
                SingleRecordUnselected = true;
                chkSelectAll.IsChecked = false;
            }
        }

        /// <summary>
        /// Sorting fires before the grid applies the sort, so the column still holds its old
        /// direction and the stored one is its opposite. For example, a column sorted Ascending is
        /// stored as Descending, and an unsorted column is stored as Ascending.
        /// </summary>
        private void dgDataArea_Sorting(object sender, DataGridSortingEventArgs e)
        {
            if (e.Column.SortDirection.HasValue)
            {

                sortDirection = (ListSortDirection)e.Column.SortDirection;
                if (sortDirection.Equals(ListSortDirection.Ascending))
                    sortDirection = ListSortDirection.Descending;
                else
                    sortDirection = ListSortDirection.Ascending;
            }
            else
                sortDirection = ListSortDirection.Ascending;

            sortColumnName = e.Column.SortMemberPath;
            sortColumnIndex = e.Column.DisplayIndex;
        }

        #endregion CheckAll Events
        #region Methods

        private void editData_OnMemoryUpdate(object sender, RoutedEventArgs e)
        {
            //Grid Update when updating cache table
            List<SleepMaster> list = new List<SleepMaster>();
            list = dgDataArea.ItemsSource as List<SleepMaster>;

            // The edited row is matched by tempMeasurementID against the dialog's measurement, and
            // its edited fields are copied back.
            SleepMaster objMeasurement = list.Where(m => m.tempMeasurementID == editData.measurement.tempMeasurementID).FirstOrDefault();
            objMeasurement.Date = editData.measurement.Date;
            objMeasurement.TotalSleep = editData.measurement.TotalSleep;
            objMeasurement.GoalSleep = editData.measurement.GoalSleep;
            objMeasurement.DeepSleep = editData.measurement.DeepSleep;
            objMeasurement.LightSleep = editData.measurement.LightSleep;
            objMeasurement.Awake = editData.measurement.Awake;
            objMeasurement.Comment = editData.measurement.Comment;
            objMeasurement.IsUpdatedManually = editData.measurement.IsUpdatedManually;
            objMeasurement.MeasurementMedicationRefToInsert = editData.measurement.MeasurementMedicationRefToInsert;

            // When medications are attached, the comment becomes the edited comment, then " / ",
            // then the medication names joined with "; ". For example, "Slept late" with
            // medications A and B gives "Slept late / A; B". Without a comment it is just "A; B".
            if (editData.measurement.MeasurementMedicationRefToInsert != null && editData.measurement.MeasurementMedicationRefToInsert.Any())
            {
                List<String> listMedications = editData.measurement.MeasurementMedicationRefToInsert.Select(t => t.MedicationName).ToList();
                string commentMedications = string.Empty;

                if (listMedications != null && listMedications.Any())
                {
                    foreach (var medication in listMedications)
                    {
                        if (!string.IsNullOrEmpty(commentMedications))
                            commentMedications += "; ";
                        commentMedications += medication;
                    }

                    if (!string.IsNullOrEmpty(objMeasurement.Comment))
                        commentMedications = objMeasurement.Comment +  " / " + commentMedications;
                }

                objMeasurement.Comment = commentMedications;
            }
            else
                objMeasurement.Comment = editData.measurement.Comment;

            // The modified list is rebound through UpdateGridSource, which also clears select-all.
            UpdateGridSource(list);
            IsAnyRecordModified = true;
        }

        private void editAnalysis_OnUpdate(object sender, RoutedEventArgs e)
        {
            // Only the data tab reloads from storage, using the global date range. Transfer mode
            // relies on the in-memory patch.
            if (gridOwner == GridOwner.DataTab)
            {
                // Reload Data and call Analysis Graph
                SleepData.FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
            }
        }

        public void UpdateGridSource(List<SleepMaster> measure)
        {
            // Select-all is cleared and the grid is unbound first. On the data tab with no
            // records, the grid stays unbound.
            chkSelectAll.IsChecked = false;
            dgDataArea.ItemsSource = null;

            if (gridOwner == GridOwner.DataTab)
            {
                // With no records, the count shows 0 and the owning page hides the grid, the count
                // labels and the add-medicine image, and shows its message label instead.
                if (measure == null || measure.Count == 0)
                {
                    txtblkCount.Text = "0";

                    SleepData.ucSleepDataGrid.Visibility = Visibility.Collapsed;
                    SleepData.txtblkDataCount.Visibility = Visibility.Collapsed;
                    SleepData.txtblkCount.Visibility = Visibility.Collapsed;
                    SleepData.imgAddMedicine.Visibility = Visibility.Collapsed;
                    SleepData.lblMsg.Visibility = Visibility.Visible;

                }
                else
                {
                    SleepData.ucSleepDataGrid.Visibility = Visibility.Visible;
                    SleepData.txtblkDataCount.Visibility = Visibility.Visible;
                    SleepData.txtblkCount.Visibility = Visibility.Visible;
                    SleepData.imgAddMedicine.Visibility = Visibility.Visible;
                    SleepData.lblMsg.Visibility = Visibility.Collapsed;

                    dgDataArea.ItemsSource = measure;
                    // Re-adds the sort captured in dgDataArea_Sorting and marks the same column's
                    // header arrow. For example, a column last clicked while Ascending is
                    // reapplied as Descending.
                    if (sortColumnName != "")
                    {
                        dgDataArea.Items.SortDescriptions.Add(new SortDescription(sortColumnName, sortDirection));
                        dgDataArea.Items.Refresh();
                        dgDataArea.Columns[sortColumnIndex].SortDirection = sortDirection;
                    }

                    // The count is written with a leading space, for example " 5".
                    txtblkCount.Text = " " + measure.Count;
                }

                // This check runs after the branches above and overrides their add-medicine
                // visibility. The image is visible only for patients whose UserLevel matches
                // Advanced, ignoring case, even when the list is empty.
                if (GeneralDeclaration.currentPatientDetails != null && GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    SleepData.imgAddMedicine.Visibility = Visibility.Visible;
                }
                else
                {
                    SleepData.imgAddMedicine.Visibility = Visibility.Collapsed;
                }

                // The busy indicator is hidden only on the data-tab path.
                App.ShowHideBusyIndicator(false);
            }
            else if (gridOwner == GridOwner.DataTransfer)//from transfer data to server screen
            {
                try
                {
                    if (measure.Count == 1)
                    {
                        measure[0].Comment = measure[0].Comment;
                    }

                    if (dgDataArea.ItemsSource == null)
                    {
                        dgDataArea.ItemsSource = measure;
                    }
                    else
                    {
                        ICollectionView cv = CollectionViewSource.GetDefaultView(dgDataArea.ItemsSource);
                        using (cv.DeferRefresh())
                        {
                            dgDataArea.ItemsSource = measure;
                        }
                    }
                }
                catch (Exception) { }
            }
        }

        //get filtered data

        public List<SleepMaster> GetFilteredData(DateTime? fromDate, DateTime? toDate)
        {
            // A null date passes through Convert.ToDateTime as DateTime.MinValue. The patient
            // comes from the global current selection.
            List<SleepMaster> list = new List<SleepMaster>();
            MilaBex.Service.SleepMeasurementsService objSvc = new Service.SleepMeasurementsService();
            list = objSvc.SelectMeasurementsByPatientIdWithDateRange(GeneralDeclaration.currentSelectedPatientId, Convert.ToDateTime(fromDate), Convert.ToDateTime(toDate));

            // An empty result is returned as null rather than as an empty list.
            if (list != null && list.Count > 0)
                return list;
            else
                return null;
        }

        //To check whether the data added checkbox is chked or not.

        public bool isAllDataSelected()
        {
            // Returns true when no row has CheckAll false, which includes an empty list.
            return ((List<SleepMaster>)dgDataArea.ItemsSource).Where(t => t.CheckAll == false).Select(t => t.SleepMasterId).ToList().Count > 0 ? false : true;
        }

        #endregion Methods
    }
}
