// Stand-in for the A* Pathfinding Project's PathUtilities: reachability from the scan's connected areas.
namespace Pathfinding
{
    public static class PathUtilities
    {
        public static bool IsPathPossible(GraphNode n1, GraphNode n2)
        {
            return n1.walkable && n2.walkable && n1.area == n2.area;
        }
    }
}
