/*
 * Marshalled Steamworks result for associating with a clan, holding only its status.
 */
namespace Valve.Steamworks
{
	public struct AssociateWithClanResult_t {
		public EResult m_eResult;
	};
}
