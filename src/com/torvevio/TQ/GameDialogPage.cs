/*
 * Runs the in-game screen for one room. loadData reads the current room file and level index from
 * SaveManager, builds an InternalGameManager, and lays out the exit and restart buttons, the time
 * and score counters, the bonus bar and hidden confirmation dialogs. The input handlers
 * onKeyClick, onMouseClick and onKeyBarClick record a pending move, pan the board or spend a
 * bonus. handleGameMovement and handleGameChanges are the periodic hooks that apply that move and
 * advance the game clock. Most state changes run under a lock on _spritesManager, and game over,
 * restart and exit are reported through the parent GameManager's _eventClick callback.
 */
using com.torvevio.gameUtils;
using com.torvevio.TQ.engine;
using System;
using System.IO;
using System.Xml;
using UnityEngine;
using Color = UnityEngine.Color;

namespace com.torvevio.TQ
{


public class GameDialogPage : DialogPage
{

	private SpriteTemplatesHolder _spritesTemplates;
	private InternalGameManager _gameManager;
	private SpriteNotAnimated _exitButton;
	private SpriteNotAnimated _restartButton;
	private SpriteNotAnimated _licznikScore;
	private SpriteNotAnimated _licznikTime;
	private SpriteNotAnimated _exitSureBtn;
	private SpriteNotAnimated _restartSureBtn;
	private SpriteNotAnimated _backSureBtn;
	private SpriteText _timeLeft;
	private SpriteText _score;
	private SpriteText _roomNameTxt;
	private SpriteText _exitSureTxt;
	private SpriteText _backSureTxt;
	private SpriteText _restartSureTxt;
	private BonusBar _bonusBar;

	/// <summary>
	/// Position of the touch that started or last moved the board; -1 in both means no touch is in
	/// progress, which disables dragging.
	/// </summary>
	private int lastTouchX;
	private int lastTouchY;
	/// <summary>
	/// True once a drag has actually moved the board, so that the matching ACTION_UP is consumed
	/// and the smaller continuing sensitivity threshold applies.
	/// </summary>
	private bool inMovingMode = false;

	/// <summary>
	/// 999999 is a sentinel meaning no time has been seen yet; refreshTimeScore then records the
	/// first value without showing a time bonus.
	/// </summary>
	private int _lastTime = 999999;
	/// <summary>
	/// Counts handleGameTime calls; the game second and the status check are derived from it by
	/// modulo.
	/// </summary>
	private int _timerTicks = 0;

	private SpriteNotAnimated _backgroundSpr;

	/// <summary>
	/// Set while a confirmation dialog is open; keys, mouse clicks and the game clock are ignored
	/// until backBtnPressed clears it.
	/// </summary>
	private bool _exitMode;

	private Font _theFont;
	/// <summary>
	/// roomExternal marks rooms not taken from the built-in level list; roomFromEditor further
	/// marks those launched with level index -1, which exit back to the editor.
	/// </summary>
	private bool roomExternal;
	private bool roomFromEditor;
	/// <summary>
	/// Pending move set by onKeyClick and consumed, then reset to noMove, by the next
	/// handleGameMovement call.
	/// </summary>
	private GameMovement _gameMovement;
	/// <summary>
	/// Score last shown; a rise above it produces a floating "+N" label.
	/// </summary>
	private int _lastScore;

	/// <summary>
	/// Instruction frame being shown; while non-null, moves, drags, the exit and restart buttons
	/// and the clock are held back.
	/// </summary>
	private StoryFrame _frame;

	public GameDialogPage(MonoBehaviour aParentActivity, SpritesManager spr, int aWidth, int aHeight) : base(aParentActivity, spr, aWidth, aHeight)
	{
	}
	/// <summary>
	/// Static and recomputed in loadData as 28% of the _licznikTime sprite height, for example 100
	/// gives 28; it serves both as the counter font size and as the margin for most of the layout.
	/// </summary>
	private static int TEXT_SCORE_SIZE = 1;


	public override void unloadGraphics()
	{
		_spritesManager.unregisterAllSprites();
	}

	public override void loadGraphics()
	{
		// Nothing is laid out when the room failed to load, because loadData then returns before
		// the GUI sprites exist.
		if (_gameManager.GameState.Room != null)
		{
			RefreshGUIAndBoard();
		}
	}

