/*
 * Runs a two-player match over Unity's matchmaking service and UNet messaging. A quick match joins
 * the first public match listed, or creates one if none is found; custom matches are created or
 * joined by name and password. The creating side becomes a NetworkServer and the joining side a
 * NetworkClient, and both register handlers for the AddedMsgType ids. Gameplay events (obstacle
 * layout, moves with both dice values, turn hand-off, bomb and treasure placement, rematch
 * requests) are sent by whichever side is active, and the server sends every message to
 * connections[1]. The rematch counter and flag are shared by RequestRematch,
 * OnRematchMessageReceived and DisconnectFromServer.
 */
using System.Collections.Generic;
using System.Linq;
using Zalletra;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using UnityEngine.Networking.Match;
using UnityEngine.UI;

public class MultiplayerManager : Singleton<MultiplayerManager>
{
    /// <summary>
    /// Custom ids start one past MsgType.Highest so they stay clear of the built-in UNet ids. Later
    /// members take consecutive values, so inserting or reordering a member changes the ids, and
    /// both peers must be built with the same enum.
    /// </summary>
    public enum AddedMsgType
    {
        TurnMessage = MsgType.Highest + 1,

        StartGameMessage,

        GenerateObstacles,

        ValidateSwitch,

        CurrentPlayerMessage,

        BombTreasurePlacementMessage,

        RematchMessage
    }

    /// <summary>
    /// Name given to a match created by the quick-match path.
    /// </summary>
    public string matchName = "Derp";
    /// <summary>
    /// Result of the most recent ListMatches call, replaced on each listing.
    /// </summary>
    public List<MatchInfoSnapshot> matches = new List<MatchInfoSnapshot>();
    /// <summary>
    /// Invoked with true on the server once the second connection arrives. It starts as an empty
    /// delegate, so invoking it with no subscribers does not throw.
    /// </summary>
    public System.Action<bool> matchSuccessful = delegate(bool result) { };

    /// <summary>
    /// True on the side that created the match; OnMatchJoined returns early while it is set.
    /// DisconnectFromServer clears it.
    /// </summary>
    private bool matchCreated;
    private NetworkMatch networkMatch;
    private NetworkClient networkClient;
    private bool testThing = false;

    /// <summary>
    /// Counted on the server only: it goes up for the server's own request and for each request
    /// message from the client, and 2 means both players want a rematch.
    /// </summary>
    private int rematchRequestCount = 0;
    /// <summary>
    /// Blocks a player from sending a second rematch request until a restart or disconnect resets
    /// it.
    /// </summary>
    private bool rematchRequestUsed = false;

    /// <summary>
    /// Time.time of the last disconnect message, used to debounce repeated disconnect events.
    /// </summary>
    private float LastDisconnectReceived;

    void Start()
    {
        // Every matchmaking call uses this component, so none of them may run before Start.
        networkMatch = gameObject.AddComponent<NetworkMatch>();
    }

    public void CreateOrJoinMatch(Text text)
    {
        // Lists up to 20 public matches in request domain 1, the same domain CreateMatch uses
        // below; password-protected matches are filtered out.
        networkMatch.ListMatches(0, 20, "", true, 0, 1, (success, extended, responseData) =>
        {
            matches = new List<MatchInfoSnapshot>();

            // The list is reset first, so a failed or empty listing falls through to creating a
            // match.
            if (success && responseData.Any())
                matches = responseData.ToList();

            if (matches.Any())
            {
                networkMatch.JoinMatch(matches.FirstOrDefault().networkId, "", "", "", 0,
                    1, OnMatchJoined);

                text.text = "You found a match. Connecting...";
                return;
            }
            // Creates a public two-player match with no password; OnInternetMatchCreate turns this
            // side into the server.
            networkMatch.CreateMatch(matchName, 2, true, "", "", "", 0, 1, OnInternetMatchCreate);

            text.text = "Quickmatch created. Looking for players...";
        });
    }

