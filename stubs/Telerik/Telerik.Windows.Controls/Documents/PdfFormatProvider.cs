// Plain stand-in for Telerik UI for WPF: PdfFormatProvider writes a RadDocument's text, tables,
// images and placed WPF elements to a PDF through PDFsharp.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using PdfSharp.Snippets.Font;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model;

namespace Telerik.Windows.Documents.FormatProviders.Pdf
{
    public enum PdfInlineUIContainersExportMode
    {
        None,
        Image
    }

    public class PdfExportSettings
    {
        public PdfInlineUIContainersExportMode InlineUIContainersExportMode { get; set; }

        /// <summary>
        /// This stub never reads FloatingUIContainersExportMode, so it has no effect on the PDF; in
        /// Telerik it chooses whether floating UI containers are exported as images.
        /// </summary>
        public PdfInlineUIContainersExportMode FloatingUIContainersExportMode { get; set; }
    }

    public class PdfFormatProvider
    {
        static PdfFormatProvider()
        {
            // Fonts the system lacks (on machines without the Windows fonts) fall back to a built-in one.
            if (GlobalFontSettings.FallbackFontResolver == null)
                GlobalFontSettings.FallbackFontResolver = new FailsafeFontResolver();
        }

        public PdfFormatProvider()
        {
            ExportSettings = new PdfExportSettings();
        }

        public PdfExportSettings ExportSettings { get; set; }

        public void Export(RadDocument document, Stream output)
        {
            new PdfWriter(document, ExportSettings).Write(output);
        }
    }

    /// <summary>
    /// Lays the document out page by page: each section starts a page, paragraphs wrap by word,
    /// table rows move whole to the next page, and each page gets its section's footer.
    /// Sizes are device-independent pixels (1/96 inch).
    /// </summary>
    internal class PdfWriter
    {
        private class Piece
        {
            public string Text;
            public XFont Font;
            public XBrush Brush;
            public XImage Image;
            public bool PageNumber;
            public double Width;
            public double Height;
        }

        private class Line
        {
            public List<Piece> Pieces = new List<Piece>();
            public double Width;
            public double Height;
        }

        private readonly RadDocument document;
        private readonly PdfExportSettings settings;
        private readonly PdfDocument pdf = new PdfDocument();
        private readonly List<Section> pageSections = new List<Section>();
        private XGraphics gfx;
        private double y;
        private int pageNumber;

        public PdfWriter(RadDocument document, PdfExportSettings settings)
        {
            this.document = document;
            this.settings = settings;
        }

        private Padding Margin
        {
            get { return document.SectionDefaultPageMargin; }
        }

        private double ContentWidth
        {
            get { return document.PageSize.Width - Margin.Left - Margin.Right; }
        }

        private double Bottom
        {
            get { return document.PageSize.Height - Margin.Bottom; }
        }

        public void Write(Stream output)
        {
            foreach (Section section in document.Sections)
            {
                NewPage(section);
                foreach (Block block in section.Blocks)
                {
                    if (block is Paragraph)
                        WriteParagraph((Paragraph)block);
                    else if (block is Table)
                        WriteTable((Table)block);
                }
            }
            if (gfx == null)
                NewPage(null);
            gfx.Dispose();
            WriteFooters();
            pdf.Save(output, false);
        }

        private void NewPage(Section section)
        {
            if (gfx != null)
                gfx.Dispose();
            PdfPage page = pdf.AddPage();
            page.Width = XUnit.FromPoint(document.PageSize.Width * 0.75);
            page.Height = XUnit.FromPoint(document.PageSize.Height * 0.75);
            gfx = XGraphics.FromPdfPage(page);
            gfx.ScaleTransform(0.75);
            pageSections.Add(section ?? pageSections.LastOrDefault());
            pageNumber = pageSections.Count;
            y = Margin.Top;
        }

        private void BreakPageFor(double height)
        {
            if (y + height > Bottom && y > Margin.Top)
                NewPage(pageSections.Last());
        }

