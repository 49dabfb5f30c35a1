/*
 * Wraps ASMeasurementRepository for activity sensor data, which is stored as ASMeasurements master
 * rows and ASMeasurementDetails rows linked by ASMeasurementId. Most methods pass straight through
 * to the repository. The methods with logic keep the master in step with its details. Inserting a
 * manual detail either attaches it to the day's existing master and rebuilds that master's totals,
 * or creates a new master first. Deleting details rebuilds or removes the affected masters.
 * GetActivitySensorChartData merges per-day detail sums with master calorie values into chart
 * rows, and a few steps query tables directly through ConnectionClass.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MilaBex.Data;
using MilaBex.Core.Entity;
using MilaBex.Core;

namespace MilaBex.Service
{
    public class ASMeasurementService
    {
        /// <summary>
        /// Created once in the constructor and shared by most methods; the synchronization and
        /// lookup methods near the end create their own instance instead.
        /// </summary>
        private ASMeasurementRepository aSMeasurementRepository;

        public ASMeasurementService()
        {
            aSMeasurementRepository = new ASMeasurementRepository();
        }

        /// <summary>
        /// This method is used to get ASdetails record based on id
        /// </summary>
        /// <param name="id"></param>
        public List<ASMeasurementDetails> getDetails(int id)
        {
            return aSMeasurementRepository.getDetailsASRecords(id);
        }

        /// <summary>
        /// Builds one chart row per day that has both included detail rows and a master row. Days
        /// with details but no matching master are not returned. Zero values become null, and each
        /// row gains distances, a smile level and series colors.
        /// </summary>
        public List<ASChartData> GetActivitySensorChartData(int patientId, DateTime fromDate, DateTime toDate)
        {
            List<ASChartData> aSMeasurementData = new List<ASChartData>();
            List<ASChartData> aSMeasurementClearList = new List<ASChartData>();
            List<ASMeasurements> aSMeasurementMaster = aSMeasurementRepository.GetASMeasurementMasterByPatientIDForSelectedDateRange(patientId, fromDate, toDate);
            List<ASMeasurementDetails> aSMeasurementDetails = aSMeasurementRepository.GetASMeasurementsByPatientIdWithDateRange(patientId, fromDate, toDate);
            ASChartData aSChartData;
            List<ASChartData> aSMeasurementClearListNew = new List<ASChartData>();
            if (aSMeasurementDetails != null)
            {
                // Detail rows with IncludeInGraph set are summed per calendar day.
                // ASMeasurementDetailId is filled with patientId to mark these grouped rows apart
                // from the master rows added below.
                aSMeasurementData = (from a in aSMeasurementDetails where a.IncludeInGraph == true group a by a.MeasurementDate.Date into gra select new ASChartData() { ASMeasurementDetailId = patientId, StepRun = gra.Sum(a => a.StepRun), StepWalked = gra.Sum(a => a.StepWalked), MeasurementDate = gra.Key, IntensiveDuration = gra.Sum(a => a.IntensiveDuration), NormalDuration = gra.Sum(a => a.NormalDuration) }).ToList<ASChartData>();

                if (aSMeasurementMaster != null && aSMeasurementMaster.Count > 0)
                {
                    foreach (ASMeasurements item in aSMeasurementMaster)
                    {
                        aSChartData = new ASChartData();
                        // A null DailyKKcal stays null; otherwise it is scaled, e.g. 2.5 becomes
                        // 2500.
                        aSChartData.DailyCalConsumption = item.DailyKKcal == null ? item.DailyKKcal : item.DailyKKcal * 1000;
                        // Unlike the grouped rows, this keeps the master's full DateTime, so it
                        // only pairs with a grouped row if its time part is midnight.
                        aSChartData.MeasurementDate = item.MeasurementDate;
                        aSMeasurementData.Add(aSChartData);
                    }
                }
                // Holds the calorie value of the last master row matched for the day being
                // scanned; it is not reset between days.
                decimal totalcal = 0;
                foreach (ASChartData item in aSMeasurementData)
                {
                    // Only grouped rows drive the pairing. Master rows are built without setting
                    // ASMeasurementDetailId, which the code treats as zero.
                    if (item.ASMeasurementDetailId != 0)
                    {
                        int count = 0;
                        List<ASChartData> filteredData = new List<ASChartData>();
                        // Dates are compared as their ToString text, so date and time must both
                        // match.
                        string date = item.MeasurementDate.ToString();
                        foreach (ASChartData itemdetails in aSMeasurementData)
                        {
                            string date1 = itemdetails.MeasurementDate.ToString();
                            if (date1.Equals(date))
                            {
                                count++;
                                if (itemdetails.ASMeasurementDetailId == 0)
                                {
                                    totalcal = itemdetails.DailyCalConsumption.GetValueOrDefault();
                                }
                                filteredData.Add(itemdetails);
                            }
                        }
                      
                        // Grouping yields one grouped row per date, so a count above one means at
                        // least one master row shares the date. For example, a grouped row plus
                        // one master row gives count 2, and the grouped row takes that master's
                        // calories.
                        if (count > 1)
                        {
                            foreach (ASChartData item2 in filteredData)
                            {
                                if (item2.ASMeasurementDetailId != 0)
                                {
                                    // If several master rows share a date, the last one in list
                                    // order supplies the value.
                                    item2.DailyCalConsumption = totalcal;
                                    aSMeasurementClearList.Add(item2);

                                }
                                
                            }
                        } 
                    }
                }
            }
            foreach (var item in aSMeasurementClearList)
            {
                if (item != null)
                {
                    // This lookup uses every detail row of the day, including those excluded from
                    // the graph, for the manual flag and stride values.
                    List<ASMeasurementDetails> ASMeasurementDetailsData = aSMeasurementDetails.Where(a => a.MeasurementDate.Date == item.MeasurementDate.Date).ToList();
                    foreach (ASMeasurementDetails a in ASMeasurementDetailsData)
                    {
                        // The loop stops at the first manual row, so the flag ends true if any row
                        // of the day was added or updated manually.
                        item.IsManually = a.IsUpdatedManually || a.IsAddedManually;
                        if (item.IsManually)
                        {
                            break;
                        }
                    }

                    // Zero or negative values are turned into null here and below, presumably so
                    // the chart leaves the point empty.
                    item.DailyCalConsumption = item.DailyCalConsumption > 0 ? item.DailyCalConsumption : null;
                    // The smile level is based on walked plus run steps, with a missing count
                    // treated as 0.
                    item.SmileLevel = GeneralMethods.GetSmileRewadBasedOnTotalStepsWalked((item.StepWalked ?? 0) + (item.StepRun ?? 0));
                    // Manual days get a different color pair for the run and walked series.
                    item.SeriesColor_Run = item.IsManually ? "#C6ECF7" : "#15B4E7";
                    item.SeriesColor_Walked = item.IsManually ? "#F8FDFF" : "#1792F5";

                    if (item.StepWalked != null)
                    {
                        // Stride lengths come from the first detail row of the day. Miles are
                        // derived by converting the same kilometre figure.
                        item.NormalDistanceKm = GeneralMethods.GetDistanceBasedOnStepsWalked((int)item.StepWalked, (int)ASMeasurementDetailsData[0].StrideWalkCm);
                        item.IntensiveDistanceKm = GeneralMethods.GetDistanceBasedOnStepsWalked((int)item.StepRun, (int)ASMeasurementDetailsData[0].StrideRunCm);
                        item.NormalDistanceMiles = GeneralMethods.ConvertKmToMiles(GeneralMethods.GetDistanceBasedOnStepsWalked((int)item.StepWalked, (int)ASMeasurementDetailsData[0].StrideWalkCm));
                        item.IntensiveDistanceMiles = GeneralMethods.ConvertKmToMiles(GeneralMethods.GetDistanceBasedOnStepsWalked((int)item.StepRun, (int)ASMeasurementDetailsData[0].StrideRunCm));
                    }
                    item.StepWalked = item.StepWalked > 0 ? item.StepWalked : null;
                    item.StepRun = item.StepRun > 0 ? item.StepRun : null;
                    item.IntensiveDuration = item.IntensiveDuration > 0 ? item.IntensiveDuration : null;
                    item.NormalDuration = item.NormalDuration > 0 ? item.NormalDuration : null;
                    item.NormalDistanceKm = item.NormalDistanceKm > 0 ? item.NormalDistanceKm : null;
                    item.IntensiveDistanceKm = item.IntensiveDistanceKm > 0 ? item.IntensiveDistanceKm : null;
                    item.NormalDistanceMiles = item.NormalDistanceMiles > 0 ? item.NormalDistanceMiles : null;
                    item.IntensiveDistanceMiles = item.IntensiveDistanceMiles > 0 ? item.IntensiveDistanceMiles : null;
                }
            }
            return aSMeasurementClearList;

        }

        /// <summary>
        /// Fetches the rows for the range and attaches each row's CommentWithMedication, built from
        /// its id and comment.
        /// </summary>
        public List<ASMeasurementDetails> GetASMeasurementsByPatientIdWithDateRange(int patientId, DateTime startDate, DateTime endDate)
        {
            List<ASMeasurementDetails> aSMeasurementDetailsData = new List<ASMeasurementDetails>();
            aSMeasurementDetailsData = aSMeasurementRepository.GetASMeasurementsByPatientIdWithDateRange(patientId, startDate, endDate);
            foreach (ASMeasurementDetails item in aSMeasurementDetailsData)
                item.CommentWithMedication = GeneralMethods.GetCommentWithMedication(item.ASMeasurementDetailID, item.Comment);
            return aSMeasurementDetailsData;
        }

        /// <summary>
        /// Deletes the given detail rows, then repairs their masters. Masters that still have
        /// details get their totals rebuilt from what remains. Masters left empty are queued and
        /// removed. Returns the repository's delete result, and nothing else runs when that result
        /// is 0.
        /// </summary>
        public int DeleteSelectedASMeausrements(List<ASMeasurementDetails> aSMeasurementDetailsList, bool isDetailsView)
        {
            int result = aSMeasurementRepository.DeleteSelectedASMeausrements(aSMeasurementDetailsList);
            List<int> aSMeasurementDetailIDs = new List<int>();
            foreach (ASMeasurementDetails item in aSMeasurementDetailsList)
            {
                aSMeasurementDetailIDs.Add(item.ASMeasurementDetailID);
            }
            if (result != 0)
            {
                // Maps the deleted detail ids back to their master ids so each affected master can
                // be revisited.
                List<ASMeasurementDetails> aSMeasurementIds = aSMeasurementRepository.GetAllMeasurementIdsForDeletedASMeasurementDetails(aSMeasurementDetailIDs);
                List<ASMeasurements> mListOfASMeasurementMasterIDs = new List<ASMeasurements>();
                foreach (ASMeasurementDetails item in aSMeasurementIds)
                {
                    // Reloads the details still attached to this master after the delete.
                    List<ASMeasurementDetails> aSMeasurementDetailsData = aSMeasurementRepository.GetAllMeasurementDetailsByASMeasurementMasterId(item.ASMeasurementId);
                    if (aSMeasurementDetailsData != null && aSMeasurementDetailsData.Count > 0)
                    {
                        // Totals are rebuilt from the remaining rows and dated by the first of
                        // them.
                        ASMeasurements aSMeasurements = GeneralMethods.GetASMeasurementsToInsert(aSMeasurementDetailsData, aSMeasurementDetailsData.FirstOrDefault().MeasurementDate);
                        aSMeasurements.UpdatedSource = GeneralMethods.UpdateSource(Enums.SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, aSMeasurementDetailsData[0].ASMeasurementSource);
                        if (aSMeasurements != null)
                            aSMeasurementRepository.UpdateASMeasurementMasterData(aSMeasurements, true);

                    }
                    else
                        mListOfASMeasurementMasterIDs.Add(new ASMeasurements() { ASMeasurementId = item.ASMeasurementId, UpdatedSource = item.ASMeasurementSource });
                }
                // The remaining-row check below looks only at the master of the first deleted
                // item. Queued masters, which have no undeleted details left, are all deleted.
                // An empty input list makes First throw.
                ASMeasurementDetails mResultItem = aSMeasurementDetailsList.First();
                List<ASMeasurementDetails> mRemainingData = new List<ASMeasurementDetails>();
                ConnectionClass mConnectionClass = new ConnectionClass();
                // Counts the non-deleted detail rows still attached to the first item's master.
                string  mSelectQuery = "select * from ASMeasurementDetails where ASMeasurementID = "+ mResultItem.ASMeasurementId + " and IsDeleted = false";
                System.Data.DataTable mDt = new System.Data.DataTable();
                mDt = mConnectionClass.ExecuteQuery(mSelectQuery).Tables[0];
                int mRemainingCount = mDt.Rows.Count;
                // The delete runs if that master is empty or if any master was queued. When the
                // count is zero but nothing was queued, it is called with an empty list.
                if (mRemainingCount == 0 || mListOfASMeasurementMasterIDs.Count > 0)
                {
                    aSMeasurementRepository.DeleteASMeasurementMasterData(mListOfASMeasurementMasterIDs);
                }
            }
            return result;
        }

        public int DeletefromASMeasurementsHistoryTable(int patientId)
        {
            return aSMeasurementRepository.DeletefromASMeasurementsHistoryTable(patientId);
        }

        public int DeletefromASDetailsHistoryTable(int patientId)
        {
            return aSMeasurementRepository.DeletefromASDetailsHistoryTable(patientId);
        }

        /// <summary>
        /// Adds one manually entered detail for a patient and date. Returns "Duplicate record
        /// found." without inserting when AS80 data exists for that date. Otherwise returns the
        /// repository's insert result, or an empty string if a new master could not be created.
        /// </summary>
        public string InsertManualASMeasurement(ASMeasurementDetails asDetails)
        {
            string result = string.Empty;
            List<ASMeasurementDetails> asMeasurementDetails = aSMeasurementRepository.GetASMeasurementsByPatientIdWithDateRange(asDetails.PatientID, asDetails.MeasurementDate, asDetails.MeasurementDate);
            // The same date is passed as both range bounds, so the lookup covers only the detail's
            // own measurement date.
            List<ASMeasurementDetails> as80MeasurementDetails = aSMeasurementRepository.GetAS80MeasurementsByPatientWithDateRange(asDetails.PatientID, asDetails.MeasurementDate, asDetails.MeasurementDate, 0);
            if (as80MeasurementDetails != null)
            {
                if (as80MeasurementDetails.Count > 0)
                {
                    result = "Duplicate record found.";
                }
            }
            if (result == string.Empty)
            {
                // The day already has details, so the new row joins the master of the first
                // existing row.
                if (asMeasurementDetails != null && asMeasurementDetails.Count > 0)
                {
                    asDetails.ASMeasurementId = asMeasurementDetails.FirstOrDefault().ASMeasurementId;
                    result = aSMeasurementRepository.InsertManualASMeasurement(asDetails);
                    // The master is rebuilt only when the repository reports success with "1".
                    if (result == "1")
                    {
                        // Reloads the day's details so the rebuilt totals include the row just
                        // inserted.
                        asMeasurementDetails = aSMeasurementRepository.GetASMeasurementsByPatientIdWithDateRange(asDetails.PatientID, asDetails.MeasurementDate, asDetails.MeasurementDate);
                        ASMeasurements aSMeasurementData = GeneralMethods.GetASMeasurementsToInsert(asMeasurementDetails, asDetails.MeasurementDate);
                        if (aSMeasurementData != null)
                        {
                                // During synchronization the revision count is left as
                                // GetASMeasurementsToInsert set it.
                                if (GeneralDeclaration.IsSynchronization)
                                {
                                }
                                else
                                {
                                    ConnectionClass mConnectionClass = new ConnectionClass();                               
                                    System.Text.StringBuilder mSelectQuery = new System.Text.StringBuilder();
                                    mSelectQuery.Append(@"Select RevisionCount from ASMeasurements where ");
                                    mSelectQuery.Append(" PatientId = " + aSMeasurementData.PatientID + " And ");
                                    mSelectQuery.Append(" ASMeasurementId = " + aSMeasurementData.ASMeasurementId);
                                    System.Data.DataTable mDataTable = mConnectionClass.ExecuteQuery(mSelectQuery.ToString()).Tables[0];
                                    // Reads the stored revision count and adds one. If no master
                                    // row is found, FirstOrDefault yields 0 and the count becomes
                                    // 1.
                                    int mRevisionCount = mDataTable.AsEnumerable().Select(data => data.Field<int>("RevisionCount")).FirstOrDefault();
                                    aSMeasurementData.RevisionCount = mRevisionCount + 1;
                                }
                                aSMeasurementData.UpdatedSource = GeneralMethods.UpdateSource(Enums.SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, asMeasurementDetails[0].ASMeasurementSource);

                                aSMeasurementRepository.UpdateASMeasurementMasterData(aSMeasurementData, true);                          
                        }
                    }
                }
                else
                {
                    // No details exist for the day, so a new master is built from this single row.
                    List<ASMeasurementDetails> asMeasurementDetailsList = new List<ASMeasurementDetails>() { asDetails };
                    
                    ASMeasurements activitySensorInformation = GeneralMethods.GetASMeasurementsToInsert(asMeasurementDetailsList, asDetails.MeasurementDate);
                    // The source is generated from the last-used identity counter for the
                    // ASMeasurements table of this patient.
                    activitySensorInformation.Source = GeneralMethods.GenerateSource(Enums.SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, Enums.TablePrefix.ASM.ToString(), new CommonService().GetLastUsedIdentity(activitySensorInformation.PatientID, Enums.MedicationTableList.ASMeasurements.ToString()).Counter);
                    if (GeneralDeclaration.IsSynchronization)
                    { }
                    else
                    {
                        activitySensorInformation.RevisionCount = 1;
                    }
                    
                    // The master must exist before the detail is inserted, because the detail
                    // takes the returned id as its ASMeasurementId; a return of 0 skips the detail
                    // insert.
                    var ids = aSMeasurementRepository.InsertIntoASMeasurements(activitySensorInformation);
                    if (ids != 0)
                    {
                        asDetails.ASMeasurementId = ids;
                        result = aSMeasurementRepository.InsertManualASMeasurement(asDetails);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Returns the master rows for the patient in the date range, as stored.
        /// </summary>
        public List<ASMeasurements> GetASMeasurementMasterByPatientIDForSelectedDateRange(int patientId, DateTime startDate, DateTime endDate)
        {
          return aSMeasurementRepository.GetASMeasurementMasterByPatientIDForSelectedDateRange(patientId, startDate,endDate);
        }
        /// <summary>
        /// IsMeasurementDateChanged is forwarded unchanged to the repository.
        /// </summary>
        public string UpdateManualASMeasurementDetails(ASMeasurementDetails asMeasurementDetails, bool IsMeasurementDateChanged)
        {
            return aSMeasurementRepository.UpdateManualASMeasurementDetails(asMeasurementDetails, IsMeasurementDateChanged);
        }
        public ASMeasurements SelectLastASMeasurementByPatientID(int patientId)
        {
            return aSMeasurementRepository.SelectLastASMeasurementByPatientID(patientId);
        }
        public List<DateTime> GetAllASMeasurementDatesByPatientID(int patientId, Boolean includeInGraph)
        {
            return aSMeasurementRepository.GetAllASMeasurementDatesByPatientID(patientId, includeInGraph);
        }

        public List<ASMeasurementDetails> GetAllMeasurementsByPatientID(int patientId)
        {
            return aSMeasurementRepository.GetAllMeasurementsByPatientID(patientId);
        }

        /// <summary>
        /// The whole list is handed to the repository's multiple-row insert.
        /// </summary>
        public int InsertASMeasurements(List<ASMeasurements> activitysensorMeasurements)
        {
            return aSMeasurementRepository.InsertMultipleASMeasurements(activitysensorMeasurements);
        }

        /// <summary>
        /// Gives the same result as GetASMeasurementMasterByPatientIDForSelectedDateRange; the
        /// empty list is replaced by the repository result.
        /// </summary>
        public List<ASMeasurements> GetAllMasterChildRecord(int patientID, DateTime startDate, DateTime endDate)
        {
            List<ASMeasurements> aSMeasurementsData = new List<ASMeasurements>();
            aSMeasurementsData = aSMeasurementRepository.GetASMeasurementMasterByPatientIDForSelectedDateRange(patientID, startDate, endDate);
            return aSMeasurementsData;
        }
        /// <summary>
        /// Fetches detail rows filtered by patient, date range and master id, then attaches
        /// CommentWithMedication to each.
        /// </summary>
        public List<ASMeasurementDetails> GetAllMeasurementDetailsRecords(int PatientID, DateTime startDate, DateTime endDate, int ASMasterMeasurementID)
        {
            List<ASMeasurementDetails> aSMeasurementDetailsData = new List<ASMeasurementDetails>();
            aSMeasurementDetailsData = aSMeasurementRepository.GetASMeasurementDetailsByPatientIDForSelectedDateRange(PatientID, startDate, endDate, ASMasterMeasurementID);
            if (aSMeasurementDetailsData != null && aSMeasurementDetailsData.Count > 0)
            {
                foreach (ASMeasurementDetails item in aSMeasurementDetailsData)
                {
                    item.CommentWithMedication = GeneralMethods.GetCommentWithMedication(item.ASMeasurementDetailID, item.Comment);
                }
            }
            return aSMeasurementDetailsData;
        }

        public List<ASMeasurements> GetAllActivitySensorMeasurements()
        {
            return aSMeasurementRepository.GetAllActivitySensorMeasurements();
        }

        public List<ASMeasurements> SelectASMeasurementsforsynchronization(int patientId)
        {
            // This local repository hides the shared field, so the call uses a fresh instance.
            ASMeasurementRepository aSMeasurementRepository = new ASMeasurementRepository();
            return aSMeasurementRepository.SelectASMeasurementsforsynchronization(patientId);
        }

        public List<ASMeasurementDetails> SelectASDetailsforsynchronization(int patientId)
        {
            ASMeasurementRepository aSMeasurementRepository = new ASMeasurementRepository();
            return aSMeasurementRepository.SelectASDetailsforsynchronization(patientId);
        }

        /// <summary>
        /// Forwards master and detail lists together and returns the repository's list of ints
        /// unchanged.
        /// </summary>
        public List<int> InsertUpdateAsMeasurements(List<ASMeasurements> asdata, List<ASMeasurementDetails> asDetailsData)
        {
            ASMeasurementRepository aSMeasurementRepository = new ASMeasurementRepository();
            return aSMeasurementRepository.InsertUpdateAsMeasurements(asdata, asDetailsData);
        }

        public List<ASMeasurements> GetASMeasurementByPatientID(int patientId)
        {
            // As above, a new repository instance is created for this single call.
            ASMeasurementRepository aSMeasurementRepository = new ASMeasurementRepository();
            return aSMeasurementRepository.GetASMeasurementByPatientID(patientId);
        }
    }
}
