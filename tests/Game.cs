using System.Linq;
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
