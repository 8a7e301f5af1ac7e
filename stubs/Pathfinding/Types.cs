// Stand-in for the A* pathfinding package's helper types, only as far as its interfaces need them: not the real package.
namespace Pathfinding
{
    public struct Int3
    {
    }

    public struct GraphHitInfo
    {
    }

    public class GraphUpdateObject
    {
    }

    public struct Progress
    {
    }
}
