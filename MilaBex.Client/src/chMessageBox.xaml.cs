/*
 * Shows a modal or modeless message box whose text, icon, optional device image and buttons come
 * from App.customMessage, which the caller fills before showing it. The constructor wires Loaded
 * and Closing. Loaded reads that shared message and makes the needed buttons visible, and each
 * button handler goes through CloseMessage. CloseMessage stores the chosen button in
 * selectedButton and ends the box by DialogResult when it was opened through this class's
 * ShowDialog, or by Close otherwise. Closing marks a box shut without a button as X, so callers
 * read selectedButton, and for Yes and No the dialog result, once it returns.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for chMessageBox.xaml
    /// </summary>
    public partial class chMessageBox : Window
    {
        /// <summary>
        /// The button chosen; X when the box was closed without one.
        /// </summary>
        public SelectedButton selectedButton = SelectedButton.None;

        /// <summary>
        /// DialogResult may be set only on a box opened with ShowDialog. A box opened with Show
        /// is closed directly.
        /// </summary>
        private bool isDialog = false;

        public chMessageBox()
        {
            InitializeComponent();
            // Owner assignment fails when there is no usable main window; the box then opens
            // unowned.
            try
            {
                this.Owner = Application.Current.MainWindow;
            }
            catch (Exception)
            { }
            this.Loaded += new RoutedEventHandler(chMessageBox_Loaded);
            this.Closing += new CancelEventHandler(chMessageBox_Closing);
        }

        /// <summary>
        /// Hides Window.ShowDialog rather than overriding it, so it runs only when called through a
        /// chMessageBox reference. A call through a Window reference leaves isDialog false, and the
        /// buttons then end the box with Close.
        /// </summary>
        public new bool? ShowDialog()
        {
            isDialog = true;
            return base.ShowDialog();
        }

        #region Events
        /// <summary>
        /// The callers fill App.customMessage after creating the box, so it is read here.
        /// </summary>
        private void chMessageBox_Loaded(object sender, RoutedEventArgs e)
        {
            // App.customMessage is read only once, at load, so changes made to it after the box
            // has loaded do not alter this box.
            CustomMessageBox message = App.customMessage;
            txtblkMessage.Text = message.MessageText;
            imgMessageIcon.Source = GetIcon(message.MessageIcon);
            if (!string.IsNullOrEmpty(message.MessageBoxDeviceImage))
            {
                // RelativeOrAbsolute accepts either a relative path or a full URI. A null or empty
                // value skips this block and leaves the image as laid out.
                imgDeviceImage.Source = new BitmapImage(new Uri(message.MessageBoxDeviceImage, UriKind.RelativeOrAbsolute));
                imgDeviceImage.Visibility = Visibility.Visible;
            }

            switch (message.MessageButtons)
            {
                case CustomMessageBox.MessageBoxButtons.YesNo:
                    ShowButtons(btnYes, btnNo);
                    break;
                case CustomMessageBox.MessageBoxButtons.YesNoCancel:
                    ShowButtons(btnYes, btnNo, btnCancel);
                    break;
                case CustomMessageBox.MessageBoxButtons.SaveDontSaveCancel:
                case CustomMessageBox.MessageBoxButtons.SaveDontSaveExit:
                    ShowButtons(btnSave, btnDontSave, btnCancel);
                    break;
                case CustomMessageBox.MessageBoxButtons.OkCancel:
                case CustomMessageBox.MessageBoxButtons.HelperServiceStatus:
                case CustomMessageBox.MessageBoxButtons.DeleteUserOption:
                case CustomMessageBox.MessageBoxButtons.DataTransferOption:
                    ShowButtons(btnOk, btnCancel);
                    break;
                // Ok, Info, HyperLink and the date-issue set show OK alone.
                default:
                    ShowButtons(btnOk);
                    break;
            }
        }

        private void chMessageBox_Closing(object sender, CancelEventArgs e)
        {
            // Example: a dialog closed by its title-bar button has no stored button and no
            // DialogResult, so it becomes X. After Cancel the value stays Cancel, because
            // CloseMessage set it before the close.
            if (selectedButton == SelectedButton.None && DialogResult == null)
                selectedButton = SelectedButton.X;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            CloseMessage(SelectedButton.Ok, true);
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            // Yes and No both store None; on a dialog they are told apart only by the dialog
            // result, true for Yes and false for No.
            CloseMessage(SelectedButton.None, true);
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            CloseMessage(SelectedButton.None, false);
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            CloseMessage(SelectedButton.Save, true);
        }

        private void btnDontSave_Click(object sender, RoutedEventArgs e)
        {
            CloseMessage(SelectedButton.DontSave, false);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            CloseMessage(SelectedButton.Cancel, false);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Only makes buttons visible and never hides any, so the set shown is whatever the layout
        /// already shows plus the buttons named here.
        /// </summary>
        private void ShowButtons(params Button[] buttons)
        {
            foreach (Button button in buttons)
                button.Visibility = Visibility.Visible;
        }

        private void CloseMessage(SelectedButton button, bool result)
        {
            // The button is stored before the box ends, so it is already set when Closing runs.
            selectedButton = button;
            // Setting DialogResult closes a modal window by itself, so Close is called only in the
            // modeless case.
            if (isDialog)
                this.DialogResult = result;
            else
                this.Close();
        }

        /// <summary>
        /// The system's own icons; the help icons show the question mark.
        /// </summary>
        private static BitmapSource GetIcon(CustomMessageBox.MessageBoxIcon messageIcon)
        {
            System.Drawing.Icon icon;
            switch (messageIcon)
            {
                case CustomMessageBox.MessageBoxIcon.None:
                    // None gives no image at all; values not listed below fall back to the
                    // information icon.
                    return null;
                case CustomMessageBox.MessageBoxIcon.Question:
                case CustomMessageBox.MessageBoxIcon.HelpGlucose:
                case CustomMessageBox.MessageBoxIcon.HelpBloodPressure:
                case CustomMessageBox.MessageBoxIcon.HelpIconForErrorMessagesTransfer:
                    icon = System.Drawing.SystemIcons.Question;
                    break;
                case CustomMessageBox.MessageBoxIcon.Warning:
                case CustomMessageBox.MessageBoxIcon.DataTransferExit:
                    icon = System.Drawing.SystemIcons.Warning;
                    break;
                case CustomMessageBox.MessageBoxIcon.Error:
                case CustomMessageBox.MessageBoxIcon.DataTransferError:
                    icon = System.Drawing.SystemIcons.Error;
                    break;
                default:
                    icon = System.Drawing.SystemIcons.Information;
                    break;
            }
            // Int32Rect.Empty takes the whole icon, and the empty size options keep its own size.
            return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }
        #endregion
    }
}
