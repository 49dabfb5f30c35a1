/*
 * A WPF dialog for adding or editing one blood-pressure reading (systolic, diastolic, pulse, date,
 * time, comment, rest, stress level and medications). The caller sets measure and operationMode
 * before showing it. On Loaded the controls are filled from measure and shaped by user level. On
 * Save the input is validated and GetValuesFromUserControl builds the result. In "MemoryUpdate"
 * mode the result is only handed back through OnMemoryUpdate; otherwise it is inserted or updated
 * through MeasurementsService and OnUpdate is raised. Medication picks come from a child
 * chMeasurementMedicationRef dialog whose events copy them into memoryUpdatedMedications and
 * refresh txtMedicine.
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
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using MilaBex.Service;
namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for chBPEditData.xaml
    /// </summary>
    public partial class chBPEditData : Window
    {
        /// <summary>
        /// The reading the dialog was opened with. IsAddMode picks add or edit handling, and its
        /// ids, flags, revision count and Source are carried into the result built on save.
        /// </summary>
        public Measurements measure = new Measurements();
        /// <summary>
        /// The result built on save. In "MemoryUpdate" mode nothing is written to the service, so
        /// an OnMemoryUpdate subscriber has to read the values from this field.
        /// </summary>
        public Measurements measurement = new Measurements();
        /// <summary>
        /// Only the value "MemoryUpdate" changes behaviour. Save, AssignValues and
        /// GetValuesFromUserControl compare it ignoring case, while lnkChooseMedicine_Click and
        /// UpdateMedicineNames use ==.
        /// </summary>
        public string operationMode = String.Empty;
        /// <summary>
        /// Cleared and rebuilt on every ValidateAllControls call.
        /// </summary>
        string validationMessage = String.Empty;
        MeasurementsService measurementService;
        /// <summary>
        /// Medications shown in txtMedicine and handed to the child dialog in Edit mode;
        /// UpdateMedicineNames replaces it with fresh copies each time.
        /// </summary>
        List<MeasurementMedicationRef> selectedMedication = new List<MeasurementMedicationRef>();
        public event RoutedEventHandler OnUpdate;
        public event RoutedEventHandler OnMemoryUpdate;

        /// <summary>
        /// Any exception from setting the owner is swallowed, so the window is still built, just
        /// without an owner.
        /// </summary>
        public chBPEditData()
        {
            try
            {
                this.Owner = Application.Current.MainWindow;
            }
            catch (Exception)
            {
            } 
            // The named controls are null until InitializeComponent runs, so the handler wiring
            // below must come after it.
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(chEditAnalysis_Loaded);
            this.Closing += new CancelEventHandler(chBPEditData_Closing);

            // PreviewTextInput runs before text reaches the box, so rejected characters are never
            // inserted into the three numeric fields.
            this.txtSys.PreviewTextInput += new TextCompositionEventHandler(txtSys_PreviewTextInput);
            this.txtDia.PreviewTextInput += new TextCompositionEventHandler(txtDia_PreviewTextInput);
            this.txtPulseMin.PreviewTextInput += new TextCompositionEventHandler(txtPulseMin_PreviewTextInput);
        }

        #region PageEvents

        /// <summary>
        /// Registers this window with App as the current child page, then fills the controls.
        /// AssignValues must run before ChangesForAdvanceLevelUser and before stressLevel is read,
        /// because both depend on values it sets.
        /// </summary>
        private void chEditAnalysis_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender != null)
                App.chBloodPressureMeasurement = sender as chBPEditData;

            txtTime.Is24Hours = GeneralDeclaration.settings.Is24Hours;
            // Greys out every day from tomorrow up to DateTime.MaxValue. Future dates are also
            // checked in ValidateAllControls and dpDate_SelectedDateChanged.
            this.dpDate.BlackoutDates.Add(new System.Windows.Controls.CalendarDateRange(DateTime.Now.Date.AddDays(1), DateTime.MaxValue));
            App.SetCurrentPage(PageType.ChildWindow, null, App.chBloodPressureMeasurement);

            AssignValues();
            ChangesForAdvanceLevelUser();
            // Seeds stressLevel from the slider after AssignValues set it, so saving without
            // touching the slider keeps the loaded value.
            stressLevel = Convert.ToDouble(this.sldStressLevel.Value);
            btnSave.Focus();
        }
        /// <summary>
        /// After a successful save the window closes without asking. Otherwise
        /// App.CheckForChanges(true) decides: false cancels the close and keeps the window open;
        /// true clears the current page and lets it close.
        /// </summary>
        private void chBPEditData_Closing(object sender, CancelEventArgs e)
        {
            if (isDataSaved)
            {
                App.SetCurrentPage(PageType.None, null, null);
            }
            else
            {
                var result = App.CheckForChanges(true);
                if (!result)
                {
                    e.Cancel = true;
                    return;
                }
                else
                    App.SetCurrentPage(PageType.None, null, null);
            }

        }
        #endregion PageEvents
        #region ButtonActions
        /// <summary>
        /// Read by the Closing handler. Setting DialogResult closes the window and raises Closing,
        /// so this flag must be set before DialogResult or the discard-changes check would run on a
        /// saved record.
        /// </summary>
        public bool isDataSaved;
        /// <summary>
        /// An empty string from ValidateAllControls means the input is valid; any other text is
        /// shown as a warning and nothing is saved.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            var result = ValidateAllControls();
            if (string.IsNullOrEmpty(result))
            {
                GeneralDeclaration.CurrentSelectedMeasurementDate = dpDate.SelectedDate.Value;
                measurement = new Measurements();
                // The result is built after validation, so the numeric text boxes hold values that
                // passed the range checks.
                measurement = GetValuesFromUserControl();
                // In memory mode the dialog only hands the result back: nothing is inserted or
                // updated, and DialogResult is true, unlike the false set after a service save.
                if (operationMode.Equals("MemoryUpdate", StringComparison.OrdinalIgnoreCase))
                {
                    isDataSaved = true;
                    DialogResult = true;
                    if (OnMemoryUpdate != null)
                        OnMemoryUpdate(null, null);
                    return;
                }


                measurementService = new MeasurementsService();
                if (measure.IsAddMode)
                {
                    // The new record's source string combines the PC prefix, the running release
                    // number, the patient's device id, the MEA table prefix and the last used
                    // identity counter for the patient's Measurements table. It replaces the
                    // Source copied from measure by GetValuesFromUserControl.
                    string source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, TablePrefix.MEA.ToString(), (new CommonService()).GetLastUsedIdentity(measurement.PatientId, MedicationTableList.Measurements.ToString()).Counter);

                    measurement.Source = source;
                    // The service reports the outcome as text. Only the two literal strings below
                    // count as failures; any other return value is treated as success.
                    var returnValue = measurementService.InsertMeasurementsSingle(measurement, true);
                    HelperClass helperClass = new HelperClass();
                    // Runs before the return value is checked, so medication-ref data is reloaded
                    // even when the insert reports a duplicate or an error.
                    helperClass.SelectMedicationForAllUsers(MedicationDataType.MedicationRef);
                    switch (returnValue)
                    {
                        case "Duplicate record found.":

                            App.ShowWarningMsg(Application.Current.Resources["DuplicateMessage"].ToString());
                            return;
                        case "Error occurred.":
                            App.ShowWarningMsg(Application.Current.Resources["WarningMessage"].ToString());
                            return;
                    }
                    App.ShowOkMsg(Application.Current.Resources["AddMeasurementSuccess"].ToString());
                    isDataSaved = true;
                    // DialogResult is false even on success. The caller learns about the saved
                    // record through OnUpdate, not through the dialog result.
                    DialogResult = false;
                    OnUpdate(null, null);

                }
                else
                {
                    // The update keeps the original Source and records the editing software,
                    // version and device in UpdatedSource.
                    measurement.UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, measurement.Source);

                    // Uses the same status-string protocol as the insert: duplicate or error shows
                    // a warning and keeps the window open, and anything else counts as saved.
                    var returnValue = measurementService.UpdateMeasurements(measurement);
                    if (returnValue == "Duplicate record found.")
                        App.ShowWarningMsg(Application.Current.Resources["DuplicateMessage"].ToString());
                    else if (returnValue == "Error occurred.")
                        App.ShowWarningMsg(Application.Current.Resources["WarningMessage"].ToString());
                    else
                    {
                        App.ShowOkMsg(Application.Current.Resources["UpdateMeasurementSuccess"].ToString());

                        isDataSaved = true;
                        DialogResult = false;
                        OnUpdate(null, null);
                    }
                }
            }
            else
                App.ShowWarningMsg(result);
        }

        /// <summary>
        /// Medications inserted through the child dialog are already stored even when the reading
        /// is not saved, so OnUpdate is still raised to let the caller refresh. Errors go to
        /// GeneralMethods.HandleError instead of escaping the click handler.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (isMedicationUpdated)
                    OnUpdate(null, null);
                DialogResult = false;
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }
        /// <summary>
        /// Copies of the medications picked in memory modes. GetValuesFromUserControl passes this
        /// list as MeasurementMedicationRefToInsert, and lnkChooseMedicine_Click hands it to the
        /// child dialog in DataTransfer and MemoryEdit modes.
        /// </summary>
        public List<MeasurementMedicationRef> memoryUpdatedMedications = new List<MeasurementMedicationRef>();
        /// <summary>
        /// Set when the child dialog raises OnInsert; makes Cancel still raise OnUpdate.
        /// </summary>
        public bool isMedicationUpdated = false;

        /// <summary>
        /// The child dialog stored medications directly, so the names are reloaded from the global
        /// list and a later Cancel raises OnUpdate.
        /// </summary>
        private void chBPEditData_OnInsert(object sender, RoutedEventArgs e)
        {
            isMedicationUpdated = true;
            UpdateMedicineNames();
        }

        /// <summary>
        /// Rebuilds the list from the child dialog's memoryUpdatedMeasurements with new objects
        /// stamped with the currently selected patient id, so later edits in the child do not
        /// change these copies.
        /// </summary>
        private void chBPEditData_OnMemoryUpdate(object sender, RoutedEventArgs e)
        {
            memoryUpdatedMedications = new List<MeasurementMedicationRef>();
            foreach (var item in measurementMedicationRef.memoryUpdatedMeasurements)
            {
                MeasurementMedicationRef medicationRefCopy = new MeasurementMedicationRef();
                medicationRefCopy.MedicationId = item.MedicationId;
                medicationRefCopy.DoseDisplayValueOnly = item.DoseDisplayValueOnly;
                medicationRefCopy.Dose = item.Dose;
                medicationRefCopy.DoseUnit = item.DoseUnit;
                medicationRefCopy.HowOftenTaken = item.HowOftenTaken;
                medicationRefCopy.PatientId = GeneralDeclaration.currentSelectedPatientId;
                medicationRefCopy.MedicationName = item.MedicationName;

                memoryUpdatedMedications.Add(medicationRefCopy);
            }
            UpdateMedicineNames();
        }

        /// <summary>
        /// Same copy as chBPEditData_OnMemoryUpdate, raised when the child runs in DataTransfer
        /// mode.
        /// </summary>
        private void chBPEditData_OnDataTransferMemoryUpdate(object sender, RoutedEventArgs e)
        {
            memoryUpdatedMedications = new List<MeasurementMedicationRef>();
            foreach (var item in measurementMedicationRef.memoryUpdatedMeasurements)
            {
                MeasurementMedicationRef medicationRefCopy = new MeasurementMedicationRef();
                medicationRefCopy.MedicationId = item.MedicationId;
                medicationRefCopy.DoseDisplayValueOnly = item.DoseDisplayValueOnly;
                medicationRefCopy.Dose = item.Dose;
                medicationRefCopy.DoseUnit = item.DoseUnit;
                medicationRefCopy.HowOftenTaken = item.HowOftenTaken;
                medicationRefCopy.PatientId = GeneralDeclaration.currentSelectedPatientId;
                medicationRefCopy.MedicationName = item.MedicationName;

                memoryUpdatedMedications.Add(medicationRefCopy);
            }
            UpdateMedicineNames();
        }
        /// <summary>
        /// The most recently opened child dialog. The memory-update handlers read its
        /// memoryUpdatedMeasurements.
        /// </summary>
        chMeasurementMedicationRef measurementMedicationRef;
        /// <summary>
        /// Loads the patient's medication data when measure has a patient id above 0, and warns
        /// instead of opening the picker if the current user has no medications. The child's mode
        /// follows this dialog's state: "MemoryUpdate" gives DataTransfer with the memory list, a
        /// saved reading (MeasurementID &gt; 0) gives Edit with selectedMedication, and anything
        /// else, such as a new reading with id 0, gives MemoryEdit with the memory list.
        /// </summary>
        private void lnkChooseMedicine_Click(object sender, RoutedEventArgs e)
        {
            HelperClass helperClass = new HelperClass();
            if (measure != null && measure.PatientId > 0)
                helperClass.SelectMedicationAndMedicationRefByPatientId(measure.PatientId);
            var result = helperClass.CheckIfMedicationExistsForCurrentUser();
            if (result)
            {
                measurementMedicationRef = new chMeasurementMedicationRef();
                measurementMedicationRef.parentDeviceClass = DeviceClassName.BloodPressureMonitor;
                measurementMedicationRef.measurementID = measure.MeasurementID;
                measurementMedicationRef.OnMemoryUpdate += new RoutedEventHandler(chBPEditData_OnMemoryUpdate);
                measurementMedicationRef.OnInsert += new RoutedEventHandler(chBPEditData_OnInsert);
                measurementMedicationRef.OnDataTransferMemoryUpdate += new RoutedEventHandler(chBPEditData_OnDataTransferMemoryUpdate);
                if (operationMode == "MemoryUpdate")
                {
                    measurementMedicationRef.operationMode = chMeasurementMedicationRef.OperationMode.DataTransfer;
                    measurementMedicationRef.selectedMedications = memoryUpdatedMedications;
                }
                else if (measure != null && measure.MeasurementID > 0)
                {
                    measurementMedicationRef.operationMode = chMeasurementMedicationRef.OperationMode.Edit;
                    measurementMedicationRef.selectedMedications = selectedMedication;
                }
                else
                {
                    measurementMedicationRef.operationMode = chMeasurementMedicationRef.OperationMode.MemoryEdit;
                    measurementMedicationRef.selectedMedications = memoryUpdatedMedications;
                }
                // Blocks until the child closes. Its OnInsert and memory-update events fire during
                // this call and refresh txtMedicine.
                measurementMedicationRef.ShowDialog();
            }
            else
                App.ShowWarningMsg(Application.Current.Resources["NoMedicationError"].ToString());
        }
        #endregion ButtonActions

        /// <summary>
        /// In add mode only defaults are set: include in graph, "no rest" and the manually-added
        /// badge. In edit mode every control is filled from measure. Readings not added manually
        /// keep systolic, diastolic and pulse read-only, and show the manually-updated badge only
        /// when IsUpdatedManually is set.
        /// </summary>
        private void AssignValues()
        {
            if (measure.IsAddMode)
            {
                chkIncludeInGragh.IsChecked = true;
                rdNoRest.IsChecked = true;
                lblManuallyAdded.Text = Application.Current.Resources["Analysis_DG_ManuallyAdded"].ToString();
                lblManuallyAdded.Visibility = Visibility.Visible;
                imgManuallyAdded.Visibility = Visibility.Visible;
                this.Title = Application.Current.Resources["Analysis_TT_AddMeasurement"].ToString();
            }
            else
            {
                this.Title = Application.Current.Resources["Analysis_TT_UpdateMeasurement"].ToString();
                chkIncludeInGragh.IsChecked = measure.IncludeInGraph;
                if (!measure.IsAddedManually)
                {
                    this.txtSys.IsReadOnly = true;
                    this.txtDia.IsReadOnly = true;
                    txtPulseMin.IsReadOnly = true;
                    if (measure.IsUpdatedManually)
                    {
                        lblManuallyAdded.Text = Application.Current.Resources["Analysis_DG_ManuallyUpdated"].ToString();
                        lblManuallyAdded.Visibility = Visibility.Visible;
                        imgManuallyAdded.Visibility = Visibility.Visible;

                    }
                }
                else
                {
                    this.txtSys.IsReadOnly = false;
                    this.txtDia.IsReadOnly = false;
                    txtPulseMin.IsReadOnly = false;
                    lblManuallyAdded.Text = Application.Current.Resources["Analysis_DG_ManuallyAdded"].ToString();
                    lblManuallyAdded.Visibility = Visibility.Visible;
                    imgManuallyAdded.Visibility = Visibility.Visible;
                }

                // The stored date goes into the picker only if it is not after today and its year
                // is not 1904. Otherwise the picker stays empty and a notice is shown, so
                // ValidateAllControls will demand a date before the record can be saved.
                if (measure.MeasurementDate.Value.Date <= DateTime.Now.Date && measure.MeasurementDate.Value.Year != 1904)
                {
                    dpDate.SelectedDate = measure.MeasurementDate;
                }
                else
                {
                    // For a year-1904 date the notice shows only the first six characters of the
                    // short date string; any other future date is shown in full.
                    if(measure.MeasurementDate.Value.Year == 1904)
                        txtblkFutureDateMsg.Text = Application.Current.Resources["Analysis_TB_InvalidDateInfo"].ToString().Replace("[Date]", measure.MeasurementDate.Value.ToShortDateString().Substring(0,6));
                    else
                        txtblkFutureDateMsg.Text = Application.Current.Resources["Analysis_TB_FutureDateInfo"].ToString().Replace("[Date]", measure.MeasurementDate.Value.ToShortDateString());
                    stkFutureDate.Visibility = Visibility.Visible;
                }

                // The time of day is parsed from measure's Time text, not from MeasurementTime.
                txtTime.SelectedTime = Convert.ToDateTime(measure.Time).TimeOfDay;
                txtSys.Text = measure.Systolic.ToString();
                txtDia.Text = measure.Diastolic.ToString();
                txtPulseMin.Text = measure.Pulse.ToString();
                // Memory mode shows CommentWithMedication; stored readings show the plain Comment.
                if (operationMode.Equals("MemoryUpdate", StringComparison.OrdinalIgnoreCase))
                {
                    txtComment.Text = measure.CommentWithMedication;
                }
                else
                {
                    txtComment.Text = measure.Comment;
                }
                // A null heart-rhythm value shows as unchecked, and a null rest indicator below
                // selects "no rest".
                if (measure.HeartRhythmDisturbance != null)
                    chkHeartRhythmDisorder.IsChecked = measure.HeartRhythmDisturbance.Value;
                else
                    chkHeartRhythmDisorder.IsChecked = false;
                if (measure.RestIndicator != null)
                {
                    if (measure.RestIndicator.Value)
                        rdRest.IsChecked = true;
                    else
                        rdNoRest.IsChecked = true;
                }
                else
                    rdNoRest.IsChecked = true;
                // Setting the slider raises ValueChanged, which refreshes stressLevel and the
                // value label.
                sldStressLevel.Value = Convert.ToDouble(measure.StressLevel);
                UpdateMedicineNames();
            }
        }

        /// <summary>
        /// Builds one message in two parts: labels of empty required fields under the
        /// FieldsRequired heading, then future-date and out-of-range problems under the ValidValue
        /// heading. For example, systolic 25 with pulse empty gives the heading, the pulse label,
        /// then ValidValue and the systolic label followed by the Range text. An empty result means
        /// the input is valid.
        /// </summary>
        private string ValidateAllControls()
        {
            validationMessage = String.Empty;

            if (dpDate.Text.Trim() == String.Empty)
            {
                validationMessage += "\n" + lblDate.Text;
            }
            if (txtTime.SelectedTime.ToString().Trim() == String.Empty)
            {
                validationMessage += "\n" + lblTime.Text;
            }
            if (txtSys.Text.Trim() == String.Empty)
            {
                validationMessage += "\n" + lblSys.Text;
            }
            if (txtDia.Text.Trim() == String.Empty)
            {
                validationMessage += "\n" + lblDia.Text;
            }

            if (txtPulseMin.Text.Trim() == String.Empty)
            {
                validationMessage += "\n" + lblPulseMin.Text;
            }


            if (!string.IsNullOrEmpty(validationMessage))
            {
                validationMessage = Application.Current.Resources["FieldsRequired"] + validationMessage + "\n";
            }

            string validValueMessage = String.Empty;
            if (dpDate.SelectedDate != null)
            {
                if (dpDate.SelectedDate.Value.Date > DateTime.Now.Date)
                {
                    // The future-date warning is placed in front of any range messages.
                    validValueMessage = Application.Current.Resources["DateWarning"] + "\n" + validValueMessage;                   
                }
            }

            if (txtSys.Text.Trim() != String.Empty)
            {
                // Systolic must lie between 30 and 280 inclusive, so 30 and 280 pass and 29 fails.
                if (Convert.ToInt32(txtSys.Text) < 30 || Convert.ToInt32(txtSys.Text) > 280)
                {
                    validValueMessage += "\n" + lblSys.Text + " " + Application.Current.Resources["Range"];
                    // Replace runs over the whole accumulated text right after each append. This
                    // fills each line's [val1] with its own range before the next line adds a new
                    // placeholder.
                    validValueMessage = validValueMessage.Replace("[val1]", Application.Current.Resources["validSystolicRange"].ToString());
                    
                }
            }

            if (txtDia.Text.Trim() != String.Empty)
            {
                // Diastolic uses the same 30 to 280 inclusive limits, with its own range text.
                if (Convert.ToInt32(txtDia.Text) < 30 || Convert.ToInt32(txtDia.Text) > 280)
                {
                    validValueMessage += "\n" + lblDia.Text + " " + Application.Current.Resources["Range"];
                    validValueMessage = validValueMessage.Replace("[val1]", Application.Current.Resources["validDiastolicRange"].ToString());
                    
                }
            }

            if (txtPulseMin.Text.Trim() != String.Empty)
            {
                // Pulse must lie between 40 and 199 inclusive.
                if (Convert.ToInt32(txtPulseMin.Text) < 40 || Convert.ToInt32(txtPulseMin.Text) > 199)
                {
                    validValueMessage += "\n" + lblPulseMin.Text + " " + Application.Current.Resources["Range"];
                    validValueMessage = validValueMessage.Replace("[val1]", Application.Current.Resources["validPulseRange"].ToString());  
                    
                }
            }

            if (!string.IsNullOrEmpty(validValueMessage))
            {
                // The range part starts with a newline and the ValidValue heading, and is appended
                // after any required-field part.
                validValueMessage = Environment.NewLine + Application.Current.Resources["ValidValue"] + validValueMessage;
                validationMessage += validValueMessage;
            }

            return validationMessage;
        }

        #region UserLevel ADVANCED Activities
        /// <summary>
        /// Advanced users get the full comment label, the heart-rhythm checkbox and the medication
        /// link. The rest indicator is shown in add mode, or when
        /// GeneralDeclaration.IsRestIndicatorShow is set after ShowRestIndicator runs on a one-item
        /// list holding measure. Missing patient details or any other level fall to the basic
        /// layout, which also hides the stress-level controls. The level comparison ignores case.
        /// </summary>
        public void ChangesForAdvanceLevelUser()
        {
            if (GeneralDeclaration.currentPatientDetails != null && GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                lblComment.Text = Application.Current.Resources["Analysis_DG_Comment"].ToString();
                this.txtblkComment.Text = Application.Current.Resources["Analysis_DG_Comment"].ToString();
                lblHeartRhythmDisorder.Visibility = Visibility.Visible;
                chkHeartRhythmDisorder.Visibility = Visibility.Visible;
                stkMedicationLink.Visibility = Visibility.Visible;
                HelperClass helperClass = new HelperClass();

                List<Measurements> measurementValues = new List<Measurements>();
                measurementValues.Add(measure);
                helperClass.ShowRestIndicator(measurementValues);

                if (measure.IsAddMode || GeneralDeclaration.IsRestIndicatorShow)
                {
                    lblRestingIndicator.Visibility = Visibility.Visible;
                    stkRestIndicator.Visibility = Visibility.Visible;
                }
                else
                {
                    lblRestingIndicator.Visibility = Visibility.Collapsed;
                    stkRestIndicator.Visibility = Visibility.Collapsed;
                }
            }
            else  // For Basic level
            {

                lblComment.Text = Application.Current.Resources["Analysis_DG_CommentBasic"].ToString();
                this.txtblkComment.Text = Application.Current.Resources["Analysis_DG_CommentBasic"].ToString();
                lblHeartRhythmDisorder.Visibility = Visibility.Collapsed;
                lblRestingIndicator.Visibility = Visibility.Collapsed;
                chkHeartRhythmDisorder.Visibility = Visibility.Collapsed;
                stkMedicationLink.Visibility = Visibility.Collapsed;
                stkRestIndicator.Visibility = Visibility.Collapsed;
                brdStressLevelValue.Visibility = Visibility.Collapsed;
                brdStressLevel.Visibility = Visibility.Collapsed;

            }
        }
        #endregion UserLevel ADVANCED Activities
        #region Methods
        /// <summary>
        /// Returns true when nothing changed or the user agrees to discard, and false when the user
        /// chooses to stay. The current control values are compared with measure.
        /// </summary>
        public bool AskUserToDiscardChange()
        {
            string currentOperationMode = operationMode;
            operationMode = measure.IsAddMode ? "Add" : "Edit";
            // The mode is "Add" or "Edit" for the comparison only; a dialog opened as
            // "MemoryUpdate" gets that mode back afterwards, so later saves and medication lookups
            // still take the memory paths.
            bool isDataChanged = HelperMethods.CheckIfBPMeasurementChanged(measure, GetValuesFromUserControl(), operationMode);
            operationMode = currentOperationMode;

            if (isDataChanged)
            {
                var msg = Application.Current.Resources["PageChangesDiscardMeasurements"].ToString();
                var measurementType = measure.IsAddMode ? Application.Current.Resources["Analysis_TT_AddMeasurement"].ToString() : Application.Current.Resources["Analysis_TT_UpdateMeasurement"].ToString();
                // The discard prompt drops its [val] placeholder and turns [val1] into a line
                // break.
                msg = msg.Replace("[val]", string.Empty);
                msg = msg.Replace("[val1]", "\n");
                var result = App.ShowYesNoMsg(msg, "");
                if (!result)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Only advanced users see medications. Memory mode and unsaved readings take copies of
        /// memoryUpdatedMedications; saved readings take the current user's global medication refs
        /// whose BPMeasurementId equals measure's id. The names are joined with "; ", so two picks
        /// show as "A; B" and an empty list clears the text.
        /// </summary>
        private void UpdateMedicineNames()
        {
            if (GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {

                if (operationMode == "MemoryUpdate")
                {
                    if (memoryUpdatedMedications != null)
                        selectedMedication = memoryUpdatedMedications.Select(m => new MeasurementMedicationRef { MedicationId = m.MedicationId, MedicationName = m.MedicationName, Dose = m.Dose, HowOftenTaken = m.HowOftenTaken,DoseDisplayValueOnly = m.DoseDisplayValueOnly }).ToList();

                }
                else if (measure != null && measure.MeasurementID > 0)
                {
                    if (GeneralDeclaration.measurementMedicationRefForCurrentUser != null)
                        selectedMedication = GeneralDeclaration.measurementMedicationRefForCurrentUser.Where(m => m.BPMeasurementId == measure.MeasurementID).Select(m => new MeasurementMedicationRef { MedicationId = m.MedicationId, MedicationName = m.MedicationName, Dose = m.Dose, DoseUnit = m.DoseUnit, HowOftenTaken = m.HowOftenTaken, DoseDisplayValueOnly = m.DoseDisplayValueOnly }).ToList();
                }
                else
                {
                    if (memoryUpdatedMedications != null)
                        selectedMedication = memoryUpdatedMedications.Select(m => new MeasurementMedicationRef { MedicationId = m.MedicationId, MedicationName = m.MedicationName, Dose = m.Dose, HowOftenTaken = m.HowOftenTaken, DoseDisplayValueOnly = m.DoseDisplayValueOnly }).ToList();
                }
                string medicationName = string.Empty;
                foreach (var medication in selectedMedication)
                {
                    if (!String.IsNullOrEmpty(medicationName))
                        medicationName += "; ";
                    medicationName += medication.MedicationName;
                }
                txtMedicine.Text = medicationName;

            }
        }

        /// <summary>
        /// Kept in step with the slider by the three handlers below. GetValuesFromUserControl
        /// converts it with Convert.ToInt32, which rounds half to even, so 2.5 is saved as 2 and
        /// 3.5 as 4.
        /// </summary>
        double stressLevel = 0;
        private void sldStressLevel_SelectionChanged(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            stressLevel = Convert.ToDouble(sldStressLevel.Value);
            txtblkStressLevelValue.Text = Convert.ToString(stressLevel);
        }
        private void sldStressLevel_DragCompleted(object sender, Telerik.Windows.Controls.RadDragCompletedEventArgs e)
        {
            stressLevel = Convert.ToDouble(sldStressLevel.Value);
            txtblkStressLevelValue.Text = Convert.ToString(stressLevel);
        }

        private void sldStressLevel_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            stressLevel = Convert.ToDouble(sldStressLevel.Value);
            txtblkStressLevelValue.Text = Convert.ToString(stressLevel);
        }

        /// <summary>
        /// Builds a new Measurements from the controls, then copies ids, flags and revision count
        /// from measure according to the mode. Save calls it to get the record to store, and
        /// AskUserToDiscardChange calls it to compare with measure.
        /// </summary>
        public Measurements GetValuesFromUserControl()
        {
            Measurements measurement;
            Measurements newMeasurement = new Measurements
            {
                PatientId = GeneralDeclaration.currentSelectedPatientId,
                MeasurementDate = Convert.ToDateTime(dpDate.SelectedDate),
                MeasurementTime = new DateTime().Add(txtTime.SelectedTime),
                Systolic = HelperMethods.ConvertToInt(txtSys.Text.Trim()),
                Diastolic = HelperMethods.ConvertToInt(txtDia.Text.Trim()),
                Pulse = HelperMethods.ConvertToInt(txtPulseMin.Text.Trim()),
                Comment = txtComment.Text.Trim(),
                HeartRhythmDisturbance = chkHeartRhythmDisorder.IsChecked,
                RestIndicator = rdRest.IsChecked,
                IncludeInGraph = chkIncludeInGragh.IsChecked == true ? true : false,
                StressLevel = Convert.ToInt32(stressLevel),
                MeasurementMedicationRefToInsert = memoryUpdatedMedications
            };
            measurement = newMeasurement;
            // Memory-mode records keep measure's temporary id, id and patient id, and start at
            // revision 1. They are marked manually updated only when the picked date or time
            // differs from the original.
            if (operationMode.Equals("MemoryUpdate", StringComparison.OrdinalIgnoreCase))
            {
                var measurementDate = measure.MeasurementDate;
                var measurementTime = measure.MeasurementTime;
                var tempTime = measurementTime.Value.TimeOfDay;
                measurement.tempMeasurementID = measure.tempMeasurementID;
                measurement.MeasurementID = measure.MeasurementID;
                measurement.PatientId = measure.PatientId;
                measurement.RevisionCount = 1;
                if (!(measurementDate == dpDate.SelectedDate && tempTime == txtTime.SelectedTime))
                    measurement.IsUpdatedManually = true;
            }
            else
            {
                // New records are marked as manually added and start at revision 1.
                if (measure.IsAddMode)
                {
                    measurement.IsAddedManually = true;
                    measurement.IsUpdatedManually = false;
                    measurement.RevisionCount = 1;
                }
                else
                {
                    // A reading not added manually stays flagged if it was already manually
                    // updated. Otherwise it is flagged only when the new date's short string or
                    // the new time, formatted in the English culture, differs from measure's Date
                    // or Time text. For example, moving the time by one minute sets
                    // IsUpdatedManually.
                    if (!measure.IsAddedManually)
                    {
                        if (measure.IsUpdatedManually)
                            measurement.IsUpdatedManually = true;
                        else
                        {
                            if (measurement.MeasurementTime != null && measurement.MeasurementDate != null && measurement.MeasurementDate.Value.ToShortDateString() == measure.Date && measurement.MeasurementTime.Value.ToString(GeneralMethods.TimeFormat(), GeneralDeclaration.englishCultureInfo) == measure.Time && !measure.IsUpdatedManually)
                                measurement.IsUpdatedManually = false;
                            else
                                measurement.IsUpdatedManually = true;
                        }
                    }
                    else if (measure.IsAddedManually)
                        measurement.IsUpdatedManually = false;
                    else
                        measurement.IsUpdatedManually = true;
                    measurement.IsAddedManually = measure.IsAddedManually;
                    measurement.MeasurementID = measure.MeasurementID;
                    // Each edit bumps the revision, for example from 3 to 4.
                    measurement.RevisionCount = measure.RevisionCount + 1;

                    if (measure.DeviceId != null)
                        measurement.DeviceId = measure.DeviceId;
                }
            }
            // Looks up the duration setting for this time, the blood-pressure device class and the
            // patient.
            measurement.DeviceClassDurationSettingId = HelperMethods.GetDeviceClassDurationSettingId(measurement.MeasurementTime, Convert.ToInt32(DeviceClassName.BloodPressureMonitor), measurement.PatientId);

            // Source always comes from measure; the insert path in btnSave_Click replaces it with
            // a newly generated source.
            measurement.Source = measure.Source;

            return measurement;
        }
        #endregion Methods

        /// <summary>
        /// The three numeric fields share GeneralValidations.ValidNumbers as their key filter.
        /// </summary>
        private void txtSys_KeyDown(object sender, KeyEventArgs e)
        {
            GeneralValidations.ValidNumbers(sender, e);
        }

        private void txtDia_KeyDown(object sender, KeyEventArgs e)
        {
            GeneralValidations.ValidNumbers(sender, e);
        }

        private void txtPulseMin_KeyDown(object sender, KeyEventArgs e)
        {
            GeneralValidations.ValidNumbers(sender, e);
        }

        /// <summary>
        /// Setting Handled to true drops the typed text whenever AreAllValidChars rejects any of
        /// its characters.
        /// </summary>
        private void txtPulseMin_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !GeneralValidations.AreAllValidChars(e.Text);
        }

        private void txtDia_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !GeneralValidations.AreAllValidChars(e.Text);
        }

        private void txtSys_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !GeneralValidations.AreAllValidChars(e.Text);
        }

        /// <summary>
        /// Typed keys in the date box pass through GeneralValidations.ValidDateCharacters.
        /// </summary>
        private void dpDate_KeyDown(object sender, KeyEventArgs e)
        {
            GeneralValidations.ValidDateCharacters(sender, e);
        }

        /// <summary>
        /// Warns as soon as a future date is picked. The selection is not undone, so
        /// ValidateAllControls still blocks the save, and the dialog's result is ignored.
        /// </summary>
        private void dpDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (dpDate.SelectedDate.HasValue)
                if (dpDate.SelectedDate.Value.Date > DateTime.Now.Date)
                    App.ShowErrorMsgWithResult(Application.Current.Resources["DateWarning"].ToString());
        }
    }
}
