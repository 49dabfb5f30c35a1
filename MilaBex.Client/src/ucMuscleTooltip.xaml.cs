using System.Windows;
using System.Windows.Controls;
using MilaBex.Client.HelperClasses;
using MilaBex.Core;
using static MilaBex.Core.Enums;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucMuscleTooltip.xaml
    /// </summary>
    public partial class ucMuscleTooltip : UserControl
    {
        public ucMuscleTooltip()
        {
            InitializeComponent();
            // chInfo holds every help control but shows one, so the bands are read only when this
            // one is shown.
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(ucMuscleTooltip_IsVisibleChanged);
        }

        /// <summary>
        /// Shows the muscle bands, in percent, for the current patient's gender and age group.
        /// </summary>
        private void ucMuscleTooltip_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(bool)e.NewValue)
                return;
            MuscleRules.SetAgeIndexValue();
            MuscleRules.GetMuscleRangeValues();
            // Ages outside 10 to 100 leave the dictionary empty.
            if (GeneralDeclaration.MuscleRangeDictionary.Count == 0)
                return;
            // Each list holds the upper bound first, then the lower bound.
            lblLow.Text = "< " + GeneralDeclaration.MuscleRangeDictionary[MuscleRange.Little][0] + " %";
            lblNormal.Text = GeneralDeclaration.MuscleRangeDictionary[MuscleRange.Normal][1] + " - " + GeneralDeclaration.MuscleRangeDictionary[MuscleRange.Normal][0] + " %";
            lblHigh.Text = "> " + GeneralDeclaration.MuscleRangeDictionary[MuscleRange.Good][1] + " %";
        }
    }
}
