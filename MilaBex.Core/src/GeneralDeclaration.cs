using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using MilaBex.Core.Entity;
using System.Windows.Forms;
using Microsoft.Health;
using System.Configuration;
using System.IO;
using SharpRaven;

namespace MilaBex.Core
{
    /// <summary>
    /// Every member except loadUserDeviceSetting is static shared state, set up when the class is
    /// first touched. Field initializers run in textual order, so a field may only read fields
    /// declared above it. Many initializers read app.config with no fallback. If one of those keys
    /// is missing or malformed, the type initializer throws and every later access to the class
    /// fails with TypeInitializationException. Values computed here, such as pastDate, are taken
    /// once at that moment and never recomputed.
    /// </summary>
    public class GeneralDeclaration
    {
        ///<summary>
        /// isDuplicateCheck Is to check that when user wants to transfer his own record then it should be not selected as duplicate record.
        ///</summary>
        public static int isDuplicateCheck = 0;
        
        //Culture string
        ///<summary>
        /// Specifies the language and Culture string
        ///</summary>
        public static string germanCulture = "de-DE";

        ///<summary>
        /// Specifies the language and Culture string
        ///</summary>
        public static string englishCulture = "en-US";

        ///<summary>
        /// Current Culture string
        ///</summary>
        public static string CurrentAppCulture = "en-US";
        
        ///<summary>
        /// Specifies the language and Culture string
        ///</summary>
         public static string frenchCulture = "fr-FR";
         public static string frenchbelgiumCulture = "fr-BG";

        ///<summary>
        /// Specifies the language and Culture string
        ///</summary>
        public static string italianCulture = "it-IT";

        ///<summary>
        /// Specifies the language and Culture string
        ///</summary>
        public static string spanishCulture = "es-ES";

        ///<summary>
        /// Specifies the language and Culture string
        ///</summary>
        public static string dutchCulture = "nl-NL";

        ///<summary>
        /// Specifies the language and Culture string
        ///</summary>
        public static string swedishCulture = "sv-SE";

        ///<summary>
        /// Specifies the language and Culture string
        ///</summary>
        public static string czechCulture = "cs-CZ";

        ///<summary>
        /// Specifies the language and Culture string
        ///</summary>
        public static string danishCulture = "da-DK";

        ///<summary>
        /// Specifies the language and Culture string
        ///</summary>
        public static string hungarianCulture = "hu-HU";

        ///<summary>
        /// Specifies the language and Culture string
        ///</summary>
        public static string polishCulture = "pl-PL";

        ///<summary>
        /// Specifies the language and Culture string
        ///</summary>
        public static string portugueseCulture = "pt-PT";

        ///<summary>
        /// Specifies the language and Culture string
        ///</summary>
        public static string romanianCulture = "ro-RO";

        ///<summary>
        /// Specifies the language and Culture string
        ///</summary>
        public static string slowakCulture = "sk-SK";

        ///<summary>
        /// Specifies the language and Culture string
        ///</summary>
        public static string slovenianCulture = "sl-SI"; 

        ///<summary>
        /// Specifies the language and Culture string
        ///</summary>
        public static string finnishCulture = "fi-FI";

        ///<summary>
        /// Specifies the language and Culture string
        ///</summary>
        public static string greekCulture = "el-GR";

        /// Specifies the language and Culture string
        ///</summary>
        public static string bulgarianCulture = "bg-BG";

        /// Specifies the language and Culture string
        ///</summary>
        public static string croatianCulture = "hr-HR";

        /// Specifies the language and Culture string
        ///</summary>
        public static string russianCulture = "ru-RU";

        /// Specifies the language and Culture string
        ///</summary>
        public static string serbianLatinCulture = "sr-Latn-RS";

        /// <summary>
        /// The order of this list is the order of the cultures listed. Adding a language means
        /// adding its code here as well as declaring a field above.
        /// </summary>
        public static string[] supportedCulture = { "en-US", "de-DE", "es-ES", "fr-FR", "it-IT", "nl-NL", "sv-SE", "pl-PL", "pt-PT", "el-GR", "da-DK", "sl-SI", "hu-HU", "ro-RO", "sk-SK", "fi-FI", "cs-CZ", "bg-BG" };

        ///<summary>
        /// Current Culture Info Object
        ///</summary>
		public static System.Globalization.CultureInfo CurrentAppCultureInfo = new System.Globalization.CultureInfo("en-US", false);

        /// <summary>
        /// With useUserOverride set to false, the user's regional-settings customisations are
        /// ignored, so formatting with this object stays fixed to the stock en-US conventions.
        /// </summary>
        public static System.Globalization.CultureInfo englishCultureInfo = new System.Globalization.CultureInfo("en-US", false);

        /// <summary>
        /// Null until assigned elsewhere, so read it only after that point.
        /// </summary>
        public static System.Globalization.CultureInfo UserMachineCultureInfo;
        /// <summary>
        /// Null until assigned, like UserMachineCultureInfo.
        /// </summary>
        public static System.Globalization.CultureInfo startupCultureInfo;

        ///<summary>
        /// Specifies the settings url
        ///</summary>
        public static Settings settings = new Settings();

        //Error Log File Name
        ///<summary>
        /// Specifies the application Error LogFile Name
        ///</summary>
        public static string dataTransferErrorLogFileName = "DataTransferErrorLog.txt";

        ///<summary>
        /// Specifies the error log file name.
        ///</summary>
        public static string applicationErrorLogFileName = "ApplicationErrorLog.txt";

