// Plain stand-in for Telerik UI for WPF: the image editor the user crops a picture in. It shows
// the image; the crop tool takes the whole image, as there is no selection to draw.
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls;
using Telerik.Windows.Media.Imaging;
using Telerik.Windows.Media.Imaging.Commands;
using Telerik.Windows.Media.Imaging.Tools;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Shows the image being edited.
    /// </summary>
    public class RadImageEditor : ContentControl
    {
        private RadBitmap image;

        public RadBitmap Image
        {
            get { return image; }
            set
            {
                image = value;
                Content = value == null ? null : new System.Windows.Controls.Image { Source = value.Bitmap };
            }
        }
    }

    public class ImageToolsSection : HeaderedItemsControl
    {
    }

    public class ImageToolItem : Button
    {
        public string ImageKey { get; set; }

        public string Text
        {
            get { return Content as string; }
            set { Content = value; }
        }
    }

    /// <summary>
    /// The editor with its tool sections; the tools it holds work on its image.
    /// </summary>
    public class RadImageEditorUI : ContentControl
    {
        public RadImageEditorUI()
        {
            ImageEditor = new RadImageEditor();
            Content = ImageEditor;
            ImageToolsSections = new Collection<ImageToolsSection>();
        }

        public RadImageEditor ImageEditor { get; private set; }

        public Collection<ImageToolsSection> ImageToolsSections { get; }

        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            // Only CropTools set as command parameters of items present at initialization get the
            // editor; any other keeps a null Editor and GetContext throws, unlike Telerik's tools.
            foreach (CropTool tool in ImageToolsSections.SelectMany(s => s.Items.OfType<ImageToolItem>()).Select(i => i.CommandParameter).OfType<CropTool>())
                tool.Editor = ImageEditor;
        }
    }
}

namespace Telerik.Windows.Media.Imaging
{
    public class RadBitmap
    {
        public RadBitmap(BitmapSource bitmap)
        {
            Bitmap = bitmap;
        }

        public BitmapSource Bitmap { get; private set; }

        public RadBitmap Crop(int x, int y, int width, int height)
        {
            return new RadBitmap(new CroppedBitmap(Bitmap, new Int32Rect(x, y, width, height)));
        }
    }
}

namespace Telerik.Windows.Media.Imaging.Commands
{
    public class CropCommandContext
    {
        public CropCommandContext(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public int X { get; private set; }

        public int Y { get; private set; }

        public int Width { get; private set; }

        public int Height { get; private set; }
    }
}

namespace Telerik.Windows.Media.Imaging.Tools
{
    public class ResizeTool
    {
    }

    public class CropTool
    {
        internal RadImageEditor Editor { get; set; }

        /// <summary>
        /// The part of the editor's image to keep: all of it.
        /// </summary>
        public object GetContext()
        {
            BitmapSource bitmap = Editor.Image.Bitmap;
            return new CropCommandContext(0, 0, bitmap.PixelWidth, bitmap.PixelHeight);
        }
    }
}

namespace Telerik.Windows.Media.Imaging.ImageEditorCommands.RoutedCommands
{
    public static class ImageEditorRoutedCommands
    {
        /// <summary>
        /// This stub binds no handler to this command, unlike Telerik's editor, which runs the tool
        /// passed as its parameter.
        /// </summary>
        public static readonly RoutedUICommand ExecuteTool = new RoutedUICommand("Execute tool", "ExecuteTool", typeof(ImageEditorRoutedCommands));
    }
}
