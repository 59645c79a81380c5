/*
 * Tests of the car showroom (scene 5: cars, purchases, upgrades) and the track choice (scene 6),
 * jobs J9 to J11, J13 and J14, with scenes built as the scripts' Inspector fields name them.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ShowroomTests : GameTest
{
    /// <summary>
    /// BuildShowroom and BuildTrackChoice set these on each load, so after a Host.Load they refer
    /// to the objects of that load.
    /// </summary>
    private CarSelectionSceneManager showroom;
    private CarSelection selection;
    private UnlockManager unlock;
    private UpgradeManager upgrade;
    private CarSelectionButtonHandler exits;
    private CarInfoPanelHandler info;
    private CameraScript orbit;
    private TrackSelectionSceneManager tracks;
    private TrackSelectButtons carousel;

    /// <summary>
    /// Scenes 8 and 9 are registered without a builder so that Race and Host.Load have a named
    /// scene to reach.
    /// </summary>
    public ShowroomTests()
    {
        Host.RegisterScene(5, SceneNames[5], BuildShowroom);
        Host.RegisterScene(6, SceneNames[6], BuildTrackChoice);
        Host.RegisterScene(8, "CircleTrack");
        Host.RegisterScene(9, "CoastTrack");
    }

    [Fact]
    public void ShowroomShowsCarsAndColoursWithTheirStatsAndLeaves()
    {
        NewProfile("Ann", GameMode.RACE);
        Cars.RegisterCatalogue();
        Host.Load(5);
        Host.Frames(2);
        Transform cars = showroom.CarSelectionManager.transform;
        // Children are named model-colour, one per catalogue entry, ordered by model and then by
        // colour.
        Assert.Equal(4, cars.childCount);
        Assert.Equal("Alpha-Blue Alpha-Red Bravo-Black Bravo-Green", string.Join(" ", new[] { 0, 1, 2, 3 }.Select(i => cars.GetChild(i).name)));
        Transform shown = cars.Find("Alpha-Blue");
        // The showcased car is inert, with every script disabled, gravity on and wheel smoke
        // hidden. The prefab keeps gravity off and smoke on, so only the instance is changed.
        Assert.All(shown.GetComponentsInChildren<MonoBehaviour>(), s => Assert.False(s.enabled));
        Assert.True(shown.GetComponent<Rigidbody>().useGravity && !shown.Find("WheelSmoke").gameObject.activeSelf);
        GameObject prefab = Resources.LoadAll<GameObject>("Prefabs/Cars")[0];
        Assert.True(!prefab.GetComponent<Rigidbody>().useGravity && prefab.transform.Find("WheelSmoke").gameObject.activeSelf);
        // After two frames at rotationSpeed 30, the platform has turned.
        Assert.NotEqual(0f, selection.platform.transform.eulerAngles.y);
        Assert.Equal(("Alpha", "Blue", "Alpha-Blue"), (Text(selection, "carName"), Text(selection, "colorName"), Player.SelectedCarId));
        Assert.True(Player.IsCarUnlocked("Alpha"));
        // A new profile owns Alpha and starts with 1000 points.
        Assert.Equal(1000, Player.Points);
        AssertLayout(false);
        AssertStats(200, 400, 3000, 30, "FRONT");

        selection.ChangeColor(1);
        Host.Frame();
        Assert.Equal(("Alpha", "Red", "Alpha-Red"), (Text(selection, "carName"), Text(selection, "colorName"), Player.SelectedCarId));
        // Changing model starts on the new model's first colour, Black for Bravo.
        selection.ChangeCar(1);
        Host.Frame();
        Assert.Equal(("Bravo", "Black", "Bravo-Black"), (Text(selection, "carName"), Text(selection, "colorName"), Player.SelectedCarId));
        // GetComponentsInChildren skips inactive objects by default, so only one car's object is
        // active at a time.
        Assert.Single(cars.GetComponentsInChildren<CarManager>());
        AssertLayout(true);
        Assert.Equal("800", unlock.CarPriceText.text);
        AssertStats(260, 600, 4000, 35, "ALL");
        Assert.False(Player.IsCarUnlocked("Bravo"));

        info.CarInfoPanelActivated();
        Assert.True(info.CarInfoPanel.activeSelf);
        info.Exit();
        Assert.False(info.CarInfoPanel.activeSelf);

        // Horizontal mouse movement alone leaves the camera still. With button 0 held it orbits,
        // keeping its distance from the origin, and it stops once the button is released.
        Vector3 start = orbit.transform.position;
        Host.SetAxis("Mouse X", 2f);
        Host.Frame();
        Assert.Equal(start, orbit.transform.position);
        Host.SetMouseButton(0, true);
        Host.Frames(3);
        Vector3 turned = orbit.transform.position;
        Assert.NotEqual(start, turned);
        Assert.Equal(start.magnitude, turned.magnitude, 3);
        Host.SetMouseButton(0, false);
        Host.Frames(2);
        Assert.Equal(turned, orbit.transform.position);

        exits.Next();
        Host.Frame();
        Assert.Equal(6, SceneManager.GetActiveScene().buildIndex);
        // Reloading the showroom rebuilds exits, whose Back leads to scene 4.
        Host.Load(5);
        exits.Back();
        Host.Frame();
        Assert.Equal(4, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void LockedCarIsRefusedWhenPointsAreShortAndBoughtWhenEnough()
    {
        NewProfile("Ann", GameMode.RACE);
        ShowBravo();
        // 1000 - 300 leaves 700, short of Bravo's price of 800, so the purchase fails and nothing
        // changes.
        Player.AddPoints(-300);
        unlock.Unlock();
        Assert.True(unlock.FailPanel.activeSelf);
        Assert.False(Player.IsCarUnlocked("Bravo"));
        unlock.Continue();
        Assert.False(unlock.FailPanel.activeSelf);
        Host.Frame();
        AssertLayout(true);

        // Back at 1000 the purchase goes through and leaves 200. The profile, saved in PlayerPrefs
        // under its name, records both the points and the new car.
        Player.AddPoints(300);
        unlock.Unlock();
        Assert.True(unlock.SuccesPanel.activeSelf);
        Assert.Equal(200, Player.Points);
        Assert.Contains("points=\"200\"", PlayerPrefs.GetString("Ann"));
        Assert.Contains("id=\"Bravo\"", PlayerPrefs.GetString("Ann"));
        unlock.Continue();
        Host.Frame();
        Assert.False(unlock.SuccesPanel.activeSelf);
        Assert.False(unlock.LockImage.activeSelf);
        AssertLayout(false);
    }

    [Fact]
    public void UpgradeStepsMoveSlidersAndCostAndApplySpendsIt()
    {
        NewProfile("Ann", GameMode.RACE);
        Cars.RegisterCatalogue();
        Host.Load(5);
        Host.Frame();
        showroom.Upgrade();
        Assert.True(showroom.UpgradePanel.activeSelf);
        Host.Frame();
        // One speed step moves its slider to 10 and one torque step moves its slider to 50, for a
        // cost of 250 in all.
        Press(upgrade.MaxSpeedButton_Up, () => upgrade.MaxSpeedUpgrade(1));
        Press(upgrade.TorgueButton_Up, () => upgrade.TorgueUpgrade(1));
        Host.Frame();
        Assert.Equal((10f, 50f, 250), (upgrade.MaxSpeedSlider.value, upgrade.TorgueSlider.value, UpgradeManager.currentUpgradeValue));
        Assert.Equal("1000 - 250", upgrade.remainingPoints.text);
        // Removing the speed step leaves only the torque step. Apply then spends 1000 - 850 = 150,
        // so the speed step was worth 100.
        Press(upgrade.MaxSpeedButton_Down, () => upgrade.MaxSpeedUpgrade(-1));
        Host.Frame();
        Press(upgrade.ApplyButton, upgrade.Apply);
        Assert.Equal(850, Player.Points);
        Assert.Equal((0, 50, 0), (Player.GetMaxSpeedUpgrade("Alpha"), Player.GetTorgueUpgrade("Alpha"), Player.GetBrakeUpgrade("Alpha")));
        Assert.Contains("torgue=\"50\"", PlayerPrefs.GetString("Ann"));
        Assert.False(showroom.UpgradePanel.activeSelf);
        Assert.False(upgrade.gameObject.activeSelf);
        Host.Frame();
        // Torque goes from 400 to 450, the 50 that was applied.
        AssertStats(200, 450, 3000, 30, "FRONT");
        showroom.Upgrade();
        Host.Frame();
        Press(upgrade.MaxSpeedButton_Up, () => upgrade.MaxSpeedUpgrade(1));
        // Exit discards the pending speed step, so reopening shows only what was applied: speed 0,
        // torque 50.
        upgrade.Exit();
        showroom.Upgrade();
        Host.Frame();
        Assert.Equal((0f, 50f), (upgrade.MaxSpeedSlider.value, upgrade.TorgueSlider.value));
    }

    [Fact]
    public void UpgradeStepsStopAtTheCapAndAtThePointsLeft()
    {
        NewProfile("Ann", GameMode.RACE);
        Cars.RegisterCatalogue();
        Host.Load(5);
        Host.Frame();
        showroom.Upgrade();
        Host.Frame();
        for (int i = 0; i < 5; i++)
        {
            Press(upgrade.MaxSpeedButton_Up, () => upgrade.MaxSpeedUpgrade(1));
            Host.Frame();
        }
        // Five steps of 10 reach the cap of 50 and disable the up button.
        Assert.Equal(50f, upgrade.MaxSpeedSlider.value);
        Assert.False(upgrade.MaxSpeedButton_Up.interactable);
        for (int i = 0; i < 3; i++)
        {
            Press(upgrade.TorgueButton_Up, () => upgrade.TorgueUpgrade(1));
            Host.Frame();
        }
        Assert.False(upgrade.TorgueButton_Up.interactable);
        Press(upgrade.BrakeButton_Up, () => upgrade.BrakeUpgrade(1));
        Host.Frame();
        Assert.False(upgrade.BrakeButton_Up.interactable);
        // Five speed steps at 100 and three torque steps at 150 come to 950, and the one brake
        // step brings the total to all 1000 points, so no up button is left usable.
        Assert.Equal(1000, UpgradeManager.currentUpgradeValue);
    }

    [Fact]
    public void TrackCarouselShowsLapsRewardsAndRecordPerMode()
    {
        NewProfile("Ann", GameMode.RACE);
        // The record is stored per track and mode as time, driver and car separated by newlines;
        // 75.5 seconds is shown as 01:15.5.
        PlayerPrefs.SetString("CircleTrack-Race Mode", 75.5.ToString() + "\nBob\nBravo-Green");
        Host.Load(6);
        Host.Frame();
        Assert.Equal("CircleTrack", carousel.trackName.text);
        Assert.Equal("CircleTrack", carousel.image.texture.name);
        Assert.True(Player.IsTrackUnlocked("CircleTrack"));
        Assert.Equal(1000, Player.Points);
        Assert.True(tracks.UnlockPanel.activeSelf);
        // Race mode shows 3 laps and 300 points for first place.
        Assert.Equal(("Race Mode", "3", "1stPlace ->", "300"), (tracks.ModeText.text, tracks.LapText.text, tracks.firstPlaceText.text, tracks.firstPlacePointsText.text));
        Assert.Equal(("Bob", "01:15.5", "Bravo-Green"), (tracks.PlayerNameText.text, tracks.PlayerTimeText.text, tracks.PlayerCarText.text));

        carousel.Move(1);
        Assert.Equal("CoastTrack", carousel.trackName.text);
        Assert.True(tracks.LockPanel.activeSelf);
        // CoastTrack starts locked, at a price of 500.
        Assert.Equal("500", tracks.LockPriceText.text);

        // Changing the static mode and reloading refreshes the panel: 4 laps, 400 points, and
        // placeholders because no KO record is stored.
        Player.gameMode = GameMode.KO;
        Host.Load(6);
        Host.Frame();
        Assert.Equal(("K.O. Mode", "4", "1st ->", "400"), (tracks.ModeText.text, tracks.LapText.text, tracks.firstPlaceText.text, tracks.firstPlacePointsText.text));
        Assert.Equal(("--------", "--:--:--"), (tracks.PlayerNameText.text, tracks.PlayerTimeText.text));
    }

    [Fact]
    public void LockedTrackIsBoughtWithEnoughPointsAndRaceLoadsItsScene()
    {
        NewProfile("Ann", GameMode.RACE);
        Host.Load(6);
        Host.Frame();
        carousel.Move(1);
        Host.Frame();
        // Race is disabled while the track on show is locked.
        Assert.False(tracks.RaceButton.interactable);
        // 1000 - 600 = 400 is short of 500. After the 600 is added back, paying 500 leaves 500.
        Player.AddPoints(-600);
        tracks.UnlockButton();
        Assert.True(tracks.FailPanel.activeSelf);
        Assert.False(Player.IsTrackUnlocked("CoastTrack"));
        Player.AddPoints(600);
        tracks.UnlockButton();
        Assert.Equal(500, Player.Points);
        Assert.Contains("id=\"CoastTrack\"", PlayerPrefs.GetString("Ann"));
        Assert.True(tracks.SuccessPanel.activeSelf && tracks.UnlockPanel.activeSelf && !tracks.LockPanel.activeSelf);
        tracks.Continue();
        Assert.False(tracks.SuccessPanel.activeSelf);
        // Once bought, the point-to-point track shows 1 lap in race mode.
        Assert.Equal("1", tracks.LapText.text);
        Host.Frame();
        Press(tracks.RaceButton, tracks.Race);
        Host.Frame();
        Assert.Equal("CoastTrack", SceneManager.GetActiveScene().name);

        Player.gameMode = GameMode.KO;
        Host.Load(6);
        Host.Frame();
        // The carousel reopens on the last chosen track. In KO mode, CoastTrack shows a warning
        // and Race stays disabled until CircleTrack is shown.
        Assert.Equal("CoastTrack", carousel.trackName.text);
        Assert.True(tracks.KOModeWarningPanel.activeSelf);
        Assert.False(tracks.RaceButton.interactable);
        carousel.Move(1);
        Host.Frame();
        Assert.True(tracks.RaceButton.interactable);
        tracks.Back();
        Host.Frame();
        Assert.Equal(5, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void UnlockedModelsAndTracksComeFirstAndKOKeepsALockedCircularTrackClosed()
    {
        NewProfile("Ann", GameMode.RACE);
        // Aaa_Bravo-Green sorts before Alpha-Blue by name, yet the showroom is expected to
        // preselect the owned Alpha-Blue.
        Host.RegisterPrefab("Prefabs/Cars/Aaa_Bravo-Green", () => Cars.Build("Aaa_Bravo-Green"));
        Cars.Register("Alpha-Blue");
        string list = Path.Combine("Assets", "Resources", "DataFile", "TrackList.xml");
        // Swaps every IsLocked value through the temporary X, so the second replace does not undo
        // the first. CoastTrack becomes unlocked and CircleTrack locked.
        File.WriteAllText(list, File.ReadAllText(list).Replace("IsLocked=\"False\"", "IsLocked=\"X\"")
            .Replace("IsLocked=\"True\"", "IsLocked=\"False\"").Replace("IsLocked=\"X\"", "IsLocked=\"True\""));
        Host.Load(5);
        Host.Frame();
        Assert.Equal("Alpha-Blue", Player.SelectedCarId);
        Host.Load(6);
        Host.Frame();
        Assert.Equal("CoastTrack", carousel.trackName.text);
        Player.gameMode = GameMode.KO;
        carousel.Move(1);
        Host.Frame();
        // In KO mode the now-locked circular track stays locked and Race stays disabled.
        Assert.False(tracks.RaceButton.interactable || Player.IsTrackUnlocked("CircleTrack"));
    }

    [Fact]
    public void CarsColoursAndTracksWrapAroundBothWays()
    {
        NewProfile("Ann", GameMode.RACE);
        Cars.RegisterCatalogue();
        Host.Load(5);
        Host.Frame();
        // With two colours, stepping back from Blue wraps to Red. With two models, stepping back
        // from Alpha wraps to Bravo. The track carousel wraps the same way.
        selection.ChangeColor(-1);
        Assert.Equal("Alpha-Red", Player.SelectedCarId);
        selection.ChangeColor(1);
        Assert.Equal("Alpha-Blue", Player.SelectedCarId);
        selection.ChangeCar(-1);
        Assert.Equal("Bravo-Black", Player.SelectedCarId);
        selection.ChangeCar(1);
        Assert.Equal("Alpha-Blue", Player.SelectedCarId);
        Host.Load(6);
        Host.Frame();
        carousel.Move(-1);
        Assert.Equal("CoastTrack", carousel.trackName.text);
        carousel.Move(1);
        Assert.Equal("CircleTrack", carousel.trackName.text);
    }

    [Fact]
    public void PriceEqualToThePointsBuysCarAndTrack()
    {
        NewProfile("Ann", GameMode.RACE);
        ShowBravo();
        // 1000 - 200 = 800 equals Bravo's price, which still buys it and leaves 0. The 500 added
        // next pays exactly for CoastTrack.
        Player.AddPoints(-200);
        unlock.Unlock();
        Assert.True(Player.IsCarUnlocked("Bravo"));
        Assert.Equal(0, Player.Points);
        Player.AddPoints(500);
        Host.Load(6);
        Host.Frame();
        carousel.Move(1);
        tracks.UnlockButton();
        Assert.True(Player.IsTrackUnlocked("CoastTrack"));
        Assert.Equal(0, Player.Points);
    }

    /// <summary>
    /// Opens the showroom on Bravo, the locked second model, and leaves the profile's points
    /// untouched.
    /// </summary>
    private void ShowBravo()
    {
        Cars.RegisterCatalogue();
        Host.Load(5);
        Host.Frame();
        selection.ChangeCar(1);
        Host.Frame();
        AssertLayout(true);
    }

    private void BuildShowroom()
    {
        // The car holder stays inactive and its scripts disabled while fields are assigned, so
        // none of them runs against unwired fields.
        GameObject cars = Make("CarSelectionManager");
        cars.SetActive(false);
        cars.AddComponent<CarSelectionGenerator>();
        selection = Wire(cars.AddComponent<CarSelection>());
        selection.enabled = false;
        selection.rotationSpeed = 30f;
        unlock = Wire(Add<UnlockManager>("UnlockManager"));
        // Starts disabled because AssertLayout ties its enabled state to the locked layout.
        unlock.enabled = false;
        upgrade = Wire(Add<UpgradeManager>("UpgradeManager"));
        upgrade.gameObject.SetActive(false);
        upgrade.UpgradePanel.SetActive(false);
        PlayerTableInfoManager table = Wire(Add<PlayerTableInfoManager>("PlayerInfo"));
        table.gameObject.SetActive(false);
        showroom = Add<CarSelectionSceneManager>("SceneManager");
        // The scene manager gets the same panels and controls that the other scripts own, so its
        // switching of them is what AssertLayout observes.
        showroom.CarSelectionManager = cars;
        showroom.UnlockManager = unlock.gameObject;
        showroom.upgradeManager = upgrade.gameObject;
        showroom.PlayerInfoManager = table.gameObject;
        showroom.UpgradePanel = upgrade.UpgradePanel;
        showroom.LockPanel = unlock.LockPanel;
        showroom.UnlockPanel = unlock.UnlockPanel;
        // These three come from CarSelection's own fields, which the Wire call above created.
        showroom.nextColorButton = Field<Button>(selection, "nextColorButton").gameObject;
        showroom.previousColorButton = Field<Button>(selection, "previousColorButton").gameObject;
        showroom.colorName = Field<Text>(selection, "colorName").gameObject;
        // Runs after the explicit assignments, so Wire only fills what is still unset.
        Wire(showroom);
        exits = Wire(Add<CarSelectionButtonHandler>("Buttons"));
        info = Wire(Add<CarInfoPanelHandler>("CarInfo"));
        info.CarInfoPanel.SetActive(false);
        orbit = Wire(Add<CameraScript>("Camera"));
        // The camera starts off the origin at distance √68, so the orbit check can compare
        // magnitudes.
        orbit.transform.position = new Vector3(0f, 2f, -8f);
    }

    private void BuildTrackChoice()
    {
        tracks = Add<TrackSelectionSceneManager>("TrackManager");
        carousel = Add<TrackSelectButtons>("Carousel");
        // The two scripts are cross-linked before Wire, so those fields are not replaced by empty
        // objects.
        carousel.TrackManager = tracks.gameObject;
        tracks.TrackSelectionHandler = carousel.gameObject;
        Wire(tracks);
        Wire(carousel);
        Wire(Add<PlayerTableInfoManager>("PlayerInfo"));
    }

    /// <summary>
    /// Gives each Inspector field still empty an object of its own, named as the field.
    /// </summary>
    private static T Wire<T>(T script) where T : Component
    {
        foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
        {
            // A field counts only if it is declared on T itself, is public or marked
            // SerializeField, has a Unity object type and is still null. `is null` skips Unity's
            // overloaded equality, so a destroyed reference is not refilled.
            if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType) && field.GetValue(script) is null)
            {
                GameObject made = Make(field.Name);
                // A GameObject field takes the new object, a Transform field takes its transform,
                // and any other type gets a component of that type added to it. New objects sit at
                // the scene root.
                field.SetValue(script, field.FieldType == typeof(GameObject) ? made : field.FieldType == typeof(Transform) ? made.transform : made.AddComponent(field.FieldType));
            }
        }
        return script;
    }

    private void AssertLayout(bool locked)
    {
        // Locked means the unlock script runs, the lock panel shows instead of the unlock panel,
        // and the colour controls and Next are unavailable. Unlocked is the reverse.
        Assert.Equal(locked, unlock.enabled);
        Assert.Equal(locked, unlock.LockPanel.activeSelf);
        Assert.Equal(!locked, unlock.UnlockPanel.activeSelf);
        // The unlocked case needs all three colour controls active.
        Assert.Equal(!locked, showroom.nextColorButton.activeSelf && showroom.previousColorButton.activeSelf && showroom.colorName.activeSelf);
        Assert.Equal(!locked, showroom.NextButton.interactable);
    }

    private void AssertStats(float speed, float torgue, float brake, float steer, string drive)
    {
        Assert.Equal((speed, torgue, brake, steer), (showroom.MaxSpeedSlider.value, showroom.TorgueSlider.value, showroom.BrakeSlider.value, showroom.SteerSlider.value));
        Assert.Equal(drive, showroom.TypeOfDriveText.text);
    }

    private static string Text(object script, string field)
    {
        return Field<Text>(script, field).text;
    }

    /// <summary>
    /// Stands in for a click: a button that is not interactable fails the test instead of running
    /// the handler.
    /// </summary>
    private static void Press(Button button, Action handler)
    {
        Assert.True(button.interactable);
        handler();
    }
}
