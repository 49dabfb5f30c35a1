/*
 * Draws one patient's daily pulse range as a chart, read through PulseService for the page's date
 * range. The screen instance registers itself in App.pulseGraph and loads on Loaded, while the
 * print instance skips both and is filled from outside. Each list goes through
 * UpdateChartDataSource, which scales the Y axis, binds RadChart1, sets day labels and width, and
 * lets ShowChartOrMessage choose chart or message.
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
    /// Interaction logic for ucPulseGraph.xaml: minimum, average and maximum pulse per day.
    /// </summary>
    public partial class ucPulseGraph : ChartPage<PulseMeasurements>
    {
        #region Constructor

        public ucPulseGraph()
        {
            InitializeComponent();
            Loaded += ucPulseGraph_Loaded;
        }

        /// <summary>
        /// Print layout for the PDF report, which fills it through dataList and
        /// PrepareDataForChart for the range sd to ed.
        /// </summary>
        public ucPulseGraph(DateTime sd, DateTime ed) : this()
        {
            SetPrintLayout(sd, ed);
        }

        void ucPulseGraph_Loaded(object sender, RoutedEventArgs e)
        {
            // The print instance is neither registered nor loaded here, so a report copy never
            // takes over App.pulseGraph.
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
            set { UpdateChartDataSource(value); }
        }

        #region Events

        public void Layoutroot_LayoutUpdated(object sender, EventArgs e)
        {
            SetChartWidth(RadChart1, Layoutroot, 30);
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
                // The service is queried each time a tooltip opens, for that day and start time;
                // any exception goes to HandleError rather than out of the chart event.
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

        public override List<PulseMeasurements> PrepareDataForChart()
        {
            return new PulseService().SelectPUMeasurementsByPatientIdAndFiltersForChart(GeneralDeclaration.currentSelectedPatientId, fromDate, toDate);
        }

        public override void UpdateChartDataSource(List<PulseMeasurements> list)
        {
            if (SetChartData(list))
            {
                // The axis runs from the lowest daily minimum to the highest daily maximum, e.g.
                // minima 58 and 64 with maxima 110 and 96 give 58 to 110, so every band fits.
                App.SetYAxes(RadChart1, list.Min(c => c.PulseMin), list.Max(c => c.PulseMax), DeviceClassName.Pulse);
                RadChart1.DataContext = list;
                SetDayLabelFormat(RadChart1);
                // Null arguments are enough because the handler ignores them; it refits the width
                // once the new data is bound.
                Layoutroot_LayoutUpdated(null, null);
            }
            else
                RadChart1.DataContext = null;
            // Runs on both paths, so a list SetChartData rejects leaves the cleared chart behind
            // the message.
            ShowChartOrMessage(lblMsg, grdChartGridMain, stkChartInfo);
        }

        #endregion Public Methods
    }
}
