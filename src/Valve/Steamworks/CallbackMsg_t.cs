namespace Valve.Steamworks
{
	//-----------------------------------------------------------------------------
	// Purpose: structure that contains client callback data
	//-----------------------------------------------------------------------------
	public struct CallbackMsg_t {
		public uint m_hSteamUser;	// Specific user to whom this callback applies.
		public int m_iCallback;	// Callback identifier.  (Corresponds to the k_iCallback enum in the callback structure.)
		/// <summary>
		/// The data behind this pointer is m_cubParam bytes long; read no more than that.
		/// </summary>
		public System.IntPtr m_pubParam;	// Points to the callback structure
		public int m_cubParam;	// Size of the data pointed to by m_pubParam
	};
}
