using Zalletra;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene references that the board and the switchers fetch when a match starts.
/// </summary>
public class GameReferenceHolder : Singleton<GameReferenceHolder>
{
    public GameObject player1Object;
    public GameObject player2Object;
    public Text player1PiecesLeftText;
    public Text player2PiecesLeftText;

    public Transform tilesParent;
    public Tile tilePrefab;
    public PlayerTile playerTilePrefab;
    public Image gameBackgroundImage;
    public Image gameGridImage;

    public GameObject AIManager;
    public Image turnImage;
    public Animation diceAnimation;
}
