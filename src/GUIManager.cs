using System;
using com.torvevio.TQ.engine;
using Tellaren;
using UnityEngine;

/// <summary>
/// Per-frame input dispatcher and immediate-mode overlay. It turns Unity mouse and key state into
/// GameManager events, sets the language and owns the store client's lifetime.
/// </summary>
public class GUIManager: MonoBehaviour {
  public ResHolder rsHolder;

  private Font mainFont;
  private Texture2D cursorPointer;
  private GameState gs;
  private GameManager _gameManager;
  private GUIStyle mainStyle;
  private Rect VER_RECT;
  private bool menuDisabled;
  private bool _cachedMouseButtonUp = false;
  private bool _cachedMouseButtonDown = false;
  private bool _cachedMouseMoving = false;
  public MessageSystem Messages;
  private bool _linkClick;
  private Vector3 _cachedMousePosition = Vector3.zero;
  private Vector2 _cachedMPCorrect = Vector2.zero;

  private float fps_accum = 0;
  private int fps_frames = 0;
  private float fps_timeleft;
  private float fps = 0;
  private GUIStyle fpsStyle;

  public void showMessage(string aTxt, MessageSystem.ButtonOKClicked onClick, string btnID) {
    Messages.showMessage(aTxt, onClick, btnID);
  }

  public void showMessage(string aTxt, MessageSystem.ButtonOKClicked onClick) {
    showMessage(aTxt, onClick, "btn_close");
  }

  // Use this for initialization
  void Start() {
    AndroidStringsReader.LoadLocalization("system");
    gs = GameState.getInstance();
    _gameManager = gameObject.GetComponent<GameManager>();
    mainFont = Resources.Load ("font_rp", typeof(Font)) as Font;
    cursorPointer = rsHolder.FindTexture("cursorPointer");
    setPointerCursor();
    fps_timeleft = 0.5f;
    fpsStyle = new GUIStyle();
    fpsStyle.font = mainFont;
    fpsStyle.normal.textColor = Color.red;

    _cachedMouseMoving = false;
    mainStyle = new GUIStyle();
    mainStyle.font = mainFont;
    // Font size scales with the screen. For example, a 1080-pixel-high screen gives a size of 19.
    mainStyle.fontSize = Screen.height / 56;
    mainStyle.normal.textColor = Color.white;
    _linkClick = false;
    menuDisabled = false;
    Messages.initMessageSystem(mainFont, rsHolder);
    string postfix = "system";

    // If the store client failed to start, the menu is disabled and the only way on is the
    // message's button, which quits the game.
    if (MainConsts.STEAM && !SteamFacade.SteamIsInitialized) {
      menuDisabled = true;
      Messages.showMessage("Cannot initialize Steam API. Check if Steam client is working properly.",
        new MessageSystem.ButtonOKClicked(ForceShutdown), "btn_close");
    } else if (MainConsts.STEAM) {
      try {
        postfix = SteamFacade.getLang();
      } catch (Exception) {
        postfix = "system";
      }
    }

    // The "system" localization is already loaded at the start of this method; only a
    // store-reported language loads a second time.
    if (postfix != "system") {
      AndroidStringsReader.LoadLocalization(postfix);
    }
    calcRectangles();
    LoadingManager.getInstance().onStartScene();
  }

  public void calcRectangles() {
    Vector2 versionSize = mainStyle.CalcSize(new GUIContent(
      AndroidStringsReader.GetString("app_name") + " "
      + AndroidStringsReader.GetString("splash_version")
      + " " + MainConsts.VERSION_STR_N + MainConsts.VERSION_STR + "WIN32"));
    VER_RECT = new Rect(ResolutionSettings.width() - versionSize.x,
      ResolutionSettings.height() * 0.99f - versionSize.y,
      versionSize.x,
      versionSize.y);
  }

  public bool findIfMouseInterfereWithGUI(Vector3 mousePos) {
    // Unity mouse Y counts from the bottom while GUI rectangles count from the top, so Y is
    // flipped before the hit test.
    Vector3 mousePoint = new Vector3(mousePos.x, Screen.height - mousePos.y);
    if (Messages.getActiveMessage() != null) {
      if (Messages.theRect().Contains(mousePoint)) {
        return true;
      }
    }
    return false;
  }

