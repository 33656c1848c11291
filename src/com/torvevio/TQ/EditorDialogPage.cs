/*
 * A room editor page for a tile board. loadData opens the room file named by the stored
 * "CurrentRoomFile" key, creating an empty one when it is not ready, and builds an
 * InternalGameManager over it. It then creates the palette, toolbar, save and back sprites. Every
 * click goes through a small Sprite.ClickEvent class that writes the page's shared selection state
 * (_selectedFieldType, _selectedGroundType, _lineMode, _lastClicked and the category Tag flags)
 * and then calls RefreshGUIAndBoard to lay the screen out again. Cells are painted through
 * SetElementAtField in single, line or random mode, while a drag in onMouseClick pans the board
 * and blocks painting. Saving writes the room and a preview image, and timerTick counts down to
 * hide the saved notice.
 */
namespace com.torvevio.TQ
{

    using System;
    using System.Collections.Generic;
    using UnityEngine;

    using SpriteNotAnimated = com.torvevio.gameUtils.SpriteNotAnimated;
    using Sprite = com.torvevio.gameUtils.Sprite;
    using com.torvevio.gameUtils;
    using SpriteTemplatesHolder = com.torvevio.TQ.engine.SpriteTemplatesHolder;
    using InternalGameManager = com.torvevio.TQ.engine.InternalGameManager;
    using Room = com.torvevio.TQ.engine.Room;
    using Field = com.torvevio.TQ.engine.Field;
    using MonoBehaviour = UnityEngine.MonoBehaviour;

    public class EditorDialogPage : DialogPage
    {
        internal const int REQ_ROOMPARAMS_CODE = 1;
        private SpriteTemplatesHolder _spritesTemplates;

        private InternalGameManager _gameManager;
        /// <summary>
        /// Last pointer position of the gesture in progress. -1 in both means no ACTION_DOWN has
        /// been seen since the last ACTION_UP, and ACTION_MOVE is ignored then.
        /// </summary>
        private int lastTouchX;
        private int lastTouchY;
        /// <summary>
        /// Set once a drag passes the sensitivity threshold. While it is true, FieldClickEvent
        /// ignores cell clicks so panning does not paint, and the next ACTION_UP clears it.
        /// </summary>
        private bool inMovingMode;

        /// <summary>
        /// Palette groups. The order of the addFieldElementButton calls in loadData is the
        /// on-screen order inside each group, and the group decides which click handler
        /// spriteEvents attaches.
        /// </summary>
        private List<Sprite> _boxEditorSprites;
        private List<Sprite> _bonusEditorSprites;
        private List<Sprite> _otherEditorSprites;
        private List<Sprite> _groundEditorSprites;
        /// <summary>
        /// Selection markers drawn over the chosen field button, the chosen ground button and the
        /// chosen mode button (single or line).
        /// </summary>
        private SpriteNotAnimated _fieldEditorCheck;
        private SpriteNotAnimated _groundEditorCheck;
        private SpriteNotAnimated _lineModeEditorCheck;
        /// <summary>
        /// Marker placed over the pending line anchor cell. It is visible only while line mode is
        /// on and _lastClicked is set.
        /// </summary>
        private SpriteNotAnimated _lastClickedSprite;
        /// <summary>
        /// False means each cell click edits one cell; true means two clicks define a straight run,
        /// handled in FieldClickEvent.
        /// </summary>
        private bool _lineMode;
        internal string _fileName;

        /// <summary>
        /// Current brush: a cell click writes both this field type and _selectedGroundType into the
        /// cell.
        /// </summary>
        private Field.FieldType _selectedFieldType;

        private Field.FieldGroundType _selectedGroundType;

        private SpriteNotAnimated _singleElementButton;
        private SpriteNotAnimated _lineElementsButton;
        private SpriteNotAnimated _randomElementsButton;

        private SpriteNotAnimated _editorSaveButton;
        private SpriteText _editorSaveTxtButton;

        private SpriteNotAnimated _editorCancelButton;
        private SpriteText _editorCancelTxtButton;
        private SpriteText _savedTxt;
        private SpriteText _titleTxt;

        /// <summary>
        /// Category buttons whose Tag serves as an open flag (null is closed, 1 is open). The
        /// toggle handlers keep at most one of them open.
        /// </summary>
        private SpriteNotAnimated _boxButtonsVisible;
        private SpriteNotAnimated _bonusButtonsVisible;
        private SpriteNotAnimated _otherelButtonsVisible;
        private SpriteNotAnimated _groundButtonsVisible;

        /// <summary>
        /// Anchor of a pending line in line mode; null when no first click is waiting. It is
        /// cleared after the second click and whenever a drag starts.
        /// </summary>
        private Field _lastClicked;

        /// <summary>
        /// Pixel gap between toolbar and palette buttons and from the left edge; the click border
        /// is also kept this far below the lowest button row.
        /// </summary>
        public static int CLICK_MARGIN = 10;
        /// <summary>
        /// Number of random placements per press of the random-elements button. Picks can repeat,
        /// so fewer distinct cells may change.
        /// </summary>
        public static int RANDOM_ELEMENTS_COUNT = 10;

        private SpriteNotAnimated _backgroundSpr;

        private string _room_name;
        private string _room_desc;

        /// <summary>
        /// right limit Y of elements. All elements clicked more the y will not handle click event. It is for removing coliding
        /// with back and save buttons in game
        /// </summary>
        private int _lastYClickBorder;

        /// <summary>
        /// Computed in loadData from the smaller window side.
        /// </summary>
        private int FONT_SIZE;
        private Font _theFont;

        public EditorDialogPage(MonoBehaviour aParentActivity, SpritesManager spr, int aWidth, int aHeight) : base(aParentActivity, spr, aWidth, aHeight)
        {
        }