    public void CreateCustomMatch(string matchName, string password, Text text)
    {

        // Tears down any previous session first; passing true suppresses the "Disconnected" popup.
        DisconnectFromServer(true);

        networkMatch.CreateMatch(matchName, 2, true, password, "", "", 0, 1, OnInternetMatchCreate);

        text.text = "Custom match created. Waiting for players...";
    }

    public void ConnectToCustomMatch(string matchName, string password, Text text)
    {

        DisconnectFromServer(true);

        // Filters by the typed name and keeps private matches, so password-protected matches can
        // be found.
        networkMatch.ListMatches(0, 20, matchName, false, 0,
            1, (success, extended, responseData) =>
        {
            matches = success ? responseData.ToList() : new List<MatchInfoSnapshot>();

            // Joins only when exactly one match matches the name; with zero or several nothing is
            // joined and the status text stays as it was.
            if (matches.Count == 1)
            {
                networkMatch.JoinMatch(matches.FirstOrDefault().networkId, password, "", "", 0,
                    1, OnMatchJoined);

                text.text = "You found a match. Connecting...";
            }
        });

    }

    /// <summary>
    /// On success, builds the client side: it sets the relay access token, creates a NetworkClient,
    /// registers the Connect handler before Connect, then registers the game handlers in the same
    /// call. On failure nothing happens.
    /// </summary>
    private void OnMatchJoined(bool success, string extendedInfo, MatchInfo responseData)
    {
        if (success)
        {
            // The side that created the match never sets up a client for it.
            if (matchCreated)
                return;

            Utility.SetAccessTokenForNetwork(responseData.networkId, responseData.accessToken);
            networkClient = new NetworkClient();
            networkClient.RegisterHandler(MsgType.Connect, OnConnected);
            networkClient.Connect(responseData);

            networkClient.RegisterHandler((short)MultiplayerManager.AddedMsgType.TurnMessage,
                OnTurnReceived);
            networkClient.RegisterHandler((short)MultiplayerManager.AddedMsgType.StartGameMessage,
                OnStartGameMessageReceived);
            networkClient.RegisterHandler((short)MultiplayerManager.AddedMsgType.GenerateObstacles,
                OnGenerateObstaclesReceived);
            networkClient.RegisterHandler((short)MultiplayerManager.AddedMsgType.ValidateSwitch,
                OnValidateMovementReceived);
            networkClient.RegisterHandler((short)MultiplayerManager.AddedMsgType.CurrentPlayerMessage,
                OnCurrentPlayerMessageReceived);
            networkClient.RegisterHandler((short)MultiplayerManager.AddedMsgType.BombTreasurePlacementMessage,
                OnBombTreasurePlacementReceived);
            networkClient.RegisterHandler(MsgType.Disconnect, OnPlayerDisconnect);
            networkClient.RegisterHandler((short)MultiplayerManager.AddedMsgType.RematchMessage,
                OnRematchMessageReceived);
        }
    }

    /// <summary>
    /// A disconnect more than 2 seconds after the previous one tears the session down and shows the
    /// popup; one within 2 seconds only updates the timestamp. For example, messages at 10.0 and
    /// 11.5 cause one tear-down. The field starts at 0, so a disconnect before Time.time passes 2
    /// is ignored.
    /// </summary>
    void OnPlayerDisconnect(NetworkMessage netMsg)
    {
        if (Time.time - LastDisconnectReceived > 2)
        {
            DisconnectFromServer(false);
        }
        LastDisconnectReceived = Time.time;
    }

    void OnStartGameMessageReceived(NetworkMessage netMsg)
    {
        // Finds the panel whose runtime type is MultiplayerPanel and switches from the matchmaking
        // UI to the game.
        var multiplayerPanel = (MultiplayerPanel) Singleton<Interface>.Instance.Panels.Find(x => x.GetType() == System.Type.GetType("MultiplayerPanel"));
        multiplayerPanel.CloseMultiplayerInterface();
    }

