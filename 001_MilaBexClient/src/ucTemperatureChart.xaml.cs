using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.Charting;
using MilaBex.Core;
using MilaBex.Core.Entity;
using MilaBex.Service;
using static MilaBex.Core.Enums;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucTemperatureChart.xaml: every temperature reading marked for the
    /// chart, in the user's unit.
    /// </summary>
    public partial class ucTemperatureChart : UserControl
    {
        #region Private Members

        private bool isPrintLayout;
        private DateTime fromDate;
        private DateTime toDate;
        public int chartDataCount = 0;
        BackgroundWorker fillChartDataWorker;
        List<TemperatureMeasurement> chartData;

        #endregion Private Members

        #region Constructor

        public ucTemperatureChart()
        {
            InitializeComponent();
            Loaded += ucTemperatureChart_Loaded;

            fillChartDataWorker = new BackgroundWorker();
            fillChartDataWorker.DoWork += new DoWorkEventHandler(fillChartDataWorker_DoWork);
            fillChartDataWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(fillChartDataWorker_RunWorkerCompleted);
            fromDate = GeneralDeclaration.FromDate;
            toDate = GeneralDeclaration.ToDate;
        }

        /// <summary>
        /// Print layout for the PDF report, which fills it through dataList and
        /// PrepareDataForChart for the range sd to ed.
        /// </summary>
        public ucTemperatureChart(DateTime sd, DateTime ed) : this()
        {
            isPrintLayout = true;
            fromDate = sd;
            toDate = ed;
        }

        void ucTemperatureChart_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender != null && !isPrintLayout)
            {
                App.temperatureChart = sender as ucTemperatureChart;
                searchFilter.DoPageLoad();
                FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
            }
        }

        #endregion Constructor

        /// <summary>
        /// Setting the list binds it to the chart.
        /// </summary>
        public List<TemperatureMeasurement> dataList
        {
            get { return chartData; }
            set
            {
                chartData = value;
                UpdateChartDataSource(value);
            }
        }

        #region Fill Chart Data asyncronously

        void fillChartDataWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                fromDate = GeneralDeclaration.FromDate;
                toDate = GeneralDeclaration.ToDate;
                Thread.CurrentThread.CurrentCulture = GeneralDeclaration.startupCultureInfo;
                e.Result = PrepareDataForChart();
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        void fillChartDataWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() => dataList = e.Result as List<TemperatureMeasurement>));
        }

        #endregion Fill Chart Data asyncronously

        #region Events

        public void Layoutroot_LayoutUpdated(object sender, EventArgs e)
        {
            double available = isPrintLayout ? Width : Layoutroot.ActualWidth;
            if (double.IsNaN(available) || available <= 10)
                return;
            // On screen each day gets at least 30 pixels and a longer range scrolls.
            double widthForDays = isPrintLayout ? 0 : (HelperMethods.GetDateDiff(fromDate, toDate) + 1) * 30;
            RadChart1.Width = Math.Max(widthForDays, available - 10);
        }

        /// <summary>
        /// The tooltip lists every reading of the hovered day.
        /// </summary>
        private void ChartArea_ItemToolTipOpening(ItemToolTip2D tooltip, ItemToolTipEventArgs e)
        {
            try
            {
                TemperatureMeasurement data = e.DataPoint.DataItem as TemperatureMeasurement;
                tooltip.Content = new ucTemperatureChartToolTip { currentItem = chartData.Where(t => t.MeasurementDate.Date == data.MeasurementDate.Date).ToList() };
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        #endregion Events

        #region Public Methods

        /// <summary>
        /// The print layout loads at once; on screen the worker reads the global range, and a
        /// request is dropped while it or the busy indicator is running.
        /// </summary>
        public void FillData(DateTime fromDate, DateTime toDate)
        {
            if (isPrintLayout)
                dataList = PrepareDataForChart();
            else if (!fillChartDataWorker.IsBusy && !App.busyIndicator.IsBusy)
            {
                App.ShowHideBusyIndicator(true);
                fillChartDataWorker.RunWorkerAsync();
            }
        }

        public List<TemperatureMeasurement> PrepareDataForChart()
        {
            TemperatureService service = new TemperatureService();
            List<TemperatureMeasurement> list = service.SelectTemperatureMeasurementsByPatientIdAndFiltersForChart(GeneralDeclaration.currentSelectedPatientId, fromDate, toDate);
            chartDataCount = list == null ? 0 : list.Count;
            return list;
        }

        #endregion Public Methods

        #region Private Methods

        private void UpdateChartDataSource(List<TemperatureMeasurement> list)
        {
            if (list == null || list.Count == 0 || GeneralDeclaration.currentSelectedPatientId == 0)
            {
                chartDataCount = 0;
                RadChart1.DataContext = null;
            }
            else
            {
                chartDataCount = list.Count;
                bool isFahrenheit = GeneralDeclaration.TemperatureSettingsForCurrentUser != null && GeneralDeclaration.TemperatureSettingsForCurrentUser.TemperatureUnit == (int)TemperatureUnit.Fahrenheit;
                Func<TemperatureMeasurement, decimal> value = t => isFahrenheit ? t.Fahrenheit : t.Celsius;
                RadChart1.SeriesMappings[0].ItemMappings[1].FieldName = isFahrenheit ? "Fahrenheit" : "Celsius";
                txtTemperatureLegend.Text = Application.Current.Resources["Temperature_Value"].ToString() + " (" + list[0].AvgValueSemi + ")";
                App.SetYAxes(RadChart1, (int)list.Min(value), (int)Math.Ceiling(list.Max(value)), DeviceClassName.Temperature, list.Max(value));
                RadChart1.DataContext = list;
                RadChart1.DefaultView.ChartArea.AxisX.DefaultLabelFormat = GeneralDeclaration.settings.DateFormat.Equals("yyyy-MM-dd") ? GeneralDeclaration.settings.DateFormat.Substring(4, 6) : GeneralDeclaration.settings.DateFormat.Substring(0, 6);
                Layoutroot_LayoutUpdated(null, null);
            }
            grdChartGridMain.Visibility = stkChartInfo.Visibility = chartDataCount > 0 ? Visibility.Visible : Visibility.Collapsed;
            lblMsg.Visibility = chartDataCount > 0 ? Visibility.Collapsed : Visibility.Visible;
            if (!isPrintLayout)
                App.ShowHideBusyIndicator(false);
        }

        #endregion Private Methods
    }
}
