// The namespaces and client steps every test file uses.
global using System;
global using System.Collections.Generic;
global using System.Linq;
global using MilaBex.Core;
global using MilaBex.Core.Entity;
global using MilaBex.Service;
global using Xunit;
global using static MilaBex.Tests.ClientSteps;
global using DC = Evmeria.DeviceCommunicator.SupportLib.Measure;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json;
using static MilaBex.Core.Enums;

namespace MilaBex.Tests
{
    /// <summary>
    /// A fresh database after App.OnStartup.
    /// </summary>
    public abstract class ClientDatabase : TestDatabase
    {
        /// <summary>
        /// The base constructor runs before this body, so StartApp works on the database
        /// TestDatabase has prepared.
        /// </summary>
        protected ClientDatabase()
        {
            // Everything StartApp sets is static on GeneralDeclaration, so each test's
            // construction overwrites whatever an earlier test left behind.
            StartApp();
        }
    }

    /// <summary>
    /// The same with a new user created and chosen.
    /// </summary>
    public abstract class ClientUserDatabase : ClientDatabase
    {
        /// <summary>
        /// The same id is also held in GeneralDeclaration.currentSelectedPatientId after
        /// SelectUser, which is what most helpers read.
        /// </summary>
        protected readonly int SelectedPatientId;

        protected ClientUserDatabase()
        {
            // Runs after ClientDatabase's constructor, so CreateUser finds StartApp's settings and
            // release version in place.
            SelectedPatientId = CreateAndSelectUser();
        }
    }

    /// <summary>
    /// The steps the client takes before a handler runs, done through the same services: the start
    /// (App.OnStartup), creating a user (ucUser.Save) and choosing it (ucHeader.ChangeUser), the Source
    /// a new record gets, and readings built and saved as the add dialogs build and save them.
    /// </summary>
    internal static class ClientSteps
    {
        /// <summary>
        /// App.OnStartup: settings, search filters, devices, the settings of all users, lookups and the release version.
        /// </summary>
        public static void StartApp()
        {
            // One CommonService serves both the lookups and the version below.
            var commonService = new CommonService();
            GeneralDeclaration.settings = new SettingsService().SelectSettings();
            // Every value of GlucoseTimeBlocks becomes a glucose search slot.
            GeneralDeclaration.glucoseSearchTimeSlots = Enum.GetValues(typeof(GlucoseTimeBlocks)).Cast<GlucoseTimeBlocks>().ToList();
            // Blood pressure searches start with the single rest-of-the-day period.
            GeneralDeclaration.bloodPresureSearchTimeSlots = new List<TimePeriod> { TimePeriod.RESTOFTHEDAY };
            GeneralDeclaration.AllDevices = new PatientService().GetAllDevices();
            LoadSettingsForAllUsers();
            GeneralDeclaration.lstLookupDetails = commonService.GetAllLookupDetails(GeneralDeclaration.CurrentAppCulture);
            // Every Source and UpdatedSource built in this class reads this version, so StartApp
            // must run before any of them.
            GeneralDeclaration.CurrentReleaseVersion = commonService.GetVersionDetail();
            // An empty Patient and id 0 mean no user is chosen until SelectUser runs.
            GeneralDeclaration.currentPatientDetails = new Patient();
            GeneralDeclaration.currentSelectedPatientId = 0;
        }

        /// <summary>HelperClass.SelectSettingsForAllUsers and GetUserDevicesForAllUsers.</summary>
        private static void LoadSettingsForAllUsers()
        {
            // Called once at start and again by CreateUser after each insert, so these all-users
            // lists include the new user.
            var patientService = new PatientService();
            GeneralDeclaration.GlucoseSettingsForAllUsers = patientService.SelectAllGlucoseSettings();
            GeneralDeclaration.DurationSettingsForAllUsers = patientService.GetAllDeviceDurationSettings();
            GeneralDeclaration.ASSettingsForAllUsers = patientService.SelectAllActivitySensorSettings();
            GeneralDeclaration.TemperatureSettingsForAllUsers = new TemperatureService().SelectAllTemperatureSettings();
            GeneralDeclaration.UserProfilePictureForAllUsers = patientService.SelectAllUserProfilePicture();
            GeneralDeclaration.AllUserDevices = patientService.GetAllUserDevices();
        }

