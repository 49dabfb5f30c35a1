// Stand-in for JRO's JetEngine (Jet's compaction engine, a COM object): it compacts the SQLite
// data file that the OleDb stand-in keeps, writing the compacted copy to the target.
using System.Data.OleDb;

namespace JRO
{
    internal class JetEngine
    {
        /// <summary>
        /// Both arguments are Jet connection strings; only their Data Source paths are used.
        /// </summary>
        public void CompactDatabase(string SourceConnection, string Destconnection)
        {
            OleDbConnection source = new OleDbConnection(SourceConnection);
            source.Open();
            try
            {
                new OleDbCommand("VACUUM INTO '" + OleDbConnection.DataSource(Destconnection).Replace("'", "''") + "'", source).ExecuteNonQuery();
            }
            finally
            {
                source.Close();
            }
        }
    }
}
