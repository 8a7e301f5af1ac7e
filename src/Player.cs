using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One side of a match: its pieces, its pieces-left text and its dice. The human player waits for
/// tile clicks; the CPU levels override CurrentPlayer to make their move.
/// </summary>
public class Player : MonoBehaviour
{
    public PlayerTile.PlayerSideEnum side;
    public List<PlayerTile> Tiles = new List<PlayerTile>();
    public Text piecesLeftText;
    public Dice Dice;
    public string playerName;

    /// <summary>
    /// Readies a player added while the game runs. Without a Dice set, it takes the one on its own
    /// object.
    /// </summary>
    public virtual void Init()
    {
        if (Dice == null)
        {
            Dice = GetComponent<Dice>();
        }
    }

    public virtual void Reset()
    {
        Tiles.Clear();
    }

    /// <summary>
    /// Called when the turn passes to this player. The human moves by clicking tiles, so there is
    /// nothing to do here.
    /// </summary>
    public virtual void CurrentPlayer()
    {
    }
}
