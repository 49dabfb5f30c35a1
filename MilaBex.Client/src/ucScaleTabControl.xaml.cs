/*
 * Hosts the scale tabs and switches between their pages. On load it registers itself in App, loads
 * medication data for the current patient, shows the selected device's picture and shows the date
 * range. A tab change stores the new index globally and queues LoadUserControl. LoadUserControl
 * reloads the page for that index through App's static page references and turns the date range on
 * or off. Pages that have not yet registered in App are skipped.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using MilaBex.Client.HelperClasses;
using MilaBex.Core;
using MilaBex.Core.Entity;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for ucScaleTabControl.xaml
    /// </summary>
    public partial class ucScaleTabControl : UserControl
    {
        public int currentTab = 0;

        public ucScaleTabControl()
        {
            this.InitializeComponent();
            this.Loaded+=ucScaleTabControl_Loaded;
        }

        void ucScaleTabControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The "as" cast yields null if the sender is not this control type.
            if(sender!=null)
                App.scaleTabControl = sender as ucScaleTabControl;

            HelperClass helpCls = new HelperClass();
            helpCls.SelectMedicationAndMedicationRefByPatientId(GeneralDeclaration.currentSelectedPatientId);
            ShowScaleDefaultImage();
            App.ShowHideDateRange(true);
        }

        private void tbScaleMainControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // SelectionChanged also bubbles up from nested selectors such as grids. Only the
                // tab control's own event switches pages; any other source clears
                // isGridSelectionChange.
                if (e.OriginalSource == tbScaleMainControl)
                {
                    // SelectedIndex is -1 when no tab is selected.
                    if (tbScaleMainControl.SelectedIndex < 0)
                        return;

                    GeneralDeclaration.currentSelectedTabIndex = tbScaleMainControl.SelectedIndex;
                    // Deferred until the page of the new tab has loaded and registered itself in App.
                    Dispatcher.BeginInvoke(new Action(() => LoadUserControl(GeneralDeclaration.currentSelectedTabIndex)), System.Windows.Threading.DispatcherPriority.Loaded);
                }
                else
                    GeneralDeclaration.isGridSelectionChange = false;
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }
        #region MyHealth style

        private void StackPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        private void StackPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        #endregion MyHealth style

        /// <summary>
        /// Index 0 is the overview, which keeps the date range and reloads only when loadGraph is
        /// true. Indexes 1–3 hide the date range and always reload. Any other index only refreshes
        /// the device image.
        /// </summary>
        public void LoadUserControl(int currentTab, bool loadGraph = false)
        {
            ShowScaleDefaultImage();
            //To Check and call OverView Pages
            if (App.overviewOfScale != null && currentTab == 0)
            {
                App.ShowHideDateRange(true);
                if (loadGraph)
                    App.overviewOfScale.DoPageLoad();
            }
            // This chain is separate from the overview check, but the index tests exclude each
            // other, so at most one page is reloaded.
            if (App.scalePulse != null && currentTab == 1)
            {
                App.ShowHideDateRange(false);
                App.scalePulse.DoPageLoad();
            }
            else if (App.scaleAnalysis != null && currentTab == 2)
            {
                App.ShowHideDateRange(false);
                App.scaleAnalysis.DoPageLoad();
            }
            else if (App.scaleData != null && currentTab == 3)
            {
                App.ShowHideDateRange(false);
                App.scaleData.DoPageLoad();
            }
        }

        private void ShowScaleDefaultImage()
        {
            if (App.ucHeader != null && App.ucHeader.cmbUserDevices.SelectedItem != null)
            {
                // Turns the thumbnail path into the medium image path, e.g. "a_Thumbnail.png"
                // becomes "a_Medium.png", and resolves it as a relative URI.
                string imgPath = ((App.ucHeader.cmbUserDevices.SelectedItem as DeviceClasses).Image).Replace("Thumbnail.png", "Medium.png");
                BitmapImage imgDefaultSrc = new BitmapImage();
                // UriSource must be set between BeginInit and EndInit so the image loads from that
                // URI when initialization ends.
                imgDefaultSrc.BeginInit();

                imgDefaultSrc.UriSource = new Uri(imgPath, UriKind.Relative);

                imgDefaultSrc.EndInit();
                imgDefaultDevice.Source = imgDefaultSrc;
            }
        }
    }
}
