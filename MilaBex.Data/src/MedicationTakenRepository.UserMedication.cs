/*
 * Stores medication-taken records and queues user medication entries for synchronization. Each
 * method builds its SQL as text and runs it through ConnectionClass. After an insert or update,
 * the changed row is read back by id and handed to InsertMeasurementHistory, which serializes it
 * to JSON into the synchronization queue. Inserts first compare each item with the existing
 * non-deleted rows and skip exact matches. Deleting medications flags the rows, writes medication
 * history, then removes their measurement references. Exceptions are logged and returned as null,
 * zero or an error string rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using MilaBex.Core;
using static MilaBex.Core.Enums;
using Newtonsoft.Json;

namespace MilaBex.Data
{
    public partial class MedicationTakenRepository
    {
        #region medicationinformation
        /// <summary>
        /// Returns one int per input item, in input order: 1 when the item matched an existing row
        /// and was skipped, 0 after an insert was attempted. For example, input [A, B] where only A
        /// matches gives [1, 0]. On any exception the whole result is null, even though earlier
        /// items may already be inserted.
        /// </summary>
        public List<int> InsertUserMedicationRef(List<MilaBex.Core.Entity.MedicationTaken> measurementUserMedicationObj)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                string query = string.Empty;
                List<int> id = new List<int>();

                // Existing rows are loaded once, before the loop, so rows inserted by this call
                // are not in the list. Two identical items in the same input are therefore both
                // inserted.
                string hourlyMappedValuesQuery = "Select MedicationTakenId,MedicationId,MedicationTakenDate,MedicationTakenTime,MedicationSource from MedicationTaken where IsDeleted = false";
                DataSet Dset = new DataSet();
                Dset = oConnectionClass.ExecuteQuery(hourlyMappedValuesQuery);

                List<MilaBex.Core.Entity.MedicationTaken> mesurementDataList = new List<MilaBex.Core.Entity.MedicationTaken>();
                // With no existing rows the list stays empty, and every item goes on to the
                // insert.
                if (Dset.Tables[0].Rows.Count > 0)
                {
                    mesurementDataList = Dset.Tables[0].AsEnumerable().Select(data => new MilaBex.Core.Entity.MedicationTaken
                    {
                        MedicationTakenId = data.Field<Int32>("MedicationTakenId"),
                        MedicationId = data.Field<Int32>("MedicationId"),
                        MedicationTakenDate = data.Field<DateTime>("MedicationTakenDate"),
                        MedicationTakenTime = data.Field<DateTime>("MedicationTakenTime"),
                        MedicationSource = data.Field<String>("MedicationSource"),
                    }).ToList();
                }

                foreach (var item in measurementUserMedicationObj)
                {
                    List<MilaBex.Core.Entity.MedicationTaken> medicationList = new List<MilaBex.Core.Entity.MedicationTaken>();
                    if (mesurementDataList != null && mesurementDataList.Count > 0)
                    {
                        // A match needs all four values to be equal. Date and time compare as
                        // exact DateTime values, and MedicationSource compares as a case-sensitive
                        // string, where null equals null.
                        medicationList = mesurementDataList.Where(data =>
                                data.MedicationId == item.MedicationId
                                && data.MedicationTakenDate == item.MedicationTakenDate
                                && data.MedicationTakenTime == item.MedicationTakenTime
                                && data.MedicationSource == item.MedicationSource
                            ).Select(data => new MilaBex.Core.Entity.MedicationTaken
                            {
                                MedicationTakenId = data.MedicationTakenId
                            }).ToList();
                    }
                    if (medicationList != null && medicationList.Count > 0)
                    {
                        // 1 marks an item that was skipped as a duplicate; nothing is inserted or
                        // queued for it.
                        id.Add(1);
                        continue;
                    }
                    // Values must be appended in the same order as the column list below. Text
                    // values have each single quote doubled so it stays inside its literal, e.g.
                    // O'Neil becomes 'O''Neil'.
                    StringBuilder sbMedicationTaken = new StringBuilder();
                    sbMedicationTaken.Append("INSERT INTO MedicationTaken");
                    sbMedicationTaken.Append("(PatientId,MedicationId, MedicationTakenDate, MedicationTakenTime,MedicationName,Strength,StrengthUnit,Dose,DoseUnit,HowTaken,HowOftenTaken,ReasonForTaking,[Note],CreatedDate,GlobalTime,Source,MedicationSource,IsDeleted)");
                    sbMedicationTaken.Append("VALUES(");
                    // Ids are added with the current thread culture. Dates use the user
                    // machine culture, so both must produce text the database accepts.
                    sbMedicationTaken.Append(item.PatientId + ",");
                    sbMedicationTaken.Append(item.MedicationId + ",'");
                    // Each append also writes the closing quote, the comma and, when the next
                    // value is text, that value's opening quote. Changing one piece means checking
                    // its neighbours.
                    sbMedicationTaken.Append(item.MedicationTakenDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "','");
                    sbMedicationTaken.Append(item.MedicationTakenTime.ToString(GeneralDeclaration.UserMachineCultureInfo) + "','");
                    sbMedicationTaken.Append((item.MedicationName ?? string.Empty).Replace("'", "''") + "',");
                    // Strength and Dose use the invariant culture so the decimal separator is
                    // always a dot, e.g. 2.5 is written as 2.5 and not as 2,5, which would split
                    // into two values.
                    sbMedicationTaken.Append(item.Strength.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",'");
                    // A null unit is stored as an empty string, not as SQL NULL. The four text
                    // fields that follow do the same.
                    if (item.StrengthUnit != null)
                        sbMedicationTaken.Append(item.StrengthUnit.Replace("'", "''") + "',");
                    else
                        sbMedicationTaken.Append("'',");

                    sbMedicationTaken.Append(item.Dose.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",");
                    if (item.DoseUnit != null)
                        sbMedicationTaken.Append("'" + item.DoseUnit.Replace("'", "''") + "',");
                    else
                        sbMedicationTaken.Append("'',");

                    if (item.HowTaken != null)
                        sbMedicationTaken.Append("'" + item.HowTaken.Replace("'", "''") + "',");
                    else
                        sbMedicationTaken.Append("'',");

                    if (item.HowOftenTaken != null)
                        sbMedicationTaken.Append("'" + item.HowOftenTaken.Replace("'", "''") + "',");
                    else
                        sbMedicationTaken.Append("'',");

                    if (item.ReasonForTaking != null)
                        sbMedicationTaken.Append("'" + item.ReasonForTaking.Replace("'", "''") + "',");
                    else
                        sbMedicationTaken.Append("'',");

                    // This branch ends with an opening quote, because CreatedDate, the next value,
                    // is quoted.
                    if (item.Note != null)
                        sbMedicationTaken.Append("'" + item.Note.Replace("'", "''") + "','");
                    else
                        sbMedicationTaken.Append("'','");

                    // CreatedDate and GlobalTime are read through .Value, so both must be set. A
                    // null throws, and the catch below turns the whole call's result into null.
                    sbMedicationTaken.Append(item.CreatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "','");
                    sbMedicationTaken.Append(item.GlobalTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "','");
                    sbMedicationTaken.Append((item.Source ?? string.Empty).Replace("'", "''") + "','");
                    sbMedicationTaken.Append((item.MedicationSource ?? string.Empty).Replace("'", "''") + "',");
                    // The bool is appended through string concatenation, so it is written as True
                    // or False.
                    sbMedicationTaken.Append(item.IsDeleted + ")");

                    int rowsAffected = oConnectionClass.ExecuteNonQuery(sbMedicationTaken.ToString());
                    if (rowsAffected != 0)
                    {
                        CommonRepository commonRepository = new CommonRepository();
                        // Source must be at least 20 characters, with characters 14 to 19 forming
                        // an integer; e.g. a Source with 000123 at index 14 passes 123. A shorter
                        // or non-numeric Source throws after the row is already inserted, and the
                        // call returns null.
                        commonRepository.UpdateLastUsedIdentity(item.PatientId, MedicationTableList.MedicationTaken.ToString(), Convert.ToInt32(item.Source.Substring(14, 6)));
                        // The new row's id is taken as the largest MedicationTakenId in the table.
                        string getId = "select max(MedicationTakenId) as result from MedicationTaken";
                        DataTable dtid = new DataTable();
                        dtid = oConnectionClass.ExecuteQuery(getId).Tables[0];
                        int dIdentity = dtid.AsEnumerable().Select(data => data.Field<int>("result")).FirstOrDefault();
                        // Reads the full row back by that id and queues it for synchronization.
                        // This path does not check GeneralDeclaration.IsSynchronization.
                        InsertMeasurementHistory(SelectMeasurementsByMeasurementId(dIdentity));
                    }
                    // 0 is added whether or not the insert changed a row.
                    id.Add(0);
                }

                return id;
            }
            catch (Exception ex)
            {
                MilaBex.Core.HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }
        #endregion
        #region medicationselected
        /// <summary>
        /// Reads one MedicationTaken row with all columns by its id, including rows flagged as
        /// deleted. Returns null when no row has that id or on error. A null Strength, Dose or
        /// CreatedDate in the row makes Field throw, which also ends in null.
        /// </summary>
        public Core.Entity.MedicationTaken SelectMeasurementsByMeasurementId(int Id)
        {
            try
            {
                ConnectionClass oConnectionClass = new ConnectionClass();
                string query = "Select * from MedicationTaken WHERE MedicationTakenId = " + Id;
                DataTable Dtable = oConnectionClass.ExecuteQuery(query).Tables[0];

                return Dtable.AsEnumerable().Select(data =>
                                 new MilaBex.Core.Entity.MedicationTaken
                                 {
                                     MedicationTakenId = data.Field<Int32>("MedicationTakenId"),
                                     PatientId = data.Field<Int32>("PatientId"),
                                     MedicationId = data.Field<Int32>("MedicationId"),
                                     MedicationTakenDate = data.Field<DateTime>("MedicationTakenDate"),
                                     MedicationTakenTime = data.Field<DateTime>("MedicationTakenTime"),
                                     MedicationName = data.Field<string>("MedicationName"),
                                     Strength = HelperMethods.ConvertToDecimal(data.Field<Decimal>("Strength")),
                                     StrengthUnit = data.Field<string>("StrengthUnit"),
                                     Dose = HelperMethods.ConvertToDecimal(data.Field<Decimal>("Dose")),
                                     DoseUnit = data.Field<string>("DoseUnit"),
                                     HowTaken = data.Field<string>("HowTaken"),
                                     HowOftenTaken = data.Field<string>("HowOftenTaken"),
                                     ReasonForTaking = data.Field<string>("ReasonForTaking"),
                                     Note = data.Field<string>("Note"),
                                     GlobalTime = data.Field<Nullable<DateTime>>("GlobalTime"),
                                     CreatedDate = data.Field<DateTime>("CreatedDate"),
                                     IsDeleted = data.Field<bool>("IsDeleted"),
                                     Source = data.Field<string>("Source"),
                                     MedicationSource = data.Field<string>("MedicationSource")
                                 })
                                  .FirstOrDefault();
            }
            catch (Exception ex)
            {
                MilaBex.Core.HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }
        #endregion
        #region insertmeasurement history
        /// <summary>
        /// A null argument is ignored, so a failed read-back from SelectMeasurementsByMeasurementId
        /// queues nothing. Otherwise the whole entity is serialized with Json.NET as RecordData,
        /// under the enum name of the MedicationTaken table and the record's PatientId.
        /// </summary>
        public void InsertMeasurementHistory(MilaBex.Core.Entity.MedicationTaken measurements)
        {
            if (measurements != null)
            {
                MilaBex.Core.Entity.SynchronizationQueue synchronizationQueue = new Core.Entity.SynchronizationQueue();
                synchronizationQueue.TableName = MedicationTableList.MedicationTaken.ToString();
                synchronizationQueue.UserId = measurements.PatientId;
                synchronizationQueue.RecordData = JsonConvert.SerializeObject(measurements);
                CommonRepository.InsertSynchronizationQueue(synchronizationQueue);
            }
        }
        #endregion medicationhistory
        #region insertmeasurementusermedication
        /// <summary>
        /// Parses the entry's JsonData, overwrites IsDeleted and MeasurementRecordIdentifier with
        /// the outer entry's values, and queues the result under the UserMedication table name.
        /// Returns the queue call's result as text, an empty string, or "Error occurred.".
        /// </summary>
        public string InsertMeasurementUserMedicationHistory(MilaBex.Core.Entity.UserMedication measurementUserMedicationObj)
        {
            // This runs before the try and before the null check. A null argument, or JsonData
            // that is null or not valid JSON, throws to the caller instead of being logged.
            MilaBex.Core.Entity.UserMedicationJsonData measurementUserMedicationJsonObj = JsonConvert.DeserializeObject<MilaBex.Core.Entity.UserMedicationJsonData>(measurementUserMedicationObj.JsonData);
            measurementUserMedicationJsonObj.IsDeleted = measurementUserMedicationObj.IsDeleted;
            measurementUserMedicationJsonObj.MeasurementRecordIdentifier = measurementUserMedicationObj.MeasurementRecordIdentifier;

            try
            {
                if (measurementUserMedicationObj != null)
                {
                    Core.Entity.SynchronizationQueue synchronizationQueue = new Core.Entity.SynchronizationQueue();
                    synchronizationQueue.TableName = MedicationTableList.UserMedication.ToString();
                    // The queue entry's UserId comes from the current patient held in
                    // GeneralDeclaration, not from the argument.
                    synchronizationQueue.UserId = GeneralDeclaration.currentPatientDetails.PatientID;
                    synchronizationQueue.RecordData = JsonConvert.SerializeObject(measurementUserMedicationJsonObj);
                    return CommonRepository.InsertSynchronizationQueue(synchronizationQueue).ToString();
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                MilaBex.Core.HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return "Error occurred.";
            }
        }
        #endregion
        #region selectedmedicine
        /// <summary>
        /// Returns the newest UserMedication row for the given MeasurementRecordIdentifier, meaning
        /// the one with the highest MeasurementMedicationId. Returns null when none matches or on
        /// error. A null Id is searched as an empty string.
        /// </summary>
        public MilaBex.Core.Entity.UserMedication GetSelectedMedicinesByUserMedictationId(string Id)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                string query = "SELECT top 1 * FROM UserMedication where MeasurementRecordIdentifier = '" + (Id ?? string.Empty).Replace("'", "''") + "' order by MeasurementMedicationId desc ";
                DataTable Dtable = new DataTable();
                Dtable = oConnectionClass.ExecuteQuery(query).Tables[0];
                // This initial object is replaced by the FirstOrDefault result, so the method
                // returns null, not an empty object, when no row matches.
                MilaBex.Core.Entity.UserMedication selectedMedication = new MilaBex.Core.Entity.UserMedication();
                selectedMedication = Dtable.AsEnumerable().Select(data =>
                               new MilaBex.Core.Entity.UserMedication
                               {
                                   MeasurementMedicationId = data.Field<Int32>("MeasurementMedicationId"),
                                   UserRecordIdentifier = data.Field<string>("UserRecordIdentifier"),
                                   MeasurementRecordIdentifier = data.Field<string>("MeasurementRecordIdentifier"),
                                   JsonData = data.Field<string>("JsonData"),
                                   IsDeleted = data.Field<bool>("IsDeleted")
                               })
                               .FirstOrDefault();
                return selectedMedication;
            }
            catch (Exception ex)
            {
                MilaBex.Core.HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }
        #endregion
        #region update medicationtaken
        /// <summary>
        /// Overwrites every editable column of the row with the given MedicationTakenId. It stamps
        /// UpdatedDate with local time and GlobalTime with UTC, and returns the affected row count
        /// as text or "Error occurred.". Only UpdatedSource has a null guard. A null in any other
        /// text field throws and yields the error string.
        /// </summary>
        public string UpdateMedicationTaken(MilaBex.Core.Entity.MedicationTaken medicationTaken)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                StringBuilder sbMedicationTaken = new StringBuilder();
                sbMedicationTaken.Append("Update MedicationTaken set ");
                sbMedicationTaken.Append("PatientId = " + medicationTaken.PatientId + ", ");
                sbMedicationTaken.Append("MedicationTakenDate = '" + medicationTaken.MedicationTakenDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sbMedicationTaken.Append("MedicationTakenTime = '" + medicationTaken.MedicationTakenTime.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                sbMedicationTaken.Append("MedicationName = '" + medicationTaken.MedicationName.Replace("'","''") + "', ");
                // Unlike the insert, Strength and Dose are formatted with the user machine culture
                // and written as quoted text.
                sbMedicationTaken.Append("Strength = '" + medicationTaken.Strength.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                sbMedicationTaken.Append("StrengthUnit = '" + medicationTaken.StrengthUnit.Replace("'", "''") + "', ");
                sbMedicationTaken.Append("Dose = '" + medicationTaken.Dose.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                sbMedicationTaken.Append("DoseUnit = '" + medicationTaken.DoseUnit.Replace("'", "''") + "', ");
                sbMedicationTaken.Append("HowTaken = '" + medicationTaken.HowTaken.Replace("'", "''") + "', ");
                sbMedicationTaken.Append("HowOftenTaken = '" + medicationTaken.HowOftenTaken.Replace("'", "''") + "', ");
                sbMedicationTaken.Append("ReasonForTaking = '" + medicationTaken.ReasonForTaking.Replace("'", "''") + "', ");
                sbMedicationTaken.Append("[Note] = '" + medicationTaken.Note.Replace("'", "''") + "', ");
                sbMedicationTaken.Append("UpdatedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                sbMedicationTaken.Append("UpdatedSource = '" + (medicationTaken.UpdatedSource ?? string.Empty).Replace("'", "''") + "',");
                sbMedicationTaken.Append("GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                // Revision is incremented inside the SQL, so it builds on the stored value rather
                // than on the entity's.
                sbMedicationTaken.Append("Revision = Revision + 1 ");
                sbMedicationTaken.Append("where MedicationTakenId = " + medicationTaken.MedicationTakenId);
                int rowsAffected = oConnectionClass.ExecuteNonQuery(sbMedicationTaken.ToString());

                // History is queued only when a row changed and
                // GeneralDeclaration.IsSynchronization is false.
                if (rowsAffected > 0 && !GeneralDeclaration.IsSynchronization)
                    InsertMeasurementHistory(SelectMeasurementsByMeasurementId(medicationTaken.MedicationTakenId));
                return rowsAffected.ToString();
            }
            catch (Exception ex)
            {
                MilaBex.Core.HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return "Error occurred.";
            }
        }
        #endregion
        #region deletemedications
        /// <summary>
        /// Flags each listed Medication as deleted by MedicationId and returns the total number of
        /// rows changed, or 0 on error. An empty list returns 0 and writes neither history nor
        /// reference deletions.
        /// </summary>
        public int DeleteMedicationList(List<MilaBex.Core.Entity.Medication> medicationList)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                int rowsAffected = 0;
                string IsMutipleAssociated = string.Empty;

                foreach (Core.Entity.Medication objMedication in medicationList)
                {
                    StringBuilder sbMedication = new StringBuilder();
                    sbMedication.Append("Update Medication set ");
                    sbMedication.Append("IsDeleted = true, ");
                    sbMedication.Append("UpdatedSource = '" + (objMedication.UpdatedSource ?? string.Empty).Replace("'", "''") + "', ");
                    sbMedication.Append("Revision = Revision + 1, ");
                    sbMedication.Append("RevisionCount = RevisionCount + 1,");
                    // GlobalTime is stored in UTC and DeletedDate in local time. Both are
                    // formatted with the user machine culture.
                    sbMedication.Append("GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                    sbMedication.Append("DeletedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "' ");
                    sbMedication.Append("where MedicationId = "+objMedication.MedicationId);

                    // The counts are summed across items, so a nonzero total means at least one
                    // listed medication was found.
                    rowsAffected = rowsAffected + oConnectionClass.ExecuteNonQuery(sbMedication.ToString());
                }

                // Once any row changed, history is written for every listed medication, including
                // those whose own update matched no row.
                if (rowsAffected > 0)
                {
                    // Insert medication histroy
                    foreach (var item in medicationList)
                    {
                        // History is skipped when the application is in synchronization mode. The
                        // soft delete and the reference removal still happen.
                        if (!GeneralDeclaration.IsSynchronization)
                            InsertMedicationHistory(SelectMedicationByIdForHistory(item.MedicationId));
                    }
                }

                // Each reference object carries only the MedicationId, so references are removed
                // by medication and not by measurement.
                List<MilaBex.Core.Entity.MeasurementMedicationRef> MeasurementMedicationRef = new List<Core.Entity.MeasurementMedicationRef>();
                foreach (Core.Entity.Medication objMedication in medicationList)
                {
                    Core.Entity.MeasurementMedicationRef objMilaBex = new Core.Entity.MeasurementMedicationRef();
                    objMilaBex.MedicationId = objMedication.MedicationId;
                    MeasurementMedicationRef.Add(objMilaBex);
                }
                // References are removed only when at least one medication row was updated.
                if (rowsAffected != 0)
                    DeleteMultipleMeasurementMedicationRefOnMedicationID(MeasurementMedicationRef);

                return rowsAffected;
            }
            catch (Exception ex)
            {
                MilaBex.Core.HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }
        #endregion
        /// <summary>
        /// Removes every Medication_History row for the patient and returns the number deleted. A
        /// result of 0 means either no rows existed or an error was logged.
        /// </summary>
        public int DeletefromMedicationHistoryTable(int patientId)
        {
            try
            {
                ConnectionClass oConnectionClass = new ConnectionClass();
                string query = "DELETE FROM Medication_History where PatientID = " + patientId;
                return oConnectionClass.ExecuteNonQuery(query.ToString());
            }
            catch (Exception ex)
            {
                MilaBex.Core.HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }
    }
}
