/*
 * Runs the game without a window. A background thread queues lines from standard input. The main
 * thread steps the Engine one frame at a time and sleeps so that summed frame time keeps pace with
 * a Stopwatch. Each queued line goes through Execute, which sends it to Click, Set, a key press, a
 * wait or Show. A wait only delays when the next line is taken; frames keep running. Click and Set
 * find their target through Find and run its effect inside Run, so an exception from game code is
 * logged and the loop goes on. The static constructor hooks AudioSource.Played to fill the music
 * fields and the sound list, which Show reports.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Zalletra;

/// <summary>
/// Starts the game: builds the scene, then runs the frame loop in real time while it reads typed commands from
/// standard input in place of clicks and keys. The end of the input, or Escape, quits.
/// </summary>
public static class Host
{
    /// <summary>
    /// Sound effects recorded by the Played handler, each as "clip at volume". Show prints this
    /// list and then empties it, so each Show lists only the sounds played since the one before.
    /// </summary>
    private static readonly List<string> sounds = new List<string>();
    /// <summary>
    /// The last source named MusicSource that played, and its clip. Unlike sounds, these are never
    /// cleared, so every Show prints them again.
    /// </summary>
    private static AudioSource music;
    private static AudioClip musicClip;

    public static int Main()
    {
        // A fixed seed (RANDOM_SEED) repeats the obstacles and dice, for tests.
        if (int.TryParse(Environment.GetEnvironmentVariable("RANDOM_SEED"), out int seed))
        {
            // Seeding happens before Scene.Build, so anything drawn at random while the scene is
            // built or played follows the seed. A missing or non-integer value makes TryParse
            // fail, and this code then leaves the generator unseeded.
            UnityEngine.Random.InitState(seed);
        }
        Scene.Build();
        // The unbounded queue between the reader thread and the frame loop. The loop uses TryTake,
        // which does not block, so frames keep stepping while no line is ready.
        var input = new BlockingCollection<string>();
        // The thread is a background thread, so a ReadLine still waiting for input does not keep
        // the process alive after Main returns.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                input.Add(line);
            }
            // Marking the queue complete at end of input lets IsCompleted become true once the
            // last line has been taken, which ends the loop.
            input.CompleteAdding();
        }) { IsBackground = true }.Start();

        var clock = Stopwatch.StartNew();
        // Game time in seconds, as the sum of every frame's deltaTime. It is compared with the
        // wall time on clock to pace the loop.
        double nextFrame = 0;
        // A point in game time. No new command is taken before Time.time reaches it.
        float waitUntil = 0;
        while (!Engine.QuitRequested)
        {
            // At most one command is taken per frame. Example: "wait 2" run at Time.time 5 sets
            // waitUntil to 7, so the next line is taken on the first frame at or after 7.
            if (Time.time >= waitUntil)
            {
                if (input.TryTake(out string line))
                {
                    waitUntil = Time.time + Execute(line);
                }
                else if (input.IsCompleted)
                {
                    // IsCompleted is true only after CompleteAdding and once the queue is empty,
                    // so every typed line runs first. A pending wait also runs out before the loop
                    // ends.
                    break;
                }
            }
            Engine.Step();
            nextFrame += Time.deltaTime;
            // How far summed game time is ahead of wall time, in milliseconds. Example: frames
            // summing 0.5 s while the clock reads 0.48 s give a 20 ms sleep. When the loop is
            // behind, the value is zero or negative and frames run back to back until it catches
            // up.
            int sleep = (int)((nextFrame - clock.Elapsed.TotalSeconds) * 1000);
            if (sleep > 0)
            {
                Thread.Sleep(sleep);
            }
        }
        // This runs whether the loop ended through QuitRequested or through the end of input.
        Engine.Reset();
        return 0;
    }

    /// <summary>Runs one command and returns how many seconds the game should run before the next one.</summary>
    public static float Execute(string line)
    {
        // Splits into at most two parts: the command word and the whole rest, which may contain
        // spaces. A blank line leaves words[0] as "", which matches the empty case below.
        string[] words = line.Trim().Split(' ', 2);
        string argument = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "click":
                Click(argument);
                break;
            case "set":
                // The value is taken after the last space, so a name may contain spaces. Example:
                // "set Difficulty 3" gives the name "Difficulty" and the value "3".
                int split = argument.LastIndexOf(' ');
                Set(argument.Substring(0, split), argument.Substring(split + 1));
                break;
            case "key":
                // Names are matched ignoring case, so "escape" matches KeyCode.Escape.
                Engine.PressKey(Enum.Parse<KeyCode>(argument, true));
                break;
            case "wait":
                // Only wait returns a nonzero delay. The invariant culture makes "0.5" parse the
                // same on every machine locale.
                return float.Parse(argument, CultureInfo.InvariantCulture);
            case "show":
                // Show ends each of its lines with a newline itself, so Write adds nothing.
                Console.Write(Show());
                break;
            case "":
                break;
            default:
                // Any unknown command prints this usage line.
                Console.WriteLine("Commands: click NAME, set NAME VALUE, key NAME, wait SECONDS, show");
                break;
        }
        return 0;
    }

    private static GameObject Find<T>(string name) where T : Component
    {
        // Only active objects count, so parts of closed panels are never matched. When several
        // active objects share the name and have the component, the last one in SceneObjects is
        // used.
        GameObject found = Engine.SceneObjects.LastOrDefault(x => x.name == name && x.activeInHierarchy && x.GetComponent<T>() != null);
        if (found == null)
        {
            // A missing target is reported on the console, and the caller gets null instead of an
            // exception.
            Console.WriteLine("Nothing to use named '" + name + "'.");
        }
        return found;
    }

    public static void Click(string name)
    {
        // Find has already checked that a Button exists, so the null-conditional only covers the
        // not-found case. A disabled button is skipped without any message.
        Button button = Find<Button>(name)?.GetComponent<Button>();
        if (button != null && button.enabled)
        {
            // The listeners are invoked directly, inside Run, so an exception in them is logged.
            Run(button.onClick.Invoke);
        }
    }

    public static void Set(string name, string value)
    {
        // Any active object with any Behaviour matches here. Which control it is gets decided
        // inside the action, and an object with no Slider, InputField or Toggle is left unchanged
        // without any message.
        GameObject target = Find<Behaviour>(name);
        if (target == null)
        {
            return;
        }
        Run(() =>
        {
            if (target.GetComponent<Slider>() is Slider slider)
            {
                // The value is parsed with the invariant culture, so "2" or "1.5" reads the same
                // on every locale.
                slider.value = float.Parse(value, CultureInfo.InvariantCulture);
            }
            else if (target.GetComponent<InputField>() is InputField field)
            {
                field.text = value;
            }
            else if (target.GetComponent<Toggle>() is Toggle toggle)
            {
                // Only "on", "true" or "1" turn the toggle on. Any other value, such as "off" or
                // "yes", turns it off.
                toggle.isOn = value == "on" || value == "true" || value == "1";
            }
        });
    }

    /// <summary>
    /// Exceptions from game code are logged through Unity's Debug rather than thrown, so one
    /// failing command does not stop the frame loop.
    /// </summary>
    private static void Run(Action action)
    {
        try
        {
            action();
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogException(e);
        }
    }

    /// <summary>
    /// A static constructor runs before Main, so the handler is attached before Scene.Build and
    /// before the first frame. It catches sounds from the very start.
    /// </summary>
    static Host()
    {
        AudioSource.Played += (source, clip) =>
        {
            // Music is told apart from sound effects only by the name of the source.
            if (source.name == "MusicSource")
            {
                music = source;
                musicClip = clip;
            }
            else
            {
                // The volume is printed with up to two decimals: 1 prints "1", 0.5 prints "0.5"
                // and 0.333 prints "0.33". A null clip prints an empty name.
                sounds.Add(string.Format(CultureInfo.InvariantCulture, "{0} at {1:0.##}", clip?.name, source.volume));
            }
        };
    }

    /// <summary>The open screens and popups with their texts and buttons, the turn image, the board, and the sounds played since the last show.</summary>
    public static string Show()
    {
        var screen = new StringBuilder();
        var skins = Singleton<SkinsManager>.Instance;
        screen.AppendLine("Theme: " + skins.ActiveThemeSkin?.name);
        // A root is an active object that has a Panel, has a name containing "Canvas(", or is
        // TutorialContent. Each root gets one output line.
        foreach (GameObject root in Engine.SceneObjects.Where(x => x.activeInHierarchy && (x.GetComponent<Panel>() != null || x.name.Contains("Canvas(") || x.name == "TutorialContent")))
        {
            screen.Append("[" + root.name + "]");
            // Lists every active descendant of the root at any depth. Anything under a
            // GridLayoutGroup, which holds the board tiles, is left out because the board is drawn
            // separately below.
            foreach (GameObject part in Engine.SceneObjects.Where(x => x.activeInHierarchy && x != root && IsUnder(x.transform, root.transform)
                && x.transform.GetComponentInParent<GridLayoutGroup>() == null))
            {
                // The checks run in this order, and each part prints at most once. A button shows
                // only its name in angle brackets.
                if (part.GetComponent<Button>() != null)
                {
                    screen.Append(" <" + part.name + ">");
                }
                else if (part.GetComponent<Text>() is Text text && text.enabled && text.text != "" && part.name != "Label")
                {
                    screen.Append(" " + part.name + ": \"" + text.text + "\"");
                }
                else if (part.GetComponent<Slider>() is Slider slider)
                {
                    screen.Append(" " + part.name + " = " + slider.value);
                }
                else if (part.GetComponent<Toggle>() is Toggle toggle)
                {
                    screen.Append(" " + part.name + " = " + (toggle.isOn ? "on" : "off"));
                }
                else if (part.GetComponent<InputField>() is InputField field)
                {
                    screen.Append(" " + part.name + " = \"" + field.text + "\"");
                }
                else if (part.GetComponent<Image>() is Image image && image.sprite != null)
                {
                    screen.Append(" " + part.name + ": " + image.sprite.name);
                }
            }
            screen.AppendLine();
        }
        // Before a match there is no board or no tiles yet, so the board section is left out.
        GameBoard board = Singleton<GameManager>.Instance.gameBoard;
        if (board != null && board.tiles.Count > 0 && board.tiles[0] != null)
        {
            DicePanel dice = Singleton<GameReferenceHolder>.Instance.diceAnimation.GetComponent<DicePanel>();
            // The dice line appears only once the player's die image has a sprite.
            if (dice.PlayerDice.sprite != null)
            {
                screen.AppendLine("Dice: " + dice.PlayerDice.sprite.name + " vs " + dice.CPUDice.sprite.name);
            }
            // Rows print from height - 1 down to 0, so row 0 is the bottom line, with the column
            // numbers printed beneath it.
            for (int y = board.height - 1; y >= 0; y--)
            {
                screen.Append(y + " ");
                for (int x = 0; x < board.length; x++)
                {
                    // A missing tile, or a tile without an Item, prints ".".
                    PlayerTile piece = board.tiles.FirstOrDefault(t => t != null && t.position == new IVector2(x, y))?.Item;
                    Image image = piece != null ? piece.GetComponent<Image>() : null;
                    // A cell shows the piece's sprite name. A "*" is added when the image colour's
                    // blue channel is below 1, that is, when the image is tinted.
                    string cell = image == null ? "." : image.sprite?.name + (image.color.b < 1 ? "*" : "");
                    // Cells have a fixed width of 13 characters, so the columns line up with the
                    // numbers below. A longer name pushes the rest of its row to the right.
                    screen.Append(cell.PadRight(13));
                }
                screen.AppendLine();
            }
            screen.Append("  ");
            for (int x = 0; x < board.length; x++)
            {
                screen.Append(x.ToString().PadRight(13));
            }
            screen.AppendLine();
        }
        if (music != null)
        {
            screen.AppendLine(string.Format(CultureInfo.InvariantCulture, "Music: {0} at {1:0.##}", musicClip.name, music.volume));
        }
        if (sounds.Count > 0)
        {
            screen.AppendLine("Sounds: " + string.Join(", ", sounds));
            // The list is cleared after printing, so the next Show lists only newer sounds.
            sounds.Clear();
        }
        return screen.ToString();
    }

    private static bool IsUnder(Transform child, Transform ancestor)
    {
        // The walk starts at the parent, so an object never counts as under itself. It climbs
        // until it meets the ancestor or passes the top of the hierarchy.
        for (Transform t = child.parent; t != null; t = t.parent)
        {
            if (t == ancestor)
            {
                return true;
            }
        }
        return false;
    }
}