  // Update is called once per frame
  void Update() {
    _cachedMouseButtonUp = Input.GetMouseButtonUp(0);
    _cachedMouseButtonDown = Input.GetMouseButtonDown(0);
    _cachedMousePosition = Input.mousePosition;

    // Move and hover events are sent only when the flipped position changes. A drag move is sent
    // only between a press and a release.
    if (_cachedMPCorrect.x != _cachedMousePosition.x
       || _cachedMPCorrect.y !=Screen.height - _cachedMousePosition.y) {
      _cachedMPCorrect.x = _cachedMousePosition.x;
      _cachedMPCorrect.y = Screen.height - _cachedMousePosition.y;

      if (_cachedMouseMoving && (!_cachedMouseButtonUp)) {
        _gameManager.onMouseClick(MotionEvent.ACTION_MOVE, (int) _cachedMPCorrect.x, (int) _cachedMPCorrect.y);
      }
      _gameManager.onMouseOver((int) _cachedMPCorrect.x, (int) _cachedMPCorrect.y);
    }
    // The press is sent after any move in the same frame, so it uses the position that has just
    // been updated.
    if (_cachedMouseButtonDown) {
      _linkClick = true;
      _cachedMouseMoving = true;
      _gameManager.onMouseClick(MotionEvent.ACTION_DOWN, (int) _cachedMPCorrect.x, (int) _cachedMPCorrect.y);
    }
    if (_cachedMouseButtonUp) {
      _cachedMouseMoving = false;
      _gameManager.onMouseClick(MotionEvent.ACTION_UP, (int) _cachedMPCorrect.x, (int) _cachedMPCorrect.y);
    }

    if (_gameManager != null && _gameManager.getSettings() != null) {
      // Only one direction key is handled per frame, in the order left, up, right, down. Digits
      // come next, and noKey is sent when none of these is pressed.
      if (Input.GetKey(_gameManager.getSettings().getldKey().ToLower())) {
        _gameManager.onKeyClick(KeyCode.LeftArrow);
      } else if (Input.GetKey(_gameManager.getSettings().getlgKey().ToLower())) {
        _gameManager.onKeyClick(KeyCode.UpArrow);
      } else if (Input.GetKey(_gameManager.getSettings().getpgKey().ToLower())) {
        _gameManager.onKeyClick(KeyCode.RightArrow);
      } else if (Input.GetKey(_gameManager.getSettings().getpdKey().ToLower())) {
        _gameManager.onKeyClick(KeyCode.DownArrow);
      } else if (Input.inputString != string.Empty &&
        Input.inputString.CompareTo("0") >= 0 && Input.inputString.CompareTo("9") <= 0) {
        _gameManager.onKeyBarClick(Input.inputString);
      } else {
        _gameManager.noKey();
      }
    }

    LoadingManager.getInstance().onUpdate();

    if (MainConsts.DEBUG_MODE) {
      fps_timeleft -= Time.deltaTime;
      // This sums instantaneous frame rates and averages them every 0.5 s. For example, 30 frames
      // at 60 fps give 60.
      fps_accum += Time.timeScale / Time.deltaTime;
      fps_frames++;

      if (fps_timeleft <= 0.0) {
        fps = fps_accum / fps_frames;
        fps_timeleft = 0.5f;
        fps_accum = 0;
        fps_frames = 0;
      }
    }
  }

  void OnGUI() {
    GUI.depth = 3;
    if (menuDisabled) {
      return;
    }

    _gameManager.getSpritesManager().onDraw(this, Screen.width, Screen.height);

    if (MainConsts.DEBUG_MODE) {
      if (GUI.Button(new Rect(Screen.width - 150, Screen.height * 0.4f, 150, 20), "Reset Scene")) {
        gs.resetScene(_gameManager);
      }
      if (GUI.Button(new Rect(Screen.width - 150, Screen.height * 0.45f, 150, 20), "Dump room")) {
        _gameManager.DumpRoom();
      }
    }

    makeGameButtons();

    string txtLeft = string.Empty;
    // A pending load takes priority over the download progress message. The text is then not drawn
    // here.
    if (LoadingManager.getInstance().getLastDownloadRequest() != string.Empty) {
      txtLeft = LoadingManager.getInstance().getDownloadProgressMessage();
    }
    if (LoadingManager.getInstance().getLastLoadRequest() != string.Empty) {
      txtLeft = AndroidStringsReader.GetString("btn_loadinglevel");
    }

    // The click flags are cleared after drawing so a press is not handled twice in one frame.
    // Update sets them again each frame.
    _cachedMouseButtonUp = false;
    _cachedMouseButtonDown = false;

    if (MainConsts.DEBUG_MODE) {
      GUI.Label(new Rect(200, Screen.height - 30, 30, 30), string.Empty + fps, fpsStyle);
    }
  }

  public void drawStartMenu() {
    GUI.Label(VER_RECT, AndroidStringsReader.GetString("app_name") + " "
      + AndroidStringsReader.GetString("splash_version")
      + " " + MainConsts.VERSION_STR_N + MainConsts.VERSION_STR + "WIN32", mainStyle);
    // _linkClick is set by any press and consumed on the next draw of the start menu, so only a
    // press inside the version text opens the link.
    if (_linkClick) {
      if (VER_RECT.Contains(_cachedMPCorrect)) {
        openUrl("http://game-studio.example/index.php");
      }
      _linkClick = false;
    }
  }

  private void openUrl(string url) {
    Application.OpenURL(url);
  }

  private void makeGameButtons() {
  }

  public GameObject findIfRaycastingSprite(Vector2 point) {
    Ray ray = Camera.main.ScreenPointToRay(point);
    var hits = Physics.RaycastAll (ray, 100f);
    // The first hit with a collider is returned. RaycastAll does not order its hits, so the object
    // returned is not necessarily the nearest one.
    foreach (var hit in hits) {
      if (hit.collider != null) {
        MainConsts.DebugLog("item dragging hit: " + hit.transform.name);
        return hit.transform.gameObject;
      }
    }
    return null;
  }

  public Font getMainFont() {
    return mainFont;
  }

  public void setPointerCursor() {
    Cursor.SetCursor(cursorPointer, new Vector2(0, 0), CursorMode.Auto);
  }

  void OnApplicationQuit() {
    SaveManager.getInstance().SaveGame();
    // The game is saved before the store client shuts down.
    if (MainConsts.STEAM) {
      SteamFacade.SteamAPI_Shutdown();
      MainConsts.DebugLog("Steam shutdown done");
    }
  }

  void Awake() {
    // Awake runs before Start, so SteamIsInitialized is already final when Start reads it. An
    // exception from init counts as failure.
    if (MainConsts.STEAM) {
      SteamFacade.SteamIsInitialized = false;
      try {
        SteamFacade.SteamIsInitialized = SteamFacade.SteamAPI_Init();
        MainConsts.DebugLog("Steam init done");
        SteamFacade.SteamAPI_RestartAppIfNecessary(MainConsts.STEAM_ID);
      } catch (Exception) {
        SteamFacade.SteamIsInitialized = false;
      }
    }
  }

  private void ForceShutdown() {
    Application.Quit();
  }
}
