/*
 * Race tests from the start line on (J19-J25): standings, laps and time, K.O., pause, results,
 * replay and ghost, on the track scene with the cars moved along the track by hand, since the
 * stand-in drives nothing; then the rules they rest on.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ResultsTests : GameTest
{
    /// <summary>
    /// Where GhostCarManager saves the circle's ghost ("\\" joins the path, as in the game).
    /// </summary>
    private static string GhostFile => Application.persistentDataPath + "\\CircleTrack_ghostInfo.dat";

    /// <summary>
    /// Loads the track and runs past the countdown's GO; the computer cars get a speed so that
    /// they are not respawned, and stay where they are put.
    /// </summary>
    private static TrackScene Race(GameMode mode, string track = "CircleTrack")
    {
        TrackScene scene = TrackScene.Start(mode, track);
        Go(scene);
        return scene;
    }

    /// <summary>
    /// 185 frames clears the countdown, which is over by frame 181, with frames to spare; each
    /// computer car then gets 1 m/s along world forward.
    /// </summary>
    private static void Go(TrackScene scene)
    {
        Host.Frames(185);
        foreach (Transform ai in Ai(scene))
        {
            ai.GetComponent<Rigidbody>().velocity = Vector3.forward;
        }
    }

    /// <summary>
    /// Computer cars in child order, so indices match AICars.GetChild.
    /// </summary>
    private static Transform[] Ai(TrackScene scene)
    {
        return Enumerable.Range(0, scene.AICars.childCount).Select(scene.AICars.GetChild).ToArray();
    }

    /// <summary>
    /// Each move is followed by one frame so the game's scripts act on the new position before the
    /// next step.
    /// </summary>
    private static void Put(Transform car, Vector3 at)
    {
        car.position = at;
        Host.Frame();
    }

    /// <summary>
    /// Into the finish box, then out past the line.
    /// </summary>
    private static void Cross(TrackScene scene, Transform car = null)
    {
        Put(car ?? scene.Player, scene.Finish.position);
        Put(car ?? scene.Player, scene.Finish.position + new Vector3(0f, 0f, 20f));
    }

    /// <summary>
    /// Crosses the line until the race ends, the clock set to the given time before the last
    /// crossing, then waits for the end screen.
    /// </summary>
    private static void Finish(TrackScene scene, double seconds = -1)
    {
        // At most ten crossings, more than the circle's three laps need, stopping once the race is
        // finished. The time is written only on the last lap, so the final crossing ends near that
        // time plus the two frames Cross runs.
        for (int i = 0; i < 10 && !LapTrigger.isFinished; i++)
        {
            if (seconds >= 0 && LapTrigger.currentLap == LapTrigger.totalNumberOfLaps)
            {
                TimeManager.rawTime = seconds;
            }
            Cross(scene);
        }
        // After 80 frames the end panel is shown, as the lap test checks.
        Host.Frames(80);
    }

    /// <summary>
    /// The button is down for exactly one frame and then released, so a toggle such as Pause fires
    /// once.
    /// </summary>
    private static void Press(string button)
    {
        Host.SetButton(button, true);
        Host.Frame();
        Host.SetButton(button, false);
    }

    private static string Text(Transform panel)
    {
        return panel.GetComponent<Text>().text;
    }

    private static bool On(Component component)
    {
        return component.gameObject.activeSelf;
    }

    /// <summary>
    /// Expected torque for a quotient: the truncated product of the original torque and the
    /// quotient, plus the boost; an original of 300 at 0.95 gives 285 plus the boost.
    /// </summary>
    private static void AssertQuotient(Transform car, float quotient)
    {
        CarManager manager = car.GetComponent<CarManager>();
        Assert.Equal((int)(Field<int>(manager, "originalTorgue") * quotient) + Field<int>(manager, "torgueBoost"), Field<int>(manager, "torgue"));
    }

    [Fact]
    public void StandingsCountCheckpointsAndLapsAndRankThePlayer()
    {
        TrackScene scene = Race(GameMode.RACE);
        Transform[] ai = Ai(scene);
        Vector3[] line = TrackScene.Line(true);
        Assert.True(scene.Mode.PositionPanel.activeSelf);
        // At line[4] the player passes checkpoint 1 and leads at "1 / 5", and ai[1], behind it,
        // gets quotient 0.95.
        Put(scene.Player, line[4]);
        Host.Frame();
        Assert.Equal(1, scene.Player.GetComponent<CheckpointManager>().checkpointPassedID);
        Assert.Equal("1 / 5", scene.Position.positionDisplay.GetComponent<Text>().text);
        AssertQuotient(ai[1], 0.95f);
        // ai[0] goes past the player via line[12], so the player drops to "2 / 5".
        Put(ai[0], line[4]);
        Put(ai[0], line[12]);
        Host.Frame();
        Assert.Equal("2 / 5", scene.Position.positionDisplay.GetComponent<Text>().text);
        // After line[20] and line[28] ai[0]'s lap count reaches 0 while the player stays on -1,
        // and the static position is still 2.
        Put(ai[0], line[20]);
        Put(ai[0], line[28]);
        Host.Frame();
        Assert.Equal(0, ai[0].GetComponent<CheckpointManager>().lap);
        Assert.Equal(-1, scene.Player.GetComponent<CheckpointManager>().lap);
        Assert.Equal(2, PositionManager.position);
    }

    [Fact]
    public void RankGoesByLapThenCheckpointThenDistance()
    {
        TrackScene scene = Race(GameMode.RACE);
        Transform[] ai = Ai(scene);
        // Player: lap -1, heading for checkpoint 1 at (200, 0, 400), 204 away.
        scene.Player.GetComponent<CheckpointManager>().checkpointPassedID = 1;
        scene.Player.position = new Vector3(0f, 0f, 360f);
        (int lap, int id, Vector3 at)[] cars =
        {
            (0, 0, new Vector3(0f, 0f, -40f)),     // a lap ahead, fewer checkpoints
            (-1, 2, new Vector3(0f, 0f, 300f)),    // a checkpoint ahead, farther off
            (-1, 1, new Vector3(100f, 0f, 400f)),  // same checkpoint, nearer
            (-1, 1, new Vector3(0f, 0f, 330f)),    // same checkpoint, farther
        };
        // Worked ranks: ai[0] is ahead on lap and ai[1] on checkpoint. ai[2] is 100 from
        // checkpoint 1 against the player's 204, so ahead. ai[3] is about 212 away (√(200² +
        // 70²)), so behind. The player comes fourth.
        for (int i = 0; i < 4; i++)
        {
            ai[i].GetComponent<CheckpointManager>().lap = cars[i].lap;
            ai[i].GetComponent<CheckpointManager>().checkpointPassedID = cars[i].id;
            ai[i].position = cars[i].at;
        }
        Host.Frames(2);
        Assert.Equal("4 / 5", scene.Position.positionDisplay.GetComponent<Text>().text);
        // Quotients follow rank: 0.65, 0.7 and 0.8 for the three ahead and 0.9 for the one behind.
        AssertQuotient(ai[0], 0.65f);
        AssertQuotient(ai[1], 0.7f);
        AssertQuotient(ai[2], 0.8f);
        AssertQuotient(ai[3], 0.9f);
        // ai[3] keeps last place, yet a lap further back its quotient rises to 1.2.
        ai[3].GetComponent<CheckpointManager>().lap = -2;
        Host.Frames(2);
        AssertQuotient(ai[3], 1.2f);
    }

    [Fact]
    public void LapsAreTimedAndACircularRaceEndsAfterItsLaps()
    {
        TrackScene scene = TrackScene.Start(GameMode.TIME);
        // The stored record holds time, name and car on separate lines; 75.5 shows as "01:15.5",
        // and the personal best of 80.25 as "01:20.2".
        PlayerPrefs.SetString("CircleTrack-Time Mode", "75.5\nRival\nBravo-Green");
        Player.SetNewRecord(80.25);
        Go(scene);
        Assert.False(scene.Mode.PositionPanel.activeSelf);
        Assert.Equal("01:15.5", Text(scene.Clock.BestPanel));
        Assert.Equal("01:20.2", Text(scene.Clock.PersonalBestPanel));
        // The first crossing starts lap 1 and records no lap time yet.
        Cross(scene);
        Assert.Equal("", Text(scene.Clock.LapTimes));
        Assert.Equal("1/3", Text(scene.LapCounter.LapPanel));
        // Crossings 100 and then 52 frames apart (each Cross runs two) must give lap times of 2.1
        // s and 1.0 s, 3.1 s in all.
        Host.Frames(98);
        Cross(scene);
        Host.Frames(50);
        Cross(scene);
        Assert.Equal("Lap1: 00:02.1\nLap2: 00:01.0", Text(scene.Clock.LapTimes));
        Assert.Equal("00:03.1", Text(scene.Clock.TimePanel));
        Assert.Equal("3/3", Text(scene.LapCounter.LapPanel));
        Assert.False(LapTrigger.isFinished);
        // Crossing after "3/3" ends the race: the clock hides and its raw time is copied to
        // EndGameManager.time. After 80 frames the end panel is up, the game UI hidden and time
        // stopped.
        Cross(scene);
        Assert.True(LapTrigger.isFinished);
        Assert.False(scene.Clock.gameObject.activeSelf);
        Assert.Equal(TimeManager.rawTime, EndGameManager.time);
        Host.Frames(80);
        Assert.True(scene.EndGame.EndGamePanel.activeSelf);
        Assert.False(scene.GameUI.activeSelf);
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void PointToPointRaceEndsAtItsEnd()
    {
        TrackScene scene = TrackScene.Start(GameMode.TIME, "CoastTrack");
        // The profile loaded again from its stored XML, where the unraced track's best is "0".
        Player.FillInfo();
        Go(scene);
        Assert.Equal("", Text(scene.Clock.PersonalBestPanel));
        // A single crossing finishes the point-to-point track.
        Cross(scene);
        Assert.True(LapTrigger.isFinished);
        Assert.True(scene.EndGame.gameObject.activeSelf);
    }

    [Fact]
    public void KnockOutRemovesTheLastComputerCarAndEndsWhenThePlayerIsLast()
    {
        TrackScene scene = Race(GameMode.KO);
        Player.SetNewRecord(58.5);
        Transform[] ai = Ai(scene);
        Assert.Equal(3, ai.Length);
        // ai[2] crosses once while the others and the player cross twice; after ai[1]'s second
        // crossing ai[2] is switched off, leaving three cars.
        foreach (Transform car in ai)
        {
            Cross(scene, car);
        }
        Cross(scene);
        Cross(scene);
        Cross(scene, ai[0]);
        Cross(scene, ai[1]);
        Assert.False(ai[2].gameObject.activeSelf);
        Assert.True(ai[1].gameObject.activeSelf);
        Assert.Equal(3, CarGeneratorManager.numberOfCars);
        Assert.False(LapTrigger.isFinished);
        // When ai[0] and ai[1] cross a third time the player, on two, is last, and the race ends
        // with EndGameManager.time still 0.
        Cross(scene, ai[0]);
        Cross(scene, ai[1]);
        Assert.True(LapTrigger.isFinished);
        Assert.Equal(0, EndGameManager.time);
        Host.Frames(80);
        Assert.True(scene.EndGame.KOInfo.activeSelf);
        Assert.True(On(scene.EndGame.EliminatedBeforeLastText));
        Assert.Equal("100", scene.EndGame.Points.text);
        // Back to menu adds the 100 points to the profile's 1000, keeps the 58.5 best set earlier
        // and writes no record under the K.O. key.
        scene.EndGame.BackToMenu();
        string profile = PlayerPrefs.GetString("Racer");
        Assert.Contains("points=\"1100\"", profile);
        Assert.Contains("bestTime=\"58.5\"", profile);
        Assert.False(PlayerPrefs.HasKey("CircleTrack-K.O. Mode"));
    }

    [Fact]
    public void PauseFreezesAndResumesRestartReloadsAndBackOpensTheMenu()
    {
        TrackScene scene = TrackScene.Start(GameMode.RACE);
        Host.Frames(30);
        // Pausing during the countdown hides its text, and unpausing shows it again.
        Press("Pause");
        Assert.False(scene.CountDown.CountDownText.IsActive());
        Press("Pause");
        Assert.True(scene.CountDown.CountDownText.IsActive());
        Go(scene);
        // While paused, time scale is 0, the race clock stays put over five frames, the pause menu
        // replaces the game UI and every car's AudioSource is disabled; unpausing restores each of
        // these.
        Press("Pause");
        double clock = TimeManager.rawTime;
        Host.Frames(5);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(clock, TimeManager.rawTime);
        Assert.False(scene.GameUI.activeSelf);
        Assert.True(scene.Pause.PauseMenuDisplay.activeSelf);
        Assert.All(Ai(scene).Append(scene.Player).Select(c => c.GetComponent<AudioSource>()), a => Assert.False(a.enabled));
        Press("Pause");
        Assert.Equal(1f, Time.timeScale);
        Assert.True(scene.GameUI.activeSelf);
        Assert.False(scene.Pause.PauseMenuDisplay.activeSelf);
        Assert.All(Ai(scene).Append(scene.Player).Select(c => c.GetComponent<AudioSource>()), a => Assert.True(a.enabled));
        // Restart reloads the scene: the old root is destroyed, which Unity's == null reports, and
        // time runs again.
        Transform oldRoot = scene.Root;
        Press("Pause");
        scene.Pause.Restart();
        Host.Frame();
        Assert.True(oldRoot == null);
        Assert.Equal("CircleTrack", SceneManager.GetActiveScene().name);
        Assert.Equal(1f, Time.timeScale);
        Go(scene);
        Assert.Equal(4, scene.AICars.childCount);
        Press("Pause");
        // Back to menu loads build index 4 and sets a static flag, which is cleared so it does not
        // carry into later tests.
        scene.Pause.BackToMenu();
        Host.Frame();
        Assert.Equal(4, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(ModeSelectionButtonHandler.isBackToMainMenuUsed);
        ModeSelectionButtonHandler.isBackToMainMenuUsed = false;
    }

    [Fact]
    public void ResultsShowThePlaceAndBackToMenuStoresRecordsAndPoints()
    {
        TrackScene scene = Race(GameMode.RACE);
        // No computer car has moved, so the player finishes first with 300 points and the
        // good-finish panel.
        Finish(scene);
        EndGameManager end = scene.EndGame;
        Assert.True(end.RaceInfo.activeSelf);
        Assert.True(On(end.FirstPlaceText));
        Assert.True(end.GoodFinnish.activeSelf);
        Assert.Equal("300", end.Points.text);
        double time = EndGameManager.time;
        // Back to menu stores the record as time, profile name and car, and adds 300 to the
        // profile's 1000 points along with the track's best time.
        end.BackToMenu();
        Host.Frame();
        Assert.Equal(4, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(ModeSelectionButtonHandler.isBackToMainMenuUsed);
        ModeSelectionButtonHandler.isBackToMainMenuUsed = false;
        Assert.Equal($"{time}\nRacer\nAlpha-Blue", PlayerPrefs.GetString("CircleTrack-Race Mode"));
        string profile = PlayerPrefs.GetString("Racer");
        Assert.Contains("points=\"1300\"", profile);
        Assert.Contains($"<track id=\"CircleTrack\" bestTime=\"{time}\" />", profile);
    }

    [Theory]
    [InlineData(GameMode.RACE, 1, 200)]
    [InlineData(GameMode.RACE, 2, 100)]
    [InlineData(GameMode.RACE, 3, 0)]
    [InlineData(GameMode.TIME, 59.5, 300)]
    [InlineData(GameMode.TIME, 89.5, 200)]
    [InlineData(GameMode.TIME, 119.5, 100)]
    [InlineData(GameMode.TIME, 121, 0)]
    public void PointsGoByPlaceInRaceAndByTimeInTimeMode(GameMode mode, double carsAheadOrSeconds, int points)
    {
        TrackScene scene = Race(mode);
        // A computer car set to lap 0 is a lap ahead, so n cars ahead puts the player in place n +
        // 1.
        if (mode == GameMode.RACE)
        {
            foreach (Transform ai in Ai(scene).Take((int)carsAheadOrSeconds))
            {
                ai.GetComponent<CheckpointManager>().lap = 0;
            }
        }
        // Only Time mode passes a time to Finish; Race passes -1, so the clock is left alone.
        Finish(scene, mode == GameMode.TIME ? carsAheadOrSeconds : -1);
        Assert.Equal(points.ToString(), scene.EndGame.Points.text);
        // In these cases the bad-finish panel shows exactly when the points are 0.
        Assert.Equal(points == 0, scene.EndGame.BadFinnish.activeSelf);
    }

    [Fact]
    public void ReplayPlaysTheRecordedRaceBack()
    {
        TrackScene scene = Race(GameMode.RACE, "CoastTrack");
        Transform player = scene.Player;
        Transform ai = Ai(scene)[0];
        Vector3 aiStart = ai.position;
        Vector3 start = player.position;
        // Both cars are moved and the player crosses to end the CoastTrack race; after 80 frames
        // the recorded samples are counted.
        Put(ai, new Vector3(0f, 0f, 100f));
        Put(player, new Vector3(0f, 0f, 300f));
        Cross(scene);
        Host.Frames(80);
        int samples = ReplayManager.CarsRecordsList[0].Count;
        ReplayManager replay = scene.Replay;
        // Starting the replay swaps the music, sizes the slider to the sample count and puts both
        // cars back at their start positions.
        replay.Replay();
        Assert.True(scene.ReplayPanel.activeSelf);
        Assert.True(replay.ReplayMusic.isPlaying);
        Assert.False(replay.GameMusic.isPlaying);
        Assert.Equal(samples, replay.VideoSlider.maxValue);
        Assert.Equal(start, player.position);
        Assert.Equal(aiStart, ai.position);
        Assert.Equal("00:00.0", replay.VideoText.text);
        // One sample per frame: after 23 frames the slider reads 23 and the time "00:00.4", and
        // the replay camera sits at (0, 2, -7) from the player.
        Host.Frames(23);
        Assert.Equal(23, replay.VideoSlider.value);
        Assert.Equal("00:00.4", replay.VideoText.text);
        Assert.Equal(player.position + new Vector3(0f, 2f, -7f), replay.Camera.position);
        replay.Restart();
        Host.Frames(23);
        Assert.Equal(23, replay.VideoSlider.value);
        // PlayOrStop pauses by setting time scale 0 and shows the play image; running frames
        // leaves the slider at 23.
        replay.PlayOrStop();
        Host.Frames(5);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(On(replay.PlayImage));
        Assert.Equal(23, replay.VideoSlider.value);
        replay.Rewind(-10);
        replay.Rewind(-500);
        replay.PlayOrStop();
        Assert.Equal(14, replay.VideoSlider.value);
        // Played through, the replay stops itself (time scale 0) at samples - 2 with the player on
        // its last recorded place, z 300. Restart returns it to the start without running a frame.
        Host.Frames(samples);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(samples - 2, replay.VideoSlider.value);
        Assert.Equal(new Vector3(0f, 0f, 300f), player.position);
        replay.Restart();
        Assert.Equal(start, player.position);
        // Back closes the replay panel and brings the game music back.
        scene.EndGame.Back();
        Assert.False(scene.ReplayPanel.activeSelf);
        Assert.True(replay.GameMusic.isPlaying);
        Assert.False(replay.ReplayMusic.isPlaying);
    }

    /// <summary>
    /// A Time run on the circle that drives up the track and ends at about the given time, then
    /// goes back to the menu; the next run loads the track again.
    /// </summary>
    private static void TimeRun(TrackScene scene, double seconds)
    {
        // Four moves up the track, one frame each, make up the path that is recorded before the
        // finish.
        for (int z = 50; z <= 200; z += 50)
        {
            Put(scene.Player, new Vector3(0f, 0f, z));
        }
        Finish(scene, seconds);
        scene.EndGame.BackToMenu();
        Host.Load("CircleTrack");
        Go(scene);
    }

    [Fact]
    public void GhostOfAFasterRunIsSavedAndDrivenOnTheNextRun()
    {
        TrackScene scene = TrackScene.Start(GameMode.TIME);
        Go(scene);
        // No ghost file exists before the first finished run; finishing at 80 writes one.
        Assert.False(File.Exists(GhostFile));
        TimeRun(scene, 80);
        Assert.True(File.Exists(GhostFile));
        // On the next run the ghost replays that path: it starts at z 50 and reaches z 200 three
        // frames later, then the point past the line. Its crossing leaves the lap count unchanged
        // and its checkpoint id at 0, and all its colliders are triggers.
        Transform ghost = scene.GhostCars.GetChild(0);
        Assert.Equal("Ghost", ghost.tag);
        Assert.All(ghost.GetComponentsInChildren<Collider>(), c => Assert.True(c.isTrigger));
        Assert.Equal(new Vector3(0f, 0f, 50f), ghost.position);
        Host.Frames(3);
        Assert.Equal(new Vector3(0f, 0f, 200f), ghost.position);
        int lap = LapTrigger.currentLap;
        Host.Frames(2);
        Assert.Equal(scene.Finish.position + new Vector3(0f, 0f, 20f), ghost.position);
        Host.Frame();
        Assert.Equal(lap, LapTrigger.currentLap);
        Assert.Equal(0, ghost.GetComponent<CheckpointManager>().checkpointPassedID);
        // A profile that owns only another car sees the ghost, and its faster run replaces it.
        scene = TrackScene.Start(GameMode.TIME, "CircleTrack", "Bravo-Green");
        Go(scene);
        // The Bravo-Green profile sees the Alpha-Blue ghost, and its faster run at 70 turns the
        // ghost into a Bravo-Green car.
        Assert.StartsWith("Car_Alpha-Blue", scene.GhostCars.GetChild(0).name);
        TimeRun(scene, 70);
        Assert.StartsWith("Car_Bravo-Green", scene.GhostCars.GetChild(0).name);
        Host.Frames(4);
        Assert.Equal(new Vector3(0f, 0f, 200f), scene.GhostCars.GetChild(0).position);
    }

    [Fact]
    public void RecordPersonalBestAndGhostAreReplacedOnlyByAFasterRun()
    {
        TrackScene scene = TrackScene.Start(GameMode.TIME);
        Go(scene);
        TimeRun(scene, 80);
        byte[] ghost = File.ReadAllBytes(GhostFile);
        // A slower run at 100 leaves the 80 record in PlayerPrefs, the profile and the track list,
        // and the ghost file byte for byte the same; a faster run at 70 replaces all of them.
        TimeRun(scene, 100);
        Assert.StartsWith("80.0", PlayerPrefs.GetString("CircleTrack-Time Mode"));
        Assert.Contains("bestTime=\"80.0", PlayerPrefs.GetString("Racer"));
        Assert.StartsWith("80.0", Player.trackList[Player.SelectedTrackId]);
        Assert.Equal(ghost, File.ReadAllBytes(GhostFile));
        TimeRun(scene, 70);
        Assert.StartsWith("70.0", PlayerPrefs.GetString("CircleTrack-Time Mode"));
        Assert.Contains("bestTime=\"70.0", PlayerPrefs.GetString("Racer"));
        Assert.NotEqual(ghost, File.ReadAllBytes(GhostFile));
    }
}
