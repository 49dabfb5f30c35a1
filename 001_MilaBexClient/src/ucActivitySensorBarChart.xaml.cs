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
    /// Interaction logic for ucActivitySensorBarChart.xaml: steps, distance, activity time or
    /// calories per day, normal and intensive parts stacked, as chosen by the radio buttons.
    /// </summary>
    public partial class ucActivitySensorBarChart : UserControl
    {
        #region Private Members

        private bool isPrintLayout;
        private DateTime fromDate;
        private DateTime toDate;
        public int chartDataCount = 0;
        BackgroundWorker fillChartDataWorker;
        List<ASChartData> chartData;

        #endregion Private Members

        #region Constructor

        public ucActivitySensorBarChart()
        {
            InitializeComponent();
            Loaded += ucActivitySensorBarChart_Loaded;

            fillChartDataWorker = new BackgroundWorker();
            fillChartDataWorker.DoWork += new DoWorkEventHandler(fillChartDataWorker_DoWork);
            fillChartDataWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(fillChartDataWorker_RunWorkerCompleted);
            fromDate = GeneralDeclaration.FromDate;
            toDate = GeneralDeclaration.ToDate;
            rbDistanceChart.Content = Application.Current.Resources[HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial") ? "ASChart_ChartTitleDistanceMiles" : "ASChart_ChartTitleDistance"].ToString();
            rbStepChart.IsChecked = true;
        }

        /// <summary>
        /// Print layout for the PDF report: the range sd to ed is loaded at once.
        /// </summary>
        public ucActivitySensorBarChart(DateTime sd, DateTime ed) : this()
        {
            isPrintLayout = true;
            fromDate = sd;
            toDate = ed;
            UpdateChartDataSource(PrepareDataForChart());
        }

        void ucActivitySensorBarChart_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender != null && !isPrintLayout)
            {
                App.asBarChart = sender as ucActivitySensorBarChart;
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
            Dispatcher.BeginInvoke(new Action<List<ASChartData>>(UpdateChartDataSource), e.Result);
        }

        #endregion Fill Chart Data asyncronously

        #region Events

        public void Layoutroot_LayoutUpdated(object sender, EventArgs e)
        {
            double available = isPrintLayout ? Width : Layoutroot.ActualWidth;
            if (double.IsNaN(available) || available <= 10)
                return;
            // On screen each day gets at least 60 pixels and a longer range scrolls.
            double widthForDays = isPrintLayout ? 0 : (HelperMethods.GetDateDiff(fromDate, toDate) + 1) * 60;
            RadChart1.Width = Math.Max(widthForDays, available - 10);
        }

        /// <summary>
        /// Maps the two stacked parts and the total label to the chosen values and binds again. The
        /// total series is a fixed small bar on top that only carries the day's total as its label.
        /// </summary>
        private void rbChart_Checked(object sender, RoutedEventArgs e)
        {
            string normal = "StepWalked", intensive = "StepRun", total = "TotalStepsBarHeight", label = "TotalSteps";
            string normalText = "ASAddEdit_TB_NormalSteps", intensiveText = "ASAddEdit_TB_IntensiveSteps";
            Func<ASChartData, decimal> sum = c => (c.StepWalked ?? 0) + (c.StepRun ?? 0);
            if (rbDuretionChart.IsChecked == true || rbDistanceChart.IsChecked == true)
            {
                normalText = "ASActivity_PDF_Detail_NormalDuration";
                intensiveText = "ASActivity_PDF_Detail_IntensiveDuration";
                if (rbDuretionChart.IsChecked == true)
                {
                    normal = "NormalDuration"; intensive = "IntensiveDuration"; total = "TotalDurationBarHeight"; label = "TotalDuration";
                    sum = c => (c.NormalDuration ?? 0) + (c.IntensiveDuration ?? 0);
                }
                else
                {
                    normal = "NormalDistanceDisplay"; intensive = "IntensiveDistanceDisplay"; total = "TotalDistanceBarHeight"; label = "TotalDistanceDisplay";
                    sum = c => (c.NormalDistanceDisplay ?? 0) + (c.IntensiveDistanceDisplay ?? 0);
                }
            }
            else if (rbCaloriesChart.IsChecked == true)
            {
                normal = "DailyCalConsumption"; normalText = "ASActivity_PDF_CalorieConsumption";
                sum = c => c.DailyCalConsumption ?? 0;
            }
            bool isCalories = rbCaloriesChart.IsChecked == true;
            RadChart1.SeriesMappings[0].ItemMappings[1].FieldName = normal;
            RadChart1.SeriesMappings[1].ItemMappings[1].FieldName = intensive;
            RadChart1.SeriesMappings[2].ItemMappings[1].FieldName = total;
            seriesIntensive.Visibility = seriesTotal.Visibility = isCalories ? Telerik.Windows.Controls.Charting.SeriesVisibility.Collapsed : Telerik.Windows.Controls.Charting.SeriesVisibility.Visible;
            seriesTotal.ItemLabelFormat = "#DATAITEM." + label;
            txtLegendNormal.Text = Application.Current.Resources[normalText].ToString();
            txtLegendIntensive.Text = Application.Current.Resources[intensiveText].ToString();
            txtLegendIntensive.Visibility = isCalories ? Visibility.Collapsed : Visibility.Visible;
            if (chartData != null && chartData.Count > 0)
            {
                decimal max = chartData.Max(sum);
                App.SetYAxes(RadChart1, 0, (int)Math.Ceiling(max), DeviceClassName.ActivitySensor, max);
                RadChart1.DataContext = null;
                RadChart1.DataContext = chartData;
            }
        }

        private void imgAdd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var ASMeasurementsAddEdit = new chAddEditASMeasurement();
            ASMeasurementsAddEdit.operationMode = chAddEditASMeasurement.OperationMode.Add;
            ASMeasurementsAddEdit.OnInsert += addeditASMeasurement_OnInsert;
            ASMeasurementsAddEdit.ShowDialog();
        }

        private void addeditASMeasurement_OnInsert(object sender, RoutedEventArgs e)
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

        public List<ASChartData> PrepareDataForChart()
        {
            ASMeasurementService service = new ASMeasurementService();
            List<ASChartData> list = service.GetActivitySensorChartData(GeneralDeclaration.currentSelectedPatientId, fromDate, toDate);
            chartDataCount = list == null ? 0 : list.Count;
            return list;
        }

        #endregion Public Methods

        #region Private Methods

        private void UpdateChartDataSource(List<ASChartData> list)
        {
            chartData = list;
            if (list == null || list.Count == 0 || GeneralDeclaration.currentSelectedPatientId == 0)
            {
                chartDataCount = 0;
                RadChart1.DataContext = null;
            }
            else
            {
                chartDataCount = list.Count;
                RadChart1.DefaultView.ChartArea.AxisX.DefaultLabelFormat = GeneralDeclaration.settings.DateFormat.Equals("yyyy-MM-dd") ? GeneralDeclaration.settings.DateFormat.Substring(4, 6) : GeneralDeclaration.settings.DateFormat.Substring(0, 6);
                RadChart1.DefaultView.ChartArea.ItemWidthPercent = 50;
                rbChart_Checked(null, null);
                Layoutroot_LayoutUpdated(null, null);
            }
            grdChartGridMain.Visibility = stkChart1Info.Visibility = chartDataCount > 0 ? Visibility.Visible : Visibility.Collapsed;
            lblMsg.Visibility = chartDataCount > 0 ? Visibility.Collapsed : Visibility.Visible;
            if (!isPrintLayout)
                App.ShowHideBusyIndicator(false);
        }

        #endregion Private Methods
    }
}
