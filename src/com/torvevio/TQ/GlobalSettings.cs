using com.torvevio.gameUtils;

namespace com.torvevio.TQ
{
	public class GlobalSettings
	{
		public static bool EXTERNAL_MEDIA = false;
		public static int MOUSE_SENSITIVITY_START = 25;
		public static int MOUSE_SENSITIVITY = 1;

		public static int EDITOR_COST = 10000;
		public static int GAME_VERSION = 100;

		public static bool HAXX_ZNIKACZE = false;
		public static bool HAXX_EDITOR = false;
		public static bool LOGGING = false;
		public static int HAXX_START_EXP = 0;
		private static long _savedTime;

		/// <summary>
		/// Appends the current Unix time in milliseconds to the message. Does nothing unless LOGGING
		/// is set.
		/// </summary>
		public static void GlobalLog(string msg)
		{
			if (LOGGING)
			{
				MainConsts.DebugLog(msg + " in: " + DateTimeHelperClass.CurrentUnixTimeMillis());
			}
		}

		public static void startCounting()
		{
			if (LOGGING)
			{
				_savedTime = DateTimeHelperClass.CurrentUnixTimeMillis();
			}
		}

		/// <summary>
		/// Reports the milliseconds since the last startCounting call. The number only makes sense
		/// if LOGGING was already on when startCounting ran, since _savedTime is not updated
		/// otherwise.
		/// </summary>
		public static void stopCounting(string msg)
		{
			if (LOGGING)
			{
				UnityEngine.Debug.LogWarning(msg + ", duration: " + (DateTimeHelperClass.CurrentUnixTimeMillis() - _savedTime));
			}
		}
	}
}
