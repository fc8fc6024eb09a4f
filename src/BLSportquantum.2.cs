/*
 * Imports shot results and shooter data from JSON result files into a competition database. The
 * constructor opens the competition database and loads its tables into DataTables, with their data
 * adapters kept in fields. It also reads a weapon table from a utilities database whose folder
 * comes from the current user's registry. ImportErgebnisse first removes rows carrying the file's
 * result ID, then checks the combination and start number and books entry fees when configured. It
 * then walks the combination's disciplines and writes ring series, single divider shots or
 * combined ring-and-divider results, chosen by each discipline's Ringe and Teiler flags.
 * ImportSchuetzen adds a shooter, with club, team and class, when the start number is not yet
 * known.
 */
using Microsoft.Win32;

using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.Text.Json;
using WM_SportQuantum.Model;
using WM_SportQuantum.DAL;
using WM_Utils;

namespace WM_SportQuantum
{
    internal class BLSportquantum
    {
        /// <summary>
        /// Read once from the registry at construction; when set, ImportErgebnisse rejects files
        /// whose start number is above 10.
        /// </summary>
        private bool bDemoVersion;
        private TablesAccess dbZugriff;
        /// <summary>
        /// Opened writable under the current user; besides the utilities folder it supplies the
        /// name-order and separator settings read in ImportSchuetzen.
        /// </summary>
        private RegistryKey keyWMShotAnzeige;
        private WMUtilsAccess utilsZugriff;

        #region Datenbankzugriff

        /// <summary>
        /// Each adapter is paired with the DataTable of the same table below, and Update calls on
        /// an adapter write that table's in-memory changes back. daKombi stays null if the
        /// Wettkampf table has no rows.
        /// </summary>
        private OleDbDataAdapter daKombi;
        private OleDbDataAdapter daKombiDiszi;
        private OleDbDataAdapter daDisziplinen;
        private OleDbDataAdapter daMeldeDisziplinen;
        private OleDbDataAdapter daSchuss;
        private OleDbDataAdapter daRinge;
        private OleDbDataAdapter daSchuetzen;
        private OleDbDataAdapter daKasseDisziKombi;
        private OleDbDataAdapter daKasseVerwaltung;
        private OleDbDataAdapter daKasseEingang;
        private OleDbDataAdapter daKombinationSQ;

        /// <summary>
        /// Filled by the constructor; dtWaffen comes from the utilities database instead of the
        /// competition file and has no adapter.
        /// </summary>
        private DataTable dtKombinationen;
        private DataTable dtKombinationenDiszi;
        private DataTable dtDisziplinen;
        private DataTable dtMeldeDisziplinen;
        private DataTable dtSchuss;
        private DataTable dtRinge;
        private DataTable dtSchuetzen;
        private DataTable dtWaffen;
        private DataTable dtKasseDisziKombi;
        private DataTable dtKasseVerwaltung;
        private DataTable dtKasseEingang;
        private DataTable dtKombinationenSQ;

        #endregion

        /// <summary>
        /// The competition file must be opened before any table is read, and the Wettkampf row must
        /// be read before the combination names are loaded, because it chooses how they are loaded.
        /// </summary>
        public BLSportquantum(string sWettkampfDatei)
        {
            dbZugriff = new WM_SportQuantum.DAL.TablesAccess(sWettkampfDatei);
            dbZugriff.WettkampfOeffnen(sWettkampfDatei);
            bDemoVersion = RegistryUtils.IstDemoVersion();

            DataTable dt;
            dbZugriff.WettkampfTabelle("Wettkampf", "", out dt);

            // With no Wettkampf row the combination table is not loaded at all, and
            // dtKombinationen stays null.
            if (dt.Rows.Count > 0)
            {
                // Only the exact text "1" picks KombinationsName; any other value, including an
                // empty field, picks CmdIndex.
                if (dt.Rows[0]["SortedKombi"].ToString() == "1")
                {
                    daKombi = dbZugriff.WettkampfTabelle("Kombination_Name", "KombinationsName", out dtKombinationen);
                }
                else
                {
                    daKombi = dbZugriff.WettkampfTabelle("Kombination_Name", "CmdIndex", out dtKombinationen);
                }
            }

            daKombiDiszi = dbZugriff.WettkampfTabelle("Kombination_Diszi", "", out dtKombinationenDiszi);
            daDisziplinen = dbZugriff.WettkampfTabelle("Disziplin", "", out dtDisziplinen);
            daMeldeDisziplinen = dbZugriff.WettkampfTabelle("MeldeDisziplin", "", out dtMeldeDisziplinen);
            daSchuss = dbZugriff.WettkampfTabelle("Schuss", "", out dtSchuss);
            daRinge = dbZugriff.WettkampfTabelle("SchussSerien", "", out dtRinge);
            daSchuetzen = dbZugriff.WettkampfTabelle("Schützen", "", out dtSchuetzen);

            daKasseDisziKombi = dbZugriff.WettkampfTabelle("Kasse_DisziKombi", "", out dtKasseDisziKombi);
            daKasseVerwaltung = dbZugriff.WettkampfTabelle("Kasse_Verwaltung", "", out dtKasseVerwaltung);
            daKasseEingang = dbZugriff.WettkampfTabelle("Kasse_Eingang", "", out dtKasseEingang);
            daKombinationSQ = dbZugriff.WettkampfTabelle("Kombination_SQ", "", out dtKombinationenSQ);

            // The utilities path is the registry value with WMUtil.mdb appended directly, so the
            // stored folder must end with a path separator; a missing key or value throws here.
            keyWMShotAnzeige = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\\VB and VBA Program Settings\DORTATIA-Shot-40\Daten", true);
            string utilsDatei = keyWMShotAnzeige.GetValue("SystemVerzeichnisUser").ToString() + "WMUtil.mdb";
            utilsZugriff = new WMUtilsAccess(utilsDatei);
            utilsZugriff.WMUtilsOeffnen(utilsDatei);
            utilsZugriff.WaffenTabelle("Waffen", out dtWaffen);
        }

