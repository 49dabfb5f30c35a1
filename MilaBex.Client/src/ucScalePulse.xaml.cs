/*
 * Shows the selected patient's daily scale data in two stacked charts sharing one list:
 * RadChartWeight for weight and RadChartPct for the body value picked by the radio buttons.
 * UpdateChartDataSource binds the weight chart and then calls rbScaleType_Checked, which remaps
 * the lower chart's field, scales its axis and rebinds it. Both charts' tooltips go through
 * ShowToolTip, which fetches the day's single readings and tells the tooltip which chart and value
 * it serves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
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
    public partial class ucScalePulse : ChartPage<ScaleChartData>
    {
        #region Constructor

        public ucScalePulse()
        {
            InitializeComponent();
            Loaded += ucScalePulse_Loaded;
            // Body fat is the starting choice; rbScaleType_Checked treats any state other than
            // water or muscle as body fat.
            rbBF.IsChecked = true;
        }

        /// <summary>
        /// Print layout for the PDF report: the range sd to ed is loaded at once.
        /// </summary>
        public ucScalePulse(DateTime sd, DateTime ed) : this()
        {
            SetPrintLayout(sd, ed);
            // Loaded loads no data, so the print instance is filled here.
            FillData(sd, ed);
        }

        /// <summary>
        /// Also called by the PDF report with null arguments; only the on-screen instance registers
        /// itself.
        /// </summary>
        public void ucScalePulse_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender != null && !isPrintLayout)
                App.scalePulse = sender as ucScalePulse;
            // Runs for every instance, print included, so each shows the pound or kilogram title
            // for the current metric format.
            txtWeightAxisTitle.Text = Application.Current.Resources[IsWeightInPound() ? "ScalePulse_TB_WeightAxisYTitlePound" : "ScalePulse_TB_WeightAxisYTitleKG"].ToString();
        }

        #endregion Constructor

        #region Events

        /// <summary>
        /// Both charts fill the width; no day width is kept.
        /// </summary>
        public void Layoutroot_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetChartWidth(RadChartWeight, Layoutroot, 0);
            SetChartWidth(RadChartPct, Layoutroot, 0);
        }

        /// <summary>
        /// Maps the lower chart to the chosen value and binds it again.
        /// </summary>
        private void rbScaleType_Checked(object sender, RoutedEventArgs e)
        {
            // Body fat is the default; water or muscle replace the value selector and the field
            // name together so they never disagree.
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
                // Days without the chosen value are left out; if none has it the axis keeps its
                // old range but the chart still rebinds.
                List<decimal> values = chartData.Where(c => value(c).HasValue).Select(c => value(c).Value).ToList();
                if (values.Count > 0)
                    App.SetYAxes(RadChartPct, (int)values.Min(), (int)Math.Ceiling(values.Max()), DeviceClassName.DiagnosticScaleMonitor);
                RadChartPct.DataContext = null;
                // Clearing first makes the chart rebind even though the same list instance is
                // assigned again, so the new field name takes effect.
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
            addMeasurementDataWindow.OnUpdate += new RoutedEventHandler(Measurement_OnUpdate);
            addMeasurementDataWindow.ShowDialog();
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

        public override List<ScaleChartData> PrepareDataForChart()
        {
            return new ScaleMeasurementService().SelectScaleMeasurementsByPatientIdAndFiltersForChart(GeneralDeclaration.currentSelectedPatientId, fromDate, toDate);
        }

        public override void UpdateChartDataSource(List<ScaleChartData> list)
        {
            if (SetChartData(list))
            {
                // Weight gets the same whole-number range, e.g. 79.2 and 81.6 give 79 to 82.
                App.SetYAxes(RadChartWeight, (int)list.Min(c => c.Weight.Value), (int)Math.Ceiling(list.Max(c => c.Weight.Value)), DeviceClassName.DiagnosticScaleMonitor);
                RadChartWeight.DataContext = list;
                // The lower chart is bound through the radio handler so it uses the current choice
                // and its own range.
                rbScaleType_Checked(null, null);
            }
            else
                RadChartWeight.DataContext = RadChartPct.DataContext = null;
            ShowChartOrMessage(lblMsg, grdChartGridMain);
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// The day's single readings are read when the tooltip opens.
        /// </summary>
        private void ShowToolTip(ItemToolTip2D tooltip, ItemToolTipEventArgs e, bool isWeight)
        {
            try
            {
                ScaleChartData data = e.DataPoint.DataItem as ScaleChartData;
                ScaleMeasurementService service = new ScaleMeasurementService();
                // The same date, with its time dropped, is both start and end, so one whole day's
                // readings are read.
                data.AllData = service.GetScaleMeasurementsByPatientIdWithDateRange(GeneralDeclaration.currentSelectedPatientId, data.MeasurementDate.Date, data.MeasurementDate.Date);
                // isWeight tells the tooltip which chart opened it, and ScaleType follows the
                // radio buttons in the same order as rbScaleType_Checked, so it matches the value
                // shown.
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
            // Imperial means pounds; any other format shows the kilogram title.
            return HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial");
        }

        #endregion Private Methods
    }
}
