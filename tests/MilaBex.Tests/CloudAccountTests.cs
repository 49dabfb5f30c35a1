/*
 * Checks cloud accounts end to end: a sign-up through CreateCloudUser, a login, and Post calls to
 * the cloud's user routes, then a read of the local database through PatientService to see what
 * was stored. Another PC is made by pointing ConnectionClass.strConnectionString at a new .mdb
 * file in DatabaseFolder and calling StartApp before JoinExistingAccount, so these steps must run
 * in that order. xUnit builds a new instance for each test, so the constructor's StartCloud runs
 * before every test.
 */
using System.IO;
using MilaBex.Data;
using Newtonsoft.Json;

namespace MilaBex.Tests
{
    /// <summary>
    /// Cloud accounts against the cloud stand-in: signing up (chSignupToCloud, ucUser), joining an
    /// existing account on other PCs (chRegistrationConfirmation, ucUser.ProcessExistingCloudUser),
    /// the addresses of an account (ucEmailCommunication, chEmailPassword).
    /// </summary>
    public class CloudAccountTests : ClientDatabase
    {
        /// <summary>
        /// Used for the sign-up, each later login and the joins on other PCs in the tests that need
        /// one account.
        /// </summary>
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
            // GetValidateUser answers a valid login with the account's Patient, whose
            // FinalIdentifier is the cloud's side of the comparison below.
            Patient account = Post<Patient>("User/GetValidateUser", new Login { userName = Email, password = Password });
            // The local side: the access details stored for the signed-up patient must carry the
            // same identifier.
            Assert.Equal(account.FinalIdentifier, new PatientService().GetWEBAPIAccessDetailsByPatientID(patientId).FinalIdentifier);
        }

        [Fact]
        public void AnExistingAccountIsJoinedOnOtherPcsEachWithADeviceIdOfItsOwn()
        {
            CreateCloudUser(Email, Password);
            string token = LogIn();
            // A reading is added and uploaded with the login's token before any other PC joins, so
            // the account already has data in the cloud.
            AddBloodPressure(DateTime.Today.AddHours(8), 128, 84);
            Upload(token);
            // The account's identifier as the first PC holds it, which every joined profile must
            // match.
            Guid account = new PatientService().Selectfinalidentifierforcurrentuser(GeneralDeclaration.currentSelectedPatientId);

            var deviceIds = new List<string>();
            foreach (string pc in new[] { "PC2", "PC3" })
            {
                // Another PC: a database of its own after App.OnStartup.
                ConnectionClass.strConnectionString = ConnectionStringFor(Path.Combine(DatabaseFolder, pc + ".mdb"));
                // StartApp comes after the connection string changes, so the start-up runs against
                // the new file.
                StartApp();
                Patient joined = JoinExistingAccount(Email, Password);
                // Name and identifier are compared as one array, so a failure shows both together.
                Assert.Equal(new object[] { "Anna", account }, new object[] { joined.FirstName, joined.FinalIdentifier });
                // Not the "******" of a profile made on this PC: six characters of its own.
                Assert.Matches("^[^*]{6}$", joined.DeviceId);
                deviceIds.Add(joined.DeviceId);
            }
            // Two PCs joining the same account must not end up with the same device id.
            Assert.NotEqual(deviceIds[0], deviceIds[1]);
        }

        [Fact]
        public void TwoAccountsJoinedOnOnePcKeepTheirOwnSourcesAndAddresses()
        {
            var names = new[] { "Lena", "Jonas" };
            var sources = new List<string>();
            foreach (string name in names)
            {
                int patientId = CreateCloudUser(name.ToLower() + ".weber@example.net", Password, name);
                // The Source is read right after sign-up, before any login or upload, so the
                // checks below compare against the sign-up's own value.
                sources.Add(new PatientService().SelectPatientByID(patientId).Source);
                // The first valid login stores the account's identifier and keeps the Source of the sign-up.
                Upload(LogIn());
                Assert.False(string.IsNullOrEmpty(sources.Last()));
                Assert.Equal(sources.Last(), new PatientService().SelectPatientByID(patientId).Source);
            }

            // Both accounts so far live in the first database, and PC2.mdb is a second PC that
            // joins them in turn.
            ConnectionClass.strConnectionString = ConnectionStringFor(Path.Combine(DatabaseFolder, "PC2.mdb"));
            StartApp();
            List<int> joined = names.Select(name => JoinExistingAccount(name.ToLower() + ".weber@example.net", Password).PatientID).ToList();
            for (int i = 0; i < names.Length; i++)
            {
                Patient patient = new PatientService().SelectPatientByID(joined[i]);
                // Each joined profile must keep the Source of its own sign-up and hold exactly one
                // address, its own; Single fails if the join left a second one.
                Assert.Equal(new object[] { sources[i], names[i].ToLower() + ".weber@example.net" }, new object[] { patient.Source, patient.AssociatedEmails.Single().Email });
            }
        }

        [Fact]
        public void TheLoginAddressFollowsThePrimaryAddress()
        {
            const string other = "anna.berg@example.org";
            int patientId = CreateCloudUser(Email, Password);
            // Adds a second address to the account; the answer is not kept, only the cloud's state
            // changes.
            Post<Patient>("user/addNewAssociatedEmail/", new AssociatedEmails { Email = other }, LogIn());
            // chEmailPassword: "make primary" for the new address, then "remove" for the first.
            foreach (var change in new[] { Tuple.Create("user/updatePrimaryEmail/", other), Tuple.Create("user/removeAssociatedEmail/", Email) })
            {
                // Each step logs in again and takes the account's updated address list from the
                // answer.
                Patient answer = Post<Patient>(change.Item1, new ValidateUser { Email = change.Item2, Password = Password }, LogIn());
                // The local profile takes that list as JSON after each step, so the local copy
                // follows the cloud through both changes.
                new PatientService().UpdatePatientAssociatedEmail(JsonConvert.SerializeObject(answer.AssociatedEmails), patientId);
            }
            // With the new address made primary and the old one removed, the stored login name is
            // the new address.
            Assert.Equal(other, new PatientService().GetWEBAPIAccessDetailsByPatientID(patientId).Username);
        }
    }
}