        public override void loadData()
        {
            hideTxt = 0;
            _lastYClickBorder = 0;
            // The same name is used to load the room, save it, build the preview path and fill the
            // title text.
            _fileName = SaveManager.getInstance().getStringKey("CurrentRoomFile");
            // Makes sure the file exists before InternalGameManager loads it, so an unknown name
            // opens as an empty room.
            if (!EditorLevelManager.getInstance().isLevelReady(_fileName))
            {
                EditorLevelManager.getInstance().createEmpty(_fileName);// now file always exists
            }
            _room_name = _fileName;
            _room_desc = EditorLevelManager.getInstance().getDescription(_fileName);
            _spritesTemplates = SpriteTemplatesHolder.getObj(null, _parent);
            // Forces 2D mode before any sprite below is created from the templates.
            _spritesTemplates.Set2d3dMode(false);
            // Builds the board from the file; each cell sprite it holds is later given a
            // FieldClickEvent in setFieldClickEvents.
            _gameManager = new InternalGameManager(_spritesManager, _spritesTemplates, _fileName, EditorLevelManager.getInstance().getDescription(_fileName), true);

            loadBackground();
            // Without a room nothing below is created and the GUI fields stay null.
            // RefreshGUIAndBoard, onSizeChanged and onMouseOver check Room before touching them.
            if (_gameManager.GameState.Room == null)
            {
                MainConsts.DebugLog("No Room! in editorDialogPage");
            }
            else
            {
                // Font size is 4 plus 2% of the smaller window side, truncated: an 800x480 window
                // gives 4 + (int)9.6 = 13.
                this.FONT_SIZE = 4 + (this.WINDOW_HEIGHT < this.WINDOW_WIDTH ? (int)(this.WINDOW_HEIGHT * 0.02) : (int)(this.WINDOW_WIDTH * 0.02));
                this._theFont = ((GameManager)_parent).getGUIManager().getMainFont();

                _boxEditorSprites = new List<Sprite>();
                _bonusEditorSprites = new List<Sprite>();
                _otherEditorSprites = new List<Sprite>();
                _groundEditorSprites = new List<Sprite>();

                // pola boxów
                addFieldElementButton(Field.FieldType.Puste, _otherEditorSprites);
                addFieldElementButton(Field.FieldType.Kontener1, _boxEditorSprites);
                addFieldElementButton(Field.FieldType.Kontener2, _boxEditorSprites);
                addFieldElementButton(Field.FieldType.Kontener3, _boxEditorSprites);
                addFieldElementButton(Field.FieldType.Kontener4, _boxEditorSprites);
                addFieldElementButton(Field.FieldType.Kontener5, _boxEditorSprites);
                addFieldElementButton(Field.FieldType.Kontener6, _boxEditorSprites);
                addFieldElementButton(Field.FieldType.Kontener7, _boxEditorSprites);
                addFieldElementButton(Field.FieldType.Kontener8, _boxEditorSprites);
                addFieldElementButton(Field.FieldType.Kontener9, _boxEditorSprites);
                addFieldElementButton(Field.FieldType.Kontener10, _boxEditorSprites);
                addFieldElementButton(Field.FieldType.KontenerWildcard, _boxEditorSprites);

                // Bomba goes to the other group, so that group starts Puste, Bomba, Drzwi, Exit
                // and so on in call order.
                addFieldElementButton(Field.FieldType.Bomba, _otherEditorSprites);

                // pola bonusowe
                addFieldElementButton(Field.FieldType.BonusMoneta, _bonusEditorSprites);
                addFieldElementButton(Field.FieldType.BonusOgien, _bonusEditorSprites);
                addFieldElementButton(Field.FieldType.BonusSave, _bonusEditorSprites);
                addFieldElementButton(Field.FieldType.BonusZegar, _bonusEditorSprites);
                addFieldElementButton(Field.FieldType.BonusZnikacz, _bonusEditorSprites);
                addFieldElementButton(Field.FieldType.CofnRuch, _bonusEditorSprites);

                // pola wyłącznie-postawienia
                addFieldElementButton(Field.FieldType.Drzwi, _otherEditorSprites);
                addFieldElementButton(Field.FieldType.Exit, _otherEditorSprites);
                addFieldElementButton(Field.FieldType.Klucz, _otherEditorSprites);
                addFieldElementButton(Field.FieldType.Mur1, _otherEditorSprites);
                addFieldElementButton(Field.FieldType.Mur2, _otherEditorSprites);
                addFieldElementButton(Field.FieldType.NoField, _otherEditorSprites);
                addFieldElementButton(Field.FieldType.Robot, _otherEditorSprites);
                addFieldElementButton(Field.FieldType.Skrzynia1, _otherEditorSprites);
                addFieldElementButton(Field.FieldType.Skrzynia2, _otherEditorSprites);
                addFieldElementButton(Field.FieldType.Skrzynia3, _otherEditorSprites);
                addFieldElementButton(Field.FieldType.Skrzynia4, _otherEditorSprites);

                //lasers
                addFieldElementButton(Field.FieldType.LaserLG, _otherEditorSprites);
                addFieldElementButton(Field.FieldType.LaserPG, _otherEditorSprites);
                addFieldElementButton(Field.FieldType.LaserLD, _otherEditorSprites);
                addFieldElementButton(Field.FieldType.LaserPD, _otherEditorSprites);
                addFieldElementButton(Field.FieldType.LaserButton, _otherEditorSprites);

                addFieldElementButton(Field.FieldType.TeleportIn, _otherEditorSprites);
                addFieldElementButton(Field.FieldType.TeleportOut, _otherEditorSprites);

                // pola z ziemi i innymi właściwościami
                addGroundElementButton(Field.FieldGroundType.Puste);
                // Ground buttons form a single group and use GroundTypeClickEvent, so they change
                // only _selectedGroundType.
                addGroundElementButton(Field.FieldGroundType.Kladka);
                addGroundElementButton(Field.FieldGroundType.Lawa);
                addGroundElementButton(Field.FieldGroundType.NoField);
                addGroundElementButton(Field.FieldGroundType.Woda);

                // przyciski sterujące
                _singleElementButton = new SpriteNotAnimated(_spritesTemplates.GetTemplateByID("edytoremptybox"));
                // Mode buttons are plain sprites from named templates; their handlers are attached
                // in spriteEvents.
                _spritesManager.registerSprite(_singleElementButton, false, true);
                _lineElementsButton = new SpriteNotAnimated(_spritesTemplates.GetTemplateByID("edytorlinia"));
                _spritesManager.registerSprite(_lineElementsButton, false, true);
                _randomElementsButton = new SpriteNotAnimated(_spritesTemplates.GetTemplateByID("edytorkostka"));
                _spritesManager.registerSprite(_randomElementsButton, false, true);

                // Back and save share the small button template. Each has its own text sprite,
                // which RefreshGUIAndBoard centers on it and spriteEvents wires to the same
                // handler.
                _editorCancelButton = _spritesTemplates.CreateSpriteByTemplateByID("buttonsmall");
                _spritesManager.registerSprite(_editorCancelButton, false, true);
                _editorCancelTxtButton = new SpriteText(AndroidStringsReader.GetString("editor_back"), Color.black, _theFont, FONT_SIZE);
                _spritesManager.registerSprite(_editorCancelTxtButton, false, true);

                _editorSaveButton = _spritesTemplates.CreateSpriteByTemplateByID("buttonsmall");
                _spritesManager.registerSprite(_editorSaveButton, false, true);
                _editorSaveTxtButton = new SpriteText(AndroidStringsReader.GetString("editor_save"), Color.black, _theFont, FONT_SIZE);
                _spritesManager.registerSprite(_editorSaveTxtButton, false, true);

                _savedTxt = new SpriteText(AndroidStringsReader.GetString("editor_saved"), Color.white, _theFont, FONT_SIZE);
                _spritesManager.registerSprite(_savedTxt, false, true);
                // Hidden until a save: SaveClickEvent shows it and timerTick hides it after a
                // countdown.
                _savedTxt.Visible = false;

                // Title shows the file name and is centered horizontally by RefreshGUIAndBoard.
                _titleTxt = new SpriteText(this._fileName, Color.white, _theFont, FONT_SIZE);
                _spritesManager.registerSprite(_titleTxt, false, true);

                // Separate marker sprites let the field choice and the ground choice be shown at
                // once; ShowButtons moves each over its matching button.
                _fieldEditorCheck = new SpriteNotAnimated(_spritesTemplates.GetTemplateByID("select2d"));
                _spritesManager.registerSprite(_fieldEditorCheck, false, true);

                _groundEditorCheck = new SpriteNotAnimated(_spritesTemplates.GetTemplateByID("select2d"));
                _spritesManager.registerSprite(_groundEditorCheck, false, true);

                _lastClickedSprite = new SpriteNotAnimated(_spritesTemplates.GetTemplateByID("editorclickedfield2d"));
                _spritesManager.registerSprite(_lastClickedSprite, false, true);

                // Category toggles; RefreshGUIAndBoard reads their Tag to decide which palette
                // group to show.
                _boxButtonsVisible = new SpriteNotAnimated(_spritesTemplates.GetTemplateByID("editorboxbuttons"));
                _spritesManager.registerSprite(_boxButtonsVisible, false, true);
                _bonusButtonsVisible = new SpriteNotAnimated(_spritesTemplates.GetTemplateByID("editorbonusbuttons"));
                _spritesManager.registerSprite(_bonusButtonsVisible, false, true);
                _otherelButtonsVisible = new SpriteNotAnimated(_spritesTemplates.GetTemplateByID("editorotherbuttons"));
                _spritesManager.registerSprite(_otherelButtonsVisible, false, true);
                _groundButtonsVisible = new SpriteNotAnimated(_spritesTemplates.GetTemplateByID("editorgroundbuttons"));
                _spritesManager.registerSprite(_groundButtonsVisible, false, true);


                // bieżący stan edytora
                _selectedFieldType = Field.FieldType.Puste; // teren pusty
                // Default brush is the Puste field on Puste ground, in single-cell mode.
                _selectedGroundType = Field.FieldGroundType.Puste; // ziemia płaska
                _lineMode = false;

                _lineModeEditorCheck = new SpriteNotAnimated(_spritesTemplates.GetTemplateByID("select2d"));
                _spritesManager.registerSprite(_lineModeEditorCheck, false, true);


                // No pending line anchor and no gesture in progress; -1 is the sentinel
                // onMouseClick checks before panning.
                _lastClicked = null;
                lastTouchX = -1;
                lastTouchY = -1;
                inMovingMode = false;


                // Handlers are attached only after every sprite above exists, since spriteEvents
                // dereferences each one. The layout pass then positions them before the view is
                // centered on the robot.
                this.spriteEvents();
                RefreshGUIAndBoard();
                _gameManager.CenterScreenOnRobot(WINDOW_WIDTH, WINDOW_HEIGHT);

            }
        }



