namespace Valve.Steamworks
{
	//-----------------------------------------------------------------------------
	// Purpose: base for callbacks, 
	//			this needs to match the base package struct
	//-----------------------------------------------------------------------------
	public struct CCallbackBase {
		/// <summary>
		/// The order fixes the padding between the byte and the int, so do not reorder.
		/// </summary>
		public byte m_nCallbackFlags;
		public int m_iCallback;
	}
}
