/*
 * Holds the chosen screen resolution as static state. It is loaded once on first read from
 * SaveManager and matched against a filtered list of the screen's supported resolutions.
 * loadSettings builds that list, picks the saved entry or falls back to the last one, and applies
 * it to the screen when it differs. The setters only change the stored values, which Settings then
 * saves.
 */
using UnityEngine;

public class ResolutionSettings
{
    static int _resolutionW = 0;
    static int _resolutionH = 0;
    /// <summary>
    /// Lazy-load flag; width, height and getValidResolutions call loadSettings on first use.
    /// </summary>
    static bool _initialized = false;
    static Resolution[] _validResolutions;

    public static int width()
    {
        if (!_initialized) loadSettings();
        return _resolutionW;
    }

    public static int height()
    {
        if (!_initialized) loadSettings();
        return _resolutionH;
    }

    public static void setResolutionWidth(int w)
    {
        _resolutionW = w;
    }

    public static void setResolutionHeight(int h)
    {
        _resolutionH = h;
    }

    public static Resolution[] getValidResolutions()
    {
        if (!_initialized) loadSettings();
        return _validResolutions;
    }

    public static void loadSettings()
    {
        // Set before the loop below, which calls getValidResolutions and would otherwise re-enter
        // loadSettings.
        _initialized = true;
        getValidResolutionsArray();
        _resolutionW = SaveManager.getInstance().getIntKey("settings_screen_width");
        _resolutionH = SaveManager.getInstance().getIntKey("settings_screen_height");
        Debug.LogWarning(_resolutionW);
        Debug.LogWarning(_resolutionH);
        Debug.LogWarning(_validResolutions.Length);

        for (int i = 0; i < getValidResolutions().Length; i++)
        {
            Debug.LogWarning("res " + _validResolutions[i].width + "," + _validResolutions[i].height);

        }
        int validIndex = -1;

        // A saved 0 for either side skips the search. If the list holds the same size twice, the
        // later index wins because the loop does not stop at a match.
        if (_resolutionW != 0 && _resolutionH != 0)
        {
            for (int i = 0; i < _validResolutions.Length; i++)
            {
                if (_validResolutions[i].width == _resolutionW && _validResolutions[i].height == _resolutionH)
                {
                    validIndex = i;
                }
            }
        }
        // With no matching saved size the last list entry is used; in the fallback list from
        // getValidResolutionsArray that is 800x800.
        if (validIndex == -1)
        { validIndex = _validResolutions.Length-1; }

        _resolutionW = _validResolutions[validIndex].width;
        _resolutionH = _validResolutions[validIndex].height;
        Debug.LogWarning("resol 1a " + _resolutionW + "," + _resolutionH);
        // SetResolution is called only when the size differs from the current screen, and it keeps
        // the present full-screen mode.
        if (_resolutionW != Screen.width || _resolutionH != Screen.height)
        {
            Screen.SetResolution(_validResolutions[validIndex].width, _validResolutions[validIndex].height, Screen.fullScreen);
        }
        Debug.LogWarning("resol 1b " + Screen.currentResolution.width + "," + Screen.currentResolution.height);
        Debug.LogWarning(_resolutionH);
    }

    /// <summary>
    /// Makes two passes over Screen.resolutions: the first counts entries at least 1000 wide and
    /// 700 high, the second copies them in their original order. If none qualify, a three-entry
    /// list is built from the screen's last resolution plus fixed 1500x1000 and 800x800 sizes.
    /// </summary>
    static void getValidResolutionsArray()
    {
        int count = 0;

        for (int i = 0; i < Screen.resolutions.Length; i++)
        {
            if (Screen.resolutions[i].width >= 1000 && Screen.resolutions[i].height >= 700)
            {
                count++;
            }
        }
        if (count == 0)
        {
            _validResolutions = new Resolution[3];
            _validResolutions[0] = Screen.resolutions[Screen.resolutions.Length - 1];
            _validResolutions[1] = new Resolution();
            _validResolutions[1].width = 1500;
            _validResolutions[1].height = 1000;
            _validResolutions[2] = new Resolution();
            _validResolutions[2].width = 800;
            _validResolutions[2].height = 800;
        }
        else
        {
            _validResolutions = new Resolution[count];
            int currIndex = 0;
            for (int i = 0; i < Screen.resolutions.Length; i++)
            {
                if (Screen.resolutions[i].width >= 1000 && Screen.resolutions[i].height >= 700)
                {
                    _validResolutions[currIndex++] = Screen.resolutions[i];
                }
            }
        }
    }
}
