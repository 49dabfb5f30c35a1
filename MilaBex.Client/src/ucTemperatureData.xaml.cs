/*
 * Shows a patient's temperature measurements in an embedded grid, and lets the user add, delete,
 * link medications to, and export those measurements to Excel. Slow work runs on three
 * BackgroundWorkers that the Loaded handler creates: one fetches the filtered grid rows, one
 * deletes the checked rows, and one writes the Excel file. Their completion handlers hide
 * indicators, report results and reload the grid through FillData. The date range comes from
 * GeneralDeclaration.FromDate/ToDate, and rows count as selected when their CheckAll flag is set.
 * Fields such as measurementsToDelete and excelFileName are set on the UI thread before a worker
 * starts, and the worker then reads them.
 */
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using MilaBex.Service;
using MilaBex.Client.HelperClasses;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Threading;

namespace MilaBex.Client
{
    public partial class ucTemperatureData : UserControl
    {
        #region Local Declaration

        /// <summary>
        /// Created inside the export DoWork and used afterwards in the completion handler to open
        /// the finished file.
        /// </summary>
        private clsExcelReport objExcelReport;
        /// <summary>
        /// Loads grid rows off the UI thread; FillData starts it only when it is idle.
        /// </summary>
        private BackgroundWorker fillGridWorker;

        private TemperatureService temperatureService;
        /// <summary>
        /// Non-modal progress window shown just before the export worker starts and closed in its
        /// completion handler.
        /// </summary>
        private chDataTransferProgress dataTransferProgressWindow;
        private BackgroundWorker exportExcelWorker;
        /// <summary>
        /// Excel major version read from the registry, or 0 when no Excel ProgID is registered;
        /// SaveDialog compares it with GeneralDeclaration.ExcelVersion to choose between .xlsx and
        /// .xls.
        /// </summary>
        private int excelVersion = 0;
        /// <summary>
        /// Starts as the path picked in the save dialog; when Excel is present, it is replaced by
        /// the path that SaveDataToExcel returns.
        /// </summary>
        private string excelFileName;
        /// <summary>
        /// Third dot-separated part of the registry CurVer value, kept as text so the Excel error
        /// log can record it.
        /// </summary>
        private string excelVersionKey;
        private Type officeType;
        private SaveFileDialog saveFileDialog;

        /// <summary>
        /// Deletes the rows in measurementsToDelete; the result is a count string that the
        /// completion handler shows.
        /// </summary>
        private BackgroundWorker deleteTemperatureDataWorker;
        /// <summary>
        /// Filled on the UI thread before the delete worker starts; read by DoWork and again by the
        /// completion handler to pick the singular or plural message.
        /// </summary>
        private List<TemperatureMeasurement> measurementsToDelete;

        /// <summary>
        /// Kept as a field so the OnInsert handler can read the dialog's operationMode after it
        /// closes.
        /// </summary>
        private chMeasurementMedicationRef measurementMedicationRef;

        #endregion

        #region Constructor

        /// <summary>
        /// Gives the embedded grid a back-reference to this control; the workers are not built
        /// until Loaded fires.
        /// </summary>
        public ucTemperatureData()
        {
            InitializeComponent();
            this.ucTemperatureDataGrid.temperatureData = this;
            this.Loaded += ucTemperatureData_Loaded;
        }

        #endregion

        #region Events

