/*
 * Static helpers shared across the program: null-tolerant conversion of database values, file
 * logging under a Logs folder with exceptions also sent to the SharpRaven client, per-day
 * averaging and colour, grade or image mapping of health readings for charts and exports, change
 * detection between a stored record and its edit form, and Windows registry probes for drivers and
 * power settings. Most methods read global state in GeneralDeclaration, such as user settings,
 * duration settings, glucose targets and BMI ranges. Some write that state: SetDates sets the
 * date-range globals, and GetIdealWeightFromHeight rebuilds idealWeightDictionary, which
 * GetWeightColor then reads, so that call must come first. The logging methods call
 * CheckForLogDirectory before appending, and most change checks log an exception before rethrowing
 * it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using MilaBex.Core.Entity;
using Microsoft.Health.ItemTypes;
using Medication = MilaBex.Core.Entity.Medication;
using Newtonsoft.Json;
using MilaBex.Core;
using Microsoft.Win32;
using System.Data.Common;
using System.Data.SqlClient;

namespace MilaBex.Core
{
    /// <summary>
    /// Has only static members and no fields of its own; state lives in GeneralDeclaration, so
    /// results change with whatever settings and lists have been loaded there.
    /// </summary>
    public class HelperMethods
    {
        // Convert object to DBNull if null
        public static object ConvertToDBNull(object objValue)
        {
            // Swaps a CLR null for DBNull.Value, the form ADO.NET expects for a SQL NULL
            // parameter; any other value, including an empty string or DBNull itself, is returned
            // as is.
            if (objValue == null)
            {
                objValue = DBNull.Value;
                return objValue;
            }
            else
            {
                return objValue;
            }
        }

        // Convert object to string
        public static string ConvertToString(object objValue)
        {
            // Null and DBNull both become the empty string; everything else goes through ToString
            // and Trim, so a padded value '  abc ' comes back as 'abc'.
            if (objValue == null)
                return string.Empty;
            else if (objValue == DBNull.Value)
                return string.Empty;
            else
                return objValue.ToString().Trim();
        }

        // Convert object to Int
        public static int ConvertToInt(object objValue)
        {
            // Null, DBNull and whitespace-only text are treated as missing and give 0 without
            // attempting a parse.
            if (objValue == null)
                return 0;
            else if (objValue == DBNull.Value)
                return 0;
            else if (objValue.ToString().Trim().Length == 0)
                return 0;
            else
            {
                Int32 iTemp;
                // The TryParse result is not checked: on failure the out value is 0, so text such
                // as '12.5', 'abc' or a number beyond Int32's range returns 0 instead of throwing.
                // Parsing uses the current culture and the default integer style, which accepts
                // surrounding white space and a leading sign, so ' -42 ' gives -42.
                Int32.TryParse(objValue.ToString(), out iTemp);
                return iTemp;
            }
        }

        // Convert to Double
        public static double ConvertToDouble(object objValue)
        {
            // Same missing-value rule as ConvertToInt: null, DBNull and blank text give 0.
            if (objValue == null)
                return 0;
            else if (objValue == DBNull.Value)
                return 0;
            else if (objValue.ToString().Trim().Length == 0)
                return 0;
            else
            {
                double dbTemp;
                // Parses the ToString text with the current culture, so the decimal separator
                // follows the machine setting; text that cannot be parsed leaves dbTemp at 0. A
                // double argument is therefore turned into text and parsed back rather than cast.
                double.TryParse(objValue.ToString(), out dbTemp);
                return dbTemp;
            }
        }

        // Convert to Float
        public static float ConvertToFloat(object objValue)
        {
            // Null, DBNull and blank text give 0 before any parse is tried.
            if (objValue == null)
                return 0;
            else if (objValue == DBNull.Value)
                return 0;
            else if (objValue.ToString().Trim().Length == 0)
                return 0;
            else
            {
                float dbTemp;
                // Works like ConvertToDouble but into float: it parses with the current culture
                // and gives 0 when parsing fails. Values beyond float precision lose digits, so
                // text with nine significant digits keeps about seven.
                float.TryParse(objValue.ToString(), out dbTemp);
                return dbTemp;
            }
        }

        // Convert to Boolean
        public static bool ConvertToBoolean(object objValue)
        {
            // Null, DBNull and blank text are false.
            if (objValue == null)
                return false;
            else if (objValue == DBNull.Value)
                return false;
            else if (objValue.ToString().Trim().Length == 0)
                return false;
            else
            {
                Boolean bTemp;
                // Boolean.TryParse accepts only 'True' or 'False' in any letter case, with
                // surrounding white space; '1', 'yes' or 'on' fail and yield false. A real bool
                // argument works because its ToString gives 'True' or 'False'.
                Boolean.TryParse(objValue.ToString(), out bTemp);
                return bTemp;
            }
        }

        // Convert to Decimal
        public static decimal ConvertToDecimal(object objValue)
        {
            // Missing values give 0m, as in the other converters.
            if (objValue == null)
                return 0;
            else if (objValue == DBNull.Value)
                return 0;
            else if (objValue.ToString().Trim().Length == 0)
                return 0;
            else
            {
                decimal dbTemp;
                decimal.TryParse(objValue.ToString(), out dbTemp);
                // Math.Round on a decimal with two digits uses banker's rounding
                // (MidpointRounding.ToEven), so 2.345 becomes 2.34 and 2.355 becomes 2.36;
                // unparseable text gives 0.
                return Math.Round(dbTemp,2);
            }
        }

        /// <summary>
        /// Gets the difference between two dates
        /// </summary>
        /// <param name="startDate">Start Date</param>
        /// <param name="endDate">End date</param>
        /// <returns>Difference</returns>
        private static int monthDifference(DateTime startDate, DateTime endDate)
        {
            // Counts month boundaries from year and month only, ignoring the day. A start in month
            // 3 of one year and an end in month 5 of the next gives 12 * (-1) + 3 - 5 = -14,
            // returned as 14 by Math.Abs, so the order of the arguments does not matter. Two dates
            // in the same month give 0 whatever their days.
            int monthsApart = 12 * (startDate.Year - endDate.Year) + startDate.Month - endDate.Month;
            return Math.Abs(monthsApart);
        }

        // Check for empty string
        public static bool IsNullOrEmpty(object objValue)
        {
            // Null, DBNull and whitespace-only text count as empty; any other object is not empty,
            // and a zero number is not empty because its text is '0'.
            try 
	        {	        
		        if (objValue == null)
                    return true;
                if (objValue == DBNull.Value)
                    return true;
                if (objValue.ToString().Trim().Length == 0)
                    return true;

                return false;
	        }
	        catch (Exception ex)
	        {
                // Only reached if an object's own ToString throws; the failure goes to the
                // data-transfer error log and the value is reported as not empty.
                HelperMethods.ErrorLog(GeneralDeclaration.dataTransferErrorLogFileName, ex);
                return false;
	        }
        }

        /// <summary>
        /// Turns a database value into a Guid, giving Guid.Empty for null, DBNull or an actual
        /// empty string. Whitespace-only text is not caught by the first test and reaches the Guid
        /// constructor.
        /// </summary>
        public static Guid GetEmptyGUIDIfNull(object objValue)
        {
            try
            {
                if (objValue == null || objValue == DBNull.Value || string.Empty.Equals(objValue))
                {
                    return Guid.Empty;
                }
                if (objValue == DBNull.Value)
                {
                    return Guid.Empty;
                }
                // The Guid constructor accepts the standard text forms (32 hex digits, with or
                // without hyphens, braces or parentheses). Any other text throws FormatException,
                // which the catch turns into Guid.Empty, so callers cannot tell malformed input
                // from missing input.
                return new Guid(objValue.ToString());
            }
            catch (Exception ex)
            {
                // Failures are only reported through the SharpRaven client, not written to a log
                // file.
                var evt = new SharpRaven.Data.SentryEvent(ex);
                GeneralDeclaration.ravenClient.Capture(evt);
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Builds a hex string by appending each byte in lowercase base 16 with no padding: bytes
        /// 0x01 and 0xAB give '1ab', and 0x0A alone gives 'a'. An empty array gives the empty
        /// string.
        /// </summary>
        public static string GetStringFromByte(byte[] data)
        {
            var hexString = string.Empty;
            if (data.Any())
            {
                for (int i = 0; i < data.Length; i++)
                {
                    hexString += Convert.ToString(data[i], 16);
                }
            }
            return hexString;
        }

        /// <summary>
        /// Decodes the bytes as UTF-8; invalid byte sequences are replaced with the replacement
        /// character rather than throwing, because the encoding returned by GetEncoding uses a
        /// replacement fallback.
        /// </summary>
        public static string ConvertBytesToString(byte[] data)
        {
            return System.Text.Encoding.GetEncoding("utf-8").GetString(data);
        }

        /// <summary>
        /// Writes one entry for an exception in two places: the SharpRaven client and a text file
        /// Logs\fileName under LocalApplicationDataPath. Each AppendAllText call opens, appends and
        /// closes the file, so one entry is made of several separate writes.
        /// </summary>
        public static void ErrorLog(string fileName, Exception ex)
        {
            // Has to come before the first AppendAllText, which creates a missing file but throws
            // DirectoryNotFoundException when the Logs folder itself is missing.
            CheckForLogDirectory();
            var evt = new SharpRaven.Data.SentryEvent(ex);
            GeneralDeclaration.ravenClient.Capture(evt);
            // The path is plain string concatenation, so LocalApplicationDataPath has to end with
            // a directory separator for the file to land inside its Logs folder.
            File.AppendAllText(GeneralDeclaration.LocalApplicationDataPath + @"Logs\" + fileName, "Application Version : " + GeneralDeclaration.version);
            File.AppendAllText(GeneralDeclaration.LocalApplicationDataPath + @"Logs\" + fileName, "User Machine Culture : " + GeneralDeclaration.UserMachineCultureInfo.Name);
            // The timestamp pattern dd/MM/yyyy HH:mm:ss:fff is formatted with englishCultureInfo,
            // so log times keep the same layout whatever the user's culture; the milliseconds
            // follow a colon, not a dot.
            File.AppendAllText(GeneralDeclaration.LocalApplicationDataPath + @"Logs\" + fileName, DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss:fff", GeneralDeclaration.englishCultureInfo) + " : " + ex.Message);
            File.AppendAllText(GeneralDeclaration.LocalApplicationDataPath + @"Logs\" + fileName, Environment.NewLine);
            File.AppendAllText(GeneralDeclaration.LocalApplicationDataPath + @"Logs\" + fileName, DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss:fff", GeneralDeclaration.englishCultureInfo) + " : " + ex.StackTrace);
            File.AppendAllText(GeneralDeclaration.LocalApplicationDataPath + @"Logs\" + fileName, Environment.NewLine);
        }


        /// <summary>
        /// Text-only variant: it takes no exception and makes no SharpRaven report, and writes just
        /// a timestamped line followed by a line break.
        /// </summary>
        public static void ErrorLogforstring(string fileName, string logMessage)
        {
            CheckForLogDirectory();
            File.AppendAllText(GeneralDeclaration.LocalApplicationDataPath + @"Logs\" + fileName, DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss:fff", GeneralDeclaration.englishCultureInfo) + " : " + logMessage);
            File.AppendAllText(GeneralDeclaration.LocalApplicationDataPath + @"Logs\" + fileName, Environment.NewLine);
        }
        /// <summary>
        /// Writes the same content as ErrorLog, framed by separator lines before and after, with a
        /// line break after the version and culture texts. The Check...Changed methods that have a
        /// catch block call it with applicationErrorLogFileName before rethrowing.
        /// </summary>
        public static void ApplicationErrorLog(string fileName, Exception ex)
        {
            CheckForLogDirectory();
            var evt = new SharpRaven.Data.SentryEvent(ex);
            GeneralDeclaration.ravenClient.Capture(evt);
            // Separator lines before and after each entry mark where one exception's record ends
            // and the next begins when several are appended to the same file.
            File.AppendAllText(GeneralDeclaration.LocalApplicationDataPath + @"Logs\" + fileName, "=======================================================================================" + Environment.NewLine);
            File.AppendAllText(GeneralDeclaration.LocalApplicationDataPath + @"Logs\" + fileName, "Application Version : " + GeneralDeclaration.version);
            File.AppendAllText(GeneralDeclaration.LocalApplicationDataPath + @"Logs\" + fileName, "User Machine Culture : " + GeneralDeclaration.UserMachineCultureInfo.Name);
            File.AppendAllText(GeneralDeclaration.LocalApplicationDataPath + @"Logs\" + fileName, Environment.NewLine);
            // The interim version line is written only when GeneralDeclaration.IsInterimVersion is
            // set, so entries from other builds omit it.
            if (GeneralDeclaration.IsInterimVersion)
            {
                File.AppendAllText(GeneralDeclaration.LocalApplicationDataPath + @"Logs\" + fileName, "Interim Version : " + GeneralDeclaration.InterimVersion);
                File.AppendAllText(GeneralDeclaration.LocalApplicationDataPath + @"Logs\" + fileName, Environment.NewLine);
            }
            File.AppendAllText(GeneralDeclaration.LocalApplicationDataPath + @"Logs\" + fileName, DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss:fff", GeneralDeclaration.englishCultureInfo) + " : " + ex.Message);
            File.AppendAllText(GeneralDeclaration.LocalApplicationDataPath + @"Logs\" + fileName, Environment.NewLine);
            File.AppendAllText(GeneralDeclaration.LocalApplicationDataPath + @"Logs\" + fileName, DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss:fff", GeneralDeclaration.englishCultureInfo) + " : " + ex.StackTrace);
            File.AppendAllText(GeneralDeclaration.LocalApplicationDataPath + @"Logs\" + fileName, Environment.NewLine);
            File.AppendAllText(GeneralDeclaration.LocalApplicationDataPath + @"Logs\" + fileName, "=======================================================================================" + Environment.NewLine);
        }
        /// <summary>
        /// Frames an entry like ApplicationErrorLog but also records the excelVersion text, and
        /// starts from a fresh file each time.
        /// </summary>
        public static void ExcelErrorLog(string fileName, Exception ex, string excelVersion = "")
        {
            CheckForLogDirectory();
            var evt = new SharpRaven.Data.SentryEvent(ex);
            GeneralDeclaration.ravenClient.Capture(evt);
            // Deletes the previous file first, so after this call the log holds only the newest
            // entry rather than a history.
            DeleteLogFile(fileName);
            File.AppendAllText(GeneralDeclaration.LocalApplicationDataPath + @"Logs\" + fileName, "=======================================================================================" + Environment.NewLine);
            File.AppendAllText(GeneralDeclaration.LocalApplicationDataPath + @"Logs\" + fileName, "Application Version : " + GeneralDeclaration.version);
            File.AppendAllText(GeneralDeclaration.LocalApplicationDataPath + @"Logs\" + fileName, "User Machine Culture : " + GeneralDeclaration.UserMachineCultureInfo.Name);
            File.AppendAllText(GeneralDeclaration.LocalApplicationDataPath + @"Logs\" + fileName, Environment.NewLine);
            if (GeneralDeclaration.IsInterimVersion)
            {
                File.AppendAllText(GeneralDeclaration.LocalApplicationDataPath + @"Logs\" + fileName, "Interim Version : " + GeneralDeclaration.InterimVersion);
                File.AppendAllText(GeneralDeclaration.LocalApplicationDataPath + @"Logs\" + fileName, Environment.NewLine);
            }
            File.AppendAllText(GeneralDeclaration.LocalApplicationDataPath + @"Logs\" + fileName, DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss:fff", GeneralDeclaration.englishCultureInfo) + " : Excel Version :" + excelVersion + Environment.NewLine);
            // Message and stack trace are written only when an exception is passed; with ex null
            // the entry carries just the version, culture and excelVersion lines.
            if (ex != null)
            {
                File.AppendAllText(GeneralDeclaration.LocalApplicationDataPath + @"Logs\" + fileName, DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss:fff", GeneralDeclaration.englishCultureInfo) + " : " + ex.Message);
                File.AppendAllText(GeneralDeclaration.LocalApplicationDataPath + @"Logs\" + fileName, Environment.NewLine);
                File.AppendAllText(GeneralDeclaration.LocalApplicationDataPath + @"Logs\" + fileName, DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss:fff", GeneralDeclaration.englishCultureInfo) + " : " + ex.StackTrace);
                File.AppendAllText(GeneralDeclaration.LocalApplicationDataPath + @"Logs\" + fileName, Environment.NewLine);
            }
            File.AppendAllText(GeneralDeclaration.LocalApplicationDataPath + @"Logs\" + fileName, "=======================================================================================" + Environment.NewLine);
        }
        /// <summary>
        /// Directory.CreateDirectory also builds any missing parent folders and does nothing when
        /// the folder already exists; the Exists test only skips that call.
        /// </summary>
        public static void CheckForLogDirectory()
        {
            if (!Directory.Exists(GeneralDeclaration.LocalApplicationDataPath + @"Logs\"))
                Directory.CreateDirectory(GeneralDeclaration.LocalApplicationDataPath + @"Logs\");
        }

        /// <summary>
        /// Removes Logs\fileName if present; a missing file is not an error.
        /// </summary>
        public static void DeleteLogFile(string fileName)
        {
            if (File.Exists(GeneralDeclaration.LocalApplicationDataPath + @"Logs\" + fileName))
                File.Delete(GeneralDeclaration.LocalApplicationDataPath + @"Logs\" + fileName);
        }
        /// <summary>
        /// Select bloodPressure Measurements List By Filter criteria
        /// </summary>
        /// <param name="sourceData"></param>
        /// <param name="timePeriod"></param>
        /// <returns></returns>
        public static List<Measurements> SelectMeasurementsByFilterCriteria(List<Measurements> sourceData, Enums.TimePeriod timePeriod)
        {
            var filteredData = sourceData;
            // Returns a new empty list for null input, so callers can enumerate the result without
            // a null check.
            if (sourceData == null) return new List<Measurements>();

            // bloodPresureSearchTimeSlots is a global selection. When it holds RESTOFTHEDAY, the
            // timePeriod argument is ignored and every record with IncludeInGraph set and a
            // MeasurementTime is kept; otherwise a record must also carry exactly that TimePeriod.
            if (!GeneralDeclaration.bloodPresureSearchTimeSlots.Contains(Enums.TimePeriod.RESTOFTHEDAY))
                filteredData = sourceData.Where(s => s.IncludeInGraph && s.MeasurementTime.HasValue && s.TimePeriod.Equals(timePeriod)).ToList();
            else
                filteredData = sourceData.Where(s => s.IncludeInGraph && s.MeasurementTime.HasValue).ToList();

            // OrderBy is stable, so readings on the same date keep their input order; records
            // whose MeasurementDate is null sort before all dated ones.
            return filteredData.OrderBy(r => r.MeasurementDate).ToList();
        }
        /// <summary>
        /// Chooses readings by fixed clock windows on MeasurementTime instead of the stored
        /// TimePeriod, and does not look at IncludeInGraph. All bounds are inclusive: Morning
        /// 05:00:00 to 09:00:00, Daytime 09:01:00 to 17:59:59, Evening 18:00:00 to 20:00:00, and
        /// Night 20:01:00 to 23:59:59 plus 00:00:00 to 04:59:59. A reading at exactly 09:00 counts
        /// as Morning and one at 09:01 as Daytime.
        /// </summary>
        public static List<Measurements> SelectMeasurementsByFilterCriteriaForExcel(List<Measurements> sourceData, Enums.TimePeriod timePeriod)
        {
            var filteredData = sourceData;
            if (sourceData == null) return new List<Measurements>();
         
            // Any timePeriod other than these four leaves filteredData as the source list itself,
            // so every record is returned and relabelled.
            if (timePeriod.Equals(Enums.TimePeriod.Morning))
            {
                var fromTime = new TimeSpan(5, 0, 0);
                var toTime = new TimeSpan(9, 0, 0);
                filteredData = sourceData.Where(s => s.MeasurementTime.HasValue && s.MeasurementTime.Value.TimeOfDay >= fromTime && s.MeasurementTime.Value.TimeOfDay <= toTime).ToList();
            }
            else if (timePeriod.Equals(Enums.TimePeriod.Daytime))
            {
                var fromTime = new TimeSpan(9, 01, 00);
                var toTime = new TimeSpan(17, 59, 59);
                filteredData = sourceData.Where(s => s.MeasurementTime.HasValue && s.MeasurementTime.Value.TimeOfDay >= fromTime && s.MeasurementTime.Value.TimeOfDay <= toTime).ToList();
            }
            else if (timePeriod.Equals(Enums.TimePeriod.Evening))
            {
                var fromTime = new TimeSpan(18, 00, 00);
                var toTime = new TimeSpan(20, 0, 0);
                filteredData = sourceData.Where(s => s.MeasurementTime.HasValue && s.MeasurementTime.Value.TimeOfDay >= fromTime && s.MeasurementTime.Value.TimeOfDay <= toTime).ToList();
            }
            else if (timePeriod.Equals(Enums.TimePeriod.Night))
            {
                var fromTime = new TimeSpan(20, 1, 0);
                var toTime = new TimeSpan(23, 59, 59);
                filteredData = sourceData.Where(s => s.MeasurementTime.HasValue && s.MeasurementTime.Value.TimeOfDay >= fromTime && s.MeasurementTime.Value.TimeOfDay <= toTime).ToList();
                fromTime = new TimeSpan(0, 0, 0);
                toTime = new TimeSpan(4, 59, 59);
                // Night spans midnight, so it is built from two windows: late-evening readings
                // first, then the early-morning ones appended. The final OrderBy restores date
                // order across both.
                filteredData.AddRange(sourceData.Where(s => s.MeasurementTime.HasValue && s.MeasurementTime.Value.TimeOfDay >= fromTime && s.MeasurementTime.Value.TimeOfDay <= toTime).ToList());

            }
            // The filtered lists hold references to the caller's objects, so this loop overwrites
            // TimePeriod on the records in sourceData too, not on copies.
            foreach (var item in filteredData)
            {
                item.TimePeriod = timePeriod;
            }
            return filteredData.OrderBy(r => r.MeasurementDate).ToList();
        }
        //------------------------------------------------
        // Combine summary records of same date to one and other details are average values 
        //------------------------------------------------
        public static List<Measurements> GetAverageDataByTime(List<Measurements> sourceData, List<DateTime> allDates, Enums.TimePeriod timePeriod)
        {
            // Groups by patient and calendar date, dropping the time of day, and averages the
            // three readings; a day with 120/80 and 130/90 gives 125/85. Every record must have
            // MeasurementDate, Systolic, Diastolic and Pulse set, because .Value throws
            // InvalidOperationException on a null. Groups come out in the order each patient-day
            // first appears, and the averages are not rounded.
            var AveragedRecords = sourceData.GroupBy(m => new { m.PatientId, m.MeasurementDate.Value.Date }).Select(grm => new Measurements()
            {
                PatientId = grm.Key.PatientId,
                AvgSystolic = grm.Average(t => t.Systolic.Value),
                AvgDiastolic = grm.Average(t => t.Diastolic.Value),
                AvgPulse = grm.Average(t => t.Pulse.Value),
                MeasurementDate = grm.Key.Date
            }).ToList();
            // Stamps the requested period on every averaged record, since grouping discards
            // TimePeriod.
            foreach (var item in AveragedRecords)
            {
                item.TimePeriod = timePeriod;
            }

            return AveragedRecords;
        }


        /// <summary>
        /// Get average summary record grouped by date
        /// </summary>
        /// <param name="sourceData"></param>
        /// <returns></returns>
        public static List<ChartData> GetAverageMeasurementsByDay(List<Measurements> sourceData)
        {
            var AveragedRecords = new List<Measurements>();

            // When specific time slots are selected, TimePeriod is part of the key, so one day can
            // yield one averaged point per period, such as a morning and an evening point. With
            // RESTOFTHEDAY selected, all readings of a day collapse into one point.
            if (!GeneralDeclaration.bloodPresureSearchTimeSlots.Contains(Enums.TimePeriod.RESTOFTHEDAY))
            {
                // Requires MeasurementDate, Systolic, Diastolic, Pulse and MAD to be set on every
                // record; .Value throws on a null.
                AveragedRecords = sourceData.GroupBy(m => new { m.PatientId, m.MeasurementDate.Value.Date, m.TimePeriod })
                    .Select(grm => new Measurements()
                    {
                        PatientId = grm.Key.PatientId,
                        AvgSystolic = grm.Average(t => t.Systolic.Value),
                        AvgDiastolic = grm.Average(t => t.Diastolic.Value),
                        AvgPulse = grm.Average(t => t.Pulse.Value),
                        AvgMAD = grm.Average(t => t.MAD.Value),
                        MeasurementDate = grm.Key.Date,
                        TimePeriod = grm.Key.TimePeriod
                    })
                    .ToList();
            }
            else
            {
                AveragedRecords = sourceData.GroupBy(m => new { m.PatientId, m.MeasurementDate.Value.Date }).Select(grm => new Measurements()
                {
                    PatientId = grm.Key.PatientId,
                    AvgSystolic = grm.Average(t => t.Systolic.Value),
                    AvgDiastolic = grm.Average(t => t.Diastolic.Value),
                    AvgPulse = grm.Average(t => t.Pulse.Value),
                    AvgMAD = grm.Average(t => t.MAD.Value),
                    MeasurementDate = grm.Key.Date,
                    IsAddedManually = !((grm.Max(t => t.IsAddedManually)) || (grm.Max(t => t.IsUpdatedManually))) ? false : true,
                    IsUpdatedManually = !((grm.Max(t => t.IsAddedManually)) || (grm.Max(t => t.IsUpdatedManually))) ? false : true,
                }).ToList();
            }
            // Iterates over a ToList copy of the averaged list; the items are changed in place,
            // but the list itself is not.
            foreach (var item in AveragedRecords.ToList())
            {
                if (GeneralDeclaration.bloodPresureSearchTimeSlots.Contains(Enums.TimePeriod.RESTOFTHEDAY))
                {
                    // All-day points are moved to 12:00 so that the single point for a day sits
                    // mid-day on a time axis; the date part is unchanged.
                    item.MeasurementDate = new DateTime(item.MeasurementDate.Value.Year, item.MeasurementDate.Value.Month, item.MeasurementDate.Value.Day, 12, 0, 0);
                }
                // Gathers the source readings that share the point's calendar date and TimePeriod;
                // these supply the comments and manual flags merged below.
                var filtered = sourceData.Where(s => s.MeasurementDate.Value.Date == item.MeasurementDate.Value.Date && s.TimePeriod == item.TimePeriod).ToList();

                // Fill comments from source data
                foreach (var f in filtered)
                {
                    if (!string.IsNullOrEmpty(f.Comment))
                    {
                        // Comments are concatenated in source order, each followed by
                        // Environment.NewLine, so a point with two commented readings gets 'a', a
                        // newline, 'b' and a newline. Empty or null comments are skipped.
                        item.Comment += f.Comment + Environment.NewLine;
                    }
                    if (f.IsAddedManually || f.IsUpdatedManually)
                    {
                        // Sets both flags, which later select the manual point colours and a
                        // SeriesCount of 10 instead of 6.
                        item.IsUpdatedManually = item.IsAddedManually = true;
                    }
                }
            }

            // Rounding uses MidpointRounding.AwayFromZero, so an average of 126.5 becomes 127
            // where the default banker's rounding would give 126. The two-argument
            // GetChartAreaColor call resolves to the overload without the optional parameter,
            // because C# prefers a candidate that needs no default arguments.
            var chartdata = AveragedRecords.OrderBy(m => m.MeasurementDate).Select(m => new ChartData()
            {
                Diastolic = (Int32)Math.Round(m.AvgDiastolic, MidpointRounding.AwayFromZero),
                Systolic = (Int32)Math.Round(m.AvgSystolic, MidpointRounding.AwayFromZero),
                Pulse = (Int32)Math.Round(m.AvgPulse, MidpointRounding.AwayFromZero),
                MAD =  (Int32)Math.Round(m.AvgMAD, MidpointRounding.AwayFromZero),
                Comment = m.Comment,
                PointColor = m.IsAddedManually ? "#FFFFFF" : "#AAAAAA",
                PulsePointColor = m.IsAddedManually ? "#FFFFFF" : "#333333",
                SystolicPointColor = m.IsAddedManually ? "#FFFFFF" : "#15CAEA",
                MADPointColor = m.IsAddedManually ? "#FFFFFF" : "#005191",
                SeriesCount = m.IsAddedManually ? 10 : 6,
                SeriesColor = GetChartAreaColor(m.AvgSystolic, m.AvgDiastolic),
                TimePeriod = m.TimePeriod,
                dtMeasurementDate = m.MeasurementDate.Value,
                MeasurementDate = m.MeasurementDate.Value.ToShortDateString(),
                MeasurementDateView = m.MeasurementDate.Value.ToShortDateString().Substring(0, 6)
            }).ToList();
            // The final order is by the full DateTime; points that share a timestamp keep their
            // grouping order, since OrderBy is stable.
            return chartdata.OrderBy(r => r.dtMeasurementDate).ToList();
        }
        /// <summary>
        /// Pulse-oximeter counterpart of GetAverageMeasurementsByDay: it makes one point per
        /// patient and StartDate day, averages SPO2AvgVal and PulseAvgVal, and then rounds them to
        /// whole numbers.
        /// </summary>
        public static List<PulseOximeter> GetAveragePOMeasurementsByDay(List<PulseOximeter> sourceData)
        {
            var AveragedRecords = new List<PulseOximeter>();
            // The group averages pass through ConvertToDouble, which turns them into text and
            // parses it back with the current culture. MeasurementDate is set to 12:00 of the day
            // so the point sits mid-day on the chart.
            AveragedRecords = sourceData.GroupBy(m => new { m.PatientId, m.StartDate.Date }).Select(grm => new PulseOximeter()
            {
                PatientId = grm.Key.PatientId,
                AvgSPO2AvgVal = ConvertToDouble(grm.Average(t => t.SPO2AvgVal)),
                StartDate = grm.Key.Date,
                AvgPulseAvgVal = ConvertToDouble(grm.Average(t => t.PulseAvgVal)),
                MeasurementDate = new DateTime(grm.Key.Date.Year, grm.Key.Date.Month, grm.Key.Date.Day, 12, 0, 0),
                IsAddedManually = !((grm.Max(t => t.IsAddedManually)) || (grm.Max(t => t.IsUpdatedManually))) ? false : true,
                IsUpdatedManually = !((grm.Max(t => t.IsAddedManually)) || (grm.Max(t => t.IsUpdatedManually))) ? false : true,
            }).ToList();
            foreach (var item in AveragedRecords.ToList())
            {
                // Each day gets only the comments of its own patient and day.
                foreach (var f in sourceData.Where(s => s.PatientId == item.PatientId && s.StartDate.Date == item.StartDate.Date))
                {
                    if (!string.IsNullOrEmpty(f.Comment))
                        item.Comment += f.Comment + Environment.NewLine;
                }
            }
            // Rounding of the averages uses AwayFromZero, so 96.5 becomes 97. A day whose readings
            // include a manual one gets the manual colours and SeriesCount 10, as in the blood
            // pressure chart data.
            var results = AveragedRecords.OrderBy(m => m.MeasurementDate).Select(m => new PulseOximeter()
            {
                SPO2AvgVal = (Int32)Math.Round(m.AvgSPO2AvgVal, MidpointRounding.AwayFromZero),
                PulseAvgVal = (Int32)Math.Round(m.AvgPulseAvgVal, MidpointRounding.AwayFromZero),
                Comment = m.Comment,
                PointColor = m.IsAddedManually ? "#FFFFFF" : "#AAAAAA",
                PulsePointColor = m.IsAddedManually ? "#FFFFFF" : "#333333",
                SPO2AvgValPointColor = m.IsAddedManually ? "#FFFFFF" : "#15CAEA",
                SeriesCount = m.IsAddedManually ? 10 : 6,
                StartDate = m.StartDate,
                EndDate = m.EndDate,
                StartTime = m.StartTime,
                EndTime = m.EndTime,
                MeasurementDate = m.MeasurementDate.Value,
                MeasurementDateView = m.MeasurementDate.Value.ToShortDateString().Substring(0, 6)
            }).ToList();
            return results.OrderBy(r => r.MeasurementDate).ToList();
        }

        /// <summary>
        /// Averages pulse readings per patient and day. PulseMin, PulseMax, PulseAverage and
        /// RestingHeartRate are each the mean of that field across the day, not the day's true
        /// minimum or maximum, rounded AwayFromZero: a day with PulseMin values 60 and 63 gets 62,
        /// from 61.5 rounded up.
        /// </summary>
        public static List<PulseMeasurements> GetAveragePUMeasurementsByDay(List<PulseMeasurements> sourceData)
        {
            var AveragedRecords = new List<PulseMeasurements>();
            // MeasurementDate is placed at 12:00 of the day, and the manual flags become true when
            // any reading of the day was added or updated manually.
            AveragedRecords = sourceData.GroupBy(m => new { m.PatientId, m.MeasurementDate.Date }).Select(grm => new PulseMeasurements()
            {
                PatientId = grm.Key.PatientId,
                PulseMin = (Int32)Math.Round(grm.Average(t => t.PulseMin), MidpointRounding.AwayFromZero),
                PulseMax = (Int32)Math.Round(grm.Average(t => t.PulseMax), MidpointRounding.AwayFromZero),
                PulseAverage = (Int32)Math.Round(grm.Average(t => t.PulseAverage), MidpointRounding.AwayFromZero),
                Duration = ConvertToInt(grm.Average(t => t.Duration)),
                RestingHeartRate = (Int32)Math.Round(grm.Average(t => t.RestingHeartRate), MidpointRounding.AwayFromZero),
                MeasurementDate = new DateTime(grm.Key.Date.Year, grm.Key.Date.Month, grm.Key.Date.Day, 12, 0, 0),
                IsAddedManually = !((grm.Max(t => t.IsAddedManually)) || (grm.Max(t => t.IsUpdatedManually))) ? false : true,
                IsUpdatedManually = !((grm.Max(t => t.IsAddedManually)) || (grm.Max(t => t.IsUpdatedManually))) ? false : true,
            }).ToList();
            // Comments are matched on patient and calendar day, and each is appended with a
            // trailing newline.
            foreach (var item in AveragedRecords.ToList())
            {
                foreach (var f in sourceData.Where(s => s.PatientId == item.PatientId && s.MeasurementDate.Date == item.MeasurementDate.Date))
                {
                    if (!string.IsNullOrEmpty(f.Comment)) item.Comment += f.Comment + Environment.NewLine;
                }
            }
            var results = AveragedRecords.OrderBy(m => m.MeasurementDate).Select(m => new PulseMeasurements()
            {
                PatientId = m.PatientId,
                PulseMin = m.PulseMin,
                PulseMax = m.PulseMax,
                PulseAverage = m.PulseAverage,
                RestingHeartRate = m.RestingHeartRate,
                Type = m.Type,
                PulseRawData = m.PulseRawData,
                Duration = m.Duration,
                Comment = m.Comment,
                StartTime = m.StartTime,
                EndTime = m.EndTime,
                MeasurementDate = m.MeasurementDate
            }).ToList();
            return results.OrderBy(r => r.MeasurementDate).ToList();
        }

        /// <summary>
        /// Get average measurements per day with their WHO grade
        /// </summary>
        /// <param name="sourceData"></param>
        /// <returns></returns>
        public static List<ChartData> GetAverageMeasurementsByDayForDistributedAnalysis(List<Measurements> sourceData, Enums.TimePeriod timePeriod)
        {
            var AveragedRecords = new List<Measurements>();
            // Groups by patient and calendar date and averages systolic, diastolic and pulse;
            // MeasurementDate, Systolic, Diastolic and Pulse must be non-null on every record.
            AveragedRecords = sourceData.GroupBy(m => new { m.PatientId, m.MeasurementDate.Value.Date }).Select(grm => new Measurements()
            {
                PatientId = grm.Key.PatientId,
                AvgSystolic = grm.Average(t => t.Systolic.Value),
                AvgDiastolic = grm.Average(t => t.Diastolic.Value),
                AvgPulse = grm.Average(t => t.Pulse.Value),
                MeasurementDate = grm.Key.Date
            }).ToList();
            var chartData = new List<ChartData>();
            // Output items carry no date. They follow the order in which each patient-day first
            // appears in sourceData, and every item gets the timePeriod argument.
            foreach (var item in AveragedRecords)
            {
                var chartItem = new ChartData();
                chartItem.Diastolic = (Int32)Math.Round(item.AvgDiastolic, MidpointRounding.AwayFromZero);
                chartItem.Systolic = (Int32)Math.Round(item.AvgSystolic, MidpointRounding.AwayFromZero);
                chartItem.Pulse = (Int32)Math.Round(item.AvgPulse, MidpointRounding.AwayFromZero);
                chartItem.TimePeriod = timePeriod;
                // The grade is taken from the rounded integers, not the raw averages. Averages of
                // 139.6 and 89.4 round to 140 and 89, and 140 is enough for Grade1, although the
                // raw 139.6 would have given HighNormal.
                chartItem.Grade = HelperMethods.GetWHOGrade(chartItem.Systolic, chartItem.Diastolic);
                chartData.Add(chartItem);
            }
            return chartData;
        }

        /// <summary>
        /// Groups by patient and the full MeasurementTime timestamp, so only readings with
        /// identical timestamps are averaged; readings of one day taken at different times remain
        /// separate entries.
        /// </summary>
        public static List<TemperatureMeasurement> GetAverageTemperatureMeasurementsByDay(List<TemperatureMeasurement> sourceData)
        {
            var AveragedRecords = new List<TemperatureMeasurement>();
            // MeasurementTime must be set on every record, since its .Value forms the key.
            // MeasurementDate is set to midnight of that timestamp's day.
            AveragedRecords = sourceData.GroupBy(m => new { m.PatientId, m.MeasurementTime.Value }).Select(grm => new TemperatureMeasurement()
            {
                PatientId = grm.Key.PatientId,
                AvgCelsiusVal = ConvertToDouble(grm.Average(t => t.Celsius)),
                AvgFahrenheitVal = ConvertToDouble(grm.Average(t => t.Fahrenheit)),
                MeasurementDate = new DateTime(grm.Key.Value.Year, grm.Key.Value.Month, grm.Key.Value.Day, 0, 0, 0),
                MeasurementTime = grm.Key.Value,
                IsAddedManually = !((grm.Max(t => t.IsAddedManually)) || (grm.Max(t => t.IsUpdatedManually))) ? false : true,
                IsUpdatedManually = !((grm.Max(t => t.IsAddedManually)) || (grm.Max(t => t.IsUpdatedManually))) ? false : true,
            }).ToList();
            foreach (var item in AveragedRecords.ToList())
            {
                // Comments are matched on the same patient and the exact timestamp of the group.
                foreach (var f in sourceData.Where(s => s.PatientId == item.PatientId && s.MeasurementTime == item.MeasurementTime))
                {
                    if (!string.IsNullOrEmpty(f.Comment)) item.Comment += f.Comment + Environment.NewLine;
                }
            }
            // Keeps only Celsius, Fahrenheit, Comment and the midnight MeasurementDate, so several
            // results of one day share the same MeasurementDate and keep their grouping order
            // after the stable sort. The double averages are cast to Decimal here.
            var results = AveragedRecords.OrderBy(m => m.MeasurementDate).Select(m => new TemperatureMeasurement()
            {
                Celsius = (Decimal)m.AvgCelsiusVal,
                Fahrenheit = (Decimal)m.AvgFahrenheitVal,
                Comment = m.Comment,
                MeasurementDate = m.MeasurementDate
            }).ToList();
            return results.OrderBy(r => r.MeasurementDate).ToList();
        }

        /// <summary>
        /// Get time display text format
        /// </summary>
        /// <returns></returns>
        public static string TimeFormat()
        {
            // The 12-hour pattern with AM/PM designator is used only when the language setting
            // equals englishCulture; every other language gets the 24-hour pattern, so 14:05 shows
            // as '02:05 PM' or '14:05'.
            var format = string.Empty;
            if (GeneralDeclaration.settings.Language == GeneralDeclaration.englishCulture)
                format = "hh:mm tt";
            else
                format = "HH:mm";
            return format;
        }

        /// <summary>
        /// Classifies by the worse of the two values. Thresholds are tested from the highest band
        /// down, and the first one that either value reaches wins, so 125/95 lands in the third
        /// band because 95 &gt;= 90. The three lowest bands return the same colour string.
        /// </summary>
        public static string GetChartAreaColor(double Systolic, double Diastolic)
        {
            if (Systolic >= 180 || Diastolic >= 110)
                return "#f03b43";
            else if (Systolic >= 160 || Diastolic >= 100)
                return "#f9a450";
            else if (Systolic >= 140 || Diastolic >= 90)
                return "#ffd457";
            else if (Systolic >= 130 || Diastolic >= 85)
                return "#65c294";
            else if (Systolic >= 120 || Diastolic >= 80)
                return "#65c294";
            else
                return "#65c294";
        }

        /// <summary>
        /// Prefixes every code with '#aa', giving an eight-digit colour string. Grade3, Grade2 and
        /// Grade1 each get their own code, while HighNormal, Normal, Optimum and any unlisted value
        /// share one.
        /// </summary>
        public static string GetChartAreaColor(Enums.WHOGrade Grade)
        {
            switch (Grade)
            {
                case Enums.WHOGrade.Grade3:
                    {
                        return "#aa" + "ff0000";
                    }
                case Enums.WHOGrade.Grade2:
                    {
                        return "#aa" + "ffc000";
                    }
                case Enums.WHOGrade.Grade1:
                    {
                        return "#aa" + "ffff00";
                    }
                case Enums.WHOGrade.HighNormal:
                    {
                        return "#aa" + "00b050";
                    }
                case Enums.WHOGrade.Normal:
                    {
                        return "#aa" + "00b050";
                    }
                case Enums.WHOGrade.Optimum:
                    {
                        return "#aa" + "00b050";
                    }
                default:
                    {
                        return "#aa" + "00b050";
                    }
            }
        }

        public static Enums.WHOGrade GetWHOGrade(double systolic, double diastolic)
        {
            // A zero or negative value in either argument gives None before any band is tested, so
            // an incomplete reading is not graded. Otherwise the worse value decides: 135/70 is
            // HighNormal, and 118/82 is Normal because 82 >= 80.
            if (systolic <= 0 || diastolic <= 0)
                return Enums.WHOGrade.None;
            else if (systolic >= 180 || diastolic >= 110)
                return Enums.WHOGrade.Grade3;
            else if (systolic >= 160 || diastolic >= 100)
                return Enums.WHOGrade.Grade2;
            else if (systolic >= 140 || diastolic >= 90)
                return Enums.WHOGrade.Grade1;
            else if (systolic >= 130 || diastolic >= 85)
                return Enums.WHOGrade.HighNormal;
            else if (systolic >= 120 || diastolic >= 80)
                return Enums.WHOGrade.Normal;
            else
                return Enums.WHOGrade.Optimum;
        }

        /// <summary>
        /// Uses the same thresholds and the same colour strings as the two-argument
        /// GetChartAreaColor.
        /// </summary>
        public static string GetChartAreaColorForExcel(double Systolic, double Diastolic)
        {
            if (Systolic >= 180 || Diastolic >= 110)
                return "#f03b43";
            else if (Systolic >= 160 || Diastolic >= 100)
                return "#f9a450";
            else if (Systolic >= 140 || Diastolic >= 90)
                return "#ffd457";
            else if (Systolic >= 130 || Diastolic >= 85)
                return "#65c294";
            else if (Systolic >= 120 || Diastolic >= 80)
                return "#65c294";
            else
                return "#65c294";
        }
        /// <summary>
        /// Uses the same thresholds as GetChartAreaColorForExcel but a different set of colour
        /// strings; the three lowest bands again share one.
        /// </summary>
        public static string GetChartAreaColorForExcel2003(double Systolic, double Diastolic)
        {
            if (Systolic >= 180 || Diastolic >= 110)
                return "#ff0000";
            else if (Systolic >= 160 || Diastolic >= 100)
                return "#ff9900";
            else if (Systolic >= 140 || Diastolic >= 90)
                return "#ffff00";
            else if (Systolic >= 130 || Diastolic >= 85)
                return "#339966";
            else if (Systolic >= 120 || Diastolic >= 80)
                return "#339966";
            else
                return "#339966";
        }

        public static string GetWHOSpecificationImage(int? Systolic, int? Diastolic)
        {
            // Comparisons on int? are lifted, and a null operand makes a comparison false. A
            // reading with both values null therefore falls through to the last image, while a
            // null systolic with diastolic 115 still gets the red image.
            if (Systolic >= 180 || Diastolic >= 110)
                return @"/Images\round_red.png";
            else if (Systolic >= 160 || Diastolic >= 100)
                return @"/Images\round_orange.png";
            else if (Systolic >= 140 || Diastolic >= 90)
                return @"/Images\round_yellow.png";
            else if (Systolic >= 130 || Diastolic >= 85)
                return @"/Images\round_green.png";
            else if (Systolic >= 120 || Diastolic >= 80)
                return @"/Images\round_green.png";
            else
                return @"/Images\round_green.png";
        }

        public static string GetDayDurationBasedOnTime(DateTime? measurementTime, int deviceClassId, int patientId)
        {
            // Two-step lookup: it finds the matching duration setting ID for the time, then reads
            // that setting's Duration name from DurationSettingsForAllUsers.
            var durationSettingID = GetDeviceClassDurationSettingId(measurementTime, deviceClassId, patientId);

            // When no setting matched, the ID is 0, and unless some setting has ID 0,
            // FirstOrDefault yields null.
            return GeneralDeclaration.DurationSettingsForAllUsers.Where(durations => durations.DeviceClassDurationSettingID == durationSettingID).Select(durations => durations.Duration).FirstOrDefault();
        }

        public static int GetDeviceClassDurationSettingId(DateTime? measurementTime, int deviceClassId, int patientId)
        {
            // Stays 0 when no setting matches, and 0 is what the caller receives in that case.
            var deviceClassDurationSettingID = 0;

            //Filtering matching days,times values and device 
            List<DeviceClassDurationSettings> durationSettingValues = GeneralDeclaration.DurationSettingsForAllUsers.Where(durations => durations.DeviceClassId == deviceClassId && durations.PatientId == patientId).ToList();
            // Only settings for the given device class and patient are checked, in list order, and
            // the first match wins.
            foreach (DeviceClassDurationSettings item in durationSettingValues)
            {
                // A start later than the end marks a window that runs past midnight: with start
                // 22:00 and end 06:00, both 23:30 and 05:00 match, while 12:00 does not.
                if (item.StartTime.Value.TimeOfDay > item.EndTime.Value.TimeOfDay)
                {
                    // Convert.ToDateTime on a time-only string gives today's date with that time,
                    // so only its TimeOfDay (00:00:00 or 23:59:59) is used. measurementTime must
                    // have a value.
                    if (measurementTime.Value.TimeOfDay >= item.StartTime.Value.TimeOfDay && measurementTime.Value.TimeOfDay <= Convert.ToDateTime("23:59:59").TimeOfDay || measurementTime.Value.TimeOfDay >= Convert.ToDateTime("00:00:00").TimeOfDay && measurementTime.Value.TimeOfDay <= item.EndTime.Value.TimeOfDay)
                    {
                        // Settings whose Duration text equals the Daytime or Night enum name are
                        // passed over even when the time fits, and the search continues with the
                        // next setting.
                        if (item.Duration.ToString() != Enums.TimePeriod.Daytime.ToString() && item.Duration.ToString() != Enums.TimePeriod.Night.ToString())
                        {
                            deviceClassDurationSettingID = item.DeviceClassDurationSettingID;
                            break;
                        }

                    }
                }
                // The ordinary same-day window, with both ends inclusive. For a window that wraps
                // midnight this test cannot match, because no time is both after the later start
                // and before the earlier end.
                if (measurementTime.Value.TimeOfDay >= item.StartTime.Value.TimeOfDay && measurementTime.Value.TimeOfDay <= item.EndTime.Value.TimeOfDay)
                {
                    if (item.Duration.ToString() != Enums.TimePeriod.Daytime.ToString() && item.Duration.ToString() != Enums.TimePeriod.Night.ToString())
                    {
                        deviceClassDurationSettingID = item.DeviceClassDurationSettingID;
                        break;
                    }
                }
            }
            return deviceClassDurationSettingID;
        }
        public static string GetStressLevelImage(double? stressLevel)
        {
            // Convert.ToString on a null double? gives the empty string, and a whole number such
            // as 3.0 gives '3'.
            string value = Convert.ToString(stressLevel);
            string imageName = string.Empty;
          
            // Only the texts '0' to '9' have their own images. Null, fractions such as 3.5,
            // negatives and values of 10 or more fall to the default, which is the same image as
            // level 0.
            switch (value)
            {
                case "0":
                    imageName = @"/Images\Img_slider0.png";
                    break;
                case "1":
                    imageName = @"/Images\Img_slider1.png";
                    break;
                case "2":
                    imageName = @"/Images\Img_slider2.png";
                    break;
                case "3":
                    imageName = @"/Images\Img_slider3.png";
                    break;
                case "4":
                    imageName = @"/Images\Img_slider4.png";
                    break;
                case "5":
                    imageName = @"/Images\Img_slider5.png";
                    break;
                case "6":
                    imageName = @"/Images\Img_slider6.png";
                    break;
                case "7":
                    imageName = @"/Images\Img_slider7.png";
                    break;
                case "8":
                    imageName = @"/Images\Img_slider8.png";
                    break;
                case "9":
                    imageName = @"/Images\Img_slider9.png";
                    break;
                default:
                    imageName = @"/Images\Img_slider0.png";
                    break;
            }
            return imageName;
        }

        /// <summary>
        /// Get Number of Days to be considered after parsing the End Date for Filter Criteria 
        /// </summary>
        /// <param name="FromDate"></param>
        /// <param name="ToDate"></param>
        /// <returns>No of days to be considered</returns>
        public static int GetDateDiff(DateTime FromDate, DateTime ToDate)
        {
            // Compares calendar dates only, so the times of day do not matter. The 10th to the
            // 17th of a month gives 7, and a FromDate after ToDate gives a negative count.
            return Convert.ToInt32(ToDate.Date.Subtract(FromDate.Date).TotalDays);
        }

        public static DateTime GetFromDate(int days, DateTime ToDate)
        {
            // Counts ToDate itself as the first day: days = 7 gives the date six days before
            // ToDate, so the range from the result to ToDate holds 7 calendar days. The time of
            // day is dropped.
            return ToDate.Date.AddDays(-(days - 1));
        }


        public static string GetFullImagePath(string imageName, Enums.ImageType imageType = Enums.ImageType.png)
        {
                 
            // The enum's ToString gives its member name, so the default yields a '.png' suffix.
            // Nothing is inserted between deviceImagePath and imageName, so that path must already
            // end with a separator.
            return GeneralDeclaration.deviceImagePath + imageName + "." + imageType;
            
        }


        public static string GetSpecificChar(string value, int occurence)
        {
            // Repeats value occurence times, so ('-', 3) gives '---'; a zero or negative count
            // gives the empty string.
            var formatedValue = string.Empty;
            for (int i = 0; i < occurence; i++)
                formatedValue += value;
            return formatedValue;
        }

        //------------------------------------------------
        // Boold Sugar Calculation based on time
        //------------------------------------------------
        public static Enums.GlucoseTimeBlocks GetMealTimingsBasedOnTime(DateTime? measurementTime)
        {
            // Seconds and milliseconds are dropped, so a reading at 08:59:45 still matches a
            // window ending at 08:59. measurementTime must have a value.
            TimeSpan measurementTimeNoSeconds = new TimeSpan(measurementTime.Value.Hour, measurementTime.Value.Minute, 0);
            // The windows come from GeneralDeclaration and are tested in meal order with inclusive
            // ends. The first match wins, so overlapping windows resolve to the earlier meal, and
            // a time outside all six windows is Bedtime.
            if (measurementTimeNoSeconds >= GeneralDeclaration.PreBreakfastStartTime && measurementTimeNoSeconds <= GeneralDeclaration.PreBreakfastEndTime)
            {
                return Enums.GlucoseTimeBlocks.Pre_Breakfast;
            }
            else if (measurementTimeNoSeconds >= GeneralDeclaration.PostBreakfastStartTime && measurementTimeNoSeconds <= GeneralDeclaration.PostBreakfastEndTime)
            {
                return Enums.GlucoseTimeBlocks.Post_Breakfast;
            }
            else if (measurementTimeNoSeconds >= GeneralDeclaration.PreLunchStartTime && measurementTimeNoSeconds <= GeneralDeclaration.PreLunchEndTime)
            {
                return Enums.GlucoseTimeBlocks.Pre_Lunch;
            }
            else if (measurementTimeNoSeconds >= GeneralDeclaration.PostLunchStartTime && measurementTimeNoSeconds <= GeneralDeclaration.PostLunchEndTime)
            {
                return Enums.GlucoseTimeBlocks.Post_Lunch;
            }
            else if (measurementTimeNoSeconds >= GeneralDeclaration.PreDinnerStartTime && measurementTimeNoSeconds <= GeneralDeclaration.PreDinnerEndTime)
            {
                return Enums.GlucoseTimeBlocks.Pre_Dinner;
            }
            else if (measurementTimeNoSeconds >= GeneralDeclaration.PostDinnerStartTime && measurementTimeNoSeconds <= GeneralDeclaration.PostDinnerEndTime)
            {
                return Enums.GlucoseTimeBlocks.Post_Dinner;
            }
            else
            {
                return Enums.GlucoseTimeBlocks.Bedtime;
            }
        }

        /// <summary>
        /// Gets the formatted value to be displayed on Measurement Overview Grid
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="format"></param>
        /// <returns></returns>
        public static string GetEmptyStringForZeroOrNull(decimal? obj, string format, bool addper = false)
        {
            string returnStr = "";
            if (!obj.HasValue)
                returnStr = "0";

            // Convert.ToDecimal on a null decimal? returns 0, so a missing value is formatted like
            // zero; with format '0.0' it becomes '0.0'.
            returnStr = Convert.ToDecimal(obj).ToString(format);

            // The percent suffix is added after a space: 12.5 with format '0.0' and addper gives
            // '12.5 %', using the culture's decimal separator.
            if (addper && returnStr != "")
                returnStr += " %";

            return returnStr;
        }

        public static string GetColorForGlucoseData(decimal SugarLevelForSettingsUnit, string unit)
        {
            string color = string.Empty;

            // The unit text is matched case-insensitively against the enum names mg_dL and mmol_L;
            // any other unit leaves the colour empty.
            if (unit.Equals(Enums.GlucoseUnit.mg_dL.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                // A value above the target end gets one colour, a value inside the inclusive
                // target range another, and a value below the start a third. With targets 70 and
                // 180, a value of 180 is inside and 181 is above.
                if (SugarLevelForSettingsUnit > Convert.ToDecimal(GeneralDeclaration.GlucoseSettingForCurrentUser.TargetEndValue_mgdl))
                {
                    color = "#ff5555";
                }
                else if ((SugarLevelForSettingsUnit >= Convert.ToDecimal(GeneralDeclaration.GlucoseSettingForCurrentUser.TargetStartValue_mgdl)) && (SugarLevelForSettingsUnit <= Convert.ToDecimal(GeneralDeclaration.GlucoseSettingForCurrentUser.TargetEndValue_mgdl)))
                {
                    color = "#55ca8a";
                }
                else if (SugarLevelForSettingsUnit < Convert.ToDecimal(GeneralDeclaration.GlucoseSettingForCurrentUser.TargetStartValue_mgdl))
                {
                    color = "#FFA500";
                }
            }
            else if (unit.Equals(Enums.GlucoseUnit.mmol_L.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                // The mmol/L targets are converted with UserMachineCultureInfo, so their settings
                // text uses the user's decimal separator; the mg/dL branch converts without a
                // culture argument.
                if (SugarLevelForSettingsUnit > Convert.ToDecimal(GeneralDeclaration.GlucoseSettingForCurrentUser.TargetEndValue_mmol, GeneralDeclaration.UserMachineCultureInfo))
                {
                    color = "#ff5555";
                }
                else if ((SugarLevelForSettingsUnit >= Convert.ToDecimal(GeneralDeclaration.GlucoseSettingForCurrentUser.TargetStartValue_mmol, GeneralDeclaration.UserMachineCultureInfo)) && (SugarLevelForSettingsUnit <= Convert.ToDecimal(GeneralDeclaration.GlucoseSettingForCurrentUser.TargetEndValue_mmol, GeneralDeclaration.UserMachineCultureInfo)))
                {
                    color = "#55ca8a";
                }
                else if (SugarLevelForSettingsUnit < Convert.ToDecimal(GeneralDeclaration.GlucoseSettingForCurrentUser.TargetStartValue_mmol, GeneralDeclaration.UserMachineCultureInfo))
                {
                    color = "#FFA500";
                }
            }
            return color;
        }

        public static Enums.GlucoseTargetsGrade GetGlucoseTargetsGrade(decimal SugarLevelForSettingsUnit, string unit)
        {
            // AboveTarget is also what an unrecognised unit returns, since neither branch runs.
            Enums.GlucoseTargetsGrade resultValue = Enums.GlucoseTargetsGrade.AboveTarget;

            if (unit.Equals(Enums.GlucoseUnit.mg_dL.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                if (SugarLevelForSettingsUnit > Convert.ToDecimal(GeneralDeclaration.GlucoseSettingForCurrentUser.TargetEndValue_mgdl))
                {
                    resultValue = Enums.GlucoseTargetsGrade.AboveTarget;
                }
                else if ((SugarLevelForSettingsUnit >= Convert.ToDecimal(GeneralDeclaration.GlucoseSettingForCurrentUser.TargetStartValue_mgdl)) && (SugarLevelForSettingsUnit <= Convert.ToDecimal(GeneralDeclaration.GlucoseSettingForCurrentUser.TargetEndValue_mgdl)))
                {
                    resultValue = Enums.GlucoseTargetsGrade.WithinTarget;
                }
                else if (SugarLevelForSettingsUnit < Convert.ToDecimal(GeneralDeclaration.GlucoseSettingForCurrentUser.TargetStartValue_mgdl))
                {
                    resultValue = Enums.GlucoseTargetsGrade.BelowTarget;
                }
            }
            else if (unit.Equals(Enums.GlucoseUnit.mmol_L.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                // Follows the same rule as GetColorForGlucoseData, with the mmol/L targets read
                // through UserMachineCultureInfo.
                if (SugarLevelForSettingsUnit > Convert.ToDecimal(GeneralDeclaration.GlucoseSettingForCurrentUser.TargetEndValue_mmol, GeneralDeclaration.UserMachineCultureInfo))
                {
                    resultValue = Enums.GlucoseTargetsGrade.AboveTarget;
                }
                else if ((SugarLevelForSettingsUnit >= Convert.ToDecimal(GeneralDeclaration.GlucoseSettingForCurrentUser.TargetStartValue_mmol, GeneralDeclaration.UserMachineCultureInfo)) && (SugarLevelForSettingsUnit <= Convert.ToDecimal(GeneralDeclaration.GlucoseSettingForCurrentUser.TargetEndValue_mmol, GeneralDeclaration.UserMachineCultureInfo)))
                {
                    resultValue = Enums.GlucoseTargetsGrade.WithinTarget;
                }
                else if (SugarLevelForSettingsUnit < Convert.ToDecimal(GeneralDeclaration.GlucoseSettingForCurrentUser.TargetStartValue_mmol, GeneralDeclaration.UserMachineCultureInfo))
                {
                    resultValue = Enums.GlucoseTargetsGrade.BelowTarget;
                }
            }
            return resultValue;
        }

        public static DateTime GetFromDateAccordingTimePeriod(Enums.TimeDuration duration, int durationCount = 1)
        {
            // Measures back from the current moment, including its time of day, not from midnight.
            DateTime dateNow = DateTime.Now;
            switch (duration)
            {
                case Enums.TimeDuration.Month:
                    // AddMonths clamps to the last valid day, so one month back from the 31st of a
                    // month that follows a 30-day month lands on the 30th.
                    return dateNow.AddMonths(-1 * (durationCount));
                case Enums.TimeDuration.Week:
                    return dateNow.AddDays(-7 * (durationCount));
                case Enums.TimeDuration.Year:
                    return dateNow.AddYears(-1 * (durationCount));
                default:
                    // Unknown durations return the current time, giving an empty range.
                    return DateTime.Now;
            }

        }

        public static void SetDates(Enums.DateSearchCriteria dateSearchCriteria, DateTime toDate, DateTime? fromDate = null)
        {
            // Comparing the enum names case-insensitively amounts to comparing the enum values.
            // Each branch writes two globals, dateSearchCriteria and iDays; an unlisted criterion
            // leaves both as they were.
            if (dateSearchCriteria.ToString().Equals(Enums.DateSearchCriteria.Week.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                GeneralDeclaration.dateSearchCriteria = Enums.DateSearchCriteria.Week.ToString();
                // Week gives 7 days, Month gives the length of the month span ending at toDate (28
                // to 31), and Year gives 365 or 366.
                GeneralDeclaration.iDays = HelperMethods.GetDateDiff(toDate.AddDays(-7), toDate);
            }
            else if (dateSearchCriteria.ToString().Equals(Enums.DateSearchCriteria.Month.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                GeneralDeclaration.dateSearchCriteria = Enums.DateSearchCriteria.Month.ToString();
                GeneralDeclaration.iDays = HelperMethods.GetDateDiff(toDate.AddMonths(-1), toDate);
            }
            else if (dateSearchCriteria.ToString().Equals(Enums.DateSearchCriteria.Year.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                GeneralDeclaration.dateSearchCriteria = Enums.DateSearchCriteria.Year.ToString();
                GeneralDeclaration.iDays = HelperMethods.GetDateDiff(toDate.AddYears(-1), toDate);
            }
            else if (dateSearchCriteria.ToString().Equals(Enums.DateSearchCriteria.SelectDate.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                GeneralDeclaration.dateSearchCriteria = Enums.DateSearchCriteria.SelectDate.ToString();
                // SelectDate counts both ends, so the 10th to the 17th gives 8 days. A null
                // fromDate converts to DateTime.MinValue, which yields a very large count.
                GeneralDeclaration.iDays = HelperMethods.GetDateDiff(Convert.ToDateTime(fromDate), Convert.ToDateTime(toDate)) + 1;
            }
        }
        public static bool CheckStringEquality(string str1, string str2)
        {
            // Null, empty and whitespace-only strings are all equal, because ConvertToString maps
            // null to empty and both sides are trimmed. The rest is an invariant-culture,
            // case-insensitive comparison, so ' Abc' equals 'aBC'.
            return string.Equals(HelperMethods.ConvertToString(str1).Trim(), HelperMethods.ConvertToString(str2).Trim(), StringComparison.InvariantCultureIgnoreCase);
        }
        public static bool CheckIfUserDetailsChanged(Patient patient, Patient patientDetail, Enums.OperationMode operationMode)
        {
            bool hasChanged = false;
            // Mutates the caller's patient object: a null DOB is replaced with DateTime.MinValue
            // before comparing.
            if (patient.DOB ==  null)
            {
                patient.DOB = DateTime.MinValue;
            }
            try
            {
                // In Add mode only patientDetail, the form state, is examined; patient is not
                // compared.
                if (operationMode == Enums.OperationMode.Add)
                {
                    // A new profile counts as unchanged only while every field still holds its
                    // form default. Female (2) is taken as the default gender here.
                    if (string.IsNullOrEmpty(patientDetail.FirstName) && string.IsNullOrEmpty(patientDetail.LastName) && patientDetail.Gender == (int)Enums.Gender.Female && string.IsNullOrEmpty(patientDetail.Street) && string.IsNullOrEmpty(patientDetail.City) && string.IsNullOrEmpty(patientDetail.Zipcode) 
                    && HelperMethods.CheckStringEquality(patientDetail.OnlineStorageMedium, "None") && patientDetail.DOB == DateTime.MinValue 
                    && patientDetail.HeightFeet == 0 
                    && patientDetail.HeightInch == 0 
                    && patientDetail.HeightCm == 0 
                    && patientDetail.UserRoles.Count(r => r.IsSelected == true) == 0)
                    {
                        hasChanged = false;
                    }
                    else
                    {
                        hasChanged = true;
                    }
                }
                else
                {
                    if (patientDetail != null)
                    {
                        // Edit mode checks fields in nested groups and reports a change as soon as
                        // one group differs. Text fields go through CheckStringEquality, so case
                        // and surrounding spaces are ignored. Gender.Value throws when either
                        // Gender is null, and the catch logs and rethrows.
                        if ((HelperMethods.CheckStringEquality(patient.FirstName, patientDetail.FirstName)) && (HelperMethods.CheckStringEquality(patient.LastName, patientDetail.LastName)) && (patient.Gender.Value == patientDetail.Gender.Value) && (HelperMethods.CheckStringEquality(patient.Street, patientDetail.Street)))
                        {
                            if ((HelperMethods.CheckStringEquality(patient.City, patientDetail.City)) && (HelperMethods.CheckStringEquality(patient.Zipcode, patientDetail.Zipcode)) && (HelperMethods.CheckStringEquality(patient.UserLevel, patientDetail.UserLevel)))
                            {
                                // An empty storage medium on the stored patient is read as 'None',
                                // matching the form's default for a new profile.
                                if ((HelperMethods.CheckStringEquality(patient.OnlineStorageMedium.ToString() == string.Empty ? "None" : patient.OnlineStorageMedium.ToString(), patientDetail.OnlineStorageMedium)))
                                {
                                    // All six height values must be present and the number of
                                    // selected roles must match; otherwise the profile counts as
                                    // changed.
                                    if (patient.HeightFeet != null && patientDetail.HeightFeet != null && patient.HeightInch != null && patientDetail.HeightInch != null && patient.HeightCm != null && patientDetail.HeightCm != null && patient.UserRoles.Count(r => r.IsSelected == true) == patientDetail.UserRoles.Count(r => r.IsSelected == true))
                                    {
                                        hasChanged = false;

                                        // Height is compared in the unit shown. With MetricFormat
                                        // 'Imperial', feet and inches must match and centimetres
                                        // are ignored; in any other format centimetres must match
                                        // and feet and inches are ignored. DOB is compared
                                        // exactly, including its time.
                                        if (!(patient.DOB == patientDetail.DOB && (patient.HeightFeet.Value == patientDetail.HeightFeet.Value || !(CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))) && (patient.HeightCm.Value == patientDetail.HeightCm.Value || CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial")) && (patient.HeightInch.Value == patientDetail.HeightInch.Value || !(CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial")))))
                                        {
                                            hasChanged = true;
                                        }
                                    }
                                    else
                                    {
                                        hasChanged = true;
                                    }
                                }
                                else
                                {
                                    hasChanged = true;
                                }
                            }
                            else
                            {
                                hasChanged = true;
                            }
                        }
                        else
                        {
                            hasChanged = true;
                        }

                    }
                    else
                    {
                        hasChanged = true;
                    }
                }
                return hasChanged;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // The bare throw rethrows after logging and keeps the original stack trace.
                throw;
            }
        }
        /// <summary>
        /// Reports whether the device selection or the time windows differ between the stored state
        /// and the form.
        /// </summary>
        public static bool CheckIfBPSettingChanged(List<UserDevices> devicesList, List<UserDevices> UDList, List<int> DeviceLists, List<DeviceClassDurationSettings> deviceClassDurationSettings, List<DeviceClassDurationSettings> currentDeviceClassDurationSettings)
        {
            bool hasChanged = false;
            try
            {
                // Devices are compared by position, so both lists must be in the same order; a
                // different length counts as changed.
                if (devicesList != null && devicesList.Count == UDList.Count)
                {
                    for (int i = 0; i < devicesList.Count; i++)
                    {
                        // A pair matches only if DeviceId and UserOnDevice are non-null on both
                        // sides and DeviceId, IsSelected, IsDefault and UserOnDevice are all
                        // equal. The first mismatch ends the loop.
                        if (!(devicesList[i].DeviceId != null && UDList[i].DeviceId != null && devicesList[i].UserOnDevice != null && UDList[i].UserOnDevice != null
                        && devicesList[i].DeviceId == UDList[i].DeviceId && devicesList[i].IsSelected == UDList[i].IsSelected && devicesList[i].IsDefault == UDList[i].IsDefault && devicesList[i].UserOnDevice == UDList[i].UserOnDevice))
                        {
                            hasChanged = true;
                            break;
                        }
                    }
                }
                else
                {
                    hasChanged = true;
                }
                // A devicesList whose length differs from DeviceLists also counts as changed.
                if (!(devicesList.Count == DeviceLists.Count))
                {
                    hasChanged = true;
                }
                foreach (var item in deviceClassDurationSettings)
                {
                    // Each original window is looked up by Duration name, ignoring case. Every
                    // name must exist in currentDeviceClassDurationSettings; otherwise result is
                    // null and the next line throws, and the catch logs and rethrows.
                    var result = currentDeviceClassDurationSettings.Where(i => i.Duration.Equals(item.Duration, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();

                    // Start and end are compared by TimeOfDay only, so the date part of the stored
                    // times does not matter.
                    if (!(result.StartTime.Value.TimeOfDay == item.StartTime.Value.TimeOfDay && result.EndTime.Value.TimeOfDay == item.EndTime.Value.TimeOfDay))
                    {
                        hasChanged = true;
                        break;
                    }
                }
                return hasChanged;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // The catch logs to the application error log and rethrows, so callers still see
                // the failure.
                throw;
            }
        }
        /// <summary>
        /// Makes the same device and window checks as CheckIfBPSettingChanged, and also compares
        /// the glucose display unit and targets against
        /// GeneralDeclaration.GlucoseSettingForCurrentUser.
        /// </summary>
        public static bool CheckIfGlucoseSettingChanged(List<UserDevices> devicesList, List<UserDevices> UDList, List<int> DeviceLists, List<DeviceClassDurationSettings> deviceClassDurationSettings, List<DeviceClassDurationSettings> currentDeviceClassDurationSettings, GlucoseSettings glucoseSettings)
        {
            bool hasChanged = false;
            try
            {
                if (devicesList != null && devicesList.Count == UDList.Count)
                {
                    for (int i = 0; i < devicesList.Count; i++)
                    {
                        if (!(devicesList[i].DeviceId != null && UDList[i].DeviceId != null && devicesList[i].UserOnDevice != null && UDList[i].UserOnDevice != null
                        && devicesList[i].DeviceId == UDList[i].DeviceId && devicesList[i].IsSelected == UDList[i].IsSelected && devicesList[i].IsDefault == UDList[i].IsDefault && devicesList[i].UserOnDevice == UDList[i].UserOnDevice))
                        {
                            hasChanged = true;
                            break;
                        }
                    }
                }
                else
                {
                    hasChanged = true;
                }
                if (!(devicesList.Count == DeviceLists.Count))
                {
                    hasChanged = true;
                }
                foreach (var item in deviceClassDurationSettings)
                {
                    // Here the Duration lookup uses ==, which is case-sensitive, unlike the
                    // ignore-case lookup in CheckIfBPSettingChanged.
                    var result = currentDeviceClassDurationSettings.Where(i => i.Duration == item.Duration).FirstOrDefault();

                    var resultStartTime = result.StartTime.Value;
                    var itemStartTime = item.StartTime.Value;

                    // Times are compared as ToShortTimeString text in the current culture, which
                    // usually omits seconds, so 07:00:00 and 07:00:30 count as the same.
                    if (!(result.StartTime.Value.ToShortTimeString() == item.StartTime.Value.ToShortTimeString() && result.EndTime.Value.ToShortTimeString() == item.EndTime.Value.ToShortTimeString()))
                    {
                        hasChanged = true;
                        break;
                    }
                }
                // A different display unit is a change by itself. With the same unit, only that
                // unit's target pair is compared, so a change to the other unit's targets alone is
                // not reported.
                if (glucoseSettings.DisplayUnit.Equals(GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (glucoseSettings.DisplayUnit.Equals(Enums.GlucoseUnit.mg_dL.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (!(glucoseSettings.TargetStartValue_mgdl == GeneralDeclaration.GlucoseSettingForCurrentUser.TargetStartValue_mgdl && glucoseSettings.TargetEndValue_mgdl == GeneralDeclaration.GlucoseSettingForCurrentUser.TargetEndValue_mgdl))
                            hasChanged = true;
                    }
                    else if (glucoseSettings.DisplayUnit.Equals(Enums.GlucoseUnit.mmol_L.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (!(glucoseSettings.TargetStartValue_mmol == GeneralDeclaration.GlucoseSettingForCurrentUser.TargetStartValue_mmol && glucoseSettings.TargetEndValue_mmol == GeneralDeclaration.GlucoseSettingForCurrentUser.TargetEndValue_mmol))
                            hasChanged = true;
                    }

                }
                else
                {
                    hasChanged = true;
                }
                return hasChanged;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                throw;
            }
        }
        /// <summary>
        /// Device-only variant of the setting checks: a positional comparison against UDList plus
        /// the length check against DeviceLists.
        /// </summary>
        public static bool CheckIfScaleDeviceSelectionChanged(List<UserDevices> devicesList, List<UserDevices> UDList, List<int> DeviceLists)
        {
            bool hasChanged = false;
            try
            {
                if (devicesList != null && devicesList.Count == UDList.Count)
                {
                    for (int i = 0; i < devicesList.Count; i++)
                    {
                        if (!(devicesList[i].DeviceId != null && UDList[i].DeviceId != null && devicesList[i].UserOnDevice != null && UDList[i].UserOnDevice != null
                        && devicesList[i].DeviceId == UDList[i].DeviceId && devicesList[i].IsSelected == UDList[i].IsSelected && devicesList[i].IsDefault == UDList[i].IsDefault && devicesList[i].UserOnDevice == UDList[i].UserOnDevice))
                        {
                            hasChanged = true;
                            break;
                        }
                    }
                }
                else
                {
                    hasChanged = true;
                }
                if (!(devicesList.Count == DeviceLists.Count))
                    hasChanged = true;

                return hasChanged;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                throw;
            }
        }
        /// <summary>
        /// Adds the user's goal, weight and stride values, compared with
        /// GeneralDeclaration.ASSettingForCurrentUser, to the device checks.
        /// </summary>
        public static bool CheckIfASSettingsChanged(List<UserDevices> devicesList, List<UserDevices> UDList, List<int> DeviceLists, ASSettings activitySensorSetting)
        {
            bool hasChanged = false;
            try
            {
                if (devicesList != null && devicesList.Count == UDList.Count)
                {
                    for (int i = 0; i < devicesList.Count; i++)
                    {
                        if (!(devicesList[i].DeviceId != null && UDList[i].DeviceId != null && devicesList[i].UserOnDevice != null && UDList[i].UserOnDevice != null
                        && devicesList[i].DeviceId == UDList[i].DeviceId && devicesList[i].IsSelected == UDList[i].IsSelected && devicesList[i].IsDefault == UDList[i].IsDefault && devicesList[i].UserOnDevice == UDList[i].UserOnDevice))
                        {
                            hasChanged = true;
                            break;
                        }
                    }
                }
                else
                {
                    hasChanged = true;
                }
                if (!(devicesList.Count == DeviceLists.Count))
                    hasChanged = true;

                // Weight is compared after truncation to int, so 70.9 and 70.1 count as equal
                // while 70.9 and 71.0 differ. WeightKg must be non-null on both sides, since
                // .Value throws on null.
                if (!(activitySensorSetting.GoalSteps == GeneralDeclaration.ASSettingForCurrentUser.GoalSteps && (int)activitySensorSetting.WeightKg.Value == (int)GeneralDeclaration.ASSettingForCurrentUser.WeightKg.Value && activitySensorSetting.StrideRunCM == GeneralDeclaration.ASSettingForCurrentUser.StrideRunCM && activitySensorSetting.StrideWalkCM == GeneralDeclaration.ASSettingForCurrentUser.StrideWalkCM))
                    hasChanged = true;

                return hasChanged;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                throw;
            }
        }
        public static bool CheckIfSettingsChanged(Settings setting, Settings settingDetail)
        {
            bool hasChanged = false;
            try
            {
                // If either argument is null, nothing is compared and the result is false.
                if (setting != null && settingDetail != null)
                {
                    // Language, DateFormat, TimeFormat, MetricFormat and IsAutomaticUpdateCheck
                    // are compared in that order, case-insensitively and trimmed, and the first
                    // difference decides.
                    if (HelperMethods.CheckStringEquality(setting.Language, settingDetail.Language))
                    {
                        if (HelperMethods.CheckStringEquality(setting.DateFormat, settingDetail.DateFormat))
                        {
                            if (HelperMethods.CheckStringEquality(setting.TimeFormat, settingDetail.TimeFormat))
                            {
                                if (HelperMethods.CheckStringEquality(setting.MetricFormat, settingDetail.MetricFormat))
                                {
                                    if (HelperMethods.CheckStringEquality(setting.IsAutomaticUpdateCheck.ToString(), settingDetail.IsAutomaticUpdateCheck.ToString()))
                                    {
                                        hasChanged = false;
                                    }
                                    else
                                    {
                                        hasChanged = true;
                                    }
                                }
                                else
                                {
                                    hasChanged = true;
                                }
                            }
                            else
                            {
                                hasChanged = true;
                            }
                        }
                        else
                        {
                            hasChanged = true;
                        }
                    }
                    else
                    {
                        hasChanged = true;
                    }
                }
                return hasChanged;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                throw ex;
            }
        }
        public static bool CheckIfBPMeasurementChanged(Measurements measure, Measurements measurement, string operationMode)
        {
            bool hasChanged = false;
            try
            {
                if (measure != null && measurement != null)
                {
                    // operationMode is compared as text, ignoring case, with the Add member's
                    // name; any other text is treated as an edit.
                    if (HelperMethods.CheckStringEquality(operationMode, Enums.OperationMode.Add.ToString()))
                    {
                        // A new reading counts as unchanged only while every field holds the empty
                        // form default: zeros, both flags false, DateTime.MinValue for date and
                        // time, IncludeInGraph true and no comment. A null Systolic, Diastolic or
                        // Pulse does not equal 0 here, so it counts as a change.
                        if (measurement.Systolic == 0 && measurement.Diastolic == 0 && measurement.Pulse == 0 && measurement.HeartRhythmDisturbance == false && measurement.RestIndicator == false && measurement.MeasurementDate == DateTime.MinValue && measurement.MeasurementTime == DateTime.MinValue && measurement.IncludeInGraph && string.IsNullOrEmpty(measurement.Comment))
                        {
                            hasChanged = false;
                        }
                        else
                        {
                            hasChanged = true;
                        }
                    }
                    else
                    {
                        // TimeSpan text is hh:mm:ss, so taking six characters and adding '00'
                        // zeroes the seconds: a stored 14:05:37 becomes '14:05:00'. The form's
                        // time is used as is, so it matches only when its seconds are zero.
                        string duration1 = measure.MeasurementTime.Value.TimeOfDay.ToString().Substring(0, 6) + "00";
                        string duration2 = measurement.MeasurementTime.Value.TimeOfDay.ToString();

                        // In the first gate, both dates and both flag values must be present,
                        // StressLevel must be non-null on both sides although its value is not
                        // compared, and IncludeInGraph and the comment must match.
                        if (measure.MeasurementDate != null && measurement.MeasurementDate != null && duration1 == duration2 && measure.StressLevel != null && measurement.StressLevel != null && measure.IncludeInGraph == measurement.IncludeInGraph && measure.HeartRhythmDisturbance != null && measurement.HeartRhythmDisturbance != null && measure.RestIndicator != null && measurement.RestIndicator != null && HelperMethods.CheckStringEquality(measure.Comment, measurement.Comment))
                        {
                            // The second gate compares the date, the time and the three readings
                            // with both flags exactly; .Value throws if a reading is null, and the
                            // catch logs and rethrows.
                            if (measurement.MeasurementDate == measure.MeasurementDate && duration1 == duration2 && measure.Systolic.Value == measurement.Systolic.Value && measure.Diastolic.Value == measurement.Diastolic.Value && measure.Pulse.Value == measurement.Pulse.Value && measure.HeartRhythmDisturbance.Value == measurement.HeartRhythmDisturbance.Value && measurement.RestIndicator.Value == measure.RestIndicator.Value)
                            {
                                hasChanged = false;
                            }
                            else
                            {
                                hasChanged = true;
                            }
                        }
                        else
                        {
                            hasChanged = true;
                        }
                    }

                }
                return hasChanged;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                throw ex;
            }
        }
        public static bool CheckIfPulseOximeterMeasurementChanged(PulseOximeter measure, PulseOximeter measurement, string operationMode)
        {
            bool hasChanged = false;
            try
            {
                if (measure != null && measurement != null)
                {
                    if (HelperMethods.CheckStringEquality(operationMode, Enums.OperationMode.Add.ToString()))
                    {
                        // In Add mode, a reading counts as unchanged only while the form still
                        // holds zeros, DateTime.MinValue dates and times, IncludeInGraph true and
                        // no comment.
                        if (measurement.SPO2MinVal == 0 && measurement.SPO2MaxVal == 0 && measurement.SPO2AvgVal == 0 && measurement.PulseAvgVal == 0 && measurement.StartDate == DateTime.MinValue && measurement.StartTime == DateTime.MinValue && measurement.EndTime == DateTime.MinValue && measurement.IncludeInGraph == true && string.IsNullOrEmpty(measurement.Comment))
                        {
                            hasChanged = false;
                        }
                        else
                        {
                            hasChanged = true;
                        }
                    }
                    else
                    {
                    string duration1 = measure.StartDate.TimeOfDay.ToString().Substring(0, 6) + "00";
                    string duration2 = measurement.MeasurementTime.Value.TimeOfDay.ToString();
                    // Start and end times are compared as HH:mm text, so differences in seconds
                    // are ignored.
                    string startTime = measurement.StartTime.ToString("HH:mm");
                    string startTimeFromMeasure = measure.StartTime.ToString("HH:mm");
                    string endTime = measurement.EndTime.ToString("HH:mm");
                    string endTimeFromMeasure = measure.EndTime.ToString("HH:mm");
                    var startDate = measure.StartDate;
                        if (measurement.MeasurementDate != null && measure.IncludeInGraph == measurement.IncludeInGraph && (HelperMethods.CheckStringEquality(measure.Comment, measurement.Comment)))
                        {
                            // StartDate is compared exactly, including time, along with the four
                            // SpO2 and pulse values; any difference marks a change.
                            if (measure.StartDate != measurement.StartDate || measure.SPO2MinVal != measurement.SPO2MinVal || measure.SPO2MaxVal != measurement.SPO2MaxVal || measure.SPO2AvgVal != measurement.SPO2AvgVal || measure.PulseAvgVal != measurement.PulseAvgVal || measure.StartDate != measurement.StartDate || startTimeFromMeasure != startTime || endTimeFromMeasure != endTime)
                            {
                                hasChanged = true;
                            }
                            else
                            {
                                hasChanged = false;
                            }
                        }
                        else
                        {
                            hasChanged = true;
                        }
                    }

                }
                return hasChanged;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                throw ex;
            }
        }
        public static bool CheckIfPulseMeasurementChanged(PulseMeasurements measure, PulseMeasurements measurement, string operationMode)
        {
            bool hasChanged = false;
            try
            {
                if (measure != null && measurement != null)
                {
                    if (HelperMethods.CheckStringEquality(operationMode, Enums.OperationMode.Add.ToString()))
                    {
                        // In Add mode, a reading counts as unchanged only while all four pulse
                        // values are zero, the date and times are DateTime.MinValue,
                        // IncludeInGraph is true and there is no comment.
                        if (measurement.PulseMin == 0 && measurement.PulseMax == 0 && measurement.PulseAverage == 0 && measurement.RestingHeartRate == 0 && measurement.MeasurementDate == DateTime.MinValue && measurement.StartTime == DateTime.MinValue && measurement.EndTime == DateTime.MinValue && measurement.IncludeInGraph == true && string.IsNullOrEmpty(measurement.Comment))
                        {
                            hasChanged = false;
                        }
                        else
                        {
                            hasChanged = true;
                        }
                    }
                    else
                    {
                        string duration1 = measure.MeasurementDate.TimeOfDay.ToString().Substring(0, 6) + "00";
                        // The form's StartTime and both EndTimes are reduced to HH:mm, so only
                        // hours and minutes are compared for the times.
                        string duration2 = measurement.StartTime.ToString("HH:mm");
                        string startTimeFromMeasure = measure.StartTime.ToString("HH:mm");
                        string endTime = measurement.EndTime.ToString("HH:mm");
                        string endTimeFromMeasure = measure.EndTime.ToString("HH:mm");
                        var startDate = measurement.MeasurementDate;
                        if (measure.IncludeInGraph == measurement.IncludeInGraph && (HelperMethods.CheckStringEquality(measure.Comment, measurement.Comment)))
                        {
                            // MeasurementDate is compared exactly, including its time, together
                            // with the four pulse values.
                            if (measure.MeasurementDate != measurement.MeasurementDate || measure.PulseMin != measurement.PulseMin || measure.PulseMax != measurement.PulseMax || measure.PulseAverage != measurement.PulseAverage || measure.RestingHeartRate != measurement.RestingHeartRate || startTimeFromMeasure != duration2 || endTimeFromMeasure != endTime)
                            {
                                hasChanged = true;
                            }
                            else
                            {
                                hasChanged = false;
                            }
                        }
                        else
                        {
                            hasChanged = true;
                        }
                    }

                }
                return hasChanged;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                throw ex;
            }
        }
        public static bool CheckIfSleepMeasurementChanged(SleepMaster measure, SleepMaster measurement, string operationMode)
        {
            bool hasChanged = false;
            try
            {
                if (measure != null && measurement != null)
                {
                    if (HelperMethods.CheckStringEquality(operationMode, Enums.OperationMode.Add.ToString()))
                    {
                        // A new sleep record counts as unchanged only with zero TotalSleep and
                        // Awake, a DateTime.MinValue date, IncludeInGraph true and no comment.
                        if (measurement.TotalSleep == 0 && measurement.Awake == 0 && measurement.Date == DateTime.MinValue && measurement.IncludeInGraph && string.IsNullOrEmpty(measurement.Comment))
                        {
                            hasChanged = false;
                        }
                        else
                        {
                            hasChanged = true;
                        }
                    }
                    else
                    {
                        if (measure.Date != null && measurement.Date != null && measure.IncludeInGraph == measurement.IncludeInGraph && HelperMethods.CheckStringEquality(measure.Comment, measurement.Comment))
                        {
                            // Date is compared exactly. TotalSleep and Awake use .Value, which
                            // throws on null, and the catch logs and rethrows.
                            if (measurement.Date == measure.Date && measure.TotalSleep.Value == measurement.TotalSleep.Value && measure.Awake.Value == measurement.Awake.Value)
                            {
                                hasChanged = false;
                            }
                            else
                            {
                                hasChanged = true;
                            }
                        }
                        else
                        {
                            hasChanged = true;
                        }
                    }

                }
                return hasChanged;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                throw ex;
            }
        }
        public static bool CheckIfScaleMeasurementChanged(ScaleMeasurement measure, ScaleMeasurement measurement, string operationMode)
        {
            bool hasChanged = false;
            try
            {
                if (measure != null && measurement != null)
                {
                    if (HelperMethods.CheckStringEquality(operationMode, Enums.OperationMode.Add.ToString()))
                    {
                        // In Add mode, every body value must be zero, the date must be
                        // DateTime.MinValue and the time of day midnight. GetValueOrDefault turns
                        // a null time into DateTime.MinValue, so a missing time also passes.
                        if (measurement.WeightKg == 0 && measurement.BodyFatPct == 0 && measurement.BodyFatPctUpper == 0 && measurement.BodyFatPctLower == 0 && measurement.WaterPct == 0 && measurement.MusclePct == 0 && measurement.MusclePctUpper == 0 && measurement.MusclePctLower == 0 && measurement.BoneMassKg == 0 && measurement.BMI == 0 && measurement.BMRKCal == 0 && measurement.AMRKCal == 0 && measurement.ActivityGrade == 0 && measurement.MeasurementDate == DateTime.MinValue && measurement.MeasurementTime.GetValueOrDefault().TimeOfDay == DateTime.MinValue.TimeOfDay && measurement.IncludeInGraph && string.IsNullOrEmpty(measurement.Comment))
                        {
                            hasChanged = false;
                        }
                        else
                        {
                            hasChanged = true;
                        }
                    }
                    else
                    {
                        // The first gate requires exact equality for the date, the time of day,
                        // the graph flag, the activity grade, the comment and the percentage and
                        // bone values, with GetValueOrDefault treating null as 0. WeightKg is only
                        // required to be non-null here.
                        if (measure.MeasurementDate == measurement.MeasurementDate && measure.MeasurementTime.GetValueOrDefault().TimeOfDay == measurement.MeasurementTime.GetValueOrDefault().TimeOfDay && measure.IncludeInGraph == measurement.IncludeInGraph && measure.WeightKg != null && measurement.WeightKg != null && measure.BodyFatPct.GetValueOrDefault() == measurement.BodyFatPct.GetValueOrDefault() && measure.BodyFatPctUpper.GetValueOrDefault() == measurement.BodyFatPctUpper.GetValueOrDefault() && measure.BodyFatPctLower.GetValueOrDefault() == measurement.BodyFatPctLower.GetValueOrDefault() && measure.WaterPct.GetValueOrDefault() == measurement.WaterPct.GetValueOrDefault() && measure.MusclePct.GetValueOrDefault() == measurement.MusclePct.GetValueOrDefault() && measure.MusclePctUpper.GetValueOrDefault() == measurement.MusclePctUpper.GetValueOrDefault() && measure.MusclePctLower.GetValueOrDefault() == measurement.MusclePctLower.GetValueOrDefault() && measure.BoneMassKg.GetValueOrDefault() == measurement.BoneMassKg.GetValueOrDefault() && measure.ActivityGrade == measurement.ActivityGrade && HelperMethods.CheckStringEquality(measure.Comment, measurement.Comment))
                        {
                            // The second gate rounds to one decimal place. The percentages already
                            // matched exactly, so only WeightKg's rounding can change the outcome:
                            // 70.04 and 70.0 both round to 70.0 and count as unchanged, while
                            // 70.06 rounds to 70.1 and counts as changed. BMI, BMRKCal and AMRKCal
                            // are checked only in Add mode.
                            if (Math.Round(measure.WeightKg.Value, 1) != Math.Round(measurement.WeightKg.Value, 1) || Math.Round(measure.BodyFatPct.GetValueOrDefault(), 1) != Math.Round(measurement.BodyFatPct.GetValueOrDefault(), 1) || Math.Round(measure.BodyFatPctUpper.GetValueOrDefault(), 1) != Math.Round(measurement.BodyFatPctUpper.GetValueOrDefault(), 1) || Math.Round(measure.BodyFatPctLower.GetValueOrDefault(), 1) != Math.Round(measurement.BodyFatPctLower.GetValueOrDefault(), 1) || Math.Round(measure.WaterPct.GetValueOrDefault(), 1) != Math.Round(measurement.WaterPct.GetValueOrDefault(), 1) || Math.Round(measure.MusclePct.GetValueOrDefault(), 1) != Math.Round(measurement.MusclePct.GetValueOrDefault(), 1) || Math.Round(measure.MusclePctUpper.GetValueOrDefault(), 1) != Math.Round(measurement.MusclePctUpper.GetValueOrDefault(), 1) || Math.Round(measure.MusclePctLower.GetValueOrDefault(), 1) != Math.Round(measurement.MusclePctLower.GetValueOrDefault(), 1) || measure.ActivityGrade != measurement.ActivityGrade)
                            {
                                hasChanged = true;
                            }
                            else
                            {
                                hasChanged = false;
                            }
                        }
                        else
                        {
                            hasChanged = true;
                        }
                    }

                }
                return hasChanged;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                throw ex;
            }
        }
        public static bool CheckIfMedicationChanged(Medication medication, Medication medicationData, string operationMode)
        {
            bool hasChanged = false;
            try
            {
                if (medication != null && medicationData != null)
                {
                    // Unlike most checks here, the mode text is compared with ==, so it must match
                    // the enum name's case exactly. A mode that is neither Add nor Edit leaves the
                    // result false.
                    if (operationMode == Enums.OperationMode.Add.ToString())
                    {
                        // Strength and Dose must be 0 and every text field empty for a new entry
                        // to count as unchanged.
                        if (string.IsNullOrEmpty(medicationData.MedicationName) && medicationData.Strength == 0 && string.IsNullOrEmpty(medicationData.StrengthUnit) && medicationData.Dose == 0 && string.IsNullOrEmpty(medicationData.DoseUnit) && string.IsNullOrEmpty(medicationData.HowTaken) && string.IsNullOrEmpty(medicationData.HowOftenTaken) && string.IsNullOrEmpty(medicationData.ReasonForTaking) && string.IsNullOrEmpty(medicationData.Note))
                        {
                            hasChanged = false;
                        }
                        else
                        {
                            hasChanged = true;
                        }
                    }
                    else if (operationMode == Enums.OperationMode.Edit.ToString())
                    {
                        // Strength and Dose are compared exactly, and the seven text fields go
                        // through CheckStringEquality, which ignores case and surrounding spaces.
                        if (!(HelperMethods.CheckStringEquality(medication.MedicationName, medicationData.MedicationName) && medication.Dose == medicationData.Dose && medication.Strength == medicationData.Strength && HelperMethods.CheckStringEquality(medication.DoseUnit, medicationData.DoseUnit) && HelperMethods.CheckStringEquality(medication.StrengthUnit, medicationData.StrengthUnit) && HelperMethods.CheckStringEquality(medication.HowTaken, medicationData.HowTaken) && HelperMethods.CheckStringEquality(medication.HowOftenTaken, medicationData.HowOftenTaken) && HelperMethods.CheckStringEquality(medication.ReasonForTaking, medicationData.ReasonForTaking) && HelperMethods.CheckStringEquality(medication.Note, medicationData.Note)))
                        {
                            hasChanged = true;
                        }
                        else
                        {
                            hasChanged = false;
                        }
                    }
                }
                return hasChanged;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                throw ex;
            }
        }
        public static bool CheckIfASMeasurementChanged(ASMeasurementDetails measure, ASMeasurementDetails asDetails, string operationMode)
        {
            bool hasChanged = false;
            try
            {
                // The Add check reads asDetails without a null test, so asDetails must not be null
                // in Add mode.
                if (HelperMethods.CheckStringEquality(operationMode, Enums.OperationMode.Add.ToString()))
                {
                    // A new entry counts as unchanged only while the date and time are
                    // DateTime.MinValue, both durations and both step counts are zero,
                    // IncludeInGraph is true and there is no comment.
                    if (asDetails.MeasurementDate == DateTime.MinValue && asDetails.MeasurementTime == DateTime.MinValue && asDetails.NormalDuration == 0 && asDetails.IntensiveDuration == 0 && asDetails.StepRun == 0 && asDetails.StepWalked == 0 && asDetails.IncludeInGraph == true && string.IsNullOrEmpty(asDetails.Comment))
                    {
                        hasChanged = false;
                    }
                    else
                    {
                        hasChanged = true;
                    }
                }
                else
                {
                    if (measure != null && asDetails != null)
                    {
                        // Follows the same seconds rule as the blood pressure check: the stored
                        // time is cut to hh:mm:00 and must equal the form's full time-of-day text.
                        string duration1 = measure.MeasurementTime.Value.TimeOfDay.ToString().Substring(0, 6) + "00";
                        string duration2 = asDetails.MeasurementTime.Value.TimeOfDay.ToString();

                        // Durations are read with .Value and throw when null; the steps, graph
                        // flag and comment must also match. A null measure or asDetails in edit
                        // mode leaves the result false.
                        if (measure.MeasurementDate == asDetails.MeasurementDate && duration1 == duration2 && (measure.NormalDuration.Value == asDetails.NormalDuration.Value && measure.IntensiveDuration.Value == asDetails.IntensiveDuration.Value) && measure.IncludeInGraph == asDetails.IncludeInGraph && measure.StepWalked == asDetails.StepWalked && measure.StepRun == asDetails.StepRun && HelperMethods.CheckStringEquality(measure.Comment, asDetails.Comment))
                        {
                            hasChanged = false;
                        }
                        else
                        {
                            hasChanged = true;
                        }
                    }
                }

                return hasChanged;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                throw ex;
            }
        }
        public static bool CheckIfGlucoseMeasurementChanged(GlucoseMeasurement measure, GlucoseMeasurement measurement, string operationMode)
        {
            bool hasChanged = false;
            try
            {

                // Add mode needs no null test on measure, but measurement must not be null.
                if (HelperMethods.CheckStringEquality(operationMode, Enums.OperationMode.Add.ToString()))
                {
                    // A new reading is unchanged only while it has the default date and time, zero
                    // levels, zero Marking and duration ID, IncludeInGraph true, no comment, and a
                    // Unit equal to the current user's display unit.
                    if (measurement.MeasurementDate == DateTime.MinValue && measurement.MeasurementTime == DateTime.MinValue && measurement.SugarLevelMgDL == 0 && measurement.SugarLevelMMOLL == 0 && measurement.Marking == 0 && measurement.Unit == GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit && measurement.DeviceClassDurationSettingId == 0 && measurement.IncludeInGraph == true && string.IsNullOrEmpty(measurement.Comment))
                    {
                        hasChanged = false;
                    }
                    else
                    {
                        hasChanged = true;
                    }
                }
                else
                {
                    if (measure != null && measurement != null)
                    {
                        // The stored time is trimmed to hh:mm:00, as in the other measurement
                        // checks.
                        string duration1 = measure.MeasurementTime.Value.TimeOfDay.ToString().Substring(0, 6) + "00";
                        string duration2 = measurement.MeasurementTime.Value.TimeOfDay.ToString();

                        // The sugar level is compared exactly in the unit the form reads it in; the
                        // other unit is converted from it and may differ from the stored value by
                        // rounding. For example, 5.2 and 5.9 mmol/L differ.
                        if (measure.MeasurementDate == measurement.MeasurementDate && duration1 == duration2 && (measurement.Unit == Enums.GlucoseUnit.mg_dL.ToString() ? measure.SugarLevelMgDL == measurement.SugarLevelMgDL : measure.SugarLevelMMOLL == measurement.SugarLevelMMOLL) && measure.IncludeInGraph == measurement.IncludeInGraph && measure.DeviceClassDurationSettingId == measurement.DeviceClassDurationSettingId && measure.Marking == measurement.Marking && HelperMethods.CheckStringEquality(measure.Comment, measurement.Comment))
                        {
                            hasChanged = false;
                        }
                        else
                        {
                            hasChanged = true;
                        }
                    }
                }
                return hasChanged;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                throw ex;
            }
        }
        public static bool CheckIfTargetWeightChanged(UserTargetWeight weight, UserTargetWeight targetWeight, string operationMode)
        {
            bool hasChanged = false;
            try
            {
                if (weight != null && targetWeight != null)
                {
                    if (HelperMethods.CheckStringEquality(operationMode, Enums.OperationMode.Add.ToString()))
                    {
                        // TargetStartDate is expected to be today's date for a new target; the
                        // other fields must be zero, DateTime.MinValue or empty.
                        if (targetWeight.TargetDate == DateTime.MinValue && targetWeight.TargetStartDate.Date == DateTime.Now.Date && targetWeight.TargetWeightKg == 0 && targetWeight.CurrentWeightKg == 0 && string.IsNullOrEmpty(targetWeight.Comment))
                        {
                            hasChanged = false;
                        }
                        else
                        {
                            hasChanged = true;
                        }
                    }
                    else
                    {
                        // In edit mode only the comment is compared; changes to dates or weights
                        // are not reported here.
                        if (!(HelperMethods.CheckStringEquality(weight.Comment, targetWeight.Comment)))
                        {
                            hasChanged = true;
                        }
                        else
                        {
                            hasChanged = false;
                        }
                    }

                }
                return hasChanged;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                throw ex;
            }
        }
        public static bool CheckIfWHRChanged(UserWHRManagement whr, UserWHRManagement userWHR, string operationMode)
        {
            bool hasChanged = false;
            try
            {
                if (whr != null && userWHR != null)
                {
                    if (HelperMethods.CheckStringEquality(operationMode, Enums.OperationMode.Add.ToString()))
                    {
                        // In Add mode, a default date and time, zero waist, hip and WHR values and
                        // no comment count as unchanged.
                        if (userWHR.MeasurementDate == DateTime.MinValue && userWHR.MeasurementTime == DateTime.MinValue && userWHR.WaistCircumferenceCm == 0 && userWHR.HipCircumferenceCm == 0 && userWHR.WHR == 0 && string.IsNullOrEmpty(userWHR.Comment))
                        {
                            hasChanged = false;
                        }
                        else
                        {
                            hasChanged = true;
                        }
                    }
                    else
                    {
                        // Edit mode compares only the comment, ignoring case and surrounding
                        // spaces.
                        if (!(HelperMethods.CheckStringEquality(whr.Comment, userWHR.Comment)))
                        {
                            hasChanged = true;
                        }
                        else
                        {
                            hasChanged = false;
                        }
                    }

                }
                return hasChanged;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                throw ex;
            }
        }
        public static bool CheckIfMedicationRefChanged(List<Medication> originalMedication, List<Medication> changedMedication)
        {
            bool hasChanged = false;

            // A different number of checked medications is a change; with equal counts, the
            // per-medication loop below decides.
            if (originalMedication.Where(t => t.IsChecked == true).ToList().Count != changedMedication.Where(t => t.IsChecked == true).ToList().Count)
                hasChanged = true;
            else
            {
                // Every medication in the original list is looked up by MedicationId. The ID must
                // exist in changedMedication; otherwise medication is null and the comparison
                // throws. This method has no try block, so such an exception reaches the caller
                // without being logged.
                foreach (var m in originalMedication)
                {
                    var medication = changedMedication.Where(t => t.MedicationId == m.MedicationId).FirstOrDefault();

                    // DoseDisplayValueOnly and HowOftenTaken are compared with ==, and the first
                    // difference ends the loop.
                    if (medication.DoseDisplayValueOnly != m.DoseDisplayValueOnly || medication.HowOftenTaken != m.HowOftenTaken)
                    {
                        hasChanged = true;
                        break;
                    }
                }
            }
            return hasChanged;
        }
        public static void WriteLog(string message)
        {
            try
            {
                
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
            }
        }

        public static TimeSpan GetTimeSpanFromSliderValues(double value)
        {
            // The slider value is minutes since midnight, so 125 gives 2 hours 5 minutes.
            // Convert.ToInt32 rounds a fractional value to the nearest integer, with halves going
            // to even, so 90.5 becomes 90, which is 01:30. A value of 1440 yields a TimeSpan of
            // one day.
            int hour = Convert.ToInt32(value) / 60;
            int minute = Convert.ToInt32(value) % 60;

            return new TimeSpan(hour, minute, 0);
        }
        public static double GetSliderValuesFromTimeSpan(TimeSpan time)
        {
            // Inverse of GetTimeSpanFromSliderValues for times within a day; days and seconds are
            // ignored, so one day and 02:30:45 gives 150.
            return time.Hours * 60 + time.Minutes;
        }

        //------------------------------------ 
        //-- Get the timings to be used based on the Measurement Time and the User Setting of Start time and End time of Breakfast, Lunch and Dinner
        //------------------------------------ 
        public static Enums.GlucoseTimeBlocks GetDurationForGlucoseMeasurements(int deviceClassDurationId, int marking)
        {
            // Looks up the setting in DurationSettingsForCurrentUser, unlike
            // GetDayDurationBasedOnTime, which uses the all-users list. A missing ID gives the
            // empty string and therefore Bedtime.
            var durationToUse = GeneralDeclaration.DurationSettingsForCurrentUser.Where(data => data.DeviceClassDurationSettingID == deviceClassDurationId)
                                .Select(data => data.Duration).FirstOrDefault() ?? string.Empty;

            // Names are compared case-sensitively with the enum member names Breakfast, Lunch and
            // Dinner. A marking equal to Post picks the after-meal block, and any other marking
            // the before-meal block.
            if (durationToUse.Equals(Enums.SettingsGlucoseTimeBlocks.Breakfast.ToString()) && marking != Convert.ToInt32(Enums.GlucoseMealTiming.Post))
            {
                return Enums.GlucoseTimeBlocks.Pre_Breakfast;
            }
            else if (durationToUse.Equals(Enums.SettingsGlucoseTimeBlocks.Breakfast.ToString()) && marking == Convert.ToInt32(Enums.GlucoseMealTiming.Post))
            {
                return Enums.GlucoseTimeBlocks.Post_Breakfast;
            }
            else if (durationToUse.Equals(Enums.SettingsGlucoseTimeBlocks.Lunch.ToString()) && marking != Convert.ToInt32(Enums.GlucoseMealTiming.Post))
            {
                return Enums.GlucoseTimeBlocks.Pre_Lunch;
            }
            else if (durationToUse.Equals(Enums.SettingsGlucoseTimeBlocks.Lunch.ToString()) && marking == Convert.ToInt32(Enums.GlucoseMealTiming.Post))
            {
                return Enums.GlucoseTimeBlocks.Post_Lunch;
            }
            else if (durationToUse.Equals(Enums.SettingsGlucoseTimeBlocks.Dinner.ToString()) && marking != Convert.ToInt32(Enums.GlucoseMealTiming.Post))
            {
                return Enums.GlucoseTimeBlocks.Pre_Dinner;
            }
            else if (durationToUse.Equals(Enums.SettingsGlucoseTimeBlocks.Dinner.ToString()) && marking == Convert.ToInt32(Enums.GlucoseMealTiming.Post))
            {
                return Enums.GlucoseTimeBlocks.Post_Dinner;
            }
            else
                return Enums.GlucoseTimeBlocks.Bedtime;
        }

        public static decimal GetIdealWeightFromHeight(int HeightInCM)
        {
            // Replaces the shared idealWeightDictionary on every call, so GetWeightColor reflects
            // the height passed last.
            GeneralDeclaration.idealWeightDictionary = new Dictionary<Enums.WeightType, List<double>>();

            // Holds the square of the height in metres: 170 cm gives 1.7 * 1.7 = 2.89.
            decimal heightInMetre = ((Convert.ToDecimal(HeightInCM) / (Convert.ToDecimal(100))) * (Convert.ToDecimal(HeightInCM) / (Convert.ToDecimal(100))));

            // Each band limit is the second entry of that BMI range multiplied by the squared
            // height. For example, if that entry were 30, a height of 170 cm would give 30 * 2.89
            // = 86.7 kg.
            decimal Obesity = Convert.ToDecimal(GeneralDeclaration.BMIRangeDictionary[Enums.BMI.Obesity][1]) * heightInMetre;
            // Bands are built from the top down: Obesity runs from 200 down to its limit,
            // OverWeight from there to its own limit, and so on, with 5 as the floor. A limit at
            // or below 5 is clamped to 5 and the lower bands are left out.
            if (Obesity <= 5)
            {
                Obesity = 5;
                GeneralDeclaration.idealWeightDictionary.Add(Enums.WeightType.Obesity, GetLowerAndUpperWeightValues(200, Obesity));
            }
            else
            {
                GeneralDeclaration.idealWeightDictionary.Add(Enums.WeightType.Obesity, GetLowerAndUpperWeightValues(200, Obesity));
                decimal OverWeight = Convert.ToDecimal(GeneralDeclaration.BMIRangeDictionary[Enums.BMI.Overweight][1]) * heightInMetre;
                if (OverWeight <= 5)
                {
                    OverWeight = 5;
                    GeneralDeclaration.idealWeightDictionary.Add(Enums.WeightType.OverWeight, GetLowerAndUpperWeightValues(Obesity, OverWeight));
                }
                else
                {
                    GeneralDeclaration.idealWeightDictionary.Add(Enums.WeightType.OverWeight, GetLowerAndUpperWeightValues(Obesity, OverWeight));
                    decimal NormalWeight = Convert.ToDecimal(GeneralDeclaration.BMIRangeDictionary[Enums.BMI.Normalweight][1]) * heightInMetre;
                    if (NormalWeight <= 5)
                    {
                        NormalWeight = 5;
                        GeneralDeclaration.idealWeightDictionary.Add(Enums.WeightType.NormalWeight, GetLowerAndUpperWeightValues(OverWeight, NormalWeight));
                    }
                    else
                    {
                        GeneralDeclaration.idealWeightDictionary.Add(Enums.WeightType.NormalWeight, GetLowerAndUpperWeightValues(OverWeight, NormalWeight));
                        // UnderWeight spans from the normal limit down to the floor of 5.
                        GeneralDeclaration.idealWeightDictionary.Add(Enums.WeightType.UnderWeight, GetLowerAndUpperWeightValues(NormalWeight, 5));
                    }
                }
            }
            // Returns the normal-weight limit in kilograms, without the clamp to 5 and without
            // imperial conversion, even when the dictionary holds pounds.
            return Convert.ToDecimal(GeneralDeclaration.BMIRangeDictionary[Enums.BMI.Normalweight][1]) * heightInMetre;
        }

        /// <summary>
        /// Gets the ideal weight between a range
        /// </summary>
        /// <param name="upperValue"> upper value</param>
        /// <param name="lowerValue"> lower value</param>
        /// <returns>List of double</returns>
        public static List<double> GetLowerAndUpperWeightValues(decimal upperValue, decimal lowerValue)
        {
            List<double> values = new List<double>();

            // Values are stored as [upper, lower]. Under the 'Imperial' MetricFormat they are
            // converted from kilograms at 2.20462 per kg, so 72.25 kg becomes about 159.28. The
            // fixed bounds 200 and 5 map to 441 and 11 instead of being multiplied.
            if (CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))
            {
                upperValue = upperValue == 200 ? 441 : upperValue * 2.20462M;
                lowerValue = lowerValue == 5 ? 11 : lowerValue * 2.20462M;
            }

            values.Add(Convert.ToDouble(upperValue));
            values.Add(Convert.ToDouble(lowerValue));

            return values;
        }

        /// <summary>
        /// Gets the weight color based on the weight range the user falls within
        /// </summary>
        /// <param name="weight">weight value</param>
        /// <returns>color</returns>
        public static string GetWeightColor(double weight)
        {
            Enums.WeightType weightType = Enums.WeightType.NormalWeight;
            // Scans the bands for the first whose [lower, upper] range contains the weight, with
            // both ends inclusive; a weight exactly on a shared limit takes whichever band comes
            // first in enumeration. The weight must be in the same unit as the dictionary, which
            // is pounds under Imperial.
            foreach (KeyValuePair<Enums.WeightType, List<double>> val in GeneralDeclaration.idealWeightDictionary)
            {
                if (weight >= val.Value[1] && weight <= val.Value[0])
                {
                    weightType = val.Key;
                    break;
                }
            }
            // A weight outside every band, or an empty dictionary, keeps the NormalWeight default.
            switch (weightType)
            {
                case Enums.WeightType.Obesity:
                    {
                        return "#E40114";
                    }
                case Enums.WeightType.OverWeight:
                    {
                        return "#F6B42E";
                    }
                case Enums.WeightType.NormalWeight:
                    {
                        return "#39A937";
                    }
                case Enums.WeightType.UnderWeight:
                    {
                        return "#9EA5CF";
                    }
                default:
                    {
                        return "#39A937";
                    }
            }
        }
        /// <summary>
        /// function to which gets a substring of given length and appends a string like "..." 
        /// </summary>
        /// <param name="inStr"></param>
        /// <param name="len"></param>
        /// <param name="strToAppend"></param>
        /// <returns></returns>
        public static string GetSpecificLengthString(string inStr,int len =16,string strToAppend ="...")
        {
            // Strings longer than len are cut to len characters and get strToAppend, so a
            // 20-character string becomes 16 characters plus '...', 19 in all. A string of exactly
            // len characters is returned unchanged.
            if (inStr.Length > len)
            {
                var outStr = inStr.Substring(0, len);
                return outStr + strToAppend;
            }
            else
            {
                return inStr;
            }

        }

        /// <summary>
        /// search for the registry name 
        /// </summary>
        /// <param name="registryName"></param> value to search for in the registry
        /// <returns>bool</returns>
        public static bool CheckIfDeviceDriversInstalled(string registryName = "PL-2303 USB-to-Serial")
        {
            // Scans the Uninstall entries under HKEY_LOCAL_MACHINE; for a 32-bit process on 64-bit
            // Windows, the registry redirects this key to its 32-bit view.
            string uninstallKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall";
            using (RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(uninstallKey))
            {
                foreach (string skName in rk.GetSubKeyNames())
                {
                    using (RegistryKey sk = rk.OpenSubKey(skName))
                    {
                        var displayName = sk.GetValue("DisplayName");
                        // DisplayName must equal registryName exactly, including case; subkeys
                        // without that value are skipped.
                        if (displayName != null && displayName.ToString() == registryName)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// This function checks if any user have chosen interval glucose value outside the valid Mg_Dl range or MMOL_Dl range
        /// </summary>
        /// <param name="sugerLevel"></param>
        /// <param name="glucoseUnit"></param>
        /// <returns></returns>
        public static bool CheckForInvalidSugerLevel(decimal sugerLevel, Enums.GlucoseUnit glucoseUnit)
        {
            if (glucoseUnit == Enums.GlucoseUnit.mg_dL)
            {
                // Both bounds count as invalid: a value equal to the maximum or the minimum
                // returns true, so valid values lie strictly between them. Any unit other than
                // mg_dL uses the mmol limits.
                if (sugerLevel >= (decimal)GeneralDeclaration.glucoseMgDlMaxValue || sugerLevel <= (decimal)GeneralDeclaration.glucoseMgDlMinValue)
                    return true;

            }
            else
            {
                if (sugerLevel >= GeneralDeclaration.glucoseMmolMaxValue || sugerLevel <= GeneralDeclaration.glucoseMmolMinValue)
                    return true;
            }
            return false;
        }

        public static bool IsValidSearchCriteria(DateTime fromDate, DateTime toDate)
        {
            // The earliest allowed fromDate is one year before toDate plus one day, so the range
            // can cover at most a year with both ends counted. A fromDate after toDate also
            // passes.
            var maxdate =  toDate.AddYears(-1); maxdate = maxdate.AddDays(1);
            if (maxdate.Date <= fromDate.Date)
                return true;
            else 
                return false;
        }

        /// <summary>
        /// This would check if the Prolific driver with correct version is installed by checking the registry of Device Manager as this tool works on version 3.3.11.152
        /// </summary>
        /// <returns></returns>
        public static Enums.ProlificDriverVersionCheck CheckValidProlificDeviceDrivers(string registryName = "Prolific USB-to-Serial Comm Port", string driverVersion = "3.3.11.152")
        {
            // Starts as CorrectVersion, so the result stays CorrectVersion when no subkey matches
            // registryName at all, and also when a match has no DriverVersion value.
            Enums.ProlificDriverVersionCheck prolificDriverCheckResult = Enums.ProlificDriverVersionCheck.CorrectVersion;

            string rootkeyName = "SYSTEM\\CurrentControlSet\\Control\\Class\\{4d36e978-e325-11ce-bfc1-08002be10318}";
            using (RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(rootkeyName))
            {
                foreach (string skName in rk.GetSubKeyNames())
                {
                    // The subkey named Properties is not examined.
                    if (skName != "Properties")
                    {
                        using (RegistryKey sk = rk.OpenSubKey(skName))
                        {
                            var displayName = sk.GetValue("DriverDesc");

                            var version = sk.GetValue("DriverVersion");

                            if (displayName != null && displayName.ToString() == registryName)
                            {
                                // The first matching entry with a different DriverVersion text
                                // returns WrongVersion at once; versions are compared as exact
                                // strings.
                                if (version != null && version.ToString() != driverVersion)
                                {
                                    prolificDriverCheckResult = Enums.ProlificDriverVersionCheck.WrongVersion;
                                    return prolificDriverCheckResult;
                                }
                            }
                        }
                    }
                }
            }
            return prolificDriverCheckResult;
        }

        /// <summary>
        /// This will search the registry recursively for HIDClass GUID.
        /// If found it will return true else false.
        /// This checks the value EnhancedPowerManagementEnabled for HIDClass GUID. If set true, USB turns off System and will restart.
        /// If Value is not set it returns True as will work seamlessly and won't turn off the system even on setting the value true later.
        /// </summary>
        /// <param name="registryKey"></param>
        /// <returns></returns>
        public static bool SearchForHIDDeviceRegistryKeys(RegistryKey registryKey)
        {
            bool returnValue = false;
            //Go recursively if not having any driver entries. Exit either if driver is in place or no other key left to search
            if (registryKey != null && registryKey.SubKeyCount > 0)
            {
                // Searches depth-first: Device Parameters keys are read, Properties keys are
                // skipped, and any other key is searched recursively. The loop stops once a true
                // result comes back.
                foreach (string keyName in registryKey.GetSubKeyNames())
                {
                    if (returnValue)
                    {
                        break;
                    }

                    try
                    {
                        if (keyName.Equals("Device Parameters", System.StringComparison.InvariantCultureIgnoreCase))
                        {
                            returnValue = SearchForHIDDevicePawerManagementValue(registryKey.OpenSubKey(keyName, false));
                            if (returnValue)
                                break;
                        }
                        else if(!keyName.Equals("Properties",System.StringComparison.InvariantCultureIgnoreCase))
                        {
                            // A false result from one branch is overwritten by the next subkey's
                            // search, so the method returns true if any Device Parameters key
                            // reports true.
                            returnValue = SearchForHIDDeviceRegistryKeys(registryKey.OpenSubKey(keyName, RegistryKeyPermissionCheck.Default));
                        }

                    }
                    catch (Exception ex)
                    {
                        // Errors while opening or reading one subkey, such as missing permission,
                        // are reported to the SharpRaven client, and the scan continues with the
                        // next subkey.
                        var evt = new SharpRaven.Data.SentryEvent(ex);
                        GeneralDeclaration.ravenClient.Capture(evt);
                    }

                }
            }
            return returnValue;
        }

        /// <summary>
        /// This will search for USB selective suspend power management feature enable check
        /// </summary>
        /// <param name="subKey"></param>
        /// <returns></returns>
        public static bool SearchForHIDDevicePawerManagementValue(RegistryKey subKey)
        {
            // Value names are compared case-insensitively, and Convert.ToBoolean turns a DWORD
            // value into true when it is non-zero.
            if (subKey.ValueCount > 0)
            {
                for (int value = 0; value < subKey.ValueCount; value++)
                {
                    if (subKey.GetValueNames()[value].ToString().Equals("EnhancedPowerManagementEnabled", System.StringComparison.InvariantCultureIgnoreCase))
                        return Convert.ToBoolean(subKey.GetValue(subKey.GetValueNames()[value].ToString()));
                }
            }
            //return true if value not set
            return true;
        }

        /// <summary>
        /// This will return current windows version installed based on registry value.
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentWindowsVersion()
        {
            // Opens the key read-only and returns the CurrentVersion value as text; a missing key
            // or value gives the empty string.
            RegistryKey registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", false);
            if (registryKey != null && registryKey.ValueCount > 0)
            {
                for (int value = 0; value < registryKey.ValueCount; value++)
                {
                    if (registryKey.GetValueNames()[value].ToString().Equals("CurrentVersion", System.StringComparison.InvariantCultureIgnoreCase))
                        return registryKey.GetValue(registryKey.GetValueNames()[value].ToString()).ToString();
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Return green, orange, red color based on values of systolic and diastolic. In case of rhythm disturbances, the report will be highlighted in red color
        /// </summary>
        /// <param name="systolic"></param>
        /// <param name="diastolic"></param>
        /// <param name="heartRhythmDisturbance"></param>
        /// <returns></returns>
        public static string GetChartAreaColor(double Systolic, double Diastolic, bool HeartRhythmDisturbance = false)
        {
            // A rhythm disturbance overrides the readings and returns the top band's colour. Calls
            // with only two arguments resolve to the two-parameter overload, so this method runs
            // only when the third argument is written out.
            if (HeartRhythmDisturbance)
            {
                return "#E10010";
            }
            else
            {
                // Six bands are tested from the top down, and the worse of the two values decides;
                // 118/79 falls through to the last band.
                if (Systolic >= 180 || Diastolic >= 110)
                    return "#E10010";
                else if (Systolic >= 160 || Diastolic >= 100)
                    return "#E75F45";
                else if (Systolic >= 140 || Diastolic >= 90)
                    return "#FED710";
                else if (Systolic >= 130 || Diastolic >= 85)
                    return "#CAC627";
                else if (Systolic >= 120 || Diastolic >= 80)
                    return "#00E041";
                else if (Systolic <= 120 || Diastolic <= 80)
                    return "#00943E";
                else
                    return "#00943E";
            }
        }

        public static bool CheckIfTemperatureMeasurementChanged(TemperatureMeasurement measure, TemperatureMeasurement measurement, string operationMode)
        {
            bool hasChanged = false;
            try
            {
                if (measure != null && measurement != null)
                {
                    if (HelperMethods.CheckStringEquality(operationMode, Enums.OperationMode.Add.ToString()))
                    {
                        if (measurement.Celsius == 0 || (measurement.Fahrenheit == 0 && measurement.MeasurementDate == DateTime.MinValue && measurement.MeasurementTime == DateTime.MinValue && measurement.IncludeInGraph && string.IsNullOrEmpty(measurement.Comment)))
                        {
                            hasChanged = false;
                        }
                        else
                        {
                            hasChanged = true;
                        }
                    }
                    else
                    {
                        var dateFromMeasureOrg = measure.MeasurementDate;
                        var dateFromMeasure = measurement.MeasurementDate;
                        // Edit mode first requires both times to be present and the graph flag and
                        // comment to be equal. It then compares the date, the full time value,
                        // Celsius and Fahrenheit exactly.
                        if (measure.MeasurementTime != null && measurement.MeasurementTime != null && measure.IncludeInGraph == measurement.IncludeInGraph && HelperMethods.CheckStringEquality(measure.Comment, measurement.Comment))
                        {
                            if (measure.MeasurementDate == measurement.MeasurementDate && measure.MeasurementTime.Value == measurement.MeasurementTime.Value && measure.Celsius == measurement.Celsius && measure.Fahrenheit == measurement.Fahrenheit && measure.MeasurementDate == measurement.MeasurementDate)
                            {
                                hasChanged = false;
                            }
                            else
                            {
                                hasChanged = true;
                            }
                        }
                        else
                        {
                            hasChanged = true;
                        }
                    }

                }
                return hasChanged;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                throw ex;
            }
        }
    }
}
