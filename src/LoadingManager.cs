/// <summary>
/// Tracks a room being loaded or downloaded, for the loading text; the game loads its rooms at once,
/// so no request is ever pending and the texts stay empty.
/// </summary>
public class LoadingManager
{
    private static LoadingManager _theObj = null;

    public static LoadingManager getInstance()
    {
        if (_theObj == null)
            _theObj = new LoadingManager();
        return _theObj;
    }

    public void onStartScene()
    {
    }

    public void onUpdate()
    {
    }

    public string getLastLoadRequest()
    {
        return string.Empty;
    }

    public string getLastDownloadRequest()
    {
        return string.Empty;
    }

    public string getDownloadProgressMessage()
    {
        return string.Empty;
    }
}
