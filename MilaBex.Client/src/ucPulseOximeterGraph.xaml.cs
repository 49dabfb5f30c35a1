/*
 * Draws one patient's daily average SpO2 and pulse on one chart, read through PulseOximeterService
 * for the page's date range. The print constructor loads its range itself, while the screen
 * instance registers in App.pulseOximeterGraph and loads on Loaded. The add icon opens an edit
 * dialog for a manual reading and hands its update event to Measurement_OnUpdate.
 * UpdateChartDataSource scales one shared Y axis over both values, binds RadChart1 and chooses
 * chart or message.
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
    /// Interaction logic for ucPulseOximeterGraph.xaml: average SpO2 and pulse per day.
    /// </summary>
    public partial class ucPulseOximeterGraph : ChartPage<PulseOximeter>
    {
        #region Constructor

        public ucPulseOximeterGraph()
        {
            InitializeComponent();
            Loaded += ucPOPulse_Loaded;
        }

        /// <summary>
        /// Print layout for the PDF report: the range sd to ed is loaded at once.
        /// </summary>
        public ucPulseOximeterGraph(DateTime sd, DateTime ed) : this()
        {
            SetPrintLayout(sd, ed);
            // The range is loaded here, since ucPOPulse_Loaded loads only when isPrintLayout is
            // false.
            FillData(sd, ed);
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

        #region Events

        public void Layoutroot_LayoutUpdated(object sender, EventArgs e)
        {
            SetChartWidth(RadChart1, Layoutroot, 30);
        }

        private void imgAdd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            chPulseOximeterEditData chPulseOximeterEditData = new chPulseOximeterEditData();
            // A fresh PulseOximeter is marked as manual and in add mode and tied to the selected
            // patient; the dialog's mode is passed as the plain string "Add".
            chPulseOximeterEditData.measure = new PulseOximeter();
            chPulseOximeterEditData.measure.IsAddedManually = true;
            chPulseOximeterEditData.measure.IsAddMode = true;
            chPulseOximeterEditData.operationMode = "Add";
            chPulseOximeterEditData.measure.PatientId = GeneralDeclaration.currentSelectedPatientId;
            // Measurement_OnUpdate is attached before ShowDialog, so the dialog's update event is
            // handled while it is open.
            chPulseOximeterEditData.OnUpdate += Measurement_OnUpdate;
            chPulseOximeterEditData.ShowDialog();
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
                // Readings for the hovered day are fetched by StartDate and StartTime each time a
                // tooltip opens; errors go to HandleError.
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

        public override List<PulseOximeter> PrepareDataForChart()
        {
            return new PulseOximeterService().SelectPOMeasurementsByPatientIdAndFiltersForChart(GeneralDeclaration.currentSelectedPatientId, fromDate, toDate);
        }

        public override void UpdateChartDataSource(List<PulseOximeter> list)
        {
            if (SetChartData(list))
            {
                // SpO2 and pulse share one axis, so it spans the lower of the two values at its
                // lowest to the higher at its highest, e.g. days (97, 72) and (95, 88) give 72 to
                // 97.
                App.SetYAxes(RadChart1, list.Min(c => Math.Min(c.SPO2AvgVal, c.PulseAvgVal)), list.Max(c => Math.Max(c.SPO2AvgVal, c.PulseAvgVal)), DeviceClassName.PulseOximeter);
                RadChart1.DataContext = list;
                SetDayLabelFormat(RadChart1);
                Layoutroot_LayoutUpdated(null, null);
            }
            else
                RadChart1.DataContext = null;
            ShowChartOrMessage(lblMsg, grdChartGridMain, stkChartInfo);
        }

        #endregion Public Methods
    }
}
