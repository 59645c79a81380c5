/*
 * Tests of the profile menus (new game, load game, delete), the mode selection and the player
 * panels (J4 to J7, J12), and of the Player rules they rest on: what is kept in the stored XML.
 */
using System.Xml;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each scene's factory rebuilds its widgets on every Host.Load, so the fields always point at the
/// objects of the most recent load.
/// </summary>
public class MenuTests : GameTest
{
    private NewGameManager newGame;
    private NewGameButtonHandler newGameButtons;
    private LoadGameManager loadGame;
    private LoadGameButtonHandler loadGameButtons;
    private ModeSelectionButtonHandler modes;

    public MenuTests()
    {
        // The static flag outlives a test, so it is cleared before the scene that reads it is
        // built.
        ModeSelectionButtonHandler.isBackToMainMenuUsed = false;
        Host.RegisterScene(2, SceneNames[2], () =>
        {
            newGame = Add<NewGameManager>("NewGameManager");
            newGame.CreateButton = Add<Button>("Create");
            newGame.NameField = Add<InputField>("Name");
            newGame.Password = Add<InputField>("Password");
            // These objects start inactive, so an assertion that one is active shows that the
            // script turned it on.
            newGame.NameFieldImage = Hidden("NameImage").AddComponent<Image>();
            newGame.PasswordFieldImage = Hidden("PasswordImage").AddComponent<Image>();
            newGame.NameFieldBuble_UsedName = Hidden("UsedName");
            newGame.NameFieldBuble_NameTooShort = Hidden("NameTooShort");
            newGame.PasswordFieldBuble = Hidden("PasswordBuble");
            newGameButtons = Add<NewGameButtonHandler>("Buttons");
            newGameButtons.newGameManager = newGame.gameObject;
        });
        Host.RegisterScene(3, SceneNames[3], () =>
        {
            loadGame = Add<LoadGameManager>("LoadGameManager");
            loadGame.NameField = Add<InputField>("Name");
            loadGame.PasswordField = Add<InputField>("Password");
            loadGame.NameFieldImage = Hidden("NameImage");
            loadGame.PasswordFieldImage = Hidden("PasswordImage");
            loadGame.DeleteButtonImage = Hidden("DeleteImage");
            loadGame.NameFieldBuble = Hidden("NameBuble");
            loadGame.PasswordFieldBuble = Hidden("PasswordBuble");
            loadGame.DeleteButtonBuble = Hidden("DeleteBuble");
            loadGame.LoadButton = Add<Button>("Load");
            loadGame.DeleteButton = Add<Button>("Delete");
            loadGameButtons = Add<LoadGameButtonHandler>("Buttons");
            loadGameButtons.loadGameManager = loadGame.gameObject;
        });
        Host.RegisterScene(4, SceneNames[4], () =>
        {
            modes = Add<ModeSelectionButtonHandler>("Buttons");
            modes.RaceModeInfo = Hidden("RaceInfo");
            modes.KOModeInfo = Hidden("KOInfo");
            modes.TimeModeInfo = Hidden("TimeInfo");
            modes.BackroundMusic = Hidden("Music");
        });
    }

    /// <summary>
    /// Makes an object that starts inactive.
    /// </summary>
    private static GameObject Hidden(string name)
    {
        GameObject gameObject = Make(name);
        gameObject.SetActive(false);
        return gameObject;
    }

    /// <summary>
    /// Types into a field as a player would: focus, text, a frame, focus lost, a frame.
    /// </summary>
    private static void Type(InputField field, string text)
    {
        // Losing focus and then running a frame lets the scripts react to the finished entry, as
        // the tests expect.
        TypeAndStay(field, text);
        Host.Focus(field, false);
        Host.Frame();
    }

    /// <summary>
    /// Types into a field and keeps the focus there, as when a button is pressed straight after.
    /// </summary>
    private static void TypeAndStay(InputField field, string text)
    {
        // The frame runs with the field still focused, so anything that waits for focus loss has
        // not happened yet.
        Host.Focus(field, true);
        field.text = text;
        Host.Frame();
    }

    private static int Scene => SceneManager.GetActiveScene().buildIndex;

    private void CreateProfile(string name, string password)
    {
        // Asserts that Create is enabled once both fields hold valid entries. The frame after the
        // press applies the scene change.
        Host.Load(2);
        Type(newGame.NameField, name);
        Type(newGame.Password, password);
        Assert.True(newGame.CreateButton.interactable);
        newGameButtons.Create();
        Host.Frame();
    }

    private void EnterLogin(string name, string password)
    {
        Host.Load(3);
        Host.Frame();
        Type(loadGame.NameField, name);
        Type(loadGame.PasswordField, password);
    }

    private static void Forget()
    {
        // Clears the Player statics, so a later load must rebuild them from the stored XML alone.
        Player.Name = null;
        Player.Points = 0;
        Player.player = null;
        Player.carList = null;
        Player.trackList = null;
    }

