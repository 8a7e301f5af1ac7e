/*
 * Builds and scans one A* point graph after the game board reports it has finished initializing,
 * then tags each node by which side owns the piece on its tile. Later calls search the cached
 * graph: SetNode changes one node's tag, found by its Tile or by the piece on it, and the two
 * getters map a path node back to its Tile or piece. All of them need InitPath to have run first.
 */
using Zalletra;
using Pathfinding;
using Sirenix.OdinInspector;
using System.Linq;
using UnityEngine;

public class AIPathFinder : Singleton<AIPathFinder>
{
    public AstarPath pathComponent;
    private PointGraph cachedPointGraph;

    void Start()
    {
        // The handler ignores the event's result and reruns InitPath every time the event fires,
        // so the graph is rescanned and retagged whenever the board is rebuilt.
        Singleton<GameManager>.Instance.gameBoard.finishedInitializingBoard += (result) =>
        {
            InitPath();
        };
    }

    public void InitPath()
    {
        //Initialize graph with pointGraph if there is no initialized graph in pathComponent
        if (pathComponent.graphs.Length == 0)
        {
            PointGraph graph = new PointGraph();
            // Nodes come from objects tagged walkable, and two nodes connect only when they are at
            // most 1.7 units apart.
            graph.searchTag = "walkable";
            graph.maxDistance = 1.7f;
            graph.use2DPhysics = true;

            pathComponent.graphs = new NavGraph[1] { graph };
        }


        //Scan
        AstarPath.active.Scan();
        cachedPointGraph = pathComponent.graphs[0] as PointGraph;
        CheckTags();
    }

    //Gives all connecting nodes the tag of the player they belong to
    public void CheckTags()
    {
        foreach (var node in cachedPointGraph.nodes)
        {
            var thisTile = node.gameObject.GetComponent<Tile>();
            if (thisTile != null)
            {
                if (thisTile.Item != null)
                {
                    // A tile holding a CPU piece gets tag 1, and a tile holding the other side's
                    // piece gets 0.
                    node.Tag = thisTile.Item.playerSide == PlayerTile.PlayerSideEnum.CPU ? 1u : 0u;
                }
                else
                {
                    node.Tag = 0;
                }
            }
        }
    }

    //Lets you change a node's tag from the outside
    public void SetNode(PlayerTile tile, uint value)
    {
        if (tile != null)
        {
            PointNode node = cachedPointGraph.nodes.Where(x => x.gameObject.GetComponent<Tile>().Item == tile).FirstOrDefault();
            if(node != null)
            {
                node.Tag = value;
            }
        }
    }
    public void SetNode(Tile tile, uint value)
    {
        if (tile != null)
        {
            PointNode node = cachedPointGraph.nodes.Where(x => x.gameObject.GetComponent<Tile>() == tile).FirstOrDefault();
            if (node != null)
            {
                node.Tag = value;
            }
        }
    }

    //Gives you the Tile from a Node
    public Tile GetTileFromNode(GraphNode node)
    {
        return cachedPointGraph.nodes.Where(x => x == node).FirstOrDefault().gameObject.GetComponent<Tile>();
    }

    //Gives you the PlayerTile of a node
    public PlayerTile GetPlayerTileFromNode(GraphNode node)
    {
        return cachedPointGraph.nodes.Where(x => x == node).FirstOrDefault().gameObject.GetComponent<Tile>().Item;
    }
}
