using com.torvevio.TQ;
using com.torvevio.TQ.engine;
using Xunit;
using Status = com.torvevio.TQ.engine.InternalGameManager.gameStatus;

public class GameFlowTests : PlayedRoom
{
    public GameFlowTests()
    {
        Enter("Warehouse", "First containers", "room01");
    }

    [Fact]
    public void ARoomFinishedInItsLastSecondIsFinished()
    {
        Walk("dddwwwww");
        int time = State.TimeLeft;
        while (State.TimeLeft == time)
            Do("wait 1");
        // The last second begins.
        State.TimeLeft = 0;
        Do("wait 20", "key w", "wait 120");
        Assert.IsType<GameOverDialogPage>(Page);
        Assert.Equal(Status.Finished, EndGameStatus.Obj._endStatus);
    }

    [Fact]
    public void RunningOutOfTimeEndsTheRoom()
    {
        State.TimeLeft = 1;
        Do("wait 300");
        Assert.IsType<GameOverDialogPage>(Page);
        Assert.Equal(Status.OutOfTime, EndGameStatus.Obj._endStatus);
    }

    [Fact]
    public void ExitAsksAndReturnsToTheRooms()
    {
        Click("gamemenuexit");
        Assert.NotNull(Drawn("End game"));
        Click("Cancel");
        Assert.Null(Drawn("End game"));

        Click("gamemenuexit");
        Click("End game");
        Assert.IsType<RoomsDialogPage>(Page);
    }

    [Fact]
    public void RestartAsksAndStartsTheRoomAgain()
    {
        Walk("w");
        Click("gamemenurestart");
        Click("Start again");
        Do("wait 1");
        Assert.IsType<GameDialogPage>(Page);
        Assert.Equal((1, 1), (State.PlayersRow, State.PlayersCol));
    }

    [Fact]
    public void ADragPansTheBoard()
    {
        float x = Drawn("grarobot").rect.x;
        Do("drag 900 500 700 500");
        Assert.Equal(x - 200, Drawn("grarobot").rect.x, 1);
    }
}
