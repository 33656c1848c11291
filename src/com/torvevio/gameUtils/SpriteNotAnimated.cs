namespace com.torvevio.gameUtils {

	/// <summary>
	/// A sprite that stays on its frame and can be stretched to any size, as a background is.
	/// </summary>
	public class SpriteNotAnimated : Sprite {
		private int _stretchWidth;
		private int _stretchHeight;

		public SpriteNotAnimated(SpriteTemplate template) : base(template) {
		}

		/// <summary>Stretches the sprite to exactly w by h pixels, whatever its scale.</summary>
		public virtual void rescale(int w, int h) {
			_stretchWidth = w;
			_stretchHeight = h;
			RefreshPosRect();
		}

		public override int Width {
			get { return _stretchWidth > 0 ? _stretchWidth : base.Width; }
		}

		public override int Height {
			get { return _stretchHeight > 0 ? _stretchHeight : base.Height; }
		}

		public override void CheckIfAnimate(long currTime) {
			//no animation for this sprite
		}
	}
}
