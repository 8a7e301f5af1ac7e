using Pathfinding;
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Always targets the enemy Treasure. After a failed search, it tries a random movable piece.
/// </summary>
public class AIPlayerLevel2 : AIPlayer
{
    //Try a random Item
    protected override void NoPathFound()
    {
        // The integer Random.Range excludes its maximum, so the index stays below the count.
        currentIndex = UnityEngine.Random.Range(0, Tiles.Where(standardExpression).Count());
        SetTarget();
        //Search for a path for the current Item
        CheckForPath(Tiles.Where(standardExpression).ToArray()[currentIndex]);
    }

    protected override void SetTarget()
    {
        target = opposingPlayer.Tiles.Where(x => x.playerTileState == PlayerTile.PlayerTileStateEnum.Treasure).FirstOrDefault().gameObject;
    }
}
