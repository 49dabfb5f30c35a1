// Stand-in for the Jet OLE DB provider (Microsoft.Jet.OLEDB.4.0): what Jet did with the SQL this
// code sends, done on SQLite (through Mono.Data.Sqlite) by rewriting the text and by the Access
// functions the queries call. Dates are stored as text 'yyyy-MM-dd HH:mm:ss', booleans as 0/1.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    internal static class JetSql
    {
        internal const string StoredDate = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// Jet SQL to SQLite: "..." strings and date text in the machine culture become stored
        /// dates in '...'; [Table.Column] becomes Table.Column; / divides as reals; named
        /// parameters become ?; &amp; becomes ||; TOP n becomes LIMIT n.
        /// </summary>
        internal static string Translate(string sql)
        {
            List<string> literals = new List<string>();
            string code = Regex.Replace(sql, @"'(?:[^']|'')*'|""(?:[^""]|"""")*""", match =>
            {
                string quote = match.Value.Substring(0, 1);
                string text = match.Value.Substring(1, match.Length - 2).Replace(quote + quote, quote);
                literals.Add("'" + StoredDateOf(text).Replace("'", "''") + "'");
                return "\u0001" + (literals.Count - 1) + "\u0001";
            });
            code = Regex.Replace(code, @"\[(\w+)\.(\w+)\]", "$1.$2");
            code = Regex.Replace(code, @"/\s*(\d+)\b(?!\.)", "/$1.0");
            code = Regex.Replace(code, @"@\w+", "?").Replace("&", "||");
            Match top = Regex.Match(code, @"\btop\s+(\d+)\s", RegexOptions.IgnoreCase);
            if (top.Success)
                code = code.Remove(top.Index, top.Length) + " limit " + top.Groups[1].Value;
            return Regex.Replace(code, "\u0001(\\d+)\u0001", match => literals[int.Parse(match.Groups[1].Value)]);
        }

        /// <summary>
        /// Text that reads as a date and time in the machine culture (as DateTime.ToString wrote
        /// it) becomes a stored date; other text stays as it is.
        /// </summary>
        private static string StoredDateOf(string text)
        {
            foreach (CultureInfo culture in new[] { OleDbConnection.MachineCulture, CultureInfo.CurrentCulture })
            {
                string day = culture.DateTimeFormat.ShortDatePattern;
                DateTime date;
                if (DateTime.TryParseExact(text, new[] { day + " HH':'mm':'ss", day + " " + culture.DateTimeFormat.LongTimePattern }, culture, DateTimeStyles.None, out date))
                    return ToStored(date);
            }

            return text;
        }

        internal static DateTime ToDate(object value)
        {
            return DateTime.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        }

        internal static string ToStored(DateTime date)
        {
            return date.ToString(StoredDate, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads all rows into a table typed by the declared column types. Columns without one
        /// (expressions) are typed as Jet did: Avg of a Decimal column Decimal, whole numbers
        /// Int32 (Max, Count), stored dates (TimeValue, DateAdd, Max of a date) DateTime.
        /// </summary>
        internal static DataTable Load(SqliteDataReader reader, string sql, SqliteConnection connection)
        {
            DataTable table = new DataTable();
            string[] declared = new string[reader.FieldCount], names = new string[reader.FieldCount];
            for (int i = 0; i < reader.FieldCount; i++)
            {
                declared[i] = reader.GetDataTypeName(i);
                names[i] = reader.GetName(i);
            }

            List<object[]> rows = new List<object[]>();
            while (reader.Read())
            {
                object[] values = new object[reader.FieldCount];
                reader.GetValues(values);
                rows.Add(values);
            }

            for (int i = 0; i < declared.Length; i++)
            {
                string unique = names[i];
                for (int n = 1; table.Columns.Contains(unique); n++)
                    unique = names[i] + n;
                table.Columns.Add(unique, TypeOf(declared[i]) ?? ExpressionType(rows.Select(values => values[i]), names[i], sql, connection));
            }

            table.BeginLoadData();
            foreach (object[] values in rows)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    Type type = table.Columns[i].DataType;
                    if (!(values[i] is DBNull) && values[i].GetType() != type)
                        values[i] = type == typeof(DateTime) ? ToDate(values[i]) : Convert.ChangeType(values[i], type, CultureInfo.InvariantCulture);
                }

                table.Rows.Add(values);
            }

            table.EndLoadData();
            return table;
        }

        private static Type TypeOf(string declared)
        {
            switch (Regex.Replace(declared ?? string.Empty, @"\(.*", string.Empty).Trim().ToUpperInvariant())
            {
                case "":
                    return null;
                case "INT":
                case "INTEGER":
                    return typeof(int);
                case "SMALLINT":
                    return typeof(short);
                case "BIT":
                    return typeof(bool);
                case "DATETIME":
                    return typeof(DateTime);
                case "DECIMAL":
                case "CURRENCY":
                    return typeof(decimal);
                case "DOUBLE":
                    return typeof(double);
                case "IMAGE":
                    return typeof(byte[]);
                default:
                    return typeof(string);
            }
        }

        private static Type ExpressionType(IEnumerable<object> values, string name, string sql, SqliteConnection connection)
        {
            Match avg = Regex.Match(sql, @"\bavg\s*\(\s*(?:\w+\.)?\[?(\w+)\]?\s*\)\s*as\s+\[?" + Regex.Escape(name) + @"\b", RegexOptions.IgnoreCase);
            if (avg.Success)
            {
                foreach (Match from in Regex.Matches(sql, @"\b(?:from|join)[\s(]+\[?(\w+)", RegexOptions.IgnoreCase))
                {
                    using (SqliteCommand command = new SqliteCommand("pragma table_info([" + from.Groups[1].Value + "])", connection))
                    using (SqliteDataReader columns = command.ExecuteReader())
                    {
                        while (columns.Read())
                        {
                            if (string.Equals(Convert.ToString(columns["name"]), avg.Groups[1].Value, StringComparison.OrdinalIgnoreCase))
                                return TypeOf(Convert.ToString(columns["type"])) == typeof(decimal) ? typeof(decimal) : typeof(double);
                        }
                    }
                }

                return typeof(double);
            }

            List<object> present = values.Where(value => !(value is DBNull)).ToList();
            if (present.Count == 0)
                return typeof(string);
            if (present[0] is long)
                return typeof(int);
            DateTime date;
            if (present.All(value => value is string && DateTime.TryParseExact((string)value, StoredDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)))
                return typeof(DateTime);
            return present[0].GetType();
        }
    }

    /// <summary>
    /// Access's Format for the patterns the code uses: dates ('yyyyMMdd', 'hh:nn:ss', 'hh:nn')
    /// and numbers ('0.00') in the machine culture.
    /// </summary>
    [SqliteFunction(Name = "Format", Arguments = 2, FuncType = FunctionType.Scalar)]
    internal class JetFormat : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            if (args[0] is DBNull)
                return DBNull.Value;
            string format = Convert.ToString(args[1]);
            if (args[0] is string)
                return JetSql.ToDate(args[0]).ToString(format.Replace("hh", "HH").Replace("nn", "mm"), CultureInfo.InvariantCulture);
            return Convert.ToDecimal(args[0]).ToString(format, OleDbConnection.MachineCulture);
        }
    }

    /// <summary>
    /// Access's TimeValue: the time of day on Jet's day zero, 1899-12-30.
    /// </summary>
    [SqliteFunction(Name = "TimeValue", Arguments = 1, FuncType = FunctionType.Scalar)]
    internal class JetTimeValue : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            if (args[0] is DBNull)
                return DBNull.Value;
            return JetSql.ToStored(new DateTime(1899, 12, 30).Add(JetSql.ToDate(args[0]).TimeOfDay));
        }
    }

    /// <summary>
    /// Access's Mid(text, start[, length]), counting from 1.
    /// </summary>
    [SqliteFunction(Name = "Mid", Arguments = -1, FuncType = FunctionType.Scalar)]
    internal class JetMid : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            if (args[0] is DBNull)
                return DBNull.Value;
            string text = Convert.ToString(args[0], CultureInfo.InvariantCulture);
            int start = Math.Min(Convert.ToInt32(args[1]) - 1, text.Length);
            int length = text.Length - start;
            if (args.Length > 2)
                length = Math.Min(Convert.ToInt32(args[2]), length);
            return text.Substring(start, length);
        }
    }

    /// <summary>
    /// Access's DateAdd for the interval the code uses, "d" (days).
    /// </summary>
    [SqliteFunction(Name = "DateAdd", Arguments = 3, FuncType = FunctionType.Scalar)]
    internal class JetDateAdd : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            if (args[2] is DBNull)
                return DBNull.Value;
            if (!"d".Equals(Convert.ToString(args[0]), StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("DateAdd interval " + args[0]);
            return JetSql.ToStored(JetSql.ToDate(args[2]).AddDays(Convert.ToDouble(args[1])));
        }
    }

    /// <summary>
    /// Access's Round(number, digits), which rounds halves to even (SQLite's rounds them away
    /// from zero).
    /// </summary>
    [SqliteFunction(Name = "Round", Arguments = 2, FuncType = FunctionType.Scalar)]
    internal class JetRound : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            if (args[0] is DBNull)
                return DBNull.Value;
            return Math.Round(Convert.ToDouble(args[0]), Convert.ToInt32(args[1]));
        }
    }
}
