namespace MilaBex.Client
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using MilaBex.Client.HelperClasses;
    using MilaBex.Core;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Interaction logic for ucPulseOximeterTabControl.xaml
    /// </summary>
    public partial class ucPulseOximeterTabControl : UserControl
    {
        // Current Selected Tab
        public int currentTab = 0;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public ucPulseOximeterTabControl()
        {
            this.InitializeComponent();
            // Handlers are attached in Loaded rather than here, so App references and medication
            // data are set only once the control is in the visual tree, and again on each reload.
            this.Loaded += ucTabControls_Loaded;
        }

        /// <summary>
        /// Load events
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="e">Routed Event Args</param>
        private void ucTabControls_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Loaded can be raised with a null sender when called directly; the App reference
                // is then left as it was.
                if (sender != null)
                {
                    // Assign current User Control.
                    App.pulseOximeterTabControl = sender as ucPulseOximeterTabControl;
                }

                // Hide Date Range Control.
                App.ShowHideDateRange(false);

                // Load medications for the selected patient
                HelperClass helperClassObject = new HelperClass();
                // The medication cache is refreshed for the current patient before any tab loads,
                // so the data tab's medication links match this patient.
                helperClassObject.SelectMedicationAndMedicationRefByPatientId(GeneralDeclaration.currentSelectedPatientId);

                // The device picture follows whatever device is selected in the header at load
                // time.
                ShowPulseOximeterDeviceDefaultImage();
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// Handles the SelectionChanged event of the tbMainControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void tbMainControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // SelectionChanged bubbles up from child selectors such as data grids and combo
                // boxes; only a change raised by this tab control switches tabs.
                if (e.OriginalSource == tbPOMainControl)
                {
                    // SelectedIndex is -1 while no tab is selected; that state is ignored so no
                    // load runs with an invalid index.
                    if (tbPOMainControl.SelectedIndex >= 0)
                    {
                        GeneralDeclaration.currentSelectedTabIndex = tbPOMainControl.SelectedIndex;
                        // Deferred until the page of the new tab has loaded and registered itself in App.
                        Dispatcher.BeginInvoke(new Action(() => this.LoadUserControl(GeneralDeclaration.currentSelectedTabIndex)), System.Windows.Threading.DispatcherPriority.Loaded);
                    }
                }
                else
                {
                    // A bubbled selection from a child control clears the grid-selection flag
                    // instead of changing tabs.
                    GeneralDeclaration.isGridSelectionChange = false;
                }
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// Stack Panel Mouse Enter.
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="e">Mouse Event Argument</param>
        private void StackPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            // Change Cursor screen hand on hover.
            this.Cursor = Cursors.Hand;
        }

        /// <summary>
        /// Stack Panel Mouse Leave.
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="e">Mouse Event Argument</param>
        private void StackPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            // Change cursor to arrow after hover.
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Show Pulse Oximeter Default Device Image
        /// </summary>
        private void ShowPulseOximeterDeviceDefaultImage()
        {
            if (App.ucHeader != null && App.ucHeader.cmbUserDevices.SelectedItem != null)
            {
                // The selected device stores a thumbnail path; swapping the file suffix gives the
                // larger image beside it, e.g. "X_Thumbnail.png" becomes "X_Medium.png". A path
                // without that suffix is used unchanged.
                string path = (App.ucHeader.cmbUserDevices.SelectedItem as MilaBex.Core.Entity.DeviceClasses).Image.Replace("Thumbnail.png", "Medium.png");
                BitmapImage medic = new BitmapImage();
                medic.BeginInit();
                // The path is relative, so it resolves against the application's base location.
                medic.UriSource = new Uri(path, UriKind.Relative);
                medic.EndInit();
                imgDefaultDevice.Source = medic;
            }
        }

        /// <summary>
        /// To Load User Control depending on current Tab.
        /// </summary>
        /// <param name="currentTab">Current Tab</param>
        public void LoadUserControl(int currentTab, Boolean loadGraph = false)
        {
            // The image is refreshed on every tab change so it tracks a device switched in the
            // header since load.
            ShowPulseOximeterDeviceDefaultImage();
            // Reload content for current Tab.
            if (currentTab == (int)Enums.AnalysisTab.Graph && App.pulseOximeterGraph != null)
            {
                // The graph tab reloads only when asked to, so simply switching back to it keeps
                // the chart as drawn; the data tab always reloads.
                if (loadGraph)
                {
                    App.pulseOximeterGraph.DoPageLoad();
                }
            }
            else if (currentTab == (int)Enums.AnalysisTab.Data && App.pulseOximeterData != null)
            {
                App.pulseOximeterData.DoPageLoad();
            }
        }
    }
}
