/*
 * Loads a patient's medications that are not marked deleted and returns them with display text
 * added. A SQL query fills a DataTable, each row is mapped to a Medication, and the list is then
 * left-joined against the shared GeneralDeclaration.lstLookupDetails cache for dose unit, strength
 * unit and how-taken codes. Any exception is logged and turns the result into null, so callers can
 * tell a failure from a patient with no rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Transactions;
using MilaBex.Core.Entity;
using MilaBex.Core;
using MilaBex.Core.Utility;
using static MilaBex.Core.Enums;


namespace MilaBex.Data
{
    public partial class MedicationTakenRepository
    {
        #region Variable Declareation
        #endregion
        #region Medication
        /// <summary>
        /// Returns an empty list when the patient has no rows and null only when an exception was
        /// caught. GeneralDeclaration.lstLookupDetails must already be filled, since the joins read
        /// it directly.
        /// </summary>
        public List<Medication> SelectMedicationByPatientId(int patientId)
        {

            CommonRepository oCommonRepository;
            string lSQLStr;
            DataTable dtMedication = new DataTable();
            List<Medication> lstMedication = null;
            try
            {
                // Sets the class-level oConnectionClass member rather than a local, so each call
                // replaces the instance held there.
                oConnectionClass = new ConnectionClass();
                oCommonRepository = new CommonRepository();

                // The integer id is added to the query as text, so patientId 7 gives
                // "...PatientID=7".
                lSQLStr = "select * from Medication where IsDeleted = false and PatientID=" + patientId;
                dtMedication = new DataTable();
                // Only the first table of the returned DataSet is read.
                dtMedication = oConnectionClass.ExecuteQuery(lSQLStr).Tables[0];
                var lookup = oCommonRepository.GetLookupDetailsByLookupName(Lookup.DoseUnit.ToString(), GeneralDeclaration.CurrentAppCulture);
                // Convert.ToString turns DBNull into an empty string, but the numeric conversions
                // throw on DBNull, so a null Strength or Dose sends the whole call to the catch
                // block.
                lstMedication = (from DataRow row in dtMedication.AsEnumerable()
                                 select new Medication
                                 {
                                     // DoseDisplayValueOnly holds the dose text only when the dose
                                     // is positive; for example, 2.5 gives "2.5", and 0 gives an
                                     // empty string.
                                     MedicationId = Convert.ToInt32(row["MedicationId"]),
                                     MedicationName = Convert.ToString(row["MedicationName"]),
                                     Strength = Convert.ToDecimal(row["Strength"]),
                                     StrengthUnit = Convert.ToString(row["StrengthUnit"]),
                                     Dose = Convert.ToDecimal(row["Dose"]),
                                     DoseDisplayValueOnly = Convert.ToDecimal(row["Dose"]) > 0 ? Convert.ToDecimal(row["Dose"]).ToString() : string.Empty,
                                     DoseUnit = Convert.ToString(row["DoseUnit"]),
                                     HowTaken = Convert.ToString(row["HowTaken"]),
                                     HowOftenTaken = Convert.ToString(row["HowOftenTaken"]),
                                     ReasonForTaking = Convert.ToString(row["ReasonForTaking"]),
                                     Note = Convert.ToString(row["Note"]),
                                     RevisionCount = Convert.ToInt16(row["RevisionCount"]),
                                     Source = Convert.ToString(row["Source"]),
                                     GlobalTime = (row["GlobalTime"].ConvertToDatetime())

                                 }).ToList();

                if (lstMedication != null && lstMedication.Count > 0)
                {
                    // Three left outer joins are built from GroupJoin, SelectMany and
                    // DefaultIfEmpty, matching the DoseUnit, StrengthUnit and HowTaken codes to
                    // lookup Value within each lookup Name. Each join wraps the previous anonymous
                    // object one more level, which is why the row is reached as b.b.b.b.b.data and
                    // each lookup match as ld, ld1 or ld2 at its own depth. If a lookup has no
                    // match, its entry is null and the display text is empty. If two lookup
                    // entries share a Value, the medication appears twice. For example, Dose 5
                    // with a DoseUnit whose DisplayText is "mg" gives DoseDisplayValue "5 mg". A
                    // zero Strength gives an empty StrengthDisplayValue.
                    return lstMedication.GroupJoin(GeneralDeclaration.lstLookupDetails.Where(l => l.Name == Lookup.DoseUnit.ToString()), data => data.DoseUnit, ld => ld.Value, (data, j) => new { data, j })
                                       .SelectMany(b => b.j.DefaultIfEmpty(), (b, ld) => new { b, ld })
                                       .GroupJoin(GeneralDeclaration.lstLookupDetails.Where(l => l.Name == Lookup.StrengthUnit.ToString()), b => b.b.data.StrengthUnit, ld1 => ld1.Value, (b, lookuplist) => new { b, lookuplist })
                                       .SelectMany(b => b.lookuplist.DefaultIfEmpty(), (b, ld1) => new { b, ld1 })
                                        .GroupJoin(GeneralDeclaration.lstLookupDetails.Where(l => l.Name == Lookup.HowTaken.ToString()), b => b.b.b.b.data.HowTaken, ld2 => ld2.Value, (b, lookuplist1) => new { b, lookuplist1 })
                                       .SelectMany(b => b.lookuplist1.DefaultIfEmpty(), (b, ld2) => new Medication
                                       {
                                           DoseDisplayValue = HelperMethods.ConvertToDecimal(b.b.b.b.b.data.Dose) == 0 ? string.Empty : HelperMethods.ConvertToString(HelperMethods.ConvertToDecimal(b.b.b.b.b.data.Dose)) + " " + (b.b.b.b.ld == null ? string.Empty : b.b.b.b.ld.DisplayText),
                                           DoseUnitDisplayText = b.b.b.b.ld == null ? string.Empty : b.b.b.b.ld.DisplayText,
                                           StrengthDisplayValue = HelperMethods.ConvertToDecimal(b.b.b.b.b.data.Strength) == 0 ? string.Empty : HelperMethods.ConvertToString(HelperMethods.ConvertToDecimal(b.b.b.b.b.data.Strength)) + " " + (b.b.ld1 == null ? string.Empty : b.b.ld1.DisplayText),
                                           HowTakenDisplayValue = ld2 == null ? string.Empty : ld2.DisplayText,
                                           MedicationId = b.b.b.b.b.data.MedicationId,
                                           MedicationName = b.b.b.b.b.data.MedicationName,
                                           Strength = b.b.b.b.b.data.Strength,
                                           StrengthUnit = b.b.b.b.b.data.StrengthUnit,
                                           Dose = b.b.b.b.b.data.Dose,
                                           DoseUnit = b.b.b.b.b.data.DoseUnit,
                                           HowTaken = b.b.b.b.b.data.HowTaken,
                                           HowOftenTaken = b.b.b.b.b.data.HowOftenTaken,
                                           ReasonForTaking = b.b.b.b.b.data.ReasonForTaking,
                                           Note = b.b.b.b.b.data.Note,
                                           RevisionCount = b.b.b.b.b.data.RevisionCount,
                                           Source = b.b.b.b.b.data.Source,
                                           GlobalTime = b.b.b.b.b.data.GlobalTime,
                                           DoseDisplayValueOnly = b.b.b.b.b.data.Dose > 0 ? Convert.ToString(b.b.b.b.b.data.Dose) : string.Empty,
                                           DoseUnitLookupText = b.b.b.b.ld == null ? string.Empty : b.b.b.b.ld.DisplayText,
                                           StrengthUnitLookupText = b.b.ld1 == null ? string.Empty : b.b.ld1.DisplayText,
                                           lstDoseUnit = b.b.b.b.b.data.lstDoseUnit
                                       }).ToList();
                }
                // This line is reached only when the query returned no rows, so it returns the
                // empty list.
                return lstMedication;
            }
            catch (Exception ex)
            {
                // Exceptions go to the error log file named in GeneralDeclaration.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // Null signals failure to the caller, as opposed to an empty list.
                return null;
            }
        }
        #endregion
    }
}
