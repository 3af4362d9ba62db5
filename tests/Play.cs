using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine's state is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays in a folder of its own with an empty Data/, through the host's scenes, and leaves
/// nothing behind.
/// </summary>
public abstract class Play : IDisposable
{
    readonly string home = Directory.GetCurrentDirectory();
    readonly string folder = Path.Combine(Path.GetTempPath(), "pawnshop-" + Guid.NewGuid().ToString("N"));
    readonly TextWriter stdout = Console.Out, stderr = Console.Error;
    protected readonly StringWriter Log = new StringWriter(), Errors = new StringWriter();

    protected Play()
    {
        Directory.CreateDirectory(Path.Combine(folder, "Data"));
        Directory.SetCurrentDirectory(folder);
        Console.SetOut(Log);
        Console.SetError(Errors);
        Engine.Reset();
        UnityEngine.Random.InitState(7);
        DayEventManager.loadGameFromData = false;
        Scenes.Register();
    }

    public void Dispose()
    {
        Engine.Reset();
        Console.SetOut(stdout);
        Console.SetError(stderr);
        Directory.SetCurrentDirectory(home);
        Directory.Delete(folder, true);
    }

    /// <summary>Loads a scene and shows its first frame, as the host does with Title.</summary>
    protected static void Load(string scene)
    {
        Engine.Load(scene);
        Engine.Frame();
    }

    protected static void Click(string name) => Engine.Click(name);

    protected static void Hover(string name) => Engine.Hover(name);

    protected static void Wait(float seconds) => Engine.Wait(seconds);

    protected static GameObject Find(string name) => GameObject.Find(name);

    protected static string Text(string name) => Find(name).GetComponent<Text>().text;

    protected static string DataFile(string name) => File.ReadAllText(Path.Combine("Data", name + ".json"));

    protected static void WriteData(string name, string json) => File.WriteAllText(Path.Combine("Data", name + ".json"), json);
}
