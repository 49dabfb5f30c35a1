/*
 * Carries one glucose reading as settable properties, plus read-only properties that turn stored
 * values into display text on every read. Date formats MeasurementDate in the thread's current
 * culture, and Time formats the optional MeasurementTime with GeneralMethods.TimeFormat under the
 * English culture. The four str properties print a decimal in the app culture. Nothing is cached,
 * so changing a source property changes the text the next time it is read.
 */
using System;
using System.Collections.Generic;

namespace MilaBex.Core.Entity
{
    /// <summary>
    /// One blood glucose reading of a patient. Date, Time and the str texts are derived for
    /// display; an optional value of zero shows as empty.
    /// </summary>
    public class GlucoseMeasurement
    {
        public decimal BreadUnits { get; set; }
        public string Comment { get; set; }
        public string CommentWithMedication { get; set; }
        public DateTime? CreatedDate { get; set; }
        public string DayDuration { get; set; }
        public DateTime? DeletedDate { get; set; }
        public int? DeviceClassDurationSettingId { get; set; }
        public string DeviceDuration { get; set; }
        public int? DeviceId { get; set; }
        public string DeviceName { get; set; }
        public string DeviceUnit { get; set; }
        public DateTime? GlobalTime { get; set; }
        public int GlucoseMeasurementID { get; set; }
        public string GlucoseTargetColor { get; set; }
        public string GlucoseTargetImage { get; set; }
        public bool IncludeInGraph { get; set; }
        public decimal Insulin { get; set; }
        public decimal InsulinLong { get; set; }
        public bool IsAddedManually { get; set; }
        public bool IsChecked { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsInvalidData { get; set; }
        public bool IsNewRecord { get; set; }
        public bool IsUpdatedManually { get; set; }
        public short Marking { get; set; }
        /// <summary>
        /// Not nullable, so an instance whose date was never set reports DateTime.MinValue through
        /// Date.
        /// </summary>
        public DateTime MeasurementDate { get; set; }
        public List<MeasurementMedicationRef> MeasurementMedicationRefToInsert { get; set; }
        public List<int> MedicineIds { get; set; }
        public DateTime? MeasurementTime { get; set; }
        public DateTime? MeasurementTimeWithDate { get; set; }
        public int PatientId { get; set; }
        public int Revision { get; set; }
        public int RevisionCount { get; set; }
        public string SerialNumber { get; set; }
        public string Source { get; set; }
        public bool Sports { get; set; }
        public int? StressLevel { get; set; }
        /// <summary>
        /// The four sugar level values are separate auto-properties and none is computed from
        /// another here, so whoever sets one must also set the matching ones.
        /// </summary>
        public decimal SugarLevelForDeviceUnit { get; set; }
        public decimal SugarLevelForSettingsUnit { get; set; }
        public decimal SugarLevelMMOLL { get; set; }
        public decimal SugarLevelMgDL { get; set; }
        public string SugarLevelStringForDeviceUnit { get; set; }
        public string SugarLevelStringForSettingsUnit { get; set; }
        public int TempMeasurementID { get; set; }
        public string Unit { get; set; }
        public string UnitDisplayText { get; set; }
        public DateTime? UpdatedDate { get; set; }
        public string UpdatedSource { get; set; }
        public decimal hBA1c { get; set; }
        public string Date
        {
            // ToShortDateString uses the current thread culture, not CurrentAppCultureInfo, so the
            // date pattern can differ from the numbers shown beside it.
            get { return MeasurementDate.ToShortDateString(); }
        }
        public string Time
        {
            // A missing time gives an empty string rather than a default time.
            get { return MeasurementTime.HasValue ? MeasurementTime.Value.ToString(GeneralMethods.TimeFormat(), GeneralDeclaration.englishCultureInfo) : string.Empty; }
        }
        public string strhBA1c
        {
            // Zero counts as no value: 0 and 0.00 both give an empty string, while 6.5 prints as
            // 6,5 if the app culture is de-DE. The three properties below follow the same rule.
            get { return hBA1c == 0 ? string.Empty : hBA1c.ToString(GeneralDeclaration.CurrentAppCultureInfo); }
        }
        public string strBreadUnits
        {
            get { return BreadUnits == 0 ? string.Empty : BreadUnits.ToString(GeneralDeclaration.CurrentAppCultureInfo); }
        }
        public string strInsulin
        {
            get { return Insulin == 0 ? string.Empty : Insulin.ToString(GeneralDeclaration.CurrentAppCultureInfo); }
        }
        public string strInsulinLong
        {
            get { return InsulinLong == 0 ? string.Empty : InsulinLong.ToString(GeneralDeclaration.CurrentAppCultureInfo); }
        }
    }
}
