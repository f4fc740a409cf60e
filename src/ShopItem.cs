using UnityEngine;

/// <summary>
/// One row of the ShopSystem list: its texts and the BUY button the click is tested against. The
/// row's name carries the index the click handler parses.
/// </summary>
public class ShopItem : MonoBehaviour
{
    public UILabel INFO;
    public UILabel PRICE;
    public UILabel DESC1;
    public UILabel DESC2;
    public GameObject BUY;
}
