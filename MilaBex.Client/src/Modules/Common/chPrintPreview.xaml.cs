#region NameSpace

using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using MilaBex.Core;
#endregion

namespace MilaBex.Client.Modules.Common
{
    /// <summary>
    /// Interaction logic for chPrintPreview.xaml
    /// </summary>
    public partial class chPrintPreview : Window
    {
        #region Functions

        /// <summary>
        /// Constructor of chPrintPreview.
        /// </summary>
        public chPrintPreview()
        {
            // Owner is set before InitializeComponent so that CenterOwner startup places the
            // preview over the main window.
            Owner = App.Current.MainWindow;
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(chPrintPreview_Loaded);
        }

        /// <summary>
        /// Handles loaded event of chPrintPreview.
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">e</param>
        void chPrintPreview_Loaded(object sender, RoutedEventArgs e)
        {
            // The shared FontSize resources are switched to the print sizes. Every control bound
            // dynamically to these keys across the app changes while the preview is open.
            object fontSizeSmall = GeneralDeclaration.FontSizeSmall1;
            object fontSizeMedium = GeneralDeclaration.FontSizeMedium1;
            object fontSizeBig = GeneralDeclaration.FontSizeBig1;
            Application.Current.Resources["FontSizeSmall"] = fontSizeSmall;
            Application.Current.Resources["FontSizeMedium"] = fontSizeMedium;
            Application.Current.Resources["FontSizeBig"] = fontSizeBig;
        }

        /// <summary>
        /// Handles closing event of chPrintPreview.
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">e</param>
        private void chPrintPreview_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // This call with null arguments asks the main window to recompute its layout after the
            // font resources were changed for the preview.
            App.mainWindow.UserControl_SizeChanged(null, null);
        }

        /// <summary>
        /// Handles print button click event of chPrintPreview.
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">e</param>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // The document is printed from the RadRichTextBox on App.printPreviewDialog, not
            // necessarily from this window's own box. The caller must have filled that instance.
            App.printPreviewDialog.RadRichTextBox1.Print("MyDocument",
                Telerik.Windows.Documents.UI.PrintMode.Native);
        }

        /// <summary>
        /// Handles click event of btnClose.
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">e</param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Handles click event of btnpdf.
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">e</param>
        private void btnPDF_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
                saveFileDialog.DefaultExt = "*.pdf";
                saveFileDialog.Filter = "Adobe PDF Document (*.pdf)|*.pdf";
                // The dialog's result is not checked. If the user cancels, OpenFile throws, and
                // the catch below turns that into no action.
                saveFileDialog.ShowDialog();

                var provider = new Telerik.Windows.Documents.FormatProviders.Pdf.PdfFormatProvider();
                // Embedded UI elements such as charts are exported as images so that they appear
                // in the PDF.
                provider.ExportSettings = new Telerik.Windows.Documents.FormatProviders.Pdf.PdfExportSettings()
                {
                    InlineUIContainersExportMode = Telerik.Windows.Documents.FormatProviders.Pdf.PdfInlineUIContainersExportMode.Image,
                    FloatingUIContainersExportMode = Telerik.Windows.Documents.FormatProviders.Pdf.PdfInlineUIContainersExportMode.Image,
                };

                // Export
                using (Stream output = saveFileDialog.OpenFile())
                {
                    // The using block disposes the stream, which closes the file after the export.
                    provider.Export(App.printPreviewDialog.RadRichTextBox1.Document, output);
                }
            }
            catch (Exception)
            {

            }
        }
        #endregion
    }
}
