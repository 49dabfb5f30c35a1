using MilaBex.Core;
using static MilaBex.Core.Enums;
using MilaBex.Service;
using System.Windows;
using System.Windows.Controls;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for chEvmeriaConnect.xaml
    /// </summary>
    public partial class chEvmeriaConnect : Window
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="chEvmeriaConnect"/> class.
        /// </summary>
        public chEvmeriaConnect()
        {
            InitializeComponent();
            // The main window is set as owner so the window opens centred on it, as the XAML asks.
            Owner = Application.Current.MainWindow;
            Loaded += chEvmeriaConnect_Loaded;
        }
        #endregion
        #region Events

        /// <summary>
        /// To implement chbeurerconnect_Loaded event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        void chEvmeriaConnect_Loaded(object sender, RoutedEventArgs e)
        {
            // The info text is read from application resources on load, so it follows the language
            // resources in use.
            txtblkDetails.Text = Application.Current.Resources["EvmeriaConnect_TB_Info"].ToString();
        }

        #endregion
    }
}
