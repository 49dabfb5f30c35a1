/*
 * Backs a WPF data grid of pulse measurements that works in two modes chosen by gridOwner:
 * DataTab, where it shows rows loaded for the current patient and edits go through the edit dialog
 * with a reload, and DataTransfer, where edits are copied into the in-memory list.
 * UpdateGridSource is the single entry point that binds a list, toggles the parent ucPulseData
 * panels and reapplies the last sort recorded by dgDataArea_Sorting. Row checkboxes and the Select
 * All box keep each other consistent through the CheckAll flag and the SingleRecordUnselected
 * flag. Double-clicking opens chAddEditPulse, whose OnUpdate or OnMemoryUpdate event then
 * refreshes the grid.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using MilaBex.Service;
using System.Linq;

#endregion

namespace MilaBex.Client
{
    /// <summary>
    ///     Interaction logic for ucPulsedataGrid.xaml
    /// </summary>
    public partial class ucPulseDataGrid : UserControl
    {
        /// <summary>
        /// Set to true only after an in-memory edit in editData_OnMemoryUpdate, so a caller can
        /// tell whether the bound list differs from what it passed in.
        /// </summary>
        public bool IsAnyRecordModified = false;
        PulseMeasurements currentSelectedMeasurement;
        /// <summary>
        /// Holds the dialog opened last; editData_OnMemoryUpdate reads the edited values from this
        /// field, so it must still point to the dialog that raised the event.
        /// </summary>
        chAddEditPulse editData;

        ListSortDirection sortDirection = ListSortDirection.Ascending;
        string sortColumnName = string.Empty;
        /// <summary>
        /// DisplayIndex of the last sorted column, used by UpdateGridSource to index into Columns
        /// and set the sort arrow again after rebinding.
        /// </summary>
        public int sortColumnIndex = 0;

        /// <summary>
        /// Set by InnerCheckBox_UnChecked just before it clears Select All, telling
        /// chkSelectAll_Unchecked to leave the other rows checked; that handler then resets it to
        /// false.
        /// </summary>
        public bool SingleRecordUnselected = false;

        public ucPulseData pulseData;
        /// <summary>
        /// Must be assigned before the control loads, as the Loaded handler and UpdateGridSource
        /// branch on it; in DataTab mode pulseData must also be set, since both UpdateGridSource
        /// and editAnalysis_OnUpdate dereference it.
        /// </summary>
        public GridOwner gridOwner;
        public List<PulseMeasurements> gridSource;
        public ucPulseDataGrid()
        {
            InitializeComponent();
            Loaded += ucPulseDataGrid_Loaded;
            
        }

        

        private void ucPulseDataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // hide checkbox mode for Script / Editing page
            if (gridOwner == GridOwner.DataTransfer)
            {
                chkCol.Visibility = Visibility.Collapsed;
                txtblkDataCount.Text = Application.Current.Resources["Analysis_TB_DataCountForDataTransfer"].ToString();
                chkSelectAll.Visibility = Visibility.Collapsed;
            }

        }

        /// <summary>
        ///     Keep track of the record selected in the data grid control
        /// </summary>
        private void dgDataArea_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // A selection that is not a PulseMeasurements, or an empty selection, yields null,
                // which the double-click handler treats as nothing selected.
                currentSelectedMeasurement = dgDataArea.SelectedItem as PulseMeasurements;
                GeneralDeclaration.isGridSelectionChange = true;
            }
            #region Catch
            catch (Exception el)
            {
                GeneralMethods.HandleError(el);
            }
            #endregion
        }

        /// <summary>
        ///     For SELECT All / Unselect all the records
        /// </summary>
        private void chkSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            var analysisList = dgDataArea.ItemsSource as List<PulseMeasurements>;
            if (analysisList != null)
            {
                foreach (PulseMeasurements record in analysisList)
                {
                        // Sets the flag on every record in the bound list, not only the visible
                        // rows; Refresh then redraws the rows so their checkboxes show the new
                        // value.
                        record.CheckAll = true;
                }

                dgDataArea.Items.Refresh();
            }
        }

        private void chkSelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            // When a single row was unchecked, only the header box is cleared and every other row
            // keeps its check.
            if (!SingleRecordUnselected)
            {
                var analysisList = dgDataArea.ItemsSource as List<PulseMeasurements>;
                if (analysisList != null)
                {
                    foreach (PulseMeasurements record in analysisList)
                    {
                        record.CheckAll = false;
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
        ///     Open the selected record in the edit dialog
        /// </summary>
        private void dgDataArea_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (currentSelectedMeasurement != null)
                {
                    // The dialog receives the same object that sits in the grid list, so marking
                    // it as edit mode also changes the row's record.
                    editData = new chAddEditPulse {measure = currentSelectedMeasurement};
                    // indicate edit mode
                    editData.measure.IsAddMode = false;
                    editData.OnUpdate += editAnalysis_OnUpdate;
                    editData.OnMemoryUpdate += editData_OnMemoryUpdate;
                    // In transfer mode the dialog works on the record's pending medication list
                    // and is told to report back through OnMemoryUpdate instead of persisting.
                    if (gridOwner == GridOwner.DataTransfer)
                    {
                        editData.memoryUpdatedMedications = currentSelectedMeasurement.MeasurementMedicationRefToInsert;
                        editData.operationMode = "MemoryUpdate";
                    }
                    // ShowDialog blocks until the dialog closes, so the update handlers run while
                    // this call is still on the stack.
                    editData.ShowDialog();
                }
                else
                {
                    App.ShowOkMsg(
                        Application.Current.Resources["UpdateValidation"].ToString());
                }
            }
            #region Catch
            catch (Exception el)
            {
                GeneralMethods.HandleError(el);
            }
            #endregion
        }

        private void dgDataArea_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            var data = e.Row.DataContext as PulseMeasurements;
            // Rows dated after the current moment get a light blue background; every other row is
            // set to transparent explicitly so no colour set earlier on the same row object
            // remains.
            if (data.MeasurementDate > DateTime.Now)
            {
                e.Row.Background = new SolidColorBrush(Colors.AliceBlue);
            }
            else
            {
                e.Row.Background = new SolidColorBrush(Colors.Transparent);
            }
        }

        private void InnerCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Only recomputes when Select All is off: once every record has CheckAll true, the
            // header box becomes checked, which in turn runs chkSelectAll_Checked on the same
            // values.
            if (!chkSelectAll.IsChecked.Value)
                chkSelectAll.IsChecked = isAllDataSelected();
        }

        private void InnerCheckBox_UnChecked(object sender, RoutedEventArgs e)
        {
            if (chkSelectAll.IsChecked.Value)
            {
                SingleRecordUnselected = true;
                chkSelectAll.IsChecked = false;
            }
        }

        private void dgDataArea_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // if sorting for a new column is requested
            if (e.Column.SortDirection.HasValue)
            {
                // The event fires before the grid changes the column's arrow, so an existing
                // direction is flipped here to match what the grid will show; a column with no
                // direction yet starts ascending.
                sortDirection = e.Column.SortDirection.Value;
                     // toggle sorting direction
                if (sortDirection.Equals(ListSortDirection.Ascending))
                    sortDirection = ListSortDirection.Descending;
                else
                    sortDirection = ListSortDirection.Ascending;
            }
            else     // sorting direction will be set to ascending if sorting for a new column is done  
            {
                sortDirection = ListSortDirection.Ascending;
            }
            // keep track of latest sorting column and direction
            sortColumnName = e.Column.SortMemberPath;
            sortColumnIndex = e.Column.DisplayIndex;

        }

        void editData_OnMemoryUpdate(object sender, RoutedEventArgs e)
        {
            var measurement = new List<PulseMeasurements>();
            measurement = dgDataArea.ItemsSource as List<PulseMeasurements>;
            // The row to update is matched on tempMeasurementID, the identifier used for records
            // held only in memory, rather than on a database id.
            var updateRecord = measurement.Where(m => m.tempMeasurementID == editData.measurement.tempMeasurementID).FirstOrDefault();

            //Update Common Data
            updateRecord.MeasurementDate = editData.measurement.MeasurementDate;
            updateRecord.StartTime = editData.measurement.StartTime;
            updateRecord.EndTime = editData.measurement.EndTime;
            updateRecord.PulseMin = editData.measurement.PulseMin;
            updateRecord.PulseMax = editData.measurement.PulseMax;
            updateRecord.PulseAverage = editData.measurement.PulseAverage;
            updateRecord.RestingHeartRate = editData.measurement.RestingHeartRate;
            updateRecord.Type = editData.measurement.Type;            
            updateRecord.PulseRawData = editData.measurement.PulseRawData;
            updateRecord.Comment = editData.measurement.Comment;
            updateRecord.IsUpdatedManually = editData.measurement.IsUpdatedManually;
            updateRecord.MeasurementMedicationRefToInsert = editData.measurement.MeasurementMedicationRefToInsert;

            #region Medication

            // Builds the displayed comment from the dialog's medications. Example: comment "after
            // walk" with medications A and B gives "after walk / A; B"; with no comment it is just
            // "A; B".
            if (editData.measurement.MeasurementMedicationRefToInsert != null &&
                editData.measurement.MeasurementMedicationRefToInsert.Any())
            {
                var medicationList = editData.measurement.MeasurementMedicationRefToInsert.Select(t => t.MedicationName)
                    .ToList();
                string formattedMedication = string.Empty;
                if (medicationList != null && medicationList.Any())
                {
                    foreach (var medication in medicationList)
                    {
                        if (!string.IsNullOrEmpty(formattedMedication))
                            formattedMedication += "; ";

                        formattedMedication += medication;
                    }

                    // updateRecord.Comment already holds the dialog's comment from the copy above,
                    // so this prefixes the user's text to the medication names.
                    if (!string.IsNullOrEmpty(updateRecord.Comment))
                        formattedMedication = updateRecord.Comment + " / " +
                                              formattedMedication;
                }

                updateRecord.Comment = formattedMedication;
            }
            else
            {
                updateRecord.Comment = editData.measurement.Comment;
            }

            #endregion

            // Rebinding the same list forces the grid to show the changed values and clears Select
            // All.
            UpdateGridSource(measurement);
            this.IsAnyRecordModified = true;
        }

        void editAnalysis_OnUpdate(object sender, RoutedEventArgs e)
        {
            if (this.gridOwner == GridOwner.DataTab)
            {
                // In the data tab an edit is saved by the dialog, so the whole list is reloaded
                // for the stored date range instead of patched in place.
                pulseData.FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
            }            
        }

        /// <summary>
        ///     Update grid source
        /// </summary>
        /// <param name="measure">Measurement objects</param>
        public void UpdateGridSource(List<PulseMeasurements> measure)
        {
            chkSelectAll.IsChecked = false;
            // Clearing ItemsSource first detaches the old list so the new binding, and any sort
            // added below, start from a fresh view.
            dgDataArea.ItemsSource = null;
            if (this.gridOwner == GridOwner.DataTab)
            {
                if (measure == null || measure.Count == 0)
                {
                    // An empty or null list hides the grid, counters and add-medicine icon on the
                    // parent panel and shows the message label instead.
                    txtblkCount.Text = "0";
                    pulseData.PulseDataGrid.Visibility = Visibility.Collapsed;
                    pulseData.txtblkDataCount.Visibility = Visibility.Collapsed;
                    pulseData.txtblkCount.Visibility = Visibility.Collapsed;
                    pulseData.imgAddMedicine.Visibility = Visibility.Collapsed;
                    pulseData.lblMsg.Visibility = Visibility.Visible;
                }
                else
                {
                    pulseData.PulseDataGrid.Visibility = Visibility.Visible;
                    pulseData.txtblkDataCount.Visibility = Visibility.Visible;
                    pulseData.txtblkCount.Visibility = Visibility.Visible;
                    pulseData.imgAddMedicine.Visibility = Visibility.Visible;
                    pulseData.lblMsg.Visibility = Visibility.Collapsed;
                    dgDataArea.ItemsSource = measure;
                    if (sortColumnName != "")
                    {
                        // Reapplies the sort recorded by dgDataArea_Sorting, since a new
                        // ItemsSource starts unsorted, then sets the column arrow so the header
                        // matches.
                        dgDataArea.Items.SortDescriptions.Add(new SortDescription(sortColumnName, sortDirection));
                        dgDataArea.Items.Refresh();
                        dgDataArea.Columns[sortColumnIndex].SortDirection = sortDirection;
                    }
                    // The count is shown with a leading space, e.g. 12 records give " 12".
                    txtblkCount.Text = " " + measure.Count;
                }

                // Overrides the icon visibility set above: the add-medicine icon is shown only
                // when the current patient's user level equals Advanced, ignoring case, whatever
                // the list size.
                if (GeneralDeclaration.currentPatientDetails != null &&
                 GeneralDeclaration.currentPatientDetails.UserLevel.Equals(
                     UserLevel.Advanced.ToString(),
                     StringComparison.InvariantCultureIgnoreCase))
                {
                    pulseData.imgAddMedicine.Visibility = Visibility.Visible;
                }
                else
                {
                    pulseData.imgAddMedicine.Visibility = Visibility.Collapsed;
                }

       

                // Hides the busy indicator only in the data tab branch.
                App.ShowHideBusyIndicator(false);
            }
            else if (this.gridOwner == GridOwner.DataTransfer)
            {
                try
                {
                    if(measure.Count==1)
                    {
                        measure[0].Comment = measure[0].Comment;
                    }
                    if (dgDataArea.ItemsSource == null)
                    {
                        dgDataArea.ItemsSource = measure;
                    }
                    else
                    {
                        ICollectionView view = CollectionViewSource.GetDefaultView(dgDataArea.ItemsSource);
                        // DeferRefresh batches view updates until the using block ends, so
                        // rebinding causes one refresh.
                        using (view.DeferRefresh())
                        {
                            dgDataArea.ItemsSource = measure;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
          

        }

        public List<PulseMeasurements> GetFilteredData(DateTime? fromDate, DateTime? toDate)
        {
            var measureData = new List<PulseMeasurements>();
            var service = new PulseService();
            // Convert.ToDateTime on a null nullable date gives DateTime.MinValue, so a missing
            // bound becomes the earliest possible date.
            measureData = service.SelectMeasurementsByPatientIdWithDateRange(
                            GeneralDeclaration.currentSelectedPatientId, Convert.ToDateTime(fromDate),
                                         Convert.ToDateTime(toDate));

            // Returns null instead of an empty list when nothing is found, which UpdateGridSource
            // handles as the empty case.
            if (measureData != null && measureData.Count > 0)
                return measureData;

            return null;
        }

        /// <summary>
        ///     Check to indicate user if any record isn't selected
        ///     it will uncheck Select All checkbox
        /// </summary>
        public bool isAllDataSelected()
        {
            // Returns false as soon as one record has CheckAll false and true otherwise, so an
            // empty list counts as all selected.
            return ((dgDataArea.ItemsSource as List<PulseMeasurements>).Where(t => t.CheckAll == false).Select(t => t.PulseMeasurementID).ToList().Count) > 0
                ? (false)
                : (true);
        }

    }
}
