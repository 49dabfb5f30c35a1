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
    /// Interaction logic for ucBPPulse.xaml: systolic, diastolic, pulse and MAD averaged per day.
    /// </summary>
    public partial class ucBPPulse : ChartPage<ChartData>
    {
        #region Constructor

        public ucBPPulse()
        {
            InitializeComponent();
            Loaded += ucBPPulse_Loaded;
        }

        /// <summary>
        /// Print layout for the PDF report: the range sd to ed is loaded at once.
        /// </summary>
        public ucBPPulse(DateTime sd, DateTime ed) : this()
        {
            SetPrintLayout(sd, ed);
            FillData(sd, ed);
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

        #region Events

        public void Layoutroot_LayoutUpdated(object sender, EventArgs e)
        {
            SetChartWidth(RadChart1, Layoutroot, 30);
        }

        private void imgAdd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            chBPEditData editBPData = new chBPEditData();
            editBPData.measure = new Measurements();
            editBPData.measure.IsAddedManually = true;
            editBPData.measure.IsAddMode = true;
            editBPData.measure.PatientId = GeneralDeclaration.currentSelectedPatientId;
            editBPData.OnUpdate += new RoutedEventHandler(Measurement_OnUpdate);
            editBPData.ShowDialog();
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

        public override List<ChartData> PrepareDataForChart()
        {
            return new MeasurementsService().SelectMeasurementsByPatientIdAndFiltersForChart(GeneralDeclaration.currentSelectedPatientId, fromDate, toDate);
        }

        public override void UpdateChartDataSource(List<ChartData> list)
        {
            if (SetChartData(list))
            {
                // The Y range runs from the lowest diastolic or pulse to the highest systolic.
                App.SetYAxes(RadChart1, list.Min(c => Math.Min(c.Diastolic, c.Pulse)), list.Max(c => Math.Max(c.Systolic, c.MAD)), DeviceClassName.BloodPressureMonitor);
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
