using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.torvevio.gameUtils {

	/// <summary>
	/// Text-only sprite drawn with GUI labels; with a positive max width the text is split into
	/// lines drawn one line height apart.
	/// </summary>
	public class SpriteText : Sprite {
		protected internal string _text;

		protected internal int _maxWidth;

		protected internal List<string> _lines;

		protected internal int _lineHeight;

		protected Vector2 _textSize;

		protected GUIStyle _textStyle;

		public SpriteText() : base(null) {
			_text = string.Empty;
			_maxWidth = 0;
			_lines = new List<string>();
			_textStyle = new GUIStyle();
			_lineHeight = 0;
		}

		public SpriteText(string text, Color color, Font font, int size) : base(null) {
			_text = text;
			_lines = new List<string>();
			_maxWidth = 0;
			_textStyle = new GUIStyle();
			setParams(color, font, size);
			_textSize = _textStyle.CalcSize(new GUIContent(_text));
		}

		public virtual void setParams(Color color, Font font, int size) {
			_textStyle.font = font;
			_textStyle.normal.textColor = color;
			_textStyle.fontSize = size;
		}

		public virtual string Text {
			set {
				_text = value;
				_textSize = _textStyle.CalcSize(new GUIContent(_text));
				// Line splitting runs only with a positive max width; otherwise the text is
				// measured as one line.
				if (_maxWidth > 0) {
					refreshLines();
				}
				refreshTextSizeParams();
			}
		}

		internal virtual void refreshTextSizeParams() {
			//Default not implemented
		}

		public override void CheckIfAnimate(long currTime) {
			//no animation for this sprite
		}

		public override void Draw(GUIManager agui, int screenWidth, int screenHeight) {
			// Text starting past the right or bottom edge is skipped; text partly off-screen is
			// still drawn.
			if (!Visible || XPos > screenWidth || YPos > screenHeight) {
				return;
			}
			if (_maxWidth == 0) {
				GUI.Label(new Rect(XPos, YPos, _textSize.x, _textSize.y), _text, _textStyle);
			} else {
				float currpos = YPos;
				foreach (string line in _lines) {
					GUI.Label(new Rect(XPos, currpos, _textSize.x, _textSize.y), line, _textStyle);
					currpos += _lineHeight;
				}
			}
		}

		protected internal override void RefreshPosRect() {
			//no texture!
		}

		protected internal override void RefreshSrcRect(){
			//no texture!
		}

		/// <summary>
		/// Text never takes touches.
		/// </summary>
		public override bool contains(int x, int y) {
			return false;
		}

		public virtual int LinesNumber {
			get {
				if(_maxWidth==0) {
					return 1;
				}
				return _lines.Count;
			}
		}

		private void refreshLines() {
			_lines.Clear();
			// The measured size becomes the widest line by the sum of line heights.
			if(_maxWidth > 0) {
				string lastLine = tryToWordBreak(_text);
				// The call adds every full line to the list itself and returns only the last part,
				// which is appended here; null, when no space gave a fitting line, keeps the text whole.
				_lines.Add(lastLine ?? _text);
				_textSize.x = 0;
				_textSize.y = 0;
				for(int i=0; i<_lines.Count; i++) {
					Vector2 currSize = _textStyle.CalcSize(new GUIContent(_lines[i]));
					if(currSize.x > _textSize.x)
						_textSize.x = currSize.x;
					_textSize.y +=  currSize.y;
				}
			}
		}


		/// <summary>
		/// Recursively cuts at the last space that lets the front part fit the max width, adds that
		/// part and returns the rest to split further.
		/// </summary>
		private string tryToWordBreak(string wholeText) {
			int xs = ((int) Math.Round(_textStyle.CalcSize(new GUIContent(wholeText)).x));
			if(xs > _maxWidth) {
				bool mayNotFit = true;
				int pos = wholeText.LastIndexOf(" ", StringComparison.Ordinal);
				string aSubstr = string.Empty;
				while (mayNotFit && pos != -1) {
					aSubstr = wholeText.Substring(0, pos);
					int xs1 = ((int) Math.Round(_textStyle.CalcSize(new GUIContent(aSubstr)).x));
					mayNotFit = (xs1 > _maxWidth);
					if (mayNotFit && pos!=-1)
					{
						pos = wholeText.LastIndexOf(" ", pos-1, StringComparison.Ordinal);
					}
				}
				// An empty part means no space gave a fitting line, so null is returned and the
				// caller keeps that text as one line.
				if(!aSubstr.Equals(string.Empty)) {
					_lines.Add(aSubstr);
					if(pos == -1) {
						// With no space left, the part is the first word alone, too wide; the cut
						// is placed at the space after it.
						pos = aSubstr.Length;
					}
					wholeText = wholeText.Substring(pos+1);
					string rest = tryToWordBreak(wholeText);
					if(rest==null) {
						return wholeText;
					}
					return rest;
				}
				return null;
			}
			return wholeText;
		}
		public virtual int get_MaxWidth() {
			return _maxWidth;
		}


		public virtual void set_MaxWidth(int mw) {
			this._maxWidth = mw;
			if(_maxWidth>0) {
				refreshLines();
			}
		}

		public virtual int get_LineHeight() {
			return _lineHeight;
		}

		public virtual void set_LineHeight(int lh) {
			this._lineHeight = lh;
		}
		
		public virtual Vector2 TextSize {
			get {
				return _textSize;
			}
		}
	}
}
