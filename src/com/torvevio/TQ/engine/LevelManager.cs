using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

namespace com.torvevio.TQ.engine
{
	/// <summary>
	/// The level list: the built-in levels of assets/levels, each &lt;level name bmp [final]&gt;
	/// holding &lt;room file name [free] mrb [instFrame]&gt;, then a level of the editor's rooms and
	/// a level of the Workshop's rooms when there are any. Their room nodes carry external, and a
	/// room's file is then its name in the editor's or the Workshop's folder.
	/// </summary>
	public class LevelManager
	{
		/// <summary>Experience a room costs to open for each point of its mrb.</summary>
		public static double ROOMCOST = 1.2;
		private static LevelManager _theObj = null;

		private XmlDocument _doc;
		private List<XmlNode> _levels;

		private LevelManager()
		{
			InitLevelInfo();
		}

		public static LevelManager getInstance()
		{
			if (_theObj == null)
				_theObj = new LevelManager();
			return _theObj;
		}

		/// <summary>Reads the level list again, with the user rooms there are now.</summary>
		public virtual void InitLevelInfo()
		{
			_doc = new XmlDocument();
			_doc.LoadXml(LoadXmlAssetFile("assets/levels"));
			_levels = new List<XmlNode>();
			foreach (XmlNode level in _doc.SelectNodes("/levels/level"))
				_levels.Add(level);

			List<string> editorRooms = new List<string>();
			if (Directory.Exists(EditorLevelManager.ROOMS_DIR))
				foreach (string f in Directory.GetFiles(EditorLevelManager.ROOMS_DIR, "*" + EditorLevelManager.ROOM_EXT))
					editorRooms.Add(Path.GetFileNameWithoutExtension(f));
			List<string> workshopRooms = new List<string>();
			if (Directory.Exists(MainConsts.WORKSHOP_DIR))
				foreach (string d in Directory.GetDirectories(MainConsts.WORKSHOP_DIR))
					workshopRooms.Add(Path.GetFileName(d));
			AddUserLevel(AndroidStringsReader.GetString("externalLevelDescription"), "editor", editorRooms);
			AddUserLevel(AndroidStringsReader.GetString("externalLevelNameSteam"), "workshop", workshopRooms);
		}

		private void AddUserLevel(string name, string kind, List<string> rooms)
		{
			if (rooms.Count == 0)
				return;
			rooms.Sort();
			XmlElement level = _doc.CreateElement("level");
			level.SetAttribute("name", name);
			level.SetAttribute("bmp", "ramkalev2");
			foreach (string room in rooms)
			{
				XmlElement node = _doc.CreateElement("room");
				node.SetAttribute("file", room);
				node.SetAttribute("name", room);
				node.SetAttribute("external", kind);
				level.AppendChild(node);
			}
			_levels.Add(level);
		}

		public virtual int LevelsCount
		{
			get { return _levels.Count; }
		}

		public virtual XmlNode getLevelNode(int level)
		{
			if (level < 0 || level >= _levels.Count)
				return null;
			return _levels[level];
		}

		public virtual string getLevelName(int level)
		{
			return getLevelNode(level).Attributes["name"].Value;
		}

		/// <summary>The id of the level's frame template.</summary>
		public virtual string getLevelBmp(int level)
		{
			return getLevelNode(level).Attributes["bmp"].Value;
		}

		public virtual int getRoomsCount(int level)
		{
			XmlNode node = getLevelNode(level);
			return node == null ? 0 : node.SelectNodes("room").Count;
		}

		/// <summary>The index-th room of the level, or null when there is none.</summary>
		public virtual XmlNode GetRoomNode(int level, int index)
		{
			XmlNode node = getLevelNode(level);
			if (node == null || index < 0)
				return null;
			return node.SelectNodes("room")[index];
		}

		/// <summary>The room with the file in the level, or in any level when level is -1.</summary>
		public virtual XmlNode GetRoomNodeByFileName(string file, int level)
		{
			for (int l = 0; l < _levels.Count; l++)
			{
				if (level != -1 && l != level)
					continue;
				foreach (XmlNode room in _levels[l].SelectNodes("room"))
					if (room.Attributes["file"].Value == file)
						return room;
			}
			return null;
		}

		/// <summary>
		/// The level, when it holds the file or is -1 (a room played from the editor); otherwise
		/// the first level that holds it, as for the next closed room in another level.
		/// </summary>
		public virtual int GetRoomLevel(string file, int level)
		{
			if (level == -1 || GetRoomNodeByFileName(file, level) != null)
				return level;
			XmlNode room = GetRoomNodeByFileName(file, -1);
			return room == null ? level : _levels.IndexOf(room.ParentNode);
		}

		/// <summary>
		/// The first built-in room after the file's one, going round the list, that is not open yet;
		/// null when all are open.
		/// </summary>
		public virtual XmlNode FindClosedRoom(string file)
		{
			List<XmlNode> rooms = new List<XmlNode>();
			int start = 0;
			foreach (XmlNode level in _levels)
				foreach (XmlNode room in level.SelectNodes("room"))
				{
					if (isRoomExternal(room))
						continue;
					rooms.Add(room);
					if (room.Attributes["file"].Value == file)
						start = rooms.Count;
				}
			for (int i = 0; i < rooms.Count; i++)
			{
				XmlNode room = rooms[(start + i) % rooms.Count];
				if (!PlayerStats.getObj().isRoomOpen(room))
					return room;
			}
			return null;
		}

		/// <summary>Whether the room is one of the editor's or the Workshop's; false for null.</summary>
		public virtual bool isRoomExternal(XmlNode roomNode)
		{
			return roomNode != null && roomNode.Attributes["external"] != null;
		}

		public static string GetRoomName(XmlNode roomNode)
		{
			return roomNode.Attributes["name"].Value;
		}

		/// <summary>The text of an XML asset under Resources, by path without extension.</summary>
		public static string LoadXmlAssetFile(string path)
		{
			return Resources.Load<TextAsset>(path).text;
		}
	}
}
