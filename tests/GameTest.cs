/*
 * Base of the tests: each test gets a fresh engine stand-in, the game's build list registered, a
 * copy of the shipped Assets in a temporary folder as the current directory (so nothing writes into
 * the repository), and its own persistentDataPath. It fails a test whose scripts threw.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    public static readonly string[] SceneNames =
    {
        "Welcome", "StartPage", "NewGame", "LoadGame", "ModeSelection", "CarSelection", "TrackSelection", "EndCredits"
    };

    private readonly string previousDirectory = Directory.GetCurrentDirectory();
    protected readonly string Folder = Path.Combine(Path.GetTempPath(), "program-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Host.Reset();
        CopyDirectory(Path.Combine(AppContext.BaseDirectory, "Assets"), Path.Combine(Folder, "Assets"));
        Directory.SetCurrentDirectory(Folder);
        Application.persistentDataPath = Path.Combine(Folder, "persistent");
        for (int i = 0; i < SceneNames.Length; i++)
        {
            Host.RegisterScene(i, SceneNames[i]);
        }
    }

    public void Dispose()
    {
        Directory.SetCurrentDirectory(previousDirectory);
        Directory.Delete(Folder, true);
        Assert.Empty(Host.Errors);
    }

    private static void CopyDirectory(string from, string to)
    {
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(to, Path.GetRelativePath(from, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
    }

    /// <summary>
    /// A profile as the new-game scene stores it (1000 points, no cars, no tracks), loaded into
    /// Player, with the mode chosen.
    /// </summary>
    public static void NewProfile(string name, GameMode mode)
    {
        Player.Name = name;
        PlayerPrefs.SetString(name, "<player password=\"abc\" points =\"1000\"><cars></cars><tracks></tracks></player>");
        Player.player = new XmlDocument();
        Player.player.LoadXml(PlayerPrefs.GetString(name));
        Player.FillInfo();
        Player.gameMode = mode;
    }

    /// <summary>
    /// Calls a script's message or handler by name, as the engine or a UI event would.
    /// </summary>
    protected static object Call(object target, string method, params object[] arguments)
    {
        MethodInfo info = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .First(m => m.Name == method && m.GetParameters().Length == arguments.Length);
        try
        {
            return info.Invoke(target, arguments);
        }
        catch (TargetInvocationException exception)
        {
            throw exception.InnerException;
        }
    }

    protected static T Field<T>(object target, string name)
    {
        return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
    }

    protected static GameObject Make(string name, Transform parent = null)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.transform.SetParent(parent, false);
        return gameObject;
    }

    protected static T Add<T>(string name, Transform parent = null) where T : Component
    {
        return Make(name, parent).AddComponent<T>();
    }
}
