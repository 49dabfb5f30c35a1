/*
 * Turns a stored dose-unit value into display text by looking up the application resource named
 * "DoseUnitValue_" followed by the value's text. Null or empty input returns an empty string.
 * ConvertBack logs an exception and rethrows it.
 */
using System;
using System.Windows;
using MilaBex.Core;

namespace MilaBex.Client.Converters
{
    public class MedicationUnit : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value yields a null unit, which the empty check handles.
            string unit = value == null ? null : value.ToString();
            // The resource key comes from ToString. For example, a value of 2 reads the resource
            // keyed "DoseUnitValue_2".
            if (unit != null && unit != string.Empty)
                return Application.Current.Resources["DoseUnitValue_" + unit].ToString();
            else return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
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
