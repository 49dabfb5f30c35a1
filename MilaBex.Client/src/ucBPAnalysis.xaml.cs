/*
 * Shows blood pressure and pulse statistics for the selected patient over the globally selected
 * date range. The statistics are averages, maximums and minimums, each split into morning, evening
 * and all-day cells. FillData clears the cells, shows the busy indicator and starts a
 * BackgroundWorker. Its DoWork loads the raw readings into the lstMeasurement field and returns
 * the service's per-period averages. On completion setAnalysis runs on the UI thread: it sets
 * which panels are visible, then calls GetAverageValues and then SetValues, which fills the max
 * and min grids and attaches reading tooltips. setAnalysis finally hides the busy indicator and
 * re-enables the tabs.
 */
using MilaBex.Client.HelperClasses;
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using MilaBex.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Telerik.Windows.Controls;
using System.ComponentModel;
using System.Threading;
using DataMigration;
using System.Windows.Media;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucBPAnalysis.xaml
    /// </summary>
    public partial class ucBPAnalysis : UserControl
    {
        /// <summary>
        /// GetMaxValues and GetMinValues place this between the short date and the formatted time
        /// when they build SysDateTime, DiaDateTime and PulDateTime, giving text of the form date,
        /// comma, space, time.
        /// </summary>
        private string dateTimeSeperator = ", ";
        /// <summary>
        /// Text shown in every value and average cell that has nothing to display.
        /// ClearControlValues, SetBlankOrNullValues and GetAverageValues all write it, while date
        /// cells are set to an empty string instead.
        /// </summary>
        private string noDataFoundValue = "-";
        /// <summary>
        /// Raw readings for the current patient and date range. getAnalysisValues assigns this on
        /// the worker thread, and setAnalysis, GetAverageValues and SetValues read it on the UI
        /// thread only after the worker has completed, so a load must finish before they run.
        /// GetAverageValues also changes the TimePeriod of some of its entries.
        /// </summary>
        List<Measurements> lstMeasurement;
        /// <summary>
        /// Service used to query readings. It is created in the Loaded handler and created again at
        /// the start of every getAnalysisValues call, so each load uses a fresh instance.
        /// </summary>
        MeasurementsService objMeasurementService;
        /// <summary>
        /// The single worker that runs each load. FillData only starts it when it is not already
        /// busy, so overlapping requests are dropped rather than queued.
        /// </summary>
        BackgroundWorker getAnalysisDataWorker;
        /// <summary>
        /// When true, the Loaded handler leaves App.dataAnalysis alone, so a print-layout instance
        /// does not replace the control registered there.
        /// </summary>
        bool isPrintLayout;

        /// <summary>
        /// Builds the on-screen variant. Apart from isPrintLayout being false, it does the same
        /// wiring as the constructor that takes isPrint, so a change to one should be made to both.
        /// </summary>
        public ucBPAnalysis()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(ucDataAnalysis_Loaded);
            isPrintLayout = false;
            // DoWork runs getAnalysisValues off the UI thread, and RunWorkerCompleted hands its
            // result on to setAnalysis; these two handlers are the path by which a load reaches
            // the screen.
            getAnalysisDataWorker = new BackgroundWorker();
            getAnalysisDataWorker.DoWork += new DoWorkEventHandler(getAnalysisDataWorker_DoWork);
            getAnalysisDataWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(getAnalysisDataWorker_RunWorkerCompleted);
        }

        /// <summary>
        /// Same setup as the default constructor, with isPrint deciding whether the Loaded handler
        /// registers this instance globally.
        /// </summary>
        public ucBPAnalysis(bool isPrint)
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(ucDataAnalysis_Loaded);
            isPrintLayout = isPrint;
            getAnalysisDataWorker = new BackgroundWorker();
            getAnalysisDataWorker.DoWork += new DoWorkEventHandler(getAnalysisDataWorker_DoWork);
            getAnalysisDataWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(getAnalysisDataWorker_RunWorkerCompleted);
        }

        /// <summary>
        /// The handler is attached to this control's own Loaded event, so sender is this instance;
        /// unless it is a print layout it becomes App.dataAnalysis. The service is created here, so
        /// it exists once the control has loaded.
        /// </summary>
        public void ucDataAnalysis_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender != null && !isPrintLayout)
                App.dataAnalysis = sender as ucBPAnalysis;

            objMeasurementService = new MeasurementsService();
        }

        private void btn_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        private void btn_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// btnCalculate_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCalculate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                this.Cursor = Cursors.Arrow;
                GeneralMethods.HandleError(ex);
            }
        }

        private void dpAverageFrom_KeyUp(object sender, KeyEventArgs e)
        {
            // Pressing Return in the from-date picker is handled as a click of the calculate
            // button, with a fresh RoutedEventArgs in place of the key event.
            if (e.Key == Key.Return)
            {
                btnCalculate_Click(sender, new RoutedEventArgs());
            }
        }

        private void dpAverageFrom_KeyDown(object sender, KeyEventArgs e)
        {
            // Both date pickers hand each key-down, with its original event arguments, to the
            // shared GeneralValidations.ValidDateCharacters check.
            GeneralValidations.ValidDateCharacters(sender, e);
        }

        private void dpAverageTo_KeyDown(object sender, KeyEventArgs e)
        {
            GeneralValidations.ValidDateCharacters(sender, e);
        }

        private void dpAverageFrom_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void dpAverageTo_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void btnWHO_Click(object sender, RoutedEventArgs e)
        {
            // The information window opens modally, so ShowDialog blocks this handler until the
            // window is closed.
            chInformation chInformationmsg = new chInformation();
            chInformationmsg.ShowDialog();
        }

        #region GetAnalysisValues

        /// <summary>
        /// BackGround Worker 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void getAnalysisDataWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // The worker runs on a thread-pool thread, so its culture is set before the
                // queries; culture-dependent conversions during them then use
                // GeneralDeclaration.startupCultureInfo.
                Thread.CurrentThread.CurrentCulture = GeneralDeclaration.startupCultureInfo;
                e.Result = getAnalysisValues();
            }
            catch (Exception ex)
            {
                // On failure the error is passed to GeneralMethods.HandleError from the worker
                // thread and e.Result is never set, so setAnalysis later receives null.
                GeneralMethods.HandleError(ex);
            }
        }

        private void getAnalysisDataWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // setAnalysis is queued on this control's dispatcher rather than called directly,
                // so it runs as a separate UI-thread operation. e.Result is passed as its single
                // list-of-lists argument and is null after a failed load.
                this.Dispatcher.BeginInvoke(new Action<List<List<Measurements>>>(setAnalysis), e.Result);
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }
        /// <summary>
        /// DoPageLoad
        /// </summary>
        public void DoPageLoad()
        {
            // Tabs are disabled only when no busy indicator is showing. In that same case FillData
            // also refuses to start, so a call made while the indicator is up runs only the search
            // filter's load and reloads nothing.
            if (App.busyIndicator.IsBusy == false)
                DisableLoadControls();
            this.searchFilter.DoPageLoad();
            // The range that is actually queried is read from GeneralDeclaration.FromDate and
            // ToDate by getAnalysisValues at the moment the worker runs.
            FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

        /// <summary>
        /// Fills the average cells. Morning and evening averages come from the service's
        /// precomputed AvgSystolic, AvgDiastolic and AvgPulse entries, while the all-day averages
        /// are computed here from the raw readings in lstMeasurements. Coloring needs each averaged
        /// systolic and diastolic text block to sit directly inside a Border.
        /// </summary>
        public void GetAverageValues(List<List<Measurements>> listOfAverages, List<Measurements> lstMeasurements)
        {
            Measurements objTemp;
            foreach (Measurements add in lstMeasurements)
            {
                objTemp = add;
                // A reading whose TimePeriod converts to an empty string is set to RESTOFTHEDAY here.
                // This changes the objects in the caller's list, so lstMeasurement keeps this
                // default after the call.
                if (String.IsNullOrEmpty(Convert.ToString(objTemp.TimePeriod)))
                {
                    objTemp.TimePeriod = TimePeriod.RESTOFTHEDAY;
                }
            }

            // Each count starts at 1 and is overwritten with the size of the inner list that last
            // contributed a matching entry. A period's average is shown only when its systolic sum
            // is nonzero, which means at least one entry matched, so the divisor is then at least
            // 1.
            double dblMorningSystolicAvg = 0;
            double dblMorningDiastolicAvg = 0;
            double dblMorningPulseAvg = 0;
            double dblMorningCount = 1;

            double dblEveningSystolicAvg = 0;
            double dblEveningDiastolicAvg = 0;
            double dblEveningPulseAvg = 0;
            double dblEveningCount = 1;

            double dblAllDaySystolicAvg = 0;
            double dblAllDayDiastolicAvg = 0;
            double dblAllDayPulseAvg = 0;
            double dblAllDayMeasurementCount = 1;
            double dblAllDayCount = 0;
            string dotAxis;

            foreach (List<Measurements> measurements in listOfAverages)
            {

                // Each inner list comes from the service's average query. Only entries whose
                // TimePeriod is Morning, Evening or RESTOFTHEDAY add to a sum.
                foreach (Measurements item in measurements)
                {
                    objTemp = item;
                    {
                        if (objTemp.TimePeriod == TimePeriod.Morning)
                        {
                            dblMorningSystolicAvg = dblMorningSystolicAvg + objTemp.AvgSystolic;
                            dblMorningDiastolicAvg = dblMorningDiastolicAvg + objTemp.AvgDiastolic;
                            dblMorningPulseAvg = dblMorningPulseAvg + objTemp.AvgPulse;
                            // Example: an inner list of two Morning entries with AvgSystolic 118
                            // and 122 gives a sum of 240 and a count of 2, so the morning systolic
                            // average shown is 120.
                            dblMorningCount = measurements.Count;
                        }
                        else if (objTemp.TimePeriod == TimePeriod.Evening)
                        {
                            dblEveningSystolicAvg = dblEveningSystolicAvg + objTemp.AvgSystolic;
                            dblEveningDiastolicAvg = dblEveningDiastolicAvg + objTemp.AvgDiastolic;
                            dblEveningPulseAvg = dblEveningPulseAvg + objTemp.AvgPulse;
                            dblEveningCount = measurements.Count;
                        }
                        else if (objTemp.TimePeriod == TimePeriod.RESTOFTHEDAY)
                        {
                            dblAllDaySystolicAvg = dblAllDaySystolicAvg + objTemp.AvgSystolic;
                            dblAllDayDiastolicAvg = dblAllDayDiastolicAvg + objTemp.AvgDiastolic;
                            dblAllDayPulseAvg = dblAllDayPulseAvg + objTemp.AvgPulse;
                            dblAllDayMeasurementCount = measurements.Count;
                        }
                    }
                }
            }


            //Morning
            if (!GeneralDeclaration.bloodPresureSearchTimeSlots.Contains(TimePeriod.Morning) || dblMorningSystolicAvg == 0)
            {
                txtblkMorningSystolicAvg.Text = noDataFoundValue;
                txtblkMorningDiastolicAvg.Text = noDataFoundValue;
                txtblkMorningPulseAvg.Text = noDataFoundValue;
                if (dblMorningSystolicAvg > 0) dblAllDayCount++;
            }
            else
            {
                // Rounding is away from zero, so a quotient of 120.5 shows as 121, where
                // Math.Round's default to-even rounding would give 120. ToString formats with the
                // current thread's culture.
                txtblkMorningSystolicAvg.Text = Math.Round((dblMorningSystolicAvg / dblMorningCount), MidpointRounding.AwayFromZero).ToString();
                txtblkMorningDiastolicAvg.Text = Math.Round((dblMorningDiastolicAvg / dblMorningCount), MidpointRounding.AwayFromZero).ToString();
                // The color is chosen from the rounded values read back from the text blocks. The
                // same result colors both the systolic and the diastolic border, and the pulse
                // cell gets no color.
                dotAxis = HelperMethods.GetChartAreaColor(Convert.ToDouble(txtblkMorningSystolicAvg.Text), Convert.ToDouble(txtblkMorningDiastolicAvg.Text));
                this.SetWHOColorInAverageBorder(dotAxis, txtblkMorningSystolicAvg);
                this.SetWHOColorInAverageBorder(dotAxis, txtblkMorningDiastolicAvg);

                txtblkMorningPulseAvg.Text = Math.Round((dblMorningPulseAvg / dblMorningCount), (MidpointRounding.AwayFromZero)).ToString();
                dblAllDayCount++;
            }

            //Evening
            if (!GeneralDeclaration.bloodPresureSearchTimeSlots.Contains(TimePeriod.Evening) || dblEveningSystolicAvg == 0)
            {
                txtblkEveningSystolicAvg.Text = noDataFoundValue;
                txtblkEveningDiastolicAvg.Text = noDataFoundValue;
                txtblkEveningPulseAvg.Text = noDataFoundValue;
                if (dblEveningSystolicAvg > 0) dblAllDayCount++;
            }
            else
            {
                // Evening uses the same rounding and coloring as morning, with the evening sums
                // and count.
                txtblkEveningSystolicAvg.Text = Math.Round((dblEveningSystolicAvg / dblEveningCount), MidpointRounding.AwayFromZero).ToString();
                txtblkEveningDiastolicAvg.Text = Math.Round((dblEveningDiastolicAvg / dblEveningCount), MidpointRounding.AwayFromZero).ToString();
                dotAxis = HelperMethods.GetChartAreaColor(Convert.ToDouble(txtblkEveningSystolicAvg.Text), Convert.ToDouble(txtblkEveningDiastolicAvg.Text));
                this.SetWHOColorInAverageBorder(dotAxis, txtblkEveningSystolicAvg);
                this.SetWHOColorInAverageBorder(dotAxis, txtblkEveningDiastolicAvg);

                txtblkEveningPulseAvg.Text = Math.Round((dblEveningPulseAvg / dblEveningCount), (MidpointRounding.AwayFromZero)).ToString();
                dblAllDayCount++;
            }

            //All Day
            if (dblAllDaySystolicAvg != 0)
            {
                dblAllDayCount++;
            }

            // All-day averages use every raw reading passed in, whatever its time slot or
            // IncludeInGraph flag, and not the service averages.
            if (lstMeasurements == null || lstMeasurements.Count == 0)
            {
                txtblkAllDaySystolicAvg.Text = noDataFoundValue;
                txtblkAllDayDiastolicAvg.Text = noDataFoundValue;
                txtblkAllDayPulseAvg.Text = noDataFoundValue;
            }
            else
            {
                // Enumerable.Average over nullable ints skips nulls, so readings of 120, 125 and
                // one without a systolic value average to 122.5, shown as 123. If no reading has a
                // systolic or diastolic value, Average returns null and .Value throws, which
                // setAnalysis catches. Pulse uses GetValueOrDefault, so readings that all lack a
                // pulse show 0.
                txtblkAllDaySystolicAvg.Text = Math.Round(lstMeasurements.Average(a => a.Systolic).Value, MidpointRounding.AwayFromZero).ToString();
                txtblkAllDayDiastolicAvg.Text = Math.Round(lstMeasurements.Average(a => a.Diastolic).Value, MidpointRounding.AwayFromZero).ToString();
                dotAxis = HelperMethods.GetChartAreaColor(Convert.ToDouble(txtblkAllDaySystolicAvg.Text), Convert.ToDouble(txtblkAllDayDiastolicAvg.Text));
                this.SetWHOColorInAverageBorder(dotAxis, txtblkAllDaySystolicAvg);
                this.SetWHOColorInAverageBorder(dotAxis, txtblkAllDayDiastolicAvg);

                txtblkAllDayPulseAvg.Text = Math.Round(lstMeasurements.Average(a => a.Pulse).GetValueOrDefault(), (MidpointRounding.AwayFromZero)).ToString();
            }
        }

        /// <summary>
        /// Binds the Border that directly contains txtblkAvg so that its background comes from
        /// bindingValue. The binding has a plain string as Source and no Path, so WPF converts the
        /// string itself to a Brush, and GetChartAreaColor's result must be text that a brush
        /// converter accepts. If the parent is not a Border, the SetBinding call meets a null
        /// reference.
        /// </summary>
        private void SetWHOColorInAverageBorder(string bindingValue, TextBlock txtblkAvg)
        {
            Border borderWhoColor = txtblkAvg.Parent as Border;
            Binding bindingWhoColor = new Binding();
            bindingWhoColor.Source = bindingValue;
            borderWhoColor.SetBinding(Border.BackgroundProperty, bindingWhoColor);
        }


        /// <summary>
        /// Get Analysis based on dates and filters
        /// </summary>
        /// <param name="fromDate">Date from to search.</param>
        /// <param name="toDate">Date to to search.</param>
        public void FillData(DateTime fromDate, DateTime toDate)
        {
            // Two guards apply: the worker must be idle and no busy indicator may be showing. If
            // either fails the request is dropped silently; for example, an edit saved while a
            // load is running does not start a second load.
            if (!getAnalysisDataWorker.IsBusy)
            {
                if (!App.busyIndicator.IsBusy)
                {
                    // Cells are cleared before the worker starts, so old values are not left
                    // visible during the load. The busy indicator shown here is hidden again at
                    // the end of setAnalysis.
                    this.ClearControlValues();
                    App.ShowHideBusyIndicator(true);
                    getAnalysisDataWorker.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// Runs on the worker thread. As a side effect it stores the patient's raw readings for the
        /// global range in lstMeasurement, and it returns the service's average query for the same
        /// patient and range. setAnalysis then uses both results together.
        /// </summary>
        public List<List<Measurements>> getAnalysisValues()
        {
            objMeasurementService = new MeasurementsService();
            lstMeasurement = new List<Measurements>();
            lstMeasurement = objMeasurementService.SelectMeasurementsByPatientIdWithDateRange(GeneralDeclaration.currentSelectedPatientId, GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
            return objMeasurementService.SelectMeasurementsByPatientIdAndFiltersForAverage(GeneralDeclaration.currentSelectedPatientId, GeneralDeclaration.FromDate, GeneralDeclaration.ToDate, true, true, true, true);
        }

        /// <summary>
        /// Runs on the UI thread after each load. When FromDate is later than ToDate it only resets
        /// the cursor. With no readings it shows the message, and otherwise it fills the averages
        /// and the max/min grids, even when the grid is hidden. The busy indicator and the tabs are
        /// restored at the end in every case.
        /// </summary>
        public void setAnalysis(List<List<Measurements>> listOfAverages)
        {
            try
            {
                DateTime basicAnalysisFromDate = GeneralDeclaration.FromDate;
                DateTime basicAnalysisToDate = GeneralDeclaration.ToDate;
                if (basicAnalysisFromDate > basicAnalysisToDate)
                {
                    this.Cursor = Cursors.Arrow;
                }
                else
                {
                    if (lstMeasurement != null && lstMeasurement.Count > 0)
                    {
                        // Counts readings whose IncludeInGraph is false or null. With four
                        // readings of which one is true the count is 3, not 4, so the grid and
                        // btnWHO stay visible; only when every reading is excluded are they hidden
                        // behind the message.
                        int IncludeInGraphCount = lstMeasurement.Where(lst => lst.IncludeInGraph != true).Count();
                        if (IncludeInGraphCount == lstMeasurement.Count)
                        {
                            gridBPAnalysis.Visibility = Visibility.Collapsed;
                            btnWHO.Visibility = Visibility.Collapsed;
                            lblMsg.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            gridBPAnalysis.Visibility = Visibility.Visible;
                            btnWHO.Visibility = Visibility.Visible;
                            lblMsg.Visibility = Visibility.Collapsed;
                        }
                        // Averages are filled first and SetValues second. Both read
                        // lstMeasurement, and by this point GetAverageValues has already given
                        // empty TimePeriod values their default, so SetValues receives the
                        // readings with those defaults applied.
                        GetAverageValues(listOfAverages, lstMeasurement);
                        SetValues();
                    }
                    else
                    {
                        btnWHO.Visibility = Visibility.Collapsed;
                        gridBPAnalysis.Visibility = Visibility.Collapsed;
                        lblMsg.Visibility = Visibility.Visible;
                        // Cells are cleared again here, tooltips and comment icons included, so an
                        // empty result leaves nothing from an earlier patient or range on screen.
                        this.ClearControlValues();

                    }
                }
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }

            // This runs after the try block even when an exception was handled, so the busy
            // indicator and the tabs are always restored.
            App.ShowHideBusyIndicator(false);
            EnableLoadControls();
        }

        /// <summary>
        /// Builds a Measurements holding the highest systolic, diastolic and pulse values in the
        /// list, each with the date, time and comment of the reading that has it. A missing value
        /// counts as 0 when collecting. The list must not be empty, since each lookup below reads
        /// fields of the reading it finds.
        /// </summary>
        private Measurements GetMaxValues(List<Measurements> lstMeasurement)
        {
            Measurements objMeasurement = new Measurements();

            int maxSystolic, maxDiastolic, maxPulse;

            List<int> systolicValues = new List<int>();
            List<int> diastolicValues = new List<int>();
            List<int> pulseValues = new List<int>();

            //Collecting systolic, diastolic and pulse values to get max value
            if (lstMeasurement != null && lstMeasurement.Count > 0)
            {
                foreach (Measurements item in lstMeasurement)
                {
                    // Missing values enter as 0, so if one reading lacks a pulse the result is
                    // still the highest pulse among the others, because 0 never beats a real
                    // value.
                    systolicValues.Add(item.Systolic.HasValue ? item.Systolic.Value : 0);
                    diastolicValues.Add(item.Diastolic.HasValue ? item.Diastolic.Value : 0);
                    pulseValues.Add(item.Pulse.HasValue ? item.Pulse.Value : 0);
                }
            }

            //------------------------- Getting Max Systolic Value -------------------------
            maxSystolic = systolicValues.Count > 0 ? systolicValues.Max() : 0;
            Measurements objMaxSystolic = new Measurements();
            // Among readings with the maximum, the one with the latest MeasurementDate is taken.
            // OrderByDescending is stable, so readings on the same date keep their list order and
            // the earlier one in the list wins. Time of day is not part of the ordering. Systolic
            // is compared as a nullable, so a reading without one never matches.
            objMaxSystolic = lstMeasurement.OrderByDescending(data => data.MeasurementDate).Where(data => data.Systolic == maxSystolic).FirstOrDefault();
            string sSysDate = string.Empty;
            // With the yyyy-MM-dd setting, the first five characters of the short date (the year
            // and the dash) are dropped, leaving month and day; with any other setting only the
            // first five characters are kept. Both branches assume the current culture's short
            // date has the layout the setting names and at least five characters.
            if (GeneralDeclaration.settings.DateFormat.ToString().Equals("yyyy-MM-dd"))
                sSysDate = Convert.ToDateTime(objMaxSystolic.MeasurementDate).ToShortDateString().Substring(5);
            else
                sSysDate = Convert.ToDateTime(objMaxSystolic.MeasurementDate).ToShortDateString().Substring(0, 5);
            string sSysTime = string.Empty;
            // The time is formatted with GeneralMethods.TimeFormat() under the English culture, so
            // this text does not vary with the thread's culture.
            sSysTime = Convert.ToDateTime(objMaxSystolic.MeasurementTime).ToString(GeneralMethods.TimeFormat(), GeneralDeclaration.englishCultureInfo);
            //------------------------- Getting Max Systolic Value -------------------------

            //------------------------- Getting Max Diastolic Value -------------------------
            maxDiastolic = diastolicValues.Count > 0 ? diastolicValues.Max() : 0;
            Measurements objMaxDiastolic = new Measurements();
            objMaxDiastolic = lstMeasurement.OrderByDescending(data => data.MeasurementDate).Where(data => data.Diastolic == maxDiastolic).FirstOrDefault();
            string sDiaDate = string.Empty;
            if (GeneralDeclaration.settings.DateFormat.ToString().Equals("yyyy-MM-dd"))
                sDiaDate = Convert.ToDateTime(objMaxDiastolic.MeasurementDate).ToShortDateString().Substring(5);
            else
                sDiaDate = Convert.ToDateTime(objMaxDiastolic.MeasurementDate).ToShortDateString().Substring(0, 5);
            string sDiaTime = string.Empty;
            sDiaTime = Convert.ToDateTime(objMaxDiastolic.MeasurementTime).ToString(GeneralMethods.TimeFormat(), GeneralDeclaration.englishCultureInfo);
            //------------------------- Getting Max Diastolic Value -------------------------

            //-------------------------- Getting Max Pulse Value -------------------------
            maxPulse = pulseValues.Count > 0 ? pulseValues.Max() : 0;
            Measurements objMaxPulse = new Measurements();
            // Pulse is compared with null taken as 0, matching how missing pulses were collected
            // above, so a list in which no reading has a pulse still finds a reading.
            objMaxPulse = lstMeasurement.OrderByDescending(data => data.MeasurementDate).Where(data => (data.Pulse ?? 0) == maxPulse).FirstOrDefault();
            string sPulseDate = string.Empty;
            if (GeneralDeclaration.settings.DateFormat.ToString().Equals("yyyy-MM-dd"))
                sPulseDate = Convert.ToDateTime(objMaxPulse.MeasurementDate).ToShortDateString().Substring(5);
            else
                sPulseDate = Convert.ToDateTime(objMaxPulse.MeasurementDate).ToShortDateString().Substring(0, 5);
            string sPulseTime = string.Empty;
            sPulseTime = Convert.ToDateTime(objMaxPulse.MeasurementTime).ToString(GeneralMethods.TimeFormat(), GeneralDeclaration.englishCultureInfo);
            //-------------------------- Getting Max Pulse Value -------------------------

            objMeasurement.Systolic = maxSystolic;
            objMeasurement.Diastolic = maxDiastolic;
            objMeasurement.Pulse = maxPulse;

            string sSysComment = string.Empty;
            // Null and empty comments both become an empty string, so the comment properties set
            // below are never null.
            sSysComment = objMaxSystolic.Comment != null && objMaxSystolic.Comment != string.Empty ? objMaxSystolic.Comment : string.Empty;

            // Each date-time text joins its two parts with dateTimeSeperator. The returned object
            // carries these texts and the comments, not the matched readings themselves.
            objMeasurement.SysDateTime = sSysDate.ToString() + dateTimeSeperator + sSysTime.ToString();
            objMeasurement.MaxSystolicComment = sSysComment;

            string sDiaComment = string.Empty;
            sDiaComment = objMaxDiastolic.Comment != null && objMaxDiastolic.Comment != string.Empty ? objMaxDiastolic.Comment : string.Empty;

            objMeasurement.DiaDateTime = sDiaDate.ToString() + dateTimeSeperator + sDiaTime.ToString();
            objMeasurement.MaxDiastolicComment = sDiaComment;

            string sPulComment = string.Empty;
            sPulComment = objMaxPulse.Comment != null && objMaxPulse.Comment != string.Empty ? objMaxPulse.Comment : string.Empty;

            objMeasurement.PulDateTime = sPulseDate.ToString() + dateTimeSeperator + sPulseTime.ToString();
            objMeasurement.MaxPulseComment = sPulComment;

            return objMeasurement;
        }
        /// <summary>
        /// Unlike GetMaxValues, only readings whose date lies within the global From..To range feed
        /// the minimum. Their systolic and diastolic values are read with .Value, so each of them
        /// needs both set; a reading without a pulse is left out of the pulse minimum, which is 0
        /// when no reading has one.
        /// </summary>
        public Measurements GetMinValues(List<Measurements> lstMeasurement)
        {
            Measurements objMeasurement = new Measurements();
            // The range bounds are read from the globals at the time of the call, not passed in by
            // the caller.
            DateTime objFromDate = GeneralDeclaration.FromDate;
            DateTime objToDate = GeneralDeclaration.ToDate;

            List<int> systolicValues = new List<int>();
            List<int> diastolicValues = new List<int>();
            List<int> pulseValues = new List<int>();

            //Collecting systolic, diastolic and pulse values to get min value
            if (lstMeasurement != null && lstMeasurement.Count > 0)
            {
                foreach (Measurements dto in lstMeasurement)
                {
                    // The date part of the reading is compared inclusively at both ends, so a
                    // reading dated on the FromDate day passes when FromDate is at midnight.
                    // MeasurementDate must have a value, or .Value throws.
                    if (Convert.ToDateTime(dto.MeasurementDate.Value.Date) >= objFromDate && Convert.ToDateTime(dto.MeasurementDate.Value.Date) <= objToDate)
                    {
                        systolicValues.Add(dto.Systolic.Value);
                        diastolicValues.Add(dto.Diastolic.Value);
                        if (dto.Pulse.HasValue)
                            pulseValues.Add(dto.Pulse.Value);
                    }
                }
            }

            int minSystolic, MinDiastolic, MinPulse;

            //------------------------- Getting Min Systolic Value -------------------------
            minSystolic = systolicValues.Count > 0 ? systolicValues.Min() : 0;
            Measurements objMinSystolic = new Measurements();
            // The lookup searches the whole list, out-of-range readings included, and takes the
            // latest MeasurementDate among readings with the minimum value.
            objMinSystolic = lstMeasurement.OrderByDescending(data => data.MeasurementDate).Where(data => data.Systolic == minSystolic).FirstOrDefault();
            string sMinSysDate = string.Empty;
            if (GeneralDeclaration.settings.DateFormat.ToString().Equals("yyyy-MM-dd"))
                sMinSysDate = Convert.ToDateTime(objMinSystolic.MeasurementDate).ToShortDateString().Substring(5);
            else
                sMinSysDate = Convert.ToDateTime(objMinSystolic.MeasurementDate).ToShortDateString().Substring(0, 5);

            string sMinSysTime = string.Empty;
            sMinSysTime = Convert.ToDateTime(objMinSystolic.MeasurementTime).ToString(GeneralMethods.TimeFormat(), GeneralDeclaration.englishCultureInfo);
            //------------------------- Getting Min Systolic Value -------------------------

            //------------------------- Getting Min Diastolic Value -------------------------
            MinDiastolic = diastolicValues.Count > 0 ? diastolicValues.Min() : 0;
            Measurements objMinDiastolic = new Measurements();
            objMinDiastolic = lstMeasurement.OrderByDescending(data => data.MeasurementDate).Where(data => data.Diastolic == MinDiastolic).FirstOrDefault();
            string sMinDiaDate = string.Empty;
            if (GeneralDeclaration.settings.DateFormat.ToString().Equals("yyyy-MM-dd"))
                sMinDiaDate = Convert.ToDateTime(objMinDiastolic.MeasurementDate).ToShortDateString().Substring(5);
            else
                sMinDiaDate = Convert.ToDateTime(objMinDiastolic.MeasurementDate).ToShortDateString().Substring(0, 5);
            string sMinDiaTime = string.Empty;
            sMinDiaTime = Convert.ToDateTime(objMinDiastolic.MeasurementTime).ToString(GeneralMethods.TimeFormat(), GeneralDeclaration.englishCultureInfo);
            //------------------------- Getting Min Diastolic Value -------------------------

            //-------------------------- Getting Min Pulse Value -------------------------
            MinPulse = pulseValues.Count > 0 ? pulseValues.Min() : 0;
            Measurements objMinPulse = new Measurements();
            // With null taken as 0, a MinPulse of 0 from a set with no pulses matches the latest
            // reading that has no pulse, and the date and comment come from that reading.
            objMinPulse = lstMeasurement.OrderByDescending(data => data.MeasurementDate).Where(data => (data.Pulse ?? 0) == MinPulse).FirstOrDefault();
            string sMinPulseDate = string.Empty;
            if (GeneralDeclaration.settings.DateFormat.ToString().Equals("yyyy-MM-dd"))
                sMinPulseDate = Convert.ToDateTime(objMinPulse.MeasurementDate).ToShortDateString().Substring(5);
            else
                sMinPulseDate = Convert.ToDateTime(objMinPulse.MeasurementDate).ToShortDateString().Substring(0, 5);
            string sMinPulseTime = string.Empty;
            sMinPulseTime = Convert.ToDateTime(objMinPulse.MeasurementTime).ToString(GeneralMethods.TimeFormat(), GeneralDeclaration.englishCultureInfo);
            //-------------------------- Getting Min Pulse Value -------------------------

            objMeasurement.Systolic = minSystolic;
            objMeasurement.Diastolic = MinDiastolic;
            objMeasurement.Pulse = MinPulse;

            string sMinSysComment = string.Empty;
            // Blank comments become empty strings as in GetMaxValues, but the results go into the
            // Min comment properties.
            sMinSysComment = objMinSystolic.Comment != null && objMinSystolic.Comment != string.Empty ? objMinSystolic.Comment : string.Empty;

            objMeasurement.SysDateTime = sMinSysDate.ToString() + dateTimeSeperator + sMinSysTime.ToString();
            objMeasurement.MinSystolicComment = sMinSysComment;

            string sMinDia = string.Empty;
            sMinDia = objMinDiastolic.Comment != null && objMinDiastolic.Comment != string.Empty ? objMinDiastolic.Comment : string.Empty;

            objMeasurement.DiaDateTime = sMinDiaDate.ToString() + dateTimeSeperator + sMinDiaTime.ToString();
            objMeasurement.MinDiastolicComment = sMinDia;

            string sMinPulComment = string.Empty;
            sMinPulComment = objMinPulse.Comment != null && objMinPulse.Comment != string.Empty ? objMinPulse.Comment : string.Empty;

            objMeasurement.PulDateTime = sMinPulseDate.ToString() + dateTimeSeperator + sMinPulseTime.ToString();
            objMeasurement.MinPulseComment = sMinPulComment;

            return objMeasurement;
        }

        /// <summary>
        /// Get a list of textblocks from the grid passed
        /// </summary>
        /// <param name="grid"></param>
        /// <returns></returns>
        List<TextBlock> GetAllTextBlocksFromGrid(Grid grid)
        {
            List<TextBlock> lstTextBlocks = new List<TextBlock>();

            // The foreach casts every child to Border, so any other element placed directly in the
            // grid throws InvalidCastException.
            foreach (Border item in grid.Children)
            {
                StackPanel stckParent = (StackPanel)item.Child;
                foreach (var item1 in stckParent.Children)
                {
                    // The exact runtime type is compared, so subclasses of StackPanel or TextBlock
                    // are skipped rather than collected.
                    if (item1.GetType() == typeof(StackPanel))
                    {
                        StackPanel stckChild = (StackPanel)item1;
                        lstTextBlocks.Add((TextBlock)stckChild.Children[0]);
                    }
                    else if (item1.GetType() == typeof(TextBlock))
                    {
                        lstTextBlocks.Add((TextBlock)item1);
                    }
                }
            }

            // Callers index the result as systolic value, systolic date, diastolic value,
            // diastolic date, pulse value, pulse date, so the grid's layout must keep that order
            // and yield six entries.
            return lstTextBlocks;
        }

        /// <summary>
        /// Get a list of images from the grid passed
        /// </summary>
        /// <param name="grid"></param>
        /// <returns></returns>
        List<Image> GetAllImagesFromGrid(Grid grid)
        {
            // Only nested StackPanels contribute, each through its second child cast to Image. The
            // date panel therefore holds the date text first and the comment icon second, and the
            // result order is systolic, diastolic, pulse.
            List<Image> lstTextBlocks = new List<Image>();

            foreach (Border item in grid.Children)
            {
                StackPanel stckParent = (StackPanel)item.Child;
                foreach (var item1 in stckParent.Children)
                {
                    if (item1.GetType() == typeof(StackPanel))
                    {
                        StackPanel stckChild = (StackPanel)item1;
                        lstTextBlocks.Add((Image)stckChild.Children[1]);
                    }
                }
            }

            return lstTextBlocks;
        }

        /// <summary>
        /// Sets the max and min values of the morning, evening and all day grids.
        /// </summary>
        void SetValues()
        {
            // Both lists start empty, so a period left out of the search time slots takes the
            // blank branch below without any selection.
            List<Measurements> morningMeasurements = new List<Measurements>();
            List<Measurements> nightMeasurements = new List<Measurements>();

            // The morning selection works on the full lstMeasurement, whatever the IncludeInGraph
            // flag, and the tooltips for these cells search only the morning readings.
            if (GeneralDeclaration.bloodPresureSearchTimeSlots.Contains(TimePeriod.Morning))
                morningMeasurements = HelperMethods.SelectMeasurementsByFilterCriteria(lstMeasurement, TimePeriod.Morning);

            if (morningMeasurements.Count != 0)
            {
                #region Max
                List<TextBlock> lstMorningMaxTextBlocks = GetAllTextBlocksFromGrid(maxMorningGrid);
                Measurements objMorningMaxMeasurement = GetMaxValues(morningMeasurements);
                List<Image> imgMorningMax = GetAllImagesFromGrid(maxMorningGrid);

                this.SetMaxMinValuesOfTextBlocks(objMorningMaxMeasurement, imgMorningMax, lstMorningMaxTextBlocks, morningMeasurements);
                #endregion

                #region Min
                List<TextBlock> minMorningTextBlocks = GetAllTextBlocksFromGrid(minMorningGrid);
                Measurements objMorningMinMeasurement = GetMinValues(morningMeasurements);
                List<Image> imgMorningMin = GetAllImagesFromGrid(minMorningGrid);

                this.SetMaxMinValuesOfTextBlocks(objMorningMinMeasurement, imgMorningMin, minMorningTextBlocks, morningMeasurements);
                #endregion
            }
            else
            {
                this.SetBlankOrNullValues(GetAllTextBlocksFromGrid(maxMorningGrid));
                this.SetBlankOrNullValues(GetAllTextBlocksFromGrid(minMorningGrid));
            }

            if (GeneralDeclaration.bloodPresureSearchTimeSlots.Contains(TimePeriod.Evening))
                nightMeasurements = HelperMethods.SelectMeasurementsByFilterCriteria(lstMeasurement, TimePeriod.Evening);

            if (nightMeasurements.Count != 0)
            {
                #region Max
                List<TextBlock> maxNightTextBlocks = GetAllTextBlocksFromGrid(maxEveningGrid);
                Measurements objNightMaxMeasurement = GetMaxValues(nightMeasurements);
                List<Image> imgNightMax = GetAllImagesFromGrid(maxEveningGrid);

                this.SetMaxMinValuesOfTextBlocks(objNightMaxMeasurement, imgNightMax, maxNightTextBlocks, nightMeasurements);
                #endregion

                #region Min
                List<TextBlock> minNightTextBlocks = GetAllTextBlocksFromGrid(minEveningGrid);
                Measurements objNightMinMeasurement = GetMinValues(nightMeasurements);
                List<Image> imgMinNight = GetAllImagesFromGrid(minEveningGrid);

                this.SetMaxMinValuesOfTextBlocks(objNightMinMeasurement, imgMinNight, minNightTextBlocks, nightMeasurements);
                #endregion
            }
            else
            {
                this.SetBlankOrNullValues(GetAllTextBlocksFromGrid(maxEveningGrid));
                this.SetBlankOrNullValues(GetAllTextBlocksFromGrid(minEveningGrid));
            }

            // The all-day cells depend only on there being any readings marked for the graph, not
            // on the time-slot filter.
            if (lstMeasurement.Any(a => a.IncludeInGraph == true))
            {
                #region Max
                List<TextBlock> lstAllDayMaxTextBlocks = GetAllTextBlocksFromGrid(maxAllDayGrid);
                // Max and min use only readings marked for the graph, but the tooltip search and
                // the comment icon get the full lstMeasurement. They can therefore list unmarked
                // readings that share the value.
                Measurements objAllDayMaxMeasurement = GetMaxValues(lstMeasurement.Where(a => a.IncludeInGraph == true).ToList());
                List<Image> imgAllDayMax = GetAllImagesFromGrid(maxAllDayGrid);

                this.SetMaxMinValuesOfTextBlocks(objAllDayMaxMeasurement, imgAllDayMax, lstAllDayMaxTextBlocks, lstMeasurement);
                #endregion

                #region Min
                List<TextBlock> lstAllDayMinTextBlocks = GetAllTextBlocksFromGrid(minAllDayGrid);
                Measurements objAllDayMinMeasurement = GetMinValues(lstMeasurement.Where(a => a.IncludeInGraph == true).ToList());
                List<Image> imgMinAllDay = GetAllImagesFromGrid(minAllDayGrid);

                this.SetMaxMinValuesOfTextBlocks(objAllDayMinMeasurement, imgMinAllDay, lstAllDayMinTextBlocks, lstMeasurement);
                #endregion
            }
            else
            {
                this.SetBlankOrNullValues(GetAllTextBlocksFromGrid(maxAllDayGrid));
                this.SetBlankOrNullValues(GetAllTextBlocksFromGrid(minAllDayGrid));
            }
        }

        /// <summary>
        /// Writes a max or min result into the six text blocks, in the order
        /// GetAllTextBlocksFromGrid returns them, and attaches a tooltip to each date cell. Each
        /// SetToolTip call gets only one of the three values, which tells it which field to match
        /// in measurementList.
        /// </summary>
        void SetMaxMinValuesOfTextBlocks(Measurements objMeasurement, List<Image> img, List<TextBlock> lstTextBlocks, List<Measurements> measurementList)
        {
            lstTextBlocks[0].Text = objMeasurement.Systolic.ToString();
            lstTextBlocks[1].Text = objMeasurement.SysDateTime;
            if (objMeasurement.Systolic != null && objMeasurement.Systolic.ToString().Trim() != string.Empty)
            {
                // The systolic tooltip goes on the panel of the systolic date cell, and its
                // comment icon is the first image.
                SetToolTip(objMeasurement.Systolic, null, null, img[0], lstTextBlocks[1], measurementList);
            }

            lstTextBlocks[2].Text = objMeasurement.Diastolic.ToString();
            lstTextBlocks[3].Text = objMeasurement.DiaDateTime;
            if (objMeasurement.Diastolic != null && objMeasurement.Diastolic.ToString().Trim() != string.Empty)
            {
                SetToolTip(null, objMeasurement.Diastolic, null, img[1], lstTextBlocks[3], measurementList);
            }

            lstTextBlocks[4].Text = objMeasurement.Pulse.ToString();
            lstTextBlocks[5].Text = objMeasurement.PulDateTime;
            if (objMeasurement.Pulse != null && objMeasurement.Pulse.ToString().Trim() != string.Empty)
            {
                SetToolTip(null, null, objMeasurement.Pulse, img[2], lstTextBlocks[5], measurementList);
            }
        }

        /// <summary>
        /// Sets the tool tip values based on the exists in any comments are not
        /// date and time are belongs to average values.
        /// </summary>
        /// <param name="systolic">Systolic value.</param>
        /// <param name="diastolic">Diastolic value.</param>
        /// <param name="pulse">Pulse value</param>
        /// <param name="img">Image</param>
        /// <param name="t">TextBlock.</param>
        /// <param name="lstMeasurement">Measurement collection.</param>
        void SetToolTip(int? systolic, int? diastolic, int? pulse, Image img, TextBlock t, List<Measurements> lstMeasurement)
        {
            List<Measurements> lstMeasurements = new List<Measurements>();
            if (systolic != null)
                lstMeasurements = lstMeasurement.OrderBy(data => data.MeasurementDate).Where(data => data.Systolic == systolic).ToList();
            else if (diastolic != null)
                lstMeasurements = lstMeasurement.OrderBy(data => data.MeasurementDate).Where(data => data.Diastolic == diastolic).ToList();
            else if (pulse != null)
                lstMeasurements = lstMeasurement.OrderBy(data => data.MeasurementDate).Where(data => (data.Pulse ?? 0) == pulse).ToList();

            ucBPAnalysisToolTip ucbpAnalysisToolTip = new ucBPAnalysisToolTip();
            ucbpAnalysisToolTip.MinWidth = 600;
            // The column header and the heart-rhythm column are set from the current patient's
            // user level before the rows are assigned.
            this.ShowHideControls(ucbpAnalysisToolTip);

            HelperClass objHelper = new HelperClass();
            objHelper.ShowRestIndicator(lstMeasurements);

            // IsRestIndicatorShow is read right after ShowRestIndicator has been given the
            // matching readings, and it decides whether the rest-indicator column is shown.
            if (GeneralDeclaration.IsRestIndicatorShow)
            {
                ucbpAnalysisToolTip.dgRestIndicator.Visibility = Visibility.Visible;
            }
            else
            {
                ucbpAnalysisToolTip.dgRestIndicator.Visibility = Visibility.Collapsed;
            }
            ucbpAnalysisToolTip.dgDataArea.ItemsSource = lstMeasurements;

            ucbpAnalysisToolTip.dgDataArea.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
            // 999999 milliseconds is about 16.7 minutes, so the tooltip stays open while the
            // pointer rests on the cell. It is attached to the parent StackPanel of the date text
            // block and replaces any earlier tooltip there.
            ToolTipService.SetShowDuration(t.Parent as StackPanel, 999999);
            (t.Parent as StackPanel).ToolTip = ucbpAnalysisToolTip;

            // The icon is shown when the oldest matching reading has a non-blank comment, or when
            // more than one reading shares the value, for example two readings both at 142. It is
            // never hidden here; ClearControlValues hides all icons before each load.
            if ((lstMeasurements[0].Comment != null && lstMeasurements[0].Comment.Trim() != string.Empty) || (lstMeasurements.Count > 1))
            {
                img.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Clear all the controll values 
        /// </summary>
        private void ClearControlValues()
        {
            //Max Records Clear
            txtblkMorningSystolicMax.Text = noDataFoundValue;
            txtblkMorningDiastolicMax.Text = noDataFoundValue;
            txtblkMorningPulseMax.Text = noDataFoundValue;
            txtblkMorningSystolicMaxDate.Text = string.Empty;
            txtblkMorningDiastolicMaxDate.Text = string.Empty;
            txtblkMorningPulseMaxDate.Text = string.Empty;

            txtblkMorningSystolicMin.Text = noDataFoundValue;
            txtblkMorningDiastolicMin.Text = noDataFoundValue;
            txtblkMorningPulseMin.Text = noDataFoundValue;
            txtblkMorningSystolicMinDate.Text = string.Empty;
            txtblkMorningDiastolicMinDate.Text = string.Empty;
            txtblkMorningPulseMinDate.Text = string.Empty;

            txtblkEveningSystolicMax.Text = noDataFoundValue;
            txtblkEveningDiastolicMax.Text = noDataFoundValue;
            txtblkEveningPulseMax.Text = noDataFoundValue;
            txtblkEveningSystolicMaxDate.Text = string.Empty;
            txtblkEveningDiastolicMaxDate.Text = string.Empty;
            txtblkEveningPulseMaxDate.Text = string.Empty;

            txtblkEveningSystolicMin.Text = noDataFoundValue;
            txtblkEveningDiastolicMin.Text = noDataFoundValue;
            txtblkEveningPulseMin.Text = noDataFoundValue;
            txtblkEveningSystolicMinDate.Text = string.Empty;
            txtblkEveningDiastolicMinDate.Text = string.Empty;
            txtblkEveningPulseMinDate.Text = string.Empty;

            //All Day
            txtblkAllDaySystolicMin.Text = noDataFoundValue;
            txtblkAllDayDiastolicMin.Text = noDataFoundValue;
            txtblkAllDayPulseMin.Text = noDataFoundValue;
            txtblkAllDaySystolicMinDate.Text = string.Empty;
            txtblkAllDayDiastolicMinDate.Text = string.Empty;
            txtblkAllDayPulseMinDate.Text = string.Empty;

            txtblkAllDaySystolicMax.Text = noDataFoundValue;
            txtblkAllDayDiastolicMax.Text = noDataFoundValue;
            txtblkAllDayPulseMax.Text = noDataFoundValue;
            txtblkAllDaySystolicMaxDate.Text = string.Empty;
            txtblkAllDayDiastolicMaxDate.Text = string.Empty;
            txtblkAllDayPulseMaxDate.Text = string.Empty;
            //Avg Records Clear

            txtblkMorningSystolicAvg.Text = noDataFoundValue;
            txtblkMorningDiastolicAvg.Text = noDataFoundValue;
            txtblkMorningPulseAvg.Text = noDataFoundValue;

            txtblkEveningSystolicAvg.Text = noDataFoundValue;
            txtblkEveningDiastolicAvg.Text = noDataFoundValue;
            txtblkEveningPulseAvg.Text = noDataFoundValue;

            //All Day
            txtblkAllDaySystolicAvg.Text = noDataFoundValue;
            txtblkAllDayDiastolicAvg.Text = noDataFoundValue;
            txtblkAllDayPulseAvg.Text = noDataFoundValue;

            // Assigning a local brush replaces the background binding set by
            // SetWHOColorInAverageBorder, so the next load starts from white. Each of these text
            // blocks must have a Border as its parent.
            Border borderWhoColor = txtblkMorningSystolicAvg.Parent as Border;
            borderWhoColor.Background = Brushes.White;
            borderWhoColor = txtblkMorningDiastolicAvg.Parent as Border;
            borderWhoColor.Background = Brushes.White;
            borderWhoColor = txtblkEveningSystolicAvg.Parent as Border;
            borderWhoColor.Background = Brushes.White;
            borderWhoColor = txtblkEveningDiastolicAvg.Parent as Border;
            borderWhoColor.Background = Brushes.White;
            borderWhoColor = txtblkAllDaySystolicAvg.Parent as Border;
            borderWhoColor.Background = Brushes.White;
            borderWhoColor = txtblkAllDayDiastolicAvg.Parent as Border;
            borderWhoColor.Background = Brushes.White;

            (txtblkMorningSystolicMaxDate.Parent as StackPanel).ToolTip = null;
            (txtblkMorningDiastolicMaxDate.Parent as StackPanel).ToolTip = null;
            (txtblkMorningPulseMaxDate.Parent as StackPanel).ToolTip = null;

            (txtblkMorningSystolicMinDate.Parent as StackPanel).ToolTip = null;
            (txtblkMorningDiastolicMinDate.Parent as StackPanel).ToolTip = null;
            (txtblkMorningPulseMinDate.Parent as StackPanel).ToolTip = null;

            (txtblkEveningSystolicMaxDate.Parent as StackPanel).ToolTip = null;
            (txtblkEveningDiastolicMaxDate.Parent as StackPanel).ToolTip = null;
            (txtblkEveningPulseMaxDate.Parent as StackPanel).ToolTip = null;

            (txtblkEveningSystolicMinDate.Parent as StackPanel).ToolTip = null;
            (txtblkEveningDiastolicMinDate.Parent as StackPanel).ToolTip = null;
            (txtblkEveningPulseMinDate.Parent as StackPanel).ToolTip = null;

            //All Day
            (txtblkAllDaySystolicMaxDate.Parent as StackPanel).ToolTip = null;
            (txtblkAllDayDiastolicMaxDate.Parent as StackPanel).ToolTip = null;
            (txtblkAllDayPulseMaxDate.Parent as StackPanel).ToolTip = null;

            (txtblkAllDaySystolicMinDate.Parent as StackPanel).ToolTip = null;
            (txtblkAllDayDiastolicMinDate.Parent as StackPanel).ToolTip = null;
            (txtblkAllDayPulseMinDate.Parent as StackPanel).ToolTip = null;

            (txtblkAllDayPulseMin.Parent as StackPanel).ToolTip = null;

            //Remark, Heart rhythm disturbance
            imgMorningSystolicMax.Visibility = Visibility.Collapsed;
            // Comment icons are collapsed for every cell here, because SetToolTip only ever makes
            // them visible and SetBlankOrNullValues leaves them as they are.
            imgMorningDiastolicMax.Visibility = Visibility.Collapsed;
            imgMorningPulseMax.Visibility = Visibility.Collapsed;

            imgMorningSystolicMin.Visibility = Visibility.Collapsed;
            imgMorningDiastolicMin.Visibility = Visibility.Collapsed;
            imgMorningPulseMin.Visibility = Visibility.Collapsed;

            imgEveningSystolicMax.Visibility = Visibility.Collapsed;
            imgEveningDiastolicMax.Visibility = Visibility.Collapsed;
            imgEveningPulseMax.Visibility = Visibility.Collapsed;

            imgEveningSystolicMin.Visibility = Visibility.Collapsed;
            imgEveningDiastolicMin.Visibility = Visibility.Collapsed;
            imgEveningPulseMin.Visibility = Visibility.Collapsed;

            imgAllDaySystolicMin.Visibility = Visibility.Collapsed;
            imgAllDayDiastolicMin.Visibility = Visibility.Collapsed;
            imgAllDayPulseMin.Visibility = Visibility.Collapsed;

            imgAllDaySystolicMax.Visibility = Visibility.Collapsed;
            imgAllDayDiastolicMax.Visibility = Visibility.Collapsed;
            imgAllDayPulseMax.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Sets the values as blank or nulls
        /// </summary>
        /// <param name="lstTextBlocks"></param>
        private void SetBlankOrNullValues(List<TextBlock> lstTextBlocks)
        {
            // Uses the same six-entry order as SetMaxMinValuesOfTextBlocks. Values at even indexes
            // get the no-data text, while date cells at odd indexes are emptied and their panel's
            // tooltip is removed.
            lstTextBlocks[0].Text = noDataFoundValue;
            lstTextBlocks[1].Text = string.Empty;
            (lstTextBlocks[1].Parent as StackPanel).ToolTip = null;

            lstTextBlocks[2].Text = noDataFoundValue;
            lstTextBlocks[3].Text = string.Empty;
            (lstTextBlocks[3].Parent as StackPanel).ToolTip = null;

            lstTextBlocks[4].Text = noDataFoundValue;
            lstTextBlocks[5].Text = string.Empty;
            (lstTextBlocks[5].Parent as StackPanel).ToolTip = null;
        }

        /// <summary>
        /// This method makes the tab controls to disable.
        /// </summary>
        private void DisableLoadControls()
        {
            // Disabled while a load started from DoPageLoad runs. setAnalysis calls
            // EnableLoadControls when the load finishes, which also covers loads that never
            // disabled the tabs.
            App.tabControl.tiBPPulse.IsEnabled = false;
            App.tabControl.tiAnalysis.IsEnabled = false;
            App.tabControl.tiDistributedAnalysis.IsEnabled = false;
        }

        /// <summary>
        /// Set the tab controls to be enabled.
        /// </summary>
        private void EnableLoadControls()
        {
            // Runs at the end of every setAnalysis, whether or not the load succeeded.
            App.tabControl.tiBPPulse.IsEnabled = true;
            App.tabControl.tiAnalysis.IsEnabled = true;
            App.tabControl.tiDistributedAnalysis.IsEnabled = true;
        }

        /// <summary>
        /// This method returns the localCheckbox value
        /// </summary>
        /// <param name="chkDayTime"></param>
        /// <returns></returns>
        private bool setCheckBoxValue(CheckBox chkDayTime)
        {
            CheckBox checkboxAccess = chkDayTime;
            bool localCheckBoxValue = true;
            if (checkboxAccess.Dispatcher.CheckAccess())
            {
                // On the checkbox's own dispatcher thread the value is read directly, and an
                // indeterminate (null) state is read as false.
                localCheckBoxValue = checkboxAccess.IsChecked ?? false;
            }
            else
            {
                checkboxAccess.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                {
                    localCheckBoxValue = checkboxAccess.IsChecked ?? false;
                }));
            }
            return localCheckBoxValue;
        }
        #endregion

        private void imgAdd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            chBPEditData chBpEditData = new chBPEditData();
            // The edit window opens in add mode with a new reading for the currently selected
            // patient, marked as entered by hand.
            chBpEditData.measure = new Measurements
            {
                IsAddedManually = true,
                IsAddMode = true,
                PatientId = GeneralDeclaration.currentSelectedPatientId,
            };
            // The update handler is attached before ShowDialog, which blocks, so updates raised
            // while the window is open reload this view.
            chBpEditData.OnUpdate += new RoutedEventHandler(editAnalysis_OnUpdate);
            chBpEditData.ShowDialog();
        }

        private void editAnalysis_OnUpdate(object sender, RoutedEventArgs e)
        {
            // Reloads with the global range. If a load or the busy indicator is already running,
            // FillData ignores this call, and the new reading appears only on a later load.
            this.FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

        private void imgDelete_MouseEnter(object sender, MouseEventArgs e)
        {
            // The cursor of the whole control changes while the pointer is over the delete image;
            // leaving the image restores the arrow.
            this.Cursor = Cursors.Hand;
        }

        private void imgDelete_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        private void ShowHideControls(ucBPAnalysisToolTip ucbpAnalysisToolTip)
        {
            // The level text is compared with the Advanced enum name, ignoring case, so any other
            // level gets the basic header and a hidden heart-rhythm column. Both resource keys
            // must exist, since a missing key gives null and ToString then throws.
            if(GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                ucbpAnalysisToolTip.dgComment.Header = Application.Current.Resources["Analysis_DG_Comment"].ToString();
                ucbpAnalysisToolTip.dgHeartRhythmDisturbance.Visibility = Visibility.Visible;
            }
            else
            {
                ucbpAnalysisToolTip.dgComment.Header = Application.Current.Resources["Analysis_DG_CommentBasic"].ToString();
                ucbpAnalysisToolTip.dgHeartRhythmDisturbance.Visibility = Visibility.Collapsed;
            }
        }
    }
}
