using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The fishing hook cast by Simulation_Fishing. When it reaches the water (below y -7, as for
/// creatures) the fisher pi catches one tile of a kind marked FISHING into our inventory, and the
/// hook is gone.
/// </summary>
public class CatchFish : MonoBehaviour
{
    public Pirate pi;

    private void Update()
    {
        if (transform.position.y >= -7f)
        {
            return;
        }

        // Only our crew's catch goes to our inventory.
        if (pi.STATS.TEAM == 0)
        {
            List<int> catches = new List<int>();
            for (int i = 0; i < Engine.instance.Tiles.Count; i++)
            {
                if (Engine.instance.Tiles[i].FISHING)
                {
                    catches.Add(i);
                }
            }

            if (catches.Count > 0)
            {
                int tile = catches[Random.Range(0, catches.Count)];
                Engine.instance.AddTileFromInventory(tile, 1);
                Simulation.instance.AddAccuire("[ffff66]" + pi.name + "[-] +[ff7777]1[-] " + Engine.instance.Tiles[tile].NAME);
            }
        }

        Object.Destroy(gameObject);
    }
}
