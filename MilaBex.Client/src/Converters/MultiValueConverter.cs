/*
 * Combines two bound booleans into a visibility. The element is shown only when the first value is
 * false and the second is true. It is collapsed in every other case, including when either input
 * is not a bool. ConvertBack returns null, so the binding works one way only.
 */
using System;
using System.Windows;

namespace MilaBex.Client.Converters
{
    public class MultiValueConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A binding may supply a non-bool, such as an unset value; that yields Collapsed.
            if (!(value[0] is bool) || !(value[1] is bool)) return Visibility.Collapsed;
            bool stateOfTraining = (bool)value[0];
            bool isValidDuration = (bool)value[1];

            // A true first value wins over the second, so (true, true) yields Collapsed, while
            // (false, true) yields Visible.
            if (stateOfTraining == true) return Visibility.Collapsed;
            else if (stateOfTraining == false && isValidDuration == true) return Visibility.Visible;
            else if (stateOfTraining == false && isValidDuration == false) return Visibility.Collapsed;
            else return Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
