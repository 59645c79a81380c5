/*
 * Drives the welcome, start page and credits scenes through the host. Each test registers a scene
 * whose factory adds its script, loads it, steps frames or sets buttons, then reads the active
 * build index. A scene change lands only after a frame has run.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuSceneTests : GameTest
{
    [Fact]
    public void WelcomeOpensTheStartPageOnAnyKey()
    {
        Host.RegisterScene(0, SceneNames[0], () => Add<WelcomeManager>("Welcome"));
        Host.Load(0);
        // Three idle frames must not leave the welcome scene; only the Submit button does.
        Host.Frames(3);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Host.SetButton("Submit", true);
        Host.Frame();
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void StartPageButtonsOpenTheirScenesAndExitAsksToQuit()
    {
        StartMenuManger menu = null;
        Host.RegisterScene(1, SceneNames[1], () => menu = Add<StartMenuManger>("Menu"));
        foreach ((string button, int scene) in new[] { ("NewGame", 2), ("LoadGame", 3), ("EndCredits", 7) })
        {
            Host.Load(1);
            // Invokes the handler by name, as a button click would; the next frame applies the
            // load.
            Call(menu, button);
            Host.Frame();
            Assert.Equal(scene, SceneManager.GetActiveScene().buildIndex);
        }
        Assert.False(Host.QuitRequested);
        menu.ExitGame();
        // ExitGame only raises the host's quit flag.
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void CreditsReturnToTheStartPageAfterSeventySeconds()
    {
        Host.RegisterScene(7, SceneNames[7], () => Add<EndCreditsManager>("Credits"));
        Host.Load(7);
        // The credits must still be open after 3450 frames and must have switched within 60 more.
        Host.Frames(3450);
        Assert.Equal(7, SceneManager.GetActiveScene().buildIndex);
        Host.Frames(60);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void CreditsEndAtOnceOnAKey()
    {
        Host.RegisterScene(7, SceneNames[7], () => Add<EndCreditsManager>("Credits"));
        Host.Load(7);
        Host.Frame();
        Host.SetButton("Cancel", true);
        Host.Frame();
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
    }
}
