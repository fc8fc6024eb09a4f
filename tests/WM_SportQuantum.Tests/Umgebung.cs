using System;
using System.Data;
using System.IO;
using WM_SportQuantum.DAL;
using Xunit;

// Die Tests teilen sich die Registrierung des Benutzers, daher nacheinander.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WM_SportQuantum.Tests
{
    /// <summary>
    /// Ein eigener Ordner je Test mit der Beispiel-Wettkampfdatenbank und WMUtil.mdb, wie das
    /// Hostprogramm sie anlegt.
    /// </summary>
    public class Umgebung : IDisposable
    {
        public string Ordner { get; } = Path.Combine(Path.GetTempPath(), "wmsq-" + Guid.NewGuid().ToString("N"));
        public string Wettkampf { get; }

        public Umgebung()
        {
            Wettkampf = Host.Einrichten.Ordner(Ordner);
        }

        /// <summary>
        /// Reads a table of the competition database, lets the test change its rows and writes
        /// them back through the program's own adapter.
        /// </summary>
        public DataTable Tabelle(string name, Action<DataTable> aenderung = null)
        {
            var adapter = new TablesAccess(Wettkampf).WettkampfTabelle(name, "ID", out DataTable tabelle);
            if (aenderung != null)
            {
                aenderung(tabelle);
                adapter.Update(tabelle);
            }
            return tabelle;
        }

        public void Dispose()
        {
            Directory.Delete(Ordner, true);
        }
    }
}
