/*
 * Combines two bound booleans into a visibility that is Visible only when both are false. Any true
 * value, or any input that is not a bool, collapses the element. ConvertBack returns null.
 */
using System;
using System.Windows;

namespace MilaBex.Client.Converters
{
    public class SendVarificationConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A non-bool input (unset or null) yields Collapsed.
            if (!(value[0] is bool) || !(value[1] is bool)) return Visibility.Collapsed;
            bool isValidUnPassword = (bool)value[0];
            bool isCustomerVerified = (bool)value[1];

            // The checks run in order: a true first value collapses at once, as with (true,
            // false), and only (false, false) reaches Visible.
            if (isValidUnPassword == true) return Visibility.Collapsed; 
            else if (isValidUnPassword == false && isCustomerVerified == true) return Visibility.Collapsed; 
            else if (isValidUnPassword == false && isCustomerVerified == false) return Visibility.Visible; 
            
            else return Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
