/*
 * Saves and reads a per-patient filter string in the DiaryFilter table by building SQL text and
 * running it through a new ConnectionClass in each method. Insert and update return the execution
 * result as text. The read maps the first matching row to a DiaryFilterJsonData. On any exception
 * each method logs it and returns a fallback value instead of throwing.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using MilaBex.Core;
using System.Data.SqlClient;
using MilaBex.Core.Entity;

namespace MilaBex.Data
{
    public class DiaryRepository
    {
        private ConnectionClass oConnectionClass;

        public string InsertDiaryFilterData(DiaryFilterJsonData diaryMainData)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                var sbInsertQueryDiary = new StringBuilder();
                // A null FilterData is stored as an empty string, and each single quote is
                // doubled, so a value like O'Brien stays inside the SQL literal as O''Brien.
                sbInsertQueryDiary.Append("Insert into DiaryFilter" +
                                          "(PatientId,FilterData)" +
                                          "values(" + diaryMainData.PatientId + ",'" + (diaryMainData.FilterData ?? string.Empty).Replace("'", "''") + "')");
                var result = oConnectionClass.ExecuteNonQuery(sbInsertQueryDiary.ToString());
                return result.ToString();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                // Callers can tell failure from success only by this fixed text, since success
                // returns the converted ExecuteNonQuery result.
                return "Error occurred.";
            }
        }

        public string UpdateDiaryFilterData(DiaryFilterJsonData diaryMainData)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                var sbInsertQueryDiary = new StringBuilder();
                // If no row has this PatientId, the WHERE clause matches nothing and no row is
                // written.
                sbInsertQueryDiary.Append("Update DiaryFilter set FilterData = '" + (diaryMainData.FilterData ?? string.Empty).Replace("'", "''") + "' WHERE PatientId =" + diaryMainData.PatientId);
                var result = oConnectionClass.ExecuteNonQuery(sbInsertQueryDiary.ToString());
                return result.ToString();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return "Error occurred.";
            }
        }

        public DiaryFilterJsonData GetDiaryFilterJsonData(int patientId)
        {
            try
            {
                oConnectionClass = new ConnectionClass();
                string sql = "Select * from DiaryFilter WHERE PatientId=" + patientId;
                DataTable dt = new DataTable();
                dt = oConnectionClass.ExecuteQuery(sql).Tables[0];
                // Yields null when no row matches and only the first row when several do. A NULL
                // PatientId makes Field<int> throw, which also ends in null via the catch.
                return dt.AsEnumerable().Select(data => new DiaryFilterJsonData
                {
                    PatientId = data.Field<int>("PatientId"),
                    FilterData = data.Field<string>("FilterData"),
                }).FirstOrDefault();
            }
            catch (Exception ex)
            {
                HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return null;
            }
        }
    }
}
