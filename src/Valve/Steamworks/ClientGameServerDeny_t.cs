/*
 * Marshalled game server deny notice with app, address, port, security flag and reason.
 */
namespace Valve.Steamworks
{
	public struct ClientGameServerDeny_t {
		public uint m_uAppID;
		public uint m_unGameServerIP;
		public char m_usGameServerPort;
		public char m_bSecure;
		public uint m_uReason;
	};
}
