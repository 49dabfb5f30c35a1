/*
 * Asks for a cloud password to confirm a request that the caller prepares. Before showing the
 * dialog, the caller sets message, which is displayed on load, along with apiURL and userDetail.
 * On confirm, the code logs in to the API to get a token and posts userDetail with the typed
 * password. On success, the returned patient's associated emails are stored in the local database;
 * on failure, known API error codes are turned into warnings. In every case OnUpdate is then
 * raised and the window closes.
 */
namespace MilaBex.Client {
    using System;
    using System.Net.Http;
    using System.Windows;
    using System.ComponentModel;
    using MilaBex.Core;
    using System.IO;
    using Newtonsoft.Json;
   using MilaBex.Core.Entity;
   using MilaBex.Client.HelperClasses;
   using MilaBex.Service;
    using static MilaBex.Core.Enums;
    
    public partial class chEmailPassword : Window {
        public event RoutedEventHandler OnUpdate;
        /// <summary>
        /// The token is rebuilt on every call from the login result, as platform, identifier and
        /// access token joined by "#".
        /// </summary>
        string Token = string.Empty;
        public string apiURL = string.Empty;        
        public ValidateUser userDetail;
        public string message;
        /// <summary>
        /// GenerateToken writes this field and MakeAPICall reads it immediately afterwards, so the
        /// two calls must stay in that order.
        /// </summary>
        private ClientCallDetails objClientCallDownload;                     
        
        public chEmailPassword() {
            Owner = Application.Current.MainWindow;
            this.Activate();
            InitializeComponent();
            this.Loaded+=new RoutedEventHandler(chEmailPassword_Loaded);
            this.Closing += new CancelEventHandler(chEmailPassword_Closing);
        }

         private void chEmailPassword_Loaded(object sender, RoutedEventArgs e)
        {
            // message is read only once, on Loaded, so it must be assigned before the window is
            // shown.
            lblMessage.Text = message;
        }

        private void chEmailPassword_Closing(object sender, CancelEventArgs e)
        {        

        }


        /// <summary>
        /// Stores the login result in objClientCallDownload instead of returning a token. It shows
        /// a message for a Locked or SELFREGISTERED status, yet MakeAPICall still goes on to build
        /// the token afterwards.
        /// </summary>
        private void GenerateToken()
        {

            Token = string.Empty;
            HelperClass objHelperClass = new HelperClass();

            objClientCallDownload = objHelperClass.LogINToAPI();
            //is object is not null means token is eiher succussfully generated or ceased
            if (objClientCallDownload != null)
            {
                //Check the reason behind particular token generated is ceased
                if (objClientCallDownload.userStatus.Equals(UserStatus.Locked.ToString(), StringComparison.CurrentCultureIgnoreCase))
                {
                    App.ShowOkMsg(Application.Current.Resources["PasswordAttemptExceedsMessage"].ToString());                   
                }
                else if (objClientCallDownload.userStatus.Equals(UserStatus.SELFREGISTERED.ToString(), StringComparison.CurrentCultureIgnoreCase))
                {
                    App.ShowOkMsg(Application.Current.Resources["ServerRequest_Msg_Failed"].ToString());                    
                }               
            }
        }


        private void BtnConfirmPassword_Click(object sender, RoutedEventArgs e)
        {
            MakeAPICall();         
            // OnUpdate is raised with a null sender and null arguments whatever the outcome,
            // including when there is no connection. Handlers must refresh their own state rather
            // than rely on the arguments.
            OnUpdate(null, null);
            this.Close();          

        }

        private void MakeAPICall()
        {
            // With no connection, no request is made and only an error message is shown.
            if (new HelperClass().IsConnectedToInternet())
            {
                try
                {
                    //Generate Tokens
                    GenerateToken();
                    Token = objClientCallDownload.LoginPlatform.ToString() + "#" + objClientCallDownload.FinalIdentifier.ToString() + "#" + objClientCallDownload.CurrentAccessToken.ToString();

                    //Make API call
                    HttpClient httpClient = new HelperClass().GetHttpClientObject(true, Token);

                    Patient objpatient = null;

                    //Setting user password
                    userDetail.Password = txtPassword.Password;
                    // userDetail belongs to the caller and keeps the typed password after this
                    // call.
                    HttpResponseMessage responsemessage = httpClient.PostAsJsonAsync(apiURL, userDetail).Result;
                    if (responsemessage.IsSuccessStatusCode)
                    {
                        string result = responsemessage.Content.ReadAsStringAsync().Result;
                        var reader = new StringReader(result);
                        var jsonReader = new JsonTextReader(reader);
                        var serializer = new JsonSerializer();
                        objpatient = serializer.Deserialize<Patient>(jsonReader);

                        //Database update
                        var objPatientService = new PatientService();
                        // The associated emails are serialized back to a JSON string and stored
                        // against currentPatientDetails.PatientID.
                        objPatientService.UpdatePatientAssociatedEmail(Newtonsoft.Json.JsonConvert.SerializeObject(objpatient.AssociatedEmails), GeneralDeclaration.currentPatientDetails.PatientID);
                        App.ShowWarningMsg(Application.Current.Resources["CreateCloudExistingUser"].ToString());                       
                       
                    }
                    else
                    {
                        APIRes apiResponse = null;
                        string result = responsemessage.Content.ReadAsStringAsync().Result;
                        var reader = new StringReader(result);
                        var jsonReader = new JsonTextReader(reader);
                        var serializer = new JsonSerializer();
                        // The error body is parsed as APIRes. Code 4006 shows the same warning as
                        // success, code 5000 reports a wrong password, and any other code shows
                        // nothing.
                        apiResponse = serializer.Deserialize<APIRes>(jsonReader);
                        
                        // Apply condition for error message
                        if (apiResponse.code == 4006)
                        {
                            
                            App.ShowWarningMsg(Application.Current.Resources["CreateCloudExistingUser"].ToString());
                        }
                        else if(apiResponse.code == 5000)
                        {
                            App.ShowWarningMsg(Application.Current.Resources["WrongCloudPassword"].ToString());
                        }
                        
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, including a null response body or a null token object, is
                    // logged and reported to the user.
                    HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                    // A connection is present here, so every failure gets the generic
                    // server-request message.
                    App.ShowErrorMsg(Application.Current.Resources["ServerRequest_Msg_Failed"].ToString(), "");
                }
            }
            else
            {
                App.ShowErrorMsg(Application.Current.Resources["UserSynchronizationInternet"].ToString(), "");
            }
        }
    }
}