        /// <summary>
        /// Scans every combination row and compares Kombinationsname as exact, case-sensitive text.
        /// A later matching row overwrites an earlier ID, so the last match wins, and 0 means no
        /// match. Example: rows (3, "A") and (7, "A") searched for "A" give 7.
        /// </summary>
        private int GetKombinationWMShotID(string kombinationName, DataTable kombi)
        {            
            int iKombiID = 0;

            foreach (DataRow zeileKombination in kombi.Rows)
            {
                if (zeileKombination["Kombinationsname"].ToString() == kombinationName)
                {
                   iKombiID = Convert.ToInt32(zeileKombination["ID"]);
                }
            }

            return iKombiID;
        }

        /// <summary>
        /// An empty start number gives an empty filter and finds no shooter. With no match, a
        /// detached new row whose ID is DBNull is returned, and callers test for that.
        /// </summary>
        private DataRow GetWMShotSchuetze(string startnummer, DataTable dtSchuetzen)
        {
            string strFilter = "";
            if (!String.IsNullOrEmpty(startnummer))
                strFilter = "Startnummer = '" + startnummer.Replace("'", "''") + "'";
          
            // DataTable.Select with an empty filter returns all rows, which is why the filter must
            // also be non-empty before the first row counts as a match.
            List<DataRow> schuetze = dtSchuetzen.Select(strFilter).ToList();
            if (strFilter != "" && schuetze.Count > 0)
            {
                return schuetze[0];
            }          

            // The new row is not yet part of the table; ImportSchuetzen fills it and adds it
            // itself.
            return dtSchuetzen.NewRow();
        }

        /// <summary>
        /// The Ringe and Teiler columns hold flag values. The three tests below are mutually
        /// exclusive, and a discipline matching none of them writes nothing during the import.
        /// </summary>
        private bool RingDisziplin(DataRow disziplin)
        {
            return (Convert.ToInt32(disziplin["Ringe"]) == -1 && Convert.ToInt32(disziplin["Teiler"]) == 0);
        }

        private bool TeilerDisziplin(DataRow disziplin)
        {
            return (Convert.ToInt32(disziplin["Ringe"]) == 0 && Convert.ToInt32(disziplin["Teiler"]) == -1);
        }

        private bool DSBWertungDisziplin(DataRow disziplin)
        {
            return (Convert.ToInt32(disziplin["Ringe"]) == -1 && Convert.ToInt32(disziplin["Teiler"]) == -1);
        }

        /// <summary>
        /// Takes the first registration discipline whose SCHEIBENKZ equals the weapon code and
        /// divides the divider by its TeilerfaktorESA, rounded to one decimal. A null or zero
        /// factor, or no matching row, returns the divider unchanged. Example: 47.0 with factor 2
        /// gives 23.5.
        /// </summary>
        private double TeilerNachFaktorPruefung(DataTable dtMeldeDisziplinen, double teiler, string wTyp)
        {
            double dblTeiler = teiler;

            DataRow[] rows = dtMeldeDisziplinen.Select("SCHEIBENKZ = '" + wTyp + "'");

            if (rows.Length > 0)
            {
                DataRow meldeDisziplin = rows[0];
                if (meldeDisziplin["TeilerfaktorESA"] != DBNull.Value)
                {
                    double dblFaktor = Convert.ToDouble(meldeDisziplin["TeilerfaktorESA"]);
                    if (dblFaktor != 0)
                    {
                        dblTeiler = Math.Round(teiler / dblFaktor, 1);
                    }
                }
            }

            return dblTeiler;
        }

