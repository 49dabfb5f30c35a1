/*
 * Window that makes the application's main window its owner before its XAML content is built.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace MilaBex.Client
{
    public partial class chPulseOxiInfo : Window
    {

        public chPulseOxiInfo()
        {
            Owner = App.Current.MainWindow;
            InitializeComponent();
        }
    }
}
