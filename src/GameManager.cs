/*
 * Keeps the game's single current screen (a DialogPage) and switches it in response to dialog ids
 * that pages report back through onChildClicked. Every switch unloads the old page, builds the new
 * one with this manager and the shared SpritesManager, writes the chosen room and level to
 * SaveManager, then loads the new page. Unity calls Awake, then Start, then Update; the first
 * Update does the one-time setup, copies installed Steam workshop rooms into a local folder when
 * Steam is active, and opens the start menu. After that, Update forwards movement to the game page
 * on every frame and runs animation, physics and page timers on a slower fixed tick. Editor, clone
 * and settings screens are Unity canvases rather than DialogPages, so while they are open the
 * current page is null, and the end* methods return from them.
 */
using UnityEngine;
using System;

using com.torvevio.gameUtils;
using com.torvevio.TQ;
using com.torvevio.TQ.engine;
using Valve.Interop;

using System.IO;
using System.Text;
using System.Text.RegularExpressions;


public class GameManager : MonoBehaviour
{
    /// <summary>
    /// GameState singleton, cached in Start and handed out by getState.
    /// </summary>
    private GameState gs;
    public Canvas canvasSettings;
    public Canvas canvasEditorRoomList;
    public Canvas canvasCloneRoomList;
    
    /// <summary>
    /// Set in Start and cleared at the end of the first Update, so the setup block runs once, after
    /// Start has fetched _settings and _gui.
    /// </summary>
    private bool _firstUpdate;

    private GUIManager _gui;
    private InternalGameManager internalGameManager;
    private SpritesManager _spritesMan;

    // Menu display specific
    private DialogPage _dialogPage;
    /// <summary>
    /// Page that got the last ACTION_DOWN; onMouseClick compares it with the current page so a drag
    /// or release is not sent to a page opened by that press.
    /// </summary>
    private DialogPage _dialogPageonMouseDown;
    private Settings _settings;

    /// <summary>
    /// -1 means no level is selected, as for rooms opened from the editor; it is saved under the
    /// LevelIndex key on each screen switch that sets it.
    /// </summary>
    private int _lastlevelIndex = -1;
    private string _lastRoomName = string.Empty;

    /// <summary>
    /// Same shape as onChildClicked: a dialog id plus a payload whose type depends on the id (an
    /// int level index or a string room name).
    /// </summary>
    public delegate void ClickDelegate(int dialog_id, System.Object result);

    /// <summary>
    /// Seconds left until the next slow tick; Update subtracts each frame's deltaTime and refills
    /// it when it goes negative.
    /// </summary>
    private float delayCount = 0;
    public ClickDelegate _eventClick;

    void Awake()
    {
        // Don't limit FPS to monitor refresh rate.
        QualitySettings.vSyncCount = 0;
        // With vsync off, this is the only frame-rate cap, so Update runs about 60 times a second.
        Application.targetFrameRate = 60;
    }


    void Start()
    {
        gs = GameState.getInstance();
        // adjustSoundVolume reads _settings, so this must run before the first onChildClicked call
        // made by Update.
        _settings = GetComponent<Settings>();
        _firstUpdate = true;
        _gui = gameObject.GetComponent<GUIManager>();
    }

    private long keyCodeDelay;

