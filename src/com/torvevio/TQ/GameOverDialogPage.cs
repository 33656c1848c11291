/*
 * Shows the end-of-room screen from the shared EndGameStatus.Obj: it picks texts and a red or
 * green background by end status, then for a finished room counts the score up in visible steps
 * before offering buttons. refreshContent lays out every sprite through the sprites manager and
 * either starts the count-up or, for any other status, adds retry and return buttons at once. Each
 * timerTick call first adds time points and then subtracts step points in chunks on
 * EndGameStatus.Obj._finalScore. When the steps phase ends, it shows the best score, records stars
 * and achievements and adds the buttons. A resize removes all sprites and rebuilds the page, and
 * _runAgain keeps saved awards from being granted a second time. The nested click handlers send
 * button presses to the parent GameManager's _eventClick callback.
 */
using System;
using System.Xml;
using UnityEngine;
using com.torvevio.gameUtils;
using com.torvevio.TQ.engine;
using Object = UnityEngine.Object;
using Math = System.Math;

namespace com.torvevio.TQ
{
	public class GameOverDialogPage : DialogPage
	{
		public GameOverDialogPage(MonoBehaviour aParentActivity, SpritesManager aGSP, int aWidth, int aHeight) : base(aParentActivity, aGSP, aWidth, aHeight)
		{
		}
		public static double ROOMCOST = 1.2;
		/// <summary>
		/// Static, so every instance shares the value that the latest Init computed.
		/// </summary>
		public static int FONT_SIZE;
		/// <summary>
		/// Each count-up phase moves total/15 units per tick, at least 1, and the last tick takes
		/// the remainder. For example, 100 seconds moves 6 per tick: 16 ticks reach 96 and a 17th
		/// adds 4.
		/// </summary>
		public static int TIME_COUNTING_CHUNKS = 15;
		public static int STEPS_COUNTING_CHUNKS = 15;

		/// <summary>
		/// Phase flags for the count-up. The time phase hands over to the steps phase, so both are
		/// never true at once, and both false means no count-up is running.
		/// </summary>
		private bool _countingTime;
		private bool _countingSteps;

		/// <summary>
		/// Units added per tick. Each is cut down to the remainder on the final tick of its phase.
		/// </summary>
		private int _timechunk;
		private int _stepschunk;

		/// <summary>
		/// Running totals shown on screen. Each phase ends when its total equals
		/// EndGameStatus.Obj._time or _steps.
		/// </summary>
		private int _currentStepsCnt;
		private int _currentTimeCnt;

		/// <summary>
		/// Created on the first refresh, after which only their text changes. Init nulls them so a
		/// rebuild creates new ones.
		/// </summary>
		private SpriteText _stepsSprite;
		private SpriteText _scoreSprite;

		/// <summary>
		/// Layout unit: text rows sit at LINE_START + LINE_MOVE*n. Rows run from -1 (title) through
		/// 2-8 (score, time/steps, bonuses, overall, best, EXP) to 9-14 (again, next room, info,
		/// back, store text).
		/// </summary>
		private int LINE_MOVE;
		private int LINE_START;
		private int TEXT_LEFT;

		private SpriteNotAnimated _backgroundSpr;
		private SpriteNotAnimated _topSpr;
		private SpriteNotAnimated _bottomSpr;
		/// <summary>
		/// Counter panel image and the two rotated text lines drawn on it.
		/// </summary>
		private SpriteNotAnimated _licznikSpr;
		private SpriteNotAnimated _fakeSteamSpr;
		private SpritePathText _licznikTxtSpr;
		private SpritePathText _licznikTxtSpr2;

		/// <summary>
		/// Null until created. onMouseOver skips the ones that are still null.
		/// </summary>
		private Sprite againBtn, nextRoomBtn, backBtn;
		/// <summary>
		/// False after loadData, so the first build grants achievements and saves the best score.
		/// onSizeChanged sets it to true if the page was already complete or was not counting; from
		/// then on, rebuilds skip those writes.
		/// </summary>
		private bool _runAgain;
		private Font _theFont;
		/// <summary>
		/// Set true by Init and for Finished, and false for the three failure statuses.
		/// loadBackground picks its image from the status itself, not from this flag.
		/// </summary>
		internal bool _useGreenBack;
		private SpriteTemplatesHolder _spriteHolder;
		
		/// <summary>
		/// _runAgain is cleared before Init so this first build counts for awards. The font must be
		/// set before refreshContent creates text sprites.
		/// </summary>
		public override void loadData()
		{
			_runAgain = false;
			Init();
			_theFont = ((GameManager)_parent).getGUIManager().getMainFont();
		}

