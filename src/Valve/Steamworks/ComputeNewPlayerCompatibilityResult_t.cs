/*
 * Marshalled compatibility result for a candidate player: status, three dislike counts and the
 * candidate's ID.
 */
namespace Valve.Steamworks
{
	public struct ComputeNewPlayerCompatibilityResult_t {
		public EResult m_eResult;
		public int m_cPlayersThatDontLikeCandidate;
		public int m_cPlayersThatCandidateDoesntLike;
		public int m_cClanPlayersThatDontLikeCandidate;
		public ulong m_SteamIDCandidate;
	};
}
