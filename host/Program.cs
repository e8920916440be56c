// Part of the start (host/): the console program that builds the game's scenes in code and runs
// them on the engine stand-in. Not part of Unity. This file reads the command line, starts the
// loader scene, then runs frames from one command a line (a script file or standard input) and
// prints what a player would see on `screen`.
//
//   dotnet run --project host -- [--data DIR] [--levels DIR] [--seed N] [--version V] [--log-sounds] [SCRIPT]
//
// --log-sounds prints every sound played ("Sound: SOURCE plays CLIP via GROUP", EngineDriver.LogSounds).
//
// Commands: key K | down K | up K | mouse X Y | click | press | release | wait S | screen | quit
// (`#` starts a comment; K is a KeyCode name.)

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Parses the command line and starts the loader scene. It then feeds one line at a time to
/// HostCommands.Run until the input ends, the game asks to quit, or a quit command is read.
/// </summary>
internal static class Program
{
    /// <summary>
    /// Printed after every command-line error, including the reply to -h and --help, which
    /// ParseArgs reports as an error.
    /// </summary>
    private const string Usage =
        "usage: dotnet run --project host -- [--data DIR] [--levels DIR] [--seed N] [--version V] [--log-sounds] [SCRIPT]";

    private static int Main(string[] args)
    {
        HostOptions options;
        string script;
        // ParseArgs returns null on success; otherwise the message is printed with the usage and
        // the program exits with 2.
        string error = ParseArgs(args, out options, out script);
        if (error != null)
        {
            Console.Error.WriteLine(error);
            Console.Error.WriteLine(Usage);
            return 2;
        }
        // The script's existence is checked before SceneBuilder.Start, so a wrong path exits with
        // 2 without resetting the engine or creating the data folder.
        if (script != null && !File.Exists(script))
        {
            Console.Error.WriteLine("host: no such script: " + script);
            return 2;
        }

        // Reset, data folder, 1/60 s frames, seed, scenes, then the loader scene.
        if (!Guard(() => SceneBuilder.Start(options)))
            return 1;

        // The same loop reads a script file or standard input, and the using block closes
        // whichever reader was chosen once the loop ends.
        TextReader input = script != null ? File.OpenText(script) : Console.In;
        using (input)
        {
            string line;
            // QuitRequested is tested before each read, so a quit raised by the game during one
            // command's frames stops the loop before the next line is read.
            while (!EngineDriver.QuitRequested && (line = input.ReadLine()) != null)
            {
                if (!HostCommands.Run(line))
                    break;
            }
        }
        return 0;
    }

    /// <summary>Parses the command line; returns an error message or null.</summary>
    internal static string ParseArgs(string[] args, out HostOptions options, out string script)
    {
        options = new HostOptions();
        script = null;
        // Data defaults to "save", resolved against the working directory. Levels stays null until
        // given, so the default path is resolved once after the loop.
        string data = "save";
        string levels = null;
        for (int i = 0; i < args.Length; i++)
        {
            string a = args[i];
            switch (a)
            {
                case "--data":
                case "--levels":
                case "--seed":
                case "--version":
                    // These four options take the following argument as their value, and ++i skips
                    // it. For example, "--seed 7 run.txt" sets Seed to 7 and script to run.txt.
                    if (i + 1 >= args.Length)
                        return "host: " + a + " needs a value";
                    string v = args[++i];
                    if (a == "--data") data = v;
                    else if (a == "--levels") levels = v;
                    else if (a == "--version") options.Version = v;
                    else
                    {
                        int seed;
                        // Invariant integer parsing, so values such as "1.5" or "abc" are rejected
                        // with a message.
                        if (!int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out seed))
                            return "host: --seed needs a whole number, not " + v;
                        options.Seed = seed;
                    }
                    break;
                case "--log-sounds":
                    EngineDriver.LogSounds = true;
                    break;
                case "-h":
                case "--help":
                    // Help is returned as an error, so Main prints it with the usage and returns
                    // 2.
                    return "host: help";
                default:
                    // Unknown "--" words are rejected. A single-dash word other than -h is taken
                    // as the script path.
                    if (a.StartsWith("--", StringComparison.Ordinal))
                        return "host: unknown option " + a;
                    if (script != null)
                        return "host: only one SCRIPT may be given";
                    script = a;
                    break;
            }
        }
        // Paths are made absolute after the loop, so the last value given for --data or --levels
        // wins.
        options.DataDir = Path.GetFullPath(data);
        // A relative levels path missing from the working directory is searched for upward from
        // the program's folder.
        options.LevelsDir = HostOptions.ResolveDataPath(levels ?? Path.Combine("data", "levels"));
        return null;
    }

    /// <summary>Runs an action; prints an exception that escapes it and returns false.</summary>
    internal static bool Guard(Action a)
    {
        // Catches any exception from the action and prints it through HostCommands.Print, so an
        // installed EngineDriver.Output receives it too.
        try
        {
            a();
            return true;
        }
        catch (Exception e)
        {
            HostCommands.Print("Error: host: " + e);
            return false;
        }
    }
}

