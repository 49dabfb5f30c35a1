// Stand-in for the spreadsheet host program's automation library (Evmeria.Excel9). No host
// program runs here: workbooks, sheets and cells are kept in memory only, and nothing is shown,
// printed or written to disk.
using System.Collections.Generic;

namespace Evmeria.Excel9
{
    public enum XlWBATemplate
    {
        xlWBATWorksheet
    }

    public enum XlSaveAsAccessMode
    {
        xlNoChange
    }

    public enum XlColorIndex
    {
        xlColorIndexAutomatic
    }

    public enum XlHAlign
    {
        xlHAlignLeft,
        xlHAlignCenter,
        xlHAlignRight
    }

    public enum XlVAlign
    {
    }

    public enum XlLineStyle
    {
    }

    public enum XlBorderWeight
    {
    }

    public enum XlPageOrientation
    {
    }

    public enum XlPaperSize
    {
    }

    public enum XlOrder
    {
    }

    /// <summary>
    /// The host program: its open workbooks and the sheet last activated.
    /// </summary>
    public class Application
    {
        public Application()
        {
            this.Workbooks = new Workbooks(this);
        }

        public bool UserControl { get; set; }

        public bool DisplayAlerts { get; set; }

        public bool Visible { get; set; }

        public Workbooks Workbooks { get; private set; }

        internal Worksheet ActiveSheet { get; set; }

        /// <summary>
        /// All columns of the active sheet.
        /// </summary>
        public Range Columns
        {
            get { return new Range(this.ActiveSheet, 1, 1, int.MaxValue, int.MaxValue); }
        }

        public double InchesToPoints(double inches)
        {
            return inches * 72;
        }

        public double CentimetersToPoints(double centimeters)
        {
            return centimeters * 72 / 2.54;
        }

        public void Quit()
        {
            this.Workbooks.Close();
        }
    }

    public class Workbooks
    {
        private readonly Application application;
        private readonly List<_Workbook> workbooks = new List<_Workbook>();

        internal Workbooks(Application application)
        {
            this.application = application;
        }

        /// <summary>
        /// A new workbook holding one empty sheet.
        /// </summary>
        public _Workbook Add(object template)
        {
            var workbook = new _Workbook(this);
            this.workbooks.Add(workbook);
            return workbook;
        }

        /// <summary>
        /// The file's contents cannot be read without the host program, so the workbook opened
        /// from it starts with one empty sheet.
        /// </summary>
        public _Workbook Open(string filename, object updateLinks, object readOnly, object format, object password, object writeResPassword, object ignoreReadOnlyRecommended, object origin, object delimiter, object editable, object notify, object converter, object addToMru)
        {
            if (!System.IO.File.Exists(filename))
            {
                throw new System.IO.FileNotFoundException(filename);
            }
            return this.Add(null);
        }

        public void Close()
        {
            this.workbooks.Clear();
            this.application.ActiveSheet = null;
        }

        internal Application Application
        {
            get { return this.application; }
        }

        internal void Remove(_Workbook workbook)
        {
            this.workbooks.Remove(workbook);
        }
    }

    public class _Workbook
    {
        private readonly Workbooks workbooks;

        internal _Workbook(Workbooks workbooks)
        {
            this.workbooks = workbooks;
            this.Worksheets = new Sheets(workbooks.Application);
            this.Worksheets.Add(null, null, 1, null);
        }

        public Sheets Worksheets { get; private set; }

        public void Close(bool saveChanges, object filename, object routeWorkbook)
        {
            this.workbooks.Remove(this);
        }

        public void SaveAs(object filename, object fileFormat, object password, object writeResPassword, object readOnlyRecommended, object createBackup, XlSaveAsAccessMode accessMode, object conflictResolution, object addToMru, object textCodepage, object textVisualLayout)
        {
        }
    }

    /// <summary>
    /// The sheets of one workbook, numbered from 1.
    /// </summary>
    public class Sheets : System.Collections.IEnumerable
    {
        private readonly Application application;
        private readonly List<Worksheet> sheets = new List<Worksheet>();
        private int sheetsAdded;

        internal Sheets(Application application)
        {
            this.application = application;
        }

        public int Count
        {
            get { return this.sheets.Count; }
        }

        /// <summary>
        /// By number (from 1) or by name.
        /// </summary>
        public object this[object index]
        {
            get
            {
                var name = index as string;
                if (name != null)
                {
                    return this.sheets.Find(s => s.Name == name);
                }
                return this.sheets[System.Convert.ToInt32(index) - 1];
            }
        }

        /// <summary>
        /// Adds one sheet, before the sheet given as before, else after the sheet given as after,
        /// else at the end.
        /// </summary>
        public object Add(object before, object after, object count, object type)
        {
            this.sheetsAdded++;
            var sheet = new Worksheet(this.application, this, "Sheet" + this.sheetsAdded);
            var position = this.sheets.IndexOf(before as Worksheet);
            if (position < 0)
            {
                position = this.sheets.IndexOf(after as Worksheet);
                position = position < 0 ? this.sheets.Count : position + 1;
            }
            this.sheets.Insert(position, sheet);
            return sheet;
        }

        /// <summary>
        /// Goes over a copy, so sheets may be deleted while going over them.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return this.sheets.ToArray().GetEnumerator();
        }

        internal void Remove(Worksheet sheet)
        {
            this.sheets.Remove(sheet);
        }
    }
}
