/*
 * Starts the WPF client and then acts as a shared hub of static state and helpers for the rest of
 * the program. OnStartup migrates stored user data, clears the online user's sync queue, and loads
 * settings, which switches the UI culture and resource dictionaries. It then fills
 * GeneralDeclaration with default date ranges, search filters, devices, lookups, medication and
 * version data; the culture must be set before the culture-keyed lookups are read. Through the
 * static fields, views, dialogs and helpers reach one another, and the static helpers build
 * message boxes through the shared customMessage object, toggle a busy state, ask the current page
 * about unsaved changes through reflection, probe selected devices and compute chart Y-axis
 * ranges. Unhandled exceptions are sent to Sentry through SharpRaven.
 */
using System;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Security.Principal;
using MilaBex.Client.HelperClasses;
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using Devices = MilaBex.Core.Enums.Devices;
using MilaBex.Service;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using MilaBex.Client.Modules.Common;
using System.Configuration;
using MilaBex.Core.Utility;
using System.Threading;
using System.Net;
using System.Windows.Media;
using SharpRaven;
using Telerik.Windows.Controls;
using System.IO;
using SharpRaven.Data;
using Telerik.Windows.Documents.FormatProviders.Pdf;
using System.Diagnostics;
using System.Windows.Input;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        #region Fields

        /// <summary>
        /// Static fields shared by the whole client. Each holds whichever value or instance was
        /// last assigned to it, and the helpers below read the ones they need without null checks,
        /// so those must be set before the helper runs.
        /// </summary>
        public static Gender gender;
        public static int height;
        public static int age;
        public static int ASMasterMeasurementID;
        public static bool onlyNavigationFromMasterToDetail = false;
        public static bool isASDetailView = false;
        public static bool isASDetailUpdated = false;
        public static bool isAS80Record = false;
        public static int ASMasterID;

        #region sleep
        public static ucSleepData sleepData;
        #endregion
        #region PulseOximeterData
        public static ucPulseOximeterData pulseOximeterData;
        #endregion
        #region PulseData
        public static ucPulseData pulseData;
        #endregion

        /// <summary>
        /// This class never assigns these view and dialog references. A later assignment replaces
        /// the instance for every reader.
        /// </summary>
        public static ucUser user;
        public static ucBPPulse BPPulse;
        public static ucPulseOximeterGraph PulseOximeterGraph;
        public static ucPulseGraph PulseGraph;
        public static ucBPData data;
        public static ucBPAnalysis dataAnalysis;
        public static ucTabControls tabControl;
        public static ucDistributedAnalysis distributedAnalysis;
        public static ucScalePulse scalePulse;
        public static ucScaleData scaleData;
        /// <summary>
        /// Every message helper below reassigns both fields. It creates the dialog first, then
        /// fills the message description into customMessage before ShowDialog, so after a helper
        /// returns the pair describes only the latest box.
        /// </summary>
        public static chMessageBox customMessageBox;
        public static CustomMessageBox customMessage;
        /// <summary>
        /// Keeps its value across calls. The Ok, warning, error, Yes/No/Cancel, hyperlink and
        /// option helpers use it when it is HelpGlucose or HelpBloodPressure and otherwise fall
        /// back to their own icon. None of them resets it, so a help icon stays in effect for later
        /// messages until a caller changes it.
        /// </summary>
        public static CustomMessageBox.MessageBoxIcon messageBoxHelpIcon;
        public static RadBusyIndicator printBusyIndicator;
        public static Border MainPageNavigationBorder;

        public static ucHeader ucHeader;
        public static Grid patientGrid;
        public static ucGlucoseTabControl glucoseTabControl;
        public static ucScaleTabControl scaleTabControl;
        public static ucUserProfileTabControl profileTabControl;
        public static ucUserDeviceSetting userDeviceSetting;
        public static ucHomePage homePage;
        public static ucScaleAnalysis scaleAnalysis;
        public static ucGlucoseAnalysis glucoseAnalysis;
        public static ucGlucoseDistributedAnalysis glucoseDistributedAnalysis;
        public static ucGlucoseData glucoseData;
        public static ucGlucosePulse glucosePulse;
        public static ucActivitySensorBarChart asBarChart;
        public static ucDashBoard dashBoard;
        public static chAddEditScaleMeasurement chScaleMeasurement;
        public static chAddEditGlucoseMeasurements chGlucoseMeasurement;
        public static chBPEditData chBloodPressureMeasurement;
        public static chPulseOximeterEditData chPulseOximeterEditData;
        public static chAddEditPulse chAddEditPulse;
        public static chSleepEditData chSleepMeasurement;
        public static chSettings chSettings;
        public static chAddEditTargetWeight chTargetWeight;
        public static chAddEditWHR chWHR;
        public static MainWindow mainWindow;
        /// <summary>
        /// Must be assigned, together with mainWindow, before ShowHideBusyIndicator is called,
        /// because that method uses both directly.
        /// </summary>
        public static RadBusyIndicator busyIndicator;
        public static chBPShowDataTransfer chBPDataTransfer;
        public static chScaleShowDataTransfer chScaleDataTransfer;
        public static chShowGlucoseDataTransfer chGlucoseDataTransfer;
        public static ucBPSetting bpSettings;
        public static ucScaleSetting scaleSettings;
        public static ucGlucoseSetting glucoseSettings;
        /// <summary>
        /// Both start null, and nothing in this class creates them.
        /// </summary>
        public static RadRichTextBox RadRichTextBoxForPrint = null;
        public static chPrintPreview printPreviewDialog = null;
        public static PatientService patientService;
        /// <summary>
        /// DateRangeStackPanel, FromDate and ToDate must be assigned before ShowHideDateRange is
        /// used, because it writes into them directly.
        /// </summary>
        public static StackPanel DateRangeStackPanel;
        public static TextBlock FromDate;
        public static TextBlock ToDate;
        public static ucOverviewOfScale overviewOfScale;
        public static chSaveScaleAllUserTransferredData chScaleTransferedData;
        public static ucMedicationData medicationData;
        public static DiaryData diary;
        public static DiaryDataView ucDiaryDataView;
        public static chAddEditMedication chAddEditMedication;
        public static chAddEditMedicationTaken chAddEditMedicationTaken;
        // The thread which checks for application update.
        public static Thread updateCheckThread = null;

        public static ucASSetting ASSetting;
        public static ucASTabControl asTabControl;
        public static ucASData ASData;
        public static ucSleepTabControl sleepTabControl;
        public static ucSleepBarChart sleepBarChart;
        public static ucPulseOximeterTabControl pulseOximeterTabControl;
        public static ucPulseTabControl pulseTabControl;
        public static ucPulseOximeterGraph pulseOximeterGraph;
        public static ucPulseGraph pulseGraph;
        public static chAddEditASMeasurement addEditASMeasurements;

        #region Temperature
        public static ucTemperatureTabControl temperatureTabControl;
        public static chAddEditTemperatureMeasurement chTemperatureMeasurement;
        public static ucTemperatureData temperatureData;
        public static ucTemperatureChart temperatureChart;
        public static ucTemperatureSetting temperatureSettings;
        #endregion
        #endregion

        #region constructor
        /// <summary>
        /// The AppDomain handler is subscribed in the constructor, before OnStartup, so exceptions
        /// thrown during the startup database work are reported as well.
        /// </summary>
        public App()
        {
            AppDomain currentDomain = AppDomain.CurrentDomain;
            currentDomain.UnhandledException += new UnhandledExceptionEventHandler(currentDomain_UnhandledException);
        }
        #endregion

        /// <summary>
        /// Startup runs in a fixed order. Data migration comes first, so settings are read from
        /// migrated data. Then settings and culture are loaded, base.OnStartup runs, and finally
        /// come the picker handlers, the default search state and the database lookups that depend
        /// on the culture chosen earlier. All of it runs synchronously on the UI thread, and
        /// nothing in this method catches exceptions.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            HelperMethods.WriteLog("OnStartup start");
            // This instance is reused for the later bulk loads of settings, user devices,
            // medication and resource values.
            HelperClass helperClass = new HelperClass();

            //Set time format.
            System.Globalization.CultureInfo machineCulture = (System.Globalization.CultureInfo)System.Threading.Thread.CurrentThread.CurrentCulture.Clone();
            // The thread culture is cloned, so the 24-hour time pattern and colon separator change
            // only a private copy. It is captured before GetCurrentSettings replaces the thread
            // culture with the application culture, so it still reflects the machine's own
            // culture.
            machineCulture.DateTimeFormat.LongTimePattern = "HH:mm:ss";
            machineCulture.DateTimeFormat.TimeSeparator = ":";
            GeneralDeclaration.UserMachineCultureInfo = machineCulture;

            //Data Migration
            DataMigrationForUser();
            //Clean sync queue data for online user
            SynchronizationService ss = new SynchronizationService();
            // Clears the synchronization queue kept for an online user before any settings or
            // other data are loaded.
            ss.DeleteSyncQueueForOnlineUser();

            // Get the current settings of the application from the database
            HelperMethods.WriteLog("OnStartup : GetCurrentSettings start");
            // Loads settings and calls SetAppCulture, which sets
            // GeneralDeclaration.CurrentAppCulture. The lookup queries further down pass that
            // culture, so this call has to come before them.
            GetCurrentSettings();
            HelperMethods.WriteLog("OnStartup : GetCurrentSettings end");

            // The base call raises the Application Startup event; by that point settings and
            // culture are already in place.
            base.OnStartup(e);

            // Class handlers fire for every DatePicker and RadDateTimePicker in the application
            // when it loads. Each picker gets the localized watermark without wiring per control,
            // but the DatePickerWaterMark resource must exist.
            EventManager.RegisterClassHandler(typeof(DatePicker), FrameworkElement.LoadedEvent, new RoutedEventHandler(DatePicker_Loaded));
            EventManager.RegisterClassHandler(typeof(RadDateTimePicker), FrameworkElement.LoadedEvent, new RoutedEventHandler(DateTimePickerClock_Loaded));

            // The default search window ends now. Its start comes from GetFromDate with
            // GeneralDeclaration.iDays, and the criteria name is set to the Month member of
            // DateSearchCriteria.
            GeneralDeclaration.ToDate = DateTime.Now;
            GeneralDeclaration.FromDate = HelperMethods.GetFromDate(GeneralDeclaration.iDays, GeneralDeclaration.ToDate);
            GeneralDeclaration.dateSearchCriteria = DateSearchCriteria.Month.ToString();

            // For glucose analyis page
            InitializeSearchCriteriaForGlucoseMeasurements();
            // For blood pressure analyis & pulse analysis page
            InitializeSearchCriteriaForBloodPresureMeasurements();

            #region Get Details from database
            // Kept in the static patientService so other code can reuse it. The device list is
            // read here, ahead of the per-user settings and device loads that follow.
            patientService = new PatientService();
            GeneralDeclaration.AllDevices = patientService.GetAllDevices();
            helperClass.SelectSettingsForAllUsers();
            helperClass.GetUserDevicesForAllUsers();

            CommonService commonService = new CommonService();

            // The two lookup-detail queries are keyed by CurrentAppCulture, so they return text
            // for the culture chosen by GetCurrentSettings. The lookup masters are read without a
            // culture.
            GeneralDeclaration.lstLookupDetails = commonService.GetAllLookupDetails(GeneralDeclaration.CurrentAppCulture);
            GeneralDeclaration.allLookupDetailsData = commonService.GetLookupDetails(GeneralDeclaration.CurrentAppCulture);
            GeneralDeclaration.allLookupMasterData = commonService.GetAllLookupMaster();

            // Loads medication entries for all users, restricted to the Medication data type.
            helperClass.SelectMedicationForAllUsers(MedicationDataType.Medication);

            helperClass.GetResourceDictionaryValues();


            HealthVaultService healthVaultService = new HealthVaultService();
            // The application id from HealthVaultService is read once and kept in
            // GeneralDeclaration.HV_ApplicationId.
            GeneralDeclaration.HV_ApplicationId = healthVaultService.GetHealthVaultApplicationId();

            #endregion

            // Reads the release version through the same CommonService used for the lookups.
            GeneralDeclaration.CurrentReleaseVersion = commonService.GetVersionDetail();
            
            HelperMethods.WriteLog("OnStartup end");

            PatientService p = new PatientService();
        }

        /// <summary>
        /// Only reports the exception: it sends it to Sentry and returns. The AppDomain
        /// UnhandledException event cannot keep the process alive, so the application still
        /// terminates afterwards.
        /// </summary>
        private void currentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // The SentryURL application setting must be present. A new client is built from it on
            // each call.
            RavenClient sentryClient = new RavenClient(System.Configuration.ConfigurationManager.AppSettings["SentryURL"].ToString());
            // The cast expects the thrown object to be an Exception, which holds for every
            // exception thrown from C# code.
            Exception ex = (Exception)e.ExceptionObject;
            SentryEvent sentry = new SentryEvent(ex);
            sentryClient.Capture(sentry);

        }

        #region Datetimepicker
        /// <summary>
        /// Runs for every RadDateTimePicker on load. It finds the first RadWatermarkTextBox in the
        /// picker's visual tree and sets its watermark from the DatePickerWaterMark resource. The
        /// search only works once the template is applied, which is why it runs on Loaded; a picker
        /// without such a text box is left unchanged.
        /// </summary>
        private void DateTimePickerClock_Loaded(object sender, RoutedEventArgs e)
        {
            RadDateTimePicker dateTimePicker = sender as RadDateTimePicker;
            if (dateTimePicker == null)
                return;
            RadWatermarkTextBox watermarkTextBox = GetChildOfType<RadWatermarkTextBox>(dateTimePicker);
            if (watermarkTextBox == null)
                return;
            watermarkTextBox.WatermarkContent = Application.Current.Resources["DatePickerWaterMark"].ToString();
        }
        /// <summary>
        /// To set Watermark for radDateTimePicker
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="depObj"></param>
        /// <returns></returns>
        public static T GetChildOfType<T>(DependencyObject depObj)
            where T : DependencyObject
        {
            // Searches the visual tree depth-first. Each child is tested first, and then its own
            // subtree is searched before the next sibling, so the first match in that order is
            // returned. Returns null for a null root or when nothing matches.
            if (depObj == null) return null;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                var child = VisualTreeHelper.GetChild(depObj, i);

                // child as T catches a direct match; otherwise the recursion searches beneath
                // child.
                var result = (child as T) ?? GetChildOfType<T>(child);
                if (result != null) return result;
            }
            return null;
        }

        /// <summary>
        /// Same approach for the standard WPF DatePicker. Its watermark is the PART_Watermark
        /// ContentControl inside the DatePickerTextBox template, so the text box is found first and
        /// then the part is looked up by name in that text box's template. If any piece is missing,
        /// the handler stops without error.
        /// </summary>
        private void DatePicker_Loaded(object sender, RoutedEventArgs e)
        {
            DatePicker datePicker = sender as DatePicker;
            if (datePicker == null)
                return;
            System.Windows.Controls.Primitives.DatePickerTextBox watermarkTextBox = GetChildOfType<System.Windows.Controls.Primitives.DatePickerTextBox>(datePicker);
            if (watermarkTextBox == null)
                return;
            ContentControl ctrl = watermarkTextBox.Template.FindName("PART_Watermark", watermarkTextBox) as ContentControl;
            if (ctrl == null)
                return;
            ctrl.Content = Application.Current.Resources["DatePickerWaterMark"].ToString();
        }
        #endregion

        #region Data Migration
        /// <summary>
        ///  Used to migrate the user database
        /// </summary>
        public void DataMigrationForUser()
        {
            // Compares the version stored in the database with the Version application setting to
            // choose a migration. Stored versions 3.0 through 3.13 run
            // DataMigrationForCurrentUser. Otherwise, EasyFitDataMigrationForCurrentUser may run,
            // as described below. A stored version equal to the configured one runs neither
            // migration.
            SettingsService sett = new SettingsService();
            HelperClasses.HelperClass clsHelper = new HelperClasses.HelperClass();
            string currentApplicationVersion = sett.GetApplicationVersion();
            // The Version key must exist in the application settings. The configured value is only
            // compared as a string and is never parsed.
            string configuredVersion = ConfigurationManager.AppSettings["Version"].ToString();
            // Matching is by exact string, so "3.1" and "3.10" are separate entries, and a value
            // such as "3.14" or "3.1.0" is not in the list.
            if (currentApplicationVersion != string.Empty && (currentApplicationVersion == "3.0" || currentApplicationVersion == "3.1" || currentApplicationVersion == "3.2"
                || currentApplicationVersion == "3.3" || currentApplicationVersion == "3.4" || currentApplicationVersion == "3.5" || currentApplicationVersion == "3.6" || currentApplicationVersion == "3.7" || currentApplicationVersion == "3.8"
                || currentApplicationVersion == "3.9" || currentApplicationVersion == "3.10" || currentApplicationVersion == "3.11" || currentApplicationVersion == "3.12" || currentApplicationVersion == "3.13"))
            {
                clsHelper.DataMigrationForCurrentUser();
            }
            else if (currentApplicationVersion != configuredVersion)
            {
                // Reached only for a stored version outside the 3.x list that also differs from
                // the configured one. An empty value counts as older than 3. Anything whose
                // ConvertToDecimal result is 3 or more runs no migration here.
                if (currentApplicationVersion == string.Empty || (currentApplicationVersion != string.Empty ? currentApplicationVersion.ConvertToDecimal() : 0) < 3)
                {
                    clsHelper.EasyFitDataMigrationForCurrentUser();
                }
            }
            // Runs for every user, whichever branch above was taken, including when no version
            // migration ran.
            clsHelper.MigrateDiaryFilterData();
        }
        #endregion

        #region Miscellaneous functions

        /// <summary>
        /// Used to set current applicatition culture
        /// </summary>
        /// <param name="strNewCulture"></param>
        public static void SetAppCulture(string strNewCulture)
        {
            // Switches the UI language by rewriting each merged resource dictionary's Source,
            // replacing the current culture code in its path with the new one; setting Source
            // reloads that dictionary from the new path. CurrentAppCulture must still hold the old
            // code during the loop, so it is updated only afterwards. The date settings below read
            // GeneralDeclaration.settings, which must already be loaded, as GetCurrentSettings
            // ensures.
            string temp = string.Empty;
            //Set UI Culture
            foreach (ResourceDictionary dictionary in Application.Current.Resources.MergedDictionaries)
            {
                // Every merged dictionary is expected to have a Source. Its string form is
                // searched for the current culture code as a substring.
                temp = dictionary.Source.ToString();

                if (temp.Contains(GeneralDeclaration.CurrentAppCulture))
                {
                    dictionary.Source = new Uri(temp.Replace(GeneralDeclaration.CurrentAppCulture, strNewCulture), UriKind.Relative);
                }
            }

            // useUserOverride is false, so the user's Windows regional overrides are ignored and
            // the stock data for strNewCulture is used.
            GeneralDeclaration.CurrentAppCultureInfo = new System.Globalization.CultureInfo(strNewCulture, false);

            GeneralDeclaration.CurrentAppCulture = strNewCulture;

            //Set Language
            GeneralDeclaration.startupCultureInfo = GeneralDeclaration.CurrentAppCultureInfo;

            // After the assignment above, startupCultureInfo and CurrentAppCultureInfo are the
            // same object, so the separator and short date pattern set here apply to both. The
            // separator is "/" when the configured DateFormat contains a slash and "." otherwise,
            // so "dd.MM.yyyy" and "dd-MM-yyyy" both get ".".
            GeneralDeclaration.startupCultureInfo.DateTimeFormat.DateSeparator = GeneralDeclaration.settings.DateFormat.Contains("/") ? "/" : ".";
            GeneralDeclaration.startupCultureInfo.DateTimeFormat.ShortDatePattern = GeneralDeclaration.settings.DateFormat;

            // Changes both the formatting culture and the UI culture of the calling thread only;
            // other threads keep their own culture.
            System.Threading.Thread.CurrentThread.CurrentCulture = GeneralDeclaration.startupCultureInfo;
            System.Threading.Thread.CurrentThread.CurrentUICulture = GeneralDeclaration.startupCultureInfo;
        }

        /// <summary>
        /// Get current settings
        /// </summary>
        public static void GetCurrentSettings()
        {
            // Reads the settings and the online storage URLs for the selected region into
            // GeneralDeclaration. It then applies the stored language through SetAppCulture, which
            // relies on settings having been set first.
            SettingsService sett = new SettingsService();
            GeneralDeclaration.settings = sett.SelectSettings();
            GeneralDeclaration.onlineStorage = sett.GetHealthVaultURLsOfSelectedRegion();

            //Set Language
            SetAppCulture(GeneralDeclaration.settings.Language);
        }

        /// <summary>
        /// Used to check whether application is running with admin permissions or not
        /// </summary>
        /// <returns></returns>
        private static bool isCurrentlyRunningAsAdmin()
        {
            // Returns false when no Windows identity is available. Otherwise it checks whether the
            // current identity is in the built-in Administrators role; under UAC, an administrator
            // account running without elevation is not in that role.
            bool isAdmin = false;
            WindowsIdentity user = WindowsIdentity.GetCurrent();
            if (user != null)
            {
                WindowsPrincipal principal = new WindowsPrincipal(user);
                isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            return isAdmin;
        }

        /// <summary>
        /// Used to show Yes and No button message
        /// </summary>
        /// <param name="strMsgVal"></param>
        /// <returns></returns>
        public static bool ShowYesNoMsg(string strMsgVal, string messageBoxDeviceImage = "")
        {
            // Always uses the Question icon and ignores messageBoxHelpIcon. messageBoxDeviceImage
            // defaults to an empty string and is passed on unchanged.
            customMessageBox = new chMessageBox();
            customMessage = new CustomMessageBox();
            customMessage.MessageText = strMsgVal;
            customMessage.MessageButtons = CustomMessageBox.MessageBoxButtons.YesNo;
            customMessage.MessageIcon = CustomMessageBox.MessageBoxIcon.Question;
            customMessage.MessageBoxDeviceImage = messageBoxDeviceImage;
            customMessageBox.ShowDialog();
            // DialogResult is a nullable bool. Convert.ToBoolean turns null into false, so only an
            // explicit true result returns true.
            return Convert.ToBoolean(customMessageBox.DialogResult);
        }

        /// <summary>
        /// Used to show message box with OK button
        /// </summary>
        /// <param name="strMsgVal"></param>
        public static void ShowOkMsg(string strMsgVal)
        {
            // Uses the Information icon unless messageBoxHelpIcon holds one of the two help icons.
            // ShowDialog blocks until the box closes.
            customMessageBox = new chMessageBox();
            customMessage = new CustomMessageBox();
            customMessage.MessageText = strMsgVal;
            customMessage.MessageButtons = CustomMessageBox.MessageBoxButtons.Ok;
            if (!messageBoxHelpIcon.ToString().Equals(string.Empty) && 
                (messageBoxHelpIcon == CustomMessageBox.MessageBoxIcon.HelpGlucose ||
                messageBoxHelpIcon == CustomMessageBox.MessageBoxIcon.HelpBloodPressure))
                customMessage.MessageIcon = messageBoxHelpIcon;
            else
                customMessage.MessageIcon = CustomMessageBox.MessageBoxIcon.Information;
            customMessageBox.ShowDialog();
        }

        public static void ShowWarningMsg(string strMsgVal)
        {
            // Same as ShowOkMsg, but the fallback icon is Warning.
            customMessageBox = new chMessageBox();
            customMessage = new CustomMessageBox();
            customMessage.MessageText = strMsgVal;
            customMessage.MessageButtons = CustomMessageBox.MessageBoxButtons.Ok;
            if (!messageBoxHelpIcon.ToString().Equals(string.Empty) && (messageBoxHelpIcon == CustomMessageBox.MessageBoxIcon.HelpGlucose ||
                messageBoxHelpIcon == CustomMessageBox.MessageBoxIcon.HelpBloodPressure))
                customMessage.MessageIcon = messageBoxHelpIcon;
            else
                customMessage.MessageIcon = CustomMessageBox.MessageBoxIcon.Warning;
            customMessageBox.ShowDialog();
        }

        /// <summary>
        /// Used to show message box with OK button
        /// </summary>
        /// <param name="strMsgVal"></param>
        public static void ShowErrorMsg(string strMsgVal, string messageBoxDeviceImage = "")
        {
            // Same as ShowWarningMsg, plus an optional device image. The image and the icon both
            // go into customMessage before the dialog is shown.
            customMessageBox = new chMessageBox();
            customMessage = new CustomMessageBox();
            customMessage.MessageText = strMsgVal;
            customMessage.MessageButtons = CustomMessageBox.MessageBoxButtons.Ok;
            customMessage.MessageBoxDeviceImage = messageBoxDeviceImage;
            if (!messageBoxHelpIcon.ToString().Equals(string.Empty) &&
                (messageBoxHelpIcon == CustomMessageBox.MessageBoxIcon.HelpGlucose ||
                messageBoxHelpIcon == CustomMessageBox.MessageBoxIcon.HelpBloodPressure))
                customMessage.MessageIcon = messageBoxHelpIcon;
            else
                customMessage.MessageIcon = CustomMessageBox.MessageBoxIcon.Warning;
            customMessageBox.ShowDialog();
        }

        /// <summary>
        /// Like ShowWarningMsg, but returns the dialog result; null and false both give false.
        /// </summary>
        public static bool ShowErrorMsgWithResult(string strMsgVal)
        {
            customMessageBox = new chMessageBox();
            customMessage = new CustomMessageBox();
            customMessage.MessageText = strMsgVal;
            customMessage.MessageButtons = CustomMessageBox.MessageBoxButtons.Ok;
            if (!messageBoxHelpIcon.ToString().Equals(string.Empty) && (messageBoxHelpIcon == CustomMessageBox.MessageBoxIcon.HelpGlucose ||
                messageBoxHelpIcon == CustomMessageBox.MessageBoxIcon.HelpBloodPressure))
                customMessage.MessageIcon = messageBoxHelpIcon;
            else
                customMessage.MessageIcon = CustomMessageBox.MessageBoxIcon.Warning;
            customMessageBox.ShowDialog();
            return Convert.ToBoolean(customMessageBox.DialogResult);
        }

        /// <summary>
        /// Used to show messageBox with with Save, Don't Save, Cancel button
        /// </summary>
        /// <param name="strMsgVal"></param>
        /// <returns></returns>
        public static SelectedButton SaveDontSaveCancelMsg(string strMsgVal)
        {
            // Returns the button the dialog recorded in selectedButton instead of DialogResult, so
            // three outcomes can be told apart. The icon is always Information.
            customMessageBox = new chMessageBox();
            customMessage = new CustomMessageBox();
            customMessage.MessageText = strMsgVal;
            customMessage.MessageButtons = CustomMessageBox.MessageBoxButtons.SaveDontSaveCancel;
            customMessage.MessageIcon = CustomMessageBox.MessageBoxIcon.Information;
            customMessageBox.ShowDialog();
            return customMessageBox.selectedButton;
        }

        /// <summary>
        /// Used to show Yes, No and Cancel button message
        /// </summary>
        /// <param name="strMsgVal"></param>
        /// <returns></returns>
        public static bool ShowYesNoCancelMsg(string strMsgVal)
        {
            // Returns DialogResult as a bool. Any result that is not true gives false, so a caller
            // cannot tell those outcomes apart from this value alone.
            customMessageBox = new chMessageBox();
            customMessage = new CustomMessageBox();
            customMessage.MessageText = strMsgVal;
            customMessage.MessageButtons = CustomMessageBox.MessageBoxButtons.YesNoCancel;
            if (!messageBoxHelpIcon.ToString().Equals(string.Empty) && (messageBoxHelpIcon == CustomMessageBox.MessageBoxIcon.HelpGlucose ||
                messageBoxHelpIcon == CustomMessageBox.MessageBoxIcon.HelpBloodPressure))
                customMessage.MessageIcon = messageBoxHelpIcon;
            else
                customMessage.MessageIcon = CustomMessageBox.MessageBoxIcon.Information;
            customMessageBox.ShowDialog();
            return Convert.ToBoolean(customMessageBox.DialogResult);
        }

        /// <summary>
        /// Used to show message box with OK button
        /// </summary>
        /// <param name="strMsgVal"></param>
        public static void ShowOkMsgWithHyperLink(string strMsgVal)
        {
            // Like ShowOkMsg, but with the OkHyperLink button set.
            customMessageBox = new chMessageBox();
            customMessage = new CustomMessageBox();
            customMessage.MessageText = strMsgVal;
            customMessage.MessageButtons = CustomMessageBox.MessageBoxButtons.OkHyperLink;
            if (!messageBoxHelpIcon.ToString().Equals(string.Empty) && (
                messageBoxHelpIcon == CustomMessageBox.MessageBoxIcon.HelpGlucose ||
                messageBoxHelpIcon == CustomMessageBox.MessageBoxIcon.HelpBloodPressure))
                customMessage.MessageIcon = messageBoxHelpIcon;
            else
                customMessage.MessageIcon = CustomMessageBox.MessageBoxIcon.Information;
            customMessageBox.ShowDialog();
        }

        /// <summary>
        /// To move message box based on mouse left button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void progressWindowHeaderGrid_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Lets a templated window be dragged by its header grid. The grid's TemplatedParent is
            // the Window whose control template contains it. DragMove is only valid while the left
            // button is down, which holds inside this MouseLeftButtonDown handler.
            Grid grid = sender as Grid;
            if (grid != null)
            {
                Window win1 = grid.TemplatedParent as Window;
                if (win1 != null)
                    win1.DragMove();
            }
        }

        public static bool CheckForChanges(bool showConfirmationmsg = true)
        {
            // Asks the current page whether navigation may continue by calling its public
            // AskUserToDiscardChange method through reflection. A user control receives
            // showConfirmationmsg as its single argument; a child window receives no arguments.
            // Returns true when no page is recorded, when the page is neither type, or when it has
            // no such method; otherwise returns the converted result.
            bool canContinue = true;
            if (GeneralDeclaration.currentSelectedPage != null && GeneralDeclaration.currentSelectedPage.PageName != null)
            {
                switch (GeneralDeclaration.currentSelectedPage.PageType)
                {
                    case PageType.UserControl:
                        UserControl uControl = GeneralDeclaration.currentSelectedPage.PageName as UserControl;
                        if (uControl != null)
                        {
                            // Looking the method up by name alone requires it to be public and not
                            // overloaded. Its parameter list must also match the argument array
                            // passed below, or Invoke throws.
                            MethodInfo dynMethod = uControl.GetType().GetMethod("AskUserToDiscardChange");
                            if (dynMethod != null)
                                canContinue = HelperMethods.ConvertToBoolean(dynMethod.Invoke(uControl, new object[] { showConfirmationmsg }));
                        }
                        break;

                    case PageType.ChildWindow:
                        Window window = GeneralDeclaration.currentSelectedPage.PageName as Window;
                        if (window != null)
                        {
                            MethodInfo dynMethod = window.GetType().GetMethod("AskUserToDiscardChange");
                            if (dynMethod != null)
                                canContinue = HelperMethods.ConvertToBoolean(dynMethod.Invoke(window, new object[] { }));
                        }
                        break;
                }

            }
            return canContinue;
        }

        public static void SetCurrentPage(PageType pageType,
            UserControl uc = null, Window childWindow = null)
        {
            // currentSelectedPage must already exist, because only its fields are overwritten. A
            // UserControl page keeps uc and a ChildWindow page keeps childWindow. Any other type
            // clears PageName, which makes CheckForChanges return true without asking.
            GeneralDeclaration.currentSelectedPage.PageType = pageType;
            switch (pageType)
            {
                case PageType.UserControl:
                    GeneralDeclaration.currentSelectedPage.PageName = uc;
                    break;

                case PageType.ChildWindow:
                    GeneralDeclaration.currentSelectedPage.PageName = childWindow;
                    break;

                default:
                    GeneralDeclaration.currentSelectedPage.PageName = null;
                    break;
            }
        }

        public static bool CheckIfDeviceIsConnected()
        {
            // Returns true as soon as one of the selected devices answers. Exceptions thrown by a
            // device check are swallowed and count as not connected. Device types without a case
            // are skipped, so a null or empty list gives false.
            PatientService patientService = new PatientService();
            List<string> selectedUserDevices = patientService.GetAllSelectedUserDevices();

            bool isDeviceConnected = false;
            if (selectedUserDevices != null)
            {
                if (selectedUserDevices.Count > 0)
                {
                    foreach (string selectedDevice in selectedUserDevices)
                    {
                        // Enum.Parse is case-sensitive and throws for a name that is not a Devices
                        // member; that exception is not caught in this method.
                        switch ((Devices)Enum.Parse(typeof(Devices), selectedDevice))
                        {
                            //One Step Automatic/Memomatic/Sphygmomanometer(BM58)
                            case Devices.BM58:
                                Evmeria.DeviceCommunicator.SupportLib.Devices.BloodPressure.BM58 bm58 =
                                    new Evmeria.DeviceCommunicator.SupportLib.Devices.BloodPressure.BM58();
                                //Here All USB port Not-Suported
                                try
                                {
                                    // Some models are probed on
                                    // GeneralDeclaration.dataTransferPort, which must be set
                                    // beforehand. Others, such as BM70 and BM55, are checked
                                    // without a port.
                                    isDeviceConnected = bm58.CheckIfDeviceIsConnected(GeneralDeclaration.dataTransferPort);
                                }
                                catch
                                {
                                }
                                break;

                            //Fully Automatic Blood Pressure monitor(BM65)
                            case Devices.BM65:
                                Evmeria.DeviceCommunicator.SupportLib.Devices.BloodPressure.BM65 bm65 =
                                    new Evmeria.DeviceCommunicator.SupportLib.Devices.BloodPressure.BM65();
                                //Here All USB port Not-Suported
                                try
                                {
                                    isDeviceConnected = bm65.CheckIfDeviceIsConnected(GeneralDeclaration.dataTransferPort);
                                }
                                catch
                                {
                                }
                                break;

                            //Automatic Blood Pressure Monitor(BM 70)
                            case Devices.BM70:
                                Evmeria.DeviceCommunicator.SupportLib.Devices.BloodPressure.BM70 bm70 =
                                    new Evmeria.DeviceCommunicator.SupportLib.Devices.BloodPressure.BM70();
                                try
                                {
                                    isDeviceConnected = bm70.CheckIfDeviceIsConnected();
                                }
                                catch
                                {
                                }
                                break;

                            //Iris Touch Blood Pressute Monitor BC58
                            case Devices.BC58:
                                Evmeria.DeviceCommunicator.SupportLib.Devices.BloodPressure.BC58 bc58 =
                                    new Evmeria.DeviceCommunicator.SupportLib.Devices.BloodPressure.BC58();
                                try
                                {
                                    isDeviceConnected = bc58.CheckIfDeviceIsConnected(GeneralDeclaration.dataTransferPort);
                                }
                                catch
                                {
                                }
                                break;

                            //Comfort Oscillometric Blood Pressure Monitor BM47
                            case Devices.BM47Connect:
                                Evmeria.DeviceCommunicator.SupportLib.Devices.BloodPressure.BM47 bm47 =
                                    new Evmeria.DeviceCommunicator.SupportLib.Devices.BloodPressure.BM47();
                                //Here All USB port Not-Suported
                                try
                                {
                                    isDeviceConnected = bm47.CheckIfDeviceIsConnected(GeneralDeclaration.dataTransferPort);
                                }
                                catch
                                {
                                }
                                break;

                            //Blood pressure monitor Premium (BM 55)
                            case Devices.BM55:
                                Evmeria.DeviceCommunicator.SupportLib.Devices.BloodPressure.BM55 bm55 =
                                    new Evmeria.DeviceCommunicator.SupportLib.Devices.BloodPressure.BM55();
                                //Here All USB port Not-Suported
                                try
                                {
                                    isDeviceConnected = bm55.CheckIfDeviceIsConnected();
                                }
                                catch
                                {
                                }
                                break;

                            //Bluetooth Scale: BF 100 with app
                            case Devices.BF100:
                                Evmeria.DeviceCommunicator.SupportLib.Devices.DiagnosticScale.BF100 bf100 =
                                    new Evmeria.DeviceCommunicator.SupportLib.Devices.DiagnosticScale.BF100();
                                //Here All USB port Not-Suported
                                try
                                {
                                    isDeviceConnected = bf100.CheckIfDeviceIsConnected();
                                }
                                catch
                                {
                                }
                                break;

                            //In-Balance Diagnosis and Training scales(BG 64)
                            case Devices.BG64:
                                Evmeria.DeviceCommunicator.SupportLib.Devices.DiagnosticScale.BG64 bg64 =
                                    new Evmeria.DeviceCommunicator.SupportLib.Devices.DiagnosticScale.BG64();
                                try
                                {
                                    isDeviceConnected = bg64.CheckIfDeviceIsConnected();
                                }
                                catch
                                {
                                }
                                break;

                            //Glucose GL 32
                            case Devices.GL32:
                                Evmeria.DeviceCommunicator.SupportLib.Devices.BloodGlucose.GL32 gl32 =
                                    new Evmeria.DeviceCommunicator.SupportLib.Devices.BloodGlucose.GL32();
                                try
                                {
                                    isDeviceConnected = gl32.CheckIfDeviceIsConnected();
                                }
                                catch (Exception)
                                {
                                }
                                break;

                            //Glucose GL 40
                            case Devices.GL40:
                                Evmeria.DeviceCommunicator.SupportLib.Devices.BloodGlucose.GL40 gl40 =
                                    new Evmeria.DeviceCommunicator.SupportLib.Devices.BloodGlucose.GL40();
                                try
                                {
                                    isDeviceConnected = gl40.CheckIfDeviceIsConnected();
                                }
                                catch (Exception)
                                {
                                }
                                break;

                            //Sensocard GL 44
                            case Devices.GL44:
                                Evmeria.DeviceCommunicator.SupportLib.Devices.BloodGlucose.GL44 gl44 =
                                    new Evmeria.DeviceCommunicator.SupportLib.Devices.BloodGlucose.GL44();
                                try
                                {
                                    isDeviceConnected = gl44.CheckIfDeviceIsConnected();
                                }
                                catch (Exception)
                                {
                                }
                                break;

                            case Devices.GL43:
                                Evmeria.DeviceCommunicator.SupportLib.Devices.BloodGlucose.GL43 gl43 =
                                    new Evmeria.DeviceCommunicator.SupportLib.Devices.BloodGlucose.GL43();
                                try
                                {
                                    isDeviceConnected = gl43.CheckIfDeviceIsConnected();
                                }
                                catch (Exception)
                                {
                                }
                                break;
                            case Devices.GL50:
                                Evmeria.DeviceCommunicator.SupportLib.Devices.BloodGlucose.GL50 gl50 =
                                    new Evmeria.DeviceCommunicator.SupportLib.Devices.BloodGlucose.GL50();
                                try
                                {
                                    isDeviceConnected = gl50.CheckIfDeviceIsConnected();
                                }
                                catch (Exception)
                                {
                                }
                                break;

                            case Devices.BM75:
                                Evmeria.DeviceCommunicator.SupportLib.Devices.BloodPressure.BM75 bm75 =
                                   new Evmeria.DeviceCommunicator.SupportLib.Devices.BloodPressure.BM75();
                                try
                                {
                                    isDeviceConnected = bm75.CheckIfDeviceIsConnected();
                                }
                                catch
                                {
                                }
                                break;

                            case Devices.BM85:
                                Evmeria.DeviceCommunicator.SupportLib.Devices.BloodPressure.BM85 bm85 =
                                   new Evmeria.DeviceCommunicator.SupportLib.Devices.BloodPressure.BM85();
                                try
                                {
                                    isDeviceConnected = bm85.CheckIfDeviceIsConnected();
                                }
                                catch
                                {
                                }
                                break;
                        }
                        // Stops at the first device that reports connected, so later devices are
                        // not probed.
                        if (isDeviceConnected == true)
                            break;
                    }
                }
            }
            return isDeviceConnected;
        }

        /// <summary>
        /// To show Busy indicator
        /// </summary>
        /// <param name="set"> true - Shows bussy indicator, false-hides Busy Indicator</param>
        public static void ShowHideBusyIndicator(bool set = true)
        {
            // The busy state is not reference-counted. Repeated shows set it only once, and a
            // single hide restores the cursor and input however many shows came before. Showing
            // sets the wait cursor for the whole application through Mouse.OverrideCursor and
            // turns off hit testing on mainWindow, so clicks are ignored.
            if (set)
            {
                busyIndicator.Visibility = System.Windows.Visibility.Visible;

                if (!busyIndicator.IsBusy)
                {
                    busyIndicator.IsBusy = true;
                    Mouse.OverrideCursor = Cursors.Wait;
                    mainWindow.IsHitTestVisible = false;
                }
            }
            else
            {
                // Hiding clears IsBusy but leaves Visibility unchanged. The cursor and hit testing
                // are restored even when the indicator was not busy.
                if (busyIndicator.IsBusy)
                {
                    busyIndicator.IsBusy = false;
                }
                Mouse.OverrideCursor = null;
                mainWindow.IsHitTestVisible = true;
            }
        }

        #region When Time Out Is Called
        /// <summary>
        /// Used to save user data on the current page
        /// </summary>
        /// <returns></returns>
        public static bool SaveUserDataOnCurrentPage()
        {
            // Only a UserControl page is asked to save, by calling its public SaveData method with
            // a single false argument. Child windows, other page types and pages without SaveData
            // give false. currentSelectedPage must not be null.
            bool isSaved = false;

            switch (GeneralDeclaration.currentSelectedPage.PageType)
            {
                case PageType.UserControl:
                    UserControl uControl = GeneralDeclaration.currentSelectedPage.PageName as UserControl;
                    if (uControl != null)
                    {
                        MethodInfo dynMethod = uControl.GetType().GetMethod("SaveData");
                        if (dynMethod != null)
                            isSaved = HelperMethods.ConvertToBoolean(dynMethod.Invoke(uControl, new object[] { false }));
                    }
                    break;
            }

            return isSaved;
        }
        #endregion
        #endregion

        #region Initial values
        /// <summary>
        /// Set initial values on glucose analysis page -MasterAnalysisTab.xml.cs
        /// </summary>
        private void InitializeSearchCriteriaForGlucoseMeasurements()
        {
            // Glucose analysis starts with these seven time blocks selected, in daily order from
            // before breakfast to bedtime. The list is replaced, not appended to.
            GeneralDeclaration.glucoseSearchTimeSlots = new List<GlucoseTimeBlocks>();
            GeneralDeclaration.glucoseSearchTimeSlots.Add(GlucoseTimeBlocks.Pre_Breakfast);
            GeneralDeclaration.glucoseSearchTimeSlots.Add(GlucoseTimeBlocks.Post_Breakfast);
            GeneralDeclaration.glucoseSearchTimeSlots.Add(GlucoseTimeBlocks.Pre_Lunch);
            GeneralDeclaration.glucoseSearchTimeSlots.Add(GlucoseTimeBlocks.Post_Lunch);
            GeneralDeclaration.glucoseSearchTimeSlots.Add(GlucoseTimeBlocks.Pre_Dinner);
            GeneralDeclaration.glucoseSearchTimeSlots.Add(GlucoseTimeBlocks.Post_Dinner);
            GeneralDeclaration.glucoseSearchTimeSlots.Add(GlucoseTimeBlocks.Bedtime);
        }

        /// <summary>
        /// Set initial values on BP analysis page 
        /// -MasterAnalysisTab.xml.cs /PulseMasterAnalysisTab.xml.cs
        /// </summary>
        private void InitializeSearchCriteriaForBloodPresureMeasurements()
        {
            // Blood pressure and pulse analysis start filtered on TimePeriod.RESTOFTHEDAY only.
            GeneralDeclaration.bloodPresureSearchTimeSlots = new List<TimePeriod>();
            GeneralDeclaration.bloodPresureSearchTimeSlots.Add(TimePeriod.RESTOFTHEDAY);
        }
        #endregion

        #region Prapare View
        /// <summary>
        /// Create item for Y-Axis
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="val"></param>
        /// <param name="rowNum"></param>
        /// <param name="totRows"></param>
        /// <param name="noOfMinorTicks"></param>
        public static void CreateGridItemForAxisY(Grid grid, string val, int rowNum, int totRows, int noOfMinorTicks)
        {
            // Builds one label and its minor ticks for a Y-axis grid. Labels are numbered 0 to
            // totRows, one more than there are rows: every call except the last adds a row, and
            // the last label sits bottom-aligned in the final row instead of getting a new one.
            // For totRows 4, calls 0 to 3 add rows 0 to 3, and call 4 places its label at the
            // bottom of row 3. Calls must run in increasing rowNum order so the row indexes exist.
            if (rowNum != totRows)
                grid.RowDefinitions.Add(new RowDefinition());

            TextBlock tb = new TextBlock();
            tb.HorizontalAlignment = HorizontalAlignment.Center;
            if (rowNum == totRows)
                tb.VerticalAlignment = VerticalAlignment.Bottom;
            else
                tb.VerticalAlignment = VerticalAlignment.Top;
            tb.TextAlignment = TextAlignment.Right;
            tb.Text = val;
            tb.Style = Application.Current.Resources["AxisText"] as Style;
            // Inner labels are moved up by 8 units so their text straddles the row's top edge. The
            // first and last labels sit flush inside the grid.
            if (rowNum == 0 || rowNum == totRows)
                tb.Margin = new Thickness(0, 0, 0, 0);
            else
                tb.Margin = new Thickness(0, -8, 0, 0);

            grid.Children.Add(tb);

            if (rowNum == totRows)
                Grid.SetRow(tb, rowNum - 1);
            else
                Grid.SetRow(tb, rowNum);

            // The minor ticks live in a right-aligned nested grid that fills the row and is split
            // into noOfMinorTicks equal rows, each with a 1 by 8 black line on its bottom edge.
            // The last tick is hidden because it would fall on the row's own bottom, where the
            // next label sits. With 5 ticks, 4 visible lines split the row into fifths.
            Grid gridMinor = new Grid();
            gridMinor.HorizontalAlignment = HorizontalAlignment.Right;
            gridMinor.VerticalAlignment = VerticalAlignment.Stretch;

            for (int i = 0; i < noOfMinorTicks; i++)
            {
                gridMinor.RowDefinitions.Add(new RowDefinition());

                Border bd = new Border();
                gridMinor.Children.Add(bd);
                bd.Height = 1;
                bd.Width = 8;
                bd.Background = System.Windows.Media.Brushes.Black;
                bd.VerticalAlignment = VerticalAlignment.Bottom;
                if (i == noOfMinorTicks - 1)
                    bd.Visibility = Visibility.Hidden;

                Grid.SetRow(bd, i);
            }

            grid.Children.Add(gridMinor);

            if (rowNum == totRows)
                Grid.SetRow(gridMinor, rowNum - 1);
            else
                Grid.SetRow(gridMinor, rowNum);
        }
        #endregion

        #region WHO grade formatting
        /// <summary>
        /// Get the tooltip text for a WHO grade
        /// </summary>
        /// <param name="grade"></param>
        /// <returns></returns>
        public static string GetWHOToolTip(WHOGrade grade)
        {
            // Maps a grade to its localized legend text; Optimum reads the key ending in Optimal.
            // None and any other value give an empty string. Each key must exist in the
            // application resources.
            switch (grade)
            {
                case WHOGrade.Grade3:
                    return Application.Current.Resources["DistributedAnalysis_LegendName_Grade3"].ToString();

                case WHOGrade.Grade2:
                    return Application.Current.Resources["DistributedAnalysis_LegendName_Grade2"].ToString();

                case WHOGrade.Grade1:
                    return Application.Current.Resources["DistributedAnalysis_LegendName_Grade1"].ToString();

                case WHOGrade.HighNormal:
                    return Application.Current.Resources["DistributedAnalysis_LegendName_HighNormal"].ToString();

                case WHOGrade.Normal:
                    return Application.Current.Resources["DistributedAnalysis_LegendName_Normal"].ToString();

                case WHOGrade.Optimum:
                    return Application.Current.Resources["DistributedAnalysis_LegendName_Optimal"].ToString();

                case WHOGrade.None:
                    return string.Empty;

                default:
                    return string.Empty;
            }
        }
        #endregion

        #region Get Image from Path 
        /// <summary>
        /// Get the image's path
        /// </summary>
        /// <param name="path"></param>
        /// <param name="urikind"></param>
        /// <returns></returns>
        public static System.Windows.Media.Imaging.BitmapImage GetBitmapImage(string path, UriKind urikind = UriKind.Relative)
        {
            // UriSource must be set between BeginInit and EndInit, because the image's source
            // cannot be changed after EndInit. The path must be a valid URI of the given kind,
            // relative by default, or the Uri constructor throws.
            System.Windows.Media.Imaging.BitmapImage image = new System.Windows.Media.Imaging.BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri(path, urikind);
            image.EndInit();
            return image;
        }

        #endregion

        // Show and hide the date range from the top-right corner of the window. (For print of PDF)
        public static void ShowHideDateRange(bool hide = true)
        {
            // The dates use ToShortDateString, so they follow the ShortDatePattern that
            // SetAppCulture put on the current thread's culture. Hiding collapses the panel but
            // keeps the text.
            if (!hide)
            {
                FromDate.Text = GeneralDeclaration.FromDate.ToShortDateString();
                ToDate.Text = GeneralDeclaration.ToDate.ToShortDateString();

                DateRangeStackPanel.Visibility = Visibility.Visible;
            }
            else
                DateRangeStackPanel.Visibility = Visibility.Collapsed;
        }

        #region X-Axis and Y-Axis Common
        /// <summary>
        /// Used to set values for Y-Axis
        /// </summary>
        /// <param name="radChart"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <param name="deviceClassName"></param>
        /// <param name="maxValue"></param>
        public static void SetYAxes(RadChart radChart, int min, int max, DeviceClassName deviceClassName, decimal maxValue = 0)
        {
            // Sets a fixed Y-axis range and step on the chart from the data's min and max. Equal
            // values get a narrow window with half steps. Otherwise the range is widened to
            // multiples of 5 or 10, a step is chosen from the span, and both ends are pushed out
            // by about one step. A negative start is raised to 0, and the end is capped per device
            // class.
            int Start = 0;
            int End = 0;
            int maxYAxisValue = 0;
            double Step = 0;
            int n = 0;
            // When all values are equal there is no span to round, so a window with half steps is
            // built around the value. The upper end comes from maxValue when it is given, else from
            // max: min = max = 80 with maxValue = 80 gives 79 to 82 in steps of 0.5.
            if (max == min)
            {
                Start = min - 1;
                // When every value is 0 and no maxValue is given there is no range to show, so the
                // method returns and leaves the chart's axis untouched.
                if (max == 0 && maxValue == 0)
                    return;
                max = (maxValue != 0 ? (int)maxValue : max) + 1;
                End = max + 1;
                Step = 0.5;
            }
            else
            {
                // The rounding unit follows the span: under 30 rounds to multiples of 5, otherwise
                // to multiples of 10. For min 62 and max 148 the span is 86, so Start becomes 60
                // and End becomes 150.
                int Val = max - min;
                if (Val < 30)
                    n = 5;
                else
                    n = 10;
                // Rounds min down to the unit. For min 73 with unit 5, 73 % 5 is 3, so Start
                // becomes 70.
                if (min % n == 0)
                    Start = min;
                else
                    Start = min - (min % n);
                if (Start < 0)
                    Start = 0;

                // Rounds max up to the next multiple of the unit; 148 with unit 10 gives 150.
                if (max % n == 0)
                    End = max;
                else
                    End = max + (n - (max % n));

                // Spans under 5 step by 1 and spans under 10 step by 2. For min 100 and max 103
                // the rounded ends are 100 and 105, and the final axis runs from 99 to 105 in
                // steps of 1. For min 71 and max 78 it runs from 68 to 82 in steps of 2.
                if (Val < 5)
                {
                    Step = 1;
                    End = GetFinalEndValue(End, 1, max);
                    Start = GetFinalStartValue(Start, 1, min);
                }
                else if (Val < 10)
                {
                    Step = 2;
                    End = GetFinalEndValue(End, 2, max);
                    Start = GetFinalStartValue(Start, 2, min);
                }
                else
                {
                    // The raw step is ten times Val/20 rounded, roughly half the span. Math.Round
                    // on a decimal rounds halves to even, so a span of 50 gives 2.5, then 2, then
                    // a raw step of 20, while 70 gives 3.5, then 4, then 40. A span of 10 rounds
                    // to 0.
                    int x = (int)Math.Round(Val / 20M);
                    Step = 10 * x;

                    // Snaps the raw step to 5, 10, 25, 50, 100, 500 or 1000; only pulse-oximeter
                    // charts may go higher, to 5000, 10000 or 25000. Above 100 the tests are
                    // strict and below they are not, so exactly 100 becomes 50, exactly 500
                    // becomes 100, 40 becomes 25 and 0 becomes 5. A raw step of 1500 becomes 1000
                    // for every class, since the pulse-oximeter rungs start above 5000.
                    if (Step > 25000 && deviceClassName == DeviceClassName.PulseOximeter)
                        Step = 25000;
                    else if (Step > 10000 && deviceClassName == DeviceClassName.PulseOximeter)
                        Step = 10000;
                    else if (Step > 5000 && deviceClassName == DeviceClassName.PulseOximeter)
                        Step = 5000;
                    else if (Step > 1000)
                        Step = 1000;
                    else if (Step > 500)
                        Step = 500;
                    else if (Step > 100)
                    {
                        Step = 100;
                    }
                    else
                    {
                        if (Step >= 50)
                        {
                            Step = 50;
                        }
                        else if (Step >= 25)
                        {
                            Step = 25;
                        }
                        else if (Step >= 10)
                        { Step = 10; }
                        else
                            Step = 5;
                    }

                    // Both ends move out by one step and align to it. For span 86 with step 25,
                    // End goes from 150 to 175 and Start from 60 to 25, leaving a margin beyond
                    // the data.
                    End = GetFinalEndValue(End, (int)Step, max);
                    Start = GetFinalStartValue(Start, (int)Step, min);
                }
            }
            // The axis never starts below 0. With steps under 5, an odd End is lowered by one. For
            // example, min and max 0 with maxValue 5 would give a half-step window from -1 to 7,
            // which becomes 0 to 6.
            if (Start <= 0)
            {
                Start = 0;
                if (Step < 5 && End % 2 != 0)
                    --End;
            }

            // Caps the top per device class: 300 for blood pressure and the analysis master, 700
            // for the scale, and no cap for other classes. The step is not recomputed after
            // capping.
            if (deviceClassName == DeviceClassName.BloodPressureMonitor)
            {
                if (End > 300)
                    End = 300;
            }
            else if (deviceClassName == DeviceClassName.DiagnosticScaleMonitor)
            { if (End > 700) End = 700; }
            else if (deviceClassName == DeviceClassName.AnalysisMaster)
            { if (End > 300) End = 300; }
            // With AutoRange off, the chart uses MinValue, MaxValue and Step exactly as set. The
            // equal-values case is the only one that yields a non-integer Step.
            radChart.DefaultView.ChartArea.AxisY.AutoRange = false;
            radChart.DefaultView.ChartArea.AxisY.MinValue = Start;
            radChart.DefaultView.ChartArea.AxisY.MaxValue = End;
            radChart.DefaultView.ChartArea.AxisY.Step = Step;
        }


        /// <summary>
        /// Get Get finalStart value for setting axis.
        /// </summary>
        /// <param name="start"></param>
        /// <param name="steps"></param>
        /// <param name="min"></param>
        /// <returns></returns>
        private static int GetFinalStartValue(int start, int steps, int min)
        {
            // Moves start down one step and then down to a multiple of the step. For steps under 5
            // it then walks back up while start plus two steps is still below min. For start 70,
            // step 2 and min 71, start becomes 68 and stays there, since 68 + 4 reaches 71.
            start -= steps;
            if (!(start % steps == 0))
                start -= start % steps;
            if (steps < 5)
            {
                while (!(start + steps * 2 >= min))
                    start += steps;
            }
            return start;
        }

        /// <summary>
        /// Get the final end value for setting axis.
        /// </summary>
        /// <param name="end"></param>
        /// <param name="steps"></param>
        /// <param name="maxValue"></param>
        /// <returns></returns>
        private static int GetFinalEndValue(int end, int steps, int maxValue)
        {
            // Mirror of GetFinalStartValue: end moves up one step and then up to a multiple of it.
            // For steps under 5 it walks back down while end minus two steps is still above
            // maxValue. For end 105, step 1 and max 103, end goes to 106 and then back to 105,
            // where 105 - 2 equals 103.
            end += steps;
            if (!(end % steps == 0))
                end += steps - (end % steps);
            if (steps < 5)
            {

                while (!(end - steps * 2 <= maxValue))
                    end -= steps;
            }
            return end;
        }

        /// <summary>
        /// Get the no of minor tics on X-Axis.
        /// </summary>
        /// <param name="ActualStep"></param>
        /// <returns></returns>
        public static int GetMinorTics(int ActualStep)
        {
            // Uses the first of 5, 4, 3 and 2 that divides the step as the tick count: 10 and 20
            // give 5, 8 gives 4, 9 gives 3, and 0 gives 5. A step such as 7 falls through to 1,
            // since every integer is divisible by 1.
            int minorTics = 0;
            if (ActualStep % 5 == 0)
                minorTics = 5;
            else if (ActualStep % 4 == 0)
                minorTics = 4;
            else if (ActualStep % 3 == 0)
                minorTics = 3;
            else if (ActualStep % 2 == 0)
                minorTics = 2;
            else if (ActualStep % 1 == 0)
                minorTics = 1;
            return minorTics;
        }
        #endregion

        /// <summary>
        /// Check for application update
        /// </summary>
        public static void CheckForApplicationUpdate()
        {
            // Checks for a newer version only when HelperClass reports an internet connection. No
            // update does nothing, and a failure shows the error text through clsShowMsg. A
            // success asks through MessageBoxTest and opens the download URL if the user confirms.
            // Every exception is swallowed, so a check that throws shows nothing.
            try
            {
                UpdateCheckResult updateCheckResult = new UpdateCheckResult();
                HelperClass commonFunction = new HelperClass();
                if (commonFunction.IsConnectedToInternet())
                {
                    updateCheckResult = commonFunction.CheckPcUpdate(GeneralDeclaration.version);

                    if (updateCheckResult.UpdateResult == UpdateCheckStatus.NoUpdate)
                    {
                        //Nothing to do
                    }
                    else if (updateCheckResult.UpdateResult == UpdateCheckStatus.Failure)
                    {
                        clsShowMsg.ShowOkMsg(updateCheckResult.ErrorString);

                    }
                    else if (updateCheckResult.UpdateResult == UpdateCheckStatus.Success)
                    {
                        MessageBoxTest eShowMsg = new MessageBoxTest();
                        eShowMsg.txtblkMessage.Text = Application.Current.Resources["NewUpdateAvailable"].ToString();
                        // Only a true dialog result continues, and the URL is then started only
                        // when its text is not empty.
                        if (Convert.ToBoolean(eShowMsg.ShowDialog()))
                            if (updateCheckResult.DownloadUrl.ToString() != string.Empty)
                                Process.Start(new ProcessStartInfo(updateCheckResult.DownloadUrl));
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Used to check the internet is connected or not
        /// </summary>
        /// <param name="pingURL"></param>
        /// <returns></returns>
        public static bool IsConnectedToInternet(string pingURL)
        {
            // Sends one HTTP request to pingURL with GeneralDeclaration.RequestTimeout and the
            // user's default network credentials. Only a final 200 response gives true, so another
            // success code such as 204 gives false. HttpWebRequest follows redirects by default,
            // so a redirect ending in 200 counts as connected. Error statuses, timeouts, name
            // failures, non-HTTP schemes and invalid URLs throw, and the exception is caught and
            // yields false.
            bool isConnectedToInternet = false;
            try
            {
                System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)(System.Net.WebRequest.Create(pingURL));
                request.Timeout = GeneralDeclaration.RequestTimeout;
                request.Credentials = CredentialCache.DefaultNetworkCredentials;
                // The using block disposes the response, which releases its connection whatever
                // the status.
                using (System.Net.HttpWebResponse httpWebResponse = (System.Net.HttpWebResponse)(request.GetResponse()))
                {
                    if (httpWebResponse.StatusCode == HttpStatusCode.OK)
                        isConnectedToInternet = true;
                }
            }
            catch (Exception)
            {

            }
            return isConnectedToInternet;
        }

        /// <summary>
        /// To abort update thread
        /// </summary>
        public static void AbortUpdateThread()
        {
            // updateCheckThread must be set before this is called. Only a thread whose ThreadState
            // equals Running exactly is aborted. ThreadState is a flags value, so a thread that is
            // waiting, sleeping or marked Background has a different value and is left alone.
            if (updateCheckThread.ThreadState == System.Threading.ThreadState.Running)
                updateCheckThread.Abort();
        }

        /// <summary>
        /// Used to show message HelperServiceStatus yes no button message
        /// </summary>
        /// <param name="strMsgVal"></param>
        /// <returns></returns>
        public static SelectedButton ShowDeleteUserOptionMsg(string strMsgVal)
        {
            // Offers the HelperServiceStatus button set and returns the dialog's selectedButton,
            // so callers get the specific button rather than a bool.
            customMessageBox = new chMessageBox();
            customMessage = new CustomMessageBox();
            customMessage.MessageText = strMsgVal;
            customMessage.MessageButtons = CustomMessageBox.MessageBoxButtons.HelperServiceStatus;
            if (!messageBoxHelpIcon.ToString().Equals(string.Empty) &&
                (messageBoxHelpIcon == CustomMessageBox.MessageBoxIcon.HelpGlucose ||
                messageBoxHelpIcon == CustomMessageBox.MessageBoxIcon.HelpBloodPressure))
                customMessage.MessageIcon = messageBoxHelpIcon;
            else
                customMessage.MessageIcon = CustomMessageBox.MessageBoxIcon.Information;
            customMessageBox.ShowDialog();
            return customMessageBox.selectedButton;
        }

        /// <summary>
        /// Used to show message HelperServiceStatus yes no button message
        /// </summary>
        /// <param name="strMsgVal"></param>
        /// <returns></returns>
        public static SelectedButton ShowDataTransferOption(string strMsgVal)
        {
            // Same pattern with the DataTransferOption button set; the chosen button comes back
            // through selectedButton.
            customMessageBox = new chMessageBox();
            customMessage = new CustomMessageBox();
            customMessage.MessageText = strMsgVal;
            customMessage.MessageButtons = CustomMessageBox.MessageBoxButtons.DataTransferOption;
            if (!messageBoxHelpIcon.ToString().Equals(string.Empty) && (messageBoxHelpIcon == CustomMessageBox.MessageBoxIcon.HelpGlucose ||
                messageBoxHelpIcon == CustomMessageBox.MessageBoxIcon.HelpBloodPressure))
                customMessage.MessageIcon = messageBoxHelpIcon;
            else
                customMessage.MessageIcon = CustomMessageBox.MessageBoxIcon.Information;
            customMessageBox.ShowDialog();
            return customMessageBox.selectedButton;
        }
    }
}
