/*
 * Rebuilds a distance label for display by cutting the bound text just before its unit suffix and
 * appending the localized unit name from application resources. The global metric-format setting
 * decides which suffix is searched for, " mile" or " km", so the incoming text must carry the
 * matching one. Null or empty input returns an empty string.
 */
using System;
using System.Windows;
using MilaBex.Core;

namespace MilaBex.Client.Converters
{
    public class ChangeMileAndKmText : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string changeMileOrKmString = value != null ? value.ToString() : null;
            if (changeMileOrKmString != null && changeMileOrKmString != string.Empty)
            {
                // With the "Imperial" setting, the text is cut at " mile". For example, "3.2 mile"
                // keeps "3.2", then adds a space and the resource text for the mile unit.
                if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))
                {
                    string kmString = changeMileOrKmString.Substring(0, changeMileOrKmString.IndexOf(" mile"));
                    return kmString + " " + Application.Current.Resources["ASSetting_TB_mile"].ToString();
                }
                else
                {
                    string kmString = changeMileOrKmString.Substring(0, changeMileOrKmString.IndexOf(" km"));
                    return kmString + " " + Application.Current.Resources["TrainingTabControl_km"].ToString();
                }
            }
            else return string.Empty;
        }

        /// <summary>
        /// One-way only: every call logs a generic exception to the application error log and then
        /// rethrows it to the binding.
        /// </summary>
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
