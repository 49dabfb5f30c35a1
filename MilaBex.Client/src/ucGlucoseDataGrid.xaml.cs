/*
 * Shows glucose measurements in a grid with a check box on each row and one select-all check box,
 * and opens an edit dialog for the row that is double-clicked. When the control loads, the column
 * headers are built from resource strings and the current user's settings. The select-all and row
 * check boxes update each other, and the SingleRecordUnselected flag stops that from clearing
 * every row by mistake. The sorting handler stores the direction, member path and display index of
 * the sort in public fields, and edits made in the dialog are passed on through OnGlucoseUpdate.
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
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucGlucoseDataGrid.xaml
    /// </summary>
    public partial class ucGlucoseDataGrid : UserControl
    {
        /// <summary>
        /// Set on each selection change and read on double-click; it is null when nothing is
        /// selected or the selected item is not a GlucoseMeasurement.
        /// </summary>
        GlucoseMeasurement currentSelectedGlucoseMeasurement;
        public event RoutedEventHandler OnGlucoseUpdate;
        public GridOwner gridOwner;
        public chAddEditGlucoseMeasurements editGlucoseMeasurement;
        /// <summary>
        /// Set just before a single row's uncheck clears the select-all box, so the Unchecked
        /// handler that follows leaves the other rows checked; that handler then resets it.
        /// </summary>
        public bool SingleRecordUnselected = false;
        /// <summary>
        /// These three fields hold the latest sort the grid applies, as worked out in
        /// dgGlucoseMeasurement_Sorting.
        /// </summary>
        public ListSortDirection sortDirection = ListSortDirection.Ascending;
        public string sortColumnName = string.Empty;
        public int sortColumnIndex = 0;
        public ucGlucoseDataGrid()
        {
            InitializeComponent();
            Loaded += ucGlucoseDataGrid_Loaded;
        }
        /// <summary>
        /// Header text of grid
        /// </summary>
        public void ucGlucoseDataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            //Header Text of Comment Column
            if (GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                //Comment
                dgComment.Header = Application.Current.Resources["Glucose_DG_Comment"].ToString();
            }
            else
            {
                //Range
                dgComment.Header = Application.Current.Resources["Glucose_DG_CommentBasic"].ToString();
            }
            //Sugar Level For Settings Unit Column

            sugarLevelForSettingsUnitColumn.Header = Application.Current.Resources["Glucose_DG_SugarLevel"].ToString() + "\n" + GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit.Replace("_", "/");

            //if current unit is mg/dL then define sugarLevelForDeviceUnitColumn as mmol/L and vice versa
            if (GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit.Equals(GlucoseUnit.mg_dL.ToString(), StringComparison.InvariantCultureIgnoreCase))
                sugarLevelForDeviceUnitColumn.Header = Application.Current.Resources["Glucose_DG_SugarLevel"].ToString() + "\n" + GlucoseUnit.mmol_L.ToString().Replace("_", "/");
            else
                sugarLevelForDeviceUnitColumn.Header = Application.Current.Resources["Glucose_DG_SugarLevel"].ToString() + "\n" + GlucoseUnit.mg_dL.ToString().Replace("_", "/");
        }


        /// <summary>
        /// on check select all record
        /// </summary>
        private void chkSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            // Rows are changed only when ItemsSource is a List<GlucoseMeasurement>; any other
            // source leaves them as they are.
            var ar = dgGlucoseMeasurement.ItemsSource as List<GlucoseMeasurement>;
            if (ar != null)
            {
                foreach (var ob in ar)
                    ob.IsChecked = true;

                // Refresh redraws the rows so their check boxes show the new IsChecked values.
                dgGlucoseMeasurement.Items.Refresh();
            }
        }

        /// <summary>
        /// on uncheck select all
        /// </summary>
        private void chkSelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            // When the flag is set, select-all was cleared by one row being unchecked, so the
            // other rows keep their state and only the flag is reset.
            if (!SingleRecordUnselected)
            {
                var ar = dgGlucoseMeasurement.ItemsSource as List<GlucoseMeasurement>;
                if (ar != null)
                {
                    foreach (var ob in ar)
                        ob.IsChecked = false;

                    dgGlucoseMeasurement.Items.Refresh();
                }
            }
            else
                SingleRecordUnselected = false;
        }
        private void InnerCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Select-all is turned on only once every row is checked; turning it on runs
            // chkSelectAll_Checked, which sets rows that are already checked.
            if (!chkSelectAll.IsChecked.Value)
                chkSelectAll.IsChecked = isAllDataSelected();
        }
        private void InnerCheckBox_UnChecked(object sender, RoutedEventArgs e)
        {
            if (chkSelectAll.IsChecked.Value)
            {
                // The flag has to be set first, because the next line raises
                // chkSelectAll_Unchecked straight away.
                SingleRecordUnselected = true;
                chkSelectAll.IsChecked = false;
            }
        }

        //sorting to maintain sort side
        private void dgGlucoseMeasurement_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // The column's SortDirection still holds its state from before the click, so it is
            // flipped to give the new direction: Ascending is stored as Descending, Descending as
            // Ascending, and an unsorted column (null) as Ascending.
            if (e.Column.SortDirection != null)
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
            // DisplayIndex is the column's place on screen, which can differ from its place in
            // Columns if the user has moved columns.
            sortColumnIndex = e.Column.DisplayIndex;
        }

        private void dgGlucoseMeasurement_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                currentSelectedGlucoseMeasurement = dgGlucoseMeasurement.SelectedItem as GlucoseMeasurement;
                // Sets a shared flag for code elsewhere; it is not cleared here.
                GeneralDeclaration.isGridSelectionChange = true; ;
            }
            catch (Exception ex) { GeneralMethods.HandleError(ex); }
        }

        private void dgDataArea_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (currentSelectedGlucoseMeasurement != null)
                {
                    editGlucoseMeasurement = new chAddEditGlucoseMeasurements();
                    // Grid used for data transfer: the dialog edits in memory with the
                    // measurement's pending medication links and hides the medication link. Data
                    // tab: normal edit. Any other owner keeps the dialog's default mode.
                    if (gridOwner == GridOwner.DataTransfer)
                    {
                        editGlucoseMeasurement.memoryUpdatedMedications = currentSelectedGlucoseMeasurement.MeasurementMedicationRefToInsert;
                        editGlucoseMeasurement.operationMode = chAddEditGlucoseMeasurements.OperationMode.MemoryEdit;
                        editGlucoseMeasurement.ShowMedicationLink = false;
                    }
                    else if (gridOwner == GridOwner.DataTab)
                        editGlucoseMeasurement.operationMode = chAddEditGlucoseMeasurements.OperationMode.Edit;

                    // The handler is attached before the modal ShowDialog so updates made while
                    // the dialog is open are passed on.
                    editGlucoseMeasurement.OnUpdate += editGlucoseMeasurement_OnUpdate;
                    editGlucoseMeasurement.glucoseMeasurementToInsert = currentSelectedGlucoseMeasurement;
                    editGlucoseMeasurement.ShowDialog();
                }
                else
                    App.ShowOkMsg(Application.Current.Resources["UpdateValidation"].ToString());
            }
            catch (Exception ex) { GeneralMethods.HandleError(ex); }
        }

        private void dgGlucoseMeasurement_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            GlucoseMeasurement glucoseMeasurement = e.Row.DataContext as GlucoseMeasurement;
            // Rows with a measurement date after the current time get an AliceBlue background;
            // both branches set a brush, so each row gets a background of its own.
            if (glucoseMeasurement.MeasurementDate > DateTime.Now)
                e.Row.Background = new SolidColorBrush(Colors.AliceBlue);
            else
                e.Row.Background = new SolidColorBrush(Colors.Transparent);
        }

        void editGlucoseMeasurement_OnUpdate(object sender, RoutedEventArgs e)
        {
            // Passes the dialog's update on with null sender and args, so subscribers cannot rely
            // on either.
            if (OnGlucoseUpdate != null)
                OnGlucoseUpdate(null, null);
        }

        private void btnGlucoseInfo_Click(object sender, RoutedEventArgs e)
        {
            chGlucoseInfo glucoseInfo = new chGlucoseInfo();
            // Opens a modal information window each time the button is clicked.
            glucoseInfo.ShowDialog();
        }

        private void btnGlucoseInfo_MouseLeave(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Arrow;
        }

        private void btnGlucoseInfo_MouseEnter(object sender, MouseEventArgs e)
        {
            // The hand cursor shows while the pointer is over the info button; MouseLeave sets the
            // arrow back.
            Cursor = Cursors.Hand;
        }

        public void ShowStressLevelForAdvanceUser()
        {
            if (GeneralDeclaration.currentPatientDetails != null && GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
            }
            else
            {
            }
        }
        public bool isAllDataSelected()
        {
            // Returns true when no row is unchecked, which includes an empty list. For example,
            // three rows with one unchecked give a count of 1, so the result is false.
            return (from t in dgGlucoseMeasurement.ItemsSource as List<GlucoseMeasurement> where !t.IsChecked select t.GlucoseMeasurementID).ToList().Count > 0 ? false : true;
        }
    }
}