    private void OnMatchList(bool success, string extendedInfo, List<MatchInfoSnapshot> responseData)
    {
        if (success && responseData.Any())
            matches = responseData.ToList();
    }

    /// <summary>
    /// On success, this side becomes the server. It listens through the relay described by
    /// responseData, passing 9000 as the listen port, and registers the same handlers as the
    /// client, except GenerateObstacles, which only the server sends.
    /// </summary>
    private void OnInternetMatchCreate(bool success, string extendedInfo, MatchInfo responseData)
    {
        if (success)
        {
            matchCreated = true;

            Utility.SetAccessTokenForNetwork(responseData.networkId, responseData.accessToken);
            NetworkServer.Listen(responseData, 9000);

            NetworkServer.RegisterHandler(MsgType.Connect, OnConnected);
            NetworkServer.RegisterHandler((short)MultiplayerManager.AddedMsgType.TurnMessage,
                OnTurnReceived);
            NetworkServer.RegisterHandler((short)MultiplayerManager.AddedMsgType.StartGameMessage,
                OnStartGameMessageReceived);
            NetworkServer.RegisterHandler((short)MultiplayerManager.AddedMsgType.ValidateSwitch,
                OnValidateMovementReceived);
            NetworkServer.RegisterHandler((short)MultiplayerManager.AddedMsgType.CurrentPlayerMessage,
                OnCurrentPlayerMessageReceived);
            NetworkServer.RegisterHandler((short)MultiplayerManager.AddedMsgType.BombTreasurePlacementMessage,
                OnBombTreasurePlacementReceived);
            NetworkServer.RegisterHandler(MsgType.Disconnect, OnPlayerDisconnect);
            NetworkServer.RegisterHandler((short) MultiplayerManager.AddedMsgType.RematchMessage,
                OnRematchMessageReceived);
        }
    }

    /// <summary>
    /// Sets testThing true for five seconds through the coroutine below.
    /// </summary>
    private void OnTurnReceived(NetworkMessage netMsg)
    {
        StartCoroutine(StartNetworkTest());
    }

    private IEnumerator StartNetworkTest()
    {
        testThing = true;
        yield return new WaitForSeconds(5f);
        testThing = false;
    }

    /// <summary>
    /// Runs on both sides. The server waits until it holds two connections, then starts its game,
    /// fires matchSuccessful and tells the client to start; a client starts its game as soon as it
    /// connects.
    /// </summary>
    public void OnConnected(NetworkMessage msg)
    {

        if ((NetworkServer.connections.Count == 2 && NetworkServer.active))
        {
            GameManager.Instance.StartMultiplayerGame();
            matchSuccessful(true);
            NetworkServer.SendToClient(NetworkServer.connections[1].connectionId,
                (short) AddedMsgType.StartGameMessage,
                new StartGameMessage
                {
                    startGame = true
                });
        }
        if (NetworkClient.active)
        {
            GameManager.Instance.StartMultiplayerGame();
        }

    }

    /// <summary>
    /// Builds a comma-separated id list with a trailing comma; for example, tiles 3 and 17 give
    /// "3,17,". The receiver drops the empty last piece.
    /// </summary>
    public void GenerateObstacles(List<Tile> obstacleTiles)
    {
        string obstaclesString = string.Empty;

        foreach (Tile t in obstacleTiles)
        {
            obstaclesString += t.tileId + ",";
        }
        StartCoroutine(SendGenerateObstaclesToClient(obstaclesString));
    }

    /// <summary>
    /// Waits half a second, then sends the obstacle string to the client at connections[1].
    /// </summary>
    private IEnumerator SendGenerateObstaclesToClient(string obstaclesString)
    {
        yield return new WaitForSeconds(0.5f);
        NetworkServer.SendToClient(NetworkServer.connections[1].connectionId, (short)MultiplayerManager.AddedMsgType.GenerateObstacles,
            new GenerateObstaclesMessage
            {
                obstacles = obstaclesString
            });
    }