	public override void loadData()
	{
		string roomFile = SaveManager.getInstance().getStringKey("CurrentRoomFile");
		int levelidx = SaveManager.getInstance().getIntKey("LevelIndex");
		_frame = null;
		LevelManager.getInstance();
		_spritesTemplates = SpriteTemplatesHolder.getObj(null,_parent);
		_spritesTemplates.Set2d3dMode(true);
		loadBackground();
		_gameMovement = GameMovement.noMove;
		roomExternal = false;
		roomFromEditor = false;
		string roomName = "";
		XmlNode roomNode = null;


		// Level index -1 marks a room started from the editor; there is no level node then, so the
		// file name doubles as the displayed room name.
		if (levelidx == -1)//ang zobaczyc czy gra odpalana jest z edytora poziomow
		{
			roomExternal = true;
			roomFromEditor = true;
			roomName = roomFile;
		}
		else
		{
			roomNode = LevelManager.getInstance().GetRoomNodeByFileName(roomFile, levelidx);
			roomName = LevelManager.GetRoomName(roomNode);
			if (LevelManager.getInstance().isRoomExternal(roomNode))
			{
				roomExternal = true;
				// For external rooms the "file" attribute replaces the name taken from the level
				// node.
				roomName = roomNode.Attributes["file"].Value;
			}
		}

		// The workshop flag is evaluated only for external rooms not from the editor; the && chain
		// short-circuits before roomNode.Attributes is read when roomNode is still null.
		_gameManager = new InternalGameManager(_spritesManager, _spritesTemplates, roomFile, roomName, roomExternal, roomExternal && !roomFromEditor && roomNode.Attributes["external"].Value == "workshop");

		// On a failed room load the page leaves at once and skips creating every GUI sprite, which
		// is why later handlers test GameState.Room for null.
		if (_gameManager.GameState.Room == null)
		{
			//nie udalo sie zainicjalizowa pokoju gracza- wyjscie z gry
			exitBtnPressed();
			return;
		}

		_theFont = ((GameManager)_parent).getGUIManager().getMainFont();
		_timeLeft = new SpriteText();
		_score = new SpriteText();
		_bonusBar = null;
		_exitButton = _spritesTemplates.CreateSpriteByTemplateByID("gamemenuexit");
		_restartButton = _spritesTemplates.CreateSpriteByTemplateByID("gamemenurestart");
		_spritesManager.registerSprite(_exitButton, false, true);
		_spritesManager.registerSprite(_restartButton, false, true);
		_licznikScore = _spritesTemplates.CreateSpriteByTemplateByID("licznikpkt");
		_spritesManager.registerSprite(_licznikScore, false, true);
		_licznikTime = _spritesTemplates.CreateSpriteByTemplateByID("licznikczasu");
		_spritesManager.registerSprite(_licznikTime, false, true);

		TEXT_SCORE_SIZE = (int)(0.28f * _licznikTime.Height);
		_timeLeft.setParams(Color.white, _theFont, TEXT_SCORE_SIZE);
		_score.setParams(Color.white, _theFont, TEXT_SCORE_SIZE);
		_roomNameTxt = new SpriteText();
		_roomNameTxt.setParams(Color.white, _theFont, TEXT_SCORE_SIZE);
		_spritesManager.registerSprite(_roomNameTxt, false, true);
		_roomNameTxt.Text = roomName;

		_spritesManager.registerSprite(_timeLeft, false, true);
		_spritesManager.registerSprite(_score, false, true);

		_restartSureBtn = _spritesTemplates.CreateSpriteByTemplateByID("buttonmedium");
		_exitSureBtn = _spritesTemplates.CreateSpriteByTemplateByID("buttonmedium");
		_backSureBtn = _spritesTemplates.CreateSpriteByTemplateByID("buttonmedium");

		_exitSureTxt = new SpriteText();
		_backSureTxt = new SpriteText();
		_restartSureTxt = new SpriteText();

		// Confirmation labels use 5% of the button width as font size, for example 300 pixels
		// gives 15.
		_exitSureTxt.setParams(Color.black, _theFont, (int)(_exitSureBtn.Width * 0.05));
		_backSureTxt.setParams(Color.black, _theFont, (int)(_exitSureBtn.Width * 0.05));
		_restartSureTxt.setParams(Color.black, _theFont, (int)(_exitSureBtn.Width * 0.05));

		_exitSureTxt.Text = AndroidStringsReader.GetString("end_game");

		_backSureTxt.Text = AndroidStringsReader.GetString("cancel");

		_restartSureTxt.Text = AndroidStringsReader.GetString("restart_game");

		_backSureBtn.set_onClick(new BackSureClickEvent(this));
		_backSureTxt.set_onClick(new BackSureClickEvent(this));

		_exitSureBtn.set_onClick(new ExitSureClickEvent(this));
		_exitSureTxt.set_onClick(new ExitSureClickEvent(this));

		_restartSureBtn.set_onClick(new RestartSureClickEvent(this));
		_restartSureTxt.set_onClick(new RestartSureClickEvent(this));

		// The exit and restart confirmation buttons share the centred spot because only one of
		// them is made visible at a time.
		_restartSureBtn.SetPosition((Screen.width - _restartSureBtn.Width) / 2, (Screen.height - _restartSureBtn.Height) / 2);
		_exitSureBtn.SetPosition((Screen.width - _restartSureBtn.Width) / 2, (Screen.height - _restartSureBtn.Height) / 2);

		// The cancel button sits one button height plus 5 pixels below the centred button.
		_backSureBtn.SetPosition((Screen.width - _restartSureBtn.Width) / 2, _restartSureBtn.YPos + _backSureBtn.Height + 5);

		// Centres each label inside its button: x = button X + (button width − text width) / 2,
		// and y is computed the same way.
		_restartSureTxt.SetPosition(_restartSureBtn.XPos + (_restartSureBtn.Width - _restartSureTxt.TextSize.x) / 2, _restartSureBtn.YPos + (_restartSureBtn.Height - _restartSureTxt.TextSize.y) / 2);
		_exitSureTxt.SetPosition(_exitSureBtn.XPos + (_exitSureBtn.Width - _exitSureTxt.TextSize.x) / 2, _exitSureBtn.YPos + (_exitSureBtn.Height - _exitSureTxt.TextSize.y) / 2);
		_backSureTxt.SetPosition(_backSureBtn.XPos + (_backSureBtn.Width - _backSureTxt.TextSize.x) / 2, _backSureBtn.YPos + (_backSureBtn.Height - _backSureTxt.TextSize.y) / 2);

		_spritesManager.registerSprite(_backSureBtn, false, true);
		_spritesManager.registerSprite(_backSureTxt, false, true);
		_spritesManager.registerSprite(_exitSureBtn, false, true);
		_spritesManager.registerSprite(_exitSureTxt, false, true);
		_spritesManager.registerSprite(_restartSureBtn, false, true);
		_spritesManager.registerSprite(_restartSureTxt, false, true);
		// The dialogs start hidden; exitPressed and restartPressed show them.
		_backSureBtn.Visible = false;
		_backSureTxt.Visible = false;
		_exitSureBtn.Visible = false;
		_exitSureTxt.Visible = false;
		_restartSureBtn.Visible = false;
		_restartSureTxt.Visible = false;

		_exitMode = false;
		_timerTicks = 0;
		lastTouchX = -1;
		lastTouchY = -1;
		inMovingMode = false;
		// set3DMode runs before onSizeChanged, so the first layout pass sees no bonus bar;
		// onSizeChanged then creates the bar and lays out again with its height known.
		set3DMode(true);
		onSizeChanged(WINDOW_WIDTH,WINDOW_HEIGHT,WINDOW_WIDTH,WINDOW_HEIGHT);
		// Instruction frames exist only for built-in rooms, which also guarantees roomNode is
		// non-null here.
		if (!roomExternal)
		{
			if (roomNode.Attributes["instFrame"] != null)
			{
				int instFrameId = Convert.ToInt32(roomNode.Attributes["instFrame"].Value);

				// The first time through, inst_show defaults to "1", so instructions appear until
				// some other code changes that variable.
				if (((GameManager)_parent).StoryState.getVariable("inst_show") == null)
				{
					((GameManager)_parent).StoryState.setVariable("inst_show", "1");
				}
				if (_frame == null && ((GameManager)_parent).StoryState.getVariable("inst_show").Equals("1"))
				{
					StoryFrame.FrameFinishedEvent @event = new InstructionFrameFinishedEvent(this);

					((GameManager)_parent).StoryState.setVariable("is_main_inst", "0");
					((GameManager)_parent).StoryState.setVariable("not_main_inst", "1");

					_frame = new StoryFrame(_spritesTemplates,((GameManager)_parent),@event,instFrameId,WINDOW_WIDTH,WINDOW_HEIGHT);
				}
			}
		}
	}