        /// <summary>
        /// Returns (false, message) at the first failed check and (true, message) after processing;
        /// every message names the file. Results are written through the DataAccess helpers into
        /// the tables loaded at construction.
        /// </summary>
        public Tuple<bool, string> ImportErgebnisse(string sJsonDatei)
        {
            string strMessage = string.Empty;
            FileInfo fi = new FileInfo(sJsonDatei);

            using (StreamReader r = new StreamReader(sJsonDatei))
            {
                // The result ID is the last underscore-separated part of the file name, e.g.
                // "x_12_abc.json" gives "abc"; a name without underscores uses the whole name.
                string uidResult = Path.GetFileNameWithoutExtension(sJsonDatei).Split('_').Last();
                // Earlier rows with this ID are removed before anything is checked, so
                // re-importing a file replaces its results, and a file rejected below still leaves
                // its earlier results deleted.
                DeleteErgebnisseGUID(uidResult, dbZugriff.WettkampfDatei);

                SQResult result = JsonSerializer.Deserialize<SQResult>(r.ReadToEnd());

                if (result != null)
                {
                    if (bDemoVersion)
                    {
                        // A start number that is not an integer yields null, and null > 10 is
                        // false, so such files pass the demo check.
                        int? startnummer = WM_Utils.StringUtils.NumericInteger(result.startnumber);
                        if (startnummer > 10)
                        {
                            strMessage = "Demo-Version: Kein Import Startnummer > 10 in Datei: " + fi.Name;
                            return Tuple.Create(false, strMessage);
                        }
                    }

                    // Later code reads hits[0] for the cash booking date, so at least one hit is
                    // required from here on.
                    if (result.hits.Length == 0)
                    {
                        strMessage = "Keine Treffer in " + fi.Name;
                        return Tuple.Create(false, strMessage);
                    }

                    // The file's discipline text must equal a combination name exactly; 0 means it
                    // was not found.
                    int kombiId = GetKombinationWMShotID(result.discipline, dtKombinationen);
                    if (kombiId == 0)
                    {
                        strMessage = "Kombination fehlt: " + result.discipline + " in " + fi.Name;
                        return Tuple.Create(false, strMessage);
                    }

                    // Reloaded from the database so that shooters saved since construction are
                    // found by the lookup below and by every discipline.
                    daSchuetzen = dbZugriff.WettkampfTabelle("Schützen", "", out dtSchuetzen);
                    if (GetWMShotSchuetze(result.startnumber, dtSchuetzen)["ID"] == DBNull.Value)
                    {
                        strMessage = "Startnummer fehlt: " + result.startnumber + " in " + fi.Name;
                        return Tuple.Create(false, strMessage);
                    }

                    // Only the first Kombination_SQ row for the combination counts. A
                    // KasseVerbuchen value not above 0 books nothing, 1 books entries marked open,
                    // and any other positive value books them as not open.
                    List<DataRow> dtKasse_KombinationSQ = dtKombinationenSQ.Select("KombiID = " + kombiId).ToList();

                    if (dtKasse_KombinationSQ.Count > 0)
                    {
                        if (StringUtils.NumericIntegerID(dtKasse_KombinationSQ[0]["KasseVerbuchen"].ToString()) > 0)
                        {

                            List<DataRow> dtKasse_DisziKombi = dtKasseDisziKombi.Select("DisziKombiID = " + kombiId).ToList();

                            if (dtKasse_DisziKombi.Count > 0)
                            {
                                // Each fee link of the combination points through EinlageID to
                                // Kasse_Verwaltung rows. One cash entry is saved per matching row,
                                // with that row's amount, the start number and the time of the
                                // first hit.
                                foreach (DataRow kasseDisziKombi in dtKasse_DisziKombi)
                                {
                                    List<DataRow> dtKasse_Verwaltung = dtKasseVerwaltung.Select("ID = " + kasseDisziKombi["EinlageID"].ToString()).ToList();

                                    foreach (DataRow kasseVerwaltung in dtKasse_Verwaltung)
                                    {
                                        EntityKasseEingang eingang = new EntityKasseEingang();
                                        eingang.Startnummer = result.startnumber;
                                        eingang.Betrag = StringUtils.NumericDecimal(kasseVerwaltung["Betrag"].ToString());
                                        eingang.DatumEingang = result.hits[0].datetime;

                                        if (StringUtils.NumericIntegerID(dtKasse_KombinationSQ[0]["KasseVerbuchen"].ToString()) == 1)
                                        {
                                            //Automatisch verbuchen = 1                                
                                            eingang.Offen = true;
                                        }
                                        else
                                        {
                                            //Automatisch verbuchen = 2
                                            eingang.Offen = false;
                                        }

                                        eingang.KasseId = Convert.ToInt32(kasseVerwaltung["ID"].ToString());
                                        eingang.Gruppe = "Schützeneinlagen";

                                        DataAccess.SaveKasseEingang(daKasseEingang, dtKasseEingang, eingang);

                                    }

                                }
                            }
                        }
                    }

                    // Each discipline linked to the combination is processed in turn, and the same
                    // list of hits is scored once per discipline.
                    foreach (DataRow kombiDiszi in dtKombinationenDiszi.Select("KombiID = " + kombiId))
                    {                       
                        var tmpDisz = dtDisziplinen.Select("ID = " +  kombiDiszi["DisziID"].ToString()).ToList();

                        DataRow disziplin = dtDisziplinen.NewRow();

                        //Alle Disziplinergebnisse einer Kombination zusammenfassen (also alle Disziplinen einer Kombination)                        
                        if (tmpDisz.Count > 0)
                        {
                            disziplin = tmpDisz[0];
                        }
                        else
                        {
                            // A link to a missing discipline ends the loop, so disciplines after
                            // it in link order are not imported.
                            break;
                        }

                        #region ringe
                        if (RingDisziplin(disziplin))
                        {
                            // Zero as the default minimum keeps every full series when bMaxWert is
                            // off. Otherwise a full series is saved only if its total reaches
                            // dblMaxWert.
                            double diszMaxResult = 0;
                            if (disziplin["bMaxWert"].ToString() != "0")
                            {
                                diszMaxResult = Convert.ToDouble(disziplin["dblMaxWert"].ToString());
                            }

                            // The shooter row is looked up again for each discipline, and every
                            // series object is built from it.
                            DataRow schuetze = GetWMShotSchuetze(result.startnumber, dtSchuetzen);
                            EntitySchussSerien serie = new EntitySchussSerien(schuetze);

                            serie.DisziID = Convert.ToInt32(disziplin["ID"]);
                            // Anz records the series length as text, e.g. RingSerie 10 gives
                            // "10er".
                            serie.Anz = Convert.ToInt32(disziplin["RingSerie"]).ToString() + "er";                            
                            serie.MeytonTargetID = uidResult;

                            // hitCounter counts hits in the current series. Ergebnis is a running
                            // ten-hit total, reset every ten hits and at each new series, while
                            // serie.Ergebnis holds the whole series total. OriginalErgebnis is the
                            // last hit's value for the per-shot list.
                            int hitCounter = 0;                            
                            double Ergebnis = 0;
                            double OriginalErgebnis = 0;
                            foreach (Hit hit in result.hits)
                            {
                                hitCounter++;                             
                                // Overwritten for each hit, so a series carries the time of its
                                // last hit.
                                serie.Datum = hit.datetime;
                                // The weapon code is looked up per hit in the utilities weapon
                                // table; an unknown or missing code falls back to "LG".
                                var tmpWaffen = dtWaffen.Select("KZ = '" + result.weapon?.Replace("'", "''") + "'").ToList();
                                if (tmpWaffen.Count > 0)
                                {
                                    serie.WTyp = tmpWaffen[0]["KZ"].ToString();
                                }
                                else
                                {
                                    serie.WTyp = "LG";
                                }

                                // The scoring flags are tested independently. With Ringzentel 0
                                // the integer ring score counts, otherwise the decimal score
                                // rounded to one place. Each further flag that is set adds its own
                                // value to the totals as well, and OriginalErgebnis keeps the
                                // value of the last branch taken.
                                if (Convert.ToInt16(disziplin["Ringzentel"]) == 0)
                                {
                                    serie.Ergebnis += hit.ringscore;
                                    Ergebnis += hit.ringscore;
                                    OriginalErgebnis = hit.ringscore;
                                }
                                if (Convert.ToInt16(disziplin["Ringzentel"]) != 0)
                                {
                                    serie.Ergebnis += Math.Round(Convert.ToDouble(hit.decimalscore), 1);
                                    Ergebnis += Math.Round(Convert.ToDouble(hit.decimalscore), 1);
                                    OriginalErgebnis = Math.Round(Convert.ToDouble(hit.decimalscore), 1);
                                }
                                if (Convert.ToInt16(disziplin["Ring05Zehntel"]) != 0)
                                {
                                    // Example: 9.7 has a fraction of 0.7, above 0.5, so 10.2 is
                                    // counted; 9.5 and 9.3 count as they are. The absolute value
                                    // drops any sign.
                                    double decWert = 0;

                                    double decAbsRinge = Math.Abs(Math.Round(Convert.ToDouble(hit.decimalscore), 1));
                                    long lAbsLRinge = (long) decAbsRinge;

                                    if ((decAbsRinge - lAbsLRinge) > 0.5)
                                        decWert = decAbsRinge + 0.5;
                                    else
                                        decWert = decAbsRinge;

                                    serie.Ergebnis += decWert;
                                    Ergebnis += decWert;
                                    OriginalErgebnis = decWert;
                                }
                                // Counts only the tenth digit. Example: 9.7 gives 7. The tenth is
                                // rounded again after the subtraction, so it holds no
                                // floating-point error.
                                if (Convert.ToInt16(disziplin["Ring0xZehntel"]) != 0)
                                {
                                    double decAbsRinge = Math.Abs(Math.Round(Convert.ToDouble(hit.decimalscore), 1));
                                    long lAbsLRinge = (long)decAbsRinge;
                                    double decZehntel = Math.Round(decAbsRinge - lAbsLRinge, 1);                                    

                                    serie.Ergebnis += decZehntel * 10;
                                    Ergebnis += decZehntel * 10;
                                    OriginalErgebnis = decZehntel * 10;
                                }
                                if (Convert.ToInt16(disziplin["RingXXZehntel"]) != 0)
                                {
                                    // Whole rings plus ten times the tenth, e.g. 9.7 counts as 9
                                    // plus 7, so about 16 within floating-point error.
                                    double decAbsRinge = Math.Abs(Math.Round(Convert.ToDouble(hit.decimalscore), 1));
                                    long lAbsLRinge = (long)decAbsRinge;
                                    double decZehntel = decAbsRinge - lAbsLRinge;                                    

                                    serie.Ergebnis += lAbsLRinge + (decZehntel * 10);
                                    Ergebnis += lAbsLRinge + (decZehntel * 10);
                                    OriginalErgebnis = lAbsLRinge + (decZehntel * 10);
                                }

                                // After every 10 hits within the series, the running 10-hit total,
                                // rounded to one decimal, is appended as 8 characters, padded with
                                // zeros on the left and cut to the last 8 characters. Example: 98.4
                                // gives "000098.4".
                                if (hitCounter % 10 == 0)
                                {
                                    //Serienergebnis
                                    string strSerienWert = "00000000" + Math.Round(Ergebnis, 1).ToString();
                                    strSerienWert = strSerienWert.Substring(strSerienWert.Length - 8);

                                    serie.Folge += strSerienWert;
                                    Ergebnis = 0;
                                }

                                // The divider text is read in the invariant culture, a comma
                                // counting as the dot, so any culture reads "23.47" as 23.47.
                                double teilerEinzelwert = TeilerNachFaktorPruefung(dtMeldeDisziplinen, Math.Round(Convert.ToDouble(hit.divider.Replace(",", "."), CultureInfo.InvariantCulture), 1), serie.WTyp);
                                
                                // Every hit's divider, after the weapon factor, is appended with a
                                // "|" separator and formatted in the current culture, e.g.
                                // "23.4|105.2|".
                                serie.EinzelfolgeTeiler = serie.EinzelfolgeTeiler + teilerEinzelwert.ToString() + "|";

                                // Single values go to Einzelfolge until it reaches 250 characters,
                                // then to Einzelfolge2. A "-" after every tenth hit marks the
                                // ten-shot blocks, e.g. "9|10|...|8|-".
                                if (serie.Einzelfolge == null || serie.Einzelfolge.Length < 250)
                                {
                                    serie.Einzelfolge = serie.Einzelfolge + OriginalErgebnis.ToString() + "|";
                                    if (hitCounter % 10 == 0)
                                    {
                                        serie.Einzelfolge += "-";
                                    }
                                }
                                else
                                {
                                    serie.Einzelfolge2 = serie.Einzelfolge2 + OriginalErgebnis.ToString() + "|";
                                    if (hitCounter % 10 == 0)
                                    {
                                        serie.Einzelfolge2 += "-";
                                    }
                                }

                                // When a series is full it is saved if it reaches the minimum, and
                                // a fresh series object is started for the same shooter and
                                // discipline with the counters reset. So 25 hits with RingSerie 10
                                // give two full series and a remainder of 5.
                                if (hitCounter == Convert.ToInt32(disziplin["RingSerie"]))
                                {                                    
                                    serie.SerieXY = "";
                                    
                                    if (diszMaxResult <= serie.Ergebnis)
                                    {
                                        DataAccess.SaveSerie(daRinge, dtRinge, serie);
                                    }

                                    serie = new EntitySchussSerien(schuetze);
                                    serie.DisziID = Convert.ToInt32(disziplin["ID"]);
                                    serie.Anz = Convert.ToInt32(disziplin["RingSerie"]).ToString() + "er";
                                    
                                    serie.MeytonTargetID = uidResult;
                                    hitCounter = 0;
                                    Ergebnis = 0;                                    
                                }                                
                            }
                            // letzte Serie sichern (meist nicht min. Serienlänge oder nicht vorgegebene Anzahl Treffer und somit nach der Schleife nicht elegant gesichert)
                            if (hitCounter > 0 && hitCounter != Convert.ToInt32(disziplin["RingSerie"]))
                            {                                
                                // The incomplete last series is saved whatever its total, without
                                // the minimum check.
                                DataAccess.SaveSerie(daRinge, dtRinge, serie);

                                serie = new EntitySchussSerien(schuetze);
                                serie.DisziID = Convert.ToInt32(disziplin["ID"]);
                                serie.Anz = Convert.ToInt32(disziplin["RingSerie"]).ToString() + "er";
                                serie.MeytonTargetID = uidResult;                                
                                hitCounter = 0;
                                Ergebnis = 0;                               
                            }
                        }
                        #endregion

                        #region teiler
                        if (TeilerDisziplin(disziplin))
                        {
                            // For single divider shots, 9999 is the default limit when bMaxWert is
                            // off. Each shot is saved only if its factored divider is strictly
                            // below the limit.
                            double diszMaxResult = 9999;
                            if (disziplin["bMaxWert"].ToString() != "0")
                            {
                                diszMaxResult = Convert.ToDouble(disziplin["dblMaxWert"].ToString());
                            }

                            DataRow schuetze = GetWMShotSchuetze(result.startnumber, dtSchuetzen);

                            foreach (Hit hit in result.hits)
                            {                                
                                // Each hit becomes its own shot row of Art "T", carrying the ring
                                // score and the coordinates, rounded to two decimals, alongside
                                // the divider.
                                EntitySchuss schuss = new EntitySchuss(schuetze);
                                schuss.DisziId = Convert.ToInt32(disziplin["ID"]);

                                schuss.MeytonTargetID = uidResult;
                                var tmpWaffen = dtWaffen.Select("KZ = '" + result.weapon?.Replace("'", "''") + "'").ToList();
                                if (tmpWaffen.Count > 0)
                                {
                                    schuss.WTyp = tmpWaffen[0]["KZ"].ToString();
                                }
                                else
                                {
                                    schuss.WTyp = "LG";
                                }
                                schuss.Art = "T";

                                // Read in the invariant culture with a comma taken as the dot,
                                // rounded to one decimal, then divided by the weapon's factor.
                                double dblTeiler = Math.Round(Convert.ToDouble(hit.divider.Replace(",", "."), CultureInfo.InvariantCulture),1);
                                dblTeiler = TeilerNachFaktorPruefung(dtMeldeDisziplinen, dblTeiler, schuss.WTyp);

                                if (dblTeiler < diszMaxResult)
                                {
                                    schuss.Ergebnis = dblTeiler;                                    
                                    schuss.OriginalErgebnis = dblTeiler;
                                    schuss.Ring = hit.ringscore;
                                    schuss.x = Math.Round(Convert.ToDouble(hit.x), 2);
                                    schuss.y = Math.Round(Convert.ToDouble(hit.y), 2);
                                    schuss.SchussXY = "";
                                    schuss.Datum = hit.datetime;                                    
                                    DataAccess.SaveTeiler(daSchuss, dtSchuss, schuss);
                                }
                            }
                        }
                        #endregion

                        #region DSB-Wertung
                        if (DSBWertungDisziplin(disziplin))
                        {
                            // This scoring combines the rings of a series and its best divider
                            // into one value; with bMaxWert off the limit is 9999.
                            double diszMaxResult = 9999;
                            if (disziplin["bMaxWert"].ToString() != "0")
                                diszMaxResult = Convert.ToDouble(disziplin["dblMaxWert"].ToString());

                            DataRow schuetze = GetWMShotSchuetze(result.startnumber, dtSchuetzen);
                            // One shot object of Art "RT" is reused across series; after each save
                            // its fields are overwritten for the next series.
                            EntitySchuss schuss = new EntitySchuss(schuetze);
                            schuss.DisziId = Convert.ToInt32(disziplin["ID"]);
                            schuss.Art = "RT";
                            schuss.MeytonTargetID = uidResult;

                            int hitCounter = 0;
                            double dblRinge = 0;
                            // 9999 starts the minimum search, so the first hit's divider replaces
                            // it unless it is larger.
                            double dblTeiler = 9999;
                            foreach (Hit hit in result.hits)
                            {
                                hitCounter++;
                                schuss.Datum = hit.datetime;

                                var tmpWaffen = dtWaffen.Select("KZ = '" + result.weapon?.Replace("'", "''") + "'").ToList();
                                if (tmpWaffen.Count > 0)
                                {
                                    schuss.WTyp = tmpWaffen[0]["KZ"].ToString();
                                }
                                else
                                {
                                    schuss.WTyp = "LG";
                                }

                                if (Convert.ToInt16(disziplin["Ringzentel"]) == 0)
                                {                                    
                                    dblRinge += hit.ringscore;
                                }
                                if (Convert.ToInt16(disziplin["Ringzentel"]) != 0)
                                {                                    
                                    dblRinge += Math.Round(Convert.ToDouble(hit.decimalscore),1);
                                }

                                // Keeps the smallest raw divider of the series; the weapon factor
                                // is applied once when the series ends, not per hit.
                                if (dblTeiler > Convert.ToDouble(hit.divider.Replace(",", "."), CultureInfo.InvariantCulture))
                                {                                    
                                    dblTeiler = Convert.ToDouble(hit.divider.Replace(",", "."), CultureInfo.InvariantCulture);
                                }

                                if (hitCounter == Convert.ToInt32(disziplin["RingSerie"]))
                                {                               
                                   
                                    dblTeiler = TeilerNachFaktorPruefung(dtMeldeDisziplinen, dblTeiler, schuss.WTyp);

                                    // With DSBTeilerGrenze above 0 the divider is capped at
                                    // DSBTeilerGrenzwert, e.g. a limit of 100 turns 230.5 into
                                    // 100.
                                    if (Convert.ToInt32(disziplin["DSBTeilerGrenze"]) > 0)
                                    {
                                        if (Convert.ToDouble(disziplin["DSBTeilerGrenzwert"]) < dblTeiler)
                                            dblTeiler = Convert.ToDouble(disziplin["DSBTeilerGrenzwert"]);
                                    }

                                    schuss.DSBTeiler = dblTeiler;
                                    schuss.OriginalDSBTeiler = dblTeiler;
                                    schuss.DSBRinge = dblRinge;

                                    double diszMaxWertDSB = Convert.ToDouble(disziplin["dblMaxSerieDSB"]);
                                    // The result is the rings missing to dblMaxSerieDSB plus the
                                    // divider. Example: maximum 100, 95.3 rings and divider 23.4
                                    // give 4.7 + 23.4 = 28.1.
                                    schuss.Ergebnis = (diszMaxWertDSB - schuss.DSBRinge) + schuss.DSBTeiler;

                                    schuss.SchussXY = "";

                                    // Saved only if the combined result does not exceed the limit;
                                    // afterwards the counters and the minimum restart for the next
                                    // series.
                                    if (schuss.Ergebnis <= diszMaxResult)
                                    {
                                        DataAccess.SaveTeiler(daSchuss, dtSchuss, schuss);
                                    }
                                    hitCounter = 0;
                                    dblRinge = 0;
                                    dblTeiler = 9999;
                                }
                            }
                            
                            // letzte Serie sichern (meist nicht min. Serienlänge oder nicht vorgegebene Anzahl Treffer und somit nach der Schleife nicht elegant gesichert)
                            if (hitCounter > 0 && hitCounter != Convert.ToInt32(disziplin["RingSerie"]))
                            {
                                // The incomplete last series is scored like a full one but saved
                                // without the limit check.
                                dblTeiler = TeilerNachFaktorPruefung(dtMeldeDisziplinen, dblTeiler, schuss.WTyp);

                                if (Convert.ToInt32(disziplin["DSBTeilerGrenze"]) > 0)
                                {
                                    if (Convert.ToDouble(disziplin["DSBTeilerGrenzwert"]) < dblTeiler)
                                        dblTeiler = Convert.ToDouble(disziplin["DSBTeilerGrenzwert"]);
                                }

                                schuss.DSBTeiler = dblTeiler;
                                schuss.OriginalDSBTeiler = dblTeiler;
                                schuss.DSBRinge = dblRinge;

                                double diszMaxWertDSB = Convert.ToDouble(disziplin["dblMaxSerieDSB"]);
                                schuss.Ergebnis = (diszMaxWertDSB - schuss.DSBRinge) + schuss.DSBTeiler;

                                schuss.SchussXY = "";

                                // bleibt im Prinzip im Wettkampfergebnis erhalten und kann weggewertet werden
                                DataAccess.SaveTeiler(daSchuss, dtSchuss, schuss);
                            }
                        }
                        #endregion
                    }
                    // Verbindung schliessen
                    dbZugriff.WettkampfSchliessen();
                }
            }

            return Tuple.Create(true, "OK: " + fi.Name + " importiert");
        }

