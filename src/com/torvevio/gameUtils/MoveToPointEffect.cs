namespace com.torvevio.gameUtils {

	/// <summary>
	/// Moves the sprite in a straight line to a point, arriving after the given number of physics
	/// ticks.
	/// </summary>
	public class MoveToPointEffect : SpriteEffect, SpriteEffect.movingEffect {
		protected float _targetX, _targetY;
		private int _ticksLeft;

		public MoveToPointEffect(Sprite sprite, object tag, EffectEvent theEvent, float x, float y, int ticks) : base(sprite, tag, theEvent) {
			_targetX = x;
			_targetY = y;
			_ticksLeft = ticks > 0 ? ticks : 1;
		}

		public override void physicsTick() {
			if (is_effectFinished()) {
				return;
			}
			if (move()) {
				finish();
			}
		}

		/// <summary>One tick's step; true once the sprite is at the point.</summary>
		protected bool move() {
			if (_ticksLeft > 0) {
				_sprite.SetPosition(_sprite.XPos + (_targetX - _sprite.XPos) / _ticksLeft, _sprite.YPos + (_targetY - _sprite.YPos) / _ticksLeft);
				_ticksLeft--;
			}
			return _ticksLeft == 0;
		}

		public virtual void adjustPosition(float deltaX, float deltaY) {
			_targetX += deltaX;
			_targetY += deltaY;
			_sprite.SetPosition(_sprite.XPos + deltaX, _sprite.YPos + deltaY);
		}
	}
}
