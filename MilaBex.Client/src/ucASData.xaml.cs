/*
 * Shows a patient's activity-sensor measurements for the date range in GeneralDeclaration, and
 * lets the user add, delete and export them and link medication to them. The Loaded handler
 * creates four BackgroundWorkers: two load the grid, one for the master view and one for the
 * details view, one deletes and one exports. Each worker hands its result back to ASDataGrid or
 * the user on the UI thread. State passes between the UI thread and the workers through fields:
 * measurementsToDelete is built before deleteASDataWorker starts and is read again when it
 * completes, and excelFileName is set from the save dialog before exportExcelWorker starts and is
 * opened when it ends. App.isASDetailView chooses between the master path and the details path in
 * nearly every handler.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using MilaBex.Client.HelperClasses;
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using MilaBex.Service;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

#endregion

namespace MilaBex.Client
{
    /// <summary>
    ///     Interaction logic for ucASData.xaml
    /// </summary>
    public partial class ucASData
    {
        #region Private Variables
        /// <summary>
        /// Created in the Loaded handler; runs the deletion off the UI thread.
        /// </summary>
        private BackgroundWorker deleteASDataWorker;
        /// <summary>
        /// Loads master rows with their child details for the master view of ASDataGrid.
        /// </summary>
        private BackgroundWorker fillGridWorker;
        /// <summary>
        /// Loads only detail rows, for the details view of a single master measurement.
        /// </summary>
        private BackgroundWorker fillDetailsGridWorker;
        /// <summary>
        /// Built on the UI thread in imgDelete_MouseLeftButtonDown before deleteASDataWorker
        /// starts. DoWork and the completion handler both read it, so it must not be replaced while
        /// a deletion runs.
        /// </summary>
        private List<ASMeasurementDetails> measurementsToDelete;
        /// <summary>
        /// Master rows whose CheckAll box is set, each carrying a fresh UpdatedSource stamp; the
        /// child rows to delete are matched against this list.
        /// </summary>
        private List<ASMeasurements> masterMeasurementsToDelete;
        private ASMeasurementService asMeasurementService;
        private  chMeasurementMedicationRef measurementMedicationRef;
        /// <summary>
        /// Reports progress, so its ProgressChanged handler can drive dataTransferProgressWindow.
        /// </summary>
        private BackgroundWorker exportExcelWorker = null;
        private Type officeType;
        /// <summary>
        /// Kept as a field so btnExcelExport_Click can read FileName after SaveDialog returns.
        /// </summary>
        SaveFileDialog saveFileDialog;
        /// <summary>
        /// Created before the export worker starts and closed in its completion handler.
        /// </summary>
        chDataTransferProgress dataTransferProgressWindow;
        /// <summary>
        /// Holds the third dot-separated part of the registry CurVer value; excelVersion is its
        /// integer form, and it stays 0 when no Excel application is registered.
        /// </summary>
        string excelVersionKey;
        int excelVersion = 0;
        clsExcelReport objExcelReport;
        /// <summary>
        /// Set from the save dialog and possibly replaced by the name that SaveDataToExcel returns;
        /// the completion handler opens whatever value it holds at the end.
        /// </summary>
        string excelFileName;

        #endregion

        #region Public Variables
        public event RoutedEventHandler onClickHideBackButton;
        public bool showBackButton;
        #endregion

        #region---- Constructor ----
        public ucASData()
        {
            // The workers are created on Loaded, not here, so FillData and the delete and export
            // paths need Loaded to have run before their worker fields are non-null.
            InitializeComponent();
            Loaded += ucASData_Loaded;
        }

        private void ucASData_Loaded(object sender, RoutedEventArgs e)
        {

            // Publishes this instance through App.ASData so the rest of the application can reach
            // the control.
            if (sender != null)
                App.ASData = sender as ucASData;

            // Marks the shared grid control as hosted by the data tab.
            ASDataGrid.gridOwner = GridOwner.DataTab;

            #region Background Worker for Get Filtered Data
            fillGridWorker = new BackgroundWorker();
            fillGridWorker.DoWork += fillGridWorker_DoWork;
            fillGridWorker.RunWorkerCompleted += fillGridWorker_RunWorkerCompleted;
            #endregion

            #region Background Worker for Get Filtered Data for the new Details View
            fillDetailsGridWorker = new BackgroundWorker();
            fillDetailsGridWorker.DoWork += fillDetailsGridWorker_DoWork;
            fillDetailsGridWorker.RunWorkerCompleted += fillDetailsGridWorker_RunWorkerCompleted;
            #endregion

            #region Background Worker for Delete Data
            deleteASDataWorker = new BackgroundWorker();
            deleteASDataWorker.DoWork += deleteASDataWorker_DoWork;
            deleteASDataWorker.RunWorkerCompleted += deleteASDataWorker_RunWorkerCompleted;
            #endregion

            // The grid raises OnASUpdate when its data changes or the user navigates between
            // views; the handler decides which view to reload.
            ASDataGrid.OnASUpdate += new RoutedEventHandler(ASDataGrid_OnASUpdate);

            #region Excel Export
            exportExcelWorker = new BackgroundWorker();
            // ProgressChanged is raised only when this is true; without it, a ReportProgress call
            // throws InvalidOperationException.
            exportExcelWorker.WorkerReportsProgress = true;
            exportExcelWorker.DoWork += exportExcelWorker_DoWork;
            exportExcelWorker.ProgressChanged += exportExcelWorker_ProgressChanged;
            exportExcelWorker.RunWorkerCompleted += exportExcelWorker_RunWorkerCompleted;
            #endregion
        }
        #endregion

        #region Grid Data Workers

        private void fillGridWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // DoWork runs on a thread-pool thread that does not inherit the UI thread's
                // culture. Setting the startup culture keeps date and number handling in the
                // service calls the same as on the UI thread.
                Thread.CurrentThread.CurrentCulture = GeneralDeclaration.startupCultureInfo;
                var helperClass = new HelperClass();
                // The medication lookups run on this worker thread before the measurement query,
                // so they finish before the grid data is fetched.
                helperClass.SelectMedicationForAllUsers(MedicationDataType.All);
                helperClass.SelectMedicationAndMedicationRefByPatientId(GeneralDeclaration.currentSelectedPatientId);
                // GetFilteredData returns null rather than an empty list when nothing matches, so
                // the grid can receive null.
                e.Result = GetFilteredData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
            }
            catch (Exception ex)
            {
                // The exception is handled here, so e.Error stays null and e.Result stays null.
                // The completion handler then passes null to the grid.
                GeneralMethods.HandleError(ex);
            }
        }

        private void fillGridWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // e.Result is cast to List<ASMeasurements> when the delegate is invoked; null
                // results from empty ranges or handled errors reach UpdateGridSource as null.
                Dispatcher.BeginInvoke(new Action<List<ASMeasurements>>(ASDataGrid.UpdateGridSource), e.Result);
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// Same sequence as fillGridWorker_DoWork, but it fetches detail rows restricted to
        /// App.ASMasterMeasurementID.
        /// </summary>
        private void fillDetailsGridWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                Thread.CurrentThread.CurrentCulture = GeneralDeclaration.startupCultureInfo;
                var helperClass = new HelperClass();
                helperClass.SelectMedicationForAllUsers(MedicationDataType.All);
                helperClass.SelectMedicationAndMedicationRefByPatientId(GeneralDeclaration.currentSelectedPatientId);
                e.Result = GetFilteredDataForASDetails(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        private void fillDetailsGridWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Queues the details grid update on the dispatcher with the detail list, or with
                // null.
                Dispatcher.BeginInvoke(new Action<List<ASMeasurementDetails>>(ASDataGrid.UpdateDetailsGridSource), e.Result);
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Chooses the reload path after the grid reports a change. In the details view, back is
        /// shown and add is hidden first. If navigation from master to detail is on and a detail
        /// was updated, the master view is restored and reloaded; if no detail was updated, the
        /// details view reloads; otherwise the master view reloads.
        /// </summary>
        private void ASDataGrid_OnASUpdate(object sender, RoutedEventArgs e)
        {
            if (App.isASDetailView)
            {
                imgBack.Visibility = Visibility.Visible;
                imgAdd.Visibility = Visibility.Collapsed;
                // Lets the add column shrink to nothing while the add image is collapsed.
                clmAdd.MinWidth = 0;
            }

            if(App.onlyNavigationFromMasterToDetail)
            {
                if (App.isASDetailUpdated)
                {
                    // Undoes the details-view icon state set just above, because this branch
                    // returns to the master view.
                    imgBack.Visibility = Visibility.Hidden;
                    imgAdd.Visibility = Visibility.Visible;
                    ASDataGrid.toggleDatagrid(true);
                    FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
                }
                else
                {
                    FillDataForDetailsView(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
                }
            }
            else
            {
                FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
            }
        }

        /// <summary>
        /// Runs on the UI thread after deleteASDataWorker. DoWork has no try/catch, so any
        /// exception from the delete service arrives here as e.Error.
        /// </summary>
        private void deleteASDataWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Hides the busy indicator that was shown just before RunWorkerAsync, on both the
            // error path and the success path.
            App.ShowHideBusyIndicator(false);
            if (e.Error != null)
            {
                GeneralMethods.HandleError(e.Error);
                return;
            }
            // Text is the service's return value followed by a singular or plural resource
            // message. For example, one selected row gives e.Result plus a space plus the
            // SingleMeasurementDelete text, and three rows use MultipleMeasurementDelete.
            var deleteRestultMessag = "";
            if (measurementsToDelete.Count == 1) deleteRestultMessag = e.Result + " " + Application.Current.Resources["SingleMeasurementDelete"];
                else deleteRestultMessag = e.Result + " " + Application.Current.Resources["MultipleMeasurementDelete"];
            App.ShowOkMsg(deleteRestultMessag);

            // Reloads whichever view is current so the deleted rows disappear.
            if (App.isASDetailView) FillDataForDetailsView(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
                else FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

        private void deleteASDataWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Culture is set for the same reason as in the grid workers: the thread-pool thread
            // does not carry the UI culture.
            Thread.CurrentThread.CurrentCulture = GeneralDeclaration.startupCultureInfo;
            asMeasurementService = new ASMeasurementService();
            // Tells the delete service whether the rows came from the details view or from the
            // master view.
            var isNewVersion = App.isASDetailView;
            e.Result = asMeasurementService.DeleteSelectedASMeausrements(measurementsToDelete, isNewVersion).ToString();
        }

        /// <summary>
        /// Writes the export file on the worker thread. If no Excel application is registered,
        /// ExportUserDetail writes directly to excelFileName. Otherwise the Excel version is read
        /// and logged, and SaveDataToExcel produces the file and returns its name. Exceptions from
        /// that branch are logged and rethrown so they reach RunWorkerCompleted as e.Error.
        /// </summary>
        private void exportExcelWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var patientService = new PatientService();
            var patientDetails = patientService.SelectPatientByID(GeneralDeclaration.currentSelectedPatientId);
            // Returns null when the Excel.Application ProgID is not registered, and that chooses
            // the branch below.
            officeType = Type.GetTypeFromProgID("Excel.Application");
            objExcelReport = new clsExcelReport();
            ExcelExportMethods objExportUserDetail;

            if (officeType == null)
            {
                objExportUserDetail = new ExcelExportMethods();
                objExportUserDetail.ExportUserDetail(patientDetails, ExcelExportPageName.ActivityMeasurement.ToString(), GeneralDeclaration.FromDate, GeneralDeclaration.ToDate, excelFileName);
            }
            else
            {
                excelVersionKey = string.Empty;
                // Expects the CurVer subkey under Excel.Application to exist and to have a default
                // value with at least three dot-separated parts.
                RegistryKey k = Registry.ClassesRoot.OpenSubKey("Excel.Application", false).OpenSubKey("CurVer", false);
                excelVersionKey = k.GetValue("").ToString();
                // Takes the third segment: a value shaped like "A.B.12" gives "12", which becomes
                // 12.
                excelVersionKey = excelVersionKey.Split('.')[2].ToString();
                excelVersion = Convert.ToInt32(excelVersionKey);

                // Logs the detected version with no exception, before any export work starts.
                HelperMethods.ExcelErrorLog(GeneralDeclaration.excelErrorLogFileName.ToString(), null, excelVersionKey);

                try
                {
                    // A patient must be selected (id above zero), and the patient record must
                    // load, before anything is written.
                    if (GeneralDeclaration.currentSelectedPatientId > 0)
                    {
                        if (patientDetails != null)
                        {
                            objExportUserDetail = new ExcelExportMethods();
                            // The returned name replaces excelFileName, so the completion handler
                            // opens the file that was actually produced.
                            excelFileName = objExportUserDetail.SaveDataToExcel(patientDetails, ExcelExportPageName.ActivityMeasurement.ToString(), GeneralDeclaration.FromDate, GeneralDeclaration.ToDate, excelFileName);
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
                    // Rethrowing lets BackgroundWorker record the exception in e.Error, which
                    // turns on the error message in the completion handler.
                    throw;
                }
            }
        }

        /// <summary>
        /// Forwards reported percentages to the progress window; a failure here is only logged and
        /// does not stop the export.
        /// </summary>
        private void exportExcelWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                dataTransferProgressWindow.SetProgressBarValue(e.ProgressPercentage);
            }
            catch (Exception ex)
            {
                HelperMethods.ExcelErrorLog(GeneralDeclaration.excelErrorLogFileName.ToString(), ex, "");
            }
        }

        /// <summary>
        /// Closes the progress window first, so it closes on both the error path and the success
        /// path. After a successful export it tries to open the file; if opening fails, it shows
        /// the saved path by replacing the "[path]" placeholder in the ExportPath resource text.
        /// </summary>
        private void exportExcelWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                dataTransferProgressWindow.Close();
                if (e.Error != null)
                {
                    App.ShowErrorMsg(Application.Current.Resources["ErrorOccurForExcel"].ToString(), "");
                    return;
                }

                try
                {
                    // A failure to open the file is not treated as an export error; the user is
                    // told where the file was saved instead.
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
        #endregion

        #region Events
        /// <summary>
        /// Hover feedback for the delete icon; MouseLeave and the end of the click handler return
        /// the cursor to the arrow.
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
        /// Builds the list of detail rows to delete and starts deleteASDataWorker after a
        /// confirmation. In the master view, every child of a checked master is selected. For
        /// example, master 5 is checked with details 11 and 12, and master 6 is unchecked with
        /// detail 13; this gives measurementsToDelete = 11 and 12. In the details view, the list is
        /// rebuilt from the checked rows in the details grid.
        /// </summary>
        private void imgDelete_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var masterdata = ASDataGrid.dgASMeasurements.ItemsSource as List<ASMeasurements>;
                var detailsdata = new List<ASMeasurementDetails>();

                //Create Master Child List for Deletion
                if (masterdata != null)
                {
                    foreach (var data in masterdata)
                    {
                        // Collects each master's child rows whose ASMeasurementId equals that
                        // master's id, giving one flat list of all visible details.
                        detailsdata.AddRange(data.ASMeasurementDetails.Where(a => a.ASMeasurementId.Equals(data.ASMeasurementId)).ToList());
                    }

                    // Inside this block, checked master rows are projected into new ASMeasurements
                    // that carry only the id and an UpdatedSource stamp built from the PC prefix,
                    // release version, device id and the row's original Source.
                    if (detailsdata != null)
                    {
                        //Get a list of MasterDataIds to Delete.
                        masterMeasurementsToDelete = masterdata.Where(data => data.CheckAll).Select(data => new ASMeasurements()
                        {
                            ASMeasurementId = data.ASMeasurementId,
                            UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, data.Source)
                        }).ToList();

                        // The join on ASMeasurementId keeps only the details whose master is
                        // checked, and marks each one CheckAll with its own UpdatedSource stamp.
                        measurementsToDelete = (from data in detailsdata
                                                join master in masterMeasurementsToDelete on data.ASMeasurementId
                                                equals master.ASMeasurementId
                                                select new ASMeasurementDetails()
                                                {
                                                    ASMeasurementId = data.ASMeasurementId,
                                                    ASMeasurementDetailID = data.ASMeasurementDetailID,
                                                    CheckAll = true,
                                                    UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, data.Source)
                                                }).ToList();


                        // In the details view, the master-based list is replaced by the rows
                        // checked in the details grid.
                        if (App.isASDetailView)
                        {
                            //Get the details for deletion
                            detailsdata = ASDataGrid.dgASMeasurementDetails.ItemsSource as List<ASMeasurementDetails>;

                            measurementsToDelete = (from data in detailsdata
                                                    where data.CheckAll
                                                    select new ASMeasurementDetails
                                                    {
                                                        ASMeasurementId = data.ASMeasurementId,
                                                        ASMeasurementDetailID = data.ASMeasurementDetailID,
                                                        CheckAll = true,
                                                        UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, data.Source)

                                                    }).ToList();

                            // With nothing checked, only a warning is shown and no worker starts.
                            if (measurementsToDelete.Count < 1) App.ShowWarningMsg(Application.Current.Resources["SelectMeasurementWarning"].ToString());
                            else
                            {
                                if (measurementsToDelete.Count > 0)
                                {
                                    var confirm = App.ShowYesNoMsg(Application.Current.Resources["ConfirmMeasurementDelete"].ToString(), "");
                                    if (confirm)
                                    {
                                        // The busy indicator stays up until
                                        // deleteASDataWorker_RunWorkerCompleted hides it.
                                        App.ShowHideBusyIndicator(true);
                                        deleteASDataWorker.RunWorkerAsync();
                                        // A zero difference means every row in the details grid
                                        // was selected, which would leave the details view empty,
                                        // so the master view is restored and reloaded.
                                        if (detailsdata.Count - measurementsToDelete.Count == 0)
                                        {
                                            imgBack.Visibility = Visibility.Hidden;
                                            imgAdd.Visibility = Visibility.Visible;
                                            ASDataGrid.toggleDatagrid(true);
                                            FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
                                        }
                                    }
                                }
                            }
                        }

                        //Delete the entire record i.e. Master and Detail
                        if (masterMeasurementsToDelete.Count > 0)
                        {
                            // When any master row is checked, the user is asked to confirm, and
                            // the delete worker runs on the measurementsToDelete list as it stands
                            // here.
                            var confirm = App.ShowYesNoMsg(Application.Current.Resources["ConfirmMeasurementDelete"].ToString(), "");
                            if (confirm)
                            {
                                App.ShowHideBusyIndicator(true);
                                deleteASDataWorker.RunWorkerAsync();
                                // Same test as in the details branch: if no detail rows would
                                // remain, the control switches back to the master view.
                                if (detailsdata.Count - measurementsToDelete.Count == 0)
                                {
                                    imgBack.Visibility = Visibility.Hidden;
                                    imgAdd.Visibility = Visibility.Visible;
                                    ASDataGrid.toggleDatagrid(true);
                                    FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
                                }
                            }
                        }
                    }
                    else App.ShowWarningMsg(Application.Current.Resources["NoMeasurementsFoundToDelete"].ToString());
                }
                else
                    App.ShowWarningMsg(Application.Current.Resources["NoMeasurementsFoundToDelete"].ToString());

                // Resets the cursor that the MouseEnter handler set to the hand.
                Cursor = Cursors.Arrow;
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// Detects the Excel version before SaveDialog, because SaveDialog reads excelVersion to
        /// build the file name and to choose the .xls or .xlsx extension. When Excel is not
        /// registered, excelVersion is 0.
        /// </summary>
        private void btnExcelExport_Click(object sender, RoutedEventArgs e)
        {
            officeType = Type.GetTypeFromProgID("Excel.Application");
            if (officeType == null)
                excelVersion = 0;
            else
            {
                RegistryKey k = Registry.ClassesRoot.OpenSubKey("Excel.Application", false).OpenSubKey("CurVer", false);
                excelVersionKey = k.GetValue("").ToString();
                excelVersionKey = excelVersionKey.Split('.')[2].ToString();
                excelVersion = Convert.ToInt32(excelVersionKey);

            }
            bool? dialogResult = SaveDialog();
            if (dialogResult == true)
            {
                // Stored in the field, because the export worker and its completion handler read
                // the chosen path from there.
                excelFileName = saveFileDialog.FileName;
                try
                {

                    // The progress window must exist before the worker starts, because
                    // ProgressChanged and RunWorkerCompleted both use it.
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

        /// <summary>
        /// Opens the medication-link dialog for the selected measurements, but only if the current
        /// user has any medication. In the master view, the ids are those of all details under
        /// checked masters; in the details view, they are those of the checked detail rows. A
        /// single id opens the dialog in Edit mode with its existing links preselected; two or more
        /// use MultiEdit with the whole id list.
        /// </summary>
        private void imgAddMedication_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var helperClass = new HelperClass();
            var isMedicationExistsForCurrentUser = helperClass.CheckIfMedicationExistsForCurrentUser();

            if (isMedicationExistsForCurrentUser)
            {
                measurementMedicationRef = new chMeasurementMedicationRef();
                // MultiEdit is the default; the single-selection branch below switches to Edit.
                measurementMedicationRef.operationMode = chMeasurementMedicationRef.OperationMode.MultiEdit;

                //Get if the checkbox is checked in the right column
                var masterdata = ASDataGrid.dgASMeasurements.ItemsSource as List<ASMeasurements>;
                var detailsdata = new List<ASMeasurementDetails>();
                if (masterdata != null)
                {
                    // Flattens every master's child rows so they can be matched to checked masters
                    // below.
                    foreach (var data in masterdata) detailsdata.AddRange(data.ASMeasurementDetails);

                    if (detailsdata != null)
                    {
                      
                        List<int> measurementIds = new List<int>();

                        //In the Master Details View
                        if (!App.isASDetailView)
                        {
                           //Get the Ids where the checkbox is clicked at the master level.
                            measurementIds = (from data in detailsdata
                                               join master in masterdata on data.ASMeasurementId equals master.ASMeasurementId
                                              where master.CheckAll == true
                                              select data.ASMeasurementDetailID).ToList();
                        }
                        //In the Details View
                        else if (App.isASDetailView)
                        {
                           //Get the Ids where the checkbox is clicked at the details level.
                           detailsdata = ASDataGrid.dgASMeasurementDetails.ItemsSource as List<ASMeasurementDetails>;
                           measurementIds = (from data in detailsdata
                                              where data.CheckAll
                                              select data.ASMeasurementDetailID).ToList();
                        }

                        var measurementClickedIds = (from data in detailsdata where data.IsChecked == true select data.MedicationIds).ToList();

                        // No selected id gives a warning, and the dialog is not opened.
                        if (measurementIds.Count < 1)
                        {
                            App.ShowWarningMsg(Application.Current.Resources["SelectMeasurementForMedicationWarning"].ToString());
                        }
                        else if (measurementIds.Count == 1)
                        {
                           var measurementId = measurementIds.FirstOrDefault();
                           measurementMedicationRef.operationMode = chMeasurementMedicationRef.OperationMode.Edit;
                           // Preloads the links already stored for this one detail row, so the
                           // dialog opens showing its current medications.
                           measurementMedicationRef.selectedMedications = GeneralDeclaration.measurementMedicationRefForCurrentUser.Where(t => t.ASMeasurementDetailId == measurementId).ToList();
                           measurementMedicationRef.measurementID = measurementId;
                           measurementMedicationRef.parentDeviceClass = DeviceClassName.ActivitySensor;
                           
                           // OnInsert is subscribed before ShowDialog, so the success message and
                           // the reload run while the modal dialog is still open or just as it
                           // closes.
                           measurementMedicationRef.OnInsert += addMeasurementMedicationRef_OnInsert;
                           measurementMedicationRef.ShowDialog();
                        }
                        else
                        {
                            measurementMedicationRef.parentDeviceClass = DeviceClassName.ActivitySensor;
                            measurementMedicationRef.measurementIds = new List<int>();
                            measurementMedicationRef.measurementIds.AddRange(measurementIds);
                            measurementMedicationRef.OnInsert += addMeasurementMedicationRef_OnInsert;
                            measurementMedicationRef.ShowDialog();
                        }
                    }
                }
                else App.ShowWarningMsg(Application.Current.Resources["SelectMeasurementForMedicationWarning"].ToString());
            } else App.ShowWarningMsg(Application.Current.Resources["NoMedicationError"].ToString());
        }

        /// <summary>
        /// Opens the add-measurement dialog modally; a successful insert reloads the current view
        /// through addeditASMeasurement_OnInsert.
        /// </summary>
        private void imgAdd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var ASMeasurementsAddEdit = new chAddEditASMeasurement();
            ASMeasurementsAddEdit.operationMode = chAddEditASMeasurement.OperationMode.Add;
            ASMeasurementsAddEdit.OnInsert += addeditASMeasurement_OnInsert;
            ASMeasurementsAddEdit.ShowDialog();
        }

        private void addeditASMeasurement_OnInsert(object sender, RoutedEventArgs e)
        {
            if (App.isASDetailView) FillDataForDetailsView(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
            else FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

        /// <summary>
        /// Picks the success text from the dialog's mode: Edit means one measurement was linked,
        /// any other mode means several. It then reloads the current view.
        /// </summary>
        private void addMeasurementMedicationRef_OnInsert(object sender, RoutedEventArgs e)
        {
            if (measurementMedicationRef.operationMode == chMeasurementMedicationRef.OperationMode.Edit)
            {
                App.ShowOkMsg(Application.Current.Resources["MeasurementMedicationRef_SingleMedicationLinkSuccessMessage"].ToString());
            }
            else
            {
                App.ShowOkMsg(Application.Current.Resources["MeasurementMedicationRef_MultipleMedicationLinkSuccessMessage"].ToString());
            }
            if (App.isASDetailView) FillDataForDetailsView(GeneralDeclaration.FromDate,GeneralDeclaration.ToDate);
            else FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }
        #endregion

        #region Public Methods
        public bool? SaveDialog()
        {
            // A new dialog is built on each call, so it carries no settings over from an earlier
            // export.
            saveFileDialog = new SaveFileDialog();
            saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            // Takes the first and second space-separated words of the patient's full name. A name
            // with fewer than two words gives an empty second word.
            saveFileDialog.FileName = ExcelExportMethods.GetFileName(GeneralDeclaration.currentPatientDetails.FullName.Split(' ')[0].ToString(),
                                                                    (GeneralDeclaration.currentPatientDetails.FullName.Split(' ').ElementAtOrDefault(1) ?? string.Empty),
                                                                    ExcelExportPageName.ActivityMeasurement.ToString(),
                                                                    excelVersion);

            // An excelVersion above the configured GeneralDeclaration.ExcelVersion gets .xlsx;
            // otherwise .xls is used. So the 0 from a machine without Excel gives .xls whenever
            // that setting is zero or more.
            if (excelVersion > GeneralDeclaration.ExcelVersion)
                saveFileDialog.DefaultExt = ".xlsx";
            else saveFileDialog.DefaultExt = ".xls";

            if (excelVersion > GeneralDeclaration.ExcelVersion)
                saveFileDialog.Filter = "(*.xlsx)|*.xlsx|All files (*.*)|*.*";
            else saveFileDialog.Filter = "(*.xls)|*.xls|All files (*.*)|*.*";
            // FilterIndex is 1-based, so this selects the first filter entry, the one matching the
            // default extension.
            saveFileDialog.FilterIndex = 1;
            saveFileDialog.RestoreDirectory = true;
            // Returns true only when the user confirms a file name; callers treat null and false
            // as a cancel.
            return saveFileDialog.ShowDialog();
        }

        /// <summary>
        ///     Gets the filtered data.
        /// </summary>
        /// <returns></returns>
        public List<ASMeasurements> GetFilteredData(DateTime? fromDate, DateTime? toDate)
        {
            // Convert.ToDateTime on a null DateTime? yields DateTime.MinValue, so a missing bound
            // becomes the earliest date. An empty or null service result is returned as null, not
            // as an empty list.
            var AS = new List<ASMeasurements>();

            var asMeasurementService = new ASMeasurementService();

            AS = asMeasurementService.GetAllMasterChildRecord(GeneralDeclaration.currentSelectedPatientId, Convert.ToDateTime(fromDate), Convert.ToDateTime(toDate));

            if (AS!=null && AS.Count>0)
            {
                var medicationService = new MedicationService();
                return AS;
            }
            return null;
        }

        /// <summary>
        ///     Gets the filtered data for detailed view.
        /// </summary>
        /// <returns></returns>
        public List<ASMeasurementDetails> GetFilteredDataForASDetails(DateTime? fromDate, DateTime? toDate)
        {
            var AS = new List<ASMeasurementDetails>();
      
            var asMeasurementService = new ASMeasurementService();

            // Same date handling as GetFilteredData, with the detail rows further restricted to
            // the master measurement held in App.ASMasterMeasurementID.
            AS = asMeasurementService.GetAllMeasurementDetailsRecords(GeneralDeclaration.currentSelectedPatientId, 
                                                                      Convert.ToDateTime(fromDate), 
                                                                      Convert.ToDateTime(toDate),
                                                                      App.ASMasterMeasurementID);          
            

            if (AS != null && AS.Count > 0)
            {
                var medicationService = new MedicationService();
                return AS;
            }
            return null;
        }
        
        /// <summary>
        /// Starts the master-view load only when the worker is idle and no busy indicator is
        /// showing; otherwise the request is dropped without retry. The worker takes its dates from
        /// GeneralDeclaration.
        /// </summary>
        public void FillData(DateTime fromDate, DateTime toDate)
        {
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

        /// <summary>
        /// Same guard and loading text as FillData, but it starts the details-view worker.
        /// </summary>
        public void FillDataForDetailsView(DateTime fromDate, DateTime toDate)
        {
            if (!fillDetailsGridWorker.IsBusy)
            {
                if (!App.busyIndicator.IsBusy)
                {
                    App.busyIndicator.BusyContent = Application.Current.Resources["BusyIndicator_Loading"];
                    App.ShowHideBusyIndicator(true);
                    fillDetailsGridWorker.RunWorkerAsync();
                }
            }
        }


        /// <summary>
        ///     Page load.
        /// </summary>
        public void DoPageLoad()
        {
            // The search filter is set up before the first grid load.
            searchFilter.DoPageLoad();
            FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);

            // The medication-link button is shown only to users whose level matches Advanced,
            // compared without regard to case; all other levels collapse it.
            if (GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
                imgAddMedication.Visibility = Visibility.Visible;
            else imgAddMedication.Visibility = Visibility.Collapsed;
            
        }
        #endregion

        /// <summary>
        /// Returns from the details view to the master view: it hides back, shows add, switches the
        /// grid with toggleDatagrid(true) as every return-to-master path does, and reloads the
        /// master rows.
        /// </summary>
        private void imgBack_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            imgBack.Visibility = Visibility.Hidden;
            imgAdd.Visibility = Visibility.Visible;
            ASDataGrid.toggleDatagrid(true);
            FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }
    }
}
