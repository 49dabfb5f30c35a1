/*
 * Merges incoming day masters and their timed detail entries into the ASMeasurements and
 * ASMeasurementDetails tables, deciding for each master whether it updates a stored row or starts
 * a new day. Device ids are filled in first. Each master is then looked up by Source for the
 * current patient: a known Source is overwritten when the incoming GlobalTime is later, while an
 * unknown one is compared by GlobalTime with any live row for the same patient and calendar day.
 * Details are picked for their master through ASMeasurementOldId and merged by Source or by
 * minute. After each master, the day's totals are rebuilt from the stored details through the
 * repository's other methods, and the call returns a list of per-action codes.
 */
namespace MilaBex.Data
{
    using System;
    using System.Data;
    using System.Text;
    using MilaBex.Core;
    using System.Collections.Generic;
    using static MilaBex.Core.Enums;
    using System.Linq;
    using MilaBex.Core.Entity;

    /// <summary>
    /// 3.6: For New Table ASMeasurement and ASMeasurementdetail to replace the MeasurementDay,Measurement and Historyvalue table
    /// </summary>
    public partial class ASMeasurementRepository
    {
        /// <summary>
        /// It insert the AS Measurements.
        /// </summary>
        /// <param name="asdata">AsMeasurements data</param>
        /// <param name="asDetailsData">AsMeasurement Details details</param>
        /// <returns>It returns AsMeasurements list.</returns>
        public List<int> InsertUpdateAsMeasurements(List<ASMeasurements> asdata, List<ASMeasurementDetails> asDetailsData)
        {
            // The result list records one code per action: 1 for a detail insert, 2 for a detail
            // update, and -1 for a detail replacement or for an exception. It can be empty when
            // nothing was written.
            List<int> returnValue = new List<int>();
            // isCheck records whether the current master passed the device-or-prefix test.
            // isNullCheck is a one-shot flag, set when a statement's GlobalTime part was left out,
            // that stops that statement from running. It is cleared after each statement that uses
            // it, and both flags are reset at the start of every master.
            bool isCheck = false, isNullCheck = false;
            ConnectionClass conClass = new ConnectionClass();
            // The user repository serves here only to load the device list; nothing else in this
            // method calls it.
            UserRepository repository = new UserRepository();
            // Devices are loaded once and filtered to the AS80 class, then used to fill
            // DeviceId on every item below.
            List<Core.Entity.Devices> devicesList = repository.GetAllDevices().Where(t => t.DeviceClassId == (int)Core.Enums.Devices.AS80).ToList();
            // A null master list skips both the device fill for masters and the whole write loop
            // below. Details are written only inside a master's processing, so with no masters the
            // details get a device id but are never stored, and the empty result list is returned.
            if (asdata != null)
            {
                // Every master with a DeviceName receives the same id, the first device id in
                // devicesList. The Where inside the lambda applies the same class filter that
                // built the list, so it leaves the list unchanged.
                foreach (ASMeasurements item in asdata)
                {
                    if (item.DeviceName != null)
                    {
                        // A master item gets a device id only when DeviceName is set. When no
                        // device of this class exists, FirstOrDefault gives 0.
                        item.DeviceId = devicesList.Where(c => c.DeviceClassId == (int)Core.Enums.Devices.AS80).Select(c => c.DeviceId).FirstOrDefault();
                    }
                }
            }

            // Details are not checked against the masters at this point. A detail is written only
            // if some master in asdata carries an ASMeasurementId equal to its ASMeasurementOldId;
            // any other detail keeps the device id set here and is otherwise ignored.
            if (asDetailsData != null)
            {
                foreach (ASMeasurementDetails item in asDetailsData)
                {
                    // Detail items always get the device id, whether or not a name is present.
                    // This can overwrite an id the caller set.
                    item.DeviceId = devicesList.Where(c => c.DeviceClassId == (int)Core.Enums.Devices.AS80).Select(c => c.DeviceId).FirstOrDefault();
                }
            }

            // Any exception stops the remaining items, gets logged, and adds -1. Writes already
            // made stay in place, because no transaction is used.
            try
            {
                if (asdata != null)
                {
                    // Masters run one at a time in list order, and each one's writes have been
                    // issued before the next one runs its Source and same-day lookups. Two masters
                    // for the same day in one call therefore compete through the same GlobalTime
                    // rules as a master and a stored row.
                    foreach (ASMeasurements item in asdata)
                    {
                        // old_asid is read only by the two ASMeasurementOldId filters that pick
                        // this master's details. The id written for a new master comes from the
                        // database, and the existing-Source path uses the stored row's id.
                        int old_asid = item.ASMeasurementId;
                        // Both flags are cleared per master so that a value left by the previous
                        // master can neither change this master's path nor suppress its insert.
                        isCheck = false;
                        isNullCheck = false;
                        // A new connection object is created for each item.
                        conClass = new ConnectionClass();
                        // The Source lookup is limited to the current patient. It decides between
                        // the new-day path and the update-by-source path.
                        string sql = "select * from ASMeasurements where Source = '" + EscapeSqlLiteral(item.Source.ToString()) + "' AND PatientID = " + GeneralDeclaration.currentSelectedPatientId;
                        DataTable tablecheck = new DataTable();
                        tablecheck = conClass.ExecuteQuery(sql).Tables[0];
                        // A null table or zero rows sends the master down the new-day path. Any
                        // row means this Source is already stored for the current patient, and
                        // only row 0 of that result is used later, for both its GlobalTime and its
                        // ASMeasurementID.
                        if (tablecheck == null || tablecheck.Rows.Count == 0)
                        {
                            // The incoming Source is kept in a local string so the IO/AN prefix
                            // test can run on it now. For masters that fail that test, the same
                            // local may later be reassigned to the stored same-day row's Source.
                            string source = item.Source.ToString();
                            // isCheck is set when DeviceId equals the integer value of
                            // Devices.AS80; when it does not, the Source prefix test below
                            // decides. A null DeviceId compares as not equal.
                            if (item.DeviceId == Convert.ToInt32(Core.Enums.Devices.AS80))
                            {
                                isCheck = true;
                            }
                            else if (source.StartsWith(SoftwarePrefix.IO.ToString()) || source.StartsWith(SoftwarePrefix.AN.ToString()))
                            {
                                isCheck = true;
                            }

                            // Same-day rows are matched on the date part only. Format 'yyyyMMdd'
                            // against "yyyyMMdd" gives, for example, 20240305 on both sides,
                            // whatever the time of day. Soft-deleted rows are ignored.
                            sql = "select * from ASMeasurements where PatientId = " + item.PatientID + " AND Format(MeasurementDate,'yyyyMMdd') = '" + item.MeasurementDate.Date.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'  AND IsDeleted = false";
                            // dsDup is a snapshot of the live same-day masters taken before any
                            // delete below. Later steps keep reading this snapshot, including row
                            // 0's DeviceId, Source and ASMeasurementID, even after that row may
                            // have been handed to DeleteASMeasurementMasterData.
                            DataSet dsDup = new DataSet();

                            dsDup = conClass.ExecuteQuery(sql);

                            // An older row for the same patient and calendar day is replaced only
                            // when its GlobalTime is earlier than the incoming one. The old master
                            // row is deleted first, so a same-day row never sits beside the new
                            // one. isDuplicateCheck is set to 1 just before the delete call and is
                            // left at 1 afterwards.
                            if (dsDup != null && dsDup.Tables[0].Rows.Count > 0 && Convert.ToDateTime(dsDup.Tables[0].Rows[0]["GlobalTime"]) < item.GlobalTime)
                            {
                                // The delete request carries only the stored row's id and an
                                // UpdatedSource built from the PC prefix, the current release
                                // version number, the current patient's DeviceId and the stored
                                // row's Source. Every other field keeps its default value.
                                List<ASMeasurements> asListData = new List<ASMeasurements>();
                                asListData.Add(new ASMeasurements { ASMeasurementId = Convert.ToInt32(dsDup.Tables[0].Rows[0]["ASMeasurementID"]), UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, Convert.ToString(dsDup.Tables[0].Rows[0]["Source"])) });
                                GeneralDeclaration.isDuplicateCheck = 1;
                                // Only row 0 of dsDup is passed for deletion. If the day held more
                                // than one live master, the others stay in place and are not
                                // compared.
                                this.DeleteASMeasurementMasterData(asListData);
                            }

                            // This test repeats the test above with an added branch: insert when
                            // no row exists for the day, or when the existing row is older. If the
                            // stored row is equal or newer, nothing is inserted for this day, and
                            // the detail handling and recalculation inside this block are skipped
                            // as well.
                            if (dsDup == null || dsDup.Tables[0].Rows.Count == 0 || Convert.ToDateTime(dsDup.Tables[0].Rows[0]["GlobalTime"]) < item.GlobalTime)
                            {
                                // Each Append below writes one value with its own trailing comma,
                                // in the order of the column list that follows. Values and columns
                                // line up only while each column gets exactly one Append, which is
                                // why most null cases write a placeholder such as 0 or Null
                                // instead of being skipped.
                                StringBuilder sqlresult = new StringBuilder();
                                sqlresult.Append("Insert Into ASMeasurements(PatientId,MeasurementDate,TotalDuration,DeviceId,TotalNormalDuration,");
                                sqlresult.Append("TotalIntensiveDuration,TotalSteps,TotalStepsWalked,TotalStepsRun,TotalDistanceKm,TotalNormalDistanceKm,");
                                sqlresult.Append("TotalIntensiveDistanceKm,TotalDistanceMiles,TotalNormalDistanceMiles,TotalIntensiveDistanceMiles,StrideWalkCm,StrideRunCm,");
                                sqlresult.Append("SmileLevel,DailyCalConsumption,FatBurntGram,FatBurntOunce,CreatedDate,UpdatedDate,DeletedDate,IsDeleted,IsNewRecord,Revision,");
                                sqlresult.Append("RevisionCount,[Source],[UpdatedSource],GlobalTime,BMR,Goal,GoalUnit,CalorieGoal,IsPartiallyTransferData) ");

                                sqlresult.Append("values( ");
                                // The patient column takes the item's PatientID. The Source lookup
                                // above filters on GeneralDeclaration.currentSelectedPatientId,
                                // and the detail inserts write that same selected id.
                                sqlresult.Append(item.PatientID + ", ");
                                // Dates and numbers are formatted with the user's machine culture,
                                // so the database must parse the same culture.
                                sqlresult.Append("'" + item.MeasurementDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                                // TotalDuration is read with .Value, so a master without a total
                                // duration throws and ends the call through the catch.
                                sqlresult.Append("'" + item.TotalDuration.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                                // A master without a DeviceId is stored with device 0 rather than
                                // Null. Masters whose DeviceName was null keep whatever DeviceId
                                // the caller set, so this fallback applies to them.
                                if (!item.DeviceId.HasValue)
                                {
                                    sqlresult.Append("0,");
                                }
                                else
                                {
                                    sqlresult.Append(item.DeviceId + ",  ");
                                }

                                // Missing totals become 0 through GetValueOrDefault and are
                                // written as quoted text such as '0'. Numbers with a fractional
                                // part use the decimal separator of UserMachineCultureInfo, so the
                                // stored text depends on that culture.
                                sqlresult.Append("'" + item.TotalNormalDuration.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                                sqlresult.Append("'" + item.TotalIntensiveDuration.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                                sqlresult.Append("'" + item.TotalSteps.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                                sqlresult.Append("'" + item.TotalStepsWalked.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                                sqlresult.Append("'" + item.TotalStepsRun.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                                sqlresult.Append("'" + item.TotalDistanceKm.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                                sqlresult.Append("'" + item.TotalNormalDistanceKm.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                                sqlresult.Append("'" + item.TotalIntensiveDistanceKm.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                                sqlresult.Append("'" + item.TotalDistanceMile.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                                sqlresult.Append("'" + item.TotalNormalDistanceMile.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                                sqlresult.Append("'" + item.TotalIntensiveDistanceMile.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                                sqlresult.Append("'" + item.StrideWalkCm.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                                sqlresult.Append("'" + item.StrideRunCm.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                                // SmileLevel is inserted as the item sent it. Only the
                                // existing-Source update further down recomputes it from
                                // TotalSteps.
                                sqlresult.Append("'" + item.SmileLevel.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");

                                // A missing daily calorie value is written as an unquoted 0. This
                                // keeps the column count aligned with the column list.
                                if (!item.DailyKKcal.HasValue)
                                {
                                    // Both forms land in the DailyCalConsumption column, which on
                                    // insert is filled from DailyKKcal. The existing-Source update
                                    // writes that column from DailyCalConsumption instead.
                                    sqlresult.Append(0 + ",");
                                }
                                else
                                {
                                    sqlresult.Append("'" + item.DailyKKcal.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                                }

                                // Missing fat values become 0, whereas missing UpdatedDate and
                                // DeletedDate below become SQL Null.
                                sqlresult.Append("'" + item.FatBurntGram.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                                sqlresult.Append("'" + item.FatBurntOunce.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                                // CreatedDate is written exactly as the caller set it; the insert
                                // does not stamp a creation time of its own.
                                sqlresult.Append("'" + item.CreatedDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                                // A missing optional date is written as the unquoted keyword Null,
                                // so the column stays empty rather than receiving a default date.
                                if (!item.UpdatedDate.HasValue)
                                {
                                    sqlresult.Append("Null,");
                                }
                                else
                                {
                                    sqlresult.Append("'" + item.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                                }

                                if (!item.DeletedDate.HasValue)
                                {
                                    sqlresult.Append("Null,");
                                }
                                else
                                {
                                    sqlresult.Append("'" + item.DeletedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                                }

                                // Booleans are appended with their .NET text, True or False,
                                // without quotes. The statement depends on the database reading
                                // these words as boolean literals, as it reads the lowercase true
                                // and false in this method's WHERE and SET clauses.
                                sqlresult.Append(item.IsDeleted + ",");
                                sqlresult.Append(item.IsNewRecord + ",");
                                // Revision and RevisionCount are copied from the item as given;
                                // nothing in this method increments them on insert or update.
                                sqlresult.Append(item.Revision + ", ");
                                sqlresult.Append(item.RevisionCount + ", ");
                                // EscapeSqlLiteral turns a null Source or UpdatedSource into an
                                // empty quoted string, so these columns never receive SQL Null
                                // from this insert.
                                sqlresult.Append("'" + EscapeSqlLiteral(item.Source) + "', ");
                                sqlresult.Append("'" + EscapeSqlLiteral(item.UpdatedSource) + "', ");
                                // With no GlobalTime the closing values are still appended, but
                                // the statement is never run.
                                if (item.GlobalTime != null)
                                {
                                    sqlresult.Append("'" + item.GlobalTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                                }
                                else
                                {
                                    isNullCheck = true;
                                }

                                // BMR, Goal, GoalUnit and CalorieGoal are formatted by their own
                                // parameterless ToString rather than with UserMachineCultureInfo,
                                // and each is quoted.
                                sqlresult.Append('\'' + item.BMR.ToString() + "', ");
                                sqlresult.Append('\'' + item.Goal.ToString() + "', ");
                                sqlresult.Append('\'' + item.GoalUnit.ToString() + "', ");
                                sqlresult.Append('\'' + item.CalorieGoal.ToString() + "', ");
                                // The IsPartiallyTransferData value closes the VALUES list. Any
                                // column added to the list above must have a matching value
                                // appended before it.
                                sqlresult.Append(item.IsPartiallyTransferData.ToString(GeneralDeclaration.UserMachineCultureInfo) + ")");

                                // result stays 0 when the insert is skipped, and any nonzero
                                // return from ExecuteNonQuery is taken to mean the master row was
                                // written.
                                int result = 0;
                                // A master row with no GlobalTime is never inserted. Its VALUES
                                // list would lack that column, and later GlobalTime comparisons
                                // need a value.
                                if (!isNullCheck)
                                {
                                    result = conClass.ExecuteNonQuery(sqlresult.ToString());
                                }

                                // The flag is reset right after use because the detail inserts
                                // below reuse it for their own null GlobalTime check.
                                isNullCheck = false;
                                // newid starts at 0 and becomes the master id used by the detail
                                // inserts, the re-link step and the totals recalculation for this
                                // day.
                                int newid = 0;
                                if (result != 0)
                                {
                                    // The new master id is taken as the highest ASMeasurementID in
                                    // the whole table, not per patient. This relies on no other
                                    // insert landing between the insert above and this read on the
                                    // same database. When the insert was skipped or affected no
                                    // rows, newid stays 0, and any details written below are tied
                                    // to id 0.
                                    string query = "select max(ASMeasurementID) as result from ASMeasurements";
                                    DataTable dt = new DataTable();
                                    dt = conClass.ExecuteQuery(query).Tables[0];
                                    // Field<int> reads the aggregate from the single result row.
                                    // FirstOrDefault falls back to 0 only when the table has no
                                    // rows at all.
                                    newid = dt.AsEnumerable().Select(data => data.Field<int>("result")).FirstOrDefault();
                                }

                                // Details belong to this master through ASMeasurementOldId, which
                                // is matched against the id the item carried before any insert.
                                // That id is captured before the item is processed, so a new
                                // database id cannot break the link. With no details passed in,
                                // the result is null and the detail block is skipped.
                                List<ASMeasurementDetails> asDetails = asDetailsData?.Where(c => c.ASMeasurementOldId == old_asid)?.ToList();
                                // The filtered list is non-null whenever a detail list was passed
                                // in, even when no detail matches this master, so the branches
                                // below also run with an empty list.
                                if (asDetails != null)
                                {
                                    #region if any settings changed for same date then the update it
                                    // isCheck is true when the item comes from the AS80
                                    // device class or its Source starts with the IO or AN prefix.
                                    // Sources like these replace a same-day master outright. Other
                                    // sources merge detail entries by time of day.
                                    if (!isCheck)
                                    {
                                        // A row count above zero here means an older same-day
                                        // master existed and was already passed to
                                        // DeleteASMeasurementMasterData above, because a same-day
                                        // row that is equal or newer never reaches this block.
                                        if (dsDup.Tables[0].Rows.Count > 0)
                                        {
                                            // The local source is switched to the stored row's
                                            // Source. From here on, the IO/AN prefix test applies
                                            // to the existing record, not to the incoming one.
                                            source = dsDup.Tables[0].Rows[0]["Source"].ToString();
                                            // A same-day row that came from the device class, or
                                            // from an IO/AN source, is soft-deleted together with
                                            // all of its details. IsDeleted is set, GlobalTime
                                            // gets the current UTC time, and DeletedDate gets
                                            // local time, so the deletion carries a newer
                                            // timestamp than the data it removes.
                                            if (Convert.ToInt32(dsDup.Tables[0].Rows[0]["DeviceId"]) == Convert.ToInt32(Core.Enums.Devices.AS80))
                                            {
                                                // The id comes from the dsDup snapshot, so this
                                                // update targets the same stored master that
                                                // DeleteASMeasurementMasterData was given above.
                                                int id = Convert.ToInt32(dsDup.Tables[0].Rows[0]["ASMeasurementID"]);
                                                // Each timestamp is read from DateTime.Now when its
                                                // string is built, so the master and detail updates
                                                // can carry slightly different times.
                                                string sql1 = "update ASMeasurements set IsDeleted = true , GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "' , DeletedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "' where ASMeasurementID = " + id;
                                                int j = conClass.ExecuteNonQuery(sql1);
                                                // The per-minute lookup below filters on IsDeleted =
                                                // false. The details soft-deleted here are therefore
                                                // no longer found there and do not block incoming
                                                // details in the same minutes.
                                                sql1 = "update ASMeasurementDetails set IsDeleted = true , GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "', DeletedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "' where ASMeasurementID = " + id;
                                                j = conClass.ExecuteNonQuery(sql1);
                                            }
                                            else if (source.StartsWith(SoftwarePrefix.IO.ToString()) || source.StartsWith(SoftwarePrefix.AN.ToString()))
                                            {
                                                // This soft-delete matches the device branch. It
                                                // runs when the stored DeviceId is not Devices.AS80
                                                // but the stored Source carries the IO or AN prefix.
                                                // When neither holds, the old master is left to
                                                // DeleteASMeasurementMasterData alone.
                                                int id = Convert.ToInt32(dsDup.Tables[0].Rows[0]["ASMeasurementID"]);
                                                string sql1 = "update ASMeasurements set IsDeleted = true , GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "' , DeletedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "' where ASMeasurementID = " + id;
                                                int j = conClass.ExecuteNonQuery(sql1);
                                                sql1 = "update ASMeasurementDetails set IsDeleted = true , GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "', DeletedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "' where ASMeasurementID = " + id;
                                                j = conClass.ExecuteNonQuery(sql1);
                                            }

                                            // Each incoming detail is compared with the live
                                            // details of its patient, day and minute. It is then
                                            // dropped, inserted, or inserted after the stored
                                            // detail is removed.
                                            foreach (ASMeasurementDetails detailsitem in asDetails)
                                            {
                                                ASMeasurementDetails aSDetailItem = detailsitem;
                                                // The lookup covers every live detail of the
                                                // patient's day, not only details of the master
                                                // being replaced, so a detail stored under another
                                                // master still blocks or is replaced.
                                                StringBuilder detailssqlSelect = new StringBuilder();
                                                detailssqlSelect.Append("Select * from ASMeasurementDetails where ");
                                                detailssqlSelect.Append(" PatientId = " + aSDetailItem.PatientID + " And ");
                                                detailssqlSelect.Append(" Format(MeasurementDate,'yyyyMMdd') = '" + aSDetailItem.MeasurementDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' And ");
                                                // Detail duplicates are found by patient, calendar
                                                // day and minute. The database format 'hh:nn' is
                                                // matched against .NET "HH:mm", which gives a
                                                // 24-hour value such as 14:05. Two entries in the
                                                // same minute therefore count as the same slot.
                                                detailssqlSelect.Append(" Format(MeasurementTime,'hh:nn') = '" + aSDetailItem.MeasurementTimeWithDate.Value.ToString("HH:mm", GeneralDeclaration.UserMachineCultureInfo) + "' And Isdeleted = false ");
                                                // Only row 0 of the result is compared, so when
                                                // several live details share the minute, the rest
                                                // stay as they are.
                                                DataSet ds = conClass.ExecuteQuery(detailssqlSelect.ToString());
                                                // A stored detail in the same minute is removed only
                                                // if it is older than the incoming one. The -1 added
                                                // to the result list marks that replacement for the
                                                // caller.
                                                if (ds != null && ds.Tables[0].Rows.Count > 0 && Convert.ToDateTime(ds.Tables[0].Rows[0]["GlobalTime"]) < aSDetailItem.GlobalTime)
                                                {
                                                    // Example: a stored 14:05 detail with GlobalTime
                                                    // 08:00 and an incoming 14:05 detail with GlobalTime
                                                    // 08:10. The stored one is deleted and -1 is added
                                                    // here, then the insert below adds 1, giving -1, 1
                                                    // for this detail.
                                                    List<ASMeasurementDetails> aSMeasurementDetailsList = new List<ASMeasurementDetails>();
                                                    // UpdatedSource for the delete is built the same way
                                                    // as for the master above, from the stored detail's
                                                    // own Source.
                                                    aSMeasurementDetailsList.Add(new ASMeasurementDetails { ASMeasurementDetailID = Convert.ToInt32(ds.Tables[0].Rows[0]["ASMeasurementDetailID"]), UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, Convert.ToString(ds.Tables[0].Rows[0]["Source"])) });
                                                    GeneralDeclaration.isDuplicateCheck = 1;
                                                    this.DeleteSelectedASMeausrements(aSMeasurementDetailsList);
                                                    returnValue.Add(-1);
                                                }

                                                // A detail is inserted when its minute is free or
                                                // the stored one was just replaced. If the stored
                                                // detail is equal or newer, it stays and the
                                                // incoming one is dropped.
                                                if (ds == null || ds.Tables[0].Rows.Count == 0 || Convert.ToDateTime(ds.Tables[0].Rows[0]["GlobalTime"]) < aSDetailItem.GlobalTime)
                                                {
                                                    // The detail INSERT names 23 columns, and the value
                                                    // Appends below must follow the same order. The same
                                                    // column list appears in four INSERT builders in
                                                    // this method, and a change to one needs the same
                                                    // change in the other three.
                                                    StringBuilder detailssql = new StringBuilder();
                                                    detailssql.Append("Insert Into ASMeasurementDetails(PatientId,ASMeasurementID,MeasurementDate,MeasurementTime,NormalDuration,");
                                                    detailssql.Append("IntensiveDuration,StepWalked,StepRun,Comment,IncludeInGraph,IsAddedManually,IsUpdatedManually,DeviceId,");
                                                    detailssql.Append("CreatedDate,UpdatedDate,DeletedDate,IsDeleted,IsNewRecord,Revision,RevisionCount,[Source],[UpdatedSource],GlobalTime) ");

                                                    detailssql.Append("values( ");
                                                    // The patient column takes the currently selected
                                                    // patient, not the detail's PatientID used in the
                                                    // duplicate lookup above.
                                                    detailssql.Append(GeneralDeclaration.currentSelectedPatientId + ", ");
                                                    // The detail is tied to the master created in this
                                                    // call. That id is 0 if the master insert did not
                                                    // run.
                                                    detailssql.Append(newid + ", ");
                                                    detailssql.Append("'" + aSDetailItem.MeasurementDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                                                    // MeasurementTime receives the full date and time of
                                                    // MeasurementTimeWithDate, while MeasurementDate
                                                    // receives the detail's MeasurementDate as formatted
                                                    // by the culture.
                                                    detailssql.Append("'" + aSDetailItem.MeasurementTimeWithDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                                                    // Missing durations and step counts are stored as
                                                    // '0' through GetValueOrDefault.
                                                    detailssql.Append("'" + aSDetailItem.NormalDuration.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                                                    detailssql.Append("'" + aSDetailItem.IntensiveDuration.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                                                    detailssql.Append("'" + aSDetailItem.StepWalked.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                                                    detailssql.Append("'" + aSDetailItem.StepRun.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                                                    // A null Comment becomes SQL Null, while an empty
                                                    // string stays an empty quoted value, so the two
                                                    // remain distinguishable in the table.
                                                    if (aSDetailItem.Comment == null)
                                                    {
                                                        detailssql.Append("Null,");
                                                    }
                                                    else
                                                    {
                                                        // Comment is not passed through EscapeSqlLiteral. It
                                                        // doubles quotes inline instead, because null must
                                                        // become SQL Null rather than an empty string.
                                                        detailssql.Append("'" + aSDetailItem.Comment.Replace("'", "''") + "', ");
                                                    }

                                                    // IncludeInGraph, IsAddedManually and
                                                    // IsUpdatedManually are appended unquoted as True or
                                                    // False, like the master's flags.
                                                    detailssql.Append(aSDetailItem.IncludeInGraph + ", ");
                                                    detailssql.Append(aSDetailItem.IsAddedManually + ", ");
                                                    detailssql.Append(aSDetailItem.IsUpdatedManually + ",");
                                                    if (!aSDetailItem.DeviceId.HasValue)
                                                    {
                                                        detailssql.Append("0,");
                                                    }
                                                    else
                                                    {
                                                        detailssql.Append(aSDetailItem.DeviceId.GetValueOrDefault() + ",  ");
                                                    }

                                                    // CreatedDate, UpdatedDate and DeletedDate are
                                                    // copied from the detail; a missing UpdatedDate or
                                                    // DeletedDate becomes Null.
                                                    detailssql.Append("'" + aSDetailItem.CreatedDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                                                    if (!aSDetailItem.UpdatedDate.HasValue)
                                                    {
                                                        detailssql.Append("Null,");
                                                    }
                                                    else
                                                    {
                                                        detailssql.Append("'" + aSDetailItem.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                                                    }

                                                    if (!aSDetailItem.DeletedDate.HasValue)
                                                    {
                                                        detailssql.Append("Null,");
                                                    }
                                                    else
                                                    {
                                                        detailssql.Append("'" + aSDetailItem.DeletedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                                                    }

                                                    // IsDeleted is copied, so a detail that arrives
                                                    // already deleted is stored as a deleted row. Later
                                                    // live lookups, which filter on IsDeleted = false,
                                                    // skip it.
                                                    detailssql.Append(aSDetailItem.IsDeleted + ",");
                                                    detailssql.Append(aSDetailItem.IsNewRecord + ",");
                                                    detailssql.Append(aSDetailItem.Revision + ", ");
                                                    detailssql.Append(aSDetailItem.RevisionCount + ", ");
                                                    // A null detail Source is stored as an empty string.
                                                    // The existing-Source path looks details up by
                                                    // Source, so details stored with an empty Source all
                                                    // match one another there.
                                                    detailssql.Append("'" + EscapeSqlLiteral(aSDetailItem.Source) + "', ");
                                                    detailssql.Append("'" + EscapeSqlLiteral(aSDetailItem.UpdatedSource) + "', ");
                                                    if (aSDetailItem.GlobalTime != null)
                                                    {
                                                        detailssql.Append("'" + aSDetailItem.GlobalTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "')");
                                                    }
                                                    else
                                                    {
                                                        isNullCheck = true;
                                                    }

                                                    // A detail without GlobalTime is not written, since
                                                    // its VALUES list was never closed. Each detail
                                                    // written adds 1 to the result list.
                                                    if (!isNullCheck)
                                                    {
                                                        conClass.ExecuteNonQuery(detailssql.ToString());
                                                        returnValue.Add(1);
                                                    }

                                                    // Clearing the flag keeps one detail without
                                                    // GlobalTime from suppressing the next detail's
                                                    // insert.
                                                    isNullCheck = false;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // No master existed for this day, so every incoming
                                            // detail still goes through the per-minute duplicate
                                            // check before insert.
                                            foreach (ASMeasurementDetails detailsitem in asDetails)
                                            {
                                                // This loop repeats the per-minute merge of the
                                                // branch above. Only the surrounding condition
                                                // differs: no same-day master was found, so no
                                                // soft-delete comes before it.
                                                ASMeasurementDetails aSDetailItem = detailsitem;
                                                StringBuilder detailssqlSelect = new StringBuilder();
                                                detailssqlSelect.Append("Select * from ASMeasurementDetails where ");
                                                detailssqlSelect.Append(" PatientId = " + aSDetailItem.PatientID + " And ");
                                                detailssqlSelect.Append(" Format(MeasurementDate,'yyyyMMdd') = '" + aSDetailItem.MeasurementDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' And ");
                                                detailssqlSelect.Append(" Format(MeasurementTime,'hh:nn') = '" + aSDetailItem.MeasurementTimeWithDate.Value.ToString("HH:mm", GeneralDeclaration.UserMachineCultureInfo) + "' And Isdeleted = false ");
                                                // No same-day master was found, yet details for the
                                                // day can still be stored under other master ids, so
                                                // this minute lookup can still find rows to compare.
                                                DataSet ds = conClass.ExecuteQuery(detailssqlSelect.ToString());
                                                if (ds != null && ds.Tables[0].Rows.Count > 0 && Convert.ToDateTime(ds.Tables[0].Rows[0]["GlobalTime"]) < aSDetailItem.GlobalTime)
                                                {
                                                    List<ASMeasurementDetails> aSMeasurementDetailsList = new List<ASMeasurementDetails>();
                                                    aSMeasurementDetailsList.Add(new ASMeasurementDetails { ASMeasurementDetailID = Convert.ToInt32(ds.Tables[0].Rows[0]["ASMeasurementDetailID"]), UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, Convert.ToString(ds.Tables[0].Rows[0]["Source"])) });
                                                    GeneralDeclaration.isDuplicateCheck = 1;
                                                    this.DeleteSelectedASMeausrements(aSMeasurementDetailsList);
                                                    returnValue.Add(-1);
                                                }

                                                // Example: with no live detail at 07:15, ds has no
                                                // rows, the replacement above is skipped and this
                                                // test is true, so the detail is inserted and 1 is
                                                // added.
                                                if (ds == null || ds.Tables[0].Rows.Count == 0 || Convert.ToDateTime(ds.Tables[0].Rows[0]["GlobalTime"]) < aSDetailItem.GlobalTime)
                                                {
                                                    // This INSERT matches the one in the previous branch
                                                    // column for column, including the link to newid.
                                                    StringBuilder detailssql = new StringBuilder();
                                                    detailssql.Append("Insert Into ASMeasurementDetails(PatientId,ASMeasurementID,MeasurementDate,MeasurementTime,NormalDuration,");
                                                    detailssql.Append("IntensiveDuration,StepWalked,StepRun,Comment,IncludeInGraph,IsAddedManually,IsUpdatedManually,DeviceId,");
                                                    detailssql.Append("CreatedDate,UpdatedDate,DeletedDate,IsDeleted,IsNewRecord,Revision,RevisionCount,[Source],[UpdatedSource],GlobalTime) ");

                                                    detailssql.Append("values( ");
                                                    detailssql.Append(GeneralDeclaration.currentSelectedPatientId + ", ");
                                                    // newid is the master inserted for this day in this
                                                    // call. The re-link step further down also points
                                                    // the day's other live details at it.
                                                    detailssql.Append(newid + ", ");
                                                    detailssql.Append("'" + aSDetailItem.MeasurementDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                                                    detailssql.Append("'" + aSDetailItem.MeasurementTimeWithDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                                                    detailssql.Append("'" + aSDetailItem.NormalDuration.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                                                    detailssql.Append("'" + aSDetailItem.IntensiveDuration.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                                                    detailssql.Append("'" + aSDetailItem.StepWalked.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                                                    detailssql.Append("'" + aSDetailItem.StepRun.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                                                    if (aSDetailItem.Comment == null)
                                                    {
                                                        detailssql.Append("Null,");
                                                    }
                                                    else
                                                    {
                                                        detailssql.Append("'" + aSDetailItem.Comment.Replace("'", "''") + "', ");
                                                    }

                                                    detailssql.Append(aSDetailItem.IncludeInGraph + ", ");
                                                    detailssql.Append(aSDetailItem.IsAddedManually + ", ");
                                                    detailssql.Append(aSDetailItem.IsUpdatedManually + ",");
                                                    if (!aSDetailItem.DeviceId.HasValue)
                                                    {
                                                        detailssql.Append("0,");
                                                    }
                                                    else
                                                    {
                                                        detailssql.Append(aSDetailItem.DeviceId + ",  ");
                                                    }

                                                    detailssql.Append("'" + aSDetailItem.CreatedDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                                                    if (!aSDetailItem.UpdatedDate.HasValue)
                                                    {
                                                        detailssql.Append("Null,");
                                                    }
                                                    else
                                                    {
                                                        detailssql.Append("'" + aSDetailItem.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                                                    }

                                                    if (!aSDetailItem.DeletedDate.HasValue)
                                                    {
                                                        detailssql.Append("Null,");
                                                    }
                                                    else
                                                    {
                                                        detailssql.Append("'" + aSDetailItem.DeletedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                                                    }

                                                    detailssql.Append(aSDetailItem.IsDeleted + ",");
                                                    detailssql.Append(aSDetailItem.IsNewRecord + ",");
                                                    detailssql.Append(aSDetailItem.Revision + ", ");
                                                    detailssql.Append(aSDetailItem.RevisionCount + ", ");
                                                    detailssql.Append("'" + EscapeSqlLiteral(aSDetailItem.Source) + "', ");
                                                    detailssql.Append("'" + EscapeSqlLiteral(aSDetailItem.UpdatedSource) + "', ");
                                                    if (aSDetailItem.GlobalTime != null)
                                                    {
                                                        detailssql.Append("'" + aSDetailItem.GlobalTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "')");
                                                    }
                                                    else
                                                    {
                                                        isNullCheck = true;
                                                    }

                                                    if (!isNullCheck)
                                                    {
                                                        conClass.ExecuteNonQuery(detailssql.ToString());
                                                        returnValue.Add(1);
                                                    }

                                                    isNullCheck = false;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // For device or IO/AN sources that already have a row for
                                        // the day, the incoming details are not inserted here. The
                                        // row named by the first detail's ASMeasurementId is
                                        // soft-deleted only when the stored day is older than that
                                        // first detail. Only the first detail's GlobalTime is
                                        // compared.
                                        if (dsDup.Tables[0].Rows.Count > 0)
                                        {
                                            // asDetails.First() throws on an empty list. The catch
                                            // below then logs the exception and adds -1.
                                            if (Convert.ToDateTime(dsDup.Tables[0].Rows[0]["GlobalTime"]) < asDetails.First().GlobalTime)
                                            {
                                                // Example: stored day GlobalTime 10:00 and first
                                                // detail GlobalTime 10:20 make the test true, so the
                                                // two updates run, stamped with the current UTC
                                                // time. With 10:20 stored and 10:00 incoming,
                                                // nothing is written here.
                                                ASMeasurementDetails aSDetailItem = asDetails.First();
                                                var id = aSDetailItem.ASMeasurementId;
                                                // After this branch, the re-link step below still
                                                // moves every live detail of the day onto newid.
                                                // Details not soft-deleted here therefore end up
                                                // under the new master, although no incoming detail
                                                // was inserted.
                                                string sql1 = "update ASMeasurements set IsDeleted = true , GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "' , DeletedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "' where ASMeasurementID = " + id;
                                                int j = conClass.ExecuteNonQuery(sql1);
                                                sql1 = "update ASMeasurementDetails set IsDeleted = true , GlobalTime = '" + DateTime.Now.ToUniversalTime().ToString(GeneralDeclaration.UserMachineCultureInfo) + "', DeletedDate = '" + DateTime.Now.ToString(GeneralDeclaration.UserMachineCultureInfo) + "' where ASMeasurementID = " + id;
                                                j = conClass.ExecuteNonQuery(sql1);
                                            }
                                        }
                                        else
                                        {
                                            // When the day has no stored row, details from device
                                            // or IO/AN sources are inserted directly, with no
                                            // per-minute duplicate check.
                                            foreach (ASMeasurementDetails detailsitem in asDetails)
                                            {
                                                ASMeasurementDetails aSDetailItem = detailsitem;
                                                // Details inserted here skip the minute lookup, so
                                                // two incoming details for the same minute are both
                                                // stored under newid.
                                                StringBuilder detailssql = new StringBuilder();
                                                detailssql.Append("Insert Into ASMeasurementDetails(PatientId,ASMeasurementID,MeasurementDate,MeasurementTime,NormalDuration,");
                                                detailssql.Append("IntensiveDuration,StepWalked,StepRun,Comment,IncludeInGraph,IsAddedManually,IsUpdatedManually,DeviceId,");
                                                detailssql.Append("CreatedDate,UpdatedDate,DeletedDate,IsDeleted,IsNewRecord,Revision,RevisionCount,[Source],[UpdatedSource],GlobalTime) ");

                                                detailssql.Append("values( ");
                                                detailssql.Append(GeneralDeclaration.currentSelectedPatientId + ", ");
                                                detailssql.Append(newid + ", ");
                                                detailssql.Append("'" + aSDetailItem.MeasurementDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                                                detailssql.Append("'" + aSDetailItem.MeasurementTimeWithDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                                                detailssql.Append("'" + aSDetailItem.NormalDuration.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                                                detailssql.Append("'" + aSDetailItem.IntensiveDuration.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                                                detailssql.Append("'" + aSDetailItem.StepWalked.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                                                detailssql.Append("'" + aSDetailItem.StepRun.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                                                if (aSDetailItem.Comment == null)
                                                {
                                                    detailssql.Append("Null,");
                                                }
                                                else
                                                {
                                                    detailssql.Append("'" + aSDetailItem.Comment.Replace("'", "''") + "', ");
                                                }

                                                detailssql.Append(aSDetailItem.IncludeInGraph + ", ");
                                                detailssql.Append(aSDetailItem.IsAddedManually + ", ");
                                                detailssql.Append(aSDetailItem.IsUpdatedManually + ",");
                                                if (!aSDetailItem.DeviceId.HasValue)
                                                {
                                                    detailssql.Append("0,");
                                                }
                                                else
                                                {
                                                    detailssql.Append(aSDetailItem.DeviceId + ",  ");
                                                }

                                                detailssql.Append("'" + aSDetailItem.CreatedDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                                                if (!aSDetailItem.UpdatedDate.HasValue)
                                                {
                                                    detailssql.Append("Null,");
                                                }
                                                else
                                                {
                                                    detailssql.Append("'" + aSDetailItem.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                                                }

                                                if (!aSDetailItem.DeletedDate.HasValue)
                                                {
                                                    detailssql.Append("Null,");
                                                }
                                                else
                                                {
                                                    detailssql.Append("'" + aSDetailItem.DeletedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                                                }

                                                detailssql.Append(aSDetailItem.IsDeleted + ",");
                                                detailssql.Append(aSDetailItem.IsNewRecord + ",");
                                                detailssql.Append(aSDetailItem.Revision + ", ");
                                                detailssql.Append(aSDetailItem.RevisionCount + ", ");
                                                detailssql.Append("'" + EscapeSqlLiteral(aSDetailItem.Source) + "', ");
                                                detailssql.Append("'" + EscapeSqlLiteral(aSDetailItem.UpdatedSource) + "', ");
                                                if (aSDetailItem.GlobalTime != null)
                                                {
                                                    detailssql.Append("'" + aSDetailItem.GlobalTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "')");
                                                }
                                                else
                                                {
                                                    isNullCheck = true;
                                                }

                                                if (!isNullCheck)
                                                {
                                                    conClass.ExecuteNonQuery(detailssql.ToString());
                                                    returnValue.Add(1);
                                                }

                                                isNullCheck = false;
                                            }
                                        }
                                    }
                                    #endregion
                                }

                                // Every live detail of this patient and day is pointed at the new
                                // master id, including details kept from earlier imports. The
                                // day's totals therefore cover all surviving entries, not only the
                                // ones passed in.
                                sql = "select * from ASMeasurementDetails where PatientId = " + item.PatientID + " AND Format(MeasurementDate,'yyyyMMdd') = '" + item.MeasurementDate.Date.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "'  AND IsDeleted = false";
                                DataSet dsdetail = new DataSet();
                                dsdetail = conClass.ExecuteQuery(sql);

                                if (dsdetail != null)
                                {
                                    // Each matching detail is re-pointed with its own UPDATE by
                                    // ASMeasurementDetailID; when the day has no live details, the
                                    // loop does nothing.
                                    for (int i = 0; i < dsdetail.Tables[0].Rows.Count; i++)
                                    {
                                        StringBuilder sqlUpdate = new StringBuilder();
                                        sqlUpdate.Append("Update ASMeasurementDetails SET ");
                                        // Details that were under the replaced same-day master and
                                        // are still live are moved under newid here, together with
                                        // the details just inserted.
                                        sqlUpdate.Append("ASMeasurementID = " + newid);
                                        sqlUpdate.Append(" WHERE ASMeasurementDetailID = " + Convert.ToInt32(dsdetail.Tables[0].Rows[i]["ASMeasurementDetailID"]));
                                        conClass.ExecuteNonQuery(sqlUpdate.ToString());
                                    }
                                }

                                ASMeasurements asMasterData = new ASMeasurements();
                                List<ASMeasurementDetails> allASDetail = new List<ASMeasurementDetails>();
                                // Daily totals are recomputed from the stored details and written
                                // over the inserted master, so the totals always follow the
                                // details that exist. The update is skipped when the master has no
                                // details, and the inserted totals then remain.
                                allASDetail = this.GetAllMeasurementDetailsByASMeasurementMasterId(newid);
                                // Example: a new day whose incoming details were all dropped as
                                // older, with no other live details for that day, leaves nothing
                                // under newid, so the totals from the insert stay as sent.
                                if (allASDetail != null && allASDetail.Count > 0)
                                {
                                    // GetASMeasurementsToInsert builds the master values from the
                                    // detail list and the item's MeasurementDate. Only the id and
                                    // UpdatedSource are set on its result in this method.
                                    asMasterData = GeneralMethods.GetASMeasurementsToInsert(allASDetail, item.MeasurementDate);
                                    // Setting the id ties the recalculated values to the master
                                    // inserted above.
                                    asMasterData.ASMeasurementId = newid;
                                    // UpdatedSource is taken from the incoming item, not from the
                                    // recalculated object.
                                    asMasterData.UpdatedSource = item.UpdatedSource;
                                    this.UpdateASMeasurementMasterData(asMasterData, false);
                                }
                            }
                        }
                        else
                        {
                            // This branch handles a Source that already exists for the current
                            // patient. The stored row is overwritten only when the incoming
                            // GlobalTime is later. A null incoming GlobalTime compares as not
                            // later, so it never overwrites.
                            if (Convert.ToDateTime(tablecheck.Rows[0]["GlobalTime"]) < item.GlobalTime)
                            {
                                // The UPDATE rewrites every total from the incoming item before
                                // the bookkeeping fields. A missing total is stored as 0 instead
                                // of keeping the stored value.
                                StringBuilder sqlresult = new StringBuilder();
                                sqlresult.Append("Update ASMeasurements set ");
                                // SmileLevel is recomputed from TotalSteps rather than copied from
                                // the item. TotalSteps.Value throws when it is null, and that
                                // exception ends the whole call through the catch.
                                sqlresult.Append(" SmileLevel ='" + Convert.ToInt32(GeneralMethods.GetSmileRewadBasedOnTotalStepsWalked(item.TotalSteps.Value)) + "',");
                                // TotalDuration here uses GetValueOrDefault, so a missing value
                                // writes 0, whereas the insert path reads TotalDuration.Value.
                                sqlresult.Append(" TotalDuration = '" + item.TotalDuration.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                                sqlresult.Append(" TotalNormalDuration= '" + item.TotalNormalDuration.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                                sqlresult.Append(" TotalIntensiveDuration= '" + item.TotalIntensiveDuration.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                                sqlresult.Append(" TotalSteps= '" + item.TotalSteps.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                                sqlresult.Append(" TotalStepsWalked= '" + item.TotalStepsWalked.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                                sqlresult.Append(" TotalStepsRun= '" + item.TotalStepsRun.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                                sqlresult.Append(" TotalDistanceKm= '" + item.TotalDistanceKm.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                                sqlresult.Append(" TotalNormalDistanceKm= '" + item.TotalNormalDistanceKm.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                                sqlresult.Append(" TotalIntensiveDistanceKm= '" + item.TotalIntensiveDistanceKm.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                                sqlresult.Append(" TotalDistanceMiles= '" + item.TotalDistanceMile.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                                sqlresult.Append(" TotalNormalDistanceMiles= '" + item.TotalNormalDistanceMile.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                                sqlresult.Append(" TotalIntensiveDistanceMiles= '" + item.TotalIntensiveDistanceMile.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                                // MeasurementDate is overwritten as well, so an update matched by
                                // Source can move the stored master to another day.
                                sqlresult.Append(" MeasurementDate='" + item.MeasurementDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                                // An unset DeviceId writes device 0, as in the insert path.
                                if (!item.DeviceId.HasValue)
                                {
                                    sqlresult.Append("DeviceId=" + 0 + ",");
                                }
                                else
                                {
                                    sqlresult.Append("DeviceId=" + item.DeviceId.GetValueOrDefault() + ",  ");
                                }

                                // FatBurntOunce, FatBurntGram, DailyCalConsumption and both stride
                                // values write an unquoted 0 when missing and a quoted,
                                // culture-formatted value otherwise. A missing value therefore
                                // resets the stored column to 0.
                                if (!item.FatBurntOunce.HasValue)
                                {
                                    sqlresult.Append("FatBurntOunce=" + 0 + ",");
                                }
                                else
                                {
                                    sqlresult.Append("FatBurntOunce='" + item.FatBurntOunce.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                                }

                                if (!item.FatBurntGram.HasValue)
                                {
                                    sqlresult.Append("FatBurntGram=" + 0 + ",");
                                }
                                else
                                {
                                    sqlresult.Append("FatBurntGram='" + item.FatBurntGram.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                                }

                                if (!item.DailyCalConsumption.HasValue)
                                {
                                    sqlresult.Append("DailyCalConsumption=" + 0 + ",");
                                }
                                else
                                {
                                    sqlresult.Append("DailyCalConsumption='" + item.DailyCalConsumption.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                                }

                                if (!item.StrideRunCm.HasValue)
                                {
                                    sqlresult.Append("StrideRunCm=" + 0 + ",");
                                }
                                else
                                {
                                    sqlresult.Append("StrideRunCm='" + item.StrideRunCm.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                                }

                                if (!item.StrideWalkCm.HasValue)
                                {
                                    sqlresult.Append("StrideWalkCm=" + 0 + ",");
                                }
                                else
                                {
                                    sqlresult.Append("StrideWalkCm='" + item.StrideWalkCm.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                                }

                                // A missing UpdatedDate or DeletedDate clears the stored one to
                                // Null. For example, an item with IsDeleted false and no
                                // DeletedDate removes an earlier DeletedDate from the row.
                                if ((item.UpdatedDate == null))
                                {
                                    sqlresult.Append("UpdatedDate=Null,");
                                }
                                else
                                {
                                    sqlresult.Append(" UpdatedDate='" + item.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                                }

                                if (item.DeletedDate == null)
                                {
                                    sqlresult.Append(" DeletedDate=Null,");
                                }
                                else
                                {
                                    sqlresult.Append(" DeletedDate='" + item.DeletedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                                }

                                // Revision and IsDeleted are copied from the item. IsDeleted true
                                // marks the master deleted here and also triggers the detail
                                // soft-delete below.
                                sqlresult.Append(" Revision =" + item.Revision + " ,");
                                sqlresult.Append(" IsDeleted =" + item.IsDeleted + " ,");
                                // The update marks the row as no longer new, whatever the item
                                // says.
                                sqlresult.Append(" IsNewRecord =false,");
                                sqlresult.Append("RevisionCount = " + item.RevisionCount + ",");
                                // UpdatedSource is replaced, while Source is not in the SET list,
                                // because it is the match key of this UPDATE.
                                sqlresult.Append("UpdatedSource = '" + EscapeSqlLiteral(item.UpdatedSource) + "',");

                                if (item.GlobalTime != null)
                                {
                                    sqlresult.Append("GlobalTime = '" + item.GlobalTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                                }
                                else
                                {
                                    isNullCheck = true;
                                }

                                // BMR, Goal, GoalUnit and CalorieGoal are written only when they
                                // are set, so a missing value keeps the stored one.
                                if (!(item.BMR == null))
                                {
                                    // These four are written unquoted with default formatting
                                    // here, whereas the insert path quotes them.
                                    sqlresult.Append("BMR=" + item.BMR + ",  ");
                                }

                                if (!(item.Goal == null))
                                {
                                    sqlresult.Append("Goal=" + item.Goal + ",  ");
                                }

                                if (!(item.GoalUnit == null))
                                {
                                    sqlresult.Append("GoalUnit=" + item.GoalUnit + ",  ");
                                }

                                if (!(item.CalorieGoal == null))
                                {
                                    sqlresult.Append("CalorieGoal=" + item.CalorieGoal + ",  ");
                                }

                                // IsPartiallyTransferData is the last SET item and has no trailing
                                // comma, so any new SET item belongs before it and must end with
                                // its own comma.
                                sqlresult.Append("IsPartiallyTransferData=" + item.IsPartiallyTransferData);
                                // The update matches by Source alone, without the patient id used
                                // in the lookup above. Every row sharing this Source is changed.
                                sqlresult.Append(" where Source = '" + EscapeSqlLiteral(item.Source.ToString()) + "'");
                                // The update is skipped when the incoming GlobalTime is null,
                                // since the GlobalTime column would be left out.
                                if (!isNullCheck)
                                {
                                    conClass.ExecuteNonQuery(sqlresult.ToString());
                                }

                                // The flag is cleared before the detail loop below, which reuses
                                // it for each detail.
                                isNullCheck = false;
                                // When the incoming master is deleted, all details of the first
                                // row with this Source are soft-deleted with the incoming
                                // GlobalTime and DeletedDate. This keeps details from outliving
                                // their day.
                                if (item.IsDeleted)
                                {
                                    // This lookup is by Source alone, so when several rows share
                                    // the Source, only the details of row 0 are soft-deleted.
                                    string sqldel = "select * from ASMeasurements where Source = '" + EscapeSqlLiteral(item.Source.ToString()) + "'";
                                    DataSet dsdel = conClass.ExecuteQuery(sqldel.ToString());
                                    if (dsdel.Tables[0].Rows.Count > 0)
                                    {
                                        int id = Convert.ToInt32(dsdel.Tables[0].Rows[0]["ASMeasurementID"].ToString());
                                        if (item.DeletedDate == null)
                                        {
                                            // GlobalTime.Value is set here, because this branch is
                                            // entered only when the stored GlobalTime is earlier
                                            // than a non-null incoming GlobalTime. Unlike the
                                            // new-day soft-deletes, these details take the item's
                                            // GlobalTime and DeletedDate rather than the current
                                            // time.
                                            sqldel = "update ASMeasurementDetails set isDeleted = true, GlobalTime = '" + item.GlobalTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', DeletedDate = Null where ASMeasurementID = " + id;
                                        }
                                        else
                                        {
                                            sqldel = "update ASMeasurementDetails set isDeleted = true, GlobalTime = '" + item.GlobalTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', DeletedDate = '" + item.DeletedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "' where ASMeasurementID = " + id;
                                        }

                                        conClass.ExecuteNonQuery(sqldel);
                                    }
                                }
                            }

                            // Details from an existing-source master are attached to the stored
                            // master found by this item's Source above.
                            int contolMasterId = Convert.ToInt32(tablecheck.Rows[0]["ASMeasurementID"]);

                            // This detail step sits outside the GlobalTime test above, so it also
                            // runs when the stored master was newer and left unchanged. Incoming
                            // details are then still merged into that master by their own
                            // GlobalTime.
                            List<ASMeasurementDetails> asDetails = asDetailsData?.Where(c => c.ASMeasurementOldId == old_asid)?.ToList();
                            if (asDetails != null)
                            {
                                #region if any settings changed for same date then the update it

                                // Details are handled in list order, so an earlier detail's insert
                                // or update is visible to a later detail's Source and minute
                                // lookups.
                                foreach (ASMeasurementDetails detailsitem in asDetails)
                                {
                                    // A detail whose Source is already stored is updated in place.
                                    // An unknown Source takes the same per-minute duplicate path
                                    // used for new days.
                                    string sql1 = "select * from ASMeasurementDetails where Source = '" + EscapeSqlLiteral(detailsitem.Source.ToString()) + "'";
                                    DataTable ds = new DataTable();
                                    ds = conClass.ExecuteQuery(sql1).Tables[0];
                                    // The Source lookup has no patient filter, so a detail counts
                                    // as new only when no row in the whole table carries its
                                    // Source.
                                    if (ds == null || ds.Rows.Count == 0)
                                    {
                                        ASMeasurementDetails aSDetailItem = detailsitem;
                                        StringBuilder detailssqlSelect = new StringBuilder();
                                        detailssqlSelect.Append("Select * from ASMeasurementDetails where ");
                                        detailssqlSelect.Append(" PatientId = " + aSDetailItem.PatientID + " And ");
                                        detailssqlSelect.Append(" Format(MeasurementDate,'yyyyMMdd') = '" + aSDetailItem.MeasurementDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' And ");
                                        detailssqlSelect.Append(" Format(MeasurementTime,'hh:nn') = '" + aSDetailItem.MeasurementTimeWithDate.Value.ToString("HH:mm", GeneralDeclaration.UserMachineCultureInfo) + "' And Isdeleted = false ");
                                        DataSet dsduplicateInsert = new DataSet();
                                        // This lookup runs on a fresh ConnectionClass held in the
                                        // member connectionClass rather than on conClass; the
                                        // insert that follows uses conClass again.
                                        connectionClass = new ConnectionClass();
                                        dsduplicateInsert = connectionClass.ExecuteQuery(detailssqlSelect.ToString());
                                        // This replacement does not set isDuplicateCheck and adds
                                        // no -1, unlike the same step above.
                                        if (dsduplicateInsert != null && dsduplicateInsert.Tables[0].Rows.Count > 0 && Convert.ToDateTime(dsduplicateInsert.Tables[0].Rows[0]["GlobalTime"]) < aSDetailItem.GlobalTime)
                                        {
                                            // The delete request is built as in the new-day path,
                                            // from the stored detail's id and its own Source.
                                            List<ASMeasurementDetails> aSMeasurementDetailsList = new List<ASMeasurementDetails>();
                                            aSMeasurementDetailsList.Add(new ASMeasurementDetails { ASMeasurementDetailID = Convert.ToInt32(dsduplicateInsert.Tables[0].Rows[0]["ASMeasurementDetailID"]), UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, Convert.ToString(dsduplicateInsert.Tables[0].Rows[0]["Source"])) });
                                            this.DeleteSelectedASMeausrements(aSMeasurementDetailsList);
                                        }

                                        // Example: no live detail at 18:40 gives no rows, so the
                                        // detail is inserted under the stored master and 1 is
                                        // added. A stored 18:40 detail with a later or equal
                                        // GlobalTime keeps the incoming one out.
                                        if (dsduplicateInsert == null || dsduplicateInsert.Tables[0].Rows.Count == 0 || Convert.ToDateTime(dsduplicateInsert.Tables[0].Rows[0]["GlobalTime"]) < aSDetailItem.GlobalTime)
                                        {
                                            StringBuilder detailssql = new StringBuilder();
                                            detailssql.Append("Insert Into ASMeasurementDetails(PatientId,ASMeasurementID,MeasurementDate,MeasurementTime,NormalDuration,");
                                            detailssql.Append("IntensiveDuration,StepWalked,StepRun,Comment,IncludeInGraph,IsAddedManually,IsUpdatedManually,DeviceId,");
                                            detailssql.Append("CreatedDate,UpdatedDate,DeletedDate,IsDeleted,IsNewRecord,Revision,RevisionCount,[Source],UpdatedSource,GlobalTime) ");

                                            detailssql.Append("values( ");
                                            detailssql.Append(GeneralDeclaration.currentSelectedPatientId + ", ");
                                            detailssql.Append(contolMasterId + ", ");
                                            detailssql.Append("'" + aSDetailItem.MeasurementDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                                            detailssql.Append("'" + aSDetailItem.MeasurementTimeWithDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                                            detailssql.Append("'" + aSDetailItem.NormalDuration.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                                            detailssql.Append("'" + aSDetailItem.IntensiveDuration.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                                            detailssql.Append("'" + aSDetailItem.StepWalked.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                                            detailssql.Append("'" + aSDetailItem.StepRun.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',  ");
                                            if (aSDetailItem.Comment == null)
                                            {
                                                detailssql.Append("Null,");
                                            }
                                            else
                                            {
                                                detailssql.Append("'" + aSDetailItem.Comment.Replace("'", "''") + "', ");
                                            }

                                            detailssql.Append(aSDetailItem.IncludeInGraph + ", ");
                                            detailssql.Append(aSDetailItem.IsAddedManually + ", ");
                                            detailssql.Append(aSDetailItem.IsUpdatedManually + ",");
                                            if (!aSDetailItem.DeviceId.HasValue)
                                            {
                                                detailssql.Append("0,");
                                            }
                                            else
                                            {
                                                detailssql.Append(aSDetailItem.DeviceId.GetValueOrDefault() + ",  ");
                                            }

                                            detailssql.Append("'" + aSDetailItem.CreatedDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                                            if (!aSDetailItem.UpdatedDate.HasValue)
                                            {
                                                detailssql.Append("Null,");
                                            }
                                            else
                                            {
                                                detailssql.Append("'" + aSDetailItem.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                                            }

                                            if (!aSDetailItem.DeletedDate.HasValue)
                                            {
                                                detailssql.Append("Null,");
                                            }
                                            else
                                            {
                                                detailssql.Append("'" + aSDetailItem.DeletedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                                            }

                                            detailssql.Append(aSDetailItem.IsDeleted + ",");
                                            detailssql.Append(aSDetailItem.IsNewRecord + ",");
                                            detailssql.Append(aSDetailItem.Revision + ", ");
                                            detailssql.Append(aSDetailItem.RevisionCount + ", ");
                                            detailssql.Append("'" + EscapeSqlLiteral(aSDetailItem.Source) + "', ");
                                            detailssql.Append("'" + EscapeSqlLiteral(aSDetailItem.UpdatedSource) + "', ");
                                            if (aSDetailItem.GlobalTime != null)
                                            {
                                                detailssql.Append("'" + aSDetailItem.GlobalTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "')");
                                            }
                                            else
                                            {
                                                isNullCheck = true;
                                            }

                                            if (!isNullCheck)
                                            {
                                                conClass.ExecuteNonQuery(detailssql.ToString());
                                                returnValue.Add(1);
                                            }

                                            isNullCheck = false;
                                        }
                                    }
                                    else
                                    {
                                        // A known detail is overwritten only when the incoming
                                        // GlobalTime is later. The 2 added to the result list
                                        // marks an update, where 1 marks an insert.
                                        if (Convert.ToDateTime(ds.Rows[0]["GlobalTime"]) < detailsitem.GlobalTime)
                                        {
                                            // Example: a stored detail with GlobalTime 11:00 and
                                            // an incoming one with 11:30 gives the UPDATE and a 2
                                            // in the result. With 11:30 stored and 11:00 incoming,
                                            // nothing is written and no code is added.
                                            StringBuilder detailsresult = new StringBuilder();
                                            detailsresult.Append("Update ASMeasurementDetails set ");
                                            // The detail is moved under the master found by this
                                            // item's Source, even if it was stored under a
                                            // different master before.
                                            detailsresult.Append(" ASMeasurementID ='" + contolMasterId + "',");
                                            detailsresult.Append(" MeasurementDate ='" + detailsitem.MeasurementDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                                            // MeasurementDate and MeasurementTime are both
                                            // overwritten, so a detail matched by Source can shift
                                            // to another minute or day; MeasurementTime gets the
                                            // full date and time.
                                            detailsresult.Append(" MeasurementTime ='" + detailsitem.MeasurementTimeWithDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                                            detailsresult.Append(" NormalDuration= '" + detailsitem.NormalDuration.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                                            detailsresult.Append(" IntensiveDuration= '" + detailsitem.IntensiveDuration.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                                            detailsresult.Append(" StepWalked= '" + detailsitem.StepWalked.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                                            detailsresult.Append(" StepRun= '" + detailsitem.StepRun.GetValueOrDefault().ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                                            if (detailsitem.Comment == null)
                                            {
                                                detailsresult.Append("Comment=Null,");
                                            }
                                            else
                                            {
                                                detailsresult.Append(" Comment = '" + detailsitem.Comment.Replace("'", "''") + "', ");
                                            }

                                            detailsresult.Append(" IncludeInGraph=" + detailsitem.IncludeInGraph + ",");
                                            detailsresult.Append(" IsAddedManually=" + detailsitem.IsAddedManually + ",");
                                            detailsresult.Append(" IsUpdatedManually=" + detailsitem.IsUpdatedManually + ",");

                                            if (!detailsitem.DeviceId.HasValue)
                                            {
                                                detailsresult.Append("DeviceId=" + 0 + ",");
                                            }
                                            else
                                            {
                                                detailsresult.Append("DeviceId=" + detailsitem.DeviceId.GetValueOrDefault() + ",  ");
                                            }

                                            if ((detailsitem.UpdatedDate == null))
                                            {
                                                detailsresult.Append(" UpdatedDate = Null,");
                                            }
                                            else
                                            {
                                                detailsresult.Append(" UpdatedDate='" + detailsitem.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                                            }

                                            if (detailsitem.DeletedDate == null)
                                            {
                                                detailsresult.Append(" DeletedDate=Null,");
                                            }
                                            else
                                            {
                                                detailsresult.Append(" DeletedDate='" + detailsitem.DeletedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                                            }

                                            // RevisionCount and Revision are copied as sent;
                                            // Revision is the last SET item and carries no
                                            // trailing comma.
                                            detailsresult.Append(" RevisionCount = " + detailsitem.RevisionCount + ",");
                                            if (detailsitem.GlobalTime != null)
                                            {
                                                detailsresult.Append(" GlobalTime = '" + detailsitem.GlobalTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                                            }
                                            else
                                            {
                                                isNullCheck = true;
                                            }

                                            // IsDeleted is copied, so an incoming deleted detail
                                            // marks every detail row that shares its Source as
                                            // deleted.
                                            detailsresult.Append(" IsDeleted =" + detailsitem.IsDeleted + " ,");
                                            detailsresult.Append(" UpdatedSource = '" + EscapeSqlLiteral(detailsitem.UpdatedSource) + "' ,");
                                            // IsNewRecord is forced to false, as in the master
                                            // update.
                                            detailsresult.Append(" IsNewRecord =false,");
                                            detailsresult.Append(" Revision =" + detailsitem.Revision + " ");
                                            // The detail update also matches by Source alone, so
                                            // every detail row with this Source is changed.
                                            detailsresult.Append(" where Source = '" + EscapeSqlLiteral(detailsitem.Source.ToString()) + "'");
                                            if (!isNullCheck)
                                            {
                                                conClass.ExecuteNonQuery(detailsresult.ToString());
                                                returnValue.Add(2);
                                            }

                                            isNullCheck = false;
                                        }
                                    }
                                }

                                #endregion
                            }

                            ASMeasurements asMasterData = new ASMeasurements();
                            List<ASMeasurementDetails> allASDetail = new List<ASMeasurementDetails>();
                            // The totals of the target master are rebuilt from its remaining
                            // details. When it has none, the master is deleted, so a day with no
                            // entries does not stay with stale totals.
                            allASDetail = this.GetAllMeasurementDetailsByASMeasurementMasterId(contolMasterId);
                            if (allASDetail != null && allASDetail.Count > 0)
                            {
                                // The totals are rebuilt from every detail now under the stored
                                // master, including ones this call did not touch, with the item's
                                // MeasurementDate passed in.
                                asMasterData = GeneralMethods.GetASMeasurementsToInsert(allASDetail, item.MeasurementDate);
                                asMasterData.ASMeasurementId = contolMasterId;
                                asMasterData.UpdatedSource = item.UpdatedSource;
                                // The stored master's totals are overwritten with these values
                                // even when the master UPDATE above was skipped because the stored
                                // row was newer.
                                this.UpdateASMeasurementMasterData(asMasterData, false);
                            }
                            else
                            {
                                List<ASMeasurements> dataToDelete = new List<ASMeasurements>();
                                // The id and Source are those of the stored master found by
                                // this item's Source above.
                                dataToDelete.Add(new ASMeasurements { ASMeasurementId = contolMasterId, UpdatedSource = GeneralMethods.UpdateSource(SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, item.Source) });
                                // This delete also runs when the stored master was newer and the
                                // incoming item changed nothing, as long as the detail lookup for
                                // that master returns none.
                                this.DeleteASMeasurementMasterData(dataToDelete);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                returnValue.Add(-1);
            }

            // Codes appear in the order the actions ran. A final -1 may come from the catch or
            // from the last detail replacement, and earlier codes stay in the list after an
            // exception.
            return returnValue;
        }

        /// <summary>
        /// Doubles single quotes so the text can be placed inside a quoted SQL literal.
        /// </summary>
        /// <param name="value">Text value, may be null.</param>
        /// <returns>The quoted-literal text, or an empty string for null.</returns>
        private static string EscapeSqlLiteral(string value)
        {
            // Null becomes an empty literal. Single quotes are doubled, so O'Brien is written as
            // O''Brien inside the quotes.
            return value == null ? string.Empty : value.Replace("'", "''");
        }
    }
}
