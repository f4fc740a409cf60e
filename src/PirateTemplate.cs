// The game's PirateTemplate record: one creature kind (Engine.Pirates), its prefab and base values.
using UnityEngine;

[System.Serializable]
public class PirateTemplate
{
    public string NAME = string.Empty;
    public GameObject PREFAB;
    // [0] to [1]: the range BASE_HP is rolled in.
    public int[] MAXHP;
    public Texture2D _TEXTURE;
    public bool animal;
    public bool immobile;
    public bool passive;
    public float base_speed;
}
