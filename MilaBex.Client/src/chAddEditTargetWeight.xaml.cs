/*
 * Runs the dialog for adding a target weight or for viewing one and editing its comment, with the
 * mode chosen by the targetWeight property the caller must set before the window loads. On load it
 * picks pound/ounce or kilogram/gram labels from the metric format setting. In add mode it enables
 * every input; otherwise it locks the dates and weights and fills the controls from the entity.
 * Key and date events recalculate the span in weeks and days and the average daily change. Save
 * validates the form, stores both units and inserts or updates through ScaleMeasurementService.
 * The closing handler and AskUserToDiscardChange decide whether unsaved edits may be dropped.
 */
using System;
using MilaBex.Core;
using MilaBex.Service;
using MilaBex.Core.Entity;
using MilaBex.Client.HelperClasses;
using static MilaBex.Core.Enums;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for chAddEditTargetWeight.xaml
    /// </summary>
    public partial class chAddEditTargetWeight : Window
    {

        #region Event Handlers
        /// <summary>
        /// OnInsert event 
        /// </summary>
        public event RoutedEventHandler OnInsert;
        #endregion

        #region public member attributes

        /// <summary>
        /// Filled by ValidateControls. An empty string means the form passed, and btnSave_Click
        /// shows any other text as a warning.
        /// </summary>
        public string validationMessage;
        public string dateValidationMessage;
        public OperationMode operationMode;
        public enum OperationMode
        {
            /// <summary>
            /// Add operation
            /// </summary>
            Add,
            /// <summary>
            /// Edit operation
            /// </summary>
            Edit,
            /// <summary>
            /// MemoryEdit operation
            /// </summary>
            MemoryEdit

        }
        /// <summary>
        /// Holds the entity whose IsAddMode flag picks the add or edit branch in every handler. The
        /// constructor never assigns it, so the caller has to set it before the window loads,
        /// because Loaded reads it at once.
        /// </summary>
        public UserTargetWeight targetWeight { get; set; }
        /// <summary>
        /// Set to true only after a successful insert or update, so the closing handler lets the
        /// window close without running the change check.
        /// </summary>
        public bool isDataSaved = false;


        #endregion

        #region private member attributes

        /// <summary>
        /// ScaleMeasurementService object
        /// </summary>
        ScaleMeasurementService scaleService;

        #endregion

        #region Constructor
        /// <summary>
        /// To initialize chAddEditTargetWeight screen
        /// </summary>
        public chAddEditTargetWeight()
        {
            // Must run first, because the named controls used by the handlers below only exist
            // after the XAML is loaded.
            this.InitializeComponent();
            try
            {
                // Any exception from assigning the owner is swallowed, so the window still opens,
                // just without an owner.
                this.Owner = Application.Current.MainWindow;
            }
            catch (Exception)
            { 
            }
            // One service instance per window, used by btnSave_Click for both the insert and the
            // update call.
            scaleService = new ScaleMeasurementService();
            // The mode-dependent setup waits for Loaded, because it needs targetWeight, which is
            // assigned after construction.
            this.Loaded += new RoutedEventHandler(chAddEditTargetWeight_Loaded);
        }

        #endregion

        #region Current

        /// <summary>
        /// To implement chAddEditTargetWeight_Loaded event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void chAddEditTargetWeight_Loaded(object sender, RoutedEventArgs e)
        {
            // Registers this window as the application's current target-weight child window before
            // it is passed to SetCurrentPage.
            if (sender != null)
                App.chTargetWeight = sender as chAddEditTargetWeight;
            App.SetCurrentPage(PageType.ChildWindow, null, App.chTargetWeight);
            // The closing handler is attached only once the window has loaded, so it guards only a
            // window that was actually shown.
            this.Closing += new System.ComponentModel.CancelEventHandler(chAddEditTargetWeight_Closing);
            
            // Imperial shows pound labels with an ounce average, and any other format shows
            // kilogram labels with a gram average. This matches the factors of 16 and 1000 used in
            // CalculateAverageWeightWithDaysAndWeeks.
            if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, MetricFormat.Imperial.ToString()))
            {
                txtblkCurrentWeight.Text = Application.Current.Resources["AddEditTargetWeight_TB_CurrentWeightPound"].ToString();
                txtblkTargetWeight.Text = Application.Current.Resources["AddEditTargetWeight_TB_TergetWeightPound"].ToString();
                txtblkAverageWeight.Text = Application.Current.Resources["AddEditTargetWeight_TB_AverageOunces"].ToString();
            }
            else
            {
                txtblkCurrentWeight.Text = Application.Current.Resources["AddEditTargetWeight_TB_CurrentWeightKg"].ToString();
                txtblkTargetWeight.Text = Application.Current.Resources["AddEditTargetWeight_TB_TergetWeightKg"].ToString();
                txtblkAverageWeight.Text = Application.Current.Resources["AddEditTargetWeight_TB_AverageGm"].ToString();
            }


            if (targetWeight.IsAddMode)
            {
                // A new target starts today by default, and this value includes the current time
                // of day.
                dpTargetStartDate.SelectedDate = DateTime.Now;
                dpTargetStartDate.IsEnabled = true;
                txtCurrentWeight.IsEnabled = true;
                dpTargetEndDate.IsEnabled = true;
                txtTargetWeight.IsEnabled = true;
                txtComment.IsEnabled = true;               
            }
            else
            {
                // In view/edit mode only the comment box stays enabled. That matches the edit
                // branch of btnSave_Click, which writes back nothing but the comment.
                dpTargetStartDate.IsEnabled = false;                
                txtCurrentWeight.IsEnabled = false;
                dpTargetEndDate.IsEnabled = false;
                txtTargetWeight.IsEnabled = false;

                LoadValues();
             }


        }

        /// <summary>
        /// To implement chAddEditTargetWeight_Closing event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void chAddEditTargetWeight_Closing(object sender, CancelEventArgs e)
        {
            // After a successful save the close goes ahead with no prompt, and the current page is
            // reset.
            if (isDataSaved)
            {
                App.SetCurrentPage(PageType.None, null, null);
                return;
            }
            // Otherwise App.CheckForChanges decides. A false result cancels the close and keeps
            // the window open with its edits.
            bool result = App.CheckForChanges(true);

            if (!result)
            {
                e.Cancel = true;
            }
            else
                App.SetCurrentPage(PageType.None, null, null);
        }




        /// <summary>
        /// To Load values to controls
        /// </summary>
        private void LoadValues()
        {
            // The start date is copied with its time part, while the target date is cut to
            // midnight with .Date.
            dpTargetStartDate.SelectedDate = targetWeight.TargetStartDate;
            txtCurrentWeight.Text = targetWeight.CurrentWeightDisplayString;
            dpTargetEndDate.SelectedDate = targetWeight.TargetDate.Date;
            txtTargetWeight.Text = targetWeight.TargetWeightDisplayString;
            // Weeks, days and average come from the stored entity and are not recalculated,
            // because the date events only recalculate in add mode.
            txtWeeks.Text = targetWeight.Weeks.ToString();
            txtDays.Text = targetWeight.Days.ToString();
            txtAverageWeight.Text = targetWeight.AverageWeightDisplayString;
            txtComment.Text = targetWeight.Comment;
        }
        /// <summary>
        /// To Set SelectedDateChanged for dpTargetStartDate control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void dpTargetStartDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // Recalculates only when adding, so the stored figures shown in edit mode are not
            // overwritten.
            if (targetWeight.IsAddMode)
                CalculateAverageWeightWithDaysAndWeeks();
        }


        #endregion
        #region Events

        /// <summary>
        /// To implement dpTargetDate_KeyDown event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dpTargetDate_KeyDown(object sender, KeyEventArgs e)
        {
            // Restricts which keys the date picker accepts while the user types a date.
            GeneralValidations.ValidDateCharacters(sender, e);
        }
       
        /// <summary>
        /// To Set Key Up Event for txtTargetWeight control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtTargetWeight_KeyUp(object sender, KeyEventArgs e)
        {
            // KeyUp is used so the text box already holds the new character when the average is
            // recalculated.
            CalculateAverageWeightWithDaysAndWeeks();
        }
        /// <summary>
        /// To Set Key Down Event for txtTargetWeight control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtTargetWeight_KeyDown(object sender, KeyEventArgs e)
        {
            // Calls the shared GeneralValidations.ValidDecimal, not the local ValidDecimal method
            // further down.
            GeneralValidations.ValidDecimal(sender, e);
        }
        /// <summary>
        /// To implement btnSave_Click event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The add path first checks for required fields and ranges, then checks the date
                // order. Each check shows its own warning when it fails.
                if (targetWeight.IsAddMode)
                {
                    if (ValidateControls())
                    {
                        if (validateDates())
                        {
                            // A fresh entity is built from the controls, so the loaded
                            // targetWeight object is left unchanged by an insert.
                            UserTargetWeight _targetWeight = new UserTargetWeight();
                            _targetWeight.PatientId = GeneralDeclaration.currentSelectedPatientId;
                            _targetWeight.TargetStartDate = Convert.ToDateTime(dpTargetStartDate.SelectedDate);
                            _targetWeight.TargetDate = Convert.ToDateTime(dpTargetEndDate.SelectedDate);

                            // Both units are stored. The value typed in the active unit is kept as
                            // entered, and the other unit is derived with the GeneralMethods
                            // conversion.
                            if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, MetricFormat.Imperial.ToString()))
                            {
                                _targetWeight.CurrentWeightPound = HelperMethods.ConvertToDecimal(txtCurrentWeight.Text);
                                _targetWeight.CurrentWeightKg = HelperMethods.ConvertToDecimal(GeneralMethods.ConvertPoundToKg(HelperMethods.ConvertToDouble(_targetWeight.CurrentWeightPound),true));

                                _targetWeight.TargetWeightPound = HelperMethods.ConvertToDecimal(txtTargetWeight.Text);
                                _targetWeight.TargetWeightKg = HelperMethods.ConvertToDecimal(GeneralMethods.ConvertPoundToKg(HelperMethods.ConvertToDouble(_targetWeight.TargetWeightPound),true));
                            }
                            else
                            {
                                _targetWeight.CurrentWeightKg = HelperMethods.ConvertToDecimal(txtCurrentWeight.Text);
                                _targetWeight.CurrentWeightPound = HelperMethods.ConvertToDecimal(GeneralMethods.ConvertKgToPound(HelperMethods.ConvertToDouble(_targetWeight.CurrentWeightKg),true));

                                _targetWeight.TargetWeightKg = HelperMethods.ConvertToDecimal(txtTargetWeight.Text);
                                _targetWeight.TargetWeightPound = HelperMethods.ConvertToDecimal(GeneralMethods.ConvertKgToPound(HelperMethods.ConvertToDouble(_targetWeight.TargetWeightKg),true));
                            }

                            
                            _targetWeight.Comment = txtComment.Text.Trim();
                            _targetWeight.CreatedDate = DateTime.Now;
                            // The source string combines the PC prefix, the release version, the
                            // patient's device id, the UTW table prefix and the last used identity
                            // counter of this patient's UserTargetWeight table.
                            _targetWeight.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, TablePrefix.UTW.ToString(), new CommonService().GetLastUsedIdentity(_targetWeight.PatientId, MedicationTableList.UserTargetWeight.ToString()).Counter);
                            // A new record starts at revision 1, and the edit path adds one on
                            // every update.
                            _targetWeight.RevisionCount = 1;

                            // The sign of InsertResult picks the outcome. Above zero is success,
                            // zero shows a generic save error, and below zero is a duplicate, with
                            // the clashing record's values returned in result.
                            UserTargetWeight result = scaleService.InsertUserTargetWeight(_targetWeight);
                            if (result.InsertResult > 0)
                            {
                                App.ShowOkMsg(App.Current.Resources["AddTargetWeightSuccess"].ToString());
                                // isDataSaved must be set before DialogResult is assigned, because
                                // that assignment closes the window and fires Closing, which would
                                // otherwise run the change check.
                                isDataSaved = true;
                                this.DialogResult = false;
                                // Listeners are told about the new record with null arguments. The
                                // event is raised directly, so an add-mode caller must have
                                // attached a handler.
                                OnInsert(null, null);
                            }
                            else if (result.InsertResult == 0)
                            {
                                App.ShowErrorMsg(Application.Current.Resources["DataSaveError"].ToString(), "");
                            }
                            else if (result.InsertResult < 0)
                            {
                                if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, MetricFormat.Imperial.ToString()))
                                {
                                    // Fills the duplicate template. [val1] becomes the existing
                                    // target weight with one decimal in the app culture (for
                                    // example 150.0), [val2] and [val3] become the short start and
                                    // end dates, and [val4] becomes the unit label.
                                    App.ShowErrorMsg(Application.Current.Resources["DuplicateTargetWeight"].ToString()+Environment.NewLine+ Application.Current.Resources["DuplicateTargetWeightValue"].ToString().Replace("[val1]", result.TargetWeightPound.ToString("N1", GeneralDeclaration.CurrentAppCultureInfo)).Replace("[val2]", result.TargetStartDate.ToShortDateString()).Replace("[val3]", result.TargetDate.ToShortDateString()).Replace("[val4]",Application.Current.Resources["ScaleAnalysis_TB_Pound"].ToString()), "");
                                }
                                else
                                {
                                    App.ShowErrorMsg(Application.Current.Resources["DuplicateTargetWeight"].ToString()+ Environment.NewLine + Application.Current.Resources["DuplicateTargetWeightValue"].ToString().Replace("[val1]", result.TargetWeightKg.ToString("N1", GeneralDeclaration.CurrentAppCultureInfo)).Replace("[val2]", result.TargetStartDate.ToShortDateString()).Replace("[val3]", result.TargetDate.ToShortDateString()).Replace("[val4]", Application.Current.Resources["ScaleAnalysis_TB_Kg"].ToString()), "");
                                }
                                
                            }
                        }
                        else
                            App.ShowWarningMsg(Application.Current.Resources["TargetWeightDateValidation"].ToString());
                    }
                    else
                        App.ShowWarningMsg(validationMessage);
                }
                else
                {
                    // Editing changes only the comment, the revision count and the updated source;
                    // weights and dates keep their loaded values.
                    targetWeight.Comment = txtComment.Text.Trim();
                    targetWeight.RevisionCount = targetWeight.RevisionCount+1;
                    targetWeight.UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, targetWeight.Source);
                    // Uses the same sign rule as insert, but the duplicate case here shows only
                    // the plain message, with no values.
                    int result = scaleService.UpdateUserTargetWeight(targetWeight);
                    if (result > 0)
                    {
                        App.ShowOkMsg(Application.Current.Resources["DataUpdateSuccess"].ToString());
                        isDataSaved = true;
                        this.DialogResult = false;
                    }
                    else if (result == 0)
                    {
                        App.ShowErrorMsg(Application.Current.Resources["DataSaveError"].ToString(), "");
                    }
                    else if (result < 0)
                    {
                        App.ShowErrorMsg(Application.Current.Resources["DuplicateTargetWeight"].ToString(), "");
                    }
                }
            }
            catch (Exception ex)
            {
                // Restores the normal cursor before the shared error handler reports the
                // exception.
                this.Cursor = Cursors.Arrow;
                GeneralMethods.HandleError(ex);
            }
        }
        /// <summary>
        /// To implement btnCancel_Click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing with DialogResult false fires Closing. Since isDataSaved is still false, the
            // change check runs and can cancel the close.
            this.DialogResult = false;
        }

        /// <summary>
        /// To implement ValidDecimal for float types
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ValidDecimal(object sender, KeyEventArgs e)
        {
                // Lets only top-row digits, keypad digits, Backspace and Tab through. Any other
                // key, a decimal separator included, is marked handled and dropped.
                if ((e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || e.Key == Key.Back || e.Key == Key.Tab)
                    e.Handled = false;
                else
                    e.Handled = true;
        }
        #endregion

        /// <summary>
        /// To Validate form Controls
        /// </summary>
        /// <returns></returns>
        public bool ValidateControls()
        {
            // Builds the message in two parts: first the missing required fields, then the
            // out-of-range weights. Any text at all means the form is invalid.
            validationMessage = string.Empty;
            // A date picker counts as empty when it has no selected date or its text is blank.
            if (!dpTargetStartDate.SelectedDate.HasValue || dpTargetStartDate.Text.Trim().Equals(string.Empty))
            {
                // Each missing field is named by its label text on a new line, and the list is
                // later headed by the FieldsRequired resource.
                validationMessage += "\n" + txtblkCreatedDate.Text;
            }
            if (txtCurrentWeight.Text.Trim().Equals(string.Empty))
            {
                validationMessage += "\n" + txtblkCurrentWeight.Text;
            }
            if (!dpTargetEndDate.SelectedDate.HasValue || dpTargetEndDate.Text.Trim().Equals(string.Empty))
            {
                validationMessage += "\n" + txtblkTargetDate.Text;
            }
            if (txtTargetWeight.Text.Trim().Equals(string.Empty))
            {
                validationMessage += "\n" + txtblkTargetWeight.Text;
            }
            if (!validationMessage.Equals(string.Empty))
            {
                validationMessage = Application.Current.Resources["FieldsRequired"] + validationMessage;
            }

            #region eRange Validations

            string rangeValidationMessage = string.Empty;

            if (!txtCurrentWeight.Text.Trim().Equals(string.Empty))
            {
                if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, MetricFormat.Imperial.ToString()))
                {
                    // The imperial bounds are inclusive, 11 to 441. For example, 10.5 fails and 11
                    // passes.
                    if (Convert.ToDouble(txtCurrentWeight.Text) < 11 || Convert.ToDouble(txtCurrentWeight.Text) > 441)
                    {
                        rangeValidationMessage += "\n" + txtblkCurrentWeight.Text + " " + Application.Current.Resources["Range"];
                        // The [val1] placeholder is replaced right after each append, so the
                        // current-weight and target-weight lines each receive the allowed-range
                        // text.
                        rangeValidationMessage = rangeValidationMessage.Replace("[val1]", Application.Current.Resources["validWeightRangePound"].ToString());
                    }
                }
                else
                {
                    // The metric bounds are inclusive, 5 to 200.
                    if (Convert.ToDouble(txtCurrentWeight.Text) < 5 || Convert.ToDouble(txtCurrentWeight.Text) > 200)
                    {
                        rangeValidationMessage += "\n" + txtblkCurrentWeight.Text + " " + Application.Current.Resources["Range"];
                        rangeValidationMessage = rangeValidationMessage.Replace("[val1]", Application.Current.Resources["validWeightRange"].ToString());
                    }                    
                }
            }

            if (!txtTargetWeight.Text.Trim().Equals(string.Empty))
            {
                if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, MetricFormat.Imperial.ToString()))
                {
                    if (Convert.ToDouble(txtTargetWeight.Text) < 11 || Convert.ToDouble(txtTargetWeight.Text) > 441)
                    {
                        rangeValidationMessage += "\n" + txtblkTargetWeight.Text + " " + Application.Current.Resources["Range"];
                        rangeValidationMessage = rangeValidationMessage.Replace("[val1]", Application.Current.Resources["validWeightRangePound"].ToString());
                    }
                }
                else
                {
                    if (Convert.ToDouble(txtTargetWeight.Text) < 5 || Convert.ToDouble(txtTargetWeight.Text) > 200)
                    {
                        rangeValidationMessage += "\n" + txtblkTargetWeight.Text + " " + Application.Current.Resources["Range"];
                        rangeValidationMessage = rangeValidationMessage.Replace("[val1]", Application.Current.Resources["validWeightRange"].ToString());
                    }                    
                }
            }

            // The range part is headed by the ValidValue resource. When missing fields were also
            // found, a blank line separates the two parts.
            if (!string.IsNullOrEmpty(rangeValidationMessage))
            {
                if(string.IsNullOrEmpty(validationMessage))
                {
                rangeValidationMessage = Application.Current.Resources["ValidValue"].ToString() + rangeValidationMessage;
                }
                else
                {
                    rangeValidationMessage = Environment.NewLine + Environment.NewLine + Application.Current.Resources["ValidValue"].ToString() + rangeValidationMessage;
                }
                validationMessage += rangeValidationMessage;
            }
            #endregion eRange Validations

            if (validationMessage.Equals(string.Empty))
                return true;
            else
                return false;
        }

        public bool AskUserToDiscardChange()
        {
            // The helper is told "Add" or "Edit", which decides how the stored entity is compared
            // with the form.
            string viewMode = targetWeight.IsAddMode == true ? "Add" : "Edit";

            // Compares the loaded entity with a fresh snapshot built from the controls.
            bool isChanged = HelperMethods.CheckIfTargetWeightChanged(targetWeight, this.GetValuesFromUserControl(), viewMode);

            if (isChanged)
            {
                string message = Application.Current.Resources["PageChangesDiscardMeasurements"].ToString();
                // The shared discard message is adapted by removing [val] and turning [val1] into
                // a line break.
                message = message.Replace("[val]", String.Empty);
                message = message.Replace("[val1]", "\n");
                bool result = App.ShowYesNoMsg(message, "");
                // Returns true when nothing changed or the user answered yes, and false only when
                // the user declines.
                if (!result)
                {
                    return false;
                }
            }
            return true;
        }

        private UserTargetWeight GetValuesFromUserControl()
        {
            UserTargetWeight formValues = new UserTargetWeight();
            formValues.PatientId = GeneralDeclaration.currentSelectedPatientId;
            // An empty picker gives a null SelectedDate, which Convert.ToDateTime turns into
            // DateTime.MinValue.
            formValues.TargetStartDate = Convert.ToDateTime(dpTargetStartDate.SelectedDate);
            // Converts units the same way btnSave_Click does, so the snapshot matches what a save
            // would store.
            if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, MetricFormat.Imperial.ToString()))
            {
                formValues.CurrentWeightPound = HelperMethods.ConvertToDecimal(txtCurrentWeight.Text);
                formValues.CurrentWeightKg = HelperMethods.ConvertToDecimal(GeneralMethods.ConvertPoundToKg(HelperMethods.ConvertToDouble(formValues.CurrentWeightPound),true));
                
                formValues.TargetWeightPound = HelperMethods.ConvertToDecimal(txtTargetWeight.Text);
                formValues.TargetWeightKg = HelperMethods.ConvertToDecimal(GeneralMethods.ConvertPoundToKg(HelperMethods.ConvertToDouble(formValues.TargetWeightPound),true));
            }
            else
            {
                formValues.CurrentWeightKg = HelperMethods.ConvertToDecimal(txtCurrentWeight.Text);
                formValues.CurrentWeightPound = HelperMethods.ConvertToDecimal(GeneralMethods.ConvertKgToPound(HelperMethods.ConvertToDouble(formValues.CurrentWeightKg),true));

                formValues.TargetWeightKg = HelperMethods.ConvertToDecimal(txtTargetWeight.Text);
                formValues.TargetWeightPound = HelperMethods.ConvertToDecimal(GeneralMethods.ConvertKgToPound(HelperMethods.ConvertToDouble(formValues.TargetWeightKg),true));
            }
            formValues.TargetDate = Convert.ToDateTime(dpTargetEndDate.SelectedDate);
            formValues.Comment = txtComment.Text.Trim();
            // Set to the current time on every call, so the change helper sees a new CreatedDate
            // each time.
            formValues.CreatedDate = DateTime.Now;
            // In edit mode the record id is copied so the snapshot refers to the same record as
            // targetWeight.
            if (!this.targetWeight.IsAddMode)
            {
                formValues.TargetWeightId = targetWeight.TargetWeightId;   
            }
            return formValues;
        }



        /// <summary>
        /// To Calculate AverageWeight, Days and Weeks based on TargetWeight and dates.
        /// </summary>
        private void CalculateAverageWeightWithDaysAndWeeks()
        {
            // If either date is missing, weeks and days are cleared and the method returns without
            // touching the average box.
            if (!dpTargetStartDate.SelectedDate.HasValue || dpTargetStartDate.Text.Trim().Equals(string.Empty) || !dpTargetEndDate.SelectedDate.HasValue || dpTargetEndDate.Text.Trim().Equals(string.Empty))
            {
                txtDays.Text = string.Empty;
                txtWeeks.Text = string.Empty;
                return;
            }
            else
            {
                // When the start is not before the end, the method returns and the previously
                // shown figures stay as they were.
                if(!validateDates())
                {
                    return;
                }
            }
            int totalDays;
            // The count includes both end days. For example, from day 1 to day 15 the difference
            // is 14, plus 1 gives 15, which shows as 2 weeks and 1 day.
            totalDays = dpTargetEndDate.SelectedDate.Value.Date.Subtract(dpTargetStartDate.SelectedDate.Value.Date).Days + 1;
            txtWeeks.Text = (totalDays / 7).ToString();
            txtDays.Text = (totalDays % 7).ToString();
            // The average is (current − target) × 16 ounces per pound, or × 1000 grams per
            // kilogram, divided by totalDays. For example, 90 and 85 kg over 50 days gives 5 ×
            // 1000 / 50 = 100.00, and a positive value means weight lost per day.
            if (!txtCurrentWeight.Text.Trim().Equals(String.Empty) && !txtTargetWeight.Text.Trim().Equals(string.Empty))
            {
                if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, MetricFormat.Imperial.ToString()))
                    txtAverageWeight.Text = ((Convert.ToDecimal(txtCurrentWeight.Text) - Convert.ToDecimal(txtTargetWeight.Text)) * 16 / totalDays).ToString("N2", GeneralDeclaration.CurrentAppCultureInfo);
                else
                    txtAverageWeight.Text = ((Convert.ToDecimal(txtCurrentWeight.Text) - Convert.ToDecimal(txtTargetWeight.Text)) * 1000 / totalDays).ToString("N2", GeneralDeclaration.CurrentAppCultureInfo);
            }
            else
                txtAverageWeight.Text = string.Empty;
        }
        /// <summary>
        /// Returns false only when both dates are set and the start is on or after the end. Missing
        /// dates pass here, because ValidateControls catches them. The full values are compared, so
        /// a start set to today with its time of day against an end picked as the same day counts
        /// as invalid.
        /// </summary>
        private bool validateDates()
        {
            dateValidationMessage = string.Empty;

            DateTime? dtStartDate = this.dpTargetStartDate.SelectedDate;
            DateTime? dtEndDate = dpTargetEndDate.SelectedDate;
            if (dtStartDate.HasValue && dtEndDate.HasValue && dtStartDate >= dtEndDate)
                return false;
            else
                return true;
        }
    }
}
