/*
 * Lets the user install a missing device driver from a known path and shows the install status.
 * Callers fill the public driverInfo field and call SetControlsAndTheirValues to show the
 * localized device names and the driver path. Loaded sets the status to not installed. The install
 * button runs the installer elevated and waits for it to exit. Success is then decided only by
 * asking HelperMethods whether the named driver is now installed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using MilaBex.Core;
using static MilaBex.Core.Enums;
using MilaBex.Service;

using MilaBex.Core.Entity;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucMissingDriverInfo.xaml
    /// </summary>
    public partial class ucMissingDriverInfo : UserControl
    {
        #region Constructor
        /// <summary>
        /// Must be set by the caller before SetControlsAndTheirValues or the install button is
        /// used; its DeviceName entries are resource keys, not display text.
        /// </summary>
        public DriverInformation driverInfo = new DriverInformation();
        public ucMissingDriverInfo()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(ucMissingDriverInfo_Loaded);
        }
        #endregion

        #region Events
        //Event to show the initial driver installation status
        private void ucMissingDriverInfo_Loaded(object sender, RoutedEventArgs e)
        {
            txtblkInstallationStatus.Text = Application.Current.Resources["MissingDriverInfo_DriverStatus_NotInstalled"].ToString();
        }

        private void btnInstall_Click(object sender, RoutedEventArgs e)
        {
            txtblkInstallationStatus.Text = Application.Current.Resources["MissingDriverInfo_DriverStatus_Installing"].ToString();
            // InstallDriver runs on the UI thread and waits for the installer to exit, so the
            // control does not respond until then.
            InstallDriver();
        }
        #endregion
        #region MEthods
        public void SetControlsAndTheirValues()
        {
            String deviceName = string.Empty;
            // Joins the localized text for each key with ", ", adding the separator only once some
            // text has been collected; keys A and B give "textA, textB". A key with no resource
            // makes the indexer return null, and ToString then throws.
            foreach (string temp in driverInfo.DeviceName)
            {
                if (!string.IsNullOrEmpty(deviceName))
                    deviceName += ", ";

                deviceName += Application.Current.Resources[temp].ToString();
            }

            txtblkDeviceName.Text = deviceName;
            txtblkDriverPath.Text = driverInfo.DriverPath;
        }

        private void InstallDriver()
        {
            // A missing installer file skips the process and shows the not-installed status with a
            // warning.
            if (File.Exists(driverInfo.DriverPath))
            {
                App.ShowHideBusyIndicator(true);
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = driverInfo.DriverPath;
                
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.CreateNoWindow = true;
                // The runas verb asks Windows to start the installer elevated, which may show a
                // consent prompt.
                startInfo.Verb = "runas";
                int exitCode;

                // Start the process with the info we specified.
                // Call WaitForExit and then the using statement will close.
                try
                {
                    // Any exception from starting or waiting, such as when elevation is declined,
                    // is ignored; the outcome shown depends only on the driver check below.
                    using (Process exeProcess = Process.Start(startInfo))
                    {
                        exeProcess.WaitForExit();
                        exitCode = exeProcess.ExitCode;
                    }
                }
                catch (Exception)
                {
                }
                App.ShowHideBusyIndicator(false);
                // Installation is judged by querying for the driver name, so a driver that was
                // already present also counts as success.
                bool IsInstalled = HelperMethods.CheckIfDeviceDriversInstalled(driverInfo.DriverName);

                if (IsInstalled)
                {
                    txtblkInstallationStatus.Text = Application.Current.Resources["MissingDriverInfo_DriverStatus_Installed"].ToString();                    
                    App.ShowOkMsg(Application.Current.Resources["MissingDriverInfo_DriverStatus_InstallationSuccessMessage"].ToString());
                }
                else
                {
                    txtblkInstallationStatus.Text = Application.Current.Resources["MissingDriverInfo_DriverStatus_InstallationFailed"].ToString();
                    // The "[val1]" placeholder in the resource text is replaced by a line break.
                    App.ShowErrorMsg(Application.Current.Resources["MissingDriverInfo_DriverStatus_InstallationFailedMessage"].ToString().Replace("[val1]", Environment.NewLine), "");
                }
            }
            else
            {
                txtblkInstallationStatus.Text = Application.Current.Resources["MissingDriverInfo_DriverStatus_NotInstalled"].ToString();
                App.ShowWarningMsg(Application.Current.Resources["MissingDriverInfo_NoDriverFound"].ToString());
            }
        }
        #endregion
    }
}
