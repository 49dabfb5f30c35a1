#region USING DIRECTIVES

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using MilaBex.Service;

#endregion 

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucTemperatureDataGrid.xaml
    /// </summary>
    public partial class ucTemperatureDataGrid : UserControl
    {
        #region FIELDS

        private TemperatureMeasurement currentSelectedTemperatureMeasurement;
        private chAddEditTemperatureMeasurement editData;
        public bool IsDataChanged = false;
        public bool SingleRecordUnselected = false;
        public ListSortDirection sortDirection = ListSortDirection.Ascending;
        public string sortColumnName = string.Empty;
        public int sortColumnIndex = 0;
        public ucTemperatureData temperatureData;
        public GridOwner gridOwner;

        #endregion

        #region CONST

        public ucTemperatureDataGrid()
        {
            InitializeComponent();

            #region EVENT HANDLERS

            Loaded += ucTemperatureDataGrid_Loaded;

            #endregion
            dgDataArea.Visibility = System.Windows.Visibility.Visible;

        }

        #endregion

        #region METHODS

        /// <summary>
        /// Sets the grid header.
        /// </summary>
        /// <param name="ImagePath">The image path.</param>
        /// <param name="Texts">The texts.</param>
        /// <param name="tooltip">The tooltip.</param>
        /// <returns></returns>
        private StackPanel SetGridHeader(string ImagePath, string Texts, string tooltip)
        {

            // This builds a column header from an icon, a label and a tooltip.
            StackPanel imgHeader = new StackPanel();
            imgHeader.Children.Add(new Image()
            {
                Height = 27,
                Width = 16,
                VerticalAlignment = VerticalAlignment.Bottom,
                Source = App.GetBitmapImage(ImagePath, UriKind.Relative)
            });
            imgHeader.Orientation = Orientation.Horizontal;
            imgHeader.VerticalAlignment = VerticalAlignment.Bottom;
            imgHeader.UseLayoutRounding = true;
            imgHeader.Children.Add(new TextBlock()
            {
                VerticalAlignment = VerticalAlignment.Bottom,
                Margin = new Thickness(3, 0, 0, 0),
                Text = Texts
            });
            imgHeader.ToolTip = tooltip;

            return imgHeader;
        }

        /// <summary>
        /// Handles the Loaded event of the ucTemperatureDataGrid control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        void ucTemperatureDataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // In the MemoryApp_Store screen the tick column and the header box are hidden, and the
            // count label uses the data-transfer text.
            if (gridOwner == GridOwner.DataTransfer)
            {
                chkCol.Visibility = System.Windows.Visibility.Hidden;
                chkSelectAll.Visibility = System.Windows.Visibility.Hidden;
                txtblkDataCount.Text = Application.Current.Resources["Analysis_TB_DataCountForDataTransfer"].ToString();
            }
            dgWeight.Header = SetGridHeader("/Images/Devices/Temperature_Thumbnail.png", Application.Current.Resources["Temperature"].ToString(), Application.Current.Resources["Temperature_Value"].ToString());
        }

        /// <summary>
        /// Handles the Sorting event of the dgDataArea control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DataGridSortingEventArgs"/> instance containing the event data.</param>
        private void dgDataArea_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // The event fires before the grid flips the column's direction, so the stored
            // direction is the one the column is about to take. A column with no direction yet
            // always starts Ascending; Ascending becomes Descending and Descending becomes
            // Ascending.
            if (e.Column.SortDirection != null)
            {
                this.sortDirection = (ListSortDirection)e.Column.SortDirection;
                if (this.sortDirection.Equals(ListSortDirection.Ascending))
                    this.sortDirection = ListSortDirection.Descending;
                else
                    this.sortDirection = ListSortDirection.Ascending;
            }
            else
                this.sortDirection = ListSortDirection.Ascending;

            // Name and display index are kept so UpdateGridSource can apply the same sort again
            // after the items are replaced.
            this.sortColumnName = e.Column.SortMemberPath;
            this.sortColumnIndex = e.Column.DisplayIndex;
        }

        /// <summary>
        /// Handles the OnMemoryUpdate event of the editData control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        void editData_OnMemoryUpdate(object sender, RoutedEventArgs e)
        {
            // The grid's own list is changed in place, so the edit shows up without reloading from
            // TemperatureService. This relies on ItemsSource being a List<TemperatureMeasurement>
            // that holds a row with the edited ID.
            IsDataChanged = true;
            List<TemperatureMeasurement> datagridSource = new List<TemperatureMeasurement>();
            datagridSource = dgDataArea.ItemsSource as List<TemperatureMeasurement>;

            TemperatureMeasurement measurement = datagridSource.Where(m => m.TemperatureMeasurementID == editData.measure.TemperatureMeasurementID).FirstOrDefault();
            measurement.MeasurementDate = editData.measure.MeasurementDate;
            measurement.IncludeInGraph = editData.measure.IncludeInGraph;
            // This first sets the display text to the plain comment; when medications are present
            // it is rebuilt below.
            measurement.CommentWithMedication = editData.measure.Comment;
            measurement.IsUpdatedManually = editData.measure.IsUpdatedManually;
            measurement.MeasurementMedicationRefToInsert = editData.measure.MeasurementMedicationRefToInsert;
            if (editData.measure.MeasurementMedicationRefToInsert != null && editData.measure.MeasurementMedicationRefToInsert.Any())
            {
                // Medication names are joined with "; ", and an existing comment is put in front
                // with " / ". For example, comment "fever", medications A and B give "fever / A;
                // B".
                List<string> currentMedicationNames = editData.measure.MeasurementMedicationRefToInsert.Select(t => t.MedicationName).ToList();
                string nameMedication = string.Empty;
                if (currentMedicationNames != null && currentMedicationNames.Any())
                {
                    foreach (string item in currentMedicationNames)
                    {
                        if (!string.IsNullOrEmpty(nameMedication))
                            nameMedication = nameMedication + "; ";
                        nameMedication = nameMedication + item;
                    }
                    // The prefix is taken from measurement.Comment, which is not copied from
                    // editData above, while the no-medication case reads editData.measure.Comment.
                    if (!string.IsNullOrEmpty(measurement.Comment))
                        nameMedication = measurement.Comment + " / " + nameMedication;
                }
                measurement.CommentWithMedication = nameMedication;
            }
            else
                measurement.CommentWithMedication = measurement.Comment;
        }

        /// <summary>
        /// Handles the SelectionChanged event of the dgDataArea control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void dgDataArea_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                currentSelectedTemperatureMeasurement = dgDataArea.SelectedItem as TemperatureMeasurement;
                GeneralDeclaration.isGridSelectionChange = true;
                
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// Handles the Checked event of the chkSelectAll control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void chkSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            List<TemperatureMeasurement> gridItemSource = dgDataArea.ItemsSource as List<TemperatureMeasurement>;
            if (gridItemSource != null)
            {
                foreach (TemperatureMeasurement measure in gridItemSource)
                {
                    measure.CheckAll = true;
                    measure.IsChecked = true;
                }
                // Refresh redraws the rows so their templates pick up the new CheckAll values.
                // CheckAll is what the row checkbox binds to; IsChecked is kept the same alongside
                // it.
                dgDataArea.Items.Refresh();
            }
        }

        /// <summary>
        /// Handles the Unchecked event of the chkSelectAll control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void chkSelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            // When the uncheck came from a single row (SingleRecordUnselected set in
            // InnerCheckBox_UnChecked), only the header box clears and the flag is reset; the
            // other rows keep their ticks. Otherwise every row is unticked.
            if (!this.SingleRecordUnselected)
            {
                List<TemperatureMeasurement> gridItemSource = dgDataArea.ItemsSource as List<TemperatureMeasurement>;
                if (gridItemSource != null)
                {
                    foreach (TemperatureMeasurement measure in gridItemSource)
                    {
                        measure.CheckAll = false;
                        measure.IsChecked = false;
                    }
                    dgDataArea.Items.Refresh();
                }
            }
            else
            {
                this.SingleRecordUnselected = false;
            }
        }

        /// <summary>
        /// Handles the MouseDoubleClick event of the datagrid control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void dgDataArea_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The current row comes from SelectionChanged. If nothing is selected, a message
                // asks for a selection and no dialog opens.
                if (currentSelectedTemperatureMeasurement != null)
                {
                    editData = new chAddEditTemperatureMeasurement();
                    // The dialog is given the row object itself, not a copy, so IsAddMode and any
                    // changes made in the dialog land on the object shown in the grid.
                    editData.measure = currentSelectedTemperatureMeasurement;


                    editData.measure.IsAddMode = false;
                    editData.OnUpdate += editAnalysis_OnUpdate;
                    editData.OnMemoryUpdate += editData_OnMemoryUpdate;
                    // In the MemoryApp_Store screen the dialog works in "MemoryUpdate" mode and
                    // starts from the medications already held on the row; the other screen is
                    // refreshed through OnUpdate.
                    if (gridOwner == GridOwner.DataTransfer)
                    {
                        editData.operationMode = "MemoryUpdate";
                        editData.memoryUpdatedMedications = currentSelectedTemperatureMeasurement.MeasurementMedicationRefToInsert;
                    }
                  
                    editData.ShowDialog();
                }
                else
                {
                    App.ShowOkMsg(Application.Current.Resources["UpdateValidation"].ToString());
                }
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// Handles the OnUpdate event of the editAnalysis control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void editAnalysis_OnUpdate(object sender, RoutedEventArgs e)
        {
            // After a saved edit, only the BeurereACAreaView screen reloads data, for the shared
            // FromDate and ToDate range.
            if (gridOwner == GridOwner.DataTab)
            {
                temperatureData.FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
            }
        }

        /// <summary>
        /// Handles the LoadingRow event of the dgDataArea control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DataGridRowEventArgs"/> instance containing the event data.</param>
        private void dgDataArea_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            TemperatureMeasurement tempMeasure = e.Row.DataContext as TemperatureMeasurement;
            // Readings dated after the current local time get an AliceBlue background. Because
            // rows are recycled, every other row is given Transparent explicitly, so it does not
            // keep the colour of a reused row.
            if (tempMeasure.MeasurementDate > System.DateTime.Now)
            {
                e.Row.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.AliceBlue);
            }
            else
            {
                e.Row.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Transparent);
            }

            
        }

        /// <summary>
        /// Handles the Checked event of the InnerCheckBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void InnerCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Fills the header box only once every row is ticked; when it is already ticked
            // nothing changes, since ticking one more row cannot alter "all selected".
            if (!this.chkSelectAll.IsChecked.Value)
                chkSelectAll.IsChecked = isAllDataSelected();
        }

        /// <summary>
        /// Handles the UnChecked event of the InnerCheckBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void InnerCheckBox_UnChecked(object sender, RoutedEventArgs e)
        {
            // A row was unticked while the header box was ticked, so the header must clear.
            // SingleRecordUnselected is set first so that chkSelectAll_Unchecked, which fires from
            // the next line, leaves the other rows' ticks alone.
            if (this.chkSelectAll.IsChecked.Value)
            {
                this.SingleRecordUnselected = true;
                chkSelectAll.IsChecked = false;
            }
        }

        /// <summary>
        /// Updates the grid source.
        /// </summary>
        /// <param name="measure">The measure.</param>
        public void UpdateGridSource(List<TemperatureMeasurement> measure)
        {
            // The header box is cleared before ItemsSource is replaced; it cannot stay ticked for
            // rows that have not been ticked yet.
            chkSelectAll.IsChecked = false;
            dgDataArea.ItemsSource = null;

            if (gridOwner == GridOwner.DataTab)
            {
                // An empty or null list hides the grid and shows lblMsg on the owning
                // ucTemperatureData in its place, with a count of "0".
                if (measure == null || measure.Count == 0)
                {
                    txtblkCount.Text = "0";
                    temperatureData.ucTemperatureDataGrid.Visibility = Visibility.Hidden;
                    temperatureData.lblMsg.Visibility = Visibility.Visible;
                }
                else
                {
                    temperatureData.ucTemperatureDataGrid.Visibility = Visibility.Visible;
                    temperatureData.lblMsg.Visibility = Visibility.Hidden;
                    dgDataArea.ItemsSource = measure;
                    // Sorting is applied again only when a column was sorted earlier. The
                    // SortDescription is added on each reload, and the column arrow is set by hand
                    // because assigning SortDescriptions does not draw it.
                    if (this.sortColumnName != "")
                    {
                        dgDataArea.Items.SortDescriptions.Add(new SortDescription(this.sortColumnName, sortDirection));
                        dgDataArea.Items.Refresh();
                        // sortColumnIndex comes from DisplayIndex but is used as a position in
                        // Columns; these agree only while the column order is unchanged.
                        dgDataArea.Columns[this.sortColumnIndex].SortDirection = this.sortDirection;
                    }
                    txtblkCount.Text = " " + measure.Count.ToString();

                }
                // The busy indicator is turned off only on the BeurereACAreaView path.
                App.ShowHideBusyIndicator(false);
            }
            else if (gridOwner == GridOwner.DataTransfer)
            {
                dgDataArea.ItemsSource = null;
                dgDataArea.ItemsSource = measure;

            }

            ShowStressLevelForAdvanceUser();
        }

        /// <summary>
        /// Gets the filtered data.
        /// </summary>
        /// <param name="fromDate">From date.</param>
        /// <param name="toDate">To date.</param>
        /// <returns></returns>
        public List<TemperatureMeasurement> GetFilteredData(DateTime? fromDate, DateTime? toDate)
        {
            List<TemperatureMeasurement> measure = new List<TemperatureMeasurement>();
            TemperatureService temperatureService = new TemperatureService();
            // Convert.ToDateTime turns a null date into DateTime.MinValue, so a missing bound is
            // passed on as the minimum date instead of null.
            measure = temperatureService.SelectTemperatureMeasurementsByPatientIdWithDateRange(GeneralDeclaration.currentSelectedPatientId, Convert.ToDateTime(fromDate), Convert.ToDateTime(toDate));
            return measure;
        }

        /// <summary>
        /// Shows the stress level for advance user.
        /// </summary>
        public void ShowStressLevelForAdvanceUser()
        {
            // The comment header text depends on the patient's UserLevel: Advanced, matched
            // without regard to case, gets the full header; no patient or any other level gets the
            // basic one.
            if (GeneralDeclaration.currentPatientDetails != null && GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                dgComment.Header = Application.Current.Resources["Scale_DG_Comment"].ToString();
            }
            else
            {
                dgComment.Header = Application.Current.Resources["Scale_DG_CommentBasic"].ToString();
            }
        }

        /// <summary>
        /// Determines whether [is all data selected].
        /// </summary>
        /// <returns></returns>
        public bool isAllDataSelected()
        {
            // True when no row has CheckAll false; an empty list also counts as all selected.
            // ItemsSource must be a List<TemperatureMeasurement>.
            return (((dgDataArea.ItemsSource as List<TemperatureMeasurement>).Where(t => t.CheckAll == false).Select(t => t.TemperatureMeasurementID).ToList()).Count <= 0);
        }

        /// <summary>
        /// Handles the MouseLeftButtonDown event of the EditImg control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void EditImg_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Used from an edit image inside a row; the image's DataContext is the reading to
                // open. This does the same as the double-click path.
                Image img = (Image)sender;
                currentSelectedTemperatureMeasurement = img.DataContext as TemperatureMeasurement;
                if (currentSelectedTemperatureMeasurement != null)
                {
                    editData = new chAddEditTemperatureMeasurement();
                    editData.measure = currentSelectedTemperatureMeasurement;


                    editData.measure.IsAddMode = false;
                    editData.OnUpdate += editAnalysis_OnUpdate;
                    editData.OnMemoryUpdate += editData_OnMemoryUpdate;
                    if (gridOwner == GridOwner.DataTransfer)
                    {
                        editData.operationMode = "MemoryUpdate";
                        editData.memoryUpdatedMedications = currentSelectedTemperatureMeasurement.MeasurementMedicationRefToInsert;
                    }
                  
                    editData.ShowDialog();
                }
                else
                {
                    App.ShowOkMsg(Application.Current.Resources["UpdateValidation"].ToString());
                }
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        #endregion
    }
}
