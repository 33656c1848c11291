namespace Valve.Steamworks
{
	public enum EChatSteamIDInstanceFlags {
		/// <summary>
		/// The low 12 bits hold the instance; the flags sit above that mask.
		/// </summary>
		k_EChatAccountInstanceMask = 0x00000FFF,
		// top bits are Group ID and Group flags...
		k_EChatInstanceFlagClan = 0x00080000, // top bit of unAccountInstance
		k_EChatInstanceFlagLobby = 0x00040000, // next from top bit of unAccountInstance
		k_EChatInstanceFlagMMSLobby = 0x00020000, // next from next from top bit of unAccountInstance

	}
}
