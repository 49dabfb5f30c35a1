/*
 * A WPF user control lists pulse oximeter measurements in a DataGrid with a check box on each row,
 * a select-all header check box, editing by double-click in a child window, and a sort order that
 * survives rebinding. The gridOwner value splits the behaviour. In DataTab mode, edits reload data
 * through the parent pulseOximeterData panel, and the control switches that panel's widgets
 * between grid and message. In DataTransfer mode, the check column is hidden and edits are copied
 * into the bound rows in memory. Selection, the header/row check-box flag and the captured sort
 * settings are held in fields that several handlers share.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using MilaBex.Service;
using System.ComponentModel;
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using System.Windows.Media;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucPulseOximeterDataGrid.xaml
    /// </summary>
    public partial class ucPulseOximeterDataGrid : UserControl
    {
        #region Declarations and Initialization Methods

        /// <summary>
        /// Set by the selection handler and read on double-click; a null value there shows the
        /// validation message instead of opening the editor.
        /// </summary>
        private PulseOximeter currentSelectedMeasurement;
        /// <summary>
        /// Kept in a field because editData_OnMemoryUpdate reads the edited values from it after
        /// the dialog raises its event.
        /// </summary>
        private chPulseOximeterEditData editData;
        public ucPulseOximeterData pulseOximeterData;
        public GridOwner gridOwner;
        public List<PulseOximeter> gridSource;
        /// <summary>
        /// Set to true after an in-memory edit; nothing in this control resets it.
        /// </summary>
        public bool IsAnyRecordModified = false;
        /// <summary>
        /// Set by InnerCheckBox_UnChecked just before it unchecks the header, so
        /// chkSelectAll_Unchecked leaves the other rows checked; that handler resets it.
        /// </summary>
        public bool SingleRecordUnselected = false;
        /// <summary>
        /// Holds the direction the column will have after the click, as worked out in
        /// dgDataArea_Sorting; an empty sortColumnName means no sort is reapplied on rebind.
        /// </summary>
        private ListSortDirection sortDirection = ListSortDirection.Ascending;
        private string sortColumnName = string.Empty;
        public int sortColumnIndex = 0;

        public ucPulseOximeterDataGrid()
        {
            InitializeComponent();
            // The owner check runs on Loaded rather than in the constructor, so it sees gridOwner
            // as it stands when the control is first shown.
            this.Loaded += new RoutedEventHandler(ucPulseOximeterDataGrid_Loaded);
        }

        void ucPulseOximeterDataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // A transfer grid has no row selection, so the check column and the header box are
            // hidden, and the count label takes its wording from application resources.
            if (gridOwner == GridOwner.DataTransfer)
            {
                chkCol.Visibility = Visibility.Collapsed;
                txtblkDataCount.Text = Application.Current.Resources["Analysis_TB_DataCountForDataTransfer"].ToString();
                chkSelectAll.Visibility = Visibility.Collapsed;
            }
        }

        #endregion Declarations and Initialization Methods

        #region Events

        /// <summary>
        /// Event fires on Datagrid selected index changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgDataArea_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The 'as' cast gives null when the selection is cleared, which the double-click
                // handler treats as no selection.
                currentSelectedMeasurement = dgDataArea.SelectedItem as PulseOximeter;
                GeneralDeclaration.isGridSelectionChange = true;
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }

        }

        /// <summary>
        /// Event fires when main header checkbox check
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            // The local variable shadows the gridSource field and reads the list that is actually
            // bound; if ItemsSource is not a List<PulseOximeter>, nothing happens.
            List<PulseOximeter> gridSource = dgDataArea.ItemsSource as List<PulseOximeter>;

            if (gridSource != null)
            {
                foreach (PulseOximeter row in gridSource)
                {
                    row.CheckAll = true;
                }
                // Refresh re-reads every row so the row check boxes show the new CheckAll values.
                dgDataArea.Items.Refresh();
            }
        }

        /// <summary>
        /// Event fires when main header checkbox uncheck
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkSelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            // When a single row's uncheck caused this event, only the header is cleared and every
            // other row keeps its CheckAll value.
            if (!SingleRecordUnselected)
            {
                List<PulseOximeter> gridSource = dgDataArea.ItemsSource as List<PulseOximeter>;

                if (gridSource != null)
                {
                    foreach (PulseOximeter row in gridSource)
                    {
                        row.CheckAll = false;
                    }
                    dgDataArea.Items.Refresh();
                }
            }
            else
            {
                SingleRecordUnselected = false;
            }
        }

        /// <summary>
        /// Event fires on update click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgDataArea_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (currentSelectedMeasurement != null)
                {
                    editData = new chPulseOximeterEditData();
                    editData.measure = currentSelectedMeasurement;
                    // The editor receives the same object the grid row shows, so setting IsAddMode
                    // here also changes the bound row.
                    editData.measure.IsAddMode = false;
                    editData.OnUpdate += editAnalysis_OnUpdate;
                    editData.OnMemoryUpdate += editData_OnMemoryUpdate;
                    // Transfer rows are not yet stored, so their pending medication links go to
                    // the editor and "MemoryUpdate" mode makes it report through OnMemoryUpdate.
                    if (gridOwner == GridOwner.DataTransfer)
                    {
                        editData.memoryUpdatedMedications = currentSelectedMeasurement.MeasurementMedicationRefToInsert;
                        editData.operationMode = "MemoryUpdate";
                    }
                    // ShowDialog blocks until the editor closes; the OnUpdate or OnMemoryUpdate
                    // handlers run while it is open.
                    editData.ShowDialog();
                }
                else
                    App.ShowOkMsg(Application.Current.Resources["UpdateValidation"].ToString());

            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// Event fires on row loading
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgDataArea_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Rows dated later than now are tinted AliceBlue. The other branch also sets the
            // background, because a row container can be reused for another item and an old tint
            // must be cleared.
            PulseOximeter p = e.Row.DataContext as PulseOximeter;
            if(p.StartDate > DateTime.Now)
            {
                e.Row.Background = new SolidColorBrush(Colors.AliceBlue);
            }
            else
            {
                e.Row.Background = new SolidColorBrush(Colors.Transparent);
            }
        }

        /// <summary>
        /// Event fires when any child checkbox is check
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InnerCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // The header is only rechecked once no row is left unchecked; setting it to true
            // raises chkSelectAll_Checked, which sets CheckAll on every row.
            if (!chkSelectAll.IsChecked.Value)
                chkSelectAll.IsChecked = isAllDataSelected();
        }

        /// <summary>
        /// Event fires when any child checkbox is uncheck
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InnerCheckBox_UnChecked(object sender, RoutedEventArgs e)
        {
            // The flag is raised before the header is unchecked, so the resulting
            // chkSelectAll_Unchecked call clears only the header and not every row.
            if (chkSelectAll.IsChecked.Value)
            {
                SingleRecordUnselected = true;
                chkSelectAll.IsChecked = false;
            }
        }

        /// <summary>
        /// Event fires on sorting
        /// To maintain the sort order after adding the row
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgDataArea_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // Sorting fires before the column's direction flips, so the stored direction is the
            // opposite of the current one. For example, an Ascending column clicked again is
            // stored as Descending, and an unsorted column starts Ascending.
            if (e.Column.SortDirection.HasValue)
            {
                sortDirection = e.Column.SortDirection.Value;
                if (sortDirection.Equals(ListSortDirection.Ascending))
                    sortDirection = ListSortDirection.Descending;
                else
                    sortDirection = ListSortDirection.Ascending;
            }
            else
                sortDirection = ListSortDirection.Ascending;

            sortColumnName = e.Column.SortMemberPath;
            // DisplayIndex is stored so UpdateGridSource can put the sort arrow back on that
            // column.
            sortColumnIndex = e.Column.DisplayIndex;
        }
        #endregion Events

        #region Grid update method

        /// <summary>
        /// Event called by child window to update back datagrid onl
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void editData_OnMemoryUpdate(object sender, RoutedEventArgs e)
        {
            List<PulseOximeter> gridSource = new List<PulseOximeter>();
            gridSource = (dgDataArea.ItemsSource) as List<PulseOximeter>;
            // The edited row is matched on tempMeasurementID, because transfer rows are identified
            // that way before they are saved; the first match is updated in place.
            PulseOximeter item = gridSource.Where(m => m.tempMeasurementID == editData.measurement.tempMeasurementID).FirstOrDefault();
            item.StartDate = editData.measurement.StartDate;
            item.StartTime = editData.measurement.StartTime;
            item.EndTime = editData.measurement.EndTime;
            item.SPO2MinVal = editData.measurement.SPO2MinVal;
            item.SPO2MaxVal = editData.measurement.SPO2MaxVal;
            item.SPO2AvgVal = editData.measurement.SPO2AvgVal;
            item.PulseAvgVal = editData.measurement.PulseAvgVal;
            item.Comment = editData.measurement.Comment;
            item.IsUpdatedManually = editData.measurement.IsUpdatedManually;
            item.MeasurementMedicationRefToInsert = editData.measurement.MeasurementMedicationRefToInsert;

            // Medication names are joined with "; " and put after any existing comment with " / ".
            // Medications "A" and "B" with comment "x" give "x / A; B", and with no comment just
            // "A; B". With no medications the comment is kept as entered.
            if (editData.measurement.MeasurementMedicationRefToInsert != null && editData.measurement.MeasurementMedicationRefToInsert.Any())
            {
                // Names are taken in the order of the medication links; a null name adds nothing
                // but still triggers the "; " separator on the next name.
                var medications = editData.measurement.MeasurementMedicationRefToInsert.Select(t => t.MedicationName).ToList();
                string commentToSet = string.Empty;
                if (medications != null && medications.Any())
                {
                    foreach (var med in medications)
                    {
                        if (!string.IsNullOrEmpty(commentToSet))
                            commentToSet += "; ";

                        commentToSet += med;
                    }

                    if (!string.IsNullOrEmpty(item.Comment))
                        commentToSet = item.Comment + " / " + commentToSet;
                }
                item.Comment = commentToSet; //if original comment contains something that needs to be kept
            }
            else
                item.Comment = editData.measurement.Comment;

            // Rebinding the same list makes the grid show the copied values; the flag below marks
            // that unsaved changes exist.
            UpdateGridSource(gridSource);
            IsAnyRecordModified = true;

        }

        /// <summary>
        /// Event called by child window to update back datagrid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void editAnalysis_OnUpdate(object sender, RoutedEventArgs e)
        {
            // Only the data tab reloads from storage, using the globally held date range; transfer
            // edits arrive through OnMemoryUpdate instead.
            if (gridOwner == GridOwner.DataTab)
            {
                pulseOximeterData.FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
            }
        }

        /// <summary>
        /// Method to Update DataGrid without filter
        /// </summary>
        public void UpdateGridSource(List<PulseOximeter> measure)
        {
            // If the header was checked, this raises chkSelectAll_Unchecked while the old list is
            // still bound and clears CheckAll on its rows.
            chkSelectAll.IsChecked = false;
            // Clearing ItemsSource first forces a full rebind even when the same list instance is
            // passed back in.
            dgDataArea.ItemsSource = null;
            if (gridOwner == GridOwner.DataTab)
            {
                // A null or empty list hides the parent's grid, counts and add-medicine image and
                // shows its message label instead.
                if (measure == null || measure.Count == 0)
                {
                    txtblkCount.Text = "0";
                    pulseOximeterData.PulseOximeterDataGrid.Visibility = Visibility.Collapsed;
                    pulseOximeterData.txtblkDataCount.Visibility = Visibility.Collapsed;
                    pulseOximeterData.txtblkCount.Visibility = Visibility.Collapsed;
                    pulseOximeterData.imgAddMedicine.Visibility = Visibility.Collapsed;
                    pulseOximeterData.lblMsg.Visibility = Visibility.Visible;
                }
                else
                {

                    pulseOximeterData.PulseOximeterDataGrid.Visibility = Visibility.Visible;
                    pulseOximeterData.txtblkDataCount.Visibility = Visibility.Visible;
                    pulseOximeterData.txtblkCount.Visibility = Visibility.Visible;
                    pulseOximeterData.imgAddMedicine.Visibility = Visibility.Visible;
                    pulseOximeterData.lblMsg.Visibility = Visibility.Collapsed;

                    dgDataArea.ItemsSource = measure;
                    //to maintain sort accending\descending
                    if (sortColumnName != "")
                    {
                        // The sort captured in dgDataArea_Sorting is applied to the new view, and
                        // the column's SortDirection is set so its header arrow matches.
                        dgDataArea.Items.SortDescriptions.Add(new SortDescription(sortColumnName, sortDirection));
                        dgDataArea.Items.Refresh();
                        dgDataArea.Columns[sortColumnIndex].SortDirection = sortDirection;
                    }
                    // The count is shown with a leading space for spacing after the label.
                    txtblkCount.Text = " " + measure.Count;
                }

                // The user level decides the add-medicine image, overriding the visibility set
                // just above; the level string is compared case-insensitively with the enum name.
                if (GeneralDeclaration.currentPatientDetails != null && GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    pulseOximeterData.imgAddMedicine.Visibility = Visibility.Visible;
                }
                else
                {
                    pulseOximeterData.imgAddMedicine.Visibility = Visibility.Collapsed;
                }
                App.ShowHideBusyIndicator(false);
            }
            // when data modified from a child window it can cause concurrency issue.if updated  same time from another thread
            else if (gridOwner == GridOwner.DataTransfer)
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
                        // DeferRefresh holds back view refreshes until the using block ends, so
                        // the source swap produces a single refresh.
                        var view = System.Windows.Data.CollectionViewSource.GetDefaultView(dgDataArea.ItemsSource);

                        using (view.DeferRefresh())
                        {
                            dgDataArea.ItemsSource = measure;
                        }
                    }
                }
                catch (Exception)
                {
                    //used for ignore concurrency issue
                }
            }
        }

        /// <summary>
        /// Method to get the measurements of the current patient within a date range
        /// </summary>
        public List<PulseOximeter> GetFilteredData(DateTime? fromDate, DateTime? toDate)
        {
            List<PulseOximeter> measure = new List<PulseOximeter>();
            PulseOximeterService service = new PulseOximeterService();
            // Convert.ToDateTime turns a null bound into DateTime.MinValue, so a missing fromDate
            // leaves the lower end open.
            measure = service.SelectMeasurementsByPatientIdWithDateRange(GeneralDeclaration.currentSelectedPatientId, Convert.ToDateTime(fromDate), Convert.ToDateTime(toDate));

            // An empty result is returned as null, which UpdateGridSource handles the same way as
            // an empty list.
            if (measure != null && measure.Count > 0)
                return measure;
            else
                return null;
        }

        /// <summary>
        /// Checks whether all rows of the grid are selected
        /// </summary>
        public bool isAllDataSelected()
        {
            // Returns true when no row has CheckAll false, so an empty bound list also counts as
            // all selected.
            return ((dgDataArea.ItemsSource as List<PulseOximeter>).Where(t => !t.CheckAll).Select(t => t.POMeasurementId).ToList().Count > 0 ? false : true);

        }
        #endregion Grid update method

    }

  
}
