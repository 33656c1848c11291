using Tellaren;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using com.torvevio.TQ.engine;

/// <summary>
/// Lists the rooms a new editor room can be cloned from. _type selects the source: 0 for editor
/// rooms, 1 for built-in rooms, 2 for Workshop rooms, matching startCloneDialog in EditorRoomList.
/// </summary>
public class EditorRoomsForClone: MonoBehaviour {
  public ListView roomsListView;
  private GameManager _gm;
  private int _type;

  void Awake() {
    if (!roomsListView) {
        roomsListView = UITool.CreateDefaultListView();
        // The created list is parented to a scene object looked up by name, so that object must be
        // active when Awake runs.
        roomsListView.transform.SetParent(GameObject.Find("LVRoomsListEditor").transform, false);
        roomsListView.reorderable = true;
        roomsListView.selectable = true;
        roomsListView.SelectionChanged += ListViewOnSelectionChanged;
    }
  }

  public void initDialog(GameManager aGM, int type) {
    _gm = aGM;
    _type = type;
    GameObject.Find("TextBack2").GetComponent<Text>().text = AndroidStringsReader.GetString("editor_back");
    // A type other than 0, 1 or 2 leaves the info label and the list unset.
    if (_type == 0) {
      GameObject.Find("TextCloneInfo1").GetComponent<Text>().text = AndroidStringsReader.GetString("externalLevelDescription");
    } else if (_type == 1) {
      GameObject.Find("TextCloneInfo1").GetComponent<Text>().text = AndroidStringsReader.GetString("externalLevelNameBuilt");
    } else if (_type == 2) {
      GameObject.Find("TextCloneInfo1").GetComponent<Text>().text = AndroidStringsReader.GetString("externalLevelNameSteam");
    }
    GameObject.Find("TextCloneInfoMain").GetComponent<Text>().text = AndroidStringsReader.GetString("editor_def_info2");
    initScrollRooms();
  }

  private void initScrollRooms() {
    if (_type == 0) {
      EditorLevelManager.getInstance().bindList(roomsListView);
    } else if (_type == 1) {
      EditorLevelManager.getInstance().bindListBuild(roomsListView);
    } else if (_type == 2) {
      EditorLevelManager.getInstance().bindListSteamWorkshop(roomsListView);
    }
  }

  // Use this for initialization
  void Start() {
  }

  public void onBack() {
    SoundEffectsManager.getObj().playSound(SoundEffectsManager.KROK02);
    GameObject.Find("root").GetComponent<GameManager>().endEditorClone();
  }

  /// <summary>
  /// Choosing an item clones it immediately and closes the dialog. There is no confirm step, so any
  /// selection change creates a clone.
  /// </summary>
  void ListViewOnSelectionChanged() {
    SoundEffectsManager.getObj().playSound(SoundEffectsManager.KROK02);
    if (_type == 0) {
      EditorLevelManager.getInstance().createEditorClone((string) roomsListView.SelectedItem.Data);
    } else if (_type == 1) {
      EditorLevelManager.getInstance().createBuiltClone((string) roomsListView.SelectedItem.Data);
    } else if (_type == 2) {
      EditorLevelManager.getInstance().createSteamClone((string) roomsListView.SelectedItem.Data);
    }
    GameObject.Find("root").GetComponent<GameManager>().endEditorClone();
  }
}
