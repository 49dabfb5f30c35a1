/*
 * Code-behind for a tooltip user control. The constructor builds the XAML content and subscribes a
 * Loaded handler whose body is empty, so everything displayed comes from the markup.
 */
using System.Windows;
using System.Windows.Controls;
using MilaBex.Core.Entity;
using MilaBex.Core;
using MilaBex.Service;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucBPAnalysisToolTip.xaml
    /// </summary>
    public partial class ucBPAnalysisToolTip : UserControl
    {
        #region Constructor
        public ucBPAnalysisToolTip()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(ucBPAnalysisToolTip_Loaded);
        }

        private void ucBPAnalysisToolTip_Loaded(object sender, RoutedEventArgs e)
        {
        }
        #endregion
    }
}
