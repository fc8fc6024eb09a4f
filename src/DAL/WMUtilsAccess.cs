/*
 * Reads whole tables from a second Access database whose path is fixed at construction, using the
 * same open, fill and close pattern as the competition table access. Each WaffenTabelle call opens
 * a fresh connection, fills a new DataTable and closes the connection in finally. The returned
 * adapter keeps its command builder, so edits to the table can be written back with Update.
 */
using System.Data;
using System.Data.OleDb;

namespace WM_SportQuantum.DAL
{
    class WMUtilsAccess
    {
        private string wmutilsDatei { get; set; }
        private OleDbConnection _connect;
        public WMUtilsAccess(string wmutilsDatei)
        {
            this.wmutilsDatei = wmutilsDatei;
        }

        /// <summary>
        /// Datenbank öffnen
        /// </summary>
        public void WMUtilsOeffnen(string wmutilsDatei)
        {
            _connect = new OleDbConnection(@"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + wmutilsDatei);
            _connect.Open();
        }

        public void WMUtilsSchliessen()
        {
            _connect.Close();
        }

        public OleDbDataAdapter WaffenTabelle(string sTabelle, out DataTable dataTable)
        {
            WMUtilsOeffnen(wmutilsDatei);
            OleDbDataAdapter adapter = new OleDbDataAdapter("Select * from " + sTabelle, _connect);
            OleDbCommandBuilder cb = new OleDbCommandBuilder(adapter);
            dataTable = new DataTable();
            try
            {
                adapter.Fill(dataTable);
            }
            finally
            {
                WMUtilsSchliessen();
            }
            return adapter;
        }
    }
}
