/*
 * Plain data for one shooter's result: personal and club details, discipline, weapon, the total in
 * result, and the individual shots.
 */
namespace WM_SportQuantum.Model
{
    public class SQResult
    {
        public string startnumber {  get; set; }
        public string club { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string birthday { get; set; }
        public string line { get; set; }
        public string gender { get; set; }
        public string ageGroupName { get; set; }
        public string team { get; set; }
        public string sportpassid { get; set; }
        public double result {  get; set; }
        public string discipline { get; set; }
        public string weapon { get; set; }
        /// <summary>
        /// One Hit for each shot, and null until assigned.
        /// </summary>
        public Hit[] hits { get; set; }
    }
}
