using System.IO;
using com.torvevio.TQ;
using com.torvevio.TQ.engine;
using UnityEngine;
using Valve.Interop;
using Xunit;

public class GameOverTests : PlayedRoom
{
    /// <summary>Walks room01 straight to its exit and waits for the counting to end.</summary>
    void WinFirstRoom()
    {
        Enter("Warehouse", "First containers", "room01");
        Walk("dddwwwwww");
        Do("wait 200");
        Assert.IsType<GameOverDialogPage>(Page);
    }

    [Fact]
    public void AfterAWonRoomTheScoreIsCountedAndTheBestScoreExperienceAndStarsKept()
    {
        WinFirstRoom();
        EndGameStatus end = EndGameStatus.Obj;
        Assert.Equal(InternalGameManager.gameStatus.Finished, end._endStatus);
        Assert.NotNull(Drawn("Success!"));
        Assert.NotNull(Drawn("Time: " + end._time + " Steps: " + end._steps));
        // Room points (mrb 50), then a point a second, then a point a step taken off, with the
        // time bonus for more than half the time left.
        int expected = 50 + end._time * end.PointsForOneSecond - end._steps * end.PointsForOneStep + (int)System.Math.Round(0.05f * end._time * end.PointsForOneSecond);
        Assert.Equal(expected, end._finalScore);
        Assert.NotNull(Drawn("Final score: " + expected));
        Assert.NotNull(Drawn(" lightning fast"));
        Assert.NotNull(Drawn("New best score! The old one:0"));
        Assert.NotNull(Drawn("Experience: " + expected + " (+" + expected + ")"));
        Assert.Equal(expected, PlayerStats.getObj().getBestScore("room01"));
        Assert.Equal(expected, PlayerStats.getObj().PlayersEXP);
        Assert.Equal(EndGameStatus.PLATINUM, PlayerStats.getObj().getRoomOpen("room01"));
    }

    [Fact]
    public void ALowerScoreKeepsTheBestAndGivesNoExperience()
    {
        PlayerStats.getObj().setBestScore("room01", 100000);
        WinFirstRoom();
        Assert.NotNull(Drawn("Best score: 100000"));
        Assert.NotNull(Drawn("Experience: 100000 (+0)"));
        Assert.Equal(100000, PlayerStats.getObj().PlayersEXP);
    }

    [Fact]
    public void AfterALostRoomTheFailureShowsWithAgainAndReturn()
    {
        Enter("Warehouse", "Hot floor", "room03");
        Walk("ddd");
        Do("wait 100");
        Assert.IsType<GameOverDialogPage>(Page);
        Assert.NotNull(Drawn("Failure!"));
        Assert.NotNull(Drawn("Splash! The robot fell into the water."));

        Click("Again");
        Assert.IsType<GameDialogPage>(Page);
        Assert.Equal("room03", SaveManager.getInstance().getStringKey("CurrentRoomFile"));
        Walk("ddd");
        Do("wait 100");
        Click("Return");
        Assert.IsType<RoomsDialogPage>(Page);
    }

    [Fact]
    public void NextRoomOpensTheNextClosedRoomForItsExperienceInThisLevelOrTheNext()
    {
        WinFirstRoom();
        int exp = PlayerStats.getObj().PlayersEXP;
        NextRoom("Hot floor for 96");
        Assert.Equal("room03", SaveManager.getInstance().getStringKey("CurrentRoomFile"));
        Assert.Equal(0, PlayerStats.getObj().getRoomOpen("room03"));
        Assert.Equal(exp - 96, PlayerStats.getObj().PlayersEXP);

        // The last room of the Warehouse leads to the first of the Laboratory, and back to its page.
        Walk("wwwwdddddd");
        Do("wait 200");
        NextRoom("Bonus store for 120");
        Assert.NotNull(Drawn("Bonus store"));
        State.TimeLeft = 0;
        Do("wait 200");
        Click("Return");
        Assert.IsType<RoomsDialogPage>(Page);
        Assert.NotNull(Drawn("Level: Laboratory"));
    }

