// Stand-in for the Jet OLE DB provider (Microsoft.Jet.OLEDB.4.0): the connection hands on to
// SQLite through Mono.Data.Sqlite. Of Jet's connection string only "Data Source" is used.
using System.Globalization;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    /// <summary>
    /// A connection to the data file named by "Data Source". A missing file is made from the
    /// schema script Database/Evmeria.sql, as the installer's template database was. The schema's
    /// relationships are enforced, as Jet enforced the Access database's.
    /// </summary>
    public class OleDbConnection
    {
        // Jet read date text with the machine's settings: the culture the program started in.
        internal static readonly CultureInfo MachineCulture = CultureInfo.CurrentCulture;

        static OleDbConnection()
        {
            SqliteFunction.RegisterFunction(typeof(JetFormat));
            SqliteFunction.RegisterFunction(typeof(JetTimeValue));
            SqliteFunction.RegisterFunction(typeof(JetMid));
            SqliteFunction.RegisterFunction(typeof(JetDateAdd));
            SqliteFunction.RegisterFunction(typeof(JetRound));
        }

        public OleDbConnection()
        {
        }

        public OleDbConnection(string connectionString)
        {
            this.ConnectionString = connectionString;
        }

        public string ConnectionString { get; set; }

        public ConnectionState State
        {
            get { return this.Sqlite == null ? ConnectionState.Closed : ConnectionState.Open; }
        }

        internal SqliteConnection Sqlite { get; private set; }

        public void Open()
        {
            string path = DataSource(this.ConnectionString);
            string script = null;
            if (!File.Exists(path))
            {
                script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Database", "Evmeria.sql");
                if (!File.Exists(script))
                    script = Path.Combine(Path.GetDirectoryName(typeof(OleDbConnection).Assembly.Location), "Database", "Evmeria.sql");
                script = File.ReadAllText(script);
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            }

            SqliteConnection connection = new SqliteConnection("Data Source=" + path);
            connection.Open();
            using (SqliteCommand command = new SqliteCommand("PRAGMA foreign_keys = ON", connection))
                command.ExecuteNonQuery();
            if (script != null)
            {
                using (SqliteTransaction transaction = connection.BeginTransaction())
                using (SqliteCommand command = new SqliteCommand(script, connection, transaction))
                {
                    command.ExecuteNonQuery();
                    transaction.Commit();
                }
            }

            this.Sqlite = connection;
        }

        public void Close()
        {
            if (this.Sqlite != null)
                this.Sqlite.Dispose();
            this.Sqlite = null;
        }

        /// <summary>
        /// Lists the user tables in a TABLE_NAME column; the code only asks for tables.
        /// </summary>
        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
        {
            DataTable tables = new DataTable();
            tables.Columns.Add("TABLE_NAME", typeof(string));
            using (SqliteCommand command = new SqliteCommand("select name from sqlite_master where type = 'table' and name not like 'sqlite!_%' escape '!' order by name", this.Sqlite))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                    tables.Rows.Add(reader.GetString(0));
            }

            return tables;
        }

        /// <summary>
        /// The file path after "Data Source=", with Windows' \ separators made the system's own.
        /// </summary>
        internal static string DataSource(string connectionString)
        {
            foreach (string part in connectionString.Split(';'))
            {
                int equals = part.IndexOf('=');
                if (equals > 0 && part.Substring(0, equals).Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase))
                    return part.Substring(equals + 1).Trim().Replace('\\', Path.DirectorySeparatorChar);
            }

            throw new ArgumentException("The connection string names no Data Source.");
        }
    }

    /// <summary>
    /// Names the schema lists of GetOleDbSchemaTable; only the list of tables is asked for.
    /// </summary>
    public static class OleDbSchemaGuid
    {
        public static readonly Guid Tables = Guid.NewGuid();
    }
}
