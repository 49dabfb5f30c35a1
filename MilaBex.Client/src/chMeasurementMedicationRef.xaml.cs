/*
 * Shows a dialog that lists the current user's master medications in a grid, pre-checks the ones
 * already linked to a measurement, and saves the checked rows as medication links. Loading runs
 * off the UI thread: Loaded calls FillData, which starts the worker; DoWork copies the master
 * list, and the completion handler queues UpdateGridSource on the dispatcher. UpdateGridSource
 * merges selectedMedications into the rows and snapshots them into originalMeasurements for later
 * change checks. On save, the operationMode set by the caller picks the path. Add and Edit write
 * links for measurementID, the multi modes write them for measurementIds, and MemoryEdit and
 * DataTransfer only return the checked rows through memoryUpdatedMeasurements and a callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MilaBex.Client.HelperClasses;
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using MilaBex.Service;

namespace MilaBex.Client
{
    public partial class chMeasurementMedicationRef : Window
    {
        #region Private Varibales

        /// <summary>
        /// Set to true in btnSave_Click once dose validation passes, so the Closing handler skips
        /// the unsaved-changes check.
        /// </summary>
        private bool isDataSaved = false;
        private string doseUnit = string.Empty;

        #endregion

        #region Public/Internal Variables

        ///<summary>
        /// Data row id
        ///</summary>
        public int measurementID;

        /// <summary>
        /// parent device class
        /// </summary>
        public DeviceClassName parentDeviceClass;

        /// <summary>
        /// Window Operation Mode
        /// </summary>
        public OperationMode operationMode;

        /// <summary>
        /// View Mode for DataWindow
        /// </summary>
        public enum OperationMode
        {
            //(1)'Add New' operation mode
            Add = 1,

            //(2)'Edit' operation mode
            Edit,

            //(3)'Memory Update' operation mode
            MemoryEdit,

            // Multi Add
            MultiAdd,

            /// <summary>
            /// Saves through the same branch as MultiAdd, writing links for every id in
            /// measurementIds.
            /// </summary>
            MultiEdit,

            // data transfer
            DataTransfer
        }

        /// <summary>
        /// worker for Populate grid
        /// </summary>
        private System.ComponentModel.BackgroundWorker medicineDataWorker;

        /// <summary>
        /// Created in the Loaded handler, not the constructor, so it is available only after the
        /// window has loaded.
        /// </summary>
        private MedicationService medicationService;

        private HelperClass helperClass;

        /// <summary>
        /// Target measurements for MultiAdd and MultiEdit saves; the caller sets it.
        /// </summary>
        public List<int> measurementIds;

        /// <summary>
        /// Links that already exist for the measurement. UpdateGridSource uses them to check
        /// matching rows and copy their dose and frequency; when null or empty, rows load
        /// unchanged.
        /// </summary>
        public List<MeasurementMedicationRef> selectedMedications;

        /// <summary>
        /// Filled on save in MemoryEdit and DataTransfer modes with the checked grid rows, before
        /// the matching callback runs, so the callback can read it.
        /// </summary>
        public List<Medication> memoryUpdatedMeasurements;

        /// <summary>
        /// Copy of the grid rows taken right after loading; AskUserToDiscardChange compares the
        /// current grid against it.
        /// </summary>
        public List<Medication> originalMeasurements;
        #endregion

        private CommonService commonService;

        /// <summary>
        /// Called with null sender and args after a database save in the single or multi modes; it
        /// must be assigned before Save is used in those modes.
        /// </summary>
        public RoutedEventHandler OnInsert;

        /// <summary>
        /// Called after a MemoryEdit save; the handler reads memoryUpdatedMeasurements.
        /// </summary>
        public RoutedEventHandler OnMemoryUpdate;

        /// <summary>
        /// Called after a DataTransfer save; the handler reads memoryUpdatedMeasurements.
        /// </summary>
        public RoutedEventHandler OnDataTransferMemoryUpdate;
        /// <summary>
        /// Wires the window and worker events once; data loading waits for the Loaded event.
        /// </summary>
        public chMeasurementMedicationRef()
        {
            Owner = Application.Current.MainWindow;
            InitializeComponent();

            Loaded += chMeasurementMedicationRef_Loaded;
            Closing += chMeasurementMedicationRef_Closing;
            medicineDataWorker = new System.ComponentModel.BackgroundWorker();
            medicineDataWorker.DoWork +=fillGridWorker_DoWork;
            medicineDataWorker.RunWorkerCompleted +=fillGridWorker_RunWorkerCompleted;
        }

        void chMeasurementMedicationRef_Loaded(object sender, RoutedEventArgs e)
        {
            medicationService = new MedicationService();
            helperClass = new HelperClass();
            // Registers this window as the current child page; the Closing handler sets it back to
            // None on every path that lets the window close.
            App.SetCurrentPage(PageType.ChildWindow, null, this);
            // The note panel is shown only when links are edited for several measurements at once.
            if (operationMode.Equals(OperationMode.MultiAdd) || operationMode.Equals(OperationMode.MultiEdit))
                stkNote.Visibility = Visibility.Visible;
            FillData();
        }
        #region Private Methods

        /// <summary>
        /// Lets a saved window close at once. Otherwise App.CheckForChanges(true) decides, and a
        /// false result cancels the close so the dialog stays open.
        /// </summary>
        private void chMeasurementMedicationRef_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (isDataSaved)
            {
                App.SetCurrentPage(PageType.None, null, null);
                return;
            }

            bool result = App.CheckForChanges(true);
            if (!result)
            {
                e.Cancel = true;
                return;
            }
            App.SetCurrentPage(PageType.None, null, null);
        }

        /// <summary>
        /// Event for Ok button Click.
        ///call both base class and current class function.
        ///Also Do necessary Operation.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
         
            // ItemsSource is the list UpdateGridSource assigned. It is null until loading
            // finishes, and then Save does nothing.
            List<Medication> medication = dgDataArea.ItemsSource as List<Medication>;

            List<MeasurementMedicationRef> measurementMedication = new List<MeasurementMedicationRef>();

            if (medication == null)
                return;

            // Validation covers every mode before any branch runs, so no path writes or returns an
            // unparsable dose.
            var isValid = ValidateDoseValue(medication);

            if (isValid)
            {
                // Set before the writes so that closing through DialogResult below does not
                // trigger the change prompt.
                isDataSaved = true;
                if (operationMode.Equals(OperationMode.Add) || operationMode.Equals(OperationMode.Edit))
                {
                    // In these modes GetSelectedMedication stamps measurementID onto each link as
                    // a glucose or blood pressure id.
                    measurementMedication.AddRange(GetSelectedMedication(medication));

                    //Call Service method to Insert/Update ,in database

                    medicationService.InsertSingleMeasurementMedicationRef(measurementMedication, parentDeviceClass, measurementID);

                    // Reloads the cached medication data after the write, so other views see the
                    // new links.
                    helperClass.SelectMedicationForAllUsers(MedicationDataType.All);

                    helperClass.SelectMedicationAndMedicationRefByPatientId(GeneralDeclaration.currentSelectedPatientId);
                    OnInsert(null, null);
                }
                else if (operationMode.Equals(OperationMode.MultiAdd) || operationMode.Equals(OperationMode.MultiEdit))

                {
                    bool isValidMedication = true;
                    measurementMedication.AddRange(GetSelectedMedication(medication));

                    // An empty list means no row is checked, so the user must confirm that the
                    // links on the selected measurements will be removed; declining returns
                    // without closing.
                    if (measurementMedication == null || measurementMedication.Count == 0)
                    {
                        isValidMedication = App.ShowYesNoMsg(Application.Current.Resources["ConfirmMedicationLinkDeleteMultiple"].ToString(), "");
                    }
                    if (isValidMedication)
                    {
                        medicationService.InsertMultipleMeasurementMedicationRef(measurementMedication, parentDeviceClass, measurementIds);
                        helperClass.SelectMedicationForAllUsers(MedicationDataType.All);
                        helperClass.SelectMedicationAndMedicationRefByPatientId(GeneralDeclaration.currentSelectedPatientId);
                        OnInsert(null, null);
                    }
                    else
                        return;
                }
                else if (operationMode == OperationMode.MemoryEdit)
                {
                    // Nothing is written to the database here; the checked rows, with Dose parsed
                    // from the display text, go back to the caller.
                    memoryUpdatedMeasurements = GetMedicationSelectedValues();
                    OnMemoryUpdate(null, null);
                }
                else if (operationMode == OperationMode.DataTransfer)
                {
                    memoryUpdatedMeasurements = GetMedicationSelectedValues();
                    OnDataTransferMemoryUpdate(null, null);
                }

                // Setting DialogResult closes the window, which requires it to have been opened
                // with ShowDialog.
                DialogResult = false;
            }
            else
            {
                // The message is the ValidValue resource, a line break, then the dose field label.
                string validationMessage = "\n" + Application.Current.Resources["MeasurementMedicationRef_Dose"].ToString();
                validationMessage = Application.Current.Resources["ValidValue"] + validationMessage;
                App.ShowErrorMsg(validationMessage, "");
            }
        }

        /// <summary>
        /// Event for Cancel button Click. Cancel operation.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing still runs the Closing handler, which may ask about unsaved changes.
            DialogResult = false;
        }

        /// <summary>
        /// Accept only number to dose value
        /// </summary>
        private void txtDose_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            GeneralValidations.ValidDecimal(sender, e);
        }

        /// <summary>
        /// Accepts only numbers, comma, period,negative sign
        /// </summary>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled drops the typed text when any character fails the check.
            e.Handled = !GeneralValidations.AreAllValidChars(e.Text);
        }


        #region BackgroundWorker Operations

       

        /// <summary>
        /// RunWorker Completed event
        /// </summary>
        void fillGridWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            try
            {
                // e.Result is the list set by DoWork. BeginInvoke queues the grid update on the
                // window's dispatcher thread.
                this.Dispatcher.BeginInvoke(new Action<List<Medication>>(UpdateGridSource), e.Result);
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// DoWork operation perform
        /// </summary>
        void fillGridWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                // The worker thread gets the startup culture, so any culture-dependent work on
                // this thread matches the application's culture.
                System.Threading.Thread.CurrentThread.CurrentCulture = GeneralDeclaration.startupCultureInfo;
                e.Result = GetMedicationData();
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// Update Grid Source
        /// </summary>
        private void UpdateGridSource(List<Medication> MedicationRecords)
        {
            // Clearing the source first makes the grid rebind fully when the list is assigned
            // again.
            dgDataArea.ItemsSource = null;

            // Merging happens only when both lists have items; otherwise rows keep the values
            // copied from the master list.
            if (selectedMedications != null && selectedMedications.Any() && MedicationRecords != null &&
                MedicationRecords.Any())
            {

                foreach (Medication medication in MedicationRecords)
                {

                    foreach (MeasurementMedicationRef measurementMedicationRef in selectedMedications)
                    {

                        // Matches by MedicationId, and the first match wins. For example, a link
                        // for medication 7 with dose text "5" checks row 7 and shows 5 with the
                        // link's unit and frequency.
                        if (medication.MedicationId == measurementMedicationRef.MedicationId)
                        {

                            medication.HowOftenTaken = measurementMedicationRef.HowOftenTaken;
                            medication.Dose = measurementMedicationRef.Dose;
                            medication.DoseUnit = measurementMedicationRef.DoseUnit;
                            medication.DoseDisplayValueOnly = measurementMedicationRef.DoseDisplayValueOnly;
                            
                            medication.IsChecked = true;

                            break;
                        }
                    }

                }
            }

            // The snapshot is taken after the merge, so pre-checked links count as the unchanged
            // state.
            SaveOldGridSource(MedicationRecords);
            dgDataArea.ItemsSource = MedicationRecords;
            // Hides the busy indicator that FillData showed.
            App.ShowHideBusyIndicator(false);
        }

        /// <summary>
        /// Copies the fields into new objects, so later edits to grid rows do not change the
        /// snapshot.
        /// </summary>
        private void SaveOldGridSource(List<Medication> MedicationRecords)
        {
            originalMeasurements = new List<Medication>();

            foreach (Medication measurement in MedicationRecords)
            {
                Medication newMedication = new Medication();

                newMedication.MedicationId = measurement.MedicationId;
                newMedication.HowOftenTaken = measurement.HowOftenTaken;
                newMedication.DoseDisplayValueOnly = measurement.DoseDisplayValueOnly;
                newMedication.DoseUnit = measurement.DoseUnit;
                newMedication.IsChecked = measurement.IsChecked;

                originalMeasurements.Add(newMedication);
            }
        }
      
        #endregion

        #endregion


        #region Public Methods

        /// <summary>
        /// Gets To list of values for populatiing Medication DataGrid.
        /// </summary>
        private List<Medication> GetMedicationData()
        {

            // Projects each master entry into a new Medication, so checking or editing rows here
            // leaves the shared master objects alone. lstDoseUnit is assigned by reference, so
            // that list is still shared.
            List<Medication> lstMedication = GeneralDeclaration.masterMedicationsForCurrentUser.Select(data => new Medication()
            {
                CheckAll = data.CheckAll,
                Dose = data.Dose,
                DoseDisplayValue = data.DoseDisplayValue,
                DoseDisplayValueOnly = data.DoseDisplayValueOnly,
                DoseUnit = data.DoseUnit,
                DoseUnitDisplayText = data.DoseUnitDisplayText,
                DoseUnitLookupText = data.DoseUnitLookupText,
                HowOftenTaken = data.HowOftenTaken,
                HowTaken = data.HowTaken,
                HowTakenDisplayValue = data.HowTakenDisplayValue,
                IsChecked = data.IsChecked,
                lstDoseUnit = data.lstDoseUnit,
                MedicationId = data.MedicationId,
                MedicationName = data.MedicationName,
                Note = data.Note,
                PatientId = data.PatientId,
                ReasonForTaking = data.ReasonForTaking,
                Strength = data.Strength,
                StrengthDisplayValue = data.StrengthDisplayValue,
                StrengthUnit = data.StrengthUnit,
                StrengthUnitLookupText = data.StrengthUnitLookupText


            }).ToList();

            return lstMedication;
        }

        /// <summary>
        /// Validates the Medication list
        /// </summary>
        /// <param name="medication">Medication List</param>
        /// <returns>bool</returns>
        private bool ValidateDoseValue(List<Medication> medication)
        {
            // Looks only at checked rows, and a blank dose is allowed. It returns false at the
            // first dose text that decimal.TryParse rejects in the current culture, such as "abc",
            // and true otherwise, including for an empty list.
            decimal DecimalVal;

            foreach (Medication medicationRow in medication)
            {
                if (medicationRow.IsChecked)
                {


                    var measurementMedicationRef = new MeasurementMedicationRef();

                    if (medicationRow.IsChecked)
                    {

                        //Doss value can be blank for every Medication Record
                        if (!string.IsNullOrEmpty(medicationRow.DoseDisplayValueOnly))
                        {
                            //---Value enters, then check for valid decimal value /number
                            if (!decimal.TryParse(medicationRow.DoseDisplayValueOnly, out DecimalVal))
                                return false;
                        }

                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Get the currently edited row values of the medication.
        /// </summary>
        /// <returns>checked medications</returns>
        private List<Medication> GetMedicationSelectedValues()
        {
            // Writes the parsed Dose onto the grid's own row objects and returns those same
            // instances, not copies.
            List<Medication> medication = dgDataArea.ItemsSource as List<Medication>;
            List<Medication> MedicationSelectedValues = new List<Medication>();

            foreach (Medication medicationRow in medication)
            {
                if (medicationRow.IsChecked)
                {
                    
                    //Dose value can be blank for every Medicaiton Record
                    if (medicationRow.IsChecked)
                    {
                        medicationRow.Dose = HelperMethods.ConvertToDecimal(medicationRow.DoseDisplayValueOnly);
                        MedicationSelectedValues.Add(medicationRow);
                    }                    
                }
            }

            return MedicationSelectedValues;
        }
      
        /// <summary>
        /// Get the currently edited row values of the medication
        /// </summary>
        /// <returns></returns>
        private List<MeasurementMedicationRef> GetSelectedMedication(List<Medication> medication)
        {
            // Builds one link per checked row, with the dose text, its decimal value, the unit,
            // the frequency and the current patient.
            List<MeasurementMedicationRef> listOfMedicationRef = new List<MeasurementMedicationRef>();

            foreach (Medication medicationRow in medication)
            {
                if (medicationRow.IsChecked)
                {

                    var measurementMedicationRef = new MeasurementMedicationRef();

                    measurementMedicationRef.MedicationId = medicationRow.MedicationId;
                    measurementMedicationRef.DoseDisplayValueOnly = medicationRow.DoseDisplayValueOnly;
                    measurementMedicationRef.Dose = HelperMethods.ConvertToDecimal(medicationRow.DoseDisplayValueOnly);

                    measurementMedicationRef.DoseUnit = medicationRow.DoseUnit;
                    measurementMedicationRef.HowOftenTaken = medicationRow.HowOftenTaken;
                    measurementMedicationRef.PatientId = GeneralDeclaration.currentSelectedPatientId;

                    //Glucose or blood pressure
                    if (operationMode.Equals(OperationMode.Add) || operationMode.Equals(OperationMode.Edit))
                    {
                        // Only the single-measurement modes set a measurement id here; in the
                        // multi modes the ids travel separately as measurementIds.
                        if (parentDeviceClass == DeviceClassName.BloodGlucoseMonitor)
                            measurementMedicationRef.GlucoseMeasurementId = measurementID;
                        else if (parentDeviceClass == DeviceClassName.BloodPressureMonitor)
                            measurementMedicationRef.BPMeasurementId = measurementID;
                    }
                    listOfMedicationRef.Add(measurementMedicationRef);
                }
            }
            return listOfMedicationRef;
        }

        /// <summary>
        /// Get the currently whole details of the medication
        /// </summary>
        /// <returns></returns>
        private List<Medication> GetGridSource()
        {
            // Returns null before the grid has loaded.
            return dgDataArea.ItemsSource as List<Medication>;
        }

        #endregion

        #region Helper Methods
        /// <summary>
        /// Show the busy indicator and trigger the background worker.
        /// </summary>
        private void FillData()
        {
            // If the busy indicator is already showing, loading is skipped and the grid stays
            // empty.
            if (!App.busyIndicator.IsBusy)
            {
                App.busyIndicator.BusyContent = Application.Current.Resources["BusyIndicator_Loading"];
                App.ShowHideBusyIndicator(true);
                medicineDataWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Confirmation for when ever we are trying to navigate from the details page without saving the changes.
        /// </summary>
        /// <returns>false if the user declines to discard the changes, otherwise true</returns>
        public bool AskUserToDiscardChange()
        {
            // Compares the load-time snapshot with the current rows. If they differ, it builds the
            // prompt by putting the field label in place of [val] and a line break in place of
            // [val1], and it returns false only when the user declines to discard.
            bool result = false;
            result = HelperMethods.CheckIfMedicationRefChanged(originalMeasurements, GetGridSource());

            if (result)
            {
                string strMessage = Application.Current.Resources["PageChangesDiscardMeasurements"].ToString();
                string field = Application.Current.Resources["MeasurementMedicationRef_SelectMedication"].ToString();
                strMessage = strMessage.Replace("[val]", field);
                strMessage = strMessage.Replace("[val1]", "\n");

                bool resp = App.ShowYesNoMsg(strMessage, "");
                if (!resp)
                {
                    return false;
                }
            }
            return true;
        }
        private void BindCombo()
        {
            
        }

        #endregion
    }
}
