using com.torvevio.TQ;
using com.torvevio.TQ.engine;
using Xunit;

public class BonusTests : PlayedRoom
{
    public BonusTests()
    {
        Enter("Laboratory", "Bonus store", "room04");
    }

    [Fact]
    public void SaveThenLoadRestoresTheSavedBoard()
    {
        Walk("w");
        Assert.Equal(1, State.BonusSaves);
        Do("key 1", "wait 2");
        Assert.Equal(0, State.BonusSaves);
        Walk("ww");
        Assert.Equal(Field.FieldType.Puste, At(1, 3).Type);

        Do("key 0", "wait 2");
        Assert.Equal((1, 2), (State.PlayersRow, State.PlayersCol));
        Assert.Equal(Field.FieldType.BonusOgien, At(1, 3).Type);
        Assert.Equal(Field.FieldType.Robot, At(1, 2).Type);
    }

    [Fact]
    public void UndoRestoresAnEarlierBoard()
    {
        Walk("wwwwwwdd");
        Assert.Equal(Field.FieldType.Skrzynia1, At(4, 7).Type);
        Assert.Equal(1, State.BonusCofnRuch);

        // Undo goes back three moves, to before the robot left (1, 5).
        Do("key 4", "wait 2");
        Assert.Equal(0, State.BonusCofnRuch);
        Assert.Equal((1, 5), (State.PlayersRow, State.PlayersCol));
        Assert.Equal(Field.FieldType.Robot, At(1, 5).Type);
        Assert.Equal(Field.FieldType.Skrzynia1, At(3, 7).Type);
    }

    [Fact]
    public void FireDestroysWhatIsNextToTheRobot()
    {
        Walk("wwwwsdd");
        // The robot stands at (3, 4) between two containers.
        Do("key 2", "wait 2", "key s", "wait 120");
        Assert.Equal(Field.FieldType.Puste, At(3, 3).Type);
        Assert.Equal(Field.FieldType.Kontener1, At(3, 5).Type);
        Assert.Equal(1, State.FireBonusUsed);
    }

    [Fact]
    public void TheVanisherDestroysWhatIsNextToTheRobot()
    {
        Walk("wwwwsdd");
        Do("key 3", "wait 2", "key w", "wait 120");
        Assert.Equal(Field.FieldType.Puste, At(3, 5).Type);
        Assert.Equal(Field.FieldType.Kontener1, At(3, 3).Type);
    }

    [Fact]
    public void AClickOnTheBarUsesTheBonus()
    {
        Walk("w");
        // The save bonus flew to the first slot of the bar.
        Do("click 120 100", "wait 2");
        Assert.Equal(0, State.BonusSaves);
        Assert.NotNull(Drawn("grabonusload"));
    }

    [Fact]
    public void UndoingToBeforeThePickUpOfTheUndoStillChargesIt()
    {
        Walk("wwwww");
        Do("key 4", "wait 2");
        Assert.Equal(-1, State.BonusCofnRuch);
        Assert.Equal(Field.FieldType.CofnRuch, At(1, 5).Type);

        // The robot is back at (1, 2); picking the undo up again only pays the charge back.
        Walk("www");
        Assert.Equal(0, State.BonusCofnRuch);
    }
}
