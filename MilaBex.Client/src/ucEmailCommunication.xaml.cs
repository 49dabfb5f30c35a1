/*
 * Shows and edits the list of email addresses tied to the current patient. The list comes from the
 * local patient store and is refreshed after each change. The control adds an address through the
 * web API and saves the returned list locally. It makes an address primary or removes one through
 * a password dialog, and it asks the server to resend a confirmation link. State is shared through
 * GeneralDeclaration.currentPatientDetails, which is reloaded from PatientService after each
 * change. GenerateToken must run before the login fields are read to build the authorised HTTP
 * client.
 */
using System;
using MilaBex.Core;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using MilaBex.Service;
using MilaBex.Core.Entity;
using System.Net.Http;
using System.Net.Http.Headers;
using static MilaBex.Core.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using MilaBex.Client.HelperClasses;
using System.Text.RegularExpressions;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucEmailCommunication.xaml
    /// </summary>
    public partial class ucEmailCommunication : UserControl
    {
        #region Variables
        /// <summary>
        /// Login platform, final identifier and access token joined with '#', built after
        /// GenerateToken and passed to GetHttpClientObject for the authorised add request.
        /// </summary>
        private String Token;
        List<AssociatedEmails> someData = new List<AssociatedEmails> { };
        private PatientService patientService;
        /// <summary>
        /// Filled by GenerateToken from LogINToAPI and read straight afterwards to build Token.
        /// </summary>
        ClientCallDetails objClientCallDownload;

        #endregion

        #region Constructor
        /// <summary>
        /// Loading waits for the Loaded event so the list controls exist and the current patient
        /// has been set before it is read.
        /// </summary>
        public ucEmailCommunication()
        {
            InitializeComponent();
            patientService = new PatientService();
            this.Loaded += new RoutedEventHandler(ucEmailCommunication_Loaded);
        }



        /// <summary>
        /// Re-reads the current patient from the local store by ID so the list shows saved data
        /// rather than a cached copy. It needs currentPatientDetails to be non-null, because its
        /// PatientID is read first. It also clears the input box, so a successful add leaves the
        /// field empty.
        /// </summary>
        private void LoadData()
        {
            GeneralDeclaration.currentPatientDetails = patientService.SelectPatientByID(GeneralDeclaration.currentPatientDetails.PatientID);
            // Only entries not flagged IsDeleted are shown; ToList takes a snapshot, so later
            // changes to the patient object do not reach the list until LoadData runs again.
            LstAddedEmailId.ItemsSource = GeneralDeclaration.currentPatientDetails.AssociatedEmails.Where(t => t.IsDeleted == false).Select(t => t).ToList();
            txtNewEmail.Text = string.Empty;
            // Read from Items after ItemsSource is set, so three non-deleted addresses give "3
            // email addresses".
            lblEmailCount.Text = LstAddedEmailId.Items.Count + " email addresses";
            LstAddedEmailId.Visibility = Visibility.Visible;
            lblNoEmail.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// A null patient, a null list or an empty list shows the no-email label. If the list holds
        /// only deleted entries, its Count is still above zero, so LoadData runs and shows "0 email
        /// addresses".
        /// </summary>
        void ucEmailCommunication_Loaded(object sender, RoutedEventArgs e)
        {
            if (GeneralDeclaration.currentPatientDetails == null || GeneralDeclaration.currentPatientDetails.AssociatedEmails == null || GeneralDeclaration.currentPatientDetails.AssociatedEmails.Count <= 0)
            {
                LstAddedEmailId.Visibility = Visibility.Collapsed;
                lblNoEmail.Visibility = this.Visibility;
            }
            else
            {
                this.LoadData();
            }
        }

        /// <summary>
        /// Adds the typed address. It checks the connection, logs in, builds the authorised client,
        /// checks the format, posts, and on success saves the returned emails and reloads. Blank or
        /// whitespace input sends nothing and shows no message. The login runs before the input is
        /// checked.
        /// </summary>
        private void btnVarification_Click(object sender, RoutedEventArgs e)
        {
            if (new HelperClass().IsConnectedToInternet())
            {
                try
                {
                    GenerateToken();
                    Token = objClientCallDownload.LoginPlatform.ToString() + "#" + objClientCallDownload.FinalIdentifier.ToString() + "#" + objClientCallDownload.CurrentAccessToken.ToString();

                    HelperClass objHelper = new HelperClass();
                    HttpClient client = objHelper.GetHttpClientObject(true, Token);

                    AssociatedEmails objAssociatedEmail = new AssociatedEmails();

                    Patient objSyncPatient = null;

                    if (!string.IsNullOrEmpty(txtNewEmail.Text.Trim()))
                    {
                        if (!System.Text.RegularExpressions.Regex.IsMatch(txtNewEmail.Text, @"^[a-zA-Z][\w\.-]*[a-zA-Z0-9]@[a-zA-Z0-9][\w\.-]*[a-zA-Z0-9]*\.[a-zA-Z][a-zA-Z\.]*[a-zA-Z]$"))
                        {
                            App.ShowWarningMsg(Application.Current.Resources["EnterValidEmail"].ToString());
                            return;
                        }

                        objAssociatedEmail.Email = txtNewEmail.Text;
                        // Result blocks the UI thread until the server answers; a network failure
                        // surfaces as an exception handled by the catch below.
                        var apiResponse = client.PostAsJsonAsync("user/addNewAssociatedEmail/", objAssociatedEmail).Result;
                        if (apiResponse.IsSuccessStatusCode)
                        {
                            string responseData = apiResponse.Content.ReadAsStringAsync().Result;
                            StringReader stringReader = new StringReader(responseData);
                            JsonTextReader reader = new JsonTextReader(stringReader);

                            JsonSerializer serializer = new JsonSerializer();
                            objSyncPatient = serializer.Deserialize<Patient>(reader);

                            // The server returns the whole patient, but only its AssociatedEmails
                            // list is serialised to JSON and written locally under the current
                            // patient's ID; LoadData then reads that saved copy back.
                            patientService.UpdatePatientAssociatedEmail(JsonConvert.SerializeObject(objSyncPatient.AssociatedEmails), GeneralDeclaration.currentPatientDetails.PatientID);

                            LoadData();

                        }
                        else
                        {
                            // A failed status is parsed as an APIRes body. Codes 4006 and 4002 map
                            // to their resource messages; any other code shows nothing to the
                            // user.
                            APIRes objAPIRes = null;

                            string responseData = apiResponse.Content.ReadAsStringAsync().Result;
                            StringReader stringReader = new StringReader(responseData);
                            JsonTextReader reader = new JsonTextReader(stringReader);
                            JsonSerializer serializer = new JsonSerializer();
                            objAPIRes = serializer.Deserialize<APIRes>(reader);

                            if (objAPIRes.code == 4006)
                            {
                                App.ShowWarningMsg(Application.Current.Resources["CreateCloudExistingUser"].ToString());
                            }
                            else if (objAPIRes.code == 4002)
                            {
                                App.ShowWarningMsg(Application.Current.Resources["DataSaveError"].ToString());
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are logged to the application error file and reported to the
                    // user, for example when the add request or parsing fails.
                    HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                    App.ShowErrorMsg(Application.Current.Resources["ServerRequest_Msg_Failed"].ToString(), "");
                }
            }
            else
            {
                App.ShowErrorMsg(Application.Current.Resources["UserSynchronizationInternet"].ToString(), "");
            }
        }
        /// <summary>
        /// Logs in with Guid.Empty and keeps the returned call details. A locked or cancelled-sync
        /// status, matched without regard to case, shows a message but still leaves the details in
        /// place for the caller to read.
        /// </summary>
        private void GenerateToken()
        {
            Token = string.Empty;
            HelperClass objHelperClass = new HelperClass();
            objClientCallDownload = objHelperClass.LogINToAPI(Guid.Empty);
            if (objClientCallDownload != null)
            {
                if (objClientCallDownload.userStatus.Equals(UserStatus.Locked.ToString(), StringComparison.CurrentCultureIgnoreCase))
                {
                    App.ShowOkMsg(Application.Current.Resources["PasswordAttemptExceedsMessage"].ToString());
                }
                else if (objClientCallDownload.userStatus.Equals(UserStatus.CanceledDataSyncWithEmail.ToString(), StringComparison.CurrentCultureIgnoreCase))
                {
                    App.ShowOkMsg(Application.Current.Resources["ServerRequest_Msg_Failed"].ToString());
                }

            }
        }

        /// <summary>
        /// Raised by the password dialog after a change. The patient is read here and read again
        /// inside LoadData, so the list reflects what the dialog saved.
        /// </summary>
        private void emailPassword_OnUpdate(object sender, RoutedEventArgs e)
        {
            PatientService patientSer = new PatientService();
            GeneralDeclaration.currentPatientDetails = patientSer.SelectPatientByID(GeneralDeclaration.currentPatientDetails.PatientID);
            LoadData();
        }

        /// <summary>
        /// Asks the server, without a token, whether an address is verified. It returns true only
        /// for a success status whose body has IsEmailVerified set; an error status, an exception
        /// (logged) or no connection (with a message) all give false.
        /// </summary>
        private bool IsEmailVarified(string email)
        {
            if (new HelperClass().IsConnectedToInternet())
            {
                try
                {
                    HelperClass objHelper = new HelperClass();
                    HttpClient client = objHelper.GetHttpClientObject(false, "");

                    ValidateUser pUser = new ValidateUser();
                    pUser.Email = email;
                    var apiResponse = client.PostAsJsonAsync("user/IsEmailVerified", pUser).Result;
                    if (apiResponse.IsSuccessStatusCode)
                    {
                        string responseData = apiResponse.Content.ReadAsStringAsync().Result;
                        StringReader stringReader = new StringReader(responseData);
                        JsonTextReader reader = new JsonTextReader(stringReader);

                        ValidateUser objValidateUser = new ValidateUser();
                        JsonSerializer serializer = new JsonSerializer();
                        objValidateUser = serializer.Deserialize<ValidateUser>(reader);

                        if (objValidateUser.IsEmailVerified)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                    return false;
                }
            }
            else
            {
                App.ShowErrorMsg(Application.Current.Resources["UserSynchronizationInternet"].ToString(), "");
                return false;
            }
        }

        #endregion

        #region EventMethods
        /// <summary>
        /// The hyperlink's DataContext is the row's AssociatedEmails item. If the local flag says
        /// the address is unverified, the server is asked before going further, so a verification
        /// done elsewhere is still accepted.
        /// </summary>
        private void lnkMakePrimary_Click(object sender, RoutedEventArgs e)
        {
            AssociatedEmails email = ((Hyperlink)sender).DataContext as AssociatedEmails;

            if (email != null)
            {
                if (email.IsEmailVerified == false)
                {
                    if (IsEmailVarified(email.Email) == false)
                    {
                        // When offline, IsEmailVarified has already shown the connection message,
                        // so the user sees that and then this warning.
                        App.ShowWarningMsg(Application.Current.Resources["EmailNotVarified_Msg"].ToString());
                        return;
                    }

                }
                // The dialog gets the message, the address and the endpoint to call. OnUpdate is
                // subscribed before ShowDialog so that a change made inside the modal dialog
                // reloads the list.
                chEmailPassword mypass = new chEmailPassword();
                mypass.OnUpdate += new RoutedEventHandler(emailPassword_OnUpdate);
                mypass.message = Application.Current.Resources["PrimaryEmail_Msg"].ToString();
                mypass.userDetail = new ValidateUser();
                mypass.userDetail.Email = email.Email;
                mypass.apiURL = "user/updatePrimaryEmail/";
                mypass.ShowDialog();
            }
        }

        /// <summary>
        /// Uses the same password dialog as make-primary but skips the verification check, so an
        /// unverified address can be removed.
        /// </summary>
        private void lnkRemove_Click(object sender, RoutedEventArgs e)
        {
            AssociatedEmails email = ((Hyperlink)sender).DataContext as AssociatedEmails;
            if (email != null)
            {

                chEmailPassword mypass = new chEmailPassword();
                mypass.OnUpdate += new RoutedEventHandler(emailPassword_OnUpdate);
                mypass.message = Application.Current.Resources["RemoveEmail_Msg"].ToString();
                mypass.userDetail = new ValidateUser();
                mypass.userDetail.Email = email.Email;
                mypass.apiURL = "user/removeAssociatedEmail/";
                mypass.ShowDialog();
            }
        }

        /// <summary>
        /// Posts the row's address to the resend endpoint with an unauthenticated client. If the
        /// DataContext is not an AssociatedEmails item, the request is still sent with no email
        /// set. The response is parsed, but nothing on screen changes, and exceptions are only
        /// logged.
        /// </summary>
        private void lnkResendEmail_Click(object sender, RoutedEventArgs e)
        {
            AssociatedEmails email = ((Hyperlink)sender).DataContext as AssociatedEmails;

            // Resend confirmation mail.
            if (new HelperClass().IsConnectedToInternet())
            {
                try
                {
                    HelperClass objHelper = new HelperClass();
                    HttpClient client = objHelper.GetHttpClientObject(false, "");

                    ValidateUser pUser = new ValidateUser();
                    if (email != null)
                    {
                        pUser.Email = email.Email;
                    }
                    var apiResponse = client.PostAsJsonAsync("user/resendUserConfirmationLink", pUser).Result;
                    if (apiResponse.IsSuccessStatusCode)
                    {
                        string responseData = apiResponse.Content.ReadAsStringAsync().Result;
                        StringReader stringReader = new StringReader(responseData);
                        JsonTextReader reader = new JsonTextReader(stringReader);

                        ValidateUser objValidateUser = new ValidateUser();
                        JsonSerializer serializer = new JsonSerializer();
                        objValidateUser = serializer.Deserialize<ValidateUser>(reader);
                        if (objValidateUser.IsEmailVerified)
                        {

                        }
                        else
                        {

                        }
                    }
                    else
                    {

                    }
                }
                catch (Exception ex)
                {
                    HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                }
            }
            else
            {
                App.ShowErrorMsg(Application.Current.Resources["UserSynchronizationInternet"].ToString(), "");
            }
        }


        #endregion
    }
}
