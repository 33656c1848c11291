using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using com.torvevio.gameUtils;
using UnityEngine;

namespace com.torvevio.TQ.engine
{
	/// <summary>
	/// The room being played: its board, the robot's place and the counters of the play. The room
	/// text holds all of it, space separated: columns, rows, the robot's row and column, base score,
	/// time left, score, steps, keys, save, fire, vanisher and undo bonuses held, fire and
	/// undo-or-load bonuses used; then
	/// for each row, for each column, the field's and the ground's oldStyleVal, each with its
	/// animation frame. Built-in rooms are under Resources/rooms; the editor's in its folder; a
	/// Workshop room is the room file in its folder under the Workshop folder.
	/// </summary>
	public class GameState
	{
		private static Dictionary<Field.FieldType, FieldDefinition> _fieldDefs;
		private static Dictionary<Field.FieldGroundType, FieldDefinition> _groundDefs;
		private static Dictionary<int, Field.FieldType> _fieldByValue;
		private static Dictionary<int, Field.FieldGroundType> _groundByValue;

		private Room _room;
		private SpriteTemplatesHolder _holder;
		private string _roomFile;
		private int _playersRow, _playersCol;
		private int[] _counters = new int[11];

		private const int BASESCORE = 0, TIMELEFT = 1, SCORE = 2, STEPS = 3, KEYS = 4, SAVES = 5, FIRES = 6, VANISHERS = 7, UNDOS = 8, FIREUSED = 9, UNDOUSED = 10;

		/// <summary>
		/// A room of the Workshop's rooms level is read from the Workshop's folder; other
		/// external rooms from the editor's, then the Workshop's.
		/// </summary>
		public GameState(SpritesManager sprMan, SpriteTemplatesHolder holder, string roomFile, bool isExternal, bool isWorkshop)
		{
			_holder = holder;
			_roomFile = roomFile;
			LoadDefinitions();
			string content = ReadRoom(roomFile, isExternal, isWorkshop);
			if (content != null)
			{
				LoadRoom(sprMan, holder, content, roomFile);
			}
		}

		private static string ReadRoom(string roomFile, bool isExternal, bool isWorkshop)
		{
			if (!isExternal)
			{
				TextAsset asset = Resources.Load<TextAsset>("rooms/" + roomFile);
				return asset == null ? null : asset.text;
			}
			string file = EditorLevelManager.ROOMS_DIR + "/" + roomFile + EditorLevelManager.ROOM_EXT;
			if (!isWorkshop && File.Exists(file))
				return File.ReadAllText(file);
			string dir = MainConsts.WORKSHOP_DIR + "/" + roomFile;
			if (Directory.Exists(dir))
				foreach (string f in Directory.GetFiles(dir, "*" + EditorLevelManager.ROOM_EXT))
					return File.ReadAllText(f);
			return null;
		}

		/// <summary>Reads the field and ground definitions of assets/fields once.</summary>
		private static void LoadDefinitions()
		{
			if (_fieldDefs != null)
				return;
			_fieldDefs = new Dictionary<Field.FieldType, FieldDefinition>();
			_groundDefs = new Dictionary<Field.FieldGroundType, FieldDefinition>();
			_fieldByValue = new Dictionary<int, Field.FieldType>();
			_groundByValue = new Dictionary<int, Field.FieldGroundType>();
			XmlTextReader reader = new XmlTextReader(new StringReader(LevelManager.LoadXmlAssetFile("assets/fields")));
			while (reader.Read())
			{
				if (reader.NodeType != XmlNodeType.Element || reader.GetAttribute("type") == null)
					continue;
				int value = int.Parse(reader.GetAttribute("oldStyleVal"), CultureInfo.InvariantCulture);
				if (reader.Name == "field")
				{
					Field.FieldType t = (Field.FieldType)Enum.Parse(typeof(Field.FieldType), reader.GetAttribute("type"));
					_fieldDefs[t] = new FieldDefinition(reader);
					_fieldByValue[value] = t;
				}
				else
				{
					Field.FieldGroundType t = (Field.FieldGroundType)Enum.Parse(typeof(Field.FieldGroundType), reader.GetAttribute("type"));
					_groundDefs[t] = new FieldDefinition(reader);
					_groundByValue[value] = t;
				}
			}
		}

