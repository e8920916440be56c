// Part of the start (host/): the console program that builds the game's scenes in code and runs
// them on the engine stand-in. Not part of Unity. This file holds the start's settings: where the
// save data, the world files and the default preferences are, and the build version.

using System;
using System.IO;

/// <summary>
/// What the start (and the tests that use its scene builder) needs to know to build the scenes.
/// </summary>
public sealed class HostOptions
{
    /// <summary>The version written into the Loader's <c>version</c> field.</summary>
    public const string DefaultVersion = "v.1.0";

    /// <summary>
    /// Application.dataPath: holds PlayerPrefs and the per-world JSON files the game writes.
    /// The program sets EngineDriver.DataPath from it; the scene builder does not read it.
    /// </summary>
    public string DataDir = "save";

    /// <summary>
    /// The folder of world files (WorldOne.json ... WorldFour.json). A relative path that does not
    /// exist from the working directory is looked up from the program's folder upwards
    /// (<see cref="ResolveDataPath"/>), so the default finds the repository's data/levels.
    /// </summary>
    public string LevelsDir = Path.Combine("data", "levels");

    /// <summary>The default preferences file; null means &lt;LevelsDir&gt;/../GameSettings.json.</summary>
    public string SettingsFile;

    /// <summary>The Loader's build version. A value the save folder has not seen sets Loader.ApplyUpdate.</summary>
    public string Version = DefaultVersion;

    /// <summary>Seed for UnityEngine.Random, or null to leave the engine's default.</summary>
    public int? Seed;

    /// <summary>The settings file to read: SettingsFile, or GameSettings.json beside the levels folder.</summary>
    public string ResolvedSettingsFile
    {
        get
        {
            if (!string.IsNullOrEmpty(SettingsFile))
                return SettingsFile;
            string levels = ResolveDataPath(LevelsDir ?? ".");
            string parent = Path.GetDirectoryName(levels.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
            return Path.Combine(parent ?? ".", "GameSettings.json");
        }
    }

    /// <summary>
    /// Options for running from the repository: the levels folder is the repository's data/levels,
    /// found from the working directory or, failing that, by walking up from the program's folder.
    /// </summary>
    public static HostOptions ForRepository(string dataDir)
    {
        return new HostOptions
        {
            DataDir = dataDir,
            LevelsDir = ResolveDataPath(Path.Combine("data", "levels")),
        };
    }

    /// <summary>
    /// A path as given if it exists (relative to the working directory); otherwise, for a relative
    /// path, the first folder of that name found walking up from the program's folder (so the
    /// default data/levels works from the repository root and from the build output). Returns the
    /// full path of the given one when nothing is found.
    /// </summary>
    public static string ResolveDataPath(string path)
    {
        if (string.IsNullOrEmpty(path))
            return path;
        if (Directory.Exists(path) || File.Exists(path))
            return Path.GetFullPath(path);
        if (!Path.IsPathRooted(path))
        {
            string dir = AppContext.BaseDirectory;
            while (!string.IsNullOrEmpty(dir))
            {
                string candidate = Path.Combine(dir, path);
                if (Directory.Exists(candidate) || File.Exists(candidate))
                    return Path.GetFullPath(candidate);
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
            }
        }
        return Path.GetFullPath(path);
    }
}
