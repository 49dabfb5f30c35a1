/*
 * Drives a two-level measurement view: a master grid of ASMeasurements rows and a details grid of
 * ASMeasurementDetails rows, with toggleDatagrid showing one and hiding the other. Callers fill
 * the master grid through UpdateGridSource or the details grid through UpdateDetailsGridSource;
 * both reset the select-all boxes, reapply the remembered sort and update the count text. The
 * Sorting handlers store the column and direction in fields so that a later refill or row-details
 * load can restore them. The selection handlers keep the current master or detail item, and the
 * double-click handlers use it to open the add/edit dialog or switch to the details view. Edits
 * reach the host through OnASUpdate, and gridOwner decides whether they stay in memory
 * (DataTransfer) or take the normal edit path (DataTab).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using System.Windows.Media;
using static MilaBex.Core.Enums;
using Devices = MilaBex.Core.Enums.Devices;
using MilaBex.Core;
using MilaBex.Core.Entity;
using MilaBex.Service;

#region ActivitySensor
using MilaBex.Client;
#endregion

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucASDataGrid.xaml
    /// </summary>
    public partial class ucASDataGrid : UserControl
    {
        /// <summary>
        /// Raised to the host when an edit dialog reports an update, and also raised directly when
        /// a master row drills down to its details; both uses pass a null sender and null args.
        /// </summary>
        public event RoutedEventHandler OnASUpdate;
        /// <summary>
        /// Detail row last selected in the details grid, read by the details double-click handler;
        /// it becomes null when the selection is cleared.
        /// </summary>
        public ASMeasurementDetails currentSelectedMeasurement;
        /// <summary>
        /// Master row last selected in the master grid, read by the master double-click handler to
        /// choose between drill-down and edit.
        /// </summary>
        public ASMeasurements currentSelectedMasterMeasurement;
        public chAddEditASMeasurement addEditASMeasurement;
        /// <summary>
        /// Created on drill-down from a master row; only its onClickHideBackButton event is wired
        /// here, to the handler that restores the master view.
        /// </summary>
        public ucASData ASData;
        public chShowASDataTransfer ASDataTransfer;
        public bool IsAnyRecordModified = false;
        /// <summary>
        /// Set by an inner checkbox's Unchecked handler just before it clears a select-all box, so
        /// that select-all's Unchecked handler leaves the other rows checked and resets this flag
        /// instead.
        /// </summary>
        public bool SingleRecordUnselected = false;
        /// <summary>
        /// Last sort of the master grid, recorded in dgASMeasurements_Sorting and reapplied when a
        /// new source is set; an empty name means there is no sort to restore.
        /// </summary>
        public ListSortDirection sortDirection = ListSortDirection.Ascending;
        public int sortColumnIndex = 0;
        public string sortColumnName = string.Empty;
        /// <summary>
        /// Last sort of the nested details grid, recorded in dgASMeasurementDetails_Sorting and
        /// reapplied in dgASMeasurements_LoadingRowDetails.
        /// </summary>
        public ListSortDirection detailsSortDirection = ListSortDirection.Ascending;
        public int detailsSortColumnIndex = 0;
        public string detailsSortColumnName = string.Empty;
        /// <summary>
        /// Chooses the editing path. DataTransfer edits stay in memory, DataTab edits use the
        /// dialog's Edit mode, and DoPageLoad swaps the count label for DataTransfer.
        /// </summary>
        public GridOwner gridOwner;
        public List<Measurements> gridSource;
        private ASMeasurementService obj;
        /// <summary>
        /// Holds the last non-empty list passed to UpdateGridSource; the DataTransfer double-click
        /// path looks up the selected master here by id to reach its details.
        /// </summary>
        public List<ASMeasurements> measurementsFromDataTransfer = new List<ASMeasurements>();
        //Constructor
        public ucASDataGrid()
        {
            InitializeComponent();
            // Header text and column sizing touch named columns and resources, so that work runs
            // on Loaded rather than in the constructor.
            this.Loaded += ucASDataGrid_Loaded;
        }
        /// <summary>
        /// This is onload event of AS data grid
        /// </summary>
        public void ucASDataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // DoPageLoad adjusts the labels for the owner first, then the headers are set for the
            // current metric format.
            DoPageLoad();
            SetColumnHeader();
        }
        /// <summary>
        /// Every time window is resized it will set data grid column width
        /// </summary>
        private void ASDataGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only rows with expanded details get their nested grid resized. Rows without a
            // generated container, for example virtualized ones, yield null and are skipped.
            foreach (var item in dgASMeasurements.Items)
            {
                DataGridRow dgr = null;
                dgr = this.dgASMeasurements.ItemContainerGenerator.ContainerFromItem(item) as DataGridRow;
                if (dgr != null && dgr.DetailsVisibility == Visibility.Visible)
                {
                    DataGridDetailsPresenter dgdp = null;
                    // The nested grid lives inside the row's details template, so the code walks
                    // the row's visual tree to the details presenter and then resolves the named
                    // grid within that template instance.
                    dgdp = GetDetailsGridFromRowDetailsTemplate(dgr);
                    DataTemplate rtemp = dgdp.ContentTemplate;
                    DataGrid dg = (DataGrid)rtemp.FindName("dgASMeasurementDetails", dgdp);
                    foreach (DataGridColumn column in dg.Columns)
                        SetColumnAttributes(column);
                }
            }
        }
        /// <summary>
        /// Loading details grid
        /// </summary>
        private void dgASMeasurements_LoadingRowDetails(object sender, DataGridRowDetailsEventArgs e)
        {
            if (e.Row.DataContext != null)
            {
                var gridData = (sender as DataGrid).ItemsSource as List<ASMeasurements>;
                // Finds the bound master in the grid's source list by ASMeasurementId, so the
                // details shown come from the list that is currently bound.
                var data = gridData.Where(t => t.ASMeasurementId == (e.Row.DataContext as ASMeasurements).ASMeasurementId).FirstOrDefault();

                if (data != null)
                {
                    // Nested rows follow the master only when the master is sorted by Date. A
                    // descending Date sort gives descending MeasurementTime, and every other case
                    // sorts ascending by time; for example, a descending master lists 18:00 before
                    // 09:00.
                    if (sortColumnName.Equals("Date", StringComparison.InvariantCultureIgnoreCase) && sortDirection.Equals(ListSortDirection.Ascending))
                        (e.DetailsElement as DataGrid).ItemsSource = data.ASMeasurementDetails.OrderBy(d => d.MeasurementTime);
                    else if (sortColumnName.Equals("Date", StringComparison.InvariantCultureIgnoreCase) && sortDirection.Equals(ListSortDirection.Descending))
                        (e.DetailsElement as DataGrid).ItemsSource = data.ASMeasurementDetails.OrderByDescending(d => d.MeasurementTime);
                    else
                        (e.DetailsElement as DataGrid).ItemsSource = data.ASMeasurementDetails.OrderBy(d => d.MeasurementTime);

                    // Matches each nested column's width to the master column above it so the two
                    // levels line up.
                    foreach (DataGridColumn column in (e.DetailsElement as DataGrid).Columns)
                        SetColumnAttributes(column);

                    //retaining sorting on grid details
                    if (detailsSortColumnName != "" && !sortColumnName.Equals("Date", StringComparison.InvariantCultureIgnoreCase))
                    {
                        (e.DetailsElement as DataGrid).Items.SortDescriptions.Add(new SortDescription(detailsSortColumnName, detailsSortDirection));
                        (e.DetailsElement as DataGrid).Items.Refresh();
                        (e.DetailsElement as DataGrid).Columns[detailsSortColumnIndex].SortDirection = detailsSortDirection;
                    }
                }
            }
        }
        /// <summary>
        /// Hanlding column sorting event
        /// </summary>
        private void dgASMeasurements_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // Get the column being sorted
            if (e.Column.SortDirection != null)
            {
                // The Sorting event fires before the grid flips the column's direction, so the
                // current value is inverted here to get the direction about to be applied. A
                // column with no direction yet becomes Ascending.
                sortDirection = e.Column.SortDirection.Value;

                // Toggle the sort direction
                if (sortDirection.Equals(ListSortDirection.Ascending))
                    sortDirection = ListSortDirection.Descending;
                else
                    sortDirection = ListSortDirection.Ascending;
            }
            else
                sortDirection = ListSortDirection.Ascending;

            // SortMemberPath is the property name used later in a SortDescription, and
            // DisplayIndex is later used as an index into Columns to show the header arrow.
            sortColumnName = e.Column.SortMemberPath;
            sortColumnIndex = e.Column.DisplayIndex;
        }

        /// <summary>
        /// Hanlding column sorting event
        /// </summary>
        private void dgASMeasurementDetails_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // Get the column being sorted
            if (e.Column.SortDirection != null)
            {
                // Same prediction as the master handler, applied to the nested grid. The stored
                // values are used by LoadingRowDetails unless the master is sorted by Date.
                detailsSortDirection = e.Column.SortDirection.Value;

                // Toggle the sort direction
                if (detailsSortDirection.Equals(ListSortDirection.Ascending))
                    detailsSortDirection = ListSortDirection.Descending;
                else
                    detailsSortDirection = ListSortDirection.Ascending;
            }
            else
                detailsSortDirection = ListSortDirection.Ascending;


            detailsSortColumnName = e.Column.SortMemberPath;
            detailsSortColumnIndex = e.Column.DisplayIndex;
        }

        /// <summary>
        /// If single record in grid is selected then the value is stored
        /// </summary>
        private void dgASMeasurementDetails_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The as-casts give null when nothing is selected. The global flag tells other
                // code that a grid selection changed.
                currentSelectedMeasurement = (sender as DataGrid).SelectedItem as ASMeasurementDetails;                
                GeneralDeclaration.isGridSelectionChange = true;
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }
        /// <summary>
        /// If single record in grid is selected then the value is stored
        /// </summary>
        private void dgASMeasurements_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Stores the selected master row, or null when the selection is cleared, for the
                // master double-click handler.
                currentSelectedMasterMeasurement = (sender as DataGrid).SelectedItem as ASMeasurements;
                GeneralDeclaration.isGridSelectionChange = true;
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// When row details are loaded - rows of measurements lying in the future are highlighted
        /// </summary>
        private void dgASMeasurementDetails_LoadingRowDetails(object sender, DataGridRowDetailsEventArgs e)
        {
            // Highlights a row when its date is after today, or is today with a time of day later
            // than now. For example, at 14:00 a row for today at 15:30 gets AliceBlue and one at
            // 13:00 gets Transparent; both branches set the brush, so each load overwrites any
            // earlier background.
            ASMeasurementDetails measurements = e.Row.DataContext as ASMeasurementDetails;
            //future measurements get a highlight color
            if (measurements.MeasurementDate > DateTime.Now.Date || (measurements.MeasurementDate == DateTime.Now.Date && measurements.MeasurementTime.Value.TimeOfDay > DateTime.Now.TimeOfDay))
                e.Row.Background = new SolidColorBrush(Colors.AliceBlue);
            else
                e.Row.Background = new SolidColorBrush(Colors.Transparent);            
        }
        /// <summary>
        /// Opening edit window
        /// </summary>
        private void dgASMeasurementDetails_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // A selected detail is required; without one the localized UpdateValidation
                // message is shown instead of the dialog.
                if (currentSelectedMeasurement != null)
                {   
                    addEditASMeasurement = new chAddEditASMeasurement();

                    //edit till local memory not to database
                    if (gridOwner == GridOwner.DataTransfer)
                    {
                        // In DataTransfer mode the dialog works on the in-memory row and receives
                        // its pending medication references, with the medication link hidden.
                        addEditASMeasurement.memoryUpdatedMedications = currentSelectedMeasurement.MeasurementMedicationRefToInsert;
                        addEditASMeasurement.operationMode = chAddEditASMeasurement.OperationMode.MemoryEdit;
                        addEditASMeasurement.ShowMedicationLink = false;
                    }
                    else if (gridOwner == GridOwner.DataTab)
                        addEditASMeasurement.operationMode = chAddEditASMeasurement.OperationMode.Edit;
                  
                    // Subscribes before ShowDialog, which blocks until the dialog closes, so
                    // updates raised during the dialog are relayed to the host.
                    addEditASMeasurement.OnUpdate += new RoutedEventHandler(addEditASMeasurement_OnUpdate);
                    addEditASMeasurement.asMeasurementUpdate = currentSelectedMeasurement;                    
                    addEditASMeasurement.ShowDialog();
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
        /// Double click on the row details opens the details table
        /// </summary>
        private void dgASMeasurements_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                if (currentSelectedMasterMeasurement != null)
                {
                    // A new service instance is created on each double-click and used to read the
                    // details for the selected master.
                    obj = new ASMeasurementService();
                    if (gridOwner == GridOwner.DataTab)
                    {
                        List<ASMeasurementDetails> list = obj.getDetails(currentSelectedMasterMeasurement.ASMeasurementId);
                        // Drills down when the master's device is AS50 or its first detail's
                        // Source contains "PC" or "WE"; otherwise the first detail opens in the
                        // edit dialog. First() needs at least one detail, or it throws and the
                        // catch reports the error.
                        if (currentSelectedMasterMeasurement.DeviceId == Convert.ToInt32(Devices.AS50) || list.First().Source.Contains("PC") || list.First().Source.Contains("WE"))
                        {                            
                            // These App flags record which path was taken, for other views that
                            // read them.
                            App.onlyNavigationFromMasterToDetail = true;
                            App.isAS80Record = false;                            

                            // Hides the master grid and shows the details grid before the master
                            // id is published and the host is notified.
                            toggleDatagrid(false);   //Hiding the row and displaying the detail columns
                            App.ASMasterID = currentSelectedMasterMeasurement.ASMeasurementId;
                            App.ASMasterMeasurementID = currentSelectedMasterMeasurement.ASMeasurementId;
                            ASData = new ucASData();
                            //When details record is selected hide back button so that you can go back to detail of selected master record
                            ASData.onClickHideBackButton += btnRowDetailsExpander_Click;
                            App.isASDetailUpdated = false;
                            // Notifies the host after App.ASMasterID is set, so a reload can
                            // target this master's details.
                            OnASUpdate(null, null);
                        }
                        else
                        {
                            if (currentSelectedMasterMeasurement != null)
                            {   
                                // Edit path: the first detail is read again from the service and
                                // opened in Edit mode, and isAS80Record marks that this path was
                                // taken.
                                App.onlyNavigationFromMasterToDetail = false;
                                addEditASMeasurement = new chAddEditASMeasurement();
                                if (gridOwner == GridOwner.DataTab)
                                    addEditASMeasurement.operationMode = chAddEditASMeasurement.OperationMode.Edit;
                                addEditASMeasurement.OnUpdate += new RoutedEventHandler(addEditASMeasurement_OnUpdate);
                                obj = new ASMeasurementService();
                                List<ASMeasurementDetails> asMeasurementDetails = obj.getDetails(currentSelectedMasterMeasurement.ASMeasurementId);
                                ASMeasurementDetails asMeasurementDetail = asMeasurementDetails.First();
                                addEditASMeasurement.asMeasurementUpdate = asMeasurementDetail;
                                App.isAS80Record = true;
                                App.isASDetailUpdated = false;
                                addEditASMeasurement.ShowDialog();                                
                            }
                            else
                                App.ShowOkMsg(Application.Current.Resources["UpdateValidation"].ToString());
                        }
                        // Runs after either branch, so the details grid holds this master's
                        // details even when the edit dialog was shown instead of the drill-down.
                        dgASMeasurementDetails.ItemsSource = list;
                    }
                    else if (gridOwner == GridOwner.DataTransfer)
                    {
                        ASMeasurements measurement = new ASMeasurements();
                        // DataTransfer rows are not read from the service. The master is matched
                        // by id in the list from UpdateGridSource, and First() requires a match.
                        measurement = measurementsFromDataTransfer.Where(t => t.ASMeasurementId == currentSelectedMasterMeasurement.ASMeasurementId).First();

                        List<ASMeasurementDetails> measurementDetails = new List<ASMeasurementDetails>();
                        measurementDetails = measurement.ASMeasurementDetails;
                        dgASMeasurementDetails.ItemsSource = measurementDetails;
                        App.isASDetailUpdated = false;                        
                        // Switches to the details view once the in-memory details are bound.
                        ASDataGrid.toggleDatagrid(false);
                    }
                }
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// Back button to toggle to higher level row details
        /// </summary>
        private void btnRowDetailsExpander_Click(object sender, RoutedEventArgs e)
        {
            // Restores the master view. Unlike toggleDatagrid(true), it leaves the count text
            // unchanged.
            dgASMeasurementDetails.Visibility = Visibility.Hidden;
            chkSelectAllForDetails.Visibility = Visibility.Hidden;

            dgASMeasurements.Visibility = Visibility.Visible;
            chkSelectAll.Visibility = Visibility.Visible;

            App.isASDetailView = false;
        }

        /// <summary>
        /// Clearing the selection makes SelectionChanged set currentSelectedMeasurement to null, so
        /// a later double-click needs a fresh selection.
        /// </summary>
        private void dgASMeasurementDetails_LostFocus(object sender, RoutedEventArgs e)
        {
            (sender as DataGrid).SelectedItem = null;
        }

        /// <summary>
        /// Scrolls one line per wheel notch through the template's DG_ScrollViewer. Handled is set
        /// even when no viewer is found, so the default wheel scrolling and bubbling to parents are
        /// suppressed in both cases.
        /// </summary>
        private void dgASMeasurements_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;
            if (dataGrid != null)
            {
                ScrollViewer sv = dataGrid.Template.FindName("DG_ScrollViewer", dataGrid) as ScrollViewer;
                if (sv != null)
                {
                    if (e.Delta > 0)
                        ScrollBar.LineUpCommand.Execute(null, sv);
                    else
                        ScrollBar.LineDownCommand.Execute(null, sv);
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Relays an update from the edit dialog to the host, and does nothing when no handler is
        /// attached.
        /// </summary>
        private void addEditASMeasurement_OnUpdate(object sender, RoutedEventArgs e)
        {
            if (OnASUpdate != null)
            {
                OnASUpdate(null, null);
            }
        }

        /// <summary>
        /// Acts only while the master grid is visible. Every row gets CheckAll set, and Refresh
        /// re-reads the items so the row checkboxes show the new values.
        /// </summary>
        private void chkSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            //Data Management AS grid selection
            if (dgASMeasurements.Visibility == Visibility.Visible)
            {
                List<ASMeasurements> asMeasurements = dgASMeasurements.ItemsSource as List<ASMeasurements>;
                if (asMeasurements != null)
                {
                    foreach (ASMeasurements tmp in asMeasurements)
                        tmp.CheckAll = true;

                    dgASMeasurements.Items.Refresh();
                }
            }
        }
        private void chkSelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            // When the uncheck came from a single row (the flag is set), the other rows keep their
            // state and only the flag is reset.
            if (!SingleRecordUnselected)
            {
                List<ASMeasurements> asMeasurements = dgASMeasurements.ItemsSource as List<ASMeasurements>;
                if (asMeasurements != null)
                {
                    foreach (ASMeasurements tmp in asMeasurements)
                        tmp.CheckAll = false;
                    dgASMeasurements.Items.Refresh();
                }
            }
            else
                SingleRecordUnselected = false;
        }
        private void chkSelectAllForDetails_Checked(object sender, RoutedEventArgs e)
        {
            // Same as the master select-all, but with no visibility check; it needs the details
            // source to be a List<ASMeasurementDetails>.
            List<ASMeasurementDetails> asMeasurements = dgASMeasurementDetails.ItemsSource as List<ASMeasurementDetails>;
            if (asMeasurements != null)
            {
                foreach (ASMeasurementDetails tmp in asMeasurements)
                    tmp.CheckAll = true;

                dgASMeasurementDetails.Items.Refresh();
            }
        }

        private void chkSelectAllForDetails_Unchecked(object sender, RoutedEventArgs e)
        {
            // Shares SingleRecordUnselected with the master grid, so the flag is consumed by
            // whichever select-all box is unchecked next.
            if (!SingleRecordUnselected)
            {
                List<ASMeasurementDetails> asMeasurements = dgASMeasurementDetails.ItemsSource as List<ASMeasurementDetails>;
                if (asMeasurements != null)
                {
                    foreach (ASMeasurementDetails tmp in asMeasurements)
                        tmp.CheckAll = false;
                    dgASMeasurementDetails.Items.Refresh();
                }
            }
            else
                SingleRecordUnselected = false;
        }
        /// <summary>
        /// When select-all is off, a newly checked row may complete the set, so select-all is
        /// recomputed from all rows.
        /// </summary>
        private void InnerCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (!chkSelectAll.IsChecked.Value)
                chkSelectAll.IsChecked = IsAllDataSelected();
        }
        private void InnerCheckBox_UnChecked(object sender, RoutedEventArgs e)
        {
            // Unchecking one row while select-all is on clears only the header box. For example,
            // with 5 rows checked, unchecking one leaves the other 4 checked because the flag
            // stops the mass uncheck.
            if (chkSelectAll.IsChecked.Value)
            {
                SingleRecordUnselected = true;
                chkSelectAll.IsChecked = false;
            }
        }
        private void InnerCheckBoxForDetails_Checked(object sender, RoutedEventArgs e)
        {
            // Details counterpart of InnerCheckBox_Checked, using IsAllDataSelectedForDetails.
            if (!chkSelectAllForDetails.IsChecked.Value)
                chkSelectAllForDetails.IsChecked = IsAllDataSelectedForDetails();
        }
        private void InnerCheckBoxForDetails_UnChecked(object sender, RoutedEventArgs e)
        {
            // Details counterpart of InnerCheckBox_UnChecked, setting the same shared flag.
            if (chkSelectAllForDetails.IsChecked.Value)
            {
                SingleRecordUnselected = true;
                chkSelectAllForDetails.IsChecked = false;
            }
        }
        public void DoPageLoad()
        {
            // Only the DataTransfer owner changes anything: a different count label and a
            // collapsed select-all box. Other owners keep the XAML defaults.
            if (gridOwner == GridOwner.DataTransfer)
            {
                txtblkDataCount.Text = Application.Current.Resources["ASDataGrid_TB_DataCountForDataTransfer"].ToString();
                chkSelectAll.Visibility = Visibility.Collapsed;
            }
        }
        public bool IsAllDataSelected()
        {
            List<ASMeasurements> asMeasurements = dgASMeasurements.ItemsSource as List<ASMeasurements>;
            // True when no row has CheckAll false, so an empty list also gives true. The master
            // source must be a List<ASMeasurements>.
            return ((asMeasurements.Where(t => t.CheckAll == false).Select(t => t.ASMeasurementId).ToList().Count > 0) ? false : true);
        }
        public bool IsAllDataSelectedForDetails()
        {
            List<ASMeasurementDetails> asMeasurements = dgASMeasurementDetails.ItemsSource as List<ASMeasurementDetails>;
            // Same rule for the details grid, keyed by ASMeasurementDetailID.
            return ((asMeasurements.Where(t => t.CheckAll == false).Select(t => t.ASMeasurementDetailID).ToList().Count > 0) ? false : true);
        }
        /// <summary>
        /// Updating the values after selection of data from data source
        /// </summary>
        public void UpdateGridSource(List<ASMeasurements> asMeasures)
        {
            // Both select-all boxes are reset first, and the source is cleared, so stale checks
            // and rows do not carry into the new data.
            chkSelectAll.IsChecked = false;
            chkSelectAllForDetails.IsChecked = false;
            DoPageLoad();
            dgASMeasurements.ItemsSource = null;
            dgControls.Visibility = Visibility.Collapsed;
            // A null or empty list collapses the grid controls and shows lblMsg; a non-empty list
            // shows the grid and hides the message.
            if (asMeasures != null && asMeasures.Count > 0)
            {
                dgControls.Visibility = Visibility.Visible;
                lblMsg.Visibility = Visibility.Collapsed;
                dgASMeasurements.ItemsSource = asMeasures;

                // Kept for the DataTransfer double-click lookup, which finds a master's details by
                // id in this list.
                measurementsFromDataTransfer = asMeasures;
                //Retaining Sorting on main grid
                if (sortColumnName != "")
                {
                    // Reapplies the remembered master sort to the new view and sets the arrow on
                    // the column at sortColumnIndex.
                    dgASMeasurements.Items.SortDescriptions.Add(new SortDescription(sortColumnName, sortDirection));
                    dgASMeasurements.Items.Refresh();
                    dgASMeasurements.Columns[sortColumnIndex].SortDirection = sortDirection;
                }
                // Shows the master row count with a leading space, for example " 12".
                txtblkCount.Text = " " + asMeasures.Count();
            }
            else
            {
                dgControls.Visibility = Visibility.Collapsed;
                lblMsg.Visibility = Visibility.Visible;
            }
            // Headers are refreshed in case the metric format changed, then the busy indicator is
            // hidden.
            SetColumnHeader();

            //to hide busibox
            App.ShowHideBusyIndicator(false);
        }

        /// <summary>
        /// Updating the values after selection of data from data source
        /// </summary>
        public void UpdateDetailsGridSource(List<ASMeasurementDetails> asMeasures)
        {
            // Details counterpart of UpdateGridSource. It reuses the master sort fields rather
            // than the details ones and sets the arrow only when sortColumnIndex is within the
            // details columns.
            chkSelectAll.IsChecked = false;
            chkSelectAllForDetails.IsChecked = false;
            DoPageLoad();
            dgASMeasurementDetails.ItemsSource = null;
            dgControls.Visibility = Visibility.Collapsed;
            if (asMeasures != null && asMeasures.Count > 0)
            {
                dgControls.Visibility = Visibility.Visible;
                lblMsg.Visibility = Visibility.Collapsed;
                dgASMeasurementDetails.ItemsSource = asMeasures;

                //Retaining Sorting on details grid
                if (sortColumnName != "")
                {
                    dgASMeasurementDetails.Items.SortDescriptions.Add(new SortDescription(sortColumnName, sortDirection));
                    dgASMeasurementDetails.Items.Refresh();
                    if (sortColumnIndex < dgASMeasurementDetails.Columns.Count)
                        dgASMeasurementDetails.Columns[sortColumnIndex].SortDirection = sortDirection;
                }
                // Counts only the details whose ASMeasurementId equals App.ASMasterID. For
                // example, 10 details with 6 for the current master shows " 6".
                var a = asMeasures.Where(d => d.ASMeasurementId == App.ASMasterID);
                txtblkCount.Text = " " + a.Count();
            }
            else
            {
                dgControls.Visibility = Visibility.Collapsed;
                lblMsg.Visibility = Visibility.Visible;
            }
            SetColumnHeader();

            //to hide busibox
            App.ShowHideBusyIndicator(false);
        }
        /// <summary>
        /// Setting headers according to selected metric format
        /// </summary>
        public void SetColumnHeader()
        {
            // Imperial format switches the distance and fat headers to the miles and ounces
            // resources; any other value uses the metric resources.
            if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))
            {
                colTotalNormalDistanceKm.Header = Application.Current.Resources["ASActivity_Master_DG_TotalDistanceWalkedMiles"].ToString();
                colTotalIntensiveDistanceKm.Header = Application.Current.Resources["ASActivity_Master_DG_TotalDistanceRunMiles"].ToString();
                colFatBurnt.Header = Application.Current.Resources["ASActivity_Master_DG_FatBurntOunces"].ToString();
            }
            else
            {
                colTotalNormalDistanceKm.Header = Application.Current.Resources["ASActivity_Master_DG_TotalDistanceWalked"].ToString();
                colTotalIntensiveDistanceKm.Header = Application.Current.Resources["ASActivity_Master_DG_TotalDistanceRun"].ToString();
                colFatBurnt.Header = Application.Current.Resources["ASActivity_Master_DG_FatBurntGram"].ToString();
            }
        }
        /// <summary>
        /// Setting column width of details columns to the matching master columns
        /// </summary>
        public void SetColumnAttributes(DataGridColumn column)
        {
            // Matches nested columns to master widths by the CustomProperty name attached in XAML.
            // Names that are not listed, plus colCheckBox and colTime, keep their own width.
            switch (CustomProperty.GetName(column))
            {
                case "colCheckBox":
                    break;
                case "colTime":
                    break;
                case "colStepWalked":
                    column.Width = colTotalStepsWalked.ActualWidth;
                    break;
                case "colStepRun":
                    column.Width = colTotalStepsRun.ActualWidth;
                    break;
                case "colNormalDuration":
                    column.Width = colTotalNormalDuration.ActualWidth;
                    break;
                case "colIntensiveDuration":
                    column.Width = colTotalIntensiveDuration.ActualWidth;
                    break;
                case "colIsManually":
                    // colIsManually and colIncludeInGraph sit under the two distance columns and
                    // take their widths.
                    column.Width = colTotalNormalDistanceKm.ActualWidth;
                    break;
                case "colIncludeInGraph":
                    column.Width = colTotalIntensiveDistanceKm.ActualWidth;
                    break;
                case "colComment":
                    // The header resource depends on whether the current patient's UserLevel
                    // equals Basic. The width spans three master columns; for example, 60 + 80 +
                    // 70 gives 210.
                    if (GeneralDeclaration.currentPatientDetails != null && GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Basic.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        column.Header = Application.Current.Resources["ASDataGrid_DG_Comment"].ToString();
                    else
                        column.Header = Application.Current.Resources["ASDataGrid_DG_CommentBasic"].ToString();

                    column.Width = colSmileLevel.ActualWidth + colFatBurnt.ActualWidth + colDailyKCal.ActualWidth;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Getting the details in the row
        /// </summary>
        public DataGridDetailsPresenter GetDetailsGridFromRowDetailsTemplate(Visual visualParent)
        {
            // Depth-first search that returns the first DataGridDetailsPresenter found below the
            // parent, or null when there is none.
            DataGridDetailsPresenter toReturnDgdp = null;
            int visualChildrenNumber = VisualTreeHelper.GetChildrenCount(visualParent);
            for (int i = 0; i < visualChildrenNumber; i++)
            {
                Visual visualChild = (Visual)VisualTreeHelper.GetChild(visualParent, i);
                toReturnDgdp = visualChild as DataGridDetailsPresenter;
                if (toReturnDgdp == null)
                    toReturnDgdp = GetDetailsGridFromRowDetailsTemplate(visualChild);
                if (toReturnDgdp != null)
                    break;
            }
            return toReturnDgdp;
        }

        /// <summary>
        /// Toggling between datagrids
        /// </summary>
        public void toggleDatagrid(bool isVisible)
        {
            // True shows the master grid and resets the count to the master row count; false shows
            // the details grid and leaves the count to the caller. App.isASDetailView tracks which
            // grid is visible.
            List<ASMeasurements> measuements = dgASMeasurements.ItemsSource as List<ASMeasurements>;
            if (isVisible)
            {
                dgASMeasurements.Visibility = Visibility.Visible;
                chkSelectAll.Visibility = Visibility.Visible;

                dgASMeasurementDetails.Visibility = Visibility.Hidden;
                chkSelectAllForDetails.Visibility = Visibility.Hidden;
                App.isASDetailView = false;

                txtblkCount.Text = " " + measuements.Count;
            }
            else if (!isVisible)
            {
                dgASMeasurements.Visibility = Visibility.Hidden;
                chkSelectAll.Visibility = Visibility.Hidden;

                dgASMeasurementDetails.Visibility = Visibility.Visible;
                chkSelectAllForDetails.Visibility = Visibility.Visible;
                App.isASDetailView = true;
            }
        }
    }
}
