/*
 * Shows the selected patient's glucose measurements for the date range held in GeneralDeclaration,
 * and lets the user add, delete and export them and link medications to them. Three
 * BackgroundWorker instances, created in the Loaded handler, do the slow work: one loads
 * medications and the filtered measurements, one deletes the checked rows, and one writes the
 * Excel file. Each path that changes data ends in FillData, which starts the load worker only when
 * neither that worker nor the shared busy indicator is busy; the loaded list is then handed to
 * UpdateGridSource on the UI thread. The grid's checked rows are the selection for delete and
 * medication linking. Fields such as measurementsToDelete, excelFileName and excelVersion carry
 * state from a click handler to the worker it starts and on to that worker's completion handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MilaBex.Client.HelperClasses;
using MilaBex.Core;
using static MilaBex.Core.Enums;
using MilaBex.Service;
using Microsoft.Win32;
using MilaBex.Core.Entity;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucGlucoseData.xaml
    /// </summary>
    public partial class ucGlucoseData : UserControl
    {
        #region Variable Declaration

        /// <summary>
        /// Created in the Loaded handler, so FillData and everything that calls it rely on the
        /// control having been loaded first.
        /// </summary>
        BackgroundWorker fillGridWorker;
        GlucoseMeasurementService glucoseMeasurementService;
        /// <summary>
        /// Created at the start of the export DoWork and used again in its completion handler to
        /// open the written file.
        /// </summary>
        clsExcelReport objExcelReport;
        /// <summary>
        /// Shown by btnExcelExport_Click just before the export worker starts, and closed first
        /// thing in the worker's completion handler.
        /// </summary>
        chDataTransferProgress dataTransferProgressWindow;
        private BackgroundWorker exportExcelWorker;
        private BackgroundWorker DataDeleteWorker;
        /// <summary>
        /// Set from the save dialog, passed to the export, possibly replaced by the path the export
        /// returns, and finally opened or reported to the user.
        /// </summary>
        private string excelFileName;
        /// <summary>
        /// Third dot-separated part of the registered Excel version string, or 0 when Excel is not
        /// registered; SaveDialog uses it to choose .xlsx or .xls and to build the file name.
        /// </summary>
        int excelVersion = 0;
        /// <summary>
        /// The same version as text, kept so every Excel error log entry can include it.
        /// </summary>
        private string excelVersionKey;
        Type officeType;
        SaveFileDialog saveFileDialog;
        /// <summary>
        /// Kept as a field so addMeasurementMedicationRef_OnInsert can read the dialog's final
        /// operationMode to pick its success message.
        /// </summary>
        chMeasurementMedicationRef measurementMedicationRef;
        /// <summary>
        /// Built by the delete click. The delete worker reads it, and the completion handler uses
        /// its count to choose between the singular and plural message.
        /// </summary>
        List<GlucoseMeasurement> measurementsToDelete;
        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of ucGlucoseData
        /// </summary>
        public ucGlucoseData()
        {
            this.InitializeComponent();

            // The workers and the grid update handler are set up in the Loaded handler, not here.
            this.Loaded += new RoutedEventHandler(ucGlucoseData_Loaded);
        }
        #endregion

        #region Events

        /// <summary>
        /// Handles the Loaded event of the ucGlucoseData control. if selected patient has no data from device and selected patient is not current patient
        /// </summary>
        /// <param name="sender">
        /// Sender object
        /// </param>
        /// <param name="e">
        /// RoutedEventArgs e
        /// </param>
        private void ucGlucoseData_Loaded(object sender, RoutedEventArgs e)
        {
            // Publishes this control through App.glucoseData; if the sender is not a
            // ucGlucoseData, the cast stores null.
            if (sender != null)
                App.glucoseData = sender as ucGlucoseData;

            this.glucoseDataGrid.gridOwner = GridOwner.DataTab;

            fillGridWorker = new BackgroundWorker();
            fillGridWorker.DoWork += new DoWorkEventHandler(fillGridWorker_DoWork);
            fillGridWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(fillGridWorker_RunWorkerCompleted);

            exportExcelWorker = new BackgroundWorker();
            // Lets the worker call ReportProgress; the ProgressChanged handler passes any reported
            // percentage on to the progress window.
            exportExcelWorker.WorkerReportsProgress = true;
            exportExcelWorker.DoWork += new DoWorkEventHandler(exportExcelWorker_DoWork);
            exportExcelWorker.ProgressChanged += new ProgressChangedEventHandler(exportExcelWorker_ProgressChanged);
            exportExcelWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(exportExcelWorker_RunWorkerCompleted);

            DataDeleteWorker = new BackgroundWorker();
            DataDeleteWorker.DoWork += DataDeleteWorker_DoWork;
            DataDeleteWorker.RunWorkerCompleted += DataDeleteWorker_RunWorkerCompleted;

            // When the embedded grid reports a change, the list is reloaded with the current
            // global date range.
            glucoseDataGrid.OnGlucoseUpdate += new RoutedEventHandler(glucoseDataGrid_OnGlucoseUpdate);
        }

        void glucoseDataGrid_OnGlucoseUpdate(object sender, RoutedEventArgs e)
        {
            // The arguments are the global range, and the load worker itself also reads
            // GeneralDeclaration.FromDate and ToDate.
            FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

        /// <summary>
        /// Handles the DoWork event of the fillGridWorker control.
        /// </summary>
        /// <param name="sender">
        /// Sender object
        /// </param>
        /// <param name="e">
        /// DoWorkEventArgs e
        /// </param>
        private void fillGridWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // A pool thread's culture is not necessarily the UI thread's, so the startup
                // culture is set before any service call formats or parses values.
                System.Threading.Thread.CurrentThread.CurrentCulture = GeneralDeclaration.startupCultureInfo;
                
                HelperClass _helperClass = new HelperClass();
                // Medication data is selected first, for all users and then for the selected
                // patient, before the measurement query runs in the same pass.
                _helperClass.SelectMedicationForAllUsers(MedicationDataType.All);
                _helperClass.SelectMedicationAndMedicationRefByPatientId(GeneralDeclaration.currentSelectedPatientId);

                // Result is either a list with at least one measurement or null, because
                // GetFilteredData returns null for an empty result.
                e.Result = GetFilteredData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
            }
            catch (Exception ex)
            {
                // The exception is caught here, so the completion handler still runs with a null
                // Result and Error left null. The grid then shows its empty state, which also
                // hides the busy indicator.
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// Handles the RunWorkerCompleted event of the fillGridWorker control.
        /// </summary>
        /// <param name="sender">
        /// Sender object
        /// </param>
        /// <param name="e">
        /// RunWorkerCompletedEventArgs e
        /// </param>
        private void fillGridWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Reading Result is possible because DoWork never lets an exception escape, so
                // Error stays null. The update is queued on the Dispatcher and runs after this
                // handler returns.
                Dispatcher.BeginInvoke(new Action<List<GlucoseMeasurement>>(UpdateGridSource), e.Result);
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// Runs on a pool thread. Without a registered Excel it writes the file through
        /// ExportUserDetail; otherwise it reads the version and calls SaveDataToExcel. Any
        /// exception that escapes becomes e.Error for the completion handler.
        /// </summary>
        private void exportExcelWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            objExcelReport = new clsExcelReport();
            var _patientService = new PatientService();
            var _patient = _patientService.SelectPatientByID(GeneralDeclaration.currentSelectedPatientId);

            // GetTypeFromProgID returns null when the ProgID is not registered on the machine,
            // which selects the export path that does not use Excel.
            officeType = Type.GetTypeFromProgID("Excel.Application");
            if (officeType == null)
            {
                ExcelExportMethods _excelExportMethod = new ExcelExportMethods();
                _excelExportMethod.ExportUserDetail(_patient, ExcelExportPageName.GlucoseMeasurement.ToString(), GeneralDeclaration.FromDate, GeneralDeclaration.ToDate, excelFileName);
            }
            else
            {
                excelVersionKey = string.Empty;
                // Reads the default value of HKCR\Excel.Application\CurVer, a string of the form
                // Excel.Application.N. The third dot-separated part, N, becomes excelVersion. A
                // missing key or a value with fewer parts throws here, and the exception ends up
                // in e.Error.
                var key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("Excel.Application", false).OpenSubKey("CurVer", false);
                excelVersionKey = key.GetValue("").ToString();
                excelVersionKey = excelVersionKey.Split('.')[2].ToString();
                excelVersion = Convert.ToInt32(excelVersionKey);
                // Logs the detected version with no exception, so later error entries can be
                // matched to it.
                HelperMethods.ExcelErrorLog(GeneralDeclaration.excelErrorLogFileName.ToString(), null, excelVersionKey);

                try
                {
                    // A patient id of 0 or less, or a patient the service does not return, gives a
                    // message instead of an export.
                    if (GeneralDeclaration.currentSelectedPatientId > 0)
                    {
                        if (_patient != null)
                        {
                            ExcelExportMethods _excelExportMethod = new ExcelExportMethods();
                            // The export may return a different path than the one chosen, and the
                            // completion handler opens whichever path is stored here.
                            excelFileName = _excelExportMethod.SaveDataToExcel(_patient, ExcelExportPageName.GlucoseMeasurement.ToString(), GeneralDeclaration.FromDate, GeneralDeclaration.ToDate, excelFileName);
                        }
                        else
                        {
                            App.ShowOkMsg(Application.Current.Resources["DownloadDataNotAvailable"].ToString());
                        }
                    }
                    else
                    {
                        App.ShowOkMsg(Application.Current.Resources["DownloadValidation"].ToString());
                    }
                }
                catch (Exception ex)
                {
                    HelperMethods.ExcelErrorLog(GeneralDeclaration.excelErrorLogFileName.ToString(), ex, excelVersionKey);
                    // Rethrown after logging so the worker completes with e.Error set, and the
                    // user sees the Excel error message.
                    throw;
                }
            }
        }

        private void exportExcelWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                // A failure to update the bar is logged and shown to the user, and the export
                // itself continues.
                dataTransferProgressWindow.SetProgressBarValue(e.ProgressPercentage);
            }
            catch (Exception ex)
            {
                HelperMethods.ExcelErrorLog(GeneralDeclaration.excelErrorLogFileName.ToString(), ex, excelVersionKey);
                App.ShowErrorMsg(Application.Current.Resources["ErrorOccurForExcel"].ToString(), "");
            }
        }

        private void exportExcelWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // The progress window is closed before any outcome is checked, so it closes on
                // success and on failure alike.
                dataTransferProgressWindow.Close();
                if (e.Error != null)
                {
                    App.ShowErrorMsg(Application.Current.Resources["ErrorOccurForExcel"].ToString(), "");
                    return;
                }
                try
                {
                    // If the file cannot be opened, the user is told where it was saved instead:
                    // the [path] token in the resource text is replaced with excelFileName.
                    objExcelReport.OpenExcelFile(excelFileName);
                }
                catch(Exception)
                {
                    App.ShowOkMsg(Application.Current.Resources["ExcelExportPath"].ToString().Replace("[path]", excelFileName));
                }
            }
            catch (Exception ex)
            {
                HelperMethods.ExcelErrorLog(GeneralDeclaration.excelErrorLogFileName.ToString(), ex, excelVersionKey);
                App.ShowErrorMsg(Application.Current.Resources["ErrorOccurForExcel"].ToString(), "");
            }
        }

        private void DataDeleteWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The busy indicator must be hidden before the reload at the end, because FillData
            // starts nothing while it is showing; in the reverse order the list would not refresh.
            App.ShowHideBusyIndicator(false);
            // A failed delete leaves no count and the worker has already reported the error, so
            // no message is shown; the list is reloaded either way.
            if (e.Result != null)
            {
                var result = e.Result.ToString();

                // The message wording follows how many rows were selected, and the number shown is
                // the service's result. For example, with three rows checked and a result of 3,
                // the text is "3 " followed by the MultipleMeasurementDelete text.
                if (measurementsToDelete.Count == 1)
                    App.ShowOkMsg(result + " " + Application.Current.Resources["SingleMeasurementDelete"].ToString());
                else
                    App.ShowOkMsg(result + " " + Application.Current.Resources["MultipleMeasurementDelete"].ToString());
            }

            // Reloads the list with the current range, whether or not the delete succeeded.
            btnSearch_Click(sender, null);
        }
        private void DataDeleteWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = GeneralDeclaration.startupCultureInfo;
                glucoseMeasurementService = new GlucoseMeasurementService();
                // The list was fully built on the UI thread before RunWorkerAsync. If the call
                // throws, Result stays null and the completion handler shows no count.
                e.Result = glucoseMeasurementService.DeleteGlucoseMeasurementList(measurementsToDelete);
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }
        /// <summary>
        /// Handles the MouseLeftButtonDown event of the imgAdd control.
        /// </summary>
        /// <param name="sender">
        /// Sender object
        /// </param>
        /// <param name="e">
        /// MouseButtonEventArgs e
        /// </param>
        private void imgAdd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opens the add dialog modally; its OnInsert event reloads the list once a measurement
            // has been saved.
            chAddEditGlucoseMeasurements _addEditGlucoseMeasurements = new chAddEditGlucoseMeasurements();
            _addEditGlucoseMeasurements.operationMode = chAddEditGlucoseMeasurements.OperationMode.Add;
            _addEditGlucoseMeasurements.OnInsert += new RoutedEventHandler(addGlucoseMeasurement_OnInsert); 
            _addEditGlucoseMeasurements.ShowDialog();
        }
        private void imgAddMedication_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            HelperClass _helperClas = new HelperClass();
            // Linking needs at least one medication for the current user; otherwise only a warning
            // is shown.
            bool medicationExists = _helperClas.CheckIfMedicationExistsForCurrentUser();

            if (medicationExists)
            {
                measurementMedicationRef = new chMeasurementMedicationRef();
                // Starts as MultiEdit and is switched to Edit when exactly one row is checked, and
                // addMeasurementMedicationRef_OnInsert later reads that mode.
                measurementMedicationRef.operationMode = chMeasurementMedicationRef.OperationMode.MultiEdit;
                // ItemsSource is null after an empty load, and in that case the click does
                // nothing.
                var searchList = glucoseDataGrid.dgGlucoseMeasurement.ItemsSource as List<GlucoseMeasurement>;
                if (searchList != null)
                {
                    // Both selections below take the checked rows of the same list in the same
                    // order.
                    List<int> measurementIds = searchList.Where(data => data.IsChecked).Select(data => data.GlucoseMeasurementID).ToList();
                    List<List<int>> medicationIds = searchList.Where(data => data.IsChecked).Select(data => data.MedicineIds).ToList();

                    if (measurementIds.Count < 1)
                    {
                        App.ShowWarningMsg(Application.Current.Resources["SelectMeasurementForMedicationWarning"].ToString());
                        return;
                    }
                    else if (measurementIds.Count == 1)
                    {
                        var measurementId = measurementIds.FirstOrDefault();
                        measurementMedicationRef.operationMode = chMeasurementMedicationRef.OperationMode.Edit;
                        // For a single measurement, the dialog is preloaded with that
                        // measurement's existing links from the current user's global reference
                        // list.
                        measurementMedicationRef.selectedMedications = GeneralDeclaration.measurementMedicationRefForCurrentUser.Where(t => t.GlucoseMeasurementId == measurementId).ToList();
                        measurementMedicationRef.measurementID = measurementId;
                    }
                    else
                    {
                        measurementMedicationRef.parentDeviceClass = DeviceClassName.BloodGlucoseMonitor;
                        measurementMedicationRef.measurementIds = new List<int>();
                        measurementMedicationRef.measurementIds.AddRange(measurementIds);
                    }

                    measurementMedicationRef.parentDeviceClass = DeviceClassName.BloodGlucoseMonitor;
                    // A new dialog is created on each click, so the handler is attached only to
                    // this instance.
                    measurementMedicationRef.OnInsert += new RoutedEventHandler(addMeasurementMedicationRef_OnInsert);
                    measurementMedicationRef.ShowDialog();
                }
            }
            else
            {
                App.ShowWarningMsg(Application.Current.Resources["NoMedicationError"].ToString());
            }
        }

        /// <summary>
        /// Adds the glucose measurement_ on insert.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void addGlucoseMeasurement_OnInsert(object sender, RoutedEventArgs e)
        {
            btnSearch_Click(sender, e);
        }

        /// <summary>
        /// Adds the measurement medication ref_ on insert.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void addMeasurementMedicationRef_OnInsert(object sender, RoutedEventArgs e)
        {
            // Edit mode means a single measurement was linked; any other mode is reported with the
            // multiple-link message.
            if (measurementMedicationRef.operationMode == chMeasurementMedicationRef.OperationMode.Edit)
            {
                App.ShowOkMsg(Application.Current.Resources["MeasurementMedicationRef_SingleMedicationLinkSuccessMessage"].ToString());
            }
            else
            {
                App.ShowOkMsg(Application.Current.Resources["MeasurementMedicationRef_MultipleMedicationLinkSuccessMessage"].ToString());
            }

            btnSearch_Click(sender, e);
        }

        /// <summary>
        /// Handles the MouseEnter event of the imgDelete control.
        /// </summary>
        /// <param name="sender">
        /// Sender object
        /// </param>
        /// <param name="e">
        /// MouseEventArgs e
        /// </param>
        private void imgDelete_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = System.Windows.Input.Cursors.Hand;
        }

        /// <summary>
        /// Handles the MouseLeave event of the imgDelete control.
        /// </summary>
        /// <param name="sender">
        /// Sender object
        /// </param>
        /// <param name="e">
        /// MouseEventArgs e
        /// </param>
        private void imgDelete_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        /// <summary>
        /// Handles the MouseLeftButtonDown event of the imgDelete control.
        /// </summary>
        /// <param name="sender">
        /// Sender object
        /// </param>
        /// <param name="e">
        /// MouseButtonEventArgs e
        /// </param>
        private void imgDelete_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The grid's current ItemsSource is the source of the checked rows; it is null
                // after an empty load.
                var searchList = glucoseDataGrid.dgGlucoseMeasurement.ItemsSource as List<GlucoseMeasurement>;
                if (searchList != null)
                {
                    // Only the id and a newly built UpdatedSource are copied into new objects.
                    // UpdatedSource combines the PC prefix, the release version, the device id and
                    // the row's own Source.
                    measurementsToDelete = searchList.Where(data => data.IsChecked).Select(data => new GlucoseMeasurement
                    {
                        GlucoseMeasurementID = data.GlucoseMeasurementID,
                        UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, data.Source)
                    }).ToList();

                    if (measurementsToDelete.Count < 1)
                    {
                        App.ShowWarningMsg(Application.Current.Resources["SelectMeasurementWarning"].ToString());
                    }
                    else
                    {
                        // After confirmation, the busy indicator goes up before the worker starts,
                        // and the completion handler takes it down again.
                        bool result = App.ShowYesNoMsg(Application.Current.Resources["ConfirmMeasurementDelete"].ToString(), "");
                        if (result)
                        {
                            App.ShowHideBusyIndicator(true);
                            DataDeleteWorker.RunWorkerAsync();
                        }
                    }
                }
                else
                    App.ShowWarningMsg(Application.Current.Resources["NoMeasurementsFoundToDelete"].ToString());

                // Puts back the arrow cursor that MouseEnter had replaced with the hand.
                this.Cursor = System.Windows.Input.Cursors.Arrow;
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Handles the Click event of the btnSearch control.
        /// </summary>
        /// <param name="sender">
        /// Sender object
        /// </param>
        /// <param name="e">
        /// RoutedEventArgs e
        /// </param>
        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// Handles the Click event of the btnExcelExport control.
        /// Excel File Export
        /// </summary>
        /// <param name="sender">
        /// Sender object
        /// </param>
        /// <param name="e">
        /// RoutedEventArgs e
        /// </param>
        private void btnExcelExport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The same registry version lookup as in the export worker. It runs here so the
                // file extension and the suggested name are known before the dialog opens; 0 means
                // no Excel.
                officeType = Type.GetTypeFromProgID("Excel.Application");
                if (officeType == null)
                {
                    excelVersion = 0;
                }
                else
                {
                    var key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("Excel.Application", false).OpenSubKey("CurVer", false);
                    excelVersionKey = key.GetValue("").ToString();
                    excelVersionKey = excelVersionKey.Split('.')[2].ToString();
                    excelVersion = Convert.ToInt32(excelVersionKey);
                }
                // SaveDialog also stores the dialog in saveFileDialog, which the next line reads;
                // only true (OK) continues, while false or null does nothing.
                var _SaveFileDialog = SaveDialog();
                    if (_SaveFileDialog == true)
                    {
                        excelFileName = saveFileDialog.FileName;
                        try
                        {
                            // Shown with Show, not ShowDialog, so the UI thread stays free to run
                            // the worker's progress and completion handlers.
                            dataTransferProgressWindow = new chDataTransferProgress();
                            dataTransferProgressWindow.lblProgress.Text = Application.Current.Resources["Analysis_LBL_Progress"].ToString();
                            dataTransferProgressWindow.Show();

                            // RunWorkerAsync throws InvalidOperationException while an earlier
                            // export is still running; that lands in the catch below and is
                            // reported as an Excel error.
                            exportExcelWorker.RunWorkerAsync();
                        }
                        catch (Exception ex)
                        {
                            HelperMethods.ExcelErrorLog(GeneralDeclaration.excelErrorLogFileName.ToString(), ex, excelVersionKey);
                            App.ShowErrorMsg(Application.Current.Resources["ErrorOccurForExcel"].ToString(), "");
                        }
                    }

            }
            catch (Exception ex)
            {
                HelperMethods.ExcelErrorLog(GeneralDeclaration.excelErrorLogFileName.ToString(), ex, excelVersionKey);
                App.ShowErrorMsg(Application.Current.Resources["ErrorOccurForExcel"].ToString(), "");
            }
        }

        /// <summary>
        /// Does the page load.
        /// </summary>
        public void DoPageLoad()
        {
            // The search filter is initialised first, and the list is then loaded with the global
            // range.
            searchFilter.DoPageLoad();
            FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

        /// <summary>
        /// Fills the data.
        /// </summary>
        /// <param name="fromDate">From date.</param>
        /// <param name="toDate">To date.</param>
        public void FillData(DateTime fromDate, DateTime toDate)
        {
            // The request is dropped, not queued, while a load is running or the shared busy
            // indicator is showing, for example during a delete.
            if (fillGridWorker.IsBusy != true)
            {
                if (App.busyIndicator.IsBusy != true)
                {
                    App.busyIndicator.BusyContent = Application.Current.Resources["BusyIndicator_Loading"];
                    App.ShowHideBusyIndicator(true);

                    // No argument is passed, because the worker reads the global date range
                    // itself.
                    fillGridWorker.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// Updates the grid source.
        /// </summary>
        /// <param name="glucoseMeasures">The glucose measures.</param>
        public void UpdateGridSource(List<GlucoseMeasurement> glucoseMeasures)
        {
            // Clears select-all and reruns the grid's own Loaded logic before the rows are
            // replaced.
            glucoseDataGrid.chkSelectAll.IsChecked = false;
            glucoseDataGrid.ucGlucoseDataGrid_Loaded(null, null);
            // Clearing ItemsSource first means the empty branch leaves no stale rows, and the
            // other branch binds the new list to a clean view.
            glucoseDataGrid.dgGlucoseMeasurement.ItemsSource = null;
            // A null list, which GetFilteredData returns for no data, and an empty list are both
            // shown as the empty state with the message label.
            if (glucoseMeasures == null || glucoseMeasures.Count == 0)
            {
                glucoseDataGrid.txtblkCount.Text = "0";
                gridGlucoseDataGrid.Visibility = Visibility.Collapsed;
                txtblkDataCount.Visibility = Visibility.Collapsed;
                txtblkCount.Visibility = Visibility.Collapsed;
                imgAddMedication.Visibility = Visibility.Collapsed;

                lblMsg.Visibility = Visibility.Visible;
            }
            else
            {
                gridGlucoseDataGrid.Visibility = Visibility.Visible;
                txtblkDataCount.Visibility = Visibility.Visible;
                txtblkCount.Visibility = Visibility.Visible;
                imgAddMedication.Visibility = Visibility.Visible;

                lblMsg.Visibility = Visibility.Collapsed;

                glucoseDataGrid.dgGlucoseMeasurement.ItemsSource = glucoseMeasures;

                // An empty sortColumnName means no sort. Otherwise the remembered column and
                // direction are added to the new view, and the header arrow at sortColumnIndex is
                // set to match.
                if (glucoseDataGrid.sortColumnName != "")
                {
                    glucoseDataGrid.dgGlucoseMeasurement.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription(glucoseDataGrid.sortColumnName, glucoseDataGrid.sortDirection));
                    glucoseDataGrid.dgGlucoseMeasurement.Items.Refresh();

                    glucoseDataGrid.dgGlucoseMeasurement.Columns[glucoseDataGrid.sortColumnIndex].SortDirection = glucoseDataGrid.sortDirection;
                }

                // The count is written with a leading space, e.g. 12 rows gives " 12".
                glucoseDataGrid.txtblkCount.Text = " " + glucoseMeasures.Count;

            }
            App.ShowHideBusyIndicator(false);
            // This runs last, so it decides the add-medication icon: Advanced users (compared
            // case-insensitively) see it even in the empty state, and everyone else never sees it.
            if (GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
                imgAddMedication.Visibility = Visibility.Visible;
            else
                imgAddMedication.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Gets the filtered data from global list based on selected patient.
        /// </summary>
        /// <param name="fromDate">From date.</param>
        /// <param name="toDate">To date.</param>
        /// <returns>Returns glucose measurements from global list based on selected patient.</returns>
        public List<GlucoseMeasurement> GetFilteredData(DateTime? fromDate, DateTime? toDate)
        {
            List<GlucoseMeasurement> glucoseMeasures = new List<GlucoseMeasurement>();

            ///glucose measurements will be fetched from DB and not from Global List
            GlucoseMeasurementService glucoseMeasurementService = new GlucoseMeasurementService();
            // A null date bound would become DateTime.MinValue through Convert.ToDateTime.
            glucoseMeasures = glucoseMeasurementService.GetGlucoseMeasurementsByPatientIdWithDateRange(GeneralDeclaration.currentSelectedPatientId, Convert.ToDateTime(fromDate), Convert.ToDateTime(toDate), false, "");


            // No rows returns null, not an empty list, and UpdateGridSource handles both cases the
            // same way.
            if (glucoseMeasures != null && glucoseMeasures.Count > 0)
            {
                MedicationService _medicationService = new MedicationService();
                foreach (GlucoseMeasurement _measurement in glucoseMeasures)
                {
                    // The day-period label is a resource looked up by the key the helper builds
                    // from the duration setting id (0 when null) and the numeric Marking value.
                    _measurement.DayDuration = Application.Current.Resources[HelperMethods.GetDurationForGlucoseMeasurements(_measurement.DeviceClassDurationSettingId.GetValueOrDefault(), (int)_measurement.Marking).ToString()].ToString();
                    // Every row starts unchecked, so no earlier selection carries over to a
                    // reload.
                    _measurement.IsChecked = false;

                    string sugarLevelStringFormat = string.Empty;
                    decimal _maxGlucoseValue = 0;
                    decimal _minGlucoseValue = 0;

                    // mg/dL values are shown with no decimals (N0) and mmol/L values with one
                    // (N1), each checked against its own bounds. If the unit matches neither, the
                    // format is empty and both bounds stay 0.
                    if (GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit.Equals(GlucoseUnit.mg_dL.ToString()))
                    {
                        sugarLevelStringFormat = "N0";
                        _maxGlucoseValue = GeneralDeclaration.glucoseMgDlMaxValue;
                        _minGlucoseValue = GeneralDeclaration.glucoseMgDlMinValue;
                    }
                    else if (GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit.Equals(GlucoseUnit.mmol_L.ToString()))
                    {
                        sugarLevelStringFormat = "N1";
                        _maxGlucoseValue = GeneralDeclaration.glucoseMmolMaxValue;
                        _minGlucoseValue = GeneralDeclaration.glucoseMmolMinValue;
                    }

                    // Values above the unit's maximum show the High text and values below its
                    // minimum show the Low text. Values in range are formatted in the app culture,
                    // e.g. 123.4 mg/dL with N0 gives "123", and 5.54 mmol/L with N1 gives "5.5",
                    // with the culture's decimal separator.
                    if (Convert.ToDecimal(_measurement.SugarLevelForSettingsUnit) > _maxGlucoseValue)
                        _measurement.SugarLevelStringForSettingsUnit = Application.Current.Resources["Glucose_SugarLevel_High"].ToString();
                    else if (Convert.ToDecimal(_measurement.SugarLevelForSettingsUnit) < _minGlucoseValue)
                        _measurement.SugarLevelStringForSettingsUnit = Application.Current.Resources["Glucose_SugarLevel_Low"].ToString();
                    else
                        _measurement.SugarLevelStringForSettingsUnit = Convert.ToDecimal(_measurement.SugarLevelForSettingsUnit).ToString(sugarLevelStringFormat, GeneralDeclaration.CurrentAppCultureInfo);
                }
                // The same list instances are returned, now with their display fields filled in.
                return glucoseMeasures;
            }
            return null;
        }

        public bool? SaveDialog()
        {

            // The dialog is kept in a field because btnExcelExport_Click reads FileName from it
            // after this method returns.
            saveFileDialog = new SaveFileDialog();
            saveFileDialog.InitialDirectory = Environment.GetFolderPath
           (Environment.SpecialFolder.DesktopDirectory);
            // The file name is built from the first two space-separated words of the patient's
            // full name; a name with one word gets an empty last name.
            saveFileDialog.FileName = ExcelExportMethods.GetFileName(GeneralDeclaration.currentPatientDetails.FullName.Split(' ')[0].ToString(), GeneralDeclaration.currentPatientDetails.FullName.Split(' ').ElementAtOrDefault(1) ?? string.Empty, ExcelExportPageName.GlucoseMeasurement.ToString(), excelVersion);

            // A version above the GeneralDeclaration.ExcelVersion threshold gets .xlsx, and any
            // other version gets .xls. The same test below picks the matching filter.
            if (excelVersion > GeneralDeclaration.ExcelVersion)
                saveFileDialog.DefaultExt = ".xlsx";
            else
                saveFileDialog.DefaultExt = ".xls";

            if (excelVersion > GeneralDeclaration.ExcelVersion)
                saveFileDialog.Filter = "(*.xlsx)|*.xlsx|All files (*.*)|*.*";
            else
                saveFileDialog.Filter = "(*.xls)|*.xls|All files (*.*)|*.*";

            // FilterIndex is 1-based, so this selects the Excel pattern, the first entry in the
            // filter.
            saveFileDialog.FilterIndex = 1;
            // RestoreDirectory puts the process's current directory back after the dialog closes.
            saveFileDialog.RestoreDirectory = true;

            // Returns true when the user confirms a file name and false when the user cancels.
            return saveFileDialog.ShowDialog();
        }
        #endregion
    }
}
