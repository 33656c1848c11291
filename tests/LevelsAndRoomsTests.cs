using System.IO;
using com.torvevio.TQ;
using com.torvevio.TQ.engine;
using UnityEngine;
using Xunit;

public class LevelsAndRoomsTests : Game
{
    void OpenLevel(string name)
    {
        Click("Play");
        Click(name);
        Assert.IsType<RoomsDialogPage>(Page);
    }

    [Fact]
    public void TheLevelsPageShowsEveryLevelAndAClickOpensItsRooms()
    {
        Click("Play");
        Assert.IsType<LevelsDialogPage>(Page);
        Assert.NotNull(Drawn("Warehouse"));
        Assert.NotNull(Drawn("Laboratory"));
        Assert.NotNull(Drawn("ramkalev1"));
        Assert.NotNull(Drawn("ramkalev2"));

        Click("Laboratory");
        Assert.IsType<RoomsDialogPage>(Page);
        Assert.NotNull(Drawn("Level: Laboratory"));
        Assert.NotNull(Drawn("Bonus store"));
    }

    [Fact]
    public void TheBottomBarIsScaledAsTheTopBarOnTheLevelsAndRoomsPages()
    {
        Click("Play");
        Assert.Equal(Drawn("topw").rect.width, Drawn("bottomw").rect.width);
        Click("Warehouse");
        Assert.Equal(Drawn("topw").rect.width, Drawn("bottomw").rect.width);
    }

    [Fact]
    public void ADragOnTheLevelsPageOpensNoLevelAndBackAndExitWork()
    {
        Click("Play");
        Rect frame = Drawn("ramkalev1").rect;
        Do("drag 230 400 900 400");
        Assert.IsType<LevelsDialogPage>(Page);
        // Two levels fit on the screen, so the drag does not scroll them.
        Assert.Equal(frame.x, Drawn("ramkalev1").rect.x);

        Click("Back");
        Assert.IsType<StartMenuDialogPage>(Page);
        Click("Play");
        Assert.EndsWith("quit\n", Click("exitGame"));
    }

    [Fact]
    public void ADragScrollsTheRoomsWhenMoreThanFit()
    {
        Directory.CreateDirectory(EditorLevelManager.ROOMS_DIR);
        for (int i = 0; i < 12; i++)
            File.WriteAllText(EditorLevelManager.ROOMS_DIR + "/mine" + i.ToString("00") + EditorLevelManager.ROOM_EXT, string.Empty);
        OpenLevel("Editor rooms");
        Assert.NotNull(Drawn("State: user room"));
        Assert.NotNull(Drawn("Drag the rooms to see more of them"));
        float x = Drawn("mine00").rect.x;

        Do("drag 900 500 500 500");
        Assert.IsType<RoomsDialogPage>(Page);
        Assert.True(Drawn("mine00").rect.x < x);
    }

    [Fact]
    public void EachRoomShowsItsState()
    {
        PlayerStats.getObj().setRoomOpen("room02", EndGameStatus.GOLD);
        PlayerStats.getObj().setBestScore("room02", 500);
        OpenLevel("Warehouse");

        Assert.NotNull(Drawn("State: not finished"));
        Assert.NotNull(Drawn("Best score: 500"));
        Assert.NotNull(Drawn("Experience: 500"));
        Assert.Equal(1, GUI.Drawn.FindAll(d => d.content == "statusy")[1].frame);
        // Hot floor has mrb 80: 96 experience opens it.
        Assert.NotNull(Drawn("State: opens for 96"));
    }

    [Fact]
    public void AClosedRoomOpensForItsExperienceWhenThereIsEnough()
    {
        PlayerStats.getObj().addEXP(100);
        OpenLevel("Warehouse");
        Click("Hot floor");
        Assert.Equal(0, PlayerStats.getObj().getRoomOpen("room03"));
        Assert.Equal(4, PlayerStats.getObj().PlayersEXP);
        Assert.NotNull(Drawn("Experience: 4"));
        Assert.NotNull(Drawn("Level: Warehouse"));

        // The next closed room costs more than what is left: it stays closed.
        Click("Levels");
        Click("Laboratory");
        Click("Bonus store");
        Assert.Equal(-1, PlayerStats.getObj().getRoomOpen("room04"));
        Assert.Equal(4, PlayerStats.getObj().PlayersEXP);

        RestartGame();
        Assert.Equal(0, PlayerStats.getObj().getRoomOpen("room03"));
        Assert.Equal(4, PlayerStats.getObj().PlayersEXP);
    }

    [Fact]
    public void AClickOnAnOpenRoomStartsIt()
    {
        Manager.StoryState.setVariable("inst_show", "0");
        OpenLevel("Warehouse");
        Click("Crates and k...");
        Assert.IsType<GameDialogPage>(Page);
        Assert.Equal("room02", SaveManager.getInstance().getStringKey("CurrentRoomFile"));
    }

    [Fact]
    public void TheLevelsAndBackButtonsOfTheRoomsPage()
    {
        OpenLevel("Warehouse");
        Click("Levels");
        Assert.IsType<LevelsDialogPage>(Page);
        Click("Warehouse");
        Click("Back");
        Assert.IsType<StartMenuDialogPage>(Page);
    }
}