        /// <summary>
        /// Przygotowanie przycisku dla wskazanego typu pola </summary>
        private void addFieldElementButton(Field.FieldType ft, List<Sprite> _whichArray)
        {
            // NoField is drawn with the granofield2d template instead of GetTemplateField; every
            // other type uses its field template.
            Sprite spr = new Sprite(ft == Field.FieldType.NoField ? _spritesTemplates.GetTemplateByID("granofield2d") : _spritesTemplates.GetTemplateField(ft));
            // Tag carries the boxed enum. The type click handlers cast it back, and ShowButtons
            // compares it as an int to place the selection marker.
            spr.Tag = ft;
            // With animation off, the palette shows a still image of each type.
            spr.AnimationEnabled = false;
            _spritesManager.registerSprite(spr, false, true);
            _whichArray.Add(spr);
        }

        private void addGroundElementButton(Field.FieldGroundType ft)
        {
            // Same as addFieldElementButton but for ground types, always added to
            // _groundEditorSprites.
            Sprite spr = new Sprite(ft == Field.FieldGroundType.NoField ? _spritesTemplates.GetTemplateByID("granofield2d") : _spritesTemplates.GetTemplateFieldGround(ft));
            spr.Tag = ft;
            spr.AnimationEnabled = false;
            _spritesManager.registerSprite(spr, false, true);
            _groundEditorSprites.Add(spr);
        }

