// The game's WeaponBoost record: a weapon's special effect, named by index, with its chance in 100 and its value.
[System.Serializable]
public class WeaponBoost
{
    public string index = string.Empty;
    public int chance;
    public int chance_upgrade;
    public int data;
    public int data_upgrade;
}
