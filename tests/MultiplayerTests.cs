/*
 * Runs two copies of the game as separate host processes and plays them against each other over
 * loopback, driving each through text commands on standard input and reading back text screens.
 * Peer owns one process: Send writes commands, Show asks for a fresh screen and returns it once
 * the output stops growing, and WaitFor polls Show until some text appears. Line and Cell cut a
 * row, then a fixed-width cell, out of a screen, so positions can be compared between the two
 * copies. StartBoth must run first, since Rematch and Dispose work on the fields a and b that it
 * sets.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

/// <summary>
/// Two copies of the game, each a host process started as the README starts it, play over loopback. Each copy has
/// its own settings file; both share a private folder of match records.
/// </summary>
public class MultiplayerTests : IDisposable
{
    /// <summary>
    /// One temporary folder passed to both peers, so both copies write their match records to the
    /// same place.
    /// </summary>
    private readonly string records = Directory.CreateTempSubdirectory("matches").FullName;
    private Peer a;
    private Peer b;

    public void Dispose()
    {
        // The null checks cover a test that failed before StartBoth set the fields; b may already
        // be disposed by the test itself.
        a?.Dispose();
        b?.Dispose();
    }

    private void StartBoth(int seed)
    {
        a = new Peer(records, seed);
        // The seed reaches each process as RANDOM_SEED, so the two copies get distinct seeds, such
        // as 11 and 12.
        b = new Peer(records, seed + 1);
        foreach (Peer peer in new[] { a, b })
        {
            // Both copies take the same three clicks, in this order, before either test touches
            // them.
            peer.Send("click Close", "click Play", "click Multiplayer");
        }
    }

    [Fact]
    public void CustomMatchPlaysMovesDiceResultRematchAndDisconnect()
    {
        StartBoth(11);
        a.Send("set Name duel", "set Password secret", "click Create");
        a.WaitFor("Custom match created");
        b.Send("set Name duel", "set Password wrong", "click Connect");
        // A fixed pause instead of WaitFor, because this step checks that the game panel does not
        // appear after a wrong password.
        Thread.Sleep(1500);
        Assert.DoesNotContain("[GamePanel]", b.Show());
        b.Send("set Password secret", "click Connect");
        a.WaitFor("[GamePanel]");
        b.WaitFor("[GamePanel]");
        // Lets both boards settle before the two snapshots that are compared cell by cell.
        Thread.Sleep(1000);
        string hostScreen = a.Show();
        string clientScreen = b.Show();

        // The client's board is the host's turned round, with the host's obstacles.
        for (int x = 0; x < 7; x++)
        {
            for (int y = 0; y < 6; y++)
            {
                // Host cell (x, y) must match client cell (6 - x, 5 - y) on the 7 by 6 board; host
                // (0, 0) pairs with client (6, 5).
                Assert.Equal(IsObstacle(Cell(hostScreen, x, y)), IsObstacle(Cell(clientScreen, 6 - x, 5 - y)));
            }
        }
        // The first column from 1 to 5 whose rows 2 and 3 are both empty ("."), giving the host a
        // clear lane up the middle; First throws if no such column exists.
        int c = Enumerable.Range(1, 5).First(x => Cell(hostScreen, x, 2) == "." && Cell(hostScreen, x, 3) == ".");

        // Treasure then bomb on each side; the client's bomb sits behind the piece that comes to meet the host.
        a.Send("click Tile 0-0", "click OK", "click Tile 6-0", "click OK");
        // The client's bomb at column 6 - c, row 0 sits at host column c, row 5 (6 - (6 - c) = c,
        // 5 - 0 = 5), which is the end of the host's lane.
        b.Send("click Tile 0-0", "click OK", "click Tile " + (6 - c) + "-0", "click OK");
        a.WaitFor("TurnImage: TurnActive");
        a.Send("click Tile " + c + "-1", "click Tile " + c + "-2");
        b.WaitFor("TurnImage: TurnActive");
        // The client's piece moves to its row 2, which is host row 3 in column c, right in front
        // of the host's piece at row 2.
        b.Send("click Tile " + (6 - c) + "-1", "click Tile " + (6 - c) + "-2");
        a.WaitFor("TurnImage: TurnActive");

        // The host attacks the client's piece: both see the same dice, turned round, and the same loser.
        a.Send("click Tile " + c + "-2", "click Tile " + c + "-3");
        // The host attacked and is expected to win, so the client's count drops to 13; the same
        // count shows as the opponent's on the host and as the player's own on the client.
        hostScreen = a.WaitFor("OpponentPiecesLeft: \"13\"");
        clientScreen = b.WaitFor("PlayerPiecesLeft: \"13\"");
        // Substring(6) drops "Dice: ", and removing the two labels leaves the numbers; "Dice:
        // PlayerDice5 vs CPUDice2" becomes ["5", "2"].
        string[] hostDice = Line(hostScreen, "Dice: ").Substring(6).Replace("PlayerDice", "").Replace("CPUDice", "").Split(" vs ");
        // The client shows the same roll from its side, so with the example above it reads "Dice:
        // PlayerDice2 vs CPUDice5".
        Assert.Equal("Dice: PlayerDice" + hostDice[1] + " vs CPUDice" + hostDice[0], Line(clientScreen, "Dice: "));
        Assert.True(int.Parse(hostDice[0]) > int.Parse(hostDice[1]));

        // The client moves a piece aside and back while the host walks onto the client's bomb.
        int x2 = Enumerable.Range(0, 7).First(x => x != 6 - c && Cell(clientScreen, x, 2) == "." && Cell(clientScreen, x, 1) != ".");
        b.WaitFor("TurnImage: TurnActive");
        b.Send("click Tile " + x2 + "-1", "click Tile " + x2 + "-2");
        a.WaitFor("TurnImage: TurnActive");
        a.Send("click Tile " + c + "-3", "click Tile " + c + "-4");
        b.WaitFor("TurnImage: TurnActive");
        b.Send("click Tile " + x2 + "-2", "click Tile " + x2 + "-1");
        a.WaitFor("TurnImage: TurnActive");
        // Row 5 of column c holds the client's bomb, so this step ends the match with the host
        // losing.
        a.Send("click Tile " + c + "-4", "click Tile " + c + "-5");
        Assert.Contains("You lose!", a.WaitFor("[WinLosePanel]"));
        Assert.Contains("You win!", b.WaitFor("[WinLosePanel]"));

        // A rematch asked by the client and then by the host starts a new match on both.
        Rematch(b, a, "Restart");

        // The host walks straight onto the client's bomb, hidden in its front row.
        hostScreen = a.Show();
        c = Enumerable.Range(1, 5).First(x => Cell(hostScreen, x, 2) == "." && Cell(hostScreen, x, 3) == ".");
        a.Send("click Tile 0-0", "click Tile 6-0");
        // This time the client's bomb goes to row 1 of column 6 - c, which is host row 4 (5 - 1)
        // in column c.
        b.Send("click Tile 0-0", "click Tile " + (6 - c) + "-1");
        // The host steps from row 1 to 2, 2 to 3, then 3 to 4 onto the bomb; the client moves only
        // after the first two, since the third ends the match.
        for (int y = 1; y < 4; y++)
        {
            a.WaitFor("TurnImage: TurnActive");
            a.Send("click Tile " + c + "-" + y, "click Tile " + c + "-" + (y + 1));
            if (y < 3)
            {
                clientScreen = b.WaitFor("TurnImage: TurnActive");
                // Each client turn picks a column whose row 1 still holds the client's own piece
                // and whose row 2 is empty; after that piece moves forward, the next turn picks
                // another column.
                x2 = Enumerable.Range(0, 7).First(x => Cell(clientScreen, x, 2) == "." && Cell(clientScreen, x, 1) == "PlayerBack");
                b.Send("click Tile " + x2 + "-1", "click Tile " + x2 + "-2");
            }
        }
        Assert.Contains("You lose!", a.WaitFor("[WinLosePanel]"));
        Assert.Contains("You win!", b.WaitFor("[WinLosePanel]"));

        // The host can ask again: a rematch asked by the host and accepted by the client starts a new match on both.
        Rematch(a, b, "Accept");

        // When the client quits, the host is told and goes back to the main menu.
        b.Dispose();
        a.WaitFor("Disconnected");
        a.Send("click Go to Main Menu");
        a.WaitFor("[MainPanel]");
    }

    [Fact]
    public void QuickMatchJoinsTheOpenMatchOrCreatesOne()
    {
        StartBoth(3);
        a.Send("click Quick Match");
        a.WaitFor("Quickmatch created");
        b.Send("click Quick Match");
        a.WaitFor("[GamePanel]");
        b.WaitFor("[GamePanel]");
    }

    /// <summary>
    /// The asker clicks Restart, the other peer waits for the Accept prompt and clicks the given
    /// answer, and then both peers are checked for a fresh match.
    /// </summary>
    private void Rematch(Peer asker, Peer other, string answer)
    {
        asker.Send("click Restart");
        other.WaitFor("<Accept>");
        other.Send("click " + answer);
        foreach (Peer peer in new[] { a, b })
        {
            string screen = peer.WaitFor("Timer: \"00:30\"");
            Assert.DoesNotContain("[WinLosePanel]", screen);
            // 14 is every cell of rows 0 and 1 (2 × 7), so each side's own pieces must fill its
            // two back rows again.
            Assert.Equal(14, Enumerable.Range(0, 7).Sum(x => (Cell(screen, x, 0) == "PlayerBack" ? 1 : 0) + (Cell(screen, x, 1) == "PlayerBack" ? 1 : 0)));
        }
    }

    private static bool IsObstacle(string cell)
    {
        return cell == "Rock" || cell == "Tree";
    }

    private static string Line(string screen, string start)
    {
        // Trailing spaces are trimmed before matching; First throws if no line starts with the
        // prefix.
        return screen.Split('\n').Select(x => x.TrimEnd()).First(x => x.StartsWith(start));
    }

    private static string Cell(string screen, int x, int y)
    {
        // Board rows are labelled with their number and a space, for example "2 ".
        string row = Line(screen, y + " ");
        // Each column is 13 characters wide after the 2-character label, so x = 3 covers
        // characters 41 to 53; Math.Min shortens the last cell, because Line trimmed the row's
        // trailing spaces.
        return row.Substring(2 + x * 13, Math.Min(13, row.Length - 2 - x * 13)).Trim();
    }

    private sealed class Peer : IDisposable
    {
        private readonly Process process;
        private readonly StringBuilder output = new StringBuilder();

        public Peer(string records, int seed)
        {
            // Starts Host.dll from the test output folder through dotnet, with all three standard
            // streams redirected.
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            // A fresh temporary file per peer, so the two copies never share settings.
            start.Environment["PLAYERPREFS_FILE"] = Path.GetTempFileName();
            start.Environment["MATCH_RECORDS_DIR"] = records;
            start.Environment["RANDOM_SEED"] = seed.ToString();
            process = Process.Start(start);
            process.OutputDataReceived += (sender, e) =>
            {
                // Output lines arrive on another thread, so every read or write of the buffer
                // takes this lock.
                lock (output)
                {
                    output.AppendLine(e.Data);
                }
            };
            // Standard error is read and thrown away; a redirected stream that nobody reads can
            // fill its pipe and stall the child process.
            process.ErrorDataReceived += (sender, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        public void Send(params string[] commands)
        {
            foreach (string command in commands)
            {
                process.StandardInput.WriteLine(command);
                // Each command is followed by a "wait 0.2" line, so commands are spread out rather
                // than sent in one burst.
                process.StandardInput.WriteLine("wait 0.2");
            }
        }

        public string Show()
        {
            lock (output)
            {
                // The buffer is cleared first, so the returned text holds only what came after
                // this show request.
                output.Clear();
            }
            Send("show");
            int length = -1;
            // Polls every 100 ms and returns once the output is non-empty and the same length on
            // two polls in a row; after 100 polls (about 10 seconds) it returns an empty string.
            for (int i = 0; i < 100; i++)
            {
                Thread.Sleep(100);
                lock (output)
                {
                    if (output.Length > 0 && output.Length == length)
                    {
                        return output.ToString();
                    }
                    length = output.Length;
                }
            }
            return "";
        }

        public string WaitFor(string text)
        {
            // Up to 40 screens; each Show takes at least two 100 ms polls, and a screen that never
            // matches ends in an exception holding one last screen.
            for (int i = 0; i < 40; i++)
            {
                string screen = Show();
                if (screen.Contains(text))
                {
                    return screen;
                }
            }
            throw new Xunit.Sdk.XunitException("'" + text + "' never showed; the screen was:\n" + Show());
        }

        public void Dispose()
        {
            if (!process.HasExited)
            {
                // Closing standard input ends the host's input; the process gets 5 seconds to exit
                // and is then killed.
                process.StandardInput.Close();
                if (!process.WaitForExit(5000))
                {
                    process.Kill();
                }
            }
        }
    }
}
