/*
 * Runs one room of a grid puzzle: it turns move requests and bonus clicks into changes of the
 * GameState board, sprite effects, sounds and achievement counts, and decides when the room ends.
 * A move enters onMove, which checks the target cell and hands off to helpers for walking,
 * pushing, collecting, teleporting, bombs and lasers. Animated steps finish later in the nested
 * SpriteEffect.EffectEvent classes. After a change, RegisterGameStateObject stores the board
 * string in a 21-slot undo ring that the CofnRuch and BonusLoad bonuses read back.
 * registerBonusBar must be called before moves or bonus clicks, and onSecondChange drives the
 * clock and the idle reminder.
 */
using System.Collections.Generic;
using com.torvevio.gameUtils;

namespace com.torvevio.TQ.engine
{
	/// <summary>
	/// Owns one GameState and the flags that gate input. Moves are refused while _robotIsAnimated
	/// or _playingFinishAnimation is set, or before _nextMoveTime; the effect events clear these
	/// flags when their animations end.
	/// </summary>
	public class InternalGameManager
	{
		private GameState _gameState;
		/// <summary>
		/// Only Playing lets moves, bonus arming and board scrolling through; finishGame and
		/// forceGameOver set the other values.
		/// </summary>
		private gameStatus _currentStatus;
		/// <summary>
		/// Undo ring of board snapshots from GameState.StringContent, newest at index 0; a null
		/// slot is empty.
		/// </summary>
		private string[] _prevStates;
		/// <summary>
		/// The single snapshot taken by the BonusSave bonus; non-null means a BonusLoad is
		/// available.
		/// </summary>
		private string _bonusSaveState;
		private string _roomFile;

		/// <summary>
		/// Added to TimeLeft by a BonusZegar field; onSecondChange takes one from TimeLeft per
		/// call, so this buys 90 more calls before OutOfTime.
		/// </summary>
		public static int BONUSTIMEADD = 90;
		/// <summary>
		/// Size of the undo ring; once 21 snapshots are stored, the oldest one falls out when the
		/// next one is stored.
		/// </summary>
		private static int MAXUNDO = 21;

		/// <summary>
		/// Percent of BaseScore paid by a BonusMoneta, in integer division: BaseScore 40 pays 40 *
		/// 150 / 100 = 60 points, BaseScore 7 pays 1050 / 100 = 10.
		/// </summary>
		private static int BONUSMONETAFACTOR = 150;
		/// <summary>
		/// How many snapshots back the CofnRuch bonus tries to go, falling back to the oldest one
		/// present when fewer exist.
		/// </summary>
		private static int COFNRUCHBONUS = 3;
		/// <summary>
		/// Seconds without input before onSecondChange plays the reminder animation.
		/// </summary>
		private static int REMIND_TIME = 5;

		/// <summary>
		/// Armed by a BonusZnikacz click; the next accepted move blows up the target cell instead
		/// of moving. This flag and _firingFireBonus are never armed together, because each click
		/// checks the other flag.
		/// </summary>
		private bool _firingVanisherBonus;
		/// <summary>
		/// Armed by a BonusOgien click; the next accepted move sends a flame in that direction
		/// through fireBonus.
		/// </summary>
		private bool _firingFireBonus;

		/// <summary>
		/// Null until registerBonusBar is called, which must happen before onMove, onBonusClick or
		/// RefreshBonuses reach it.
		/// </summary>
		private BonusBar _bonusBar;

		private SpritesManager _spritesManager;
		private SpriteTemplatesHolder _spritesHolder;

		/// <summary>
		/// Set when a load or an undo bonus replaced the board; read and reset by
		/// GetUndoLoadStatusAndClear.
		/// </summary>
		private bool _undoLoadUsed;

		/// <summary>
		/// Effect end callbacks, created once in createEffectEvents and handed to effects;
		/// unRegisterEffectsWithEvent finds running effects by these same instances, so they must
		/// not be replaced while effects run.
		/// </summary>
		internal SpriteEffect.EffectEvent evTransformToPuste;
		internal SpriteEffect.EffectEvent evFireBallControl;
		internal SpriteEffect.EffectEvent evExplodeBomb;
		internal SpriteEffect.EffectEvent evTransformAfterMove;
		internal SpriteEffect.EffectEvent evEndFinishAnimation;
		internal SpriteEffect.EffectEvent evEndRemind;
		internal SpriteEffect.EffectEvent evExplodeDynamite;

		/// <summary>
		/// Counts taken by ResetEndGameStatus when the room starts, compared with the end state in
		/// FillEndGameStatus.
		/// </summary>
		public int _roomStartTime;
		public int _roomStartBoxes;
		public int _roomStartBonuses;
		public int _roomStartFireBonuses;
		public int _roomStartUndoBonuses;

		/// <summary>
		/// True while a step or reminder animation stands in for the robot; onMove refuses input
		/// until the matching end event clears it.
		/// </summary>
		private bool _robotIsAnimated;
		private SoundEffectsManager _soundManager;
		/// <summary>
		/// True from the start of an end animation until EndFinishAnimationEvent; it freezes moves,
		/// the clock and further finishGame calls.
		/// </summary>
		private bool _playingFinishAnimation;
		/// <summary>
		/// Time of the last input in Unix milliseconds, used to time the idle reminder.
		/// </summary>
		private long _lastActionTime;
		/// <summary>
		/// Animation sprites standing in for the robot, handed to the Room's board scrolling calls.
		/// </summary>
		private List<Sprite> _freeObjects;
		private string _roomName;
		/// <summary>
		/// Set when the player scrolls the board by hand; AdjustBoardDeltas then leaves the view
		/// alone until the next accepted move clears it.
		/// </summary>
		private bool _afterBoardMovement;

		/// <summary>
		/// Earliest Unix millisecond time at which onMove accepts input; setNextMoveDelay pushes it
		/// 250 ms ahead.
		/// </summary>
		public long _nextMoveTime;

		/// <summary>
		/// Builds the GameState from the room file. When its Room is null, the other fields keep
		/// their defaults and no effect events are created. The start sound plays when Get2d3dMode
		/// is true or the room is not external.
		/// </summary>
		public InternalGameManager(SpritesManager sprMan, SpriteTemplatesHolder aSprites, string roomFile, string roomName, bool isExternal, bool isWorkshop = false)
		{
			_gameState = new GameState(sprMan, aSprites, roomFile, isExternal, isWorkshop);
			if (_gameState.Room != null)
			{
				_afterBoardMovement = false;
				_roomName = roomName;
				_soundManager = SoundEffectsManager.getObj();
				_spritesHolder = aSprites;
				if (_spritesHolder.Get2d3dMode() || !isExternal)
				{
					_soundManager.playSound(SoundEffectsManager.START01);
				}

				// Needs Room, so it runs only inside this check; it also records the room's start
				// time and start counts.
				ResetEndGameStatus();

				_currentStatus = gameStatus.Playing;
				_prevStates = new string[MAXUNDO];
				_bonusSaveState = null;
				_firingFireBonus = false;
				_firingVanisherBonus = false;

				for (int i = 0; i < MAXUNDO; i++)
				{
					_prevStates[i] = null;
				}

				_bonusBar = null;

				_spritesManager = sprMan;

				_undoLoadUsed = false;

				_roomFile = roomFile;

				_robotIsAnimated = false;

				_freeObjects = new List<Sprite>();

				_playingFinishAnimation = false;
	
				// Starts the idle clock, so the first reminder comes REMIND_TIME seconds after the
				// room opens.
				_lastActionTime = DateTimeHelperClass.CurrentUnixTimeMillis();

				_nextMoveTime = 0;

				// Runs last; every animation path passes these event objects to its effects.
				createEffectEvents();
			}
		}

		public virtual GameState GameState
		{
			get
			{
				return _gameState;
			}
		}

		private Room Room
		{
			get
			{
				return _gameState.Room;
			}
		}


		public virtual gameStatus Status
		{
			get
			{
				return _currentStatus;
			}
		}

		/// <summary>
		/// Called after actions that start an effect, so a held key cannot start another move
		/// within 250 ms.
		/// </summary>
		private void setNextMoveDelay()
		{
			_nextMoveTime = DateTimeHelperClass.CurrentUnixTimeMillis() + 250;
		}

		/// <summary>
		/// Set by helpers that changed the board, including a door opening or a box merge where the
		/// robot stays put, so onMove still stores an undo snapshot.
		/// </summary>
		private bool _sthDone = false;

