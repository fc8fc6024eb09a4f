/*
 * Bundles a list of shooters with competition names, location, label and a Version string into one
 * export unit.
 */
using System.Collections.Generic;

namespace WM_SportQuantum.Model
{
    public class ShooterExport
    {
        public List<Shooter> shooters { get; set; }
        public string name1 { get; set; }
        public string name2 { get; set; }
        public string location { get; set; }
        public string competitionlabel { get; set; }
        public string Version { get; set; }
    }
}
