/*
 * Checks with a web API whether a patient's email is verified and reports the outcome to the
 * caller through onCompleted when the window closes. The caller sets userDetail and messageText
 * before showing the dialog. Loaded creates the event arguments and shows the message. The confirm
 * button posts the email and fills the arguments from the reply. A verified reply also saves the
 * returned associated emails to the local patient record. Closing raises onCompleted on every exit
 * path, including Cancel.
 */
using MilaBex.Client.HelperClasses;
using MilaBex.Core;
using MilaBex.Core.Entity;
using MilaBex.Service;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net.Http;
using System.Windows;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for chConfirmEmail.xaml
    /// </summary>
    public partial class chConfirmEmail : Window
    {
        /// <summary>
        /// Invoked from Closing with a null sender and without a null check, so a handler must be
        /// attached before the window closes.
        /// </summary>
        public event RoutedEventHandler onCompleted;
        /// <summary>
        /// Must be set before confirming, because its Email is sent to the API and its PatientID
        /// keys the local update.
        /// </summary>
        public Patient userDetail;
        /// <summary>
        /// Created in Loaded and filled only by a successful confirm, so on Cancel or an error its
        /// Email and IsEmailVarified keep their defaults.
        /// </summary>
        private ChangePageEventArgs eventArgs = null;
        
        /// <summary>
        /// Read once in Loaded, so it has to be assigned before the window is shown.
        /// </summary>
        public string messageText = null;

        public chConfirmEmail()
        {
            Owner = Application.Current.MainWindow;
            InitializeComponent();
            Loaded += chConfirmEmail_Loaded;
            this.Title = GeneralDeclaration.applicationTitle;

            Closing += chConfirmEmail_Closing;
        }

        void chConfirmEmail_Loaded(object sender, RoutedEventArgs e)
        {
            eventArgs = new ChangePageEventArgs();

            lblMessage.Text = messageText;
        }

        void chConfirmEmail_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            onCompleted(null, eventArgs);
        }
        private void BtnConfirmEmail_Click(object sender, RoutedEventArgs e)
        {
            // When the check reports no connection, no request is sent, an error is shown and the
            // dialog stays open.
            bool isConnected = new HelperClass().IsConnectedToInternet();

            if (isConnected)
            {
                try
                {
                    HelperClass helperObj = new HelperClass();
                    HttpClient client = helperObj.GetHttpClientObject(false, "");
                    ValidateUser user = new ValidateUser();
                    user.Email = userDetail.Email;
                    // .Result blocks the UI thread until the POST completes; any exception thrown
                    // on the way is caught below and only logged.
                    var response = client.PostAsJsonAsync("user/IsEmailVerified", user).Result;
                    if (response.IsSuccessStatusCode)
                    {
                        String responseValue = response.Content.ReadAsStringAsync().Result;
                        StringReader sr = new StringReader(responseValue);
                        JsonTextReader jsonReader = new JsonTextReader(sr);
                        ValidateUser obj = new ValidateUser();
                        JsonSerializer serializer = new JsonSerializer();
                        obj = serializer.Deserialize<ValidateUser>(jsonReader);
                        // Only a verified reply updates the local patient record, storing the
                        // associated emails as a JSON string; both branches then pass Email and
                        // the flag to the caller and close.
                        if (obj.IsEmailVerified)
                        {
                            PatientService ps = new PatientService();

                            ps.UpdatePatientAssociatedEmail(JsonConvert.SerializeObject(obj.AssociatedEmails), userDetail.PatientID);

                            eventArgs.Email = obj.Email;
                            eventArgs.IsEmailVarified = obj.IsEmailVerified;
                            Close();
                        }
                        else
                        {
                            eventArgs.Email = obj.Email;
                            eventArgs.IsEmailVarified = obj.IsEmailVerified;
                            Close();
                        }
                    }
                    else
                    {
                        // A non-success body is read as APIRes. Codes 4011 and 5000 get specific
                        // warnings, and any other code closes the dialog without a message.
                        APIRes apiResponse = null;
                        String responseValue = response.Content.ReadAsStringAsync().Result;
                        StringReader sr = new StringReader(responseValue);
                        JsonTextReader jsonReader = new JsonTextReader(sr);
                        JsonSerializer serializer = new JsonSerializer();
                        apiResponse = serializer.Deserialize<APIRes>(jsonReader);

                        if (apiResponse.code == 4011)
                        {
                            App.ShowWarningMsg("This email does not exist in the system");
                        }
                        else if (apiResponse.code == 5000)
                        {
                            App.ShowWarningMsg(Application.Current.Resources["WrongCloudPassword"].ToString());
                        }
                        this.Close();
                    }
                }
                catch (Exception ex)
                {
                    // After logging, the dialog remains open so the user can retry or cancel.
                    HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                }
            }
            else
            {
                App.ShowErrorMsg(Application.Current.Resources["UserSynchronizationInternet"].ToString(), "");
            }
        }
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

    }
}
