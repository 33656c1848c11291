namespace Valve.Steamworks
{

	// ----------------------------------------------------------------------------------------- //
	public enum EAppReleaseState {
		/// <summary>
		/// These values are exchanged with native code, so keep them stable. Only Released is both
		/// owned and launchable.
		/// </summary>
		k_EAppReleaseState_Unknown = 0, // unknown, required appinfo or license info is missing
		k_EAppReleaseState_Unavailable = 1, // even if user 'just' owns it, can not be acquired presently (e.g. CD-key pre-load)
		k_EAppReleaseState_Prerelease = 2, // can be owned / pre-loaded, and may be launchable via stub depending on "extended" config settings
		k_EAppReleaseState_PreloadOnly = 3, // owned and preloadable, but not launchable
		k_EAppReleaseState_Released = 4, // owned and launchable
	}
}
