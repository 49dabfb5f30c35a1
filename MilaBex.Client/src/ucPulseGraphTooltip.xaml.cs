/*
 * Fills a tooltip for one pulse measurement item once it loads, showing the first row's date, a
 * line of rounded averages and a grid of all rows. Callers set currentItem before the control
 * loads, or the tooltip stays blank.
 */
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Linq;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucPAGraphToolTip.xaml
    /// </summary>
    public partial class ucPAGraphToolTip : UserControl
    {
        public PulseMeasurements currentItem { get; set; }
        public PUMeasurementType PUmeasurementType { get; set; }
        public bool IsMADSelected { get; set; }

        public ucPAGraphToolTip()
        {
            InitializeComponent();

            // Filling waits for Loaded so that currentItem, set by the caller after construction,
            // is available.
            this.Loaded += ucPAGraphToolTip_Loaded;
        }

        private void ucPAGraphToolTip_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (currentItem == null)
                    return;

                ShowHideControls();

                txtTooltipDateValue.Text = currentItem.AllData[0].MeasurementDate.ToShortDateString();

                // Each figure averages one column over all rows, so Min is the mean of the per-row
                // minimums: PulseMin values 60 and 65 give 62.5, which Math.Round's default
                // to-even rounding shows as 62.
                txtblkAverageValue.Text = Application.Current.Resources["DataAnalysis_TXT_Average"].ToString() + " " + System.Math.Round(currentItem.AllData.Select(t => t.PulseAverage).Average(), 0).ToString() + ", " +
                                            Application.Current.Resources["DataAnalysis_TXT_Min"].ToString() + " " + System.Math.Round(currentItem.AllData.Select(t => t.PulseMin).Average(), 0).ToString() + ", " +
                                            Application.Current.Resources["DataAnalysis_TXT_Max"].ToString() + " " + System.Math.Round(currentItem.AllData.Select(t => t.PulseMax).Average(), 0).ToString();

                dgDataArea.ItemsSource = currentItem.AllData;

            }
            catch (Exception ex)
            {
                // An empty AllData throws at the date or average step and ends up here.
                GeneralMethods.HandleError(ex);
            }
        }

        private void ShowHideControls()
        {

        }
    }
}
