/*
 * Static defaults for settings: meal and day-period time windows, a blood glucose target range in
 * both units, and the label for each window.
 */
using System;
using System.Data.OleDb;
using MilaBex.Core.Entity;
using MilaBex.Core;

namespace MilaBex.Data
{
    /// <summary>
    /// Every member is a public static field that any code can reassign, so a change is seen by
    /// every later reader in the process.
    /// </summary>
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
        public static TimeSpan breakfastStartTime = new TimeSpan(4, 00, 00);
        /// <summary>
        /// Each window ends at minute 59 and the next begins on the hour, so at minute resolution
        /// breakfast 04:00–09:59 and lunch 10:00–15:59 leave no gap.
        /// </summary>
        public static TimeSpan breakfastEndTime = new TimeSpan(9, 59, 00);
        public static TimeSpan lunchStartTime = new TimeSpan(10, 00, 00);
        public static TimeSpan lunchEndTime = new TimeSpan(15, 59, 00);
        public static TimeSpan dinnerStartTime = new TimeSpan(16, 00, 00);
        public static TimeSpan dinnerEndTime = new TimeSpan(21, 59, 00);
        public static TimeSpan bedStartTime = new TimeSpan(22, 00, 00);
        /// <summary>
        /// The end is earlier than the start, so bedtime runs from 22:00 past midnight to 03:59; a
        /// plain start ≤ t ≤ end test would never match it.
        /// </summary>
        public static TimeSpan bedEndTime = new TimeSpan(3, 59, 00);
        public static decimal mgdlStartTarget = 110;
        public static decimal mgdlEndTarget = 160;
        public static decimal mmolStartTarget = 6.0M;
        public static decimal mmolEndTarget = 8.8M;
        public static TimeSpan morningStartTime = new TimeSpan(5, 00, 00);
        public static TimeSpan morningEndTime = new TimeSpan(9, 00, 00);
        /// <summary>
        /// Daytime starts at 09:01, one minute after morning's 09:00 end, so 09:00 itself belongs
        /// only to morning.
        /// </summary>
        public static TimeSpan dayTimeStartTime = new TimeSpan(9, 01, 00);
        public static TimeSpan dayTimeEndTime = new TimeSpan(17, 59, 00);
        public static TimeSpan eveningStartTime = new TimeSpan(18, 00, 00);
        public static TimeSpan eveningEndTime = new TimeSpan(20, 00, 00);
        public static TimeSpan nightStartTime = new TimeSpan(20, 01, 00);
        /// <summary>
        /// Night also wraps midnight, from 20:01 to 04:59.
        /// </summary>
        public static TimeSpan nightEndTime = new TimeSpan(04, 59, 00);
        public static string BreakfastDuration = "Breakfast";
        public static string LunchDuration = "Lunch";
        public static string DinnerDuration = "Dinner";
        public static string BedTimeDuration = "Bedtime";
        public static string MorningDuration = "Morning";
        public static string DayTimeDuration = "Daytime";
        public static string EveningDuration = "Evening";
        public static string NightDuration = "Night";
    }
}
