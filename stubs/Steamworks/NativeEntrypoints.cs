// Stand-in for the Steam client: the entry points of Valve's interop that the game calls, doing
// their work in the stand-in's folder (see SteamClient.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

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

        public static void SteamAPI_RunCallbacks()
        {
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
