// Stand-in for the A* pathfinding package's graphs and nodes: not the real package.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public abstract class NavGraph
    {
        // Rebuilds the graph's nodes from the current scene.
        internal abstract void Scan();

        internal abstract IEnumerable<GraphNode> Nodes { get; }
    }

    /// <summary>
    /// One node per active GameObject tagged searchTag, linked to every other node within maxDistance.
    /// </summary>
    public class PointGraph : NavGraph
    {
        public string searchTag;
        public float maxDistance;
        // There are no colliders in this stand-in, so this changes nothing.
        public bool use2DPhysics;
        public PointNode[] nodes = new PointNode[0];

        internal override IEnumerable<GraphNode> Nodes => nodes;

        internal override void Scan()
        {
            GameObject[] objects = GameObject.FindGameObjectsWithTag(searchTag);
            nodes = new PointNode[objects.Length];
            for (int i = 0; i < objects.Length; i++)
            {
                nodes[i] = new PointNode(objects[i]);
            }
            foreach (PointNode node in nodes)
            {
                foreach (PointNode other in nodes)
                {
                    if (other != node && Vector3.Distance(node.position, other.position) <= maxDistance)
                    {
                        node.connections.Add(other);
                    }
                }
            }
        }
    }

    public abstract class GraphNode
    {
        public uint Tag;
        public Vector3 position;

        internal List<GraphNode> connections = new List<GraphNode>();
    }

    public class PointNode : GraphNode
    {
        public GameObject gameObject;

        internal PointNode(GameObject gameObject)
        {
            this.gameObject = gameObject;
            position = gameObject.transform.position;
        }
    }
}
