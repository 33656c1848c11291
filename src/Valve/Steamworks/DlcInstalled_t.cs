/*
 * Marshalled notice of an installed DLC, carrying its app ID.
 */
namespace Valve.Steamworks
{
	public struct DlcInstalled_t {
		public uint m_nAppID;
	};
}
