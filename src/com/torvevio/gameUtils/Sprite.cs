using UnityEngine;

namespace com.torvevio.gameUtils {

	/// <summary>
	/// A picture from a template's horizontal strip of frames, placed on screen by its top-left
	/// corner, scaled in percent and drawn through the GUI. It animates through its frames, moves
	/// with a speed and acceleration on physics ticks and reports clicks through onClick.
	/// </summary>
	public class Sprite {
		public interface ClickEvent {
			void onClick(Sprite aSprite);
		}

		public ClickEvent onClick;
		public object Tag;
		public float _posX;
		public float _posY;

		protected SpriteTemplate _template;
		protected Rect _posRect;
		protected Rect _srcRect;
		private int _scale;
		private int _alpha;
		private bool _visible;
		private int _currFrame;
		private bool _animationEnabled;
		private int _animationFlash;
		private long _lastFrameTime;
		private Rect _clipRect;
		private float _speedX, _speedY, _accX, _accY;

		public Sprite(SpriteTemplate template) {
			_template = template;
			_scale = 100;
			_alpha = 255;
			_visible = true;
			_currFrame = 0;
			_animationEnabled = true;
			_animationFlash = 0;
			_lastFrameTime = 0;
			RefreshPosRect();
			RefreshSrcRect();
		}

		public virtual ClickEvent get_onClick() {
			return onClick;
		}

		public virtual void set_onClick(ClickEvent ev) {
			onClick = ev;
		}

		public virtual object get_Tag() {
			return Tag;
		}

		public virtual void set_Tag(object tag) {
			Tag = tag;
		}

		public virtual float XPos {
			get { return _posX; }
		}

		public virtual float YPos {
			get { return _posY; }
		}

		/// <summary>The width of one frame, scaled.</summary>
		public virtual int Width {
			get { return _template == null ? 0 : _template.Width * _scale / 100; }
		}

		public virtual int Height {
			get { return _template == null ? 0 : _template.Height * _scale / 100; }
		}

		/// <summary>Percent of the template's size.</summary>
		public virtual int Scale {
			get { return _scale; }
			set {
				_scale = value;
				RefreshPosRect();
			}
		}

		/// <summary>0 (transparent) to 255 (opaque).</summary>
		public virtual int Alpha {
			get { return _alpha; }
			set { _alpha = System.Math.Clamp(value, 0, 255); }
		}

		public virtual bool Visible {
			get { return _visible; }
			set { _visible = value; }
		}

		public virtual SpriteTemplate Template {
			get { return _template; }
		}

		public virtual int CurrFrame {
			get { return _currFrame; }
		}

		public virtual bool AnimationEnabled {
			get { return _animationEnabled; }
			set { _animationEnabled = value; }
		}

		/// <summary>
		/// Milliseconds to rest on the first frame between two runs through the frames; 0 runs
		/// them round without a rest.
		/// </summary>
		public virtual int AnimationFlash {
			get { return _animationFlash; }
			set { _animationFlash = value; }
		}

		/// <summary>
		/// The area outside which nothing of the sprite is drawn, given as left, top, right and
		/// bottom edges; a zero rectangle clips nothing.
		/// </summary>
		public virtual Rect ClipRect {
			get { return _clipRect; }
			set { _clipRect = value; }
		}

		public virtual void SetPosition(float x, float y) {
			_posX = x;
			_posY = y;
			RefreshPosRect();
		}

		/// <summary>Whether a visible sprite covers the point.</summary>
		public virtual bool contains(int x, int y) {
			return _visible && x >= _posX && x < _posX + Width && y >= _posY && y < _posY + Height;
		}

		/// <summary>Shows the given frame; a number past the last frame shows the last one.</summary>
		public virtual void ForceAnimationFrame(int frame) {
			int last = _template == null ? 0 : _template.FramesNum - 1;
			_currFrame = System.Math.Clamp(frame, 0, last);
			RefreshSrcRect();
		}

		public virtual void ChangeTemplate(SpriteTemplate template) {
			_template = template;
			ForceAnimationFrame(_currFrame);
			RefreshPosRect();
		}

