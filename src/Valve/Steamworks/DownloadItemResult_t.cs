namespace Valve.Steamworks
{
		/// <summary>
		/// Declared as DownloadItemResult_t, which does not match the file name.
		/// </summary>
		public struct DownloadItemResult_t {
		public uint m_unAppID;				// the app this item was for
		public ulong m_nPublishedFileId;		// the item
		public EResult m_eResult;				// the result of the operation
	};
}
