using MilaBex.Client.HelperClasses;
using MilaBex.Core;
using MilaBex.Core.Entity;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucGlucoseTabControl.xaml
    /// </summary>
    public partial class ucGlucoseTabControl : UserControl
    {
        public ucGlucoseTabControl()
        {
            InitializeComponent();
            // Registered at once, because the glucose pages switch the tabs on and off through
            // App.glucoseTabControl while they load.
            App.glucoseTabControl = this;
            this.Loaded += ucGlucoseTabControl_Loaded;
        }

        private void ucGlucoseTabControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender != null)
                    App.glucoseTabControl = sender as ucGlucoseTabControl;
                App.ShowHideDateRange(false);

                HelperClass helperClass = new HelperClass();
                helperClass.SelectMedicationAndMedicationRefByPatientId(GeneralDeclaration.currentSelectedPatientId);

                ShowGlucoseDeviceDefaultImage();
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        private void tbGlucoseMainControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Only the tab control's own change switches views; bubbled changes from grids
                // reset the grid flag.
                if (e.OriginalSource == tbGlucoseMainControl)
                {
                    if (tbGlucoseMainControl.SelectedIndex >= 0)
                    {
                        GeneralDeclaration.currentSelectedTabIndex = tbGlucoseMainControl.SelectedIndex;
                        // Deferred until the page of the new tab has loaded and registered itself.
                        Dispatcher.BeginInvoke(new Action(() => LoadUserControl(GeneralDeclaration.currentSelectedTabIndex, false)), DispatcherPriority.Loaded);
                    }
                }
                else
                {
                    GeneralDeclaration.isGridSelectionChange = false;
                }
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        private void StackPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        private void StackPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// The tab index matches the TabItem order in the XAML: 0 chart, 1 distribution, 2
        /// analysis, 3 data. The chart reloads only when loadGraph is true.
        /// </summary>
        public void LoadUserControl(int currentTab, bool loadGraph = false)
        {
            ShowGlucoseDeviceDefaultImage();
            if (currentTab == 0)
            {
                if (App.glucosePulse != null && loadGraph)
                    App.glucosePulse.DoPageLoad();
            }
            else if (currentTab == 1 && App.glucoseDistributedAnalysis != null)
                App.glucoseDistributedAnalysis.DoPageLoad();
            else if (currentTab == 2 && App.glucoseAnalysis != null)
                App.glucoseAnalysis.DoPageLoad();
            else if (currentTab == 3 && App.glucoseData != null)
                App.glucoseData.DoPageLoad();
        }

        private void ShowGlucoseDeviceDefaultImage()
        {
            if (App.ucHeader != null && App.ucHeader.cmbUserDevices.SelectedItem != null)
            {
                string image = (App.ucHeader.cmbUserDevices.SelectedItem as DeviceClasses).Image.Replace("Thumbnail.png", "Medium.png");
                imgDefaultDevice.Source = App.GetBitmapImage(image, UriKind.Relative);
            }
        }
    }
}
