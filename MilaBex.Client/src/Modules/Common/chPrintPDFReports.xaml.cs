#region NameSpace

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using MilaBex.Client.Modules.Common;

using MilaBex.Core;
using static MilaBex.Core.Enums;
using System.Data.OleDb;
using Telerik.Windows.Documents;
using Telerik.Windows.Controls;
using System.Windows.Media.Animation;
#endregion

namespace MilaBex.Client.Modules.Common
{
    /// <summary>
    /// Interaction logic for chPrintPDFReports.xaml
    /// </summary>
    public partial class chPrintPDFReports : System.Windows.Window
    {
        /// <summary>
        /// Public flags form the dialog's result, and the caller reads them after the dialog
        /// closes. print picks the print or PDF wording, and cancel together with
        /// showprintPDFPreviewDialog tells the caller whether to go on to the preview.
        /// </summary>
        public bool print = false;
        public bool showUserData = false;
        public bool showDataGrid = false;
        public bool showChart = false;
        public bool showDistributedAnalysis = false;
        public bool showOverviewAnalysisRow = false;
        public bool showAnalysis = false;
        public bool showOverview = false;
        public bool cancel = false;
        /// <summary>
        /// This one starts true, unlike the others, so the distributed analysis row is shown unless
        /// the caller turns it off before the dialog loads.
        /// </summary>
        public bool showDistributedAnalysisRow = true;
        public bool showprintPDFPreviewDialog = false;
        public string deviceName = string.Empty;
        /// <summary>
        /// These defaults match the radio buttons checked in XAML (BF and Steps). They hold even if
        /// the user never opens the chart sub-options.
        /// </summary>
        public ScaleToolTip scaleType = ScaleToolTip.BodyFat;
        public ASType asType = ASType.Step;
        public bool showMAD = false; // Added for Move Average
        public bool showMedication = false;// Added for reprint Medication Data

        #region Functions

        /// <summary>
        /// Constructorof chPrintPDFReports.
        /// </summary>
        public chPrintPDFReports()
        {
            // Owner is set before InitializeComponent so that CenterOwner startup places the
            // dialog over the main window.
            Owner = App.Current.MainWindow;
            InitializeComponent();
            chkUserDetails.Unchecked += new RoutedEventHandler(chkUserDetails_Checked);
            // These values repeat the field initializers. Any flag the caller sets before showing
            // the dialog must be set after construction, or it is overwritten here.
            showUserData = false;
            showDataGrid = false;
            showChart = false;
            showDistributedAnalysis = false;
            showAnalysis = false;
            scaleType = ScaleToolTip.BodyFat;
            showMedication = false;
            // The layout is deferred to Loaded because the caller sets print, deviceName and the
            // row flags between construction and showing the dialog.
            this.Loaded += new RoutedEventHandler(chPrintPDFReports_Loaded);
        }

