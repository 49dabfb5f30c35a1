// Stand-in for the Jet OLE DB provider (Microsoft.Jet.OLEDB.4.0): commands and their parameters
// hand on to SQLite through Mono.Data.Sqlite, with the Jet SQL rewritten by JetSql.
using System.Collections.Generic;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbCommand
    {
        public OleDbCommand()
        {
            this.Parameters = new OleDbParameterCollection();
            this.CommandType = CommandType.Text;
        }

        public OleDbCommand(string commandText)
            : this()
        {
            this.CommandText = commandText;
        }

        public OleDbCommand(string commandText, OleDbConnection connection)
            : this(commandText)
        {
            this.Connection = connection;
        }

        public OleDbConnection Connection { get; set; }

        public string CommandText { get; set; }

        public CommandType CommandType { get; set; }

        public OleDbParameterCollection Parameters { get; private set; }

        public int ExecuteNonQuery()
        {
            using (SqliteCommand command = this.ToSqlite())
                return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Only the columns are read: the reader serves no more than GetSchemaTable.
        /// </summary>
        public OleDbDataReader ExecuteReader(CommandBehavior behavior)
        {
            return new OleDbDataReader(this.Load(CommandBehavior.SchemaOnly));
        }

        /// <summary>
        /// Runs the query into a table whose columns have the .NET types Jet gave.
        /// </summary>
        internal DataTable Load(CommandBehavior behavior = CommandBehavior.Default)
        {
            using (SqliteCommand command = this.ToSqlite())
            using (SqliteDataReader reader = command.ExecuteReader(behavior))
                return JetSql.Load(reader, this.CommandText, this.Connection.Sqlite);
        }

        private SqliteCommand ToSqlite()
        {
            SqliteCommand command = new SqliteCommand(JetSql.Translate(this.CommandText), this.Connection.Sqlite);
            // Jet binds parameters by position, whatever their names.
            foreach (OleDbParameter parameter in this.Parameters.Items)
                command.Parameters.Add(new SqliteParameter { Value = parameter.Value ?? DBNull.Value });
            return command;
        }
    }

    public class OleDbParameterCollection
    {
        internal readonly List<OleDbParameter> Items = new List<OleDbParameter>();

        public OleDbParameter Add(string parameterName, OleDbType oleDbType)
        {
            return this.AddWithValue(parameterName, null);
        }

        public OleDbParameter Add(string parameterName, OleDbType oleDbType, int size)
        {
            return this.AddWithValue(parameterName, null);
        }

        public OleDbParameter AddWithValue(string parameterName, object value)
        {
            OleDbParameter parameter = new OleDbParameter { Value = value };
            this.Items.Add(parameter);
            return parameter;
        }
    }

    public class OleDbParameter
    {
        public object Value { get; set; }
    }

    /// <summary>
    /// The parameter types the code names; SQLite takes the type from the value.
    /// </summary>
    public enum OleDbType
    {
        Binary,
        VarBinary
    }
}