    [Fact]
    public void ANextRoomWithoutANumericCostOpensFreeAsItsButtonSays()
    {
        Enter("Warehouse", "First containers", "room01");
        ((System.Xml.XmlElement)LevelManager.getInstance().GetRoomNode(0, 2)).SetAttribute("mrb", "");
        Walk("dddwwwwww");
        Do("wait 200");
        int exp = PlayerStats.getObj().PlayersEXP;
        NextRoom("Hot floor for 0");
        Assert.Equal(0, PlayerStats.getObj().getRoomOpen("room03"));
        Assert.Equal(exp, PlayerStats.getObj().PlayersEXP);
    }

    [Fact]
    public void AResizeDuringTheCountRebuildsThePageAtTheNewSizeAndStillKeepsTheBestScore()
    {
        Enter("Warehouse", "First containers", "room01");
        Walk("dddwwwwww");
        for (int i = 0; i < 200 && !(Page is GameOverDialogPage); i++)
            Do("wait 1");
        Assert.IsType<GameOverDialogPage>(Page);
        Do("wait 5");
        Screen.SetResolution(1280, 720, true);
        Page.onSizeChanged(1280, 720, 1920, 1080);
        Do("wait 200");
        Assert.Single(GUI.Drawn.FindAll(d => d.content == "backgreen"));
        Assert.Equal(1280, Drawn("backgreen").rect.width);
        Assert.NotNull(Drawn("Return"));
        Assert.Equal(EndGameStatus.Obj._finalScore, PlayerStats.getObj().getBestScore("room01"));
        Assert.Equal(EndGameStatus.Obj._finalScore, PlayerStats.getObj().PlayersEXP);
    }

    void NextRoom(string offer)
    {
        // The label hangs from the bottom of the button.
        Rect label = Drawn("Next room: " + offer + " experience").rect;
        Do("click " + (label.x + 10) + " " + (label.y - 10));
        Assert.IsType<GameDialogPage>(Page);
    }

    [Fact]
    public void WithoutEnoughExperienceTheNextRoomSaysWhatItNeeds()
    {
        PlayerStats.getObj().addEXP(-1000);
        WinFirstRoom();
        Assert.NotNull(Drawn("The next room needs 96 experience."));
        Assert.Equal(-1, PlayerStats.getObj().getRoomOpen("room03"));
    }

    [Fact]
    public void WhenAllRoomsAreOpenItSaysSoAndTheReviewOpensTheStorePage()
    {
        foreach (string room in new[] { "room03", "room04", "room05", "room06" })
            PlayerStats.getObj().setRoomOpen(room, 0);
        WinFirstRoom();
        Assert.NotNull(Drawn("All rooms are open."));
        Click("Did you like it? Write a review on Steam!");
        Assert.Contains("store page " + MainConsts.STEAM_ID, SteamClient.Recorded);
    }

    [Fact]
    public void AchievementsAreCountedAcrossRestartsAndReportedAtTheirLimits()
    {
        Enter("Warehouse", "First containers", "room01");
        Walk("d");
        Assert.Equal(1, SaveManager.getInstance().getIntKey("ach_achievement_chodziarz"));
        RestartGame();

        SaveManager.getInstance().setIntKey("ach_achievement_chodziarz", 199);
        WinFirstRoom();
        Assert.Contains("achievement progress achievement_chodziarz 200/1000", SteamClient.Recorded);
        Assert.Contains("achievement achievement_victory", SteamClient.Recorded);
        Assert.Contains("achievement_victory", File.ReadAllLines(SteamClient.Folder + "/achievements.txt"));
    }

    [Fact]
    public void FinishingEveryRoomOfTheFinalLevelAwardsItsAchievements()
    {
        PlayerStats.getObj().setRoomOpen("room04", EndGameStatus.BRONZE);
        PlayerStats.getObj().setRoomOpen("room05", EndGameStatus.BRONZE);
        Enter("Laboratory", "The last shift", "room06");
        Walk("wwdwddwwwww");
        Do("wait 200");
        Assert.IsType<GameOverDialogPage>(Page);
        Assert.Contains("achievement achievement_zaawansowany_robot", SteamClient.Recorded);
        Assert.Contains("achievement achievement_robot_finalowy", SteamClient.Recorded);
        // The search for the next closed room goes round to the start of the list.
        Assert.NotNull(Drawn("Next room: Hot floor for 96 experience"));
    }
}