        ///<summary>
        /// Specifies the error log file name.
        ///</summary>
        public static string excelErrorLogFileName = "ExcelExportLog.txt";

        //Driver Name
        ///<summary>
        /// Specifies the registry name of the blood pressure monitor driver
        ///</summary>
        public static string BMDriverName = ConfigurationManager.AppSettings["BMDriverRegistryName"];

        ///<summary>
        /// Specifies the registry name of the glucose meter driver
        ///</summary>
        public static string GLDriverName = ConfigurationManager.AppSettings["GLDriverRegistryName"];

        ///<summary>
        /// Specifies the session log content.
        ///</summary>
        public static StringBuilder logContent = new StringBuilder();

        //Quit the application from the main form for Single instance running of the application.
        public static bool quitApplicationFromMainForm = true;

        ///<summary>
        /// To handle application log in to Sentry Log
        ///</summary>
        public static SharpRaven.RavenClient ravenClient = new SharpRaven.RavenClient(ConfigurationManager.AppSettings["SentryURL"]);

        //Time slot
        // Morning start Time span.

        ///<summary>
        /// Used for Morning,DayTime,Evening,Night consumption Times
        ///</summary>
        public static TimeSpan morningStartTime = new TimeSpan(5, 0, 0);

        // Morning end Time span.
        ///<summary>
        /// Used for Morning,DayTime,Evening,Night consumption Times
        ///</summary>
        public static TimeSpan morningEndTime = new TimeSpan(9, 0, 0);

        // DayTime start Time span.
        public static TimeSpan dayTimeStartTime = new TimeSpan(9, 1, 0);

        // DayTime end Time span.
        public static TimeSpan dayTimeEndTime = new TimeSpan(17, 59, 0);

        // Evening start Time span.
        public static TimeSpan eveningStartTime = new TimeSpan(18, 0, 0);

        // Evening end Time span.
        public static TimeSpan eveningEndTime = new TimeSpan(20, 0, 0);

        // Night start Time span.
        public static TimeSpan nightStartTime = new TimeSpan(20, 1, 0);

        // Night end Time span.
        public static TimeSpan nightEndTime = new TimeSpan(4, 59, 0);

        //User Select Event
        public static bool IsSelectUser = false;

        //Synchronization
        ///<summary>
        /// To check weather the data syn is in progress or not
        ///</summary>
        public static bool IsSynchronization = false;

        #region Home Page URL

        ///<summary>
        /// Path for help manual viewing
        ///</summary>
        public static string homePageURL = ConfigurationManager.AppSettings["HomePageURL"];

        /// <summary>
        /// AppSettings returns null for a missing key without throwing, so these page addresses can
        /// be null.
        /// </summary>
        public static string homePageGermanURL = ConfigurationManager.AppSettings["HomePageGermanURL"];

        public static string homePageFrenchURL = ConfigurationManager.AppSettings["HomePageFrenchURL"];

        public static string homePageItalianURL = ConfigurationManager.AppSettings["HomePageItalianURL"];

        public static string homePageSpanishURL = ConfigurationManager.AppSettings["HomePageSpanishURL"];

        ///<summary>
        /// Path for help manual viewing
        ///</summary>
        public static string homePageMedicalURL = ConfigurationManager.AppSettings["HomePageMedicalURL"];

        ///<summary>
        /// Path for help manual viewing in German
        ///</summary>
        public static string homePageMedicalGermanURL = ConfigurationManager.AppSettings["HomePageMedicalGermanURL"];

        ///<summary>
        /// Path for help manual viewing in Italian
        ///</summary>
        public static string homePageMedicalItalianURL = ConfigurationManager.AppSettings["HomePageMedicalItalianURL"];

        ///<summary>
        /// UPDATE URL
        ///</summary>
        public static string updateURL = ConfigurationManager.AppSettings["UpdateUrl"];

        ///<summary>
        /// Operation manual
        ///</summary>
        public static string operationManualName = ConfigurationManager.AppSettings["OperationManual"];
        #endregion

        #region Global Declarations
        public static int RequestTimeout = 5000;
        public static string desktopIcon = "Desktop.ico";
        /// <summary>
        /// Null if the key is absent, because there is no ToString here to throw.
        /// </summary>
        public static string bpdriverFileName = ConfigurationManager.AppSettings["BMDriverName"];
        public static string gldriverFileName = ConfigurationManager.AppSettings["GLDriverName"];
        public static string ZipFileName = ConfigurationManager.AppSettings["ZipFileName"];
        #endregion

        #region Current Patient Details
        ///<summary>
        /// Specifies the HealthVaultClient class for current user
        ///</summary>
        public static HealthVaultClient hvClientForCurrentUser;

        ///<summary>
        /// Specifies the Patient class for current user
        ///</summary>

        public static Patient currentPatientDetails = new Patient();

        // CurrentUserApplicationID it is Record ID of the user 
        public static Guid currentUserApplicationID = new Guid();

        /// <summary>
        /// Empty until set, so checks against a specific value fail before then.
        /// </summary>
        public static string showStressLevel = string.Empty;

        ///<summary>
        /// Days for which data should be transfer
        ///</summary>
        public static int iDays = 7;

        ///<summary>
        /// Days to hide the dust bins of the chart
        ///</summary>
        public static int chartVisibilityDays = 1400;

        ///<summary>
        /// Specifies Date Selection
        ///</summary>
        public static string dateSearchCriteria = string.Empty;