        /// 
        /// <summary>
        /// 	 * overrides method from DialogPage, motionevent actions
        /// 	  * @see com.torvevio.gameUtils.DialogPage#onMouseClick(MotionEvent, int, int) 
        /// </summary>
        public override bool onMouseClick(MotionEvent mevent, int x, int y)
        {
            // Shares the sprites-manager lock with RefreshGUIAndBoard and onSizeChanged, so
            // panning and relayout do not interleave.
            lock (_spritesManager)
            {
                // ACTION_UP ends the gesture, and the -1 sentinel blocks further moves until the
                // next ACTION_DOWN. It returns true only when the up ends a drag; a plain tap
                // falls through and returns false.
                if (mevent == MotionEvent.ACTION_UP)
                {
                    lastTouchY = -1;
                    lastTouchX = -1;
                    if (inMovingMode)
                    {
                        // mouse up, so only finish
                        inMovingMode = false;
                        return true;
                    }
                }
                if (mevent == MotionEvent.ACTION_DOWN)
                {
                    lastTouchX = x;
                    lastTouchY = y;
                }
                // A move pans only after the pointer moves more than the threshold on either axis
                // since the last recorded point. The first step uses the start sensitivity, later
                // steps use the moving one.
                if (mevent == MotionEvent.ACTION_MOVE && lastTouchY != -1 && lastTouchX != -1) // if we have action move, and if there was right action down before
                {
                    int tmpSensitivity = GlobalSettings.MOUSE_SENSITIVITY_START;
                    if (inMovingMode)
                    {
                        tmpSensitivity = GlobalSettings.MOUSE_SENSITIVITY;
                    }
                    // With a threshold of 10, moving from (100,100) to (105,112) passes on y (12 >
                    // 10), so the board shifts by (5,12) and (105,112) becomes the new reference
                    // point.
                    if (Math.Abs(x - lastTouchX) > tmpSensitivity || Math.Abs(y - lastTouchY) > tmpSensitivity)
                    {
                        // Deltas are measured from the last point that caused a pan, not from the
                        // down point, so small moves add up until they cross the threshold.
                        _gameManager.changeBoardDeltas(Screen.width, Screen.height, x - lastTouchX, y - lastTouchY);
                        lastTouchX = x;
                        lastTouchY = y;
                        inMovingMode = true;
                        // A drag cancels any pending line anchor and hides its marker, so the next
                        // line click starts fresh.
                        _lastClickedSprite.Visible = false;
                        _lastClicked = null;
                    }
                }
            }
            return false;
        }

        /// 
        /// <summary>
        /// 	 * overrides method from DialogPage, refresh all controls related to background and controls render position
        /// 	  * @see com.torvevio.gameUtils.DialogPage#onSizeChanged(int, int, int, int) 
        /// </summary>
        public override void onSizeChanged(int w, int h, int oldw, int oldh)
        {

            base.onSizeChanged(w, h, oldw, oldh); // after here base class forced sprites resize
            // Monitor locks are reentrant, so calling RefreshGUIAndBoard, which takes the same
            // lock, inside this block does not deadlock.
            lock (_spritesManager)
            {
                if (_gameManager.GameState.Room != null)
                {
                    RefreshGUIAndBoard();
                    _spritesManager.unregisterSprite(_backgroundSpr);
                    _backgroundSpr = null;
                    loadBackground();
                    // An old size of 0x0 marks the first layout, so the view is centered on the
                    // robot only then; later resizes keep the current panning.
                    if (oldw == 0 && oldh == 0)
                    {
                        _gameManager.CenterScreenOnRobot(w, h);
                    }
                }
            }
            base.onSizeChanged(w, h, oldw, oldh);
        }

        /// <summary>
        /// Shows proper buttons on screens and selects current seletion
        /// </summary>
        /// <param name="buttonsList"></param>
        /// <param name="startX"></param>
        /// <param name="startY"></param>
        public virtual void ShowButtons(List<Sprite> buttonsList, int startX, int startY, bool isField)
        {
            // Lays buttons left to right from (startX, startY). When the next x would leave less
            // than one button width plus margin at the right edge, a new row starts at x =
            // CLICK_MARGIN, lower on y by one button height plus margin.
            int screenWidth = Screen.width;

            foreach (Sprite button in buttonsList)
            {
                button.SetPosition(startX, startY);
                startX = startX + button.Template.Width + CLICK_MARGIN;
                // With screen width 800, margin 10 and 64-pixel buttons, x runs 10, 84, ..., 676;
                // the next value, 750, exceeds 726, so ten buttons fit per row. The check uses the
                // width of the button just placed.
                if (startX > screenWidth - CLICK_MARGIN - button.Template.Width)
                {
                    startY = startY - button.Template.Height - CLICK_MARGIN;
                    startX = CLICK_MARGIN;
                    // Each wrap moves the field click border below the new row. If the last button
                    // triggers a wrap, the border still drops by one row.
                    _lastYClickBorder = startY - CLICK_MARGIN;
                }
                if (isField)
                {
                    // Tags are compared only by int value, so isField must match the enum of the
                    // list being shown.
                    if ((int)_selectedFieldType == (int)button.Tag)
                    {
                        _fieldEditorCheck.SetPosition(button.XPos, button.YPos);
                        _fieldEditorCheck.Visible = true;
                    }
                }
                else
                {
                    if ((int)_selectedGroundType == (int)button.Tag)
                    {
                        _groundEditorCheck.SetPosition(button.XPos, button.YPos);
                        _groundEditorCheck.Visible = true;
                    }
                }
                button.Visible = true;
            }
        }
        /// <summary>
        /// Hides buttons which are not on current screen
        /// </summary>
        /// <param name="buttonsList"></param>
        public virtual void HideButtons(List<Sprite> buttonsList)
        {
            // Both selection markers are hidden every time, and ShowButtons makes visible only the
            // one matching the group it shows.
            foreach (Sprite button in buttonsList)
            {
                button.Visible = false;
            }
            _fieldEditorCheck.Visible = false;
            _groundEditorCheck.Visible = false;
        }


