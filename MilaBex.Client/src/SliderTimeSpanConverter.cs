/*
 * Formats a pair of minute-of-day slider values as a "(start - end)" label. The global setting
 * chooses between 24-hour and AM/PM style.
 */
using MilaBex.Core;
using System.Windows;

namespace MilaBex.Client
{
    public class SliderTimeSpanConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The end value is shown one minute earlier, and 0 stands for the end of the day. So
            // 600 becomes 599, shown as 09:59, and 0 becomes 1439, shown as 23:59.
            string timeString = "(" + ConvertToTimeString( value[0]) + " - "
                + ConvertToTimeString((System.Convert.ToInt32(value[1]) == 0) ? 1439 : System.Convert.ToInt32(value[1]) - 1) + ")";
            return timeString;
        }

        public object[] ConvertBack(object value, System.Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
        
        public string ConvertToTimeString(object value)
        {
            string timeString;
            int timeInMin = System.Convert.ToInt32(value);
            int timeInHrs = timeInMin / 60;
            int timeInMnts = timeInMin % 60;
             
            // In 12-hour mode, hours of 12 and above lose 12 and get PM. So 780 minutes reads
            // "01:00 PM", 720 reads "00:00 PM" and 0 reads "00:00 AM".
            if (GeneralDeclaration.settings.Is24Hours)
                timeString = (timeInHrs.ToString().PadLeft(2, '0') + ":" + timeInMnts.ToString().PadLeft(2, '0'));
            else
                timeString = ((timeInHrs < 12) ? timeInHrs.ToString().PadLeft(2, '0') : (timeInHrs - 12).ToString().PadLeft(2, '0')) + ":" + timeInMnts.ToString().PadLeft(2, '0') + ((timeInHrs < 12) ? " AM" : " PM");

            return timeString;
        }
    }     
}
