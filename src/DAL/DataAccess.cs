/*
 * Writes single records into ADO.NET tables and on to the database. Each method builds a new row
 * from an entity's values and appends it to the caller's DataTable. It then calls Update on the
 * caller's adapter, which inserts every row still marked as added. Adapters filled by the
 * table-access methods fit this pattern, because their command builder supplies the insert command
 * and Update opens the closed connection by itself.
 */
using System.Data;
using System.Data.OleDb;
using WM_SportQuantum.Model;

namespace WM_SportQuantum.DAL
{
    class DataAccess
    {
        /// <summary>
        /// Copies each shot field into a new row under its column name. If a column is missing from
        /// dtSchuss, the indexer throws before anything is added. Returns true whenever it
        /// finishes, because a database failure in Update surfaces as an exception instead.
        /// </summary>
        public static bool SaveTeiler(OleDbDataAdapter adapter, DataTable dtSchuss, EntitySchuss teiler)
        {
            DataRow drSchuss;
            drSchuss = dtSchuss.NewRow();
            drSchuss["Startnummer"] = teiler.Startnummer;
            drSchuss["MannID"] = teiler.MannID;
            drSchuss["KlassenID"] = teiler.KlassenID;
            drSchuss["DisziID"] = teiler.DisziId;
            drSchuss["WTyp"] = teiler.WTyp;
            drSchuss["Art"] = teiler.Art;
            drSchuss["Ergebnis"] = teiler.Ergebnis;
            drSchuss["Ring"] = teiler.Ring;
            drSchuss["x"] = teiler.x;
            drSchuss["y"] = teiler.y;
            drSchuss["SchussXY"] = teiler.SchussXY;
            drSchuss["Datum"] = teiler.Datum;
            drSchuss["DSBTeiler"] = teiler.DSBTeiler;
            drSchuss["DSBRinge"] = teiler.DSBRinge;
            drSchuss["OriginalDSBTeiler"] = teiler.OriginalDSBTeiler;
            drSchuss["SiusclubTargetID"] = teiler.SiusclubTargetID;
            drSchuss["MeytonTargetID"] = teiler.MeytonTargetID;
            drSchuss["OriginalErgebnis"] = teiler.OriginalErgebnis;

            dtSchuss.Rows.Add(drSchuss);
            adapter.Update(dtSchuss);
            return true;
        }

        /// <summary>
        /// Stores one finished series, then clears the entity's running fields so the same object
        /// can collect the next series.
        /// </summary>
        public static bool SaveSerie(OleDbDataAdapter adapter, DataTable dtRinge, EntitySchussSerien serie)
        {
            DataRow drRinge;

            drRinge = dtRinge.NewRow();
            drRinge["Ergebnis"] = serie.Ergebnis;
            drRinge["Startnummer"] = serie.Startnummer;
            drRinge["MannID"] = serie.MannId;
            drRinge["KlassenID"] = serie.KlassenID;
            drRinge["DisziID"] = serie.DisziID;
            drRinge["Anz"] = serie.Anz;
            drRinge["Folge"] = serie.Folge;
            drRinge["Einzelfolge"] = serie.Einzelfolge;
            drRinge["Einzelfolge2"] = serie.Einzelfolge2;
            // VorMannID and the three rating text columns get fixed values, whatever the entity
            // holds, and OriginalErgebnis repeats the current Ergebnis.
            drRinge["VorMannID"] = 0;
            drRinge["EinzelfolgeTeiler"] = serie.EinzelfolgeTeiler;
            drRinge["SerieXY"] = serie.SerieXY;
            drRinge["Datum"] = serie.Datum;
            drRinge["Wtyp"] = serie.WTyp;
            drRinge["OriginalErgebnis"] = serie.Ergebnis;
            drRinge["EinzelfolgeRadius"] = "";
            drRinge["BesterTeiler"] = serie.BesterTeiler;
            drRinge["LetzterTeiler"] = serie.LetzterTeiler;
            drRinge["SiusclubTargetID"] = serie.SiusclubTargetID;
            drRinge["MeytonTargetID"] = serie.MeytonTargetID;
            drRinge["SPOWertung"] = "";
            drRinge["Anz10er9erWertung"] = "";
            drRinge["LetzterEinzelschussWertung"] = serie.LetzterEinzelschussWertung;
            drRinge["Innen10erWertung"] = serie.Innen10erWertung;

            dtRinge.Rows.Add(drRinge);
            // The row already holds its own copies of the values, so these resets do not change
            // what Update writes. If Update throws, the row stays added in dtRinge and the entity
            // is already cleared. Anz, Datum and the ids are kept.
            serie.Ergebnis = 0;
            serie.Folge = "";
            serie.Einzelfolge = "";
            serie.Einzelfolge2 = "";
            serie.EinzelfolgeTeiler = "";
            serie.SerieXY = "";
            serie.BesterTeiler = 9999;
            serie.LetzterTeiler = 9999;
            serie.LetzterEinzelschussWertung = "";
            serie.Innen10erWertung = "";
            adapter.Update(dtRinge);
            return true;
        }

        /// <summary>
        /// Same insert pattern for a cash-receipt row, but it returns nothing, so a failure shows
        /// only as an exception.
        /// </summary>
        internal static void SaveKasseEingang(OleDbDataAdapter daKasseEingang, DataTable dtKasseEingang, EntityKasseEingang eingang)
        {
            DataRow drow;
            drow = dtKasseEingang.NewRow();
            drow["Startnummer"] = eingang.Startnummer;
            drow["Offen"] = eingang.Offen;
            drow["Betrag"] = eingang.Betrag;
            drow["DatumEingang"] = eingang.DatumEingang;
            drow["Gruppe"] = eingang.Gruppe;
            drow["KasseID"] = eingang.KasseId;
            dtKasseEingang.Rows.Add(drow);
            daKasseEingang.Update(dtKasseEingang);
        }
    }
}