		/// <summary>
		/// Handles one step request of deltaRow and deltaCol. Returns true when the robot changed
		/// cell or an armed bonus was fired; a door without a following step or a box merge changes
		/// the board but returns false. Walks, pushes, merges, doors and teleports get one snapshot
		/// at the end; the bonus branches store their own and return early.
		/// </summary>
		public virtual bool onMove(int deltaRow, int deltaCol)
		{
			bool moved = false;

			_sthDone = false;

			int newRow, newCol;
			newCol = _gameState.PlayersCol + deltaCol;
			newRow = _gameState.PlayersRow + deltaRow;

			// Counts as input for the reminder even when the request is refused below.
			_lastActionTime = DateTimeHelperClass.CurrentUnixTimeMillis();

			// A request is dropped when the target is off the board, the room is not Playing, any
			// robot or end animation runs, or the time in _nextMoveTime has not passed.
			if ((newRow >= 0 && newRow < Room.RowsNum) && (newCol >= 0 && newCol < Room.ColsNum) && _currentStatus == gameStatus.Playing 
			    && !_robotIsAnimated && !_playingFinishAnimation 
			    && DateTimeHelperClass.CurrentUnixTimeMillis() > _nextMoveTime)
			{
				// An accepted move lets AdjustBoardDeltas follow the robot again.
				_afterBoardMovement = false;
				Field oldField = Room.getField(_gameState.PlayersRow, _gameState.PlayersCol);
				Field newField = Room.getField(newRow, newCol);
				// Cells with NoField ground can't be entered at all, whatever their type.
				if (oldField != null && (newField != null) && (newField.GroundType != Field.FieldGroundType.NoField))
				{
			
					// The vanisher acts on any target type: the cell becomes ZapalonyDynamit,
					// whose effect ends in ExplodeDynamiteEvent, and the robot does not move.
					if (_firingVanisherBonus)
					{
						if (newField.Type == Field.FieldType.Skrzynia1 || newField.Type == Field.FieldType.Skrzynia2
							|| newField.Type == Field.FieldType.Skrzynia3 || newField.Type == Field.FieldType.Skrzynia4)
						{
							PlayerStats.getObj().ChangeAchievement("achievement_magazynowy_niszczyciel", 1u);
						}

						// destroy other field
						_gameState.TransformField(_spritesManager, newField, Field.FieldType.ZapalonyDynamit);
						_spritesManager.registerEffect(new AnimateOnceEffect(newField.FieldSprite, newField, evExplodeDynamite, 0, -1));
						_firingVanisherBonus = false;
						_bonusBar.ConsumeSelectedBonus();
						// Stored here because this branch returns before the common snapshot at
						// the end.
						RegisterGameStateObject();
						_gameState.FireBonusUsed = _gameState.FireBonusUsed + 1;

						PlayerStats.getObj().ChangeAchievement("achievement_chodzaca_anihilacja", 1u);
						setNextMoveDelay();
						return true;
					}
					// fireBonus clears the flag, consumes the bonus and stores the snapshot
					// itself.
					if (_firingFireBonus)
					{
						fireBonus(newField, deltaRow, deltaCol, newRow, newCol);
						setNextMoveDelay();
						return true;
					}
					// selectBonus runs only for Drzwi cells because of the && short-circuit. The
					// door is cleared and a key spent; the ifs below read the field again, so the
					// Puste check can walk the robot into the opened cell in the same call.
					if (newField.Type == Field.FieldType.Drzwi 
						&& _bonusBar.selectBonus(Field.FieldType.Klucz)
					    )
					{
						_bonusBar.ConsumeSelectedBonus();
						_gameState.TransformField(_spritesManager, newField, Field.FieldType.Puste);
						_gameState.Keys = _gameState.Keys - 1;
						_sthDone = true;
						_soundManager.playSound(SoundEffectsManager.DRZWI);
						setNextMoveDelay();
						PlayerStats.getObj().ChangeAchievement("achievement_klucznik", 1u);
					}
					// These are separate ifs, not else-ifs: each reads newField.Type as left by
					// the blocks above. NiszczonePudlo marks a merged box until its effect turns
					// the cell Puste, and can be walked over meanwhile.
					if (newField.Type == Field.FieldType.Puste 
					         || newField.Type == Field.FieldType.NiszczonePudlo
					    )
					{
						makeSimpleMove(oldField, newField, false, false);
						_soundManager.playSound(SoundEffectsManager.KROK01);
						moved = true;
					}
			
					// Field definition attributes are compared as the string "true"; the item's
					// effect is applied before the robot steps onto the cell.
					if (newField.getFieldDefAttr("isCollectible").Equals("true"))
					{
						doCollectField(newField);
						makeSimpleMove(oldField, newField, false, false);
						moved = true;
					}

					// A failed push returns false and leaves moved false; a merge also returns
					// false but sets _sthDone, so it is still stored.
					if (newField.getFieldDefAttr("isMovable").Equals("true"))
					{
						moved = HandleMovable(oldField, newField, newRow, newCol, deltaRow, deltaCol);
					}

					// Wybuch cells are left by ExplodeField while their animation runs; stepping
					// into one ends the room as DestroyedByFire.
					if (newField.Type == Field.FieldType.Wybuch)
					{
						_gameState.TransformField(_spritesManager, oldField, Field.FieldType.Puste);
						_gameState.PlayerMoved(newField.IndexRow, newField.IndexCol);
						finishGame(gameStatus.DestroyedByFire);
					}

					// Reaching Exit wins the room; the robot is not moved onto the exit cell.
					if (newField.Type == Field.FieldType.Exit)
					{
						finishGame(gameStatus.Finished);
					}


					// Stepping toward a Bomba lights it instead of moving; ExplodeBombEvent fires
					// when its animation ends.
					if (newField.Type == Field.FieldType.Bomba)
					{
						_gameState.TransformField(_spritesManager, newField, Field.FieldType.ZapalonaBomba);
						_spritesManager.registerEffect(new AnimateOnceEffect(newField.FieldSprite, newField, evExplodeBomb, 0, -1));
						setNextMoveDelay();
						PlayerStats.getObj().ChangeAchievement("achievement_bombiarz", 1u);
					}

					// The entry cell becomes Puste, so each TeleportIn works once, and the robot
					// jumps to the exit with teleportMode true, which skips the walk animation.
					// Without an exit nothing happens.
					if (newField.Type == Field.FieldType.TeleportIn)
					{
						Field teleportEndpoint = _gameState.Room.FindTeleportOut(newField);
						if (teleportEndpoint != null)
						{
							_gameState.TransformField(_spritesManager, newField, Field.FieldType.Puste);
							makeSimpleMove(oldField, teleportEndpoint, false, true);
							_soundManager.playSound(SoundEffectsManager.TELEPORT);
							setNextMoveDelay();
							PlayerStats.getObj().ChangeAchievement("achievement_ekspert_portali", 1u);
							moved = true;
						}
					}

					// Every laser that FindLasers returns goes to FireLaser, which skips any whose
					// Laser flag is off.
					if (newField.Type == Field.FieldType.LaserButton)
					{
						List<Field> lasers = _gameState.Room.FindLasers();
						foreach (Field fld in lasers)
						{
							FireLaser(fld);
						}
						_spritesManager.registerEffect(new AnimateOnceEffect(newField.FieldSprite, null, null, 0, 1));
						setNextMoveDelay();
						_soundManager.playSound(SoundEffectsManager.LASER);
					}
				}
			}
			if(moved)
			{
				_sthDone = true;
			}

			// One snapshot per accepted request, taken after all the blocks above ran.
			if (_sthDone)
			{
				RegisterGameStateObject();
			}

			return moved;
		}

		/// <summary>
		/// Reports only the step animation flag, not the other gates that onMove checks.
		/// </summary>
		public virtual bool readyToHandleMove()
		{
			return !_robotIsAnimated;
		}