        /// <summary>
        /// Handles loaded event of chPrintPDFReports.
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">e</param>
        void chPrintPDFReports_Loaded(object sender, RoutedEventArgs e)
        {
            // print must be set before the window loads. The title and headline are chosen only
            // once, here.
            if (print)
            {
                this.Title = Application.Current.Resources["PrintPDF_Title_Print"].ToString();
                txtblkHeadline.Text = Application.Current.Resources["PrintPDF_PrintReports"].ToString();
            }
            else
            {
                this.Title = Application.Current.Resources["PrintPDF_Title_PDF"].ToString();
                txtblkHeadline.Text = Application.Current.Resources["PrintPDF_PDFReports"].ToString();
            }

            if (showDistributedAnalysisRow)
                brdAnalysisData.Visibility = Visibility.Visible;
            else
                brdAnalysisData.Visibility = Visibility.Collapsed;

            if (showOverviewAnalysisRow)
                brdOverview.Visibility = Visibility.Visible;
            else
                brdOverview.Visibility = Visibility.Collapsed;

            if (showAnalysis)
                brdAnalysis.Visibility = Visibility.Visible;
            else
                brdAnalysis.Visibility = Visibility.Collapsed;
            // The medication row is offered only to Professional users. The comparison ignores
            // case because UserLevel is stored as a string.
            if (GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
                brdMedicationData.Visibility = Visibility.Visible;
            else
                brdMedicationData.Visibility = Visibility.Collapsed;
           

            // This picks up the initial state of chkUserDetails. After load, its Checked and
            // Unchecked events keep showUserData in step.
            showUserData = chkUserDetails.IsChecked.Value;
            //reports based on date
            string dateInformations = txtblkDatePeriod.Text;
            // The XAML text holds the placeholders [val1] and [val2]. The dates are formatted in
            // the current culture's short date pattern, for example "3/1/2024 - 3/31/2024".
            dateInformations = dateInformations.Replace("[val1]", GeneralDeclaration.FromDate.ToShortDateString());
            dateInformations = dateInformations.Replace("[val2]", GeneralDeclaration.ToDate.ToShortDateString());
            txtblkDatePeriod.Text = dateInformations;
            // This is called last so the device-specific labels replace whatever text the XAML or
            // the resources gave.
            SetCheckBoxContent();
        }

        /// <summary>
        /// Sets the check box content.
        /// </summary>
        private void SetCheckBoxContent()
        {
            // When deviceName is empty, all labels keep their XAML or resource text. An unknown
            // device name behaves the same way.
            if (!deviceName.Equals(string.Empty))
            {
                if (deviceName.Equals(DeviceClassName.BloodPressureMonitor.ToString()))
                {
                    txtblkChart.Text = Application.Current.Resources["TabControl_TB_PatientPulse"].ToString();
                    txtblkDistributedAnalysis.Text = Application.Current.Resources["TabControl_TB_DistributedAnalysis"].ToString();
                    txtblkGrid.Text = Application.Current.Resources["TabControl_TB_Analysis"].ToString();
                }
                else if (deviceName.Equals(DeviceClassName.DiagnosticScaleMonitor.ToString()))
                {
                    txtblkChart.Text = Application.Current.Resources["ScaleTabControl_TB_ScalePulse"].ToString();
                    txtblkGrid.Text = Application.Current.Resources["ScaleTabControl_TB_ScaleData"].ToString();
                }
                else if (deviceName.Equals(DeviceClassName.BloodGlucoseMonitor.ToString()))
                {
                    txtblkChart.Text = Application.Current.Resources["GlucoseTabControl_TB_GlucoseGraph"].ToString();
                    txtblkDistributedAnalysis.Text = Application.Current.Resources["GlucoseTabControl_TB_DistributedAnalysis"].ToString();
                    txtblkGrid.Text = Application.Current.Resources["GlucoseTabControl_TB_GlucoseData"].ToString();
                }
                else if (deviceName.Equals(DeviceClassName.ActivitySensor.ToString()))
                {
                    // For the activity sensor, the distance radio label and its tooltip follow the
                    // metric setting. The "Imperial" setting selects the miles wording.
                    if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))
                    {
                        txtblkDistance.Text = Application.Current.Resources["ASChart_ChartTitleDistanceMiles"].ToString();
                        stkDistance.ToolTip = Application.Current.Resources["ASChart_ChartTitleDistanceMiles"].ToString();
                    }
                    else
                    {
                        txtblkDistance.Text = Application.Current.Resources["ASChart_ChartTitleDistance"].ToString();
                        stkDistance.ToolTip = Application.Current.Resources["ASChart_ChartTitleDistance"].ToString();
                    }

                    txtblkChart.Text = Application.Current.Resources["ASTabControl_TB_Overview"].ToString();
                    txtblkGrid.Text = Application.Current.Resources["ASTabControl_TB_ASData"].ToString();
                }
            }
        }

