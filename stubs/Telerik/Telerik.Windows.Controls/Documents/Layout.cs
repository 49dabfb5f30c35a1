// Plain stand-in for Telerik UI for WPF: the layout values of the document model.
namespace Telerik.Windows.Documents
{
    public enum DocumentLayoutMode
    {
        Flow,
        Paged
    }
}

namespace Telerik.Windows.Documents.Layout
{
    public enum RadTextAlignment
    {
        Left,
        Center,
        Right
    }

    public enum RadVerticalAlignment
    {
        Top,
        Center
    }

    /// <summary>
    /// Space inside a cell or page, in device-independent pixels.
    /// </summary>
    public class Padding
    {
        public Padding(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        internal double Left { get; private set; }

        internal double Top { get; private set; }

        internal double Right { get; private set; }

        internal double Bottom { get; private set; }
    }

    public static class FormattingSymbolLayoutBox
    {
        /// <summary>
        /// The text of a span that only breaks the line.
        /// </summary>
        public const string LINE_BREAK = "\n";
    }
}
