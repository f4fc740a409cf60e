using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The widgets of a hover or tactical overlay. Life, Hunger and Morale are bars scaled on x (their
/// label or sprite is read from the same object); Nimi is the name or value text; Icons are the
/// map overlay's icon row.
/// </summary>
public class Overlay : MonoBehaviour
{
    public GameObject Life;
    public GameObject Hunger;
    public GameObject Morale;
    public UILabel Nimi;
    public List<UISprite> Icons = new List<UISprite>();
}
