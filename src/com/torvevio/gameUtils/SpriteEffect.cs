namespace com.torvevio.gameUtils {

	/// <summary>
	/// Something done to a sprite over several ticks. When done, the effect is finished and raises
	/// its event once with its sprite and tag; the event's handler unregisters the effect.
	/// </summary>
	public abstract class SpriteEffect {
		public interface EffectEvent {
			void @event(SpriteEffect thisEffect, Sprite aSprite, object aTag);
		}

		/// <summary>An effect moving its sprite; it follows the board when the board moves.</summary>
		public interface movingEffect {
			void adjustPosition(float deltaX, float deltaY);
		}

		protected Sprite _sprite;
		protected object _tag;
		protected EffectEvent _theEvent;
		private bool _effectFinished;

		protected SpriteEffect(Sprite sprite, object tag, EffectEvent theEvent) {
			_sprite = sprite;
			_tag = tag;
			_theEvent = theEvent;
			_effectFinished = false;
		}

		public virtual void CheckIfAnimate(long currTime) {
		}

		public virtual void physicsTick() {
		}

		public virtual bool is_effectFinished() {
			return _effectFinished;
		}

		public virtual EffectEvent get_theEvent() {
			return _theEvent;
		}

		public virtual void hideSprite() {
			_sprite.Visible = false;
		}

		protected void finish() {
			_effectFinished = true;
			if (_theEvent != null) {
				_theEvent.@event(this, _sprite, _tag);
			}
		}
	}
}
