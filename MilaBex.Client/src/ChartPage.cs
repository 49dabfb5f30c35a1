using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using MilaBex.Core;
using static MilaBex.Core.Enums;

namespace MilaBex.Client
{
    /// <summary>
    /// What the chart pages share: the date range, the print layout flag, the number of points
    /// shown, and the background worker that loads the points of type T for the global range.
    /// </summary>
    public abstract class ChartPage<T> : UserControl
    {
        #region Private Members

        protected bool isPrintLayout;
        protected DateTime fromDate = GeneralDeclaration.FromDate;
        protected DateTime toDate = GeneralDeclaration.ToDate;
        public int chartDataCount = 0;
        protected List<T> chartData;
        BackgroundWorker fillChartDataWorker = new BackgroundWorker();

        #endregion Private Members

        #region Constructor

        protected ChartPage()
        {
            fillChartDataWorker.DoWork += new DoWorkEventHandler(fillChartDataWorker_DoWork);
            fillChartDataWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(fillChartDataWorker_RunWorkerCompleted);
        }

        /// <summary>
        /// Print layout for the PDF report, for the range sd to ed.
        /// </summary>
        protected void SetPrintLayout(DateTime sd, DateTime ed)
        {
            isPrintLayout = true;
            fromDate = sd;
            toDate = ed;
        }

        #endregion Constructor

        #region Fill Chart Data asyncronously

        void fillChartDataWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // The worker reads the global range when it runs, and sets the startup culture,
                // which a background thread does not inherit.
                fromDate = GeneralDeclaration.FromDate;
                toDate = GeneralDeclaration.ToDate;
                Thread.CurrentThread.CurrentCulture = GeneralDeclaration.startupCultureInfo;
                e.Result = PrepareDataForChart();
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        void fillChartDataWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A failed load leaves e.Result null, which shows the "no data" message.
            Dispatcher.BeginInvoke(new Action<List<T>>(UpdateChartDataSource), e.Result);
        }

        #endregion Fill Chart Data asyncronously

        #region Public Methods

        public virtual void DoPageLoad()
        {
            try
            {
                // Every chart page names its filter searchFilter.
                ((ucSearchFilter)FindName("searchFilter")).DoPageLoad();
                FillData(fromDate, toDate);
                App.SetCurrentPage(PageType.None);
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// Called by the search filter through reflection. The print layout loads at once; on
        /// screen the worker reads the global range.
        /// </summary>
        public virtual void FillData(DateTime fromDate, DateTime toDate)
        {
            if (isPrintLayout)
                UpdateChartDataSource(PrepareDataForChart());
            else
                RunChartWorker();
        }

        public abstract List<T> PrepareDataForChart();

        public abstract void UpdateChartDataSource(List<T> list);

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// A request is dropped while the worker or the busy indicator is running.
        /// </summary>
        protected void RunChartWorker()
        {
            if (!fillChartDataWorker.IsBusy && !App.busyIndicator.IsBusy)
            {
                App.ShowHideBusyIndicator(true);
                fillChartDataWorker.RunWorkerAsync();
            }
        }

        protected void Measurement_OnUpdate(object sender, RoutedEventArgs e)
        {
            FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
        }

        /// <summary>
        /// Keeps and counts the points; without a selected patient none are shown. Returns
        /// whether there is anything to show.
        /// </summary>
        protected bool SetChartData(List<T> list)
        {
            chartData = list;
            chartDataCount = list == null || GeneralDeclaration.currentSelectedPatientId == 0 ? 0 : list.Count;
            return chartDataCount > 0;
        }

        /// <summary>
        /// The date axis shows the day and month part of the user's date format.
        /// </summary>
        protected static void SetDayLabelFormat(RadChart chart)
        {
            chart.DefaultView.ChartArea.AxisX.DefaultLabelFormat = GeneralDeclaration.settings.DateFormat.Equals("yyyy-MM-dd") ? GeneralDeclaration.settings.DateFormat.Substring(4, 6) : GeneralDeclaration.settings.DateFormat.Substring(0, 6);
        }

        /// <summary>
        /// The print copy fills the width the report gives it; on screen each day gets at least
        /// dayWidth pixels and a longer range scrolls.
        /// </summary>
        protected void SetChartWidth(FrameworkElement chart, FrameworkElement layoutroot, int dayWidth)
        {
            double available = isPrintLayout ? Width : layoutroot.ActualWidth;
            if (double.IsNaN(available) || available <= 10)
                return;
            double widthForDays = isPrintLayout ? 0 : (HelperMethods.GetDateDiff(fromDate, toDate) + 1) * dayWidth;
            chart.Width = Math.Max(widthForDays, available - 10);
        }

        /// <summary>
        /// Shows the chart parts when there are points, else the "no data" message, and ends the
        /// busy indicator of an on-screen load.
        /// </summary>
        protected void ShowChartOrMessage(UIElement lblMsg, params UIElement[] chartParts)
        {
            foreach (UIElement part in chartParts)
                part.Visibility = chartDataCount > 0 ? Visibility.Visible : Visibility.Collapsed;
            lblMsg.Visibility = chartDataCount > 0 ? Visibility.Collapsed : Visibility.Visible;
            if (!isPrintLayout)
                App.ShowHideBusyIndicator(false);
        }

        #endregion Protected Methods
    }
}
