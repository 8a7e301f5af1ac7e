using Zalletra;
using Pathfinding;
using Sirenix.OdinInspector;
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Base CPU opponent. It picks one of its movable pieces and a target, finds a path, and plays the
/// first step of that path.
/// </summary>
public class AIPlayer : Player
{

    //Reference to opposing player
    protected Player opposingPlayer;

    //Reference to seeker
    protected Seeker seeker;
    //Reference to path
    protected ABPath path;
    //Index of the Tile to check from Tiles array
    protected int currentIndex = 0;
    //Reference to the previous Tile checked
    protected PlayerTile previousPlayerTile;
    //Reference to the current Item
    protected PlayerTile currentTile;
    //Allows us to not restate predicates in a select (pun ("Intended"))
    protected Func<PlayerTile, bool> standardExpression;
    //Target of pathfinding
    protected GameObject target;

    public override void Init()
    {
        // After the base setup, standardExpression keeps only pieces whose state is neither
        // the bomb nor the treasure. These are the pieces the AI moves.
        base.Init();
        //Setup standard expression
        standardExpression = x => x.playerTileState != PlayerTile.PlayerTileStateEnum.Bomb &&
        x.playerTileState != PlayerTile.PlayerTileStateEnum.Treasure;
        //Get opposing player
        opposingPlayer = Singleton<GameManager>.Instance.switcher.players.Where(x => x != this).FirstOrDefault();
    }

    public override void Reset()
    {
        base.Reset();
        //Get opposing player
        opposingPlayer = Singleton<GameManager>.Instance.switcher.players.Where(x => x != this).FirstOrDefault();
    }

    /// <summary>
    /// With no movable pieces, the turn ends without a move.
    /// </summary>
    public override void CurrentPlayer()
    {
        //If there are no playertiles left, return
        if (Tiles.Where(standardExpression).Count() == 0)
        {
            return;
        }

        //Search for a path for the current Item
        NoPathFound();
    }

    /// <summary>
    /// currentIndex rises by one before it is used, and wraps to 0 after the last movable piece.
    /// With currentIndex 0, the first piece tried is at index 1 of the filtered array.
    /// </summary>
    protected virtual void NoPathFound()
    {
        //Try for the next one
        currentIndex = (currentIndex + 1) % Tiles.Where(standardExpression).Count();
        // CheckForPath reads target, so the target is set first.
        SetTarget();
        //Search for a path for the current Item
        CheckForPath(Tiles.Where(standardExpression).ToArray()[currentIndex]);
    }

    protected void CheckForPath(PlayerTile tile)
    {
        // Ignore players own tiles
        if (previousPlayerTile != null)
        {
            // The previously moving piece gets its CPU tag 1 back and the piece now moving is set
            // to 0. Among the CPU pieces, only the moving one carries tag 0.
            AIPathFinder.Instance.SetNode(previousPlayerTile, 1);
        }
        AIPathFinder.Instance.SetNode(tile, 0);

        //Reference current tile
        currentTile = tile;

        // Start the path around his own pieces
        if (seeker != null)
        {
            // The old seeker is unsubscribed, so only the seeker of the piece now moving reports
            // to OnPathComplete.
            seeker.pathCallback -= OnPathComplete;
        }
        seeker = tile.gameObject.GetComponent<Seeker>();
        seeker.pathCallback += OnPathComplete;

        // The result arrives later through pathCallback, not from this call.
        seeker.StartPath(tile.transform.position, target.transform.position);

        //Reference previous tile
        previousPlayerTile = tile;
    }

    protected virtual void SetTarget()
    {
        //Filter out nulls, in case a piece got deleted, or the game ended, when trying to Raycast the Opposing Player's Pieces
        opposingPlayer.Tiles.RemoveAll(x => x == null);
        target = opposingPlayer.Tiles.Random().gameObject;
    }

    public virtual void OnTargetReached()
    {
    }

    public virtual void OnPathComplete(Path _p)
    {
        ABPath p = _p as ABPath;
        if (p == null)
        {
            throw new Exception("This function only handles ABPaths, do not use special path types");
        }

        //Claim the new path
        p.Claim(this);

        // Path couldn't be calculated
        if (p.error)
        {
            // A failed path is released and another piece is tried through NoPathFound. Each
            // failure starts a new search.
            p.Release(this, false);
            NoPathFound();
            return;
        }

        //Reference correct path
        if (path != null)
        {
            // At most one claimed path is held. The previous one is released before it is
            // replaced.
            path.Release(this, false);
        }
        // p.path[0] is the moving piece's own node, so p.path[1] is the tile one step along the
        // path.
        path = p;

        //Execute switch with given target
        Singleton<GameManager>.Instance.switcher.ValidateSwitch(currentTile.transform.parent.GetComponent<Tile>(), AIPathFinder.Instance.GetTileFromNode(p.path[1]));
    }
}
