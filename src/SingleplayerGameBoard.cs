/*
 * Builds the single-player board: tiles, default piece states, CPU seekers and the player list,
 * then obstacles on still-empty tiles and walkable tags, which signal that the board is ready.
 */
using System.Collections.Generic;
using UnityEngine;

public class SingleplayerGameBoard : GameBoard
{
    public override void StartGame()
    {
        base.StartGame();
        StandardTiles();
        foreach (var item in tiles)
        {
            item.SetDefaultState(isMultiplayer);
        }
        // Runs after SetDefaultState because it filters tiles on their Item.
        SetCPUSeekers();

        playerTiles = new List<Tile>(tiles).FindAll(x => x.Item != null && x.Item.playerSide == PlayerTile.PlayerSideEnum.Player);

        GenerateObstacles();
        SetWalkableTiles();
    }
}
