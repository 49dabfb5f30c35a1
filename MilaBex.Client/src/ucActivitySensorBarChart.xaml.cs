/*
 * Draws a per-day stacked bar chart of activity sensor data for the selected patient, switching
 * the plotted fields among steps, duration, distance and calories. The ChartPage base supplies the
 * date range, the loading and chartData. PrepareDataForChart fetches the list, and
 * UpdateChartDataSource binds it and then calls rbChart_Checked, so the current radio choice sets
 * the field mappings, legend and Y range. The on-screen instance registers itself in
 * App.asBarChart on load, while the print constructor loads its range directly instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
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
    public partial class ucActivitySensorBarChart : ChartPage<ASChartData>
    {
        #region Constructor

        public ucActivitySensorBarChart()
        {
            InitializeComponent();
            Loaded += ucActivitySensorBarChart_Loaded;
            // The distance label is chosen once here from the unit setting, so a later unit change
            // needs a new instance.
            rbDistanceChart.Content = Application.Current.Resources[HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial") ? "ASChart_ChartTitleDistanceMiles" : "ASChart_ChartTitleDistance"].ToString();
            rbStepChart.IsChecked = true;
        }

        /// <summary>
        /// Print layout for the PDF report: the range sd to ed is loaded at once.
        /// </summary>
        public ucActivitySensorBarChart(DateTime sd, DateTime ed) : this()
        {
            SetPrintLayout(sd, ed);
            FillData(sd, ed);
        }

        void ucActivitySensorBarChart_Loaded(object sender, RoutedEventArgs e)
        {
            // A print copy neither registers nor loads on Loaded, since its constructor has
            // already loaded the data.
            if (sender != null && !isPrintLayout)
            {
                App.asBarChart = sender as ucActivitySensorBarChart;
                DoPageLoad();
            }
        }

        #endregion Constructor

        #region Events

        public void Layoutroot_LayoutUpdated(object sender, EventArgs e)
        {
            SetChartWidth(RadChart1, Layoutroot, 60);
        }

        /// <summary>
        /// Maps the two stacked parts and the total label to the chosen values and binds again. The
        /// total series is a fixed small bar on top that only carries the day's total as its label.
        /// </summary>
        private void rbChart_Checked(object sender, RoutedEventArgs e)
        {
            // The defaults are the steps chart. Each branch below overrides only the names that
            // differ, so calories keeps the step names for the intensive and total series, which
            // it hides.
            string normal = "StepWalked", intensive = "StepRun", total = "TotalStepsBarHeight", label = "TotalSteps";
            string normalText = "ASAddEdit_TB_NormalSteps", intensiveText = "ASAddEdit_TB_IntensiveSteps";
            // Each selection pairs its field names with a sum that is used only for the Y range,
            // counting a missing value as 0. Example: 3000 walked and no run gives 3000.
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
            // Indexes 0, 1 and 2 are the normal, intensive and total series; only the second item
            // mapping of each is renamed.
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
                // Example: day sums of 4200.4 and 7300.6 give a max of 7300.6 and an axis top of
                // 7301, and the exact max is passed as well.
                decimal max = chartData.Max(sum);
                App.SetYAxes(RadChart1, 0, (int)Math.Ceiling(max), DeviceClassName.ActivitySensor, max);
                // Clearing the DataContext first makes the chart rebind even when the same list is
                // assigned again, so the new field names take effect.
                RadChart1.DataContext = null;
                RadChart1.DataContext = chartData;
            }
        }

        private void imgAdd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var ASMeasurementsAddEdit = new chAddEditASMeasurement();
            ASMeasurementsAddEdit.operationMode = chAddEditASMeasurement.OperationMode.Add;
            // After an insert the event goes to Measurement_OnUpdate; ShowDialog blocks until the
            // dialog closes.
            ASMeasurementsAddEdit.OnInsert += Measurement_OnUpdate;
            ASMeasurementsAddEdit.ShowDialog();
        }

        #endregion Events

        #region Public Methods

        public override List<ASChartData> PrepareDataForChart()
        {
            return new ASMeasurementService().GetActivitySensorChartData(GeneralDeclaration.currentSelectedPatientId, fromDate, toDate);
        }

        public override void UpdateChartDataSource(List<ASChartData> list)
        {
            // When SetChartData succeeds, the radio handler is run by hand to apply the current
            // selection. It sets the axis and binds only when chartData holds items.
            if (SetChartData(list))
            {
                SetDayLabelFormat(RadChart1);
                RadChart1.DefaultView.ChartArea.ItemWidthPercent = 50;
                rbChart_Checked(null, null);
                Layoutroot_LayoutUpdated(null, null);
            }
            else
                RadChart1.DataContext = null;
            ShowChartOrMessage(lblMsg, grdChartGridMain, stkChart1Info);
        }

        #endregion Public Methods
    }
}
