using com.torvevio.TQ;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingsTests : PlayedRoom
{
    /// <summary>
    /// Settings leaves no dialog page. The settings canvas is shown and the GUIManager is disabled.
    /// </summary>
    void OpenSettings()
    {
        Click("Settings");
        Assert.Null(Page);
        Assert.NotNull(GameObject.Find("CanvasSettings"));
        Assert.False(Manager.GetComponent<GUIManager>().enabled);
    }

    [Fact]
    public void OpeningSettingsFillsTheTextsResolutionsVolumesAndKeys()
    {
        SaveManager.getInstance().setIntKey("settings_music_volume", 30);
        SaveManager.getInstance().setStringKey("settings_pg", "X");
        // The game is restarted so the dialog fills from the keys stored above.
        RestartGame();
        OpenSettings();
        Assert.Equal("Screen resolution", Ui<Text>("TextResolutionInfo").text);
        Assert.Equal("Save", Ui<Text>("TextSave").text);
        Dropdown resolutions = Ui<Dropdown>("DropdownResolution");
        // Only modes of at least 1000x700 are listed, and the caption shows the current 1920x1080.
        Assert.Equal(new[] { "1024:768", "1280:720", "1280:1024", "1366:768", "1600:900", "1920:1080" }, resolutions.options.ConvertAll(o => o.text).ToArray());
        Assert.Equal("1920:1080", resolutions.captionText.text);
        Assert.Equal(30, Ui<Slider>("SliderMusic").value);
        // With no stored value the FX slider shows the default.
        Assert.Equal(MainConsts.DEFAULT_FX_VOLUME, Ui<Slider>("SliderFX").value);
        Assert.Equal("X", Ui<Text>("TextPG").text);
        Assert.Equal("S", Ui<Text>("TextLD").text);
        Assert.False(Ui<Text>("TextPGInfo").enabled);
    }

    [Fact]
    public void ChoosingAKeyWaitsForAFreeLowercaseLetterOrDigit()
    {
        OpenSettings();
        Do("press pg");
        // While a key is awaited only Cancel stays usable.
        Assert.True(Ui<Text>("TextPGInfo").enabled);
        foreach (string control in new[] { "ButtonSave", "lg", "pd", "ld", "pg", "DropdownResolution", "SliderMusic" })
            Assert.False(Ui<Selectable>(control).interactable);
        Assert.True(Ui<Button>("ButtonCancel").interactable);

        // Uppercase, another character and a key another direction has are refused.
        Do("key X", "key !", "key s");
        // A refused key leaves the text empty and the prompt shown.
        Assert.Equal(string.Empty, Ui<Text>("TextPG").text);
        Assert.True(Ui<Text>("TextPGInfo").enabled);

        Do("key 7");
        Assert.Equal("7", Ui<Text>("TextPG").text);
        Assert.False(Ui<Text>("TextPGInfo").enabled);
        Assert.True(Ui<Button>("ButtonSave").interactable);
    }

    [Fact]
    public void SaveStoresAndAppliesEverythingWhichHoldsAfterARestart()
    {
        OpenSettings();
        // Entry 1 is 1280:720, and slider values 30 and 40 give volumes 0.3 and 0.4. The pressed
        // "x" is stored as "X".
        Do("set DropdownResolution 1", "set SliderMusic 30", "set SliderFX 40", "press pg", "key x", "press ButtonSave");
        Assert.IsType<StartMenuDialogPage>(Page);
        Assert.Equal(1280, UnityEngine.Screen.width);
        Assert.Equal(0.3f, GameObject.Find("Main Camera").GetComponent<AudioSource>().volume, 3);
        Assert.Equal(0.4f, GameObject.Find("SoundEffects").GetComponent<AudioSource>().volume, 3);

        RestartGame();
        Assert.Equal(1280, UnityEngine.Screen.width);
        Assert.Equal(0.3f, GameObject.Find("Main Camera").GetComponent<AudioSource>().volume, 3);
        Assert.Equal("X", Manager.getSettings().getpgKey());

        Enter("Warehouse", "Crates and keys", "room02");
        // After the restart the chosen key moves the robot.
        Walk("x");
        Assert.Equal((1, 2), (State.PlayersRow, State.PlayersCol));
    }

    [Fact]
    public void InAWindowSaveStoresTheChosenResolutionAndTheDialogShowsIt()
    {
        UnityEngine.Screen.fullScreen = false;
        OpenSettings();
        Do("set DropdownResolution 1", "press ButtonSave");
        // In a window the chosen size is what gets stored.
        Assert.Equal(1280, SaveManager.getInstance().getIntKey("settings_screen_width"));
        Assert.Equal(720, SaveManager.getInstance().getIntKey("settings_screen_height"));

        OpenSettings();
        Assert.Equal("1280:720", Ui<Dropdown>("DropdownResolution").captionText.text);
    }

    [Fact]
    public void CancelReturnsWithoutSavingAndPutsBackTheStoredResolution()
    {
        OpenSettings();
        Do("set DropdownResolution 1", "set SliderMusic 10");
        // A dropdown choice applies at once. Cancel restores 1920 and stores no volume.
        Assert.Equal(1280, UnityEngine.Screen.width);
        Do("press ButtonCancel");
        Assert.IsType<StartMenuDialogPage>(Page);
        Assert.Equal(1920, UnityEngine.Screen.width);
        Assert.False(SaveManager.getInstance().containsKey("settings_music_volume"));
    }
}
