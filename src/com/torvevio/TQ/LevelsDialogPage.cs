/*
 * Builds the level-selection screen: a header, a footer, a counter label, back and exit buttons,
 * and one clickable frame per level laid out in two rows. Dragging horizontally shifts both rows
 * by a shared offset, bounded by a limit computed when the frames are built. A frame click plays a
 * sound and sends LEVELSDIALOG_ROOMS with the level index, unless a drag has just happened. The
 * back button sends LEVELSDIALOG_BACK and the exit button quits the application.
 */
using com.torvevio.gameUtils;
using com.torvevio.TQ.engine;
using System.Collections.Generic;
using UnityEngine;

namespace com.torvevio.TQ
{
	using Event = com.torvevio.gameUtils.GeneralSpritesPanel.onCustomTouchEvent;
	using Sprite = com.torvevio.gameUtils.Sprite;

	public class LevelsDialogPage : DialogPage
	{
		/// <summary>
		/// Static scroll offset in pixels, so it survives new instances and reloads. Rows are drawn
		/// shifted left by this amount.
		/// </summary>
		private static int Delta = 0;

		private SpriteTemplatesHolder _spritesTemplates;
		private com.torvevio.TQ.engine.LevelManager lm;

		private SpriteNotAnimated _backgroundSpr;
		private Dictionary<string, SpriteTemplate> _framesTemplates;
		private List<Sprite> _frameSprites;
		private List<SpriteText> _frameSpritesTxt;
		/// <summary>
		/// Created once and then reused; null marks a sprite that still has to be built.
		/// </summary>
		private SpriteNotAnimated _topSpr, _bottomSpr, _licznikSpr;
		internal SpriteText _backTxtButton;
		private SpriteNotAnimated _expButton, _backButton;
		private SpritePathText _licznikTxtSpr;

		/// <summary>
		/// X of the current press, or -1 when no press is active, which turns off drag handling.
		/// </summary>
		private int lastTouch;
		private bool inMovingMode;

		/// <summary>
		/// Largest scroll offset allowed; Delta is kept in [0, maxDelta).
		/// </summary>
		private int maxDelta;
		internal int FONT_SIZE;
		internal SpriteText _expSprite, _expSpriteTitle;
		/// <summary>
		/// While true, levelClick ignores clicks. It is set by a drag and cleared on the next
		/// press.
		/// </summary>
		private bool _dontTriggerLevel;
		private Font _theFont;
		private Sprite _exitTexture;

		/// <summary>
		/// Horizontal gap that fits five frames and six equal gaps in the window width.
		/// </summary>
		private int _framesSpacing;
		public LevelsDialogPage(MonoBehaviour aParentActivity, SpritesManager aGSP, int aWidth, int aHeight)
			: base(aParentActivity, aGSP, aWidth, aHeight)
		{
		}

		public override void loadData()
		{
			lm = LevelManager.getInstance();
			_spritesTemplates = SpriteTemplatesHolder.getObj(null, _parent);
			_spritesTemplates.Set2d3dMode(true);

			_backgroundSpr = null;
			_bottomSpr = null;
			_topSpr = null;
			_licznikSpr = null;
			_licznikTxtSpr = null;
			_backButton = null;

			_framesTemplates = new Dictionary<string, SpriteTemplate>();
			_frameSprites = new List<Sprite>();
			_frameSpritesTxt = new List<SpriteText>();
			_expSprite = null;
			_expSpriteTitle = null;
			_expButton = null;

			lastTouch = -1;
			inMovingMode = false;
			maxDelta = 0;

			_dontTriggerLevel = false;
			_theFont = ((GameManager)_parent).getGUIManager().getMainFont();
			// 4 plus 2% of the smaller window side; for an 800×600 window that is 4 + 12 = 16.
			FONT_SIZE = 4 + (WINDOW_HEIGHT < WINDOW_WIDTH ? (int)(WINDOW_HEIGHT * 0.02) : (int)(WINDOW_WIDTH * 0.02));
		}

		public virtual void levelClick(int levIndex)
		{
			if (!_dontTriggerLevel)
			{
				// Out-of-range indices are dropped silently.
				if (levIndex >= 0 && levIndex < lm.LevelsCount)
				{
					if (((GameManager)_parent)._eventClick != null)
					{
						((GameManager)_parent)._eventClick(MainActivity.LEVELSDIALOG_ROOMS, levIndex);
					}
				}
			}
		}

