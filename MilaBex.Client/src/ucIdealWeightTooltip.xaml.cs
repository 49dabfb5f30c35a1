using System.Windows.Controls;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucIdealWeightTooltip.xaml
    /// </summary>
    public partial class ucIdealWeightTooltip : UserControl
    {
        public ucIdealWeightTooltip()
        {
            InitializeComponent();
        }
    }
}
