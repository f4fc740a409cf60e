// The game's WeaponProgression record: when a catalogue entry becomes available (by level or combined crew level).
[System.Serializable]
public class WeaponProgression
{
    public int LV_REQUIRED;
    public int COMBINED_LV_REQUIRED;
    public int WEAPON_ID;
    public string TAG = string.Empty;
}
