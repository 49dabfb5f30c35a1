/*
 * Code-behind for a dialog that adds or edits one pulse-oximeter reading: date, start and end
 * time, SpO2 minimum, maximum and average, average pulse, comment, the include-in-graph flag and
 * linked medications. The caller sets measure and operationMode before the window loads. On load,
 * AssignValues fills the controls from measure. On save, ValidateAllControls checks the input and
 * GetValuesFromUserControl builds a new PulseOximeter from the controls and measure. With
 * operationMode "MemoryUpdate", the result is only handed back through the measurement field and
 * OnMemoryUpdate; otherwise PulseOximeterService inserts or updates it and OnUpdate is raised.
 * Medication links are chosen in a chMeasurementMedicationRef child dialog and returned through
 * its events into memoryUpdatedMedications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using MilaBex.Core;
using MilaBex.Service;
using static MilaBex.Core.Enums;
using MilaBex.Core.Entity;
using MilaBex.Client.HelperClasses;

namespace MilaBex.Client
{
    public partial class chPulseOximeterEditData : Window
    {
        #region Variables
        /// <summary>
        /// Replaced by a new instance before each insert or update in btnSave_Click;
        /// GetValuesFromUserControl also uses it to turn the duration parts into one value.
        /// </summary>
        PulseOximeterService measurementService = new PulseOximeterService();
        /// <summary>
        /// Reading that was opened. It must be set before the window loads, because AssignValues,
        /// validation and GetValuesFromUserControl read IsAddMode, ids, times and flags from it
        /// with no null check.
        /// </summary>
        public PulseOximeter measure;       
        /// <summary>
        /// Raised after a successful insert or update, and on Cancel when medications were changed,
        /// so the owner can reload its data.
        /// </summary>
        public event RoutedEventHandler OnUpdate;
        /// <summary>
        /// Raised only in "MemoryUpdate" mode after a valid save; the handler reads the result from
        /// the measurement field.
        /// </summary>
        public event RoutedEventHandler OnMemoryUpdate;       
        /// <summary>
        /// Result of the last valid save, built by GetValuesFromUserControl.
        /// </summary>
        public PulseOximeter measurement;       
        /// <summary>
        /// Matched against "MemoryUpdate": case-insensitively in the save, load and build paths,
        /// case-sensitively in lnkChooseMedicine_Click and UpdateMedicineNames. Any other value
        /// goes through the database path.
        /// </summary>
        public string operationMode = string.Empty;
        string validationMessage = string.Empty;
        /// <summary>
        /// Medications shown in txtMedicine and passed to the child dialog in Edit mode;
        /// UpdateMedicineNames rebuilds it.
        /// </summary>
        List<MeasurementMedicationRef> selectedMedication = new List<MeasurementMedicationRef>();
        /// <summary>
        /// Medications picked in the child dialog but not yet stored. GetValuesFromUserControl
        /// attaches this list to the result as MeasurementMedicationRefToInsert.
        /// </summary>
        public List<MeasurementMedicationRef> memoryUpdatedMedications = new List<MeasurementMedicationRef>();
        /// <summary>
        /// Set when the child dialog raises OnInsert, so that Cancel still raises OnUpdate.
        /// </summary>
        public bool isMedicationUpdated = false;
        /// <summary>
        /// Whole hours and minutes between start and end time, set by the time-changed handlers
        /// through DurationChange, and zero when the span is not positive.
        /// </summary>
        int durhh = 0;
        int durmm = 0;
        string durHH = "";
        string durMM = "";
        /// <summary>
        /// Kept in step with the stress slider by its three handlers.
        /// </summary>
        double stressLevel;
        /// <summary>
        /// Lets the Closing handler skip the unsaved-changes check. It is set before DialogResult,
        /// because setting DialogResult closes the window and runs that handler.
        /// </summary>
        public bool isDataSaved;
        /// <summary>
        /// Child dialog from the last medication pick. Its memoryUpdatedMeasurements are read back
        /// in the memory-update handlers.
        /// </summary>
        chMeasurementMedicationRef measurementMedicationRef;
        #endregion

        #region Events
        public chPulseOximeterEditData()
        {
            // Any exception while setting Owner is swallowed, so the window is still built when no
            // main window is available.
            try
            {
                this.Owner = Application.Current.MainWindow;
            }
            catch (Exception)
            {
            }
            InitializeComponent();
            // Loaded is where AssignValues runs, so measure must be set between construction and
            // showing the window.
            Loaded += chEditAnalysis_Loaded;
            this.Closing += chPulseOximeterEditData_Closing;
            // The min, max and pulse boxes reuse the filter handlers named after systolic and
            // diastolic fields; all three run the same character check.
            this.txtSpO2Min.PreviewTextInput += txtSys_PreviewTextInput;
            this.txtSpO2Max.PreviewTextInput += txtDia_PreviewTextInput;
            this.txtPulseMin.PreviewTextInput += txtPulseMin_PreviewTextInput;
        }

        private void chEditAnalysis_Loaded(object sender, RoutedEventArgs e)
        {
            // Registers this instance as the app's current child window, so App-level code such as
            // App.CheckForChanges can reach it while it is open.
            if (sender != null)
                App.chPulseOximeterEditData = sender as chPulseOximeterEditData;           
            this.txtStartTime.Is24Hours = GeneralDeclaration.settings.Is24Hours;
            this.txtEndTime.Is24Hours = GeneralDeclaration.settings.Is24Hours;
            // Blocks every date from tomorrow onward in the calendar. A future date can still be
            // typed, which is why the selected-date handler and ValidateAllControls check it
            // again.
            dpDate.BlackoutDates.Add(new System.Windows.Controls.CalendarDateRange(DateTime.Now.Date.AddDays(1), DateTime.MaxValue));
            App.SetCurrentPage(PageType.ChildWindow, null, App.chPulseOximeterEditData);
            // Controls are filled before the slider value is read, so stressLevel starts from the
            // value present after loading.
            AssignValues();
            stressLevel = sldStressLevel.Value;
            btnSave.Focus();
        }

        //close window event
        void chPulseOximeterEditData_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A saved reading closes without a prompt. Otherwise App.CheckForChanges decides; when
            // it returns false, closing is cancelled and a "0" left in either SpO2 box is shown as
            // empty again.
            if (isDataSaved)
                App.SetCurrentPage(PageType.None, null, null);
            else
            {
                var isConfirmed = App.CheckForChanges(true);
                if (!isConfirmed)
                {
                    if (txtSpO2Min.Text == "0")
                        txtSpO2Min.Text = "";
                    if (txtSpO2Max.Text == "0")
                        txtSpO2Max.Text = "";
                    e.Cancel = true;
                }
                else
                    App.SetCurrentPage(PageType.None, null, null);
            }
        }

        //save event
        void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // The method-level validationMessage hides the field of the same name; an empty string
            // means every check passed.
            var validationMessage = ValidateAllControls();

            if (string.IsNullOrEmpty(validationMessage))
            {
                // Stores the chosen day globally before the reading is built or saved.
                GeneralDeclaration.CurrentSelectedMeasurementDate = dpDate.SelectedDate.Value;
                measurement = new PulseOximeter();
                measurement = GetValuesFromUserControl();

                // Memory mode writes nothing to the database. DialogResult = true closes the
                // dialog, and OnMemoryUpdate lets the owner pick up the measurement field.
                if (operationMode.Equals("MemoryUpdate", StringComparison.OrdinalIgnoreCase))
                {
                    this.isDataSaved = true;
                    this.DialogResult = true;
                    if (OnMemoryUpdate != null)
                        OnMemoryUpdate(null, null);
                }
                else
                {
                    measurementService = new PulseOximeterService();
                    // A new reading gets a Source built from the PC prefix, release version,
                    // device id, the POM table prefix and the last identity counter for the
                    // patient's POMeasurements table.
                    if (measure.IsAddMode)
                    {
                       
                        measurement.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, TablePrefix.POM.ToString(), new CommonService().GetLastUsedIdentity(measurement.PatientId, MedicationTableList.POMeasurements.ToString()).Counter);
                        var error = measurementService.InsertPulseOximeterManual(measurement, true);
                        HelperClass h = new HelperClass();
                        // Reloads the medication-reference cache for all users after the insert
                        // attempt, whatever the result; UpdateMedicineNames later reads
                        // GeneralDeclaration.measurementMedicationRefForCurrentUser.
                        h.SelectMedicationForAllUsers(MedicationDataType.MedicationRef);
                        // The service reports its result as a string. Only these two exact texts
                        // count as failures; any other value, including null, is treated as
                        // success.
                        switch (error)
                        {
                            case "Duplicate record found.":
                                App.ShowWarningMsg(Application.Current.Resources["PODuplicateMessage"].ToString());
                                break;
                            case "Error occurred.":
                                App.ShowWarningMsg(Application.Current.Resources["WarningMessage"].ToString());
                                break;
                            default:
                                App.ShowOkMsg(Application.Current.Resources["AddPOMeasurementSuccess"].ToString());
                                this.isDataSaved = true;
                                // Setting DialogResult, even to false, closes a window opened with
                                // ShowDialog. isDataSaved is set first, so Closing skips the
                                // prompt.
                                this.DialogResult = false;
                                OnUpdate(null, null);
                                break;
                        }
                    }
                    else
                    {
                        // An edited reading keeps its Source, and UpdatedSource is built from that
                        // Source plus the PC prefix, version and device id.
                        measurement.UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, measurement.Source);

                        var error = measurementService.UpdatePOMeasurementsManual(measurement);

                        // Same string rules as the insert path: the duplicate and error texts show
                        // warnings and keep the dialog open; anything else closes it as saved.
                        if (error == "Duplicate record found.")                        
                            App.ShowWarningMsg(Application.Current.Resources["PODuplicateMessage"].ToString());  
                        else if (error == "Error occurred.")
                            App.ShowWarningMsg(Application.Current.Resources["WarningMessage"].ToString());   
                        else
                        {
                            App.ShowOkMsg(Application.Current.Resources["UpdatePOMeasurementSuccess"].ToString());
                            this.isDataSaved = true;
                            this.DialogResult = false;
                            OnUpdate(null, null);
                        } 
                    }                   
                }
            }
            else
            {
                // Shows the combined required-field and range messages built by
                // ValidateAllControls; the dialog stays open.
                App.ShowWarningMsg(validationMessage);
            }
        }

        void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Medication links stored through the child dialog's OnInsert already exist, so
                // the owner is told to reload even though the reading was not saved.
                if (isMedicationUpdated)
                {
                    this.OnUpdate(null, null);
                }
                // Closes the dialog and runs the Closing handler, which still asks about unsaved
                // changes because isDataSaved is false.
                this.DialogResult = false;
            }
            catch (Exception ex)
            {
                // Any exception from the owner's OnUpdate handler or from closing is passed to
                // GeneralMethods.HandleError.
                GeneralMethods.HandleError(ex);
            }

        }

        /// <summary>
        /// The selection-changed, drag-completed and value-changed handlers all copy the slider
        /// value into stressLevel and its label.
        /// </summary>
        void sldStressLevel_SelectionChanged(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            stressLevel = sldStressLevel.Value;
            txtblkStressLevelValue.Text = Convert.ToString(stressLevel);
        }

        void sldStressLevel_DragCompleted(object sender, Telerik.Windows.Controls.RadDragCompletedEventArgs e)
        {
            stressLevel = sldStressLevel.Value;
            txtblkStressLevelValue.Text = Convert.ToString(stressLevel);
        }

        void sldStressLevel_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            stressLevel = sldStressLevel.Value;
            txtblkStressLevelValue.Text = Convert.ToString(stressLevel);
        }

        //Validate controls
        private void dpDate_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            GeneralValidations.ValidDateCharacters(sender, e);
        }

        /// <summary>
        /// A typed future date gets an immediate error message but is kept; ValidateAllControls
        /// blocks it on save.
        /// </summary>
        private void dpDate_SelectedDateChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            //Date entered should not greater than current date
            if (!dpDate.SelectedDate.HasValue)
                return;
            if (dpDate.SelectedDate.Value.Date > DateTime.Now.Date)
                App.ShowErrorMsgWithResult(Application.Current.Resources["DateWarning"].ToString());
        }

        private void txtSys_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            //to validate the control
            GeneralValidations.ValidNumbers(sender, e);
        }

        private void txtDia_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            //to validate the control
            GeneralValidations.ValidNumbers(sender, e);
        }

        private void txtPulseMin_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            //to validate the control
            GeneralValidations.ValidNumbers(sender, e);
        }

        private void txtPulseMin_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            e.Handled = !GeneralValidations.AreAllValidChars(e.Text);
        }

        private void txtDia_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            e.Handled = !GeneralValidations.AreAllValidChars(e.Text);
        }

        private void txtSys_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            e.Handled = !GeneralValidations.AreAllValidChars(e.Text);
        }

        void chPOEditData_OnInsert(object sender, RoutedEventArgs e)
        {
            // Marks that links were stored, so Cancel raises OnUpdate, then refreshes the
            // displayed names.
            isMedicationUpdated = true;
            UpdateMedicineNames();
        }

        //Update in memory selected medications
        void chPOEditData_OnMemoryUpdate(object sender, RoutedEventArgs e)
        {
            // Replaces the list instead of clearing it, so the reference attached by an earlier
            // GetValuesFromUserControl call stays unchanged. Each Medication from the child dialog
            // is copied into a MeasurementMedicationRef for the current selected patient.
            memoryUpdatedMedications = new List<MeasurementMedicationRef>();
            MeasurementMedicationRef measurementMedication;
            foreach (Medication m in measurementMedicationRef.memoryUpdatedMeasurements)
            {
                measurementMedication = new MeasurementMedicationRef();
                measurementMedication.MedicationId = m.MedicationId;
                measurementMedication.DoseDisplayValueOnly = m.DoseDisplayValueOnly;
                measurementMedication.Dose = m.Dose;
                measurementMedication.DoseUnit = m.DoseUnit;
                measurementMedication.HowOftenTaken = m.HowOftenTaken;
                measurementMedication.PatientId = GeneralDeclaration.currentSelectedPatientId;
                measurementMedication.MedicationName = m.MedicationName;
                memoryUpdatedMedications.Add(measurementMedication);
            }
            UpdateMedicineNames();
        }

        //Update in memory selected medications
        void chPOEditData_OnDataTransferMemoryUpdate(object sender, RoutedEventArgs e)
        {
            // Same copy as chPOEditData_OnMemoryUpdate, wired to the child dialog's data-transfer
            // event.
            memoryUpdatedMedications = new List<MeasurementMedicationRef>();
            MeasurementMedicationRef measurementMedication;
            foreach (Medication m in measurementMedicationRef.memoryUpdatedMeasurements)
            {
                measurementMedication = new MeasurementMedicationRef();
                measurementMedication.MedicationId = m.MedicationId;
                measurementMedication.DoseDisplayValueOnly = m.DoseDisplayValueOnly;
                measurementMedication.Dose = m.Dose;
                measurementMedication.DoseUnit = m.DoseUnit;
                measurementMedication.HowOftenTaken = m.HowOftenTaken;
                measurementMedication.PatientId = GeneralDeclaration.currentSelectedPatientId;
                measurementMedication.MedicationName = m.MedicationName;
                memoryUpdatedMedications.Add(measurementMedication);
            }
            UpdateMedicineNames();
        }

        private void lnkChooseMedicine_Click(object sender, RoutedEventArgs e)
        {
            // Loads the medication data for the reading's patient only when measure has a positive
            // PatientId; the existence check below then runs either way.
            HelperClass helper = new HelperClass();
            if (measure !=null && measure.PatientId>0)
            {
                helper.SelectMedicationAndMedicationRefByPatientId(measure.PatientId);
            }
           
            var hasMedication = helper.CheckIfMedicationExistsForCurrentUser();
            if (hasMedication)
            {
                this.measurementMedicationRef = new chMeasurementMedicationRef();
                this.measurementMedicationRef.parentDeviceClass = DeviceClassName.PulseOximeter;
                this.measurementMedicationRef.measurementID = measure.POMeasurementId;
                this.measurementMedicationRef.OnMemoryUpdate += chPOEditData_OnMemoryUpdate;
                this.measurementMedicationRef.OnInsert += chPOEditData_OnInsert;
                this.measurementMedicationRef.OnDataTransferMemoryUpdate += chPOEditData_OnDataTransferMemoryUpdate;
                // Child mode: memory readings use DataTransfer on memoryUpdatedMedications; stored
                // readings (POMeasurementId > 0) use Edit on selectedMedication; unsaved new
                // readings use MemoryEdit on memoryUpdatedMedications.
                if (operationMode == "MemoryUpdate")
                {
                    this.measurementMedicationRef.operationMode = MilaBex.Client.chMeasurementMedicationRef.OperationMode.DataTransfer;
                    this.measurementMedicationRef.selectedMedications = memoryUpdatedMedications;
                }
                else
                {
                    if (measure != null && measure.POMeasurementId > 0)
                    {
                        this.measurementMedicationRef.operationMode = MilaBex.Client.chMeasurementMedicationRef.OperationMode.Edit;
                        this.measurementMedicationRef.selectedMedications = selectedMedication;

                    }
                    else
                    {
                        this.measurementMedicationRef.operationMode = MilaBex.Client.chMeasurementMedicationRef.OperationMode.MemoryEdit;
                        this.measurementMedicationRef.selectedMedications = memoryUpdatedMedications;
                    }

                }
                // Modal; the event handlers wired above update this window's lists before
                // ShowDialog returns.
                this.measurementMedicationRef.ShowDialog();
            }
            else
            {
                App.ShowWarningMsg(Application.Current.Resources["NoMedicationError"].ToString());
            }
        }
        #endregion

        #region Functions
        //method to assign values
        private void AssignValues()
        {
            // Add mode only ticks include-in-graph, shows the manually-added marker and sets the
            // title; all value controls keep their XAML defaults.
            if (measure.IsAddMode)//add mode
            {
                chkIncludeInGragh.IsChecked = true;
                lblManuallyAdded.Text = Application.Current.Resources["Analysis_DG_ManuallyAdded"].ToString();
                lblManuallyAdded.Visibility = Visibility.Visible;
                imgManuallyAdded.Visibility = Visibility.Visible;
                Title = Application.Current.Resources["Analysis_TT_AddMeasurement"].ToString();                
            }
            else//edit mode
            {
                Title = Application.Current.Resources["Analysis_TT_UpdateMeasurement"].ToString();  
                chkIncludeInGragh.IsChecked = measure.IncludeInGraph;
                // Readings not entered by hand have read-only value boxes; only date, times,
                // comment, graph flag and medications stay editable.
                if (!measure.IsAddedManually)
                {
                    txtSpO2Min.IsReadOnly = true;
                    txtSpO2Max.IsReadOnly = true;
                    txtSpO2Avg.IsReadOnly = true;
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
                    txtSpO2Min.IsReadOnly = false;
                    txtSpO2Max.IsReadOnly = false;
                    txtSpO2Avg.IsReadOnly = false;
                    txtPulseMin.IsReadOnly = false;
                    lblManuallyAdded.Text = Application.Current.Resources["Analysis_DG_ManuallyAdded"].ToString();
                    lblManuallyAdded.Visibility = Visibility.Visible;
                    imgManuallyAdded.Visibility = Visibility.Visible;
                }
                //Date should not be future date
                if (measure.StartDate <= DateTime.Now.Date && measure.StartDate.Year != 1904)
                    dpDate.SelectedDate = Convert.ToDateTime(measure.StartDate);
                else
                {
                    //Visible Future date message
                    if (measure.StartDate.Year == 1904)
                        this.txtblkFutureDateMsg.Text = Application.Current.Resources["Analysis_TB_InvalidDateInfo"].ToString().Replace("[Date]", measure.StartDate.ToShortDateString().Substring(0, 6));
                    else
                        this.txtblkFutureDateMsg.Text = Application.Current.Resources["Analysis_TB_FutureDateInfo"].ToString().Replace("[Date]", measure.StartDate.ToShortDateString());
                    // Reached for a future start date or one in year 1904. The picker is left
                    // without a date, so Save reports the date as required until one is chosen.
                    this.stkFutureDate.Visibility = Visibility.Visible;
                }
                // Only the time of day is taken; the date parts of StartTime and EndTime are
                // dropped.
                txtStartTime.SelectedTime = Convert.ToDateTime(measure.StartTime).TimeOfDay;
                txtEndTime.SelectedTime = Convert.ToDateTime(measure.EndTime).TimeOfDay;

                //Validate to show empty values
                if (measure.SPO2MinVal == 0)
                    txtSpO2Min.Text = "";
                else
                    txtSpO2Min.Text = measure.SPO2MinVal.ToString();
                // A zero SpO2 minimum or maximum is shown as empty. Average and pulse are shown as
                // stored, even when zero.
                if (measure.SPO2MaxVal == 0)
                    txtSpO2Max.Text = "";
                else
                    txtSpO2Max.Text = measure.SPO2MaxVal.ToString();

                txtSpO2Avg.Text = measure.SPO2AvgVal.ToString();
                txtPulseMin.Text = measure.PulseAvgVal.ToString();

                //Validate to show comment with or without medication
                if (operationMode.Equals("MemoryUpdate", StringComparison.OrdinalIgnoreCase))
                {
                    // Memory readings show CommentWithMedication; stored readings show Comment.
                    txtComment.Text = measure.CommentWithMedication;
                }
                else
                {
                    txtComment.Text = measure.Comment;
                }

                //Update medication names
                UpdateMedicineNames();

            }

        }

        //Validate all controls
        private string ValidateAllControls()
        {
            bool checkDuration = false;
            validationMessage = string.Empty;

            // Required fields: the date text, start and end time in add mode only, SpO2 average
            // and pulse. Each missing field adds its label on a new line.
            if (dpDate.Text.Trim() == string.Empty)
            {
                validationMessage += "\n" + lblDate.Text;
            }
            // The pickers have no empty state: a new reading starts at 00:00, which is taken as
            // not chosen. An edited reading shows its stored times, so midnight is kept there.
            if (measure.IsAddMode && txtStartTime.SelectedTime == TimeSpan.Zero)
            {
                validationMessage += "\n" + lblStartTime.Text;
            }
            if (measure.IsAddMode && txtEndTime.SelectedTime == TimeSpan.Zero)
            {
                validationMessage += "\n" + lblEndTime.Text;
            }
            if (txtSpO2Avg.Text.Trim() == string.Empty)
            {
                validationMessage += "\n" + lblSpO2Avg.Text;
            }
            if (txtPulseMin.Text.Trim() == string.Empty)
            {
                validationMessage += "\n" + lblPulseMin.Text;
            }

            if (!string.IsNullOrEmpty(validationMessage))
            {
                // Prefixed once with the FieldsRequired resource; for example, missing average and
                // pulse give that text followed by the two labels, each on its own line.
                validationMessage = Application.Current.Resources["FieldsRequired"] + validationMessage + "\n";
            }

            // Range and consistency messages are collected here and appended after the
            // required-field block under a ValidValue heading.
            string value_message = string.Empty;
            //Date entered should not greater than current date
            if (dpDate.SelectedDate.HasValue)
            {
                // A future date message is placed before any other value message.
                if (dpDate.SelectedDate.Value.Date > DateTime.Now.Date)
                {
                    value_message = Application.Current.Resources["DateWarning"] + "\n" + value_message;
                }
            }

            // Compared as time of day, so 22:00 to 01:00 fails; a reading cannot cross midnight.
            if (txtEndTime.SelectedTime < txtStartTime.SelectedTime)
            {
                value_message += "\n" + Application.Current.Resources["validStartAndEndTime"];
            }
            //Sp02Min button must contain a value that is between 60 and 99  with(incl. edges, no decimals).
            if (txtSpO2Min.Text.Trim() != string.Empty && txtSpO2Min.Text.Trim() != "0")
            {
                // SpO2 values must be whole numbers from 60 to 99. Convert.ToInt32 expects digits
                // only, which the key and text-input filters are there to ensure.
                if (Convert.ToInt32(txtSpO2Min.Text) < 60 || Convert.ToInt32(txtSpO2Min.Text) > 99)
                {
                    value_message = value_message + "\n" + lblSpO2Min.Text + " " + Application.Current.Resources["Range"];
                    // Replace runs on the whole message, filling the [val1] placeholder from the
                    // Range resource with the SpO2 range text.
                    value_message = value_message.Replace("[val1]", Application.Current.Resources["validSpO2MinAndMaxRange"].ToString());
                }
            }
            else
            {
                // Empty or "0" counts as not entered and is normalised to an empty box, so the
                // min-max and average checks below skip it.
                txtSpO2Min.Text = "";
            }

            //Sp02Max button must contain a value that is between 60 and 99  with(incl. edges, no decimals).
            if (txtSpO2Max.Text.Trim() != string.Empty && txtSpO2Max.Text.Trim() != "0")
            {
                if (Convert.ToInt32(txtSpO2Max.Text) < 60 || Convert.ToInt32(txtSpO2Max.Text) > 99)
                {
                    value_message = value_message + "\n" + lblSpO2Max.Text + " " + Application.Current.Resources["Range"];
                    value_message = value_message.Replace("[val1]", Application.Current.Resources["validSpO2MinAndMaxRange"].ToString());
                }
                // Minimum above maximum, for example 95 and 90, adds the in-between message and
                // sets checkDuration.
                if (txtSpO2Min.Text.Trim() != string.Empty)
                {
                    if (Convert.ToInt32(txtSpO2Min.Text) > Convert.ToInt32(txtSpO2Max.Text))
                    {
                        value_message = value_message + "\n" + Application.Current.Resources["validSpo2AvgInBetweenSpo2MinAndSpo2Max"];
                        // checkDuration only stops the average check below from adding the same
                        // in-between message twice.
                        checkDuration = true;
                    }
                }
            }
            else
            {
                txtSpO2Max.Text = "";
            }

            //Sp02Avg button must contain a value that is between 60 and 99  with(incl. edges, no decimals).
            if (txtSpO2Avg.Text.Trim() != string.Empty)
            {
                if (Convert.ToInt32(txtSpO2Avg.Text) < 60 || Convert.ToInt32(txtSpO2Avg.Text) > 99)
                {
                    value_message = value_message + "\n" + lblSpO2Avg.Text + " " + Application.Current.Resources["Range"];
                    value_message = value_message.Replace("[val1]", Application.Current.Resources["validSpO2MinAndMaxRange"].ToString());
                }
                // The average is checked against min and max only when both are entered. For
                // example, min 92, max 95 and average 97 adds the in-between message, unless the
                // min-max check already did.
                if (txtSpO2Min.Text.Trim() != string.Empty && txtSpO2Max.Text.Trim() != string.Empty)
                {
                    if ((Convert.ToInt32(txtSpO2Avg.Text) > Convert.ToInt32(txtSpO2Max.Text)) || (Convert.ToInt32(txtSpO2Avg.Text) < Convert.ToInt32(txtSpO2Min.Text)))
                    {
                        if (!checkDuration)
                            value_message += "\n" + Application.Current.Resources["validSpo2AvgInBetweenSpo2MinAndSpo2Max"];
                    }
                }
            }
            else
            {
                txtSpO2Avg.Text = "";
            }

            //PulseMin button must contain a value that is between 40 and 199 with(incl. edges, no decimals).
            if (txtPulseMin.Text.Trim() != string.Empty)
            {
                // Pulse must be a whole number from 40 to 199; the placeholder is filled with the
                // pulse range text.
                if (Convert.ToInt32(txtPulseMin.Text) < 40 || Convert.ToInt32(txtPulseMin.Text) > 199)
                {
                    value_message = value_message + "\n" + lblPulseMin.Text + " " + Application.Current.Resources["Range"];
                    value_message = value_message.Replace("[val1]", Application.Current.Resources["validPulseRange"].ToString());
                }
            }
            if (!string.IsNullOrEmpty(value_message))
            {
                value_message = System.Environment.NewLine + Application.Current.Resources["ValidValue"] + value_message;
                validationMessage += value_message;
            }
            // Empty only when no required field is missing and no value message was added.
            return validationMessage;
        }

        //check if the values are changed
        public bool AskUserToDiscardChange()
        {
            // Sets operationMode to "Add" or "Edit" for the change check only; a "MemoryUpdate"
            // mode is put back afterwards, so a later save still stays in memory.
            string currentOperationMode = this.operationMode;
            // Temporarily setting "Add" or "Edit" also makes the GetValuesFromUserControl call on
            // the same line take the non-memory path.
            this.operationMode = measure.IsAddMode ? "Add" : "Edit";
            bool check = HelperMethods.CheckIfPulseOximeterMeasurementChanged(measure, GetValuesFromUserControl(), operationMode);
            this.operationMode = currentOperationMode;
            // Returns false only when changes exist and the user answers no to the discard prompt;
            // no change or a yes returns true.
            if (check == true)
            {
                var message = Application.Current.Resources["PageChangesDiscardMeasurements"].ToString();
                // The discard message's [val] placeholder is removed and [val1] becomes a line
                // break.
                message = message.Replace("[val]", string.Empty);
                message = message.Replace("[val1]", "\n");

                var res = App.ShowYesNoMsg(message, "");
                if (res == false)
                {
                    return false;
                }
            }
            return true;
        }

        //get values from controls
        public PulseOximeter GetValuesFromUserControl()
        {
            // Builds a new object each call and never changes measure, so it can be compared with
            // the original for change detection.
            PulseOximeter measurement;
            {
                PulseOximeter tempPulseOximeter = new PulseOximeter();
                tempPulseOximeter.PatientId = GeneralDeclaration.currentSelectedPatientId;
                // Convert.ToDateTime on an empty SelectedDate gives DateTime.MinValue; start and
                // end dates both take the picker's single day.
                tempPulseOximeter.MeasurementDate = Convert.ToDateTime(dpDate.SelectedDate); ;
                // Times carry a placeholder date: 14:30 becomes 01/01/0001 14:30.
                tempPulseOximeter.MeasurementTime = new DateTime().Add(txtStartTime.SelectedTime);
                tempPulseOximeter.StartDate = Convert.ToDateTime(dpDate.SelectedDate); ;
                tempPulseOximeter.EndDate = Convert.ToDateTime(dpDate.SelectedDate); ;
                tempPulseOximeter.StartTime = new DateTime().Add(txtStartTime.SelectedTime);
                tempPulseOximeter.EndTime = new DateTime().Add(txtEndTime.SelectedTime);
                // Uses durhh and durmm from the last time change, not the current pickers; both
                // are zero until a valid positive span has been picked.
                tempPulseOximeter.Duration = (HelperMethods.ConvertToInt(measurementService.convertHourMinuteToMinutes(durhh, durmm)));
                tempPulseOximeter.SPO2MaxVal = HelperMethods.ConvertToInt(txtSpO2Max.Text.Trim());
                tempPulseOximeter.SPO2MinVal = HelperMethods.ConvertToInt(txtSpO2Min.Text.Trim());
                tempPulseOximeter.SPO2AvgVal = HelperMethods.ConvertToInt(txtSpO2Avg.Text.Trim());
                tempPulseOximeter.PulseAvgVal = HelperMethods.ConvertToInt(txtPulseMin.Text.Trim());
                tempPulseOximeter.Comment = txtComment.Text.Trim();
                // A checkbox with no value counts as unchecked.
                tempPulseOximeter.IncludeInGraph = chkIncludeInGragh.IsChecked.GetValueOrDefault() == true ? true : false;
                // Attaches the list itself, so a later replacement of memoryUpdatedMedications
                // does not change an already built reading.
                tempPulseOximeter.MeasurementMedicationRefToInsert = memoryUpdatedMedications;
                measurement = tempPulseOximeter;

            }
            if (operationMode.Equals("MemoryUpdate", StringComparison.OrdinalIgnoreCase))
            {
                // The stored start time of day is kept so a changed start time can mark the
                // reading as updated by hand.
                TimeSpan originalTime = measure.MeasurementTime.Value.TimeOfDay;
                measurement.tempMeasurementID = measure.tempMeasurementID;
                measurement.POMeasurementId = measure.POMeasurementId;
                // In memory-update mode the stored start and end times keep their date and take
                // the picker times; a changed start time also sets IsUpdatedManually.
                measurement.StartTime = measure.StartTime.Date.Add(txtStartTime.SelectedTime);
                measurement.EndTime = measure.EndTime.Date.Add(txtEndTime.SelectedTime);
                measurement.PatientId = measure.PatientId;
                // Memory readings always get RevisionCount 1; their tempMeasurementID and
                // POMeasurementId come from measure.
                measurement.RevisionCount = 1;
                if (originalTime != txtStartTime.SelectedTime)
                    measurement.IsUpdatedManually = true;
            }
            else
            {
                // A new reading is marked added by hand with revision 1.
                if (measure.IsAddMode)
                {
                    measurement.IsAddedManually = true;
                    measurement.IsUpdatedManually = false;
                    measurement.Revision = 1;
                }
                else
                {
                    // For a device reading, the manual-update flag stays set once set; otherwise
                    // it is set when the start time text differs from measure.StartTime.
                    if (!measure.IsAddedManually)
                    {
                        if (measure.IsUpdatedManually)
                            measurement.IsUpdatedManually = true;
                        else
                        {
                            // The new time is formatted with the app's time format in English
                            // culture and compared as text with measure.StartTime's default
                            // string, so both must use the same format for an unchanged time to
                            // match.
                            if (measurement.MeasurementTime.HasValue && measurement.MeasurementTime.Value.ToString(GeneralMethods.TimeFormat(), GeneralDeclaration.englishCultureInfo) == measure.StartTime.ToString() && !measure.IsUpdatedManually)
                                measurement.IsUpdatedManually = false;
                            else
                                measurement.IsUpdatedManually = true;
                        }
                    }
                    else
                    {
                        // Readings added by hand are never flagged as updated by hand, whatever
                        // was edited.
                        if (measure.IsAddedManually)
                            measurement.IsUpdatedManually = false;
                        else
                            measurement.IsUpdatedManually = true;
                    }

                    measurement.IsAddedManually = measure.IsAddedManually;
                    measurement.POMeasurementId = measure.POMeasurementId;
                    // Every edit raises the revision by one, for example 3 becomes 4, and keeps
                    // the id, device and added-by-hand flag.
                    measurement.Revision = measure.Revision + 1;
                    measurement.DeviceId = measure.DeviceId;
                }

            }

            // The duration-setting id is looked up from the measurement time, the pulse-oximeter
            // class number and the patient.
            measurement.DeviceClassDurationSettingId = HelperMethods.GetDeviceClassDurationSettingId(measurement.MeasurementTime, Convert.ToInt32(DeviceClassName.PulseOximeter), measurement.PatientId);
            // Copies the stored Source; in add mode btnSave_Click overwrites it with a generated
            // one after this call.
            measurement.Source = measure.Source;

            return measurement;
        }

        /// <summary>
        /// Fills txtMedicine for Advanced-level patients only; for other levels the box and
        /// selectedMedication are left as they are.
        /// </summary>
        void UpdateMedicineNames()
        {
            if (GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                // Memory and unsaved readings take names from memoryUpdatedMedications; stored
                // readings filter the global reference cache by their POMeasurementId.
                if (operationMode == "MemoryUpdate")
                {
                    if (this.memoryUpdatedMedications != null)
                    {
                        selectedMedication = (from m in this.memoryUpdatedMedications
                                              select new MeasurementMedicationRef
                                              {
                                                  MedicationId = m.MedicationId,
                                                  MedicationName = m.MedicationName,
                                                  Dose = m.Dose,
                                                  HowOftenTaken = m.HowOftenTaken,
                                                  DoseDisplayValueOnly = m.DoseDisplayValueOnly
                                              }).ToList();
                    }
                }
                else
                {
                    if (measure != null && measure.POMeasurementId > 0)
                    {
                        if (GeneralDeclaration.measurementMedicationRefForCurrentUser != null)
                        {
                            // A null cache leaves selectedMedication unchanged from its previous
                            // value.
                            selectedMedication = (from m in GeneralDeclaration.measurementMedicationRefForCurrentUser.Where(m => m.POMeasurementID == measure.POMeasurementId)
                                                  select new MeasurementMedicationRef
                                                  {
                                                      MedicationId = m.MedicationId,
                                                      MedicationName = m.MedicationName,
                                                      Dose = m.Dose,
                                                      DoseUnit = m.DoseUnit,
                                                      HowOftenTaken = m.HowOftenTaken,
                                                      DoseDisplayValueOnly = m.DoseDisplayValueOnly
                                                  }).ToList();
                        }
                    }
                    else
                    {
                        if (this.memoryUpdatedMedications != null)
                        {
                            selectedMedication = (from m in this.memoryUpdatedMedications
                                                  select new MeasurementMedicationRef
                                                  {
                                                      MedicationId = m.MedicationId,
                                                      MedicationName = m.MedicationName,
                                                      Dose = m.Dose,
                                                      HowOftenTaken = m.HowOftenTaken,
                                                      DoseDisplayValueOnly = m.DoseDisplayValueOnly
                                                  }).ToList();
                        }
                    }
                }

                // Joins names with "; ", for example "A; B; C"; an empty list clears the box.
                var listMedicationNames = string.Empty;

                //create semicolon separated list of medication names
                foreach (MeasurementMedicationRef m in selectedMedication)
                {
                    if (!string.IsNullOrEmpty(listMedicationNames))
                        listMedicationNames += "; ";
                    listMedicationNames += m.MedicationName;
                }
                txtMedicine.Text = listMedicationNames;
            }
        }

        /// <summary>
        /// A start time of exactly 00:00 is taken as not chosen and resets the duration, just as
        /// when start is not before end.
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

        private void txtEndTime_SelectedTimeChanged(object sender, RoutedPropertyChangedEventArgs<TimeSpan> e)
        {
            // Only a positive span updates the duration; an equal or earlier end time resets it to
            // zero.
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

        public void DurationChange()
        {
            // The span between the pickers' times of day; public, so a negative span can occur
            // when called directly.
            TimeSpan duration = txtEndTime.SelectedTime - txtStartTime.SelectedTime;
            string startTime_EndTime = duration.ToString();
            // A negative TimeSpan string begins with "-" and gives a zero duration.
            if (startTime_EndTime.StartsWith("-"))
            {
                durhh = 0;
                durmm = 0;
            }
            else
            {
                string st = duration.ToString();
                // Reads hours and minutes from the "hh:mm:ss" text: 09:15 to 11:40 gives
                // "02:25:00", so durhh is 2 and durmm is 25.
                durHH = st.Substring(0, 2);
                durMM = st.Substring(3, 2);
                durhh = Convert.ToInt32(durHH);
                durmm = Convert.ToInt32(durMM);
            }

        }
        #endregion
    }
}
