/*
 * Marshalled result of a proof-of-purchase key request; the key is a fixed 64-character inline
 * string.
 */
namespace Valve.Steamworks
{
	public struct AppProofOfPurchaseKeyResponse_t {
		public EResult m_eResult;
		public uint m_nAppID;
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 64)]
		public string m_rgchKey;
	};
}