        /// <summary>
        /// Odświeżenie planszy gry </summary>
        public virtual void RefreshGUIAndBoard()
        {
            int sy = Screen.height; // wysokość w ekranu w pixelach
            int sx = Screen.width; // szerokość w ekranu w pixelach

            lock (_spritesManager)
            {

                // null pointer exception przy zmianie rozmiarów okna
                if (_gameManager == null || _gameManager.GameState.Room == null)
                {
                    return;
                }
                _editorCancelButton.SetPosition(0, 0);
                // Text is centered by offsetting half the spare space: a 120-wide button with
                // 60-wide text puts the text 30 from the button's x.
                _editorCancelTxtButton.SetPosition(_editorCancelButton.XPos + (_editorCancelButton.Width - _editorCancelTxtButton.TextSize.x) / 2, _editorCancelButton.YPos + (_editorCancelButton.Height - _editorCancelTxtButton.TextSize.y) / 2);
                // Save sits one button height plus margin from the cancel button on the y axis.
                this._editorSaveButton.SetPosition(0, _editorCancelButton.Height + CLICK_MARGIN);
                _editorSaveTxtButton.SetPosition(_editorSaveButton.XPos + (_editorSaveButton.Width - _editorSaveTxtButton.TextSize.x) / 2, _editorSaveButton.YPos + (_editorSaveButton.Height - _editorSaveTxtButton.TextSize.y) / 2);

                // Saved notice is right-aligned: its x is the screen width minus its text width.
                this._savedTxt.SetPosition(sx - _savedTxt.TextSize.x, 0);

                this._titleTxt.SetPosition((sx - _titleTxt.TextSize.x) / 2, 0);

                int actualX = CLICK_MARGIN;
                // The toolbar row starts CLICK_MARGIN plus ActualBitmapWidth below the screen
                // height on the y axis.
                int actualY = sy - CLICK_MARGIN - _spritesTemplates.ActualBitmapWidth;

                // hide all buttons that may be visible
                HideButtons(_boxEditorSprites);
                HideButtons(_bonusEditorSprites);
                HideButtons(_otherEditorSprites);
                HideButtons(_groundEditorSprites);

                // Mode buttons and then category buttons are packed left to right, each advancing
                // x by its template width plus margin.
                _singleElementButton.SetPosition(actualX, actualY);
                actualX = actualX + _singleElementButton.Template.Width + CLICK_MARGIN;
                _lineElementsButton.SetPosition(actualX, actualY);
                actualX = actualX + _lineElementsButton.Template.Width + CLICK_MARGIN;
                _randomElementsButton.SetPosition(actualX, actualY);
                actualX = actualX + _randomElementsButton.Template.Width + CLICK_MARGIN;

                _boxButtonsVisible.SetPosition(actualX, actualY);
                actualX = actualX + _boxButtonsVisible.Template.Width + CLICK_MARGIN;
                _bonusButtonsVisible.SetPosition(actualX, actualY);
                actualX = actualX + _bonusButtonsVisible.Template.Width + CLICK_MARGIN;
                _otherelButtonsVisible.SetPosition(actualX, actualY);
                actualX = actualX + _otherelButtonsVisible.Template.Width + CLICK_MARGIN;
                _groundButtonsVisible.SetPosition(actualX, actualY);
                actualX = actualX + _groundButtonsVisible.Template.Width + CLICK_MARGIN;

                // The mode marker sits over the line button in line mode and over the single
                // button otherwise.
                if (_lineMode == true)
                {
                    _lineModeEditorCheck.SetPosition(_lineElementsButton.XPos, _lineElementsButton.YPos);
                }
                else
                {
                    _lineModeEditorCheck.SetPosition(_singleElementButton.XPos, _singleElementButton.YPos);
                }

                // The anchor marker is placed on the anchored cell's sprite each refresh, so it
                // follows the board after panning once a refresh runs.
                if ((_lastClicked == null) || !this._lineMode)
                {
                    _lastClickedSprite.Visible = false;
                }
                else
                {
                    _lastClickedSprite.Visible = true;
                    _lastClickedSprite.SetPosition(_lastClicked.FieldSprite.XPos, _lastClicked.FieldSprite.YPos);
                }

                // Palette rows start one toolbar-button height plus margin lower. The click border
                // is reset to just below the toolbar before ShowButtons may lower it further.
                actualY = actualY - _groundButtonsVisible.Template.Height - CLICK_MARGIN;
                actualX = CLICK_MARGIN;
                _lastYClickBorder = actualY - CLICK_MARGIN;

                // The toggle handlers keep at most one Tag set, so at most one group is shown;
                // with none open the border stays under the toolbar.
                if (_boxButtonsVisible.Tag != null)
                {
                    ShowButtons(_boxEditorSprites, actualX, actualY, true);
                }
                if (_bonusButtonsVisible.Tag != null)
                {
                    ShowButtons(_bonusEditorSprites, actualX, actualY, true);
                }
                if (_otherelButtonsVisible.Tag != null)
                {
                    ShowButtons(_otherEditorSprites, actualX, actualY, true);
                }
                if (_groundButtonsVisible.Tag != null)
                {
                    ShowButtons(_groundEditorSprites, actualX, actualY, false);
                }
            }
        }

        public virtual InternalGameManager get_gameManager()
        {
            return _gameManager;
        }

