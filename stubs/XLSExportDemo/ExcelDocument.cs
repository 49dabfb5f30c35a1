// Stand-in for XLSExportDemo's ExcelDocument, writing .xls through NPOI.
using System;
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace XLSExportDemo
{
    public enum Alignment
    {
        General,
        Right
    }

    /// <summary>
    /// Colours of the glucose bands.
    /// </summary>
    public enum ExcelColor
    {
        Glucose1,
        Glucose2,
        Glucose3
    }

    /// <summary>
    /// One cell: its value and how it is shown.
    /// </summary>
    public class ExcelCell
    {
        public object Value { get; set; }

        public System.Drawing.Font Font { get; set; }

        public Alignment Alignment { get; set; }
    }

    /// <summary>
    /// A one-sheet workbook whose cells are kept until Save writes them as .xls.
    /// </summary>
    public class ExcelDocument
    {
        private readonly Dictionary<Tuple<int, int>, ExcelCell> cells = new Dictionary<Tuple<int, int>, ExcelCell>();
        private readonly Dictionary<int, int> columnWidths = new Dictionary<int, int>();

        /// <summary>
        /// Kept for the caller; .xls (BIFF8) stores the text as Unicode, so every code page reads it.
        /// </summary>
        public int CodePage { get; set; }

        public ExcelCell this[int row, int column]
        {
            get { return Cell(row, column); }
        }

        public ExcelCell Cell(int row, int column)
        {
            Tuple<int, int> key = Tuple.Create(row, column);
            ExcelCell cell;
            if (!cells.TryGetValue(key, out cell))
            {
                cell = new ExcelCell();
                cells.Add(key, cell);
            }
            return cell;
        }

        public void WriteCell(int row, int column, string value)
        {
            Cell(row, column).Value = value;
        }

        /// <summary>
        /// Sets a column's width in pixels.
        /// </summary>
        public void ColumnWidth(int column, int width)
        {
            columnWidths[column] = width;
        }

        public void Save(Stream stream)
        {
            HSSFWorkbook workbook = new HSSFWorkbook();
            ISheet sheet = workbook.CreateSheet();
            Dictionary<string, ICellStyle> styles = new Dictionary<string, ICellStyle>();

            foreach (KeyValuePair<Tuple<int, int>, ExcelCell> entry in cells)
            {
                ExcelCell cell = entry.Value;
                IRow row = sheet.GetRow(entry.Key.Item1) ?? sheet.CreateRow(entry.Key.Item1);
                ICell target = row.CreateCell(entry.Key.Item2);

                if (cell.Value is DateTime)
                    target.SetCellValue((DateTime)cell.Value);
                else if (cell.Value is int || cell.Value is double || cell.Value is decimal)
                    target.SetCellValue(Convert.ToDouble(cell.Value));
                else if (cell.Value != null)
                    target.SetCellValue(cell.Value.ToString());

                // Cells that look alike share one style, since a .xls file holds only about 4000.
                // OriginalFontName is the name asked for, even where that font is not installed.
                bool isDate = cell.Value is DateTime;
                string styleKey = (cell.Font == null ? "" : cell.Font.OriginalFontName + "|" + cell.Font.SizeInPoints + "|" + cell.Font.Bold + "|" + cell.Font.Italic)
                    + "|" + cell.Alignment + "|" + isDate;
                ICellStyle style;
                if (!styles.TryGetValue(styleKey, out style))
                {
                    style = workbook.CreateCellStyle();
                    if (cell.Font != null)
                    {
                        IFont font = workbook.CreateFont();
                        font.FontName = cell.Font.OriginalFontName;
                        font.FontHeightInPoints = cell.Font.SizeInPoints;
                        font.IsBold = cell.Font.Bold;
                        font.IsItalic = cell.Font.Italic;
                        style.SetFont(font);
                    }
                    if (cell.Alignment == Alignment.Right)
                        style.Alignment = HorizontalAlignment.Right;
                    if (isDate)
                        style.DataFormat = HSSFDataFormat.GetBuiltinFormat("m/d/yy");
                    styles.Add(styleKey, style);
                }
                target.CellStyle = style;
            }

            // Excel counts widths in 1/256 of a character, about 7 pixels each.
            foreach (KeyValuePair<int, int> width in columnWidths)
                sheet.SetColumnWidth(width.Key, width.Value * 256 / 7);

            workbook.Write(stream);
        }
    }
}
