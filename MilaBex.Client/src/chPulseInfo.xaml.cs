using System.Windows;
using System.Windows.Controls;
using MilaBex.Core;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for chPulseInfo.xaml
    /// </summary>
    public partial class chPulseInfo : Window
    {
        public chPulseInfo()
        {
            // Owner is set from the application's main window, so that window must already exist
            // when this help window is created.
            Owner = Application.Current.MainWindow;
            InitializeComponent();
        }
    } //end of class
}
