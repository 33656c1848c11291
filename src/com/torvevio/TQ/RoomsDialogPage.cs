/*
 * Shows the rooms of one level as a horizontally scrollable two-row grid of cards, each with the
 * room's name, its best score or unlock cost, and a status icon, framed by back, levels and exit
 * buttons and an experience counter. loadData reads the saved level index and resets all state;
 * refreshContent then unregisters the old per-room sprites, rebuilds the static sprites and one
 * card per room, derives the scroll limit and lays everything out through repositionSprites.
 * Horizontal drags in onMouseClick move a static Delta offset and set _dontTriggerRoom so that a
 * drag does not also open a room. The nested click handlers either pass the chosen room file to
 * the parent GameManager's _eventClick callback, or spend experience to open a locked room and
 * refresh the page.
 */
namespace com.torvevio.TQ
{
	using UnityEngine;
	using System.Collections.Generic;
	using System.Xml;

	using com.torvevio.gameUtils;
    using com.torvevio.TQ.engine;

    public class RoomsDialogPage : DialogPage
    {
        /// <summary>
        /// Bit flag with value 2 (1 &lt;&lt; 1).
        /// </summary>
        internal const int REQ_GAME_CODE = 1 << 1;
        internal const int RESULT_GAME_LOAD_FAILED = 1;
        internal const int RESULT_GAME_LOAD_OK = 2;
        private SpriteTemplatesHolder _spritesTemplates;
        /// <summary>
        /// LevelManager singleton cached in loadData; supplies the room count and each room's XML
        /// node for _levelIndex.
        /// </summary>
        private LevelManager lm;
        /// <summary>
        /// Read from the saved key "LevelIndex" in loadData; picks which level's rooms are listed.
        /// </summary>
        private int _levelIndex;
        private SpriteNotAnimated _backgroundSpr;
        private SpriteNotAnimated _topSpr, _bottomSpr;
        private SpriteNotAnimated _licznikSpr;
        private SpriteNotAnimated _licznikSpr2;


        internal SpriteNotAnimated _expButton, _backButton, _levelsButton;
        internal SpriteText _backTxtButton, _levelsTxtButton;
        internal SpritePathText _licznikTxtSpr;
        internal SpritePathText _expSpriteTitle;

        //frame sprites
        internal List<Sprite> _frameSprites;
        /// <summary>
        /// This list and the two below get an entry only for rooms whose XML node exists, so their
        /// index i matches _frameSprites only when every room has a node.
        /// </summary>
        internal List<SpriteText> _frameMainTxtSprites;
        internal List<SpriteText> _frameTitleTxtSprites;
        internal List<Sprite> _frameStatusSprites;
        /// <summary>
        /// repositionSprites places each value relative to its key sprite; refreshContent
        /// unregisters all values and clears both dictionaries.
        /// </summary>
        internal Dictionary<Sprite, Sprite> _buttons;
        internal Dictionary<Sprite, SpriteText> _buttonsTxt;
        internal SpriteTemplate _frameTmpl;
        internal SpriteText _expSprite;

        internal SpriteText _moveInfoText;


        /// <summary>
        /// X of the last touch or drag point, or -1 when no touch is in progress; ACTION_MOVE is
        /// ignored while it is -1.
        /// </summary>
        private int lastTouch;
        /// <summary>
        /// True once a drag has passed the start tolerance; from then on the tolerance switches
        /// from MOUSE_SENSITIVITY_START to MOUSE_SENSITIVITY.
        /// </summary>
        private bool inMovingMode = false;
        /// <summary>
        /// Upper bound for Delta, rebuilt in refreshContent from the widths of all cards.
        /// </summary>
        private int maxDelta = 0;
        /// <summary>
        /// Set in loadData to 4 plus 2% of the window width; for a width of 1280 that is 4 +
        /// (int)25.6 = 29.
        /// </summary>
        private int FONT_SIZE;
        

        /// <summary>
        /// Read by RoomFrameClickEvent to ignore a card click that ends a drag; ACTION_UP copies
        /// inMovingMode into it and the next ACTION_DOWN clears it.
        /// </summary>
        private bool _dontTriggerRoom = false;

        private Font _theFont;

        /// <summary>
        /// Sets up nothing beyond the base page; all state is prepared in loadData.
        /// </summary>
        public RoomsDialogPage(MonoBehaviour aParentActivity, SpritesManager aGSP, int aWidth, int aHeight)
            : base(aParentActivity, aGSP, aWidth, aHeight)
        {



        }

        /// <summary>
        /// Replaced by a new sprite on every refresh.
        /// </summary>
        private Sprite _exitTexture;
        /// <summary>
        /// Static, so the scroll offset is shared by every instance and outlives one until loadData
        /// or resetDelta zeroes it; it is subtracted from every card's x, so a larger value moves
        /// the cards left.
        /// </summary>
        private static int Delta = 0;
        /// <summary>
        /// Gap between cards, chosen so that five cards and six gaps fill the window width; set in
        /// createFrameSprites.
        /// </summary>
        private int _framesSpacing;

