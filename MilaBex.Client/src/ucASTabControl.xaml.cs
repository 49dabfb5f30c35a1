using System;
using MilaBex.Client.HelperClasses;
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using MilaBex.Service;


namespace MilaBex.Client
{
  
    /// <summary>
    /// Interaction logic for ucASTabControl.xaml
    /// </summary>
    public partial class ucASTabControl
    {

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public ucASTabControl()
        {
            InitializeComponent();
            // Work that depends on the control being in the visual tree is deferred to Loaded.
            Loaded += ucASTabControl_Loaded;
        }
        #endregion Constructor
        #region Events

        /// <summary>
        /// Page Load Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ucASTabControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (sender != null)
                    App.asTabControl = sender as ucASTabControl;
                App.ShowHideDateRange(false);

                // Load the medication details in gridview at first time.
                HelperClass helperClass = new HelperClass();
                // Loads the selected patient's medication lists on first display, before the
                // default device image is shown.
                helperClass.SelectMedicationAndMedicationRefByPatientId(GeneralDeclaration.currentSelectedPatientId);   
                ShowASDefaultImage();
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
          
        }
        #endregion

        #region Events

        /// <summary>
        /// Raised when an item is selected in Tab Control.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbASMainControl_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                //Check whether the event is occured in Program Data Tab or form controls.
                if (e.OriginalSource == tbASMainControl)
                {
                    // SelectedIndex is -1 when no tab is selected, and that must not be saved as
                    // the current tab.
                    if (tbASMainControl.SelectedIndex >= 0)
                    {
                        GeneralDeclaration.currentSelectedTabIndex = tbASMainControl.SelectedIndex;
                        // Deferred until the page of the new tab has loaded and registered itself in App.
                        Dispatcher.BeginInvoke(new Action(() => LoadUserControl(GeneralDeclaration.currentSelectedTabIndex)), System.Windows.Threading.DispatcherPriority.Loaded);
                    }
                }
                else
                {
                    // A bubbled selection change from a child control only resets the
                    // grid-selection flag and does not reload a tab.
                    GeneralDeclaration.isGridSelectionChange = false;
                }
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Method which is used to redirect the user to accurate User Control based on  currentTab
        /// </summary>
        /// <param name="currentTab"></param>
        public void LoadUserControl(int currentTab, bool loadGraph = false)
        {
            ShowASDefaultImage();
            
            if(currentTab == (int)ActivitySensorPageType.BarChart && App.asBarChart != null)
            {
                if(loadGraph)
                App.asBarChart.DoPageLoad();
            }
            else if (App.asTabControl != null && currentTab == (int)ActivitySensorPageType.Data)
                App.ASData.DoPageLoad();
        }

        #endregion

        /// <summary>
        /// Show default device for AS
        /// </summary>
        private void ShowASDefaultImage()
        {
            if (App.ucHeader != null && App.ucHeader.cmbUserDevices.SelectedItem != null)
            {
                // Swaps the thumbnail file name for the medium one, for example
                // "Band_Thumbnail.png" becomes "Band_Medium.png"; a path without "Thumbnail.png"
                // is left as it is.
                string defaultImage = (((DeviceClasses)App.ucHeader.cmbUserDevices.SelectedItem).Image).Replace("Thumbnail.png", "Medium.png");
                System.Windows.Media.Imaging.BitmapImage imageBitmap = new System.Windows.Media.Imaging.BitmapImage();
                imageBitmap.BeginInit();
                // The path is relative, so it resolves against the application's base location.
                imageBitmap.UriSource = new Uri(defaultImage, UriKind.Relative);
                imageBitmap.EndInit();
                imgDefaultDevice.Source = imageBitmap;
            }
        }
    }
}