        /// <summary>The fields ucUser.GetPatientDetailsFromUserControl fills from the form (metric).</summary>
        public static Patient PatientFromForm(string firstName, string lastName, Gender gender = Gender.Female)
        {
            // The Admin role is ticked and Normal is not. Text fields are empty strings, and the
            // height is given both as 5 ft 7 in and as 170 cm, with Unit 0.
            return new Patient
            {
                UserRoles = new List<Core.Entity.UserInRole>
                {
                    new Core.Entity.UserInRole { RoleId = Convert.ToInt32(Enums.UserInRole.Admin), IsSelected = true },
                    new Core.Entity.UserInRole { RoleId = Convert.ToInt32(Enums.UserInRole.Normal), IsSelected = false }
                },
                PatientNo = "0", FirstName = firstName, LastName = lastName, DOB = new DateTime(1980, 5, 1),
                HouseNumber = "", Street = "", City = "", State = "", Country = "", Telephone1 = "", Telephone2 = "", Email = "", CloudPassword = "",
                Gender = (short)gender, HeightFeet = 5, HeightInch = 7, HeightCm = 170,
                UserLevel = UserLevel.Advanced.ToString(), OnlineStorageMedium = OnlineStorage.None.ToString(),
                Password = "", Unit = 0, Zipcode = ""
            };
        }

        /// <summary>
        /// ucUser.Save for a new user: default settings with their sources, then PatientService.InsertPatient
        /// and the settings of all users reloaded, with the region chosen in chHealthvaultRegionSelect. Returns the new id.
        /// </summary>
        public static int CreateUser(Patient patient, HVOnlineStorage region = null)
        {
            // The lambda below reads patient.DeviceId each time it runs, so the device id must be
            // set first.
            patient.DeviceId = "******";
            // Each setting's Source is made of the PC prefix, the release version, this patient's
            // device id, the table prefix and a counter.
            Func<TablePrefix, int, string> source = (table, i) => GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), patient.DeviceId, table.ToString(), i);
            // The counter is the highest existing PatientID. DefaultIfEmpty makes it 0 when there
            // are no patients, so the first user ever created gets counter 0.
            patient.Source = source(TablePrefix.USE, new PatientService().SelectPatientFullName().Select(p => p.PatientID).DefaultIfEmpty().Max());
            GlucoseSettings glucoseSettings = GeneralMethods.CreateDefaultGlucoseSettings();
            glucoseSettings.Source = source(TablePrefix.GLS, 0);
            var durations = new List<DeviceClassDurationSettings>();
            durations.AddRange(GeneralMethods.CreateDefaultDeviceClassDurationForBloodPresure(true));
            durations.AddRange(GeneralMethods.CreateDefaultDeviceClassDurationForGlucose(true));
            // Each duration setting's counter is its position in the combined list, blood pressure
            // settings first and glucose settings after them.
            for (int i = 0; i < durations.Count; i++)
                durations[i].Source = source(TablePrefix.DDS, i);
            TemperatureSettings temperatureSettings = GeneralMethods.CreateDefaultTemperatureSettings();
            temperatureSettings.Source = source(TablePrefix.TMS, 0);
            // These static fields are set from the patient before the activity sensor defaults are
            // created.
            GeneralMethods.height = patient.HeightCm.Value;
            // Whole days divided by 365 with integer division; for example, 16,000 days gives an
            // age of 43.
            GeneralMethods.age = (DateTime.Today - patient.DOB.Value).Days / 365;
            GeneralMethods.gender = (Gender)patient.Gender.Value;
            ASSettings asSettings = GeneralMethods.CreateDefaultASSettings();
            asSettings.Source = source(TablePrefix.ASS, 0);
            patient.UpgradedFromVersion = GeneralDeclaration.version;
            patient.IsInsertedInSyncQueue = true;