    void Update()
    {
        if (_firstUpdate)
        {
            canvasSettings.gameObject.SetActive(false);
            canvasEditorRoomList.gameObject.SetActive(false);
            canvasCloneRoomList.gameObject.SetActive(false);

            // init sound
            Debug.LogWarning("resol 0 " + Screen.currentResolution.width + "," + Screen.currentResolution.height);
            // Only the exact stored value OFF mutes; any other value gives full volume.
            if (SaveManager.getInstance().getStringKey("mute") != "OFF")
                AudioListener.volume = 1f;
            else
                AudioListener.volume = 0f;

            _firstUpdate = false;
            _dialogPageonMouseDown = null;

            _eventClick = new ClickDelegate(onChildClicked);
            _spritesMan = new SpritesManager();

            SpriteTemplatesHolder.getObj(null, this);
            _storyState = new StoryState();

            if (MainConsts.STEAM && SteamFacade.SteamIsInitialized)
                syncWorkshopItems();
            
            // Since _dialogPage is still null, this takes the start-menu branch of onChildClicked,
            // which also saves the game and applies the volume settings.
            onChildClicked(MainActivity.ROOMSDIALOG_BACK, null);

            delayCount = 0;
        }

        // Movement is handled on every frame, while animation and physics below run only on the
        // slower tick.
        if (_dialogPage is GameDialogPage)
            ((GameDialogPage)_dialogPage).handleGameMovement();

        delayCount -= Time.deltaTime;

        // The counter is reset to 0.051 instead of having the overshoot added back. At 60 fps
        // (about 0.0167 s per frame) it is still above zero after three frames and goes below zero
        // on the fourth, so ticks happen every fourth frame, about 15 per second.
        if (delayCount < 0)
        {
            delayCount = 0.051f;

            // Order within a tick: animation frames are checked first, then physics steps, then
            // the page applies game changes with a step of 1.
            if (_dialogPage is GameDialogPage)
            {
                // timer expired, let's check for object animation changes
                _spritesMan.CheckIfAnimate(DateTimeHelperClass.CurrentUnixTimeMillis());

                // let physics run its course now
                _spritesMan.physicsTick();
                ((GameDialogPage)_dialogPage).handleGameChanges(1);
            }

            if (_dialogPage is GameOverDialogPage)
                ((GameOverDialogPage)_dialogPage).timerTick();

            if (_dialogPage is InstructionsDialogPage)
                ((InstructionsDialogPage)_dialogPage).timerTick();

            if (_dialogPage is EditorDialogPage)
                ((EditorDialogPage)_dialogPage).timerTick();

            // Board deltas are adjusted last, after the timers of this tick have run.
            if (_dialogPage is GameDialogPage)
                ((GameDialogPage)_dialogPage).adjustBoardDeltas();
             
            // Steam callbacks are pumped only on ticks, and only in Steam builds that have
            // initialised Steam.
            if (MainConsts.STEAM && SteamFacade.SteamIsInitialized)
            {
                SteamFacade.RunCallbacks();
            }

        }

        // Runs every frame, whichever page is current.
        SoundEffectsManager.getObj().playThemeIfStopped();
    }

    void OnGUI()
    {
        // Only the start menu is drawn through immediate-mode GUI; other pages are not drawn here.
        if (_gui != null && _dialogPage is StartMenuDialogPage)
            _gui.drawStartMenu();
    }

    private StoryState _storyState;

