/*
 * Reads activity-sensor measurements and their detail entries from the local database and turns
 * the rows into ASMeasurements and ASMeasurementDetails objects. GetAllActivitySensorMeasurements
 * loads the non-deleted master rows newest first and fills each one's detail list through
 * GetAllMeasurementDetailsByASMeasurementMasterId. The two synchronization selectors read a
 * patient's history tables with every column, including the revision and new or deleted flags.
 * They then set a device name on each row from the activity-sensor devices that UserRepository
 * returns. getDetailsASRecords returns one measurement's non-deleted details for the patient held
 * in GeneralDeclaration.currentPatientDetails, sorted by date and then time. The other three
 * methods log any exception and return null, while getDetailsASRecords lets its exceptions reach
 * the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MilaBex.Core;
using MilaBex.Core.Entity;
using System.Data;


namespace MilaBex.Data
{
    public partial class ASMeasurementRepository
    {
        /// <summary>
        /// Returns the non-deleted master measurements, newest first, each with its detail list
        /// filled in. On any failure it returns null after logging, so callers must tell null apart
        /// from an empty list, which means no rows matched.
        /// </summary>
        public List<ASMeasurements> GetAllActivitySensorMeasurements()
        {
            try
            {
                // connectionClass is not declared in this method, so this assigns a member outside
                // it that stays set after the call; the other methods here create their own local
                // instead.
                connectionClass = new ConnectionClass();

                string selectASMeasurement = "select ASMeasurementID, PatientId, MeasurementDate, TotalDuration, TotalNormalDuration, TotalIntensiveDuration, " +
                    "TotalSteps, TotalStepsWalked, TotalStepsRun, SmileLevel, TotalDistanceKm, TotalNormalDistanceKm, TotalIntensiveDistanceKm, " +
                     "TotalDistanceMiles, TotalNormalDistanceMiles, TotalIntensiveDistanceMiles,StrideWalkCm, StrideRunCm,RevisionCount,GlobalTime," +
                     "DeviceId,Source from ASMeasurements where IsDeleted = false order by MeasurementDate desc";

                // Only the first table of the returned result set is read.
                DataTable dtUser = connectionClass.ExecuteQuery(selectASMeasurement).Tables[0];
                // The select is lazy: the row casts and the per-row detail lookup run only when
                // ToList is called below, which is still inside the try. The LINQ orderby repeats
                // the SQL's descending date order, so the list stays newest first whatever order
                // the rows arrive in.
                var measurement = from data in dtUser.AsEnumerable()
                                  orderby data.Field<DateTime>("MeasurementDate") descending
                                  select new ASMeasurements
                                  {
                                      // Field<int> and Field<DateTime> throw on DBNull, so
                                      // ASMeasurementID, PatientId, MeasurementDate and
                                      // RevisionCount must be non-null. The nullable targets turn
                                      // DBNull into null. For example, one row with a null
                                      // RevisionCount throws, the catch runs, and the whole call
                                      // returns null instead of a shorter list.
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
                                      Source = data.Field<string>("Source"),
                                      RevisionCount = data.Field<int>("RevisionCount"),
                                      GlobalTime = data.Field<DateTime?>("GlobalTime"),

                                      ASMeasurementDetails = GetAllMeasurementDetailsByASMeasurementMasterId(data.Field<int>("ASMeasurementID"))
                                  };
                // Materializing here runs every row conversion and every detail lookup, one lookup
                // per master row, so any exception from them is raised at this point and handled
                // by the catch.
                return measurement.ToList();


            }
            catch (Exception ex)
            {
                // The error is written to the application log file named in GeneralDeclaration
                // before null is returned.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// Select measurements for sync
        /// </summary>
        /// <param name="patientId"></param>
        /// <returns></returns>
        public List<ASMeasurements> SelectASMeasurementsforsynchronization(int patientId)
        {
            // The device list is fetched before the try block. An exception from GetAllDevices is
            // therefore not logged here and propagates to the caller.
            var userRepository = new UserRepository();
            // Keeps only the devices whose class id equals the ActivitySensor enum value.
            List<Devices> activitySensorDeviceList = userRepository.GetAllDevices().Where(t => t.DeviceClassId == (int)Enums.DeviceClassName.ActivitySensor && t.DeviceClassId != null).ToList(); //get device list which  class id =4
            try
            {
                ConnectionClass connectionClass = new ConnectionClass();
                // This query has no IsDeleted filter, so deleted history rows are returned too,
                // each carrying its IsDeleted flag.
                string selectASMeasurementHistory = "SELECT * FROM ASMeasurements_History where PatientId= " + patientId;

                DataTable dtUser = connectionClass.ExecuteQuery(selectASMeasurementHistory).Tables[0];


                // Unlike the master read, the distance, stride, calorie and fat columns use
                // non-nullable Field<T>. A DBNull in any of them throws, and the method returns
                // null. No ordering is applied, so rows keep the order the query yields.
                var aSMeasurements = (from data in dtUser.AsEnumerable()

                                      select new ASMeasurements
                                      {
                                          // Revision passes the int read from the Revision column
                                          // through HelperMethods.ConvertToInt. RevisionCount,
                                          // IsNewRecord and IsDeleted are copied straight from the
                                          // history row.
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
                                          RevisionCount = data.Field<int>("RevisionCount"),
                                          GlobalTime = data.Field<DateTime?>("GlobalTime"),
                                          CreatedDate = data.Field<DateTime>("CreatedDate"),
                                          TotalDistanceKm = data.Field<decimal>("TotalDistanceKm"),
                                          TotalNormalDistanceKm = data.Field<decimal>("TotalNormalDistanceKm"),
                                          TotalIntensiveDistanceKm = data.Field<decimal>("TotalIntensiveDistanceKm"),
                                          TotalDistanceMile = data.Field<decimal>("TotalDistanceMiles"),
                                          TotalNormalDistanceMile = data.Field<decimal>("TotalNormalDistanceMiles"),
                                          TotalIntensiveDistanceMile = data.Field<decimal>("TotalIntensiveDistanceMiles"),
                                          StrideWalkCm = data.Field<int>("StrideWalkCm"),
                                          StrideRunCm = data.Field<int>("StrideRunCm"),
                                          DeviceId = data.Field<int?>("DeviceId"),
                                          DailyCalConsumption = Convert.ToDecimal(data.Field<decimal>("DailyCalConsumption")),
                                          FatBurntGram = data.Field<decimal>("FatBurntGram"),
                                          FatBurntOunce = data.Field<decimal>("FatBurntOunce"),
                                          UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                                          DeletedDate = data.Field<DateTime?>("DeletedDate"),
                                          Revision = HelperMethods.ConvertToInt(data.Field<int>("Revision")),
                                          IsNewRecord = data.Field<bool>("IsNewRecord"),
                                          IsDeleted = data.Field<bool>("IsDeleted"),
                                          Source = data.Field<string>("Source"),

                                      }).ToList();
                // Every row gets the same name, that of the first device in the filtered list,
                // whatever its own DeviceId. If no activity-sensor device exists, FirstOrDefault
                // yields null and DeviceName is null on every row.
                foreach (var data in aSMeasurements)
                {
                    data.DeviceName = (activitySensorDeviceList.Select(t => t.DeviceName)).FirstOrDefault();
                }
                // A patient with no history rows gets an empty list, not null.
                return aSMeasurements;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// Detail-level counterpart of SelectASMeasurementsforsynchronization. It reads
        /// ASMeasurementDetails_History for one patient and has the same device lookup before the
        /// try, the same device-name stamping and the same log-and-return-null handling.
        /// </summary>
        public List<ASMeasurementDetails> SelectASDetailsforsynchronization(int patientId)
        {
            var userRepository = new UserRepository();
            // As in the method above, a failure while fetching devices is outside the try and
            // reaches the caller unlogged.
            List<Devices> activitySensorDeviceList = userRepository.GetAllDevices().Where(t => t.DeviceClassId == (int)Enums.DeviceClassName.ActivitySensor && t.DeviceClassId != null).ToList(); //get device list which  class id =4
            try
            {
                ConnectionClass connectionClass = new ConnectionClass();
                // Every column is selected and deleted rows are included, so IsDeleted and
                // IsNewRecord come back exactly as stored in the history table.
                string selectactivityMeasurement = "SELECT * FROM ASMeasurementDetails_History where PatientId= " + patientId;

                DataTable dtUser = connectionClass.ExecuteQuery(selectactivityMeasurement).Tables[0];
                // Non-nullable reads such as IncludeInGraph, IsAddedManually, IsUpdatedManually,
                // RevisionCount and CreatedDate throw on DBNull. One such row makes the whole
                // method return null.
                var activitySensorDetails = (from data in dtUser.AsEnumerable()
                                             select new ASMeasurementDetails
                                             {
                                                 // MeasurementTime and MeasurementTimeWithDate are
                                                 // both filled from the same MeasurementTime column,
                                                 // so they always hold the same nullable value here.
                                                 ASMeasurementDetailID = data.Field<int>("ASMeasurementDetailID"),
                                                 ASMeasurementId = data.Field<int>("ASMeasurementID"),
                                                 PatientID = data.Field<int>("PatientId"),
                                                 MeasurementDate = data.Field<DateTime>("MeasurementDate"),
                                                 MeasurementTime = data.Field<DateTime?>("MeasurementTime"),

                                                 MeasurementTimeWithDate = data.Field<DateTime?>("MeasurementTime"),

                                                 NormalDuration = data.Field<int?>("NormalDuration"),
                                                 IntensiveDuration = data.Field<int?>("IntensiveDuration"),
                                                 IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                                                 IsAddedManually = data.Field<bool>("IsAddedManually"),
                                                 IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                                                 StepWalked = data.Field<int?>("StepWalked"),
                                                 StepRun = data.Field<int?>("StepRun"),
                                                 DeviceId = data.Field<int?>("DeviceId"),
                                                 RevisionCount = data.Field<int>("RevisionCount"),
                                                 GlobalTime = data.Field<DateTime?>("GlobalTime"),
                                                 Comment = data.Field<string>("Comment"),
                                                 CreatedDate = data.Field<DateTime>("CreatedDate"),
                                                 Revision = HelperMethods.ConvertToInt(data.Field<int>("Revision")),
                                                 IsNewRecord = data.Field<bool>("IsNewRecord"),
                                                 IsDeleted = data.Field<bool>("IsDeleted"),
                                                 Source = data.Field<string>("Source"),
                                             }).ToList();

                // As in the master method, every detail row gets the first activity-sensor
                // device's name, or null when the filtered list is empty.
                foreach (var data in activitySensorDetails)
                {
                    data.DeviceName = (activitySensorDeviceList.Select(t => t.DeviceName)).FirstOrDefault();
                }
                // An empty list is returned when the patient has no detail history.
                return activitySensorDetails;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// To get Activity Sensor Details data from local database based on ASMeasurementID
        /// </summary>
        /// <param name="ASMeasurementID"></param>
        /// <returns></returns>
        public List<ASMeasurementDetails> getDetailsASRecords(int ASMeasurementID)
        {
            // This method has no try/catch. A failing query, a missing column or an unset
            // GeneralDeclaration.currentPatientDetails raises an exception in the caller instead
            // of returning null.
            List<ASMeasurementDetails> lstASMeasurementDetail = new List<ASMeasurementDetails>();
            ConnectionClass connectionClass = new ConnectionClass();

            // Filters on both the given measurement id and the current patient. An id that belongs
            // to another patient yields an empty list, and currentPatientDetails must be set
            // before the call.
            string selectASDetails = "select * from ASMeasurementDetails where ASMeasurementID = " + ASMeasurementID +
           " and IsDeleted = false and PatientId = " + GeneralDeclaration.currentPatientDetails.PatientID;
            DataTable dtUser = new DataTable();
            dtUser = connectionClass.ExecuteQuery(selectASDetails).Tables[0];
            // Sorts ascending by date and then by nullable time. For the same date, a row with a
            // null time comes before one at 08:00, because null compares lower than any value.
            lstASMeasurementDetail = (from data in dtUser.AsEnumerable()
                                      orderby data.Field<DateTime>("MeasurementDate"), data.Field<DateTime?>("MeasurementTime")
                                      select new ASMeasurementDetails
                                      {
                                          // A null MeasurementTime becomes DateTime.MinValue, so
                                          // callers never see null in this field.
                                          // CommentWithMedication is built per row by
                                          // GeneralMethods from the detail id and the stored
                                          // comment.
                                          ASMeasurementId = data.Field<int>("ASMeasurementId"),
                                          ASMeasurementDetailID = data.Field<int>("ASMeasurementDetailID"),
                                          MeasurementDate = data.Field<DateTime>("MeasurementDate"),
                                          MeasurementTime = data.Field<DateTime?>("MeasurementTime").HasValue ? data.Field<DateTime>("MeasurementTime") : DateTime.MinValue,
                                          StepWalked = data.Field<int?>("StepWalked"),
                                          StepRun = data.Field<int?>("StepRun"),
                                          NormalDuration = data.Field<int?>("NormalDuration"),
                                          IntensiveDuration = data.Field<int?>("IntensiveDuration"),
                                          Comment = data.Field<string>("Comment"),
                                          IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                                          Source = data.Field<string>("Source"),
                                          IsAddedManually = data.Field<bool>("IsAddedManually"),
                                          DeviceId = data.Field<int?>("DeviceId"),
                                          GlobalTime = data.Field<DateTime?>("GlobalTime"),
                                          CommentWithMedication = GeneralMethods.GetCommentWithMedication(data.Field<int>("ASMeasurementDetailID"), data.Field<string>("Comment"))
                                      }).ToList();

            // An empty list is returned when no rows match, since the query result always replaces
            // the initial list.
            return lstASMeasurementDetail;
        }
    }
}
