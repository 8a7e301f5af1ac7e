/*
 * Checks the board game's rules in a single process. Each test reopens the game through Game.Open,
 * starts a match, edits the board by clearing tiles or placing obstacles, then drives clicks,
 * moves and frame steps. It then asserts on what tiles hold, whose turn it is, the text on screen
 * and the statistics kept in Locals. Tiles are named by column and row, as in "Tile 3-1". In these
 * setups the human's pieces sit in the low rows and the CPU's in the high ones. DiceSeed finds a
 * seed for which the game's dice roll gives the outcome a clash test needs.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using Xunit;
using Zalletra;
using Side = PlayerTile.PlayerSideEnum;
using State = PlayerTile.PlayerTileStateEnum;

public class RuleTests
{
    [Fact]
    public void MovesGoOneOrthogonalStepNeverOntoOwnPieceOrObstacle()
    {
        Game.Open();
        Game.StartMatch();
        PlayerTile piece = Game.Tile(3, 1).Item;
        Game.Clear(Game.Tile(4, 2));
        Game.Clear(Game.Tile(3, 2));
        Game.Clear(Game.Tile(3, 3));
        Game.Clear(Game.Tile(2, 2)).SetObstacle();
        // The turn counter is kept so the later direct call to ValidateSwitch can be shown not to
        // advance it.
        int turn = Game.Field<int>(Game.Switcher, "currentTurn");

        // Four moves that must be refused: a diagonal step, a two-tile step, a step onto the
        // human's own piece at 3-0, and a step onto the obstacle at 2-2.
        foreach (var (from, to) in new[] { ("Tile 3-1", "Tile 4-2"), ("Tile 3-1", "Tile 3-3"), ("Tile 3-1", "Tile 3-0"), ("Tile 2-1", "Tile 2-2") })
        {
            Game.Click(from);
            Game.Click(to);
            Game.Step(30);
        }

        Assert.Same(piece, Game.Tile(3, 1).Item);
        // A refused move also drops the selection, so the piece is left unselected.
        Assert.False(Game.Tile(3, 1).Selected);
        Assert.Null(Game.Tile(4, 2).Item);
        Assert.Null(Game.Tile(3, 3).Item);
        Assert.Equal(Side.Player, Game.Tile(3, 0).Item.playerSide);
        Assert.Equal(Side.Player, Game.Tile(2, 1).Item.playerSide);
        Assert.Equal(Side.Obstacle, Game.Tile(2, 2).Item.playerSide);
        // The CPU hands its step straight to ValidateSwitch, with no piece selected.
        Game.Switcher.ValidateSwitch(Game.Tile(3, 1), Game.Tile(3, 0));
        // An unselected, invalid step neither advances the turn counter nor hands the turn to the
        // CPU.
        Assert.Equal(turn, Game.Field<int>(Game.Switcher, "currentTurn"));
        Assert.True(Game.HumanTurn);

        // A single orthogonal step into the cleared tile 3-2 is accepted and passes the turn.
        Game.Move(Game.Tile(3, 1), Game.Tile(3, 2));
        Assert.Same(piece, Game.Tile(3, 2).Item);
        Assert.Null(Game.Tile(3, 1).Item);
        Assert.False(Game.HumanTurn);
    }

    [Fact]
    public void Level1CpuKeepsTryingWhenItsOnlyPieceFindsNoPath()
    {
        Game.Open();
        Game.StartMatch();
        Game.CpuPieces(0, 6);
        // Everything outside this list is cleared: the three human pieces in the corner, a free
        // human piece at 4-1, and the CPU's pieces in row 4.
        var keep = new[] { "Tile 0-0", "Tile 1-0", "Tile 0-1", "Tile 4-1", "Tile 0-4", "Tile 3-4", "Tile 6-4" };
        foreach (Tile tile in GameManager.Instance.gameBoard.tiles.Where(t => !keep.Contains(t.name)))
        {
            Game.Clear(tile);
        }
        // Three of the four human pieces are walled into the corner, so most targets drawn have no path.
        foreach (Tile wall in new[] { Game.Tile(2, 0), Game.Tile(1, 1), Game.Tile(0, 2) })
        {
            wall.SetObstacle();
        }
        // Both counts are rebuilt after the edits, so they reflect the cleared and walled board
        // rather than the starting one.
        GameManager.Instance.gameBoard.SetWalkableTiles();
        Game.Switcher.SetTileCount();

        // The 2 is passed the same way DiceSeed's result is passed in the clash test.
        Game.Move(Game.Tile(4, 1), Game.Tile(4, 2), 2);
        Game.Step(60);
        // The CPU piece has left 3-4 and the turn is back with the human, so the CPU kept drawing
        // targets until one had a path.
        Assert.Null(Game.Tile(3, 4).Item);
        Assert.True(Game.HumanTurn);
    }

    [Fact]
    public void BombRefusedWhereItWallsPiecesOff()
    {
        Game.Open();
        // A bomb at 1-0 next to the treasure at 0-1 would shut in the piece at 0-0, so it is
        // refused: 1-0 stays a peon and placement goes on.
        Game.StartMatch(treasure: "Tile 0-1", bomb: "Tile 1-0");

        Assert.Equal(State.Peon, Game.Tile(1, 0).Item.playerTileState);
        Assert.Equal(Switcher.GameState.BombPlacing, Game.Switcher.gameState);

        Game.Click("Tile 2-0");
        Game.Step(60);
        Assert.Equal(State.Bomb, Game.Tile(2, 0).Item.playerTileState);
        Assert.Equal(Switcher.GameState.Playing, Game.Switcher.gameState);
    }

    // The seed after which the game's ThrowDice gives the human the higher or the lower roll.
    private static int DiceSeed(bool humanWins)
    {
        // The loop has no upper bound and returns the first seed, counting from 1, that gives the
        // wanted result.
        for (int seed = 1; ; seed++)
        {
            UnityEngine.Random.InitState(seed);
            int human, cpu;
            // Same draws as the game's roll: Range(1, 7) gives 1 to 6, and both dice are drawn
            // again until they differ, so every clash has a winner.
            do
            {
                human = UnityEngine.Random.Range(1, 7);
                cpu = UnityEngine.Random.Range(1, 7);
            }
            while (human == cpu);
            if (human > cpu == humanWins)
            {
                return seed;
            }
        }
    }

    [Fact]
    public void ClashOfPeonsGoesToHigherDice()
    {
        foreach (bool humanWins in new[] { true, false })
        {
            Game.Open();
            Game.StartMatch();
            Game.CpuPieces(0, 6);
            Tile attacker = Game.Front(3);
            Tile defender = Game.Tile(3, 4);
            PlayerTile mine = attacker.Item;
            PlayerTile theirs = defender.Item;

            // The seed fixes the roll, so the clash goes the way humanWins asks.
            Game.Move(attacker, defender, DiceSeed(humanWins));

            var players = Game.Switcher.players;
            // players[0] is the human and players[1] the CPU, here and in the counts below.
            Assert.Equal(humanWins, players[0].Dice.Number > players[1].Dice.Number);
            Assert.Null(attacker.Item);
            Assert.Same(humanWins ? mine : theirs, defender.Item);
            // Compared with == rather than Assert.Null, because a destroyed Unity object equals
            // null only through Unity's overloaded operator.
            Assert.True((humanWins ? theirs : mine) == null);
            // Both sides start with 14 pieces, and the loser of the clash drops to 13.
            Assert.Equal(humanWins ? "14" : "13", players[0].piecesLeftText.text);
            Assert.Equal(humanWins ? "13" : "14", players[1].piecesLeftText.text);
        }
    }

    [Fact]
    public void AttackerOfBombLoses()
    {
        Game.Open();
        Game.StartMatch();
        Game.CpuPieces(0, 3);
        // After CpuPieces(0, 3), attacking 3-4 from the front of column 3 is expected to lose, so
        // that tile holds the CPU's bomb in this setup.
        Game.Move(Game.Front(3), Game.Tile(3, 4));
        Game.Step(90);
        Assert.Equal("You lose!", Singleton<Interface>.Instance.WinLoseText.text);
        Assert.Equal(1, Locals.LosesByBomb);

        Game.Open();
        Game.StartMatch();
        // The roles are swapped by calling ProcessBomb directly: a CPU peon attacks the human's
        // bomb, so the human wins.
        Game.Switcher.ProcessBomb(Game.TileOf(Side.CPU, State.Peon), Game.TileOf(Side.Player, State.Bomb), null);
        Game.Step(90);
        Assert.Equal("You win!", Singleton<Interface>.Instance.WinLoseText.text);
        Assert.Equal(1, Locals.WinsByBomb);
        Assert.Equal(1, Game.Results);
    }

    [Fact]
    public void TreasureDecidesForTheSideThatFindsIt()
    {
        Game.Open();
        Game.StartMatch();
        Game.WinByTreasure();
        Assert.Equal("You win!", Singleton<Interface>.Instance.WinLoseText.text);
        // Once the treasure is found, tile 3-4 shows the treasure sprite of the non-theme skin.
        Assert.Equal(Singleton<SkinsManager>.Instance.NonThemeSkin.Treasure, Game.Tile(3, 4).Item.GetComponent<UnityEngine.UI.Image>().sprite);
        Assert.Equal(1, Locals.WinsByTreasure);

        Game.Open();
        Game.StartMatch();
        Game.Switcher.ProcessTreasure(Game.TileOf(Side.CPU, State.Peon), Game.TileOf(Side.Player, State.Treasure), null);
        Game.Step(90);
        Assert.Equal("You lose!", Singleton<Interface>.Instance.WinLoseText.text);
        Assert.Equal(1, Locals.LosesByTreasure);
        Assert.Equal(1, Game.Results);
    }

    [Fact]
    public void SideWithoutPeonIsSkipped()
    {
        Game.Open();
        Game.StartMatch();
        Player cpu = Game.Switcher.players[1];
        // The CPU's peons are removed both from its player's Tiles list and from the board, so the
        // CPU has no piece it can move.
        foreach (Tile tile in GameManager.Instance.gameBoard.tiles.Where(t => t.Item != null && t.Item.playerSide == Side.CPU && t.Item.playerTileState == State.Peon))
        {
            cpu.Tiles.Remove(tile.Item);
            Game.Clear(tile);
        }

        Game.Move(Game.Tile(3, 1), Game.Clear(Game.Tile(3, 2)));
        Game.Step(30);
        // The CPU has no peon, so its turn is skipped and the human stays the active player.
        Assert.True(Game.HumanTurn);
        Assert.Same(Game.Switcher.players[0], Game.Field<Player>(Game.Switcher, "activePlayer"));

        Game.Move(Game.Tile(4, 1), Game.Clear(Game.Tile(4, 2)));
        Assert.Equal(Side.Player, Game.Tile(4, 2).Item.playerSide);
        // Two CPU items remain after all its peons are removed, and the human's second move did
        // not change that.
        Assert.Equal(2, GameManager.Instance.gameBoard.tiles.Count(t => t.Item != null && t.Item.playerSide == Side.CPU));
    }

    [Fact]
    public void HostAndClientTileIdsMirrorEachOther()
    {
        // The process id serves as the match's network id.
        var match = new MatchInfo { networkId = (NetworkID)(ulong)Environment.ProcessId };
        Game.Open();
        NetworkServer.Listen(match, 0);
        GameManager.Instance.StartMultiplayerGame();
        var host = GameManager.Instance.gameBoard.tiles.ToDictionary(t => t.name, t => (int)t.tileId);

        Game.Open();
        new NetworkClient().Connect(match);
        // The host from the first Open must no longer be running, so only the client side is
        // active for the second board.
        Assert.True(NetworkClient.active && !NetworkServer.active);
        GameManager.Instance.StartMultiplayerGame();
        var client = GameManager.Instance.gameBoard.tiles.ToDictionary(t => t.name, t => (int)t.tileId);
        Engine.Reset();

        Assert.Equal(42, host.Count);
        Assert.Equal(host.Keys.OrderBy(x => x), client.Keys.OrderBy(x => x));
        // The same tile name gets ids that add up to 41 on host and client; with 42 tiles (ids 0
        // to 41), host id 0 for "Tile 0-5" means client id 41.
        Assert.All(host, pair => Assert.Equal(41, pair.Value + client[pair.Key]));
        Assert.Equal(0, host["Tile 0-5"]);
        Assert.Equal(6, host["Tile 6-5"]);
    }

    [Fact]
    public void ObstacleMessageParsedIntoObstacles()
    {
        Game.Open();
        Game.Begin();
        var tiles = GameManager.Instance.gameBoard.tiles;
        int obstacles = tiles.Count(t => t.Item != null && t.Item.playerSide == Side.Obstacle);
        var free = tiles.Where(t => t.Item == null).Take(2).ToList();
        var writer = new NetworkWriter();
        // Two real tile ids followed by an empty entry, a non-numeric one and a trailing comma;
        // exactly two obstacles must result, so the other entries add none.
        new GenerateObstaclesMessage { obstacles = free[0].tileId + "," + free[1].tileId + ",,x," }.Serialize(writer);
        var message = new NetworkMessage { reader = new NetworkReader(writer.ToArray()) };

        // The message handler is private, so it is found by name and invoked through reflection
        // with the built message.
        typeof(MultiplayerManager).GetMethod("OnGenerateObstaclesReceived", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(MultiplayerManager.Instance, new object[] { message });

        Assert.All(free, t => Assert.Equal(Side.Obstacle, t.Item.playerSide));
        Assert.Equal(obstacles + 2, tiles.Count(t => t.Item != null && t.Item.playerSide == Side.Obstacle));
    }

    [Fact]
    public void FirstGameStoredInverted()
    {
        // A stored 1 reads back as false, because the flag is kept inverted.
        Game.Open(Game.Prefs(("FirstGame", 1)));
        Assert.False(Locals.FirstGame);
        Game.Begin();
        Game.Click("Tile 0-0");
        Game.Step();
        Assert.Equal(State.Treasure, Game.Tile(0, 0).Item.playerTileState);
        // With FirstGame false, placing the treasure brings up no generic panel.
        Assert.False(Game.Active("GenericPanel"));

        Locals.FirstGame = true;
        // Setting the flag to true writes 0, the inverse of the stored value.
        Assert.Equal(0, PlayerPrefs.GetInt("FirstGame", -1));
    }

    [Fact]
    public void FastestAndSlowestWinsRecorded()
    {
        Game.Open();
        Game.StartMatch();
        // Sets the private time and move counters, then has a human peon find the CPU's treasure,
        // so the win is recorded with those numbers.
        Action<float, int> win = (time, moves) =>
        {
            Engine.Set(Game.Switcher, "time", time);
            Engine.Set(Game.Switcher, "moves", moves);
            Game.Switcher.ProcessTreasure(Game.TileOf(Side.Player, State.Peon), Game.TileOf(Side.CPU, State.Treasure), null);
            Game.Step(90);
        };

        win(50, 10);
        // The first win sets both the fastest and the slowest records to the same time and move
        // count.
        Assert.Equal((50, 50, 10, 10), (Locals.FastestWinTime, Locals.SlowestWinTime, Locals.FastestWinMoves, Locals.SlowestWinMoves));
        Game.Click("Restart");
        Game.Step(5);
        Game.PlacePieces();
        win(20, 4);
        // A quicker second win lowers the fastest records and leaves the slowest at 50 and 10.
        Assert.Equal((20, 50, 4, 10), (Locals.FastestWinTime, Locals.SlowestWinTime, Locals.FastestWinMoves, Locals.SlowestWinMoves));
        // No match was lost, so the lose-time records keep their starting values of int.MaxValue
        // and 0.
        Assert.Equal((int.MaxValue, 0), (Locals.FastestLoseTime, Locals.SlowestLoseTime));
        Assert.Equal(2, Locals.WinsByTreasure);
    }
}
