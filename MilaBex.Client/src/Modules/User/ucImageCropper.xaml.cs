using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Telerik.Windows.Media.Imaging;
using Telerik.Windows.Media.Imaging.Commands;

namespace MilaBex.Client.Modules.User
{
    /// <summary>
    /// Interaction logic for ucImageCropper.xaml
    /// </summary>
    public partial class ucImageCropper : UserControl
    {
        /// <summary>
        /// The file to crop. It must be set before the control loads.
        /// </summary>
        public string ImageUrl { get; set; }

        /// <summary>
        /// True once a crop has been saved.
        /// </summary>
        public bool ImageCropped { get; set; }

        /// <summary>
        /// The file the cropped image was written to; empty when nothing was cropped.
        /// </summary>
        public string CropedImageUrl { get; set; }

        /// <summary>
        /// Raised on Save and Cancel; the host window closes itself.
        /// </summary>
        public event RoutedEventHandler closeWindow;

        public ucImageCropper()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(ucImageCropper_Loaded);
        }

        private void ucImageCropper_Loaded(object sender, RoutedEventArgs e)
        {
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            // The file is read at once and not kept open, so the caller may delete or rewrite it.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.UriSource = new Uri(ImageUrl, UriKind.RelativeOrAbsolute);
            image.EndInit();
            ImageEditorUI.ImageEditor.Image = new RadBitmap(image);
        }

        /// <summary>
        /// Writes the cropped part to a temporary PNG file, which the caller reads back from
        /// CropedImageUrl.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            CropCommandContext context = (CropCommandContext)rdEditorCrop.GetContext();
            RadBitmap cropped = ImageEditorUI.ImageEditor.Image.Crop(context.X, context.Y, context.Width, context.Height);

            string path = Path.GetTempPath() + "Crop" + DateTime.Now.Minute + DateTime.Now.Millisecond + ".png";
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(cropped.Bitmap));
            using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                encoder.Save(stream);
            }

            CropedImageUrl = path;
            ImageCropped = true;
            if (closeWindow != null)
                closeWindow(this, e);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            CropedImageUrl = string.Empty;
            if (closeWindow != null)
                closeWindow(this, e);
        }
    }
}
