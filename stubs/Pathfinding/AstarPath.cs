// Stand-in for the A* pathfinding package's AstarPath component: not the real package.
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

/// <summary>
/// Holds the graphs and answers the paths the seekers ask for. A path asked for during a frame is
/// searched and reported in the Update of a later frame, so changes made right after asking are seen.
/// </summary>
public class AstarPath : MonoBehaviour
{
    public static AstarPath active;

    public NavGraph[] graphs = new NavGraph[0];

    // Paths asked for since the current frame started; they wait for the next frame.
    private static List<ABPath> requested = new List<ABPath>();
    // Paths asked for in an earlier frame; they are searched in this frame's Update.
    private static List<ABPath> due = new List<ABPath>();

    static AstarPath()
    {
        Engine.FrameStarted += () =>
        {
            due.AddRange(requested);
            requested.Clear();
        };
        Engine.Resetting += () =>
        {
            active = null;
            requested.Clear();
            due.Clear();
        };
    }

    void Awake()
    {
        active = this;
    }

    // Rebuilds every graph from the current scene.
    public void Scan()
    {
        foreach (NavGraph graph in graphs)
        {
            graph.Scan();
        }
    }

    internal static void Request(ABPath path)
    {
        requested.Add(path);
    }

    void Update()
    {
        // A callback may ask for a new path; it goes to the requested list and waits for a later frame.
        List<ABPath> paths = new List<ABPath>(due);
        due.Clear();
        foreach (ABPath path in paths)
        {
            path.Search(graphs);
            path.callback?.Invoke(path);
        }
    }
}
