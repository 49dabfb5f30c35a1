/*
 * Device-selection window that groups the current user's registered devices by device class. On
 * load it orders the user's devices by Sequence and takes their distinct class IDs. It compares
 * each ID with GeneralDeclaration.CurrentSelectedDeviceClassName, converted to int. The matching
 * class fills grdDeviceModule1, and other classes fill modules 2 to 5 in turn. Each module gets a
 * header from GetDeviceClassName and a two-column grid of ucDeviceForDataTransfer controls built
 * by DisplayUserDevices.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;

using MilaBex.Core.Entity;
using MilaBex.Client.HelperClasses;
using MilaBex.Core;
using static MilaBex.Core.Enums;


namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for chDeviceSelection.xaml
    /// </summary>
    public partial class chDeviceSelection : Window
    {
        public chDeviceSelection()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(chDeviceSelection_Loaded);
            this.Owner = App.Current.MainWindow;
        }

        #region Events

        private void chDeviceSelection_Loaded(object sender, RoutedEventArgs e)
        {
            List<int?> deviceClassId = new List<int?>();
            // Ordering by Sequence before Distinct lists class IDs in the order of each class's
            // first device by Sequence. That order decides which module each other class lands in.
            deviceClassId = GeneralDeclaration.UserDevicesForCurrentUser.OrderBy(d => d.Sequence).ToList().Select(d => d.DeviceClassId).Distinct().ToList();


            // Counts the classes other than the selected one. Zero hides the whole other-devices
            // area, exactly two reveals grdDeviceClass3, and more than two reveals grids 3 to 5. A
            // count of one leaves the XAML defaults untouched. Example: classes {1, 2, 3} with 1
            // selected gives a count of two, so grdDeviceClass3 is shown.
            if (deviceClassId.Where(d => d != Convert.ToInt32(GeneralDeclaration.CurrentSelectedDeviceClassName)).ToList().Count == 0)
                grdOtherDevices.Visibility = Visibility.Collapsed;
            else if (deviceClassId.Where(d => d != Convert.ToInt32(GeneralDeclaration.CurrentSelectedDeviceClassName)).ToList().Count == 2)
                grdDeviceClass3.Visibility = Visibility.Visible;
            else if (deviceClassId.Where(d => d != Convert.ToInt32(GeneralDeclaration.CurrentSelectedDeviceClassName)).ToList().Count > 2)
            {
                grdDeviceClass3.Visibility = Visibility.Visible;
                grdDeviceClass4.Visibility = Visibility.Visible;
                grdDeviceClass5.Visibility = Visibility.Visible;
            }

            if (deviceClassId.Contains(Convert.ToInt32(GeneralDeclaration.CurrentSelectedDeviceClassName)))
            {
                grdDeviceModule1.Visibility = Visibility.Visible;
                txtblkNoDevices.Visibility = Visibility.Collapsed;
            }
            else
            {
                // With no devices of the selected class, the header is still set so the no-devices
                // text names the class.
                grdDeviceModule1.Visibility = Visibility.Collapsed;
                
                txtblkNoDevices.Visibility = Visibility.Visible;
                txtblkCurrentSelectedDeviceClass.Text = GetDeviceClassName(Convert.ToInt32(GeneralDeclaration.CurrentSelectedDeviceClassName));
                // On the US cloud, the blood glucose class swaps the generic no-devices text for a
                // separate no-devices-available message.
                if (GeneralDeclaration.isUSCloud)
                {
                    int temp = Convert.ToInt32(GeneralDeclaration.CurrentSelectedDeviceClassName);
                    if (temp == Convert.ToInt32(DeviceClassName.BloodGlucoseMonitor))
                    {
                        txtblkNoDevicesAvailable.Visibility = Visibility.Visible;
                        txtblkNoDevices.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        txtblkNoDevicesAvailable.Visibility = Visibility.Collapsed;
                    }
                }
            }

            List<UserDevices> devices = new List<UserDevices>();
            int iSequence = 0;
            // iSequence counts the other classes already placed. The first goes to module 2, the
            // second to 3, the third to 4 and the fourth to 5. A null class ID converts to 0 here.
            foreach (int? deviceClassId1 in deviceClassId)
            {
                devices = new List<UserDevices>();
                devices = GeneralDeclaration.UserDevicesForCurrentUser.Where(d => d.DeviceClassId == deviceClassId1).ToList();
                // The selected class goes to module 1 no matter where it falls in the ordered
                // list, and it does not advance iSequence.
                if (Convert.ToInt32(deviceClassId1) == Convert.ToInt32(GeneralDeclaration.CurrentSelectedDeviceClassName))
                {
                    txtblkCurrentSelectedDeviceClass.Text = GetDeviceClassName(Convert.ToInt32(deviceClassId1));
                    DisplayUserDevices(grdDeviceModule1, devices);
                }
                else if (Convert.ToInt32(deviceClassId1) != Convert.ToInt32(GeneralDeclaration.CurrentSelectedDeviceClassName) && iSequence == 0)
                {
                    txtblkDeviceModule2.Text = GetDeviceClassName(Convert.ToInt32(deviceClassId1));
                    DisplayUserDevices(grdDeviceModule2, devices);
                    iSequence++;
                }
                else if (Convert.ToInt32(deviceClassId1) != Convert.ToInt32(GeneralDeclaration.CurrentSelectedDeviceClassName) && iSequence == 1)
                {
                    txtblkDeviceModule3.Text = GetDeviceClassName(Convert.ToInt32(deviceClassId1));
                    DisplayUserDevices(grdDeviceModule3, devices);
                    iSequence++;
                }
                else if (Convert.ToInt32(deviceClassId1) != Convert.ToInt32(GeneralDeclaration.CurrentSelectedDeviceClassName) && iSequence == 2)
                {
                    txtblkDeviceModule4.Text = GetDeviceClassName(Convert.ToInt32(deviceClassId1));
                    DisplayUserDevices(grdDeviceModule4, devices);
                    iSequence++;
                }
                else if (Convert.ToInt32(deviceClassId1) != Convert.ToInt32(GeneralDeclaration.CurrentSelectedDeviceClassName) && iSequence == 3)
                {
                    txtblkDeviceModule5.Text = GetDeviceClassName(Convert.ToInt32(deviceClassId1));
                    DisplayUserDevices(grdDeviceModule5, devices);
                }
            }
        }

        /// <summary>
        /// Lays devices out alphabetically by DeviceName, two per row. A row is appended whenever
        /// column is 0, so row is one past the current index. Example: three devices land at (row
        /// 0, col 0), (0, 1) and (1, 0), using two new rows. Rows are added to whatever the grid
        /// already holds.
        /// </summary>
        private void DisplayUserDevices(Grid grid, List<UserDevices> devices)
        {
            int row = 0;
            int column = 0;

            foreach (UserDevices userDevice in devices.OrderBy(d => d.DeviceName))
            {
                if (column % 2 == 0)
                {
                    RowDefinition rowsdef = new RowDefinition();
                    // A default GridLength is Auto, so each row sizes to its device control.
                    rowsdef.Height = new GridLength();
                    grid.RowDefinitions.Add(rowsdef);
                    row++;
                }

                ucDeviceForDataTransfer deviceUC = new ucDeviceForDataTransfer();
                // userDevice must be assigned before DisplayDevice, which renders that device.
                deviceUC.userDevice = userDevice;
                deviceUC.DisplayDevice();
                Grid.SetRow(deviceUC, row - 1);
                Grid.SetColumn(deviceUC, column);
                grid.Children.Add(deviceUC);

                // Column alternates 0, 1, 0, 1, which drives the new-row check above.
                if (column == 1)
                    column = 0;
                else
                    column++;
            }
        }

        /// <summary>
        /// Maps a class ID to its localized heading from the application resources. Any unmapped
        /// ID, including 0 from a null class, yields an empty string.
        /// </summary>
        private string GetDeviceClassName(int deviceClassId)
        {
            if (deviceClassId == Convert.ToInt32(DeviceClassName.BloodPressureMonitor))
                return App.Current.Resources["DeviceSelection_TB_BPDevices"].ToString();
            else if (deviceClassId == Convert.ToInt32(DeviceClassName.DiagnosticScaleMonitor))
                return App.Current.Resources["DeviceSelection_TB_ScaleDevices"].ToString();
            else if (deviceClassId == Convert.ToInt32(DeviceClassName.BloodGlucoseMonitor))
                return App.Current.Resources["DeviceSelection_TB_GlucoseDevices"].ToString();
            else if (deviceClassId == Convert.ToInt32(DeviceClassName.ActivitySensor))
                return App.Current.Resources["DeviceSelection_TB_ActivitySensorDevices"].ToString();
            else if (deviceClassId == Convert.ToInt32(DeviceClassName.PulseOximeter))
                return App.Current.Resources["DeviceSelection_TB_PulseOxiMeterDevices"].ToString();
            else
                return string.Empty;
        }
        #endregion
    }
}
