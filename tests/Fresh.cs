using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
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
        Valve.Interop.SteamClient.Recorded.Clear();
        Restart();
    }

    /// <summary>Ends the program and starts it again: what is kept is only what was written to disk.</summary>
    protected static void Restart()
    {
        Engine.Reset();
        // The game's static fields start over as in a new process: back to their first values.
        foreach (var field in FirstValues)
            field.Key.SetValue(null, field.Value);
    }

    static Dictionary<FieldInfo, object> firstValues;

    static Dictionary<FieldInfo, object> FirstValues
    {
        get
        {
            if (firstValues == null)
            {
                firstValues = new Dictionary<FieldInfo, object>();
                foreach (Type t in typeof(SaveManager).Assembly.GetTypes())
                {
                    if (t.IsGenericTypeDefinition)
                        continue;
                    RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsInitOnly && !f.IsLiteral)
                            firstValues[f] = f.GetValue(null);
                }
            }
            return firstValues;
        }
    }

    public void Dispose()
    {
        if (Directory.Exists(Dir))
            Directory.Delete(Dir, true);
    }
}
