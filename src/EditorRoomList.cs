using Tellaren;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using com.torvevio.TQ.engine;

/// <summary>
/// Room list screen of the editor. Every action here works on the room name held in the selected
/// list item's Data, so most handlers assume a selection exists.
/// </summary>
public class EditorRoomList : MonoBehaviour {
  public ListView roomsListView;

  public GameObject editParamsGO;
  public GameObject noneditParamsGO;
  public GameObject buttonYes;
  public GameObject buttonNo;
  private Text _errorMsg;
  private GameManager _gm;

  /// <summary>
  /// The list view is only created when none was assigned in the scene. Only a created list gets
  /// the selection handler, so an assigned list must be wired up elsewhere.
  /// </summary>
  void Awake() {
    if (!roomsListView) {
        roomsListView = UITool.CreateDefaultListView();
        roomsListView.transform.SetParent(this.transform, false);
        roomsListView.reorderable = true;
        roomsListView.selectable = true;
        roomsListView.SelectionChanged += ListViewOnSelectionChanged;
    }
  }

  public void initDialog(GameManager aGM) {
    _gm = aGM;
    // Both panels are switched on while labels are filled, because GameObject.Find only returns
    // active objects. The edit panel is hidden again once its texts are set.
    noneditParamsGO.SetActive(true);
    editParamsGO.SetActive(true);
    GameObject.Find("TextBack").GetComponent<Text>().text = AndroidStringsReader.GetString("editor_back");
    GameObject.Find("TextNew").GetComponent<Text>().text = AndroidStringsReader.GetString("new_external_room");
    GameObject.Find("TextCloneEditor").GetComponent<Text>().text = AndroidStringsReader.GetString("editor_clone_editor");
    GameObject.Find("TextCloneBuilt").GetComponent<Text>().text = AndroidStringsReader.GetString("editor_clone_built");
    GameObject.Find("TextCloneWorkshop").GetComponent<Text>().text = AndroidStringsReader.GetString("editor_clone_workshop");
    GameObject.Find("TextPlay").GetComponent<Text>().text = AndroidStringsReader.GetString("editor_play");
    GameObject.Find("TextParams").GetComponent<Text>().text = AndroidStringsReader.GetString("editor_params");
    GameObject.Find("TextEdit").GetComponent<Text>().text = AndroidStringsReader.GetString("edit_room");
    GameObject.Find("TextDelete").GetComponent<Text>().text = AndroidStringsReader.GetString("editor_delete");
    GameObject.Find("TextShare").GetComponent<Text>().text = AndroidStringsReader.GetString("editor_share");
    GameObject.Find("TextPoints").GetComponent<Text>().text = AndroidStringsReader.GetString("editor_filedetails_room_base_score");
    GameObject.Find("TextTime").GetComponent<Text>().text = AndroidStringsReader.GetString("editor_filedetails_room_time_left");
    GameObject.Find("TextSaveParams").GetComponent<Text>().text = AndroidStringsReader.GetString("editor_save");
    buttonYes.transform.FindChild("TextDeleteYes").GetComponent<Text>().text = AndroidStringsReader.GetString("yes");
    buttonNo.transform.FindChild("TextDeleteNo").GetComponent<Text>().text = AndroidStringsReader.GetString("no");
    GameObject.Find("TextDeleteConfirmation").GetComponent<Text>().text = AndroidStringsReader.GetString("editor_del_question");
    // The error text is cached here because Update writes to it every frame.
    _errorMsg = GameObject.Find("TextErrorMessage").GetComponent<Text>();
    setDeleteConfirmationOn(false);
    editParamsGO.SetActive(false);
    initScrollRooms();
  }

  private void initScrollRooms() {
    EditorLevelManager.getInstance().bindList(roomsListView);
    refreshRoomInfo();
  }

  private void refreshRoomInfo() {
    // With no rooms or no selection the actions stay disabled, so the handlers that read
    // SelectedItem cannot be reached through the buttons.
    if (EditorLevelManager.getInstance().getRoomCount() == 0 || roomsListView.SelectedItem == null) {
      GameObject.Find("TextEditorInfo").GetComponent<Text>().text = AndroidStringsReader.GetString("editor_def_info");
      GameObject.Find("TextEditorDesc").GetComponent<Text>().text = string.Empty;
      GameObject.Find("ButtonEdit").GetComponent<Button>().interactable = false;
      GameObject.Find("ButtonPlay").GetComponent<Button>().interactable = false;
      GameObject.Find("ButtonParams").GetComponent<Button>().interactable = false;
      GameObject.Find("ButtonDelete").GetComponent<Button>().interactable = false;
      GameObject.Find("ButtonShare").GetComponent<Button>().interactable = false;
    } else {
      GameObject.Find("TextEditorInfo").GetComponent<Text>().text = (string) roomsListView.SelectedItem.Data;
      GameObject.Find("TextEditorDesc").GetComponent<Text>().text = EditorLevelManager.getInstance().getDescription((string) roomsListView.SelectedItem.Data);
      GameObject.Find("ButtonEdit").GetComponent<Button>().interactable = true;
      GameObject.Find("ButtonPlay").GetComponent<Button>().interactable = true;
      GameObject.Find("ButtonParams").GetComponent<Button>().interactable = true;
      GameObject.Find("ButtonDelete").GetComponent<Button>().interactable = true;
      GameObject.Find("ButtonShare").GetComponent<Button>().interactable = true;
    }
  }

