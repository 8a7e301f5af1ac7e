/*
 * Each turn this player restarts at the first movable piece, one that is neither bomb nor
 * treasure, and paths it toward a random opposing piece; failed paths move on through the base
 * rotation.
 */
using Pathfinding;
using System;
using System.Linq;
using UnityEngine;

public class AIPlayerLevel1 : AIPlayer
{
    public override void CurrentPlayer()
    {
        currentIndex = 0;
        if (Tiles.Where(x => x.playerTileState != PlayerTile.PlayerTileStateEnum.Bomb &&
        x.playerTileState != PlayerTile.PlayerTileStateEnum.Treasure).Count() == 0)
        {
            return;
        }

        SetTarget();

        CheckForPath(Tiles.Where(x => x.playerTileState != PlayerTile.PlayerTileStateEnum.Bomb &&
        x.playerTileState != PlayerTile.PlayerTileStateEnum.Treasure).ToArray()[currentIndex]);
    }
}
