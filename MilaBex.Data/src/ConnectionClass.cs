using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.OleDb;
using System.Data;
using MilaBex.Core;

namespace MilaBex.Data
{
    /// <summary>
    /// This class using for connection with database.
    /// </summary>
    public class ConnectionClass
    { 
        //Connection string variable for connecting with access database.
        public static string strConnectionString = string.Format(GeneralDeclaration.ConnectionString.Replace("|LocalAppData|", GeneralDeclaration.LocalApplicationDataPath), GeneralDeclaration.password);

        /// <summary>
        /// This method using for creating or updating the table before execute this query must call other methods 
        /// that is ExecuteQuery using for selecting records, ExecuteNonQuery using for create the or update tables
        /// with out primary key picture type, you can call ExecuteNonQueryList using for multiple query execution
        /// table. 
        /// </summary>       
        public int ExecuteNonQuery(string strQuery)
        {
            // Any failure while opening or running the query is written to the console only, and
            // the caller gets 0, the same as a statement that touched no rows.
            OleDbConnection con = null;
            try
            {
                con = new OleDbConnection(strConnectionString);
                OleDbCommand cmd = new OleDbCommand(strQuery);
                cmd.Connection = con;
                cmd.CommandText = strQuery;
                cmd.CommandType = CommandType.Text;
                con.Open();
                int val = cmd.ExecuteNonQuery();
                // The flag is raised for these device classes even when the statement changed no
                // rows, so a zero result still marks the data as changed.
                if (GeneralDeclaration.CurrentSelectedDeviceClassName.Equals(Core.Enums.DeviceClassName.BloodGlucoseMonitor) ||
                GeneralDeclaration.CurrentSelectedDeviceClassName.Equals(Core.Enums.DeviceClassName.BloodPressureMonitor) ||
                GeneralDeclaration.CurrentSelectedDeviceClassName.Equals(Core.Enums.DeviceClassName.ActivitySensor) ||
                GeneralDeclaration.CurrentSelectedDeviceClassName.Equals(Core.Enums.DeviceClassName.Sleep) ||
                GeneralDeclaration.CurrentSelectedDeviceClassName.Equals(Core.Enums.DeviceClassName.DiagnosticScaleMonitor))
                    GeneralDeclaration.IsRecordInsertedOrUpdated = true;

                return val;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                // A return of 0 cannot tell a failure apart from an update that matched nothing.
                return 0;
            }
            finally
            {
                // A failed statement does not leave the connection open.
                if (con != null) con.Close();
            }
        }

        /// <summary>
        /// This method using for creating or updating the table with passing parameter for picture values before
        /// execute this query must call other methods that is ExecuteQuery using for selecting records,  
        /// ExecuteNonQueryForInsertPic using for the create the or update tables with picture type, 
        /// you can call ExecuteNonQueryList using for multiple query execution
        /// that method returning the integer value indicates that the query was successfully executed to database or not,
        /// 1 value indicates successfully query was executed other wise you will get the value of 0.
        /// </summary>      
        public int ExecuteNonQueryForInsertPic(string strQuery, byte[] pic)
        {
            OleDbConnection con = new OleDbConnection(strConnectionString);
            OleDbCommand cmd = new OleDbCommand(strQuery);
            cmd.Connection = con;
            cmd.CommandText = strQuery;
            cmd.CommandType = CommandType.Text;
            // OLE DB binds parameters by position, so the query needs exactly one ? placeholder,
            // which receives the picture bytes; the name "Pic" is not used for matching.
            cmd.Parameters.Add("Pic", OleDbType.VarBinary, 0).Value = pic;
            con.Open();
            // Unlike ExecuteNonQuery, nothing here is caught, so open or execute errors reach the
            // caller.
            int val = cmd.ExecuteNonQuery();

            // This list has no HighBPFile, so picture inserts for that class do not raise the
            // change flag.
            if (GeneralDeclaration.CurrentSelectedDeviceClassName.Equals(Core.Enums.DeviceClassName.BloodGlucoseMonitor) ||
                GeneralDeclaration.CurrentSelectedDeviceClassName.Equals(Core.Enums.DeviceClassName.BloodPressureMonitor) ||
                GeneralDeclaration.CurrentSelectedDeviceClassName.Equals(Core.Enums.DeviceClassName.ActivitySensor) ||
                GeneralDeclaration.CurrentSelectedDeviceClassName.Equals(Core.Enums.DeviceClassName.Sleep) ||
                GeneralDeclaration.CurrentSelectedDeviceClassName.Equals(Core.Enums.DeviceClassName.DiagnosticScaleMonitor))
                GeneralDeclaration.IsRecordInsertedOrUpdated = true;

            if (con.State == ConnectionState.Open) con.Close();

            return val;

        }

