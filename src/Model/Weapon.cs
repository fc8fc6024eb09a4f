/*
 * Wraps a single weapon string for a shooter's weapon list.
 */
namespace WM_SportQuantum.Model
{
    public class Weapon
    {
        public string weapon {  get; set; }
    }
}
