/*
 * Asks whether the user already has a cloud account, stores the answer in
 * GeneralDeclaration.IsAlreadyCloudUser, and closes with DialogResult true to proceed or false to
 * cancel.
 */
using MilaBex.Core;
using System.Windows;
using System.Windows.Controls;


namespace MilaBex.Client
{
    public partial class chSignupToCloud : Window
    {
        public string userName;
        public string password;
        public bool validPassword;

        public chSignupToCloud()
        {
            this.Owner = Application.Current.MainWindow;
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(chSignupToCloud_Loaded);
            // The shared flag is reset on construction, so Cancel leaves it false.
            GeneralDeclaration.IsAlreadyCloudUser = false;
        }

        void chSignupToCloud_Loaded(object sender, RoutedEventArgs e)
        {
            // The caller sets userName before the window loads; it is appended to the title.
            this.Title += " " + userName;

        }

        private void btnProceed_Click(object sender, RoutedEventArgs e)
        {
            if (rdAlreadyCloudUser.IsChecked.Value)
                GeneralDeclaration.IsAlreadyCloudUser = true;
            else
                GeneralDeclaration.IsAlreadyCloudUser = false;
            this.DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

    }
}
