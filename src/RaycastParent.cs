/*
 * Reparents its object each frame to the parent of whatever block or village surface lies beneath
 * it, or detaches it when nothing does, so the object travels with that surface. When loot is set,
 * the first collision plays a random coin sound and clears the flag.
 */
using UnityEngine;

public class RaycastParent : MonoBehaviour
{
    private float del;
    public bool loot;

    private void Update()
    {
        if (del < Time.time)
        {
            RaycastHit hit;
            // Storing the current time lets the check pass again on the next frame, once Time.time
            // has moved on.
            del = Time.time;

            if (Physics.Raycast(transform.position + new Vector3(0f, 0.5f, 0f), -Vector3.up, out hit, float.PositiveInfinity, Engine.instance.blocklayermask)
                || Physics.Raycast(transform.position + new Vector3(0f, 0.5f, 0f), -Vector3.up, out hit, float.PositiveInfinity, Engine.instance.villagelayermask))
            {
                transform.parent = hit.collider.transform.parent;
            }
            else
            {
                transform.parent = null;
            }
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (loot)
        {
            // The int range excludes 3, so the sound is coin1 or coin2.
            SFX.instance.PlaySound2("coin" + Random.Range(1, 3), false, Vector3.zero, Random.Range(0.7f, 1.3f));
            loot = false;
        }
    }
}