    private void OnGenerateObstaclesReceived(NetworkMessage netMsg)
    {
        // Splits on commas and keeps only pieces that parse as short. For example, "3,17," yields
        // [3, 17]; empty or non-numeric pieces are skipped without error.
        var msg = netMsg.ReadMessage<GenerateObstaclesMessage>();
        List<short> obstaclesShortIds = new List<short>();
        string[] splitString = msg.obstacles.Split(',');
        for (int i = 0; i < splitString.Length; i++)
        {
            short obstacleId;
            if (!string.IsNullOrEmpty(splitString[i]) && short.TryParse(splitString[i], out obstacleId))
            {
                obstaclesShortIds.Add(obstacleId);
            }
        }

        GameManager.Instance.gameBoard.GenerateObstacles(obstaclesShortIds);
    }

    /// <summary>
    /// Sends the same move from whichever side is active. Both dice values are included so the
    /// receiver can overwrite its own dice before replaying the switch.
    /// </summary>
    public void ProcessMovement(Tile startingTile, Tile endingTile, int serverDice, int clientDice)
    {
        if (NetworkServer.active)
        {
            NetworkServer.SendToClient(NetworkServer.connections[1].connectionId, (short)MultiplayerManager.AddedMsgType.ValidateSwitch,
                new ValidateMovementMessage
                {
                    startingTileId = startingTile.tileId,
                    endingTileId = endingTile.tileId,
                    serverDice = serverDice,
                    clientDice = clientDice
                });
        }
        if (NetworkClient.active)
        {
            networkClient.Send((short)MultiplayerManager.AddedMsgType.ValidateSwitch,
                new ValidateMovementMessage
                {
                    startingTileId = startingTile.tileId,
                    endingTileId = endingTile.tileId,
                    serverDice = serverDice,
                    clientDice = clientDice
                });
        }
    }

    private void OnValidateMovementReceived(NetworkMessage netMsg)
    {
        var msg = netMsg.ReadMessage<ValidateMovementMessage>();
        // Resolves both tile ids against the local board; if either is unknown the move is
        // ignored.
        Tile startingTile = GameManager.Instance.gameBoard.tiles.Where(x => x.tileId == msg.startingTileId).FirstOrDefault();
        Tile endingTile = GameManager.Instance.gameBoard.tiles.Where(x => x.tileId == msg.endingTileId).FirstOrDefault();

        if (startingTile == null || endingTile == null)
            return;

        // serverDice is written to the Player-side dice and clientDice to the CPU-side dice, on
        // whichever peer receives the message.
        GameManager.Instance.switcher.players.Where(x => x.side == PlayerTile.PlayerSideEnum.Player).FirstOrDefault().Dice.Number
            = msg.serverDice;
        GameManager.Instance.switcher.players.Where(x => x.side == PlayerTile.PlayerSideEnum.CPU).FirstOrDefault().Dice.Number
        = msg.clientDice;

        GameManager.Instance.switcher.ProcessSwitch(startingTile, endingTile);
    }

    /// <summary>
    /// Passes the received serverTurn flag to RegisterActivePlayer.
    /// </summary>
    private void OnCurrentPlayerMessageReceived(NetworkMessage netMsg)
    {
        var msg = netMsg.ReadMessage<CurrentPlayerMessage>();
        GameManager.Instance.switcher.RegisterActivePlayer(msg.serverTurn);
    }

