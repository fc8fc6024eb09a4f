/*
 * Stand-in for the Jet 4.0 OLE DB provider, which Mono does not have ("OleDb is not implemented").
 * It holds only the classes and members of System.Data.OleDb that the program calls, and is
 * compiled into the program where the real provider is missing. The Data Source of the connection
 * string is opened as a SQLite file and the work is handed on to Mono.Data.Sqlite, its data adapter
 * and its command builder. It behaves as Jet does for what the program relies on: True and False
 * are -1 and 0, Format(date, "yyyy-mm-dd") gives the date as text, ? parameters bind in order,
 * whole numbers come back as Int32 (an Access Long, the AutoNumber ID included), and the ID is
 * assigned by the database on insert.
 */
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection
    {
        internal readonly SqliteConnection Sqlite;

        public OleDbConnection(string connectionString)
        {
            // Like Jet, a missing file is an error on Open and is not created.
            string datei = Regex.Match(connectionString, "Data Source=([^;]*)", RegexOptions.IgnoreCase).Groups[1].Value;
            Sqlite = new SqliteConnection("Data Source=" + datei + ";FailIfMissing=True");
        }

        public ConnectionState State => Sqlite.State;

        public void Open() => Sqlite.Open();

        public void Close() => Sqlite.Close();
    }

    public class OleDbCommand
    {
        internal readonly SqliteCommand Sqlite;

        public OleDbCommand(string sql, OleDbConnection connection)
        {
            Sqlite = new SqliteCommand(JetSql.NachSqlite(sql), connection.Sqlite);
            Parameters = new OleDbParameterCollection(Sqlite);
        }

        public OleDbParameterCollection Parameters { get; }

        public int ExecuteNonQuery() => Sqlite.ExecuteNonQuery();
    }

    public class OleDbParameterCollection
    {
        private readonly SqliteCommand befehl;

        internal OleDbParameterCollection(SqliteCommand befehl)
        {
            this.befehl = befehl;
        }

        /// <summary>
        /// Jet binds each ? by its position, whatever name the parameter has.
        /// </summary>
        public void AddWithValue(string parameterName, object value)
        {
            befehl.Parameters.Add(new SqliteParameter { Value = value });
        }
    }

    public class OleDbDataAdapter
    {
        internal readonly SqliteDataAdapter Sqlite;

        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            SelectCommand = new OleDbCommand(selectCommandText, selectConnection);
            Sqlite = new SqliteDataAdapter(SelectCommand.Sqlite);
        }

        public OleDbCommand SelectCommand { get; }

        /// <summary>
        /// SQLite hands whole numbers over as Int64; Jet's Long is an Int32, and the program reads
        /// it so (Field&lt;int?&gt;). New columns take the Jet type, and the rows come in unchanged.
        /// </summary>
        public int Fill(DataTable dataTable)
        {
            var roh = new DataTable();
            int anzahl = Sqlite.Fill(roh);
            foreach (DataColumn spalte in roh.Columns)
            {
                if (!dataTable.Columns.Contains(spalte.ColumnName))
                {
                    dataTable.Columns.Add(spalte.ColumnName, spalte.DataType == typeof(long) ? typeof(int) : spalte.DataType);
                }
            }
            foreach (DataRow zeile in roh.Rows)
            {
                dataTable.LoadDataRow(zeile.ItemArray, true);
            }
            return anzahl;
        }

        public int Fill(DataSet dataSet, string srcTable)
        {
            return Fill(dataSet.Tables.Contains(srcTable) ? dataSet.Tables[srcTable] : dataSet.Tables.Add(srcTable));
        }

        public int Update(DataTable dataTable) => Sqlite.Update(dataTable);

        public bool ContinueUpdateOnError { get => Sqlite.ContinueUpdateOnError; set => Sqlite.ContinueUpdateOnError = value; }
    }

    public class OleDbCommandBuilder
    {
        public OleDbCommandBuilder(OleDbDataAdapter adapter)
        {
            // Rows are found by their key alone: SQLite compares stored dates and fractions
            // differently from the values read, so comparing all columns would miss the row.
            new SqliteCommandBuilder(adapter.Sqlite) { ConflictOption = ConflictOption.OverwriteChanges };
            // Runs after the builder has set the values: Jet stores Yes as -1. A changed row whose
            // values are all the same as before gets no command.
            adapter.Sqlite.RowUpdating += (sender, e) =>
            {
                if (e.Command == null) return;
                foreach (SqliteParameter parameter in e.Command.Parameters)
                {
                    if (parameter.Value is bool ja) parameter.Value = ja ? -1 : 0;
                }
            };
        }
    }

    /// <summary>
    /// Brings the parts of Jet's SQL that the program uses into SQLite's dialect. Bracketed names,
    /// nested parenthesised joins and positional ? parameters SQLite takes as they are.
    /// </summary>
    internal static class JetSql
    {
        internal static string NachSqlite(string sql)
        {
            sql = Regex.Replace(sql, "Format\\(([^,]+),\\s*\"([^\"]*)\"\\)", m =>
                "strftime('" + m.Groups[2].Value.Replace("yyyy", "%Y").Replace("mm", "%m").Replace("dd", "%d") + "', " + m.Groups[1].Value + ")", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, "\\bTrue\\b", "-1", RegexOptions.IgnoreCase);
            return Regex.Replace(sql, "\\bFalse\\b", "0", RegexOptions.IgnoreCase);
        }
    }
}
