using System;
using System.Data;

namespace WM_SportQuantum.Model
{
    /// <summary>
    /// Holds one row of the SCHUSS table, a single divider shot (Art "T") or a combined DSB series
    /// (Art "RT"), while it is built from imported hits and then written by DataAccess.SaveTeiler.
    /// </summary>
    class EntitySchuss
    {
        public string Startnummer { get; set; }
        public Int32 MannID { get; set; }
        public Int32 KlassenID { get; set; }
        public Int32 DisziId { get; set; }
        public string WTyp { get; set; }
        public string Art { get; set; }
        public double Ergebnis { get; set; }
        public double OriginalErgebnis { get; set; }
        public Int32 Ring { get; set; }
        public double x { get; set; }
        public double y { get; set; }
        public string SchussXY { get; set; }
        public DateTime Datum { get; set; }
        public double DSBTeiler { get; set; }
        public double DSBRinge { get; set; }
        public double OriginalDSBTeiler { get; set; }
        public string SiusclubTargetID { get; set; }
        public string MeytonTargetID { get; set; }

        /// <summary>
        /// Seeds the identity fields from a shooter row as EntitySchussSerien does: the VereinsID
        /// column becomes MannID, and a null VereinsID or KlassenID leaves the field at 0.
        /// </summary>
        public EntitySchuss(DataRow wmshotSchuetze)
        {
            Startnummer = wmshotSchuetze["Startnummer"].ToString();
            if (!wmshotSchuetze.IsNull("VereinsID")) MannID = Convert.ToInt32(wmshotSchuetze["VereinsID"]);
            if (!wmshotSchuetze.IsNull("KlassenID")) KlassenID = Convert.ToInt32(wmshotSchuetze["KlassenID"]);
        }
    }
}
