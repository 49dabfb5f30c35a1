// Plain stand-in for Telerik UI for WPF: the document model (RadDocument, sections,
// paragraphs, spans, tables) as plain classes that hold what the client puts in them.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Documents.Layout;

namespace Telerik.Windows.Documents.Model
{
    public enum PageOrientation
    {
        Portrait,
        Landscape
    }

    public enum BorderStyle
    {
        None,
        Single,
        Dotted
    }

    public enum FieldDisplayMode
    {
        Result
    }

    public struct PointF
    {
        public static readonly PointF Empty = new PointF();
    }

    public struct RectangleF
    {
        public RectangleF(PointF location, Size size)
        {
            Location = location;
            Size = size;
        }

        internal PointF Location;

        internal Size Size;
    }

    public class RadDocument
    {
        public static readonly Size MAX_DOCUMENT_SIZE = new Size(double.PositiveInfinity, double.PositiveInfinity);

        public RadDocument()
        {
            Sections = new SectionCollection();
            SectionDefaultPageSize = new Size(794, 1123);
            SectionDefaultPageMargin = new Padding(96, 96, 96, 96);
        }

        public SectionCollection Sections { get; }

        public DocumentLayoutMode LayoutMode { get; set; }

        public Size SectionDefaultPageSize { get; set; }

        public PageOrientation SectionDefaultPageOrientation { get; set; }

        public Padding SectionDefaultPageMargin { get; set; }

        public Size DesiredSize { get; private set; }

        internal RectangleF Bounds { get; private set; }

        /// <summary>
        /// The page size turned to the page orientation.
        /// </summary>
        internal Size PageSize
        {
            get
            {
                Size size = SectionDefaultPageSize;
                bool landscape = SectionDefaultPageOrientation == PageOrientation.Landscape;
                return landscape == size.Width > size.Height ? size : new Size(size.Height, size.Width);
            }
        }

        /// <summary>
        /// Paged, each section takes at least a page; in flow layout the document is one page wide.
        /// </summary>
        public void Measure(Size availableSize)
        {
            // The content itself is not measured, only the page size and section count, unlike
            // Telerik's layout, which sizes the document by its text and elements.
            Size page = PageSize;
            double height = LayoutMode == DocumentLayoutMode.Paged ? page.Height * Math.Max(1, Sections.Count) : page.Height;
            DesiredSize = new Size(Math.Min(page.Width, availableSize.Width), Math.Min(height, availableSize.Height));
        }

        public void Arrange(RectangleF finalRect)
        {
            // Only records the rectangle; nothing is laid out, unlike Telerik, which arranges the
            // document's pages and paragraphs.
            Bounds = finalRect;
        }

        public void MeasureAndArrangeInDefaultSize()
        {
            Measure(MAX_DOCUMENT_SIZE);
            Arrange(new RectangleF(PointF.Empty, DesiredSize));
        }

        /// <summary>
        /// Puts the field at the end of the document's last paragraph.
        /// </summary>
        public void InsertField(PageField field, FieldDisplayMode displayMode)
        {
            // Telerik inserts the field at the caret position; this stub has no caret and ignores
            // displayMode.
            if (Sections.Count == 0)
                Sections.Add(new Section());
            Section section = Sections.Last();
            Paragraph paragraph = section.Blocks.OfType<Paragraph>().LastOrDefault();
            if (paragraph == null)
            {
                paragraph = new Paragraph();
                section.Blocks.Add(paragraph);
            }
            paragraph.Inlines.Add(field);
        }
    }

    public class SectionCollection : Collection<Section>
    {
        public Section First
        {
            get { return Count > 0 ? this[0] : null; }
        }
    }

    public class Section
    {
        public Section()
        {
            Blocks = new Collection<Block>();
            Footers = new Footers();
        }

        public Collection<Block> Blocks { get; }

        public double HeaderTopMargin { get; set; }

        public Footers Footers { get; private set; }
    }

    public class Footers
    {
        public Footers()
        {
            Default = new Footer();
        }

        public Footer Default { get; private set; }
    }

    public class Footer
    {
        public RadDocument Body { get; set; }
    }

    public abstract class Block
    {
    }

    public class Paragraph : Block
    {
        public Paragraph()
        {
            Inlines = new Collection<Inline>();
        }

        public Collection<Inline> Inlines { get; }

