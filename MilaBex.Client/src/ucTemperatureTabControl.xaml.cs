/*
 * A user control that hosts the temperature graph and data tabs and exports a temperature report.
 * On Loaded it registers itself in App.temperatureTabControl, loads medication for the selected
 * patient, shows the selected device's image and shows the date range. A tab switch stores the
 * index in GeneralDeclaration and defers LoadUserControl, which refreshes App.temperatureChart or
 * App.temperatureData. The export button builds a Telerik RadDocument through PDFExportMethodes
 * and lays it out as landscape pages with a page-number footer. It then shows the document in the
 * shared print preview dialog, with a busy message box visible while the preview is prepared.
 */
#region

using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using MilaBex.Client.HelperClasses;
using MilaBex.Client.Modules.Common;
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using Telerik.Windows.Documents;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model;

#endregion

namespace MilaBex.Client
{
    /// <summary>
    ///     Interaction logic for ucTemperatureTabControl.xaml
    /// </summary>
    public partial class ucTemperatureTabControl : UserControl

    
    {
        /// <summary>
        /// LoadUserControl has its own currentTab parameter, which hides this field inside that
        /// method.
        /// </summary>
        public int currentTab = 0;
        /// <summary>
        /// The busy box shown during export; t1_Disposed closes it.
        /// </summary>
        private chMessageBox customMessageBox;
        public ucTemperatureTabControl()

        {
            InitializeComponent();
            Loaded += ucTemperatureTabControl_Loaded;
            // Runs during construction, before the control is loaded.
            SetTextBlocks();
        }

        #region Events

        private void ucTemperatureTabControl_Loaded(object sender, RoutedEventArgs e)
        {            
            // The handler is subscribed on this control, so the sender is this instance; storing
            // it in App lets other code reach it.
            if (sender != null)
                App.temperatureTabControl = sender as ucTemperatureTabControl;
            var hp = new HelperClasses.HelperClass();
            // Loads medication data for the patient currently selected in GeneralDeclaration.
            hp.SelectMedicationAndMedicationRefByPatientId(GeneralDeclaration.currentSelectedPatientId);
            ShowTemperatureDefaultImage();
            App.ShowHideDateRange(true);
        }

        private void StackPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Hand;
        }

