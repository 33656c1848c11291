/*
 * Backs a settings dialog for music and effects volume, screen resolution and four
 * single-character key bindings. loadSettings reads saved values or defaults into fields, each
 * getter loads them first if needed, and initDialog copies them into UI widgets found by name.
 * While editing, the widgets hold the pending values. A resolution change is applied to the screen
 * at once. A binding is changed by an on* handler that blanks its text and enters key-select mode,
 * after which Update writes the next accepted key. onSave copies widget values back to the fields
 * and SaveManager, and onCancel restores the stored resolution; both then call endSettings on the
 * GameManager.
 */
using com.torvevio.TQ.engine;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Settings : MonoBehaviour
{
    /// <summary>
    /// True while a binding waits for a key; Update reads keys only while it is set.
    /// </summary>
    private bool _waitingForKey;
    private int _musicVolume;
    private int _fxVolume;
    private string _ldKey;
    private string _lgKey;
    private string _pdKey;
    private string _pgKey;
    private bool _initialized = false;
    /// <summary>
    /// Target size for the changeRes coroutine, set by onResolutionChange.
    /// </summary>
    int w;
    int h;

    public int getMusicVolume()
    {
        if (!_initialized) loadSettings();
        return _musicVolume;
    }

    public int getFxVolume()
    {
        if (!_initialized) loadSettings();
        return _fxVolume;
    }

    public string getldKey()
    {
        if (!_initialized) loadSettings();
        return _ldKey;
    }

    public string getlgKey()
    {
        if (!_initialized) loadSettings();
        return _lgKey;
    }

    public string getpdKey()
    {
        if (!_initialized) loadSettings();
        return _pdKey;
    }

    public string getpgKey()
    {
        if (!_initialized) loadSettings();
        return _pgKey;
    }

    /// <summary>
    /// Reads the fields directly, so loadSettings must have run, through Start or a getter, before
    /// this is called.
    /// </summary>
    public void initDialog()
    {
        Dropdown dropdownResolution = GameObject.Find("DropdownResolution").GetComponent<Dropdown>();
        dropdownResolution.options.Clear();
        for (int i = 0; i < ResolutionSettings.getValidResolutions().Length; i++)
        {
            dropdownResolution.options.Add(new Dropdown.OptionData(ResolutionSettings.getValidResolutions()[i].width.ToString() + ":" + ResolutionSettings.getValidResolutions()[i].height.ToString()));
        }
        // Stays 0, the first entry, when the current screen size is not in the list.
        int selectedIndex=0;
        for (int i = 0; i < ResolutionSettings.getValidResolutions().Length; i++)
        {
            if(ResolutionSettings.getValidResolutions()[i].width== Screen.width)
            {
                if (ResolutionSettings.getValidResolutions()[i].height == Screen.height)
                {
                    selectedIndex = i;
                }
            }
        }
        dropdownResolution.value = selectedIndex;
        // The caption is set by hand because Dropdown does not refresh it when value is set to the
        // index it already has, and the options were just replaced.
        dropdownResolution.captionText.text = dropdownResolution.options[selectedIndex].text;

        GameObject.Find("TextResolutionInfo").GetComponent<Text>().text = AndroidStringsReader.GetString("txt_reso");
        GameObject.Find("TextMusicInfo").GetComponent<Text>().text = AndroidStringsReader.GetString("txt_sound");
        GameObject.Find("TextFXInfo").GetComponent<Text>().text = AndroidStringsReader.GetString("txt_soundfx");
        GameObject.Find("TextCancel").GetComponent<Text>().text = AndroidStringsReader.GetString("editor_cancel");
        GameObject.Find("TextSave").GetComponent<Text>().text = AndroidStringsReader.GetString("editor_save");
        GameObject.Find("TextSave").GetComponent<Text>().text = AndroidStringsReader.GetString("editor_save");
        // Info labels also mark which binding is waiting for a key, so all start hidden.
        GameObject.Find("TextPGInfo").GetComponent<Text>().enabled = false;
        GameObject.Find("TextPDInfo").GetComponent<Text>().enabled = false;
        GameObject.Find("TextLGInfo").GetComponent<Text>().enabled = false;
        GameObject.Find("TextLDInfo").GetComponent<Text>().enabled = false;
        GameObject.Find("TextPGInfo").GetComponent<Text>().text = AndroidStringsReader.GetString("txt_controlChange");
        GameObject.Find("TextPDInfo").GetComponent<Text>().text = AndroidStringsReader.GetString("txt_controlChange");
        GameObject.Find("TextLGInfo").GetComponent<Text>().text = AndroidStringsReader.GetString("txt_controlChange");
        GameObject.Find("TextLDInfo").GetComponent<Text>().text = AndroidStringsReader.GetString("txt_controlChange");
        GameObject.Find("TextControlsInfo").GetComponent<Text>().text = AndroidStringsReader.GetString("txt_controls");

        GameObject.Find("SliderMusic").GetComponent<Slider>().value = _musicVolume;
        GameObject.Find("SliderFX").GetComponent<Slider>().value = _fxVolume;
        GameObject.Find("TextPG").GetComponent<Text>().text = _pgKey;
        GameObject.Find("TextLG").GetComponent<Text>().text = _lgKey;
        GameObject.Find("TextPD").GetComponent<Text>().text = _pdKey;
        GameObject.Find("TextLD").GetComponent<Text>().text = _ldKey;
        enterKeySelectMode(false);
    }

    void Start()
    {
        loadSettings();
    }

    public void loadSettings()
    {
        ResolutionSettings.loadSettings();

        // Volumes fall back to MainConsts defaults when no key is stored.
        if (SaveManager.getInstance().containsKey("settings_music_volume"))
        {
            _musicVolume = SaveManager.getInstance().getIntKey("settings_music_volume");
        }
        else
        {
            _musicVolume = MainConsts.DEFAULT_MUSIC_VOLUME;
        }

        if (SaveManager.getInstance().containsKey("settings_fx_volume"))
        {
            _fxVolume = SaveManager.getInstance().getIntKey("settings_fx_volume");
        }
        else
        {
            _fxVolume = MainConsts.DEFAULT_FX_VOLUME;
        }

        // A binding falls back to its default letter when the key is missing or its stored text is
        // empty.
        if (SaveManager.getInstance().containsKey("settings_pg") && SaveManager.getInstance().getStringKey("settings_pg") != string.Empty)
        {
            _pgKey = SaveManager.getInstance().getStringKey("settings_pg");
        }
        else
        {
            _pgKey = "W";
        }
        if (SaveManager.getInstance().containsKey("settings_pd") && SaveManager.getInstance().getStringKey("settings_pd") != string.Empty)
        {
            _pdKey = SaveManager.getInstance().getStringKey("settings_pd");
        }
        else
        {
            _pdKey = "D";
        }
        if (SaveManager.getInstance().containsKey("settings_lg") && SaveManager.getInstance().getStringKey("settings_lg") != string.Empty)
        {
            _lgKey = SaveManager.getInstance().getStringKey("settings_lg");
        }
        else
        {
            _lgKey = "A";
        }
        if (SaveManager.getInstance().containsKey("settings_ld") && SaveManager.getInstance().getStringKey("settings_ld") != string.Empty)
        {
            _ldKey = SaveManager.getInstance().getStringKey("settings_ld");
        }
        else
        {
            _ldKey = "S";
        }
        // Set only after every field is filled.
        _initialized = true;
    }

    public void onSave()
    {
        SoundEffectsManager.getObj().playSound(SoundEffectsManager.KROK02);

        // The screen already shows the size picked in the dropdown, applied by changeRes, so the
        // current screen size is what gets stored.
        ResolutionSettings.setResolutionWidth(Screen.width);
        ResolutionSettings.setResolutionHeight(Screen.height);
        Debug.LogWarning("resol 2 "+ Screen.currentResolution.width + ","+ Screen.currentResolution.height);
        SaveManager.getInstance().setIntKey("settings_screen_width", ResolutionSettings.width()); ;
        SaveManager.getInstance().setIntKey("settings_screen_height", ResolutionSettings.height()); ;
        
        // Slider values are truncated to int before storing.
        _musicVolume = (int)GameObject.Find("SliderMusic").GetComponent<Slider>().value;
        SaveManager.getInstance().setIntKey("settings_music_volume", _musicVolume);
        _fxVolume = (int)GameObject.Find("SliderFX").GetComponent<Slider>().value;
        SaveManager.getInstance().setIntKey("settings_fx_volume", _fxVolume);
        // Bindings come from the text widgets, where Update put the newly chosen keys.
        _pgKey = GameObject.Find("TextPG").GetComponent<Text>().text;
        SaveManager.getInstance().setStringKey("settings_pg", _pgKey);
        _pdKey = GameObject.Find("TextPD").GetComponent<Text>().text;
        SaveManager.getInstance().setStringKey("settings_pd", _pdKey);
        _lgKey = GameObject.Find("TextLG").GetComponent<Text>().text;
        SaveManager.getInstance().setStringKey("settings_lg", _lgKey);
        _ldKey = GameObject.Find("TextLD").GetComponent<Text>().text;
        SaveManager.getInstance().setStringKey("settings_ld", _ldKey);

        GetComponent<GameManager>().endSettings();
    }

    /// <summary>
    /// Restores the stored resolution, undoing any size previewed through the dropdown. The fields
    /// stay as they were, so edited volumes and keys are not kept.
    /// </summary>
    public void onCancel()
    {
        Screen.SetResolution(ResolutionSettings.width(), ResolutionSettings.height(), Screen.fullScreen);
        _waitingForKey = false;
        SoundEffectsManager.getObj().playSound(SoundEffectsManager.KROK02);
        GetComponent<GameManager>().endSettings();
    }

    public void onResolutionChange()
    {
        int resolutionIndex = GameObject.Find("DropdownResolution").GetComponent<Dropdown>().value;
        SoundEffectsManager.getObj().playSound(SoundEffectsManager.KROK02);

        // Out-of-range indices are ignored; otherwise the size goes into w and h for the coroutine
        // to apply.
        if (resolutionIndex >= 0 && resolutionIndex < ResolutionSettings.getValidResolutions().Length)
        {
            w = ResolutionSettings.getValidResolutions()[resolutionIndex].width;
            h = ResolutionSettings.getValidResolutions()[resolutionIndex].height;
            StartCoroutine("changeRes");
        }
    }

     /// <summary>
     /// Applies the chosen size, keeps the current full-screen mode, and logs the reported
     /// resolution after the frame ends.
     /// </summary>
     public IEnumerator changeRes()
    {
        Screen.SetResolution(w, h, Screen.fullScreen);
        yield return new WaitForEndOfFrame();
        Debug.LogWarning("resol 3 " + Screen.currentResolution.width + "," + Screen.currentResolution.height);
    }

    /// <summary>
    /// Blanking the text also removes the old key from Update's duplicate check, so the same key
    /// can be picked again.
    /// </summary>
    public void onPG()
    {
        SoundEffectsManager.getObj().playSound(SoundEffectsManager.KROK02);

        GameObject.Find("TextPGInfo").GetComponent<Text>().enabled = true;
        GameObject.Find("TextPG").GetComponent<Text>().text = string.Empty;
        enterKeySelectMode(true);
    }

    public void onPD()
    {
        SoundEffectsManager.getObj().playSound(SoundEffectsManager.KROK02);
        GameObject.Find("TextPDInfo").GetComponent<Text>().enabled = true;
        GameObject.Find("TextPD").GetComponent<Text>().text = string.Empty;
        enterKeySelectMode(true);
    }

    public void onLG()
    {
        SoundEffectsManager.getObj().playSound(SoundEffectsManager.KROK02);

        GameObject.Find("TextLGInfo").GetComponent<Text>().enabled = true;
        GameObject.Find("TextLG").GetComponent<Text>().text = string.Empty;
        enterKeySelectMode(true);
    }

    public void onLD()
    {
        SoundEffectsManager.getObj().playSound(SoundEffectsManager.KROK02);
        GameObject.Find("TextLDInfo").GetComponent<Text>().enabled = true;
        GameObject.Find("TextLD").GetComponent<Text>().text = string.Empty;
        enterKeySelectMode(true);
    }

    /// <summary>
    /// Only the first typed character counts, and only a lowercase a-z or a digit; a shifted
    /// capital is ignored. The character is uppercased before it is compared and stored. Example:
    /// while rebinding the PD slot with PG showing W, pressing w is rejected as a duplicate and the
    /// dialog keeps waiting.
    /// </summary>
    void Update()
    {
        if (_waitingForKey)
        {
            if (Input.anyKey && Input.inputString.Length > 0)
            {
                if ((Input.inputString[0] >= 'a' && Input.inputString[0] <= 'z') ||
                    (Input.inputString[0] >= '0' && Input.inputString[0] <= '9'))
                {
                    if (GameObject.Find("TextLD").GetComponent<Text>().text != Input.inputString.Substring(0, 1).ToUpper() &&
                        GameObject.Find("TextLG").GetComponent<Text>().text != Input.inputString.Substring(0, 1).ToUpper() &&
                        GameObject.Find("TextPD").GetComponent<Text>().text != Input.inputString.Substring(0, 1).ToUpper() &&
                        GameObject.Find("TextPG").GetComponent<Text>().text != Input.inputString.Substring(0, 1).ToUpper())
                    {
                        // Only one info label is on at a time because the binding buttons are
                        // disabled while waiting; the first enabled one, checked in this order,
                        // receives the key.
                        if (GameObject.Find("TextPGInfo").GetComponent<Text>().enabled==true)
                        {
                            GameObject.Find("TextPG").GetComponent<Text>().text = Input.inputString.Substring(0, 1).ToUpper();
                        }
                        else
                            if (GameObject.Find("TextPDInfo").GetComponent<Text>().enabled == true)
                        {
                            GameObject.Find("TextPD").GetComponent<Text>().text = Input.inputString.Substring(0, 1).ToUpper();
                        }
                        else
                            if (GameObject.Find("TextLGInfo").GetComponent<Text>().enabled == true)
                        {
                            GameObject.Find("TextLG").GetComponent<Text>().text = Input.inputString.Substring(0, 1).ToUpper();
                        }
                        else
                            if (GameObject.Find("TextLDInfo").GetComponent<Text>().enabled == true)
                        {
                            GameObject.Find("TextLD").GetComponent<Text>().text = Input.inputString.Substring(0, 1).ToUpper();
                        }
                        enterKeySelectMode(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// While waiting for a key, this turns off the dropdown, Save, the binding buttons and the
    /// sliders so no other value changes mid-selection. Cancel is not switched off here, and
    /// onCancel clears _waitingForKey itself. Leaving the mode hides every info label.
    /// </summary>
    void enterKeySelectMode(bool keySelect)
    {
        GameObject.Find("DropdownResolution").GetComponent<Dropdown>().interactable = !keySelect;
        GameObject.Find("ButtonSave").GetComponent<Button>().interactable = !keySelect;
        GameObject.Find("lg").GetComponent<Button>().interactable = !keySelect;
        GameObject.Find("pg").GetComponent<Button>().interactable = !keySelect;
        GameObject.Find("ld").GetComponent<Button>().interactable = !keySelect;
        GameObject.Find("pd").GetComponent<Button>().interactable = !keySelect;
        GameObject.Find("SliderMusic").GetComponent<Slider>().interactable = !keySelect;
        GameObject.Find("SliderFX").GetComponent<Slider>().interactable = !keySelect;

        _waitingForKey = keySelect;

        if (keySelect == false)
        {
            GameObject.Find("TextPGInfo").GetComponent<Text>().enabled = false;
            GameObject.Find("TextPDInfo").GetComponent<Text>().enabled = false;
            GameObject.Find("TextLGInfo").GetComponent<Text>().enabled = false;
            GameObject.Find("TextLDInfo").GetComponent<Text>().enabled = false;
        }
    }
}