        /// <summary>
        /// Each palette group gets the handler that writes the matching selection: the box, bonus
        /// and other handlers all set _selectedFieldType, and the ground handler sets
        /// _selectedGroundType.
        /// </summary>
        public virtual void spriteEvents()
        {
            foreach (Sprite go in _boxEditorSprites)
            {
                go.onClick = new BoxTypeClickEvent(this);
            }
            foreach (Sprite go in _bonusEditorSprites)
            {
                go.onClick = new BonusTypeClickEvent(this);
            }
            foreach (Sprite go in _otherEditorSprites)
            {
                go.onClick = new OtherTypeClickEvent(this);
            }
            foreach (Sprite go in _groundEditorSprites)
            {
                go.onClick = new GroundTypeClickEvent(this);
            }

            this.setFieldClickEvents();

            _singleElementButton.onClick = new SingleModeClickEvent(this);

            _lineElementsButton.onClick = new LineModeClickEvent(this);

            _randomElementsButton.onClick = new RandomElementsClickEvent(this);

            _editorCancelButton.onClick = new CancelClickEvent(this);
            // The label reuses the button's handler instance, so clicking the text acts like
            // clicking the button.
            this._editorCancelTxtButton.onClick = this._editorCancelButton.onClick;

            _editorSaveButton.onClick = new SaveClickEvent(this);
            _editorSaveTxtButton.onClick = _editorSaveButton.onClick;

            _boxButtonsVisible.onClick = new BoxButtonsClickEvent(this);

            _otherelButtonsVisible.onClick = new OtherButtonsClickEvent(this);

            _bonusButtonsVisible.onClick = new BonusButtonsClickEvent(this);

            _groundButtonsVisible.onClick = new GroundButtonsClickEvent(this);

        }
        /// <summary>
        /// Ticks left until the saved notice hides; 0 means no countdown is running.
        /// </summary>
        int hideTxt;

        /// <summary>
        /// Each call counts down by one, and the tick that reaches 0 hides the notice.
        /// SaveClickEvent sets 100, so the notice stays for 100 calls.
        /// </summary>
        public void timerTick()
        {
            if (hideTxt > 0)
            {
                hideTxt--;
                if (hideTxt == 0)
                {
                    this._savedTxt.Visible = false;
                }
            }
        }

        /// <summary>
        /// Walks every cell, columns outer and rows inner (getField takes row, then column), and
        /// stores the Field in its sprite Tag so FieldClickEvent can cast it back.
        /// </summary>
        private void setFieldClickEvents()
        {
            Room r = _gameManager.GameState.Room;

            for (int i = 0; i < r.ColsNum; i++)
            {
                for (int j = 0; j < r.RowsNum; j++)
                {
                    Field fd = r.getField(j, i);
                    fd.FieldSprite.Tag = fd;
                    fd.FieldSprite.onClick = new FieldClickEvent(this);
                }
            }
        }

        /// <summary>
        /// Closes every palette group; the toggles call this before opening one, keeping at most
        /// one open.
        /// </summary>
        private void ClearButtonsVisible()
        {
            _boxButtonsVisible.Tag = null;
            _otherelButtonsVisible.Tag = null;
            _bonusButtonsVisible.Tag = null;
            _groundButtonsVisible.Tag = null;
        }

        /// <summary>
        /// Applies the current brush to the cell at (aRow, aCol). If getField returns null nothing
        /// changes, and a Robot cell is never overwritten.
        /// </summary>
        protected internal virtual void SetElementAtField(int aRow, int aCol)
        {
            Field fd = _gameManager.GameState.Room.getField(aRow, aCol);
            if (fd != null)
            {
                if (fd.Type != Field.FieldType.Robot)
                {

                    // The handler is saved here and restored, with Tag, after both transforms, so
                    // the cell keeps its FieldClickEvent and its Field link whatever the
                    // transforms do to the sprite.
                    Sprite.ClickEvent backupEvent = fd.FieldSprite.onClick;
                    // Painting a cell with its own type steps its frame, unless its definition
                    // sets autoAnim to true. With 4 frames, frame 1 goes to 2 and frame 3 wraps to
                    // 0. This step runs before the transforms.
                    if (fd.Type == _selectedFieldType && !fd.getFieldDefAttr("autoAnim").Equals("true"))
                    {
                        Sprite el_3d = fd.FieldSprite;
                        if (el_3d.CurrFrame == el_3d.Template.FramesNum - 1)
                        {
                            el_3d.ForceAnimationFrame(0);
                        }
                        else
                        {
                            el_3d.ForceAnimationFrame(el_3d.CurrFrame + 1);
                        }
                    }
                    // Field and ground are both written on every edit, so painting any field type
                    // also applies the selected ground type.
                    _gameManager.GameState.TransformField(_spritesManager, fd, this._selectedFieldType);
                    _gameManager.GameState.TransformGround(_spritesManager, fd,this._selectedGroundType);
                    fd.FieldSprite.onClick = backupEvent;
                    fd.FieldSprite.Tag = fd;

                    // Only one robot is kept: placing it turns every other Robot cell into Puste
                    // and then moves the player to the new cell.
                    if (_selectedFieldType == Field.FieldType.Robot)
                    {
                        //remove this element from other places
                        Room r = _gameManager.GameState.Room;

                        for (int i = 0; i < r.ColsNum; i++)
                        {
                            for (int j = 0; j < r.RowsNum; j++)
                            {
                                if (r.getField(j, i).Type == Field.FieldType.Robot)
                                {
                                    // Skips the cell just painted, identified by row j and column
                                    // i.
                                    if (j != aRow || i != aCol)
                                    {
                                        _gameManager.GameState.TransformField(_spritesManager, r.getField(j, i), Field.FieldType.Puste);
                                    }
                                }
                            }

                        }
                        _gameManager.GameState.PlayerMoved(aRow, aCol);

                    }
                }
            }
        }

        /// <summary>
        /// Writes the room to its file and renders a preview image to the path EditorLevelManager
        /// gives for the same name.
        /// </summary>
        public virtual void SaveRoom(bool showMessage)
        {
            _gameManager.GameState.SaveToFile(this._fileName);
            _gameManager.GameState.Room.renderScreenshot(EditorLevelManager.getInstance().getPreviewPath(this._fileName));
        }