    /// <summary>
    /// Branch order matters: EDITOR_START is checked first, so it works even with no current page.
    /// A null page, or any of the three back ids, then leads to the start menu. The later branches
    /// call unloadAll without a null check, so they expect a page to be showing. Every call, even
    /// one with an id that matches no branch, ends by saving the game and re-applying the volume.
    /// </summary>
    public void onChildClicked(int dialog_id, System.Object result)
    {
        // The editor list is a canvas, so the page is set to null and GUIManager is turned off;
        // endEditor, endEditorPlay and endEditorEdit turn it back on.
        if (dialog_id == MainActivity.EDITOR_START)
        {
            if (_dialogPage != null)
                _dialogPage.unloadAll();

            _dialogPage = null;
            canvasEditorRoomList.gameObject.SetActive(true);

            GetComponent<GUIManager>().enabled = false;

            GameObject.Find("LVRoomsList").GetComponent<EditorRoomList>().initDialog(this);
        }
        else
        if (_dialogPage == null ||
            dialog_id == MainActivity.LEVELSDIALOG_BACK ||
            dialog_id == MainActivity.INSTRUCTION_END ||
             dialog_id == MainActivity.ROOMSDIALOG_BACK)
        {
            // Any id other than EDITOR_START reaches this branch while no page is showing, so the
            // start menu is the fallback screen.
            if (_dialogPage != null)
                _dialogPage.unloadAll();

            
            // The start menu is sized from ResolutionSettings, while the other pages use the
            // current Screen size.
            _dialogPage = new StartMenuDialogPage(this, _spritesMan, ResolutionSettings.width(), ResolutionSettings.height());
            _dialogPage.loadAll();
        }
        else
        if (dialog_id == MainActivity.GAME_SUDDENEND)
        {
            _dialogPage.unloadAll();

            // Returns to the rooms list for the level already stored, and leaves _lastlevelIndex
            // unchanged.
            _dialogPage = new RoomsDialogPage(this, _spritesMan, Screen.width, Screen.height);
            SaveManager.getInstance().setIntKey("LevelIndex", _lastlevelIndex);
            _dialogPage.loadAll();
        }
        else
        if (dialog_id == MainActivity.LEVELSDIALOG_ROOMS ||
            dialog_id == MainActivity.GAMEOVER_BACK )
        {
            _dialogPage.unloadAll();

            _dialogPage = new RoomsDialogPage(this, _spritesMan, Screen.width, Screen.height);
            // Only LEVELSDIALOG_ROOMS carries a level index, as an int; GAMEOVER_BACK reuses the
            // stored one.
            if (dialog_id == MainActivity.LEVELSDIALOG_ROOMS)
                _lastlevelIndex = ((int)result);

            SaveManager.getInstance().setIntKey("LevelIndex", _lastlevelIndex);
            _dialogPage.loadAll();
        }
        else
        if (dialog_id == MainActivity.ROOMSDIALOG_GAME ||
            dialog_id == MainActivity.GAMEOVER_PLAY)
        {
            _dialogPage.unloadAll();
            // For both ids the result must be the room name as a string; it is cast three times
            // below.
            _lastRoomName = (string) result;
            // Replaying after game over recomputes the level from the room name. ROOMSDIALOG_GAME
            // keeps the index set when the rooms list was opened.
            if (dialog_id == MainActivity.GAMEOVER_PLAY)
                _lastlevelIndex = LevelManager.getInstance().GetRoomLevel((string) result, _lastlevelIndex);
            _dialogPage = new GameDialogPage(this, _spritesMan, Screen.width, Screen.height);
            // Both keys are written before loadAll, in the same order endEditorPlay and
            // endEditorEdit use.
            SaveManager.getInstance().setStringKey("CurrentRoomFile", (string) result);
            SaveManager.getInstance().setIntKey("LevelIndex", _lastlevelIndex);
            _dialogPage.loadAll();
        }
        else
        if (dialog_id == MainActivity.ROOMSDIALOG_BACKLVL ||
            dialog_id == MainActivity.START_LEVELS)
        {
            _dialogPage.unloadAll();
            _dialogPage = new LevelsDialogPage(this, _spritesMan, Screen.width, Screen.height);
            _dialogPage.loadAll();
        }
        else
        if (dialog_id == MainActivity.GAME_GAMEOVER)
        {
            _dialogPage.unloadAll();
            _dialogPage = new GameOverDialogPage(this, _spritesMan, Screen.width, Screen.height);
            _dialogPage.loadAll();
        }
        else
        if (dialog_id == MainActivity.START_INSTRUCTION)
        {
            _dialogPage.unloadAll();
            _dialogPage = new InstructionsDialogPage(this, _spritesMan, Screen.width, Screen.height);
            _dialogPage.loadAll();
        }
        else
        if (dialog_id == MainActivity.START_SETTINGS)
        {
            _dialogPage.unloadAll();
            _dialogPage = null;
            // Settings is another canvas; endSettings closes it and rebuilds the start menu.
            canvasSettings.gameObject.SetActive(true);
            GetComponent<Settings>().initDialog();
            GetComponent<GUIManager>().enabled = false;
        }

        // Saving runs after every dispatch, so each screen switch is persisted at once.
        SaveManager.getInstance().SaveGame();

        adjustSoundVolume();

    }

