// The game's WeaponTemplate record: one weapon of the catalogue (Equips.Weapons, Equips.RangedWeapons).
using UnityEngine;

[System.Serializable]
public class WeaponTemplate
{
    public string TAG = string.Empty;
    public int[] textures;
    // [0] the starting value, [1] the value at upgrade level 7.
    public float[] DELAY;
    public float[] DAMAGE;
    public float[] KNOK;
    public float[] RANGE;
    public int[] AMMO;
    public float DELAY_DAMAGE;
    public int COST;
    public bool projectiled;
    public WeaponBoost[] Boost;
}
