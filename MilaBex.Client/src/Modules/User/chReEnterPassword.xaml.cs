/*
 * Asks for the current patient's password again and checks it with the server's
 * User/GetValidateUser endpoint, sending the patient's email as the user name. The result is
 * stored in GeneralDeclaration.isReEnterPasswordValid and not in DialogResult. That flag is reset
 * to false at the start of every check and set to true only on a valid, unlocked reply. Both
 * success and Cancel close with DialogResult false, so callers must read the flag. When
 * GeneralDeclaration.IsResponseContainEncryptPwd is set, the encrypted password from the reply is
 * also saved locally through PatientService.
 */
namespace MilaBex.Client.Modules.User {
    using System;
    using System.Net.Http;
    using Newtonsoft.Json;
    using System.IO;
    using MilaBex.Core.Entity;
    using MilaBex.Core;
    using MilaBex.Service;
    using MilaBex.Client.HelperClasses;
    
    public partial class chReEnterPassword {

        public chReEnterPassword() {
            Owner = App.Current.MainWindow;
            InitializeComponent();
            this.Loaded += new System.Windows.RoutedEventHandler(chReEnterPassword_Loaded);
        }

        void chReEnterPassword_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // The prompt depends on whether a cloud password is already stored for the patient.
            if (string.IsNullOrEmpty(GeneralDeclaration.currentPatientDetails.CloudPassword))
            {
                txtPasswordEnterInfo.Text = System.Windows.Application.Current.Resources["User_ReEnter_EmptyPassword"].ToString();
            }
            else
            {
                txtPasswordEnterInfo.Text = System.Windows.Application.Current.Resources["User_ReEnterPasswordMessage"].ToString();
            }

            txtPassword.Focus();
        }

        private void btnOk_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // A password of only whitespace is rejected here, but a non-empty password is sent
            // untrimmed.
            if (txtPassword.Password.Trim() == string.Empty)
            {
                App.ShowOkMsg(System.Windows.Application.Current.Resources["User_ReEnter_EmptyPassword"].ToString());
            }
            else
            {
                ValidateUser(txtPassword.Password);
            }
        }

        private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void ValidateUser(string password)
        {
            try
            {
                // Clearing the flag first means every early exit, error or exception leaves the
                // user counted as not validated.
                GeneralDeclaration.isReEnterPasswordValid = false;
                HttpClient httpClient = new HelperClass().GetHttpClientObject(false, "");
                HttpResponseMessage responsemessage = null;
                string email = GeneralDeclaration.currentPatientDetails.Email.ToString();
                responsemessage = null;

                Login objLogin = new Login();
                objLogin.userName = email;
                objLogin.password = password;
                // Result blocks the UI thread until the server answers.
                responsemessage = httpClient.PostAsJsonAsync("User/GetValidateUser", objLogin).Result;
                if (responsemessage.IsSuccessStatusCode)
                {
                    string result = responsemessage.Content.ReadAsStringAsync().Result;
                    var reader = new StringReader(result);
                    var jsonReader = new JsonTextReader(reader);
                    var serializer = new JsonSerializer();
                    Patient objpatient = serializer.Deserialize<Patient>(jsonReader);
                    // A reply counts as a match only if it deserializes to a Patient with a
                    // FirstName. Any other body is treated as a wrong password.
                    if (objpatient != null && objpatient.FirstName != null)
                    {
                        // The locked-out case clears the input and keeps the dialog open, and the
                        // flag stays false.
                        if (objpatient != null && objpatient.sendMaxFailedPasswordAttemptEmail == true)
                        {
                            App.ShowOkMsg(System.Windows.Application.Current.Resources["PasswordAttemptExceedsMessage"].ToString());
                            txtPassword.Password = "";
                        }
                        else
                        {
                            if (GeneralDeclaration.IsResponseContainEncryptPwd)
                                UpdatePatientEncryptedPassword(objpatient.EncryptedPassword.ToString());

                            // The flag is set even if saving the encrypted password failed,
                            // because UpdatePatientEncryptedPassword logs and swallows its own
                            // errors.
                            GeneralDeclaration.isReEnterPasswordValid = true;
                            // Setting DialogResult closes the dialog; success is carried by the
                            // flag set just above.
                            DialogResult = false;
                        }
                    }
                    else
                    {
                        txtPassword.Password = "";
                        App.ShowOkMsg(System.Windows.Application.Current.Resources["User_ReEnter_WrongPassword"].ToString());
                    }
                }
                else
                {
                    // On a non-success HTTP status the typed password is kept and the dialog stays
                    // open for a retry.
                    App.ShowOkMsg(System.Windows.Application.Current.Resources["ServerRequest_Msg_Failed"].ToString());
                }

            }
            catch (Exception ex)
            {
                // Exceptions are only logged and no message is shown, so the dialog stays open
                // with no feedback.
                GeneralDeclaration.isReEnterPasswordValid = false;
                HelperMethods.ErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
            }
        }

        private void UpdatePatientEncryptedPassword(string encryptedPassword)
        {
            try
            {
                var objPatientService = new PatientService();
                // The row updated is chosen by currentSelectedPatientId, while the email that was
                // checked came from currentPatientDetails.
                objPatientService.UpdatePatientCloudPassword(encryptedPassword, GeneralDeclaration.currentSelectedPatientId);
            }
            catch (Exception ex)
            {                
                HelperMethods.ErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
            }
        }
    }
}
