/*
 * Stores body-scale readings for a patient in the ScaleMeasurement table by building SQL text and
 * running it through ConnectionClass. Before writing, inserts and updates run a SELECT for a
 * non-deleted row with the same patient, date, weights and body fat (and the time when one is
 * known), and they refuse to write when such a row exists. InsertScaleMeasurement prepares each
 * reading of a device batch and hands it to InsertManualScaleMeasurement. After a successful
 * insert, that method stores the identity counter, reads back the new id, writes a history row
 * unless synchronization is running, and inserts medication references linked to that id.
 * UpdateScaleMeasurement rewrites one row by id and also adds a history row, and every public
 * method logs exceptions and turns them into a return value instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using MilaBex.Core;
using MilaBex.Core.Entity;

namespace MilaBex.Data
{
    public partial class ScaleMeasurementRepository
    {
        /// <summary>
        /// Shared by the methods of this instance. Each public method assigns a new ConnectionClass
        /// here before querying, so the duplicate check, the write and the follow-up queries of one
        /// call all use the same object.
        /// </summary>
        ConnectionClass oConnectionClass;

        #region Insert ScaleMeasurement
        /// <summary>
        /// Insert new ScaleMeasurement
        /// </summary>
        /// <param name="ScaleMeasurement">ScaleMeasurement object</param>
        /// <returns>Returns number of rows affected.</returns>
        public String InsertManualScaleMeasurement(Core.Entity.ScaleMeasurement scaleMeasurement)
        {
            // Rows reported by the INSERT. It stays 0 when the insert affects nothing, and then
            // the follow-up steps are skipped and "0" is returned.
            int count = 0;
            try
            {
                oConnectionClass = new ConnectionClass();
                StringBuilder sbQuery = new StringBuilder();
                // A reading without a time (null, or holding DateTime.MinValue) is checked without
                // any time condition. Any stored reading of that patient on the same day with the
                // same weights and body fat then counts as a duplicate, whatever its time.
                if (scaleMeasurement.MeasurementTime == null || scaleMeasurement.MeasurementTime.Equals(DateTime.MinValue))
                {
                    //If any legacy gerate don't pass Measurement Time.
                    sbQuery.Append("Select * from ScaleMeasurement where ");
                    sbQuery.Append(" PatientId = " + scaleMeasurement.PatientId + " And ");
                    // The day is matched by turning both sides into yyyyMMdd text, so the time
                    // part of the stored MeasurementDate plays no role in the match.
                    sbQuery.Append(" Format(MeasurementDate,'yyyyMMdd') = '" + scaleMeasurement.MeasurementDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' And ");
                    // Weights in the WHERE clause are written with englishCultureInfo as unquoted
                    // numeric literals. This keeps a period as the decimal separator regardless of
                    // the user's culture.
                    sbQuery.Append(" WeightKg = " + scaleMeasurement.WeightKg.Value.ToString(GeneralDeclaration.englishCultureInfo) + " And ");
                    sbQuery.Append(" WeightPound = " + scaleMeasurement.WeightPound.Value.ToString(GeneralDeclaration.englishCultureInfo) + " And ");
                    // Add new condition for duplicate entry not found in case BodyFatPct is null
                    if (scaleMeasurement.BodyFatPct != null)
                        sbQuery.Append(" BodyFatPct = " + scaleMeasurement.BodyFatPct.Value.ToString(GeneralDeclaration.englishCultureInfo) + " And ");
                    else
                        sbQuery.Append(" BodyFatPct is null AND ");
                    // Soft-deleted rows are ignored, so a reading that matches only a deleted row
                    // can be inserted again.
                    sbQuery.Append(" IsDeleted = false ");
                }
                else
                {
                    // A reading with a known time adds a condition on hours, minutes and seconds,
                    // so two readings on the same day with equal values but different times are
                    // both kept.
                    sbQuery.Append("Select * from ScaleMeasurement where ");
                    sbQuery.Append(" PatientId = " + scaleMeasurement.PatientId + " And ");
                    sbQuery.Append(" Format(MeasurementDate,'yyyyMMdd') = '" + scaleMeasurement.MeasurementDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' And ");
                    sbQuery.Append(" Format(MeasurementTime,'hh:nn:ss') = '" + scaleMeasurement.MeasurementTime.Value.ToString("HH:mm:ss", GeneralDeclaration.UserMachineCultureInfo) + "' And ");
                    sbQuery.Append(" WeightKg = " + scaleMeasurement.WeightKg.Value.ToString(GeneralDeclaration.englishCultureInfo) + " And ");
                    sbQuery.Append(" WeightPound = " + scaleMeasurement.WeightPound.Value.ToString(GeneralDeclaration.englishCultureInfo) + " And ");
                    // Add new condition for duplicate entry not found in case BodyFatPct is null
                    if (scaleMeasurement.BodyFatPct != null)
                        sbQuery.Append(" BodyFatPct = " + scaleMeasurement.BodyFatPct.Value.ToString(GeneralDeclaration.englishCultureInfo) + " And ");
                    else
                        sbQuery.Append(" BodyFatPct is null AND ");
                    sbQuery.Append(" IsDeleted = false ");
                }

                DataSet dsMeasurement = new DataSet();
                dsMeasurement = oConnectionClass.ExecuteQuery(sbQuery.ToString());
                // Any matching row stops the insert before anything is written. The caller
                // recognises this case by the exact returned text, as InsertScaleMeasurement does.
                if (dsMeasurement != null && dsMeasurement.Tables[0].Rows.Count > 0)
                {
                    return "Duplicate record found.";
                }
                StringBuilder measurement = new StringBuilder();
                measurement.Append("Insert Into ScaleMeasurement(");
                // The column list must stay in the same order as the values appended below. There
                // are thirty names, and each needs exactly one value in the matching position.
                measurement.Append("PatientId," +
                                    "MeasurementDate," +
                                    "MeasurementTime," +
                                    "WeightKg," +
                                    "WeightPound," +
                                    "BodyFatPct," +
                                    "BodyFatPctUpper," +
                                    "BodyFatPctLower," +
                                    "WaterPct," +
                                    "MusclePct," +
                                    "MusclePctUpper," +
                                    "MusclePctLower," +
                                    "BoneMassKg," +
                                    "BoneMassPound," +
                                    "BMI," +
                                    "BMRKCal," +
                                    "AMRKCal," +
                                    "ActivityGrade," +
                                    "WaistCircumferenceCm," +
                                    "HipCircumferenceCm," +
                                    "WHR," +
                                    "Comment," +
                                    "IncludeInGraph," +
                                    "StressLevel," +
                                    "IsAddedManually," +
                                    "IsUpdatedManually," +
                                    "DeviceId," +
                                    "CreatedDate,RevisionCount,GlobalTime,Source");
                measurement.Append(") ");
                measurement.Append("values( ");
                measurement.Append(scaleMeasurement.PatientId + ", ");
                // Unlike the duplicate query, the stored date is written as quoted text in the
                // full date-and-time form of the user's machine culture.
                measurement.Append("'" + scaleMeasurement.MeasurementDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                // Uses the same no-time rule as the duplicate check, so a missing or MinValue time
                // is stored as SQL Null.
                if (scaleMeasurement.MeasurementTime == null || scaleMeasurement.MeasurementTime.Equals(DateTime.MinValue))
                    measurement.Append("Null, ");
                else
                    measurement.Append("'" + scaleMeasurement.MeasurementTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                // Values are written as quoted text in the user's machine culture, while the
                // duplicate check above compares numbers formatted in English culture.
                measurement.Append("'" + scaleMeasurement.WeightKg.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                measurement.Append("'" + scaleMeasurement.WeightPound.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                // Each optional value becomes SQL Null when it has no value. Otherwise it is
                // quoted and formatted the same way as the weights.
                measurement.Append(scaleMeasurement.BodyFatPct == null ? "Null," : "'" + scaleMeasurement.BodyFatPct.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                measurement.Append(scaleMeasurement.BodyFatPctUpper == null ? "Null," : "'" + scaleMeasurement.BodyFatPctUpper.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                measurement.Append(scaleMeasurement.BodyFatPctLower == null ? "Null," : "'" + scaleMeasurement.BodyFatPctLower.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                measurement.Append(scaleMeasurement.WaterPct == null ? "Null," : "'" + scaleMeasurement.WaterPct.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                measurement.Append(scaleMeasurement.MusclePct == null ? "Null," : "'" + scaleMeasurement.MusclePct.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                measurement.Append(scaleMeasurement.MusclePctUpper == null ? "Null," : "'" + scaleMeasurement.MusclePctUpper.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                measurement.Append(scaleMeasurement.MusclePctLower == null ? "Null," : "'" + scaleMeasurement.MusclePctLower.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                measurement.Append(scaleMeasurement.BoneMassKg == null ? "Null," : "'" + scaleMeasurement.BoneMassKg.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                measurement.Append(scaleMeasurement.BoneMassPound == null ? "Null," : "'" + scaleMeasurement.BoneMassPound.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                measurement.Append(scaleMeasurement.BMI == null ? "Null," : "'" + scaleMeasurement.BMI.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                // These three values are appended through plain string concatenation, without
                // quotes and without a null branch.
                measurement.Append(scaleMeasurement.BMRKCal + ",");
                measurement.Append(scaleMeasurement.AMRKCal + ",");
                measurement.Append(scaleMeasurement.ActivityGrade + ",");
                measurement.Append(scaleMeasurement.WaistCircumferenceCm == null ? "Null," : "'" + scaleMeasurement.WaistCircumferenceCm.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                measurement.Append(scaleMeasurement.HipCircumferenceCm == null ? "Null," : "'" + scaleMeasurement.HipCircumferenceCm.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                measurement.Append(scaleMeasurement.WHR == null ? "Null," : "'" + scaleMeasurement.WHR.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                // Comment must not be null here, because Replace is called on it directly.
                // Doubling each single quote keeps a quote inside the comment from ending the SQL
                // string.
                measurement.Append("'" + scaleMeasurement.Comment.Replace("'", "''") + "', ");
                measurement.Append(scaleMeasurement.IncludeInGraph + ", ");
                measurement.Append(scaleMeasurement.StressLevel + ", ");
                measurement.Append(scaleMeasurement.IsAddedManually + ", ");
                measurement.Append(scaleMeasurement.IsUpdatedManually + ",");
                measurement.Append(scaleMeasurement.DeviceId + ",  ");
                // CreatedDate takes the local clock, and GlobalTime two values later takes the
                // same moment converted to UTC.
                measurement.Append("'" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                measurement.Append(scaleMeasurement.RevisionCount.ToString() + ", ");
                measurement.Append("'" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                // A null Source is stored as an empty string. The counter step below still reads
                // Source directly.
                measurement.Append("'" + (scaleMeasurement.Source ?? String.Empty).Replace("'", "''") + "')");
                count = oConnectionClass.ExecuteNonQuery(measurement.ToString());
                measurement.Clear();
                // All follow-up steps run only when the INSERT reported at least one row.
                if (count != 0)
                {
                    //Update CommonTable.
                    new CommonRepository().UpdateLastUsedIdentity(scaleMeasurement.PatientId, Enums.MedicationTableList.ScaleMeasurement.ToString(), Convert.ToInt32(scaleMeasurement.Source.Substring(14, 6)));
                    //Get ScaleMeasurementId of last inserted Record
                    String li_strsql = "select max(ScaleMeasurementID) as result from ScaleMeasurement";
                    DataTable dtLastScID = new DataTable();
                    dtLastScID = oConnectionClass.ExecuteQuery(li_strsql).Tables[0];
                    // FirstOrDefault yields 0 when the query returns no row.
                    Int32 scaleMeasurementId = dtLastScID.AsEnumerable().Select(data => data.Field<Int32>("result")).FirstOrDefault();

                    //Add Staging Table data of scalemeasurement and medication
                    if (!GeneralDeclaration.IsSynchronization)
                        InsertScaleMeasurementHistory(GetScaleMeasurementById(scaleMeasurementId));

                    //Medication
                    int deviceMRcount = 0;
                    // The starting counter comes from the PatientId of the first medication
                    // reference, and the same counter is used for all references of this
                    // measurement.
                    if (scaleMeasurement.MeasurementMedicationRefToInsert != null && scaleMeasurement.MeasurementMedicationRefToInsert.Count > 0)
                        deviceMRcount = new CommonRepository().GetLastUsedIdentity(scaleMeasurement.MeasurementMedicationRefToInsert[0].PatientId, Enums.MedicationTableList.MeasurementMedicationRef.ToString()).Counter;

                    // Each reference gets the new measurement id and a Source built from a rising
                    // counter. Example: a stored counter of 7 with three references gives the
                    // counters 7, 8 and 9.
                    foreach (var measurementMR in scaleMeasurement.MeasurementMedicationRefToInsert ?? new List<MeasurementMedicationRef>())
                    {
                        measurementMR.ScaleMeasurementId = scaleMeasurementId;
                        measurementMR.Source = GeneralMethods.GenerateSource(Enums.SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, Enums.TablePrefix.MMR.ToString(), deviceMRcount);
                        deviceMRcount++;
                    }
                    MedicationRepository repoMedication = new MedicationRepository();
                    // The list and the new id go to the medication repository, with the diagnostic
                    // scale monitor as the device class. This happens even when the list is empty.
                    repoMedication.InsertSingleMeasurementMedicationRef(scaleMeasurement.MeasurementMedicationRefToInsert, Core.Enums.DeviceClassName.DiagnosticScaleMonitor, scaleMeasurementId);
                }
                // Returns the affected row count as text, for example "1". InsertScaleMeasurement
                // counts only the exact text "1" as an inserted row.
                return count.ToString();
            }
            catch (Exception Ex)
            {
                // Any failure, including one after the row was written, is logged and reported as
                // the text below instead of a count.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, Ex);
            }
            return "Error occurred.";
        }

        /// <summary>
        /// Insert ScaleMeasurements transferred from a device. Each goes through
        /// InsertManualScaleMeasurement, which skips a reading already stored.
        /// </summary>
        /// <param name="scaleMeasurements">ScaleMeasurement list</param>
        /// <returns>Returns number of rows inserted, 999 when all were already stored.</returns>
        public int InsertScaleMeasurement(List<Core.Entity.ScaleMeasurement> scaleMeasurements)
        {
            // count holds readings reported as inserted, and duplicates holds readings rejected as
            // already stored. An "Error occurred." or "0" result adds to neither.
            int count = 0, duplicates = 0;
            try
            {
                foreach (Core.Entity.ScaleMeasurement scaleMeasurement in scaleMeasurements)
                {
                    // The Source of each reading is generated from the counter stored for its
                    // patient's ScaleMeasurement table. After each insert,
                    // InsertManualScaleMeasurement passes the counter parsed from that Source back
                    // to UpdateLastUsedIdentity, so the next reading reads the counter again
                    // instead of reusing a local value.
                    scaleMeasurement.Source = GeneralMethods.GenerateSource(Enums.SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, Enums.TablePrefix.SCM.ToString(), new CommonRepository().GetLastUsedIdentity(scaleMeasurement.PatientId, Enums.MedicationTableList.ScaleMeasurement.ToString()).Counter);
                    // Comment is set to an empty string when null, because the insert calls
                    // Replace on it.
                    scaleMeasurement.Comment = scaleMeasurement.Comment ?? String.Empty;
                    // Gives the insert a list even when the device sent no medication references.
                    scaleMeasurement.MeasurementMedicationRefToInsert = scaleMeasurement.MeasurementMedicationRefToInsert ?? new List<MeasurementMedicationRef>();
                    string result = InsertManualScaleMeasurement(scaleMeasurement);
                    // Results are matched by their exact text, so a change to the strings returned
                    // by InsertManualScaleMeasurement must be made here as well.
                    if (result == "Duplicate record found.")
                        duplicates++;
                    else if (result == "1")
                        count++;
                }
            }
            catch (Exception Ex)
            {
                // An exception stops the loop, but the readings already inserted stay stored and
                // are still counted in the return value.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, Ex);
            }
            // The value 999 means every reading was a duplicate. Example: 3 readings, all
            // duplicates, give 999, while 2 duplicates and 1 insert give 1. An empty list gives 0.
            // A null list throws in the loop, and because duplicates is 0 the Count property is
            // never read, so 0 is returned.
            return duplicates > 0 && duplicates == scaleMeasurements.Count ? 999 : count;
        }
        #endregion

        #region UpdateScaleMeasurement
        /// <summary>
        /// Update ScaleMeasurement
        /// </summary>
        /// <param name="ScaleMeasurement">ScaleMeasurement object</param>
        /// <returns>Returns number of rows affected.</returns>
        public int UpdateScaleMeasurement(Core.Entity.ScaleMeasurement ScaleMeasurement)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                StringBuilder sbQuery = new StringBuilder();
                // This duplicate check always includes the time. A null time turns into the
                // default DateTime, which formats as "00:00:00", so it matches only rows stored at
                // midnight.
                sbQuery.Append("Select * from ScaleMeasurement where ");
                sbQuery.Append(" PatientId = " + ScaleMeasurement.PatientId + " And ");
                sbQuery.Append(" Format(MeasurementDate,'yyyyMMdd') = '" + ScaleMeasurement.MeasurementDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' And ");
                sbQuery.Append(" Format(MeasurementTime,'hh:nn:ss') = '" + ScaleMeasurement.MeasurementTime.GetValueOrDefault().ToString("HH:mm:ss", GeneralDeclaration.UserMachineCultureInfo) + "' And ");
                sbQuery.Append(" WeightKg = " + ScaleMeasurement.WeightKg.Value.ToString(GeneralDeclaration.englishCultureInfo) + " And ");
                sbQuery.Append(" WeightPound = " + ScaleMeasurement.WeightPound.Value.ToString(GeneralDeclaration.englishCultureInfo) + " And ");
                if (ScaleMeasurement.BodyFatPct != null)
                    sbQuery.Append(" BodyFatPct = " + ScaleMeasurement.BodyFatPct.Value.ToString(GeneralDeclaration.englishCultureInfo) + " And ");
                else
                    sbQuery.Append(" BodyFatPct is null AND ");
                // The row being edited is excluded, so saving it with unchanged values does not
                // find itself as a duplicate.
                sbQuery.Append(" ScaleMeasurementID <> " + ScaleMeasurement.ScaleMeasurementID + " And ");
                sbQuery.Append(" IsDeleted = false ");
                DataSet ds = new DataSet();
                ds = oConnectionClass.ExecuteQuery(sbQuery.ToString());
                // A clash with another row returns 0, the same value as an update that matched
                // nothing or failed. The caller cannot tell these cases apart.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    return 0;
                }

                StringBuilder measurement = new StringBuilder();
                measurement.Append("Update ScaleMeasurement set ");
                measurement.Append(" MeasurementDate ='" + ScaleMeasurement.MeasurementDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                // Uses the same no-time rule as the insert, so a missing time clears the stored
                // MeasurementTime.
                if (ScaleMeasurement.MeasurementTime == null || ScaleMeasurement.MeasurementTime.Equals(DateTime.MinValue))
                    measurement.Append("MeasurementTime = Null, ");
                else
                    measurement.Append(" MeasurementTime ='" + ScaleMeasurement.MeasurementTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                measurement.Append(" WeightKg ='" + ScaleMeasurement.WeightKg.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                measurement.Append(" WeightPound ='" + ScaleMeasurement.WeightPound.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                measurement.Append(" BodyFatPct = " + (ScaleMeasurement.BodyFatPct == null ? "Null," : "'" + ScaleMeasurement.BodyFatPct.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', "));
                measurement.Append(" BodyFatPctUpper = " + (ScaleMeasurement.BodyFatPctUpper == null ? "Null," : "'" + ScaleMeasurement.BodyFatPctUpper.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', "));
                measurement.Append(" BodyFatPctLower = " + (ScaleMeasurement.BodyFatPctLower == null ? "Null," : "'" + ScaleMeasurement.BodyFatPctLower.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', "));
                measurement.Append(" WaterPct = " + (ScaleMeasurement.WaterPct == null ? "Null," : "'" + ScaleMeasurement.WaterPct.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', "));
                measurement.Append(" MusclePct = " + (ScaleMeasurement.MusclePct == null ? "Null," : "'" + ScaleMeasurement.MusclePct.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', "));
                measurement.Append(" MusclePctUpper = " + (ScaleMeasurement.MusclePctUpper == null ? "Null," : "'" + ScaleMeasurement.MusclePctUpper.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', "));
                measurement.Append(" MusclePctLower = " + (ScaleMeasurement.MusclePctLower == null ? "Null," : "'" + ScaleMeasurement.MusclePctLower.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', "));
                measurement.Append(" BoneMassKg = " + (ScaleMeasurement.BoneMassKg == null ? "Null," : "'" + ScaleMeasurement.BoneMassKg.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', "));
                measurement.Append(" BoneMassPound = " + (ScaleMeasurement.BoneMassPound == null ? "Null," : "'" + ScaleMeasurement.BoneMassPound.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', "));
                measurement.Append(" BMI = " + (ScaleMeasurement.BMI == null ? "Null," : "'" + ScaleMeasurement.BMI.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', "));
                // These values are concatenated without quotes or null handling, the same way the
                // insert writes them.
                measurement.Append(" BMRKCal=" + ScaleMeasurement.BMRKCal + ",");
                measurement.Append(" AMRKCal=" + ScaleMeasurement.AMRKCal + ",");
                measurement.Append(" ActivityGrade=" + ScaleMeasurement.ActivityGrade + ",");
                measurement.Append(" WaistCircumferenceCm = " + (ScaleMeasurement.WaistCircumferenceCm == null ? "Null," : "'" + ScaleMeasurement.WaistCircumferenceCm.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', "));
                measurement.Append(" HipCircumferenceCm = " + (ScaleMeasurement.HipCircumferenceCm == null ? "Null," : "'" + ScaleMeasurement.HipCircumferenceCm.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', "));
                measurement.Append(" WHR =  " + (ScaleMeasurement.WHR == null ? "Null," : "'" + ScaleMeasurement.WHR.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', "));
                // Comment must not be null, since Replace is called on it directly.
                measurement.Append(" Comment = '" + ScaleMeasurement.Comment.Replace("'", "''") + "', ");
                measurement.Append(" IncludeInGraph=" + ScaleMeasurement.IncludeInGraph + ",");
                measurement.Append(" StressLevel=" + ScaleMeasurement.StressLevel + ",");
                measurement.Append(" IsAddedManually=" + ScaleMeasurement.IsAddedManually + ",");
                measurement.Append(" IsUpdatedManually=" + ScaleMeasurement.IsUpdatedManually + ",");
                measurement.Append(" DeviceId=" + ScaleMeasurement.DeviceId + ",");
                // UpdatedDate takes local time, and GlobalTime below takes the UTC time at the
                // moment the SQL is built. CreatedDate and Source are left unchanged.
                measurement.Append(" UpdatedDate='" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                // Revision and RevisionCount are written exactly as the caller sets them. Nothing
                // here increments them.
                measurement.Append(" Revision=" + ScaleMeasurement.Revision + ",");
                measurement.Append("RevisionCount =" + ScaleMeasurement.RevisionCount + ",");
                measurement.Append("GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "'");
                // Only a non-deleted row with this id is changed, so editing a soft-deleted
                // measurement affects 0 rows.
                measurement.Append(" where ScaleMeasurementID = " + ScaleMeasurement.ScaleMeasurementID + " And IsDeleted = false");
                int count = oConnectionClass.ExecuteNonQuery(measurement.ToString());
                // The history row is written only when a row really changed. It is read back by
                // id, so it reflects the stored values.
                if (count > 0)
                {
                    //Add Staging Table data of scalemeasurement and medication
                    if (!GeneralDeclaration.IsSynchronization)
                        InsertScaleMeasurementHistory(GetScaleMeasurementById(ScaleMeasurement.ScaleMeasurementID));
                }
                return count;
            }
            catch (Exception Ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, Ex);
                // Errors are logged and reported as 0, the same value as a duplicate or no
                // matching row.
                return 0;
            }
        }
        #endregion
    }
}