	/// <summary>
	/// Callback passed to the instruction StoryFrame; clearing _frame when it finishes releases the
	/// input, drag and clock gates that test it.
	/// </summary>
	private class InstructionFrameFinishedEvent : StoryFrame.FrameFinishedEvent
	{
		private readonly GameDialogPage outerInstance;

		public InstructionFrameFinishedEvent(GameDialogPage outerInstance)
		{
			this.outerInstance = outerInstance;
		}


		public void onResult(string aResult)
		{
			outerInstance._frame = null;
		}
	}

	/// <summary>
	/// Appends the current game state text to room_dump.txt, a path relative to the process working
	/// directory.
	/// </summary>
	public void DumpRoom()
	{
		File.AppendAllText("room_dump.txt", _gameManager.GameState.StringContent);
	}


	public override void onSizeChanged(int w, int h, int oldw, int oldh)
	{
		base.onSizeChanged(w, h, oldw, oldh);
		lock (_spritesManager)
		{
			// The bonus bar is created and registered with the game manager only on the first size
			// change; later calls just rescale it.
			if (_bonusBar == null)
			{
				_bonusBar = new BonusBar(_theFont, _gameManager, _spritesManager, _spritesTemplates,WINDOW_WIDTH,WINDOW_HEIGHT);
				_gameManager.registerBonusBar(_bonusBar);
			}
			else
			{
				_bonusBar.rescale(WINDOW_WIDTH,WINDOW_HEIGHT);
			}

			// Places the room name one margin in from the left, just below the bonus bar and its
			// bottom margin.
			_roomNameTxt.SetPosition(TEXT_SCORE_SIZE, _bonusBar.Height + BonusBar.BONUSBAR_BOTTOM_MARGIN + TEXT_SCORE_SIZE);

			RefreshGUIAndBoard();

			_spritesManager.unregisterSprite(_backgroundSpr);
			_backgroundSpr = null;
			loadBackground();
			_gameManager.CenterScreenOnRobot(Screen.width, Screen.height);
			if (_frame != null)
			{
				_frame.resize(w,h);
			}
		}
	}


