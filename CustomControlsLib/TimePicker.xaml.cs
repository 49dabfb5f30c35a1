using System;
using System.Windows;
using System.Windows.Controls;

namespace CustomControlsLib
{
    /// <summary>
    /// Picks a time of day (or a duration) as hours and minutes, in 24-hour form or in 12-hour
    /// form with AM/PM. The time is kept between MinTime and MaxTime.
    /// </summary>
    public partial class TimePicker : UserControl
    {
        #region Private Members

        private bool is24Hours = true;
        private TimeSpan minTime = TimeSpan.Zero;
        private TimeSpan maxTime = TimeSpan.FromDays(1) - TimeSpan.FromTicks(1);
        private bool disableMinute;
        // Set while the combo boxes are filled from SelectedTime, so their selection events
        // do not write back.
        private bool showingTime;

        #endregion

        #region Dependency Properties and Events

        public static readonly DependencyProperty SelectedTimeProperty =
            DependencyProperty.Register("SelectedTime", typeof(TimeSpan), typeof(TimePicker),
                new FrameworkPropertyMetadata(TimeSpan.Zero, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnSelectedTimeChanged, CoerceSelectedTime));

        public static readonly RoutedEvent SelectedTimeChangedEvent =
            EventManager.RegisterRoutedEvent("SelectedTimeChanged", RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<TimeSpan>), typeof(TimePicker));

        /// <summary>
        /// Raised when SelectedTime changes, from code or by the user.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<TimeSpan> SelectedTimeChanged
        {
            add { AddHandler(SelectedTimeChangedEvent, value); }
            remove { RemoveHandler(SelectedTimeChangedEvent, value); }
        }

        #endregion

        public TimePicker()
        {
            InitializeComponent();
            for (int minute = 0; minute < 60; minute++)
                cmbMinute.Items.Add(minute.ToString("00"));
            cmbAmPm.Items.Add("AM");
            cmbAmPm.Items.Add("PM");
            FillHours();
        }

        #region Public Properties

        /// <summary>
        /// The selected time, kept between MinTime and MaxTime.
        /// </summary>
        public TimeSpan SelectedTime
        {
            get { return (TimeSpan)GetValue(SelectedTimeProperty); }
            set { SetValue(SelectedTimeProperty, value); }
        }

        /// <summary>
        /// The selected time as shown: hours and minutes, without seconds.
        /// </summary>
        public TimeSpan SelectedTimeValue
        {
            get { return new TimeSpan(SelectedTime.Days, SelectedTime.Hours, SelectedTime.Minutes, 0); }
        }

        /// <summary>
        /// True shows hours 00-23; false shows hours 12, 01-11 with AM/PM.
        /// </summary>
        public bool Is24Hours
        {
            get { return is24Hours; }
            set
            {
                is24Hours = value;
                FillHours();
            }
        }

        public TimeSpan MinTime
        {
            get { return minTime; }
            set
            {
                minTime = value;
                CoerceValue(SelectedTimeProperty);
            }
        }

        public TimeSpan MaxTime
        {
            get { return maxTime; }
            set
            {
                maxTime = value;
                CoerceValue(SelectedTimeProperty);
            }
        }

        /// <summary>
        /// True leaves only the hour to be picked.
        /// </summary>
        public bool DisableMinute
        {
            get { return disableMinute; }
            set
            {
                disableMinute = value;
                cmbMinute.IsEnabled = !value;
            }
        }

        #endregion

        #region Private Methods

        private static object CoerceSelectedTime(DependencyObject d, object value)
        {
            TimePicker picker = (TimePicker)d;
            TimeSpan time = (TimeSpan)value;
            if (time < picker.minTime)
                return picker.minTime;
            if (time > picker.maxTime)
                return picker.maxTime;
            return time;
        }

        private static void OnSelectedTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TimePicker picker = (TimePicker)d;
            picker.ShowTime();
            picker.RaiseEvent(new RoutedPropertyChangedEventArgs<TimeSpan>((TimeSpan)e.OldValue, (TimeSpan)e.NewValue, SelectedTimeChangedEvent));
        }

        private void FillHours()
        {
            showingTime = true;
            cmbHour.Items.Clear();
            // In 12-hour form the list index is the hour modulo 12, so index 0 shows 12.
            for (int hour = 0; hour < (is24Hours ? 24 : 12); hour++)
                cmbHour.Items.Add((is24Hours || hour > 0 ? hour : 12).ToString("00"));
            cmbAmPm.Visibility = is24Hours ? Visibility.Collapsed : Visibility.Visible;
            showingTime = false;
            ShowTime();
        }

        private void ShowTime()
        {
            showingTime = true;
            int hour = SelectedTime.Hours;
            cmbHour.SelectedIndex = is24Hours ? hour : hour % 12;
            cmbAmPm.SelectedIndex = hour >= 12 ? 1 : 0;
            cmbMinute.SelectedIndex = SelectedTime.Minutes;
            showingTime = false;
        }

        private void Part_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (showingTime || cmbHour.SelectedIndex < 0 || cmbMinute.SelectedIndex < 0)
                return;
            int hour = cmbHour.SelectedIndex + (!is24Hours && cmbAmPm.SelectedIndex == 1 ? 12 : 0);
            SelectedTime = new TimeSpan(hour, cmbMinute.SelectedIndex, 0);
            // A time clamped back to the old value raises no change, so the parts are reset here.
            ShowTime();
        }

        #endregion
    }
}
