/*
 * Holds native pointers to the Steamworks interfaces in one struct, one field per interface, for
 * passing across the marshalling boundary. Field order and types have to match the native context
 * layout, because sequential marshalling maps fields by position, not by name.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security;
using UnityEngine;

namespace Valve.Steamworks
{
	public struct CSteamAPIContext {
		public IntPtr m_pSteamUser;
		public IntPtr m_pSteamFriends;
		public IntPtr m_pSteamUtils;
		public IntPtr m_pSteamMatchmaking;
		public IntPtr m_pSteamUserStats;
		public IntPtr m_pSteamApps;
		public IntPtr m_pSteamMatchmakingServers;
		public IntPtr m_pSteamNetworking;
		public IntPtr m_pSteamRemoteStorage;
		public IntPtr m_pSteamScreenshots;
		public IntPtr m_pSteamHTTP;
		public IntPtr m_pSteamUnifiedMessages;
		public IntPtr m_pController;
		public IntPtr m_pSteamUGC;
		public IntPtr m_pSteamAppList;
		public IntPtr m_pSteamMusic;
		public IntPtr m_pSteamMusicRemote;
		public IntPtr m_pSteamHTMLSurface;
		public IntPtr m_pSteamInventory;
		public IntPtr m_pSteamVideo;
	};
}