        private void StackPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Arrow;
        }

        #endregion Events

        /// <summary>
        /// Refreshes only the page for the given tab, and only if that page has registered itself
        /// in App. The graph is refilled for GeneralDeclaration's FromDate to ToDate; the data page
        /// reruns DoPageLoad. Any other index only refreshes the device image.
        /// </summary>
        public void LoadUserControl(int currentTab)
        {
            ShowTemperatureDefaultImage();
            if (App.temperatureChart != null && currentTab == (int)AnalysisTab.Graph)
            {
                App.temperatureChart.FillData(GeneralDeclaration.FromDate, GeneralDeclaration.ToDate);
            }
            else if (App.temperatureData != null && currentTab == (int)AnalysisTab.Data)
            {
                App.temperatureData.DoPageLoad();
            }
        }

        #region HelperMethods

        private void ShowTemperatureDefaultImage()
        {
            if (App.ucHeader != null && App.ucHeader.cmbUserDevices.SelectedItem != null)
            {
                // The medium image is used in place of the thumbnail, e.g. "xThumbnail.png"
                // becomes "xMedium.png". A path without that suffix is used unchanged, as a
                // relative URI.
                var imagePath = (App.ucHeader.cmbUserDevices.SelectedItem as DeviceClasses).Image.Replace("Thumbnail.png", "Medium.png");
                var Imagesource = new BitmapImage();
                // BitmapImage needs UriSource set between BeginInit and EndInit; the image source
                // is built from it at EndInit.
                Imagesource.BeginInit();
                Imagesource.UriSource = new Uri(imagePath, UriKind.Relative);
                Imagesource.EndInit();
                imgDefaultDevice.Source = Imagesource;
            }
        }

        private void SetTextBlocks()
        {
            BMIRules.GetBMIValues();
        }

        #endregion HelperMethods

        private void btnPDFExport_Click(object sender, RoutedEventArgs e)
        {
            // Set before the checks so that code reading this global sees Temperature as the
            // current device class.
            GeneralDeclaration.CurrentSelectedDeviceClassName = DeviceClassName.Temperature;
            try
            {
                // An index of -1 means no patient is selected, so the user is told and nothing is
                // exported.
                if (App.ucHeader.cmbPatientName.SelectedIndex == -1)
                {
                    App.ShowOkMsg(Application.Current.Resources["PrintValidation"].ToString());
                }
                else if (App.ucHeader.cmbUserDevices.SelectedIndex == -1)
                {
                    App.ShowOkMsg(Application.Current.Resources["NoDeviceClassSelectedPrintValidation"].ToString());
                }
                else
                {
                    customMessageBox = new chMessageBox();
                    // The timer has no Elapsed handler; what it contributes is its Disposed event.
                    // Disposing it below runs t1_Disposed, which closes the busy box.
                    var t1 = new System.Timers.Timer();
                    t1.Disposed += t1_Disposed;
                    t1.Start();
                    var printPDFReports = new chPrintPDFReports();
                    printPDFReports.print = true;
                    App.customMessage = new CustomMessageBox
                    {
                        MessageText = Application.Current.Resources["BusyIndicator_Printing"].ToString(),
                        MessageButtons = CustomMessageBox.MessageBoxButtons.OK_Cancel,
                        MessageIcon = CustomMessageBox.MessageBoxIcon.Info
                    };
                    var document = new RadDocument();
                 
                    
                     {
                        printPDFReports.deviceName = DeviceClassName.Temperature.ToString();
                        printPDFReports.showUserData = true;
                        printPDFReports.showMedication = true;
                        printPDFReports.showDataGrid = true;
                        printPDFReports.showDistributedAnalysisRow = true;
                        printPDFReports.showOverviewAnalysisRow = false;
                        printPDFReports.showAnalysis = true;
                        printPDFReports.showOverview = true;
                        printPDFReports.showMAD = true;
                        printPDFReports.showChart = true;

                        // The flags are passed by position, so their order must match
                        // CreateTemperatureDocument's parameters.
                        document = PDFExportMethodes.CreateTemperatureDocument(printPDFReports.showUserData, printPDFReports.showMedication, printPDFReports.showDataGrid, printPDFReports.showChart, printPDFReports.showDistributedAnalysis, printPDFReports.showAnalysis, printPDFReports.showOverview, false, false);                                                
                    }
                    #region Print Preview
                    document.SectionDefaultPageOrientation = PageOrientation.Landscape;
                    document.SectionDefaultPageSize = new Size(795, 1123);
                    // Each page gets a 50-unit margin on every side.
                    document.SectionDefaultPageMargin = new Padding(50, 50, 50, 50);
                    document.LayoutMode = DocumentLayoutMode.Paged;
                    // Measuring against the largest document size and then arranging at the
                    // desired size computes the paged layout before the preview shows it.
                    document.Measure(RadDocument.MAX_DOCUMENT_SIZE);
                    document.Arrange(new Telerik.Windows.Documents.Model.RectangleF(PointF.Empty, document.DesiredSize));
                    // If the first section has no default footer body, an empty one is created and
                    // laid out so the page field below has a place to go.
                    if (document.Sections.First.Footers.Default.Body == null)
                    {
                        document.Sections.First.Footers.Default.Body = new RadDocument();
                        document.Sections.First.Footers.Default.Body.MeasureAndArrangeInDefaultSize();
                    }
                    // Result mode shows the page number itself rather than the field code.
                    document.Sections.First.Footers.Default.Body.InsertField(new PageField(), FieldDisplayMode.Result);
                    #endregion
                    // The preview opens only if at least one content part was requested.
                    if (printPDFReports.showMedication || printPDFReports.showDataGrid || printPDFReports.showChart || printPDFReports.showOverview || printPDFReports.showAnalysis || printPDFReports.showDistributedAnalysis)
                    {
                        customMessageBox.Show();
                        if (App.RadRichTextBoxForPrint == null)
                        {
                            App.printPreviewDialog = new chPrintPreview();
                            // The preview is read-only and does not spell-check the report.
                            App.printPreviewDialog.RadRichTextBox1.IsSpellCheckingEnabled = false;
                            App.printPreviewDialog.RadRichTextBox1.IsReadOnly = true;
                        }
                        // The document is assigned through the Dispatcher, so it is set after this
                        // handler's current work, once ShowDialog starts processing messages.
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            App.printPreviewDialog.RadRichTextBox1.Document = document;
                        }));
                        t1.Dispose();
                        // The preview is at most 900 by 1190; a smaller main window gives 20 less
                        // than its size. For example, a main window 800 high gives 780, and one
                        // 1000 high gives 900.
                        App.printPreviewDialog.Height = App.mainWindow.ActualHeight < 900 ? App.mainWindow.ActualHeight - 20 : 900;
                        App.printPreviewDialog.Width = App.mainWindow.ActualWidth < 1190 ? App.mainWindow.ActualWidth - 20 : 1190;
                        App.printPreviewDialog.ShowDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure during export is passed to the shared error handler rather than
                // escaping the click handler.
                GeneralMethods.HandleError(ex);
            }
        }

        /// <summary>
        /// Closes the busy box when the export timer is disposed.
        /// </summary>
        void t1_Disposed(object sender, EventArgs e)
        {
            customMessageBox.Close();
        }

        private void tbMainControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // SelectionChanged bubbles up from selectors nested inside the tabs; only changes
                // raised by the tab control itself switch pages.
                if (e.OriginalSource == tbMainControl)
                {
                    // An index of -1 means no tab is selected, so nothing is loaded.
                    if (tbMainControl.SelectedIndex >= 0)
                    {
                        GeneralDeclaration.currentSelectedTabIndex = tbMainControl.SelectedIndex;
                        // Deferred until the page of the new tab has loaded and registered itself in App.
                        Dispatcher.BeginInvoke(new Action(() => LoadUserControl(GeneralDeclaration.currentSelectedTabIndex)), System.Windows.Threading.DispatcherPriority.Loaded);
                    }
                }
                else
                {
                    // A selection change from a nested control only clears the grid selection
                    // flag.
                    GeneralDeclaration.isGridSelectionChange = false;
                }
            }
            catch (Exception ex)
            {
                GeneralMethods.HandleError(ex);
            }
        }





    }    
}
