using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tells whether the creature touches a ladder tile. Ladder tiles are triggers on layer 12
/// (Engine.ConstructTile, ShipLibrary.ProcessTile). onladderdelay is the time until which the
/// creature counts as just off a ladder, so Pirate does not hop there.
/// </summary>
public class PirateLadderLogic : MonoBehaviour
{
    public bool onladder;
    public float onladderdelay;

    private List<Collider> ladders = new List<Collider>();

    private void Update()
    {
        // A ladder stays touched while its box overlaps ours; destroyed ones are dropped.
        for (int i = ladders.Count - 1; i >= 0; i--)
        {
            if (ladders[i] == null || !collider.bounds.Intersects(ladders[i].bounds))
            {
                ladders.RemoveAt(i);
            }
        }

        if (onladder && ladders.Count == 0)
        {
            onladderdelay = Time.time + 0.5f;
        }
        onladder = ladders.Count > 0;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == 12 && !ladders.Contains(other))
        {
            ladders.Add(other);
            onladder = true;
        }
    }
}
