using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// Each test starts the player afresh with the start's own scenes; what the player sees is read from the printed lines.
public abstract class GameTest : IDisposable
{
    /// The dashboards' data files, where the start reads them.
    protected static readonly string Dashboard = Path.Combine(AppContext.BaseDirectory, "dashboard");

    /// <summary>
    /// The console in use before the test redirects it, so Dispose can put it back.
    /// </summary>
    readonly TextWriter console = Console.Out;
    readonly StringWriter printed = new StringWriter();

    protected GameTest()
    {
        // Host state, prefs and the data folder are all wiped first, so nothing one test saves is
        // ever seen by the next.
        Host.Reset();
        PlayerPrefs.DeleteAll();
        // A fresh folder per test keeps files saved by one test out of every other.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "GameTest" + Guid.NewGuid());
        // Output is redirected before the scenes register, so anything printed while registering
        // is captured too.
        Console.SetOut(printed);
        Scenes.Register();
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Host.Reset();
        // This puts back any data file a test left moved aside. Removing the 5 characters of
        // ".away" turns "adSettings.json.away" into "adSettings.json", overwriting any answer
        // written in its place.
        foreach (string away in Directory.GetFiles(Dashboard, "*.away")) File.Move(away, away.Substring(0, away.Length - 5), true);
        if (Directory.Exists(Application.persistentDataPath)) Directory.Delete(Application.persistentDataPath, true);
    }

    /// What was printed since the last look.
    protected string Take()
    {
        string text = printed.ToString();
        // Clearing the buffer means the next Take sees only lines printed after this one.
        printed.GetStringBuilder().Clear();
        return text;
    }

    /// Runs the player's commands and gives what they printed.
    protected string Run(params string[] commands)
    {
        // Earlier output is discarded so the result holds only what these commands printed.
        Take();
        foreach (string command in commands) Commands.Run(command);
        return Take();
    }

    protected string Boot()
    {
        Take();
        Scenes.Boot();
        return Take();
    }

    /// Boots with a dashboard's data file out of reach, as when its server is down, or with another answer in its place.
    protected string BootWithout(string dataFile, string answer = null)
    {
        string path = Path.Combine(Dashboard, dataFile);
        // The real file is moved aside before the answer is written, so writing the answer never
        // overwrites it.
        File.Move(path, path + ".away");
        if (answer != null) File.WriteAllText(path, answer);
        try { return Boot(); }
        finally { File.Move(path + ".away", path, true); }
    }

    protected static bool Shown(string name) { return GameObject.Find(name) != null; }

    protected static object Field(object target, string name)
    {
        // GetField gives null for an unknown name, so a mistyped field name fails here with a
        // NullReferenceException.
        return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
    }

    protected static void SetField(object target, string name, object value)
    {
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }
}
