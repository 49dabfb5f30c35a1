/*
 * Provides a modal window for adding or editing one scale measurement (weight, body composition,
 * BMI, BMR, AMR, activity grade, comment and linked medications) for the selected patient. The
 * caller sets measure and, optionally, operationMode before showing the window. On Loaded,
 * AssignValues copies measure into the controls and ChangesForAdvanceLevelUser shows or hides the
 * detail fields by the patient's user level. Leaving the weight or activity box recalculates the
 * derived values. On save, ValidateAllControls gates the save; then either measure is changed in
 * memory and OnMemoryUpdate is raised, or GetValuesFromUserControl builds a new object that the
 * service inserts or updates, after which OnUpdate is raised.
 */
using MilaBex.Client.HelperClasses;
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using MilaBex.Service;
using CustomControlsLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for chAddEditScaleMeasurement.xaml
    /// </summary>
    public partial class chAddEditScaleMeasurement : Window
    {
        #region Events

        /// <summary>
        /// Raised with null sender and arguments after the service reports a successful insert or
        /// update. The save path calls it directly, so a handler needs to be attached before a
        /// database save.
        /// </summary>
        public event RoutedEventHandler OnUpdate;

        /// <summary>
        /// Raised with null arguments after a "MemoryUpdate" save; that path makes no service call,
        /// so the edited values are only in the public measure field when handlers run.
        /// </summary>
        public event RoutedEventHandler OnMemoryUpdate;

        #endregion Events

        #region PrivateMembers

        /// <summary>
        /// The measurement being added or edited; it has to be set before the window loads, because
        /// AssignValues, the LostFocus handlers, validation and saving all read it. IsAddMode picks
        /// the add or edit path, and IsAddedManually decides whether the measured fields are
        /// editable. In "MemoryUpdate" mode this same object is changed in place on save.
        /// </summary>
        public ScaleMeasurement measure;

        /// <summary>
        /// Created once in the constructor and used only for the insert and update calls in
        /// btnSave_Click.
        /// </summary>
        private ScaleMeasurementService measurementService;

        /// <summary>
        /// The code tells an empty value apart from "MemoryUpdate", which is compared
        /// case-insensitively. It chooses the save path, the picker mode in lnkChooseMedicine_Click
        /// and the medication source in UpdateMedicineNames.
        /// </summary>
        public string operationMode = string.Empty;

        /// <summary>
        /// Reset to empty at the start of each ValidateAllControls call and returned from it; an
        /// empty result means the input passed.
        /// </summary>
        private string validationMessage = string.Empty;

        /// <summary>
        /// Mirrors the stress slider. It is saved through Convert.ToInt32, which rounds to the
        /// nearest whole number with ties going to even, so 2.5 becomes 2 and 3.5 becomes 4.
        /// </summary>
        private double stressLevel;

        /// <summary>
        /// Medication links held in memory until saving. Both save paths assign this list object,
        /// not a copy, to MeasurementMedicationRefToInsert. The picker callbacks replace it with a
        /// new list rather than adding to it.
        /// </summary>
        public List<MeasurementMedicationRef> memoryUpdatedMedications = new List<MeasurementMedicationRef>();

        /// <summary>
        /// The list whose names are shown in txtMedicine; UpdateMedicineNames rebuilds it, and it
        /// is handed to the picker when a stored measurement is edited normally.
        /// </summary>
        private List<MeasurementMedicationRef> selectedMedication = new List<MeasurementMedicationRef>();

        public bool ShowMedicationLink = true;

        /// <summary>
        /// Set only after a save succeeds, so the Closing handler skips the unsaved-changes check.
        /// It has to be set before DialogResult, because setting DialogResult closes the window and
        /// runs Closing straight away.
        /// </summary>
        public bool isDataSaved;

        /// <summary>
        /// The picker opened by the latest lnkChooseMedicine_Click; its callbacks read
        /// memoryUpdatedMeasurements through this field, so it has to refer to the dialog that
        /// raised them.
        /// </summary>
        private chMeasurementMedicationRef mmr;

        /// <summary>
        /// Set to true when the picker reports an insert.
        /// </summary>
        private bool isMedicationUpdated = false;

        #endregion PrivateMembers

        #region Constructor

        /// <summary>
        /// Sets the owner, builds the XAML controls, wires Loaded and Closing, and creates the
        /// service. Control values are filled later in Loaded, which lets the caller set measure
        /// and operationMode between construction and showing.
        /// </summary>
        public chAddEditScaleMeasurement()
        {
            try
            {
                // Setting Owner can throw, for example when the main window is this window or has
                // not been shown yet; the exception is discarded and the dialog opens without an
                // owner.
                this.Owner = Application.Current.MainWindow;
            }
            catch (Exception)
            {
            }
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(chAddEditScaleMeasurement_Loaded);
            this.Closing += new System.ComponentModel.CancelEventHandler(chAddEditScaleMeasurement_Closing);
            measurementService = new ScaleMeasurementService();
        }

        #endregion Constructor

        #region Events

        /// <summary>
        /// Prepares the date picker and time box, registers this window as the app's current child
        /// page, then fills the controls from measure and applies the user-level layout.
        /// </summary>
        private void chAddEditScaleMeasurement_Loaded(object sender, RoutedEventArgs e)
        {
            // DisplayDate only picks the month the calendar opens on and selects nothing, so in
            // add mode SelectedDate stays empty until the user chooses a date.
            dpDate.DisplayDate = DateTime.Today;
            txtTime.Is24Hours = GeneralDeclaration.settings.Is24Hours;

            // sender is this window. It is stored in App.chScaleMeasurement and reported as
            // PageType.ChildWindow, and the Closing handler resets the current page to
            // PageType.None.
            App.chScaleMeasurement = sender as chAddEditScaleMeasurement;
            App.SetCurrentPage(PageType.ChildWindow, null, App.chScaleMeasurement);

            // Disable Future date selection in Calendar
            dpDate.BlackoutDates.Add(new System.Windows.Controls.CalendarDateRange(DateTime.Today.Date.AddDays(1), DateTime.MaxValue.Date));

            // AssignValues sets values, read-only states and the manually-added marker;
            // ChangesForAdvanceLevelUser then changes only visibility, the comment label and grid
            // positions.
            AssignValues();
            ChangesForAdvanceLevelUser();
        }

        /// <summary>
        /// When no save has succeeded, App.CheckForChanges(true) decides: false cancels the close
        /// and keeps the window open, true clears the current page and lets it close. Both the
        /// Cancel button and the title bar close come through here.
        /// </summary>
        private void chAddEditScaleMeasurement_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (isDataSaved)
            {
                App.SetCurrentPage(PageType.None, null, null);
            }
            else
            {
                // Check for unsaved changes
                bool isUpdate = App.CheckForChanges(true);

                if (!isUpdate)
                {
                    e.Cancel = true;
                }

                else
                    App.SetCurrentPage(PageType.None, null, null);
            }
        }

        #endregion Events

        #region UIEvents

        /// <summary>
        /// Filters keys to characters allowed in a date, so typed text reaches dpDate as well as
        /// calendar picks.
        /// </summary>
        private void dpDate_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            GeneralValidations.ValidDateCharacters(sender, e);
        }

        /// <summary>
        /// Only warns: the date stays selected, and ValidateAllControls repeats the future-date
        /// check before any save.
        /// </summary>
        private void dpDate_SelectedDateChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (dpDate.SelectedDate.HasValue)
            {
                if (dpDate.SelectedDate.Value.Date > DateTime.Now.Date)
                {
                    App.ShowErrorMsgWithResult(Application.Current.Resources["DateWarning"].ToString());
                }
            }
        }

        /// <summary>
        /// Validates first and shows the combined message on failure. On success, "MemoryUpdate"
        /// mode edits measure in place and raises OnMemoryUpdate. Any other mode builds a fresh
        /// object with GetValuesFromUserControl and inserts or updates it through the service, and
        /// the result string decides the message and whether the window closes.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            //validate all controls
            string validation = ValidateAllControls();

            if (string.IsNullOrEmpty(validation))
            {
                // Validation always reports a missing date, so SelectedDate has a value here; it
                // is kept in shared GeneralDeclaration state.
                GeneralDeclaration.CurrentSelectedMeasurementDate = dpDate.SelectedDate.Value;

                if (operationMode.Equals("MemoryUpdate", StringComparison.OrdinalIgnoreCase))
                {
                    //Get Previous Measurement date and time
                    DateTime? previousDate = measure.MeasurementDate;
                    // GetValueOrDefault turns a missing time into midnight. The stored date and
                    // time are compared with the entered ones below; for example, stored 08:30 and
                    // entered 08:30 on the same date leaves IsUpdatedManually as it was, while
                    // 09:00 sets it to true.
                    TimeSpan? previousTime = measure.MeasurementTime.GetValueOrDefault().TimeOfDay;

                    measure.MeasurementDate = Convert.ToDateTime(dpDate.SelectedDate);
                    // Adding the time to new DateTime() stores it on 1 Jan 0001, so only its
                    // TimeOfDay carries meaning; GetValuesFromUserControl stores time the same
                    // way.
                    measure.MeasurementTime = new DateTime().Add(txtTime.SelectedTimeValue);
                    measure.Comment = txtComment.Text.Trim();
                    measure.IncludeInGraph = chkIncludeInGragh.IsChecked.GetValueOrDefault() == true;
                    // This path always sets the revision to 1, while the database update path
                    // below increments it.
                    measure.RevisionCount = 1;
                    measure.MeasurementMedicationRefToInsert = new List<MeasurementMedicationRef>();
                    // Replaces the empty list created on the previous line; the measure now holds
                    // the same list object as memoryUpdatedMedications.
                    measure.MeasurementMedicationRefToInsert = memoryUpdatedMedications;
                    measure.StressLevel = Convert.ToInt32(stressLevel);

                    //Manuall updated only if data got updated
                    if (!(previousDate == dpDate.SelectedDate && previousTime == txtTime.SelectedTimeValue))
                        measure.IsUpdatedManually = true;

                    // DialogResult true closes the window and tells the ShowDialog caller the
                    // in-memory edit was accepted; the database paths below close with false
                    // instead.
                    isDataSaved = true;
                    this.DialogResult = true;

                    // Handlers run after the window has been told to close and receive null sender
                    // and arguments.
                    if (null != OnMemoryUpdate)
                        OnMemoryUpdate(null, null);
                }
                else
                {
                    try
                    {
                        // The new object copies ScaleMeasurementID, Revision, Source and DeviceId
                        // from the old measure, so an update targets the same record.
                        measure = GetValuesFromUserControl();
                        measure.MeasurementMedicationRefToInsert = new List<MeasurementMedicationRef>();
                        measure.MeasurementMedicationRefToInsert = memoryUpdatedMedications;

                        if (measure.IsAddMode)
                        {
                            // CommonService is used only to read the last used identity counter
                            // for the patient's scale measurement table, which goes into the
                            // generated Source together with the release version and device id.
                            var commonService = new CommonService();
                            // Generate Source
                            measure.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, TablePrefix.SCM.ToString(), commonService.GetLastUsedIdentity(measure.PatientId, MedicationTableList.ScaleMeasurement.ToString()).Counter);
                            //set IsAddedManually = true for Manually added measurements
                            measure.IsAddedManually = true;
                            // New manual measurements start as added manually, not updated, at
                            // revision 1.
                            measure.IsUpdatedManually = false;
                            measure.RevisionCount = 1;
                            // Call the service that Inserts the new scale Measurement
                            string isInserted = measurementService.InsertManualScaleMeasurement(measure);

                            //Select Updated Measurement Medications
                            HelperClass mObj = new HelperClass();
                            // Runs right after the insert call and before its result is checked,
                            // so it also runs when the insert reports a duplicate or an error.
                            mObj.SelectMedicationForAllUsers(MedicationDataType.MedicationRef);

                            // The service reports its outcome as a string. Only these two exact
                            // texts are treated as failures, and any other value counts as
                            // success.
                            switch (isInserted)
                            {
                                case "Duplicate record found.":
                                    App.ShowWarningMsg(Application.Current.Resources["DuplicateMessage"].ToString());
                                    break;

                                case "Error occurred.":
                                    App.ShowWarningMsg(Application.Current.Resources["WarningMessage"].ToString());
                                    break;

                                default:
                                    //success message
                                    App.ShowOkMsg(Application.Current.Resources["AddMeasurementSuccess"].ToString());
                                    isDataSaved = true;
                                    //close this window
                                    this.DialogResult = false;
                                    //raise an event to show latest records in analysis window.
                                    OnUpdate(null, null);
                                    break;
                            }
                        }
                        else
                        {
                            // Source Related Logic for Update
                            measure.RevisionCount = measure.RevisionCount + 1; ;
                            // Each database update raises RevisionCount by one, e.g. 1 to 2.
                            // UpdatedSource is built from the existing Source, which
                            // GetValuesFromUserControl copied from the original measure.
                            measure.UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, measure.Source);
                            // Call the service that updates the scale Measurement
                            string isUpdated = measurementService.UpdateManualScaleMeasurement(measure);
                            // Same result strings and handling as the insert path, with the update
                            // success text.
                            switch (isUpdated)
                            {
                                case "Duplicate record found.":
                                    App.ShowWarningMsg(Application.Current.Resources["DuplicateMessage"].ToString());
                                    break;

                                case "Error occurred.":
                                    App.ShowWarningMsg(Application.Current.Resources["WarningMessage"].ToString());
                                    break;

                                default:
                                    //success message
                                    App.ShowOkMsg(Application.Current.Resources["UpdateMeasurementSuccess"].ToString());
                                    isDataSaved = true;
                                    //close this window
                                    this.DialogResult = false;
                                    //raise an event to show latest records in analysis window.
                                    OnUpdate(null, null);
                                    break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception from building the object, the service calls or the
                        // OnUpdate handlers goes to HandleError instead of reaching WPF.
                        GeneralMethods.HandleError(ex);
                    }
                }
            }
            else
            {
                // The message begins with a resource heading and lists one field per line, as
                // built by ValidateAllControls.
                App.ShowWarningMsg(validation);
            }
        }

        /// <summary>
        /// Setting DialogResult closes the window, so the Closing handler still runs its
        /// unsaved-changes check and may keep the window open. The catch covers DialogResult
        /// throwing when the window was not opened with ShowDialog.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.DialogResult = false;
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// These key handlers only forward to GeneralValidations before the text changes;
        /// ValidateAllControls still parses every value before saving.
        /// </summary>
        private void txtSys_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            GeneralValidations.ValidNumbers(sender, e);
        }

        /// <summary>
        /// Weight, body fat and activity level accept decimal keys, but the AMR handlers later read
        /// activity level as a whole number.
        /// </summary>
        private void txtBodyFat_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            GeneralValidations.ValidDecimal(sender, e);
        }

        private void txtBodyFat_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
        }

        private void txtWeight_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            GeneralValidations.ValidDecimal(sender, e);
        }

        private void txtActivityLevel_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            GeneralValidations.ValidDecimal(sender, e);
        }

        private void txtWeight_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
        }

        /// <summary>
        /// Recalculates BMI, BMR and, when possible, AMR from the typed weight and the patient's
        /// stored height, birth date and gender. It runs only when weight is editable (add mode or
        /// a manually added measurement), so device readings keep the derived values they were
        /// loaded with.
        /// </summary>
        private void txtWeight_LostFocus(object sender, RoutedEventArgs e)
        {
            if ((measure.IsAddMode == true) || (measure.IsAddedManually == true))
            {
                if (!txtWeight.Text.Trim().Equals(string.Empty))
                {
                    // An empty weight clears all three derived boxes, and unparsable text shows a
                    // warning and clears them. A parsed value of zero or less leaves them as they
                    // were.
                    double val = 0;
                    string validWeight = string.Empty;
                    if (double.TryParse(txtWeight.Text, out val))
                    {
                        if (Convert.ToDecimal(txtWeight.Text.Trim()) > 0)
                        {
                            //BMI Calculation
                            DateTime CurrentDate = System.DateTime.Today;
                            // Age in whole years comes from integer division of the day count by
                            // 365; for example, 9,000 days gives 24.
                            DateTime Bday = (DateTime)GeneralDeclaration.currentPatientDetails.DOB;
                            TimeSpan age = CurrentDate - Bday;
                            int DayDiff = age.Days;
                            int YearDiff = DayDiff / 365;

                            // Any stored gender value other than Male is treated as Female.
                            Gender gender = GeneralDeclaration.currentPatientDetails.Gender == (short)Gender.Male ? Gender.Male : Gender.Female;
                            int activityLevel;
                            // Imperial settings compute BMI from feet and inches, metric settings
                            // from centimetres, and both BMR formulas receive HeightCm. "N1"
                            // formats BMI with one decimal, e.g. 22.86 becomes 22.9, with the
                            // culture's decimal separator.
                            if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))
                            {
                                txtBMI.Text = GeneralMethods.CalculateBMIOnImperialMeasurement(Convert.ToDecimal(txtWeight.Text, GeneralDeclaration.CurrentAppCultureInfo), Convert.ToInt32(GeneralDeclaration.currentPatientDetails.HeightFeet), Convert.ToInt32(GeneralDeclaration.currentPatientDetails.HeightInch)).ToString("N1");
                                txtBMR.Text = GeneralMethods.CalculateBMROnImperialMeasurement(gender, YearDiff, (int)GeneralDeclaration.currentPatientDetails.HeightCm, Convert.ToDouble(txtWeight.Text)).ToString();
                                // AMR needs both a BMR and a whole-number activity grade. Without
                                // one, the previous AMR text stays in place.
                                if (txtBMR.Text.Trim() != string.Empty && int.TryParse(txtActivityLevel.Text, out activityLevel))
                                    txtAMR.Text = GeneralMethods.CalculateAMR(gender, Convert.ToInt32(txtBMR.Text), activityLevel).ToString();
                            }
                            else
                            {
                                txtBMI.Text = GeneralMethods.CalculateBMIOnMetricMeasurement(Convert.ToDecimal(txtWeight.Text, GeneralDeclaration.CurrentAppCultureInfo), Convert.ToInt32(GeneralDeclaration.currentPatientDetails.HeightCm)).ToString("N1");
                                txtBMR.Text = GeneralMethods.CalculateBMROnMetricMeasurement(gender, YearDiff, (int)GeneralDeclaration.currentPatientDetails.HeightCm, Convert.ToDouble(txtWeight.Text)).ToString();
                                if (txtBMR.Text.Trim() != string.Empty && int.TryParse(txtActivityLevel.Text, out activityLevel))
                                    txtAMR.Text = GeneralMethods.CalculateAMR(gender, Convert.ToInt32(txtBMR.Text), activityLevel).ToString();
                            }
                        }
                    }
                    else
                    {
                        // Builds a ValidValue heading followed by the weight label on its own
                        // line.
                        validWeight = "\n" + Application.Current.Resources["ScaleAddEdit_TB_Weight1"].ToString();
                        validWeight = Application.Current.Resources["ValidValue"] + validWeight;
                        App.ShowWarningMsg(validWeight);

                        txtBMI.Text = string.Empty;
                        txtBMR.Text = string.Empty;
                        txtAMR.Text = string.Empty;
                    }
                }
                else
                {
                    txtBMI.Text = string.Empty;
                    txtBMR.Text = string.Empty;
                    txtAMR.Text = string.Empty;
                }
            }
        }

        private void txtWeight_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        /// <summary>
        /// Recomputes AMR from the BMR box and the activity grade, with the same editability gate
        /// as the weight handler. AMR is cleared when BMR or activity is empty or activity is not a
        /// whole number: "3" gives a value, while "3.5" clears it.
        /// </summary>
        private void txtActivityLevel_LostFocus(object sender, RoutedEventArgs e)
        {
            if ((measure.IsAddMode == true) || (measure.IsAddedManually == true))
            {
                if (txtBMR.Text.Trim() != string.Empty && txtActivityLevel.Text.Trim() != string.Empty)
                {
                    Gender gender = GeneralDeclaration.currentPatientDetails.Gender == (short)Gender.Male ? Gender.Male : Gender.Female;
                    int activityLevel;
                    if (int.TryParse(txtActivityLevel.Text, out activityLevel))
                        txtAMR.Text = GeneralMethods.CalculateAMR(gender, Convert.ToInt32(txtBMR.Text), activityLevel).ToString();
                    else
                        txtAMR.Text = string.Empty;
                }
                else
                    txtAMR.Text = string.Empty;
            }
        }

        /// <summary>
        /// The three slider handlers do the same work, so stressLevel and its label follow the
        /// slider whether it changes by selection, by drag or by value change.
        /// </summary>
        private void sldStressLevel_SelectionChanged(object sender, RadRoutedEventArgs e)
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
        /// Reloads medications for the measure's patient, then opens the picker only if the current
        /// user has any; otherwise it shows NoMedicationError.
        /// </summary>
        private void lnkChooseMedicine_Click(object sender, RoutedEventArgs e)
        {
            HelperClass helperClassObj = new HelperClass();

            // When measure.PatientId is 0 or less, the reload is skipped and the existence check
            // uses whatever data was loaded earlier.
            if (measure != null && measure.PatientId > 0)
                helperClassObj.SelectMedicationAndMedicationRefByPatientId(measure.PatientId);

            bool medicationExists = helperClassObj.CheckIfMedicationExistsForCurrentUser();

            if (medicationExists)
            {
                String medicineNames = String.Empty;

                // A new picker is created for each click. Its handlers are attached below, and
                // ShowDialog then blocks until the picker closes.
                mmr = new chMeasurementMedicationRef();
                mmr.parentDeviceClass = DeviceClassName.DiagnosticScaleMonitor;
                // Editing a stored measurement (not add mode, empty operationMode) passes
                // selectedMedication and the measurement id in picker Add mode. Add mode passes
                // memoryUpdatedMedications in MemoryEdit mode, and "MemoryUpdate" passes it in
                // DataTransfer mode. Any other combination sets neither property here.
                if (!measure.IsAddMode && operationMode.Equals(string.Empty))
                {
                    mmr.selectedMedications = selectedMedication;
                    mmr.measurementID = measure.ScaleMeasurementID;
                    mmr.operationMode = chMeasurementMedicationRef.OperationMode.Add;
                }
                else if (measure.IsAddMode)
                {
                    mmr.selectedMedications = memoryUpdatedMedications;
                    mmr.operationMode = chMeasurementMedicationRef.OperationMode.MemoryEdit;
                }
                else if (operationMode.Equals("MemoryUpdate", StringComparison.OrdinalIgnoreCase))
                {
                    mmr.selectedMedications = memoryUpdatedMedications;
                    mmr.operationMode = chMeasurementMedicationRef.OperationMode.DataTransfer;
                }

                // The memory and data-transfer callbacks rebuild memoryUpdatedMedications from the
                // picker's list; the insert callback only refreshes the names.
                mmr.OnMemoryUpdate += new RoutedEventHandler(chScaleEditData_OnMemoryUpdate);
                mmr.OnDataTransferMemoryUpdate += new RoutedEventHandler(chScaleEditData_OnDataTransferMemoryUpdate);
                mmr.OnInsert += new RoutedEventHandler(chScaleEditData_OnInsert);
                mmr.ShowDialog();
            }
            else
            {
                //Show error message
                App.ShowWarningMsg(Application.Current.Resources["NoMedicationError"].ToString());
            }
        }

        /// <summary>
        /// Converts each Medication the picker returned into a MeasurementMedicationRef for the
        /// currently selected patient, replaces the previous list, then refreshes txtMedicine. It
        /// reads through mmr, so it depends on that field still pointing to the picker that raised
        /// the event.
        /// </summary>
        private void chScaleEditData_OnMemoryUpdate(object sender, RoutedEventArgs e)
        {
            // A new list is created here, so a list object already assigned to a measure's
            // MeasurementMedicationRefToInsert is left as it was.
            memoryUpdatedMedications = new List<MeasurementMedicationRef>();
            MeasurementMedicationRef mmr_;
            foreach (Medication medic in mmr.memoryUpdatedMeasurements)
            {
                mmr_ = new MeasurementMedicationRef();
                mmr_.MedicationId = medic.MedicationId;
                mmr_.Dose = medic.Dose;
                mmr_.DoseDisplayValueOnly = medic.DoseDisplayValueOnly;
                mmr_.DoseUnit = medic.DoseUnit;
                mmr_.HowOftenTaken = medic.HowOftenTaken;
                mmr_.PatientId = GeneralDeclaration.currentSelectedPatientId;
                mmr_.MedicationName = medic.MedicationName;

                memoryUpdatedMedications.Add(mmr_);
            }
            UpdateMedicineNames();
        }

        /// <summary>
        /// Same conversion as chScaleEditData_OnMemoryUpdate, used for the picker's DataTransfer
        /// mode, which is chosen when operationMode is "MemoryUpdate".
        /// </summary>
        private void chScaleEditData_OnDataTransferMemoryUpdate(object sender, RoutedEventArgs e)
        {
            memoryUpdatedMedications = new List<MeasurementMedicationRef>();
            MeasurementMedicationRef mmr_;
            foreach (Medication medic in mmr.memoryUpdatedMeasurements)
            {
                mmr_ = new MeasurementMedicationRef();
                mmr_.MedicationId = medic.MedicationId;
                mmr_.Dose = medic.Dose;
                mmr_.DoseDisplayValueOnly = medic.DoseDisplayValueOnly;
                mmr_.DoseUnit = medic.DoseUnit;
                mmr_.HowOftenTaken = medic.HowOftenTaken;
                mmr_.PatientId = GeneralDeclaration.currentSelectedPatientId;
                mmr_.MedicationName = medic.MedicationName;

                memoryUpdatedMedications.Add(mmr_);
            }
            UpdateMedicineNames();
        }

        /// <summary>
        /// Nothing is copied from the picker here; UpdateMedicineNames reads the names again from
        /// its own sources.
        /// </summary>
        private void chScaleEditData_OnInsert(object sender, RoutedEventArgs e)
        {
            isMedicationUpdated = true;

            UpdateMedicineNames();
        }

        #endregion UIEvents

        #region PrivateMethods

        /// <summary>
        /// Copies measure into the controls and sets which fields can be edited; a null measure
        /// leaves the form as designed. It runs from Loaded.
        /// </summary>
        private void AssignValues()
        {
            try
            {
                if (measure != null)
                {
                    // Manually added measurements allow editing of every measured field and the
                    // activity grade. BMI, BMR and AMR stay read-only in both branches because the
                    // LostFocus handlers compute them.
                    if (measure.IsAddedManually == true)
                    {
                        txtBodyFatAbove.IsReadOnly = false;
                        txtWeight.IsReadOnly = false;
                        txtBodyFat.IsReadOnly = false;
                        txtBodyFatDown.IsReadOnly = false;
                        txtWater.IsReadOnly = false;
                        txtMusclePercentage.IsReadOnly = false;
                        txtMuscleShareAbove.IsReadOnly = false;
                        txtMuscleShareBelow.IsReadOnly = false;
                        txtBoneMass.IsReadOnly = false;

                        txtBMI.IsReadOnly = true;
                        txtBMR.IsReadOnly = true;
                        txtAMR.IsReadOnly = true;
                        txtActivityLevel.IsReadOnly = false;

                        lblManuallyAdded.Text = Application.Current.Resources["ScaleAddEdit_TB_ManuallyAdded"].ToString();
                        lblManuallyAdded.Visibility = Visibility.Visible;
                        imgManuallyAdded.Visibility = Visibility.Visible;
                        txtActivityLevel.IsReadOnly = false;
                    }
                    else
                    {
                        // Measurements not added manually lock every measured field and the
                        // activity grade; date, time, comment and the graph checkbox are not
                        // locked in either branch.
                        txtBodyFat.IsReadOnly = true;
                        //AdvanceUser
                        txtBodyFatAbove.IsReadOnly = true;
                        txtWeight.IsReadOnly = true;
                        txtBodyFat.IsReadOnly = true;
                        txtBodyFatDown.IsReadOnly = true;
                        txtWater.IsReadOnly = true;
                        txtMusclePercentage.IsReadOnly = true;
                        txtMuscleShareAbove.IsReadOnly = true;
                        txtMuscleShareBelow.IsReadOnly = true;
                        txtBoneMass.IsReadOnly = true;

                        txtBMI.IsReadOnly = true;
                        txtBMR.IsReadOnly = true;
                        txtAMR.IsReadOnly = true;

                        txtActivityLevel.IsReadOnly = true;
                    }

                    // Assign values from the passed ScaleMeasurement Object
                    if (measure.IsAddMode)
                    {
                        //Add mode
                        chkIncludeInGragh.IsChecked = true;
                        // Add mode always shows the manually-added marker and starts with the
                        // graph checkbox checked.
                        lblManuallyAdded.Text = Application.Current.Resources["ScaleAddEdit_TB_ManuallyAdded"].ToString();
                        lblManuallyAdded.Visibility = Visibility.Visible;
                        imgManuallyAdded.Visibility = Visibility.Visible;
                        Title = Application.Current.Resources["ScaleAddEdit_TT_AddMeasurement"].ToString();

                        txtBMR.Text = string.Empty;
                        txtAMR.Text = string.Empty;
                        txtActivityLevel.Text = string.Empty;
                    }
                    else
                    {
                        //Update Mode
                        Title = Application.Current.Resources["ScaleAddEdit_TT_UpdateMeasurement"].ToString();
                        // Edit mode keeps the stored graph flag.
                        chkIncludeInGragh.IsChecked = measure.IncludeInGraph;

                        //Restricting Future dated measurements

                        if (measure.MeasurementDate.Date <= DateTime.Now.Date)
                            dpDate.SelectedDate = measure.MeasurementDate;
                        else
                        {
                            // A stored date after today can't go into dpDate, whose blackout range
                            // starts tomorrow. The date is shown in the info text instead, and
                            // dpDate stays empty, so saving needs a new date.
                            stkFutureDate.Visibility = Visibility.Visible;
                            // "[Date]" in the resource text is replaced by the short date in the
                            // current culture.
                            txtblkFutureDateMsg.Text = Application.Current.Resources["ScaleAddEdit_TB_FutureDateInfo"].ToString().Replace("[Date]", measure.MeasurementDate.ToShortDateString());
                        }

                        // For measurements not added manually, the marker shows the
                        // manually-updated text only when the record was already edited by hand.
                        if (!measure.IsAddedManually)
                        {
                            if (measure.IsUpdatedManually)
                            {
                                lblManuallyAdded.Text = Application.Current.Resources["Analysis_DG_ManuallyUpdated"].ToString();
                                lblManuallyAdded.Visibility = Visibility.Visible;
                                imgManuallyAdded.Visibility = Visibility.Visible;
                            }
                        }
                    }
                    // Convert.ToDateTime turns a null boxed value into DateTime.MinValue, so a
                    // missing time shows as 00:00.
                    txtTime.SelectedTime = Convert.ToDateTime(measure.MeasurementTime).TimeOfDay;

                    txtComment.Text = measure.Comment;
                    // Reads the patient's user level and, for stored edits, the global medication
                    // list.
                    UpdateMedicineNames();
                    // Fields stored as zero are shown as empty boxes rather than as 0.
                    txtBodyFatAbove.Text = measure.BodyFatPctUpper == 0 ? string.Empty : measure.BodyFatPctUpperString;
                    txtWeight.Text = measure.WeightDisplayString;
                    txtBoneMass.Text = measure.BoneMassPound == 0 ? string.Empty : measure.BoneMassDisplayString;

                    // The weight and bone mass unit labels follow the metric setting; the numbers
                    // come from the display-string properties.
                    if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))
                    {
                        txtblkWeightUnit.Text = Application.Current.Resources["ScaleAddEdit_TB_Pound"].ToString();
                        txtblkBoneMassUnit.Text = Application.Current.Resources["ScaleAddEdit_TB_Pound"].ToString();
                    }
                    else
                    {
                        txtblkWeightUnit.Text = Application.Current.Resources["ScaleAddEdit_TB_KG"].ToString();
                        txtblkBoneMassUnit.Text = Application.Current.Resources["ScaleAddEdit_TB_KG"].ToString();
                    }

                    txtBodyFat.Text = measure.BodyFatPct == 0 ? string.Empty : measure.BodyFatPctString;

                    txtBodyFatDown.Text = measure.BodyFatPctLower == 0 ? string.Empty : measure.BodyFatPctLowerString;
                    txtWater.Text = measure.WaterPct == 0 ? string.Empty : measure.WaterPctString;
                    txtMusclePercentage.Text = measure.MusclePct == 0 ? string.Empty : measure.MusclePctString;
                    txtMuscleShareAbove.Text = measure.MusclePctUpper == 0 ? string.Empty : measure.MusclePctUpperString;
                    txtMuscleShareBelow.Text = measure.MusclePctLower == 0 ? string.Empty : measure.MusclePctLowerString;
                    txtBoneMass.Text = measure.BoneMassKg == 0 ? string.Empty : measure.BoneMassDisplayString;
                    txtBMI.Text = measure.BMIString;
                    // BMR, AMR and activity grade are turned into text with ToString, so a stored
                    // 0 arrives as "0" and is cleared below; for example, BMRKCal 0 gives an empty
                    // box. BMI comes from BMIString and is left as is.
                    txtBMR.Text = measure.BMRKCal.ToString();
                    txtAMR.Text = measure.AMRKCal.ToString();
                    txtActivityLevel.Text = measure.ActivityGrade.ToString();

                    if (txtBMR.Text == "0")
                    {
                        txtBMR.Text = string.Empty;
                    }

                    if (txtAMR.Text == "0")
                    {
                        txtAMR.Text = string.Empty;
                    }

                    if (txtActivityLevel.Text == "0")
                    {
                        txtActivityLevel.Text = string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception while filling controls goes to HandleError, and the controls not
                // yet reached keep their designed values.
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// Returns an empty string when the form can be saved, otherwise the text to show. Only the
        /// first non-empty group is returned, in this order: required fields, unparsable values,
        /// then range problems together with a future date. Field checks run only in add mode or
        /// for manually added measurements; any other measurement needs only a date, and its
        /// message then has no heading.
        /// </summary>
        private string ValidateAllControls()
        {
            validationMessage = string.Empty;

            // A date that is set but whose text box is blank also counts as missing.
            if (!dpDate.SelectedDate.HasValue || dpDate.Text.Trim().Equals(string.Empty))
            {
                validationMessage = validationMessage + "\n" + lblDate.Text;
            }

            if ((measure.IsAddMode == true) || (measure.IsAddedManually == true))
            {
                if (txtWeight.Text.Trim() == string.Empty)
                {
                    validationMessage = validationMessage + "\n" + Application.Current.Resources["ScaleAddEdit_TB_Weight1"].ToString();
                }

                // Activity level is required only for advanced users, the only users for whom
                // ChangesForAdvanceLevelUser shows it.
                if ((GeneralDeclaration.currentPatientDetails != null && GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase)))
                {
                    if (txtActivityLevel.Text.Trim() == string.Empty)
                    {
                        validationMessage = validationMessage + "\n" + Application.Current.Resources["ScaleAddEdit_DG_ActivityLevel"].ToString();
                    }
                }

                if (!string.IsNullOrEmpty(validationMessage))
                {
                    // For example, an empty weight returns the FieldsRequired heading plus the
                    // weight label, and no range checks run.
                    validationMessage = Application.Current.Resources["FieldsRequired"] + validationMessage;
                    return validationMessage;
                }

                // Despite its name, dateWarning collects both the future-date warning and every
                // range error.
                string dateWarning = string.Empty;

                if (dpDate.SelectedDate.HasValue)
                {
                    if (dpDate.SelectedDate.Value.Date > DateTime.Now.Date)
                    {
                        // A date after today puts the DateWarning text first, ahead of any range
                        // lines.
                        dateWarning = Application.Current.Resources["DateWarning"] + "\n" + dateWarning;
                    }
                }

                double val = 0;
                string NotValid = string.Empty;
                if (txtWeight.Text.Trim() != string.Empty)
                {
                    if (double.TryParse(txtWeight.Text, out val))
                    {
                        if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))//If pound is selected
                        {
                            // Imperial weight has to lie within 11 to 441 pounds and metric weight
                            // within 5 to 200 kg. For example, a metric 250 adds the weight label
                            // and the Range text.
                            if (Convert.ToDouble(txtWeight.Text) < 11 || Convert.ToDouble(txtWeight.Text) > 441)
                            {
                                dateWarning = dateWarning + "\n" + Application.Current.Resources["ScaleAddEdit_TB_Weight1"].ToString() + " "
                                        + Application.Current.Resources["Range"];
                                // Replace runs over the whole collected text. This works because
                                // each earlier line had its "[val1]" replaced when it was added,
                                // so only the newest placeholder is left.
                                dateWarning = dateWarning.Replace("[val1]", Application.Current.Resources["validWeightRangePound"].ToString());
                            }
                        }
                        else
                        {
                            if (Convert.ToDouble(txtWeight.Text) < 5 || Convert.ToDouble(txtWeight.Text) > 200)
                            {
                                dateWarning = dateWarning + "\n" + Application.Current.Resources["ScaleAddEdit_TB_Weight1"].ToString() + " "
                                        + Application.Current.Resources["Range"];
                                dateWarning = dateWarning.Replace("[val1]", Application.Current.Resources["validWeightRange"].ToString());
                            }
                        }
                    }
                    else
                        NotValid = NotValid + "\n" + Application.Current.Resources["ScaleAddEdit_TB_Weight1"].ToString();
                }

                // Body fat is checked for every user level, within 3 to 80. The body-composition
                // fields below are checked only for advanced users.
                if (txtBodyFat.Text.Trim() != string.Empty)
                {
                    if (double.TryParse(txtBodyFat.Text, out val))
                    {
                        if (Convert.ToDouble(txtBodyFat.Text) < 3 || Convert.ToDouble(txtBodyFat.Text) > 80)
                        {
                            dateWarning = dateWarning + "\n" + Application.Current.Resources["ScaleAnalysis_TB_Bodyfat"].ToString() + " "
                                        + Application.Current.Resources["Range"];
                            dateWarning = dateWarning.Replace("[val1]", Application.Current.Resources["validBodyFatRange"].ToString());
                        }
                    }
                    else
                        NotValid = NotValid + "\n" + Application.Current.Resources["ScaleAnalysis_TB_Bodyfat"].ToString();
                }

                // Each advanced field is optional and checked only when not empty. Body fat upper
                // and lower must be 3 to 80, water 25 to 75, and muscle with its upper and lower
                // shares 25 to 80.
                if (GeneralDeclaration.currentPatientDetails != null && GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    if (txtBodyFatAbove.Text.Trim() != string.Empty)
                    {
                        if (double.TryParse(txtBodyFatAbove.Text, out val))
                        {
                            if (Convert.ToDouble(txtBodyFatAbove.Text) < 3 || Convert.ToDouble(txtBodyFatAbove.Text) > 80)
                            {
                                dateWarning = dateWarning + "\n" + Application.Current.Resources["ScaleAddEdit_TT_BodyfatAbove"].ToString() + " "
                                            + Application.Current.Resources["Range"];
                                dateWarning = dateWarning.Replace("[val1]", Application.Current.Resources["validBodyFatAboveRange"].ToString());
                            }
                        }
                        else
                            NotValid = NotValid + "\n" + Application.Current.Resources["ScaleAddEdit_TT_BodyfatAbove"].ToString();
                    }

                    if (txtBodyFatDown.Text.Trim() != string.Empty)
                    {
                        if (double.TryParse(txtBodyFatDown.Text, out val))
                        {
                            if (Convert.ToDouble(txtBodyFatDown.Text) < 3 || Convert.ToDouble(txtBodyFatDown.Text) > 80)
                            {
                                dateWarning = dateWarning + "\n" + Application.Current.Resources["ScaleAddEdit_TT_BodyfatDown"].ToString() + " "
                                            + Application.Current.Resources["Range"];
                                dateWarning = dateWarning.Replace("[val1]", Application.Current.Resources["validBodyFatBelowRange"].ToString());
                            }
                        }
                        else
                            NotValid = NotValid + "\n" + Application.Current.Resources["ScaleAddEdit_TT_BodyfatDown"].ToString();
                    }

                    if (txtWater.Text.Trim() != string.Empty)
                    {
                        if (double.TryParse(txtWater.Text, out val))
                        {
                            if (Convert.ToDouble(txtWater.Text) < 25 || Convert.ToDouble(txtWater.Text) > 75)
                            {
                                dateWarning = dateWarning + "\n" + Application.Current.Resources["ScaleAddEdit_TT_Water"].ToString() + " "
                                            + Application.Current.Resources["Range"];
                                dateWarning = dateWarning.Replace("[val1]", Application.Current.Resources["validWaterRange"].ToString());
                            }
                        }
                        else
                            NotValid = NotValid + "\n" + Application.Current.Resources["ScaleAddEdit_TT_Water"].ToString();
                    }

                    if (txtMusclePercentage.Text.Trim() != string.Empty)
                    {
                        if (double.TryParse(txtMusclePercentage.Text, out val))
                        {
                            if (Convert.ToDouble(txtMusclePercentage.Text) < 25 || Convert.ToDouble(txtMusclePercentage.Text) > 80)
                            {
                                dateWarning = dateWarning + "\n" + Application.Current.Resources["ScaleAddEdit_TT_Muscle"].ToString() + " "
                                            + Application.Current.Resources["Range"];
                                dateWarning = dateWarning.Replace("[val1]", Application.Current.Resources["validMuscleRange"].ToString());
                            }
                        }
                        else
                            NotValid = NotValid + "\n" + Application.Current.Resources["ScaleAddEdit_TT_Muscle"].ToString();
                    }

                    if (txtMuscleShareAbove.Text.Trim() != string.Empty)
                    {
                        if (double.TryParse(txtMuscleShareAbove.Text, out val))
                        {
                            if (Convert.ToDouble(txtMuscleShareAbove.Text) < 25 || Convert.ToDouble(txtMuscleShareAbove.Text) > 80)
                            {
                                dateWarning = dateWarning + "\n" + Application.Current.Resources["ScaleAddEdit_TT_MuscleAbove"].ToString() + " "
                                            + Application.Current.Resources["Range"];
                                dateWarning = dateWarning.Replace("[val1]", Application.Current.Resources["validMuscleAboveRange"].ToString());
                            }
                        }
                        else
                            NotValid = NotValid + "\n" + Application.Current.Resources["ScaleAddEdit_TT_MuscleAbove"].ToString();
                    }

                    if (txtMuscleShareBelow.Text.Trim() != string.Empty)
                    {
                        if (double.TryParse(txtMuscleShareBelow.Text, out val))
                        {
                            if (Convert.ToDouble(txtMuscleShareBelow.Text) < 25 || Convert.ToDouble(txtMuscleShareBelow.Text) > 80)
                            {
                                dateWarning = dateWarning + "\n" + Application.Current.Resources["ScaleAddEdit_TT_MuscleBelow"].ToString() + " "
                                            + Application.Current.Resources["Range"];
                                dateWarning = dateWarning.Replace("[val1]", Application.Current.Resources["validMuscleBelowRange"].ToString());
                            }
                        }
                        else
                            NotValid = NotValid + "\n" + Application.Current.Resources["ScaleAddEdit_TT_MuscleBelow"].ToString();
                    }

                    if (txtBoneMass.Text.Trim() != string.Empty)
                    {
                        if (double.TryParse(txtBoneMass.Text, out val))
                        {
                            // Bone mass has to lie within 3.3 to 46.5 pounds or 1.5 to 21.1 kg,
                            // depending on the setting.
                            if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))//If pound is selected
                            {
                                if (Convert.ToDouble(txtBoneMass.Text) < 3.3 || Convert.ToDouble(txtBoneMass.Text) > 46.5)
                                {
                                    dateWarning = dateWarning + "\n" + Application.Current.Resources["ScaleAddEdit_TT_BoneMass"].ToString() + " "
                                                + Application.Current.Resources["Range"];
                                    dateWarning = dateWarning.Replace("[val1]", Application.Current.Resources["validBoneMassRangePound"].ToString());
                                }
                            }
                            else
                            {
                                if (Convert.ToDouble(txtBoneMass.Text) < 1.5 || Convert.ToDouble(txtBoneMass.Text) > 21.1)
                                {
                                    dateWarning = dateWarning + "\n" + Application.Current.Resources["ScaleAddEdit_TT_BoneMass"].ToString() + " "
                                                + Application.Current.Resources["Range"];
                                    dateWarning = dateWarning.Replace("[val1]", Application.Current.Resources["validBoneMassRange"].ToString());
                                }
                            }
                        }
                        else
                            NotValid = NotValid + "\n" + Application.Current.Resources["ScaleAddEdit_TT_BoneMass"].ToString();
                    }

                    if (txtActivityLevel.Text.Trim() != string.Empty)
                    {
                        // Activity level is parsed as a double and must be 1 to 5; text that fails
                        // to parse is reported with the range message, not as unparsable.
                        if (!double.TryParse(txtActivityLevel.Text, out val) || val < 1 || val > 5)
                        {
                            dateWarning = dateWarning + "\n" + Application.Current.Resources["ScaleAddEdit_DG_ActivityLevel"].ToString() + " "
                                            + Application.Current.Resources["Range"];
                            dateWarning = dateWarning.Replace("[val1]", Application.Current.Resources["validActivityRange"].ToString());
                        }
                    }
                }

                // Unparsable values take priority over range problems: when both occur, only the
                // NotValid list is returned. For example, a basic user with metric weight "abc"
                // gets a newline, the ValidValue heading and the weight label.
                if (!string.IsNullOrEmpty(NotValid))
                {
                    NotValid = Environment.NewLine + Application.Current.Resources["ValidValue"] + NotValid;
                    validationMessage = validationMessage + NotValid;
                    return validationMessage;
                }

                if (!string.IsNullOrEmpty(dateWarning))
                {
                    dateWarning = Environment.NewLine + Application.Current.Resources["ValidValue"] + dateWarning;
                    validationMessage = validationMessage + dateWarning;
                    return validationMessage;
                }
            }
            // Reached with either an empty message, meaning valid, or only the missing-date line.
            return validationMessage;
        }

        /// <summary>
        /// Advanced users see the body-composition, BMR, AMR, activity and medication controls, and
        /// the graph checkbox and manually-added marker sit on grid rows 4 and 5. Other users,
        /// including when no patient details are loaded, get the basic comment label, those
        /// controls hidden, and the markers on rows 1 and 2. Hidden keeps the controls' layout
        /// space, unlike Collapsed. The stress-level borders are hidden in both cases.
        /// </summary>
        public void ChangesForAdvanceLevelUser()
        {
            if (GeneralDeclaration.currentPatientDetails != null && GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                lblComment.Text = Application.Current.Resources["ScaleAddEdit_DG_Comment"].ToString();
                stkMedicationLink.Visibility = Visibility.Visible;
                stkBodyFatAbove.Visibility = Visibility.Visible;
                txtBodyFatAbove.Visibility = Visibility.Visible;
                txtblkBodyFatAbovePercentage.Visibility = Visibility.Visible;

                stkBodyFatDown.Visibility = Visibility.Visible;
                txtBodyFatDown.Visibility = Visibility.Visible;
                txtblkBodyFatDownPercentage.Visibility = Visibility.Visible;

                imgWater.Visibility = Visibility.Visible;
                txtWater.Visibility = Visibility.Visible;
                txtblkWaterPercentage.Visibility = Visibility.Visible;

                imgMuscle.Visibility = Visibility.Visible;
                txtMusclePercentage.Visibility = Visibility.Visible;
                txtblkMusclePercentage.Visibility = Visibility.Visible;

                stkMuscleShareAbove.Visibility = Visibility.Visible;
                txtMuscleShareAbove.Visibility = Visibility.Visible;
                txtblkMuscleShareAbovePercentage.Visibility = Visibility.Visible;

                stkMuscleBelow.Visibility = Visibility.Visible;
                txtMuscleShareBelow.Visibility = Visibility.Visible;
                txtblkMuscleShareBelow.Visibility = Visibility.Visible;

                imgBoneMass.Visibility = Visibility.Visible;
                txtBoneMass.Visibility = Visibility.Visible;
                txtblkBoneMassUnit.Visibility = Visibility.Visible;

                lblBMR.Visibility = Visibility.Visible;
                txtBMR.Visibility = Visibility.Visible;
                txtblkBMR.Visibility = Visibility.Visible;

                lblAMR.Visibility = Visibility.Visible;
                txtAMR.Visibility = Visibility.Visible;
                txtblkAMR.Visibility = Visibility.Visible;

                stkActivityLevel.Visibility = Visibility.Visible;
                txtActivityLevel.Visibility = Visibility.Visible;

                brdStressLevelValue.Visibility = Visibility.Hidden;
                brdStressLevel.Visibility = Visibility.Hidden;

                Grid.SetRow(lblManuallyAdded, 5);
                Grid.SetColumn(lblManuallyAdded, 3);
                Grid.SetRow(imgManuallyAdded, 5);
                Grid.SetColumn(imgManuallyAdded, 4);

                Grid.SetRow(lblInclude, 4);
                Grid.SetColumn(lblInclude, 3);
                Grid.SetRow(chkIncludeInGragh, 4);
                Grid.SetColumn(chkIncludeInGragh, 4);

                // In the advanced layout, column 3 holds the comment label and column 4 the
                // comment box and medication link; the basic layout below uses columns 0 and 1.
                Grid.SetColumn(lblComment, 3);
                Grid.SetColumn(brdCommentMedication, 4);
                Grid.SetColumn(stkMedicationLink, 4);
            }
            else
            {
                lblComment.Text = Application.Current.Resources["ScaleAddEdit_DG_CommentBasic"].ToString();
                stkMedicationLink.Visibility = Visibility.Hidden;

                stkBodyFatAbove.Visibility = Visibility.Hidden;
                txtBodyFatAbove.Visibility = Visibility.Hidden;
                txtblkBodyFatAbovePercentage.Visibility = Visibility.Hidden;

                stkBodyFatDown.Visibility = Visibility.Hidden;
                txtBodyFatDown.Visibility = Visibility.Hidden;
                txtblkBodyFatDownPercentage.Visibility = Visibility.Hidden;

                imgWater.Visibility = Visibility.Hidden;
                txtWater.Visibility = Visibility.Hidden;
                txtblkWaterPercentage.Visibility = Visibility.Hidden;

                imgMuscle.Visibility = Visibility.Hidden;
                txtMusclePercentage.Visibility = Visibility.Hidden;
                txtblkMusclePercentage.Visibility = Visibility.Hidden;

                stkMuscleShareAbove.Visibility = Visibility.Hidden;
                txtMuscleShareAbove.Visibility = Visibility.Hidden;
                txtblkMuscleShareAbovePercentage.Visibility = Visibility.Hidden;

                stkMuscleBelow.Visibility = Visibility.Hidden;
                txtMuscleShareBelow.Visibility = Visibility.Hidden;
                txtblkMuscleShareBelow.Visibility = Visibility.Hidden;

                imgBoneMass.Visibility = Visibility.Hidden;
                txtBoneMass.Visibility = Visibility.Hidden;
                txtblkBoneMassUnit.Visibility = Visibility.Hidden;

                lblBMR.Visibility = Visibility.Hidden;
                txtBMR.Visibility = Visibility.Hidden;
                txtblkBMR.Visibility = Visibility.Hidden;

                lblAMR.Visibility = Visibility.Hidden;
                txtAMR.Visibility = Visibility.Hidden;
                txtblkAMR.Visibility = Visibility.Hidden;

                stkActivityLevel.Visibility = Visibility.Hidden;
                txtActivityLevel.Visibility = Visibility.Hidden;

                brdStressLevelValue.Visibility = Visibility.Hidden;
                brdStressLevel.Visibility = Visibility.Hidden;

                Grid.SetRow(lblManuallyAdded, 2);
                Grid.SetColumn(lblManuallyAdded, 3);
                Grid.SetRow(imgManuallyAdded, 2);
                Grid.SetColumn(imgManuallyAdded, 4);

                Grid.SetRow(lblInclude, 1);
                Grid.SetColumn(lblInclude, 3);
                Grid.SetRow(chkIncludeInGragh, 1);
                Grid.SetColumn(chkIncludeInGragh, 4);

                Grid.SetColumn(lblComment, 0);
                Grid.SetColumn(brdCommentMedication, 1);
                Grid.SetColumn(stkMedicationLink, 1);
            }
        }

        /// <summary>
        /// Compares the original measure with a fresh object from the controls through
        /// CheckIfScaleMeasurementChanged, passing "Add" or "Edit". It returns false only when
        /// something changed and the user answers No; true lets the caller go ahead.
        /// </summary>
        public bool AskUserToDiscardChange()
        {
            string isMode = measure.IsAddMode ? "Add" : "Edit";
            bool isUpdate = HelperMethods.CheckIfScaleMeasurementChanged(measure, GetValuesFromUserControl(), isMode);

            if (isUpdate)
            {
                string confirmationMessage = Application.Current.Resources["PageChangesDiscardMeasurements"].ToString();

                var title = measure.IsAddMode ? Application.Current.Resources["ScaleAddEdit_TT_AddMeasurement"].ToString() : Application.Current.Resources["ScaleAddEdit_TT_UpdateMeasurement"].ToString();
                // The "[val]" placeholder is removed and "[val1]" becomes a line break.
                confirmationMessage = confirmationMessage.Replace("[val]", string.Empty);
                confirmationMessage = confirmationMessage.Replace("[val1]", "\n");

                // Yes keeps the result true; No returns false.
                bool val = App.ShowYesNoMsg(confirmationMessage, "");
                if (val == false)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Builds a new ScaleMeasurement from the controls without changing measure or the form,
        /// copying identity, revision, source and device fields from measure. Both the database
        /// save and the change check use it.
        /// </summary>
        public ScaleMeasurement GetValuesFromUserControl()
        {
            ScaleMeasurement pm = new ScaleMeasurement();

            pm.MeasurementDate = Convert.ToDateTime(dpDate.SelectedDate);
            // The time is stored on 1 Jan 0001, as in the MemoryUpdate path, so only its TimeOfDay
            // matters.
            pm.MeasurementTime = new DateTime().Add(txtTime.SelectedTime);
            pm.Comment = HelperMethods.ConvertToString(txtComment.Text);
            pm.IncludeInGraph = chkIncludeInGragh.IsChecked.GetValueOrDefault() == true;
            pm.IsAddedManually = measure.IsAddedManually;
            pm.IsUpdatedManually = measure.IsUpdatedManually;

            // Add mode keeps measure's flags. Editing a manually added measurement gives false.
            // Any other edit gives true if the record was already flagged or if the date text or
            // time of day differs from measure, else false; for example, stored 07:15 and entered
            // 07:45 gives true.
            if (!measure.IsAddMode)
            {
                if (!measure.IsAddedManually)
                {
                    if (measure.IsUpdatedManually)
                        pm.IsUpdatedManually = true;
                    else if (pm.MeasurementDate.ToShortDateString() != measure.Date || pm.MeasurementTime.GetValueOrDefault().TimeOfDay != measure.MeasurementTime.GetValueOrDefault().TimeOfDay || measure.IsUpdatedManually != false)
                        pm.IsUpdatedManually = true;
                    else
                        pm.IsUpdatedManually = false;
                }
                else if (measure.IsAddedManually)
                    pm.IsUpdatedManually = false;
            }

            // For weight and bone mass, when the text equals the stored value in the display unit,
            // both stored units are copied unchanged; otherwise the typed unit is taken and the
            // other is converted. For example, metric with stored 70.0 kg: text "70.0" keeps both
            // values, while "72" sets WeightKg to 72 and WeightPound from ConvertKgToPound.
            if ((HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial")))
            {
                if (measure.WeightPound != HelperMethods.ConvertToDecimal(txtWeight.Text))
                {
                    pm.WeightPound = HelperMethods.ConvertToDecimal(txtWeight.Text);
                    // The bool argument to the conversion is true for weight and false for bone
                    // mass.
                    pm.WeightKg = HelperMethods.ConvertToDecimal(GeneralMethods.ConvertPoundToKg(HelperMethods.ConvertToDouble(pm.WeightPound), true));
                }
                else
                {
                    pm.WeightPound = measure.WeightPound;
                    pm.WeightKg = measure.WeightKg;
                }

                if (measure.BoneMassPound != HelperMethods.ConvertToDecimal(txtBoneMass.Text))
                {
                    pm.BoneMassPound = HelperMethods.ConvertToDecimal(txtBoneMass.Text);
                    pm.BoneMassKg = HelperMethods.ConvertToDecimal(GeneralMethods.ConvertPoundToKg(HelperMethods.ConvertToDouble(pm.BoneMassPound), false));
                }
                else
                {
                    pm.BoneMassKg = measure.BoneMassKg;
                    pm.BoneMassPound = measure.BoneMassPound;
                }
            }
            else
            {
                if (measure.WeightKg != HelperMethods.ConvertToDecimal(txtWeight.Text))
                {
                    pm.WeightKg = HelperMethods.ConvertToDecimal(txtWeight.Text);
                    pm.WeightPound = HelperMethods.ConvertToDecimal(GeneralMethods.ConvertKgToPound(HelperMethods.ConvertToDouble(pm.WeightKg), true));
                }
                else
                {
                    pm.WeightPound = measure.WeightPound;
                    pm.WeightKg = measure.WeightKg;
                }

                if (measure.BoneMassKg != HelperMethods.ConvertToDecimal(txtBoneMass.Text))
                {
                    pm.BoneMassKg = HelperMethods.ConvertToDecimal(txtBoneMass.Text);

                    pm.BoneMassPound = HelperMethods.ConvertToDecimal(GeneralMethods.ConvertKgToPound(HelperMethods.ConvertToDouble(pm.BoneMassKg), false));
                }
                else
                {
                    pm.BoneMassKg = measure.BoneMassKg;
                    pm.BoneMassPound = measure.BoneMassPound;
                }
            }

            // The remaining fields are read straight from their boxes on every call, whether or
            // not they were edited.
            pm.BodyFatPct = HelperMethods.ConvertToDecimal(txtBodyFat.Text);
            pm.BodyFatPctLower = HelperMethods.ConvertToDecimal(txtBodyFatDown.Text);
            pm.BodyFatPctUpper = HelperMethods.ConvertToDecimal(txtBodyFatAbove.Text);
            pm.WaterPct = HelperMethods.ConvertToDecimal(txtWater.Text);
            pm.MusclePct = HelperMethods.ConvertToDecimal(txtMusclePercentage.Text);
            pm.MusclePctUpper = HelperMethods.ConvertToDecimal(txtMuscleShareAbove.Text);
            pm.MusclePctLower = HelperMethods.ConvertToDecimal(txtMuscleShareBelow.Text);
            pm.BMI = HelperMethods.ConvertToDecimal(txtBMI.Text);
            pm.BMRKCal = HelperMethods.ConvertToInt(txtBMR.Text);
            pm.AMRKCal = HelperMethods.ConvertToInt(txtAMR.Text);
            pm.ActivityGrade = HelperMethods.ConvertToInt(txtActivityLevel.Text);
            pm.IsAddMode = measure.IsAddMode;
            // Rounded the same way as described for stressLevel.
            pm.StressLevel = Convert.ToInt32(stressLevel);
            // Set to the current time on each call.
            pm.UpdatedDate = DateTime.Now;

            pm.Revision = measure.Revision;
            // PatientId comes from the currently selected patient, not from measure.
            pm.PatientId = GeneralDeclaration.currentSelectedPatientId;
            pm.ScaleMeasurementID = measure.ScaleMeasurementID;

            //Source related changes
            pm.Source = measure.Source;
            pm.DeviceId = measure.DeviceId;

            return pm;
        }

        #endregion PrivateMethods

        #region InternalUse

        /// <summary>
        /// For advanced users only, fills selectedMedication and shows its names in txtMedicine
        /// separated by "; ". For example, names A and B give "A; B", and an empty list gives an
        /// empty box. For other users, txtMedicine is left unchanged.
        /// </summary>
        private void UpdateMedicineNames()
        {
            String medicineNames = String.Empty;

            if (GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                // A stored measurement edited normally takes its links from the global list by
                // ScaleMeasurementID; add and memory modes copy the in-memory picks.
                if (!measure.IsAddMode && operationMode.Equals(string.Empty))
                {
                    selectedMedication = GeneralDeclaration.measurementMedicationRefForCurrentUser
                        .Where(m => m.ScaleMeasurementId == measure.ScaleMeasurementID)
                        .Select(m => new MeasurementMedicationRef()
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
                    // A null memoryUpdatedMedications leaves selectedMedication as it was.
                    if (memoryUpdatedMedications != null)
                    {
                        selectedMedication = memoryUpdatedMedications
                            .Select(m => new MeasurementMedicationRef()
                            {
                                MedicationId = m.MedicationId,
                                MedicationName = m.MedicationName,
                                Dose = m.Dose,
                                HowOftenTaken = m.HowOftenTaken,
                                DoseDisplayValueOnly = m.DoseDisplayValueOnly
                            }).ToList<MeasurementMedicationRef>();
                    }
                }

                medicineNames = string.Empty;
                // The loop variable shares its name with the mmr field only inside this loop; the
                // field itself is not touched.
                foreach (MeasurementMedicationRef mmr in selectedMedication)
                {
                    if (!string.IsNullOrEmpty(medicineNames))
                        medicineNames += "; ";

                    medicineNames += mmr.MedicationName;
                }

                this.txtMedicine.Text = medicineNames;
            }
        }

        #endregion InternalUse
    }
}