		public override void refreshContent()
		{
			lock (_spritesManager)
			{
				loadBackground();

				LoadStaticSprites();

				// Frames are built only while the template cache is empty; later refreshes just
				// reposition them.
				if (_framesTemplates.Count == 0)
				{
					int firstFrameWidth = 0;
					int firstFrameHeight = 0;
					maxDelta = 0;
					for (int i = 0; i < lm.LevelsCount; i++)
					{
						// maxDelta adds one gap plus one width per frame, which gives the total
						// content width.
						maxDelta += _framesSpacing;

						string bmpId = lm.getLevelBmp(i);
						Sprite spr = LoadFrameSprite(bmpId);
						// The tag stores the level index that LevelFrameClickEvent reads back.
						spr.set_Tag(i);
						spr.set_onClick(new LevelFrameClickEvent(this));
						// Frames are drawn at 77% of the header's scale.
						spr.Scale = (int)(_topSpr.Scale * 0.77f);
						// For a window 1000 wide with frames 150 wide, the gap is (1000 − 750) / 6
						// = 41.
						_framesSpacing = (WINDOW_WIDTH - spr.Width * 5) / 6;

						// Every label is sized from the first frame's dimensions.
						if (firstFrameWidth == 0)
							firstFrameWidth = spr.Width;

						if (firstFrameHeight == 0)
							firstFrameHeight = spr.Height;

						LoadFrameSpriteText(lm.getLevelName(i), firstFrameWidth, firstFrameHeight);
						maxDelta += spr.Width;
					}

					// The last 80% of the window needs no scrolling. If all frames fit, the limit
					// is 0 and no drag can move them.
					maxDelta -= (int)(WINDOW_WIDTH * 0.8);
					if (maxDelta < 0)
						maxDelta = 0;
				}

				repositionSprites();
			}
		}

		private void LoadStaticSprites()
		{
			// The scale factor is only recomputed when the header is created, and the sprites
			// created in the same call share it.
			float globalScaleFactor = 100;
			if (_topSpr == null)
			{
				_topSpr = _spritesTemplates.CreateSpriteByTemplateByID("topw");
				// The header is stretched to the full screen width.
				globalScaleFactor = 1f * Screen.width / _topSpr.Width;
				_topSpr.Scale = (int)System.Math.Ceiling(_topSpr.Scale * globalScaleFactor);
				_topSpr.SetPosition(0, 0);
				_spritesManager.registerSprite(_topSpr, false, false);
			}

			if (_bottomSpr == null)
			{
				_bottomSpr = _spritesTemplates.CreateSpriteByTemplateByID("bottomw");
				_bottomSpr.Scale = (int)System.Math.Ceiling(_bottomSpr.Scale * globalScaleFactor);
				_bottomSpr.SetPosition(0, WINDOW_HEIGHT - _bottomSpr.Height);
				_spritesManager.registerSprite(_bottomSpr, false, false);
			}

			if (_licznikSpr == null)
			{
				_licznikSpr = _spritesTemplates.CreateSpriteByTemplateByID("poziomylicznik");

				_licznikSpr.SetPosition((int)(0.8 * WINDOW_WIDTH) - _licznikSpr.Width, 0);
				_licznikSpr.Scale = (int)System.Math.Ceiling(_licznikSpr.Scale * globalScaleFactor);
				_licznikTxtSpr = new SpritePathText();
				_licznikTxtSpr.setParams(new Color(1f, .785f, .055f), _theFont, (int)(_licznikSpr.Width * 0.05));
				_licznikTxtSpr.Text = AndroidStringsReader.GetString("info_levels");
				_licznikTxtSpr.SetPosition(_licznikSpr.XPos + (int)(_licznikSpr.Width * 0.17), _licznikSpr.YPos + (int)(_licznikSpr.Height * .7));
				_licznikTxtSpr.setAngle(-3);

				_spritesManager.registerSprite(_licznikSpr, false, false);
				_spritesManager.registerSprite(_licznikTxtSpr, false, false);
			}

			// The back button is built once. On later calls it is unregistered and then registered
			// again below, so it is never registered twice.
			if (_backButton == null)
			{
				_backButton = _spritesTemplates.CreateSpriteByTemplateByID("buttonsmall");
				_backButton.SetPosition((int)(WINDOW_WIDTH * 0.01), (int)(WINDOW_HEIGHT * 0.02));
				_backButton.Scale = (int)System.Math.Ceiling(_backButton.Scale * globalScaleFactor / 3);
				_backTxtButton = new SpriteText();
				// The label size is taken from the counter sprite, which the block above
				// guarantees exists.
				_backTxtButton.setParams(Color.black, _theFont, (int)(_licznikSpr.Width * 0.05));
				_backTxtButton.Text = AndroidStringsReader.GetString("menu_back");
				_backTxtButton.SetPosition(_backButton.XPos + (_backButton.Width - _backTxtButton.TextSize.x) / 2,
					_backButton.YPos + (_backButton.Height - _backTxtButton.TextSize.y) / 2);
				_backButton.set_onClick(new BackToStartMenuClickEvent(this));
				_backTxtButton.set_onClick(new BackToStartMenuClickEvent(this));
			}
			else
			{
				_spritesManager.unregisterSprite(_backButton);
				_spritesManager.unregisterSprite(_backTxtButton);
			}
			_spritesManager.registerSprite(_backButton, false, false);
			_spritesManager.registerSprite(_backTxtButton, false, false);

			_backButton.Visible = true;
			_backTxtButton.Visible = true;

			// The exit sprite is recreated on every call, and the old one is unregistered first.
			if (_exitTexture != null)
			{
				_spritesManager.unregisterSprite(_exitTexture);
			}
			_exitTexture = _spritesTemplates.CreateSpriteByTemplateByID("exitGame");
			_exitTexture.SetPosition(WINDOW_WIDTH - _exitTexture.Width - 5, 5);
			_exitTexture.set_onClick(new ExitGameClickEvent(this));
			_spritesManager.registerSprite(_exitTexture, false, true);
		}

