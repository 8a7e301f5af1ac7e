/*
 * A clickable board cell that holds at most one PlayerTile and reports clicks through the static
 * OnTileSelected. It remembers the previous piece so the selection tint can still be cleared after
 * that piece leaves. Neighbours are found on demand by searching GameManager's gameBoard tiles by
 * position. SetDefaultState clears the cell and puts starting pieces on the two bottom and two top
 * rows, choosing each piece's side from the game mode and network role.
 */
using Zalletra;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Tile : MonoBehaviour
{
    /// <summary>
    /// Expected to lie within 0..length-1 and 0..height-1, the bounds that Neighbours checks.
    /// </summary>
    public IVector2 position;
    PlayerTile prevItem;
    PlayerTile item;

    public PlayerTile Item
    {
        get
        {
            return item;
        }

        set
        {
            // Keeps the outgoing piece, so after Item = null the tint can still be reset on it.
            prevItem = item;
            this.item = value;
        }
    }

    public short tileId;
    bool selected;

    public bool Selected
    {
        get
        {
            return selected;
        }

        set
        {
            // Pwn the color tint
            selected = value;
            // Unity's bool conversion treats destroyed objects as false here. For example, after a
            // piece moves off and Item becomes null, setting Selected to false still returns
            // prevItem to white.
            if (Item)
            {
                Item.GetComponent<Image>().color = selected ? Singleton<SkinsManager>.Instance.ActiveThemeSkin.SelectedTileTint : Color.white;
            }
            else if (prevItem)
            {
                prevItem.GetComponent<Image>().color = selected ? Singleton<SkinsManager>.Instance.ActiveThemeSkin.SelectedTileTint : Color.white;
            }
        }
    }

    List<Tile> neighbours;

    /// <summary>
    /// Builds a new list on every read, in the order right, left, down, up. Edge cells get fewer
    /// entries: (0,0) gets only right and up. An entry is null if no tile holds that position.
    /// </summary>
    public List<Tile> Neighbours
    {
        get
        {
            List<Tile> ns = new List<Tile>();

            // 1. Check if you have right neighbour
            if (position.x < Singleton<GameManager>.Instance.gameBoard.length - 1)
            {
                ns.Add(Singleton<GameManager>.Instance.gameBoard.tiles.Find(x => x.position == new IVector2(position.x + 1, position.y)));
            }

            // 2. Check if you have left neighbour
            if (position.x > 0)
            {
                ns.Add(Singleton<GameManager>.Instance.gameBoard.tiles.Find(x => x.position == new IVector2(position.x - 1, position.y)));
            }

            // 3. Check if you have down neighbour
            if (position.y > 0)
            {
                ns.Add(Singleton<GameManager>.Instance.gameBoard.tiles.Find(x => x.position == new IVector2(position.x, position.y - 1)));
            }

            // 4. Check if you have up neighbour
            if (position.y < Singleton<GameManager>.Instance.gameBoard.height - 1)
            {
                ns.Add(Singleton<GameManager>.Instance.gameBoard.tiles.Find(x => x.position == new IVector2(position.x, position.y + 1)));
            }

            this.neighbours = ns;

            return ns;
        }
    }

    /// <summary>
    /// Shared by all tiles. A handler must be assigned before any click, or Invoke throws.
    /// </summary>
    public static System.Action<Tile> OnTileSelected;

    private void Start()
    {
        GetComponent<Button>().onClick.AddListener(() => OnTileSelected.Invoke(this));
    }

    /// <summary>
    /// Places an Obstacle-side piece with kind Peon, using the same size, offset and tilt as the
    /// starting pieces.
    /// </summary>
    public void SetObstacle()
    {
        var playerTile = Instantiate(Singleton<GameManager>.Instance.gameBoard.playerTilePrefab);

        playerTile.transform.SetParent(transform);
        playerTile.transform.localEulerAngles = new Vector3(-10.0f, 0, 0);
        // Fixed size and upward offset inside the cell's RectTransform.
        playerTile.transform.GetRectTransform().sizeDelta = new Vector2(0.435f, 0.435f);
        playerTile.transform.GetRectTransform().anchoredPosition = new Vector2(0, 0.2f);
        playerTile.transform.localScale = Vector3.one;
        playerTile.name = "ObstacleTile";
        playerTile.playerSide = PlayerTile.PlayerSideEnum.Obstacle;
        playerTile.playerTileState = PlayerTile.PlayerTileStateEnum.Peon;
        Item = playerTile;
        Item.Skin();
    }

    public void SetDefaultState(bool isMultiplayer)
    {
        if (Item != null)
        {
            // Destroy takes effect later in the frame. Setting Item to null also moves the old
            // piece into prevItem.
            Destroy(Item.gameObject);
            Item = null;
        }

        // Starting rows are 0, 1, height-2 and height-1. With height 8, that is rows 0, 1, 6 and
        // 7.
        if (position.y.Has(new int[] { 0, 1, Singleton<GameManager>.Instance.gameBoard.height - 1, Singleton<GameManager>.Instance.gameBoard.height - 2 }))
        {
            var playerTile = Instantiate(Singleton<GameManager>.Instance.gameBoard.playerTilePrefab);

            playerTile.transform.SetParent(transform);
            playerTile.transform.localEulerAngles = new Vector3(-10.0f, 0, 0);
            playerTile.transform.GetRectTransform().sizeDelta = new Vector2(0.435f, 0.435f);
            playerTile.transform.GetRectTransform().anchoredPosition = new Vector2(0, 0.2f);
            playerTile.transform.localScale = Vector3.one;
            playerTile.name = "PlayerTile";
            playerTile.playerTileState = PlayerTile.PlayerTileStateEnum.Peon;

            // Server is in charge of setting up the states
            if (!isMultiplayer || UnityEngine.Networking.NetworkServer.active)
            {
                if (position.y.Has(new int[] { 0, 1 }))
                {
                    playerTile.playerSide = PlayerTile.PlayerSideEnum.Player;
                }
                else
                {
                    playerTile.playerSide = PlayerTile.PlayerSideEnum.CPU;
                }
            }

            // Client is in charge of setting up the states
            if (isMultiplayer && UnityEngine.Networking.NetworkClient.active)
            {
                if (position.y.Has(new int[] { 0, 1 }))
                {
                    playerTile.playerSide = PlayerTile.PlayerSideEnum.CPU;
                }
                else
                {
                    playerTile.playerSide = PlayerTile.PlayerSideEnum.Player;
                }
            }

            Item = playerTile;
        }

        // Resets the cell's scale and its background sprite from the active theme.
        transform.localScale = Vector3.one;
        GetComponent<Image>().sprite = Singleton<SkinsManager>.Instance.ActiveThemeSkin.PlayerCharacterFront;

        if (Item != null)
        {
            // Skinned only after the side is set, since Skin compares it with currentPlayerSide.
            Item.Skin();
        }
    }

    public override string ToString()
    {
        // For example, a tile at (2, 3) gives "[Tile: Position=[2, 3]]" followed by a newline.
        return string.Format("[Tile: Position={0}]\n", position);
    }

    private void OnDestroy()
    {
        // The field is static, so destroying any one tile removes the click handler for every
        // tile.
        OnTileSelected = null;
    }
}