        ///<summary>
        /// Specifies whether the layout update is required or not
        ///</summary>
        public static bool blnLayoutUpdate = true;

        ///<summary>
        /// Specifies the default image path for patient record
        ///</summary>
        public static string defaultImagePath = "/Images\\";

        /// <summary>
        /// An unset enum field holds the member with value 0.
        /// </summary>
        public static Enums.DeviceClassName currentSelectedDeviceClass;

        ///<summary>
        /// Specifies the device image folder path for patient record
        ///</summary>
        public static string deviceImagePath = "/Images\\Devices\\";

        ///<summary>
        /// It is used to track the current selected tab for DashBoard
        ///</summary>
        public static Enums.TabControlCatagory currentSelectedTabCategory;

        ///<summary>
        /// To check weather password is already saved
        ///</summary>
        public static bool alreadySavedPassword = false;

        //Time Span for PreBreakfast
        ///<summary>
        /// Used for PreBreakfast,PostBreakfast,PreLunch,PostLunch,PreDinner,PostDinner,Bed consumption Times
        ///</summary>
        public static string[] lstPreBreakfastStartTime = ConfigurationManager.AppSettings["PreBreakfastStartTime"].ToString().Split(',');
        /// <summary>
        /// Each slot boundary comes from a comma-separated "hours,minutes,seconds" setting, so
        /// "6,30,0" becomes 06:30:00. A missing key throws on ToString, and fewer than three parts
        /// throws IndexOutOfRangeException. The lst array must stay declared above its TimeSpan
        /// because initializers run in order. Every pair below follows the same rule.
        /// </summary>
        public static TimeSpan PreBreakfastStartTime = new TimeSpan(Convert.ToInt32(lstPreBreakfastStartTime[0]), Convert.ToInt32(lstPreBreakfastStartTime[1]), Convert.ToInt32(lstPreBreakfastStartTime[2]));

        ///<summary>
        /// Time Span for PreBreakfast
        /// Used for PreBreakfast,PostBreakfast,PreLunch,PostLunch,PreDinner,PostDinner,Bed consumption Times
        ///</summary>
        public static string[] lstPreBreakfastEndTime = ConfigurationManager.AppSettings["PreBreakfastEndTime"].ToString().Split(',');
        /// <summary>
        /// Same "h,m,s" parsing and ordering rule as PreBreakfastStartTime.
        /// </summary>
        public static TimeSpan PreBreakfastEndTime = new TimeSpan(Convert.ToInt32(lstPreBreakfastEndTime[0]), Convert.ToInt32(lstPreBreakfastEndTime[1]), Convert.ToInt32(lstPreBreakfastEndTime[2]));
        public static string[] lstPostBreakfastStartTime = ConfigurationManager.AppSettings["PostBreakfastStartTime"].ToString().Split(',');
        public static TimeSpan PostBreakfastStartTime = new TimeSpan(Convert.ToInt32(lstPostBreakfastStartTime[0]), Convert.ToInt32(lstPostBreakfastStartTime[1]), Convert.ToInt32(lstPostBreakfastStartTime[2]));
        public static string[] lstPostBreakfastEndTime = ConfigurationManager.AppSettings["PostBreakfastEndTime"].ToString().Split(',');
        public static TimeSpan PostBreakfastEndTime = new TimeSpan(Convert.ToInt32(lstPostBreakfastEndTime[0]), Convert.ToInt32(lstPostBreakfastEndTime[1]), Convert.ToInt32(lstPostBreakfastEndTime[2]));
        public static string[] lstPreLunchStartTime = ConfigurationManager.AppSettings["PreLunchStartTime"].ToString().Split(',');
        public static TimeSpan PreLunchStartTime = new TimeSpan(Convert.ToInt32(lstPreLunchStartTime[0]), Convert.ToInt32(lstPreLunchStartTime[1]), Convert.ToInt32(lstPreLunchStartTime[2]));
        public static string[] lstPreLunchEndTime = ConfigurationManager.AppSettings["PreLunchEndTime"].ToString().Split(',');
        public static TimeSpan PreLunchEndTime = new TimeSpan(Convert.ToInt32(lstPreLunchEndTime[0]), Convert.ToInt32(lstPreLunchEndTime[1]), Convert.ToInt32(lstPreLunchEndTime[2]));
        public static string[] lstPostLunchStartTime = ConfigurationManager.AppSettings["PostLunchStartTime"].ToString().Split(',');
        public static TimeSpan PostLunchStartTime = new TimeSpan(Convert.ToInt32(lstPostLunchStartTime[0]), Convert.ToInt32(lstPostLunchStartTime[1]), Convert.ToInt32(lstPostLunchStartTime[2]));
        public static string[] lstPostLunchEndTime = ConfigurationManager.AppSettings["PostLunchEndTime"].ToString().Split(',');
        public static TimeSpan PostLunchEndTime = new TimeSpan(Convert.ToInt32(lstPostLunchEndTime[0]), Convert.ToInt32(lstPostLunchEndTime[1]), Convert.ToInt32(lstPostLunchEndTime[2]));
        public static string[] lstPreDinnerStartTime = ConfigurationManager.AppSettings["PreDinnerStartTime"].ToString().Split(',');
        public static TimeSpan PreDinnerStartTime = new TimeSpan(Convert.ToInt32(lstPreDinnerStartTime[0]), Convert.ToInt32(lstPreDinnerStartTime[1]), Convert.ToInt32(lstPreDinnerStartTime[2]));
        public static string[] lstPreDinnerEndTime = ConfigurationManager.AppSettings["PreDinnerEndTime"].ToString().Split(',');
        public static TimeSpan PreDinnerEndTime = new TimeSpan(Convert.ToInt32(lstPreDinnerEndTime[0]), Convert.ToInt32(lstPreDinnerEndTime[1]), Convert.ToInt32(lstPreDinnerEndTime[2]));
        public static string[] lstPostDinnerStartTime = ConfigurationManager.AppSettings["PostDinnerStartTime"].ToString().Split(',');
        public static TimeSpan PostDinnerStartTime = new TimeSpan(Convert.ToInt32(lstPostDinnerStartTime[0]), Convert.ToInt32(lstPostDinnerStartTime[1]), Convert.ToInt32(lstPostDinnerStartTime[2]));
        public static string[] lstPostDinnerEndTime = ConfigurationManager.AppSettings["PostDinnerEndTime"].ToString().Split(',');
        public static TimeSpan PostDinnerEndTime = new TimeSpan(Convert.ToInt32(lstPostDinnerEndTime[0]), Convert.ToInt32(lstPostDinnerEndTime[1]), Convert.ToInt32(lstPostDinnerEndTime[2]));
        public static string[] lstBedTimeStartTime = ConfigurationManager.AppSettings["BedTimeStartTime"].ToString().Split(',');
        public static TimeSpan BedTimeStartTime = new TimeSpan(Convert.ToInt32(lstBedTimeStartTime[0]), Convert.ToInt32(lstBedTimeStartTime[1]), Convert.ToInt32(lstBedTimeStartTime[2]));
        public static string[] lstBedTimeEndTime = ConfigurationManager.AppSettings["BedTimeEndTime"].ToString().Split(',');
        public static TimeSpan BedTimeEndTime = new TimeSpan(Convert.ToInt32(lstBedTimeEndTime[0]), Convert.ToInt32(lstBedTimeEndTime[1]), Convert.ToInt32(lstBedTimeEndTime[2]));