		/// <summary>
		/// Resets the count-up and lays out rows from the window size. At height 600, LINE_MOVE is
		/// 24, LINE_START is 138 and FONT_SIZE is 17; at height 350 they are 14, 80 and 10+2=12.
		/// </summary>
		private void Init()
		{
			_countingSteps = false;
			_countingTime = false;
			_timechunk = 0;
			_stepschunk = 0;
			_currentStepsCnt = 0;
			_currentTimeCnt = 0;

			// unloadGraphics has already removed the old sprites from the manager, so clearing
			// these references makes the loaders below build fresh ones.
			_stepsSprite = null;
			_scoreSprite = null;

			_backgroundSpr = null;
			_bottomSpr = null;
			_topSpr = null;
			_licznikSpr = null;
			_licznikTxtSpr = null;
			_licznikTxtSpr2 = null;
			_useGreenBack = true;
	
			LINE_MOVE = (int)(WINDOW_HEIGHT * 0.04);
			LINE_START = (int) (WINDOW_HEIGHT * 0.23);
			FONT_SIZE = (int)(WINDOW_HEIGHT * 0.029);
			if (WINDOW_HEIGHT < 400)
			{
				FONT_SIZE += 2;
			}
			TEXT_LEFT = (int)(WINDOW_WIDTH * 0.02);
			_spriteHolder = SpriteTemplatesHolder.getObj(null, _parent);
		}

		/// <summary>
		/// The order matters: sprites are unregistered, Init clears the references, and
		/// refreshContent rebuilds at the new size. For a finished room, this also restarts the
		/// score count-up from zero.
		/// </summary>
		public override void onSizeChanged(int w, int h, int oldw, int oldh)
		{
			base.onSizeChanged(w, h, oldw, oldh);
			unloadGraphics();
			// The best score and level achievements come when a count-up ends, so a count-up cut
			// short here leaves them to the new one.
			bool runAgain = _runAgain || !(_countingTime || _countingSteps);
			Init();
			// Marks the rebuild as a re-run, so the guarded steps below skip what the first build
			// awarded. A resize therefore never awards the same result twice.
			_runAgain = true;
			refreshContent();
			_runAgain = runAgain;
		}

		public override void refreshContent()
		{
			string messageTitle = string.Empty;
			string msgdiff = string.Empty;
			string message = string.Empty;
			string titleMessage = string.Empty;
            // Zeroed on every build, because refreshScoreMsg and timerTick add to it rather than
            // set it.
            EndGameStatus.Obj._finalScore = 0;
			// The four status checks are independent. If none matches, all texts stay empty and
			// the page still gets the retry and return buttons below.
			if (EndGameStatus.Obj._endStatus == InternalGameManager.gameStatus.OutOfTime)
			{
				messageTitle = AndroidStringsReader.GetString("gameOverTime1");
				msgdiff = AndroidStringsReader.GetString("gameOverTime2");
				titleMessage = AndroidStringsReader.GetString("failureString");
				_useGreenBack = false;
				message = msgdiff;
			}
			if (EndGameStatus.Obj._endStatus == InternalGameManager.gameStatus.Finished)
			{
				messageTitle = AndroidStringsReader.GetString("gameOverSucces1");
				// The title line gets the room name, while the counter panel line (message) gets
				// the same text without it.
				msgdiff = EndGameStatus.Obj._roomName + " " + AndroidStringsReader.GetString("gameOverSucces2");
				titleMessage = AndroidStringsReader.GetString("successString");
				message = AndroidStringsReader.GetString("gameOverSucces2");
				_useGreenBack = true;
				if (!_runAgain)
				{					
					PlayerStats.getObj().ChangeAchievement("achievement_victory", 1);
				}
			}
			if (EndGameStatus.Obj._endStatus == InternalGameManager.gameStatus.DestroyedByFire)
			{
				messageTitle = AndroidStringsReader.GetString("gameOverFire1");
				msgdiff = AndroidStringsReader.GetString("gameOverFire2");
				titleMessage = AndroidStringsReader.GetString("failureString");
				_useGreenBack = false;
				message = msgdiff;
			}
			if (EndGameStatus.Obj._endStatus == InternalGameManager.gameStatus.DestroyedByWater)
			{
				messageTitle = AndroidStringsReader.GetString("gameOverWater1");
				msgdiff = AndroidStringsReader.GetString("gameOverWater2");
				titleMessage = AndroidStringsReader.GetString("failureString");
				_useGreenBack = false;
				message = msgdiff;
			}

			loadBackground();
			// The status word sits one row above LINE_START at 1.3× the font size, and the longer
			// message sits on LINE_START at 1.5×. Both use half the normal left margin.
			AddTitleSprite(titleMessage, TEXT_LEFT/2, LINE_START - LINE_MOVE, (int)(FONT_SIZE*1.3));
			AddTitleSprite(messageTitle + " " + msgdiff, TEXT_LEFT/2, LINE_START, (int)(FONT_SIZE * 1.5));

            // The counter panel shows messageTitle on its upper line and message on its lower
            // line. The first argument is not drawn there.
            loadStaticSprites(titleMessage, messageTitle, message);

            if (EndGameStatus.Obj._endStatus == InternalGameManager.gameStatus.Finished)
            {
                CreateSuccessMessages();
            }
            else
            {
                CreateAgainReturnButtons();
            }
		}

