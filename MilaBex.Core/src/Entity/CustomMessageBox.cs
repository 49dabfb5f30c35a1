/*
 * Describes one message box to show: its text, an icon kind, a button set, and a device icon and
 * image. The two nested enums list the icon and button choices, and some of their names are
 * aliases sharing another member's value.
 */
namespace MilaBex.Core.Entity
{
    public class CustomMessageBox
    {
        /// <summary>
        /// Members without an explicit value keep counting from the one before, so HelpGlucose
        /// comes right after DataTransferExit. Info equals Information, so one switch cannot list
        /// both as cases.
        /// </summary>
        public enum MessageBoxIcon
        {
            Question,
            Information,
            Error,
            None,
            Warning,
            DataTransferError,
            DataTransferExit,
            // Names the other parts use. A name that stands for a member above takes its value.
            HelpGlucose, HelpBloodPressure, HelpIconForErrorMessagesTransfer, Info = Information
        };

        /// <summary>
        /// OK_Cancel equals OkCancel and OkHyperLink equals HyperLink, while SaveDontSaveCancel
        /// takes the value after HyperLink. Inserting a member earlier shifts every later unvalued
        /// name.
        /// </summary>
        public enum MessageBoxButtons
        {
            Ok,
            YesNo,
            YesNoCancel,
            OkCancel,
            SaveDontSaveExit,
            Info,
            DeleteUserOption,
            DataTransferDateIssue,
            HyperLink,
            // Names the other parts use. A name that stands for a member above takes its value.
            SaveDontSaveCancel, HelperServiceStatus, DataTransferOption, OK_Cancel = OkCancel, OkHyperLink = HyperLink
        }

        private Enums.Devices _MessageBoxDeviceIcon;
        private string _MessageBoxDeviceImage;
        private string _MessageText;
        private MessageBoxIcon _MessageIcon;
        private MessageBoxButtons _MessageButtons;

        public Enums.Devices MessageBoxDeviceIcon
        {
            get { return _MessageBoxDeviceIcon; }
            set { _MessageBoxDeviceIcon = value; }
        }

        public string MessageBoxDeviceImage
        {
            get { return _MessageBoxDeviceImage; }
            set { _MessageBoxDeviceImage = value; }
        }

        public string MessageText
        {
            get { return _MessageText; }
            set { _MessageText = value; }
        }

        public MessageBoxIcon MessageIcon
        {
            get { return _MessageIcon; }
            set { _MessageIcon = value; }
        }

        public MessageBoxButtons MessageButtons
        {
            get { return _MessageButtons; }
            set { _MessageButtons = value; }
        }
    }
}
