/*
 * Provides a WPF dialog that adds or edits one sleep record (date, total sleep, awake time,
 * comment, graph flag and linked medications), or edits a record held in memory during a device
 * upload. The caller sets measure and operationMode before showing it. On load, AssignValues fills
 * the controls from measure, and SetControlValues then sets the title and which controls are
 * enabled. On save, ValidateControls must return an empty message. GetValuesFromUserControl then
 * builds a new SleepMaster, which is either inserted or updated through SleepMeasurementsService,
 * or handed back through measurement and OnMemoryUpdate without writing to the database.
 */
using MilaBex.Client.HelperClasses;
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

namespace MilaBex.Client
{
    public partial class chSleepEditData : Window
    {
        #region Public Variables
        /// <summary>
        /// Input record that the caller must set before the window loads; AssignValues,
        /// GetValuesFromUserControl and AskUserToDiscardChange read measure.IsAddMode and other
        /// members from it without a null check.
        /// </summary>
        public SleepMaster measure = null; // To populate input data
        /// <summary>
        /// Output record built on save; in "MemoryUpdate" mode the parent reads it after
        /// OnMemoryUpdate fires, since nothing is written to the database then.
        /// </summary>
        public SleepMaster measurement;  // To populate return data 
        /// <summary>
        /// Compared as a plain string: "Add" in SetControlValues, "MemoryUpdate" in the save,
        /// medication and value-building paths (case-insensitive in some places only). Any other
        /// value, such as "Edit", falls through to the database add/edit logic, which is chosen by
        /// measure.IsAddMode.
        /// </summary>
        public string operationMode = String.Empty; // Add, Edit, MemoryUpdate
        /// <summary>
        /// Set only after a successful save or memory hand-back, so that the Closing handler skips
        /// the unsaved-changes check.
        /// </summary>
        public bool isDataSaved;
        #endregion

        #region Private Variables
        /// <summary>
        /// Recreated in several methods before use rather than once in the constructor.
        /// </summary>
        SleepMeasurementsService measurementService; // Business functionality
        private string validationMessage = string.Empty; // Validation check before saving
        #endregion

        #region Events
        /// <summary>
        /// Raised with null arguments after a successful insert or update, and on cancel when
        /// medications were inserted.
        /// </summary>
        public event RoutedEventHandler OnUpdate; // Update grid datasource in parent window (LstView for Sleep + LstView for Include In Graph checkbox change)
        /// <summary>
        /// Raised only in "MemoryUpdate" mode after the dialog result is set, so the handler can
        /// read measurement.
        /// </summary>
        public event RoutedEventHandler OnMemoryUpdate; // Continue after DB Max value reached during memory upload
        public enum OperationMode
        {
            Add,
            Edit,
            MemoryEdit
        }
        /// <summary>
        /// Restrict user to valid date characters
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dpDate_KeyDown(object sender, KeyEventArgs e)
        {
            // Key filtering is delegated to the shared helper, which receives the original sender
            // and event arguments.
            MilaBex.Client.HelperClasses.GeneralValidations.ValidDateCharacters(sender, e);
        }

        private void dpDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared or unparsable date leaves SelectedDate empty; there is nothing to check
            // then.
            if (!this.dpDate.SelectedDate.HasValue)
                return;

            // Only the calendar day is compared, so any time today is accepted; the warning does
            // not reset the date, and ValidateControls rejects it again on save.
            if (this.dpDate.SelectedDate.Value.Date > DateTime.Now.Date)
                App.ShowErrorMsgWithResult(global::System.Windows.Application.Current.Resources["DateWarning"].ToString());
        }
        /// <summary>
        /// Medications shown for the current record; UpdateMedicineNames rebuilds it and
        /// lnkChooseMedicine_Click passes it to the medication dialog in edit mode.
        /// </summary>
        List<MeasurementMedicationRef> selectedMedication = new List<MeasurementMedicationRef>();
        /// <summary>
        /// Medications picked for a record not yet in the database; GetValuesFromUserControl always
        /// passes this list as MeasurementMedicationRefToInsert.
        /// </summary>
        public List<MeasurementMedicationRef> memoryUpdatedMedications = new List<MeasurementMedicationRef>();
        /// <summary>
        /// Kept as a field so that chSleepEditData_OnMemoryUpdate can read the dialog's
        /// memoryUpdatedMeasurements after it raises its event.
        /// </summary>
        chMeasurementMedicationRef measurementMedicationRef;
        /// <summary>
        /// Set when the medication dialog inserts links, so that cancelling still refreshes the
        /// parent list.
        /// </summary>
        public bool isMedicationUpdated = false;
        #endregion

