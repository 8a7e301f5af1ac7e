/*
 * Builds the grid of tiles for a match, readies it for play and tears it down.
 * SingleplayerGameBoard.StartGame first calls Init, which pulls scene references from
 * GameReferenceHolder once. It then builds the tiles with StandardTiles, adds Seeker components to
 * CPU pieces, places obstacles and tags walkable tiles, and finishedInitializingBoard fires at the
 * end of that frame. CPUTiles, filled by SetCPUSeekers, and the shared temporaryTiles list drive
 * the CPU's treasure-then-bomb placement, which the switcher checks.
 */
using Zalletra;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class GameBoard : MonoBehaviour
{
    public List<Tile> tiles = new List<Tile>();
    public Transform tilesParent;
    public Tile tilePrefab;
    public PlayerTile playerTilePrefab;
    /// <summary>
    /// Columns per row; with height 6 the board holds 42 tiles, ids 0 to 41.
    /// </summary>
    public int length = 7;
    public int height = 6;
    public List<Tile> CPUTiles = new List<Tile>();
    public List<Tile> playerTiles = new List<Tile>();

    public Image gameBackgroundImage;
    public Image gameGridImage;
    private bool isInit;
    public bool isMultiplayer;

    /// <summary>
    /// Both callbacks start as empty lambdas, so invoking them with no subscriber does not throw.
    /// </summary>
    public Action<bool> finishedInitializingBoard = (result) => { };
    public Action<bool> didWin = (result) => { };

    public void Skin()
    {
        gameBackgroundImage.sprite = Singleton<SkinsManager>.Instance.ActiveThemeSkin.Background;
        gameGridImage.sprite = Singleton<SkinsManager>.Instance.ActiveThemeSkin.Grid;
    }

    public void Init()
    {
        // Repeat calls from each StartGame return here and keep the references fetched on the
        // first call.
        if(isInit)
        {
            return;
        }
        tilesParent = Singleton<GameReferenceHolder>.Instance.tilesParent;
        tilePrefab = Singleton<GameReferenceHolder>.Instance.tilePrefab;
        playerTilePrefab = Singleton<GameReferenceHolder>.Instance.playerTilePrefab;
        gameBackgroundImage = Singleton<GameReferenceHolder>.Instance.gameBackgroundImage;
        gameGridImage = Singleton<GameReferenceHolder>.Instance.gameGridImage;
        isInit = true;
    }

    protected void StandardTiles()
    {
        int count = 0;
        // Rows are laid out top row first and ids run row by row: with length 7 and height 6, tile
        // (0,5) gets id 0 and tile (3,0) gets 5*7+3 = 38.
        for (int i = height - 1; i >= 0; i--)
        {
            for (int j = 0; j < length; j++)
            {
                Tile temp = Instantiate(tilePrefab);
                temp.transform.SetParent(tilesParent);
                temp.position = new IVector2(j, i);
                temp.transform.localEulerAngles = new Vector3(0, 0, 0);
                temp.name = "Tile " + j + "-" + i;
                temp.tileId = (short)count;
                tiles.Add(temp);
                count += 1;
            }
        }
    }

    public virtual void StartGame()
    {
        Init();
        Singleton<GameReferenceHolder>.Instance.AIManager.SetActive(true);
    }

    public void SetWalkableTiles()
    {
        foreach (var tile in tiles)
        {
            // Only obstacle pieces block; empty tiles and either player's pieces are tagged
            // walkable.
            if (tile.Item != null && tile.Item.playerSide == PlayerTile.PlayerSideEnum.Obstacle)
            {
                tile.tag = "Untagged";
            }
            else
            {
                tile.tag = "walkable";
            }
        }
        // The board-ready callback is not raised here but deferred to the end of the frame by
        // CheckTile.
        StartCoroutine(CheckTile());
    }

	public void SetCPUSeekers()
    {
        // Also fills CPUTiles, which PlaceCPUTreasure picks from, so this must run before it.
        CPUTiles = new List<Tile>(tiles).FindAll(x => x.Item != null && x.Item.playerSide == PlayerTile.PlayerSideEnum.CPU);
        foreach (var item in CPUTiles)
        {
            var seeker = item.Item.gameObject.AddComponent<Seeker>();
            seeker.traversableTags = 1;
        }
    }

    public IEnumerator CheckTile()
    {
        yield return new WaitForEndOfFrame();
        finishedInitializingBoard(true);
    }

    public void GenerateObstacles()
    {
        // Only empty tiles can get obstacles; shuffling and then taking the first N gives N
        // distinct tiles.
        List<Tile> potentialTiles = new List<Tile>(tiles).FindAll(x => x.Item == null);
        potentialTiles.Shuffle();
        // Integer Random.Range excludes its maximum, hence the +1: with MinObstacles 3 and
        // MaxObstacles 5 the count is 3, 4 or 5.
        int obstacleCount = UnityEngine.Random.Range(Singleton<SkinsManager>.Instance.Config.MinObstacles, Singleton<SkinsManager>.Instance.Config.MaxObstacles + 1);
        for (int i = 0; i < obstacleCount; i++)
        {
            potentialTiles[i].SetObstacle();
        }
    }

    public void GenerateObstacles(List<short> tileIds)
    {
        // Filters the board rather than the id list, so a repeated id marks its tile once and ids
        // with no tile are ignored.
        List<Tile> potentialTiles = new List<Tile>(tiles).FindAll(x => tileIds.Contains(x.tileId));
        foreach (var item in potentialTiles)
        {
            item.SetObstacle();
        }
    }

    /// <summary>
    /// Holds the CPU treasure tile followed by the bomb candidate that the switcher is checking.
    /// </summary>
    private List<Tile> temporaryTiles = new List<Tile>();

    public void PlaceCPUTreasure()
    {
        // Starts a fresh list with the treasure as its first entry; PlaceCPUBomb appends to it, so
        // call this first.
        temporaryTiles = new List<Tile>();
        Tile tile = CPUTiles.Random();
        temporaryTiles.Add(tile);
        tile.Item.playerTileState = PlayerTile.PlayerTileStateEnum.Treasure;
    }
    public void PlaceCPUBomb()
    {
        Tile t = Singleton<GameManager>.Instance.gameBoard.tiles.Where(x => x.Item != null && x.Item.playerSide == PlayerTile.PlayerSideEnum.CPU && x.Item.playerTileState != PlayerTile.PlayerTileStateEnum.Treasure).ToList().Random();
        temporaryTiles.Add(t);

        // On rejection the candidate is dropped and another non-treasure CPU tile is picked, while
        // the treasure stays in the list.
        Singleton<GameManager>.Instance.switcher.CheckBombTreasure(PlayerTile.PlayerSideEnum.CPU, temporaryTiles, (success) =>
        {
            if (success)
            {
                t.Item.playerTileState = PlayerTile.PlayerTileStateEnum.Bomb;
            }
            else
            {
                temporaryTiles.Remove(t);
                PlaceCPUBomb();
            }
        });
    }

    public virtual void CleanUp()
    {
        // DestroyImmediate removes the tile objects before returning, so when RestartGame builds a
        // new board right after, the old tiles are already gone from the hierarchy.
        foreach (var item in tiles)
        {
            DestroyImmediate(item.gameObject);
        }
    }
}
