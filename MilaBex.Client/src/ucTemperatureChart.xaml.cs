/*
 * Shows a patient's temperature readings on a chart, either as the live page or as a print layout.
 * When loaded outside print layout, the page registers itself in App.temperatureChart, runs the
 * filter's page load and calls FillData for the global date range. PrepareDataForChart asks
 * TemperatureService for the current patient's readings from fromDate to toDate.
 * UpdateChartDataSource picks Celsius or Fahrenheit from the user's temperature setting, points
 * the series at that field, and sets the legend and Y axes before binding the list. It clears the
 * chart instead when SetChartData returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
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
    public partial class ucTemperatureChart : ChartPage<TemperatureMeasurement>
    {
        #region Constructor

        public ucTemperatureChart()
        {
            InitializeComponent();
            Loaded += ucTemperatureChart_Loaded;
        }

        /// <summary>
        /// Print layout for the PDF report, which fills it through dataList and
        /// PrepareDataForChart for the range sd to ed.
        /// </summary>
        public ucTemperatureChart(DateTime sd, DateTime ed) : this()
        {
            SetPrintLayout(sd, ed);
        }

        void ucTemperatureChart_Loaded(object sender, RoutedEventArgs e)
        {
            // The print layout skips this, so it neither replaces App.temperatureChart nor reloads
            // data from the global dates.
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
            set { UpdateChartDataSource(value); }
        }

        #region Events

        public void Layoutroot_LayoutUpdated(object sender, EventArgs e)
        {
            SetChartWidth(RadChart1, Layoutroot, 30);
        }

        /// <summary>
        /// The tooltip lists every reading of the hovered day.
        /// </summary>
        private void ChartArea_ItemToolTipOpening(ItemToolTip2D tooltip, ItemToolTipEventArgs e)
        {
            try
            {
                TemperatureMeasurement data = e.DataPoint.DataItem as TemperatureMeasurement;
                // Readings are matched by calendar date only, so readings at 08:00 and 21:30 on
                // the same day both appear. A DataItem that is not a TemperatureMeasurement makes
                // data null, and the resulting exception goes to HandleError.
                tooltip.Content = new ucTemperatureChartToolTip { currentItem = chartData.Where(t => t.MeasurementDate.Date == data.MeasurementDate.Date).ToList() };
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        #endregion Events

        #region Public Methods

        public override List<TemperatureMeasurement> PrepareDataForChart()
        {
            return new TemperatureService().SelectTemperatureMeasurementsByPatientIdAndFiltersForChart(GeneralDeclaration.currentSelectedPatientId, fromDate, toDate);
        }

        public override void UpdateChartDataSource(List<TemperatureMeasurement> list)
        {
            if (SetChartData(list))
            {
                // A user with no temperature settings row gets Celsius.
                bool isFahrenheit = GeneralDeclaration.TemperatureSettingsForCurrentUser != null && GeneralDeclaration.TemperatureSettingsForCurrentUser.TemperatureUnit == (int)TemperatureUnit.Fahrenheit;
                Func<TemperatureMeasurement, decimal> value = t => isFahrenheit ? t.Fahrenheit : t.Celsius;
                // The mapped field name must match the property that value reads, so the plotted
                // points and the axis range use the same unit.
                RadChart1.SeriesMappings[0].ItemMappings[1].FieldName = isFahrenheit ? "Fahrenheit" : "Celsius";
                // The legend suffix is taken from the first reading's AvgValueSemi only.
                txtTemperatureLegend.Text = Application.Current.Resources["Temperature_Value"].ToString() + " (" + list[0].AvgValueSemi + ")";
                // The minimum is truncated and the maximum rounded up. For example, readings from
                // 36.4 to 38.2 give axis bounds 36 and 39, and the raw maximum 38.2 is passed as
                // well.
                App.SetYAxes(RadChart1, (int)list.Min(value), (int)Math.Ceiling(list.Max(value)), DeviceClassName.Temperature, list.Max(value));
                RadChart1.DataContext = list;
                SetDayLabelFormat(RadChart1);
                // Called with null arguments to recompute the chart width for the new data.
                Layoutroot_LayoutUpdated(null, null);
            }
            else
                RadChart1.DataContext = null;
            // Runs in both branches, so the chart or the message is shown to match the outcome,
            // including when the chart was just cleared.
            ShowChartOrMessage(lblMsg, grdChartGridMain, stkChartInfo);
        }

        #endregion Public Methods
    }
}