        #region Constructor
        public chSleepEditData()
        {
            try
            {
                // Setting Owner can throw, for example when the main window has not been shown
                // yet; the dialog then opens with no owner instead of failing.
                Owner = Application.Current.MainWindow;
            }
            catch (Exception)
            { }

            InitializeComponent();
            Loaded += chEditAnalysis_Loaded;
            // The Closing handler decides whether the window may close without saving.
            Closing += chSleepEditData_Closing;
        }

        private void chSleepEditData_Closing(object sender, CancelEventArgs e)
        {
            // After a save the page state is reset with no further questions.
            if (isDataSaved)
            {
                App.SetCurrentPage(PageType.None, null, null);
            }
            else
            {
                // When the change check returns false, closing is cancelled and the window stays
                // open; otherwise the page state is reset as after a save.
                bool dataChange = App.CheckForChanges(true);
                if (!dataChange)
                {
                    e.Cancel = true;
                }
                else
                    App.SetCurrentPage(PageType.None, null, null);
            }
        }
        #endregion

        #region Discard Confirmation Popup Method
        /// <summary>
        /// Returns false only when the values differ from measure and the user answers no to the
        /// discard prompt; in every other case it returns true and closing may go on.
        /// </summary>
        public bool AskUserToDiscardChange()
        {
            // This sets operationMode to "Add" or "Edit" from measure.IsAddMode for the change
            // check only; the value the caller set, including "MemoryUpdate", is put back after it.
            string currentOperationMode = operationMode;
            operationMode = measure.IsAddMode ? "Add" : "Edit";
            bool flag = HelperMethods.CheckIfSleepMeasurementChanged(measure, GetValuesFromUserControl(), operationMode);
            operationMode = currentOperationMode;
            if (flag)
            {
                var result = Application.Current.Resources["PageChangesDiscardMeasurements"].ToString();
                string str = measure.IsAddMode ? Application.Current.Resources["Analysis_TT_AddMeasurement"].ToString() : Application.Current.Resources["Analysis_TT_UpdateMeasurement"].ToString();
                // The message placeholders are filled directly: "[val]" is removed and "[val1]"
                // becomes a line break.
                result = result.Replace("[val]", String.Empty);
                result = result.Replace("[val1]", "\n");
                var resultFlag = App.ShowYesNoMsg(result, "");
                if (!resultFlag)
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region Data Load & Control Values Display 
        /// <summary>
        /// Loaded runs AssignValues before SetControlValues, so the title and manual-entry label
        /// set by SetControlValues are the ones that remain.
        /// </summary>
        private void chEditAnalysis_Loaded(object sender, RoutedEventArgs e)
        {
            // Registers this window as the current sleep dialog, which the following
            // SetCurrentPage call passes on.
            if (sender != null)
                App.chSleepMeasurement = sender as chSleepEditData;

            // Blacks out every day from tomorrow up to DateTime.MaxValue, so the calendar offers
            // only today and earlier dates.
            dpDate.BlackoutDates.Add(new global::System.Windows.Controls.CalendarDateRange(DateTime.Now.Date.AddDays(1), DateTime.MaxValue));
            App.SetCurrentPage(PageType.ChildWindow, null, App.chSleepMeasurement);
            AssignValues();
            SetControlValues();
            this.btnSave.Focus();
        }

        /// <summary>
        /// Sets Control Values after loading
        /// </summary>
        public void SetControlValues()
        {
            try
            {
                // Uses the operationMode string, while AssignValues uses measure.IsAddMode; if the
                // two disagree, this method's title and label win because it runs second.
                if (operationMode == "Add")
                {
                    this.Title = global::System.Windows.Application.Current.Resources["SleepActivity_TT_AddMeasurement"].ToString();
                    this.lblManuallyAdded.Text = global::System.Windows.Application.Current.Resources["GlucoseAddEdit_TB_ManuallyAdded"].ToString();
                    this.lblManuallyAdded.Visibility = Visibility.Visible;
                    this.imgManuallyAdded.Visibility = Visibility.Visible;
                    this.chkIncludeInGragh.IsChecked=true;
                }
                else
                {
                    this.Title = global::System.Windows.Application.Current.Resources["SleepActivity_TT_UpdateMeasurement"].ToString();
                    // For records not entered by hand, the sleep and awake pickers are disabled,
                    // and the label shows only if the record was already changed by hand.
                    if (!this.measure.IsAddedManually)
                    {
                        this.EnableDisableControls(false);
                        this.lblManuallyAdded.Text = global::System.Windows.Application.Current.Resources["SleepActivity_TT_ManuallyUpdated"].ToString();
                        if (this.measure.IsUpdatedManually)
                        {
                            this.lblManuallyAdded.Visibility = Visibility.Visible;
                            this.imgManuallyAdded.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            this.lblManuallyAdded.Visibility = Visibility.Collapsed;
                            this.imgManuallyAdded.Visibility = Visibility.Collapsed;
                        }
                    }
                    else
                    {
                        this.EnableDisableControls(true);
                        lblManuallyAdded.Text = global::System.Windows.Application.Current.Resources["GlucoseAddEdit_TB_ManuallyAdded"].ToString();
                        lblManuallyAdded.Visibility = Visibility.Visible;
                        imgManuallyAdded.Visibility = Visibility.Visible;
                    }

                }
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// The argument is assigned directly to IsEnabled, so true enables both time pickers and
        /// false disables them, whatever the parameter name suggests.
        /// </summary>
        public void EnableDisableControls(bool doDisable = true)
        {

            this.txtTotalSleep.IsEnabled = doDisable;
            this.txtAwake.IsEnabled = doDisable;
        }
        #endregion

        #region Medicine Link Action with Data Load. Get Selected Medicine Value Method
        private void lnkChooseMedicine_Click(object sender, RoutedEventArgs e)
        {
            HelperClass helper = new HelperClass();
            // Medication data for the record's patient is loaded only when the patient id is
            // positive; the existence check below then decides whether the picker opens.
            if (measure != null && measure.PatientId > 0)
                helper.SelectMedicationAndMedicationRefByPatientId(measure.PatientId);
            bool flag = helper.CheckIfMedicationExistsForCurrentUser();
            if (flag)
            {

                measurementMedicationRef = new chMeasurementMedicationRef();
                measurementMedicationRef.parentDeviceClass = DeviceClassName.Sleep;
                measurementMedicationRef.measurementID = measure.SleepMasterId;
                measurementMedicationRef.OnMemoryUpdate += chSleepEditData_OnMemoryUpdate;
                measurementMedicationRef.OnInsert += new RoutedEventHandler(chSleepEditData_OnInsert);
                // The mode is chosen as follows: a memory upload uses DataTransfer with
                // memoryUpdatedMedications; a stored record (id above 0) uses Edit with
                // selectedMedication; a new record uses MemoryEdit with memoryUpdatedMedications,
                // so picks are only kept in memory until the save inserts them.
                if (operationMode == "MemoryUpdate")
                {
                    measurementMedicationRef.operationMode = chMeasurementMedicationRef.OperationMode.DataTransfer;
                    measurementMedicationRef.selectedMedications = memoryUpdatedMedications;
                }
                else if (measure != null && measure.SleepMasterId > 0)
                {
                    measurementMedicationRef.operationMode = chMeasurementMedicationRef.OperationMode.Edit;
                    measurementMedicationRef.selectedMedications = selectedMedication;

                }
                else
                {
                    measurementMedicationRef.operationMode = chMeasurementMedicationRef.OperationMode.MemoryEdit;
                    measurementMedicationRef.selectedMedications = memoryUpdatedMedications;
                }
                // Shown modally; the OnMemoryUpdate and OnInsert handlers run while this call is
                // still open.
                measurementMedicationRef.ShowDialog();

            }
            else
                App.ShowWarningMsg(Application.Current.Resources["NoMedicationError"].ToString());
        }

        void chSleepEditData_OnMemoryUpdate(object sender, RoutedEventArgs e)
        {
            // The list is replaced rather than appended to, so medications removed in the dialog
            // also disappear here. Every entry gets the currently selected patient id, not
            // measure.PatientId.
            memoryUpdatedMedications = new List<MeasurementMedicationRef>();
            MeasurementMedicationRef mMedicationRef;
            foreach (Medication medication in measurementMedicationRef.memoryUpdatedMeasurements)
            {
                mMedicationRef = new MeasurementMedicationRef();
                mMedicationRef.MedicationId = medication.MedicationId;
                mMedicationRef.DoseDisplayValueOnly = medication.DoseDisplayValueOnly;
                mMedicationRef.Dose = medication.Dose;
                mMedicationRef.DoseUnit = medication.DoseUnit;
                mMedicationRef.HowOftenTaken = medication.HowOftenTaken;
                mMedicationRef.PatientId = GeneralDeclaration.currentSelectedPatientId;
                mMedicationRef.MedicationName = medication.MedicationName;
                memoryUpdatedMedications.Add(mMedicationRef);

            }
            UpdateMedicineNames();
        }

        void chSleepEditData_OnInsert(object sender, RoutedEventArgs e)
        {
            // The links are changed even if this dialog is later cancelled, so the flag makes
            // btnCancel_Click still raise OnUpdate.
            isMedicationUpdated = true;
            UpdateMedicineNames();
        }

        private void UpdateMedicineNames()
        {
            // Only users whose level matches "Advanced" (ignoring case) see medication names; for
            // other users selectedMedication and the text box stay unchanged.
            if (GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                if (operationMode == "MemoryUpdate")
                {
                    if (memoryUpdatedMedications != null)
                    {
                        // Copies of the entries are projected into selectedMedication, so later
                        // edits to these copies do not touch memoryUpdatedMedications.
                        selectedMedication = memoryUpdatedMedications.Select(m => new MeasurementMedicationRef()
                        {
                            MedicationId = m.MedicationId,
                            MedicationName = m.MedicationName,
                            Dose = m.Dose,
                            HowOftenTaken = m.HowOftenTaken,
                            DoseDisplayValueOnly = m.DoseDisplayValueOnly
                        }).ToList();
                    }
                }
                else if (measure != null && measure.SleepMasterId > 0)
                {
                    // For a stored record, links are taken from the global per-user cache filtered
                    // by this SleepMasterId; if the cache is null, the previous selectedMedication
                    // is kept.
                    if (GeneralDeclaration.measurementMedicationRefForCurrentUser != null)
                        selectedMedication = GeneralDeclaration.measurementMedicationRefForCurrentUser.Where(m => m.SleepMasterId == measure.SleepMasterId).Select(m => new MeasurementMedicationRef()
                        {
                            MedicationId = m.MedicationId,
                            MedicationName = m.MedicationName,
                            Dose = m.Dose,
                            DoseUnit = m.DoseUnit,
                            HowOftenTaken = m.HowOftenTaken,
                            DoseDisplayValueOnly = m.DoseDisplayValueOnly
                        }).ToList();
                }
                else
                {
                    if (memoryUpdatedMedications != null)
                    {
                        selectedMedication = memoryUpdatedMedications.Select(m => new MeasurementMedicationRef()
                        {
                            MedicationId = m.MedicationId,
                            MedicationName = m.MedicationName,
                            Dose = m.Dose,
                            HowOftenTaken = m.HowOftenTaken,
                            DoseDisplayValueOnly = m.DoseDisplayValueOnly
                        }).ToList();
                    }
                }

                // Names are joined with "; ", so two entries named "A" and "B" give "A; B"; an
                // empty list clears the text box.
                string str = string.Empty;
                foreach (MeasurementMedicationRef medication in selectedMedication)
                {
                    if (!string.IsNullOrEmpty(str)) str += "; ";
                    str += medication.MedicationName;
                }
                this.txtMedicine.Text = str;
            }
        }
        #endregion

        #region Save Data, Get Value of Control Method
        /// <summary>
        /// Saves the measurement
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// 
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // An empty message means every check passed; any text is shown as a warning and
            // nothing is saved.
            string validationMessage = ValidateControls(); // Validate controls
            if(string.IsNullOrEmpty(validationMessage))
            {

                // SelectedDate.Value is safe here because validation rejects a missing date.
                GeneralDeclaration.CurrentSelectedMeasurementDate = dpDate.SelectedDate.Value;
                measurement = new SleepMaster();
                // Populate Values
                measurement = GetValuesFromUserControl();
                // If Data Transfer from memory
                if (operationMode.Equals("MemoryUpdate", StringComparison.OrdinalIgnoreCase))
                {
                    // In memory mode nothing is written: DialogResult true closes the modal
                    // window, and the parent gets the values through measurement when
                    // OnMemoryUpdate fires.
                    this.isDataSaved = true;
                    this.DialogResult = true;
                    if (OnMemoryUpdate != null)
                    {
                        OnMemoryUpdate(null, null);
                    }
                }
                else
                {
                    // Save Measurement
                    measurementService = new SleepMeasurementsService();
                    // A new record gets a Source string built from the PC prefix, release version,
                    // device id, the SLM table prefix and the last identity counter used for the
                    // patient's SleepMaster table.
                    if (measure.IsAddMode)
                    {
                        // Generate Source for sleep measurement
                        measurement.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, TablePrefix.SLM.ToString(), new CommonService().GetLastUsedIdentity(measurement.PatientId, MedicationTableList.SleepMaster.ToString()).Counter);

                        // The service reports the outcome as text; the two literal strings below
                        // are matched exactly, and any other text counts as success.
                        string result = measurementService.InsertMeasurementsSingle(measurement, true);

                        //For recent medication & Medication list for medication to get Inserted
                        HelperClass helper = new HelperClass();
                        // The medication lists for all users are reloaded after the insert,
                        // whatever the result.
                        helper.SelectMedicationForAllUsers(MedicationDataType.Medication);

                        switch (result)
                        {
                            case "Duplicate record found.":
                                App.ShowWarningMsg(Application.Current.Resources["DuplicateMessage"].ToString());

                                break;
                            case "Error occurred.":
                                App.ShowWarningMsg(Application.Current.Resources["WarningMessage"].ToString());
                                break;
                            default:
                                App.ShowOkMsg(Application.Current.Resources["AddMeasurementSuccess"].ToString());

                                this.isDataSaved = true;
                                // DialogResult is set to false even on success; the caller learns
                                // of the save through OnUpdate, not through the dialog result.
                                this.DialogResult = false;
                                OnUpdate(null, null);
                                break;
                        }
                    }
                    else
                    {
                        // Get following indicators to identify the updating field
                        double dateDif;

                        // The date shift is passed in whole and fractional days; moving a record
                        // from the 1st to the 3rd at the same time of day gives 2.0.
                        dateDif = (measurement.Date.Value - (measure.Date.Value)).TotalDays;


                        // Generate Source for sleep measurement
                        measurement.UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, measurement.Source);
                        // Update based on the modified userControl property
                        string result = measurementService.UpdateMeasurements(measurement, dateDif);
                        // Same result strings as the insert path; anything other than the two
                        // known messages is treated as success.
                        switch (result)
                        {
                            case "Duplicate record found.":
                                App.ShowWarningMsg(Application.Current.Resources["DuplicateMessage"].ToString());
                                break;
                            case "Error occurred.":
                                App.ShowWarningMsg(Application.Current.Resources["WarningMessage"].ToString());
                                break;
                            default:
                                App.ShowOkMsg(Application.Current.Resources["UpdateMeasurementSuccess"].ToString());
                                // Refresh Page
                                this.isDataSaved = true;
                                this.DialogResult = false;
                                OnUpdate(null, null);
                                break;
                        }
                    }
                }
            }
            else
            {
                App.ShowWarningMsg(validationMessage);
            }
        }

        /// <summary>
        /// Gets the value from UserControl
        /// </summary> 
        public SleepMaster GetValuesFromUserControl()
        {
            // Builds a new record from the controls without changing measure, so
            // AskUserToDiscardChange can also call it to compare values.
            measurementService = new SleepMeasurementsService();
            SleepMaster measurement = new SleepMaster()
            {
                PatientId = GeneralDeclaration.currentSelectedPatientId,
                Date = Convert.ToDateTime(this.dpDate.SelectedDate),
                TotalSleep = HelperMethods.ConvertToInt(measurementService.convertHourMinuteToMinutes(this.txtTotalSleep.SelectedTime.Hours, this.txtTotalSleep.SelectedTime.Minutes)),
                Awake = HelperMethods.ConvertToInt(measurementService.convertHourMinuteToMinutes(this.txtAwake.SelectedTime.Hours, this.txtAwake.SelectedTime.Minutes)),
                GoalSleep = GeneralDeclaration.GoalSleep,
                IncludeInGraph = HelperMethods.ConvertToBoolean(this.chkIncludeInGragh.IsChecked),
                DeepSleep = HelperMethods.ConvertToInt(measurementService.convertHourMinuteToMinutes(this.txtTotalSleep.SelectedTime.Hours, this.txtTotalSleep.SelectedTime.Minutes)),
                Comment = txtComment.Text.Trim(),
                MeasurementMedicationRefToInsert = memoryUpdatedMedications,
            };

            // Memory records keep the temporary id, record id and patient id of measure with
            // revision 1. They are marked as changed by hand only when the picked date differs
            // from the original date.
            if (operationMode.Equals("MemoryUpdate", StringComparison.OrdinalIgnoreCase))
            {
                DateTime? prevDate = measure.Date;
                measurement.tempMeasurementID = measure.tempMeasurementID;
                measurement.SleepMasterId = measure.SleepMasterId;
                measurement.PatientId = measure.PatientId;
                measurement.Revision = 1;
                if (prevDate != dpDate.SelectedDate)
                    measurement.IsUpdatedManually = true;
            }
            else
            {
                // Add sleep data
                if (measure.IsAddMode)
                {
                    // A record added by hand starts at revision 1 and is never marked as updated
                    // by hand.
                    measurement.IsAddedManually = true;
                    measurement.IsUpdatedManually = false;
                    measurement.Revision = 1;
                }
                else
                {
                    // Update Sleep Data
                    if (chkIncludeInGragh.IsChecked.HasValue)
                        measurement.IncludeInGraph = chkIncludeInGragh.IsChecked.Value;

                    // Modify IsAddedManually & IsUpdatedManually property
                    if (!measure.IsAddedManually)
                    {
                        // For device records, only the date is compared to decide on the
                        // changed-by-hand flag, because SetControlValues disables the sleep and
                        // awake pickers for them. A record already flagged stays flagged.
                        if (measure.IsUpdatedManually){
                            measurement.IsUpdatedManually = true;
                        }
                        else
                        {
                            // The new date's short-date text is compared with measure.DateString,
                            // so a change of time alone on the same day does not set the flag.
                            if (measure.DateString != null && measurement.Date != null && measurement.Date.Value.ToShortDateString() == measure.DateString && !measure.IsUpdatedManually)
                                measurement.IsUpdatedManually = false;
                            else
                                measurement.IsUpdatedManually = true;
                           
                        }
                    }
                    else
                        if (measure.IsAddedManually)
                        measurement.IsUpdatedManually = false;
                    else
                        measurement.IsUpdatedManually = true;

                    // The added-by-hand origin is always copied from the stored record and never
                    // changed by an edit.
                    measurement.IsAddedManually = measure.IsAddedManually;

                    //Pass measurement.SleepMasterId when doing insertion on edit mode//
                    measurement.SleepMasterId = measure.SleepMasterId;
                    // Each edit raises the revision by one; for example, revision 3 is saved as 4.
                    measurement.Revision = measure.Revision + 1;
                    // A device id is copied only when the stored record has one, so records added
                    // by hand keep none.
                    if (measure.DeviceId.HasValue)
                        measurement.DeviceId = measure.DeviceId;
                }
            }
            // Source is copied in every mode; the edit path passes it to
            // GeneralMethods.UpdateSource, and the insert path replaces it afterwards.
            measurement.Source = measure.Source;
            return measurement;
        }
        #endregion

        #region Cancel Action
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Medication links inserted through the child dialog already exist, so the parent
                // list is refreshed even though the sleep values are dropped.
                if (isMedicationUpdated)
                    OnUpdate(null, null);
                this.DialogResult = false;
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }
        #endregion

