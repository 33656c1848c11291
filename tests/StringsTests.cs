using Xunit;

public class StringsTests : Fresh
{
    [Fact]
    public void ATextIdGivesItsTextFromTheNamedLocalisation()
    {
        AndroidStringsReader.LoadLocalization("system");
        Assert.Equal("Play", AndroidStringsReader.GetString("menu_graj"));
        Assert.Equal("Experience: 7", string.Format(AndroidStringsReader.GetString("exp_general"), 7));

        AndroidStringsReader.LoadLocalization("polish");
        Assert.Equal("Graj", AndroidStringsReader.GetString("menu_graj"));

        // A language without a strings file keeps the default texts.
        AndroidStringsReader.LoadLocalization("klingon");
        Assert.Equal("Play", AndroidStringsReader.GetString("menu_graj"));
    }
}
