/*
 * Runs the sleep-measurement data tab: it loads the filtered measurement grid, deletes checked
 * rows, links medications to them, opens the manual-add dialog and exports the patient's data to a
 * spreadsheet. Each slow job runs on a BackgroundWorker created in the Loaded handler, so every
 * method that starts a worker or calls FillData needs Loaded to have run first, or the worker
 * field is still null. Fields such as measurementsToDelete, excelFileName and saveFileDialog are
 * set on the UI thread just before a worker starts, then read by its DoWork and completion
 * handlers. Every change (delete, medication link, manual add) ends by calling FillData to reload
 * the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media.Animation;

using Telerik.Windows.Controls;



using MilaBex;
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using System.Threading;
using Microsoft.Win32;
using MilaBex.Service;

namespace MilaBex.Client
{
    public partial class ucSleepData : UserControl
    {
        #region "Variables"
        /// <summary>
        /// Stays 0 when no Excel COM class is registered; otherwise it holds the number parsed from
        /// the Excel.Application CurVer registry value. SaveDialog uses it to choose between .xls
        /// and .xlsx.
        /// </summary>
        int excelVersion = 0;
        clsExcelReport objExcelReport;
        chDataTransferProgress dataTransferProgressWindow;
        BackgroundWorker exportExcelWorker;
        BackgroundWorker fillGridWorker;
        BackgroundWorker deleteSleepDataWorker;
        string excelFileName;
        SleepMeasurementsService ms;
        string excelVersionKey;
        Type officeType;
        SaveFileDialog saveFileDialog;
        chMeasurementMedicationRef measurementMedicationRef;
        /// <summary>
        /// Built from the checked grid rows just before the delete worker starts, then read by
        /// DoWork and by the completion handler to pick the singular or plural message.
        /// </summary>
        List<SleepMaster> measurementsToDelete;
        #endregion "Variables"

        public ucSleepData()
        {
            InitializeComponent();
            // Gives the grid a back-reference to this control.
            ucSleepDataGrid.SleepData = this;
            this.Loaded += new RoutedEventHandler(ucSleepData_Loaded);
        }

        public void ucSleepData_Loaded(object sender, RoutedEventArgs e)
        {
            // Publishes this instance through App.sleepData so other parts of the app can reach
            // it.
            if (sender != null) App.sleepData = sender as ucSleepData;
            ucSleepDataGrid.gridOwner = GridOwner.DataTab;
            // WPF can raise Loaded again each time the control re-enters the visual tree, and each
            // time a new service and new workers replace the old ones.
            ms = new SleepMeasurementsService();
            exportExcelWorker = new BackgroundWorker();
            exportExcelWorker.WorkerReportsProgress = true;
            exportExcelWorker.DoWork += new DoWorkEventHandler(exportExcelWorker_DoWork);
            exportExcelWorker.ProgressChanged += new ProgressChangedEventHandler(exportExcelWorker_ProgressChanged);
            exportExcelWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(exportExcelWorker_RunWorkerCompleted);

            fillGridWorker = new BackgroundWorker();
            fillGridWorker.DoWork += new DoWorkEventHandler(fillGridWorker_DoWork);
            fillGridWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(fillGridWorker_RunWorkerCompleted);

            deleteSleepDataWorker = new BackgroundWorker();
            deleteSleepDataWorker.DoWork += new DoWorkEventHandler(deleteSleepDataWorker_DoWork);
            deleteSleepDataWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(deleteSleepDataWorker_RunWorkerCompleted);
            // The add-medication image is shown only for the Advanced user level, compared without
            // regard to case.
            if (GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                imgAddMedicine.Visibility = Visibility.Visible;
            }
            else
            {
                imgAddMedicine.Visibility = Visibility.Collapsed;
            }
        }

        #region "BackgroundWorker"

        void deleteSleepDataWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Remove Busy Indicator
            App.ShowHideBusyIndicator(false);
            // Hiding the busy indicator first matters, because FillData does nothing while
            // App.busyIndicator.IsBusy is set. The count used for the message is the number of
            // rows selected, while e.Result supplies the number shown in front of it.
            if (e.Error != null)
                GeneralMethods.HandleError(e.Error);
            else if (measurementsToDelete.Count == 1)
                App.ShowOkMsg(e.Result + " " + Application.Current.Resources["SingleMeasurementDelete"].ToString());
            else
                App.ShowOkMsg(e.Result + " " + Application.Current.Resources["MultipleMeasurementDelete"].ToString());
            FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

        void deleteSleepDataWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Apply Current Culture to the Thread relative of Startup
            Thread.CurrentThread.CurrentCulture = GeneralDeclaration.startupCultureInfo;
            // Worker threads do not inherit the UI culture, so the startup culture is applied
            // before the service call. The returned value is stored as a string and prefixed to
            // the completion message.
            e.Result = ms.DeleteSelectedMeasurements(measurementsToDelete).ToString();
        }

        private void btnExcelExport_Click(object sender, RoutedEventArgs e)
        {
            // Fetch the Excel Version
            officeType = Type.GetTypeFromProgID("Excel.Application");
            if (officeType == null)
            {
                excelVersion = 0;
            }
            else
            {
                // The default value of CurVer has the form "Excel.Application.16": splitting on
                // '.' gives three parts, and the third ("16") becomes excelVersion. These registry
                // reads are outside the try below, so a missing key or a value with fewer than
                // three parts throws from this handler rather than reaching the Excel error log.
                RegistryKey root = Registry.ClassesRoot;
                RegistryKey key1 = root.OpenSubKey("Excel.Application", false);
                RegistryKey key2 = key1.OpenSubKey("CurVer", false);
                excelVersionKey = key2.GetValue("").ToString();
                excelVersionKey = excelVersionKey.Split('.')[2].ToString();
                excelVersion = Convert.ToInt32(excelVersionKey);
            }

            // The dialog runs before the worker starts, so excelFileName is fixed on the UI thread
            // before the export reads it.
            bool? result = SaveDialog();

            if (result == true)
            {
                excelFileName = saveFileDialog.FileName;
                try
                {
                    dataTransferProgressWindow = new chDataTransferProgress();
                    dataTransferProgressWindow.lblProgress.Text = Application.Current.Resources["Analysis_LBL_Progress"].ToString();
                    dataTransferProgressWindow.Show();
                    // The progress window stays open until exportExcelWorker_RunWorkerCompleted
                    // closes it.
                    exportExcelWorker.RunWorkerAsync();
                }
                catch (Exception ex)
                {
                    HelperMethods.ExcelErrorLog(GeneralDeclaration.excelErrorLogFileName.ToString(), ex, excelVersionKey);

                    App.ShowErrorMsg(Application.Current.Resources["ErrorOccurForExcel"].ToString(), "");
                }
            }
        }

        private void imgDelete_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        private void imgDelete_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        private void imgDelete_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // ItemsSource is only usable when it is a List<SleepMaster>; null or any other
                // type falls to the "no measurements found" warning.
                var items = ucSleepDataGrid.dgDataArea.ItemsSource as List<SleepMaster>;

                if (items != null)
                {
                    // Each checked row becomes a slim SleepMaster that carries only its id and an
                    // UpdatedSource stamp. The stamp combines the PC prefix, the current release
                    // version, the patient's device id and the row's existing Source.
                    measurementsToDelete = items.Where(data => data.CheckAll).Select(data => new SleepMaster()
                    {
                        SleepMasterId = data.SleepMasterId,
                        UpdatedSource =
                            GeneralMethods.UpdateSource(
                                SoftwarePrefix.PC.ToString(),
                                GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(),
                                GeneralDeclaration.currentPatientDetails.DeviceId, data.Source)
                    }).ToList();

                    if (measurementsToDelete.Count < 1)
                    {
                        App.ShowWarningMsg(Application.Current.Resources["SelectMeasurementWarning"].ToString());
                    }
                    else
                    {
                        bool msgResult = App.ShowYesNoMsg(Application.Current.Resources["ConfirmMeasurementDelete"].ToString(), "");
                        if (msgResult)
                        {
                            // The busy indicator stays up until
                            // deleteSleepDataWorker_RunWorkerCompleted hides it.
                            App.ShowHideBusyIndicator(true);

                            deleteSleepDataWorker.RunWorkerAsync();
                        }
                    }
                }
                else
                {
                    App.ShowWarningMsg(Application.Current.Resources["NoMeasurementsFoundToDelete"].ToString());
                }

                this.Cursor = Cursors.Arrow;
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        private void imgAdd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var editAnalysis = new chSleepEditData();
            // The new measurement is flagged as manually added and in add mode, and it belongs to
            // the currently selected patient. A successful save raises OnUpdate, which reloads the
            // grid.
            editAnalysis.measure = new SleepMaster();
            editAnalysis.measure.IsAddedManually = true;
            editAnalysis.measure.IsAddMode = true;
            editAnalysis.operationMode = "Add";
            editAnalysis.measure.PatientId = GeneralDeclaration.currentSelectedPatientId;
            editAnalysis.OnUpdate += new RoutedEventHandler(editAnalysis_OnUpdate);
            editAnalysis.ShowDialog();
        }

        private void imgAddMedication_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            HelperClasses.HelperClass helper = new HelperClasses.HelperClass();
            bool isMedicationAddedToCurrentUser = helper.CheckIfMedicationExistsForCurrentUser();
            if (isMedicationAddedToCurrentUser)
            {
                // A new dialog is created on every click and kept in the field, because the
                // OnInsert handler reads its operationMode afterwards.
                measurementMedicationRef = new chMeasurementMedicationRef();

                var items = ucSleepDataGrid.dgDataArea.ItemsSource as List<SleepMaster>;

                if (items != null)
                {
                    var idList = items.Where(data => data.CheckAll).Select(data => data.SleepMasterId).ToList();

                    if (idList.Count < 1)
                    {
                        App.ShowWarningMsg(Application.Current.Resources["SelectMeasurementForMedicationWarning"].ToString());
                    }
                    else if (idList.Count == 1)
                    {
                        // With exactly one checked row the dialog opens in Edit mode, preloaded
                        // with that measurement's existing medication links taken from the cached
                        // list for the current user.
                        int measurementID = idList.FirstOrDefault();

                        measurementMedicationRef.operationMode = chMeasurementMedicationRef.OperationMode.Edit;
                        measurementMedicationRef.selectedMedications = GeneralDeclaration.measurementMedicationRefForCurrentUser.Where(t => t.SleepMasterId == measurementID).ToList();

                        measurementMedicationRef.measurementID = measurementID;
                        measurementMedicationRef.parentDeviceClass = DeviceClassName.Sleep;
                        measurementMedicationRef.OnInsert += new RoutedEventHandler(addBloodPressureMeasurement_OnInsert);
                        measurementMedicationRef.ShowDialog();
                    }
                    else    // Multiple Measurement ids selected by user
                    {
                        // With two or more checked rows it opens in MultiEdit mode with the whole
                        // id list instead of preselected links.
                        measurementMedicationRef.operationMode = chMeasurementMedicationRef.OperationMode.MultiEdit;
                        measurementMedicationRef.parentDeviceClass = DeviceClassName.Sleep;
                        measurementMedicationRef.measurementIds = new List<int>();
                        measurementMedicationRef.measurementIds.AddRange(idList);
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

        void addBloodPressureMeasurement_OnInsert(object sender, RoutedEventArgs e)
        {
            // The success message matches how the dialog was opened: Edit gives the single-link
            // text, and MultiEdit gives the multiple-link text.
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

        void fillGridWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // This runs on a worker thread. The medication lookups run before the grid query,
                // and the query takes its date range from GeneralDeclaration. If any step throws,
                // the error is handled here and e.Result stays null, so null is what the
                // completion handler passes to the grid.
                Thread.CurrentThread.CurrentCulture = GeneralDeclaration.startupCultureInfo;
                var helper = new HelperClasses.HelperClass();
                helper.SelectMedicationForAllUsers(MedicationDataType.All);
                helper.SelectMedicationAndMedicationRefByPatientId(GeneralDeclaration.currentSelectedPatientId);
                e.Result = ucSleepDataGrid.GetFilteredData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }
        void fillGridWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // UpdateGridSource is queued on this control's dispatcher with the list produced
                // by fillGridWorker_DoWork.
                Dispatcher.BeginInvoke(new Action<List<SleepMaster>>(ucSleepDataGrid.UpdateGridSource), e.Result);
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        void exportExcelWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var patientService = new PatientService();
            var currentUser = patientService.SelectPatientByID(GeneralDeclaration.currentSelectedPatientId);

            // Excel detection is repeated on the worker thread. When no Excel COM class exists,
            // ExportUserDetail writes the file to excelFileName without Excel.
            officeType = Type.GetTypeFromProgID("Excel.Application");
            objExcelReport = new clsExcelReport();

            if (officeType == null)
            {
                var helperClass = new HelperClasses.ExcelExportMethods();
                helperClass.ExportUserDetail(currentUser, ExcelExportPageName.SleepMeasurement.ToString(),
                                             GeneralDeclaration.FromDate, GeneralDeclaration.ToDate, excelFileName);
                // Microsoft.Office.Interop.Excel.Application not found
            }
            else
            {
                excelVersionKey = String.Empty;
                RegistryKey root = Registry.ClassesRoot;
                RegistryKey key1 = root.OpenSubKey("Excel.Application", false);
                RegistryKey key2 = key1.OpenSubKey("CurVer", false);
                // Same CurVer parsing as in btnExcelExport_Click, for example
                // "Excel.Application.16" gives 16. The detected version is then written to the
                // Excel error log with no exception attached.
                excelVersionKey = key2.GetValue("").ToString();
                excelVersionKey = excelVersionKey.Split('.')[2].ToString();
                excelVersion = Convert.ToInt32(excelVersionKey);

                HelperMethods.ExcelErrorLog(GeneralDeclaration.excelErrorLogFileName.ToString(), null
                            , excelVersionKey);
                try
                {

                    // Export needs a positive patient id and a patient record returned by the
                    // service; otherwise a message is shown instead.
                    if (GeneralDeclaration.currentSelectedPatientId > 0)
                    {
                        if (currentUser != null)
                        {
                            var helperClass = new HelperClasses.ExcelExportMethods();
                            // SaveDataToExcel returns the path actually written, and that path
                            // replaces excelFileName so the completion handler opens the right
                            // file.
                            excelFileName = helperClass.SaveDataToExcel(currentUser, ExcelExportPageName.SleepMeasurement.ToString(),
                                                                        GeneralDeclaration.FromDate,
                                                                        GeneralDeclaration.ToDate, excelFileName);
                        }
                        else
                            App.ShowOkMsg(Application.Current.Resources["DownloadDataNotAvailable"].ToString());
                    }
                    else
                        App.ShowOkMsg(Application.Current.Resources["DownloadValidation"].ToString());
                }
                catch (Exception ex)
                {
                    HelperMethods.ExcelErrorLog(GeneralDeclaration.excelErrorLogFileName.ToString(), ex, "");
                    // The exception is logged and then rethrown, so it reaches RunWorkerCompleted
                    // as e.Error and the generic Excel error message is shown there.
                    throw;
                }
            }
        }

        void exportExcelWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                // The progress window is created in btnExcelExport_Click before the worker starts,
                // so it exists whenever this runs.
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
                // The progress window is closed first, so it does not stay open after a failed
                // export.
                dataTransferProgressWindow.Close();
                if (e.Error != null)
                {
                    App.ShowErrorMsg(Application.Current.Resources["ErrorOccurForExcel"].ToString(), "");
                    return;
                }
                try
                {
                    // If the file cannot be opened automatically, the fallback message puts
                    // excelFileName in place of the "[path]" token so the user can find the file.
                    objExcelReport.OpenExcelFile(excelFileName);
                }
                catch (Exception)
                {
                    App.ShowOkMsg(Application.Current.Resources["ExcelExportPath"].ToString().Replace("[path]", excelFileName));
                }
            }
            catch (Exception ex)
            {
                HelperMethods.ExcelErrorLog(GeneralDeclaration.excelErrorLogFileName.ToString(), ex, "");

                App.ShowErrorMsg(Application.Current.Resources["ErrorOccurForExcel"].ToString(), "");
            }
        }
        #endregion "BackgroundWorker"

        public void DoPageLoad()
        {
            // The search filter is initialised before the grid is filled.
            searchFilter.DoPageLoad();
            FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

        public void FillData(DateTime fromDate, DateTime toDate)
        {
            // A call that arrives while the fill worker or the global busy indicator is busy is
            // dropped, not queued. The indicator shown here signals the load that is under way.
            if (!(fillGridWorker.IsBusy))
            {
                if (!(App.busyIndicator.IsBusy))
                {
                    App.busyIndicator.BusyContent = Application.Current.Resources["BusyIndicator_Loading"];
                    App.ShowHideBusyIndicator(true);
                    fillGridWorker.RunWorkerAsync();
                }
            }
        }

        void editAnalysis_OnUpdate(object sender, RoutedEventArgs e)
        {
            FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

        /// <summary>
        /// Reloads the grid with the global date range, the same way every other change in this
        /// control does.
        /// </summary>
        void chSleepDataTransfer_OnInsert(object sender, RoutedEventArgs e)
        {
            FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

        /// <summary>
        /// Turns the two analysis tabs of the main tab control back on.
        /// </summary>
        private void EnableLoadControls()
        {
            App.tabControl.tiDataAnalysis.IsEnabled = true;
            App.tabControl.tiDistributedAnalysis.IsEnabled = true;
        }

        public bool? SaveDialog()
        {
            // The dialog is kept in a field because btnExcelExport_Click reads its FileName after
            // ShowDialog returns true.
            saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            // The default file name is built from the first two space-separated words of the
            // patient's full name. A name with only one word gets an empty last name.
            saveFileDialog.FileName = HelperClasses.ExcelExportMethods.GetFileName(GeneralDeclaration.currentPatientDetails.FullName.Split(' ')[0].ToString(), GeneralDeclaration.currentPatientDetails.FullName.Split(' ').ElementAtOrDefault(1) ?? string.Empty, ExcelExportPageName.SleepMeasurement.ToString(), excelVersion);
            // Only a detected version above GeneralDeclaration.ExcelVersion gets .xlsx; everything
            // else, including 0 when Excel is absent (unless that threshold is negative), gets
            // .xls. The filter below follows the same test, so the extension and the filter always
            // agree.
            if (excelVersion > GeneralDeclaration.ExcelVersion) saveFileDialog.DefaultExt = ".xlsx";
            else saveFileDialog.DefaultExt = ".xls";
            if (excelVersion > GeneralDeclaration.ExcelVersion) saveFileDialog.Filter = "(*.xlsx)|*.xlsx|All files (*.*)|*.*";
            else saveFileDialog.Filter = "(*.xls)|*.xls|All files (*.*)|*.*";
            // FilterIndex is 1-based, so this selects the spreadsheet entry rather than "All
            // files".
            saveFileDialog.FilterIndex = 1;
            saveFileDialog.RestoreDirectory = true;
            // The result is true only when the user confirms a file name; cancelling gives false,
            // and btnExcelExport_Click then does nothing.
            return saveFileDialog.ShowDialog();
        }
    }
}
