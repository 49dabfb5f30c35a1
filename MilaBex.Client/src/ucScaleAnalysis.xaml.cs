/*
 * Charts a distribution of the selected patient's weights, with the Y axis counting days. Loaded
 * only registers the screen instance in App.scaleAnalysis; DoPageLoad, overridden here, prepares
 * searchFilter and then runs FillData over the global range. PrepareDataForChart reads
 * GeneralDeclaration.FromDate and ToDate itself, so the arguments given to FillData are not used.
 * The print layout, flagged by the bool constructor, starts no worker.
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
    /// Interaction logic for ucScaleAnalysis.xaml: how many days the daily average weight, rounded
    /// to whole units, fell on each value, coloured by weight class.
    /// </summary>
    public partial class ucScaleAnalysis : ChartPage<ScaleChartData>
    {
        #region Constructor

        public ucScaleAnalysis()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(ucScaleAnalysis_Loaded);
            // Weight values run along the X axis, so its title follows the metric format: Imperial
            // picks the pound title, anything else the kilogram one.
            txtAxisXTitle.Text = Application.Current.Resources[HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial") ? "ScalePulse_TB_WeightAxisYTitlePound" : "ScalePulse_TB_WeightAxisYTitleKG"].ToString();
        }

        /// <summary>
        /// The print layout is filled by its caller through PrepareDataForChart and
        /// UpdateChartDataSource.
        /// </summary>
        public ucScaleAnalysis(bool isPrint) : this()
        {
            // Set directly rather than through SetPrintLayout, as this layout takes no date range.
            isPrintLayout = isPrint;
        }

        void ucScaleAnalysis_Loaded(object sender, RoutedEventArgs e)
        {
            // Only the screen instance is registered; loading is left to DoPageLoad.
            if (sender != null && !isPrintLayout)
                App.scaleAnalysis = sender as ucScaleAnalysis;
        }

        #endregion

        #region Events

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

        #endregion

        #region Public Methods

        public override void DoPageLoad()
        {
            // The filter is prepared first, then the chart loads the range stored in
            // GeneralDeclaration.
            searchFilter.DoPageLoad();
            FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

        /// <summary>
        /// PrepareDataForChart reads the global range itself; the print layout loads nothing here.
        /// </summary>
        public override void FillData(DateTime fromDate, DateTime toDate)
        {
            if (!isPrintLayout)
                RunChartWorker();
        }

        public override List<ScaleChartData> PrepareDataForChart()
        {
            HelperClasses.BMIRules.GetBMIValues();
            ScaleMeasurementService service = new ScaleMeasurementService();
            return service.SelectScaleMeasurementsByPatientIdForDistributedAnalysis(GeneralDeclaration.currentSelectedPatientId, GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

        public override void UpdateChartDataSource(List<ScaleChartData> itemSource)
        {
            if (SetChartData(itemSource))
            {
                // Counts start at zero and reach the largest SeriesCount, e.g. counts 3, 7 and 2
                // give an axis of 0 to 7.
                App.SetYAxes(RadChart1, 0, itemSource.Max(c => c.SeriesCount), DeviceClassName.DiagnosticScaleMonitor);
                RadChart1.DataContext = itemSource;
            }
            else
                RadChart1.DataContext = null;
            ShowChartOrMessage(lblMsg, grdChartGridMain, Group2);
        }

        #endregion
    }
}
