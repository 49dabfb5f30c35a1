using System.Windows;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for MessageBoxTest.xaml
    /// </summary>
    public partial class MessageBoxTest : Window
    {
        /// <summary>
        /// Asks whether to download a new version. App.CheckForApplicationUpdate shows it from the
        /// update-check thread, so it has no owner.
        /// </summary>
        public MessageBoxTest()
        {
            InitializeComponent();
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
