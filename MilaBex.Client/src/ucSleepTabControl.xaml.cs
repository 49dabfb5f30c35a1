using MilaBex.Core;
using static MilaBex.Core.Enums;
using MilaBex.Service;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MilaBex.Client
{
    public partial class ucSleepTabControl : UserControl
    {
        #region Variables

        public int currentTab = 0;

        #endregion

        #region Constructor

        public ucSleepTabControl()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(ucTabControls_Loaded);
        }

        #endregion

        #region Events

        /// <summary>
        /// to initailize on loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ucTabControls_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The loaded control is stored on App so other screens can reach this tab control.
                if (sender != null)
                    App.sleepTabControl = sender as ucSleepTabControl;
                App.ShowHideDateRange(false);
                MilaBex.Client.HelperClasses.HelperClass hc = new MilaBex.Client.HelperClasses.HelperClass();
                // Loads the selected patient's medications and their links before either tab is
                // used.
                hc.SelectMedicationAndMedicationRefByPatientId(Core.GeneralDeclaration.currentSelectedPatientId);
                ShowSleepDeviceDefaultImage();
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        #region Graph Events

        /// <summary>
        /// Tab Control change event Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbMainControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // SelectionChanged bubbles up from child selectors such as the data grid, so only
                // the tab control's own changes load a tab.
                if (e.OriginalSource == tbASMainControl)
                {
                    // SelectedIndex is -1 when no tab is selected, which must not be passed on as
                    // a tab.
                    if (tbASMainControl.SelectedIndex >= 0)
                    {
                        GeneralDeclaration.currentSelectedTabIndex = tbASMainControl.SelectedIndex;
                        // Deferred until the page of the new tab has loaded and registered itself in App.
                        Dispatcher.BeginInvoke(new Action(() => LoadUserControl(GeneralDeclaration.currentSelectedTabIndex)), System.Windows.Threading.DispatcherPriority.Loaded);
                    }
                }
                else
                {
                    //reset flag for grid selection are changed.
                    GeneralDeclaration.isGridSelectionChange = false;
                }
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }

        #endregion

        /// <summary>
        /// On cursor enter change cursor to hand
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StackPanel_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        /// <summary>
        /// On mouse leave change cursor to normal arrow
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StackPanel_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Load User Controls
        /// </summary>
        /// <param name="currentTab"></param>
        public void LoadUserControl(int currentTab, bool loadGraph = false)
        {
            ShowSleepDeviceDefaultImage();

            //To show sleep graph.
            if (currentTab == (int)AnalysisTab.Graph)
            {
                if (App.sleepBarChart != null)
                {
                    if (loadGraph)
                    {
                        App.sleepBarChart.DoPageLoad();
                    }
                }
            }
            //To load sleep data
            else if (currentTab == (int)AnalysisTab.Data)
            {
                if (App.sleepData != null)
                {
                    App.sleepData.DoPageLoad();
                }
            }
        }

        /// <summary>
        /// Sleep device image set
        /// </summary>
        private void ShowSleepDeviceDefaultImage()
        {
            // Needs the header and a selected device; otherwise the current picture stays.
            if (App.ucHeader != null && App.ucHeader.cmbUserDevices.SelectedItem != null)
            {
                // The medium picture is taken from the device's thumbnail path by replacing
                // "Thumbnail.png" with "Medium.png", so for example "x/Thumbnail.png" becomes
                // "x/Medium.png".
                string src1 = (App.ucHeader.cmbUserDevices.SelectedItem as MilaBex.Core.Entity.DeviceClasses).Image.Replace("Thumbnail.png", "Medium.png");
                imgDefaultDevice.Source = App.GetBitmapImage(src1, UriKind.Relative);
            }
        }

        #endregion
    }
}
