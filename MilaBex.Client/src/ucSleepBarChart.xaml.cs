/*
 * Shows a per-day sleep bar chart for the currently selected patient over a date range, with its
 * own X-axis date labels and Y-axis value labels drawn in separate grids beside the chart. The
 * default constructor reads the range from GeneralDeclaration and loads when the control fires
 * Loaded. The two-date constructor is the print layout: it fixes the range and loads at once,
 * synchronously. Outside print mode, FillData starts a BackgroundWorker that fetches the data
 * through SleepMeasurementsService. The result is then passed back to the UI thread, where
 * UpdateChartDataSource binds it, sets both axes, builds the date columns, sizes the chart and
 * switches between the chart and the no-data message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls.Charting;
using MilaBex.Core.Entity;
using MilaBex.Service;
using static MilaBex.Core.Enums;
using System.Threading;
using System.Windows.Media.Effects;
using MilaBex.Core;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucSleepBarChart.xaml
    /// </summary>
    public partial class ucSleepBarChart : UserControl
    {
        #region Private Members

        /// <summary>
        /// True only when built with explicit dates; it makes loading run in the constructor
        /// instead of on Loaded, and stops the worker from overwriting the range with the global
        /// dates.
        /// </summary>
        private bool isPrintLayout;
        /// <summary>
        /// The range used for fetching, X-axis bounds, date columns and chart width; in non-print
        /// mode the worker thread writes it and the UI thread reads it after completion.
        /// </summary>
        private DateTime fromDate;        
        private DateTime toDate;        
        private int widthPerDay = 0;
        /// <summary>
        /// Count of items last bound, or zero when nothing is shown; SetChartSize uses it to choose
        /// between sizing with scrolling and disabling scrolling.
        /// </summary>
        public int chartDataCount = 0;
        BackgroundWorker fillChartDataWorker; 
        #endregion Private Members

        #region Constructor
        public ucSleepBarChart()
        {
            InitializeComponent();
            Loaded += ucSleepBarChart_Loaded;

            fillChartDataWorker = new BackgroundWorker();
            fillChartDataWorker.DoWork += new DoWorkEventHandler(fillChartDataWorker_DoWork);
            fillChartDataWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(fillChartDataWorker_RunWorkerCompleted);
            RadChart1.DefaultView.ChartArea.SeriesStyles.LineSeriesStyle = Application.Current.Resources["DottedLineStyle1"] as Style;
            isPrintLayout = false;
            fromDate = GeneralDeclaration.FromDate;
            toDate = GeneralDeclaration.ToDate;
            
        }

        /// <summary>
        /// Print-layout constructor: DoPageLoad is called here directly because the Loaded handler
        /// skips loading when isPrintLayout is true.
        /// </summary>
        public ucSleepBarChart(DateTime sd, DateTime ed)
        {
            InitializeComponent();
            Loaded += ucSleepBarChart_Loaded;

            fillChartDataWorker = new BackgroundWorker();
            fillChartDataWorker.DoWork += new DoWorkEventHandler(fillChartDataWorker_DoWork);
            fillChartDataWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(fillChartDataWorker_RunWorkerCompleted);
            RadChart1.DefaultView.ChartArea.SeriesStyles.LineSeriesStyle = Application.Current.Resources["DottedLineStyle1"] as Style;
            isPrintLayout = true;
            fromDate = sd;
            toDate = ed;
            stkChart1Info.Margin = new Thickness(10, 0, 0, 0);
            DoPageLoad();
        }

        /// <summary>
        /// Registers this instance as App.sleepBarChart; only the non-print control loads from
        /// here.
        /// </summary>
        public void ucSleepBarChart_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender != null)
                App.sleepBarChart = sender as ucSleepBarChart;
            if (!isPrintLayout)
                DoPageLoad();
        } 

        #endregion Constructor

        #region Fill Chart Data asyncronously

        /// <summary>
        /// e.Result is the list built in DoWork; if DoWork caught an exception it never set
        /// e.Result, so null is passed on and UpdateChartDataSource shows the no-data state, which
        /// also hides the busy indicator.
        /// </summary>
        void fillChartDataWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // BeginInvoke queues the binding on the control's UI thread, because chart
                // elements cannot be touched from the worker.
                this.Dispatcher.BeginInvoke(new Action<List<SleepChartSeriesData>>(UpdateChartDataSource), e.Result);
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
                return;
            }            
        }

        /// <summary>
        /// Runs on a worker thread, so it must not touch UI elements; it only refreshes the range
        /// and fetches the list.
        /// </summary>
        void fillChartDataWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // In normal mode the latest global filter dates are taken, so the fetch reflects
                // any change made since the request was queued.
                if (isPrintLayout == false)
                {
                    fromDate = GeneralDeclaration.FromDate; 
                    toDate = GeneralDeclaration.ToDate;
                }
                // Gives the worker thread the application's startup culture, so formatting and
                // parsing during the fetch match the UI thread.
                Thread.CurrentThread.CurrentCulture = GeneralDeclaration.startupCultureInfo;
                e.Result = PrepareDataForChart();
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
                return;
            }
        }

        #endregion Fill Chart Data asyncronously

        #region Private Events/Methods

        /// <summary>
        /// LayoutUpdated fires on every layout pass, so the chart width is recomputed whenever the
        /// layout changes.
        /// </summary>
        public void Layoutroot_LayoutUpdated(object sender, EventArgs e)
        {
            SetChartSize();
        }
       
        /// <summary>
        /// Rebuilds the Y-axis label grid after each bind from the tick points Telerik computed.
        /// </summary>
        private void RadChart1_DataBound(object sender, ChartDataBoundEventArgs e)
        {
            grdChart1AxisYElements.Children.Clear();
            grdChart1AxisYElements.RowDefinitions.Clear();

            decimal MaxYAxisValue = Math.Round(((decimal)((Axis)RadChart1.DefaultView.ChartArea.AxisY).ActualMaxValue), 1, MidpointRounding.AwayFromZero);

            // Labels run top to bottom, starting at the rounded maximum and dropping by ActualStep
            // per row; with max 8.0, step 2 and five ticks the rows read 8, 6, 4, 2, 0.
            for (int c = 0; c < ((Axis)RadChart1.DefaultView.ChartArea.AxisY).TickPoints.Count; c++)
            {
                App.CreateGridItemForAxisY(grdChart1AxisYElements, MaxYAxisValue.ToString(), c, ((Axis)RadChart1.DefaultView.ChartArea.AxisY).TickPoints.Count - 1, App.GetMinorTics((int)((Axis)RadChart1.DefaultView.ChartArea.AxisY).ActualStep));
                MaxYAxisValue = MaxYAxisValue - (decimal)((Axis)RadChart1.DefaultView.ChartArea.AxisY).ActualStep;
            }
        }

        /// <summary>
        /// Opens the sleep edit dialog in add mode for the current patient; after a save, OnUpdate
        /// triggers a reload.
        /// </summary>
        private void imgAdd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            chSleepEditData editAnalysis = new chSleepEditData();

            editAnalysis.measure = new SleepMaster();
            editAnalysis.measure.IsAddedManually = true;
            editAnalysis.measure.IsAddMode = true;
            editAnalysis.operationMode = "Add";
            editAnalysis.measure.PatientId = GeneralDeclaration.currentSelectedPatientId;
            editAnalysis.OnUpdate += new RoutedEventHandler(editAnalysis_OnUpdate);
            editAnalysis.ShowDialog();
        }

        void editAnalysis_OnUpdate(object sender, RoutedEventArgs e)
        {
            // Reloads with the global filter dates rather than this control's fields.
            FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }
               
        #endregion Private Events/Methods

        #region Public Methods
        /// <summary>
        /// Print mode fetches and binds synchronously; otherwise the worker runs, and the dates
        /// actually fetched are the fields DoWork reads, not these parameters.
        /// </summary>
        public void FillData(DateTime fromData, DateTime toDate)
        {
            if (isPrintLayout == true)
            {
                UpdateChartDataSource(PrepareDataForChart());
            }
            else
            {
                // A request made while the worker or the global busy indicator is busy is dropped
                // rather than queued.
                if (!fillChartDataWorker.IsBusy)
                {
                    if (HelperMethods.IsValidSearchCriteria(fromData, toDate))
                    {
                        if (!App.busyIndicator.IsBusy)
                        {
                            App.ShowHideBusyIndicator(true);
                            fillChartDataWorker.RunWorkerAsync();
                        }
                    }
                    else
                    {
                        App.ShowOkMsg(Application.Current.Resources["YearsValidation"].ToString());

                        searchFilter.ResetButtonStyle();
                        searchFilter.SetButtonStyle(searchFilter.btnYearFilter);
                        GeneralDeclaration.currentDateSearchCriteria = DateSearchCriteria.Year;

                        HelperMethods.SetDates(DateSearchCriteria.Year, DateTime.Now);
                        GeneralDeclaration.ToDate = toDate = System.DateTime.Now;
                        GeneralDeclaration.FromDate = fromData = HelperMethods.GetFromDate(GeneralDeclaration.iDays, GeneralDeclaration.ToDate);
                        App.ShowHideDateRange(false);
                        FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
                    }
                }
            }
        }

        /// <summary>
        /// Called on the worker thread in normal mode and on the UI thread in print mode; it
        /// queries by currentPatientDetails.PatientID over the fromDate to toDate fields.
        /// </summary>
        public List<SleepChartSeriesData> PrepareDataForChart()
        {
            int patientId = GeneralDeclaration.currentSelectedPatientId;
            SleepMeasurementsService service = new SleepMeasurementsService();
            List<SleepChartSeriesData> list = new List<SleepChartSeriesData>();

            list = service.GetSleepChartData(GeneralDeclaration.currentPatientDetails.PatientID, fromDate, toDate); 
            
            return list;
        }

        private void UpdateChartDataSource(List<SleepChartSeriesData> chartData)
        {
            // Null or empty data hides the chart and clears the binding so old bars do not remain.
            if (chartData == null || chartData.Count == 0)
            {
                SetVisibility(null);
                chartDataCount = 0;
                RadChart1.DataContext = null;
            }
            else
            {
                int patientId = GeneralDeclaration.currentSelectedPatientId;
                chartDataCount = chartData.Count;
                // The Y range is set before binding so the bars are drawn against the new scale.
                SetChartAxisYRange(RadChart1, chartData);

                RadChart1.DataContext = chartData;
                RadChart1ElementCreated(chartData);

                // Trims the configured date format for axis labels: "yyyy-MM-dd" becomes "-MM-dd"
                // (six characters from index 4), while "dd/MM/yyyy" becomes "dd/MM/" (the first
                // six).
                if (GeneralDeclaration.settings.DateFormat.ToString().Equals("yyyy-MM-dd"))
                    RadChart1.DefaultView.ChartArea.AxisX.DefaultLabelFormat = GeneralDeclaration.settings.DateFormat.Substring(4, 6);
                else
                    RadChart1.DefaultView.ChartArea.AxisX.DefaultLabelFormat = GeneralDeclaration.settings.DateFormat.Substring(0, 6);

                // A fixed X range in OLE Automation day numbers with step 1 gives one tick per
                // calendar day, matching the columns built by RadChart1ElementCreated.
                RadChart1.DefaultView.ChartArea.AxisX.AutoRange = false;
                RadChart1.DefaultView.ChartArea.AxisX.MinValue = fromDate.Date.ToOADate();
                RadChart1.DefaultView.ChartArea.AxisX.MaxValue = toDate.Date.ToOADate();
                RadChart1.DefaultView.ChartArea.AxisX.Step = 1;

                RadChart1.DefaultView.ChartArea.ItemWidthPercent = 50;

                seriesDeepSleep.ItemToolTipFormat = Application.Current.Resources["SleepChart_TB_DeepSleep"].ToString() + " #Y{0.0}";
                seriesLightSleep.ItemToolTipFormat = Application.Current.Resources["SleepChart_TB_LightSleep"].ToString() + " #Y{0.0}";
                seriesAwakeSleep.ItemToolTipFormat = Application.Current.Resources["SleepChart_TB_Awake"].ToString() + " #Y{0.0}";
                // The total series label shows each data item's TotalSleepValue property.
                seriesTotalSleep.ItemLabelFormat = "#DATAITEM.TotalSleepValue";

                SetChartSize();

                // With no patient selected (id 0), bound data is treated as empty and the no-data
                // message is shown.
                if (GeneralDeclaration.currentSelectedPatientId != 0)
                {
                    SetVisibility(chartData);
                }
                else
                {
                    chartDataCount = 0;
                    SetVisibility(null);
                }
            }
        }

        /// <summary>
        /// A non-empty list shows the chart grid and info panel, and anything else shows the
        /// message; the info button stays collapsed either way. It ends by hiding the busy
        /// indicator, and errors from that call are ignored.
        /// </summary>
        private void SetVisibility(List<SleepChartSeriesData> chartData)
        {
            int dataCount = 0;
            if (chartData != null && chartData.Count > 0)
            {
                dataCount = 1;
            }
           


            if (dataCount == 0)
            {
                grdChartGridMain.Visibility = Visibility.Collapsed;
                stkChart1Info.Visibility = Visibility.Collapsed;
                btnASInfo.Visibility = Visibility.Collapsed;
                lblMsg.Visibility = Visibility.Visible;
            }
            else
            {
                grdChartGridMain.Visibility = Visibility.Visible;
                stkChart1Info.Visibility = Visibility.Visible;
                btnASInfo.Visibility = Visibility.Collapsed;
                lblMsg.Visibility = Visibility.Hidden;
            }
            try
            {
                App.ShowHideBusyIndicator(false);
            }
            catch (Exception)
            {                
            }
            
        }

        /// <summary>
        /// The search filter is initialised before FillData, because the invalid-range path in
        /// FillData restyles the filter buttons.
        /// </summary>
        public void DoPageLoad()
        {
            try
            {
                searchFilter.DoPageLoad();
                FillData(fromDate, toDate);

                App.SetCurrentPage(PageType.None);
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
                return;
            }            
        }
        #endregion Public Methods

        #region Private Methods

  
        /// <summary>
        /// The Y axis spans 0 to the largest daily sum of light, deep and awake sleep, truncated by
        /// the int cast: 3.5 + 2.25 + 0.5 = 6.25 gives 6.
        /// </summary>
        private void SetChartAxisYRange(Telerik.Windows.Controls.RadChart RadChart1, List<SleepChartSeriesData> chartData)
        {
            if (chartData.Count > 0 && chartData != null)
            {
                int MinValue = 0;
           
                int MaxValue = (int)chartData.Max(c => c.LightSleep + c.DeepSleep + c.Awake);

                App.SetYAxes(RadChart1, MinValue, MaxValue, DeviceClassName.Sleep);
            }
        }

        /// <summary>
        /// currentChartData is null for days without a measurement, since FirstOrDefault finds
        /// nothing; the panel builder does not read it.
        /// </summary>
        private void CreateGridItemForAxisX(Grid grid, SleepChartSeriesData currentChartData, DateTime date, int colNum)
        {
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            StackPanel sp = CreateStackPanelForDate(currentChartData, date);

            grid.Children.Add(sp);
            Grid.SetColumn(sp, colNum);
        }
       
        /// <summary>
        /// Builds one label column per calendar day, inclusive: a range from the 1st to the 7th
        /// gives columns 0 to 6.
        /// </summary>
        private void RadChart1ElementCreated(List<SleepChartSeriesData> allChartData)
        {
            grdRadChart1AxisX.Children.Clear();
            grdRadChart1AxisX.ColumnDefinitions.Clear();

            int colNum = 0;
            for (DateTime dt = fromDate.Date; dt <= toDate.Date;dt = dt.AddDays(1))
            {
               int colNum1 = colNum;
                colNum = colNum + 1;
                CreateGridItemForAxisX(grdRadChart1AxisX, (from c in allChartData
                                                           where c.MeasurementDate.Date == dt.Date
                                                           select c).FirstOrDefault(), dt, colNum1);
            }
        }
       
        /// <summary>
        /// The day label sits in a 30-pixel border, rotated -30 degrees about its centre, with the
        /// full short date as its tooltip.
        /// </summary>
        private StackPanel CreateStackPanelForDate(SleepChartSeriesData allChartData, DateTime dt)
        {
            StackPanel sp = new StackPanel();
            sp.HorizontalAlignment = HorizontalAlignment.Stretch;
            sp.VerticalAlignment = VerticalAlignment.Stretch;
            sp.Orientation = Orientation.Vertical;

            Border b = new Border();
            b.Height = 30;
            b.HorizontalAlignment = HorizontalAlignment.Stretch;
            b.VerticalAlignment = VerticalAlignment.Stretch;
            b.Margin = new Thickness(0, 2, 0, 2);

            TextBlock tb = new TextBlock();
            tb.RenderTransformOrigin = new Point(0.5, 0.5);
            tb.Margin = new Thickness(0, 0, 0, 2);
            tb.Style = Application.Current.Resources["AxisText"] as Style;

            // Applies the same trimming rule as the axis format to the culture's short date
            // string; Substring throws if that string is shorter than the requested slice.
            if (GeneralDeclaration.settings.DateFormat.ToString().Equals("yyyy-MM-dd"))
                tb.Text = dt.ToShortDateString().Substring(4, 6);
            else
                tb.Text = dt.ToShortDateString().Substring(0, 6);

            tb.ToolTip = dt.ToShortDateString();
            tb.HorizontalAlignment = HorizontalAlignment.Center;
            tb.VerticalAlignment = VerticalAlignment.Center;
            TransformGroup my = new TransformGroup();
            my.Children.Add(new RotateTransform(-30));
            tb.RenderTransform = my;

            b.Child = tb;

            sp.Children.Add(b);

            return sp;
        }
              
        /// <summary>
        /// Gives the chart 60 pixels per day. When no data is bound, the width is left as is and
        /// horizontal scrolling is turned off.
        /// </summary>
        private void SetChartSize()
        {
            try
            {
                double totalWidthPerDate;
                if (Application.Current.Windows[0].Width >= 1024)
                {
                    widthPerDay = 60;
                }
                else
                {
                    if (Layoutroot.ActualWidth >= 1002)
                    {
                        widthPerDay = 60;
                    }
                    else
                    {
                        widthPerDay = 60;
                    }
                }
                // The day count is the date difference plus one, so a difference of 6 gives 7 × 60
                // = 420 pixels.
                totalWidthPerDate = ((HelperMethods.GetDateDiff(fromDate.Date, toDate.Date) + 1) * (widthPerDay));
                if (chartDataCount != 0)
                {
                    // If all days fit with a 60-pixel margin, the chart fills the available width
                    // minus that margin. Otherwise it takes the computed width minus 27, and the
                    // scroll viewer scrolls.
                    if (totalWidthPerDate + 60 < Layoutroot.ActualWidth)
                    {
                        if (Layoutroot.ActualWidth > 0)
                        {
                            RadChart1.Width = Layoutroot.ActualWidth - 60;
                        }
                        else
                        {
                            RadChart1.Width = Layoutroot.ActualWidth;
                        }
                    }
                    else
                    {
                        RadChart1.Width = totalWidthPerDate - 27;
                    }

                    ScrollRadChartPulse.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                }
                else
                {
                    ScrollRadChartPulse.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                }
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
                return;
            }
        }

        #endregion Private Methods      
    }
}
