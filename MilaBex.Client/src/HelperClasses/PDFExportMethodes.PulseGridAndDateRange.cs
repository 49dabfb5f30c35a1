/*
 * Builds parts of a Telerik RadDocument for PDF export: a table of pulse measurements, a title
 * paragraph with a date range, and a row of user information. CreateGridDocumentPulse adds one
 * bordered table to the end of the document's first section. That table has an optional gray
 * header row and then one row for each entry in PulseMeasurement. Each column is styled from
 * matching _Alignment and _Size members of the PDFExportMesurmentPulse. SetDateRangeTitle looks up
 * a localized heading by device class and adds a bold line to a given section. AddDataRows adds a
 * single six-cell row to a table that the caller already created.
 */
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model;

namespace MilaBex.Client.HelperClasses
{
    public static partial class PDFExportMethodes
    {
        /// <summary>
        /// The new table goes after any blocks already in the first section, so each call adds
        /// another table. If isShowColumnHeaders is false, the table holds only data rows. With no
        /// header and an empty PulseMeasurement, the table has no rows at all.
        /// </summary>
        public static void CreateGridDocumentPulse(RadDocument document, PDFExportMesurmentPulse measurment, bool isShowColumnHeaders = true)
        {
            Section section = document.Sections.FirstOrDefault();

            // A document with no sections gets one created and added here, so the table always has
            // a section to go into.
            if (section == null)
            {
                section = new Section();
                document.Sections.Add(section);
            }

            Table table = new Table();
            // Every border of the table uses the same single line of width 1 in mid gray
            // (150,150,150). This is darker than the header fill below.
            table.Borders = new TableBorders(new Border(1, BorderStyle.Single,
            Color.FromRgb((byte)150, (byte)150, (byte)150)));
            // The table is attached to the section before it has any rows. Rows and cells added
            // later still reach it because they are added to the same objects.
            section.Blocks.Add(table);

            bool isPatientUserType = (GeneralDeclaration.currentPatientDetails != null &&
                GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase));
            // Each header cell takes its alignment, header text and width from one group of
            // measurment members. It also gets top vertical alignment and a light gray fill
            // (215,215,215). These ten cells form the first row of the table.
            if (isShowColumnHeaders)
            {
                TableRow row = new TableRow();
                table.Rows.Add(row);

                TableCell headCell = new TableCell();
                headCell.TextAlignment = measurment.Date_Alignment;
                headCell.Padding = new Padding(5, 5, 2, 0);
                headCell.VerticalAlignment = RadVerticalAlignment.Top;
                // Header text goes through AddHeaderCellValue, while the data cells below go
                // through AddCellValue.
                AddHeaderCellValue(headCell, measurment.Date_Header);
                headCell.PreferredWidth = new TableWidthUnit(measurment.Date_Size);
                headCell.Background = Color.FromRgb((byte)215, (byte)215, (byte)215);
                row.Cells.Add(headCell);

                headCell = new TableCell();
                headCell.TextAlignment = measurment.Pulse_Start_Time_Alignment;
                headCell.Padding = new Padding(5, 5, 2, 0);
                headCell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(headCell, measurment.Pulse_Start_Time_Header);
                headCell.PreferredWidth = new TableWidthUnit(measurment.Pulse_Start_Time_Size);
                headCell.Background = Color.FromRgb((byte)215, (byte)215, (byte)215);
                row.Cells.Add(headCell);

                headCell = new TableCell();
                headCell.TextAlignment = measurment.Pulse_End_Time_Alignment;
                headCell.Padding = new Padding(5, 5, 2, 0);
                headCell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(headCell, measurment.Pulse_End_Time_Header);
                headCell.PreferredWidth = new TableWidthUnit(measurment.Pulse_End_Time_Size);
                headCell.Background = Color.FromRgb((byte)215, (byte)215, (byte)215);
                row.Cells.Add(headCell);

                headCell = new TableCell();
                headCell.TextAlignment = measurment.Pulse_Duration_Alignment;
                headCell.Padding = new Padding(5, 5, 2, 0);
                headCell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(headCell, measurment.Pulse_Duration_Header);
                headCell.PreferredWidth = new TableWidthUnit(measurment.Pulse_Duration_Size);
                headCell.Background = Color.FromRgb((byte)215, (byte)215, (byte)215);
                row.Cells.Add(headCell);

                headCell = new TableCell();
                headCell.TextAlignment = measurment.Pulse_Pulse_Min_Alignment;
                headCell.Padding = new Padding(5, 5, 5, 0);
                headCell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(headCell, measurment.Pulse_Pulse_Min_Header);
                headCell.PreferredWidth = new TableWidthUnit(measurment.Pulse_Pulse_Min_Size);
                headCell.Background = Color.FromRgb((byte)215, (byte)215, (byte)215);
                row.Cells.Add(headCell);

                headCell = new TableCell();
                headCell.TextAlignment = measurment.Pulse_Pulse_Max_Alignment;
                headCell.Padding = new Padding(5, 5, 5, 0);
                headCell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(headCell, measurment.Pulse_Pulse_Max_Header);
                headCell.PreferredWidth = new TableWidthUnit(measurment.Pulse_Pulse_Max_Size);
                headCell.Background = Color.FromRgb((byte)215, (byte)215, (byte)215);
                row.Cells.Add(headCell);

                headCell = new TableCell();
                headCell.TextAlignment = measurment.Pulse_Pulse_Average_Alignment;
                headCell.Padding = new Padding(5, 5, 5, 0);
                headCell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(headCell, measurment.Pulse_Pulse_Average_Header);
                headCell.PreferredWidth = new TableWidthUnit(measurment.Pulse_Pulse_Average_Size);
                headCell.Background = Color.FromRgb((byte)215, (byte)215, (byte)215);
                row.Cells.Add(headCell);

                headCell = new TableCell();
                headCell.TextAlignment = measurment.ImageForIsManually_Alignment;
                headCell.Padding = new Padding(2, 5, 2, 0);
                headCell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(headCell, measurment.ImageForIsManually_Header);
                headCell.PreferredWidth = new TableWidthUnit(measurment.ImageForIsManually_Size);
                headCell.Background = Color.FromRgb((byte)215, (byte)215, (byte)215);
                row.Cells.Add(headCell);

                // The ninth header column is built from the Analysis members.
                headCell = new TableCell();
                headCell.TextAlignment = measurment.Analysis_Alignment;
                headCell.Padding = new Padding(2, 5, 2, 0);
                headCell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(headCell, measurment.Analysis_Header);
                headCell.PreferredWidth = new TableWidthUnit(measurment.Analysis_Size);
                headCell.Background = Color.FromRgb((byte)215, (byte)215, (byte)215);
                row.Cells.Add(headCell);

                headCell = new TableCell();
                headCell.TextAlignment = measurment.Comment_Alignment;
                headCell.Padding = new Padding(5, 5, 5, 0);
                headCell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(headCell, measurment.Comment_Header);
                headCell.PreferredWidth = new TableWidthUnit(measurment.Comment_Size);
                headCell.Background = Color.FromRgb((byte)215, (byte)215, (byte)215);
                row.Cells.Add(headCell);
            }

