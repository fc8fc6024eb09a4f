/*
 * Holds one series record for the SCHUSSSERIEN table: a shooter's identifiers, the series score,
 * and the text and coordinate fields of the series. An instance starts from a shooter row.
 * DataAccess.SaveSerie writes it as a row and then clears part of it, so one object can hold
 * several series in turn. Every field is a value type or a string, which makes Clone an
 * independent copy.
 */
using System;
using System.Data;
using System.Xml.Serialization;

namespace WM_SportQuantum.Model
{
    class EntitySchussSerien
    {
        public static readonly string TABELLEN_NAME = "SCHUSSSERIEN";

        /// <summary>
        /// Upper-case column names of that table. A DataTable lookup by name falls back to a
        /// case-insensitive match when exactly one column fits, so these names also find the
        /// mixed-case columns that SaveSerie writes.
        /// </summary>
        public static readonly string COLUMN_ANZ = "ANZ";
        public static readonly string COLUMN_ANZ10ER9ERWERTUNG = "ANZ10ER9ERWERTUNG";
        public static readonly string COLUMN_BESTERTEILER = "BESTERTEILER";
        public static readonly string COLUMN_BETRAG = "BETRAG";
        public static readonly string COLUMN_BMANUELL = "BMANUELL";
        public static readonly string COLUMN_DATUM = "DATUM";
        public static readonly string COLUMN_DISZIID = "DISZIID";
        public static readonly string COLUMN_EINZELFOLGE = "EINZELFOLGE";
        public static readonly string COLUMN_EINZELFOLGE2 = "EINZELFOLGE2";
        public static readonly string COLUMN_EINZELFOLGERADIUS = "EINZELFOLGERADIUS";
        public static readonly string COLUMN_EINZELFOLGETEILER = "EINZELFOLGETEILER";
        public static readonly string COLUMN_ERGEBNIS = "ERGEBNIS";
        public static readonly string COLUMN_FOLGE = "FOLGE";
        public static readonly string COLUMN_ID = "ID";
        public static readonly string COLUMN_INNEN10ERWERTUNG = "INNEN10ERWERTUNG";
        public static readonly string COLUMN_KLASSENID = "KLASSENID";
        public static readonly string COLUMN_LETZTEREINZELSCHUSSWERTUNG = "LETZTEREINZELSCHUSSWERTUNG";
        public static readonly string COLUMN_LETZTERTEILER = "LETZTERTEILER";
        public static readonly string COLUMN_MANNID = "MANNID";
        public static readonly string COLUMN_MEYTONTARGETID = "MEYTONTARGETID";
        public static readonly string COLUMN_ORIGINALERGEBNIS = "ORIGINALERGEBNIS";
        public static readonly string COLUMN_SCHEIBENNUMMERN = "SCHEIBENNUMMERN";
        public static readonly string COLUMN_SERIEXY = "SERIEXY";
        public static readonly string COLUMN_SIUSCLUBTARGETID = "SIUSCLUBTARGETID";
        public static readonly string COLUMN_SPLITID = "SPLITID";
        public static readonly string COLUMN_SPO_ID = "SPO_ID";
        public static readonly string COLUMN_SPOWERTUNG = "SPOWERTUNG";
        public static readonly string COLUMN_STARTNUMMER = "STARTNUMMER";
        public static readonly string COLUMN_VORMANNID = "VORMANNID";
        public static readonly string COLUMN_WTYP = "WTYP";

        /// <summary>
        /// Backing fields stay at their type defaults until set: null for strings, zero for numbers
        /// and DateTime.MinValue for _Datum. They are protected, so subclasses can reach them
        /// without going through the properties.
        /// </summary>
        protected string _Anz;
        protected string _Anz10er9erWertung;
        protected double _BesterTeiler;
        protected double _Betrag;
        protected Int16 _bManuell;
        protected DateTime _Datum;
        protected Int32 _DisziID;
        protected string _Einzelfolge;
        protected string _Einzelfolge2;
        protected string _EinzelfolgeRadius;
        protected string _EinzelfolgeTeiler;
        protected double _Ergebnis;
        protected string _Folge;
        protected Int32 _id;
        protected string _Innen10erWertung;
        protected Int32 _KlassenID;
        protected string _LetzterEinzelschussWertung;
        protected double _LetzterTeiler;
        protected Int32 _MannId;
        protected string _MeytonTargetID;
        protected double _OriginalErgebnis;
        protected string _ScheibenNummern;
        protected string _SerieXY;
        protected string _SiusclubTargetID;
        protected Int32 _SplitID;
        protected double _SPO_ID;
        protected string _SPOWertung;
        protected string _Startnummer;
        protected Int32 _VorMannId;
        protected string _WTyp;

