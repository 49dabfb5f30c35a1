/*
 * Drives an Excel instance through COM to build a formatted report sheet and save it. Calls follow
 * an order: start the application, then either add a new workbook and sheet, or open
 * ReportTemplate. Next pick a range with SetRange, then write values and apply formatting, page
 * setup and pictures to that sheet or range, and finally save and close. The application,
 * workbook, sheet and current range live in fields shared by all methods, and most methods
 * silently do nothing while the object they need is still null. Many methods catch COM errors and
 * show them through clsShowMsg instead of throwing.
 */
namespace MilaBex.Core
{
    using Evmeria.Excel9;
    using System;
    using System.Collections;
    using System.Data;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows.Forms;

    public class clsExcelReport
    {
        public enum FontName
        {
            Tahoma,
            Verdana,
            ARIAL,
            Sanserif,
            Calibri,
            // Font names the client also uses (ToString gives the name), numbered after the above.
            Arial, Times_New_Roman
        }

        public enum Units
        {
            Inches,
            Centimeters
        }

        /// <summary>
        /// Values follow Excel's color packing of red + green * 256 + blue * 65536, so Red is 255
        /// and Blue is 16711680.
        /// </summary>
        public enum ExcelColor
        {
            Black = 0,
            White = 16777215,
            Red = 255,
            Yellow = 65535,
            Blue = 16711680,
            Green = 65280,
            Gray = 12566463,
            Light = 1234154,
            // Other spellings the client uses for black.
            BLACK = Black, black = Black
        }

        private Evmeria.Excel9.Application oExcelApp;
        private Workbooks oExcelWBs;
        private _Workbook oExcelWB;
        private Sheets oExcelWSs;
        private Worksheet oExcelWS;
        private Range oExcelRange;
        /// <summary>
        /// Missing.Value is passed for optional COM parameters so Excel uses its defaults; oNull
        /// below holds the same value under another type.
        /// </summary>
        private object oMissing = System.Reflection.Missing.Value;
        /// <summary>
        /// Backing field of ReportTemplate.
        /// </summary>
        private string sReportTemplate;
        /// <summary>
        /// Output path, set only through ExcelFileName; SaveAsWorksheet writes to it and
        /// DeleteExcelReport removes it.
        /// </summary>
        public string strExcelFile;
        /// <summary>
        /// File name passed to Workbook.Close in CloseWorkbook; it stays empty unless a caller
        /// assigns it.
        /// </summary>
        public string strExcelFileName = string.Empty;
        private System.Reflection.Missing oNull = System.Reflection.Missing.Value;
        /// <summary>
        /// Column letters in order, filled by the ExcelFileName setter; an entry's position + 1 is
        /// its column number.
        /// </summary>
        private ArrayList arrlC = new ArrayList();
        /// <summary>
        /// Static, so every instance shares one counter; OpenWorkSheet resets it to zero.
        /// </summary>
        private static int intPasteErrorCounter;

        public clsExcelReport()
        {
        }

        /// <summary>
        /// Write-only. Setting it removes any file already at that path and appends the column
        /// letters used by getLetterToDigit and GetDigitToLetter. Setting it again appends another
        /// full set; IndexOf and the indexer still hit the first copy, so lookups give the same
        /// results.
        /// </summary>
        public string ExcelFileName
        {
            set
            {
                this.strExcelFile = value;
                if (File.Exists(this.strExcelFile))
                {
                    File.Delete(this.strExcelFile);
                }
                // A to Z fill positions 0 to 25, AA to AZ 26 to 51, BA to BZ 52 to 77: 78 entries
                // per set.
                this.arrlC.Add("A");
                this.arrlC.Add("B");
                this.arrlC.Add("C");
                this.arrlC.Add("D");
                this.arrlC.Add("E");
                this.arrlC.Add("F");
                this.arrlC.Add("G");
                this.arrlC.Add("H");
                this.arrlC.Add("I");
                this.arrlC.Add("J");
                this.arrlC.Add("K");
                this.arrlC.Add("L");
                this.arrlC.Add("M");
                this.arrlC.Add("N");
                this.arrlC.Add("O");
                this.arrlC.Add("P");
                this.arrlC.Add("Q");
                this.arrlC.Add("R");
                this.arrlC.Add("S");
                this.arrlC.Add("T");
                this.arrlC.Add("U");
                this.arrlC.Add("V");
                this.arrlC.Add("W");
                this.arrlC.Add("X");
                this.arrlC.Add("Y");
                this.arrlC.Add("Z");
                this.arrlC.Add("AA");
                this.arrlC.Add("AB");
                this.arrlC.Add("AC");
                this.arrlC.Add("AD");
                this.arrlC.Add("AE");
                this.arrlC.Add("AF");
                this.arrlC.Add("AG");
                this.arrlC.Add("AH");
                this.arrlC.Add("AI");
                this.arrlC.Add("AJ");
                this.arrlC.Add("AK");
                this.arrlC.Add("AL");
                this.arrlC.Add("AM");
                this.arrlC.Add("AN");
                this.arrlC.Add("AO");
                this.arrlC.Add("AP");
                this.arrlC.Add("AQ");
                this.arrlC.Add("AR");
                this.arrlC.Add("AS");
                this.arrlC.Add("AT");
                this.arrlC.Add("AU");
                this.arrlC.Add("AV");
                this.arrlC.Add("AW");
                this.arrlC.Add("AX");
                this.arrlC.Add("AY");
                this.arrlC.Add("AZ");
                this.arrlC.Add("BA");
                this.arrlC.Add("BB");
                this.arrlC.Add("BC");
                this.arrlC.Add("BD");
                this.arrlC.Add("BE");
                this.arrlC.Add("BF");
                this.arrlC.Add("BG");
                this.arrlC.Add("BH");
                this.arrlC.Add("BI");
                this.arrlC.Add("BJ");
                this.arrlC.Add("BK");
                this.arrlC.Add("BL");
                this.arrlC.Add("BM");
                this.arrlC.Add("BN");
                this.arrlC.Add("BO");
                this.arrlC.Add("BP");
                this.arrlC.Add("BQ");
                this.arrlC.Add("BR");
                this.arrlC.Add("BS");
                this.arrlC.Add("BT");
                this.arrlC.Add("BU");
                this.arrlC.Add("BV");
                this.arrlC.Add("BW");
                this.arrlC.Add("BX");
                this.arrlC.Add("BY");
                this.arrlC.Add("BZ");
            }
        }

