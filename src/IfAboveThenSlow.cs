/*
 * Drives a sinking body. Start pins it to z = -10. Below y = -7.5 it counts as in water: drag 10,
 * one splash effect and sound, then bubbles every 0.5 seconds. Above that line it uses the public
 * drag value. Once below y = -30 it destroys itself. An object named "dead body" gets an impact
 * sound, hit effect and camera shake on its first collision.
 */
using UnityEngine;

public class IfAboveThenSlow : MonoBehaviour
{
    private float bubbledelay;
    private bool done;
    public float drag = 2f;
    private bool hitted;
    
    public IfAboveThenSlow()
    {
    }

    private void Start()
    {
        this.transform.position = new 
            Vector3(
                this.transform.position.x, 
                this.transform.position.y, 
                -10f
            );
    }
    
    private void Update()
    {
        if (this.rigidbody != null)
        {
            this.rigidbody.AddForce(Vector3.zero);
            if (this.transform.position.y < -7.5f)
            {
                this.rigidbody.drag = 10f;
                // The done flag is never reset, so the splash plays only once even if the body
                // rises back above -7.5 and sinks again.
                if (!this.done)
                {
                    this.done = true;
                    Engine.instance.OtherEffect(this.transform.position, 6);
                    SFX.instance.PlaySound2("splash", false, Vector3.zero, Random.Range(0.8f, 1.4f));
                }
                if (this.bubbledelay < Time.time)
                {
                    this.bubbledelay = Time.time + 0.5f;
                    Engine.instance.OtherEffect(this.transform.position + new Vector3(0.0f, 0.0f, -2f), 8);
                }
            }
            else
                this.rigidbody.drag = this.drag;
        }
        if (this.transform.position.y >= -30f)
            return;
        Object.Destroy(this.gameObject);
        Object.Destroy(this);
    }
    
    private void OnCollisionEnter(Collision collision)
    {
        // Only an object named exactly "dead body" reacts, and the hitted flag limits it to its
        // first collision.
        if (!(this.name == "dead body") || this.hitted)
            return;
        SFX.instance.PlaySound2("impact", false, Vector3.zero, Random.Range(0.9f, 1.1f));
        this.rigidbody.AddForce(this.transform.right);
        Engine.instance.HitEffect(this.transform.position);
        Engine.instance.ShakeMainCamera(new Vector3(0.8f, 0.0f, 0.0f));
        this.hitted = true;
    }
}