        /// <summary>
        /// Creates a shooter from the JSON file when its start number is not empty and not yet in
        /// dtSchuetzen; existing shooters are left unchanged. Club and team are looked up by exact
        /// name and created if missing. The class comes from the birthday and gender, or from the
        /// file's age group name.
        /// </summary>
        public void ImportSchuetzen(string sJsonDatei)
        {
            FileInfo fi = new FileInfo(sJsonDatei);

            using (StreamReader r = new StreamReader(sJsonDatei))
            {
                SQResult result = JsonSerializer.Deserialize<SQResult>(r.ReadToEnd());

                if (!String.IsNullOrEmpty(result.startnumber))
                {
                    DataRow schuetze = GetWMShotSchuetze(result.startnumber, dtSchuetzen);
                    // The lookup uses the shooter table held in the field, not a freshly read
                    // copy.
                    if (schuetze["ID"] == DBNull.Value)
                    {
                        int vereinId = 0;
                        short bVerein = 0;
                        int mannId = 0;
                        int klassenId = 0;
                        bool bKlasse = false;
                        // 1900-01-01 marks an unknown birthday; the Year > 1900 tests skip the
                        // class and birth date fields for it.
                        DateTime gebDatum = new DateTime(1900, 1, 1);
                        
                        if (!String.IsNullOrEmpty(result.club))
                        {
                            DataTable dtVereine;
                            OleDbDataAdapter da = dbZugriff.WettkampfTabelle("Verein", "", out dtVereine);

                            List<DataRow> dtVerein = dtVereine.Select("Name = '" + result.club.Replace("'", "''") +"'").ToList();
                            if (dtVerein.Count > 0)
                            {
                                vereinId = Convert.ToInt32(dtVerein[0]["ID"]);
                                bVerein = 1;
                            }
                            else
                            {
                                // A new club gets the file's club text as both name and short
                                // name. The table is then reloaded and searched again, because the
                                // new ID exists only after the database update.
                                DataRow vereinRow = dtVereine.NewRow();
                                vereinRow["Name"] = result.club;
                                vereinRow["Kurzname"] = result.club;
                                dtVereine.Rows.Add(vereinRow);
                                da.Update(dtVereine);

                                da = dbZugriff.WettkampfTabelle("Verein", "", out dtVereine);

                                List<DataRow> dtNeuVerein = dtVereine.Select("Name = '" + result.club.Replace("'", "''") + "'").ToList();
                                if (dtNeuVerein.Count > 0)
                                {
                                    vereinId = Convert.ToInt32(dtNeuVerein[0]["ID"]);
                                    bVerein = 1;
                                }                                
                            }                          
                        }                       

                        if (!String.IsNullOrEmpty(result.team))
                        {
                            DataTable dtMannschaften;
                            OleDbDataAdapter da = dbZugriff.WettkampfTabelle("Mannschaften", "", out dtMannschaften);

                            List<DataRow> dtMann = dtMannschaften.Select("MannName = '" + result.team.Replace("'", "''") + "'").ToList();
                            if (dtMann.Count > 0)
                            {
                                mannId = Convert.ToInt32(dtMann[0]["ID"]);
                            }
                            else
                            {
                                // Same pattern as for the club: save, reload, and search again to
                                // read the generated team ID.
                                DataRow mannRow = dtMannschaften.NewRow();
                                mannRow["MannName"] = result.team;
                                dtMannschaften.Rows.Add(mannRow);
                                da.Update(dtMannschaften);

                                da = dbZugriff.WettkampfTabelle("Mannschaften", "", out dtMannschaften);

                                List<DataRow> dtNeuMann = dtMannschaften.Select("MannName = '" + result.team.Replace("'", "''") + "'").ToList();
                                if (dtNeuMann.Count > 0)
                                {
                                    mannId = Convert.ToInt32(dtNeuMann[0]["ID"]);
                                }
                            }
                            
                        }

                        if (!String.IsNullOrEmpty(result.birthday))
                        {
                            // The birthday is expected as year-month-day separated by '-', e.g.
                            // "1990-03-05"; fewer parts or an invalid date throw here.
                            int jahr = StringUtils.NumericIntegerID(result.birthday.Split('-')[0]);
                            int monat = StringUtils.NumericIntegerID(result.birthday.Split('-')[1]);
                            int tag = StringUtils.NumericIntegerID(result.birthday.Split('-')[2]);

                            gebDatum = new DateTime(jahr, monat, tag);

                            DataTable wettkampf;
                            OleDbDataAdapter da = dbZugriff.WettkampfTabelle("Wettkampf", "", out wettkampf);

                            // The reference date comes from the first Wettkampf row and anchors
                            // the age ranges.
                            DateTime refDatum = Convert.ToDateTime(wettkampf.Rows[0]["RefDatum"]);

                            klassenId = ErmittleKlassenID(gebDatum, result.gender, refDatum);

                            DataTable dtKlassen;
                            da = dbZugriff.WettkampfTabelle("Schützenklassen", "", out dtKlassen);

                            // A class whose Klasse text equals the file's age group overrides the
                            // computed class and supplies the Auflage flag; otherwise the computed
                            // ID is kept and Auflage stays false.
                            List<DataRow> dtKlasse = dtKlassen.Select("Klasse = '" + result.ageGroupName?.Replace("'", "''") + "'").ToList();
                            if (dtKlasse.Count > 0)
                            {
                                bKlasse = Convert.ToBoolean(dtKlasse[0]["Auflage"]);
                                klassenId = Convert.ToInt32(dtKlasse[0]["ID"]);
                            }
                        }

                        // TrennzeichenVorNachname "-1" switches the separator to ", "; any other
                        // or missing value keeps a space.
                        string trennung = " ";

                        if (keyWMShotAnzeige.GetValue("TrennzeichenVorNachname") != null && keyWMShotAnzeige.GetValue("TrennzeichenVorNachname").ToString() == "-1")
                        {
                            trennung = ", ";
                        }

                        schuetze["Startnummer"] = result.startnumber;
                        schuetze["Nachname"] = result.lastName;
                        schuetze["Vorname"] = result.firstName;
                        schuetze["AusweisNr"] = result.sportpassid;
                        
                        // Only exactly "M" is stored as male; any other text, including lowercase
                        // "m" or null, becomes "W".
                        if (result.gender != "M")
                        {
                            schuetze["Geschlecht"] = "W";
                        }
                        else
                        {
                            schuetze["Geschlecht"] = "M";
                        }
                        
                        // A missing or empty AnzeigeNachVorname, or "0", puts the last name first,
                        // as "lastName, firstName" with the comma separator; other values put the
                        // first name first.
                        if (keyWMShotAnzeige.GetValue("AnzeigeNachVorname") == null || keyWMShotAnzeige.GetValue("AnzeigeNachVorname").ToString() == "" || keyWMShotAnzeige.GetValue("AnzeigeNachVorname").ToString() == "0")
                        {
                            schuetze["Name"] = result.lastName + trennung + result.firstName;
                        }
                        else
                        {
                            schuetze["Name"] = result.firstName + trennung + result.lastName;
                        }

                        schuetze["VereinsID"] = vereinId;
                        schuetze["bVerein"] = bVerein;                        
                        schuetze["lMannID"] = mannId;
                        schuetze["Meistbeteiligung"] = 1;

                        // The birth date is written without zero padding, e.g. 5 March 1990
                        // becomes "5.3.1990". It and the class fields are set only when a birthday
                        // was given.
                        if (gebDatum.Year > 1900)
                        {
                            schuetze["GebDat"] = gebDatum.Day.ToString() + "." + gebDatum.Month.ToString() + "." + gebDatum.Year.ToString();
                            schuetze["bGebDat"] = 1;                            
                            schuetze["KlassenID"] = klassenId;
                            schuetze["Auflage"] = bKlasse;
                        }

                        // The row returned by GetWMShotSchuetze joins the table only now and is
                        // then written back through daSchuetzen.
                        dtSchuetzen.Rows.Add(schuetze);
                        daSchuetzen.Update(dtSchuetzen);
                    }
                }
            }           
        }        