/// <summary>The typed commands of the start, one a line.</summary>
public static class HostCommands
{
    public static void Print(string s)
    {
        // When EngineDriver.Output is set, it replaces the console for all printed lines.
        Action<string> output = EngineDriver.Output ?? Console.WriteLine;
        output(s);
    }

    /// <summary>Runs one command line. Returns false when the run should end (quit).</summary>
    public static bool Run(string line)
    {
        // Everything from the first '#' on is dropped, even inside a word. For example, "key A #
        // jump" becomes "key A ".
        int hash = line.IndexOf('#');
        if (hash >= 0)
            line = line.Substring(0, hash);
        // A null separator splits on whitespace, and RemoveEmptyEntries ignores runs of spaces.
        // Blank or comment-only lines return true without running a frame.
        string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return true;

        // Only the verb is lowercased; key names are matched case-insensitively in Key.
        string verb = words[0].ToLowerInvariant();
        bool keepGoing = true;
        try
        {
            switch (verb)
            {
                // A tap: the key is down for one frame and up in the next, so "key" advances two
                // frames.
                case "key":
                    {
                        KeyCode k;
                        if (!Key(words, out k)) break;
                        EngineDriver.PressKey(k);
                        EngineDriver.Frame();
                        EngineDriver.ReleaseKey(k);
                        EngineDriver.Frame();
                        break;
                    }
                // Down and up each advance one frame, so a key can stay held across several
                // commands.
                case "down":
                    {
                        KeyCode k;
                        if (!Key(words, out k)) break;
                        EngineDriver.PressKey(k);
                        EngineDriver.Frame();
                        break;
                    }
                case "up":
                    {
                        KeyCode k;
                        if (!Key(words, out k)) break;
                        EngineDriver.ReleaseKey(k);
                        EngineDriver.Frame();
                        break;
                    }
                case "mouse":
                    {
                        float x, y;
                        // Exactly two numbers are required; a malformed line prints an error and
                        // runs no frame.
                        if (words.Length != 3 || !Number(words[1], out x) || !Number(words[2], out y))
                        {
                            Print("Error: host: mouse needs X Y (world units): " + line.Trim());
                            break;
                        }
                        EngineDriver.SetMouseWorld(x, y);
                        EngineDriver.Frame();
                        break;
                    }
                case "click":
                    // Button 0 follows the same pattern: a press frame, then a release frame.
                    EngineDriver.SetMouseButton(0, true);
                    EngineDriver.Frame();
                    EngineDriver.SetMouseButton(0, false);
                    EngineDriver.Frame();
                    break;
                case "press":
                    EngineDriver.SetMouseButton(0, true);
                    EngineDriver.Frame();
                    break;
                case "release":
                    EngineDriver.SetMouseButton(0, false);
                    EngineDriver.Frame();
                    break;
                case "wait":
                    {
                        float s;
                        // Negative or unparsable seconds are rejected before RunSeconds.
                        if (words.Length != 2 || !Number(words[1], out s) || s < 0f)
                        {
                            Print("Error: host: wait needs seconds: " + line.Trim());
                            break;
                        }
                        EngineDriver.RunSeconds(s);
                        break;
                    }
                // Only prints the view and advances no frame.
                case "screen":
                    foreach (string l in HostScreen.Describe())
                        Print(l);
                    break;
                case "quit":
                    keepGoing = false;
                    break;
                default:
                    Print("Error: host: unknown command: " + line.Trim());
                    break;
            }
        }
        catch (Exception e)
        {
            // A failing command is printed with its line, and the run continues with the next
            // line.
            Print("Error: host: " + line.Trim() + ": " + e);
        }
        // Returns false also when the command's frames made the game request a quit.
        return keepGoing && !EngineDriver.QuitRequested;
    }

