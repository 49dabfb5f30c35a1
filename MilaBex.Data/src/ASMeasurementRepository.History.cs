/*
 * Queues activity summaries and their detail records for synchronization, and reads back a
 * patient's non-deleted summaries together with their details. Both insert methods serialize the
 * whole record to JSON and tag it with a table name and the record's PatientID as the user. They
 * then pass it to CommonRepository.InsertSynchronizationQueue. The read method queries
 * ASMeasurements and loads each summary's details through
 * GetAllMeasurementDetailsByASMeasurementMasterId. It then keeps only summaries that have at least
 * one detail.
 */
using System.Data;
using MilaBex.Core;
using MilaBex.Core.Entity;
using static MilaBex.Core.Enums;
using Newtonsoft.Json;
using System.Linq;
using System.Collections.Generic;
using System;


namespace MilaBex.Data
{
    public partial class ASMeasurementRepository
    {
        /// <summary>
        /// A null argument is ignored. This method returns nothing and has no catch, so a failure
        /// in serialization or queueing reaches the caller.
        /// </summary>
        public void InsetASMeasurementDetailHistory(ASMeasurementDetails asDetails)
        {
            if (asDetails != null)
            {
                SynchronizationQueue synchronizationQueue = new SynchronizationQueue();
                // The enum member's name becomes the queued table name, which marks the kind of
                // record stored in RecordData.
                synchronizationQueue.TableName = MedicationTableList.ASMeasurementDetails.ToString();
                synchronizationQueue.UserId = asDetails.PatientID;
                // The whole object is serialized, so every public property of the entity,
                // including any added later, ends up in the queued payload.
                synchronizationQueue.RecordData = JsonConvert.SerializeObject(asDetails);
                CommonRepository.InsertSynchronizationQueue(synchronizationQueue);
            }
        }
        /// <summary>
        /// Add an ASMeasurements record to the synchronization queue
        /// </summary>
        /// <param name="asMeasurements"></param>
        public int InsertIntoASMeasurementsHistory(ASMeasurements asMeasurements)
        {
            try
            {
                if (asMeasurements != null)
                {
                    SynchronizationQueue synchronizationQueue = new SynchronizationQueue();
                    synchronizationQueue.TableName = MedicationTableList.ASMeasurements.ToString();
                    synchronizationQueue.UserId = asMeasurements.PatientID;
                    synchronizationQueue.RecordData = JsonConvert.SerializeObject(asMeasurements);
                    // Passes on the value from InsertSynchronizationQueue. The 0 returned below
                    // also covers a null argument and a caught exception, so callers cannot tell
                    // those cases apart from a 0 result.
                    return CommonRepository.InsertSynchronizationQueue(synchronizationQueue);
                }
                return 0;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
        }

        /// <summary>
        /// A patient with no summaries that have details gets an empty list. Any exception gives
        /// null instead, so callers must handle both results.
        /// </summary>
        public List<ASMeasurements> GetASMeasurementByPatientID(int patientId)
        {
            try
            {
                // connectionClass is a field of the class, so each call replaces the instance that
                // other methods of this class may also use.
                connectionClass = new ConnectionClass();
                // The int patientId is joined straight into the SQL text. Rows flagged IsDeleted
                // are left out.
                string query = "select PatientId, MeasurementDate, DailyCalConsumption,"
                    + "FatBurntGram,FatBurntOunce,"
                        + "SmileLevel,TotalDuration, TotalNormalDuration, "
                        + "TotalIntensiveDuration, TotalSteps, TotalStepsWalked, "
                        + "TotalStepsRun, TotalDistanceKm,TotalNormalDistanceKm,TotalIntensiveDistanceKm,TotalDistanceMiles,TotalNormalDistanceMiles,TotalIntensiveDistanceMiles"
                        + ",StrideWalkCm,StrideRunCm,DeviceId,ASMeasurementID,RevisionCount,GlobalTime,Source from ASMeasurements where PatientId = " + patientId + " And IsDeleted = false ";

                List<ASMeasurements> lstASMeasurement = new List<ASMeasurements>();
                // Only the first table of the returned data set is read.
                DataTable dTable = connectionClass.ExecuteQuery(query).Tables[0];
                if (dTable != null)
                {
                    EnumerableRowCollection<DataRow> dr;
                    dr = dTable.AsEnumerable();

                    // Each row triggers its own detail query by ASMeasurementID, so n summary rows
                    // mean n + 1 database round trips. Columns read as non-nullable types, such as
                    // DailyCalConsumption, throw if the column holds DBNull, and the catch below
                    // then turns the whole call into null.
                    lstASMeasurement = dr.Select(data => new ASMeasurements
                    {
                        ASMeasurementId = data.Field<int>("ASMeasurementID"),
                        PatientID = data.Field<int>("PatientId"),
                        MeasurementDate = data.Field<DateTime>("MeasurementDate"),
                        TotalDuration = data.Field<int?>("TotalDuration"),
                        TotalIntensiveDuration = data.Field<int?>("TotalIntensiveDuration"),
                        TotalNormalDuration = data.Field<int?>("TotalNormalDuration"),
                        TotalSteps = data.Field<int?>("TotalSteps"),
                        TotalStepsRun = data.Field<int?>("TotalStepsRun"),
                        TotalStepsWalked = data.Field<int?>("TotalStepsWalked"),
                        SmileLevel = data.Field<int?>("SmileLevel"),
                        TotalDistanceKm = data.Field<decimal?>("TotalDistanceKm"),
                        TotalNormalDistanceKm = data.Field<decimal?>("TotalNormalDistanceKm"),
                        TotalIntensiveDistanceKm = data.Field<decimal?>("TotalIntensiveDistanceKm"),
                        TotalDistanceMile = data.Field<decimal?>("TotalDistanceMiles"),
                        TotalNormalDistanceMile = data.Field<decimal?>("TotalNormalDistanceMiles"),
                        TotalIntensiveDistanceMile = data.Field<decimal?>("TotalIntensiveDistanceMiles"),
                        StrideWalkCm = data.Field<int?>("StrideWalkCm"),
                        StrideRunCm = data.Field<int?>("StrideRunCm"),
                        DeviceId = data.Field<int?>("DeviceId"),
                        DailyKKcal = data.Field<decimal>("DailyCalConsumption"),
                        FatBurntGram = data.Field<decimal?>("FatBurntGram"),
                        FatBurntOunce = data.Field<decimal?>("FatBurntOunce"),
                        Source = data.Field<string>("Source"),
                        RevisionCount = data.Field<int>("RevisionCount"),
                        GlobalTime = data.Field<DateTime?>("GlobalTime"),
                        ASMeasurementDetails = GetAllMeasurementDetailsByASMeasurementMasterId(data.Field<int>("ASMeasurementID"))
                    }).ToList();

                }
                // Drops summaries whose details are null or empty. For example, three summaries
                // with 2, 0 and null details leave one summary in the result.
                List<ASMeasurements> lstWithDetails = new List<ASMeasurements>();
                foreach (ASMeasurements measurement in lstASMeasurement)
                {
                    if (measurement.ASMeasurementDetails != null && measurement.ASMeasurementDetails.Count > 0)
                        lstWithDetails.Add(measurement);
                }
                return lstWithDetails;
            }
            catch (Exception ex)
            {
                // The failure is written to the application error log before null is returned, so
                // the exception is never rethrown.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);

                return null;
            }
        }



    }
}
