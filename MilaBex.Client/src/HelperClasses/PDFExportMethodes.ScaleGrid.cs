/*
 * Builds a bordered Telerik RadDocument table of scale measurement readings. The table has an
 * optional gray header row, then one row per reading. Column captions, widths and alignments come
 * from the PDFExportMesurmentScale settings object, and cell text comes from each
 * PDFExportScaleMeasurementData entry in its scaleMeasurement list. The current patient's user
 * level is read once from the shared GeneralDeclaration state before any row is built, and it
 * decides whether thirteen extra body composition, energy and circumference columns appear. Cell
 * text is written through the AddHeaderCellValue and AddCellValue helpers, and the built table
 * stays inside the passed document because the method returns nothing.
 */
using System;
using System.Linq;
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model;

namespace MilaBex.Client.HelperClasses
{
    /// <summary>
    /// Class For PDFExportMethodes
    /// </summary>
    public static partial class PDFExportMethodes
    {
        /// <summary>
        /// Appends one bordered table of scale readings to the last section of the document,
        /// creating a section when the document has none. Header and data rows must produce the
        /// same columns in the same order, so any column added here has to be added in both the
        /// header block and the row loop, under the same isAdvancedUser condition.
        /// </summary>
        public static void CreateGridDocumentScale(Telerik.Windows.Documents.Model.RadDocument document, PDFExportMesurmentScale measurmen, bool isShowColumnHeaders = true)
        {
            // Reusing the last section means that repeated calls on the same document stack their
            // tables one after another in one section, in call order, instead of opening a new
            // section each time.
            Section section = document.Sections.LastOrDefault();
            // A document with no sections yields null from LastOrDefault. A new section is created
            // and added first so that the section.Blocks.Add call below always has a target.
            if (section == null)
            {
                section = new Section();
                document.Sections.Add(section);
            }

            // The table is added to the section before it has any rows. Rows are added later to
            // this same table instance through table.Rows, so the rows appear inside the document
            // without any second insertion step.
            Table table = new Table();
            // A single Border of width 1, solid style and mid gray (RGB 150,150,150) is passed to
            // TableBorders. That one border value is used for the whole table, so header and data
            // cells share the same lines.
            table.Borders = new TableBorders(new Border(1, BorderStyle.Single, System.Windows.Media.Color.FromRgb(150, 150, 150)));
            section.Blocks.Add(table);

            // These two variables are reused throughout the method. Each block assigns a new
            // TableRow or TableCell before configuring it, so a cell already added to a row is
            // never touched again after the next block starts.
            TableRow row;
            TableCell cell;

            // The user level is computed once so that the header row and every data row make the
            // same column decision. A null currentPatientDetails gives false and the basic layout.
            // Otherwise UserLevel is compared with the enum name UserLevel.Advanced, ignoring
            // case, so "advanced" and "ADVANCED" both match. A basic table has 9 columns and an
            // advanced table has 22.
            var isAdvancedUser = MilaBex.Core.GeneralDeclaration.currentPatientDetails != null && MilaBex.Core.GeneralDeclaration.currentPatientDetails.UserLevel.Equals(UserLevel.Advanced.ToString(), StringComparison.InvariantCultureIgnoreCase);

            // When isShowColumnHeaders is false, the table starts directly with data rows. In that
            // case this method never writes measurmen.Comment_Header, so the caller's value is
            // left unchanged.
            if (isShowColumnHeaders)
            {
                #region Headers
                // The header row is added before the data loop runs, so it becomes the first row
                // of the table, above every reading.
                row = new TableRow();
                table.Rows.Add(row);

                // Each header cell follows the same pattern. Alignment, padding and width come
                // from that column's settings, the caption comes from its _Header property, and
                // the top vertical alignment and light gray background (RGB 215,215,215) are set
                // only on header cells, never on data cells.
                cell = new TableCell();
                cell.TextAlignment = measurmen.Date_Alignment;
                // The padding values 2, 5, 2, 0 match those of the data cells for most columns.
                // The last three data columns differ by using 0 as the third value.
                cell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                cell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(cell, measurmen.Date_Header);
                // Header and data cells both build PreferredWidth from the same _Size property, so
                // every cell in a column asks for the same width. For example, a Date_Size of 80
                // gives a preferred width of 80 for the date header and for every data date cell.
                cell.PreferredWidth = new TableWidthUnit(measurmen.Date_Size);
                cell.Background = System.Windows.Media.Color.FromRgb(215, 215, 215);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.TextAlignment = measurmen.Time_Alignment;
                cell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                cell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(cell, measurmen.Time_Header);
                cell.PreferredWidth = new TableWidthUnit(measurmen.Time_Size);
                cell.Background = System.Windows.Media.Color.FromRgb(215, 215, 215);
                row.Cells.Add(cell);

                // The weight and body fat columns come before the first advanced block, so they
                // are the third and fourth columns for every user level.
                cell = new TableCell();
                cell.TextAlignment = measurmen.WeightDisplayString_Alignment;
                cell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                cell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(cell, measurmen.WeightDisplayString_Header);
                cell.PreferredWidth = new TableWidthUnit(measurmen.WeightDisplayString_Size);
                cell.Background = System.Windows.Media.Color.FromRgb(215, 215, 215);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.TextAlignment = measurmen.BodyFatPctString_Alignment;
                cell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                cell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(cell, measurmen.BodyFatPctString_Header);
                cell.PreferredWidth = new TableWidthUnit(measurmen.BodyFatPctString_Size);
                cell.Background = System.Windows.Media.Color.FromRgb(215, 215, 215);
                row.Cells.Add(cell);

                // This first advanced block inserts seven columns between body fat and BMI: upper
                // and lower body fat, water, muscle, upper and lower muscle, and bone mass. The
                // data loop has a matching block at the same position, and both must list the same
                // columns in the same order.
                if (isAdvancedUser)
                {
                    cell = new TableCell();
                    cell.TextAlignment = measurmen.BodyFatPctUpperString_Alignment;
                    cell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                    cell.VerticalAlignment = RadVerticalAlignment.Top;
                    AddHeaderCellValue(cell, measurmen.BodyFatPctUpperString_Header);
                    cell.PreferredWidth = new TableWidthUnit(measurmen.BodyFatPctUpperString_Size);
                    cell.Background = System.Windows.Media.Color.FromRgb(215, 215, 215);
                    row.Cells.Add(cell);

                    cell = new TableCell();
                    cell.TextAlignment = measurmen.BodyFatPctLowerString_Alignment;
                    cell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                    cell.VerticalAlignment = RadVerticalAlignment.Top;
                    AddHeaderCellValue(cell, measurmen.BodyFatPctLowerString_Header);
                    cell.PreferredWidth = new TableWidthUnit(measurmen.BodyFatPctLowerString_Size);
                    cell.Background = System.Windows.Media.Color.FromRgb(215, 215, 215);
                    row.Cells.Add(cell);

                    cell = new TableCell();
                    cell.TextAlignment = measurmen.WaterPctString_Alignment;
                    cell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                    cell.VerticalAlignment = RadVerticalAlignment.Top;
                    AddHeaderCellValue(cell, measurmen.WaterPctString_Header);
                    cell.PreferredWidth = new TableWidthUnit(measurmen.WaterPctString_Size);
                    cell.Background = System.Windows.Media.Color.FromRgb(215, 215, 215);
                    row.Cells.Add(cell);

                    cell = new TableCell();
                    cell.TextAlignment = measurmen.MusclePctString_Alignment;
                    cell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                    cell.VerticalAlignment = RadVerticalAlignment.Top;
                    AddHeaderCellValue(cell, measurmen.MusclePctString_Header);
                    cell.PreferredWidth = new TableWidthUnit(measurmen.MusclePctString_Size);
                    cell.Background = System.Windows.Media.Color.FromRgb(215, 215, 215);
                    row.Cells.Add(cell);

                    cell = new TableCell();
                    cell.TextAlignment = measurmen.MusclePctUpperString_Alignment;
                    cell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                    cell.VerticalAlignment = RadVerticalAlignment.Top;
                    AddHeaderCellValue(cell, measurmen.MusclePctUpperString_Header);
                    cell.PreferredWidth = new TableWidthUnit(measurmen.MusclePctUpperString_Size);
                    cell.Background = System.Windows.Media.Color.FromRgb(215, 215, 215);
                    row.Cells.Add(cell);

                    cell = new TableCell();
                    cell.TextAlignment = measurmen.MusclePctLowerString_Alignment;
                    cell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                    cell.VerticalAlignment = RadVerticalAlignment.Top;
                    AddHeaderCellValue(cell, measurmen.MusclePctLowerString_Header);
                    cell.PreferredWidth = new TableWidthUnit(measurmen.MusclePctLowerString_Size);
                    cell.Background = System.Windows.Media.Color.FromRgb(215, 215, 215);
                    row.Cells.Add(cell);

                    cell = new TableCell();
                    cell.TextAlignment = measurmen.BoneMassDisplayString_Alignment;
                    cell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                    cell.VerticalAlignment = RadVerticalAlignment.Top;
                    AddHeaderCellValue(cell, measurmen.BoneMassDisplayString_Header);
                    cell.PreferredWidth = new TableWidthUnit(measurmen.BoneMassDisplayString_Size);
                    cell.Background = System.Windows.Media.Color.FromRgb(215, 215, 215);
                    row.Cells.Add(cell);

                }

                // BMI is shown at every user level and sits between the two advanced blocks. For a
                // basic user it follows body fat directly and is the fifth column. For an advanced
                // user it is the twelfth.
                cell = new TableCell();
                cell.TextAlignment = measurmen.BMIString_Alignment;
                cell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                cell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(cell, measurmen.BMIString_Header);
                cell.PreferredWidth = new TableWidthUnit(measurmen.BMIString_Size);
                cell.Background = System.Windows.Media.Color.FromRgb(215, 215, 215);
                row.Cells.Add(cell);

                // This second advanced block adds six columns after BMI: BMR, AMR, activity grade,
                // waist, hip and WHR. The data loop mirrors it right after its own BMI cell.
                if (isAdvancedUser)
                {
                    cell = new TableCell();
                    cell.TextAlignment = measurmen.BMRKCal_Alignment;
                    cell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                    cell.VerticalAlignment = RadVerticalAlignment.Top;
                    AddHeaderCellValue(cell, measurmen.BMRKCal_Header);
                    cell.PreferredWidth = new TableWidthUnit(measurmen.BMRKCal_Size);
                    cell.Background = System.Windows.Media.Color.FromRgb(215, 215, 215);
                    row.Cells.Add(cell);

                    cell = new TableCell();
                    cell.TextAlignment = measurmen.AMRKcalString_Alignment;
                    cell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                    cell.VerticalAlignment = RadVerticalAlignment.Top;
                    AddHeaderCellValue(cell, measurmen.AMRKcalString_Header);
                    cell.PreferredWidth = new TableWidthUnit(measurmen.AMRKcalString_Size);
                    cell.Background = System.Windows.Media.Color.FromRgb(215, 215, 215);
                    row.Cells.Add(cell);

                    cell = new TableCell();
                    cell.TextAlignment = measurmen.ActivityGradeString_Alignment;
                    cell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                    cell.VerticalAlignment = RadVerticalAlignment.Top;
                    AddHeaderCellValue(cell, measurmen.ActivityGradeString_Header);
                    cell.PreferredWidth = new TableWidthUnit(measurmen.ActivityGradeString_Size);
                    cell.Background = System.Windows.Media.Color.FromRgb(215, 215, 215);
                    row.Cells.Add(cell);

                    cell = new TableCell();
                    cell.TextAlignment = measurmen.WaistCircumferenceDisplayString_Alignment;
                    cell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                    cell.VerticalAlignment = RadVerticalAlignment.Top;
                    AddHeaderCellValue(cell, measurmen.WaistCircumferenceDisplayString_Header);
                    cell.PreferredWidth = new TableWidthUnit(measurmen.WaistCircumferenceDisplayString_Size);
                    cell.Background = System.Windows.Media.Color.FromRgb(215, 215, 215);
                    row.Cells.Add(cell);

                    cell = new TableCell();
                    cell.TextAlignment = measurmen.HipCircumferenceDisplayString_Alignment;
                    cell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                    cell.VerticalAlignment = RadVerticalAlignment.Top;
                    AddHeaderCellValue(cell, measurmen.HipCircumferenceDisplayString_Header);
                    cell.PreferredWidth = new TableWidthUnit(measurmen.HipCircumferenceDisplayString_Size);
                    cell.Background = System.Windows.Media.Color.FromRgb(215, 215, 215);
                    row.Cells.Add(cell);

                    cell = new TableCell();
                    cell.TextAlignment = measurmen.WHRString_Alignment;
                    cell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                    cell.VerticalAlignment = RadVerticalAlignment.Top;
                    AddHeaderCellValue(cell, measurmen.WHRString_Header);
                    cell.PreferredWidth = new TableWidthUnit(measurmen.WHRString_Size);
                    cell.Background = System.Windows.Media.Color.FromRgb(215, 215, 215);
                    row.Cells.Add(cell);

                    // The comment caption depends on the user level and is stored back onto
                    // measurmen. This must happen before the comment header cell below reads
                    // Comment_Header. The text comes from the application resource dictionary
                    // under "Scale_PDF_Comment", so that key has to exist for the ToString call to
                    // have a value to work on.
                    measurmen.Comment_Header = System.Windows.Application.Current.Resources["Scale_PDF_Comment"].ToString();
                }
                else
                {
                    // Basic users get their comment caption from the "Scale_DG_CommentBasic"
                    // resource instead. Like the advanced key, it must be present in
                    // Application.Current.Resources when headers are shown.
                    measurmen.Comment_Header = System.Windows.Application.Current.Resources["Scale_DG_CommentBasic"].ToString();
                }

                // The last four columns, target weight, manual-entry image, include-in-graph and
                // comment, appear at every user level and always close the row. For a basic user
                // they are columns 6 to 9, and for an advanced user columns 19 to 22.
                cell = new TableCell();
                cell.TextAlignment = measurmen.TargetWeightDisplayString_Alignment;
                cell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                cell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(cell, measurmen.TargetWeightDisplayString_Header);
                cell.PreferredWidth = new TableWidthUnit(measurmen.TargetWeightDisplayString_Size);
                cell.Background = System.Windows.Media.Color.FromRgb(215, 215, 215);
                row.Cells.Add(cell);


                // The manual-entry and include-in-graph header captions go through the same
                // AddHeaderCellValue call as the text columns. Only their data cells receive extra
                // handling.
                cell = new TableCell();
                cell.TextAlignment = measurmen.ImageForIsManually_Alignment;
                cell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                cell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(cell, measurmen.ImageForIsManually_Header);
                cell.PreferredWidth = new TableWidthUnit(measurmen.ImageForIsManually_Size);
                cell.Background = System.Windows.Media.Color.FromRgb(215, 215, 215);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.TextAlignment = measurmen.IncludeInGraph_Alignment;
                cell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                cell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(cell, measurmen.IncludeInGraph_Header);
                cell.PreferredWidth = new TableWidthUnit(measurmen.IncludeInGraph_Size);
                cell.Background = System.Windows.Media.Color.FromRgb(215, 215, 215);
                row.Cells.Add(cell);

                // When headers are shown, this cell reads the Comment_Header value assigned just
                // above, not any value the caller set before the call.
                cell = new TableCell();
                cell.TextAlignment = measurmen.Comment_Alignment;
                cell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                cell.VerticalAlignment = RadVerticalAlignment.Top;
                AddHeaderCellValue(cell, measurmen.Comment_Header);
                cell.PreferredWidth = new TableWidthUnit(measurmen.Comment_Size);
                cell.Background = System.Windows.Media.Color.FromRgb(215, 215, 215);
                row.Cells.Add(cell);
                #endregion // Headers
            }


            // Each reading yields exactly one row, in list order. scaleMeasurement must not be
            // null, because foreach would throw. An empty list leaves only the header row, or a
            // table with no rows at all when headers are off. For example, three readings for a
            // basic user with headers give 4 rows of 9 cells, and for an advanced user 4 rows of
            // 22 cells.
            foreach (PDFExportScaleMeasurementData scale in measurmen.scaleMeasurement)
            {
                row = new TableRow();
                table.Rows.Add(row);

                // Data cells take alignment, padding and width from the same settings properties
                // as their headers. They set no background and no vertical alignment, so these
                // cells use the table's defaults.
                cell = new TableCell();
                cell.TextAlignment = measurmen.Date_Alignment;
                cell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                // A null value is written as an empty string instead of skipping the cell, so
                // every row keeps one cell per column. Leaving out a cell would shift all later
                // values one column left, under the wrong headers.
                AddCellValue(cell, scale.Date != null ? scale.Date.ToString() : string.Empty);
                cell.PreferredWidth = new TableWidthUnit(measurmen.Date_Size);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.TextAlignment = measurmen.Time_Alignment;
                cell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                AddCellValue(cell, scale.Time != null ? scale.Time.ToString() : string.Empty);
                cell.PreferredWidth = new TableWidthUnit(measurmen.Time_Size);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.TextAlignment = measurmen.WeightDisplayString_Alignment;
                cell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                AddCellValue(cell, scale.WeightDisplayString != null ? scale.WeightDisplayString.ToString() : string.Empty);
                cell.PreferredWidth = new TableWidthUnit(measurmen.WeightDisplayString_Size);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.TextAlignment = measurmen.BodyFatPctString_Alignment;
                cell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                AddCellValue(cell, scale.BodyFatPctString != null ? scale.BodyFatPctString.ToString() : string.Empty);
                cell.PreferredWidth = new TableWidthUnit(measurmen.BodyFatPctString_Size);
                row.Cells.Add(cell);

                // This uses the same isAdvancedUser value as the header row, so the data row gets
                // the same seven extra cells at the same position. Adding or removing a column
                // here without the matching header change would misalign every later column.
                if (isAdvancedUser)
                {
                    cell = new TableCell();
                    cell.TextAlignment = measurmen.BodyFatPctUpperString_Alignment;
                    cell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                    AddCellValue(cell, scale.BodyFatPctUpperString != null ? scale.BodyFatPctUpperString.ToString() : string.Empty);
                    cell.PreferredWidth = new TableWidthUnit(measurmen.BodyFatPctUpperString_Size);
                    row.Cells.Add(cell);

                    cell = new TableCell();
                    cell.TextAlignment = measurmen.BodyFatPctLowerString_Alignment;
                    cell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                    AddCellValue(cell, scale.BodyFatPctLowerString != null ? scale.BodyFatPctLowerString.ToString() : string.Empty);
                    cell.PreferredWidth = new TableWidthUnit(measurmen.BodyFatPctLowerString_Size);
                    row.Cells.Add(cell);

                    cell = new TableCell();
                    cell.TextAlignment = measurmen.WaterPctString_Alignment;
                    cell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                    AddCellValue(cell, scale.WaterPctString != null ? scale.WaterPctString.ToString() : string.Empty);
                    cell.PreferredWidth = new TableWidthUnit(measurmen.WaterPctString_Size);
                    row.Cells.Add(cell);

                    cell = new TableCell();
                    cell.TextAlignment = measurmen.MusclePctString_Alignment;
                    cell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                    AddCellValue(cell, scale.MusclePctString != null ? scale.MusclePctString.ToString() : string.Empty);
                    cell.PreferredWidth = new TableWidthUnit(measurmen.MusclePctString_Size);
                    row.Cells.Add(cell);

                    cell = new TableCell();
                    cell.TextAlignment = measurmen.MusclePctUpperString_Alignment;
                    cell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                    AddCellValue(cell, scale.MusclePctUpperString != null ? scale.MusclePctUpperString.ToString() : string.Empty);
                    cell.PreferredWidth = new TableWidthUnit(measurmen.MusclePctUpperString_Size);
                    row.Cells.Add(cell);

                    cell = new TableCell();
                    cell.TextAlignment = measurmen.MusclePctLowerString_Alignment;
                    cell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                    AddCellValue(cell, scale.MusclePctLowerString != null ? scale.MusclePctLowerString.ToString() : string.Empty);
                    cell.PreferredWidth = new TableWidthUnit(measurmen.MusclePctLowerString_Size);
                    row.Cells.Add(cell);

                    cell = new TableCell();
                    cell.TextAlignment = measurmen.BoneMassDisplayString_Alignment;
                    cell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                    AddCellValue(cell, scale.BoneMassDisplayString != null ? scale.BoneMassDisplayString.ToString() : string.Empty);
                    cell.PreferredWidth = new TableWidthUnit(measurmen.BoneMassDisplayString_Size);
                    row.Cells.Add(cell);

                }

                // BMI fills column five for basic users, matching its header position. The same
                // null-to-empty rule keeps the cell count stable.
                cell = new TableCell();
                cell.TextAlignment = measurmen.BMIString_Alignment;
                cell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                AddCellValue(cell, scale.BMIString != null ? scale.BMIString.ToString() : string.Empty);
                cell.PreferredWidth = new TableWidthUnit(measurmen.BMIString_Size);
                row.Cells.Add(cell);

                // This mirrors the second header block. Its six cells must stay in the order BMR,
                // AMR, activity grade, waist, hip, WHR to line up with their captions.
                if (isAdvancedUser)
                {
                    cell = new TableCell();
                    cell.TextAlignment = measurmen.BMRKCal_Alignment;
                    cell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                    AddCellValue(cell, scale.BMRKCal.ToString());
                    cell.PreferredWidth = new TableWidthUnit(measurmen.BMRKCal_Size);
                    row.Cells.Add(cell);

                    cell = new TableCell();
                    cell.TextAlignment = measurmen.AMRKcalString_Alignment;
                    cell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                    AddCellValue(cell, scale.AMRKcalString != null ? scale.AMRKcalString.ToString() : string.Empty);
                    cell.PreferredWidth = new TableWidthUnit(measurmen.AMRKcalString_Size);
                    row.Cells.Add(cell);

                    cell = new TableCell();
                    cell.TextAlignment = measurmen.ActivityGradeString_Alignment;
                    cell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                    AddCellValue(cell, scale.ActivityGradeString != null ? scale.ActivityGradeString.ToString() : string.Empty);
                    cell.PreferredWidth = new TableWidthUnit(measurmen.ActivityGradeString_Size);
                    row.Cells.Add(cell);

                    cell = new TableCell();
                    cell.TextAlignment = measurmen.WaistCircumferenceDisplayString_Alignment;
                    cell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                    AddCellValue(cell, scale.WaistCircumferenceDisplayString != null ? scale.WaistCircumferenceDisplayString.ToString() : string.Empty);
                    cell.PreferredWidth = new TableWidthUnit(measurmen.WaistCircumferenceDisplayString_Size);
                    row.Cells.Add(cell);

                    cell = new TableCell();
                    cell.TextAlignment = measurmen.HipCircumferenceDisplayString_Alignment;
                    cell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                    AddCellValue(cell, scale.HipCircumferenceDisplayString != null ? scale.HipCircumferenceDisplayString.ToString() : string.Empty);
                    cell.PreferredWidth = new TableWidthUnit(measurmen.HipCircumferenceDisplayString_Size);
                    row.Cells.Add(cell);

                    cell = new TableCell();
                    cell.TextAlignment = measurmen.WHRString_Alignment;
                    cell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                    AddCellValue(cell, scale.WHRString != null ? scale.WHRString.ToString() : string.Empty);
                    cell.PreferredWidth = new TableWidthUnit(measurmen.WHRString_Size);
                    row.Cells.Add(cell);
                }

                // Target weight starts the four closing columns that every user level shares. It
                // is always written, even when empty, so the image, graph and comment cells stay
                // under their headers.
                cell = new TableCell();
                cell.TextAlignment = measurmen.TargetWeightDisplayString_Alignment;
                cell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 2, 0);
                AddCellValue(cell, scale.TargetWeightDisplayString != null ? scale.TargetWeightDisplayString.ToString() : string.Empty);
                cell.PreferredWidth = new TableWidthUnit(measurmen.TargetWeightDisplayString_Size);
                row.Cells.Add(cell);

                // The manual-entry and include-in-graph cells pass the column name as a third
                // argument to AddCellValue, which no other column does. How that name changes the
                // cell's content is decided inside AddCellValue.
                cell = new TableCell();
                cell.TextAlignment = measurmen.ImageForIsManually_Alignment;
                // The last three data cells use 0 as the third padding value, where header cells
                // and the other data cells use 2. Only these columns are affected.
                cell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 0, 0);
                AddCellValue(cell, scale.ImageForIsManually != null ? scale.ImageForIsManually.ToString() : string.Empty, "ImageForIsManually");
                cell.PreferredWidth = new TableWidthUnit(measurmen.ImageForIsManually_Size);
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.TextAlignment = measurmen.IncludeInGraph_Alignment;
                cell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 0, 0);
                // Like the manual-entry cell, this passes its column name to AddCellValue, and a
                // null IncludeInGraph is turned into an empty string before the call.
                AddCellValue(cell, scale.IncludeInGraph != null ? scale.IncludeInGraph.ToString() : string.Empty, "IncludeInGraph");
                cell.PreferredWidth = new TableWidthUnit(measurmen.IncludeInGraph_Size);
                row.Cells.Add(cell);

                // The comment cell ends every data row and lines up with the last header cell. Any
                // new trailing column therefore has to be added after this one in both places.
                cell = new TableCell();
                cell.TextAlignment = measurmen.Comment_Alignment;
                cell.Padding = new Telerik.Windows.Documents.Layout.Padding(2, 5, 0, 0);
                // Comment text is written as given, with null turned into an empty string like the
                // other columns. The width from Comment_Size is the same as in the header.
                AddCellValue(cell, scale.Comment != null ? scale.Comment.ToString() : string.Empty);
                cell.PreferredWidth = new TableWidthUnit(measurmen.Comment_Size);
                row.Cells.Add(cell);
            }
        }
    }
}
