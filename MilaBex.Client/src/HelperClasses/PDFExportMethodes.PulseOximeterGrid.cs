/*
 * Builds a bordered table of pulse oximeter readings inside a RadDocument and appends it to the
 * document's first section, creating that section when the document has none. An optional grey
 * header row takes its captions, text alignments and widths from the settings carried by the
 * measurement object. Each entry of that object's PulseOximeterMeasurement list then becomes one
 * row of eleven cells, in the same column order as the header. Header text and cell text are
 * written through the AddHeaderCellValue and AddCellValue helpers of this partial class.
 */
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using System;
using System.Linq;
using System.Windows;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model;

namespace MilaBex.Client.HelperClasses
{
    /// <summary>
    /// Class for methods to export pdf for two BG Grids
    /// </summary>
    public static partial class PDFExportMethodes
    {       
        /// <summary>
        /// method to bind grid for export pdf in seperate window
        /// </summary>
        /// <param name="document"></param>
        /// <param name="measurment"></param>
        /// <param name="isShowColumnHeaders"></param>
        public static void CreateGridDocumentPulseOximeter(RadDocument document, PDFExportMesurmentPulseOximeter measurment, bool isShowColumnHeaders = true)
        {
            // Reuses the document's first section when one exists, so repeated calls on the same
            // document stack their tables one after another in that section instead of opening new
            // sections; only a document with no sections gets a fresh one.
            var section = document.Sections.FirstOrDefault();

            if (section == null)
            {
                section = new Section();
                document.Sections.Add(section);
            }

            // Every cell edge is drawn as a single line of width 1 in mid grey (RGB 150, 150,
            // 150), set once here at table level rather than per cell.
            Table table = new Table();
            table.Borders = new TableBorders(
                new Border(1, BorderStyle.Single, System.Windows.Media.Color.FromRgb(150, 150, 150)));

            // The table is attached before any rows exist; rows added further down still end up in
            // it because the section holds this same Table object.
            section.Blocks.Add(table);
            bool isDoctorLogin = GeneralDeclaration.currentPatientDetails != null && GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase);

            // Both variables are re-pointed at a new object for each row and cell; objects already
            // added to the table stay in place when the variable moves on.
            TableRow row;
            TableCell cell;

