/*
 * Holds one cash entry that ImportErgebnisse fills and passes to DataAccess.SaveKasseEingang.
 */
using System;

namespace WM_SportQuantum
{
    class EntityKasseEingang
    {
        public int Id { get; set; }
        public string Startnummer { get; set; }
        /// <summary>
        /// True when KasseVerbuchen is 1, false for other positive values.
        /// </summary>
        public Boolean Offen { get; set; }
        /// <summary>
        /// Nullable; takes the parsed fee amount.
        /// </summary>
        public Decimal? Betrag { get; set; }
        public string Verwendungszweck { get; set; }
        public DateTime DatumEingang { get; set; }
        public int KasseId { get; set; }
        public int MannId { get; set; }
        public int VereinId { get; set; }
        public string Gruppe { get; set; }
        public string Anmerkungen { get; set; }
        public int VereinIDBasis { get; set; }        
        public int MannIDBasis { get; set; }
        public bool Vorauszahlung { get; set; }
        public EntityKasseEingang()
        {                    
        }
    }
}