        public override void unloadGraphics()
        {
            _spritesManager.unregisterAllSprites();
        }

        private void loadBackground()
        {

        }

        public override void onMouseOver(int x, int y)
        {
            // The save and cancel buttons are highlighted under the pointer and shown at full
            // alpha (255) otherwise. Without a room they were not created.
            if (_gameManager.GameState.Room == null)
            {
                return;
            }
            if (_editorSaveButton.contains(x, y))
            {
                _editorSaveButton.Alpha = MainConsts.HIGHLIGHTED_GUI_ALPHA;
            }
            else
            {
                _editorSaveButton.Alpha = 255;
            }
            if (_editorCancelButton.contains(x, y))
            {
                _editorCancelButton.Alpha = MainConsts.HIGHLIGHTED_GUI_ALPHA;
            }
            else
            {
                _editorCancelButton.Alpha = 255;
            }
        }

        private class BoxTypeClickEvent : Sprite.ClickEvent
        {
            private readonly EditorDialogPage outerInstance;

            public BoxTypeClickEvent(EditorDialogPage outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            /// <summary>
            /// The box, bonus and other handlers are identical apart from the list they are
            /// attached to. Each takes the clicked button's Tag as the new field brush and relays
            /// out the screen so the marker moves.
            /// </summary>
            public void onClick(Sprite aSprite)
            {
                outerInstance._selectedFieldType = (Field.FieldType)aSprite.Tag;
                outerInstance.RefreshGUIAndBoard();
            }
        }

        private class BonusTypeClickEvent : Sprite.ClickEvent
        {
            private readonly EditorDialogPage outerInstance;

            public BonusTypeClickEvent(EditorDialogPage outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            public void onClick(Sprite aSprite)
            {
                outerInstance._selectedFieldType = (Field.FieldType)aSprite.Tag;
                outerInstance.RefreshGUIAndBoard();
            }
        }

        private class OtherTypeClickEvent : Sprite.ClickEvent
        {
            private readonly EditorDialogPage outerInstance;

            public OtherTypeClickEvent(EditorDialogPage outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            public void onClick(Sprite aSprite)
            {
                outerInstance._selectedFieldType = (Field.FieldType)aSprite.Tag;
                outerInstance.RefreshGUIAndBoard();
            }
        }

        private class GroundTypeClickEvent : Sprite.ClickEvent
        {
            private readonly EditorDialogPage outerInstance;

            public GroundTypeClickEvent(EditorDialogPage outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            /// <summary>
            /// Sets only the ground brush; the field brush is kept, and the next cell click writes
            /// both.
            /// </summary>
            public void onClick(Sprite aSprite)
            {
                outerInstance._selectedGroundType = (Field.FieldGroundType)aSprite.Tag;
                outerInstance.RefreshGUIAndBoard();
            }
        }

        private class SingleModeClickEvent : Sprite.ClickEvent
        {
            private readonly EditorDialogPage outerInstance;

            public SingleModeClickEvent(EditorDialogPage outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            /// <summary>
            /// Leaving line mode keeps _lastClicked. Its marker is hidden because
            /// RefreshGUIAndBoard shows it only in line mode, so switching back resumes the pending
            /// line.
            /// </summary>
            public void onClick(Sprite aSprite)
            {
                outerInstance._lineMode = false;
                outerInstance.RefreshGUIAndBoard();
            }
        }

        private class LineModeClickEvent : Sprite.ClickEvent
        {
            private readonly EditorDialogPage outerInstance;

            public LineModeClickEvent(EditorDialogPage outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            public void onClick(Sprite aSprite)
            {
                outerInstance._lineMode = true;
                outerInstance.RefreshGUIAndBoard();
            }
        }

        private class RandomElementsClickEvent : Sprite.ClickEvent
        {
            private readonly EditorDialogPage outerInstance;

            public RandomElementsClickEvent(EditorDialogPage outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            /// <summary>
            /// Random.Range with int arguments excludes the upper bound, so rows are 0..RowsNum-1
            /// and columns 0..ColsNum-1. Picks may repeat, robot cells are skipped, and with Robot
            /// selected the last pick holds the robot.
            /// </summary>
            public void onClick(Sprite aSprite)
            {
                int rowsNum = outerInstance._gameManager.GameState.Room.RowsNum;
                int colsNum = outerInstance._gameManager.GameState.Room.ColsNum;

                for (int i = 0; i < RANDOM_ELEMENTS_COUNT; i++)
                {
                    outerInstance.SetElementAtField(UnityEngine.Random.Range(0, rowsNum), UnityEngine.Random.Range(0, colsNum));
                }
                outerInstance.RefreshGUIAndBoard();
            }
        }

        private class CancelClickEvent : Sprite.ClickEvent
        {
            private readonly EditorDialogPage outerInstance;

            public CancelClickEvent(EditorDialogPage outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            /// <summary>
            /// Does not save. It plays the step sound and, if the parent has a listener, sends
            /// EDITOR_START to it.
            /// </summary>
            public void onClick(Sprite aSprite)
            {
                engine.SoundEffectsManager.getObj().playSound(engine.SoundEffectsManager.KROK02);
                if (((GameManager)outerInstance._parent)._eventClick != null)
                {
                    ((GameManager)outerInstance._parent)._eventClick(MainActivity.EDITOR_START, null);
                }
            }
        }

        private class SaveClickEvent : Sprite.ClickEvent
        {
            private readonly EditorDialogPage outerInstance;

            public SaveClickEvent(EditorDialogPage outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            /// <summary>
            /// Saves, then shows the notice and starts the 100-tick countdown that timerTick runs
            /// down; a save during the countdown restarts it.
            /// </summary>
            public void onClick(Sprite aSprite)
            {
                engine.SoundEffectsManager.getObj().playSound(engine.SoundEffectsManager.KROK02);
                outerInstance.SaveRoom(true);
                outerInstance._savedTxt.Visible = true;
                outerInstance.hideTxt = 100;
            }
        }

