using System.IO;
using System.Text.RegularExpressions;

namespace MilaBex.Tests
{
    /// <summary>
    /// Cloud accounts against the cloud stand-in: signing up (chSignupToCloud, ucUser), the
    /// addresses of an account (ucEmailCommunication).
    /// </summary>
    public class CloudAccountTests : ClientDatabase
    {
        private const string Email = "anna@example.org", Password = "Secret123";

        public CloudAccountTests()
        {
            StartCloud();
        }

        [Fact]
        public void ASignedUpProfileKeepsItsAccountsIdentifier()
        {
            int patientId = CreateCloudUser(Email, Password);
            LogIn();
            Patient account = Post<Patient>("User/GetValidateUser", new Login { userName = Email, password = Password });
            Assert.Equal(account.FinalIdentifier, new PatientService().GetWEBAPIAccessDetailsByPatientID(patientId).FinalIdentifier);
        }

        [Fact]
        public void AnAddressIsConfirmedOnlyByOpeningTheLinkOfItsMail()
        {
            // No mail can be sent: the stand-in writes it to its console.
            var mail = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(mail);
            try
            {
                CreateCloudUser(Email, Password);
                LogIn();
            }
            finally
            {
                Console.SetOut(console);
            }
            // ucEmailCommunication.IsEmailVarified, before and after the link is opened.
            Func<bool> confirmed = () => Post<ValidateUser>("user/IsEmailVerified", new ValidateUser { Email = Email }).IsEmailVerified;
            Assert.False(confirmed());
            Assert.True(Cloud().GetAsync(Regex.Match(mail.ToString(), @"http://\S+").Value).Result.IsSuccessStatusCode);
            Assert.True(confirmed());
        }
    }
}
