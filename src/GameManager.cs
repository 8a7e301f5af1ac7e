/*
 * Owns the active match. It starts a single-player or multiplayer game by adding the matching
 * board and switcher components to its own object, and removes them again on cleanup. Start caches
 * the GamePanel from the Interface panels, and the start methods use that cached panel. A restart
 * sends a rematch request to MultiplayerManager while networking is active, and otherwise rebuilds
 * the local game.
 */
using Zalletra;
using Zalletra.Systems.Ads;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

public class GameManager : Singleton<GameManager>
{
    public GameBoard gameBoard { get; private set; }
    public Switcher switcher { get; private set; }
    private GamePanel gamePanel;

    public int targetFramerate = 60;
    private void Start()
    {
        Application.targetFrameRate = targetFramerate;
        gamePanel = (GamePanel)Singleton<Interface>.Instance.Panels.Where(x => x.GetType() == typeof(GamePanel)).FirstOrDefault();
    }
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }

	public AdsSystem adsSystem;

    public void StartGame()
    {
        // The countdown text is hidden in single-player and shown in multiplayer.
        gamePanel.timer.enabled = false;

        gameBoard = gameObject.AddComponent<SingleplayerGameBoard>();
        switcher = gameObject.AddComponent<SingleplayerSwitcher>();
		switcher._adsSystem = adsSystem;

        gamePanel.StartGame();
        gameBoard.StartGame();
        switcher.StartGame();
    }

    public void CleanUp()
    {
        GameCleanUp();

        Singleton<MultiplayerManager>.Instance.DisconnectFromServer(true);
    }

    private void GameCleanUp()
    {
        if (gameBoard != null)
        {
            gameBoard.CleanUp();
            // Each component cleans up its own objects before the component itself is removed.
            Destroy(gameBoard);
        }
        if (switcher != null)
        {
            switcher.CleanUp();
            Destroy(switcher);
        }

        gamePanel.time = 0;

        // A TimeSpan of 0 seconds formats as 00:00:00, and cutting the first three characters
        // leaves mm:ss; 75 seconds would show 01:15.
        string mixed = new System.TimeSpan(0, 0, gamePanel.time).ToString();
        gamePanel.timer.text = mixed.Substring(3, mixed.Length - 3);
    }

    public void StartMultiplayerGame()
    {
        gamePanel.timer.enabled = true;

        gameBoard = gameObject.AddComponent<MultiplayerGameBoard>();
        switcher = gameObject.AddComponent<MultiplayerSwitcher>();
		switcher._adsSystem = adsSystem;

        // Set before the board's StartGame, so it is already in place while the board is built.
        gameBoard.isMultiplayer = true;
        gameBoard.StartGame();
        switcher.StartGame();
    }
	
    public void RestartGame()
    {       
        // While a server or client is running, a restart goes through the rematch request instead
        // of a local rebuild.
        if (NetworkServer.active || NetworkClient.active)
        {
            Singleton<MultiplayerManager>.Instance.RequestRematch();
        }
        else 
        {
            GameCleanUp();
            StartGame();
        }

	}
	
    public void RestartMultiplayerGame()
    {
		GameCleanUp();
		StartMultiplayerGame();
		Singleton<Interface>.Instance.GenericPanel.Close();
	}
}
