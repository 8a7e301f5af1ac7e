// Stand-in for the A* pathfinding package's Seeker component: not the real package.
using Pathfinding;
using UnityEngine;

/// <summary>
/// Asks AstarPath for paths between two points. The answer comes in a later frame.
/// </summary>
public class Seeker : MonoBehaviour
{
    // Bit mask of walkable tags: tag t is walkable when bit t is set.
    public int traversableTags = -1;
    public OnPathDelegate pathCallback;

    public Path StartPath(Vector3 start, Vector3 end)
    {
        return StartPath(start, end, null);
    }

    /// <summary>
    /// Asks for a path from the node nearest start to the node nearest end. When callback is given, only
    /// it is called with the result; otherwise pathCallback is.
    /// </summary>
    public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
    {
        ABPath path = new ABPath();
        path.startPoint = start;
        path.endPoint = end;
        path.traversableTags = traversableTags;
        // Without a callback of its own, the path reports to pathCallback as it is when the answer comes.
        path.callback = callback ?? (p => pathCallback?.Invoke(p));
        AstarPath.Request(path);
        return path;
    }
}
