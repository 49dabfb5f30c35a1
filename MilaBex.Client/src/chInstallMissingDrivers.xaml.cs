/*
 * Lists missing drivers in a grid, one ucMissingDriverInfo control per row. The caller fills
 * missingDrivers and then calls FillData. While this dialog is loaded, the shared
 * App.busyIndicator points at its own indicator. Closing points it back at the main window's
 * indicator.
 */
using System.Collections.Generic;
using System.Windows;
using Telerik.Windows.Controls;
using System.ComponentModel;
using System.Windows.Controls;
using MilaBex.Core;
using MilaBex.Service;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Windows.Threading;
using MilaBex.Core.Entity;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for chInstallMissingDrivers.xaml
    /// </summary>
    public partial class chInstallMissingDrivers : Window
    {
        public List<DriverInformation> missingDrivers = new List<DriverInformation>();
        public chInstallMissingDrivers()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            Loaded += chInstallMissingDrivers_Loaded;
            Closing += chInstallMissingDrivers_Closing;
        }

        void chInstallMissingDrivers_Loaded(object sender, RoutedEventArgs e)
        {
            // Redirects the shared indicator so code that uses App.busyIndicator shows its state
            // in this dialog.
            App.busyIndicator = driverInstallerBusyIndicator;
        }

        void chInstallMissingDrivers_Closing(object sender, CancelEventArgs e)
        {
            // Restores the main window's indicator so later busy states appear there again.
            App.busyIndicator = App.mainWindow.busyIndicator;
        }

        public void FillData()
        {
            int i = 0;
            foreach(DriverInformation drvr in missingDrivers)
            {
                RowDefinition rowDefintion= new RowDefinition();
                rowDefintion.Height = new GridLength();
                gdmissingDriversDetails.RowDefinitions.Add(rowDefintion);

                ucMissingDriverInfo missingdriverInfoControl = new ucMissingDriverInfo();
                // The control receives its driver before SetControlsAndTheirValues runs, because
                // that method fills its controls from driverInfo.
                missingdriverInfoControl.driverInfo = drvr;
                missingdriverInfoControl.SetControlsAndTheirValues();

                // i follows the row just added: with an empty grid the first driver lands in row
                // 0, the second in row 1, and so on, all in column 0.
                Grid.SetRow(missingdriverInfoControl, i);
                Grid.SetColumn(missingdriverInfoControl, 0);
                gdmissingDriversDetails.Children.Add(missingdriverInfoControl);
                i++;
            }
        }
    }
}
