/*
 * Provides the desktop client's shared helpers, which act mostly through the static
 * GeneralDeclaration state. Device-driver checks build a DriverInformation entry and open the
 * chInstallMissingDrivers dialog when HelperMethods reports the driver as absent. Settings,
 * device, lookup and medication loaders fill global caches that the per-patient helpers then
 * filter. Setup helpers copy and migrate the per-user database under LocalApplicationDataPath. The
 * web API helpers build HttpClient instances against EvmeriaHealthManagerCentralWebAPI, block on
 * each call with .Result, and report failure through return values,
 * GeneralDeclaration.IsRequestFailed or the error log.
 */
using MilaBex.Client;
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using MilaBex.Core.Utility;
using MilaBex.Service;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Devices = MilaBex.Core.Enums.Devices;

namespace MilaBex.Client.HelperClasses
{
    /// <summary>
    /// helper class to show things on UI 
    /// </summary>
    public class HelperClass
    {
        /// <summary>
        /// Shared service field that SelectSettingsForAllUsers, ResetDefaultSettings and
        /// GetUserDevicesForAllUsers each replace with a new PatientService before use, so no state
        /// carries over between calls; MigrateDiaryFilterData and LogINToAPI declare their own
        /// local PatientService instead.
        /// </summary>
        public PatientService patientService;
        /// <summary>
        /// Checks whether device drivers are installed and if no show missing driver information to user
        /// </summary>
        public void ShowMissingDriverInfo(DeviceClassName selectedDeviceClass)
        {

            string driverName = string.Empty;
            string driverPath = string.Empty;
            List<string> deviceNames = new List<string>();
            List<Devices> deviceIds = new List<Devices>();
            // For glucose meters the driver check runs only when BF800 is among the current user's
            // selected devices; any other glucose selection leaves the method without a dialog.
            if (selectedDeviceClass == DeviceClassName.BloodGlucoseMonitor)
            {
                if (GeneralDeclaration.UserDevicesForCurrentUser.FirstOrDefault(d => d.DeviceName == Devices.BF800.ToString() && d.IsSelected) != null)
                {
                    deviceNames.Add(Devices.BF800.ToString());
                    driverName = GeneralDeclaration.GLDriverName;
                    driverPath = GeneralDeclaration.CommonApplicationDataPath + "drivers\\" + GeneralDeclaration.gldriverFileName;
                }
                else
                    return;
            }
            else if (selectedDeviceClass == DeviceClassName.BloodPressureMonitor)
            {
                // Collects the selected blood pressure devices except BLM_9000, BCT200, AS500 and
                // BM75, so those four never raise the driver prompt; all remaining names share the
                // single BMDriverName driver and one dialog entry.
                var deviceNamesList = GeneralDeclaration.UserDevicesForCurrentUser.Where(d => d.DeviceClassId == (int)DeviceClassName.BloodPressureMonitor
                                    && d.DeviceName != Devices.BLM_9000.ToString() && d.DeviceName != Devices.BCT200.ToString() && d.DeviceName != Devices.AS500.ToString()
                                    && d.DeviceName != Devices.BM75.ToString() && d.IsSelected)
                                    .Select(d => d.DeviceName).ToList();
                // An empty match list returns early, so no driver check runs when only excluded
                // devices are selected. Any class other than glucose or blood pressure skips both
                // branches and reaches the check with an empty driver name and path.
                if (deviceNamesList != null && deviceNamesList.Any())
                {

                    foreach (var item in deviceNamesList)
                    {
                        string name = item;
                        deviceNames.Add(name);
                    }
                    driverName = GeneralDeclaration.BMDriverName;
                    driverPath = GeneralDeclaration.CommonApplicationDataPath + "drivers\\" + GeneralDeclaration.bpdriverFileName;
                }
                else
                    return;
            }
            // Both device branches feed this one check; the name passed is the configured driver
            // name for the class, not a device name.
            bool _isInstalled = HelperMethods.CheckIfDeviceDriversInstalled(driverName);
            //if drivers are not installed then show driver information to users
            if (!_isInstalled)
            {
                // The dialog receives a single DriverInformation that lists every device relying
                // on the missing driver, plus the installer path under the common application data
                // drivers folder.
                DriverInformation drivernfo = new DriverInformation();
                drivernfo.DeviceName = new List<string>();
                foreach (var item in deviceNames)
                {
                    string name = item;
                    drivernfo.DeviceName.Add(name);
                }
                drivernfo.DriverPath = driverPath;
                drivernfo.DriverName = driverName;
                var installMissingDrivers = new chInstallMissingDrivers();
                installMissingDrivers.missingDrivers = new List<DriverInformation>();
                installMissingDrivers.missingDrivers.Add(drivernfo);
                // missingDrivers must be assigned before FillData, which builds the dialog content
                // from it; ShowDialog is modal and blocks the caller until the user closes it.
                installMissingDrivers.FillData();
                installMissingDrivers.ShowDialog();
            }
        }

        /// <summary>
        /// Variant of ShowMissingDriverInfo used when a device checkbox changes: it ignores the
        /// user's stored device selections and builds the prompt from the device class alone, or
        /// from the given deviceID for blood pressure.
        /// </summary>
        public void ShowMissingDriverInfoOnCheckChange(DeviceClassName selectedDeviceClass, int deviceID = 0)
        {
            string driverName = string.Empty;
            string driverPath = string.Empty;
            var deviceNames = new List<string>();
            var deviceIds = new List<Devices>();

            if (selectedDeviceClass == DeviceClassName.BloodGlucoseMonitor)
            {
                // The glucose branch always names BF800, whatever glucose device was checked.
                deviceNames.Add(Devices.BF800.ToString());
                driverName = GeneralDeclaration.GLDriverName;
                driverPath = GeneralDeclaration.CommonApplicationDataPath + "drivers\\" + GeneralDeclaration.gldriverFileName;
            }
            else if (selectedDeviceClass == DeviceClassName.BloodPressureMonitor)
            {
                // Enum.ToObject accepts any integer, including values with no Devices member;
                // ToString then yields the number itself, for example "0" when the default
                // deviceID of 0 matches no member.
                Devices device = (Devices)Enum.ToObject(typeof(Devices), deviceID);
                deviceNames.Add(device.ToString());

                driverName = GeneralDeclaration.BMDriverName;
                driverPath = GeneralDeclaration.CommonApplicationDataPath + "drivers\\" + GeneralDeclaration.bpdriverFileName;
            }

            // Other device classes leave driverName and driverPath empty, so the check and any
            // dialog work with empty strings.
            bool _isInstalled = HelperMethods.CheckIfDeviceDriversInstalled(driverName);
            //if drivers are not installed then show driver information to users
            if (!_isInstalled)
            {
                DriverInformation drivernfo = new DriverInformation();
                drivernfo.DeviceName = new List<string>();
                foreach (var item in deviceNames)
                {
                    string name = item;
                    drivernfo.DeviceName.Add(name);
                }
                drivernfo.DriverPath = driverPath;
                drivernfo.DriverName = driverName;
                var installMissingDrivers = new chInstallMissingDrivers();
                installMissingDrivers.missingDrivers = new List<DriverInformation>();
                installMissingDrivers.missingDrivers.Add(drivernfo);
                installMissingDrivers.FillData();
                installMissingDrivers.ShowDialog();
            }
        }

