/*
 * Outcomes of a file signature check; only value 1 means a valid signature, the others separate a
 * bad signature, a missing file and absent signatures.
 */
namespace Valve.Steamworks
{
	//-----------------------------------------------------------------------------
	// Purpose: the result of a call to CheckFileSignature
	//-----------------------------------------------------------------------------
	public enum ECheckFileSignature {
		k_ECheckFileSignatureInvalidSignature = 0,
		k_ECheckFileSignatureValidSignature = 1,
		k_ECheckFileSignatureFileNotFound = 2,
		k_ECheckFileSignatureNoSignaturesFoundForThisApp = 3,
		k_ECheckFileSignatureNoSignaturesFoundForThisFile = 4,

	};
}
