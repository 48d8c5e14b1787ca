using System;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The game started from the host's build list and played through the text screen, as a player would.
static class GameScreen
{
    const string LanguageWindow = "Canvas/Language Selection Window/";
    public const string PopUp = "Canvas/Pop Up Window With Message/";

    static bool scenesRegistered;
    static StringWriter errors = new StringWriter();
    static TextWriter previousErrorWriter;

    // What the game wrote to Console.Error since CaptureErrors.
    public static string Errors
    {
        get { return errors.ToString(); }
    }

    public static void CaptureErrors()
    {
        errors = new StringWriter();
        previousErrorWriter = Console.Error;
        Console.SetError(errors);
    }

    // Ends the capture; a test fails when the game logged an exception meanwhile.
    public static void RestoreErrors()
    {
        if (previousErrorWriter != null)
        {
            Console.SetError(previousErrorWriter);
            previousErrorWriter = null;
        }
        // Any text containing "Exception" fails, even a message that only mentions it.
        Assert.DoesNotContain("Exception", errors.ToString());
    }

    // A new run of the game: the host's build list (registered once per process), the launch scene loaded, the store
    // set up anew as in a new process. Its web requests (the main menu's news check) go to a closed loopback port, so
    // no traffic leaves the machine.
    public static void Start()
    {
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:9");
        // The static store controller outlives a run in this process; clearing it makes the store
        // initialize as on a fresh launch.
        typeof(Purchaser).GetField("m_StoreController", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        screenLines = null;
        if (!scenesRegistered)
        {
            Program.RegisterScenes();
            scenesRegistered = true;
        }
        SceneManager.LoadScene(0);
    }

    // A new run up to the main menu; the language (English) is asked on the first launch only.
    public static void StartToMainMenu()
    {
        Start();
        RunUntil(() => Shows("Canvas/Main Menu/newGameButton") || Shows(LanguageWindow + "confirmButton"));
        if (Shows(LanguageWindow + "confirmButton"))
        {
            Click(LanguageWindow + "Languages/English");
            Click(LanguageWindow + "confirmButton");
        }
        RunUntil(() => Shows("Canvas/Main Menu/newGameButton"));
    }

    // A new run up to the main menu on the same data folder (its files are read anew).
    public static void Restart(string folder)
    {
        Games.UseNewDataFolder();
        PlayerLoop.Reset();
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", folder);
        StartToMainMenu();
    }

    // Frames until the condition holds, `between` run after each frame; the AI and the network answer in real time.
    public static void RunUntil(Func<bool> condition, double seconds = 30, Action between = null)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(seconds);
        // A condition that already holds runs no frame at all.
        while (!condition() && DateTime.UtcNow < end)
        {
            PlayerLoop.Frame();
            if (between != null)
            {
                between();
            }
            Thread.Sleep(1);
        }
        // Checked once more after the loop, so a condition that comes true at the deadline still
        // passes.
        Assert.True(condition(), "timed out in scene " + SceneManager.GetActiveScene().name + "; screen:\n" + TextScreen.Render() + "\nerrors:\n" + errors);
    }

    static string[] screenLines;
    static int screenFrame;

    // The screen's lines, rendered once a frame (anew after a command of these helpers).
    static string[] ScreenLines()
    {
        // Commands change the screen within the same frame, so they set screenLines to null to
        // force a fresh render.
        if (screenLines == null || screenFrame != Time.frameCount)
        {
            screenLines = TextScreen.Render().Split('\n');
            screenFrame = Time.frameCount;
        }
        return screenLines;
    }

    // A usable control or a shown text at the path.
    public static bool Shows(string path)
    {
        return Listed(path, true);
    }

    // Anything on the screen at the path (with usableOnly, not a disabled control).
    public static bool Listed(string path, bool usableOnly = false)
    {
        foreach (string line in ScreenLines())
        {
            // The element either ends the line (no text) or is followed by a space and a quote, so
            // a path never matches a longer path that starts with it.
            if (!(usableOnly && line.Contains(" disabled] ")) && (line.EndsWith("] " + path, StringComparison.Ordinal) || line.Contains("] " + path + " \"")))
            {
                return true;
            }
        }
        return false;
    }

    // The text shown at the path (a label or a control's caption), or null.
    public static string TextAt(string path)
    {
        foreach (string line in ScreenLines())
        {
            int start = line.IndexOf("] " + path + " \"", StringComparison.Ordinal);
            // The match must be the line's first "] ", so a path that merely appears inside
            // another element's quoted text is not taken.
            if (line.StartsWith("[", StringComparison.Ordinal) && start > 0 && line.IndexOf("] ", StringComparison.Ordinal) == start)
            {
                // Skips "] " (2), the path and the space with the opening quote (2), so start
                // lands on the text's first character. For line [text] A/b "Hi" the "]" is at 5,
                // start becomes 5 + 3 + 4 = 12, and the length 15 - 12 - 1 = 2 gives Hi without
                // the closing quote.
                start += path.Length + 4;
                return line.Substring(start, line.Length - start - 1);
            }
        }
        return null;
    }

    // The path of the element (a map in the maps window, a player's line of results) under the path whose label shows the text.
    public static string ElementShowing(string label, string text, string under = "")
    {
        foreach (string line in ScreenLines())
        {
            if (line.StartsWith("[text] " + under, StringComparison.Ordinal) && line.EndsWith("/" + label + " \"" + text + "\"", StringComparison.Ordinal))
            {
                // Drops the 7 characters of "[text] " and the label, keeping the slash that ends
                // the element's path.
                return line.Substring(7, line.LastIndexOf("/" + label, StringComparison.Ordinal) - 7) + "/";
            }
        }
        throw new InvalidOperationException("no " + label + " " + text + " on the screen");
    }

    // Clicks the control once it is shown and usable.
    public static void Click(string path, Action between = null)
    {
        RunUntil(() => Shows(path), between: between);
        Assert.StartsWith("clicked", TextScreen.Execute("click " + path));
        screenLines = null;
        PlayerLoop.RunFor(0.5f);
    }

    // Ends the human's turn. With more than one action left the button skips one of them, each skip confirmed.
    public static void EndTheTurn()
    {
        do
        {
            Click("Canvas/End Turn/End Turn Button");
            if (Shows(PopUp + "ConfirmButton"))
            {
                Assert.Equal("Do you want to skip the remaining actions?", TextAt(PopUp + "MessageLabel"));
                Click(PopUp + "ConfirmButton");
            }
        } while (Shows("Canvas/End Turn/End Turn Button"));
    }

    public static void TypeInto(string path, string text)
    {
        Assert.StartsWith("typed", TextScreen.Execute("type " + path + " " + text));
        screenLines = null;
    }
}
