/*
 * Shows modal Windows Forms message boxes captioned with applicationTitle, one method per button
 * and icon set; the yes/no helper turns the dialog result into a bool, while the yes/no/cancel
 * helper returns the raw DialogResult.
 */
using System.Windows.Forms;
namespace MilaBex.Core
{
    public static class clsShowMsg
    {
        static DialogResult dlgResVal;
        /// <summary>
        /// Assigned once when the class initializes; being public, callers can reassign it to
        /// change the caption of every later dialog.
        /// </summary>
        public static string applicationTitle = GeneralDeclaration.applicationTitle;
        public static bool ShowYesNoMsg(string strMsgVal)
        {
            // Button2 makes No the default, so pressing Enter declines.
            dlgResVal = MessageBox.Show(strMsgVal, applicationTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            return dlgResVal == DialogResult.Yes;
        }
        public static void ShowOkMsg(string strMsgVal)
        {
            MessageBox.Show(strMsgVal, applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
        public static void ShowWarningMsg(string strMsgVal)
        {
            MessageBox.Show(strMsgVal, applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
        public static void ShowErrorMsg(string strMsgVal)
        {
            MessageBox.Show(strMsgVal, applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        public static DialogResult ShowYesNoCancelMsg(string strMsgVal)
        {
            return MessageBox.Show(strMsgVal, applicationTitle, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

        }
    }
}
