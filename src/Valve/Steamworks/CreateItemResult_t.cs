/*
 * Marshalled item creation result: status, new published file ID, and whether the legal agreement
 * still needs accepting.
 */
namespace Valve.Steamworks
{
	public struct CreateItemResult_t {
		public EResult m_eResult;
		public ulong m_nPublishedFileId;
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
		public bool m_bUserNeedsToAcceptWorkshopLegalAgreement;
	};
}
