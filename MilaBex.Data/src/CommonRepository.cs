/*
 * Reads and writes lookup, version, identity and synchronization tables through ConnectionClass,
 * building every SQL statement as a string. Text values are spliced in as quoted literals after
 * EscapeSql or an inline Replace doubles their single quotes. Each instance method assigns a fresh
 * ConnectionClass to the shared field before its queries, so no connection state carries over
 * between calls. Most methods catch exceptions, write them to the application error log and return
 * a sentinel (null, 0, an empty string or a -1 entry). GetVersionDetail, GetLastUsedIdentity and
 * UpdateSourceForDeviceId have no catch, so their failures reach the caller.
 */
#region "Namespace"
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using MilaBex.Core;
using MilaBex.Core.Entity;
using System.Text;
using MilaBex.Core.Utility;
#endregion 

namespace MilaBex.Data
{
    /// <summary>
    /// Contains methods related to lookup, version, identity and synchronization tables.
    /// </summary>
    public class CommonRepository
    {
        /// <summary>
        /// Shared connection holder; each instance method overwrites it with a new ConnectionClass
        /// before use, so calls never depend on a connection left by an earlier call.
        /// </summary>
        ConnectionClass oConnectionClass;

        /// <summary>
        /// Escapes a value for use inside a quoted SQL string literal.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSql(string value)
        {
            // Doubling each quote keeps the value inside one SQL string literal, e.g. it's becomes
            // it''s. A null input stays null, and concatenating it into "'" + null + "'" gives the
            // empty literal ''.
            return value == null ? null : value.Replace("'", "''");
        }