        private void WriteFooters()
        {
            for (int i = 0; i < pdf.PageCount; i++)
            {
                // Only each section's default footer is drawn, on every page of that section, and
                // headers are never drawn. Telerik also draws headers, and uses first-page and
                // even-page footers where the section asks for them.
                RadDocument body = pageSections[i] == null ? null : pageSections[i].Footers.Default.Body;
                if (body == null)
                    continue;
                using (gfx = XGraphics.FromPdfPage(pdf.Pages[i]))
                {
                    gfx.ScaleTransform(0.75);
                    pageNumber = i + 1;
                    y = Bottom + 10;
                    foreach (Paragraph paragraph in body.Sections.SelectMany(s => s.Blocks).OfType<Paragraph>())
                        foreach (Line line in Lines(paragraph, ContentWidth))
                            DrawLine(line, Margin.Left, ContentWidth, paragraph.TextAlignment);
                }
            }
        }

        private void WriteParagraph(Paragraph paragraph)
        {
            foreach (Line line in Lines(paragraph, ContentWidth))
            {
                BreakPageFor(line.Height);
                DrawLine(line, Margin.Left, ContentWidth, paragraph.TextAlignment);
            }
        }

        private void WriteTable(Table table)
        {
            double[] columns = table.ColumnWidths(ContentWidth);
            foreach (TableRow row in table.Rows)
            {
                // Each cell's paragraphs are laid out in the width of the columns it spans.
                var cells = new List<Tuple<TableCell, double, double, List<Line>>>();
                int column = 0;
                double x = Margin.Left;
                foreach (TableCell cell in row.Cells)
                {
                    int span = Math.Max(1, cell.ColumnSpan);
                    double width = columns.Skip(column).Take(span).Sum();
                    double inner = Math.Max(1, width - cell.Padding.Left - cell.Padding.Right);
                    List<Line> lines = cell.Blocks.OfType<Paragraph>().SelectMany(p => Lines(p, inner)).ToList();
                    cells.Add(Tuple.Create(cell, x, width, lines));
                    column += span;
                    x += width;
                }
                double height = Math.Max(row.Height, cells.Count == 0 ? 0
                    : cells.Max(c => c.Item1.Padding.Top + c.Item1.Padding.Bottom + c.Item4.Sum(l => l.Height)));
                BreakPageFor(height);
                foreach (var c in cells)
                {
                    TableCell cell = c.Item1;
                    if (cell.Background.A > 0)
                        gfx.DrawRectangle(new XSolidBrush(ToXColor(cell.Background)), c.Item2, y, c.Item3, height);
                    double top = y;
                    double content = cell.Padding.Top + cell.Padding.Bottom + c.Item4.Sum(l => l.Height);
                    y += cell.Padding.Top + (cell.VerticalAlignment == RadVerticalAlignment.Center ? (height - content) / 2 : 0);
                    foreach (Line line in c.Item4)
                        DrawLine(line, c.Item2 + cell.Padding.Left, c.Item3 - cell.Padding.Left - cell.Padding.Right, cell.TextAlignment);
                    y = top;
                    Border border = table.BorderOf(cell);
                    if (border != null && border.Style != BorderStyle.None && border.Thickness > 0)
                    {
                        XPen pen = new XPen(ToXColor(border.Color), border.Thickness);
                        if (border.Style == BorderStyle.Dotted)
                            pen.DashStyle = XDashStyle.Dot;
                        gfx.DrawRectangle(pen, c.Item2, y, c.Item3, height);
                    }
                }
                y += height;
            }
        }

