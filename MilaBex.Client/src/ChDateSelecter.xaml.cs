/*
 * Date-range dialog. On load it fills its from and to pickers from the shared GeneralDeclaration
 * dates. Pressing the search button, or Return in the from picker, runs the same
 * validate-then-store path. A valid range is written to HelperMethods.SetDates and to
 * GeneralDeclaration, isDateSelected is set, and the window closes. Callers should read
 * isDateSelected, not DialogResult, to learn whether a range was chosen.
 */
using System;
using System.Windows;

using MilaBex.Client.HelperClasses;
using MilaBex.Core;
using static MilaBex.Core.Enums;
namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for chDateSelecter.xaml
    /// </summary>
    public partial class chDateSelecter : Window
    {
        // Variables
        // Public
        public DateTime fromDate;
        public DateTime toDate;
        /// <summary>
        /// Starts false and becomes true only inside SearchData after validation passes.
        /// </summary>
        public bool isDateSelected;
        #region Window Initialize

        public chDateSelecter()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(chDateSelecter_Loaded);
            // The main window becomes the owner, so the dialog stays above it.
            this.Owner = App.Current.MainWindow;
        }

        void chDateSelecter_Loaded(object sender, RoutedEventArgs e)
        {
            FlagDates fd = new FlagDates();
            // The pickers start from the last range stored globally, not from blank values.
            this.SetDatePickerDate();
        }

        #endregion
        // Event Click Events
        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            this.SearchData();
        }

        // Methods
        public void SearchData()
        {
            // An empty string means both dates are present and in order. Any text is a message
            // ready to show the user.
            string ValidationResult = this.ValidateDates();
            if (String.IsNullOrEmpty(ValidationResult))
            {
                // The to date is passed before the from date, matching the argument order SetDates
                // is called with here.
                HelperMethods.SetDates(DateSearchCriteria.SelectDate, dpToDate.SelectedDate.Value, dpFromDate.SelectedDate.Value);
                GeneralDeclaration.FromDate = dpFromDate.SelectedDate.Value;
                GeneralDeclaration.ToDate = dpToDate.SelectedDate.Value;

                this.isDateSelected = true;
                // Setting DialogResult closes a window opened with ShowDialog. Success is
                // signalled by isDateSelected, not by this value.
                this.DialogResult = false;
            }
            else
            {
                App.ShowWarningMsg(ValidationResult);
            }
        }

        // Event KeyDown Events

        private void dpFromDate_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Both pickers share one key filter, so typed input follows the same character rules.
            GeneralValidations.ValidDateCharacters(sender, e);
        }

        private void dpToDate_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            GeneralValidations.ValidDateCharacters(sender, e);
        }

        private void dpFromDate_SelectedDateChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (dpFromDate.SelectedDate.HasValue)
            { }
        }

        private void dpToDate_SelectedDateChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (dpToDate.SelectedDate.HasValue)
            { }
        }

        private void dpFromDate_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Focus moves to the search button before SearchData reads SelectedDate. Handled stops
            // Return from being processed further.
            if (e.Key == System.Windows.Input.Key.Return)
            {
                btnSearch.Focus();
                this.SearchData();
                e.Handled = true;
            }
        }

        // Validations
        private string ValidateDates()
        {
            // The required-field check and the order check cannot both add text. The order check
            // only runs when both dates are set, and then no required text exists. Example: from
            // and to both empty gives the FieldsRequired resource, then "\n" with each label's
            // text, then a trailing "\n". With from set to March 5 and to set to March 1, the
            // result is the DateValidation resource followed by "\n".
            string validationMsg = string.Empty;

            if (dpFromDate.SelectedDate == null)
            {
                validationMsg += "\n" + txtblkFromDate.Text;
            }

            if (dpToDate.SelectedDate == null)
            {
                validationMsg += "\n" + txtblkToDate.Text;
            }


            if (!String.IsNullOrEmpty(validationMsg))
            {
                validationMsg = App.Current.Resources["FieldsRequired"] + validationMsg + "\n";
            }

            if (dpFromDate.SelectedDate != null && dpToDate.SelectedDate != null)
            {
                if (dpFromDate.SelectedDate > dpToDate.SelectedDate)
                {
                    validationMsg = App.Current.Resources["DateValidation"].ToString() + "\n" + validationMsg;
                }
            }
            return validationMsg;
        }

        private void SetDatePickerDate()
        {
            // Both values are copied from GeneralDeclaration, so the dialog reopens on the last
            // searched range.
            this.dpFromDate.SelectedDate = GeneralDeclaration.FromDate;
            this.dpToDate.SelectedDate = GeneralDeclaration.ToDate;
        }
    }
}