        /// <summary>
        ///  Checks if error code is of type missing driver if yes then call ShowMissingDriverInfo()
        /// </summary>
        /// <param name="errorCode">ConnectionErrorCode</param>
        public void CheckForMissingDrivers(ConnectionErrorCode errorCode, DeviceClassName selectedDeviceClass)
        {
            // Only the NoDeviceDriverDetected code leads to the driver prompt; every other
            // connection error code returns without any action.
            if (errorCode == ConnectionErrorCode.NoDeviceDriverDetected)
                ShowMissingDriverInfo(selectedDeviceClass);
        }

        /// <summary>
        /// Checks whether the current user has any medication
        /// </summary>
        /// <returns>true if medications exist for current user</returns>
        public bool CheckIfMedicationExistsForCurrentUser()
        {
            // A null list and an empty list both count as no medication.
            if (GeneralDeclaration.masterMedicationsForCurrentUser != null && GeneralDeclaration.masterMedicationsForCurrentUser.Any())
                return true;
            else
                return false;
        }

        /// <summary>
        /// Shows rest indicator
        /// </summary>
        /// <param name="measurements">List<Measurements></param>
        public void ShowRestIndicator(List<Measurements> measurements)
        {
            // Only the global flag is set here; whatever screen reads IsRestIndicatorShow decides
            // how the indicator appears.
            GeneralDeclaration.IsRestIndicatorShow = true;
        }

        /// <summary>
        /// Create Health Vault Certificate On Exception 
        /// </summary>
        public void CreateHealthVaultCertificateOnException()
        {
            //Update current patient details
            GeneralDeclaration.currentPatientDetails.HV_ApplicationID = string.Empty;
            GeneralDeclaration.currentPatientDetails.HV_Email = string.Empty;
            GeneralDeclaration.currentPatientDetails.HV_IsProvisioned = false;
            GeneralDeclaration.currentPatientDetails.HV_PersonID = string.Empty;
            GeneralDeclaration.currentPatientDetails.HV_RecordID = string.Empty;
            // After the current patient's linkage fields are blanked, stored online-storage
            // information is removed for every user, not only the current one, so all profiles
            // must link again.
            var healthVaultService = new HealthVaultService();
            healthVaultService.RemoveHealthVaultInformationForAllUsers();
            GeneralDeclaration.HVPatientDetails = new List<HVRequiredFields>();
            // A fresh application GUID is generated and stored first, and only then is a new
            // HealthVaultClient created, so the client is built after the new ID is in
            // GeneralDeclaration.
            GeneralDeclaration.HV_ApplicationId = Guid.NewGuid();
            healthVaultService.CreateHealthVaultApplicationId(GeneralDeclaration.HV_ApplicationId);
            GeneralDeclaration.hvClientForCurrentUser = new HealthVaultClient();
        }

        #region User profile Settings

        /// <summary>
        /// Select all setting With detailes 
        /// </summary>
        public void SelectSettingsForAllUsers()
        {
            // Each cache gets a new list instance and then takes the reference the service
            // returns, so a null from a service leaves that cache null.
            GeneralDeclaration.GlucoseSettingsForAllUsers = new List<GlucoseSettings>();
            patientService = new PatientService();
            GeneralDeclaration.GlucoseSettingsForAllUsers = patientService.SelectAllGlucoseSettings();

            GeneralDeclaration.DurationSettingsForAllUsers = new List<DeviceClassDurationSettings>();
            // Durations are appended with AddRange rather than assigned, so a null from
            // GetAllDeviceDurationSettings throws ArgumentNullException.
            GeneralDeclaration.DurationSettingsForAllUsers.AddRange(patientService.GetAllDeviceDurationSettings());

            GeneralDeclaration.ASSettingsForAllUsers = new List<ASSettings>();
            GeneralDeclaration.ASSettingsForAllUsers = patientService.SelectAllActivitySensorSettings();

            TemperatureService temperatureService = new TemperatureService();
            GeneralDeclaration.TemperatureSettingsForAllUsers = new List<TemperatureSettings>();
            GeneralDeclaration.TemperatureSettingsForAllUsers = temperatureService.SelectAllTemperatureSettings();

            // The profile picture cache for every user is reloaded with a fresh PatientService
            // instance.
            patientService = new PatientService();
            GeneralDeclaration.UserProfilePictureForAllUsers = new List<UserProfilePicture>();
            GeneralDeclaration.UserProfilePictureForAllUsers = patientService.SelectAllUserProfilePicture();
        }

        /// <summary>
        /// Reset user profile settings by patient ID
        /// </summary>
        /// <param name="patientId"> Patient ID</param>
        /// <param name="settings"> Settings to reset </param>
        public void ResetDefaultSettings(int patientId, ResetSettings settings)
        {
            // Resets write defaults straight to storage through the service; the in-memory caches
            // only change once SelectSettingsForAllUsers runs at the end.
            patientService = new PatientService();
            switch (settings)
            {
                // Glucose reset replaces both the glucose thresholds and the glucose-specific
                // duration rows.
                case ResetSettings.GlucoseSettings:
                    var GlucosesSettings = GeneralMethods.CreateDefaultGlucoseSettings();
                    var deviceClassDurationSettings = new List<DeviceClassDurationSettings>();
                    deviceClassDurationSettings.AddRange(GeneralMethods.CreateDefaultDeviceClassDurationForGlucose());

                    patientService.UpdateGlucoseSettings(GlucosesSettings);
                    patientService.UpdateDeviceDurations(deviceClassDurationSettings);
                    break;
                // Blood pressure reset touches only the duration rows; it has no separate
                // threshold settings to reset.
                case ResetSettings.BPDurationSettings:
                    var deviceClassDurationSettings1 = new List<DeviceClassDurationSettings>();
                    deviceClassDurationSettings1.AddRange(GeneralMethods.CreateDefaultDeviceClassDurationForBloodPresure());
                    patientService.UpdateDeviceDurations(deviceClassDurationSettings1);
                    break;
                // AllSettings resets both glucose and blood pressure defaults.
                case ResetSettings.AllSettings:
                    var glucosesSettings1 = GeneralMethods.CreateDefaultGlucoseSettings();
                    var deviceClassDurationSettings2 = new List<DeviceClassDurationSettings>();
                    deviceClassDurationSettings2.AddRange(GeneralMethods.CreateDefaultDeviceClassDurationForGlucose());
                    deviceClassDurationSettings2.AddRange(GeneralMethods.CreateDefaultDeviceClassDurationForBloodPresure());

                    patientService.UpdateGlucoseSettings(glucosesSettings1);
                    patientService.UpdateDeviceDurations(deviceClassDurationSettings2);
                    break;
                // An unhandled ResetSettings value writes nothing, but the caches are still
                // reloaded afterward.
                default:
                    break;
            }

            //Re-select data
            SelectSettingsForAllUsers();
        }
        #endregion

