using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tells whether the creature touches a ladder tile. Ladder tiles are triggers on layer 12
/// (Engine.ConstructTile, ShipLibrary.ProcessTile). onladderdelay is the time until which the
/// creature counts as just off a ladder, so Pirate does not hop there. On a ladder it does not fall.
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

    // A creature on a ladder holds on to it: it does not fall while it climbs.
    private void FixedUpdate()
    {
        if (onladder && rigidbody.velocity.y < 0f)
        {
            rigidbody.velocity = new Vector3(rigidbody.velocity.x, 0f, rigidbody.velocity.z);
        }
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
