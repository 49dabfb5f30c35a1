/*
 * Code-behind for a WPF user control that adds no behavior beyond loading its markup-defined
 * content.
 */
namespace MilaBex.Client {
    using System.Windows;
    using System.Windows.Controls;
    
    
    /// <summary>
    /// Interaction logic for ucScaleAllUserTransferredData.xaml
    /// </summary>
    public partial class ucScaleAllUserTransferredData : UserControl {
        public ucScaleAllUserTransferredData() {
            // Loads the XAML layout; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
