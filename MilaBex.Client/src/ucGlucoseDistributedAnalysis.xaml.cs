/*
 * Shows a pie chart of the selected patient's glucose measurements, split by target grade, and
 * loads the data on a BackgroundWorker. DoPageLoad disables the glucose tabs, refreshes the search
 * filter and calls FillData. FillData starts the worker unless the worker or the app-wide busy
 * indicator is already busy. The worker queries GlucoseMeasurementService using the patient id and
 * date range from GeneralDeclaration, then labels each item with a localized grade text.
 * UpdateChartDataSource then runs through the dispatcher, and SetVisibility ends each load by
 * hiding the busy indicator and re-enabling the tabs.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using MilaBex.Service;
using System.Threading;
using System.ComponentModel;
using Telerik.Windows.Controls.Charting;
using Telerik.Windows.Controls;
using System.Windows.Threading;


namespace MilaBex.Client
{
    public partial class ucGlucoseDistributedAnalysis : UserControl
    {
        /// <summary>
        /// Holds the item count from the last non-empty query; an empty result leaves the previous
        /// value in place.
        /// </summary>
        public int chartDataCount = 0;
        #region Variables
        /// <summary>
        /// There is one worker per control. FillData checks IsBusy before starting it, because
        /// RunWorkerAsync on a running worker throws InvalidOperationException.
        /// </summary>
        BackgroundWorker fillChartWorker;
        #endregion

        /// <summary>
        /// True for a copy built for printing. Such a copy does not register itself in
        /// App.glucoseDistributedAnalysis.
        /// </summary>
        bool isPrintLayout;

        #region Constructor
        public ucGlucoseDistributedAnalysis()
        {
            InitializeComponent();

            //Intialize Event
            this.Loaded += new RoutedEventHandler(ucGlucoseDistributedAnalysis_Loaded);
            isPrintLayout = false;
            fillChartWorker = new BackgroundWorker();
            fillChartWorker.DoWork += new DoWorkEventHandler(fillChartWorker_DoWork);
            fillChartWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(fillChartWorker_RunWorkerCompleted);
        }

        /// <summary>
        /// Same wiring as the parameterless constructor, except that isPrint sets isPrintLayout.
        /// </summary>
        public ucGlucoseDistributedAnalysis(bool isPrint)
        {
            InitializeComponent();

            //Intialize Event
            this.Loaded += new RoutedEventHandler(ucGlucoseDistributedAnalysis_Loaded);
            isPrintLayout = isPrint;
            fillChartWorker = new BackgroundWorker();
            fillChartWorker.DoWork += new DoWorkEventHandler(fillChartWorker_DoWork);
            fillChartWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(fillChartWorker_RunWorkerCompleted);
        }
        #endregion


        #region Event

        public void ucGlucoseDistributedAnalysis_Loaded(object sender, RoutedEventArgs e)
        {
            // Only an on-screen instance is published through App.glucoseDistributedAnalysis, so
            // building a print copy does not replace that reference.
            if (sender != null && !isPrintLayout) 
                App.glucoseDistributedAnalysis = sender as ucGlucoseDistributedAnalysis;
            // The chart stays hidden until UpdateChartDataSource gives it data and makes it
            // visible.
            if (rdcPieChart.ItemsSource == null)
                rdcPieChart.Visibility = Visibility.Hidden;

            // Set Unit as per GD
            txtblkGlucoseUnit.Text = GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit.Replace("_", "/");
        }

        /// <summary>
        /// Event fires on click on Show Chart Button
        /// </summary>
        private void btnShowGraph_Click(object sender, RoutedEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }


        /// <summary>
        /// Opens the glucose info window modally; this handler does not return until that window
        /// closes.
        /// </summary>
        private void btnInfo_Click(object sender, RoutedEventArgs e)
        {
            chGlucoseInfo chGlucoseInfo = new chGlucoseInfo();
            chGlucoseInfo.ShowDialog();
        }

        /// <summary>
        /// Shows how many measurements a slice holds. Exactly one uses the singular resource text
        /// and any other count uses the plural; for example, 3 items give "3 " followed by the
        /// plural text. A data item that is not GlucoseChartData ends in the catch block.
        /// </summary>
        private void ChartArea_ItemToolTipOpening(Telerik.Windows.Controls.Charting.ItemToolTip2D tooltip, Telerik.Windows.Controls.Charting.ItemToolTipEventArgs e)
        {
            try
            {
                //Get chart Item as per mouse hover
                GlucoseChartData data = e.DataPoint.DataItem as GlucoseChartData;

                //Prepare tooltip for hover image button
                if (data.AllData != null)
                {
                    if (data.AllData.Count == 1)
                    {
                        tooltip.Content = data.AllData.Count.ToString() + " " + Application.Current.Resources["DistributedAnalysis_TB_Measurment"].ToString();
                    }
                    else
                    {
                        tooltip.Content = data.AllData.Count.ToString() + " " + Application.Current.Resources["DistributedAnalysis_TB_Measurments"].ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        #endregion


        #region BackgroundWorker Events

        void fillChartWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Queues UpdateChartDataSource on this control's dispatcher with the worker's
                // result, so all chart and visibility changes happen on the UI thread.
                this.Dispatcher.BeginInvoke(new Action<List<GlucoseChartData>>(UpdateChartDataSource), e.Result);
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        void fillChartWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                     
                // The worker thread takes GeneralDeclaration.startupCultureInfo, so
                // culture-dependent work in PrepareDataForChart follows that culture.
                Thread.CurrentThread.CurrentCulture = GeneralDeclaration.startupCultureInfo;
                // If PrepareDataForChart throws, the error is handled below and e.Result stays
                // null. UpdateChartDataSource treats a null result like an empty list.
                e.Result =  PrepareDataForChart();
               

           
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Unless another load holds the busy indicator, tabs are disabled first and enabled again
        /// in SetVisibility once the chart update finishes.
        /// </summary>
        public void DoPageLoad()
        {

            if (App.busyIndicator.IsBusy == false)
                DisableLoadControls();
            // The search filter is refreshed before the data load starts.
            searchFilter.DoPageLoad();
            FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

        /// <summary>
        /// Prepare and set data to source of chart.
        /// </summary>
        public void FillData(DateTime fromDate, DateTime toDate)
        {
            // A load that is already running is not restarted; this call is dropped, not queued.
            if (fillChartWorker.IsBusy)
                return;
            // Work starts only when no other load holds the busy indicator. SetVisibility switches
            // the indicator off again once the result has been applied.
            if (App.busyIndicator.IsBusy == false)
                {
                    App.ShowHideBusyIndicator(true);
                    fillChartWorker.RunWorkerAsync();
                }

        }

        public void UpdateChartDataSource(List<GlucoseChartData> itemSource)
        {

        

            int patientId = GeneralDeclaration.currentSelectedPatientId;
            // A null or empty result, including one from a failed worker run, leads to
            // SetVisibility(0) and the no-data message.
            if (itemSource == null || itemSource.Count == 0)
            {
                SetVisibility(0);
            }

            else
            {
                rdcPieChart.ItemsSource = itemSource;
                rdcPieChart.Visibility = Visibility.Visible;
                // Each slice label shows its GlucoseTargetsGradeValue text and, on the next line,
                // its share of the pie as a whole-number percentage.
                seriesPieChart.ItemLabelFormat = "#DATAITEM.GlucoseTargetsGradeValue\n#%{p0}";
                // With patient id 0 the chart is bound but SetVisibility is not called, so the
                // busy indicator and the tab states are left as they are.
                if (patientId != 0)
                {
                    SetVisibility(itemSource.Count);
                }
            }
        }


        /// <summary>
        /// Runs on the worker thread. It reads the patient id and date range from
        /// GeneralDeclaration and returns the service's list after filling each item's display
        /// text.
        /// </summary>
        public List<GlucoseChartData> PrepareDataForChart()
        {
            List<GlucoseChartData> chartList = new List<GlucoseChartData>();
            int patientId = GeneralDeclaration.currentSelectedPatientId;

            GlucoseMeasurementService svc = new GlucoseMeasurementService();
            // Fill List of Data values
            chartList = svc.SelectGlucoseMeasurementsByPatientIdAndFiltersForDistributedChart(patientId, GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
            //Total number of values used to show distributed chart
            if (chartList != null && chartList.Count > 0)
            {
                chartDataCount = chartList.Count;
            }

            // Maps each item's grade to a localized text from application resources, and any other
            // grade to an empty string. The loop iterates the service's list directly, so it
            // expects a non-null list.
            foreach (GlucoseChartData ch in chartList)
            {
                switch (ch.GlucoseTargetsGrade)
                {
                    case GlucoseTargetsGrade.AboveTarget:
                        ch.GlucoseTargetsGradeValue = Application.Current.Resources["GlucoseDistributedAnalysis_TB_TooHigh"].ToString();
                        break;
                    case GlucoseTargetsGrade.WithinTarget:
                        ch.GlucoseTargetsGradeValue = Application.Current.Resources["GlucoseDistributedAnalysis_TB_Within"].ToString();
                        break;
                    case GlucoseTargetsGrade.BelowTarget:
                        ch.GlucoseTargetsGradeValue = Application.Current.Resources["GlucoseDistributedAnalysis_TB_TooLow"].ToString();
                        break;
                    default:
                        ch.GlucoseTargetsGradeValue = string.Empty;
                        break;
                }
            }
            return chartList;

        }
        #endregion

        #region Private Methods

        /// <summary>
        /// A count of 0 shows lblMsg and hides the chart border and info button; any other count
        /// does the reverse. Both paths turn off the busy indicator and re-enable the tabs, which
        /// closes the load begun in DoPageLoad or FillData.
        /// </summary>
        private void SetVisibility(int count)
        {
            if (count == 0)
            {
                lblMsg.Visibility = Visibility.Visible;
                chartBorder.Visibility = Visibility.Hidden;
                btnInfo.Visibility = Visibility.Hidden;
              
            }
            else
            {
                lblMsg.Visibility = Visibility.Collapsed;
                chartBorder.Visibility = Visibility.Visible;
                btnInfo.Visibility = Visibility.Visible;
            }
            
            App.ShowHideBusyIndicator(false);
            EnableLoadControls();
        }

        /// <summary>
        /// Set Boolean value to Checkboxes
        /// </summary>
        /// <param name="chkDayTime">Checkbox</param>
        /// <returns></returns>
        private bool setCheckBoxValue(CheckBox chkDayTime)
        {
            bool localCheckBoxValue = true;
            // On the UI thread the box is read directly, with null read as false. From another
            // thread the read is only queued with BeginInvoke, which does not wait, so the method
            // returns the initial true.
            if (chkDayTime.Dispatcher.CheckAccess())
            {
                localCheckBoxValue = chkDayTime.IsChecked ?? false;
            }
            else
            {
                chkDayTime.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate()
                {
                    localCheckBoxValue = chkDayTime.IsChecked ?? false;
                }));
            }
            return localCheckBoxValue;
        }

        /// <summary>
        /// Disable Main tab controls while loading
        /// </summary>
        private void DisableLoadControls()
        {

            // Disables the same three tab items that EnableLoadControls turns back on.
            App.glucoseTabControl.tiGlucosePulse.IsEnabled = false;
            App.glucoseTabControl.tiGlucoseAnalysis.IsEnabled = false;
            App.glucoseTabControl.tiGlucoseData.IsEnabled = false;
           
        }

        /// <summary>
        /// Enable Main tab controls after loading
        /// </summary>
        private void EnableLoadControls()
        {

            App.glucoseTabControl.tiGlucosePulse.IsEnabled = true;
            App.glucoseTabControl.tiGlucoseAnalysis.IsEnabled = true;
            App.glucoseTabControl.tiGlucoseData.IsEnabled = true;
        }

        #endregion

        private void imgAdd_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Opens the add dialog modally in Add mode. When it raises OnInsert, the chart is
            // reloaded for the current date range.
            chAddEditGlucoseMeasurements addData = new chAddEditGlucoseMeasurements();
            addData.operationMode = chAddEditGlucoseMeasurements.OperationMode.Add;
            addData.OnInsert += new RoutedEventHandler(addGlucoseMeasurement_OnInsert);
            addData.ShowDialog();
        }

        private void addGlucoseMeasurement_OnInsert(object sender, RoutedEventArgs e)
        {
            FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

        /// <summary>
        /// Reloads the chart in the same way as the insert handler; FillData drops the request if a
        /// load is already running.
        /// </summary>
        private void editData_OnUpdate(object sender, RoutedEventArgs e)
        {
            FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }
    }
}
