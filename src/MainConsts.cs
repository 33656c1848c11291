using UnityEngine;

/// <summary>
/// Build-wide switches and constants. This is the Steam build for Windows ("WIN32"), full version,
/// with the room editor.
/// </summary>
public static class MainConsts
{
    public static bool STEAM = true;
    public static bool FREEVER = false;
    public static bool EDITOR_MODE = true;
    public static bool DEBUG_MODE = false;
    public static bool DEBUG_GAMESTATE_SAVE = false;

    public const uint MAX_WORKSHOP_ITEMS = 100;
    /// <summary>Steam's development app id, used until the game is given its own.</summary>
    public const uint STEAM_ID = 480;

    public const int DEFAULT_MUSIC_VOLUME = 80;
    public const int DEFAULT_FX_VOLUME = 100;
    public const int HIGHLIGHTED_GUI_ALPHA = 160;
    /// <summary>Seconds a message without a button stays on screen.</summary>
    public const float MESSAGE_TIME = 3f;

    public const string VERSION_STR_N = "1.0.0";
    public const string VERSION_STR = " ";

    public static string SAVE_DIR
    {
        get { return Application.persistentDataPath + "/save"; }
    }

    public static string WORKSHOP_DIR
    {
        get { return Application.persistentDataPath + "/workshop"; }
    }

    public static void DebugLog(string msg)
    {
        Debug.Log(msg);
    }
}
