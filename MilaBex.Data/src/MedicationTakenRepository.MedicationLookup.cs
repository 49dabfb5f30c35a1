/*
 * Reads rows of the Medication table through ConnectionClass and turns each DataRow into a
 * Medication entity. SelectAllMedication reads the rows that are not deleted with Convert calls.
 * It then left-joins them against the in-memory GeneralDeclaration.lstLookupDetails to fill the
 * dose, strength and how-taken display texts. The three single-row selects read with DataRow.Field
 * and return the first matching row or null. Every method writes any exception to the application
 * error log and returns null, so callers cannot tell a failure from an empty or missing result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MilaBex.Core;
using MilaBex.Core.Entity;
using System.Data;
using static MilaBex.Core.Enums;

namespace MilaBex.Data
{
    public partial class MedicationTakenRepository
    {
        /// <summary>
        /// Each select method puts a new ConnectionClass here before it runs its query, so the
        /// field only holds the connection object of the most recent call.
        /// </summary>
        ConnectionClass oConnectionClass;
        #region [Select]
        #region [When The Pocket PC is Off line]
        /// <summary>
        /// Select all Medication
        /// </summary>
        public List<Medication> SelectAllMedication()
        {
            string query;
            DataTable dtMedication;
            try
            {
                // A fresh ConnectionClass is made on every call rather than reusing the one a
                // previous select left in the field.
                oConnectionClass = new ConnectionClass();
                // Names its columns explicitly instead of using *, and leaves out soft-deleted
                // rows through the IsDeleted = false filter.
                query = "select MedicationId,PatientID,MedicationName,Strength,StrengthUnit,Dose,DoseUnit,HowTaken,HowOftenTaken,ReasonForTaking,[Note],RevisionCount,GlobalTime,IsAutocomplete,MedicationMasterId,Source from Medication where IsDeleted = false";
                dtMedication = new DataTable();
                // Only the first table of the returned DataSet is read. A query that matches no
                // rows gives an empty table, not an exception.
                dtMedication = oConnectionClass.ExecuteQuery(query).Tables[0];

                var lookup = new CommonRepository().GetLookupDetailsByLookupName(Lookup.DoseUnit.ToString(), GeneralDeclaration.CurrentAppCulture);
                
                // Convert.ToString turns a DBNull text column into an empty string.
                // Convert.ToDecimal and ToInt32 throw on DBNull, so one row with a
                // null Strength or Dose ends in the catch block and the whole list
                // comes back as null.
                var retValue = dtMedication.AsEnumerable().Select(data => new Medication
                {
                    MedicationId = Convert.ToInt32(data["MedicationId"]),
                    PatientId = Convert.ToInt32(data["PatientID"]),
                    IsAutoComplete = data["IsAutocomplete"] != DBNull.Value && Convert.ToBoolean(data["IsAutocomplete"]),
                    MedicationMasterId = data["MedicationMasterId"] == DBNull.Value ? (int?)null : Convert.ToInt32(data["MedicationMasterId"]),
                    MedicationName = Convert.ToString(data["MedicationName"]),
                    Strength = Convert.ToDecimal(data["Strength"]),
                    StrengthUnit = Convert.ToString(data["StrengthUnit"]),
                    Dose = Convert.ToDecimal(data["Dose"]),
                    DoseUnit = Convert.ToString(data["DoseUnit"]),
                    HowTaken = Convert.ToString(data["HowTaken"]),
                    HowOftenTaken = Convert.ToString(data["HowOftenTaken"]),
                    ReasonForTaking = Convert.ToString(data["ReasonForTaking"]),
                    Note = Convert.ToString(data["Note"]),
                    RevisionCount = Convert.ToInt32(data["RevisionCount"]),
                    GlobalTime = data["GlobalTime"] == DBNull.Value ? (DateTime?)null : Convert.ToDateTime(data["GlobalTime"]),
                    Source = Convert.ToString(data["Source"])
                    
                }).ToList();
                // When the table had no rows, the empty list skips the join and comes back
                // unchanged from the final return, so an empty result is an empty list, while null
                // means an exception was logged.
                if (retValue != null && retValue.Count > 0)
                {
                    // Three left outer joins (GroupJoin then SelectMany over DefaultIfEmpty) match
                    // DoseUnit, StrengthUnit and HowTaken against the Value of lookup entries with
                    // the matching Name. A medication with no matching entry is kept with a null
                    // lookup. If several entries of one name share a Value, the medication is
                    // emitted once per match. In the final selector, b.b.b.b.b.data is the
                    // original medication, b.b.b.b.ld the dose-unit entry, b.b.ld1 the
                    // strength-unit entry and ld2 the how-taken entry.
                    return retValue.
                        GroupJoin(
                        GeneralDeclaration.lstLookupDetails.Where(l => l.Name == Lookup.DoseUnit.ToString()),
                        data => data.DoseUnit,
                        ld => ld.Value,
                        (data, j) => new { data,j })
                        .SelectMany(b => b.j.DefaultIfEmpty(), (b, ld) => new { b, ld }).GroupJoin(
                        GeneralDeclaration.lstLookupDetails.Where(l => l.Name == Lookup.StrengthUnit.ToString()),
                        b => b.b.data.StrengthUnit,
                        ld1 => ld1.Value,
                        (b, lookuplist) => new { b, lookuplist })
                        .SelectMany(b => b.lookuplist.DefaultIfEmpty(), (b, ld1) => new { b, ld1 }).GroupJoin(
                        GeneralDeclaration.lstLookupDetails.Where(l => l.Name == Lookup.HowTaken.ToString()),
                        b => b.b.b.b.data.HowTaken,
                        ld2 => ld2.Value,
                        (b, lookuplist1) => new { b, lookuplist1 })
                        .SelectMany(b => b.lookuplist1.DefaultIfEmpty(), (b, ld2) => new Medication
                        {
                            PatientId = b.b.b.b.b.data.PatientId,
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
                            Source = b.b.b.b.b.data.Source,
                            RevisionCount = b.b.b.b.b.data.RevisionCount,
                            GlobalTime = b.b.b.b.b.data.GlobalTime,
                            DoseDisplayValue = HelperMethods.ConvertToDecimal(b.b.b.b.b.data.Dose) == 0 ? string.Empty : HelperMethods.ConvertToString(HelperMethods.ConvertToDecimal(b.b.b.b.b.data.Dose)) + " " + (b.b.b.b.ld == null ? string.Empty : b.b.b.b.ld.DisplayText),
                            DoseUnitDisplayText = b.b.b.b.ld == null ? string.Empty : b.b.b.b.ld.DisplayText,
                            StrengthDisplayValue = HelperMethods.ConvertToDecimal(b.b.b.b.b.data.Strength) == 0 ? string.Empty : HelperMethods.ConvertToString(HelperMethods.ConvertToDecimal(b.b.b.b.b.data.Strength)) + " " + (b.b.ld1 == null ? string.Empty : b.b.ld1.DisplayText),
                            HowTakenDisplayValue = ld2 == null ? string.Empty : ld2.DisplayText,
                            DoseDisplayValueOnly = b.b.b.b.b.data.Dose > 0 ? b.b.b.b.b.data.Dose.ToString() : string.Empty,
                            DoseUnitLookupText = b.b.b.b.ld == null ? string.Empty : b.b.b.b.ld.DisplayText,
                            StrengthUnitLookupText = b.b.ld1 == null ? string.Empty : b.b.ld1.DisplayText,
                            lstDoseUnit = b.b.b.b.b.data.lstDoseUnit,
                            MedicationMasterId=b.b.b.b.b.data.MedicationMasterId,
                            IsAutoComplete = b.b.b.b.b.data.IsAutoComplete

                        }).ToList();

                }
                // Reached with the joined list when there were rows, or with the empty list from
                // the conversion when there were none.
                return retValue;
            }
            catch (Exception e) { HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, e); return null; }
        }
        /// <summary>
        /// Select Medication Data.
        /// </summary>
        public Medication SelectMedicationById(int MedicationId)
        {
            // Only the first row found is returned below. The MedicationId filter, with no ORDER
            // BY, decides which row that is.
            string query;
            DataTable dtMedication;
            try
            {
                oConnectionClass = new ConnectionClass();
                // The integer id is appended straight into the SQL text. The IsDeleted filter
                // means a deleted medication yields null here, not its row.
                query = "select * from Medication where IsDeleted = false and MedicationId =" + MedicationId;
                dtMedication = new DataTable();
                // With no matching row the table is empty, and FirstOrDefault below turns that
                // into null.
                dtMedication = oConnectionClass.ExecuteQuery(query).Tables[0];
                // Field<string> returns null for a DBNull text column, unlike the Convert.ToString
                // reads in SelectAllMedication, which give an empty string. Field<decimal> and
                // Field<int> throw on DBNull, which ends in the catch and returns null. PatientId
                // is not read here, so it keeps whatever default the Medication type gives it.
                return (from data in dtMedication.AsEnumerable()
                                select new Medication
                                {
                                    // Field<int> requires the column to hold an int. A different
                                    // stored type makes the cast throw and the method returns
                                    // null.
                                    MedicationId = data.Field<int>("MedicationId"),
                                    MedicationName = data.Field<string>("MedicationName"),
                                    Strength = data.Field<decimal>("Strength"),
                                    StrengthUnit = data.Field<string>("StrengthUnit"),
                                    Dose = data.Field<decimal>("Dose"),
                                    DoseUnit = data.Field<string>("DoseUnit"),
                                    HowTaken = data.Field<string>("HowTaken"),
                                    HowOftenTaken = data.Field<string>("HowOftenTaken"),
                                    ReasonForTaking = data.Field<string>("ReasonForTaking"),
                                    Note = data.Field<string>("Note"),
                                    RevisionCount = data.Field<int>("RevisionCount"),
                                    GlobalTime = data.Field<DateTime?>("GlobalTime"),
                                    Source = data.Field<string>("Source")

                                }).FirstOrDefault();
            }
            catch (Exception e) { HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, e); return null; }
        }
        /// <summary>
        /// Select Medication Data by source.
        /// </summary>
        public Medication SelectMedicationBySource(string source)
        {
            // Looks up by the Source text rather than by id, and returns the first row when
            // several share a Source.
            string query;
            DataTable dtMedication;
            try
            {
                oConnectionClass = new ConnectionClass();
                // A null source is treated as an empty string, and each single quote is doubled so
                // the value stays inside the quoted SQL literal; for example O'Brien becomes
                // O''Brien. There is no IsDeleted filter, so a deleted row with this Source can be
                // returned.
                query = "select * from Medication where  Source ='" + (source ?? string.Empty).Replace("'", "''") + "'";
                dtMedication = new DataTable();
                // No ORDER BY is given, so when more than one row matches, the row that
                // FirstOrDefault picks depends on the order the database returns.
                dtMedication = oConnectionClass.ExecuteQuery(query).Tables[0];
                return (from data in dtMedication.AsEnumerable()
                                select new Medication
                                {
                                    // Maps the same columns as SelectMedicationById plus
                                    // UpdatedSource. A null Strength, Dose or RevisionCount throws
                                    // inside Field and the method returns null.
                                    MedicationId = data.Field<int>("MedicationId"),
                                    MedicationName = data.Field<string>("MedicationName"),
                                    Strength = data.Field<decimal>("Strength"),
                                    StrengthUnit = data.Field<string>("StrengthUnit"),
                                    Dose = data.Field<decimal>("Dose"),
                                    DoseUnit = data.Field<string>("DoseUnit"),
                                    HowTaken = data.Field<string>("HowTaken"),
                                    HowOftenTaken = data.Field<string>("HowOftenTaken"),
                                    ReasonForTaking = data.Field<string>("ReasonForTaking"),
                                    Note = data.Field<string>("Note"),
                                    RevisionCount = data.Field<int>("RevisionCount"),
                                    GlobalTime = data.Field<DateTime?>("GlobalTime"),
                                    Source = data.Field<string>("Source"),
                                    UpdatedSource = data.Field<string>("UpdatedSource")
                                }).FirstOrDefault();
            }
            catch (Exception e) { HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, e); return null; }
        }
        #endregion
        /// <summary>
        /// Reads one medication by id including soft-deleted rows, since the query has no IsDeleted
        /// filter. It also fills the bookkeeping columns (created, updated and deleted dates,
        /// Revision, IsDeleted, IsNewRecord, UpdatedSource) that the other selects leave out, so a
        /// history view can show the full row.
        /// </summary>
        public Medication SelectMedicationByIdForHistory(int MedicationId)
        {
            // Returns null both when no row has this id and when any read below fails.
            string query;
            DataTable dtMedication;
            try
            {
                oConnectionClass = new ConnectionClass();
                // Unlike SelectMedicationById, this keeps deleted rows, so a medication whose
                // IsDeleted is true is still found here.
                query = "select * from Medication where MedicationId =" + MedicationId;
                dtMedication = new DataTable();
                dtMedication = oConnectionClass.ExecuteQuery(query).Tables[0];
                // CreatedDate, Revision, IsDeleted, IsNewRecord and IsAutoComplete are read as
                // non-nullable types, so DBNull in any of them throws and the method returns null.
                // UpdatedDate, DeletedDate, GlobalTime and MedicationMasterId are read as nullable
                // and may come back null.
                return (from data in dtMedication.AsEnumerable()
                                select new Medication
                                {
                                    //columns in Medication table
                                    MedicationId = data.Field<int>("MedicationId"),
                                    PatientId = data.Field<int>("PatientId"),
                                    MedicationName = data.Field<string>("MedicationName"),
                                    Strength = data.Field<decimal>("Strength"),
                                    StrengthUnit = data.Field<string>("StrengthUnit"),
                                    Dose = data.Field<decimal>("Dose"),
                                    DoseUnit = data.Field<string>("DoseUnit"),
                                    HowTaken = data.Field<string>("HowTaken"),
                                    HowOftenTaken = data.Field<string>("HowOftenTaken"),
                                    ReasonForTaking = data.Field<string>("ReasonForTaking"),
                                    Note = data.Field<string>("Note"),
                                    CreatedDate = data.Field<DateTime>("CreatedDate"),
                                    UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                                    Revision = HelperMethods.ConvertToInt(data.Field<int>("Revision")),
                                    DeletedDate = data.Field<DateTime?>("DeletedDate"),
                                    IsDeleted = data.Field<bool>("IsDeleted"),
                                    RevisionCount = data.Field<int>("RevisionCount"),
                                    GlobalTime = data.Field<DateTime?>("GlobalTime"),
                                    IsNewRecord = data.Field<bool>("IsNewRecord"),
                                    IsAutoComplete = data.Field<bool>("IsAutoComplete"),
                                    MedicationMasterId=data.Field<int?>("MedicationMasterId"),
                                    Source = data.Field<string>("Source"),
                                    UpdatedSource = data.Field<string>("UpdatedSource")
                                }).FirstOrDefault();
            }
            catch (Exception e) { HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, e); return null; }
        }

        #endregion

    }
}