	public override void unloadData()
	{
		finishGame();
	}

	private void refreshTimeScore()
	{
		lock (_spritesManager)
		{
			if (_gameManager == null || _gameManager.GameState.Room == null)
			{
				return;
			}

			// The time turns red when it crosses from above 10 to 10 or less, for example from 11
			// to 10, and turns white again when it rises back above 10.
			if ((_lastTime > 10) && (_gameManager.GameState.TimeLeft <= 10))
			{
				_timeLeft.setParams(Color.red, _theFont, TEXT_SCORE_SIZE);
			}
			// While the time stays at 10 or below, the sound plays on every refresh, not just
			// once.
			if ((_lastTime <= 10) && (_gameManager.GameState.TimeLeft <= 10))
			{
				_gameManager.SoundManager.playSound(SoundEffectsManager.KONIECCZASU);
			}
			if ((_lastTime <= 10) && (_gameManager.GameState.TimeLeft > 10))
			{
				_timeLeft.setParams(Color.white, _theFont, TEXT_SCORE_SIZE);
			}

			// When GetUndoLoadStatusAndClear reports true, both baselines are reset to the current
			// values, so the comparisons below find no gain and no "+N" label appears.
			if (_gameManager.GetUndoLoadStatusAndClear())
			{
				_lastScore = _gameManager.GameState.Score;
				_lastTime = _gameManager.GameState.TimeLeft;
			}

			// For example, a last score of 120 and a current score of 150 give a red "+30" label
			// one text size above the score. It starts moving up at half a text size per step,
			// decelerates by 0.1, and fades out through FadeOnceEffect.
			int scoreAdd = _gameManager.GameState.Score - _lastScore;
			if (scoreAdd > 0)
			{
				var pkt = new SpriteText("+" + Convert.ToString(scoreAdd), Color.red, _theFont, (int)(TEXT_SCORE_SIZE * 0.75));
				pkt.SetPosition(_score.XPos, _score.YPos - TEXT_SCORE_SIZE);
				pkt.setSpeed(0, -(int)(TEXT_SCORE_SIZE * 0.5));
				pkt.setAcceleration(0, (float)(0.1));
				_spritesManager.registerSprite(pkt, false, false);
				_spritesManager.registerEffect(new FadeOnceEffect(pkt,null,null,-8));

				_lastScore = _gameManager.GameState.Score;
			}

			if (_lastTime == 999999)
			{
				_lastTime = _gameManager.GameState.TimeLeft;
			}
			else
			{
				// Any rise in time shows the constant InternalGameManager.BONUSTIMEADD, not the
				// actual difference.
				if (_gameManager.GameState.TimeLeft > _lastTime)
				{
					var pkt = new SpriteText("+" + Convert.ToString(InternalGameManager.BONUSTIMEADD), Color.green, _theFont, (int)(TEXT_SCORE_SIZE * 0.75));
					pkt.SetPosition(_timeLeft.XPos, _timeLeft.YPos - TEXT_SCORE_SIZE);
					pkt.setSpeed(0, -(int)(TEXT_SCORE_SIZE * 0.5));
					pkt.setAcceleration(0, (float)(0.1));
					_spritesManager.registerSprite(pkt, false, false);
					_spritesManager.registerEffect(new FadeOnceEffect(pkt,null,null,-8));
				}
			}
			_lastTime = _gameManager.GameState.TimeLeft;

			_timeLeft.Text = Convert.ToString(_gameManager.GameState.TimeLeft);
			_score.Text = Convert.ToString(_gameManager.GameState.Score);

			// Scores of four and five or more digits get a smaller font, 0.9 and 0.8 of the base
			// size, so they fit the counter.
			if (_gameManager.GameState.Score >= 10000)
			{
				_score.setParams(Color.white, _theFont, (int)(TEXT_SCORE_SIZE * 0.8));
			}
			else
			{
				if (_gameManager.GameState.Score >= 1000)
				{
					_score.setParams(Color.white, _theFont, (int)(TEXT_SCORE_SIZE * 0.9));
				}
			}

			refreshPointsAndTimeTxtPos();
		}
	}

