/*
 * A WPF user control that lets the user fill in a patient's missing date of birth, height and last
 * name. The caller sets Patient and calls SetControlsAndTheirValues, which hides the rows whose
 * values are already stored and shows either feet-and-inch or centimetre boxes according to the
 * MetricFormat setting. ValidateAllControls then records range problems by appending the patient's
 * name to shared strings in GeneralDeclaration, and it raises GeneralDeclaration.IsValueChanged
 * when anything was typed. GetValuesFromUserControl writes the entered values onto the same
 * Patient object and fills the height in both units. Key and text handlers filter input and warn
 * about bad inches or dates.
 */
using MilaBex.Client.HelperClasses;
using MilaBex.Core;
using MilaBex.Core.Entity;
using MilaBex.Service;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucPatientMissingDetails.xaml
    /// </summary>
    public partial class ucPatientMissingDetails : UserControl
    {
        PatientService patientService;

        /// <summary>
        /// Must be set before ValidateAllControls or GetValuesFromUserControl, which use it without
        /// a null check; SetControlsAndTheirValues does nothing when it is null.
        /// </summary>
        public Patient Patient { get; set; }

        public string validationMessage = string.Empty;
        public string rangeValidMessage = string.Empty;

        public ucPatientMissingDetails()
        {
            InitializeComponent();
            patientService = new PatientService();
            // Blacks out every day from tomorrow onward so the calendar cannot pick a future birth
            // date; a typed date is checked in dpDOB_SelectedDateChanged instead.
            this.dpDOB.BlackoutDates.Add(new CalendarDateRange(DateTime.Today.Date.AddDays(1), DateTime.MaxValue.Date));
        }

        public void SetControlsAndTheirValues()
        {
            if (this.Patient != null)
            {
                this.txtblkPatientName.Text = this.Patient.FullName;

                // Any MetricFormat other than "Imperial" shows the centimetre box.
                if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))
                {
                    this.stkHeightFeetInch.Visibility = System.Windows.Visibility.Visible;
                    this.stkHeightCentimeter.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    this.stkHeightFeetInch.Visibility = System.Windows.Visibility.Collapsed;
                    this.stkHeightCentimeter.Visibility = System.Windows.Visibility.Visible;
                }

                if (this.Patient.DOB.HasValue)
                {
                    // MinHeight is cleared as well as Height, because a nonzero MinHeight would
                    // keep the hidden row visible.
                    this.rowPatientDOB.MinHeight = 0;
                    this.rowPatientDOB.Height = new GridLength(0);
                }

                // Any positive height part counts as a known height, so the whole height row is
                // hidden.
                if (this.Patient.HeightCm > 0 || this.Patient.HeightFeet > 0 || this.Patient.HeightInch > 0)
                {
                    this.rowPatientHeight.MinHeight = 0;
                    this.rowPatientHeight.Height = new GridLength(0);
                }

                // A null LastName counts as missing, so its row stays visible.
                if (!(this.Patient.LastName ?? string.Empty).Trim().Equals(string.Empty))
                {
                    this.rowPatientLastName.MinHeight = 0;
                    this.rowPatientLastName.Height = new GridLength(0);
                }
            }
        }

        public Patient GetValuesFromUserControl()
        {
            // A stored DOB is never overwritten by the picker.
            if (!this.Patient.DOB.HasValue && this.dpDOB.SelectedDate.HasValue)
                this.Patient.DOB = this.dpDOB.SelectedDate;

            // The height is read from the text boxes only when no stored height part is positive,
            // which is when the height row is shown.
            if (!(this.Patient.HeightCm > 0 || this.Patient.HeightFeet > 0 || this.Patient.HeightInch > 0))
            {
                if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))
                {
                    if (!this.txtFeet.Text.Trim().Equals(string.Empty))
                        this.Patient.HeightFeet = Convert.ToInt32(this.txtFeet.Text);
                    else
                        this.Patient.HeightFeet = 0;

                    if (!this.txtInch.Text.Trim().Equals(string.Empty))
                        this.Patient.HeightInch = Convert.ToInt32(this.txtInch.Text);
                    else
                        this.Patient.HeightInch = 0;

                    // Centimetres are derived from the typed imperial values, e.g. 5 ft 7 in gives
                    // 67 inches, times 2.54 is 170.18, rounded to 170.
                    this.Patient.HeightCm = ConvertFeetAndInchesToCentimeters(this.Patient.HeightFeet.Value, this.Patient.HeightInch.Value);
                }
                else
                {
                    if (!this.txtCentimeter.Text.Trim().Equals(string.Empty))
                        this.Patient.HeightCm = Convert.ToInt32(this.txtCentimeter.Text);
                    else
                        this.Patient.HeightCm = 0;

                    // The result always holds feet at index 0 and inches at index 1, e.g. 170 cm
                    // gives 5 and 7.
                    List<int> heights = ConvertCentimetersToFeetAndInches(this.Patient.HeightCm.Value);
                    this.Patient.HeightFeet = heights[0];
                    this.Patient.HeightInch = heights[1];
                }
            }

            // The last name is taken only when the stored one is blank or missing, and it is copied
            // without trimming.
            if ((this.Patient.LastName ?? string.Empty).Trim().Equals(string.Empty))
                this.Patient.LastName = this.txtLastName.Text;

            return this.Patient;
        }


        /// <summary>
        /// This method gets you the cm of the feet send as paramter.
        /// 1 foot=30.48 cm
        /// </summary>
        /// <param name="feet"></param>
        /// <returns></returns>
        private int ConvertFeetAndInchesToCentimeters(int feet, int inches)
        {
            int height = 0;
            // When feet is nonzero, the feet are folded into inches before converting; when only
            // inches are given they are converted alone, and when both are zero the result is 0.
            if (feet != 0)
            {
                /* 1 foot=12 inches
                * 1 inch=2.54 cm*/

                inches = inches + feet * 12;

                // Math.Round with no mode rounds a midpoint to the even whole number.
                height = Convert.ToInt32(Math.Round((inches * 2.54), 0));
                return height;
            }
            else if (inches != 0)
            {
                height = Convert.ToInt32(Math.Round((inches * 2.54), 0));
                return height;
            }
            else
            {
                return 0;
            }
        }


        /// <summary>
        /// This method converts cms to feet and inchs and response back the list which has two item feet and and indexes
        /// </summary>
        /// <param name="cms"></param>
        /// <returns></returns>
        private List<int> ConvertCentimetersToFeetAndInches(int cms)
        {
            List<int> listHeights = new List<int>();

            if (cms != 0)
            {
                // Total inches are rounded before the split, so the inch part is always 0 to 11,
                // e.g. 183 cm is 72.05 inches, rounded to 72, giving 6 ft 0 in.
                listHeights.Add(Convert.ToInt32(Math.Round(cms * 0.3937008, 0)) / 12); //feet
                listHeights.Add(Convert.ToInt32(Math.Round(cms * 0.3937008, 0)) % 12); //inches
            }
            else
            {
                // A zero height yields 0 ft 0 in, so the list always has two items.
                listHeights.Add(0);
                listHeights.Add(0);
            }

            return listHeights;
        }


        public void ValidateAllControls()
        {
            this.rangeValidMessage = string.Empty;
            int patientAge;

            if (!this.Patient.DOB.HasValue)
            {
                if (this.dpDOB.SelectedDate.HasValue)
                {
                    GeneralDeclaration.IsValueChanged = true;
                    // Age is the difference of calendar years only, ignoring month and day; a date
                    // in 2000 gives the same age in January as in December of a later year.
                    patientAge = DateTime.Now.Year - Convert.ToDateTime(this.dpDOB.SelectedDate.Value).Year;

                    // Nothing here clears the shared lists, so each call that finds a bad value
                    // appends the name again, one name per line.
                    if (patientAge < 0 || patientAge > 100)
                        GeneralDeclaration.InvalidAgeForUsers = GeneralDeclaration.InvalidAgeForUsers + this.Patient.FullName + "\n";
                }
            }

            // Runs when any stored height part is zero or missing, so typed boxes are checked even
            // if another stored part is positive.
            if (this.Patient.HeightCm == 0 || this.Patient.HeightFeet == 0 || this.Patient.HeightInch == 0 ||
                !this.Patient.HeightCm.HasValue || !this.Patient.HeightFeet.HasValue || !this.Patient.HeightInch.HasValue)
            {
                if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))
                {
                    // Text is not trimmed here, so a box holding only spaces counts as an entry.
                    if (!this.txtFeet.Text.Equals(string.Empty) || !this.txtInch.Text.Equals(string.Empty))
                    {
                        GeneralDeclaration.IsValueChanged = true;

                        int feet = 0;
                        int inch = 0;

                        // Convert.ToInt32 is called on untrimmed text here, so the value in the
                        // feet box must already be a number.
                        if (!this.txtFeet.Text.Equals(string.Empty))
                            feet = Convert.ToInt32(this.txtFeet.Text);

                        // The inch box has no digit filter, so text that is not a whole number
                        // is flagged like an out-of-range height.
                        bool inchIsNumber = this.txtInch.Text.Equals(string.Empty) || int.TryParse(this.txtInch.Text, out inch);

                        // Accepts 1 ft 4 in up to 7 ft 3 in; zero feet, including an empty feet
                        // box, is always flagged, e.g. 0 ft 10 in and 7 ft 4 in are both rejected.
                        if (!inchIsNumber || (feet < 0 || feet > 7) || (feet == 1 && inch < 4) || (feet == 7 && inch > 3) || (feet == 0))
                            GeneralDeclaration.InvalidHeightForUsers = GeneralDeclaration.InvalidHeightForUsers + this.Patient.FullName + "\n";
                    }
                }
                else
                {
                    if (!this.txtCentimeter.Text.Equals(string.Empty))
                    {
                        GeneralDeclaration.IsValueChanged = true;

                        // Accepts 40 to 220 cm inclusive.
                        if (Convert.ToInt32(this.txtCentimeter.Text) < 40 || Convert.ToInt32(this.txtCentimeter.Text) > 220)
                            GeneralDeclaration.InvalidHeightForUsers = GeneralDeclaration.InvalidHeightForUsers + this.Patient.FullName + "\n";
                    }
                }
            }

            // A typed last name only marks the form as changed; it has no range to check.
            if (!this.txtLastName.Text.Trim().Equals(string.Empty))
                GeneralDeclaration.IsValueChanged = true;
        }


        private void txtInch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Inches above 11 raise a warning but the text is kept; the box has no digit filter,
            // so non-numeric text raises no warning here.
            int inches;
            if (txtInch.Text.Trim() != string.Empty && int.TryParse(txtInch.Text.Trim(), out inches) && inches > 11)
            {
                // The warning is shown on each text change while the value stays above 11, e.g.
                // while typing "12" and then "120".
                App.ShowWarningMsg(Application.Current.Resources["InputValidation_InchesInvalid"].ToString());
            }
        }

        private void txtCentimeter_KeyDown(object sender, KeyEventArgs e)
        {
            // Key filtering is handed to the shared ValidNumbers helper.
            GeneralValidations.ValidNumbers(sender, e);
        }

        private void txtCentimeter_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled to true drops the composed text, so a character reaches the box only
            // when AreAllValidChars accepts it.
            e.Handled = !GeneralValidations.AreAllValidChars(e.Text);
        }

        private void dpDOB_KeyDown(object sender, KeyEventArgs e)
        {
            GeneralValidations.ValidDateCharacters(sender, e);
        }

        private void dpDOB_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (dpDOB.SelectedDate != null)
                {
                    // A typed date can get past the blackout range, so future and pre-1900 dates
                    // are reported here, but the selection is left in place.
                    if (dpDOB.SelectedDate > DateTime.Now)
                        App.ShowErrorMsgWithResult(Application.Current.Resources["InputValidation_BirthDateInvalid"].ToString());

                    if (dpDOB.SelectedDate.Value.Year < 1900)
                        App.ShowErrorMsgWithResult(Application.Current.Resources["DOBMinValue"].ToString());
                }
            }
            catch (Exception exc)
            {
                // Any exception from these checks is passed to the shared handler rather than
                // leaving the event handler.
                GeneralMethods.HandleError(exc);
            }
        }
    }
}
