namespace com.torvevio.gameUtils {

	/// <summary>
	/// Changes the sprite's alpha by a step each physics tick; a fade out ends hidden at 0, a fade
	/// in at 255.
	/// </summary>
	public class FadeOnceEffect : SpriteEffect {
		private int _step;

		public FadeOnceEffect(Sprite sprite, object tag, EffectEvent theEvent, int step) : base(sprite, tag, theEvent) {
			_step = step;
		}

		public override void physicsTick() {
			if (is_effectFinished()) {
				return;
			}
			_sprite.Alpha = _sprite.Alpha + _step;
			if (_sprite.Alpha == 0) {
				_sprite.Visible = false;
				finish();
			} else if (_sprite.Alpha == 255) {
				finish();
			}
		}
	}
}
