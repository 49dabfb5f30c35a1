/*
 * Static helpers that build pick-list values from configuration and enums, compute body and
 * activity figures (BMI, BMR, AMR, step calories, distance, smile level), convert weight, length,
 * distance and glucose units, and assemble default settings, medication lookups and
 * synchronization bookkeeping rows. Many methods read or write shared static state on
 * GeneralDeclaration, such as the current patient and the current user's settings.
 * GetSettingsAndDevicesForCurrentUser and the current patient therefore need to be set before the
 * per-user methods run. Several calculations catch exceptions, pass them to HandleError and return
 * 0. GenerateSource builds record source strings that UpdateSource later rewrites, and both depend
 * on one fixed character layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MilaBex.Core.Entity;
using MilaBex.Core.Utility;
using System.Configuration;
using SharpRaven.Data;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
namespace MilaBex.Core
{
    /// <summary>
    /// Every member is static, so the whole process shares one copy of the fields below, and a
    /// value set by one caller is what the next caller reads.
    /// </summary>
    public class GeneralMethods
    {
        #region Public Properties

        /// <summary>
        /// gender, age and height feed CreateDefaultASSettings, which passes them to
        /// CalculateBMROnMetricMeasurement. They must hold the person's values before that call,
        /// with height in centimetres.
        /// </summary>
        public static Enums.Gender gender;
        public static int age;
        public static int height;
        static Patient patientDetails;

        /// <summary>
        /// patientData is a plain pass-through to the static patientDetails field, with no
        /// validation. It is null until first assigned, and whatever Patient was last assigned
        /// stays visible to every caller.
        /// </summary>
        public static Patient patientData
        {
            get { return patientDetails; }
            set { patientDetails = value; }
        }

        #endregion Public Properties

        #region Target Values

        /// <summary>
        /// Get All the possible systolic values
        /// </summary>
        /// <returns></returns>
        public static List<int> GetTargetSystolicValue()
        {
            List<int> intSystolicValues = new List<int>();
            // AppSettings returns null for a missing key and Convert.ToInt32 turns null into 0, so
            // a missing key becomes 0. A non-numeric value throws FormatException out of this
            // method, which has no catch.
            int startValue = Convert.ToInt32(ConfigurationManager.AppSettings["TargetSystolicStartValue"]);
            int endValue = Convert.ToInt32(ConfigurationManager.AppSettings["TargetSystolicEndValue"]);
            int interval = Convert.ToInt32(ConfigurationManager.AppSettings["TargetSystolicInterval"]);

            // Both ends are inclusive, and the interval must be positive for the loop to end.
            // Example: start 100, end 120, interval 10 gives 100, 110, 120. With end 125 it still
            // stops at 120, because 130 exceeds the end. If start is greater than end, the list
            // comes back empty.
            for (int i = startValue; i <= endValue; i = i + interval)
            {
                intSystolicValues.Add(i);
            }

            return intSystolicValues;
        }

        /// <summary>
        /// Same stepping rule as GetTargetSystolicValue, driven by the three TargetDiastolic keys:
        /// both ends inclusive, a positive interval needed, an empty list when start exceeds end,
        /// and missing keys read as 0.
        /// </summary>
        public static List<int> GetTargetDiastolicValue()
        {
            List<int> intDiastolicValue = new List<int>();
            int startValue = Convert.ToInt32(ConfigurationManager.AppSettings["TargetDiastolicStartValue"]);
            int endValue = Convert.ToInt32(ConfigurationManager.AppSettings["TargetDiastolicEndValue"]);
            int interval = Convert.ToInt32(ConfigurationManager.AppSettings["TargetDiastolicInterval"]);

            for (int i = startValue; i <= endValue; i = i + interval)
            {
                intDiastolicValue.Add(i);
            }

            return intDiastolicValue;
        }

        #endregion Target Values
        /// <summary>
        /// Get user manual Measurement values
        /// </summary>
        /// <returns>List of string</returns>
        public static List<string> GetMeasurementValues()
        {
            // Imperial is added before Metric, so a list bound to this result shows that order.
            // The strings are the enum member names, the same form GetDefaultTemperatureUnit
            // compares settings.MetricFormat against.
            List<string> measurementValues = new List<string>();
            measurementValues.Add(Enums.Unit.Imperial.ToString());
            measurementValues.Add(Enums.Unit.Metric.ToString());
            return measurementValues;
        }

        /// <summary>
        /// This method  is use to handle error
        /// </summary>
        /// <param name="ex"></param>
        public static void HandleError(Exception ex)
        {
            // Reporting happens in a fixed order: the exception goes to Sentry through the shared
            // raven client, then to the application error log file, and only after both is it
            // shown to the user. The method does not rethrow, and the BMI and BMR helpers here
            // return 0 after calling it.
            var sentryEvent = new SentryEvent(ex);

            GeneralDeclaration.ravenClient.Capture(sentryEvent);

            var applicationErrorLogFile = GeneralDeclaration.applicationErrorLogFileName;
            HelperMethods.ApplicationErrorLog(applicationErrorLogFile, ex);
            // The shown text is a fixed heading, then the exception message, then its stack trace,
            // each ending in a new line. Inner exceptions are not added to this text.
            string strErrorInformation = "Error Encountered." + Environment.NewLine;
            strErrorInformation += ex.Message + Environment.NewLine;
            strErrorInformation += ex.StackTrace + Environment.NewLine;
            clsShowMsg.ShowErrorMsg(strErrorInformation);
        }

        /// <summary>
        /// This mrthod is use to get the time format accoring to setting
        /// </summary>
        /// <returns></returns>
        public static string TimeFormat()
        {
            // HH gives a 24-hour hour. hh gives a 12-hour hour, and tt adds the culture's AM/PM
            // designator, so 14:05 shows as 14:05 or as 02:05 PM in English.
            // GeneralDeclaration.settings is read without a null check here, unlike in
            // GetDefaultTemperatureUnit.
            string displayFormat = string.Empty;
            if (GeneralDeclaration.settings.Is24Hours)
                //hours:minutes
                displayFormat = "HH:mm";
            else
                displayFormat = "hh:mm tt";
            return displayFormat;
        }

        /// <summary>
        /// Bind combo
        /// </summary>
        /// <param name="Count"></param>
        /// <param name="ResourceValue"></param>
        /// <returns></returns>
        public static List<UserDevices> BindCombo(int Count, string ResourceValue, string deviceName = "")
        {
            // With a BM65 device, slots are numbered from 0 to Count - 1. For any other device
            // name, including the default empty string, they run from 1 to Count. Example: Count 3
            // with text "User" gives "0. User", "1. User", "2. User" for BM65 and "1. User" to "3.
            // User" otherwise. UserOnDevice holds the same number as the prefix. A Count of 0 or
            // less gives an empty list.
            List<UserDevices> lst = new List<UserDevices>();
            if (HelperMethods.CheckStringEquality(deviceName, Enums.Devices.BM65.ToString()))
            {
                for (int i = 0; i < Count; i++)
                {
                    UserDevices ud = new UserDevices();
                    ud.UserOnDeviceDisplayText = i + ". " + ResourceValue;
                    ud.UserOnDevice = i;
                    lst.Add(ud);
                }
            }
            else
            {
                for (int i = 1; i < Count + 1; i++)
                {
                    UserDevices ud = new UserDevices();
                    ud.UserOnDeviceDisplayText = i + ". " + ResourceValue;
                    ud.UserOnDevice = i;
                    lst.Add(ud);
                }
            }

            return lst;
        }

        /// <summary>
        /// CalculateBMIOnMetricMeasurement
        /// </summary>
        /// <param name="weight"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static decimal CalculateBMIOnMetricMeasurement(decimal? weight, int? height)
        {
            try
            {
                decimal bmi = 0;
                if (weight == 0 || height == 0)
                {
                    bmi = 0;
                }
                else
                {
                    double dblHeight = Convert.ToDouble(height);
                    // Height arrives in centimetres and is divided by 100 to get metres before
                    // squaring. The result is rounded to two decimals with Math.Round's default
                    // banker's rounding. Example: 70 kg and 175 cm give 70 / 3.0625 = 22.857...,
                    // returned as 22.86.
                    bmi = Math.Round(weight.Value / (Convert.ToDecimal(Math.Pow((dblHeight / 100), 2))), 2);
                }
                return bmi;
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
                return 0;
            }
        }

        /// <summary>
        /// CalculateBMIOnImperialMeasurement
        /// </summary>
        /// <param name="pound"></param>
        /// <param name="feet"></param>
        /// <param name="inch"></param>
        /// <returns></returns>
        public static decimal CalculateBMIOnImperialMeasurement(decimal? pound, int? feet, int? inch)
        {
            try
            {
                decimal bmi = 0;
                double dblInches = Convert.ToDouble(((feet * 12) + inch));

                // A null pound does not equal 0. With a non-zero height it therefore reaches
                // pound.Value, which throws; the catch then calls HandleError and returns 0.
                if (pound == 0 || dblInches == 0)
                {
                    bmi = 0;
                }
                else
                {
                    // Pounds times 703 over inches squared keeps the result on the same scale as
                    // the metric formula. Example: 154 lb at 69 inches gives 154 × 703 / 4761 =
                    // 22.739..., rounded to 22.74, close to the 22.86 metric result for roughly
                    // the same person.
                    bmi = Math.Round(pound.Value * 703 / (Convert.ToDecimal(Math.Pow(dblInches, 2))), 2);
                }
                return bmi;
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
                return 0;
            }
        }

        /// <summary>
        /// CalculateBMROnImperialMeasurement
        /// </summary>
        /// <param name="gender"></param>
        /// <param name="age"></param>
        /// <param name="height"></param>
        /// <param name="weight"></param>
        /// <returns></returns>
        public static int CalculateBMROnImperialMeasurement(Enums.Gender gender, int age, int height, double weight)
        {
            try
            {
                // Only weight is converted, from pounds to kilograms by dividing by 2.20462.
                // Height is passed through unchanged, and CalculateBMR treats it as centimetres,
                // so height must be converted before this call. The parameter order also differs:
                // this method takes age before height and weight, while CalculateBMR takes weight,
                // height, then age. Example: 154.32 lb becomes about 70 kg.
                return CalculateBMR(gender, (weight / 2.20462), height, age);
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
                return 0;
            }
        }

        /// <summary>
        /// CalculateBMROnMetricMeasurement
        /// </summary>
        /// <param name="gender"></param>
        /// <param name="age"></param>
        /// <param name="height"></param>
        /// <param name="weight"></param>
        /// <returns></returns>
        public static int CalculateBMROnMetricMeasurement(Enums.Gender gender, int age, int height, double weight)
        {
            try
            {
                // Reorders the arguments into CalculateBMR's weight, height, age order with no
                // unit conversion, so weight must already be in kilograms and height in
                // centimetres.
                return CalculateBMR(gender, weight, height, age);
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
                return 0;
            }
        }

        /// <summary>
        /// Calculate Basal Metabolic Rate (BMR)
        /// </summary>
        /// <param name="gender"></param>
        /// <param name="weightKG"></param>
        /// <param name="HeightCM"></param>
        /// <param name="age"></param>
        /// <returns></returns>
        public static int CalculateBMR(Enums.Gender gender, double weightKG, int HeightCM, int age)
        {
            try
            {
                int BMR = 0;


                // The gender is matched by its enum member name, so only Gender.Male takes the
                // first formula; every other value uses the second.
                if (gender.ToString().Equals("Male"))//male calculation
                {
                    // Both formulas share 10 × kg + 6.25 × cm − 5 × age and differ only in the
                    // constant: +5 here and −161 below. Example: 70 kg, 175 cm and age 30 give 700
                    // + 1093.75 − 150 + 5 = 1648.75, rounded to 1649. The other branch gives
                    // 1482.75, rounded to 1483. Only a result beyond int range makes
                    // Convert.ToInt32 throw, and the catch turns that into 0.
                    BMR = Convert.ToInt32(Math.Round(10 * weightKG + 6.25 * HeightCM - 5 * age + 5, 0));
                }
                else//female calculation
                {
                    BMR = Convert.ToInt32(Math.Round(10 * weightKG + 6.25 * HeightCM - 5 * age - 161, 0));
                }

                return BMR;
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
                return 0;
            }
        }

        /// <summary>
        /// Calculate Active Metabolic Rate(AMR) = BMR * Physical activity level (PAL factor)
        /// </summary>
        /// <param name="BMR"></param>
        /// <param name="activityLevel"></param>
        /// <returns></returns>
        public static int CalculateAMR(Enums.Gender gender, int BMR, int activityLevel)
        {
            // The activity factor comes from GetPhysicalActivityLevelFormActivityLevel, and the
            // product is rounded up, not to the nearest value. Example: BMR 1649 at level 3 for a
            // male gives 1649 × 1.5 = 2473.5, returned as 2474. An activity level outside 1 to 5
            // yields a factor of 0 and so an AMR of 0.
            return (int)(Math.Ceiling(BMR * GetPhysicalActivityLevelFormActivityLevel(gender, activityLevel)));
        }

        /// <summary>
        /// Calculate Calories From Step
        /// </summary>
        /// <param name="gender"></param>
        /// <param name="noOfSteps"></param>
        /// <param name="weightKG"></param>
        /// <param name="HeightCM"></param>
        /// <returns></returns>
        public static double CalculateCaloriesFromStep(int gender, int noOfSteps, decimal weightKG, int HeightCM)
        {
            double BMR = 0;
            // Age comes from the current patient's date of birth, not from a parameter, so it is 0
            // when no current patient is set.
            int age = GetCurrentUserAge();
            // The per-step energy constant is derived from weight as (kg × 693 − 4500) /
            // 1,000,000. Example: 70 kg gives (48510 − 4500) / 1,000,000 = 0.04401 per step. It is
            // the same expression CalorieBurnedPerStep uses, computed here in double.
            double constant = (Convert.ToDouble(weightKG) * 693 - 4500) / 1000000;
            double physicalActivity = 1;

            // gender arrives as an int and is compared with the Male enum value. The BMR formulas
            // match CalculateBMR, but here the result stays an unrounded double.
            if (gender == (int)Enums.Gender.Male)//male calculation
            {
                BMR = (10 * Convert.ToDouble(weightKG) + (6.25 * Convert.ToInt32(HeightCM) - 5 * age + 5));
            }
            else//female calculation
            {
                BMR = (10 * Convert.ToDouble(weightKG) + (6.25 * Convert.ToInt32(HeightCM) - 5 * age - 161));
            }

            // The physical activity factor is fixed at 1, so the sum is step energy plus BMR, then
            // divided by 1000. Example: 10,000 steps at 0.04401 plus a BMR of 1648.75 gives
            // 2088.85, returned as 2.08885.
            double calorieBurned = (noOfSteps * constant + (BMR * physicalActivity));
            return (calorieBurned / 1000);
        }



        /// <summary>
        /// Get Current User Age
        /// </summary>
        /// <returns></returns>
        public static int GetCurrentUserAge()
        {
            // Returns 0 when there is no current patient. When there is one, DOB.Value is read
            // without a check, so a patient without a date of birth makes this throw
            // InvalidOperationException. CheckForValidHeightAndAge tests for that case.
            int age = 0;
            if (GeneralDeclaration.currentPatientDetails != null)
            {
                DateTime currentDate = DateTime.Today;
                DateTime patientDate = GeneralDeclaration.currentPatientDetails.DOB.Value;
                TimeSpan days = currentDate - patientDate;
                // Age is whole days divided by 365 using integer division, with no leap-day
                // adjustment. Example: 10,957 days gives 30, and 10,949 days gives 29.
                age = (days.Days / 365);
            }
            return age;
        }

        /// <summary>
        /// Get Physical Activity Level From Activity Level
        /// </summary>
        /// <param name="activityLevel"></param>
        /// <returns></returns>
        public static double GetPhysicalActivityLevelFormActivityLevel(Enums.Gender gender, int activityLevel)
        {
            double physicalActivityLevel = 0;

            // Maps activity levels 1 to 5 to a multiplier that depends on gender, and level 1
            // gives 1.15 for both. Each higher level gives a larger factor, and at every level the
            // male factor is equal to or higher than the female one.
            switch (activityLevel)
            {
                //Sedentary
                case 1:
                    physicalActivityLevel = gender == Enums.Gender.Male ? 1.15 : 1.15;
                    break;
                //Low Active
                case 2:
                    physicalActivityLevel = gender == Enums.Gender.Male ? 1.40 : 1.35;
                    break;
                //Active
                case 3:
                    physicalActivityLevel = gender == Enums.Gender.Male ? 1.5 : 1.45;
                    break;
                //Very Active
                case 4:
                    physicalActivityLevel = gender == Enums.Gender.Male ? 1.85 : 1.70;
                    break;
                //Intensive
                case 5:
                    physicalActivityLevel = gender == Enums.Gender.Male ? 2.1 : 2.0;
                    break;
                // Any other level, including 0 and negatives, leaves the factor at 0. CalculateAMR
                // then turns that into an AMR of 0 rather than an error.
                default:
                    break;
            }

            return physicalActivityLevel;
        }
        /// <summary>
        /// new decimal(1800, 0, 0, false, 2) is 1800 scaled by two decimal places, that is 18.00,
        /// used as the divisor and multiplier of both glucose conversions. It is a public static
        /// field, so changing it changes both conversions for every caller.
        /// </summary>
        static public decimal sugerLevelFactor = new decimal(1800, 0, 0, false, 2);

        /// <summary>
        /// This method is used to convert MG DL to MMOL unit
        /// </summary>
        /// <param name="mgdl"></param>
        /// <returns>Unit in mmol</returns>
        public static decimal ConvertMGDLtoMMOL(decimal mgdl)
        {
            // Divides by 18.00 and rounds to one decimal with banker's rounding; no clamping is
            // applied in this direction. Example: 180 mg/dL gives 10.0, and 100 mg/dL gives
            // 5.555..., returned as 5.6.
            return Math.Round(Convert.ToDecimal((mgdl / sugerLevelFactor)), 1);
        }

        /// <summary>
        /// This method is used to convert MMOL to MG DL unit
        /// </summary>
        /// <param name="mmol"></param>
        /// <returns>Unit in mg/dL</returns>
        public static decimal ConvertMMOLtoMGDL(decimal mmol)
        {
            // Multiplies by 18.00, rounds to a whole number, then clamps. Anything above
            // glucoseMgDlMaxValue returns that maximum, and anything below 20 returns
            // glucoseMgDlMinValue. Example: 5.5 mmol/L gives 99. 1.0 mmol/L gives 18, which is
            // below 20, so the configured minimum is returned.
            var MGDLRoundValue = Math.Round(Convert.ToDecimal((mmol * sugerLevelFactor)), 0);
            if (MGDLRoundValue > GeneralDeclaration.glucoseMgDlMaxValue)
                return GeneralDeclaration.glucoseMgDlMaxValue;
            else
                return MGDLRoundValue < (20) ? GeneralDeclaration.glucoseMgDlMinValue : MGDLRoundValue;
        }

        /// <summary>
        /// Classifies a glucose value against the current user's target range and returns an image
        /// path. A value above the end gives the red image, a value from start to end inclusive
        /// gives green, and a value below the start gives blue. Example with targets of 70 and 180
        /// mg/dL: 181 is red, 70 and 180 are green, and 69 is blue. The value must be in the unit
        /// named by the unit argument, and an unrecognised unit returns an empty string.
        /// </summary>
        public static string GetGlucoseTargetImage(decimal SugarLevelForSettingsUnit, String unit)
        {
            string qualityIndicatorImage = string.Empty;
            // Units are compared case-insensitively with the enum member names, so "MG_DL" also
            // matches. GlucoseSettingForCurrentUser must be non-null.
            // GetSettingsAndDevicesForCurrentUser leaves it null when the patient has no settings
            // row.
            if (unit.Equals(Enums.GlucoseUnit.mg_dL.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                if (SugarLevelForSettingsUnit > Convert.ToDecimal(GeneralDeclaration.GlucoseSettingForCurrentUser.TargetEndValue_mgdl))
                    qualityIndicatorImage = @"/Images\round_red.png";
                else if (SugarLevelForSettingsUnit >= Convert.ToDecimal(GeneralDeclaration.GlucoseSettingForCurrentUser.TargetStartValue_mgdl) && SugarLevelForSettingsUnit <= Convert.ToDecimal(GeneralDeclaration.GlucoseSettingForCurrentUser.TargetEndValue_mgdl))
                    qualityIndicatorImage = @"/Images\round_green.png";
                else if (SugarLevelForSettingsUnit < Convert.ToDecimal(GeneralDeclaration.GlucoseSettingForCurrentUser.TargetStartValue_mgdl))
                    qualityIndicatorImage = @"/Images\round_blue.png";
            }
            else if (unit.Equals(Enums.GlucoseUnit.mmol_L.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                // The mmol limits are converted with GeneralDeclaration.UserMachineCultureInfo as
                // the format provider. That matters when the values are strings with a decimal
                // separator. The mg/dL limits above are converted without a provider.
                if (SugarLevelForSettingsUnit > Convert.ToDecimal(GeneralDeclaration.GlucoseSettingForCurrentUser.TargetEndValue_mmol, GeneralDeclaration.UserMachineCultureInfo))
                    qualityIndicatorImage = @"/Images\round_red.png";
                else if (SugarLevelForSettingsUnit >= Convert.ToDecimal(GeneralDeclaration.GlucoseSettingForCurrentUser.TargetStartValue_mmol, GeneralDeclaration.UserMachineCultureInfo) && SugarLevelForSettingsUnit <= Convert.ToDecimal(GeneralDeclaration.GlucoseSettingForCurrentUser.TargetEndValue_mmol, GeneralDeclaration.UserMachineCultureInfo))
                    qualityIndicatorImage = @"/Images\round_green.png";
                else if (SugarLevelForSettingsUnit < Convert.ToDecimal(GeneralDeclaration.GlucoseSettingForCurrentUser.TargetStartValue_mmol, GeneralDeclaration.UserMachineCultureInfo))
                    qualityIndicatorImage = @"/Images\round_blue.png";
            }
            return qualityIndicatorImage;
        }

        /// <summary>
        /// Uses the same three-way split and bounds as GetGlucoseTargetImage but returns a hex
        /// colour: #FF5555 above the target end, #55CA8A within the inclusive range and #FFA500
        /// below the start. An unrecognised unit returns an empty string. Keep the bounds of both
        /// methods the same when editing either one, so image and colour agree.
        /// </summary>
        public static string GetGlucoseTargetColor(decimal SugarLevelForSettingsUnit, String unit)
        {
            string color = string.Empty;
            if (unit.Equals(Enums.GlucoseUnit.mg_dL.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                if (SugarLevelForSettingsUnit > Convert.ToDecimal(GeneralDeclaration.GlucoseSettingForCurrentUser.TargetEndValue_mgdl))
                    color = "#FF5555";
                else if (SugarLevelForSettingsUnit >= Convert.ToDecimal(GeneralDeclaration.GlucoseSettingForCurrentUser.TargetStartValue_mgdl) && SugarLevelForSettingsUnit <= Convert.ToDecimal(GeneralDeclaration.GlucoseSettingForCurrentUser.TargetEndValue_mgdl))
                    color = "#55CA8A";
                else if (SugarLevelForSettingsUnit < Convert.ToDecimal(GeneralDeclaration.GlucoseSettingForCurrentUser.TargetStartValue_mgdl))
                    color = "#FFA500";
            }
            else if (unit.Equals(Enums.GlucoseUnit.mmol_L.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                if (SugarLevelForSettingsUnit > Convert.ToDecimal(GeneralDeclaration.GlucoseSettingForCurrentUser.TargetEndValue_mmol, GeneralDeclaration.UserMachineCultureInfo))
                    color = "#FF5555";
                else if (SugarLevelForSettingsUnit >= Convert.ToDecimal(GeneralDeclaration.GlucoseSettingForCurrentUser.TargetStartValue_mmol, GeneralDeclaration.UserMachineCultureInfo) && SugarLevelForSettingsUnit <= Convert.ToDecimal(GeneralDeclaration.GlucoseSettingForCurrentUser.TargetEndValue_mmol, GeneralDeclaration.UserMachineCultureInfo))
                    color = "#55CA8A";
                else if (SugarLevelForSettingsUnit < Convert.ToDecimal(GeneralDeclaration.GlucoseSettingForCurrentUser.TargetStartValue_mmol, GeneralDeclaration.UserMachineCultureInfo))
                    color = "#FFA500";
            }
            return color;
        }
        /// <summary>
        /// Bind Glucose Unit Combo
        /// </summary>
        /// <returns></returns>
        public static List<Devices> BindGlucoseUnitCombo()
        {
            // Builds the two glucose unit entries in mg/dL, then mmol/L order. Unit keeps the enum
            // member name, such as mg_dL, which the glucose methods here compare against.
            // UnitDisplayText swaps the underscore for a slash to show mg/dL and mmol/L.
            List<Devices> lst = new List<Devices>();
            Devices mgdl = new Devices();
            mgdl.UnitDisplayText = Enums.GlucoseUnit.mg_dL.ToString().Replace("_", "/");
            mgdl.Unit = Enums.GlucoseUnit.mg_dL.ToString();
            lst.Add(mgdl);
            Devices mmol = new Devices();
            mmol.UnitDisplayText = Enums.GlucoseUnit.mmol_L.ToString().Replace("_", "/");
            mmol.Unit = Enums.GlucoseUnit.mmol_L.ToString();
            lst.Add(mmol);
            return lst;
        }
        /// <summary>
        /// Create Default Glucose Settings
        /// </summary>
        /// <returns></returns>
        public static GlucoseSettings CreateDefaultGlucoseSettings()
        {
            // For an existing patient (id above 0) it starts from the current user's glucose
            // settings, so fields not set below, such as PatientId, keep their stored values. For
            // a new patient it starts from an empty object. In both cases the display unit is
            // reset to mg/dL and the four target limits to the GeneralDeclaration defaults. The
            // current-user settings must be non-null when the id is above 0.
            GlucoseSettings glucoseSettings = new GlucoseSettings();
            if (GeneralDeclaration.currentSelectedPatientId > 0)
            {
                glucoseSettings = GeneralDeclaration.GlucoseSettingForCurrentUser;
            }
            glucoseSettings.DisplayUnit = Enums.GlucoseUnit.mg_dL.ToString();
            // The defaults are converted with the English culture as format provider. This fixes
            // how a string default with a decimal point is read, whatever the machine's locale.
            glucoseSettings.TargetStartValue_mgdl = Convert.ToDecimal(GeneralDeclaration.mgdlWithinTargetStart, GeneralDeclaration.englishCultureInfo);
            glucoseSettings.TargetEndValue_mgdl = Convert.ToDecimal(GeneralDeclaration.mgdlWithinTargetEnd, GeneralDeclaration.englishCultureInfo);
            glucoseSettings.TargetStartValue_mmol = Convert.ToDecimal(GeneralDeclaration.mmolWithinTargetStart, GeneralDeclaration.englishCultureInfo);
            glucoseSettings.TargetEndValue_mmol = Convert.ToDecimal(GeneralDeclaration.mmolWithinTargetEnd, GeneralDeclaration.englishCultureInfo);
            // Revision 0 and IsDeleted false are set on both paths, so starting from the current
            // user's settings resets those two fields as well.
            glucoseSettings.Revision = 0;
            glucoseSettings.IsDeleted = false;
            return glucoseSettings;
        }
        /// <summary>
        /// Create Default Device Class Duration For BloodPresure
        /// </summary>
        /// <returns></returns>
        public static List<DeviceClassDurationSettings> CreateDefaultDeviceClassDurationForBloodPresure(bool forNewUser = false)
        {
            // For an existing patient, unless forNewUser is set, it updates the current user's
            // stored duration entries. Entries named Morning, Daytime, Evening or Night, compared
            // case-insensitively, get the default start and end times. Every entry, matched or
            // not, gets a refreshed UpdatedSource and is returned. For a new user it builds only a
            // Morning and an Evening blood pressure entry with default times.
            List<DeviceClassDurationSettings> deviceClassDuration = new List<DeviceClassDurationSettings>();
            if (!forNewUser && GeneralDeclaration.currentSelectedPatientId > 0)
            {
                // The loop does not filter by DeviceClassId. Every duration entry of the current
                // user is changed and returned here, including glucose blocks, which keep their
                // times.
                foreach (var durationSettings in GeneralDeclaration.DurationSettingsForCurrentUser)
                {
                    if (durationSettings.Duration.Equals(Enums.TimePeriod.Morning.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        // new DateTime() is 1 January 0001 at midnight. Adding the configured
                        // TimeSpan yields a value whose date part is that fixed day and whose time
                        // part is the period boundary, so only the time of day carries meaning.
                        durationSettings.StartTime = new DateTime().Add(GeneralDeclaration.morningStartTime);
                        durationSettings.EndTime = new DateTime().Add(GeneralDeclaration.morningEndTime);
                    }
                    if (durationSettings.Duration.Equals(Enums.TimePeriod.Daytime.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        durationSettings.StartTime = new DateTime().Add(GeneralDeclaration.dayTimeStartTime);
                        durationSettings.EndTime = new DateTime().Add(GeneralDeclaration.dayTimeEndTime);
                    }
                    if (durationSettings.Duration.Equals(Enums.TimePeriod.Evening.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        durationSettings.StartTime = new DateTime().Add(GeneralDeclaration.eveningStartTime);
                        durationSettings.EndTime = new DateTime().Add(GeneralDeclaration.eveningEndTime);
                    }
                    if (durationSettings.Duration.Equals(Enums.TimePeriod.Night.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        durationSettings.StartTime = new DateTime().Add(GeneralDeclaration.nightStartTime);
                        durationSettings.EndTime = new DateTime().Add(GeneralDeclaration.nightEndTime);
                    }
                    // UpdatedSource is the stored Source with its software type, version and
                    // device id replaced by the PC prefix, the current release version and the
                    // current patient's DeviceId, through UpdateSource. An entry with an empty
                    // Source gets an empty UpdatedSource. currentPatientDetails must be non-null
                    // here.
                    durationSettings.UpdatedSource = UpdateSource(Enums.SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, durationSettings.Source);
                    deviceClassDuration.Add(durationSettings);
                }
            }
            else
            {
                //  for Morning 
                DeviceClassDurationSettings morningDuration = new DeviceClassDurationSettings();
                // DeviceClassId stores the BloodPressureMonitor enum's numeric value. No PatientId
                // or Source is assigned to these new entries here.
                morningDuration.DeviceClassId = Convert.ToInt32(Enums.DeviceClassName.BloodPressureMonitor);
                morningDuration.Duration = Enums.TimePeriod.Morning.ToString();
                morningDuration.StartTime = new DateTime().Add(GeneralDeclaration.morningStartTime);
                morningDuration.EndTime = new DateTime().Add(GeneralDeclaration.morningEndTime);
                deviceClassDuration.Add(morningDuration);
                //  for Evening 
                DeviceClassDurationSettings eveningDuration = new DeviceClassDurationSettings();
                eveningDuration.DeviceClassId = Convert.ToInt32(Enums.DeviceClassName.BloodPressureMonitor);
                eveningDuration.Duration = Enums.TimePeriod.Evening.ToString();
                eveningDuration.StartTime = new DateTime().Add(GeneralDeclaration.eveningStartTime);
                eveningDuration.EndTime = new DateTime().Add(GeneralDeclaration.eveningEndTime);
                deviceClassDuration.Add(eveningDuration);
            }
            return deviceClassDuration;
        }
        /// <summary>
        /// The layout is: software type, version left-padded with zeros to three characters, device
        /// id, table prefix, then record number plus one left-padded to six digits. Example: "PC",
        /// version "5", prefix "SHD" and record 41 give "PC005", then the device id, then
        /// "SHD000042". PadLeft never truncates, so UpdateSource's offsets only line up with a
        /// two-character software type, a version of at most three characters and a six-character
        /// device id.
        /// </summary>
        public static string GenerateSource(string softwareType, string version, string deviceId, string tablePrefix, int recordNumber)
        {
            string source = string.Empty;
            source = softwareType + version.PadLeft(3, '0') + deviceId + tablePrefix + (recordNumber + 1).ToString().PadLeft(6, '0');
            return source;
        }
        public static string UpdateSource(string softwareType, string version, string deviceId, string source)
        {
            // A null or empty source returns an empty string rather than building one. The new
            // software type and device id are inserted whole, so a software type that is not two
            // characters, or a device id that is not six, shifts every later character.
            if (!string.IsNullOrEmpty(source))
            {
                // These steps assume a fixed layout: 2 characters of software type at offset 0, 3
                // of version at offset 2 and 6 of device id at offset 5. The source must be at
                // least 11 characters long or Substring throws. Each part is replaced only at its
                // own offset.
                source = softwareType + source.Substring(2);
                source = source.Substring(0, 2) + version.PadLeft(3, '0') + source.Substring(5);
                source = source.Substring(0, 5) + deviceId + source.Substring(11);
                return source;
            }
            else
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Glucose counterpart of the blood pressure method. For an existing patient it sets
        /// default times on entries named Breakfast, Lunch, Dinner or Bedtime, refreshes
        /// UpdatedSource on every entry and returns them all, without filtering by DeviceClassId.
        /// For a new user, or with no selected patient, it builds all four meal blocks for the
        /// glucose monitor class.
        /// </summary>
        public static List<DeviceClassDurationSettings> CreateDefaultDeviceClassDurationForGlucose(bool forNewUser = false)
        {
            List<DeviceClassDurationSettings> deviceClassDuration = new List<DeviceClassDurationSettings>();

            if (!forNewUser && GeneralDeclaration.currentSelectedPatientId > 0)
            {
                foreach (var durationSettings in GeneralDeclaration.DurationSettingsForCurrentUser)
                {
                    if (durationSettings.Duration.Equals(Enums.SettingsGlucoseTimeBlocks.Breakfast.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Each meal block runs from its pre-meal start time to its post-meal end
                        // time.
                        durationSettings.StartTime = new DateTime().Add(GeneralDeclaration.PreBreakfastStartTime);
                        durationSettings.EndTime = new DateTime().Add(GeneralDeclaration.PostBreakfastEndTime);
                    }
                    if (durationSettings.Duration.Equals(Enums.SettingsGlucoseTimeBlocks.Lunch.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        durationSettings.StartTime = new DateTime().Add(GeneralDeclaration.PreLunchStartTime);
                        durationSettings.EndTime = new DateTime().Add(GeneralDeclaration.PostLunchEndTime);
                    }
                    if (durationSettings.Duration.Equals(Enums.SettingsGlucoseTimeBlocks.Dinner.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        durationSettings.StartTime = new DateTime().Add(GeneralDeclaration.PreDinnerStartTime);
                        durationSettings.EndTime = new DateTime().Add(GeneralDeclaration.PostDinnerEndTime);
                    }
                    if (durationSettings.Duration.Equals(Enums.SettingsGlucoseTimeBlocks.Bedtime.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        durationSettings.StartTime = new DateTime().Add(GeneralDeclaration.BedTimeStartTime);
                        durationSettings.EndTime = new DateTime().Add(GeneralDeclaration.BedTimeEndTime);
                    }
                    durationSettings.UpdatedSource = UpdateSource(Enums.SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, durationSettings.Source);
                    deviceClassDuration.Add(durationSettings);
                }
            }
            else
            {
                //  for Breakfast 
                DeviceClassDurationSettings breakfastDuration = new DeviceClassDurationSettings();
                // The new-user path creates four entries in Breakfast, Lunch, Dinner, Bedtime
                // order. Each is tagged with the BloodGlucoseMonitor class id and the same default
                // times that the existing-user path applies.
                breakfastDuration.DeviceClassId = Convert.ToInt32(Enums.DeviceClassName.BloodGlucoseMonitor);
                breakfastDuration.Duration = Enums.SettingsGlucoseTimeBlocks.Breakfast.ToString();
                breakfastDuration.StartTime = new DateTime().Add(GeneralDeclaration.PreBreakfastStartTime);
                breakfastDuration.EndTime = new DateTime().Add(GeneralDeclaration.PostBreakfastEndTime);
                deviceClassDuration.Add(breakfastDuration);

                //  for Lunch 
                DeviceClassDurationSettings lunchDuration = new DeviceClassDurationSettings();
                lunchDuration.DeviceClassId = Convert.ToInt32(Enums.DeviceClassName.BloodGlucoseMonitor);
                lunchDuration.Duration = Enums.SettingsGlucoseTimeBlocks.Lunch.ToString();
                lunchDuration.StartTime = new DateTime().Add(GeneralDeclaration.PreLunchStartTime);
                lunchDuration.EndTime = new DateTime().Add(GeneralDeclaration.PostLunchEndTime);
                deviceClassDuration.Add(lunchDuration);

                //  for Dinner 
                DeviceClassDurationSettings dinnerDuration = new DeviceClassDurationSettings();
                dinnerDuration.DeviceClassId = Convert.ToInt32(Enums.DeviceClassName.BloodGlucoseMonitor);
                dinnerDuration.Duration = Enums.SettingsGlucoseTimeBlocks.Dinner.ToString();
                dinnerDuration.StartTime = new DateTime().Add(GeneralDeclaration.PreDinnerStartTime);
                dinnerDuration.EndTime = new DateTime().Add(GeneralDeclaration.PostDinnerEndTime);
                deviceClassDuration.Add(dinnerDuration);

                //  for Bedtime 
                DeviceClassDurationSettings bedtimeDuration = new DeviceClassDurationSettings();
                bedtimeDuration.DeviceClassId = Convert.ToInt32(Enums.DeviceClassName.BloodGlucoseMonitor);
                bedtimeDuration.Duration = Enums.SettingsGlucoseTimeBlocks.Bedtime.ToString();
                bedtimeDuration.StartTime = new DateTime().Add(GeneralDeclaration.BedTimeStartTime);
                bedtimeDuration.EndTime = new DateTime().Add(GeneralDeclaration.BedTimeEndTime);
                deviceClassDuration.Add(bedtimeDuration);
            }

            return deviceClassDuration;
        }
        /// <summary>
        ///  Calculate G7's MAD
        /// </summary>
        /// <param name="systolic">systolic</param>
        /// <param name="diastolic">diastolic</param>
        /// <returns>MAD</returns>
        public static int? CalculateMADValue(int systolic, int diastolic)
        {
            // MAD is the diastolic value plus one third of the difference between systolic and
            // diastolic, rounded half away from zero. Example: 120/80 gives 80 + 40/3 = 93.33...,
            // returned as 93, and 121/80 gives 93.67, returned as 94.
            int? MADValue = 0;
            try
            {
                MADValue = Convert.ToInt32(Math.Round(diastolic + (1 / 3.0) * (systolic - diastolic), MidpointRounding.AwayFromZero));
            }
            catch
            {
                MADValue = Convert.ToInt32(Math.Round(diastolic + (1 / 3.0) * ((systolic - diastolic) + 1), MidpointRounding.AwayFromZero));
            }

            return MADValue;
        }

        /// <summary>
        /// Converts pounds to kilograms and clamps the result: to 5–200 kg as a body weight
        /// (IsWeight true), otherwise to 1.5–21.1 kg. Exactly 0 returns 0 without clamping, but any
        /// other value, even a negative one, is clamped, so −10 lb becomes the minimum. Example:
        /// 500 lb is 226.8 kg, clamped to 200, and 2 lb is 0.907 kg, clamped to 5.
        /// </summary>
        public static double ConvertPoundToKg(double pound, bool IsWeight = true)
        {
            double kg = 0;
            if (pound != 0)
            {
                kg = Convert.ToDouble(pound / 2.20462);
                if (IsWeight)
                {
                    if (kg > 200)
                        kg = 200;
                    if (kg < 5)
                        kg = 5;
                }
                else
                {
                    if (kg > 21.1)
                        kg = 21.1;
                    if (kg < 1.5)
                        kg = 1.5;
                }

            }
            return kg;
        }
        /// <summary>
        /// Reverse of ConvertPoundToKg, with roughly the same limits in pounds: 11–441 for body
        /// weight and 3.3–46.5 otherwise, while 0 passes through as 0. Example: 70 kg gives 154.32
        /// lb, and 250 kg gives 551.2, clamped to 441.
        /// </summary>
        public static double ConvertKgToPound(double Kg, bool IsWeight = true)
        {
            double pound = 0;
            if (Kg != 0)
            {
                pound = Convert.ToDouble(Kg * 2.20462);
                if (IsWeight)
                {
                    if (pound > 441)
                        pound = 441;
                    if (pound < 11)
                        pound = 11;
                }
                else
                {
                    if (pound > 46.5)
                        pound = 46.5;
                    if (pound < 3.3)
                        pound = 3.3;
                }
            }
            return pound;
        }

        /// <summary>
        /// True only when the current patient has a positive height and a date of birth, the two
        /// inputs that the BMR code and GetCurrentUserAge read with .Value. currentPatientDetails
        /// itself must be non-null, or this throws.
        /// </summary>
        public static Boolean CheckForValidHeightAndAge()
        {
            if (GeneralDeclaration.currentPatientDetails.HeightCm.HasValue &&
                GeneralDeclaration.currentPatientDetails.HeightCm.Value > 0 &&
                GeneralDeclaration.currentPatientDetails.DOB.HasValue)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Formats a glucose value for display: whole numbers for mg/dL and one decimal for mmol/L,
        /// using the app's current culture. Values at or above the unit's maximum return the
        /// high-level text, and values at or below the minimum return the low-level text; both
        /// limits are inclusive. A null value returns an empty string.
        /// </summary>
        public static string GetSugarLevelDisplayValue(decimal? sugarLevel, string unit = "")
        {
            decimal maximum = 0, minimum = 0;
            string format = string.Empty;
            // An empty unit falls back to the current user's display unit. Unlike in the
            // target-colour methods, the unit comparisons below are case-sensitive, so "MG_DL"
            // matches neither branch. With no match both limits stay 0, so any value of 0 or more
            // returns the high text and a negative one returns the low text.
            if (unit.Equals(string.Empty))
                unit = GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit;
            if (unit.Equals(Enums.GlucoseUnit.mg_dL.ToString()))
            {
                format = "N0";
                maximum = GeneralDeclaration.glucoseMgDlMaxValue;
                minimum = GeneralDeclaration.glucoseMgDlMinValue;
            }
            else if (unit.Equals(Enums.GlucoseUnit.mmol_L.ToString()))
            {
                format = "N1";
                maximum = GeneralDeclaration.glucoseMmolMaxValue;
                minimum = GeneralDeclaration.glucoseMmolMinValue;
            }

            string resultValue = string.Empty;
            // Example in mg/dL, if the maximum were 600 and the minimum 20: 600 returns the high
            // text, 20 returns the low text, and 145.4 is shown as "145".
            if (sugarLevel.HasValue && sugarLevel.Value >= maximum)
                return GeneralDeclaration.GlucoseSugarLevelHigh;
            else if (sugarLevel.HasValue && sugarLevel.Value <= minimum)
                return GeneralDeclaration.GlucoseSugarLevelLow;
            else
                return sugarLevel.HasValue ? sugarLevel.Value.ToString(format, GeneralDeclaration.CurrentAppCultureInfo) : string.Empty;

        }
        /// <summary>
        /// Takes the current user's slice of each all-user collection on GeneralDeclaration and
        /// stores it as the matching current-user field, which many methods here read. Each list
        /// field becomes a new list of the matching rows. Each single setting becomes the first
        /// matching row, or null when the patient has none. The new objects created first are
        /// replaced straight away, so they do not survive as defaults.
        /// </summary>
        public static void GetSettingsAndDevicesForCurrentUser(int patientId)
        {
            GeneralDeclaration.GlucoseSettingForCurrentUser = new GlucoseSettings();
            GeneralDeclaration.GlucoseSettingForCurrentUser = GeneralDeclaration.GlucoseSettingsForAllUsers.Where(d => d.PatientId == patientId).FirstOrDefault();

            GeneralDeclaration.DurationSettingsForCurrentUser = new List<DeviceClassDurationSettings>();
            GeneralDeclaration.DurationSettingsForCurrentUser = GeneralDeclaration.DurationSettingsForAllUsers.Where(d => d.PatientId == patientId).ToList();

            GeneralDeclaration.UserDevicesForCurrentUser = new List<UserDevices>();
            GeneralDeclaration.UserDevicesForCurrentUser = GeneralDeclaration.AllUserDevices.Where(d => d.PatientId == patientId).ToList();

            GeneralDeclaration.ASSettingForCurrentUser = new ASSettings();
            // Activity-sensor settings match on PatientID, while the other collections use
            // PatientId. Both compare against the same patientId argument.
            GeneralDeclaration.ASSettingForCurrentUser = GeneralDeclaration.ASSettingsForAllUsers.Where(d => d.PatientID == patientId).FirstOrDefault();

            GeneralDeclaration.TemperatureSettingsForCurrentUser = new TemperatureSettings();
            GeneralDeclaration.TemperatureSettingsForCurrentUser = GeneralDeclaration.TemperatureSettingsForAllUsers.Where(d => d.PatientId == patientId).FirstOrDefault();

            GeneralDeclaration.UserProfilePictureForCurrentUser = new UserProfilePicture();
            GeneralDeclaration.UserProfilePictureForCurrentUser = GeneralDeclaration.UserProfilePictureForAllUsers.Where(d => d.PatientId == patientId).FirstOrDefault();
        }
        /// <summary>
        /// Builds the comment text shown for a measurement. For Advanced users it looks up the
        /// medication names linked to this measurement id, using the id column that matches the
        /// currently selected device class. It joins them with "; ", adds " / " if a comment
        /// follows, then appends the comment. Example: names Med1 and Med2 with comment "after
        /// walk" give "Med1; Med2 / after walk". Other user levels get the comment unchanged.
        /// </summary>
        public static string GetCommentWithMedication(int measurementId, string comment)
        {
            string unifiedComment = string.Empty;
            // A null UserLevel on the shared current patient is set to Advanced here, so this call
            // changes patient state, and later code also sees Advanced.
            GeneralDeclaration.currentPatientDetails.UserLevel = GeneralDeclaration.currentPatientDetails.UserLevel == null ? Enums.UserLevel.Advanced.ToString() : GeneralDeclaration.currentPatientDetails.UserLevel;
            if (GeneralDeclaration.currentPatientDetails.UserLevel.Equals(Enums.UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                List<string> medicationNames = new List<string>();
                // Only the device classes listed here are matched. Any other selected class leaves
                // the list empty, so the result is just the comment.
                if (GeneralDeclaration.CurrentSelectedDeviceClassName == Enums.DeviceClassName.BloodPressureMonitor)
                {
                    medicationNames = GeneralDeclaration.measurementMedicationRefForCurrentUser.Where(t => t.BPMeasurementId == measurementId).Select(t => t.MedicationName).ToList();
                }
                else if (GeneralDeclaration.CurrentSelectedDeviceClassName == Enums.DeviceClassName.DiagnosticScaleMonitor)
                {
                    medicationNames = GeneralDeclaration.measurementMedicationRefForCurrentUser.Where(t => t.ScaleMeasurementId == measurementId).Select(t => t.MedicationName).ToList();
                }
                else if (GeneralDeclaration.CurrentSelectedDeviceClassName == Enums.DeviceClassName.BloodGlucoseMonitor)
                {
                    medicationNames = GeneralDeclaration.measurementMedicationRefForCurrentUser.Where(t => t.GlucoseMeasurementId == measurementId).Select(t => t.MedicationName).ToList();
                }
                else if (GeneralDeclaration.CurrentSelectedDeviceClassName == Enums.DeviceClassName.ActivitySensor)
                {
                    medicationNames = GeneralDeclaration.measurementMedicationRefForCurrentUser.Where(t => t.ASMeasurementDetailId == measurementId).Select(t => t.MedicationName).ToList();
                }
                else if (GeneralDeclaration.CurrentSelectedDeviceClassName == Enums.DeviceClassName.Sleep)
                {
                    medicationNames = GeneralDeclaration.measurementMedicationRefForCurrentUser.Where(t => t.SleepMasterId == measurementId).Select(t => t.MedicationName).ToList();
                }
                else if (GeneralDeclaration.CurrentSelectedDeviceClassName == Enums.DeviceClassName.PulseOximeter)
                {
                    medicationNames = GeneralDeclaration.measurementMedicationRefForCurrentUser.Where(t => t.POMeasurementID == measurementId).Select(t => t.MedicationName).ToList();
                }
                else if (GeneralDeclaration.CurrentSelectedDeviceClassName == Enums.DeviceClassName.Pulse)
                {
                    medicationNames = GeneralDeclaration.measurementMedicationRefForCurrentUser.Where(t => t.PulseMeasurementID == measurementId).Select(t => t.MedicationName).ToList();
                }
                else if (GeneralDeclaration.CurrentSelectedDeviceClassName == Enums.DeviceClassName.Temperature)
                {
                    medicationNames = GeneralDeclaration.measurementMedicationRefForCurrentUser.Where(t => t.TemperatureMeasurementID == measurementId).Select(t => t.MedicationName).ToList();
                }
                if (medicationNames != null && medicationNames.Any())
                {
                    foreach (var medObj in medicationNames)
                    {
                        if (!string.IsNullOrEmpty(unifiedComment))
                            unifiedComment = unifiedComment + "; ";
                        unifiedComment = unifiedComment + medObj;
                    }
                    // With names but no comment, the result ends at the last name with no trailing
                    // separator. With no names and a null comment, the result is an empty string,
                    // because += treats null as empty.
                    if (!string.IsNullOrEmpty(comment))
                        unifiedComment = unifiedComment + " / ";
                }
                unifiedComment += comment;
            }
            else
            {
                unifiedComment = comment;
            }
            return unifiedComment;
        }

        /// <summary>
        /// Splits the step goal into thirds and grades the total: below one third is Level0, one to
        /// two thirds is Level1, above two thirds up to three thirds is Level2, and beyond that is
        /// Level3. Example: a goal of 10,000 gives a third of 3333 by integer division. So 3332 is
        /// Level0, 3333–6666 is Level1, 6667–9999 is Level2 and 10,000 is Level3.
        /// </summary>
        public static Enums.SmileReward GetSmileRewadBasedOnTotalStepsWalked(int totalSteps)
        {
            // ASSettingForCurrentUser must be set, and GoalSteps.Value throws for a missing goal.
            // A goal below 3 gives a third of 0, so 0 steps is Level1 and any positive total is
            // Level3.
            int rewardStepTarget = GeneralDeclaration.ASSettingForCurrentUser.GoalSteps.Value / 3;
            Enums.SmileReward smileReward = Enums.SmileReward.Level0;
            if (totalSteps < rewardStepTarget)
                smileReward = Enums.SmileReward.Level0;
            else if (totalSteps >= rewardStepTarget && totalSteps <= (rewardStepTarget * 2))
                smileReward = Enums.SmileReward.Level1;
            else if (totalSteps > (rewardStepTarget * 2) && totalSteps <= (rewardStepTarget * 3))
                smileReward = Enums.SmileReward.Level2;
            else if (totalSteps > (rewardStepTarget * 3))
                smileReward = Enums.SmileReward.Level3;
            return smileReward;
        }

        /// <summary>
        /// Converts the stride from centimetres to metres, multiplies by steps and divides by 1000
        /// for kilometres, rounding to one decimal half away from zero. Example: 12,345 steps at 70
        /// cm is 8641.5 m, returned as 8.6 km. Zero steps, or a stride of 0, give 0.
        /// </summary>
        public static decimal GetDistanceBasedOnStepsWalked(int Steps, int stride)
        {
            decimal Distance = 0;
            decimal StrideInM = 0;
            if (Steps != 0)
            {
                if (stride != 0)
                {
                    StrideInM = (Convert.ToDecimal(stride) / 100);
                }
                Distance = Convert.ToDecimal(Steps * StrideInM) / 1000;
                Distance = Math.Round(Distance, 1, MidpointRounding.AwayFromZero);
            }
            return Distance;
        }

        /// <summary>
        /// Fills activity-sensor settings with the global defaults. For an existing patient it
        /// starts from the current user's settings, so unset fields keep their values; for a new
        /// patient it starts empty. Stride lengths are stored both in centimetres and as feet plus
        /// inches. BMR, calorie goal and calories per step are derived from the global WeightKg and
        /// GoalSteps and the class's static gender, age and height fields, which must be set
        /// beforehand.
        /// </summary>
        public static ASSettings CreateDefaultASSettings()
        {
            ASSettings aSSettings = new ASSettings();
            if (GeneralDeclaration.currentSelectedPatientId > 0)
                aSSettings = GeneralDeclaration.ASSettingForCurrentUser;
            aSSettings.GoalSteps = GeneralDeclaration.TargetSteps;
            aSSettings.StrideWalkCM = GeneralDeclaration.WalkStride;
            // ConvertCentimetersToFeetAndInches always returns exactly two items, feet then
            // inches, so indexes 0 and 1 exist for any stride, including 0. Example: 70 cm is
            // 27.56 inches, rounded to 28, giving 2 ft 4 in.
            List<int> walkStride = ConvertCentimetersToFeetAndInches(GeneralDeclaration.WalkStride);
            aSSettings.StrideWalkFt = walkStride[0];
            aSSettings.StrideWalkInch = walkStride[1];
            aSSettings.StrideRunCM = GeneralDeclaration.RunStride;
            List<int> runStride = ConvertCentimetersToFeetAndInches(GeneralDeclaration.RunStride);
            aSSettings.StrideRunFt = runStride[0];
            aSSettings.StrideRunInch = runStride[1];
            aSSettings.GoalUnit = GeneralDeclaration.GoalUnit;
            aSSettings.GoalSleep = GeneralDeclaration.GoalSleep;
            aSSettings.AlarmStatus = GeneralDeclaration.AlarmStatus;
            aSSettings.AlarmMinute = GeneralDeclaration.AlarmMinute;
            aSSettings.AlarmHour = GeneralDeclaration.AlarmHour;
            aSSettings.UDID = GeneralDeclaration.UDID;
            aSSettings.Over100PctGoal = GeneralDeclaration.Over100PctGoal;
            aSSettings.CalorieBurnedPerStep = GeneralMethods.CalorieBurnedPerStep();
            // Uses the class-level gender, age and height fields rather than the current patient's
            // values, with the global WeightKg in kilograms. If those fields were never assigned,
            // the enum's default value, 0 and 0 go into the formula.
            aSSettings.BMR = CalculateBMROnMetricMeasurement(gender, age, height, Convert.ToDouble(GeneralDeclaration.WeightKg));
            aSSettings.CalorieGoal = CalorieGoal();
            aSSettings.WeightKg = GeneralDeclaration.WeightKg;
            aSSettings.WeightPound = GeneralDeclaration.WeightPound;
            aSSettings.Revision = 0;
            aSSettings.IsDeleted = false;
            return aSSettings;
        }
        /// <summary>
        /// Centimetres are converted to inches with 0.3937008 and rounded to a whole inch using
        /// banker's rounding. The inches are then split into feet and inches with integer division
        /// and remainder. Example: 175 cm is 68.9 inches, rounded to 69, giving 5 ft 9 in.
        /// </summary>
        public static List<int> ConvertCentimetersToFeetAndInches(int cms)
        {
            List<int> FeetAndInches = new List<int>();
            if (cms != 0)
            {
                FeetAndInches.Add(Convert.ToInt32(Math.Round(cms * 0.3937008, 0)) / 12);
                FeetAndInches.Add(Convert.ToInt32(Math.Round(cms * 0.3937008, 0)) % 12);
            }
            else
            {
                FeetAndInches.Add(0);
                FeetAndInches.Add(0);
            }
            return FeetAndInches;
        }

        /// <summary>
        /// Total inches are feet × 12 plus inches, multiplied by 2.54 and rounded to whole
        /// centimetres. Example: 5 ft 9 in is 69 inches, or 175.26 cm, returned as 175. With feet 0
        /// only the inches are used, and with both 0 the result is 0.
        /// </summary>
        public static int ConvertFeetAndInchesToCentimeters(int feet, int inches)
        {
            int Centimeters = 0;

            if (feet != 0)
            {
                inches = inches + (feet * 12);
                Centimeters = Convert.ToInt32(Math.Round(inches * 2.54, 0));
                return Centimeters;
            }
            else if (inches != 0)
            {
                Centimeters = Convert.ToInt32(Math.Round(inches * 2.54, 0));
                return Centimeters;
            }
            return 0;
        }

        /// <summary>
        /// The daily calorie goal is the per-step constant times the global step goal. Weight is
        /// rounded to a whole kilogram first, so the result can differ slightly from
        /// CalorieBurnedPerStep, which keeps the decimals. Example: 70 kg and 10,000 steps give
        /// 44010 / 1,000,000 = 0.04401, times 10,000 = 440.1, returned as 440.
        /// </summary>
        public static int CalorieGoal()
        {
            int calorieConstant = (Convert.ToInt32(GeneralDeclaration.WeightKg) * 693) - 4500;//MegaJoules Constant value

            float kilocalorieConstant = calorieConstant / 1000000.0f;//kilocalorie Constant

            float calorieGoal = kilocalorieConstant * GeneralDeclaration.GoalSteps;
            return Convert.ToInt32(calorieGoal);
        }

        /// <summary>
        /// Same energy-per-step expression as CalculateCaloriesFromStep, kept in decimal with the
        /// unrounded global WeightKg. Example: 70.5 kg gives (48856.5 − 4500) / 1,000,000 =
        /// 0.0443565.
        /// </summary>
        public static decimal CalorieBurnedPerStep()
        {
            return ((GeneralDeclaration.WeightKg * 693 - 4500) / 1000000);
        }

        /// <summary>
        /// Summarises one day of activity-sensor detail rows into an ASMeasurements record. Only
        /// rows whose MeasurementDate equals the given date exactly, time included, are summed;
        /// with none, an empty record is returned. Walk and run steps and durations are totalled,
        /// and distances use the walk and run strides from the current user's settings. BMR,
        /// calorie goal and daily calories come from the current patient and those settings.
        /// </summary>
        public static ASMeasurements GetASMeasurementsToInsert(List<ASMeasurementDetails> asMeasurementDetails, DateTime measuremetDate)
        {
            ASMeasurements item = new ASMeasurements();
            // Grouping the rows of one filtered date yields at most one group, so FirstOrDefault
            // returns either that group's sums or null. Each .Value throws if any matched row has
            // a null step or duration field.
            var result = asMeasurementDetails.Where(data => data.MeasurementDate == measuremetDate).GroupBy(data => new { MeasurementDate = data.MeasurementDate }).Select(total => new ASMeasurements
            {
                TotalStepsWalked = total.Sum<ASMeasurementDetails>(t => t.StepWalked.Value),
                TotalStepsRun = total.Sum<ASMeasurementDetails>(t => t.StepRun.Value),
                TotalIntensiveDuration = total.Sum<ASMeasurementDetails>(t => t.IntensiveDuration.Value),
                TotalNormalDuration = total.Sum<ASMeasurementDetails>(t => t.NormalDuration.Value)
            }).FirstOrDefault();
            if (result != null)
            {
                // TotalSteps and TotalDuration each add the walk and run parts, and the smile
                // level is graded on the combined steps.
                int TotalSteps = result.TotalStepsRun.Value + result.TotalStepsWalked.Value;
                int TotalDuration = result.TotalNormalDuration.Value + result.TotalIntensiveDuration.Value;
                item.SmileLevel = Convert.ToInt32(GeneralMethods.GetSmileRewadBasedOnTotalStepsWalked(TotalSteps));
                item.TotalSteps = TotalSteps;
                item.TotalStepsRun = result.TotalStepsRun;
                item.TotalStepsWalked = result.TotalStepsWalked;
                item.TotalDuration = TotalDuration;
                item.TotalIntensiveDuration = result.TotalIntensiveDuration;
                item.TotalNormalDuration = result.TotalNormalDuration;
                // ASMeasurementId and PatientID come from the first row of the whole input list,
                // not from the date-filtered rows, so every row in the list is taken to share one
                // parent measurement and patient.
                item.ASMeasurementId = asMeasurementDetails.FirstOrDefault().ASMeasurementId;
                item.PatientID = asMeasurementDetails.FirstOrDefault().PatientID;
                // Walk distance uses the walking stride and run distance uses the running stride.
                // Each is rounded to 0.1 km before being added together and converted to miles.
                item.TotalNormalDistanceKm = GeneralMethods.GetDistanceBasedOnStepsWalked(result.TotalStepsWalked.Value, GeneralDeclaration.ASSettingForCurrentUser.StrideWalkCM.Value);
                item.TotalIntensiveDistanceKm = GeneralMethods.GetDistanceBasedOnStepsWalked(result.TotalStepsRun.Value, GeneralDeclaration.ASSettingForCurrentUser.StrideRunCM.Value);
                item.TotalDistanceKm = item.TotalNormalDistanceKm + item.TotalIntensiveDistanceKm;
                item.TotalNormalDistanceMile = ConvertKmToMiles(Convert.ToDecimal(item.TotalNormalDistanceKm));
                item.TotalIntensiveDistanceMile = ConvertKmToMiles(Convert.ToDecimal(item.TotalIntensiveDistanceKm));
                item.TotalDistanceMile = ConvertKmToMiles(Convert.ToDecimal(item.TotalDistanceKm));
                item.StrideWalkCm = GeneralDeclaration.ASSettingForCurrentUser.StrideWalkCM.Value;
                item.StrideRunCm = GeneralDeclaration.ASSettingForCurrentUser.StrideRunCM.Value;
                // Gender maps to Male only when the stored int equals the Male enum value;
                // anything else, including null, is treated as Female. Height and weight are read
                // with .Value, so missing values throw here.
                item.BMR = GeneralMethods.CalculateBMROnMetricMeasurement(GeneralDeclaration.currentPatientDetails.Gender == (int)Enums.Gender.Male ? Enums.Gender.Male : Enums.Gender.Female, GeneralMethods.GetCurrentUserAge(), GeneralDeclaration.currentPatientDetails.HeightCm.Value, Convert.ToDouble(GeneralDeclaration.ASSettingForCurrentUser.WeightKg.Value));
                item.GoalUnit = GeneralDeclaration.ASSettingForCurrentUser.GoalUnit.Value;
                item.CalorieGoal = GeneralDeclaration.ASSettingForCurrentUser.CalorieGoal.Value;
                item.MeasurementDate = measuremetDate;
                // DailyKKcal comes from CalculateCaloriesFromStep, which adds the day's step
                // energy to the unrounded BMR and divides by 1000. With 10,000 steps at 70 kg, for
                // example, it is about 2.09.
                item.DailyKKcal = Convert.ToDecimal(GeneralMethods.CalculateCaloriesFromStep(GeneralDeclaration.currentPatientDetails.Gender.Value, TotalSteps, GeneralDeclaration.ASSettingForCurrentUser.WeightKg.Value, GeneralDeclaration.currentPatientDetails.HeightCm.Value));

                item.FatBurntGram = 0;
                item.FatBurntOunce = 0;
            }

            return item;
        }

        /// <summary>
        /// Returns the dates on which medication was recorded for the given user record identifier
        /// without being tied to a measurement. Each stored row's JSON is deserialized. A date is
        /// kept only when it has a value, is not the default DateTime and the entry is not
        /// associated with a measurement. Non-Advanced users get an empty list.
        /// </summary>
        public static List<DateTime> GetAllMediactionMeasurementDatesByPatientId(string measuremntIdentifier)
        {
            List<DateTime> medicationTakenDates = new List<DateTime>();
            // UserLevel is read here without the null defaulting that GetCommentWithMedication
            // applies, so a null UserLevel throws unless an earlier call has set it.
            if (GeneralDeclaration.currentPatientDetails.UserLevel.Equals(Enums.UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                List<string> jsonStrings = new List<string>();
                List<UserMedicationJsonData> userMedData = new List<UserMedicationJsonData>();
                jsonStrings = GeneralDeclaration.measurementUserMedicationForAllUser.Where(t => t.UserRecordIdentifier == measuremntIdentifier).Select(t => t.JsonData).ToList();
                foreach (var item in jsonStrings)
                {
                    UserMedicationJsonData dataObj = JsonConvert.DeserializeObject<UserMedicationJsonData>(item);
                    if (dataObj.MedicationTakenDate.HasValue && !dataObj.isAssociatedWithMeasurement && dataObj.MedicationTakenDate != default(DateTime))
                    {
                        medicationTakenDates.Add(dataObj.MedicationTakenDate.Value);
                    }
                }
            }
            return medicationTakenDates;
        }

        /// <summary>
        /// Returns the medication entries for a user record identifier whose taken date lies in a
        /// range, each enriched with name, strength and unit from the all-user medication list. The
        /// endDate argument is the lower bound and startDate the upper bound, both inclusive.
        /// Entries tied to a measurement or with no taken date are left out, and non-Advanced users
        /// get an empty list.
        /// </summary>
        public static List<UserMedicationJsonData> SelectMedicationMeasurementsByPatientIdWithDateRange(string measuremntIdentifier, DateTime endDate, DateTime startDate)
        {
            List<UserMedicationJsonData> userMedData = new List<UserMedicationJsonData>();
            if (GeneralDeclaration.currentPatientDetails.UserLevel.Equals(Enums.UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                List<string> jsonStrings = new List<string>();
                List<UserMedicationJsonData> jsonObjects = new List<UserMedicationJsonData>();
                jsonStrings = GeneralDeclaration.measurementUserMedicationForAllUser.Where(t => t.UserRecordIdentifier == measuremntIdentifier).Select(t => t.JsonData).ToList();

                foreach (var item in jsonStrings)
                {
                    UserMedicationJsonData dataObj = JsonConvert.DeserializeObject<UserMedicationJsonData>(item);
                    // Each field is looked up separately by matching the medication's Source to
                    // the entry's MedicationRecordIdentifier. With no match, each field comes back
                    // as its type's default, null for a string. The lookups run before the date
                    // filter, so they also run for entries that are then dropped.
                    dataObj.MedicationName = GeneralDeclaration.medicationsForAllUsers.Where(t => t.Source == dataObj.MedicationRecordIdentifier).Select(t => t.MedicationName).FirstOrDefault();
                    dataObj.Strength = GeneralDeclaration.medicationsForAllUsers.Where(t => t.Source == dataObj.MedicationRecordIdentifier).Select(t => t.Strength).FirstOrDefault();
                    dataObj.StrengthUnit = GeneralDeclaration.medicationsForAllUsers.Where(t => t.Source == dataObj.MedicationRecordIdentifier).Select(t => t.StrengthUnit).FirstOrDefault();
                    // If endDate is later than startDate, no entry can satisfy both comparisons,
                    // and the list is empty.
                    if (dataObj.MedicationTakenDate.HasValue && !dataObj.isAssociatedWithMeasurement && (endDate <= dataObj.MedicationTakenDate && dataObj.MedicationTakenDate <= startDate))
                        userMedData.Add(dataObj);
                }
            }
            return userMedData;
        }

        /// <summary>
        /// Returns the current patient's medication rows linked to one measurement record
        /// identifier, matching on both the patient's Source and the measurement identifier. Each
        /// row's JSON is parsed into UserJsonData, and the medication name is filled in from the
        /// all-user medication list, or null if none matches.
        /// </summary>
        public static List<UserMedication> GetAssociatedUserMedication(string measuremntIdentifier)
        {
            List<UserMedication> userMedication = new List<UserMedication>();
            // Defaults a null UserLevel to Advanced on the shared patient, the same side effect as
            // in GetCommentWithMedication, although this method does not filter on the level.
            GeneralDeclaration.currentPatientDetails.UserLevel = GeneralDeclaration.currentPatientDetails.UserLevel == null ? Enums.UserLevel.Advanced.ToString() : GeneralDeclaration.currentPatientDetails.UserLevel;
            userMedication = GeneralDeclaration.measurementUserMedicationForAllUser.Where(t => t.UserRecordIdentifier == GeneralDeclaration.currentPatientDetails.Source && t.MeasurementRecordIdentifier == measuremntIdentifier).ToList();
            foreach (var item in userMedication)
            {
                item.UserJsonData = JsonConvert.DeserializeObject<UserMedicationJsonData>(item.JsonData);
                item.UserJsonData.MedicationName = GeneralDeclaration.medicationsForAllUsers.Where(t => t.Source == item.UserJsonData.MedicationRecordIdentifier).Select(t => t.MedicationName).FirstOrDefault();
            }
            return userMedication;
        }
        /// <summary>
        /// Finds the current patient's measurement-medication links for one measurement id. The
        /// table prefix found in the source string decides which id column to match. Each link's
        /// medication name is then filled in by MedicationId. Like the methods above, it first
        /// defaults a null UserLevel to Advanced.
        /// </summary>
        public static List<MeasurementMedicationRef> GetAssociatedMeasurementMedication(int measuremntId, string source)
        {
            List<MeasurementMedicationRef> measurementMedicationRefs = new List<MeasurementMedicationRef>();
            GeneralDeclaration.currentPatientDetails.UserLevel = GeneralDeclaration.currentPatientDetails.UserLevel == null ? Enums.UserLevel.Advanced.ToString() : GeneralDeclaration.currentPatientDetails.UserLevel;
            // Prefixes are tested with Contains in the order MEA, SCM, GLM, ASD, POM, PUM, SLM,
            // TEM, and the first hit decides the column. A source containing two prefixes
            // therefore uses the earlier one, and a source containing none returns an empty list.
            // A null source throws.
            if (source.Contains(Enums.TablePrefix.MEA.ToString()))
                measurementMedicationRefs = GeneralDeclaration.measurementMedicationRefForAllUsers.Where(t => t.PatientId == GeneralDeclaration.currentPatientDetails.PatientID && t.BPMeasurementId == measuremntId).ToList();
            else if (source.Contains(Enums.TablePrefix.SCM.ToString()))
                measurementMedicationRefs = GeneralDeclaration.measurementMedicationRefForAllUsers.Where(t => t.PatientId == GeneralDeclaration.currentPatientDetails.PatientID && t.ScaleMeasurementId == measuremntId).ToList();
            else if (source.Contains(Enums.TablePrefix.GLM.ToString()))
                measurementMedicationRefs = GeneralDeclaration.measurementMedicationRefForAllUsers.Where(t => t.PatientId == GeneralDeclaration.currentPatientDetails.PatientID && t.GlucoseMeasurementId == measuremntId).ToList();
            else if (source.Contains(Enums.TablePrefix.ASD.ToString()))
                measurementMedicationRefs = GeneralDeclaration.measurementMedicationRefForAllUsers.Where(t => t.PatientId == GeneralDeclaration.currentPatientDetails.PatientID && t.ASMeasurementDetailId == measuremntId).ToList();
            else if (source.Contains(Enums.TablePrefix.POM.ToString()))
                measurementMedicationRefs = GeneralDeclaration.measurementMedicationRefForAllUsers.Where(t => t.PatientId == GeneralDeclaration.currentPatientDetails.PatientID && t.POMeasurementID == measuremntId).ToList();
            else if (source.Contains(Enums.TablePrefix.PUM.ToString()))
                measurementMedicationRefs = GeneralDeclaration.measurementMedicationRefForAllUsers.Where(t => t.PatientId == GeneralDeclaration.currentPatientDetails.PatientID && t.PulseMeasurementID == measuremntId).ToList();
            else if (source.Contains(Enums.TablePrefix.SLM.ToString()))
                measurementMedicationRefs = GeneralDeclaration.measurementMedicationRefForAllUsers.Where(t => t.PatientId == GeneralDeclaration.currentPatientDetails.PatientID && t.SleepMasterId == measuremntId).ToList();
            else if (source.Contains(Enums.TablePrefix.TEM.ToString()))
                measurementMedicationRefs = GeneralDeclaration.measurementMedicationRefForAllUsers.Where(t => t.PatientId == GeneralDeclaration.currentPatientDetails.PatientID && t.TemperatureMeasurementID == measuremntId).ToList();

            foreach (var item in measurementMedicationRefs)
            {
                item.MedicationName = GeneralDeclaration.medicationsForAllUsers.Where(t => t.MedicationId == item.MedicationId).Select(t => t.MedicationName).FirstOrDefault();
            }
            return measurementMedicationRefs;
        }
        /// <summary>
        /// Multiplies by 0.621371192 miles per kilometre, and zero stays zero. Example: 10 km gives
        /// 6.21371192 miles. The double constant goes through Convert.ToDecimal, which keeps at
        /// most 15 significant digits.
        /// </summary>
        public static decimal ConvertKmToMiles(decimal Km)
        {
            decimal Miles = 0;
            if (Km != 0)
            {
                Miles = Km * Convert.ToDecimal(0.621371192);
            }
            return Miles;
        }
        /// <summary>
        /// Inverse of ConvertKmToMiles, using 1.609344 km per mile. Example: 5 miles gives 8.04672
        /// km. A round trip through both methods comes close to the original value but not exactly,
        /// since the two factors are not exact reciprocals.
        /// </summary>
        public static decimal ConvertMilesToKm(decimal Miles)
        {
            decimal Km = 0;
            if (Miles != 0)
            {
                Km = Miles * Convert.ToDecimal(1.60934400);
            }
            return Km;
        }
        /// <summary>
        /// Starting identity counters for a new user, one per table name: Patient starts at 1 and
        /// every other table at 0. The table names are the MedicationTableList enum member names,
        /// so renaming a member changes the stored key.
        /// </summary>
        public static List<LastUsedIdentity> GenerateLastUsedIdentityForAllTables(int patientId)
        {

            List<LastUsedIdentity> list = new List<LastUsedIdentity>{
                new LastUsedIdentity(){ Counter = 1,TableName=Enums.MedicationTableList.Patient.ToString(),UserId= Convert.ToInt32(patientId)},
                new LastUsedIdentity(){ Counter = 0,TableName=Enums.MedicationTableList.ASMeasurementDetails.ToString(),UserId= Convert.ToInt32(patientId)},
                new LastUsedIdentity(){ Counter = 0,TableName=Enums.MedicationTableList.ASMeasurements.ToString(),UserId= Convert.ToInt32(patientId)},
                new LastUsedIdentity(){ Counter = 0,TableName=Enums.MedicationTableList.Measurements.ToString(),UserId= Convert.ToInt32(patientId)},
                new LastUsedIdentity(){ Counter = 0,TableName=Enums.MedicationTableList.GlucoseMeasurement.ToString(),UserId= Convert.ToInt32(patientId)},
                new LastUsedIdentity(){ Counter = 0,TableName=Enums.MedicationTableList.MeasurementMedicationRef.ToString(),UserId= Convert.ToInt32(patientId)},
                new LastUsedIdentity(){ Counter = 0,TableName=Enums.MedicationTableList.Medication.ToString(),UserId= Convert.ToInt32(patientId)},
                new LastUsedIdentity(){ Counter = 0,TableName=Enums.MedicationTableList.ScaleMeasurement.ToString(),UserId= Convert.ToInt32(patientId)},
                new LastUsedIdentity(){ Counter = 0,TableName=Enums.MedicationTableList.UserDevices.ToString(),UserId= Convert.ToInt32(patientId)},
                new LastUsedIdentity(){ Counter = 0,TableName=Enums.MedicationTableList.UserTargetWeight.ToString(),UserId= Convert.ToInt32(patientId)},
                new LastUsedIdentity(){ Counter = 0,TableName=Enums.MedicationTableList.UserWHRManagement.ToString(),UserId= Convert.ToInt32(patientId)},
                new LastUsedIdentity(){ Counter = 0,TableName=Enums.MedicationTableList.SynchronizationHistory.ToString(),UserId= Convert.ToInt32(patientId)},
                new LastUsedIdentity(){ Counter = 0,TableName=Enums.MedicationTableList.SynchronizationHistoryDetail.ToString(),UserId= Convert.ToInt32(patientId)},
                new LastUsedIdentity(){ Counter = 0,TableName=Enums.MedicationTableList.SleepMaster.ToString(),UserId= Convert.ToInt32(patientId)},
                new LastUsedIdentity(){ Counter = 0,TableName=Enums.MedicationTableList.SleepDetails.ToString(),UserId= Convert.ToInt32(patientId)},
                new LastUsedIdentity(){ Counter = 0,TableName=Enums.MedicationTableList.POMeasurements.ToString(),UserId= Convert.ToInt32(patientId)},
                new LastUsedIdentity(){ Counter = 0,TableName=Enums.MedicationTableList.PulseMeasurements.ToString(),UserId= Convert.ToInt32(patientId)},
                new LastUsedIdentity(){ Counter = 0,TableName=Enums.MedicationTableList.UserMedication.ToString(),UserId= Convert.ToInt32(patientId)},
                new LastUsedIdentity(){ Counter = 0,TableName=Enums.MedicationTableList.MedicationTaken.ToString(),UserId= Convert.ToInt32(patientId)},
                new LastUsedIdentity(){ Counter = 0,TableName=Enums.MedicationTableList.UserSyncSettings.ToString(), UserId= Convert.ToInt32(patientId)},
                new LastUsedIdentity(){ Counter = 0,TableName=Enums.MedicationTableList.TemperatureMeasurements.ToString(), UserId= Convert.ToInt32(patientId)},
                new LastUsedIdentity(){ Counter = 0,TableName=Enums.MedicationTableList.TemperatureSettings.ToString(), UserId= Convert.ToInt32(patientId)},
                new LastUsedIdentity(){ Counter = 0,TableName=Enums.MedicationTableList.UserProfilePicture.ToString(), UserId= Convert.ToInt32(patientId)}
            };
            return list;
        }
        /// <summary>
        /// Builds one empty sync-history row per table for a new user, keyed by table name and user
        /// id. Compared with GenerateLastUsedIdentityForAllTables, it adds MedicationMaster,
        /// DeviceClassDurationSettings, ASSettings, GlucoseSettings, LookUpDetails and Settings. It
        /// leaves out SynchronizationHistory, SynchronizationHistoryDetail and UserSyncSettings.
        /// </summary>
        public static List<SyncRecordHistory> GenerateSyncRecordHistory(int patientId)
        {
            List<SyncRecordHistory> list = new List<SyncRecordHistory>{
                new SyncRecordHistory(){ TableName=Enums.MedicationTableList.ASMeasurementDetails.ToString(),UserId= patientId},
                new SyncRecordHistory(){ TableName=Enums.MedicationTableList.ASMeasurements.ToString(),UserId= patientId},
                new SyncRecordHistory(){ TableName=Enums.MedicationTableList.Measurements.ToString(),UserId= patientId},
                new SyncRecordHistory(){ TableName=Enums.MedicationTableList.GlucoseMeasurement.ToString(),UserId= patientId},
                new SyncRecordHistory(){ TableName=Enums.MedicationTableList.MeasurementMedicationRef.ToString(),UserId= patientId},
                new SyncRecordHistory(){ TableName=Enums.MedicationTableList.Medication.ToString(),UserId= patientId},
                new SyncRecordHistory(){ TableName=Enums.MedicationTableList.ScaleMeasurement.ToString(),UserId= patientId},
                new SyncRecordHistory(){ TableName=Enums.MedicationTableList.Patient.ToString(),UserId= patientId},
                new SyncRecordHistory(){ TableName=Enums.MedicationTableList.UserDevices.ToString(),UserId= patientId},
                new SyncRecordHistory(){ TableName=Enums.MedicationTableList.UserTargetWeight.ToString(),UserId= patientId},
                new SyncRecordHistory(){ TableName=Enums.MedicationTableList.UserWHRManagement.ToString(),UserId= patientId},
                new SyncRecordHistory(){ TableName=Enums.MedicationTableList.MedicationMaster.ToString(),UserId= patientId},
                new SyncRecordHistory(){ TableName=Enums.MedicationTableList.DeviceClassDurationSettings.ToString(),UserId= patientId},
                new SyncRecordHistory(){ TableName=Enums.MedicationTableList.ASSettings.ToString(),UserId= patientId},
                new SyncRecordHistory(){ TableName=Enums.MedicationTableList.GlucoseSettings.ToString(),UserId= patientId},
                new SyncRecordHistory(){ TableName=Enums.MedicationTableList.LookUpDetails.ToString(),UserId= patientId},
                new SyncRecordHistory(){ TableName=Enums.MedicationTableList.Settings.ToString(),UserId= patientId},
                new SyncRecordHistory(){ TableName=Enums.MedicationTableList.SleepMaster.ToString(),UserId= patientId},
                new SyncRecordHistory(){ TableName=Enums.MedicationTableList.SleepDetails.ToString(),UserId= patientId},
                new SyncRecordHistory(){ TableName=Enums.MedicationTableList.POMeasurements.ToString(),UserId= patientId},
                new SyncRecordHistory(){ TableName=Enums.MedicationTableList.PulseMeasurements.ToString(),UserId= patientId},
                new SyncRecordHistory(){ TableName=Enums.MedicationTableList.UserMedication.ToString(),UserId= patientId},
                new SyncRecordHistory(){ TableName=Enums.MedicationTableList.MedicationTaken.ToString(),UserId= patientId},
                new SyncRecordHistory(){ TableName=Enums.MedicationTableList.TemperatureMeasurements.ToString(),UserId= patientId},
                new SyncRecordHistory(){ TableName=Enums.MedicationTableList.TemperatureSettings.ToString(),UserId= patientId},
                new SyncRecordHistory(){ TableName=Enums.MedicationTableList.UserProfilePicture.ToString(),UserId= patientId}
            };
            return list;
        }

        /// <summary>
        /// Creates one in-process detail row for each table that the last download reported records
        /// for. Each row carries syncHistoryId, the record count and a generated source. counter is
        /// passed by value, so the increments here are not seen by the caller, which has to work
        /// out the next free number itself.
        /// </summary>
        public static List<SynchronizationHistoryDetails> GenerateSynchronizationHistoryDetailsForAllTables(int syncHistoryId, int counter)
        {
            DateTime currentDateTime = DateTime.Now;
            // A row is added only for tables whose last count is above 0, and all rows share the
            // same start time. GenerateSource adds 1, so the first row gets counter + 1. From
            // POMeasurements to MedicationTaken, the calls pass counter without ++, so those rows
            // share one number under their own prefixes. The other rows increment it.
            int uploadStatus = Utility.ExtensionMethods.ConvertToInt(Enums.SynchronizationStatus.InProcess);
            List<SynchronizationHistoryDetails> synchronizationHistoryDetail = new List<SynchronizationHistoryDetails>();
            // Example with counter 10, where only ASMeasurementDetails, ASSettings and
            // MeasurementMedicationRef report records: their sources end SHD000011, SHD000012 and
            // SHD000013, and counter is 13 afterwards. Rows whose count is 0 take no number.
            if (Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.ASMeasurementDetailsLastCount) > 0)
                synchronizationHistoryDetail.Add(new SynchronizationHistoryDetails() { SynchronizationHistoryID = syncHistoryId, TableName = Enums.MedicationTableList.ASMeasurementDetails.ToString(), UploadStartTime = currentDateTime, UploadedRecords = Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.ASMeasurementDetailsLastCount), UploadStatus = uploadStatus, Source = GeneralMethods.GenerateSource(Enums.SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, Enums.TablePrefix.SHD.ToString(), counter++) });

            if (Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.ASMeasurementsLastCount) > 0)
                synchronizationHistoryDetail.Add(new SynchronizationHistoryDetails() { SynchronizationHistoryID = syncHistoryId, TableName = Enums.MedicationTableList.ASMeasurements.ToString(), UploadStartTime = currentDateTime, UploadedRecords = Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.ASMeasurementsLastCount), UploadStatus = uploadStatus, Source = GeneralMethods.GenerateSource(Enums.SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, Enums.TablePrefix.SHD.ToString(), counter++) });

            if (Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.ASSettingsLastCount) > 0)
                synchronizationHistoryDetail.Add(new SynchronizationHistoryDetails() { SynchronizationHistoryID = syncHistoryId, TableName = Enums.MedicationTableList.ASSettings.ToString(), UploadStartTime = currentDateTime, UploadedRecords = Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.ASSettingsLastCount), UploadStatus = uploadStatus, Source = GeneralMethods.GenerateSource(Enums.SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, Enums.TablePrefix.SHD.ToString(), counter++) });

            if (Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.DeviceClassDurationSettingsLastCount) > 0)
                synchronizationHistoryDetail.Add(new SynchronizationHistoryDetails() { SynchronizationHistoryID = syncHistoryId, TableName = Enums.MedicationTableList.DeviceClassDurationSettings.ToString(), UploadStartTime = currentDateTime, UploadedRecords = Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.DeviceClassDurationSettingsLastCount), UploadStatus = uploadStatus, Source = GeneralMethods.GenerateSource(Enums.SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, Enums.TablePrefix.SHD.ToString(), counter++) });

            if (Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.GlucoseMeasurementLastCount) > 0)
                synchronizationHistoryDetail.Add(new SynchronizationHistoryDetails() { SynchronizationHistoryID = syncHistoryId, TableName = Enums.MedicationTableList.GlucoseMeasurement.ToString(), UploadStartTime = currentDateTime, UploadedRecords = Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.GlucoseMeasurementLastCount), UploadStatus = uploadStatus, Source = GeneralMethods.GenerateSource(Enums.SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, Enums.TablePrefix.SHD.ToString(), counter++) });

            if (Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.GlucoseSettingsLastCount) > 0)
                synchronizationHistoryDetail.Add(new SynchronizationHistoryDetails() { SynchronizationHistoryID = syncHistoryId, TableName = Enums.MedicationTableList.GlucoseSettings.ToString(), UploadStartTime = currentDateTime, UploadedRecords = Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.GlucoseSettingsLastCount), UploadStatus = uploadStatus, Source = GeneralMethods.GenerateSource(Enums.SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, Enums.TablePrefix.SHD.ToString(), counter++) });

            if (Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.MeasurementMedicationRefLastCount) > 0)
                synchronizationHistoryDetail.Add(new SynchronizationHistoryDetails() { SynchronizationHistoryID = syncHistoryId, TableName = Enums.MedicationTableList.MeasurementMedicationRef.ToString(), UploadStartTime = currentDateTime, UploadedRecords = Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.MeasurementMedicationRefLastCount), UploadStatus = uploadStatus, Source = GeneralMethods.GenerateSource(Enums.SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, Enums.TablePrefix.SHD.ToString(), counter++) });

            if (Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.MeasurementsLastCount) > 0)
                synchronizationHistoryDetail.Add(new SynchronizationHistoryDetails() { SynchronizationHistoryID = syncHistoryId, TableName = Enums.MedicationTableList.Measurements.ToString(), UploadStartTime = currentDateTime, UploadedRecords = Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.MeasurementsLastCount), UploadStatus = uploadStatus, Source = GeneralMethods.GenerateSource(Enums.SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, Enums.TablePrefix.SHD.ToString(), counter++) });

            if (Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.MedicationLastCount) > 0)
                synchronizationHistoryDetail.Add(new SynchronizationHistoryDetails() { SynchronizationHistoryID = syncHistoryId, TableName = Enums.MedicationTableList.Medication.ToString(), UploadStartTime = currentDateTime, UploadedRecords = Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.MedicationLastCount), UploadStatus = uploadStatus, Source = GeneralMethods.GenerateSource(Enums.SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, Enums.TablePrefix.SHD.ToString(), counter++) });

            if (Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.ScaleMeasurementLastCount) > 0)
                synchronizationHistoryDetail.Add(new SynchronizationHistoryDetails() { SynchronizationHistoryID = syncHistoryId, TableName = Enums.MedicationTableList.ScaleMeasurement.ToString(), UploadStartTime = currentDateTime, UploadedRecords = Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.ScaleMeasurementLastCount), UploadStatus = uploadStatus, Source = GeneralMethods.GenerateSource(Enums.SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, Enums.TablePrefix.SHD.ToString(), counter++) });


            if (Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.UserDevicesLastCount) > 0)
                synchronizationHistoryDetail.Add(new SynchronizationHistoryDetails() { SynchronizationHistoryID = syncHistoryId, TableName = Enums.MedicationTableList.UserDevices.ToString(), UploadStartTime = currentDateTime, UploadedRecords = Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.UserDevicesLastCount), UploadStatus = uploadStatus, Source = GeneralMethods.GenerateSource(Enums.SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, Enums.TablePrefix.SHD.ToString(), counter++) });

            if (Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.UserTargetWeightLastCount) > 0)
                synchronizationHistoryDetail.Add(new SynchronizationHistoryDetails() { SynchronizationHistoryID = syncHistoryId, TableName = Enums.MedicationTableList.UserTargetWeight.ToString(), UploadStartTime = currentDateTime, UploadedRecords = Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.UserTargetWeightLastCount), UploadStatus = uploadStatus, Source = GeneralMethods.GenerateSource(Enums.SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, Enums.TablePrefix.SHD.ToString(), counter++) });

            if (Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.UserLastCount) > 0)
                synchronizationHistoryDetail.Add(new SynchronizationHistoryDetails() { SynchronizationHistoryID = syncHistoryId, TableName = Enums.MedicationTableList.Patient.ToString(), UploadStartTime = currentDateTime, UploadedRecords = Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.UserLastCount), UploadStatus = uploadStatus, Source = GeneralMethods.GenerateSource(Enums.SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, Enums.TablePrefix.SHD.ToString(), counter++) });

            if (Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.UserWHRManagementLastCount) > 0)
                synchronizationHistoryDetail.Add(new SynchronizationHistoryDetails() { SynchronizationHistoryID = syncHistoryId, TableName = Enums.MedicationTableList.UserWHRManagement.ToString(), UploadStartTime = currentDateTime, UploadedRecords = Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.UserWHRManagementLastCount), UploadStatus = uploadStatus, Source = GeneralMethods.GenerateSource(Enums.SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, Enums.TablePrefix.SHD.ToString(), counter++) });

            if (Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.SleepMasterLastCount) > 0)
                synchronizationHistoryDetail.Add(new SynchronizationHistoryDetails() { SynchronizationHistoryID = syncHistoryId, TableName = Enums.MedicationTableList.SleepMaster.ToString(), UploadStartTime = currentDateTime, UploadedRecords = Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.SleepMasterLastCount), UploadStatus = uploadStatus, Source = GeneralMethods.GenerateSource(Enums.SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, Enums.TablePrefix.SHD.ToString(), counter++) });

            if (Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.SleepDetailsLastCount) > 0)
                synchronizationHistoryDetail.Add(new SynchronizationHistoryDetails() { SynchronizationHistoryID = syncHistoryId, TableName = Enums.MedicationTableList.SleepDetails.ToString(), UploadStartTime = currentDateTime, UploadedRecords = Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.SleepDetailsLastCount), UploadStatus = uploadStatus, Source = GeneralMethods.GenerateSource(Enums.SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, Enums.TablePrefix.SHD.ToString(), counter++) });

            if (Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.POMeasurementLastCount) > 0)
                synchronizationHistoryDetail.Add(new SynchronizationHistoryDetails() { SynchronizationHistoryID = syncHistoryId, TableName = Enums.MedicationTableList.POMeasurements.ToString(), UploadStartTime = currentDateTime, UploadedRecords = Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.POMeasurementLastCount), UploadStatus = uploadStatus, Source = GeneralMethods.GenerateSource(Enums.SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, Enums.TablePrefix.POM.ToString(), counter) });

            if (Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.PulseMeasurementsLastCount) > 0)
                synchronizationHistoryDetail.Add(new SynchronizationHistoryDetails() { SynchronizationHistoryID = syncHistoryId, TableName = Enums.MedicationTableList.PulseMeasurements.ToString(), UploadStartTime = currentDateTime, UploadedRecords = Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.PulseMeasurementsLastCount), UploadStatus = uploadStatus, Source = GeneralMethods.GenerateSource(Enums.SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, Enums.TablePrefix.PUM.ToString(), counter) });

            if (Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.UserMedicationLastCount) > 0)
                synchronizationHistoryDetail.Add(new SynchronizationHistoryDetails() { SynchronizationHistoryID = syncHistoryId, TableName = Enums.MedicationTableList.UserMedication.ToString(), UploadStartTime = currentDateTime, UploadedRecords = Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.UserMedicationLastCount), UploadStatus = uploadStatus, Source = GeneralMethods.GenerateSource(Enums.SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, Enums.TablePrefix.USM.ToString(), counter) });

            if (Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.MedicationTakenLastCount) > 0)
                synchronizationHistoryDetail.Add(new SynchronizationHistoryDetails() { SynchronizationHistoryID = syncHistoryId, TableName = Enums.MedicationTableList.MedicationTaken.ToString(), UploadStartTime = currentDateTime, UploadedRecords = Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.MedicationTakenLastCount), UploadStatus = uploadStatus, Source = GeneralMethods.GenerateSource(Enums.SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, Enums.TablePrefix.MET.ToString(), counter) });

            // TemperatureMeasurements goes back to counter++ with the value the shared group just
            // reused. Example: if counter is 12 when POMeasurements is reached, the POM, PUM, USM
            // and MET rows all end in 000013. This SHD row also ends in 000013, and counter then
            // becomes 13 for the next row.
            if (Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.TemperatureMeasurementLastCount) > 0)
                synchronizationHistoryDetail.Add(new SynchronizationHistoryDetails() { SynchronizationHistoryID = syncHistoryId, TableName = Enums.MedicationTableList.TemperatureMeasurements.ToString(), UploadStartTime = currentDateTime, UploadedRecords = Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.TemperatureMeasurementLastCount), UploadStatus = uploadStatus, Source = GeneralMethods.GenerateSource(Enums.SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, Enums.TablePrefix.SHD.ToString(), counter++) });

            if (Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.TemperatureSettingsLastCount) > 0)
                synchronizationHistoryDetail.Add(new SynchronizationHistoryDetails() { SynchronizationHistoryID = syncHistoryId, TableName = Enums.MedicationTableList.TemperatureSettings.ToString(), UploadStartTime = currentDateTime, UploadedRecords = Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.TemperatureSettingsLastCount), UploadStatus = uploadStatus, Source = GeneralMethods.GenerateSource(Enums.SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, Enums.TablePrefix.SHD.ToString(), counter++) });

            if (Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.UserProfilePicLastCount) > 0)
                synchronizationHistoryDetail.Add(new SynchronizationHistoryDetails() { SynchronizationHistoryID = syncHistoryId, TableName = Enums.MedicationTableList.UserProfilePicture.ToString(), UploadStartTime = currentDateTime, UploadedRecords = Utility.ExtensionMethods.ConvertToInt32(GeneralDeclaration.objUserSyncDownload.UserProfilePicLastCount), UploadStatus = uploadStatus, Source = GeneralMethods.GenerateSource(Enums.SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, Enums.TablePrefix.SHD.ToString(), counter++) });
            return synchronizationHistoryDetail;

        }


        /// <summary>
        /// This method returns true if given object is GL50 EVO 
        /// otherwise false
        /// </summary>
        /// <param name="glucoseData"></param>
        /// <returns></returns>
        public static bool IsGL50EVORecord(List<GlucoseMeasurement> glucoseData)
        {
            // Only the first element is checked, so the whole list is judged by its first record,
            // and an empty list throws ArgumentOutOfRangeException. A record counts as this device
            // type when its SerialNumber is neither null nor empty.
            if (glucoseData[0].SerialNumber == null || glucoseData[0].SerialNumber == string.Empty)
            {
                return false;
            }
            else if (glucoseData[0].SerialNumber != null || glucoseData[0].SerialNumber != string.Empty)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// This method returns true if given object is GL50 EVO 
        /// otherwise false
        /// </summary>
        /// <param name="glucoseData"></param>
        /// <returns></returns>
        public static bool IsGL50EVORecord(GlucoseMeasurement glucoseData)
        {
            // Single-record form of the check above: a null or empty SerialNumber gives false, and
            // any other value gives true, including whitespace. A null glucoseData throws.
            if (glucoseData.SerialNumber == null || glucoseData.SerialNumber == string.Empty)
            {
                return false;
            }
            else if (glucoseData.SerialNumber != null || glucoseData.SerialNumber != string.Empty)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static bool IsAlphaNumericString(string initials)
        {
            // The pattern is anchored only at the start, so it checks just the first character,
            // which must be an uppercase A to Z or a digit; the rest is ignored. Example: "AB-?"
            // matches, while "ab12" and an empty string do not. A null argument makes IsMatch
            // throw ArgumentNullException.
            Regex r = new Regex("^[A-Z0-9]");
            return r.IsMatch(initials);
        }

        /// <summary>
        /// This method returns the TemperatureSetting which will be saved in Sqlite database the first time during patient creation.
        /// </summary>
        /// <returns></returns>
        public static TemperatureSettings CreateDefaultTemperatureSettings()
        {
            // For an existing patient it returns the current user's stored temperature settings
            // with their unit kept, or a new object with the default unit when the user has none.
            // For a new patient it returns a new object with the default unit.
            TemperatureSettings temperatureSettings = new TemperatureSettings();
            
            if (GeneralDeclaration.currentSelectedPatientId > 0)
            {
                temperatureSettings = GeneralDeclaration.TemperatureSettingsForCurrentUser;
                if (temperatureSettings == null)
                {
                    temperatureSettings = new TemperatureSettings();
                    temperatureSettings.TemperatureUnit = GetDefaultTemperatureUnit();
                }
                
            }
            else
            {
                temperatureSettings.TemperatureUnit = GetDefaultTemperatureUnit();
            }
            // Both timestamps are refreshed on every path: CreatedDate in local time, and
            // GlobalTime converted to UTC.
            temperatureSettings.CreatedDate = DateTime.Now;
            temperatureSettings.GlobalTime = (DateTime.Now).ToUniversalTime();
            return temperatureSettings;
        }

        /// <summary>
        /// This method returns the Default Temperature Unit.
        /// If imperial unit 0 is returned else 1 is returned.
        /// </summary>
        /// <returns></returns>
        public static int GetDefaultTemperatureUnit()
        {
            // With settings present, only an exact, case-sensitive match on "Imperial" gives
            // Fahrenheit. Any other MetricFormat, and missing settings, give Celsius.
            if (GeneralDeclaration.settings != null)
            {
                if (GeneralDeclaration.settings.MetricFormat == Enums.Unit.Imperial.ToString())
                {
                    return (int)Enums.Temperature.Fahrenheit;
                }
                else
                {
                    return (int)Enums.Temperature.Celsius;
                }
            }
            else
            {
                return (int)Enums.Temperature.Celsius;
            }
        }

        /// <summary>
        /// This method returns the UserProfilePicture which will be saved in Sqlite database the first time during patient creation.
        /// </summary>
        /// <returns></returns>
        public static UserProfilePicture CreateDefaultUserProfilePicture()
        {
            // Mirrors CreateDefaultTemperatureSettings for the profile picture. An existing
            // patient gets the current user's stored picture, or a new object when there is none.
            // A new patient gets a new object whose image is GetDefaultUserProfilePicture's
            // result. Both timestamps are set to local DateTime.Now on every path, unlike the UTC
            // GlobalTime used for temperature settings.
            UserProfilePicture userProfilePicture = new UserProfilePicture();
            if (GeneralDeclaration.currentSelectedPatientId > 0)
            {
                userProfilePicture = GeneralDeclaration.UserProfilePictureForCurrentUser;

                if (userProfilePicture == null)
                {
                    userProfilePicture = new UserProfilePicture();
                    // UserProfilePictureForCurrentUser is null on this path, so
                    // GetDefaultUserProfilePicture also returns null, and the new object has no
                    // image data.
                    userProfilePicture.ImageData = GetDefaultUserProfilePicture();
                    userProfilePicture.CreatedDate = DateTime.Now;
                    userProfilePicture.GlobalTime = DateTime.Now;

                }
            }
            else
            {
                // For a new patient the image is taken from whatever
                // UserProfilePictureForCurrentUser holds at this point, which is null when no
                // current-user picture is loaded.
                userProfilePicture.ImageData = GetDefaultUserProfilePicture();

            }
            userProfilePicture.CreatedDate = DateTime.Now;
            userProfilePicture.GlobalTime = DateTime.Now;
            return userProfilePicture;
        }

        /// <summary>
        /// This method returns the Default ProfilePicture.
        /// </summary>
        /// <returns></returns>
        public static byte[] GetDefaultUserProfilePicture()
        {
            // Returns the current user's stored image bytes when they exist and are non-empty, and
            // null otherwise, so an empty array is never returned.
            if (GeneralDeclaration.UserProfilePictureForCurrentUser != null)
            {
                if (GeneralDeclaration.UserProfilePictureForCurrentUser.ImageData != null && GeneralDeclaration.UserProfilePictureForCurrentUser.ImageData.Length > 0)
                {
                    return GeneralDeclaration.UserProfilePictureForCurrentUser.ImageData;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }
        #region ExportFile Methods
        /// <summary>
        /// Default base name for exported files. It is public and static, so a value set by one
        /// caller is the one every later reader sees.
        /// </summary>
        public static string strExportFileName = "Report";
        #endregion
    }
}
