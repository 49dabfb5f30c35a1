using System.Windows.Controls;


namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucBMRTooltip.xaml
    /// </summary>
    public partial class ucBMRTooltip : UserControl
    {
        public ucBMRTooltip()
        {
            // Builds the four row TextBlocks from XAML; they're null before this.
            InitializeComponent();
        }
    }
}