		/// <summary>
		/// Advances the count-up by one chunk per call. Each time unit adds PointsForOneSecond and
		/// each step subtracts PointsForOneStep, and the on-screen totals are redrawn after every
		/// change.
		/// </summary>
		public void timerTick()
		{
			if (_countingTime)
			{
				// Clamps the last chunk so the count lands exactly on the total instead of
				// overshooting it.
				if (EndGameStatus.Obj._time - _currentTimeCnt < _timechunk)
				{
					_timechunk = EndGameStatus.Obj._time - _currentTimeCnt;
				}
				_currentTimeCnt += _timechunk;
                EndGameStatus.Obj._finalScore += (_timechunk * EndGameStatus.Obj.PointsForOneSecond);
				refreshTimeStepsMsg();
				refreshOverallMsg();
				// The steps block below is a separate if, so the tick that ends the time phase
				// also applies the first step chunk.
				if (EndGameStatus.Obj._time == _currentTimeCnt)
				{
					_countingTime = false;
					_countingSteps = true;
					// For example, 40 steps gives 2 per tick, and 7 steps gives 0, which is raised
					// to 1.
					_stepschunk = EndGameStatus.Obj._steps / STEPS_COUNTING_CHUNKS;
					if (_stepschunk == 0)
					{
						_stepschunk = 1;
					}
				}
			}
			if (_countingSteps)
			{
				if (EndGameStatus.Obj._steps - _currentStepsCnt < _stepschunk)
				{
					_stepschunk = EndGameStatus.Obj._steps - _currentStepsCnt;
				}
				_currentStepsCnt += _stepschunk;
                EndGameStatus.Obj._finalScore -= (_stepschunk * EndGameStatus.Obj.PointsForOneStep);
				refreshTimeStepsMsg();
				refreshOverallMsg();
				// The best-score check runs only here, after the last subtraction, so it compares
				// the final value. The buttons appear only once the count-up has ended.
				if (EndGameStatus.Obj._steps == _currentStepsCnt)
				{
					_countingSteps = false;
					refreshBestScoreMsg();
					finishRoom();
					if (((GameManager)_parent).getLevelIndex() != -1)
					{
						createNextRoomButton();
					}
					CreateAgainReturnButtons();
				}
			}
		}

		/// <summary>
		/// Prepares the count-up for a finished room: it shows the starting lines at zero time and
		/// zero steps, then turns on the time phase that timerTick advances.
		/// </summary>
		private void CreateSuccessMessages()
		{
			_currentStepsCnt = 0;
			_currentTimeCnt = 0;
			// Adds the room score and room bonus to _finalScore, so it must run once per build,
			// after refreshContent has zeroed the score.
			refreshScoreMsg();
			refreshTimeStepsMsg();
			refreshOverallMsg();
			refreshBonusesMsg();
            // Runs after the overall line is drawn. Any change it makes to the score shows up on
            // the next timerTick redraw.
            EndGameStatus.Obj.countBonuses();
			_countingTime = true;
			_timechunk = EndGameStatus.Obj._time / TIME_COUNTING_CHUNKS;
			if (_timechunk == 0)
			{
				_timechunk = 1;
			}
		}

		private void loadBackground()
		{
			lock (_spritesManager)
			{
				string backName = "backred";
				if (EndGameStatus.Obj._endStatus == InternalGameManager.gameStatus.Finished)
				{
					backName = "backgreen";
				}
				_backgroundSpr = new SpriteNotAnimated(_spriteHolder.GetTemplateByID(backName));
				// Placed at index 0 in the manager, then stretched to the full window.
				_spritesManager.registerSpriteAtIndex(_backgroundSpr, 0, true);
				_backgroundSpr.rescale(WINDOW_WIDTH, WINDOW_HEIGHT);
			}
		}

