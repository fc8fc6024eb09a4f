/*
 * Builds the main window: a two-column table of labelled settings fields, the Export and Import
 * buttons, and a message list below them. The fields are loaded from Settings in the constructor
 * and written back to Settings when the window closes. The button clicks and the optional start-up
 * run all go through Ausfuehren, which turns an exception into a list entry and an error box.
 * Export reads the competition database named in txtWettkampf through ZugriffDB and writes two
 * JSON files. Import hands every unlocked JSON file of the import folder to BLSportquantum and
 * moves each accepted file into the backup folder. Both jobs read the paths from the text boxes
 * when they run, so an edit takes effect without being saved first.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json;
using WM_SportQuantum.DAL;
using WM_SportQuantum.Properties;

namespace WM_SportQuantum
{
    /// <summary>
    /// The main window: the settings, Export and Import, and a list with every message. The fields
    /// are filled from Settings and saved when the window closes.
    /// </summary>
    internal class Hauptfenster : Form
    {
        /// <summary>
        /// Internal rather than private: HauptfensterTests sets these fields, calls Export and
        /// Import directly and reads lstMeldungen.
        /// </summary>
        internal readonly TextBox txtWettkampf = new TextBox();
        internal readonly TextBox txtImportpfad = new TextBox();
        internal readonly TextBox txtExportpfad = new TextBox();
        internal readonly TextBox txtBackuppfad = new TextBox();
        internal readonly CheckBox chkOpenExportPfad = new CheckBox { Text = "Exportordner nach dem Export öffnen", AutoSize = true };
        internal readonly CheckBox chkAutostartImportExport = new CheckBox { Text = "Import und Export beim Start", AutoSize = true };
        internal readonly ListBox lstMeldungen = new ListBox { Dock = DockStyle.Fill };

        public Hauptfenster()
        {
            // The title is whatever Pruefe_Seriennummer returns. Ausfuehren reuses Text as the
            // caption of its error box.
            Text = "WM_SportQuantum - " + WM_Utils.RegistryUtils.Pruefe_Seriennummer();
            Width = 760;
            Height = 480;

            // Column 0 sizes itself to the widest label. Column 1 takes the rest of the width, so
            // the text boxes filling it stretch with the window.
            var tabelle = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2 };
            tabelle.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            tabelle.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            // Each Feld call appends one row and raises RowCount, so the order of these calls is
            // the order of the rows on screen.
            Feld(tabelle, "Wettkampf", txtWettkampf);
            Feld(tabelle, "Importpfad", txtImportpfad);
            Feld(tabelle, "Exportpfad", txtExportpfad);
            Feld(tabelle, "Backuppfad", txtBackuppfad);
            Feld(tabelle, "", chkOpenExportPfad);
            Feld(tabelle, "", chkAutostartImportExport);

            var btnExport = new Button { Text = "Export", AutoSize = true };
            var btnImport = new Button { Text = "Import", AutoSize = true };
            // Both handlers go through Ausfuehren, so an exception inside a job becomes a message
            // and does not leave the click event.
            btnExport.Click += (sender, e) => Ausfuehren(Export);
            btnImport.Click += (sender, e) => Ausfuehren(Import);
            var knoepfe = new FlowLayoutPanel { AutoSize = true };
            knoepfe.Controls.AddRange(new Control[] { btnExport, btnImport });
            Feld(tabelle, "", knoepfe);
            // This last row style is 100 percent, so the message list added next gets all the
            // height the auto-sized rows leave over.
            tabelle.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            // At this point RowCount is the index just after the button row, because Feld raised
            // it once per row. The style added above belongs to this row.
            tabelle.Controls.Add(lstMeldungen, 0, tabelle.RowCount);
            tabelle.SetColumnSpan(lstMeldungen, 2);
            Controls.Add(tabelle);

            // The same six values are written back in the FormClosing handler below.
            txtWettkampf.Text = Settings.Default.Wettkampf;
            txtImportpfad.Text = Settings.Default.Importpfad;
            txtExportpfad.Text = Settings.Default.Exportpfad;
            txtBackuppfad.Text = Settings.Default.Backuppfad;
            chkOpenExportPfad.Checked = Settings.Default.OpenExportPfad;
            chkAutostartImportExport.Checked = Settings.Default.AutostartImportExport;

            // Shown fires once the window is visible, so start-up messages go into a list the user
            // can already see. Each job has its own Ausfuehren call, so a failed import still lets
            // the export run.
            Shown += (sender, e) =>
            {
                if (chkAutostartImportExport.Checked)
                {
                    Ausfuehren(Import);
                    Ausfuehren(Export);
                }
            };
            // Values edited in the fields reach Settings only here. The running jobs do not need
            // this, because they read the text boxes directly.
            FormClosing += (sender, e) =>
            {
                Settings.Default.Wettkampf = txtWettkampf.Text;
                Settings.Default.Importpfad = txtImportpfad.Text;
                Settings.Default.Exportpfad = txtExportpfad.Text;
                Settings.Default.Backuppfad = txtBackuppfad.Text;
                Settings.Default.OpenExportPfad = chkOpenExportPfad.Checked;
                Settings.Default.AutostartImportExport = chkAutostartImportExport.Checked;
                Settings.Default.Save();
            };
        }

        /// <summary>
        /// Adds one row: the label in column 0 and the control in column 1 at the current RowCount,
        /// then an auto-sized row style, then RowCount + 1 for the next call. Only a TextBox fills
        /// its cell; check boxes and the button panel keep their own size. An empty beschriftung
        /// still adds a label, so every row has a control in both columns.
        /// </summary>
        private static void Feld(TableLayoutPanel tabelle, string beschriftung, Control feld)
        {
            feld.Dock = feld is TextBox ? DockStyle.Fill : DockStyle.None;
            tabelle.Controls.Add(new Label { Text = beschriftung, AutoSize = true, Anchor = AnchorStyles.Left }, 0, tabelle.RowCount);
            tabelle.Controls.Add(feld, 1, tabelle.RowCount);
            tabelle.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            tabelle.RowCount++;
        }

        private void Meldung(string text)
        {
            // An entry reads like "14:05:09  Export: C:\x\Kreismeisterschaft_shooters.json": the
            // time, two spaces, then the text.
            lstMeldungen.Items.Add(DateTime.Now.ToString("HH:mm:ss") + "  " + text);
        }

        /// <summary>
        /// An exception shows its message, and the window stays open.
        /// </summary>
        private void Ausfuehren(Action auftrag)
        {
            // Every exception type is caught here, including file and database errors from Export
            // and Import.
            try
            {
                auftrag();
            }
            catch (Exception ex)
            {
                // The error goes both to the list, prefixed with "Fehler: ", and to a modal box.
                Meldung("Fehler: " + ex.Message);
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Writes the shooters and the competition as JSON into the export folder.
        /// </summary>
        internal void Export()
        {
            // A new ZugriffDB is made on each export from the current text of txtWettkampf.
            var zugriff = new ZugriffDB(txtWettkampf.Text);
            // The prefix is the export folder joined with the competition label. With the example
            // competition, the label Kreismeisterschaft gives Kreismeisterschaft_shooters.json and
            // Kreismeisterschaft_competition.json.
            string kennzeichen = Path.Combine(txtExportpfad.Text, zugriff.WettkampfKennzeichen());
            string schuetzen = kennzeichen + "_shooters.json";
            string wettkampf = kennzeichen + "_competition.json";
            // The shooter data is serialised here with Json.NET, while WriteJsonFromDataSet
            // already returns the competition as JSON text. WriteAllText replaces a file left by
            // an earlier export.
            File.WriteAllText(schuetzen, JsonConvert.SerializeObject(zugriff.ShooterExportData()));
            File.WriteAllText(wettkampf, zugriff.WriteJsonFromDataSet(zugriff.WettkampfExport()));
            // The messages are added only after both files are written. If a write throws,
            // Ausfuehren reports the error instead.
            Meldung("Export: " + schuetzen);
            Meldung("Export: " + wettkampf);
            if (chkOpenExportPfad.Checked)
            {
                // Mono's shell-execute can't open a folder: there xdg-open opens it.
                if (Type.GetType("Mono.Runtime") != null)
                {
                    // The path is quoted so that a folder name with spaces stays one argument.
                    Process.Start("xdg-open", "\"" + txtExportpfad.Text + "\"");
                }
                else
                {
                    Process.Start(txtExportpfad.Text);
                }
            }
        }

        /// <summary>
        /// Imports every result file of the import folder that is not locked. A file that imported
        /// is moved to the backup folder; a rejected one stays where it is.
        /// </summary>
        internal void Import()
        {
            // One BLSportquantum serves every file of this run.
            var import = new BLSportquantum(txtWettkampf.Text);
            // Only the top folder is searched, so files already moved into a Backup subfolder are
            // not taken again.
            foreach (string datei in Directory.GetFiles(txtImportpfad.Text, "*.json"))
            {
                // A locked file is skipped without a message and stays for a later run.
                if (Utils.IsFileLocked(datei))
                {
                    continue;
                }
                import.ImportSchuetzen(datei);
                // ImportSchuetzen has already run for this file whatever this call decides. Item1
                // tells whether the results were taken, and Item2 is the text for the list, for
                // example "Kombination fehlt: Unbekannt in lane2_T200.json".
                Tuple<bool, string> ergebnis = import.ImportErgebnisse(datei);
                Meldung(ergebnis.Item2);
                if (ergebnis.Item1)
                {
                    // A file of the same name imported before is replaced in the backup folder.
                    File.Copy(datei, Path.Combine(txtBackuppfad.Text, Path.GetFileName(datei)), true);
                    // The delete runs only after the copy succeeded. If the copy throws, the file
                    // stays in the import folder and the loop ends in Ausfuehren, so the remaining
                    // files wait for the next run.
                    File.Delete(datei);
                }
            }
        }
    }
}
