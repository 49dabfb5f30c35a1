using System;
using System.IO;

namespace DataMigration
{
    public class DataMigrationDefaultValues
    {
        /// <summary>
        /// This class holds the values for default settings in database, the TimeSpan variables are storing the time ranges,
        /// the decimal variables are storing the target ranges in mg/dL and mmol/L.
        /// </summary>
        public static int stressLevelValue = 5;
        public static string Userlevel = "Basic";
        public static string DefaultUnit = "mg_dL";
        public static string password = "YOUR_PASSWORD";
        public static string SecurityKey = "YOUR_SECURITY_KEY";
        public static TimeSpan breakfastStartTime = new TimeSpan(4, 00, 00);
        public static TimeSpan breakfastEndTime = new TimeSpan(9, 59, 00);
        public static TimeSpan lunchStartTime = new TimeSpan(10, 00, 00);
        public static TimeSpan lunchEndTime = new TimeSpan(15, 59, 00);
        public static TimeSpan dinnerStartTime = new TimeSpan(16, 00, 00);
        public static TimeSpan dinnerEndTime = new TimeSpan(21, 59, 00);
        public static TimeSpan bedStartTime = new TimeSpan(22, 00, 00);
        public static TimeSpan bedEndTime = new TimeSpan(3, 59, 00);
        public static decimal mgdlStartTarget = 110;
        public static decimal mgdlEndTarget = 160;
        public static decimal mmolStartTarget = 6.0M;
        public static decimal mmolEndTarget = 8.8M;
        public static TimeSpan morningStartTime = new TimeSpan(5, 00, 00);
        public static TimeSpan morningEndTime = new TimeSpan(9, 00, 00);
        public static TimeSpan dayTimeStartTime = new TimeSpan(9, 01, 00);
        public static TimeSpan dayTimeEndTime = new TimeSpan(17, 59, 00);
        public static TimeSpan eveningStartTime = new TimeSpan(18, 00, 00);
        public static TimeSpan eveningEndTime = new TimeSpan(20, 00, 00);
        public static TimeSpan nightStartTime = new TimeSpan(20, 01, 00);
        public static TimeSpan nightEndTime = new TimeSpan(04, 59, 00);
        public static string BreakfastDuration = "Breakfast";
        public static string LunchDuration = "Lunch";
        public static string DinnerDuration = "Dinner";
        public static string BedTimeDuration = "Bedtime";
        public static string MorningDuration = "Morning";
        public static string DayTimeDuration = "Daytime";
        public static string EveningDuration = "Evening";
        public static string NightDuration = "Night";

        /// <summary>
        /// Activity sensor defaults, the same as the application uses for a new user: 70 kg
        /// (154.32 lb) gives (70 * 693 - 4500) / 1000000 = 0.04401 kcal per step, and 440 kcal for
        /// 10000 steps.
        /// </summary>
        public static int TargetSteps = 10000;
        public static int WalkStride = 55;
        public static int RunStride = 75;
        public static int GoalUnit = (int)Enums1.GoalUnit.Steps;
        public static int GoalSleep = 480;
        public static int AlarmStatus = 0;
        public static int AlarmHour = 8;
        public static int AlarmMinute = 0;
        public static string UDID = "";
        public static int Over100PctGoal = 1;
        public static decimal WeightKg = 70;
        public static decimal WeightPound = 154.32M;
        public static decimal CalorieBurnedPerStep = 0.04401M;
        public static int CalorieGoal = 440;

        /// <summary>
        /// Appends the error to the log file fileName in the folder logPath.
        /// </summary>
        public static void ApplicationErrorLog(string logPath, string fileName, Exception ex)
        {
            try
            {
                File.AppendAllText(logPath + fileName, DateTime.Now + " " + ex + Environment.NewLine);
            }
            catch (Exception)
            {
            }
        }
    }
}
