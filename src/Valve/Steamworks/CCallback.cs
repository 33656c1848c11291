using System;
using System.Runtime.CompilerServices;
using System.Security;
using UnityEngine;

namespace Valve.Steamworks
{
	//-----------------------------------------------------------------------------
	// Purpose: base for callbacks, 
	//			this needs to match the base package struct
	//-----------------------------------------------------------------------------
	public struct CCallback {
		/// <summary>
		/// Two native pointers; order and size must match the native struct exactly.
		/// </summary>
		public IntPtr m_pObj;
		public IntPtr m_Func;
	};
}