		/// <summary>
		/// The top strip, bottom strip and counter panel are all null after Init, so they are built
		/// together. The scale from the top strip is reused for the other two.
		/// </summary>
		private void loadStaticSprites(string gameOverTitle, string gameOverMessage1, string gameOverMessage2)
		{
			lock (_spritesManager)
			{
				float scale = 100f;
				if (_topSpr == null)
				{
					_topSpr = new SpriteNotAnimated(_spriteHolder.GetTemplateByID("topw"));
					// Ratio of screen width to the top strip's width. For example, a 640-wide
					// strip on a 1280 screen gives 2.0, so a Scale of 50 becomes 100.
					scale = 1.0f*Screen.width/_topSpr.Width;
					_topSpr.Scale = (int) Math.Ceiling(_topSpr.Scale*scale);
					_topSpr.SetPosition(0, 0);
					_spritesManager.registerSprite(_topSpr, false, false);
				}
				if (_bottomSpr == null)
				{
					_bottomSpr = new SpriteNotAnimated(_spriteHolder.GetTemplateByID("bottomw"));
					_bottomSpr.Scale = (int) Math.Ceiling(_bottomSpr.Scale*scale);
					_bottomSpr.SetPosition(0, WINDOW_HEIGHT - _bottomSpr.Height);
					_spritesManager.registerSprite(_bottomSpr, false, false);
				}
				if (_licznikSpr == null)
				{
					_licznikSpr = new SpriteNotAnimated(_spriteHolder.GetTemplateByID("gameoverlicznik"));
					_licznikSpr.Scale = (int)Math.Ceiling(_licznikSpr.Scale * scale);
					// Right edge at 95% of the window width, at the top of the window.
					_licznikSpr.SetPosition((int)(0.95 * WINDOW_WIDTH) - _licznikSpr.Width, 0);

					_licznikTxtSpr = new SpritePathText();
					// The text size is 6% of the panel width. Lines are offset 15% from the
					// panel's left edge and at 49% and 79% of its height, tilted -6.
					_licznikTxtSpr.setParams(new Color(1f, 0.788f, 0.0549f), _theFont, (int)(_licznikSpr.Width * 0.06));
					_licznikTxtSpr.Text =  gameOverMessage1;
					_licznikTxtSpr.SetPosition(_licznikSpr.XPos + (int)(_licznikSpr.Width * 0.15), _licznikSpr.YPos + (int)(_licznikSpr.Height * 0.49));
					_licznikTxtSpr.setAngle(-6);

					_licznikTxtSpr2 = new SpritePathText();
					_licznikTxtSpr2.setParams(Color.black, _theFont, (int)(_licznikSpr.Width * 0.06));
					_licznikTxtSpr2.Text = gameOverMessage2;
					_licznikTxtSpr2.SetPosition(_licznikSpr.XPos + (int)(_licznikSpr.Width * 0.15), _licznikSpr.YPos + (int)(_licznikSpr.Height * 0.79));
					_licznikTxtSpr2.setAngle(-6);

					_spritesManager.registerSprite(_licznikSpr, false, false);
					_spritesManager.registerSprite(_licznikTxtSpr, false, false);
					_spritesManager.registerSprite(_licznikTxtSpr2, false, false);
				}
			}
		}

		/// <summary>
		/// Shows the best-score line on row 7 and, for rooms that are not external, the EXP line on
		/// row 8. Only a strictly higher score counts as a new best; a tie shows the old best.
		/// </summary>
		protected internal virtual void refreshBestScoreMsg()
		{
			string roomfile = EndGameStatus.Obj._roomFile;
			int beatenresult = PlayerStats.getObj().getBestScore(roomfile);
			int diff = 0;
			string currString = string.Empty;
            XmlNode node = LevelManager.getInstance().GetRoomNodeByFileName(EndGameStatus.Obj._roomFile, ((GameManager)_parent).getLevelIndex());
            bool external = LevelManager.getInstance().isRoomExternal(node);
			Color msgColor = Color.white;
			if (external)
			{
				currString = AndroidStringsReader.GetString("gameOverExternalBest");
			}
			else if (beatenresult >= EndGameStatus.Obj._finalScore)
			{
				currString = AndroidStringsReader.GetString("gameOverNoBest") + ": " + beatenresult;
			}
			else
			{
                SoundEffectsManager.getObj().playSound(SoundEffectsManager.SUKCES2);
				currString = AndroidStringsReader.GetString("gameOverBest") + ":" + beatenresult;
                // The improvement over the old best, for example 650 - 500 = 150. It stays 0 in
                // the other branches.
                diff = EndGameStatus.Obj._finalScore - beatenresult;
				msgColor = Color.red;
				if (!_runAgain)
				{
					PlayerStats.getObj().setBestScore(roomfile, EndGameStatus.Obj._finalScore);
				}
			}

			AddMsgSpriteColor(currString, TEXT_LEFT, LINE_START + LINE_MOVE*7, msgColor);
			if (!external)
			{
				// The format receives the player's current EXP and the improvement.
				AddMsgSprite(string.Format(AndroidStringsReader.GetString("gameOverEXPAfter"), PlayerStats.getObj().PlayersEXP, diff), TEXT_LEFT, LINE_START + LINE_MOVE*8);
			}
		}

