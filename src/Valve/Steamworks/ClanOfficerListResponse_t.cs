/*
 * Marshalled clan officer list response: clan ID, officer count and one-byte success flag.
 */
namespace Valve.Steamworks
{
	public struct ClanOfficerListResponse_t {
		public ulong m_steamIDClan;
		public int m_cOfficers;
		public byte m_bSuccess;
	};
}
