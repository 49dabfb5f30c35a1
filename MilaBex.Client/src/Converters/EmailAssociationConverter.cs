/*
 * Maps a bool or nullable bool to a visibility: true shows the element, while false, null or any
 * other value collapses it. ConvertBack is not supported; it logs an exception to the application
 * error log and rethrows it.
 */
using System;
using System.Windows;
using MilaBex.Core;

namespace MilaBex.Client.Converters
{
    public class EmailAssociationConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool invert = false;
            // A null value matches neither test, so invert stays false and the element is
            // collapsed.
            if (value is bool)
            {
                invert = (bool)value;
            }
            else if (value is Nullable<bool>)
            {
                Nullable<bool> val = (Nullable<bool>)value;
                invert = val.HasValue ? val.Value : false;
            }

            return invert ? Visibility.Visible : Visibility.Collapsed;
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
