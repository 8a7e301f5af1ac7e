using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Zalletra;

/// <summary>
/// Whole-flow checks: each test opens the game through Game.Open and drives it by clicks and frame
/// steps.
/// </summary>
public class JobTests
{
    [Fact]
    public void StartShowsMainMenuInSavedSkin()
    {
        // The saved skin index 1 must come up as the Night theme on the first line of the host's
        // screen.
        Game.Open(Game.Prefs(("skin", 1)));

        string[] screen = Host.Show().Split('\n');
        Assert.Equal("Theme: Night", screen[0].Trim());
        Assert.True(Game.Active("MainPanel"));
        Assert.Contains(screen, line => line.StartsWith("[MainPanel]") && line.Contains("<Play>"));
        Assert.False(Game.Active("GamePanel"));
    }

    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    [InlineData(3)]
    public void SinglePlayerMatchAtEachLevelEndsWithRecordedResult(int level)
    {
        Game.Open(seed: level);
        Game.StartMatch(level);
        Assert.Equal(level, Game.Switcher.CPULevel);
        // players[1] is the CPU side, named after the level picked at start.
        Assert.Equal("CPU Level " + level, Game.Switcher.players[1].playerName);

        Game.PlayToResult(level);
        // Frames are stepped after the deciding move so that the result panel checked below has
        // come up.
        Game.Step(60);

        Assert.True(Game.Active("WinLosePanel"));
        Assert.Equal(1, Game.Results);
        // One result was recorded, so a win total of one means the human won, and the text must
        // agree.
        bool won = Locals.WinsByBomb + Locals.WinsByTreasure == 1;
        Assert.Equal(won ? "You win!" : "You lose!", Singleton<Interface>.Instance.WinLoseText.text);
        // One finished match must raise the private advertising counter to exactly 1.
        Assert.Equal(1, Game.Field<int>(GameManager.Instance.adsSystem, "_advertisingValue"));
    }

    [Fact]
    public void RestartStartsFreshBoard()
    {
        Game.Open();
        Game.StartMatch();
        Game.WinByTreasure();
        Assert.True(Game.Active("WinLosePanel"));

        // Restart must hide the result and go back to treasure placing on a rebuilt board: 42
        // tiles, 14 human peons and 14 CPU pieces.
        Game.Click("Restart");
        Game.Step(5);

        Assert.False(Game.Active("WinLosePanel"));
        Assert.True(Game.Active("GamePanel"));
        Assert.Equal(Switcher.GameState.TreasurePlacing, Game.Switcher.gameState);
        var pieces = GameManager.Instance.gameBoard.tiles.Where(t => t.Item != null).Select(t => t.Item).ToList();
        Assert.Equal(42, GameManager.Instance.gameBoard.tiles.Count);
        Assert.Equal(14, pieces.Count(p => p.playerSide == PlayerTile.PlayerSideEnum.Player && p.playerTileState == PlayerTile.PlayerTileStateEnum.Peon));
        Assert.Equal(14, pieces.Count(p => p.playerSide == PlayerTile.PlayerSideEnum.CPU));
        Assert.Equal("14", Singleton<GameReferenceHolder>.Instance.player2PiecesLeftText.text);

        // The first click in treasure placing sets the treasure; the result count stays 1, so
        // restarting adds no result.
        Game.Click("Tile 4-1");
        Assert.Equal(PlayerTile.PlayerTileStateEnum.Treasure, Game.Tile(4, 1).Item.playerTileState);
        Assert.Equal(1, Game.Results);
    }

    [Fact]
    public void MainMenuFromPauseAndAfterResult()
    {
        Game.Open();
        Game.StartMatch();
        Game.Click("Pause");
        Assert.True(Game.Active("PausePanel"));
        Game.Click("Main Menu");

        Assert.True(Game.Active("MainPanel"));
        Assert.False(Game.Active("PausePanel") || Game.Active("GamePanel"));
        // A destroyed board is not reference-null, but compares equal to null through Object's ==
        // operator, hence Assert.True with == rather than Assert.Null.
        Assert.True(GameManager.Instance.gameBoard == null);
        Assert.False(Game.Active("Tile 0-0"));

        Game.StartMatch();
        Game.WinByTreasure();
        Game.Click("Main Menu");

        Assert.True(Game.Active("MainPanel"));
        Assert.False(Game.Active("WinLosePanel") || Game.Active("GamePanel"));
        Assert.True(GameManager.Instance.switcher == null);
    }

