namespace com.torvevio.gameUtils {

	/// <summary>
	/// Plays the sprite's frames once, from the start frame to the end frame, at the template's
	/// frame delay. A start of -1 goes on from the frame shown; an end of -1 is the last frame.
	/// </summary>
	public class AnimateOnceEffect : SpriteEffect {
		private int _endFrame;
		private long _lastFrameTime;

		public AnimateOnceEffect(Sprite sprite, object tag, EffectEvent theEvent, int startFrame, int endFrame) : base(sprite, tag, theEvent) {
			sprite.AnimationEnabled = false;
			if (startFrame >= 0) {
				sprite.ForceAnimationFrame(startFrame);
			}
			_endFrame = endFrame >= 0 ? endFrame : sprite.Template.FramesNum - 1;
			_lastFrameTime = DateTimeHelperClass.CurrentUnixTimeMillis();
		}

		public override void CheckIfAnimate(long currTime) {
			if (is_effectFinished() || currTime - _lastFrameTime < _sprite.Template.FrameDelay) {
				return;
			}
			_lastFrameTime = currTime;
			if (_sprite.CurrFrame >= _endFrame) {
				finish();
			} else {
				_sprite.ForceAnimationFrame(_sprite.CurrFrame + 1);
			}
		}
	}
}
