/*
 * Lets the user split a day into time periods by dragging four ordered sliders, either for the
 * blood pressure settings or for the glucose settings. It also turns the slider positions back
 * into duration settings records. On Loaded, DoPageLoad picks the mode from the nearest
 * UserControl ancestor, loads that device class's stored periods into the sliders and
 * TimePeriod1–4, and then sets pageLoadComplete. After that, each ValueChanged handler keeps the
 * sliders at least one unit apart, recomputes its TimePeriod and redraws the coloured gap columns
 * and highlight borders. A double-click opens a dialog bounded by the neighbouring sliders, and
 * GetDeviceClassDurationSettings builds the records to save from the TimePeriod values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using MilaBex.Service;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucTimePeriodSlider.xaml
    /// </summary>
    public partial class ucTimePeriodSlider : UserControl
    {
        #region Global Declarations

        private PatientService patientService;

        /// <summary>
        /// Registered with a default of 0 for Minimum and for each slider value, and 1 for Maximum.
        /// The CLR properties below are plain GetValue/SetValue wrappers, so bindings and styles
        /// apply to them.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(double),
            typeof(ucTimePeriodSlider),
            new UIPropertyMetadata(0d));

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(double),
            typeof(ucTimePeriodSlider),
            new UIPropertyMetadata(1d));

        public static readonly DependencyProperty Slider1ValueProperty =
            DependencyProperty.Register("Slider1Value", typeof(double),
            typeof(ucTimePeriodSlider),
            new UIPropertyMetadata(0d));

        public static readonly DependencyProperty Slider2ValueProperty =
            DependencyProperty.Register("Slider2Value", typeof(double),
            typeof(ucTimePeriodSlider),
            new UIPropertyMetadata(0d));

        public static readonly DependencyProperty Slider3ValueProperty =
            DependencyProperty.Register("Slider3Value", typeof(double),
            typeof(ucTimePeriodSlider),
            new UIPropertyMetadata(0d));

        public static readonly DependencyProperty Slider4ValueProperty =
            DependencyProperty.Register("Slider4Value", typeof(double),
            typeof(ucTimePeriodSlider),
            new UIPropertyMetadata(0d));

        /// <summary>
        /// Dialog from the most recent double-click; adjustSliderTime_OnInsert reads its
        /// selectedValue.
        /// </summary>
        public chAdjustSliderTime adjustSliderTime;
        /// <summary>
        /// Slider that opened the dialog; the value confirmed in the dialog is written back to this
        /// slider.
        /// </summary>
        public Slider currentSelectedSlider = null;
        /// <summary>
        /// Nearest UserControl ancestor, set by DoPageLoad and compared by reference with
        /// App.bpSettings and App.glucoseSettings to choose BP or glucose behaviour. While it is
        /// null, Slider2 and Slider4 use the glucose storyboards and highlight no border.
        /// </summary>
        private UserControl parentUserControl = null;

        //To track page load and block unsaved changes popup
        private bool pageLoadComplete = false;

        /// <summary>
        /// Device class whose stored durations are loaded and returned; set in DoPageLoad and 0
        /// until then.
        /// </summary>
        public int currentDeviceClassId;

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public double Slider1Value
        {
            get { return (double)GetValue(Slider1ValueProperty); }
            set { SetValue(Slider1ValueProperty, value); }
        }

        public double Slider2Value
        {
            get { return (double)GetValue(Slider2ValueProperty); }
            set { SetValue(Slider2ValueProperty, value); }
        }

        public double Slider3Value
        {
            get { return (double)GetValue(Slider3ValueProperty); }
            set { SetValue(Slider3ValueProperty, value); }
        }

        public double Slider4Value
        {
            get { return (double)GetValue(Slider4ValueProperty); }
            set { SetValue(Slider4ValueProperty, value); }
        }

        /// <summary>
        /// Time of each slider boundary; loaded from the stored settings during DoPageLoad, then
        /// derived from the slider value after each move.
        /// </summary>
        public TimeSpan TimePeriod1 { get; set; }
        public TimeSpan TimePeriod2 { get; set; }
        public TimeSpan TimePeriod3 { get; set; }
        public TimeSpan TimePeriod4 { get; set; }
        #endregion

        public ucTimePeriodSlider()
        {
            InitializeComponent();

            //Tool tip
            this.Slider1.ToolTip = "";
            // An empty string instead of null lets ToolTipOpening fire, and SetToolTipContent
            // builds the real text at that moment from the current labels.
            Slider1.ToolTipOpening += tooltip1_ToolTipOpening;
            this.Slider2.ToolTip = "";
            Slider2.ToolTipOpening += tooltip1_ToolTipOpening;
            this.Slider3.ToolTip = "";
            Slider3.ToolTipOpening += tooltip1_ToolTipOpening;
            this.Slider4.ToolTip = "";
            Slider4.ToolTipOpening += tooltip1_ToolTipOpening;

            this.patientService = new PatientService();
            // Loading waits for Loaded because DoPageLoad walks the visual tree, which has no
            // parent yet inside the constructor.
            this.Loaded += ucTimePeriodSlider_Loaded;
        }

        /// <summary>
        /// Runs DoPageLoad only when the settings combo is on BP or glucose settings, or when the
        /// profile tab control shows index 1 or 3. In any other state pageLoadComplete stays false,
        /// so the handlers neither clamp nor update TimePeriod values. Loaded can fire again when
        /// the control is re-added to the tree, and each run reloads from the stored settings.
        /// </summary>
        void ucTimePeriodSlider_Loaded(object sender, RoutedEventArgs e)
        {
            //if settings page or recieve mode
            if (GeneralDeclaration.currentSelectedSettingsItem == Core.Enums.SettingsComboItems.BPSetting
                || GeneralDeclaration.currentSelectedSettingsItem == Core.Enums.SettingsComboItems.GlucoseSetting)
                DoPageLoad();
            else if (App.profileTabControl.tbUserProfileMainControl.SelectedIndex == 1 || App.profileTabControl.tbUserProfileMainControl.SelectedIndex == 3)//Receive mode
                DoPageLoad();
        }

        private void tooltip1_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            SetToolTipContent(sender);
        }

        /// <summary>
        /// Collapses all five highlight borders before a ValueChanged handler shows only the ones
        /// for the moved slider. It then resizes the gap columns to the new positions.
        /// </summary>
        public void InvisibleAllColor()
        {
            Border1.Visibility = Visibility.Collapsed;
            Border2.Visibility = Visibility.Collapsed;
            Border3.Visibility = Visibility.Collapsed;
            Border4.Visibility = Visibility.Collapsed;
            Border5.Visibility = Visibility.Collapsed;

            SliderColorPosition();
        }

        public void SliderColorPosition()
        {
            // Each position is rounded to a whole number with Convert.ToInt16, which throws
            // OverflowException above 32767, so slider values and Maximum must stay within that
            // range.
            double Slider_Value_Max = Convert.ToInt16(Slider1.Maximum);
            double Pos1 = Convert.ToInt16(Slider1.Value);
            double Pos2 = Convert.ToInt16(Slider2.Value);
            double Pos3 = Convert.ToInt16(Slider3.Value);
            double Pos4 = Convert.ToInt16(Slider4.Value);
            // Distance from the last slider to the end of the track, drawn as the fifth column.
            double Pos5 = (Convert.ToInt16(Slider_Value_Max) - (Convert.ToInt16(Slider4.Value)));

            // Every gap is scaled by the same factor, Maximum/100, so as star widths the columns
            // keep the ratio of the raw distances. For example, with Maximum 1440 and sliders at
            // 360, 720, 1080 and 1320, the five columns get proportions 360, 360, 360, 240 and
            // 120.
            var Gab1 = ((Slider_Value_Max * Pos1) / 100);
            var Gab2 = (Slider_Value_Max * (Pos2 - Pos1) / 100);
            var Gab3 = (Slider_Value_Max * (Pos3 - Pos2) / 100);
            var Gab4 = (Slider_Value_Max * (Pos4 - Pos3) / 100);
            var Gab5 = (Slider_Value_Max * Pos5 / 100);

            // A negative gap, which occurs while two sliders are briefly out of order, leaves that
            // column at its previous width, because GridLength throws on negative values.
            if (Gab1 >= 0)
                Gap1.Width = new GridLength(Gab1, GridUnitType.Star);
            if (Gab2 >= 0)
                Gap2.Width = new GridLength(Gab2, GridUnitType.Star);
            if (Gab3 >= 0)
                Gap3.Width = new GridLength(Gab3, GridUnitType.Star);
            if (Gab4 >= 0)
                Gap4.Width = new GridLength(Gab4, GridUnitType.Star);
            if (Gab5 >= 0)
                Gap5.Width = new GridLength(Gab5, GridUnitType.Star);
        }

        /// <summary>
        /// Once loading is done, keeps Slider1 at or above its minimum and at least one unit below
        /// Slider2. Assigning Slider1.Value here raises this handler again with the corrected
        /// value. For example, with Slider2 at 720, dragging Slider1 to 730 sets it to 719.
        /// </summary>
        private void Slider1_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            System.Windows.Media.Animation.Storyboard myStoryboard;
            myStoryboard = (System.Windows.Media.Animation.Storyboard)this.Resources["BluetoWhite1"];
            myStoryboard.Begin();

            if (pageLoadComplete)//To track page load and block unsaved changes popup
            {
                if (e.NewValue <= Slider1.Minimum)
                    Slider1.Value = Slider1.Minimum;

                if (e.NewValue >= Slider2.Value)
                    Slider1.Value = Slider2.Value - 1;

                // Derived from the corrected Slider1.Value rather than e.NewValue, so TimePeriod1
                // never holds a rejected position.
                TimePeriod1 = HelperMethods.GetTimeSpanFromSliderValues(Slider1.Value);
            }

            InvisibleAllColor();
            // Slider1 starts the first period in both modes, so Border2 is highlighted whatever
            // the parent is.
            Border2.Visibility = Visibility.Visible;
        }

        private void Slider2_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            System.Windows.Media.Animation.Storyboard myStoryboard;
            // In BP mode, sliders 1 and 2 mark the start and end of one period, so they share
            // storyboard BluetoWhite1; in glucose mode, each slider has its own storyboard.
            if (parentUserControl != null && parentUserControl == App.bpSettings)
                myStoryboard = (System.Windows.Media.Animation.Storyboard)this.Resources["BluetoWhite1"];
            else
                myStoryboard = (System.Windows.Media.Animation.Storyboard)this.Resources["BluetoWhite2"];

            myStoryboard.Begin();

            if (pageLoadComplete)//To track page load and block unsaved changes popup
            {
                // Keeps Slider2 one unit inside both neighbours. For example, with Slider1 at 360
                // and Slider3 at 1080, a drag to 300 becomes 361 and a drag to 1100 becomes 1079.
                if (e.NewValue <= Slider1.Value)
                    Slider2.Value = Slider1.Value + 1;

                if (e.NewValue >= Slider3.Value)
                    Slider2.Value = Slider3.Value - 1;

                TimePeriod2 = HelperMethods.GetTimeSpanFromSliderValues(Slider2.Value);
            }

            InvisibleAllColor();

            // Highlights Border2 in BP mode, because sliders 1 and 2 bound the same period, and
            // Border3 in glucose mode. With no recognised parent, every border stays collapsed.
            if (parentUserControl != null && parentUserControl == App.bpSettings)
                Border2.Visibility = Visibility.Visible;
            else if (parentUserControl != null && parentUserControl == App.glucoseSettings)
                Border3.Visibility = Visibility.Visible;
        }

        private void Slider3_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            System.Windows.Media.Animation.Storyboard myStoryboard;
            myStoryboard = (System.Windows.Media.Animation.Storyboard)this.Resources["BluetoWhite3"];
            myStoryboard.Begin();

            if (pageLoadComplete)//To track page load and block unsaved changes popup
            {
                // Same rule as Slider2, one unit inside Slider2 and Slider4. With Slider4 at 1320,
                // a drag to 1400 becomes 1319.
                if (e.NewValue <= Slider2.Value)
                    Slider3.Value = Slider2.Value + 1;

                if (e.NewValue >= Slider4.Value)
                    Slider3.Value = Slider4.Value - 1;

                TimePeriod3 = HelperMethods.GetTimeSpanFromSliderValues(Slider3.Value);
            }

            InvisibleAllColor();
            // Slider3 starts the second BP period and the third glucose period, both drawn by
            // Border4.
            Border4.Visibility = Visibility.Visible;
        }

        private void Slider4_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            System.Windows.Media.Animation.Storyboard myStoryboard;
            // BP mode pairs Slider4 with Slider3 as the end of the same period, so it reuses
            // BluetoWhite3.
            if (parentUserControl != null && parentUserControl == App.bpSettings)
                myStoryboard = (System.Windows.Media.Animation.Storyboard)this.Resources["BluetoWhite3"];
            else
                myStoryboard = (System.Windows.Media.Animation.Storyboard)this.Resources["BluetoWhite4"];

            myStoryboard.Begin();

            if (pageLoadComplete)//To track page load and block unsaved changes popup
            {
                // Capped at the track maximum and kept at least one unit above Slider3. The lower
                // bound is checked last, so it wins if both bounds apply.
                if (e.NewValue >= Slider4.Maximum)
                    Slider4.Value = Slider4.Maximum;

                if (e.NewValue <= Slider3.Value)
                    Slider4.Value = Slider3.Value + 1;

                TimePeriod4 = HelperMethods.GetTimeSpanFromSliderValues(Slider4.Value);
            }

            InvisibleAllColor();

            if (parentUserControl != null && parentUserControl == App.bpSettings)
                Border4.Visibility = Visibility.Visible;
            else if (parentUserControl != null && parentUserControl == App.glucoseSettings)
            {
                // In glucose mode, the last period runs from Slider4 to the end of the track and
                // wraps round to the start before Slider1, so both end borders light up together.
                Border5.Visibility = Visibility.Visible;
                Border1.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// To set double click event on the slider to allow user to set the value manually
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Slider_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            currentSelectedSlider = sender as Slider;
            adjustSliderTime = new chAdjustSliderTime();
            // The dialog starts at the current value and is bounded one unit inside the
            // neighbouring sliders, which are the same limits the ValueChanged handlers enforce.
            adjustSliderTime.selectedValue = (sender as Slider).Value;

            if (sender == this.Slider1)
            {
                adjustSliderTime.minimumValue = this.Slider1.Minimum;
                adjustSliderTime.maximumValue = this.Slider2.Value - 1;
            }
            if (sender == this.Slider2)
            {
                adjustSliderTime.minimumValue = this.Slider1.Value + 1;
                adjustSliderTime.maximumValue = this.Slider3.Value - 1;
            }
            if (sender == this.Slider3)
            {
                adjustSliderTime.minimumValue = this.Slider2.Value + 1;
                adjustSliderTime.maximumValue = this.Slider4.Value - 1;
            }
            if (sender == this.Slider4)
            {
                adjustSliderTime.minimumValue = this.Slider3.Value + 1;
                // Slider4 has no right-hand neighbour, so its upper bound is the track maximum.
                adjustSliderTime.maximumValue = this.Slider4.Maximum;
            }
            adjustSliderTime.OnInsert += new RoutedEventHandler(adjustSliderTime_OnInsert);
            // ShowDialog blocks until the dialog closes, and a confirmed value comes back through
            // OnInsert. Each double-click makes a new dialog and subscription, and the handler
            // reads the latest one through the adjustSliderTime field.
            adjustSliderTime.ShowDialog();
        }

        void adjustSliderTime_OnInsert(object sender, RoutedEventArgs e)
        {
            // Writing Value raises the slider's ValueChanged handler, which re-applies the
            // neighbour limits and updates the matching TimePeriod.
            currentSelectedSlider.Value = adjustSliderTime.selectedValue;
        }

        public void DoPageLoad()
        {
            // With this cleared, the values written by FillSliderTimePeriodValues are not clamped
            // against neighbours that still hold old positions. They also do not overwrite the
            // TimePeriod values being loaded directly.
            pageLoadComplete = false;

            if (GeneralDeclaration.settings.Is24Hours)
            {
                txtblkMinimumTime.Text = GeneralDeclaration.minimumTime24Hours;
                txtblkMaximumTime.Text = GeneralDeclaration.maximumTime24Hours;
            }
            else
            {
                txtblkMinimumTime.Text = GeneralDeclaration.minimumTime12Hours;
                txtblkMaximumTime.Text = GeneralDeclaration.maximumTime12Hours;
            }

            // The parent must be found before the mode branches and before
            // FillSliderTimePeriodValues, which filters by the currentDeviceClassId set below. If
            // the parent is neither settings control, the labels and currentDeviceClassId keep
            // their previous values.
            parentUserControl = FindParentUserControl(this);

            if (parentUserControl != null && parentUserControl == App.bpSettings)
            {
                currentDeviceClassId = Convert.ToInt32(DeviceClassName.BloodPressureMonitor);
                txtblkTimePeriod1.Text = Application.Current.Resources["TimePeriodSlider_TimePeriod_Morning"].ToString();
                txtblkTimePeriod2.Text = Application.Current.Resources["TimePeriodSlider_TimePeriod_Daytime"].ToString();
                txtblkTimePeriod3.Text = Application.Current.Resources["TimePeriodSlider_TimePeriod_Evening"].ToString();
                txtblkTimePeriod4.Text = Application.Current.Resources["TimePeriodSlider_TimePeriod_Night"].ToString();

                // The animated borders 2 and 4 are hidden in BP mode and shown in glucose mode.
                BluetoWhiteBorder2.Visibility = Visibility.Hidden;
                BluetoWhiteBorder4.Visibility = Visibility.Hidden;
            }
            else if (parentUserControl != null && parentUserControl == App.glucoseSettings)
            {
                currentDeviceClassId = Convert.ToInt32(DeviceClassName.BloodGlucoseMonitor);
                txtblkTimePeriod1.Text = Application.Current.Resources["TimePeriodSlider_TimePeriod_Breakfast"].ToString(); ;
                txtblkTimePeriod2.Text = Application.Current.Resources["TimePeriodSlider_TimePeriod_Lunch"].ToString();
                txtblkTimePeriod3.Text = Application.Current.Resources["TimePeriodSlider_TimePeriod_Dinner"].ToString();
                txtblkTimePeriod4.Text = Application.Current.Resources["TimePeriodSlider_TimePeriod_Bedtime"].ToString();

                BluetoWhiteBorder2.Visibility = Visibility.Visible;
                BluetoWhiteBorder4.Visibility = Visibility.Visible;
            }

            FillSliderTimePeriodValues();

            // Redraws the gap columns for the loaded positions with every highlight border
            // collapsed.
            InvisibleAllColor();

            // From here on, slider moves are clamped and written into TimePeriod1–4.
            pageLoadComplete = true;
        }

        private void FillSliderTimePeriodValues()
        {
            List<DeviceClassDurationSettings> durationSettings = new List<DeviceClassDurationSettings>();
            // Reads only the current user's entries for the device class chosen in DoPageLoad.
            // When none match, the sliders and TimePeriod values stay as they were.
            durationSettings = GeneralDeclaration.DurationSettingsForCurrentUser.Where(d => d.DeviceClassId == currentDeviceClassId).ToList();

            if (durationSettings != null && durationSettings.Count > 0)
            {
                parentUserControl = FindParentUserControl(this);

                if (parentUserControl != null && parentUserControl == App.bpSettings)
                {
                    // BP mode uses two periods. In list order, the first Morning or Evening entry
                    // sets Slider1 and Slider2 from its start and end, and the second sets Slider3
                    // and Slider4. At least two such entries with StartTime and EndTime values
                    // must exist, or the indexing or .Value throws.
                    durationSettings = durationSettings.Where(d => d.Duration == "Morning" || d.Duration == "Evening").ToList();

                    Slider1.Value = HelperMethods.GetSliderValuesFromTimeSpan(durationSettings[0].StartTime.Value.TimeOfDay);
                    Slider2.Value = HelperMethods.GetSliderValuesFromTimeSpan(durationSettings[0].EndTime.Value.TimeOfDay);
                    Slider3.Value = HelperMethods.GetSliderValuesFromTimeSpan(durationSettings[1].StartTime.Value.TimeOfDay);
                    Slider4.Value = HelperMethods.GetSliderValuesFromTimeSpan(durationSettings[1].EndTime.Value.TimeOfDay);

                    // Set here directly, because pageLoadComplete is false and the ValueChanged
                    // handlers do not derive TimePeriod values during load.
                    TimePeriod1 = durationSettings[0].StartTime.Value.TimeOfDay;
                    TimePeriod2 = durationSettings[0].EndTime.Value.TimeOfDay;
                    TimePeriod3 = durationSettings[1].StartTime.Value.TimeOfDay;
                    TimePeriod4 = durationSettings[1].EndTime.Value.TimeOfDay;
                }
                else if (parentUserControl != null && parentUserControl == App.glucoseSettings)
                {
                    // Glucose mode uses only start times. The first four entries, in list order,
                    // give the four boundaries, and each period ends where the next one starts.
                    // Fewer than four entries makes the indexing throw.
                    Slider1.Value = HelperMethods.GetSliderValuesFromTimeSpan(durationSettings[0].StartTime.Value.TimeOfDay);
                    Slider2.Value = HelperMethods.GetSliderValuesFromTimeSpan(durationSettings[1].StartTime.Value.TimeOfDay);
                    Slider3.Value = HelperMethods.GetSliderValuesFromTimeSpan(durationSettings[2].StartTime.Value.TimeOfDay);
                    Slider4.Value = HelperMethods.GetSliderValuesFromTimeSpan(durationSettings[3].StartTime.Value.TimeOfDay);

                    TimePeriod1 = durationSettings[0].StartTime.Value.TimeOfDay;
                    TimePeriod2 = durationSettings[1].StartTime.Value.TimeOfDay;
                    TimePeriod3 = durationSettings[2].StartTime.Value.TimeOfDay;
                    TimePeriod4 = durationSettings[3].StartTime.Value.TimeOfDay;
                }
            }
        }

        public void SetTimeValues(object sender, TimeSpan timeSpan, string timeSpanDisplay)
        {
            // Treats the slider value as minutes: 615 gives 10 hours and 15 minutes and the text
            // "(10:15)". Minutes are not zero-padded, so 605 gives "(10:5)".
            int hourValue = (int)(sender as Slider).Value / 60;
            int minute = (int)(sender as Slider).Value % 60;
            timeSpan = new TimeSpan(hourValue, minute, 0);
            timeSpanDisplay = "(" + hourValue + ":" + minute + ")";
        }

        /// <summary>
        /// This will return the parent UserControl of the child UserControl for which the "child" dependency object is passed.
        /// This method is called to find parent UserControl.
        /// </summary>
        /// <param name="child"></param>
        /// <returns></returns>
        public UserControl FindParentUserControl(DependencyObject child)
        {
            //get parent item
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            //we've reached the end of the tree
            if (parentObject == null)
                return null;

            //check if the parent matches the type we're looking for
            UserControl parent = parentObject as UserControl;
            // The nearest UserControl ancestor is returned. Comparisons with App.bpSettings or
            // App.glucoseSettings therefore match only when no other UserControl sits in between.
            // Before the control is in a visual tree, the first GetParent returns null.
            if (parent != null)
            {
                return parent;
            }
            else
            {
                //use recursion to proceed with next level
                return FindParentUserControl(parentObject);
            }
        }

        private void SetToolTipContent(object sender)
        {
            // Builds the tooltip as the period label, a comma and the period value text. In BP
            // mode, sliders 1 and 2 both describe period 1 and sliders 3 and 4 describe period 3,
            // because each pair marks one period's start and end. With no recognised parent, the
            // tooltip stays the empty placeholder.
            if (parentUserControl != null && parentUserControl == App.bpSettings)
            {
                if (sender == Slider1)
                    (sender as Slider).ToolTip = txtblkTimePeriod1.Text + ", " + txtblkTimePeriod1Value.Text;
                if (sender == Slider2)
                    (sender as Slider).ToolTip = txtblkTimePeriod1.Text + ", " + txtblkTimePeriod1Value.Text;
                if (sender == Slider3)
                    (sender as Slider).ToolTip = txtblkTimePeriod3.Text + ", " + txtblkTimePeriod3Value.Text;
                if (sender == Slider4)
                    (sender as Slider).ToolTip = txtblkTimePeriod3.Text + ", " + txtblkTimePeriod3Value.Text;
            }
            else if (parentUserControl != null && parentUserControl == App.glucoseSettings)
            {
                if (sender == Slider1)
                    (sender as Slider).ToolTip = txtblkTimePeriod1.Text + ", " + txtblkTimePeriod1Value.Text;
                if (sender == Slider2)
                    (sender as Slider).ToolTip = txtblkTimePeriod2.Text + ", " + txtblkTimePeriod2Value.Text;
                if (sender == Slider3)
                    (sender as Slider).ToolTip = txtblkTimePeriod3.Text + ", " + txtblkTimePeriod3Value.Text;
                if (sender == Slider4)
                    (sender as Slider).ToolTip = txtblkTimePeriod4.Text + ", " + txtblkTimePeriod4Value.Text;
            }
        }

        /// <summary>
        /// To the get device class duration settings based on user changes
        /// </summary>
        /// <returns>Returns the duration settings for the current device class</returns>
        public List<DeviceClassDurationSettings> GetDeviceClassDurationSettings()
        {
            List<DeviceClassDurationSettings> lstDeviceClass = new List<DeviceClassDurationSettings>();
            // Makes a new record for each stored entry of the current device class, including ones
            // marked deleted. It copies every field and recomputes UpdatedSource from the PC
            // prefix, the current release version, the device id and the entry's Source. The
            // entries in GeneralDeclaration are not written to.
            foreach (DeviceClassDurationSettings classSettings in GeneralDeclaration.DurationSettingsForCurrentUser)
            {
                if (classSettings.DeviceClassId == currentDeviceClassId)
                {
                    DeviceClassDurationSettings userDurationSettings = new DeviceClassDurationSettings
                    {
                        DeviceClassDurationSettingID = classSettings.DeviceClassDurationSettingID,
                        DeviceClassId = classSettings.DeviceClassId,
                        PatientId = classSettings.PatientId,
                        Duration = classSettings.Duration,
                        StartTime = classSettings.StartTime,
                        EndTime = classSettings.EndTime,
                        IsDeleted = classSettings.IsDeleted,
                        CreatedDate = classSettings.CreatedDate,
                        DeletedDate = classSettings.DeletedDate,
                        Revision = classSettings.Revision,
                        UpdatedDate = classSettings.UpdatedDate,
                        RevisionCount = classSettings.RevisionCount,
                        Source = classSettings.Source,
                        UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), 
                            GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), 
                            GeneralDeclaration.currentPatientDetails.DeviceId, 
                            classSettings.Source)
                    };

                    // Duration names are matched against the enum names, ignoring case. Glucose
                    // periods end one minute before the next boundary so adjacent blocks do not
                    // overlap: with TimePeriod1 at 06:00 and TimePeriod2 at 11:00, Breakfast is
                    // 06:00 to 10:59. Times are added to default(DateTime), so only the time of
                    // day carries meaning.
                    if (userDurationSettings.Duration.Equals(MilaBex.Core.Enums.SettingsGlucoseTimeBlocks.Breakfast.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        userDurationSettings.StartTime = default(DateTime).Add(this.timePeriodSlider.TimePeriod1);
                        userDurationSettings.EndTime = default(DateTime).Add(this.timePeriodSlider.TimePeriod2.Add(new TimeSpan(0, -1, 0)));
                    }

                    if (userDurationSettings.Duration.Equals(MilaBex.Core.Enums.SettingsGlucoseTimeBlocks.Lunch.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        userDurationSettings.StartTime = default(DateTime).Add(this.timePeriodSlider.TimePeriod2);
                        userDurationSettings.EndTime = default(DateTime).Add(this.timePeriodSlider.TimePeriod3.Add(new TimeSpan(0, -1, 0)));
                    }

                    if (userDurationSettings.Duration.Equals(MilaBex.Core.Enums.SettingsGlucoseTimeBlocks.Dinner.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        userDurationSettings.StartTime = default(DateTime).Add(this.timePeriodSlider.TimePeriod3);
                        userDurationSettings.EndTime = default(DateTime).Add(this.timePeriodSlider.TimePeriod4.Add(new TimeSpan(0, -1, 0)));
                    }

                    if (userDurationSettings.Duration.Equals(MilaBex.Core.Enums.SettingsGlucoseTimeBlocks.Bedtime.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        userDurationSettings.StartTime = default(DateTime).Add(this.timePeriodSlider.TimePeriod4);
                        // Bedtime wraps past midnight to the first boundary, giving 21:00 to 05:59
                        // when TimePeriod1 is 06:00, so its end is earlier than its start. When
                        // TimePeriod1 is zero, the end stays 00:00, because subtracting a minute
                        // would give a negative span and adding that to default(DateTime) would
                        // throw.
                        userDurationSettings.EndTime = default(DateTime).Add(this.timePeriodSlider.TimePeriod1 == new TimeSpan(0, 0, 0) ? new TimeSpan(0, 0, 0) : this.timePeriodSlider.TimePeriod1.Add(new TimeSpan(0, -1, 0)));
                    }

                    // BP periods end exactly at the second slider of each pair with no minute
                    // taken off, because the pair marks that period's own end rather than the next
                    // period's start. Entries whose Duration matches none of these names keep
                    // their stored times.
                    if (userDurationSettings.Duration.Equals(MilaBex.Core.Enums.TimePeriod.Morning.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        userDurationSettings.StartTime = default(DateTime).Add(this.timePeriodSlider.TimePeriod1);
                        userDurationSettings.EndTime = default(DateTime).Add(this.timePeriodSlider.TimePeriod2.Add(new TimeSpan(0, 0, 0)));
                    }

                    if (userDurationSettings.Duration.Equals(MilaBex.Core.Enums.TimePeriod.Evening.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        userDurationSettings.StartTime = default(DateTime).Add(this.timePeriodSlider.TimePeriod3);
                        userDurationSettings.EndTime = default(DateTime).Add(this.timePeriodSlider.TimePeriod4.Add(new TimeSpan(0, 0, 0)));
                    }

                    lstDeviceClass.Add(userDurationSettings);
                }
            }
            // Records come back in the order of DurationSettingsForCurrentUser, the same order
            // FillSliderTimePeriodValues indexes.
            return lstDeviceClass;
        }
    }
}
