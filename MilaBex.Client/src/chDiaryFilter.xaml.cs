namespace MilaBex.Client
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Collections.Generic;
    using System.ComponentModel;

    using MilaBex.Core.Entity;
    using MilaBex.Service;
    using static MilaBex.Core.Enums;


    /// <summary>
    /// Interaction logic for chDiaryFilter.xaml.
    /// </summary>
    public partial class chDiaryFilter : Window
    {
        #region Declaration

        /// <summary>
        /// is data saved
        /// </summary>
        public bool isDataSaved;

        /// <summary>
        /// validation message
        /// </summary>
        private string validationMessage = string.Empty;

        /// <summary>
        /// is valid Strength unit
        /// </summary>
        public bool IsValidStrength = true;

        /// <summary>
        /// is valid dosage unit
        /// </summary>
        public bool IsValidDose = true;

        #endregion

        #region Delegates

        /// <summary>
        /// Insert event.
        /// </summary>
        public event RoutedEventHandler OnInsert;

        /// <summary>
        /// Delete event.
        /// </summary>
        public event RoutedEventHandler OnDelete;

        /// <summary>
        /// Update event.
        /// </summary>
        public event RoutedEventHandler OnUpdate;
        #endregion
        // Category flags, 1 when the check box is checked
        int Weight = 0;
        int BloodPressure = 0;
        int Glucose = 0;
        int Activity = 0;
        int Sleep = 0;
        int Medication = 0;
        int Pulse = 0;
        int PulseOxi = 0;
        int hBA1c = 0;
        int Temperature = 0;
        /// <summary>
        /// Built by btnSave_Click_1 and cleared by btnCancel_Click_1; it stays empty when nothing
        /// was ticked.
        /// </summary>
        string FilteredValues="";

        private List<LookupDetails> lstStrengthUnit;

        private List<LookupDetails> lstDoseUnit;

        private List<LookupDetails> lstHowTaken;

        private CommonService commonService;

        /// <summary>
        /// Medication 
        /// </summary>
        public Medication medication;

        /// <summary>
        /// Service instance
        /// </summary>
        private MedicationService medicationService;

        /// <summary>
        /// Operation Mode
        /// </summary>
        public OperationMode operationMode;

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the chDiaryFilter class.
        /// </summary>
        public chDiaryFilter()
        {
            // The XAML sets WindowStartupLocation to CenterOwner, so the owner is assigned here,
            // before the window is shown, to center the dialog over the main window.
            this.Owner = Application.Current.MainWindow;

            InitializeComponent();
        }
        #endregion
        #region Event handler
        /// <summary>
        /// Load event handler
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event args</param>
        private void chDiaryFilter_Loaded(object sender, RoutedEventArgs e)
        {
          
        }

        /// <summary>
        /// Handles window closing event
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event args</param>
        private void chAddEditMedication_Closing(object sender, CancelEventArgs e)
        {


        }

        /// <summary>
        /// Handles save click
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event args</param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Handles cancel click
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event args</param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {

        }
        #endregion

        #region Methods
        /// <summary>
        /// Binds the lookup combobox
        /// </summary>
        private void BindCombo()
        {
                  
          }

        /// <summary>
        /// Bind master medications
        /// </summary>
        private void BindMasterMedication()
        {

          
        }

        /// <summary>
        /// Assign the properties values
        /// </summary>
        private void AssignValues()
        {

         
        }



        #endregion

        /// <summary>
        /// Each category has a Checked/Unchecked handler pair wired in the XAML, so its flag
        /// follows the check box state. A box that is never touched keeps its flag at 0.
        /// </summary>
        private void chkWeight_Checked(object sender, RoutedEventArgs e)
        {
            Weight = 1; // variable set to true when the check box is checked
        }

        private void chkBloodPressure_Checked(object sender, RoutedEventArgs e)
        {
            BloodPressure = 1;
        }

        private void chkGlucose_Checked(object sender, RoutedEventArgs e)
        {
            Glucose = 1;
        }

        private void chkActivity_Checked(object sender, RoutedEventArgs e)
        {
            Activity = 1;
        }

        private void chkSleep_Checked(object sender, RoutedEventArgs e)
        {
            Sleep = 1;
        }

        private void chkPulseOxi_Checked(object sender, RoutedEventArgs e)
        {
            PulseOxi = 1;
        }

        private void chkPulse_Checked(object sender, RoutedEventArgs e)
        {
            Pulse = 1;
        }

        private void chkMedication_Checked(object sender, RoutedEventArgs e)
        {
            Medication = 1;
        }

        private void chkhBA1c_Checked(object sender, RoutedEventArgs e)
        {
            hBA1c = 1;
        }

        /// <summary>
        /// Builds the comma-separated list of ticked categories in a fixed order (Weight,
        /// BloodPressure, Glucose, Activity, Sleep, PulseOxi, Pulse, Temperature, Medication,
        /// hBA1c), whatever order the boxes were ticked in. This order differs from the order the
        /// flags are declared in.
        /// </summary>
        private void btnSave_Click_1(object sender, RoutedEventArgs e)
        {
            
            if (Weight == 1)
            {
                // Weight is first in the list, so it is assigned here, while every later category
                // is appended with +=.
                FilteredValues = "Weight,";
            }

            if (BloodPressure == 1)
            {
                FilteredValues += "BloodPressure,";
            }

            if (Glucose == 1)
            {
                FilteredValues += "Glucose,";
            }

            if (Activity == 1)
            {
                FilteredValues += "Activity,";
            }

            if (Sleep == 1)
            {
                FilteredValues += "Sleep,";
            }

            if (PulseOxi == 1)
            {
                FilteredValues += "PulseOxi,";
            }

            if (Pulse == 1)
            {
                FilteredValues += "Pulse,";
            }

            // The Temperature flag is set by chkTemperature_Checked, which sits after the
            // Unchecked handlers, but it is tested here at its place in the list order.
            if (Temperature == 1)
            {
                FilteredValues += "Temperature,";
            }

            if (Medication == 1)
            {
                FilteredValues += "Medication,";
            }

            if (hBA1c == 1)
            {
                // The other categories each end with a comma, but hBA1c does not. With Weight,
                // Sleep and hBA1c ticked, the result is "Weight,Sleep,hBA1c".
                FilteredValues += "hBA1c";
            }
         
        }

        private void btnCancel_Click_1(object sender, RoutedEventArgs e)
        {
            // Clears the list so that a cancelled dialog yields an empty string. The category
            // flags are not reset, so the check box choices stay as they were.
            FilteredValues = "";
        }

        private void chkWeight_Unchecked(object sender, RoutedEventArgs e)
        {
            Weight = 0; // variable set to false when the check box is unchecked
        }

        private void chkBloodPressure_Unchecked(object sender, RoutedEventArgs e)
        {
            BloodPressure = 0;
        }

        private void chkGlucose_Unchecked(object sender, RoutedEventArgs e)
        {
            Glucose = 0;
        }

        private void chkActivity_Unchecked(object sender, RoutedEventArgs e)
        {
            Activity = 0;
        }

        private void chkSleep_Unchecked(object sender, RoutedEventArgs e)
        {
            Sleep = 0;
        }

        private void chkPulseOxi_Unchecked(object sender, RoutedEventArgs e)
        {
            PulseOxi = 0;
        }

        private void chkMedication_Unchecked(object sender, RoutedEventArgs e)
        {
            Medication = 0;
        }

        private void chkhBA1c_Unchecked(object sender, RoutedEventArgs e)
        {
            hBA1c = 0;
        }

        private void chkPulse_Unchecked(object sender, RoutedEventArgs e)
        {
            Pulse = 0;
        }

        /// <summary>
        /// The Temperature pair is wired like the others in the XAML, at grid row 8 between Pulse
        /// and Medication.
        /// </summary>
        private void chkTemperature_Checked(object sender, RoutedEventArgs e)
        {
            Temperature = 1;
        }

        private void chkTemperature_Unchecked(object sender, RoutedEventArgs e)
        {
            Temperature = 0;
        }
    }
}