    /// <summary>
    /// Volumes from Settings are divided by 100, so a setting of 75 becomes 0.75 for the theme or
    /// the effects.
    /// </summary>
    private void adjustSoundVolume()
    {
        SoundEffectsManager.getObj().setThemeVolume(_settings.getMusicVolume() / 100f);
        SoundEffectsManager.getObj().setFXVolume(_settings.getFxVolume() / 100f);        
    }

    public int getLevelIndex()
    {
        return _lastlevelIndex;
    }

    public DialogPage getDialogPage()
    {
        return _dialogPage;
    }

    public SpritesManager getSpritesManager()
    {
        return _spritesMan;
    }

    public GameState getState()
    {
        return gs;
    }

    public GUIManager getGUIManager()
    {
        return _gui;
    }

    public string getSceneNumber()
    {
        return GameState.getInstance().getSceneNumber();
    }

    public GameObject getSceneRoot()
    {
        return transform.root.gameObject;
    }

    public void onMouseClick(MotionEvent mevent, int x, int y)
    {
        // A press records which page received it. Later events reach a page only if the press
        // began on that same page.
        if (mevent == MotionEvent.ACTION_DOWN)
            _dialogPageonMouseDown = _dialogPage;

        if (mevent == MotionEvent.ACTION_DOWN || _dialogPageonMouseDown == _dialogPage)
        {
            bool res = _dialogPage.onMouseClick(mevent, x, y);

            // A release that the page does not consume is passed to the sprites as a touch at the
            // same coordinates.
            if (!res && mevent == MotionEvent.ACTION_UP)
                _spritesMan.onTouch(x, y);
        }
    }

    public void onMouseOver(int x, int y)
    {
        if (_dialogPage != null)
            _dialogPage.onMouseOver(x, y);
    }

    public void onKeyClick(KeyCode key)
    {
        if (_dialogPage is GameDialogPage)
            ((GameDialogPage)_dialogPage).onKeyClick(key);
    }

    public void onKeyBarClick(string keycode)
    {
        if (_dialogPage is GameDialogPage)
            ((GameDialogPage)_dialogPage).onKeyBarClick(keycode);
    }

    public void noKey()
    {
        if (_dialogPage is GameDialogPage)
            ((GameDialogPage)_dialogPage).noKey();
    }

    public virtual StoryState StoryState
    {
        get
        {
            return _storyState;
        }
    }

    

    /// <summary>
    /// Closes the settings canvas and applies the newly chosen volumes before rebuilding the start
    /// menu, so the menu opens with the new levels.
    /// </summary>
    public void endSettings()
    {
        canvasSettings.gameObject.SetActive(false);
        GetComponent<GUIManager>().enabled = true;

        adjustSoundVolume();

        if (_dialogPage != null)
            _dialogPage.unloadAll();

        _dialogPage = new StartMenuDialogPage(this, _spritesMan, ResolutionSettings.width(), ResolutionSettings.height());
        _dialogPage.loadAll();

        _gui.calcRectangles();
    }

    public void endEditor()
    {
        // Level info is rebuilt before the start menu is loaded again after leaving the editor.
        LevelManager.getInstance().InitLevelInfo();

        canvasEditorRoomList.gameObject.SetActive(false);
        GetComponent<GUIManager>().enabled = true;
                
        if (_dialogPage != null)
            _dialogPage.unloadAll();

        _dialogPage = new StartMenuDialogPage(this, _spritesMan, ResolutionSettings.width(), ResolutionSettings.height());
        _dialogPage.loadAll();
    }

    public void endEditorPlay(String levName)
    {
        canvasEditorRoomList.gameObject.SetActive(false);
        GetComponent<GUIManager>().enabled = true;

        if (_dialogPage != null)
            _dialogPage.unloadAll();

        // Rooms started from the editor belong to no level, so -1 is both kept in memory and
        // saved.
        _lastlevelIndex = -1;
        _dialogPage = new GameDialogPage(this, _spritesMan, Screen.width, Screen.height);
        SaveManager.getInstance().setStringKey("CurrentRoomFile", levName);
        SaveManager.getInstance().setIntKey("LevelIndex", -1);
        _dialogPage.loadAll();
    }

