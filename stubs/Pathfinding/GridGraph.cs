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
//   probeLength     how far that probe reaches; on the play field this also sets how high a step
//                   walkers climb, as the nodes beside a step need ground within it
// A node is walkable when its probe hits a ground collider within probeLength or the node lies inside
// one (a ladder), and it lies inside no obstacle collider. Everything of the 2D game lies flat in x and y,
// so "inside" means inside the collider's x-y extent, whatever its z.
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
                    nodes[y * width + x] = n;
                }
            }

            // The colliders are read once and each marks the nodes it covers or that its probe reaches,
            // with the hits Physics.Raycast would give: enabled colliders of active objects, by bounds.
            bool[] ground = new bool[nodes.Length];
            bool[] blocked = new bool[nodes.Length];
            Vector3 reach = probeDirection.normalized * probeLength;
            foreach (GameObject go in Host.Objects())
            {
                int bit = 1 << go.layer;
                bool isGround = (groundMask & bit) != 0;
                bool isObstacle = (obstacleMask & bit) != 0;
                if ((!isGround && !isObstacle) || !go.activeInHierarchy)
                    continue;
                foreach (Collider c in go.GetComponents<Collider>())
                {
                    if (!c.enabled)
                        continue;
                    Bounds b = c.bounds;
                    int x0 = FirstIndex(b.min.x - Mathf.Max(reach.x, 0f), center.x, width);
                    int x1 = LastIndex(b.max.x - Mathf.Min(reach.x, 0f), center.x, width);
                    int y0 = FirstIndex(b.min.y - Mathf.Max(reach.y, 0f), center.y, depth);
                    int y1 = LastIndex(b.max.y - Mathf.Min(reach.y, 0f), center.y, depth);
                    for (int y = y0; y <= y1; y++)
                    {
                        for (int x = x0; x <= x1; x++)
                        {
                            int i = y * width + x;
                            Vector3 p = nodes[i].position;
                            float d;
                            if (p.x >= b.min.x && p.x <= b.max.x && p.y >= b.min.y && p.y <= b.max.y)
                            {
                                ground[i] |= isGround;
                                blocked[i] |= isObstacle;
                            }
                            else if (isGround && b.IntersectRay(new Ray(p, probeDirection), out d) && d <= probeLength)
                            {
                                ground[i] = true;
                            }
                        }
                    }
                }
            }
            for (int i = 0; i < nodes.Length; i++)
                nodes[i].walkable = ground[i] && !blocked[i];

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

        // Index range of the nodes whose coordinate along one axis lies within [min, max].
        int FirstIndex(float min, float middle, int count)
        {
            return Mathf.Max(0, Mathf.CeilToInt((min - middle) / nodeSize + count * 0.5f - 0.5f));
        }

        int LastIndex(float max, float middle, int count)
        {
            return Mathf.Min(count - 1, Mathf.FloorToInt((max - middle) / nodeSize + count * 0.5f - 0.5f));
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
