/*
 * Shows a patient's blood-pressure measurements in a WPF DataGrid for one of two owners, chosen by
 * gridOwner. On the data tab it toggles controls on the parent ucBPData panel and reloads through
 * BPData.FillData after an edit. For data transfer it edits records held only in memory and hides
 * the selection checkboxes. A double-click opens chBPEditData on the row recorded by
 * SelectionChanged, and the dialog's update events bring the grid back through UpdateGridSource.
 * The header checkbox and the row checkboxes stay in step through each row's CheckAll flag and the
 * SingleRecordUnselected field.
 */
using MilaBex.Client.HelperClasses;
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using MilaBex.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucBPDataGrid.xaml
    /// </summary>
    public partial class ucBPDataGrid : UserControl
    {
        #region "Variable Declaration"

        /// <summary>
        /// Row last reported by SelectionChanged; it is null until a row is selected, and the
        /// double-click handler refuses to edit while it is null.
        /// </summary>
        private Measurements currentSelectedMeasurement;     

        /// <summary>
        /// Edit dialog from the latest double-click, kept so editData_OnMemoryUpdate can read the
        /// edited values back from it.
        /// </summary>
        private chBPEditData editData;

        /// <summary>
        /// Parent data panel; only the DataTab path uses it, to toggle its controls and to reload
        /// data.
        /// </summary>
        public ucBPData BPData;

        public chBPShowDataTransfer BPDataTransfer;

        /// <summary>
        /// Set to true after an in-memory edit is copied back into the grid; nothing in this class
        /// resets it.
        /// </summary>
        public bool IsAnyRecordModified = false;

        /// <summary>
        /// Selects the DataTab or DataTransfer behaviour when the control loads, when a row is
        /// edited and when the grid is rebound.
        /// </summary>
        public GridOwner gridOwner;

        public List<Measurements> gridSource;

        /// <summary>
        /// Set when a row checkbox is cleared, just before that handler unchecks the header box, so
        /// chkSelectAll_Unchecked leaves the other rows checked and only resets this flag.
        /// </summary>
        public bool SingleRecordUnselected = false;

        /// <summary>
        /// Direction recorded by dgDataArea_Sorting and reapplied by UpdateGridSource after the
        /// grid is rebound.
        /// </summary>
        private ListSortDirection sortDirection = ListSortDirection.Ascending;

        /// <summary>
        /// Sort member path of the last clicked column; while it is empty, no sort is reapplied on
        /// rebinding.
        /// </summary>
        private string sortColumnName = string.Empty;

        /// <summary>
        /// Display index of the last sorted column, used to restore the sort arrow in its header.
        /// </summary>
        public int sortColumnIndex = 0;
        #endregion

        #region "Constructor"
        /// <summary>
        /// Constructor
        /// </summary>
        public ucBPDataGrid()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(ucBPDataGrid_Loaded);

        }
        #endregion

        void ucBPDataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // In data-transfer mode the row checkbox column and the select-all box are hidden, and
            // a transfer-specific count caption is used.
            if(gridOwner == GridOwner.DataTransfer)
            {
                this.chkCol.Visibility = Visibility.Collapsed;
                this.txtblkDataCount.Text = App.Current.Resources["Analysis_TB_DataCountForDataTransfer"].ToString();
                this.chkSelectAll.Visibility = Visibility.Collapsed;
            }
            // Advanced users also get the heart-rhythm and rest columns; see
            // ShowStressLevelForAdvanceUser.
            ShowStressLevelForAdvanceUser();
        }

        private void btnWHO_Click(object sender, MouseButtonEventArgs e)
        {
            chInformation inform = new chInformation();
            inform.ShowDialog();
        }

        #region "Events"

        private void dgDataArea_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The as-cast yields null when nothing is selected, which the double-click handler
                // treats as no selection.
                currentSelectedMeasurement = this.dgDataArea.SelectedItem as Measurements;
                GeneralDeclaration.isGridSelectionChange = true;
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        private void chkSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            // Rows are changed only when the grid is bound to a List<Measurements>; Refresh then
            // redraws the rows so their checkboxes show the new CheckAll values.
            var grdSource = this.dgDataArea.ItemsSource as List<Measurements>;
            if (grdSource != null)
            {
                foreach (var item in grdSource)
                {
                    item.CheckAll = true;
                }
                this.dgDataArea.Items.Refresh();
            }
        }

        private void chkSelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            // A header uncheck caused by clearing a single row (see InnerCheckBox_UnChecked) must
            // not clear every row, so in that case the handler only consumes the flag.
            if (!SingleRecordUnselected)
            {
                var grdSource = this.dgDataArea.ItemsSource as List<Measurements>;
                if (grdSource != null)
                {
                    foreach (var item in grdSource)
                    {
                        item.CheckAll = false;
                    }
                    this.dgDataArea.Items.Refresh();
                }
            }
            else
                SingleRecordUnselected = false;
            
        }

        #endregion
      

        private void dgDataArea_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (currentSelectedMeasurement != null)
                {
                    // The dialog receives the bound row object itself, and IsAddMode false marks
                    // the call as an edit of that row rather than an addition.
                    editData = new chBPEditData();
                    editData.measure = currentSelectedMeasurement;                    
                    editData.measure.IsAddMode = false;
                    // OnUpdate makes the data tab reload its range; OnMemoryUpdate copies the
                    // edited values back into the in-memory list.
                    editData.OnUpdate += new RoutedEventHandler(editAnalysis_OnUpdate);
                    editData.OnMemoryUpdate += new RoutedEventHandler(editData_OnMemoryUpdate);

                    // Transfer records keep their pending medication links in
                    // MeasurementMedicationRefToInsert; these links and the MemoryUpdate mode are
                    // handed to the dialog.
                    if (gridOwner == GridOwner.DataTransfer)
                    {
                        editData.memoryUpdatedMedications = currentSelectedMeasurement.MeasurementMedicationRefToInsert;
                        editData.operationMode = "MemoryUpdate"; 
                    }

                    editData.ShowDialog();
                }
                else
                    App.ShowOkMsg(App.Current.Resources["UpdateValidation"].ToString());
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        private void dgDataArea_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            Measurements measurement = e.Row.DataContext as Measurements;
            // Rows dated after the current time are tinted; the else branch resets the brush
            // because WPF can reuse a row container for another item.
            if (measurement.MeasurementDate.Value > DateTime.Now)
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
            // The header box is turned on only once every row is checked, so checking one row out
            // of several leaves it clear.
            if (!this.chkSelectAll.IsChecked.Value)
                this.chkSelectAll.IsChecked = isAllDataSelected();
        }

        private void InnerCheckBox_UnChecked(object sender, RoutedEventArgs e)
        {
            if (this.chkSelectAll.IsChecked.Value)
            {
                // The flag is set first, then the header is unchecked; the header's Unchecked
                // handler reads the flag and leaves the remaining rows checked.
                SingleRecordUnselected = true;
                this.chkSelectAll.IsChecked = false;
            }
        }

        private void dgDataArea_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // Records the direction the column is about to take, so it can be reapplied after
            // rebinding: a column showing Ascending becomes Descending, while one showing
            // Descending or no direction becomes Ascending. The event is not marked handled, so
            // the grid still performs the sort itself.
            if (e.Column.SortDirection != null) {
                this.sortDirection = (ListSortDirection)e.Column.SortDirection;
                if (this.sortDirection.Equals(ListSortDirection.Ascending))
                    this.sortDirection = ListSortDirection.Descending;
                else
                    this.sortDirection = ListSortDirection.Ascending;
            }
            else
                this.sortDirection = ListSortDirection.Ascending;

            this.sortColumnName = e.Column.SortMemberPath;
            this.sortColumnIndex = e.Column.DisplayIndex;
        }

        #region "Functions"

        private void editData_OnMemoryUpdate(object sender, RoutedEventArgs e)
        {
            // This local list hides the public gridSource field of the same name, which this
            // method leaves unchanged.
            List<Measurements> gridSource = new List<Measurements>();
            gridSource = this.dgDataArea.ItemsSource as List<Measurements>;
            // The edited measurement is matched to its grid row by tempMeasurementID.
            Measurements updateRecord = gridSource.Where(m => m.tempMeasurementID == this.editData.measurement.tempMeasurementID).FirstOrDefault();
            updateRecord.MeasurementDate = this.editData.measurement.MeasurementDate;
            updateRecord.MeasurementTime = this.editData.measurement.MeasurementTime;
            updateRecord.HeartRhythmDisturbance = this.editData.measurement.HeartRhythmDisturbance;
            updateRecord.RestIndicator = this.editData.measurement.RestIndicator;
            updateRecord.DeviceClassDurationSettingId = this.editData.measurement.DeviceClassDurationSettingId;
            updateRecord.IncludeInGraph = this.editData.measurement.IncludeInGraph;
            updateRecord.Comment = this.editData.measurement.Comment;
            updateRecord.IsUpdatedManually = this.editData.measurement.IsUpdatedManually;
            updateRecord.StressLevel = this.editData.measurement.StressLevel;
            updateRecord.MeasurementMedicationRefToInsert = this.editData.measurement.MeasurementMedicationRefToInsert;
              
            // CommentWithMedication is rebuilt from the edited comment and medication names, for
            // example comment "after walk" with medications A and B gives "after walk / A; B".
            // With no medications it is the comment.
            if (this.editData.measurement.MeasurementMedicationRefToInsert != null && this.editData.measurement.MeasurementMedicationRefToInsert.Any())
            {
                List<string> tempMedications = this.editData.measurement.MeasurementMedicationRefToInsert.Select(t => t.MedicationName).ToList();
                string tempComments = string.Empty;
                if (tempMedications != null && tempMedications.Any())
                {
                    foreach (string medname in tempMedications)
                    {
                        if (!string.IsNullOrEmpty(tempComments))
                            tempComments += "; ";
                        tempComments += medname;
                    }
                    // The comment is added as a prefix only when it is non-empty, so a blank
                    // comment with medications A and B gives just "A; B".
                    if (!string.IsNullOrEmpty(updateRecord.Comment))
                        tempComments = updateRecord.Comment + " / " + tempComments;
                }

                updateRecord.CommentWithMedication = tempComments;
            }
            else
                updateRecord.CommentWithMedication = updateRecord.Comment;

            // Rebinding refreshes the shown values and the count; IsAnyRecordModified then records
            // that an in-memory record has changed.
            UpdateGridSource(gridSource);
            this.IsAnyRecordModified = true;
               
            
        }


        private void editAnalysis_OnUpdate(object sender, RoutedEventArgs e)
        {
            // Only the data tab reloads, over the global range GeneralDeclaration.FromDate to
            // ToDate; other owners ignore this event.
            if (gridOwner == GridOwner.DataTab)
            {
                BPData.FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
            }
        }

        /// <summary>
        /// This function is used for MAIN data grid.
        /// </summary>
        /// <param name="measure"></param>
        public void UpdateGridSource(List<Measurements> measure)
        {
            // Unchecking the header first runs chkSelectAll_Unchecked against the old ItemsSource,
            // which clears CheckAll on its rows unless SingleRecordUnselected is set, and only
            // then is the grid unbound.
            this.chkSelectAll.IsChecked = false;
            dgDataArea.ItemsSource = null;

            if (gridOwner == GridOwner.DataTab)
            {
                // A null or empty list hides the grid and its count labels in the parent panel and
                // shows the message label instead.
                if (measure == null || measure.Count == 0)
                {
                    #region

                    this.txtblkCount.Text = "0";
                    BPData.ucBPDataGrid.Visibility = Visibility.Collapsed;
                    BPData.txtblkDataCount.Visibility = Visibility.Collapsed;
                    BPData.txtblkCount.Visibility = Visibility.Collapsed;
                    BPData.imgAddMedicine.Visibility = Visibility.Collapsed;
                    BPData.lblMsg.Visibility = Visibility.Visible;

                    #endregion
                }
                else
                {
                    #region

                    BPData.ucBPDataGrid.Visibility = Visibility.Visible;
                    BPData.txtblkDataCount.Visibility = Visibility.Visible;
                    BPData.txtblkCount.Visibility = Visibility.Visible;
                    BPData.imgAddMedicine.Visibility = Visibility.Visible;
                    BPData.lblMsg.Visibility = Visibility.Collapsed;

                    // This runs before the rest-indicator check below because it also sets
                    // dgRestIndicator; that check then overrides it with
                    // GeneralDeclaration.IsRestIndicatorShow, read after ShowRestIndicator has run
                    // on the new rows.
                    ShowStressLevelForAdvanceUser();

                    HelperClass hc = new HelperClass();
                    hc.ShowRestIndicator(measure);
                    if(GeneralDeclaration.IsRestIndicatorShow)
                    {
                        this.dgRestIndicator.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.dgRestIndicator.Visibility = Visibility.Collapsed;
                    }

                    dgDataArea.ItemsSource = measure;
                    
                    // A sort chosen before the rebind is added to the new view, and its header
                    // arrow is restored; for example, a column the user sorted descending is still
                    // descending after a reload.
                    if(this.sortColumnName != "")
                    {
                        this.dgDataArea.Items.SortDescriptions.Add(new SortDescription(this.sortColumnName, this.sortDirection));
                        this.dgDataArea.Items.Refresh();
                        this.dgDataArea.Columns[this.sortColumnIndex].SortDirection = sortDirection;
                    }

                    // The count shows the number of rows just bound, with a leading space.
                    this.txtblkCount.Text = " " + measure.Count.ToString();
                    

                    #endregion
                }

                // This runs after both branches, so the add-medicine image ends up visible for
                // advanced users and hidden for others, whether or not there is data.
                if (GeneralDeclaration.currentPatientDetails != null && GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    BPData.imgAddMedicine.Visibility = Visibility.Visible;
                }
                else
                {
                    BPData.imgAddMedicine.Visibility = Visibility.Collapsed;
                }
                // The busy indicator is hidden only on the data-tab path.
                App.ShowHideBusyIndicator(false);
            }
            else if (gridOwner == GridOwner.DataTransfer)
            {
                try
                {
                    // A single transfer record shows its plain comment in CommentWithMedication.
                    if (measure.Count == 1)
                    {
                        measure[0].CommentWithMedication = measure[0].Comment;
                    }
                    if (dgDataArea.ItemsSource == null)
                    {
                        dgDataArea.ItemsSource = measure;
                    }
                    else
                    {
                        ICollectionView cvs = CollectionViewSource.GetDefaultView(dgDataArea.ItemsSource);
                        using (cvs.DeferRefresh())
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

        /// <summary>
        /// This function is used to used get the data on basis of given date range.
        /// </summary>
        /// <param name="fromDate"></param>
        /// <param name="toDate"></param>
        /// <returns></returns>
        public List<Measurements> GetFilteredData(DateTime? fromDate, DateTime? toDate)
        {
            List<Measurements> gridSource = new List<Measurements>();
            MeasurementsService svc = new MeasurementsService();
            // Both dates go through Convert.ToDateTime, which turns a null date into
            // DateTime.MinValue.
            gridSource = svc.SelectMeasurementsByPatientIdWithDateRange(GeneralDeclaration.currentSelectedPatientId, Convert.ToDateTime(fromDate), Convert.ToDateTime(toDate));

            // Returns null rather than an empty list when nothing is found; on the data tab,
            // UpdateGridSource treats null like an empty list.
            if (gridSource != null && gridSource.Count > 0)
                return gridSource;
            else
                return null;
        }

        public void ShowStressLevelForAdvanceUser()
        {
            // UserLevel is compared with the Advanced enum name, ignoring case; with no current
            // patient, the basic layout is used.
            if (GeneralDeclaration.currentPatientDetails != null && GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                this.dgComment.Header = App.Current.Resources["Analysis_DG_Comment"].ToString();
                this.dgHeartRhythmDisturbance.Visibility = Visibility.Visible;
                this.dgRestIndicator.Visibility = Visibility.Visible;
            }
            else
            {
                this.dgComment.Header = App.Current.Resources["Analysis_DG_CommentBasic"].ToString();
                this.dgHeartRhythmDisturbance.Visibility = Visibility.Collapsed;
                this.dgRestIndicator.Visibility = Visibility.Collapsed;
            }
          
        }

        public bool isAllDataSelected()
        {
            bool result = false;
            // True when no row has CheckAll false, so an empty list also counts as all selected.
            result = (((dgDataArea.ItemsSource as List<Measurements>).Where(t => t.CheckAll == false).Select(t => t.MeasurementID)).ToList().Count > 0 ? false : true);
            return result;
        }
        #endregion
    }
}
