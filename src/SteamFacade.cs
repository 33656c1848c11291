using System;
using System.Runtime.InteropServices;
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

    private const int CreateItemResult = 3403;
    private static ulong _createCall, _submitCall;
    private static string _title, _description, _content, _preview;

    /// <summary>
    /// Shares a room as a new Workshop item: the item is created, then its title, description,
    /// content folder and preview are submitted as the client's answers arrive in RunCallbacks.
    /// A failure is kept in lastWorkshopErrorMsg.
    /// </summary>
    public static void uploadItem(string title, string description, string contentFolder, string previewFile)
    {
        lastWorkshopErrorMsg = string.Empty;
        _title = title;
        _description = description;
        _content = contentFolder;
        _preview = previewFile;
        _createCall = NativeEntrypoints.SteamAPI_ISteamUGC_CreateItem(SteamAPIInterop.SteamUGC(), MainConsts.STEAM_ID, EWorkshopFileType.k_EWorkshopFileTypeCommunity);
    }

    public static void RunCallbacks()
    {
        NativeEntrypoints.SteamAPI_RunCallbacks();
        CreateItemResult_t created;
        if (CallResult(ref _createCall, CreateItemResult, out created))
        {
            if (created.m_eResult != EResult.k_EResultOK)
            {
                WorkshopFailed(created.m_eResult);
                return;
            }
            IntPtr ugc = SteamAPIInterop.SteamUGC();
            ulong update = NativeEntrypoints.SteamAPI_ISteamUGC_StartItemUpdate(ugc, MainConsts.STEAM_ID, created.m_nPublishedFileId);
            NativeEntrypoints.SteamAPI_ISteamUGC_SetItemTitle(ugc, update, _title);
            NativeEntrypoints.SteamAPI_ISteamUGC_SetItemDescription(ugc, update, _description);
            NativeEntrypoints.SteamAPI_ISteamUGC_SetItemContent(ugc, update, _content);
            NativeEntrypoints.SteamAPI_ISteamUGC_SetItemPreview(ugc, update, _preview);
            _submitCall = NativeEntrypoints.SteamAPI_ISteamUGC_SubmitItemUpdate(ugc, update, null);
        }
        SubmitItemUpdateResult_t submitted;
        if (CallResult(ref _submitCall, SubmitItemUpdateResult_t.k_iCallback, out submitted) && submitted.m_eResult != EResult.k_EResultOK)
            WorkshopFailed(submitted.m_eResult);
    }

    /// <summary>Whether the pending call has its answer; the call is then done.</summary>
    private static bool CallResult<T>(ref ulong call, int callback, out T result) where T : struct
    {
        result = default(T);
        bool failed = false;
        if (call == 0 || !NativeEntrypoints.SteamAPI_ISteamUtils_IsAPICallCompleted(SteamAPIInterop.SteamUtils(), call, ref failed))
            return false;
        IntPtr buffer = Marshal.AllocHGlobal(Marshal.SizeOf<T>());
        try
        {
            if (NativeEntrypoints.SteamAPI_ISteamUtils_GetAPICallResult(SteamAPIInterop.SteamUtils(), call, buffer, Marshal.SizeOf<T>(), callback, ref failed))
                result = Marshal.PtrToStructure<T>(buffer);
        }
        finally
        {
            Marshal.FreeHGlobal(buffer);
        }
        call = 0;
        if (failed)
            WorkshopFailed(EResult.k_EResultFail);
        return !failed;
    }

    private static void WorkshopFailed(EResult result)
    {
        lastWorkshopErrorMsg = string.Format(AndroidStringsReader.GetString("workshop_error"), result);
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
