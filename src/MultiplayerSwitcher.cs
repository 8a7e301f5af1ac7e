/*
 * Runs a two-device networked match on top of Switcher. First comes a placement phase in which
 * each side marks a treasure and a bomb under a countdown, then alternating timed turns. Init
 * builds the players list in opposite orders on server and client and wires the panel's timer to
 * auto-place pieces or hand over the turn, depending on matchState. Placements go to the peer
 * through MultiplayerManager, and the server starts turns once four marked pieces are on the
 * board. Each move is sent with both dice values before it is applied locally.
 */
using Zalletra;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

public class MultiplayerSwitcher : Switcher
{	
	/// <summary>
	/// Backing field; set it through IsMyTurn so the turn indicator image stays in step.
	/// </summary>
	private bool m_IsMyTurn;
	public bool IsMyTurn 
	{
		get
		{
			return m_IsMyTurn;
		}
		
		set
		{
			m_IsMyTurn = value;
			SetTurnImage();
		}
	}

    private GamePanel gamePanel;

    #region Init
    public override void Init()
    {
        base.Init();

        // On the server the local player comes from player1Object. The opponent is player2Object
        // with its AI removed, plus a CPU-side Player component added if it had none.
        if (NetworkServer.active)
        {
			Player _player1 = Singleton<GameReferenceHolder>.Instance.player1Object.GetComponent<Player>();
            _player1.piecesLeftText = Singleton<GameReferenceHolder>.Instance.player1PiecesLeftText;
			players.Add(_player1);
			
			//DeleteCPU Server
			GameObject.Destroy(Singleton<GameReferenceHolder>.Instance.player2Object.GetComponent<AIPlayer>());
			Player _player2 = Singleton<GameReferenceHolder>.Instance.player2Object.GetComponent<Player>();
			if (_player2 == null)
			{
				_player2 = Singleton<GameReferenceHolder>.Instance.player2Object.AddComponent<Player>();
				_player2.side = PlayerTile.PlayerSideEnum.CPU;
				_player2.Dice = Singleton<GameReferenceHolder>.Instance.player2Object.GetComponent<Dice>();
				_player2.piecesLeftText = Singleton<GameReferenceHolder>.Instance.player2PiecesLeftText;				
			}
			players.Add(_player2);
        }

        if (NetworkClient.active)
        {
			// On the client the order is reversed: player2Object's Player comes first and gets
			// player1's pieces-left text, and player1Object's Player gets player2's text.
			Player _player1 = Singleton<GameReferenceHolder>.Instance.player2Object.GetComponent<Player>();
			if (_player1 == null)
			{
				_player1 = Singleton<GameReferenceHolder>.Instance.player2Object.AddComponent<Player>();
				_player1.side = PlayerTile.PlayerSideEnum.CPU;
				_player1.Dice = Singleton<GameReferenceHolder>.Instance.player2Object.GetComponent<Dice>();
				_player1.piecesLeftText = Singleton<GameReferenceHolder>.Instance.player1PiecesLeftText;
			}
			players.Add(_player1);

			Player _player2 = Singleton<GameReferenceHolder>.Instance.player1Object.GetComponent<Player>();
            _player2.piecesLeftText = Singleton<GameReferenceHolder>.Instance.player2PiecesLeftText;
			players.Add(_player2);

			//DeleteCPU Client
			GameObject.Destroy(Singleton<GameReferenceHolder>.Instance.player2Object.GetComponent<AIPlayer>());
		}	

		matchState = MatchStateEnum.Placing;
		gamePanel = (GamePanel)Singleton<Interface>.Instance.Panels.Where(x => x.GetType() == typeof(GamePanel)).FirstOrDefault();
		// When the countdown runs out during Turns, the turn is handed over; during Placing, a
		// treasure and a bomb are chosen automatically.
		gamePanel.timerFinished = () => 
		{
			if (matchState == MatchStateEnum.Turns)
			{
				SetActivePlayer();
			}
            if (matchState == MatchStateEnum.Placing)
            {
				ForceRandomPieces();
			}			
		};
	}
    #endregion

