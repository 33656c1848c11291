// Stand-in for the Steam client: a running client on this machine, kept in a folder. The folder is
// the setting STEAM_STANDIN_DIR (by default ~/.steam-standin); the client's language is the setting
// STEAM_STANDIN_LANGUAGE (by default "english"). In the folder: workshop/<item id>/ is a subscribed
// Workshop item, installed unless it holds a file named "downloading"; uploads/<item id>/ is an item
// the player created, with its content, preview, title.txt and description.txt; achievements.txt
// lists the achievements unlocked.
using System;
using System.Collections.Generic;
using System.IO;

namespace Valve.Interop
{
    /// <summary>The stand-in's own state; not part of Valve's interop.</summary>
    public static class SteamClient
    {
        /// <summary>Whether the client runs; only a test sets it false.</summary>
        public static bool Running = true;

        /// <summary>What the client was asked to do, in order, for the start program to report.</summary>
        public static readonly List<string> Recorded = new List<string>();

        public static string Folder
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("STEAM_STANDIN_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".steam-standin");
                return dir;
            }
        }

        public static string Language
        {
            get
            {
                string lang = Environment.GetEnvironmentVariable("STEAM_STANDIN_LANGUAGE");
                return string.IsNullOrEmpty(lang) ? "english" : lang;
            }
        }

        internal static string WorkshopFolder
        {
            get { return Path.Combine(Folder, "workshop"); }
        }
    }
}

namespace Valve.Steamworks
{
    /// <summary>Hands out the client's interfaces; each is a handle the entry points take.</summary>
    public static class SteamAPIInterop
    {
        public static IntPtr SteamUserStats()
        {
            return (IntPtr)1;
        }

        public static IntPtr SteamApps()
        {
            return (IntPtr)2;
        }

        public static IntPtr SteamFriends()
        {
            return (IntPtr)3;
        }

        public static IntPtr SteamUGC()
        {
            return (IntPtr)4;
        }

        public static IntPtr SteamUtils()
        {
            return (IntPtr)5;
        }
    }
}
