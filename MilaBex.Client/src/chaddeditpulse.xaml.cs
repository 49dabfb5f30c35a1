/*
 * Lets the user add or edit one pulse reading, either an activity pulse (minimum, maximum and
 * average over a start and end time) or a resting heart rate taken at a start time. On load,
 * AssignValues copies the caller-supplied `measure` into the controls, and EnableDisableControl
 * picks the mode. The chosen mode is carried only by which of btnActivityPulse and btnRHR is
 * disabled, and validation and saving both read it from there. On save, ValidateAllControls builds
 * an error text, and GetValuesFromUserControl builds a new reading from the controls and
 * `measure`. That reading is then either handed back through OnMemoryUpdate or written through
 * PulseService, after which OnUpdate is raised. Medication choices arrive through
 * chMeasurementMedicationRef events into memoryUpdatedMedications and selectedMedication. The
 * duration fields durhh and durmm are shared between the time handlers and saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MilaBex.Core;
using MilaBex.Core.Entity;
using MilaBex.Service;
using MilaBex.Client.HelperClasses;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using System.Data;
using System.Windows.Markup;
using static MilaBex.Core.Enums;
using System.Windows.Input;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for chAddEditPulse.xaml
    /// </summary>
    public partial class chAddEditPulse : Window
    {
        /// <summary>
        /// Reading supplied by the caller. Its IsAddMode decides between insert and update, its
        /// values fill the controls on load, and it supplies IDs, Source, Revision and DeviceId
        /// when the new reading is built.
        /// </summary>
        public PulseMeasurements measure = new PulseMeasurements();
        /// <summary>
        /// Reading built from the controls when saving. OnMemoryUpdate subscribers can read the
        /// result here, and DurationChangeForRHR takes its start and end times from it.
        /// </summary>
        public PulseMeasurements measurement = new PulseMeasurements();
        /// <summary>
        /// Used both for the hour/minute to minutes conversion and for the insert and update calls.
        /// A fresh instance replaces it before each database save.
        /// </summary>
        private PulseService measurementService = new PulseService();
        public event RoutedEventHandler OnUpdate;        //Event should be raised if data is updated
        /// <summary>
        /// Raised instead of a database write when operationMode is "MemoryUpdate". The saved
        /// values are left in `measurement`.
        /// </summary>
        public event RoutedEventHandler OnMemoryUpdate;
        /// <summary>
        /// Mirrors the stress slider value. In the code shown it is only copied to the value label.
        /// </summary>
        double stressLevel = 0;
        /// <summary>
        /// "MemoryUpdate" keeps a save in memory; any other value writes to the database.
        /// btnSave_Click, AssignValues and GetValuesFromUserControl compare it ignoring case.
        /// lnkChooseMedicine_Click and UpdateMedicineNames compare it exactly, so callers should
        /// pass exactly "MemoryUpdate".
        /// </summary>
        public string operationMode = string.Empty;
        /// <summary>
        /// Set just before a successful save closes the window, so the Closing handler skips the
        /// discard check.
        /// </summary>
        public bool isDataSaved = false;
        /// <summary>
        /// Rebuilt from empty on every ValidateAllControls call. btnSave_Click works with a local
        /// of the same name that holds the returned text.
        /// </summary>
        string validationMessage = string.Empty;

        /// <summary>
        /// Medications shown in txtMedicine, rebuilt by UpdateMedicineNames. It is also handed to
        /// the medication dialog when an existing saved reading is edited.
        /// </summary>
        List<MeasurementMedicationRef> selectedMedication = new List<MeasurementMedicationRef>();


        /// <summary>
        /// Initilaize all componentns in this page
        /// </summary>
        public chAddEditPulse()
        {
            // If assigning the main window as owner throws, the exception is swallowed and the
            // window opens without an owner.
            try
            {
                this.Owner = Application.Current.MainWindow;
            }
            catch (Exception)
            { }
            this.InitializeComponent();
            // These handlers are attached after InitializeComponent because they use the named
            // controls it creates.
            this.Loaded += new RoutedEventHandler(chEditAnalysis_Loaded);
            this.Closing += new CancelEventHandler(chPulseEditData_Closing);
            // Each of the four numeric boxes drops typed text when AreAllValidChars rejects any of
            // its characters, before the text reaches the box.
            txtMin.PreviewTextInput += new TextCompositionEventHandler(txtMin_PreviewTextInput);
            txtMax.PreviewTextInput += new TextCompositionEventHandler(txtMax_PreviewTextInput);
            txtAverage.PreviewTextInput += new TextCompositionEventHandler(txtAverage_PreviewTextInput);
            txtRHR.PreviewTextInput += new TextCompositionEventHandler(txtRHR_PreviewTextInput);
        }

        #region "General methods"

        /// <summary>
        /// In Page loaded event assign value to control
        /// </summary>
        private void chEditAnalysis_Loaded(object sender, RoutedEventArgs e)
        {
            // Stores this window in App.chAddEditPulse, which is then passed to App.SetCurrentPage
            // as the current child page.
            if (sender != null) App.chAddEditPulse = sender as chAddEditPulse;
            // Both time pickers follow the user's 12/24-hour setting.
            txtStartTime.Is24Hours = GeneralDeclaration.settings.Is24Hours;
            txtEndTime.Is24Hours = GeneralDeclaration.settings.Is24Hours;
            //DPDate 
            dpDate.BlackoutDates.Add(new System.Windows.Controls.CalendarDateRange(
                                                DateTime.Now.Date.AddDays(1),
                                                DateTime.MaxValue));

            App.SetCurrentPage(PageType.ChildWindow, null, App.chAddEditPulse);//set current page to add or edit page
            // Fills the controls from `measure` first. EnableDisableControl afterwards only
            // switches layout and the mode buttons.
            AssignValues();

            // Read after AssignValues so the field starts from the slider's current value.
            stressLevel = sldStressLevel.Value;
            btnSave.Focus();
            // Must run on load because validation and saving decide the mode from which button is
            // disabled.
            EnableDisableControl();
        }

        private void chPulseEditData_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // After a successful save the window closes straight away, with no change check.
            if (isDataSaved)
            {
                //To close this page and go to previous page
                App.SetCurrentPage(PageType.None, null, null);
            }
            else
            {
                // When CheckForChanges(true) returns false the close is cancelled below; otherwise
                // the page state is reset and the window closes.
                bool isConfirmToCancel = App.CheckForChanges(true);
                if (!isConfirmToCancel)
                {
                    // set default value to textbox because if min avg max has no value in that case it count 0 by default        
                    if (txtMin.Text == "0")
                        txtMin.Text = "";

                    if (txtMax.Text == "0")
                        txtMax.Text = "";

                    if (txtAverage.Text == "0")
                        txtAverage.Text = "";

                    if (txtRHR.Text == "0")
                        txtRHR.Text = "";

                    // Without Cancel the window would close and discard the edits. The
                    // zero-blanking above leaves empty boxes rather than "0" when the user
                    // returns.
                    e.Cancel = true; //Do not close this page and there are changes                
                }
                else
                    App.SetCurrentPage(PageType.None, null, null); //To close this page and go to previous page
            }
        }

        /// <summary>
        /// Save/Update : Call insert/Update Procedure to save data in data base
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // A non-empty message means at least one rule failed. The message is shown and nothing
            // is saved.
            string validationMessage = ValidateAllControls();
            if (String.IsNullOrEmpty(validationMessage))
            {
                // The reading is rebuilt from the controls on every save attempt, so no values
                // from an earlier attempt remain.
                measurement = new PulseMeasurements();
                measurement = GetValuesFromUserControl();

                // A disabled btnRHR means resting heart rate mode. The end time is forced to two
                // minutes after the start, and the duration is recomputed from that pair. For
                // example, start 07:30 gives end 07:32, a span of 00:02:00, durhh 0 and durmm 2. A
                // start after 23:58 wraps the time of day past midnight, so the difference turns
                // negative and both parts become 0.
                if (btnRHR.IsEnabled == false)
                {
                    measurement.EndTime = measurement.StartTime.AddMinutes(2);
                    DurationChangeForRHR();
                    measurement.Duration = HelperMethods.ConvertToInt(measurementService.convertHourMinuteToMinutes(durhh, durmm));
                }

                // In memory update mode nothing is written to the database. The caller receives
                // the reading through OnMemoryUpdate.
                if (operationMode.Equals("MemoryUpdate", StringComparison.OrdinalIgnoreCase))
                {
                    // Set before DialogResult, because assigning DialogResult closes the window
                    // and fires Closing, which checks this flag.
                    isDataSaved = true;
                    DialogResult = true;
                    if (OnMemoryUpdate != null)
                    {
                        OnMemoryUpdate(null, null);
                    }
                }
                else
                {
                    // A fresh service instance is used for each insert or update.
                    measurementService = new PulseService();
                    if (measure.IsAddMode)
                    {
                        // The new Source combines the PC prefix, the release version, the
                        // patient's device id, the PUM table prefix and the last used identity
                        // counter for this patient's pulse table.
                        measurement.Source = GeneralMethods.GenerateSource(Convert.ToString(SoftwarePrefix.PC), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, Convert.ToString(TablePrefix.PUM), new CommonService().GetLastUsedIdentity(measurement.PatientId, Convert.ToString(MedicationTableList.PulseMeasurements)).Counter);
                        // The result is a status string. The two fixed texts below mean duplicate
                        // and failure; any other value counts as success.
                        var result = measurementService.InsertPulseManual(measurement,true);
                        switch (result)
                        {
                            case "Duplicate record found.":
                                App.ShowWarningMsg(Application.Current.Resources["PODuplicateMessage"].ToString());
                                break;
                            case "Error occurred.":
                                App.ShowWarningMsg(Application.Current.Resources["WarningMessage"].ToString());
                                break;
                            default:
                                App.ShowOkMsg(Application.Current.Resources["AddPOMeasurementSuccess"].ToString());
                                // Set before DialogResult so the Closing handler closes without
                                // asking. DialogResult false still closes the window.
                                isDataSaved = true;
                                DialogResult = false;
                                // Lets the caller reload its data after the insert.
                                OnUpdate(null, null);
                                break;
                        }
                    }
                    else
                    {
                        // UpdatedSource is derived from the reading's existing Source, which
                        // GetValuesFromUserControl copies from `measure`.
                        measurement.UpdatedSource = GeneralMethods.UpdateSource(Convert.ToString(SoftwarePrefix.PC), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, measurement.Source);
                        // Same status-string rules as the insert branch.
                        var result = measurementService.UpdatePUMeasurementsManual(measurement);
                        if (result == "Duplicate record found.")
                            App.ShowWarningMsg(Application.Current.Resources["PODuplicateMessage"].ToString());
                        else if (result == "Error occurred.")
                            App.ShowWarningMsg(Application.Current.Resources["WarningMessage"].ToString());
                        else
                        {
                            App.ShowOkMsg(Application.Current.Resources["UpdatePOMeasurementSuccess"].ToString());
                            // Same ordering as the insert branch: mark as saved before closing,
                            // then notify the caller.
                            isDataSaved = true;
                            DialogResult = false;
                            OnUpdate(null, null);
                        }
                    }
                }
            }
            else
                App.ShowWarningMsg(validationMessage);
        }

        /// <summary>
        /// Close the Current Page
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // If medications were inserted through the medication dialog, the caller is told
                // to refresh even though the reading itself was not saved.
                if (isMedicationUpdated)
                    OnUpdate(null, null);

                // Closing the window this way still goes through the Closing handler, which may
                // cancel the close if unsaved changes are found.
                DialogResult = false;

            }
            catch (Exception ex)
            {
                // Any exception here goes to the shared error handler instead of escaping the
                // click.
                GeneralMethods.HandleError(ex);
            }
        }

        #endregion

        #region "Events"

        /// <summary>
        /// This handler and the two below each copy the slider value into stressLevel and its
        /// label, so the label follows whichever slider event fires.
        /// </summary>
        private void sldStressLevel_SelectionChanged(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            stressLevel = sldStressLevel.Value;
            txtblkStressLevelValue.Text = Convert.ToString(stressLevel);
        }

        private void sldStressLevel_DragCompleted(object sender, Telerik.Windows.Controls.RadDragCompletedEventArgs e)
        {
            stressLevel = sldStressLevel.Value;
            txtblkStressLevelValue.Text = Convert.ToString(stressLevel);
        }

        private void sldStressLevel_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            stressLevel = sldStressLevel.Value;
            txtblkStressLevelValue.Text = Convert.ToString(stressLevel);
        }

        /// <summary>
        /// Restricts keystrokes in the date box to those ValidDateCharacters accepts.
        /// </summary>
        private void dpDate_KeyDown(object sender, KeyEventArgs e)
        {
            GeneralValidations.ValidDateCharacters(sender, e);
        }

        /// <summary>
        /// A cleared date returns early. A future date only shows a warning; the selection stays,
        /// and ValidateAllControls rejects it on save.
        /// </summary>
        private void dpDate_SelectedDateChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (!dpDate.SelectedDate.HasValue)
                return;
            if (dpDate.SelectedDate.Value.Date > DateTime.Now.Date)
                App.ShowErrorMsgWithResult(Application.Current.Resources["DateWarning"].ToString());
        }

        /// <summary>
        /// Each numeric box filters key presses through ValidNumbers, in addition to the
        /// PreviewTextInput filter.
        /// </summary>
        private void txtMin_KeyDown(object sender, KeyEventArgs e)
        {
            GeneralValidations.ValidNumbers(sender, e);
        }

        private void txtMax_KeyDown(object sender, KeyEventArgs e)
        {
            GeneralValidations.ValidNumbers(sender, e);
        }

        private void txtAverage_KeyDown(object sender, KeyEventArgs e)
        {
            GeneralValidations.ValidNumbers(sender, e);
        }

        private void txtRHR_KeyDown(object sender, KeyEventArgs e)
        {
            GeneralValidations.ValidNumbers(sender, e);
        }

        #endregion

        #region "User Defined Methods"

        /// <summary>
        /// Setting Handled to true discards the composed text, so a paste or typed character
        /// containing any rejected character is dropped whole.
        /// </summary>
        private void txtAverage_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !GeneralValidations.AreAllValidChars(e.Text);
        }

        private void txtRHR_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !GeneralValidations.AreAllValidChars(e.Text);
        }

        private void txtMax_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !GeneralValidations.AreAllValidChars(e.Text);
        }

        private void txtMin_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !GeneralValidations.AreAllValidChars(e.Text);
        }

        /// <summary>
        /// Becomes true once the medication dialog reports an insert. btnCancel_Click reads it.
        /// </summary>
        public bool isMedicationUpdated = false;
        /// <summary>
        /// Raised by the medication dialog after it inserts medication links; the shown names are
        /// then refreshed.
        /// </summary>
        private void chPAEditData_OnInsert(object sender, RoutedEventArgs e)
        {
            isMedicationUpdated = true;
            UpdateMedicineNames();
        }

        /// <summary>
        /// Medications chosen while the reading is not yet saved. They travel into the built
        /// reading as MeasurementMedicationRefToInsert and back into the dialog when it is
        /// reopened.
        /// </summary>
        public List<MeasurementMedicationRef> memoryUpdatedMedications = new List<MeasurementMedicationRef>();
        /// <summary>
        /// Copies each entry from the open dialog's memoryUpdatedMeasurements into a new object
        /// stamped with the current patient. It fills a new list, so no list or item is shared with
        /// the dialog.
        /// </summary>
        private void chPAEditData_OnMemoryUpdate(object sender, RoutedEventArgs e)
        {
            memoryUpdatedMedications = new List<MeasurementMedicationRef>();
            foreach (var item in measurementMedicationRef.memoryUpdatedMeasurements)
            {
                MeasurementMedicationRef measurementMedicationRef = new MeasurementMedicationRef();
                measurementMedicationRef.MedicationId = item.MedicationId;
                measurementMedicationRef.DoseDisplayValueOnly = item.DoseDisplayValueOnly;
                measurementMedicationRef.Dose = item.Dose;
                measurementMedicationRef.DoseUnit = item.DoseUnit;
                measurementMedicationRef.HowOftenTaken = item.HowOftenTaken;
                measurementMedicationRef.PatientId = GeneralDeclaration.currentSelectedPatientId;
                measurementMedicationRef.MedicationName = item.MedicationName;

                memoryUpdatedMedications.Add(measurementMedicationRef);
            }
            UpdateMedicineNames();
        }

        /// <summary>
        /// Same copy as the memory-update handler, used when the dialog was opened in data-transfer
        /// mode.
        /// </summary>
        private void chPAEditData_OnDataTransferMemoryUpdate(object sender, RoutedEventArgs e)
        {
            memoryUpdatedMedications = new List<MeasurementMedicationRef>();
            foreach (var item in measurementMedicationRef.memoryUpdatedMeasurements)
            {
                MeasurementMedicationRef measurementMedicationRef = new MeasurementMedicationRef();
                measurementMedicationRef.MedicationId = item.MedicationId;
                measurementMedicationRef.DoseDisplayValueOnly = item.DoseDisplayValueOnly;
                measurementMedicationRef.Dose = item.Dose;
                measurementMedicationRef.DoseUnit = item.DoseUnit;
                measurementMedicationRef.HowOftenTaken = item.HowOftenTaken;
                measurementMedicationRef.PatientId = GeneralDeclaration.currentSelectedPatientId;
                measurementMedicationRef.MedicationName = item.MedicationName;
                memoryUpdatedMedications.Add(measurementMedicationRef);
            }
            UpdateMedicineNames();
        }

        /// <summary>
        /// The dialog most recently opened. The three event handlers read its
        /// memoryUpdatedMeasurements, so they depend on this field still pointing to the dialog
        /// that raised the event.
        /// </summary>
        chMeasurementMedicationRef measurementMedicationRef;
        /// <summary>
        /// Loads the patient's medications when measure has a positive PatientId, and opens the
        /// dialog only if any exist. Mode is chosen as follows. "MemoryUpdate" uses DataTransfer
        /// with the in-memory list. A saved reading (ID above 0) uses Edit with selectedMedication.
        /// Anything else uses MemoryEdit with the in-memory list.
        /// </summary>
        private void lnkChooseMedicine_Click(object sender, RoutedEventArgs e)
        {
            HelperClass helperclass = new HelperClass();
            if (measure != null && measure.PatientId > 0)
                helperclass.SelectMedicationAndMedicationRefByPatientId(measure.PatientId);

            var result = helperclass.CheckIfMedicationExistsForCurrentUser();

            if (result)
            {
                measurementMedicationRef = new chMeasurementMedicationRef();
                measurementMedicationRef.parentDeviceClass = DeviceClassName.Pulse;// 7
                measurementMedicationRef.measurementID = measure.PulseMeasurementID;
                measurementMedicationRef.OnMemoryUpdate += new RoutedEventHandler(chPAEditData_OnMemoryUpdate);
                measurementMedicationRef.OnInsert += new RoutedEventHandler(chPAEditData_OnInsert);
                measurementMedicationRef.OnDataTransferMemoryUpdate += new RoutedEventHandler(chPAEditData_OnDataTransferMemoryUpdate);
                if (operationMode == "MemoryUpdate")
                {
                    measurementMedicationRef.operationMode = chMeasurementMedicationRef.OperationMode.DataTransfer;
                    measurementMedicationRef.selectedMedications = memoryUpdatedMedications;
                }
                else if (measure != null && measure.PulseMeasurementID > 0)
                {
                    measurementMedicationRef.operationMode = chMeasurementMedicationRef.OperationMode.Edit;
                    measurementMedicationRef.selectedMedications = selectedMedication;
                }
                else
                {
                    measurementMedicationRef.operationMode = chMeasurementMedicationRef.OperationMode.MemoryEdit;
                    measurementMedicationRef.selectedMedications = memoryUpdatedMedications;
                }

                // Modal, so the event handlers above run before this call returns.
                measurementMedicationRef.ShowDialog();
            }
            else
            {
                App.ShowWarningMsg(Application.Current.Resources["NoMedicationError"].ToString());
            }
        }

        /// <summary>
        /// Assign the selected data to value to control
        /// </summary>
        private void AssignValues()
        {
            // In add mode the value fields stay empty, the reading is included in the graph by
            // default, and it is labelled as manually added.
            if (measure.IsAddMode)
            {
                chkIncludeInGragh.IsChecked = true;
                lblManuallyAdded.Text = Application.Current.Resources["Analysis_DG_ManuallyAdded"].ToString();
                lblManuallyAdded.Visibility = Visibility.Visible;
                imgManuallyAdded.Visibility = Visibility.Visible;
                Title = Application.Current.Resources["Analysis_TT_AddMeasurement"].ToString();
            }
            else
            {
                Title = Application.Current.Resources["Analysis_TT_UpdateMeasurement"].ToString();

                chkIncludeInGragh.IsChecked = Convert.ToBoolean(measure.IncludeInGraph);
                // Readings that were not added manually get read-only value boxes. They carry the
                // "manually updated" label only if already flagged that way.
                if (!measure.IsAddedManually)
                {
                    txtMin.IsReadOnly = true;
                    txtMax.IsReadOnly = true;
                    txtAverage.IsReadOnly = true;
                    txtRHR.IsReadOnly = true;

                    if (measure.IsUpdatedManually)
                    {
                        lblManuallyAdded.Text = Application.Current.Resources["Analysis_DG_ManuallyUpdated"].ToString();
                        lblManuallyAdded.Visibility = Visibility.Visible;
                        imgManuallyAdded.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    txtMin.IsReadOnly = false;
                    txtMax.IsReadOnly = false;
                    txtAverage.IsReadOnly = false;
                    txtRHR.IsReadOnly = false;

                    lblManuallyAdded.Text = Application.Current.Resources["Analysis_DG_ManuallyAdded"].ToString();
                    lblManuallyAdded.Visibility = Visibility.Visible;
                    imgManuallyAdded.Visibility = Visibility.Visible;
                }
                // The date is shown only when it is not in the future and its year is not 1904.
                // Otherwise the picker stays empty, and validation asks for a date.
                if (measure.MeasurementDate <= DateTime.Now.Date && measure.MeasurementDate.Year != 1904)
                {
                    dpDate.SelectedDate = measure.MeasurementDate;
                }


                // Only the time of day is taken from the stored times; the date always comes from
                // the picker.
                txtStartTime.SelectedTime = Convert.ToDateTime(measure.StartTime).TimeOfDay;
                txtEndTime.SelectedTime = Convert.ToDateTime(measure.EndTime).TimeOfDay;
                // Zero values appear as "0". The Closing handler blanks these when a close is
                // cancelled.
                txtMin.Text = measure.PulseMin.ToString();
                txtMax.Text = measure.PulseMax.ToString();
                txtAverage.Text = measure.PulseAverage.ToString();
                txtRHR.Text = measure.RestingHeartRate.ToString();
                // In memory update mode the comment comes from CommentWithMedication instead of
                // Comment.
                if (operationMode.Equals("MemoryUpdate", StringComparison.OrdinalIgnoreCase))
                {
                    txtComment.Text = measure.CommentWithMedication;
                }
                else
                {
                    txtComment.Text = measure.Comment;
                }
                UpdateMedicineNames();
            }
        }

        /// <summary>
        /// Validate all controls and create Error Message
        /// </summary>
        /// <returns></returns>
        private string ValidateAllControls()
        {
            // Despite its name, this flag is set only when the minimum exceeds the maximum. It
            // keeps the "average between minimum and maximum" message from being added twice.
            bool isPulseMinAndMaxValZero = false;
            validationMessage = string.Empty;
            // Validate Empty value
            if (dpDate.Text.Trim() == string.Empty)
            {
                validationMessage = validationMessage + "\n" + lblDate.Text;
            }


            //for activity pulse
            if (btnActivityPulse.IsEnabled == false)
            {
                // Activity pulse mode. A picker at 00:00:00 counts as unfilled, so midnight cannot
                // be entered as a start or end time.
                if (txtStartTime.SelectedTime.ToString().Trim() == string.Empty || txtStartTime.SelectedTime.ToString().Trim() == "00:00:00")
                {
                    validationMessage = validationMessage + "\n" + lblStartTime.Text;
                }

                if (txtEndTime.SelectedTime.ToString().Trim() == string.Empty || txtEndTime.SelectedTime.ToString().Trim() == "00:00:00")
                {
                    validationMessage = validationMessage + "\n" + lblEndTime.Text;
                }

                if (txtMin.Text.Trim() == string.Empty)
                {
                    validationMessage = validationMessage + "\n" + lblMin.Text;
                }

                if (txtMax.Text.Trim() == string.Empty)
                {
                    validationMessage = validationMessage + "\n" + lblMax.Text;
                }

                if (txtAverage.Text.Trim() == string.Empty)
                {
                    validationMessage = validationMessage + "\n" + lblAverage.Text;
                }

                // Clearing RHR here makes the built reading carry RHR 0, which gives Type 1. This
                // happens even when validation later fails.
                txtRHR.Text = "";
            }

            //for RHR
            else if (btnRHR.IsEnabled == false)
            {
                // Resting heart rate mode needs only a start time and the RHR value. Its end time
                // is set on save.
                if (txtStartTime.SelectedTime.ToString().Trim() == string.Empty || txtStartTime.SelectedTime.ToString().Trim() == "00:00:00")
                {
                    validationMessage = validationMessage + "\n" + lblStartTime.Text;
                }

                if (txtRHR.Text.Trim() == string.Empty)
                {
                    validationMessage = validationMessage + "\n" + lblRHR.Text;
                }

                // Clearing the activity values leaves a reading with only RHR, so the built
                // reading gets Type 2.
                txtMin.Text = "";
                txtMax.Text = "";
                txtAverage.Text = "";

            }

            if (!String.IsNullOrEmpty(validationMessage))
            {
                // Result so far: the FieldsRequired header, then each missing field's label on its
                // own line, then a trailing newline.
                validationMessage = Application.Current.Resources["FieldsRequired"] + validationMessage + "\n";
            }

            // Collects range and order errors separately so they can sit under their own header.
            string validValue = string.Empty;
            if (dpDate.SelectedDate.HasValue)
            {
                if (dpDate.SelectedDate.Value.Date > DateTime.Now.Date)
                {
                    validValue = Application.Current.Resources["DateWarning"] + "\n" + validValue;
                }
            }

            //for activity pulse
            if (btnActivityPulse.IsEnabled == false)
            {
                // The end time must not be earlier than the start time; equal times pass.
                if (txtEndTime.SelectedTime < txtStartTime.SelectedTime)
                {
                    validValue = validValue + "\n" + Application.Current.Resources["validStartAndEndTime"];
                }

                if (txtMin.Text.Trim() != string.Empty)
                {
                    // Pulse values must be between 30 and 220 inclusive; for example, 25 fails and
                    // 30 passes. The [val1] placeholder in the Range text is replaced with the
                    // valid-range text.
                    if (Convert.ToInt32(txtMin.Text) < 30 || Convert.ToInt32(txtMin.Text) > 220)
                    {
                        validValue = validValue + "\n" + lblMin.Text + " " + Application.Current.Resources["Range"];
                        validValue = validValue.Replace("[val1]", Application.Current.Resources["validRangeForPulse"].ToString());
                    }
                }
                else
                {
                    // Whitespace-only text is normalised to empty.
                    txtMin.Text = "";
                }


                if (txtMax.Text.Trim() != string.Empty)
                {
                    if (Convert.ToInt32(txtMax.Text) < 30 || Convert.ToInt32(txtMax.Text) > 220)
                    {
                        validValue = validValue + "\n" + lblMax.Text + " " + Application.Current.Resources["Range"];
                        validValue = validValue.Replace("[val1]", Application.Current.Resources["validRangeForPulse"].ToString());
                    }

                    if (txtMin.Text.Trim() != string.Empty)
                    {
                        // A minimum above the maximum adds the between-message once and sets the
                        // flag checked for the average below.
                        if (Convert.ToInt32(txtMin.Text) > Convert.ToInt32(txtMax.Text))
                        {
                            validValue = validValue + "\n" + Application.Current.Resources["validPulseAvgInBetweenPulseMinAndPulseMax"];
                            isPulseMinAndMaxValZero = true;
                        }
                    }

                }
                else
                {
                    txtMax.Text = "";
                }

                if (txtAverage.Text.Trim() != string.Empty)
                {
                    if (Convert.ToInt32(txtAverage.Text) < 30 || Convert.ToInt32(txtAverage.Text) > 220)
                    {
                        validValue = validValue + "\n" + lblAverage.Text + " " + Application.Current.Resources["Range"];
                        validValue = validValue.Replace("[val1]", Application.Current.Resources["validRangeForPulse"].ToString());
                    }

                    if (txtMin.Text.Trim() != string.Empty && txtMax.Text.Trim() != string.Empty)
                    {
                        // For example, with min 60, max 50 and average 55: the min > max check
                        // already added the message and set the flag, so the average failing the
                        // 50 upper bound adds nothing more.
                        if (Convert.ToInt32(txtAverage.Text) > Convert.ToInt32(txtMax.Text) || Convert.ToInt32(txtAverage.Text) < Convert.ToInt32(txtMin.Text))
                        {
                            if (!isPulseMinAndMaxValZero) //it check if pulse min and max both are zero then avoid to show validation message twice
                                validValue = validValue + "\n" + Application.Current.Resources["validPulseAvgInBetweenPulseMinAndPulseMax"];
                        }
                    }
                }
                else
                {
                    txtAverage.Text = "";
                }
            }

            //for RHR
            else if (btnRHR.IsEnabled == false)
            {
                if (txtRHR.Text.Trim() != string.Empty)
                {
                    // Resting heart rate must be between 42 and 90 inclusive.
                    if (Convert.ToInt32(txtRHR.Text) < 42 || Convert.ToInt32(txtRHR.Text) > 90)
                    {
                        validValue = validValue + "\n" + lblRHR.Text + " " + Application.Current.Resources["Range"];
                        validValue = validValue.Replace("[val1]", Application.Current.Resources["validRHRPulseRange"].ToString());
                    }
                }
                else
                {
                    txtRHR.Text = "";
                }

            }



            if (!String.IsNullOrEmpty(validValue))
            {
                // The ValidValue header goes on a new line after any required-field part. An empty
                // return value means every check passed.
                validValue = Environment.NewLine + Application.Current.Resources["ValidValue"] + validValue;
                validationMessage += validValue;
            }

            return validationMessage;
        }

        /// <summary>
        /// Check if any changes made by user
        /// </summary>
        /// <returns></returns>
        public bool AskUserToDiscardChange()
        {
            // operationMode is "Add" or "Edit" for the change check only; a memory update mode is
            // put back afterwards, so a later save still stays in memory.
            string currentOperationMode = operationMode;
            operationMode = measure.IsAddMode ? "Add" : "Edit";
            // Compares the reading passed in with one freshly built from the controls.
            var changes = HelperMethods.CheckIfPulseMeasurementChanged(measure, GetValuesFromUserControl(), operationMode);
            operationMode = currentOperationMode;
            if (changes)
            {
                string message = Application.Current.Resources["PageChangesDiscardMeasurements"].ToString();
                string mode = measure.IsAddMode ? Application.Current.Resources["Analysis_TT_AddMeasurement"].ToString() : Application.Current.Resources["Analysis_TT_UpdateMeasurement"].ToString();
                // The [val] placeholder is removed and [val1] becomes a line break before the
                // yes/no prompt.
                message = message.Replace("[val]", string.Empty);
                message = message.Replace("[val1]", "\n");
                // Returns false only when there are changes and the user declines the prompt. With
                // no changes, or after the user agrees, it returns true.
                bool returnFlag = App.ShowYesNoMsg(message, "");
                if (!returnFlag)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Get the Values from each controls and assign it to variables
        /// </summary>
        public PulseMeasurements GetValuesFromUserControl()
        {
            PulseMeasurements pulsemeasurement;
            TimeSpan? lastChecktime;

            #region "New Values"

            // The base reading is built from the controls. If no date is selected,
            // Convert.ToDateTime(null) yields DateTime.MinValue, so the start and end become that
            // date plus the picker times.
            PulseMeasurements measureNew = new PulseMeasurements();
            measureNew.PatientId = GeneralDeclaration.currentSelectedPatientId;
            measureNew.MeasurementDate = Convert.ToDateTime(dpDate.SelectedDate);
            measureNew.StartTime = Convert.ToDateTime(dpDate.SelectedDate).Add(txtStartTime.SelectedTime);
            measureNew.EndTime = Convert.ToDateTime(dpDate.SelectedDate).Add(txtEndTime.SelectedTime);
            // Uses durhh and durmm as last set by the time-changed handlers or
            // DurationChangeForRHR, not values recomputed here.
            measureNew.Duration = HelperMethods.ConvertToInt(measurementService.convertHourMinuteToMinutes(durhh, durmm));
            measureNew.PulseMin = HelperMethods.ConvertToInt(txtMin.Text.Trim());
            measureNew.PulseMax = HelperMethods.ConvertToInt(txtMax.Text.Trim());
            measureNew.PulseAverage = HelperMethods.ConvertToInt(txtAverage.Text.Trim());
            measureNew.RestingHeartRate = HelperMethods.ConvertToInt(txtRHR.Text.Trim());
            // An RHR that converts to 0 gives Type 1 (activity pulse); any other value gives Type
            // 2.
            measureNew.Type = HelperMethods.ConvertToInt(txtRHR.Text.Trim()) == 0 ? 1 : 2;
            measureNew.Comment = txtComment.Text.Trim();
            measureNew.IncludeInGraph = chkIncludeInGragh.IsChecked == true ? true : false;
            // The in-memory medication choices ride along on the reading for insertion.
            measureNew.MeasurementMedicationRefToInsert = memoryUpdatedMedications;

            #endregion

            #region "Update existing values with new value"

            pulsemeasurement = measureNew;
            // In memory update mode the reading came from a device transfer. Its IDs and patient
            // are kept from the original, its start and end times are taken from the date and
            // time pickers, and the reading is marked as manually updated only when the start
            // time picker differs from the measured time.
            if (operationMode.Equals("MemoryUpdate", StringComparison.OrdinalIgnoreCase))//tempMeasurementID has value in memory update mode
            {
                // Requires measure.MeasurementTime to have a value in this mode. Only its time of
                // day is compared with the start picker.
                lastChecktime = measure.MeasurementTime.Value.TimeOfDay;
                pulsemeasurement.tempMeasurementID = measure.tempMeasurementID;
                pulsemeasurement.PulseMeasurementID = measure.PulseMeasurementID;
                pulsemeasurement.StartTime = Convert.ToDateTime(dpDate.SelectedDate).Add(txtStartTime.SelectedTime);
                pulsemeasurement.EndTime = Convert.ToDateTime(dpDate.SelectedDate).Add(txtEndTime.SelectedTime);
                pulsemeasurement.PatientId = measure.PatientId;
                pulsemeasurement.RevisionCount = 1;
                if (lastChecktime != txtStartTime.SelectedTime)
                    pulsemeasurement.IsUpdatedManually = true;
            }
            else
            {
                // A new reading is marked as manually added and not updated, with revision 1.
                if (measure.IsAddMode)
                {
                    pulsemeasurement.IsAddedManually = true;

                    pulsemeasurement.IsUpdatedManually = false;

                    pulsemeasurement.Revision = 1;
                }
                else
                {
                    // For readings not added manually: once flagged as manually updated they stay
                    // flagged. Otherwise they stay unflagged only when the new reading's
                    // MeasurementTime, formatted with TimeFormat in the English culture, equals
                    // measure.StartTime's string form.
                    if (measure.IsAddedManually == false) //all other source other than bodypad
                    {
                        if (measure.IsUpdatedManually)
                            pulsemeasurement.IsUpdatedManually = true;


                        else
                        {

                            if (pulsemeasurement.MeasurementTime.HasValue && pulsemeasurement.MeasurementTime.Value.ToString(GeneralMethods.TimeFormat(), GeneralDeclaration.englishCultureInfo) == measure.StartTime.ToString() && measure.IsUpdatedManually == false)
                                pulsemeasurement.IsUpdatedManually = false;
                            else
                                pulsemeasurement.IsUpdatedManually = true;
                        }
                    }
                    else
                    {
                        // Readings that were added manually keep IsUpdatedManually false when
                        // edited.
                        if (measure.IsAddedManually)
                        {
                            pulsemeasurement.IsUpdatedManually = false;
                        }
                        else
                            pulsemeasurement.IsUpdatedManually = true;
                    }
                    // An edit keeps the original ID and added-manually flag and raises the
                    // revision by one; for example, revision 3 becomes 4. DeviceId is copied only
                    // when measure has one.
                    pulsemeasurement.IsAddedManually = measure.IsAddedManually;

                    pulsemeasurement.PulseMeasurementID = measure.PulseMeasurementID;
                    pulsemeasurement.Revision = measure.Revision + 1;
                    if (measure.DeviceId != null)
                        pulsemeasurement.DeviceId = measure.DeviceId;
                }
            }
            // The duration setting id is looked up from the reading's MeasurementTime, the pulse
            // device class and the patient.
            pulsemeasurement.DeviceClassDurationSettingId = HelperMethods.GetDeviceClassDurationSettingId(pulsemeasurement.MeasurementTime, Convert.ToInt32(DeviceClassName.Pulse), pulsemeasurement.PatientId);
            // Source is copied in every mode. In add mode, btnSave_Click replaces it with a newly
            // generated one before inserting.
            pulsemeasurement.Source = measure.Source;

            #endregion

            return pulsemeasurement;
        }

        /// <summary>
        /// Update medicine names in the text box for the displayed pulse measurements
        /// </summary>
        private void UpdateMedicineNames()
        {
            // Runs only for Advanced users; for other levels txtMedicine keeps whatever text it
            // had.
            if (GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                // The source list depends on the mode. Memory update mode uses the in-memory
                // choices. A saved reading uses the current user's stored links filtered by its
                // PulseMeasurementID. A new reading uses the in-memory choices again. Only the
                // saved-reading branch copies DoseUnit.
                if (operationMode == "MemoryUpdate")
                {
                    if (memoryUpdatedMedications != null)
                    {
                        selectedMedication = memoryUpdatedMedications.Select(m => new MeasurementMedicationRef
                        {
                            MedicationId = m.MedicationId,
                            MedicationName = m.MedicationName,
                            Dose = m.Dose,
                            HowOftenTaken = m.HowOftenTaken,
                            DoseDisplayValueOnly = m.DoseDisplayValueOnly,
                            PulseMeasurementID = m.PulseMeasurementID
                        }).ToList();
                    }
                }
                else if (measure != null && measure.PulseMeasurementID > 0)
                {
                    if (GeneralDeclaration.measurementMedicationRefForCurrentUser != null)
                    {
                        selectedMedication = GeneralDeclaration.measurementMedicationRefForCurrentUser.Where(m => m.PulseMeasurementID == measure.PulseMeasurementID).Select(m => new MeasurementMedicationRef
                        {
                            MedicationId = m.MedicationId,
                            MedicationName = m.MedicationName,
                            Dose = m.Dose,
                            DoseUnit = m.DoseUnit,
                            HowOftenTaken = m.HowOftenTaken,
                            DoseDisplayValueOnly = m.DoseDisplayValueOnly,
                            PulseMeasurementID = m.PulseMeasurementID
                        }).ToList();
                    }
                }
                else
                {
                    if (memoryUpdatedMedications != null)
                    {
                        selectedMedication = memoryUpdatedMedications.Select(m => new MeasurementMedicationRef
                        {
                            MedicationId = m.MedicationId,
                            MedicationName = m.MedicationName,
                            Dose = m.Dose,
                            HowOftenTaken = m.HowOftenTaken,
                            DoseDisplayValueOnly = m.DoseDisplayValueOnly,
                            PulseMeasurementID = m.PulseMeasurementID
                        }).ToList();
                    }
                }

                // Names are joined with "; ", so medications A and B show as "A; B". An empty list
                // gives an empty box.
                string medicineNames = string.Empty;
                foreach (var medication in selectedMedication)
                {
                    if (!string.IsNullOrEmpty(medicineNames))
                        medicineNames += "; ";
                    medicineNames += medication.MedicationName;
                }
                txtMedicine.Text = medicineNames;
            }
        }
        #endregion

        /// <summary>
        /// The duration is recomputed only when the start is before the end and is not midnight;
        /// otherwise it resets to zero hours and zero minutes.
        /// </summary>
        private void txtStartTime_SelectedTimeChanged(object sender, RoutedPropertyChangedEventArgs<TimeSpan> e)
        {
            if (txtStartTime.SelectedTime < txtEndTime.SelectedTime && txtStartTime.SelectedTime.ToString() != "00:00:00")
            {

                DurationChange();
            }
            else
            {

                durhh = 0;
                durmm = 0;
            }
        }

        /// <summary>
        /// Unlike the start handler, this one does not treat a midnight start as unset.
        /// </summary>
        private void txtEndTime_SelectedTimeChanged(object sender, RoutedPropertyChangedEventArgs<TimeSpan> e)
        {
            if (txtStartTime.SelectedTime < txtEndTime.SelectedTime)
            {
                DurationChange();
            }
            else
            {
                durhh = 0;
                durmm = 0;
            }
        }

        /// <summary>
        /// This function is use to Calculate Duration.
        /// </summary>
        int durhh = 0;

        /// <summary>
        /// durhh and durmm hold the hours and minutes of the last computed duration.
        /// GetValuesFromUserControl and btnSave_Click read them.
        /// </summary>
        int durmm = 0;

        /// <summary>
        /// Two-character text pieces taken from the formatted span before they are parsed.
        /// </summary>
        string durHH = "";

        string durMM = "";

        /// <summary>
        /// TimeSpan.ToString gives "hh:mm:ss" for spans under a day, so characters 0–1 are hours
        /// and 3–4 are minutes. For example, 08:15 to 09:40 gives "01:25:00", so durhh is 1 and
        /// durmm is 25; seconds are dropped. A negative span starts with "-" and gives zeros.
        /// </summary>
        public void DurationChange()
        {
            TimeSpan d = (txtEndTime.SelectedTime - txtStartTime.SelectedTime);

            string dur = d.ToString();

            if (dur.StartsWith("-"))
            {
                durhh = 0;

                durmm = 0;
            }

            else
            {
                string dur1 = d.ToString();

                durHH = dur1.Substring(0, 2);

                durMM = dur1.Substring(3, 2);

                durhh = Convert.ToInt32(durHH);

                durmm = Convert.ToInt32(durMM);
            }
        }

        /// <summary>
        /// Same parsing as DurationChange, but it uses the times of day of the reading built for
        /// saving. It is called only for resting heart rate saves.
        /// </summary>
        public void DurationChangeForRHR()
        {
            TimeSpan d = (measurement.EndTime.TimeOfDay - measurement.StartTime.TimeOfDay);

            string dur = d.ToString();

            if (dur.StartsWith("-"))
            {

                durhh = 0;

                durmm = 0;

            }

            else

            {
                string dur1 = d.ToString();

                durHH = dur1.Substring(0, 2);

                durMM = dur1.Substring(3, 2);

                durhh = Convert.ToInt32(durHH);

                durmm = Convert.ToInt32(durMM);
            }
        }

       /// <summary>
       /// Switches to activity pulse: hides the RHR row, shows the four activity rows, and disables
       /// this button to mark the mode that validation and saving read.
       /// </summary>
       private void btnActivityPulse_Click(object sender, RoutedEventArgs e)
        {
            Row9.Height = new GridLength(0);
            Row5.Height = new GridLength(37);
            Row6.Height = new GridLength(37);
            Row7.Height = new GridLength(37);
            Row8.Height = new GridLength(37);
            btnActivityPulse.Background = Brushes.White;
            btnRHR.Background = Brushes.LightGray;
            btnActivityPulse.IsEnabled =false ;
            btnRHR.IsEnabled = true;
            lblMeasurementType.Text = Application.Current.Resources["Pulse_Activity_Pulse"].ToString();
        }

        /// <summary>
        /// Switches to resting heart rate: hides the four activity rows, shows the RHR row, and
        /// disables this button to mark the mode.
        /// </summary>
        private void btnRHR_Click(object sender, RoutedEventArgs e)
        {
            Row5.Height = new GridLength(0);
            Row6.Height = new GridLength(0);
            Row7.Height = new GridLength(0);
            Row8.Height = new GridLength(0);
            Row9.Height = new GridLength(37);
            btnActivityPulse.Background = Brushes.LightGray;
            btnRHR.Background = Brushes.White;
            btnRHR.IsEnabled = false;
            btnActivityPulse.IsEnabled = true;
            lblMeasurementType.Text = Application.Current.Resources["Pulse_Resting_Heart_Rate"].ToString();
        }


        private void btnActivityPulse_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void btnRHR_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// When editing, activity pulse is chosen if minimum, maximum and average are all above 0;
        /// otherwise resting heart rate is chosen if RHR is above 0. If neither holds, rows and
        /// buttons are left as they were.
        /// </summary>
        public void EnableDisableControl()
        {
            {
                //if editing existing measurement 
                if (measure.IsAddMode == false)
                {
                    //for pulse
                    if (measure.PulseMin > 0 && measure.PulseMax > 0 && measure.PulseAverage > 0)
                    {
                        // Same layout and button state as btnActivityPulse_Click.
                        Row9.Height = new GridLength(0);
                        Row5.Height = new GridLength(37);
                        Row6.Height = new GridLength(37);
                        Row7.Height = new GridLength(37);
                        Row8.Height = new GridLength(37);
                        btnActivityPulse.Background = Brushes.White;
                        btnRHR.Background = Brushes.LightGray;
                        btnActivityPulse.IsEnabled = false;
                        btnRHR.IsEnabled = true;
                        lblMeasurementType.Text = Application.Current.Resources["Pulse_Activity_Pulse"].ToString();
                    }

                    //for RHR
                    else if (measure.RestingHeartRate > 0)
                    {
                        // Same layout and button state as btnRHR_Click.
                        Row5.Height = new GridLength(0);
                        Row6.Height = new GridLength(0);
                        Row7.Height = new GridLength(0);
                        Row8.Height = new GridLength(0);
                        Row9.Height = new GridLength(37);
                        btnActivityPulse.Background = Brushes.LightGray;
                        btnRHR.Background = Brushes.White;
                        btnRHR.IsEnabled = false;
                        btnActivityPulse.IsEnabled = true;
                        lblMeasurementType.Text = Application.Current.Resources["Pulse_Resting_Heart_Rate"].ToString();
                    }
                }

                //if adding new measurement than by default select activity pulse and disable rhr btn
                else
                {
                    // Add mode starts in activity pulse. Only the RHR row is hidden, and the
                    // activity rows keep their existing heights.
                    Row9.Height = new GridLength(0);
                    btnActivityPulse.Background = Brushes.White;
                    btnRHR.Background = Brushes.LightGray;
                    btnActivityPulse.IsEnabled = false;
                    btnRHR.IsEnabled = true;
                    lblMeasurementType.Text = Application.Current.Resources["Pulse_Activity_Pulse"].ToString();
                }
            }
        }
    }
}