		/// <summary>
		/// Pushes or merges the object in newField with the cell one further in the same direction.
		/// A push into a Puste cell moves the object; a box against a matching box, against a
		/// KontenerWildcard, or a wildcard against any box destroys both and scores. Returns true
		/// only for a push; a merge leaves the robot in place and reports through _sthDone.
		/// </summary>
		private bool HandleMovable(Field oldField, Field newField, int newRow, int newCol, int deltaRow, int deltaCol)
		{
			int new2Row = newRow + deltaRow;
			int new2Col = newCol + deltaCol;

			// An object at the board edge can't be pushed, so the method returns false.
			if ((new2Row >= 0 && new2Row < Room.RowsNum) && (new2Col >= 0 && new2Col < Room.ColsNum))
			{
				Field new2Field = Room.getField(new2Row, new2Col);
				if (new2Field != null)
				{
					if (new2Field.Type == Field.FieldType.Puste)
					{
						if(newField.getFieldDefAttr("isBox").Equals("true"))
						{
							PlayerStats.getObj().ChangeAchievement("achievement_segregator", 1u);
						}
						return HandleMoveToEmptyField(oldField, newField, new2Field, newRow, newCol);
					}
					else if (newField.getFieldDefAttr("isBox").Equals("true"))
					{
						// Example: a box pushed onto a box of the same type matches; any box onto
						// a KontenerWildcard matches; a KontenerWildcard onto any cell with isBox
						// true matches; two boxes of different types, neither a wildcard, do not.
						if ((new2Field.Type == newField.Type) 
						    || (new2Field.Type == Field.FieldType.KontenerWildcard) 
						    || ((newField.Type == Field.FieldType.KontenerWildcard) && new2Field.getFieldDefAttr("isBox").Equals("true")))
						{
							// Points depend on the pushed box's type, as
							// GameState.getPointsForBoxAmount computes them.
							int scorePoints = _gameState.getPointsForBoxAmount(newField.Type);
							AddPoints(scorePoints);

							// Both cells become NiszczonePudlo now and turn Puste when
							// evTransformToPuste fires at the end of each animation.
							_gameState.TransformField(_spritesManager, newField, Field.FieldType.NiszczonePudlo);
							_gameState.TransformField(_spritesManager, new2Field, Field.FieldType.NiszczonePudlo);

							// musi byc kontener usuwany
							_spritesManager.registerEffect(new AnimateOnceEffect(newField.FieldSprite, newField, evTransformToPuste, 0, -1));
							_spritesManager.registerEffect(new AnimateOnceEffect(new2Field.FieldSprite, new2Field, evTransformToPuste, 0, -1));

							_sthDone = true;
							_soundManager.playSound(SoundEffectsManager.ZNISZCZONYKONTENER);
							setNextMoveDelay();

							PlayerStats.getObj().ChangeAchievement("achievement_pogromca_kontenerow", 1u);
							PlayerStats.getObj().ChangeAchievement("achievement_ekstremalny_pogromca_kontenerow", 1u);
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Moves the object from newField to the empty new2Field, keeping its animation number,
		/// then handles the landing ground: Kladka is worn one step, Lawa destroys the object
		/// through ExplodeField, Woda only changes the sound. The robot then follows into newField
		/// with the push animation.
		/// </summary>
		private bool HandleMoveToEmptyField(Field oldField, Field newField, Field new2Field, int newRow, int newCol)
		{
            if (new2Field != null && new2Field.Type == Field.FieldType.Puste)
            {
                // The target is written before the source is cleared, because the source's Type
                // and FieldAnimNum are read here.
                _gameState.TransformField(_spritesManager, new2Field, newField.Type, newField.FieldAnimNum);
                _gameState.TransformField(_spritesManager, newField, Field.FieldType.Puste);
                if (new2Field.GroundType == Field.FieldGroundType.Kladka)
                {
                    moveOnKladka(new2Field);
                }
                if (new2Field.GroundType == Field.FieldGroundType.Lawa)
                {
                    ExplodeField(new2Field, true);
                }

                if (new2Field.GroundType == Field.FieldGroundType.Woda)
                {
                    _soundManager.playSound(SoundEffectsManager.CHLUP);
                }
                else
                {
                    _soundManager.playSound(SoundEffectsManager.PRZESUWANIE);
                }
                makeSimpleMove(oldField, newField, true, false);
                _sthDone = true;

                return true;
            }
			return false;
		}

		/// <summary>
		/// Applies a collectible's effect; the cell itself is cleared afterwards when onMove walks
		/// the robot onto it. Counters live in GameState and RefreshBonuses rebuilds the bar from
		/// them, so each bar update is skipped while no bar is registered.
		/// </summary>
		private void doCollectField(Field newField)
		{
			if (newField.Type == Field.FieldType.BonusMoneta)
			{
				AddPoints((_gameState.BaseScore * BONUSMONETAFACTOR) / 100);
				PlayerStats.getObj().ChangeAchievement("achievement_numizmatyk", 1u);
				PlayerStats.getObj().ChangeAchievement("achievement_legenda_numizmatyki", 1u);
				_soundManager.playSound(SoundEffectsManager.BONUSMONETA);
			}
			if (newField.Type == Field.FieldType.BonusZegar)
			{
				_gameState.TimeLeft = _gameState.TimeLeft + BONUSTIMEADD;
				PlayerStats.getObj().ChangeAchievement("achievement_zegarmistrz", 1u);
				PlayerStats.getObj().ChangeAchievement("achievement_ekstremalny_zegarmistrz", 1u);
				_soundManager.playSound(SoundEffectsManager.BONUSCZAS);
			}
			if (newField.Type == Field.FieldType.BonusSave)
			{
				_gameState.BonusSaves = _gameState.BonusSaves + 1;
				if (_bonusBar != null)
				{
					_bonusBar.addBonus(newField.MainXPosition, newField.MainYPosition, Field.FieldType.BonusSave);
				}
				_soundManager.playSound(SoundEffectsManager.INNYBONUS);
			}
			if (newField.Type == Field.FieldType.BonusOgien)
			{
				_gameState.BonusFires = _gameState.BonusFires + 1;
				if (_bonusBar != null)
				{
					_bonusBar.addBonus(newField.MainXPosition, newField.MainYPosition, Field.FieldType.BonusOgien);
				}
				_soundManager.playSound(SoundEffectsManager.INNYBONUS2);
			}
			if (newField.Type == Field.FieldType.BonusZnikacz)
			{
				_gameState.BonusVanishers = _gameState.BonusVanishers + 1;
				if (_bonusBar != null)
				{
					_bonusBar.addBonus(newField.MainXPosition, newField.MainYPosition, Field.FieldType.BonusZnikacz);
				}
				_soundManager.playSound(SoundEffectsManager.INNYBONUS2);
			}
			if (newField.Type == Field.FieldType.CofnRuch)
			{
				_gameState.BonusCofnRuch = _gameState.BonusCofnRuch + 1;
				if (_bonusBar != null)
				{
					_bonusBar.addBonus(newField.MainXPosition, newField.MainYPosition, Field.FieldType.CofnRuch);
				}
				_soundManager.playSound(SoundEffectsManager.INNYBONUS);
			}
			if (newField.Type == Field.FieldType.Klucz)
			{
				_gameState.Keys = _gameState.Keys + 1;
				if (_bonusBar != null)
				{
					_bonusBar.addBonus(newField.MainXPosition, newField.MainYPosition, Field.FieldType.Klucz);
				}
				_soundManager.playSound(SoundEffectsManager.INNYBONUS);
			}
		}

		/// <summary>
		/// Walks the robot from oldField to newField, or ends the room when newField stands on Lawa
		/// or Woda ground. With Get2d3dMode true and teleportMode false the board change is
		/// deferred: a directional sprite slides to the target and TransformAfterMoveEvent places
		/// the robot there. Otherwise the robot is placed at once. movedSomething picks the push
		/// sprite over the walk sprite.
		/// </summary>
		private void makeSimpleMove(Field oldField, Field newField, bool movedSomething, bool teleportMode)
		{
			// On Lawa or Woda the old cell is emptied and the player position moved, but no Robot
			// field is written; finishGame shows the end animation in its place.
			if (newField.GroundType == Field.FieldGroundType.Lawa)
			{
				_gameState.TransformField(_spritesManager, oldField, Field.FieldType.Puste);
				_gameState.PlayerMoved(newField.IndexRow, newField.IndexCol);
				finishGame(gameStatus.DestroyedByFire);
			}
			else if (newField.GroundType == Field.FieldGroundType.Woda)
			{
				_gameState.TransformField(_spritesManager, oldField, Field.FieldType.Puste);
				_gameState.PlayerMoved(newField.IndexRow, newField.IndexCol);
				finishGame(gameStatus.DestroyedByWater);
			}
			else
			{
				// Leaving a Kladka wears it, so the robot is already off it if it turns to Woda.
				if (oldField.GroundType == Field.FieldGroundType.Kladka)
				{
					moveOnKladka(oldField);
				}
				// Both cells are Puste while the slide runs; the robot exists only as animSprite
				// until the end event.
				_gameState.TransformField(_spritesManager, newField, Field.FieldType.Puste);
				_gameState.TransformField(_spritesManager, oldField, Field.FieldType.Puste);

				// _robotIsAnimated blocks onMove until TransformAfterMoveEvent clears it.
				if (_spritesHolder.Get2d3dMode() && !teleportMode)
				{
					_robotIsAnimated = true;
					int oldFieldSpriteIndex = _spritesManager.getSpriteIndex(oldField.FieldSprite);
					int newFieldSpriteIndex = _spritesManager.getSpriteIndex(newField.FieldSprite);

					Sprite animSprite = null;
					// A step to a smaller row uses the lg names, a larger row pd, a smaller column
					// ld; every other case, including a step to a larger column, uses pg.
					if (newField.IndexRow < oldField.IndexRow && newField.IndexCol == oldField.IndexCol)
					{
						animSprite = _spritesHolder.CreateSpriteForRobot(movedSomething ? "grarobotpushlg" : "grarobotmovelg", _gameState.Room.Scale);
					}
					else if (newField.IndexRow > oldField.IndexRow && newField.IndexCol == oldField.IndexCol)
					{
						animSprite = _spritesHolder.CreateSpriteForRobot(movedSomething ? "grarobotpushpd" : "grarobotmovepd", _gameState.Room.Scale);
					}
					else if (newField.IndexRow == oldField.IndexRow && newField.IndexCol < oldField.IndexCol)
					{
						animSprite = _spritesHolder.CreateSpriteForRobot(movedSomething ? "grarobotpushld" : "grarobotmoveld", _gameState.Room.Scale);
					}
					else
					{
						animSprite = _spritesHolder.CreateSpriteForRobot(movedSomething ? "grarobotpushpg" : "grarobotmovepg", _gameState.Room.Scale);
					}
					animSprite.SetPosition(oldField.RobotXPosition, oldField.RobotYPosition);
					// The slide sprite takes the old cell's slot in the sprite list;
					// newFieldSpriteIndex goes to the effect as its destination slot.
					_spritesManager.registerSpriteAtIndex(animSprite, oldFieldSpriteIndex, false);

					SpriteEffect se = new AnimateAndMoveEffect(_spritesManager,
					                                          newFieldSpriteIndex,
					                                          animSprite,
					                                          newField,
					                                          evTransformAfterMove,
					                                          0,
					                                          -1,
					                                          newField.RobotXPosition,
					                                          newField.RobotYPosition,
					                                          4
					                                         );
					_spritesManager.registerEffect(se);
					// Registered as a moving object so Room.hideMovingObjects in finishGame
					// reaches it.
					Room.registerMovingObject(se);
				}
				else
				{
					_gameState.TransformField(_spritesManager, newField, Field.FieldType.Robot, oldField.FieldAnimNum);
					_gameState.PlayerMoved(newField.IndexRow, newField.IndexCol);
				}
				PlayerStats.getObj().ChangeAchievement("achievement_chodziarz", 1u);
				PlayerStats.getObj().ChangeAchievement("achievement_mistrz_chodu", 1u);
			}
		}
		/// <summary>
		/// Each call shows the next frame of the Kladka ground sprite; reaching the last frame
		/// turns the ground to Woda. With a four-frame sprite starting at frame 0, the third call
		/// reaches frame 3 and the bridge becomes Woda.
		/// </summary>
		private void moveOnKladka(Field kladkaField)
		{
			kladkaField.GroundSprite.ForceAnimationFrame(kladkaField.GroundSprite.CurrFrame + 1);
			if (kladkaField.GroundSprite.CurrFrame == (kladkaField.GroundSprite.Template.FramesNum - 1))
			{
				_gameState.TransformGround(_spritesManager, kladkaField, Field.FieldGroundType.Woda);
				PlayerStats.getObj().ChangeAchievement("achievement_burzyciel_mostow", 1u);
			}
		}

		/// <summary>
		/// Spends the armed fire bonus on the target cell. Only a fireDestroyable target starts a
		/// flame: it is cleared, a RuchomyOgien sprite takes its position and sprite slot, and
		/// evFireBallControl is invoked directly with a null effect so the flight starts from that
		/// cell. Any other target uses up the bonus with no effect; it is consumed and stored
		/// either way.
		/// </summary>
		private void fireBonus(Field newField, int deltaRow, int deltaCol, int newRow, int newCol)
		{
			_firingFireBonus = false;
			if (newField.getFieldDefAttr("fireDestroyable").Equals("true"))
			{
				if (newField.Type == Field.FieldType.Skrzynia1 || newField.Type == Field.FieldType.Skrzynia2
					|| newField.Type == Field.FieldType.Skrzynia3 || newField.Type == Field.FieldType.Skrzynia4)
				{
					PlayerStats.getObj().ChangeAchievement("achievement_magazynowy_niszczyciel", 1u);
				}
				_gameState.TransformField(_spritesManager, newField, Field.FieldType.Puste);
				Sprite sprt = new Sprite(_spritesHolder.GetTemplateField(Field.FieldType.RuchomyOgien));
				sprt.Scale = _gameState.Room.Scale;
				sprt.SetPosition(newField.MainXPosition, newField.MainYPosition);
				sprt.Scale = newField.FieldSprite.Scale;
				_spritesManager.registerSpriteAtIndex(sprt, _spritesManager.getSpriteIndex(newField.FieldSprite), false);
				FlyingFireInfo ffi = new FlyingFireInfo(sprt, deltaRow, deltaCol, newRow, newCol);

				evFireBallControl.@event(null, sprt, ffi);
				_gameState.FireBonusUsed = _gameState.FireBonusUsed + 1;
				PlayerStats.getObj().ChangeAchievement("achievement_piroman", 1u);
			}
			_bonusBar.ConsumeSelectedBonus();
			RegisterGameStateObject();
		}

		/// <summary>
		/// Applies a click on a bonus of bonusType. BonusSave, BonusLoad and CofnRuch act now;
		/// BonusOgien and BonusZnikacz only arm a flag that the next accepted move spends. Each
		/// branch checks its counter or snapshot first, so a click with none left does nothing.
		/// </summary>
		public virtual void onBonusClick(SpriteTemplatesHolder aSprites, Field.FieldType bonusType)
		{
			_lastActionTime = DateTimeHelperClass.CurrentUnixTimeMillis();
			if (bonusType == Field.FieldType.BonusSave)
			{
				if (_gameState.BonusSaves > 0)
				{
					// Only one save is kept: an earlier snapshot and its load icon are discarded
					// first.
					if (_bonusSaveState != null)
					{
						_bonusSaveState = null;
						_bonusBar.deleteBonus(Field.FieldType.BonusLoad);
						RefreshBonuses();
					}
					// The counter drops before the snapshot is taken, so loading it does not give
					// the spent save back.
					_gameState.BonusSaves = _gameState.BonusSaves - 1;
					_bonusSaveState = _gameState.StringContent;
					_bonusBar.ConsumeSelectedBonus();
					if (_bonusBar != null)
					{
						_bonusBar.addBonusStatic(Field.FieldType.BonusLoad);
					}
					RegisterGameStateObject();
				}
			}

			if (bonusType == Field.FieldType.BonusLoad)
			{
				if (_bonusSaveState != null)
				{
					// A failed load is only logged; the save is still spent and the undo ring
					// still cleared.
					try
					{
						_gameState.LoadRoom(_spritesManager, aSprites, _bonusSaveState, string.Empty);
					}
					catch (System.Exception)
					{
						GlobalSettings.GlobalLog("Error on loading saved game");
					}
					_bonusSaveState = null;
					// Clearing the ring keeps CofnRuch from stepping back past the load; the
					// loaded board then becomes slot 0 through RegisterGameStateObject.
					for (int ch = 0; ch < MAXUNDO; ch++)
					{
						_prevStates[ch] = null;
					}
					_bonusBar.ConsumeSelectedBonus();
					RefreshBonuses();
					_undoLoadUsed = true;
					RegisterGameStateObject();
					_gameState.UndoSaveBonusUsed = _gameState.UndoSaveBonusUsed + 1;

					PlayerStats.getObj().ChangeAchievement("achievement_dyskomaniak", 1u);
					// Flames in flight belong to the replaced board, so they are dropped; bombs
					// and dynamite lit in the loaded board get fresh effects.
					_spritesManager.unRegisterEffectsWithEvent(evFireBallControl);
					FireBombsAgain();
				}
			}

			if (bonusType == Field.FieldType.CofnRuch)
			{
				if (_gameState.BonusCofnRuch > 0)
				{
					// Kept to compare with the count that the loaded snapshot brings.
					int oldBonusesNumber = _gameState.BonusCofnRuch;
					int moveShift = COFNRUCHBONUS;
					// With fewer than four snapshots it goes back to the oldest one present; with
					// only slot 0 filled, that is the current board.
					while (_prevStates[moveShift] == null && moveShift > 0)
					{
						moveShift--;
					}
					if (_prevStates[moveShift] != null)
					{
						try
						{
							_gameState.LoadRoom(_spritesManager, aSprites, _prevStates[moveShift], string.Empty);
						}
						catch (System.Exception)
						{
							GlobalSettings.GlobalLog("Error on loading saved game");
						}
						// The loaded snapshot itself is dropped: slot moveShift+1 becomes slot 0.
						// With moveShift 3 and a full ring, slots 4..20 move to 0..16, and the
						// loop below clears slots 17..20.
						for (int ch = moveShift + 1; ch < MAXUNDO; ch++)
						{
							_prevStates[ch - moveShift - 1] = _prevStates[ch];
						}
						for (int ch = MAXUNDO - 1; ch >= MAXUNDO - moveShift - 1; ch--)
						{
							_prevStates[ch] = null;
						}
						_bonusBar.ConsumeSelectedBonus();
						_undoLoadUsed = true;
						PlayerStats.getObj().ChangeAchievement("achievement_znikajacy_punkt", 1u);
						PlayerStats.getObj().ChangeAchievement("achievement_mistyczny_cien", 1u);
					}
					// The new count is the smaller of the counts before and after the load, minus
					// the one spent: before 2 and snapshot 3 gives 1, before 2 and snapshot 1
					// gives 0. This runs even when no snapshot was loaded.
					_gameState.BonusCofnRuch = ((oldBonusesNumber < _gameState.BonusCofnRuch) ? oldBonusesNumber : _gameState.BonusCofnRuch) - 1;
					RefreshBonuses();
					_gameState.UndoSaveBonusUsed = _gameState.UndoSaveBonusUsed + 1;

					_spritesManager.unRegisterEffectsWithEvent(evFireBallControl);
					// Redraws the robot field with animation number 0 after the load.
					_gameState.TransformField(_spritesManager, GameState.RobotField, Field.FieldType.Robot, 0);
					FireBombsAgain();
				}
			}

			if (bonusType == Field.FieldType.BonusOgien)
			{
				if (_gameState.BonusFires > 0)
				{
					// Fire and vanisher exclude each other; the flag stays set until onMove spends
					// it.
					if (!_firingVanisherBonus)
					{
						_gameState.BonusFires = _gameState.BonusFires - 1;
						_firingFireBonus = true;
						RegisterGameStateObject();
					}
				}
			}

			if (bonusType == Field.FieldType.BonusZnikacz)
			{
				if (_gameState.BonusVanishers > 0)
				{
					// No snapshot here; onMove stores one when the vanisher is used.
					if (!_firingFireBonus)
					{
						_gameState.BonusVanishers = _gameState.BonusVanishers - 1;
						_firingVanisherBonus = true;
					}
				}
			}
		}

		/// <summary>
		/// False while a fire or vanisher bonus is armed, or once the room has left Playing.
		/// </summary>
		public virtual bool IsGameReadyForBonuses()
		{
			return (!_firingVanisherBonus) && (!_firingFireBonus) && (_currentStatus == gameStatus.Playing);
		}

		/// <summary>
		/// Attaches the bonus bar; with GlobalSettings.HAXX_ZNIKACZE set it also grants four
		/// BonusZnikacz and four BonusOgien, on the bar and in GameState.
		/// </summary>
		public virtual void registerBonusBar(BonusBar bb)
		{
			_bonusBar = bb;
			if (GlobalSettings.HAXX_ZNIKACZE)
			{
				for (int i = 0; i < 4; i++)
				{
					_bonusBar.addBonus(0, 0, Field.FieldType.BonusZnikacz);
					_gameState.BonusVanishers = _gameState.BonusVanishers + 1;
				}
				for (int i = 0; i < 4; i++)
				{
					_bonusBar.addBonus(0, 0, Field.FieldType.BonusOgien);
					_gameState.BonusFires = _gameState.BonusFires + 1;
				}
			}
		}

		/// <summary>
		/// Makes the bar's count of each bonus type match GameState, as needed after a load
		/// replaced the counters; BonusLoad shows 1 only while a save snapshot exists.
		/// </summary>
		public virtual void RefreshBonuses()
		{
			_bonusBar.EnsureBonusesNumber(Field.FieldType.BonusSave, _gameState.BonusSaves);
			_bonusBar.EnsureBonusesNumber(Field.FieldType.BonusLoad, (_bonusSaveState != null) ? 1 : 0);
			_bonusBar.EnsureBonusesNumber(Field.FieldType.BonusOgien, _gameState.BonusFires);
			_bonusBar.EnsureBonusesNumber(Field.FieldType.BonusZnikacz, _gameState.BonusVanishers);
			_bonusBar.EnsureBonusesNumber(Field.FieldType.CofnRuch, _gameState.BonusCofnRuch);
			_bonusBar.EnsureBonusesNumber(Field.FieldType.Klucz, _gameState.Keys);
			_bonusBar.ConsumeSelectedBonus();
		}

		/// <summary>
		/// Lets the Room scroll the view after the robot, only while Playing and only when no
		/// manual scroll happened since the last accepted move.
		/// </summary>
		public virtual void AdjustBoardDeltas(int screenWidth, int screenHeight, bool immediate)
		{
			if(_currentStatus == gameStatus.Playing && !_afterBoardMovement)
			{
				Field CurrentRobotField = _gameState.RobotField;
				Room.AdjustBoardDeltas(_freeObjects, screenWidth, screenHeight, CurrentRobotField, immediate);
			}
		}

		/// <summary>
		/// Unlike AdjustBoardDeltas, recentering ignores a manual scroll.
		/// </summary>
		public virtual void CenterScreenOnRobot(int screenWidth, int screenHeight)
		{
			if (_currentStatus == gameStatus.Playing)
			{
				Field CurrentRobotField = _gameState.RobotField;
				Room.CenterScreenOnRobot(_freeObjects, screenWidth, screenHeight, CurrentRobotField);
			}
		}

		/// <summary>
		/// A manual scroll; the flag stops AdjustBoardDeltas from following the robot until the
		/// next accepted move.
		/// </summary>
		public virtual void changeBoardDeltas(int screenWidth, int screenHeight, int deltaX, int deltaY)
		{
			if(_currentStatus == gameStatus.Playing)
			{
				_afterBoardMovement = true;
				Room.ChangeBoardDeltas(_freeObjects, screenWidth, screenHeight, deltaX, deltaY);
			}
		}

		/// <summary>
		/// Each call is one tick of the room clock; nothing happens during an end animation.
		/// TimeLeft is tested before it drops, so with TimeLeft 1 the next call leaves 0 and the
		/// call after that ends the room and leaves -1. The reminder needs Playing, no robot
		/// animation, Get2d3dMode true and more than REMIND_TIME * 1000 = 5000 ms since the last
		/// input.
		/// </summary>
		public virtual void onSecondChange()
		{
			if(! _playingFinishAnimation)
			{
				// Only a room still played runs out of time: a room finished or lost in its last
				// second keeps its end, and OutOfTime is not raised again on later ticks.
				if (_gameState.TimeLeft <= 0 && _currentStatus == gameStatus.Playing)
				{
					finishGame(gameStatus.OutOfTime);
				}
				_gameState.TimeLeft = _gameState.TimeLeft - 1;
				if (_currentStatus == gameStatus.Playing && !_robotIsAnimated && _spritesHolder.Get2d3dMode()
					&& DateTimeHelperClass.CurrentUnixTimeMillis() - _lastActionTime > REMIND_TIME * 1000)
				{
					remind();
				}
			}
		}

		/// <summary>
		/// The idle robot plays its reminder once in its cell; evEndRemind puts the robot back. Only
		/// an action starts the wait again.
		/// </summary>
		private void remind()
		{
			animateInRobotCell(_spritesHolder.CreateSpriteForRobot("grarobotremind", _gameState.Room.Scale), evEndRemind);
			_robotIsAnimated = true;
		}

		/// <summary>
		/// Plays the animation once in place of the robot's cell, which becomes empty until the end
		/// event.
		/// </summary>
		private void animateInRobotCell(Sprite animSprite, SpriteEffect.EffectEvent endEvent)
		{
			animSprite.SetPosition(GameState.RobotField.RobotXPosition, GameState.RobotField.RobotYPosition);
			int oldFieldSpriteIndex = _spritesManager.getSpriteIndex(GameState.RobotField.FieldSprite);
			GameState.TransformField(_spritesManager, GameState.RobotField, Field.FieldType.Puste);
			// The sprite takes the robot cell's sprite index and goes into _freeObjects, so board
			// scrolling moves it with the board.
			_spritesManager.registerSpriteAtIndex(animSprite, oldFieldSpriteIndex, false);
			_spritesManager.registerEffect(new AnimateOnceEffect(animSprite, null, endEvent, 0, -1));
			_freeObjects.Add(animSprite);
		}

		/// <summary>
		/// Ends the room with newStatus, and does nothing while an end animation already runs. The
		/// robot sprite is hidden; with Get2d3dMode true a status sprite plays in the robot cell
		/// and moving objects are hidden. Without Get2d3dMode no animation starts, so
		/// _playingFinishAnimation stays false. The three losses and Finished stop the theme and
		/// play their sound.
		/// </summary>
		private void finishGame(gameStatus newStatus)
		{
			if (_playingFinishAnimation)
			{
				return;
			}
			GameState.RobotField.FieldSprite.Visible = false;
			if (_spritesHolder.Get2d3dMode())
			{
				Sprite animSprite = null;
				if (newStatus == gameStatus.DestroyedByFire)
				{
					animSprite = _spritesHolder.CreateSpriteForRobot("grarobotdeadwybuch", _gameState.Room.Scale);
				}
				else if (newStatus == gameStatus.DestroyedByWater)
				{
					animSprite = _spritesHolder.CreateSpriteForRobot("grarobotdeadwoda", _gameState.Room.Scale);
				}
				else if (newStatus == gameStatus.OutOfTime)
				{
					animSprite = _spritesHolder.CreateSpriteForRobot("grarobotdeadczas", _gameState.Room.Scale);

				}
				else if (newStatus == gameStatus.Finished)
				{
					animSprite = _spritesHolder.CreateSpriteForRobot("grarobotsukces", _gameState.Room.Scale);
				}
				if (animSprite != null)
				{
					animateInRobotCell(animSprite, evEndFinishAnimation);
					_playingFinishAnimation = true;
					Room.hideMovingObjects();
				}
			}

			if (newStatus == gameStatus.DestroyedByFire || newStatus == gameStatus.DestroyedByWater || newStatus == gameStatus.OutOfTime)
			{
				SoundManager.stopTheme();
				_soundManager.playSound(SoundEffectsManager.PORAZKA);
			}
			if (newStatus == gameStatus.Finished)
			{
				SoundManager.stopTheme();
				_soundManager.playSound(SoundEffectsManager.SUKCES);
			}

			_currentStatus = newStatus;
		}

		public virtual bool PlayingFinishAnimation
		{
			get
			{
				return _playingFinishAnimation;
			}
		}

		/// <summary>
		/// Ends play with OtherGameOver at once, with no animation or sound.
		/// </summary>
		public virtual void forceGameOver()
		{
			_currentStatus = gameStatus.OtherGameOver;
		}
		/// <summary>
		/// Pushes the current board onto the undo ring: slots shift up one, slot 20 is dropped,
		/// slot 0 gets the new snapshot. Steps grows with every stored snapshot, including those
		/// stored by bonus clicks.
		/// </summary>
		private void RegisterGameStateObject()
		{
			for (int i = MAXUNDO - 1; i > 0; i--)
			{
				_prevStates[i] = _prevStates[i - 1];
			}
			_prevStates[0] = _gameState.StringContent;
			if (MainConsts.DEBUG_GAMESTATE_SAVE)
			{
			    LogGameState(_prevStates[0]);
			}

			_gameState.Steps = _gameState.Steps + 1;
		}

		private void LogGameState(string content)
		{
			MainConsts.DebugLog("SaveState: " + content);
		}

		private void AddPoints(int pts)
		{
			_gameState.addPoints(pts);
		}

		/// <summary>
		/// Read-once flag, set by BonusLoad and CofnRuch.
		/// </summary>
		public virtual bool GetUndoLoadStatusAndClear()
		{
			bool rs = _undoLoadUsed;
			_undoLoadUsed = false;
			return rs;
		}

		/// <summary>
		/// Burns one cell. A null field is ignored, so ExplodeBombEvent can pass neighbours as
		/// Room.getField returns them. The robot's cell ends the room first; a Bomba is lit and
		/// explodes in turn; a fireDestroyable cell turns into Wybuch and later Puste; Kladka
		/// ground becomes Woda under whatever stands on it. Other cells keep their content.
		/// </summary>
		private void ExplodeField(Field explosionPlace, bool playSound)
		{
			if (explosionPlace != null)
			{
				if (explosionPlace.IndexCol == GameState.PlayersCol && explosionPlace.IndexRow == GameState.PlayersRow)
				{
					finishGame(gameStatus.DestroyedByFire);
				}
				if (explosionPlace.Type == Field.FieldType.Bomba)
				{
					_gameState.TransformField(_spritesManager, explosionPlace, Field.FieldType.ZapalonaBomba);
					_spritesManager.registerEffect(new AnimateOnceEffect(explosionPlace.FieldSprite, explosionPlace, evExplodeBomb, 0, -1));
				}
				else if (explosionPlace.getFieldDefAttr("fireDestroyable").Equals("true"))
				{
					if (explosionPlace.Type == Field.FieldType.Skrzynia1 || explosionPlace.Type == Field.FieldType.Skrzynia2
						|| explosionPlace.Type == Field.FieldType.Skrzynia3 || explosionPlace.Type == Field.FieldType.Skrzynia4)
					{
						PlayerStats.getObj().ChangeAchievement("achievement_magazynowy_niszczyciel", 1u);
					}
					_gameState.TransformField(_spritesManager, explosionPlace, Field.FieldType.Wybuch);
					_spritesManager.registerEffect(new AnimateOnceEffect(explosionPlace.FieldSprite, explosionPlace, evTransformToPuste, 0, -1));
				}
				if (explosionPlace.GroundType == Field.FieldGroundType.Kladka)
				{
					_gameState.TransformGround(_spritesManager, explosionPlace, Field.FieldGroundType.Woda);
				}
				if (playSound)
				{
					_soundManager.playSound(SoundEffectsManager.WYBUCH);
				}
			}
		}

		/// <summary>
		/// Restarts the timers of every lit bomb and dynamite on the board. Existing bomb and
		/// dynamite effects are removed first so neither gets two.
		/// </summary>
		private void FireBombsAgain()
		{
			_spritesManager.unRegisterEffectsWithEvent(evExplodeBomb);
			_spritesManager.unRegisterEffectsWithEvent(evExplodeDynamite);
			// Scans the whole board, since a load can put lit bombs and dynamite anywhere.
			for (int r = 0; r < Room.RowsNum; r++)
			{
				for (int c = 0; c < Room.ColsNum; c++)
				{
					if (Room.getField(r, c).Type == Field.FieldType.ZapalonaBomba)
					{
						_spritesManager.registerEffect(new AnimateOnceEffect(Room.getField(r, c).FieldSprite, Room.getField(r, c), evExplodeBomb, -1, -1));
					}
					if (Room.getField(r, c).Type == Field.FieldType.ZapalonyDynamit)
					{
						_spritesManager.registerEffect(new AnimateOnceEffect(Room.getField(r, c).FieldSprite, Room.getField(r, c), evExplodeDynamite, 0, -1));
					}
				}
			}
		}

		/// <summary>
		/// Shoots one laser if its Laser flag is set. The type gives the direction: LaserPD row +1,
		/// LaserLG row -1, LaserPG column +1, LaserLD column -1. A beam sprite, StrzalLasera1 for
		/// the row lasers and StrzalLasera2 for the column ones, goes on the adjacent cell and is
		/// handed to evFireBallControl, so it flies and burns like a fire bonus flame. A laser
		/// facing the board edge does nothing.
		/// </summary>
		private void FireLaser(Field laserField)
		{
			if (laserField.Laser)
			{
				int deltaRow = 0, deltaCol = 0;
				if (laserField.Type == Field.FieldType.LaserPD)
				{
					deltaRow = 1;
				}
				if (laserField.Type == Field.FieldType.LaserLG)
				{
					deltaRow = -1;
				}
				if (laserField.Type == Field.FieldType.LaserPG)
				{
					deltaCol = 1;
				}
				if (laserField.Type == Field.FieldType.LaserLD)
				{
					deltaCol = -1;
				}

				if ((laserField.IndexRow + deltaRow >= 0 && laserField.IndexRow + deltaRow < Room.RowsNum) 
					&& (laserField.IndexCol + deltaCol >= 0 && laserField.IndexCol + deltaCol < Room.ColsNum)
				    )
				{
					Field aimedField = Room.getField(laserField.IndexRow + deltaRow, laserField.IndexCol + deltaCol);
					Sprite sprt;
					if (laserField.Type == Field.FieldType.LaserLG || laserField.Type == Field.FieldType.LaserPD)
					{
						sprt = new Sprite(_spritesHolder.GetTemplateField(Field.FieldType.StrzalLasera1));
						sprt.Scale = _gameState.Room.Scale;
					}
					else
					{
						sprt = new Sprite(_spritesHolder.GetTemplateField(Field.FieldType.StrzalLasera2));
						sprt.Scale = _gameState.Room.Scale;
					}
					sprt.Scale = aimedField.FieldSprite.Scale;
					sprt.SetPosition(aimedField.MainXPosition, aimedField.MainYPosition);
					_spritesManager.registerSpriteAtIndex(sprt, _spritesManager.getSpriteIndex(aimedField.FieldSprite), false);
					FlyingFireInfo ffi = new FlyingFireInfo(sprt, deltaRow, deltaCol, aimedField.IndexRow, aimedField.IndexCol);

					evFireBallControl.@event(null, sprt, ffi);
					PlayerStats.getObj().ChangeAchievement("achievement_laser", 1u);
				}
			}
		}

		/// <summary>
		/// Inits end game status to 0 values
		/// </summary>
		public virtual void ResetEndGameStatus()
		{
			EndGameStatus.Obj._endStatus = gameStatus.Playing;
			EndGameStatus.Obj._score = 0;
			EndGameStatus.Obj._steps = 0;
			EndGameStatus.Obj._time = 0;
			EndGameStatus.Obj._finalScore = 0;
			EndGameStatus.Obj._baseScore = 0;
			// Called from the constructor, so this is TimeLeft as the room was loaded, the base
			// for the time grades in FillEndGameStatus.
			_roomStartTime = _gameState.TimeLeft;
			_roomStartBoxes = 0;
			_roomStartFireBonuses = 0;
			_roomStartBonuses = 0;
			_roomStartUndoBonuses = 0;

			for (int r = 0; r < Room.RowsNum; r++)
			{
				for (int c = 0; c < Room.ColsNum; c++)
				{
					Field fldd = Room.getField(r, c);
					if (fldd.getFieldDefAttr("isBox").Equals("true"))
					{
						_roomStartBoxes++;
					}
					if (fldd.getFieldDefAttr("isBonus").Equals("true"))
					{
						_roomStartBonuses++;
					}

					// Fire counts BonusOgien and BonusZnikacz fields; undo counts BonusSave and
					// CofnRuch fields. A count of zero later keeps _noFire or _noUndo false.
					if (fldd.Type == Field.FieldType.BonusOgien || fldd.Type == Field.FieldType.BonusZnikacz)
					{
						_roomStartFireBonuses++;
					}
					if (fldd.Type == Field.FieldType.BonusSave || fldd.Type == Field.FieldType.CofnRuch)
					{
						_roomStartUndoBonuses++;
					}
				}
			}
		}

		/// <summary>
		/// Calls after finish of room - on level passed or game over - to save status
		/// </summary>
		public virtual void FillEndGameStatus()
		{
			EndGameStatus.Obj._roomFile = _roomFile;
			EndGameStatus.Obj._roomName = _roomName;
			EndGameStatus.Obj._endStatus = _currentStatus;
			EndGameStatus.Obj._score = _gameState.Score;
			EndGameStatus.Obj._steps = _gameState.Steps;
			EndGameStatus.Obj._time = _gameState.TimeLeft;
			EndGameStatus.Obj._finalScore = 0;
			EndGameStatus.Obj._baseScore = _gameState.BaseScore;
			int boxesLeft = 0, bonusesLeft = 0;
			for (int r = 0; r < Room.RowsNum; r++)
			{
				for (int c = 0; c < Room.ColsNum; c++)
				{
					Field fldd = Room.getField(r, c);
					if (fldd.getFieldDefAttr("isBox").Equals("true"))
					{
						boxesLeft++;
					}
					if (fldd.getFieldDefAttr("isBonus").Equals("true"))
					{
						bonusesLeft++;
					}
				}
			}

			EndGameStatus.Obj._timeLess50 = false;
			EndGameStatus.Obj._timeLess25 = false;
			// With a start time of 200: 120 left sets _timeLess50, 60 left sets _timeLess25, and
			// 40 left sets neither.
			if (_gameState.TimeLeft > 0.5 * _roomStartTime)
			{
				EndGameStatus.Obj._timeLess50 = true;
			}
			else if (_gameState.TimeLeft > 0.25 * _roomStartTime)
			{
				EndGameStatus.Obj._timeLess25 = true;
			}

			// A room that starts with fewer than two boxes never earns _allBoxes; _allBonuses
			// needs at least one bonus at start, and _noFire and _noUndo need at least one bonus
			// of their kind and no use of that kind.
			if (_roomStartBoxes >= 2 && boxesLeft == 0)
			{
				EndGameStatus.Obj._allBoxes = true;
			}
			else
			{
				EndGameStatus.Obj._allBoxes = false;
			}

			if (_roomStartBonuses >= 1 && bonusesLeft == 0)
			{
				EndGameStatus.Obj._allBonuses = true;
			}
			else
			{
				EndGameStatus.Obj._allBonuses = false;
			}

			if (_roomStartFireBonuses >= 1 && _gameState.FireBonusUsed == 0)
			{
				EndGameStatus.Obj._noFire = true;
			}
			else
			{
				EndGameStatus.Obj._noFire = false;
			}

			if (_roomStartUndoBonuses >= 1 && _gameState.UndoSaveBonusUsed == 0)
			{
				EndGameStatus.Obj._noUndo = true;
			}
			else
			{
				EndGameStatus.Obj._noUndo = false;
			}
		}

		public virtual void changeRoomSize(int rows, int cols)
		{
			_gameState.changeRoomSize(_spritesManager, rows, cols);
		}

		private void createEffectEvents()
		{
			evTransformToPuste = new TransformToPusteEvent(this);
			evFireBallControl = new FireBallControlEvent(this);
			evExplodeBomb = new ExplodeBombEvent(this);
			evExplodeDynamite = new ExplodeDynamiteEvent(this);
			evTransformAfterMove = new TransformAfterMoveEvent(this);
			evEndFinishAnimation = new EndFinishAnimationEvent(this);
			evEndRemind = new EndRemindEvent(this);
		}

		/// <summary>
		/// Switches the GameState display mode. Turning it off stops flames, drops the robot
		/// animation flag and restarts lit bomb effects; in both directions leftover NiszczonePudlo
		/// cells become Puste and the idle clock restarts.
		/// </summary>
		public virtual void set3DMode(bool b)
		{
			_gameState.set3DMode(b);
			if (!b)
			{
				_spritesManager.unRegisterEffectsWithEvent(evFireBallControl);
				_robotIsAnimated = false;
				FireBombsAgain();
			}
			for (int i = 0; i < Room.RowsNum; i++)
			{
				for (int j = 0; j < Room.ColsNum; j++)
				{
					if (Room.getField(i, j).Type == Field.FieldType.NiszczonePudlo)
					{
						GameState.TransformField(_spritesManager, Room.getField(i, j), Field.FieldType.Puste);
					}
				}
			}
			_lastActionTime = DateTimeHelperClass.CurrentUnixTimeMillis();
		}

		public virtual SoundEffectsManager SoundManager
		{
			get
			{
				return _soundManager;
			}
		}

		/// <summary>
		/// Ends a cell's removal animation: the cell passed as the tag becomes Puste and the effect
		/// is removed.
		/// </summary>
		private class TransformToPusteEvent : SpriteEffect.EffectEvent
		{
			private readonly InternalGameManager outerInstance;

			public TransformToPusteEvent(InternalGameManager outerInstance)
			{
				this.outerInstance = outerInstance;
			}

			public void @event(SpriteEffect thisEffect, Sprite aSprite, object aTag)
			{
				outerInstance._gameState.TransformField(outerInstance._spritesManager, (Field)aTag, Field.FieldType.Puste);
				outerInstance._spritesManager.unregisterEffect(thisEffect);
			}
		}

		/// <summary>
		/// Advances a flying flame or laser beam by one cell. The tag holds the cell the sprite is
		/// in; the cell behind it burns now. The flame flies on only while the next cell is on the
		/// board, fireDestroyable and not NoField, clearing it first. Example: a flame at (5,6)
		/// heading right, with (5,7) destroyable and (5,8) not, clears (5,7) and flies there; on
		/// arrival it burns (5,6), finds (5,8) blocked, and burns (5,7).
		/// </summary>
		private class FireBallControlEvent : SpriteEffect.EffectEvent
		{
			private readonly InternalGameManager outerInstance;

			public FireBallControlEvent(InternalGameManager outerInstance)
			{
				this.outerInstance = outerInstance;
			}

			public void @event(SpriteEffect thisEffect, Sprite aSprite, object aTag)
			{
				FlyingFireInfo ffi = (FlyingFireInfo)aTag;
				int newRow = ffi.currentRow + ffi.deltaRow, newCol = ffi.currentCol + ffi.deltaCol;

				bool boom = false; //if beyond the board or field not destroyable
				Field prevField = outerInstance.Room.getField(ffi.currentRow, ffi.currentCol);

				// remove asap old sprite and burn prev field
				if (ffi.prevField != null)
				{
					outerInstance.ExplodeField(ffi.prevField, true);
				}
				if (thisEffect != null)
				{
					// thisEffect is null on the first call from fireBonus or FireLaser.
					outerInstance.Room.unregisterMovingObject(thisEffect);
				}


				if ((newRow >= 0 && newRow < outerInstance.Room.RowsNum) && (newCol >= 0 && newCol < outerInstance.Room.ColsNum))
				{
					Field newField = outerInstance.Room.getField(newRow, newCol);
					if (newField != null && (newField.getFieldDefAttr("fireDestroyable").Equals("true")) 
					    && (newField.GroundType != Field.FieldGroundType.NoField)
					    )
					{
						outerInstance._gameState.TransformField(outerInstance._spritesManager, newField, Field.FieldType.Puste);
						FlyingFireInfo ffi2 = new FlyingFireInfo(aSprite, ffi.deltaRow, ffi.deltaCol, newRow, newCol);
						ffi2.prevField = prevField;

						SpriteEffect se = new MoveToPointEffect(aSprite, ffi2, outerInstance.evFireBallControl, newField.MainXPosition, newField.MainYPosition, 3);

						outerInstance._spritesManager.registerEffect(se);
						outerInstance.Room.registerMovingObject(se);

						outerInstance._spritesManager.unregisterSprite(aSprite);
						aSprite.Visible = true; // pokazuje bo zagubiony gdzies

						int oldFieldSpriteIndex = outerInstance._spritesManager.getSpriteIndex(prevField.FieldSprite);
						int newFieldSpriteIndex = outerInstance._spritesManager.getSpriteIndex(newField.FieldSprite);
						outerInstance._spritesManager.registerSpriteAtIndex(aSprite, oldFieldSpriteIndex > newFieldSpriteIndex ? oldFieldSpriteIndex : newFieldSpriteIndex, false);
					}
					else
					{
						boom = true;
					}
				}
				else
				{
					boom = true;
				}
				if (boom)
				{
					outerInstance._spritesManager.unregisterSprite(aSprite);
					outerInstance.ExplodeField(prevField, true);
				}
				outerInstance._spritesManager.unregisterEffect(thisEffect);
			}
		}

		/// <summary>
		/// Blows up a lit bomb: its own cell, the eight around it and the four cells two steps away
		/// in a straight line, 13 in all. Sound is requested only for the own cell and the three
		/// above it. The bomb cell becomes Puste last.
		/// </summary>
		private class ExplodeBombEvent : SpriteEffect.EffectEvent
		{
			private readonly InternalGameManager outerInstance;

			public ExplodeBombEvent(InternalGameManager outerInstance)
			{
				this.outerInstance = outerInstance;
			}

			public void @event(SpriteEffect thisEffect, Sprite aSprite, object aTag)
			{
				Field exploding = (Field)aTag;
				outerInstance.ExplodeField(exploding, true);
				outerInstance.ExplodeField(outerInstance.Room.getField(exploding.IndexRow - 1, exploding.IndexCol - 1), true);
				outerInstance.ExplodeField(outerInstance.Room.getField(exploding.IndexRow - 1, exploding.IndexCol), true);
				outerInstance.ExplodeField(outerInstance.Room.getField(exploding.IndexRow - 1, exploding.IndexCol + 1), true);
				outerInstance.ExplodeField(outerInstance.Room.getField(exploding.IndexRow + 1, exploding.IndexCol - 1), false);
				outerInstance.ExplodeField(outerInstance.Room.getField(exploding.IndexRow + 1, exploding.IndexCol), false);
				outerInstance.ExplodeField(outerInstance.Room.getField(exploding.IndexRow + 1, exploding.IndexCol + 1), false);
				outerInstance.ExplodeField(outerInstance.Room.getField(exploding.IndexRow, exploding.IndexCol - 1), false);
				outerInstance.ExplodeField(outerInstance.Room.getField(exploding.IndexRow, exploding.IndexCol + 1), false);
				outerInstance.ExplodeField(outerInstance.Room.getField(exploding.IndexRow - 2, exploding.IndexCol), false);
				outerInstance.ExplodeField(outerInstance.Room.getField(exploding.IndexRow + 2, exploding.IndexCol), false);
				outerInstance.ExplodeField(outerInstance.Room.getField(exploding.IndexRow, exploding.IndexCol - 2), false);
				outerInstance.ExplodeField(outerInstance.Room.getField(exploding.IndexRow, exploding.IndexCol + 2), false);

				outerInstance._gameState.TransformField(outerInstance._spritesManager, (Field)aTag, Field.FieldType.Puste);

				outerInstance._spritesManager.unregisterEffect(thisEffect);
			}
		}

		/// <summary>
		/// Dynamite lit by the vanisher burns only its own cell.
		/// </summary>
		private class ExplodeDynamiteEvent : SpriteEffect.EffectEvent
		{
			private readonly InternalGameManager outerInstance;

			public ExplodeDynamiteEvent(InternalGameManager outerInstance)
			{
				this.outerInstance = outerInstance;
			}

			public void @event(SpriteEffect thisEffect, Sprite aSprite, object aTag)
			{
				Field exploding = (Field)aTag;
				outerInstance.ExplodeField(exploding, true);
				outerInstance._spritesManager.unregisterEffect(thisEffect);
			}
		}

		/// <summary>
		/// Finishes a slide from makeSimpleMove: the slide sprite goes, and unless an end animation
		/// started meanwhile, the target cell becomes Robot and the player position moves.
		/// _robotIsAnimated is cleared either way, which lets onMove accept input again.
		/// </summary>
		private class TransformAfterMoveEvent : SpriteEffect.EffectEvent
		{
			private readonly InternalGameManager outerInstance;

			public TransformAfterMoveEvent(InternalGameManager outerInstance)
			{
				this.outerInstance = outerInstance;
			}

			public void @event(SpriteEffect thisEffect, Sprite aSprite, object aTag)
			{
				// move robot (alias field) here
				Field newField = (Field)aTag;
				Field robotField = outerInstance._gameState.RobotField;

				outerInstance._spritesManager.unregisterSprite(aSprite);
				if (!outerInstance._playingFinishAnimation)
				{
					outerInstance._gameState.TransformField(outerInstance._spritesManager, newField, Field.FieldType.Robot, robotField.FieldAnimNum);
					outerInstance._gameState.TransformField(outerInstance._spritesManager, robotField, Field.FieldType.Puste);
					outerInstance._gameState.PlayerMoved(newField.IndexRow, newField.IndexCol);
				}
				outerInstance.Room.unregisterMovingObject(thisEffect);
				outerInstance._robotIsAnimated = false;

				outerInstance._spritesManager.unregisterEffect(thisEffect);
			}
		}

		/// <summary>
		/// Ends the end animation; with _playingFinishAnimation false the clock runs again, while
		/// Status keeps its end value.
		/// </summary>
		private class EndFinishAnimationEvent : SpriteEffect.EffectEvent
		{
			private readonly InternalGameManager outerInstance;

			public EndFinishAnimationEvent(InternalGameManager outerInstance)
			{
				this.outerInstance = outerInstance;
			}

			public void @event(SpriteEffect thisEffect, Sprite aSprite, object aTag)
			{
				outerInstance._playingFinishAnimation = false;

				outerInstance._spritesManager.unregisterSprite(aSprite);
				outerInstance._freeObjects.Remove(aSprite);
				outerInstance._spritesManager.unregisterEffect(thisEffect);
			}
		}

		/// <summary>
		/// Restores the Robot field that animateInRobotCell emptied and turns the robot back before
		/// releasing the input lock.
		/// </summary>
		private class EndRemindEvent : SpriteEffect.EffectEvent
		{
			private readonly InternalGameManager outerInstance;

			public EndRemindEvent(InternalGameManager outerInstance)
			{
				this.outerInstance = outerInstance;
			}

			public void @event(SpriteEffect thisEffect, Sprite aSprite, object aTag)
			{
				outerInstance.GameState.TransformField(outerInstance._spritesManager, outerInstance.GameState.RobotField, Field.FieldType.Robot);
				outerInstance.GameState.TurnRobotFaceAfterRemind();
				outerInstance._robotIsAnimated = false;
				outerInstance._spritesManager.unregisterSprite(aSprite);
				outerInstance._freeObjects.Remove(aSprite);
				outerInstance._spritesManager.unregisterEffect(thisEffect);
			}
		}

		/// <summary>
		/// Playing is the only value under which moves, bonuses and scrolling act; any other value
		/// ends input for the room.
		/// </summary>
		public enum gameStatus
		{
			/// <summary>
			/// Gra w toku
			/// </summary>
			Playing = 0,

			/// <summary>
			/// Przegrana minal czas
			/// </summary>
			OutOfTime = 1,

			/// <summary>
			/// Przegrana bohater zginal w wyniku rozerwania w/g podlogi
			/// </summary>
			DestroyedByFire = 2,

			/// <summary>
			/// Przegrana bohater zginal w wyniku utonustwa w wyniku wykarczowania pod nim kladki
			/// </summary>
			DestroyedByWater = 3,

			/// <summary>
			/// Wygrana
			/// </summary>
			Finished = 4,

			/// <summary>
			/// Przegrana - inne wydarzenie
			/// </summary>
			OtherGameOver = 5
		}
	}
}
