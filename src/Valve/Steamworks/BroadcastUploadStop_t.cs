/*
 * Marshalled Steamworks result for a stopped broadcast upload, holding only its status.
 */
namespace Valve.Steamworks
{
	public struct BroadcastUploadStop_t {
		public EBroadcastUploadResult m_eResult;
	};
}
