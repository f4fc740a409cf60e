// Stand-in for the A* Pathfinding Project's GraphNode: one cell of a grid graph.
using UnityEngine;

namespace Pathfinding
{
    public class GraphNode
    {
        public bool walkable;
        public Vector3 position;
        // Connected-area id from the last scan: nodes reachable from each other share it; 0 = not walkable.
        public int area;
        internal GridGraph graph;
        internal int x;
        internal int y;
    }
}