        #region "LookupMaster & Lookupdetails"
        /// <summary>
        /// Get lookup master
        /// </summary>
        /// <param name="lookupName"></param>
        /// <returns></returns>
        public List<LookupMaster> GetLookupMaster(string lookupName)
        {
            try
            {
                // The returned list is empty when no master row matches, and null only when the
                // query or the row mapping throws.
                oConnectionClass = new ConnectionClass();

                // Only rows with IsDeleted = false are read, so a soft-deleted master with this
                // name is never returned even though it still exists in the table.
                string selectQuery = "select LookupMasterId,Name,Description,ValueFormat from LookupMaster where  IsDeleted = false and Name = '" + EscapeSql(lookupName) + "' ";

                DataTable dt = new DataTable();
                // Assumes ExecuteQuery returns a DataSet with at least one table; if Tables[0] is
                // missing, the exception is caught below and the method returns null.
                dt = oConnectionClass.ExecuteQuery(selectQuery).Tables[0];

                // Field<int> throws on a DBNull LookupMasterId, while the string fields map DBNull
                // to null; a throw here surfaces during ToList and falls into the catch.
                var lookupMaster = from data in dt.AsEnumerable()
                                   select new LookupMaster
                                   {
                                       LookupMasterId = data.Field<int>("LookupMasterId"),
                                       Name = data.Field<string>("Name"),
                                       Description = data.Field<string>("Description"),
                                       ValueFormat = data.Field<string>("ValueFormat")
                                   };
                return lookupMaster.ToList();
            }
            catch (Exception ex)
            {
                // Callers must tell null (error) apart from an empty list (no match), since both
                // are possible results.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// Get lookup details by lookup master name
        /// </summary>
        /// <param name="LookupMasterName"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public List<LookupDetails> GetLookupDetailsByLookupName(string LookupMasterName, string culture)
        {
            try
            {
                oConnectionClass = new ConnectionClass();

                // The comma join together with the LookupMasterId equality acts as an inner join;
                // both the detail row and its master must be undeleted, and the detail must match
                // the requested culture exactly.
                string selectQuery = "select LookupDetailsId,LookupDetails.LookupMasterId,Culture,LookupDetails.Description,LookupDetails.Value,DisplayText,PrintText,Sequence,IsDefault from LookupDetails,LookupMaster where LookupMaster.LookupMasterId = LookupDetails.LookupMasterId  and LookupMaster.Name='" + EscapeSql(LookupMasterName) + "' and Culture = '" + EscapeSql(culture) + "' and LookupDetails.IsDeleted = false and LookupMaster.IsDeleted = false";

                DataTable dt = new DataTable();
                dt = oConnectionClass.ExecuteQuery(selectQuery).Tables[0];

                // Sorting happens in memory after the query, so the SQL has no ORDER BY; the
                // default string comparer places a null DisplayText ahead of any text.
                var Lookup = from data in dt.AsEnumerable().OrderBy(data => data.Field<string>("DisplayText"))
                             select new LookupDetails
                            {
                                // Sequence is read as int? so a missing sequence maps to null, but
                                // IsDefault uses Field<bool>, which throws on DBNull and makes the
                                // whole call return null.
                                LookupDetailsId = data.Field<int>("LookupDetailsId"),
                                LookupMasterId = data.Field<int>("LookupMasterId"),
                                Culture = data.Field<string>("Culture"),
                                Description = data.Field<string>("Description"),
                                Value = data.Field<string>("Value"),
                                DisplayText = data.Field<string>("DisplayText"),
                                PrintText = data.Field<string>("PrintText"),
                                Sequence = data.Field<int?>("Sequence"),
                                IsDefault = data.Field<bool>("IsDefault")
                            };
                return Lookup.ToList();
            }
            catch (Exception ex)
            {
                // Logs and returns null on any failure, including a cast failure for a single row,
                // so one bad row hides all other rows.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// Get All LookupDetails
        /// </summary>
        /// <param name="culture"></param>
        /// <returns></returns>
        public List<LookupDetails> GetAllLookupDetails(string culture)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                // Unlike GetLookupDetailsByLookupName, this query returns details for every
                // undeleted master in the culture and carries each master's Name and ValueFormat
                // on every row. Callers can therefore group the details by lookup name without a
                // second query.
                string selectQuery = "select LookupMaster.Name,LookupMaster.ValueFormat,LookupDetails.LookupDetailsId, LookupDetails.LookupMasterId, LookupDetails.Culture, LookupDetails.[Value], LookupDetails.DisplayText, LookupDetails.PrintText, LookupDetails.Sequence, LookupDetails.IsDefault from LookupMaster,LookupDetails where LookupMaster.LookupMasterId = LookupDetails.LookupMasterId  and Culture = '" + EscapeSql(culture) + "' and LookupDetails.IsDeleted = false and LookupMaster.IsDeleted = false";

                DataTable dt = new DataTable();
                dt = oConnectionClass.ExecuteQuery(selectQuery).Tables[0];

                var lookupDetails = from data in dt.AsEnumerable()

                                    select new LookupDetails
                                    {
                                        // Description is not selected in this query, so the
                                        // Description property of each returned LookupDetails is
                                        // never set here.
                                        Name = data.Field<string>("Name"),
                                        ValueFormat = data.Field<string>("ValueFormat"),
                                        LookupDetailsId = data.Field<int>("LookupDetailsId"),
                                        LookupMasterId = data.Field<int>("LookupMasterId"),
                                        Culture = data.Field<string>("Culture"),
                                        Value = data.Field<string>("Value"),
                                        DisplayText = data.Field<string>("DisplayText"),
                                        PrintText = data.Field<string>("PrintText"),
                                        Sequence = data.Field<int?>("Sequence"),
                                        IsDefault = data.Field<bool>("IsDefault")
                                    };
                return lookupDetails.ToList();
            }
            catch (Exception ex)
            {
                // Returns null on failure; an empty list means the culture has no undeleted
                // details.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// Get all lookup details according to culture for sync
        /// </summary>
        /// <param name="culture"></param>
        /// <returns></returns>
        public List<LookupDetails> GetLookupDetails(string culture)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                // No join with LookupMaster here: details are filtered only on their own IsDeleted
                // flag, so details whose master is soft-deleted are still returned.
                string selectQuery = "select LookupDetailsId, LookupMasterId , Culture, [Value], DisplayText, PrintText, Sequence, IsDefault from LookupDetails where Culture = '" + EscapeSql(culture) + "' and IsDeleted = false";

                DataTable dt = new DataTable();
                dt = oConnectionClass.ExecuteQuery(selectQuery).Tables[0];

                var lookupDetails = from data in dt.AsEnumerable()

                                    select new LookupDetails
                                    {
                                        LookupDetailsId = data.Field<int>("LookupDetailsId"),
                                        LookupMasterId = data.Field<int>("LookupMasterId"),
                                        Culture = data.Field<string>("Culture"),
                                        Value = data.Field<string>("Value"),
                                        DisplayText = data.Field<string>("DisplayText"),
                                        PrintText = data.Field<string>("PrintText"),
                                        Sequence = data.Field<int?>("Sequence"),
                                        IsDefault = data.Field<bool>("IsDefault")
                                    };
                // Rows keep the order the database returns, because neither the query nor the
                // mapping sorts them.
                return lookupDetails.ToList();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }

        /// <summary>
        /// Get all lookup master
        /// </summary>
        /// <returns></returns>
        public List<LookupMaster> GetAllLookupMaster()
        {
            try
            {
                oConnectionClass = new ConnectionClass();

                // string.Format has no arguments here, so the text passes through unchanged.
                string selectQuery = string.Format("select LookupMasterId, Name, Description, ValueFormat from LookupMaster where  IsDeleted = false");

                DataTable dt = new DataTable();
                dt = oConnectionClass.ExecuteQuery(selectQuery).Tables[0];

                var lookupMaster = from data in dt.AsEnumerable()
                                   select new LookupMaster
                                   {
                                       LookupMasterId = data.Field<int>("LookupMasterId"),
                                       Name = data.Field<string>("Name"),
                                       Description = data.Field<string>("Description"),
                                       ValueFormat = data.Field<string>("ValueFormat")
                                   };
                // Returns every undeleted master; the list is empty when there are none and null
                // only on failure.
                return lookupMaster.ToList();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }


        /// <summary>
        /// Insert and Update methods for LookupDetails
        /// </summary>
        /// <param name="lookupDetails"></param>
        /// <param name="lookupMasterData"></param>
        public List<int> InsertUpdateSyncResponceforlookupdetails(List<LookupDetails> lookupDetails, List<LookupMaster> lookupMasterData)
        {
            // Result codes per detail row: 1 for an inserted detail, 2 for an updated detail, and
            // a single -1 appended when an exception stops processing. Master inserts and updates
            // add no entry, so a master with no matching details leaves no trace in the list.
            List<int> rowCount = new List<int>();
            // This local variable shadows the class field; the loop below replaces it with a new
            // ConnectionClass for each master.
            var oConnectionClass = new ConnectionClass();

            try
            {
                // Masters are matched to local rows by Name, not by LookupMasterId, because the
                // incoming ids belong to the sender and need not equal local ids.
                foreach (LookupMaster lookupmaster in lookupMasterData)
                {
                    oConnectionClass = new ConnectionClass();
                    // The name check ignores IsDeleted, so a soft-deleted local master with the
                    // same name takes the update path and is overwritten with the incoming
                    // IsDeleted value.
                    var selectQuery = "select LookupMasterId from LookupMaster where [Name] = '" + EscapeSql(lookupmaster.Name) + "'";
                    var lookupmasterId = new DataTable();
                    lookupmasterId = oConnectionClass.ExecuteQuery(selectQuery).Tables[0];

                    // No local row with this name means the master and all its details are
                    // inserted; otherwise the master is updated and each detail is inserted or
                    // updated one by one.
                    if (lookupmasterId == null || lookupmasterId.Rows.Count == 0)
                    {
                        //Insert
                        var lookupMasterSb = new StringBuilder();
                        // The column order here must match the order of the values appended below,
                        // since the values are positional.
                        lookupMasterSb.Append("Insert Into [LookupMaster](Name,Description,ValueFormat,CreatedDate,UpdatedDate,Revision,DeletedDate,IsDeleted) ");
                        lookupMasterSb.Append("values( ");
                        // Name and ValueFormat are dereferenced without a null check, so a null
                        // there throws a NullReferenceException, which the catch turns into a -1
                        // entry.
                        lookupMasterSb.Append("'" + lookupmaster.Name.ToString(GeneralDeclaration.UserMachineCultureInfo).Replace("'", "''") + "', ");
                        if (lookupmaster.Description == null) lookupMasterSb.Append("Null,"); else lookupMasterSb.Append("'" + lookupmaster.Description.ToString(GeneralDeclaration.UserMachineCultureInfo).Replace("'", "''") + "', ");
                        lookupMasterSb.Append("'" + lookupmaster.ValueFormat.ToString(GeneralDeclaration.UserMachineCultureInfo).Replace("'", "''") + "', ");
                        // CreatedDate.Value throws when CreatedDate is null. Dates are written as
                        // quoted text in the user machine culture, so the database must parse that
                        // culture's date format.
                        lookupMasterSb.Append("'" + lookupmaster.CreatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        if (!lookupmaster.UpdatedDate.HasValue) lookupMasterSb.Append("NULL,"); else lookupMasterSb.Append("'" + lookupmaster.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        lookupMasterSb.Append(lookupmaster.Revision.ToString() + ",");
                        if (!lookupmaster.DeletedDate.HasValue) lookupMasterSb.Append("NULL,"); else lookupMasterSb.Append("'" + lookupmaster.DeletedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        // Concatenating a bool yields True or False as bare words in the SQL.
                        lookupMasterSb.Append(lookupmaster.IsDeleted + ")");

                        // This method opens no transaction, so statements already run stay in
                        // place if a later one throws.
                        oConnectionClass.ExecuteNonQuery(lookupMasterSb.ToString());

                        // The new master's id is taken as the highest LookupMasterId right after
                        // the insert, which assumes ids only grow and that no other insert runs in
                        // between.
                        var lookupmasterAutoId = String.Format("select max(LookupMasterId) as result1 from LookupMaster ");
                        var MaxlookupmasterId = new DataTable();
                        MaxlookupmasterId = oConnectionClass.ExecuteQuery(lookupmasterAutoId).Tables[0];
                        // FirstOrDefault yields 0 if the table is somehow empty; with one row from
                        // max() it yields that value.
                        var lastlookupmasterId = (from data in MaxlookupmasterId.AsEnumerable()

                                                  select data.Field<int>("result1")

                                                  ).FirstOrDefault();

                        // Details are tied to the master by the sender's LookupMasterId. For
                        // example, incoming master id 7 that received local id 42 gets every
                        // detail carrying LookupMasterId 7, and those details are written with 42.
                        var lookups = lookupDetails.Where(t => t.LookupMasterId == lookupmaster.LookupMasterId).ToList();

                        if (lookups != null)
                        {
                            foreach (LookupDetails lookup in lookups)
                            {
                                var l = lookup;
                                var lookupDetailSb = new StringBuilder();
                                lookupDetailSb.Append("Insert Into [LookupDetails](LookupMasterId,Culture,Description,[Value],DisplayText,PrintText,Sequence,IsDefault,CreatedDate,UpdatedDate,Revision,DeletedDate,IsDeleted) ");
                                lookupDetailSb.Append("values( ");
                                // The new local master id replaces the detail's incoming
                                // LookupMasterId.
                                lookupDetailSb.Append(lastlookupmasterId + ",");
                                lookupDetailSb.Append("'" + l.Culture.ToString(GeneralDeclaration.UserMachineCultureInfo).Replace("'", "''") + "', ");
                                if (l.Description == null) lookupDetailSb.Append("Null,"); else lookupDetailSb.Append("'" + l.Description.ToString(GeneralDeclaration.UserMachineCultureInfo).Replace("'", "''") + "', ");
                                lookupDetailSb.Append("'" + l.Value.ToString(GeneralDeclaration.UserMachineCultureInfo).Replace("'", "''") + "', ");
                                if (l.DisplayText == null) lookupDetailSb.Append("NULL,"); else lookupDetailSb.Append("'" + l.DisplayText.ToString(GeneralDeclaration.UserMachineCultureInfo).Replace("'", "''") + "', ");
                                if (l.PrintText == null) lookupDetailSb.Append("NULL,"); else lookupDetailSb.Append("'" + l.PrintText.ToString(GeneralDeclaration.UserMachineCultureInfo).Replace("'", "''") + "', ");
                                // A missing Sequence is stored as 0 rather than NULL, so readers
                                // later see 0 where the sender had no sequence.
                                if (!l.Sequence.HasValue) lookupDetailSb.Append(0 + ","); else lookupDetailSb.Append(l.Sequence.ToString() + ",");
                                lookupDetailSb.Append(l.IsDefault + ",");
                                lookupDetailSb.Append("'" + l.CreatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                                if (!l.UpdatedDate.HasValue) lookupDetailSb.Append("NULL,"); else lookupDetailSb.Append("'" + l.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                                // A missing Revision is likewise written as 0.
                                if (!l.Revision.HasValue)
                                    lookupDetailSb.Append("0,");
                                else
                                    lookupDetailSb.Append(l.Revision.ToString() + ",");
                                if (!l.DeletedDate.HasValue) lookupDetailSb.Append("NULL,"); else lookupDetailSb.Append("'" + l.DeletedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                                lookupDetailSb.Append(l.IsDeleted + ")");

                                oConnectionClass.ExecuteNonQuery(lookupDetailSb.ToString());
                                // Each inserted detail adds 1 to the result list.
                                rowCount.Add(1);
                            }
                        }
                    }
                    else
                    {
                        //Update
                        var lookupMasterSb = new StringBuilder();
                        // The WHERE clause matches by Name, so Name itself is never changed by
                        // this update.
                        lookupMasterSb.Append("Update LookupMaster set ");
                        if (lookupmaster.Description == null) lookupMasterSb.Append("Description=Null,"); else lookupMasterSb.Append("Description='" + lookupmaster.Description.ToString(GeneralDeclaration.UserMachineCultureInfo).Replace("'", "''") + "', ");
                        lookupMasterSb.Append("ValueFormat='" + lookupmaster.ValueFormat.ToString(GeneralDeclaration.UserMachineCultureInfo).Replace("'", "''") + "', ");
                        lookupMasterSb.Append("CreatedDate='" + lookupmaster.CreatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        if (!lookupmaster.UpdatedDate.HasValue) lookupMasterSb.Append("UpdatedDate=NULL,"); else lookupMasterSb.Append("UpdatedDate='" + lookupmaster.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        lookupMasterSb.Append("Revision = " + lookupmaster.Revision.ToString() + ",");
                        if (!lookupmaster.DeletedDate.HasValue) lookupMasterSb.Append("DeletedDate=NULL,"); else lookupMasterSb.Append("DeletedDate='" + lookupmaster.DeletedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                        lookupMasterSb.Append("IsDeleted=" + lookupmaster.IsDeleted);
                        // Name is escaped through EscapeSql here, matching the lookup query above,
                        // so both statements compare against the same text.
                        lookupMasterSb.Append(" where Name = '" + EscapeSql(lookupmaster.Name) + "' ");

                        oConnectionClass.ExecuteNonQuery(lookupMasterSb.ToString());

                        // Re-reads the local id by name so the detail queries below use the local
                        // key rather than the sender's id.
                        selectQuery = "select LookupMasterId as result1 from LookupMaster where Name = '" + EscapeSql(lookupmaster.Name) + "'";
                        var masterId = new DataTable();
                        masterId = oConnectionClass.ExecuteQuery(selectQuery).Tables[0];
                        var lookupmasterId2 = (from data in masterId.AsEnumerable()
                                               select data.Field<int>("result1")
                                    ).FirstOrDefault();

                        // The same sender-side id filter as in the insert path selects this
                        // master's details from the incoming list.
                        var lookups = lookupDetails.Where(t => t.LookupMasterId == lookupmaster.LookupMasterId).ToList();

                        if (lookups != null)
                        {
                            foreach (LookupDetails lookup in lookups)
                            {
                                var l = lookup;
                                // A detail is identified by its Value, Culture and local master
                                // id; a difference in any of the three makes it count as a new
                                // row.
                                var lookupDetailsId = "select LookupDetailsId as result1 from LookupDetails where Value= '" + EscapeSql(l.Value) + "' and [Culture] = '" + EscapeSql(l.Culture) + "' and LookupMasterId= " + lookupmasterId2 + "";
                                var detId = new DataTable();
                                detId = oConnectionClass.ExecuteQuery(lookupDetailsId).Tables[0];
                                // FirstOrDefault returns 0 when no row matches, and 0 is taken to
                                // mean "not present"; this relies on no real LookupDetailsId being
                                // 0.
                                var lookupDetail = detId.AsEnumerable().Select(data => data.Field<int>("result1")).FirstOrDefault();
                                // Missing detail: insert it with the same value rules as the
                                // insert path above (null Sequence or Revision becomes 0, null
                                // texts become NULL).
                                if (lookupDetail == 0)
                                {
                                    //insert
                                    var lookupDetailSb = new StringBuilder();
                                    lookupDetailSb.Append("Insert Into [LookupDetails](LookupMasterId,Culture,Description,[Value],DisplayText,PrintText,Sequence,IsDefault,CreatedDate,UpdatedDate,Revision,DeletedDate,IsDeleted) ");
                                    lookupDetailSb.Append("values( ");
                                    lookupDetailSb.Append(lookupmasterId2 + ",");
                                    lookupDetailSb.Append("'" + l.Culture.ToString(GeneralDeclaration.UserMachineCultureInfo).Replace("'", "''") + "', ");
                                    if (l.Description == null) lookupDetailSb.Append("Null,"); else lookupDetailSb.Append("'" + l.Description.ToString(GeneralDeclaration.UserMachineCultureInfo).Replace("'", "''") + "', ");
                                    lookupDetailSb.Append("'" + l.Value.ToString(GeneralDeclaration.UserMachineCultureInfo).Replace("'", "''") + "', ");
                                    if (l.DisplayText == null) lookupDetailSb.Append("NULL,"); else lookupDetailSb.Append("'" + l.DisplayText.ToString(GeneralDeclaration.UserMachineCultureInfo).Replace("'", "''") + "', ");
                                    if (l.PrintText == null) lookupDetailSb.Append("NULL,"); else lookupDetailSb.Append("'" + l.PrintText.ToString(GeneralDeclaration.UserMachineCultureInfo).Replace("'", "''") + "', ");
                                    if (!l.Sequence.HasValue) lookupDetailSb.Append(0 + ","); else lookupDetailSb.Append(l.Sequence.ToString() + ",");
                                    lookupDetailSb.Append(l.IsDefault + ",");
                                    lookupDetailSb.Append("'" + l.CreatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                                    if (!l.UpdatedDate.HasValue) lookupDetailSb.Append("NULL,"); else lookupDetailSb.Append("'" + l.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                                    if (!l.Revision.HasValue)
                                        lookupDetailSb.Append("0,");
                                    else
                                        lookupDetailSb.Append(l.Revision.ToString() + ",");
                                    if (!l.DeletedDate.HasValue) lookupDetailSb.Append("NULL,"); else lookupDetailSb.Append("'" + l.DeletedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                                    lookupDetailSb.Append(l.IsDeleted + ")");

                                    oConnectionClass.ExecuteNonQuery(lookupDetailSb.ToString());
                                    rowCount.Add(1);
                                }
                                else
                                {
                                    var lookupDetailsSb = new StringBuilder();
                                    lookupDetailsSb.Append("Update LookupDetails set ");
                                    // Culture, Value and LookupMasterId are written with the same
                                    // values used in the WHERE clause, so the row keeps its
                                    // identity while the other columns take the incoming values.
                                    lookupDetailsSb.Append("LookupMasterId=" + lookupmasterId2 + ",");
                                    lookupDetailsSb.Append("Culture='" + l.Culture.ToString(GeneralDeclaration.UserMachineCultureInfo).Replace("'", "''") + "', ");
                                    if (l.Description == null) lookupDetailsSb.Append("Description=Null,"); else lookupDetailsSb.Append("Description='" + l.Description.ToString(GeneralDeclaration.UserMachineCultureInfo).Replace("'", "''") + "', ");
                                    lookupDetailsSb.Append("[Value]='" + l.Value.ToString(GeneralDeclaration.UserMachineCultureInfo).Replace("'", "''") + "', ");
                                    if (l.DisplayText == null) lookupDetailsSb.Append("DisplayText=NULL,"); else lookupDetailsSb.Append("DisplayText='" + l.DisplayText.ToString(GeneralDeclaration.UserMachineCultureInfo).Replace("'", "''") + "', ");
                                    if (l.PrintText == null) lookupDetailsSb.Append("PrintText=NULL,"); else lookupDetailsSb.Append("PrintText='" + l.PrintText.ToString(GeneralDeclaration.UserMachineCultureInfo).Replace("'", "''") + "', ");
                                    if (!l.Sequence.HasValue) lookupDetailsSb.Append("Sequence=" + 0 + ","); else lookupDetailsSb.Append("Sequence=" + l.Sequence.ToString() + ",");
                                    lookupDetailsSb.Append("IsDefault=" + l.IsDefault + ",");
                                    lookupDetailsSb.Append("CreatedDate='" + l.CreatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                                    if (!l.UpdatedDate.HasValue) lookupDetailsSb.Append("UpdatedDate=NULL,"); else lookupDetailsSb.Append("UpdatedDate='" + l.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                                    if (!l.Revision.HasValue)
                                        lookupDetailsSb.Append("Revision = 0,");
                                    else
                                        lookupDetailsSb.Append("Revision = " + l.Revision.ToString() + ",");
                                    if (!l.DeletedDate.HasValue) lookupDetailsSb.Append("DeletedDate=NULL,"); else lookupDetailsSb.Append("DeletedDate='" + l.DeletedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                                    lookupDetailsSb.Append("IsDeleted=" + l.IsDeleted);
                                    // Every row matching the triple is updated, so if duplicates
                                    // exist they all receive the same values.
                                    lookupDetailsSb.Append(" where [Value] = '" + EscapeSql(l.Value) + "' And ");
                                    lookupDetailsSb.Append(" [Culture] = '" + EscapeSql(l.Culture) + "' And");
                                    lookupDetailsSb.Append(" LookupMasterId = " + lookupmasterId2);

                                    oConnectionClass.ExecuteNonQuery(lookupDetailsSb.ToString());
                                    // Each updated detail adds 2 to the result list.
                                    rowCount.Add(2);
                                }
                            }
                        }
                    }


                }
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // The -1 is appended after any 1s and 2s already recorded, so the list shows how
                // far processing got before the failure.
                rowCount.Add(-1);
            }
            // The list is returned in every case; an empty list means no detail rows were
            // processed and no error occurred.
            return rowCount;
        }

        #endregion

        #region Version Management

        /// <summary>
        /// Gets the version details.
        /// </summary>
        /// <returns></returns>
        public ReleaseVersionMaster GetVersionDetail()
        {
            // No try/catch here: query or cast failures propagate to the caller.
            oConnectionClass = new ConnectionClass();

            // Rows are ordered by ID so FirstOrDefault below picks the lowest ID.
            string selectQuery = String.Format("select * from ReleaseVersionMaster order by ID");
            DataTable dt = new DataTable();
            dt = oConnectionClass.ExecuteQuery(selectQuery).Tables[0];

            var versionDetails = from data in dt.AsEnumerable()
                                 select new ReleaseVersionMaster
                                 {
                                     // Field<short> needs the VersionNr column to arrive as Int16;
                                     // any other numeric type throws InvalidCastException.
                                     ID = data.Field<int>("ID"),
                                     Application = data.Field<string>("Application"),
                                     VersionNr = data.Field<short>("VersionNr"),
                                     OriginalVersion = data.Field<string>("OriginalVersion"),
                                     ReleaseDate = data.Field<DateTime>("ReleaseDate")
                                 };
            // Only the first row is materialized by FirstOrDefault; it returns null when the table
            // is empty.
            return versionDetails.FirstOrDefault();
        }

        #endregion

        #region "LastUsedIdentity"
        /// <summary>
        /// Method to update LastUsedIdentity
        /// </summary>
        /// <param name="patientId"></param>
        /// <param name="tableName"></param>
        /// <param name="counter"></param>
        /// <returns></returns>
        public int UpdateLastUsedIdentity(int patientId, string tableName, int counter)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                // Updates the counter for one table name and user. No row is created when none
                // matches, so callers must ensure the row already exists.
                string selectQuery = "Update [LastUsedIdentity] SET [Counter] = " + counter + " where TableName =  '" + EscapeSql(tableName) + "' and  UserId = "+ patientId +"";
                // Returns the affected row count from ExecuteNonQuery; 0 means no matching row.
                return oConnectionClass.ExecuteNonQuery(selectQuery);
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // 0 is also returned on failure, so callers cannot tell an error apart from a
                // missing row by the result alone.
                return 0;
            }
        }

        /// <summary>
        /// Get an Identity object by TableName
        /// </summary>
        /// <param name="patientId"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public LastUsedIdentity GetLastUsedIdentity(int patientId,string tableName)
        {
            oConnectionClass = new ConnectionClass();
            // The key is the pair TableName and UserId; the patientId argument is compared against
            // the UserId column.
            string selectQuery = "select * from LastUsedIdentity where TableName = '" + EscapeSql(tableName) + "' and UserId = " + patientId + "";
            DataTable dtLastUsedIdentity = new DataTable();
            dtLastUsedIdentity = oConnectionClass.ExecuteQuery(selectQuery).Tables[0];

            // A null table or zero rows leads to the null return below.
            if (dtLastUsedIdentity != null && dtLastUsedIdentity.Rows.Count > 0)
            {
                var lastUsedIdentityDetails = from data in dtLastUsedIdentity.AsEnumerable()
                                              select new LastUsedIdentity
                                                {
                                                    LastUsedIdentityId = data.Field<int>("LastUsedIdentityId"),
                                                    TableName = data.Field<string>("TableName"),
                                                    Counter = data.Field<int>("Counter"),
                                                    UserId = data.Field<int>("UserId")
                                                };
                // If several rows share the key, only the first one returned is used.
                return lastUsedIdentityDetails.FirstOrDefault();
            }
            // Null means no identity row exists yet for this table and user.
            return null;
        }

        #endregion

        #region "Update SourceValue*******, When Sync Response is given".

        /// <summary>
        /// Updates the source for device id.
        /// </summary>
        /// <param name="PatientId">The patient id.</param>
        /// <param name="deviceId">The device id.</param>
        public void UpdateSourceForDeviceId(int PatientId, string deviceId)
        {
            // The unescaped id is kept for the SynchronizationQueue step. That step escapes the
            // whole rebuilt text afterwards, and using the already escaped id there would double
            // its quotes a second time.
            string rawDeviceId = deviceId;
            // From here on deviceId is the quote-doubled form and is safe to splice directly into
            // the UPDATE literals.
            deviceId = EscapeSql(deviceId);

            oConnectionClass = new ConnectionClass();
            StringBuilder sb = new StringBuilder();
            sb = new StringBuilder();
            // Mid is 1-based: the new Source keeps characters 1 to 5, then deviceId, then
            // everything from character 12, so characters 6 through 11 (six characters) are
            // replaced. For example, ABCDE plus six marker characters plus XYZ with deviceId D1
            // becomes ABCDED1XYZ. The splice always uses positions 6 to 11 wherever the marker was
            // matched.
            sb.Append("Update Patient Set Source =  Mid(Source,1,5) & '" + deviceId + "' & Mid(Source,12) WHERE PatientId = " + PatientId + " and Source like '%******%' ");
            oConnectionClass.ExecuteNonQuery(sb.ToString());

            //Update for Settings
            sb = new StringBuilder();
            // Settings rows are not filtered by patient, so every Settings row containing the
            // marker gets this device id.
            sb.Append("Update Settings Set Source =  Mid(Source,1,5) & '" + deviceId + "' & Mid(Source,12) WHERE Source like '%******%' ");
            oConnectionClass.ExecuteNonQuery(sb.ToString());

            //Update for ASMeasurementDetails
            sb = new StringBuilder();
            sb.Append("Update ASMeasurementDetails Set Source =  Mid(Source,1,5) & '" + deviceId + "' & Mid(Source,12) WHERE PatientId = " + PatientId + " and Source like '%******%' ");
            oConnectionClass.ExecuteNonQuery(sb.ToString());

            //Update for ASMeasurements
            sb = new StringBuilder();
            sb.Append("Update ASMeasurements Set Source =  Mid(Source,1,5) & '" + deviceId + "' & Mid(Source,12) WHERE PatientId = " + PatientId + " and Source like '%******%' ");
            oConnectionClass.ExecuteNonQuery(sb.ToString());

            //Update for ASSettings
            sb = new StringBuilder();
            sb.Append("Update ASSettings Set Source =  Mid(Source,1,5) & '" + deviceId + "' & Mid(Source,12) WHERE PatientID = " + PatientId + " and Source like '%******%' ");
            oConnectionClass.ExecuteNonQuery(sb.ToString());

            //Update for DeviceClassDurationSettings
            sb = new StringBuilder();
            sb.Append("Update DeviceClassDurationSettings Set Source =  Mid(Source,1,5) & '" + deviceId + "' & Mid(Source,12) WHERE PatientID = " + PatientId + " and Source like '%******%' ");
            oConnectionClass.ExecuteNonQuery(sb.ToString());

            //Update for GlucoseMeasurement
            sb = new StringBuilder();
            sb.Append("Update GlucoseMeasurement Set Source =  Mid(Source,1,5) & '" + deviceId + "' & Mid(Source,12) WHERE PatientId = " + PatientId + " and Source like '%******%' ");
            oConnectionClass.ExecuteNonQuery(sb.ToString());

            //Update for GlucoseSettings
            sb = new StringBuilder();
            sb.Append("Update GlucoseSettings Set Source =  Mid(Source,1,5) & '" + deviceId + "' & Mid(Source,12) WHERE PatientId = " + PatientId + " and Source like '%******%' ");
            oConnectionClass.ExecuteNonQuery(sb.ToString());

            //Update for MeasurementMedicationRef
            sb = new StringBuilder();
            sb.Append("Update MeasurementMedicationRef Set Source =  Mid(Source,1,5) & '" + deviceId + "' & Mid(Source,12) WHERE PatientId = " + PatientId + " and Source like '%******%' ");
            oConnectionClass.ExecuteNonQuery(sb.ToString());

            //Update for Measurements
            sb = new StringBuilder();
            sb.Append("Update Measurements Set Source =  Mid(Source,1,5) & '" + deviceId + "' & Mid(Source,12) WHERE PatientId = " + PatientId + " and Source like '%******%' ");
            oConnectionClass.ExecuteNonQuery(sb.ToString());

            //Update for Medication
            sb = new StringBuilder();
            sb.Append("Update Medication Set Source =  Mid(Source,1,5) & '" + deviceId + "' & Mid(Source,12) WHERE PatientId = " + PatientId + " and Source like '%******%' ");
            oConnectionClass.ExecuteNonQuery(sb.ToString());

            //Update for ScaleMeasurement
            sb = new StringBuilder();
            sb.Append("Update ScaleMeasurement Set Source =  Mid(Source,1,5) & '" + deviceId + "' & Mid(Source,12) WHERE PatientId = " + PatientId + " and Source like '%******%' ");
            oConnectionClass.ExecuteNonQuery(sb.ToString());

            //Update for UserDevices
            sb = new StringBuilder();
            sb.Append("Update UserDevices Set Source =  Mid(Source,1,5) & '" + deviceId + "' & Mid(Source,12) WHERE PatientId = " + PatientId + " and Source like '%******%' ");
            oConnectionClass.ExecuteNonQuery(sb.ToString());

            //Update for UserTargetWeight
            sb = new StringBuilder();
            sb.Append("Update UserTargetWeight Set Source =  Mid(Source,1,5) & '" + deviceId + "' & Mid(Source,12) WHERE PatientId = " + PatientId + " and Source like '%******%' ");
            oConnectionClass.ExecuteNonQuery(sb.ToString());

            //Update for UserWHRManagement
            sb = new StringBuilder();
            sb.Append("Update UserWHRManagement Set Source =  Mid(Source,1,5) & '" + deviceId + "' & Mid(Source,12) WHERE PatientId = " + PatientId + " and Source like '%******%' ");
            oConnectionClass.ExecuteNonQuery(sb.ToString());

            //Update for UserSyncSettings
            sb = new StringBuilder();
            // UserSyncSettings is keyed by UserId rather than PatientId; the same patient id value
            // is used.
            sb.Append("Update UserSyncSettings Set Source =  Mid(Source,1,5) & '" + deviceId + "' & Mid(Source,12) WHERE UserId = " + PatientId + " and Source like '%******%' ");
            oConnectionClass.ExecuteNonQuery(sb.ToString());

            //Update for TemperatureSettings
            sb = new StringBuilder();
            sb.Append("Update TemperatureSettings Set Source =  Mid(Source,1,5) & '" + deviceId + "' & Mid(Source,12) WHERE PatientId = " + PatientId + " and Source like '%******%' ");
            oConnectionClass.ExecuteNonQuery(sb.ToString());

            //Update for UserProfilePicture
            sb = new StringBuilder();
            sb.Append("Update UserProfilePicture Set Source =  Mid(Source,1,5) & '" + deviceId + "' & Mid(Source,12) WHERE PatientId = " + PatientId + " and Source like '%******%' ");
            oConnectionClass.ExecuteNonQuery(sb.ToString());

            //Update for SynchronizationQueue
            sb = new StringBuilder();
            // Queued records hold the marker inside free-form RecordData, so they are read and
            // rewritten in .NET instead of with a positional Mid splice.
            sb.Append("Select * from  SynchronizationQueue where UserId = " + PatientId + "");
            DataSet queueData = oConnectionClass.ExecuteQuery(sb.ToString());
            // A null DataSet or an empty first table skips the queue step entirely.
            if (queueData != null && queueData.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < queueData.Tables[0].Rows.Count; i++)
                {
                    var recordData= Convert.ToString(queueData.Tables[0].Rows[i]["recordData"]);
                    var id = Convert.ToInt32(queueData.Tables[0].Rows[i]["ID"]);
                    // Only rows whose RecordData contains the marker are rewritten; others are
                    // left untouched.
                    if (recordData.Contains("******"))
                    {
                        sb = new StringBuilder();
                        // String.Replace swaps every occurrence of the marker, not just one, and
                        // the result is escaped once for the SQL literal.
                        sb.Append("Update SynchronizationQueue SET RecordData = '" + EscapeSql(recordData.Replace("******", rawDeviceId)) + "'   where ID = "+id+"");
                        oConnectionClass.ExecuteNonQuery(sb.ToString());
                    }
                }
            }

            //Update for Patient
            sb = new StringBuilder();
            // UpdatedSource columns receive the same positional splice as the Source columns
            // above, over the same set of tables.
            sb.Append("Update Patient Set UpdatedSource =  Mid(UpdatedSource,1,5) & '" + deviceId + "' & Mid(UpdatedSource,12) WHERE PatientId = " + PatientId + " and UpdatedSource like '%******%' ");
            oConnectionClass.ExecuteNonQuery(sb.ToString());

            //Update for Settings
            sb = new StringBuilder();
            // As with Source, Settings UpdatedSource is rewritten for all rows containing the
            // marker, regardless of patient.
            sb.Append("Update Settings Set UpdatedSource =  Mid(UpdatedSource,1,5) & '" + deviceId + "' & Mid(UpdatedSource,12) WHERE UpdatedSource like '%******%' ");
            oConnectionClass.ExecuteNonQuery(sb.ToString());

            //Update for ASMeasurementDetails
            sb = new StringBuilder();
            sb.Append("Update ASMeasurementDetails Set UpdatedSource =  Mid(UpdatedSource,1,5) & '" + deviceId + "' & Mid(UpdatedSource,12) WHERE PatientId = " + PatientId + " and UpdatedSource like '%******%' ");
            oConnectionClass.ExecuteNonQuery(sb.ToString());

            //Update for ASMeasurements
            sb = new StringBuilder();
            sb.Append("Update ASMeasurements Set UpdatedSource =  Mid(UpdatedSource,1,5) & '" + deviceId + "' & Mid(UpdatedSource,12) WHERE PatientId = " + PatientId + " and UpdatedSource like '%******%' ");
            oConnectionClass.ExecuteNonQuery(sb.ToString());

            //Update for ASSettings
            sb = new StringBuilder();
            sb.Append("Update ASSettings Set UpdatedSource =  Mid(UpdatedSource,1,5) & '" + deviceId + "' & Mid(UpdatedSource,12) WHERE PatientId = " + PatientId + " and UpdatedSource like '%******%' ");
            oConnectionClass.ExecuteNonQuery(sb.ToString());

            //Update for DeviceClassDurationSettings
            sb = new StringBuilder();
            sb.Append("Update DeviceClassDurationSettings Set UpdatedSource =  Mid(UpdatedSource,1,5) & '" + deviceId + "' & Mid(UpdatedSource,12) WHERE PatientId = " + PatientId + " and UpdatedSource like '%******%' ");
            oConnectionClass.ExecuteNonQuery(sb.ToString());

            //Update for GlucoseMeasurement
            sb = new StringBuilder();
            sb.Append("Update GlucoseMeasurement Set UpdatedSource =  Mid(UpdatedSource,1,5) & '" + deviceId + "' & Mid(UpdatedSource,12) WHERE PatientId = " + PatientId + " and UpdatedSource like '%******%' ");
            oConnectionClass.ExecuteNonQuery(sb.ToString());

            //Update for GlucoseSettings
            sb = new StringBuilder();
            sb.Append("Update GlucoseSettings Set UpdatedSource =  Mid(UpdatedSource,1,5) & '" + deviceId + "' & Mid(UpdatedSource,12) WHERE PatientId = " + PatientId + " and UpdatedSource like '%******%' ");
            oConnectionClass.ExecuteNonQuery(sb.ToString());

            //Update for MeasurementMedicationRef
            sb = new StringBuilder();
            sb.Append("Update MeasurementMedicationRef Set UpdatedSource =  Mid(UpdatedSource,1,5) & '" + deviceId + "' & Mid(UpdatedSource,12) WHERE PatientId = " + PatientId + " and UpdatedSource like '%******%' ");
            oConnectionClass.ExecuteNonQuery(sb.ToString());

            //Update for Measurements
            sb = new StringBuilder();
            sb.Append("Update Measurements Set UpdatedSource =  Mid(UpdatedSource,1,5) & '" + deviceId + "' & Mid(UpdatedSource,12) WHERE PatientId = " + PatientId + " and UpdatedSource like '%******%' ");
            oConnectionClass.ExecuteNonQuery(sb.ToString());

            //Update for Medication
            sb = new StringBuilder();
            sb.Append("Update Medication Set UpdatedSource =  Mid(UpdatedSource,1,5) & '" + deviceId + "' & Mid(UpdatedSource,12) WHERE PatientId = " + PatientId + " and UpdatedSource like '%******%' ");
            oConnectionClass.ExecuteNonQuery(sb.ToString());

            //Update for ScaleMeasurement
            sb = new StringBuilder();
            sb.Append("Update ScaleMeasurement Set UpdatedSource =  Mid(UpdatedSource,1,5) & '" + deviceId + "' & Mid(UpdatedSource,12) WHERE PatientId = " + PatientId + " and UpdatedSource like '%******%' ");
            oConnectionClass.ExecuteNonQuery(sb.ToString());

            //Update for UserDevices
            sb = new StringBuilder();
            sb.Append("Update UserDevices Set UpdatedSource =  Mid(UpdatedSource,1,5) & '" + deviceId + "' & Mid(UpdatedSource,12) WHERE PatientId = " + PatientId + " and UpdatedSource like '%******%' ");
            oConnectionClass.ExecuteNonQuery(sb.ToString());

            //Update for UserTargetWeight
            sb = new StringBuilder();
            sb.Append("Update UserTargetWeight Set UpdatedSource =  Mid(UpdatedSource,1,5) & '" + deviceId + "' & Mid(UpdatedSource,12) WHERE PatientId = " + PatientId + " and UpdatedSource like '%******%' ");
            oConnectionClass.ExecuteNonQuery(sb.ToString());

            //Update for UserWHRManagement
            sb = new StringBuilder();
            sb.Append("Update UserWHRManagement Set UpdatedSource =  Mid(UpdatedSource,1,5) & '" + deviceId + "' & Mid(UpdatedSource,12) WHERE PatientId = " + PatientId + " and UpdatedSource like '%******%' ");
            oConnectionClass.ExecuteNonQuery(sb.ToString());

            //Update for TemperatureSettings
            sb = new StringBuilder();
            sb.Append("Update TemperatureSettings Set UpdatedSource =  Mid(UpdatedSource,1,5) & '" + deviceId + "' & Mid(UpdatedSource,12) WHERE PatientId = " + PatientId + " and UpdatedSource like '%******%' ");
            oConnectionClass.ExecuteNonQuery(sb.ToString());

            //Update for UserProfilePicture
            sb = new StringBuilder();
            sb.Append("Update UserProfilePicture Set UpdatedSource =  Mid(UpdatedSource,1,5) & '" + deviceId + "' & Mid(UpdatedSource,12) WHERE PatientId = " + PatientId + " and UpdatedSource like '%******%' ");
            oConnectionClass.ExecuteNonQuery(sb.ToString());

            //Update for UserSyncSettings
            sb = new StringBuilder();
            // There is no try/catch in this method, so a failing statement stops the sequence and
            // the earlier updates remain applied.
            sb.Append("Update UserSyncSettings Set UpdatedSource =  Mid(UpdatedSource,1,5) & '" + deviceId + "' & Mid(UpdatedSource,12) WHERE UserId = " + PatientId + " and UpdatedSource like '%******%' ");
            oConnectionClass.ExecuteNonQuery(sb.ToString());

        }

        #endregion

        #region "Synchronization Queue Recording".

        /// <summary>
        /// Method of Insert records for a Insert operation into SynchronizationQueue(Sending to Server)
        /// </summary>
        /// <param name="objSynchronizationQueue"></param>
        /// <returns></returns>
        public static int InsertSynchronizationQueue(SynchronizationQueue objSynchronizationQueue)
        {
            try
            {
                // Static method that uses its own local connection, so it can be called without a
                // CommonRepository instance.
                var oConnectionClass = new ConnectionClass();
                var lastUsedIdentitySb = new StringBuilder();
                lastUsedIdentitySb.Append("Insert Into SynchronizationQueue(UserId,TableName,RecordData) ");
                lastUsedIdentitySb.Append("values( ");
                // UserId is written as a quoted value; a value of 0 or less is stored as a single
                // space instead of a number.
                if (objSynchronizationQueue.UserId > 0)
                    lastUsedIdentitySb.Append("'" + objSynchronizationQueue.UserId + "', ");
                else
                    lastUsedIdentitySb.Append("' ',");
                // A null TableName is likewise stored as a single space.
                if (objSynchronizationQueue.TableName == null) lastUsedIdentitySb.Append("' ',"); else lastUsedIdentitySb.Append("'" + EscapeSql(objSynchronizationQueue.TableName) + "', ");
                // RecordData is escaped; a null RecordData becomes the empty literal ''.
                lastUsedIdentitySb.Append("'" + EscapeSql(objSynchronizationQueue.RecordData) + "')");
                // Returns the row count from ExecuteNonQuery, normally 1 for a successful insert.
                return oConnectionClass.ExecuteNonQuery(lastUsedIdentitySb.ToString());
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // 0 signals failure to the caller; the exception has already been logged.
                return 0;
            }
        }

        /// <summary>
        /// Get Release Version
        /// </summary>
        /// <returns></returns>
        public String GetReleaseSyncVersion()
        {
            // The connection is created outside the try, so an exception from the constructor
            // propagates instead of being logged.
            var objConnectionClass = new ConnectionClass();
            var syncVersionQuery = "Select SyncVersion from ReleaseVersionMaster";

            var syncVersionSelectQuery = new DataTable();

            try
            {
                // Reads SyncVersion from every row, but only the first row is used.
                syncVersionSelectQuery = objConnectionClass.ExecuteQuery(syncVersionQuery.ToString()).Tables[0];
                if (syncVersionSelectQuery != null && syncVersionSelectQuery.Rows.Count > 0)
                {
                    // The first row's value is converted through the ConvertToString extension.
                    return syncVersionSelectQuery.Rows[0]["SyncVersion"].ConvertToString();
                }
                // An empty string means no version row exists.
                return string.Empty;
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // Failure also yields an empty string, the same result as an empty table.
                return string.Empty;
            }
        }
        #endregion
    }
}
