// Stand-in for the Steam client: the entry points of Valve's interop that the game calls, doing
// their work in the stand-in's folder (see SteamClient.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using Valve.Steamworks;

namespace Valve.Interop
{
    public static class NativeEntrypoints
    {
        const uint ItemSubscribed = 1, ItemInstalled = 4, ItemDownloading = 16;

        public static bool SteamAPI_Init()
        {
            if (SteamClient.Running)
                Directory.CreateDirectory(SteamClient.Folder);
            return SteamClient.Running;
        }

        public static void SteamAPI_Shutdown()
        {
        }

        /// <summary>False: the game was started by the client, so it needs no restart.</summary>
        public static bool SteamAPI_RestartAppIfNecessary(uint unOwnAppID)
        {
            return !SteamClient.Running;
        }

        /// <summary>Completes the calls made since the last time, as the client answers them.</summary>
        public static void SteamAPI_RunCallbacks()
        {
            foreach (Call call in calls.Values)
                call.completed = true;
        }

        public static string SteamAPI_ISteamApps_GetCurrentGameLanguage(IntPtr instancePtr)
        {
            return SteamClient.Language;
        }

        public static bool SteamAPI_ISteamUserStats_SetAchievement(IntPtr instancePtr, string pchName)
        {
            string file = Path.Combine(SteamClient.Folder, "achievements.txt");
            List<string> unlocked = new List<string>(File.Exists(file) ? File.ReadAllLines(file) : new string[0]);
            if (!unlocked.Contains(pchName))
                File.AppendAllLines(file, new[] { pchName });
            SteamClient.Recorded.Add("achievement " + pchName);
            return true;
        }

        public static bool SteamAPI_ISteamUserStats_IndicateAchievementProgress(IntPtr instancePtr, string pchName, uint nCurProgress, uint nMaxProgress)
        {
            SteamClient.Recorded.Add("achievement progress " + pchName + " " + nCurProgress + "/" + nMaxProgress);
            return true;
        }

        public static bool SteamAPI_ISteamUserStats_StoreStats(IntPtr instancePtr)
        {
            return true;
        }

        public static void SteamAPI_ISteamFriends_ActivateGameOverlayToStore(IntPtr instancePtr, uint nAppID, int eFlag)
        {
            SteamClient.Recorded.Add("store page " + nAppID);
        }

        /// <summary>Writes up to cMaxEntries ids into the array that starts at pvecPublishedFileID
        /// and returns how many items are subscribed.</summary>
        public static uint SteamAPI_ISteamUGC_GetSubscribedItems(IntPtr instancePtr, ref ulong pvecPublishedFileID, uint cMaxEntries)
        {
            List<ulong> ids = SubscribedItems();
            for (int i = 0; i < ids.Count && i < cMaxEntries; i++)
                Unsafe.Add(ref pvecPublishedFileID, i) = ids[i];
            return (uint)ids.Count;
        }

        public static uint SteamAPI_ISteamUGC_GetItemState(IntPtr instancePtr, ulong nPublishedFileID)
        {
            string dir = ItemFolder(nPublishedFileID);
            if (!Directory.Exists(dir))
                return 0;
            if (File.Exists(Path.Combine(dir, "downloading")))
                return ItemSubscribed | ItemDownloading;
            return ItemSubscribed | ItemInstalled;
        }

        public static bool SteamAPI_ISteamUGC_GetItemInstallInfo(IntPtr instancePtr, ulong nPublishedFileID, ref ulong punSizeOnDisk, StringBuilder pchFolder, uint cchFolderSize, ref uint punTimeStamp)
        {
            if ((SteamAPI_ISteamUGC_GetItemState(instancePtr, nPublishedFileID) & ItemInstalled) == 0)
                return false;
            DirectoryInfo dir = new DirectoryInfo(ItemFolder(nPublishedFileID));
            punSizeOnDisk = 0;
            foreach (FileInfo f in dir.GetFiles())
                punSizeOnDisk += (ulong)f.Length;
            punTimeStamp = (uint)new DateTimeOffset(dir.LastWriteTimeUtc).ToUnixTimeSeconds();
            pchFolder.Clear();
            pchFolder.Append(dir.FullName);
            return true;
        }

        class Call
        {
            internal bool completed;
            internal int callback;
            internal byte[] result;
        }

        class Update
        {
            internal ulong item;
            internal string title, description, content, preview;
        }

        static readonly Dictionary<ulong, Call> calls = new Dictionary<ulong, Call>();
        static readonly Dictionary<ulong, Update> updates = new Dictionary<ulong, Update>();
        static ulong lastHandle;

        static ulong Answer(int callback, byte[] result)
        {
            calls[++lastHandle] = new Call { callback = callback, result = result };
            return lastHandle;
        }

        static string UploadFolder(ulong id)
        {
            return Path.Combine(SteamClient.Folder, "uploads", id.ToString());
        }

