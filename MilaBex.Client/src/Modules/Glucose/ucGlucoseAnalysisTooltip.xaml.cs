/*
 * Sets the headers of the glucose tooltip grid once the control loads. The comment column gets one
 * resource text for advanced users and another for everyone else. The sugar level column gets its
 * caption followed by the current user's display unit.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MilaBex.Core;
using static MilaBex.Core.Enums;
using MilaBex.Core.Entity;
using MilaBex.Service;

namespace MilaBex.Client.Modules.Glucose
{
    /// <summary>
    /// Interaction logic for ucGlucoseAnalysisTooltip.xaml
    /// </summary>
    public partial class ucGlucoseAnalysisTooltip : UserControl
    {
        public ucGlucoseAnalysisTooltip()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(ucGlucoseAnalysisTooltip_Loaded);
        }

        void ucGlucoseAnalysisTooltip_Loaded(object sender, RoutedEventArgs e)
        {
            // UserLevel is text compared with the enum name ignoring case, so both "advanced" and
            // "Advanced" select the advanced header.
            if (GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                dgComment.Header = Application.Current.Resources["Glucose_DG_Comment"].ToString();
            }
            else
            {
                dgComment.Header = Application.Current.Resources["Glucose_DG_CommentBasic"].ToString();
            }
            // Underscores in the unit become slashes, so "mmol_L" appears as "mmol/L".
            sugarLevelColumn.Header = Application.Current.Resources["Glucose_DG_SugarLevel"].ToString() + " " + GeneralDeclaration.GlucoseSettingForCurrentUser.DisplayUnit.Replace("_", "/");
        }
    }
}
