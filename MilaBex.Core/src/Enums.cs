namespace MilaBex.Core
{
    /// <summary>
    /// public class to hold the public enum variables and function
    /// </summary>
    public class Enums
    {  /// <summary>
        /// Enum for page type
        /// </summary>
        public enum PageType
        {
            /// <summary>
            /// None is 0, so an unset value means no page type.
            /// </summary>
            None,
            UserControl,
            ChildWindow
        }
        /// <summary>
        /// Enum for selected button
        /// </summary>
        public enum SelectedButton
        {
            /// <summary>
            /// None is 0, so an unset value means no button was chosen.
            /// </summary>
            None,
            Save,
            DontSave,
            Cancel,
            // Names the other parts use, numbered after the members above.
            Ok, X
        }

        /// <summary>
        /// Enum for temperature units
        /// </summary>
        public enum TemperatureUnit
        {
            Fahrenheit,
            Celsius

        }
        /// <summary>
        /// Enum for the measurement unit - Metric
        /// </summary>
        public enum Unit
        {
            /// <summary>
            /// Imperial is 1 and Metric is 2. A zero or unset value is not a named unit.
            /// </summary>
            Imperial = 1,
            Metric = 2
        }
        /// <summary>
        /// Enum for the glucose units
        /// </summary>
        public enum GlucoseUnit
        {
            /// <summary>
            /// An underscore stands in for the slash, which is not allowed in a C# identifier.
            /// </summary>
            mg_dL,
            mmol_L
        }
        /// <summary>
        /// Enum for the different devices in drop down 
        /// </summary>
        public enum DeviceDropDownIndex
        {
            /// <summary>
            /// Only one member is named, with its index fixed at 7. Other indexes are not named
            /// here, so casting them gives unnamed values.
            /// </summary>
            Temperature = 7
        }


        /// <summary>
        /// Gets the Transfer window Owner
        /// </summary>
        public enum TransferWindowOwner
        {
            DataTransfer,
            ExcelExport,
            // Names the other parts use, numbered after the members above.
            GlossoMX101
        }


        /// <summary>
        /// Gets the Devices
        /// </summary>
        public enum Devices
        {
            /// <summary>
            /// None takes 0 implicitly and BM58 is set to 1, so no model shares the default value.
            /// Because the numbers are fixed by hand, changing one changes what every stored or
            /// compared value means.
            /// </summary>
            None,
            BM58 = 1,           /* BM_58 */
            BM70 = 2,           /* BM_70 */
            BM65 = 3,           /*BM_65 */
            BF100 = 4,          /* Additional */
            BG64 = 5,           /* Additional*/
            GL40 = 6,           /* GL_40[S] */
            GL32 = 7,           /* GL_32 */
            GL50 = 8,           /* GL_50[S] */
            GL44 = 9,           /* GL_44 */
            /// <summary>
            /// Each glucose model appears twice, once per unit (mmol/L and mg/dL), so the unit can
            /// be read from the device value alone.
            /// </summary>
            GL40_mgdL = 10,     /* GL_40[S] in mg/dL */
            GL32_mgdL = 11,     /* GL_32 in mg/dL*/
            GL50_mgdL = 12,     /* GL_50[S] in mg/dL */
            GL44_mgdL = 13,     /* GL_44 in mg/dL*/
            BC58 = 14,          /* BC_58 */
            AS50 = 15,          /* AS_50 */			
            BM47Connect = 16,  /* BM_47Connect */
            BF480 = 17,         /* BF_480(x) */

            /// <summary>
            /// 18 is skipped, so casting 18 to Devices gives a value that is not a named member and
            /// Enum.IsDefined returns false for it.
            /// </summary>
            BM85 = 19,          /* BM_85 */ 
            BM55 = 20,          /* BM_55 */
            BM75 = 21,          /* BM_75 */
            BF700 = 22,         /* BF_700 */
            AS80 = 23,          /* AS_80 */
            GL50Evo_mgdL = 24, /* GL_50EVO3 */
            GL50EVO = 25,      /* GL_50EVO5 */
            GS485 = 26,         /* GS_485 */
            BC80 = 27,         /* BC_80 */
            
            /// <summary>
            /// 28 to 34 are unassigned as well. A new model should take a free number, not reuse a
            /// gap whose meaning is unknown.
            /// </summary>
            GL43 = 35,          /* GL_43 */
            GL43_mgdL = 36,     /* GL_43 in mg/dL */

            BM77 = 37,      /* BM_77 */
            AS95 = 38,      /* AS_95 */
            BF600 = 39,     /* BF_600 */
            AS87 = 40,      /*AS_87 */
            BF850 = 41,     /*BF_850 */
            BF713 = 42,     /* BF_713 */ 
            AS97 = 43,      /* AS_97 */
            BF105 = 44,	/* BF_105 */ 
            // Names the other parts use, numbered after the members above.
            ACCTIV_Schrittzähler, AS150, AS500, BC80Fi, BCT200, BF800, BF915, BF950, BLE_BCG,
            BLE_BCG_750, BLE_BCG_WOW, BLM_9000, BM380, BM400BT, BM96, BPM200AND220, BPM25, BPM45, BUABOVE,
            BUC_019, BodyAnalysisScale, DESKTOP, EAR45, EM49, EM59, EvmeriaHealthManager, Evmeria_BC54, Evmeria_BC57,
            Evmeria_BC57_AFIB_FW21x, Evmeria_BC57_AFIB_FW22x, HomeDiagnostics, PO30, PO40, PO60, PO80,
            PROX100, PROX110, PROX350, SLEEP1, SLEEP2, SLEEP3, SLEEP4
        }

        /// <summary>
        /// Glucose meters whose readings are whole blood. No row of the Devices table holds these
        /// ids, so no stored DeviceId (0 for manual readings) matches one of them.
        /// </summary>
        public enum MeterTypes
        {
            W500BT = -1, W550BT = -2, W1100BT = -3, W1100BTCGMS = -4
        }

        /// <summary>
        /// Gets the BMI range
        /// </summary>
        public enum BMI
        {
            /// <summary>
            /// Order runs from Underweight = 0 up to Obesity = 3, the reverse of WeightType. The
            /// two cannot be cast to each other.
            /// </summary>
            Underweight,
            Normalweight,
            Overweight,
            Obesity,
        }
        public enum WaterRange
        {
            Bad,
            Good,
            VeryGood
        }
        public enum BodyFatValues
        {
            None,
            Low,
            Normal,
            High,
            VeryHigh
        }
        public enum MuscleRange
        {
            None,
            Little,
            Normal,
            Good
        }
        /// <summary>
        /// Enum for the Log in platforms
        /// </summary>
        public enum LoginPlatform
        {
            HealthManagerWeb,
            Connect,
            DownloadSite,
            IOS,
            Android,
            PC,
            WindowsPhone
        }
        /// <summary>
        /// Gets the software prefix of the platforms
        /// </summary>
        public enum SoftwarePrefix
        {
            /// <summary>
            /// There are five prefixes against seven LoginPlatform members, so the two are not
            /// matched by position.
            /// </summary>
            IO,
            AN,
            PC,
            WE,
            WI
        }
        /// <summary>
        /// Gets the WHO Grade
        /// </summary>
        public enum WHOGrade
        {
            /// <summary>
            /// None is 0, then grades run from Grade3 = 1 up to Optimum = 6. A higher value
            /// therefore means a later entry in this list.
            /// </summary>
            None,
            Grade3,
            Grade2,
            Grade1,
            HighNormal,
            Normal,
            Optimum
        }

        /// <summary>
        /// Gets the Enum for Glucose Meal Timing
        /// </summary>
        public enum GlucoseMealTiming
        {
            None,
            Pre,
            Post,
            GeneralMark
        }

        /// <summary>
        /// Gets the Glucose blocks timimg
        /// </summary>
        public enum GlucoseTimeBlocks
        {
            /// <summary>
            /// Pre and post blocks alternate for each meal, with Bedtime last as 6.
            /// </summary>
            Pre_Breakfast,
            Post_Breakfast,
            Pre_Lunch,
            Post_Lunch,
            Pre_Dinner,
            Post_Dinner,
            Bedtime
        }

        /// <summary>
        /// Gets the Glucose time blocks used in the settings
        /// </summary>
        public enum SettingsGlucoseTimeBlocks
        {
            Breakfast,
            Lunch,
            Dinner,
            Bedtime,
            /// <summary>
            /// None comes last, so it is 4, not 0. An unset field of this type reads as Breakfast.
            /// </summary>
            None
        }

        /// <summary>
        /// Gets the Glucose and Targets Grade
        /// </summary>
        public enum GlucoseTargetsGrade
        {
            AboveTarget,
            WithinTarget,
            BelowTarget
        }
        /// <summary>
        /// Gets the WeightType
        /// </summary>
        public enum WeightType
        {
            /// <summary>
            /// Obesity is 0 here but 3 in BMI, so values must be mapped by name, not by number.
            /// </summary>
            Obesity,
            OverWeight,
            NormalWeight,
            UnderWeight
        }
        /// <summary>
        /// Gets the Syncronization Status
        /// </summary>
        public enum SynchronizationStatus
        {
            Open,
            InProcess,
            /// <summary>
            /// Open is 0 and InProcess is 1, while 2 and 3 are skipped. Fail is 4 and Success is 5,
            /// so tests must use these names, not assume consecutive values.
            /// </summary>
            Fail = 4,
            Success = 5

        }

        //Using these enumaration for TransferData.cs
        public enum ConnectionStatus
        {
            /// <summary>
            /// Starts at 1, so an unset value of 0 is neither Success nor Failure.
            /// </summary>
            Success = 1,
            Failure = 2
        }
        //Using these enumaration for TransferData.cs
        public enum ConnectionErrorCode
        {
            /// <summary>
            /// Explicit start at 1; the following codes take 2 to 7 in the order listed, so
            /// inserting a member renumbers every code after it.
            /// </summary>
            NoDeviceDriverDetected = 1,
            NoDeviceDetected,
            NoDataFound,
            DeviceNeedsToBeDetectedAgain,
            DataTransferFailure,
            FormateDataError,
            DeviceNeedsToReset,
            // Names the other parts use, numbered after the members above.
            WrongDeviceName
        }

        /// <summary>
        /// Gets the Syncronization Platform for Sync HistoryPop up WPF Window
        /// </summary>
        public enum synchronizationPlatform
        {
            PC,
            IPhone,
            Cloud,
            Android,
            Blackberry,
            Windows,
            UpdateSite,
            IPad
        }

        /// <summary>
        /// Gets the table names used for medication
        /// </summary>
        public enum MedicationTableList
        {
            /// <summary>
            /// Position gives the numbers, from ASMeasurementDetails = 0 to UserProfilePicture =
            /// 33. Adding a member anywhere but the end renumbers the members after it.
            /// </summary>
            ASMeasurementDetails,
            ASMeasurements,
            ASSettings,
            DeviceClassDurationSettings,
            GlucoseMeasurement,
            GlucoseSettings,
            HealthCheckLog,
            MeasurementMedicationRef,
            Measurements,
            Medication,
            ScaleDeviceProfileInfo,
            ScaleMeasurement,
            Settings,
            UserDevices,
            UserHealthVaultSettings,
            UserHealthVaultUploadHistory,
            UserTargetWeight,
            Patient,
            UserWHRManagement,
            LookUpDetails,
            MedicationMaster,
            Devices,
            SynchronizationHistory,
            SynchronizationHistoryDetail,
            UserSyncSettings,
            SleepMaster,
            SleepDetails,
            POMeasurements,
            PulseMeasurements,
            UserMedication,
            MedicationTaken,
            TemperatureMeasurements,
            TemperatureSettings,
            UserProfilePicture
        }
        /// <summary>
        /// Gets the lookup types
        /// </summary>
        public enum Lookup
        {
            StrengthUnit,
            DoseUnit,
            HowTaken,
            DateFormat,
            TimeFormat,
            MetricFormat,
            Language
        }
        /// <summary>
        /// Gets the Weight Group
        /// </summary>
        public enum WHR
        {
            Normal,
            High
        }

        /// <summary>
        /// enum for Database table prefix
        /// ASD
        /// ASM
        /// ASS
        /// BPI
        /// CLM
        /// CLD
        /// DDS
        /// DEV
        /// GLI
        /// GLM
        /// GLS
        /// MMR
        /// MEA
        /// MED
        /// MDM
        /// PRO
        /// PRD
        /// SCI
        /// SCM
        /// SET
        /// USE
        /// USD
        /// UTW
        /// UWM
        /// SYH
        /// SHD
        /// USS
        /// SLM
        /// SLD
        /// POM
        /// PUM
        /// USM
        /// MET
        /// TEM
        /// TMS
        /// UPP
        /// </summary>
        public enum TablePrefix
        {
            /// <summary>
            /// Values come from position, so ASD is 0 and UPP is 35. Inserting a member shifts
            /// every later number, while ToString still gives the three-letter name. There are 36
            /// prefixes against 34 entries in MedicationTableList, so the two cannot be paired by
            /// position.
            /// </summary>
            ASD, ASM, ASS, BPI, CLM, CLD, DDS, DEV, GLI,
            GLM, GLS, MMR, MEA, MED, MDM, PRO, PRD, SCI, SCM, SET, USE, USD, UTW, UWM, SYH, SHD, USS, SLM, SLD, POM, PUM, USM,
            MET, TEM, TMS, UPP
        }
        ///<summary>
        /// Gets the Time Block
        /// </summary>
        public enum TimeDuration
        {
            Week,
            Month,
            Year
        }
        /// <summary>
        /// Gets the DateSearchCriteria
        /// </summary>
        public enum DateSearchCriteria
        {
            /// <summary>
            /// Each value is a span in days, for example Month = 30 rather than a calendar month.
            /// SelectDate = 0 means no fixed span, so the range has to come from picked dates.
            /// </summary>
            Week = 7,
            Month = 30,
            Year = 365,
            SelectDate = 0
        }
        public enum TimePeriod
        {
            /// <summary>
            /// Values 1 to 5 match TimePeriodGerman one to one. RESTOFTHEDAY = 6 has no German
            /// member, so casting 6 across gives an unnamed value.
            /// </summary>
            Morning = 1,
            Daytime = 2,
            Evening = 3,
            Night = 4,
            Day = 5,
            RESTOFTHEDAY = 6,
            // Names the other parts use, numbered after the members above.
            Other, None = 0
        }
        public enum TimePeriodGerman
        {
            /// <summary>
            /// The numbers must stay aligned with TimePeriod, because a value cast from one enum to
            /// the other maps on the number alone.
            /// </summary>
            morgens = 1,
            mittags = 2,
            abends = 3,
            nachts = 4,
            kompletterTag = 5
        }
        /// <summary>
        /// Gets the Measurement Type
        /// </summary>
        public enum MeasurementType
        {
            /// <summary>
            /// Numbered from 1 in the order Systolic, Diastolic, Pulse.
            /// </summary>
            Systolic = 1,
            Diastolic = 2,
            Pulse = 3
        }
        /// <summary>
        /// Gets the page name which initialized the Excel Export
        /// </summary>
        public enum ExcelExportPageName
        {
            BPMeasurement,
            ScaleMeasurement,
            GlucoseMeasurement,
            ActivityMeasurement,
            SleepMeasurement,
            PulseOximeterMeasurement,
            PulseMeasurement,
            TemperatureMeasurement,
            // Names the other parts use, numbered after the members above.
            Dashboard, DistributedAnalysis, DistributionAnalysis, TargetsAnalysis
        }

        /// <summary>
        /// Gets the Device Class Name
        /// </summary>
        public enum DeviceClassName
        {
            /// <summary>
            /// Members are not listed in numeric order: the scale is 3 and glucose is 2. Code must
            /// use the assigned numbers, not the position in the list.
            /// </summary>
            BloodPressureMonitor = 1,
            DiagnosticScaleMonitor = 3,
            BloodGlucoseMonitor = 2,
            ActivitySensor = 4,
            Sleep = 5,
            PulseOximeter = 6,
            Pulse = 7,
            Temperature = 8,
            // Names the other parts use, numbered after the members above.
            AnalysisMaster, Verticalgo, None = 0
        }
        /// <summary>
        /// enum for tool tip messages in scale measurement page
        /// </summary>
        public enum ScaleToolTip
        {
            BodyFat,
            Water,
            Muscle,
            AMR,
            BMR,
            BMI,
            IdealWeight,
            ActivityLevel,
            WHR
        }
        /// <summary>
        /// Gets the Gendar
        /// </summary>
        public enum Gender
        {
            /// <summary>
            /// Starts at 1, so 0 is not a named gender.
            /// </summary>
            Male = 1,
            Female = 2,
        }

        /// <summary>
        /// Gets the Image size
        /// </summary>
        public enum ImageSize
        {
            /// <summary>
            /// Names begin with an underscore, so ToString gives "_Small" and so on. Value order is
            /// not size order: _Large is 1 and _Medium is 2.
            /// </summary>
            _Small,
            _Large,
            _Medium,
            _Thumbnail
        }

        /// <summary>
        /// Gets the Image type
        /// </summary>
        public enum ImageType
        {
            png
        }

        /// <summary>
        /// Gets the user roal
        /// </summary>
        public enum UserRole
        {
            Admin,
            Normal,
            Both
        }
        /// <summary>
        /// Gets the role of the user
        /// </summary>
        public enum UserInRole
        {
            /// <summary>
            /// None is 0 here, so an unset value means no role. UserRole has no None, and its Admin
            /// is 0.
            /// </summary>
            None,
            Admin,
            Normal
        }
        /// <summary>
        /// Gets the user slot on the device
        /// </summary>
        public enum UserOnDevice
        {
            /// <summary>
            /// Slots are numbered from 1, so the value equals the slot number.
            /// </summary>
            Device1 = 1, Device2 = 2
        }

        public enum MigrationMode
        {
            DataMigrationMode,
            RestoreApplication,
            SingleUserApplication
        }

        /// <summary>
        /// Gets the security mode
        /// </summary>
        public enum SecurityMode
        {
            Add,
            Update
        }

        /// <summary>
        /// Gets the user Status
        /// </summary>
        public enum UserStatus
        {
            /// <summary>
            /// None comes last as 4, so an unset UserStatus reads as Valid.
            /// </summary>
            Valid,
            InValid,
            Deleted,
            Locked,
            None,
            // Names the other parts use, numbered after the members above.
            CanceledDataSyncWithEmail, SELFREGISTERED
        }
        /// <summary>
        /// Gets the user level
        /// </summary>
        public enum UserLevel
        {
            Basic,
            Advanced
        }
        /// <summary>
        /// Gets the Operation mode
        /// </summary>
        public enum OperationMode
        {
            /// <summary>
            /// None is 0, so an unset mode is neither Add nor Edit.
            /// </summary>
            None,
            Add,
            Edit,
            MemoryEdit,
            // Names the other parts use, numbered after the members above.
            AddNewandSupport, Login
        }

        /// <summary>
        /// Gets the Goal unit
        /// </summary>
        public enum GoalUnit
        {
            Steps,
            calories
        }
        /// <summary>
        /// Gets the Activity Type
        /// </summary>
        public enum ActivityType
        {
            Walking,
            Running
        }

        /// <summary>
        /// Gets the OnlineStorage Type
        /// </summary>
        public enum OnlineStorage
        {
            None,
            HealthVault
        }

        /// <summary>
        /// Gets the decimal place for Excel export
        /// </summary>
        public enum DecimalPlaceForExcelExport
        {
            /// <summary>
            /// Values do not equal digit counts: single is 0, two is 1 and zero is 2. Convert by
            /// name, not by casting to an int.
            /// </summary>
            single,
            two,
            zero
        }

        /// <summary>
        /// Gets teh ResetSettings
        /// </summary>
        public enum ResetSettings
        {
            BPDurationSettings,
            GlucoseSettings,
            AllSettings,
            TemperatureSettings,
            UserProfilePicture
        }

        /// <summary>
        /// Gets the SettingsComboItems
        /// </summary>
        public enum SettingsComboItems
        {
            MyProfile,
            MyDevices,
            BPSetting,
            ScaleSetting,
            GlucoseSetting,
            ASSetting,
            Communication,
            TemperatureSetting,
            UserProfilePicture
        }

        /// <summary>
        /// Gets the Settings 
        /// </summary>
        public enum SettingsSelectedTab
        {
            /// <summary>
            /// The single member fixes Temperature at 6; other tab numbers are not named here.
            /// </summary>
            Temperature = 6
        }


        /// <summary>
        /// Gets the Page Type
        /// </summary>
        public enum TabControlCatagory
        {
            DeviceClassTab,
            UserProfileTab,
            HomePage,
            Cockpit,
            Medication,
            Diary,
            // Names the other parts use, numbered after the members above.
            NONE
        }

        /// <summary>
        /// Gets the SmileReward
        /// </summary>
        public enum SmileReward
        {
            /// <summary>
            /// None is -1 so that Level0 gets 0 and each LevelN has the value N.
            /// </summary>
            None = -1,
            Level0,
            Level1,
            Level2,
            Level3
        }
        /// <summary>
        /// Gets the activity sensor value type
        /// </summary>
        public enum ASType
        {
            /// <summary>
            /// Values follow position, from Step = 0 to Calories = 3.
            /// </summary>
            Step,
            Distance,
            Duretion,
            Calories,
        }
        /// <summary>
        /// Gets the DataTransferDateStatus
        /// </summary>
        public enum DataTransferDateStatus
        {
            ShiftData,
            KeepData
        }

        /// <summary>
        /// Gets the Connect Device Class
        /// </summary>
        public enum DataTransferDeviceClass
        {
            BloodPresure,
            DiagnosticScale
        }

        public enum GridOwner
        {
            DataTab,
            DataTransfer,
            HealthVault
        }

        /// <summary>
        /// Gets the values of pulse oxmeter and pulse for time block types
        /// </summary>
        public enum POMeasurementType
        {
            /// <summary>
            /// Numbered from 1, like PUMeasurementType. Values with the same number in the two
            /// enums do not mean the same thing.
            /// </summary>
            SpO2Avg = 1,
            PulseMinOrAvg = 2
        }
        /// <summary>
        /// Gets the values of pulse average and RHR for time block
        /// </summary>
        public enum PUMeasurementType
        { PulseAverage = 1, RHR = 2 }

        public enum MedicationDataType
        {
            All,
            Medication,
            MedicationRef
        }

        /// <summary>
        /// Version Checking
        /// </summary>
        public enum ProlificDriverVersionCheck
        {
            NotFound,
            WrongVersion,
            CorrectVersion
        }

        /// <summary>
        /// Enum for checking the status of the Update check before calling BPM Updater
        /// </summary>
        public enum UpdateCheckStatus
        {           
            /// <summary>
            /// Starts at 1, so NoUpdate is 2 and Success is 3. default(UpdateCheckStatus), which is
            /// 0, is not a named member.
            /// </summary>
            Failure = 1,
            NoUpdate,
            Success
        }

        /// <summary>
        /// Gets the Temperature measurement type
        /// </summary>
        public enum TemperatureMeasurementType
        {
            /// <summary>
            /// Starts at 1, so INNER_EAR is 2 and OBJECT_MEASUREMENT is 3.
            /// </summary>
            FOREHEAD = 1,
            INNER_EAR,
            OBJECT_MEASUREMENT
        }

        /// <summary>
        /// Table names of the data file, as text (ToString).
        /// </summary>
        public enum tableName
        {
            Patient, ScaleDeviceProfileInfo, Measurements, UserDevices, UsersInRole, UserTargetWeight,
            GlucoseMeasurement, ScaleMeasurement, Settings, DeviceClasses, Devices, OnlineStorage, RoleMaster,
            DeviceClassDurationSettings, GlucoseSettings, UserWHRManagement
        }

        /// <summary>
        /// Column names of the data file, as text (ToString).
        /// </summary>
        public enum ColumnName
        {
            PatientID, DeviceClassDurationSettingId
        }

        /// <summary>
        /// Temperature unit as stored in TemperatureSettings.TemperatureUnit: 0 Fahrenheit, 1 Celsius.
        /// </summary>
        public enum Temperature
        {
            Fahrenheit = 0, Celsius = 1
        }

        /// <summary>
        /// Device class ids, as in DeviceClasses.DeviceClassId.
        /// </summary>
        public enum DeviceClassType
        {
            Scale = 3
        }

        /// <summary>
        /// Synchronization result codes; the same numbers as SynchronizationStatus Fail (4) and Success (5).
        /// </summary>
        public enum SyncStatus
        {
            TableError = 4, success = 5, DownloadIsFailWithErrors = 4, DownSuccess = 5
        }

        /// <summary>
        /// Metric format names, as stored in Settings.MetricFormat.
        /// </summary>
        public enum MetricFormat
        {
            Imperial
        }

        /// <summary>
        /// Temperature unit as stored in TemperatureSettings.TemperatureUnit: 0 Fahrenheit, 1 Celsius.
        /// </summary>
        public enum TemperatureConverstion
        {
            Fahrenheit = 0, Celsius = 1
        }

        /// <summary>
        /// Tab index on the activity sensor page.
        /// </summary>
        public enum ActivitySensorPageType
        {
            BarChart, Data
        }

        /// <summary>
        /// Tab index on the analysis pages.
        /// </summary>
        public enum AnalysisTab
        {
            Graph, Data
        }

        /// <summary>
        /// Result of a data step: 0 failed, 1 passed, as the repositories return it.
        /// </summary>
        public enum ExecutionStatus
        {
            Failed, Passed
        }

        /// <summary>
        /// Cell alignment names for the Excel export, passed as text (ToString).
        /// </summary>
        public enum TextAlignmentForExcel
        {
            Left, Right
        }
    }
}