    [Fact]
    public void NewProfileIsCheckedStoredAndOpensModeSelection()
    {
        Host.Load(2);
        Host.Frame();
        // Create stays disabled until both fields are valid.
        Assert.False(newGame.CreateButton.interactable);
        // A two-letter name is rejected and the field is cleared; the two-letter password that
        // follows gets the same treatment.
        Type(newGame.NameField, "ab");
        Assert.True(newGame.NameFieldBuble_NameTooShort.activeSelf);
        Assert.Equal("", newGame.NameField.text);
        Type(newGame.Password, "xy");
        Assert.True(newGame.PasswordFieldBuble.activeSelf);
        Assert.Equal("", newGame.Password.text);
        Assert.False(newGame.CreateButton.interactable);

        // The '<' in the password checks that it is stored as attribute text and read back
        // unchanged.
        CreateProfile("Ann", "p<1");
        Assert.Equal(4, Scene);
        Assert.Equal("Ann", Player.Name);
        Assert.Equal(1000, Player.Points);
        Assert.Empty(Player.carList);
        Assert.Empty(Player.trackList);
        XmlDocument stored = new XmlDocument();
        stored.LoadXml(PlayerPrefs.GetString("Ann"));
        Assert.Equal("p<1", stored.DocumentElement.GetAttribute("password"));
        Assert.Equal("1000", stored.DocumentElement.GetAttribute("points"));
        Assert.Equal(0, stored.GetElementsByTagName("car").Count + stored.GetElementsByTagName("track").Count);

        // A name already stored shows the used-name bubble and clears the field. Focusing the
        // field again hides the bubble.
        Host.Load(2);
        Type(newGame.NameField, "Ann");
        Assert.True(newGame.NameFieldBuble_UsedName.activeSelf);
        Assert.Equal("", newGame.NameField.text);
        Host.Focus(newGame.NameField, true);
        Host.Frame();
        Assert.False(newGame.NameFieldBuble_UsedName.activeSelf);
        newGameButtons.Back();
        Host.Frame();
        Assert.Equal(1, Scene);
    }

    [Fact]
    public void LoadRefusesUnknownNameAndWrongPasswordThenFillsPlayer()
    {
        CreateProfile("Ann", "pw1");
        // Points go 1000 - 800 - 150 = 50, as checked after the load. The upgrade levels come back
        // as 20, 100 and 0, and the record is stored under the selected track.
        Player.UnlockCar("Bravo", 800);
        Player.UpgradeCar("Bravo", 150, 20, 100, 0);
        Player.UnlockTrack("CircleTrack", 0);
        Player.SelectedTrackId = "CircleTrack";
        Player.SetNewRecord(63.5);
        Forget();

        // An unknown name clears both fields and leaves Load disabled.
        EnterLogin("Nobody", "pw1");
        Assert.True(loadGame.NameFieldBuble.activeSelf);
        Assert.Equal("", loadGame.NameField.text);
        Assert.Equal("", loadGame.PasswordField.text);
        Assert.False(loadGame.LoadButton.interactable);

        Type(loadGame.NameField, "Ann");
        Type(loadGame.PasswordField, "bad");
        Assert.True(loadGame.PasswordFieldBuble.activeSelf);
        Assert.False(loadGame.LoadButton.interactable);
        // While the password field still has focus Load is enabled. Pressing it with the wrong
        // password stays on scene 3, clears the password, and leaves Player unfilled.
        TypeAndStay(loadGame.PasswordField, "bad");
        Assert.True(loadGame.LoadButton.interactable);
        loadGameButtons.Load();
        Host.Frame();
        Assert.Equal((3, ""), (Scene, loadGame.PasswordField.text));
        Assert.Null(Player.carList);
        Type(loadGame.PasswordField, "pw1");
        Host.Frame();
        Assert.True(loadGame.LoadButton.interactable);
        loadGameButtons.Load();
        Host.Frame();
        Assert.Equal(4, Scene);
        Assert.Equal("Ann", Player.Name);
        Assert.Equal(50, Player.Points);
        Assert.True(Player.IsCarUnlocked("Bravo"));
        Assert.Equal((20, 100, 0), (Player.GetMaxSpeedUpgrade("Bravo"), Player.GetTorgueUpgrade("Bravo"), Player.GetBrakeUpgrade("Bravo")));
        Assert.Equal(63.5, double.Parse(Player.trackList["CircleTrack"]));
    }

