using System.Linq;
using com.torvevio.gameUtils;
using com.torvevio.TQ;
using com.torvevio.TQ.engine;
using UnityEngine;
using Xunit;

public class InstructionsTests : PlayedRoom
{
    void Instructions()
    {
        Click("Instructions");
        Assert.IsType<InstructionsDialogPage>(Page);
    }

    [Fact]
    public void TheFirstFrameShowsOnItsPanelAndItsButtonsLeadToOtherFramesAndBack()
    {
        Instructions();
        Rect window = Drawn("white").rect;
        // The frame starts at the window's top-left corner and runs along its edges.
        Rect corner = Drawn("framelg").rect;
        Assert.Equal((window.x, window.y), (corner.x, corner.y));
        foreach (string piece in new[] { "framepoziom", "frameld", "framepionl" })
            Assert.NotNull(Drawn(piece));
        Assert.NotNull(Drawn("How to play"));
        Assert.NotNull(Drawn("robo_256_256"));

        Click("Containers");
        Assert.NotNull(Drawn("instkontenersall"));
        Assert.Null(Drawn("How to play"));
        Do("wait 20");
        Click("Back");
        Assert.NotNull(Drawn("How to play"));

        Do("wait 20");
        Click("Back to the menu");
        Assert.IsType<StartMenuDialogPage>(Page);
    }

    [Fact]
    public void HoldingThePressAdvancesByItselfAndReleasingStopsIt()
    {
        Instructions();
        Click("Containers");
        Do("wait 20");
        DrawCall next = Drawn("Next");
        Input.SetMousePosition(next.rect.x + 5, UnityEngine.Screen.height - next.rect.y - 5);
        Input.SetMouseButton(true);
        Do("wait 60");
        Assert.NotNull(Drawn("Walls and more"));
        Input.SetMouseButton(false);
        Do("wait 100");
        Assert.NotNull(Drawn("Walls and more"));
    }

    [Fact]
    public void ALongFrameScrollsWithItsArrows()
    {
        Instructions();
        Click("Walls and more");
        Assert.NotNull(Drawn("pg2d"));
        float y = Drawn("Walls and more").rect.y;
        Click("ld2d");
        Assert.True(Drawn("Walls and more").rect.y < y);
        Do("wait 20");
        Click("pg2d");
        Assert.Equal(y, Drawn("Walls and more").rect.y);
    }

    [Fact]
    public void AWordWiderThanTheLineHasALineOfItsOwn()
    {
        // Each character is 10 wide at size 20, so a line holds 10 characters.
        SpriteText text = new SpriteText(string.Empty, Color.white, null, 20);
        text.set_MaxWidth(100);
        foreach (var (words, lines) in new[] {
            ("Unbelievably long words wrap", new[] { "Unbelievably", "long words", "wrap" }),
            ("Unbelievably", new[] { "Unbelievably" }) })
        {
            text.Text = words;
            GUI.Drawn.Clear();
            text.Draw(null, 1920, 1080);
            Assert.Equal(lines, GUI.Drawn.Select(d => d.content));
        }
    }

    [Fact]
    public void TheCheckboxChangesItsVariableWhichIsSavedAndShowsOrHidesItsEntries()
    {
        Instructions();
        Assert.NotNull(Drawn("A room with something new explains it before it starts."));
        Click("Instructions in rooms");
        Assert.Equal("0", Manager.StoryState.getVariable("inst_show"));
        Assert.Null(Drawn("A room with something new explains it before it starts."));
        Assert.Equal(1, Drawn("buttonmediumcheck").frame);

        RestartGame();
        Instructions();
        Assert.Equal(1, Drawn("buttonmediumcheck").frame);
        Assert.Null(Drawn("A room with something new explains it before it starts."));
        Click("Instructions in rooms");
        Assert.NotNull(Drawn("A room with something new explains it before it starts."));
    }

    [Fact]
    public void ARoomsFrameShowsOverTheGameBlocksItAndClosesOnItsResult()
    {
        Click("Play");
        Click("Warehouse");
        Click("First contai...");
        Do("wait 1");
        Assert.IsType<GameDialogPage>(Page);
        Assert.NotNull(Drawn("instkontenersall"));
        int time = State.TimeLeft;
        Walk("w");
        Do("wait 100");
        Assert.Equal((1, 1), (State.PlayersRow, State.PlayersCol));
        Assert.Equal(time, State.TimeLeft);

        Click("Play");
        Assert.Null(Drawn("instkontenersall"));
        Walk("w");
        Assert.Equal((1, 2), (State.PlayersRow, State.PlayersCol));
    }
}