		/// <summary>
		/// Runs only when the level index is not -1. The star count saved for the room can only go
		/// up, so this part needs no re-run guard.
		/// </summary>
		private void finishRoom()
		{
			int levelindex = ((GameManager)_parent).getLevelIndex();
			if (levelindex != -1)
			{
				LevelManager lvlManager = LevelManager.getInstance();
				string file = EndGameStatus.Obj._roomFile;
                XmlNode node = lvlManager.GetRoomNodeByFileName(file, levelindex);
                int stars = EndGameStatus.Obj.getStarForRoom(node);
				if (PlayerStats.getObj().getRoomOpen(file) < stars)
				{
					PlayerStats.getObj().setRoomOpen(file, stars);
				}
				if (!_runAgain)
				{
					bool allsolved = true;
					// The loop stops at the first room that is not finished.
					for (int i = 0; i < lvlManager.getRoomsCount(levelindex) && allsolved; i++)
					{
						XmlNode roomNode = lvlManager.GetRoomNode(levelindex, i);
						if (!PlayerStats.getObj().isRoomFinished(roomNode))
						{
							allsolved = false;
						}
					}
					if (allsolved)
					{
						PlayerStats.getObj().ChangeAchievement("achievement_zaawansowany_robot", 1);
					}
					// The level's "final" attribute must be exactly "true" (a case-sensitive
					// comparison).
					if (allsolved && lvlManager.getLevelNode(levelindex).Attributes["final"] != null && lvlManager.getLevelNode(levelindex).Attributes["final"].Value.CompareTo("true") == 0)
					{
						PlayerStats.getObj().ChangeAchievement("achievement_robot_finalowy", 1);
					}
				}
			}
		}

		/// <summary>
		/// Builds a space-separated list of the earned bonus labels. Each of the first five flags
		/// also grants an achievement on the first build.
		/// </summary>
		private void refreshBonusesMsg()
		{
			string curr = string.Empty;
			if (EndGameStatus.Obj._allBoxes)
			{
				if (!_runAgain)
				{
					PlayerStats.getObj().ChangeAchievement("achievement_robot_demolka", 1);
				}
				curr = curr + " " + AndroidStringsReader.GetString("gameOverBonusesBoxes");
			}
			if (EndGameStatus.Obj._allBonuses)
			{
				if (!_runAgain)
				{
					PlayerStats.getObj().ChangeAchievement("achievement_perfekcjonista", 1);
				}
				curr = curr + " " + AndroidStringsReader.GetString("gameOverBonusesBonuses");
			}
			if (EndGameStatus.Obj._noFire)
			{
				if (!_runAgain)
				{
					PlayerStats.getObj().ChangeAchievement("achievement_zimnoreki", 1);
				}
				curr = curr + " " + AndroidStringsReader.GetString("gameOverBonusesNoFire");
			}
			if (EndGameStatus.Obj._noUndo)
			{
				if (!_runAgain)
				{
					PlayerStats.getObj().ChangeAchievement("achievement_nieugiety", 1);
				}
				curr = curr + " " + AndroidStringsReader.GetString("gameOverBonusesNoUndo");
			}
			if (EndGameStatus.Obj._timeLess50)
			{
				if (!_runAgain)
				{
					PlayerStats.getObj().ChangeAchievement("achievement_blyskawica", 1);
				}
				curr = curr + " " + AndroidStringsReader.GetString("gameOverBonusesTime50");
			}
            // This flag only adds its label; no achievement is tied to it here.
            if (EndGameStatus.Obj._timeLess25)
			{
				curr = curr + " " + AndroidStringsReader.GetString("gameOverBonusesTime25");
			}
			// With no bonuses at all, the list shows the "none" string instead.
			if (curr == string.Empty)
			{
				curr = " " + AndroidStringsReader.GetString("none");
			}
			SpriteText spr = AddMsgSprite(AndroidStringsReader.GetString("gameOverBonusesMsg"), TEXT_LEFT, LINE_START + LINE_MOVE*4);
			// Overrides the line height of FONT_SIZE+4 set by AddMsgSpriteInternal.
			spr.set_LineHeight((int)(WINDOW_WIDTH*0.5));
			SpriteText bonusesTxt = AddMsgSprite(curr, TEXT_LEFT, LINE_START + LINE_MOVE*5);
			bonusesTxt.set_LineHeight((int)(WINDOW_WIDTH*0.5));
		}

		private void refreshTimeStepsMsg()
		{
			if (_stepsSprite == null)
			{
				_stepsSprite = AddMsgSprite(AndroidStringsReader.GetString("gameOverTimeMsg") + ": " + _currentTimeCnt + " " + AndroidStringsReader.GetString("gameOverStepsMsg") + ": " + _currentStepsCnt, TEXT_LEFT, LINE_START + LINE_MOVE*3);
			}
			else
			{
				_stepsSprite.Text = AndroidStringsReader.GetString("gameOverTimeMsg") + ": " + _currentTimeCnt + " " + AndroidStringsReader.GetString("gameOverStepsMsg") + ": " + _currentStepsCnt;
			}
			// Also redraws the overall line, so callers always see both lines in step.
			refreshOverallMsg();
		}

