using System.Windows;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for chInformation.xaml
    /// </summary>
    public partial class chInformation : Window
    {
        /// <summary>
        /// The WHO blood pressure grades, opened from the WHO buttons of the BP analysis and list.
        /// </summary>
        public chInformation()
        {
            Owner = Application.Current.MainWindow;
            InitializeComponent();
        }
    }
}
