using System;
using System.Windows;
using System.Windows.Input;
using MilaBex.Core.Entity;
using MilaBex.Core;
using MilaBex.Client.HelperClasses;
using static MilaBex.Core.Enums;
using Telerik.Windows.Controls;

namespace MilaBex.Client
{
    public partial class chScaleEditData : Window
    {
        #region Local Variables
        /// <summary>
        /// Starts in add mode; Loaded fills the controls from scaleMeasurementForCurrentUser only
        /// when this is edit.
        /// </summary>
        OperationMode operationMode = OperationMode.Add;
        public ScaleMeasurement scaleMeasurementForCurrentUser = new ScaleMeasurement();
        public event RoutedEventHandler OnUpdate;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor:  Default
        /// </summary>
        public chScaleEditData()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(chScaleEditData_Loaded);
        }
        #endregion

        #region Events

        /// <summary>
        /// Define the container to hold add/edit data in controls
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chScaleEditData_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs in both modes before any fill, so in edit mode the time keeps the current time
            // of day, because FillControlFromUserData sets only body fat, weight, comment and
            // date.
            ClearControls();
            if (operationMode == OperationMode.Add)
            {
            }
            //*** Display the control for update data
            else if (operationMode == OperationMode.Edit)
            {
                FillControlFromUserData();
            }
        }

        private void dpDate_SelectedDateChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
        }

        private void txtTime_DropDownClosed(object sender, RoutedEventArgs e)
        {
            if (txtTime.DateTimeText.Trim() != string.Empty)
            {
                // Convert.ToDateTime parses with the current culture and throws FormatException on
                // text it cannot read.
                if (Convert.ToDateTime(txtTime.DateTimeText) > DateTime.Now)
                {
                }
            }
        }

        /// <summary>
        /// Key press event for weight field for decimalpoint validation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtWeight_KeyDown(object sender, KeyEventArgs e)
        {
            GeneralValidations.ValidDecimal(sender, e);
        }

        /// <summary>
        /// Key press event for body fat field for decimalpoint validation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtBodyFat_KeyDown(object sender, KeyEventArgs e)
        {
            GeneralValidations.ValidDecimal(sender, e);
        }

        /// <summary>
        /// Action when save button is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Close the window without saving
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog.
            this.DialogResult = false;
        }

        private void dpDate_KeyDown(object sender, KeyEventArgs e)
        {
        }
        #endregion

        #region Functions
        /// <summary>
        /// Clear datacontrols
        /// </summary>
        private void ClearControls()
        {
            txtBodyFat.Text = "";
            txtComment.Text = "";
            // A new reading defaults to the current time of day and today's date.
            txtTime.SelectedTime = DateTime.Now.TimeOfDay;
            txtWeight.Text = "";
            dpDate.SelectedDate = DateTime.Now;
        }

        /*************************************************
           * Fill controls from healthmeaurments object
           * ************************************************/
        private void FillControlFromUserData()
        {
            txtBodyFat.Text = scaleMeasurementForCurrentUser.BodyFatPct.ToString();
            txtWeight.Text = scaleMeasurementForCurrentUser.WeightKg.ToString();
            txtComment.Text = scaleMeasurementForCurrentUser.Comment;
            // Date drops the stored time part; the time picker is not filled from the record.
            dpDate.SelectedDate = scaleMeasurementForCurrentUser.MeasurementDate.Date;
        }
        #endregion

        #region Validate on Save functions
        /// <summary>
        /// Returns an empty string when every field passes. Otherwise each failure appends a
        /// newline and then its label, so the text always starts with "\n". Example: weight and
        /// body fat empty gives "\n" + weight label + "\n" + body fat label.
        /// </summary>
        private string ValidateAllControls()
        {
            //*** Variable to hold error messages fields to display on screen
            string err = string.Empty;
            //*** Date check
            if (dpDate.Text.Trim() == string.Empty)
            {
                err += "\n" + lblDate.Text;
            }
            else if (dpDate.SelectedDate > DateTime.Now)
            {
                // A future date is reported with the resource message, not the label.
                err += "\n" + Application.Current.Resources["DateWarning"].ToString();
            }
            //*** Time Input validation
            if (txtTime.DateTimeText.Trim() == string.Empty)
            {
                err += "\n" + lblTime.Text;
            }
            //*** Weight Input Validation
            if (txtWeight.Text.Trim() == string.Empty)
            {
                err += "\n" + lblWeight.Text;
            }
            //*** Body Fat Input Validation
            if (txtBodyFat.Text.Trim() == string.Empty)
            {
                err += "\n" + lblBodyFat.Text;
            }
            return err;
        }
        #endregion
    }
}
