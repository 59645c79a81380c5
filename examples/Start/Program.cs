/*
 * The start: does the engine's part for the game's first scene and no more. It registers the build
 * list, loads scene 0 (a GameObject with WelcomeManager) and runs frames; each line read from
 * standard input is one key press. It prints each scene the game loads and ends once the start page
 * (scene 1) has loaded or the input ends.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    private const int START_PAGE_SCENE_ID = 1;
    private const string KEY = "Submit";

    private static readonly string[] SCENES =
    {
        "Welcome", "StartPage", "NewGame", "LoadGame", "ModeSelection", "CarSelection", "TrackSelection", "EndCredits",
        "CircleTrack", "CoastTrack"
    };

    public static int Main()
    {
        for (int i = 0; i < SCENES.Length; i++)
        {
            Host.RegisterScene(i, SCENES[i]);
        }
        Host.RegisterScene(0, SCENES[0], () => new GameObject("Welcome").AddComponent<WelcomeManager>());
        Host.Load(0);
        Print();

        while (SceneManager.GetActiveScene().buildIndex != START_PAGE_SCENE_ID && Console.ReadLine() != null)
        {
            int before = SceneManager.GetActiveScene().buildIndex;
            Host.SetButton(KEY, true);
            Host.Frame();
            Host.SetButton(KEY, false);
            Host.Frame();
            if (SceneManager.GetActiveScene().buildIndex != before)
            {
                Print();
            }
        }
        return Host.Errors.Count == 0 ? 0 : 1;
    }

    private static void Print()
    {
        Scene scene = SceneManager.GetActiveScene();
        Console.WriteLine($"scene {scene.buildIndex}: {scene.name}");
    }
}
