// Stand-in for the A* pathfinding package's path classes: not the real package.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    /// <summary>
    /// A path request and, once searched, its result: the nodes from start to end, or error.
    /// </summary>
    public class Path
    {
        public List<GraphNode> path = new List<GraphNode>();
        public bool error;

        internal OnPathDelegate callback;
        private List<object> claims = new List<object>();

        public void Claim(object owner)
        {
            claims.Add(owner);
        }

        public void Release(object owner, bool silent = false)
        {
            claims.Remove(owner);
        }
    }

    /// <summary>
    /// A path from one point to another over walkable nodes, fewest steps first.
    /// </summary>
    public class ABPath : Path
    {
        internal Vector3 startPoint;
        internal Vector3 endPoint;
        internal int traversableTags;

        internal void Search(NavGraph[] graphs)
        {
            List<GraphNode> nodes = new List<GraphNode>();
            foreach (NavGraph graph in graphs)
            {
                nodes.AddRange(graph.Nodes);
            }

            GraphNode start = Nearest(nodes, startPoint);
            GraphNode end = Nearest(nodes, endPoint);
            path = new List<GraphNode>();
            error = true;
            if (start == null || !Walkable(start) || !Walkable(end))
            {
                return;
            }

            // Breadth-first search: each node remembers the node it was reached from.
            Dictionary<GraphNode, GraphNode> cameFrom = new Dictionary<GraphNode, GraphNode>();
            Queue<GraphNode> queue = new Queue<GraphNode>();
            cameFrom[start] = null;
            queue.Enqueue(start);
            while (queue.Count > 0)
            {
                GraphNode node = queue.Dequeue();
                if (node == end)
                {
                    for (GraphNode step = end; step != null; step = cameFrom[step])
                    {
                        path.Insert(0, step);
                    }
                    error = false;
                    return;
                }
                foreach (GraphNode next in node.connections)
                {
                    if (!cameFrom.ContainsKey(next) && Walkable(next))
                    {
                        cameFrom[next] = node;
                        queue.Enqueue(next);
                    }
                }
            }
        }

        private bool Walkable(GraphNode node)
        {
            return (traversableTags & (1 << (int)node.Tag)) != 0;
        }

        private static GraphNode Nearest(List<GraphNode> nodes, Vector3 point)
        {
            GraphNode nearest = null;
            float best = float.MaxValue;
            foreach (GraphNode node in nodes)
            {
                float distance = Vector3.Distance(node.position, point);
                if (distance < best)
                {
                    best = distance;
                    nearest = node;
                }
            }
            return nearest;
        }
    }
}