        /// <summary>
        /// Get User Devices For All Users
        /// </summary>
        public void GetUserDevicesForAllUsers()
        {
            patientService = new PatientService();
            // Clear empties the existing list object in place, so any other reference to it also
            // sees an empty list, before the field is pointed at the service's new list.
            // AllUserDevices must be non-null here or Clear throws.
            GeneralDeclaration.AllUserDevices.Clear();
            GeneralDeclaration.AllUserDevices = patientService.GetAllUserDevices();
        }

        /// <summary>
        /// Asigned Value to static variable which are used in code instead of resource dictionary hardcorded values
        /// </summary>
        public void GetResourceDictionaryValues()
        {
            // The resource dictionary indexer returns null for an unknown key, so a missing entry
            // throws NullReferenceException on ToString. The values are copied once; if the
            // application's resources change later, these fields keep the old text until the
            // method runs again.
            GeneralDeclaration.GlucoseSugarLevelHigh = Application.Current.Resources["Glucose_SugarLevel_High"].ToString();
            GeneralDeclaration.GlucoseSugarLevelLow = Application.Current.Resources["Glucose_SugarLevel_Low"].ToString();
            GeneralDeclaration.ImageToolTipForSavedData = Application.Current.Resources["ScaleAllUserTransferredData_TTip_DataSaved"].ToString();
            GeneralDeclaration.ImageToolTipForViewDetails = Application.Current.Resources["ScaleAllUserTransferredData_TTip_ViewDetails"].ToString();
            GeneralDeclaration.ToolTipForManuallyAdded = Application.Current.Resources["Analysis_ToolTip_ManuallyAdded"].ToString();
            GeneralDeclaration.ToolTipForManuallyUpdated = Application.Current.Resources["Analysis_ToolTip_ManuallyUpdated"].ToString();
            GeneralDeclaration.DisplayStringForMorning = Application.Current.Resources["PatientDetail_CHK_Morning"].ToString();
            GeneralDeclaration.DisplayStringForDayTime = Application.Current.Resources["PatientDetail_CHK_Daytime"].ToString();
            GeneralDeclaration.DisplayStringForEvening = Application.Current.Resources["PatientDetail_CHK_Evening"].ToString();
            GeneralDeclaration.DisplayStringForNight = Application.Current.Resources["PatientDetail_CHK_Night"].ToString();
            GeneralDeclaration.Grade1Legend = Application.Current.Resources["DistributedAnalysis_LegendName_Grade1"].ToString();
            GeneralDeclaration.Grade2Legend = Application.Current.Resources["DistributedAnalysis_LegendName_Grade2"].ToString();
            GeneralDeclaration.Grade3Legend = Application.Current.Resources["DistributedAnalysis_LegendName_Grade3"].ToString();
            GeneralDeclaration.HighNormalLegend = Application.Current.Resources["DistributedAnalysis_LegendName_HighNormal"].ToString();
            GeneralDeclaration.NormalLegend = Application.Current.Resources["DistributedAnalysis_LegendName_Normal"].ToString();
            GeneralDeclaration.OptimalLegend = Application.Current.Resources["DistributedAnalysis_LegendName_Optimal"].ToString();
        }

        /// <summary>
        /// To Show Tooltip for shortcut images based on online storage ,whenever settings changes
        /// </summary>
        /// <param name="onlineStorage">String onlineStorage</param>
        /// <returns>Tooltip String</returns>
        internal static string GetToolTipForOnilineStorage(string onlineStorage, string Emailid)
        {
            // The base tooltip text is always the MainWindow_TT_HealthVault resource, and for the
            // HealthVault storage choice an extra block is appended to it.
            string toolTipText = Application.Current.Resources["MainWindow_TT_HealthVault"].ToString();
            if (onlineStorage == OnlineStorage.HealthVault.ToString())
            {
                var Tooltiptext = "";
                if (!string.IsNullOrEmpty(GeneralDeclaration.currentPatientDetails.HV_Email))
                {
                    Tooltiptext = Application.Current.Resources["Glucose_TIP_HealthVault1"].ToString();
                    // With a linked email, the first template gets a line break at [val2] and the
                    // email at [val3]; without one, the second template is used and those markers
                    // are not touched.
                    Tooltiptext = Tooltiptext.Replace("[val2]", "\n");
                    Tooltiptext = Tooltiptext.Replace("[val3]", GeneralDeclaration.currentPatientDetails.HV_Email);
                }
                else
                {
                    Tooltiptext = Application.Current.Resources["Glucose_TIP_HealthVault2"].ToString();
                }
                // The "[val]" marker cannot match inside "[val1]" because its closing bracket must
                // follow "val" directly, so the replacements below can run in either order. [val1]
                // becomes the ShellUrl app setting, which must exist or ToString throws.
                Tooltiptext = Tooltiptext.Replace("[val]", "\n");
                Tooltiptext = Tooltiptext.Replace("[val1]", ConfigurationManager.AppSettings["ShellUrl"].ToString());

                toolTipText += Tooltiptext;
            }
            else
            {
                // For any other storage choice the main window cursor is reset to the arrow and
                // the base text alone is returned.
                App.mainWindow.Cursor = Cursors.Arrow;
            }
            return toolTipText;
        }

        /// <summary>
        /// Get Lookup Details and save to AppSettings
        /// </summary>
        internal static void GetLookupDetails()
        {
            // Two of the three lookup loads are filtered by the current application culture, so
            // this must run again after a culture change for the texts to follow; the lookup
            // master list is loaded for all cultures.
            CommonService objServ = new CommonService();
            GeneralDeclaration.lstLookupDetails = objServ.GetAllLookupDetails(GeneralDeclaration.CurrentAppCulture);
            GeneralDeclaration.allLookupDetailsData = objServ.GetLookupDetails(GeneralDeclaration.CurrentAppCulture);
            GeneralDeclaration.allLookupMasterData = objServ.GetAllLookupMaster();
        }