    public void endEditorEdit(String levName)
    {
        canvasEditorRoomList.gameObject.SetActive(false);
        GetComponent<GUIManager>().enabled = true;

        if (_dialogPage != null)
            _dialogPage.unloadAll();

        _lastlevelIndex = -1;
        // Same steps as endEditorPlay, but the room opens in the editor page instead of the game
        // page.
        _dialogPage = new EditorDialogPage(this, _spritesMan, Screen.width, Screen.height);
        SaveManager.getInstance().setStringKey("CurrentRoomFile", levName);
        SaveManager.getInstance().setIntKey("LevelIndex", -1);
        _dialogPage.loadAll();
    }

    public Settings getSettings()
    {
        // Fetched lazily as well, so callers get the component even before Start has run.
        if (_settings == null)
            _settings = GetComponent<Settings>();

        return _settings;
    }

    public void endEditorClone()
    {
        canvasCloneRoomList.gameObject.SetActive(false);
        canvasEditorRoomList.gameObject.SetActive(true);

        // With the page already null, EDITOR_START just reopens the editor list and saves the
        // game.
        onChildClicked(MainActivity.EDITOR_START, null);
    }

    /// <summary>
    /// Swaps the editor list canvas for the clone list, and passes dialogType unchanged to the
    /// clone list's initDialog.
    /// </summary>
    public void startCloneDialog(int dialogType)
    {

        if (_dialogPage != null)
            _dialogPage.unloadAll();

        _dialogPage = null;
        canvasCloneRoomList.gameObject.SetActive(true);
        canvasEditorRoomList.gameObject.SetActive(false);
        GetComponent<GUIManager>().enabled = false;

        GameObject.Find("CanvasCloneRoomList").GetComponent<EditorRoomsForClone>().initDialog(this, dialogType);
    }

    public void DumpRoom()
    {
        if (_dialogPage is GameDialogPage)
            ((GameDialogPage)_dialogPage).DumpRoom();
    }


    /// Steam workshop Rooms
    public void syncWorkshopItems()
    {
        // Runs only in Steam builds, even when called directly; Update also checks that Steam is
        // initialised before calling it.
        if (MainConsts.STEAM)
        {
            IntPtr ugcLibrary = Valve.Steamworks.SteamAPIInterop.SteamUGC();

            // The native call fills the array starting at items[0], with MAX_WORKSHOP_ITEMS as its
            // capacity.
            ulong[] items = new ulong[MainConsts.MAX_WORKSHOP_ITEMS];
            uint numSubscribedItems = NativeEntrypoints.SteamAPI_ISteamUGC_GetSubscribedItems(ugcLibrary, ref items[0], MainConsts.MAX_WORKSHOP_ITEMS);

            // The returned count can be larger than the buffer, so it is clamped to keep the loop
            // inside the array.
            if (numSubscribedItems > MainConsts.MAX_WORKSHOP_ITEMS)
            {
                numSubscribedItems = MainConsts.MAX_WORKSHOP_ITEMS;
            }
            for (int i = 0; i < numSubscribedItems; i++)
            {
                LoadWorkshopItem(ugcLibrary, items[i]);
            }
        }
    }

