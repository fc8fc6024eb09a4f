/*
 * Stand-in for the host, the competition management program, which is not rebuilt. It does what
 * the host has done before the program starts: it makes the competition database and WMUtil.mdb
 * in a folder (SQLite files, read through the Jet stand-in in stubs/OleDb) with a small example
 * competition, and writes the registry values under HKCU that the program reads. It writes no
 * licence value, so the program runs as the demo version.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Mono.Data.Sqlite;

namespace Host
{
    public static class Einrichten
    {
        public const string Wettkampfdatei = "Kreismeisterschaft_2026.mdb";
        public const string DatenSchluessel = @"SOFTWARE\VB and VBA Program Settings\DORTATIA-Shot-40\Daten";

        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("Aufruf: Host.exe <Ordner>");
                return 2;
            }
            Console.WriteLine(Ordner(args[0]));
            return 0;
        }

        /// <summary>
        /// Makes both databases anew in the folder, points SystemVerzeichnisUser at it (with its
        /// trailing separator) and returns the path of the competition database.
        /// </summary>
        public static string Ordner(string ordner)
        {
            ordner = Path.GetFullPath(ordner);
            // The host's folders for the files traded with the target system.
            Directory.CreateDirectory(Path.Combine(ordner, "Import", "Backup"));
            Directory.CreateDirectory(Path.Combine(ordner, "Export"));
            string wettkampf = Path.Combine(ordner, Wettkampfdatei);
            Datenbank(wettkampf, "Wettkampf.sql", "Beispiel.sql");
            Datenbank(Path.Combine(ordner, "WMUtil.mdb"), "WMUtil.sql");

            using (RegistryKey daten = Registry.CurrentUser.CreateSubKey(DatenSchluessel))
            {
                daten.SetValue("SystemVerzeichnisUser", ordner + Path.DirectorySeparatorChar);
                daten.SetValue("TrennzeichenVorNachname", "-1");
                daten.SetValue("AnzeigeNachVorname", "0");
            }
            return wettkampf;
        }

        private static void Datenbank(string datei, params string[] skripte)
        {
            File.Delete(datei);
            using (var verbindung = new SqliteConnection("Data Source=" + datei))
            {
                verbindung.Open();
                foreach (string skript in skripte)
                {
                    using (var leser = new StreamReader(typeof(Einrichten).Assembly.GetManifestResourceStream(skript)))
                    using (var befehl = new SqliteCommand(leser.ReadToEnd(), verbindung))
                    {
                        befehl.ExecuteNonQuery();
                    }
                }
            }
        }
    }
}
