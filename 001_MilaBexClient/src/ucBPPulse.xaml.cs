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
    /// Interaction logic for ucBPPulse.xaml: systolic, diastolic, pulse and MAD averaged per day.
    /// </summary>
    public partial class ucBPPulse : UserControl
    {
        #region Private Members

        private bool isPrintLayout;
        private DateTime fromDate;
        private DateTime toDate;
        public int chartDataCount = 0;
        BackgroundWorker fillChartDataWorker;

        #endregion Private Members

        #region Constructor

        public ucBPPulse()
        {
            InitializeComponent();
            Loaded += ucBPPulse_Loaded;

            fillChartDataWorker = new BackgroundWorker();
            fillChartDataWorker.DoWork += new DoWorkEventHandler(fillChartDataWorker_DoWork);
            fillChartDataWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(fillChartDataWorker_RunWorkerCompleted);
            fromDate = GeneralDeclaration.FromDate;
            toDate = GeneralDeclaration.ToDate;
        }

        /// <summary>
        /// Print layout for the PDF report: the range sd to ed is loaded at once.
        /// </summary>
        public ucBPPulse(DateTime sd, DateTime ed) : this()
        {
            isPrintLayout = true;
            fromDate = sd;
            toDate = ed;
            UpdateChartDataSource(PrepareDataForChart());
        }

        void ucBPPulse_Loaded(object sender, RoutedEventArgs e)
        {
            // Only the on-screen instance registers itself, so a print copy does not replace it.
            if (sender != null && !isPrintLayout)
                App.BPPulse = sender as ucBPPulse;
            if (!isPrintLayout)
                DoPageLoad();
        }

        #endregion Constructor

        #region Fill Chart Data asyncronously

        void fillChartDataWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // The worker reads the global range when it runs, and sets the startup culture,
                // which a background thread does not inherit.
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
            // A failed load leaves e.Result null, which shows the "no data" message.
            Dispatcher.BeginInvoke(new Action<List<ChartData>>(UpdateChartDataSource), e.Result);
        }

        #endregion Fill Chart Data asyncronously

        #region Events

        public void Layoutroot_LayoutUpdated(object sender, EventArgs e)
        {
            SetChartSize();
        }

        private void imgAdd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            chBPEditData editBPData = new chBPEditData();
            editBPData.measure = new Measurements();
            editBPData.measure.IsAddedManually = true;
            editBPData.measure.IsAddMode = true;
            editBPData.measure.PatientId = GeneralDeclaration.currentSelectedPatientId;
            editBPData.OnUpdate += new RoutedEventHandler(editBPData_OnUpdate);
            editBPData.ShowDialog();
        }

        void editBPData_OnUpdate(object sender, RoutedEventArgs e)
        {
            FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

        private void chkMAD_Changed(object sender, RoutedEventArgs e)
        {
            seriesMADSeries.Visibility = chkMAD.IsChecked == true ? SeriesVisibility.Visible : SeriesVisibility.Collapsed;
        }

        /// <summary>
        /// The single readings behind the hovered day and time slot are read when the tooltip opens.
        /// </summary>
        private void ChartArea_ItemToolTipOpening(ItemToolTip2D tooltip, ItemToolTipEventArgs e)
        {
            try
            {
                ChartData data = e.DataPoint.DataItem as ChartData;
                MeasurementsService service = new MeasurementsService();
                data.AllData = service.GetChartTooltipData(GeneralDeclaration.currentSelectedPatientId, data.dtMeasurementDate, data.TimePeriod);
                tooltip.Content = new ucBPGraphToolTip { currentItem = data, IsMADSelected = seriesMADSeries.Visibility == SeriesVisibility.Visible };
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

        /// <summary>
        /// The print layout loads at once; on screen a request is dropped while the worker or the
        /// busy indicator is running.
        /// </summary>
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

        public List<ChartData> PrepareDataForChart()
        {
            MeasurementsService service = new MeasurementsService();
            List<ChartData> list = service.SelectMeasurementsByPatientIdAndFiltersForChart(GeneralDeclaration.currentSelectedPatientId, fromDate, toDate);
            chartDataCount = list == null ? 0 : list.Count;
            return list;
        }

        #endregion Public Methods

        #region Private Methods

        private void UpdateChartDataSource(List<ChartData> chartData)
        {
            if (chartData == null || chartData.Count == 0 || GeneralDeclaration.currentSelectedPatientId == 0)
            {
                chartDataCount = 0;
                RadChart1.DataContext = null;
            }
            else
            {
                chartDataCount = chartData.Count;
                // The Y range runs from the lowest diastolic or pulse to the highest systolic.
                App.SetYAxes(RadChart1, chartData.Min(c => Math.Min(c.Diastolic, c.Pulse)), chartData.Max(c => Math.Max(c.Systolic, c.MAD)), DeviceClassName.BloodPressureMonitor);
                RadChart1.DataContext = chartData;
                RadChart1.DefaultView.ChartArea.AxisX.DefaultLabelFormat = GeneralDeclaration.settings.DateFormat.Equals("yyyy-MM-dd") ? GeneralDeclaration.settings.DateFormat.Substring(4, 6) : GeneralDeclaration.settings.DateFormat.Substring(0, 6);
                SetChartSize();
            }
            grdChartGridMain.Visibility = stkChartInfo.Visibility = chartDataCount > 0 ? Visibility.Visible : Visibility.Collapsed;
            lblMsg.Visibility = chartDataCount > 0 ? Visibility.Collapsed : Visibility.Visible;
            if (!isPrintLayout)
                App.ShowHideBusyIndicator(false);
        }

        /// <summary>
        /// The print copy fills the width the report gives it; on screen each day gets at least 30
        /// pixels and a longer range scrolls.
        /// </summary>
        private void SetChartSize()
        {
            double available = isPrintLayout ? Width : Layoutroot.ActualWidth;
            if (double.IsNaN(available) || available <= 10)
                return;
            double widthForDays = isPrintLayout ? 0 : (HelperMethods.GetDateDiff(fromDate, toDate) + 1) * 30;
            RadChart1.Width = Math.Max(widthForDays, available - 10);
        }

        #endregion Private Methods
    }
}
