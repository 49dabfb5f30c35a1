/*
 * A modal dialog whose only output is DialogResult: OK returns true when the shift-to-next-day
 * option is checked and false otherwise, while Cancel always returns false.
 */
using System.Windows;

namespace MilaBex.Client.Modules.Common
{
    /// <summary>
    /// Interaction logic for chDataTransferDateIssue.xaml
    /// </summary>
    public partial class chDataTransferDateIssue : Window
    {
        public chDataTransferDateIssue()
        {
            // Owner is set first, so the dialog stays above the main window.
            Owner = Application.Current.MainWindow;
            InitializeComponent();
            Loaded += chDataTransferDateIssue_Loaded;
        }
        void chDataTransferDateIssue_Loaded(object sender, RoutedEventArgs e)
        {

        }
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so .Value relies on the radio button holding true or
            // false here.
            if (rbShiftToNextDay.IsChecked.Value)
            {
                this.DialogResult = true;
            }
            else
            {
                this.DialogResult = false;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
