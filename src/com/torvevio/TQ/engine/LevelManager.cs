using System;
using System.Xml;

namespace com.torvevio.TQ.engine
{
	/// <summary>
	/// The level list and its rooms. Written by the issue 'Levels and rooms'.
	/// </summary>
	public class LevelManager
	{
		private const string Todo = "issue 'Levels and rooms'";
		public static double ROOMCOST = 1.0;
		private static LevelManager _theObj = null;

		public static LevelManager getInstance()
		{
			if (_theObj == null)
				_theObj = new LevelManager();
			return _theObj;
		}

		public virtual int LevelsCount { get { throw new NotImplementedException(Todo); } }
		public virtual int getRoomsCount(int level) { throw new NotImplementedException(Todo); }
		public virtual XmlNode GetRoomNode(int level, int index) { throw new NotImplementedException(Todo); }
		public virtual XmlNode GetRoomNodeByFileName(string file, int level) { throw new NotImplementedException(Todo); }
		public virtual XmlNode getLevelNode(int level) { throw new NotImplementedException(Todo); }
		public virtual XmlNode FindClosedRoom(string file) { throw new NotImplementedException(Todo); }
		public virtual string getLevelName(int level) { throw new NotImplementedException(Todo); }
		public virtual string getLevelBmp(int level) { throw new NotImplementedException(Todo); }
		public virtual bool isRoomExternal(XmlNode roomNode) { throw new NotImplementedException(Todo); }
		public virtual void InitLevelInfo() { throw new NotImplementedException(Todo); }
		public static string GetRoomName(XmlNode roomNode) { throw new NotImplementedException(Todo); }
		public static string LoadXmlAssetFile(string path) { throw new NotImplementedException(Todo); }
	}
}