    public void LoadWorkshopItem(IntPtr pSteamUGC, ulong workshopItemID)
    {
        // Copies one installed workshop item into a folder named after its room. Items that are
        // not installed, that have no install info, or that have no roomName.txt are logged and
        // skipped.
        uint itemState = NativeEntrypoints.SteamAPI_ISteamUGC_GetItemState(pSteamUGC, workshopItemID);
        // Steam state flags from: https://partner.steamgames.com/documentation/workshop
        // k_EItemStateSubscribed	1	Item is subscribed.
        // k_EItemStateLegacyItem	2	Item is a Legacy Workshop item (pre-Steam Cloud).
        // k_EItemStateInstalled	4	Item has been completely downloaded and installed.
        // k_EItemStateUpdatePending	8	Item is currently downloading an update.
        // k_EItemStateUpdateRequired	16	Item needs to be updated. An update is in progress.
        // k_EItemStateDisabled	32	Item has been disabled for the current app.*
        // * If "Hide Deleted and Filtered Content" is unchecked in "My Settings" on the Steam Community site, 
        // already subscribed items may still be visible. It's best for content creators to test this in the client.
        // Technically, a subscribed item can be in any of these states:
        // 1 - subscribed
        // 5 - subscribed + installed
        // 9 - subscribed + update pending
        // 13 - subscribed + installed + update pending
        // 17 - subscribed + update required
        // 21 - subscribed + installed + update required
        // 25 - subscribed + update pending + update required
        // 29 - subscribed + installed + update pending + update required
        // The remaining flags 2 and 32 indicate that the item can exist with no subscribed flag, which is true e.g. for a legacy item with zero votes, and that the item can be disabled. 
        // However, those flags should not be returned from an items status in the group ISteamUGC::GetSubscribedItems and are therefore relevant only to two more advanced use cases:
        // - A developer wants to manage Workshop item data that currently has not been subscribed for the current user yet by manually calling:
        //    ISteamUGC::DownloadItem( nPublishedFileID, bHighPriority = false )
        // - The user manually wants to unsubscribe from an item; so they can still call:
        //    ISteamUGC::UnsubscribeItem( nPublishedFileID )


        // If the item is not installed (4 state flag not in item state)
        if ((itemState & 4) != 4)
        {
            MainConsts.DebugLog("workshop item " + workshopItemID.ToString() + " not installed ");
            return;
        }

        // Get item info
        ulong sizeOnDisk = 0;
        // Path buffer of 2048 characters, matching the maximum length passed to
        // GetItemInstallInfo.
        System.Text.StringBuilder installFolder = new System.Text.StringBuilder(2048);
        uint maxItemPathLength = 2048;
        uint installedTimestamp = 0;

        bool installInfo = NativeEntrypoints.SteamAPI_ISteamUGC_GetItemInstallInfo(pSteamUGC, workshopItemID, ref sizeOnDisk, installFolder, maxItemPathLength, ref installedTimestamp);
        if (installInfo)
        {
            // The room name comes from roomName.txt in the item's install folder.
            if ( File.Exists(installFolder.ToString() + "/roomName.txt") )
            {
                StreamReader reader = File.OpenText(installFolder.ToString() + "/roomName.txt");
                string roomName = reader.ReadToEnd();
                reader.Close();

                // If the room name contains non-alphanumeric chars, strip them because some of those 
                // might cause filesystem errors 
                roomName = Regex.Replace(roomName, "[^A-Za-z0-9 _-]", string.Empty);

                // After stripping, a name such as "Cave: Level 2!" becomes "Cave Level 2". The
                // workshop root is created first, then the room folder inside it.
                if (!Directory.Exists(MainConsts.WORKSHOP_DIR))
                {
                    Directory.CreateDirectory(MainConsts.WORKSHOP_DIR);
                }

                if (!Directory.Exists(MainConsts.WORKSHOP_DIR + "/" + roomName))
                {
                    Directory.CreateDirectory(MainConsts.WORKSHOP_DIR + "/" + roomName);
                }

                // Copy all room files to among other rooms
                string[] files = Directory.GetFiles(installFolder.ToString());
                foreach (string file in files)
                {
                    // Only top-level files are copied, since GetFiles does not recurse. Overwrite
                    // is on, so syncing again replaces older copies with the installed versions.
                    File.Copy(file, MainConsts.WORKSHOP_DIR + "/" + roomName + "/" + Path.GetFileName(file), true);
                }
            }
            else
            {
                MainConsts.DebugLog("room name doesnt exist for item " + workshopItemID.ToString());
            }
        }
        else
        {
            MainConsts.DebugLog("workshop item " + workshopItemID.ToString() + " installinfo not available ");
        }
        
    }

}
