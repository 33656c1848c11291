/*
 * Playback states for audio, mirroring the native enumeration's numeric values.
 */
namespace Valve.Steamworks
{
	public enum AudioPlayback_Status {
		AudioPlayback_Undefined = 0,
		AudioPlayback_Playing = 1,
		AudioPlayback_Paused = 2,
		AudioPlayback_Idle = 3,
	}
}