    static bool Key(string[] words, out KeyCode k)
    {
        k = default(KeyCode);
        if (words.Length != 2)
        {
            Print("Error: host: " + words[0] + " needs one KeyCode name");
            return false;
        }
        string name = words[1];
        // A single digit becomes its top-row key, so "key 1" looks up Alpha1. Longer numbers like
        // "12" are left as they are.
        if (name.Length == 1 && char.IsDigit(name[0]))
            name = "Alpha" + name;
        // Enum.TryParse also accepts numeric strings such as "97" or "-1". The IsDefined, digit
        // and minus checks make sure only KeyCode names pass.
        if (Enum.TryParse(name, true, out k) && Enum.IsDefined(typeof(KeyCode), k) && !char.IsDigit(name[0]) && name[0] != '-')
            return true;
        Print("Error: host: unknown key: " + words[1]);
        return false;
    }

    static bool Number(string s, out float v)
    {
        // Invariant culture, so "0.5" parses on any locale while "1,5" fails.
        return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v);
    }
}

/// <summary>What a player would see: every enabled renderer and playing particle system on an active object, the game state and the cursor.</summary>
public static class HostScreen
{
    /// <summary>
    /// Builds a header line with the scene, game state, time and cursor. It then adds one line per
    /// enabled renderer and per playing particle system on active objects, and closes with "screen:
    /// end".
    /// </summary>
    public static IEnumerable<string> Describe()
    {
        List<string> lines = new List<string>();
        GameStateManager gsm = UnityEngine.Object.FindObjectOfType<GameStateManager>();
        // "-" when no GameStateManager exists, as in the loader scene.
        string state = gsm != null ? gsm.gameState.ToString() : "-";
        lines.Add(string.Format(CultureInfo.InvariantCulture, "screen: scene {0}, state {1}, time {2:0.00}, cursor {3}",
            EngineDriver.ActiveSceneName, state, Time.time, Cursor.visible ? "shown" : "hidden"));

        // Iterates a ToList copy of the scene objects; destroyed (null) and inactive objects are
        // skipped.
        foreach (GameObject go in EngineDriver.SceneObjects.ToList())
        {
            if (go == null || !go.activeInHierarchy)
                continue;
            foreach (Renderer r in go.GetComponents<Renderer>())
            {
                if (r == null || !r.enabled)
                    continue;
                lines.Add("  " + DescribeRenderer(go, r));
            }
            // Particles (clouds, snow) are drawn while their system plays.
            ParticleSystem ps = go.GetComponent<ParticleSystem>();
            if (ps != null && ps.isPlaying)
                lines.Add(string.Format(CultureInfo.InvariantCulture, "  {0} ({1:0.00}, {2:0.00}) particles playing",
                    go.name, go.transform.position.x, go.transform.position.y));
        }
        lines.Add("screen: end");
        return lines;
    }

    static string DescribeRenderer(GameObject go, Renderer r)
    {
        Vector3 p = go.transform.position;
        string what;
        float alpha;
        TypogenicText text = go.GetComponent<TypogenicText>();
        // SpriteRenderer is tested first. Text objects carry the MeshRenderer added by
        // SceneBuilder.AddText, so they reach the text branch.
        SpriteRenderer sr = r as SpriteRenderer;
        if (sr != null)
        {
            what = "sprite " + (sr.sprite != null ? sr.sprite.name : "none");
            alpha = sr.color.a;
        }
        else if (text != null)
        {
            // Newlines are escaped so each renderer stays on one output line.
            what = "text \"" + (text.Text ?? "").Replace("\n", "\\n") + "\"";
            alpha = text.ColorTopLeft.a;
        }
        else
        {
            // Other renderers are shown by type name with alpha fixed at 1.
            what = r.GetType().Name;
            alpha = 1f;
        }
        return string.Format(CultureInfo.InvariantCulture, "{0} ({1:0.00}, {2:0.00}) {3} alpha {4:0.00}",
            go.name, p.x, p.y, what, alpha);
    }
}
