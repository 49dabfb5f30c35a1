namespace MilaBex.Client {
    using System.Windows;
    using System.Windows.Controls;
    
    
    /// <summary>
    /// Interaction logic for ucWHRTooltip.xaml
    /// </summary>
    public partial class ucWHRTooltip : UserControl {
        public ucWHRTooltip() {
            // Named labels exist only after this call, and start empty since the XAML sets no
            // text.
            InitializeComponent();
        }
    }
}
