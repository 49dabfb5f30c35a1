/*
 * Registers an attached string property named Name with an empty-string default, which any
 * dependency object can carry; GetName and SetName read and write it through GetValue and
 * SetValue.
 */
using System.Windows;

namespace MilaBex.Client
{
    public class CustomProperty
    {
     
        public static readonly DependencyProperty
            NameProperty =  DependencyProperty.RegisterAttached(
        "Name",
        typeof(string),
        typeof(CustomProperty),
        new UIPropertyMetadata(""));

        public static string GetName(DependencyObject obj)
        {
            return (string)obj.GetValue(NameProperty);
        }

        public static void SetName(DependencyObject obj, string value)
        {
            obj.SetValue(NameProperty, value);
        }
    }
}
