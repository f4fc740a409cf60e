using UnityEngine;

/// <summary>
/// Destroys its object del seconds after it starts. With manual set, the caller gives the time
/// itself in del2 (Time.time plus the delay).
/// </summary>
public class DestroyAfterSomeTime : MonoBehaviour
{
    // The collected drops of Simulation.CollectDroppedItem shrink over 0.6 s and are then gone.
    public float del = 0.6f;
    public bool manual;
    public float del2;

    private void Start()
    {
        if (!manual)
        {
            del2 = Time.time + del;
        }
    }

    private void Update()
    {
        if (del2 <= Time.time)
        {
            Object.Destroy(gameObject);
        }
    }
}
