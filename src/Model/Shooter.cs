/*
 * Plain data for one registered shooter: start number, name, sport pass id, gender, birthday, age
 * group, club, team, and the weapons listed for them.
 */
using System.Collections.Generic;

namespace WM_SportQuantum.Model
{
    public class Shooter
    {
        public string startnumber { get; set; }
        public string lastname { get; set; }
        public string firstname { get; set; }
        public string sportpassid { get; set; }
        public string gender { get; set; }
        public string birthday { get; set; }
        public string ageGroupName { get; set; }
        public string club { get; set; }
        public string team { get; set; }
        public List<Weapon> weapons { get; set; }
    }
}
