// Stand-in for the Steam client: the enums and structs of Valve's interop that the interop files in
// src/Valve/Steamworks name and do not hold.
namespace Valve.Steamworks
{
    public enum EResult
    {
        k_EResultOK = 1,
        k_EResultFail = 2,
        k_EResultInvalidParam = 8,
        k_EResultFileNotFound = 9,
    }

    public enum EBroadcastUploadResult
    {
        k_EBroadcastUploadResultNone = 0,
    }

    public enum EControllerSourceMode
    {
        k_EControllerSourceMode_None = 0,
    }

    public struct SteamID_t
    {
        public ulong m_unAll64Bits;
    }

    public enum EWorkshopFileType
    {
        k_EWorkshopFileTypeCommunity = 0,
    }

    /// <summary>The result of SubmitItemUpdate, callback 3404.</summary>
    public struct SubmitItemUpdateResult_t
    {
        public const int k_iCallback = 3404;
        public EResult m_eResult;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
        public bool m_bUserNeedsToAcceptWorkshopLegalAgreement;
    }
}
