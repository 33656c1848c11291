namespace com.torvevio.gameUtils {

	/// <summary>
	/// Plays the sprite's frames once while moving it to a point, as the robot walks from cell to
	/// cell. Halfway it takes the given place in the drawing order, the one of the cell it enters.
	/// It ends when both the move and the frames are done.
	/// </summary>
	public class AnimateAndMoveEffect : MoveToPointEffect {
		private SpritesManager _spritesManager;
		private int _index;
		private int _endFrame;
		private long _lastFrameTime;
		private bool _arrived;
		private bool _reordered;
		private float _startX, _startY;

		public AnimateAndMoveEffect(SpritesManager spritesManager, int index, Sprite sprite, object tag, EffectEvent theEvent, int startFrame, int endFrame, float x, float y, int ticks)
			: base(sprite, tag, theEvent, x, y, ticks) {
			_spritesManager = spritesManager;
			_index = index;
			sprite.AnimationEnabled = false;
			if (startFrame >= 0) {
				sprite.ForceAnimationFrame(startFrame);
			}
			_endFrame = endFrame >= 0 ? endFrame : sprite.Template.FramesNum - 1;
			_lastFrameTime = DateTimeHelperClass.CurrentUnixTimeMillis();
			_startX = sprite.XPos;
			_startY = sprite.YPos;
		}

		public override void physicsTick() {
			if (is_effectFinished() || _arrived) {
				return;
			}
			_arrived = move();
			float total = System.Math.Abs(_targetX - _startX) + System.Math.Abs(_targetY - _startY);
			float left = System.Math.Abs(_targetX - _sprite.XPos) + System.Math.Abs(_targetY - _sprite.YPos);
			if (!_reordered && _index >= 0 && left * 2 <= total) {
				_reordered = true;
				_spritesManager.unregisterSprite(_sprite);
				_spritesManager.registerSpriteAtIndex(_sprite, _index, false);
				if (_spritesManager.getSpriteIndex(_sprite) < 0) {
					_spritesManager.registerSprite(_sprite, false, false);
				}
				_sprite.Visible = true;
			}
			checkDone();
		}

		public override void CheckIfAnimate(long currTime) {
			if (is_effectFinished()) {
				return;
			}
			if (_sprite.CurrFrame < _endFrame && currTime - _lastFrameTime >= _sprite.Template.FrameDelay) {
				_lastFrameTime = currTime;
				_sprite.ForceAnimationFrame(_sprite.CurrFrame + 1);
			}
			checkDone();
		}

		private void checkDone() {
			if (_arrived && _sprite.CurrFrame >= _endFrame) {
				finish();
			}
		}

		public override void adjustPosition(float deltaX, float deltaY) {
			base.adjustPosition(deltaX, deltaY);
			_startX += deltaX;
			_startY += deltaY;
		}
	}
}
