using UnityEngine;
using Xunit;

/// <summary>
/// Resolutions are read from the settings_screen_width and settings_screen_height keys.
/// </summary>
public class ResolutionTests : Fresh
{
    [Fact]
    public void AStoredValidResolutionIsUsedAndApplied()
    {
        SaveManager.getInstance().setIntKey("settings_screen_width", 1280);
        SaveManager.getInstance().setIntKey("settings_screen_height", 720);

        Assert.Equal(1280, ResolutionSettings.width());
        Assert.Equal(720, ResolutionSettings.height());
        Assert.Equal(1280, Screen.width);
        // Modes under 1000x700 are not offered.
        Assert.DoesNotContain(ResolutionSettings.getValidResolutions(), r => r.width < 1000 || r.height < 700);
    }

    [Theory]
    [InlineData(0, 0)]
    [InlineData(1234, 567)]
    public void AnAbsentOrInvalidResolutionFallsBackToTheLastValidOne(int w, int h)
    {
        // In a window, whose size Unity's currentResolution doesn't give.
        Screen.SetResolution(1024, 768, false);
        SaveManager.getInstance().setIntKey("settings_screen_width", w);
        SaveManager.getInstance().setIntKey("settings_screen_height", h);

        // Both 0x0 and 1234x567 give 1920x1080, not the 1024x768 window.
        Assert.Equal(1920, ResolutionSettings.width());
        Assert.Equal(1080, ResolutionSettings.height());
        Assert.Equal(1920, Screen.width);
    }
}
