/*
 * Splash page shown while the game loads; its working path is finish(), which reports the end of
 * the splash through the parent's finish event. A nested timer task keeps a link back to the page,
 * and its inner runnable reaches finish() through two outerInstance links.
 */
using UnityEngine;

namespace com.torvevio.TQ
{	/// <summary>
	/// Pierwsza plansza, wy≈õwietlana na czas ≈ÇadowaniƒÖ
	/// </summary>
	
public class SplashDialogPage:com.torvevio.gameUtils.DialogPage {
		private com.torvevio.gameUtils.SpriteText _titleSpr; 
		private com.torvevio.gameUtils.SpriteText _titleSpr2; 
		private com.torvevio.gameUtils.SpriteText _verSprite;
		private com.torvevio.gameUtils.SpriteText _infoSpr;
		private com.torvevio.gameUtils.SpriteNotAnimated _torvevioLogo;
		private com.torvevio.gameUtils.Sprite _robot;
			
		public SplashDialogPage(MonoBehaviour aParentActivity, com.torvevio.gameUtils.SpritesManager aGSP, int aWidth, int aHeight):base (aParentActivity, aGSP, aWidth, aHeight) {
		
		}
		public override void  loadData() {
			
		}
		
		public virtual void  memInfo(int i) 
		{
		}	
		
		/// <summary>
		/// Wywo≈Çuje event klasy rodzica, i informuje o za≈Çadowaniu pierwszej planszy
		/// </summary>
		public virtual void  finish() {
			// With no finish listener registered nothing is reported; the check avoids a
			// NullReferenceException.
			if (_theFinishEvent != null)
				_theFinishEvent.@event(MainActivity.SPLASHDIALOG_END, null);
		}
		
		public override void  unloadGraphics() {

		}
		
		private class SplashTimerTask {
			public SplashTimerTask(SplashDialogPage outerInstance)
			{
				this.outerInstance = outerInstance;
			}
			
			private SplashDialogPage outerInstance;
			public  void  run() {
				
			}
			private class FinishSplashRunnable:Runnable {
				public FinishSplashRunnable(SplashTimerTask outerInstance)
				{
					this.outerInstance = outerInstance;
				}
				private SplashTimerTask outerInstance;
				public virtual void  run() {
					// Goes from the runnable to its SplashTimerTask and from there to the page.
					outerInstance.outerInstance.finish();
				}
			}
		}
    }
}
