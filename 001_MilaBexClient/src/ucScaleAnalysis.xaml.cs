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
    /// Interaction logic for ucScaleAnalysis.xaml: how many days the daily average weight, rounded
    /// to whole units, fell on each value, coloured by weight class.
    /// </summary>
    public partial class ucScaleAnalysis : UserControl
    {
        BackgroundWorker fillChartWorker;
        private bool isPrintLayout;

        #region Constructor

        public ucScaleAnalysis()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(ucScaleAnalysis_Loaded);
            fillChartWorker = new BackgroundWorker();
            fillChartWorker.DoWork += new DoWorkEventHandler(fillChartWorker_DoWork);
            fillChartWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(fillChartWorker_RunWorkerCompleted);
            txtAxisXTitle.Text = Application.Current.Resources[HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial") ? "ScalePulse_TB_WeightAxisYTitlePound" : "ScalePulse_TB_WeightAxisYTitleKG"].ToString();
        }

        /// <summary>
        /// The print layout is filled by its caller through PrepareDataForChart and
        /// UpdateChartDataSource.
        /// </summary>
        public ucScaleAnalysis(bool isPrint) : this()
        {
            isPrintLayout = isPrint;
        }

        void ucScaleAnalysis_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender != null && !isPrintLayout)
                App.scaleAnalysis = sender as ucScaleAnalysis;
        }

        #endregion

        #region BackgroundWorker Events

        void fillChartWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                Thread.CurrentThread.CurrentCulture = GeneralDeclaration.startupCultureInfo;
                e.Result = PrepareDataForChart();
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        void fillChartWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action<List<ScaleChartData>>(UpdateChartDataSource), e.Result);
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
            addMeasurementDataWindow.OnUpdate += new RoutedEventHandler(editData_OnUpdate);
            addMeasurementDataWindow.ShowDialog();
        }

        private void editData_OnUpdate(object sender, RoutedEventArgs e)
        {
            FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

        #endregion

        #region Public Methods

        public void DoPageLoad()
        {
            searchFilter.DoPageLoad();
            FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

        /// <summary>
        /// PrepareDataForChart reads the global range itself; a request is dropped while the worker
        /// or the busy indicator is running.
        /// </summary>
        public void FillData(DateTime fromDate, DateTime toDate)
        {
            if (!isPrintLayout && !fillChartWorker.IsBusy && !App.busyIndicator.IsBusy)
            {
                App.ShowHideBusyIndicator(true);
                fillChartWorker.RunWorkerAsync();
            }
        }

        public List<ScaleChartData> PrepareDataForChart()
        {
            ScaleMeasurementService service = new ScaleMeasurementService();
            return service.SelectScaleMeasurementsByPatientIdForDistributedAnalysis(GeneralDeclaration.currentSelectedPatientId, GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

        public void UpdateChartDataSource(List<ScaleChartData> itemSource)
        {
            bool hasData = itemSource != null && itemSource.Count > 0 && GeneralDeclaration.currentSelectedPatientId != 0;
            if (hasData)
            {
                App.SetYAxes(RadChart1, 0, itemSource.Max(c => c.SeriesCount), DeviceClassName.DiagnosticScaleMonitor);
                RadChart1.DataContext = itemSource;
            }
            else
                RadChart1.DataContext = null;
            grdChartGridMain.Visibility = Group2.Visibility = hasData ? Visibility.Visible : Visibility.Collapsed;
            lblMsg.Visibility = hasData ? Visibility.Collapsed : Visibility.Visible;
            if (!isPrintLayout)
                App.ShowHideBusyIndicator(false);
        }

        #endregion
    }
}