    #region Pieces Placement
    public override void StartGame()
    {
        base.StartGame();
		// Both devices start with the inactive turn image; only the server takes the first turn,
		// in StartTurns.
		IsMyTurn = false;

		matchState = MatchStateEnum.Placing;
        SetTileCount();
		SetPlayerTileCount();
		
		// The placement countdown uses BombTreasureTimer seconds (GameManager formats
		// gamePanel.time as seconds); turns later use TurnTimer.
		gamePanel.time = Singleton<SkinsManager>.Instance.Config.BombTreasureTimer;
		gamePanel.StartTimer();
	}
	
	public override void ForceRandomPieces()
	{
		base.ForceRandomPieces();
		temporaryTiles = new List<Tile>();
		
		// An existing treasure is kept, so a retry below does not move it; only a side without one
		// gets a random piece made the treasure.
		Tile tile = Singleton<GameManager>.Instance.gameBoard.tiles.Where(x => x.Item != null && x.Item.playerSide == currentPlayerSide && x.Item.playerTileState == PlayerTile.PlayerTileStateEnum.Treasure).FirstOrDefault();
		if(tile == null)
		{
			tile = Singleton<GameManager>.Instance.gameBoard.tiles.Where(x => x.Item != null && x.Item.playerSide == currentPlayerSide).ToList().Random();
			tile.Item.playerTileState = PlayerTile.PlayerTileStateEnum.Treasure;
			tile.Item.Skin(true);
		}
		if(tile != null)
		{
			temporaryTiles.Add(tile);
		}
		// The bomb candidate is any of this side's pieces other than the treasure.
		tile = Singleton<GameManager>.Instance.gameBoard.tiles.Where(x => x.Item != null && x.Item.playerSide == currentPlayerSide && x.Item.playerTileState != PlayerTile.PlayerTileStateEnum.Treasure).ToList().Random();		
		temporaryTiles.Add(tile);
		// The check receives [treasure, candidate]; a rejected candidate is removed and the whole
		// routine reruns with a new list.
		CheckBombTreasure(currentPlayerSide, temporaryTiles, (success) => 
		{
            if (success)
			{
				tile.Item.playerTileState = PlayerTile.PlayerTileStateEnum.Bomb;
				tile.Item.Skin(true);
				FinishedSettingPieces();
				gameState = GameState.Playing;
            }
			else
			{
				temporaryTiles.Remove(tile);
				ForceRandomPieces();
			}
		});
	}
	
	public override void UpdatePlayerPieces()
	{
		base.UpdatePlayerPieces();
		// Only the server decides when turns begin.
		if (NetworkServer.active)
		{
			// check if ready for match
			var readyTiles = Singleton<GameManager>.Instance.gameBoard.tiles.Where(x => x.Item != null && x.Item.playerSide != PlayerTile.PlayerSideEnum.Obstacle && 
			(x.Item.playerTileState == PlayerTile.PlayerTileStateEnum.Treasure || x.Item.playerTileState == PlayerTile.PlayerTileStateEnum.Bomb)).ToList();			
			
			// start match if ready
			if (readyTiles.Count() == 4)
			{
				// Four marked pieces means a treasure and a bomb on each side; after only this
				// device's placement the count is 2.
				StartTurns();
			}
		}
	}

    public override void StartTurns()
    {
        base.StartTurns();

        // The server moves first with the Player-side entry; the client keeps IsMyTurn false until
        // RegisterActivePlayer.
        if (NetworkServer.active)
        {
			activePlayer = players.Where(x => x.side == PlayerTile.PlayerSideEnum.Player).FirstOrDefault();
			IsMyTurn = true;
        }

		// Both devices restart the countdown at TurnTimer.
		ResetTimer();
		matchState = MatchStateEnum.Turns;
	}
    #endregion

