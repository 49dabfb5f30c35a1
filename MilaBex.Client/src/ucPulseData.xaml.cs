/*
 * A WPF user control that shows the selected patient's pulse measurements in a grid and lets the
 * user add, delete, link medication to, and export them to Excel. Slow work runs on
 * BackgroundWorkers created in the Loaded handler. The fill worker refreshes medication data and
 * the filtered measurements, then hands the list back to the grid through the Dispatcher. The
 * delete worker removes checked rows, and the export worker writes the Excel file. Add, delete and
 * medication-linking paths end by calling FillData with the global date range. FillData and the
 * click handlers dereference those workers, so Loaded must have run first.
 */
using MilaBex.Core;
using MilaBex.Core.Entity;
using MilaBex.Service;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using static MilaBex.Core.Enums;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucPulseData.xaml
    /// </summary>
    public partial class ucPulseData : UserControl
    {
        #region Variables

        /// <summary>
        /// Created by the export worker and used by its completed handler to open the written file.
        /// </summary>
        Core.clsExcelReport objExcelReport;
        /// <summary>
        /// Excel's major version read from the registry, or 0 when no Excel ProgID is registered;
        /// SaveDialog uses it to choose between .xls and .xlsx.
        /// </summary>
        int excelVersion = 0;
        /// <summary>
        /// Shown when an export starts and closed in exportExcelWorker_RunWorkerCompleted.
        /// </summary>
        chDataTransferProgress dataTransferProgressWindow;
        BackgroundWorker exportExcelWorker;
        BackgroundWorker fillGridWorker;
        BackgroundWorker deleteSleepDataWorker;
        BackgroundWorker deletePUDataWorker;
        /// <summary>
        /// Path picked in the save dialog; the Excel export path can replace it with the path
        /// returned by SaveDataToExcel.
        /// </summary>
        string excelFileName;
        PulseService ps;
        /// <summary>
        /// Third dot-separated segment of the registry CurVer value, also written to the Excel
        /// error log.
        /// </summary>
        string excelVersionKey;
        Type officeType;
        SaveFileDialog saveFileDialog;
        /// <summary>
        /// Kept as a field so addBloodPressureMeasurement_OnInsert can read the operation mode of
        /// the dialog that raised it.
        /// </summary>
        chMeasurementMedicationRef measurementMedicationRef;
        /// <summary>
        /// Built on the UI thread before the delete worker starts; DoWork sends it to the service
        /// and the completed handler reads its count.
        /// </summary>
        List<PulseMeasurements> measurementsToDelete;
        #endregion

        #region Constructors

        public ucPulseData()
        {
            InitializeComponent();
            // Gives the embedded grid a back reference to this control.
            PulseDataGrid.pulseData = this;
            Loaded += new RoutedEventHandler(ucPulseData_Loaded);
        }

        #endregion

        #region Events

        public void ucPulseData_Loaded(object sender, RoutedEventArgs e)
        {
            // sender is this control, so the cast registers it as App.pulseData for other code to
            // reach.
            if (sender != null)
                App.pulseData = sender as ucPulseData;

            PulseDataGrid.gridOwner = GridOwner.DataTab;

            // The service and all workers are created here rather than in the constructor, so
            // anything that starts a worker before Loaded would find it null.
            ps = new PulseService();

            exportExcelWorker = new BackgroundWorker();
            // Only the export worker is set to report progress.
            exportExcelWorker.WorkerReportsProgress = true;
            exportExcelWorker.DoWork += new DoWorkEventHandler(exportExcelWorker_DoWork);
            exportExcelWorker.ProgressChanged += new ProgressChangedEventHandler(exportExcelWorker_ProgressChanged);
            exportExcelWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(exportExcelWorker_RunWorkerCompleted);

            fillGridWorker = new BackgroundWorker();
            fillGridWorker.DoWork += new DoWorkEventHandler(fillGridWorker_DoWork);
            fillGridWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(fillGridWorker_RunWorkerCompleted);

            deletePUDataWorker = new BackgroundWorker();
            deletePUDataWorker.DoWork += new DoWorkEventHandler(deletePUDataWorker_DoWork);
            deletePUDataWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(deletePUDataWorker_RunWorkerCompleted);

            // The add-medicine image is shown only when the current user's level string equals
            // Advanced, ignoring case.
            if (GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                imgAddMedicine.Visibility = Visibility.Visible;
            }
            else
            {
                imgAddMedicine.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Hides the busy indicator that imgDelete_MouseLeftButtonDown showed, then picks the
        /// singular or plural success message by how many rows were sent, prefixed with the
        /// service's returned value.
        /// </summary>
        void deletePUDataWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            App.ShowHideBusyIndicator(false);
            
            //success msg
            if (e.Error != null)
                GeneralMethods.HandleError(e.Error);
            else if (measurementsToDelete.Count == 1)
                App.ShowOkMsg(e.Result + " " + Application.Current.Resources["SinglePOMeasurementDelete"].ToString());
            else
                App.ShowOkMsg(e.Result + " " + Application.Current.Resources["MultiplePOMeasurementDelete"].ToString());

            // Runs after both success and error, so the grid is reloaded even when the deletion
            // failed.
            FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

        void deletePUDataWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Worker code runs on a thread-pool thread, so the culture captured at startup is
            // applied before the service call.
            Thread.CurrentThread.CurrentCulture = GeneralDeclaration.startupCultureInfo;            
            // The service's return value is stored as a string and becomes the prefix of the
            // success message.
            e.Result = (ps.DeleteSelectedPUMeasurements(measurementsToDelete)).ToString();
        }

        /// <summary>
        /// Creating EXCEL.
        /// </summary>
        private void btnExcelExport_Click(object sender, RoutedEventArgs e)
        {
            // Probes for an installed Excel by ProgID; a null type means none is registered and
            // the version stays 0.
            officeType = Type.GetTypeFromProgID("Excel.Application");
            {
                if (officeType == null)
                {
                    excelVersion = 0;
                }
                else
                {
                    //Reference to get the Excel version.

                    RegistryKey rkApp = Registry.ClassesRoot.OpenSubKey("Excel.Application", false).OpenSubKey("CurVer", false);

                    excelVersionKey = rkApp.GetValue("").ToString();
                    // For a CurVer value such as "Excel.Application.16", the split gives "Excel",
                    // "Application", "16", so index 2 yields 16.
                    excelVersionKey = excelVersionKey.Split('.')[2].ToString();
                    excelVersion = Convert.ToInt32(excelVersionKey);
                }
            }
            //Save Dialog
            bool? saveOk = SaveDialog();

            // ShowDialog returns a nullable bool; only true continues, and false or null leave the
            // export unstarted.
            if (saveOk == true)
            {
                // Captured on the UI thread before the worker starts, since the worker reads this
                // field.
                excelFileName = saveFileDialog.FileName;
                try
                {
                    dataTransferProgressWindow = new chDataTransferProgress();
                    dataTransferProgressWindow.lblProgress.Text = Application.Current.Resources["Analysis_LBL_Progress"].ToString();
                    dataTransferProgressWindow.Show();

                    // RunWorkerAsync throws if the export worker is still busy; that exception
                    // lands in the catch below and is logged with the version key.
                    exportExcelWorker.RunWorkerAsync();
                }
                catch (Exception ex)
                {
                    MilaBex.Core.HelperMethods.ExcelErrorLog(MilaBex.Core.GeneralDeclaration.excelErrorLogFileName.ToString(), ex, excelVersionKey);
                    App.ShowErrorMsg(Application.Current.Resources["ErrorOccurForExcel"].ToString(), "");
                }
            }
        }

        /// <summary>
        /// Hover handlers switch between hand and arrow cursors on the delete image.
        /// </summary>
        private void imgDelete_MouseEnter(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Hand;
        }

        private void imgDelete_MouseLeave(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Collects checked grid rows into new PulseMeasurements objects, asks for confirmation,
        /// and starts the delete worker only after the user agrees.
        /// </summary>
        private void imgDelete_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var dataSource = PulseDataGrid.dgDataArea.ItemsSource as List<PulseMeasurements>;

                if (dataSource != null)
                {
                    // Each copy carries only the measurement ID and an UpdatedSource built from
                    // the PC prefix, release version, device ID and the row's existing Source.
                    measurementsToDelete =
                        dataSource.Where(data => data.CheckAll)
                                  .Select(data => new PulseMeasurements()
                                  {

                                      PulseMeasurementID = data.PulseMeasurementID,
                                      UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, data.Source),
                                  })
                                  .ToList();

                    // No checked rows gives a warning and no worker run.
                    if (measurementsToDelete.Count < 1)
                    {
                        App.ShowWarningMsg(Application.Current.Resources["SelectPOMeasurementWarning"].ToString());
                    }
                    else
                    {
                        //confirmation msg
                        bool yesno = App.ShowYesNoMsg(Application.Current.Resources["ConfirmPOMeasurementDelete"].ToString(), "");

                        if (yesno)
                        {
                            // The busy indicator shown here is hidden in
                            // deletePUDataWorker_RunWorkerCompleted.
                            App.ShowHideBusyIndicator(true);
                            deletePUDataWorker.RunWorkerAsync();
                        }
                    }
                }
                else
                {
                    // Reached when ItemsSource is not a List of PulseMeasurements, including when
                    // it is null.
                    App.ShowWarningMsg(Application.Current.Resources["NoPOMeasurementsFoundToDelete"].ToString());
                }

                // Resets the hand cursor set by imgDelete_MouseEnter, since the message boxes can
                // take the pointer off the image without a MouseLeave.
                Cursor = Cursors.Arrow;

            }
            catch (Exception exp)
            {
                GeneralMethods.HandleError(exp);
            }
        }

        /// <summary>
        /// Opens the add dialog modally with a blank measurement for the current patient, marked as
        /// manually added and in add mode; its OnUpdate event reloads the grid.
        /// </summary>
        private void imgAdd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            chAddEditPulse window = new chAddEditPulse();
            window.measure = new PulseMeasurements();

            window.measure.IsAddedManually = true;
            window.measure.IsAddMode = true;

            window.operationMode = "Add";
            window.measure.PatientId = GeneralDeclaration.currentSelectedPatientId;
            window.OnUpdate += new RoutedEventHandler(editAnalysis_OnUpdate);
            window.ShowDialog();

        }

        /// <summary>
        /// Linking needs at least one medication for the current user; zero checked rows warns, one
        /// opens the dialog in Edit mode, and two or more open it in MultiEdit mode.
        /// </summary>
        private void imgAddMedication_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            HelperClasses.HelperClass hc = new HelperClasses.HelperClass();
            bool medicationExists = hc.CheckIfMedicationExistsForCurrentUser();
            if (medicationExists)
            {
                // A new dialog is created on each click and replaces the field, so the OnInsert
                // handler reads the mode of this dialog.
                measurementMedicationRef = new chMeasurementMedicationRef();

                var dataSource = PulseDataGrid.dgDataArea.ItemsSource as List<PulseMeasurements>;

                if (dataSource != null)
                {
                    var measurementIds =
                        dataSource.Where(data => data.CheckAll)
                                  .Select(data => data.PulseMeasurementID)
                                  .ToList();

                    if (measurementIds.Count < 1)
                    {
                        App.ShowWarningMsg(Application.Current.Resources["SelectMeasurementForMedicationWarning"].ToString());
                    }
                    else if (measurementIds.Count == 1)
                    {
                        // The list holds exactly one ID here, so FirstOrDefault returns it.
                        int measurementID = measurementIds.FirstOrDefault();
                        measurementMedicationRef.operationMode = chMeasurementMedicationRef.OperationMode.Edit;
                        // Preselects the medication links already stored for this measurement in
                        // the global reference list.
                        measurementMedicationRef.selectedMedications = MilaBex.Core.GeneralDeclaration.measurementMedicationRefForCurrentUser.Where(t => t.PulseMeasurementID == measurementID).ToList();
                        measurementMedicationRef.measurementID = measurementID;
                        measurementMedicationRef.parentDeviceClass = DeviceClassName.Pulse;
                        measurementMedicationRef.OnInsert += new RoutedEventHandler(addBloodPressureMeasurement_OnInsert);
                        measurementMedicationRef.ShowDialog();
                    }
                    else
                    {
                        measurementMedicationRef.operationMode = chMeasurementMedicationRef.OperationMode.MultiEdit;
                        measurementMedicationRef.parentDeviceClass = DeviceClassName.Pulse;
                        // MultiEdit gets the full list of checked IDs instead of preselected
                        // medications.
                        measurementMedicationRef.measurementIds = new List<int>();
                        measurementMedicationRef.measurementIds.AddRange(measurementIds);
                        measurementMedicationRef.OnInsert += new RoutedEventHandler(addBloodPressureMeasurement_OnInsert);
                        measurementMedicationRef.ShowDialog();
                    }
                }
            }
            else
            {
                App.ShowWarningMsg(Application.Current.Resources["NoMedicationError"].ToString());
            }
        }
        /// <summary>
        /// Edit mode gets the single-link message and any other mode the multiple-link message; the
        /// grid is then reloaded.
        /// </summary>
        void addBloodPressureMeasurement_OnInsert(object sender, RoutedEventArgs e)
        {
            if (measurementMedicationRef.operationMode == chMeasurementMedicationRef.OperationMode.Edit)
            {
                App.ShowOkMsg(Application.Current.Resources["MeasurementMedicationRef_SingleMedicationLinkSuccessMessage"].ToString());
            }
            else
            {
                App.ShowOkMsg(Application.Current.Resources["MeasurementMedicationRef_MultipleMedicationLinkSuccessMessage"].ToString());
            }

            FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

        /// <summary>
        /// fillGridWorker's function
        /// fills the Grid from the database by the dates filtered.
        /// </summary>
        private void fillGridWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {

                // The same startup culture is applied here as in the delete worker.
                Thread.CurrentThread.CurrentCulture = GeneralDeclaration.startupCultureInfo;

                HelperClasses.HelperClass hc = new HelperClasses.HelperClass();
                // Medication lists for all users and the patient's medication references are
                // loaded before the filtered measurements are queried.
                hc.SelectMedicationForAllUsers(Core.Enums.MedicationDataType.All);
                hc.SelectMedicationAndMedicationRefByPatientId(GeneralDeclaration.currentSelectedPatientId);

                // GetFilteredData reads the global From and To dates, which are the same values
                // FillData is called with.
                e.Result = PulseDataGrid.GetFilteredData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
            }
            catch (Exception ex)
            {

                // An exception is handled here, so RunWorkerCompleted sees no Error and a null
                // Result.
                GeneralMethods.HandleError(ex);
            }
        }

       
        void fillGridWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Queues UpdateGridSource on the control's Dispatcher with the worker's list as
                // its argument.
                Dispatcher.BeginInvoke(
                    new Action<List<PulseMeasurements>>(PulseDataGrid.UpdateGridSource),
                    e.Result);
            }
            catch (Exception ex)
            {

                GeneralMethods.HandleError(ex);
            }
        }

        private void exportExcelWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // This local ps is a PatientService and hides the PulseService field of the same name.
            PatientService ps = new PatientService();
            Core.Entity.Patient selectedPatient = ps.SelectPatientByID(GeneralDeclaration.currentSelectedPatientId);

            officeType = Type.GetTypeFromProgID("Excel.Application");
            objExcelReport = new Core.clsExcelReport();
            // Without Excel the detail export still writes to the chosen file; with Excel the
            // version is re-read, logged, and SaveDataToExcel writes the file.
            if (officeType == null)
            {
                //Do the things that can optionally be done without Excel

                HelperClasses.ExcelExportMethods em = new HelperClasses.ExcelExportMethods();
                em.ExportUserDetail(selectedPatient, ExcelExportPageName.PulseMeasurement.ToString(), GeneralDeclaration.FromDate, GeneralDeclaration.ToDate, excelFileName);


            }
            else
            {

                //Reference to get the Excel version.

                excelVersionKey = string.Empty;
                RegistryKey rkApp = Registry.ClassesRoot.OpenSubKey("Excel.Application", false).OpenSubKey("CurVer", false);

                excelVersionKey = rkApp.GetValue("").ToString();
                excelVersionKey = excelVersionKey.Split('.')[2].ToString();
                excelVersion = Convert.ToInt32(excelVersionKey);
                // Logs the detected version with a null exception before any Excel work starts.
                MilaBex.Core.HelperMethods.ExcelErrorLog(MilaBex.Core.GeneralDeclaration.excelErrorLogFileName.ToString(), null, excelVersionKey);
                //Access To Excel
                try
                {
                    // The export needs a positive patient ID and a patient record; otherwise a
                    // message is shown and no file is written.
                    if (MilaBex.Core.GeneralDeclaration.currentSelectedPatientId > 0)
                    {
                        if (selectedPatient != null)
                        {
                            HelperClasses.ExcelExportMethods em = new HelperClasses.ExcelExportMethods();
                            // The returned path replaces excelFileName, so the completed handler
                            // opens whatever file SaveDataToExcel reports.
                            excelFileName = em.SaveDataToExcel(selectedPatient, ExcelExportPageName.PulseMeasurement.ToString(), GeneralDeclaration.FromDate, GeneralDeclaration.ToDate, excelFileName);
                        }
                        else
                            App.ShowOkMsg(Application.Current.Resources["DownloadDataNotAvailable"].ToString());
                    }
                    else
                        App.ShowOkMsg(Application.Current.Resources["DownloadValidation"].ToString());
                }
                catch (Exception ex)
                {
                    MilaBex.Core.HelperMethods.ExcelErrorLog(MilaBex.Core.GeneralDeclaration.excelErrorLogFileName.ToString(), ex, "");
                    // Rethrowing after logging makes e.Error non-null, which the completed handler
                    // turns into an error message.
                    throw;
                }
            }
        }

        private void exportExcelWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                // Failures while updating the progress window are only logged, not shown.
                dataTransferProgressWindow.SetProgressBarValue(e.ProgressPercentage);
            }
            catch (Exception ex)
            {
                Core.HelperMethods.ExcelErrorLog(MilaBex.Core.GeneralDeclaration.excelErrorLogFileName.ToString(), ex,"");
            }
        }

        private void exportExcelWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // The progress window is closed first, so it goes away on both success and error.
                dataTransferProgressWindow.Close();
                if (e.Error != null)
                {
                    App.ShowErrorMsg(Application.Current.Resources["ErrorOccurForExcel"].ToString(), "");
                    return;
                }
                try
                {
                    // Opening the file is tried separately; if it fails, the user is told where
                    // the file was saved instead.
                    objExcelReport.OpenExcelFile(excelFileName);
                }
                catch (Exception ex)
                {
                    // The resource text's "[path]" placeholder is replaced by the saved file path,
                    // e.g. C:\Users\me\Desktop\report.xlsx.
                    App.ShowOkMsg(Application.Current.Resources["ExcelExportPath"].ToString().Replace("[path]", excelFileName));
                }

            }
            catch (Exception ex)
            {

                Core.HelperMethods.ExcelErrorLog(MilaBex.Core.GeneralDeclaration.excelErrorLogFileName.ToString(), ex,"");
                App.ShowErrorMsg(Application.Current.Resources["ErrorOccurForExcel"].ToString(), "");
            }
        }


        #endregion

        #region Methods

        /// <summary>
        /// Called from MainWindow - tabcontol_SelectionChanged();
        /// </summary>
        public void DoPageLoad()
        {
            // The search filter is loaded before the grid is filled with the global date range.
            searchFilter.DoPageLoad();
            FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

        /// <summary>
        /// Called from MainWindow - tabcontol_SelectionChanged();
        /// when DoPageLoad();
        /// </summary>
        /// <param name="fromDate"></param>
        /// <param name="toDate"></param>
        public void FillData(DateTime fromDate, DateTime toDate)
        {
            // The parameters are not passed on; the worker reads GeneralDeclaration.FromDate and
            // ToDate itself.
            if (!fillGridWorker.IsBusy)
            {
                // A request is dropped, not queued, while the fill worker or the app-wide busy
                // indicator is busy; the delete handler hides the indicator before calling here so
                // its reload can start.
                if (!App.busyIndicator.IsBusy)
                {
                    App.busyIndicator.BusyContent = Application.Current.Resources["BusyIndicator_Loading"];
                    App.ShowHideBusyIndicator(true);
                    // The busy indicator shown just above is not hidden by
                    // fillGridWorker_RunWorkerCompleted.
                    fillGridWorker.RunWorkerAsync();//Loading All The Measurement Data According To The Filtered Dates.
                }
            }
        }

        private void editAnalysis_OnUpdate(object sender, RoutedEventArgs e)
        {
            FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

        private void chSleepDataTransfer_OnInsert(object sender, RoutedEventArgs e)
        {
            //re-fill the grid data
            FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

        /// <summary>
        /// Enables the data analysis and distributed analysis tabs.
        /// </summary>
        private void EnableLoadControls()
        {
            // Turns on the data analysis and distributed analysis tabs of the main tab control.
            App.tabControl.tiDataAnalysis.IsEnabled = true;
            App.tabControl.tiDistributedAnalysis.IsEnabled = true;
        }

        /// <summary>
        /// Builds and shows the save dialog on the desktop with a name from the patient's name and
        /// page, returning true on OK and false on cancel.
        /// </summary>
        public bool? SaveDialog()
        {
            saveFileDialog = new SaveFileDialog();

            saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            // The patient's full name is split at spaces into first and last name; a name with no
            // space gets an empty last name.
            saveFileDialog.FileName = HelperClasses.ExcelExportMethods.GetFileName(GeneralDeclaration.currentPatientDetails.FullName.Split(' ')[0].ToString(), GeneralDeclaration.currentPatientDetails.FullName.Split(' ').ElementAtOrDefault(1) ?? string.Empty, ExcelExportPageName.PulseMeasurement.ToString(), excelVersion);

            // Versions above the configured threshold get .xlsx; equal or lower ones, including 0
            // when no Excel was found, get .xls.
            if (excelVersion > MilaBex.Core.GeneralDeclaration.ExcelVersion)
                saveFileDialog.DefaultExt = ".xlsx";
            else
                saveFileDialog.DefaultExt = ".xls";

            if (excelVersion > MilaBex.Core.GeneralDeclaration.ExcelVersion)
                saveFileDialog.Filter = "(*.xlsx)|*.xlsx|All files (*.*)|*.*";
            else
                saveFileDialog.Filter = "(*.xls)|*.xls|All files (*.*)|*.*";

            // FilterIndex is 1-based, so the Excel filter is preselected rather than All files.
            saveFileDialog.FilterIndex = 1;
            // Restores the process's current directory after the dialog closes.
            saveFileDialog.RestoreDirectory = true;

            return saveFileDialog.ShowDialog();
        }
        #endregion
    }
}
