/*
 * Plain data for one shot: its number, time, x/y position, divider text, decimal and ring scores,
 * and an innerten flag.
 */
using System;

namespace WM_SportQuantum.Model
{
    public class Hit
    {
        public int shotnumber { get; set; }
        public bool innerten {  get; set; }
        public DateTime datetime { get; set; }
        public float x { get; set; }
        public float y { get; set; }
        public string divider { get; set; }
        public float decimalscore { get; set; }
        public int ringscore { get; set; }    
    }
}
