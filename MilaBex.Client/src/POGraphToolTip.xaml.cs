/*
 * A tooltip control that, once loaded, shows one pulse oximeter measurement. It writes the start
 * date and a localized summary of duration and SpO2 and pulse averages into two text blocks, and
 * binds a grid to the measurement's data. The caller must set currentItem before the control
 * loads, because the content is filled once, in the Loaded handler.
 */
using MilaBex.Core;
using MilaBex.Core.Entity;
using System;
using System.Windows;
using System.Windows.Controls;

namespace MilaBex.Client
{
    public partial class ucPOGraphToolTip : UserControl
    {
        /// <summary>
        /// The measurement shown. It is read only when the control loads, so assigning it later
        /// does not refresh the tooltip.
        /// </summary>
        public PulseOximeter currentItem { get; set; }
        public MilaBex.Core.Enums.POMeasurementType POmeasurementType { get; set; }
        public bool IsMADSelected { get; set; }
        public ucPOGraphToolTip()
        {
            InitializeComponent();
            // The filling waits for Loaded so that properties set after construction are already
            // in place when it runs.
            this.Loaded += new RoutedEventHandler(ucPOGraphToolTip_Loaded);
        }

        private void ucPOGraphToolTip_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no item, the text blocks and grid keep whatever the XAML gives them.
                if (currentItem == null)
                    return;

                ShowHideControls();
                string longMeasuring = string.Empty;
                

                txtblkAverage.Text = Application.Current.Resources["PulseOximeter_Date"].ToString() + " : " + currentItem.ConvertedStartDate.ToString();            

                // Duration 0 leaves out the duration phrase, 1 uses the singular minute text, and
                // any other value uses the plural. For example, Duration 5 gives "<Duration> 5
                // <minutes>, <SpO2 average> x, <Pulse average> y".
                if (currentItem.Duration == 0)//0(sec)
                {
                    txtblkAverageValue.Text = Application.Current.Resources["PulseOximeter_Sp02_Average"].ToString() +" "+ currentItem.SPO2AvgVal.ToString() + ", " +
                                              Application.Current.Resources["PulseOximeter_Pulse_Or_min_Average"].ToString() +  " " + currentItem.PulseAvgVal.ToString();
                }
                else if (currentItem.Duration == 1)//"minute"
                {
                    longMeasuring = Application.Current.Resources["PulseOximeter_Duration_minute"].ToString();
                    txtblkAverageValue.Text = Application.Current.Resources["PulseOximeter_Duration"].ToString()+ " " + currentItem.Duration.ToString() + " " + longMeasuring + ", " +
                                              Application.Current.Resources["PulseOximeter_Sp02_Average"].ToString() + " " + currentItem.SPO2AvgVal.ToString() + ", " +
                                              Application.Current.Resources["PulseOximeter_Pulse_Or_min_Average"].ToString() + " " + currentItem.PulseAvgVal.ToString();
                }
                else
                {
                    longMeasuring = Application.Current.Resources["PulseOximeter_Duration_minutes"].ToString();
                    txtblkAverageValue.Text = Application.Current.Resources["PulseOximeter_Duration"].ToString() + " " + currentItem.Duration.ToString() + " " + longMeasuring + ", " +
                                              Application.Current.Resources["PulseOximeter_Sp02_Average"].ToString() + " " + currentItem.SPO2AvgVal.ToString() + ", " +
                                              Application.Current.Resources["PulseOximeter_Pulse_Or_min_Average"].ToString() + " " + currentItem.PulseAvgVal.ToString();
                }

                // Clears this shared flag every time a tooltip loads with an item.
                GeneralDeclaration.IsRestIndicatorShow = false;


                dgDataArea.ItemsSource = currentItem.AllData;
            }
            catch (Exception ex)
            {
                // Exceptions raised while filling, including from the resource lookups, go to
                // HandleError instead of escaping the Loaded event.
                GeneralMethods.HandleError(ex);
            }
        }

        private void ShowHideControls()
        {
        }
    }
}
