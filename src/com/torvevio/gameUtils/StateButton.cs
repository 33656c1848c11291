/*
 * Shows a row of choice sprites and a marker sprite over the selected one. Each sprite after the
 * first sits at the first sprite's position plus its index times a fixed vector. Setting State
 * moves the marker onto the chosen sprite. Every sprite, the marker included, is registered with
 * the manager as an ordinary, updatable sprite. The sprites array must hold at least one element.
 */
using System.Collections.Generic;

namespace com.torvevio.gameUtils {
	public class StateButton {
		private List<Sprite> _buttons;
		private int _buttonsVectorX;
		private int _buttonsVectorY;
		private int _theState;
		private Sprite _selectedSprite;
		private SpritesManager _spriteManager;

		public StateButton(SpritesManager spriteManager, Sprite[] sprites, Sprite selectedSprite, int vectorX, int vectorY) {
			this._spriteManager = spriteManager;
			this._buttons = new List<Sprite>();
			this._buttons.Add(sprites[0]);
			this._spriteManager.registerSprite(sprites[0], false, false);
			this._buttonsVectorX = vectorX;
			this._buttonsVectorY = vectorY;
			// The manager skips a sprite it already holds, so this repeat leaves the lists
			// unchanged.
			this._spriteManager.registerSprite(sprites[0], false, false);
			for (int i = 1; i < sprites.Length; i++) {
				// With vector (50,0) and the first sprite at (10,20), the sprite at i=2 is placed
				// at (110,20).
				sprites[i].SetPosition(sprites[0].XPos + this._buttonsVectorX * i, sprites[0].YPos + this._buttonsVectorY * i);
				this._buttons.Add(sprites[i]);
				this._spriteManager.registerSprite(sprites[i], false, false);
			}
			this._selectedSprite = selectedSprite;
			// Puts the marker on sprite 0 before the marker is registered.
			State = 0;
			this._spriteManager.registerSprite(this._selectedSprite, false, false);
		}

		public virtual void setPosition(int x, int y) {
			this._buttons[0].SetPosition(x, y);
			for (int i = 1; i < _buttons.Count; i++) {
				this._buttons[i].SetPosition(this._buttons[0].XPos + this._buttonsVectorX * i, this._buttons[0].YPos + this._buttonsVectorY * i);
			}
			// The marker is moved last so it follows the selected sprite's new position.
			_selectedSprite.SetPosition(_buttons[_theState].XPos, _buttons[_theState].YPos);
		}

		public virtual bool Visible {
			get {
				return _buttons[0].Visible;
			}
			set {
				_buttons[0].Visible = value;
				for (int i = 1; i < _buttons.Count; i++) {
					_buttons[i].Visible = value;
				}
				_selectedSprite.Visible = value;
			}
		}


		public virtual int State {
			get {
				return _theState;
			}
			set {
				// Out-of-range values are ignored and the state stays unchanged.
				if (value >= 0 && value < _buttons.Count) {
					_theState = value;
					_selectedSprite.SetPosition(_buttons[_theState].XPos, _buttons[_theState].YPos);
				}
			}
		}


		public virtual bool onTouchEvent(int x, int y) {
			foreach (Sprite aS in _buttons) {
				if (aS.contains(x, y)) {
					int prevState = _theState;
					State = _buttons.IndexOf(aS);
					// The first sprite in list order that contains the point wins. The result is
					// true only if the selection changed.
					return prevState != _theState;
				}
			}
			return false;
		}
	}
}
