/*
 * Serves as the patient service layer over UserRepository, and most of its methods pass their
 * arguments straight through and return the repository's result. A single UserRepository field is
 * created with each PatientService instance and shared by most of the methods in this part of the
 * class. Real work is done in three places. Patient reads work out a three-state IsEmailVarified
 * flag from the patient's associated emails. InsertPatient creates the patient and then writes the
 * dependent rows keyed by the new id. GetDefaultUserDevicesByPatientID turns device class images
 * into full image paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MilaBex.Core.Entity;
using MilaBex.Data;
using MilaBex.Core;
using static MilaBex.Core.Enums;
using Devices = MilaBex.Core.Entity.Devices;
using UserInRole = MilaBex.Core.Entity.UserInRole;
using System.Security.Cryptography;
using System.Security;
using System.Data;
using System.Security.Policy;
using Newtonsoft.Json;


namespace MilaBex.Service
{
    public partial class PatientService
    {
        /// <summary>
        /// Shared by the methods in this part of the class. UpdatePatientAssociatedEmail in the
        /// other part replaces it with a new UserRepository, and every later call on the same
        /// instance then uses the new one.
        /// </summary>
        private UserRepository userRepository = new UserRepository();
        
        public List<Patient> SelectPatient()
        {
            return userRepository.SelectPatient();
        }

        /// <summary>
        /// Never returns null: when no patient is found, an empty Patient is returned, so callers
        /// must look at its fields to tell it is missing. IsEmailVarified has three states. It is
        /// null when there are no associated emails. It is true only when a primary entry exists
        /// and is verified. It is false when there is no primary entry or the primary entry is
        /// unverified.
        /// </summary>
        public Patient SelectPatientByID(int patientId)
        {
            var patient = userRepository.SelectPatientByID(patientId);
            if (patient != null && patient.AssociatedEmailsDictionary!= null && patient.AssociatedEmailsDictionary.Count>0)
            {
                // Only entries flagged IsPrimary count here, and if several are flagged the first
                // one enumerated is used.
                var UserEmails = patient.AssociatedEmailsDictionary.Where(t => t.Value.IsPrimary).Select(t => t.Value).FirstOrDefault();
                patient.IsEmailVarified = UserEmails != null && UserEmails.IsEmailVerified;
            }
            else
            {
                // Only a null patient is replaced. A found patient with a null or empty email
                // dictionary keeps its data and only has its flag cleared.
                if (patient == null)
                    patient = new Patient();
                patient.IsEmailVarified = null;
            }
            
            return patient;
        }

        public List<Patient> SelectPatientFullName()
        {
            var allPatientDetails = userRepository.SelectPatientFullName();
            // The flag is set on the objects returned by the repository, and the same list is
            // handed back.
            foreach (var item in allPatientDetails)
            {
                if (item.AssociatedEmailsDictionary != null && item.AssociatedEmailsDictionary.Count > 0)
                {
                    var UserEmails = item.AssociatedEmailsDictionary.Where(t=>t.Value.Email.Equals(item.Email)).Select(t => t.Value).FirstOrDefault();
                    item.IsEmailVarified = UserEmails != null && UserEmails.IsEmailVerified;
                }
                else
                {
                    item.IsEmailVarified = null;
                }

            }
            return allPatientDetails;
        }

        /// <summary>
        /// Creates the patient and then the default rows that depend on its id. The order is: the
        /// identity counters, the optional profile picture, glucose settings, device durations,
        /// activity sensor settings, temperature settings, the diary filter and, only under a
        /// condition, the HealthVault URLs. Only the patient id is returned. The results of the
        /// dependent inserts are not checked. The glucose, temperature, duration and activity
        /// sensor objects passed in are changed, because each one gets the new PatientId.
        /// </summary>
        public int InsertPatient(Patient patient, GlucoseSettings glucoseSettings, List<DeviceClassDurationSettings> deviceClassDurationSettings, ASSettings activitySensorSettings, HVOnlineStorage hvOnlineStorage, DiaryFilter DiaryFilterSettings, TemperatureSettings temperatureSettings)
        {
            SettingsRepository settingsRepository = new SettingsRepository();
            DiaryRepository diaryRepository = new DiaryRepository();
            TemperatureRepository temperatureRepository = new TemperatureRepository();
            int PatientId = userRepository.InsertPatient(patient);
            // A returned id of 0 is treated as a failed insert. Nothing else is written in that
            // case, and 0 is returned to the caller.
            if (PatientId != 0)
            {
                // The last-used identity rows must exist before the profile picture is built,
                // because its Source counter is read back through GetLastUsedIdentity for this
                // patient.
                int LastUsedId = userRepository.InsertLastUsedIdentity(GeneralMethods.GenerateLastUsedIdentityForAllTables(PatientId));

                glucoseSettings.PatientId = PatientId;
                temperatureSettings.PatientId = PatientId;

                // A profile picture row is written only when the patient carries a local image.
                if (patient.LocalProfileImage != null)
                {
                    Core.Entity.UserProfilePicture UserProfilePicture = new UserProfilePicture();
                    UserProfilePicture.PatientId = PatientId;
                    UserProfilePicture.ImageData = patient.LocalProfileImage;
                    // The Source counter is read from the last-used identity entry keyed by
                    // MedicationTableList.TemperatureSettings, even though the table prefix passed
                    // is UPP.
                    UserProfilePicture.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), patient.DeviceId, TablePrefix.UPP.ToString(), new CommonRepository().GetLastUsedIdentity(PatientId, MedicationTableList.TemperatureSettings.ToString()).Counter);
                    userRepository.InsertUserProfilePicture(UserProfilePicture);
                }
                int id = userRepository.InsertGlucoseSettings(glucoseSettings);


                // Every duration entry is stamped with the new patient id in place before the bulk
                // insert. An empty list reaches InsertDeviceDuration as an empty list.
                foreach (DeviceClassDurationSettings deviceClassDuration in deviceClassDurationSettings)
                    deviceClassDuration.PatientId = PatientId;

                int ds_id = userRepository.InsertDeviceDuration(deviceClassDurationSettings);

                activitySensorSettings.PatientID = PatientId;

                int asid = userRepository.InsertActivitySensorSettings(activitySensorSettings);

                int ts_id = temperatureRepository.InsertTemperatureSettings(temperatureSettings);

                // The diary filter is stored both as the object and as its Newtonsoft JSON string.
                // A null DiaryFilterSettings serialises to the text "null".
                DiaryFilterJsonData FilterJsonData = new DiaryFilterJsonData();
                FilterJsonData.PatientId = PatientId;
                FilterJsonData.UserFilterData = DiaryFilterSettings;
                FilterJsonData.FilterData = JsonConvert.SerializeObject(DiaryFilterSettings);
                string filterId = diaryRepository.InsertDiaryFilterData(FilterJsonData);

                // The caller's hvOnlineStorage is written only when the stored ShellURL and
                // HealthServiceURL are both null or empty. If either one is already set, the
                // values passed in are not used.
                HVOnlineStorage hVURLs = settingsRepository.GetHealthVaultURLsOfSelectedRegion();
                if (String.IsNullOrEmpty(hVURLs.ShellURL) && String.IsNullOrEmpty(hVURLs.HealthServiceURL))
                {
                    int hvo_id = userRepository.UpdateHealthVaultURLsBasedOnSelectedRegion(hvOnlineStorage);
                }
            }
            return PatientId;
        }

        public int UpdatePatient(Patient patient)
        {
            return userRepository.UpdatePatient(patient);
        }

        public int UpdatePatientPassword(int patientId, string password)
        {
            return userRepository.UpdatePatientPassword(patientId, password);
        }

        public int UpdatePatientForLastAccess(int patientId)
        {
            return userRepository.UpdatePatientForLastAccess(patientId);
        }

        public int DeletePatient(int patientID)
        {
            return userRepository.DeletePatient(patientID);
        }

        public Patient SelectPatientByEmailId(string email)
        {
            return userRepository.SelectPatientByEmailId(email);

        }

        public int DeletefromPatientHistoryTable(int patientId)
        {
            return userRepository.DeletefromPatientHistoryTable(patientId);
        }

        public Patient SelectLastAccessedPatient()
        {
            return userRepository.SelectLastAccessedPatient();
        }

        /// <summary>
        /// patientId defaults to 0 and is passed to the repository unchanged.
        /// </summary>
        public bool CheckIfPatientIsDuplicate(string firstName, string lastName, int patientId = 0)
        {
            return userRepository.CheckIfPatientIsDuplicate(firstName, lastName, patientId);
        }

        #region DeviceClass Configuraion

        /// <summary>
        /// Starts from every device class. For a positive patientID, each class's Image is replaced
        /// by the image name of the patient's default device in that class. Every class image,
        /// whether changed or not, is then turned into a full path. The path uses the base name
        /// followed by imageSize's string form, with the png type. For example, the base name
        /// "meter" followed by imageSize is passed to GetFullImagePath.
        /// </summary>
        public List<DeviceClasses> GetDefaultUserDevicesByPatientID(int patientID, ImageSize imageSize)
        {
            List<DeviceClasses> deviceClasses = GetAllDeviceClasses();
            if (patientID > 0)
            {
                List<Devices> allDevices = GetAllDevices();
                List<UserDevices> userDevices = userRepository.GetUserDevicesByPatientID(patientID);
                // With a null user device list, every class keeps its catalog image.
                if (userDevices != null)
                {
                    // For each class, the patient's default user devices are joined to the device
                    // catalog on DeviceId and narrowed to devices of this class. The entry with
                    // the lowest UserDeviceId wins, and its ImageName is trimmed.
                    foreach (DeviceClasses deviceClass in deviceClasses)
                    {
                        //Get path of default device image
                        var image = userDevices.Where(userDevice => userDevice.IsDefault)
                                               .Join(allDevices, userDevice => userDevice.DeviceId, device => device.DeviceId, 
                                               (userDevice, device) => new
                                               {
                                                   userDevice = userDevice,
                                                   device = device
                                               }).Where(a => a.device.DeviceClassId == deviceClass.DeviceClassId)
                                               .OrderBy(a => a.userDevice.UserDeviceId).Select(a => a.device.ImageName.Trim())
                                               .ToList().FirstOrDefault();

                        // No match, or an empty name, leaves the class's catalog image in place.
                        if (!string.IsNullOrEmpty(image))
                            deviceClass.Image = image;
                    }
                }
            }

            // This runs whatever the patientID, so the callers always get full paths, including
            // for patientID of 0 or less.
            foreach (DeviceClasses deviceClass in deviceClasses)
            {
                deviceClass.Image = HelperMethods.GetFullImagePath(deviceClass.Image + imageSize, ImageType.png);
            }

            return deviceClasses;

        }

        public List<Devices> GetAllDevices()
        {
            return userRepository.GetAllDevices();
        }

        public List<DeviceClasses> GetAllDeviceClasses()
        {
            return userRepository.GetAllDeviceClasses();
        }

        public List<UserDevices> GetUserDevicesByDeviceClass(int patientId, int deviceClassID)
        {
            return userRepository.GetUserDevicesByDeviceClass(patientId, deviceClassID);
        }

        public List<UserDevices> GetAllUserDevices()
        {
            return userRepository.GetAllUserDevices();
        }

        public UserDevices GetDefaultUserDeviceByPatientIDForDeviceClasses(int patientId, int deviceClassID)
        {
            return userRepository.GetDefaultUserDeviceByPatientIDForDeviceClasses(patientId, deviceClassID);
        }

        public List<string> GetAllSelectedUserDevices()
        {
            return userRepository.GetAllSelectedUserDevices();
        }

        public int UpdateUserDevice(List<UserDevices> userDevices)
        {
            return userRepository.UpdateUserDevice(userDevices);
        }

        /// <summary>
        /// This method updates or inserts all User's chosen devices
        /// </summary>
        /// <param name="userDevices">List of UserDevice objects that needs to be Updated or inserted</param>
        /// <returns>int value returned by the repository</returns>
        public int UserDevicesInsertUpdate(List<UserDevices> userDevices)
        {
            return userRepository.UserDevicesInsertUpdate(userDevices);
        }

        public List<UserDevices> GetUserDevicesByPatientIDWithoutDefault(int patientId)
        {
            return userRepository.GetUserDevicesByPatientIDWithoutDefault(patientId);
        }

        public int DeletefromUserDevicesHistoryTable(int patientId)
        {
            return userRepository.DeletefromUserDevicesHistoryTable(patientId);
        }

        /// <summary>
        /// Unlike the neighbouring methods, this one returns nothing, so the repository's result
        /// does not reach the caller.
        /// </summary>
        public void InsertUpdateForUserInRole(List<UserInRole> lstUserInRole)
        { 
            userRepository.InsertUpdateForUserInRole(lstUserInRole);
        
        }
        #endregion

        #region DeviceClass Duration

        public int InsertDeviceDuration(List<DeviceClassDurationSettings> deviceClassDurationSettings)
        {
            return userRepository.InsertDeviceDuration(deviceClassDurationSettings);
        }


        public int UpdateDeviceDurations(List<DeviceClassDurationSettings> deviceClassDurationSettings)
        {
            return userRepository.UpdateDeviceDurations(deviceClassDurationSettings);
        }

        public List<DeviceClassDurationSettings> GetDeviceDurationSettingsByPatientIDAndDeviceClassId(int? patientID, int? deviceClassId)
        {
            return userRepository.GetDeviceDurationSettingsByPatientIDAndDeviceClassId(patientID, deviceClassId);
        }

        public List<DeviceClassDurationSettings> GetAllDeviceDurationSettings()
        {
            return userRepository.GetAllDeviceDurationSettings();
        }

        public int DeletefromDeviceDuartionSettingsHistoryTable(int patientId)
        {
            return userRepository.DeletefromDeviceDuartionSettingsHistoryTable(patientId);
        }

        #endregion

        #region Glucose Settings
        public int InsertGlucoseSettings(GlucoseSettings glucoseSettings)
        {
            return userRepository.InsertGlucoseSettings(glucoseSettings);
        }

        public int UpdateGlucoseSettings(GlucoseSettings glucoseSettings)
        {
            return userRepository.UpdateGlucoseSettings(glucoseSettings);
        }

        public GlucoseSettings SelectGlucoseSettingsByPatientID(int patientId)
        {
            return userRepository.SelectGlucoseSettingsByPatientID(patientId);
        }

        public List<GlucoseSettings> SelectAllGlucoseSettings()
        {
            return userRepository.SelectAllGlucoseSettings();
        }

        public int DeletefromGlucoseSettingsHistoryTable(int patientId)
        {
            return userRepository.DeletefromGlucoseSettingsHistoryTable(patientId);
        }

        #endregion

        #region Back Up

        public int DeleteDataForBackUp(int PatientID, string Path)
        {
            return userRepository.DeleteDataForBackUp(PatientID, Path);
        }

        public string GetBackUpDataOfSingleUser(string Path)
        {
            return userRepository.GetBackUpDataOfSingleUser(Path);
        }

        /// <summary>
        /// Deletes a patient by first and last name, not by id.
        /// </summary>
        public int DeletePatientForRestoreData(string FirstName, string LastName)
        {
            return userRepository.DeletePatientForRestoreData(FirstName, LastName);
        }

        #endregion


        public List<Patient> FindUsersWithMissingDetails()
        {
            return  userRepository.FindUsersWithMissingDetails();
        }

        public int UpdateMissingDetails(List<Patient> patients)
        {
            return userRepository.UpdateMissingDetails(patients);
        }

        #region ActivitySensor Settings

        public List<ASSettings> SelectAllActivitySensorSettings()
        {
            return userRepository.SelectAllActivitySensorSettings();
        }

        public ASSettings SelectASSettingsByPatientID(int patientId)
        {
            return userRepository.SelectASSettingsByPatientID(patientId);
        }

        public int InsertActivitySensorSettings(ASSettings activitySensorSettings)
        {
            return userRepository.InsertActivitySensorSettings(activitySensorSettings);
        }

        public int UpdateActivitySensorSettings(ASSettings activitySensorSettings)
        {
            return userRepository.UpdateActivitySensorSettings(activitySensorSettings);
        }

        public int DeletefromAsSettingsHistoryTable(int patientId)
        {
            return userRepository.DeletefromAsSettingsHistoryTable(patientId);
        }

        #endregion

        #region HealthVault Configuration

        public List<HVRequiredFields> GetHealthVaultInformationForAllUsers()
        {
            return userRepository.GetHealthVaultInformationForAllUsers();
        }

        public HVRequiredFields GetHealthVaultDataByFirstNameAndLastName(string FirstName, string LastName)
        {
            return userRepository.GetHealthVaultDataByFirstNameAndLastName(FirstName, LastName);
        }

        /// <summary>
        /// Writes the given URLs unconditionally. InsertPatient calls the same repository method
        /// only when no URLs are stored yet.
        /// </summary>
        public int UpdateHealthVaultURLsBasedOnSelectedRegion(HVOnlineStorage hvOnlineStorage)
        {
            return userRepository.UpdateHealthVaultURLsBasedOnSelectedRegion(hvOnlineStorage);
        }

        #endregion
     }
}
