/*
 * Shows an image cropper control in a dialog owned by the main window. The caller sets ImageUrl,
 * and it is handed to the cropper when the window loads. The cropper closes the dialog by raising
 * its closeWindow event. If Escape is pressed, or the window closes before a crop is finished, the
 * cropper's CropedImageUrl is cleared, so a caller reading it afterwards gets an empty string when
 * no crop was kept.
 */
namespace MilaBex.Client.Modules.User {
    using System.ComponentModel;
    using System.Windows;
    using MilaBex.Core;
    using System.Windows.Input;
    
    public partial class chImageWindow {
        private string _imageUrl;
        /// <summary>
        /// The address of the image to be cropped.
        /// </summary>
        public string ImageUrl {
            get { return _imageUrl; }
            set { _imageUrl = value; }
        }

        public chImageWindow() {
            Owner = Application.Current.MainWindow;
            InitializeComponent();
            this.Loaded += new System.Windows.RoutedEventHandler(chImageWindow_Loaded);
            this.KeyDown += new KeyEventHandler(chImageWindow_KeyDown);
        }

        private void chImageWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // ImageUrl is copied only once, on Loaded, so it must be set before the window is
            // shown; later changes never reach the cropper.
            UcImageCropper.ImageUrl = ImageUrl;
            // This reset lets Window_Closing tell whether a crop was finished during this showing,
            // rather than in an earlier one.
            UcImageCropper.ImageCropped = false;
           
            UcImageCropper.closeWindow += UcImageCropper_closeWindow;
            
        }

        void UcImageCropper_closeWindow(object sender, RoutedEventArgs e)
        {
            this.Close();            
        }

        void chImageWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Escape only clears the result here; this handler does not close the window
                // itself.
                UcImageCropper.CropedImageUrl = string.Empty;               
            }
        }
      
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // An unfinished crop leaves no result behind, whatever the way the window is closed.
            if (UcImageCropper.ImageCropped == false)
            {
                UcImageCropper.CropedImageUrl = string.Empty;
            }
        }
    }
}