        public void OpenExcelApplication()
        {
            // Creates the COM class registered under this CLSID and casts it to the interop
            // Application; creation throws when no such class is registered on the machine.
            System.Type typeFromCLSID = System.Type.GetTypeFromCLSID(new System.Guid("00024500-0000-0000-C000-000000000046"));
            this.oExcelApp = (Evmeria.Excel9.Application)Activator.CreateInstance(typeFromCLSID);
            // UserControl false leaves the instance under program control, and DisplayAlerts false
            // keeps Excel prompts from waiting for a user during automated calls.
            this.oExcelApp.UserControl = false;
            this.oExcelApp.DisplayAlerts = false;
        }

        /// <summary>
        /// Needs OpenExcelApplication first; with no application nothing happens.
        /// </summary>
        public void OpenWorkBook()
        {
            try
            {
                if (this.oExcelApp != null)
                {
                    this.oExcelWBs = this.oExcelApp.Workbooks;
                    // The xlWBATWorksheet template gives a new workbook holding a single
                    // worksheet.
                    this.oExcelWB = this.oExcelWBs.Add(XlWBATemplate.xlWBATWorksheet);
                }
            }
            catch (Exception exception)
            {
                clsShowMsg.ShowErrorMsg(exception.ToString());
            }
        }

        public void OpenWorkSheet(string WorksheetName)
        {
            try
            {
                if (this.oExcelWB != null)
                {
                    this.oExcelWSs = this.oExcelWB.Worksheets;
                    // Each new sheet starts the shared counter at zero.
                    intPasteErrorCounter = 0;
                    // Adds one worksheet with the current last sheet as the Before argument, so
                    // the new sheet lands just before it.
                    this.oExcelWS = (Worksheet)(dynamic)this.oExcelWSs.Add(this.oExcelWSs[(dynamic)this.oExcelWSs.Count], this.oNull, 1, this.oNull);
                    this.oExcelWS.Activate();
                    this.oExcelWS.Name = WorksheetName;
                    // Deletes every sheet whose name differs, leaving the new sheet as the only
                    // one; IsWorksheetExist then returns false for this workbook.
                    foreach (Evmeria.Excel9._Worksheet sheet in this.oExcelWSs)
                    {
                        if (WorksheetName != sheet.Name)
                        {
                            sheet.Delete();
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                clsShowMsg.ShowErrorMsg(exception.ToString());
            }
        }

        public void OpenExcelFile()
        {
            if (File.Exists(this.strExcelFile))
            {
            }
        }

        /// <summary>
        /// Forcing a collection first finalizes released COM wrappers, then a new process is
        /// started with the path as its FileName. Nothing happens when the file does not exist.
        /// </summary>
        public void OpenExcelFile(string ExcelFile)
        {
            if (File.Exists(ExcelFile))
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                new Process { StartInfo = { FileName = ExcelFile } }.Start();
            }
        }

        /// <summary>
        /// Releases the sheet wrapper but leaves oExcelWS assigned, since ReleaseComObject clears
        /// only its own parameter.
        /// </summary>
        public void CloseWorksheet()
        {
            try
            {
                if (this.oExcelWS != null)
                {
                    this.ReleaseComObject(this.oExcelWS);
                }
            }
            catch (Exception exception)
            {
                clsShowMsg.ShowErrorMsg(exception.ToString());
            }
        }

        /// <summary>
        /// Order matters: the sheet collection wrapper goes first, then the workbook is closed,
        /// saving changes under strExcelFileName when blnSaveChange is true, and released; last,
        /// every workbook still open is closed through the Workbooks collection. The fields keep
        /// their references afterward.
        /// </summary>
        public void CloseWorkbook(bool blnSaveChange)
        {
            try
            {
                if (this.oExcelWSs != null)
                {
                    this.ReleaseComObject(this.oExcelWSs);
                }
                if (this.oExcelWB != null)
                {
                    this.oExcelWB.Close(blnSaveChange, this.strExcelFileName, this.oNull);
                }
                this.ReleaseComObject(this.oExcelWB);
                if (this.oExcelWBs != null)
                {
                    this.oExcelWBs.Close();
                }
                this.ReleaseComObject(this.oExcelWBs);
            }
            catch (Exception exception)
            {
                clsShowMsg.ShowErrorMsg(exception.ToString());
            }
        }

        /// <summary>
        /// Releases wrappers from the current range up through sheet, sheets, workbook and
        /// workbooks, then quits and releases the application. Only oExcelApp is set to null here.
        /// </summary>
        public void CloseExcelApplication()
        {
            try
            {
                if (this.oExcelRange != null)
                {
                    this.ReleaseComObject(this.oExcelRange);
                }
                if (this.oExcelWS != null)
                {
                    this.ReleaseComObject(this.oExcelWS);
                }
                if (this.oExcelWSs != null)
                {
                    this.ReleaseComObject(this.oExcelWSs);
                }
                if (this.oExcelWB != null)
                {
                    this.ReleaseComObject(this.oExcelWB);
                }
                if (this.oExcelWBs != null)
                {
                    this.ReleaseComObject(this.oExcelWBs);
                }
                if (this.oExcelApp != null)
                {
                    this.oExcelApp.DisplayAlerts = false;
                    this.oExcelApp.Quit();
                    this.ReleaseComObject(this.oExcelApp);
                    this.oExcelApp = null;
                    // Waiting for pending finalizers lets wrappers nothing references any more
                    // drop their COM references before the method returns.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                }
            }
            catch (Exception exception)
            {
                clsShowMsg.ShowErrorMsg(exception.ToString());
            }
        }

        public void SetExcelAppVisible(bool boolean)
        {
            if (this.oExcelApp != null)
            {
                this.oExcelApp.Visible = boolean;
            }
        }

        /// <summary>
        /// Saves through the sheet to strExcelFile; the other arguments are Missing, so Excel picks
        /// its defaults such as the file format.
        /// </summary>
        public void SaveAsWorksheet()
        {
            try
            {
                if ((this.oExcelApp != null) && (this.oExcelWS != null))
                {
                    this.oExcelWS.SaveAs(this.strExcelFile, this.oNull, this.oNull, this.oNull, this.oNull, this.oNull, this.oNull, this.oNull, this.oNull);
                }
            }
            catch (Exception exception)
            {
                clsShowMsg.ShowErrorMsg(exception.ToString());
            }
        }

        /// <summary>
        /// Saves the workbook to the ReportTemplate path.
        /// </summary>
        public void SaveAsWorkbook()
        {
            this.oExcelApp.DisplayAlerts = false;
            try
            {
                if ((this.oExcelApp != null) && (this.oExcelWB != null))
                {
                    // xlNoChange keeps the workbook's current access mode.
                    this.oExcelWB.SaveAs(this.sReportTemplate, this.oNull, this.oNull, this.oNull, this.oNull, this.oNull, XlSaveAsAccessMode.xlNoChange, this.oNull, this.oNull, this.oNull, this.oNull);
                }
            }
            catch (Exception exception)
            {
                clsShowMsg.ShowErrorMsg(exception.ToString());
            }
        }

        /// <summary>
        /// Removes the output file at strExcelFile if present; errors from the file system are
        /// shown instead of thrown.
        /// </summary>
        public void DeleteExcelReport()
        {
            try
            {
                if (File.Exists(this.strExcelFile))
                {
                    File.Delete(this.strExcelFile);
                }
            }
            catch (Exception exception)
            {
                clsShowMsg.ShowErrorMsg(exception.ToString());
            }
        }

        /// <summary>
        /// Removes the current sheet from the workbook; does nothing before a sheet is set.
        /// </summary>
        public void DeleteWorksheet()
        {
            if (this.oExcelWS != null)
            {
                this.oExcelWS.Delete();
            }
        }

        /// <summary>
        /// Decrements the runtime wrapper's COM reference count. Assigning null only clears the
        /// local parameter, so the caller's field keeps its reference; callers that need the field
        /// cleared set it themselves, as CloseExcelApplication does for oExcelApp.
        /// </summary>
        public void ReleaseComObject(object oComObject)
        {
            try
            {
                if (oComObject != null)
                {
                    Marshal.ReleaseComObject(oComObject);
                    oComObject = null;
                }
            }
            catch (Exception exception)
            {
                clsShowMsg.ShowErrorMsg(exception.ToString());
            }
        }

        /// <summary>
        /// Same release as ReleaseComObject, but it also clears oExcelRange, so range methods
        /// become no-ops until SetRange runs again.
        /// </summary>
        public void ReleaseRangeObject()
        {
            try
            {
                if (this.oExcelRange != null)
                {
                    Marshal.ReleaseComObject(this.oExcelRange);
                    this.oExcelRange = null;
                }
            }
            catch (Exception exception)
            {
                clsShowMsg.ShowErrorMsg(exception.ToString());
            }
        }

        /// <summary>
        /// Reports only whether oExcelWB holds a reference, not whether Excel still has the
        /// workbook open; CloseReportTemplate is the only method here that sets it back to null.
        /// </summary>
        public bool IsWorkBookOpen()
        {
            if (this.oExcelWB != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tests only the field; CloseExcelApplication and CloseReportTemplate set it to null after
        /// quitting.
        /// </summary>
        public bool IsExcelApplicationOpen()
        {
            if (this.oExcelApp != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Needs both a workbook and a sheet. Returns false when the workbook holds exactly one
        /// sheet and true when it holds more.
        /// </summary>
        public bool IsWorksheetExist()
        {
            if ((this.oExcelWB != null) && (this.oExcelWS != null))
            {
                if (this.oExcelWB.Worksheets.Count == 1)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Looks at every process named EXCEL on the machine, not only the one this class started.
        /// Each process gets up to TryCount kill attempts; the first Kill that does not throw is
        /// followed by a 3-second wait and returns true at once, so at most one process is ended
        /// per call. Returns false when none exist, TryCount is zero or less, or every attempt
        /// throws.
        /// </summary>
        public bool CloseExcelProcess(int TryCount)
        {
            foreach (Process process in Process.GetProcessesByName("EXCEL"))
            {
                for (int i = 0; i < TryCount; i++)
                {
                    try
                    {
                        process.Kill();
                        System.Threading.Thread.Sleep(3000);
                        return true;
                    }
                    catch
                    {
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Stores the range addressed by FromCell, such as "B2", in oExcelRange; the formatting and
        /// writing methods below act on it, so call this first. On error the previous range stays.
        /// </summary>
        public void SetRange(string FromCell)
        {
            try
            {
                if (this.oExcelWS != null)
                {
                    this.oExcelRange = (Range)this.oExcelWS[FromCell, this.oNull];
                }
            }
            catch (Exception exception)
            {
                clsShowMsg.ShowErrorMsg(exception.ToString());
            }
        }

        /// <summary>
        /// FromCell and ToCell give the two corners, so "A1" and "D1" cover a four-cell header row.
        /// </summary>
        public void SetRange(string FromCell, string ToCell)
        {
            try
            {
                if (this.oExcelWS != null)
                {
                    this.oExcelRange = (Range)this.oExcelWS[FromCell, ToCell];
                }
            }
            catch (Exception exception)
            {
                clsShowMsg.ShowErrorMsg(exception.ToString());
            }
        }

        /// <summary>
        /// Returns null before SetRange succeeds or after ReleaseRangeObject.
        /// </summary>
        public Range GetRange()
        {
            try
            {
                if (this.oExcelRange != null)
                {
                    return this.oExcelRange;
                }
                return null;
            }
            catch (Exception exception)
            {
                clsShowMsg.ShowErrorMsg(exception.ToString());
                return null;
            }
        }

        /// <summary>
        /// Applies name, size, bold and color to every cell of the current range; color is an Excel
        /// color value such as one from ExcelColor.
        /// </summary>
        public void SetFont(string Name, int Size, bool Bold, object color)
        {
            if (this.oExcelRange != null)
            {
                this.oExcelRange.Font.Name = Name;
                this.oExcelRange.Font.Size = Size;
                this.oExcelRange.Font.Bold = Bold;
                this.oExcelRange.Font.Color = color;
            }
        }

        /// <summary>
        /// Format is an Excel number format code such as "#,##0.00".
        /// </summary>
        public void SetNumberFormat(object Format)
        {
            if (this.oExcelRange != null)
            {
                this.oExcelRange.NumberFormat = Format;
            }
        }

        public void TextAlignment(XlHAlign HAlignment, XlVAlign VAlignment)
        {
            if (this.oExcelRange != null)
            {
                this.oExcelRange.HorizontalAlignment = HAlignment;
                this.oExcelRange.VerticalAlignment = VAlignment;
            }
        }

        public void MergeCells(bool MergeCells)
        {
            if (this.oExcelRange != null)
            {
                this.oExcelRange.MergeCells = MergeCells;
            }
        }

        public void ColumnWidth(double Width)
        {
            if (this.oExcelRange != null)
            {
                this.oExcelRange.ColumnWidth = Width;
            }
        }

        public void WrapText(bool WrapText)
        {
            if (this.oExcelRange != null)
            {
                this.oExcelRange.WrapText = WrapText;
            }
        }

        /// <summary>
        /// Sets color, style and weight on the range's whole Borders collection, so inner and outer
        /// edges all change; SetBorderAround draws only the outline.
        /// </summary>
        public void SetBorder(object color, XlLineStyle LineStyle, XlBorderWeight BorderWeight)
        {
            if (this.oExcelRange != null)
            {
                this.oExcelRange.Borders.Color = color;
                this.oExcelRange.Borders.LineStyle = LineStyle;
                this.oExcelRange.Borders.Weight = BorderWeight;
            }
        }

        public void SetBorderAround(XlLineStyle LineStyle, XlBorderWeight BorderWeight, object Color)
        {
            if (this.oExcelRange != null)
            {
                // The color index is left automatic and the explicit Color is passed as the last
                // argument.
                this.oExcelRange.BorderAround(LineStyle, BorderWeight, XlColorIndex.xlColorIndexAutomatic, Color);
            }
        }

        public void SetBackGroundColor(object color)
        {
            if (this.oExcelRange != null)
            {
                this.oExcelRange.Interior.Color = color;
            }
        }

        /// <summary>
        /// Runs alignment, merge and wrap in that order on the current range; each step is a no-op
        /// when no range is set.
        /// </summary>
        public void FormatCells(XlHAlign HAlignment, XlVAlign VAlignment, bool MergeCells, bool WrapText)
        {
            this.TextAlignment(HAlignment, VAlignment);
            this.MergeCells(MergeCells);
            this.WrapText(WrapText);
        }

        public void SelectRange()
        {
            if (this.oExcelRange != null)
            {
                this.oExcelRange.Select();
            }
        }

        /// <summary>
        /// ShrinkToFit makes text smaller to fit the cell instead of overflowing.
        /// </summary>
        public void ShrinkText()
        {
            if (this.oExcelRange != null)
            {
                this.oExcelRange.Cells.ShrinkToFit = true;
            }
        }

        public void JustifyText()
        {
            if (this.oExcelRange != null)
            {
                this.oExcelRange.Cells.Justify();
            }
        }

        /// <summary>
        /// Autofits columns through the application, which acts on the active sheet rather than
        /// oExcelWS directly; OpenWorkSheet activates its new sheet. Requires oExcelApp to be set.
        /// </summary>
        public void setautowidth()
        {
            this.oExcelApp.Columns.AutoFit();
        }

        /// <summary>
        /// Adds a vertical page break at the current range; both sheet and range must be set.
        /// </summary>
        public void SetVPageBreak()
        {
            if ((this.oExcelWS != null) && (this.oExcelRange != null))
            {
                this.oExcelWS.VPageBreaks.Add(this.oExcelRange);
            }
        }

        /// <summary>
        /// Horizontal counterpart of SetVPageBreak, also placed at the current range.
        /// </summary>
        public void SetHPageBreak()
        {
            if ((this.oExcelWS != null) && (this.oExcelRange != null))
            {
                this.oExcelWS.HPageBreaks.Add(this.oExcelRange);
            }
        }

        /// <summary>
        /// Text for the three printed header sections; an empty string leaves a section blank.
        /// </summary>
        public void SetHeader(string LeftText, string CenterText, string RightText)
        {
            if (this.oExcelWS != null)
            {
                this.oExcelWS.PageSetup.LeftHeader = LeftText;
                this.oExcelWS.PageSetup.CenterHeader = CenterText;
                this.oExcelWS.PageSetup.RightHeader = RightText;
            }
        }

        /// <summary>
        /// Changes only the center section and keeps the left and right text.
        /// </summary>
        public void SetHeaderCenter(string CenterText)
        {
            if (this.oExcelWS != null)
            {
                this.oExcelWS.PageSetup.CenterHeader = CenterText;
            }
        }

        public void SetFooter(string LeftText, string CenterText, string RightText)
        {
            if (this.oExcelWS != null)
            {
                this.oExcelWS.PageSetup.LeftFooter = LeftText;
                this.oExcelWS.PageSetup.CenterFooter = CenterText;
                this.oExcelWS.PageSetup.RightFooter = RightText;
            }
        }

        public void SetPageOrientation(XlPageOrientation PageOrientation)
        {
            if (this.oExcelWS != null)
            {
                this.oExcelWS.PageSetup.Orientation = PageOrientation;
            }
        }

        /// <summary>
        /// Rows and columns repeated on every printed page, given as addresses such as "$1:$2" and
        /// "$A:$A".
        /// </summary>
        public void SetPageTitleColumns(string TitleColumns, string TitleRows)
        {
            if (this.oExcelWS != null)
            {
                this.oExcelWS.PageSetup.PrintTitleColumns = TitleColumns;
                this.oExcelWS.PageSetup.PrintTitleRows = TitleRows;
            }
        }

        /// <summary>
        /// Number of pages wide and tall the printout is fitted onto.
        /// </summary>
        public void SetPageSize(int PageWidth, int PageHeight)
        {
            if (this.oExcelWS != null)
            {
                this.oExcelWS.PageSetup.FitToPagesWide = PageWidth;
                this.oExcelWS.PageSetup.FitToPagesTall = PageHeight;
            }
        }

        public void SetPaperSize(XlPaperSize PaperSize)
        {
            if (this.oExcelWS != null)
            {
                this.oExcelWS.PageSetup.PaperSize = PaperSize;
            }
        }

        public void SetPrintArea(string PrintArea)
        {
            if (this.oExcelWS != null)
            {
                this.oExcelWS.PageSetup.PrintArea = PrintArea;
            }
        }

        /// <summary>
        /// Print scale in percent.
        /// </summary>
        public void SetPrintZoom(int ZoomSize)
        {
            if (this.oExcelWS != null)
            {
                this.oExcelWS.PageSetup.Zoom = ZoomSize;
            }
        }

        /// <summary>
        /// Excel converts each margin to points: in inches 0.5 gives 36 points at 72 per inch, in
        /// centimeters 1 gives about 28.35 points. Any unit other than Inches takes the centimeter
        /// branch. oExcelApp must be set, since the conversion runs through it.
        /// </summary>
        public void SetMargins(double TopMargin, double BottomMargin, double LeftMargin, double RightMargin, Units unit)
        {
            if (this.oExcelWS != null)
            {
                if (unit == Units.Inches)
                {
                    this.oExcelWS.PageSetup.TopMargin = this.oExcelApp.InchesToPoints(TopMargin);
                    this.oExcelWS.PageSetup.BottomMargin = this.oExcelApp.InchesToPoints(BottomMargin);
                    this.oExcelWS.PageSetup.LeftMargin = this.oExcelApp.InchesToPoints(LeftMargin);
                    this.oExcelWS.PageSetup.RightMargin = this.oExcelApp.InchesToPoints(RightMargin);
                }
                else
                {
                    this.oExcelWS.PageSetup.TopMargin = this.oExcelApp.CentimetersToPoints(TopMargin);
                    this.oExcelWS.PageSetup.BottomMargin = this.oExcelApp.CentimetersToPoints(BottomMargin);
                    this.oExcelWS.PageSetup.LeftMargin = this.oExcelApp.CentimetersToPoints(LeftMargin);
                    this.oExcelWS.PageSetup.RightMargin = this.oExcelApp.CentimetersToPoints(RightMargin);
                }
            }
        }

        public void SetPageOrder(XlOrder PageOrder)
        {
            if (this.oExcelWS != null)
            {
                this.oExcelWS.PageSetup.Order = PageOrder;
            }
        }

        /// <summary>
        /// Applies the page setup in a fixed sequence on oExcelWS, and the left and right header
        /// are cleared. PageHeight is declared before PageWidth here but handed to SetPageSize as
        /// width then height, so callers must order the arguments as declared in this signature.
        /// </summary>
        public void SetExcelPrintPage(XlPaperSize PaperSize, XlPageOrientation PageOrientation, string PrintArea, int ZoomSize, string CenterHeader, string LeftFooter, string CenterFooter, string RightFooter, int PageHeight, int PageWidth, string TitleColumns, string TitleRows, XlOrder PageOrder)
        {
            this.SetPaperSize(PaperSize);
            this.SetPageOrientation(PageOrientation);
            this.SetPrintArea(PrintArea);
            this.SetPrintZoom(ZoomSize);
            this.SetHeader(string.Empty, CenterHeader, string.Empty);
            this.SetFooter(LeftFooter, CenterFooter, RightFooter);
            this.SetPageSize(PageWidth, PageHeight);
            this.SetPageTitleColumns(TitleColumns, TitleRows);
            this.SetPageOrder(PageOrder);
        }

        /// <summary>
        /// Truncates to 29 characters, then replaces * , ? / : \ and ' with spaces, so the length
        /// is kept; "North/East:Sales" becomes "North East Sales". A null name throws.
        /// </summary>
        public string GetValidSheetName(string strSheetName)
        {
            string str = string.Empty;
            str = (strSheetName.Length > 0x1d) ? strSheetName.Substring(0, 0x1d) : strSheetName;
            str = str.Replace('*', ' ');
            str = str.Replace(',', ' ');
            str = str.Replace('?', ' ');
            str = str.Replace('/', ' ');
            str = str.Replace(':', ' ');
            str = str.Replace(@"\", " ");
            return str.Replace('\'', ' ');
        }

        /// <summary>
        /// Maps a column letter to its 1-based number: "C" sits at index 2, giving 3. Letters past
        /// BZ, lowercase letters, or a list the setter never filled give IndexOf -1 and so 0.
        /// </summary>
        public int getLetterToDigit(string strColumn)
        {
            return (this.arrlC.IndexOf(strColumn) + 1);
        }

        /// <summary>
        /// Reverse of getLetterToDigit: 28 reads index 27, "AB". 0 gives an empty string; values
        /// below 0 or above the list's length throw from the ArrayList indexer.
        /// </summary>
        public string GetDigitToLetter(int intDigit)
        {
            string str = string.Empty;
            if (intDigit != 0)
            {
                str = this.arrlC[intDigit - 1].ToString();
            }
            return str;
        }

        /// <summary>
        /// Builds tab-separated text, one line per row ending in "\n"; every cell, including the
        /// last in a row, is followed by a tab. A table with no rows gives an empty string, and a
        /// null table throws.
        /// </summary>
        public string DataTabletoString(DataTable dtSource)
        {
            StringBuilder builder = new StringBuilder();
            int columnCount = dtSource.Columns.Count;
            int rowCount = dtSource.Rows.Count;
            string oValue = string.Empty;
            for (int i = 0; i <= (rowCount - 1); i++)
            {
                for (int j = 0; j <= (columnCount - 1); j++)
                {
                    // DBNull becomes a single space, so the cell keeps its slot between tabs.
                    if (dtSource.Rows[i][j] is DBNull)
                    {
                        oValue = " ";
                    }
                    else
                    {
                        oValue = dtSource.Rows[i][j].ToString();
                        string oldValue = "\"";
                        // Every double quote turns into four, so a"b becomes a""""b.
                        string newValue = "\"\"\"\"";
                        oValue = oValue.Replace(oldValue, newValue);
                    }
                    builder.Append(oValue);
                    builder.Append("\t");
                }
                builder.Append("\n");
            }
            return builder.ToString();
        }

        /// <summary>
        /// Writes Data as the value of every cell in the current range.
        /// </summary>
        public void WriteDataToCell(string Data)
        {
            if (this.oExcelRange != null)
            {
                this.oExcelRange.Value2 = Data;
            }
        }

        /// <summary>
        /// The format "0.00" shows two decimals, and the decimal-point swap follows a comma-decimal format: "12.5" is
        /// written as "12,5". Null or empty input is written as "0".
        /// </summary>
        public void WriteNumberDataToCell(string Data)
        {
            if (this.oExcelRange != null)
            {
                this.oExcelRange.NumberFormat = "0.00";
                if (string.IsNullOrEmpty(Data))
                {
                    this.oExcelRange.Value2 = "0";
                }
                else
                {
                    this.oExcelRange.Value2 = Data.Replace(".", ",");
                }
            }
        }

        /// <summary>
        /// Restarts Excel with the ReportTemplate workbook: an instance already held is first shut
        /// down through CloseReportTemplate, which saves its workbook and quits. If the application
        /// cannot start or the template cannot be opened, the error is shown and the method returns
        /// early. On success the first sheet becomes oExcelWS.
        /// </summary>
        public void OpenReportTemplate()
        {
            if (this.oExcelApp != null)
            {
                this.CloseReportTemplate();
            }
            try
            {
                this.OpenExcelApplication();
            }
            catch (Exception exception)
            {
                clsShowMsg.ShowErrorMsg(exception.ToString());
                return;
            }
            // Keeps the instance hidden while the template is filled.
            if (this.oExcelApp.Visible)
            {
                this.oExcelApp.Visible = false;
            }
            this.oExcelWBs = this.oExcelApp.Workbooks;
            try
            {
                this.oExcelWB = this.oExcelWBs.Open(this.sReportTemplate, this.oMissing, this.oMissing, this.oMissing, this.oMissing, this.oMissing, this.oMissing, this.oMissing, this.oMissing, this.oMissing, this.oMissing, this.oMissing, this.oMissing);
            }
            catch (Exception exception2)
            {
                clsShowMsg.ShowErrorMsg(exception2.ToString());
                return;
            }
            // Worksheets uses 1-based indexes, so this is the first sheet; it is then renamed to a
            // fixed name.
            this.oExcelWS = (Worksheet)this.oExcelWB.Worksheets[1];
            this.oExcelWS.Name = "Produktverkäufe";
        }

        /// <summary>
        /// Closes the workbook saving changes back to the ReportTemplate path, then releases sheet,
        /// workbook, collection and application in that order and nulls each field, so
        /// IsWorkBookOpen and IsExcelApplicationOpen report false afterward. Each step is skipped
        /// when its field is already null.
        /// </summary>
        public void CloseReportTemplate()
        {
            if (this.oExcelWB != null)
            {
                this.oExcelWB.Close(true, this.sReportTemplate, this.oMissing);
            }
            if (this.oExcelWS != null)
            {
                Marshal.ReleaseComObject(this.oExcelWS);
            }
            this.oExcelWS = null;
            if (this.oExcelWB != null)
            {
                Marshal.ReleaseComObject(this.oExcelWB);
            }
            this.oExcelWB = null;
            if (this.oExcelWBs != null)
            {
                Marshal.ReleaseComObject(this.oExcelWBs);
            }
            this.oExcelWBs = null;
            if (this.oExcelApp != null)
            {
                this.oExcelApp.DisplayAlerts = false;
                this.oExcelApp.Quit();
                Marshal.ReleaseComObject(this.oExcelApp);
                this.oExcelApp = null;
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }

        /// <summary>
        /// Writes strValue as text into a 1-based cell of oExcelWS, which must be set, then aligns
        /// and formats the cell by the column type typeColType.
        /// </summary>
        public void InsertValue(int iRow, int iColumn, string strValue, Type typeColType, string strCulture, string decimalPlaces = "two", string Alignment = "Left")
        {
            // Compares against enum member names; any decimalPlaces other than the name of single,
            // in any case, leads to two decimals.
            if (decimalPlaces.Equals("two"))
                decimalPlaces = Enums.DecimalPlaceForExcelExport.two.ToString();

            string numberFormat = "";
            if (decimalPlaces.Equals(Enums.DecimalPlaceForExcelExport.single.ToString(), StringComparison.InvariantCultureIgnoreCase))
                numberFormat = "#,##0.0";
            else
                numberFormat = "#,##0.00";

            string strDateTimeFormat = string.Empty;
            string strTimeFormat = "hh:mm AM/PM";

            if (strCulture.Equals(GeneralDeclaration.germanCulture))
                strDateTimeFormat = "dd.MM.yyyy";
            else if (strCulture.Equals(GeneralDeclaration.englishCulture))
                strDateTimeFormat = "MM/dd/yyyy";
            else
                strDateTimeFormat = "dd/MM/yyyy";

            // The English culture gets a 12-hour clock with AM/PM; every other culture uses
            // "hh:mm", which Excel shows as 24-hour time.
            if (strCulture.Equals(GeneralDeclaration.englishCulture))
                strTimeFormat = "hh:mm AM/PM";
            else
                strTimeFormat = "hh:mm";

            this.oExcelWS.Cells[iRow, iColumn] = strValue;

            if (typeColType.Equals(typeof(double)) || typeColType.Equals(typeof(decimal)))
            {
                // Aligns the whole column right, not just this cell, so a header in that column
                // moves too. A value containing % gets the percent format instead of the grouped
                // number format.
                this.oExcelWS.Cells[iRow, iColumn].EntireColumn.HorizontalAlignment = XlHAlign.xlHAlignRight;
                if (strValue.Contains("%"))
                {
                    this.oExcelWS.Cells[iRow, iColumn].Cells.NumberFormat = "0.00%";
                }
                else
                {
                    this.oExcelWS.Cells[iRow, iColumn].Cells.NumberFormat = numberFormat;
                }
            }
            else if (typeColType.Equals(typeof(DateTime)))
            {
                // DateTime cells are only left-aligned here; no date format is applied.
                this.oExcelWS.Cells[iRow, iColumn].Cells.HorizontalAlignment = XlHAlign.xlHAlignLeft;
            }
            else if (typeColType.Equals(typeof(TimeSpan)))
            {
                this.oExcelWS.Cells[iRow, iColumn].Cells.HorizontalAlignment = XlHAlign.xlHAlignLeft;
                this.oExcelWS.Cells[iRow, iColumn].Cells.NumberFormat = strTimeFormat;
            }
            else if (typeColType.Equals(typeof(int)))
            {
                this.oExcelWS.Cells[iRow, iColumn].Cells.HorizontalAlignment = XlHAlign.xlHAlignRight;
            }
            else if (typeColType.Equals(typeof(string)))
            {
                // Any Alignment other than Left, in any case, means right-aligned.
                if (Alignment.Equals("Left", StringComparison.InvariantCultureIgnoreCase))
                    this.oExcelWS.Cells[iRow, iColumn].Cells.HorizontalAlignment = XlHAlign.xlHAlignLeft;
                else
                    this.oExcelWS.Cells[iRow, iColumn].Cells.HorizontalAlignment = XlHAlign.xlHAlignRight;
            }
            else
            {
                this.oExcelWS.Cells[iRow, iColumn].Cells.HorizontalAlignment = XlHAlign.xlHAlignLeft;
            }
        }

        /// <summary>
        /// Writes the DateTime value itself rather than text. DateTime cells only get left
        /// alignment; TimeSpan cells also get a time format, which for English is "hh.mm AM/PM"
        /// with a dot. Any other type leaves the cell unaligned and unformatted.
        /// </summary>
        public void InsertDateTimeValue(int iRow, int iColumn, DateTime strValue, Type typeColType, string strCulture)
        {
            string strDateTimeFormat = string.Empty;
            string strTimeFormat = "hh:mm AM/PM";

            if (strCulture.Equals(GeneralDeclaration.germanCulture))
                strDateTimeFormat = "dd.MM.yyyy";
            else if (strCulture.Equals(GeneralDeclaration.englishCulture))
                strDateTimeFormat = "MM/dd/yyyy";
            else
                strDateTimeFormat = "dd/MM/yyyy";

            if (strCulture.Equals(GeneralDeclaration.englishCulture))
                strTimeFormat = "hh.mm AM/PM";
            else
                strTimeFormat = "hh:mm";

            this.oExcelWS.Cells[iRow, iColumn] = strValue;

            if (typeColType.Equals(typeof(DateTime)))
            {
                this.oExcelWS.Cells[iRow, iColumn].Cells.HorizontalAlignment = XlHAlign.xlHAlignLeft;
            }
            else if (typeColType.Equals(typeof(TimeSpan)))
            {
                this.oExcelWS.Cells[iRow, iColumn].Cells.HorizontalAlignment = XlHAlign.xlHAlignLeft;
                this.oExcelWS.Cells[iRow, iColumn].Cells.NumberFormat = strTimeFormat;
            }
        }

        /// <summary>
        /// decimalPlaces picks the format: single gives one decimal, zero gives none, anything else
        /// two; 1234.5 with single shows as 1,234.5 where the comma is the grouping separator.
        /// </summary>
        public void InsertDecimalValue(int iRow, int iColumn, decimal? strValue, Type typeColType, string strCulture, string decimalPlaces = "two", bool allowZero = true)
        {
            string numberFormat = "";
            if (decimalPlaces.Equals("two"))
                decimalPlaces = Enums.DecimalPlaceForExcelExport.two.ToString();

            if (decimalPlaces.Equals(Enums.DecimalPlaceForExcelExport.single.ToString(), StringComparison.InvariantCultureIgnoreCase))
                numberFormat = "#,##0.0";
            else if (decimalPlaces.Equals(Enums.DecimalPlaceForExcelExport.zero.ToString(), StringComparison.InvariantCultureIgnoreCase))
                numberFormat = "#,##0";
            else
                numberFormat = "#,##0.00";

            // With allowZero false a 0 becomes an empty cell; null compares unequal to 0, so it
            // takes the else branch and null is assigned.
            if (allowZero)
                this.oExcelWS.Cells[iRow, iColumn] = strValue;
            else
            {
                if (strValue == 0)
                    this.oExcelWS.Cells[iRow, iColumn] = string.Empty;
                else
                    this.oExcelWS.Cells[iRow, iColumn] = strValue;
            }

            // The format is set even when the cell was left empty, so a later number typed there
            // shows the same way.
            this.oExcelWS.Cells[iRow, iColumn].Cells.NumberFormat = numberFormat;
        }

        /// <summary>
        /// Same flow as InsertValue with a fixed two-decimal format and different alignment: number
        /// columns align left as a whole column, DateTime cells get the culture date format, and
        /// strings are centered.
        /// </summary>
        public void InsertValueForSet(int iRow, int iColumn, string strValue, Type typeColType, string strCulture)
        {
            string numberFormat = "#,##0.00";

            string strDateTimeFormat = string.Empty;
            string strTimeFormat = "hh:mm AM/PM";

            // German gives dd.MM.yyyy, English MM/dd/yyyy, any other culture dd/MM/yyyy.
            if (strCulture.Equals(GeneralDeclaration.germanCulture))
                strDateTimeFormat = "dd.MM.yyyy";
            else if (strCulture.Equals(GeneralDeclaration.englishCulture))
                strDateTimeFormat = "MM/dd/yyyy";
            else
                strDateTimeFormat = "dd/MM/yyyy";

            if (strCulture.Equals(GeneralDeclaration.englishCulture))
                strTimeFormat = "hh.mm AM/PM";
            else
                strTimeFormat = "hh:mm";

            this.oExcelWS.Cells[iRow, iColumn] = strValue;

            if (typeColType.Equals(typeof(double)) || typeColType.Equals(typeof(decimal)))
            {
                this.oExcelWS.Cells[iRow, iColumn].EntireColumn.HorizontalAlignment = XlHAlign.xlHAlignLeft;
                if (strValue.Contains("%"))
                {
                    this.oExcelWS.Cells[iRow, iColumn].Cells.NumberFormat = "0.00%";
                }
                else
                {
                    this.oExcelWS.Cells[iRow, iColumn].Cells.NumberFormat = numberFormat;
                }
            }
            else if (typeColType.Equals(typeof(DateTime)))
            {
                this.oExcelWS.Cells[iRow, iColumn].Cells.HorizontalAlignment = XlHAlign.xlHAlignLeft;
                this.oExcelWS.Cells[iRow, iColumn].Cells.NumberFormat = strDateTimeFormat;
            }
            else if (typeColType.Equals(typeof(TimeSpan)))
            {
                this.oExcelWS.Cells[iRow, iColumn].Cells.HorizontalAlignment = XlHAlign.xlHAlignLeft;
                this.oExcelWS.Cells[iRow, iColumn].Cells.NumberFormat = strTimeFormat;
            }
            else if (typeColType.Equals(typeof(int)))
            {
                this.oExcelWS.Cells[iRow, iColumn].Cells.HorizontalAlignment = XlHAlign.xlHAlignRight;
            }
            else if (typeColType.Equals(typeof(string)))
            {
                this.oExcelWS.Cells[iRow, iColumn].Cells.HorizontalAlignment = XlHAlign.xlHAlignCenter;
            }
            else
            {
                this.oExcelWS.Cells[iRow, iColumn].Cells.HorizontalAlignment = XlHAlign.xlHAlignLeft;
            }
        }

        /// <summary>
        /// Inserts the image on oExcelWS and fits it to the current range, which must be set. Width
        /// becomes 60% and height 70% of the range. Left is offset by half the gap between the
        /// range width and 60% of the image's inserted width, and top likewise with heights, then
        /// raised 4 points.
        /// </summary>
        public void SetPictureToRange(string strImagePath)
        {
            var pictures = this.oExcelWS.Pictures(System.Type.Missing);
            Evmeria.Excel9.Picture objPicture = pictures.Insert(strImagePath, System.Type.Missing);
            var scaleFactor = 0.6;
            // With range Left 100, Width 200 and an inserted image width of 100: Left = 100 +
            // (int)((200 - 60) / 2) = 170, then Width becomes 120.
            objPicture.Left = this.oExcelRange.Left + (int)((this.oExcelRange.Width - objPicture.Width * scaleFactor) / 2);
            objPicture.Top = this.oExcelRange.Top + (int)((this.oExcelRange.Height - objPicture.Height * scaleFactor) / 2) - 4;
            objPicture.Width = this.oExcelRange.Width * scaleFactor;
            objPicture.Height = this.oExcelRange.Height * (scaleFactor + 0.1);
        }

        /// <summary>
        /// Path opened by OpenReportTemplate and saved to by SaveAsWorkbook and
        /// CloseReportTemplate.
        /// </summary>
        public string ReportTemplate
        {
            get { return this.sReportTemplate; }
            set { this.sReportTemplate = value; }
        }

        /// <summary>
        /// strColor is parsed by ColorTranslator.FromHtml, such as "#FF0000" or a known color name;
        /// text it cannot parse throws. Row and column are 1-based on oExcelWS, which must be set.
        /// </summary>
        public void SetColorofCell(int iRow, int iColumn, string strColor)
        {
            var color = ColorTranslator.FromHtml(strColor);            
            this.oExcelWS.Cells[iRow, iColumn].Cells.Interior.Color = color;
            // Every border of the cell is drawn black whatever the fill color.
            this.oExcelWS.Cells[iRow, iColumn].Cells.Borders.Color = Color.Black;
        }
    }
}
