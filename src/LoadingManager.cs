/// <summary>
/// Tracks a room being loaded or downloaded, for the loading text; the game loads its rooms at once,
/// so no request stays pending and the texts stay empty.
/// </summary>
public class LoadingManager
{
    private static LoadingManager _theObj = null;
    private string _lastLoadRequest = string.Empty;
    private string _lastDownloadRequest = string.Empty;

    public static LoadingManager getInstance()
    {
        if (_theObj == null)
            _theObj = new LoadingManager();
        return _theObj;
    }

    public void onStartScene()
    {
        _lastLoadRequest = string.Empty;
        _lastDownloadRequest = string.Empty;
    }

    public void onUpdate()
    {
    }

    public string getLastLoadRequest()
    {
        return _lastLoadRequest;
    }

    public string getLastDownloadRequest()
    {
        return _lastDownloadRequest;
    }

    public string getDownloadProgressMessage()
    {
        return string.Empty;
    }
}
