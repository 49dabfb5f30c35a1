/*
 * Fills a tooltip with the current patient's gender and age plus BMI and body-weight category
 * ranges, read once from shared static GeneralDeclaration state when the control is constructed,
 * so the text is not refreshed later. Each dictionary entry is a list whose index 0 is shown as an
 * upper bound and index 1 as a lower bound.
 */
using MilaBex.Core;
using System;
using System.Windows;
using System.Windows.Controls;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucBMIAndWeightTooltipNew.xaml
    /// </summary>
    public partial class ucBMIAndWeightTooltipNew : UserControl
    {
        #region Constructor
        public ucBMIAndWeightTooltipNew()
        {
            InitializeComponent();
            // Must follow InitializeComponent, since the named text blocks are created there.
            SetTextBlocks();
        }
        #endregion

        #region Methods

        private void SetTextBlocks()
        {
            // set gender
            tbGender.Text = GeneralDeclaration.currentPatientDetails.Gender == Convert.ToInt16(Enums.Gender.Male) ? Application.Current.Resources["BMI_LBL_Man"].ToString() : Application.Current.Resources["BMI_LBL_Woman"].ToString();

            //set age
            int age = DateTime.Now.Year - GeneralDeclaration.currentPatientDetails.DOB.Value.Year;

            // Subtracts a year while this year's birthday has not come yet: a year difference of
            // 34 with birth month 8 and current month 3 gives 33. DOB must have a value, or .Value
            // throws.
            if (DateTime.Now.Month < GeneralDeclaration.currentPatientDetails.DOB.Value.Month || (DateTime.Now.Month == GeneralDeclaration.currentPatientDetails.DOB.Value.Month && DateTime.Now.Day < GeneralDeclaration.currentPatientDetails.DOB.Value.Day))
            {
                age = age - 1;
            }

            tbAge.Text = Convert.ToString(age);

            // set BMI threshold
            tbBMIUnderWeight.Text = "<" + GeneralDeclaration.BMIRangeDictionary[Enums.BMI.Underweight][0];
            tbBMINormalWeight.Text = GeneralDeclaration.BMIRangeDictionary[Enums.BMI.Normalweight][1] + " - " + GeneralDeclaration.BMIRangeDictionary[Enums.BMI.Normalweight][0];
            // Overweight and obesity show their lower bound as the stored index 1 value plus 0.1;
            // normal weight shows index 1 to index 0 unchanged.
            tbBMIOverWeight.Text = Convert.ToString(GeneralDeclaration.BMIRangeDictionary[Enums.BMI.Overweight][1] + 0.1) + " - " + GeneralDeclaration.BMIRangeDictionary[Enums.BMI.Overweight][0];
            tbBMIObesity.Text = ">" + Convert.ToString(GeneralDeclaration.BMIRangeDictionary[Enums.BMI.Obesity][1] + 0.1);

            // Only the header changes with MetricFormat; the weight values are shown as stored,
            // with no unit conversion here.
            tbWeight.Text = HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial")
                ? Application.Current.Resources["BMI_LBL_BodyWeightlb_Header"].ToString()
                : Application.Current.Resources["BMI_LBL_BodyWeight_Header"].ToString();
            tbUnderWeight.Text = "<" + Math.Round(GeneralDeclaration.idealWeightDictionary[Enums.WeightType.UnderWeight][0], 2, MidpointRounding.AwayFromZero);
            tbNormalWeight.Text = Convert.ToString(Math.Round(GeneralDeclaration.idealWeightDictionary[Enums.WeightType.NormalWeight][1], 2, MidpointRounding.AwayFromZero)) + 
                " - " + Convert.ToString(Math.Round(GeneralDeclaration.idealWeightDictionary[Enums.WeightType.NormalWeight][0], 2, MidpointRounding.AwayFromZero));
            // Rounds to two places before adding 0.1, so the sum itself is not rounded again.
            tbOverWeight.Text = Convert.ToString(Math.Round(GeneralDeclaration.idealWeightDictionary[Enums.WeightType.OverWeight][1], 2, MidpointRounding.AwayFromZero) + 0.1) + " - " + 
                Convert.ToString(Math.Round(GeneralDeclaration.idealWeightDictionary[Enums.WeightType.OverWeight][0], 2, MidpointRounding.AwayFromZero));
            tbObesity.Text = ">" + Convert.ToString(Math.Round(GeneralDeclaration.idealWeightDictionary[Enums.WeightType.Obesity][1], 2, MidpointRounding.AwayFromZero) + 0.1);
        }
        #endregion
    }
}
