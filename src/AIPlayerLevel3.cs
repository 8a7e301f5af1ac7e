/*
 * When a path fails or crosses a bomb, this player chooses a mover and target in stages: first a
 * random piece toward a random opposing piece, then a piece next to an opposing non-bomb piece,
 * then a piece next to the opposing treasure. Each later match overrides the earlier one.
 * OnPathComplete repeats the base handling and also rejects paths over a bomb piece, which sends
 * control back into NoPathFound.
 */
using Zalletra;
using Pathfinding;
using System;
using System.Linq;
using UnityEngine;

public class AIPlayerLevel3 : AIPlayer
{
    private bool opposingBombSet;


    //You can't set the path to the target because there are Bombs blocking way
    protected override void NoPathFound()
    {
        //Remove Opposing Bombs Node
        if (!opposingBombSet)
        {
            // This runs once per Init and gives the node of the first opposing bomb tag 1, the
            // same value CheckTags gives CPU pieces.
            AIPathFinder.Instance.SetNode(opposingPlayer.Tiles.Where(x => x.playerTileState == PlayerTile.PlayerTileStateEnum.Bomb).FirstOrDefault(), 1);
            opposingBombSet = true;
        }

        //Try a random Item
        currentIndex = UnityEngine.Random.Range(0, Tiles.Where(standardExpression).Count());
        SetTarget();

        //Try to KILL
        bool triedToKill = false;

        foreach (PlayerTile cpuTile in Tiles.Where(standardExpression))
        {
            foreach (PlayerTile playerTile in opposingPlayer.Tiles.Where(x => x.playerTileState != PlayerTile.PlayerTileStateEnum.Bomb))
            {
                // Distance is measured between the tiles the pieces stand on, so tiles at (0,0)
                // and (1,1) give about 1.41 and pass, while (0,0) and (2,0) give 2 and fail.
                if (DistanceBetweenPieces(cpuTile, playerTile) < 1.6f)
                {
                    // The index is looked up in the same filtered list that CheckForPath indexes,
                    // so it selects this piece.
                    currentIndex = Tiles.Where(standardExpression).ToList().IndexOf(cpuTile);
                    target = playerTile.gameObject;
                    triedToKill = true;
                    break;
                }
            }
            if (triedToKill)
            {
                break;
            }
        }

        //Try to GET
        foreach (PlayerTile cpuTile in Tiles.Where(standardExpression))
        {
            // This search runs after the attack search, so a piece beside the treasure overrides
            // any attack chosen above.
            if (DistanceBetweenPieces(cpuTile, opposingPlayer.Tiles.Where(x => x.playerTileState == PlayerTile.PlayerTileStateEnum.Treasure).FirstOrDefault()) < 1.6f)
            {
                currentIndex = Tiles.Where(standardExpression).ToList().IndexOf(cpuTile);
                target = opposingPlayer.Tiles.Where(x => x.playerTileState == PlayerTile.PlayerTileStateEnum.Treasure).FirstOrDefault().gameObject;
                triedToKill = true;
                break;
            }
        }
        //Search for a path for the current Item
        CheckForPath(Tiles.Where(standardExpression).ToArray()[currentIndex]);
    }

    private float DistanceBetweenPieces(PlayerTile cpu, PlayerTile player)
    {
        return Vector2.Distance(cpu.transform.parent.position, player.transform.parent.position);
    }

    public override void OnPathComplete(Path _p)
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
            p.Release(this, false);
            NoPathFound();
            return;
        }

        //If path goes through a bomb, try another
        if (p.path.Contains(p.path.Where(x => AIPathFinder.Instance.GetPlayerTileFromNode(x) != null && AIPathFinder.Instance.GetPlayerTileFromNode(x).playerTileState == PlayerTile.PlayerTileStateEnum.Bomb).FirstOrDefault()))
        {
            // This is reached when a node on the path belongs to a bomb piece; the path is dropped
            // and a new mover and target are chosen.
            p.Release(this, false);
            NoPathFound();
            return;
        }

        //Reference correct path
        if (path != null)
        {
            path.Release(this, false);
        }
        path = p;

        //Execute switch with given target
        Singleton<GameManager>.Instance.switcher.ValidateSwitch(currentTile.transform.parent.GetComponent<Tile>(), AIPathFinder.Instance.GetTileFromNode(p.path[1]));
    }

    public override void Init()
    {
        base.Init();
        opposingBombSet = false;
    }
}