        /// <summary>
        /// Handles cancel button click event of chPrintPDFReports.
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">e</param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            cancel = true;
            showprintPDFPreviewDialog = false;
            this.Close();
        }

        /// <summary>
        /// Handles print button click event of chPrintPDFReports.
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">e</param>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            cancel = false;
            showprintPDFPreviewDialog = true;
            // At least one content section must be chosen. User details alone is not enough, so
            // that report would have only a header. If nothing is chosen, the dialog stays open,
            // but showprintPDFPreviewDialog is already true.
            if (showMedication || showDataGrid || showChart || showDistributedAnalysis || showAnalysis || showOverview)
                this.Close();
            else
                App.ShowWarningMsg(Application.Current.Resources["PrintErrorMessage"].ToString());
        }

        /// <summary>
        /// Handles checked event of chkUserDetails.
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">e</param>
        private void chkUserDetails_Checked(object sender, RoutedEventArgs e)
        {
            showUserData = chkUserDetails.IsChecked.Value;
        }

        /// <summary>
        /// Handles checked event of chkGridData.
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">e</param>
        private void chkGridData_Checked(object sender, RoutedEventArgs e)
        {
            showDataGrid = chkGridData.IsChecked.Value;
        }
        /// <summary>
        /// Handles checked event of chkChartData.
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">e</param>
        private void chkChartData_Checked(object sender, RoutedEventArgs e)
        {
            // The scale sub-options (BF, water, muscle) appear only for Professional users. The
            // BPM and activity sub-options appear for every user level.
            if (GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                if (deviceName.Equals(DeviceClassName.DiagnosticScaleMonitor.ToString()))
                    stkScaleType.Visibility = Visibility.Visible;
            }
            if (deviceName.Equals(DeviceClassName.BloodPressureMonitor.ToString()))
                stkBP.Visibility = Visibility.Visible;
            if (deviceName.Equals(DeviceClassName.ActivitySensor.ToString()))
                stkActivityType.Visibility = Visibility.Visible;

            showChart = chkChartData.IsChecked.Value;
        }

        /// <summary>
        /// Handles checked event of chkDistributedAnalysisData.
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">e</param>
        private void chkDistributedAnalysisData_Checked(object sender, RoutedEventArgs e)
        {
            showDistributedAnalysis = chkDistributedAnalysisData.IsChecked.Value;
        }

        /// <summary>
        /// Handles checked event of chkAnalysisData.
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">e</param>
        private void chkAnalysisData_Checked(object sender, RoutedEventArgs e)
        {
            showAnalysis = chkAnalysisData.IsChecked.Value;
        }

        /// <summary>
        /// Handles checked event of chkOverview.
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">e</param>
        private void chkOverview_Checked(object sender, RoutedEventArgs e)
        {
            showOverview = chkOverview.IsChecked.Value;
        }

        /// <summary>
        /// Handles Unchecked event of chkGridData.
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">e</param>
        private void chkGridData_Unchecked(object sender, RoutedEventArgs e)
        {
            showDataGrid = chkGridData.IsChecked.Value;
        }

        /// <summary>
        /// Handles Unchecked event of chkDistributedAnalysisData.
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">e</param>
        private void chkDistributedAnalysisData_Unchecked(object sender, RoutedEventArgs e)
        {
            showDistributedAnalysis = chkDistributedAnalysisData.IsChecked.Value;
        }

        /// <summary>
        /// Handles Unchecked event of chkChartData.
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">e</param>
        private void chkChartData_Unchecked(object sender, RoutedEventArgs e)
        {

            // On uncheck, the sub-options are hidden without checking the user level. Collapsing a
            // panel that is already collapsed has no effect.
            if (deviceName.Equals(DeviceClassName.DiagnosticScaleMonitor.ToString()))
                stkScaleType.Visibility = Visibility.Collapsed;
            if (deviceName.Equals(DeviceClassName.BloodPressureMonitor.ToString()))
                stkBP.Visibility = Visibility.Collapsed;
            if (deviceName.Equals(DeviceClassName.ActivitySensor.ToString()))
                stkActivityType.Visibility = Visibility.Collapsed;

            showChart = chkChartData.IsChecked.Value;
        }

        /// <summary>
        /// Handles Unchecked event of chkAnalysisData.
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">e</param>
        private void chkAnalysisData_Unchecked(object sender, RoutedEventArgs e)
        {
            showAnalysis = chkAnalysisData.IsChecked.Value;
        }

        /// <summary>
        /// Handles Unchecked event of chkOverview.
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">e</param>
        private void chkOverview_Unchecked(object sender, RoutedEventArgs e)
        {
            showOverview = chkOverview.IsChecked.Value;
        }

        /// <summary>
        /// Handles Checked event of radio scale type.
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">e</param>
        private void radioScaleType_Checked(object sender, RoutedEventArgs e)
        {
            // The Tag strings in XAML must match the ScaleToolTip enum names exactly. If no tag
            // matches, scaleType stays unchanged.
            if (((RadioButton)sender).Tag.ToString().Equals(ScaleToolTip.BodyFat.ToString()))
                scaleType = ScaleToolTip.BodyFat;
            else if (((RadioButton)sender).Tag.ToString().Equals(ScaleToolTip.Water.ToString()))
                scaleType = ScaleToolTip.Water;
            else if (((RadioButton)sender).Tag.ToString().Equals(ScaleToolTip.Muscle.ToString()))
                scaleType = ScaleToolTip.Muscle;
        }

        /// <summary>
        /// Handles Checked event of radio as type.
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">e</param>
        private void radioAsType_Checked(object sender, RoutedEventArgs e)
        {
            // Any tag other than Distance, Duretion or Step falls through to Calories. This
            // includes a misspelled tag, so renaming an enum member silently selects Calories.
            if (((RadioButton)sender).Tag.ToString().Equals(ASType.Distance.ToString()))
                asType = ASType.Distance;
            else if (((RadioButton)sender).Tag.ToString().Equals(ASType.Duretion.ToString()))
                asType = ASType.Duretion;
            else if (((RadioButton)sender).Tag.ToString().Equals(ASType.Step.ToString()))
                asType = ASType.Step;
            else
                asType = ASType.Calories;
        }

        /// <summary>
        /// Handles the show/hide event of moving average
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void chkMADShowHide_Click(object sender, RoutedEventArgs e)
        {
            // The comparison with true treats a null (indeterminate) state as off.
            if (chkMADShowHide.IsChecked == true)
            {
                showMAD = true;
            }
            else
            {
                showMAD = false;
            }
        }

        /// <summary>
        /// Handles Checked event of Medication Data
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">e</param>
        private void chkMedicationData_Checked(object sender, RoutedEventArgs e)
        {
            showMedication = chkMedicationData.IsChecked.Value;

        }

        /// <summary>
        ///Handles Unchecked event of Medication Data
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">e</param>
        private void chkMedicationData_Unchecked(object sender, RoutedEventArgs e)
        {
            showMedication = chkMedicationData.IsChecked.Value;

        }

        #endregion
    }
}