        /// <summary>
        /// This method using for creating or updating the database with list of queries.
        /// </summary>      
        public int ExecuteNonQueryList(List<string> strQueryList)
        {
            OleDbConnection con = new OleDbConnection(strConnectionString);
            OleDbCommand cmd;
            int val = 0;
            // All statements share one connection but no transaction, so a failure partway leaves
            // earlier statements applied and the exception goes to the caller, with the
            // connection closed.
            try
            {
                con.Open();
                foreach (string strQuery in strQueryList)
                {
                    cmd = new OleDbCommand(strQuery);
                    cmd.Connection = con;
                    cmd.CommandText = strQuery;
                    cmd.CommandType = CommandType.Text;
                    // The result is the total of affected rows, e.g. statements touching 2, 0 and 3
                    // rows give 5, not the count of statements.
                    val += cmd.ExecuteNonQuery();
                }
            }
            finally
            {
                con.Close();
            }

            return val;

        }

        /// <summary>
        /// This method using for select the record from access database.
        /// </summary>       
        public DataSet ExecuteQuery(string strQuery)
        {
            OleDbConnection con = new OleDbConnection(strConnectionString);
            OleDbCommand cmd = new OleDbCommand(strQuery);
            cmd.Connection = con;
            cmd.CommandText = strQuery;
            cmd.CommandType = CommandType.Text;
            OleDbDataAdapter da = new OleDbDataAdapter(cmd);
            DataSet ds = new DataSet();
            // Fill opens and closes the connection itself, so no explicit Open is needed here.
            da.Fill(ds);
            return ds;

        }

        /// <summary>
        /// This method using for creating or updating the table in the database given by the connection string.
        /// </summary>    
        public int ExecuteNonQueryWithConnectionString(string strQuery, string strConnection)
        {
            OleDbConnection conn = new OleDbConnection(strConnection);
            try
            {
                OleDbCommand cmd = new OleDbCommand(strQuery);
                cmd.Connection = conn;
                cmd.CommandText = strQuery;
                cmd.CommandType = CommandType.Text;
                conn.Open();
                return cmd.ExecuteNonQuery();
            }
            catch(Exception ex)
            {
                // Errors go to the application error log instead of the console, and 0 is
                // returned.
                MilaBex.Core.HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
                return 0;
            }
            finally
            {
                // The finally block closes the connection on success and on failure alike.
                conn.Close();
            }
        }

        /// <summary>
        /// This method using for selecting the record with access database connection string.
        /// </summary>   
        public DataTable ExecuteQueryWithConnectionString(string strQuery, string strConnection)
        {
            OleDbConnection conn = new OleDbConnection(strConnection);
            OleDbCommand cmd = new OleDbCommand(strQuery);
            cmd.Connection = conn;
            cmd.CommandText = strQuery;
            cmd.CommandType = CommandType.Text;
            OleDbDataAdapter da = new OleDbDataAdapter(cmd);
            DataSet ds = new DataSet();
            da.Fill(ds);
            // Only the first result table is returned; a query that yields no table makes this
            // index throw.
            return ds.Tables[0];
        }
    }
}