        /// <summary>
        /// Sets FromDate and ToDate while loading patient details if current patient does not have measurements in current date range
        /// </summary>
        /// <param name="currentSelectedDevice"></param>
        public static void SetDate(DeviceClassName currentSelectedDevice)
        {
            // The list stays null for any device class not listed below, and the method then
            // changes nothing.
            List<DateTime> measurementDateList = null;
            if (currentSelectedDevice.Equals(DeviceClassName.BloodPressureMonitor))
            {
                measurementDateList = new List<DateTime>();
                MeasurementsService measurementService = new MeasurementsService();
                measurementDateList.AddRange(measurementService.SelectMeasurementDatesByPatientId(GeneralDeclaration.currentSelectedPatientId, true));
            }
            else if (currentSelectedDevice.Equals(DeviceClassName.DiagnosticScaleMonitor))
            {
                measurementDateList = new List<DateTime>();
                ScaleMeasurementService scaleMeasurementService = new ScaleMeasurementService();
                measurementDateList.AddRange(scaleMeasurementService.GetAllScaleMeasurementDatesByPatientId(GeneralDeclaration.currentSelectedPatientId, true));
            }
            else if (currentSelectedDevice.Equals(DeviceClassName.BloodGlucoseMonitor))
            {
                measurementDateList = new List<DateTime>();
                GlucoseMeasurementService glucoseMeasurementService = new GlucoseMeasurementService();
                measurementDateList.AddRange(glucoseMeasurementService.GetAllGlucoseMeasurementDateByPatientId(GeneralDeclaration.currentSelectedPatientId, true));
            }
            else if (currentSelectedDevice.Equals(DeviceClassName.ActivitySensor))
            {
                measurementDateList = new List<DateTime>();
                ASMeasurementService asMeasurementService = new ASMeasurementService();
                measurementDateList.AddRange(asMeasurementService.GetAllASMeasurementDatesByPatientID(GeneralDeclaration.currentSelectedPatientId, true));
            }
            else if (currentSelectedDevice.Equals(DeviceClassName.PulseOximeter))
            {
                measurementDateList = new List<DateTime>();
                PulseOximeterService pomeasurementService = new PulseOximeterService();
                measurementDateList.AddRange(pomeasurementService.GetAllPOMeasurementDatesByPatientID(GeneralDeclaration.currentSelectedPatientId, true));
            }

            //Set ToDate and FromDate based on measurement dates.
            if (measurementDateList != null && measurementDateList.Count > 0)
            {
                // The range is moved only when the current FromDate lies after the first date
                // returned. For example, with FromDate on 1 June and a first returned date of 10
                // May, ToDate becomes 10 May. The range is left alone when the list is empty or
                // FromDate is already on or before that date.
                if (GeneralDeclaration.FromDate > measurementDateList.First())
                {
                    GeneralDeclaration.dateSearchCriteria = DateSearchCriteria.SelectDate.ToString();
                    GeneralDeclaration.ToDate = measurementDateList.First();
                    // FromDate is recomputed from the new ToDate over the configured iDays span,
                    // the search criterion switches to SelectDate, and the preset date-range
                    // control is hidden.
                    GeneralDeclaration.FromDate = HelperMethods.GetFromDate(GeneralDeclaration.iDays, MilaBex.Core.GeneralDeclaration.ToDate);
                    App.ShowHideDateRange(false);
                }
            }
        }

        /// <summary>
        /// Selects medications and medication reference based on medication setting
        /// </summary>
        /// <param name="medicationType">MedicationDataType type of medication process.</param>
        public void SelectMedicationForAllUsers(MedicationDataType medicationType)
        {
            MedicationService medicationService = new MedicationService();
            // Every handled case reloads the user medication list. All also reloads medications
            // and references, while Medication and MedicationRef reload only their own part.
            switch (medicationType)
            {
                case MedicationDataType.All:
                    GeneralDeclaration.medicationsForAllUsers = medicationService.SelectAllMedication();
                    GeneralDeclaration.measurementMedicationRefForAllUsers = medicationService.SelectMeasurementMedicationRefs();
                    GeneralDeclaration.measurementUserMedicationForAllUser = medicationService.SelectAllUserMedication();
                    break;
                case MedicationDataType.Medication:
                    GeneralDeclaration.medicationsForAllUsers = medicationService.SelectAllMedication();
                    GeneralDeclaration.measurementUserMedicationForAllUser = medicationService.SelectAllUserMedication();
                    break;
                case MedicationDataType.MedicationRef:
                    GeneralDeclaration.measurementMedicationRefForAllUsers = medicationService.SelectMeasurementMedicationRefs();
                    GeneralDeclaration.measurementUserMedicationForAllUser = medicationService.SelectAllUserMedication();
                    break;
                default:
                    break;
            }
        }

        public void SelectMedicationAndMedicationRefByPatientId(int patientId)
        {
            // Filters the all-user caches filled by SelectMedicationForAllUsers, which must run
            // first; a null cache makes Where throw ArgumentNullException. The user medication
            // list is not filtered per patient here.
            GeneralDeclaration.masterMedicationsForCurrentUser = GeneralDeclaration.medicationsForAllUsers.Where(d => d.PatientId == patientId).ToList();
            GeneralDeclaration.measurementMedicationRefForCurrentUser = GeneralDeclaration.measurementMedicationRefForAllUsers.Where(d => d.PatientId == patientId).ToList();
        }

