// Stand-in for the central cloud Web API: the routes the client calls, answered from users,
// tokens and synchronized records kept in memory. No mail can be sent: the confirmation link a
// mail would carry is written to the console. The listener (Program.cs) takes requests on the
// loopback address only.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace CloudApi
{
    public class CloudService
    {
        /// <summary>
        /// One cloud account: its final identifier, the password hash (handed out as
        /// EncryptedPassword and accepted back in its place), the profile (Patient fields) and
        /// its e-mail addresses (AssociatedEmails fields, one of them IsPrimary).
        /// </summary>
        private class User
        {
            public Guid Id = Guid.NewGuid();
            public string Secret;
            public JObject Profile = new JObject();
            public List<JObject> Emails = new List<JObject>();
        }

        /// <summary>
        /// Per table: the Synchronization list, the SyncDownload count, then the table names the
        /// upload's queue rows carry for it.
        /// </summary>
        private static readonly string[][] Tables =
        {
            new[] { "userDetails", "UserLastCount", "UserTable", "Patient" },
            new[] { "settings", "SettingsLastCount", "Settings" },
            new[] { "userDevices", "UserDevicesLastCount", "UserDevices" },
            new[] { "userTargetWeight", "UserTargetWeightLastCount", "UserTargetWeight", "SC_USER_TARGET_WEIGHT_HISTORY" },
            new[] { "userWHRManagements", "UserWHRManagementLastCount", "UserWHRManagement", "SC_USER_WHR_HISTORY" },
            new[] { "asSettings", "ASSettingsLastCount", "ASSettings" },
            new[] { "glucoseSettings", "GlucoseSettingsLastCount", "GlucoseSettings" },
            new[] { "deviceClassDurationSettings", "DeviceClassDurationSettingsLastCount", "DeviceClassDurationSettings" },
            new[] { "glucoseMeasurement", "GlucoseMeasurementLastCount", "GlucoseMeasurement" },
            new[] { "bpMeasurement", "MeasurementsLastCount", "Measurements", "Measurement" },
            new[] { "scaleMeasurement", "ScaleMeasurementLastCount", "ScaleMeasurement", "SC_MEASUREMENT" },
            new[] { "asMeasurement", "ASMeasurementsLastCount", "ASMeasurements" },
            new[] { "asMeasurementDetails", "ASMeasurementDetailsLastCount", "ASMeasurementDetails" },
            new[] { "medication", "MedicationLastCount", "Medication" },
            new[] { "measurementMedicationRef", "MeasurementMedicationRefLastCount", "MeasurementMedicationRef" },
            new[] { "SleepMaster", "SleepMasterLastCount", "SleepMaster" },
            new[] { "SleepDetails", "SleepDetailsLastCount", "SleepDetails" },
            new[] { "POMeasurements", "POMeasurementLastCount", "POMeasurements" },
            new[] { "PulseMeasurements", "PulseMeasurementsLastCount", "PulseMeasurements" },
            new[] { "MedicationTaken", "MedicationTakenLastCount", "MedicationTaken" },
            new[] { "TemperatureMeasurements", "TemperatureMeasurementLastCount", "TemperatureMeasurements" },
            new[] { "TemperatureSettings", "TemperatureSettingsLastCount", "TemperatureSettings" },
            new[] { "UserProfilePicture", "UserProfilePicLastCount", "UserProfilePicture", "UserProfilePic" },
            new[] { "UserMedication", "UserMedicationLastCount", "UserMedication" },
        };

        /// <summary>
        /// PostProcessSynchronizationFor{T}Table: T (lower case) and the list whose count is
        /// reported back as TotalProcessRecordsCounts.
        /// </summary>
        private static readonly Dictionary<string, string> ProcessTables = new Dictionary<string, string>
        {
            { "user", "userDetails" }, { "settings", "settings" }, { "devices", "devices" },
            { "userdevices", "userDevices" }, { "usertargetweights", "userTargetWeight" },
            { "userwhrmanagements", "userWHRManagements" }, { "assettings", "asSettings" },
            { "glucosesettings", "glucoseSettings" }, { "deviceclassdurationsettings", "deviceClassDurationSettings" },
            { "medicationmaster", "medicationsMaster" }, { "glucosemeasurements", "glucoseMeasurement" },
            { "bpmeasurements", "bpMeasurement" }, { "scalemeasurements", "scaleMeasurement" },
            { "asmeasurements", "asMeasurement" }, { "medication", "medication" }, { "lookup", "lookupMaster" },
            { "measurementmedicationref", "measurementMedicationRef" },
        };

        /// <summary>
        /// The Patient members that carry the account's settings, and the Synchronization lists
        /// they are kept in.
        /// </summary>
        private static readonly string[][] AccountSettings =
        {
            new[] { "GlucoseSettings", "glucoseSettings" }, new[] { "ActivitySensorSettings", "asSettings" },
            new[] { "TemperatureSettings", "TemperatureSettings" }, new[] { "DeviceClassDurationSetting", "deviceClassDurationSettings" },
        };

        /// <summary>The base address the listener answers on.</summary>
        public string Address;
        public string SyncVersion = "1";
        public string UpdateVersion;
        public string UpdateUrl;

        private readonly List<User> users = new List<User>();
        private readonly Dictionary<Guid, Tuple<User, DateTime>> tokens = new Dictionary<Guid, Tuple<User, DateTime>>();
        // final identifier -> Synchronization list name -> rows in the order they arrived
        private readonly Dictionary<string, Dictionary<string, List<JToken>>> records = new Dictionary<string, Dictionary<string, List<JToken>>>();
        // confirmation link code -> the address it confirms
        private readonly Dictionary<Guid, JObject> confirmations = new Dictionary<Guid, JObject>();
        private int lastDeviceId;

        public JToken Dispatch(string path, NameValueCollection query, string authorization, JObject body)
        {
            const string process = "synchronization/postprocesssynchronizationfor";
            if (path.StartsWith(process) && path.EndsWith("table"))
                return ProcessTable(path.Substring(process.Length, path.Length - process.Length - 5), body);
            switch (path)
            {
                case "synchronization/getserverutctime": return DateTime.UtcNow;
                case "synchronization/getchecksyncversion": return query["deviceSyncVersion"] == SyncVersion;
                case "common/getcheckpcupdate": return CheckPcUpdate(query["CurrentApplicationVersion"]);
                case "user/getdeviceidfordevice": Authorize(authorization); return NewDeviceId();
                case "common/logintoapi": return Login(body);
                case "common/logoutfromapi": return Logout(body);
                case "user/getvalidateuser": return ValidateLogin(body);
                case "user/isemailverified": return EmailState(body, false);
                case "user/resenduserconfirmationlink": return EmailState(body, true);
                case "user/confirmemail": return ConfirmEmail(query["code"]);
                case "user/addnewassociatedemail": return AddEmail(Authorize(authorization), body);
                case "user/updateprimaryemail": return ChangeEmail(Authorize(authorization), body, false);
                case "user/removeassociatedemail": return ChangeEmail(Authorize(authorization), body, true);
                case "user/postupdateregistrationdetails": return UpdateRegistration(body);
                case "synchronization/postuploaddatafromcloud": return Upload(Authorize(authorization), body);
                case "synchronization/postdownloaddatafromcloud": return Download(Authorize(authorization), body);
            }
            throw new ApiException(404, 404);
        }

        #region Accounts
        private static string Hash(string password)
        {
            using (var sha = SHA256.Create())
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(password)));
        }

        private static bool Check(User user, string password)
        {
            return password != null && (password == user.Secret || Hash(password) == user.Secret);
        }

        private JObject NewEmail(string email, bool primary)
        {
            var entry = new JObject { ["Email"] = email, ["IsEmailVerified"] = false, ["IsDeleted"] = false, ["IsPrimary"] = primary, ["CreatedDate"] = DateTime.UtcNow, ["IsRegistrationCompleted"] = true };
            SendConfirmation(entry);
            return entry;
        }

        /// <summary>
        /// The confirmation mail of an address: no mail can be sent, so the link it would carry is
        /// written to the console.
        /// </summary>
        private void SendConfirmation(JObject entry)
        {
            Guid code = Guid.NewGuid();
            confirmations[code] = entry;
            Console.WriteLine("Mail to " + entry["Email"] + ": confirm the address at " + Address + "user/confirmemail?code=" + code);
        }

        /// <summary>
        /// The page the confirmation link opens: the address counts as confirmed from then on.
        /// </summary>
        private JToken ConfirmEmail(string code)
        {
            Guid id;
            JObject entry;
            if (!Guid.TryParse(code, out id) || !confirmations.TryGetValue(id, out entry))
                throw new ApiException(404, 404);
            entry["IsEmailVerified"] = true;
            return "Confirmed: " + entry["Email"];
        }

        /// <summary>
        /// Each device that asks gets an id of its own: six letters (AAAAAB, AAAAAC, ...), as a
        /// record's Source carries six characters of it and its counter is digits.
        /// </summary>
        private string NewDeviceId()
        {
            var id = new char[6];
            for (int i = 5, n = ++lastDeviceId; i >= 0; i--, n /= 26)
                id[i] = (char)('A' + n % 26);
            return new string(id);
        }

        private static JObject EntryOf(User user, string email)
        {
            return user.Emails.FirstOrDefault(e => string.Equals((string)e["Email"], email, StringComparison.OrdinalIgnoreCase));
        }

        private User FindByEmail(string email)
        {
            return users.FirstOrDefault(u => EntryOf(u, email) != null);
        }

        private User Register(string email, string password)
        {
            var user = new User { Secret = Hash(password) };
            user.Emails.Add(NewEmail(email, true));
            users.Add(user);
            return user;
        }

        private static void SetProfile(User user, JObject patient)
        {
            var profile = (JObject)patient.DeepClone();
            foreach (string name in new[] { "CloudPassword", "EncryptedPassword", "FinalIdentifier", "Email", "AssociatedEmails" })
                profile.Remove(name);
            user.Profile = profile;
        }

        /// <summary>
        /// The account as the client's Patient, with its settings as last synchronized. A profile
        /// without a birth date is reported as an update-site user, whom the client asks to finish
        /// the registration.
        /// </summary>
        private JObject PatientOf(User user)
        {
            var patient = (JObject)user.Profile.DeepClone();
            JObject primary = user.Emails.First(e => (bool)e["IsPrimary"]);
            patient["FinalIdentifier"] = user.Id;
            patient["Email"] = primary["Email"];
            patient["EncryptedPassword"] = user.Secret;
            patient["FirstName"] = (string)patient["FirstName"] ?? "";
            patient["IsValidUser"] = true;
            patient["IsUpdateSiteUser"] = patient["DOB"] == null || patient["DOB"].Type == JTokenType.Null;
            patient["sendMaxFailedPasswordAttemptEmail"] = false;
            patient["IsEmailVarified"] = primary["IsEmailVerified"];
            patient["AssociatedEmails"] = new JArray(user.Emails.Select(e => e.DeepClone()));
            foreach (string[] member in AccountSettings)
            {
                var rows = new JArray(LatestRows(user, member[1]));
                patient[member[0]] = member[0] == "DeviceClassDurationSetting" ? rows : rows.LastOrDefault();
            }
            return patient;
        }

        /// <summary>
        /// The last copy stored of each record (by Source) of one of the account's lists.
        /// </summary>
        private IEnumerable<JToken> LatestRows(User user, string list)
        {
            Dictionary<string, List<JToken>> lists;
            List<JToken> rows;
            if (!records.TryGetValue(user.Id.ToString(), out lists) || !lists.TryGetValue(list, out rows))
                return new JToken[0];
            return rows.GroupBy(r => (string)r["Source"]).Select(g => g.Last().DeepClone());
        }

        private User Authorize(string authorization)
        {
            // <LoginPlatform>#<FinalIdentifier>#<AccessToken>
            string[] parts = (authorization ?? "").Split('#');
            Guid token;
            Tuple<User, DateTime> held;
            if (parts.Length != 3 || !Guid.TryParse(parts[2], out token) || !tokens.TryGetValue(token, out held) || held.Item2 < DateTime.UtcNow)
                throw new ApiException(401, 401);
            return held.Item1;
        }

        /// <summary>
        /// An unknown e-mail with no final identifier signs up; a known account gets its token
        /// (the one it sent, while that is still valid). The status names are the ones the
        /// client compares with.
        /// </summary>
        private JToken Login(JObject body)
        {
            string email = (string)body["Username"], password = (string)body["Password"];
            Guid id = (Guid?)body["FinalIdentifier"] ?? Guid.Empty, sent = (Guid?)body["AccessToken"] ?? Guid.Empty;
            User user = id != Guid.Empty ? users.FirstOrDefault(u => u.Id == id) : FindByEmail(email);
            if (user == null && id == Guid.Empty && !string.IsNullOrEmpty(email) && !string.IsNullOrEmpty(password))
                user = Register(email, password);
            string status;
            Guid token = Guid.Empty, final = Guid.Empty;
            DateTime expiry = DateTime.UtcNow;
            Tuple<User, DateTime> held;
            if (user == null)
                status = id != Guid.Empty ? "Deleted" : "None";
            else if (!Check(user, password))
                status = "InValid";
            else
            {
                status = "Valid";
                final = user.Id;
                if (tokens.TryGetValue(sent, out held) && held.Item1 == user && held.Item2 > expiry)
                    token = sent;
                else
                    tokens[token = Guid.NewGuid()] = held = Tuple.Create(user, expiry.AddDays(1));
                expiry = held.Item2;
            }
            return new JObject { ["AccessToken"] = token, ["UserStatus"] = status, ["FinalIdentifier"] = final, ["SyncIntervalTime"] = body["SyncIntervalTime"] ?? 0, ["AccessTokenExpirationDateTime"] = expiry };
        }

        private JToken Logout(JObject body)
        {
            int removed = 0;
            foreach (string name in new[] { "CurrentAccessToken", "AccessToken" })
                if (tokens.Remove((Guid?)body[name] ?? Guid.Empty))
                    removed++;
            return removed;
        }

        private JToken ValidateLogin(JObject body)
        {
            User user = FindByEmail((string)body["userName"]);
            if (user == null || !Check(user, (string)body["password"]))
                return new JObject { ["IsValidUser"] = false };
            return PatientOf(user);
        }

        /// <summary>
        /// Reports whether the address has been confirmed by its link; the resend call mails the
        /// link again.
        /// </summary>
        private JToken EmailState(JObject body, bool resend)
        {
            string email = (string)body["Email"];
            User user = FindByEmail(email);
            if (user == null)
                throw new ApiException(400, 4011);
            JObject entry = EntryOf(user, email);
            if (resend)
                SendConfirmation(entry);
            return new JObject
            {
                ["Email"] = entry["Email"],
                ["IsEmailVerified"] = entry["IsEmailVerified"],
                ["AssociatedEmails"] = new JObject(user.Emails.Select(e => new JProperty((string)e["Email"], e.DeepClone()))),
            };
        }

        private JToken AddEmail(User user, JObject body)
        {
            string email = (string)body["Email"];
            if (string.IsNullOrWhiteSpace(email))
                throw new ApiException(400, 4002);
            if (FindByEmail(email) != null)
                throw new ApiException(400, 4006);
            user.Emails.Add(NewEmail(email, false));
            return PatientOf(user);
        }

        private JToken ChangeEmail(User user, JObject body, bool remove)
        {
            if (!Check(user, (string)body["Password"]))
                throw new ApiException(400, 5000);
            JObject entry = EntryOf(user, (string)body["Email"]);
            if (entry == null)
                throw new ApiException(400, 4011);
            if (remove)
            {
                if ((bool)entry["IsPrimary"])
                    throw new ApiException(400, 4002);
                user.Emails.Remove(entry);
            }
            else
                foreach (JObject e in user.Emails)
                    e["IsPrimary"] = e == entry;
            return PatientOf(user);
        }

        private JToken UpdateRegistration(JObject body)
        {
            string email = (string)body["Email"];
            string secret = (string)body["CloudPassword"] ?? (string)body["EncryptedPassword"];
            User user = FindByEmail(email);
            if (user == null)
            {
                if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(secret))
                    throw new ApiException(400, 4002);
                user = Register(email, secret);
            }
            else if (!Check(user, secret))
                throw new ApiException(400, 5000);
            SetProfile(user, body);
            return PatientOf(user);
        }
        #endregion

        #region Synchronization
        private void Store(string owner, string list, JToken row)
        {
            Dictionary<string, List<JToken>> lists;
            if (!records.TryGetValue(owner, out lists))
                records[owner] = lists = new Dictionary<string, List<JToken>>();
            List<JToken> rows;
            if (!lists.TryGetValue(list, out rows))
                lists[list] = rows = new List<JToken>();
            rows.Add(row);
            if (list != "userDetails" || !(row is JObject))
                return;
            User user = users.FirstOrDefault(u => u.Id.ToString() == owner);
            if (user != null)
                SetProfile(user, (JObject)row);
        }

        private static string[] TableOf(string tableName)
        {
            return Tables.FirstOrDefault(t => t.Skip(2).Any(n => string.Equals(n, tableName, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// Stores the lists sent and hands them back; the count is that of the table's own list.
        /// </summary>
        private JToken ProcessTable(string table, JObject body)
        {
            string primary;
            if (!ProcessTables.TryGetValue(table, out primary))
                throw new ApiException(404, 404);
            string owner = ((Guid?)body["FinalIdentifier"] ?? Guid.Empty).ToString();
            var reply = new JObject { ["FinalIdentifier"] = owner, ["SourceSyncId"] = body["SourceSyncId"] };
            foreach (JProperty property in body.Properties().Where(p => p.Value is JArray))
            {
                foreach (JToken row in property.Value)
                    Store(owner, property.Name, row.DeepClone());
                reply[property.Name] = property.Value;
            }
            reply["TotalProcessRecordsCounts"] = (body[primary] as JArray)?.Count ?? 0;
            return reply;
        }

        /// <summary>
        /// Stores each queued row under its table; answers a SyncDownload with the number of rows
        /// received per table.
        /// </summary>
        private JToken Upload(User user, JObject body)
        {
            var reply = new JObject { ["FinalIdentifier"] = user.Id };
            foreach (JObject item in body["jsonDataRecordsList"] ?? new JArray())
            {
                string tableName = (string)item["TableName"];
                string[] table = TableOf(tableName);
                Store(user.Id.ToString(), table == null ? tableName : table[0], JToken.Parse((string)item["RecordData"]));
                if (table != null)
                    reply[table[1]] = ((int?)reply[table[1]] ?? 0) + 1;
            }
            return reply;
        }

        /// <summary>
        /// Hands back, per list, the rows stored after the count the client last saw, and the new
        /// counts in objSyncDownload. Lists without a count come back whole.
        /// </summary>
        private JToken Download(User user, JObject body)
        {
            var counts = (JObject)body.DeepClone();
            counts["FinalIdentifier"] = user.Id;
            var reply = new JObject { ["FinalIdentifier"] = user.Id };
            Dictionary<string, List<JToken>> lists;
            if (records.TryGetValue(user.Id.ToString(), out lists))
                foreach (KeyValuePair<string, List<JToken>> list in lists)
                {
                    string[] table = Tables.FirstOrDefault(t => t[0] == list.Key);
                    int seen = table == null ? 0 : (int?)body[table[1]] ?? 0;
                    reply[list.Key] = new JArray(list.Value.Skip(seen).Select(r => r.DeepClone()));
                    if (table != null)
                        counts[table[1]] = list.Value.Count;
                }
            reply["objSyncDownload"] = counts;
            return reply;
        }

        private JToken CheckPcUpdate(string currentVersion)
        {
            Version offered, current;
            bool newer = UpdateVersion != null && Version.TryParse(UpdateVersion, out offered)
                && (!Version.TryParse(currentVersion ?? "", out current) || offered > current);
            return new JObject { ["UpdateResult"] = newer ? "Success" : "NoUpdate", ["ErrorString"] = "", ["DownloadUrl"] = newer ? UpdateUrl ?? "" : "" };
        }
        #endregion
    }
}