		public virtual Room Room
		{
			get { return _room; }
		}

		public virtual Field RobotField
		{
			get { return _room.getField(_playersRow, _playersCol); }
		}

		public virtual int PlayersRow
		{
			get { return _playersRow; }
		}

		public virtual int PlayersCol
		{
			get { return _playersCol; }
		}

		public virtual int Score
		{
			get { return _counters[SCORE]; }
		}

		public virtual int Steps
		{
			get { return _counters[STEPS]; }
			set { _counters[STEPS] = value; }
		}

		/// <summary>Points the room is worth; a pair of containers and a coin score from it.</summary>
		public virtual int BaseScore
		{
			get { return _counters[BASESCORE]; }
			set { _counters[BASESCORE] = value; }
		}

		public virtual int TimeLeft
		{
			get { return _counters[TIMELEFT]; }
			set { _counters[TIMELEFT] = value; }
		}

		public virtual int Keys
		{
			get { return _counters[KEYS]; }
			set { _counters[KEYS] = value; }
		}

		public virtual int BonusSaves
		{
			get { return _counters[SAVES]; }
			set { _counters[SAVES] = value; }
		}

		public virtual int BonusFires
		{
			get { return _counters[FIRES]; }
			set { _counters[FIRES] = value; }
		}

		public virtual int BonusVanishers
		{
			get { return _counters[VANISHERS]; }
			set { _counters[VANISHERS] = value; }
		}

		public virtual int BonusCofnRuch
		{
			get { return _counters[UNDOS]; }
			set { _counters[UNDOS] = value; }
		}

		/// <summary>Fire and vanisher bonuses used.</summary>
		public virtual int FireBonusUsed
		{
			get { return _counters[FIREUSED]; }
			set { _counters[FIREUSED] = value; }
		}

		/// <summary>Undo and load bonuses used.</summary>
		public virtual int UndoSaveBonusUsed
		{
			get { return _counters[UNDOUSED]; }
			set { _counters[UNDOUSED] = value; }
		}

		public virtual void addPoints(int points)
		{
			_counters[SCORE] += points;
		}

		/// <summary>
		/// What a matched pair of the type scores: the base score for each container of that type
		/// on the board, the pair included, so the first pairs of a crowded type are worth most.
		/// </summary>
		public virtual int getPointsForBoxAmount(Field.FieldType boxType)
		{
			int amount = 0;
			for (int r = 0; r < _room.RowsNum; r++)
				for (int c = 0; c < _room.ColsNum; c++)
					if (_room.getField(r, c).Type == boxType)
						amount++;
			return BaseScore * Math.Max(amount, 2);
		}

		public virtual void PlayerMoved(int row, int col)
		{
			_playersRow = row;
			_playersCol = col;
		}

		public virtual void TransformField(SpritesManager sprMan, Field field, Field.FieldType type)
		{
			field.TransformField(sprMan, _fieldDefs[type], type);
		}

		public virtual void TransformField(SpritesManager sprMan, Field field, Field.FieldType type, int animNum)
		{
			field.TransformField(sprMan, _fieldDefs[type], type);
			field.FieldSprite.ForceAnimationFrame(animNum);
		}

		public virtual void TransformGround(SpritesManager sprMan, Field field, Field.FieldGroundType type)
		{
			field.TransformGround(sprMan, _groundDefs[type], _holder, type);
		}

		/// <summary>The robot looks ahead again after it turned to remind the player of it.</summary>
		public virtual void TurnRobotFaceAfterRemind()
		{
			RobotField.FieldSprite.ForceAnimationFrame(0);
		}

