/*
 * Hosts the pulse analysis tabs and reloads the page of whichever tab is selected. On load it
 * registers itself in App, hides the date range, fetches medication data for the current patient
 * and shows the selected device's image. A main-tab change saves the index and queues
 * LoadUserControl. The Graph and Data pages are reached through App, so a page whose reference is
 * still null is skipped.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MilaBex.Core;
using MilaBex.Client.HelperClasses;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using MilaBex.Core.Entity;

namespace MilaBex.Client
{
    public partial class ucPulseTabControl : UserControl
    {

        #region Global Declaration
        public int currentTab = 0;
        #endregion
        #region Constructor
        public ucPulseTabControl()
        {
            InitializeComponent();
            // Setup runs on Loaded rather than in the constructor, so it repeats each time the
            // control enters the visual tree.
            this.Loaded += new RoutedEventHandler(ucPulseTabControls_Loaded);
        }
        #endregion

        void ucPulseTabControls_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The as cast stores null if the sender is of another type.
                if (sender != null)
                    App.pulseTabControl = (sender as ucPulseTabControl);

                App.ShowHideDateRange(false);
                HelperClass objHelper = new HelperClass();
                objHelper.SelectMedicationAndMedicationRefByPatientId(GeneralDeclaration.currentSelectedPatientId);
                ShowPulseDeviceDefaultImage();
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        private void tbMainControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // SelectionChanged bubbles, so selections made inside nested selectors also arrive
                // here; only the main tab control's own change triggers a page load.
                if (e.OriginalSource == tbPulseMainControl)  //Check for Main tab.
                {
                    // SelectedIndex is -1 when no tab is selected, which matches no page.
                    if (tbPulseMainControl.SelectedIndex >= 0)
                    {
                        GeneralDeclaration.currentSelectedTabIndex = tbPulseMainControl.SelectedIndex;
                        // Deferred until the page of the new tab has loaded and registered itself in App.
                        Dispatcher.BeginInvoke(new Action(() => LoadUserControl(GeneralDeclaration.currentSelectedTabIndex)), System.Windows.Threading.DispatcherPriority.Loaded);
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

        private void ShowPulseDeviceDefaultImage()
        {
            if (App.ucHeader != null && App.ucHeader.cmbUserDevices.SelectedItem != null)
            {
                // Swaps the thumbnail file name for the medium one, e.g. a path ending in
                // Pulse_Thumbnail.png becomes one ending in Pulse_Medium.png; a path without that
                // name is used unchanged.
                string imagePath = (App.ucHeader.cmbUserDevices.SelectedItem as DeviceClasses).Image.Replace("Pulse_Thumbnail.png", "Pulse_Medium.png");
                BitmapImage img = new BitmapImage();
                img.BeginInit();
                // A relative URI resolves against the application's base location.
                img.UriSource = new Uri(imagePath, UriKind.Relative);
                img.EndInit();
                imgDefaultDevice.Source = img;
            }
        }

        /// <summary>
        /// Refreshes the device image, then reloads the page for currentTab. The Graph page reloads
        /// only when loadGraph is true, so the call queued on tab selection leaves it untouched,
        /// while the Data page reloads on every selection of its tab.
        /// </summary>
        public void LoadUserControl(int currentTab, bool loadGraph = false)
        {
            ShowPulseDeviceDefaultImage();
            // A Graph tab whose page is not yet registered falls through to the Data check, which
            // fails, so nothing reloads.
            if (currentTab == (int)Enums.AnalysisTab.Graph && App.pulseGraph != null)
            {
                if (loadGraph)
                {
                    App.pulseGraph.DoPageLoad();
                }
            }
            else if (currentTab == (int)Enums.AnalysisTab.Data && App.pulseData != null)
            {
                App.pulseData.DoPageLoad();
            }
        }
    }
}
