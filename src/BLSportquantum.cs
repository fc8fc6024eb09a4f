/*
 * Reads one result JSON file per target and writes its content into the open competition database.
 * It maps the file's discipline name to a combination and books entry fees once per target. It
 * stores a target graphic with its hits, then turns the hits into ring series, single divider
 * shots or combined ring-and-divider series for every discipline of that combination. Shooter data
 * from the same kind of file goes through ImportSchuetzen, which creates missing shooters along
 * with their club, team and age class. All methods share one adapter and DataTable per table;
 * OpenUpdateWettkampfTabellen fills them, and several methods reload single tables first so that
 * rows and database-generated IDs match. Re-importing a target first deletes every row stored
 * under its ID, so running the same file again replaces the old rows instead of adding to them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Windows.Forms;
using WM_SportQuantum.DAL;
using WM_SportQuantum.Model;

namespace WM_SportQuantum
{
    internal class BLSportquantum
    {
        /// <summary>
        /// Read once in the constructor. When set, ImportErgebnisse rejects every file whose start
        /// number parses to more than 10.
        /// </summary>
        private bool bDemoVersion;
        /// <summary>
        /// Source of every competition table. All adapters below are created from it and work on
        /// the same competition file.
        /// </summary>
        private TablesAccess dbZugriff;        
        /// <summary>
        /// Opened writable under the current user. It supplies the utilities directory in the
        /// constructor and the name separator and name order settings used when ImportSchuetzen
        /// builds a shooter's display name.
        /// </summary>
        private Microsoft.Win32.RegistryKey keyWMShotAnzeige;
        /// <summary>
        /// Opens the utilities database. Only its weapon table is read, into dtWaffenTemp.
        /// </summary>
        private WMUtilsAccess utilsZugriff;
        private OleDbDataAdapter daWettkampfTemp;
        /// <summary>
        /// The first row's SortedKombi chooses how combinations are loaded, and its RefDatum is the
        /// reference date for age classes.
        /// </summary>
        private DataTable dtWettkampf;
        /// <summary>
        /// Each adapter is kept together with the DataTable it filled, because inserts and deletes
        /// are written back by calling Update on that same pair. Reloading one table without its
        /// adapter, or the other way round, would send changes through the wrong adapter.
        /// </summary>
        private OleDbDataAdapter daKombi;
        private OleDbDataAdapter daKombiDiszi;
        private OleDbDataAdapter daDisziplinen;
        private OleDbDataAdapter daMeldeDisziplinen;
        private OleDbDataAdapter daSchuss;
        private OleDbDataAdapter daRinge;
        private OleDbDataAdapter daSchuetzen;
        /// <summary>
        /// Graphic header rows, one per imported target and keyed by ManuellerCode, and their hit
        /// rows, which point to the header through ScheibenID.
        /// </summary>
        private OleDbDataAdapter daGrafik_Scheibe, daGrafik_Schuss;
        /// <summary>
        /// Cash tables: links from a combination to its fees, the fee definitions with their
        /// Betrag, and the ledger that receives the bookings.
        /// </summary>
        private OleDbDataAdapter daKasseDisziKombi, daKasseVerwaltung, daKasseEingang;
        /// <summary>
        /// Per-combination import settings read by ImportErgebnisse: KombiID, the shot counts
        /// Einzelserie and AufteilungSerie, and the KasseVerbuchen booking mode.
        /// </summary>
        private OleDbDataAdapter daKombinationSQ;
        /// <summary>
        /// Working copies of the competition tables, except dtWaffenTemp, which comes from the
        /// utilities database and is only read.
        /// </summary>
        private DataTable dtKombinationenTemp, dtKombinationenDisziTemp, dtDisziplinenTemp, dtMeldeDisziplinenTemp, dtSchussTemp, dtRingeTemp, dtSchuetzenTemp, dtWaffenTemp,
            dtGrafik_Scheibe, dtGrafik_Schuss;      
        
        private DataTable dtKasseDisziKombi, dtKasseVerwaltung,dtKasseEingang, dtKombinationenSQ;

        /// <summary>
        /// Needs the path of the competition database. The registry key and its
        /// SystemVerzeichnisUser value must exist, because both are used without a null test.
        /// </summary>
        public BLSportquantum(string sWettkampfDatei)
        {
            this.dbZugriff = new TablesAccess(sWettkampfDatei);
            // The database is opened before any table is loaded below.
            this.dbZugriff.WettkampfOeffnen(sWettkampfDatei);
            bDemoVersion = WM_Utils.RegistryUtils.IstDemoVersion();

            // Loads all shared tables so the object can import right after construction.
            OpenUpdateWettkampfTabellen();

            keyWMShotAnzeige = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("SOFTWARE\\" + "VB and VBA Program Settings\\" + "DORTATIA-Shot-40" + "\\" + "Daten", true);
            // The value is used as a directory prefix and joined to the file name by plain
            // concatenation, so it must end with a path separator.
            string sSystemVerzeichnis = keyWMShotAnzeige.GetValue("SystemVerzeichnisUser").ToString();
            string sWMUtilsFile = sSystemVerzeichnis + "WMUtil.mdb";
            utilsZugriff = new WMUtilsAccess(sWMUtilsFile);
            utilsZugriff.WMUtilsOeffnen(sWMUtilsFile);
            // Weapon codes (KZ) from this table are compared with the JSON weapon field whenever
            // shots or series are stored.
            utilsZugriff.WaffenTabelle("Waffen", out dtWaffenTemp);
        }

        /// <summary>
        /// Fills or refreshes every shared adapter and table. It runs in the constructor and again
        /// at the start of each ImportErgebnisse call, so lookups see rows written by earlier
        /// imports.
        /// </summary>
        private void OpenUpdateWettkampfTabellen()
        {
            daWettkampfTemp = dbZugriff.WettkampfTabelle("Wettkampf", "", out dtWettkampf);

            // With an empty Wettkampf table the combination adapter and table are not replaced and
            // keep their earlier values.
            if (dtWettkampf.Rows.Count > 0)
            {
                // SortedKombi "1" passes KombinationsName as the second argument to
                // WettkampfTabelle; any other value passes CmdIndex.
                if (dtWettkampf.Rows[0]["SortedKombi"].ToString() == "1")
                {
                    daKombi = dbZugriff.WettkampfTabelle("Kombination_Name", "KombinationsName", out dtKombinationenTemp);
                }
                else
                {
                    daKombi = dbZugriff.WettkampfTabelle("Kombination_Name", "CmdIndex", out dtKombinationenTemp);
                }
            }

            daKombiDiszi = dbZugriff.WettkampfTabelle("Kombination_Diszi", "", out dtKombinationenDisziTemp);

            daDisziplinen = dbZugriff.WettkampfTabelle("Disziplin", "", out dtDisziplinenTemp);
            daMeldeDisziplinen = dbZugriff.WettkampfTabelle("MeldeDisziplin", "", out dtMeldeDisziplinenTemp);
            daSchuss = dbZugriff.WettkampfTabelle("Schuss", "", out dtSchussTemp);
            daRinge = dbZugriff.WettkampfTabelle("SchussSerien", "", out dtRingeTemp);
            daSchuetzen = dbZugriff.WettkampfTabelle("Schützen", "", out dtSchuetzenTemp);
            daGrafik_Scheibe = dbZugriff.WettkampfTabelle("Grafik_Scheibe", "", out dtGrafik_Scheibe);
            daGrafik_Schuss = dbZugriff.WettkampfTabelle("Grafik_Schuss", "", out dtGrafik_Schuss);

            // The three cash tables are only used for the entry-fee booking in ImportErgebnisse.
            daKasseDisziKombi = dbZugriff.WettkampfTabelle("Kasse_DisziKombi", "", out dtKasseDisziKombi);
            daKasseVerwaltung = dbZugriff.WettkampfTabelle("Kasse_Verwaltung", "", out dtKasseVerwaltung);
            daKasseEingang = dbZugriff.WettkampfTabelle("Kasse_Eingang", "", out dtKasseEingang);

            // Kombination_SQ rows are found by KombiID, both for the shot-count check and for the
            // booking mode.
            daKombinationSQ = dbZugriff.WettkampfTabelle("Kombination_SQ", "", out dtKombinationenSQ);



        }

        /// <summary>
        /// Returns the ID of the combination whose Kombinationsname equals the given name exactly,
        /// using case-sensitive string equality. The loop never stops early, so when names repeat
        /// the last matching row wins. With no match it returns 0, which ImportErgebnisse reports
        /// as a missing combination.
        /// </summary>
        private int GetKombinationWMShotID(string kombinationName, DataTable kombi)
        {
            int iKombinationWMShotID = 0;
            foreach (DataRow dtRow in kombi.Rows)
            {
                if (dtRow["Kombinationsname"].ToString() == kombinationName)
                {
                    iKombinationWMShotID = Convert.ToInt32(dtRow["ID"]);
                }
            }
            return iKombinationWMShotID;
        }

        /// <summary>
        /// Finds a shooter by Startnummer. Every call reloads the Schützen table into daSchuetzen
        /// and dtSchuetzenTemp and searches that fresh copy, so the table passed in is replaced by
        /// it. When no shooter is found, it returns a new, unattached row of that fresh table, and
        /// callers test its ID for DBNull. ImportSchuetzen fills and adds exactly this row, which
        /// works because the row, the table and the adapter all come from the same reload.
        /// </summary>
        private DataRow GetWMShotSchuetze(string startnummer, DataTable dtSchuetzen)
        {            
            daSchuetzen = dbZugriff.WettkampfTabelle("Schützen", "", out this.dtSchuetzenTemp);
            dtSchuetzen = this.dtSchuetzenTemp;
            // With a null or empty start number the filter stays empty, and no shooter is found.
            string sSearch = "";
            if (!string.IsNullOrEmpty(startnummer))
            {
                // The start number is compared as a quoted text literal in the DataTable filter.
                sSearch = "Startnummer = '" + startnummer.Replace("'", "''") + "'";             
            }
            List<DataRow> query = dtSchuetzen.Select(sSearch).ToList();
            if (sSearch != "" && query.Count > 0)
            {
                // Only the first match is used; duplicate start numbers are ignored.
                return query[0]; 
            }
            else
            {                      
                return dtSchuetzen.NewRow();
            }           
        }

        /// <summary>
        /// True when the Ringe flag is -1 and the Teiler flag is 0, which marks a ring-only
        /// discipline. In ImportErgebnisse, a discipline whose two flags match none of the three
        /// tests here produces no records.
        /// </summary>
        private bool RingDisziplin(DataRow disziplin)
        {
            return Convert.ToInt32(disziplin["Ringe"]) == -1 && Convert.ToInt32(disziplin["Teiler"]) == 0;
        }

        /// <summary>
        /// True for a divider-only discipline: Ringe is 0 and Teiler is -1.
        /// </summary>
        private bool TeilerDisziplin(DataRow disziplin)
        {
            return Convert.ToInt32(disziplin["Ringe"]) == 0 && Convert.ToInt32(disziplin["Teiler"]) == -1;
        }

        /// <summary>
        /// True when both flags are -1. Such disciplines are scored as combined ring-and-divider
        /// series.
        /// </summary>
        private bool DSBWertungDisziplin(DataRow disziplin)
        {
            return Convert.ToInt32(disziplin["Ringe"]) == -1 && Convert.ToInt32(disziplin["Teiler"]) == -1;
        }

        /// <summary>
        /// Divides the divider by the TeilerfaktorESA value of the first MeldeDisziplin row whose
        /// SCHEIBENKZ equals the weapon type, then rounds to one decimal. For example, 50.0 with a
        /// factor of 2 gives 25.0. If no row matches, the factor is DBNull, or the factor is 0, the
        /// divider is returned unchanged, so no division by zero takes place.
        /// </summary>
        private double TeilerNachFaktorPruefung(DataTable dtMeldeDisziplinen, double teiler, string wTyp)
        {
            double dblFaktorTeiler = teiler;

            // The weapon code is placed inside a quoted filter literal.
            var selectedRows = dtMeldeDisziplinen.Select("SCHEIBENKZ = '" + wTyp + "'");
            if (selectedRows.Length != 0 && selectedRows[0]["TeilerfaktorESA"] != DBNull.Value)
            {
                double dblFaktor = Convert.ToDouble(selectedRows[0]["TeilerfaktorESA"]);
                if (dblFaktor != 0)
                {
                    dblFaktorTeiler = Math.Round(teiler / dblFaktor, 1);
                }
                
            }

            return dblFaktorTeiler; 
        }      

        /// <summary>
        /// Imports one result file and returns (false, message) for each rejection, or (true, "OK:
        /// ...") otherwise. Checks that change nothing run first. DeleteErgebnisseGUID then removes
        /// the target's earlier rows before the shooter check, fee booking, graphic and
        /// per-discipline records write new ones. checkSchussanzahl turns on the minimum shot count
        /// test.
        /// </summary>
        public Tuple<bool, string> ImportErgebnisse(string sJsonDatei, bool checkSchussanzahl = false)
        {
            string sFehler = string.Empty;
            // Used only to put the file name into messages.
            var fileInfo = new FileInfo(sJsonDatei);
            using (StreamReader reader = new StreamReader(sJsonDatei))
            {
                var json = reader.ReadToEnd();
                // The target ID is the last underscore-separated part of the file name, so
                // "a_b_X1.json" gives "X1". It keys every row of this target (ManuellerCode in the
                // graphic, the target-ID field in series and shots) and finds them again on
                // re-import.
                string uidResult = Path.GetFileNameWithoutExtension(sJsonDatei).Split('_').Last();

                // The JSON discipline field holds the combination name, and the hits array holds
                // the shots in the order they are processed below.
                SQResult resultJson = JsonSerializer.Deserialize<SQResult>(json);
                if (resultJson != null)
                {
                    //Sicherstellen, daß Wettkampftabellen aktuell sind
                    OpenUpdateWettkampfTabellen();

                    int iKombiID = GetKombinationWMShotID(resultJson.discipline, dtKombinationenTemp);
                    if (iKombiID == 0)
                    {
                        sFehler = "Kombination fehlt: " + resultJson.discipline + " in " + fileInfo.Name;
                        return Tuple.Create(false, sFehler);
                    }
                    else
                    {
                        if (checkSchussanzahl)
                        {


                            // The required shot count is Einzelserie × AufteilungSerie of the
                            // combination's Kombination_SQ row, for example 4 × 10 = 40. Fewer
                            // hits reject the file; more hits are accepted.
                            List<DataRow> queryKombiSQ = dtKombinationenSQ.Select("KombiID = " + iKombiID.ToString()).ToList();
                            // Without a Kombination_SQ row the count stays 0, and any number of
                            // hits passes.
                            int iAnzSchuss = 0;
                            //Combination was selected for import
                            //Check number of shots
                            if (queryKombiSQ.Count > 0)
                            {
                                iAnzSchuss = Convert.ToInt32(queryKombiSQ[0]["Einzelserie"]) * Convert.ToInt32(queryKombiSQ[0]["AufteilungSerie"]);
                            }
                            if (resultJson.hits.Length < iAnzSchuss)
                            {
                                sFehler = "Zu wenig Treffer in " + fileInfo.Name;
                                return Tuple.Create(false, sFehler);
                            }

                        }
                    }

                    if (bDemoVersion)
                    {
                        // A start number that does not parse counts as 0 and passes the demo
                        // limit.
                        int? iStartnummer = StringUtils.NumericInteger(resultJson.startnumber);
                        if (iStartnummer.GetValueOrDefault(0) > 10)
                        {
                            sFehler = "Demo-Version: Kein Import Startnummer > 10 in Datei: " + fileInfo.Name;
                            return Tuple.Create(false, sFehler);
                        }
                    }

                    
                    // Later code reads hits[0] for its dates, so a file without hits is rejected
                    // here, before anything is deleted or written.
                    if (resultJson.hits.Length == 0)
                    {
                        sFehler = "Keine Treffer in " + fileInfo.Name;
                        return Tuple.Create(false, sFehler);
                    }

                    // Must run before any new row is written. It deletes everything stored earlier
                    // under this target ID, and a true result marks a re-import, which suppresses
                    // the fee booking below so each target is charged only once.
                    bool blnResultUpdated = DeleteErgebnisseGUID(uidResult, dbZugriff.WettkampfDatei);                   

                    daSchuetzen = dbZugriff.WettkampfTabelle("Schützen", "", out this.dtSchuetzenTemp);
                    // The shooter must already exist. A file rejected here has already had its
                    // earlier rows removed by the deletion above.
                    if (GetWMShotSchuetze(resultJson.startnumber, dtSchuetzenTemp)["ID"] == DBNull.Value)
                    {
                        sFehler = "Startnummer fehlt: " + resultJson.startnumber + " in " + fileInfo.Name;
                        return Tuple.Create(false, sFehler);
                    }

                    // Fees are booked only when no earlier rows of this target were found.
                    if (!blnResultUpdated)
                    {
                        //Kasse Start-Einlage buchen
                        var queryKombiSQ = dtKombinationenSQ.Select("KombiID = " + iKombiID.ToString()).ToList();
                        if (queryKombiSQ.Count > 0)
                        {
                            // KasseVerbuchen chooses the booking: 0, less than 0, or non-numeric
                            // books nothing; 1 books an open entry; any higher value books a
                            // settled entry (Offen false).
                            if (StringUtils.NumericIntegerID(queryKombiSQ[0]["KasseVerbuchen"].ToString()) > 0)
                            {
                                // One ledger entry is written for every fee definition linked to
                                // the combination, following Kasse_DisziKombi.EinlageID to
                                // Kasse_Verwaltung.ID. Several links give several entries.
                                var queryDisziKombi = dtKasseDisziKombi.Select("DisziKombiID = " + iKombiID.ToString()).ToList();
                                if (queryDisziKombi.Count > 0)
                                {
                                    foreach (DataRow drowDisziKombi in queryDisziKombi)
                                    {
                                        var queryVerwaltung = dtKasseVerwaltung.Select("ID = " + drowDisziKombi["EinlageID"].ToString()).ToList();
                                        foreach (DataRow drowVerwaltung in queryVerwaltung)
                                        {   
                                            EntityKasseEingang entKasseEingang = new EntityKasseEingang();
                                            entKasseEingang.Startnummer = resultJson.startnumber;
                                            entKasseEingang.Betrag = StringUtils.NumericDecimal(drowVerwaltung["Betrag"].ToString());
                                            // The booking carries the time of the first hit, not
                                            // the import time.
                                            entKasseEingang.DatumEingang = resultJson.hits[0].datetime;
                                            if (StringUtils.NumericIntegerID(queryKombiSQ[0]["KasseVerbuchen"].ToString()) == 1)
                                            {
                                                //offen
                                                entKasseEingang.Offen = true;
                                            }
                                            else
                                            {
                                                //erledigt                                                
                                                entKasseEingang.Offen = false;
                                            }
                                            
                                            // The entry points back to its fee definition by ID.
                                            entKasseEingang.KasseId = Convert.ToInt32(drowVerwaltung["ID"].ToString());
                                            entKasseEingang.Gruppe = "Schützeneinlagen";

                                            DataAccess.SaveKasseEingang(daKasseEingang, dtKasseEingang, entKasseEingang);
                                        }                                                
                                    }
                                }
                            }
                        }
                    }

                    // Always true here because empty hit lists were rejected earlier. The block
                    // stores the graphic header first and then its hits.
                    if (resultJson.hits.Length != 0)
                    {
                        //Grafik Scheibe
                        
                        DataRow rowGrafikScheibe = dtGrafik_Scheibe.NewRow();
                        rowGrafikScheibe["StartNr"] = resultJson.startnumber;
                        rowGrafikScheibe["Name"] = resultJson.lastName + ", " + resultJson.firstName;
                        // ManuellerCode holds the target ID. It is the key for finding the header
                        // again after the reload below and for deleting it on re-import.
                        rowGrafikScheibe["ManuellerCode"] = uidResult;
                        rowGrafikScheibe["ScheibenTyp"] = resultJson.weapon;
                        rowGrafikScheibe["AnzScheiben"] = 1;
                        rowGrafikScheibe["AnzEinschuesse"] = resultJson.hits.Length;
                        rowGrafikScheibe["Bezeichnung"] = resultJson.discipline;
                        rowGrafikScheibe["Datum"] = resultJson.hits[0].datetime;
                        rowGrafikScheibe["Verein"] = resultJson.club;

                        // Ringem sums the decimal scores and Ringeo the whole ring scores. For
                        // example, hits of 9.7 and 10.2 give 19.9 and 19.
                        decimal decRinge, decRingeo;
                        decRinge = 0;
                        decRingeo = 0;
                        foreach (Hit gHit in resultJson.hits)
                        {
                            decRinge += Convert.ToDecimal(gHit.decimalscore);
                            decRingeo += gHit.ringscore;
                        }

                        rowGrafikScheibe["Ringem"] = decRinge;
                        rowGrafikScheibe["Ringeo"] = decRingeo;

                        dtGrafik_Scheibe.Rows.Add(rowGrafikScheibe);
                        // Written at once so the database assigns the header's ID, which the hit
                        // rows need.
                        daGrafik_Scheibe.Update(dtGrafik_Scheibe);
                        dtGrafik_Scheibe.AcceptChanges();

                        // The new header's ID exists only in the database, so the table is
                        // reloaded and the header is found by its ManuellerCode. If the code
                        // appeared more than once, the first row would be used.
                        daGrafik_Scheibe = dbZugriff.WettkampfTabelle("Grafik_Scheibe", "", out dtGrafik_Scheibe);

                        List<DataRow> queryScheibe = dtGrafik_Scheibe.Select("ManuellerCode = '" + uidResult + "'").ToList();
                        if (queryScheibe.Count > 0)
                        {
                            DataRow rowScheibe;
                            rowScheibe = queryScheibe[0];

                            //Grafik Schuss                   
                            foreach (Hit gHit in resultJson.hits)
                            {
                                DataRow rowGrafikSchuss = dtGrafik_Schuss.NewRow();
                                rowGrafikSchuss["ScheibenID"] = rowScheibe["ID"];
                                rowGrafikSchuss["SchussNr"] = gHit.shotnumber;
                                // JSON x and y are scaled by 100 and rounded to two decimals, so
                                // 0.123456 becomes 12.35.
                                rowGrafikSchuss["X"] = Math.Round(Convert.ToDouble(gHit.x * 100), 2);
                                rowGrafikSchuss["Y"] = Math.Round(Convert.ToDouble(gHit.y * 100), 2);
                                rowGrafikSchuss["Ringwert"] = gHit.decimalscore;
                                // The divider arrives as text with a dot. It is read in the
                                // invariant culture, a comma counting as the dot, and the value is
                                // rounded to one decimal, so "23.47" becomes 23.5.
                                rowGrafikSchuss["Teiler"] = Math.Round(Convert.ToDouble(gHit.divider.Replace(",", "."), CultureInfo.InvariantCulture), 1);

                                dtGrafik_Schuss.Rows.Add(rowGrafikSchuss);
                            }

                            // All hit rows of the target are written with one Update after the
                            // loop.
                            daGrafik_Schuss.Update(dtGrafik_Schuss);
                            dtGrafik_Schuss.AcceptChanges();
                        }



                    }

                    //Kombination iterate Disziplinen
                    foreach (DataRow drowKombiDiszi in dtKombinationenDisziTemp.Select("KombiID = " + iKombiID.ToString()).ToList())
                    {
                        //Get Disziplin Info
                        var query = dtDisziplinenTemp.Select("ID = " + drowKombiDiszi["DisziID"].ToString()).ToList();
                         
                        // The new row is only a placeholder. When a discipline ID of the
                        // combination is not in Disziplin, the loop ends with break, so
                        // disciplines listed after it are not processed either.
                        DataRow rowDisziplin = dtDisziplinenTemp.NewRow();
                        if (query.Count > 0)
                        {
                            rowDisziplin = query[0];
                            // Ring discipline: the hits are grouped into series of RingSerie
                            // shots, and each series is saved as one SchussSerien record with its
                            // ring total, sums per 10 shots, single values and dividers.
                            if (RingDisziplin(rowDisziplin))
                            {
                                bool blnZusatzruhe = false;
                                bool blnNeuerRingWert = false;

                                // With Zusatzteiler not "0", the shot that closes each series
                                // (count equal to RingSerie) scores 0 rings and appears as "0" in
                                // the single-value sequence. Its divider is still added to
                                // EinzelfolgeTeiler.
                                if (rowDisziplin["Zusatzteiler"].ToString() != "0")
                                {
                                    blnZusatzruhe = true;
                                }                                
                                
                                // Here dblMaxWert is a lower limit. With bMaxWert set, a completed
                                // series whose result is below it is not saved; the default of 0
                                // saves every series.
                                double dblMaxWert = 0;
                                if (rowDisziplin["bMaxWert"].ToString() != "0")
                                {
                                    dblMaxWert = Convert.ToDouble(rowDisziplin["dblMaxWert"].ToString());
                                }
                                 
                                
                                // The shooter row is looked up once per discipline and passed to
                                // every series entity built below.
                                DataRow dtRowSchuetze = GetWMShotSchuetze(resultJson.startnumber, dtSchuetzenTemp);
                                EntitySchussSerien schussSerie = new EntitySchussSerien(dtRowSchuetze);
                                schussSerie.DisziID = Convert.ToInt32(rowDisziplin["ID"]);
                                // The label is built from the series length, so a RingSerie of 10
                                // gives "10er".
                                schussSerie.Anz = Convert.ToInt32(rowDisziplin["RingSerie"]) + "er";
                                schussSerie.MeytonTargetID = uidResult;
                                // iAnzShot counts shots within the current series and restarts
                                // when a series is saved. dblRingWert sums the rings of each block
                                // of 10. dblZusatzRingWert holds the current shot's value for the
                                // sequence strings.
                                int iAnzShot;
                                double dblRingWert, dblZusatzRingWert;
                                iAnzShot = 0;
                                dblRingWert = 0;
                                dblZusatzRingWert = 0;


                                //Ring: Ringe und Zehntel und gibt es die Zusatzabgabe nach x Schuss?
                                foreach (var schuss in resultJson.hits)
                                {
                                    //Erhöhung der Schusszähler
                                    iAnzShot++;

                                    // Every series carries the time of the file's first hit.
                                    schussSerie.Datum = resultJson.hits[0].datetime;

                                    // The JSON weapon code is kept if the Waffen table contains
                                    // it; otherwise "LG" is used. The result is the same for all
                                    // hits of the file.
                                    var queryWaffen = dtWaffenTemp.Select("KZ = '" + resultJson.weapon?.Replace("'", "''") + "'").ToList();
                                    if (queryWaffen.Count > 0)
                                    {
                                        //Waffe gefunden und zugeordnet
                                        schussSerie.WTyp = queryWaffen[0]["KZ"].ToString();
                                    }
                                    else
                                    {
                                        //Default                                                                       
                                        schussSerie.WTyp = "LG";
                                    }

                                    // Reset for each shot, so only the exact series-closing shot
                                    // is affected.
                                    blnNeuerRingWert = false;

                                    if (blnZusatzruhe)
                                    {
                                        if (iAnzShot == Convert.ToInt32(rowDisziplin["RingSerie"]))
                                        {
                                            blnNeuerRingWert = true;
                                        }
                                    }

                                    //§§32.2 Zehntelwertung auf Null setzen

                                    if (Convert.ToInt16(rowDisziplin["Ringzentel"]) == 0 && Convert.ToInt16(rowDisziplin["Ring05Zehntel"]) == 0 && Convert.ToInt16(rowDisziplin["Ring0xZehntel"]) == 0 && Convert.ToInt16(rowDisziplin["RingXXZehntel"]) == 0)
                                    {
                                        // With all four tenth flags off, whole ring scores are
                                        // added. Each tenth flag below that is set adds its own
                                        // value on its own, so two set flags would both add to the
                                        // result.
                                        if (!blnNeuerRingWert)
                                        {
                                            //Disziplin wird in Ringen gezählt
                                            schussSerie.Ergebnis = schussSerie.Ergebnis + schuss.ringscore;
                                            dblRingWert = dblRingWert + schuss.ringscore;
                                            dblZusatzRingWert = schuss.ringscore;
                                        }
                                        else
                                        {
                                            //Für den Fall, wenn die Zusatzruhe nach X Schuss genommen wurde am Ende
                                            schussSerie.Ergebnis = schussSerie.Ergebnis + 0;
                                            dblRingWert = dblRingWert + 0;
                                            dblZusatzRingWert = 0;                                            
                                        }
                                    }

                                    // Ringzentel: the decimal score rounded to one decimal is
                                    // added, so 9.66 counts as 9.7.
                                    if (Convert.ToInt16(rowDisziplin["Ringzentel"]) != 0)
                                    {
                                        if (!blnNeuerRingWert)
                                        {
                                            double dblRingZentel = Math.Round(schuss.decimalscore, 1);

                                            schussSerie.Ergebnis = schussSerie.Ergebnis + dblRingZentel;
                                            dblRingWert = dblRingWert + dblRingZentel;
                                            dblZusatzRingWert = Math.Round(schuss.decimalscore, 1);
                                        }
                                        else
                                        {
                                            schussSerie.Ergebnis = schussSerie.Ergebnis + 0;
                                            dblRingWert = dblRingWert + 0;
                                            dblZusatzRingWert = 0;                                            
                                        }
                                    }

                                    if (Convert.ToInt16(rowDisziplin["Ring05Zehntel"]) != 0)
                                    {
                                        if (!blnNeuerRingWert)
                                        {
                                            // Ring05Zehntel rounds down to half rings. Tenths
                                            // above .5 become .5, exactly .5 is kept, and anything
                                            // lower becomes the whole ring: 9.7 gives 9.5, 9.5
                                            // gives 9.5, 9.3 gives 9. The fraction is rounded
                                            // again after the subtraction so the comparison with
                                            // 0.5 sees clean tenths.
                                            double dblxZehntel = 0;
                                            double dblRingRund = Math.Round(schuss.decimalscore, 1);
                                            double dblRingVorkomma = Math.Floor(dblRingRund);
                                            double dblRingNachzehntel = Math.Round(dblRingRund - dblRingVorkomma, 1);

                                            if (dblRingNachzehntel > 0.5)
                                            {
                                                dblxZehntel = dblRingVorkomma + 0.5;
                                            }
                                            else if (dblRingNachzehntel == 0.5)
                                            {
                                                dblxZehntel = dblRingRund;
                                            }
                                            else
                                            {
                                                dblxZehntel = dblRingVorkomma;
                                            }

                                            schussSerie.Ergebnis = schussSerie.Ergebnis + dblxZehntel;
                                            dblRingWert = dblRingWert + dblxZehntel;
                                            dblZusatzRingWert = dblxZehntel;
                                        }
                                        else
                                        {
                                            schussSerie.Ergebnis = schussSerie.Ergebnis + 0;
                                            dblRingWert = dblRingWert + 0;
                                            dblZusatzRingWert = 0;                                            
                                        }
                                    }

                                    if (Convert.ToInt16(rowDisziplin["Ring0xZehntel"]) != 0)
                                    {
                                        
                                        if (!blnNeuerRingWert)
                                        {
                                            // Ring0xZehntel counts only the tenth digit, as whole
                                            // points: 9.7 gives 7 and 10.0 gives 0. The sequence
                                            // string still shows the full 9.7.
                                            double dblRingRund = Math.Round(schuss.decimalscore, 1);
                                            double dblRingVorkomma = Math.Floor(dblRingRund);

                                            double dblRingNachzehntel = Math.Round(dblRingRund - dblRingVorkomma, 1);
                                            schussSerie.Ergebnis = schussSerie.Ergebnis + (dblRingNachzehntel * 10);
                                            dblRingWert = dblRingWert + (dblRingNachzehntel * 10);
                                            dblZusatzRingWert = Math.Round(schuss.decimalscore, 1);
                                        }
                                        else
                                        {
                                            schussSerie.Ergebnis = schussSerie.Ergebnis + 0;
                                            dblRingWert = dblRingWert + 0;
                                            dblZusatzRingWert = 0;                                            
                                        }
                                    }

                                    if (Convert.ToInt16(rowDisziplin["RingXXZehntel"]) != 0)
                                    {
                                        
                                        if (!blnNeuerRingWert)
                                        {
                                            // RingXXZehntel adds the whole rings plus the tenth
                                            // digit as points: 9.7 gives 9 + 7 = 16, and 10.4
                                            // gives 14.
                                            double dblRingRund = Math.Round(schuss.decimalscore, 1);
                                            double dblRingVorkomma = Math.Floor(dblRingRund);

                                            double dblRingNachzehntel = Math.Round(dblRingRund - dblRingVorkomma, 1);
                                            schussSerie.Ergebnis = schussSerie.Ergebnis + dblRingVorkomma + (dblRingNachzehntel * 10);
                                            dblRingWert = dblRingWert + dblRingVorkomma + (dblRingNachzehntel * 10);
                                            dblZusatzRingWert = Math.Round(schuss.decimalscore, 1);
                                        }
                                        else
                                        {
                                            schussSerie.Ergebnis = schussSerie.Ergebnis + 0;
                                            dblRingWert = dblRingWert + 0;
                                            dblZusatzRingWert = 0;                                            
                                        }
                                    }




                                    // After every 10th shot of a series, the ring sum of those 10
                                    // shots is appended to Folge as eight zero-padded characters,
                                    // so 95 becomes "00000095", and the sum is cleared. Blocks are
                                    // counted from the start of each series.
                                    if (iAnzShot % 10 == 0)
                                    {
                                        string sZehnerWert = "00000000" + dblRingWert.ToString();
                                        sZehnerWert = sZehnerWert.Substring(sZehnerWert.Length - 8);
                                        schussSerie.Folge = schussSerie.Folge + sZehnerWert;

                                        dblRingWert = 0;
                                    }

                                    // Each shot's divider, including that of a series-closing shot
                                    // scored 0, is converted, rounded to one decimal and divided
                                    // by the weapon factor before it is appended with a "|"
                                    // separator.
                                    double dblTeilerWert = TeilerNachFaktorPruefung(dtMeldeDisziplinenTemp, Math.Round(Convert.ToDouble(schuss.divider.Replace(",", "."), CultureInfo.InvariantCulture), 1), schussSerie.WTyp);

                                    //Ringe:Teiler
                                    schussSerie.EinzelfolgeTeiler = schussSerie.EinzelfolgeTeiler + dblTeilerWert.ToString() + "|";

                                    //Ringe:Ringe:Einzelfolge
                                    if (schussSerie.Einzelfolge == null || schussSerie.Einzelfolge.Length < 250)
                                    {
                                        // Single values are appended to Einzelfolge until it
                                        // reaches 250 characters. The length is tested before
                                        // appending, so the string can end slightly longer; later
                                        // values go to Einzelfolge2. Each value is followed by
                                        // "|", and a "-" follows every 10th shot.
                                        if (!blnNeuerRingWert)
                                        {
                                            schussSerie.Einzelfolge = schussSerie.Einzelfolge + dblZusatzRingWert.ToString() + "|";
                                        }
                                        else
                                        {
                                            //Für den Fall, wenn die Zusatzruhe nach X Schuss genommen wurde am Ende
                                            schussSerie.Einzelfolge = schussSerie.Einzelfolge + "0" + "|";
                                        }

                                        if (iAnzShot % 10 == 0)
                                        {
                                            //Einzelfolgen Trennzeichen alle 10 Schuss
                                            schussSerie.Einzelfolge = schussSerie.Einzelfolge + "-";
                                        }
                                    }
                                    else
                                    {
                                        if (!blnNeuerRingWert)
                                        {
                                            schussSerie.Einzelfolge2 = schussSerie.Einzelfolge2 + dblZusatzRingWert.ToString() + "|";
                                        }
                                        else
                                        {
                                            //Für den Fall, wenn die Zusatzruhe nach X Schuss genommen wurde am Ende
                                            schussSerie.Einzelfolge2 = schussSerie.Einzelfolge2 + "0" + "|";
                                        }
                                        if (iAnzShot % 10 == 0)
                                        {
                                            //Einzelfolgen Trennzeichen alle 10 Schuss
                                            schussSerie.Einzelfolge2 = schussSerie.Einzelfolge2 + "-";
                                        }
                                    }

                                    // Series completed
                                    if (iAnzShot == Convert.ToInt32(rowDisziplin["RingSerie"]))
                                    {
                                        //Save serie 
                                        schussSerie.SerieXY = "";
                                        

                                        // A completed series is saved only when its result reaches
                                        // dblMaxWert.
                                        if (dblMaxWert <= schussSerie.Ergebnis)
                                        {
                                            //save only if the result reaches the value set by the user
                                            DataAccess.SaveSerie(daRinge, dtRingeTemp, schussSerie);
                                        }

                                        //Load new shooter -> prepare for next series
                                        schussSerie = new EntitySchussSerien(dtRowSchuetze);
                                        // A new entity with the same discipline, label and target
                                        // ID starts the next series. The shot counter and the
                                        // 10-shot sum are reset with it.
                                        schussSerie.DisziID = Convert.ToInt32(rowDisziplin["ID"]);
                                        schussSerie.Anz = Convert.ToInt32(rowDisziplin["RingSerie"]) + "er";
                                        schussSerie.MeytonTargetID = uidResult;
                                        iAnzShot = 0;
                                        dblRingWert = 0;
                                    }
                                }


                                // Shots left after the last full series, for example 5 of 25 hits
                                // with a RingSerie of 10, are saved as a shorter series.
                                if (iAnzShot > 0 && iAnzShot != Convert.ToInt32(rowDisziplin["RingSerie"]))
                                {
                                    //Save rings and teiler
                                    DataAccess.SaveSerie(daRinge, dtRingeTemp, schussSerie);

                                    schussSerie = new EntitySchussSerien(dtRowSchuetze);
                                    schussSerie.DisziID = Convert.ToInt32(rowDisziplin["ID"]);
                                    schussSerie.Anz = Convert.ToInt32(rowDisziplin["RingSerie"]) + "er";
                                    schussSerie.MeytonTargetID = uidResult;
                                    iAnzShot = 0;
                                    dblRingWert = 0;
                                }
                            }

                            // Divider discipline: each hit becomes its own Schuss record with Art
                            // "T". No series are formed.
                            if (TeilerDisziplin(rowDisziplin))
                            {
                                //'Teilerdisziplin
                                //'Benötigte Daten
                                //'bMaxWert,dblMaxWert

                                double dblMaxWert = 9999;
                                // With bMaxWert set, only dividers strictly below dblMaxWert are
                                // saved; the default of 9999 keeps practically all of them.
                                if (rowDisziplin["bMaxWert"].ToString() != "0")
                                {
                                    dblMaxWert = Convert.ToDouble(rowDisziplin["dblMaxWert"].ToString());
                                }

                                // Fetched once; every shot record below is built from this shooter
                                // row.
                                DataRow dtRowSchuetze = GetWMShotSchuetze(resultJson.startnumber, dtSchuetzenTemp);


                                foreach (var schuss in resultJson.hits)
                                {
                                    EntitySchuss schussTeiler = new EntitySchuss(dtRowSchuetze);
                                    schussTeiler.DisziId = Convert.ToInt32(rowDisziplin["ID"]);
                                    schussTeiler.MeytonTargetID = uidResult;

                                    //Waffentyp zuweisen
                                    var queryWaffen = dtWaffenTemp.Select("KZ = '" + resultJson.weapon?.Replace("'", "''") + "'").ToList();
                                    // The same weapon fallback as for ring series applies.
                                    if (queryWaffen.Count > 0)
                                    {
                                        //Waffe gefunden und zugeordnet
                                        schussTeiler.WTyp = queryWaffen[0]["KZ"].ToString();
                                    }
                                    else
                                    {
                                        //Default                                                                       
                                        schussTeiler.WTyp = "LG";
                                    }

                                    //Satzart
                                    schussTeiler.Art = "T";

                                    //Teiler
                                    double dblTeilerWert = Math.Round(Convert.ToDouble(schuss.divider.Replace(",", "."), CultureInfo.InvariantCulture), 1);

                                    //Teilerfaktor nach Angaben der ESA (Normalerweise bei LP zu beachten, hier jedoch auch bei LGO-ST/-F)
                                    dblTeilerWert = TeilerNachFaktorPruefung(dtMeldeDisziplinenTemp, dblTeilerWert, schussTeiler.WTyp);
                                    // The limit is tested after the factor is applied, so a raw
                                    // 60.0 with a factor of 2 is compared as 30.0.
                                    if (dblTeilerWert < dblMaxWert)
                                    {
                                        schussTeiler.Ergebnis = dblTeilerWert;
                                        schussTeiler.OriginalErgebnis = dblTeilerWert;
                                        schussTeiler.Ring = schuss.ringscore;
                                        // Here x and y are stored unscaled, rounded to two
                                        // decimals, unlike the ×100 values in the graphic rows.
                                        schussTeiler.x = Math.Round(schuss.x, 2);
                                        schussTeiler.y = Math.Round(schuss.y, 2);
                                        schussTeiler.SchussXY = "";
                                        // Every shot record carries the time of the first hit.
                                        schussTeiler.Datum = resultJson.hits[0].datetime;

                                        DataAccess.SaveTeiler(daSchuss, dtSchussTemp, schussTeiler);
                                    }
                                }

                            }

                            // Combined discipline: each series of RingSerie shots becomes one
                            // Schuss record with Art "RT". It combines the series' ring sum with
                            // its best divider.
                            if (DSBWertungDisziplin(rowDisziplin))
                            {
                                //'DSB-Wertung
                                //'Benötigte Daten (Ringe, Werten, dblMaxWertungsserie, dblMaxWert, RingSerie, DSBGrenze)
                                double dblMaxWert = 9999;
                                // Here dblMaxWert is an upper limit on the combined result; the
                                // default is 9999.
                                if (rowDisziplin["bMaxWert"].ToString() != "0")
                                {
                                    dblMaxWert = Convert.ToDouble(rowDisziplin["dblMaxWert"].ToString());
                                }                                
                                
                                DataRow dtRowSchuetze = GetWMShotSchuetze(resultJson.startnumber, dtSchuetzenTemp);

                                // One entity serves all series of this discipline; its fields are
                                // overwritten for each series before it is saved.
                                EntitySchuss schussTeiler = new EntitySchuss(dtRowSchuetze);
                                schussTeiler.DisziId = Convert.ToInt32(rowDisziplin["ID"]);
                                schussTeiler.Art = "RT";
                                schussTeiler.MeytonTargetID = uidResult;
                                // iAnzShot counts shots within the series, dblRingWert sums their
                                // rings, and dblTeilerWert keeps the smallest raw divider. It
                                // starts at 9999 so the first shot always replaces it.
                                int iAnzShot = 0;
                                double dblRingWert = 0;
                                double dblTeilerWert = 9999;

                                foreach (var schuss in resultJson.hits)
                                {
                                    //Hilfszähler
                                    iAnzShot++;

                                    schussTeiler.Datum = resultJson.hits[0].datetime;
                                    
                                    var queryWaffen = dtWaffenTemp.Select("KZ = '" + resultJson.weapon?.Replace("'", "''") + "'").ToList();
                                    if (queryWaffen.Count > 0)
                                    {
                                        //Waffe gefunden und zugeordnet
                                        schussTeiler.WTyp = queryWaffen[0]["KZ"].ToString();
                                    }
                                    else
                                    {
                                        //Default                                                                       
                                        schussTeiler.WTyp = "LG";
                                    }

                                    // With Ringzentel off, whole ring scores are summed; with it
                                    // on, decimal scores rounded to one decimal are summed. The
                                    // other tenth modes are not used here.
                                    if (Convert.ToInt16(rowDisziplin["Ringzentel"]) == 0)
                                    {
                                        dblRingWert = dblRingWert + schuss.ringscore;
                                    }

                                    if (Convert.ToInt16(rowDisziplin["Ringzentel"]) != 0)
                                    {
                                        dblRingWert = dblRingWert + Math.Round(schuss.decimalscore, 1);
                                    }
                                    
                                    // Keeps the smallest divider of the series, so 45.3, 12.8 and
                                    // 30.0 leave 12.8. The weapon factor is applied only once,
                                    // when the series ends.
                                    if (dblTeilerWert > Convert.ToDouble(schuss.divider.Replace(",", "."), CultureInfo.InvariantCulture))
                                    {
                                        dblTeilerWert = Convert.ToDouble(schuss.divider.Replace(",", "."), CultureInfo.InvariantCulture);
                                    }

                                    // A full series is finished here: factor, limit and result are
                                    // computed, and the record is saved.
                                    if (iAnzShot == Convert.ToInt32(rowDisziplin["RingSerie"]))
                                    {
                                        // The factor is applied before the limit, so the limit
                                        // compares against the divided value.
                                        dblTeilerWert = TeilerNachFaktorPruefung(dtMeldeDisziplinenTemp, dblTeilerWert, schussTeiler.WTyp);

                                        //Teilerfestlegung bei Grenze erreicht
                                        if (Convert.ToInt32(rowDisziplin["DSBTeilerGrenze"]) > 0 && (Convert.ToDouble(rowDisziplin["DSBTeilerGrenzwert"]) < dblTeilerWert))
                                        {
                                            // When DSBTeilerGrenze is above 0, the divider is
                                            // capped at DSBTeilerGrenzwert. For example, a limit
                                            // of 100 turns 150.3 into 100.
                                            dblTeilerWert = Convert.ToDouble(rowDisziplin["DSBTeilerGrenzwert"]);
                                        }

                                        schussTeiler.DSBTeiler = dblTeilerWert;
                                        schussTeiler.OriginalDSBTeiler = dblTeilerWert;
                                        schussTeiler.DSBRinge = dblRingWert;

                                        // The result is dblMaxSerieDSB − rings + divider, so lower
                                        // is better. For example, 100 − 95 + 12.8 = 17.8.
                                        double dblMaxSerieDSB = Convert.ToDouble(rowDisziplin["dblMaxSerieDSB"]);

                                        //Ergebnis entsteht durch mathematische Operation der.DSBRinge, .DSBTeiler und .DSBMaxSerieDSB
                                        schussTeiler.Ergebnis = dblMaxSerieDSB - schussTeiler.DSBRinge + schussTeiler.DSBTeiler;
                                        schussTeiler.SchussXY = "";

                                        // Saved only when the result does not exceed dblMaxWert.
                                        if (schussTeiler.Ergebnis <= dblMaxWert)
                                        {
                                            //DSB Serie ist besser als max von Benutzer gesetzt
                                            DataAccess.SaveTeiler(daSchuss, dtSchussTemp, schussTeiler);
                                        }

                                        // Reset for the next series; the divider goes back to 9999
                                        // so the next series finds its own best shot.
                                        iAnzShot = 0;
                                        dblRingWert = 0;
                                        dblTeilerWert = 9999;
                                    }

                                }

                                // Shots left after the last full series are scored the same way
                                // and saved as one shorter record. For example, 25 hits with a
                                // RingSerie of 10 give a 5-shot record.
                                if (iAnzShot > 0 && iAnzShot != Convert.ToInt32(rowDisziplin["RingSerie"]))
                                {
                                    dblTeilerWert = TeilerNachFaktorPruefung(dtMeldeDisziplinenTemp, dblTeilerWert, schussTeiler.WTyp);

                                    //Teilerfestlegung bei Grenze erreicht
                                    if (Convert.ToInt32(rowDisziplin["DSBTeilerGrenze"]) > 0 && (Convert.ToDouble(rowDisziplin["DSBTeilerGrenzwert"]) < dblTeilerWert))
                                    {
                                        dblTeilerWert = Convert.ToDouble(rowDisziplin["DSBTeilerGrenzwert"]);
                                    }

                                    schussTeiler.DSBTeiler = dblTeilerWert;
                                    schussTeiler.OriginalDSBTeiler = dblTeilerWert;
                                    schussTeiler.DSBRinge = dblRingWert;

                                    double dblMaxSerieDSB = Convert.ToDouble(rowDisziplin["dblMaxSerieDSB"]);

                                    //Ergebnis entsteht durch mathematische Operation der.DSBRinge, .DSBTeiler und .DSBMaxSerieDSB
                                    schussTeiler.Ergebnis = dblMaxSerieDSB - schussTeiler.DSBRinge + schussTeiler.DSBTeiler;
                                    schussTeiler.SchussXY = "";

                                    DataAccess.SaveTeiler(daSchuss, dtSchussTemp, schussTeiler);
                                }
                            }
                        }
                        else
                        {
                            // Stops processing the remaining disciplines of the combination.
                            break;
                        }
                    }

                    // The competition database is closed after all disciplines have been
                    // processed.
                    dbZugriff.WettkampfSchliessen();

                }
            }

            // Reached after a full import.
            return Tuple.Create(true, "OK: " + fileInfo.Name + " importiert");
        }


        /// <summary>
        /// Creates a shooter from the person data in a result JSON when its start number is not yet
        /// in Schützen. Existing shooters are not changed, and nothing is returned. Club and team
        /// are looked up by name and created when missing, and the age class comes from the
        /// birthday or, when it matches, the file's age group name.
        /// </summary>
        public void ImportSchuetzen(string sJsonDatei)
        {
            using (StreamReader reader = new StreamReader(sJsonDatei))
            {
                var json = reader.ReadToEnd();

                SQResult resultJson = JsonSerializer.Deserialize<SQResult>(json);
                // A file without a start number creates nothing.
                if (!string.IsNullOrEmpty(resultJson.startnumber))
                {
                    // GetWMShotSchuetze reloads the shooter table. The unattached row it returns
                    // when nothing is found is the row filled and added below.
                    DataRow dtRow = GetWMShotSchuetze(resultJson.startnumber, dtSchuetzenTemp);
                    if (dtRow["ID"] == DBNull.Value)
                    {
                        int iVereinsID;
                        short sVerein;
                        int iMannschaftID;
                        int iKlassenID;
                        bool blnAuflage;
                        DateTime dtGebDatum;
                        String sBlank;

                        // A value of 0 means no club, team or class. 1900-01-01 marks a missing
                        // birthday and is tested before the birth data is written.
                        iVereinsID = 0;
                        sVerein = 0;
                        iMannschaftID = 0;
                        iKlassenID = 0;
                        blnAuflage = false;
                        dtGebDatum = new DateTime(1900, 1, 1);
                        #region Create or customize Club
   

                        if (!string.IsNullOrEmpty(resultJson.club))
                        {
                            //Create or customize Club
                            DataTable dataTable;
                            OleDbDataAdapter adapter;
                            // Loaded fresh so that clubs created by earlier shooters of this run
                            // are found.
                            adapter = dbZugriff.WettkampfTabelle("Verein", "", out dataTable);


                            // Single quotes are doubled for the filter expression, so names
                            // containing an apostrophe still match.
                            var queryVerein = dataTable.Select("Name = '" + resultJson.club.Replace("'", "''") + "'");
                            if (queryVerein.Length > 0)
                            {
                                iVereinsID = Convert.ToInt32(queryVerein[0]["ID"]);
                                sVerein = 1;
                            }
                            else
                            {
                                //nicht gefunden, daher anlegen
                                DataRow dtNewRow = dataTable.NewRow();
                                // A new club gets its full name as its short name too.
                                dtNewRow["Name"] = resultJson.club;
                                dtNewRow["Kurzname"] = resultJson.club;
                                dataTable.Rows.Add(dtNewRow);
                                // Writes the club. The reload that follows is needed because the
                                // generated ID exists only in the database.
                                adapter.Update(dataTable);

                                //neu selektieren, weil dann auch eine Id existiert.
                                adapter = dbZugriff.WettkampfTabelle("Verein", "", out dataTable);
                                var queryVereinNeu = dataTable.Select("Name = '" + resultJson.club.Replace("'", "''") + "'");
                                if (queryVereinNeu.Length > 0)
                                {
                                    iVereinsID = Convert.ToInt32(queryVereinNeu[0]["ID"]);
                                    sVerein = 1;
                                }
                            }
                        }
                        #endregion
                        #region Team neu anlegen
                        // Teams are handled like clubs: found by MannName, or created and reloaded
                        // to get their ID.
                        if (!string.IsNullOrEmpty(resultJson.team))
                        {
                            
                                DataTable dataTable;
                                OleDbDataAdapter adapter;
                                adapter = dbZugriff.WettkampfTabelle("Mannschaften", "", out dataTable);

                                var queryMannschaft = dataTable.Select("MannName = '" + resultJson.team.Replace("'", "''") + "'");
                                if (queryMannschaft.Length > 0)
                                {
                                    iMannschaftID = Convert.ToInt32(queryMannschaft[0]["ID"]);
                                }
                                else
                                {
                                    DataRow dtNewRow = dataTable.NewRow();
                                    dtNewRow["MannName"] = resultJson.team;
                                    dataTable.Rows.Add(dtNewRow);
                                    // Writes the new team before it is selected again for its ID.
                                    adapter.Update(dataTable);

                                    //neu selektieren, weil dann auch eine Id existiert.
                                    adapter = dbZugriff.WettkampfTabelle("Mannschaften", "", out dataTable);
                                    var queryMannschaftNeu = dataTable.Select("MannName = '" + resultJson.team.Replace("'", "''") + "'");
                                    if (queryMannschaftNeu.Length > 0)
                                    {
                                        iMannschaftID = Convert.ToInt32(queryMannschaftNeu[0]["ID"]);                                        
                                    }
                                }
                            
                        }
                        #endregion
                        if (!string.IsNullOrEmpty(resultJson.birthday))
                        {
                            //Klasse anhand des Geburtsdatums ermitteln
                            int iGebYear = StringUtils.NumericIntegerID(resultJson.birthday.Split('-')[0]);
                            // The birthday is expected as year-month-day separated by "-". Fewer
                            // than three parts, or an impossible date, throws.
                            int iGebMonth = StringUtils.NumericIntegerID(resultJson.birthday.Split('-')[1]);
                            int iGebDay = StringUtils.NumericIntegerID(resultJson.birthday.Split('-')[2]);

                            dtGebDatum = new DateTime(iGebYear, iGebMonth, iGebDay);

                            DataTable dtWettkampf;                            
                            dbZugriff.WettkampfTabelle("Wettkampf", "", out dtWettkampf);
                            // RefDatum of the first Wettkampf row is the reference date for age.
                            DateTime refDatum = Convert.ToDateTime(dtWettkampf.Rows[0]["RefDatum"]);

                            // The computed class is replaced when ageGroupName matches a Klasse
                            // exactly. Only such a match sets Auflage, because ErmittleKlassenID
                            // skips Auflage classes.
                            iKlassenID = ErmittleKlassenID(dtGebDatum, resultJson.gender, refDatum);

                            //Prüfung auf support des Class Names
                            DataTable dtSchuetzenklassen;
                            dbZugriff.WettkampfTabelle("Schützenklassen", "", out dtSchuetzenklassen);

                            var query = dtSchuetzenklassen.Select("Klasse = '" + resultJson.ageGroupName?.Replace("'", "''") + "'");
                            if (query.Length > 0)
                            {
                                blnAuflage = Convert.ToBoolean(query[0]["Auflage"]);
                                iKlassenID = Convert.ToInt32(query[0]["ID"]);
                            }

                        }

                        // TrennzeichenVorNachname "-1" selects ", " as the separator between the
                        // names; anything else, or no value, selects a space.
                        sBlank = " ";
                        if (keyWMShotAnzeige.GetValue("TrennzeichenVorNachname") != null && keyWMShotAnzeige.GetValue("TrennzeichenVorNachname").ToString() == "-1")
                        {
                            sBlank = ", ";
                        }

                        dtRow["Startnummer"] = resultJson.startnumber;
                        dtRow["Nachname"] = resultJson.lastName;
                        dtRow["Vorname"] = resultJson.firstName;
                        dtRow["AusweisNr"] = resultJson.sportpassid;
                        // Any gender other than exactly "M", including null or lower case, is
                        // stored as "W".
                        if (resultJson.gender != "M")
                        {
                            dtRow["Geschlecht"] = "W";
                        }
                        else
                        {
                            dtRow["Geschlecht"] = "M";
                        }

                        // AnzeigeNachVorname missing, empty or "0" gives "last name, separator,
                        // first name". Any other value puts the first name first.
                        if (keyWMShotAnzeige.GetValue("AnzeigeNachVorname") == null || keyWMShotAnzeige.GetValue("AnzeigeNachVorname").ToString() == "" || keyWMShotAnzeige.GetValue("AnzeigeNachVorname").ToString() == "0")
                        {
                            dtRow["Name"] = resultJson.lastName + sBlank + resultJson.firstName;
                        }
                        else
                        {
                            dtRow["Name"] = resultJson.firstName + sBlank + resultJson.lastName;
                        }


                        dtRow["VereinsID"] = iVereinsID;
                        // bVerein is 1 only when a club was found or created.
                        dtRow["bVerein"] = sVerein;
                        dtRow["lMannID"] = iMannschaftID;
                        dtRow["Meistbeteiligung"] = 1;
                        // Birth date, class and Auflage are written only when a birthday was
                        // parsed. The date is written as day.month.year without leading zeros.
                        if (dtGebDatum.Year > 1900)
                        {
                            dtRow["GebDat"] = dtGebDatum.Day.ToString() + "." + dtGebDatum.Month.ToString() + "." + dtGebDatum.Year.ToString();
                            dtRow["bGebDat"] = 1;
                            dtRow["KlassenID"] = iKlassenID;
                            dtRow["Auflage"] = blnAuflage;
                        }

                        //Schütze anlegen
                        dtSchuetzenTemp.Rows.Add(dtRow);
                        // Writes the new shooter through the adapter from the reload in
                        // GetWMShotSchuetze.
                        daSchuetzen.Update(dtSchuetzenTemp);
                    }


                }

            }
        }

        /// <summary>
        /// Returns the ID of the first Schützenklassen row, in table order, whose age range
        /// contains the birth date, that is not an Auflage class, and whose gender rule fits. A
        /// class with "Alter von" 15 and "Alter bis" 16 in reference year Y takes shooters born
        /// from Jan 1 of Y−16 through Dec 31 of Y−15, both inclusive. Only the year of the
        /// reference date matters.
        /// </summary>
        private int ErmittleKlassenID(DateTime gebDatum, string geschlecht, DateTime referenzDatum)
        {
            int iKlassenID = 0;

            DataTable dtSchuetzenklassen;
            dbZugriff.WettkampfTabelle("Schützenklassen", "", out dtSchuetzenklassen);

            // Birth dates in or before 1900 give 0.
            if (gebDatum.Year > 1900)
            {
                foreach (DataRow dtRow in dtSchuetzenklassen.Rows)
                {
                    DateTime alterBis = new DateTime(referenzDatum.Year, 01, 01);
                    alterBis = alterBis.AddYears(-Convert.ToInt32(dtRow["Alter bis"]));
                    DateTime alterVon = new DateTime(referenzDatum.Year, 12, 31);
                    alterVon = alterVon.AddYears(-Convert.ToInt32(dtRow["Alter von"]));


                    if (DateTime.Compare(alterBis, gebDatum) <= 0 && DateTime.Compare(alterVon, gebDatum) >= 0)
                    {
                        if (!Convert.ToBoolean(dtRow["Auflage"]))
                        {
                            // Gender code 1 accepts "M" in any case, 2 accepts every other value
                            // and no gender, and 0 or an empty code accepts all.
                            if (dtRow["Geschlecht"].ToString() == "1" && geschlecht?.ToUpper() == "M")
                            {
                                iKlassenID = Convert.ToInt32(dtRow["ID"]);
                            }
                            if (dtRow["Geschlecht"].ToString() == "2" && geschlecht?.ToUpper() != "M")
                            {
                                iKlassenID = Convert.ToInt32(dtRow["ID"]);
                            }
                            if (dtRow["Geschlecht"] == DBNull.Value || dtRow["Geschlecht"].ToString() == "0")
                            {
                                iKlassenID = Convert.ToInt32(dtRow["ID"]);
                            }
                        }

                        // The first row that yields an ID ends the search, so earlier rows win.
                        // Rows that match the age but not the gender, or that are Auflage classes,
                        // let the search go on.
                        if (iKlassenID > 0)
                        {
                            //Nach erste Klasse aufhören, da die allgemeine Klassen häufig an erster Stelle stehen
                            break;
                        }
                    }

                }
            }

            // 0 means no class fits.
            return iKlassenID;
        }



        /// <summary>
        /// Removes every row of an earlier import of this target ID: ring series, divider shots,
        /// graphic headers found by ManuellerCode, and their hit rows. It returns true when any
        /// series, shot or header existed, which tells ImportErgebnisse that the file is a
        /// re-import.
        /// </summary>
        private bool DeleteErgebnisseGUID(string uidResult, string sWettkampfdatei)
        {
            bool blnErgebnisUpdated = false;
            int iUpdated = 0;

            // Reloaded so that rows written by earlier imports in this session are deleted too.
            // The graphic tables are not reloaded here; they come from OpenUpdateWettkampfTabellen
            // or from the reload after the last graphic insert.
            daSchuss = dbZugriff.WettkampfTabelle("Schuss", "", out dtSchussTemp);
            daRinge = dbZugriff.WettkampfTabelle("SchussSerien", "", out dtRingeTemp);

            var queryRings = dtRingeTemp.AsEnumerable().Where(r => r.Field<string>("MeytonTargetID") == uidResult).ToList();
            var queryShots = dtSchussTemp.AsEnumerable().Where(r => r.Field<string>("MeytonTargetID") == uidResult).ToList();
            var queryScheiben = dtGrafik_Scheibe.AsEnumerable().Where(r => r.Field<string>("ManuellerCode") == uidResult).ToList();

            // Graphic hit rows are not counted, but any matching header, series or shot makes the
            // result true.
            iUpdated = iUpdated + queryRings.Count + queryShots.Count + queryScheiben.Count;

            // A header's hit rows are marked for deletion before the header itself. Null IDs on
            // either side compare as 0.
            foreach (var delRow in queryScheiben)
            {
                //Alle Schüsse
                var queryGrafikSchuss = dtGrafik_Schuss.AsEnumerable().Where(r => r.Field<int?>("ScheibenID").GetValueOrDefault() == delRow.Field<int?>("ID").GetValueOrDefault()).ToList();
                foreach (var rowSchuss in queryGrafikSchuss)
                {
                    rowSchuss.Delete();
                }

                delRow.Delete();
            }

            foreach (var delRow in queryRings)
            {
                delRow.Delete();
            }

            foreach (var delRow in queryShots)
            {
                delRow.Delete();
            }


            // Each adapter goes on past a row whose deletion meets a concurrency conflict, such as a
            // row already deleted by another process, so the other deletions are still sent. Such
            // conflicts are silently skipped.
            daSchuss.ContinueUpdateOnError = true;
            daRinge.ContinueUpdateOnError = true;
            daGrafik_Schuss.ContinueUpdateOnError = true;
            daGrafik_Scheibe.ContinueUpdateOnError = true;
            try
            {
                try
                {
                    // Tables are written in this order: shots, series, graphic hits, and graphic
                    // headers last.
                    daSchuss.Update(dtSchussTemp);
                }
                catch (DBConcurrencyException)
                {
                }
                try
                {
                    daRinge.Update(dtRingeTemp);
                }
                catch (DBConcurrencyException)
                {
                }

                try
                {
                    daGrafik_Schuss.Update(dtGrafik_Schuss);
                }
                catch (DBConcurrencyException)
                {
                }


                try
                {
                    daGrafik_Scheibe.Update(dtGrafik_Scheibe);
                }
                catch (DBConcurrencyException)
                {
                }





                // Committing the in-memory tables afterwards drops the deleted rows from them, so
                // later lookups in this import do not see them.
                dtGrafik_Schuss.AcceptChanges();
                dtGrafik_Scheibe.AcceptChanges();
                dtSchussTemp.AcceptChanges();
                dtRingeTemp.AcceptChanges();
            }
            catch (DBConcurrencyException exc)
            {
                MessageBox.Show("Parallelitätsfehler bei Datensatz: " + uidResult + System.Environment.NewLine + "Der Datensatz wurde möglicherweise bereits von einem anderen Prozess gelöscht." + System.Environment.NewLine + exc.Message);
            }




            // Any matched row marks the target as imported before.
            if (iUpdated > 0)
            {
                blnErgebnisUpdated = true;
            }

            return blnErgebnisUpdated;
        }

    }


}
