// The game's Effects record: one effect prefab of Engine's effect lists.
using UnityEngine;

[System.Serializable]
public class Effects
{
    public GameObject Effect;
}
