using System;
using System.Windows.Data;
using MilaBex.Core;

namespace Ralvovan
{
    /// <summary>
    /// Shows a date and time for display; year 1900 and DateTime.MinValue are treated as "no value"
    /// and shown as blank.
    /// </summary>
    class DateTimeConverterByCurrentCulture : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Convert DateTime object to string representation to show  
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The year is compared against 1900, so any date in that year, not only one
            // fixed placeholder, shows as empty.
            if (System.Convert.ToDateTime(value, GeneralDeclaration.CurrentAppCultureInfo).Year == 1900)
                return string.Empty;
            else if (System.Convert.ToDateTime(value, GeneralDeclaration.CurrentAppCultureInfo).CompareTo(DateTime.MinValue) == 0)
                return string.Empty;
            else if (GeneralDeclaration.CurrentAppCulture.Equals(GeneralDeclaration.englishCulture, StringComparison.InvariantCultureIgnoreCase))
                return System.Convert.ToDateTime(value, GeneralDeclaration.CurrentAppCultureInfo).ToString("yyyy-MM-dd HH:mm:ss");
            else
                return System.Convert.ToDateTime(value, GeneralDeclaration.CurrentAppCultureInfo).ToString();
        }

        /// <summary>
        /// Conversion back is not supported
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way binding is supported; any ConvertBack call throws.
            try
            {
                throw new Exception("The method or operation is not implemented.");
            }
            catch
            {
                throw;
            }
        }

        #endregion
    }
}
