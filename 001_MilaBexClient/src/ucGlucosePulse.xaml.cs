using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MilaBex.Core;
using MilaBex.Core.Entity;
using MilaBex.Service;
using static MilaBex.Core.Enums;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucGlucosePulse.xaml: the glucose level averaged per day and time
    /// slot, in the user's display unit.
    /// </summary>
    public partial class ucGlucosePulse : UserControl
    {
        #region Private Members

        private bool isPrintLayout;
        private DateTime fromDate;
        private DateTime toDate;
        public int chartDataCount = 0;
        BackgroundWorker fillChartDataWorker;

        #endregion Private Members

        #region Constructor

        public ucGlucosePulse()
        {
            InitializeComponent();
            Loaded += ucGlucosePulse_Loaded;

            fillChartDataWorker = new BackgroundWorker();
            fillChartDataWorker.DoWork += new DoWorkEventHandler(fillChartDataWorker_DoWork);
            fillChartDataWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(fillChartDataWorker_RunWorkerCompleted);
            fromDate = GeneralDeclaration.FromDate;
            toDate = GeneralDeclaration.ToDate;
        }

        /// <summary>
        /// Print layout for the PDF report: the range sd to ed is loaded at once.
        /// </summary>
        public ucGlucosePulse(DateTime sd, DateTime ed) : this()
        {
            isPrintLayout = true;
            fromDate = sd;
            toDate = ed;
            UpdateChartDataSource(PrepareDataForChart());
        }

        /// <summary>
        /// Also called by the PDF report with null arguments, which only sets the unit text.
        /// </summary>
        public void ucGlucosePulse_Loaded(object sender, RoutedEventArgs e)
        {
            txtblkGlucoseUnit.Text = GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit.Replace("_", "/");
            if (sender != null && !isPrintLayout)
            {
                App.glucosePulse = sender as ucGlucosePulse;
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
            Dispatcher.BeginInvoke(new Action<List<GlucoseChartData>>(UpdateChartDataSource), e.Result);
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
            chAddEditGlucoseMeasurements addData = new chAddEditGlucoseMeasurements();
            addData.operationMode = chAddEditGlucoseMeasurements.OperationMode.Add;
            addData.OnInsert += new RoutedEventHandler(addGlucoseMeasurement_OnInsert);
            addData.ShowDialog();
        }

        private void addGlucoseMeasurement_OnInsert(object sender, RoutedEventArgs e)
        {
            FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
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

        public List<GlucoseChartData> PrepareDataForChart()
        {
            GlucoseMeasurementService service = new GlucoseMeasurementService();
            List<GlucoseChartData> list = service.SelectGlucoseMeasurementsByPatientIdAndFiltersForChart(GeneralDeclaration.currentSelectedPatientId, fromDate, toDate);
            chartDataCount = list == null ? 0 : list.Count;
            return list;
        }

        #endregion Public Methods

        #region Private Methods

        private void UpdateChartDataSource(List<GlucoseChartData> chartData)
        {
            if (chartData == null || chartData.Count == 0 || GeneralDeclaration.currentSelectedPatientId == 0)
            {
                chartDataCount = 0;
                RadChart1.DataContext = null;
            }
            else
            {
                chartDataCount = chartData.Count;
                App.SetYAxes(RadChart1, (int)chartData.Min(c => c.SugarLevel), (int)Math.Ceiling(chartData.Max(c => c.SugarLevel)), DeviceClassName.BloodGlucoseMonitor);
                RadChart1.DataContext = chartData;
                RadChart1.DefaultView.ChartArea.AxisX.DefaultLabelFormat = GeneralDeclaration.settings.DateFormat.Equals("yyyy-MM-dd") ? GeneralDeclaration.settings.DateFormat.Substring(4, 6) : GeneralDeclaration.settings.DateFormat.Substring(0, 6);
                seriesGlucose.ItemToolTipFormat = "#Y{0.0} " + GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit.Replace("_", "/");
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
