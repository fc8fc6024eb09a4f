/*
 * Checks the exports of ZugriffDB on the example competition. The tests cover the shooter list
 * with club, team, class and weapons, and the competition label taken from the file name or from
 * MeytonKZ. They also cover the competition JSON with its disciplines, converted flags, colours
 * and allowed age groups, and the older discipline query. xUnit makes a new instance, and so a new
 * Umgebung, for every test and disposes it afterwards. Because of this, a change made through
 * Tabelle reaches no other test.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using WM_SportQuantum.DAL;
using Xunit;

namespace WM_SportQuantum.Tests
{
    public class ExportTests : IDisposable
    {
        private readonly Umgebung umgebung = new Umgebung();

        public void Dispose() => umgebung.Dispose();

        [Fact]
        public void Schuetzenexport_MitVereinMannschaftKlasseUndWaffen()
        {
            // ShooterExportData returns typed objects, so their fields are checked directly rather
            // than through parsed JSON.
            var export = new ZugriffDB(umgebung.Wettkampf).ShooterExportData();

            // Start numbers are strings, yet 12 comes last; plain text order would have put "12"
            // before "2".
            Assert.Equal(new[] { "1", "2", "3", "12" }, export.shooters.Select(s => s.startnumber));
            var huber = export.shooters[0];
            Assert.Equal("Huber", huber.lastname);
            Assert.Equal("Anna", huber.firstname);
            Assert.Equal("0815", huber.sportpassid);
            Assert.Equal("W", huber.gender);
            Assert.Equal("1995-03-04", huber.birthday);
            Assert.Equal("Damenklasse", huber.ageGroupName);
            Assert.Equal("SV Musterstadt", huber.club);
            Assert.Equal("SV Musterstadt I", huber.team);
            Assert.Equal(new[] { "LG" }, huber.weapons.Select(w => w.weapon));
            Assert.Equal(new[] { "LG", "LP" }, export.shooters[1].weapons.Select(w => w.weapon));
            // A shooter without a team gets an empty string rather than null.
            Assert.Equal("", export.shooters[1].team);
            // Shooter 3 has no weapon and gets an empty list; Assert.Empty would fail on null.
            Assert.Empty(export.shooters[2].weapons);

            Assert.Equal("Kreismeisterschaft 2026", export.name1);
            Assert.Equal("Luftdruckwaffen", export.name2);
            Assert.Equal("Musterstadt", export.location);
            Assert.Equal("Kreismeisterschaft", export.competitionlabel);
            Assert.Equal("2026.1", export.Version);
        }

        [Fact]
        public void Kennzeichen_AusDateinameOhneMeytonKZ_SonstMeytonKZ()
        {
            // Without MeytonKZ, the label comes from the database file name:
            // Kreismeisterschaft_2026.mdb gives Kreismeisterschaft.
            Assert.Equal("Kreismeisterschaft", new ZugriffDB(umgebung.Wettkampf).WettkampfKennzeichen());

            // Once MeytonKZ is set, a new ZugriffDB uses it as the label, and ShooterExportData
            // carries the same label.
            umgebung.Tabelle("Wettkampf", t => t.Rows[0]["MeytonKZ"] = "KM26");
            var zugriff = new ZugriffDB(umgebung.Wettkampf);
            Assert.Equal("KM26", zugriff.WettkampfKennzeichen());
            Assert.Equal("KM26", zugriff.ShooterExportData().competitionlabel);
        }

        [Fact]
        public void Wettkampfexport_NurExportierteKombinationenMitIhrenWerten()
        {
            var zugriff = new ZugriffDB(umgebung.Wettkampf);
            JObject json = JObject.Parse(zugriff.WriteJsonFromDataSet(zugriff.WettkampfExport()));

            // SortedKombi 0 orders by CmdIndex; "LG Probe" is not marked for export.
            var disziplinen = (JArray)json["disciplines"];
            Assert.Equal(new[] { 2, 1, 3 }, disziplinen.Select(d => (int)d["disciplineid"]));
            // After this order check, the three disciplines are named by their kind of scoring, so
            // each later array reads divider, rings, DSB.
            JToken teiler = disziplinen[0], ringe = disziplinen[1], dsb = disziplinen[2];

            Assert.Equal("LG Teiler", (string)teiler["disciplinename"]);
            Assert.Equal("LG", (string)teiler["weapons"]);
            Assert.Equal("LG10", (string)teiler["cardName"]);
            Assert.Equal(1, (int)teiler["completeseries"]);
            Assert.Equal(10, (int)teiler["seriesNumber"]);

            // Both options come out as words rather than numbers, and the DSB discipline gets
            // "none" for each.
            Assert.Equal(new[] { "number", "tenth", "none" }, new[] { teiler, ringe, dsb }.Select(d => (string)d["scoreComputing"]));
            Assert.Equal(new[] { "singleshot", "series", "none" }, new[] { teiler, ringe, dsb }.Select(d => (string)d["createresultfileafter"]));
            // AnzeigeTeiler and Disziplinausblenden are stored inverted.
            Assert.Equal(new[] { false, true, true }, new[] { teiler, ringe, dsb }.Select(d => (bool)d["dividervisible"]));
            Assert.Equal(new[] { true, true, false }, new[] { teiler, ringe, dsb }.Select(d => (bool)d["disciplinevisible"]));
            // Only KasseDisziplinAnzeige 1 turns it off.
            Assert.Equal(new[] { false, true, true }, new[] { teiler, ringe, dsb }.Select(d => (bool)d["disciplineopennosale"]));
            Assert.Equal(new[] { 3, -1, -1 }, new[] { teiler, ringe, dsb }.Select(d => (int)d["maxsales"]));
            Assert.True((bool)teiler["centermove"]);
            Assert.False((bool)teiler["showCardRings"]);

            // VB6 colours hold red in the low byte; negative ones are black.
            Assert.Equal("#00FF00", (string)teiler["card_background"]);
            Assert.Equal("#0000FF", (string)teiler["device_background"]);
            Assert.Equal("#FF0000", (string)ringe["device_background"]);
            Assert.Equal("#000000", (string)ringe["target_zone_color"]);
            // The negative colour comes out as the word Black. A non-negative black, such as the
            // target_zone_color above, gives the hex text #000000 instead.
            Assert.Equal("Black", (string)dsb["device_background"]);

            var klassen = ((JArray)json["disciplinesallowedagegroups"]).Select(k => (int)k["disciplineid"] + " " + (string)k["allowedagegroupname"]);
            // There is one entry per discipline and allowed class: three classes for discipline 1
            // and one each for 2 and 3, listed in this order.
            Assert.Equal(new[] { "1 Schützenklasse", "1 Damenklasse", "1 Jugendklasse", "2 Jugendklasse", "3 Schützenklasse" }, klassen);

            Assert.Equal("Kreismeisterschaft 2026", (string)json["name1"]);
            Assert.Equal("Kreismeisterschaft", (string)json["competitionlabel"]);
            Assert.Equal("2026.1", (string)json["Version"]);
        }

        [Fact]
        public void DisziplinenAlt_AlleKombinationenMitKartenname()
        {
            // The older query lists all four combinations, including the one the competition
            // export leaves out.
            var disziplinen = new ZugriffDB(umgebung.Wettkampf).SQDisziplinen_ALT().Rows.Cast<System.Data.DataRow>();
            Assert.Equal(new[] { "LG10", "LG10", "LP10", "LG10" }, disziplinen.Select(d => (string)d["cardName"]));
            Assert.Equal(new[] { "LG", "LG", "LP", "LG" }, disziplinen.Select(d => (string)d["weapons"]));
        }

        [Fact]
        public void Wettkampfexport_SortedKombiEinsOrdnetNachNamen()
        {
            // With SortedKombi 1, the disciplines are ordered by name instead of by CmdIndex.
            umgebung.Tabelle("Wettkampf", t => t.Rows[0]["SortedKombi"] = 1);
            var zugriff = new ZugriffDB(umgebung.Wettkampf);

            var disziplinen = zugriff.WettkampfExport().Tables["disciplines"].Rows.Cast<System.Data.DataRow>();
            // "LG 20 Schuss" sorts before "LG Teiler" because the digit comes before the letter.
            Assert.Equal(new[] { "LG 20 Schuss", "LG Teiler", "LP DSB-Wertung" }, disziplinen.Select(d => (string)d["disciplinename"]));
        }
    }
}
