/*
 * Stores a reading in both Celsius and Fahrenheit and converts neither into the other, so the
 * caller must fill both. The display getters pick one through IsFahrenheit, which reads the global
 * settings on every call, so the texts change with the setting without rebuilding the object.
 */
using System;
using System.Collections.Generic;

namespace MilaBex.Core.Entity
{
    /// <summary>
    /// One body temperature reading of a patient. The display texts show the value in the unit of
    /// the current user's temperature settings (0 Fahrenheit, 1 Celsius; Celsius when none are
    /// loaded).
    /// </summary>
    public class TemperatureMeasurement
    {
        public double AvgCelsiusVal { get; set; }
        public double AvgFahrenheitVal { get; set; }
        public decimal Celsius { get; set; }
        public bool CheckAll { get; set; }
        public string Comment { get; set; }
        public string CommentWithMedication { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime? DeletedDate { get; set; }
        public string DeviceClientRelationshipId { get; set; }
        public int DeviceId { get; set; }
        public decimal Fahrenheit { get; set; }
        public DateTime GlobalTime { get; set; }
        public bool HasFever { get; set; }
        public bool IncludeInGraph { get; set; }
        public bool IsAddMode { get; set; }
        public bool IsAddedManually { get; set; }
        public bool IsChecked { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsNewRecord { get; set; }
        public bool IsUpdatedManually { get; set; }
        public DateTime MeasurementDate { get; set; }
        public List<MeasurementMedicationRef> MeasurementMedicationRefToInsert { get; set; }
        public DateTime? MeasurementTime { get; set; }
        public int MeasurementType { get; set; }
        public int PatientId { get; set; }
        public int Revision { get; set; }
        public string Source { get; set; }
        public int TemperatureMeasurementID { get; set; }
        public DateTime? UpdatedDate { get; set; }
        public string UpdatedSource { get; set; }
        private bool IsFahrenheit
        {
            // The null check makes a missing settings object give false instead of throwing.
            get { return GeneralDeclaration.TemperatureSettingsForCurrentUser != null && GeneralDeclaration.TemperatureSettingsForCurrentUser.TemperatureUnit == (int)Enums.TemperatureUnit.Fahrenheit; }
        }
        public string AvgValue
        {
            // Despite its name, this formats the single stored value, not AvgCelsiusVal or
            // AvgFahrenheitVal; for example, Celsius 36.84 gives "36.8", or "36,8" in a culture
            // with a decimal comma.
            get { return (IsFahrenheit ? Fahrenheit : Celsius).ToString("N1", GeneralDeclaration.CurrentAppCultureInfo); }
        }
        public string AvgValueSemi
        {
            get { return IsFahrenheit ? "°F" : "°C"; }
        }
        public string AvgValueAndAvgValueSemi
        {
            // AvgValue and AvgValueSemi each read the setting, giving for example "36.8 °C".
            get { return AvgValue + " " + AvgValueSemi; }
        }
        public string DateToDisplay
        {
            get { return MeasurementDate.ToShortDateString(); }
        }
        public string TimeToDisplay
        {
            // Unlike Time in the other readings, a null time is not turned into an empty string:
            // GetValueOrDefault gives DateTime.MinValue, whose time of day is midnight, so a
            // missing time shows as midnight.
            get { return MeasurementTime.GetValueOrDefault().ToString(GeneralMethods.TimeFormat(), GeneralDeclaration.englishCultureInfo); }
        }
    }
}
