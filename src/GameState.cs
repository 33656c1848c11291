/// <summary>
/// The scene state: the number of the scene the player is in, kept in the save under "scene".
/// </summary>
public class GameState
{
    private static GameState _theObj = null;

    public static GameState getInstance()
    {
        if (_theObj == null)
            _theObj = new GameState();
        return _theObj;
    }

    public string getSceneNumber()
    {
        return SaveManager.getInstance().getStringKey("scene");
    }

    /// <summary>Forgets all progress but the scene number, in the save file too.</summary>
    public void resetScene(GameManager gm)
    {
        SaveManager.getInstance().Reset(getSceneNumber());
        SaveManager.getInstance().SaveGame();
    }
}