		public virtual string StringContent
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(_room.ColsNum).Append(' ').Append(_room.RowsNum).Append(' ').Append(_playersRow).Append(' ').Append(_playersCol);
				foreach (int counter in _counters)
					sb.Append(' ').Append(counter);
				for (int r = 0; r < _room.RowsNum; r++)
				{
					sb.Append('\n');
					for (int c = 0; c < _room.ColsNum; c++)
					{
						Field f = _room.getField(r, c);
						sb.Append(c == 0 ? "" : "  ").Append(_fieldDefs[f.Type].getDefAttr("oldStyleVal")).Append(' ').Append(f.FieldAnimNum)
							.Append(' ').Append(_groundDefs[f.GroundType].getDefAttr("oldStyleVal")).Append(' ').Append(f.GroundAnimNum);
					}
				}
				sb.Append('\n');
				return sb.ToString();
			}
		}

		/// <summary>
		/// Puts the room of the text in place of the one there is (keeping where the board is on
		/// screen) and registers its sprites.
		/// </summary>
		public virtual void LoadRoom(SpritesManager sprMan, SpriteTemplatesHolder holder, string content, string roomName)
		{
			string[] tokens = content.Split(new char[] { ' ', '\n', '\r', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			int cols = int.Parse(tokens[0], CultureInfo.InvariantCulture);
			int rows = int.Parse(tokens[1], CultureInfo.InvariantCulture);
			int robotRow = int.Parse(tokens[2], CultureInfo.InvariantCulture);
			int robotCol = int.Parse(tokens[3], CultureInfo.InvariantCulture);
			int[] counters = new int[_counters.Length];
			int at = 4;
			for (int i = 0; i < counters.Length; i++)
				counters[i] = int.Parse(tokens[at++], CultureInfo.InvariantCulture);

			Room room = new Room(holder, rows, cols);
			for (int r = 0; r < rows; r++)
			{
				for (int c = 0; c < cols; c++)
				{
					Field.FieldType ft = _fieldByValue[int.Parse(tokens[at++], CultureInfo.InvariantCulture)];
					sbyte anim = sbyte.Parse(tokens[at++], CultureInfo.InvariantCulture);
					Field.FieldGroundType gt = _groundByValue[int.Parse(tokens[at++], CultureInfo.InvariantCulture)];
					sbyte groundAnim = sbyte.Parse(tokens[at++], CultureInfo.InvariantCulture);
					room.InsertField(sprMan, _fieldDefs[ft], _groundDefs[gt], r, c, ft, anim, gt, groundAnim);
				}
			}

			if (_room != null)
			{
				_room.unregisterSprites(sprMan);
				room.ChangeBoardDeltas(null, 0, 0, _room.ScreenBoardDeltaX, _room.ScreenBoardDeltaY);
			}
			_room = room;
			_counters = counters;
			PlayerMoved(robotRow, robotCol);
			_room.RegisterDrawOrder();
		}

		/// <summary>
		/// Writes the room, as it is now, to the editor's room of that name; an editor room saved
		/// under another name is renamed so.
		/// </summary>
		public virtual void SaveToFile(string name)
		{
			Directory.CreateDirectory(EditorLevelManager.ROOMS_DIR);
			File.WriteAllText(EditorLevelManager.ROOMS_DIR + "/" + name + EditorLevelManager.ROOM_EXT, StringContent);
			if (_roomFile != name && EditorLevelManager.getInstance().isLevelReady(_roomFile))
				EditorLevelManager.getInstance().deleteRoom(_roomFile);
		}

		/// <summary>Makes the board rows by cols, for saving; new fields copy the first field.</summary>
		public virtual void changeRoomSize(SpritesManager sprMan, int rows, int cols)
		{
			_room.ChangeRoomSize(rows, cols);
		}

		public virtual void set3DMode(bool mode3D)
		{
			_room.set3DMode(mode3D);
		}
	}
}
