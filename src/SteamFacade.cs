using System;
using Valve.Interop;
using Valve.Steamworks;

/// <summary>
/// The game's calls to the Steam client, through Valve's interop.
/// </summary>
public static class SteamFacade
{
    public static bool SteamIsInitialized = false;
    /// <summary>The last Workshop failure, shown under the editor's room list; empty when none.</summary>
    public static string lastWorkshopErrorMsg = string.Empty;

    public static bool SteamAPI_Init()
    {
        return NativeEntrypoints.SteamAPI_Init();
    }

    /// <summary>True when Steam restarts the game itself, as when it was not started by Steam.</summary>
    public static bool SteamAPI_RestartAppIfNecessary(uint appId)
    {
        return NativeEntrypoints.SteamAPI_RestartAppIfNecessary(appId);
    }

    public static void SteamAPI_Shutdown()
    {
        if (SteamIsInitialized)
            NativeEntrypoints.SteamAPI_Shutdown();
        SteamIsInitialized = false;
    }

    public static void RunCallbacks()
    {
        NativeEntrypoints.SteamAPI_RunCallbacks();
    }

    /// <summary>The language the player chose in Steam for the game, as "english" or "polish".</summary>
    public static string getLang()
    {
        return NativeEntrypoints.SteamAPI_ISteamApps_GetCurrentGameLanguage(SteamAPIInterop.SteamApps());
    }

    public static void setAchievement(string name)
    {
        if (!SteamIsInitialized)
            return;
        NativeEntrypoints.SteamAPI_ISteamUserStats_SetAchievement(SteamAPIInterop.SteamUserStats(), name);
        NativeEntrypoints.SteamAPI_ISteamUserStats_StoreStats(SteamAPIInterop.SteamUserStats());
    }

    public static void indicateAchievementProgress(string name, uint current, uint max)
    {
        if (!SteamIsInitialized)
            return;
        NativeEntrypoints.SteamAPI_ISteamUserStats_IndicateAchievementProgress(SteamAPIInterop.SteamUserStats(), name, current, max);
    }

    /// <summary>Opens the game's store page in the Steam overlay.</summary>
    public static void OpenWWW()
    {
        if (!SteamIsInitialized)
            return;
        NativeEntrypoints.SteamAPI_ISteamFriends_ActivateGameOverlayToStore(SteamAPIInterop.SteamFriends(), MainConsts.STEAM_ID, 0);
    }
}
