/*
 * Links a start number to one weapon by its key, name and weapon text.
 */
namespace WM_SportQuantum.Model
{
    public class WeaponRegistration
    {
        public string startnumber { get; set; }
        public string weaponkey {  get; set; }
        public string weaponname { get; set; }
        public string weapon { get; set; }
    }
}