        /// <summary>
        /// Takes only the start number, MannId and KlassenID from a shooter row, and every other
        /// field keeps its default. Startnummer is read with ToString, so a DBNull value becomes an
        /// empty string. A null VereinsID or KlassenID leaves that id at 0. A row without one of
        /// these three columns makes the lookup throw.
        /// </summary>
        public EntitySchussSerien(DataRow wmshotSchuetze)
        {
            Startnummer = wmshotSchuetze["Startnummer"].ToString();
            // MannId comes from the VereinsID column, and Convert.ToInt32 throws if that value is
            // not numeric.
            if (!wmshotSchuetze.IsNull("VereinsID")) MannId = Convert.ToInt32(wmshotSchuetze["VereinsID"]);
            if (!wmshotSchuetze.IsNull("KlassenID")) KlassenID = Convert.ToInt32(wmshotSchuetze["KlassenID"]);
        }

        /// <summary>
        /// SaveSerie does not clear this, so it carries over into the next series unless it is set
        /// again.
        /// </summary>
        [XmlElement(ElementName = " Anz")]
        public string Anz
        {
            get { return _Anz; }
            set { _Anz = value; }
        }

        [XmlElement(ElementName = " Anz10er9erWertung")]
        public string Anz10er9erWertung
        {
            get { return _Anz10er9erWertung; }
            set { _Anz10er9erWertung = value; }
        }

        /// <summary>
        /// Starts at 0 from the constructor, but SaveSerie resets it to 9999 after each stored
        /// series, so later series start from 9999.
        /// </summary>
        [XmlElement(ElementName = " BesterTeiler")]
        public double BesterTeiler
        {
            get { return _BesterTeiler; }
            set { _BesterTeiler = value; }
        }

        /// <summary>
        /// Betrag, bManuell, ScheibenNummern, SplitID and SPO_ID are not among the columns
        /// SaveSerie fills.
        /// </summary>
        [XmlElement(ElementName = " Betrag")]
        public double Betrag
        {
            get { return _Betrag; }
            set { _Betrag = value; }
        }

        [XmlElement(ElementName = " bManuell")]
        public Int16 bManuell
        {
            get { return _bManuell; }
            set { _bManuell = value; }
        }

        /// <summary>
        /// SaveSerie also keeps this across calls.
        /// </summary>
        [XmlElement(ElementName = " Datum")]
        public DateTime Datum
        {
            get { return _Datum; }
            set { _Datum = value; }
        }

        [XmlElement(ElementName = " DisziID")]
        public Int32 DisziID
        {
            get { return _DisziID; }
            set { _DisziID = value; }
        }

        [XmlElement(ElementName = " Einzelfolge")]
        public string Einzelfolge
        {
            get { return _Einzelfolge; }
            set { _Einzelfolge = value; }
        }

        [XmlElement(ElementName = " Einzelfolge2")]
        public string Einzelfolge2
        {
            get { return _Einzelfolge2; }
            set { _Einzelfolge2 = value; }
        }

        /// <summary>
        /// SaveSerie writes an empty string for this column instead of this value, and it does the
        /// same for SPOWertung and Anz10er9erWertung.
        /// </summary>
        [XmlElement(ElementName = " EinzelfolgeRadius")]
        public string EinzelfolgeRadius
        {
            get { return _EinzelfolgeRadius; }
            set { _EinzelfolgeRadius = value; }
        }

        [XmlElement(ElementName = " EinzelfolgeTeiler")]
        public string EinzelfolgeTeiler
        {
            get { return _EinzelfolgeTeiler; }
            set { _EinzelfolgeTeiler = value; }
        }

