using UnityEngine;

/// <summary>
/// Sits on a shop action tile (tag "shop_action"): data is the shop's stock string the island
/// generator gives it, open tells whether its shop is open (Engine.Opens, ShopSystem.Opens).
/// The tile is the button above the shopkeeper: a left click on it opens the ShopSystem list with
/// this stock, another click closes it.
/// </summary>
public class ShopActivator : MonoBehaviour
{
    public string data;
    public bool open;

    void Update()
    {
        // Engine.collidedobject is what the pointer is over this frame.
        if (Simulation.instance.menu || !Input.GetMouseButtonDown(0) || Engine.instance.collidedobject != gameObject)
            return;

        // One shop is open at a time: the list shows one stock.
        bool opening = !open;
        for (int i = 0; i < Engine.instance.shop_activators.Count; i++)
        {
            Engine.instance.shop_activators[i].open = false;
        }
        open = opening;
        if (open)
            ShopSystem.instance.OpenShop(data);
        // Shrunk rather than disabled while closed, as Simulation does with the town shop panel.
        ShopSystem.instance.transform.localScale = open ? Vector3.one : new Vector3(0.001f, 0.001f, 0.001f);
    }
}
