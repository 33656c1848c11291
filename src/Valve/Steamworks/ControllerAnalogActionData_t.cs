/*
 * Marshalled analog action state: source mode, x and y values, and an active flag.
 */
namespace Valve.Steamworks
{
	//-----------------------------------------------------------------------------
	// Purpose: Returned by GetAnalogActionData
	//-----------------------------------------------------------------------------
	public struct ControllerAnalogActionData_t {
		public EControllerSourceMode eMode;
		public float x;
		public float y;
		/// <summary>
		/// Marshalled as a one-byte bool to match the native field size instead of the default
		/// four-byte BOOL.
		/// </summary>
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
		public bool bActive;
	};
}