    [Fact]
    public void TutorialPopupsOnFirstGame()
    {
        Game.Open();
        Assert.True(Locals.FirstGame);
        Game.Begin();
        Config config = Singleton<SkinsManager>.Instance.Config;
        var panel = Singleton<Interface>.Instance.GenericPanel;

        // With FirstGame set, the first placement must bring up the bomb tutorial popup, which OK
        // closes.
        Game.Click("Tile 2-0");
        Assert.True(Game.Active("GenericPanel"));
        Assert.Equal(config.TutorialBombTitle, panel.titleText.text);
        Game.Click("OK");
        Assert.False(Game.Active("GenericPanel"));

        Game.Click("Tile 3-0");
        // After the second placement the tutorial-ended popup shows, and FirstGame is already
        // cleared before OK is pressed.
        Game.Step(60);
        Assert.True(Game.Active("GenericPanel"));
        Assert.Equal(config.TutorialEndedTitle, panel.titleText.text);
        Assert.False(Locals.FirstGame);
        Game.Click("OK");
        Assert.False(Game.Active("GenericPanel"));
        Assert.Equal(Switcher.GameState.Playing, Game.Switcher.gameState);
    }

    [Fact]
    public void TutorialSlideshowNotShownAgainOnceTicked()
    {
        // The same prefs are opened again at the end, so the ticked box must be saved in them.
        string prefs = Game.Prefs();
        Game.Open(prefs);
        Assert.True(Game.Active("TutorialContent"));
        var counter = Game.Find("Counter").GetComponent<UnityEngine.UI.Text>();
        Assert.Equal("1 / 4", counter.text);

        // Previous on the first slide must keep the counter at 1 / 4; each click gets 40 frames
        // before the counter is read.
        Game.Click("Previous");
        Game.Step(40);
        Assert.Equal("1 / 4", counter.text);
        Game.Click("Next");
        Game.Step(40);
        Assert.Equal("2 / 4", counter.text);
        Game.Click("Next");
        Game.Step(40);
        Game.Click("Previous");
        Game.Step(40);
        Assert.Equal("2 / 4", counter.text);

        // Closing with the box ticked must keep the slideshow from opening again with the same
        // prefs.
        Host.Set("DontShowAgain", "on");
        Game.Click("Close");
        Assert.False(Game.Active("TutorialContent"));

        Game.Open(prefs);
        Assert.False(Game.Active("TutorialContent"));
        Assert.True(Game.Active("MainPanel"));
    }

    [Fact]
    public void StatisticsAndSkinKeptForNewScene()
    {
        string prefs = Game.Prefs();
        Game.Open(prefs);
        var skins = Singleton<SkinsManager>.Instance;
        skins.ActiveThemeSkin = skins.ThemeSkins.Find(x => x.name == "Night");
        Game.StartMatch();
        Game.WinByTreasure();
        Assert.Equal(1, Locals.WinsByTreasure);

        // Reopening with the same prefs must bring back the skin, the win count and the cleared
        // FirstGame.
        Game.Open(prefs);

        Assert.Equal("Night", Singleton<SkinsManager>.Instance.ActiveThemeSkin.name);
        Assert.StartsWith("Theme: Night", Host.Show());
        Assert.Equal(1, Locals.WinsByTreasure);
        Assert.False(Locals.FirstGame);
    }

    [Fact]
    public void AudioVolumesFollowSoundAndMusicSettings()
    {
        // Both settings saved as 0: music starts at volume 0 and a button sound plays at volume 0.
        Game.Open(Game.Prefs(("Sound", 0), ("Music", 0)));
        var music = Game.Find("MusicSource").GetComponent<AudioSource>();
        var played = new List<(string clip, float volume)>();
        // Played is a static event, so the handler is removed in finally to keep it out of later
        // tests.
        Action<AudioSource, AudioClip> record = (source, clip) => played.Add((clip.name, source.volume));
        AudioSource.Played += record;
        try
        {
            Assert.Equal(0f, music.volume);
            Game.Click("Close");
            Assert.Equal(("ButtonPress", 0f), played.Last());

            // The new settings reach the sources through the two Update calls before the volumes
            // are checked.
            Locals.Sound = 1;
            Locals.Music = 1;
            AudioPlayer.Instance.UpdateSoundVolume();
            AudioPlayer.Instance.UpdateMusicVolume();
            Assert.Equal(1f, music.volume);
            AudioPlayer.Instance.Play("Win");
            Assert.Equal(("Win", 1f), played.Last());
        }
        finally
        {
            AudioSource.Played -= record;
        }
    }

    [Fact]
    public void EscapeQuits()
    {
        Game.Open();
        // The key counts as down only in the next frame, so no quit is requested until one Step
        // has run.
        Engine.PressKey(KeyCode.Escape);
        Assert.False(Engine.QuitRequested);
        Game.Step();
        Assert.True(Engine.QuitRequested);
    }
}
