/*
 * A WPF user control that displays one device: its image, its localized name, and either a unit or
 * a user-on-device line. Clicking the image stores the device in the shared
 * GeneralDeclaration.selectedDataTransferDevice and then closes the hosting dialog by walking up
 * the visual tree. The host must assign userDevice before calling DisplayDevice.
 */
using MilaBex.Core;
using static MilaBex.Core.Enums;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucDeviceForDataTransfer.xaml
    /// </summary>
    public partial class ucDeviceForDataTransfer : UserControl
    {
        /// <summary>
        /// Assigned by the host; DisplayDevice does nothing while it is null, and the click handler
        /// publishes it as the selection.
        /// </summary>
        public MilaBex.Core.Entity.UserDevices userDevice;

        public ucDeviceForDataTransfer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Image device Click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imgDeviceImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //Assign the device which was selected
            GeneralDeclaration.selectedDataTransferDevice = new Core.Entity.UserDevices();
            // The global ends up referring to this same object, or to null if none was assigned.
            GeneralDeclaration.selectedDataTransferDevice = userDevice;

            // The selection is stored before closing, so it is already in place when the dialog
            // returns.
            FindAndCloseParentWindow(this);
        }

        /// <summary>
        /// Find and close the Parent Window of this UserControl
        /// </summary>
        /// <param name="child"></param>
        public void FindAndCloseParentWindow(DependencyObject child)
        {
            // Recurses one visual parent per call until it reaches a Window.
            DependencyObject parent = VisualTreeHelper.GetParent(child);

            Window window = parent as Window;
            if (window != null)
                window.DialogResult = false;
            else
                FindAndCloseParentWindow(parent);
        }

        /// <summary>
        /// Display device details
        /// </summary>
        public void DisplayDevice()
        {
            if (userDevice != null)
            {
                // For example, an ImageName of "Scale" gives "/Images/Devices/Scale_Medium.png".
                imgDeviceImage.Source = new BitmapImage(new Uri("/Images/Devices/" + userDevice.ImageName + "_Medium.png", UriKind.Relative));
                // DeviceName is used as a resource key, so the text shown is the localized
                // resource rather than the raw name.
                txtblkDeviceName.Text = Application.Current.Resources[userDevice.DeviceName].ToString();

                //HINT - check for the devic unit vs user-on-device
                if (userDevice.DeviceClassId == Convert.ToInt32(DeviceClassName.DiagnosticScaleMonitor))
                {
                    // Hidden, unlike Collapsed, keeps the layout space of the unused text block.
                    txtblkDeviceUnit.Visibility = Visibility.Visible;
                    txtblkUserOnDevice.Visibility = Visibility.Hidden;
                    // Underscores become slashes, so "kg_m2" is shown as "kg/m2".
                    txtblkDeviceUnit.Text = userDevice.Unit.Replace("_", "/");
                }
                else if(userDevice.DeviceClassId == Convert.ToInt32(DeviceClassName.Pulse))
                {
                    txtblkDeviceUnit.Visibility = Visibility.Hidden;
                    txtblkUserOnDevice.Visibility = Visibility.Hidden;
                }
                else
                {
                    txtblkDeviceUnit.Visibility = Visibility.Hidden;
                    txtblkUserOnDevice.Visibility = Visibility.Visible;
                    // A UserOnDevice of 2 shows "2. " followed by the localized label.
                    txtblkUserOnDevice.Text = userDevice.UserOnDevice + ". " + Application.Current.Resources["User_TB_UserOnDevice"].ToString();
                }
            }
        }
    }
}