        public RadTextAlignment TextAlignment { get; set; }
    }

    public abstract class Inline
    {
    }

    public class Span : Inline
    {
        public Span()
        {
            FontSize = 12;
            FontWeight = FontWeights.Normal;
            ForeColor = Colors.Black;
        }

        public Span(string text)
            : this()
        {
            Text = text;
        }

        public string Text { get; set; }

        public FontFamily FontFamily { get; set; }

        public double FontSize { get; set; }

        public FontWeight FontWeight { get; set; }

        public Color ForeColor { get; set; }

        /// <summary>
        /// The text split at its line breaks.
        /// </summary>
        internal string[] TextLines()
        {
            return (Text ?? string.Empty).Replace("\r\n", "\n").Split('\n');
        }
    }

    /// <summary>
    /// A WPF element placed in the text, drawn at Width x Height.
    /// </summary>
    public class InlineUIContainer : Inline
    {
        public UIElement UiElement { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }
    }

    public class ImageInline : Inline
    {
        public Uri UriSource { get; set; }
    }

    /// <summary>
    /// Shows the number of the page it is printed on.
    /// </summary>
    public class PageField : Inline
    {
    }

    public class Border
    {
        public Border(float thickness, BorderStyle style, Color color)
        {
            Thickness = thickness;
            Style = style;
            Color = color;
        }

        internal float Thickness { get; private set; }

        internal BorderStyle Style { get; private set; }

        internal Color Color { get; private set; }
    }

    public class TableBorders
    {
        public TableBorders(Border all)
        {
            All = all;
        }

        internal Border All { get; private set; }
    }

    public class TableCellBorders
    {
        public TableCellBorders(Border all)
        {
            All = all;
        }

        internal Border All { get; private set; }
    }

    public class TableWidthUnit
    {
        public TableWidthUnit(double value)
        {
            Value = value;
        }

        internal double Value { get; private set; }
    }

    public class Table : Block
    {
        public Table()
        {
            Rows = new Collection<TableRow>();
        }

        public Collection<TableRow> Rows { get; }

        public TableBorders Borders { get; set; }

        /// <summary>
        /// The cell's own border, else the table's.
        /// </summary>
        internal Border BorderOf(TableCell cell)
        {
            return cell.Borders != null ? cell.Borders.All : Borders != null ? Borders.All : null;
        }

        /// <summary>
        /// The column widths: each column takes the first preferred width given for it, columns
        /// with none share what is left, and all shrink together to fit the available width.
        /// </summary>
        internal double[] ColumnWidths(double available)
        {
            int count = Rows.Count == 0 ? 0 : Rows.Max(r => r.Cells.Sum(c => Math.Max(1, c.ColumnSpan)));
            double[] widths = new double[count];
            foreach (TableRow row in Rows)
            {
                int column = 0;
                foreach (TableCell cell in row.Cells)
                {
                    if (cell.ColumnSpan <= 1 && widths[column] == 0 && cell.PreferredWidth != null)
                        widths[column] = cell.PreferredWidth.Value;
                    column += Math.Max(1, cell.ColumnSpan);
                }
            }
            int unset = widths.Count(w => w == 0);
            double share = unset == 0 ? 0 : Math.Max(available - widths.Sum(), available / 2) / unset;
            for (int i = 0; i < count; i++)
                if (widths[i] == 0)
                    widths[i] = share;
            double scale = Math.Min(1, available / Math.Max(1, widths.Sum()));
            return widths.Select(w => w * scale).ToArray();
        }
    }

    public class TableRow
    {
        public TableRow()
        {
            Cells = new Collection<TableCell>();
        }

        public Collection<TableCell> Cells { get; }

        public double Height { get; set; }
    }

    public class TableCell
    {
        public TableCell()
        {
            Blocks = new Collection<Block>();
            ColumnSpan = 1;
            Padding = new Padding(0, 0, 0, 0);
        }

        public Collection<Block> Blocks { get; }

        public Color Background { get; set; }

        public TableCellBorders Borders { get; set; }

        public int ColumnSpan { get; set; }

        public Padding Padding { get; set; }

        public TableWidthUnit PreferredWidth { get; set; }

        public RadTextAlignment TextAlignment { get; set; }

        public RadVerticalAlignment VerticalAlignment { get; set; }
    }
}
