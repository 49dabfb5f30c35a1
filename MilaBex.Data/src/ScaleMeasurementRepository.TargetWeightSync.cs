/*
 * Merges target-weight records received from a sync into the local UserTargetWeight table. It
 * builds every SQL statement first and runs them only after all incoming records have been
 * examined. Each record is first matched by its Source text for the current patient, and a match
 * is updated when the incoming GlobalTime is newer. Without a match, it looks for a non-deleted
 * stored target whose date range overlaps the incoming one, and inserts the record when there is
 * none or when that stored row is older; in that case the older row is also queued for deletion.
 * Queued inserts run first, then the deletions, then the updates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.OleDb;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;
using MilaBex.Core;

namespace MilaBex.Data
{
    public partial class ScaleMeasurementRepository
    {

        /// <summary>
        /// Returns one 1 for each insert or update that was queued, so skipped items add no entry
        /// and the list does not line up with the input by position. On any exception, -1 is
        /// appended after whatever 1s were already added. If the exception happens while the loop
        /// is still building statements, none of the inserts, deletions or updates have been run.
        /// </summary>
        public List<int> InsertUpdateSyncResponceforTargetweight(List<MilaBex.Core.Entity.UserTargetWeight> userTargetweightData)
        {
            List<int> response = new List<int>();
            List<string> insertquerys = new List<string>();
            List<string> Updatequerys = new List<string>();
            List<MilaBex.Core.Entity.UserTargetWeight> deleteList = new List<MilaBex.Core.Entity.UserTargetWeight>();
            ConnectionClass connObj = new ConnectionClass();
            try
            {

                foreach (MilaBex.Core.Entity.UserTargetWeight item in userTargetweightData)
                {
                    // A fresh connection object is made per item; the one left from the last item,
                    // or the initial one when the input is empty, is the one that runs the batches
                    // after the loop.
                    connObj = new ConnectionClass();
                    // The Source lookup is scoped by GeneralDeclaration.currentSelectedPatientId,
                    // while the overlap query and the insert below use item.PatientId.
                    string sqlstr = "select * from UserTargetWeight where Source = '" + EscapeSqlText(item.Source.ToString()) + "' AND PatientID = " + GeneralDeclaration.currentSelectedPatientId;
                    DataTable dtb = new DataTable();
                    dtb = connObj.ExecuteQuery(sqlstr).Tables[0];

                    // No stored row carries this Source for the patient, so the item is handled as
                    // a possible new target and checked against existing date ranges.
                    if ((dtb == null) || (dtb.Rows.Count == 0))
                    {
                        StringBuilder strsb = new StringBuilder();
                        strsb.Append("Select * from UserTargetWeight where ");
                        strsb.Append(" PatientId = " + item.PatientId + " And ");
                        // Dates are compared as yyyyMMdd text, whose string order equals date
                        // order. This clause matches a stored target that contains the incoming
                        // start: stored days 10 to 20 against incoming 15 to 25 match because 10 <
                        // 15 and 20 > 15. The next three clauses cover a stored range containing
                        // the incoming end, or a stored start or end falling inside the incoming
                        // range.
                        strsb.Append("(( Format(TargetStartDate,'yyyyMMdd') < '" + item.TargetStartDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) +
                            "' And  Format(TargetDate,'yyyyMMdd') > '" + item.TargetStartDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' )Or ");
                        strsb.Append("( Format(TargetStartDate,'yyyyMMdd') < '" + item.TargetDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) +
                            "' And  Format(TargetDate,'yyyyMMdd') > '" + item.TargetDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' )Or ");
                        strsb.Append("( Format(TargetStartDate,'yyyyMMdd') > '" + item.TargetStartDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) +
                            "' And  Format(TargetStartDate,'yyyyMMdd') < '" + item.TargetDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' )Or ");
                        strsb.Append("( Format(TargetDate,'yyyyMMdd') > '" + item.TargetStartDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) +
                            "' And  Format(TargetDate,'yyyyMMdd') < '" + item.TargetDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' )Or ");
                        // All other clauses use strict comparisons, so an identical range is only
                        // caught here. Ranges that merely touch do not match: stored 10 to 20
                        // against incoming 20 to 30 fails every clause.
                        strsb.Append("( Format(TargetStartDate,'yyyyMMdd') = '" + item.TargetStartDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) +
                            "' And  Format(TargetDate,'yyyyMMdd') = '" + item.TargetDate.ToString("yyyyMMdd", GeneralDeclaration.UserMachineCultureInfo) + "' )) And ");

                        // Rows already marked deleted never count as overlapping, so they cannot
                        // block an insert.
                        strsb.Append("  IsDeleted = false ");
                        DataSet dbData = new DataSet();
                        dbData = connObj.ExecuteQuery(strsb.ToString());
                        // Only the first returned row is looked at. Its GlobalTime decides, and
                        // only that row is queued for deletion even when several stored targets
                        // overlap.
                        if ((dbData != null) && (dbData.Tables[0].Rows.Count > 0) && (((System.Convert.ToDateTime(dbData.Tables[0].Rows[0]["GlobalTime"])) < item.GlobalTime)))
                        {
                            List<MilaBex.Core.Entity.UserTargetWeight> list = new List<MilaBex.Core.Entity.UserTargetWeight>();

                            // The overlapping row is queued to be marked deleted once every item
                            // has been examined, and is stamped with this PC client's UpdatedSource
                            // built from the row's old Source.
                            list.Add(new MilaBex.Core.Entity.UserTargetWeight()

                            {
                                TargetWeightId = Convert.ToInt32(dbData.Tables[0].Rows[0]["TargetWeightId"]),
                                UpdatedSource = GeneralMethods.UpdateSource(Enums.SoftwarePrefix.PC.ToString(), GeneralDeclaration.CurrentReleaseVersion.VersionNr.ToString(), GeneralDeclaration.currentPatientDetails.DeviceId, Convert.ToString(dbData.Tables[0].Rows[0]["Source"]))

                            });
                            deleteList.AddRange(list);

                        }

                        // Insert when nothing overlaps or the overlapping row is older. If that
                        // row's GlobalTime is equal or newer, the incoming item is dropped and
                        // adds nothing to the response.
                        if ((dbData == null) || (dbData.Tables[0].Rows.Count == 0) || (((System.Convert.ToDateTime(dbData.Tables[0].Rows[0]["GlobalTime"])) < item.GlobalTime)))
                        {

                            StringBuilder strb = new StringBuilder();
                            strb.Append("Insert Into UserTargetWeight(PatientId,TargetStartDate,CurrentWeight,CurrentWeightPound,TargetDate,TargetWeightKg,TargetWeightPound,Comment,CreatedDate,UpdatedDate,DeletedDate,IsDeleted,Revision,RevisionCount,GlobalTime,[Source],[UpdatedSource],IsNewRecord) ");
                            strb.Append("values( ");
                            strb.Append(item.PatientId + ", ");
                            // Dates and numbers are written as quoted text formatted with the user
                            // machine culture, not an invariant format.
                            strb.Append("'" + item.TargetStartDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            strb.Append("'" + item.CurrentWeightKg.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            strb.Append("'" + item.CurrentWeightPound.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            strb.Append("'" + item.TargetDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            strb.Append("'" + item.TargetWeightKg.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            strb.Append("'" + item.TargetWeightPound.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            if (item.Comment == null)
                                strb.Append("NULL,");
                            else
                                strb.Append("'" + EscapeSqlText(item.Comment.ToString(GeneralDeclaration.UserMachineCultureInfo)) + "',");
                            // CreatedDate.Value and, further down, GlobalTime.Value throw
                            // InvalidOperationException when empty. That lands in the catch, so no
                            // statement from this call is run.
                            strb.Append("'" + item.CreatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            if (item.UpdatedDate == null)
                                strb.Append("NULL,");
                            else
                                strb.Append("'" + item.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            if (item.DeletedDate == null)
                                strb.Append("NULL,");
                            else
                                strb.Append("'" + item.DeletedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            strb.Append(item.IsDeleted + ",");
                            strb.Append(item.Revision + ",");
                            strb.Append(item.RevisionCount + ",");
                            strb.Append("'" + item.GlobalTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            strb.Append("'" + EscapeSqlText(item.Source) + "',");
                            strb.Append("'" + EscapeSqlText(item.UpdatedSource) + "',");
                            // On insert, IsNewRecord is copied from the item, whereas the update
                            // path always writes false.
                            strb.Append(item.IsNewRecord + ")");
                            insertquerys.Add(strb.ToString());
                            response.Add(1);

                        }



                    }
                    else
                    {
                        // Source already exists, so the row is updated only when the incoming
                        // GlobalTime is strictly newer. Equal or older timestamps leave the row
                        // untouched and add no response entry.
                        if (((System.Convert.ToDateTime(dtb.Rows[0]["GlobalTime"])) < item.GlobalTime))
                        {
                            StringBuilder strbd = new StringBuilder();
                            strbd.Append("Update UserTargetWeight set ");
                            strbd.Append(" TargetStartDate ='" + item.TargetStartDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            strbd.Append(" CurrentWeight ='" + item.CurrentWeightKg.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            strbd.Append(" CurrentWeightPound ='" + item.CurrentWeightPound.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            strbd.Append(" TargetDate ='" + item.TargetDate.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            strbd.Append(" TargetWeightKg ='" + item.TargetWeightKg.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            strbd.Append(" TargetWeightPound ='" + item.TargetWeightPound.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");

                            if (item.Comment == null)
                            {
                                strbd.Append("Comment = Null,");
                            }
                            else
                            {
                                strbd.Append(" Comment ='" + EscapeSqlText(item.Comment.ToString(GeneralDeclaration.UserMachineCultureInfo)) + "', ");
                            }
                            // CreatedDate is overwritten with the incoming value. PatientId and
                            // Source are not in the SET list, so they keep their stored values.
                            strbd.Append(" CreatedDate = '" + item.CreatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "', ");
                            if (item.UpdatedDate == null)
                                strbd.Append("UpdatedDate = Null,");
                            else
                                strbd.Append(" UpdatedDate = '" + item.UpdatedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            if (item.DeletedDate == null)
                                strbd.Append("DeletedDate = Null,");
                            else
                                strbd.Append("DeletedDate ='" + item.DeletedDate.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "',");
                            strbd.Append(" Revision = " + item.Revision + ",");
                            strbd.Append(" IsDeleted = " + item.IsDeleted + ",");
                            strbd.Append(" RevisionCount =" + item.RevisionCount + ",");
                            strbd.Append(" UpdatedSource = '" + EscapeSqlText(item.UpdatedSource) + "',");
                            strbd.Append(" IsNewRecord = false,");
                            strbd.Append(" GlobalTime = '" + item.GlobalTime.Value.ToString(GeneralDeclaration.UserMachineCultureInfo) + "'");
                            // The WHERE clause filters by Source alone, without the patient, so
                            // every row holding that Source text is rewritten.
                            strbd.Append(" where Source = '" + EscapeSqlText(item.Source.ToString()) + "' ");
                            Updatequerys.Add(strbd.ToString());
                            response.Add(1);

                        }



                    }





                }
                // Inserts run before the overlapped rows are marked deleted, so the replacement
                // row is written first. Updates run last. DeleteUsertargetWeightList is only
                // called when at least one row was queued.
                connObj.ExecuteNonQueryList(insertquerys);
                if (deleteList.Count > 0)
                    DeleteUsertargetWeightList(deleteList);
                connObj.ExecuteNonQueryList(Updatequerys);

            }
            catch (Exception ex)
            {

                // The exception is written to the application error log file, and the caller sees
                // -1 as the last entry of the list.
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                response.Add(-1);
            }
            return response;


        }

    }
}