        private class BoxButtonsClickEvent : Sprite.ClickEvent
        {
            private readonly EditorDialogPage outerInstance;

            public BoxButtonsClickEvent(EditorDialogPage outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            /// <summary>
            /// Opening this group first closes the others; clicking it while open closes it and
            /// leaves none open.
            /// </summary>
            public void onClick(Sprite aSprite)
            {
                if (outerInstance._boxButtonsVisible.Tag == null)
                {
                    outerInstance.ClearButtonsVisible();
                    outerInstance._boxButtonsVisible.Tag = 1;
                }
                else
                {
                    outerInstance._boxButtonsVisible.Tag = null;
                }

                outerInstance.RefreshGUIAndBoard();
            }
        }

        private class OtherButtonsClickEvent : Sprite.ClickEvent
        {
            private readonly EditorDialogPage outerInstance;

            public OtherButtonsClickEvent(EditorDialogPage outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            /// <summary>
            /// Same toggle as BoxButtonsClickEvent, for the other-elements group.
            /// </summary>
            public void onClick(Sprite aSprite)
            {
                if (outerInstance._otherelButtonsVisible.Tag == null)
                {
                    outerInstance.ClearButtonsVisible();
                    outerInstance._otherelButtonsVisible.Tag = 1;
                }
                else
                {
                    outerInstance._otherelButtonsVisible.Tag = null;
                }

                outerInstance.RefreshGUIAndBoard();
            }
        }

        private class BonusButtonsClickEvent : Sprite.ClickEvent
        {
            private readonly EditorDialogPage outerInstance;

            public BonusButtonsClickEvent(EditorDialogPage outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            /// <summary>
            /// Same toggle as BoxButtonsClickEvent, for the bonus group.
            /// </summary>
            public void onClick(Sprite aSprite)
            {
                if (outerInstance._bonusButtonsVisible.Tag == null)
                {
                    outerInstance.ClearButtonsVisible();
                    outerInstance._bonusButtonsVisible.Tag = 1;
                }
                else
                {
                    outerInstance._bonusButtonsVisible.Tag = null;
                }

                outerInstance.RefreshGUIAndBoard();
            }
        }

        private class GroundButtonsClickEvent : Sprite.ClickEvent
        {
            private readonly EditorDialogPage outerInstance;

            public GroundButtonsClickEvent(EditorDialogPage outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            /// <summary>
            /// Same toggle as BoxButtonsClickEvent, for the ground group.
            /// </summary>
            public void onClick(Sprite aSprite)
            {
                if (outerInstance._groundButtonsVisible.Tag == null)
                {
                    outerInstance.ClearButtonsVisible();
                    outerInstance._groundButtonsVisible.Tag = 1;
                }
                else
                {
                    outerInstance._groundButtonsVisible.Tag = null;
                }

                outerInstance.RefreshGUIAndBoard();
            }
        }

        /// <summary>
        /// click event for a field of the board </summary>
        private class FieldClickEvent : Sprite.ClickEvent
        {
            private readonly EditorDialogPage outerInstance;

            public FieldClickEvent(EditorDialogPage outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            /// <summary>
            /// Ignored while dragging, and when the cell's y plus height is not below
            /// _lastYClickBorder, so cells lying under the toolbar and an open palette do not take
            /// clicks.
            /// </summary>
            public void onClick(Sprite aSprite)
            {
                if (!outerInstance.inMovingMode && aSprite.YPos + aSprite.Template.Height < outerInstance._lastYClickBorder)
                {
                    Field fd = (Field)aSprite.Tag;

                    // Single mode edits just this cell.
                    if (!outerInstance._lineMode)
                    {
                        outerInstance.SetElementAtField(fd.IndexRow, fd.IndexCol);
                    }
                    else
                    {
                        // The first click in line mode only stores the anchor; nothing is painted
                        // until the second click.
                        if (outerInstance._lastClicked == null)
                        {
                            outerInstance._lastClicked = fd;
                        }
                        else
                        {
                            Field lastClicked = outerInstance._lastClicked;
                            // Both ends are included. Anchor (2,3) then click (5,3) paints rows 2
                            // to 5 of column 3, four cells; the reverse order paints the same
                            // cells, starting from the lower row.
                            if (lastClicked.IndexCol == fd.IndexCol && lastClicked.IndexRow < fd.IndexRow)
                            {
                                for (int i = lastClicked.IndexRow; i <= fd.IndexRow; i++)
                                {
                                    outerInstance.SetElementAtField(i, lastClicked.IndexCol);
                                }
                            }
                            else if (lastClicked.IndexCol == fd.IndexCol && lastClicked.IndexRow > fd.IndexRow)
                            {
                                for (int i = fd.IndexRow; i <= lastClicked.IndexRow; i++)
                                {
                                    outerInstance.SetElementAtField(i, lastClicked.IndexCol);
                                }
                            }
                            else if (lastClicked.IndexRow == fd.IndexRow && lastClicked.IndexCol < fd.IndexCol)
                            {
                                for (int i = lastClicked.IndexCol; i <= fd.IndexCol; i++)
                                {
                                    outerInstance.SetElementAtField(lastClicked.IndexRow, i);
                                }
                            }
                            else if (lastClicked.IndexRow == fd.IndexRow && fd.IndexCol < lastClicked.IndexCol)
                            {
                                for (int i = fd.IndexCol; i <= lastClicked.IndexCol; i++)
                                {
                                    outerInstance.SetElementAtField(lastClicked.IndexRow, i);
                                }
                            }
                            // A second click on a different row and a different column, or on the
                            // anchor itself, matches no branch and paints nothing, but the anchor
                            // is still cleared.
                            outerInstance._lastClicked = null;
                        }
                    }
                    // The relayout hides or moves the anchor marker to match the new line state.
                    outerInstance.RefreshGUIAndBoard();
                }
            }
        }
    }

}
