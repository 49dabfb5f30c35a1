/*
 * Runs a WPF dialog that adds or edits one temperature measurement: date, time, value in Celsius
 * or Fahrenheit, comment, graph flag and linked medications. The caller sets measure (with
 * IsAddMode) and optionally operationMode before showing it, and Loaded fills the controls through
 * AssignValues. Save validates with ValidateAllControls and then takes one of two paths. In
 * "MemoryUpdate" mode it writes the edits back onto the in-memory measure and raises
 * OnMemoryUpdate. Otherwise it builds a fresh record with GetValuesFromUserControl, inserts or
 * updates it through TemperatureService, and raises OnUpdate. The medicine link opens
 * chMeasurementMedicationRef, whose events rebuild the shared medication lists and refresh the
 * medicine text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using MilaBex.Core.Entity;
using MilaBex.Service;
using static MilaBex.Core.Enums;
using MilaBex.Client.HelperClasses;
using MilaBex.Core;
using MilaBex.Core.Utility;
using System.Linq.Expressions;
using System.Windows.Media.Animation;
using System.ComponentModel;
using Telerik.Windows.Controls;
using Newtonsoft.Json;
using SharpRaven.Data;
using Telerik.Windows.Documents.Model;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for chAddEditTemperatureMeasurement.xaml
    /// </summary>
    public partial class chAddEditTemperatureMeasurement : Window
    {
        /// <summary>
        /// Raised after a successful insert or update through the service, and on Cancel when the
        /// medication picker stored references itself; it is invoked directly, so callers attach a
        /// handler before showing the dialog.
        /// </summary>
        public event RoutedEventHandler OnUpdate;
        /// <summary>
        /// "MemoryUpdate" (compared case-insensitively) makes Save edit only the in-memory measure;
        /// an empty value with an existing measure means a normal stored edit whose medication
        /// references come from the global list.
        /// </summary>
        public string operationMode = string.Empty;
        /// <summary>
        /// Collects the labels of empty required fields; ValidateAllControls resets it at the start
        /// of each run.
        /// </summary>
        string validationMessage = string.Empty;
        /// <summary>
        /// Raised only in MemoryUpdate mode, after the controls have been copied onto measure and
        /// the dialog result is set; nothing is written to the service on that path.
        /// </summary>
        public event RoutedEventHandler OnMemoryUpdate;

        /// <summary>
        /// Medications picked in add or memory modes; Save attaches this same list instance (not a
        /// copy) as MeasurementMedicationRefToInsert.
        /// </summary>
        public List<MeasurementMedicationRef> memoryUpdatedMedications = new List<MeasurementMedicationRef>();
        /// <summary>
        /// The references shown in txtMedicine; in normal edit mode they are also handed to the
        /// picker as its current selection.
        /// </summary>
        List<MeasurementMedicationRef> selectedMedication = new List<MeasurementMedicationRef>();

        #region "Measurement Medication Ref"

        /// <summary>
        /// Built from the same picker selection as memoryUpdatedMedications, but carrying the JSON
        /// payload fields; the update path reads it to build userMedicationJsonData.
        /// </summary>
        public List<UserMedication> memoryUpdatedUserMedications = new List<UserMedication>();
        /// <summary>
        /// Filled during an update with one record per memory-updated medication; this class only
        /// ever appends to it, so every update run adds its entries after any earlier ones.
        /// </summary>
        public List<UserMedication> userMedicationJsonData = new List<UserMedication>();

        #endregion

        /// <summary>
        /// Must be assigned by the caller before the window loads; AssignValues skips filling when
        /// it is null, but Save, the medicine link and GetValuesFromUserControl all read its
        /// members.
        /// </summary>
        public TemperatureMeasurement measure;
        TemperatureService measurementService;
        /// <summary>
        /// Set once a save succeeds so Closing skips the unsaved-changes check.
        /// </summary>
        public bool isDataSaved;
        /// <summary>
        /// Kept as a field so the picker's event handlers can read its memoryUpdatedMeasurements
        /// after it raises them.
        /// </summary>
        chMeasurementMedicationRef measurementMedicationRef;
        /// <summary>
        /// Scratch values for the unit conversions done when a radio button is checked.
        /// </summary>
        decimal fahrenheit;
        decimal celsius;
        /// <summary>
        /// Text of txtValue before the latest edit; the input filter falls back to it when new text
        /// is rejected.
        /// </summary>
        public string oldTemperatureValue;
        /// <summary>
        /// Its Source is the basis for each user medication RecordIdentifier built during an
        /// update.
        /// </summary>
        public Medication medicationData = new Medication();
        /// <summary>
        /// Set when the picker inserted references itself, so Cancel still raises OnUpdate and the
        /// caller reloads.
        /// </summary>
        bool isMedicationUpdated = false;
        /// <summary>
        /// Inclusive limits checked in ValidateAllControls; the Fahrenheit pair matches the Celsius
        /// pair, e.g. 34 * 9 / 5 + 32 = 93.2 and 42.2 * 9 / 5 + 32 = 107.96, which is about 108.
        /// </summary>
        double minCel = 34;
        double maxCel = 42.2;
        double minFahrenheit = 93.2;
        double maxFahrenheit = 108;

        #region Constructor

        /// <summary>
        /// Setting Owner can throw (for example when the main window was never shown); the error is
        /// reported and construction still continues.
        /// </summary>
        public chAddEditTemperatureMeasurement()
        {            
            try
            {
                this.Owner = Application.Current.MainWindow;
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
            InitializeComponent();

            // Filling the controls waits for Loaded because the caller sets measure and
            // operationMode after construction.
            Loaded += chAddEditTemperatureMeasurement_Loaded;
            Closing += chAddEditTemperatureMeasurement_Closing;
            measurementService = new TemperatureService();
        }

        #endregion

        #region Events

        private void chAddEditTemperatureMeasurement_Loaded(object sender, RoutedEventArgs e)
        {
            dpDate.DisplayDate = DateTime.Today;
            // The time picker follows the user's 12/24-hour setting.
            txtTime.Is24Hours = GeneralDeclaration.settings.Is24Hours;

            // Registers this window with App as the current child page; Closing clears that
            // registration again.
            App.chTemperatureMeasurement = sender as chAddEditTemperatureMeasurement;
            App.SetCurrentPage(PageType.ChildWindow, null, App.chTemperatureMeasurement);
            // Blacks out every day from tomorrow onward so the calendar can't pick a future date;
            // a stored future date is handled separately in AssignValues.
            dpDate.BlackoutDates.Add(new CalendarDateRange(DateTime.Today.Date.AddDays(1), DateTime.MaxValue.Date));
            AssignValues();
        }

        /// <summary>
        /// Closes without asking once data is saved; otherwise App.CheckForChanges decides, and a
        /// false result cancels the close so the dialog stays open.
        /// </summary>
        private void chAddEditTemperatureMeasurement_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (isDataSaved)
            {
                App.SetCurrentPage(PageType.None, null, null); return;
            }
            bool IsContinue = App.CheckForChanges(true);
            if (!IsContinue)
            {
                e.Cancel = true;
            }
            else
                App.SetCurrentPage(PageType.None, null, null);

        }

        private void dpDate_KeyDown(object sender, KeyEventArgs e)
        {
            GeneralValidations.ValidDateCharacters(sender, e);
        }

        /// <summary>
        /// Only warns about a future date and leaves it selected; ValidateAllControls rejects it
        /// again when the user saves.
        /// </summary>
        private void dpDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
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
        /// Runs only when ValidateAllControls returns an empty string; otherwise that string is
        /// shown as a warning and nothing changes.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            DateTime? origMeasurementDate = null;
            TimeSpan? initialTimeSpan = null;
            string validationMsg = string.Empty;
            validationMsg = ValidateAllControls();
            if (string.IsNullOrEmpty(validationMsg))
            {
                string executionResult = string.Empty;

                GeneralDeclaration.CurrentSelectedMeasurementDate = dpDate.SelectedDate.Value;

                // Memory update: only comment, date/time and graph flag are copied onto the
                // existing measure; the temperature value is not copied and no service call is
                // made.
                if (operationMode.Equals("MemoryUpdate", StringComparison.OrdinalIgnoreCase))
                {
                    // The original timestamp is captured before it is overwritten so the change
                    // check below can compare against it.
                    origMeasurementDate = measure.MeasurementDate;
                    initialTimeSpan = measure.MeasurementDate.TimeOfDay;

                    DateTime currentSelecteddate = Convert.ToDateTime(dpDate.SelectedDate);
                    measure.Comment = txtComment.Text.Trim();
                    // Rebuilds the timestamp from the picked day plus the time picker's hours,
                    // minutes and seconds.
                    measure.MeasurementDate = new DateTime(currentSelecteddate.Year, currentSelecteddate.Month, currentSelecteddate.Day, txtTime.SelectedTime.Hours, txtTime.SelectedTime.Minutes, txtTime.SelectedTime.Seconds);
                    measure.IncludeInGraph = chkIncludeInGragh.IsChecked.GetValueOrDefault() && chkIncludeInGragh.IsChecked.HasValue;
                    if (origMeasurementDate != dpDate.SelectedDate || initialTimeSpan != txtTime.SelectedTimeValue)
                        measure.IsUpdatedManually = true;

                    // Setting DialogResult closes the modal dialog; isDataSaved is set first so
                    // Closing doesn't prompt.
                    isDataSaved = true;
                    DialogResult = true;
                    OnMemoryUpdate?.Invoke(null, null);
                }
                else
                {
                    try
                    {
                        // Replaces the field with a new object read from the controls; its
                        // identity, source and add-mode flag are copied from the previous measure
                        // inside GetValuesFromUserControl.
                        measure = GetValuesFromUserControl();
                        measure.MeasurementMedicationRefToInsert = new List<MeasurementMedicationRef>();
                        // The freshly created list on the previous line is immediately replaced by
                        // the shared picker list.
                        measure.MeasurementMedicationRefToInsert = memoryUpdatedMedications;
                        if (measure.IsAddMode)
                        {
                            // The new Source combines the PC prefix, release version, device id,
                            // the TEM table prefix and this patient's last used identity counter
                            // for the temperature table.
                            measure.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, TablePrefix.TEM.ToString(), new CommonService().GetLastUsedIdentity(measure.PatientId, MedicationTableList.TemperatureMeasurements.ToString()).Counter);
                            measure.IsAddedManually = true;
                            measure.IsUpdatedManually = false;

                            // Rounding off temperature values
                            measure.Celsius = Decimal.Round(measure.Celsius, 2, MidpointRounding.AwayFromZero);
                            measure.Fahrenheit = Decimal.Round(measure.Fahrenheit, 2, MidpointRounding.AwayFromZero);
                            
                            // The service reports its outcome as a string; only the two literal
                            // failure texts below count as failures.
                            executionResult = measurementService.InsertTemperatureMeasurementSingle(measure);
                            // These helper reload calls run whatever the insert result was.
                            HelperClass helperClass = new HelperClass();
                            helperClass.SelectMedicationForAllUsers(MedicationDataType.MedicationRef);

                            helperClass.SelectMedicationAndMedicationRefByPatientId(GeneralDeclaration.currentSelectedPatientId);

                            // On either failure the warning is shown and the dialog stays open for
                            // another attempt; any other result counts as success.
                            switch (executionResult)
                            {
                                case "Duplicate record found.":
                                    App.ShowWarningMsg(Application.Current.Resources["DuplicateMessage"].ToString());
                                    break;
                                case "Error occurred.":
                                    App.ShowWarningMsg(Application.Current.Resources["WarningMessage"].ToString());
                                    break;
                                default:
                                    App.ShowOkMsg(Application.Current.Resources["AddMeasurementSuccess"].ToString());
                                    isDataSaved = true;
                                    // Success closes the dialog with a false result, so callers
                                    // learn about the save through OnUpdate rather than the dialog
                                    // result.
                                    DialogResult = false;
                                    OnUpdate(null, null);
                                    break;
                            }
                        }
                        else
                        {
                            // UpdatedSource is derived from the record's existing Source.
                            measure.UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, measure.Source);
                            // Each medication chosen in the picker becomes a new user-medication
                            // record linked to the patient's Source and this measurement's
                            // UpdatedSource, with both taken date and taken time set to the
                            // measurement timestamp.
                            foreach (UserMedication iLoop in memoryUpdatedUserMedications)
                            {
                                UserMedication userMedication = new UserMedication();
                                userMedication.UserRecordIdentifier = GeneralDeclaration.currentPatientDetails.Source;
                                userMedication.MeasurementRecordIdentifier = measure.UpdatedSource;
                                UserMedicationJsonData userMedicationJsonData = new UserMedicationJsonData();
                                userMedicationJsonData.UserRecordIdentifier = GeneralDeclaration.currentPatientDetails.Source;
                                userMedicationJsonData.MedicationRecordIdentifier = iLoop.UserJsonData.MedicationRecordIdentifier.ToString();
                                userMedicationJsonData.Dose = iLoop.UserJsonData.Dose;
                                userMedicationJsonData.DoseUnit = iLoop.UserJsonData.DoseUnit;
                                userMedicationJsonData.HowOftenTaken = iLoop.UserJsonData.HowOftenTaken;
                                userMedicationJsonData.RecordIdentifier = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, medicationData.Source);
                                userMedicationJsonData.IsDeleted = false;
                                userMedicationJsonData.MedicationTakenDate = measure.MeasurementDate;
                                userMedicationJsonData.MedicationTakenTime = measure.MeasurementDate;
                                userMedicationJsonData.isAssociatedWithMeasurement = true;
                                userMedication.UserJsonData = userMedicationJsonData;
                                // JsonData is the serialized form of the payload built above, so
                                // the two stay in step.
                                userMedication.JsonData = JsonConvert.SerializeObject(userMedicationJsonData);
                                this.userMedicationJsonData.Add(userMedication);
                            }

                            // The update receives only the measurement; the user-medication
                            // records built above stay in the public userMedicationJsonData list.
                            executionResult = measurementService.UpdateTemperatureMeasurementById(measure);

                            switch (executionResult)
                            {
                                case "Duplicate record found.":
                                    App.ShowWarningMsg(Application.Current.Resources["DuplicateMessage"].ToString());
                                    break;
                                case "Error occurred.":
                                    App.ShowWarningMsg(Application.Current.Resources["WarningMessage"].ToString());
                                    break;
                                default:
                                    App.ShowOkMsg(Application.Current.Resources["UpdateMeasurementSuccess"].ToString());
                                    isDataSaved = true;
                                    DialogResult = false;
                                    OnUpdate(null, null);
                                    break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors while building or saving are reported and the dialog stays open.
                        GeneralMethods.HandleError(ex);
                    }
                }
            }
            else
                App.ShowWarningMsg(validationMsg);
        }


        /// <summary>
        /// If the picker already stored references, the caller is told to reload before the dialog
        /// closes with a false result.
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
        /// Reloads the patient's medication data when measure has a positive patient id, then opens
        /// the picker only if the current user has any medication.
        /// </summary>
        private void lnkChooseMedicine_Click(object sender, RoutedEventArgs e)
        {
            HelperClass helperClass = new HelperClass();
            if (measure != null && measure.PatientId > 0)
                helperClass.SelectMedicationAndMedicationRefByPatientId(measure.PatientId);
            bool IsMedication = helperClass.CheckIfMedicationExistsForCurrentUser();
            if (IsMedication)
            {
                measurementMedicationRef = new chMeasurementMedicationRef();
                measurementMedicationRef.parentDeviceClass = DeviceClassName.Temperature;
                // Picker mode depends on context: a stored record in normal edit uses Add with the
                // global references and the measurement id; add mode uses MemoryEdit with the
                // memory list; MemoryUpdate uses DataTransfer. Any other operationMode leaves the
                // selection unset.
                if (!measure.IsAddMode && operationMode.Equals(string.Empty))
                {
                    measurementMedicationRef.selectedMedications = selectedMedication;
                    measurementMedicationRef.measurementID = measure.TemperatureMeasurementID;
                    measurementMedicationRef.operationMode = chMeasurementMedicationRef.OperationMode.Add;
                }
                else if (measure.IsAddMode)
                {
                    measurementMedicationRef.selectedMedications = memoryUpdatedMedications;
                    measurementMedicationRef.operationMode = chMeasurementMedicationRef.OperationMode.MemoryEdit;
                }
                else
                {
                    if (operationMode.Equals("MemoryUpdate", StringComparison.OrdinalIgnoreCase))
                    {
                        measurementMedicationRef.selectedMedications = memoryUpdatedMedications;
                        measurementMedicationRef.operationMode = chMeasurementMedicationRef.OperationMode.DataTransfer;
                    }
                }
                // Handlers are attached before ShowDialog, which blocks until the picker closes,
                // so its events run while this window waits.
                measurementMedicationRef.OnMemoryUpdate += chAddEditTemperature_OnMemoryUpdate;
                measurementMedicationRef.OnDataTransferMemoryUpdate += chAddEditTemperature_OnDataTransferMemoryUpdate;
                measurementMedicationRef.OnInsert += chAddEditTemperature_OnInsert;
                measurementMedicationRef.ShowDialog();
            }
            else
            {
                App.ShowWarningMsg(Application.Current.Resources["NoMedicationError"].ToString());
            }
        }

        /// <summary>
        /// The picker saved references itself; the flag makes Cancel still notify the caller, and
        /// the names are re-read from the global list.
        /// </summary>
        private void chAddEditTemperature_OnInsert(object sender, RoutedEventArgs e)
        {
            isMedicationUpdated = true;
            UpdateMedicineNames();
        }

        /// <summary>
        /// Replaces both lists instead of merging, so medications the user deselected drop out;
        /// each picked Medication yields one MeasurementMedicationRef for insertion and one
        /// UserMedication payload.
        /// </summary>
        private void chAddEditTemperature_OnMemoryUpdate(object sender, RoutedEventArgs e)
        {
            memoryUpdatedMedications = new List<MeasurementMedicationRef>();

            // To show medication selected for add measurements
            foreach (Medication medication in measurementMedicationRef.memoryUpdatedMeasurements)
            {
                Medication measurementMedication = medication;
                MeasurementMedicationRef measurementMedications = new MeasurementMedicationRef();
                measurementMedications.MedicationId = measurementMedication.MedicationId;
                measurementMedications.DoseDisplayValueOnly = measurementMedication.DoseDisplayValueOnly;
                measurementMedications.Dose = measurementMedication.Dose;
                measurementMedications.DoseUnit = measurementMedication.DoseUnit;
                measurementMedications.HowOftenTaken = measurementMedication.HowOftenTaken;
                measurementMedications.PatientId = GeneralDeclaration.currentSelectedPatientId;
                measurementMedications.MedicationName = measurementMedication.MedicationName;
                memoryUpdatedMedications.Add(measurementMedications);
            }

            memoryUpdatedUserMedications = new List<UserMedication>();
            foreach (Medication measurementMedication in measurementMedicationRef.memoryUpdatedMeasurements)
            {
                Medication medication = measurementMedication;
                UserMedication userMedication = new UserMedication();
                userMedication.UserJsonData = new UserMedicationJsonData();
                userMedication.UserJsonData.UserRecordIdentifier = GeneralDeclaration.currentPatientDetails.Source;
                // The medication's Source identifies it in the payload; the update path later
                // copies this into MedicationRecordIdentifier.
                userMedication.UserJsonData.MedicationRecordIdentifier = medication.Source;
                userMedication.UserJsonData.Dose = medication.Dose;
                userMedication.UserJsonData.DoseUnit = medication.DoseUnit;
                userMedication.UserJsonData.HowOftenTaken = medication.HowOftenTaken;
                userMedication.UserJsonData.MedicationName = medication.MedicationName;
                memoryUpdatedUserMedications.Add(userMedication);
            }
            UpdateMedicineNames();
        }
        /// <summary>
        /// Same rebuild as the memory-update handler, raised by the picker in DataTransfer mode.
        /// </summary>
        private void chAddEditTemperature_OnDataTransferMemoryUpdate(object sender, RoutedEventArgs e)
        {
            memoryUpdatedMedications = new List<MeasurementMedicationRef>();

            foreach (Medication medication in measurementMedicationRef.memoryUpdatedMeasurements)
            {
                Medication measurementMedication = medication;
                MeasurementMedicationRef measurementMedications = new MeasurementMedicationRef();
                measurementMedications.MedicationId = measurementMedication.MedicationId;
                measurementMedications.DoseDisplayValueOnly = measurementMedication.DoseDisplayValueOnly;
                measurementMedications.Dose = measurementMedication.Dose;
                measurementMedications.DoseUnit = measurementMedication.DoseUnit;
                measurementMedications.HowOftenTaken = measurementMedication.HowOftenTaken;
                measurementMedications.PatientId = GeneralDeclaration.currentSelectedPatientId;
                measurementMedications.MedicationName = measurementMedication.MedicationName;
                memoryUpdatedMedications.Add(measurementMedications);
            }

            memoryUpdatedUserMedications = new List<UserMedication>();
            foreach (Medication measurementMedication in measurementMedicationRef.memoryUpdatedMeasurements)
            {
                Medication medication = measurementMedication;
                UserMedication userMedication = new UserMedication();
                userMedication.UserJsonData = new UserMedicationJsonData();
                userMedication.UserJsonData.UserRecordIdentifier = GeneralDeclaration.currentPatientDetails.Source;
                userMedication.UserJsonData.MedicationRecordIdentifier = medication.Source;
                userMedication.UserJsonData.Dose = medication.Dose;
                userMedication.UserJsonData.DoseUnit = medication.DoseUnit;
                userMedication.UserJsonData.HowOftenTaken = medication.HowOftenTaken;
                userMedication.UserJsonData.MedicationName = medication.MedicationName;
                memoryUpdatedUserMedications.Add(userMedication);
            }
            UpdateMedicineNames();
        }
        // Memory Update Controls
        void UpdateMedicineNames()
        {
            string medicineNames;
            if (GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                if (!measure.IsAddMode && operationMode.Equals(string.Empty))
                {
                    // Normal edit of a stored record: the references come from the global list,
                    // filtered by this measurement's id.
                    selectedMedication = GeneralDeclaration.measurementMedicationRefForCurrentUser.Where(m => m.TemperatureMeasurementID == measure.TemperatureMeasurementID).Select(m => new MeasurementMedicationRef { MedicationId = m.MedicationId, MedicationName = m.MedicationName, Dose = m.Dose, DoseUnit = m.DoseUnit, HowOftenTaken = m.HowOftenTaken, DoseDisplayValueOnly = m.DoseDisplayValueOnly }).ToList();
                }
                else if (memoryUpdatedMedications != null)
                {
                    // Otherwise the memory list is copied; if it is null, selectedMedication keeps
                    // its previous contents.
                    selectedMedication = memoryUpdatedMedications.Select(m => new MeasurementMedicationRef { MedicationId = m.MedicationId, MedicationName = m.MedicationName, Dose = m.Dose, HowOftenTaken = m.HowOftenTaken, DoseDisplayValueOnly=m.DoseDisplayValueOnly }).ToList();
                }
                medicineNames = string.Empty;
                // Names are joined with "; ", so two medications A and B show as "A; B", and an
                // empty list gives an empty text.
                foreach (MeasurementMedicationRef medicationRef in selectedMedication)
                {
                    if (!string.IsNullOrEmpty(medicineNames))
                        medicineNames += "; ";

                    medicineNames += medicationRef.MedicationName;
                }
                txtMedicine.Text = medicineNames;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Fills the controls from measure; nothing happens if it is null.
        /// </summary>
        void AssignValues()
        {
            try
            {
                if (measure != null)
                {
                    // Only manually added values are editable; values from a device stay
                    // read-only.
                    if (measure.IsAddedManually)
                    {
                        txtValue.IsReadOnly = false;
                        lblManuallyAdded.Text = Application.Current.Resources["ScaleAddEdit_TB_ManuallyAdded"].ToString();
                        lblManuallyAdded.Visibility = imgManuallyAdded.Visibility = Visibility.Visible;
                    }

                    else
                        txtValue.IsReadOnly = true;

                    if (measure.IsAddMode)
                    {
                        chkIncludeInGragh.IsChecked = true;
                        lblManuallyAdded.Text = Application.Current.Resources["ScaleAddEdit_TB_ManuallyAdded"].ToString();
                        Title = Application.Current.Resources["ScaleAddEdit_TT_AddMeasurement"].ToString();                    

                        imgManuallyAdded.Visibility = Visibility.Visible;
                        lblManuallyAdded.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        Title = Application.Current.Resources["ScaleAddEdit_TT_UpdateMeasurement"].ToString();
                        chkIncludeInGragh.IsChecked = measure.IncludeInGraph;
                        // A stored future date is not put into the picker, since those days are
                        // blacked out; an info line names the date, and validation will then
                        // require a date.
                        if (measure.MeasurementDate.Date <= DateTime.Now.Date)
                            dpDate.SelectedDate = measure.MeasurementDate;
                        else
                        {
                            stkFutureDate.Visibility = Visibility.Visible;
                            txtblkFutureDateMsg.Text = Application.Current.Resources["ScaleAddEdit_TB_FutureDateInfo"].ToString().Replace("[Date]", this.measure.MeasurementDate.ToShortDateString());
                        }

                        // Device records that were changed by hand get the "manually updated"
                        // label instead.
                        if (!(measure.IsAddedManually))
                        {
                            if(measure.IsUpdatedManually)
                            {
                                lblManuallyAdded.Text = Application.Current.Resources["Analysis_DG_ManuallyUpdated"].ToString();
                                lblManuallyAdded.Visibility = imgManuallyAdded.Visibility = Visibility.Visible;
                            }
                        }
                    }
                    txtTime.SelectedTime = Convert.ToDateTime(measure.MeasurementTime).TimeOfDay;
                    txtComment.Text = measure.Comment;

                    UpdateMedicineNames();

                    // The radio button is checked before the text is set; its Checked handler
                    // converts whatever text is present, so setting the text first would convert
                    // the stored value a second time.
                    if (GeneralDeclaration.TemperatureSettingsForCurrentUser.TemperatureUnit == (int)TemperatureConverstion.Celsius)
                    {
                        rbCelsius.IsChecked = true;
                        // One decimal place fits the length limits, e.g. "37.5" in 4 characters
                        // and "100.4" in 5; a zero value shows as blank so a new record starts
                        // empty.
                        txtValue.Text = measure.Celsius.ToString("F1");
                        txtValue.MaxLength = 4;
                        if (measure.Celsius == 0)
                            txtValue.Text = "";
                    }
                    else if (GeneralDeclaration.TemperatureSettingsForCurrentUser.TemperatureUnit == (int)TemperatureConverstion.Fahrenheit)
                    {
                        rbFahrenheit.IsChecked = true;
                        txtValue.Text = measure.Fahrenheit.ToString("F1");
                        txtValue.MaxLength = 5;
                        if (measure.Fahrenheit == 0)
                            txtValue.Text = "";
                    }
                    // The filled value becomes the baseline for the input filter in
                    // txtValue_TextChanged.
                    SetOldTemperatureValue();
                    UpdateMedicineNames();
                }

            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// Returns an empty string when every check passes. Missing fields go into
        /// validationMessage, while a future date and out-of-range values go into validationMsg;
        /// both are merged at the end.
        /// </summary>
        string ValidateAllControls()
        {
            validationMessage = string.Empty;
            string validationMsg;
            if (!(dpDate.Text.Trim() != string.Empty))
            {
                validationMessage += "\n" + lblDate.Text;
            }
            if (!(txtTime.SelectedTime.ToString().Trim() != string.Empty))
            {
                validationMessage += "\n" + txtblkTime.Text;
            }
            // Exactly one unit must be checked; none or both count as a missing unit.
            if (!(rbCelsius.IsChecked == true || rbFahrenheit.IsChecked == true) ||
                (rbCelsius.IsChecked == true && rbFahrenheit.IsChecked == true))
            {
                validationMessage += "\n" + txtblkMeasurementUnit.Text;
            }
            
            if (!(txtValue.Text.Trim() != string.Empty))
            {
                validationMessage += "\n" + lblTempValue.Text;
            }
            
            if (!String.IsNullOrEmpty(validationMessage))
            {
                validationMessage = Application.Current.Resources["FieldsRequired"] + validationMessage + "\n";
            }

            validationMsg = string.Empty;

            if (dpDate.SelectedDate != null)
                if (dpDate.SelectedDate.Value.Date > DateTime.Now.Date)
                    validationMsg = Application.Current.Resources["DateWarning"] + "\n" + validationMsg;

            double tempValue = 0;
            string range = string.Empty;
            // Parses with Double.TryParse, then compares as decimals against inclusive limits,
            // e.g. 37.5 °C passes, while 33.9 °C and 108.1 °F fail.
            if (txtValue.Text.Trim() != string.Empty)
            {
                if (Double.TryParse(txtValue.Text, out tempValue))
                {
                    if (rbFahrenheit.IsChecked == true && rbCelsius.IsChecked != true)
                    {
                        if (!(Convert.ToDecimal(txtValue.Text) >= Convert.ToDecimal(minFahrenheit)
                            && Convert.ToDecimal(txtValue.Text) <= Convert.ToDecimal(maxFahrenheit)))
                        {
                            validationMsg = validationMsg + "\n" + lblTempValue.Text + " " + Application.Current.Resources["Range"];
                            // The range text's [val1] placeholder is filled with the unit's valid
                            // range.
                            validationMsg = validationMsg.Replace("[val1]", Application.Current.Resources["validTemperatureRangeFahrenheit"].ToString());
                        }
                    }
                    if (rbFahrenheit.IsChecked != true && rbCelsius.IsChecked == true)
                    {
                        if (!(Convert.ToDecimal(txtValue.Text) >= Convert.ToDecimal(minCel)
                            && Convert.ToDecimal(txtValue.Text) <= Convert.ToDecimal(maxCel)))
                        {
                            validationMsg = validationMsg + "\n" + lblTempValue.Text + " " + Application.Current.Resources["Range"];
                            validationMsg = validationMsg.Replace("[val1]", Application.Current.Resources["validTemperatureRangeCelsius"].ToString());
                        }
                    }
                }
                else
                {
                    range = range + "\n" + Application.Current.Resources["Temperature_Value"];
                }
            }
            // Text that isn't a number replaces the date and range messages: the result is the
            // missing fields plus the ValidValue header and the value entry.
            if (!string.IsNullOrEmpty(range))
            {
                range = Environment.NewLine + Application.Current.Resources["ValidValue"] + range;
                validationMessage = validationMessage + range;
                validationMsg = validationMessage;
            }
            else
            {
                // Otherwise any date or range problems go after the missing fields under the
                // ValidValue header; with no problems the result is just the missing-field text,
                // possibly empty.
                if (!string.IsNullOrEmpty(validationMsg))
                {
                    validationMsg = Environment.NewLine + Application.Current.Resources["ValidValue"] + validationMsg;
                    validationMessage = validationMessage + validationMsg;
                }
                validationMsg = validationMessage;
            }
            return validationMsg;
        }

        /// <summary>
        /// Returns false only when the controls differ from measure and the user declines the
        /// prompt; it returns true when nothing changed or the user agrees to discard.
        /// </summary>
        public bool AskUserToDiscardChange()
        {
            // This local operationMode only tells the comparison whether the record is new; it
            // shadows the field of the same name.
            string operationMode = this.measure.IsAddMode ? OperationMode.Add.ToString() : OperationMode.Edit.ToString();

            if
                (
                    HelperMethods.CheckIfTemperatureMeasurementChanged(this.measure, GetValuesFromUserControl(), operationMode)

                )
            {
                string message = Application.Current.Resources["PageChangesDiscardMeasurements"].ToString();

                // The message's [val] placeholder is removed and [val1] becomes a line break.
                message = message.Replace("[val]", string.Empty);
                message = message.Replace("[val1]", "\n");

                bool isConfirmedByUser = App.ShowYesNoMsg(message, string.Empty);
                if (!isConfirmedByUser)
                {
                    return false;
                }
            }
            return true;

        }

        /// <summary>
        /// Builds a new record from the controls without touching measure; MeasurementDate is the
        /// picked day at midnight, and MeasurementTime is that day plus the picker's time.
        /// </summary>
        public TemperatureMeasurement GetValuesFromUserControl()
        {
            DateTime convertedDate = Convert.ToDateTime(dpDate.SelectedDate);
            TemperatureMeasurement temperatureMeasurement = new TemperatureMeasurement
            {
                MeasurementDate = Convert.ToDateTime(dpDate.SelectedDate),
                MeasurementTime = convertedDate.Add(txtTime.SelectedTime),
                Comment = txtComment.Text.ConvertToString(),
                IncludeInGraph = this.chkIncludeInGragh.IsChecked == true ? true : false,
                IsAddedManually = measure.IsAddedManually,
                IsUpdatedManually = measure.IsUpdatedManually,
                MeasurementType = (int)TemperatureMeasurementType.FOREHEAD,
                HasFever = false,
                IsNewRecord = true
            };
            // Device records that were already updated stay updated; otherwise they count as
            // updated only when moved to another day, since time and value edits alone don't set
            // the flag here. Manually added records are never marked updated.
            if (!measure.IsAddMode)
            {
                if(!measure.IsAddedManually)
                {
                    if (measure.IsUpdatedManually)
                    {
                        temperatureMeasurement.IsUpdatedManually = true;
                    }
                    else
                    {
                        if (temperatureMeasurement.MeasurementDate.ToShortDateString() == measure.MeasurementDate.ToShortDateString() && measure.IsUpdatedManually == false)
                        {
                            temperatureMeasurement.IsUpdatedManually = false;
                        }
                        else
                        {
                            temperatureMeasurement.IsUpdatedManually = true;
                        }
                    }
                }
                else if (measure.IsAddedManually)
                {
                    temperatureMeasurement.IsUpdatedManually = false;
                }
            }

            // Celsius input: F = C * 9 / 5 + 32 rounded to 2 places, e.g. 37.5 gives 99.5.
            if (this.rbCelsius.IsChecked == true && this.rbFahrenheit.IsChecked != true)
            {
                temperatureMeasurement.Celsius = txtValue.Text.ConvertToDecimal();
                temperatureMeasurement.Fahrenheit = Math.Round(((Convert.ToDecimal(temperatureMeasurement.Celsius) * 9) / 5) + 32, 2);
            }
            // Fahrenheit input: C = (F - 32) * 5 / 9 rounded to 2 places, e.g. 98.6 gives 37.00;
            // with no unit or both checked, both values stay zero.
            if (this.rbCelsius.IsChecked != true && this.rbFahrenheit.IsChecked == true)
            {
                temperatureMeasurement.Fahrenheit = txtValue.Text.ConvertToDecimal();
                temperatureMeasurement.Celsius = Math.Round(((Convert.ToDecimal(temperatureMeasurement.Fahrenheit) - 32) * 5) / 9, 2);
            }
            // Identity, source and device id come from the existing measure so an update targets
            // the same record; the patient id comes from the globally selected patient.
            temperatureMeasurement.IsAddMode = measure.IsAddMode;
            temperatureMeasurement.UpdatedDate = DateTime.Now;
            temperatureMeasurement.PatientId = GeneralDeclaration.currentSelectedPatientId;
            temperatureMeasurement.TemperatureMeasurementID = measure.TemperatureMeasurementID;
            temperatureMeasurement.Source = measure.Source;
            temperatureMeasurement.DeviceId = measure.DeviceId;
            return temperatureMeasurement;
        }

        #endregion

        /// <summary>
        /// Treats the current text as Fahrenheit and shows it in Celsius with one decimal, e.g.
        /// "98.6" becomes "37.0".
        /// </summary>
        private void rbCelsius_Checked(object sender, RoutedEventArgs e)
        {
            if (txtValue.Text != String.Empty)
            {
                celsius = ((Convert.ToDecimal(txtValue.Text) - 32) * 5) / 9;
                txtValue.Text = celsius.ToString("F1");
            }
            // MaxLength limits only what the user types, so the converted text set above is not
            // cut; 4 characters allow values like "37.5".
            txtValue.MaxLength = 4;
            SetOldTemperatureValue();
        }

        private void rbFahrenheit_Checked(object sender, RoutedEventArgs e)
        {
            if (txtValue.Text != String.Empty)
            {
                // Treats the current text as Celsius, e.g. "37.0" becomes 98.60 and is shown as
                // "98.6"; 5 characters allow values like "100.4".
                fahrenheit = Convert.ToDecimal(txtValue.Text) * 9 / 5 + 32;
                txtValue.Text = fahrenheit.ToString("F1");
            }
            txtValue.MaxLength = 5;
            SetOldTemperatureValue();
        }

        private void txtValue_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            GeneralValidations.NotAllowSpaceBar(sender, e);
            // Captures the text before the key changes it, so TextChanged can fall back to it.
            SetOldTemperatureValue();
        }

        /// <summary>
        /// Filters each edit of the value box, keeping the caret near where the user was typing.
        /// </summary>
        private void txtValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            var txtBox = (TextBox)sender;
            if (txtBox.Text != "")
            {
                // When the helper reports more than one separator, the last typed character is
                // dropped and the caret moves to the end.
                if (GeneralValidations.GetDuplicateSepratorCount(txtBox.Text) > 1)
                {
                    txtValue.Text = txtValue.Text.Substring(0, txtValue.Text.Length - 1);
                    txtValue.CaretIndex = txtValue.Text.Length;
                }
                var startselectionIndex = txtValue.CaretIndex;
                var ValidInput = GeneralValidations.CheckValidInputForTemperatureValue(txtBox.Text, oldTemperatureValue);
                // If the filter shortened the text, the caret moves back one place to stay after
                // the last accepted character.
                if (ValidInput.Length != txtValue.Text.Length)
                {
                    startselectionIndex = startselectionIndex - 1;
                }
                if (ValidInput != txtValue.Text && startselectionIndex != -1)
                {
                    // Assigning Text raises TextChanged again; that pass finds the text already
                    // valid, so the recursion stops.
                    txtValue.Text = ValidInput;
                    txtValue.CaretIndex = startselectionIndex;
                }
            }
            // The accepted text becomes the new baseline for the next edit.
            SetOldTemperatureValue();
        }

        private void SetOldTemperatureValue()
        {
            oldTemperatureValue = txtValue.Text;
        }
    }
}
