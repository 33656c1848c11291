using com.torvevio.TQ;
using Player;
using UnityEngine;
using Valve.Interop;
using Xunit;

public class StartMenuTests : Game
{
    [Fact]
    public void TheGameStartsToTheStartMenu()
    {
        Assert.IsType<StartMenuDialogPage>(Page);
        foreach (string text in new[] { "Play", "Instructions", "Settings", "Room editor", "TQ version 1.0.0 WIN32" })
            Assert.NotNull(Drawn(text));
        foreach (string icon in new[] { "exitGame", "muteOn", "logo", "robo_256_256" })
            Assert.NotNull(Drawn(icon));
        Assert.Null(Drawn("muteOff"));
    }

    [Fact]
    public void HoveringAButtonDimsItAndMovingAwayRestoresIt()
    {
        Do("move 960 80", "wait 1");
        // The pointer at (960, 80) is over the button drawn at y 27, and its alpha is read after
        // one frame.
        Assert.Equal(MainConsts.HIGHLIGHTED_GUI_ALPHA, GUI.Drawn.Find(d => d.rect.y == 27).alpha);
        Do("move 100 600", "wait 1");
        Assert.Equal(255, GUI.Drawn.Find(d => d.rect.y == 27).alpha);
    }

    [Fact]
    public void MuteIsSavedAndHoldsAfterARestartAndClickingAgainUnmutes()
    {
        Click("muteOn");
        Assert.Equal(0f, AudioListener.volume);
        Assert.NotNull(Drawn("muteOff"));

        // Mute is stored, so it holds after a restart.
        RestartGame();
        Assert.Equal(0f, AudioListener.volume);
        Assert.NotNull(Drawn("muteOff"));

        Click("muteOff");
        Assert.Equal(1f, AudioListener.volume);
        Assert.NotNull(Drawn("muteOn"));
    }

    [Fact]
    public void TheVersionLineOpensTheStudioPageAndExitQuits()
    {
        Click("TQ version 1.0.0 WIN32");
        Assert.Contains("http://game-studio.example/index.php", Application.openedURLs);
        // Opening the page does not quit the game, but the exit icon does.
        Assert.False(Player.Quit);

        Assert.EndsWith("quit\n", Click("exitGame"));
    }

    [Fact]
    public void TheSteamLanguagePicksTheLocalisationWhenItHasAStringsFile()
    {
        System.Environment.SetEnvironmentVariable("STEAM_STANDIN_LANGUAGE", "polish");
        // Polish has a strings file ("Graj"), while German falls back to English.
        RestartGame();
        Assert.NotNull(Drawn("Graj"));

        System.Environment.SetEnvironmentVariable("STEAM_STANDIN_LANGUAGE", "german");
        RestartGame();
        Assert.NotNull(Drawn("Play"));
    }

    [Fact]
    public void WithoutSteamAMessageShowsTheMenuIsDisabledAndItsButtonQuits()
    {
        SteamClient.Running = false;
        try
        {
            // A frame texture of 1000x600 gives a box of the same proportions.
            Do("quit");
            // The scene is built by hand so the frame texture is swapped before any frame runs.
            Restart();
            Manager = Scene.Build();
            Manager.GetComponent<GUIManager>().rsHolder.textures[1] = new Texture2D(1000, 600, TextureFormat.RGBA32, false) { name = "ramkapom" };
            Player = new Commands(Engine.Step);
            Do("wait 30");
            DrawCall box = Drawn("Cannot initialize Steam API. Check if Steam client is working properly.");
            // 900x540 keeps the 1000:600 ratio of 5:3.
            Assert.Equal((900f, 540f), (box.rect.width, box.rect.height));
            Assert.Null(Drawn("Play"));

            Assert.EndsWith("quit\n", Click("buttonsmall"));
        }
        finally
        {
            // Steam is set back for the other tests.
            SteamClient.Running = true;
        }
    }
}