        /// <summary>
        /// Returns the ID of the first non-Auflage class whose age window contains the birthday and
        /// whose gender fits. It returns 0 when none fits or the birthday is the 1900 placeholder.
        /// Example: reference year 2024 with Alter von 21 and Alter bis 40 accepts births from
        /// 1984-01-01 to 2003-12-31.
        /// </summary>
        private int ErmittleKlassenID(DateTime gebDatum, string geschlecht, DateTime referenzDatum)
        {
            // GebDatum nur achten, wenn vorhanden
            int klassenId = 0;
            DataTable dtKlassen;
            dbZugriff.WettkampfTabelle("Schützenklassen", "", out dtKlassen);

            if (gebDatum.Year > 1900)
            {
                foreach (DataRow dtRow in dtKlassen.Rows)
                {                           
                     
                    DateTime refDatumVon = new DateTime(referenzDatum.Year , 1, 1);
                    // Alter bis sets the earliest birth year and Alter von the latest, both
                    // counted back from the reference year.
                    refDatumVon = refDatumVon.AddYears(-Convert.ToInt32(dtRow["Alter bis"]));                    

                    DateTime refDatumBis = new DateTime(referenzDatum.Year ,12,31);
                    refDatumBis = refDatumBis.AddYears(-Convert.ToInt32(dtRow["Alter von"]));                    

                    // Die Gruppe passt nur, wenn das Geburtsdatum im Zeitraum (vom bis) liegt
                    if (DateTime.Compare(refDatumVon, gebDatum) <= 0 && DateTime.Compare(refDatumBis, gebDatum) >= 0 && !Convert.ToBoolean(dtRow["Auflage"]))
                    {
                        // SQ Import erlaubt keine Gemischte Klasse, d.h. bei männlichen Aktiven suchen, im anderen Fall weibliche Aktive suchen
                        if (dtRow["Geschlecht"].ToString() == "1" && geschlecht?.ToUpper() == "M")
                        {
                            // Geschlecht 1 takes men and 2 takes anyone not given as "M"; the
                            // comparison here ignores case.
                            klassenId = Convert.ToInt32(dtRow["ID"]);
                        }

                        if (dtRow["Geschlecht"].ToString() == "2" && geschlecht?.ToUpper() != "M")
                        {
                            klassenId = Convert.ToInt32(dtRow["ID"]);
                        }

                        // Gemischte Klasse
                        if (dtRow["Geschlecht"] == DBNull.Value || dtRow["Geschlecht"].ToString() == "0")
                        {
                            // A null or "0" gender marks a mixed class, which fits either gender.
                            klassenId = Convert.ToInt32(dtRow["ID"]);
                        }

                        // Schützengruppe gefunden, erster Treffer reicht...
                        if (klassenId > 0)
                        {
                            // Row order of Schützenklassen decides which of several fitting
                            // classes wins.
                            break;
                        }
                    }
                }
            }

            return klassenId;
        }               

        /// <summary>
        /// Marks every series and shot row tagged with the result ID as deleted and writes the
        /// deletions through the two adapters. Only rows present in the in-memory tables are
        /// removed.
        /// </summary>
        private void DeleteErgebnisseGUID(string uidResult, string sWettkampfdatei)
        {            
            DataRow[] serien = dtRinge.Select("MeytonTargetID = '" + uidResult + "'");
            foreach (DataRow serienRow in serien)
            {
                serienRow.Delete();
            }
            daRinge.Update(dtRinge);

            DataRow[] schuesse = dtSchuss.Select("MeytonTargetID = '" + uidResult + "'");
            foreach (DataRow schussRow in schuesse)
            {
                schussRow.Delete();
            }
            daSchuss.Update(dtSchuss);
        }
    }
}
