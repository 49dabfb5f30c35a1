/*
 * Fills a chart tooltip for one averaged blood-pressure point. On load it builds a summary line
 * with systolic, optional MAD, diastolic and pulse values, writes a caption with the date and time
 * period, and lists the point's individual readings in a grid. Loaded reads currentItem and
 * IsMADSelected, so both need to be set before the control loads. It also recomputes the shared
 * flag GeneralDeclaration.IsRestIndicatorShow, which the data grid reads.
 */
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using Devices = MilaBex.Core.Enums.Devices;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucBPGraphToolTip.xaml
    /// </summary>
    public partial class ucBPGraphToolTip : UserControl
    {
        /// <summary>
        /// The averaged chart point whose values, date, period and underlying readings (AllData)
        /// the tooltip shows.
        /// </summary>
        public ChartData currentItem { get; set; }

        public MeasurementType measurementType { get; set; }

        /// <summary>
        /// When true, the summary includes the MAD value between systolic and diastolic.
        /// </summary>
        public bool IsMADSelected { get; set; }

        public ucBPGraphToolTip()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(ucBPGraphToolTip_Loaded);
        }

        private void ucBPGraphToolTip_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Without an item, the controls keep whatever the XAML defines.
                if (currentItem == null)
                    return;

                ShowHideControls();

                // Add Time Period Lablels in Average
                string strTimePeriod = string.Empty;
                // None and Other add no period label. Any other period needs a matching
                // "PatientDetail_CHK_" resource, or the ToString call throws.
                if (currentItem.TimePeriod != TimePeriod.None && currentItem.TimePeriod != TimePeriod.Other)
                    strTimePeriod = App.Current.Resources["PatientDetail_CHK_" + currentItem.TimePeriod.ToString()].ToString();


                // Update Data
                this.txtblkAverageValue.Text = App.Current.Resources["PatientDetail_TT_Systolic"].ToString() + " " + currentItem.Systolic.ToString() + " " +
                                               App.Current.Resources["PatientDetail_TB_mmHg"].ToString() + ", " +
                                                (IsMADSelected ? App.Current.Resources["PatientDetail_TT_MAD"].ToString() + " " + currentItem.MAD.ToString() + ", " : string.Empty) +
                                               App.Current.Resources["PatientDetail_TT_Diastolic"].ToString() + " " + currentItem.Diastolic.ToString() + " " +
                                               App.Current.Resources["PatientDetail_TB_mmHg"].ToString() + ", " +
                                               App.Current.Resources["PatientDetail_TT_Pulse"].ToString() + " " + currentItem.Pulse.ToString();

                // The caption joins the Average label, the point's date and its period label,
                // which is empty for None and Other.
                this.txtblkAverage.Text = App.Current.Resources["DataAnalysis_TXT_Average"].ToString() + " : " + currentItem.MeasurementDate + " " + strTimePeriod;

                // The flag is reset first, so it becomes true only for an advanced user whose
                // point holds a reading from one of the listed Evmeria devices, or one entered
                // manually; for other users it stays false.
                GeneralDeclaration.IsRestIndicatorShow = false;
                if (GeneralDeclaration.currentPatientDetails != null && GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    GeneralDeclaration.IsRestIndicatorShow = currentItem.AllData.Where(m => m.DeviceId == Convert.ToInt32(Devices.Evmeria_BC57) || m.DeviceId == Convert.ToInt32(Devices.Evmeria_BC57_AFIB_FW21x) || m.DeviceId == Convert.ToInt32(Devices.Evmeria_BC57_AFIB_FW22x) || m.DeviceId == Convert.ToInt32(Devices.Evmeria_BC54) || m.IsManually == true).ToList().Count > 0 ? true : false;
                }
                // The grid lists every reading that makes up the averaged point.
                this.dgDataArea.ItemsSource = currentItem.AllData;
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        private void ShowHideControls()
        {
        }
    }
}