		/// <summary>Pixels a physics tick moves the sprite.</summary>
		public virtual void setSpeed(float x, float y) {
			_speedX = x;
			_speedY = y;
		}

		/// <summary>What a physics tick adds to the speed.</summary>
		public virtual void setAcceleration(float x, float y) {
			_accX = x;
			_accY = y;
		}

		public virtual void PhysicsTick() {
			if (_speedX != 0 || _speedY != 0) {
				SetPosition(_posX + _speedX, _posY + _speedY);
			}
			_speedX += _accX;
			_speedY += _accY;
		}

		/// <summary>Moves to the next frame once the template's frame delay has passed.</summary>
		public virtual void CheckIfAnimate(long currTime) {
			if (!_animationEnabled || _template == null || _template.FramesNum < 2) {
				return;
			}
			long delay = _template.FrameDelay;
			if (_currFrame == 0 && _animationFlash > 0) {
				delay = _animationFlash;
			}
			if (currTime - _lastFrameTime >= delay) {
				_lastFrameTime = currTime;
				ForceAnimationFrame((_currFrame + 1) % _template.FramesNum);
			}
		}

		public virtual void Draw(GUIManager gui, int screenWidth, int screenHeight) {
			if (!_visible || _template == null || _template.Bmp == null) {
				return;
			}
			Rect pos = _posRect;
			Rect src = _srcRect;
			if (_clipRect.width != 0 || _clipRect.height != 0) {
				float left = System.Math.Max(pos.x, _clipRect.x);
				float top = System.Math.Max(pos.y, _clipRect.y);
				float right = System.Math.Min(pos.x + pos.width, _clipRect.width);
				float bottom = System.Math.Min(pos.y + pos.height, _clipRect.height);
				if (right <= left || bottom <= top) {
					return;
				}
				// Texture coordinates count from the bottom, screen ones from the top.
				src = new Rect(src.x + src.width * (left - pos.x) / pos.width,
					src.y + src.height * (pos.y + pos.height - bottom) / pos.height,
					src.width * (right - left) / pos.width,
					src.height * (bottom - top) / pos.height);
				pos = new Rect(left, top, right - left, bottom - top);
			}
			if (pos.x >= screenWidth || pos.y >= screenHeight || pos.x + pos.width <= 0 || pos.y + pos.height <= 0) {
				return;
			}
			Color old = GUI.color;
			GUI.color = new Color(1f, 1f, 1f, _alpha / 255f);
			GUI.DrawTextureWithTexCoords(pos, _template.Bmp, src);
			GUI.color = old;
		}

		/// <summary>
		/// Copies the current frame, scaled, onto the bitmap with its bottom-left corner at x, y
		/// (bitmap rows count from the bottom), blending by the frame's alpha.
		/// </summary>
		public virtual void DrawToBitmap(Texture2D bmp, int x, int y) {
			if (_template == null || _template.Bmp == null || !_visible) {
				return;
			}
			Texture2D src = _template.Bmp;
			int w = Width, h = Height;
			for (int dy = 0; dy < h; dy++) {
				for (int dx = 0; dx < w; dx++) {
					Color c = src.GetPixel(_currFrame * _template.Width + dx * _template.Width / w, dy * _template.Height / h);
					Color d = bmp.GetPixel(x + dx, y + dy);
					bmp.SetPixel(x + dx, y + dy, new Color(c.r * c.a + d.r * (1 - c.a), c.g * c.a + d.g * (1 - c.a), c.b * c.a + d.b * (1 - c.a), System.Math.Max(c.a, d.a)));
				}
			}
		}

		protected internal virtual void RefreshPosRect() {
			_posRect = new Rect(_posX, _posY, Width, Height);
		}

		protected internal virtual void RefreshSrcRect() {
			if (_template == null || _template.FramesNum < 1) {
				return;
			}
			float frameWidth = 1f / _template.FramesNum;
			_srcRect = new Rect(_currFrame * frameWidth, 0, frameWidth, 1);
		}
	}
}
