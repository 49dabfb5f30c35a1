/*
 * Shows ideal body-weight ranges per weight category in a tooltip. The labels are filled when the
 * Loaded event fires rather than in the constructor, so the values come from GeneralDeclaration
 * state as it is at load time. SetWeightForUser sets the unit header, then walks
 * idealWeightDictionary and writes each category's range into its fixed label.
 */
using MilaBex.Core;
using MilaBex.Service;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucBMITooltip.xaml
    /// </summary>
    public partial class ucBMITooltip : UserControl
    {
        #region Member Declaration
        public ScaleMeasurementService sms;
        #endregion

        #region Constructor

        public ucBMITooltip()
        {
            InitializeComponent();
            // Loaded can fire again if the control is reattached, each time rewriting the labels
            // from the current state.
            this.Loaded += new RoutedEventHandler(ucBMITooltip_Loaded);
        }

        private void ucBMITooltip_Loaded(object sender, RoutedEventArgs e)
        {
            SetWeightForUser();
        }

        #endregion

        #region Methods
        private void SetWeightForUser()
        {
            lblBodyWeightTitle.Text = HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial")
                ? Application.Current.Resources["BMI_LBL_BodyWeightlb_Header"].ToString()
                : Application.Current.Resources["BMI_LBL_BodyWeight_Header"].ToString();

            // Each matched key writes one label as index 1 to index 0 rounded to one decimal away
            // from zero, so 2.25 shows as 2.3; a category absent from the dictionary leaves its
            // label at its XAML default.
            foreach (KeyValuePair<Enums.WeightType, List<double>> idealWeight in GeneralDeclaration.idealWeightDictionary)
            {
                if (idealWeight.Key == Enums.WeightType.Obesity)
                    lblBodyWeight4.Text = Math.Round(idealWeight.Value[1], 1, MidpointRounding.AwayFromZero) + "-" + Math.Round(idealWeight.Value[0], 1, MidpointRounding.AwayFromZero);
                if (idealWeight.Key == Enums.WeightType.OverWeight)
                    lblBodyWeight3.Text = Math.Round(idealWeight.Value[1], 1, MidpointRounding.AwayFromZero) + " - " + Math.Round(idealWeight.Value[0], 1, MidpointRounding.AwayFromZero);
                if (idealWeight.Key == Enums.WeightType.NormalWeight)
                    lblBodyWeight2.Text = Math.Round(idealWeight.Value[1], 1, MidpointRounding.AwayFromZero) + "-" + Math.Round(idealWeight.Value[0], 1, MidpointRounding.AwayFromZero);
                if (idealWeight.Key == Enums.WeightType.UnderWeight)
                    lblBodyWeight1.Text = Math.Round(idealWeight.Value[1], 1, MidpointRounding.AwayFromZero) + "-" + Math.Round(idealWeight.Value[0], 1, MidpointRounding.AwayFromZero);
            }
        }
        #endregion
    }
}
