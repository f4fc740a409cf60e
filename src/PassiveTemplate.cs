// The game's PassiveTemplate record: one passive item of the catalogue (Equips.PassiveItems).
[System.Serializable]
public class PassiveTemplate
{
    public string TAG = string.Empty;
    public string INFO = string.Empty;
    public int price;
    public int texture;
    public int tp;
}
