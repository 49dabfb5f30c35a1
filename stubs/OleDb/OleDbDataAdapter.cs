// Stand-in for the Jet OLE DB provider (Microsoft.Jet.OLEDB.4.0): the data adapter and reader
// hand on to SQLite through Mono.Data.Sqlite and give columns the .NET types Jet gave.
namespace System.Data.OleDb
{
    public class OleDbDataAdapter
    {
        private readonly OleDbCommand selectCommand;

        public OleDbDataAdapter(OleDbCommand selectCommand)
        {
            this.selectCommand = selectCommand;
        }

        /// <summary>
        /// Adds the result as table "Table", opening and closing a closed connection itself.
        /// </summary>
        public int Fill(DataSet dataSet)
        {
            OleDbConnection connection = this.selectCommand.Connection;
            bool closed = connection.State == ConnectionState.Closed;
            if (closed)
                connection.Open();
            try
            {
                DataTable table = this.selectCommand.Load();
                table.TableName = "Table";
                dataSet.Tables.Add(table);
                return table.Rows.Count;
            }
            finally
            {
                if (closed)
                    connection.Close();
            }
        }
    }

    public class OleDbDataReader
    {
        private readonly DataTable table;

        internal OleDbDataReader(DataTable table)
        {
            this.table = table;
        }

        /// <summary>
        /// One row per column, with its ColumnName and .NET DataType.
        /// </summary>
        public DataTable GetSchemaTable()
        {
            DataTable schema = new DataTable();
            schema.Columns.Add("ColumnName", typeof(string));
            schema.Columns.Add("DataType", typeof(Type));
            foreach (DataColumn column in this.table.Columns)
                schema.Rows.Add(column.ColumnName, column.DataType);
            return schema;
        }
    }
}
