/*
 * Shows a popup summary for one scale chart point. On load it first sets the comment and weight
 * column headers from the user level and unit setting. Then, if a data item was assigned, it
 * writes a date caption, makes visible only the grid columns for the chosen measurement and writes
 * that measurement's value. The properties are read once, in the Loaded handler, so they must be
 * set before the control loads. Month points show only the summary, while day points also list
 * their individual measurements in a grid.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucScalePulseToolTip.xaml
    /// </summary>
    public partial class ucScalePulseToolTip : UserControl
    {
        /// <summary>
        /// Chart point to display; when it is null at load, only the column headers are set.
        /// </summary>
        public ScaleChartData currentItem
        {
            get;
            set;
        }

        /// <summary>
        /// Selects which percentage columns and value caption appear; any value other than BodyFat,
        /// Water or Muscle leaves all of those columns collapsed and the value text unset.
        /// </summary>
        public ScaleToolTip ScaleType
        {
            get;
            set;
        }

        /// <summary>
        /// When true, the date uses the "MMM yyyy" pattern (abbreviated month name and four-digit
        /// year), and the measurement grid is hidden.
        /// </summary>
        public bool IsMonth
        {
            get;
            set;
        }

        /// <summary>
        /// When true, the weight caption replaces whatever caption the ScaleType switch wrote.
        /// </summary>
        public bool IsWeight
        {
            get;
            set;
        }

        public ucScalePulseToolTip()
        {
            this.InitializeComponent();
            // Filling is deferred to Loaded, so properties assigned after construction are still
            // picked up.
            this.Loaded += ucScalePulseToolTip_Loaded;
        }

        void ucScalePulseToolTip_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Advanced users get one comment header and everyone else the basic one; the level
                // text is matched ignoring case.
                if (Core.GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    dgComment.Header = Application.Current.Resources["Scale_DG_Comment"].ToString();
                }
                else
                {
                    dgComment.Header = Application.Current.Resources["Scale_DG_CommentBasic"].ToString();
                }

                // Remembered so the weight caption below uses the same unit label as the weight
                // column header.
                bool IsWeightLbs = false;
                if (HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"))
                {
                    dgWeight.Header = Application.Current.Resources["Scale_DG_WeightPound"].ToString();
                    IsWeightLbs = true;
                }
                else
                {
                    dgWeight.Header = Application.Current.Resources["Scale_DG_WeightKG"].ToString();
                    IsWeightLbs = false;
                }

                // The headers above are set even when there is no data item.
                if (currentItem == null)
                    return;

                txtblkAverage.Text = Application.Current.Resources["ScalePulse_TB_Average"].ToString() + ": " + (IsMonth ? currentItem.MeasurementDate.ToString("MMM yyyy", GeneralDeclaration.CurrentAppCultureInfo) : currentItem.MeasurementDate.ToShortDateString());

                // Every percentage column is collapsed first, so only the columns of the selected
                // type end up visible.
                grdclmBF.Visibility = Visibility.Collapsed;
                grdclmBFUpper.Visibility = Visibility.Collapsed;
                grdclmBFLower.Visibility = Visibility.Collapsed;
                grdclmWaterPct.Visibility = Visibility.Collapsed;
                grdclmMusclePct.Visibility = Visibility.Collapsed;
                grdclmMusclePctUpper.Visibility = Visibility.Collapsed;
                grdclmMusclePctLower.Visibility = Visibility.Collapsed;

                switch (ScaleType)
                {
                    case ScaleToolTip.BodyFat:
                        grdclmBF.Visibility = Visibility.Visible;
                        // The upper and lower bound columns follow a global setting rather than
                        // this control.
                        if (GeneralDeclaration.IsUpperLowerShow)
                        {
                            grdclmBFUpper.Visibility = Visibility.Visible;
                            grdclmBFLower.Visibility = Visibility.Visible;
                        }

                        // "N1" gives one decimal with culture grouping, e.g. 23.456 becomes "23.5"
                        // under an English culture; the trailing space is part of the text.
                        txtblkAverageValue.Text = Application.Current.Resources["ScalePulse_GH_Bodyfat"].ToString() + " " + Convert.ToDecimal(currentItem.BodyFatPct).ToString("N1", GeneralDeclaration.CurrentAppCultureInfo) + " ";
                        break;
                    case ScaleToolTip.Water:
                        grdclmWaterPct.Visibility = Visibility.Visible;

                        txtblkAverageValue.Text = Application.Current.Resources["Scale_DG_Water"].ToString() + " " + Convert.ToDecimal(currentItem.WaterPct).ToString("N1", GeneralDeclaration.CurrentAppCultureInfo) + " ";
                        break;
                    case ScaleToolTip.Muscle:
                        grdclmMusclePct.Visibility = Visibility.Visible;
                        if (GeneralDeclaration.IsUpperLowerShow)
                        {
                            grdclmMusclePctUpper.Visibility = Visibility.Visible;
                            grdclmMusclePctLower.Visibility = Visibility.Visible;
                        }

                        txtblkAverageValue.Text = Application.Current.Resources["Scale_DG_MusclePercentage"].ToString() + " " + Convert.ToDecimal(currentItem.MusclePct).ToString("N1", GeneralDeclaration.CurrentAppCultureInfo) + " ";
                        break;
                }

                // This runs after the switch, so a weight point always shows the weight caption
                // even when ScaleType is set.
                if (IsWeight)
                {
                    txtblkAverageValue.Text = (IsWeightLbs ? Application.Current.Resources["Scale_DG_WeightPound"].ToString() : Application.Current.Resources["Scale_DG_WeightKG"].ToString()) + " " + Convert.ToDecimal(currentItem.Weight).ToString("N1", GeneralDeclaration.CurrentAppCultureInfo) + " ";
                }

                // For month points the grid is hidden and its ItemsSource is left untouched.
                if (IsMonth)
                {
                    dgDataArea.Visibility = Visibility.Collapsed;
                    txtblkIndividualMeasurements.Visibility = Visibility.Collapsed;
                }
                else
                {
                    dgDataArea.Visibility = Visibility.Visible;
                    txtblkIndividualMeasurements.Visibility = Visibility.Visible;
                    dgDataArea.ItemsSource = currentItem.AllData;
                }
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }
    }
}