  private void refreshSlidersTexts() {
    if (EditorLevelManager.getInstance().getRoomCount() > 0 && roomsListView.SelectedItem != null) {
      // X slider feeds the rows label and Y feeds the columns label, matching the swapped fields
      // read in onParamsStart.
      GameObject.Find("TextSliderX").GetComponent<Text>().text = AndroidStringsReader.GetString("editor_filedetails_room_rows") + " " + GameObject.Find("SliderX").GetComponent<Slider>().value;
      GameObject.Find("TextSliderY").GetComponent<Text>().text = AndroidStringsReader.GetString("editor_filedetails_room_cols") + " " + GameObject.Find("SliderY").GetComponent<Slider>().value;
    } else {
      GameObject.Find("TextSliderX").GetComponent<Text>().text = AndroidStringsReader.GetString("editor_filedetails_room_rows") + " ?";
      GameObject.Find("TextSliderY").GetComponent<Text>().text = AndroidStringsReader.GetString("editor_filedetails_room_cols") + " ?";
    }
  }

  private void setDeleteConfirmationOn(bool state) {
    buttonYes.SetActive(state);
    buttonNo.SetActive(state);
    GameObject.Find("TextDeleteConfirmation").GetComponent<Text>().enabled = state;
  }

  // Use this for initialization
  void Start() {
  }

  // Update is called once per frame
  void Update() {
    // While the delete confirmation is open the last Workshop error is hidden, otherwise it is
    // shown on every frame.
    if (MainConsts.STEAM) {
      if (buttonNo.activeInHierarchy) {
        _errorMsg.text = string.Empty;
      } else {
        _errorMsg.text = SteamFacade.lastWorkshopErrorMsg;
      }
    }
  }

  public void onBack() {
    SoundEffectsManager.getObj().playSound(SoundEffectsManager.KROK02);
    GameObject.Find("root").GetComponent<GameManager>().endEditor();
  }

  public void onNew() {
    SoundEffectsManager.getObj().playSound(SoundEffectsManager.KROK02);
    // The list is rebound so that it includes the newly created empty room.
    EditorLevelManager.getInstance().createEmpty();
    initScrollRooms();
    refreshRoomInfo();
    setDeleteConfirmationOn(false);
  }

  public void onPlay() {
    SoundEffectsManager.getObj().playSound(SoundEffectsManager.KROK02);
    setDeleteConfirmationOn(false);
    GameObject.Find("root").GetComponent<GameManager>().endEditorPlay((string) roomsListView.SelectedItem.Data);
  }

  public void onEdit() {
    SoundEffectsManager.getObj().playSound(SoundEffectsManager.KROK02);
    setDeleteConfirmationOn(false);
    GameObject.Find("root").GetComponent<GameManager>().endEditorEdit((string) roomsListView.SelectedItem.Data);
  }

  public void onCloneEditor() {
    SoundEffectsManager.getObj().playSound(SoundEffectsManager.KROK02);
    GameObject.Find("root").GetComponent<GameManager>().startCloneDialog(0);
  }

  public void onCloneBuilt() {
    SoundEffectsManager.getObj().playSound(SoundEffectsManager.KROK02);
    GameObject.Find("root").GetComponent<GameManager>().startCloneDialog(1);
  }

  public void onCloneWorkshop() {
    SoundEffectsManager.getObj().playSound(SoundEffectsManager.KROK02);
    GameObject.Find("root").GetComponent<GameManager>().startCloneDialog(2);
  }

