/*
 * Home screen control that lists the current user's selected devices under each device group and
 * opens the matching device page when a group button is clicked. When it loads, it registers
 * itself in App.homePage, marks the home page as the current tab category, hides the header icons,
 * fills the device-name labels and, if automatic update checks are set, starts the update check on
 * its own thread. A click reads the button's Tag as a DeviceClassName and picks a tab control and
 * header combo index. It then either navigates or, for the scale, redirects to the user profile.
 * State is shared through static members of App and GeneralDeclaration.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MilaBex.Client.HelperClasses;
using System.Net.Http;
using System.Net.Http.Headers;
using MilaBex.Core.Entity;
using MilaBex.Core;
using MilaBex.Client.Modules.Common;
using Telerik.Windows.Controls;
using System.Threading;
using Newtonsoft.Json;
using Microsoft.Win32;
using System.Windows.Threading;
using static MilaBex.Core.Enums;
using System.Windows.Controls.Primitives;
using Evmeria.Evmeria.RemoveHVCertificate;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucHomePage.xaml
    /// </summary>
    public partial class ucHomePage : UserControl
    {
        bool handleSelection = true;
        MilaBex.Service.PatientService patientService;
        public MilaBex.Core.Entity.Patient patientDetailsObj = null;
        public chUserCredentials userCredentials;

        public ucHomePage()
        {
            MilaBex.Core.HelperMethods.WriteLog("ucHomePage start");
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(ucHomePage_Loaded);
            MilaBex.Core.HelperMethods.WriteLog("ucHomePage end");
        }

        private void ucHomePage_Loaded(object sender, RoutedEventArgs e)
        {
            HelperMethods.WriteLog("ucHomePage_Loaded start");
            try
            {
                // Only the first instance that loads is kept as App.homePage, so later instances
                // never replace it.
                if (App.homePage == null)
                    App.homePage = sender as ucHomePage;

                App.ShowHideDateRange(true);
                GeneralDeclaration.currentSelectedTabCategory = TabControlCatagory.HomePage;
                App.ucHeader.ShowHideIcons(false);
                FillUserDeviceDetails();
                if (GeneralDeclaration.settings.IsAutomaticUpdateCheck)
                {
                    // SetApartmentState must run before Start, or it throws. An STA apartment is
                    // what WPF needs for any window the update check may show.
                    App.updateCheckThread = new Thread(App.CheckForApplicationUpdate);
                    App.updateCheckThread.SetApartmentState(ApartmentState.STA);
                    App.updateCheckThread.Start();
                }
            }
            catch (Exception ex)
            {
                // Any failure in the steps above is passed to HandleError, and the end log line is
                // still written.
                GeneralMethods.HandleError(ex);
            }
            HelperMethods.WriteLog("ucHomePage_Loaded end");
        }

        /// <summary>
        /// this method navigates to the page of the device group whose button was clicked
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button clickedBtn = sender as Button;
            string tag = clickedBtn.Tag.ToString();
            UserControl uc = new UserControl();
            bool statusFlag = true;

            // The Tag must parse as a DeviceClassName, or Enum.Parse throws; this call has no try
            // block around it.
            GeneralDeclaration.CurrentSelectedDeviceClassName = (DeviceClassName)Enum.Parse(typeof(DeviceClassName), clickedBtn.Tag.ToString());

            switch (GeneralDeclaration.CurrentSelectedDeviceClassName)
            {
                // Each case sets the header combo to a fixed index. For example,
                // BloodGlucoseMonitor gives ucGlucoseTabControl with index 2, and Temperature
                // takes its index from DeviceDropDownIndex.
                case DeviceClassName.BloodPressureMonitor:
                    uc = new ucTabControls();
                    App.ucHeader.cmbUserDevices.SelectedIndex = 0;
                    break;
                case DeviceClassName.BloodGlucoseMonitor:
                    uc = new ucGlucoseTabControl();
                    App.ucHeader.cmbUserDevices.SelectedIndex = 2;
                    break;
                case DeviceClassName.DiagnosticScaleMonitor:
                    // If the height and age check fails, statusFlag turns false and the
                    // placeholder UserControl is never shown.
                    if (GeneralMethods.CheckForValidHeightAndAge())
                    {
                        uc = new ucScaleTabControl();
                        App.ucHeader.cmbUserDevices.SelectedIndex = 1;
                    }
                    else
                        statusFlag = false;
                    break;
                case DeviceClassName.ActivitySensor:
                    uc = new ucASTabControl();
                    App.ucHeader.cmbUserDevices.SelectedIndex = 3;
                    break;
                case DeviceClassName.PulseOximeter:
                    uc = new ucPulseOximeterTabControl();
                    App.ucHeader.cmbUserDevices.SelectedIndex = 5;
                    break;
                case DeviceClassName.Temperature:
                    uc = new ucTemperatureTabControl();
                    App.ucHeader.cmbUserDevices.SelectedIndex = (int)DeviceDropDownIndex.Temperature;
                    break;
                default:
                    uc = new ucTabControls();
                    break;
            }

            // The date is set for the chosen device class before the tab category changes and the
            // page is shown.
            if (statusFlag)
            {
                HelperClass.SetDate(GeneralDeclaration.CurrentSelectedDeviceClassName);
                GeneralDeclaration.currentSelectedTabCategory = TabControlCatagory.DeviceClassTab;
                NavigateToPage(uc);
            }
            else
            {
                // The message text comes from the HeightRequiredMessage application resource. The
                // profile tab is then put in the main border and stored in App.profileTabControl
                // before its first tab is selected through that field.
                App.ShowOkMsg(Application.Current.Resources["HeightRequiredMessage"].ToString());
                ucUserProfileTabControl uct = new ucUserProfileTabControl();
                App.MainPageNavigationBorder.Child = uct;
                App.profileTabControl = uct;
                GeneralDeclaration.currentSelectedTabCategory = TabControlCatagory.UserProfileTab;
                GeneralDeclaration.currentSelectedSettingsItem = SettingsComboItems.MyProfile;
                App.profileTabControl.tbUserProfileMainControl.SelectedIndex = 0;
                // Resets the header device combo, using the default device image path.
                App.ucHeader.CheckForDefaultImageInCombox(App.ucHeader.cmbUserDevices, GeneralDeclaration.defaultDeviceImagePath);
            }
        }

        /// <summary>
        /// this method is for navigating when user selects from combo box
        /// </summary>
        public void NavigateToPage(UserControl objUsercontrol)
        {
            // Replaces the whole main area content and turns the header icons back on, which the
            // load handler had hidden.
            App.MainPageNavigationBorder.Child = objUsercontrol;
            App.ucHeader.ShowHideIcons(true);
        }

        /// <summary>
        /// Writes the names of the current user's selected devices under each device group.
        /// </summary>
        public void FillUserDeviceDetails()
        {
            // Each label gets the comma-joined names for one device class, so what it shows
            // depends on which class is passed here.
            tblkImgBloodPressure.Text = GetUserDeviceNames(DeviceClassName.BloodPressureMonitor);
            txtblkActivitySensor.Text = GetUserDeviceNames(DeviceClassName.ActivitySensor);
            tblkBloodGlucose.Text = GetUserDeviceNames(DeviceClassName.DiagnosticScaleMonitor);
            tblkDiagnosticScale.Text = GetUserDeviceNames(DeviceClassName.BloodGlucoseMonitor);
            tblkPulseOximeter.Text = GetUserDeviceNames(DeviceClassName.PulseOximeter);
        }

        private string GetUserDeviceNames(DeviceClassName deviceClassName)
        {
            // Keeps only selected devices whose DeviceClassId equals the enum's integer value. For
            // example, two selected blood pressure devices named A and B give "A, B", and no match
            // gives an empty string.
            return string.Join(", ", GeneralDeclaration.UserDevicesForCurrentUser.Where(d => d.IsSelected && d.DeviceClassId == (int)deviceClassName).Select(d => d.DeviceName));
        }

        /// <summary>
        /// this method is for managing disable and enable of selection of compatible device. 
        /// </summary>
        public void EnableDisableDeviceGroupSelection(bool doEnable = true)
        {
            // With no argument, doEnable is true and the listed group borders are enabled; passing
            // false disables them.
            this.bdrBloodGlucose.IsEnabled = doEnable;
            this.bdrBloodPressure.IsEnabled = doEnable;
            this.bdrDiagnosticScale.IsEnabled = doEnable;
            this.bdrBloodPresureText.IsEnabled = doEnable;
            this.bdrDiagnosticScaleText.IsEnabled = doEnable;
            this.bdrBloodGlucoseText.IsEnabled = doEnable;
            this.bdrPulseOximeter.IsEnabled = doEnable;


        }

    }
}