        /// <summary>
        /// These target bounds stay as strings and are not parsed here. A missing key throws on
        /// ToString during type initialization.
        /// </summary>
        public static string mgdlAboveTarget = ConfigurationManager.AppSettings["mgdlAboveTarget"].ToString();
        public static string mgdlWithinTargetStart = ConfigurationManager.AppSettings["mgdlWithinTargetStart"].ToString();
        public static string mgdlWithinTargetEnd = ConfigurationManager.AppSettings["mgdlWithinTargetEnd"].ToString();
        public static string mgdlBelowTarget = ConfigurationManager.AppSettings["mgdlBelowTarget"].ToString();
        public static string mmolAboveTarget = ConfigurationManager.AppSettings["mmolAboveTarget"].ToString();
        public static string mmolWithinTargetStart = ConfigurationManager.AppSettings["mmolWithinTargetStart"].ToString();
        public static string mmolWithinTargetEnd = ConfigurationManager.AppSettings["mmolWithinTargetEnd"].ToString();
        public static string mmolBelowTarget = ConfigurationManager.AppSettings["mmolBelowTarget"].ToString();
        /// <summary>
        /// Empty until a unit is assigned, so code comparing it against a unit name sees no match
        /// before then.
        /// </summary>
        public static string GlucoseMeasurementUnit = "";
        #endregion

        /// <summary>
        /// A fresh CurrentPage exists from load, so this field is never null unless reassigned.
        /// </summary>
        public static CurrentPage currentSelectedPage = new CurrentPage();

        ///<summary>
        /// To check weather the particular patient is selected or not in PatientList datagrid
        ///</summary>
        public static int currentPatientSelectedIndex = -1;

        ///<summary>
        /// To keep user profile picture image path
        ///</summary>
        public static string DefaultUserImagePath = @"/Images\icon_profile_hover.png";

        ///<summary>
        /// To keep default device image path
        ///</summary>
        public static string defaultDeviceImagePath = @"/Images\icon_nodevice_sel.png";

        ///<summary>
        /// Settings 16 * 16 image path
        ///</summary>
        public static string defaultSettingsImagePath = @"/Images\icon_Settings.png";

        ///<summary>
        /// Settings 16 * 16 image path
        ///</summary>
        public static string defaultSettingsHoverImagePath = @"/Images\icon_settings_hover.png";

        ///<summary>
        /// List holding records of all the Users device information from UserDevices Table
        ///</summary>
        public static List<UserDevices> AllUserDevices = new List<UserDevices>();

        ///<summary>
        /// List holding records of all the Current User device information from UserDevices Table
        ///</summary>
        public static List<UserDevices> UserDevicesForCurrentUser = new List<UserDevices>();

        ///<summary>
        /// List holding records of all the device class information
        ///</summary>
        public static List<DeviceClasses> allDeviceClasses = new List<DeviceClasses>();

        ///<summary>
        /// List holding records of all the device information
        ///</summary>
        public static List<Devices> AllDevices = new List<Devices>();

        ///<summary>
        /// List holding records of all the Patient information from Patient Table
        ///</summary>
        public static List<Patient> patientList;

        ///<summary>
        /// Public static variable containing selected device class name
        ///</summary>
        public static Enums.DeviceClassName CurrentSelectedDeviceClassName;

        /// <summary>
        /// Starts at 0, which is the first tab, until set.
        /// </summary>
        public static int currentSelectedTabIndex;

        ///<summary>
        /// From Date
        ///</summary>
        public static DateTime FromDate = new DateTime();

