// Stand-in for the A* Pathfinding Project's NNConstraint: which nodes a nearest-node query may return.
namespace Pathfinding
{
    public class NNConstraint
    {
        // Only nodes whose walkability equals this are suitable.
        public bool walkable = true;

        // The default constraint accepts walkable nodes only.
        public static NNConstraint Default
        {
            get { return new NNConstraint(); }
        }
    }
}
