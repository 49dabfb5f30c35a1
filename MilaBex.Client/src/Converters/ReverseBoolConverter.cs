using System;
using System.Windows;
using MilaBex.Core;

namespace MilaBex.Client.Converters
{
    /// <summary>
    /// Reverse boolean converter.
    /// </summary>
    public class ReverseBoolConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any value that is not a bool, including a null nullable bool, is treated as false
            // and yields Visible.
            bool invert = false;
            if (value is bool)
            {
                invert = (bool)value;
            }
            else if (value is Nullable<bool>)
            {
                Nullable<bool> val = (Nullable<bool>)value;
                invert = val.HasValue ? val.Value : false;
            }

            // Inverse of the email converter: true collapses, everything else shows.
            return invert ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // One-way converter; any attempt at two-way binding is logged and then rethrown.
                throw new Exception("The method or operation is not implemented.");
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                throw;
            }
        }
    }
}