        #region Health Vault 
        /// <summary>
        /// To Check whether Internet connection available or not
        /// </summary>
        /// <returns>Returns true if internet connection available</returns>
        [System.Runtime.InteropServices.DllImport("wininet.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private extern static bool InternetGetConnectedState(ref System.Data.ConnectionState lpdwFlags, int dwReserved);

        /// <summary>
        /// Checks if network is available
        /// </summary>
        /// <returns>returns true if connected else false</returns>
        public bool IsConnectedToInternet()
        {
            // The flags variable only serves as the by-reference output slot that the wininet call
            // fills; its starting value is overwritten. The native bool result goes through a
            // string and back via ConvertToBoolean.
            ConnectionState flags = System.Data.ConnectionState.Open;
            var intenetConnectionStatus = InternetGetConnectedState(ref flags, 0);
            return HelperMethods.ConvertToBoolean(intenetConnectionStatus.ToString());
        }
        #endregion

        /// <summary>
        /// Used to do all datamigration for current user
        /// </summary>
        public void DataMigrationForCurrentUser()
        {
            //Create user directory if does not exists
            if (!Directory.Exists(GeneralDeclaration.LocalApplicationDataPath + "Database"))
                Directory.CreateDirectory(GeneralDeclaration.LocalApplicationDataPath + "Database");

            // Temp is deleted recursively and recreated so the copy below never meets an existing
            // file; File.Copy without the overwrite flag throws IOException when the target
            // exists.
            if (Directory.Exists(GeneralDeclaration.LocalApplicationDataPath + "Temp"))
                Directory.Delete(GeneralDeclaration.LocalApplicationDataPath + "Temp", true);
            Directory.CreateDirectory(GeneralDeclaration.LocalApplicationDataPath + "Temp");

            //Copy datbase file common application data path to bheathmanager folder 
            string tempDBPath = GeneralDeclaration.LocalApplicationDataPath + "Temp\\Evmeria.mdb";
            string destFile = GeneralDeclaration.LocalApplicationDataPath + "Database\\Evmeria.mdb";
            // Migration runs against a fresh copy of the shared template database in Temp, not
            // against the user's live file.
            File.Copy(GeneralDeclaration.CommonApplicationDataPath + "Database\\Evmeria.mdb", tempDBPath);

            string sourceFile = string.Empty;
            // sourceFile stays empty on a first run with no per-user database; otherwise it points
            // at that database, which is also destFile.
            if (File.Exists(destFile))
                sourceFile = destFile;

            DataMigration.DataMigrationRepository dbMigration = new DataMigration.DataMigrationRepository();
            // Step one of three: ExportAccessData receives the current culture, the existing
            // database (or empty), the final path and the temp copy.
            dbMigration.ExportAccessData(Thread.CurrentThread.CurrentCulture, sourceFile, destFile, tempDBPath, "DataMigrationMode");
            //Easyfit import migration
            string egDBPath = string.Empty;
            Microsoft.Win32.RegistryKey key;
            // Step two reads the current user's registry key read-only; a missing key or a key
            // with no values leaves egDBPath empty.
            key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\EFSV\\EasyFit\\EFS", false);
            if (key != null)
            {
                if (key.ValueCount > 0)
                {
                    string[] rvalue = key.GetValueNames();
                    // Every value is read in turn and each read overwrites egDBPath, so the last
                    // value name returned wins.
                    foreach (var item in rvalue)
                        egDBPath = Convert.ToString(key.GetValue(item));
                }
            }
            DataMigration.EasyfitDataMigration easyFitMigration = new DataMigration.EasyfitDataMigration();
            // The registry-derived path goes to EasyfitMigartion together with the temp copy.
            // ReplaceDatabase then runs last, after both migrations have worked on tempDBPath.
            easyFitMigration.EasyfitMigartion(Thread.CurrentThread.CurrentCulture, egDBPath, tempDBPath, destFile);
            dbMigration.ReplaceDatabase(destFile, tempDBPath, sourceFile);
        }

        /// <summary>
        /// Copy the data base file from Common directory to HealthManager Local Directory While first time login
        /// </summary>
        public void CopyDataBaseForCurrentUser()
        {
            //Create user directory if does not exists.
            if (!Directory.Exists(GeneralDeclaration.LocalApplicationDataPath + "Database"))
                Directory.CreateDirectory(GeneralDeclaration.LocalApplicationDataPath + "Database");

            //Copy datbase file common application data path to bheathmanager folder 
            string destinationFile = GeneralDeclaration.LocalApplicationDataPath + "Database\\Evmeria.mdb";
            string commonSourceFile = GeneralDeclaration.CommonApplicationDataPath + "Database\\Evmeria.mdb";
            // File.Copy without overwrite throws IOException when the per-user database already
            // exists, so this is only for a profile that has no database yet.
            File.Copy(commonSourceFile, destinationFile);
        }

        /// <summary>
        /// Used to compress http Json data
        /// </summary>
        /// <param name="Data"></param>
        /// <returns></returns>
        public ByteArrayContent CompressHttpData(object Data)
        {
            // The object is serialized to JSON with Newtonsoft and encoded as UTF-8 bytes before
            // compression.
            byte[] dataToCompress = Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(Data));
            using (MemoryStream outputStream = new MemoryStream())
            {
                // leaveOpen is true, so disposing the GZipStream flushes the final compressed
                // block without closing outputStream. ToArray must run after that dispose, or the
                // gzip data would be truncated.
                using (GZipStream gzipStream = new GZipStream(outputStream, CompressionMode.Compress, true))
                    gzipStream.Write(dataToCompress, 0, dataToCompress.Length);
                // Content-Type stays application/json and Content-Encoding is set to gzip, so the
                // receiver knows to decompress the body before reading the JSON.
                var content = new ByteArrayContent(outputStream.ToArray())
                {
                    Headers =
                    {
                        ContentType = new MediaTypeHeaderValue("application/json"),
                        ContentEncoding = { "gzip" }
                    }
                };
                return content;
            }
        }

        /// <summary>
        /// Used to get Http Client Object,if there are Token Required to pass otherwise need to pass null
        /// </summary>
        /// <param name="AccessToken"></param>
        /// <returns></returns>
        public HttpClient GetHttpClientObject(bool IsTokenRequired = false, string AccessTokenDetails = "")
        {
            // Each call returns a new HttpClient that asks for JSON responses; the caller owns it.
            var client = new HttpClient();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // The Authorization header takes the given text exactly as passed, with no scheme
            // added.
            if (IsTokenRequired)
                client.DefaultRequestHeaders.Add("Authorization", AccessTokenDetails);
            // Callers pass relative paths such as "Synchronization/GetServerUTCTime/", which
            // resolve against this base address using standard URI rules, so the configured
            // address needs a trailing slash to keep its last path segment.
            client.BaseAddress = new Uri(GeneralDeclaration.EvmeriaHealthManagerCentralWebAPI);
            return client;
        }

        /// <summary>
        /// Passes through to CommonService.UpdateLastUsedIdentity with the patient, table name and
        /// counter, and returns its integer result unchanged.
        /// </summary>
        public int UpdateLastUsedIdentity(int patientId, string tableName, int counter)
        {
            var commonService = new CommonService();
            return commonService.UpdateLastUsedIdentity(patientId, tableName, counter);
        }

        /// <summary>
        /// Queues a synchronization entry through SynchronizationService; the default PatientID of
        /// 0 is passed on as is.
        /// </summary>
        public void InsertIntoSynchQueue(int PatientID=0)
        {
            var synchronizationService = new SynchronizationService();
            synchronizationService.InsertSynchQueue(PatientID);
        }
        //UTC Time Changes
        public bool CheckServerUTCTime()
        {
            // Returns true when local and server UTC differ by more than the allowed seconds. The
            // failure flag is cleared first so that it reflects only this request.
            GeneralDeclaration.IsRequestFailed = false;
            // Local time is taken before the request, so the network delay counts toward the
            // measured difference.
            var localUTCTime = DateTime.UtcNow;
            bool isHour = false;
            var client = GetHttpClientObject();
            try
            {
                HttpResponseMessage response = null;
                // Result blocks the calling thread until the GET finishes.
                response = client.GetAsync("Synchronization/GetServerUTCTime/").Result;

                if (response.IsSuccessStatusCode)
                {
                    var result = response.Content.ReadAsStringAsync().Result;
                    System.IO.StringReader loginResult = new System.IO.StringReader(result);
                    Newtonsoft.Json.JsonTextReader reader = new Newtonsoft.Json.JsonTextReader(loginResult);
                    var serializer = new Newtonsoft.Json.JsonSerializer();
                    if (reader != null)
                    {
                        DateTime ServerUTCTime = Convert.ToDateTime(serializer.Deserialize(reader));
                        // For example, with UTCSecondDiffAllowed set to 300 and a server 400
                        // seconds ahead, |400| > 300 and the result is true; at 200 seconds it
                        // stays false. The app setting must parse as a number or Convert throws
                        // into the catch below.
                        if (Math.Abs((ServerUTCTime - localUTCTime).TotalSeconds) > Convert.ToDouble(ConfigurationManager.AppSettings["UTCSecondDiffAllowed"]))
                            isHour = true;
                    }
                }
                else
                {
                    // A non-success status marks the request as failed and returns false, so
                    // callers read IsRequestFailed to tell "clock fine" apart from "could not
                    // ask".
                    GeneralDeclaration.IsRequestFailed = true;
                    return false;
                }
                return isHour;
            }
            catch (Exception ex)
            {
                // Any exception, including a parse failure, returns false without setting
                // IsRequestFailed.
                return false;
            }
        }

        /// <summary>
        /// Select Sync Client Call Details
        /// </summary>
        /// <returns></returns>
        public ClientCallDetails GetClientCallDetails()
        {
            // Loads the stored web API call details for the current patient; an exception is
            // logged and turns into null, which callers check before use.
            try
            {
                return new PatientService().GetWEBAPIAccessDetailsByPatientID(GeneralDeclaration.currentSelectedPatientId);
            }
            catch (Exception ex)
            {
                HelperMethods.ErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        public void InsertUpdateCurrentUserAccessTokenAndSyncIntervalTime(string currentUserAccessToken, int currentSyncIntervalTime)
        {
            SettingsService settingsService = new SettingsService();
            UserSyncSettings userSyncSettings = settingsService.SelectUserSyncSettingsByPatientID(GeneralDeclaration.currentSelectedPatientId);
            // Only an existing settings row with a positive UserId is updated with the new token
            // and sync interval; otherwise nothing is written.
            if (userSyncSettings != null && userSyncSettings.UserId > 0)
            {
                userSyncSettings.AccessToken = currentUserAccessToken;
                userSyncSettings.SyncTimeInterval = currentSyncIntervalTime;
                settingsService.UpdateUserSyncSettings(userSyncSettings);
            }
        }

        /// <summary>
        /// Logs in with the current patient's stored credentials and returns true only when the
        /// server reports the Valid status.
        /// </summary>
        public bool validateUserForAutoSync()
        {
            string deviceIdentifier = string.Empty;
            var patientIDForUpdate = GeneralDeclaration.currentSelectedPatientId;
            // Without a selected patient (ID 0 or below) no request is made.
            if (GeneralDeclaration.currentSelectedPatientId > 0)
            {
                HelperClass helperClass = new HelperClass();
                ClientCallDetails objClient = helperClass.GetClientCallDetails();
                if (objClient == null)
                    return false;
                deviceIdentifier = Guid.Empty.ToString();
                // The Authorization header joins login platform, final identifier and device
                // identifier with '#'; the device identifier here is always the string form of
                // Guid.Empty.
                string AuthorizationValue = objClient.LoginPlatform.ToString() + "#" + objClient.FinalIdentifier.ToString() + "#" + deviceIdentifier.ToString();

                var client = new HttpClient();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add("Authorization", AuthorizationValue);
                client.BaseAddress = new Uri(MilaBex.Core.GeneralDeclaration.EvmeriaHealthManagerCentralWebAPI);

                // The AccessToken field of the posted details is set from the device identifier
                // before sending.
                objClient.AccessToken = ExtensionMethods.ConvertToGuid(deviceIdentifier);
                if (ExtensionMethods.ConvertToString(objClient.Password) != string.Empty)
                    objClient.Password = ExtensionMethods.ConvertToString(objClient.Password);
                if (objClient != null)
                {
                    HttpResponseMessage response = null;
                    // Result blocks until the POST completes; exceptions from this call are not
                    // caught here.
                    response = client.PostAsJsonAsync("Common/LoginToAPI/", objClient).Result;
                    if (response.IsSuccessStatusCode)
                    {
                        var result = response.Content.ReadAsStringAsync().Result;
                        StringReader loginResult = new StringReader(result);
                        Newtonsoft.Json.JsonTextReader reader = new Newtonsoft.Json.JsonTextReader(loginResult);
                        var loginAccessToken = new Newtonsoft.Json.JsonSerializer().Deserialize<LoginAccessToken>(reader);
                        if (loginAccessToken != null)
                        {
                            objClient.userStatus = loginAccessToken.UserStatus;
                            // Only a status matching Valid, compared case-insensitively, counts
                            // as valid for auto sync; any other status or any failed call returns
                            // false.
                            if (objClient.userStatus.Equals(UserStatus.Valid.ToString(), StringComparison.CurrentCultureIgnoreCase))
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            // An empty login response resets the status and token on the local
                            // object, and the method then falls through to false.
                            objClient.userStatus = UserStatus.None.ToString();
                            objClient.CurrentAccessToken = Guid.Empty;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
                return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Used to Login to API and Get User Activation Status.
        /// </summary>
        /// <param name="FinalIdentifier"></param>
        /// <returns></returns>
        public ClientCallDetails LogINToAPI(Guid FinalIdentifier=new Guid())
        {
            try
            {
                // Uses a plain client without an Authorization header; the login credentials
                // travel in the posted body.
                var helperClass = new HelperClass();
                var client = helperClass.GetHttpClientObject();
                ClientCallDetails objClient = helperClass.GetClientCallDetails();
                if (ExtensionMethods.ConvertToString(objClient.Password) != string.Empty)
                    objClient.Password = ExtensionMethods.ConvertToString(objClient.Password);

                if (objClient != null)
                {
                    var AccessToken = objClient.FinalIdentifier;
                    // The FinalIdentifier argument fills in only when the stored identifier is
                    // empty and the argument is not, so a stored identifier always takes
                    // precedence.
                    if (ExtensionMethods.ConvertToGuid(objClient.FinalIdentifier) == Guid.Empty && ExtensionMethods.ConvertToGuid(FinalIdentifier) != Guid.Empty)
                        objClient.FinalIdentifier = ExtensionMethods.ConvertToGuid(FinalIdentifier);

                    HttpResponseMessage response = null;
                    // Result blocks until the POST completes.
                    response = client.PostAsJsonAsync("Common/LoginToAPI/", objClient).Result;

                    if (response.IsSuccessStatusCode)
                    {
                        var result = response.Content.ReadAsStringAsync().Result;
                        System.IO.StringReader loginResult = new System.IO.StringReader(result);
                        Newtonsoft.Json.JsonTextReader reader = new Newtonsoft.Json.JsonTextReader(loginResult);
                        var loginAccessToken = new Newtonsoft.Json.JsonSerializer().Deserialize<LoginAccessToken>(reader);
                        if (loginAccessToken != null)
                        {
                            objClient.userStatus = loginAccessToken.UserStatus;
                            objClient.CurrentAccessToken = ExtensionMethods.ConvertToGuid(loginAccessToken.AccessToken);
                            objClient.AccessToken = ExtensionMethods.ConvertToGuid(loginAccessToken.AccessToken);
                            // Value throws InvalidOperationException when the server sends no
                            // expiry; the catch below logs it and the method returns null.
                            objClient.AccessTokenExpirationDateTime = loginAccessToken.AccessTokenExpirationDateTime.Value;
                            objClient.SyncIntervalTime = loginAccessToken.SyncIntervalTime;
                            // A profile signed up on this PC learns its account's identifier from
                            // its first valid login and keeps it.
                            if (objClient.FinalIdentifier == Guid.Empty && loginAccessToken.FinalIdentifier != Guid.Empty)
                            {
                                var patientService = new PatientService();
                                Patient patient = patientService.SelectPatientByID(GeneralDeclaration.currentSelectedPatientId);
                                // The chained assignment stores the server's identifier on both
                                // the login object and the patient record. The global settings are
                                // attached before UpdateSourceForDefaultSettings writes the
                                // patient.
                                patient.FinalIdentifier = objClient.FinalIdentifier = loginAccessToken.FinalIdentifier;
                                patient.Settings = GeneralDeclaration.settings;
                                patientService.UpdateSourceForDefaultSettings(patient);
                            }
                        }
                        else
                        {
                            objClient.userStatus = UserStatus.None.ToString();
                            objClient.CurrentAccessToken = Guid.Empty;
                        }
                    }
                    else
                    {
                        // Non-success still returns the details object, with status None and an
                        // empty token, so callers can read the status. Null comes only from an
                        // exception.
                        objClient.userStatus = UserStatus.None.ToString();
                        objClient.CurrentAccessToken = Guid.Empty;
                    }
                }
                return objClient;
            }
            catch (Exception ex)
            {
                HelperMethods.ErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // An exception is logged and null is returned, whether it came from the service,
                // the HTTP call or deserialization.
                return null;
            }
        }

        /// <summary>
        /// Posts the login details to the logout endpoint; failures and exceptions are only logged,
        /// and the caller gets no result.
        /// </summary>
        public void LogOutToAPI(ClientCallDetails objClient)
        {
            try
            {
                //Update the log-out time of the user 
                HelperClass helperClass = new HelperClass();
                var client = helperClass.GetHttpClientObject();

                HttpResponseMessage response = null;
                int returnKey = 0;

                // Result blocks until the POST completes.
                response = client.PostAsJsonAsync("Common/LogoutFromAPI/", objClient).Result;
                if (response.IsSuccessStatusCode)
                {
                    var result = response.Content.ReadAsStringAsync().Result;
                    StringReader loginResult = new StringReader(result);
                    Newtonsoft.Json.JsonTextReader reader = new Newtonsoft.Json.JsonTextReader(loginResult);
                    var serializer = new Newtonsoft.Json.JsonSerializer();
                    returnKey = ExtensionMethods.ConvertToInt32(serializer.Deserialize(reader));
                }
            }
            catch (Exception ex)
            {
                // Errors are written to the application error log and not rethrown.
                HelperMethods.ErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
            }
        }

        /// <summary>
        /// Check New Release From API which are not Synched
        /// </summary>
        /// <returns></returns>
        public bool CheckReleaseSyncVersion()
        {
            bool updatevailable = false;
            // Cleared at the start so the flag describes only this check.
            GeneralDeclaration.IsRequestFailed = false;

            var commonService = new CommonService();
            // The local sync version is read outside the try, so an exception here reaches the
            // caller instead of the catch.
            string DeviceSyncVersion = ExtensionMethods.ConvertToString(commonService.GetReleaseSyncVersion());
            var client = GetHttpClientObject();
            try
            {
                HttpResponseMessage response = null;
                // The local version is appended to the query string exactly as read, without
                // escaping.
                response = client.GetAsync("Synchronization/GetCheckSyncVersion?deviceSyncVersion=" + DeviceSyncVersion).Result;

                if (response.IsSuccessStatusCode)
                {
                    var result = response.Content.ReadAsStringAsync().Result;
                    System.IO.StringReader loginResult = new System.IO.StringReader(result);
                    Newtonsoft.Json.JsonTextReader reader = new Newtonsoft.Json.JsonTextReader(loginResult);
                    var serializer = new Newtonsoft.Json.JsonSerializer();
                    if (reader != null)
                    {
                        string isUpdateAvailable = ExtensionMethods.ConvertToString(serializer.Deserialize(reader));
                        // The deserialized value goes to a string and then through
                        // ConvertToBoolean; for example a body of true becomes "True" and sets the
                        // result, while false or an empty body leaves it false.
                        if (isUpdateAvailable != null && ExtensionMethods.ConvertToBoolean(isUpdateAvailable))
                        {
                            updatevailable = true;
                        }
                    }
                }
                else
                {
                    // A non-success status sets IsRequestFailed and returns false, the same value
                    // as "no update", so callers need the flag to tell the two apart.
                    GeneralDeclaration.IsRequestFailed = true;
                }
                return updatevailable;
            }
            catch (Exception ex)
            {
                HelperMethods.ErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // Exceptions are logged and treated like a failed request.
                GeneralDeclaration.IsRequestFailed = true;
                return false;
            }
        }

        public UpdateCheckResult CheckPcUpdate(string currentVersion)
        {
            try
            {
                // Asks the server whether a newer desktop version exists for the given version
                // string; null is converted to a string before it goes into the query.
                HelperClass helperClass = new HelperClass();
                var client = helperClass.GetHttpClientObject();
                HttpResponseMessage response = null;
                response = client.GetAsync("Common/GetCheckPcUpdate?CurrentApplicationVersion=" + ExtensionMethods.ConvertToString(currentVersion)).Result;
                UpdateCheckResult result = new UpdateCheckResult();
                if (response.IsSuccessStatusCode)
                {
                    var serverResult = response.Content.ReadAsStringAsync().Result;
                    System.IO.StringReader loginResult = new System.IO.StringReader(serverResult);
                    Newtonsoft.Json.JsonTextReader reader = new Newtonsoft.Json.JsonTextReader(loginResult);
                    result = new Newtonsoft.Json.JsonSerializer().Deserialize<UpdateCheckResult>(reader);
                    // When the body deserializes to null, result has already been replaced by
                    // null, so the final return gives back null.
                    if (result != null)
                    {
                        return result;
                    }
                }
                else
                {
                    // Only a non-success status fills in a Failure result; a success with an
                    // empty body returns the empty result object, and an exception returns null.
                    result.UpdateResult = Core.Enums.UpdateCheckStatus.Failure;
                    result.ErrorString = "API Call failed ";
                    result.DownloadUrl = "";
                }
                return result;
            }
            catch (Exception ex)
            {
                HelperMethods.ErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// To Check whether DB to be restore file is a valid file to restore or not
        /// </summary>
        /// <returns></returns>
        public bool IsValidBackupToRestore(string sourcePath)
        {
            bool isValid = false;
            try
            {
                //get database path as string
                string dbPath = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=|LocalAppData|;Persist Security Info=True; Jet OLEDB:Database Password={0}";

                //pass database path to source pathh based on user and pass to connection string
                dbPath = string.Format(dbPath.Replace("|LocalAppData|", sourcePath), GeneralDeclaration.password);

                //check user provided db is supported by latest version or not.
                SettingsService settingsService = new SettingsService();
                // A Format call fails on braces in sourcePath and lands in the catch. Otherwise
                // the service decides whether the file's version is in the BackupSupportedFor app
                // setting, which must exist or ToString throws.
                isValid = settingsService.IsValidVersionToRestoreDB(dbPath, ConfigurationManager.AppSettings["BackupSupportedFor"].ToString());

                return isValid;
            }
            catch (Exception ex)
            {
                // Any exception, from a bad path, a failed open or a missing setting, counts as an
                // invalid backup.
                isValid = false;
                return isValid;
            }
        }

        /// <summary>
        /// Will Migrate only current user data from easyfit to current version
        /// </summary>
        public void EasyFitDataMigrationForCurrentUser()
        {
            //Create user directory if does not exists
            if (!Directory.Exists(GeneralDeclaration.LocalApplicationDataPath + "Database"))
                Directory.CreateDirectory(GeneralDeclaration.LocalApplicationDataPath + "Database");

            // Temp is recreated empty so the template copy cannot collide with a leftover file.
            if (Directory.Exists(GeneralDeclaration.LocalApplicationDataPath + "Temp"))
                Directory.Delete(GeneralDeclaration.LocalApplicationDataPath + "Temp", true);
            Directory.CreateDirectory(GeneralDeclaration.LocalApplicationDataPath + "Temp");

            //Copy datbase file common application data path to bheathmanager folder 
            string tempDBPath = GeneralDeclaration.LocalApplicationDataPath + "Temp\\Evmeria.mdb";
            string destFile = GeneralDeclaration.LocalApplicationDataPath + "Database\\Evmeria.mdb";
            // The migration target is a fresh copy of the shared template database, as in
            // DataMigrationForCurrentUser.
            File.Copy(GeneralDeclaration.CommonApplicationDataPath + "Database\\Evmeria.mdb", tempDBPath);

            string sourceFile = string.Empty;
            if (File.Exists(destFile))
                sourceFile = destFile;

            // Unlike DataMigrationForCurrentUser, no ExportAccessData step runs here; the
            // repository is used only for the final ReplaceDatabase.
            DataMigration.DataMigrationRepository dbMigration = new DataMigration.DataMigrationRepository();
            //Easyfit import migration
            string egDBPath = string.Empty;
            Microsoft.Win32.RegistryKey key;
            // Read-only lookup in the current user's hive; a missing key or a key with no values
            // leaves egDBPath empty, and with several values the last one read is kept.
            key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\EFSV\\EasyFit\\EFS", false);
            if (key != null)
            {
                if (key.ValueCount > 0)
                {
                    string[] rvalue = key.GetValueNames();
                    foreach (var item in rvalue)
                        egDBPath = Convert.ToString(key.GetValue(item));
                }
            }
            DataMigration.EasyfitDataMigration easyFitMigration = new DataMigration.EasyfitDataMigration();
            // The migration writes into the temp copy, and ReplaceDatabase then installs it at
            // destFile, receiving the previous database path or empty.
            easyFitMigration.EasyfitMigartion(Thread.CurrentThread.CurrentCulture, egDBPath, tempDBPath, destFile);
            dbMigration.ReplaceDatabase(destFile, tempDBPath, sourceFile);
        }

        /// <summary>
        /// Migrate diary file filter data from Registry to Database in Diary Filter File
        /// </summary>
        public void MigrateDiaryFilterData()
        {
            // One DiaryFilterJsonData instance is reused for every patient without saved filter
            // data: only its PatientId changes each time, and it always carries a default
            // DiaryFilter serialized to JSON.
            DiaryFilterJsonData newUserFilterData = new DiaryFilterJsonData();
            DiaryFilter jsonDiaryFilterData = new DiaryFilter();

            DiaryService diaryService = new DiaryService();
            PatientService patientService = new PatientService();
            List<Patient> patientList = patientService.SelectPatient();
            // A null patient list skips the loop; an empty list runs it zero times.
            if (patientList != null && patientList.Count >= 0)
            {
                for (int i = 0; i < patientList.Count; i++)
                {
                    // Patients that already have filter data are read again and written back
                    // through UpdateDiaryFilterData.
                    if (diaryService.GetDiaryFilterJsonData(patientList[i].PatientID) != null)
                    {
                        DiaryFilterJsonData diaryJsonData = new DiaryFilterJsonData();
                        diaryJsonData = diaryService.GetDiaryFilterJsonData(patientList[i].PatientID);
                        diaryService.UpdateDiaryFilterData(diaryJsonData);
                    }
                    else
                    {
                        // Patients without filter data get a new row holding the default filter
                        // object and its JSON text.
                        newUserFilterData.PatientId = patientList[i].PatientID;
                        newUserFilterData.UserFilterData = jsonDiaryFilterData;
                        newUserFilterData.FilterData = Newtonsoft.Json.JsonConvert.SerializeObject(jsonDiaryFilterData);
                        diaryService.InsertDiaryFilterData(newUserFilterData);
                    }
                }
            }
        }
    }
}
