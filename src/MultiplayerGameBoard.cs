/*
 * Runs the base board setup, then builds the networked layout. In the NetworkServer.active branch
 * the local side is Player and tiles come from StandardTiles. In the NetworkClient.active branch
 * the local side is CPU and the grid is built here. Every tile is then reset to its starting
 * pieces, and the local pieces are gathered into playerTiles. Only the server branch places
 * obstacles and hands them to MultiplayerManager, and walkable tiles are computed last.
 */
using Zalletra;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MultiplayerGameBoard : GameBoard
{
    public override void StartGame()
    {
        base.StartGame();

        if (UnityEngine.Networking.NetworkServer.active)
        {
            // Setup State as host
            Singleton<GameManager>.Instance.switcher.currentPlayerSide = PlayerTile.PlayerSideEnum.Player;
            StandardTiles();
        }

        if (UnityEngine.Networking.NetworkClient.active)
        {
            // Setup State as client
            Singleton<GameManager>.Instance.switcher.currentPlayerSide = PlayerTile.PlayerSideEnum.CPU;
            // Ids count down from the top-left. On a 2x2 board, (0,1)=3, (1,1)=2, (0,0)=1 and
            // (1,0)=0.
            int tileId = length * height - 1;
            for (int y = height - 1; y >= 0; y--)
            {
                for (int x = 0; x < length; x++)
                {
                    var tileOBJ = Instantiate(tilePrefab);
                    tileOBJ.transform.SetParent(tilesParent);
                    tileOBJ.position = new IVector2(x, y);
                    tileOBJ.transform.localEulerAngles = new Vector3(0, 0, 0);
                    tileOBJ.name = "Tile " + x + "-" + y;
                    tileOBJ.tileId = (short)tileId;
                    tiles.Add(tileOBJ);
                    tileId--;
                }
            }
        }

        foreach (var tile in tiles)
        {
            // The side must already be set here, because SetDefaultState and Skin both read it.
            tile.SetDefaultState(isMultiplayer);
        }

        if (UnityEngine.Networking.NetworkServer.active)
        {
            // The host's own pieces are marked Player.
            playerTiles = new List<Tile>(tiles).FindAll(x => x.Item != null && x.Item.playerSide == PlayerTile.PlayerSideEnum.Player);
        }

        if (UnityEngine.Networking.NetworkClient.active)
        {
            // On a client, SetDefaultState marks the local pieces CPU, which matches
            // currentPlayerSide set above.
            playerTiles = new List<Tile>(tiles).FindAll(x => x.Item != null && x.Item.playerSide == PlayerTile.PlayerSideEnum.CPU);
        }

        if (UnityEngine.Networking.NetworkServer.active)
        {
            // Obstacle tiles are collected after GenerateObstacles so the list passed on holds the
            // new obstacles.
            GenerateObstacles();
            Singleton<MultiplayerManager>.Instance.GenerateObstacles(tiles.Where(x => x.Item != null && x.Item.playerSide == PlayerTile.PlayerSideEnum.Obstacle).ToList());
        }

        // Runs after obstacles are placed so they are taken into account.
        SetWalkableTiles();
    }
}
