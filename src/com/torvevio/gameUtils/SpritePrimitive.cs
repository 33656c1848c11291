using UnityEngine;

namespace com.torvevio.gameUtils {

	/// <summary>
	/// A rectangle filled with one colour, as the panel behind a story frame.
	/// </summary>
	public class SpritePrimitive : Sprite {
		private Color _color;
		private Rect _rect;

		public SpritePrimitive(Color color, int alpha) : base(null) {
			_color = color;
			Alpha = alpha;
		}

		public virtual Rect Rect {
			get { return _rect; }
			set {
				_rect = value;
				SetPosition(value.x, value.y);
			}
		}

		public override int Width {
			get { return (int)_rect.width; }
		}

		public override int Height {
			get { return (int)_rect.height; }
		}

		public override void CheckIfAnimate(long currTime) {
			//no animation for this sprite
		}

		public override void Draw(GUIManager gui, int screenWidth, int screenHeight) {
			if (!Visible) {
				return;
			}
			Color old = GUI.color;
			GUI.color = new Color(_color.r, _color.g, _color.b, Alpha / 255f);
			GUI.DrawTexture(new Rect(XPos, YPos, Width, Height), Texture2D.whiteTexture);
			GUI.color = old;
		}
	}
}
