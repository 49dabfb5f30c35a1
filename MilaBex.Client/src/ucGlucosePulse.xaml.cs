/*
 * Shows a chart of the selected patient's glucose readings between fromDate and toDate, fetched
 * through GlucoseMeasurementService. On screen, the Loaded handler registers the instance as
 * App.glucosePulse and calls DoPageLoad. The print constructor instead sets the print layout and
 * fills the given range directly, and isPrintLayout keeps that copy from registering.
 * UpdateChartDataSource binds the list, scales the Y axis and sets the tooltip in the user's
 * glucose unit, then chooses between showing the chart and showing the message.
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
    /// Interaction logic for ucGlucosePulse.xaml: the glucose level averaged per day and time
    /// slot, in the user's display unit.
    /// </summary>
    public partial class ucGlucosePulse : ChartPage<GlucoseChartData>
    {
        #region Constructor

        public ucGlucosePulse()
        {
            InitializeComponent();
            Loaded += ucGlucosePulse_Loaded;
        }

        /// <summary>
        /// Print layout for the PDF report: the range sd to ed is loaded at once.
        /// </summary>
        public ucGlucosePulse(DateTime sd, DateTime ed) : this()
        {
            SetPrintLayout(sd, ed);
            FillData(sd, ed);
        }

        /// <summary>
        /// Also called by the PDF report with null arguments, which only sets the unit text.
        /// </summary>
        public void ucGlucosePulse_Loaded(object sender, RoutedEventArgs e)
        {
            txtblkGlucoseUnit.Text = GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit.Replace("_", "/");
            // A null sender or a print page skips registration, so App.glucosePulse keeps pointing
            // at the on-screen page.
            if (sender != null && !isPrintLayout)
            {
                App.glucosePulse = sender as ucGlucosePulse;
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
            chAddEditGlucoseMeasurements addData = new chAddEditGlucoseMeasurements();
            addData.operationMode = chAddEditGlucoseMeasurements.OperationMode.Add;
            // Saving a new reading raises OnInsert, which is handled by Measurement_OnUpdate.
            addData.OnInsert += new RoutedEventHandler(Measurement_OnUpdate);
            addData.ShowDialog();
        }

        #endregion Events

        #region Public Methods

        public override List<GlucoseChartData> PrepareDataForChart()
        {
            return new GlucoseMeasurementService().SelectGlucoseMeasurementsByPatientIdAndFiltersForChart(GeneralDeclaration.currentSelectedPatientId, fromDate, toDate);
        }

        public override void UpdateChartDataSource(List<GlucoseChartData> list)
        {
            if (SetChartData(list))
            {
                // The axis runs from the truncated minimum to the rounded-up maximum. For example,
                // levels from 4.7 to 9.2 give an axis from 4 to 10.
                App.SetYAxes(RadChart1, (int)list.Min(c => c.SugarLevel), (int)Math.Ceiling(list.Max(c => c.SugarLevel)), DeviceClassName.BloodGlucoseMonitor);
                RadChart1.DataContext = list;
                SetDayLabelFormat(RadChart1);
                seriesGlucose.ItemToolTipFormat = "#Y{0.0} " + GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit.Replace("_", "/");
                // Resizes the chart to the layout width now that it has data.
                Layoutroot_LayoutUpdated(null, null);
            }
            else
                RadChart1.DataContext = null;
            // Runs whether or not data was bound.
            ShowChartOrMessage(lblMsg, grdChartGridMain, stkChartInfo);
        }

        #endregion Public Methods
    }
}
