// Stand-in for the A* Pathfinding Project's Seeker: searches a path on the grid graphs and calls back with it.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public class Seeker : MonoBehaviour
    {
        // A* from the walkable node nearest start to the walkable node nearest end. The search runs at
        // once and the callback gets the path; error when either end has no node or they are not connected.
        public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
        {
            Path p = new Path();
            GraphNode from = AstarPath.active.GetNearest(start, NNConstraint.Default).node;
            GraphNode to = AstarPath.active.GetNearest(end, NNConstraint.Default).node;
            if (from == null || to == null || !PathUtilities.IsPathPossible(from, to))
                p.error = true;
            else
                Search(from, to, p.path);
            foreach (GraphNode n in p.path)
                p.vectorPath.Add(n.position);
            if (callback != null)
                callback(p);
            return p;
        }

        static void Search(GraphNode from, GraphNode to, List<GraphNode> result)
        {
            Dictionary<GraphNode, float> cost = new Dictionary<GraphNode, float>();
            Dictionary<GraphNode, GraphNode> cameFrom = new Dictionary<GraphNode, GraphNode>();
            HashSet<GraphNode> closed = new HashSet<GraphNode>();
            PriorityQueue<GraphNode, float> open = new PriorityQueue<GraphNode, float>();
            cost[from] = 0f;
            open.Enqueue(from, Vector3.Distance(from.position, to.position));
            while (open.Count > 0)
            {
                GraphNode n = open.Dequeue();
                if (n == to)
                    break;
                if (!closed.Add(n))
                    continue;
                foreach (GraphNode m in n.graph.Neighbours(n))
                {
                    float c = cost[n] + Vector3.Distance(n.position, m.position);
                    float old;
                    if (closed.Contains(m) || (cost.TryGetValue(m, out old) && old <= c))
                        continue;
                    cost[m] = c;
                    cameFrom[m] = n;
                    open.Enqueue(m, c + Vector3.Distance(m.position, to.position));
                }
            }
            for (GraphNode n = to; n != null; n = cameFrom.ContainsKey(n) ? cameFrom[n] : null)
                result.Insert(0, n);
        }
    }
}
