using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Starts the Player on a fresh data dir, as a person would, and runs its commands.
/// </summary>
public class Play
{
    public readonly string data;
    readonly StringWriter output = new StringWriter();
    readonly Commands commands;

    /// <summary>With boot, storage access is granted and the Main scene is loaded.</summary>
    public Play(bool boot = true, string data = null, string web = null)
    {
        this.data = data ?? Path.Combine(Path.GetTempPath(), "play-" + Guid.NewGuid().ToString("N"));
        Console.SetOut(output);
        Host.Start(this.data, web);
        commands = new Commands(output);
        if (boot)
            Run("frames 1", "send Main requestComplete 1", "frames 120");
    }

    /// <summary>Everything the Player has printed so far.</summary>
    public readonly System.Text.StringBuilder log = new System.Text.StringBuilder();

    public string Run(params string[] lines)
    {
        output.GetStringBuilder().Clear();
        foreach (string line in lines)
            commands.Do(line);
        string said = output.ToString();
        log.Append(said);
        return said;
    }

    /// <summary>Booted, with the welcome screen closed, as a person starts working.</summary>
    public static Play Working(string web = null)
    {
        Play play = new Play(true, null, web);
        play.Run("call Save_Load Save_Load.showWelcome false");
        return play;
    }

    public static ObjectsManager Objects => UnityEngine.Object.FindObjectOfType<ObjectsManager>();

    /// <summary>Runs frames until work on another thread has shown its result, as a person waits.</summary>
    public void Until(Func<bool> done)
    {
        for (int i = 0; i < 2000 && !done(); i++)
        {
            Run("frames 1");
            System.Threading.Thread.Sleep(1);
        }
        Run("frames 2");
    }

    /// <summary>The value that print shows.</summary>
    public string Print(string what)
    {
        string line = Run("print " + what).TrimEnd();
        return line.Substring(line.IndexOf(" = ") + 3);
    }

    /// <summary>Equal as Unity's == has it, within 1e-5.</summary>
    public static void Near(Vector3 expected, Vector3 actual)
    {
        Xunit.Assert.True(expected == actual, expected.ToString("0.#####") + " != " + actual.ToString("0.#####"));
    }

    /// <summary>A component of the object that the Player's commands find by this name.</summary>
    public T Of<T>(string name) where T : Component
    {
        return Commands.Find(name).GetComponent<T>();
    }
}
