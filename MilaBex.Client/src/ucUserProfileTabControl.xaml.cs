using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.ComponentModel;
using Telerik.Windows.Controls;
using Telerik.Windows;
using Microsoft.Win32;
using MilaBex;
using MilaBex.Core;
using MilaBex.Service;
using CustomControlsLib;
using Microsoft.Health;
using SharpRaven.Data;

namespace MilaBex.Client
{  
    /// <summary>
    /// This defines user profile configuration and BP monitor configuration control. 
    /// </summary>
    public partial class ucUserProfileTabControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Holds the current visible tab
        /// </summary>
        public int currentTab = 0;

        /// <summary>
        /// Set to true if selection can't be changed
        /// </summary>
        public bool handleSelection = true;

        private CurrentChangingEventHandler handler;

        /// <summary>
        /// Holds the latest answer from App.CheckForChanges. False means the tab change is undone.
        /// </summary>
        private bool isUserAllowedToChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="ucUserProfileTabControl" /> class.
        /// </summary>
        public ucUserProfileTabControl()
        {
            InitializeComponent();            
            this.Loaded += new RoutedEventHandler(ucUserProfileTabControl_Loaded);
        }

        /// <summary>
        /// Handles the Loaded event of the ucUserProfileTabControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ucUserProfileTabControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Registers this instance on App so other code can reach the panel. The cast gives
            // null if the sender is another type.
            if(sender != null)
             App.profileTabControl = sender as ucUserProfileTabControl;

            App.ShowHideDateRange(true);
        }

        /// <summary>
        /// Handles the PreviewSelectionChanged event of the tbUserProfileMainControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Telerik.Windows.Controls.RadSelectionChangedEventArgs"/> instance containing the event data.</param>
        private void tbUserProfileMainControl_PreviewSelectionChanged(object sender, RadSelectionChangedEventArgs e)
        {
            // This only runs when a tab is being left. The first selection has nothing removed, so
            // it skips the unsaved-changes check.
            if (e.RemovedItems != null && e.RemovedItems.Count > 0)
            {                
                // A false result keeps the user on the current tab.
                isUserAllowedToChanged =App.CheckForChanges(true);

                if (isUserAllowedToChanged == false)
                {
                    // Puts the tab being left back as the selection, so the user stays on the page
                    // whose changes were not allowed to be dropped.
                    tbUserProfileMainControl.SelectedItem = e.RemovedItems[0];
                    e.Handled = true;
                }                
            }            
        }

        /// <summary>
        /// Loads the user control.
        /// </summary>
        /// <param name="currentTab">The current tab.</param>
        public void LoadUserControl(int currentTab)
        {
            // A patient id of zero or less means no patient is selected, so every tab except My
            // Profile is disabled.
            if (GeneralDeclaration.currentSelectedPatientId <= 0)
            {
                this.tiBPSetting.IsEnabled = false;               
                this.tiCommunication.IsEnabled = false;
                this.tiScaleSetting.IsEnabled = false;
                this.tiGlucoseSetting.IsEnabled = false;
                this.tiASSetting.IsEnabled = false;
                this.tiTemperatureSetting.IsEnabled = false;
                               
            }
            else 
            {
                this.tiBPSetting.IsEnabled = true;
                this.tiCommunication.IsEnabled = true;
                this.tiScaleSetting.IsEnabled = true;
                this.tiGlucoseSetting.IsEnabled = true;
                this.tiASSetting.IsEnabled =true;
                this.tiTemperatureSetting.IsEnabled = true;
                                   
            }

            // Only the page matching currentTab is reloaded, and only if its settings object
            // exists. Index 1 (e-mail) reloads nothing here.
            if (App.user != null && currentTab == (int)Enums.SettingsComboItems.MyProfile)
            {
                App.user.DoPageLoad();
            }
            if (App.bpSettings != null && currentTab == (int)Enums.SettingsComboItems.BPSetting)
            {
                App.bpSettings.DoPageLoad();
            }
            if (App.scaleSettings != null && currentTab == (int)Enums.SettingsComboItems.ScaleSetting)
            {
                App.scaleSettings.DoPageLoad();
            }
            if (App.glucoseSettings != null && currentTab == (int)Enums.SettingsComboItems.GlucoseSetting)
            {
                App.glucoseSettings.DoPageLoad();
            }
            if (App.ASSetting != null && currentTab == (int)Enums.SettingsComboItems.ASSetting)
            {
                App.ASSetting.DoPageLoad();
            }
            if (App.temperatureSettings != null && currentTab == (int)Enums.SettingsSelectedTab.Temperature)
            {
                App.temperatureSettings.DoPageLoad();
            }
        }

        /// <summary>
        /// Disables the load controls.
        /// </summary>
        public void DisableLoadControls()
        {
            // My Profile is left enabled, and only the patient-dependent tabs are turned off.
            this.tiBPSetting.IsEnabled = false;            
            this.tiScaleSetting.IsEnabled = false;
            this.tiCommunication.IsEnabled = false;
            this.tiGlucoseSetting.IsEnabled = false;
            this.tiASSetting.IsEnabled =false;
            this.tiTemperatureSetting.IsEnabled = false;
        }

        /// <summary>
        /// Enables the load controls.
        /// </summary>
        public void EnableLoadControls()
        {
            this.tiBPSetting.IsEnabled =true;             
            this.tiScaleSetting.IsEnabled = true;
            this.tiGlucoseSetting.IsEnabled = true;
            this.tiASSetting.IsEnabled = true;
            this.tiTemperatureSetting.IsEnabled = true;
            this.tiCommunication.IsEnabled = true;
        }

        /// <summary>
        /// Shows the device default image.
        /// </summary>
        /// <param name="deviceImage">The device image.</param>
        public void ShowDeviceDefaultImage(string deviceImage= "/Images\\profile_medium.png")  
        {
            System.Windows.Media.Imaging.BitmapImage bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
            // UriSource is set inside the BeginInit/EndInit pair, which BitmapImage requires for
            // property-based initialization.
            bitmapImage.BeginInit();
            // The path is resolved as a relative URI. With no argument, the profile image is
            // shown.
            bitmapImage.UriSource = new Uri(deviceImage, UriKind.Relative);
            bitmapImage.EndInit();
            this.imgDefaultDevice.Source = bitmapImage;
        }            
    }
}
