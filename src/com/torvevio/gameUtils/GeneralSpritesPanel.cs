namespace com.torvevio.gameUtils {

	/// <summary>
	/// The Android drawing surface the game had before Unity, kept for the Android-era pages that
	/// still name it: it only holds the handlers given to it.
	/// </summary>
	public class GeneralSpritesPanel {
		public interface PanelResizedEvent {
			void @event(int w, int h, int oldw, int oldh);
		}

		public interface SurfaceCreatedEvent {
			void @event();
		}

		public interface onCustomTouchEvent {
			bool @event();
		}

		private PanelResizedEvent _theResizeEvent;
		private SurfaceCreatedEvent _theSurfaceCreatedEvent;
		private onCustomTouchEvent _theOnTouchEvent;

		public virtual void set_theResizeEvent(PanelResizedEvent e) {
			_theResizeEvent = e;
		}

		public virtual void set_theSurfaceCreatedEvent(SurfaceCreatedEvent e) {
			_theSurfaceCreatedEvent = e;
		}

		public virtual void set_theOnTouchEvent(onCustomTouchEvent e) {
			_theOnTouchEvent = e;
		}
	}
}
