// The game's Item class: one inventory stack of the ship ("tiles", "wep", "r wep", "passive").
public class Item
{
    public int index;
    public string category = string.Empty;
    public int amount;
}
