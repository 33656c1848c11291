using UnityEngine;

namespace com.torvevio.gameUtils {

	/// <summary>
	/// One screen of the game drawn with sprites. The owner loads it with loadAll (data, graphics,
	/// then content) and unloads it with unloadAll, and passes it the pointer's events.
	/// </summary>
	public class DialogPage {
		public interface DialogFinished {
			void @event(int dialog_id, object result);
		}

		protected internal MonoBehaviour _parent;
		protected internal SpritesManager _spritesManager;
		protected internal int WINDOW_WIDTH;
		protected internal int WINDOW_HEIGHT;
		protected internal DialogFinished _theFinishEvent;

		public DialogPage(MonoBehaviour aParent, SpritesManager aSpritesManager, int aWidth, int aHeight) {
			_parent = aParent;
			_spritesManager = aSpritesManager;
			WINDOW_WIDTH = aWidth;
			WINDOW_HEIGHT = aHeight;
		}

		public virtual void loadData() {
		}

		public virtual void loadGraphics() {
		}

		public virtual void unloadData() {
		}

		public virtual void unloadGraphics() {
		}

		public virtual void refreshContent() {
		}

		public virtual void onSizeChanged(int w, int h, int oldw, int oldh) {
			WINDOW_WIDTH = w;
			WINDOW_HEIGHT = h;
		}

		/// <summary>True when the page used the event, so the sprites are not told of it.</summary>
		public virtual bool onMouseClick(MotionEvent mevent, int x, int y) {
			return false;
		}

		public virtual void onMouseOver(int x, int y) {
		}

		public virtual void onPause() {
		}

		public virtual void onResume() {
		}

		public virtual void loadAll() {
			loadData();
			loadGraphics();
			refreshContent();
		}

		public virtual void unloadAll() {
			unloadGraphics();
			unloadData();
		}

		public virtual void set_FinishEvent(DialogFinished finishEvent) {
			_theFinishEvent = finishEvent;
		}
	}
}