        ///<summary>
        /// To date
        ///</summary>
        public static DateTime ToDate = new DateTime();

        //To check it is combobox selection changed or not
        ///<summary>
        /// To check weather the Device is selected from the combo box or not 
        ///</summary>
        public static bool isDeviceComboSelectionChange = false;

        //To check it is device checkbox changed or not
        ///<summary>
        /// To check weather Device checkbox is checked or not 
        ///</summary>
        public static bool isDeviceCheckboxChangeChange = false;

        //To check it is grid selection changed or not
        ///<summary>
        /// To check weather selection is changed in the grid or not
        ///</summary>
        public static bool isGridSelectionChange = false;

        ///<summary>
        /// To keep currentSelectedPatientId
        ///</summary>
        public static int currentSelectedPatientId;

        //Excel Version.
        ///<summary>
        /// current office Version of the export container.
        ///</summary>
        public static int ExcelVersion = 11;

        ///<summary>
        /// Check whether user clicked on Image button or not
        ///</summary>
        public static bool UserClickedUserAddImage = false;

        ///<summary>
        /// Used when we need to call API explicitly
        ///</summary>
        public static bool testMode = HelperMethods.ConvertToBoolean(ConfigurationManager.AppSettings["TestMode"].ToString()); //true/false

        ///<summary>
        /// To decide to get online storage token refresh whenever Data is Inserted or Updated
        ///</summary>
        public static bool IsRecordInsertedOrUpdated = false;

        ///<summary>
        /// Used to check patient got changed
        ///</summary>
        public static bool IsPatientSelectionChanged = false;

        ///<summary>
        /// Specifies the list of glucose time slots for glucose search criteria
        ///</summary>
        public static List<Enums.GlucoseTimeBlocks> glucoseSearchTimeSlots;

        ///<summary>
        /// Specifies the list of blood pressure time slots for glucose search criteria
        ///</summary>
        public static List<Enums.TimePeriod> bloodPresureSearchTimeSlots;

        ///<summary>
        /// It is used to track the current combo box selected item in settings page
        ///</summary>
        public static Enums.SettingsComboItems currentSelectedSettingsItem;

        ///<summary>
        /// It is used to store password specified by the user to move the sqlite database to internal database
        ///</summary>
        public static string password = "<DATABASE_PASSWORD>";

        ///<summary>
        /// List holding records of all the users Glucose settings
        ///</summary>
        public static List<GlucoseSettings> GlucoseSettingsForAllUsers;

        ///<summary>
        /// Invividual instance holding records of currentUsers  Glucose setting
        ///</summary>
        public static GlucoseSettings GlucoseSettingForCurrentUser;

        ///<summary>
        /// list holding records of all the user durations settings
        ///</summary>
        public static List<DeviceClassDurationSettings> DurationSettingsForAllUsers;

        ///<summary>
        /// list holding records of current user durations settings
        ///</summary>
        public static List<DeviceClassDurationSettings> DurationSettingsForCurrentUser;
        /// <summary>
        /// Display suffixes for the earliest and latest selectable times, in 12-hour and 24-hour
        /// form.
        /// </summary>
        public static string minimumTime12Hours = "(00:00 AM)";
        public static string minimumTime24Hours = "(00:00)";
        public static string maximumTime12Hours = "(11:59 PM)";
        public static string maximumTime24Hours = "(23:59)";

        ///<summary>
        /// Dictionary holding records of all the ideal weights of all types for the reference weight configured
        ///</summary>
        public static Dictionary<Enums.WeightType, List<double>> idealWeightDictionary = new Dictionary<Enums.WeightType, List<double>>();

        ///<summary>
        /// Message to display when sugar level less than 20 is occured
        ///</summary>
        public static string GlucoseSugarLevelLow = string.Empty;

        ///<summary>
        /// Message to display when sugar level more than 600 is occured
        ///</summary>
        public static string GlucoseSugarLevelHigh = string.Empty;

        ///<summary>
        /// Message to display when user enters invalid age for patient
        ///</summary>
        public static string InvalidAgeForUsers = string.Empty;

        ///<summary>
        /// Message to display when user enters invalid height for patient
        ///</summary>
        public static string InvalidHeightForUsers = string.Empty;

        ///<summary>
        /// To check the current bingable property value is changed or not
        ///</summary>
        public static bool IsValueChanged = false;

        ///<summary>
        /// Message to be displayed when the image is available for the record saved in database
        ///</summary>
        public static string ImageToolTipForSavedData = String.Empty;

        ///<summary>
        /// Message to be displayed when the img view record clicked
        ///</summary>
        public static string ImageToolTipForViewDetails = String.Empty;

        ///<summary>
        /// Specifies the port number for BM81 device
        ///</summary>
        public static string dataTransferPort = String.Empty;

        ///<summary>
        /// Specifies the Medicine Name in text to be filtered and for getting Religio standard Medicine Name
        ///</summary>
        public static string MedicineNameToCheck = String.Empty;

        ///<summary>
        /// List holding records of all the users Medication list
        ///</summary>
        public static List<Medication> medicationsForAllUsers = new List<Medication>();

        ///<summary>
        /// List holding records of all the users Measurement Medication relationship ref data
        ///</summary>
        public static List<MeasurementMedicationRef> measurementMedicationRefForAllUsers = new List<MeasurementMedicationRef>();

        ///<summary>
        /// List holding unique Medication records for a User
        ///</summary>
        public static List<Medication> masterMedicationsForCurrentUser = new List<Medication>();

