using System.IO;
using com.torvevio.TQ;
using com.torvevio.TQ.engine;
using UnityEngine;
using Xunit;
using Status = com.torvevio.TQ.engine.InternalGameManager.gameStatus;

/// <summary>
/// Each test enters a room through the menus, drives it with keys and frame waits, then checks the
/// board through State.
/// </summary>
public class PlayingTests : PlayedRoom
{
    [Fact]
    public void TheRoomShowsItsBoardCountersNameAndBonusBarAndTheTimeRunsDownAndWarns()
    {
        Enter("Warehouse", "First containers", "room01");
        Assert.NotNull(Drawn("First containers"));
        Assert.NotNull(Drawn("grarobot"));
        Assert.NotNull(Drawn("licznikpkt"));
        Assert.NotNull(Drawn("bar"));
        Assert.NotNull(Drawn("120"));

        // Sixty frames take one count off the timer, from 120 to 119.
        Do("wait 60");
        Assert.NotNull(Drawn("119"));

        // From 11, a further 120 frames bring the time to 9, and the next screen carries the
        // out-of-time sound.
        State.TimeLeft = 11;
        Do("screen", "wait 120");
        Assert.Contains("sound koniecczasu", Do("screen"));
    }

    [Fact]
    public void AnIdleRobotPlaysItsReminderThenMovesAsBefore()
    {
        Enter("Warehouse", "First containers", "room01");
        int row = State.PlayersRow;
        // After 400 idle frames the reminder sprite shows, and 30 more frames bring the normal
        // robot back.
        Do("wait 400");
        Assert.NotNull(Drawn("grarobotremind"));
        Do("wait 30");
        Assert.Null(Drawn("grarobotremind"));
        Assert.NotNull(Drawn("grarobot"));
        Walk("d");
        Assert.Equal(row + 1, State.PlayersRow);
        Assert.Equal(Field.FieldType.Robot, State.RobotField.Type);
    }

    [Fact]
    public void TheRoomTextReadsBackExactlyWithItsCounters()
    {
        Enter("Warehouse", "Crates and keys", "room02");
        Walk("dd");
        string text = State.StringContent;
        Assert.StartsWith("10 7 3 1 15 ", text);
        // Loading the saved text must give back the same text, the same score and the robot in
        // place.
        State.LoadRoom(Manager.getSpritesManager(), SpriteTemplatesHolder.getObj(null, null), text, "room02");
        Assert.Equal(text, State.StringContent);
        Assert.Equal(22, State.Score);
        Assert.Equal(Field.FieldType.Robot, State.RobotField.Type);
    }

    [Fact]
    public void TheKeysMoveTheRobotOneFieldButNotIntoWallsOrOffTheBoard()
    {
        Directory.CreateDirectory(EditorLevelManager.ROOMS_DIR);
        // The room file is written to the editor rooms directory so that it can be entered from
        // "Editor rooms".
        File.WriteAllText(EditorLevelManager.ROOMS_DIR + "/edge.room", "2 2 0 0 10 60 0 0 0 0 0 0 0 0 0\n11 0 0 0  0 0 0 0\n12 0 0 0  0 0 0 0\n");
        Enter("Editor rooms", "edge", "edge");

        // "a" and "d" both leave the robot at (0, 0), while "w" moves it to column 1 and empties
        // the field left behind.
        Walk("a");
        Assert.Equal((0, 0), (State.PlayersRow, State.PlayersCol));
        Walk("d");
        Assert.Equal((0, 0), (State.PlayersRow, State.PlayersCol));
        Walk("w");
        Assert.Equal((0, 1), (State.PlayersRow, State.PlayersCol));
        Assert.Equal(Field.FieldType.Robot, At(0, 1).Type);
        Assert.Equal(Field.FieldType.Puste, At(0, 0).Type);
    }

    [Fact]
    public void PushingTwoMatchingContainersTogetherDestroysBothAndScores()
    {
        Enter("Warehouse", "First containers", "room01");
        Walk("www");
        Assert.Equal(Field.FieldType.Kontener1, At(1, 5).Type);
        Walk("w");
        // After 60 frames the matched pair is gone. Each match scores 20, so the score is 20 here
        // and 40 below.
        Do("wait 60");
        Assert.Equal(Field.FieldType.Puste, At(1, 5).Type);
        Assert.Equal(Field.FieldType.Puste, At(1, 6).Type);
        Assert.Equal(20, State.Score);

        // The wildcard matches any container.
        Walk("ssddww");
        Do("wait 60");
        Assert.Equal(Field.FieldType.Puste, At(3, 5).Type);
        Assert.Equal(40, State.Score);
    }

    [Fact]
    public void ACrateIsPushedAndADoorOpensWithAKey()
    {
        Enter("Warehouse", "Crates and keys", "room02");
        Walk("dww");
        Assert.Equal(Field.FieldType.Skrzynia1, At(2, 4).Type);

        Walk("awww");
        // Walking over the key raises Keys to 1, and passing the door at (4, 6) spends it.
        Assert.Equal(1, State.Keys);
        Walk("ddd");
        Assert.Equal(Field.FieldType.Robot, At(4, 6).Type);
        Assert.Equal(0, State.Keys);
    }

    [Fact]
    public void CoinsAndClocksAddPointsAndTime()
    {
        Enter("Warehouse", "Crates and keys", "room02");
        Walk("dd");
        Assert.Equal(22, State.Score);
        Walk("w");
        int time = State.TimeLeft;
        Do("key w");
        // A clock adds BONUSTIMEADD, but the timer may tick once during the press, so one below is
        // also accepted.
        Assert.InRange(State.TimeLeft, time + InternalGameManager.BONUSTIMEADD - 1, time + InternalGameManager.BONUSTIMEADD);
    }

    [Fact]
    public void LavaEndsTheGameAndTheFootbridgeWearsOut()
    {
        Enter("Warehouse", "Hot floor", "room03");
        Walk("wwwwdddd");
        // The footbridge frame counts crossings: 1 after the first and 2 after the second.
        Assert.Equal(1, At(4, 5).GroundSprite.CurrFrame);
        Walk("aa");
        Assert.Equal(2, At(4, 5).GroundSprite.CurrFrame);
        Walk("ddsd");
        Do("wait 60");
        Assert.Equal(Status.DestroyedByFire, Play.Status);
    }

    [Fact]
    public void ABombBlastsItsNeighbours()
    {
        Enter("Warehouse", "Hot floor", "room03");
        Walk("dw");
        Do("key w");
        Assert.Equal(Field.FieldType.ZapalonaBomba, At(2, 3).Type);
        // The robot gets out of the blast before the bomb goes off.
        Do("wait 16", "key s", "wait 20", "key d", "wait 200");
        // Both neighbours are cleared while the robot, out of reach, keeps playing.
        Assert.Equal(Field.FieldType.Puste, At(2, 4).Type);
        Assert.Equal(Field.FieldType.Puste, At(3, 2).Type);
        Assert.Equal(Status.Playing, Play.Status);
    }

    [Fact]
    public void ATeleportCarriesTheRobotAndALaserButtonFiresTheLasers()
    {
        Enter("Laboratory", "Portals and lasers", "room05");
        Walk("ww");
        // Two steps end at (1, 7), past the teleport.
        Assert.Equal((1, 7), (State.PlayersRow, State.PlayersCol));

        Walk("sdd");
        Do("wait 120");
        Assert.Equal(Field.FieldType.Puste, At(5, 1).Type);
    }
}
