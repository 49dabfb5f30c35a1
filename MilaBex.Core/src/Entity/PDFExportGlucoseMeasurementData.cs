/*
 * Every member is a string, including IncludeInGraph and the image members, so all number and date
 * formatting happens before a row is filled, and the class converts nothing itself.
 */
namespace MilaBex.Core.Entity
{
    /// <summary>
    /// One glucose row of the PDF export, as display texts.
    /// </summary>
    public class PDFExportGlucoseMeasurementData
    {
        public string Date { get; set; }
        public string Time { get; set; }
        public string DayDuration { get; set; }
        public string ImageForSports { get; set; }
        public string SugarLeval { get; set; }
        public string hBA1c { get; set; }
        public string BreadUnits { get; set; }
        public string Insulin { get; set; }
        public string InsulinLong { get; set; }
        public string GlucoseTargetImage { get; set; }
        public string ImageForIsManually { get; set; }
        public string IncludeInGraph { get; set; }
        public string Comment { get; set; }
    }
}
