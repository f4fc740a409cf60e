// Stand-in for the A* Pathfinding Project's AstarPath: the scene's pathfinding object, holding its grid graphs.
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

public class AstarPath : MonoBehaviour
{
    public static AstarPath active;

    // The scene's grid graphs; the host adds them with their settings (see GridGraph).
    public List<GridGraph> graphs = new List<GridGraph>();

    private void Awake()
    {
        active = this;
    }

    // The library scans its graphs on startup.
    private void Start()
    {
        Scan();
    }

    // Rebuilds every graph from the colliders now in the scene; area ids run on across graphs.
    public void Scan()
    {
        int lastArea = 0;
        foreach (GridGraph g in graphs)
            g.Scan(ref lastArea);
    }

    // The nearest node of any graph, walkable or not.
    public NNInfo GetNearest(Vector3 position)
    {
        return GetNearest(position, null);
    }

    public NNInfo GetNearest(Vector3 position, NNConstraint constraint)
    {
        GraphNode best = null;
        float bestDistance = float.PositiveInfinity;
        foreach (GridGraph g in graphs)
        {
            float d;
            GraphNode n = g.GetNearest(position, constraint, out d);
            if (n != null && d < bestDistance)
            {
                best = n;
                bestDistance = d;
            }
        }
        return new NNInfo(best);
    }
}