		private void refreshOverallMsg()
		{
			if (_scoreSprite == null)
			{
                _scoreSprite = AddMsgSpriteColor(AndroidStringsReader.GetString("gameOverOverAll") + ": " + EndGameStatus.Obj._finalScore, TEXT_LEFT, LINE_START + LINE_MOVE * 6, Color.black);
			}
			else
			{
                _scoreSprite.Text = AndroidStringsReader.GetString("gameOverOverAll") + ": " + EndGameStatus.Obj._finalScore;
			}
		}

		/// <summary>
		/// Adds the room score and the room's "mrb" bonus to _finalScore and shows both on row 2.
		/// For example, a score of 300 with mrb 200 starts the count-up at 500.
		/// </summary>
		private void refreshScoreMsg()
		{
            EndGameStatus.Obj._finalScore += EndGameStatus.Obj._score;
            XmlNode node = LevelManager.getInstance().GetRoomNodeByFileName(EndGameStatus.Obj._roomFile, ((GameManager)_parent).getLevelIndex());
			int mrb = 0;
			if (node != null)
			{
				// A missing or non-numeric "mrb" attribute throws here and is treated as 0.
				try
				{
					if (node != null)
					{
						mrb = Convert.ToInt32(node.Attributes["mrb"].Value);
					}
				}
				catch (Exception)
				{
					mrb = 0;
				}
			}
            EndGameStatus.Obj._finalScore += mrb;
			AddMsgSprite(AndroidStringsReader.GetString("gameOverScoreMsg") + ": " + EndGameStatus.Obj._score + " " + AndroidStringsReader.GetString("gameOverScoreRoomMsg") + ": " + mrb, TEXT_LEFT, LINE_START + LINE_MOVE*2);
		}

        /// <summary>
        /// Set by createNextRoomButton and read by NextRoomClickEvent at click time.
        /// </summary>
        XmlNode nextRoom;

		private void createNextRoomButton()
		{
            // If no room is left, the page shows an info line and, in Steam builds, a store line
            // whose text depends on MainConsts.FREEVER.
            nextRoom = LevelManager.getInstance().FindClosedRoom(EndGameStatus.Obj._roomFile);
			if (nextRoom == null)
			{
                createAdditionalInfo(AndroidStringsReader.GetString("gameOverNoMoreRooms"));
                if (MainConsts.STEAM)
                {
                    if (MainConsts.FREEVER)
                    {
                        createSteamInfo(AndroidStringsReader.GetString("steamBuy"));
                    }
                    else
                    {
                        createSteamInfo(AndroidStringsReader.GetString("steamReview"));
                    }
                }
			}
			else
			{
				int neededExp = 0;
				try
				{
					// The cost is ROOMCOST times the next room's "mrb". Math.Round rounds halves
					// to even, so 2.5 gives 2. A missing or bad attribute makes the cost 0.
					neededExp = (int) Math.Round(LevelManager.ROOMCOST*Convert.ToInt32(nextRoom.Attributes["mrb"].Value));
				}
				catch (Exception)
				{
					neededExp = 0;
				}
				// Without enough EXP, the page shows the required cost as text instead of the
				// button.
				if (PlayerStats.getObj().PlayersEXP < neededExp)
				{
					createAdditionalInfo(string.Format(AndroidStringsReader.GetString("gameOverNotEnoughExp"), neededExp));
				}
				else
				{
					SpriteTemplate template = _spriteHolder.GetTemplateByID("button");
					nextRoomBtn = new SpriteNotAnimated(template);
					// Scales the button to about 40% of the screen width. For example, Scale 100
					// and Width 200 on a 1000-wide screen gives ceil(100·0.4·1000/200) = 200.
					nextRoomBtn.Scale = (int) Math.Ceiling(nextRoomBtn.Scale*0.4f*Screen.width/nextRoomBtn.Width);
					nextRoomBtn.SetPosition((int) (WINDOW_WIDTH*0.525), LINE_START + LINE_MOVE*11);
					_spritesManager.registerSprite(nextRoomBtn, false, false);
					// The label shows the room name and its cost, placed near the button's lower
					// edge.
					AddMsgSpriteInternal(string.Format(AndroidStringsReader.GetString("gameOverGoToNextRoom"), LevelManager.GetRoomName(nextRoom), neededExp), nextRoomBtn.XPos + (int) (nextRoomBtn.Width*0.12), nextRoomBtn.YPos + (int) (nextRoomBtn.Height*0.99), Color.black, -5, (int) (nextRoomBtn.Height*0.17));
					// The handler gets the cost and takes it when clicked.
					nextRoomBtn.onClick = new NextRoomClickEvent(this, neededExp);
				}
			}
		}

