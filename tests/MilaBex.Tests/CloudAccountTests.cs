namespace MilaBex.Tests
{
    /// <summary>
    /// Cloud accounts against the cloud stand-in: signing up (chSignupToCloud, ucUser).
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
    }
}
