using System;
using UnityEngine;

/// <summary>
/// Java-style wall-clock time for the code ported from Android, taken from the engine's clock.
/// </summary>
internal static class DateTimeHelperClass
{
    private static readonly long StartMillis = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

    /// <summary>Milliseconds since the Unix epoch: the start time plus the time since startup.</summary>
    internal static long CurrentUnixTimeMillis()
    {
        return StartMillis + (long)(Time.realtimeSinceStartup * 1000);
    }
}