            ////Data rows

            foreach (PDFExportPulseMeasurementData pulse in measurment.PulseMeasurement)
            {
                // Each PulseMeasurement entry adds one row with ten cells in a fixed order. No
                // background or vertical alignment is set on these cells, unlike the header cells.
                TableRow tableRow = new TableRow();
                table.Rows.Add(tableRow);

                TableCell cell = new TableCell();
                cell.TextAlignment = measurment.Date_Alignment;
                cell.Padding = new Padding(5, 5, 2, 0);
                // The date is written with ToShortDateString, so its format follows the current
                // culture. The null branch passes null to AddCellValue, while the other cells pass
                // an empty string.
                AddCellValue(cell, pulse.MeasurementDate == null ? null : pulse.MeasurementDate.ToShortDateString(), false);
                cell.PreferredWidth = new TableWidthUnit(measurment.Date_Size);
                tableRow.Cells.Add(cell);

                cell = new TableCell();
                cell.TextAlignment = measurment.Pulse_Start_Time_Alignment;
                cell.Padding = new Padding(5, 5, 2, 0);
                // Each converted value is written with its own ToString. A null value becomes an
                // empty string, so a missing reading leaves a blank cell but keeps the later
                // columns in place.
                AddCellValue(cell, pulse.Converted_Pulse_Start_time != null ? pulse.Converted_Pulse_Start_time.ToString() : string.Empty, false);
                cell.PreferredWidth = new TableWidthUnit(measurment.Pulse_Start_Time_Size);
                tableRow.Cells.Add(cell);

                cell = new TableCell();
                cell.TextAlignment = measurment.Pulse_End_Time_Alignment;
                cell.Padding = new Padding(5, 5, 2, 0);
                AddCellValue(cell, pulse.Converted_Pulse_End_time != null ? pulse.Converted_Pulse_End_time.ToString() : string.Empty, false);
                cell.PreferredWidth = new TableWidthUnit(measurment.Pulse_End_Time_Size);
                tableRow.Cells.Add(cell);

                cell = new TableCell();
                cell.TextAlignment = measurment.Pulse_Duration_Alignment;
                cell.Padding = new Padding(5, 5, 2, 0);
                AddCellValue(cell, pulse.Converted_Pulse_Duration != null ? pulse.Converted_Pulse_Duration.ToString() : string.Empty, false);
                cell.PreferredWidth = new TableWidthUnit(measurment.Pulse_Duration_Size);
                tableRow.Cells.Add(cell);

                cell = new TableCell();
                cell.TextAlignment = measurment.Pulse_Pulse_Min_Alignment;
                cell.Padding = new Padding(5, 5, 5, 0);
                AddCellValue(cell, pulse.Converted_Pulse_Pulse_Min != null ? pulse.Converted_Pulse_Pulse_Min.ToString() : string.Empty, false);
                cell.PreferredWidth = new TableWidthUnit(measurment.Pulse_Pulse_Min_Size);
                tableRow.Cells.Add(cell);

                cell = new TableCell();
                cell.TextAlignment = measurment.Pulse_Pulse_Max_Alignment;
                cell.Padding = new Padding(5, 5, 5, 0);
                AddCellValue(cell, pulse.Converted_Pulse_Pulse_Max != null ? pulse.Converted_Pulse_Pulse_Max.ToString() : string.Empty, false);
                cell.PreferredWidth = new TableWidthUnit(measurment.Pulse_Pulse_Max_Size);
                tableRow.Cells.Add(cell);

                cell = new TableCell();
                cell.TextAlignment = measurment.Pulse_Pulse_Average_Alignment;
                cell.Padding = new Padding(5, 5, 5, 0);
                AddCellValue(cell, pulse.Converted_Pulse_Pulse_Average != null ? pulse.Converted_Pulse_Pulse_Average.ToString() : string.Empty, false);
                cell.PreferredWidth = new TableWidthUnit(measurment.Pulse_Pulse_Average_Size);
                tableRow.Cells.Add(cell);

                cell = new TableCell();
                cell.TextAlignment = measurment.ImageForIsManually_Alignment;
                cell.Padding = new Padding(2, 5, 0, 0);
                // The ImageForIsManually and IncludeInGraph cells call the AddCellValue overload
                // that takes a column name string. The other data cells pass false instead.
                AddCellValue(cell, pulse.ImageForIsManually != null ? pulse.ImageForIsManually.ToString() : string.Empty, "ImageForIsManually");
                cell.PreferredWidth = new TableWidthUnit(measurment.ImageForIsManually_Size);
                tableRow.Cells.Add(cell);

                cell = new TableCell();
                // The ninth data cell takes its alignment and width from the IncludeInGraph
                // members.
                cell.TextAlignment = measurment.IncludeInGraph_Alignment;
                cell.Padding = new Padding(2, 5, 0, 0);
                AddCellValue(cell, pulse.IncludeInGraph != null ? pulse.IncludeInGraph.ToString() : string.Empty, "IncludeInGraph");
                cell.PreferredWidth = new TableWidthUnit(measurment.IncludeInGraph_Size);
                tableRow.Cells.Add(cell);

                cell = new TableCell();
                cell.TextAlignment = measurment.Comment_Alignment;
                cell.Padding = new Padding(5, 5, 0, 0);
                // The comment text, or an empty string when it is null, fills the last column.
                AddCellValue(cell, pulse.Comment != null ? pulse.Comment.ToString() : string.Empty, false);
                cell.PreferredWidth = new TableWidthUnit(measurment.Comment_Size);
                tableRow.Cells.Add(cell);
            }
        }