		/// <summary>
		/// Failed rooms get these buttons at once, and finished rooms get them when the count-up
		/// ends. Retry sits on row 9 and return on row 13, both about 40% of the screen wide.
		/// </summary>
		private void CreateAgainReturnButtons()
		{
			SpriteTemplate template = _spriteHolder.GetTemplateByID("button");
			backBtn = new SpriteNotAnimated(template);
			backBtn.Scale = (int) Math.Ceiling(backBtn.Scale*0.4f*Screen.width/backBtn.Width);
			backBtn.SetPosition((int) (WINDOW_WIDTH*0.04), LINE_START + LINE_MOVE*13);
			_spritesManager.registerSprite(backBtn, false, false);
			AddMsgSpriteInternal(AndroidStringsReader.GetString("gameOverReturn"), backBtn.XPos + (int) (backBtn.Width*0.13), backBtn.YPos + (int) (backBtn.Height*0.54), Color.black, -5, (int) (backBtn.Height*0.17));
			backBtn.onClick = new BackClickEvent(this);
			template = _spriteHolder.GetTemplateByID("button2");
			againBtn = new SpriteNotAnimated(template);
			againBtn.Scale = (int) Math.Ceiling(againBtn.Scale*0.4f*Screen.width/againBtn.Width);
			againBtn.SetPosition((int) (WINDOW_WIDTH*0.02), LINE_START + LINE_MOVE*9);
			_spritesManager.registerSprite(againBtn, false, false);
			AddMsgSpriteInternal(AndroidStringsReader.GetString("gameOverAgain"), againBtn.XPos + (int)(againBtn.Width * 0.12), againBtn.YPos + (int)(againBtn.Height * 0.52), Color.black, -5, (int)(againBtn.Height * 0.17));

			againBtn.onClick = new AgainClickEvent(this);
		}

		/// <summary>
		/// Info text on row 12, starting at 45% of the width, next to the next-room slot.
		/// </summary>
		private void createAdditionalInfo(string text)
		{
			AddMsgSprite(text, (int) (WINDOW_WIDTH*0.45), LINE_START + LINE_MOVE*12);
		}

		/// <summary>
		/// Store text on row 14. Its click area is an unscaled sprite placed at the text's origin.
		/// </summary>
		private void createSteamInfo(string text) 
        {
			SpritePathText steamInfoTxt = AddMsgSprite(text, (int) (WINDOW_WIDTH*0.45), LINE_START + LINE_MOVE*14);
			// An invisible sprite over the text acts as the click area for the store link.
			_fakeSteamSpr = new SpriteNotAnimated(_spriteHolder.GetTemplateByID("empty"));
			_fakeSteamSpr.SetPosition(steamInfoTxt.XPos, steamInfoTxt.YPos);
			_spritesManager.registerSprite(_fakeSteamSpr, false, false);
			_fakeSteamSpr.onClick = new SteamLinkClickEvent(this);
		}

		/// <summary>
		/// Fires GAMEOVER_PLAY with the room's "file" attribute when the room is found in the
		/// current level, otherwise with the given name. Nothing happens if no callback is set.
		/// </summary>
		public virtual void startRoom(string roomFileName)
		{
            XmlNode roomnode = LevelManager.getInstance().GetRoomNodeByFileName(roomFileName, ((GameManager)_parent).getLevelIndex());
			if (roomnode != null)
			{
				string newFileName = roomnode.Attributes["file"].Value;
				if (((GameManager)_parent)._eventClick != null)
				{
					((GameManager)_parent)._eventClick(MainActivity.GAMEOVER_PLAY, newFileName);
				}
			}
			else if (((GameManager)_parent)._eventClick != null)
			{
				((GameManager)_parent)._eventClick(MainActivity.GAMEOVER_PLAY, roomFileName);
			}
		}

		/// <summary>
		/// White text at the default size and a -5 tilt.
		/// </summary>
		private SpritePathText AddMsgSprite(string text, int x, int y)
		{
			return AddMsgSpriteColor(text, x, y, Color.white);
		}

		private SpritePathText AddMsgSpriteColor(string text, int x, int y, Color clr)
		{
			return AddMsgSpriteInternal(text, x, y, clr, -5, FONT_SIZE);
		}

		/// <summary>
		/// The line height is always FONT_SIZE+4, whatever aFontSize is.
		/// </summary>
		private SpritePathText AddMsgSpriteInternal(string text, float x, float y, Color clr, float aAngle, int aFontSize)
		{
			SpritePathText spr = new SpritePathText();
			spr.setParams(clr, _theFont, aFontSize);
			spr.Text = text;
			spr.SetPosition(x, y);
			spr.set_LineHeight(FONT_SIZE + 4);
			spr.setAngle(aAngle);
			_spritesManager.registerSprite(spr, false, false);
			return spr;
		}
		