    [Fact]
    public void DeleteRemovesTheProfileAndClearsTheFields()
    {
        CreateProfile("Ann", "pw1");
        EnterLogin("Ann", "pw1");
        // Deleting with the wrong password leaves the stored profile in place.
        TypeAndStay(loadGame.PasswordField, "bad");
        loadGameButtons.Delete();
        Assert.True(PlayerPrefs.HasKey("Ann"));
        Type(loadGame.PasswordField, "pw1");
        Assert.True(loadGame.DeleteButton.interactable);
        loadGameButtons.Delete();
        Assert.False(PlayerPrefs.HasKey("Ann"));
        Assert.Equal(("", ""), (loadGame.NameField.text, loadGame.PasswordField.text));
        // A successful delete clears both fields and shows the delete bubble and image. Load is
        // disabled after the next frame.
        Assert.True(loadGame.DeleteButtonBuble.activeSelf && loadGame.DeleteButtonImage.activeSelf);
        Host.Frame();
        Assert.False(loadGame.LoadButton.interactable);
        loadGameButtons.Back();
        Host.Frame();
        Assert.Equal(1, Scene);
    }

    [Fact]
    public void ModeButtonsSetTheModeShowInfoAndMusicAfterARace()
    {
        foreach ((string button, GameMode mode) in new[] { ("RaceMode", GameMode.RACE), ("KOMode", GameMode.KO), ("TimeMode", GameMode.TIME) })
        {
            Host.Load(4);
            Host.Frame();
            Assert.False(modes.BackroundMusic.activeSelf);
            GameObject info = Field<GameObject>(modes, button + "Info");
            // Down shows the mode's info panel and Up hides it. The click then sets the mode and
            // opens car selection, scene 5.
            Call(modes, button + "Down");
            Assert.True(info.activeSelf);
            Call(modes, button + "Up");
            Assert.False(info.activeSelf);
            Call(modes, button);
            Host.Frame();
            Assert.Equal((5, mode), (Scene, Player.gameMode));
        }
        Host.Load(4);
        modes.Back();
        Host.Frame();
        Assert.Equal(1, Scene);
        // With the flag set, loading the scene shows the music object at once.
        ModeSelectionButtonHandler.isBackToMainMenuUsed = true;
        Host.Load(4);
        Assert.True(modes.BackroundMusic.activeSelf);
        ModeSelectionButtonHandler.isBackToMainMenuUsed = false;
    }

    [Fact]
    public void PlayerPanelsShowNameCarAndLivePoints()
    {
        PointsAndNameHandler points = null;
        PlayerTableInfoManager table = null;
        // Registers car selection, scene 6, with both name-and-points panels.
        Host.RegisterScene(6, SceneNames[6], () =>
        {
            points = Add<PointsAndNameHandler>("Points");
            points.Name = Add<Text>("Name");
            points.Points = Add<Text>("PointsText");
            table = Add<PlayerTableInfoManager>("Table");
            table.playerName = Add<Text>("PlayerName");
            table.playerPoints = Add<Text>("PlayerPoints");
            table.playerCar = Add<Text>("PlayerCar");
        });
        Player.Name = "Ann";
        Player.Points = 1000;
        Player.SelectedCarId = "Car_Alpha-Blue";
        Host.Load(6);
        Host.Frame();
        Assert.Equal(("Ann", "Ann", "Car_Alpha-Blue"), (points.Name.text, table.playerName.text, table.playerCar.text));
        Assert.Equal(("1000", "1000"), (points.Points.text, table.playerPoints.text));
        // A change to Player.Points after loading shows up in both panels after one frame.
        Player.Points = 450;
        Host.Frame();
        Assert.Equal(("450", "450"), (points.Points.text, table.playerPoints.text));
    }

    [Fact]
    public void StoredProfileKeepsPointsCarsTracksAndBestRecordAcrossALoad()
    {
        CreateProfile("Ann", "pw1");
        // Points go 1000 - 100 + 300 - 500 - 0 = 700.
        Player.UpgradeCar("Alpha", 100, 10, 0, 250);
        Player.AddPoints(300);
        Player.UnlockTrack("CoastTrack", 500);
        Player.UnlockTrack("CircleTrack", 0);
        Player.SelectedTrackId = "CoastTrack";
        Player.SetNewRecord(70.25);
        // The second time, 80.5, does not replace 70.25, so the lower time is the one kept.
        Player.SetNewRecord(80.5);
        Assert.Equal(700, Player.Points);
        Forget();

        EnterLogin("Ann", "pw1");
        // No frame runs before the checks, so the load fills Player during the handler call
        // itself.
        loadGameButtons.Load();
        Assert.Equal(700, Player.Points);
        Assert.Equal((10, 0, 250), (Player.GetMaxSpeedUpgrade("Alpha"), Player.GetTorgueUpgrade("Alpha"), Player.GetBrakeUpgrade("Alpha")));
        Assert.False(Player.IsCarUnlocked("Bravo"));
        Assert.Equal(70.25, double.Parse(Player.trackList["CoastTrack"]));
        // An unlocked track with no record reads "Not Raced Yet"; the only two entries are the
        // tracks unlocked above.
        Assert.Equal("Not Raced Yet", Player.trackList["CircleTrack"]);
        Assert.Equal(2, Player.trackList.Count);
    }
}
