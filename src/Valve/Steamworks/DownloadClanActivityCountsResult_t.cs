/*
 * Marshalled result of a clan activity count download, with a one-byte success flag.
 */
namespace Valve.Steamworks
{
	public struct DownloadClanActivityCountsResult_t {
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
		public bool m_bSuccess;
	};
}