  public void onParamsStart() {
    SoundEffectsManager.getObj().playSound(SoundEffectsManager.KROK02);
    editParamsGO.SetActive(true);
    noneditParamsGO.SetActive(false);
    // Room content starts with space-separated fields. Field 1 goes to the X slider, field 0 to
    // the Y slider, field 4 to points and field 5 to time. For example "7 9 a b 100 60" gives X=9,
    // Y=7, points 100 and time 60.
    string roomContent = EditorLevelManager.getInstance().getLevelContent((string) roomsListView.SelectedItem.Data);
    string[] roomParams = roomContent.Split(new char[] { ' ' });
    try {
      GameObject.Find("SliderX").GetComponent<Slider>().value = int.Parse(roomParams[1]);
      GameObject.Find("SliderY").GetComponent<Slider>().value = int.Parse(roomParams[0]);
      GameObject.Find("PointsInputField").GetComponent<InputField>().text = roomParams[4];
      GameObject.Find("TimeInputField").GetComponent<InputField>().text = roomParams[5];
    } catch (System.Exception) {
        GameObject.Find("SliderX").GetComponent<Slider>().value = 5;
        GameObject.Find("SliderY").GetComponent<Slider>().value = 5;
        GameObject.Find("PointsInputField").GetComponent<InputField>().text = "0";
        GameObject.Find("TimeInputField").GetComponent<InputField>().text = "0";
    }
    GameObject.Find("NameInputField").GetComponent<InputField>().text = (string) roomsListView.SelectedItem.Data;
    GameObject.Find("DescInputField").GetComponent<InputField>().text = EditorLevelManager.getInstance().getDescription((string) roomsListView.SelectedItem.Data);
    refreshSlidersTexts();
    setDeleteConfirmationOn(false);
  }

  public void onSliderChange() {
    refreshSlidersTexts();
  }

  public void onParamsStop() {
    SoundEffectsManager.getObj().playSound(SoundEffectsManager.KROK02);
    string newName = GameObject.Find("NameInputField").GetComponent<InputField>().text;
    // Name and description are saved first. The room is then loaded again under its old name,
    // which is still in SelectedItem.Data, before being written under newName.
    EditorLevelManager.getInstance().saveParams((string) roomsListView.SelectedItem.Data,
      newName,
      GameObject.Find("DescInputField").GetComponent<InputField>().text);
    InternalGameManager gm = new InternalGameManager(_gm.getSpritesManager(), SpriteTemplatesHolder.getObj(null, _gm), (string) roomsListView.SelectedItem.Data, (string) roomsListView.SelectedItem.Data, true);
    if (gm.GameState.Room != null) {
      gm.GameState.changeRoomSize(_gm.getSpritesManager(),
        (int) GameObject.Find("SliderX").GetComponent<Slider>().value,
        (int) GameObject.Find("SliderY").GetComponent<Slider>().value);
      // int.Parse throws on empty or non-numeric input, which leaves the params panel open and
      // skips the steps below.
      gm.GameState.BaseScore = int.Parse(GameObject.Find("PointsInputField").GetComponent<InputField>().text);
      gm.GameState.TimeLeft = int.Parse(GameObject.Find("TimeInputField").GetComponent<InputField>().text);
      gm.GameState.SaveToFile(newName);
    }

    // After a rename the old selection would point at a name that no longer exists, so it is
    // cleared and the info panel is reset.
    if ((string) roomsListView.SelectedItem.Data != newName) {
      roomsListView.SelectedItem = null;
      roomsListView.Refresh();
      noneditParamsGO.SetActive(true);
      refreshRoomInfo();
    }

    editParamsGO.SetActive(false);
    noneditParamsGO.SetActive(true);
    setDeleteConfirmationOn(false);
  }

  public void onShare() {
    if (EditorLevelManager.getInstance().getRoomCount() > 0 && roomsListView.SelectedItem != null) {
      EditorLevelManager.getInstance().syncRoomWithSteam((string)roomsListView.SelectedItem.Data);
    }
    SoundEffectsManager.getObj().playSound(SoundEffectsManager.KROK02);
  }

  public void onDelete() {
    SoundEffectsManager.getObj().playSound(SoundEffectsManager.KROK02);
    setDeleteConfirmationOn(true);
  }

  void ListViewOnSelectionChanged() {
    editParamsGO.SetActive(false);
    noneditParamsGO.SetActive(true);
    refreshRoomInfo();
    setDeleteConfirmationOn(false);
  }

  /// <summary>
  /// Deletion is re-checked against a live selection, because the confirmation can outlast a change
  /// to the list.
  /// </summary>
  public void onDeleteYes() {
    SoundEffectsManager.getObj().playSound(SoundEffectsManager.KROK02);
    if (EditorLevelManager.getInstance().getRoomCount() > 0 && roomsListView.SelectedItem != null) {
      EditorLevelManager.getInstance().deleteRoom((string) roomsListView.SelectedItem.Data);
      // The list is rebound before the selection is cleared so that the deleted room drops out of
      // it.
      initScrollRooms();
      roomsListView.SelectedItem = null;
      roomsListView.Refresh();
      refreshRoomInfo();
    }
    setDeleteConfirmationOn(false);
  }

  public void onDeleteNo() {
    SoundEffectsManager.getObj().playSound(SoundEffectsManager.KROK02);
    setDeleteConfirmationOn(false);
  }
}
