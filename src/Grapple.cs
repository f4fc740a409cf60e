/*
 * Animates one grappling line. Start builds a straight QuickRope2 from a point 0.75 below the
 * spawn position to the hook. Each frame the rope end follows the hook, and once a second the
 * first joint is re-anchored onto ground found by downward raycasts. The collider stays off for
 * the first 0.25 seconds. The first Update starts KillOf, which removes the grapple from
 * Engine.Grapples, fades the line and tile, and destroys everything.
 */
using UnityEngine;

public class Grapple : MonoBehaviour
{
    internal bool tarzanlike;
    internal GameObject dragwith;
    public Vector3 START;
    public Quaternion ROT;
    internal bool TO_OUR_SHIP;
    private LineRenderer liner;
    private AnimateTiledTexture tile;
    public QuickRope2 rope;
    private float colliderdis;
    private float creation;
    internal float delay;
    private bool last = true;
    internal bool killoffgrapple;

    public Grapple()
    {
    }
    
    private void Start()
    {
        // START is captured once, so the anchor search keeps scanning around the spawn point even
        // while the hook moves.
        this.START = this.transform.position + new Vector3(0.0f, -0.75f, 0.0f);
        this.ROT = this.transform.rotation;
        this.colliderdis = Time.time + 0.25f;
        this.last = false;
        this.rope = QuickRope2.Create(this.START, this.transform.position, BasicRopeTypes.Line);
        this.rope.enablePhysics = false;
        this.rope.enableRopeController = false;
        this.rope.dampening = 1f;
        this.rope.maxRopeLength = 10f;
        this.rope.ApplyRopeSettings();
        this.tile = this.GetComponentInChildren<AnimateTiledTexture>();
        this.liner = this.rope.GetComponent<LineRenderer>();
        this.liner.SetWidth(0.07f, 0.07f);
    }
    
    private void Update()
    {
        if (this.collider != null)
        {
            if (this.colliderdis > Time.time)
                this.collider.enabled = false;
            else
                this.collider.enabled = true;
        }
        this.rope.ropeEnd.transform.position = this.transform.position;
        if (this.delay < Time.time)
        {
            this.delay = Time.time + 1f;
            // Casts eight rays, 200 units downward from 100 above START, at x offsets from -0.4 to
            // 0.3. A block-layer hit sets the anchor and stops the scan. A village-layer hit sets
            // the anchor but lets later rays override it.
            for (int index = -4; index < 4; ++index)
            {
                RaycastHit hitInfo;
                if (Physics.Raycast(this.START + new Vector3(index / 10f, 100f, 0.0f), -Vector3.up, out hitInfo, 200f, Engine.instance.blocklayermask))
                {
                    this.rope.Joints[0].transform.position = hitInfo.point + new Vector3(0.0f, -0.2f, 0.0f);
                    break;
                }
                if (Physics.Raycast(this.START + new Vector3(index / 10f, 100f, 0.0f), -Vector3.up, out hitInfo, 200f, Engine.instance.villagelayermask))
                    this.rope.Joints[0].transform.position = hitInfo.point + new Vector3(0.0f, -0.2f, 0.0f);
            }
        }
        // The flag ensures KillOf is started only once per grapple.
        if (this.killoffgrapple)
            return;
        this.killoffgrapple = true;
        this.StartCoroutine(this.KillOf(false));
    }
    
    /// <summary>
    /// With instant false, it waits 2.5 seconds, leaves Engine.Grapples, and fades alpha by 0.025
    /// every 0.05 seconds (40 steps, about 2 seconds). With instant true, it skips the list removal
    /// and the fade and destroys at once.
    /// </summary>
    internal System.Collections.IEnumerator KillOf(bool instant)
    {
        if (!instant)
        {
            yield return new WaitForSeconds(2.5f);
            Engine.instance.Grapples.Remove(this);
        }
        float alpha = 1f;
        while (alpha > 0f && !instant)
        {
            yield return new WaitForSeconds(0.05f);
            alpha -= 0.025f;
            this.liner.material.SetColor("_TintColor", new Color(0.0f, 0.0f, 0.0f, alpha));
            this.tile.renderer.material.SetColor("_TintColor", new Color(1f, 1f, 1f, alpha));
        }
        this.rope.ClearJointObjects();
        Object.Destroy(this.rope.gameObject);
        Object.Destroy(this.rope.ropeEnd);
        Object.Destroy(this.rope);
        Object.Destroy(this.gameObject);
        Object.Destroy(this);
    }
}
