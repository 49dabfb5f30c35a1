/*
 * Shows the selected patient's pulse oximeter measurements in a grid and lets the user add,
 * delete, link medications to, and export them to Excel. Slow work runs on three BackgroundWorkers
 * created in the Loaded handler: fillGridWorker loads medication data and the filtered rows,
 * deletePODataWorker deletes the checked rows, and exportExcelWorker writes the workbook. Each
 * delete or medication change ends by calling FillData, so the grid is reloaded from the service
 * for the date range in GeneralDeclaration. State is handed between the UI thread and the workers
 * through fields: measurementsToDelete, excelFileName, excelVersion and the dialog and window
 * instances. FillData and the click handlers depend on Loaded having run first, because that is
 * where the workers and the service are created.
 */
namespace MilaBex.Client
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Input;
    using Microsoft.Win32;
    using MilaBex.Client.HelperClasses;
    using MilaBex.Core;
    using MilaBex.Core.Entity;
    using static MilaBex.Core.Enums;
    using MilaBex.Service;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ucPulseOximeterData.xaml
    /// </summary>
    public partial class ucPulseOximeterData : UserControl
    {
        /// <summary>
        /// Reports progress to the progress window; its completion handler opens the file that
        /// DoWork wrote.
        /// </summary>
        BackgroundWorker exportExcelWorker;
        /// <summary>
        /// Only one run at a time: FillData checks IsBusy before starting it.
        /// </summary>
        BackgroundWorker fillGridWorker;
        BackgroundWorker deleteSleepDataWorker;
        BackgroundWorker deletePODataWorker;
        /// <summary>
        /// Created in the export DoWork and used in the completion handler to open the written
        /// file.
        /// </summary>
        clsExcelReport objExcelReport;
        /// <summary>
        /// Set from the save dialog, then possibly replaced by the path returned from
        /// SaveDataToExcel; the completion handler opens whichever value is left.
        /// </summary>
        string excelFileName;
        PulseOximeterService ps;
        //// Excel version which is supported by user machine.
        int excelVersion = 0;
        /// <summary>
        /// Third dot-separated part of the registry CurVer value. For a value of the form "X.Y.15"
        /// this holds "15" and excelVersion becomes 15.
        /// </summary>
        string excelVersionKey;
        /// <summary>
        /// Null when Type.GetTypeFromProgID finds no registered Excel COM class, which selects the
        /// export path that does not use Excel.
        /// </summary>
        System.Type officeType;
        /// <summary>
        /// Kept as a field so the click handler can read FileName after SaveDialog returns.
        /// </summary>
        SaveFileDialog saveFileDialog;
        /// <summary>
        /// Shown before the export worker starts and closed in its completion handler.
        /// </summary>
        chDataTransferProgress dataTransferProgressWindow;
        /// <summary>
        /// Kept as a field because the OnInsert handler reads its operationMode to choose the
        /// success message.
        /// </summary>
        chMeasurementMedicationRef measurementMedicationRef;

        /// <summary>
        /// Built on the UI thread before the delete worker starts, then read by the worker and by
        /// its completion handler. Each entry carries only the measurement id and the updated
        /// source tag.
        /// </summary>
        List<PulseOximeter> measurementsToDelete;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public ucPulseOximeterData()
        {
            // Must run first, because the next line reaches the named child grid that the XAML
            // creates.
            this.InitializeComponent();

            // Hook object to child control.
            PulseOximeterDataGrid.pulseOximeterData = this;
            // Workers, the service and the medicine icon are set up on Loaded, not in the
            // constructor.
            this.Loaded += this.ucSleepData_Loaded;
        }

        /// <summary>
        /// When Control loads
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="e">Routed Event Argument</param>
        public void ucSleepData_Loaded(object sender, RoutedEventArgs e)
        {
            // Registers this instance in App, so the tab control can call DoPageLoad on it later.
            if (sender != null)
            {
                // Assign control to App class variable.
                App.pulseOximeterData = sender as ucPulseOximeterData;
            }

            // Tells the shared grid control that it is hosted in the data tab.
            PulseOximeterDataGrid.gridOwner = GridOwner.DataTab;

            // Create Service Instance.
            ps = new PulseOximeterService();


            // Handle Export To Excel Event.
            exportExcelWorker = new BackgroundWorker();
            // Needed for ProgressChanged to be raised at all.
            exportExcelWorker.WorkerReportsProgress = true;
            exportExcelWorker.DoWork += new DoWorkEventHandler(exportExcelWorker_DoWork);
            exportExcelWorker.ProgressChanged += new ProgressChangedEventHandler(exportExcelWorker_ProgressChanged);
            exportExcelWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(exportExcelWorker_RunWorkerCompleted);

            // Has no progress reporting; the busy indicator stands in for progress while it runs.
            fillGridWorker = new BackgroundWorker();
            fillGridWorker.DoWork += new DoWorkEventHandler(fillGridWorker_DoWork);
            fillGridWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(fillGridWorker_RunWorkerCompleted);        
            
            // Subscribed with method group syntax, which is equivalent to the explicit delegates
            // above.
            deletePODataWorker = new BackgroundWorker();
            deletePODataWorker.DoWork += deletePODataWorker_DoWork;
            deletePODataWorker.RunWorkerCompleted += deletePODataWorker_RunWorkerCompleted;

            // Case-insensitive string comparison against the enum name. Only Advanced users see
            // the add-medicine image; everyone else gets Hidden, which keeps its layout space.
            if (GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                imgAddMedicine.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                imgAddMedicine.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Runs on the UI thread. It hides the busy indicator that the delete click showed and
        /// builds the message from the count returned by the service. For example, one selected row
        /// gives "1 " followed by the singular text, and three give "3 " followed by the plural
        /// text.
        /// </summary>
        void deletePODataWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            App.ShowHideBusyIndicator(false);
            if (e.Error != null)
                GeneralMethods.HandleError(e.Error);
            else if (measurementsToDelete.Count == 1)
                App.ShowOkMsg(e.Result + " " + Application.Current.Resources["SinglePOMeasurementDelete"].ToString());
            else
                App.ShowOkMsg(e.Result + " " + Application.Current.Resources["MultiplePOMeasurementDelete"].ToString());

            // The grid is reloaded even after an error. This works because the busy indicator was
            // hidden above, so FillData's IsBusy guard lets the reload through.
            FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

        /// <summary>
        /// Runs on a pool thread. It sets that thread's culture to the startup culture before
        /// calling the service and converting the returned count to a string.
        /// </summary>
        void deletePODataWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Thread.CurrentThread.CurrentCulture = GeneralDeclaration.startupCultureInfo;
            e.Result = ps.DeleteSelectedPOMeasurements(measurementsToDelete).ToString();
        }

        /// <summary>
        /// Exports the data to Excel.
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="e">Routed Event Argument</param>
        private void btnExcelExport_Click(object sender, RoutedEventArgs e)
        {
            // Excel is probed before the dialog opens, because SaveDialog uses excelVersion to
            // choose the file name, the extension and the filter.
            officeType = Type.GetTypeFromProgID("Excel.Application");
            if (officeType == null)
            {
                excelVersion = 0;
            }
            else
            {
                // Reads the default value of HKCR\Excel.Application\CurVer and keeps its third
                // dot-separated part as an integer.
                RegistryKey excelKey = Registry.ClassesRoot.OpenSubKey("Excel.Application", false).OpenSubKey("CurVer", false);
                excelVersionKey = excelKey.GetValue("").ToString();
                excelVersionKey = excelVersionKey.Split('.')[2].ToString();
                excelVersion = Convert.ToInt32(excelVersionKey);
            }

            // Only a true result continues; both false and null, meaning the dialog was cancelled,
            // end the handler.
            bool? isDialogResultOk = SaveDialog();
            if (isDialogResultOk == true)
            {
                //// Get Excel File Name And File Path
                excelFileName = saveFileDialog.FileName;

                // Covers only creating the window and starting the worker. Exceptions thrown
                // inside DoWork arrive later as e.Error in the completion handler instead.
                try
                {
                    dataTransferProgressWindow = new chDataTransferProgress();
                    dataTransferProgressWindow.lblProgress.Text = Application.Current.Resources["Analysis_LBL_Progress"].ToString();
                    dataTransferProgressWindow.Show();
                    // RunWorkerAsync throws InvalidOperationException while the worker is still
                    // busy, so a second export started during a running one lands in the catch
                    // below.
                    this.exportExcelWorker.RunWorkerAsync();
                }
                catch (Exception excepObj)
                {
                    HelperMethods.ExcelErrorLog(GeneralDeclaration.excelErrorLogFileName, excepObj, this.excelVersionKey);
                    App.ShowErrorMsg(Application.Current.Resources["ErrorOccurForExcel"].ToString(), "");
                }
            }
        }

        /// <summary>
        /// Shows a hand cursor while the pointer is over the delete image.
        /// </summary>
        private void imgDelete_MouseEnter(object sender, MouseEventArgs e)
        {
            // Change Cursor screen hand on hover.
            this.Cursor = Cursors.Hand;
        }

        private void imgDelete_MouseLeave(object sender, MouseEventArgs e)
        {
            // Change cursor to arrow after hover.
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Collects the checked rows, asks for confirmation, then deletes them on the background
        /// worker.
        /// </summary>
        private void imgDelete_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // This local shadows the field of the same name; the field is assigned from it
                // just below.
                List<PulseOximeter> measurementsToDelete = PulseOximeterDataGrid.dgDataArea.ItemsSource as List<PulseOximeter>;
                if (measurementsToDelete != null)
                {
                    // Projects only the checked rows into new entities that carry the id and an
                    // UpdatedSource value built from the PC prefix, release version, device id and
                    // the row's existing source.
                    this.measurementsToDelete = (from data in measurementsToDelete
                                                 where data.CheckAll == true
                                                 select new PulseOximeter
                                                     {
                                                         POMeasurementId = data.POMeasurementId,
                                                         UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, data.Source)
                                                     }).ToList();

                    // No checked rows means a warning and no worker start.
                    if (this.measurementsToDelete.Count < 1)
                    {
                        App.ShowWarningMsg(Application.Current.Resources["SelectPOMeasurementWarning"].ToString());
                    }
                    else
                    {
                        bool confirm = App.ShowYesNoMsg(Application.Current.Resources["ConfirmPOMeasurementDelete"].ToString(), "");
                        if (confirm)
                        {
                            // Shown here and hidden in deletePODataWorker_RunWorkerCompleted, so
                            // the user cannot start a reload while the delete is running.
                            App.ShowHideBusyIndicator(true);
                            deletePODataWorker.RunWorkerAsync();
                        }
                    }
                }
                else
                {
                    // Reached when ItemsSource is not a List<PulseOximeter>, which includes when
                    // it is null.
                    App.ShowWarningMsg(Application.Current.Resources["NoPOMeasurementsFoundToDelete"].ToString());
                }

                this.Cursor = Cursors.Arrow;
            }
            catch (Exception ex)
            {
                // Any exception while collecting rows or starting the worker is passed to the
                // shared error handler.
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// Opens the edit window in Add mode with a new, manually added measurement for the current
        /// patient. The window's OnUpdate event triggers a grid reload.
        /// </summary>
        private void imgAdd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            chPulseOximeterEditData chPulseOximeterEditData = new chPulseOximeterEditData();
            chPulseOximeterEditData.measure = new PulseOximeter();
            chPulseOximeterEditData.measure.IsAddedManually = true;
            chPulseOximeterEditData.measure.IsAddMode = true;
            chPulseOximeterEditData.operationMode = "Add";
            chPulseOximeterEditData.measure.PatientId = GeneralDeclaration.currentSelectedPatientId;
            chPulseOximeterEditData.OnUpdate += editAnalysis_OnUpdate;
            chPulseOximeterEditData.ShowDialog();
        }

        /// <summary>
        /// Imgs the add medication_ mouse left button down.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void imgAddMedication_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Linking is refused when the current user has no medications at all.
            HelperClass helperClass = new HelperClass();
            // Check if Medications exist for user
            bool hasUserMedication = helperClass.CheckIfMedicationExistsForCurrentUser();
            if (hasUserMedication)
            {
                // A new window instance is created on every click, so the OnInsert subscriptions
                // below never pile up on one window.
                measurementMedicationRef = new chMeasurementMedicationRef();

                // If ItemsSource is not a List<PulseOximeter>, nothing happens and no message is
                // shown.
                List<PulseOximeter> measurements = PulseOximeterDataGrid.dgDataArea.ItemsSource as List<PulseOximeter>;
                if (measurements != null)
                {
                    // Ids of the checked rows only.
                    List<int> measurementIds = measurements.Where(data => data.CheckAll).Select(data => data.POMeasurementId).ToList();
                    if (measurementIds.Count < 1)
                    {
                        App.ShowWarningMsg(Application.Current.Resources["SelectMeasurementForMedicationWarning"].ToString());
                    }
                    else if (measurementIds.Count == 1)
                    {
                        // One checked row: Edit mode, preloaded with the cached medication
                        // references whose POMeasurementID matches that row.
                        int measurementID = measurementIds.FirstOrDefault();
                        measurementMedicationRef.operationMode = chMeasurementMedicationRef.OperationMode.Edit;
                        measurementMedicationRef.selectedMedications = GeneralDeclaration.measurementMedicationRefForCurrentUser.Where(t => t.POMeasurementID == measurementID).ToList();
                        measurementMedicationRef.measurementID = measurementID;
                        measurementMedicationRef.parentDeviceClass = DeviceClassName.PulseOximeter;
                        // The insert handler shows a success message and reloads the grid.
                        measurementMedicationRef.OnInsert += addBloodPressureMeasurement_OnInsert;
                        measurementMedicationRef.ShowDialog();
                    }
                    else
                    {
                        // Two or more checked rows: MultiEdit mode receives only the ids, with no
                        // existing references preloaded.
                        measurementMedicationRef.operationMode = chMeasurementMedicationRef.OperationMode.MultiEdit;
                        measurementMedicationRef.parentDeviceClass = DeviceClassName.PulseOximeter;
                        measurementMedicationRef.measurementIds = new List<int>();
                        measurementMedicationRef.measurementIds.AddRange(measurementIds);
                        measurementMedicationRef.OnInsert += addBloodPressureMeasurement_OnInsert;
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
        /// Handles the insert of the medication reference.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void addBloodPressureMeasurement_OnInsert(object sender, RoutedEventArgs e)
        {
            // Edit means a single measurement was linked; any other mode gets the plural message.
            if (measurementMedicationRef.operationMode == chMeasurementMedicationRef.OperationMode.Edit)
            {
                App.ShowOkMsg(Application.Current.Resources["MeasurementMedicationRef_SingleMedicationLinkSuccessMessage"].ToString());
            }
            else
            {
                App.ShowOkMsg(Application.Current.Resources["MeasurementMedicationRef_MultipleMedicationLinkSuccessMessage"].ToString());
            }

            // Reload so the grid shows the new medication links.
            FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

        /// <summary>
        /// Fill Data Worker DoWork event.
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Do Work Event Argument</param>
        private void fillGridWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Errors are handled inside the worker. In that case e.Result stays null, and that
            // null is what the completion handler passes to the grid.
            try
            {
                // Sets this pool thread's culture to the startup culture before the data loading
                // below.
                System.Threading.Thread.CurrentThread.CurrentCulture = GeneralDeclaration.startupCultureInfo;

                HelperClass helperClassObject = new HelperClass();
                // Loads medication data before the rows are filtered, so it is available when the
                // grid is filled.
                helperClassObject.SelectMedicationForAllUsers(MedicationDataType.All);
                helperClassObject.SelectMedicationAndMedicationRefByPatientId(GeneralDeclaration.currentSelectedPatientId);
                // Uses the date range in GeneralDeclaration rather than the FillData arguments. It
                // runs on the worker thread, and its result is handed to the grid in the
                // completion handler.
                e.Result = this.PulseOximeterDataGrid.GetFilteredData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// To Update Datagrid UI Control.
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Do Work Event Argument</param>
        private void fillGridWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Queues UpdateGridSource on the dispatcher with the list from DoWork as its
                // argument.
                this.Dispatcher.BeginInvoke(new Action<List<PulseOximeter>>(this.PulseOximeterDataGrid.UpdateGridSource), e.Result);
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// Export Excel Worker DoWork Event.
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="e">Do Work Event Argument</param>
        private void exportExcelWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Get user details by id.
            PatientService patientServiceObj = new PatientService();
            // The patient is read before branching, but only the Excel branch checks it for null.
            Patient patient = patientServiceObj.SelectPatientByID(GeneralDeclaration.currentSelectedPatientId);
            // Excel is probed again on the worker thread instead of reusing the value from the
            // click handler.
            officeType = Type.GetTypeFromProgID("Excel.Application");
            objExcelReport = new clsExcelReport();
            if (officeType == null)
            {
                // No Excel installed: ExportUserDetail writes the patient's pulse oximeter data to
                // excelFileName without Excel.
                ExcelExportMethods exportDataToExcelObj = new ExcelExportMethods();
                exportDataToExcelObj.ExportUserDetail(patient, ExcelExportPageName.PulseOximeterMeasurement.ToString(), GeneralDeclaration.FromDate, GeneralDeclaration.ToDate, excelFileName);
            }
            else
            {
                // Repeats the CurVer parsing from the click handler and logs the detected version
                // before exporting.
                this.excelVersionKey = string.Empty;
                RegistryKey office11Key = Registry.ClassesRoot.OpenSubKey("Excel.Application", false);
                RegistryKey excelKey = office11Key.OpenSubKey("CurVer", false);
                this.excelVersionKey = excelKey.GetValue("").ToString();
                this.excelVersionKey = this.excelVersionKey.Split('.')[2].ToString();
                this.excelVersion = Convert.ToInt32(this.excelVersionKey);

                // Log the detected Excel version.
                HelperMethods.ExcelErrorLog(GeneralDeclaration.excelErrorLogFileName, null, this.excelVersionKey);
                try
                {
                    // A patient id of 0 or less means no patient is selected, and no file is
                    // written.
                    if (GeneralDeclaration.currentSelectedPatientId > 0)
                    {
                        if (patient != null)
                        {
                            ExcelExportMethods exportDataToExcelObj = new ExcelExportMethods();
                            // The returned path replaces excelFileName, and the completion handler
                            // opens that path.
                            excelFileName = exportDataToExcelObj.SaveDataToExcel(patient, ExcelExportPageName.PulseOximeterMeasurement.ToString(), GeneralDeclaration.FromDate, GeneralDeclaration.ToDate, excelFileName);
                        }
                        else
                        {
                            // No file is written here, so the completion handler's open attempt
                            // falls back to the path message.
                            App.ShowOkMsg(Application.Current.Resources["DownloadDataNotAvailable"].ToString());
                        }
                    }
                    else
                    {
                        App.ShowOkMsg(Application.Current.Resources["DownloadValidation"].ToString());
                    }
                }
                catch (Exception excepObj)
                {
                    HelperMethods.ExcelErrorLog(GeneralDeclaration.excelErrorLogFileName, excepObj, "");
                    // Rethrown after logging, so e.Error is set and the completion handler shows
                    // the Excel error message.
                    throw;
                }
            }
        }

        /// <summary>
        /// Export Excel Worker Progress Changed
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="e">Progress Changed Event Argument</param>
        private void exportExcelWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                // Passes the percentage straight through to the progress window.
                dataTransferProgressWindow.SetProgressBarValue(e.ProgressPercentage);
            }
            catch (Exception excepObj)
            {
                HelperMethods.ExcelErrorLog(GeneralDeclaration.excelErrorLogFileName, excepObj, "");
            }
        }

        /// <summary>
        /// Export Excel Worker RunWorkerCompleted.
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="e">Run Worker Completed Event Argument</param>
        private void exportExcelWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The progress window is closed before any outcome message, so the message is not
            // shown behind it.
            try
            {
                //// Close Data Transfer Progress Window Popup
                this.dataTransferProgressWindow.Close();

                // File path
                if (e.Error != null)
                {
                    App.ShowErrorMsg(Application.Current.Resources["ErrorOccurForExcel"].ToString(), "");
                }
                else
                {
                    try
                    {
                        // If opening fails, the user is told where the file was saved: the [path]
                        // placeholder in the resource text is replaced with excelFileName.
                        objExcelReport.OpenExcelFile(excelFileName);
                    }
                    catch (Exception)
                    {
                        App.ShowOkMsg(Application.Current.Resources["ExcelExportPath"].ToString().Replace("[path]", excelFileName));
                    }
                }
            }
            catch (Exception excepObj)
            {
                // Covers failures such as closing the window. These are logged together with the
                // generic Excel error message.
                HelperMethods.ExcelErrorLog(GeneralDeclaration.excelErrorLogFileName, excepObj, "");
                App.ShowErrorMsg(Application.Current.Resources["ErrorOccurForExcel"].ToString(), "");
            }
        }

        /// <summary>
        /// DoPageLoad for this control
        /// </summary>
        public void DoPageLoad()
        {
            // The search filter is loaded before the data, and FillData then uses the shared date
            // range.
            searchFilter.DoPageLoad();
            this.FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

        /// <summary>
        /// Fill Respective Grid Data.
        /// </summary>
        /// <param name="fromDate">From Date</param>
        /// <param name="toDate">To Date</param>
        public void FillData(DateTime fromDate, DateTime toDate)
        {
            // A request is dropped, not queued, while the worker runs or while any busy indicator
            // is shown, for example during a delete.
            if (!fillGridWorker.IsBusy)
            {
                if (!App.busyIndicator.IsBusy)
                {
                    // The busy text is set before the indicator is shown; the indicator is hidden
                    // later by the grid update path.
                    App.busyIndicator.BusyContent = Application.Current.Resources["BusyIndicator_Loading"];
                    App.ShowHideBusyIndicator(true);
                    fillGridWorker.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// Enables the analysis tabs.
        /// </summary>
        private void EnableLoadControls()
        {
            // Re-enables the two analysis tabs of the shared tab control held in App.
            App.tabControl.tiDataAnalysis.IsEnabled = true;
            App.tabControl.tiDistributedAnalysis.IsEnabled = true;
        }

        /// <summary>
        /// Shows the save dialog for the Excel export.
        /// </summary>
        /// <returns>Dialog result</returns>
        public bool? SaveDialog()
        {
            // A new dialog is created on each call, so no earlier filename or filter carries over.
            saveFileDialog = new SaveFileDialog();
            saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            // The full name is split at spaces; a name with no space has no second part and gets
            // an empty last name.
            string firstName = GeneralDeclaration.currentPatientDetails.FullName.Split(' ')[0].ToString();
            string lastName = GeneralDeclaration.currentPatientDetails.FullName.Split(' ').ElementAtOrDefault(1) ?? string.Empty;
            // The file name is built from the first two space-separated parts of the patient's
            // full name, the page name and excelVersion.
            saveFileDialog.FileName = ExcelExportMethods.GetFileName(firstName, lastName, ExcelExportPageName.PulseOximeterMeasurement.ToString(), excelVersion);

            // Versions above the GeneralDeclaration.ExcelVersion threshold get .xlsx; anything
            // else gets .xls. When no Excel was found, excelVersion is 0, so .xls is chosen
            // whenever the threshold is zero or more.
            if (excelVersion > GeneralDeclaration.ExcelVersion)
            {
                saveFileDialog.DefaultExt = ".xlsx";
            }
            else
            {
                saveFileDialog.DefaultExt = ".xls";
            }

            if (excelVersion > GeneralDeclaration.ExcelVersion)
            {
                saveFileDialog.Filter = "(*.xlsx)|*.xlsx|All files (*.*)|*.*";
            }
            else
            {
                saveFileDialog.Filter = "(*.xls)|*.xls|All files (*.*)|*.*";
            }

            // FilterIndex is 1-based, so 1 selects the first filter, the Excel type, and not "All
            // files".
            saveFileDialog.FilterIndex = 1;
            // Restores the process's current directory after the dialog closes.
            saveFileDialog.RestoreDirectory = true;
            // Returns true, false or null; btnExcelExport_Click proceeds only on true.
            return saveFileDialog.ShowDialog();
        }

#region Events

        /// <summary>
        /// Data updated.
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="e">Routed Event Argument</param>
        private void editAnalysis_OnUpdate(object sender, RoutedEventArgs e)
        {
            // Raised by the add/edit window after a measurement is saved; reloads the grid for the
            // current date range.
            this.FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

        private void chSleepDataTransfer_OnInsert(object sender, RoutedEventArgs e)
        {
            // Also reloads the grid for the current date range when an insert is reported.
            this.FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

#endregion
    }
}