		private void loadBackground()
		{
			if (_backgroundSpr == null)
			{
				_backgroundSpr = new SpriteNotAnimated(_spritesTemplates.GetTemplateByID("backyellow"));
				_spritesManager.registerSpriteAtIndex(_backgroundSpr, 0, true);
				_backgroundSpr.rescale(WINDOW_WIDTH, WINDOW_HEIGHT);
			}
		}

		private Sprite LoadFrameSprite(string bmpID)
		{
			SpriteTemplate tmpl;
			if (_framesTemplates.ContainsKey(bmpID))
				tmpl = _framesTemplates[bmpID];
			else
			{
				tmpl = _spritesTemplates.GetTemplateByID(bmpID);
				_framesTemplates[bmpID] = tmpl;
			}

			Sprite res = new SpriteNotAnimated(tmpl);
			_frameSprites.Add(res);
			_spritesManager.registerSprite(res, false, false);
			return res;
		}

		private SpriteText LoadFrameSpriteText(string text, int frameWidth, int frameHeight)
		{
			SpriteText res = new SpriteText();
			res.setParams(Color.white, _theFont, (int)(frameHeight * 0.08));
			res.set_MaxWidth((int)(frameWidth * 0.9));
			res.set_LineHeight((int)(frameHeight * 0.08));
			_spritesManager.registerSprite(res, false, false);
			res.Text = text;

			_frameSpritesTxt.Add(res);
			return res;
		}

		private void repositionSprites()
		{
			// Both rows start at the same shifted x, so scrolling moves them together.
			int curXPos = _framesSpacing - Delta;
			int curYPos = (int)(WINDOW_HEIGHT * 0.25f);
			for (int i = 0; i < _frameSprites.Count; i++)
			{
				Sprite sprite = _frameSprites[i];
				SpriteText sprTxt = _frameSpritesTxt[i];

				sprite.SetPosition(curXPos, curYPos);
				sprTxt.SetPosition(sprite.XPos + (sprite.Width - sprTxt.TextSize.x) / 2, (int)(sprite.YPos + sprite.Height * 0.14));
				curXPos += sprite.Width + _framesSpacing;
				// The row switches after index Count/2 − 1: with 10 frames, 0–4 go on top and 5–9
				// below; with 11 frames, 5 go on top and 6 below.
				if (i == _frameSprites.Count / 2 - 1)
				{
					// The second row's top lands at 0.8·H − height. For H = 600 and a height of
					// 120, that is 150 + 120 + 90 = 360.
					curYPos += sprite.Height + (int)(WINDOW_HEIGHT * 0.55f - 2 * sprite.Height);
					curXPos = _framesSpacing - Delta;
				}
			}
		}

