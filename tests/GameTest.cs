using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game's own classes in the scenes and prefabs that the example registers.
/// </summary>
public abstract class GameTest
{
    static GameTest()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "game-tests"));
        GameScenes.Register();
    }

    protected static GameController Controller
    {
        get { return UnityEngine.Object.FindObjectOfType<GameController>(); }
    }

    protected static GameOverController Panel
    {
        get { return UnityEngine.Object.FindObjectOfType<GameOverController>(); }
    }

    /// <summary>Ends every object, the kept ones too, then loads the scene and runs its first frames.</summary>
    protected static void Boot(bool keepSave = false, string scene = "Game")
    {
        foreach (MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
        {
            UnityEngine.Object.Destroy(mb.gameObject);
        }
        Engine.Step();
        if (!keepSave)
        {
            File.Delete(UserData.Path);
        }
        Engine.Quit = false;
        UnityEngine.Random.InitState(3);
        SceneManager.LoadScene(scene);
        Engine.Run(2f / 60f);
    }

    /// <summary>Runs frames until done, with the player turning the balls when play is set.</summary>
    protected static void Until(Func<bool> done, bool play = false)
    {
        for (int i = 0; i < 60 * 200 && !done(); i++)
        {
            if (play)
            {
                GameScenes.Play(1f / 60f);
            }
            else
            {
                Engine.Step();
            }
        }
        Assert.True(done());
    }

    /// <summary>Runs frames until the GameController of a reloaded scene has started its game.</summary>
    protected static void Restarted(GameController old)
    {
        Until(() => Controller != old && GameController.IsGameControllerNotNull && GameController.IsGameStarted);
    }

    protected static Obstacle FirstLine()
    {
        Obstacle line = null;
        Until(() => (line = UnityEngine.Object.FindObjectsOfType<Obstacle>().FirstOrDefault(o => o.Type < 2)) != null);
        return line;
    }

    /// <summary>Moves the ball of a type onto the line and runs the frame.</summary>
    protected static void Hit(Obstacle line, int ballType)
    {
        Controller.m_characters[ballType].transform.position = line.transform.position;
        Engine.Step();
    }

    /// <summary>Plays until the percent is reached, then lets a line meet the ball of the other colour.</summary>
    protected static void FailAt(int percent)
    {
        Until(() => GameController.Percent >= percent, true);
        Obstacle line = FirstLine();
        Hit(line, 1 - line.Type);
        Until(() => Panel.m_root.activeSelf);
    }

    protected static string Printed(Action action)
    {
        TextWriter screen = Console.Out;
        var printed = new StringWriter();
        Console.SetOut(printed);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(screen);
        }
        return printed.ToString();
    }
}
