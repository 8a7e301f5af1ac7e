/*
 * Builds the whole game setup in code. First come ScriptableObject assets: events, two ad
 * providers, the ads system, two themes, the other skins and the config. Then come scene objects
 * with their components, two prefabs, and the interface panels, whose buttons are wired to
 * Interface and panel methods. Fields without public access are written by name through
 * Engine.Set. Engine.Loading stays true while all of this is built. Once it is cleared, the assets
 * and then the root objects are woken in a fixed order. One Engine.Step follows before the
 * multiplayer popup is closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zalletra;
using Zalletra.Systems.Ads;
using Zalletra.Systems.Ads.Providers;
using Zalletra.Systems.Core.Events;
using Zalletra.Systems.Core.Events.MonoBehaviour;

/// <summary>
/// Builds in code the objects the game's scene would hold, with their serialized values, and wakes them as
/// Unity does when it loads a scene. Art and sounds are named blank placeholders.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Host.Main calls this after the optional seeding and before its frame loop starts.
    /// </summary>
    public static void Build()
    {
        // Stays true until every object and reference below is in place. It is cleared just before
        // the Wake calls at the end.
        Engine.Loading = true;

        // Assets
        var pauseEvent = Asset<BoolEvent>("PauseEvent");
        // The provider's identifiers and options are written through Engine.Set, by field name,
        // with values built by AdId.
        var adMob = Asset<AdProvider_AdMob>("AdProvider_AdMob");
        Engine.Set(adMob, "_appId", AdId("app", "ca-app-pub-0000000000000000~0000000000"));
        Engine.Set(adMob, "_videoId", AdId("video", "ca-app-pub-0000000000000000/0000000001"));
        Engine.Set(adMob, "_bannerId", AdId("banner", "ca-app-pub-0000000000000000/0000000002"));
        Engine.Set(adMob, "_testDevices", new string[0]);
        Engine.Set(adMob, "_autoCacheIntestitials", true);
        // The interstitial list is added to, not replaced, so its identifier joins whatever the
        // asset already holds.
        adMob._interstitialIds.Add(AdId("default", "ca-app-pub-0000000000000000/0000000003"));
        var editor = Asset<AdProvider_Editor>("AdProvider_Editor");
        Engine.Set(editor, "_adAvailability", true);
        Engine.Set(editor, "_videoAvailable", true);
        // Each editor canvas gets one button per tuple. AdCanvas adds the given component type to
        // that button and points it back at this provider.
        Engine.Set(editor, "_videoCanvas", AdCanvas("VideoCanvas", editor, ("Success", typeof(AdProvider_EditorSuccessButton)), ("Fail", typeof(AdProvider_EditorFailButton))));
        Engine.Set(editor, "_interstitialCanvas", AdCanvas("InterstitialCanvas", editor, ("Close", typeof(AdProvider_EditorCloseButton))));
        Engine.Set(editor, "_bannerCanvas", AdCanvas("BannerCanvas", editor));
        // Each provider gets its own event assets, named after it; for example, the editor
        // provider gets "AdProvider_EditorVideoComplete".
        foreach (AdProvider provider in new AdProvider[] { adMob, editor })
        {
            provider.onVideoComplete = Asset<BoolEvent>(provider.name + "VideoComplete");
            provider.onVideoClosed = Asset<SimpleEvent>(provider.name + "VideoClosed");
            provider.onInterstitialClosed = Asset<SimpleEvent>(provider.name + "InterstitialClosed");
        }
        // The ads system lists both providers in this order and has its own three events, apart
        // from the providers' events.
        var ads = Asset<AdsSystem>("AdsSystem");
        Engine.Set(ads, "_providers", new AdProvider[] { adMob, editor });
        Engine.Set(ads, "_advertisingCounter", 3);
        // The same pauseEvent asset is also given to MonoBehaviourEvents further down.
        ads.pauseEvent = pauseEvent;
        ads.onVideoComplete = Asset<BoolEvent>("VideoComplete");
        ads.onVideoClosed = Asset<SimpleEvent>("VideoClosed");
        ads.onInterstitialClosed = Asset<SimpleEvent>("InterstitialClosed");

        // Two themes with indices 0 and 1.
        var themes = new List<ThemeSkin> { Theme("Classic", 0), Theme("Night", 1) };
        var nonTheme = Asset<NonThemeSkin>("NonThemeSkin");
        nonTheme.Bomb = Art("Bomb");
        nonTheme.Treasure = Art("Treasure");
        nonTheme.TutorialBomb = Art("TutorialBomb");
        nonTheme.TutorialTreasure = Art("TutorialTreasure");
        nonTheme.TurnActive = Art("TurnActive");
        nonTheme.TurnInactive = Art("TurnInactive");
        var uiSkin = Asset<UISkin>("UISkin");
        // Every public Sprite field of UISkin gets a sprite named after the field. For example,
        // MainMenu_Background, used by the main panel below, gets a sprite named
        // "MainMenu_Background", which is the name Host.Show prints.
        foreach (var field in typeof(UISkin).GetFields().Where(x => x.FieldType == typeof(Sprite)))
        {
            field.SetValue(uiSkin, Art(field.Name));
        }
        var config = Asset<Config>("Config");
        config.TutorialTreasureTitle = "Treasure";
        config.TutorialTreasureText = "Pick one of your pieces to hide your treasure.";
        config.TutorialBombTitle = "Bomb";
        config.TutorialBombText = "Now pick another piece to hide your bomb.";
        config.TutorialEndedTitle = "Ready";
        config.TutorialEndedText = "Move a piece one step at a time. Find the enemy treasure and avoid the bomb!";
        config.MinObstacles = 3;
        config.MaxObstacles = 5;
        config.PlayerMoveSpeed = 0.1f;
        config.BombTreasureTimer = 30;
        config.TurnTimer = 20;

        // Scene objects
        var managers = new GameObject("GameManager");
        // GameManager and Seeker sit on the same object, and the ads system is handed to the
        // manager before any waking.
        var gameManager = managers.AddComponent<GameManager>();
        gameManager.adsSystem = ads;
        managers.AddComponent<Seeker>();
        var multiplayer = new GameObject("MultiplayerManager");
        multiplayer.AddComponent<MultiplayerManager>();
        var skins = new GameObject("SkinsManager").AddComponent<SkinsManager>();
        skins.ThemeSkins = themes;
        skins.NonThemeSkin = nonTheme;
        skins.UISkin = uiSkin;
        skins.Config = config;
        var audio = new GameObject("AudioPlayer").AddComponent<AudioPlayer>();
        audio.SoundClips = new[] { "ButtonPress", "Dice", "Win", "Lose", "MoveCharacter", "Bomb", "Treasure" }.Select(x => Clip(x, 1)).ToList();
        audio.MusicClips = new List<AudioClip> { Clip("Music1", 90), Clip("Music2", 75) };
        var events = new GameObject("Events");
        events.AddComponent<MonoBehaviourEvents>().pauseEvent = pauseEvent;

        var aiManager = new GameObject("AIManager");
        // The AI object is created inactive. Its AIPathFinder is given the AstarPath on the same
        // object, and the object itself is handed to GameReferenceHolder.AIManager.
        aiManager.SetActive(false);
        var astar = aiManager.AddComponent<AstarPath>();
        aiManager.AddComponent<AIPathFinder>().pathComponent = astar;

        var player1 = new GameObject("Player1");
        var player2 = new GameObject("Player2");
        // Only Player1 gets a Player component, set to the Player side with its own Dice. Player2
        // only gets a Dice here.
        var human = player1.AddComponent<Player>();
        human.side = PlayerTile.PlayerSideEnum.Player;
        human.playerName = "Player";
        human.Dice = player1.AddComponent<Dice>();
        player2.AddComponent<Dice>();

        // Prefabs: never woken, only cloned.
        var tilePrefab = new GameObject("Tile");
        tilePrefab.AddComponent<Image>();
        tilePrefab.AddComponent<Button>();
        var tile = tilePrefab.AddComponent<Tile>();
        var piecePrefab = new GameObject("PlayerTile");
        piecePrefab.AddComponent<Image>();
        var piece = piecePrefab.AddComponent<PlayerTile>();

        // Screens
        var canvas = new GameObject("Canvas");
        var ui = canvas.AddComponent<Interface>();
        // MainPanel starts active. Apart from the MultiplayerPanel, which is closed after the
        // first frame, it is the only panel shown at start.
        var mainPanel = MakePanel<Panel>("MainPanel", canvas, true);
        Add<Image>("Background", mainPanel).sprite = uiSkin.MainMenu_Background;
        MakeButton("Play", mainPanel, () => { ui.ClosePanel("MainPanel"); ui.OpenPanel("PlayPanel"); });

        var playPanel = MakePanel<PlayPanel>("PlayPanel", canvas, false);
        // The MultiplayerPanel is made before the slider, because the slider's listener points at
        // it.
        var multiplayerPanel = MakePanel<MultiplayerPanel>("MultiplayerPanel", canvas, true);
        playPanel.slider = Add<Slider>("Difficulty", playPanel);
        // The range is set before the value, so the starting value 1 lies inside 1 to 3, and
        // wholeNumbers keeps every step an integer.
        playPanel.slider.minValue = 1;
        playPanel.slider.maxValue = 3;
        playPanel.slider.wholeNumbers = true;
        playPanel.slider.value = 1;
        // Each change of Difficulty is also passed to MultiplayerPanel.OnSliderValueChanged.
        playPanel.slider.onValueChanged.AddListener(multiplayerPanel.OnSliderValueChanged);
        MakeButton("Start", playPanel, playPanel.StartGame);
        MakeButton("Multiplayer", playPanel, () => ui.OpenPanel("MultiplayerPanel"));
        MakeButton("Back", playPanel, () => { ui.ClosePanel("PlayPanel"); ui.OpenPanel("MainPanel"); });

        var gamePanel = MakePanel<GamePanel>("GamePanel", canvas, false);
        var background = Add<Image>("GameBackground", gamePanel);
        var grid = Add<Image>("GameGrid", gamePanel);
        gamePanel.timer = Add<Text>("Timer", gamePanel);
        var player1Text = Add<Text>("PlayerPiecesLeft", gamePanel);
        var player2Text = Add<Text>("OpponentPiecesLeft", gamePanel);
        human.piecesLeftText = player1Text;
        var turnImage = Add<Image>("TurnImage", gamePanel);
        // The board grid, seven cells per row. GameReferenceHolder.tilesParent points at it, and
        // Host.Show leaves everything under it out of the panel lines.
        var layout = Add<GridLayoutGroup>("Tiles", gamePanel);
        layout.cellSize = new Vector2(1.3f, 1.3f);
        layout.constraintCount = 7;
        var dicePanel = Add<DicePanel>("DicePanel", gamePanel);
        dicePanel.PlayerDice = Add<Image>("PlayerDice", dicePanel);
        dicePanel.CPUDice = Add<Image>("CPUDice", dicePanel);
        // This Animation, with two clips of 0.5 s each, is what GameReferenceHolder.diceAnimation
        // holds. Host.Show reaches the DicePanel through it.
        var diceAnimation = dicePanel.gameObject.AddComponent<Animation>();
        diceAnimation.AddClip("DiceOpen", 0.5f);
        diceAnimation.AddClip("DiceClose", 0.5f);
        MakeButton("Pause", gamePanel, () => ui.OpenPanel("PausePanel"));

        var pausePanel = MakePanel<Panel>("PausePanel", canvas, false);
        MakeButton("Resume", pausePanel, () => ui.ClosePopup("PausePanel"));
        // Both Main Menu buttons call the same static MultiplayerManager.OpenMainPanel. They share
        // a name, so Host.Find picks whichever is active, or the later one when both are.
        MakeButton("Main Menu", pausePanel, MultiplayerManager.OpenMainPanel);

        var winLosePanel = MakePanel<Panel>("WinLosePanel", canvas, false);
        // These are the background and message that Interface.OpenWinLose fills in before it opens
        // this panel.
        ui.WinLoseBackground = Add<Image>("Background", winLosePanel);
        ui.WinLoseText = Add<Text>("Result", winLosePanel);
        // Restart closes the popup before it asks GameManager to restart.
        MakeButton("Restart", winLosePanel, () => { ui.ClosePopup("WinLosePanel"); gameManager.RestartGame(); });
        MakeButton("Main Menu", winLosePanel, MultiplayerManager.OpenMainPanel);

        multiplayerPanel.gameObject.AddComponent<Animator>();
        multiplayerPanel.GamePanel = gamePanel;
        multiplayerPanel.Farbackground = Add<Image>("Farbackground", multiplayerPanel);
        multiplayerPanel.Background = Add<Image>("Background", multiplayerPanel);
        // Form and Loading are bare objects under the panel, handed to NotLoadingObject and
        // LoadingObject.
        multiplayerPanel.NotLoadingObject = new GameObject("Form");
        multiplayerPanel.NotLoadingObject.transform.SetParent(multiplayerPanel.transform);
        multiplayerPanel.LoadingObject = new GameObject("Loading");
        multiplayerPanel.LoadingObject.transform.SetParent(multiplayerPanel.transform);
        multiplayerPanel.NameField = Add<InputField>("Name", multiplayerPanel);
        multiplayerPanel.PasswordField = Add<InputField>("Password", multiplayerPanel);
        multiplayerPanel.LoadingText = Add<Text>("Status", multiplayerPanel);
        MakeButton("Quick Match", multiplayerPanel, multiplayerPanel.OnPressPlay);
        MakeButton("Create", multiplayerPanel, multiplayerPanel.OnCreate);
        MakeButton("Connect", multiplayerPanel, multiplayerPanel.OnConnect);
        MakeButton("Back", multiplayerPanel, () => ui.ClosePopup("MultiplayerPanel"));

        var genericPanel = MakePanel<GenericPanel>("GenericPanel", canvas, false);
        genericPanel.titleText = Add<Text>("Title", genericPanel);
        genericPanel.bodyText = Add<Text>("Body", genericPanel);
        genericPanel.image = Add<Image>("Image", genericPanel);
        // GenericPanel.Open puts its copies of the template button under this object.
        genericPanel.buttonsParent = new GameObject("Buttons").transform;
        genericPanel.buttonsParent.SetParent(genericPanel.transform);
        // The template gets no listener of its own and is made inactive. GenericPanel.Open
        // activates each copy it makes and adds that copy's action.
        genericPanel.buttonTemplate = MakeButton("Button", genericPanel, null);
        genericPanel.buttonTemplate.gameObject.SetActive(false);

        // Interface finds a panel by its object name, taking the first match in this list.
        ui.Panels = new List<Panel> { mainPanel, playPanel, gamePanel, pausePanel, winLosePanel, multiplayerPanel, genericPanel };
        ui.GenericPanel = genericPanel;

        // The tutorial hangs under the canvas with its content inactive. When the content is
        // shown, Host.Show lists it as a root named TutorialContent.
        var tutorialObject = new GameObject("Tutorial");
        tutorialObject.transform.SetParent(canvas.transform);
        var tutorial = tutorialObject.AddComponent<GenericTutorial>();
        var content = new GameObject("TutorialContent");
        content.transform.SetParent(tutorialObject.transform);
        content.SetActive(false);
        var toggle = Add<Toggle>("DontShowAgain", content.transform);
        Engine.Set(tutorial, "_content", content);
        Engine.Set(tutorial, "_toggle", toggle);
        Engine.Set(tutorial, "_image", Add<Image>("Slide", content.transform));
        Engine.Set(tutorial, "_text", Add<Text>("Counter", content.transform));
        Engine.Set(tutorial, "_dontShowText", Add<Text>("DontShowAgainLabel", content.transform));
        // Four slides, named Slide1 to Slide4.
        Engine.Set(tutorial, "_images", Enumerable.Range(1, 4).Select(x => Art("Slide" + x)).ToList());
        Engine.Set(tutorial, "_transitionTime", 0.25f);
        Engine.Set(tutorial, "_dontShowAgain", "Don't show again");
        MakeButton("Previous", content.transform, tutorial.GoPrevious);
        MakeButton("Next", content.transform, tutorial.GoNext);
        MakeButton("Close", content.transform, tutorial.StopTutorial);

        // Gathers the objects and prefabs that the board and the switchers fetch when a match
        // starts.
        var references = new GameObject("GameReferenceHolder").AddComponent<GameReferenceHolder>();
        references.player1Object = player1;
        references.player2Object = player2;
        references.player1PiecesLeftText = player1Text;
        references.player2PiecesLeftText = player2Text;
        references.tilesParent = layout.transform;
        references.tilePrefab = tile;
        references.playerTilePrefab = piece;
        references.gameBackgroundImage = background;
        references.gameGridImage = grid;
        references.AIManager = aiManager;
        references.turnImage = turnImage;
        references.diceAnimation = diceAnimation;

        Engine.Loading = false;
        // Assets are woken first, then the themes. Scene roots follow in the listed order,
        // starting with SkinsManager, GameManager and GameReferenceHolder before the canvas.
        Engine.Wake(pauseEvent, adMob, editor, ads, nonTheme, uiSkin, config);
        Engine.Wake(themes.ToArray());
        Engine.Wake(skins.gameObject, managers, references.gameObject, canvas, audio.gameObject, multiplayer, aiManager, player1, player2, events);

        // The multiplayer popup starts active so that its Start runs (it takes its Animator and listens for a
        // found match), and is closed after the first frame.
        Engine.Step();
        // For Interface, ClosePopup does the same Close as ClosePanel.
        ui.ClosePopup("MultiplayerPanel");
    }

    private static T Asset<T>(string name) where T : ScriptableObject
    {
        // Each asset gets a name. Host.Show prints the active theme by this name, and the
        // providers' event names are built from it.
        T asset = ScriptableObject.CreateInstance<T>();
        asset.name = name;
        return asset;
    }

    private static Sprite Art(string name)
    {
        // A sprite holding nothing but its name, which is what Host.Show prints for images and
        // dice.
        return new Sprite(name);
    }

    private static AudioClip Clip(string name, int seconds)
    {
        // Mono audio at 44100 samples a second, so the clip lasts the given number of seconds. For
        // example, Music1 at 90 s has 90 × 44100 = 3,969,000 samples.
        return AudioClip.Create(name, seconds * 44100, 1, 44100, false);
    }

    private static ThemeSkin Theme(string name, int index)
    {
        // Every public Sprite field gets a sprite named after the field, with "Character" removed
        // from the name.
        var theme = Asset<ThemeSkin>(name);
        theme.Index = index;
        // The tint's blue channel of 0.3 is below 1, so if it colours a piece image, Host.Show
        // marks that cell with "*".
        theme.SelectedTileTint = new Color(1f, 0.8f, 0.3f);
        foreach (var field in typeof(ThemeSkin).GetFields().Where(x => x.FieldType == typeof(Sprite)))
        {
            field.SetValue(theme, Art(field.Name.Replace("Character", "")));
        }
        // Background and Grid are set after the loop, so their theme-prefixed names, such as
        // "NightBackground", win over the field names.
        theme.Background = Art(name + "Background");
        theme.Grid = Art(name + "Grid");
        theme.Obstacles = new[] { Art("Rock"), Art("Tree") };
        // Six faces per side. DicePanel.Skin picks face Number - 1, so a roll of 4 shows
        // "PlayerDice4".
        theme.PlayerDices = Enumerable.Range(1, 6).Select(x => Art("PlayerDice" + x)).ToArray();
        theme.CPUDices = Enumerable.Range(1, 6).Select(x => Art("CPUDice" + x)).ToArray();
        return theme;
    }

    private static AdProvider_AdMob.AdIdentifier AdId(string name, string identifier)
    {
        var id = new AdProvider_AdMob.AdIdentifier { name = name };
        // The identifier field is written by name, and the object that Engine.Set returns is what
        // this method returns.
        return Engine.Set(id, "identifier_android", identifier);
    }

    private static GameObject AdCanvas(string name, AdProvider_Editor provider, params (string label, Type type)[] buttons)
    {
        // A separate root object, outside the main canvas and outside every Wake list, with a
        // title text set to the canvas's own name.
        var canvas = new GameObject(name);
        Add<Text>("Title", canvas.transform).text = name;
        foreach (var (label, type) in buttons)
        {
            Button button = MakeButton(label, canvas.transform, null);
            // Each button gets a component of the given type, with its _editorAdProvider field
            // pointing back at the provider that owns the canvas.
            Engine.Set(button.gameObject.AddComponent(type), "_editorAdProvider", provider);
        }
        return canvas;
    }

    private static T MakePanel<T>(string name, GameObject canvas, bool active) where T : Panel
    {
        var panel = new GameObject(name);
        panel.transform.SetParent(canvas.transform);
        // The active state is set before the panel component is added, so a panel made with false
        // is created hidden.
        panel.SetActive(active);
        return panel.AddComponent<T>();
    }

    private static T Add<T>(string name, Component parent) where T : Component
    {
        // Lets callers pass any component; the new object goes under that component's transform.
        return Add<T>(name, parent.transform);
    }

    private static T Add<T>(string name, Transform parent) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        return go.AddComponent<T>();
    }

    private static Button MakeButton(string label, Component parent, UnityAction onClick)
    {
        return MakeButton(label, parent.transform, onClick);
    }

    private static Button MakeButton(string label, Transform parent, UnityAction onClick)
    {
        // The object takes the label as its name, which is what Host.Click looks for. The caption
        // child is named Label, which Host.Show skips when it lists texts.
        var button = Add<Button>(label, parent);
        button.gameObject.AddComponent<Image>();
        button.gameObject.AddComponent<ButtonSound>();
        Add<Text>("Label", button).text = label;
        if (onClick != null)
        {
            // A null action leaves the button without any listener, as with the generic template
            // and the ad canvas buttons.
            button.onClick.AddListener(onClick);
        }
        return button;
    }
}
