/*
 * Lets the user crop an image in a Telerik editor and hands the result back as BMP bytes. On crop,
 * the rectangle from rdEditorCorp's context is cut out of the editor's image. The WPF bitmap then
 * goes through a PNG round trip into a GDI+ bitmap, which is saved as BMP into datapic. Both
 * buttons set DialogResult to false, so the caller must read blnImageCroped to know whether
 * datapic holds a new crop.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Media.Imaging;
using Telerik.Windows.Media.Imaging.Commands;
using Telerik.Windows.Media.Imaging.Tools;
using System.Windows.Media.Imaging;
using System.Drawing;

namespace MilaBex.Client
{
    /// <summary>
    /// Interaction logic for chUserImageCroping.xaml
    /// </summary>
    public partial class chUserImageCroping : Window
    {
        #region Variable declaration
        /// <summary>
        /// BMP-encoded bytes of the cropped image; assigned only after every crop step succeeds.
        /// </summary>
        public byte[] datapic;
        public bool blnImageCroped = false;
        #endregion

        public chUserImageCroping()
        {
            InitializeComponent();
        }

        #region Button Events
        /// <summary>
        /// Close the window - Not to change the image
        /// </summary>
        /// <param name="sender">Control object</param>
        /// <param name="e">Event Data</param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            blnImageCroped = false;
            this.DialogResult = false;
        }

        /// <summary>
        /// Crop the image and update the data
        /// </summary>
        /// <param name="sender">Control object</param>
        /// <param name="e">Event Data</param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each GetContext result is cast to CropCommandContext. Any exception here or
                // below is swallowed by the empty catch, leaving the window open and datapic and
                // blnImageCroped unchanged.
                var result = ImageEditorUI.ImageEditor.Image.Crop(((CropCommandContext)rdEditorCorp.GetContext()).X, ((CropCommandContext)rdEditorCorp.GetContext()).Y, ((CropCommandContext)rdEditorCorp.GetContext()).Width, ((CropCommandContext)rdEditorCorp.GetContext()).Height);
                RadBitmap radbit = result;

                BitmapSource bms = radbit.Bitmap;
                Bitmap bm = GdiBitmapFromWpfBitmap(bms);
                byte[] result1;
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    bm.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Bmp);
                    // Save leaves the stream positioned at its end, so it is rewound before Read
                    // copies the whole buffer.
                    memoryStream.Position = 0L;
                    byte[] array = new byte[memoryStream.Length];
                    memoryStream.Read(array, 0, System.Convert.ToInt32(memoryStream.Length));
                    memoryStream.Close();
                    result1 = array;
                }
                this.datapic = result1;

                this.blnImageCroped = true;
                // Closes the window with false even on success; blnImageCroped carries the
                // outcome.
                this.DialogResult = false;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Convert the Image to Buffer Data to store in DB
        /// </summary>
        /// <param name="imageSource">Image Data</param>
        /// <returns>Buffer Data</returns>
        public byte[] BufferFromImage(BitmapImage imageSource)
        {
            // Returns null when the image was not loaded from a stream or the stream is empty.
            // Disposing the BinaryReader also closes the image's StreamSource.
            Stream stream = imageSource.StreamSource;
            Byte[] buffer = null;
            if (stream != null && stream.Length > 0)
            {
                using (BinaryReader br = new BinaryReader(stream))
                {
                    buffer = br.ReadBytes((Int32)stream.Length);
                }
            }

            return buffer;
        }

        /// <summary>
        /// Encodes the WPF bitmap as PNG in memory and loads it with GDI+. It then copies it into a
        /// new Bitmap, because a GDI+ bitmap built from a stream needs that stream open for its
        /// lifetime; the copy lets the stream be disposed below.
        /// </summary>
        public static System.Drawing.Bitmap GdiBitmapFromWpfBitmap(BitmapSource wpfBitmap)
        {
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(wpfBitmap));

            MemoryStream stream = new MemoryStream();
            encoder.Save((Stream)stream);

            System.Drawing.Bitmap gdiBitmap;
            using (var loaded = new System.Drawing.Bitmap(stream))
            {
                gdiBitmap = new System.Drawing.Bitmap(loaded);
            }

            // dispose of the MS
            stream.Close();
            stream.Dispose();
            return gdiBitmap;
        }
        #endregion
    }
}
