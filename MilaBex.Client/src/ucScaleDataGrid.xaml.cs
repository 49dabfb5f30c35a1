/*
 * Shows one patient's scale measurements in a WPF DataGrid in one of two modes, chosen by
 * gridOwner: a data tab that reloads from the service, or a data-transfer view that edits rows in
 * memory. On Loaded and on every rebind, the column headers follow the imperial or metric setting,
 * and the advanced columns are shown or hidden by the patient's user level. Double-clicking a row
 * opens the edit dialog. In DataTab mode its OnUpdate reloads through scaleData.FillData; in
 * DataTransfer mode its OnMemoryUpdate patches the bound list and rebinds copies through
 * UpdateListForBinding and UpdateGridSource. The header checkbox and the row checkboxes keep each
 * item's CheckAll and IsChecked flags in step, and SingleRecordUnselected passes a one-shot signal
 * between their handlers.
 */
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using MilaBex.Service;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace MilaBex.Client
{
    /// <summary>
    ///   Interaction logic for ucScaleDataGrid.xaml
    /// </summary>
    public partial class ucScaleDataGrid : UserControl
    {
        /// <summary>
        /// Updated on every selection change and null when no row is selected; the double-click
        /// handler edits this exact object, not a copy.
        /// </summary>
        private ScaleMeasurement currentSelectedScaleMeasurement;
        /// <summary>
        /// Kept in a field because editData_OnMemoryUpdate reads editData.measure after the dialog
        /// raises its event.
        /// </summary>
        private chAddEditScaleMeasurement editData;
        /// <summary>
        /// Set to true by each in-memory edit; nothing in this control resets it.
        /// </summary>
        public bool IsDataChanged = false;
        /// <summary>
        /// Must be assigned in DataTab mode, because UpdateGridSource toggles its grid and message
        /// label and editAnalysis_OnUpdate calls its FillData.
        /// </summary>
        public ucScaleData scaleData;
        public chScaleShowDataTransfer scaleDataTransfer;
        /// <summary>
        /// Read in Loaded, UpdateGridSource and the edit handlers, so it must be set before the
        /// control loads and before any data is bound.
        /// </summary>
        public GridOwner gridOwner;
        /// <summary>
        /// One-shot flag: InnerCheckBox_UnChecked sets it just before it clears the header
        /// checkbox, and chkSelectAll_Unchecked consumes it and resets it.
        /// </summary>
        public bool SingleRecordUnselected = false;
        /// <summary>
        /// The sort direction, member path and column index below record the last header click so
        /// that UpdateGridSource can reapply that sort after each rebind in DataTab mode.
        /// </summary>
        public ListSortDirection sortDirection = ListSortDirection.Ascending;
        public string sortColumnName = string.Empty;
        public int sortColumnIndex = 0;

        public ucScaleDataGrid()
        {
            // Headers are not built here; Loaded builds them after the owner has had the chance to
            // set gridOwner.
            InitializeComponent();

            // Attact loaded event
            this.Loaded += new RoutedEventHandler(ucScaleDataGrid_Loaded);
        }

        /// <summary>
        /// Builds a horizontal header of a 16x27 icon followed by text with a 3-pixel left margin,
        /// with the tooltip on the whole panel. Each call returns a new panel, so each column
        /// header gets its own elements.
        /// </summary>
        private StackPanel SetGridHeader(string ImagePath, string Texts, string tooltip)
        {
            StackPanel panel = new StackPanel();

            Image image = new Image();
            image.Height = 27;
            image.Width = 16;
            image.VerticalAlignment = VerticalAlignment.Bottom;
            image.Source = App.GetBitmapImage(ImagePath, UriKind.Relative);
            panel.Children.Add(image);
            panel.Orientation = Orientation.Horizontal;
            panel.VerticalAlignment = VerticalAlignment.Bottom;
            panel.UseLayoutRounding = true;

            TextBlock textBlock = new TextBlock();
            textBlock.VerticalAlignment = VerticalAlignment.Bottom;
            textBlock.Margin = new Thickness(3, 0, 0, 0);
            textBlock.Text = Texts;
            panel.Children.Add(textBlock);
            panel.ToolTip = tooltip;

            return panel;
        }

        // Loaded event

        private void ucScaleDataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // The transfer view hides the checkbox column and the select-all box, and it swaps the
            // count caption for its own resource text.
            if (gridOwner == GridOwner.DataTransfer)
            {
                chkCol.Visibility = Visibility.Hidden;
                chkSelectAll.Visibility = Visibility.Hidden;
                txtblkDataCount.Text = Application.Current.Resources["Analysis_TB_DataCountForDataTransfer"].ToString();
            }
            // The headers follow the unit format, as the DisplayString properties the weight and
            // circumference columns bind do.
            if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))
            {
                // Only the weight column gets an icon header; the waist, hip and target-weight
                // headers are plain resource strings.
                dgWeight.Header = SetGridHeader("/Images\\icon_scaleWeight_PDF.png", Application.Current.Resources["Scale_DG_Pound"].ToString(), Application.Current.Resources["ScaleAddEdit_TB_Weight1"].ToString());
                dgWaistCircumferenceCm.Header = Application.Current.Resources["Scale_DG_WaistCircumferenceInch"].ToString();
                dgHipCircumferenceCm.Header = Application.Current.Resources["Scale_DG_HipCircumferenceInch"].ToString();
                dgTargetWeightColumn.Header = Application.Current.Resources["Scale_DG_TergetWeightPound"].ToString();
            }
            else
            {
                dgWeight.Header = SetGridHeader("/Images\\icon_scaleWeight_PDF.png", Application.Current.Resources["Scale_DG_Kg"].ToString(), Application.Current.Resources["ScaleAddEdit_TB_Weight1"].ToString());
                dgWaistCircumferenceCm.Header = Application.Current.Resources["Scale_DG_WaistCircumference"].ToString();
                dgHipCircumferenceCm.Header = Application.Current.Resources["Scale_DG_HipCircumference"].ToString();
                dgTargetWeightColumn.Header = Application.Current.Resources["Scale_DG_TergetWeightKg"].ToString();
            }
        }

        // this event is used to sort the grid

        private void dgDataArea_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // The column's SortDirection still holds the state from before this click, so the
            // handler flips it to record the direction the grid is about to apply. For example,
            // Ascending is stored as Descending, and an unsorted column (null) is stored as
            // Ascending. The event is not marked handled, so the grid's default sort still runs.
            if (e.Column.SortDirection != null)
            {
                sortDirection = (ListSortDirection)e.Column.SortDirection;
                if (sortDirection.Equals(ListSortDirection.Ascending))
                    sortDirection = ListSortDirection.Descending;
                else sortDirection = ListSortDirection.Ascending;
            }
            else sortDirection = ListSortDirection.Ascending;

            // SortMemberPath is saved because UpdateGridSource builds a SortDescription from it.
            sortColumnName = e.Column.SortMemberPath;
            // DisplayIndex is saved and later used as an index into Columns when the sort arrow is
            // restored.
            sortColumnIndex = e.Column.DisplayIndex;
        }

        /// <summary>
        /// Applies a dialog edit to the bound list in memory and marks the data as changed.
        /// </summary>
        private void editData_OnMemoryUpdate(object sender, RoutedEventArgs e)
        {
            IsDataChanged = true;
            var scaleMeasurements = new List<ScaleMeasurement>();
            scaleMeasurements = dgDataArea.ItemsSource as List<ScaleMeasurement>;
            // The row is matched on TempScaleMeasurementId rather than ScaleMeasurementID.
            // FirstOrDefault yields null when no row matches, and the assignments below then
            // throw.
            ScaleMeasurement mMeasure = scaleMeasurements.Where(m => m.TempScaleMeasurementId == editData.measure.TempScaleMeasurementId).FirstOrDefault();

            mMeasure.MeasurementDate = editData.measure.MeasurementDate;
            mMeasure.MeasurementTime = editData.measure.MeasurementTime;
            mMeasure.IncludeInGraph = editData.measure.IncludeInGraph;
            mMeasure.CommentWithMedication = editData.measure.Comment;
            mMeasure.IsUpdatedManually = editData.measure.IsUpdatedManually;
            mMeasure.MeasurementMedicationRefToInsert = editData.measure.MeasurementMedicationRefToInsert;
            // CommentWithMedication is rebuilt here. With comment "after run" and medications A
            // and B it becomes "after run / A; B". With no comment it becomes "A; B", and with no
            // medications it is the comment alone.
            if (editData.measure.MeasurementMedicationRefToInsert != null && editData.measure.MeasurementMedicationRefToInsert.Any())
            {
                List<string> names = editData.measure.MeasurementMedicationRefToInsert.Select(t => t.MedicationName).ToList();
                string additional = string.Empty;
                if (names != null && names.Any())
                {
                    foreach (string name in names)
                    {
                        // The separator goes before every name except the first, so no trailing ";
                        // " is left.
                        if (!string.IsNullOrEmpty(additional))
                            additional += "; ";
                        additional += name;
                    }
                    if (!string.IsNullOrEmpty(mMeasure.Comment))
                        additional = mMeasure.Comment + " / " + additional;
                }
                mMeasure.CommentWithMedication = additional;
            }
            else
                mMeasure.CommentWithMedication = mMeasure.Comment;
            // Rebinding with fresh copies, rather than the same list instance, makes the grid
            // regenerate its rows and show the patched values.
            UpdateListForBinding(scaleMeasurements);
        }

        /// <summary>
        /// Makes a field-by-field copy of each measurement and binds the copies. Any property
        /// missing from this list is lost on rebind: IsChecked is not copied, while CheckAll is.
        /// The medication list is shared by reference, not cloned.
        /// </summary>
        private void UpdateListForBinding(List<ScaleMeasurement> scaleMeasurements)
        {
            var tempScaleMeasurements = new List<ScaleMeasurement>();
            foreach (ScaleMeasurement scaleMeasurement in scaleMeasurements)
            {
                var temp = new ScaleMeasurement();
                temp.ActivityGrade = scaleMeasurement.ActivityGrade;
                temp.AMRKCal = scaleMeasurement.AMRKCal;
                temp.BMI = scaleMeasurement.BMI;
                temp.BMRKCal = scaleMeasurement.BMRKCal;
                temp.BodyFatPct = scaleMeasurement.BodyFatPct;
                temp.BodyFatPctLower = scaleMeasurement.BodyFatPctLower;
                temp.BodyFatPctUpper = scaleMeasurement.BodyFatPctUpper;
                temp.BoneMassKg = scaleMeasurement.BoneMassKg;
                temp.BoneMassPound = scaleMeasurement.BoneMassPound;
                temp.CheckAll = scaleMeasurement.CheckAll;
                temp.Comment = scaleMeasurement.Comment;
                temp.DataTransferUnit = scaleMeasurement.DataTransferUnit;
                temp.DeviceId = scaleMeasurement.DeviceId;
                temp.HipCircumferenceCm = scaleMeasurement.HipCircumferenceCm;
                temp.HipCircumferenceInches = scaleMeasurement.HipCircumferenceInches;
                temp.IdealWeight = scaleMeasurement.IdealWeight;
                temp.IncludeInGraph = scaleMeasurement.IncludeInGraph;
                temp.IsAddMode = scaleMeasurement.IsAddMode;
                temp.IsAddedManually = scaleMeasurement.IsAddedManually;
                temp.IsUpdatedManually = scaleMeasurement.IsUpdatedManually;
                temp.MeasurementDate = scaleMeasurement.MeasurementDate;
                temp.MeasurementTime = scaleMeasurement.MeasurementTime;
                temp.MusclePct = scaleMeasurement.MusclePct;
                temp.MusclePctLower = scaleMeasurement.MusclePctLower;
                temp.MusclePctUpper = scaleMeasurement.MusclePctUpper;
                temp.PatientId = scaleMeasurement.PatientId;
                temp.ScaleMeasurementID = scaleMeasurement.ScaleMeasurementID;
                temp.StressLevel = scaleMeasurement.StressLevel;
                temp.TargetWeightKg = scaleMeasurement.TargetWeightKg;
                temp.TargetWeightPound = scaleMeasurement.TargetWeightPound;
                temp.TempScaleMeasurementId = scaleMeasurement.TempScaleMeasurementId;
                temp.WaistCircumferenceCm = scaleMeasurement.WaistCircumferenceCm;
                temp.WaistCircumferenceInches = scaleMeasurement.WaistCircumferenceInches;
                temp.WaterPct = scaleMeasurement.WaterPct;
                temp.WeightKg = scaleMeasurement.WeightKg;
                temp.WeightPound = scaleMeasurement.WeightPound;
                temp.WHR = scaleMeasurement.WHR;
                temp.MeasurementMedicationRefToInsert = scaleMeasurement.MeasurementMedicationRefToInsert;
                temp.CommentWithMedication = scaleMeasurement.CommentWithMedication;
                tempScaleMeasurements.Add(temp);
            }
            UpdateGridSource(tempScaleMeasurements);
        }

        /// <summary>
        /// Besides tracking the selected item, this sets the global isGridSelectionChange flag; any
        /// exception goes to the common error handler.
        /// </summary>
        private void dgDataArea_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                currentSelectedScaleMeasurement = dgDataArea.SelectedItem as ScaleMeasurement;
                GeneralDeclaration.isGridSelectionChange = true;
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// Sets both CheckAll and IsChecked on every item. Items.Refresh makes the checkbox cells
        /// re-read those values; with no list bound, nothing happens.
        /// </summary>
        private void chkSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            var scaleMeasurements = dgDataArea.ItemsSource as List<ScaleMeasurement>;
            if (scaleMeasurements != null)
            {
                foreach (ScaleMeasurement scaleMeasurement in scaleMeasurements)
                {
                    scaleMeasurement.CheckAll = true;
                    scaleMeasurement.IsChecked = true;
                }
                dgDataArea.Items.Refresh();
            }
        }

        /// <summary>
        /// A manual uncheck clears every row. An uncheck triggered by InnerCheckBox_UnChecked
        /// leaves the other rows checked and only clears the flag.
        /// </summary>
        private void chkSelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!SingleRecordUnselected)
            {
                var scaleMeasurements = dgDataArea.ItemsSource as List<ScaleMeasurement>;
                if (scaleMeasurements != null)
                {
                    foreach (ScaleMeasurement scaleMeasurement in scaleMeasurements)
                    {
                        scaleMeasurement.CheckAll = false;
                        scaleMeasurement.IsChecked = false;
                    }
                    dgDataArea.Items.Refresh();
                }
            }
            else
            {
                // Reset the flag that was set when a single item was unselected.
                SingleRecordUnselected = false;
            }
        }

        //Editing records on double click
        private void dgDataArea_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Opens the edit dialog modally on the selected item itself, first setting IsAddMode
            // to false on it, and wires both the save-based and the memory-based completion
            // handlers. In DataTransfer mode the dialog is switched to "MemoryUpdate" and gets the
            // row's pending medications. With no selection, a validation message is shown instead.
            try
            {
                if (currentSelectedScaleMeasurement != null)
                {
                    editData = new chAddEditScaleMeasurement();
                    editData.measure = currentSelectedScaleMeasurement;
                    editData.measure.IsAddMode = false;
                    editData.OnUpdate += new RoutedEventHandler(editAnalysis_OnUpdate);
                    editData.OnMemoryUpdate += new RoutedEventHandler(editData_OnMemoryUpdate);
                    if (gridOwner == GridOwner.DataTransfer)
                    {
                        editData.operationMode = "MemoryUpdate";
                        editData.memoryUpdatedMedications = currentSelectedScaleMeasurement.MeasurementMedicationRefToInsert;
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

        // After completion of Edit process
        private void editAnalysis_OnUpdate(object sender, RoutedEventArgs e)
        {
            // In DataTab mode the grid is reloaded for the global date range. DataTransfer mode
            // does nothing here, because its edits arrive through editData_OnMemoryUpdate.
            if (gridOwner == GridOwner.DataTab)
            {
                scaleData.FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate); // For Manual Editing
            }
            else if (gridOwner == GridOwner.DataTransfer)
            {
            }
        }

        private void dgDataArea_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Rows whose measurement date is later than the current date and time, including later
            // today, are tinted AliceBlue. The else branch resets the background so that a row
            // container reused for another item does not keep an old tint.
            var data = e.Row.DataContext as ScaleMeasurement;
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
            // Only when the header is unchecked does this recompute it; the header becomes checked
            // once no item has CheckAll false.
            if (!chkSelectAll.IsChecked.Value)
                chkSelectAll.IsChecked = isAllDataSelected();
        }

        private void InnerCheckBox_UnChecked(object sender, RoutedEventArgs e)
        {
            // The flag must be set before IsChecked is cleared, because the header's Unchecked
            // handler runs during that assignment and reads the flag.
            if (chkSelectAll.IsChecked.Value)
            {
                //this flag is used to prevent chkSelectAll_Unchecked event
                SingleRecordUnselected = true;
                chkSelectAll.IsChecked = false;
            }
        }

        /// <summary>
        /// Rebinds the grid with a new list. Clearing the header first runs chkSelectAll_Unchecked
        /// against the old list whenever the header was checked.
        /// </summary>
        public void UpdateGridSource(List<ScaleMeasurement> measure)
        {
            chkSelectAll.IsChecked = false;
            dgDataArea.ItemsSource = null;
            if (gridOwner == GridOwner.DataTab)
            {
                // A null and an empty list are treated alike: the count reads "0", the grid is
                // collapsed, and the parent's no-data label is shown.
                if (measure == null || measure.Count == 0)
                {
                    txtblkCount.Text = "0";
                    scaleData.ucScaleDataGrid.Visibility = Visibility.Collapsed;
                    scaleData.lblMsg.Visibility = Visibility.Visible;
                }
                else
                {
                    scaleData.ucScaleDataGrid.Visibility = Visibility.Visible;
                    scaleData.lblMsg.Visibility = Visibility.Collapsed;
                    dgDataArea.ItemsSource = measure;
                    // An empty sortColumnName means no header has been clicked yet; otherwise the
                    // saved sort is added, applied and marked on the column.
                    if (sortColumnName != "")
                    {
                        dgDataArea.Items.SortDescriptions.Add(new SortDescription(sortColumnName, sortDirection));
                        dgDataArea.Items.Refresh();
                        dgDataArea.Columns[sortColumnIndex].SortDirection = sortDirection;
                    }
                    // The count text starts with a space, unlike the "0" written in the empty
                    // case.
                    txtblkCount.Text = " " + measure.Count;
                }

                // The busy indicator is cleared only in DataTab mode, whether or not data was
                // found.
                App.ShowHideBusyIndicator(false);
            }
            else if (gridOwner == GridOwner.DataTransfer)
            {
                // The transfer view skips the empty check, the sort restore and the count, and
                // simply binds the list.
                dgDataArea.ItemsSource = null;
                dgDataArea.ItemsSource = measure;
            }
            // This runs in both modes, so the bone-mass header and the advanced columns are
            // refreshed on every rebind.
            ShowStressLevelForAdvanceUser();
        }

        /// <summary>
        /// Loads the current patient's measurements for a date range from the service. A null bound
        /// becomes DateTime.MinValue through Convert.ToDateTime, and an empty result is returned as
        /// null, not as an empty list.
        /// </summary>
        public List<ScaleMeasurement> GetFilteredData(DateTime? fromDate, DateTime? toDate)
        {
            var measures = new List<ScaleMeasurement>();
            var scaleMeasurementService = new ScaleMeasurementService();
            measures = scaleMeasurementService.GetScaleMeasurementsByPatientIdWithDateRange(GeneralDeclaration.currentSelectedPatientId, Convert.ToDateTime(fromDate), Convert.ToDateTime(toDate), false);
            if (measures != null && measures.Count > 0)
            {
                return measures;
            }
            return null;
        }

        // This method is used to show stress level for only Advance users

        public void ShowStressLevelForAdvanceUser()
        {
            // Besides the user-level columns, this sets the bone-mass header to pounds or
            // kilograms in the same way Loaded sets the weight header.
            if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))
            {
                dgBoneMass.Header = SetGridHeader("/Images\\icon_scaleBone_PDF.png", Application.Current.Resources["Scale_DG_Pound"].ToString(), Application.Current.Resources["ScaleAddEdit_TT_BoneMass"].ToString());
            }
            else
            {
                dgBoneMass.Header = SetGridHeader("/Images\\icon_scaleBone_PDF.png", Application.Current.Resources["Scale_DG_Kg"].ToString(), Application.Current.Resources["ScaleAddEdit_TT_BoneMass"].ToString());
            }
            // The user level is compared to the Advanced enum name without regard to case. When no
            // patient is loaded, the basic layout applies.
            if (GeneralDeclaration.currentPatientDetails != null && GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                // Advanced users see thirteen extra columns and a different comment header; the
                // else branch hides the same thirteen columns.
                dgComment.Header = Application.Current.Resources["Scale_DG_Comment"].ToString();
                dgBodyFatPctUpper.Visibility = Visibility.Visible;
                dgBodyFatDown.Visibility = Visibility.Visible;
                dgWaterPct.Visibility = Visibility.Visible;
                dgMusclePct.Visibility = Visibility.Visible;
                dgMusclePctUpper.Visibility = Visibility.Visible;
                dgMusclePctLower.Visibility = Visibility.Visible;
                dgBoneMass.Visibility = Visibility.Visible;
                dgBMRKCal.Visibility = Visibility.Visible;
                dgAMRKCal.Visibility = Visibility.Visible;
                dgActivityGrade.Visibility = Visibility.Visible;
                dgWaistCircumferenceCm.Visibility = Visibility.Visible;
                dgHipCircumferenceCm.Visibility = Visibility.Visible;
                dgWHR.Visibility = Visibility.Visible;
            }
            else
            {
                dgComment.Header = Application.Current.Resources["Scale_DG_CommentBasic"].ToString();
                dgBodyFatPctUpper.Visibility = Visibility.Hidden;
                dgBodyFatDown.Visibility = Visibility.Hidden;
                dgWaterPct.Visibility = Visibility.Hidden;
                dgMusclePct.Visibility = Visibility.Hidden;
                dgMusclePctUpper.Visibility = Visibility.Hidden;
                dgMusclePctLower.Visibility = Visibility.Hidden;
                dgBoneMass.Visibility = Visibility.Hidden;
                dgBMRKCal.Visibility = Visibility.Hidden;
                dgAMRKCal.Visibility = Visibility.Hidden;
                dgActivityGrade.Visibility = Visibility.Hidden;
                dgWaistCircumferenceCm.Visibility = Visibility.Hidden;
                dgHipCircumferenceCm.Visibility = Visibility.Hidden;
                dgWHR.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Returns true when no bound item has CheckAll false, so an empty list counts as all
        /// selected.
        /// </summary>
        public bool isAllDataSelected()
        {
            return (((dgDataArea.ItemsSource as List<ScaleMeasurement>).Where(t => t.CheckAll == false)).Select(t => t.ScaleMeasurementID).ToList()
             .Count > 0) ? false : true;
        }
    }
}
