/*
 * Stores a reading with weight, bone mass, target weight and both circumferences in more than one
 * unit, and derives every display string on each read. Each string getter passes one stored value
 * and a standard numeric format to HelperMethods.GetEmptyStringForZeroOrNull and returns that
 * result as it is. Where units differ, IsImperial picks which stored value is passed; nothing
 * converts between units, so the caller must fill each unit that may be shown. Because IsImperial
 * reads the global settings on every call, the same object shows other values after MetricFormat
 * changes.
 */
using System;
using System.Collections.Generic;

namespace MilaBex.Core.Entity
{
    /// <summary>
    /// One scale reading of a patient. The display strings are derived from the stored values;
    /// those with a metric and an imperial value follow the MetricFormat setting, as in ASSettings.
    /// </summary>
    public class ScaleMeasurement
    {
        public int AMRKCal { get; set; }
        public int ActivityGrade { get; set; }
        public decimal? BMI { get; set; }
        public int BMRKCal { get; set; }
        public decimal? BodyFatPct { get; set; }
        public decimal? BodyFatPctLower { get; set; }
        public decimal? BodyFatPctUpper { get; set; }
        public decimal? BoneMassKg { get; set; }
        public decimal? BoneMassPound { get; set; }
        public decimal? BoneMassSt { get; set; }
        public bool CheckAll { get; set; }
        public string Comment { get; set; }
        public string CommentWithMedication { get; set; }
        public DateTime? CreatedDate { get; set; }
        public string DataTransferUnit { get; set; }
        public DateTime? DeletedDate { get; set; }
        public int DeviceId { get; set; }
        public string DeviceName { get; set; }
        public DateTime? GlobalTime { get; set; }
        public decimal? HipCircumferenceCm { get; set; }
        public decimal? HipCircumferenceInches { get; set; }
        public string IdealWeight { get; set; }
        public int? Impedance { get; set; }
        public bool IncludeInGraph { get; set; }
        public bool IsAddMode { get; set; }
        public bool IsAddedManually { get; set; }
        public bool IsChecked { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsNewRecord { get; set; }
        public bool IsUpdatedManually { get; set; }
        /// <summary>
        /// Not nullable, so Date below has no empty case; an unset date shows the short date of
        /// DateTime.MinValue.
        /// </summary>
        public DateTime MeasurementDate { get; set; }
        /// <summary>
        /// Null until a caller assigns a list; this class never creates one.
        /// </summary>
        public List<MeasurementMedicationRef> MeasurementMedicationRefToInsert { get; set; }
        public List<int> MedicineIds { get; set; }
        public DateTime? MeasurementTime { get; set; }
        /// <summary>
        /// No getter here reads this; Time uses the nullable MeasurementTime instead.
        /// </summary>
        public DateTime MeasurementTimeWithDate { get; set; }
        public decimal? MusclePct { get; set; }
        public decimal? MusclePctLower { get; set; }
        public decimal? MusclePctUpper { get; set; }
        public int PatientId { get; set; }
        public int Revision { get; set; }
        public int RevisionCount { get; set; }
        public int ScaleMeasurementID { get; set; }
        public string Source { get; set; }
        public int StressLevel { get; set; }
        public int? SystemSerialNumber { get; set; }
        public decimal? TargetWeightKg { get; set; }
        public decimal? TargetWeightPound { get; set; }
        public int TempScaleMeasurementId { get; set; }
        public DateTime? UpdatedDate { get; set; }
        public string UpdatedSource { get; set; }
        public decimal? WHR { get; set; }
        public decimal? WaistCircumferenceCm { get; set; }
        public decimal? WaistCircumferenceInches { get; set; }
        public decimal? WaterPct { get; set; }
        public decimal? WeightKg { get; set; }
        public decimal? WeightPound { get; set; }
        public decimal? WeightSt { get; set; }
        public string Date
        {
            get { return MeasurementDate.ToShortDateString(); }
        }
        public string Time
        {
            // A null MeasurementTime gives an empty string; otherwise the pattern from
            // GeneralMethods.TimeFormat() is applied with English culture, not the user's culture.
            get { return MeasurementTime.HasValue ? MeasurementTime.Value.ToString(GeneralMethods.TimeFormat(), GeneralDeclaration.englishCultureInfo) : string.Empty; }
        }
        public bool ShowImageForIsManualy
        {
            // True if either manual flag is set, so a reading added by hand and never edited still
            // shows the marker.
            get { return IsUpdatedManually || IsAddedManually; }
        }
        // Any MetricFormat other than "Imperial" shows the metric value.
        private bool IsImperial
        {
            // GeneralDeclaration.settings must be set before any unit-dependent string is read,
            // because a null there throws on .MetricFormat.
            get { return HelperMethods.CheckStringEquality(GeneralDeclaration.settings.MetricFormat, "Imperial"); }
        }
        public string WeightDisplayString
        {
            // Example: with WeightKg 80 and WeightPound 176.4, a MetricFormat of "Imperial" passes
            // 176.4 and any other setting passes 80; a reading with only WeightKg filled passes
            // null in imperial mode.
            get { return HelperMethods.GetEmptyStringForZeroOrNull(IsImperial ? WeightPound : WeightKg, "N1"); }
        }
        public string BodyFatPctString
        {
            // The percentage texts have a single unit, so they skip IsImperial and ask for N1, one
            // decimal place.
            get { return HelperMethods.GetEmptyStringForZeroOrNull(BodyFatPct, "N1"); }
        }
        public string BodyFatPctUpperString
        {
            get { return HelperMethods.GetEmptyStringForZeroOrNull(BodyFatPctUpper, "N1"); }
        }
        public string BodyFatPctLowerString
        {
            get { return HelperMethods.GetEmptyStringForZeroOrNull(BodyFatPctLower, "N1"); }
        }
        public string WaterPctString
        {
            get { return HelperMethods.GetEmptyStringForZeroOrNull(WaterPct, "N1"); }
        }
        public string MusclePctString
        {
            get { return HelperMethods.GetEmptyStringForZeroOrNull(MusclePct, "N1"); }
        }
        public string MusclePctUpperString
        {
            get { return HelperMethods.GetEmptyStringForZeroOrNull(MusclePctUpper, "N1"); }
        }
        public string MusclePctLowerString
        {
            get { return HelperMethods.GetEmptyStringForZeroOrNull(MusclePctLower, "N1"); }
        }
        public string BoneMassDisplayString
        {
            get { return HelperMethods.GetEmptyStringForZeroOrNull(IsImperial ? BoneMassPound : BoneMassKg, "N1"); }
        }
        public string BMIString
        {
            get { return HelperMethods.GetEmptyStringForZeroOrNull(BMI, "N1"); }
        }
        public string AMRKcalString
        {
            // AMRKCal and ActivityGrade are plain ints, so they always have a value to pass, and
            // N0 asks for no decimals.
            get { return HelperMethods.GetEmptyStringForZeroOrNull(AMRKCal, "N0"); }
        }
        public string ActivityGradeString
        {
            get { return HelperMethods.GetEmptyStringForZeroOrNull(ActivityGrade, "N0"); }
        }
        public string WaistCircumferenceDisplayString
        {
            // Circumferences switch between inches and centimetres as weight does, but they use
            // N0, so no decimal is asked for.
            get { return HelperMethods.GetEmptyStringForZeroOrNull(IsImperial ? WaistCircumferenceInches : WaistCircumferenceCm, "N0"); }
        }
        public string HipCircumferenceDisplayString
        {
            get { return HelperMethods.GetEmptyStringForZeroOrNull(IsImperial ? HipCircumferenceInches : HipCircumferenceCm, "N0"); }
        }
        public string WHRString
        {
            // WHR is the only value here that uses N2, which keeps two decimal places for the
            // ratio.
            get { return HelperMethods.GetEmptyStringForZeroOrNull(WHR, "N2"); }
        }
        public string TargetWeightDisplayString
        {
            // Target weight follows the same pound or kilogram choice as WeightDisplayString.
            get { return HelperMethods.GetEmptyStringForZeroOrNull(IsImperial ? TargetWeightPound : TargetWeightKg, "N1"); }
        }
    }
}
