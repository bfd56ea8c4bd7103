using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in's state is global, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a fresh engine with the example's scenes, and reads what was printed.</summary>
public abstract class Play : IDisposable
{
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;

    protected Play()
    {
        Console.SetOut(output);
        Engine.Reset();
        Scenes.Register();
    }

    public void Dispose() { Console.SetOut(console); }

    protected string Output { get { return output.ToString(); } }

    protected static void Frames(int count, params KeyCode[] keys)
    {
        for (int i = 0; i < count; i++) Engine.RunFrame(keys);
    }

    protected static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Frames(1);
    }

    /// <summary>Boots the game at a level and runs until the player and the knight are spawned.</summary>
    protected static void Boot(int level)
    {
        World.LevelToLoad = level;
        Load("BootstrapperScene");
        for (int i = 0; i < 120 && Find<KnightController>() == null; i++) Frames(1);
    }

    protected static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

    protected static GameObject Named(string name) { return Engine.Find(name); }

    protected static Transform Player { get { return Find<PlayerController>().transform; } }

    protected static Transform Knight { get { return Find<KnightController>().transform; } }
}
