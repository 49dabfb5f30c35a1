/*
 * Stores and reads patient medication-intake records in the MedicationTaken table, building each
 * SQL statement as literal text. InsertMedication writes one row per item in its own statement and
 * sums the affected-row counts. SelectMedicationMeasurementDatesByPatientId lists the distinct
 * dates of non-deleted entries for a patient, newest first.
 * GetMedicationTakenByPatientIdWithDateRange treats DateTime.MinValue as a missing bound and
 * returns the non-deleted entries in date order. Each method opens its own ConnectionClass, logs
 * any exception to the application error log and returns null on failure.
 */
using MilaBex.Core;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MilaBex.Core.Entity;
using System;
using System.Text;
using System.Data.Common;

namespace MilaBex.Data
{
    public partial class MedicationTakenRepository
    {
        #region Insert Medication Taken 
        /// <summary>
        /// Inserts the medication taken (min. one)
        /// </summary>
        /// <param name="medication">The medication.</param>
        /// <returns>returns number of records ds affected</returns>
        public object InsertMedication(List<MedicationTaken> medication)
        {
            // A null MedicationName, StrengthUnit, DoseUnit, HowTaken, HowOftenTaken,
            // ReasonForTaking or Note throws on Replace and lands in the catch. Rows inserted for
            // earlier items stay, because each item runs as a separate statement.
            try
            {
                ConnectionClass oConnectionClass = new ConnectionClass();
                // Running total of affected rows, for example 3 for three items that each insert
                // one row. An empty list returns 0 without touching the database.
                int isInserted = 0;
                StringBuilder sbInsertMedicationTaken = new StringBuilder();
                foreach (MedicationTaken medicationItem in medication)
                {
                    // A fresh builder for each item keeps each statement to exactly one row.
                    sbInsertMedicationTaken = new StringBuilder();
                    sbInsertMedicationTaken.Append("Insert Into [MedicationTaken](PatientId,MedicationName,Strength,StrengthUnit,Dose,DoseUnit,HowTaken,HowOftenTaken,ReasonForTaking,[Note],CreatedDate,GlobalTime,MedicationTakenDate,MedicationTakenTime,MedicationId,UpdatedDate,Revision,DeletedDate,IsDeleted,IsNewRecord,UpdatedSource,Source) ");
                    sbInsertMedicationTaken.Append("values( ");
                    // Numeric values are written unquoted. Text values are quoted with their
                    // single quotes doubled, so O'Neil becomes O''Neil.
                    sbInsertMedicationTaken.Append(medicationItem.PatientId + ", ");
                    sbInsertMedicationTaken.Append("'" + medicationItem.MedicationName.Replace("'", "''") + "', ");
                    // Strength and Dose are formatted with the user's machine culture, which
                    // decides the decimal separator written into the literal.
                    sbInsertMedicationTaken.Append("'" + medicationItem.Strength.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                    sbInsertMedicationTaken.Append("'" + medicationItem.StrengthUnit.Replace("'", "''") + "', ");
                    sbInsertMedicationTaken.Append("'" + medicationItem.Dose.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                    sbInsertMedicationTaken.Append("'" + medicationItem.DoseUnit.Replace("'", "''") + "',");
                    sbInsertMedicationTaken.Append("'" + medicationItem.HowTaken.Replace("'", "''") + "',");
                    sbInsertMedicationTaken.Append("'" + medicationItem.HowOftenTaken.Replace("'", "''") + "',");
                    sbInsertMedicationTaken.Append("'" + medicationItem.ReasonForTaking.Replace("'", "''") + "',");
                    sbInsertMedicationTaken.Append("'" + medicationItem.Note.Replace("'", "''") + "',");
                    // CreatedDate takes local time and GlobalTime takes UTC. Both are read again
                    // for each item, so items in one call can carry slightly different times.
                    sbInsertMedicationTaken.Append("'" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                    sbInsertMedicationTaken.Append("'" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                    // These two values use plain string conversion without the
                    // UserMachineCultureInfo argument that the other dates in this statement use.
                    sbInsertMedicationTaken.Append("'" + medicationItem.MedicationTakenDate + "',");
                    sbInsertMedicationTaken.Append("'" + medicationItem.MedicationTakenTime + "',");
                    sbInsertMedicationTaken.Append(medicationItem.MedicationId + ",");
                    // A missing UpdatedDate is written as an unquoted SQL NULL, not as an empty
                    // string.
                    if (medicationItem.UpdatedDate == null)
                    {
                        sbInsertMedicationTaken.Append("Null,");
                    }
                    else
                    {
                        sbInsertMedicationTaken.Append("'" + medicationItem.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                    }

                    // Revision is written as a bare number, unquoted.
                    sbInsertMedicationTaken.Append(medicationItem.Revision + ", ");

                    if (medicationItem.DeletedDate == null)
                    {
                        sbInsertMedicationTaken.Append("NULL,");
                    }
                    else
                    {
                        sbInsertMedicationTaken.Append("'" + medicationItem.DeletedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                    }
                    // C# concatenation writes these bools as True or False.
                    sbInsertMedicationTaken.Append(medicationItem.IsDeleted + ",");
                    sbInsertMedicationTaken.Append(medicationItem.IsNewRecord + ",");
                    // Null values here become empty strings. Null values in the earlier text
                    // fields throw instead.
                    sbInsertMedicationTaken.Append("'" + (medicationItem.UpdatedSource ?? string.Empty).Replace("'", "''") + "',");
                    sbInsertMedicationTaken.Append("'" + (medicationItem.Source ?? string.Empty).Replace("'", "''") + "')");
                  
                    // ExecuteNonQuery returns the number of rows this statement affected, and that
                    // number is added to the total.
                    isInserted +=   oConnectionClass.ExecuteNonQuery(sbInsertMedicationTaken.ToString());
                   
                }
                return isInserted;
            }
            catch (Exception e)
            {
                // Returning null, not a count, is why the return type is object. Callers must
                // check for null before they cast the result.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, e);
                return null;
            }
        }
        #endregion

        #region Get List Of Dates Of Medication Taken of a User

        /// <summary>
        /// Lists the dates of Medication Taken of a User that are not deleted based on Patient ID
        /// </summary>
        /// <param name="patientId">The patient identifier.</param>
        /// <returns></returns>
        public List<DateTime> SelectMedicationMeasurementDatesByPatientId(int patientId,bool includeInGraph)
        {
            try
            {
                ConnectionClass oConnectionClass = new ConnectionClass();
                string sqlQuery = string.Empty;
                // DISTINCT collapses several entries on one date into one value. The descending
                // sort puts the newest date first.
                sqlQuery = "select distinct MedicationTakenDate from MedicationTaken where PatientId = " + patientId + " And IsDeleted = false order by MedicationTakenDate desc";
                DataTable dt = oConnectionClass.ExecuteQuery(sqlQuery).Tables[0];

                // Each row is wrapped in a MedicationTaken only so its MedicationTakenDate can be
                // read back. The result is a plain list of dates in query order.
                List<DateTime> lstmedicationtakenDates = dt.AsEnumerable().Select(data => new MedicationTaken()
                {
                    MedicationTakenDate = data.Field<DateTime>("MedicationTakenDate")
                }.MedicationTakenDate).ToList();

                // Copies the dates into a second list in the same order.
                List<DateTime> lstMedicationTakenDates = new List<DateTime>();
                foreach (var MedicationTakenItem in lstmedicationtakenDates)
                {
                    lstMedicationTakenDates.Add(MedicationTakenItem);
                }

                return lstMedicationTakenDates;
            }
            catch (Exception e)
            {
                // A patient with no entries gets an empty list. Only a failure gives null.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, e);
                return null;
            }
        }

        #endregion
        #region Get Medication Measurement List By Date Range
        public List<MedicationTaken> GetMedicationTakenByPatientIdWithDateRange(int patientId, DateTime startDate, DateTime endDate)
        {
            try
            {
                ConnectionClass oConnectionClass = new ConnectionClass();
                string dateRangeQuery = "";
                // DateTime.MinValue on either side means there is no bound on that side. The check
                // compares the string forms, both formatted with the same culture. If both dates
                // are MinValue, no date filter is added.
                if (startDate.ToString(GeneralDeclaration.UserMachineCultureInfo) == DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo) && endDate.ToString(GeneralDeclaration.UserMachineCultureInfo) == DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo))
                {
                    dateRangeQuery = "";
                }
                else if (endDate.ToString(GeneralDeclaration.UserMachineCultureInfo) == DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo))
                {
                    // Only the start is set, so entries on or after the start day are returned.
                    // The bound is inclusive.
                    dateRangeQuery = "Format(MedicationTakenDate,'yyyyMMdd') >= '" + startDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'";
                }
                else if (startDate.ToString(GeneralDeclaration.UserMachineCultureInfo) == DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo))
                {
                    // Only the end is set, so entries on or before the end day are returned. The
                    // bound is inclusive.
                    dateRangeQuery = "Format(MedicationTakenDate,'yyyyMMdd') <= '" + endDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'";
                }
                else
                {
                    // BETWEEN includes both end days.
                    dateRangeQuery = "Format(MedicationTakenDate,'yyyyMMdd') between  '" + startDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' And '" + endDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'";
                }
                // The trailing " And " joins the date filter to the IsDeleted condition. With no
                // filter, the query still reads "PatientId = n And  IsDeleted = false".
                if (!string.IsNullOrWhiteSpace(dateRangeQuery))
                    dateRangeQuery += " And ";
                // The SQL ORDER BY already sorts rows by date. The in-memory OrderBy below sorts
                // them again.
                string sqlQuery = "select * from MedicationTaken where PatientId = " + patientId + " And " + dateRangeQuery + " IsDeleted = false order by MedicationTakenDate";
                DataTable dt = new DataTable();
                dt = oConnectionClass.ExecuteQuery(sqlQuery).Tables[0];
                // Columns not mapped here, such as UpdatedDate, Revision and DeletedDate, keep
                // their defaults. A NULL Strength or Dose makes Field<decimal> throw, and the
                // method then returns null.
                return dt.AsEnumerable().OrderBy(data => data.Field<DateTime>("MedicationTakenDate")).Select(data => new MedicationTaken()
                {
                    MedicationTakenId = data.Field<int>("MedicationTakenId"),
                    PatientId = data.Field<int>("PatientId"),
                    MedicationId = data.Field<int>("MedicationId"),
                    MedicationTakenDate = data.Field<DateTime>("MedicationTakenDate"),
                    MedicationTakenTime = data.Field<DateTime>("MedicationTakenTime"),
                    MedicationName = data.Field<string>("MedicationName"),
                    Strength = HelperMethods.ConvertToDecimal(data.Field<decimal>("Strength")),
                    StrengthUnit = data.Field<string>("StrengthUnit"),
                    Dose = HelperMethods.ConvertToDecimal(data.Field<decimal>("Dose")),
                    DoseUnit = data.Field<string>("DoseUnit"),
                    HowTaken = data.Field<string>("HowTaken"),
                    HowOftenTaken = data.Field<string>("HowOftenTaken"),
                    ReasonForTaking = data.Field<string>("ReasonForTaking"),
                    Note = data.Field<string>("Note"),
                    GlobalTime = data.Field<DateTime?>("GlobalTime"),
                    CreatedDate = data.Field<DateTime>("CreatedDate"),
                    IsDeleted = data.Field<bool>("IsDeleted"),
                    Source = data.Field<string>("Source"),
                    MedicationSource = data.Field<string>("MedicationSource")
                    }).ToList();
            }
            catch (Exception e)
            {
                // A failure returns null, while no matching rows returns an empty list.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, e);
                return null;
            }
        }
        #endregion
    }
}
