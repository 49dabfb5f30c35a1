/*
 * Runs the dialog for entering a new waist-to-hip ratio measurement, or for viewing an existing
 * one where only the comment can be edited. The caller sets userWHRManagement before the window
 * loads, and its IsAddMode flag decides whether the load handler locks the measurement fields and
 * fills them through LoadValues. Key-up handlers recompute the ratio whenever either circumference
 * changes. Save validates the form, builds an entity through GetValuesFromUserControl and passes
 * it to ScaleMeasurementService. The isDataSaved flag links Save to the Closing handler, which
 * otherwise asks App.CheckForChanges before letting the window close.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MilaBex.Core;
using MilaBex.Core.Entity;
using MilaBex.Service;
using static MilaBex.Core.Enums;
using MilaBex.Client.HelperClasses;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for chAddEditWHR.xaml
    /// </summary>
    public partial class chAddEditWHR : System.Windows.Window
    {
        /// <summary>
        /// Raised only after a successful insert, with a null sender and null arguments, so
        /// listeners should read neither.
        /// </summary>
        public event RoutedEventHandler OnInsert = null;
        /// <summary>
        /// Save sets this to true just before the window closes, so the Closing handler skips its
        /// unsaved-change check.
        /// </summary>
        public bool isDataSaved = false;
        /// <summary>
        /// Filled by ValidateControls and shown as a warning by Save when it is not empty.
        /// </summary>
        public string validationMessage;
        public UserWHRManagement userWHR;

        /// <summary>
        /// Get or set user whr measurements
        /// </summary>
        public UserWHRManagement userWHRManagement
        {
            // Must be assigned before the window loads, because the load handler, Save,
            // AskUserToDiscardChange and GetValuesFromUserControl all read IsAddMode from it
            // without a null check.
            get;
            set;
        }
        /// <summary>
        /// Created in the constructor and used by Save for both insert and update.
        /// </summary>
        private ScaleMeasurementService scaleService = null;

        public chAddEditWHR()
        {
            this.InitializeComponent();
            try
            {
                // Makes the main window the owner of this dialog; any exception from the
                // assignment is swallowed, so construction still completes without an owner.
                this.Owner = System.Windows.Application.Current.MainWindow;
            }
            catch (Exception)
            { }
            // Setup waits for Loaded because it depends on userWHRManagement, which can only be
            // assigned after the parameterless constructor has run.
            this.Loaded += new RoutedEventHandler(chAddEditWHR_Loaded);
            scaleService = new ScaleMeasurementService();
        }

        /// <summary>
        /// Event to handle window load event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chAddEditWHR_Loaded(object sender, RoutedEventArgs e)
        {
            // Blocks every day from tomorrow onward in the calendar popup; a typed future date is
            // still caught by SelectedDateChanged and ValidateControls.
            dpDate.BlackoutDates.Add(new System.Windows.Controls.CalendarDateRange(DateTime.Today.Date.AddDays(1), DateTime.MaxValue.Date));
            // The sender is this window; it is stored in App.chWHR and passed to
            // App.SetCurrentPage as the active child window.
            if (sender != null)
                App.chWHR = sender as chAddEditWHR;
            App.SetCurrentPage(PageType.ChildWindow, null, App.chWHR);
            // Closing is hooked here rather than in the constructor, so the change check only
            // applies once the window has loaded.
            Closing += new System.ComponentModel.CancelEventHandler(chAddEditWHR_Closing);

            #region Load 24-hour clock format to all the date fields
            // Shows the time picker in 24-hour form when the application setting asks for it.
            txtTime.Is24Hours = GeneralDeclaration.settings.Is24Hours;
            #endregion

            #region Load the hip and waist circumference labels as per metric format
            // Labels come from the inch-specific resources when the metric format setting equals
            // Imperial, and from the default resources otherwise; ValidateControls reuses these
            // label texts in its messages.
            if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))
            {
                lblHipCircumference.Text = System.Windows.Application.Current.Resources["AddEditWHR_TB_HipCircumferenceInch"].ToString();
                lblWaistCircumference.Text = System.Windows.Application.Current.Resources["AddEditWHR_TB_WaistCircumferenceInch"].ToString();
            }
            else
            {
                lblHipCircumference.Text = System.Windows.Application.Current.Resources["AddEditWHR_TB_HipCircumference"].ToString();
                lblWaistCircumference.Text = System.Windows.Application.Current.Resources["AddEditWHR_TB_WaistCircumference"].ToString();
            }
            #endregion

            // For an existing record, the date, time, both circumferences and the ratio are
            // locked. Only the comment stays editable, and it is all that Save writes back in this
            // mode.
            if (!userWHRManagement.IsAddMode)
            {
                dpDate.IsEnabled = false;
                txtTime.IsEnabled = false;
                txtWaistCircumference.IsEnabled = false;
                txtHipCircumference.IsEnabled = false;
                txtWHR.IsEnabled = false;
                LoadValues();
            }
        }

        /// <summary>
        /// Event to handle window closing
        /// </summary>        
        private void chAddEditWHR_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            #region Check If Data is Saved
            // A completed save closes without prompting; otherwise App.CheckForChanges decides,
            // and a false result cancels the close so the window stays open.
            if (isDataSaved)
                App.SetCurrentPage(PageType.None);
            else
            {
                bool result = App.CheckForChanges(true);
                if (!result)
                    e.Cancel = true;
                else
                    App.SetCurrentPage(PageType.None);
            }
            #endregion
        }

        #region Event Handlers

        /// <summary>
        /// Event to handle key down event of haip circumference text box to allow only numbers
        /// </summary>
        private void txtHipCircumference_KeyDown(object sender, KeyEventArgs e)
        {
            GeneralValidations.ValidNumbers(sender, e);
        }

        /// <summary>
        /// Event to handle key down event of waist circumference text box to allow only numbers
        /// </summary>
        private void txtWaistCircumference_KeyDown(object sender, KeyEventArgs e)
        {
            GeneralValidations.ValidNumbers(sender, e);
        }

        /// <summary>
        /// Event to handle waist circumference key up event to perform calculations
        /// </summary>
        private void txtWaistCircumference_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // The ratio is waist divided by hip, shown with two decimals in the application
            // culture; for example, waist 80 and hip 100 give 0.80. An empty field or a literal 0
            // clears the result instead of dividing.
            if (txtWaistCircumference.Text.Trim() != string.Empty && txtHipCircumference.Text.Trim() != string.Empty
                && txtWaistCircumference.Text.Trim() != "0" && txtHipCircumference.Text.Trim() != "0")
                txtWHR.Text = (Convert.ToDouble(txtWaistCircumference.Text) / Convert.ToDouble(txtHipCircumference.Text)).ToString("N2", GeneralDeclaration.CurrentAppCultureInfo);
            else
                txtWHR.Text = string.Empty;
        }

        /// <summary>
        /// Event to handle hip circumference key up event to perform calculations
        /// </summary>
        private void txtHipCircumference_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Same calculation as the waist handler, so the ratio follows whichever field was
            // edited last.
            if (txtWaistCircumference.Text.Trim() != string.Empty && txtHipCircumference.Text.Trim() != string.Empty
                && txtWaistCircumference.Text.Trim() != "0" && txtHipCircumference.Text.Trim() != "0")
                txtWHR.Text = (Convert.ToDouble(txtWaistCircumference.Text) / Convert.ToDouble(txtHipCircumference.Text)).ToString("N2", GeneralDeclaration.CurrentAppCultureInfo);
            else
                txtWHR.Text = string.Empty;
        }

        #region DatePicker events
        /// <summary>
        /// Event to handle key down event of measurement date picker to allow only numbers and separator char i.e -
        /// </summary>
        private void dpDate_KeyDown(object sender, KeyEventArgs e)
        {
            GeneralValidations.ValidDateCharacters(sender, e);
        }

        /// <summary>
        /// Event to handle selected date change in measurement date.
        /// </summary>
        private void dpDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // Warns as soon as a date later than now is chosen but does not clear it;
            // ValidateControls repeats this check at save time.
            if (dpDate.SelectedDate != null && dpDate.SelectedDate > DateTime.Now)
                App.ShowErrorMsgWithResult(System.Windows.Application.Current.Resources["DateWarning"].ToString());
        }
        #endregion

        #endregion

        #region Button Events
        /// <summary>
        /// Event to handle save button click to insert or update waist and hip circumference measurements
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Add mode validates and inserts a new record; edit mode skips validation because
                // only the comment can change.
                if (userWHRManagement.IsAddMode)
                {
                    #region Add Mode
                    // ValidateControls returns an empty string when every check passes.
                    if (string.IsNullOrEmpty(ValidateControls()))
                    {
                        #region Insert

                        // The entity is built from the form first. Its Source is then generated
                        // from the PC prefix, the release version, the patient's device id, the
                        // UWM table prefix and the last used identity counter for this patient.
                        UserWHRManagement userWHRManagementInsert = GetValuesFromUserControl();
                        // The identity counter is read for the WHR table and is passed into the
                        // generated source key.
                        userWHRManagementInsert.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString()
                            , GeneralDeclaration.currentPatientDetails.DeviceId, TablePrefix.UWM.ToString(), new CommonService().GetLastUsedIdentity(userWHRManagementInsert.PatientId, MedicationTableList.UserWHRManagement.ToString()).Counter);
                        // The result picks the message: positive means inserted, zero means a save
                        // error and negative means a duplicate measurement.
                        int res = scaleService.InsertUserWHR(userWHRManagementInsert);
                        if (res > 0)
                        {
                            App.ShowOkMsg(System.Windows.Application.Current.Resources["AddWHRSuccess"].ToString());
                            // isDataSaved must be set before DialogResult, because setting
                            // DialogResult closes a dialog-shown window and runs the Closing
                            // handler, which would otherwise prompt about changes.
                            isDataSaved = true;
                            DialogResult = false;
                            // Listeners are notified only after the window has been told to close.
                            OnInsert(null, null);
                        }
                        else if (res == 0)
                            App.ShowErrorMsg(System.Windows.Application.Current.Resources["DataSaveError"].ToString(), "");
                        else if (res < 0)
                            App.ShowErrorMsg(System.Windows.Application.Current.Resources["DuplicateWHR"].ToString(), "");
                        #endregion
                    }
                    else
                        App.ShowWarningMsg(validationMessage);
                    #endregion
                }
                else
                {
                    #region Update
                    // The loaded entity is changed in place: only its comment and UpdatedSource
                    // are set, the latter from the same prefix, version and device id plus the
                    // record's original Source.
                    userWHRManagement.Comment = txtComment.Text.Trim();
                    userWHRManagement.UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(),
                        GeneralDeclaration.currentPatientDetails.DeviceId, userWHRManagement.Source);
                    // Return codes are read the same way as for an insert; OnInsert is not raised
                    // after an update.
                    int res = scaleService.UpdateUserWHR(userWHRManagement);
                    if (res > 0)
                    {
                        App.ShowOkMsg(System.Windows.Application.Current.Resources["DataUpdateSuccess"].ToString());
                        isDataSaved = true;
                        DialogResult = false;
                    }
                    else if (res == 0)
                        App.ShowErrorMsg(System.Windows.Application.Current.Resources["DataSaveError"].ToString(), "");
                    else if (res < 0)
                        App.ShowErrorMsg(System.Windows.Application.Current.Resources["DuplicateWHR"].ToString(), "");
                    #endregion
                }
            }
            catch (Exception ex)
            {
                // Any exception from validation, conversion or the service resets the cursor and
                // is passed to GeneralMethods.HandleError.
                this.Cursor = System.Windows.Input.Cursors.Arrow;
                GeneralMethods.HandleError(ex);
            }
        }
        /// <summary>
        /// Event to handle cancel button click to close the window
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing this way still runs the Closing handler, so unsaved changes are checked
            // there.
            DialogResult = false;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Method to load values to user control child controls
        /// </summary>
        private void LoadValues()
        {
            // Shows the stored values. MeasurementTime must have a value, because .Value is read
            // directly, and only its time of day is used.
            dpDate.SelectedDate = userWHRManagement.MeasurementDate.Date;
            txtTime.SelectedTime = userWHRManagement.MeasurementTime.Value.TimeOfDay;
            txtWaistCircumference.Text = userWHRManagement.WaistCircumferenceDisplayString;
            txtHipCircumference.Text = userWHRManagement.HipCircumferenceDisplayString;
            txtWHR.Text = userWHRManagement.WHRString;
            txtComment.Text = userWHRManagement.Comment;
        }

        /// <summary>
        /// Method to validate mandatory and range validation of text boxes
        /// </summary>
        private string ValidateControls()
        {
            // Builds one message from two parts: a FieldsRequired header followed by the label of
            // each empty field, then a ValidValue header followed by each range problem. An empty
            // return means the input is valid.
            validationMessage = string.Empty;
            string validationRangeMessage = string.Empty;

            #region Mandatory Validation

            if (dpDate.SelectedDate == null || dpDate.Text.Trim().Equals(string.Empty))
            {
                validationMessage += "\n" + lblDate.Text;
            }
            // The time is checked through its string form.
            if (txtTime.SelectedTime.ToString().Trim().Equals(string.Empty))
            {
                validationMessage += "\n" + txtblkTime.Text;
            }
            if (txtWaistCircumference.Text.Trim().Equals(string.Empty))
            {
                validationMessage += "\n" + lblWaistCircumference.Text;
            }
            if (txtHipCircumference.Text.Trim().Equals(string.Empty))
            {
                validationMessage += "\n" + lblHipCircumference.Text;
            }
            if (!string.IsNullOrEmpty(validationMessage))
            {
                // With waist and hip both empty, the text becomes the FieldsRequired resource, a
                // newline and the waist label, a newline and the hip label, then a trailing
                // newline.
                validationMessage = System.Windows.Application.Current.Resources["FieldsRequired"] + validationMessage + "\n";
            }
            #endregion
            #region Range Validations
            validationRangeMessage = string.Empty;

            #region Date Range Validation
            // Compares with the current moment, so today's date with no time part passes.
            if (dpDate.SelectedDate != null && dpDate.SelectedDate > DateTime.Now)
            {
                validationRangeMessage = System.Windows.Application.Current.Resources["DateWarning"].ToString() + "\n" + validationRangeMessage;
            }
            #endregion

            if (txtWaistCircumference.Text.Trim() != string.Empty)
            {
                if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))
                {
                    // Bounds are inclusive: in Imperial format 4 to 118 inches are accepted, so 3
                    // fails and 118 passes.
                    if (Convert.ToDouble(txtWaistCircumference.Text) < 4 || Convert.ToDouble(txtWaistCircumference.Text) > 118)
                    {
                        validationRangeMessage = validationRangeMessage + "\n" + lblWaistCircumference.Text + " " + System.Windows.Application.Current.Resources["Range"].ToString();

                        // The placeholder is replaced right after its line is added, so each line
                        // gets its own field's allowed range.
                        validationRangeMessage = validationRangeMessage.Replace("[val1]", System.Windows.Application.Current.Resources["validWaistCircumferenceRangeInch"].ToString());
                    }
                }
                else
                {
                    // Metric waist must lie between 10 and 300; for example, 9.5 fails.
                    if (Convert.ToDouble(txtWaistCircumference.Text) < 10 || Convert.ToDouble(txtWaistCircumference.Text) > 300)
                    {
                        validationRangeMessage = validationRangeMessage + "\n" + lblWaistCircumference.Text + " " + System.Windows.Application.Current.Resources["Range"].ToString();

                        validationRangeMessage = validationRangeMessage.Replace("[val1]", System.Windows.Application.Current.Resources["validWaistCircumferenceRange"].ToString());
                    }
                }
            }



            if (txtHipCircumference.Text.Trim() != string.Empty)
            {
                if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))
                {
                    // Hip ranges are 12 to 118 in Imperial format and 30 to 300 in metric, checked
                    // the same way as the waist.
                    if (Convert.ToDouble(txtHipCircumference.Text) < 12 || Convert.ToDouble(txtHipCircumference.Text) > 118)
                    {
                        validationRangeMessage = validationRangeMessage + "\n" + lblHipCircumference.Text + " " + System.Windows.Application.Current.Resources["Range"].ToString();

                        validationRangeMessage = validationRangeMessage.Replace("[val1]", System.Windows.Application.Current.Resources["validHipCircumferenceRangeInch"].ToString());
                    }
                }
                else
                {
                    if (Convert.ToDouble(txtHipCircumference.Text) < 30 || Convert.ToDouble(txtHipCircumference.Text) > 300)
                    {
                        validationRangeMessage = validationRangeMessage + "\n" + lblHipCircumference.Text + " " + System.Windows.Application.Current.Resources["Range"].ToString();

                        validationRangeMessage = validationRangeMessage.Replace("[val1]", System.Windows.Application.Current.Resources["validHipCircumferenceRange"].ToString());
                    }
                }
            }

            if (!string.IsNullOrEmpty(validationRangeMessage))
            {
                // Range problems are appended after any mandatory-field text, behind a ValidValue
                // header on a new line.
                validationRangeMessage = Environment.NewLine + System.Windows.Application.Current.Resources["ValidValue"].ToString() + validationRangeMessage;
                validationMessage += validationRangeMessage;
            }
            #endregion

            return validationMessage;
        }

        /// <summary>
        /// Method to ask user confimation to discard changes
        /// </summary>
        /// <returns></returns>
        public bool AskUserToDiscardChange()
        {
            #region Ask User To Discard Changes
            // The mode string tells HelperMethods.CheckIfWHRChanged which comparison to make
            // between the stored entity and a fresh one built from the form.
            string mode = userWHRManagement.IsAddMode ? "Add" : "Edit";
            bool isWHRInformationAdded = HelperMethods.CheckIfWHRChanged(userWHRManagement, GetValuesFromUserControl(), mode);
            if (isWHRInformationAdded)
            {
                string message = System.Windows.Application.Current.Resources["PageChangesDiscardMeasurements"].ToString();
                // [val] is dropped and [val1] becomes a line break in the confirmation text.
                message = message.Replace("[val]", string.Empty);
                message = message.Replace("[val1]", "\n");
                bool res = App.ShowYesNoMsg(message, "");
                // Returns false only when changes exist and the user declines to discard them;
                // true means closing or navigating away may go ahead.
                if (!res)
                {
                    return false;
                }
            }
            return true;
            #endregion
        }

        /// <summary>
        /// Method to populate user waist&hip circumference entities from user control
        /// </summary>
        /// <returns></returns>
        private UserWHRManagement GetValuesFromUserControl()
        {
            // This local shadows the property of the same name; every this.userWHRManagement below
            // means the entity set by the caller.
            UserWHRManagement userWHRManagement = new UserWHRManagement();
            userWHRManagement.PatientId = GeneralDeclaration.currentSelectedPatientId;
            // Convert.ToDateTime turns a null SelectedDate into DateTime.MinValue instead of
            // throwing.
            userWHRManagement.MeasurementDate = Convert.ToDateTime(dpDate.SelectedDate);

            if (this.userWHRManagement.IsAddMode)
            {
                #region Add Mode
                // The typed unit is stored as entered, and the other unit is derived and rounded
                // to a whole number; for example, 32 inches gives 32 × 2.54 = 81.28, stored as 81
                // cm.
                if (Core.HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))
                {
                    #region Imperial
                    userWHRManagement.WaistCircumferenceInches = Core.HelperMethods.ConvertToDecimal(this.txtWaistCircumference.Text);
                    userWHRManagement.WaistCircumferenceCm = Math.Round(Core.HelperMethods.ConvertToDecimal(this.txtWaistCircumference.Text) * Convert.ToDecimal(2.54), 0);
                    userWHRManagement.HipCircumferenceInches = Core.HelperMethods.ConvertToDecimal(this.txtHipCircumference.Text);
                    userWHRManagement.HipCircumferenceCm = Math.Round(Core.HelperMethods.ConvertToDecimal(this.txtHipCircumference.Text) * Convert.ToDecimal(2.54), 0);
                    #endregion
                }
                else
                {
                    #region Metric
                    userWHRManagement.WaistCircumferenceCm = Core.HelperMethods.ConvertToDecimal(this.txtWaistCircumference.Text);
                    // For example, 80 cm gives 80 / 2.54 ≈ 31.50, which rounds to 31 inches.
                    userWHRManagement.WaistCircumferenceInches = Math.Round(Core.HelperMethods.ConvertToDecimal(this.txtWaistCircumference.Text) / Convert.ToDecimal(2.54), 0);
                    userWHRManagement.HipCircumferenceCm = Core.HelperMethods.ConvertToDecimal(this.txtHipCircumference.Text);
                    userWHRManagement.HipCircumferenceInches = Math.Round(Core.HelperMethods.ConvertToDecimal(this.txtHipCircumference.Text) / Convert.ToDecimal(2.54), 0);
                    #endregion
                }
                // A new record starts at revision 1.
                userWHRManagement.RevisionCount = 1;
                #endregion
            }
            else
            {
                #region Edit Mode
                // In edit mode the circumferences and Source come from the loaded entity rather
                // than the locked text boxes, and the revision is one above the stored count.
                userWHRManagement.WaistCircumferenceCm = this.userWHRManagement.WaistCircumferenceCm;
                userWHRManagement.WaistCircumferenceInches = this.userWHRManagement.WaistCircumferenceInches;
                userWHRManagement.HipCircumferenceCm = this.userWHRManagement.HipCircumferenceCm;
                userWHRManagement.HipCircumferenceInches = this.userWHRManagement.HipCircumferenceInches;
                userWHRManagement.Source = this.userWHRManagement.Source;
                userWHRManagement.RevisionCount = this.userWHRManagement.RevisionCount + 1;
                #endregion
            }
            // The ratio is read back from the displayed text, so it carries the two-decimal
            // rounding from the key-up handlers or from the loaded WHRString.
            userWHRManagement.WHR = Core.HelperMethods.ConvertToDecimal(txtWHR.Text);
            userWHRManagement.Comment = txtComment.Text.Trim();
            // Only the time of day is kept, added to the minimum DateTime.
            userWHRManagement.MeasurementTime = new DateTime().Add(txtTime.SelectedTime);
            return userWHRManagement;
        }
        #endregion

    }
}
