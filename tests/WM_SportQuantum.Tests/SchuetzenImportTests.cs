/*
 * Tests that importing a result file adds a missing shooter to the competition's Schützen table,
 * with name, club, team and class derived from the file's person data and from the host's registry
 * settings. xUnit builds a new instance for each test, so each test gets its own Umgebung folder
 * and database, and Dispose deletes that folder afterwards. Importieren writes one person file and
 * returns the single row with that start number. The last test shows that an existing start number
 * keeps its stored data and an empty start number adds nothing.
 */
using System;
using System.Data;
using System.Linq;
using Microsoft.Win32;
using WM_SportQuantum.Model;
using Xunit;

namespace WM_SportQuantum.Tests
{
    /// <summary>
    /// BLSportquantum.ImportSchuetzen: a shooter missing from the example competition (reference
    /// date 31.12.2026) is created from the person data of a result file.
    /// </summary>
    public class SchuetzenImportTests : IDisposable
    {
        private readonly Umgebung umgebung = new Umgebung();

        public void Dispose() => umgebung.Dispose();

        private DataRow Importieren(SQResult person)
        {
            // Every file gets the same discipline and no hits, so only the person fields differ
            // between imports.
            person.discipline = "LG 20 Schuss";
            person.hits = new Hit[0];
            new BLSportquantum(umgebung.Wettkampf).ImportSchuetzen(ImportTests.Schreiben(umgebung.Ordner, "s_" + person.startnumber + ".json", person));
            // Single throws unless exactly one row carries the start number, so the helper also
            // checks that the import left no duplicate.
            return umgebung.Tabelle("Schützen").Select("Startnummer = '" + person.startnumber + "'").Single();
        }

        [Fact]
        public void NeuerSchuetze_MitVorhandenemVereinNeuerMannschaftUndKlasseAusAlter()
        {
            DataRow neu = Importieren(new SQResult { startnumber = "20", lastName = "Neu", firstName = "Max", sportpassid = "777", gender = "M", birthday = "2010-05-01", club = "SV Musterstadt", team = "Neue Mannschaft" });

            Assert.Equal("Neu", neu["Nachname"]);
            Assert.Equal("Max", neu["Vorname"]);
            // TrennzeichenVorNachname -1 and AnzeigeNachVorname 0, as the host writes them.
            Assert.Equal("Neu, Max", neu["Name"]);
            Assert.Equal("777", neu["AusweisNr"]);
            Assert.Equal("M", neu["Geschlecht"]);
            // The club already exists with ID 1, so its ID is reused and no club row is added, as
            // the count of two below confirms.
            Assert.Equal(1, neu["VereinsID"]);
            Assert.Equal((short)1, neu["bVerein"]);
            // The team is new, gets ID 2 and is linked through lMannID.
            Assert.Equal(2, Assert.Single(umgebung.Tabelle("Mannschaften").Select("MannName = 'Neue Mannschaft'"))["ID"]);
            Assert.Equal(2, neu["lMannID"]);
            Assert.Equal(new DateTime(2010, 5, 1), neu["Gebdat"]);
            Assert.Equal((short)1, neu["bGebDat"]);
            // 16 years in 2026: the mixed youth class.
            Assert.Equal(3, neu["KlassenID"]);
            Assert.Equal(false, neu["Auflage"]);
            Assert.Equal((short)1, neu["Meistbeteiligung"]);
            Assert.Equal(2, umgebung.Tabelle("Verein").Rows.Count);
        }

        [Fact]
        public void NeuerSchuetze_KlasseNachGeschlechtOderAgeGroupName_NameNachRegistrierung()
        {
            // Flipping both flags from the values the first test relies on puts the first name
            // first with no comma, giving "Eva Berg".
            using (RegistryKey daten = Registry.CurrentUser.OpenSubKey(Host.Einrichten.DatenSchluessel, true))
            {
                daten.SetValue("TrennzeichenVorNachname", "0");
                daten.SetValue("AnzeigeNachVorname", "-1");
            }

            DataRow frau = Importieren(new SQResult { startnumber = "21", lastName = "Berg", firstName = "Eva", gender = "w", birthday = "1996-07-08", club = "SG Neustadt" });
            Assert.Equal("Eva Berg", frau["Name"]);
            // A lowercase "w" is stored as "W".
            Assert.Equal("W", frau["Geschlecht"]);
            Assert.Equal(2, frau["KlassenID"]);
            // A club not yet present is created with the club text as both Name and Kurzname.
            DataRow verein = Assert.Single(umgebung.Tabelle("Verein").Select("Name = 'SG Neustadt'"));
            Assert.Equal("SG Neustadt", verein["Kurzname"]);
            Assert.Equal(verein["ID"], frau["VereinsID"]);
            // With no team in the file, lMannID stays 0.
            Assert.Equal(0, frau["lMannID"]);

            // A man born in the same year as Eva gets class 1, so the class follows gender at
            // equal age.
            Assert.Equal(1, Importieren(new SQResult { startnumber = "22", lastName = "Hahn", firstName = "Otto", gender = "M", birthday = "1996-07-08" })["KlassenID"]);
            // Without a gender the shooter is stored as "W" and gets the women's class.
            Assert.Equal(2, Importieren(new SQResult { startnumber = "24", lastName = "Ohne", firstName = "Angabe", birthday = "1996-07-08" })["KlassenID"]);

            // A class named in the file wins, and only such a class sets Auflage.
            DataRow auflage = Importieren(new SQResult { startnumber = "23", lastName = "Alt", firstName = "Emil", gender = "M", birthday = "1950-02-03", ageGroupName = "Senioren Auflage" });
            Assert.Equal(4, auflage["KlassenID"]);
            Assert.Equal(true, auflage["Auflage"]);
            // Without a club, VereinsID and bVerein stay 0.
            Assert.Equal(0, auflage["VereinsID"]);
            Assert.Equal((short)0, auflage["bVerein"]);
        }

        [Fact]
        public void VorhandenerSchuetze_BleibtUnveraendert()
        {
            DataRow huber = Importieren(new SQResult { startnumber = "1", lastName = "Anders", firstName = "Berta", gender = "M", birthday = "2000-01-01", club = "Neuer Verein" });

            // A file without a start number creates no shooter.
            new BLSportquantum(umgebung.Wettkampf).ImportSchuetzen(ImportTests.Schreiben(umgebung.Ordner, "s_leer.json", new SQResult { startnumber = "", lastName = "Leer", hits = new Hit[0] }));

            // Start number 1 already belongs to Huber, Anna, so name, gender and class from the
            // file are ignored.
            Assert.Equal("Huber, Anna", huber["Name"]);
            Assert.Equal("W", huber["Geschlecht"]);
            Assert.Equal(2, huber["KlassenID"]);
            Assert.Equal(4, umgebung.Tabelle("Schützen").Rows.Count);
            // Two clubs: "Neuer Verein" from the ignored file was not created either.
            Assert.Equal(2, umgebung.Tabelle("Verein").Rows.Count);
        }
    }
}
