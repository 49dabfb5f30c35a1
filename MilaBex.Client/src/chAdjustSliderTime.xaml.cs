/*
 * Lets the user pick a time within a slider's range and returns it as a slider value. The caller
 * sets selectedValue, minimumValue and maximumValue before the window loads. Loaded converts them
 * to TimeSpans for the time picker and to text for the start and end labels. Save converts the
 * picked time back into selectedValue and raises OnInsert.
 */
#region

using System.Windows;
using System.Windows.Controls;
using MilaBex.Core;

#endregion

namespace MilaBex.Client
{
    /// <summary>
    ///     Interaction logic for chAdjustSliderTime.xaml
    /// </summary>
    public partial class chAdjustSliderTime : Window
    {
        /// <summary>
        /// Raised by Save with null sender and arguments; subscribers read selectedValue. It must
        /// have a subscriber, because raising a null event throws.
        /// </summary>
        public event RoutedEventHandler OnInsert;
        public double selectedValue = 0;
        public double minimumValue = 0;
        public double maximumValue = 0;

        public chAdjustSliderTime()
        {
            Owner = Application.Current.MainWindow;
            InitializeComponent();
            Loaded += chAdjustSliderTime_Loaded;
        }       

        #region Events

        private void chAdjustSliderTime_Loaded(object sender, RoutedEventArgs e)
        {
            // Whether the picker shows 24-hour time follows the global settings.
            tpTimePicker.Is24Hours = GeneralDeclaration.settings.Is24Hours;
            var sliderTimeSpan = new SliderTimeSpanConverter();
            tpTimePicker.SelectedTime = HelperMethods.GetTimeSpanFromSliderValues(selectedValue);
            tpTimePicker.MinTime = HelperMethods.GetTimeSpanFromSliderValues(minimumValue);
            tpTimePicker.MaxTime = HelperMethods.GetTimeSpanFromSliderValues(maximumValue);
            txtblkStartTime.Text = sliderTimeSpan.ConvertToTimeString(minimumValue);
            txtblkEndTime.Text = sliderTimeSpan.ConvertToTimeString(maximumValue);
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // selectedValue is overwritten here, so after this point Reset would restore the newly
            // saved value.
            selectedValue = HelperMethods.GetSliderValuesFromTimeSpan(tpTimePicker.SelectedTime);
            OnInsert(null, null);
            // The result is false even after a save, so the caller gets the value through OnInsert
            // rather than from ShowDialog.
            DialogResult = false;
        }       

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            // Until Save runs, selectedValue still holds the value the dialog opened with, so this
            // undoes the user's edits.
            tpTimePicker.SelectedTime = HelperMethods.GetTimeSpanFromSliderValues(selectedValue);
        }

        #endregion Events
    }
}
