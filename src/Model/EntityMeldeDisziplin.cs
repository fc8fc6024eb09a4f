/*
 * Holds one row of the MELDEDISZIPLIN table as a plain data object. The static string constants
 * give the table name and its column names. Each column has a protected backing field exposed
 * through a read/write property carrying an XML element name for serialization. Clone gives a
 * field-by-field copy.
 */
using System.Xml.Serialization;

namespace WM_SportQuantum.Model
{
    internal class EntityMeldeDisziplin
    {
        /// <summary>
        /// The column names are strings matching the properties one-to-one, so code that reads or
        /// writes the table can refer to columns by constant rather than by literal.
        /// </summary>
        public static readonly string COLUMN_ANZEIGEN = "ANZEIGEN";
        public static readonly string COLUMN_ID = "ID";
        public static readonly string COLUMN_MELDEDISZIPLIN = "MELDEDISZIPLIN";
        public static readonly string COLUMN_MELDEKZ = "MELDEKZ";
        public static readonly string COLUMN_SCHEIBENKZ = "SCHEIBENKZ";
        public static readonly string COLUMN_TEILERFAKTORESA = "TEILERFAKTORESA";
        public static readonly string COLUMN_VORBELEGEN = "VORBELEGEN";
        public static readonly string TABELLEN_NAME = "MELDEDISZIPLIN";

        /// <summary>
        /// The fields are protected, so derived classes can read and set them without going through
        /// the properties.
        /// </summary>
        protected System.DateTime _Anzeigen;
        protected int _ID;
        protected string _MeldeDisziplin;
        protected string _MeldeKZ;
        protected string _ScheibenKZ;
        protected double _TeilerfaktorESA;
        protected System.DateTime _Vorbelegen;

        [XmlElement(ElementName = " Anzeigen")]
        public System.DateTime Anzeigen
        {
            get { return this._Anzeigen; }
            set { this._Anzeigen = value; }
        }

        [XmlElement(ElementName = " ID")]
        public int ID
        {
            get { return this._ID; }
            set { this._ID = value; }
        }

        [XmlElement(ElementName = " MeldeDisziplin")]
        public string MeldeDisziplin
        {
            get { return this._MeldeDisziplin; }
            set { this._MeldeDisziplin = value; }
        }

        [XmlElement(ElementName = " MeldeKZ")]
        public string MeldeKZ
        {
            get { return this._MeldeKZ; }
            set { this._MeldeKZ = value; }
        }

        [XmlElement(ElementName = " ScheibenKZ")]
        public string ScheibenKZ
        {
            get { return this._ScheibenKZ; }
            set { this._ScheibenKZ = value; }
        }

        [XmlElement(ElementName = " TeilerfaktorESA")]
        public double TeilerfaktorESA
        {
            get { return this._TeilerfaktorESA; }
            set { this._TeilerfaktorESA = value; }
        }

        [XmlElement(ElementName = " Vorbelegen")]
        public System.DateTime Vorbelegen
        {
            get { return this._Vorbelegen; }
            set { this._Vorbelegen = value; }
        }

        /// <summary>
        /// MemberwiseClone copies every field, and all fields are value types or immutable strings,
        /// so later changes to the copy never reach the original. The result is typed object and
        /// must be cast.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