	/// <summary>
	/// Lets the game manager fill its end-of-game status, then tells the parent to switch screens
	/// with GAME_GAMEOVER if a callback is set.
	/// </summary>
	protected internal virtual void GameOver()
	{
		lock (_spritesManager)
		{
			_gameManager.FillEndGameStatus();
			if (((GameManager)_parent)._eventClick != null)
			{
				((GameManager)_parent)._eventClick(MainActivity.GAME_GAMEOVER, null);
			}
		}
	}

	private enum GameMovement
	{
		noMove,
		moveLG,
		movePG,
		moveLD,
		movePD
	}

	/// <summary>
	/// Maps the arrow keys to a pending move and any other key to noMove. The move is applied later
	/// by handleGameMovement, and keys are ignored while there is no room, a dialog is open or an
	/// instruction frame is showing.
	/// </summary>
	public void onKeyClick(KeyCode key)
	{
		if (_gameManager != null && _gameManager.GameState.Room != null && !_exitMode && (_frame == null))
		{
			lock (_spritesManager)
			{
				if (key == KeyCode.UpArrow)
				{
					_gameMovement = GameMovement.moveLG;
				}
				else if (key == KeyCode.DownArrow)
				{
					_gameMovement = GameMovement.movePD;
				}
				else if (key == KeyCode.LeftArrow)
				{
					_gameMovement = GameMovement.moveLD;
				}
				else if (key == KeyCode.RightArrow)
				{
					_gameMovement = GameMovement.movePG;
				}
				else
				{
					_gameMovement = GameMovement.noMove;
				}
			}
		}
	}

	/// <summary>
	/// Keyboard route to the bonus bar, mirroring the bonus branch of onMouseClick: if a bonus is
	/// chosen, it is applied, the board view is readjusted and the counters are refreshed.
	/// </summary>
	public void onKeyBarClick(string keycode)
	{
		if (_gameManager.IsGameReadyForBonuses())
		{
			Field.FieldType bonus = _bonusBar.onKeyClick(keycode);
			if (bonus != Field.FieldType.Puste)
			{
				_gameManager.onBonusClick(_spritesTemplates, bonus);
				_gameManager.AdjustBoardDeltas(Screen.width, Screen.height, true);
				refreshTimeScore();
			}
		}
	}

	public void noKey()
	{
		_gameMovement = GameMovement.noMove;
	}

	/// <summary>
	/// Handles one pointer event. ACTION_DOWN forwards the touch to sprite click handlers and
	/// records a drag start. ACTION_MOVE pans the board. ACTION_UP ends a drag and returns true
	/// only if the board was actually panned. Only ACTION_DOWN goes on to the bonus, game-over and
	/// refresh steps, and every other path returns false.
	/// </summary>
	public override bool onMouseClick(MotionEvent mevent, int x, int y)
	{
		if (_gameManager == null || _gameManager.GameState.Room == null || _exitMode)
		{
			return false;
		}
		lock (_spritesManager)
		{
			if (mevent == MotionEvent.ACTION_DOWN)
			{
				_spritesManager.onTouch(x, y);
			}
			if (mevent == MotionEvent.ACTION_UP)
			{
				bool lastInMoveMode = inMovingMode;
				inMovingMode = false;
				lastTouchY = -1;
				lastTouchX = -1;
				if (lastInMoveMode)
				{
					return true;
				}
			}
			if (mevent == MotionEvent.ACTION_DOWN)
			{
				lastTouchX = x;
				lastTouchY = y;
			}
			// Dragging is ignored during the finish animation and while an instruction frame is
			// showing.
			if (mevent == MotionEvent.ACTION_MOVE && (lastTouchY != -1) && (lastTouchX != -1) && !_gameManager.PlayingFinishAnimation && (_frame == null))
			{
				int sensitivity = GlobalSettings.MOUSE_SENSITIVITY_START;
				if (inMovingMode)
				{
					sensitivity = GlobalSettings.MOUSE_SENSITIVITY;
				}
				// For example, moving from (100,200) to (112,203) gives dx 12 and dy 3. If 12
				// exceeds the threshold, the board shifts by (12,3) and (112,203) becomes the new
				// reference point.
				if ((Math.Abs(x - lastTouchX) > sensitivity) || (Math.Abs(y - lastTouchY) > sensitivity))
				{
					_gameManager.changeBoardDeltas(Screen.width, Screen.height, x - lastTouchX, y - lastTouchY);
					lastTouchX = x;
					lastTouchY = y;
					inMovingMode = true;
				}
			}
			// Odtad tylko ACTION_DOWN
			if (mevent != MotionEvent.ACTION_DOWN)
			{
				return false;
			}
			if (_gameManager.IsGameReadyForBonuses())
			{
				Field.FieldType bonus = _bonusBar.isBonusSelected(x, y);
				if (bonus != Field.FieldType.Puste)
				{
					_gameManager.onBonusClick(_spritesTemplates, bonus);
					_gameManager.AdjustBoardDeltas(Screen.width, Screen.height, true);
					refreshTimeScore();
					return false;
				}
			}
			// A tap after play has stopped and the finish animation has ended triggers the
			// game-over transition.
			if (_gameManager.Status != InternalGameManager.gameStatus.Playing && !_gameManager.PlayingFinishAnimation)
			{
				GameOver();
				return false;
			}
			refreshTimeScore();
		}
		return false;
	}

