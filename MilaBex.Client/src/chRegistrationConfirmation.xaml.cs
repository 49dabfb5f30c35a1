/*
 * Lets the person choose between a local profile and signing in with an existing cloud account,
 * and reports the choice through GeneralDeclaration flags that the caller reads after the dialog
 * closes. The radio buttons toggle IsLocalUser and show or hide the sign-in fields. Proceed and
 * the register link set both IsLocalUser and IsAlreadyCloudUser, a successful sign-in sets
 * IsAlreadyCloudUser, and each of these then sets DialogResult to true, while Cancel sets it to
 * false. Signing in first checks the entered fields, asks PatientService whether the email already
 * exists, and then posts the credentials to the server through LoginWithExistingUser, keeping the
 * returned Patient in objPatient.
 */
using MilaBex.Core;
using MilaBex.Service;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Net.Http;
using MilaBex.Core.Entity;
using MilaBex.Core.Utility;
using System.Data.SqlClient;
using static MilaBex.Core.Enums;


namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for chRegistrationConfirmation.xaml
    /// </summary>
    public partial class chRegistrationConfirmation : Window
    {
        /// <summary>
        /// Appended to the window title when the window loads, so it must be set before the window
        /// is shown.
        /// </summary>
        public string userName;
        public string password;
        public bool validPassword;
        /// <summary>
        /// Holds the Patient returned by the last sign-in attempt, or null when that request
        /// failed; the caller can read it after DialogResult becomes true.
        /// </summary>
        public Patient objPatient;

        #region Constructor
        public chRegistrationConfirmation()
        {
            // Owner is set to the main window so the dialog belongs to it.
            Owner = Application.Current.MainWindow;
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(chRegistrationConfirmation_Loaded);
            // IsLocalUser starts as true, so a dialog closed without touching the radio buttons
            // leaves the local choice in place.
            GeneralDeclaration.IsLocalUser = true;
        }
        #endregion

        #region Loaded
        private void chRegistrationConfirmation_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs once the controls exist; with userName empty the title only gains a trailing
            // space.
            Title = Title + " " + userName;
        }
        #endregion

        #region Button Click Event

        private void btnProceed_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is read with .Value, so the radio must hold true or false, never null;
            // choosing cloud marks the user as already having a cloud account.
            if (rdCloudUser.IsChecked.Value)
            {
                GeneralDeclaration.IsLocalUser = false;
                GeneralDeclaration.IsAlreadyCloudUser = true;
            }
            else
            {
                GeneralDeclaration.IsLocalUser = true;
                GeneralDeclaration.IsAlreadyCloudUser = false;
            }
            // Setting DialogResult closes a window opened with ShowDialog and makes that call
            // return true to the caller.
            DialogResult = true;
        }

        /// <summary>
        /// Handles the Click event of the btnRegister control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btnRegister_Click(object sender, RoutedEventArgs e)
        {
            string blankFields = string.Empty;
            // Both fields are checked after trimming, so input of only spaces counts as blank; the
            // label of each blank field is added on its own line after the FieldsRequired text, so
            // two blank fields give that text plus two label lines.
            if (txtEmail.Text.Trim() == string.Empty || txtPassword.Password.Trim() == string.Empty)
            {
                if (string.IsNullOrEmpty(txtEmail.Text.Trim()))
                    blankFields += "\n" + tblEmail.Text;
                if (string.IsNullOrEmpty(txtPassword.Password.Trim()))
                    blankFields += "\n" + tblPassword.Text;

                App.ShowWarningMsg(Application.Current.Resources["FieldsRequired"] + blankFields);
            }
            else
            {
                string errmessage = string.Empty;
                if (!string.IsNullOrEmpty(txtEmail.Text.Trim()))
                {
                    // The pattern needs one or more letters, digits or . _ % + - before the @,
                    // then one or more dot-ended labels, and 1 to 15 letters at the end of the
                    // text; a failed match adds the EnterValidEmail text to errmessage.
                    bool checkemailvalid = System.Text.RegularExpressions.Regex.IsMatch(txtEmail.Text, @"[A-Z0-9a-z\._%+-]+@([A-Za-z0-9-]+\.)+[A-Za-z]{1,15}$");
                    if (!checkemailvalid)
                    {
                        errmessage += "\n" + Application.Current.Resources["EnterValidEmail"];
                    }
                }
                if (errmessage.ConvertToString() == string.Empty)
                {
                    //Method to check if the user is already in the system
                    bool isUserExists = new PatientService().IsUserAlreadyExists(txtEmail.Text);
                    // The cloud sign-in runs only when PatientService says the email is not known;
                    // otherwise EmailExists is shown and the dialog stays open.
                    if (!isUserExists)
                    {
                        objPatient = LoginWithExistingUser();
                        // A usable sign-in needs a non-null Patient with FirstName set and
                        // IsValidUser converting to true. A null result gets no further message
                        // here, because LoginWithExistingUser has already shown one.
                        if (objPatient != null && objPatient.FirstName != null && objPatient.IsValidUser.ConvertToBoolean())
                        {
                            // When the server flags too many failed password attempts, the dialog
                            // shows the message and stays open instead of closing.
                            if (objPatient.sendMaxFailedPasswordAttemptEmail == true)
                            {
                                App.ShowOkMsg(Application.Current.Resources["PasswordAttemptExceedsMessage"].ToString());
                            }
                            else
                            {
                                GeneralDeclaration.IsAlreadyCloudUser = true;
                                DialogResult = true;
                            }
                        }
                        else if (objPatient != null && !objPatient.IsValidUser.ConvertToBoolean())
                            App.ShowWarningMsg(Application.Current.Resources["WrongCloudPassword"].ToString());
                    }
                    else
                        App.ShowWarningMsg(Application.Current.Resources["EmailExists"].ToString());
                }
                else
                    App.ShowWarningMsg(errmessage);
            }
        }

        /// <summary>
        /// Handles the Click event of the btnCancel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // False tells the caller the choice was abandoned; the GeneralDeclaration flags keep
            // whatever the last radio click set.
            DialogResult = false;
        }

        #endregion

        #region Hyperlink Click Event
        private void hylRegister_Click(object sender, RoutedEventArgs e)
        {
            // Both flags false tells the caller that a new registration is wanted, rather than a
            // local profile or an existing cloud account.
            GeneralDeclaration.IsAlreadyCloudUser = false;
            GeneralDeclaration.IsLocalUser = false;
            DialogResult = true;
        }
        #endregion

        #region Button Checked Events ...
        private void rdLocalUser_Click(object sender, RoutedEventArgs e)
        {
            // IsLocalUser follows the cloud radio rather than the one clicked, so both handlers
            // keep it as the opposite of rdCloudUser's checked state.
            if (rdCloudUser.IsChecked.Value)
                GeneralDeclaration.IsLocalUser = false;
            else
                GeneralDeclaration.IsLocalUser = true;
            // Collapsing the cloud fields hides the sign-in controls and shows Proceed, since
            // rdLocalUser is now checked.
            SetVisiblityOfControls(Visibility.Collapsed, Visibility.Collapsed);
        }

        private void rdCloudUser_Click(object sender, RoutedEventArgs e)
        {
            if (rdCloudUser.IsChecked.Value)
                GeneralDeclaration.IsLocalUser = false;
            else
                GeneralDeclaration.IsLocalUser = true;

            SetVisiblityOfControls(Visibility.Collapsed, Visibility.Visible);
        }
        #endregion

        #region Supportive Methods ...

        public void SetVisiblityOfControls(Visibility existingUser, Visibility cloudUser)
        {
            // Only cloudUser is applied; it shows or hides the email, password, login, link and
            // new-registration controls together.
            spEmail.Visibility = cloudUser;
            spPassword.Visibility = cloudUser;
            txtEmail.Visibility = cloudUser;
            txtPassword.Visibility = cloudUser;
            btnLogin.Visibility = cloudUser;
            spLinks.Visibility = cloudUser;
            spNewRegistration.Visibility = cloudUser;
            // Proceed is visible only while the local radio is checked, so a cloud user has to
            // sign in or register instead.
            if (rdLocalUser.IsChecked.Value)
                this.btnProceed.Visibility = Visibility.Visible;
            else
                this.btnProceed.Visibility = Visibility.Collapsed;

        }

        /// <summary>
        /// Method to validate the user of existing User.
        /// </summary>
        /// <returns>Returns the response.</returns>
        public Patient LoginWithExistingUser()
        {
            // A request already marked failed in GeneralDeclaration is reported and cleared
            // without contacting the server. Otherwise, when version comparison is on, the release
            // sync version must match first; then the credentials are posted and the reply body is
            // read as a Patient. Every failure path shows a message and ends in the null at the
            // bottom.
            HelperClasses.HelperClass objhelper = new HelperClasses.HelperClass();

            if (!GeneralDeclaration.IsRequestFailed)
            {
                bool isReleaseSyncVersionMatches = true;
                // When version comparison is off, the request goes ahead as if the versions
                // matched.
                if (GeneralDeclaration.IsCompareSyncVersion)
                    isReleaseSyncVersionMatches = objhelper.CheckReleaseSyncVersion();
                if (isReleaseSyncVersionMatches)
                {
                    var client = objhelper.GetHttpClientObject();
                    System.Net.Http.HttpResponseMessage responseObject = null;

                    responseObject = null;
                    Login objUser = new Login();
                    objUser.userName = txtEmail.Text.Trim().ToString(); objUser.password = txtPassword.Password.ToString();
                    try
                    {
                        // The call blocks on .Result, so the window does not respond until the
                        // server answers; any exception from sending, reading or parsing lands in
                        // the catch below.
                        responseObject = client.PostAsJsonAsync("User/GetValidateUser", objUser).Result;
                        if (responseObject.IsSuccessStatusCode)
                        {
                            var responseString = responseObject.Content.ReadAsStringAsync().Result;
                            System.IO.StringReader sr = new System.IO.StringReader(responseString);
                            Newtonsoft.Json.JsonTextReader reader = new Newtonsoft.Json.JsonTextReader(sr);
                            Newtonsoft.Json.JsonSerializer serializer = new Newtonsoft.Json.JsonSerializer();
                            // The body is deserialized with Json.NET straight into a Patient,
                            // whose FirstName and IsValidUser the caller then inspects.
                            return serializer.Deserialize<Patient>(reader);
                        }
                        else
                        {
                            App.ShowOkMsg(Application.Current.Resources["ServerRequest_Msg_Failed"].ToString());
                        }
                    }
                    catch (Exception)
                    {
                        App.ShowOkMsg(Application.Current.Resources["ServerRequest_Msg_Failed"].ToString());
                    }
                }
                else
                {
                    // The flag is read again after the version check. When it is now set, the
                    // failure is shown as a server error and the flag is cleared for the next
                    // attempt; otherwise the versions differ.
                    if (!GeneralDeclaration.IsRequestFailed)
                    {
                        App.ShowOkMsg(Application.Current.Resources["Synchronization_Version_NotMatched"].ToString());
                    }
                    else
                    {
                        GeneralDeclaration.IsRequestFailed = false;
                        App.ShowOkMsg(Application.Current.Resources["ServerRequest_Msg_Failed"].ToString());
                    }
                }
            }
            else if (GeneralDeclaration.IsRequestFailed)
            {
                // Clearing the flag lets the next click try the server again instead of failing at
                // once.
                GeneralDeclaration.IsRequestFailed = false;
                App.ShowOkMsg(Application.Current.Resources["ServerRequest_Msg_Failed"].ToString());
            }
            return null;
        }
        #endregion
    }
}
