// Stand-in for the A* Pathfinding Project's Path: the result of one search.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public class Path
    {
        // Node positions from start to end; empty when the search failed.
        public List<Vector3> vectorPath = new List<Vector3>();
        public List<GraphNode> path = new List<GraphNode>();
        public bool error;
    }
}
