using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The distant wildlife of the place: on each arrival the previous animals are removed and one to
/// three new ones are made from the island or sea list, spread along x around our ship, at the
/// height and depth their prefab has in the background.
/// </summary>
public class Wild : MonoBehaviour
{
    public static Wild instance;

    public List<GameObject> IslandWilds = new List<GameObject>();
    public List<GameObject> SeaWilds = new List<GameObject>();
    public List<GameObject> SpawnedWilds = new List<GameObject>();

    private void Awake()
    {
        instance = this;
    }

    public void SpawnNewDistant(bool island)
    {
        for (int i = 0; i < SpawnedWilds.Count; i++)
        {
            if (SpawnedWilds[i] != null)
            {
                Object.Destroy(SpawnedWilds[i]);
            }
        }
        SpawnedWilds.Clear();

        List<GameObject> kinds = island ? IslandWilds : SeaWilds;
        if (kinds.Count == 0)
        {
            return;
        }

        float centre = Engine.instance.OurShip.transform.position.x;
        int count = Random.Range(1, 4);
        for (int i = 0; i < count; i++)
        {
            GameObject kind = kinds[Random.Range(0, kinds.Count)];
            GameObject wild = Object.Instantiate(kind) as GameObject;
            wild.transform.position = new Vector3(centre + Random.Range(-20f, 20f), kind.transform.position.y, kind.transform.position.z);
            SpawnedWilds.Add(wild);
        }
    }
}