	/// <summary>
	/// Opens the exit confirmation dialog and sets _exitMode, which pauses the clock and blocks
	/// moves.
	/// </summary>
	public virtual void exitPressed()
	{

		SoundEffectsManager.getObj().playSound(SoundEffectsManager.KROK02);
		_backSureBtn.Visible = true;
		_backSureTxt.Visible = true;
		_exitSureBtn.Visible = true;
		_exitSureTxt.Visible = true;
		_exitMode = true;
	}
	/// <summary>
	/// Opens the restart confirmation dialog; the cancel button is shared with the exit dialog.
	/// </summary>
	public virtual void restartPressed()
	{

		SoundEffectsManager.getObj().playSound(SoundEffectsManager.KROK02);
		_restartSureTxt.Visible = true;
		_restartSureBtn.Visible = true;
		_backSureBtn.Visible = true;
		_backSureTxt.Visible = true;
		_exitMode = true;
	}
	/// <summary>
	/// Hides every confirmation control and clears _exitMode, which resumes play.
	/// </summary>
	public void backBtnPressed()
	{
		SoundEffectsManager.getObj().playSound(SoundEffectsManager.KROK02);
		_restartSureTxt.Visible = false;
		_restartSureBtn.Visible = false;
		_backSureBtn.Visible = false;
		_backSureTxt.Visible = false;
		_exitSureBtn.Visible = false;
		_exitSureTxt.Visible = false;
		_exitMode = false;
	}
	/// <summary>
	/// Asks the parent to start the same room again, using the room file stored in SaveManager.
	/// </summary>
	public void restartBtnPressed()
	{
		SoundEffectsManager.getObj().playSound(SoundEffectsManager.KROK02);
		if (((GameManager)_parent)._eventClick != null)
		{
			((GameManager)_parent)._eventClick(MainActivity.GAMEOVER_PLAY, SaveManager.getInstance().getStringKey("CurrentRoomFile"));
		}
	}
	/// <summary>
	/// Rooms launched from the editor return to the editor; all others end the game with
	/// GAME_SUDDENEND.
	/// </summary>
	public void exitBtnPressed()
	{
		SoundEffectsManager.getObj().playSound(SoundEffectsManager.KROK02);
		if (((GameManager)_parent)._eventClick != null)
		{
			if (roomExternal && roomFromEditor)
			{
				((GameManager)_parent)._eventClick(MainActivity.EDITOR_START, null);
			}
			else
			{
				((GameManager)_parent)._eventClick(MainActivity.GAME_SUDDENEND, null);
			}
		}
	}

