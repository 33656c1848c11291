using System.Linq;
using System.IO;
using com.torvevio.gameUtils;
using Player;
using UnityEngine;
using Xunit;

/// <summary>
/// The game as the start program runs it: the scene built, frames run by typed commands.
/// </summary>
public abstract class Game : Fresh
{
    protected Commands Player;
    protected GameManager Manager;

    protected Game()
    {
        Start();
    }

    /// <summary>Starts the program (again) and lets it reach its first page.</summary>
    protected void Start()
    {
        Manager = Scene.Build();
        Player = new Commands(Engine.Step);
        Do("wait 5");
    }

    protected void RestartGame()
    {
        Do("quit");
        Restart();
        Start();
    }

    /// <summary>Carries out the commands; a script's exception fails the test.</summary>
    protected string Do(params string[] lines)
    {
        string said = string.Concat(lines.Select(Player.Execute));
        Assert.Empty(Engine.Errors);
        return said;
    }

    protected DialogPage Page
    {
        get { return Manager.getDialogPage(); }
    }

    /// <summary>The uGUI component of the active object of that name.</summary>
    protected static T Ui<T>(string name)
    {
        return GameObject.Find(name).GetComponent<T>();
    }

    /// <summary>What the last frame drew with this text or texture name.</summary>
    protected static DrawCall Drawn(string content)
    {
        return GUI.Drawn.LastOrDefault(d => d.content == content);
    }

    /// <summary>Clicks the middle of what the last frame drew with this text or texture name.</summary>
    protected string Click(string content)
    {
        DrawCall d = Drawn(content);
        Assert.NotNull(d);
        return Do("click " + (int)(d.rect.x + d.rect.width / 2) + " " + (int)(d.rect.y + d.rect.height / 2));
    }
}

/// <summary>A room played from the rooms page, with the helpers its tests share.</summary>
public abstract class PlayedRoom : Game
{
    protected com.torvevio.TQ.engine.InternalGameManager Play
    {
        get { return ((com.torvevio.TQ.GameDialogPage)Page).get_gameManager(); }
    }

    protected com.torvevio.TQ.engine.GameState State
    {
        get { return Play.GameState; }
    }

    protected com.torvevio.TQ.engine.Field At(int row, int col)
    {
        return State.Room.getField(row, col);
    }

    /// <summary>Opens the room from its level's page, as a player who has it open and has turned
    /// the in-game instructions off.</summary>
    protected void Enter(string level, string room, string file)
    {
        com.torvevio.TQ.engine.PlayerStats.getObj().setRoomOpen(file, 0);
        Manager.StoryState.setVariable("inst_show", "0");
        Click("Play");
        Click(level);
        // The rooms page cuts titles to 12 characters.
        Click(room.Length > 12 ? room.Substring(0, 12) + "..." : room);
        Do("wait 1");
        Assert.IsType<com.torvevio.TQ.GameDialogPage>(Page);
    }

    /// <summary>Presses each movement key (w, a, s, d) in turn and lets the robot get there.</summary>
    protected void Walk(string keys)
    {
        foreach (char k in keys)
            Do("key " + k, "wait 30");
    }
}