		public override bool onMouseClick(MotionEvent mevent, int x, int y)
		{
			lock (_spritesManager)
			{
				if (mevent == MotionEvent.ACTION_DOWN)
				{
					lastTouch = x;
					_dontTriggerLevel = false;
				}

				if (mevent == MotionEvent.ACTION_UP)
				{
					// If the press turned into a drag, level clicks stay blocked until the next
					// press.
					_dontTriggerLevel = inMovingMode;

					inMovingMode = false;
					lastTouch = -1;
				}

				// Scrolling only runs while a press is active and there are more than 10 frames.
				if (mevent == MotionEvent.ACTION_MOVE && lastTouch != -1 && _frameSprites.Count > 10)
				{
					int curTouch = x;
					// The first move must exceed the larger start threshold, and later moves only
					// the smaller one.
					int sensitivity = GlobalSettings.MOUSE_SENSITIVITY_START;
					if (inMovingMode)
						sensitivity = GlobalSettings.MOUSE_SENSITIVITY;

					if (System.Math.Abs(curTouch - lastTouch) > sensitivity)
					{
						// Dragging left makes delta positive. With lastTouch 300 and x 260, Delta
						// grows by 40 and the frames move left.
						int delta = lastTouch - curTouch;
						if (Delta + delta >= 0 && Delta + delta < maxDelta)
						{
							Delta += delta;
							repositionSprites();
						}

						// lastTouch is updated even when the bound check rejects the move, so
						// movement past the edge is dropped rather than stored up.
						lastTouch = curTouch;
						inMovingMode = true;
						_dontTriggerLevel = true;
					}
				}

				return false;
			}
		}

		public override void unloadData()
		{
		}

		public override void unloadGraphics()
		{
			LargeBitmapManager.Instance.weakUnloadBitmap(BitmapDictionary.BMP_BACKGROUND4);
			_spritesManager.unregisterAllSprites();
		}

		/// <summary>
		/// Rebuilds everything under the lock so that drawing never sees a half-built layout.
		/// </summary>
		public override void onSizeChanged(int w, int h, int oldw, int oldh)
		{
			base.onSizeChanged(w, h, oldw, oldh);

			lock (_spritesManager)
			{
				unloadAll();
				loadAll();
			}
		}

		public virtual void BackToStartMenu()
		{
			if (((GameManager)_parent)._eventClick != null)
			{
				((GameManager)_parent)._eventClick(MainActivity.LEVELSDIALOG_BACK, null);
			}
		}

		public override void onMouseOver(int x, int y)
		{
			// This assumes refreshContent has already created _backButton and _exitTexture.
			if (_backButton.contains(x, y))
				_backButton.Alpha = MainConsts.HIGHLIGHTED_GUI_ALPHA;
			else
				_backButton.Alpha = 255;

			for (int i = 0; i < _frameSprites.Count; i++)
			{
				if (_frameSprites[i].contains(x, y))
					_frameSprites[i].Alpha = MainConsts.HIGHLIGHTED_GUI_ALPHA;
				else
					_frameSprites[i].Alpha = 255;
			}

			if (_exitTexture.contains(x, y))
				_exitTexture.Alpha = MainConsts.HIGHLIGHTED_GUI_ALPHA;
			else
				_exitTexture.Alpha = 255;
		}

		private class LevelFrameClickEvent : Sprite.ClickEvent
		{
			private readonly LevelsDialogPage outerInstance;

			public LevelFrameClickEvent(LevelsDialogPage outerInstance)
			{
				this.outerInstance = outerInstance;
			}

			public void onClick(Sprite aSprite)
			{
				SoundEffectsManager.getObj().playSound(SoundEffectsManager.KROK02);
				// The tag was set to the level index when the frame was built.
				outerInstance.levelClick((int)aSprite.get_Tag());
			}
		}

		private class ExitGameClickEvent : Sprite.ClickEvent
		{
			private readonly LevelsDialogPage outerInstance;

			public ExitGameClickEvent(LevelsDialogPage outerInstance)
			{
				this.outerInstance = outerInstance;
			}

			public void onClick(Sprite aSprite)
			{
				SoundEffectsManager.getObj().playSound(SoundEffectsManager.KROK02);

				Application.Quit();

			}
		}

		private class BackToStartMenuClickEvent : Sprite.ClickEvent
		{
			private readonly LevelsDialogPage outerInstance;

			public BackToStartMenuClickEvent(LevelsDialogPage outerInstance)
			{
				this.outerInstance = outerInstance;
			}

			public void onClick(Sprite aSprite)
			{
				SoundEffectsManager.getObj().playSound(SoundEffectsManager.KROK02);

				outerInstance.BackToStartMenu();
			}
		}
	}
}
