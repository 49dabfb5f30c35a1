using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls.Charting;
using MilaBex.Core;
using MilaBex.Core.Entity;
using MilaBex.Service;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucDistributedAnalysis.xaml: the daily blood pressure averages counted
    /// per WHO grade in a pie chart.
    /// </summary>
    public partial class ucDistributedAnalysis : ChartPage<ChartData>
    {
        #region Constructor

        public ucDistributedAnalysis()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(ucDistributedAnalysis_Loaded);
        }

        /// <summary>
        /// Print layout for the PDF report: the range sd to ed is loaded at once.
        /// </summary>
        public ucDistributedAnalysis(DateTime sd, DateTime ed) : this()
        {
            SetPrintLayout(sd, ed);
            UpdateChartDataSource(PrepareDataForChart());
        }

        #endregion

        #region Event

        public void ucDistributedAnalysis_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender != null && !isPrintLayout)
                App.distributedAnalysis = sender as ucDistributedAnalysis;
            // Hides the chart until data has been bound, so an empty chart area is not shown.
            if (rdcPieChart.ItemsSource == null)
                rdcPieChart.Visibility = Visibility.Hidden;
        }

        private void btnWHO_Click(object sender, RoutedEventArgs e)
        {
            chInformation chInformationmsg = new chInformation();
            chInformationmsg.ShowDialog();
        }

        /// <summary>
        /// The tooltip shows the grade and the count of daily averages in the hovered slice.
        /// </summary>
        private void ChartArea_ItemToolTipOpening(ItemToolTip2D tooltip, ItemToolTipEventArgs e)
        {
            try
            {
                ChartData data = e.DataPoint.DataItem as ChartData;
                tooltip.Content = App.GetWHOToolTip(data.Grade) + ": " + data.SeriesCount.ToString() + " " +
                    Application.Current.Resources[data.SeriesCount == 1 ? "DistributedAnalysis_TB_Measurment" : "DistributedAnalysis_TB_Measurments"].ToString();
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        private void imgAdd_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            chBPEditData editBPData = new chBPEditData();
            editBPData.measure = new Measurements();
            editBPData.measure.IsAddedManually = true;
            editBPData.measure.IsAddMode = true;
            editBPData.measure.PatientId = GeneralDeclaration.currentSelectedPatientId;
            editBPData.OnUpdate += new RoutedEventHandler(Measurement_OnUpdate);
            editBPData.ShowDialog();
        }

        #endregion

        #region Public Methods

        public override void DoPageLoad()
        {
            searchFilter.DoPageLoad();
            FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

        /// <summary>
        /// The worker reads the global range, also for the print layout.
        /// </summary>
        public override void FillData(DateTime fromDate, DateTime toDate)
        {
            RunChartWorker();
        }

        /// <summary>
        /// The morning and evening lists (or the one list of all readings) are counted together into
        /// the six WHO grades. chartDataCount counts the daily averages; the PDF report leaves the
        /// chart out when it is 0.
        /// </summary>
        public override List<ChartData> PrepareDataForChart()
        {
            MeasurementsService service = new MeasurementsService();
            List<List<ChartData>> days = service.SelectMeasurementsByPatientIdForDistributedAnalysis(GeneralDeclaration.currentSelectedPatientId, fromDate, toDate);
            chartDataCount = days == null ? 0 : days.Sum(d => d.Count);
            if (chartDataCount == 0)
                return null;
            return service.PrepareDataForPieChart(days.SelectMany(d => d).ToList());
        }

        public override void UpdateChartDataSource(List<ChartData> itemSource)
        {
            if (itemSource == null || itemSource.Count == 0 || GeneralDeclaration.currentSelectedPatientId == 0)
            {
                lblMsg.Visibility = Visibility.Visible;
                chartBorder.Visibility = Visibility.Hidden;
                btnWHO.Visibility = Visibility.Hidden;
            }
            else
            {
                rdcPieChart.ItemsSource = itemSource;
                rdcPieChart.Visibility = Visibility.Visible;
                lblMsg.Visibility = Visibility.Collapsed;
                chartBorder.Visibility = Visibility.Visible;
                btnWHO.Visibility = Visibility.Visible;
            }
            if (!isPrintLayout)
                App.ShowHideBusyIndicator(false);
        }

        #endregion
    }
}
