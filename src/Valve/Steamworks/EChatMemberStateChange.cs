namespace Valve.Steamworks
{
	//-----------------------------------------------------------------------------
	// Purpose: Used in chat member state change 
	//			A bitmask of these can be provided
	public enum EChatMemberStateChange {
		// Group change flags - returned by ISteamFriends::GetChatRoomMemberStateChange
		k_EChatMemberStateChangeEntered = 0x0001, // This user has joined or is joining the chat room
		/// <summary>
		/// Each value is a single bit, and several may arrive combined, so test with bitwise AND
		/// rather than equality.
		/// </summary>
		k_EChatMemberStateChangeLeft = 0x0002, // This user has left or is leaving the chat room
		k_EChatMemberStateChangeDisconnected = 0x0004, // User disconnected without leaving the chat first
		k_EChatMemberStateChangeKicked = 0x0008, // User kicked
		k_EChatMemberStateChangeBanned = 0x0010 // User kicked and banned
	}

}