        /// <summary>
        /// Must run before refreshContent, which iterates the lists and dictionaries created here;
        /// nulling every sprite reference makes the next refresh build them all anew.
        /// </summary>
        public override void loadData()
        {
            _levelIndex = SaveManager.getInstance().getIntKey("LevelIndex");

            lm = LevelManager.getInstance();

            _spritesTemplates = SpriteTemplatesHolder.getObj(null, _parent);
            _spritesTemplates.Set2d3dMode(true);
            _frameSprites = new List<Sprite>();
            _frameMainTxtSprites = new List<SpriteText>();
            _frameTitleTxtSprites = new List<SpriteText>();
            _frameStatusSprites = new List<Sprite>();
            _buttons = new Dictionary<Sprite, Sprite>();
            _buttonsTxt = new Dictionary<Sprite, SpriteText>();
            _expButton = null;
            _licznikTxtSpr = null;

            // An out-of-range index is only logged; loading continues with it.
            if (_levelIndex < 0 || _levelIndex >= lm.LevelsCount)
            {
                GlobalSettings.GlobalLog("fatal errorloaded wrong level");
            }
            _backgroundSpr = null;
            _bottomSpr = null;
            _topSpr = null;
            _licznikSpr = null;
            _licznikSpr2 = null;
            _backButton = null;
            _levelsButton = null;
            this._frameTmpl = null;
            _expSprite = null;
            _expSpriteTitle = null;
            _moveInfoText = null;
            lastTouch = -1;
            inMovingMode = false;
            maxDelta = 0;
            Delta = 0;
            _dontTriggerRoom = false;
            
            // Assumes the parent activity is a GameManager; the cast throws otherwise.
            _theFont = ((GameManager)_parent).getGUIManager().getMainFont();
            
        
            FONT_SIZE = 4 + (int)(WINDOW_WIDTH * 0.02);

        }

        public virtual void resetDelta()
        {
            Delta = 0;
        }

