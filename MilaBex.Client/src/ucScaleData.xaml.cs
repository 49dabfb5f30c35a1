/*
 * Hosts the scale-measurement data tab: it loads the filtered measurement grid, lets the user add,
 * delete and link medication to checked rows, and exports the data to a spreadsheet. Each long
 * task runs on its own BackgroundWorker, created in the Loaded handler, so Loaded must fire before
 * FillData, delete or export can run. Grid loads go through FillData, which starts the fill worker
 * only when nothing else shows the shared busy indicator. Dialogs that change data call back into
 * FillData to reload the grid, and the date range always comes from GeneralDeclaration.FromDate
 * and ToDate.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using MilaBex.Core;
using static MilaBex.Core.Enums;
using MilaBex.Core.Entity;
using MilaBex.Service;
using System.Windows.Input;
using MilaBex.Client.HelperClasses;
using System.Linq;
using Microsoft.Win32;
using System.Collections.Generic;

namespace MilaBex.Client
{
    public partial class ucScaleData : UserControl
    {
        #region [ Declaration ] -- 

        /// <summary>
        /// Created when an export starts; the completion handler uses it to open the finished file.
        /// </summary>
        clsExcelReport objExcelReport;
        BackgroundWorker fillGridWorker;
        ScaleMeasurementService scaleMeasurementService;
        chDataTransferProgress dataTransferProgressWindow;
        /// <summary>
        /// Reports progress to the progress window, which is shown before the worker starts and
        /// closed when it completes.
        /// </summary>
        BackgroundWorker exportExcelWorker = null;
        /// <summary>
        /// Holds the path chosen in the save dialog; the export worker may overwrite it with the
        /// path it actually wrote, and that path is the one that gets opened.
        /// </summary>
        string excelFileName = null;
        /// <summary>
        /// Parsed from the registry when Excel is registered and 0 when it is not; SaveDialog
        /// compares it with GeneralDeclaration.ExcelVersion to choose the file extension.
        /// </summary>
        int excelVersion = 0;
        private string excelVersionKey;
        private Type officeType;
        private SaveFileDialog saveFileDialog;
        private BackgroundWorker deleteScaleDataWorker;
        /// <summary>
        /// Set on the UI thread before the delete worker starts and read by both its DoWork and
        /// completion handlers, so it must not change while a delete runs.
        /// </summary>
        private List<ScaleMeasurement> measurementsToDelete;
        /// <summary>
        /// Keeps the last medication-link dialog so the OnInsert handler can read its operationMode
        /// after it closes.
        /// </summary>
        chMeasurementMedicationRef measurementMedicationRef;
        #endregion

        #region [ Constructor ] --

        public ucScaleData()
        {
            InitializeComponent();
            // Gives the embedded grid a reference back to this tab before any load happens.
            this.ucScaleDataGrid.scaleData = this;
            Loaded += ucScaleData_Loaded;
        }
        #endregion

        #region [ Methods ] -- 

        public void ucScaleData_Loaded(object sender, RoutedEventArgs e)
        {
            // Registers this instance as the application-wide scale data tab when raised as a real
            // event.
            if (sender != null)
                App.scaleData = sender as ucScaleData;

            ucScaleDataGrid.gridOwner = GridOwner.DataTab;

            // The workers are created here rather than in the constructor, so FillData, delete and
            // export need Loaded to have run first.
            fillGridWorker = new BackgroundWorker();
            fillGridWorker.DoWork += fillGridWorker_DoWork;
            fillGridWorker.RunWorkerCompleted += fillGridWorker_RunWorkerCompleted;

            exportExcelWorker = new BackgroundWorker { WorkerReportsProgress = true };
            exportExcelWorker.DoWork += exportExcelWorker_DoWork;
            exportExcelWorker.ProgressChanged += exportExcelWorker_ProgressChanged;
            exportExcelWorker.RunWorkerCompleted += exportExcelWorker_RunWorkerCompleted;

            this.deleteScaleDataWorker = new BackgroundWorker();
            this.deleteScaleDataWorker.DoWork += new DoWorkEventHandler(this.deleteScaleDataWorker_DoWork);
            this.deleteScaleDataWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.deleteScaleDataWorker_RunWorkerCompleted);

            // The comparison ignores case, so a stored level of "advanced" or "ADVANCED" matches
            // the enum name Advanced.
            if (GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                imgAddMedication.Visibility = Visibility.Visible;
            }
            else
            {
                imgAddMedication.Visibility = Visibility.Collapsed;
            }
        }

        public void DoPageLoad()
        {
            // Sets button visibility first, then lets the search filter load, then reloads the
            // grid with the current date range.
            CheckAdvanceUser();
            searchFilter.DoPageLoad();
            FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

        private void dpFromDate_KeyDown(object sender, KeyEventArgs e)
        {
            GeneralValidations.ValidDateCharacters(sender, e);
        }

        private void dpToDate_KeyDown(object sender, KeyEventArgs e)
        {
            GeneralValidations.ValidDateCharacters(sender, e);
        }

        private void chkSelectAll_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void chkSelectAll_Unchecked(object sender, RoutedEventArgs e)
        {

        }

        private void dgDataArea_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void imgAdd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The new measurement is marked as manual and in add mode and gets the currently
            // selected patient id; saving it raises OnUpdate, which reloads the grid.
            var addMeasurementDataWindow = new chAddEditScaleMeasurement();
            addMeasurementDataWindow.measure = new ScaleMeasurement(); ;
            addMeasurementDataWindow.measure.IsAddedManually = true;
            addMeasurementDataWindow.measure.IsAddMode = true;
            addMeasurementDataWindow.measure.PatientId = GeneralDeclaration.currentSelectedPatientId;
            addMeasurementDataWindow.OnUpdate += new RoutedEventHandler(editData_OnUpdate);

            addMeasurementDataWindow.ShowDialog();
        }

        private void editData_OnUpdate(object sender, RoutedEventArgs e)
        {
            FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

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
                // The as-cast gives null when the grid's source is missing or is not a
                // List<ScaleMeasurement>, and the else branch then shows the no-measurements
                // warning.
                List<ScaleMeasurement> scaleDataList = ucScaleDataGrid.dgDataArea.ItemsSource as List<ScaleMeasurement>;
                if (scaleDataList != null)
                {
                    // Only checked rows are taken, and each is copied into a light object holding
                    // just its id and an UpdatedSource string built from the PC prefix, release
                    // version, device id and the row's own source.
                    this.measurementsToDelete = (from data in scaleDataList where data.CheckAll select new ScaleMeasurement()
                    {
                        ScaleMeasurementID = data.ScaleMeasurementID,
                        UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, data.Source)
                    }).ToList();
                    if (this.measurementsToDelete.Count < 1)
                    {
                        App.ShowWarningMsg(Application.Current.Resources["SelectMeasurementWarning"].ToString());
                    }
                    else
                    {
                        // The worker starts only after the user confirms; the busy indicator stays
                        // on until the delete completion handler hides it.
                        bool flag = App.ShowYesNoMsg(Application.Current.Resources["ConfirmMeasurementDelete"].ToString(), "");
                        if (flag)
                        {
                            App.ShowHideBusyIndicator(true);
                            this.deleteScaleDataWorker.RunWorkerAsync();
                        }
                    }
                }
                else
                {
                    App.ShowWarningMsg(Application.Current.Resources["NoMeasurementsFoundToDelete"].ToString());
                }
                // Resets the hand cursor set on mouse enter, because the message boxes can take
                // the mouse away before MouseLeave fires.
                Cursor = Cursors.Arrow;
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        private void imgTargetWeight_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var targetWeightWindow = new chShowTargetWeight();
            targetWeightWindow.OnUpdate += new RoutedEventHandler(showTargetWeight_OnUpdate);
            targetWeightWindow.ShowDialog();
        }

        private void showTargetWeight_OnUpdate(object sender, RoutedEventArgs e)
        {
            FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

        private void btnExcelExport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A null type means no Excel COM class is registered; excelVersion 0 then makes
                // SaveDialog pick its non-xlsx defaults unless the threshold is below zero.
                officeType = Type.GetTypeFromProgID("Excel.Application");
                if (officeType == null)
                {
                    excelVersion = 0;
                }
                else
                {
                    // Reads the default value of the CurVer key, splits it on dots and parses the
                    // third part as the version number; a value with fewer than three parts or a
                    // non-numeric third part throws, and the outer catch logs it and shows the
                    // Excel error message.
                    RegistryKey key = Registry.ClassesRoot.OpenSubKey("Excel.Application", false).OpenSubKey("CurVer", false);
                    excelVersionKey = key.GetValue("").ToString();

                    excelVersionKey = excelVersionKey.Split('.')[2].ToString();
                    excelVersion = Convert.ToInt32(excelVersionKey);
                }

                // Nothing happens if the dialog is cancelled, since ShowDialog then returns false
                // or null.
                bool? dialogResult = SaveDialog();
                if (dialogResult == true)
                {
                    excelFileName = saveFileDialog.FileName;

                    try
                    {
                        // The progress window is shown before the worker starts so that progress
                        // and completion handlers always have a window to update and close.
                        dataTransferProgressWindow = new chDataTransferProgress();
                        dataTransferProgressWindow.lblProgress.Text = Application.Current.Resources["Analysis_LBL_Progress"].ToString();
                        dataTransferProgressWindow.Show();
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

        private void imgWHR_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var whrWindow = new chShowWHR();
            whrWindow.OnUpdate += new RoutedEventHandler(showWHR_OnUpdate);
            whrWindow.ShowDialog();
        }

        private void showWHR_OnUpdate(object sender, RoutedEventArgs e)
        {
            FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

        private void imgWHR_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void imgWHR_MouseLeave(object sender, MouseEventArgs e)
        {

        }
        #endregion

        #region [ Background Worker Completed Events ] --

        void fillGridWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // The result is passed as a one-element object array to match the Action's single
                // parameter; if DoWork caught an exception, e.Result is null and the grid gets
                // null.
                this.Dispatcher.BeginInvoke(new Action<List<ScaleMeasurement>>(ucScaleDataGrid.UpdateGridSource), new[] { e.Result });
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        #endregion

        #region [ Background Worker DoWork Events ] --

        void fillGridWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Worker threads do not take on the UI thread's culture, so the startup culture is
                // set here to make date and number handling in the query match the UI.
                System.Threading.Thread.CurrentThread.CurrentCulture = GeneralDeclaration.startupCultureInfo;
                HelperClass helperClass = new HelperClass();
                // Loads every user's medication data and then this patient's medication and
                // measurement links before the grid data is fetched.
                helperClass.SelectMedicationForAllUsers(MedicationDataType.All);
                helperClass.SelectMedicationAndMedicationRefByPatientId(GeneralDeclaration.currentSelectedPatientId);
                // Exceptions are handled inside this method and not rethrown, so the completion
                // handler runs with a null result and not with e.Error.
                e.Result = ucScaleDataGrid.GetFilteredData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        private void exportExcelWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            objExcelReport = new clsExcelReport();

            try
            {
                PatientService patientService = new PatientService();
                Patient currentPatientDetails = patientService.SelectPatientByID(GeneralDeclaration.currentSelectedPatientId);

                objExcelReport = new clsExcelReport();
                // The registry is checked again on this thread; with no Excel registered the
                // export writes the file through ExportUserDetail without using Excel.
                officeType = Type.GetTypeFromProgID("Excel.Application");
                if (officeType == null)
                {
                    ExcelExportMethods excelExportMethods = new ExcelExportMethods();
                    excelExportMethods.ExportUserDetail(currentPatientDetails, ExcelExportPageName.ScaleMeasurement.ToString(), GeneralDeclaration.FromDate, GeneralDeclaration.ToDate, this.excelFileName);
                }
                else
                {

                    // Reads the version again the same way as the click handler, then logs it with
                    // a null exception so the error log records which Excel version ran the
                    // export.
                    this.excelVersionKey = string.Empty;
                    RegistryKey key = Registry.ClassesRoot.OpenSubKey("Excel.Application", false).OpenSubKey("CurVer", false);
                    this.excelVersionKey = key.GetValue("").ToString();
                    this.excelVersionKey = this.excelVersionKey.Split('.')[2].ToString();
                    excelVersion = Convert.ToInt32(excelVersionKey);
                    HelperMethods.ExcelErrorLog(GeneralDeclaration.excelErrorLogFileName.ToString(), null, excelVersionKey);

                    // The spreadsheet is written only for a selected patient id above 0 whose
                    // record was found; otherwise a message explains why nothing was exported.
                    if (GeneralDeclaration.currentSelectedPatientId > 0)
                    {
                        if (currentPatientDetails != null)
                        {
                            ExcelExportMethods excelExportMethods = new ExcelExportMethods();
                            // The path returned by SaveDataToExcel replaces the chosen one, so the
                            // completion handler opens the file that was actually written.
                            this.excelFileName = excelExportMethods.SaveDataToExcel(currentPatientDetails, ExcelExportPageName.ScaleMeasurement.ToString(), GeneralDeclaration.FromDate, GeneralDeclaration.ToDate, this.excelFileName);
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
            }
            catch (Exception ex)
            {
                HelperMethods.ExcelErrorLog(GeneralDeclaration.excelErrorLogFileName.ToString(), ex, excelVersionKey);
                // Rethrowing after logging makes the worker report the failure through e.Error,
                // which the completion handler turns into the Excel error message.
                throw;
            }
        }

        private void exportExcelWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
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
                // Closed first so the progress window goes away on both success and failure.
                dataTransferProgressWindow.Close();
                if (e.Error != null)
                {
                    App.ShowErrorMsg(Application.Current.Resources["ErrorOccurForExcel"].ToString(), "");
                    return;
                }

                try
                {
                    // If opening the file fails, the user is told where it was saved instead; the
                    // "[path]" placeholder in the resource text is replaced with the file name.
                    objExcelReport.OpenExcelFile(this.excelFileName);
                }
                catch (Exception)
                {
                    App.ShowOkMsg(Application.Current.Resources["ExcelExportPath"].ToString().Replace("[path]", this.excelFileName));
                }
            }
            catch (Exception ex)
            {
                HelperMethods.ExcelErrorLog(GeneralDeclaration.excelErrorLogFileName.ToString(), ex, excelVersionKey);
                App.ShowErrorMsg(Application.Current.Resources["ErrorOccurForExcel"].ToString(), "");
            }
        }

        private void deleteScaleDataWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Hides the busy indicator before the reload so that FillData, which will not start
            // while the indicator is busy, can run.
            App.ShowHideBusyIndicator(false);
            if (e.Error != null)
            {
                GeneralMethods.HandleError(e.Error);
            }
            else if (this.measurementsToDelete.Count == 1)
            {
                App.ShowOkMsg(e.Result + " " + Application.Current.Resources["SingleMeasurementDelete"].ToString());
            }
            else
            {
                App.ShowOkMsg(e.Result + " " + Application.Current.Resources["MultipleMeasurementDelete"].ToString());
            }
            // Reloads after both success and error so the grid shows what is left in the store.
            this.FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

        private void deleteScaleDataWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = GeneralDeclaration.startupCultureInfo;
            this.scaleMeasurementService = new ScaleMeasurementService();
            // The service's return value becomes a string so the completion handler can join it
            // with the message text.
            e.Result = this.scaleMeasurementService.DeleteScaleMeasurementList(this.measurementsToDelete).ToString();
        }

        #endregion

        #region [ Helper Methods ] --

        public void FillData(DateTime fromDate, DateTime toDate)
        {
            // A reload asked for while the fill worker runs or while any busy indicator shows is
            // dropped, not queued; the worker reads its date range from GeneralDeclaration, not
            // from these parameters.
            if (!fillGridWorker.IsBusy)
            {
                if (!App.busyIndicator.IsBusy)
                {
                    App.busyIndicator.BusyContent = Application.Current.Resources["BusyIndicator_Loading"];
                    App.ShowHideBusyIndicator(true);
                    fillGridWorker.RunWorkerAsync();
                }
            }
        }

        private void CheckAdvanceUser()
        {
            // Unlike the Loaded handler, this checks for a missing patient record and also sets
            // the WHR button; both buttons are shown only for the Advanced level.
            if (GeneralDeclaration.currentPatientDetails != null && GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                this.imgWHR.Visibility = Visibility.Visible;
                imgAddMedication.Visibility = Visibility.Visible;
            }
            else
            {
                this.imgWHR.Visibility = Visibility.Collapsed;
                imgAddMedication.Visibility = Visibility.Collapsed;
            }
        }

        public bool? SaveDialog()
        {
            this.saveFileDialog = new SaveFileDialog();
            // Starts on the desktop; RestoreDirectory puts the process's current directory back
            // after the dialog closes.
            this.saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            // The first two space-separated parts of the patient's full name form the file name;
            // a name with no space gets an empty last name.
            this.saveFileDialog.FileName = ExcelExportMethods.GetFileName(GeneralDeclaration.currentPatientDetails.FullName.Split(' ')[0].ToString(), GeneralDeclaration.currentPatientDetails.FullName.Split(' ').ElementAtOrDefault(1) ?? string.Empty, ExcelExportPageName.ScaleMeasurement.ToString(), excelVersion);

            // The comparison is strict: an excelVersion equal to GeneralDeclaration.ExcelVersion
            // still gets .xls; the extension and the first filter entry are chosen by the same
            // test so they always agree.
            if (excelVersion > GeneralDeclaration.ExcelVersion)
                this.saveFileDialog.DefaultExt = ".xlsx";
            else
                this.saveFileDialog.DefaultExt = ".xls";
            if (excelVersion > GeneralDeclaration.ExcelVersion)
                this.saveFileDialog.Filter = "(*.xlsx)|*.xlsx|All files (*.*)|*.*";
            else
                this.saveFileDialog.Filter = "(*.xls)|*.xls|All files (*.*)|*.*";


            this.saveFileDialog.FilterIndex = 1;
            this.saveFileDialog.RestoreDirectory = true;

            return this.saveFileDialog.ShowDialog();
        }

        #endregion

        private void imgAddMedication_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            HelperClass helper = new HelperClass();
            // Linking needs at least one medication for the current user; without one only a
            // warning is shown.
            bool MedicationExists = helper.CheckIfMedicationExistsForCurrentUser();
            if (MedicationExists == true)
            {
                measurementMedicationRef = new chMeasurementMedicationRef();
                // MultiEdit is the starting mode; a single checked row switches it to Edit below,
                // so the OnInsert handler can tell which case ran.
                measurementMedicationRef.operationMode = chMeasurementMedicationRef.OperationMode.MultiEdit;
                List<ScaleMeasurement> scaleDataList = ucScaleDataGrid.dgDataArea.ItemsSource as List<ScaleMeasurement>;
                if (scaleDataList != null)
                {
                    // The ids of checked rows decide the mode: none shows a warning, one opens
                    // Edit, two or more open MultiEdit.
                    List<int> selectedDeviceMeasurementIds = scaleDataList.Where(data => data.CheckAll).Select(Data => Data.ScaleMeasurementID).ToList();
                    List<List<int>> medicationIdsList = scaleDataList.Where(data => data.CheckAll).Select(Data => Data.MedicineIds).ToList();
                    if (selectedDeviceMeasurementIds.Count < 1)
                    {
                        App.ShowWarningMsg(Application.Current.Resources["SelectMeasurementForMedicationWarning"].ToString());
                    }
                    else if (selectedDeviceMeasurementIds.Count == 1)
                    {
                        int selectedMeasurementID = selectedDeviceMeasurementIds.FirstOrDefault();
                        measurementMedicationRef.operationMode = chMeasurementMedicationRef.OperationMode.Edit;
                        // For a single row the dialog is filled with that measurement's existing
                        // medication links from the current user's cached list, so it opens
                        // showing what is already linked.
                        measurementMedicationRef.selectedMedications = GeneralDeclaration.measurementMedicationRefForCurrentUser.Where(t => (t.ScaleMeasurementId == selectedMeasurementID)).ToList();
                        measurementMedicationRef.measurementID = selectedMeasurementID;
                        measurementMedicationRef.parentDeviceClass = DeviceClassName.DiagnosticScaleMonitor;
                        measurementMedicationRef.OnInsert += new RoutedEventHandler(addMeasurementMedicationRef_OnInsert);
                        measurementMedicationRef.ShowDialog();
                    }
                    else
                    {
                        measurementMedicationRef.parentDeviceClass = DeviceClassName.DiagnosticScaleMonitor;
                        // In multi-edit the dialog gets only the list of checked ids and no
                        // existing links, since the rows may have different ones.
                        measurementMedicationRef.measurementIds = new List<int>();
                        measurementMedicationRef.measurementIds.AddRange(selectedDeviceMeasurementIds);
                        measurementMedicationRef.OnInsert += new RoutedEventHandler(addMeasurementMedicationRef_OnInsert);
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
        /// This event is raised from MeasurementMedicationRef when insertion is done to refresh the screen.
        /// </summary>
        void addMeasurementMedicationRef_OnInsert(object sender, RoutedEventArgs e)
        {
            // Reads the mode from the last dialog opened, so Edit gives the single-link message
            // and MultiEdit gives the multiple-link message before the grid reloads.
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

    }
}