        #region Data Assign Method
        /// <summary>
        /// Assigns the fetched measurements to UI controls
        /// </summary>
        private void AssignValues()
        {
            // New records start with "include in graph" ticked and the manual-entry label shown;
            // the remaining controls keep their XAML defaults.
            if (measure.IsAddMode)
            {
                this.chkIncludeInGragh.IsChecked = true;
                this.lblManuallyAdded.Text = global::System.Windows.Application.Current.Resources["Analysis_DG_ManuallyAdded"].ToString();
                this.lblManuallyAdded.Visibility = Visibility.Visible;
                this.imgManuallyAdded.Visibility = Visibility.Visible;
                this.Title = global::System.Windows.Application.Current.Resources["Analysis_TT_AddMeasurement"].ToString();
            }
            else
            {
                this.Title = global::System.Windows.Application.Current.Resources["Analysis_TT_UpdateMeasurement"].ToString();
                // Update/ View event only
                if (!this.measure.IsAddedManually)
                {
                    if (this.measure.IsUpdatedManually)
                    {
                        this.lblManuallyAdded.Text = global::System.Windows.Application.Current.Resources["Analysis_DG_ManuallyUpdated"].ToString();
                        this.lblManuallyAdded.Visibility = Visibility.Visible;
                        this.imgManuallyAdded.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    this.lblManuallyAdded.Text = global::System.Windows.Application.Current.Resources["Analysis_DG_ManuallyAdded"].ToString();
                    this.lblManuallyAdded.Visibility = Visibility.Visible;
                    this.imgManuallyAdded.Visibility = Visibility.Visible;
                }
                // Check for future date
                if (measure.Date.Value.Date <= DateTime.Now.Date && measure.Date.Value.Year!=1904)
                {
                    this.dpDate.SelectedDate = measure.Date;
                }
                else
                {

                    // To show invalid Date message

                    if (measure.Date.Value.Year == 1904)

                        this.txtblkFutureDateMsg.Text = global::System.Windows.Application.Current.Resources["Analysis_TB_InvalidDateInfo"].ToString().Replace("[Date]", measure.Date.Value.ToShortDateString().Substring(0, 6));

                    else
                        this.txtblkFutureDateMsg.Text = global::System.Windows.Application.Current.Resources["Analysis_TB_FutureDateInfo"].ToString().Replace("[Date]", measure.Date.Value.ToShortDateString());

                    // The panel holding the date message is made visible only on this path.
                    this.stkFutureDate.Visibility = Visibility.Visible;
                }

                // Bind Other Values
                measurementService = new SleepMeasurementsService();
                //Bind Total sleep time//
                this.txtTotalSleep.SelectedTime = Convert.ToDateTime(measurementService.convertToDateTime(measure.TotalSleep.Value)).TimeOfDay;
                //Bind Awake sleep time//
                this.txtAwake.SelectedTime = Convert.ToDateTime(measurementService.convertToDateTime(measure.Awake.Value)).TimeOfDay;
                // The stored graph flag replaces the default set for new records;
                // GetValuesFromUserControl reads it back on save.
                this.chkIncludeInGragh.IsChecked = measure.IncludeInGraph;
                if (operationMode.Equals("MemoryUpdate", StringComparison.OrdinalIgnoreCase))
                {
                    this.txtComment.Text = measure.Comment;
                }
                else
                {
                  this.txtComment.Text = measure.Comment;
                    
                }
                // Fills the medication text for stored or memory records; new records start with
                // no medication names.
                UpdateMedicineNames();
            }
        }
        #endregion
        #region Validate Control Method
        /// <summary>
        /// Validates UI controls
        /// </summary>
        /// <returns></returns>
        private string ValidateControls()
        {
            // To hold all field validations
            // Required field message
            validationMessage = string.Empty;
            // Specific value message
            string validValueMsg = string.Empty;

            // Required field validation
            if (this.dpDate.SelectedDate == null || this.dpDate.Text.Trim().Equals(string.Empty))
                validationMessage += "\n" + this.lblDate.Text;

            // Total sleep must be from 1 to 1440 minutes; for example, 0:00 or anything above a
            // full day is listed as a missing required field.
            if (txtTotalSleep.SelectedTime.TotalMinutes < 1 || txtTotalSleep.SelectedTime.TotalMinutes > 1440)
                validationMessage += "\n" + this.lblTotalSleep.Text;

            if (txtAwake.SelectedTime.ToString().Trim().Equals(string.Empty))
                validationMessage += "\n" + this.lblAwake.Text;

            // Required-field problems are returned first, under the "FieldsRequired" header with
            // one label per line, and the value checks below are skipped.
            if (!string.IsNullOrEmpty(validationMessage))
            {
                validationMessage = global::System.Windows.Application.Current.Resources["FieldsRequired"] + validationMessage + validValueMsg;
                return validationMessage;
            }

            // Specific value check
            if (!string.IsNullOrEmpty(validValueMsg))
            {
                validationMessage = validValueMsg;
                return validationMessage;
            }
            else
            {
                validValueMsg = string.Empty;

                #region Future date check

                // The calendar day is compared, as in dpDate_SelectedDateChanged, so a typed
                // future date is caught even though the calendar blacks such dates out.
                if (dpDate.SelectedDate != null)
                {
                    if (dpDate.SelectedDate.Value.Date > DateTime.Now.Date)
                        validValueMsg = global::System.Windows.Application.Current.Resources["DateWarning"] + "\n";
                }

                #endregion Future date check

                #region validation Total Sleep

                if (txtTotalSleep.SelectedTime.TotalMinutes > 1440)
                {
                    validValueMsg += "\n" + lblTotalSleep.Text + " (" + Application.Current.Resources["SleepAddEdit_TB_TotalSleepRange"] + ")";
                }

                #endregion validation Total Sleep
                // Any value problems found so far are grouped under the "ValidValue" header.
                if (!string.IsNullOrEmpty(validValueMsg))
                {
                    validValueMsg = Application.Current.Resources["ValidValue"].ToString() + "\n" + validValueMsg;
                }

                double fullTime = 0;
                // Sleep and awake time together may not exceed 1441 minutes. For example, 720 +
                // 721 = 1441 passes, while 1000 + 500 = 1500 puts the max-range message in front.
                fullTime = txtAwake.SelectedTime.TotalMinutes + txtTotalSleep.SelectedTime.TotalMinutes;

                if (fullTime > 1441)
                {
                    validValueMsg = Application.Current.Resources["SleepAddEdit_TB_TotalSleepMaxRange"].ToString() + "\n" + validValueMsg;
                }

                // An empty string means the values are valid, which is what btnSave_Click checks
                // before saving.
                return validValueMsg;
            }
        }
        #endregion
    }
}
