/*
 * Describes the table for a scale measurement PDF export. Each of the 22 columns gets a heading, a
 * width and a text alignment, and scaleMeasurement carries the rows. The constructor fills
 * everything once, reading the unit setting in GeneralDeclaration.settings and the resources of
 * the running WPF application, so the object must be built while Application.Current exists. The
 * unit check and the resource lookups happen only at construction, so a later change of
 * MetricFormat or of the resources does not reach an instance that already exists; a new one has
 * to be built. All members are public get/set properties, so a caller may override any value
 * before the layout is used.
 */
using System.Collections.Generic;
using System.Windows;
using MilaBex.Core;
using MilaBex.Core.Entity;
using F = Telerik.Windows.Documents.Layout;

namespace MilaBex.Client
{
    /// <summary>
    /// Holds the column layout for the scale report: one heading, width and alignment per column,
    /// plus the readings to print. Weight, bone mass, circumference and target weight headings
    /// follow the unit setting; the comment heading is set by CreateGridDocumentScale.
    /// </summary>
    public class PDFExportMesurmentScale
    {
        /// <summary>
        /// Each heading is looked up by key and turned into text with ToString. A key missing from
        /// the resources gives null from the lookup, and the ToString call then throws. Every key
        /// named below must therefore exist, including both the imperial and the metric keys picked
        /// by the unit check.
        /// </summary>
        public PDFExportMesurmentScale()
        {
            // Five headings depend on this flag: weight, bone mass, waist, hip and target weight.
            // The other headings use the same key in both unit systems, and any MetricFormat value
            // other than one matching "Imperial" picks the metric keys.
            bool isImperial = HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial");

            //Creating header for Scale Mesurement PDF
            Date_Header = Application.Current.Resources["Scale_DG_Date"].ToString();
            Time_Header = Application.Current.Resources["Scale_DG_Time"].ToString();
            // Example: with MetricFormat "Imperial" the key Scale_DG_WeightPound is read,
            // otherwise Scale_DG_WeightKG. Only the heading text changes here; this class does not
            // convert the row values held in scaleMeasurement.
            WeightDisplayString_Header = Application.Current.Resources[isImperial ? "Scale_DG_WeightPound" : "Scale_DG_WeightKG"].ToString();
            BodyFatPctString_Header = Application.Current.Resources["Scale_DG_BodyFat"].ToString();
            BodyFatPctUpperString_Header = Application.Current.Resources["Scale_DG_BodyFatAbove"].ToString();
            BodyFatPctLowerString_Header = Application.Current.Resources["Scale_DG_BodyFatDown"].ToString();
            WaterPctString_Header = Application.Current.Resources["Scale_DG_Water"].ToString();
            MusclePctString_Header = Application.Current.Resources["Scale_DG_MusclePercentage"].ToString();
            MusclePctUpperString_Header = Application.Current.Resources["Scale_DG_MuscleShareAbove"].ToString();
            MusclePctLowerString_Header = Application.Current.Resources["Scale_DG_MuscleShareBelow"].ToString();
            BoneMassDisplayString_Header = Application.Current.Resources[isImperial ? "Scale_DG_BoneMassPound" : "Scale_DG_BoneMassKG"].ToString();
            BMIString_Header = Application.Current.Resources["Scale_DG_BMI"].ToString();
            BMRKCal_Header = Application.Current.Resources["Scale_DG_BMR"].ToString();
            AMRKcalString_Header = Application.Current.Resources["Scale_DG_AMR"].ToString();
            ActivityGradeString_Header = Application.Current.Resources["Scale_DG_ActivityLevel"].ToString();
            // Waist and hip follow the same rule, with an Inch key for imperial and an unsuffixed
            // key for metric.
            WaistCircumferenceDisplayString_Header = Application.Current.Resources[isImperial ? "Scale_DG_WaistCircumferenceInch" : "Scale_DG_WaistCircumference"].ToString();
            HipCircumferenceDisplayString_Header = Application.Current.Resources[isImperial ? "Scale_DG_HipCircumferenceInch" : "Scale_DG_HipCircumference"].ToString();
            WHRString_Header = Application.Current.Resources["Scale_DG_WHR"].ToString();
            TargetWeightDisplayString_Header = Application.Current.Resources[isImperial ? "Scale_DG_TergetWeightPound" : "Scale_DG_TergetWeightKg"].ToString();
            ImageForIsManually_Header = Application.Current.Resources["Scale_DG_ABR_Manual"].ToString();
            // This heading comes from a Scale_Excel key, unlike the Scale_DG keys above, so
            // editing that resource entry changes this heading as well.
            IncludeInGraph_Header = Application.Current.Resources["Scale_Excel_ABR_IncludedinAnalysis"].ToString();

            //For setting size
            Date_Size = 70;
            Time_Size = 50;
            // Weight, waist, hip and target weight get 55 rather than the common 50. Bone mass,
            // whose heading also switches units, stays at 50, while BMI, WHR and the two flag
            // columns get 45.
            WeightDisplayString_Size = 55;
            BodyFatPctString_Size = 50;
            BodyFatPctUpperString_Size = 50;
            BodyFatPctLowerString_Size = 50;
            WaterPctString_Size = 50;
            MusclePctString_Size = 50;
            MusclePctUpperString_Size = 50;
            MusclePctLowerString_Size = 50;
            BoneMassDisplayString_Size = 50;
            BMIString_Size = 45;
            BMRKCal_Size = 50;
            AMRKcalString_Size = 50;
            ActivityGradeString_Size = 50;
            WaistCircumferenceDisplayString_Size = 55;
            HipCircumferenceDisplayString_Size = 55;
            WHRString_Size = 45;
            TargetWeightDisplayString_Size = 55;
            ImageForIsManually_Size = 45;
            IncludeInGraph_Size = 45;
            // The comment column is the widest, three times the common width of 50. Together the
            // 22 widths set here add up to 1220, a total to recheck when a column is widened or
            // added.
            Comment_Size = 150;

            //For setting alignment
            Date_Alignment = F.RadTextAlignment.Left;
            Time_Alignment = F.RadTextAlignment.Left;
            // From weight onward every measured value is right-aligned so the digits line up down
            // the column; date, time and comment stay left-aligned.
            WeightDisplayString_Alignment = F.RadTextAlignment.Right;
            BodyFatPctString_Alignment = F.RadTextAlignment.Right;
            BodyFatPctUpperString_Alignment = F.RadTextAlignment.Right;
            BodyFatPctLowerString_Alignment = F.RadTextAlignment.Right;
            WaterPctString_Alignment = F.RadTextAlignment.Right;
            MusclePctString_Alignment = F.RadTextAlignment.Right;
            MusclePctUpperString_Alignment = F.RadTextAlignment.Right;
            MusclePctLowerString_Alignment = F.RadTextAlignment.Right;
            BoneMassDisplayString_Alignment = F.RadTextAlignment.Right;
            BMIString_Alignment = F.RadTextAlignment.Right;
            BMRKCal_Alignment = F.RadTextAlignment.Right;
            AMRKcalString_Alignment = F.RadTextAlignment.Right;
            ActivityGradeString_Alignment = F.RadTextAlignment.Right;
            WaistCircumferenceDisplayString_Alignment = F.RadTextAlignment.Right;
            HipCircumferenceDisplayString_Alignment = F.RadTextAlignment.Right;
            WHRString_Alignment = F.RadTextAlignment.Right;
            TargetWeightDisplayString_Alignment = F.RadTextAlignment.Right;
            // The two flag columns are the only centred ones.
            ImageForIsManually_Alignment = F.RadTextAlignment.Center;
            IncludeInGraph_Alignment = F.RadTextAlignment.Center;
            Comment_Alignment = F.RadTextAlignment.Left;

            // Starts empty rather than null, so rows can be added straight away; the constructor
            // adds none.
            scaleMeasurement = new List<PDFExportScaleMeasurementData>();
        }

