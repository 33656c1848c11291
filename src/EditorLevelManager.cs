using System;
using Tellaren;

/// <summary>
/// The room editor's rooms and the rooms they can be cloned from. Written by the issue 'Room editor'.
/// </summary>
public class EditorLevelManager
{
    private const string Todo = "issue 'Room editor'";
    public const string ROOM_EXT = ".room";

    /// <summary>The editor's rooms, a room file each, under the save folder.</summary>
    public static string ROOMS_DIR
    {
        get { return MainConsts.SAVE_DIR + "/rooms"; }
    }

    private static EditorLevelManager _theObj = null;

    public static EditorLevelManager getInstance()
    {
        if (_theObj == null)
            _theObj = new EditorLevelManager();
        return _theObj;
    }

    public int getRoomCount() { throw new NotImplementedException(Todo); }
    public void bindList(ListView list) { throw new NotImplementedException(Todo); }
    public void bindListBuild(ListView list) { throw new NotImplementedException(Todo); }
    public void bindListSteamWorkshop(ListView list) { throw new NotImplementedException(Todo); }
    public string getDescription(string name) { throw new NotImplementedException(Todo); }
    public string getLevelContent(string name) { throw new NotImplementedException(Todo); }
    public void createEmpty() { throw new NotImplementedException(Todo); }
    public void createEmpty(string name) { throw new NotImplementedException(Todo); }
    public void createEditorClone(string name) { throw new NotImplementedException(Todo); }
    public void createBuiltClone(string name) { throw new NotImplementedException(Todo); }
    public void createSteamClone(string name) { throw new NotImplementedException(Todo); }
    public void deleteRoom(string name) { throw new NotImplementedException(Todo); }
    public void saveParams(string oldName, string newName, string desc) { throw new NotImplementedException(Todo); }
    public void syncRoomWithSteam(string name) { throw new NotImplementedException("issue 'Steam Workshop rooms'"); }
    public string getPreviewPath(string name) { throw new NotImplementedException(Todo); }
    public bool isLevelReady(string name) { throw new NotImplementedException(Todo); }
}