    /// <summary>
    /// Each side sends the flag that names the other side: the server sends false and the client
    /// sends true. The message therefore hands the turn to the receiver.
    /// </summary>
    public void SendCurrentPlayerMessage()
    {
        if (NetworkServer.active)
            NetworkServer.SendToClient(NetworkServer.connections[1].connectionId, (short)MultiplayerManager.AddedMsgType.CurrentPlayerMessage,
                new CurrentPlayerMessage
                {
                    serverTurn = false
                });
        if (NetworkClient.active)
            networkClient.Send((short)MultiplayerManager.AddedMsgType.CurrentPlayerMessage,
                new CurrentPlayerMessage
                {
                    serverTurn = true
                });
    }

    /// <summary>
    /// isServer marks the sender; the receiving handler does not read it.
    /// </summary>
    public void SendBombTreasurePlacement(short bombTileId, short treasureTileId)
    {
        if (NetworkServer.active)
        {
            NetworkServer.SendToClient(NetworkServer.connections[1].connectionId, (short)MultiplayerManager.AddedMsgType.BombTreasurePlacementMessage,
                new BombTreasurePlacements
                {
                    bombTilePlacement = bombTileId,
                    treasureTilePlacement = treasureTileId,
                    isServer = true
                });
        }
        if (NetworkClient.active)
        {
            networkClient.Send((short)MultiplayerManager.AddedMsgType.BombTreasurePlacementMessage,
                new BombTreasurePlacements
                {
                    bombTilePlacement = bombTileId,
                    treasureTilePlacement = treasureTileId,
                    isServer = false
                });
        }
    }

    /// <summary>
    /// Marks the pieces on the two received tiles as Bomb and Treasure. It returns if either tile
    /// is unknown or holds no Item. Only the server then refreshes the player pieces.
    /// </summary>
    private void OnBombTreasurePlacementReceived(NetworkMessage netMsg)
    {
        var msg = netMsg.ReadMessage<BombTreasurePlacements>();
        Tile bombTile = GameManager.Instance.gameBoard.tiles.Where(x => x.tileId == msg.bombTilePlacement).FirstOrDefault();
        Tile treasureTile = GameManager.Instance.gameBoard.tiles.Where(x => x.tileId == msg.treasureTilePlacement).FirstOrDefault();
        if (bombTile == null || treasureTile == null || bombTile.Item == null || treasureTile.Item == null)
            return;
        bombTile.Item.playerTileState
            = PlayerTile.PlayerTileStateEnum.Bomb;
        treasureTile.Item.playerTileState
            = PlayerTile.PlayerTileStateEnum.Treasure;
        if (NetworkServer.active)
        {
            GameManager.Instance.switcher.UpdatePlayerPieces();
        }
    }

    /// <summary>
    /// Shuts down whichever of server and client is active. With fromInterface false, it shows a
    /// popup whose only button returns to the main menu. Both paths clear the rematch state and
    /// matchCreated so a new match starts fresh.
    /// </summary>
    public void DisconnectFromServer(bool fromInterface)
    {
        if (NetworkServer.active)
        {
            NetworkServer.Shutdown();
        }

        if (NetworkClient.active)
        {
            networkClient.Disconnect();
            networkClient.Shutdown();
        }

        if (!fromInterface)
        {
            Singleton<Interface>.Instance.GenericPanel.Open("Disconnected", "The other player has disconnected from the game", null,
                "Go to Main Menu".InList(), new List<System.Action>() { OpenMainPanel });
        }

        rematchRequestCount = 0;
        rematchRequestUsed = false;

        matchCreated = false;
    }

    /// <summary>
    /// Returns to the main menu: it closes the play, game and popup panels and then cleans up the
    /// game. It is static so it can be handed to popups as a button action.
    /// </summary>
    public static void OpenMainPanel()
    {
        Singleton<Interface>.Instance.OpenPanel("MainPanel");
        Singleton<Interface>.Instance.ClosePanel("PlayPanel");
        Singleton<Interface>.Instance.ClosePanel("GamePanel");
        Singleton<Interface>.Instance.ClosePopup("PausePanel");
        Singleton<Interface>.Instance.ClosePopup("WinLosePanel");
        Singleton<Interface>.Instance.ClosePopup("MultiplayerPanel");
        Singleton<Interface>.Instance.GenericPanel.Close();
        Singleton<GameManager>.Instance.CleanUp();
    }

