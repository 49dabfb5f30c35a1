/*
 * Dialog for adding or changing the selected patient's password. The caller sets windowType, and
 * for Update also oldPassword, before showing it. Loaded clears the boxes and shows the
 * old-password row only in Update mode. Save runs ValidatePassword, where an empty result means
 * valid. On success it stores the new password in password, sets passwordChanged, and writes the
 * password through PatientService when a patient is selected. DialogResult is set to false on
 * every path, so the caller must check passwordChanged.
 */
using MilaBex.Core;
using static MilaBex.Core.Enums;
using MilaBex.Service;
using System;
using System.Windows;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for chUserSecurity.xaml
    /// </summary>
    public partial class chUserSecurity : Window
    {
        #region Properties
        /// <summary>
        /// Read in the Loaded handler, so it must be assigned before the window is shown.
        /// </summary>
        public SecurityMode windowType;
        public string password;
        public bool passwordChanged;
        /// <summary>
        /// Expected current password; in Update mode the old-password box must match it exactly,
        /// case-sensitively.
        /// </summary>
        public string oldPassword;
        #endregion
        #region Constructor
        /// <summary>
        /// Constructor to initialize the child window
        /// </summary>
        public chUserSecurity()
        {
            this.Owner = Application.Current.MainWindow;
            InitializeComponent();
            // Loading is deferred to the Loaded event so windowType, set after construction, is
            // already known.
            this.Loaded += new RoutedEventHandler(chUserSecurity_Loaded);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Load the screen as per the selection made in Parent window
        /// </summary>
        /// <param name="sender">Control Object</param>
        /// <param name="e">Event Data</param>
        private void chUserSecurity_Loaded(object sender, RoutedEventArgs e)
        {
            // Boxes are cleared on every load, so no earlier entry survives reopening.
            this.ClearControls();
            if (this.windowType == SecurityMode.Add)
            {
                this.txtNewPassword.Focus();
                this.Title = Application.Current.Resources["User_WT_AddSecurity"].ToString();
            }
            else
            {
                // Only Update mode makes the old-password row visible; in Add mode its visibility
                // is left as the XAML defines it.
                brdlblOldPassword.Visibility = Visibility.Visible;
                brdtxtOldPassword.Visibility = Visibility.Visible;
                this.txtOldPassword.Focus();
                this.Title = Application.Current.Resources["User_WT_UpdateSecurity"].ToString();
            }
        }

        /// <summary>
        /// Close the child window
        /// </summary>
        /// <param name="sender">Control Object</param>
        /// <param name="e">Event Data</param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Save the data after validating the values
        /// </summary>
        /// <param name="sender">Control Object</param>
        /// <param name="e">Event Data</param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // The device combo index is captured before any message box, and a -1 selection is
            // reapplied at the end on both the valid and invalid paths.
            int currentIndex = App.ucHeader.cmbUserDevices.SelectedIndex;
            string _message = this.ValidatePassword();
            if (string.IsNullOrEmpty(_message))
            {
                this.password = this.txtNewPassword.Password;
                this.passwordChanged = true;
                if (this.windowType == SecurityMode.Update)
                {
                    if (string.IsNullOrEmpty(this.password))
                    {
                        bool isDeleteConfirmed = App.ShowYesNoMsg(Application.Current.Resources["User_ConfirmEmptyPassword"].ToString(), string.Empty);
                        if (!isDeleteConfirmed)
                        {
                            this.passwordChanged = false;
                            return;
                        }
                    }
                }
                // The database is updated only when a patient id is positive and the patient combo
                // has a selection. Otherwise the password stays only in the password field, yet
                // the success message is still shown.
                if (GeneralDeclaration.currentSelectedPatientId > 0 && App.ucHeader.cmbPatientName.SelectedIndex != -1)
                {
                    PatientService ps = new PatientService();
                    ps.UpdatePatientPassword(GeneralDeclaration.currentSelectedPatientId, this.password);
                }
                App.ShowOkMsg(Application.Current.Resources["User_SavePasswordSuccess"].ToString());
                // False even after a successful save; passwordChanged tells the caller the
                // outcome.
                this.DialogResult = false;
            }
            else
            {
                App.ShowWarningMsg(_message);
            }
            if (currentIndex == -1)
            {
                App.ucHeader.cmbUserDevices.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Validate the currnt user security data
        /// </summary>
        /// <returns>Error message if the values are invalid</returns>
        private string ValidatePassword()
        {
            // Builds one message. Each empty required box adds its label on its own line, and any
            // such line puts the FieldsRequired heading first. Mismatch messages are appended
            // afterwards. For example, Update mode with old empty, new "a" and confirm "b" gives
            // the heading, the old-password label, then the mismatch text.
            string errorMessage = string.Empty;
            string oldpassword = this.txtOldPassword.Password;
            string newpassword = this.txtNewPassword.Password;
            string cnfrmpassword = this.txtCnfrmPassword.Password;

            if (this.windowType == SecurityMode.Update)
            {
                if (string.IsNullOrEmpty(oldpassword))
                {
                    errorMessage += this.txtblkOldPassword.Text + "\n";
                }
            }

            if (string.IsNullOrEmpty(newpassword))
            {
                errorMessage += this.txtblkNewPassword.Text + "\n";
            }

            if (string.IsNullOrEmpty(cnfrmpassword))
            {
                errorMessage += this.txtblkCnfrmPassword.Text + "\n";
            }
            if (!string.IsNullOrEmpty(errorMessage))
            {
                errorMessage = Application.Current.Resources["FieldsRequired"] + Environment.NewLine + errorMessage;
            }

            // The old-password comparison is skipped when that box is empty, so an empty box
            // reports only as missing.
            if (this.windowType == SecurityMode.Update && !string.IsNullOrEmpty(oldpassword))
            {
                if (oldpassword != this.oldPassword)
                {
                    errorMessage += Application.Current.Resources["User_OldPasswordMismatch"] + "\n";
                }
            }

            // New and confirm are compared only when both are filled, so an empty box never also
            // triggers a mismatch.
            if (!string.IsNullOrEmpty(this.txtNewPassword.Password) && !string.IsNullOrEmpty(this.txtCnfrmPassword.Password))
            {
                if (newpassword != cnfrmpassword)
                {
                    errorMessage += Application.Current.Resources["User_PasswordMismatch"];
                }
            }

            return errorMessage;
        }

        /// <summary>
        /// Clear the password controls of this window
        /// </summary>
        private void ClearControls()
        {
            this.txtOldPassword.Clear();
            this.txtNewPassword.Clear();
            this.txtCnfrmPassword.Clear();
        }
        #endregion
    }
}
