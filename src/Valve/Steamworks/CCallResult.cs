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
	public struct CCallResult {
		/// <summary>
		/// The call handle comes first, then the object and function pointers, matching native
		/// layout order.
		/// </summary>
		public ulong m_hAPICall;
		public IntPtr m_pObj;
		public IntPtr m_Func;
	};
}
