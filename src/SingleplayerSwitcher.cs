/*
 * Runs a match between one human and the computer on top of the Switcher base. Init puts the human
 * Player at index 0 of players and a generic AIPlayer on the second player object at index 1.
 * StartGame reads the difficulty from the play panel, swaps that AI for a level-specific one, then
 * sets tile counts, places the computer's pieces and picks the active player. ValidateSwitch turns
 * a selected tile and a target into a move or a battle, and the turn advances only in the
 * completion callback.
 */
using UnityEngine;
using System;
using System.Collections;
using Zalletra;

public class SingleplayerSwitcher : Switcher
{
	public override void Init()
	{
		// Create 2 players

		base.Init();

		players.Add(Singleton<GameReferenceHolder>.Instance.player1Object.GetComponent<Player>());

		players.Add(Singleton<GameReferenceHolder>.Instance.player2Object.AddComponent<AIPlayer>());
	}


	public override void StartGame()
	{
		base.StartGame();
		// The difficulty comes from the first registered panel whose runtime type is PlayPanel, so
		// such a panel must exist before StartGame runs.
		CPULevel = ((PlayPanel)Singleton<Interface>.Instance.Panels.Find(x => x.GetType() == Type.GetType("PlayPanel"))).Difficulty.ToInt();

		SetCPULevel();
		SetTileCount();
		// The coroutine waits for the end of the frame, so the treasure and bomb are placed after
		// the tile counts and the active player are set below.
		StartCoroutine(PlaceCPUObstacles());
		SetPlayerTileCount();
		SetActivePlayer();

	}
	IEnumerator PlaceCPUObstacles()
	{
		yield return new WaitForEndOfFrame();
		Singleton<GameManager>.Instance.gameBoard.PlaceCPUTreasure();
		Singleton<GameManager>.Instance.gameBoard.PlaceCPUBomb();
	}
	internal void SetCPULevel()
	{
		AIPlayer tempAi = players[1].GetComponent<AIPlayer>();

		// The old AI component is removed first, so the object does not carry two AI scripts at
		// once.
		if (tempAi != null)
			Destroy(tempAi);
		// Levels 1 to 3 pick their matching class, and any other value falls back to the level 1
		// AI under a separate name.
		switch (CPULevel)
		{
			case 1:
				AIPlayerLevel1 level1Ai = players[1].gameObject.AddComponent<AIPlayerLevel1>();
				level1Ai.Init();
				level1Ai.playerName = "CPU Level 1";
				level1Ai.side = PlayerTile.PlayerSideEnum.CPU;
				level1Ai.piecesLeftText = Singleton<GameReferenceHolder>.Instance.player2PiecesLeftText;
				// Replacing the list entry makes turn handling use the new component rather than
				// the destroyed one.
				players[1] = level1Ai;
				break;
			case 2:

				AIPlayerLevel2 level2Ai = players[1].gameObject.AddComponent<AIPlayerLevel2>();
				level2Ai.Init();
				level2Ai.playerName = "CPU Level 2";
				level2Ai.side = PlayerTile.PlayerSideEnum.CPU;
				level2Ai.piecesLeftText = Singleton<GameReferenceHolder>.Instance.player2PiecesLeftText;
				players[1] = level2Ai;
				break;
			case 3:
				AIPlayerLevel3 level3Ai = players[1].gameObject.AddComponent<AIPlayerLevel3>();
				level3Ai.Init();
				level3Ai.playerName = "CPU Level 3";
				level3Ai.side = PlayerTile.PlayerSideEnum.CPU;
				level3Ai.piecesLeftText = Singleton<GameReferenceHolder>.Instance.player2PiecesLeftText;
				players[1] = level3Ai;
				break;
			default:

				AIPlayerLevel1 defaultLevelAi = players[1].gameObject.AddComponent<AIPlayerLevel1>();
				defaultLevelAi.Init();
				defaultLevelAi.playerName = "CPU Level Default";
				defaultLevelAi.side = PlayerTile.PlayerSideEnum.CPU;
				defaultLevelAi.piecesLeftText = Singleton<GameReferenceHolder>.Instance.player2PiecesLeftText;
				players[1] = defaultLevelAi;
				break;
		}
	}
    public override void ValidateSwitch(Tile SelectedTile, Tile tile)
    {
        // The dice are thrown before any check, so they are thrown even for moves that are
        // rejected.
        ThrowDice();

        if (activePlayer == null)
            return;

        bool canSwitch = false;
        bool isBattle = false;

        // Only orthogonal neighbours pass. From (2,3), the tile (3,3) is accepted, but (3,4) fails
        // because neither coordinate matches.
        if ((Mathf.Abs((SelectedTile.position.x - tile.position.x)) == 1 || Mathf.Abs((SelectedTile.position.y - tile.position.y)) == 1)   //Neighbour tile
            && (SelectedTile.position.x == tile.position.x || SelectedTile.position.y == tile.position.y) //no diagonal neighbours
            )   //Check if the selected Tile is a neighbour
        {
            if (tile.Item == null)//We take empty tile
            {
                // The item is assigned to the target at once, but the source tile is cleared only
                // after the reposition animation ends.
                tile.Item = SelectedTile.Item;

				tile.Item.transform.localEulerAngles = new Vector3(-10, 0, 0);
				
                tile.Item.transform.SetParent(tile.transform);

                canSwitch = true;
                StartCoroutine(RepositionItem(tile.Item, () =>
                {
                    tile.Item.transform.localScale = Vector3.one;
                    SelectedTile.Item = null;

                    currentTurn++;
                    SetActivePlayer();
                    if (selectedTile != null) selectedTile.Selected = false;
                    selectedTile = null;
                }));
            }
            else //We have an object to already in this tile. Do battle
            {
                // A move onto the player's own piece or an obstacle is cancelled: the selection is
                // cleared and the turn does not advance.
                if (tile.Item.playerSide == SelectedTile.Item.playerSide || tile.Item.playerSide == PlayerTile.PlayerSideEnum.Obstacle)
                {
                    if (selectedTile != null) selectedTile.Selected = false;
                    selectedTile = null;
                    return;
                }
                isBattle = true;
                InitiateBattle(SelectedTile, tile, () =>
                {
                    currentTurn++;
                    SetActivePlayer();
                    if (selectedTile != null) selectedTile.Selected = false;
                    selectedTile = null;
                });
            }
        }
        // A started move or battle clears the selection in its callback, while a tile that is not
        // a neighbour clears it here.
        if (canSwitch || isBattle) return;
        if (selectedTile != null) selectedTile.Selected = false;
        selectedTile = null;
    }
	public override void CleanUp()
	{
		base.CleanUp();
		selectedTile = null;
		Destroy(Singleton<GameReferenceHolder>.Instance.player2Object.GetComponent<AIPlayer>());
	}
}
