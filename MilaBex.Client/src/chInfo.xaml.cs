/*
 * Shows one explanatory panel in a small window, chosen by currentPage, and sets the window title
 * from the matching header resource. The caller must set currentPage before the window loads,
 * because the Loaded handler reads it once and nothing switches panels afterwards.
 */
using System;
using System.Windows;
using static MilaBex.Core.Enums;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for chInfo.xaml
    /// </summary>
    public partial class chInfo : Window
    {
        /// <summary>
        /// Gets or sets the tooltip page to show
        /// </summary>
        public ScaleToolTip currentPage;

        public chInfo()
        {
            InitializeComponent();
            try
            {
                // Any exception while assigning the main window as owner is ignored, so the window
                // can still be created.
                this.Owner = System.Windows.Application.Current.MainWindow;
            }
            catch (Exception)
            { }
            this.Loaded += new RoutedEventHandler(chInfo_Loaded);
        }

        /// <summary>
        /// Event to handle window load event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chInfo_Loaded(object sender, RoutedEventArgs e)
        {
            ShowUserControl(currentPage);
        }

        /// <summary>
        /// Method to show the user control
        /// </summary>
        /// <param name="currentPage"></param>
        private void ShowUserControl(ScaleToolTip currentPage)
        {
            // Each case makes one panel visible; a value not listed here leaves panel visibility
            // and the title untouched.
            switch (currentPage)
            {
                case ScaleToolTip.ActivityLevel:
                    // The first five cases copy the window's own Visibility value onto the panel,
                    // while the later ones set Visible directly.
                    this.ucActivityLevelTooltip.Visibility = this.Visibility;
                    this.Title = System.Windows.Application.Current.Resources["ActivityLevel_LBL_ActivityLevelHeader"].ToString();
                    break;
                case ScaleToolTip.AMR:
                    this.ucAMRTooltip.Visibility = this.Visibility;
                    this.Title = System.Windows.Application.Current.Resources["AMR_LBL_AMRHeader"].ToString();
                    break;
                case ScaleToolTip.BMR:
                    this.ucBMRTooltip.Visibility = this.Visibility;
                    this.Title = System.Windows.Application.Current.Resources["BMR_LBL_BMRHeader"].ToString();
                    break;
                case ScaleToolTip.BMI:
                    this.ucBMITooltip.Visibility = this.Visibility;
                    this.Title = System.Windows.Application.Current.Resources["BMI_LBL_BMIHeader"].ToString();
                    break;
                case ScaleToolTip.IdealWeight:
                    this.ucIdealWeightTooltip.Visibility = this.Visibility;
                    this.Title = System.Windows.Application.Current.Resources["IdealWeight_LBL_IdealWeightHeader"].ToString();
                    break;
                case ScaleToolTip.BodyFat:
                    ucBodyFatTooltip.Visibility = Visibility.Visible;
                    this.Title = System.Windows.Application.Current.Resources["BodyFat_LBL_BodyFatHeader"].ToString();
                    break;
                case ScaleToolTip.Muscle:
                    this.ucMuscleTooltip.Visibility = Visibility.Visible;
                    this.Title = System.Windows.Application.Current.Resources["Muscle_LBL_ProportionOfMuscleHeader"].ToString();
                    break;
                case ScaleToolTip.Water:
                    this.ucWaterTooltip.Visibility = Visibility.Visible;
                    this.Title = System.Windows.Application.Current.Resources["Water_LBL_BodyWaterHeader1"].ToString();
                    break;
                // WHR shows its panel and the extra help label but sets no title, so the window
                // keeps its existing title.
                case ScaleToolTip.WHR:
                    ucWHRTolltip.Visibility = Visibility.Visible;
                    WHRHelpLbl.Visibility = Visibility.Visible;
                    break;
            }
        }
    }
}
