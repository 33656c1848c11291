using System.Collections.Generic;
using System.IO;
using System.Xml;
using com.torvevio.TQ.engine;
using Tellaren;
using UnityEngine;

/// <summary>
/// The room editor's rooms, in a folder under the save folder: each is a room file with its
/// description (.desc) and preview picture (.jpg) beside it. Rooms can be cloned from each other,
/// from the game's built-in rooms and from the Workshop's.
/// </summary>
public class EditorLevelManager
{
    public const string ROOM_EXT = ".room";
    private static EditorLevelManager _theObj = null;

    /// <summary>The editor's rooms, a room file each, under the save folder.</summary>
    public static string ROOMS_DIR
    {
        get { return MainConsts.SAVE_DIR + "/rooms"; }
    }

    public static EditorLevelManager getInstance()
    {
        if (_theObj == null)
            _theObj = new EditorLevelManager();
        return _theObj;
    }

    private static string PathOf(string name, string ext)
    {
        return ROOMS_DIR + "/" + name + ext;
    }

    /// <summary>The rooms' names, read from the folder each time they are enumerated.</summary>
    private IEnumerable<string> RoomNames()
    {
        if (!Directory.Exists(ROOMS_DIR))
            yield break;
        List<string> names = new List<string>();
        foreach (string f in Directory.GetFiles(ROOMS_DIR, "*" + ROOM_EXT))
            names.Add(Path.GetFileNameWithoutExtension(f));
        names.Sort();
        foreach (string name in names)
            yield return name;
    }

    public int getRoomCount()
    {
        return new List<string>(RoomNames()).Count;
    }

    public bool isLevelReady(string name)
    {
        return File.Exists(PathOf(name, ROOM_EXT));
    }

    public void bindList(ListView list)
    {
        list.Bind(RoomNames());
    }

    /// <summary>The built-in rooms, by name.</summary>
    public void bindListBuild(ListView list)
    {
        List<string> names = new List<string>();
        foreach (XmlNode room in BuiltRooms())
            names.Add(LevelManager.GetRoomName(room));
        list.Bind(names);
    }

    private IEnumerable<XmlNode> BuiltRooms()
    {
        LevelManager lm = LevelManager.getInstance();
        for (int l = 0; l < lm.LevelsCount; l++)
            for (int i = 0; i < lm.getRoomsCount(l); i++)
                if (!lm.isRoomExternal(lm.GetRoomNode(l, i)))
                    yield return lm.GetRoomNode(l, i);
    }

    public void bindListSteamWorkshop(ListView list)
    {
        List<string> names = new List<string>();
        if (Directory.Exists(MainConsts.WORKSHOP_DIR))
            foreach (string dir in Directory.GetDirectories(MainConsts.WORKSHOP_DIR))
                names.Add(Path.GetFileName(dir));
        list.Bind(names);
    }

    public string getDescription(string name)
    {
        string file = PathOf(name, ".desc");
        return File.Exists(file) ? File.ReadAllText(file) : string.Empty;
    }

    public string getLevelContent(string name)
    {
        return File.ReadAllText(PathOf(name, ROOM_EXT));
    }

    public string getPreviewPath(string name)
    {
        return PathOf(name, ".jpg");
    }

    /// <summary>
    /// A new room of floor with the robot next to its corner, under a name not yet used: the
    /// corner field is the one a growing room copies.
    /// </summary>
    public void createEmpty()
    {
        createEmpty(UniqueName(AndroidStringsReader.GetString("new_external_room")));
    }

    public void createEmpty(string name)
    {
        System.Text.StringBuilder room = new System.Text.StringBuilder("8 8 1 1 10 120 0 0 0 0 0 0 0 0 0");
        for (int r = 0; r < 8; r++)
        {
            room.Append('\n');
            for (int c = 0; c < 8; c++)
                room.Append(c == 0 ? "" : "  ").Append(r == 1 && c == 1 ? "11" : "0").Append(" 0 0 0");
        }
        Write(name, room.Append('\n').ToString(), string.Empty);
    }

    public void createEditorClone(string name)
    {
        Write(UniqueName(name), getLevelContent(name), getDescription(name));
    }

    public void createBuiltClone(string name)
    {
        foreach (XmlNode room in BuiltRooms())
            if (LevelManager.GetRoomName(room) == name)
                Write(UniqueName(name), Resources.Load<TextAsset>("rooms/" + room.Attributes["file"].Value).text, string.Empty);
    }

    public void createSteamClone(string name)
    {
        string dir = MainConsts.WORKSHOP_DIR + "/" + name;
        string room = Directory.GetFiles(dir, "*" + ROOM_EXT)[0];
        string desc = Path.ChangeExtension(room, ".desc");
        Write(UniqueName(name), File.ReadAllText(room), File.Exists(desc) ? File.ReadAllText(desc) : string.Empty);
    }

    public void deleteRoom(string name)
    {
        foreach (string ext in new[] { ROOM_EXT, ".desc", ".jpg" })
            File.Delete(PathOf(name, ext));
    }

    /// <summary>
    /// Keeps the description under the room's new name, with its preview when the name changes.
    /// The room itself is written under the new name by GameState.SaveToFile, which then drops the
    /// old one.
    /// </summary>
    public void saveParams(string oldName, string newName, string desc)
    {
        Directory.CreateDirectory(ROOMS_DIR);
        File.WriteAllText(PathOf(newName, ".desc"), desc);
        if (oldName != newName && File.Exists(getPreviewPath(oldName)))
            File.Copy(getPreviewPath(oldName), getPreviewPath(newName), true);
    }

    /// <summary>
    /// Shares the room on the Workshop: its room file, description and roomName.txt holding its
    /// name go up as the item's content, with its preview.
    /// </summary>
    public void syncRoomWithSteam(string name)
    {
        string folder = MainConsts.SAVE_DIR + "/upload/" + name;
        if (Directory.Exists(folder))
            Directory.Delete(folder, true);
        Directory.CreateDirectory(folder);
        File.Copy(PathOf(name, ROOM_EXT), folder + "/" + name + ROOM_EXT);
        File.WriteAllText(folder + "/" + name + ".desc", getDescription(name));
        File.WriteAllText(folder + "/roomName.txt", name);
        SteamFacade.uploadItem(name, getDescription(name), Path.GetFullPath(folder), Path.GetFullPath(getPreviewPath(name)));
    }

    private string UniqueName(string name)
    {
        string unique = name;
        for (int i = 2; isLevelReady(unique); i++)
            unique = name + " " + i;
        return unique;
    }

    private void Write(string name, string room, string desc)
    {
        Directory.CreateDirectory(ROOMS_DIR);
        File.WriteAllText(PathOf(name, ROOM_EXT), room);
        File.WriteAllText(PathOf(name, ".desc"), desc);
    }
}
