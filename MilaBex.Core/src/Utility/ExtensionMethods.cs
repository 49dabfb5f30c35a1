#region Using Namespace
using System;
#endregion
namespace MilaBex.Core.Utility
{
    public static class ExtensionMethods
    {
        #region IsNullOrEmpty
        /// <summary>
        /// Checks Object reference parameter value whether it it Null or empty
        /// If Null or empty, return true
        /// If not Null or empty, then return false
        /// </summary>
        /// <param name="value">Object</param>
        /// <returns>True/False</returns>
        /// <example>object value = string.Empty;
        /// bool returnValue = value.IsNullOrEmpty();</example>
        public static bool IsNullOrEmpty(this object value)
        {
            // Any object counts as empty when its ToString is blank after trimming, so "   "
            // returns true.
            if (value == null)
                return true;
            else if (value == DBNull.Value)
                return true;
            else
                if (value.ToString().Trim().Length == 0)
                    return true;
                else
                    return false;
        }
        #endregion
        #region "ConvertToDBNull"
        /// <summary>
        /// Convert Null to DBNull
        /// </summary>
        /// <param name="value">object reference parameter</param>
        /// <returns>DBNull if Null, otherwise the value itself</returns>
        /// <example>
        /// object value = null;
        /// object convertedValue = value.ConvertToDBNull();
        /// </example>
        public static object ConvertToDBNull(this object value)
        {
            if (value == null)
                return value = DBNull.Value;
            else
                return value;
        }
        #endregion
        #region ConvertToString
        /// <summary>
        /// Convert object value to string value
        /// If Object is Null or Empty, returns string.Empty
        /// Otherwise, will return the Object instance value in string value
        /// </summary>
        /// <param name="value">object valaue</param>
        /// <returns>Returns a string</returns>
        /// <example>
        /// object value = null;
        /// string convertedValue = value.ConvertToString();
        /// </example>
        public static string ConvertToString(this object value)
        {
            if (value == null)
                return string.Empty;
            else if (value == DBNull.Value)
                return string.Empty;
            else
                return value.ToString().Trim();
        }
        #endregion

