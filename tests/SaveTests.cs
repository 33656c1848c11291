using System.IO;
using Xunit;

public class SaveTests : Fresh
{
    [Fact]
    public void ProgressIsWrittenAsOneEncryptedLineAndReadBackAfterARestart()
    {
        SaveManager.getInstance().setStringKey("mute", "OFF");
        SaveManager.getInstance().setIntKey("exp", 120);
        SaveManager.getInstance().SaveGame();

        // The file holds a single line with no key name in plain text.
        string[] lines = File.ReadAllLines(MainConsts.SAVE_DIR + "/save.dat");
        Assert.Single(lines);
        Assert.DoesNotContain("mute", lines[0]);

        // After a restart the values are read back from save.dat.
        Restart();
        Assert.Equal("OFF", SaveManager.getInstance().getStringKey("mute"));
        Assert.Equal(120, SaveManager.getInstance().getIntKey("exp"));
    }

    [Fact]
    public void AMissingSaveStartsEmpty()
    {
        Assert.False(SaveManager.getInstance().isSavedGame());
        Assert.False(SaveManager.getInstance().containsKey("exp"));
        Assert.Equal(string.Empty, SaveManager.getInstance().getStringKey("mute"));
    }
}
