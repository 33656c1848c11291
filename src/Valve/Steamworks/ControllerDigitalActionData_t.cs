/*
 * Marshalled digital action state holding a pressed-state flag and an active flag.
 */
namespace Valve.Steamworks
{
	//-----------------------------------------------------------------------------
	// Purpose: Returned by GetDigitalActionData
	//-----------------------------------------------------------------------------
	public struct ControllerDigitalActionData_t {
		/// <summary>
		/// Both flags marshal as one-byte bools so the layout matches the native side; default bool
		/// marshalling would take four bytes each.
		/// </summary>
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
		public bool bState;
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
		public bool bActive;
	};
}
