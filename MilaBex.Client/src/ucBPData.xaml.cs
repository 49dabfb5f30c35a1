/*
 * A WPF user control that lists the selected patient's blood-pressure measurements in a grid and
 * lets the user add, delete, link medication to, and export them to Excel. Three BackgroundWorkers
 * do the slow work: refilling the grid, deleting the checked rows, and writing the export file.
 * They are created in the Loaded handler, so FillData and the click handlers depend on Loaded
 * having run first. Fields pass state between a UI handler and its worker: measurementsToDelete
 * goes from the delete click to both delete-worker handlers, and excelFileName goes from the save
 * dialog through the export worker to its completion handler. Every refresh goes through FillData,
 * which loads the range held in GeneralDeclaration.FromDate and ToDate.
 */
#region NameSpaces
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MilaBex.Core;
using MilaBex.Core.Entity;
using MilaBex.Service;
using static MilaBex.Core.Enums;
using MilaBex.Client.HelperClasses;
#endregion

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucBPData.xaml
    /// </summary>
    public partial class ucBPData : UserControl
    {
        #region  Private Variables

        /// <summary>
        /// Created in the export worker's DoWork and used in its completion handler to open the
        /// written file.
        /// </summary>
        clsExcelReport objExcelReport;
        /// <summary>
        /// Shown just before the export worker starts and closed first thing in its completion
        /// handler.
        /// </summary>
        chDataTransferProgress dataTransferProgressWindow;
        BackgroundWorker exportExcelWorker;
        BackgroundWorker fillGridWorker;
        BackgroundWorker deleteBPDataWorker;
        /// <summary>
        /// Path picked in the save dialog; in the Excel branch of the export it is replaced by the
        /// path SaveDataToExcel returns, and that path is the one opened at the end.
        /// </summary>
        string excelFileName;

        MeasurementsService ms;
        /// <summary>
        /// Third dot-separated part of the registry CurVer value; for "Excel.Application.16",
        /// Split('.') gives "Excel", "Application", "16", so this holds "16".
        /// </summary>
        string excelVersionKey;
        /// <summary>
        /// Stays 0 when no Excel ProgID is registered; SaveDialog compares it with
        /// GeneralDeclaration.ExcelVersion to choose .xlsx or .xls.
        /// </summary>
        int excelVersion=0;
        Type officeType;
        SaveFileDialog saveFileDialog;
        chMeasurementMedicationRef measurementMedicationRef;
        /// <summary>
        /// Slim copies of the checked rows, with only MeasurementID and UpdatedSource set; the
        /// delete worker and its completion handler both read this list.
        /// </summary>
        List<Measurements> measurementsToDelete;

        #endregion

        #region Constructor
        public ucBPData()
        {
            InitializeComponent();
            
            // Gives the child grid a back-reference to this control.
            ucBPDataGrid.BPData = this;
            // Workers and the service are built on Loaded rather than here, so they are null until
            // the control has loaded.
            this.Loaded += new RoutedEventHandler(ucBPData_Loaded);
        }

        #endregion

        #region Events
        public void ucBPData_Loaded(object sender, RoutedEventArgs e)
        {
            // Publishes this control through App.data so code elsewhere can reach it.
            if (sender != null)
                App.data = sender as ucBPData;
            ucBPDataGrid.gridOwner = GridOwner.DataTab;
            ms = new MeasurementsService();

            // This is the only worker with progress reporting turned on; its ProgressChanged
            // handler feeds the progress window.
            exportExcelWorker = new BackgroundWorker();
            exportExcelWorker.WorkerReportsProgress = true;
            exportExcelWorker.DoWork += new DoWorkEventHandler(exportExcelWorker_DoWork);
            exportExcelWorker.ProgressChanged += new ProgressChangedEventHandler(exportExcelWorker_ProgressChanged);
            exportExcelWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(exportExcelWorker_RunWorkerCompleted);

            fillGridWorker = new BackgroundWorker();
            fillGridWorker.DoWork += new DoWorkEventHandler(fillGridWorker_DoWork);
            fillGridWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(fillGridWorker_RunWorkerCompleted);

            deleteBPDataWorker = new BackgroundWorker();
            deleteBPDataWorker.DoWork += new DoWorkEventHandler(deleteBPDataWorker_DoWork);
            deleteBPDataWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(deleteBPDataWorker_RunWorkerCompleted);
           

            // The add-medication image is shown only when the current user's level equals the
            // Advanced enum name, compared without regard to case.
            if (GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                imgAddMedicine.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                imgAddMedicine.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void btnExcelExport_Click(object sender, RoutedEventArgs e)
        {
            // GetTypeFromProgID returns null when Excel is not registered on the machine, and that
            // is taken to mean Excel is absent.
            officeType = Type.GetTypeFromProgID("Excel.Application");
            if (officeType == null)
            {
                excelVersion = 0;
            }
            else
            {
                // Reads the CurVer subkey under HKEY_CLASSES_ROOT\Excel.Application to find the
                // installed major version.
                RegistryKey officeKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("Excel.Application", false);
                RegistryKey curVerikey = officeKey.OpenSubKey("CurVer", false);
                excelVersionKey = curVerikey.GetValue("").ToString();
                excelVersionKey = excelVersionKey.Split('.')[2].ToString();
                excelVersion = Convert.ToInt32(excelVersionKey);
            }

            // Version detection must come first because SaveDialog uses excelVersion to pick the
            // extension and file name.
            bool? result = SaveDialog();
            if (result == true)
            {
                excelFileName = saveFileDialog.FileName;
                try
                {
                    dataTransferProgressWindow = new chDataTransferProgress();
                    dataTransferProgressWindow.lblProgress.Text = App.Current.Resources["Analysis_LBL_Progress"].ToString();
                    dataTransferProgressWindow.Show();
                    // RunWorkerAsync throws if an export is already running; the catch below logs
                    // that and shows the generic Excel error.
                    exportExcelWorker.RunWorkerAsync();
                }
                catch (Exception ex)
                {
                    HelperMethods.ExcelErrorLog(GeneralDeclaration.excelErrorLogFileName.ToString(), ex,excelVersionKey);
                    App.ShowErrorMsg(App.Current.Resources["ErrorOccurForExcel"].ToString(), "");
                }
            }
        }
        #endregion

        #region form mouse events

        private void imgDelete_MouseEnter(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Hand;
        }

        private void imgDelete_MouseLeave(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Arrow;
        }

        private void imgDelete_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // ItemsSource is null here when the grid holds anything other than a
                // List<Measurements>, and that case falls through to the "nothing to delete"
                // warning.
                List<Measurements> baseData = ucBPDataGrid.dgDataArea.ItemsSource as List<Measurements>;
                if (baseData != null)
                {
                    // Each checked row becomes a new object carrying its ID and an UpdatedSource
                    // built from the PC prefix, release version, device ID and the row's original
                    // source.
                    measurementsToDelete = baseData.Where(data => data.CheckAll == true).Select(data =>
                        new Measurements()
                        {
                            MeasurementID = data.MeasurementID,
                            UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, data.Source)
                        }).ToList();
                    // Zero checked rows gives a warning; otherwise the user must confirm before
                    // the worker starts.
                    if (measurementsToDelete.Count < 1)
                    {
                        App.ShowWarningMsg(App.Current.Resources["SelectMeasurementWarning"].ToString());
                    }
                    else
                    {
                        bool result = App.ShowYesNoMsg(App.Current.Resources["ConfirmMeasurementDelete"].ToString(), "");
                        if (result)
                        {
                            // The busy indicator is turned off again in
                            // deleteBPDataWorker_RunWorkerCompleted.
                            App.ShowHideBusyIndicator(true);
                            deleteBPDataWorker.RunWorkerAsync();
                        }
                    }
                }
                else
                {
                    App.ShowWarningMsg(App.Current.Resources["NoMeasurementsFoundToDelete"].ToString());
                }
                Cursor = Cursors.Arrow;
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// Opens the edit dialog in add mode with a blank measurement marked as manual for the
        /// current patient; the grid reloads only when the dialog raises OnUpdate.
        /// </summary>
        private void imgAdd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            chBPEditData editBPData = new chBPEditData();
            editBPData.measure = new Measurements();
            editBPData.measure.IsAddedManually = true;
            editBPData.measure.IsAddMode = true;
            editBPData.measure.PatientId = GeneralDeclaration.currentSelectedPatientId;
            editBPData.OnUpdate += new RoutedEventHandler(editAnalysis_OnUpdate);
            editBPData.ShowDialog();
        }

        private void imgAddMedication_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            HelperClass objHelperClass = new HelperClass();
            // Linking needs at least one medication on record for the user; otherwise only a
            // warning is shown.
            Boolean result = objHelperClass.CheckIfMedicationExistsForCurrentUser();
            if (result)
            {
                measurementMedicationRef = new chMeasurementMedicationRef();
                List<Measurements> baseData = ucBPDataGrid.dgDataArea.ItemsSource as List<Measurements>;
                if (baseData != null)
                {
                    List<int> bpmeasurementIds = baseData.Where(data => data.CheckAll == true).Select(data => data.MeasurementID).ToList();
                    List<List<int>> medicineIds = baseData.Where(data => data.CheckAll == true).Select(data => data.MedicineIds).ToList();
                    // One checked row opens the dialog in Edit mode with that measurement's
                    // existing links; two or more open MultiEdit with just the IDs.
                    if (bpmeasurementIds.Count < 1)
                    {
                        App.ShowWarningMsg(App.Current.Resources["SelectMeasurementForMedicationWarning"].ToString());
                    }
                    else if (bpmeasurementIds.Count == 1)
                    {
                        int measurementID = bpmeasurementIds.FirstOrDefault();
                        measurementMedicationRef.operationMode = chMeasurementMedicationRef.OperationMode.Edit;
                        // Existing links are taken from the cached per-user reference list,
                        // filtered to this measurement.
                        measurementMedicationRef.selectedMedications = GeneralDeclaration.measurementMedicationRefForCurrentUser.Where(t => t.BPMeasurementId == measurementID).ToList();
                        measurementMedicationRef.measurementID = measurementID;
                        measurementMedicationRef.parentDeviceClass = DeviceClassName.BloodPressureMonitor;
                        measurementMedicationRef.OnInsert += new RoutedEventHandler(addBloodPressureMeasurement_OnInsert);
                        measurementMedicationRef.ShowDialog();
                    }
                    else
                    {
                        measurementMedicationRef.operationMode = chMeasurementMedicationRef.OperationMode.MultiEdit;
                        measurementMedicationRef.parentDeviceClass = DeviceClassName.BloodPressureMonitor;
                        measurementMedicationRef.measurementIds = new List<int>();
                        measurementMedicationRef.measurementIds.AddRange(bpmeasurementIds);
                        measurementMedicationRef.OnInsert += new RoutedEventHandler(addBloodPressureMeasurement_OnInsert);
                        measurementMedicationRef.ShowDialog();
                    }
                }
            }
            else
            {
                App.ShowWarningMsg(App.Current.Resources["NoMedicationError"].ToString());
            }
        }

        /// <summary>
        /// The success text depends on the dialog's mode, single or multiple link, and the grid is
        /// then reloaded either way.
        /// </summary>
        private void addBloodPressureMeasurement_OnInsert(object sender, RoutedEventArgs e)
        {
            if (measurementMedicationRef.operationMode == chMeasurementMedicationRef.OperationMode.Edit)
            {
                App.ShowOkMsg(App.Current.Resources["MeasurementMedicationRef_SingleMedicationLinkSuccessMessage"].ToString());
            }
            else
            {
                App.ShowOkMsg(App.Current.Resources["MeasurementMedicationRef_MultipleMedicationLinkSuccessMessage"].ToString());
            }
            FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }
        #endregion


        #region form control events
        /// <summary>
        /// Runs on a pool thread, so the startup culture is set here to keep date and number
        /// handling the same as on the UI thread.
        /// </summary>
        private void fillGridWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            
            try
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = GeneralDeclaration.startupCultureInfo;
                HelperClass objHelperClass = new HelperClass();
                // Reloads the medication caches before the measurements so the rows read current
                // medication links.
                objHelperClass.SelectMedicationForAllUsers(MedicationDataType.All);
                objHelperClass.SelectMedicationAndMedicationRefByPatientId(GeneralDeclaration.currentSelectedPatientId);//added to refresh the cache
                // The result is handed to the completion handler; if anything above throws, the
                // error is handled here and e.Result stays null.
                e.Result = ucBPDataGrid.GetFilteredData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        private void fillGridWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Queues UpdateGridSource on the control's dispatcher with the loaded list, which
                // can be null when the load failed.
                Dispatcher.BeginInvoke(new Action<List<Measurements>>(ucBPDataGrid.UpdateGridSource), e.Result);
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// Writes the export file on the worker thread and chooses between two writers depending on
        /// whether Excel is registered.
        /// </summary>
        void exportExcelWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            PatientService objPatientService = new PatientService();
            Patient patientDetail = objPatientService.SelectPatientByID(GeneralDeclaration.currentSelectedPatientId);
            officeType = Type.GetTypeFromProgID("Excel.Application");
            objExcelReport = new clsExcelReport();


            // Without Excel, ExportUserDetail writes the file at the chosen path; with Excel, the
            // version is read again, logged, and SaveDataToExcel writes the file and returns the
            // final path.
            if (officeType == null)
            {
                ExcelExportMethods objExcelExportMethods = new ExcelExportMethods();
                objExcelExportMethods.ExportUserDetail(patientDetail, ExcelExportPageName.BPMeasurement.ToString(),
                    GeneralDeclaration.FromDate, GeneralDeclaration.ToDate, excelFileName);
            }
            else
            {
                excelVersionKey = string.Empty;
                RegistryKey officeKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("Excel.Application", false);
                RegistryKey curVerikey = officeKey.OpenSubKey("CurVer", false);
                excelVersionKey = curVerikey.GetValue("").ToString();
                excelVersionKey = excelVersionKey.Split('.')[2].ToString();
                excelVersion = Convert.ToInt32(excelVersionKey);

                // Called with a null exception so the log records the detected Excel version
                // before the export begins.
                HelperMethods.ExcelErrorLog(GeneralDeclaration.excelErrorLogFileName.ToString(), null, excelVersionKey);
                try
                {
                    // The export needs both a selected patient ID above 0 and a patient record
                    // found for it.
                    if (GeneralDeclaration.currentSelectedPatientId > 0)
                    {
                        if (patientDetail != null)
                        {
                            
                            ExcelExportMethods objExcelExportMethods = new ExcelExportMethods();
                            excelFileName = objExcelExportMethods.SaveDataToExcel(patientDetail, ExcelExportPageName.BPMeasurement.ToString(),
                                GeneralDeclaration.FromDate, GeneralDeclaration.ToDate, excelFileName);
                        }
                        else
                            App.ShowOkMsg(App.Current.Resources["DownloadDataNotAvailable"].ToString());
                    }
                    else
                        App.ShowOkMsg(App.Current.Resources["DownloadValidation"].ToString());
                }
                catch (Exception excelEx)
                {
                    HelperMethods.ExcelErrorLog(GeneralDeclaration.excelErrorLogFileName.ToString(), excelEx, "");
                    // Rethrowing makes the worker set e.Error, which the completion handler turns
                    // into the Excel error message.
                    throw;
                }
            }
        }

        void exportExcelWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                // Forwards the worker's reported percentage to the progress window; failures are
                // only logged.
                dataTransferProgressWindow.SetProgressBarValue(e.ProgressPercentage);
            }
            catch (Exception ex)
            {
                HelperMethods.ExcelErrorLog(GeneralDeclaration.excelErrorLogFileName.ToString(), ex, "");
            }
        }

        void exportExcelWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // The progress window is closed before anything else so it never stays open,
                // whether the export worked or not.
                dataTransferProgressWindow.Close();
                if (e.Error != null)
                {
                    App.ShowErrorMsg(App.Current.Resources["ErrorOccurForExcel"].ToString(), "");
                    return;
                }
                try
                {
                    // If the file cannot be opened, the catch shows a message with "[path]"
                    // replaced by the saved file's path.
                    objExcelReport.OpenExcelFile(excelFileName);
                }
                catch (Exception)
                {
                    App.ShowOkMsg(App.Current.Resources["ExcelExportPath"].ToString().Replace("[path]", excelFileName));
                }
            }
            catch (Exception ex)
            {
                HelperMethods.ExcelErrorLog(GeneralDeclaration.excelErrorLogFileName.ToString(), ex, "");
                App.ShowErrorMsg(App.Current.Resources["ErrorOccurForExcel"].ToString(), "");
            }
        }

        private void deleteBPDataWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Turns off the busy indicator set by the delete click, even when the worker failed.
            App.ShowHideBusyIndicator(false);
            // The success text is singular or plural by how many rows were selected, prefixed by
            // the worker's result; the grid is reloaded in every case.
            if (e.Error != null)
                GeneralMethods.HandleError(e.Error);
            else if (measurementsToDelete.Count == 1)
                App.ShowOkMsg(e.Result + " " + App.Current.Resources["SingleMeasurementDelete"].ToString());
            else
                App.ShowOkMsg(e.Result + " " + App.Current.Resources["MultipleMeasurementDelete"].ToString());

            FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

        private void deleteBPDataWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Applies the startup culture on the worker thread, as the fill worker does.
            System.Threading.Thread.CurrentThread.CurrentCulture = GeneralDeclaration.startupCultureInfo;
            // Whatever DeleteSelectedMeasurements returns is turned into text and put in front of
            // the confirmation message.
            e.Result = ms.DeleteSelectedMeasurements(measurementsToDelete).ToString();
        }
        #endregion

        #region Methods
        /// <summary>
        /// This method is used to carryforward parameters to relevant classes on page load
        /// </summary>
        public void DoPageLoad()
        {
            // Lets the search filter set itself up first, then loads the grid for the current
            // range.
            searchFilter.DoPageLoad();
            FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

        /// <summary>
        /// The range actually loaded comes from GeneralDeclaration.FromDate and ToDate, read inside
        /// fillGridWorker_DoWork.
        /// </summary>
        public void FillData(DateTime fromDate, DateTime toDate)
        {
            // If the fill worker or the app-wide busy indicator is already busy, the request is
            // dropped, not queued.
            if (!fillGridWorker.IsBusy)
            {
                if (!App.busyIndicator.IsBusy)
                {
                    App.busyIndicator.BusyContent = App.Current.Resources["BusyIndicator_Loading"];
                    App.ShowHideBusyIndicator(true);
                    fillGridWorker.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// Reloads the grid after the edit dialog reports a saved change.
        /// </summary>
        private void editAnalysis_OnUpdate(object sender, RoutedEventArgs e)
        {
            FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

        private void chBPDataTransfer_OnInsert(object sender, RoutedEventArgs e)
        {
            FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

        /// <summary>
        /// Turns on the BP/pulse, data analysis and distributed analysis tabs of the main tab
        /// control.
        /// </summary>
        private void EnableLoadControls()
        {
            App.tabControl.tiBPPulse.IsEnabled = true;
            App.tabControl.tiDataAnalysis.IsEnabled = true;
            App.tabControl.tiDistributedAnalysis.IsEnabled = true;
        }

        /// <summary>
        /// Builds and shows the save dialog; its FileName is later read back by
        /// btnExcelExport_Click.
        /// </summary>
        public bool? SaveDialog()
        {
            saveFileDialog = new SaveFileDialog();
            saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            // Only the first two space-separated words of the full name are used: "A B C" gives
            // "A" and "B", and a single word gives an empty second part.
            string[] nameParts = GeneralDeclaration.currentPatientDetails.FullName.Split(' ');
            saveFileDialog.FileName = ExcelExportMethods.GetFileName(nameParts[0].ToString(), nameParts.Length > 1 ? nameParts[1].ToString() : string.Empty,
                    ExcelExportPageName.BPMeasurement.ToString(), excelVersion);

            // The .xlsx extension and filter are used only when the detected version is above
            // GeneralDeclaration.ExcelVersion; a missing Excel, version 0, gets .xls unless that
            // threshold is below 0.
            if (excelVersion > GeneralDeclaration.ExcelVersion)
                saveFileDialog.DefaultExt = ".xlsx";
            else
                saveFileDialog.DefaultExt = ".xls";
            if (excelVersion > GeneralDeclaration.ExcelVersion)
                saveFileDialog.Filter = "(*.xlsx)|*.xlsx|All files (*.*)|*.*";
            else
                saveFileDialog.Filter = "(*.xls)|*.xls|All files (*.*)|*.*";
            saveFileDialog.FilterIndex = 1;
            saveFileDialog.RestoreDirectory = true;
            // Returns true only when the user confirms a file; the caller goes on only in that
            // case.
            return saveFileDialog.ShowDialog();
        }
        #endregion
    }
}
