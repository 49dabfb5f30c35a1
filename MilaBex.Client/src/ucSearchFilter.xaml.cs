/*
 * Lets the user choose a date range (week, month, year, or a range picked in a dialog) and
 * time-of-day slots, and keeps every choice in static fields of GeneralDeclaration that other code
 * reads. After each change it asks the nearest enclosing UserControl to refresh by calling that
 * host's public FillData(from, to) and DisableLoadControls() through reflection, so the host needs
 * no shared interface. On load it finds that host, highlights the button for the stored criteria,
 * and shows the glucose or blood-pressure slot panels depending on the selected device class and
 * which App page instance is the host. Button handlers follow one order: store the criteria,
 * restyle the buttons, recompute the dates, then search.
 */
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucSearchFilter.xaml
    /// </summary>
    public partial class ucSearchFilter : UserControl
    {
        /// <summary>
        /// Dialog from the most recent Date click; only its isDateSelected flag is read, after
        /// ShowDialog returns.
        /// </summary>
        chDateSelecter dateSelector;
        /// <summary>
        /// Cached nearest UserControl ancestor. DoPageLoad sets it, and SearchDataForParentControl
        /// sets it if it is still null. It is compared by reference with App page instances to
        /// decide which panels show and whether the date range is displayed.
        /// </summary>
        UserControl parentUserControl;
        public ucSearchFilter()
        {
            InitializeComponent();
            // The work is deferred to Loaded because the control has no visual parent in its
            // constructor. Loaded fires each time the control enters a visual tree, so DoPageLoad
            // can run more than once.
            Loaded += ucSearchFilter_Loaded;
        }
        void ucSearchFilter_Loaded(object sender, RoutedEventArgs e)
        {
            DoPageLoad();
        }
        /// <summary>
        /// btn Week Filter event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnWeekFilter_Click(object sender, RoutedEventArgs e)
        {
            // Pressing a date button puts the criteria into the enum field, while DoPageLoad reads
            // the string field dateSearchCriteria for its initial highlight.
            GeneralDeclaration.currentDateSearchCriteria = DateSearchCriteria.Week;
            ResetButtonStyle();
            SetButtonStyle(btnWeekFilter);
            HelperMethods.SetDates(DateSearchCriteria.Week, DateTime.Now);
            // ToDate must be assigned before the next line, because GetFromDate receives
            // GeneralDeclaration.iDays together with this ToDate. DateTime.Now is read twice, so
            // the value passed to SetDates and ToDate can differ by a few ticks.
            GeneralDeclaration.ToDate = DateTime.Now;
            GeneralDeclaration.FromDate = HelperMethods.GetFromDate(GeneralDeclaration.iDays, GeneralDeclaration.ToDate);
            // The search passes the FromDate and ToDate values stored just above.
            SearchDataForParentControl();
        }
        /// <summary>
        /// btn Month Filter event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnMonthFilter_Click(object sender, RoutedEventArgs e)
        {
            // Same sequence as the week handler, using the Month criteria.
            GeneralDeclaration.currentDateSearchCriteria = DateSearchCriteria.Month;
            ResetButtonStyle();
            SetButtonStyle(btnMonthFilter);
            HelperMethods.SetDates(DateSearchCriteria.Month, DateTime.Now);
            GeneralDeclaration.ToDate = DateTime.Now;
            GeneralDeclaration.FromDate = HelperMethods.GetFromDate(GeneralDeclaration.iDays, GeneralDeclaration.ToDate);
            SearchDataForParentControl();
        }
        /// <summary>
        /// btn Year Filter event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void btnYearFilter_Click(object sender, RoutedEventArgs e)
        {
            // Same sequence as the week handler, using the Year criteria. This handler is public,
            // unlike the week and month handlers.
            GeneralDeclaration.currentDateSearchCriteria = DateSearchCriteria.Year;
            ResetButtonStyle();
            SetButtonStyle(btnYearFilter);
            HelperMethods.SetDates(DateSearchCriteria.Year, DateTime.Now);
            GeneralDeclaration.ToDate = DateTime.Now;
            GeneralDeclaration.FromDate = HelperMethods.GetFromDate(GeneralDeclaration.iDays, GeneralDeclaration.ToDate);
            SearchDataForParentControl();
        }
        /// <summary>
        /// btn Date Filter event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDateFilter_Click(object sender, RoutedEventArgs e)
        {
            // The criteria becomes SelectDate before the dialog opens and keeps that value even if
            // no date is selected.
            GeneralDeclaration.currentDateSearchCriteria = DateSearchCriteria.SelectDate;
            dateSelector = new chDateSelecter();
            dateSelector.ShowDialog();
            // This handler never assigns FromDate or ToDate itself. The search uses whatever
            // values GeneralDeclaration holds once the dialog has closed. If no date was selected,
            // the highlight stays as it was and no search runs.
            if (dateSelector.isDateSelected)
            {
                ResetButtonStyle();
                SetButtonStyle(btnDateFilter);
                SearchDataForParentControl();
            }
        }
        /// <summary>
        /// btn TimeSlot event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnTimeSlot_Click(object sender, RoutedEventArgs e)
        {
            // A new selector is created on each click. OnSearch must be subscribed before
            // ShowDialog because ShowDialog blocks until the dialog closes, and searches raised
            // while it is open have to reach this control.
            chTimeSelector tSlot = new chTimeSelector();
            tSlot.OnSearch += chTimeSelector_OnSearch;
            tSlot.ShowDialog();
        }
        /// <summary>
        /// chk Whole Day event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkWholeDay_Click(object sender, RoutedEventArgs e)
        {
            // The slot list is rebuilt from scratch on every click. Checking Whole Day leaves only
            // RESTOFTHEDAY and clears Morning and Evening. Unchecking it adds both Morning and
            // Evening and ticks both boxes, so the list is never empty after this handler. Setting
            // IsChecked in code does not raise Click, so these assignments cause no recursion.
            GeneralDeclaration.bloodPresureSearchTimeSlots.Clear();
            if (chkWholeDay.IsChecked == true)
            {
                GeneralDeclaration.bloodPresureSearchTimeSlots.Add(TimePeriod.RESTOFTHEDAY);
                chkMorning.IsChecked = false;
                chkEvening.IsChecked = false;
            }
            else
            {
                GeneralDeclaration.bloodPresureSearchTimeSlots.Add(TimePeriod.Morning);
                GeneralDeclaration.bloodPresureSearchTimeSlots.Add(TimePeriod.Evening);
                chkMorning.IsChecked = true;
                chkEvening.IsChecked = true;
            }
            SearchDataForParentControl();
        }
        /// <summary>
        /// chk Time Period event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkTimePeriod_Click(object sender, RoutedEventArgs e)
        {
            // The list follows the Morning and Evening boxes. For example, Morning checked and
            // Evening unchecked gives [Morning] and unchecks Whole Day. Both checked gives
            // [Morning, Evening]. Both unchecked falls back to [RESTOFTHEDAY] and ticks Whole Day,
            // so the list is never left empty.
            GeneralDeclaration.bloodPresureSearchTimeSlots.Clear();
            if (chkMorning.IsChecked == true)
            {
                GeneralDeclaration.bloodPresureSearchTimeSlots.Add(TimePeriod.Morning);
                chkWholeDay.IsChecked = false;
            }
            if (chkEvening.IsChecked == true)
            {
                GeneralDeclaration.bloodPresureSearchTimeSlots.Add(TimePeriod.Evening);
                chkWholeDay.IsChecked = false;
            }
            if (chkEvening.IsChecked == false && chkMorning.IsChecked == false)
            {
                GeneralDeclaration.bloodPresureSearchTimeSlots.Add(TimePeriod.RESTOFTHEDAY);
                chkWholeDay.IsChecked = true;
            }
            SearchDataForParentControl();
        }
        /// <summary>
        /// chk TimeSelector_OnSearch event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void chTimeSelector_OnSearch(object sender, RoutedEventArgs e)
        {
            // The glucose tooltip is rebuilt after each search so that it matches
            // GeneralDeclaration.glucoseSearchTimeSlots as it stands at that moment.
            SearchDataForParentControl();
            SetToolTipForTimeSlot();
        }
        /// <summary>
        /// Page load event
        /// </summary>
        public void DoPageLoad()
        {
            // The host is looked up again on every load and overwrites any cached value.
            parentUserControl = FindParentUserControl(this);
            SetDefaultButtonStyle(GeneralDeclaration.dateSearchCriteria);
            // The glucose slot border shows only when a blood glucose monitor is selected and the
            // host is not the App.glucoseData instance. The comparison is by reference.
            if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.BloodGlucoseMonitor && parentUserControl != App.glucoseData)
            {
                bdrGlucoseTimeSlots.Visibility = System.Windows.Visibility.Visible;
                SetToolTipForTimeSlot();
            }
            else
            {
                bdrGlucoseTimeSlots.Visibility = System.Windows.Visibility.Collapsed;
            }

            // Blood-pressure slot panels show for a blood pressure monitor unless the host is
            // App.data. On App.dataAnalysis only the Whole Day border is hidden. The checkboxes
            // are then synced to the shared list and given their time-range tooltips.
            if (GeneralDeclaration.CurrentSelectedDeviceClassName == DeviceClassName.BloodPressureMonitor && parentUserControl != App.data)
            {
                if (parentUserControl != App.dataAnalysis)
                {
                    bdrBloodPresureWholeDay.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    bdrBloodPresureWholeDay.Visibility = System.Windows.Visibility.Collapsed;
                }
                bdrBloodPresureTimeBlocks.Visibility = System.Windows.Visibility.Visible;
                FillAllCheckbox();
                SetCheckBoxToolTip();
            }
            else
            {
                bdrBloodPresureTimeBlocks.Visibility = System.Windows.Visibility.Collapsed;
                bdrBloodPresureWholeDay.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
        /// <summary>
        /// setting default serch filter button style application load
        /// </summary>
        /// <param name="dateSearchCriteria"></param>
        private void SetDefaultButtonStyle(string dateSearchCriteria)
        {
            ResetButtonStyle();
            // The string is matched against enum names, and if none matches every button keeps the
            // normal style. A null argument throws at ToString.
            if (dateSearchCriteria.ToString().Equals(DateSearchCriteria.Week.ToString()))
                SetButtonStyle(btnWeekFilter);
            else if (dateSearchCriteria.ToString().Equals(DateSearchCriteria.Month.ToString()))
                SetButtonStyle(btnMonthFilter);
            else if (dateSearchCriteria.ToString().Equals(DateSearchCriteria.Year.ToString()))
                SetButtonStyle(btnYearFilter);
            else if (dateSearchCriteria.ToString().Equals(DateSearchCriteria.SelectDate.ToString()))
                SetButtonStyle(btnDateFilter);
        }
        /// <summary>
        /// find parent usercontrol of a given control
        /// </summary>
        /// <param name="child"></param>
        /// <returns></returns>
        public UserControl FindParentUserControl(DependencyObject child)
        {
            // The search starts at the parent rather than this control, so the result is the
            // closest UserControl ancestor, found one level at a time by recursion. For example,
            // with the chain ucSearchFilter to Grid to page, the Grid is not a UserControl, so the
            // method recurses and returns the page. It returns null when it reaches the root
            // without finding one.
            DependencyObject parentDependencyObject = VisualTreeHelper.GetParent(child);
            if (parentDependencyObject == null)
                return null;
            UserControl parentUserControl = parentDependencyObject as UserControl;
            if (parentUserControl != null)
            {
                return parentUserControl;
            }
            else
            {
                return FindParentUserControl(parentDependencyObject);
            }
        }

        /// <summary>
        /// Reset button style for search filter
        /// </summary>
        public void ResetButtonStyle()
        {
            // Each button's Content must be a TextBlock. Otherwise the cast yields null and the
            // Style assignment throws.
            var weekTextBlock = (btnWeekFilter.Content as TextBlock);
            var monthTextBlock = (btnMonthFilter.Content as TextBlock);
            var yearTextBlock = (btnYearFilter.Content as TextBlock);
            var dateTextBlock = (btnDateFilter.Content as TextBlock);
            // All four buttons get TextNormal. Callers run this before SetButtonStyle so that only
            // one button ends up highlighted.
            weekTextBlock.Style = Application.Current.Resources["TextNormal"] as Style;
            monthTextBlock.Style = Application.Current.Resources["TextNormal"] as Style;
            yearTextBlock.Style = Application.Current.Resources["TextNormal"] as Style;
            dateTextBlock.Style = Application.Current.Resources["TextNormal"] as Style;
        }
        /// <summary>
        /// Set button style for search filter
        /// </summary>
        /// <param name="btn"></param>
        public void SetButtonStyle(Button btn)
        {
            // The same TextBlock assumption applies here, and the style comes from the
            // SelectedFilter application resource.
            var buttonTextBlock = (btn.Content as TextBlock);
            buttonTextBlock.Style = Application.Current.Resources["SelectedFilter"] as Style;
        }
        /// <summary>
        /// /searh data for parent control
        /// </summary>
        public void SearchDataForParentControl()
        {
            // This covers a search that runs before Loaded. If there is still no UserControl
            // ancestor, the GetType call below throws.
            if (parentUserControl == null)
                parentUserControl = FindParentUserControl(this);

            // GetMethod by name finds a public instance method. If the host has none, FillData is
            // skipped. If FillData is overloaded, GetMethod throws AmbiguousMatchException. The
            // arguments are passed as from, then to.
            MethodInfo myMethodInfo = parentUserControl.GetType().GetMethod("FillData");
            if (myMethodInfo != null)
                myMethodInfo.Invoke(parentUserControl, new object[] { GeneralDeclaration.FromDate, GeneralDeclaration.ToDate });

            // The date range is shown only when the host is App.overviewOfScale and is hidden for
            // every other host.
            if (parentUserControl != App.overviewOfScale)
                App.ShowHideDateRange(false);
            else
                App.ShowHideDateRange(true);

            // DisableLoadControls runs after FillData and with no arguments, and only if the host
            // declares it.
            MethodInfo myMethodInfoDisableLoadControl = parentUserControl.GetType().GetMethod("DisableLoadControls");
            if (myMethodInfoDisableLoadControl != null)
                myMethodInfoDisableLoadControl.Invoke(parentUserControl, new object[] { });
        }

        /// <summary>
        /// Each of the three boxes is checked exactly when its period is in the shared list. This
        /// mirrors the list into the UI without changing it, and no Click handlers fire.
        /// </summary>
        public void FillAllCheckbox()
        {
            if (GeneralDeclaration.bloodPresureSearchTimeSlots.Contains(TimePeriod.Morning))
            {
                chkMorning.IsChecked = true;
            }
            else
            {
                chkMorning.IsChecked = false;
            }

            if (GeneralDeclaration.bloodPresureSearchTimeSlots.Contains(TimePeriod.Evening))
            {
                chkEvening.IsChecked = true;
            }
            else
            {
                chkEvening.IsChecked = false;
            }

            if (GeneralDeclaration.bloodPresureSearchTimeSlots.Contains(TimePeriod.RESTOFTHEDAY))
            {
                chkWholeDay.IsChecked = true;
            }
            else
            {
                chkWholeDay.IsChecked = false;
            }
        }

        /// <summary>
        /// Set ToolTop of time slot button
        /// </summary>
        private void SetToolTipForTimeSlot()
        {
            // For each glucose block present, the matching localized resource text is appended in
            // this fixed order, separated by a comma and a newline, whatever the order of the
            // list. For example, [Post_Lunch, Pre_Breakfast] gives the PreBreakfast text followed
            // by the PostLunch text. A null or empty list produces a hidden tooltip with empty
            // content.
            string toolTipText = string.Empty;
            ToolTip tp = new ToolTip();
            if (GeneralDeclaration.glucoseSearchTimeSlots != null && GeneralDeclaration.glucoseSearchTimeSlots.Count > 0)
            {
                if (GeneralDeclaration.glucoseSearchTimeSlots.Contains(GlucoseTimeBlocks.Pre_Breakfast))
                    toolTipText += (toolTipText != string.Empty ? ",\n" : string.Empty) + Application.Current.Resources["GlucoseTimeSlot_CHK_PreBreakfast"];

                if (GeneralDeclaration.glucoseSearchTimeSlots.Contains(GlucoseTimeBlocks.Post_Breakfast))
                    toolTipText += (toolTipText != string.Empty ? ",\n" : string.Empty) + Application.Current.Resources["GlucoseTimeSlot_CHK_PostBreakfast"];

                if (GeneralDeclaration.glucoseSearchTimeSlots.Contains(GlucoseTimeBlocks.Pre_Lunch))
                    toolTipText += (toolTipText != string.Empty ? ",\n" : string.Empty) + Application.Current.Resources["GlucoseTimeSlot_CHK_PreLunch"];

                if (GeneralDeclaration.glucoseSearchTimeSlots.Contains(GlucoseTimeBlocks.Post_Lunch))
                    toolTipText += (toolTipText != string.Empty ? ",\n" : string.Empty) + Application.Current.Resources["GlucoseTimeSlot_CHK_PostLunch"];

                if (GeneralDeclaration.glucoseSearchTimeSlots.Contains(GlucoseTimeBlocks.Pre_Dinner))
                    toolTipText += (toolTipText != string.Empty ? ",\n" : string.Empty) + Application.Current.Resources["GlucoseTimeSlot_CHK_PreDinner"];

                if (GeneralDeclaration.glucoseSearchTimeSlots.Contains(GlucoseTimeBlocks.Post_Dinner))
                    toolTipText += (toolTipText != string.Empty ? ",\n" : string.Empty) + Application.Current.Resources["GlucoseTimeSlot_CHK_PostDinner"];

                if (GeneralDeclaration.glucoseSearchTimeSlots.Contains(GlucoseTimeBlocks.Bedtime))
                    toolTipText += (toolTipText != string.Empty ? ",\n" : string.Empty) + Application.Current.Resources["GlucoseTimeSlot_CHK_BedTime"];

                tp.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                tp.Visibility = System.Windows.Visibility.Hidden;
            }

            tp.Content = toolTipText;
            // The tooltip is attached to the slot border rather than to a button.
            ToolTipService.SetToolTip(bdrGlucoseTimeSlots, tp);
        }

        /// <summary>
        /// Set ToolTop checkbox's
        /// </summary>
        private void SetCheckBoxToolTip()
        {
            // With no duration settings, the existing checkbox tooltips are left unchanged.
            // Otherwise the Morning row for the blood pressure device class is found by a
            // case-insensitive Duration match. If no row matches, FirstOrDefault returns null and
            // the property access throws. If StartTime or EndTime has no value, .Value throws
            // InvalidOperationException.
            if (GeneralDeclaration.DurationSettingsForCurrentUser.Count > 0)
            {
                DateTime startTime = GeneralDeclaration.DurationSettingsForCurrentUser.Where(d => d.DeviceClassId == Convert.ToInt32(DeviceClassName.BloodPressureMonitor) && d.Duration.Equals(TimePeriod.Morning.ToString(), StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault().StartTime.Value;
                string startTimeMorning = startTime.ToString(GeneralMethods.TimeFormat(), GeneralDeclaration.englishCultureInfo);
                DateTime endTime = GeneralDeclaration.DurationSettingsForCurrentUser.Where(d => d.DeviceClassId == Convert.ToInt32(DeviceClassName.BloodPressureMonitor) && d.Duration.Equals(TimePeriod.Morning.ToString(), StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault().EndTime.Value;
                string endTimeMorning = endTime.ToString(GeneralMethods.TimeFormat(), GeneralDeclaration.englishCultureInfo);
                // The times are formatted with GeneralMethods.TimeFormat in the English culture,
                // then substituted for the [val1] and [val2] placeholders of the shared tooltip
                // template.
                chkMorning.ToolTip = Application.Current.Resources["SearchFilter_Chk_ToolTip"].ToString().Replace("[val1]", startTimeMorning).Replace("[val2]", endTimeMorning);

                // startTime and endTime are reused for the Evening row, which is looked up and
                // formatted the same way as the Morning row.
                startTime = GeneralDeclaration.DurationSettingsForCurrentUser.Where(d => d.DeviceClassId == Convert.ToInt32(DeviceClassName.BloodPressureMonitor) && d.Duration.Equals(TimePeriod.Evening.ToString(), StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault().StartTime.Value;
                string startTimeEvening = startTime.ToString(GeneralMethods.TimeFormat(), GeneralDeclaration.englishCultureInfo);
                endTime = GeneralDeclaration.DurationSettingsForCurrentUser.Where(d => d.DeviceClassId == Convert.ToInt32(DeviceClassName.BloodPressureMonitor) && d.Duration.Equals(TimePeriod.Evening.ToString(), StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault().EndTime.Value;
                string endTimeEvening = endTime.ToString(GeneralMethods.TimeFormat(), GeneralDeclaration.englishCultureInfo);
                chkEvening.ToolTip = Application.Current.Resources["SearchFilter_Chk_ToolTip"].ToString().Replace("[val1]", startTimeEvening).Replace("[val2]", endTimeEvening);
            }
        }
    }
}
