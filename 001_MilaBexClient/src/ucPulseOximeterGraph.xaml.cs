using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls.Charting;
using MilaBex.Core;
using MilaBex.Core.Entity;
using MilaBex.Service;
using static MilaBex.Core.Enums;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucPulseOximeterGraph.xaml: average SpO2 and pulse per day.
    /// </summary>
    public partial class ucPulseOximeterGraph : UserControl
    {
        #region Private Members

        private bool isPrintLayout;
        private DateTime fromDate;
        private DateTime toDate;
        public int chartDataCount = 0;
        BackgroundWorker fillChartDataWorker;

        #endregion Private Members

        #region Constructor

        public ucPulseOximeterGraph()
        {
            InitializeComponent();
            Loaded += ucPOPulse_Loaded;

            fillChartDataWorker = new BackgroundWorker();
            fillChartDataWorker.DoWork += new DoWorkEventHandler(fillChartDataWorker_DoWork);
            fillChartDataWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(fillChartDataWorker_RunWorkerCompleted);
            fromDate = GeneralDeclaration.FromDate;
            toDate = GeneralDeclaration.ToDate;
        }

        /// <summary>
        /// Print layout for the PDF report: the range sd to ed is loaded at once.
        /// </summary>
        public ucPulseOximeterGraph(DateTime sd, DateTime ed) : this()
        {
            isPrintLayout = true;
            fromDate = sd;
            toDate = ed;
            UpdateChartDataSource(PrepareDataForChart());
        }

        /// <summary>
        /// Also called by the PDF report with null arguments, which does nothing.
        /// </summary>
        public void ucPOPulse_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender != null && !isPrintLayout)
            {
                App.pulseOximeterGraph = sender as ucPulseOximeterGraph;
                DoPageLoad();
            }
        }

        #endregion Constructor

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
            Dispatcher.BeginInvoke(new Action<List<PulseOximeter>>(UpdateChartDataSource), e.Result);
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

        private void imgAdd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            chPulseOximeterEditData chPulseOximeterEditData = new chPulseOximeterEditData();
            chPulseOximeterEditData.measure = new PulseOximeter();
            chPulseOximeterEditData.measure.IsAddedManually = true;
            chPulseOximeterEditData.measure.IsAddMode = true;
            chPulseOximeterEditData.operationMode = "Add";
            chPulseOximeterEditData.measure.PatientId = GeneralDeclaration.currentSelectedPatientId;
            chPulseOximeterEditData.OnUpdate += editData_OnUpdate;
            chPulseOximeterEditData.ShowDialog();
        }

        private void editData_OnUpdate(object sender, RoutedEventArgs e)
        {
            FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

        /// <summary>
        /// The day's single readings are read when the tooltip opens.
        /// </summary>
        private void ChartArea_ItemToolTipOpening(ItemToolTip2D tooltip, ItemToolTipEventArgs e)
        {
            try
            {
                PulseOximeter data = e.DataPoint.DataItem as PulseOximeter;
                PulseOximeterService service = new PulseOximeterService();
                data.AllData = service.GetChartTooltipData(GeneralDeclaration.currentSelectedPatientId, data.StartDate, data.StartTime);
                tooltip.Content = new ucPOGraphToolTip { currentItem = data };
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
                UpdateChartDataSource(PrepareDataForChart());
            else if (!fillChartDataWorker.IsBusy && !App.busyIndicator.IsBusy)
            {
                App.ShowHideBusyIndicator(true);
                fillChartDataWorker.RunWorkerAsync();
            }
        }

        public List<PulseOximeter> PrepareDataForChart()
        {
            PulseOximeterService service = new PulseOximeterService();
            List<PulseOximeter> list = service.SelectPOMeasurementsByPatientIdAndFiltersForChart(GeneralDeclaration.currentSelectedPatientId, fromDate, toDate);
            chartDataCount = list == null ? 0 : list.Count;
            return list;
        }

        #endregion Public Methods

        #region Private Methods

        private void UpdateChartDataSource(List<PulseOximeter> chartData)
        {
            if (chartData == null || chartData.Count == 0 || GeneralDeclaration.currentSelectedPatientId == 0)
            {
                chartDataCount = 0;
                RadChart1.DataContext = null;
            }
            else
            {
                chartDataCount = chartData.Count;
                App.SetYAxes(RadChart1, chartData.Min(c => Math.Min(c.SPO2AvgVal, c.PulseAvgVal)), chartData.Max(c => Math.Max(c.SPO2AvgVal, c.PulseAvgVal)), DeviceClassName.PulseOximeter);
                RadChart1.DataContext = chartData;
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
