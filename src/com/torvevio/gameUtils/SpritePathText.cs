using UnityEngine;

namespace com.torvevio.gameUtils {

	/// <summary>
	/// Text drawn turned by an angle around its top-left corner, as the labels on the counters are.
	/// </summary>
	public class SpritePathText : SpriteText {
		private float _angle;

		/// <summary>Degrees, clockwise.</summary>
		public virtual void setAngle(float angle) {
			_angle = angle;
		}

		public override void Draw(GUIManager agui, int screenWidth, int screenHeight) {
			Matrix4x4 old = GUI.matrix;
			GUIUtility.RotateAroundPivot(_angle, new Vector2(XPos, YPos));
			base.Draw(agui, screenWidth, screenHeight);
			GUI.matrix = old;
		}
	}
}
