namespace Valve.Steamworks
{
	//-----------------------------------------------------------------------------
	// Purpose: a SteamID instance
	//-----------------------------------------------------------------------------
	public struct CSteamID {
		/// <summary>
		/// Wraps SteamID_t alone, so its size equals the wrapped id.
		/// </summary>
		public SteamID_t m_steamid; // internal representation

	}
}
