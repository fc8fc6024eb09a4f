/*
 * Opens a Jet OLE DB connection to an Access database file for each call, runs a statement or
 * fills a DataTable with a whole table, and closes the connection again in a finally block. Each
 * open replaces the _connect field with a new connection, so calls must not overlap. Each returned
 * adapter keeps its own connection and, through its command builder, can later write changes back
 * with Update.
 */
using System.Data;
using System.Data.OleDb;

namespace WM_SportQuantum.DAL
{
    public class TablesAccess
    {
        /// <summary>
        /// Set anew by every open, so the close method acts only on the latest connection.
        /// </summary>
        private OleDbConnection _connect;

        public string WettkampfDatei { get; set; }

        public TablesAccess(string wettkampfDatei)
        {
            WettkampfDatei = wettkampfDatei;
        }

        /// <summary>
        /// Wettkampf öffnen
        /// </summary>
        public void WettkampfOeffnen(string sWettkampf)
        {
            _connect = new OleDbConnection(@"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + sWettkampf);
            _connect.Open();
        }

        public void WettkampfSchliessen()
        {
            _connect.Close();
        }

        /// <summary>
        /// Runs a statement without results and returns the number of affected rows. The connection
        /// is closed even if the command throws.
        /// </summary>
        public int SQLDBCommand(string sSQL)
        {
            // ExecuteNonQuery returns the number of affected rows for data changes and -1 for
            // other statements.
            WettkampfOeffnen(WettkampfDatei);
            OleDbCommand cmd = new OleDbCommand(sSQL, _connect);
            int rf;
            try
            {
                rf = cmd.ExecuteNonQuery();
            }
            finally
            {
                WettkampfSchliessen();
            }
            return rf;
        }

        public OleDbDataAdapter WettkampfTabelle(string sTabelle, string sOrder, out DataTable dataTable)
        {
            WettkampfOeffnen(WettkampfDatei);
            // A null or empty sOrder adds no clause. For example, sTabelle T and sOrder
            // Startnummer give Select * from T ORDER BY Startnummer.
            string strOrder = "";
            if (!string.IsNullOrEmpty(sOrder))
            {
                strOrder = " ORDER BY " + sOrder;
            }
            OleDbDataAdapter adapter = new OleDbDataAdapter("Select * from " + sTabelle + strOrder, _connect);
            // Registering the builder lets the adapter generate insert, update and delete commands
            // from the select when Update is called.
            OleDbCommandBuilder cb = new OleDbCommandBuilder(adapter);
            dataTable = new DataTable();
            try
            {
                adapter.Fill(dataTable);
            }
            finally
            {
                WettkampfSchliessen();
            }
            return adapter;
        }

        public OleDbDataAdapter WettkampfMeldeDisziplinTabelle(string sTabelle, out DataTable dataTable)
        {
            WettkampfOeffnen(WettkampfDatei);
            OleDbDataAdapter adapter = new OleDbDataAdapter("Select * from " + sTabelle, _connect);
            OleDbCommandBuilder cb = new OleDbCommandBuilder(adapter);
            dataTable = new DataTable();
            try
            {
                adapter.Fill(dataTable);
            }
            finally
            {
                WettkampfSchliessen();
            }
            return adapter;
        }

        /// <summary>
        /// Same fill as WettkampfMeldeDisziplinTabelle, but against the database path passed in
        /// here instead of WettkampfDatei.
        /// </summary>
        public OleDbDataAdapter GesamtWettkampfTabelle(string sGesamtDatenbank, string sTabelle, out DataTable dataTable)
        {
            WettkampfOeffnen(sGesamtDatenbank);
            OleDbDataAdapter adapter = new OleDbDataAdapter("Select * from " + sTabelle, _connect);
            OleDbCommandBuilder cb = new OleDbCommandBuilder(adapter);
            dataTable = new DataTable();
            try
            {
                adapter.Fill(dataTable);
            }
            finally
            {
                WettkampfSchliessen();
            }
            return adapter;
        }


    }
}
