/*
 * Glucose information window. When it loads, it fills a three-row by three-column block of text
 * labels from application resources. It uses mg/dL strings when the current user's glucose display
 * unit matches GlucoseUnit.mg_dL, ignoring case, and mmol strings for any other unit value. Rows 2
 * to 4 hold the WholeBlood, VenousPlasma and AfterEating texts. The window is owned by the
 * application's main window.
 */
using System;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ChGlucoseInfo.xaml
    /// </summary>
    public partial class chGlucoseInfo : System.Windows.Window
    {
        public chGlucoseInfo()
        {
            // Owner is assigned before InitializeComponent, so it is already in place when XAML
            // loading runs.
            this.Owner = System.Windows.Application.Current.MainWindow;
            InitializeComponent();
            this.Loaded += new System.Windows.RoutedEventHandler(chGlucoseInfo_Loaded);
        }

        private void chGlucoseInfo_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // DisplayUnit must be non-null, because Equals is called on it directly. The
            // comparison is against the enum member's name, ignoring case.
            if (MilaBex.Core.GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit.Equals(MilaBex.Core.Enums.GlucoseUnit.mg_dL.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                // Each row suffix 1 to 3 maps to the lblSystolic, lblDistolic and lblMeasure label
                // of that row.
                lblSystolicRow2.Text = System.Windows.Application.Current.Resources["GlucoseInfo_LBL_WholeBlood_mgdL1"].ToString();
                lblDistolicRow2.Text = System.Windows.Application.Current.Resources["GlucoseInfo_LBL_WholeBlood_mgdL2"].ToString();
                lblMeasureRow2.Text = System.Windows.Application.Current.Resources["GlucoseInfo_LBL_WholeBlood_mgdL3"].ToString();
                lblSystolicRow3.Text = System.Windows.Application.Current.Resources["GlucoseInfo_LBL_VenousPlasma_mgdL1"].ToString();
                lblDistolicRow3.Text = System.Windows.Application.Current.Resources["GlucoseInfo_LBL_VenousPlasma_mgdL2"].ToString();
                lblMeasureRow3.Text = System.Windows.Application.Current.Resources["GlucoseInfo_LBL_VenousPlasma_mgdL3"].ToString();
                lblSystolicRow4.Text = System.Windows.Application.Current.Resources["GlucoseInfo_LBL_AfterEating_mgdL1"].ToString();
                lblDistolicRow4.Text = System.Windows.Application.Current.Resources["GlucoseInfo_LBL_AfterEating_mgdL2"].ToString();
                lblMeasureRow4.Text = System.Windows.Application.Current.Resources["GlucoseInfo_LBL_AfterEating_mgdL3"].ToString();
            }

            else
            {
                // Every unit other than mg/dL falls through to the mmol resource keys. The keys
                // follow the same row and column pattern as above.
                lblSystolicRow2.Text = System.Windows.Application.Current.Resources["GlucoseInfo_LBL_WholeBlood_mmol1"].ToString();
                lblDistolicRow2.Text = System.Windows.Application.Current.Resources["GlucoseInfo_LBL_WholeBlood_mmol2"].ToString();
                lblMeasureRow2.Text = System.Windows.Application.Current.Resources["GlucoseInfo_LBL_WholeBlood_mmol3"].ToString();
                lblSystolicRow3.Text = System.Windows.Application.Current.Resources["GlucoseInfo_LBL_VenousPlasma_mmol1"].ToString();
                lblDistolicRow3.Text = System.Windows.Application.Current.Resources["GlucoseInfo_LBL_VenousPlasma_mmol2"].ToString();
                lblMeasureRow3.Text = System.Windows.Application.Current.Resources["GlucoseInfo_LBL_VenousPlasma_mmol3"].ToString();
                lblSystolicRow4.Text = System.Windows.Application.Current.Resources["GlucoseInfo_LBL_AfterEating_mmol1"].ToString();
                lblDistolicRow4.Text = System.Windows.Application.Current.Resources["GlucoseInfo_LBL_AfterEating_mmol2"].ToString();
                lblMeasureRow4.Text = System.Windows.Application.Current.Resources["GlucoseInfo_LBL_AfterEating_mmol3"].ToString();
            }
        }
    }
}