    #region Turns
    public void SetTurnImage()
    {
		turnImage.sprite = IsMyTurn ? Singleton<SkinsManager>.Instance.NonThemeSkin.TurnActive : Singleton<SkinsManager>.Instance.NonThemeSkin.TurnInactive;
	}
	
	public override void SetActivePlayer()
	{
		// Only the device holding the turn hands it over; the other device just clears
		// activePlayer and stops its timer.
		if(IsMyTurn)
		{
			// If the opponent has no pieces left, this returns before the timer is stopped, and
			// the turn is not handed over.
			if (players.Where(x => x.side != currentPlayerSide).FirstOrDefault().Tiles.Count == 0)
			{
				//idle
				return;
			}	
			
			// send a msg that its the other players' turn
			StartCoroutine(DelayMessage());
			// The turn flag clears at once, while the peer message waits a second in DelayMessage.
			IsMyTurn = false;
		}
		
		activePlayer = null;

		gamePanel.StopTimer();
	}

    /// <summary>
    /// Runs as a coroutine on this component, so destroying the switcher within that second stops
    /// the message.
    /// </summary>
    IEnumerator DelayMessage()
    {
        yield return new WaitForSeconds(1.0f);
        Singleton<MultiplayerManager>.Instance.SendCurrentPlayerMessage();
	}
	
	/// <summary>
	/// Called with whose turn it now is: the server takes the Player-side entry when isServerTurn
	/// is true, and the client takes the CPU-side entry when it is false.
	/// </summary>
	public override void RegisterActivePlayer(bool isServerTurn)
	{
		if (NetworkServer.active & isServerTurn)
		{
			activePlayer = players.Where(x => x.side == PlayerTile.PlayerSideEnum.Player).FirstOrDefault();
		}
		
		if (NetworkClient.active & !isServerTurn)
		{
			activePlayer = players.Where(x => x.side == PlayerTile.PlayerSideEnum.CPU).FirstOrDefault();
		}

		// The turn flag, the Turns state and a fresh countdown are set whatever the value of
		// isServerTurn.
		IsMyTurn = true;
		turnImage.sprite = IsMyTurn ? Singleton<SkinsManager>.Instance.NonThemeSkin.TurnActive : Singleton<SkinsManager>.Instance.NonThemeSkin.TurnInactive;
		matchState = MatchStateEnum.Turns;
		ResetTimer();
	}
    #endregion

    #region Bomb Treasure and Battles
	
	public override void FinishedSettingPieces()
	{
		// Needs this side's bomb and treasure already marked; if either is missing, FirstOrDefault
		// yields null and reading tileId throws.
		short bombTileId = Singleton<GameManager>.Instance.gameBoard.tiles.Where(x => x.Item != null && x.Item.playerSide == currentPlayerSide && x.Item.playerTileState == PlayerTile.PlayerTileStateEnum.Bomb).FirstOrDefault().tileId;
        short treasureTileId = Singleton<GameManager>.Instance.gameBoard.tiles.Where(x => x.Item != null && x.Item.playerSide == currentPlayerSide && x.Item.playerTileState == PlayerTile.PlayerTileStateEnum.Treasure).FirstOrDefault().tileId;
		Singleton<MultiplayerManager>.Instance.SendBombTreasurePlacement(bombTileId, treasureTileId);	
		gamePanel.StopTimer();
        // After sending, the server checks whether all four pieces are marked and can start turns.
        UpdatePlayerPieces();
	}
	
    public override void ValidateSwitch(Tile SelectedTile, Tile tile)
    {
        // The dice numbers are read after ThrowDice and sent with the move before the move is
        // applied here.
        ThrowDice();

        var PlayerDiceValue = players.Where(x => x.side == PlayerTile.PlayerSideEnum.Player).FirstOrDefault().Dice.Number;
        var CPUDiceValue = players.Where(x => x.side == PlayerTile.PlayerSideEnum.CPU).FirstOrDefault().Dice.Number;
        Singleton<MultiplayerManager>.Instance.ProcessMovement(SelectedTile, tile, PlayerDiceValue, CPUDiceValue);
        ProcessSwitch(SelectedTile, tile);
    }
    public override void SetPlayerTileCount()
    {
        base.SetPlayerTileCount();
    }

