// Stand-in for the A* Pathfinding Project's NNInfo: the result of a nearest-node query.
namespace Pathfinding
{
    public struct NNInfo
    {
        public GraphNode node;

        public NNInfo(GraphNode node)
        {
            this.node = node;
        }
    }
}
