/*
 * Window that only loads its XAML and sets the application's main window as its owner.
 */
using System.Windows;
using System.Windows.Controls;

using MilaBex.Core;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for chHealthVault.xaml
    /// </summary>
    public partial class chHealthVault : Window
    {
        public chHealthVault()
        {
            InitializeComponent();
            this.Owner = App.Current.MainWindow;
        }
    }
}