    public override void ProcessSwitch(Tile SelectedTile, Tile tile)
    {
        bool canSwitch = false;
        bool isBattle = false;
        // Together with the next check, this accepts only orthogonal neighbours: (2,3) to (3,3)
        // passes, while (2,3) to (3,4) has dx 1 but shares neither row nor column, so it falls
        // through to deselect.
        if (Mathf.Abs(SelectedTile.position.x - tile.position.x) == 1 || Mathf.Abs(SelectedTile.position.y - tile.position.y) == 1)
        {
            if (SelectedTile.position.x == tile.position.x || SelectedTile.position.y == tile.position.y)
            {
                if (tile.Item == null)
                {
                    // Both tiles reference the item until the move animation ends, when the source
                    // tile is cleared.
                    tile.Item = SelectedTile.Item;
                    tile.Item.transform.localEulerAngles = new Vector3(-10, 0, 0);
                    tile.Item.transform.SetParent(tile.transform);
                    canSwitch = true;

                    StartCoroutine(RepositionItem(tile.Item,
                        () =>
                        {
                            tile.Item.transform.localScale = Vector3.one;
                            SelectedTile.Item = null;
                            currentTurn++;
                            SetActivePlayer();
                            if (selectedTile != null)
                            {
                                selectedTile.Selected = false;
                            }
                            selectedTile = null;
                        })
                    );
                }
                else
                {
                    // Obstacle and same player, ignore
                    if (tile.Item.playerSide == SelectedTile.Item.playerSide || tile.Item.playerSide == PlayerTile.PlayerSideEnum.Obstacle)
                    {
                        SelectedTile.Selected = false;
                        SelectedTile = null;
                        return;
                    }
                    else
                    {
                        // Battle
                        isBattle = true;
                        // The turn advances only in the completion callback, after the battle
                        // resolves.
                        InitiateBattle(SelectedTile, tile,
                            () =>
                            {
                            currentTurn++;
                            SetActivePlayer();
                            if (selectedTile != null)
                            {
                                selectedTile.Selected = false;
                            }
                            selectedTile = null;
                        });
                    }
                }
            }
        }

        // A move or a battle ends the turn later in its callback; anything else just clears the
        // selection.
        if (canSwitch || isBattle)
        {
            return;
        }

		if (selectedTile != null)
        {
            selectedTile.Selected = false;
        }
		selectedTile = null;
    }
    #endregion

    #region Timer
    public override void ResetTimer()
    {
		base.ResetTimer();

		// Each reset restarts the countdown at TurnTimer seconds.
		gamePanel.time = Singleton<SkinsManager>.Instance.Config.TurnTimer;
        gamePanel.StartTimer();
    }
    #endregion

    public override void CleanUp()
    {
        base.CleanUp();
        gamePanel.StopTimer();
    }

    public override void ProcessBomb(Tile tile1, Tile tile2, System.Action OnBombProcessed)
    {
        base.ProcessBomb(tile1, tile2, OnBombProcessed);
        // The countdown halts after the base bomb handling; ProcessTreasure below does the same.
        gamePanel.StopTimer();
    }

    public override void ProcessTreasure(Tile tile1, Tile tile2, System.Action OnTreasureProcessed)
    {
        base.ProcessTreasure(tile1, tile2, OnTreasureProcessed);
        gamePanel.StopTimer();
    }

    /// <summary>
    /// Treasure first, then the bomb candidate, for CheckBombTreasure in ForceRandomPieces; rebuilt
    /// on each attempt.
    /// </summary>
    public List<Tile> temporaryTiles = new List<Tile>();

    /// <summary>
    /// Placing lasts until StartTurns or RegisterActivePlayer switches to Turns; timerFinished
    /// branches on this value.
    /// </summary>
    public enum MatchStateEnum
    {
		Placing,
		Turns
    }
    public MatchStateEnum matchState;
}
