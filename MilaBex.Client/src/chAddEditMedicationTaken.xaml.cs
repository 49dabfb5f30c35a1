/*
 * A WPF dialog that adds or edits one record of a medication a patient has taken. The caller sets
 * the public fields operationMode and, for Edit, medicationTaken before showing the window,
 * because the Loaded handler reads them. On load, BindCombo fills the three lookup combos and, in
 * Edit mode, AssignValues copies the record into the controls. Save runs ValidateControls and a
 * decimal check, then builds a fresh MedicationTaken in GetValuesFromUserControl and passes it to
 * the service's insert or update. On success it refreshes the cached medication lists through
 * HelperClass, sets isDataSaved, closes the window and raises OnInsert or OnUpdate. Closing
 * without a save goes through App.CheckForChanges, which can cancel the close.
 */
using MilaBex.Client.HelperClasses;
using MilaBex.Core;
using MilaBex.Core.Utility;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using MilaBex.Service;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for chAddEditMedicationTaken.xaml
    /// </summary>
    public partial class chAddEditMedicationTaken : Window
    {
        #region Declaration

        /// <summary>
        /// Set true only after a successful insert or update; the Closing handler reads it to skip
        /// the unsaved-changes check.
        /// </summary>
        public bool isDataSaved;
        /// <summary>
        /// Rebuilt on every ValidateControls call as newline-prefixed labels of failing fields,
        /// then appended to the FieldsRequired warning in btnSave_Click.
        /// </summary>
        private string validationMessage = string.Empty;
        public bool IsValidStrength = true;
        public bool IsValidDose = true;

        #endregion

        #region Event Handlers

        /// <summary>
        /// Raised with null arguments after a successful insert. It is invoked directly, so a
        /// handler must be attached before a save in Add mode.
        /// </summary>
        public event RoutedEventHandler OnInsert;

        public event RoutedEventHandler OnDelete;

        /// <summary>
        /// Raised with null arguments after a successful update. It is invoked directly, so a
        /// handler must be attached before a save in Edit mode.
        /// </summary>
        public event RoutedEventHandler OnUpdate;

        #endregion

        #region Private Variables

        /// <summary>
        /// Lookup lists loaded by BindCombo for the current app culture and used as combo item
        /// sources.
        /// </summary>
        private List<LookupDetails> lstStrengthUnit;
        private List<LookupDetails> lstDoseUnit;
        private List<LookupDetails> lstHowTaken;

        private CommonService commonService;

        #endregion

        #region Public Variables

        /// <summary>
        /// The record being edited. The constructor gives it an empty instance, so in Edit mode it
        /// must be replaced before load: AssignValues reads it, and GetValuesFromUserControl copies
        /// its id and Source.
        /// </summary>
        public MedicationTaken medicationTaken;
        private MedicationTakenService medicationTakenService;
        /// <summary>
        /// Chooses the title, whether the controls are prefilled, and the insert or update path in
        /// btnSave_Click. A value other than Add or Edit makes Save do nothing after validation.
        /// </summary>
        public OperationMode operationMode;

        #endregion

        #region Constructor

        public chAddEditMedicationTaken()
        {
            // The main window becomes the owner, so the dialog is tied to it.
            Owner = App.Current.MainWindow;
            InitializeComponent();
            // The load and close handlers are attached here; both depend on the fields the caller
            // sets after construction.
            Loaded += chAddEditMedicationTaken_Loaded;
            Closing += chAddEditMedicationTaken_Closing;
            medicationTaken = new MedicationTaken();
            medicationTakenService = new MedicationTakenService();
            commonService = new CommonService();
        }

        #endregion

        #region Events

        private void chAddEditMedicationTaken_Loaded(object sender, RoutedEventArgs e)
        {
            // The instance is stored on App so that App.SetCurrentPage, called just below, can
            // refer to it.
            if (sender != null)
                App.chAddEditMedicationTaken = sender as chAddEditMedicationTaken;
            txtTime.Is24Hours = GeneralDeclaration.settings.Is24Hours;
            // Every date from tomorrow to DateTime.MaxValue is blacked out, so future days cannot
            // be picked from the calendar. Typed dates are still checked in
            // dpDate_SelectedDateChanged and ValidateControls.
            dpDate.BlackoutDates.Add(new CalendarDateRange(DateTime.Now.Date.AddDays(1), DateTime.MaxValue));
            App.SetCurrentPage(PageType.ChildWindow, null, App.chAddEditMedicationTaken);
            // Must run before AssignValues, because AssignValues sets SelectedValue on the combos,
            // which only matches an item once ItemsSource is filled.
            BindCombo();
            if (operationMode == OperationMode.Edit)
            {
                Title = Application.Current.Resources["AddEditMedication_TT_Edit"].ToString();
                AssignValues();
            }
        }

        /// <summary>
        /// Check for changes, reset the current page
        /// </summary>
        private void chAddEditMedicationTaken_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // After a save the window closes without asking. Otherwise App.CheckForChanges
            // decides, and a false answer cancels the close so the user keeps editing.
            if (isDataSaved)
            {
                App.SetCurrentPage(PageType.None, null, null);
            }
            else
            {
                var confirmation = App.CheckForChanges(true);
                if (confirmation == false)
                {
                    e.Cancel = true;
                }
                else
                    App.SetCurrentPage(PageType.None, null, null);
            }
        }

        /// <summary>
        /// Save the changes of the medication taken
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // An empty result from ValidateControls means all required fields passed.
            if (string.IsNullOrEmpty(ValidateControls()))
            {
                // SelectedDate is read without a HasValue check; ValidateControls has already
                // rejected a blank date text.
                GeneralDeclaration.CurrentSelectedMeasurementDate = dpDate.SelectedDate.Value;
                double dummy = 0;
                string invalidDecimal = string.Empty;
                // Strength and dose text that does not parse as a double, such as "abc", adds its
                // label to invalidDecimal, and the save is refused with the InvalidDecimal
                // warning.
                if (!string.IsNullOrEmpty(txtStrength.Text.Trim()))
                {
                    bool isValidStrength = double.TryParse(txtStrength.Text, out dummy);
                    if (!isValidStrength)
                        invalidDecimal = "\n" + lblStrength.Text;
                }
                if (!string.IsNullOrEmpty(txtDose.Text.Trim()))
                {
                    bool isValidDose = double.TryParse(txtDose.Text, out dummy);
                    if (!isValidDose)
                        invalidDecimal = invalidDecimal + "\n" + lblDose.Text;
                }
                if (string.IsNullOrEmpty(invalidDecimal))
                {
                    try
                    {
                        if (operationMode == OperationMode.Edit)
                        {
                            // UpdateMedicationTaken returns a status string. Only the two literal
                            // texts below count as failures; any other string is treated as
                            // success.
                            var Updatestatus = medicationTakenService.UpdateMedicationTaken(GetValuesFromUserControl());
                            switch (Updatestatus)
                            {
                                case "Duplicate record found.":
                                    App.ShowWarningMsg(Application.Current.Resources["DuplicateMedicationMessage"].ToString());
                                    break;
                                case "Error occurred.":
                                    App.ShowWarningMsg(Application.Current.Resources["WarningMessage"].ToString());
                                    break;
                                default:
                                    App.ShowOkMsg(Application.Current.Resources["UpdateMedicationSuccess"].ToString());
                                    // The medication lists for all users and for the current
                                    // patient are reloaded, so other views show the changed entry.
                                    var objHelperClass = new HelperClass();
                                    objHelperClass.SelectMedicationForAllUsers(MedicationDataType.Medication);
                                    objHelperClass.SelectMedicationAndMedicationRefByPatientId(GeneralDeclaration.currentSelectedPatientId);
                                    // isDataSaved must be set before DialogResult closes the
                                    // window; otherwise the Closing handler would run the
                                    // unsaved-changes check.
                                    isDataSaved = true;
                                    DialogResult = false;
                                    // The event is raised after the window has been told to close.
                                    OnUpdate(null, null);
                                    break;
                            }
                        }
                        else if (operationMode == OperationMode.Add)
                        {
                            // The single record is wrapped in a list, and only the first status in
                            // the result is read below.
                            List<int> Insertstatus = medicationTakenService.InsertMedicationTaken(new List<MedicationTaken> { GetValuesFromUserControl() });
                            // The service gives null on an error, 1 for an entry already stored and
                            // 0 for a new one.
                            if (Insertstatus == null)
                                App.ShowWarningMsg(Application.Current.Resources["WarningMessage"].ToString());
                            else if (Insertstatus[0] == 1)
                                App.ShowWarningMsg(Application.Current.Resources["DuplicateMedicationMessage"].ToString());
                            else
                            {
                                App.ShowOkMsg(Application.Current.Resources["AddMedicationSuccess"].ToString());
                                var objHelperClass = new HelperClass();
                                objHelperClass.SelectMedicationForAllUsers(MedicationDataType.Medication);
                                objHelperClass.SelectMedicationAndMedicationRefByPatientId(GeneralDeclaration.currentSelectedPatientId);
                                isDataSaved = true;
                                DialogResult = false;
                                OnInsert(null, null);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures while building the record or calling the service are passed to
                        // HandleError, and the window stays open.
                        GeneralMethods.HandleError(ex);
                    }
                }
                else
                {
                    App.ShowWarningMsg(Application.Current.Resources["InvalidDecimal"] +
                                              invalidDecimal);
                }
            }
            else
            {
                App.ShowWarningMsg(Application.Current.Resources["FieldsRequired"] + validationMessage);
            }
        }


        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closing this way leaves isDataSaved false, so the Closing handler asks
                // App.CheckForChanges and may cancel.
                DialogResult = false;
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// For allowing only decimal values in textbox
        /// </summary>
        private void txtStrength_KeyDown(object sender, KeyEventArgs e)
        {
            // Key presses are filtered by GeneralValidations.ValidDecimal so that the box takes
            // decimal input.
            GeneralValidations.ValidDecimal(sender, e);
        }

        /// <summary>
        /// Setting Handled to true drops the whole typed text when AreAllValidChars rejects it.
        /// </summary>
        private void txtMedication_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !GeneralValidations.AreAllValidChars(e.Text);
        }

        private void txtHowOftenTaken_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !GeneralValidations.AreAllValidChars(e.Text);
        }

        private void txtReason_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !GeneralValidations.AreAllValidChars(e.Text);
        }

        private void txtNote_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !GeneralValidations.AreAllValidChars(e.Text);
        }

        /// <summary>
        /// Key presses are filtered by GeneralValidations.ValidDecimal, as for strength.
        /// </summary>
        private void txtDose_KeyDown(object sender, KeyEventArgs e)
        {
            GeneralValidations.ValidDecimal(sender, e);
        }

        #endregion

        #region Methods

        /// <summary>
        /// To bind medication enum combo
        /// </summary>
        private void BindCombo()
        {
            // Each lookup list is fetched by the enum member's name for the current app culture.
            lstStrengthUnit = commonService.GetLookupDetailsByLookupMasterId(Core.Enums.Lookup.StrengthUnit.ToString(), GeneralDeclaration.CurrentAppCulture);
            lstDoseUnit = commonService.GetLookupDetailsByLookupMasterId(Core.Enums.Lookup.DoseUnit.ToString(), GeneralDeclaration.CurrentAppCulture);
            lstHowTaken = commonService.GetLookupDetailsByLookupMasterId(Core.Enums.Lookup.HowTaken.ToString(), GeneralDeclaration.CurrentAppCulture);

            // ItemsSource is cleared before reassignment, so binding a new list replaces the old
            // items.
            cmbStrength.ItemsSource = null;
            cmbStrength.ItemsSource = lstStrengthUnit;
            // DisplayText is shown to the user, while Value becomes SelectedValue, which
            // GetValuesFromUserControl stores as the unit or how-taken string.
            cmbStrength.DisplayMemberPath = "DisplayText";
            cmbStrength.SelectedValuePath = "Value";

            cmbDose.ItemsSource = null;
            cmbDose.ItemsSource = lstDoseUnit;
            cmbDose.DisplayMemberPath = "DisplayText";
            cmbDose.SelectedValuePath = "Value";

            cmbHowTaken.ItemsSource = null;
            cmbHowTaken.ItemsSource = lstHowTaken;
            cmbHowTaken.DisplayMemberPath = "DisplayText";
            cmbHowTaken.SelectedValuePath = "Value";
        }

        private void BindMasterMedication()
        {
            medicationTakenService = new MedicationTakenService();
            var lstMedicationMaster = new List<MedicationMaster>();
            lstMedicationMaster = medicationTakenService.GetallmedicationMasterlist();
        }

        /// <summary>
        /// Assign medicationnote values to User Control
        /// </summary>
        private void AssignValues()
        {
            try
            {
                if (medicationTaken != null)
                {
                    // The medication name cannot be changed when editing.
                    txtMedication.IsReadOnly = true;
                    // A stored date later than today, or one in year 1904, is not put into the
                    // picker; a message is shown instead and the picker stays empty, so Save will
                    // then ask for a date.
                    if (medicationTaken.MedicationTakenDate.Date <= DateTime.Now.Date && medicationTaken.MedicationTakenDate.Year != 1904)
                    {
                        dpDate.SelectedDate = medicationTaken.MedicationTakenDate;
                    }
                    else 
                    {
                        if(medicationTaken.MedicationTakenDate.Year == 1904)
                            App.ShowErrorMsgWithResult(Application.Current.Resources["Analysis_TB_InvalidDateInfo"].ToString());
                        else
                            App.ShowErrorMsgWithResult(Application.Current.Resources["DateWarning"].ToString());
                    }
                    // The stored time is converted to a DateTime, and only its time of day reaches
                    // the picker.
                    txtTime.SelectedTime = Convert.ToDateTime(medicationTaken.MedicationTakenTime).TimeOfDay;
                    txtMedication.Text = medicationTaken.MedicationName;
                    // A zero strength shows an empty box and no unit. This mirrors
                    // GetValuesFromUserControl, which stores an empty unit whenever strength is
                    // not above zero.
                    if (medicationTaken.Strength == 0)
                    {
                        txtStrength.Text = string.Empty;
                        cmbStrength.SelectedValue = string.Empty;
                    }
                    else
                    {
                        txtStrength.Text = medicationTaken.Strength.ConvertToString();
                        cmbStrength.SelectedValue = medicationTaken.StrengthUnit;
                    }
                    // A zero dose is shown the same way: an empty box and no unit.
                    if (medicationTaken.Dose == 0)
                    {
                        txtDose.Text = string.Empty;
                        cmbDose.SelectedValue = string.Empty;
                    }
                    else
                    {
                        txtDose.Text = medicationTaken.Dose.ConvertToString();
                        cmbDose.SelectedValue = medicationTaken.DoseUnit;
                    }
                    cmbHowTaken.SelectedValue = medicationTaken.HowTaken;
                    txtHowOftenTaken.Text = medicationTaken.HowOftenTaken;
                    txtReason.Text = medicationTaken.ReasonForTaking;
                    txtNote.Text = medicationTaken.Note;
                }
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        public bool AskUserToDiscardChange()
        {
            bool isChanged = false;
            if (isChanged)
            {
                var message = Application.Current.Resources["PageChangesDiscardMeasurements"].ToString();
                message = message.Replace("[val]", string.Empty);
                message = message.Replace("[val1]", "\n");
                var IsCancel = App.ShowYesNoMsg(message, "");
                if (!IsCancel)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// To get the values
        /// </summary>
        private MedicationTaken GetValuesFromUserControl()
        {
            // The combo values are read as strings first. A combo with no selection gives whatever
            // ConvertToString returns for null.
            string strengthUnit = cmbStrength.SelectedValue.ConvertToString();
            string doseUnit = cmbDose.SelectedValue.ConvertToString();
            string howTaken = cmbHowTaken.SelectedValue.ConvertToString();
            var medication = new MedicationTaken();
            // Only Edit carries the existing id, so the update targets the same record; an insert
            // leaves it at its default.
            if (operationMode == OperationMode.Edit)
                medication.MedicationTakenId = medicationTaken.MedicationTakenId;
            medication.PatientId = GeneralDeclaration.currentSelectedPatientId;
            medication.MedicationName = txtMedication.Text.Trim();
            medication.MedicationTakenDate = dpDate.SelectedDate.Value;
            // The time is stored as the time of day added to the default DateTime; its date part
            // carries no meaning.
            medication.MedicationTakenTime = new DateTime().Add(txtTime.SelectedTimeValue);
            // A unit is kept only when its amount is above zero. For example, strength "0" with
            // unit chosen is stored as Strength 0 and an empty StrengthUnit.
            medication.Strength = txtStrength.Text.Trim().ConvertToDecimal();
            if (medication.Strength > 0) medication.StrengthUnit = strengthUnit; else medication.StrengthUnit = String.Empty;
            medication.Dose = txtDose.Text.Trim().ConvertToDecimal();
            if(medication.Dose > 0) medication.DoseUnit = doseUnit; else medication.DoseUnit = String.Empty;
            medication.HowTaken = howTaken;
            medication.HowOftenTaken = txtHowOftenTaken.Text.Trim();
            medication.ReasonForTaking = txtReason.Text.Trim();
            medication.Note = txtNote.Text.Trim();
            if (operationMode == OperationMode.Add)
            {
                // A new record's Source is built from the PC prefix, release version, device id,
                // the MET table prefix and the patient's last-used identity counter for this
                // table. It also gets local creation and UTC global timestamps.
                medication.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, TablePrefix.MET.ToString(), new CommonService().GetLastUsedIdentity(medication.PatientId, MedicationTableList.MedicationTaken.ToString()).Counter);
                medication.CreatedDate = DateTime.Now;
                medication.GlobalTime = DateTime.UtcNow;
            }
            else
            {
                // An edited record keeps its original Source, and UpdatedSource is derived from it
                // for this device and version.
                medication.Source = medicationTaken.Source;
                medication.UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, medication.Source);
            }
            return medication;
        }

        /// <summary>
        /// To check whether all mandatory fields are filled
        /// </summary>
        private string ValidateControls()
        {
            // The message is reset on each call, so warnings from an earlier save attempt do not
            // carry over.
            validationMessage = string.Empty;
            double dummy = 0;
            if (dpDate.Text.Trim() == string.Empty)
            {
                validationMessage = validationMessage + "\n" + lblDate.Text;
            }
            if (txtTime.SelectedTime.ToString().Trim() == string.Empty)
            {
                validationMessage = validationMessage + "\n" + lblTime.Text;
            }

            var dateValidations = string.Empty;
            // A future date appends the ValidValue header followed by the DateWarning text.
            if (dpDate.SelectedDate.HasValue)
            {
                if (dpDate.SelectedDate.Value.Date > DateTime.Now.Date)
                {
                    dateValidations = Application.Current.Resources["DateWarning"] + "\n" + dateValidations;
                }
            }
            if (!string.IsNullOrEmpty(dateValidations))
            {
                dateValidations = Environment.NewLine + Application.Current.Resources["ValidValue"] + dateValidations;
                validationMessage += dateValidations;
            }
            // The strength and dose pairing rules run only when a medication name is given.
            if (!string.IsNullOrEmpty(txtMedication.Text.Trim()))
            {
                // An amount above zero needs a unit: strength "5" with no unit adds the
                // StrengthUnit caption. In the reverse case below, a chosen unit with empty
                // strength adds the Strength label.
                if (!string.IsNullOrEmpty(txtStrength.Text.Trim()))
                {
                    bool isValidStrength = double.TryParse(txtStrength.Text, out dummy);
                    if (isValidStrength)
                    {
                        if (txtStrength.Text.Trim().ConvertToDecimal() > 0)
                        {
                            validationMessage += string.IsNullOrEmpty(cmbStrength.SelectedValue.ConvertToString()) ? "\n" + Application.Current.Resources["Medication_DG_StrengthUnit"] : string.Empty;
                        }
                    }
                }
                if (!string.IsNullOrEmpty(cmbStrength.SelectedValue.ConvertToString()))
                {
                    validationMessage += string.IsNullOrEmpty(txtStrength.Text) ? "\n" + lblStrength.Text : string.Empty;
                }
                // The same pairing rules apply to dose and its unit.
                if (!string.IsNullOrEmpty(txtDose.Text.Trim()))
                {
                    bool isValidDose = double.TryParse(txtDose.Text, out dummy);
                    if (isValidDose)
                    {
                        if (txtDose.Text.Trim().ConvertToDecimal() > 0)
                            validationMessage += string.IsNullOrEmpty(cmbDose.SelectedValue.ConvertToString()) ? "\n" + Application.Current.Resources["Medication_DG_DoseUnit"] : string.Empty;
                    }
                }
                if (!string.IsNullOrEmpty(cmbDose.SelectedValue.ConvertToString()))
                {
                    validationMessage += string.IsNullOrEmpty(txtDose.Text) ? "\n" + lblDose.Text : string.Empty;
                }
            }            
            else
            {
               // With no medication name the message is replaced, not appended, so any date or
               // time entries found above are dropped and only this label is shown.
               validationMessage = "\n" + lblMedication.Text;
            }
            return validationMessage;
        }

        #endregion

        /// <summary>
        /// Picking a future date only shows a warning; the selection stays, and ValidateControls
        /// then blocks the save.
        /// </summary>
        private void dpDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (dpDate.SelectedDate.HasValue)
            {
                if (dpDate.SelectedDate.Value.Date > DateTime.Now.Date)
                    App.ShowErrorMsgWithResult(Application.Current.Resources["DateWarning"].ToString());
            }
        }

        /// <summary>
        /// Key presses in the date box are filtered by GeneralValidations.ValidDateCharacters.
        /// </summary>
        private void dpDate_KeyDown(object sender, KeyEventArgs e)
        {
            GeneralValidations.ValidDateCharacters(sender, e);
        }
    }
}
