namespace Valve.Steamworks
{
	/// <summary>
	/// The field order must match native layout, and the id is raw 64-bit.
	/// </summary>
	public struct AvatarImageLoaded_t {
		public ulong m_steamID; // steamid the avatar has been loaded for
		public int m_iImage; // the image index of the now loaded image
		public int m_iWide; // width of the loaded image
		public int m_iTall; // height of the now loaded image
	};
}
