// Stand-in for the A* Pathfinding Project's GridGraph: a grid of nodes in the x-y plane of the 2D game.
//
// The host sets these fields from the scene, then AstarPath.Scan() builds the nodes:
//   center          world position of the middle of the grid; the nodes lie at center.z
//   width, depth    number of nodes along x and along y
//   nodeSize        distance between neighbouring nodes; node (x, y) lies at
//                   center + ((x + 0.5 - width / 2) * nodeSize, (y + 0.5 - depth / 2) * nodeSize, 0)
//   groundMask      layers that carry walkers
//   obstacleMask    layers that block a node
//   probeDirection  where a node looks for ground: -Vector3.up on the side-view play field (creatures
//                   stand on decks and ground), Vector3.forward on the top-view world map (sea)
//   probeLength     how far that probe reaches
// A node is walkable when its probe hits ground within probeLength or the node lies inside a ground
// collider (a ladder), and it lies inside no obstacle collider. Everything of the 2D game lies flat in
// x and y, so "inside" means that a ray along z through the node's x and y hits the collider.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public class GridGraph
    {
        public Vector3 center;
        public int width;
        public int depth;
        public float nodeSize = 1f;
        public LayerMask groundMask;
        public LayerMask obstacleMask;
        public Vector3 probeDirection = -Vector3.up;
        public float probeLength = 1f;

        internal GraphNode[] nodes = new GraphNode[0];

        const float ZReach = 1000f;

        // Builds the nodes and gives each connected walkable region the next area id after lastArea.
        internal void Scan(ref int lastArea)
        {
            nodes = new GraphNode[width * depth];
            for (int y = 0; y < depth; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    GraphNode n = new GraphNode();
                    n.graph = this;
                    n.x = x;
                    n.y = y;
                    n.position = center + new Vector3((x + 0.5f - width * 0.5f) * nodeSize, (y + 0.5f - depth * 0.5f) * nodeSize, 0f);
                    RaycastHit hit;
                    bool ground = Physics.Raycast(n.position, probeDirection, out hit, probeLength, groundMask) || Inside(n.position, groundMask);
                    n.walkable = ground && !Inside(n.position, obstacleMask);
                    nodes[y * width + x] = n;
                }
            }

            Queue<GraphNode> open = new Queue<GraphNode>();
            foreach (GraphNode start in nodes)
            {
                if (!start.walkable || start.area != 0)
                    continue;
                lastArea++;
                start.area = lastArea;
                open.Enqueue(start);
                while (open.Count > 0)
                {
                    foreach (GraphNode next in Neighbours(open.Dequeue()))
                    {
                        if (next.area == 0)
                        {
                            next.area = lastArea;
                            open.Enqueue(next);
                        }
                    }
                }
            }
        }

        static bool Inside(Vector3 p, LayerMask mask)
        {
            RaycastHit hit;
            return Physics.Raycast(new Vector3(p.x, p.y, p.z - ZReach), Vector3.forward, out hit, 2f * ZReach, mask);
        }

        GraphNode At(int x, int y)
        {
            if (x < 0 || y < 0 || x >= width || y >= depth)
                return null;
            return nodes[y * width + x];
        }

        // Walkable neighbours of a node, 8 directions; a diagonal step needs both sides it passes free.
        internal IEnumerable<GraphNode> Neighbours(GraphNode n)
        {
            for (int dy = -1; dy <= 1; dy++)
            {
                for (int dx = -1; dx <= 1; dx++)
                {
                    if (dx == 0 && dy == 0)
                        continue;
                    GraphNode m = At(n.x + dx, n.y + dy);
                    if (m == null || !m.walkable)
                        continue;
                    if (dx != 0 && dy != 0)
                    {
                        GraphNode a = At(n.x + dx, n.y);
                        GraphNode b = At(n.x, n.y + dy);
                        if (!a.walkable || !b.walkable)
                            continue;
                    }
                    yield return m;
                }
            }
        }

        // Nearest node in the x-y plane (null without nodes); a constraint limits it to nodes of that walkability.
        internal GraphNode GetNearest(Vector3 p, NNConstraint constraint, out float sqrDistance)
        {
            GraphNode best = null;
            sqrDistance = float.PositiveInfinity;
            if (nodes.Length == 0)
                return null;
            if (constraint == null)
            {
                int x = Mathf.Clamp(Mathf.RoundToInt((p.x - center.x) / nodeSize + width * 0.5f - 0.5f), 0, width - 1);
                int y = Mathf.Clamp(Mathf.RoundToInt((p.y - center.y) / nodeSize + depth * 0.5f - 0.5f), 0, depth - 1);
                best = nodes[y * width + x];
                sqrDistance = SqrDistance(best, p);
                return best;
            }
            foreach (GraphNode n in nodes)
            {
                if (n.walkable != constraint.walkable)
                    continue;
                float d = SqrDistance(n, p);
                if (d < sqrDistance)
                {
                    sqrDistance = d;
                    best = n;
                }
            }
            return best;
        }

        static float SqrDistance(GraphNode n, Vector3 p)
        {
            float dx = n.position.x - p.x;
            float dy = n.position.y - p.y;
            return dx * dx + dy * dy;
        }
    }
}
