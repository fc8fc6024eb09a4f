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

        //竞赛信息标签
        public String competitionlabel { set; get; }
    }
}
