// The game's PirateEquip class: one owned weapon (or passive item holder) in Equips.ITEMS.
using System.Collections.Generic;

public class PirateEquip
{
    public float DAMAGE;
    public float DELAY;
    public float DELAY_DAMAGE;
    public float KNOK;
    public float RANGE;
    public float PRICE;
    public int SKIN;
    public int passive;
    public int upgradelevel;
    public int ammo_max;
    public int ammo;
    public string WEAPON_NAME = string.Empty;
    public List<WeaponBoost> Boost = new List<WeaponBoost>();
}
