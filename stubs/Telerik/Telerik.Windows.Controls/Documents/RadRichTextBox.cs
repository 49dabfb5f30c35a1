// Plain stand-in for Telerik UI for WPF: RadRichTextBox shows and prints a RadDocument by
// turning it into a WPF FlowDocument inside a RichTextBox.
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.UI;
using M = Telerik.Windows.Documents.Model;

namespace Telerik.Windows.Documents.UI
{
    public enum PrintMode
    {
        Native
    }
}

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Telerik's RadRichTextBox is its own control and not a WPF RichTextBox. This stub derives
    /// from RichTextBox, so WPF's RichTextBox members, such as base.Document, can be reached
    /// through it.
    /// </summary>
    public class RadRichTextBox : RichTextBox
    {
        private M.RadDocument document;

        public new M.RadDocument Document
        {
            get { return document; }
            // The RadDocument is converted once, when it is set. Typing in the box changes only
            // the FlowDocument, so the getter keeps returning the document as it was set. In
            // Telerik, Document is the live document being edited.
            set
            {
                document = value;
                base.Document = value == null ? new FlowDocument() : ToFlowDocument(value);
            }
        }

        public bool IsSpellCheckingEnabled
        {
            get { return SpellCheck.GetIsEnabled(this); }
            set { SpellCheck.SetIsEnabled(this, value); }
        }

        /// <summary>
        /// Asks for a printer and prints the document's pages there.
        /// </summary>
        public void Print(string documentName, PrintMode printMode)
        {
            PrintDialog dialog = new PrintDialog();
            if (dialog.ShowDialog() == true)
                dialog.PrintDocument(((IDocumentPaginatorSource)base.Document).DocumentPaginator, documentName);
        }

        private static FlowDocument ToFlowDocument(M.RadDocument source)
        {
            Size page = source.PageSize;
            Padding margin = source.SectionDefaultPageMargin;
            FlowDocument flow = new FlowDocument
            {
                PageWidth = page.Width,
                PageHeight = page.Height,
                PagePadding = new Thickness(margin.Left, margin.Top, margin.Right, margin.Bottom),
                ColumnWidth = double.PositiveInfinity
            };
            foreach (M.Section section in source.Sections)
            {
                Section part = new Section { BreakPageBefore = flow.Blocks.Count > 0 };
                foreach (M.Block block in section.Blocks)
                    part.Blocks.Add(ToBlock(block, page.Width - margin.Left - margin.Right));
                flow.Blocks.Add(part);
            }
            return flow;
        }

        private static Block ToBlock(M.Block block, double width)
        {
            M.Table table = block as M.Table;
            if (table == null)
                return ToParagraph((M.Paragraph)block, null);
            Table result = new Table { CellSpacing = 0 };
            double[] columns = table.ColumnWidths(width);
            foreach (double column in columns)
                result.Columns.Add(new TableColumn { Width = new GridLength(column) });
            TableRowGroup rows = new TableRowGroup();
            result.RowGroups.Add(rows);
            foreach (M.TableRow row in table.Rows)
            {
                TableRow resultRow = new TableRow();
                rows.Rows.Add(resultRow);
                foreach (M.TableCell cell in row.Cells)
                {
                    M.Border border = table.BorderOf(cell);
                    TableCell resultCell = new TableCell
                    {
                        ColumnSpan = cell.ColumnSpan,
                        Padding = new Thickness(cell.Padding.Left, cell.Padding.Top, cell.Padding.Right, cell.Padding.Bottom),
                        Background = new SolidColorBrush(cell.Background)
                    };
                    if (border != null && border.Style != M.BorderStyle.None)
                    {
                        resultCell.BorderBrush = new SolidColorBrush(border.Color);
                        resultCell.BorderThickness = new Thickness(border.Thickness);
                    }
                    foreach (M.Paragraph paragraph in cell.Blocks.OfType<M.Paragraph>())
                        resultCell.Blocks.Add(ToParagraph(paragraph, cell.TextAlignment));
                    resultRow.Cells.Add(resultCell);
                }
            }
            return result;
        }

        private static Paragraph ToParagraph(M.Paragraph paragraph, RadTextAlignment? cellAlignment)
        {
            RadTextAlignment alignment = cellAlignment ?? paragraph.TextAlignment;
            Paragraph result = new Paragraph
            {
                Margin = new Thickness(0),
                TextAlignment = alignment == RadTextAlignment.Center ? TextAlignment.Center : alignment == RadTextAlignment.Right ? TextAlignment.Right : TextAlignment.Left
            };
            foreach (M.Inline inline in paragraph.Inlines)
            {
                if (inline is M.Span)
                {
                    M.Span span = (M.Span)inline;
                    string[] parts = span.TextLines();
                    for (int i = 0; i < parts.Length; i++)
                    {
                        if (i > 0)
                            result.Inlines.Add(new LineBreak());
                        Run run = new Run(parts[i]) { FontSize = span.FontSize, FontWeight = span.FontWeight, Foreground = new SolidColorBrush(span.ForeColor) };
                        if (span.FontFamily != null)
                            run.FontFamily = span.FontFamily;
                        result.Inlines.Add(run);
                    }
                }
                else if (inline is M.InlineUIContainer)
                {
                    M.InlineUIContainer container = (M.InlineUIContainer)inline;
                    FrameworkElement element = container.UiElement as FrameworkElement;
                    if (element != null)
                    {
                        element.Width = container.Width;
                        element.Height = container.Height;
                    }
                    result.Inlines.Add(new InlineUIContainer(container.UiElement));
                }
                else if (inline is M.ImageInline)
                {
                    result.Inlines.Add(new InlineUIContainer(new Image { Source = new BitmapImage(((M.ImageInline)inline).UriSource), Stretch = Stretch.None }));
                }
            }
            return result;
        }
    }
}