    public void RequestRematch()
    {
        if (rematchRequestUsed)
            return;

        if (NetworkServer.active)
        {
            rematchRequestCount++;

            if (rematchRequestCount == 2)
            {
                Singleton<GameManager>.Instance.RestartMultiplayerGame();
                NetworkServer.SendToClient(NetworkServer.connections[1].connectionId,
                    (short) AddedMsgType.RematchMessage,
                    new RematchMessage
                    {
                        rematchValue = 1
                    });

                // Cleared so the next game can request again; this path returns before
                // rematchRequestUsed is set below.
                rematchRequestUsed = false;
                rematchRequestCount = 0;
                return;
            }
            else
            {
                Singleton<Interface>.Instance.GenericPanel.Open("Rematch",
                    "You have requested a rematch from your opponent. Waiting for his response...",
                    null,
                    "Cancel Request".InList(), new List<System.Action>() { OpenMainPanel});

                NetworkServer.SendToClient(NetworkServer.connections[1].connectionId,
                    (short)AddedMsgType.RematchMessage,
                    new RematchMessage
                    {
                        rematchValue = 0
                    });
            }
        }
        if (NetworkClient.active)
        {
            Singleton<Interface>.Instance.GenericPanel.Open("Rematch",
                    "You have requested a rematch from your opponent. Waiting for his response...",
                    null,
                    "Cancel Request".InList(), new List<System.Action>() { OpenMainPanel });

            networkClient.Send((short)AddedMsgType.RematchMessage,
                    new RematchMessage
                    {
                        rematchValue = 0
                    });
        }

        // Reached after a request has been sent, so repeat calls do nothing until a restart or
        // disconnect clears the flag.
        rematchRequestUsed = true;
    }

    /// <summary>
    /// The server counts each request from the client. At 1 it prompts the local player to accept
    /// or reject; at 2 both have asked, so it restarts and sends 1. A client receiving 0 is
    /// prompted, and receiving 1 restarts its game.
    /// </summary>
    private void OnRematchMessageReceived(NetworkMessage netMsg)
    {
        var msg = netMsg.ReadMessage<RematchMessage>();

        if (NetworkServer.active && msg.rematchValue == 0)
        {
            rematchRequestCount++;

            if (rematchRequestCount == 1)
            {
                Singleton<Interface>.Instance.GenericPanel.Open("Rematch",
                    "The other player wants a rematch. Do you want to play again?",
                    null,
                    new List<string>()
                    {
                        "Accept", "Reject"
                    },
                    new List<System.Action>()
                    {
                        () =>
                        {
                            // Accepting on the server restarts at once and confirms with value 1,
                            // without waiting for another message.
                            Singleton<GameManager>.Instance.RestartMultiplayerGame();
                            NetworkServer.SendToClient(NetworkServer.connections[1].connectionId,
                                (short)AddedMsgType.RematchMessage,
                                new RematchMessage
                                {
                                    rematchValue = 1
                                });
                            Singleton<Interface>.Instance.ClosePopup("WinLosePanel");

                            rematchRequestCount = 0;
                            rematchRequestUsed = false;

                        },
                        OpenMainPanel
                    });
            }
            else if (rematchRequestCount == 2)
            {
                Singleton<GameManager>.Instance.RestartMultiplayerGame();

                NetworkServer.SendToClient(NetworkServer.connections[1].connectionId,
                    (short)AddedMsgType.RematchMessage,
                    new RematchMessage
                    {
                        rematchValue = 1
                    });

                Singleton<Interface>.Instance.ClosePopup("WinLosePanel");

                rematchRequestCount = 0;
                rematchRequestUsed = false;
            }

        }
        // Client side of the rematch exchange.
        if (NetworkClient.active)
        {
            if (msg.rematchValue == 0)
            {
                Singleton<Interface>.Instance.ClosePopup("WinLosePanel");
                Singleton<Interface>.Instance.GenericPanel.Open("Rematch",
                    "The other player wants a rematch. Do you want to play again?",
                    null,
                    new List<string>()
                    {
                        "Accept", "Reject"
                    },
                    new List<System.Action>()
                    {
                        () =>
                        {
                            // Accepting sends a request back, which takes the server's count to 2
                            // and brings back the restart message with value 1.
                            networkClient.Send((short)AddedMsgType.RematchMessage,
                                    new RematchMessage
                                    {
                                        rematchValue = 0
                                    });
                        },
                        OpenMainPanel
                    });

            }

            if (msg.rematchValue == 1)
            {
                // Cleared so the client can request again after the restarted game.
                rematchRequestCount = 0;
                rematchRequestUsed = false;

                Singleton<GameManager>.Instance.RestartMultiplayerGame();
            }

        }

    }
}

