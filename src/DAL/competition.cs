using System;
namespace WM_SportQuantum.DAL
{
    /// <summary>
    /// Plain data holder; all properties are unvalidated and may be null.
    /// </summary>
    public class competition
    {
        public String name1 { set; get; }


        public String name2 { set; get; }

        public String location { set; get; }

        // MeytonKZ of the Wettkampf table, or else the label taken from the file name
        public String competitionlabel { set; get; }
    }
}