        /// <summary>
        /// There is one heading text per column. The constructor fills 21 of them, and
        /// Comment_Header starts as null.
        /// </summary>
        public string Date_Header { set; get; }
        public string Time_Header { set; get; }
        public string WeightDisplayString_Header { set; get; }
        public string BodyFatPctString_Header { set; get; }
        public string BodyFatPctUpperString_Header { set; get; }
        public string BodyFatPctLowerString_Header { set; get; }
        public string WaterPctString_Header { set; get; }
        public string MusclePctString_Header { set; get; }
        public string MusclePctUpperString_Header { set; get; }
        public string MusclePctLowerString_Header { set; get; }
        public string BoneMassDisplayString_Header { set; get; }
        public string BMIString_Header { set; get; }
        public string BMRKCal_Header { set; get; }
        public string AMRKcalString_Header { set; get; }
        public string ActivityGradeString_Header { set; get; }
        public string WaistCircumferenceDisplayString_Header { set; get; }
        public string HipCircumferenceDisplayString_Header { set; get; }
        public string WHRString_Header { set; get; }
        public string TargetWeightDisplayString_Header { set; get; }
        public string ImageForIsManually_Header { set; get; }
        public string IncludeInGraph_Header { set; get; }
        public string Comment_Header { set; get; }
        /// <summary>
        /// Column widths are plain integers; this class itself does not check their range.
        /// </summary>
        public int Date_Size { get; set; }
        public int Time_Size { get; set; }
        public int WeightDisplayString_Size { get; set; }
        public int BodyFatPctString_Size { get; set; }
        public int BodyFatPctUpperString_Size { get; set; }
        public int BodyFatPctLowerString_Size { get; set; }
        public int WaterPctString_Size { get; set; }
        public int MusclePctString_Size { get; set; }
        public int MusclePctUpperString_Size { get; set; }
        public int MusclePctLowerString_Size { get; set; }
        public int BoneMassDisplayString_Size { get; set; }
        public int BMIString_Size { get; set; }
        public int BMRKCal_Size { get; set; }
        public int AMRKcalString_Size { get; set; }
        public int ActivityGradeString_Size { get; set; }
        public int WaistCircumferenceDisplayString_Size { get; set; }
        public int HipCircumferenceDisplayString_Size { get; set; }
        public int WHRString_Size { get; set; }
        public int TargetWeightDisplayString_Size { get; set; }
        public int ImageForIsManually_Size { get; set; }
        public int IncludeInGraph_Size { get; set; }
        public int Comment_Size { get; set; }
        /// <summary>
        /// One alignment per column, using the Telerik layout RadTextAlignment enum through the F
        /// alias.
        /// </summary>
        public F.RadTextAlignment Date_Alignment { get; set; }
        public F.RadTextAlignment Time_Alignment { get; set; }
        public F.RadTextAlignment WeightDisplayString_Alignment { get; set; }
        public F.RadTextAlignment BodyFatPctString_Alignment { get; set; }
        public F.RadTextAlignment BodyFatPctUpperString_Alignment { get; set; }
        public F.RadTextAlignment BodyFatPctLowerString_Alignment { get; set; }
        public F.RadTextAlignment WaterPctString_Alignment { get; set; }
        public F.RadTextAlignment MusclePctString_Alignment { get; set; }
        public F.RadTextAlignment MusclePctUpperString_Alignment { get; set; }
        public F.RadTextAlignment MusclePctLowerString_Alignment { get; set; }
        public F.RadTextAlignment BoneMassDisplayString_Alignment { get; set; }
        public F.RadTextAlignment BMIString_Alignment { get; set; }
        public F.RadTextAlignment BMRKCal_Alignment { get; set; }
        public F.RadTextAlignment AMRKcalString_Alignment { get; set; }
        public F.RadTextAlignment ActivityGradeString_Alignment { get; set; }
        public F.RadTextAlignment WaistCircumferenceDisplayString_Alignment { get; set; }
        public F.RadTextAlignment HipCircumferenceDisplayString_Alignment { get; set; }
        public F.RadTextAlignment WHRString_Alignment { get; set; }
        public F.RadTextAlignment TargetWeightDisplayString_Alignment { get; set; }
        public F.RadTextAlignment ImageForIsManually_Alignment { get; set; }
        public F.RadTextAlignment IncludeInGraph_Alignment { get; set; }
        public F.RadTextAlignment Comment_Alignment { get; set; }

        /// <summary>
        /// Holds the rows of the report; since the property is settable, a caller may replace the
        /// whole list instead of adding to it.
        /// </summary>
        public List<PDFExportScaleMeasurementData> scaleMeasurement { set; get; }
    }
}
