using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using MilaBex.Client.HelperClasses;
using static MilaBex.Core.Enums;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucBodyFatMaleTooltip.xaml
    /// </summary>
    public partial class ucBodyFatMaleTooltip : UserControl
    {
        public ucBodyFatMaleTooltip()
        {
            InitializeComponent();
            // chInfo holds every help control but shows one, so the bands are read only when this
            // one is shown.
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(ucBodyFatMaleTooltip_IsVisibleChanged);
        }

        /// <summary>
        /// Shows the body fat bands, in percent, for the current patient's gender and age group.
        /// </summary>
        private void ucBodyFatMaleTooltip_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(bool)e.NewValue)
                return;
            BodyFatRules.SetAgeIndexValue();
            Dictionary<BodyFatValues, List<int>> range = BodyFatRules.GetBodyFatValues();
            // Ages outside 10 to 100 have no bands.
            if (range == null)
                return;
            // Each list holds the upper bound first, then the lower bound.
            lblMuscularBuild.Text = "< " + range[BodyFatValues.Low][0] + " %";
            lblSlimBuild.Text = range[BodyFatValues.Normal][1] + " - " + range[BodyFatValues.Normal][0] + " %";
            lblNormalBuild.Text = range[BodyFatValues.High][1] + " - " + range[BodyFatValues.High][0] + " %";
            lblStockyBuild.Text = "> " + range[BodyFatValues.VeryHigh][1] + " %";
        }
    }
}