        /// <summary>
        /// Writes one line of the form heading, colon, start date, a linking word from the
        /// Scale_TB_to resource, then end date. Both dates are formatted with ToShortDateString, so
        /// only their date parts appear.
        /// </summary>
        public static void SetDateRangeTitle(Section section, DateTime sd, DateTime ed, DeviceClassName deviceClassName)
        {
            string graphHeader = String.Empty;

            // Each listed device class picks one resource key. Verticalgo and PulseOximeter both
            // use the pulse oximeter overview heading.
            switch (deviceClassName)
            {
                case DeviceClassName.BloodPressureMonitor:
                    graphHeader = Application.Current.Resources["TabControl_TB_PatientPulse"].ToString();
                    break;
                case DeviceClassName.DiagnosticScaleMonitor:
                    graphHeader = Application.Current.Resources["ScaleTabControl_TB_ScalePulse"].ToString();
                    break;
                case DeviceClassName.BloodGlucoseMonitor:
                    graphHeader = Application.Current.Resources["GlucoseTabControl_TB_GlucoseGraph"].ToString();
                    break;
                case DeviceClassName.ActivitySensor:
                    graphHeader = Application.Current.Resources["ASTabControl_TB_Overview"].ToString();
                    break;
                case DeviceClassName.Sleep:
                    graphHeader = Application.Current.Resources["SleepTabControl_TB_SleepOverview"].ToString();
                    break;
                case DeviceClassName.Verticalgo:
                    graphHeader = Application.Current.Resources["PulseOximeterTabControl_TB_PulseOximeterOverview"].ToString();
                    break;
                case DeviceClassName.PulseOximeter:
                    graphHeader = Application.Current.Resources["PulseOximeterTabControl_TB_PulseOximeterOverview"].ToString();
                    break;
                case DeviceClassName.Temperature:
                    graphHeader = Application.Current.Resources["Temperature_Graph"].ToString();
                    break;
                // Any other device class leaves graphHeader as String.Empty, so the line then
                // begins with ": " and the date range.
                default:
                    break;
            }

            // The paragraph is added at the end of the section, after any blocks the section
            // already holds.
            Paragraph paragraph1 = new Paragraph();
            section.Blocks.Add(paragraph1);

            var span = new Span();
            // The title is 10-point Verdana, bold and dark gray (95,95,95). It is set on a single
            // span that carries the whole line.
            span.FontSize = 10;
            span.ForeColor = Color.FromRgb((byte)95, (byte)95, (byte)95);
            span.FontFamily = new FontFamily("Verdana");
            span.FontWeight = FontWeights.Bold;
            span.Text = graphHeader + ": " + sd.ToShortDateString() + " " + Application.Current.Resources["Scale_TB_to"].ToString() + " " + ed.ToShortDateString();
            paragraph1.Inlines.Add(span);
        }