        /// <summary>A new item of the player's; its CreateItemResult_t (3403) comes as a call result.</summary>
        public static ulong SteamAPI_ISteamUGC_CreateItem(IntPtr instancePtr, uint nConsumerAppId, EWorkshopFileType eFileType)
        {
            ulong id = 1;
            while (Directory.Exists(UploadFolder(id)))
                id++;
            Directory.CreateDirectory(UploadFolder(id));
            byte[] result = new byte[24];
            BitConverter.GetBytes((int)(SteamClient.Running ? EResult.k_EResultOK : EResult.k_EResultFail)).CopyTo(result, 0);
            BitConverter.GetBytes(id).CopyTo(result, 8);
            return Answer(3403, result);
        }

        public static ulong SteamAPI_ISteamUGC_StartItemUpdate(IntPtr instancePtr, uint nConsumerAppId, ulong nPublishedFileID)
        {
            updates[++lastHandle] = new Update { item = nPublishedFileID };
            return lastHandle;
        }

        public static bool SteamAPI_ISteamUGC_SetItemTitle(IntPtr instancePtr, ulong handle, string pchTitle)
        {
            updates[handle].title = pchTitle;
            return true;
        }

        public static bool SteamAPI_ISteamUGC_SetItemDescription(IntPtr instancePtr, ulong handle, string pchDescription)
        {
            updates[handle].description = pchDescription;
            return true;
        }

        public static bool SteamAPI_ISteamUGC_SetItemContent(IntPtr instancePtr, ulong handle, string pszContentFolder)
        {
            updates[handle].content = pszContentFolder;
            return true;
        }

        public static bool SteamAPI_ISteamUGC_SetItemPreview(IntPtr instancePtr, ulong handle, string pszPreviewFile)
        {
            updates[handle].preview = pszPreviewFile;
            return true;
        }

        /// <summary>Uploads the item's content folder, preview, title and description; the
        /// SubmitItemUpdateResult_t comes as a call result, failing for a missing title, folder or
        /// preview.</summary>
        public static ulong SteamAPI_ISteamUGC_SubmitItemUpdate(IntPtr instancePtr, ulong handle, string pchChangeNote)
        {
            Update u = updates[handle];
            updates.Remove(handle);
            EResult r = EResult.k_EResultOK;
            if (string.IsNullOrEmpty(u.title))
                r = EResult.k_EResultInvalidParam;
            else if (!Directory.Exists(u.content) || !File.Exists(u.preview))
                r = EResult.k_EResultFileNotFound;
            else
            {
                string dir = UploadFolder(u.item);
                foreach (string f in Directory.GetFiles(u.content))
                    File.Copy(f, Path.Combine(dir, Path.GetFileName(f)), true);
                File.Copy(u.preview, Path.Combine(dir, Path.GetFileName(u.preview)), true);
                File.WriteAllText(Path.Combine(dir, "title.txt"), u.title);
                File.WriteAllText(Path.Combine(dir, "description.txt"), u.description ?? string.Empty);
                SteamClient.Recorded.Add("workshop upload " + u.item + " \"" + u.title + "\"");
            }
            byte[] result = new byte[8];
            BitConverter.GetBytes((int)r).CopyTo(result, 0);
            return Answer(SubmitItemUpdateResult_t.k_iCallback, result);
        }

        public static bool SteamAPI_ISteamUtils_IsAPICallCompleted(IntPtr instancePtr, ulong hSteamAPICall, ref bool pbFailed)
        {
            pbFailed = !calls.ContainsKey(hSteamAPICall);
            return pbFailed || calls[hSteamAPICall].completed;
        }

        /// <summary>Copies a completed call's result struct into the buffer and forgets the call.</summary>
        public static bool SteamAPI_ISteamUtils_GetAPICallResult(IntPtr instancePtr, ulong hSteamAPICall, IntPtr pCallback, int cubCallback, int iCallbackExpected, ref bool pbFailed)
        {
            Call call;
            pbFailed = !calls.TryGetValue(hSteamAPICall, out call) || !call.completed || call.callback != iCallbackExpected;
            if (pbFailed)
                return false;
            Marshal.Copy(call.result, 0, pCallback, Math.Min(cubCallback, call.result.Length));
            calls.Remove(hSteamAPICall);
            return true;
        }

        static string ItemFolder(ulong id)
        {
            return Path.Combine(SteamClient.WorkshopFolder, id.ToString());
        }

        static List<ulong> SubscribedItems()
        {
            List<ulong> ids = new List<ulong>();
            if (Directory.Exists(SteamClient.WorkshopFolder))
                foreach (string d in Directory.GetDirectories(SteamClient.WorkshopFolder))
                    if (ulong.TryParse(Path.GetFileName(d), out ulong id))
                        ids.Add(id);
            ids.Sort();
            return ids;
        }
    }
}
