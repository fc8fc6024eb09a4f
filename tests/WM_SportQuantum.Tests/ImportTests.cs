/*
 * Writes hand-made result files built from SQResult and Hit, serialised with Json.NET. Each file
 * goes through BLSportquantum.ImportErgebnisse, and the tests check the rows that land in
 * SchussSerien, Schuss, Grafik_Scheibe, Grafik_Schuss and Kasse_Eingang. The part of the file name
 * after the last underscore, without .json, reappears as the target ID: a_b_Z1.json gives Z1.
 * Single tests first change a discipline's options through Disziplin, then compare against scores
 * traced by hand. Ergebnis, Schreiben and Treffer are internal so that HauptfensterTests builds
 * its files the same way.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using WM_SportQuantum.Model;
using Xunit;

namespace WM_SportQuantum.Tests
{
    /// <summary>
    /// BLSportquantum.ImportErgebnisse on the example competition: 1 "LG 20 Schuss" (rings), 2 "LG
    /// Teiler" (dividers), 3 "LP DSB-Wertung" (rings and divider), each with series of 10 shots.
    /// </summary>
    public class ImportTests : IDisposable
    {
        private readonly Umgebung umgebung = new Umgebung();

        public void Dispose() => umgebung.Dispose();

        /// <summary>
        /// Writes straight into the test folder, not into an import subfolder; the import is
        /// started by file path.
        /// </summary>
        private string Datei(string name, string disziplin, Hit[] treffer, string startnummer = "1", string waffe = "LG")
        {
            return Schreiben(umgebung.Ordner, name, Ergebnis(disziplin, treffer, startnummer, waffe));
        }

        internal static SQResult Ergebnis(string disziplin, Hit[] treffer, string startnummer = "1", string waffe = "LG")
        {
            return new SQResult { startnumber = startnummer, lastName = "Huber", firstName = "Anna", club = "SV Musterstadt", discipline = disziplin, weapon = waffe, hits = treffer };
        }

        internal static string Schreiben(string ordner, string name, SQResult ergebnis)
        {
            string pfad = Path.Combine(ordner, name);
            File.WriteAllText(pfad, JsonConvert.SerializeObject(ergebnis));
            return pfad;
        }

        /// <summary>
        /// Hits with the given decimal scores and dividers (text with a dot, as the target system
        /// writes them); the whole ring is the decimal score cut off.
        /// </summary>
        internal static Hit[] Treffer(params (double zehntel, string teiler)[] werte)
        {
            // Shot numbers count from 1, and each hit is one second after the one before, so the
            // first hit's time is the one the rows receive. Every hit gets x 0.123456 and y -0.5.
            // In Schuss these appear as 0.12 and -0.5; in Grafik_Schuss they appear as 12.35 and
            // -50. The whole ring is the floor of the decimal score, so 9.7 gives 9.
            return werte.Select((w, i) => new Hit { shotnumber = i + 1, decimalscore = (float)w.zehntel, ringscore = (int)Math.Floor(w.zehntel), divider = w.teiler, x = 0.123456f, y = -0.5f, datetime = new DateTime(2026, 12, 18, 10, 0, 0).AddSeconds(i) }).ToArray();
        }

        /// <summary>
        /// Makes anzahl identical hits.
        /// </summary>
        private static Hit[] Gleich(int anzahl, double zehntel, string teiler) => Treffer(Enumerable.Repeat((zehntel, teiler), anzahl).ToArray());

        private DataRow[] Zeilen(string tabelle) => umgebung.Tabelle(tabelle).Rows.Cast<DataRow>().ToArray();

        /// <summary>
        /// Changes the Disziplin row with the given ID; the change holds for every later import in
        /// the same test.
        /// </summary>
        private void Disziplin(int id, Action<DataRow> aenderung) => umgebung.Tabelle("Disziplin", t => aenderung(t.Select("ID = " + id)[0]));

        /// <summary>
        /// A new BLSportquantum for each call; checkSchussanzahl is off unless a test asks for the
        /// hit-count check.
        /// </summary>
        private Tuple<bool, string> Importieren(string datei, bool checkSchussanzahl = false) => new BLSportquantum(umgebung.Wettkampf).ImportErgebnisse(datei, checkSchussanzahl);

        [Fact]
        public void Ringdisziplin_SerienVonRingSerieSchuessenUndKuerzererRest()
        {
            // Twelve hits alternate 10.2 and 8.9, giving whole rings 10 and 8.
            var treffer = Treffer(Enumerable.Range(0, 12).Select(i => (i % 2 == 0 ? 10.2 : 8.9, "12.34")).ToArray());
            Assert.Equal(Tuple.Create(true, "OK: a_b_Z1.json importiert"), Importieren(Datei("a_b_Z1.json", "LG 20 Schuss", treffer)));

            var serien = Zeilen("SchussSerien");
            Assert.Equal(2, serien.Length);
            DataRow voll = serien[0], rest = serien[1];
            // The first ten hits are five 10s and five 8s, which makes 90. Folge holds that sum
            // padded to eight digits, and only the full series ends its Einzelfolge with "-".
            Assert.Equal(90.0, voll["Ergebnis"]);
            Assert.Equal(90.0, voll["OriginalErgebnis"]);
            Assert.Equal("00000090", voll["Folge"]);
            Assert.Equal("10|8|10|8|10|8|10|8|10|8|-", voll["Einzelfolge"]);
            // The divider 12.34 is written with one decimal and a comma: "12,3|" for each shot.
            Assert.Equal(string.Concat(Enumerable.Repeat("12,3|", 10)), voll["EinzelfolgeTeiler"]);
            Assert.Equal("10er", voll["Anz"]);
            Assert.Equal("1", voll["Startnummer"]);
            // MannID and KlassenID come from shooter 1's row, with VereinsID becoming MannID.
            Assert.Equal(1, voll["MannID"]);
            Assert.Equal(2, voll["KlassenID"]);
            Assert.Equal(1, voll["DisziID"]);
            Assert.Equal("LG", voll["Wtyp"]);
            Assert.Equal("Z1", voll["MeytonTargetID"]);
            Assert.Equal(new DateTime(2026, 12, 18, 10, 0, 0), voll["Datum"]);

            // The two leftover hits form a shorter series of 10 + 8 = 18.
            Assert.Equal(18.0, rest["Ergebnis"]);
            Assert.Equal("10|8|", rest["Einzelfolge"]);
            Assert.Equal("12,3|12,3|", rest["EinzelfolgeTeiler"]);
        }

        [Fact]
        public void Ringdisziplin_Zehntelwertungen()
        {
            // Four hits with whole rings 9, 10, 9, 9, so the unflagged case gives 37.
            string datei = Datei("a_Z2.json", "LG 20 Schuss", Treffer((9.7, "1.0"), (10.4, "1.0"), (9.5, "1.0"), (9.3, "1.0")));
            (string spalte, double ergebnis, string folge)[] faelle =
            {
                (null, 37, "9|10|9|9|"),
                ("Ringzentel", 38.9, "9,7|10,4|9,5|9,3|"),
                ("Ring05Zehntel", 38, "9,5|10|9,5|9|"),
                ("Ring0xZehntel", 19, "9,7|10,4|9,5|9,3|"),
                ("RingXXZehntel", 56, "9,7|10,4|9,5|9,3|"),
            };
            // Each case sets exactly one flag to -1 (true) and the other three to 0. The null case
            // sets none.
            foreach (var fall in faelle)
            {
                Disziplin(1, d =>
                {
                    foreach (string s in new[] { "Ringzentel", "Ring05Zehntel", "Ring0xZehntel", "RingXXZehntel" }) d[s] = s == fall.spalte ? -1 : 0;
                });
                // The same file is imported again in every loop. A single SchussSerien row each
                // time shows that a reimport replaces the earlier row rather than adding one.
                Assert.True(Importieren(datei).Item1);

                DataRow serie = Assert.Single(Zeilen("SchussSerien"));
                // The tolerance allows for double rounding. For Ringzentel, 9.7 + 10.4 + 9.5 + 9.3
                // = 38.9; for Ring05Zehntel, 9.5 + 10 + 9.5 + 9 = 38.
                Assert.Equal(fall.ergebnis, (double)serie["Ergebnis"], 6);
                Assert.Equal(fall.folge, serie["Einzelfolge"]);
            }
        }

        [Fact]
        public void Ringdisziplin_ZusatzteilerUndMindestwert()
        {
            // Zusatzteiler and bMaxWert are set as flags (-1), and dblMaxWert sets the limit of
            // 85.
            Disziplin(1, d =>
            {
                d["Zusatzteiler"] = -1;
                d["bMaxWert"] = -1;
                d["dblMaxWert"] = 85;
            });
            // Series 1: nine 10s and the closing shot counted 0 = 90; series 2: 80, below the
            // minimum; the rest of 3 shots is saved whatever it scores.
            var treffer = Gleich(10, 10.0, "5.0").Concat(Gleich(10, 8.0, "5.0")).Concat(Gleich(3, 8.0, "7.0")).ToArray();
            Assert.True(Importieren(Datei("a_Z3.json", "LG 20 Schuss", treffer)).Item1);

            var serien = Zeilen("SchussSerien");
            // Only the first full series (90) and the three-shot rest (3 × 8 = 24) get rows.
            Assert.Equal(new[] { 90.0, 24.0 }, serien.Select(s => (double)s["Ergebnis"]));
            Assert.Equal("10|10|10|10|10|10|10|10|10|0|-", serien[0]["Einzelfolge"]);
            // The divider column still lists all ten shots, with 5.0 written as "5", even though
            // the tenth shot counts 0 in the rings.
            Assert.Equal(string.Concat(Enumerable.Repeat("5|", 10)), serien[0]["EinzelfolgeTeiler"]);
            Assert.Equal("00000090", serien[0]["Folge"]);
        }

        [Fact]
        public void Teilerdisziplin_EinSchussJeTrefferGeteiltDurchFaktorUnterMaxWert()
        {
            Disziplin(2, d =>
            {
                d["bMaxWert"] = -1;
                d["dblMaxWert"] = 50;
            });
            // The LP factor of the example is 2: 50.0, 120.0 and 30.04 become 25, 60 and 15.
            Assert.True(Importieren(Datei("a_T1.json", "LG Teiler", Treffer((9.9, "50.0"), (8.1, "120.0"), (10.5, "30.04")), waffe: "LP")).Item1);
            // An unknown weapon counts as LG, whose factor is 1.
            Assert.True(Importieren(Datei("a_T2.json", "LG Teiler", Treffer((9.0, "40.06")), waffe: "XY")).Item1);

            var schuesse = Zeilen("Schuss");
            // 40.06 is stored rounded to 40.1. The hit of 120.0 becomes 60 after the factor, is
            // above dblMaxWert 50, and gets no row.
            Assert.Equal(new[] { 25.0, 15.0, 40.1 }, schuesse.Select(s => (double)s["Ergebnis"]));
            Assert.Equal(new[] { 25.0, 15.0, 40.1 }, schuesse.Select(s => (double)s["OriginalErgebnis"]));
            Assert.Equal(new[] { "LP", "LP", "LG" }, schuesse.Select(s => (string)s["WTyp"]));
            Assert.Equal(new[] { "T1", "T1", "T2" }, schuesse.Select(s => (string)s["MeytonTargetID"]));
            DataRow erster = schuesse[0];
            Assert.Equal("T", erster["Art"]);
            // Ring is stored as a short, the floor of 9.9. x is stored rounded to 0.12.
            Assert.Equal((short)9, erster["Ring"]);
            Assert.Equal(0.12, erster["x"]);
            Assert.Equal(-0.5, erster["y"]);
            Assert.Equal(2, erster["DisziID"]);
            Assert.Equal("1", erster["Startnummer"]);
            Assert.Equal(new DateTime(2026, 12, 18, 10, 0, 0), erster["Datum"]);
        }

        [Fact]
        public void DSBDisziplin_SerieAusRingenUndBestemTeilerMitGrenze()
        {
            Disziplin(3, d =>
            {
                d["DSBTeilerGrenzwert"] = 20;
                d["bMaxWert"] = -1;
                d["dblMaxWert"] = 24;
            });
            // Series 1: 90 rings, best divider 30.0 / 2 = 15: 100 - 90 + 15 = 25, above 24.
            // Series 2: 100 rings, best divider 80.0 / 2 = 40, capped at 20: 100 - 100 + 20 = 20.
            // Rest: 40 rings, divider 5: 65, saved whatever it scores.
            var treffer = Treffer(Enumerable.Range(0, 10).Select(i => (9.0, i == 4 ? "30.0" : "90.0"))
                .Concat(Enumerable.Repeat((10.0, "80.0"), 10)).Concat(Enumerable.Repeat((8.0, "10.0"), 5)).ToArray());
            Assert.True(Importieren(Datei("a_D1.json", "LP DSB-Wertung", treffer, waffe: "LP")).Item1);

            var schuesse = Zeilen("Schuss");
            // Only series 2 (20) and the rest (65) get rows; series 1 at 25 is above the limit of
            // 24.
            Assert.Equal(new[] { 20.0, 65.0 }, schuesse.Select(s => (double)s["Ergebnis"]));
            // DSBRinge keeps the ring sum, and DSBTeiler keeps the divider after the factor and
            // the cap. OriginalDSBTeiler equals DSBTeiler here.
            Assert.Equal(new[] { 100.0, 40.0 }, schuesse.Select(s => (double)s["DSBRinge"]));
            Assert.Equal(new[] { 20.0, 5.0 }, schuesse.Select(s => (double)s["DSBTeiler"]));
            Assert.Equal(new[] { 20.0, 5.0 }, schuesse.Select(s => (double)s["OriginalDSBTeiler"]));
            Assert.All(schuesse, s => Assert.Equal("RT", s["Art"]));
            Assert.All(schuesse, s => Assert.Equal(3, s["DisziID"]));
        }

        [Fact]
        public void Scheibengrafik_MitRingsummenUndSchuessen()
        {
            // Two hits, 9.7 and 10.4, with dividers 23.47 and 8.0.
            Assert.True(Importieren(Datei("a_G1.json", "LG 20 Schuss", Treffer((9.7, "23.47"), (10.4, "8.0")))).Item1);

            DataRow scheibe = Assert.Single(Zeilen("Grafik_Scheibe"));
            Assert.Equal("1", scheibe["StartNr"]);
            Assert.Equal("Huber, Anna", scheibe["Name"]);
            Assert.Equal("G1", scheibe["ManuellerCode"]);
            Assert.Equal("LG", scheibe["ScheibenTyp"]);
            Assert.Equal((short)1, scheibe["AnzScheiben"]);
            Assert.Equal((short)2, scheibe["AnzEinschuesse"]);
            Assert.Equal("LG 20 Schuss", scheibe["Bezeichnung"]);
            Assert.Equal("SV Musterstadt", scheibe["Verein"]);
            Assert.Equal(new DateTime(2026, 12, 18, 10, 0, 0), scheibe["Datum"]);
            // Ringem is the decimal sum 9.7 + 10.4 = 20.1, and Ringeo the whole-ring sum 9 + 10 =
            // 19.
            Assert.Equal(20.1, (double)scheibe["Ringem"], 4);
            Assert.Equal(19.0, scheibe["Ringeo"]);

            var schuesse = Zeilen("Grafik_Schuss");
            Assert.Equal(2, schuesse.Length);
            // Every shot row points at the disc row through its database-assigned ID.
            Assert.All(schuesse, s => Assert.Equal(scheibe["ID"], s["ScheibenID"]));
            Assert.Equal(new short[] { 1, 2 }, schuesse.Select(s => (short)s["SchussNr"]));
            // X is 0.123456 × 100 rounded to 12.35, and Y is -0.5 × 100.
            Assert.Equal(12.35, schuesse[0]["X"]);
            Assert.Equal(-50.0, schuesse[0]["Y"]);
            Assert.Equal(9.7, (double)schuesse[0]["Ringwert"], 4);
            // The divider 23.47 is rounded to one decimal, 23.5; 8.0 stays 8.
            Assert.Equal(new[] { 23.5, 8.0 }, schuesse.Select(s => (double)s["Teiler"]));
        }

        [Fact]
        public void Startgeld_EinmalGebucht_ReimportErsetztDieZeilen()
        {
            // Twelve hits make one full series of 10 and a rest of 2, hence two SchussSerien rows.
            string ringe = Datei("a_K1.json", "LG 20 Schuss", Gleich(12, 9.0, "20.0"));
            Assert.True(Importieren(ringe).Item1);
            Assert.True(Importieren(Datei("a_K2.json", "LG Teiler", Gleich(2, 9.0, "20.0"))).Item1);
            Assert.True(Importieren(Datei("a_K3.json", "LP DSB-Wertung", Gleich(2, 9.0, "20.0"))).Item1);

            // KasseVerbuchen 1 books an open entry, 2 a settled one, 0 nothing.
            var kasse = Zeilen("Kasse_Eingang");
            // Three imports yield only two entries, one per booking discipline, with the amounts
            // from the example data.
            Assert.Equal(new[] { true, false }, kasse.Select(k => (bool)k["Offen"]));
            Assert.Equal(new[] { 8.5m, 5m }, kasse.Select(k => (decimal)k["Betrag"]));
            Assert.Equal(new[] { 1, 2 }, kasse.Select(k => (int)k["KasseID"]));
            Assert.All(kasse, k => Assert.Equal("1", k["Startnummer"]));
            Assert.All(kasse, k => Assert.Equal("Schützeneinlagen", k["Gruppe"]));
            Assert.All(kasse, k => Assert.Equal(new DateTime(2026, 12, 18, 10, 0, 0), k["DatumEingang"]));

            // The IDs are kept so the check below can show that the reimport deleted the old
            // series and inserted new ones.
            var serienVorher = Zeilen("SchussSerien").Select(s => (int)s["ID"]).ToArray();
            Assert.True(Importieren(ringe).Item1);

            var serien = Zeilen("SchussSerien");
            Assert.Equal(2, serien.Length);
            Assert.Empty(serien.Select(s => (int)s["ID"]).Intersect(serienVorher));
            // There are three discs, one per imported file, even though the first file was
            // imported twice. There are 12 + 2 + 2 = 16 shots, and still two cash entries, so the
            // entry fee is not booked again.
            Assert.Equal(3, Zeilen("Grafik_Scheibe").Length);
            Assert.Equal(16, Zeilen("Grafik_Schuss").Length);
            Assert.Equal(2, Zeilen("Kasse_Eingang").Length);
        }

        [Fact]
        public void Ablehnungen_MitMeldungUndOhneZeilen()
        {
            var zehn = Gleich(10, 9.0, "20.0");
            // Every rejection returns false and a message ending with " in " and the file name.
            Assert.Equal(Tuple.Create(false, "Kombination fehlt: Unbekannt in a_A1.json"), Importieren(Datei("a_A1.json", "Unbekannt", zehn)));
            Assert.Equal(Tuple.Create(false, "Keine Treffer in a_A2.json"), Importieren(Datei("a_A2.json", "LG 20 Schuss", new Hit[0])));
            Assert.Equal(Tuple.Create(false, "Startnummer fehlt: 7 in a_A3.json"), Importieren(Datei("a_A3.json", "LG 20 Schuss", zehn, startnummer: "7")));
            // Without a licence the program is the demo version; shooter 12 exists.
            Assert.Equal(Tuple.Create(false, "Demo-Version: Kein Import Startnummer > 10 in Datei: a_A4.json"), Importieren(Datei("a_A4.json", "LG 20 Schuss", zehn, startnummer: "12")));
            // "LG 20 Schuss" asks for Einzelserie 10 x AufteilungSerie 2 = 20 hits.
            string zuWenig = Datei("a_A5.json", "LG 20 Schuss", Gleich(19, 9.0, "20.0"));
            // With the check on, 19 hits are too few for the required 20.
            Assert.Equal(Tuple.Create(false, "Zu wenig Treffer in a_A5.json"), Importieren(zuWenig, true));
            // A file without a start number belongs to no shooter.
            Assert.Equal(Tuple.Create(false, "Startnummer fehlt:  in a_A6.json"), Importieren(Datei("a_A6.json", "LG 20 Schuss", zehn, startnummer: "")));

            // No rejected file left a row in any table.
            foreach (string tabelle in new[] { "SchussSerien", "Schuss", "Grafik_Scheibe", "Grafik_Schuss", "Kasse_Eingang" })
            {
                Assert.Empty(Zeilen(tabelle));
            }
            // The same 19-hit file is accepted once the count check is off.
            Assert.True(Importieren(zuWenig).Item1);
        }

        [Fact]
        public void Schussanzahl_OhneKombinationSQZeile_WirdNichtGeprueft()
        {
            // With the Kombination_SQ row of KombiID 1 deleted, 19 hits pass even with the check
            // on.
            umgebung.Tabelle("Kombination_SQ", t => t.Select("KombiID = 1")[0].Delete());
            Assert.True(Importieren(Datei("a_S1.json", "LG 20 Schuss", Gleich(19, 9.0, "20.0")), true).Item1);
        }

        [Fact]
        public void Teiler_MitPunktAuchInEnglischerKultur()
        {
            // The culture is saved and restored in finally, so later tests on this thread keep
            // their culture.
            CultureInfo kultur = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            try
            {
                // The divider text "23.47" has a dot, and under en-US it parses to the same 23.47
                // as elsewhere.
                Assert.True(Importieren(Datei("a_E1.json", "LG Teiler", Treffer((9.9, "23.47")))).Item1);
            }
            finally
            {
                CultureInfo.CurrentCulture = kultur;
            }
            // Both tables hold the divider rounded to 23.5, the same value as the other tests get.
            Assert.Equal(23.5, Assert.Single(Zeilen("Schuss"))["Ergebnis"]);
            Assert.Equal(23.5, Assert.Single(Zeilen("Grafik_Schuss"))["Teiler"]);
        }
    }
}
