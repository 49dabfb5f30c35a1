/*
 * Holds one medication's stored values, its display texts and the dose unit list as plain settable
 * properties. Its one method passes this object and the entered values straight to
 * HelperMethods.CheckIfMedicationChanged, so all comparison rules, and what operationMode changes,
 * live there.
 */
using System;
using System.Collections.Generic;

namespace MilaBex.Core.Entity
{
    /// <summary>
    /// One medication of a patient, with the lookup texts of its units filled in by the repository.
    /// </summary>
    public class Medication
    {
        public bool CheckAll { get; set; }
        public DateTime? CreatedDate { get; set; }
        public DateTime? DeletedDate { get; set; }
        /// <summary>
        /// Dose and Strength are stored apart from DoseDisplayValue and StrengthDisplayValue;
        /// nothing here keeps a number and its text in step, so the caller must set both.
        /// </summary>
        public decimal Dose { get; set; }
        public string DoseDisplayValue { get; set; }
        public string DoseDisplayValueOnly { get; set; }
        public string DoseUnit { get; set; }
        public string DoseUnitDisplayText { get; set; }
        public string DoseUnitLookupText { get; set; }
        public DateTime? GlobalTime { get; set; }
        public string HowOftenTaken { get; set; }
        public string HowTaken { get; set; }
        public string HowTakenDisplayValue { get; set; }
        public bool IsAutoComplete { get; set; }
        public bool IsChecked { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsNewRecord { get; set; }
        public int MedicationId { get; set; }
        public int? MedicationMasterId { get; set; }
        public string MedicationName { get; set; }
        public string Note { get; set; }
        public int PatientId { get; set; }
        public string ReasonForTaking { get; set; }
        public int Revision { get; set; }
        public int RevisionCount { get; set; }
        public string Source { get; set; }
        public decimal Strength { get; set; }
        public string StrengthDisplayValue { get; set; }
        public string StrengthUnit { get; set; }
        public string StrengthUnitLookupText { get; set; }
        public DateTime? UpdatedDate { get; set; }
        public string UpdatedSource { get; set; }
        /// <summary>
        /// Null until a caller assigns a list; the class never creates it.
        /// </summary>
        public List<LookupDetails> lstDoseUnit { get; set; }
        /// <summary>
        /// True when the values entered (medicationData) differ from this medication; see
        /// HelperMethods.CheckIfMedicationChanged.
        /// </summary>
        public bool CheckIfMedicationChanged(Medication medicationData, string operationMode)
        {
            // The order is this object first and medicationData second, and the helper's result is
            // returned unchanged.
            return HelperMethods.CheckIfMedicationChanged(this, medicationData, operationMode);
        }
    }
}