public class MultiplayerMessages
{

}

/// <summary>
/// Carries a single bool, written and read as one boolean.
/// </summary>
public class TestMessage : MessageBase
{
    public bool turn;

    public override void Deserialize(NetworkReader reader)
    {
        turn = reader.ReadBoolean();
    }

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(turn);
    }
}

public class StartGameMessage : MessageBase
{
    public bool startGame;

    public override void Deserialize(NetworkReader reader)
    {
        startGame = reader.ReadBoolean();
    }

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(startGame);
    }
}

/// <summary>
/// Obstacle tile ids as one comma-separated string, parsed by OnGenerateObstaclesReceived.
/// </summary>
public class GenerateObstaclesMessage : MessageBase
{
    public string obstacles;

    public override void Deserialize(NetworkReader reader)
    {
        obstacles = reader.ReadString();
    }

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(obstacles);
    }
}

/// <summary>
/// Written as two 16-bit tile ids followed by two 32-bit dice values. Deserialize must read in
/// exactly this order and these widths, so a change to one method needs the same change to the
/// other.
/// </summary>
public class ValidateMovementMessage : MessageBase
{
    public short startingTileId;
    public short endingTileId;
    public int serverDice;
    public int clientDice;

    public override void Deserialize(NetworkReader reader)
    {
        startingTileId = reader.ReadInt16();
        endingTileId = reader.ReadInt16();
        serverDice = reader.ReadInt32();
        clientDice = reader.ReadInt32();
    }

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(startingTileId);
        writer.Write(endingTileId);
        writer.Write(serverDice);
        writer.Write(clientDice);
    }
}

public class CurrentPlayerMessage: MessageBase
{
    public bool serverTurn;

    public override void Deserialize(NetworkReader reader)
    {
        serverTurn = reader.ReadBoolean();
    }

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(serverTurn);
    }
}

/// <summary>
/// Two 16-bit tile ids followed by the sender flag, read back in the same order.
/// </summary>
public class BombTreasurePlacements: MessageBase
{
    public short bombTilePlacement;
    public short treasureTilePlacement;
    public bool isServer;

    public override void Deserialize(NetworkReader reader)
    {
        bombTilePlacement = reader.ReadInt16();
        treasureTilePlacement = reader.ReadInt16();
        isServer = reader.ReadBoolean();
    }

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(bombTilePlacement);
        writer.Write(treasureTilePlacement);
        writer.Write(isServer);
    }
}

/// <summary>
/// 0 is a rematch request and 1 tells the client to restart; the value travels as a 16-bit integer.
/// </summary>
public class RematchMessage : MessageBase
{
    public short rematchValue;

    public override void Deserialize(NetworkReader reader)
    {
        rematchValue = reader.ReadInt16();
    }

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(rematchValue);
    }
}
