// Stand-in for the spreadsheet host program's automation library (Evmeria.Excel9): a block of
// cells. Values go to the sheet; formatting is kept on the range object, as nothing is drawn.
namespace Evmeria.Excel9
{
    public class Range
    {
        // Every cell is laid out at one size, in points, as no column or row is ever drawn.
        private const double CellWidth = 48;
        private const double CellHeight = 15;

        private readonly Worksheet sheet;
        private readonly int row1;
        private readonly int column1;
        private readonly int row2;
        private readonly int column2;

        internal Range(Worksheet sheet, int row1, int column1, int row2, int column2)
        {
            this.sheet = sheet;
            this.row1 = row1;
            this.column1 = column1;
            this.row2 = row2;
            this.column2 = column2;
            this.Font = new Font();
            this.Borders = new Borders();
            this.Interior = new Interior();
        }

        public Font Font { get; private set; }

        public Borders Borders { get; private set; }

        public Interior Interior { get; private set; }

        public object NumberFormat { get; set; }

        public object HorizontalAlignment { get; set; }

        public object VerticalAlignment { get; set; }

        public object MergeCells { get; set; }

        public object ColumnWidth { get; set; }

        public object WrapText { get; set; }

        public object ShrinkToFit { get; set; }

        public Range Cells
        {
            get { return this; }
        }

        public Range EntireColumn
        {
            get { return new Range(this.sheet, 1, this.column1, int.MaxValue, this.column2); }
        }

        /// <summary>
        /// The cell at row and column counted from this range's top left cell (1, 1); setting it
        /// writes the cell's value.
        /// </summary>
        public dynamic this[object row, object column]
        {
            get
            {
                int r = this.row1 + System.Convert.ToInt32(row) - 1;
                int c = this.column1 + System.Convert.ToInt32(column) - 1;
                return new Range(this.sheet, r, c, r, c);
            }
            set
            {
                this.sheet.SetValue(this.row1 + System.Convert.ToInt32(row) - 1, this.column1 + System.Convert.ToInt32(column) - 1, (object)value);
            }
        }

        /// <summary>
        /// Reads the top left cell; writing fills every cell of the range.
        /// </summary>
        public object Value2
        {
            get
            {
                return this.sheet.GetValue(this.row1, this.column1);
            }
            set
            {
                for (int r = this.row1; r <= this.row2; r++)
                {
                    for (int c = this.column1; c <= this.column2; c++)
                    {
                        this.sheet.SetValue(r, c, value);
                    }
                }
            }
        }

        public double Left
        {
            get { return (this.column1 - 1) * CellWidth; }
        }

        public double Top
        {
            get { return (this.row1 - 1) * CellHeight; }
        }

        public double Width
        {
            get { return (this.column2 - this.column1 + 1) * CellWidth; }
        }

        public double Height
        {
            get { return (this.row2 - this.row1 + 1) * CellHeight; }
        }

        public void BorderAround(XlLineStyle lineStyle, XlBorderWeight weight, XlColorIndex colorIndex, object color)
        {
            this.Borders.LineStyle = lineStyle;
            this.Borders.Weight = weight;
            this.Borders.Color = color;
        }

        /// <summary>
        /// Nothing to do: no selection is shown.
        /// </summary>
        public void Select()
        {
        }

        /// <summary>
        /// Nothing to do: no text is laid out.
        /// </summary>
        public void Justify()
        {
        }

        /// <summary>
        /// Nothing to do: no text is laid out.
        /// </summary>
        public void AutoFit()
        {
        }
    }

    public class Font
    {
        public object Name { get; set; }

        public object Size { get; set; }

        public object Bold { get; set; }

        public object Color { get; set; }
    }

    public class Borders
    {
        public object Color { get; set; }

        public object LineStyle { get; set; }

        public object Weight { get; set; }
    }

    public class Interior
    {
        public object Color { get; set; }
    }
}