	/// <summary>
	/// Lays out the fixed GUI for the current screen size: the exit button in the bottom-left
	/// corner, the time counter in the bottom-right corner and the score counter above it.
	/// </summary>
	private void RefreshGUIAndBoard()
	{
		var w = Screen.width;
		var h = Screen.height;
		lock (_spritesManager)
		{
			_gameManager.AdjustBoardDeltas(w, h, true);

			if (_spritesTemplates.Get2d3dMode())
			{
				_exitButton.SetPosition(TEXT_SCORE_SIZE, h - _exitButton.Height - TEXT_SCORE_SIZE);
			}
			else
			{
				_exitButton.SetPosition(TEXT_SCORE_SIZE, h - _exitButton.Height - TEXT_SCORE_SIZE);
			}

			_licznikTime.SetPosition(w - TEXT_SCORE_SIZE - _licznikTime.Width, h - _licznikTime.Height - TEXT_SCORE_SIZE);
			_licznikScore.SetPosition(w - TEXT_SCORE_SIZE - _licznikScore.Width, _licznikTime.YPos - _licznikTime.Height - TEXT_SCORE_SIZE);
			refreshPointsAndTimeTxtPos();


			// If stacking the restart button above the exit button would collide with the bonus
			// bar, it goes to the right of the exit button instead. For example, with h=720, exit
			// height 100 and margin 28, the exit button sits at Y 592; a bar of 80 and a restart
			// button of 100 give 264, which fits, so restart is stacked at 592−100−28=464.
			if ((_bonusBar != null) && ((_bonusBar.Height + 3 * TEXT_SCORE_SIZE + _restartButton.Height) > _exitButton.YPos))
			{
				_restartButton.SetPosition(_exitButton.XPos + _exitButton.Width + TEXT_SCORE_SIZE, _exitButton.YPos);
			}
			else
			{
				_restartButton.SetPosition(TEXT_SCORE_SIZE, _exitButton.YPos - _restartButton.Height - TEXT_SCORE_SIZE);
			}
		}
	}

	/// <summary>
	/// Right-aligns each number so that it ends at a fixed fraction of its counter's width; for
	/// example, counter X 900, width 200 and text width 40 give time X 900+124−40=984. The
	/// fractions and vertical offsets change with the score's digit count to match the smaller
	/// fonts.
	/// </summary>
	private void refreshPointsAndTimeTxtPos()
	{
		_timeLeft.SetPosition((int)(_licznikTime.XPos + 0.62 * _licznikTime.Width - _timeLeft.TextSize.x), (int)(_licznikTime.YPos + 0.31 * _licznikTime.Height));
		if (_gameManager.GameState.Score >= 10000)
		{
			_score.SetPosition((int)(_licznikScore.XPos + 0.68 * _licznikScore.Width - _score.TextSize.x), (int)(_licznikScore.YPos + 0.36 * _licznikScore.Height));
		}
		else
		{
			if (_gameManager.GameState.Score >= 1000)
			{
				_score.SetPosition((int)(_licznikScore.XPos + 0.62 * _licznikScore.Width - _score.TextSize.x), (int)(_licznikScore.YPos + 0.34 * _licznikScore.Height));
			}
			else
			{
				_score.SetPosition((int)(_licznikScore.XPos + 0.6 * _licznikScore.Width - _score.TextSize.x), (int)(_licznikScore.YPos + 0.31 * _licznikScore.Height));
			}
		}
	}

	public virtual void finishGame()
	{
		lock (_spritesManager)
		{
			_gameManager.forceGameOver();
		}
	}


	public virtual InternalGameManager get_gameManager()
	{
		return _gameManager;
	}

	/// <summary>
	/// Advances the game clock: every 14th tick calls onSecondChange, and every 4th tick checks for
	/// game over or refreshes the counters. For example, ticks 14 and 28 advance the second, and
	/// ticks 4, 8 and 12 do the check. While a frame or dialog is open, the tick counter is frozen
	/// and only the display is refreshed.
	/// </summary>
	private void handleGameTime() //sekunda!
	{
		if ((_frame == null) && (!_exitMode))
		{
			lock (_spritesManager)
			{
				if ((++_timerTicks) % 14 == 0)
				{
					_gameManager.onSecondChange();
				}
				if (_timerTicks % 4 == 0)
				{
					if (_gameManager.Status != InternalGameManager.gameStatus.Playing && !_gameManager.PlayingFinishAnimation)
					{
						GameOver();
					}
					if (_gameManager.Status == InternalGameManager.gameStatus.Playing)
					{
						refreshTimeScore();
					}
				}
			}
		}
		else
		{
			refreshTimeScore();
		}
	}

	/// <summary>
	/// Applies at most one pending step, with deltas moveLD (0,-1), movePD (1,0), moveLG (-1,0) and
	/// movePG (0,1). It then clears the move, so one key press yields exactly one step. The
	/// counters are refreshed only when score or time differs from the last shown values.
	/// </summary>
	public virtual void handleGameMovement() //jeden krok!
	{
		if (_gameMovement == GameMovement.moveLD)
		{
			lock (_spritesManager)
			{
				_gameManager.onMove(0, -1);
			}
		}
		if (_gameMovement == GameMovement.movePD)
		{
			lock (_spritesManager)
			{
				_gameManager.onMove(1, 0);
			}
		}
		if (_gameMovement == GameMovement.moveLG)
		{
			lock (_spritesManager)
			{
				_gameManager.onMove(-1, 0);
			}
		}
		if (_gameMovement == GameMovement.movePG)
		{
			lock (_spritesManager)
			{
				_gameManager.onMove(0, 1);
			}
		}
		_gameMovement = GameMovement.noMove;

		if ((_lastScore != _gameManager.GameState.Score) || (_lastTime != _gameManager.GameState.TimeLeft))
		{
			refreshTimeScore();
		}
	}

