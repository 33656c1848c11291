/*
 * Marshalled result carrying the outcome of a file signature check.
 */
namespace Valve.Steamworks
{
	public struct CheckFileSignature_t {
		public ECheckFileSignature m_eCheckFileSignature;
	};
}
