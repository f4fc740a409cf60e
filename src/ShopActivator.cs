using UnityEngine;

/// <summary>
/// Sits on a shop action tile (tag "shop_action"): data is the shop's stock string the island
/// generator gives it, open tells whether its shop is open (Engine.Opens, ShopSystem.Opens).
/// </summary>
public class ShopActivator : MonoBehaviour
{
    public string data;
    public bool open;
}
