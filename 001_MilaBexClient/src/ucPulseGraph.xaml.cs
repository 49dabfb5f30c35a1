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
    /// Interaction logic for ucPulseGraph.xaml: minimum, average and maximum pulse per day.
    /// </summary>
    public partial class ucPulseGraph : UserControl
    {
        #region Private Members

        private bool isPrintLayout;
        private DateTime fromDate;
        private DateTime toDate;
        public int chartDataCount = 0;
        BackgroundWorker fillChartDataWorker;
        List<PulseMeasurements> chartData;

        #endregion Private Members

        #region Constructor

        public ucPulseGraph()
        {
            InitializeComponent();
            Loaded += ucPulseGraph_Loaded;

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
        public ucPulseGraph(DateTime sd, DateTime ed) : this()
        {
            isPrintLayout = true;
            fromDate = sd;
            toDate = ed;
        }

        void ucPulseGraph_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender != null && !isPrintLayout)
            {
                App.pulseGraph = sender as ucPulseGraph;
                DoPageLoad();
            }
        }

        #endregion Constructor

        /// <summary>
        /// Setting the list binds it to the chart.
        /// </summary>
        public List<PulseMeasurements> dataList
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
            Dispatcher.BeginInvoke(new Action(() => dataList = e.Result as List<PulseMeasurements>));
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
        /// The day's single readings are read when the tooltip opens.
        /// </summary>
        private void ChartArea_ItemToolTipOpening(ItemToolTip2D tooltip, ItemToolTipEventArgs e)
        {
            try
            {
                PulseMeasurements data = e.DataPoint.DataItem as PulseMeasurements;
                PulseService service = new PulseService();
                data.AllData = service.GetChartTooltipData(GeneralDeclaration.currentSelectedPatientId, data.MeasurementDate, data.StartTime);
                tooltip.Content = new ucPAGraphToolTip { currentItem = data };
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        #endregion Events

        #region Public Methods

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
            }
        }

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

        public List<PulseMeasurements> PrepareDataForChart()
        {
            PulseService service = new PulseService();
            List<PulseMeasurements> list = service.SelectPUMeasurementsByPatientIdAndFiltersForChart(GeneralDeclaration.currentSelectedPatientId, fromDate, toDate);
            chartDataCount = list == null ? 0 : list.Count;
            return list;
        }

        #endregion Public Methods

        #region Private Methods

        private void UpdateChartDataSource(List<PulseMeasurements> list)
        {
            if (list == null || list.Count == 0 || GeneralDeclaration.currentSelectedPatientId == 0)
            {
                chartDataCount = 0;
                RadChart1.DataContext = null;
            }
            else
            {
                chartDataCount = list.Count;
                App.SetYAxes(RadChart1, list.Min(c => c.PulseMin), list.Max(c => c.PulseMax), DeviceClassName.Pulse);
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