        /// <summary>
        /// Reads exactly the first six entries of values.headerAndValues, so that collection must
        /// hold at least six. Any further entries are ignored. The row is added to the table only
        /// after all six cells are filled, so the table never holds a partly built row.
        /// </summary>
        public static void AddDataRows(Table table, PDFExportUserInformation values)
        {
            TableRow row1 = new TableRow();

            // The loop bound of 6 fixes the row at six cells whatever the collection's length.
            for (int i = 0; i < 6; i++)
            {
                TableCell cell = new TableCell();

                // A null entry becomes an empty string in the cell rather than stopping the row.
                object displayText = values.headerAndValues[i];
                // Every cell asks for the same preferred width of 110, so the six columns request
                // equal space.
                cell.PreferredWidth = new TableWidthUnit(110);

                // Odd indexes 1, 3 and 5 pass true to AddCellValue, and even indexes 0, 2 and 4
                // pass false. For example, the entry at index 3 is written with true and the one
                // at index 4 with false.
                if (i % 2 == 1)
                {
                    AddCellValue(cell, displayText != null ? displayText.ToString() : string.Empty, true);
                }
                else
                {
                    AddCellValue(cell, displayText != null ? displayText.ToString() : string.Empty, false);
                }

                // Left alignment and the small padding are set after the text is added. Every cell
                // in this row gets the same values, whatever its index.
                cell.TextAlignment = RadTextAlignment.Left;
                cell.Padding = new Padding(0, 1, 2, 0);
                row1.Cells.Add(cell);
            }
            table.Rows.Add(row1);
        }
    }
}
