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
    /// Interaction logic for ucScalePulse.xaml: the daily average weight, and below it body fat,
    /// body water or muscle as chosen by the radio buttons.
    /// </summary>
    public partial class ucScalePulse : UserControl
    {
        #region Private Members

        private bool isPrintLayout;
        private DateTime fromDate;
        private DateTime toDate;
        public int chartDataCount = 0;
        BackgroundWorker fillChartDataWorker;
        List<ScaleChartData> chartData;

        #endregion Private Members

        #region Constructor

        public ucScalePulse()
        {
            InitializeComponent();
            Loaded += ucScalePulse_Loaded;

            fillChartDataWorker = new BackgroundWorker();
            fillChartDataWorker.DoWork += new DoWorkEventHandler(fillChartDataWorker_DoWork);
            fillChartDataWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(fillChartDataWorker_RunWorkerCompleted);
            fromDate = GeneralDeclaration.FromDate;
            toDate = GeneralDeclaration.ToDate;
            rbBF.IsChecked = true;
        }

        /// <summary>
        /// Print layout for the PDF report: the range sd to ed is loaded at once.
        /// </summary>
        public ucScalePulse(DateTime sd, DateTime ed) : this()
        {
            isPrintLayout = true;
            fromDate = sd;
            toDate = ed;
            UpdateChartDataSource(PrepareDataForChart());
        }

        /// <summary>
        /// Also called by the PDF report with null arguments; only the on-screen instance registers
        /// itself.
        /// </summary>
        public void ucScalePulse_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender != null && !isPrintLayout)
                App.scalePulse = sender as ucScalePulse;
            txtWeightAxisTitle.Text = Application.Current.Resources[IsWeightInPound() ? "ScalePulse_TB_WeightAxisYTitlePound" : "ScalePulse_TB_WeightAxisYTitleKG"].ToString();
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
            Dispatcher.BeginInvoke(new Action<List<ScaleChartData>>(UpdateChartDataSource), e.Result);
        }

        #endregion Fill Chart Data asyncronously

        #region Events

        public void Layoutroot_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double available = isPrintLayout ? Width : Layoutroot.ActualWidth;
            if (double.IsNaN(available) || available <= 10)
                return;
            RadChartWeight.Width = RadChartPct.Width = available - 10;
        }

        /// <summary>
        /// Maps the lower chart to the chosen value and binds it again.
        /// </summary>
        private void rbScaleType_Checked(object sender, RoutedEventArgs e)
        {
            Func<ScaleChartData, decimal?> value = c => c.BodyFatPct;
            string field = "BodyFatPct";
            if (rbWaterPct.IsChecked == true)
            {
                value = c => c.WaterPct;
                field = "WaterPct";
            }
            else if (rbMuscle.IsChecked == true)
            {
                value = c => c.MusclePct;
                field = "MusclePct";
            }
            RadChartPct.SeriesMappings[0].ItemMappings[1].FieldName = field;
            if (chartData != null && chartData.Count > 0)
            {
                List<decimal> values = chartData.Where(c => value(c).HasValue).Select(c => value(c).Value).ToList();
                if (values.Count > 0)
                    App.SetYAxes(RadChartPct, (int)values.Min(), (int)Math.Ceiling(values.Max()), DeviceClassName.DiagnosticScaleMonitor);
                RadChartPct.DataContext = null;
                RadChartPct.DataContext = chartData;
            }
        }

        private void imgAdd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var addMeasurementDataWindow = new chAddEditScaleMeasurement();
            addMeasurementDataWindow.measure = new ScaleMeasurement();
            addMeasurementDataWindow.measure.IsAddedManually = true;
            addMeasurementDataWindow.measure.IsAddMode = true;
            addMeasurementDataWindow.measure.PatientId = GeneralDeclaration.currentSelectedPatientId;
            addMeasurementDataWindow.OnUpdate += new RoutedEventHandler(editData_OnUpdate);
            addMeasurementDataWindow.ShowDialog();
        }

        private void editData_OnUpdate(object sender, RoutedEventArgs e)
        {
            FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

        private void WeightChartArea_ItemToolTipOpening(ItemToolTip2D tooltip, ItemToolTipEventArgs e)
        {
            ShowToolTip(tooltip, e, true);
        }

        private void PctChartArea_ItemToolTipOpening(ItemToolTip2D tooltip, ItemToolTipEventArgs e)
        {
            ShowToolTip(tooltip, e, false);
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

        public List<ScaleChartData> PrepareDataForChart()
        {
            ScaleMeasurementService service = new ScaleMeasurementService();
            List<ScaleChartData> list = service.SelectScaleMeasurementsByPatientIdAndFiltersForChart(GeneralDeclaration.currentSelectedPatientId, fromDate, toDate);
            chartDataCount = list == null ? 0 : list.Count;
            return list;
        }

        #endregion Public Methods

        #region Private Methods

        private void UpdateChartDataSource(List<ScaleChartData> list)
        {
            chartData = list;
            if (list == null || list.Count == 0 || GeneralDeclaration.currentSelectedPatientId == 0)
            {
                chartDataCount = 0;
                RadChartWeight.DataContext = RadChartPct.DataContext = null;
            }
            else
            {
                chartDataCount = list.Count;
                App.SetYAxes(RadChartWeight, (int)list.Min(c => c.Weight.Value), (int)Math.Ceiling(list.Max(c => c.Weight.Value)), DeviceClassName.DiagnosticScaleMonitor);
                RadChartWeight.DataContext = list;
                rbScaleType_Checked(null, null);
            }
            grdChartGridMain.Visibility = chartDataCount > 0 ? Visibility.Visible : Visibility.Collapsed;
            lblMsg.Visibility = chartDataCount > 0 ? Visibility.Collapsed : Visibility.Visible;
            if (!isPrintLayout)
                App.ShowHideBusyIndicator(false);
        }

        /// <summary>
        /// The day's single readings are read when the tooltip opens.
        /// </summary>
        private void ShowToolTip(ItemToolTip2D tooltip, ItemToolTipEventArgs e, bool isWeight)
        {
            try
            {
                ScaleChartData data = e.DataPoint.DataItem as ScaleChartData;
                ScaleMeasurementService service = new ScaleMeasurementService();
                data.AllData = service.GetScaleMeasurementsByPatientIdWithDateRange(GeneralDeclaration.currentSelectedPatientId, data.MeasurementDate.Date, data.MeasurementDate.Date);
                tooltip.Content = new ucScalePulseToolTip
                {
                    currentItem = data,
                    IsWeight = isWeight,
                    ScaleType = rbWaterPct.IsChecked == true ? ScaleToolTip.Water : rbMuscle.IsChecked == true ? ScaleToolTip.Muscle : ScaleToolTip.BodyFat
                };
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        private bool IsWeightInPound()
        {
            return HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial");
        }

        #endregion Private Methods
    }
}
