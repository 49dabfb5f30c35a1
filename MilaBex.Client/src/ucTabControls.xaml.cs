using MilaBex.Client.HelperClasses;
using MilaBex.Core;
using MilaBex.Core.Entity;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucTabControls.xaml
    /// </summary>
    public partial class ucTabControls : UserControl
    {
        public int currentTab = 0;
        public ucTabControls()
        {
            InitializeComponent();
            this.Loaded += ucTabControls_Loaded;
        }

        /// <summary>
        /// Page load event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ucTabControls_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Registers this instance globally so other views can reach the tab control
                // through App.tabControl.
                if (sender != null)
                    App.tabControl = sender as ucTabControls;
                // The tab views start with the date range hidden; only the scale overview shows
                // it.
                App.ShowHideDateRange(false);

                HelperClass helperClass = new HelperClass();
                // Medication data for the current patient is loaded every time the control is
                // loaded.
                helperClass.SelectMedicationAndMedicationRefByPatientId(GeneralDeclaration.currentSelectedPatientId);

                ShowBPDeviceDefaultImage();
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// tab control selection changed event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbMainControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // SelectionChanged bubbles up from child selectors such as grids, so only events
                // raised by the TabControl itself switch views.
                if (e.OriginalSource == tbMainControl)
                {
                    // SelectedIndex is -1 when nothing is selected, which must not be passed to
                    // LoadUserControl.
                    if (tbMainControl.SelectedIndex >= 0)
                    {
                        GeneralDeclaration.currentSelectedTabIndex = tbMainControl.SelectedIndex;
                        // loadGraph is false here, so switching to the blood-pressure tab does not
                        // reload its chart, while the other tabs always reload.
                        // Deferred until the page of the new tab has loaded and registered itself in App.
                        Dispatcher.BeginInvoke(new Action(() => LoadUserControl(GeneralDeclaration.currentSelectedTabIndex, false)), System.Windows.Threading.DispatcherPriority.Loaded);
                    }
                }
                else
                {//issue: when first time view is loaded GridSelectionChanged take the tab control object as a source. 
                    //so we need to handle it if the controll is called from GridSelectionChanged. so when 
                    //this event is called we have to make the IsGridSelectionChange to INSTANTLY false so that it will handle 
                    //the second selectionchange event
                    GeneralDeclaration.isGridSelectionChange = false;
                }
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// mouse enter event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StackPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        /// <summary>
        /// mouse leave event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StackPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// The tab index matches the TabItem order in the XAML: 0 blood pressure, 1 distribution, 2
        /// analysis, 3 data. Any other value only refreshes the image.
        /// </summary>
        public void LoadUserControl(int currentTab, bool loadGraph = false)
        {
            ShowBPDeviceDefaultImage();
            if (currentTab == 0)//bp
            {
                if (App.BPPulse != null)
                {
                    if (loadGraph)
                    {
                        App.BPPulse.DoPageLoad();
                    }
                }
            }
            else if (currentTab == 1)//distributed analysis
            {
                if (App.distributedAnalysis != null)
                {
                    App.distributedAnalysis.DoPageLoad();
                }
            }
            else if (currentTab == 2)//analysis
            {
                if (App.dataAnalysis != null)
                {
                    App.dataAnalysis.DoPageLoad();
                }
            }
            else if (currentTab == 3)//data
            {
                if (App.data != null)
                {
                    App.data.DoPageLoad();
                }
            }
        }

        private void ShowBPDeviceDefaultImage()
        {
            if (App.ucHeader != null && App.ucHeader.cmbUserDevices.SelectedItem != null)
            {
                // Expects the selected device to be a DeviceClasses whose Image path contains
                // "Thumbnail.png", which is replaced with the medium-sized image of the same name.
                string image = (App.ucHeader.cmbUserDevices.SelectedItem as DeviceClasses).Image.Replace("Thumbnail.png", "Medium.png");
                imgDefaultDevice.Source = App.GetBitmapImage(image, UriKind.Relative);
            }
        }
    }
}
