using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts as a new player on a new machine: an empty save folder and Steam folder, and
/// no state left from another test.
/// </summary>
public abstract class Fresh : IDisposable
{
    protected readonly string Dir = Path.Combine(Path.GetTempPath(), "tq-test-" + Guid.NewGuid().ToString("N"));

    protected Fresh()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Dir, "data"));
        Environment.SetEnvironmentVariable("STEAM_STANDIN_DIR", Path.Combine(Dir, "steam"));
        Environment.SetEnvironmentVariable("STEAM_STANDIN_LANGUAGE", null);
        Valve.Interop.SteamClient.Running = true;
        Restart();
    }

    /// <summary>Ends the program and starts it again: what is kept is only what was written to disk.</summary>
    protected static void Restart()
    {
        Engine.Reset();
        foreach (Type t in typeof(SaveManager).Assembly.GetTypes())
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (f.FieldType == t && !f.IsInitOnly && !f.IsLiteral)
                    f.SetValue(null, null);
        typeof(ResolutionSettings).GetField("_initialized", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
    }

    public void Dispose()
    {
        if (Directory.Exists(Dir))
            Directory.Delete(Dir, true);
    }
}
