// The game's IslandTile record: a group of island prefabs, its TAG picking the generator.
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class IslandTile
{
    public string TAG = string.Empty;
    public List<GameObject> Prefab = new List<GameObject>();
}
