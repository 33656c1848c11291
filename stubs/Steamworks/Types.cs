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
        k_EResultAccessDenied = 15,
    }

    public enum EBroadcastUploadResult
    {
        k_EBroadcastUploadResultNone = 0,
        k_EBroadcastUploadResultOK = 1,
    }

    public enum EControllerSourceMode
    {
        k_EControllerSourceMode_None = 0,
    }

    public struct SteamID_t
    {
        public ulong m_unAll64Bits;
    }
}