            // With isShowColumnHeaders false the table starts directly with data rows, and if the
            // measurement list is also empty the table ends up with no rows at all.
            if (isShowColumnHeaders)
            {
                // The header row is added before the loop below, so it stays the top row whatever
                // data follows.
                row = new TableRow();
                table.Rows.Add(row);          
                

                // Each header cell follows the same recipe: its alignment, caption and width come
                // from the matching _Alignment, _Header and _Size members of measurment, its
                // content sits at the top, and it gets a light grey (215, 215, 215) fill; the body
                // cells of that column reuse the same alignment and width.
                cell = new TableCell();
                cell.TextAlignment = measurment.Date_Alignment;
                cell.Padding = new Padding(5, 5, 2, 0);
                cell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(cell, measurment.Date_Header);
                // The Size value is cast to float because that is the type the TableWidthUnit
                // constructor takes; this gives the cell its preferred width.
                cell.PreferredWidth = new TableWidthUnit((float)measurment.Date_Size);
                cell.Background = System.Windows.Media.Color.FromRgb(215, 215, 215);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.TextAlignment = measurment.PulseOximeter_Start_time_Alignment;
                cell.Padding = new Padding(5, 5, 2, 0);
                cell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(cell, measurment.PulseOximeter_Start_time_Header);
                cell.PreferredWidth = new TableWidthUnit((float)measurment.PulseOximeter_Start_time_Size);
                cell.Background = System.Windows.Media.Color.FromRgb(215, 215, 215);
                row.Cells.Add(cell);


                cell = new TableCell();
                cell.TextAlignment = measurment.PulseOximeter_End_time_Alignment;
                cell.Padding = new Padding(5, 5, 2, 0);
                cell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(cell, measurment.PulseOximeter_End_time_Header);
                cell.PreferredWidth = new TableWidthUnit((float)measurment.PulseOximeter_End_time_Size);
                cell.Background = System.Windows.Media.Color.FromRgb(215, 215, 215);
                row.Cells.Add(cell);


                cell = new TableCell();
                cell.TextAlignment = measurment.PulseOximeter_Duration_Alignment;
                cell.Padding = new Padding(5, 5, 2, 0);
                cell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(cell, measurment.PulseOximeter_Duration_Header);
                cell.PreferredWidth = new TableWidthUnit((float)measurment.PulseOximeter_Duration_Size);
                cell.Background = System.Windows.Media.Color.FromRgb(215, 215, 215);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.TextAlignment = measurment.PulseOximeter_Sp02_Min_Alignment;
                cell.Padding = new Padding(5, 5, 5, 0);
                cell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(cell, measurment.PulseOximeter_Sp02_Min_Header);
                cell.PreferredWidth = new TableWidthUnit((float)measurment.PulseOximeter_Sp02_Min_Size);
                cell.Background = System.Windows.Media.Color.FromRgb(215, 215, 215);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.TextAlignment = measurment.PulseOximeter_Sp02_Max_Alignment;
                cell.Padding = new Padding(5, 5, 5, 0);
                cell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(cell, measurment.PulseOximeter_Sp02_Max_Header);
                cell.PreferredWidth = new TableWidthUnit((float)measurment.PulseOximeter_Sp02_Max_Size);
                cell.Background = System.Windows.Media.Color.FromRgb(215, 215, 215);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.TextAlignment = measurment.PulseOximeter_Sp02_Average_Alignment;
                cell.Padding = new Padding(5, 5, 5, 0);
                cell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(cell, measurment.PulseOximeter_Sp02_Average_Header);
                cell.PreferredWidth = new TableWidthUnit((float)measurment.PulseOximeter_Sp02_Average_Size);
                cell.Background = System.Windows.Media.Color.FromRgb(215, 215, 215);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.TextAlignment = measurment.PulseOximeter_Pulse_Or_min_Average_For_Grid_Alignment;
                cell.Padding = new Padding(5, 5, 5, 0);
                cell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(cell, measurment.PulseOximeter_Pulse_Or_min_Average_For_Grid_Header);
                cell.PreferredWidth = new TableWidthUnit((float)measurment.PulseOximeter_Pulse_Or_min_Average_For_Grid_Size);
                cell.Background = System.Windows.Media.Color.FromRgb(215, 215, 215);
                row.Cells.Add(cell);

                // The ImageForIsManually and Analysis columns use smaller padding values (2
                // instead of 5) than the surrounding columns.
                cell = new TableCell();
                cell.TextAlignment = measurment.ImageForIsManually_Alignment;
                cell.Padding = new Padding(2, 5, 2, 0);
                cell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(cell, measurment.ImageForIsManually_Header);
                cell.PreferredWidth = new TableWidthUnit((float)measurment.ImageForIsManually_Size);
                cell.Background = System.Windows.Media.Color.FromRgb(215, 215, 215);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.TextAlignment = measurment.Analysis_Alignment;
                cell.Padding = new Padding(2, 5, 2, 0);
                cell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(cell, measurment.Analysis_Header);
                cell.PreferredWidth = new TableWidthUnit((float)measurment.Analysis_Size);
                cell.Background = System.Windows.Media.Color.FromRgb(215, 215, 215);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.TextAlignment = measurment.Comment_Alignment;
                cell.Padding = new Padding(5, 5, 5, 0);
                cell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(cell, measurment.Comment_Header);
                cell.PreferredWidth = new TableWidthUnit((float)measurment.Comment_Size);
                cell.Background = System.Windows.Media.Color.FromRgb(215, 215, 215);
                row.Cells.Add(cell);
            }

            
            // Produces one row per entry, in the list's own order, with no sorting or filtering
            // here. The list must not be null, since a foreach over null throws a
            // NullReferenceException; an empty list leaves only the header row, if there is one.
            foreach (PDFExportPulseOximeterMeasurementData item in measurment.PulseOximeterMeasurement)
            {
                // Data rows set no background and no vertical alignment, so they keep the table
                // defaults rather than the grey, top-aligned look of the header.
                row = new TableRow();
                table.Rows.Add(row);


                //Measurement Date
                cell = new TableCell();
                // Body cells must be added in exactly the header's column order, because the table
                // places cells by position and not by name.
                cell.TextAlignment = measurment.Date_Alignment;
                cell.Padding = new Padding(5, 5, 2, 0);
                // A null date gives an empty cell instead of an exception. Otherwise the text is
                // the value's plain ToString output, with no format string supplied here.
                AddCellValue(cell, item.MeasurementDate != null ? item.MeasurementDate.ToString() : string.Empty, false);
                cell.PreferredWidth = new TableWidthUnit((float)measurment.Date_Size);
                row.Cells.Add(cell);

                //PulseOximeter_Start_time
                cell = new TableCell();
                cell.TextAlignment = measurment.PulseOximeter_Start_time_Alignment;
                cell.Padding = new Padding(5, 5, 2, 0);
                // The start time, end time, duration and SpO2 min/max columns all show the
                // Converted_ values. Each one has the same guard, so a null becomes an empty cell.
                AddCellValue(cell, item.Converted_PulseOximeter_Start_time != null ? item.Converted_PulseOximeter_Start_time.ToString() : string.Empty, false);
                cell.PreferredWidth = new TableWidthUnit((float)measurment.PulseOximeter_Start_time_Size);
                row.Cells.Add(cell);


                //PulseOximeter_End_time
                cell = new TableCell();
                cell.TextAlignment = measurment.PulseOximeter_End_time_Alignment;
                cell.Padding = new Padding(5, 5, 2, 0);
                AddCellValue(cell, item.Converted_PulseOximeter_End_time != null ? item.Converted_PulseOximeter_End_time.ToString() : string.Empty, false);
                cell.PreferredWidth = new TableWidthUnit((float)measurment.PulseOximeter_End_time_Size);
                row.Cells.Add(cell);

                //PulseOximeter_Duration
                cell = new TableCell();
                cell.TextAlignment = measurment.PulseOximeter_Duration_Alignment;
                cell.Padding = new Padding(5, 5, 2, 0);
                AddCellValue(cell, item.Converted_PulseOximeter_Duration != null ? item.Converted_PulseOximeter_Duration.ToString() : string.Empty, false);
                cell.PreferredWidth = new TableWidthUnit((float)measurment.PulseOximeter_Duration_Size);
                row.Cells.Add(cell);

                //PulseOximeter_Sp02_Min
                cell = new TableCell();
                cell.TextAlignment = measurment.PulseOximeter_Sp02_Min_Alignment;
                cell.Padding = new Padding(5, 5, 5, 0);
                AddCellValue(cell, item.Converted_PulseOximeter_Sp02_Min != null ? item.Converted_PulseOximeter_Sp02_Min.ToString() : string.Empty, false);
                cell.PreferredWidth = new TableWidthUnit((float)measurment.PulseOximeter_Sp02_Min_Size);
                row.Cells.Add(cell);

                //PulseOximeter_Sp02_Max
                cell = new TableCell();
                cell.TextAlignment = measurment.PulseOximeter_Sp02_Max_Alignment;
                cell.Padding = new Padding(5, 5, 5, 0);
                AddCellValue(cell, item.Converted_PulseOximeter_Sp02_Max != null ? item.Converted_PulseOximeter_Sp02_Max.ToString() : string.Empty, false);
                cell.PreferredWidth = new TableWidthUnit((float)measurment.PulseOximeter_Sp02_Max_Size);
                row.Cells.Add(cell);

                //PulseOximeter_Sp02_Average
                cell = new TableCell();
                cell.TextAlignment = measurment.PulseOximeter_Sp02_Average_Alignment;
                cell.Padding = new Padding(5, 5, 5, 0);
                // The average SpO2 and average pulse values are passed through ToString directly,
                // without the null-to-empty guard used by the neighbouring columns.
                AddCellValue(cell, item.PulseOximeter_Sp02_Average.ToString(), false);
                cell.PreferredWidth = new TableWidthUnit((float)measurment.PulseOximeter_Sp02_Average_Size);
                row.Cells.Add(cell);

                //PulseOximeter_Pulse_Or_min_Average_For_Grid
                cell = new TableCell();
                cell.TextAlignment = measurment.PulseOximeter_Pulse_Or_min_Average_For_Grid_Alignment;
                cell.Padding = new Padding(5, 5, 5, 0);

                AddCellValue(cell, item.PulseOximeter_Pulse_Or_min_Average_For_Grid.ToString(), false);
                cell.PreferredWidth = new TableWidthUnit((float)measurment.PulseOximeter_Pulse_Or_min_Average_For_Grid_Size);
                row.Cells.Add(cell);

                //ImageForIsManually
                cell = new TableCell();
                cell.TextAlignment = measurment.ImageForIsManually_Alignment;
                cell.Padding = new Padding(2, 5, 0, 0);
                // Passing the column name as a string instead of the false flag selects the other
                // AddCellValue overload; only this column and IncludeInGraph are written this way.
                AddCellValue(cell, item.ImageForIsManually != null ? item.ImageForIsManually.ToString() : string.Empty, "ImageForIsManually");
                cell.PreferredWidth = new TableWidthUnit((float)measurment.ImageForIsManually_Size);
                row.Cells.Add(cell);

                //Analysis
                cell = new TableCell();
                // The Analysis column's body cells are filled from IncludeInGraph and get their
                // alignment and width from IncludeInGraph_Alignment and IncludeInGraph_Size. The
                // header above uses Analysis_Alignment and Analysis_Size, so the column lines up
                // only while the two sets of settings agree.
                cell.TextAlignment = measurment.IncludeInGraph_Alignment;
                cell.Padding = new Padding(2, 5, 0, 0);
                AddCellValue(cell, item.IncludeInGraph != null ? item.IncludeInGraph.ToString() : string.Empty, "IncludeInGraph");
                cell.PreferredWidth = new TableWidthUnit((float)measurment.IncludeInGraph_Size);
                row.Cells.Add(cell);

                //Comment
                cell = new TableCell();
                cell.TextAlignment = measurment.Comment_Alignment;
                cell.Padding = new Padding(5, 5, 0, 0);
                // Comment is the last cell, so each data row ends with eleven cells, the same
                // count as the header row. A row with a different count would push later values
                // under the wrong headers.
                AddCellValue(cell, item.Comment != null ? item.Comment.ToString() : string.Empty, false);
                cell.PreferredWidth = new TableWidthUnit((float)measurment.Comment_Size);
                row.Cells.Add(cell);
            }
        }
    }
}