        ///<summary>
        /// List holding records of all the users Measurement Medication relationship ref data
        ///</summary>
        public static List<MeasurementMedicationRef> measurementMedicationRefForCurrentUser = new List<MeasurementMedicationRef>();

        ///<summary>
        /// List holding records of all the Master dependancy data
        ///</summary>
        public static List<LookupDetails> allLookupDetailsData = new List<LookupDetails>();

        ///<summary>
        /// List holding records of all the Master data
        ///</summary>
        public static List<LookupMaster> allLookupMasterData = new List<LookupMaster>();

        ///<summary>
        /// List holding all the LookupDetails record
        /// This will be populated from the db specific to locale selected by user from settings page
        ///</summary>
        public static List<LookupDetails> lstLookupDetails = new List<LookupDetails>();

        ///<summary>
        /// Specifies the message to be shown as tool tip for the records which are manually added data
        ///</summary>
        public static string ToolTipForManuallyAdded = String.Empty;

        ///<summary>
        /// Specifies the message to be shown as tool tip for the records which are manually updated data
        ///</summary>
        public static string ToolTipForManuallyUpdated = String.Empty;

        ///<summary>
        /// Max value for glucose measure in mgdl
        ///</summary>
        public static int glucoseMgDlMaxValue = 630;

        ///<summary>
        /// Min value for glucose measure in mgdl
        ///</summary>
        public static int glucoseMgDlMinValue = 20;

        ///<summary>
        /// Max value for glucose measure in mmol
        ///</summary>
        public static decimal glucoseMmolMaxValue = 35;

        ///<summary>
        /// Min value for glucose measure in mmol
        ///</summary>
        public static decimal glucoseMmolMinValue = 1.1m;

        ///<summary>
        /// Message for Morning from resource file
        ///</summary>
        public static string DisplayStringForMorning = string.Empty;

        ///<summary>
        /// Message for DayTime from resource file
        ///</summary>
        public static string DisplayStringForDayTime = string.Empty;

        ///<summary>
        /// Message for Evening from resource file
        ///</summary>
        public static string DisplayStringForEvening = string.Empty;

        ///<summary>
        /// Message for Night from resource file
        ///</summary>
        public static string DisplayStringForNight = string.Empty;

        /// <summary>
        /// The legend texts stay empty until filled from elsewhere, so early display shows blank
        /// labels.
        /// </summary>
        public static string Grade1Legend = string.Empty;

        public static string Grade2Legend = string.Empty;

        public static string Grade3Legend = string.Empty;

        public static string HighNormalLegend = string.Empty;

        public static string NormalLegend = string.Empty;

        public static string OptimalLegend = string.Empty;

        ///<summary>
        /// Last selected online storage option by User
        ///</summary>
        public static Enums.OnlineStorage lastOnlineStorage = Enums.OnlineStorage.HealthVault;

        ///<summary>
        /// Selected Online storage of current User based on latest saved datetime
        ///</summary>
        public static Enums.OnlineStorage onlineStorageForCurrentUser;

        /// <summary>
        /// Date filtering starts on the week range.
        /// </summary>
        public static Enums.DateSearchCriteria currentDateSearchCriteria = Enums.DateSearchCriteria.Week;

        /// <summary>
        /// Holds the water range type and min max values of that type
        /// <remarks>These details will be read from app.config</remarks>
        /// </summary>
        public static Dictionary<Enums.WaterRange, List<decimal>> WaterRangeDictionary;

        /// <summary>
        /// Holds the Muscle range type and min max values of that type
        /// <remarks>These details will be read from app.config</remarks>
        /// </summary>
        public static Dictionary<Enums.MuscleRange, List<int>> MuscleRangeDictionary;

        /// <summary>
        /// Holds the WHR range type and min max values of that type
        /// <remarks>These details will be read from app.config</remarks>
        /// </summary>
        public static Dictionary<Enums.WHR, List<double>> WHRRangeDictionary;

        /// <summary>
        /// To get a boolean value whether Application is started up ot not. It is used to show demo screens
        /// </summary>
        public static bool applicationStartUp = true;

        /// <summary>
        /// Holds the BMI range type and min max values of that type
        /// <remarks>These details will be read from app.config</remarks>
        /// </summary>
        public static Dictionary<Enums.BMI, List<double>> BMIRangeDictionary;

        ///<summary>
        /// List holding records of all the users measurement user medication relationship ref data
        ///</summary>
        public static List<UserMedication> measurementUserMedicationForAllUser = new List<UserMedication>();

        ///<summary>
        /// List holding records of all the users measurement user medication relationship ref data for Current user
        ///</summary>
        public static List<UserMedication> measurementUserMedicationForCurrentUser = new List<UserMedication>();

        ///<summary>
        /// Current record about to be edited
        ///</summary>
        public static string EditRecordIdentifier = string.Empty;

        #region Global.Resource config settings
        ///<summary>
        /// Stores application title for different country
        ///</summary>
        public static string applicationTitle = ConfigurationManager.AppSettings["ApplicationTitle"].ToString();

        ///<summary>
        /// Stores application version for different country
        ///</summary>
        public static string version = ConfigurationManager.AppSettings["Version"];

