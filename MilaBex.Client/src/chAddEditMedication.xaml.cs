/*
 * Dialog for adding or editing one medication record of the currently selected patient. The caller
 * sets operationMode and, for editing, medication before the window loads. Loaded then fills the
 * three unit combos from culture-specific lookups and, in Edit mode, copies medication into the
 * controls. Save first checks the required fields, then checks that amounts are numeric, then
 * builds a fresh Medication from the controls and passes it to the insert or update service. On
 * success it refreshes the cached medication lists, marks the data saved, closes the window and
 * raises OnInsert or OnUpdate. Closing lets App.CheckForChanges veto an unsaved close, and
 * AskUserToDiscardChange compares the controls against medication.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MilaBex.Client.HelperClasses;
using MilaBex.Core;
using MilaBex.Core.Utility;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using MilaBex.Service;
using System.Collections.Generic;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for chAddEditMedication.xaml
    /// </summary>
    public partial class chAddEditMedication
    {
        /// <summary>
        /// set whether data is saved successfully or not
        /// </summary>
        public bool isDataSaved;

        /// <summary>
        /// Raised with a null sender and null arguments after a successful insert, so handlers
        /// cannot use either argument.
        /// </summary>
        public event RoutedEventHandler OnInsert;
        public event RoutedEventHandler OnDelete;
        public event RoutedEventHandler OnUpdate;
        private CommonService commonService;
        public bool IsValidStrength = true;
        public bool IsValidDose = true;

        /// <summary>
        /// Lookup lists filled by BindCombo; their items supply the DisplayText and Value members
        /// used as the combos' display and selected-value paths.
        /// </summary>
        private List<LookupDetails> lstStrengthUnit, lstDoseUnit, lstHowTaken;
        /// <summary>
        /// The record being edited: in Edit mode its MedicationId, RevisionCount and Source carry
        /// over into the saved copy, and AskUserToDiscardChange compares against it. The
        /// constructor gives it an empty instance, so it is not null in Add mode.
        /// </summary>
        public Medication medication;
        MedicationService medicationService;
        /// <summary>
        /// Must be set before the window loads. Loaded reads it to pick the title and decide
        /// whether to fill the controls, and save reads it to choose insert or update; any other
        /// value makes save do nothing after validation.
        /// </summary>
        public OperationMode operationMode;

        /// <summary>
        /// Rebuilt on every ValidateControls call: a run of newline-prefixed field names that is
        /// appended to the FieldsRequired text.
        /// </summary>
        private string validationMessage = string.Empty;

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public chAddEditMedication()
        {
            // Making the main window the owner keeps this dialog above it and minimized with it.
            Owner = Application.Current.MainWindow;
            InitializeComponent();
            Loaded += chAddEditMedication_Loaded;
            Closing += chAddEditMedication_Closing;

            // Empty default for Add mode; an editing caller replaces it before Loaded runs.
            medication = new Medication();
            medicationService = new MedicationService();
            commonService = new CommonService();
        }
        #endregion Constructor

        #region Events
        /// <summary>
        /// load the page
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chAddEditMedication_Loaded(object sender, RoutedEventArgs e)
        {
            // Registers this instance with App so that SetCurrentPage can track it as the active
            // child window.
            if (sender != null)
                App.chAddEditMedication = sender as chAddEditMedication;
            App.SetCurrentPage(PageType.ChildWindow, null, App.chAddEditMedication);
            // The combos must have their items before AssignValues, because SelectedValue is
            // matched against the bound items through SelectedValuePath.
            BindCombo();
            if (operationMode == OperationMode.Edit)
            {
                // Only Edit mode changes the title; Add mode keeps the title defined in the
                // markup.
                Title = Application.Current.Resources["AddEditMedication_TT_Edit"].ToString();
                AssignValues();
            }
        }

        /// <summary>
        /// Raises when window is closing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void chAddEditMedication_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A successful save sets this flag before closing, so the change check is skipped and
            // the current page is simply cleared.
            if (isDataSaved)
            {
                App.SetCurrentPage(PageType.None, null, null);
            }
            else
            {
                // When App.CheckForChanges returns false, the close is cancelled and the dialog
                // stays open with its edits.
                bool isSaveChangeSuccess = App.CheckForChanges(true);
                if (!isSaveChangeSuccess)
                {
                    e.Cancel = true;
                }
                else
                    App.SetCurrentPage(PageType.None, null, null);
            }
        }


        /// <summary>
        /// save the measurement
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // An empty result means the name is present and every amount and unit pair is
            // complete; non-numeric amounts are not rejected there but are caught just below.
            if (string.IsNullOrEmpty(ValidateControls()))
            {
                double doubleResult = 0;
                string numericMsg = string.Empty;

                if (!string.IsNullOrEmpty(txtStrength.Text.Trim()))
                {
                    // Only whether parsing succeeds matters, and doubleResult is discarded. For
                    // example, strength "abc" and dose "2x" give numericMsg = "\n" + strength
                    // label + "\n" + dose label.
                    if (!double.TryParse(txtStrength.Text, out doubleResult))
                        numericMsg = "\n" + lblStrength.Text;
                }
                
                if (!string.IsNullOrEmpty(txtDose.Text.Trim()))
                {
                    if (!double.TryParse(txtDose.Text, out doubleResult))
                        numericMsg = numericMsg + "\n" + lblDose.Text;
                }

                if (string.IsNullOrEmpty(numericMsg))
                {
                    try
                    {
                        if (operationMode == OperationMode.Add)
                        {
                            // The service reports its outcome as a string: only the exact texts
                            // "Duplicate record found." and "Error occurred." select a warning,
                            // and any other value is treated as success.
                            string addMedication = medicationService.InsertMedication(GetValuesFromUserControl());
                            switch (addMedication)
                            {
                                case "Duplicate record found.":
                                    App.ShowWarningMsg(Application.Current.Resources["DuplicateMedicationMessage"].ToString());
                                    break;
                                case "Error occurred.":
                                    App.ShowWarningMsg(Application.Current.Resources["WarningMessage"].ToString());
                                    break;
                                default:
                                    // when insert operation is success
                                    HelperClass helperClass = new HelperClass();
                                    // Reloads the cached medication lists for all users and for
                                    // the current patient, so that other views show the new row.
                                    helperClass.SelectMedicationForAllUsers(MedicationDataType.All);
                                    helperClass.SelectMedicationAndMedicationRefByPatientId(GeneralDeclaration.currentSelectedPatientId);
                                    App.ShowOkMsg(Application.Current.Resources["AddMedicationSuccess"].ToString());
                                    isDataSaved = true;
                                    // isDataSaved must be true before this assignment, because
                                    // setting DialogResult closes the window and runs the Closing
                                    // handler, which would otherwise start the change check.
                                    DialogResult = false;
                                    OnInsert(null, null);
                                    break;
                            }
                        }

                        else if (operationMode == OperationMode.Edit)
                        {
                            // Mirrors the insert path; here the success message is shown before
                            // the caches are reloaded.
                            string updateMedication = medicationService.UpdateMedication(GetValuesFromUserControl());
                            switch (updateMedication)
                            {
                                case "Duplicate record found.":
                                    App.ShowWarningMsg(Application.Current.Resources["DuplicateMedicationMessage"].ToString());
                                    break;
                                case "Error occurred.":
                                    App.ShowWarningMsg(Application.Current.Resources["WarningMessage"].ToString());
                                    break;
                                default:
                                    //when edit operation is success
                                    App.ShowOkMsg(Application.Current.Resources["UpdateMedicationSuccess"].ToString());
                                    HelperClass helperClass = new HelperClass();
                                    helperClass.SelectMedicationForAllUsers(MedicationDataType.All);
                                    helperClass.SelectMedicationAndMedicationRefByPatientId(GeneralDeclaration.currentSelectedPatientId);
                                    isDataSaved = true;
                                    DialogResult = false;
                                    OnUpdate(null, null);
                                    break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions from the service calls, the cache reload or the event
                        // handlers all end here, and the dialog stays open.
                        GeneralMethods.HandleError(ex);
                    }
                }
                else
                    App.ShowWarningMsg(Application.Current.Resources["InvalidDecimal"] + numericMsg);
            }
            else
                //Show warning message along with name of control where validation is not implemented.
                App.ShowWarningMsg(Application.Current.Resources["FieldsRequired"] + validationMessage);
        }

        /// <summary>
        /// cancel add/edit 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closes with isDataSaved still false, so the Closing handler lets
                // App.CheckForChanges decide whether the close goes ahead.
                DialogResult = false;
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }


        private void txtStrength_KeyDown(object sender, KeyEventArgs e)
        {
            // Filters keystrokes with the same decimal rule as txtDose_KeyDown.
            GeneralValidations.ValidDecimal(sender, e);
        }

        /// <summary>
        /// Raises when clicked inside text box.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtMedication_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled stops the typed text from reaching the box whenever AreAllValidChars
            // rejects it.
            e.Handled = !GeneralValidations.AreAllValidChars(e.Text);
        }

        /// <summary>
        /// Txt HowOftenTaken Preview TextInput
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtHowOftenTaken_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Same character filter as the medication name box.
            e.Handled = !GeneralValidations.AreAllValidChars(e.Text);
        }

        /// <summary>
        /// Txt Reason Preview TextInput
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtReason_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !GeneralValidations.AreAllValidChars(e.Text);
        }

        /// <summary>
        /// Txt Notes Preview TextInput
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtNote_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !GeneralValidations.AreAllValidChars(e.Text);
        }


        private void txtDose_KeyDown(object sender, KeyEventArgs e)
        {
            GeneralValidations.ValidDecimal(sender, e);
        }


        #endregion Events

        #region Methods

        ///<summary>
        /// Method to bind the combo box
        /// </summary>
        private void BindCombo()
        {
            // Each lookup is keyed by the enum member's name and the current culture, so the
            // display texts follow the UI language.
            lstStrengthUnit = commonService.GetLookupDetailsByLookupMasterId(Enums.Lookup.StrengthUnit.ToString(), GeneralDeclaration.CurrentAppCulture);
            lstDoseUnit = commonService.GetLookupDetailsByLookupMasterId(Enums.Lookup.DoseUnit.ToString(), GeneralDeclaration.CurrentAppCulture);
            lstHowTaken = commonService.GetLookupDetailsByLookupMasterId(Enums.Lookup.HowTaken.ToString(), GeneralDeclaration.CurrentAppCulture);

            //Clear if any items exists
            cmbStrength.ItemsSource = null;
            cmbStrength.ItemsSource = lstStrengthUnit;
            // The combos show DisplayText but expose Value as SelectedValue, so the stored units
            // and HowTaken are the Value codes.
            cmbStrength.DisplayMemberPath = "DisplayText";
            cmbStrength.SelectedValuePath = "Value";

            cmbDose.ItemsSource = null;
            cmbDose.ItemsSource = lstDoseUnit;
            cmbDose.DisplayMemberPath = "DisplayText";
            cmbDose.SelectedValuePath = "Value";

            //Clear if any items exists
            cmbHowTaken.ItemsSource = null;
            cmbHowTaken.ItemsSource = lstHowTaken;
            cmbHowTaken.DisplayMemberPath = "DisplayText";
            cmbHowTaken.SelectedValuePath = "Value";

        }
        /// <summary>
        /// GetallmedicationMasterlist is practically implemented in Bluetooth.For AS it is not implemented yet
        /// but this method should not be avoided
        /// </summary>
        private void BindMasterMedication()
        {
           
            medicationService = new MedicationService();
            List<MedicationMaster> medmasterlist = new List<MedicationMaster>();
            medmasterlist = medicationService.GetallmedicationMasterlist();

        }

        /// <summary>
        /// Method to bind the values to user control
        /// </summary>
        private void AssignValues()
        {
            try
            {
                // With no medication set, the controls keep their empty defaults.
                if (medication != null)
                {
                    txtMedication.Text = medication.MedicationName;
                    
                    // A zero strength is shown as a blank box with no unit, which matches
                    // GetValuesFromUserControl storing an empty unit whenever the strength is not
                    // above zero.
                    if (medication.Strength == 0)
                    {
                        txtStrength.Text = string.Empty;
                        cmbStrength.SelectedValue = string.Empty;
                    }
                    else
                    {
                        txtStrength.Text = medication.Strength.ConvertToString();
                        cmbStrength.SelectedValue = medication.StrengthUnit;
                    }

                    // Dose follows the same zero-means-blank rule as strength.
                    if (medication.Dose == 0)
                    {
                        txtDose.Text = string.Empty;
                        cmbDose.SelectedValue = string.Empty;
                    }
                    else
                    {
                        txtDose.Text = medication.Dose.ConvertToString();
                        cmbDose.SelectedValue = medication.DoseUnit;
                    }

                    // HowTaken is assigned whatever its value; a code not found in the list leaves
                    // the combo without a selection.
                    cmbHowTaken.SelectedValue = medication.HowTaken;
                    txtHowOftenTaken.Text = medication.HowOftenTaken;
                    txtReason.Text = medication.ReasonForTaking;
                    txtNote.Text = medication.Note;

                }
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        ///  returns true if there is change in edit mode
        /// </summary>
        /// <returns></returns>
        public bool AskUserToDiscardChange()
        {
            // Builds a Medication from the current controls and compares it with medication for
            // the given mode. The method returns true when nothing changed or when the user agrees
            // to discard, and false only when something changed and the user declines. In Add
            // mode, building the copy also queries GetLastUsedIdentity.
            bool isChanged = medication.CheckIfMedicationChanged(GetValuesFromUserControl(), operationMode.ToString());
            if (isChanged)
            {
                string str = Application.Current.Resources["PageChangesDiscardMeasurements"].ToString();
                // The [val] placeholder is removed and [val1] becomes a line break.
                str = str.Replace("[val]", string.Empty);
                str = str.Replace("[val1]", "\n");
                // A yes answer discards the edits; a no answer keeps the user editing.
                bool skipEditting = App.ShowYesNoMsg(str, string.Empty);
                if (!skipEditting)
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Method to get the medication value from usercontrol
        /// </summary>
        /// <returns>medication</returns>
        private Medication GetValuesFromUserControl()
        {
            // The raw selected values are read first and applied below only where the related
            // amount is positive.
            string strengthValid = cmbStrength.SelectedValue.ConvertToString();
            string doseValid = cmbDose.SelectedValue.ConvertToString();
            string howtakenValid = cmbHowTaken.SelectedValue.ConvertToString();

            Medication med = new Medication();
            // Only Edit keeps the existing MedicationId; a new record leaves it at its default.
            if (operationMode == OperationMode.Edit)
                med.MedicationId = medication.MedicationId;
            med.PatientId = GeneralDeclaration.currentSelectedPatientId;
            med.MedicationName = txtMedication.Text.Trim();
            // A unit is kept only for a positive amount. For example, strength "0" with a unit
            // selected passes ValidateControls, but it saves with an empty StrengthUnit.
            med.Strength = txtStrength.Text.Trim().ConvertToDecimal();
            if (med.Strength > 0)
                med.StrengthUnit = strengthValid;
            else
                med.StrengthUnit = string.Empty;

            med.Dose = txtDose.Text.Trim().ConvertToDecimal();
            if (med.Dose > 0)
                med.DoseUnit = doseValid;
            else
                med.DoseUnit = string.Empty;
          
            med.HowTaken = howtakenValid;
            med.HowOftenTaken = txtHowOftenTaken.Text.Trim();
            med.ReasonForTaking = txtReason.Text.Trim();
            med.Note = txtNote.Text.Trim();
            // A new record starts at revision 1. Its Source combines the PC prefix, the release
            // version, the device id, the MED prefix and the patient's last-used identity counter
            // for the Medication table.
            if (operationMode == OperationMode.Add)
            {
                med.RevisionCount = 1;
                med.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId,
                 TablePrefix.MED.ToString(), new CommonService().GetLastUsedIdentity(med.PatientId, MedicationTableList.Medication.ToString()).Counter);
            }
            else
            {
                // An edit increments the revision, keeps the original Source and derives
                // UpdatedSource from that Source.
                med.RevisionCount = medication.RevisionCount + 1;
                med.Source = medication.Source;
                med.UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId,
                med.Source);
            }
            return med;
        }

        /// <summary>
        /// Method to get the validation messages.
        /// </summary>
        /// <returns></returns>
        private string ValidateControls()
        {
            // Reset so that messages from an earlier attempt do not carry over.
            validationMessage = string.Empty;
            double test = 0;
            // A blank name reports only the name field, and the other checks are skipped.
            if (!string.IsNullOrEmpty(txtMedication.Text.Trim()))
            {
                 if (!string.IsNullOrEmpty(txtStrength.Text.Trim()))
                {
                    // A strength unit is demanded only when the strength parses and is above zero;
                    // text that does not parse is left for the numeric check in btnSave_Click.
                    if (double.TryParse(txtStrength.Text, out test)==true)
                    {
                        if (txtStrength.Text.Trim().ConvertToDecimal() > 0)
                        {
                            validationMessage += string.IsNullOrEmpty(cmbStrength.SelectedValue.ConvertToString()) ? "\n" + Application.Current.Resources["Medication_DG_StrengthUnit"] : string.Empty;
                        }
                    }
                }

                // A chosen unit requires strength text. The untrimmed Text is tested here, so a
                // box holding only spaces counts as filled.
                if (!string.IsNullOrEmpty(cmbStrength.SelectedValue.ConvertToString()))
                {
                    validationMessage += string.IsNullOrEmpty(txtStrength.Text) ? "\n" + lblStrength.Text : string.Empty;
                }

              
                // Dose follows the same two-way pairing rule with its unit as strength does.
                if (!string.IsNullOrEmpty(txtDose.Text.Trim()))
                {
                    if (double.TryParse(txtDose.Text, out test) == true)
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
                // Plain assignment rather than append: the missing name is the only message.
                validationMessage = "\n" + lblMedication.Text;
            }
            // An empty string means every check passed.
            return validationMessage;
        }
        #endregion Methods
    }
}