        /// <summary>
        /// SaveSerie copies this into both Ergebnis and OriginalErgebnis of the stored row, then
        /// sets it back to 0.
        /// </summary>
        [XmlElement(ElementName = " Ergebnis")]
        public double Ergebnis
        {
            get { return _Ergebnis; }
            set { _Ergebnis = value; }
        }

        [XmlElement(ElementName = " Folge")]
        public string Folge
        {
            get { return _Folge; }
            set { _Folge = value; }
        }

        /// <summary>
        /// SaveSerie does not write this.
        /// </summary>
        [XmlElement(ElementName = " id")]
        public Int32 id
        {
            get { return _id; }
            set { _id = value; }
        }

        [XmlElement(ElementName = " Innen10erWertung")]
        public string Innen10erWertung
        {
            get { return _Innen10erWertung; }
            set { _Innen10erWertung = value; }
        }

        [XmlElement(ElementName = " KlassenID")]
        public Int32 KlassenID
        {
            get { return _KlassenID; }
            set { _KlassenID = value; }
        }

        [XmlElement(ElementName = " LetzterEinzelschussWertung")]
        public string LetzterEinzelschussWertung
        {
            get { return _LetzterEinzelschussWertung; }
            set { _LetzterEinzelschussWertung = value; }
        }

        /// <summary>
        /// Reset to 9999 together with BesterTeiler.
        /// </summary>
        [XmlElement(ElementName = " LetzterTeiler")]
        public double LetzterTeiler
        {
            get { return _LetzterTeiler; }
            set { _LetzterTeiler = value; }
        }
        
        [XmlElement(ElementName = " MannId")]
        public Int32 MannId
        {
            get { return _MannId; }
            set { _MannId = value; }
        }

        [XmlElement(ElementName = " MeytonTargetID")]
        public string MeytonTargetID
        {
            get { return _MeytonTargetID; }
            set { _MeytonTargetID = value; }
        }

        /// <summary>
        /// SaveSerie does not read this property, because the stored OriginalErgebnis comes from
        /// Ergebnis.
        /// </summary>
        [XmlElement(ElementName = " OriginalErgebnis")]
        public double OriginalErgebnis
        {
            get { return _OriginalErgebnis; }
            set { _OriginalErgebnis = value; }
        }

        [XmlElement(ElementName = " ScheibenNummern")]
        public string ScheibenNummern
        {
            get { return _ScheibenNummern; }
            set { _ScheibenNummern = value; }
        }

        [XmlElement(ElementName = " SerieXY")]
        public string SerieXY
        {
            get { return _SerieXY; }
            set { _SerieXY = value; }
        }

        [XmlElement(ElementName = " SiusclubTargetID")]
        public string SiusclubTargetID
        {
            get { return _SiusclubTargetID; }
            set { _SiusclubTargetID = value; }
        }

        [XmlElement(ElementName = " SplitID")]
        public Int32 SplitID
        {
            get { return _SplitID; }
            set { _SplitID = value; }
        }

        [XmlElement(ElementName = " SPO_ID")]
        public double SPO_ID
        {
            get { return _SPO_ID; }
            set { _SPO_ID = value; }
        }

        [XmlElement(ElementName = " SPOWertung")]
        public string SPOWertung
        {
            get { return _SPOWertung; }
            set { _SPOWertung = value; }
        }

        [XmlElement(ElementName = " Startnummer")]
        public string Startnummer
        {
            get { return _Startnummer; }
            set { _Startnummer = value; }
        }

        /// <summary>
        /// SaveSerie ignores this as well and always stores 0 for VorMannID.
        /// </summary>
        [XmlElement(ElementName = " VorMannId")]
        public Int32 VorMannId
        {
            get { return _VorMannId; }
            set { _VorMannId = value; }
        }

        [XmlElement(ElementName = " WTyp")]
        public string WTyp
        {
            get { return _WTyp; }
            set { _WTyp = value; }
        }

        /// <summary>
        /// MemberwiseClone copies every field. Since all fields are value types or strings, changes
        /// to the copy, such as the resets done by SaveSerie, leave the original unchanged. It
        /// returns Object, so callers have to cast the result back.
        /// </summary>
        public Object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
