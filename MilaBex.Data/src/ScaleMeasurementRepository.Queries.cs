/*
 * Reads ScaleMeasurement rows, selected by source key, by patient or by patient and date range,
 * and maps them into ScaleMeasurement objects. Each method builds an SQL string, runs it through a
 * new ConnectionClass, takes the first table of the result and projects its rows with LINQ to
 * DataSet. Three methods store that connection in the shared oConnectionClass field, while the two
 * date-range methods use a local one. Every method logs any exception through
 * HelperMethods.ApplicationErrorLog and returns null, so for the single-object lookups an error
 * and a missing row look the same to the caller. The date-range list also merges target-weight and
 * waist/hip data from two other lookups after mapping.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MilaBex.Core;
using MilaBex.Core.Entity;

namespace MilaBex.Data
{
    public partial class ScaleMeasurementRepository
    {
        /// <summary>
        /// Looks up one measurement by its Source value. The filter has no IsDeleted condition, so
        /// deleted rows can be returned. When several rows share the source, the first row the
        /// query yields wins, and no match gives null.
        /// </summary>
        public ScaleMeasurement GetScaleMeasurementBySource(string source)
        {
            ScaleMeasurement oScaleMeasurement = null;
            try
            {
                // Overwrites the shared oConnectionClass field on each call rather than using a
                // local variable.
                oConnectionClass = new ConnectionClass();
                // A null source becomes an empty string, and each single quote is doubled so the
                // value stays inside the quoted literal; for example a'b is sent as 'a''b'.
                string sqlQuery = "select * from ScaleMeasurement where  Source = '" + (source ?? string.Empty).Replace("'", "''") + "'";
                System.Data.DataTable dtScaleMeasurement = new System.Data.DataTable();
                // The empty DataTable created above is replaced at once by the first table of the
                // query result.
                dtScaleMeasurement = oConnectionClass.ExecuteQuery(sqlQuery).Tables[0];

                // Nullable columns keep database nulls. A null in a column read as Int32, DateTime
                // or bool makes Field<T> throw, which the catch turns into a null result. Unlike
                // the list methods, a null MeasurementTime stays null here instead of becoming
                // DateTime.MinValue.
                oScaleMeasurement = dtScaleMeasurement.AsEnumerable().Select(data => new ScaleMeasurement
                {
                    ScaleMeasurementID = data.Field<Int32>("ScaleMeasurementID"),
                    PatientId = data.Field<Int32>("PatientId"),
                    MeasurementDate = data.Field<DateTime>("MeasurementDate"),
                    MeasurementTime = data.Field<DateTime?>("MeasurementTime"),
                    WeightKg = data.Field<decimal?>("WeightKg"),
                    WeightPound = data.Field<decimal?>("WeightPound"),
                    BodyFatPct = data.Field<decimal?>("BodyFatPct"),
                    BodyFatPctUpper = data.Field<decimal?>("BodyFatPctUpper"),
                    BodyFatPctLower = data.Field<decimal?>("BodyFatPctLower"),
                    WaterPct = data.Field<decimal?>("WaterPct"),
                    MusclePct = data.Field<decimal?>("MusclePct"),
                    MusclePctUpper = data.Field<decimal?>("MusclePctUpper"),
                    MusclePctLower = data.Field<decimal?>("MusclePctLower"),
                    BoneMassKg = data.Field<decimal?>("BoneMassKg"),
                    BoneMassPound = data.Field<decimal?>("BoneMassPound"),
                    BMI = data.Field<decimal?>("BMI"),
                    BMRKCal = data.Field<Int32>("BMRKCal"),
                    AMRKCal = data.Field<Int32>("AMRKCal"),
                    ActivityGrade = data.Field<Int32>("ActivityGrade"),
                    WaistCircumferenceCm = data.Field<decimal?>("WaistCircumferenceCm"),
                    HipCircumferenceCm = data.Field<decimal?>("HipCircumferenceCm"),
                    WHR = data.Field<decimal?>("WHR"),
                    Comment = data.Field<string>("Comment"),
                    IncludeInGraph = data.Field<Boolean>("IncludeInGraph"),
                    StressLevel = data.Field<Int32>("StressLevel"),
                    IsAddedManually = data.Field<bool>("IsAddedManually"),
                    IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                    DeviceId = data.Field<Int32>("DeviceId"),
                    CreatedDate = data.Field<DateTime>("CreatedDate"),
                    UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                    Revision = data.Field<Int32>("Revision"),
                    DeletedDate = data.Field<DateTime?>("DeletedDate"),
                    IsDeleted = data.Field<Boolean>("IsDeleted"),
                    RevisionCount = data.Field<Int32>("RevisionCount"),
                    GlobalTime = data.Field<DateTime?>("GlobalTime"),
                    IsNewRecord = data.Field<Boolean>("IsNewRecord"),
                    Source = data.Field<string>("Source"),
                    UpdatedSource = data.Field<string>("UpdatedSource"),
                    Impedance = data.Field<int?>("Impedance")
                }
                ).FirstOrDefault();
                return oScaleMeasurement;
            }
            catch (Exception e)
            {
                // Any failure, including a cast failure during mapping, is logged and reported as
                // null.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, e);
                return null;
            }
        }
        /// <summary>
        /// Returns all non-deleted measurements of a patient in whatever order the query yields,
        /// since there is no ORDER BY. No matching rows gives an empty list; null only signals an
        /// exception.
        /// </summary>
        public List<ScaleMeasurement> GetAllScaleMeasurementByPatientId(int patientId)
        {
            List<ScaleMeasurement> oScaleMeasurementList = null;
            try
            {
                oConnectionClass = new ConnectionClass();
                // patientId is an int, so concatenating it adds only digits and an optional minus
                // sign to the query.
                string sqlQuery = "select * from ScaleMeasurement where PatientId = " + patientId + "  and IsDeleted = false";
                System.Data.DataTable dtScaleMeasurement = new System.Data.DataTable();
                dtScaleMeasurement = oConnectionClass.ExecuteQuery(sqlQuery).Tables[0];

                // A null MeasurementTime becomes DateTime.MinValue here. Most decimal columns pass
                // through HelperMethods.ConvertToDecimal, but MusclePct is assigned directly.
                // Revision, deletion, Source, UpdatedSource and Impedance are not mapped, so those
                // properties keep their defaults.
                oScaleMeasurementList = dtScaleMeasurement.AsEnumerable().Select(data => new ScaleMeasurement
                {
                    ScaleMeasurementID = data.Field<Int32>("ScaleMeasurementID"),
                    PatientId = data.Field<Int32>("PatientId"),
                    MeasurementDate = data.Field<DateTime>("MeasurementDate"),
                    MeasurementTime = data.Field<DateTime?>("MeasurementTime") == null ? DateTime.MinValue : data.Field<DateTime>("MeasurementTime"),
                    WeightKg = HelperMethods.ConvertToDecimal(data.Field<decimal?>("WeightKg")),
                    WeightPound = HelperMethods.ConvertToDecimal(data.Field<decimal?>("WeightPound")),
                    BodyFatPct = HelperMethods.ConvertToDecimal(data.Field<decimal?>("BodyFatPct")),
                    BodyFatPctUpper = HelperMethods.ConvertToDecimal(data.Field<decimal?>("BodyFatPctUpper")),
                    BodyFatPctLower = HelperMethods.ConvertToDecimal(data.Field<decimal?>("BodyFatPctLower")),
                    WaterPct = HelperMethods.ConvertToDecimal(data.Field<decimal?>("WaterPct")),
                    MusclePct = data.Field<decimal?>("MusclePct"),
                    MusclePctUpper = HelperMethods.ConvertToDecimal(data.Field<decimal?>("MusclePctUpper")),
                    MusclePctLower = HelperMethods.ConvertToDecimal(data.Field<decimal?>("MusclePctLower")),
                    BoneMassKg = HelperMethods.ConvertToDecimal(data.Field<decimal?>("BoneMassKg")),
                    BoneMassPound = HelperMethods.ConvertToDecimal(data.Field<decimal?>("BoneMassPound")),
                    BMI = HelperMethods.ConvertToDecimal(data.Field<decimal?>("BMI")),
                    BMRKCal = data.Field<Int32>("BMRKCal"),
                    AMRKCal = data.Field<Int32>("AMRKCal"),
                    ActivityGrade = data.Field<Int32>("ActivityGrade"),
                    WaistCircumferenceCm = HelperMethods.ConvertToDecimal(data.Field<decimal?>("WaistCircumferenceCm")),
                    HipCircumferenceCm = HelperMethods.ConvertToDecimal(data.Field<decimal?>("HipCircumferenceCm")),
                    WHR = HelperMethods.ConvertToDecimal(data.Field<decimal?>("WHR")),
                    Comment = data.Field<string>("Comment"),
                    IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                    StressLevel = data.Field<Int32>("StressLevel"),
                    RevisionCount = data.Field<Int32>("RevisionCount"),
                    GlobalTime = data.Field<DateTime?>("GlobalTime"),
                    IsAddedManually = data.Field<bool>("IsAddedManually"),
                    IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                    DeviceId = data.Field<Int32>("DeviceId")
                }
                ).ToList();
                return oScaleMeasurementList;
            }
            catch (Exception e)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, e);
                return null;
            }
        }

        /// <summary>
        /// Returns a patient's non-deleted measurements within an optional date range, sorted by
        /// date then time. Each result is enriched with medication text, the target weight for its
        /// period and the waist/hip values for its day. Passing DateTime.MinValue for either bound
        /// means that bound is absent.
        /// </summary>
        public List<ScaleMeasurement> GetScaleMeasurementsByPatientIdWithDateRange(int patientId, DateTime startDate, DateTime endDate)
        {
            try
            {
                // A local connection, so the shared oConnectionClass field is left untouched by
                // this method.
                ConnectionClass oConnectionClass = new ConnectionClass();

                string condition = string.Empty;
                // Each bound is compared to DateTime.MinValue through culture-formatted strings,
                // so a bound counts as missing when it formats the same as MinValue. With both
                // bounds missing, the condition stays empty and only the patient and deletion
                // filters apply.
                if (startDate.ToString(GeneralDeclaration.UserMachineCultureInfo) != DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo) || endDate.ToString(GeneralDeclaration.UserMachineCultureInfo) != DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo))
                {
                    // Only a start gives >= start, only an end gives <= end, and both give an
                    // inclusive BETWEEN. Dates are compared as yyyyMMdd text. That sorts like the
                    // calendar because the fields are fixed width with the year first, and it
                    // ignores the time of day on both sides.
                    if (endDate.ToString(GeneralDeclaration.UserMachineCultureInfo) == DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo))
                        condition = "Format(MeasurementDate,'yyyyMMdd') >= '" + startDate.ToString(("yyyyMMdd"), GeneralDeclaration.UserMachineCultureInfo) + "'";
                    else if (startDate.ToString(GeneralDeclaration.UserMachineCultureInfo) == DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo))
                        condition = "Format(MeasurementDate,'yyyyMMdd') <= '" + endDate.ToString(("yyyyMMdd"), GeneralDeclaration.UserMachineCultureInfo) + "'";
                    else
                        condition = "Format(MeasurementDate,'yyyyMMdd') between  '" + startDate.ToString(("yyyyMMdd"), GeneralDeclaration.UserMachineCultureInfo) + "' And '" + endDate.ToString(("yyyyMMdd"), GeneralDeclaration.UserMachineCultureInfo) + "'";
                }
                else
                    condition = "";

                // Appending " And " lets the condition sit between the patient filter and the
                // IsDeleted filter. When it is empty, the query reads "PatientId = N And
                // IsDeleted = false".
                if (!string.IsNullOrWhiteSpace(condition))
                    condition += " And ";

                // The SQL ORDER BY is by date only; the in-memory sort below adds the time as a
                // tiebreaker.
                string sqlQuery = "select * from ScaleMeasurement where PatientId = " + patientId + " And " + condition + " IsDeleted = false order by MeasurementDate";
                System.Data.DataTable dtScaleMeasurement = new System.Data.DataTable();
                dtScaleMeasurement = oConnectionClass.ExecuteQuery(sqlQuery).Tables[0];

                // Rows are sorted again by MeasurementDate and then MeasurementTime, and a null
                // time sorts before any time on the same date because Nullable comparison puts
                // null first. Each row triggers two GeneralMethods calls, one for the comment text
                // and one for linked medication by ID and source, so the cost grows with the row
                // count. CheckAll starts false on every item.
                List<ScaleMeasurement> oScaleMeasurementList = dtScaleMeasurement.AsEnumerable().OrderBy(data => data.Field<DateTime>("MeasurementDate")).ThenBy(data => data.Field<DateTime?>("MeasurementTime")).Select(data => new ScaleMeasurement
                {
                    ScaleMeasurementID = data.Field<Int32>("ScaleMeasurementID"),
                    PatientId = data.Field<Int32>("PatientId"),
                    MeasurementDate = data.Field<DateTime>("MeasurementDate"),
                    MeasurementTime = data.Field<DateTime?>("MeasurementTime") == null ? DateTime.MinValue : data.Field<DateTime>("MeasurementTime"),
                    WeightKg = HelperMethods.ConvertToDecimal(data.Field<decimal?>("WeightKg")),
                    WeightPound = HelperMethods.ConvertToDecimal(data.Field<decimal?>("WeightPound")),
                    BodyFatPct = data.Field<decimal?>("BodyFatPct"),
                    BodyFatPctUpper = data.Field<decimal?>("BodyFatPctUpper"),
                    BodyFatPctLower = data.Field<decimal?>("BodyFatPctLower"),
                    WaterPct = data.Field<decimal?>("WaterPct"),
                    MusclePct = data.Field<decimal?>("MusclePct"),
                    MusclePctUpper = data.Field<decimal?>("MusclePctUpper"),
                    MusclePctLower = data.Field<decimal?>("MusclePctLower"),
                    BoneMassKg = HelperMethods.ConvertToDecimal(data.Field<decimal?>("BoneMassKg")),
                    BoneMassPound = HelperMethods.ConvertToDecimal(data.Field<decimal?>("BoneMassPound")),
                    BMI = data.Field<decimal?>("BMI"),
                    BMRKCal = data.Field<Int32>("BMRKCal"),
                    AMRKCal = data.Field<Int32>("AMRKCal"),
                    ActivityGrade = data.Field<Int32>("ActivityGrade"),
                    Comment = data.Field<string>("Comment"),
                    RevisionCount = data.Field<Int32>("RevisionCount"),
                    GlobalTime = data.Field<DateTime?>("GlobalTime"),
                    IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                    StressLevel = data.Field<Int32>("StressLevel"),
                    IsAddedManually = data.Field<bool>("IsAddedManually"),
                    IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                    DeviceId = data.Field<Int32>("DeviceId"),
                    CheckAll = false,
                    Source = data.Field<string>("Source"),
                    CommentWithMedication = GeneralMethods.GetCommentWithMedication(data.Field<Int32>("ScaleMeasurementID"), data.Field<string>("Comment")),
                    MeasurementMedicationRefToInsert = GeneralMethods.GetAssociatedMeasurementMedication(data.Field<Int32>("ScaleMeasurementID"), data.Field<string>("Source"))

                }).ToList();

                // If either lookup returns null, the foreach below throws and the catch makes the
                // whole method return null.
                List<UserTargetWeight> oTargetWeight = GetUsertargetWeightByPatientId(patientId);
                List<UserWHRManagement> oUserWHRManagement = GetUserWHRByPatientIdAndDateRange(patientId, startDate, endDate);

                foreach (ScaleMeasurement oSingleScaleMeasurement in oScaleMeasurementList)
                {
                    // The first target period that encloses the measurement date wins, with
                    // inclusive bounds and a full DateTime comparison. For example, if
                    // MeasurementDate carries 08:00 and TargetDate is midnight of the same day,
                    // that period does not match.
                    foreach (var item in oTargetWeight)
                    {
                        if (oSingleScaleMeasurement.MeasurementDate >= item.TargetStartDate && oSingleScaleMeasurement.MeasurementDate <= item.TargetDate)
                        {
                            oSingleScaleMeasurement.TargetWeightKg = item.TargetWeightKg;
                            oSingleScaleMeasurement.TargetWeightPound = item.TargetWeightPound;
                            break;
                        }
                    }
                    // Matches by calendar day only and never breaks, so when several WHR entries
                    // share a day, the last one in the list supplies the hip, waist and WHR
                    // values. This method does not read those properties from the ScaleMeasurement
                    // row, so they come only from here.
                    foreach (var item in oUserWHRManagement)
                    {
                        if (oSingleScaleMeasurement.MeasurementDate.Date == item.MeasurementDate.Date)
                        {
                            oSingleScaleMeasurement.HipCircumferenceCm = item.HipCircumferenceCm;
                            oSingleScaleMeasurement.WaistCircumferenceCm = item.WaistCircumferenceCm;
                            oSingleScaleMeasurement.HipCircumferenceInches = item.HipCircumferenceInches;
                            oSingleScaleMeasurement.WaistCircumferenceInches = item.WaistCircumferenceInches;
                            oSingleScaleMeasurement.WHR = item.WHR;
                        }
                    }
                }
                return oScaleMeasurementList;
            }
            catch (Exception e)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, e);
                return null;
            }
        }

        /// <summary>
        /// Returns averaged weight and body-composition values for a patient over an optional
        /// range, using the same bound rules as the list method. Only the averaged properties are
        /// set, and the selected PatientId is not mapped. When no rows match, there is no group, so
        /// the result is null.
        /// </summary>
        public ScaleMeasurement GetAverageScaleMeasurementsByPatientIdWithDateRange(int patientId, DateTime startDate, DateTime endDate)
        {
            try
            {
                ConnectionClass oConnectionClass = new ConnectionClass();

                string condition = string.Empty;
                if (startDate.ToString(GeneralDeclaration.UserMachineCultureInfo) != DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo) || endDate.ToString(GeneralDeclaration.UserMachineCultureInfo) != DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo))
                {
                    if (endDate.ToString(GeneralDeclaration.UserMachineCultureInfo) == DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo))
                        condition = "Format(MeasurementDate,'yyyyMMdd') >= '" + startDate.ToString(("yyyyMMdd"), GeneralDeclaration.UserMachineCultureInfo) + "'";
                    else if (startDate.ToString(GeneralDeclaration.UserMachineCultureInfo) == DateTime.MinValue.ToString(GeneralDeclaration.UserMachineCultureInfo))
                        condition = "Format(MeasurementDate,'yyyyMMdd') <= '" + endDate.ToString(("yyyyMMdd"), GeneralDeclaration.UserMachineCultureInfo) + "'";
                    else
                        condition = "Format(MeasurementDate,'yyyyMMdd') between  '" + startDate.ToString(("yyyyMMdd"), GeneralDeclaration.UserMachineCultureInfo) + "' And '" + endDate.ToString(("yyyyMMdd"), GeneralDeclaration.UserMachineCultureInfo) + "'";
                }
                else
                    condition = "";

                if (!string.IsNullOrWhiteSpace(condition))
                    condition += " And ";

                // GROUP BY PatientId with a single patient in the WHERE yields at most one row.
                // SQL AVG skips nulls, so a missing value does not drag an average down; for
                // example 70, null and 80 average to 75.
                string sqlQuery = "select PatientId,avg(WeightKg) as WeightKgValue,avg(WeightPound) as WeightPoundValue,avg(BodyFatPct) as BodyFatPctValue,avg(WaterPct) as WaterPctValue,avg(MusclePct) as MusclePctValue,avg(BoneMassKg) as BoneMassKgValue,avg(BoneMassPound) as BoneMassPoundValue from ScaleMeasurement where PatientId = " + patientId + " And " + condition + " IsDeleted = false  GROUP BY PatientId ";
                System.Data.DataTable dtScaleMeasurement = new System.Data.DataTable();
                dtScaleMeasurement = oConnectionClass.ExecuteQuery(sqlQuery).Tables[0];

                return dtScaleMeasurement.AsEnumerable().Select(data => new ScaleMeasurement
                {
                    WeightKg = HelperMethods.ConvertToInt(data.Field<decimal?>("WeightKgValue")),
                    WeightPound = HelperMethods.ConvertToInt(data.Field<decimal?>("WeightPoundValue")),
                    BodyFatPct = HelperMethods.ConvertToDecimal(data.Field<decimal?>("BodyFatPctValue")),
                    WaterPct = HelperMethods.ConvertToDecimal(data.Field<decimal?>("WaterPctValue")),
                    MusclePct = HelperMethods.ConvertToDecimal(data.Field<decimal?>("MusclePctValue")),
                    BoneMassKg = HelperMethods.ConvertToDecimal(data.Field<decimal?>("BoneMassKgValue")),
                    BoneMassPound = HelperMethods.ConvertToDecimal(data.Field<decimal?>("BoneMassPoundValue"))
                }).FirstOrDefault();
            }
            catch (Exception e)
            {
                // A failed query or conversion is logged, and null is returned just as when no
                // rows match.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, e);
                return null;
            }
        }

        /// <summary>
        /// Returns the distinct measurement dates of a patient's non-deleted rows, newest first.
        /// </summary>
        public List<DateTime> GetAllScaleMeasurementDatesByPatientId(int patientId, bool includeInGraph)
        {
            try
            {
                // Like the source lookup, this method replaces the shared oConnectionClass field.
                oConnectionClass = new ConnectionClass();
                string sqlQuery = string.Empty;
                // With includeInGraph, only rows flagged for the graph and dated no later than
                // today count, with today taken from DateTime.Now as yyyyMMdd, so future-dated
                // rows are dropped. Without it, every non-deleted date is returned, future ones
                // included.
                if (includeInGraph)
                {
                    sqlQuery = "select Distinct MeasurementDate from ScaleMeasurement where PatientId = " + patientId + "  and IsDeleted = false and IncludeInGraph = true AND Format(MeasurementDate,'yyyyMMdd') <= '" + DateTime.Now.ToString(("yyyyMMdd"), GeneralDeclaration.UserMachineCultureInfo) + "'  order by MeasurementDate desc";
                }
                else
                {
                    sqlQuery = "select Distinct MeasurementDate from ScaleMeasurement where PatientId = " + patientId + "  and IsDeleted = false order by MeasurementDate desc";
                }
                System.Data.DataTable dtScaleMeasurement = new System.Data.DataTable();
                dtScaleMeasurement = oConnectionClass.ExecuteQuery(sqlQuery).Tables[0];

                // Each row is wrapped in a ScaleMeasurement only to read MeasurementDate back out,
                // and the descending order from the query is kept. A null MeasurementDate makes
                // Field<DateTime> throw, which leads to a null result.
                return dtScaleMeasurement.AsEnumerable().Select(data => new ScaleMeasurement
                {
                    MeasurementDate = data.Field<DateTime>("MeasurementDate"),
                }).Select(data => data.MeasurementDate).ToList();
            }
            catch (Exception e)
            {
                // Errors are logged, and null is returned instead of an empty list.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, e);
                return null;
            }
        }
    }
}