        #region SetTargetRange
        /// <summary>
        /// Convert.ToInt32 on a missing key (null) returns 0 instead of throwing, so an absent
        /// range setting gives a 0 start, end or interval. A non-numeric value throws
        /// FormatException during type initialization.
        /// </summary>
        public static int sysStartValue = Convert.ToInt32(ConfigurationManager.AppSettings["TargetSystolicStartValue"]);
        public static int sysEndValue = Convert.ToInt32(ConfigurationManager.AppSettings["TargetSystolicEndValue"]);
        public static int sysInterval = Convert.ToInt32(ConfigurationManager.AppSettings["TargetSystolicInterval"]);
        public static int diasStartValue = Convert.ToInt32(ConfigurationManager.AppSettings["TargetDiastolicStartValue"]);
        public static int diasEndValue = Convert.ToInt32(ConfigurationManager.AppSettings["TargetDiastolicEndValue"]);
        public static int diasInterval = Convert.ToInt32(ConfigurationManager.AppSettings["TargetDiastolicInterval"]);
        #endregion

        #region Font Size
        /// <summary>
        /// Each size is a boxed double held as object, so readers must unbox it as double. A
        /// missing key yields 0. Parsing uses the thread culture current when the class first
        /// loads, so a decimal separator in the config must match that culture.
        /// </summary>
        public static object FontSizeSmall1 = Convert.ToDouble(ConfigurationManager.AppSettings["FontSmall1"]);
        public static object FontSizeMedium1 = Convert.ToDouble(ConfigurationManager.AppSettings["FontMedium1"]);
        public static object FontSizeBig1 = Convert.ToDouble(ConfigurationManager.AppSettings["FontBig1"]);
        public static object FontSizeSmall2 = Convert.ToDouble(ConfigurationManager.AppSettings["FontSmall2"]);
        public static object FontSizeMedium2 = Convert.ToDouble(ConfigurationManager.AppSettings["FontMedium2"]);
        public static object FontSizeBig2 = Convert.ToDouble(ConfigurationManager.AppSettings["FontBig2"]);
        public static object FontSizeSmall3 = Convert.ToDouble(ConfigurationManager.AppSettings["FontSmall3"]);
        public static object FontSizeMedium3 = Convert.ToDouble(ConfigurationManager.AppSettings["FontMedium3"]);
        public static object FontSizeBig3 = Convert.ToDouble(ConfigurationManager.AppSettings["FontBig3"]); 
        #endregion

        #region SplashScreen
        public static string germanSplashScreen = ConfigurationManager.AppSettings["GermanSplashScreen"].ToString();
        public static string englishSplashScreen = ConfigurationManager.AppSettings["EnglishSplashScreen"].ToString();
        #endregion

        /// <summary>
        /// Number of days allowed in past
        /// </summary>
        public static double daysValidationForPastDays = Convert.ToDouble(ConfigurationManager.AppSettings["DaysValidationForPastDays"]);
        #endregion

        /// <summary>
        /// Past date for validating result before this date
        /// </summary>
        public static DateTime pastDate = DateTime.Now.AddDays(daysValidationForPastDays * -1);

        /// <summary>
        /// Selected device for data transfer
        /// </summary>
        public static UserDevices selectedDataTransferDevice;

        /// <summary>
        /// To decide whether to show or hide rest indicator
        /// </summary>
        public static bool IsRestIndicatorShow = false;

        /// <summary>
        /// To decide whether to show or hide upper and lower bar for stress level
        /// </summary>
        public static bool IsUpperLowerShow = false;

        /// <summary>
        /// Declare default values for parameters
        /// </summary>
        public static int TargetSteps = 10000;
        /// <summary>
        /// Run and walk stride defaults repeat StrideRunCm and StrideWalkCm, so the two pairs must
        /// be changed together.
        /// </summary>
        public static int RunStride = 75;
        public static int WalkStride = 55;
        /// <summary>
        /// Same default as TargetSteps, so keep the two equal if the default changes.
        /// </summary>
        public static int GoalSteps = 10000;
        public static int StrideWalkCm = 55;
        /// <summary>
        /// The imperial strides mirror the centimetre ones when rounded to the nearest inch. 55 cm
        /// is 21.65 in, which becomes 1 ft 10 in. StrideRunFt and StrideRunInch follow the same
        /// rule: 75 cm is 29.5 in, which becomes 2 ft 6 in.
        /// </summary>
        public static int StrideWalkFt = 1;
        public static int StrideWalkInch = 10;
        public static int StrideRunCm = 75;
        public static int StrideRunFt = 2;
        public static int StrideRunInch = 6;
        /// <summary>
        /// The enum is stored as its integer value, so reading it back needs a cast to
        /// Enums.GoalUnit.
        /// </summary>
        public static int GoalUnit = Convert.ToInt32(Core.Enums.GoalUnit.Steps);
        public static int GoalSleep = 480;
        public static bool AlarmStatus = false;
        public static int AlarmHour = 8;
        public static int AlarmMinute = 0;
        public static string UDID = "";
        public static bool Over100PctGoal = true;
        public static decimal WeightKg = 70;
        /// <summary>
        /// Derived from WeightKg when the class loads, so WeightKg must stay declared above it. For
        /// example, 70 kg gives about 154.3 lb. Changing WeightKg later does not update this value.
        /// </summary>
        public static decimal WeightPound = Convert.ToDecimal(GeneralMethods.ConvertKgToPound(Convert.ToDouble(WeightKg), true));

        /// <summary>
        /// List holding records of all the users durations settings
        /// </summary>
        public static List<ASSettings> ASSettingsForAllUsers;

        /// <summary>
        /// Holds the current user durations settings
        /// </summary>
        public static ASSettings ASSettingForCurrentUser;

