// Stand-in for the A* Pathfinding Project's OnPathDelegate: the callback a Seeker calls with the finished path.
namespace Pathfinding
{
    public delegate void OnPathDelegate(Path p);
}
