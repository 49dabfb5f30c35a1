/*
 * Carries the synchronization side of PatientService. It reads patients, settings and user devices
 * for upload, and records sync history and detail status. It applies server responses through the
 * InsertUpdateSyncResponce methods and updates Source values and final identifiers. It also holds
 * account helpers such as the cloud password, the online-user check, the email lookup and the
 * profile picture. Most methods build their own local UserRepository, which hides the shared field
 * declared in the other part of the class. UpdatePatientAssociatedEmail instead replaces the
 * shared field. UpdateUserProfilePicture and SelectAllUserProfilePicture use whatever that field
 * holds at the time of the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MilaBex.Core.Entity;
using MilaBex.Data;
using MilaBex.Core;
using static MilaBex.Core.Enums;
using Devices = MilaBex.Core.Entity.Devices;
using System.Data;


namespace MilaBex.Service
{
    public partial class PatientService
    {
        /// <summary>
        /// The local repository hides the shared field, so these calls are not affected by any
        /// replacement of the field.
        /// </summary>
        public List<GlucoseSettings> SelectGlucoseSettingsforSynchronization(int patientId)
        {
            UserRepository userRepository = new UserRepository();
            return userRepository.SelectGlucoseSettingsforSynchronization(patientId);
        }

        public List<ASSettings> SelectASSettingsforSynchronization(int patientId)
        {
            UserRepository userRepository = new UserRepository();
            return userRepository.SelectASSettingsforSynchronization(patientId);
        }
        public List<DeviceClassDurationSettings> SelectDeviceClassDurationsettingsforSynchronization(int patientId)
        {
            UserRepository userRepository = new UserRepository();
            return userRepository.SelectDeviceClassDurationsettingsforSynchronization(patientId);
        }
        public List<UserDevices> SelectuserDevicesforSynchronization(int patientId)
        {
            UserRepository userRepository = new UserRepository();
            return userRepository.SelectuserDevicesforSynchronization(patientId);
        }
        public List<Patient> SelectPatientforSynchronization(int patientId)
        {
            UserRepository userRepository = new UserRepository();
            return userRepository.SelectPatientforSynchronization(patientId);
        }
        /// <summary>
        /// Returns the repository's int for the new history record. UpdatesynchronizationHistory
        /// later changes a record's status by a synchronizationHistoryId.
        /// </summary>
        public int InsertsynchronizationHistory(int patientId)
        {
            UserRepository userRepository = new UserRepository();
            return userRepository.InsertsynchronizationHistory(patientId);


        }
        public int UpdatesynchronizationHistory(int status, int synchronizationHistoryId)
        {
            UserRepository userRepository = new UserRepository();
            return userRepository.UpdatesynchronizationHistory(status, synchronizationHistoryId);
        }
        /// <summary>
        /// The detail methods follow the same pattern as the history methods: one insert per
        /// detail, or a list insert further below, and a status update by detail id.
        /// </summary>
        public int InsertsynchronizationHistoryDetail(SynchronizationHistoryDetails syncDetailHistory)
        {
            UserRepository userRepository = new UserRepository();
            return userRepository.InsertsynchronizationHistoryDetail(syncDetailHistory);
        }
        public int UpdatesynchronizationHistoryDetail(int status, int synchronizationHistoryDetailId)
        {
            UserRepository userRepository = new UserRepository();
            return userRepository.UpdatesynchronizationHistoryDetail(status, synchronizationHistoryDetailId);

        }
        /// <summary>
        /// Takes no patient id, so the date returned is not filtered by patient here.
        /// </summary>
        public DateTime GetLastSyncdate()
        {
            UserRepository userRepository = new UserRepository();
            return userRepository.GetLastSyncdate();
        }
        /// <summary>
        /// The InsertUpdateSyncResponce methods each pass one entity list to the repository and
        /// return its list of ints unchanged.
        /// </summary>
        public List<int> InsertUpdateSyncResponceforDeviceDurationSettings(
                    List<DeviceClassDurationSettings> devicesettingsData)
        {
            UserRepository userRepository = new UserRepository();
            return userRepository.InsertUpdateSyncResponceforDeviceDurationSettings(devicesettingsData);

        }


        public List<int> InsertUpdateSyncResponceforasSettings(List<ASSettings> assettingsData)
        {
            UserRepository userRepository = new UserRepository();
            return userRepository.InsertUpdateSyncResponceforasSettings(assettingsData);
        }
        public List<int> InsertUpdateSyncResponceforglucoseSettings(List<GlucoseSettings> glucosesettingsData)
        {
            UserRepository userRepository = new UserRepository();
            return userRepository.InsertUpdateSyncResponceforglucoseSettings(glucosesettingsData);

        }
        public List<int> InsertUpdateSyncResponceforpatient(List<Patient> patientData)
        {
            UserRepository userRepository = new UserRepository();
            return userRepository.InsertUpdateSyncResponceforpatient(patientData);
        }
        public int UpdatePatientForDeviceId(int patientId, string deviceId)
        {
            UserRepository userRepository = new UserRepository();
            return userRepository.UpdatePatientForDeviceId(patientId, deviceId);

        }
        /// <summary>
        /// Updates the patient's final identifier first. After that it updates the Source of each
        /// default settings group the patient object carries, always keyed by
        /// patientData.PatientID. A null group is skipped, so only the groups that are present are
        /// touched.
        /// </summary>
        public void UpdateSourceForDefaultSettings(Patient patientData)
        {
            UserRepository userRepository = new UserRepository();
            userRepository.UpdatePatientForFinalIdentifier(patientData);

            if (patientData.DeviceClassDurationSetting != null)
                userRepository.UpdateDeviceDurationsForSource(patientData.DeviceClassDurationSetting, patientData.PatientID);

            if (patientData.GlucoseSettings != null)
                userRepository.UpdateGlucoseSettingsForSource(patientData.GlucoseSettings, patientData.PatientID);

            if (patientData.ActivitySensorSettings != null)
                userRepository.UpdateActivitySensorSettingsForSource(patientData.ActivitySensorSettings, patientData.PatientID);

            if (patientData.TemperatureSettings != null)
                userRepository.UpdateTempratureSettingsForSource(patientData.TemperatureSettings, patientData.PatientID);

            if (patientData.UserProfilePicture != null)
                userRepository.UpdateUserProfilePictureForSource(patientData.UserProfilePicture, patientData.PatientID);

            // Settings are handed to SettingsRepository without a null check, unlike the groups
            // above, so a null Settings value is left to that repository to handle.
            SettingsRepository settingsRepository = new SettingsRepository();
            settingsRepository.UpdateSettingsForSource(patientData.Settings);

        }
        public List<int> InsertUpdateSyncResponceforuserDevices(List<UserDevices> userDevicesData)
        {
            UserRepository userRepository = new UserRepository();
            return userRepository.InsertUpdateSyncResponceforuserDevices(userDevicesData);

        }
        /// <summary>
        /// The result is a Guid read from the patient's record, the same final identifier that
        /// UpdatePatientFinalIdentifierByPatientID and UpdateSourceForDefaultSettings write.
        /// </summary>
        public Guid Selectfinalidentifierforcurrentuser(int patientId)
        {
            UserRepository userRepository = new UserRepository();
            return userRepository.Selectfinalidentifierforcurrentuser(patientId);
        }
        public List<int> InsertUpdateDevice(List<Devices> allDevices)
        {
            UserRepository userRepository = new UserRepository();
            return userRepository.InsertUpdateDevice(allDevices);
        }
        /// <summary>
        /// Takes the whole list in one repository call instead of calling
        /// InsertsynchronizationHistoryDetail once per item.
        /// </summary>
        public int InsertsynchronizationHistoryDetailList(List<SynchronizationHistoryDetails> syncDetailHistoryLst)
        {
            UserRepository userRepository = new UserRepository();
            return userRepository.InsertsynchronizationHistoryDetailList(syncDetailHistoryLst);
        }
        public int DeleteSynchronizationQueueByPatientID(int patientId)
        {
            UserRepository userRepository = new UserRepository();
            return userRepository.DeleteSynchronizationQueueByPatientID(patientId);
        }

        public List<DeviceClassDurationSettings> GetDeviceDurationSettingsByPatientID(int? patientID)
        {
            UserRepository userRepository = new UserRepository();
            return userRepository.GetDeviceDurationSettingsByPatientID(patientID);
        }

        public ClientCallDetails GetWEBAPIAccessDetailsByPatientID(int patientId)
        {
            UserRepository userRepository = new UserRepository();
            return userRepository.GetWEBAPIAccessDetailsByPatientID(patientId);
        }

        public int UpdatePatientFinalIdentifierByPatientID(int patientID)
        {
            UserRepository userRepository = new UserRepository();
            return userRepository.UpdatePatientFinalIdentifierByPatientID(patientID);
        }

        /// <summary>
        /// This method updates the cloud password of the patient with respect to PatientID
        /// </summary>
        /// <param name="cloudPassword">New cloudpassword</param>
        /// <param name="PatientID">PatientID of the user</param>
        /// <returns>int value</returns>
        public int UpdatePatientCloudPassword(string cloudPassword, int PatientID)
        {
            UserRepository userRepository = new UserRepository();
            return userRepository.UpdatePatientCloudPassword(cloudPassword, PatientID);
        }

        public string[] GetPatientDeviceID(int PatientID)
        {
            UserRepository userRepository = new UserRepository();
            return userRepository.GetPatientDeviceID(PatientID);
        }

        /// <summary>
        /// This method return if a patient is online user or offline user.
        /// </summary>
        /// <param name="patientID">PatientID of the user</param>
        /// <returns>Boolean value</returns>
        public bool IsPatientOnlineUser(int patientID)
        {
            UserRepository userRepository = new UserRepository();
            return userRepository.IsPatientOnlineUser(patientID);
        }

        /// <summary>
        /// This method is for checking if user is already registered
        /// </summary>
        /// <returns>bool value indicating whether user is present in database or not</returns>
        public bool IsUserAlreadyExists(string email)
        {
            // Loads every patient and checks each one's associated email entries. The patient's
            // own Email property is not compared. The comparison is ordinal and case-sensitive,
            // and the method returns true at the first match. A null or empty patient list gives
            // false, as does a patient whose dictionary is null. The work grows with the number of
            // patients and emails.
            var userRepository = new UserRepository();
            var list = userRepository.GetAllPatientList();
            if (list != null && list.Count > 0)
            {
                foreach (var patient in list)
                {
                    // A count of at least one is the same as any entry matching.
                    if (patient.AssociatedEmailsDictionary != null && patient.AssociatedEmailsDictionary.Where(t => t.Value.Email.Equals(email)).ToList().Count >= 1)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public void UpdatePatientAssociatedEmail(string associatedEmail, int patientId)
        {
            // Assigns to the shared field, not to a local variable. From here on,
            // UpdateUserProfilePicture and SelectAllUserProfilePicture on this instance use this
            // new repository.
            userRepository = new UserRepository();
            userRepository.UpdatePatientAssociatedEmail(associatedEmail, patientId);
        }

        public int UpdateUserProfilePicture(UserProfilePicture UserProfilePicture)
        {
            // Uses the shared field, unlike most methods in this part of the class.
            return userRepository.UpdateUserProfilePicture(UserProfilePicture);
        }

        #region User Profile Pic Service Layer
        /// <summary>
        /// This method is for selecting all UserProfilePictures
        /// </summary>
        /// <returns>Return list of UserProfilePicture</returns>
        public List<UserProfilePicture> SelectAllUserProfilePicture()
        {
            return userRepository.SelectAllUserProfilePicture();
        }

        /// <summary>
        /// This method is for getting UserProfilePictureCollection and calling repository insert method and return List of int
        /// </summary>
        /// <param name="userProfilePictureData">List of UserProfilePictureData</param>
        /// <returns>List of int</returns>
        public List<int> InsertUpdateSyncResponceforUserProfilePicture(List<UserProfilePicture> userProfilePictureData)
        {
            UserRepository userRepository = new UserRepository();
            return userRepository.InsertUpdateSyncResponceforUserProfilePicture(userProfilePictureData);
        }

        /// <summary>
        /// This method used for Select the Selected patient Image by PatientId in bytes
        /// </summary>
        /// <returns>Image data in bytes</returns>
        public Byte[] SelectUserProfilePictureByPatientId(int patientId)
        {
            // The new UserProfilePicture is replaced straight away by the repository result.
            // Returns the stored image bytes, or null when the patient has no picture row. The
            // second argument to the repository is false.
            UserProfilePicture userProfilePicture = new UserProfilePicture();
            UserRepository userRepository = new UserRepository();
            userProfilePicture = userRepository.SelectUserProfilePictureByPatientId(patientId, false);
            if (userProfilePicture != null)
                return userProfilePicture.ImageData;
            else
                return null;
        }

        #endregion

    }
}