        /// <summary>
        /// Breaks the paragraph into lines no wider than width, at spaces and line breaks.
        /// </summary>
        private List<Line> Lines(Paragraph paragraph, double width)
        {
            List<Line> lines = new List<Line>();
            Line line = new Line();
            Action<Piece> add = piece =>
            {
                if (line.Pieces.Count > 0 && line.Width + piece.Width > width)
                {
                    lines.Add(line);
                    line = new Line();
                }
                line.Pieces.Add(piece);
                line.Width += piece.Width;
                line.Height = Math.Max(line.Height, piece.Height);
            };
            foreach (Inline inline in paragraph.Inlines)
            {
                if (inline is Span)
                {
                    Span span = (Span)inline;
                    // Only the span's font family, size, bold weight and colour reach the PDF, so
                    // italic and underlined spans come out plain. Telerik's PDF export keeps those
                    // styles.
                    XFont font = new XFont(span.FontFamily == null ? "Arial" : span.FontFamily.Source, span.FontSize,
                        span.FontWeight >= FontWeights.Bold ? XFontStyleEx.Bold : XFontStyleEx.Regular);
                    XBrush brush = new XSolidBrush(ToXColor(span.ForeColor));
                    string[] parts = span.TextLines();
                    for (int i = 0; i < parts.Length; i++)
                    {
                        if (i > 0)
                        {
                            line.Height = Math.Max(line.Height, font.GetHeight());
                            lines.Add(line);
                            line = new Line();
                        }
                        foreach (string word in Regex.Split(parts[i], @"(?<= )").Where(w => w.Length > 0))
                            add(new Piece { Text = word, Font = font, Brush = brush, Width = gfx.MeasureString(word, font).Width, Height = font.GetHeight() });
                    }
                }
                else if (inline is PageField)
                {
                    XFont font = new XFont("Arial", 12, XFontStyleEx.Regular);
                    add(new Piece { PageNumber = true, Font = font, Brush = XBrushes.Black, Width = gfx.MeasureString("000", font).Width, Height = font.GetHeight() });
                }
                else if (inline is ImageInline)
                {
                    Uri uri = ((ImageInline)inline).UriSource;
                    BitmapSource bitmap = BitmapFrame.Create(uri.IsAbsoluteUri ? uri : new Uri(new Uri("pack://application:,,,/"), uri));
                    add(new Piece { Image = ToXImage(bitmap), Width = bitmap.Width, Height = bitmap.Height });
                }
                else if (inline is InlineUIContainer && settings.InlineUIContainersExportMode == PdfInlineUIContainersExportMode.Image)
                {
                    InlineUIContainer container = (InlineUIContainer)inline;
                    add(new Piece { Image = ToXImage(Render(container.UiElement, container.Width, container.Height)), Width = container.Width, Height = container.Height });
                }
            }
            lines.Add(line);
            return lines;
        }

        private void DrawLine(Line line, double x, double width, RadTextAlignment alignment)
        {
            x += alignment == RadTextAlignment.Center ? (width - line.Width) / 2 : alignment == RadTextAlignment.Right ? width - line.Width : 0;
            foreach (Piece piece in line.Pieces)
            {
                if (piece.Image != null)
                    gfx.DrawImage(piece.Image, x, y + line.Height - piece.Height, piece.Width, piece.Height);
                else
                    gfx.DrawString(piece.PageNumber ? pageNumber.ToString() : piece.Text, piece.Font, piece.Brush, x, y + line.Height - piece.Height, XStringFormats.TopLeft);
                x += piece.Width;
            }
            y += line.Height;
        }

        private static XColor ToXColor(Color color)
        {
            return XColor.FromArgb(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// Draws the element at the given size into a bitmap.
        /// </summary>
        private static BitmapSource Render(UIElement element, double width, double height)
        {
            element.Measure(new Size(width, height));
            element.Arrange(new Rect(0, 0, width, height));
            element.UpdateLayout();
            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)Math.Ceiling(width), (int)Math.Ceiling(height), 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(element);
            return bitmap;
        }

        private static XImage ToXImage(BitmapSource bitmap)
        {
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            MemoryStream stream = new MemoryStream();
            encoder.Save(stream);
            stream.Position = 0;
            return XImage.FromStream(stream);
        }
    }
}
