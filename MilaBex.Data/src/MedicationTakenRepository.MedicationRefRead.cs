/*
 * Reads and removes rows of the MeasurementMedicationRef table, which links a medication taken,
 * with its dose, unit and frequency, to one measurement of a device class such as blood pressure,
 * glucose, scale, activity, sleep, pulse oximeter or pulse. Each method builds its SQL text by
 * string concatenation, runs it through a ConnectionClass, and maps the rows of the first returned
 * DataTable to MeasurementMedicationRef or Medication objects with LINQ. Deletion of live rows is
 * soft: the multi-delete method joins measurement ids into a comma list, looks up the matching
 * references through SelectMedicationRefByMeasurementId, flags each row, then reloads it with
 * GetSelectedMedicinesByMedictationRefId to write a history entry. Every public method catches all
 * exceptions, logs them and returns null, 0 or nothing instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MilaBex.Core;
using MilaBex.Core.Entity;
using System.Data;

namespace MilaBex.Data
{
    public partial class MedicationTakenRepository
    {
        #region MedicationTaken Tables Delete Functions

        /// <summary>
        /// This method is used to delete a Set of MeasurementMedicationRef records
        /// </summary>
        public void DeleteMultipleMeasurementMedicationRef(List<MeasurementMedicationRef> measurementMedicationRefDeletedList, MilaBex.Core.Enums.DeviceClassName deviceClassName)
        {
            // The whole delete, history writes included, runs inside one try, so an exception
            // stops the remaining statements but leaves the ones already executed in effect, and
            // the caller only sees a normal return.
            try
            {

                // A new ConnectionClass goes into the shared oConnectionClass field;
                // SelectMedicationRefByMeasurementId and GetSelectedMedicinesByMedictationRefId
                // assign that same field again while this method runs.
                oConnectionClass = new ConnectionClass();
                // First get all MeasurementMedicationRef to be deleted.
                // Next assign all Delete Ids to a Delete string, seperated by comma.
                string MeasurementMedicationDeleteString = string.Empty;
                // i records whether the first id has been written: the first id is stored alone
                // and each later id is appended after a comma, e.g. BP measurement ids 10, 12 and
                // 15 give "10,12,15".
                int i = 0;

                // The id property read for each element depends on deviceClassName, and it must be
                // the same link as the column SelectMedicationRefByMeasurementId filters on for
                // that class, because this string becomes that method's IN list.
                foreach (MeasurementMedicationRef measurementMedicationRef in measurementMedicationRefDeletedList)
                {
                    MeasurementMedicationRef medicationRef = measurementMedicationRef;
                    if (i == 0)
                    {
                        if (deviceClassName == Core.Enums.DeviceClassName.BloodPressureMonitor)
                            MeasurementMedicationDeleteString = medicationRef.BPMeasurementId.ToString();
                        else if (deviceClassName == Core.Enums.DeviceClassName.BloodGlucoseMonitor)
                            MeasurementMedicationDeleteString = medicationRef.GlucoseMeasurementId.ToString();
                        else if (deviceClassName == Core.Enums.DeviceClassName.DiagnosticScaleMonitor)
                            MeasurementMedicationDeleteString = medicationRef.ScaleMeasurementId.ToString();
                        else if (deviceClassName == Core.Enums.DeviceClassName.ActivitySensor)
                            MeasurementMedicationDeleteString = medicationRef.ASMeasurementDetailId.ToString();
                        else if (deviceClassName == Core.Enums.DeviceClassName.Sleep)
                            MeasurementMedicationDeleteString = medicationRef.SleepMasterId.ToString();
                        else if (deviceClassName == Core.Enums.DeviceClassName.PulseOximeter) 
                            MeasurementMedicationDeleteString = medicationRef.POMeasurementID.ToString();
                        else if (deviceClassName == Core.Enums.DeviceClassName.Pulse) 
                            MeasurementMedicationDeleteString = medicationRef.PulseMeasurementID.ToString();

                        // i only moves from 0 to 1 once, so every later element takes the comma
                        // branch below.
                        i = i + 1;
                    }
                    else
                    {
                        // Ids are appended in the order of the input list and duplicates are kept,
                        // which the IN clause tolerates because each table row matches it at most
                        // once.
                        if (deviceClassName == Core.Enums.DeviceClassName.BloodPressureMonitor)
                            MeasurementMedicationDeleteString = MeasurementMedicationDeleteString + "," + medicationRef.BPMeasurementId.ToString();
                        else if (deviceClassName == Core.Enums.DeviceClassName.BloodGlucoseMonitor)
                            MeasurementMedicationDeleteString = MeasurementMedicationDeleteString + "," + medicationRef.GlucoseMeasurementId.ToString();
                        else if (deviceClassName == Core.Enums.DeviceClassName.DiagnosticScaleMonitor)
                            MeasurementMedicationDeleteString = MeasurementMedicationDeleteString + "," + medicationRef.ScaleMeasurementId.ToString();
                        else if (deviceClassName == Core.Enums.DeviceClassName.ActivitySensor)
                            MeasurementMedicationDeleteString = MeasurementMedicationDeleteString + "," + medicationRef.ASMeasurementDetailId.ToString();
                        else if (deviceClassName == Core.Enums.DeviceClassName.Sleep)
                            MeasurementMedicationDeleteString = MeasurementMedicationDeleteString + "," + medicationRef.SleepMasterId.ToString();
                        else if (deviceClassName == Core.Enums.DeviceClassName.PulseOximeter)
                            MeasurementMedicationDeleteString = MeasurementMedicationDeleteString + "," + medicationRef.POMeasurementID.ToString();
                        else if (deviceClassName == Core.Enums.DeviceClassName.Pulse)
                            MeasurementMedicationDeleteString = MeasurementMedicationDeleteString + "," + medicationRef.PulseMeasurementID.ToString();
                    }
                }
                //2.select MeasurementMedicatonRef records to be deleted.
                List<MeasurementMedicationRef> lstMeasurementMedicationRef = new List<MeasurementMedicationRef>();
                // The comma list becomes an IN clause on the column chosen by deviceClassName;
                // only undeleted rows come back, each with just its MeasurementMedicationRefId and
                // Source, which are the two fields the update loop reads.
                lstMeasurementMedicationRef = SelectMedicationRefByMeasurementId(MeasurementMedicationDeleteString, deviceClassName);

                // Each matched row gets its own UPDATE statement, so n references cost n calls to
                // ExecuteNonQuery.
                foreach (MeasurementMedicationRef measurementMedicationRef in lstMeasurementMedicationRef)
                {
                    // UpdatedSource is recomputed from the PC software prefix, the current release
                    // version, the current patient's device id and the row's existing Source, and
                    // is stored on the in-memory object before it is written.
                    MeasurementMedicationRef medicationRef = measurementMedicationRef;
                    StringBuilder medicationDeleteQuery = new StringBuilder();

                    //updated source
                    medicationRef.UpdatedSource = GeneralMethods.UpdateSource(Core.Enums.SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, medicationRef.Source);
                    // Single quotes in UpdatedSource are doubled so the value stays a valid SQL
                    // string literal, and a null value is written as an empty string. The row is
                    // not removed: IsDeleted becomes 1, GlobalTime the current UTC time formatted
                    // with the user's machine culture, and Revision goes up by one.
                    medicationDeleteQuery.Append("Update MeasurementMedicationRef SET UpdatedSource = '" + (medicationRef.UpdatedSource ?? string.Empty).Replace("'", "''") + "',IsDeleted = 1 ,GlobalTime = '"
                        + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "' ,Revision = Revision + 1 WHERE  ");

                    // The key column is MeasurementMedicationId, the same column the select
                    // methods read into MeasurementMedicationRefId.
                    medicationDeleteQuery.Append(" MeasurementMedicationId = " + medicationRef.MeasurementMedicationRefId);
                    oConnectionClass.ExecuteNonQuery(medicationDeleteQuery.ToString());
                }
                // History is written in a second pass after all updates, so each row reloaded by
                // GetSelectedMedicinesByMedictationRefId already shows IsDeleted, the new
                // GlobalTime, the raised Revision and the new UpdatedSource; that reload has no
                // IsDeleted filter, so it still finds the flagged rows.
                foreach (var t in lstMeasurementMedicationRef)
                {
                    // History rows are written only while GeneralDeclaration.IsSynchronization is
                    // false, and the flag is read again for each row.
                    if (!GeneralDeclaration.IsSynchronization) InsertMeasurementMedicationRefHistory(GetSelectedMedicinesByMedictationRefId(t.MeasurementMedicationRefId));

                }
            }
            catch (Exception ex)
            {
                // The exception goes to the application error log file and is not rethrown.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
            }
        }

        #endregion

        #region History table delete function

        /// <summary>
        /// This method is used to delete all records of a patient from medication taken history table.
        /// </summary>
        public int DeletefromMeasurementMedicationRefHistoryTable(int patientId)
        {
            // Unlike the multi-delete above, this removes rows physically, and it removes every
            // history row of the given patient rather than selected ones.
            try
            {
                // A local ConnectionClass is used here, so the shared oConnectionClass field is
                // left unchanged.
                ConnectionClass oConnectionClass = new ConnectionClass();
                StringBuilder medicationDeleteQuery = new StringBuilder();
                // patientId is an int, so the concatenation always yields a numeric literal, e.g.
                // 42 gives "DELETE FROM MeasurementMedicationRef_History where PatientID = 42".
                medicationDeleteQuery.Append("DELETE FROM MeasurementMedicationRef_History where PatientID = " + patientId);
                // The value returned by ExecuteNonQuery is passed straight back to the caller.
                return oConnectionClass.ExecuteNonQuery(medicationDeleteQuery.ToString());
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // A failure is reported only through the log and a return value of 0.
                return 0;
            }
        }
        #endregion

        #region Get MedicationTaken Tables Records Functions

        /// <summary>
        /// This method is used to select a medication reference record by its id, together with the sources of its linked records.
        /// </summary>
        public MeasurementMedicationRef GetSelectedMedicinesByMedictationRefId(int Id)
        {
            // Any exception, including one from a lookup of a linked record below, lands in the
            // catch, which returns null rather than a partly filled object.
            try
            {
                oConnectionClass = new ConnectionClass();
                // There is no IsDeleted filter, so soft-deleted rows are found as well, which the
                // multi-delete relies on when it reloads the rows it has just flagged; Id is an
                // int, so it always enters the query as a number.
                string MeasurementMedicationQuery = "SELECT * FROM MeasurementMedicationRef where MeasurementMedicationId = " + Id;
                DataTable dtMeasurementMedicationDetails = new DataTable();
                // Tables[0] is the first result table; a query that finds no row gives an empty
                // table and, below, a null return.
                dtMeasurementMedicationDetails = oConnectionClass.ExecuteQuery(MeasurementMedicationQuery).Tables[0];
                var selectedMeasurementMedication =
                                   from medicationdata in dtMeasurementMedicationDetails.AsEnumerable()
                                   select new MeasurementMedicationRef()
                                   {
                                       // Field<int>, Field<decimal>, Field<bool> and
                                       // Field<DateTime> throw on DBNull, while the Int32? and
                                       // DateTime? reads turn DBNull into null; so any device link
                                       // may be empty, but MedicationId, PatientID, Dose,
                                       // CreatedDate, Revision, IsDeleted, RevisionCount and
                                       // IsNewRecord must hold values.
                                       MeasurementMedicationRefId = medicationdata.Field<int>("MeasurementMedicationId"),
                                       MedicationId = medicationdata.Field<int>("MedicationId"),
                                       GlucoseMeasurementId = medicationdata.Field<Int32?>("GlucoseMeasurementId"),
                                       BPMeasurementId = medicationdata.Field<Int32?>("MeasurementID"),
                                       ScaleMeasurementId = medicationdata.Field<Int32?>("ScaleMeasurementID"),
                                       ASMeasurementDetailId = medicationdata.Field<Int32?>("ASMeasurementDetailID"),
                                       SleepMasterId = medicationdata.Field<Int32?>("SleepMasterId"),
                                       POMeasurementID = medicationdata.Field<Int32?>("POMeasurementID"),
                                       PulseMeasurementID = medicationdata.Field<Int32?>("PulseMeasurementID"),
                                       PatientId = medicationdata.Field<Int32>("PatientID"),
                                       Dose = medicationdata.Field<Decimal>("Dose"),
                                       DoseUnit = medicationdata.Field<string>("DoseUnit"),
                                       HowOftenTaken = medicationdata.Field<string>("HowOftenTaken"),
                                       CreatedDate = medicationdata.Field<DateTime>("CreatedDate"),
                                       UpdatedDate = medicationdata.Field<DateTime?>("UpdatedDate"),
                                       Revision = HelperMethods.ConvertToInt(medicationdata.Field<int>("Revision")),
                                       DeletedDate = medicationdata.Field<DateTime?>("DeletedDate"),
                                       IsDeleted = medicationdata.Field<bool>("IsDeleted"),
                                       RevisionCount = medicationdata.Field<int>("RevisionCount"),
                                       GlobalTime = medicationdata.Field<DateTime?>("GlobalTime"),
                                       IsNewRecord = medicationdata.Field<bool>("IsNewRecord"),
                                       Source = medicationdata.Field<string>("Source"),
                                       UpdatedSource = medicationdata.Field<string>("UpdatedSource")
                                   };

                // FirstOrDefault yields the first mapped row, or null when no row has this id, and
                // that null is what the method returns.
                MeasurementMedicationRef medicationRefList = selectedMeasurementMedication.FirstOrDefault();

                if (medicationRefList != null)
                {
                    // The Source of the referenced medication is copied into
                    // MedicationRecordSource for every row that is found.
                    medicationRefList.MedicationRecordSource = SelectMedicationByIdForHistory(medicationRefList.MedicationId).Source;

                    // Each device link that has a value triggers one more lookup in that device's
                    // repository, and only the Source of the result is kept in the matching
                    // RecordSource property; a row linked to one measurement therefore costs two
                    // extra lookups, one for the medication and one for the measurement.
                    if (medicationRefList.GlucoseMeasurementId.HasValue)
                    {
                        GlucoseMeasurementRepository bgMRepository = new GlucoseMeasurementRepository();
                        medicationRefList.GlucoseMeasurementRecordSource = bgMRepository.GetGlucoseMeasurementById(medicationRefList.GlucoseMeasurementId.Value).Source;

                    }
                    if (medicationRefList.BPMeasurementId.HasValue)
                    {
                        MeasurementsRepository MRepository = new MeasurementsRepository();
                        medicationRefList.BPMeasurementsRecordSource = MRepository.SelectMeasurementsByMeasurementId(medicationRefList.BPMeasurementId.Value).Source;
                    }
                    if (medicationRefList.ScaleMeasurementId.HasValue)
                    {
                        ScaleMeasurementRepository sCMRepository = new ScaleMeasurementRepository();
                        medicationRefList.ScaleMeasurementRecordSource = sCMRepository.GetScaleMeasurementById(medicationRefList.ScaleMeasurementId.Value).Source;
                    }
                    if (medicationRefList.ASMeasurementDetailId.HasValue)
                    {
                        ASMeasurementRepository aSMRepository = new ASMeasurementRepository();
                        medicationRefList.ASMeasurementDetailsRecordSource = aSMRepository.SelectASMeasurementsDetailsById(medicationRefList.ASMeasurementDetailId.Value).Source;
                    }
                    if (medicationRefList.SleepMasterId.HasValue)
                    {
                        SleepMeasurementRepository sleepRepository = new SleepMeasurementRepository();
                        medicationRefList.SleepMasterRecordSource = sleepRepository.SelectMeasurementsByMeasurementId(medicationRefList.SleepMasterId.Value).Source;
                    }
                    if (medicationRefList.POMeasurementID.HasValue)
                    {
                        PulseOximeterRepository pulseRepository = new PulseOximeterRepository();
                        // The pulse oximeter and pulse repositories return a sequence, and the
                        // Source of its first element is taken.
                        medicationRefList.POMeasurementRecordSource = pulseRepository.SelectPulseOximeter(medicationRefList.POMeasurementID.Value).FirstOrDefault().Source;
                    }
                    if (medicationRefList.PulseMeasurementID.HasValue)
                    {
                        PulseRepository pulseRepository = new PulseRepository();
                        medicationRefList.PulseMeasurementRecordSource = pulseRepository.SelectPulse(medicationRefList.PulseMeasurementID.Value).FirstOrDefault().Source;
                    }
                    if (medicationRefList.TemperatureMeasurementID.HasValue)
                    {
                        TemperatureRepository pulseRepository = new TemperatureRepository();
                        medicationRefList.TemperatureMeasurementRecordSource = pulseRepository.SelectTemperatureMeasurementsByTemperatureMeasurementID(medicationRefList.TemperatureMeasurementID.Value).Source;
                    }
                }

                // The returned object combines the stored row with the Sources of the records it
                // links to.
                return medicationRefList;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // Callers get null both here and when no row has the id, so the two cases look the
                // same to them.
                return null;
            }

        }

        /// <summary>
        /// This method is used to select all medication reference record which are not deleted.
        /// </summary>
        public List<MeasurementMedicationRef> GetSelectedMedicinesByPatientID(int patientId, MilaBex.Core.Enums.DeviceClassName deviceClassName)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                // Only undeleted rows and only the listed columns are read, so
                // MeasurementMedicationRefId, SleepMasterId, the dates and the revision fields
                // keep their defaults in the returned objects.
                string MeasurementMedicationQuery = "SELECT MedicationId,HowOftenTaken,Dose,DoseUnit,GlucoseMeasurementId,MeasurementID,ScaleMeasurementID,ASMeasurementDetailID,POMeasurementID,PulseMeasurementID,PatientID,Source FROM MeasurementMedicationRef where IsDeleted = 0";
                // The device class picks which link column must be non-null, e.g.
                // BloodGlucoseMonitor keeps only rows with a GlucoseMeasurementId; a class without
                // a branch here adds no such filter, so every undeleted row of the patient is
                // returned.
                if (deviceClassName == Core.Enums.DeviceClassName.BloodGlucoseMonitor)
                {
                    MeasurementMedicationQuery = MeasurementMedicationQuery + " and GlucoseMeasurementId IS NOT NULL";
                }
                else if (deviceClassName == Core.Enums.DeviceClassName.BloodPressureMonitor)
                {
                    MeasurementMedicationQuery = MeasurementMedicationQuery + " and MeasurementID IS NOT NULL";
                }
                else if (deviceClassName == Core.Enums.DeviceClassName.DiagnosticScaleMonitor)
                {
                    MeasurementMedicationQuery = MeasurementMedicationQuery + " and ScaleMeasurementID IS NOT NULL";
                }
                else if (deviceClassName == Core.Enums.DeviceClassName.ActivitySensor)
                {
                    MeasurementMedicationQuery = MeasurementMedicationQuery + " and ASMeasurementDetailID IS NOT NULL";
                }
                else if (deviceClassName == Core.Enums.DeviceClassName.PulseOximeter)
                {
                    MeasurementMedicationQuery = MeasurementMedicationQuery + " and POMeasurementID IS NOT NULL";
                }
                else if (deviceClassName == Core.Enums.DeviceClassName.Pulse)
                {
                    MeasurementMedicationQuery = MeasurementMedicationQuery + " and PulseMeasurementID IS NOT NULL";
                }
                // The patient filter is appended last, after the optional device filter, and both
                // are joined to the IsDeleted test with AND.
                MeasurementMedicationQuery = MeasurementMedicationQuery + " and PatientId=" + patientId;

                DataTable dtMeasurementMedicationDetails = new DataTable();
                // For BloodPressureMonitor and patient 42 the text ends "where IsDeleted = 0 and
                // MeasurementID IS NOT NULL and PatientId=42".
                dtMeasurementMedicationDetails = oConnectionClass.ExecuteQuery(MeasurementMedicationQuery).Tables[0];

                var selectedMeasurementMedication =
                                   from medicationdata in dtMeasurementMedicationDetails.AsEnumerable()
                                   select new MeasurementMedicationRef()
                                   {
                                       MedicationId = medicationdata.Field<int>("MedicationId"),
                                       HowOftenTaken = medicationdata.Field<string>("HowOftenTaken"),
                                       Dose = medicationdata.Field<Decimal>("Dose"),
                                       DoseDisplayValueOnly = medicationdata.Field<Decimal>("Dose") > 0 ? medicationdata.Field<Decimal>("Dose").ToString() : string.Empty,
                                       DoseUnit = medicationdata.Field<string>("DoseUnit"),
                                       GlucoseMeasurementId = medicationdata.Field<Int32?>("GlucoseMeasurementId"),
                                       BPMeasurementId = medicationdata.Field<Int32?>("MeasurementID"),
                                       ScaleMeasurementId = medicationdata.Field<Int32?>("ScaleMeasurementID"),
                                       ASMeasurementDetailId = medicationdata.Field<Int32?>("ASMeasurementDetailID"),
                                       POMeasurementID = medicationdata.Field<Int32?>("POMeasurementID"),
                                       PulseMeasurementID = medicationdata.Field<Int32?>("PulseMeasurementID"),
                                       PatientId = medicationdata.Field<Int32>("PatientID"),
                                       Source = medicationdata.Field<string>("Source")
                                   };
                // ToList runs the projection over the DataTable at once, so the caller receives a
                // filled list, and null only when the query or the mapping threw.
                return selectedMeasurementMedication.ToList<MeasurementMedicationRef>();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// This method returns medication list based on their measurement id
        /// </summary>
        public List<Medication> SelectMedicationByMeasurementId(int MeasurementId, Core.Enums.DeviceClassName deviceClassName)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                // The outer query returns medications, not references: the subquery collects
                // distinct MedicationIds of undeleted references, and the branch below narrows it
                // to those linked to MeasurementId; the subquery's opening parenthesis is closed
                // after the branches.
                string selectMedicationQuery = "SELECT MedicationId, MedicationName FROM Medication where MedicationId in (SELECT DISTINCT(MedicationId) FROM MeasurementMedicationRef WHERE (IsDeleted = 0)";
                // BloodPressureMonitor with MeasurementId 7, for instance, ends the subquery with
                // "WHERE (IsDeleted = 0) and MeasurementID = 7)".
                if (deviceClassName == Core.Enums.DeviceClassName.BloodGlucoseMonitor)
                {
                    selectMedicationQuery = selectMedicationQuery + " and GlucoseMeasurementId = " + MeasurementId;
                }
                else if (deviceClassName == Core.Enums.DeviceClassName.BloodPressureMonitor)
                {
                    selectMedicationQuery = selectMedicationQuery + " and MeasurementID = " + MeasurementId ;
                }
                else if (deviceClassName == Core.Enums.DeviceClassName.DiagnosticScaleMonitor)
                {
                    selectMedicationQuery = selectMedicationQuery + " and ScaleMeasurementID = " + MeasurementId;
                }
                else if (deviceClassName == Core.Enums.DeviceClassName.ActivitySensor)
                {
                    selectMedicationQuery = selectMedicationQuery + " and ASMeasurementDetailID = " + MeasurementId;
                }
                else if (deviceClassName == Core.Enums.DeviceClassName.Sleep)
                {
                    selectMedicationQuery = selectMedicationQuery + " and SleepMasterId = " + MeasurementId;
                }
                else if (deviceClassName == Core.Enums.DeviceClassName.PulseOximeter)
                {
                    selectMedicationQuery = selectMedicationQuery + " and POMeasurementID = " + MeasurementId;
                }
                else if (deviceClassName == Core.Enums.DeviceClassName.Pulse)
                {
                    selectMedicationQuery = selectMedicationQuery + " and PulseMeasurementID = " + MeasurementId;
                }
                // With a device class that has no branch, the subquery keeps only the IsDeleted =
                // 0 test, so the result is every medication referenced by any undeleted row.
                selectMedicationQuery = selectMedicationQuery + ")";

                DataTable dtMeasurementMedicationDetails = new DataTable();
                dtMeasurementMedicationDetails = oConnectionClass.ExecuteQuery(selectMedicationQuery).Tables[0];
                var selectedMedicationDetails =
                                    from medication in dtMeasurementMedicationDetails.AsEnumerable()
                                    select new Medication()
                                    {
                                        MedicationName = medication.Field<String>("MedicationName"),
                                        MedicationId = medication.Field<int>("MedicationId")
                                    };
                // Only MedicationId and MedicationName are set on each Medication, and the outer
                // query does not test Medication.IsDeleted.
                return selectedMedicationDetails.ToList<Medication>();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// This method returns List of MEasurementMedicationRef based on their measurement id
        /// </summary>
        public List<MeasurementMedicationRef> SelectMedicationRefByMeasurementId(string MeasurementId, Core.Enums.DeviceClassName deviceClassName)
        {
            try
            {
                // The id list is spliced into the SQL text, so it is checked by IsSafeIdList
                // first; a list with any other character, or containing "--", makes the method
                // return null without running a query.
                if (!IsSafeIdList(MeasurementId))
                    return null;

                oConnectionClass = new ConnectionClass();
                string selectMedicationQuery = "SELECT * FROM MeasurementMedicationRef where IsDeleted = 0  ";
                // Every branch opens an IN list with "in ( " that the parenthesis appended after
                // the chain closes, e.g. Pulse with "4,9" gives "IsDeleted = 0 and
                // PulseMeasurementID in ( 4,9)".
                if (deviceClassName == Core.Enums.DeviceClassName.BloodGlucoseMonitor)
                {
                    selectMedicationQuery = selectMedicationQuery + " and GlucoseMeasurementId in ( " + MeasurementId;
                }
                else if (deviceClassName == Core.Enums.DeviceClassName.BloodPressureMonitor)
                {
                    selectMedicationQuery = selectMedicationQuery + " and MeasurementID in ( " + MeasurementId;
                }
                else if (deviceClassName == Core.Enums.DeviceClassName.DiagnosticScaleMonitor)
                {
                    selectMedicationQuery = selectMedicationQuery + " and ScaleMeasurementID in ( " + MeasurementId;
                }
                else if (deviceClassName == Core.Enums.DeviceClassName.ActivitySensor)
                {
                    selectMedicationQuery = selectMedicationQuery + " and ASMeasurementDetailID in ( " + MeasurementId;
                }
                else if (deviceClassName == Core.Enums.DeviceClassName.Sleep)
                {
                    selectMedicationQuery = selectMedicationQuery + " and SleepMasterId in ( " + MeasurementId;
                }
                else if (deviceClassName == Core.Enums.DeviceClassName.PulseOximeter)
                {
                    selectMedicationQuery = selectMedicationQuery + " and POMeasurementID in ( " + MeasurementId;
                }
                else if (deviceClassName == Core.Enums.DeviceClassName.Pulse)
                {
                    selectMedicationQuery = selectMedicationQuery + " and PulseMeasurementID in ( " + MeasurementId;
                }
                selectMedicationQuery = selectMedicationQuery + ")";

                DataTable dtMeasurementMedicationDetails = new DataTable();
                dtMeasurementMedicationDetails = oConnectionClass.ExecuteQuery(selectMedicationQuery).Tables[0];
                var selectedMedicationDetails =
                                    from medication in dtMeasurementMedicationDetails.AsEnumerable()
                                    select new MeasurementMedicationRef()
                                    {
                                        // Only the key and Source are mapped, the two fields
                                        // DeleteMultipleMeasurementMedicationRef reads from these
                                        // results.
                                        MeasurementMedicationRefId = medication.Field<int>("MeasurementMedicationId"),
                                        Source = medication.Field<string>("Source")
                                    };
                return selectedMedicationDetails.ToList<MeasurementMedicationRef>();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// This method returns medication list based on the measurement medication reference id
        /// </summary>
        public List<MeasurementMedicationRef> SelectMedicationByMedicationRefId(int measurementMedicationId)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                // The id is an int, so the WHERE clause is always numeric; the returned list is
                // empty when the row does not exist or is flagged deleted.
                string selectMedicationQuery = "SELECT MedicationId,HowOftenTaken,Dose,DoseUnit,Source FROM MEasurementMedicationRef WHERE MeasurementMedicationId = " + measurementMedicationId.ToString() + " AND IsDeleted = 0";
                DataTable dtMeasurementMedicationDetails = new DataTable();
                dtMeasurementMedicationDetails = oConnectionClass.ExecuteQuery(selectMedicationQuery).Tables[0];
                var selectedMedicationDetails =
                                    from medication in dtMeasurementMedicationDetails.AsEnumerable()
                                    select new MeasurementMedicationRef()
                                    {
                                        // Only the medication, frequency, dose, unit and Source
                                        // are filled; MeasurementMedicationRefId and the device
                                        // links keep their defaults.
                                        MedicationId = medication.Field<int>("MedicationId"),
                                        HowOftenTaken = medication.Field<string>("HowOftenTaken"),
                                        Dose = medication.Field<decimal>("Dose"),
                                        DoseUnit = medication.Field<string>("DoseUnit"),
                                        Source = medication.Field<string>("Source")
                                    };
                return selectedMedicationDetails.ToList<MeasurementMedicationRef>();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// This method returns measurement medication references based on a comma separated list of medication ids
        /// </summary>
        public List<MeasurementMedicationRef> SelectMEasurementMedicationRefByMedicationId(string medicationId)
        {
            try
            {
                // medicationId is a comma separated list such as "3,7" that is checked by
                // IsSafeIdList before being spliced into the IN clause; a failed check returns
                // null.
                if (!IsSafeIdList(medicationId))
                    return null;

                oConnectionClass = new ConnectionClass();
                // "3,7" gives "WHERE MedicationId in ( 3,7 ) AND IsDeleted = 0", which returns
                // every undeleted reference to medication 3 or 7.
                string selectMedicationQuery = "SELECT * FROM MEasurementMedicationRef WHERE MedicationId in ( " + medicationId + " ) AND IsDeleted = 0";
                DataTable dtMeasurementMedicationDetails = new DataTable();
                dtMeasurementMedicationDetails = oConnectionClass.ExecuteQuery(selectMedicationQuery).Tables[0];
                var selectedMedicationDetails =
                                    from medication in dtMeasurementMedicationDetails.AsEnumerable()
                                    select new MeasurementMedicationRef()
                                    {
                                        // Both Source and UpdatedSource are mapped here, together
                                        // with the key, medication and dose fields, while the
                                        // device links stay unset.
                                        MeasurementMedicationRefId = medication.Field<int>("MeasurementMedicationId"),
                                        MedicationId = medication.Field<int>("MedicationId"),
                                        HowOftenTaken = medication.Field<string>("HowOftenTaken"),
                                        Dose = medication.Field<Decimal>("Dose"),
                                        DoseUnit = medication.Field<string>("DoseUnit"),
                                        Source = medication.Field<string>("Source"),
                                        UpdatedSource = medication.Field<string>("UpdatedSource")

                                    };
                return selectedMedicationDetails.ToList<MeasurementMedicationRef>();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// This method is used to select all measurement medication ref records which are not deleted
        /// </summary>
        public List<MeasurementMedicationRef> SelectMeasurementMedicationRefs()
        {
            try
            {
                // A local connection is used, as in the history delete, so the shared field is not
                // reassigned.
                ConnectionClass oConnectionClass = new ConnectionClass();
                // The inner join keeps only references whose medication row exists and is not
                // deleted, and there is no patient filter, so rows for all patients come back,
                // each with its MedicationName.
                string selectMeasurementMedicationRefQuery = "SELECT MeasurementMedicationRef.MedicationId, Medication.MedicationName, MeasurementMedicationRef.GlucoseMeasurementId, MeasurementMedicationRef.MeasurementID,MeasurementMedicationRef.ScaleMeasurementID, MeasurementMedicationRef.ASMeasurementDetailID,MeasurementMedicationRef.SleepMasterId,MeasurementMedicationRef.POMeasurementID,MeasurementMedicationRef.PulseMeasurementID,  MeasurementMedicationRef.PatientId, MeasurementMedicationRef.HowOftenTaken,MeasurementMedicationRef.Dose, MeasurementMedicationRef.DoseUnit FROM (MeasurementMedicationRef INNER JOIN Medication ON MeasurementMedicationRef.MedicationId = Medication.MedicationId) WHERE (MeasurementMedicationRef.IsDeleted = 0 AND Medication.IsDeleted = 0)";
                DataTable measurementMedicationRefInfo = new DataTable();
                measurementMedicationRefInfo = oConnectionClass.ExecuteQuery(selectMeasurementMedicationRefQuery).Tables[0];
                var retrivedMeasurementMedicationRef = from measurementMedicationRefData in measurementMedicationRefInfo.AsEnumerable()
                                                       select new MeasurementMedicationRef()
                                                       {
                                                           // The mapping follows
                                                           // GetSelectedMedicinesByPatientID, including the
                                                           // rule that leaves DoseDisplayValueOnly blank for a
                                                           // dose of zero or less, but adds SleepMasterId and
                                                           // MedicationName and leaves Source unset.
                                                           MedicationId = measurementMedicationRefData.Field<int>("MedicationId"),
                                                           PatientId = measurementMedicationRefData.Field<Int32>("PatientId"),
                                                           MedicationName = measurementMedicationRefData.Field<string>("MedicationName"),
                                                           BPMeasurementId = measurementMedicationRefData.Field<Int32?>("MeasurementID"),
                                                           GlucoseMeasurementId = measurementMedicationRefData.Field<Int32?>("GlucoseMeasurementId"),
                                                           ScaleMeasurementId = measurementMedicationRefData.Field<Int32?>("ScaleMeasurementID"),
                                                           ASMeasurementDetailId = measurementMedicationRefData.Field<Int32?>("ASMeasurementDetailID"),
                                                           SleepMasterId = measurementMedicationRefData.Field<Int32?>("SleepMasterId"),
                                                           POMeasurementID = measurementMedicationRefData.Field<Int32?>("POMeasurementID"),
                                                           PulseMeasurementID = measurementMedicationRefData.Field<Int32?>("PulseMeasurementID"),
                                                           HowOftenTaken = measurementMedicationRefData.Field<string>("HowOftenTaken"),
                                                           Dose = measurementMedicationRefData.Field<Decimal>("Dose"),
                                                           DoseDisplayValueOnly = measurementMedicationRefData.Field<Decimal>("Dose") > 0 ? measurementMedicationRefData.Field<Decimal>("Dose").ToString() : string.Empty,
                                                           DoseUnit = measurementMedicationRefData.Field<string>("DoseUnit")
                                                       };

                return retrivedMeasurementMedicationRef.ToList<MeasurementMedicationRef>();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Checks that a comma separated id list holds nothing but numbers, so it can be placed in an IN clause.
        /// </summary>
        private static bool IsSafeIdList(string idList)
        {
            // Every character must be a digit, comma, minus sign or whitespace, and the text may
            // not contain "--", which would start an SQL comment; e.g. "12, 15,-3" passes while
            // "1;DROP" and "4--" fail. Null passes through the first test, and an empty string
            // passes because All over no characters is true.
            return idList == null
                || (idList.All(ch => char.IsDigit(ch) || ch == ',' || ch == '-' || char.IsWhiteSpace(ch)) && !idList.Contains("--"));
        }
    }
}