		/// <summary>
		/// Gold title text whose line height equals its own size.
		/// </summary>
		private SpritePathText AddTitleSprite(string text, int x, int y, int size)
		{
			SpritePathText spr = new SpritePathText();
			spr.setParams(new Color(1f, 0.788f, 0.0549f), _theFont, size);
			spr.Text = text;
			spr.SetPosition(x, y);
			spr.set_LineHeight(size);
			spr.setAngle(-5);
			_spritesManager.registerSprite(spr, false, false);
			return spr;
		}

		/// <summary>
		/// The fields still refer to the removed sprites. Init clears the text and panel fields
		/// before any rebuild.
		/// </summary>
		public override void unloadGraphics()
		{
			_spritesManager.unregisterAllSprites();
		}

		/// <summary>
		/// Each existing button is highlighted while the pointer is inside it and set fully opaque
		/// (255) otherwise.
		/// </summary>
		public override void onMouseOver(int x, int y)
		{
			if (againBtn != null)
			{
				if (againBtn.contains(x, y))
				{
					againBtn.Alpha = MainConsts.HIGHLIGHTED_GUI_ALPHA;
				}
				else
				{
					againBtn.Alpha = 255;
				}
			}
			if (nextRoomBtn != null)
			{
				if (nextRoomBtn.contains(x, y))
				{
					nextRoomBtn.Alpha = MainConsts.HIGHLIGHTED_GUI_ALPHA;
				}
				else
				{
					nextRoomBtn.Alpha = 255;
				}
			}
			if (backBtn != null)
			{
				if (backBtn.contains(x, y))
				{
					backBtn.Alpha = MainConsts.HIGHLIGHTED_GUI_ALPHA;
				}
				else
				{
					backBtn.Alpha = 255;
				}
			}
		}


        /// <summary>
        /// Holds the cost computed when the button was built, so the amount taken matches the
        /// label.
        /// </summary>
        private class NextRoomClickEvent : Sprite.ClickEvent
        {

            private readonly GameOverDialogPage outerInstance;

            private int neededExp;

            public NextRoomClickEvent(GameOverDialogPage outerInstance, int neededExp)
            {
                this.outerInstance = outerInstance;
                this.neededExp = neededExp;
            }

            /// <summary>
            /// Opening the room at 0 stars and taking the experience both happen before the room
            /// starts. The cost taken is the one the button shows.
            /// </summary>
            public void onClick(Sprite aSprite)
            {
                SoundEffectsManager.getObj().playSound(SoundEffectsManager.KROK02);
                // Reads nextRoom when clicked. The field is set before this handler is attached.
                string newFileName = outerInstance.nextRoom.Attributes["file"].Value;
                PlayerStats.getObj().setRoomOpen(newFileName, 0);
                PlayerStats.getObj().addEXP(-neededExp);
                outerInstance.startRoom(newFileName);
            }
        }

        private class BackClickEvent : Sprite.ClickEvent
        {

            private readonly GameOverDialogPage outerInstance;

            public BackClickEvent(GameOverDialogPage outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            public void onClick(Sprite aSprite)
            {
                SoundEffectsManager.getObj().playSound(SoundEffectsManager.KROK02);
                if (((GameManager)outerInstance._parent)._eventClick != null)
                {
                    // A level index of -1 sends EDITOR_START; any other index sends GAMEOVER_BACK.
                    // Both pass no room.
                    if (((GameManager)outerInstance._parent).getLevelIndex() == -1)
                    {
                        ((GameManager)outerInstance._parent)._eventClick(MainActivity.EDITOR_START, null);
                    }
                    else
                    {
                        ((GameManager)outerInstance._parent)._eventClick(MainActivity.GAMEOVER_BACK, null);
                    }
                }
            }
        }

        private class AgainClickEvent : Sprite.ClickEvent
        {

            private readonly GameOverDialogPage outerInstance;

            public AgainClickEvent(GameOverDialogPage outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            public void onClick(Sprite aSprite)
            {
                SoundEffectsManager.getObj().playSound(SoundEffectsManager.KROK02);
                // Restarts the room named in the end-game status through startRoom.
                outerInstance.startRoom(EndGameStatus.Obj._roomFile);
            }
        }

        private class SteamLinkClickEvent : Sprite.ClickEvent
        {
            private readonly GameOverDialogPage outerInstance;

            public SteamLinkClickEvent(GameOverDialogPage outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            public void onClick(Sprite aSprite)
            {
                // Checks MainConsts.STEAM again at click time, so the click does nothing in builds
                // without Steam.
                if ( MainConsts.STEAM )
                {
                    SteamFacade.OpenWWW();
                }                
            }
        }
	}
}
