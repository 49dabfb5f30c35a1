/*
 * Runs a dialog that adds, edits or adjusts in memory one activity-sensor measurement: its date,
 * time, normal and intensive durations and step counts, comment, graph flag and linked
 * medications. The caller must set operationMode and, for the edit modes, asMeasurementUpdate
 * before the window loads; the Loaded handler then fills the controls and hides fields by user
 * level and by the shared App.isAS80Record flag. Saving runs ValidateControls, builds a fresh
 * ASMeasurementDetails from the controls with GetValuesToSave, and then either inserts or updates
 * through ASMeasurementService or, in MemoryEdit, checks the device-read list for clashes without
 * storing anything. Results reach the caller through the OnInsert and OnUpdate events, because
 * DialogResult is set to false even after a successful save. Medications are chosen in a
 * chMeasurementMedicationRef child dialog whose mode is derived from this window's mode.
 */
using MilaBex.Client.HelperClasses;
using MilaBex.Core;
using MilaBex.Core.Entity;
using MilaBex.Service;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for chAddEditASMeasurement.xaml
    /// </summary>
    public partial class chAddEditASMeasurement : Window
    {
        #region "Events"
        /// <summary>
        /// Raised after a successful insert in Add mode. Handlers receive null for both sender and
        /// arguments, so they must re-read their data themselves.
        /// </summary>
        public event RoutedEventHandler OnInsert;
        /// <summary>
        /// Raised after a successful update, after an accepted MemoryEdit, and on Cancel when the
        /// medication dialog reported an insert. Handlers receive null for both sender and
        /// arguments.
        /// </summary>
        public event RoutedEventHandler OnUpdate;
        #endregion "Events"

        #region "Variables"
        /// <summary>
        /// False while the Loaded handler fills the controls and true once it has finished, so
        /// handlers can tell a value set by code from one entered by the user.
        /// </summary>
        public bool pageLoadCompleted = false;
        /// <summary>
        /// Selects what Save does: Add inserts a new record, Edit updates a stored one, and
        /// MemoryEdit only checks one of the device-read measurements held in
        /// GeneralDeclaration.ASMeasurementsFromDevice for clashes without calling the service.
        /// </summary>
        public enum OperationMode
        {
            Add,
            Edit,
            MemoryEdit
        }

        /// <summary>
        /// Must be set by the caller before the window loads, because SetControlValues and the Save
        /// handler branch on it.
        /// </summary>
        public OperationMode operationMode;
        /// <summary>
        /// Holds the measurement being edited and must be set for Edit and MemoryEdit. After a
        /// successful Save it is replaced by the values that were saved.
        /// </summary>
        public ASMeasurementDetails asMeasurementUpdate;
        public ASMeasurements asMeasurementMaster;
        public string validationMessage;
        public ASMeasurementService asMeasurementService;
        public bool invalidInput = false;
        public bool isDataSaved;
        chMeasurementMedicationRef measurementMedicationRef;
        /// <summary>
        /// Medications chosen before the measurement is stored. They are passed to the service on
        /// insert, and they are rebuilt from the child dialog's list whenever it reports a change.
        /// </summary>
        public List<MeasurementMedicationRef> memoryUpdatedMedications = new List<MeasurementMedicationRef>();
        /// <summary>
        /// The list of medications shown in txtMedicine. In Edit mode it is reloaded from the
        /// stored references for this measurement and handed to the child dialog.
        /// </summary>
        private List<MeasurementMedicationRef> selectedMedication = new List<MeasurementMedicationRef>();

        public bool ShowMedicationLink = true;
        /// <summary>
        /// Set when the medication dialog reports an insert. Cancel then raises OnUpdate so the
        /// caller refreshes, since those references are already stored.
        /// </summary>
        private bool isMedicationUpdated = false;
        #endregion

        /// <summary>
        /// Set by GetValuesToSave when the date picker differs from the stored date. It is passed
        /// to the update service, and a successful update then raises App.isASDetailUpdated.
        /// </summary>
        public bool IsMeasurementDateChanged = false;

        #region "Constructor"
        /// <summary>
        /// Constructor
        /// </summary>
        public chAddEditASMeasurement()
        {
            // Controls must exist before anything else runs, because the Loaded handler reads and
            // writes them.
            InitializeComponent();

            // Owning the main window keeps this dialog above it and centred against it.
            this.Owner = Application.Current.MainWindow;
            // Control values are filled on Loaded instead of here, so that the caller has time to
            // set operationMode and asMeasurementUpdate after construction.
            this.Loaded += new RoutedEventHandler(chAddEditASMeasurement_Loaded);
            this.Closing += new CancelEventHandler(chAddEditASMeasurement_Closing);
        }
        #endregion "Constructor"

        #region "Events"

        /// <summary>
        /// Window Loaded Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chAddEditASMeasurement_Loaded(object sender, RoutedEventArgs e)
        {
            // Marks the fill as in progress until the last step completes.
            pageLoadCompleted = false;
            txtTime.Is24Hours = GeneralDeclaration.settings.Is24Hours;
            // The time picker is limited to hours. This matters in GetValuesToSave, which compares
            // the stored time against the picker time.
            txtTime.DisableMinute = true;
            asMeasurementService = new ASMeasurementService();
            // Registers this window globally as the current add/edit AS measurement dialog so
            // other parts of App can reach it.
            App.addEditASMeasurements = sender as chAddEditASMeasurement;
            App.SetCurrentPage(Enums.PageType.ChildWindow, null, App.addEditASMeasurements);
            // Order matters: values are set first, and the later calls only change visibility and
            // labels.
            SetControlValues();
            ShowHideControlsOnUserLevel();
            ShowHideControlsForASRecorType();
            pageLoadCompleted = true;
        }

        /// <summary>
        /// Display and hide controls based on record type
        /// </summary>
        private void ShowHideControlsForASRecorType()
        {
            // AS80 records have no time or intensive fields, so both the inputs and their labels
            // are collapsed. Setting the grid rows' MinHeight to 0 lets those rows shrink fully,
            // and other records restore the 37-pixel minimum.
            if (App.isAS80Record)
            {
                txtTime.Visibility = System.Windows.Visibility.Collapsed;
                stackPanelOflblTime.Visibility = System.Windows.Visibility.Collapsed;
                txtIntensiveDuration.Visibility = System.Windows.Visibility.Collapsed;
                stackPanelOflblIntensiveDuration.Visibility = System.Windows.Visibility.Collapsed;
                txtIntensiveStep.Visibility = System.Windows.Visibility.Collapsed;
                stackPanelOflblIntensiveSteps.Visibility = System.Windows.Visibility.Collapsed;
                colDate.MinHeight = 0;
                colIntensiveDuration.MinHeight = 0;
                colIntensiveSteps.MinHeight = 0;
            }
            else
            {
                txtTime.Visibility = System.Windows.Visibility.Visible;
                stackPanelOflblTime.Visibility = System.Windows.Visibility.Visible;
                txtIntensiveDuration.Visibility = System.Windows.Visibility.Visible;
                stackPanelOflblIntensiveDuration.Visibility = System.Windows.Visibility.Visible;
                txtIntensiveStep.Visibility = System.Windows.Visibility.Visible;
                stackPanelOflblIntensiveSteps.Visibility = System.Windows.Visibility.Visible;
                colDate.MinHeight = 37;
                colIntensiveDuration.MinHeight = 37;
                colIntensiveSteps.MinHeight = 37;
            }
        }

        /// <summary>
        /// Window Closing Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chAddEditASMeasurement_Closing(object sender, CancelEventArgs e)
        {
            // After a successful save the close goes ahead without asking anything, and the
            // current page is reset to the parent.
            if (isDataSaved)
            {
                //Set Current Page to Parent 
                App.SetCurrentPage(Enums.PageType.None, null, null);
            }
            else
            {
                // Otherwise App.CheckForChanges decides. When it returns false, the close is
                // cancelled and the window stays open.
                var response = App.CheckForChanges(true);
                if (!response)
                    e.Cancel = true;
                else
                {
                    //Set Current Page to Parent
                    App.SetCurrentPage(Enums.PageType.None, null, null);
                    // Clears the shared AS80 flag so the next dialog opened does not inherit it.
                    App.isAS80Record = false;
                }
            }
        }
        /// <summary>
        /// On Save button click event occurred.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // An empty string means every check passed. Any other text is the message shown to the
            // user.
            var validationResult = ValidateControls();
            if (validationResult.Equals(string.Empty))
            {
                // The chosen date is published globally before the save result is known, so it is
                // set even when the service then reports a duplicate or an error.
                GeneralDeclaration.CurrentSelectedMeasurementDate = dpDate.SelectedDate.Value;
                // The snapshot replaces asMeasurementUpdate, so from here on the field holds the
                // edited values and not the values first loaded.
                asMeasurementUpdate = GetValuesToSave();
                if (operationMode == OperationMode.Add)
                {
                    asMeasurementService = new ASMeasurementService();
                    asMeasurementUpdate.MeasurementMedicationRefToInsert = new List<MeasurementMedicationRef>();
                    // Medications picked in the child dialog before the measurement existed are
                    // sent with the insert, so both are stored together.
                    asMeasurementUpdate.MeasurementMedicationRefToInsert = memoryUpdatedMedications;
                    // Source is built from the PC prefix, the current release version, the
                    // patient's device id, the ASD table prefix and the last used identity counter
                    // for this patient and table. The counter is fetched fresh for each insert.
                    asMeasurementUpdate.Source = MilaBex.Core.GeneralMethods.GenerateSource((Enums.SoftwarePrefix.PC).ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, Enums.TablePrefix.ASD.ToString(), new CommonService().GetLastUsedIdentity(asMeasurementUpdate.PatientID, Enums.MedicationTableList.ASMeasurementDetails.ToString()).Counter);
                    // The service reports its outcome as a string, which the branches below
                    // compare against literal texts.
                    var response = asMeasurementService.InsertManualASMeasurement(asMeasurementUpdate);

                    HelperClass helper = new HelperClass();
                    // Reloads the medication reference data for all users, so the new links show
                    // up in other views.
                    helper.SelectMedicationForAllUsers(MilaBex.Core.Enums.MedicationDataType.MedicationRef);

                    // The comparisons are exact string matches, so any other response text counts
                    // as success.
                    if (response == "Duplicate record found.")
                        App.ShowWarningMsg(Application.Current.Resources["DuplicateMessage"].ToString());
                    else if (response == "Error occurred.")
                        App.ShowWarningMsg(Application.Current.Resources["WarningMessage"].ToString());
                    else
                    {
                        App.ShowOkMsg(Application.Current.Resources["AddMeasurementSuccess"].ToString());
                        this.isDataSaved = true;
                        // The dialog result is false even on success. The caller learns of the
                        // insert through OnInsert, and isDataSaved lets Closing skip the
                        // unsaved-changes prompt.
                        this.DialogResult = false;
                        this.OnInsert(null, null);
                    }
                }
                else if (operationMode == OperationMode.Edit)
                {
                    asMeasurementService = new ASMeasurementService();
                    // UpdatedSource is derived from the existing Source, which GetValuesToSave
                    // copied from the loaded record.
                    asMeasurementUpdate.UpdatedSource = MilaBex.Core.GeneralMethods.UpdateSource((Enums.SoftwarePrefix.PC).ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, asMeasurementUpdate.Source);
                    // The date-changed flag is passed along, so the service receives whether the
                    // measurement has moved to another day.
                    var response = asMeasurementService.UpdateManualASMeasurementDetails(asMeasurementUpdate, IsMeasurementDateChanged);

                    if (response == "Duplicate record found.")
                        App.ShowWarningMsg(Application.Current.Resources["DuplicateMessage"].ToString());
                    else if (response == "Error occurred.")
                        App.ShowWarningMsg(Application.Current.Resources["WarningMessage"].ToString());
                    else
                    {
                        App.ShowOkMsg(Application.Current.Resources["UpdateMeasurementSuccess"].ToString());
                        isDataSaved = true;
                        // Tells the detail view that the measurement has moved to another date and
                        // the view needs reloading.
                        if (IsMeasurementDateChanged)
                            App.isASDetailUpdated = true;

                        this.DialogResult = false;
                        this.OnUpdate(null, null);
                    }

                }
                else if (operationMode == OperationMode.MemoryEdit)
                {
                    List<ASMeasurementDetails> allMeasurements = new List<ASMeasurementDetails>();
                    // Flattens the detail lists of every device-read measurement into one list to
                    // search across all of them.
                    foreach (var item in GeneralDeclaration.ASMeasurementsFromDevice)
                        allMeasurements.AddRange(item.ASMeasurementDetails);

                    ASMeasurementDetails isTimeExists = new ASMeasurementDetails();
                    // Looks for another measurement, excluded by its own detail id, on the same
                    // date and at the same time of day. Both measurements must have a
                    // MeasurementTime, or Value throws.
                    isTimeExists = allMeasurements.Where(data => data.MeasurementDate.Date == asMeasurementUpdate.MeasurementDate.Date && data.MeasurementTime.Value.TimeOfDay == asMeasurementUpdate.MeasurementTime.Value.TimeOfDay && data.ASMeasurementDetailID != asMeasurementUpdate.ASMeasurementDetailID).FirstOrDefault();

                    ASMeasurementDetails isDateExists = new ASMeasurementDetails();
                    // Looks for any other measurement on the same date, whatever its time.
                    isDateExists = allMeasurements.Where(data => data.MeasurementDate.Date == asMeasurementUpdate.MeasurementDate.Date && data.ASMeasurementDetailID != asMeasurementUpdate.ASMeasurementDetailID).FirstOrDefault();

                    // A null result or a detail id of 0 counts as no match, so only a record with
                    // a real id blocks the change.
                    if (isTimeExists == null || isTimeExists.ASMeasurementDetailID == 0)
                    {
                        // The window closes and OnUpdate is raised only when no other device
                        // measurement shares the date. A same-time clash shows the duplicate
                        // warning instead.
                        if (isDateExists == null || isDateExists.ASMeasurementDetailID == 0)
                        {
                            isDataSaved = true;
                            this.DialogResult = false;
                            this.OnUpdate(null, null);
                        }
                    }
                    else
                        App.ShowWarningMsg(Application.Current.Resources["DuplicateMessage"].ToString());

                }
            }
            else
                App.ShowWarningMsg(validationResult);
        }

        /// <summary>
        /// On Cancel button click event occurred.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Medication links inserted through the child dialog are already stored, so the caller
            // is told to refresh even though the measurement itself is discarded.
            if (isMedicationUpdated)
                this.OnUpdate(null, null);

            this.DialogResult = false;
            App.isAS80Record = false;
        }

        /// <summary>
        /// On Measurement Date Selected in Date picker
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dpDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (dpDate.SelectedDate.HasValue)
            {
                // Only a warning: future dates are also blacked out in the calendar, and
                // ValidateControls rejects them on Save.
                if (dpDate.SelectedDate.Value.Date > DateTime.Now.Date)
                    App.ShowErrorMsgWithResult(Application.Current.Resources["DateWarning"].ToString());
            }
        }

        /// <summary>
        /// Prevents user from entering invalid characters in Date Picker
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dpDate_KeyDown(object sender, KeyEventArgs e)
        {
            // Filters keystrokes to characters allowed in a date, so typed text stays parseable by
            // the picker.
            GeneralValidations.ValidDateCharacters(sender, e);
        }

        /// <summary>
        /// On Medication HyperLink Click Event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lnkChooseMedicine_Click(object sender, RoutedEventArgs e)
        {
            var helperClass = new HelperClass();
            // Medication data is loaded for the measurement's patient first, when one is known, so
            // that the existence check below looks at that patient's list.
            if (asMeasurementUpdate != null && asMeasurementUpdate.PatientID > 0)
                helperClass.SelectMedicationAndMedicationRefByPatientId(asMeasurementUpdate.PatientID);

            var hasMedication = helperClass.CheckIfMedicationExistsForCurrentUser();
            if (hasMedication)
            {
                measurementMedicationRef = new chMeasurementMedicationRef();

                measurementMedicationRef.parentDeviceClass = Enums.DeviceClassName.ActivitySensor;
                // The child dialog's mode follows this one. Edit maps to Add with the stored
                // measurement id, so links are written against an existing record. Add maps to
                // MemoryEdit, because the measurement does not exist yet, and MemoryEdit maps to
                // DataTransfer.
                if (operationMode == OperationMode.Edit)
                {
                    measurementMedicationRef.selectedMedications = selectedMedication;
                    measurementMedicationRef.operationMode = MilaBex.Client.chMeasurementMedicationRef.OperationMode.Add;
                    measurementMedicationRef.measurementID = asMeasurementUpdate.ASMeasurementDetailID;
                }
                else if (operationMode == OperationMode.Add)
                {
                    measurementMedicationRef.selectedMedications = memoryUpdatedMedications;
                    measurementMedicationRef.operationMode = MilaBex.Client.chMeasurementMedicationRef.OperationMode.MemoryEdit;
                }

                else if (operationMode == OperationMode.MemoryEdit)
                {
                    measurementMedicationRef.selectedMedications = memoryUpdatedMedications;
                    measurementMedicationRef.operationMode = MilaBex.Client.chMeasurementMedicationRef.OperationMode.DataTransfer;
                }
                // All three handlers are attached to a new child instance on each click, and
                // ShowDialog blocks until the child closes.
                measurementMedicationRef.OnMemoryUpdate += new RoutedEventHandler(chAddEditASData_OnMemoryUpdate);
                measurementMedicationRef.OnDataTransferMemoryUpdate += new RoutedEventHandler(chAddEditASData_OnDataTransferMemoryUpdate);
                measurementMedicationRef.OnInsert += new RoutedEventHandler(chAddEditASData_OnInsert);
                measurementMedicationRef.ShowDialog();
            }
            else
                App.ShowWarningMsg(Application.Current.Resources["NoMedicationError"].ToString());

        }

        /// <summary>
        /// Control Memory Update Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chAddEditASData_OnMemoryUpdate(object sender, RoutedEventArgs e)
        {
            // Rebuilds the list from the child's result instead of adding to it, so removals in
            // the child are kept. Each copy is stamped with the currently selected patient id.
            memoryUpdatedMedications = new List<MeasurementMedicationRef>();
            foreach (var item in measurementMedicationRef.memoryUpdatedMeasurements)
            {
                MeasurementMedicationRef med = new MeasurementMedicationRef();
                med.MedicationId = item.MedicationId;
                med.Dose = item.Dose;
                med.DoseDisplayValueOnly = item.DoseDisplayValueOnly;
                med.DoseUnit = item.DoseUnit;
                med.HowOftenTaken = item.HowOftenTaken;
                med.PatientId = GeneralDeclaration.currentSelectedPatientId;
                med.MedicationName = item.MedicationName;

                memoryUpdatedMedications.Add(med);
            }
            UpdateMedications();
        }

        /// <summary>
        /// Update Data transfer grid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chAddEditASData_OnDataTransferMemoryUpdate(object sender, RoutedEventArgs e)
        {
            // Same rebuild as the memory update, reached from the child's data-transfer mode.
            memoryUpdatedMedications = new List<MeasurementMedicationRef>();
            foreach (var item in measurementMedicationRef.memoryUpdatedMeasurements)
            {
                MeasurementMedicationRef med = new MeasurementMedicationRef();
                med.MedicationId = item.MedicationId;
                med.Dose = item.Dose;
                med.DoseDisplayValueOnly = item.DoseDisplayValueOnly;
                med.DoseUnit = item.DoseUnit;
                med.HowOftenTaken = item.HowOftenTaken;
                med.PatientId = GeneralDeclaration.currentSelectedPatientId;
                med.MedicationName = item.MedicationName;

                memoryUpdatedMedications.Add(med);
            }
            UpdateMedications();
        }

        /// <summary>
        /// Add memory medications
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chAddEditASData_OnInsert(object sender, RoutedEventArgs e)
        {
            // Links are already stored at this point, so only the flag for Cancel and the
            // displayed medication text change.
            isMedicationUpdated = true;
            UpdateMedications();
        }

        /// <summary>
        /// Prevent Key Down
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtNormalDuration_KeyDown(object sender, KeyEventArgs e)
        {
            // Restricts keystrokes to digits.
            GeneralValidations.ValidNumbers(sender, e);
        }

        /// <summary>
        /// Prevent PreveiwText Input
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtNormalDuration_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled drops the typed text, so only characters accepted by
            // AreAllValidChars reach the control. This also covers pasted or composed input that
            // KeyDown does not see.
            e.Handled = !GeneralValidations.AreAllValidChars(e.Text);
        }

        #endregion "Events"

        #region "Methods"

        /// <summary>
        /// Confirm if user wants to discard changes
        /// </summary>
        /// <returns></returns>
        public bool AskUserToDiscardChange()
        {
            // Every mode other than Add, MemoryEdit included, is compared as an edit.
            var opationMode = operationMode == OperationMode.Add ? "Add" : "Edit";
            // Compares the loaded measurement with a fresh snapshot of the controls.
            // GetValuesToSave may also set IsMeasurementDateChanged as a side effect.
            var isEditted = HelperMethods.CheckIfASMeasurementChanged(asMeasurementUpdate, GetValuesToSave(), opationMode);

            if (isEditted)
            {
                var messageToDisplay = Application.Current.Resources["PageChangesDiscardMeasurements"].ToString();
                var title = operationMode == OperationMode.Add ? Application.Current.Resources["GlucoseAddEdit_TT_AddMeasurement"].ToString() : Application.Current.Resources["GlucoseAddEdit_TT_UpdateMeasurement"].ToString();
                // The resource text carries [val] and [val1] placeholders. The first is removed
                // and the second becomes a line break.
                messageToDisplay = messageToDisplay.Replace("[val]", string.Empty);
                messageToDisplay = messageToDisplay.Replace("[val1]", "\n");
                var msgResult = App.ShowYesNoMsg(messageToDisplay, string.Empty);
                // Returns false only when the user answers No. With no changes, or with Yes, the
                // caller may discard the changes.
                if (msgResult == false)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Sets Default Values of all Controls. 
        /// </summary>
        void SetControlValues()
        {
            //Set black out dates to be the future dates.
            dpDate.BlackoutDates.Add(new System.Windows.Controls.CalendarDateRange(DateTime.Today.Date.AddDays(1), DateTime.MaxValue.Date));
            // Add starts with the manual-entry label and image visible and the graph option
            // checked. Every other mode loads the values from asMeasurementUpdate.
            if (operationMode == OperationMode.Add)
            {
                Title = Application.Current.Resources["ASAddEdit_TT_AddMeasurement"].ToString();
                txtblkManuallyAdded.Text = Application.Current.Resources["ASAddEdit_TB_ManuallyAdded"].ToString();
                txtblkManuallyAdded.Visibility = Visibility.Visible;
                imgManuallyAdded.Visibility = Visibility.Visible;
                chkIncludeInGragh.IsChecked = true;
            }
            else
            {
                Title = Application.Current.Resources["ASAddEdit_TT_UpdateMeasurement"].ToString();
                txtblkManuallyAdded.Text = Application.Current.Resources["ASAddEdit_TB_ManuallyUpdated"].ToString();
                dpDate.SelectedDate = asMeasurementUpdate.MeasurementDate;
                chkIncludeInGragh.IsChecked = asMeasurementUpdate.IsChecked;
                // Durations are stored as seconds and shown as time spans. For example, 5400
                // seconds becomes 01:30:00. NormalDuration and IntensiveDuration must have values,
                // or Value throws.
                TimeSpan time = new TimeSpan(0, 0, asMeasurementUpdate.NormalDuration.Value);
                txtNormalDuration.SelectedTime = time;

                TimeSpan Interval = new TimeSpan(0, 0, asMeasurementUpdate.IntensiveDuration.Value);
                txtIntensiveDuration.SelectedTime = Interval;
                // A stored step count of 0 is shown as an empty box, so that field counts as not
                // entered in ValidateControls.
                txtNormalStep.Text = HelperMethods.ConvertToString(asMeasurementUpdate.StepWalked) == "0" ? string.Empty : HelperMethods.ConvertToString(asMeasurementUpdate.StepWalked);
                txtIntensiveStep.Text = HelperMethods.ConvertToString(asMeasurementUpdate.StepRun) == "0" ? string.Empty : HelperMethods.ConvertToString(asMeasurementUpdate.StepRun);

                txtComment.Text = asMeasurementUpdate.Comment;
                // Overrides the IsChecked value set a few lines above, so IncludeInGraph decides
                // the checkbox.
                chkIncludeInGragh.IsChecked = asMeasurementUpdate.IncludeInGraph;

                // Only the time of day is kept from the stored time.
                txtTime.SelectedTime = Convert.ToDateTime(asMeasurementUpdate.Time).TimeOfDay;

                // Device-recorded measurements keep their step and duration fields read-only. The
                // manual-update marker is shown only when the record was already changed by hand.
                if (!asMeasurementUpdate.IsAddedManually)
                {
                    EnableDisableControls(false);
                    txtblkManuallyAdded.Text = Application.Current.Resources["ASAddEdit_TB_ManuallyUpdated"].ToString();
                    if (asMeasurementUpdate.IsUpdatedManually)
                    {
                        txtblkManuallyAdded.Visibility = Visibility.Visible;
                        imgManuallyAdded.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        txtblkManuallyAdded.Visibility = Visibility.Collapsed;
                        imgManuallyAdded.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    EnableDisableControls(true);
                    txtblkManuallyAdded.Text = Application.Current.Resources["ASAddEdit_TB_ManuallyAdded"].ToString();
                    txtblkManuallyAdded.Visibility = Visibility.Visible;
                    imgManuallyAdded.Visibility = Visibility.Visible;
                }
                // Fills the medication text with the links stored for this measurement.
                UpdateMedications();
            }

        }

        /// <summary>
        /// to Show or Hide Controls on User Level such as Photos, Medication etc...
        /// </summary>
        void ShowHideControlsOnUserLevel()
        {
            // This comparison ignores case. Advanced users get the comment label meant for them
            // and the medication link, and other users get neither.
            if (GeneralDeclaration.currentPatientDetails.UserLevel.Equals(Enums.UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                txtblkComment.Text = Application.Current.Resources["ASAddEdit_DG_Comment"].ToString();
                stkMedicationLink.Visibility = Visibility.Visible;
            }
            else
            {
                txtblkComment.Text = Application.Current.Resources["ASAddEdit_DG_CommentBasic"].ToString();
                stkMedicationLink.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Update the comma separated medication and memory update medications
        /// </summary>
        void UpdateMedications()
        {
            // Medication text is built only for Advanced users, and this comparison is
            // case-sensitive.
            if (GeneralDeclaration.currentPatientDetails.UserLevel.Equals(Enums.UserLevel.Advanced.ToString()))
            {
                if (operationMode == OperationMode.Edit)
                {
                    // In Edit mode the links stored for this detail id are read from the current
                    // user's global list and copied into new objects.
                    selectedMedication = GeneralDeclaration.measurementMedicationRefForCurrentUser.Where(med => med.ASMeasurementDetailId == asMeasurementUpdate.ASMeasurementDetailID).Select(med => new MeasurementMedicationRef { MedicationId = med.MedicationId, MedicationName = med.MedicationName, Dose = med.Dose, DoseUnit = med.DoseUnit, HowOftenTaken = med.HowOftenTaken, DoseDisplayValueOnly = med.DoseDisplayValueOnly }).ToList();
                }
                else
                {
                    if (memoryUpdatedMedications != null)
                    {
                        // In the other modes the pending in-memory list is copied instead. The
                        // copies leave DoseUnit unset.
                        selectedMedication = memoryUpdatedMedications.Select(m => new MeasurementMedicationRef { MedicationId = m.MedicationId, MedicationName = m.MedicationName, Dose = m.Dose, HowOftenTaken = m.HowOftenTaken, DoseDisplayValueOnly = m.DoseDisplayValueOnly }).ToList();
                    }
                }
                string medicationToDisplay = string.Empty;
                foreach (var item in selectedMedication)
                {
                    // Joins the names with "; ". For example, names A and B give "A; B", and an
                    // empty list leaves the box empty.
                    if (!string.IsNullOrEmpty(medicationToDisplay)) //If not empty, add the separator.
                        medicationToDisplay += "; "; //This is not been translated
                    medicationToDisplay += item.MedicationName;
                }

                txtMedicine.Text = medicationToDisplay;
            }
        }

        /// <summary>
        /// Enable or Disable controls
        /// </summary>
        /// <param name="doDisable"></param>
        void EnableDisableControls(bool doDisable = true)
        {
            // The argument is assigned to IsEnabled directly, so true enables the fields and false
            // makes them read-only.
            txtNormalStep.IsEnabled = doDisable;
            txtNormalDuration.IsEnabled = doDisable;
            txtIntensiveStep.IsEnabled = doDisable;
            txtIntensiveDuration.IsEnabled = doDisable;
        }
        /// <summary>
        ///  Validate Controls and Raise Events
        /// </summary>
        /// <returns></returns>
        string ValidateControls()
        {
            validationMessage = string.Empty;

            string inputValidationMesaage = string.Empty;
            // Each missing required field adds its label on a new line. They are gathered first so
            // that all of them appear in a single message.
            if (!dpDate.SelectedDate.HasValue || dpDate.Text.Trim().Equals(string.Empty))
                validationMessage += "\n" + txtblkDate.Text;
            if ((txtTime.SelectedTime.ToString().Trim().Equals(string.Empty)))
                validationMessage += "\n" + txtblkTime.Text;
            // Fails only when all four measures are empty or zero. For example, a duration of 0
            // seconds together with empty step boxes fails, while any one step count of 1 or more
            // passes.
            if ((Convert.ToInt32(txtNormalDuration.SelectedTime.TotalSeconds) < 1) 
                && (Convert.ToInt32(txtIntensiveDuration.SelectedTime.TotalSeconds) < 1)
                && (txtNormalStep.Text.Trim().Equals(String.Empty) || (Convert.ToInt32(txtNormalStep.Text.Trim()) < 1))
                && (txtIntensiveStep.Text.Trim().Equals(String.Empty) || (Convert.ToInt32(txtIntensiveStep.Text.Trim()) < 1)))
            {
                inputValidationMesaage = inputValidationMesaage
                               + "\n" + Application.Current.Resources["ASInputValidation"]
                               + "\n" + txtblkNormalDuration.Text
                               + "\n" + txtblkIntensiveDuration.Text
                               + "\n" + txtblkNormalStep.Text
                               + "\n" + txtblkIntensiveStep.Text;
            }

            // Missing fields come first under the FieldsRequired header, with the empty-input note
            // after them. Range checks run only when both of these messages are empty.
            if (!string.IsNullOrEmpty(validationMessage))
            {
                validationMessage = Application.Current.Resources["FieldsRequired"] + validationMessage + inputValidationMesaage;
                return validationMessage;
            }
            else if (!string.IsNullOrEmpty(inputValidationMesaage))
            {
                validationMessage = inputValidationMesaage;
                return validationMessage;
            }
            else
            {
                string rangeValidationMessage = string.Empty;

                //Validate measurement date
                if (dpDate.SelectedDate.HasValue)
                {
                    if (dpDate.SelectedDate.Value.Date > DateTime.Now.Date)
                        rangeValidationMessage = Application.Current.Resources["DateWarning"] + "\n";
                }

                //validate NormalStep, NormalDuration, IntensiveStep , Intensive Duration

                string in_NormalDuration = txtNormalDuration.SelectedTime.TotalSeconds.ToString();
                string in_IntensiveDuration = txtIntensiveDuration.SelectedTime.TotalSeconds.ToString();
                // TotalSeconds of a zero span formats as "0", which is turned into empty so the
                // range checks below treat an empty picker as not entered.
                if (in_NormalDuration.Equals("0"))
                    in_NormalDuration = string.Empty;
                if (in_IntensiveDuration.Equals("0"))
                    in_IntensiveDuration = string.Empty;

                // Normal steps must lie between 1 and 99999 when entered.
                if (txtNormalStep.Text.Trim() != string.Empty && (Convert.ToInt32(txtNormalStep.Text.Trim()) < 1 || Convert.ToInt32(txtNormalStep.Text.Trim()) > 99999))
                {
                    rangeValidationMessage = rangeValidationMessage
                                        + "\n" + txtblkNormalStep.Text + " (" + Application.Current.Resources["ASAddEdit_Range_NormalSteps"] + ")";
                }

                // The two durations together may not exceed 360 minutes, that is six hours, when
                // both are entered. For example, 200 plus 170 minutes makes 370 and fails.
                // Convert.ToInt32 rounds each total before they are added.
                if ((Convert.ToInt32(txtNormalDuration.SelectedTime.TotalMinutes) + Convert.ToInt32(txtIntensiveDuration.SelectedTime.TotalMinutes)) > 360)
                {
                    if (in_NormalDuration != string.Empty && in_IntensiveDuration != string.Empty)
                    {
                        rangeValidationMessage = rangeValidationMessage + "\n" + Application.Current.Resources["ASAddEdit_Range_TotalDuration"];
                    }
                }

                if(!App.isAS80Record)
                {
                    // For records other than AS80, each entered duration must lie between 1 and
                    // 21600 seconds, which is six hours, and intensive steps between 1 and 99999.
                    if (in_IntensiveDuration != string.Empty && ((Convert.ToInt32(in_IntensiveDuration) < 1) || (Convert.ToInt32(in_IntensiveDuration) > 21600)))
                    {
                        rangeValidationMessage = rangeValidationMessage
                                            + "\n" + txtblkIntensiveDuration.Text + " (" + Application.Current.Resources["ASAddEdit_Range_IntensiveDuration"] + ")";
                    }
                    if (txtIntensiveStep.Text.Trim() != string.Empty && (Convert.ToInt32(txtIntensiveStep.Text.Trim()) < 1 || Convert.ToInt32(txtIntensiveStep.Text.Trim()) > 99999))
                    {
                        rangeValidationMessage = rangeValidationMessage
                                            + "\n" + txtblkIntensiveStep.Text + " (" + Application.Current.Resources["ASAddEdit_Range_IntensiveSteps"] + ")";
                    }
                    if (in_NormalDuration != string.Empty && ((Convert.ToInt32(in_NormalDuration) < 1)||(Convert.ToInt32(in_NormalDuration) > 21600)))
                    {
                        rangeValidationMessage = rangeValidationMessage
                                            + "\n" + txtblkNormalDuration.Text + " (" + Application.Current.Resources["ASAddEdit_Range_NormalDuration"] + ")";
                    }
                }
                else
                {
                    // AS80 records only have the normal fields. This repeats the empty-input check
                    // on normal duration and steps alone, and appends to a message that is not
                    // returned after this point.
                    if((Convert.ToInt32(txtNormalDuration.SelectedTime.TotalSeconds) < 1) && (txtNormalStep.Text.Trim().Equals(String.Empty) || (Convert.ToInt32(txtNormalStep.Text.Trim()) < 1)))
                    {
                        inputValidationMesaage = inputValidationMesaage
                            + "\n" + Application.Current.Resources["ASInputValidation"]
                            + "\n" + txtblkNormalDuration.Text
                            + "\n" + txtblkIntensiveDuration.Text
                            + "\n" + txtblkNormalStep.Text
                            + "\n" + txtblkIntensiveStep.Text;
                    }
                    // AS80 records allow a normal duration of up to 86400 seconds, which is 24
                    // hours.
                    if (in_NormalDuration != string.Empty && ((Convert.ToInt32(in_NormalDuration) < 1)||(Convert.ToInt32(in_NormalDuration) > 86400)))
                    {
                        rangeValidationMessage = rangeValidationMessage
                                            + "\n" + txtblkNormalDuration.Text + " (" + Application.Current.Resources["ASAddEdit_Range_NormalDuration"] + ")";
                    }
                }
                // Range problems are prefixed with the ValidValue header. An empty result means
                // Save may proceed.
                if (!string.IsNullOrEmpty(rangeValidationMessage))
                    rangeValidationMessage = Application.Current.Resources["ValidValue"].ToString() + "\n" + rangeValidationMessage;

                // Clears the shared AS80 flag once the range checks have run, so later code sees
                // false until the flag is set again.
                App.isAS80Record = false;

                return rangeValidationMessage;
            }


        }

        /// <summary>
        /// to Create Measurement object to pass on to save
        /// </summary>
        /// <returns></returns>
        ASMeasurementDetails GetValuesToSave()
        {
            ASMeasurementDetails asMeasurementDetail = new ASMeasurementDetails();
            // Ids are copied here only in the detail view. The non-Add branch below copies them
            // again in every case.
            if (App.isASDetailView && asMeasurementUpdate != null)
            {
                asMeasurementDetail.ASMeasurementId = asMeasurementUpdate.ASMeasurementId;
                asMeasurementDetail.ASMeasurementDetailID = asMeasurementUpdate.ASMeasurementDetailID;
            }

            // Convert.ToDateTime turns a null picker value into DateTime.MinValue. Save only gets
            // here after validation has required a date.
            asMeasurementDetail.MeasurementDate = Convert.ToDateTime(dpDate.SelectedDate);

            // Adding the picker time to DateTime's default date, 0001-01-01, gives a value that
            // carries only the time of day.
            asMeasurementDetail.MeasurementTime = (new DateTime().Date).Add(txtTime.SelectedTime);
            asMeasurementDetail.IntensiveDuration = HelperMethods.ConvertToInt(txtIntensiveDuration.SelectedTime.TotalSeconds);
            asMeasurementDetail.NormalDuration = HelperMethods.ConvertToInt(txtNormalDuration.SelectedTime.TotalSeconds);
            asMeasurementDetail.StepWalked = HelperMethods.ConvertToInt(txtNormalStep.Text);
            asMeasurementDetail.StepRun = HelperMethods.ConvertToInt(txtIntensiveStep.Text);
            asMeasurementDetail.Comment = txtComment.Text.Trim();
            asMeasurementDetail.PatientID = GeneralDeclaration.currentSelectedPatientId;
            asMeasurementDetail.IncludeInGraph = (bool)chkIncludeInGragh.IsChecked;

            if (operationMode == OperationMode.Add)
            {
                asMeasurementDetail.IsAddedManually = true;
                // New records start at revision 1, and each edit below stores the loaded revision
                // plus one.
                asMeasurementDetail.RevisionCount = 1;
            }
            else
            {
                asMeasurementDetail.RevisionCount = asMeasurementUpdate.RevisionCount + 1;
                asMeasurementDetail.Source = asMeasurementUpdate.Source;
                asMeasurementDetail.IsAddedManually = asMeasurementUpdate.IsAddedManually;
                asMeasurementDetail.ASMeasurementDetailID = asMeasurementUpdate.ASMeasurementDetailID;
                asMeasurementDetail.ASMeasurementId = asMeasurementUpdate.ASMeasurementId;
                if (!asMeasurementUpdate.IsAddedManually)
                {
                    // A device record that was already changed by hand stays marked as changed by
                    // hand.
                    if (asMeasurementUpdate.IsUpdatedManually)
                        asMeasurementDetail.IsUpdatedManually = true;
                    else
                    {
                        // Seconds are dropped from the stored time so it can be compared with the
                        // picker time. For example, 14:37:52 gives "14:37:" and then "14:37:00".
                        string measurementTime = asMeasurementUpdate.MeasurementTime.Value.TimeOfDay.ToString().Substring(0, 6);
                        string oldTime = measurementTime + "00";
                        string newTime = (new DateTime().Date).Add(txtTime.SelectedTime).TimeOfDay.ToString();
                        // The record is marked as changed by hand only when the date or the time
                        // differs from what the device recorded.
                        if ((asMeasurementUpdate.MeasurementDate != Convert.ToDateTime(dpDate.SelectedDate) || oldTime != newTime) && !asMeasurementUpdate.IsAddedManually)
                            asMeasurementDetail.IsUpdatedManually = true;
                        else
                            asMeasurementDetail.IsUpdatedManually = false;
                    }
                }
                else
                    asMeasurementDetail.IsUpdatedManually = false;

                // Sets the field that Save passes to the update service. Because
                // AskUserToDiscardChange also calls this method, the flag can be set there as
                // well.
                if (asMeasurementDetail.MeasurementDate != asMeasurementUpdate.MeasurementDate)
                    IsMeasurementDateChanged = true;

                // The device id is carried over only when the loaded record has one.
                if (asMeasurementUpdate.DeviceId != null)
                    asMeasurementDetail.DeviceId = asMeasurementUpdate.DeviceId;

            }

            return asMeasurementDetail;
        }
        #endregion "Methods"
    }
}