        /// <summary>
        /// A room is playable when its saved state is 0 or more, when it is external, or when its
        /// "free" attribute equals "true". A node without a "file" attribute makes .Value throw.
        /// </summary>
        public virtual bool isRoomOpenToPlay(XmlNode roomNode)
        {
            string roomFile = roomNode.Attributes["file"].Value;
            int roomState = PlayerStats.getObj().getRoomOpen(roomFile);
            if (roomState >= 0 || LevelManager.getInstance().isRoomExternal(roomNode))
            {
                return true;
            }
            if (roomNode.Attributes["free"] != null)
            {
                if (roomNode.Attributes["free"].Value.CompareTo("true") == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The cost is ROOMCOST times the integer "mrb" attribute, rounded to an int; for example
        /// 1.5 × 3 = 4.5 rounds to 4, since Math.Round rounds halves to even. A cost equal to the
        /// player's EXP counts as ready.
        /// </summary>
        public virtual bool isRoomReadyToUnlock(XmlNode roomNode)
        {
            int roomcost = System.Convert.ToInt32(System.Math.Round(LevelManager.ROOMCOST * System.Convert.ToInt32(roomNode.Attributes["mrb"].Value)));
            if (roomcost <= PlayerStats.getObj().PlayersEXP)
            {
                return true;
            }
            return false;
        }

		/// <summary>
		/// Rebuild order matters: old per-room sprites go first, then the static sprites, then new
		/// cards, and only after all cards exist can maxDelta be derived and the layout applied.
		/// </summary>
		public override void refreshContent()
		{
			// Holds the sprite manager's lock for the whole rebuild, the same lock onMouseClick
			// and onSizeChanged take.
			lock( _spritesManager)
			{
				//background
				loadBackground();
				
				//textures cleanup
				foreach(Sprite spr in _frameSprites)
				{
					_spritesManager.unregisterSprite( spr );
				}
				_frameSprites.Clear();
				
				foreach(Sprite spr in _frameMainTxtSprites)
				{
					_spritesManager.unregisterSprite( spr );
				}
				_frameMainTxtSprites.Clear();
				
				foreach(Sprite spr in _frameTitleTxtSprites)
				{
					_spritesManager.unregisterSprite( spr );
				}
				_frameTitleTxtSprites.Clear();
				
				foreach(Sprite spr in _frameStatusSprites)
				{
					_spritesManager.unregisterSprite( spr );
				}
				_frameStatusSprites.Clear();
				
				// Values of both dictionaries are unregistered before the dictionaries are
				// cleared, so no registered sprite is left without a reference.
				foreach(Sprite spr in _buttons.Values)
				{
					_spritesManager.unregisterSprite( spr );
				}
				foreach(Sprite spr in _buttonsTxt.Values)
				{
					_spritesManager.unregisterSprite( spr );
				}
				_buttons.Clear();
				_buttonsTxt.Clear();
				
				// Since _expSprite ends up null here, loadStaticSprites rebuilds the experience
				// title on every refresh and so shows the EXP left after an unlock.
				if (_expSprite != null)
				{
					_spritesManager.unregisterSprite(_expSprite);
				}
				if (_expSpriteTitle != null)
				{
					_spritesManager.unregisterSprite(_expSpriteTitle);
				}
				if (_moveInfoText != null)
				{
					_spritesManager.unregisterSprite(_moveInfoText);
				}
				if (_expButton != null)
				{
					_spritesManager.unregisterSprite(_expButton);
				}
				_expSprite = null;
				_expSpriteTitle = null;
				_moveInfoText = null;
				_expButton = null;
				
				//static sprites
				loadStaticSprites();
				
				// The card template is looked up once and kept across refreshes.
				if (_frameTmpl == null)
					_frameTmpl = _spritesTemplates.GetTemplateByID("ramkapom");
				// createFrameSprites adds width plus spacing for every room; the total, less 20%
				// of the window width and halved for two rows, is the scroll limit. For 20 rooms
				// of width 200 with spacing 30 and a window of 1280: 4600 − 256 = 4344, halved to
				// 2172.
				maxDelta = 0;
				for (var i = 0; i < lm.getRoomsCount(_levelIndex); i++)
				{
					createFrameSprites(i);
				}
				maxDelta -= (int)(WINDOW_WIDTH * 0.2);
				maxDelta /= 2;
				if (maxDelta < 0)
				{
					maxDelta = 0;
				}
				// Pulls the kept static offset back in range when the new layout is narrower than
				// the previous one.
				if (Delta > maxDelta)
				{
					Delta = maxDelta;
				}
				repositionSprites();
				// The drag hint is shown only with more than 10 cards, the same threshold below
				// which onMouseClick ignores drags.
				if (_moveInfoText == null && _frameSprites.Count > 10)
				{
					_moveInfoText = new SpriteText(AndroidStringsReader.GetString("movementInfo"), Color.white, _theFont, (int)(_licznikSpr2.Width * 0.06));
					_moveInfoText.SetPosition(Screen.width * 0.05f, Screen.height * 0.85f);
					_spritesManager.registerSprite(_moveInfoText, false, false);
				}
			}
		}
		
		/// <summary>
		/// Created once and registered at index 0; rescaled to the full window.
		/// </summary>
		private void loadBackground()
		{
			if (_backgroundSpr == null)
			{
				_backgroundSpr = new SpriteNotAnimated(_spritesTemplates.GetTemplateByID("backblue"));
				_spritesManager.registerSpriteAtIndex(_backgroundSpr, 0, true);
				_backgroundSpr.rescale(WINDOW_WIDTH, WINDOW_HEIGHT);
			}
		}
		
		/// <summary>
		/// Each static sprite is created the first time and otherwise unregistered, and then
		/// registered again, so a refresh keeps the same objects and their positions.
		/// </summary>
		private void loadStaticSprites()
		{
            // Replaced by the ratio of screen width to the top sprite's width when the top sprite
            // is created; for a 1280 screen and a 640 wide sprite the factor is 2, so a Scale of
            // 50 becomes Math.Ceiling(100) = 100.
            float scale = 100;
			if (_topSpr == null)
			{
				_topSpr = _spritesTemplates.CreateSpriteByTemplateByID("topw");
                // The 1f makes the division floating point, so a fractional ratio is not cut to an
                // integer.
                scale = 1f * Screen.width / _topSpr.Width;
				_topSpr.Scale = (int)System.Math.Ceiling(_topSpr.Scale * scale);
				_topSpr.SetPosition(0, 0);
                    
				_spritesManager.registerSprite(_topSpr, false, false);
			}
			else
			{
				_spritesManager.unregisterSprite(_topSpr);
			}
			_spritesManager.registerSprite(_topSpr, false, false);
			_topSpr.Visible = true;
			
			if (_bottomSpr == null)
			{
				_bottomSpr = _spritesTemplates.CreateSpriteByTemplateByID("bottomw");
				_bottomSpr.Scale = (int)System.Math.Ceiling(_bottomSpr.Scale * scale);
				_bottomSpr.SetPosition(0, WINDOW_HEIGHT - _bottomSpr.Height);
				_spritesManager.registerSprite(_bottomSpr, false, false);
			}
			else
			{
				_spritesManager.unregisterSprite(_bottomSpr);
			}
			_spritesManager.registerSprite(_bottomSpr, false, false);
			_bottomSpr.Visible = true;
			
			//title
			if (_licznikSpr == null)
			{
				_licznikSpr = _spritesTemplates.CreateSpriteByTemplateByID("poziomylicznik");
				// Right edge of the counter sits at 55% of the window width, computed from the
				// width before rescaling.
				_licznikSpr.SetPosition((int)(0.55 * WINDOW_WIDTH) - _licznikSpr.Width, 0);
				_licznikSpr.Scale = (int) System.Math.Ceiling(_licznikSpr.Scale * scale);
				_licznikTxtSpr = new SpritePathText();
				_licznikTxtSpr.setParams(new Color(1f, 0.785f, 0.055f), _theFont, (int)(_licznikSpr.Width * 0.05));
				// The counter text is the localized prefix followed by the level's name.
				_licznikTxtSpr.Text = AndroidStringsReader.GetString("txt_lev") + LevelManager.getInstance().getLevelName(_levelIndex);
				_licznikTxtSpr.SetPosition(_licznikSpr.XPos + (int)(_licznikSpr.Width * 0.16), _licznikSpr.YPos + (int)(_licznikSpr.Height * 0.6));
				_licznikTxtSpr.setAngle(-3);
			}
			else
			{
				_spritesManager.unregisterSprite(_licznikSpr);
				_spritesManager.unregisterSprite(_licznikTxtSpr);
			}
			_spritesManager.registerSprite(_licznikSpr, false, false);
			_spritesManager.registerSprite(_licznikTxtSpr, false, false); _licznikSpr.Visible = true;
			_licznikTxtSpr.Visible = true;
			
			//title
			if (_licznikSpr2 == null)
			{
				_licznikSpr2 = _spritesTemplates.CreateSpriteByTemplateByID("poziomylicznik");
				// A second counter near the right edge, at 95% of the window width; it carries the
				// experience title.
				_licznikSpr2.SetPosition((int)(0.95 * WINDOW_WIDTH) - _licznikSpr.Width, 0);
				_licznikSpr2.Scale = (int)System.Math.Ceiling(_licznikSpr2.Scale * scale);
			}
			else
			{
				_spritesManager.unregisterSprite(_licznikSpr2);
			}
			_spritesManager.registerSprite(_licznikSpr2, false, false);
			_licznikSpr2.Visible = true;
			if (_backButton == null)
			{
				_backButton = _spritesTemplates.CreateSpriteByTemplateByID("buttonsmall");
				_backButton.SetPosition((int)(WINDOW_WIDTH * 0.01), (int)(WINDOW_HEIGHT * 0.02));
				// Small buttons use a third of the shared scale factor.
				_backButton.Scale = (int) System.Math.Ceiling(_backButton.Scale * scale / 3);
				_backTxtButton = new SpriteText();
				_backTxtButton.setParams(Color.black, _theFont, (int)(_licznikSpr.Width * 0.05));
				_backTxtButton.Text = AndroidStringsReader.GetString("menu_back");
				// Centers the label inside the button using the measured text size.
				_backTxtButton.SetPosition(_backButton.XPos + ((_backButton.Width - _backTxtButton.TextSize.x) / 2), _backButton.YPos + ((_backButton.Height - _backTxtButton.TextSize.y) / 2));
				_backButton.onClick = new BackToStartMenuClickEvent(this);
				_backTxtButton.onClick = new BackToStartMenuClickEvent(this);
			}
			else
			{
				_spritesManager.unregisterSprite(_backButton);
				_spritesManager.unregisterSprite(_backTxtButton);
			}
			_spritesManager.registerSprite(_backButton, false, false); _spritesManager.registerSprite(_backTxtButton, false, false);
			_backButton.Visible = true;
			_backTxtButton.Visible = true;
			
			if (_levelsButton == null)
			{
				_levelsButton = _spritesTemplates.CreateSpriteByTemplateByID("buttonsmall");
				_levelsButton.SetPosition(_backButton.XPos + _backButton.Width + (int)(WINDOW_WIDTH * 0.01), (int)(WINDOW_HEIGHT * 0.02));
				_levelsButton.Scale = (int)System.Math.Ceiling(_levelsButton.Scale * scale / 3); 
				
				_levelsTxtButton = new SpriteText();
				_levelsTxtButton.setParams(Color.black, _theFont, (int)(_licznikSpr.Width * 0.05));
				_levelsTxtButton.Text = AndroidStringsReader.GetString("info_levels");
				_levelsTxtButton.SetPosition(_levelsButton.XPos + ((_levelsButton.Width - _levelsTxtButton.TextSize.x) / 2), _levelsButton.YPos + ((_levelsButton.Height - _levelsTxtButton.TextSize.y) / 2));
				_levelsButton.onClick = new BackToLevelsClickEvent(this);
				_levelsTxtButton.onClick  = new BackToLevelsClickEvent(this);
			}
			else
			{
				_spritesManager.unregisterSprite(_levelsButton);
				_spritesManager.unregisterSprite(_levelsTxtButton);
			}
			_spritesManager.registerSprite(_levelsButton, false, false); 
            _spritesManager.registerSprite(_levelsTxtButton, false, false);
			_levelsButton.Visible = true;
			_levelsTxtButton.Visible = true;
			
			// The exit sprite is created and registered again on every refresh, in place of the old one.
			if (_exitTexture != null)
			{
				_spritesManager.unregisterSprite(_exitTexture);
			}
			_exitTexture = _spritesTemplates.CreateSpriteByTemplateByID("exitGame");
			// Placed 5 pixels in from the top-right corner.
			_exitTexture.SetPosition(WINDOW_WIDTH - _exitTexture.Width - 5, 5);
            _exitTexture.onClick = new ExitGameClickEvent(this);
            
			_spritesManager.registerSprite(_exitTexture, false, true);

			// The title font drops from 5% to 4% of the counter width once EXP reaches 100000.
			if (_expSprite == null)
			{
				_expSpriteTitle = new SpritePathText();
				_expSpriteTitle.set_LineHeight(FONT_SIZE + 2);
				if (PlayerStats.getObj().PlayersEXP >= 100000)
				{
					_expSpriteTitle.setParams(new Color(1f, 0.785f, 0.055f), _theFont, (int)(_licznikSpr2.Width * 0.04));
				}
				else{
					_expSpriteTitle.setParams(new Color(1f, 0.785f, 0.055f), _theFont, (int)(_licznikSpr2.Width * 0.05));
				}
				_expSpriteTitle.Text = string.Format(AndroidStringsReader.GetString("exp_general"), System.Convert.ToString(PlayerStats.getObj().PlayersEXP));
				_expSpriteTitle.SetPosition(_licznikSpr2.XPos + (int)(_licznikSpr2.Width * 0.16), _licznikSpr2.YPos + (int)(_licznikSpr2.Height * 0.73));
				_expSpriteTitle.setAngle(-3);

                _spritesManager.registerSprite(_expSpriteTitle, false, false);
			}
		}
		
		/// <summary>
		/// Lays the cards out in two rows: the first row starts at 25% of the window height, and
		/// after index Count/2 − 1 the x resets and y moves down. With 12 rooms, rooms 0–5 form the
		/// top row and 6–11 the bottom; with 11 rooms, 5 go on top and 6 below.
		/// </summary>
		private void repositionSprites()
		{
			// Subtracting Delta shifts both rows left together as the user drags.
			int xpos = _framesSpacing - Delta;
			int ypos = (int)(WINDOW_HEIGHT * 0.25f);
			for (int i = 0; i < lm.getRoomsCount(_levelIndex); i++)
			{
				Sprite frame = _frameSprites[i];
				frame.SetPosition(xpos, ypos);
				XmlNode roomNode = lm.GetRoomNode(_levelIndex, i);
				if (roomNode != null)
				{
					SpriteText txt = _frameMainTxtSprites[i];
					// Within a card, the title sits at 11% of its height, the status icon at 32%
					// and the main text at 50%, each centered horizontally.
					txt.SetPosition(xpos + ((int)(frame.Width * 1 - txt.TextSize.x) / 2), (int)(ypos + (frame.Height * 0.5)));
					txt = _frameTitleTxtSprites[i];
					txt.SetPosition(xpos + ((int)(frame.Width * 1 - txt.TextSize.x) / 2), (int)(ypos + (frame.Height * 0.11))); 
					Sprite status = _frameStatusSprites[i];
					status.SetPosition(xpos + (( (frame.Width*1) - status.Width) / 2), (int)(ypos + (frame.Height * 0.32)));
				}
				xpos += frame.Width + _framesSpacing;
				if (i == (_frameSprites.Count / 2) - 1)
				{
					// The second row's y works out to 0.80 × window height − frame height, so its
					// bottom edge lands at 80% of the window height.
					ypos += frame.Height + (int)(WINDOW_HEIGHT * 0.55f - (2 * frame.Height));
					xpos = _framesSpacing - Delta;
				}
			}
			foreach (Sprite key in _buttons.Keys)
			{
				Sprite value = _buttons[key];
				value.SetPosition(key.XPos + (key.Width * 0), (int)(key.YPos + (key.Width * 1)));
			}
			foreach (Sprite key in _buttonsTxt.Keys)
			{
				SpriteText value = _buttonsTxt[key];
				value.SetPosition(key.XPos + ((int)(key.Width - value.TextSize.x) / 2), key.YPos + ((int)(key.Height - value.TextSize.y) / 2));
			}
		}

		/// <summary>
		/// Sends the room's file name with ROOMSDIALOG_GAME to the parent's callback; nothing
		/// happens when the node is missing or no callback is set.
		/// </summary>
		public virtual void roomClick(int roomIndex)
		{
			XmlNode roomNode = lm.GetRoomNode(_levelIndex, roomIndex);
			if (roomNode != null)
			{
				string roomFile = roomNode.Attributes["file"].Value;
				if (((GameManager)_parent)._eventClick != null)
				{
					((GameManager)_parent)._eventClick(MainActivity.ROOMSDIALOG_GAME, roomFile);
				}
			}
		}

		/// <summary>
		/// Reports ROOMSDIALOG_BACK to the parent's callback, if one is set.
		/// </summary>
		public virtual void BackToStartMenu()
		{
			if (((GameManager)_parent)._eventClick != null)
			{
				((GameManager)_parent)._eventClick(MainActivity.ROOMSDIALOG_BACK, null);
			}
		}

		/// <summary>
		/// Reports ROOMSDIALOG_BACKLVL to the parent's callback, if one is set.
		/// </summary>
		public virtual void BackToLevels()
		{
			if (((GameManager)_parent)._eventClick != null)
			{
				((GameManager)_parent)._eventClick(MainActivity.ROOMSDIALOG_BACKLVL, null);
			}
		}

		/// <summary>
		/// Creates white text at FONT_SIZE, wrapped to maxWidth with a line height two pixels above
		/// the font size, and registers it at once.
		/// </summary>
		private SpriteText AddSprite(string text, int x, int y, int maxWidth)
		{
			SpriteText sprite = new SpriteText();
			sprite.setParams(Color.white, _theFont, FONT_SIZE);
			sprite.set_MaxWidth(maxWidth);
			sprite.set_LineHeight(FONT_SIZE + 2);
			sprite.Text = text;
			sprite.SetPosition(x, y);
			_spritesManager.registerSprite(sprite, false, false);
			return sprite;
		}

        /// <summary>
        /// Always returns false. A drag counts only after the pointer moves past the tolerance; for
        /// example, lastTouch 500, x 470 and tolerance 10 give deltax 30, so Delta grows by 30 and
        /// the cards move 30 pixels left, provided the result stays within 0 to maxDelta.
        /// </summary>
        public override bool onMouseClick(MotionEvent mevent, int x, int y)
        {
            lock (_spritesManager)
            {
                if (mevent == MotionEvent.ACTION_UP)
                {
                    // inMovingMode is copied before it is reset, so a release that ends a drag
                    // still blocks the room click.
                    _dontTriggerRoom = inMovingMode;
                    inMovingMode = false;
                    lastTouch = -1;
                }
                if (mevent == MotionEvent.ACTION_DOWN)
                {
                    lastTouch = x;
                    _dontTriggerRoom = false;
                }
                if (mevent == MotionEvent.ACTION_MOVE && lastTouch != -1)
                {
                    // With 10 or fewer cards everything fits on screen, so drags are ignored.
                    if (_frameSprites.Count <= 10)
                    {
                        return false;
                    }

                    int currentTouch = x;
                    int tolerance = GlobalSettings.MOUSE_SENSITIVITY_START;
                    if (inMovingMode)
                    {
                        tolerance = GlobalSettings.MOUSE_SENSITIVITY;
                    }
                    if (System.Math.Abs(currentTouch - lastTouch) > tolerance)
                    {
                        int deltax = lastTouch - currentTouch;
                        if ((Delta + deltax >= 0) && (Delta + deltax < maxDelta))
                        {
                            Delta += deltax;
                            repositionSprites();
                        }
                        // lastTouch advances even when the move is refused at a bound, so movement
                        // there is not stored up.
                        lastTouch = currentTouch;
                        inMovingMode = true;
                        _dontTriggerRoom = true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// creates frame sprites for i-th roomNode ( if it doesnt exist then frame box is empty )
        /// </summary>
        private void createFrameSprites(int i)
        {
            //create frame - box
            Sprite frameSpr = new SpriteNotAnimated(_frameTmpl);
            // The Tag carries the room index, which RoomFrameClickEvent uses to look up the room
            // node.
            frameSpr.Tag = i;
            frameSpr.onClick = new RoomFrameClickEvent(this);
            // Cards are 77% of the top sprite's scale.
            frameSpr.Scale = (int)(_topSpr.Scale * 0.77f);
            // For a 1280 window and 200 wide cards: (1280 − 1000) / 6 = 46 pixels between cards.
            _framesSpacing = (WINDOW_WIDTH - (frameSpr.Width * 5)) / 6;
            _spritesManager.registerSprite(frameSpr, false, false);
            _frameSprites.Add(frameSpr);
            // Each card adds its width plus the gap to the running scroll total that
            // refreshContent finishes.
            maxDelta += frameSpr.Width + _framesSpacing;

            //create title + room info
            XmlNode roomNode = lm.GetRoomNode(_levelIndex, i);
            if (roomNode != null)
            {
                SpriteText txt;
                txt = new SpriteText();
                txt.setParams(Color.white, _theFont, (int)(frameSpr.Height * 0.09));
                txt.set_MaxWidth((int)(frameSpr.Width * 0.85));
                txt.set_LineHeight((int)(frameSpr.Height * 0.15));
                string rname = LevelManager.GetRoomName(roomNode);
                // Names longer than 12 characters are cut to their first 12 plus "..."; "The Long
                // Hallway" becomes "The Long Hal...".
                if (rname.Length > 12)
                {
                    rname = (rname.Substring(0, 12) + "...");
                }
                txt.Text = rname;
                txt.Tag = i;
                // Shares the frame's click handler, so clicking the text acts like clicking the
                // card.
                txt.onClick = frameSpr.onClick;
                _spritesManager.registerSprite(txt, false, false);
                _frameTitleTxtSprites.Add(txt);
                
                //create price and descr
                txt = AddSprite(getRoomText(roomNode), 0, 0, frameSpr.Width - 20);
                txt.setParams(new Color(.35f, .35f, .35f), _theFont, (int)(frameSpr.Height * 0.07));
                txt.set_MaxWidth((int)(frameSpr.Width * 0.8));
                txt.set_LineHeight((int)(frameSpr.Height * 0.1));
                txt.Text = getRoomText(roomNode);
                txt.Tag = i;
                txt.onClick = frameSpr.onClick;
                _spritesManager.registerSprite(txt, false, false);
                _frameMainTxtSprites.Add(txt);
                
                //create status and descr
                SpriteNotAnimated spr = _spritesTemplates.CreateSpriteByTemplateByID("statusy");
                // The status sheet has 6 frames: saved states 4, 3, 2 and 1 show frames 0 to 3;
                // state 0 or above 4 shows frame 4; a negative state shows frame 4 for free or
                // external rooms and frame 5 otherwise.
                spr.Template.FramesNumber = 6;
                spr.AnimationEnabled = false;
                spr.Scale = (int)(frameSpr.Scale * 0.7f);
                string roomFile = roomNode.Attributes["file"].Value;
                int roomState = PlayerStats.getObj().getRoomOpen(roomFile);
                if (roomState == 4)
                {
                    spr.ForceAnimationFrame(0);
                }
                else if (roomState == 3)
                {
                    spr.ForceAnimationFrame(1);
                }
                else if (roomState == 2)
                {
                    spr.ForceAnimationFrame(2);
                }
                else if (roomState == 1)
                {
                    spr.ForceAnimationFrame(3);
                }
                else if (roomState < 0)
                {
                    if (roomNode.Attributes["free"] != null && roomNode.Attributes["free"].Value.CompareTo("true") == 0)
                    {
                        spr.ForceAnimationFrame(4);
                    }
                    else if (LevelManager.getInstance().isRoomExternal(roomNode))
                    {
                        spr.ForceAnimationFrame(4);
                    }
                    else
                    {
                        spr.ForceAnimationFrame(5);
                    }
                }
                else
                {
                    spr.ForceAnimationFrame(4);
                }
                spr.Tag = i;
                spr.onClick = frameSpr.onClick;
                _spritesManager.registerSprite(spr, false, false);
                _frameStatusSprites.Add(spr);
            }
        }

        /// <summary>
        /// A positive state returns only the best score. A negative state on a room that is neither
        /// free nor external returns the cost, worded as open or needed depending on the player's
        /// EXP. Every other case, state 0 or a free or external room, returns the state prefix
        /// followed by the user-room or unfinished text.
        /// </summary>
        private string getRoomText(XmlNode roomNode)
        {
            string roomFile =roomNode.Attributes["file"].Value;
            string returnVal = AndroidStringsReader.GetString("state") + " ";
            int roomstatus = PlayerStats.getObj().getRoomOpen(roomFile);
            if (roomstatus > 0)
            {
                //if solved, return score
                int bestscore = PlayerStats.getObj().getBestScore(roomFile);
                returnVal = AndroidStringsReader.GetString("bestscore") + " " + bestscore;
                return returnVal;
            }
            else if (roomstatus < 0)
            {
                //not free or external
                if (roomNode.Attributes["free"] == null || roomNode.Attributes["free"].Value.CompareTo("true") != 0)
                {
                    //file locked
                    if (!LevelManager.getInstance().isRoomExternal(roomNode))
                    {
                        int roomcost = System.Convert.ToInt32(System.Math.Round(LevelManager.ROOMCOST * System.Convert.ToInt32(roomNode.Attributes["mrb"].Value)));
                        if (roomcost <= PlayerStats.getObj().PlayersEXP)
                        {
                            returnVal += string.Format(AndroidStringsReader.GetString("exp_open"), roomcost);
                        }
                        else
                        {
                            returnVal += string.Format(AndroidStringsReader.GetString("exp_needed"), roomcost);
                        }
                        return returnVal;
                    }
                }
            }

            //last choice
            if (LevelManager.getInstance().isRoomExternal(roomNode))
            {
                returnVal += AndroidStringsReader.GetString("userRoom");
            }
            else
            {   
                returnVal += AndroidStringsReader.GetString("unfinished");
            }
            return returnVal;
        }


        public override void unloadData()
        {
        }

        /// <summary>
        /// Unregisters every sprite, including the background and the static sprites.
        /// </summary>
        public override void unloadGraphics()
        {
            _spritesManager.unregisterAllSprites();
        }

        /// <summary>
        /// Rebuilds the whole page for the new size under the sprite manager's lock.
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

        /// <summary>
        /// Uses the static sprites directly, so it must run only after refreshContent has created
        /// them; the status icon at each index is highlighted together with its frame.
        /// </summary>
        public override void onMouseOver(int x, int y)
        {
            if (_backButton.contains(x, y))
            {
                _backButton.Alpha = MainConsts.HIGHLIGHTED_GUI_ALPHA;
            }
            else
            {
                _backButton.Alpha = 255;
            }

            if (_levelsButton.contains(x, y))
            {
                _levelsButton.Alpha = MainConsts.HIGHLIGHTED_GUI_ALPHA;
            }
            else
            {
                _levelsButton.Alpha = 255;
            }
            if ( _exitTexture.contains(x,y))
			{
				_exitTexture.Alpha = MainConsts.HIGHLIGHTED_GUI_ALPHA;
			}
			else 
			{
				_exitTexture.Alpha = 255;
			}
			
			for (int i = 0; i < _frameSprites.Count ;i++)
			{
				if ( _frameSprites[i].contains(x,y))
				{
					_frameSprites[i].Alpha = MainConsts.HIGHLIGHTED_GUI_ALPHA; 
					_frameStatusSprites[i].Alpha = MainConsts.HIGHLIGHTED_GUI_ALPHA;
				}
				else 
				{
					_frameSprites[i].Alpha = 255;
					_frameStatusSprites[i].Alpha = 255;
				}
            }
		}

        /// <summary>
        /// Opens a playable room, or unlocks a locked one the player can afford; a click that ends
        /// a drag or hits a missing node does nothing.
        /// </summary>
        private class RoomFrameClickEvent : Sprite.ClickEvent
        {
            private readonly RoomsDialogPage outerInstance;

            public RoomFrameClickEvent(RoomsDialogPage outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            public void onClick(Sprite aSprite)
            {
                int currentRoom = (int)aSprite.Tag;
                XmlNode roomNode = outerInstance.lm.GetRoomNode(outerInstance._levelIndex, currentRoom);
                if (!outerInstance._dontTriggerRoom && roomNode != null)
                {
                    SoundEffectsManager.getObj().playSound(SoundEffectsManager.KROK02);
                    if (outerInstance.isRoomOpenToPlay(roomNode))
                    {
                        outerInstance.roomClick(currentRoom);
                    }
                    else if (outerInstance.isRoomReadyToUnlock(roomNode))
                    {
                        string roomFile = roomNode.Attributes["file"].Value;
                        //remove exp and open room
                        int roomcost = System.Convert.ToInt32(System.Math.Round(LevelManager.ROOMCOST * System.Convert.ToInt32(roomNode.Attributes["mrb"].Value)));
                        // EXP is checked again before it is spent. Setting state 0 makes the room
                        // playable on the next click, and the refresh redraws its card and the EXP
                        // total; the room is not launched by this click.
                        if (PlayerStats.getObj().PlayersEXP >= roomcost)
                        {
                            PlayerStats.getObj().setRoomOpen(roomFile, 0);
                            PlayerStats.getObj().addEXP(-roomcost);
                            outerInstance.refreshContent();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Plays the click sound and then quits the application; Unity ignores Application.Quit in
        /// the editor.
        /// </summary>
        private class ExitGameClickEvent : Sprite.ClickEvent
        {
            private readonly RoomsDialogPage outerInstance;

            public ExitGameClickEvent(RoomsDialogPage outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            public void onClick(Sprite aSprite)
            {
                SoundEffectsManager.getObj().playSound(SoundEffectsManager.KROK02);
                Application.Quit();
            }
        }

        /// <summary>
        /// Plays the click sound, then asks the page to go back to the start menu.
        /// </summary>
        private class BackToStartMenuClickEvent : Sprite.ClickEvent
        {
            private readonly RoomsDialogPage outerInstance;

            public BackToStartMenuClickEvent(RoomsDialogPage outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            public void onClick(Sprite aSprite)
            {
                SoundEffectsManager.getObj().playSound(SoundEffectsManager.KROK02);
                outerInstance.BackToStartMenu();
            }
        }

        /// <summary>
        /// Plays the click sound, then asks the page to go back to the level list.
        /// </summary>
        private class BackToLevelsClickEvent : Sprite.ClickEvent
        {
            private readonly RoomsDialogPage outerInstance;

            public BackToLevelsClickEvent(RoomsDialogPage outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            public void onClick(Sprite aSprite)
            {
                SoundEffectsManager.getObj().playSound(SoundEffectsManager.KROK02);
                outerInstance.BackToLevels();
            }
        }
	}
}
