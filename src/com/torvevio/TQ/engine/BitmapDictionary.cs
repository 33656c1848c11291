/*
 * Holds integer bitmap IDs, numbered one after another from 10000 to 10057, and static helpers
 * over a fixed ladder of screen resolutions: 320, 400, 480, 600, 720, 800, 854, 1024, 1280 and
 * 1600. getLowerResolution steps one rung down that ladder, and minResolution gives the bottom
 * rung.
 */
namespace com.torvevio.TQ.engine {
	public class BitmapDictionary {
		/// <summary>
		/// The IDs are consecutive, so a new bitmap takes the next unused number after the last
		/// constant.
		/// </summary>
		public const int BMP_BACKGROUND1 = 10000;
		public const int BMP_BACKGROUND2 = 10001;
		public const int BMP_BACKGROUND3 = 10002;
		public const int BMP_BACKGROUND4 = 10003;
		public const int BMP_TOP_H = 10004;
		public const int BMP_TOP_V = 10005;
		public const int BMP_BOTTOM_H = 10006;
		public const int BMP_BOTTOM_V = 10007;
		
		public const int BMP_LICZNIK = 10008;
		public const int BMP_LICZNIK_GO = 10009;

		public const int BMP_RAMKALEV1 = 10010;
		public const int BMP_RAMKALEV2 = 10011;
		public const int BMP_RAMKALEV3 = 10012;
		public const int BMP_RAMKALEV4 = 10013;
		public const int BMP_RAMKALEV5 = 10014;
		public const int BMP_RAMKALEV6 = 10015;
		public const int BMP_RAMKALEV7 = 10016;
		public const int BMP_RAMKALEV8 = 10017;
		public const int BMP_RAMKALEV9 = 10018;
		public const int BMP_RAMKALEV10 = 10019;
		public const int BMP_RAMKAPOM = 10020;
		
		public const int BMP_BUTTONRETURN = 10021;
		public const int BMP_BUTTONREPLAY = 10022;
		public const int BMP_BUTTONNEXT = 10023;
		public const int BMP_STATUS = 10024;
		 
		public const int BMP_GAME_BACK1 = 10025;
		public const int BMP_GAME_BACK2 = 10026;
		public const int BMP_GAME_BACK3 = 10027;
		public const int BMP_GAME_BACK4 = 10028;
		public const int BMP_GAME_BACK5 = 10029;
		public const int BMP_GAME_BACK6 = 10030;
		public const int BMP_GAME_BACK7 = 10031;
		public const int BMP_GAME_BACK8 = 10032;
		public const int BMP_GAME_BACK9 = 10033;
		public const int BMP_GAME_BACK10 = 10034;
        public const int BMP_GAME_BUTTON_PG = 10035;
		public const int BMP_GAME_BUTTON_PD = 10036;
		public const int BMP_GAME_BUTTON_LG = 10037;
		public const int BMP_GAME_BUTTON_LD = 10038;
	
		public const int BMP_GAME_BUTTON_PG2D = 10039;
		public const int BMP_GAME_BUTTON_PD2D = 10040;
		public const int BMP_GAME_BUTTON_LG2D = 10041;
		public const int BMP_GAME_BUTTON_LD2D = 10042;
		public const int BMP_GAME_BUTTON_EXIT = 10043;
		public const int BMP_GAME_BUTTON_2D = 10044;
        public const int BMP_GAME_BUTTON_3D = 10045;
        public const int BMP_GAME_LICZNIKPKT = 10046;
        public const int BMP_GAME_LICZNIKCZASU = 10047;
        public const int BMP_GAME_grarobotdeadwybuch = 10048;
        public const int BMP_GAME_grawybuch = 10049;
        public const int BMP_GAME_instkontenery = 10050;
        public const int BMP_RAMKAPOM_SMALL = 10051;
        public const int BMP_BUTTON_DEF_LARGE = 10052;
        public const int BMP_BUTTON_DEF_MEDIUM = 10053;
        public const int BMP_BUTTON_DEF_SMALL = 10054;

		public const int BMP_GAME_BUTTON_FINGER = 10055;
		public const int BMP_GAME_BUTTON_STRZALKI = 10056;
		public const int BMP_GAME_BUTTON_RESTART = 10057;
		
		
		public BitmapDictionary() {
		}
		
		public static int getResIDForBmpID(int bmpID, int optForSize) {
			//resolution for given sprite
			return 0;
		}
		
		/// <summary>
		/// Returns the rung just below the argument: 700 falls in (600, 720] and gives 600, and
		/// exactly 480 gives 400. Any input at or below 400 gives 320, so the result never goes
		/// under minResolution.
		/// </summary>
		public static int getLowerResolution(int currentRes) {
			//returns resolution that is lower than parameter, from 320 to 1600
			if (currentRes <= 400)
				return 320;
			if (currentRes <= 480)
				return 400;
			if (currentRes <= 600)
				return 480;
			if (currentRes <= 720)
				return 600;
			if (currentRes <= 800)
				return 720;
			if (currentRes <= 854)
				return 800;
			if (currentRes <= 1024)
				return 854;
			if (currentRes <= 1280)
				return 1024;
			if (currentRes <= 1600)
				return 1280;
			
				// Anything above 1600 maps to 1600 itself, so very large inputs are clamped to the
				// top rung rather than lowered.
				return 1600;
		}
		
		/// <summary>
		/// Matches the lowest value getLowerResolution can return.
		/// </summary>
		public static int minResolution() {
			//minimum supported resolution
			return 320;
		}
	}
}
