using UnityEngine;

/// <summary>
/// The thrown weapon spawned by ShipData.SpawnProjectile. Its name is weapon_dmg_knok_team; the
/// first creature of another team it hits is knocked back and takes dmg through
/// ShipData.TakeDamage, and the projectile is gone.
/// </summary>
public class ProjectileCollider : MonoBehaviour
{
    public bool rotate;
    private bool hit;

    private void Update()
    {
        if (rotate)
        {
            transform.eulerAngles += new Vector3(0f, 0f, -720f * Time.deltaTime);
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        Hit(collision.gameObject);
    }

    private void OnTriggerEnter(Collider other)
    {
        Hit(other.gameObject);
    }

    private void Hit(GameObject other)
    {
        if (hit)
        {
            return;
        }

        // The weapon name may itself hold '_', so the numbers are read from the end.
        string[] parts = name.Split('_');
        int dmg = int.Parse(parts[parts.Length - 3]);
        int knok = int.Parse(parts[parts.Length - 2]);
        int team = int.Parse(parts[parts.Length - 1]);

        ShipData ship = Engine.instance.OurShipDATA;
        for (int i = 0; i < ship.Crew.size; i++)
        {
            Pirate victim = ship.Crew[i];
            if (victim.prefab == other && victim.STATS.TEAM != team)
            {
                hit = true;
                // Knockback as in the melee hit: away from the projectile, a little upward.
                if (!Engine.instance.Pirates[victim.prefab_index].immobile)
                {
                    float side = Mathf.Sign(victim.prefab.transform.position.x - transform.position.x);
                    victim.prefab.rigidbody.AddForce(new Vector3(side, 0.5f, 0f) * knok / 60f, ForceMode.Impulse);
                }
                ship.TakeDamage(victim, dmg, false);
                Object.Destroy(gameObject);
                return;
            }
        }
    }
}
