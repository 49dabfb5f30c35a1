/*
 * Shows one ucPatientMissingDetails control for each patient in patientsMissingInformation and
 * saves what the user fills in. On Loaded, BindMissingDetails builds the grid. On Save,
 * ExecuteMethod calls ValidateAllControls by reflection on every child control. The shared
 * GeneralDeclaration invalid-age and invalid-height strings are cleared before that call and read
 * after it; if either is non-empty, a header is put in front of it and the user is warned.
 * Otherwise, if GeneralDeclaration.IsValueChanged is set, GetValuesFromUserControl collects one
 * Patient per control into patientDetailsToSave. That list goes to
 * PatientService.UpdateMissingDetails, and GeneralDeclaration.patientList is then reloaded.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using MilaBex.Core;
using MilaBex.Core.Entity;
using MilaBex.Service;
using MilaBex.Client.HelperClasses;

#endregion

namespace MilaBex.Client
{
    /// <summary>
    ///     Interaction logic for chAddMissingInformation.xaml
    /// </summary>
    public partial class chAddMissingInformation : Window
    {
        /// <summary>
        /// The caller must assign this before the window loads: BindMissingDetails iterates it in
        /// the Loaded handler, and a null list would throw there.
        /// </summary>
        public List<Patient> patientsMissingInformation;
        /// <summary>
        /// Filled by ExecuteMethod with the Patient objects returned by each control's
        /// GetValuesFromUserControl, then passed as a whole to UpdateMissingDetails.
        /// </summary>
        public List<Patient> patientDetailsToSave;
        private PatientService patientService;
        public chAddMissingInformation()
        {
            InitializeComponent();
            // Making the main window the owner keeps this dialog above it.
            Owner = Application.Current.MainWindow;
            // The grid is built on Loaded rather than here, so patientsMissingInformation can be
            // assigned after construction and before the window is shown.
            Loaded += chAddMissingInformation_Loaded;
            patientService = new PatientService();
            patientDetailsToSave = new List<Patient>();
        }

        #region Events
        private void chAddMissingInformation_Loaded(object sender, RoutedEventArgs e)
        {
           BindMissingDetails();           
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Both strings are cleared because the validation and the checks below read them
            // afterwards; clearing them keeps a previous attempt's messages from blocking this
            // one.
            GeneralDeclaration.InvalidHeightForUsers = string.Empty;
            GeneralDeclaration.InvalidAgeForUsers = string.Empty;
            //Validation for each new user
            string method = "ValidateAllControls";                       
            ExecuteMethod(method);
            //Retrieving values from user controls
             method = "GetValuesFromUserControl";                     
            // The method name now refers to value collection, but it runs only after both checks
            // below pass.
            if (!GeneralDeclaration.InvalidAgeForUsers.Equals(string.Empty))
            {
                // The invalid entries follow a header line built from resources, giving
                // "header\nentries\n".
                GeneralDeclaration.InvalidAgeForUsers = Application.Current.Resources["User_TB_AgeYears"] + " " +
                    Application.Current.Resources["Range"] + " " + Application.Current.Resources["validationMessageForUsers"] +
                    "\n" + GeneralDeclaration.InvalidAgeForUsers + "\n";
                // The [val1] placeholder in the header is replaced with the valid age range text.
                GeneralDeclaration.InvalidAgeForUsers = GeneralDeclaration.InvalidAgeForUsers.Replace("[val1]",
                    Application.Current.Resources["validAgeRange"].ToString());
            }
            if (!GeneralDeclaration.InvalidHeightForUsers.Equals(string.Empty))
            {
                string invalidHeightMessage = string.Empty;
                // An "Imperial" metric format shows the height range in feet and inches; any other
                // setting shows it in centimeters. Both branches build the same header.
                if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))
                {
                    invalidHeightMessage = invalidHeightMessage + Application.Current.Resources["User_TB_Height"] +
                        " " + Application.Current.Resources["Range"] + " " + Application.Current.Resources["validationMessageForUsers"];
                    invalidHeightMessage = invalidHeightMessage.Replace("[val1]",
                        Application.Current.Resources["validHeightRangeInFeetAndInches"].ToString());
                }
                else
                {
                    invalidHeightMessage = invalidHeightMessage + Application.Current.Resources["User_TB_Height"] +
                        " " + Application.Current.Resources["Range"] + " " + Application.Current.Resources["validationMessageForUsers"];
                    invalidHeightMessage = invalidHeightMessage.Replace("[val1]",
                        Application.Current.Resources["validHeightRangeInCentimeter"].ToString());
                }
                // The height header goes before the collected invalid-height entries, matching the
                // age message layout.
                GeneralDeclaration.InvalidHeightForUsers = invalidHeightMessage +"\n"+GeneralDeclaration.InvalidHeightForUsers;
            }
            // Saving is attempted only when neither validation string holds an entry.
            if (GeneralDeclaration.InvalidAgeForUsers.Equals(string.Empty) && GeneralDeclaration.InvalidHeightForUsers.Equals(string.Empty))
            {
                // When IsValueChanged is not set, nothing is collected or saved, but the dialog
                // still closes with a true result.
                if (GeneralDeclaration.IsValueChanged == true)
                {
                    ExecuteMethod(method);
                    // A positive return counts as success and refreshes the global patient name
                    // list; zero or less only shows a warning.
                    int i = patientService.UpdateMissingDetails(patientDetailsToSave);
                    if (i > 0)
                    {
                        App.ShowOkMsg(Application.Current.Resources["UserDataSaveSuccess"].ToString());
                        GeneralDeclaration.patientList = patientService.SelectPatientFullName();
                    }
                    else
                        App.ShowWarningMsg(Application.Current.Resources["WarningMessage"].ToString());
                }
                else
                    App.ShowWarningMsg(Application.Current.Resources["NoValuesInserted"].ToString());
                this.DialogResult = true;
            }
            else
            {
                // After a validation failure the dialog stays open and lists both messages under
                // the ValidValue text.
                App.ShowWarningMsg(Application.Current.Resources["ValidValue"].ToString()
                    + "\n\n" + GeneralDeclaration.InvalidAgeForUsers + GeneralDeclaration.InvalidHeightForUsers);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;           
        }
        #endregion Events

        #region HelperMethods

        /// <summary>
        /// Looks up a public method by name on every UserControl child of the grid and calls it
        /// with no arguments. Children that are not UserControls, or that lack the method, are
        /// skipped. Only the results of GetValuesFromUserControl are kept.
        /// </summary>
        public void ExecuteMethod(string methodName)
        {
            foreach (var child in gdPatientMissingDetails.Children)
            {
                var userControl = child as UserControl;

                if (userControl != null)
                {
                    var methodInfo = userControl.GetType().GetMethod(methodName);
                    if (methodInfo != null)
                    {
                        // This name test ignores case, but the GetMethod lookup above matches case
                        // exactly.
                        if (methodName.Equals("GetValuesFromUserControl", StringComparison.InvariantCultureIgnoreCase))
                            patientDetailsToSave.Add(methodInfo.Invoke(userControl, null) as Patient);
                        else
                            methodInfo.Invoke(userControl, null);
                    }
                }
            }
        }

        /// <summary>
        /// Creates a ucPatientMissingDetails for each patient and assigns it its Patient before
        /// SetControlsAndTheirValues fills the controls. Each control is then placed in
        /// gdPatientMissingDetails.
        /// </summary>
        private void BindMissingDetails()
        {
            int i = 0;
            int j = 0;
            foreach (Patient missingPatient in patientsMissingInformation)
            {
                if (j % 2 == 0)
                {
                    RowDefinition row = new RowDefinition();
                    row.Height = new GridLength();
                    gdPatientMissingDetails.RowDefinitions.Add(row);
                    i++;
                }
                ucPatientMissingDetails patientMissingDetails = new ucPatientMissingDetails();
                patientMissingDetails.Patient = missingPatient;
                patientMissingDetails.SetControlsAndTheirValues();
                // i counts the rows added so far, so i - 1 is the index of the newest row.
                Grid.SetRow(patientMissingDetails, i - 1);
                Grid.SetColumn(patientMissingDetails, j);
                gdPatientMissingDetails.Children.Add(patientMissingDetails);
            }
        }
        #endregion HelperMethods
    }
}