	/// <summary>
	/// Only section 1 is acted on; it drives the game clock.
	/// </summary>
	public virtual void handleGameChanges(int section)
	{
		if (section == 1)
		{
			handleGameTime();
		}
	}

	public virtual void adjustBoardDeltas()
	{
		lock (_spritesManager)
		{
			_gameManager.AdjustBoardDeltas(Screen.width, Screen.height, false);
		}
	}


	/// <summary>
	/// Attaches the top-level exit and restart handlers; set3DMode calls it each time, replacing
	/// the previous handlers.
	/// </summary>
	public virtual void spriteEvents()
	{
		_exitButton.set_onClick(new ExitButtonClickEvent(this));
		_restartButton.set_onClick(new RestartButtonClickEvent(this));

	}

	/// <summary>
	/// Switches the sprite templates and the game manager to the given mode, then recentres the
	/// view on the robot and redoes the layout and click handlers so that they match it.
	/// </summary>
	protected internal virtual void set3DMode(bool b)
	{
		lock (_spritesManager)
		{
			_spritesTemplates.Set2d3dMode(b);
			_gameManager.set3DMode(b);
			_gameManager.CenterScreenOnRobot(Screen.width, Screen.height);
			RefreshGUIAndBoard();
			spriteEvents();

		}
	}

	private void loadBackground()
	{
	}

	/// <summary>
	/// Highlights whichever visible confirmation button is under the pointer; all others are reset
	/// to full opacity, 255.
	/// </summary>
	public override void onMouseOver(int x, int y)
	{
		if (_exitSureBtn.Visible && _exitSureBtn.contains(x, y))
		{
			_exitSureBtn.Alpha = MainConsts.HIGHLIGHTED_GUI_ALPHA;
		}
		else
		{
			_exitSureBtn.Alpha = 255;
		}

		if (_restartSureBtn.Visible && _restartSureBtn.contains(x, y))
		{
			_restartSureBtn.Alpha = MainConsts.HIGHLIGHTED_GUI_ALPHA;
		}
		else
		{
			_restartSureBtn.Alpha = 255;
		}
		if (_backSureBtn.Visible && _backSureBtn.contains(x, y))
		{
			_backSureBtn.Alpha = MainConsts.HIGHLIGHTED_GUI_ALPHA;
		}
		else
		{
			_backSureBtn.Alpha = 255;
		}


	}


	/// <summary>
	/// The exit and restart buttons open their dialogs only during play and when no instruction
	/// frame is showing.
	/// </summary>
	private class ExitButtonClickEvent : Sprite.ClickEvent
	{
		private readonly GameDialogPage outerInstance;

		public ExitButtonClickEvent(GameDialogPage outerInstance)
		{
			this.outerInstance = outerInstance;
		}


		public  void onClick(Sprite aSprite)
		{
			if (outerInstance._gameManager.Status == InternalGameManager.gameStatus.Playing && (outerInstance._frame == null))
			{
				outerInstance.exitPressed();
			}
		}
	}
private class BackSureClickEvent : Sprite.ClickEvent
	{
		private readonly GameDialogPage outerInstance;

		public BackSureClickEvent(GameDialogPage outerInstance)
		{
			this.outerInstance = outerInstance;
		}


		public  void onClick(Sprite aSprite)
		{
			outerInstance.backBtnPressed();
		}
	}

	private class ExitSureClickEvent : Sprite.ClickEvent
	{
		private readonly GameDialogPage outerInstance;

		public ExitSureClickEvent(GameDialogPage outerInstance)
		{
			this.outerInstance = outerInstance;
		}


		public  void onClick(Sprite aSprite)
		{
			outerInstance.exitBtnPressed();
		}
	}

	private class RestartSureClickEvent : Sprite.ClickEvent
	{
		private readonly GameDialogPage outerInstance;

		public RestartSureClickEvent(GameDialogPage outerInstance)
		{
			this.outerInstance = outerInstance;
		}


		public  void onClick(Sprite aSprite)
		{
			outerInstance.restartBtnPressed();
		}
	}


	private class RestartButtonClickEvent : Sprite.ClickEvent
	{
		private readonly GameDialogPage outerInstance;

		public RestartButtonClickEvent(GameDialogPage outerInstance)
		{
			this.outerInstance = outerInstance;
		}


		public  void onClick(Sprite aSprite)
		{
			if (outerInstance._gameManager.Status == InternalGameManager.gameStatus.Playing && (outerInstance._frame == null))
			{
				outerInstance.restartPressed();
			}
		}
	}
	}

}