            // A null region becomes a new HVOnlineStorage, and the diary filter starts empty.
            int patientId = new PatientService().InsertPatient(patient, glucoseSettings, durations, asSettings, region ?? new HVOnlineStorage(), new DiaryFilter(), temperatureSettings);
            // A non-positive id fails the test before any later step uses it.
            Assert.True(patientId > 0);
            // Reloads the lists so the new user's settings are among them.
            LoadSettingsForAllUsers();
            return patientId;
        }

        /// <summary>A new user, created and then chosen as ucHeader.ChangeUser chooses it.</summary>
        public static int CreateAndSelectUser(string firstName = "Anna", string lastName = "Berg", Gender gender = Gender.Female)
        {
            // Creates the user first, then chooses it; the result is the new id.
            return SelectUser(CreateUser(PatientFromForm(firstName, lastName, gender)));
        }

        /// <summary>A new cloud user (ucUser.Save with the e-mail and cloud password typed), chosen.</summary>
        public static int CreateCloudUser(string email, string password, string firstName = "Anna")
        {
            Patient patient = PatientFromForm(firstName, "Berg");
            // The typed e-mail and cloud password are what LogIn later reads back through
            // GetWEBAPIAccessDetailsByPatientID.
            patient.Email = email;
            patient.CloudPassword = password;
            return SelectUser(CreateUser(patient));
        }

        /// <summary>ucHeader.ChangeUser: the user chosen, with its settings and devices.</summary>
        public static int SelectUser(int patientId)
        {
            // The id is set first, then the stored patient is loaded for it.
            GeneralDeclaration.currentSelectedPatientId = patientId;
            // currentPatientDetails supplies the DeviceId that Source and UpdatedSource use and
            // the HeightCm that ScaleByHand uses.
            GeneralDeclaration.currentPatientDetails = new PatientService().SelectPatientByID(patientId);
            // Loads the chosen user's settings and devices. Helpers that read GeneralDeclaration's
            // current-user settings, such as AddInMgDl, therefore need a user chosen first.
            GeneralMethods.GetSettingsAndDevicesForCurrentUser(patientId);
            return patientId;
        }

        /// <summary>
        /// The cloud stand-in, started in this process on a free loopback port, with the setting the
        /// client reads (EvmeriaHealthManagerCentralWebAPI) pointed at it.
        /// </summary>
        public static void StartCloud()
        {
            // Port 0 lets the operating system pick a free loopback port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            // The probe is stopped so the port is released before the cloud service binds to it.
            probe.Stop();
            var service = new CloudApi.CloudService();
            CloudApi.Program.Start(service, port);
            // The service's Address becomes the base address that Cloud gives every HttpClient.
            GeneralDeclaration.EvmeriaHealthManagerCentralWebAPI = service.Address;
        }

        /// <summary>HelperClass.GetHttpClientObject, with the Authorization header when a token is given.</summary>
        public static HttpClient Cloud(string token = null)
        {
            // Each call builds a new client, so StartCloud must have set the address before this
            // runs.
            var client = new HttpClient { BaseAddress = new Uri(GeneralDeclaration.EvmeriaHealthManagerCentralWebAPI) };
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            if (token != null)
                client.DefaultRequestHeaders.Add("Authorization", token);
            return client;
        }

        /// <summary>PostAsJsonAsync, the answer read as the handlers read it.</summary>
        public static T Post<T>(string path, object body, string token = null)
        {
            // The body is serialized with Newtonsoft.Json, and .Result blocks until the answer
            // arrives.
            HttpResponseMessage response = Cloud(token).PostAsync(path, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")).Result;
            // A non-success status fails the test before the body is read.
            Assert.True(response.IsSuccessStatusCode);
            // The body is read as a string and deserialized into T.
            return JsonConvert.DeserializeObject<T>(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// HelperClass.LogINToAPI for the chosen user, with its stored e-mail, cloud password and
        /// identifier; a login that brings the account's identifier keeps it. Returns the
        /// Authorization value the handlers build from it.
        /// </summary>
        public static string LogIn()
        {
            var patientService = new PatientService();
            // The chosen user's stored e-mail, cloud password and identifier, posted as they are.
            ClientCallDetails client = patientService.GetWEBAPIAccessDetailsByPatientID(GeneralDeclaration.currentSelectedPatientId);
            LoginAccessToken answer = Post<LoginAccessToken>("Common/LoginToAPI/", client);
            // Any status other than Valid fails the test.
            Assert.Equal(UserStatus.Valid.ToString(), answer.UserStatus);
            // The identifier is adopted only when the local one is empty and the answer brings
            // one.
            if (client.FinalIdentifier == Guid.Empty && answer.FinalIdentifier != Guid.Empty)
            {
                Patient patient = patientService.SelectPatientByID(GeneralDeclaration.currentSelectedPatientId);
                // Both the stored patient and the login details take the new identifier, so the
                // Authorization value below uses it.
                patient.FinalIdentifier = client.FinalIdentifier = answer.FinalIdentifier;
                patient.Settings = GeneralDeclaration.settings;
                // The settings are attached to the patient before the default settings' sources
                // are updated for it.
                patientService.UpdateSourceForDefaultSettings(patient);
            }
            // The Authorization value is the platform, the identifier and the access token joined
            // with "#".
            return client.LoginPlatform + "#" + client.FinalIdentifier + "#" + answer.AccessToken;
        }

        /// <summary>ucUser.SetDataForSynchronizationProcess and UploadRequest: the chosen user's queue sent.</summary>
        public static void Upload(string token)
        {
            int patientId = GeneralDeclaration.currentSelectedPatientId;
            // Packs the user's identifier with the JSON records queued for that user.
            var upload = new SynchronizationByJsonObject
            {
                FinalIdentifier = new PatientService().Selectfinalidentifierforcurrentuser(patientId),
                jsonDataRecordsList = new SynchronizationService().GetJsonDataRecordsListByUserID(patientId)
            };
            // The answer is read as SyncDownload but not used.
            Post<SyncDownload>("Synchronization/PostUploadDataFromCloud/", upload, token);
        }

        /// <summary>
        /// chRegistrationConfirmation.LoginWithExistingUser (User/GetValidateUser), then
        /// ucUser.ProcessExistingCloudUser with the account's patient: inserted with its settings, its
        /// identifier stored and this PC's device id fetched (GenerateDeviceId). The new user is chosen.
        /// </summary>
        public static Patient JoinExistingAccount(string email, string password)
        {
            var patientService = new PatientService();
            // The account's patient comes back from the cloud, together with its settings.
            Patient patient = Post<Patient>("User/GetValidateUser", new Login { userName = email, password = password });
            // The account's encrypted password is stored as the local cloud password.
            patient.CloudPassword = patient.EncryptedPassword;
            patient.UpgradedFromVersion = GeneralDeclaration.version;
            patient.IsInsertedInSyncQueue = true;
            // Inserts the patient with the glucose, duration, activity sensor and temperature
            // settings the account brought.
            patient.PatientID = patientService.InsertPatient(patient, patient.GlucoseSettings, patient.DeviceClassDurationSetting, patient.ActivitySensorSettings, new HVOnlineStorage(), new DiaryFilter(), patient.TemperatureSettings);
            patientService.UpdateSourceForDefaultSettings(patient);
            // Set before LogIn, because LogIn reads currentSelectedPatientId to find the login
            // details.
            GeneralDeclaration.currentSelectedPatientId = patient.PatientID;
            // The release version is left-padded to three digits; for example, 7 becomes "007".
            string api = "User/GetDeviceIdForDevice?FinalIdentifier=" + patient.FinalIdentifier + "&SoftwareType=" + SoftwarePrefix.PC + "&ReleaseVersion=" + GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString().PadLeft(3, '0');
            // Logs in, then reads the answer body as a JSON string holding the device id.
            string deviceId = JsonConvert.DeserializeObject<string>(Cloud(LogIn()).GetAsync(api).Result.Content.ReadAsStringAsync().Result);
            // Stored before SelectUser, so currentPatientDetails reloads with this device id and
            // later Sources use it.
            patientService.UpdatePatientForDeviceId(patient.PatientID, deviceId);
            SelectUser(patient.PatientID);
            // Returns the patient as SelectUser reloaded it, not the object posted back by the
            // cloud.
            return GeneralDeclaration.currentPatientDetails;
        }

        /// <summary>
        /// A new record's Source as the dialogs build it: software prefix, version, the current user's device
        /// id, table prefix and a counter.
        /// </summary>
        public static string Source(TablePrefix table, int counter)
        {
            // The device id comes from currentPatientDetails; before SelectUser it is the empty
            // Patient that StartApp set.
            return GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, table.ToString(), counter);
        }

        /// <summary>
        /// With the table's next counter: the repositories read it back from characters 14 to 19 and store it
        /// under the user's LastUsedIdentity row of the table.
        /// </summary>
        public static string Source(TablePrefix table, MedicationTableList counterTable, int? patientId = null)
        {
            // An explicit patientId reads another user's counter; otherwise the chosen user's
            // counter is used.
            return Source(table, new CommonService().GetLastUsedIdentity(patientId ?? GeneralDeclaration.currentSelectedPatientId, counterTable.ToString()).Counter);
        }

        /// <summary>The UpdatedSource an edit or a delete gives a record.</summary>
        public static string UpdatedSource(string source)
        {
            // Combines the record's existing source with this PC's prefix, the version and the
            // current device id.
            return GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, source);
        }

        /// <summary>
        /// chBPEditData.GetValuesFromUserControl in add mode, with the source btnSave_Click gives it.
        /// </summary>
        public static Measurements ReadingByHand(DateTime date, TimeSpan time, int systolic, int diastolic, int pulse, string comment = "")
        {
            // MeasurementTime is the default DateTime plus the time of day, so only its time part
            // is used and the day lives in MeasurementDate.
            var measurement = new Measurements
            {
                PatientId = GeneralDeclaration.currentSelectedPatientId,
                MeasurementDate = date,
                MeasurementTime = new DateTime().Add(time),
                Systolic = systolic,
                Diastolic = diastolic,
                Pulse = pulse,
                Comment = comment,
                HeartRhythmDisturbance = false,
                RestIndicator = true,
                IncludeInGraph = true,
                StressLevel = 5,
                MeasurementMedicationRefToInsert = new List<MeasurementMedicationRef>(),
                IsAddedManually = true,
                IsUpdatedManually = false,
                RevisionCount = 1
            };
            // The duration setting is chosen from the time of day for the blood pressure class, so
            // it must come after MeasurementTime is set.
            measurement.DeviceClassDurationSettingId = HelperMethods.GetDeviceClassDurationSettingId(measurement.MeasurementTime, Convert.ToInt32(DeviceClassName.BloodPressureMonitor), measurement.PatientId);
            // The counter is read from the user's Measurements identity row.
            measurement.Source = Source(TablePrefix.MEA, MedicationTableList.Measurements);
            return measurement;
        }

        /// <summary>chBPEditData.btnSave_Click in add mode.</summary>
        public static string AddBloodPressure(DateTime time, int systolic, int diastolic = 80)
        {
            // The date and the time of day are split out of one value; the pulse is fixed at 70.
            return new MeasurementsService().InsertMeasurementsSingle(ReadingByHand(time.Date, time.TimeOfDay, systolic, diastolic, 70), true);
        }

        /// <summary>
        /// A medication as chAddEditMedication.GetValuesFromUserControl builds it in Add mode.
        /// </summary>
        public static Medication NewMedication(int patientId, string name)
        {
            // Strength 500 mg and dose 2 tablets; the Source counter comes from the given
            // patient's Medication row.
            return new Medication
            {
                PatientId = patientId, MedicationName = name, Strength = 500m, StrengthUnit = "Milligrams", Dose = 2m, DoseUnit = "Tablets",
                HowTaken = "Oral", HowOftenTaken = "twice a day", ReasonForTaking = "pain", Note = string.Empty, RevisionCount = 1,
                Source = Source(TablePrefix.MED, MedicationTableList.Medication, patientId)
            };
        }

        /// <summary>
        /// chMeasurementMedicationRef.GetSelectedMedication: the checked rows of the patient's medications.
        /// </summary>
        public static List<MeasurementMedicationRef> Checked(IEnumerable<Medication> medications, int? bpMeasurementId)
        {
            // Every medication passed in becomes one ticked reference, with Dose parsed from
            // DoseDisplayValueOnly.
            return medications.Select(m => new MeasurementMedicationRef
            {
                MedicationId = m.MedicationId, DoseDisplayValueOnly = m.DoseDisplayValueOnly, Dose = HelperMethods.ConvertToDecimal(m.DoseDisplayValueOnly),
                DoseUnit = m.DoseUnit, HowOftenTaken = m.HowOftenTaken, PatientId = GeneralDeclaration.currentSelectedPatientId, BPMeasurementId = bpMeasurementId
            }).ToList();
        }

        /// <summary>
        /// chAddEditGlucoseMeasurements.GetValuesFromUserControl in add mode with mg/dL ticked, saved as
        /// btnSave_Click saves it.
        /// </summary>
        public static string AddInMgDl(DateTime date, TimeSpan time, decimal mgdl, SettingsGlucoseTimeBlocks block = SettingsGlucoseTimeBlocks.Breakfast, GlucoseMealTiming marking = GlucoseMealTiming.Pre, List<MeasurementMedicationRef> medication = null)
        {
            // The mmol/L value is converted from mg/dL, and the duration setting is found by the
            // block's name.
            var measure = new GlucoseMeasurement
            {
                PatientId = GeneralDeclaration.currentSelectedPatientId, MeasurementDate = date, MeasurementTime = new DateTime() + time,
                Unit = GlucoseUnit.mg_dL.ToString(), SugarLevelMgDL = mgdl, SugarLevelMMOLL = GeneralMethods.ConvertMGDLtoMMOL(mgdl),
                IncludeInGraph = true, Marking = Convert.ToInt16(marking), Comment = "", IsAddedManually = true, RevisionCount = 1,
                DeviceClassDurationSettingId = GeneralDeclaration.DurationSettingsForCurrentUser.Single(d => d.Duration == block.ToString()).DeviceClassDurationSettingID,
                MeasurementMedicationRefToInsert = medication ?? new List<MeasurementMedicationRef>()
            };
            measure.Source = Source(TablePrefix.GLM, MedicationTableList.GlucoseMeasurement);
            // Returns the service's answer string.
            return new GlucoseMeasurementService().InsertManualGlucoseMeasurement(measure);
        }

        /// <summary>
        /// chAddEditScaleMeasurement.GetValuesFromUserControl (metric, weight and body fat typed), completed as
        /// btnSave_Click does in add mode.
        /// </summary>
        public static ScaleMeasurement ScaleByHand(DateTime date, TimeSpan time, decimal kg, decimal? bodyFat)
        {
            // Weight in pounds is converted from kilograms, and BMI uses the chosen user's height,
            // rounded to one decimal. Bone, water and muscle fields are zero.
            var measure = new ScaleMeasurement
            {
                MeasurementDate = date, MeasurementTime = new DateTime().Add(time), Comment = "", IncludeInGraph = true,
                WeightKg = kg, WeightPound = HelperMethods.ConvertToDecimal(GeneralMethods.ConvertKgToPound((double)kg, true)),
                BoneMassKg = 0, BoneMassPound = 0, BodyFatPct = bodyFat, BodyFatPctLower = 0, BodyFatPctUpper = 0, WaterPct = 0,
                MusclePct = 0, MusclePctUpper = 0, MusclePctLower = 0,
                BMI = Math.Round(GeneralMethods.CalculateBMIOnMetricMeasurement(kg, GeneralDeclaration.currentPatientDetails.HeightCm), 1),
                IsAddMode = true, UpdatedDate = DateTime.Now, PatientId = GeneralDeclaration.currentSelectedPatientId,
                MeasurementMedicationRefToInsert = new List<MeasurementMedicationRef>(),
                IsAddedManually = true, IsUpdatedManually = false, RevisionCount = 1
            };
            measure.Source = Source(TablePrefix.SCM, MedicationTableList.ScaleMeasurement);
            // Returned unsaved, so the caller decides how to save it.
            return measure;
        }

        /// <summary>chAddEditASMeasurement.GetValuesToSave in add mode, completed and saved as btnSave_Click does.</summary>
        public static string AddActivity(DateTime date, int hour, int walked, int run, int normalMinutes, int intensiveMinutes)
        {
            // The hour goes onto the default date, and minutes become seconds; for example, 30
            // minutes is stored as 1800.
            var entry = new ASMeasurementDetails
            {
                MeasurementDate = date, MeasurementTime = new DateTime().Date.AddHours(hour),
                NormalDuration = normalMinutes * 60, IntensiveDuration = intensiveMinutes * 60, StepWalked = walked, StepRun = run,
                Comment = "", PatientID = GeneralDeclaration.currentSelectedPatientId, IncludeInGraph = true,
                IsAddedManually = true, RevisionCount = 1, MeasurementMedicationRefToInsert = new List<MeasurementMedicationRef>()
            };
            // The counter is read from the user's ASMeasurementDetails identity row.
            entry.Source = Source(TablePrefix.ASD, MedicationTableList.ASMeasurementDetails);
            // The tests read "1" as success and a duplicate message when an entry already exists
            // for the same date and hour.
            return new ASMeasurementService().InsertManualASMeasurement(entry);
        }

        /// <summary>chSleepEditData.GetValuesFromUserControl and btnSave_Click in add mode.</summary>
        public static string AddSleep(DateTime date, int hours, int awakeMinutes, int minutes = 0, int lightMinutes = 0)
        {
            var service = new SleepMeasurementsService();
            // TotalSleep and DeepSleep both take the hours and minutes, Awake takes the awake
            // minutes, and LightSleep is stored as given.
            var measurement = new SleepMaster
            {
                PatientId = GeneralDeclaration.currentSelectedPatientId,
                Date = date,
                TotalSleep = service.convertHourMinuteToMinutes(hours, minutes),
                Awake = service.convertHourMinuteToMinutes(0, awakeMinutes),
                GoalSleep = GeneralDeclaration.GoalSleep,
                IncludeInGraph = true,
                DeepSleep = service.convertHourMinuteToMinutes(hours, minutes),
                LightSleep = lightMinutes,
                Comment = "",
                MeasurementMedicationRefToInsert = new List<MeasurementMedicationRef>(),
                IsAddedManually = true,
                IsUpdatedManually = false,
                Revision = 1
            };
            measurement.Source = Source(TablePrefix.SLM, MedicationTableList.SleepMaster);
            // Saved with the source built from the SleepMaster identity row.
            return service.InsertMeasurementsSingle(measurement, true);
        }

        /// <summary>chPulseOximeterEditData.GetValuesFromUserControl in add mode.</summary>
        public static PulseOximeter OximeterReading(DateTime date, TimeSpan start, TimeSpan end, int spo2Average, int pulseAverage)
        {
            // Start and end fall on the same date. Duration is built from the hours and minutes of
            // end minus start, and SpO2 spans the average minus 2 to plus 1; for example, 96 gives
            // 94 to 97.
            return new PulseOximeter
            {
                PatientId = GeneralDeclaration.currentSelectedPatientId,
                MeasurementDate = date,
                MeasurementTime = new DateTime().Add(start),
                StartDate = date,
                EndDate = date,
                StartTime = new DateTime().Add(start),
                EndTime = new DateTime().Add(end),
                Duration = new PulseOximeterService().convertHourMinuteToMinutes((end - start).Hours, (end - start).Minutes),
                SPO2MaxVal = spo2Average + 1,
                SPO2MinVal = spo2Average - 2,
                SPO2AvgVal = spo2Average,
                PulseAvgVal = pulseAverage,
                Comment = "",
                IncludeInGraph = true,
                MeasurementMedicationRefToInsert = new List<MeasurementMedicationRef>(),
                IsAddedManually = true,
                IsUpdatedManually = false,
                Revision = 1
            };
        }

        /// <summary>chPulseOximeterEditData.btnSave_Click in add mode.</summary>
        public static string AddOximeterReading(DateTime date, TimeSpan start, TimeSpan end, int spo2Average, int pulseAverage, bool includeInGraph = true)
        {
            PulseOximeter measurement = OximeterReading(date, start, end, spo2Average, pulseAverage);
            measurement.IncludeInGraph = includeInGraph;
            // The duration setting is chosen from the start time for the pulse oximeter class.
            measurement.DeviceClassDurationSettingId = HelperMethods.GetDeviceClassDurationSettingId(measurement.MeasurementTime, (int)DeviceClassName.PulseOximeter, measurement.PatientId);
            measurement.Source = Source(TablePrefix.POM, MedicationTableList.POMeasurements);
            // Saved with the source built from the POMeasurements identity row.
            return new PulseOximeterService().InsertPulseOximeterManual(measurement, true);
        }

        /// <summary>chAddEditPulse.GetValuesFromUserControl in add mode (activity pulse; type 2 a resting rate of average).</summary>
        public static PulseMeasurements PulseReading(DateTime date, TimeSpan start, TimeSpan end, int average, int type = 1)
        {
            // Type 2 stores only the resting rate. Other types get min, max and average; for
            // example, 80 gives 70, 95 and 80.
            bool resting = type == 2;
            return new PulseMeasurements
            {
                PatientId = GeneralDeclaration.currentSelectedPatientId,
                MeasurementDate = date,
                StartTime = date.Add(start),
                EndTime = date.Add(end),
                Duration = new PulseService().convertHourMinuteToMinutes((end - start).Hours, (end - start).Minutes),
                PulseMin = resting ? 0 : average - 10,
                PulseMax = resting ? 0 : average + 15,
                PulseAverage = resting ? 0 : average,
                RestingHeartRate = resting ? average : 0,
                Type = type,
                Comment = "",
                IncludeInGraph = true,
                MeasurementMedicationRefToInsert = new List<MeasurementMedicationRef>(),
                IsAddedManually = true,
                IsUpdatedManually = false,
                Revision = 1
            };
        }

        /// <summary>chAddEditPulse.btnSave_Click in add mode.</summary>
        public static string AddPulseReading(DateTime date, TimeSpan start, TimeSpan end, int average, int type = 1, bool includeInGraph = true)
        {
            PulseMeasurements measurement = PulseReading(date, start, end, average, type);
            measurement.IncludeInGraph = includeInGraph;
            measurement.DeviceClassDurationSettingId = HelperMethods.GetDeviceClassDurationSettingId(measurement.MeasurementTime, (int)DeviceClassName.Pulse, measurement.PatientId);
            measurement.Source = Source(TablePrefix.PUM, MedicationTableList.PulseMeasurements);
            // Saved with the source built from the PulseMeasurements identity row.
            return new PulseService().InsertPulseManual(measurement, true);
        }

        /// <summary>
        /// chAddEditTemperatureMeasurement.GetValuesFromUserControl in add mode with Fahrenheit ticked; the edit
        /// test changes what differs.
        /// </summary>
        public static TemperatureMeasurement InFahrenheit(DateTime date, TimeSpan time, decimal fahrenheit)
        {
            // Here MeasurementTime carries the date as well. Celsius is (°F − 32) × 5 / 9 rounded
            // to two places; for example, 100.4 gives 38.00.
            return new TemperatureMeasurement
            {
                MeasurementDate = date,
                MeasurementTime = date.Add(time),
                Comment = "",
                IncludeInGraph = true,
                IsAddedManually = true,
                MeasurementType = (int)TemperatureMeasurementType.FOREHEAD,
                IsNewRecord = true,
                Fahrenheit = fahrenheit,
                Celsius = Math.Round(((fahrenheit - 32) * 5) / 9, 2),
                IsAddMode = true,
                UpdatedDate = DateTime.Now,
                PatientId = GeneralDeclaration.currentSelectedPatientId,
                MeasurementMedicationRefToInsert = new List<MeasurementMedicationRef>()
            };
        }

        /// <summary>chAddEditTemperatureMeasurement.btnSave_Click in add mode.</summary>
        public static string AddInFahrenheit(DateTime date, TimeSpan time, decimal fahrenheit)
        {
            TemperatureMeasurement measure = InFahrenheit(date, time, fahrenheit);
            measure.Source = Source(TablePrefix.TEM, MedicationTableList.TemperatureMeasurements);
            // The source is added only at save time, so InFahrenheit alone gives an unsaved
            // reading without one.
            return new TemperatureService().InsertTemperatureMeasurementSingle(measure);
        }
    }
}
