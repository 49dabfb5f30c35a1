/*
 * Shows a modal WPF dialog that adds, edits or edits in memory a single glucose measurement for
 * the current patient. The caller sets operationMode and, outside Add mode,
 * glucoseMeasurementToInsert before the window loads. Loaded then fills the controls through
 * SetControlValues, and later time changes pick the meal block again. Save first runs
 * ValidateControls, then GetValuesFromUserControl builds a new entity from the form, which is
 * inserted or updated through GlucoseMeasurementService or, in MemoryEdit, only kept in the field;
 * success raises OnInsert or OnUpdate. Medication links picked in a chMeasurementMedicationRef
 * child dialog are kept in memoryUpdatedMedications or selectedMedication and listed by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using MilaBex.Service;
using static MilaBex.Core.Enums;
using MilaBex.Core;
using MilaBex.Client.HelperClasses;
using System.Windows.Input;
using MilaBex.Core.Entity;
namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for chAddEditGlucoseMeasurements.xaml
    /// </summary>
    public partial class chAddEditGlucoseMeasurements : Window
    {
        #region Public Variables

        /// <summary>
        /// Raised with a null sender and null args after a successful insert. It is invoked
        /// directly, so a handler must be attached before the user can save in Add mode, or the
        /// call throws.
        /// </summary>
        public event RoutedEventHandler OnInsert;
        /// <summary>
        /// Raised after a successful Edit update, after a MemoryEdit save, and on Cancel when the
        /// medication child dialog stored links. It is invoked directly, so a handler must be
        /// attached.
        /// </summary>
        public event RoutedEventHandler OnUpdate;

        /// <summary>
        /// Must be set before the window loads, because SetControlValues, validation, entity
        /// building and the medication link all branch on it.
        /// </summary>
        public OperationMode operationMode;
        /// <summary>
        ///  This object is used to store the already existing measure to check whether
        /// the data is modified
        /// </summary>
        public GlucoseMeasurement glucoseMeasurementToInsert;
        /// <summary>
        /// Rebuilt from empty on each ValidateControls call, so it only holds the result of the
        /// latest call.
        /// </summary>
        public string validationMessage;
        /// <summary>
        /// Created in the Loaded handler, so it is null until the window has loaded.
        /// </summary>
        public GlucoseMeasurementService glucoseMeasurementService;
        public bool invalidInput;
        /// <summary>
        /// Mirrors the stress slider value. Each of the three slider handlers writes it together
        /// with the label beside the slider.
        /// </summary>
        private double stressLevel;
        /// <summary>
        /// Set only after a save succeeds. The Closing handler then skips the unsaved-changes
        /// check. It must be set before DialogResult, because setting DialogResult closes the
        /// window at once.
        /// </summary>
        public bool isDataSaved;
        /// <summary>
        /// Holds the most recent child dialog, so the memory-update handlers can read its
        /// memoryUpdatedMeasurements after it raises an event.
        /// </summary>
        chMeasurementMedicationRef mmr;


        /// <summary>
        /// False while the Loaded handler fills the controls, so txtTime_SelectedTimeChanged does
        /// not replace the meal block restored from the stored setting with one derived from the
        /// time.
        /// </summary>
        public bool pageLoadCompleted = false;
        /// <summary>
        /// Links collected in memory for Add and MemoryEdit. An Add save passes this same list to
        /// the insert. The child dialog handlers replace it with a new list each time.
        /// </summary>
        public List<MeasurementMedicationRef> memoryUpdatedMedications = new List<MeasurementMedicationRef>();

        //for user level UpdateMedicineNames 
        private List<MeasurementMedicationRef> selectedMedication = new List<MeasurementMedicationRef>();
        public bool ShowMedicationLink = true;
        /// <summary>
        /// Set when the child dialog reports links written for an existing measurement. Cancel then
        /// still raises OnUpdate, even though nothing in this window was saved.
        /// </summary>
        private bool isMedicationUpdated = false;

        /// <summary>
        /// Add creates a new manual reading. Edit updates a stored reading. MemoryEdit changes only
        /// the entity held in memory, and this window writes nothing through the service.
        /// </summary>
        public enum OperationMode
        {
            Add,Edit,MemoryEdit
        }
        #endregion

        #region CTOR

        /// <summary>
        /// Constructor.
        /// </summary>
        public chAddEditGlucoseMeasurements()
        {
            // Must run first, because the handlers wired below touch the named controls.
            InitializeComponent();

            // Any exception from assigning the owner is ignored, so the dialog still opens without
            // an owner.
            try { Owner = Application.Current.MainWindow; }
            catch (Exception) { }           
            //Assign the Loaded Event
            this.Loaded += new RoutedEventHandler(chAddEditGlucoseMeasurements_Loaded);

            //Assign the Closing Event
            Closing += new CancelEventHandler(chAddEditGlucoseMeasurements_Closing);
        }
        #endregion

        #region Event

        /// <summary>
        /// This is called, when the window loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chAddEditGlucoseMeasurements_Loaded(object sender, RoutedEventArgs e)
        {
            // Re-armed at the start of load, in case the window loads again.
            pageLoadCompleted = false;
            this.txtTime.Is24Hours = GeneralDeclaration.settings.Is24Hours;
            glucoseMeasurementService = new GlucoseMeasurementService();
            // The tags hold the GlucoseUnit names. GetValuesFromUserControl copies the checked tag
            // into Unit, so the stored unit string matches the enum name.
            rdmgdl.Tag = GlucoseUnit.mg_dL.ToString();
            rdmmol.Tag = GlucoseUnit.mmol_L.ToString();

            // Publishes this instance and marks the current page as a child window. The Closing
            // handler resets the page to PageType.None.
            App.chGlucoseMeasurement = sender as chAddEditGlucoseMeasurements;
            App.SetCurrentPage(PageType.ChildWindow, null, App.chGlucoseMeasurement);

            // Runs before the unit radio buttons are checked. In Edit mode for a manual reading,
            // checking a unit then rewrites the sugar text from the stored value in that unit.
            SetControlValues();

            // Blocks calendar selection from tomorrow onward. SetControlValues assigns only dates
            // up to today, so this range never contains the selected date, which WPF would reject.
            dpDate.BlackoutDates.Add(new System.Windows.Controls.CalendarDateRange(DateTime.Today.Date.AddDays(1), DateTime.MaxValue.Date));


            // Checks the unit from the user's glucose settings. If it matches neither name, no
            // unit is checked: key filtering then allows decimals and GetValuesFromUserControl
            // sets neither Unit nor sugar values.
            if (GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit.Equals(GlucoseUnit.mg_dL.ToString()))
                rdmgdl.IsChecked = true;
            else if (GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit.Equals(GlucoseUnit.mmol_L.ToString()))
                rdmmol.IsChecked = true;

            // From here on, a time change picks the meal block again.
            pageLoadCompleted = true;

            // The user level is compared without regard to case. Only advanced users get the
            // medication link and the longer comment label.
            if (GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                txtblkComment.Text = Application.Current.Resources["GlucoseAddEdit_DG_Comment"].ToString();
                stkMedicationLink.Visibility = Visibility.Visible;
            }
            else
            {
                txtblkComment.Text = Application.Current.Resources["GlucoseAddEdit_DG_CommentBasic"].ToString();
                stkMedicationLink.Visibility = Visibility.Collapsed;
            }

        }

        /// <summary>
        /// This is called, when the window closing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chAddEditGlucoseMeasurements_Closing(object sender, CancelEventArgs e)
        {
            // After a successful save the window closes without asking about changes.
            if (isDataSaved)
            {
                App.SetCurrentPage(PageType.None);
            }
            else
            {
                // A true result lets the window close. A false result keeps it open, whatever the
                // variable name suggests.
                bool cancel = App.CheckForChanges(true);
                if (cancel == false)
                {
                    // Setting Cancel keeps the window open, including when the close came from
                    // setting DialogResult in Cancel or Save.
                    e.Cancel = true;  //to cancel the window closing
                }
                else
                    App.SetCurrentPage(PageType.None);
            }
        }

        /// <summary>
        /// This is called, when any key is pressed in the DatePicker control.
        /// Used to check whether the date typed is valid or not
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dpDate_KeyDown(object sender, KeyEventArgs e)
        {
            // Key filtering is left to the shared date-character rule.
            GeneralValidations.ValidDateCharacters(sender, e);
        }

        /// <summary>
        /// This is called, when the selected date is chaged in the DatePicker control
        /// In this method, a warning is shown if the selected date lies in the future
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dpDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // A future date only triggers a warning and stays selected. ValidateControls then adds
            // the DateWarning text again, which blocks the save.
            if (dpDate.SelectedDate.HasValue)
            {
                if (dpDate.SelectedDate.Value.Date > DateTime.Now.Date)
                {
                    App.ShowErrorMsgWithResult(Application.Current.Resources["DateWarning"].ToString());
                }
            }
        }

        /// <summary>
        /// Validate the numbers entered for the sugar level in the TextBox
        /// </summary>
        /// <param name="sender">TextBox for which validation is needed</param>
        /// <param name="e">Event args</param>
        private void txtSugarLevel_KeyDown(object sender, KeyEventArgs e)
        {
            // In mg/dL only whole numbers are allowed. In mmol/L, or when no unit is checked,
            // decimals are allowed.
            if (rdmgdl.IsChecked.HasValue && rdmgdl.IsChecked.Value)
            {
                GeneralValidations.ValidNumbers(sender, e);
            }
            else
            {
                GeneralValidations.ValidDecimal(sender, e);
            }
        }

        /// <summary>
        /// Validate the characters entered for the Sugar Level input, it should be valid and numeric
        /// </summary>
        /// <param name="sender">Sugar level TextBox</param>
        /// <param name="e">Event args</param>
        private void txtSugarLevel_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled drops the typed text, so text with any character that
            // AreAllValidChars rejects never reaches the box.
            e.Handled = !GeneralValidations.AreAllValidChars(e.Text);
        }
        /// <summary>
        /// Add the Glucose measurement for the currently selected patient id
        /// </summary>
        /// <param name="sender">Save button object</param>
        /// <param name="e">Event args</param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // An empty result means every required field and range check passed.
            string str = ValidateControls();
            if (string.IsNullOrEmpty(str))
            {
                // SelectedDate.Value is safe here because validation demands a selected date.
                GeneralDeclaration.CurrentSelectedMeasurementDate = dpDate.SelectedDate.Value;
                // Replaces the field with a new entity built from the form. In Edit mode the
                // original's ID, Source and revision data have already been carried into it.
                glucoseMeasurementToInsert = GetValuesFromUserControl();

                if (operationMode == OperationMode.Add)
                {

                    //Generate the souce value if the operation performed is an insert
                    glucoseMeasurementToInsert.Source = GeneralMethods.GenerateSource(
                          SoftwarePrefix.PC.ToString(),
                          GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(),
                          GeneralDeclaration.currentPatientDetails.DeviceId, TablePrefix.GLM.ToString(),
                          new MilaBex.Service.CommonService().GetLastUsedIdentity(
                          glucoseMeasurementToInsert.PatientId, MedicationTableList.GlucoseMeasurement.ToString()).Counter);


                    glucoseMeasurementToInsert.MeasurementMedicationRefToInsert = new List<MeasurementMedicationRef>();
                    // The entity carries the same list object collected from the child dialog, not
                    // a copy.
                    glucoseMeasurementToInsert.MeasurementMedicationRefToInsert = memoryUpdatedMedications;

                    // The service reports through strings. Only these two exact texts count as
                    // failures, and any other result counts as success.
                    string returnResult = glucoseMeasurementService.InsertManualGlucoseMeasurement(glucoseMeasurementToInsert);

                    // Reloads the medication reference data after every insert attempt, whether it
                    // succeeded or not.
                    HelperClass hc = new HelperClass();
                    hc.SelectMedicationForAllUsers(MedicationDataType.MedicationRef);

                    if (returnResult == "Duplicate record found.")
                        App.ShowWarningMsg(Application.Current.Resources["DuplicateMessage"].ToString());
                    else if (returnResult == "Error occurred.")
                        App.ShowWarningMsg(Application.Current.Resources["WarningMessage"].ToString());
                    else
                    {
                        App.ShowOkMsg(Application.Current.Resources["AddMeasurementSuccess"].ToString());
                        isDataSaved = true;
                        // DialogResult is false even on success, so callers learn of the save
                        // through OnInsert or OnUpdate, not through ShowDialog's return value.
                        DialogResult = false;

                        this.OnInsert(null, null);

                    }
                }
                else
                {
                    // The update source is derived from the original Source, which
                    // GetValuesFromUserControl copied into the new entity.
                    if (operationMode == OperationMode.Edit)
                    {
                        //this is used to generate the update source value
                        glucoseMeasurementToInsert.UpdatedSource = GeneralMethods.UpdateSource(
                            SoftwarePrefix.PC.ToString(),
                            GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(),
                            GeneralDeclaration.currentPatientDetails.DeviceId,
                            glucoseMeasurementToInsert.Source);

                        
                        // Uses the same two failure strings as the insert path. Any other result
                        // is treated as success.
                        string returnResult = glucoseMeasurementService.UpdateManualGlucoseMeasurement(glucoseMeasurementToInsert);

                        if (returnResult == "Duplicate record found.")
                        {
                            App.ShowWarningMsg(Application.Current.Resources["DuplicateMessage"].ToString());
                        }
                        else if (returnResult == "Error occurred.")
                        {
                            App.ShowWarningMsg(Application.Current.Resources["WarningMessage"].ToString());
                        }
                        else
                        {
                            App.ShowOkMsg(Application.Current.Resources["UpdateMeasurementSuccess"].ToString());
                            isDataSaved = true;
                            DialogResult = false;
                            this.OnUpdate(null, null);
                        }
                    
                           
                    }
                    else if (operationMode == OperationMode.MemoryEdit)
                    {
                        // Nothing is persisted here. The new values are left in
                        // glucoseMeasurementToInsert when OnUpdate fires.
                        isDataSaved = true;
                        DialogResult = false;
                        this.OnUpdate(null, null);
                    }
                }
            }
            else
            {

                // The message already lists every failing field, one per line.
                App.ShowWarningMsg(str);
            }
        }

        /// <summary>
        /// This is called, when the close button is clicked. The window is closed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Links written by the child dialog stay stored even on Cancel, so subscribers are
            // still told.
            if (isMedicationUpdated)
                this.OnUpdate(null, null);

            // Closes the window, which runs the Closing check. That check may keep the window open
            // after OnUpdate has already fired.
            DialogResult = false;
        }

        private void lnkChooseMedicine_Click(object sender, RoutedEventArgs e)
        {

            HelperClass hc = new HelperClass();
            // Loads medication data for the patient only when an entity with a positive PatientId
            // is set. Otherwise the existing data is used.
            if (glucoseMeasurementToInsert != null && glucoseMeasurementToInsert.PatientId > 0)
                hc.SelectMedicationAndMedicationRefByPatientId(glucoseMeasurementToInsert.PatientId);

            bool medicationsPresentForUser = hc.CheckIfMedicationExistsForCurrentUser();

            if (medicationsPresentForUser)
            {
                // A new child dialog is made on every click and kept in the field for the event
                // handlers.
                mmr = new chMeasurementMedicationRef();
                mmr.parentDeviceClass = DeviceClassName.BloodGlucoseMonitor;
                
                // Edit maps to the child's Add mode with this measurement's ID and the current
                // selectedMedication. Add maps to MemoryEdit and MemoryEdit maps to DataTransfer,
                // both working on memoryUpdatedMedications.
                if (operationMode == OperationMode.Edit)
                {
                    mmr.selectedMedications = selectedMedication;
                    mmr.measurementID = glucoseMeasurementToInsert.GlucoseMeasurementID;
                    mmr.operationMode = chMeasurementMedicationRef.OperationMode.Add;
                }
                else if (operationMode == OperationMode.Add)
                {
                    mmr.selectedMedications = memoryUpdatedMedications;
                    mmr.operationMode = chMeasurementMedicationRef.OperationMode.MemoryEdit;
                }
                else if (operationMode == OperationMode.MemoryEdit)
                {
                    mmr.selectedMedications = memoryUpdatedMedications;
                    mmr.operationMode = chMeasurementMedicationRef.OperationMode.DataTransfer;
                }
                // Only one of these events applies to each child mode. Each handler rebuilds or
                // refreshes the list of medicine names.
                mmr.OnMemoryUpdate += new RoutedEventHandler(chGlucoseEditData_OnMemoryUpdate);
                mmr.OnDataTransferMemoryUpdate += new RoutedEventHandler(chGlucoseEditData_OnDataTransferMemoryUpdate);
                mmr.OnInsert += new RoutedEventHandler(chGlucoseEditData_OnInsert);
                // Modal, so the handlers run before this call returns.
                mmr.ShowDialog();
                
            }
            else
            {
                App.ShowWarningMsg(Application.Current.Resources["NoMedicationError"].ToString());
            }


        }
        
        #endregion

        #region Method

        /// <summary>
        /// Only for manual readings in Edit mode, and only when the box is not empty, the typed
        /// text is replaced by the stored mg/dL value with no decimals. For example, a stored 99
        /// shows as "99", and unsaved typing is lost. In Add mode the number stays as typed.
        /// </summary>
        private void rdmgdl_Checked(object sender, RoutedEventArgs e)
        {
            if (operationMode == OperationMode.Edit && glucoseMeasurementToInsert.IsAddedManually)
            {
                if (!txtSugarLevel.Text.Trim().Equals(string.Empty))
                {
                    txtSugarLevel.Text = glucoseMeasurementToInsert.SugarLevelMgDL.ToString("N0", GeneralDeclaration.CurrentAppCultureInfo);
                }
            }
        }

        /// <summary>
        /// Shows the stored mmol/L value with one decimal. For example, a stored 5.46 shows as
        /// "5.5".
        /// </summary>
        private void rdmmol_Checked(object sender, RoutedEventArgs e)
        {
            if (operationMode == OperationMode.Edit && glucoseMeasurementToInsert.IsAddedManually)
            {
                if (!txtSugarLevel.Text.Trim().Equals(string.Empty))
                {
                    txtSugarLevel.Text = glucoseMeasurementToInsert.SugarLevelMMOLL.ToString("N1", GeneralDeclaration.CurrentAppCultureInfo);
                }
            }
        }

        /// <summary>
        /// Bedtime forces the None marking and disables pre-meal and post-meal. The general mark
        /// stays available.
        /// </summary>
        private void rdBedTime_Checked(object sender, RoutedEventArgs e)
        {
            rdNone.IsChecked = true;
            rdPreMeal.IsEnabled = false;
            rdPostMeal.IsEnabled = false;
        }

        /// <summary>
        /// Leaving bedtime always selects pre-meal, whatever marking was chosen before.
        /// </summary>
        private void rdBedTime_Unchecked(object sender, RoutedEventArgs e)
        {
            rdPreMeal.IsChecked = true;
            rdPreMeal.IsEnabled = true;
            rdPostMeal.IsEnabled = true;
        }

        /// <summary>
        /// The three slider handlers do the same thing, so the label follows the value whichever
        /// event fires.
        /// </summary>
        private void sldStressLevel_SelectionChanged(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            stressLevel = sldStressLevel.Value;
            // Convert.ToString of a double uses the current culture's decimal separator.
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
        /// Used to set the values when the window is loaded
        /// </summary>
        public void SetControlValues()
        {
            // Any exception is passed to HandleError, which can leave the form partly filled.
            try
            {
                // Add starts from defaults: included in the graph, marking None and the manually
                // added badge.
                if (operationMode == OperationMode.Add)
                {
                    Title = Application.Current.Resources["GlucoseAddEdit_TT_AddMeasurement"].ToString();   //Add Glucose Measurement

                    txtblkManuallyAdded.Text = Application.Current.Resources["GlucoseAddEdit_TB_ManuallyAdded"].ToString();
                    txtblkManuallyAdded.Visibility = Visibility.Visible;
                    imgManuallyAdded.Visibility = Visibility.Visible;

                    chkIncludeInGragh.IsChecked = true;

                    rdNone.IsChecked = true;
                }
                else
                {

                    // Edit and MemoryEdit need glucoseMeasurementToInsert. Without it, the first
                    // use throws and the error is caught below.
                    Title = Application.Current.Resources["GlucoseAddEdit_TT_UpdateMeasurement"].ToString();   //Update Glucose Measurement

                    chkIncludeInGragh.IsChecked = glucoseMeasurementToInsert.IncludeInGraph;

                   // A future date is not put in the picker, so it cannot clash with the blackout
                   // range. It is shown as a message instead, which leaves the date empty and
                   // required on save.
                   if (glucoseMeasurementToInsert.MeasurementDate.Date <= DateTime.Now.Date)
                        dpDate.SelectedDate = glucoseMeasurementToInsert.MeasurementDate;
                    else
                    {
                        stkFutureDate.Visibility = Visibility.Visible;
                        // The [Date] placeholder in the resource text is replaced with the short
                        // date form.
                        txtblkFutureDateMsg.Text = Application.Current.Resources["GlucoseAddEdit_TB_FutureDateInfo"].ToString().Replace("[Date]", glucoseMeasurementToInsert.MeasurementDate.ToShortDateString());
                    }

                    // Only the time of day of the converted value is used.
                    txtTime.SelectedTime = Convert.ToDateTime(glucoseMeasurementToInsert.Time).TimeOfDay;

                    // Shown in the unit from the settings. The Loaded handler may reformat it when
                    // it checks a unit radio button.
                    txtSugarLevel.Text = glucoseMeasurementToInsert.SugarLevelStringForSettingsUnit;
                    txthBA1c.Text = Convert.ToString(glucoseMeasurementToInsert.strhBA1c);
                    txtBreadUnits.Text = Convert.ToString(glucoseMeasurementToInsert.strBreadUnits);
                    txtInsulin.Text = Convert.ToString(glucoseMeasurementToInsert.strInsulin);
                    txtInsulinLong.Text = Convert.ToString(glucoseMeasurementToInsert.strInsulinLong);

                    // For device readings the unit and sugar value are locked. The badge says
                    // manually updated and appears only if the reading was already changed by
                    // hand.
                    if (glucoseMeasurementToInsert.IsAddedManually == false)
                    {
                        EnableDisableControls(false);
                        txtblkManuallyAdded.Text = Application.Current.Resources["GlucoseAddEdit_TB_ManuallyUpdated"].ToString();
                        if (glucoseMeasurementToInsert.IsUpdatedManually)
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
                        // Manual entries unlock the unit and sugar controls again.
                        EnableDisableControls();
                        txtblkManuallyAdded.Text = Application.Current.Resources["GlucoseAddEdit_TB_ManuallyAdded"].ToString();
                        txtblkManuallyAdded.Visibility = Visibility.Visible;
                        imgManuallyAdded.Visibility = Visibility.Visible;
                    }

                    // Defaults to Bedtime when no duration setting has a matching ID. With several
                    // matches, the last one wins. Enum.Parse throws on an unknown name, and that
                    // error is caught below.
                    SettingsGlucoseTimeBlocks Gluc_Diurnal = SettingsGlucoseTimeBlocks.Bedtime;
                    foreach (DeviceClassDurationSettings durSettings in GeneralDeclaration.DurationSettingsForCurrentUser)
                    {
                        if (durSettings.DeviceClassDurationSettingID == glucoseMeasurementToInsert.DeviceClassDurationSettingId)
                            Gluc_Diurnal = (SettingsGlucoseTimeBlocks)Enum.Parse(typeof(SettingsGlucoseTimeBlocks), durSettings.Duration);
                    }

                    // Any other parsed block, such as None, falls back to Breakfast.
                    if (Gluc_Diurnal == SettingsGlucoseTimeBlocks.Breakfast) rdBreakfast.IsChecked = true;
                    else if (Gluc_Diurnal == SettingsGlucoseTimeBlocks.Lunch) rdLunch.IsChecked = true;
                    else if (Gluc_Diurnal == SettingsGlucoseTimeBlocks.Dinner) rdDinner.IsChecked = true;
                    else if (Gluc_Diurnal == SettingsGlucoseTimeBlocks.Bedtime) rdBedTime.IsChecked = true;
                    else rdBreakfast.IsChecked = true;

                    // Runs after the block radio buttons, so a stored marking overrides the None
                    // that checking Bedtime forced. A value that matches none of these leaves the
                    // current choice.
                    if (glucoseMeasurementToInsert.Marking == Convert.ToInt16(GlucoseMealTiming.Pre)) rdPreMeal.IsChecked = true;
                    else if (glucoseMeasurementToInsert.Marking == Convert.ToInt16(GlucoseMealTiming.Post)) rdPostMeal.IsChecked = true;
                    else if (glucoseMeasurementToInsert.Marking == Convert.ToInt16(GlucoseMealTiming.GeneralMark)) rdGeneralMark.IsChecked = true;
                    else if (glucoseMeasurementToInsert.Marking == Convert.ToInt16(GlucoseMealTiming.None)) rdNone.IsChecked = true;

                    txtComment.Text = glucoseMeasurementToInsert.Comment;

                    // Fills the medicine names for advanced users from the cached links of this
                    // measurement or from the in-memory list.
                    UpdateMedicineNames();
                }
            }
            catch (Exception err)
            {
                GeneralMethods.HandleError(err);
            }
        }

        /// <summary>
        /// This method is used to validate the values enteed for the glucose measures
        /// </summary>
        /// <returns>Validation message</returns>
        public string ValidateControls()
        {
            // Works in two phases: required fields are checked first and returned early, then
            // format and range checks run.
            validationMessage = string.Empty;
            // The date counts as missing when nothing is selected or when the picker text is
            // blank.
            if (!(dpDate.SelectedDate.HasValue) || dpDate.Text.Trim().Equals(string.Empty))
                validationMessage += "\n" + txtblkDate.Text;

            // This relies on the string form of SelectedTime being empty when no time is chosen.
            if (txtTime.SelectedTime.ToString().Trim().Equals(string.Empty))
                validationMessage += "\n" + txtblkTime.Text;

            if (txtSugarLevel.Text.Trim().Equals(string.Empty))
                validationMessage += "\n" + txtblkSugarLevel.Text;


            // A null IsChecked negates to null, which ?? turns into false, so an undecided radio
            // button counts as chosen.
            if ((!rdBreakfast.IsChecked ?? false) && (!rdLunch.IsChecked ?? false) && (!rdDinner.IsChecked ?? false) && (!rdBedTime.IsChecked ?? false))
                validationMessage += "\n" + txtblkDuration.Text;

            if (!string.IsNullOrEmpty(validationMessage))
            {
                // The FieldsRequired heading is followed by each missing field's label on its own
                // line.
                validationMessage = Application.Current.Resources["FieldsRequired"] + validationMessage;
                return validationMessage;
            }
            else
            {
                #region Validate that Date is not the future

                // Despite its name, this collects range failures as well as the future-date
                // warning. Text that will not parse goes into validationMessage instead.
                string futureDateValidation = string.Empty;

                if (dpDate.SelectedDate.HasValue)
                {
                    if (dpDate.SelectedDate.Value.Date > DateTime.Now.Date)
                        futureDateValidation = Application.Current.Resources["DateWarning"] + "\n" + futureDateValidation;
                }
                #endregion

                double intValue = 0;
                int IntValue = 0;
                string strBreadUnitRange = string.Empty;
                string valInsulinRange = string.Empty;
                string validInsulinLongRange = string.Empty;
                string validInsulinShortRange = string.Empty;


                // Format and range checks apply only to Add mode and manual readings. Device
                // readings skip them all, including hBA1c, bread units and insulin.
                if (operationMode == OperationMode.Add || glucoseMeasurementToInsert.IsAddedManually)
                {
                    // double.TryParse uses the current culture, so the decimal separator follows
                    // the system settings.
                    if (double.TryParse(txtSugarLevel.Text, out intValue))
                    {
                        if (rdmgdl.IsChecked.HasValue && rdmgdl.IsChecked.Value == true)
                        {
                            try
                            {
                                // mg/dL must be a whole number from 20 to 630. For example, "12"
                                // fails the range, and "120.5" parses as a double but
                                // Convert.ToInt32 throws, so the catch reports the same range
                                // message.
                                if (Convert.ToInt32(txtSugarLevel.Text) < 20 || Convert.ToInt32(txtSugarLevel.Text) > 630)
                                {
                                    futureDateValidation = futureDateValidation + "\n" + txtblkSugarLevel.Text + " " + Application.Current.Resources["Range"] + "\n";
                                    // Replaces the [val1] placeholder with the allowed range text.
                                    // Earlier placeholders were already replaced, so only the
                                    // newly added one changes.
                                    futureDateValidation = futureDateValidation.Replace("[val1]", Application.Current.Resources["validSugarmgdlRange"].ToString());
                                }
                            }
                            catch (Exception err)
                            {
                                futureDateValidation = futureDateValidation + "\n" + txtblkSugarLevel.Text + " " + Application.Current.Resources["Range"] + "\n";
                                futureDateValidation = futureDateValidation.Replace("[val1]", Application.Current.Resources["validSugarmgdlRange"].ToString());

                            }
                        }
                        else
                        {
                            // mmol/L must lie from 1.1 to 35. For example, 0.9 fails. TryParse has
                            // already succeeded with the same culture, so these conversions do not
                            // throw.
                            if (Convert.ToDouble(txtSugarLevel.Text) < 1.1 || Convert.ToDouble(txtSugarLevel.Text) > 35)
                            {
                                futureDateValidation = futureDateValidation + "\n" + txtblkSugarLevel.Text + " " + Application.Current.Resources["Range"] + "\n";
                                futureDateValidation = futureDateValidation.Replace("[val1]", Application.Current.Resources["validSugarmmolRange"].ToString());
                            }
                        }
                    }
                    else
                    {
                        // Text that is not a number is reported under a ValidValue heading with
                        // the sugar label, rather than as a range problem.
                        strBreadUnitRange = "\n" + txtblkSugarLevel.Text;
                        strBreadUnitRange = Environment.NewLine + Application.Current.Resources["ValidValue"] + strBreadUnitRange;
                        validationMessage = validationMessage + strBreadUnitRange;
                    }

                    if (txthBA1c.Text.Trim() != string.Empty)
                    {
                        if (double.TryParse(txthBA1c.Text, out intValue))
                        {
                            try
                            {
                                // hBA1c must lie from 4.0 to 13.9, and a blank box is skipped.
                                if (Convert.ToDouble(txthBA1c.Text) < 4.0 || Convert.ToDouble(txthBA1c.Text) > 13.9)
                                {
                                    futureDateValidation = futureDateValidation + "\n" + txtblkhBA1c.Text + " " + Application.Current.Resources["Range"] + "\n";
                                    futureDateValidation = futureDateValidation.Replace("[val1]", Application.Current.Resources["validhBA1cRange"].ToString());
                                }
                            }
                            catch (Exception err)
                            {
                                futureDateValidation = futureDateValidation + "\n" + txtblkhBA1c.Text + " " + Application.Current.Resources["Range"] + "\n";
                                futureDateValidation = futureDateValidation.Replace("[val1]", Application.Current.Resources["validhBA1cRange"].ToString());
                            }
                        }
                        else
                        {
                            valInsulinRange = "\n" + txtblkhBA1c.Text;
                            valInsulinRange = Environment.NewLine + Application.Current.Resources["ValidValue"] + valInsulinRange;
                            validationMessage = validationMessage + valInsulinRange;
                        }
                    }

                    if (txtBreadUnits.Text.Trim() != string.Empty)
                    {
                        // Bread units must parse as a whole number and lie from 1 to 40. For
                        // example, "2.5" fails int.TryParse and is reported as an invalid value.
                        if (int.TryParse(txtBreadUnits.Text, out IntValue))
                        {
                            try
                            {
                                if (Convert.ToDouble(txtBreadUnits.Text) < 1 || Convert.ToDouble(txtBreadUnits.Text) > 40)
                                {
                                    futureDateValidation = futureDateValidation + "\n" + txtblkBreadUnits.Text + " " + Application.Current.Resources["Range"] + "\n";
                                    futureDateValidation = futureDateValidation.Replace("[val1]", Application.Current.Resources["validBreadUnitRange"].ToString());
                                }
                            }
                            catch (Exception err)
                            {
                                futureDateValidation = futureDateValidation + "\n" + txtblkBreadUnits.Text + " " + Application.Current.Resources["Range"] + "\n";
                                futureDateValidation = futureDateValidation.Replace("[val1]", Application.Current.Resources["validBreadUnitRange"].ToString());
                            }
                        }
                        else
                        {
                            valInsulinRange = "\n" + txtblkBreadUnits.Text;
                            valInsulinRange = Environment.NewLine + Application.Current.Resources["ValidValue"] + valInsulinRange;
                            validationMessage = validationMessage + valInsulinRange;

                        }
                    }

                    if (txtInsulin.Text.Trim() != string.Empty)
                    {
                        if (double.TryParse(txtInsulin.Text, out intValue))
                        {
                            try
                            {
                                // Short insulin must lie from 0.5 to 50.5 units.
                                if (Convert.ToDouble(txtInsulin.Text) < 0.5 || Convert.ToDouble(txtInsulin.Text) > 50.5)
                                {
                                    futureDateValidation = futureDateValidation + "\n" + txtblkInsulin.Text + " " + Application.Current.Resources["Range"] + "\n";
                                    futureDateValidation = futureDateValidation.Replace("[val1]", Application.Current.Resources["validInsulinRange"].ToString());
                                }
                            }
                            catch (Exception err)
                            {
                                futureDateValidation = futureDateValidation + "\n" + txtblkInsulin.Text + " " + Application.Current.Resources["Range"] + "\n";
                                futureDateValidation = futureDateValidation.Replace("[val1]", Application.Current.Resources["validInsulinRange"].ToString());
                            }
                        }
                        else
                        {
                            validInsulinShortRange = "\n" + txtblkInsulin.Text;
                            validInsulinShortRange = Environment.NewLine + Application.Current.Resources["ValidValue"] + validInsulinShortRange;
                            validationMessage = validationMessage + validInsulinShortRange;
                        }
                    }

                    if (txtInsulinLong.Text.Trim() != string.Empty)
                    {
                        if (double.TryParse(txtInsulinLong.Text, out intValue))
                        {
                            try
                            {
                                // Long insulin uses the same 0.5 to 50.5 range and the same range
                                // resource as short insulin.
                                if (Convert.ToDouble(txtInsulinLong.Text) < 0.5 || Convert.ToDouble(txtInsulinLong.Text) > 50.5)
                                {
                                    futureDateValidation = futureDateValidation + "\n" + txtblkInsulinLong.Text + " " + Application.Current.Resources["Range"] + "\n";
                                    futureDateValidation = futureDateValidation.Replace("[val1]", Application.Current.Resources["validInsulinRange"].ToString());
                                }
                            }
                            catch (Exception err)
                            {
                                futureDateValidation = futureDateValidation + "\n" + txtblkInsulinLong.Text + " " + Application.Current.Resources["Range"] + "\n";
                                futureDateValidation = futureDateValidation.Replace("[val1]", Application.Current.Resources["validInsulinRange"].ToString());
                            }
                        }
                        else
                        {
                            validInsulinLongRange = "\n" + txtblkInsulinLong.Text;
                            validInsulinLongRange = Environment.NewLine + Application.Current.Resources["ValidValue"] + validInsulinLongRange;
                            validationMessage = validationMessage + validInsulinLongRange;
                        }
                    }
                }
                // All range problems share one ValidValue heading, placed after any invalid-value
                // lines.
                if (!string.IsNullOrEmpty(futureDateValidation))
                {
                    futureDateValidation = Environment.NewLine + Application.Current.Resources["ValidValue"] + futureDateValidation;
                    validationMessage = validationMessage + futureDateValidation;
                }

                // Empty means the form may be saved.
                return validationMessage;
            }
        }
        
        /// <summary>
        /// Method used to enable and disable the sugar level conltrol
        /// </summary>
        /// <param name="doDisable">True, if the control need to be enabled</param>
        public void EnableDisableControls(bool doDisable = true)
        {
            // Passing false disables both unit radio buttons and makes the sugar box read-only.
            // The default, true, reverses that.
            rdmgdl.IsEnabled = doDisable;
            rdmmol.IsEnabled = doDisable;
            txtSugarLevel.IsReadOnly = !doDisable;
        }

        public void ChangesForAdvanceLevelUser()
        {
            // Advanced users keep the stress level controls. For any other level, or when no
            // patient details are loaded, both stress borders are hidden.
            if (GeneralDeclaration.currentPatientDetails != null && GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(),StringComparison.InvariantCultureIgnoreCase))
            {
            }
            else
            {
                brdStressLevelValue.Visibility = Visibility.Collapsed;
                brdStrssLevel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// This is used to read the values from the UI control for glucose measurement
        /// </summary>
        /// <returns>Populated GlucoseMeasurement entity</returns>
        public GlucoseMeasurement GetValuesFromUserControl()
        {
            // Always builds a new entity instead of changing the existing one. A missing date
            // converts to DateTime.MinValue, and the time is added to year one, so 14:30 gives
            // 0001-01-01 14:30.
            GlucoseMeasurement glucoseMeasurement = new GlucoseMeasurement()
            {
                PatientId = GeneralDeclaration.currentSelectedPatientId,
                MeasurementDate = Convert.ToDateTime(dpDate.SelectedDate),
                MeasurementTime = (new DateTime() + txtTime.SelectedTime)

            };

            // Device readings keep their stored sugar values and unit. The extra fields are still
            // taken from the form. Text that validation did not check is kept only if it parses.
            if (operationMode != OperationMode.Add && !glucoseMeasurementToInsert.IsAddedManually)
            {

                glucoseMeasurement.SugarLevelMgDL = glucoseMeasurementToInsert.SugarLevelMgDL;
                glucoseMeasurement.SugarLevelMMOLL = glucoseMeasurementToInsert.SugarLevelMMOLL;
                glucoseMeasurement.Unit = glucoseMeasurementToInsert.Unit;

                // decimal.TryParse and int.TryParse use the current culture, and text that fails
                // leaves the field at its default.
                decimal parsedValue;
                int parsedUnits;
                if (txthBA1c.Text.Trim() != "" && decimal.TryParse(txthBA1c.Text.Trim(), out parsedValue))
                {
                    glucoseMeasurement.hBA1c = parsedValue;
                }
                if (txtBreadUnits.Text.Trim() != "" && int.TryParse(txtBreadUnits.Text.Trim(), out parsedUnits))
                {
                    glucoseMeasurement.BreadUnits = parsedUnits;
                }
                if (txtInsulin.Text.Trim() != "" && decimal.TryParse(txtInsulin.Text.Trim(), out parsedValue))
                {
                    glucoseMeasurement.Insulin = parsedValue;
                }
                if (txtInsulinLong.Text.Trim() != "" && decimal.TryParse(txtInsulinLong.Text.Trim(), out parsedValue))
                {
                    glucoseMeasurement.InsulinLong = parsedValue;
                }

            }
            else
            {

                // Sets the unit from the checked radio button's tag. If neither is checked, Unit,
                // the sugar values and the extra fields stay unset.
                if (rdmgdl.IsChecked == true)
                {
                    glucoseMeasurement.Unit = rdmgdl.Tag.ToString();
                    // Compares with the new entity's initial value, so the block runs unless the
                    // text converts to that same value. The extra fields are read only inside this
                    // block.
                    if (glucoseMeasurement.SugarLevelMgDL != HelperMethods.ConvertToDecimal(txtSugarLevel.Text.Trim()))
                    {
                        // Convert.ToDecimal throws on text that will not parse. On the save path,
                        // validation has already checked these formats for Add and manual entries.
                        glucoseMeasurement.SugarLevelMgDL = Convert.ToDecimal(txtSugarLevel.Text.Trim());
                        // The other unit is computed from the typed value, so the entity always
                        // stores both units.
                        glucoseMeasurement.SugarLevelMMOLL = GeneralMethods.ConvertMGDLtoMMOL(Convert.ToDecimal(txtSugarLevel.Text, GeneralDeclaration.CurrentAppCultureInfo));
                        if (txthBA1c.Text.Trim() != "")
                        {
                            glucoseMeasurement.hBA1c = Convert.ToDecimal(txthBA1c.Text.Trim());
                        }
                        if (txtBreadUnits.Text.Trim() != "")
                        {
                            glucoseMeasurement.BreadUnits = Convert.ToInt32(txtBreadUnits.Text.Trim());
                        }
                        if (txtInsulin.Text.Trim() != "")
                        {
                            glucoseMeasurement.Insulin = Convert.ToDecimal(txtInsulin.Text.Trim());
                        }
                        if (txtInsulinLong.Text.Trim() != "")
                        {
                            glucoseMeasurement.InsulinLong = Convert.ToDecimal(txtInsulinLong.Text.Trim());
                        }
                    }


                }
                else if (rdmmol.IsChecked == true)
                {
                    // Mirrors the mg/dL branch with the roles of the two units swapped.
                    glucoseMeasurement.Unit = rdmmol.Tag.ToString();
                    if (glucoseMeasurement.SugarLevelMMOLL != HelperMethods.ConvertToDecimal(txtSugarLevel.Text.Trim()))
                    {
                        glucoseMeasurement.SugarLevelMMOLL = Convert.ToDecimal(txtSugarLevel.Text.Trim());
                        glucoseMeasurement.SugarLevelMgDL = GeneralMethods.ConvertMMOLtoMGDL(Convert.ToDecimal(txtSugarLevel.Text, GeneralDeclaration.CurrentAppCultureInfo));
                        if (txthBA1c.Text.Trim() != "")
                        {
                            glucoseMeasurement.hBA1c = Convert.ToDecimal(txthBA1c.Text.Trim());
                        }
                        if (txtBreadUnits.Text.Trim() != "")
                        {
                            glucoseMeasurement.BreadUnits = Convert.ToInt32(txtBreadUnits.Text.Trim());
                        }
                        if (txtInsulin.Text.Trim() != "")
                        {
                            glucoseMeasurement.Insulin = Convert.ToDecimal(txtInsulin.Text.Trim());
                        }
                        if (txtInsulinLong.Text.Trim() != "")
                        {
                            glucoseMeasurement.InsulinLong = Convert.ToDecimal(txtInsulinLong.Text.Trim());
                        }
                    }
                }
            }

            // An undecided checkbox leaves IncludeInGraph at its default.
            if (chkIncludeInGragh.IsChecked != null)
                glucoseMeasurement.IncludeInGraph = chkIncludeInGragh.IsChecked.Value;

            // The first checked marking wins. If none is checked, Marking keeps its default.
            if (rdPreMeal.IsChecked == true)
                glucoseMeasurement.Marking = Convert.ToInt16(GlucoseMealTiming.Pre); //PreMeal = 1,

            else if (rdPostMeal.IsChecked == true)
                glucoseMeasurement.Marking = Convert.ToInt16(GlucoseMealTiming.Post); //PostMeal = 2

            else if (rdGeneralMark.IsChecked == true)
                glucoseMeasurement.Marking = Convert.ToInt16(GlucoseMealTiming.GeneralMark);// General = 3

            else if (rdNone.IsChecked == true)
                glucoseMeasurement.Marking = Convert.ToInt16(GlucoseMealTiming.None);//None = 0,





            // None stays only when no block is checked. Validation blocks that on save, but the
            // discard check can still reach it.
            SettingsGlucoseTimeBlocks Gluc_Diurnal = SettingsGlucoseTimeBlocks.None;

            // Only one meal block can be checked, and the chain maps it to the enum value.
            if (rdBreakfast.IsChecked == true) Gluc_Diurnal = SettingsGlucoseTimeBlocks.Breakfast; //Breakfast = 0,
            else if (rdLunch.IsChecked == true) Gluc_Diurnal = SettingsGlucoseTimeBlocks.Lunch; //Lunch
            else if (rdDinner.IsChecked == true) Gluc_Diurnal = SettingsGlucoseTimeBlocks.Dinner; //Dinner
            else if (rdBedTime.IsChecked == true) Gluc_Diurnal = SettingsGlucoseTimeBlocks.Bedtime; //Bedtime

            // Takes the first setting whose Duration text equals the block name, matching on the
            // name only. Each entry that does not match sets 0 first, so no match gives 0, while
            // an empty list leaves the default.
            foreach (DeviceClassDurationSettings d in GeneralDeclaration.DurationSettingsForCurrentUser)
            {
                if (d.Duration.Equals(Gluc_Diurnal.ToString()))
                {
                    glucoseMeasurement.DeviceClassDurationSettingId = d.DeviceClassDurationSettingID;
                    break;
                }
                glucoseMeasurement.DeviceClassDurationSettingId = 0;
            }

            // The comment is stored without leading or trailing whitespace.
            glucoseMeasurement.Comment = txtComment.Text.Trim();

            // New entries are marked manual and start at revision count 1.
            if (operationMode == OperationMode.Add)
            {
                glucoseMeasurement.IsAddedManually = true;
                glucoseMeasurement.RevisionCount = 1;
            }
            else if (operationMode == OperationMode.Edit)
            {
                glucoseMeasurement.UpdatedDate = DateTime.Now;
                // Revision and RevisionCount continue from the original's stored values.
                glucoseMeasurement.Revision = glucoseMeasurementToInsert.Revision + 1;
                glucoseMeasurement.RevisionCount = glucoseMeasurementToInsert.RevisionCount + 1;
                // ID, Source and the manual flag come from the original, so the update targets the
                // same record.
                glucoseMeasurement.IsAddedManually = glucoseMeasurementToInsert.IsAddedManually;
                glucoseMeasurement.GlucoseMeasurementID = glucoseMeasurementToInsert.GlucoseMeasurementID;
                glucoseMeasurement.Source = glucoseMeasurementToInsert.Source;

                // A device reading stays marked as updated by hand once it has been. Otherwise it
                // is marked only if the date or time of day changed. For example, 08:00 moved to
                // 08:15 sets it, but editing only hBA1c does not.
                if (!glucoseMeasurementToInsert.IsAddedManually)
                {
                    if (glucoseMeasurementToInsert.IsUpdatedManually)
                        glucoseMeasurement.IsUpdatedManually = true;
                    else
                    {
                        // The picker date has a midnight time, so a stored MeasurementDate that
                        // carries a time part also counts as changed.
                        if (glucoseMeasurementToInsert.MeasurementDate != Convert.ToDateTime(dpDate.SelectedDate) ||
                            glucoseMeasurementToInsert.MeasurementTime.GetValueOrDefault().TimeOfDay != (new DateTime() + txtTime.SelectedTime).TimeOfDay)
                            glucoseMeasurement.IsUpdatedManually = true;
                        else
                            glucoseMeasurement.IsUpdatedManually = false;
                    }
                }
                else
                    glucoseMeasurement.IsUpdatedManually = false;
            }
            else
            {
                // MemoryEdit keeps the temporary ID, so the caller can match the edited copy, and
                // resets the revision count to 1.
                glucoseMeasurement.TempMeasurementID = glucoseMeasurementToInsert.TempMeasurementID;
                glucoseMeasurement.RevisionCount = 1;
            }
            
            // The device ID of the original carries over in every mode.
            if (glucoseMeasurementToInsert != null && glucoseMeasurementToInsert.DeviceId != null)
                glucoseMeasurement.DeviceId = glucoseMeasurementToInsert.DeviceId;

            return glucoseMeasurement;

        }

        /// <summary>
        /// Returns true when the window may close: either nothing changed or the user agreed to
        /// discard. It returns false when the user chose to keep editing.
        /// </summary>
        public bool AskUserToDiscardChange()
        {
            // MemoryEdit is compared the same way as Edit.
            string addEdit = operationMode == OperationMode.Add ? "Add" : "Edit";

            // Builds the form values through the same method Save uses, then compares them with
            // the held entity.
            bool flag = HelperMethods.CheckIfGlucoseMeasurementChanged(glucoseMeasurementToInsert, GetValuesFromUserControl(), addEdit);
            if (flag == true)
            {

                string chkMessage = Application.Current.Resources["PageChangesDiscardMeasurements"].ToString();
                // Removes the [val] placeholder and turns [val1] into a line break.
                chkMessage = chkMessage.Replace("[val]", "");
                chkMessage = chkMessage.Replace("[val1]", "\n");

                // Answering No keeps the window open.
                bool isYes = App.ShowYesNoMsg(chkMessage, "");
                if (isYes == false)
                {
                    return false;
                }
            }

            return true;
        }

        #region Diurnal Values

        /// <summary>
        /// Picks the meal block that matches the chosen time, but only after loading has finished.
        /// </summary>
        private void txtTime_SelectedTimeChanged(object sender, RoutedPropertyChangedEventArgs<TimeSpan> e)
        {

            if (pageLoadCompleted)
            {
                // Takes the first glucose-monitor block whose start and end times of day include
                // the selected time, with both ends inclusive. For example, 08:30 falls in a block
                // from 06:00 to 10:00. A block whose start is later than its end can never match,
                // so such times fall back to Bedtime.
                DeviceClassDurationSettings gdc = GeneralDeclaration.DurationSettingsForCurrentUser.Where(d =>
                    d.StartTime.Value.TimeOfDay <= txtTime.SelectedTime
                    && d.EndTime.Value.TimeOfDay >= txtTime.SelectedTime
                    && d.DeviceClassId == Convert.ToInt32(DeviceClassName.BloodGlucoseMonitor)).FirstOrDefault();

                string Gluc_Diurnal = gdc != null ? gdc.Duration : SettingsGlucoseTimeBlocks.Bedtime.ToString();

                // The name is matched without regard to case. A name other than these four, such
                // as None, leaves the radio buttons unchanged.
                if (Gluc_Diurnal.Equals(SettingsGlucoseTimeBlocks.Breakfast.ToString(), StringComparison.InvariantCultureIgnoreCase)) rdBreakfast.IsChecked = true;
                else if (Gluc_Diurnal.Equals(SettingsGlucoseTimeBlocks.Lunch.ToString(), StringComparison.InvariantCultureIgnoreCase)) rdLunch.IsChecked = true;
                else if (Gluc_Diurnal.Equals(SettingsGlucoseTimeBlocks.Dinner.ToString(), StringComparison.InvariantCultureIgnoreCase)) rdDinner.IsChecked = true;
                else if (Gluc_Diurnal.Equals(SettingsGlucoseTimeBlocks.Bedtime.ToString(), StringComparison.InvariantCultureIgnoreCase)) rdBedTime.IsChecked = true; //Bedtime
            }
        }
        #endregion

        #endregion

        #region Medication Methods

        /// <summary>
        /// The child dialog has written links for this existing measurement. The names are reloaded
        /// from the shared link cache, and Cancel will still raise OnUpdate.
        /// </summary>
        private void chGlucoseEditData_OnInsert(object sender, RoutedEventArgs e)
        {
            isMedicationUpdated = true;
            UpdateMedicineNames();
        }

        /// <summary>
        /// Replaces the in-memory list with a new one, so earlier references to the old list keep
        /// their old contents.
        /// </summary>
        private void chGlucoseEditData_OnMemoryUpdate(object sender, RoutedEventArgs e)
        {
            memoryUpdatedMedications = new List<MeasurementMedicationRef>();
            MeasurementMedicationRef mmr = null;
            // this.mmr is the child dialog. The local mmr declared above shadows it inside this
            // loop.
            foreach (Medication m in this.mmr.memoryUpdatedMeasurements)
            {
                // Each chosen medication becomes a link for the currently selected patient.
                mmr = new MeasurementMedicationRef()
                {
                    MedicationId = m.MedicationId,
                    Dose = m.Dose,
                    DoseDisplayValueOnly = m.DoseDisplayValueOnly,
                    DoseUnit = m.DoseUnit,
                    HowOftenTaken = m.HowOftenTaken,
                    PatientId = GeneralDeclaration.currentSelectedPatientId,
                    MedicationName = m.MedicationName
                };
                memoryUpdatedMedications.Add(mmr);
            }

            UpdateMedicineNames();
        }
        /// <summary>
        /// Same rebuild as the memory-update handler, used when the child dialog runs in
        /// DataTransfer mode.
        /// </summary>
        private void chGlucoseEditData_OnDataTransferMemoryUpdate(object sender, RoutedEventArgs e)
        {
            memoryUpdatedMedications = new List<MeasurementMedicationRef>();
            MeasurementMedicationRef mmr = null;
            foreach (Medication m in this.mmr.memoryUpdatedMeasurements)
            {
                mmr = new MeasurementMedicationRef()
                {
                    MedicationId = m.MedicationId,
                    Dose = m.Dose,
                    DoseDisplayValueOnly = m.DoseDisplayValueOnly,
                    DoseUnit = m.DoseUnit,
                    HowOftenTaken = m.HowOftenTaken,
                    PatientId = GeneralDeclaration.currentSelectedPatientId,
                    MedicationName = m.MedicationName
                };
                memoryUpdatedMedications.Add(mmr);
            }

            UpdateMedicineNames();
        }

        /// <summary>
        /// Does nothing for users who are not advanced, so both the text and selectedMedication
        /// stay unchanged for them.
        /// </summary>
        private void UpdateMedicineNames()
        {
            if (GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                if (operationMode == OperationMode.Edit)
                {
                    // In Edit mode the links come from the shared cache, filtered by this
                    // measurement's ID.
                    selectedMedication = (from m in GeneralDeclaration.measurementMedicationRefForCurrentUser
                                          where m.GlucoseMeasurementId == glucoseMeasurementToInsert.GlucoseMeasurementID
                                          select new MeasurementMedicationRef
                                          {
                                              MedicationId = m.MedicationId,
                                              MedicationName = m.MedicationName,
                                              Dose = m.Dose,
                                              DoseUnit = m.DoseUnit,
                                              HowOftenTaken = m.HowOftenTaken,
                                              DoseDisplayValueOnly = m.DoseDisplayValueOnly

                                          }).ToList<MeasurementMedicationRef>();
                }
                else
                {
                    if (memoryUpdatedMedications != null)
                    {
                        // In the other modes the links are copied from the in-memory list, and
                        // this copy leaves out DoseUnit.
                        selectedMedication = (from m in memoryUpdatedMedications
                                              select new MeasurementMedicationRef
                                              {
                                                  MedicationId = m.MedicationId,
                                                  MedicationName = m.MedicationName,
                                                  Dose = m.Dose,
                                                  HowOftenTaken = m.HowOftenTaken,
                                                  DoseDisplayValueOnly = m.DoseDisplayValueOnly
                                              }).ToList<MeasurementMedicationRef>();
                    }

                }

                string medicines = string.Empty;
                foreach (MeasurementMedicationRef m in selectedMedication)
                {
                    // Names are joined with "; ", so two medicines show as "A; B", and no links
                    // give an empty text.
                    if (!string.IsNullOrEmpty(medicines)) medicines += "; ";
                    medicines += m.MedicationName;
                }



                txtMedicine.Text = medicines;
            }
        }

        #endregion

        private void txtBreadUnits_KeyDown(object sender, KeyEventArgs e)
        {
            // Bread units follow the sugar unit choice: whole numbers only in mg/dL, and decimals
            // otherwise. Validation still demands a whole number.
            if (rdmgdl.IsChecked.HasValue && rdmgdl.IsChecked.Value)
            {
                GeneralValidations.ValidNumbers(sender, e);
            }
            else
            {
                GeneralValidations.ValidDecimal(sender, e);
            }
        }

        private void txtBreadUnits_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Uses the same character filter as the sugar level box.
            e.Handled = !GeneralValidations.AreAllValidChars(e.Text);
        }

        
    }
}