        /// <summary>
        /// Each Loaded event builds new workers that replace any earlier ones, so FillData and the
        /// export and delete handlers depend on this having run. It also publishes the control as
        /// App.temperatureData.
        /// </summary>
        public void ucTemperatureData_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender != null)
                App.temperatureData = sender as ucTemperatureData;
            this.ucTemperatureDataGrid.gridOwner = GridOwner.DataTab;
            this.fillGridWorker = new BackgroundWorker();
            this.fillGridWorker.DoWork += new DoWorkEventHandler(this.fillGridWorker_DoWork);
            this.fillGridWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.fillGridWorker_RunWorkerCompleted);
            this.exportExcelWorker = new BackgroundWorker();
            // Must be true, or the worker does not raise ProgressChanged.
            this.exportExcelWorker.WorkerReportsProgress = true;
            this.exportExcelWorker.DoWork += new DoWorkEventHandler(this.exportExcelWorker_DoWork);
            this.exportExcelWorker.ProgressChanged += new ProgressChangedEventHandler(this.exportExcelWorker_ProgressChanged);
            this.exportExcelWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.exportExcelWorker_RunWorkerCompleted);
            deleteTemperatureDataWorker = new BackgroundWorker();
            deleteTemperatureDataWorker.DoWork += deleteTemperatureDataWorker_DoWork;
            deleteTemperatureDataWorker.RunWorkerCompleted += deleteTemperatureDataWorker_RunWorkerCompleted;
            // The medication button is shown only to users whose level is Advanced, compared
            // without regard to case.
            if (GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                imgAddMedication.Visibility = Visibility.Visible;
            }
            else
            {
                imgAddMedication.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Refreshes the medication button, then the search filter, then loads rows for the current
        /// global date range, in that order.
        /// </summary>
        public void DoPageLoad()
        {
            CheckAdvanceUser();
            searchFilter.DoPageLoad();
            FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

        #region Add/Edit/Delete

        /// <summary>
        /// Opens a modal dialog for a new measurement. The measurement is marked as manual and in
        /// add mode and is tied to the selected patient; OnUpdate reloads the grid after a save.
        /// </summary>
        private void imgAdd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            chAddEditTemperatureMeasurement addMeasure = new chAddEditTemperatureMeasurement();
            addMeasure.measure = new TemperatureMeasurement();
            addMeasure.measure.IsAddedManually = true;
            addMeasure.measure.IsAddMode = true;
            addMeasure.measure.PatientId = GeneralDeclaration.currentSelectedPatientId;
            addMeasure.OnUpdate += editData_OnUpdate;
            addMeasure.ShowDialog();
        }

        private void editData_OnUpdate(object sender, RoutedEventArgs e)
        {
            FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

        private void imgDelete_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        private void imgDelete_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Copies each checked row into a slim TemperatureMeasurement holding only its ID and an
        /// UpdatedSource built from the PC prefix, release version, device id and the row's
        /// original source. If the grid's ItemsSource is not a List of measurements, the user sees
        /// the no-measurements warning. If no row is checked, a selection warning appears.
        /// Otherwise, after the user confirms, the busy indicator is shown and the delete worker
        /// starts; its completion handler hides the indicator.
        /// </summary>
        private void imgDelete_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                List<TemperatureMeasurement> list = this.ucTemperatureDataGrid.dgDataArea.ItemsSource as List<TemperatureMeasurement>;
                if (list != null)
                {
                    measurementsToDelete = list.Where(data => data.CheckAll).Select(data => new TemperatureMeasurement
                    {
                        TemperatureMeasurementID = data.TemperatureMeasurementID,
                        UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(),
                                                GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(),
                                                GeneralDeclaration.currentPatientDetails.DeviceId, data.Source)
                    }).ToList();
                    if (measurementsToDelete.Count < 1)
                    {
                        App.ShowWarningMsg(Application.Current.Resources["SelectMeasurementWarning"].ToString());
                    }
                    else
                    {
                        bool result = App.ShowYesNoMsg(Application.Current.Resources["ConfirmMeasurementDelete"].ToString());
                        if (result == true)
                        {
                            App.ShowHideBusyIndicator(true);
                            deleteTemperatureDataWorker.RunWorkerAsync();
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
        #endregion Add/Edit/Delete

        #region Excel Export

        /// <summary>
        /// Checks for Excel by its COM ProgID. When it is registered, reads CurVer from the
        /// registry, for example "Excel.Application.16", which splits on '.' into index 2 "16" and
        /// becomes excelVersion 16. Any failure here, such as a missing registry key, is written to
        /// the Excel error log with the version key and reported as a generic Excel error.
        /// </summary>
        private void btnExcelExport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                officeType = Type.GetTypeFromProgID("Excel.Application");
                if (officeType == null)
                {
                    this.excelVersion = 0;
                }
                else
                {
                    RegistryKey regExcel = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("Excel.Application", false);
                    RegistryKey regVersion = regExcel.OpenSubKey("CurVer", false);
                    excelVersionKey = regVersion.GetValue("").ToString();
                    excelVersionKey = excelVersionKey.Split('.')[2].ToString();
                    excelVersion = Convert.ToInt32(excelVersionKey);
                }

                // SaveDialog needs excelVersion set first, since it chooses the default name and
                // extension from it; if the dialog is cancelled, nothing is exported.
                bool? result = SaveDialog();
                if (result == true)
                {
                    excelFileName = saveFileDialog.FileName;
                    // The window is shown before the worker starts so that it is visible for the
                    // whole export.
                    dataTransferProgressWindow = new chDataTransferProgress();
                    dataTransferProgressWindow.lblProgress.Text = Application.Current.Resources["Analysis_LBL_Progress"].ToString();
                    dataTransferProgressWindow.Show();
                    exportExcelWorker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                HelperMethods.ExcelErrorLog(GeneralDeclaration.excelErrorLogFileName.ToString(), ex, excelVersionKey);
                App.ShowErrorMsg(Application.Current.Resources["ErrorOccurForExcel"].ToString());
            }
        }

        #endregion Excel Export

        #endregion Events

        #region Background worker methods

        /// <summary>
        /// Sends the worker's list to the grid through the Dispatcher. When DoWork caught an
        /// exception, e.Result was never set, so null is passed.
        /// </summary>
        private void fillGridWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                this.Dispatcher.BeginInvoke(new Action<List<TemperatureMeasurement>>(this.ucTemperatureDataGrid.UpdateGridSource), new object[] { e.Result });
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// Worker threads do not take on the app's startup culture, so it is set here for date and
        /// number handling. The medication data is loaded through HelperClass before the grid is
        /// asked for rows in the global date range. Exceptions are handled here, so the completion
        /// handler still runs with a null result.
        /// </summary>
        private void fillGridWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                Thread.CurrentThread.CurrentCulture = GeneralDeclaration.startupCultureInfo;
                HelperClass objLocal = new HelperClass();
                objLocal.SelectMedicationForAllUsers(MedicationDataType.All);
                objLocal.SelectMedicationAndMedicationRefByPatientId(GeneralDeclaration.currentSelectedPatientId);

                 // Reads GeneralDeclaration.FromDate/ToDate, not the arguments that were given to
                 // FillData.
                 e.Result = this.ucTemperatureDataGrid.GetFilteredData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// Loads the selected patient. With no Excel ProgID, it writes the file with
        /// ExportUserDetail. Otherwise it reads the version again, logs it with a null exception,
        /// and calls SaveDataToExcel only when the patient id is positive and the patient was
        /// found. Exceptions are logged and then rethrown, so they reach the completion handler as
        /// e.Error.
        /// </summary>
        private void exportExcelWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
               
                PatientService patientService = new PatientService();
                Patient selectedPatient = patientService.SelectPatientByID(GeneralDeclaration.currentSelectedPatientId);

                this.objExcelReport = new clsExcelReport();
                this.officeType = Type.GetTypeFromProgID("Excel.Application");
                if (officeType == null)
                {
                    ExcelExportMethods objExcelExportMethod = new ExcelExportMethods();
                    objExcelExportMethod.ExportUserDetail(selectedPatient,
                                        ExcelExportPageName.TemperatureMeasurement.ToString(), GeneralDeclaration.FromDate,
                                        GeneralDeclaration.ToDate, excelFileName);
                }
                else
                {
                    excelVersionKey = string.Empty;
                    RegistryKey regExcel = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("Excel.Application", false);
                    RegistryKey regVersion = regExcel.OpenSubKey("CurVer", false);
                    excelVersionKey = regVersion.GetValue("").ToString();
                    excelVersionKey = excelVersionKey.Split('.')[2].ToString();
                    excelVersion = Convert.ToInt32(excelVersionKey);

                    // Logs the detected version key with a null exception, even when nothing has
                    // failed.
                    HelperMethods.ExcelErrorLog(GeneralDeclaration.excelErrorLogFileName.ToString(), null, excelVersionKey);
                    if (GeneralDeclaration.currentSelectedPatientId > 0)
                    {
                        if (selectedPatient != null)
                        {
                            ExcelExportMethods objExcelExportMethod = new ExcelExportMethods();
                            // SaveDataToExcel returns the file's final path, which replaces the
                            // dialog's path and is the one opened later.
                            excelFileName = objExcelExportMethod.SaveDataToExcel(selectedPatient, ExcelExportPageName.TemperatureMeasurement.ToString(), GeneralDeclaration.FromDate, GeneralDeclaration.ToDate, excelFileName);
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
                throw;
            }
        }

        /// <summary>
        /// Passes the worker's percentage to the progress window's bar.
        /// </summary>
        private void exportExcelWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                dataTransferProgressWindow.SetProgressBarValue(e.ProgressPercentage);
            }
            catch (Exception ex)
            {
                HelperMethods.ExcelErrorLog(GeneralDeclaration.excelErrorLogFileName.ToString(), ex, excelVersionKey);
                App.ShowErrorMsg(Application.Current.Resources["ErrorOccurForExcel"].ToString());
            }
        }

        private void exportExcelWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // The progress window is closed first, so it also closes when the export failed
                // inside DoWork; that failure is reported here and no file is opened.
                this.dataTransferProgressWindow.Close();
                if (e.Error != null)
                {
                    App.ShowErrorMsg(Application.Current.Resources["ErrorOccurForExcel"].ToString());
                    return;
                }
                try
                {
                    // If the file cannot be opened, the user is still told where it was saved: the
                    // "[path]" placeholder in the message is replaced with excelFileName.
                    objExcelReport.OpenExcelFile(excelFileName);
                }
                catch (Exception ex)
                {
                    GeneralMethods.HandleError(ex);
                    App.ShowOkMsg(Application.Current.Resources["ExcelExportPath"].ToString().Replace("[path]", excelFileName));
                }
            }
            catch (Exception ex)
            {
                HelperMethods.ExcelErrorLog(GeneralDeclaration.excelErrorLogFileName.ToString(), ex, excelVersionKey);
                App.ShowErrorMsg(Application.Current.Resources["ErrorOccurForExcel"].ToString());
            }
        }

        /// <summary>
        /// e.Result holds the deleted count as text from DoWork, for example "3", which gives "3 "
        /// followed by the plural message. The message is singular only when exactly one row was
        /// sent. The grid is reloaded on both success and error.
        /// </summary>
        private void deleteTemperatureDataWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            App.ShowHideBusyIndicator(false);
            if (e.Error != null)
                GeneralMethods.HandleError(e.Error);
            else if (measurementsToDelete.Count == 1)
                App.ShowOkMsg(e.Result + " " + Application.Current.Resources["SingleMeasurementDelete"].ToString());
            else
                App.ShowOkMsg(e.Result + " " + Application.Current.Resources["MultipleMeasurementDelete"].ToString());
            FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

        /// <summary>
        /// Sets the startup culture for this worker thread. There is no catch here, so a failure in
        /// the service reaches the completion handler as e.Error.
        /// </summary>
        private void deleteTemperatureDataWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Thread.CurrentThread.CurrentCulture = GeneralDeclaration.startupCultureInfo;
            temperatureService = new TemperatureService();
            e.Result = temperatureService.DeleteSelectedTemperatureMeasurement(measurementsToDelete).ToString();
        }
        #endregion Background worker methods

        #region HelperMethods

        /// <summary>
        /// Does nothing while the grid worker is running or the global busy indicator is showing;
        /// the request is dropped, not queued. An invalid range switches the filter to a year
        /// ending now, updates the global dates and the filter buttons, hides the custom date
        /// range, and calls itself again with the new globals.
        /// </summary>
        public void FillData(DateTime fromDate, DateTime toDate)
        {
            if (!fillGridWorker.IsBusy)
            {
                if (HelperMethods.IsValidSearchCriteria(fromDate, toDate))
                {
                    if (!App.busyIndicator.IsBusy)
                    {
                        App.busyIndicator.BusyContent = Application.Current.Resources["BusyIndicator_Loading"];
                        App.ShowHideBusyIndicator(true);
                        // The busy indicator is shown before the worker starts; hiding it is left
                        // to code after the grid update.
                        fillGridWorker.RunWorkerAsync();
                    }
                }
                else
                {
                    App.ShowOkMsg(Application.Current.Resources["YearsValidation"].ToString());
                    searchFilter.ResetButtonStyle();
                    searchFilter.SetButtonStyle(searchFilter.btnYearFilter);
                    GeneralDeclaration.currentDateSearchCriteria = DateSearchCriteria.Year;
                    HelperMethods.SetDates(DateSearchCriteria.Year, DateTime.Now, null);
                    GeneralDeclaration.ToDate = toDate = DateTime.Now;
                    GeneralDeclaration.FromDate = fromDate = HelperMethods.GetFromDate(GeneralDeclaration.iDays, GeneralDeclaration.ToDate);
                    App.ShowHideDateRange(false);
                    FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
                }
            }
        }

        /// <summary>
        /// Same visibility rule as in the Loaded handler, but this one also allows for no current
        /// patient details, in which case the button is hidden.
        /// </summary>
        private void CheckAdvanceUser()
        {
            if (MilaBex.Core.GeneralDeclaration.currentPatientDetails != null && GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                imgAddMedication.Visibility = Visibility.Visible;
            }
            else
            {
                imgAddMedication.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Builds a save dialog that opens on the desktop, with a default name made from the
        /// patient's name, the temperature page name and excelVersion. It returns ShowDialog's
        /// result, which is true only when the user confirms. The chosen path is then read from the
        /// saveFileDialog field.
        /// </summary>
        public bool? SaveDialog()
        {
            saveFileDialog = new SaveFileDialog();
            saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            // FullName is split on a space and parts 0 and 1 are used; a name with no space gets
            // an empty last name.
            saveFileDialog.FileName = ExcelExportMethods.GetFileName(GeneralDeclaration.currentPatientDetails.FullName.Split(' ')[0].ToString(), GeneralDeclaration.currentPatientDetails.FullName.Split(' ').ElementAtOrDefault(1) ?? string.Empty, ExcelExportPageName.TemperatureMeasurement.ToString(), excelVersion);
            // Only a version above the configured GeneralDeclaration.ExcelVersion gets .xlsx; an
            // equal or lower one, including 0 when no ProgID was found but the threshold is not
            // negative, gets .xls.
            if (this.excelVersion > GeneralDeclaration.ExcelVersion)
                saveFileDialog.DefaultExt = ".xlsx";
            else
                saveFileDialog.DefaultExt = ".xls";

            if (this.excelVersion > GeneralDeclaration.ExcelVersion)
                saveFileDialog.Filter = "(*.xlsx)|*.xlsx|All files (*.*)|*.*";
            else
                saveFileDialog.Filter = "(*.xls)|*.xls|All files (*.*)|*.*";

            // FilterIndex is 1-based, so the Excel-format filter comes first and is preselected.
            saveFileDialog.FilterIndex = 1;
            saveFileDialog.RestoreDirectory = true;
            return saveFileDialog.ShowDialog();
        }
        #endregion HelperMethods

        #region Medication Handling

        /// <summary>
        /// Shows the medication dialog only when the current user has at least one medication. With
        /// exactly one checked row, it opens in Edit mode, preloaded with that measurement's
        /// existing links from the global cache. With several checked rows, it opens in MultiEdit
        /// mode with all of their IDs. With none checked, a warning is shown instead.
        /// </summary>
        private void imgAddMedication_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            HelperClass objHelperClass = new HelperClass();
            bool medExists = objHelperClass.CheckIfMedicationExistsForCurrentUser();
            if (medExists == true)
            {
                measurementMedicationRef = new chMeasurementMedicationRef();
                List<TemperatureMeasurement> list = this.ucTemperatureDataGrid.dgDataArea.ItemsSource as List<TemperatureMeasurement>;
                if (list != null)
                {
                    List<Int32> measurementIdList = list.Where(data => data.CheckAll).Select(data => data.TemperatureMeasurementID).ToList();
                    List<String> sources = list.Where(t => t.CheckAll).Select(t => t.Source).ToList();
                    List<DateTime> measurementDates = list.Where(t => t.CheckAll).Select(t => t.MeasurementDate).ToList();
                    if (measurementIdList.Count < 1)
                    {
                        App.ShowWarningMsg(Application.Current.Resources["SelectMeasurementForMedicationWarning"].ToString());
                    }
                    else
                    {
                        if (measurementIdList.Count == 1)
                        {
                            // This runs only when the count is exactly 1, so FirstOrDefault always
                            // returns the one checked ID.
                            int measurementID = measurementIdList.FirstOrDefault();

                            measurementMedicationRef.operationMode = chMeasurementMedicationRef.OperationMode.Edit;
                            measurementMedicationRef.selectedMedications = GeneralDeclaration.measurementMedicationRefForCurrentUser
                                                .Where(t => t.TemperatureMeasurementID == measurementID).ToList();
                            measurementMedicationRef.measurementID = measurementID;
                            measurementMedicationRef.parentDeviceClass = DeviceClassName.Temperature;

                            measurementMedicationRef.OnInsert += addTemperatureMeasurement_OnInsert;
                            measurementMedicationRef.ShowDialog();
                        }
                        else
                        {
                            measurementMedicationRef.operationMode = chMeasurementMedicationRef.OperationMode.MultiEdit;
                            measurementMedicationRef.parentDeviceClass = DeviceClassName.Temperature;
                            measurementMedicationRef.measurementIds = new List<int>();
                            measurementMedicationRef.measurementIds.AddRange(measurementIdList);
                            measurementMedicationRef.OnInsert += addTemperatureMeasurement_OnInsert;
                            measurementMedicationRef.ShowDialog();
                        }
                    }
                }
            }
            else
            {
                App.ShowWarningMsg(Application.Current.Resources["NoMedicationError"].ToString());
            }
        }

        /// <summary>
        /// Chooses the success message from the dialog's mode, then reloads the grid so the new
        /// links appear.
        /// </summary>
        private void addTemperatureMeasurement_OnInsert(object sender, RoutedEventArgs e)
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
        #endregion
    }
}
