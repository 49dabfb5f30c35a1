/*
 * Prompts for a password and compares it with the password field the caller fills in, reporting a
 * match through validPassword.
 */
using MilaBex.Core;
using System.Windows;
using System.Windows.Controls;


namespace MilaBex.Client
{
    public partial class chUserCredentials : Window
    {
        public string userName;
        public string password;
        public bool validPassword;

        public chUserCredentials()
        {
            this.Owner = Application.Current.MainWindow;
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(chUserCredentials_Loaded);
        }

        void chUserCredentials_Loaded(object sender, RoutedEventArgs e)
        {
            // The caller sets userName and password before showing the window; the name goes into
            // the title and focus moves to the password box.
            this.Title += " " + userName;
            txtPassword.Focus();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(txtPassword.Password))
                App.ShowWarningMsg(Application.Current.Resources["User_TT_EmptyPassword"].ToString());

            else
            {
                // A match sets validPassword and closes with DialogResult false, so callers learn
                // of success from validPassword; a wrong or empty entry shows a warning and keeps
                // the window open for another try.
                if (txtPassword.Password == password)
                {
                    validPassword = true;
                    this.DialogResult = false;
                }
                else
                    App.ShowWarningMsg(Application.Current.Resources["User_TT_WrongPassword"].ToString());
            }

        }
    }
}
