/*
 * Imports a batch of daily activity measurements, each carrying its own detail rows, for the
 * currently selected patient, and then records history rows and stride settings. The stride
 * lengths come from the newest-dated incoming day. All of the patient's stored detail rows are
 * loaded once. Each incoming day is then skipped, merged into the stored day row, or inserted as a
 * new day row. Detail inserts and day updates are only queued in two lists. The updates run first
 * and the inserts second, after the loop. A second pass writes history rows for the inserted
 * details and their day rows. The last step saves the stride values and a bumped revision count to
 * the user's activity sensor settings.
 */
namespace MilaBex.Data
{
    using MilaBex.Core;
    using MilaBex.Core.Entity;
    using Devices = MilaBex.Core.Enums.Devices;
    using static MilaBex.Core.Enums;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text;

    public partial class ASMeasurementRepository
    {
        public int InsertMultipleASMeasurements(List<ASMeasurements> activitysensorMeasurements)
        {
            bool skipDay = false;
            // Replaces the class's shared connection object, so this call and every repository
            // method it calls afterwards use the new instance.
            connectionClass = new ConnectionClass();
            List<string> logQuery = new List<string>();
            List<string> logListUpdate = new List<string>();

            // Takes the stride from the item with the latest MeasurementDate. For example, with
            // day 1 at 70 cm and day 3 at 72 cm, 72 is used. If that item has no stride value,
            // .Value throws.
            Nullable<int> strideWalkCM = activitysensorMeasurements.OrderByDescending(d => d.MeasurementDate).FirstOrDefault().StrideWalkCm;
            // A plain int copy of the walk stride, used later for the feet-and-inches conversion.
            int strideWalkCMChangedByDevice = strideWalkCM.Value;

            Nullable<int> strideRunCM = activitysensorMeasurements.OrderByDescending(d => d.MeasurementDate).FirstOrDefault().StrideRunCm;
            int strideRunCMChangedByDevice = strideRunCM.Value;

            int resultFlag = 0;
            StringBuilder query = new StringBuilder();
            query.Append("Select * from ASMeasurementDetails where ");

            // Filters by the globally selected patient, not by the PatientID of the incoming
            // items. Deleted detail rows are excluded.
            query.Append(" PatientId = " + GeneralDeclaration.currentSelectedPatientId + " And IsDeleted = false");
            DataTable dtasMeasurmentDetails = new DataTable();
            dtasMeasurmentDetails = connectionClass.ExecuteQuery(query.ToString()).Tables[0];
            List<ASMeasurementDetails> masurementDetails = new List<ASMeasurementDetails>();
            if (dtasMeasurmentDetails != null && dtasMeasurmentDetails.Rows.Count > 0)
            {
                masurementDetails = (from data in dtasMeasurmentDetails.AsEnumerable()
                                     select new ASMeasurementDetails
                                     {
                                         // GetCommentWithMedication is called once per row, and
                                         // each call gets the row's id and stored comment.
                                         ASMeasurementDetailID = data.Field<int>("ASMeasurementDetailID"),
                                         ASMeasurementId = data.Field<int>("ASMeasurementID"),
                                         PatientID = data.Field<int>("PatientId"),
                                         MeasurementDate = data.Field<DateTime>("MeasurementDate"),
                                         MeasurementTime = data.Field<DateTime?>("MeasurementTime"),
                                         NormalDuration = data.Field<int?>("NormalDuration"),
                                         IntensiveDuration = data.Field<int?>("IntensiveDuration"),
                                         IncludeInGraph = data.Field<bool>("IncludeInGraph"),
                                         IsAddedManually = data.Field<bool>("IsAddedManually"),
                                         IsUpdatedManually = data.Field<bool>("IsUpdatedManually"),
                                         StepWalked = data.Field<int?>("StepWalked"),
                                         StepRun = data.Field<int?>("StepRun"),
                                         Comment = data.Field<string>("Comment"),
                                         CommentWithMedication = GeneralMethods.GetCommentWithMedication(data.Field<int>("ASMeasurementDetailID"), data.Field<string>("Comment")),
                                         RevisionCount = data.Field<int>("RevisionCount"),
                                         GlobalTime = data.Field<DateTime?>("GlobalTime")
                                     }
                                    ).ToList();
            }


            var processedAS = new List<int>();

            foreach (ASMeasurements item in activitysensorMeasurements)
            {
                ASMeasurements dataLog = item;
                List<ASMeasurements> logList = new List<ASMeasurements>();
                // Matches the day by comparing the stored date, formatted as yyyyMMdd, with the
                // incoming date in the same format. Any time of day on that date falls into the
                // same day. Newest rows come first, so FirstOrDefault picks the latest one.
                string selectQuerry = "select * from ASMeasurements where PatientId = " + dataLog.PatientID + " AND Format(MeasurementDate,'yyyyMMdd') = '" + dataLog.MeasurementDate.Date.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'  AND IsDeleted = false order by MeasurementDate desc";
                DataTable dataMasurement = new DataTable();
                dataMasurement = connectionClass.ExecuteQuery(selectQuerry).Tables[0];

                var existingDayMeasurement = new ASMeasurements();
                // Reads only the id, Source and DeviceId, which are enough to decide whether this
                // day is skipped. With no matching row the result is null, and the day counts as
                // new.
                existingDayMeasurement = (from data in dataMasurement.AsEnumerable()
                                        select new ASMeasurements
                                        {
                                            ASMeasurementId = data.Field<int>("ASMeasurementID"),
                                            Source = data.Field<string>("Source").ToString(),
                                            DeviceId = data.Field<int?>("DeviceId")
                                        }
                           ).FirstOrDefault();

                if (existingDayMeasurement != null)
                {
                    // Converts the enum member to int so it can be compared with the nullable
                    // DeviceId. A null DeviceId never matches.
                    int deviceid = Convert.ToInt32(Devices.AS50);

                    // A stored day row from this device is left untouched. No details are inserted
                    // for it and its totals are not recomputed.
                    if (existingDayMeasurement.DeviceId == deviceid)
                    {
                        skipDay = true;
                    }
                    else
                    {
                        // When the device does not match, a stored Source starting with "AN" or
                        // "IO" also keeps the day unchanged.
                        if (existingDayMeasurement.Source.ToString().StartsWith("AN") || existingDayMeasurement.Source.ToString().StartsWith("IO"))
                        {
                            skipDay = true;
                        }
                    }
                }

                // Only days that passed the checks above reach this point. A day with no stored
                // row always gets here.
                if (!skipDay)
                {
                    // Runs the same day lookup again, this time to read every total column of the
                    // newest matching row.
                    selectQuerry = "select * from ASMeasurements where PatientId = " + dataLog.PatientID + " AND Format(MeasurementDate,'yyyyMMdd') = '" + dataLog.MeasurementDate.Date.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'  AND IsDeleted = false order by MeasurementDate desc";
                    DataTable dtasMeasurment = new DataTable();
                    dtasMeasurment = connectionClass.ExecuteQuery(selectQuerry).Tables[0];

                    var AS = new ASMeasurements();
                    List<ASMeasurementDetails> details = new List<ASMeasurementDetails>();

                    // At least one stored row means the day already exists, so incoming details
                    // are merged into it. Otherwise the else branch creates the day.
                    if (dtasMeasurment != null && dtasMeasurment.Rows.Count > 0)
                    {


                        // Loads the newest stored day row. Its id, Source and RevisionCount feed
                        // the UPDATE statement built below.
                        AS = (from data in dtasMeasurment.AsEnumerable()
                              select new ASMeasurements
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
                                  DeviceId = (data.Field<int?>("DeviceId")),
                                  StrideRunCm = data.Field<int>("StrideRunCm"),
                                  StrideWalkCm = data.Field<int>("StrideWalkCm"),

                                  TotalDistanceKm = data.Field<decimal?>("TotalDistanceKm"),
                                  TotalNormalDistanceKm = data.Field<decimal?>("TotalNormalDistanceKm"),
                                  TotalIntensiveDistanceKm = data.Field<decimal?>("TotalIntensiveDistanceKm"),
                                  TotalDistanceMile = data.Field<decimal?>("TotalDistanceMiles"),
                                  TotalNormalDistanceMile = data.Field<decimal?>("TotalNormalDistanceMiles"),
                                  TotalIntensiveDistanceMile = data.Field<decimal?>("TotalIntensiveDistanceMiles"),
                                  Source = data.Field<string>("Source"),
                                  RevisionCount = data.Field<int>("RevisionCount"),
                                  GlobalTime = data.Field<DateTime?>("GlobalTime")
                              }
                                ).FirstOrDefault();

                        // Without incoming details this branch is skipped, and the stored details
                        // alone give the totals.
                        if (item.ASMeasurementDetails != null && item.ASMeasurementDetails.Count > 0)
                        {
                            int Counter = new CommonRepository().GetLastUsedIdentity(item.ASMeasurementDetails[0].PatientID, MedicationTableList.ASMeasurementDetails.ToString()).Counter;
                            foreach (ASMeasurementDetails asMeasurementDetails in item.ASMeasurementDetails)
                            {
                                ASMeasurementDetails already = masurementDetails
                                    .FirstOrDefault(t => t.MeasurementTime == asMeasurementDetails.MeasurementTime);
                                if (already == null)
                                {
                                    asMeasurementDetails.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, TablePrefix.ASD.ToString(), Counter++);
                                    StringBuilder insertQuerry = new StringBuilder();
                                    // The VALUES appended below must follow this column order
                                    // exactly.
                                    insertQuerry.Append("Insert Into ASMeasurementDetails(PatientId,ASMeasurementID,MeasurementDate,MeasurementTime,NormalDuration,IntensiveDuration,StepWalked,StepRun,Comment,IncludeInGraph,IsAddedManually,IsUpdatedManually,DeviceId,CreatedDate,RevisionCount,GlobalTime,Source) ");
                                    insertQuerry.Append("values( ");
                                    insertQuerry.Append(asMeasurementDetails.PatientID + ", ");
                                    // The parent id comes from the first row of the day lookup,
                                    // which is the same newest row that AS was read from.
                                    insertQuerry.Append(Convert.ToInt32(dtasMeasurment.Rows[0]["ASMeasurementID"]) + ", ");
                                    insertQuerry.Append("'" + asMeasurementDetails.MeasurementDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                                    // MeasurementTime, both durations and both step counts use
                                    // .Value, so each incoming detail must carry all five values.
                                    insertQuerry.Append("'" + asMeasurementDetails.MeasurementTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                                    insertQuerry.Append("'" + asMeasurementDetails.NormalDuration.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                                    insertQuerry.Append("'" + asMeasurementDetails.IntensiveDuration.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                                    insertQuerry.Append("'" + asMeasurementDetails.StepWalked.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                                    insertQuerry.Append("'" + asMeasurementDetails.StepRun.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                                    // Doubles each single quote so the comment stays inside its
                                    // SQL string literal. For example, it's becomes it''s.
                                    insertQuerry.Append("'" + HelperMethods.ConvertToString(asMeasurementDetails.Comment).Replace("'", "''") + "', ");
                                    // The bool fields are appended through ToString, so the text
                                    // True or False is written into the statement.
                                    insertQuerry.Append(asMeasurementDetails.IncludeInGraph + ", ");
                                    insertQuerry.Append(asMeasurementDetails.IsAddedManually + ", ");
                                    insertQuerry.Append(asMeasurementDetails.IsUpdatedManually + ",");
                                    // A detail without a DeviceId is stored with 0 in that column.
                                    if (asMeasurementDetails.DeviceId == null) insertQuerry.Append("0,");
                                    else insertQuerry.Append(asMeasurementDetails.DeviceId + ",  ");
                                    insertQuerry.Append("'" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                                    insertQuerry.Append(asMeasurementDetails.RevisionCount + ", ");
                                    insertQuerry.Append("'" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                                    insertQuerry.Append("'" + asMeasurementDetails.Source + "')");
                                    logQuery.Add(insertQuerry.ToString());
                                    // Keeps the new detail in memory so it counts in the day
                                    // totals below, before it has been written.
                                    details.Add(asMeasurementDetails);
                                }
                            }
                            // Because the inserts are still queued, the stored list cannot contain
                            // the details just added. Each detail is therefore counted once.
                            var allAsMeasurementDetails = GetAllMeasurementDetailsByASMeasurementMasterId(Convert.ToInt32(dtasMeasurment.Rows[0]["ASMeasurementID"]));
                            foreach (ASMeasurementDetails allDetail in allAsMeasurementDetails)
                            {
                                ASMeasurementDetails eachDetail = allDetail;
                                details.Add(eachDetail);
                            }

                            // Stores the advanced counter. If no detail was new, Counter is
                            // unchanged and the same value is written back.
                            new CommonRepository().UpdateLastUsedIdentity(item.ASMeasurementDetails[0].PatientID, MedicationTableList.ASMeasurementDetails.ToString(), Counter);
                        }
                        // With no incoming details, the day's stored details alone give the totals.
                        else
                            details = GetAllMeasurementDetailsByASMeasurementMasterId(AS.ASMeasurementId) ?? details;

                        StringBuilder updateBuilder = new StringBuilder();
                        // Sum over nullable ints ignores null entries and gives 0 for an empty
                        // list. For example, walked 1000 and 500 with run 200 and 0 gives 1500
                        // walked, 200 run and 1700 in total.
                        AS.TotalStepsWalked = details.Sum(t => t.StepWalked);
                        AS.TotalStepsRun = details.Sum(t => t.StepRun);
                        AS.TotalSteps = AS.TotalStepsWalked + AS.TotalStepsRun;
                        AS.TotalIntensiveDuration = details.Sum(t => t.IntensiveDuration);
                        AS.TotalNormalDuration = details.Sum(t => t.NormalDuration);
                        // The total duration is the sum of the intensive and normal durations, not
                        // a separate sum over the details.
                        AS.TotalDuration = AS.TotalIntensiveDuration + AS.TotalNormalDuration;

                        // Uses the incoming item's strides rather than the stored ones. Walked
                        // steps use the walk stride, run steps use the run stride, and both
                        // strides must be non-null.
                        AS.TotalNormalDistanceKm = GeneralMethods.GetDistanceBasedOnStepsWalked(AS.TotalStepsWalked.Value, dataLog.StrideWalkCm.Value);
                        AS.TotalIntensiveDistanceKm = GeneralMethods.GetDistanceBasedOnStepsWalked(AS.TotalStepsRun.Value, dataLog.StrideRunCm.Value);
                        AS.TotalDistanceKm = AS.TotalNormalDistanceKm + AS.TotalIntensiveDistanceKm;

                        // Each mile figure is converted from its own km figure. The total in miles
                        // is therefore converted from the total km, not added up from the two mile
                        // figures.
                        AS.TotalNormalDistanceMile = GeneralMethods.ConvertKmToMiles(Convert.ToDecimal(AS.TotalNormalDistanceKm));
                        AS.TotalIntensiveDistanceMile = GeneralMethods.ConvertKmToMiles(Convert.ToDecimal(AS.TotalIntensiveDistanceKm));
                        AS.TotalDistanceMile = GeneralMethods.ConvertKmToMiles(Convert.ToDecimal(AS.TotalDistanceKm));

                        AS.RevisionCount = AS.RevisionCount + 1;

                        updateBuilder.Append("Update ASMeasurements set ");
                        // The smile level is derived from TotalSteps, which includes both walked
                        // and run steps.
                        updateBuilder.Append(" SmileLevel ='" + Convert.ToInt32(GeneralMethods.GetSmileRewadBasedOnTotalStepsWalked(AS.TotalSteps.Value)) + "',");
                        // The numeric totals are written as quoted strings formatted with the user
                        // machine culture.
                        updateBuilder.Append(" TotalDuration = '" + AS.TotalDuration.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        updateBuilder.Append(" TotalNormalDuration= '" + AS.TotalNormalDuration.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        updateBuilder.Append(" TotalIntensiveDuration= '" + AS.TotalIntensiveDuration.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        updateBuilder.Append(" TotalSteps= '" + AS.TotalSteps.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        updateBuilder.Append(" TotalStepsWalked= '" + AS.TotalStepsWalked.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        updateBuilder.Append(" TotalStepsRun= '" + AS.TotalStepsRun.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");

                        updateBuilder.Append(" TotalDistanceKm= '" + AS.TotalDistanceKm.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        updateBuilder.Append(" TotalNormalDistanceKm= '" + AS.TotalNormalDistanceKm.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        updateBuilder.Append(" TotalIntensiveDistanceKm= '" + AS.TotalIntensiveDistanceKm.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");

                        updateBuilder.Append(" TotalDistanceMiles= '" + AS.TotalDistanceMile.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        updateBuilder.Append(" TotalNormalDistanceMiles= '" + AS.TotalNormalDistanceMile.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        updateBuilder.Append(" TotalIntensiveDistanceMiles= '" + AS.TotalIntensiveDistanceMile.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");

                        // UpdatedSource combines the PC prefix, version and current device id with
                        // the row's existing Source.
                        updateBuilder.Append(" UpdatedSource= '" + GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, AS.Source) + "',");
                        updateBuilder.Append(" UpdatedDate='" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        updateBuilder.Append(" Revision = Revision + 1 ,");
                        updateBuilder.Append("RevisionCount = " + AS.RevisionCount + ",");
                        updateBuilder.Append("GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "'");
                        // Only the non-deleted row with the newest day's id is updated.
                        updateBuilder.Append(" where ASMeasurementID = " + AS.ASMeasurementId + " And IsDeleted = false");

                        logListUpdate.Add(updateBuilder.ToString());

                        processedAS.Add(AS.ASMeasurementId);
                    }
                    else
                    {
                        // A new day record gets its Source from the ASMeasurements counter, which
                        // InsertIntoASMeasurements advances.
                        item.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, TablePrefix.ASM.ToString(), new CommonRepository().GetLastUsedIdentity(item.PatientID, MedicationTableList.ASMeasurements.ToString()).Counter);

                        // Unlike the detail inserts, the new day row is written immediately. Its
                        // returned id becomes the parent id of the details below.
                        int resultValue = InsertIntoASMeasurements(item);

                        processedAS.Add(resultValue);

                        // Details are inserted only when the day insert returned a positive id. No
                        // totals are recomputed on this path.
                        if (item.ASMeasurementDetails != null && item.ASMeasurementDetails.Count > 0 && resultValue > 0)
                        {
                            int Counter = new CommonRepository().GetLastUsedIdentity(item.ASMeasurementDetails[0].PatientID, MedicationTableList.ASMeasurementDetails.ToString()).Counter;
                            foreach (ASMeasurementDetails asMeasurementDetails in item.ASMeasurementDetails)
                            {
                                asMeasurementDetails.Source = GeneralMethods.GenerateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, TablePrefix.ASD.ToString(), Counter++);

                                StringBuilder insertQuerry = new StringBuilder();
                                insertQuerry.Append("Insert Into ASMeasurementDetails(PatientId,ASMeasurementID,MeasurementDate,MeasurementTime,NormalDuration,IntensiveDuration,StepWalked,StepRun,Comment,IncludeInGraph,IsAddedManually,IsUpdatedManually,DeviceId,CreatedDate,RevisionCount,GlobalTime,Source) ");
                                insertQuerry.Append("values( ");
                                insertQuerry.Append(asMeasurementDetails.PatientID + ", ");
                                // The parent id here is the id of the day row just inserted, not
                                // one read from a lookup.
                                insertQuerry.Append(resultValue + ", ");
                                insertQuerry.Append("'" + asMeasurementDetails.MeasurementDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                                insertQuerry.Append("'" + asMeasurementDetails.MeasurementTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                                insertQuerry.Append("'" + asMeasurementDetails.NormalDuration.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                                insertQuerry.Append("'" + asMeasurementDetails.IntensiveDuration.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                                insertQuerry.Append("'" + asMeasurementDetails.StepWalked.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                                insertQuerry.Append("'" + asMeasurementDetails.StepRun.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                                insertQuerry.Append("'" + HelperMethods.ConvertToString(asMeasurementDetails.Comment).Replace("'", "''") + "', ");
                                insertQuerry.Append(asMeasurementDetails.IncludeInGraph + ", ");
                                insertQuerry.Append(asMeasurementDetails.IsAddedManually + ", ");
                                insertQuerry.Append(asMeasurementDetails.IsUpdatedManually + ",");
                                if (asMeasurementDetails.DeviceId == null) insertQuerry.Append("0,");
                                else insertQuerry.Append(asMeasurementDetails.DeviceId + ",  ");
                                insertQuerry.Append("'" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                                insertQuerry.Append(asMeasurementDetails.RevisionCount + ", ");
                                insertQuerry.Append("'" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                                insertQuerry.Append("'" + asMeasurementDetails.Source + "')");
                                logQuery.Add(insertQuerry.ToString());
                            }
                            // Saves the counter advanced by the loop, one step per detail.
                            new CommonRepository().UpdateLastUsedIdentity(item.ASMeasurementDetails[0].PatientID, MedicationTableList.ASMeasurementDetails.ToString(), Counter);
                        }

                    }
                }

                // Resets the flag before the next day. Without the reset, one skipped day would
                // cause every later day to be skipped too.
                skipDay = false;
            }

            // The result of the update batch is not kept.
            connectionClass.ExecuteNonQueryList(logListUpdate); // this is for update existing item

            resultFlag = connectionClass.ExecuteNonQueryList(logQuery);  // using this to insert as db with ExecuteNonQueryList - for new records

            // Loops over every incoming item, including skipped days, after both batches have run.
            // Here each item's detail list must be non-null.
            foreach (ASMeasurements item in activitysensorMeasurements)
            {
                ASMeasurements AS = item;
                List<ASMeasurementDetails> logList = new List<ASMeasurementDetails>();
                foreach (ASMeasurementDetails asmeasurementdetails in AS.ASMeasurementDetails)
                {
                    ASMeasurementDetails assource = asmeasurementdetails;
                    // Finds the detail by Source and writes a history row for it. On skipped days
                    // and for duplicates, the Source was not set in this call, so the lookup uses
                    // the Source the item arrived with.
                    InsetASMeasurementDetailHistory(SelectASMeasurementsDetailsBySource(assource.Source));
                    logList.Add(SelectASMeasurementsDetailsBySource(assource.Source));
                }
                logList.RemoveAll(d => d == null);
                int logCount = logList.Count;
                // A day gets a history row only when at least one of its details was found by
                // Source.
                if (logCount > 0)
                {
                    // The day row is reloaded by the first found detail's parent id. All details
                    // of one item belong to the same day.
                    string selectQuerry = "select * from ASMeasurements where ASMeasurementID = " + logList.First().ASMeasurementId + " and IsDeleted = false";
                    DataTable dtasMeasurment = connectionClass.ExecuteQuery(selectQuerry).Tables[0];

                    // Reads the full row for history. A null MeasurementDate or CreatedDate
                    // becomes DateTime.MinValue.
                    ASMeasurements aSMeasurements = (from data in dtasMeasurment.AsEnumerable()
                                                     select new ASMeasurements
                                                     {
                                                         ASMeasurementId = data.Field<int>("ASMeasurementID"),
                                                         PatientID = data.Field<int>("PatientId"),
                                                         MeasurementDate = data.Field<DateTime?>("MeasurementDate") != null ? (DateTime)data.Field<DateTime?>("MeasurementDate") : DateTime.MinValue,
                                                         DailyCalConsumption = data.Field<decimal>("DailyCalConsumption"),
                                                         FatBurntGram = data.Field<decimal>("FatBurntGram"),
                                                         FatBurntOunce = data.Field<decimal>("FatBurntOunce"),
                                                         SmileLevel = data.Field<int?>("SmileLevel"),
                                                         TotalDuration = data.Field<int?>("TotalDuration"),
                                                         TotalNormalDuration = data.Field<int?>("TotalNormalDuration"),
                                                         TotalIntensiveDuration = data.Field<int?>("TotalIntensiveDuration"),
                                                         TotalSteps = data.Field<int?>("TotalSteps"),
                                                         TotalStepsWalked = data.Field<int?>("TotalStepsWalked"),
                                                         TotalStepsRun = data.Field<int?>("TotalStepsRun"),
                                                         TotalDistanceKm = data.Field<decimal>("TotalDistanceKm"),
                                                         TotalNormalDistanceKm = data.Field<decimal>("TotalNormalDistanceKm"),
                                                         TotalIntensiveDistanceKm = data.Field<decimal>("TotalIntensiveDistanceKm"),
                                                         TotalDistanceMile = data.Field<decimal>("TotalDistanceMiles"),
                                                         TotalNormalDistanceMile = data.Field<decimal>("TotalNormalDistanceMiles"),
                                                         TotalIntensiveDistanceMile = data.Field<decimal>("TotalIntensiveDistanceMiles"),
                                                         StrideWalkCm = data.Field<int>("StrideWalkCm"),
                                                         StrideRunCm = data.Field<int>("StrideRunCm"),
                                                         DeviceId = data.Field<int?>("DeviceId"),
                                                         CreatedDate = data.Field<DateTime?>("CreatedDate") != null ? (DateTime)data.Field<DateTime?>("CreatedDate") : DateTime.MinValue,
                                                         UpdatedDate = data.Field<DateTime?>("UpdatedDate"),
                                                         Revision = HelperMethods.ConvertToInt(data.Field<int>("Revision")),
                                                         DeletedDate = data.Field<DateTime?>("DeletedDate"),
                                                         IsDeleted = data.Field<bool>("IsDeleted"),
                                                         RevisionCount = data.Field<int>("RevisionCount"),
                                                         GlobalTime = data.Field<DateTime?>("GlobalTime"),
                                                         IsNewRecord = data.Field<bool>("IsNewRecord"),
                                                         Source = data.Field<string>("Source"),
                                                         UpdatedSource = data.Field<string>("UpdatedSource"),
                                                         Goal = data.Field<int>("Goal"),
                                                         BMR = data.Field<int>("BMR"),
                                                         GoalUnit = data.Field<int>("GoalUnit"),
                                                         CalorieGoal = data.Field<int>("CalorieGoal"),
                                                         IsPartiallyTransferData = data.Field<bool>("IsPartiallyTransferData"),
                                                     }
                    ).FirstOrDefault();
                    // Writes one history row per item whose details were found.
                    InsertIntoASMeasurementsHistory(aSMeasurements);
                }
            }

            // Saves the newest item's strides in centimetres, then in feet and inches. Index 0 of
            // the converted list holds feet and index 1 holds inches.
            GeneralDeclaration.ASSettingForCurrentUser.StrideWalkCM = strideWalkCM;
            List<int> convertedStWalk = GeneralMethods.ConvertCentimetersToFeetAndInches(strideWalkCMChangedByDevice);
            GeneralDeclaration.ASSettingForCurrentUser.StrideWalkFt = (int?)convertedStWalk[0];
            GeneralDeclaration.ASSettingForCurrentUser.StrideWalkInch = (int?)convertedStWalk[1];

            // Handles the run stride the same way, from the same newest item.
            GeneralDeclaration.ASSettingForCurrentUser.StrideRunCM = strideRunCM;
            List<int> convertedStRun = GeneralMethods.ConvertCentimetersToFeetAndInches(strideRunCMChangedByDevice);
            GeneralDeclaration.ASSettingForCurrentUser.StrideRunFt = (int?)convertedStRun[0];
            GeneralDeclaration.ASSettingForCurrentUser.StrideRunInch = (int?)convertedStRun[1];

            //Only to increment the ActivitySensor Revision
            GeneralDeclaration.ASSettingForCurrentUser.RevisionCount = GeneralDeclaration.ASSettingForCurrentUser.RevisionCount + 1;

            // Persists the changed stride values and the bumped revision count through the user
            // repository.
            UserRepository userRep = new UserRepository();
            userRep.UpdateActivitySensorSettings(GeneralDeclaration.ASSettingForCurrentUser);

            // Reflects only the detail insert batch, not the day updates or the history writes.
            return resultFlag;
        }
    }
}
