using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the program does (run/Program.Start), with the repository's Assets and a
/// save folder of the test's own, and drives frames.
/// </summary>
public static class TestGame
{
    public const float Frame = 1f / 30f;

    /// <summary>The repository's Assets folder.</summary>
    public static string AssetsFolder
    {
        get
        {
            for (DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); d != null; d = d.Parent)
            {
                string path = Path.Combine(d.FullName, "Assets");
                if (Directory.Exists(path))
                {
                    return path;
                }
            }
            throw new DirectoryNotFoundException("Assets");
        }
    }

    public static string NewFolder()
    {
        string path = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        return path;
    }

    /// <summary>A copy of the Assets folder that a test may change.</summary>
    public static string CopyOfAssets()
    {
        string target = NewFolder();
        foreach (string file in Directory.GetFiles(AssetsFolder, "*", SearchOption.AllDirectories))
        {
            string to = Path.Combine(target, file.Substring(AssetsFolder.Length + 1));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(file, to);
        }
        return target;
    }

    /// <summary>
    /// Forgets the engine's world and the game's static state, as a new process of the game starts,
    /// and points it at the given data and save folders (new ones when null), offline unless a proxy
    /// is given.
    /// </summary>
    public static void Reset(string saveFolder = null, string dataFolder = null, string proxy = null)
    {
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", dataFolder ?? AssetsFolder);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_PATH", saveFolder ?? NewFolder());
        Environment.SetEnvironmentVariable("http_proxy", proxy);
        Environment.SetEnvironmentVariable("UNITY_REACHABILITY", null);
        EngineHost.Reset();
        ResetStatics();
    }

    /// <summary>
    /// Clears every static field of the game's classes, then runs their static initializers again:
    /// singletons, the config cache and the paths taken from the engine at start are made anew.
    /// BasicBossBehaviors is left as it is: its initializer reads the battle's view size, so it may
    /// run only at its first use.
    /// </summary>
    static void ResetStatics()
    {
        BindingFlags statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        Type[] types = Array.FindAll(typeof(Game).Assembly.GetTypes(), t => !t.ContainsGenericParameters && t != typeof(BasicBossBehaviors));
        foreach (Type t in types)
        {
            foreach (FieldInfo f in t.GetFields(statics))
            {
                if (!f.IsLiteral && (f.Attributes & FieldAttributes.HasFieldRVA) == 0)
                {
                    f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
                }
            }
        }
        foreach (Type t in types)
        {
            if (t.TypeInitializer != null)
            {
                t.TypeInitializer.Invoke(null, null);
            }
        }
    }

    /// <summary>Starts the game through the program and returns the lobby once its first screen is up.</summary>
    public static Lobby StartToLobby(string saveFolder = null, string dataFolder = null, string proxy = null, bool older = false)
    {
        Reset(saveFolder, dataFolder, proxy);
        Assert.Equal(0, Program.Start(older, 9000));
        return UnityEngine.Object.FindObjectOfType<Lobby>();
    }

    public static void Run(int frames)
    {
        EngineHost.RunUntil(() => false, frames, Frame);
    }

    /// <summary>Drives frames until done() holds; fails the test when it does not within maxFrames.</summary>
    public static void RunUntil(Func<bool> done, int maxFrames = 3000)
    {
        EngineHost.RunUntil(done, maxFrames, Frame);
        Assert.True(done(), "not reached in " + maxFrames + " frames");
    }
}