        /// <summary>
        /// List holding all the measurement data for different AS sections (daily, hourly,weekly and raw data)
        /// </summary>
        public static List<ASMeasurements> ASMeasurementsFromDevice = new List<ASMeasurements>();

        /// <summary>
        /// Storing required details of Healthvault for creating auth task
        /// </summary>
        public static List<HVRequiredFields> HVPatientDetails = new List<HVRequiredFields>();

        /// <summary>
        /// HEALTHVAULT APPLICATION ID
        /// </summary>
        public static Guid HV_ApplicationId = Guid.Empty;

        /// <summary>
        /// US and UK HealthVault endpoints are read separately, so the region choice decides which
        /// pair is used. A missing key gives null.
        /// </summary>
        public static string healthVaultUSShellUrl = ConfigurationManager.AppSettings["HealthVaultUSShellUrl"];

        public static string healthVaultUSHealthServiceUrl = ConfigurationManager.AppSettings["HealthVaultUSHealthServiceUrl"];

        public static string healthVaultUKShellUrl = ConfigurationManager.AppSettings["HealthVaultUKShellUrl"];

        public static string healthVaultUKHealthServiceUrl = ConfigurationManager.AppSettings["HealthVaultUKHealthServiceUrl"];

        ///<summary>
        /// Selected Online storage of current User based from db details
        ///</summary>
        public static HVOnlineStorage onlineStorage = new HVOnlineStorage();

        /// <summary>
        /// The {0} placeholder must be filled with string.Format before use, so any literal brace
        /// added to this string must be doubled. |LocalAppData| is a token that must be replaced
        /// with a real folder before the string is opened.
        /// </summary>
        public static string ConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=|LocalAppData|Database\Evmeria.mdb;Persist Security Info=True; Jet OLEDB:Database Password={0}";

        /// <summary>
        /// If the database file sits beside the executable, the install folder is used as the data
        /// root. Otherwise the per-user LocalApplicationData folder plus "\Evmeria\Evmeria
        /// HealthManager\" is used. Both results end in a backslash, so callers append relative
        /// paths directly.
        /// </summary>
        public static string LocalApplicationDataPath = File.Exists(Application.StartupPath + "\\Database\\Evmeria.mdb") ? Application.StartupPath + "\\" : new System.IO.DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)).FullName + "\\Evmeria\\Evmeria HealthManager\\";
        
        // During Installaling Evmeria Lifecoach desktop for all users it will install in all users application profile
        public static string CommonApplicationDataPath = File.Exists(Application.StartupPath + "\\Database\\Evmeria.mdb") ? Application.StartupPath + "\\" : new System.IO.DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)).FullName + "\\Evmeria\\Evmeria HealthManager\\";
        
        /// <summary>
        /// ToString on a missing key throws during type initialization, so these settings are
        /// required in app.config.
        /// </summary>
        public static bool IsInterimVersion = HelperMethods.ConvertToBoolean(ConfigurationManager.AppSettings["IsInterimVersion"].ToString());

        public static string InterimVersion = ConfigurationManager.AppSettings["InterimVersion"].ToString();

        /// <summary>
        /// Required key, since ToString on a missing value throws at load.
        /// </summary>
        public static string EvmeriaHealthManagerCentralWebAPI = ConfigurationManager.AppSettings["EvmeriaHealthManagerCentralWebAPI"].ToString();
        
        public static bool IsLocalUser = true;

        public static bool IsAlreadyCloudUser = false;

        public static ReleaseVersionMaster CurrentReleaseVersion = new ReleaseVersionMaster();

        /// <summary>
        /// To Check whether user is changed or not
        /// </summary>
        public static SyncDownload objUserSyncDownload = new SyncDownload();
        /// <summary>
        /// Sync and request flags are shared across the whole app, so any form that changes one
        /// affects every other reader.
        /// </summary>
        public static bool IsTokenRequired = true;
        public static bool IsResponseContainEncryptPwd = true;

        public static bool IsNewPasswordPolicy = true;
        public static bool IsCompareSyncVersion = true;
        public static bool IsRequestFailed = false;
        public static bool IsDeletefromSyncQueue = false;
        public static bool isReEnterPasswordValid = false;
        /// <summary>
        /// Read once at load, so changing the config needs a restart to take effect.
        /// </summary>
        public static bool isUSCloud = HelperMethods.ConvertToBoolean(ConfigurationManager.AppSettings["USCloud"]);
        public static DateTime CurrentSelectedMeasurementDate;
        /// <summary>
        /// An instance field, not static, so each GeneralDeclaration object holds its own copy and
        /// it is not shared like the rest.
        /// </summary>
        public bool loadUserDeviceSetting = false;
        public static TemperatureSettings TemperatureSettingsForCurrentUser;

        /// <summary>
        /// List holding records of all the users Temperature settings
        /// </summary>
        public static List<TemperatureSettings> TemperatureSettingsForAllUsers;

        /// <summary>
        /// Null until loaded, so check before use.
        /// </summary>
        public static UserProfilePicture UserProfilePictureForCurrentUser;
        public static List<UserProfilePicture> UserProfilePictureForAllUsers;

        public static bool IsAutoSyncIsWorking = false;
        /// <summary>
        /// Default used when no other interval is set.
        /// </summary>
        public static int DefaultSyncIntervalTime = 60;
        public static bool IsAnySyncIsWorking = false;
        public static bool IsTokenAuthorised = false;
        public static bool StartTimerAfterUserCreation = false;

    }
}