        #region ConvertToStringOrNbsp
        /// <summary>
        /// Convert object value to string value
        /// If Object is Null or Empty, returns &nbsp
        /// Otherwise, will return the Object instance value in string value
        /// </summary>
        /// <param name="value">object valaue</param>
        /// <returns>Returns a string</returns>
        /// <example>
        /// object value = null;
        /// string convertedValue = value.ConvertToStringOrNbsp();
        /// </example>
        public static string ConvertToStringOrNbsp(this object value)
        {
            if (value == null)
                return "&nbsp;";
            else if (value == DBNull.Value || Convert.ToString(value) == string.Empty)
                return "&nbsp;";
            else
                return value.ToString().Trim();
        }
        #endregion
        #region ConvertToInt32
        /// <summary>
        /// Convet object value to Int32
        /// If Object is Null or Empty or DBNull, returns 0
        /// Otherwise, will convert the Object instance value to Int32 value
        /// </summary>
        /// <param name="value">Object instance value</param>
        /// <returns>Returns Int32 (numeric) value</returns>
        /// <example>
        /// object value = null;
        /// Int32 convertedValue = value.ConvertToInt32();
        /// </example>
        public static Int32 ConvertToInt32(this object value)
        {
            if (value == null)
                return 0;
            else if (value == DBNull.Value)
                return 0;
            else if (value.ToString().Trim().Length == 0)
                return 0;
            else
            {
                Int32 result = 0;
                // Parses the untrimmed text; default integer parsing allows leading and trailing
                // spaces, but "12.5", thousand separators or values past Int32 range all give 0.
                if (Int32.TryParse(value.ToString(), out result))
                    return result;
                else
                    return 0;
            }
        }
        #endregion
        #region ConvertToInt
        /// <summary>
        /// Convet object value to Int32
        /// If Object is Null or Empty or DBNull, returns 0
        /// Otherwise, will convert the Object instance value to Int32 value
        /// </summary>
        /// <param name="value">Object instance value</param>
        /// <returns>Returns Int32 (numeric) value</returns>
        /// <example>
        /// object value = null;
        /// Int32 convertedValue = value.ConvertToInt();
        /// </example>
        public static Int32 ConvertToInt(this object value)
        {
            if (value == null)
                return 0;
            else if (value == DBNull.Value)
                return 0;
            else if (value.ToString().Trim().Length == 0)
                return 0;
            else
            {
                Int32 result = 0;
                // The TryParse result is ignored; on failure the out value is 0, so this returns
                // the same as ConvertToInt32.
                Int32.TryParse(value.ToString(), out result);
                return result;
            }
        }
        #endregion
        #region COnvertToDecimal
        /// <summary>
        /// Convert object value to Decimal
        /// If Object is Null or Empty or DBNull, returns 0
        /// Otherwise, will convert the Object instance value to Decimal value
        /// </summary>
        /// <param name="value">Object instance value</param>
        /// <returns>Returns Decimal value</returns>
        ///<example>
        /// object value = null;
        /// Decimal convertedValue = value.ConvertToDecimal();
        /// </example>
        public static Decimal ConvertToDecimal(this object value)
        {
            if (value == null)
                return 0;
            else if (value == DBNull.Value)
                return 0;
            else if (value.ToString().Trim().Length == 0)
                return 0;
            else
            {
                Decimal result = 0;
                // On failure the out value is 0, so unparsable text returns 0 just like an empty
                // value.
                Decimal.TryParse(value.ToString(), out result);
                return result;
            }
        }
        #endregion
        #region ConvertToDouble
        /// <summary>
        /// Convert object value to Double
        /// If object is Null or Empty or DBNull, returns 0
        /// Otherwise, will convert the Object instance value to Double value
        /// </summary>
        /// <param name="value">Object instance value</param>
        /// <returns>Returns Double value</returns>
        /// <example>
        /// object value = null;
        /// double convertedValue = value.ConvertToDouble();
        /// </example>
        public static double ConvertToDouble(this object value)
        {
            if (value == null)
                return 0;
            else if (value == DBNull.Value)
                return 0;
            else if (value.ToString().Trim().Length == 0)
                return 0;
            else
            {
                double result = 0;
                // Parsing follows the current culture, so "1.5" and "1,5" read differently by
                // regional setting.
                if (double.TryParse(value.ToString(), out result))
                    return result;
                else
                    return 0;
            }
        }
        #endregion
        #region ConvertToBoolean
        /// <summary>
        /// Convert object value to Boolean value
        /// If object is Null or empty or DBNull, return false
        /// Otherwise, will convert the Object instance value to Boolean value
        /// </summary>
        /// <param name="value">Object instance value</param>
        /// <returns>Return Boolean value</returns>
        /// <example>
        /// object value = null;
        /// bool convertedValue = value.ConvertToBoolean();
        /// </example>
        public static bool ConvertToBoolean(this object value)
        {
            if (value == null)
                return false;
            else if (value == DBNull.Value)
                return false;
            else if (value.ToString().Trim().Length == 0)
                return false;
            else
            {
                bool result = false;
                // Only "True" or "False" in any letter case are accepted; "1", "0", "yes" and
                // similar give false.
                if (bool.TryParse(value.ToString(), out result))
                    return result;
                else
                    return false;
            }
        }
        #endregion
        #region ConvertToGuid
        /// <summary>
        /// Convert object value to Guid value
        /// If object is null or empty or DBNull, return Guid.Empty
        /// Otherwise, will convert the Object instance value to Guid value
        /// </summary>
        /// <param name="value">Object instance value</param>
        /// <returns>Return Guid value</returns>
        /// <example>
        /// object value = null;
        /// Guid convertedValue = value.ConvertToGuid();
        /// </example>
        public static Guid ConvertToGuid(this object value)
        {
            if (value == null)
                return Guid.Empty;
            else if (value == DBNull.Value)
                return Guid.Empty;
            else if (value.ToString().Trim().Equals(string.Empty))
                return Guid.Empty;
            else
                return new Guid(value.ToString().Trim());
        }
        #endregion
        #region ConvertToDateTime
        /// <summary>
        /// Convert object value to DateTime value
        /// If object is Null or DBNull, returns null
        /// If the value cannot be converted, returns minimum possible date value
        /// Otherwise, will convert the Object instance value to DateTime value
        /// </summary>
        /// <param name="value">Object instance value</param>
        /// <returns>Return DateTime value</returns>
        /// <example>
        /// object value = null;
        /// DateTime? convertedValue = value.ConvertToDatetime();
        /// </example>
        public static DateTime? ConvertToDatetime(this object value)
        {
            if (value == null)
            {
                return default(DateTime?);
            }
            else if (value == DBNull.Value)
            {
                return default(DateTime?);
            }
            else
            {
                try
                {
                    // Any value that fails to convert yields DateTime.MinValue rather than null,
                    // so callers must test for both to tell missing from invalid data.
                    return Convert.ToDateTime(value,
                        System.Threading.Thread.CurrentThread.CurrentCulture);
                }
                catch
                {
                    return DateTime.MinValue;
                }
            }
        }
        #endregion
        #region ConvertToDateTime
        /// <summary>
        /// Sets the current thread culture and converts object value to DateTime value
        /// If object is Null or DBNull, returns null
        /// If the value cannot be converted, returns minimum possible date value
        /// Otherwise, will convert the Object instance value to DateTime value
        /// </summary>
        /// <param name="value">Object instance value</param>
        /// <returns>Return DateTime value</returns>
        /// <example>
        /// object value = null;
        /// DateTime? convertedValue = value.ConvertToDatetime("en-US");
        /// </example>
        public static DateTime? ConvertToDatetime(this object value, string culture)
        {
            // Changes the culture of the calling thread for everything that runs on it afterwards,
            // not only this conversion; an unknown culture name throws here before any null check.
            System.Threading.Thread.CurrentThread.CurrentCulture =
                new System.Globalization.CultureInfo(culture);
            if (value == null)
            {
                return default(DateTime?);
            }
            else if (value == DBNull.Value)
            {
                return default(DateTime?);
            }
            else
            {
                try
                {
                    return Convert.ToDateTime(value,
                        System.Threading.Thread.CurrentThread.CurrentCulture);
                }
                catch
                {
                    return DateTime.MinValue;
                }
            }
        }
        #endregion
    }
}
