/*
 * Runs the window's Export and then Import on the example competition, with one accepted and one
 * rejected result file. It checks the files written, moved and left behind, and the rejection
 * message. The fields are set directly and the window is never shown, so the Shown start-up run
 * does not take place.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace WM_SportQuantum.Tests
{
    public class HauptfensterTests : IDisposable
    {
        private readonly Umgebung umgebung = new Umgebung();

        public void Dispose() => umgebung.Dispose();

        [Fact]
        public void ExportUndImport_AufDemBeispielwettkampf()
        {
            string import = Path.Combine(umgebung.Ordner, "Import"), export = Path.Combine(umgebung.Ordner, "Export"), backup = Path.Combine(import, "Backup");
            string angenommen = ImportTests.Schreiben(import, "lane1_T100.json", ImportTests.Ergebnis("LG 20 Schuss", ImportTests.Treffer((9.5, "20.0"))));
            string abgelehnt = ImportTests.Schreiben(import, "lane2_T200.json", ImportTests.Ergebnis("Unbekannt", ImportTests.Treffer((9.5, "20.0"))));

            using (var fenster = new Hauptfenster())
            {
                fenster.txtWettkampf.Text = umgebung.Wettkampf;
                fenster.txtImportpfad.Text = import;
                fenster.txtExportpfad.Text = export;
                fenster.txtBackuppfad.Text = backup;
                // Left unchecked so that Export starts no process to open the export folder.
                fenster.chkOpenExportPfad.Checked = false;

                fenster.Export();
                fenster.Import();

                Assert.True(File.Exists(Path.Combine(export, "Kreismeisterschaft_shooters.json")));
                Assert.True(File.Exists(Path.Combine(export, "Kreismeisterschaft_competition.json")));
                Assert.True(File.Exists(Path.Combine(backup, "lane1_T100.json")));
                // The accepted file was copied into Backup and then deleted from the import
                // folder.
                Assert.False(File.Exists(angenommen));
                // The rejected file stays in place, and its reason appears at the end of a
                // timestamped list entry.
                Assert.True(File.Exists(abgelehnt));
                Assert.Contains(fenster.lstMeldungen.Items.Cast<string>(), m => m.EndsWith("Kombination fehlt: Unbekannt in lane2_T200.json"));
            }
        }
    }
}
