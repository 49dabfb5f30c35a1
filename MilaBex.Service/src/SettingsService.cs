/*
 * Exposes settings and per-patient sync-settings operations by forwarding each call, unchanged, to
 * a SettingsRepository and returning its result as is. Every method builds its own repository
 * instance, so the service keeps no state between calls and needs no particular call order. No
 * argument is checked or altered here: null or out-of-range input reaches the repository exactly
 * as given, and any exception it throws passes straight through.
 */
using System.Collections.Generic;
using MilaBex.Core.Entity;
using MilaBex.Data;
namespace MilaBex.Service
{
    /// <summary>
    /// Holds no fields, so each method is independent of the others.
    /// </summary>
    public class SettingsService
    {
        public Settings SelectSettings()
        {
            // Creating a fresh repository per call means nothing made here outlives the call;
            // every method below repeats this, so a change to how the repository is built must be
            // made in each one.
            SettingsRepository _settingsRepository = new SettingsRepository();
            return _settingsRepository.SelectSettings();
        }

        public string GetApplicationVersion()
        {
            SettingsRepository _settingsRepository = new SettingsRepository();
            return _settingsRepository.GetApplicationVersion();
        }

        /// <summary>
        /// The integer result is returned untouched; its meaning is set by the repository, not
        /// here.
        /// </summary>
        public int UpdateSettings(Settings settings)
        {
            SettingsRepository _settingsRepository = new SettingsRepository();
            return _settingsRepository.UpdateSettings(settings);
        }

        public HVOnlineStorage GetHealthVaultURLsOfSelectedRegion()
        {
            SettingsRepository _settingsRepository = new SettingsRepository();
            return _settingsRepository.GetHealthVaultURLsOfSelectedRegion();
        }

        public int DeletefromSettingsHistoryTable(int patientId)
        {
            SettingsRepository _settingsRepository = new SettingsRepository();
            return _settingsRepository.DeletefromSettingsHistoryTable(patientId);
        }

        public List<Settings> SelectSettingsforsynchronization()
        {
            SettingsRepository _settingsRepository = new SettingsRepository();
            return _settingsRepository.SelectSettingsforsynchronization();
        }

        /// <summary>
        /// The whole list goes through in one call, and the repository's list of ints comes back
        /// unchanged; an empty or null list is not filtered here.
        /// </summary>
        public List<int> InsertUpdateSyncResponceforsettings(List<Settings> settingsData)
        {
            SettingsRepository _settingsRepository = new SettingsRepository();
            return _settingsRepository.InsertUpdateSyncResponceforsettings(settingsData);
        }

        /// <summary>
        /// Both strings are forwarded as given, and the true or false answer comes entirely from
        /// the repository.
        /// </summary>
        public bool IsValidVersionToRestoreDB(string ConnectionString, string supportVersion)
        {
            SettingsRepository _settingsRepository = new SettingsRepository();
            return _settingsRepository.IsValidVersionToRestoreDB(ConnectionString, supportVersion);
        }

        #region UserSyncSettings
        public UserSyncSettings SelectUserSyncSettingsByPatientID(int patientID)
        {
            SettingsRepository _settingsRepository = new SettingsRepository();
            return _settingsRepository.SelectUserSyncSettingsByPatientID(patientID);
        }
        public int InsertUserSyncSettings(UserSyncSettings userSyncSettings)
        {
            SettingsRepository _settingsRepository = new SettingsRepository();
            return _settingsRepository.InsertUserSyncSettings(userSyncSettings);
        }
        public int UpdateUserSyncSettings(UserSyncSettings userSyncSettings)
        {
            SettingsRepository _settingsRepository = new SettingsRepository();
            return _settingsRepository.UpdateUserSyncSettings(userSyncSettings);
        }
        public int InsertUserSyncSettingsHistory(UserSyncSettings userSyncSettings)
        {
            SettingsRepository _settingsRepository = new SettingsRepository();
            return _settingsRepository.InsertUserSyncSettingsHistory(userSyncSettings);
        }
        /// <summary>
        /// The patient id is not validated, so zero or negative values reach the repository as is.
        /// </summary>
        public int DeletefromUserSyncSettingTable(int patientId)
        {
            SettingsRepository _settingsRepository = new SettingsRepository();
            return _settingsRepository.DeletefromUserSyncSettingTable(patientId);
        }
        #endregion

    }
}
