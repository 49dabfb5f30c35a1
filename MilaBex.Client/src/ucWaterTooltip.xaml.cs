namespace MilaBex.Client {
    using System.Windows;
    using System.Windows.Controls;
    
    
    /// <summary>
    /// Interaction logic for ucWaterTooltip.xaml
    /// </summary>
    public partial class ucWaterTooltip : UserControl {
        public ucWaterTooltip() {
            // Named labels are null until this runs, and start empty since the XAML sets no text.
            InitializeComponent();
        }
    }
}
