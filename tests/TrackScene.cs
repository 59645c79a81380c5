/*
 * A track scene as the host builds it (scenes are not written as files): root TracksFeatures with
 * ground, checkpoints, the path (TrackPath, LineRenderer, MinimapManager), the car lists, start
 * positions and the finish trigger, the race managers wired through the fields their Inspector
 * headers name, cameras and HUD. A circular track is a 400-unit square loop starting and finishing
 * at the origin; a point-to-point one runs 800 units along z to the finish.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public class TrackScene
{
    /// <summary>
    /// Build fills these on each load of the registered scene, so after a reload they point at the
    /// new objects.
    /// </summary>
    public Transform Root, CarPrefabs, AICars, PlayerCars, GhostCars, StartPositions, Checkpoints, Path, Finish;
    public GameObject GameUI, ReplayPanel;
    public CountDownManager CountDown;
    public CarGeneratorManager Generator;
    public PositionManager Position;
    public SpeedometerManager Speedometer;
    public TimeManager Clock;
    public LapTrigger Lap;
    public LapManager LapCounter;
    public ModeManager Mode;
    public PauseManager Pause;
    public EndGameManager EndGame;
    public ReplayManager Replay;
    public GhostCarManager Ghost;
    public MinimapManager Minimap;
    public CameraControler Chase;
    public Camera MinimapCamera;

    /// <summary>
    /// The first car under PlayerCars; valid only once a car has been placed there.
    /// </summary>
    public Transform Player => PlayerCars.GetChild(0);

    public static TrackScene Register(string track, int buildIndex, bool circular)
    {
        TrackScene scene = new TrackScene();
        // The builder closure captures this instance, so every load of the build index rebuilds
        // the scene and repoints the same TrackScene's fields.
        Host.RegisterScene(buildIndex, track, () => scene.Build(circular));
        return scene;
    }

    /// <summary>
    /// The way a player reaches a race: a profile as the new-game scene stores it owning the car,
    /// the mode, the car, and the track chosen in the track selection scene, whose Race loads it.
    /// </summary>
    public static TrackScene Start(GameMode mode, string track = "CircleTrack", string car = "Alpha-Blue")
    {
        Cars.RegisterCatalogue();
        GameTest.NewProfile("Racer", mode);
        // global:: reaches the Player class, which the Player property here would hide. The model
        // is the part before the dash, unlocked at price 0.
        global::Player.UnlockCar(car.Split('-')[0], 0);
        global::Player.SelectedCarId = car;
        TrackScene circle = Register("CircleTrack", 8, true);
        TrackScene coast = Register("CoastTrack", 9, false);
        TrackSelectionSceneManager chooser = null;
        // The track selection scene holds only its manager, with fields filled by Wire; chooser is
        // captured when the scene loads.
        Host.RegisterScene(6, "TrackSelection", () => chooser = Wire(new GameObject("TrackManager").AddComponent<TrackSelectionSceneManager>()));
        Host.Load(6);
        // A new profile already owns CircleTrack, as the showroom tests assert, so only CoastTrack
        // needs unlocking.
        if (track == "CoastTrack")
        {
            global::Player.UnlockTrack(track, 0);
        }
        // The static track name is set before NextTrack and Race read the choice.
        TrackSelectButtons.TrackName = track;
        chooser.NextTrack();
        chooser.Race();
        // One frame lets the loaded track start.
        Host.Frame();
        return track == "CircleTrack" ? circle : coast;
    }

    /// <summary>
    /// Points along the driving line, every 50 units.
    /// </summary>
    public static Vector3[] Line(bool circular)
    {
        if (!circular)
        {
            // 17 points, with z running from 0 to 800.
            return Enumerable.Range(0, 17).Select(i => new Vector3(0f, 0f, i * 50f)).ToArray();
        }
        Vector3[] corners = { Vector3.zero, new Vector3(0f, 0f, 400f), new Vector3(400f, 0f, 400f), new Vector3(400f, 0f, 0f) };
        // 8 points per side: i / 8 picks the corner and i % 8 / 8 the fraction along the side, so
        // i = 9 gives (50, 0, 400). The last point, i = 31, is (50, 0, 0), so the origin is not
        // repeated.
        return Enumerable.Range(0, 32).Select(i => Vector3.Lerp(corners[i / 8], corners[(i / 8 + 1) % 4], i % 8 / 8f)).ToArray();
    }

    private void Build(bool circular)
    {
        // Root is set first, because Make parents objects to it by default.
        Root = new GameObject("TracksFeatures").transform;
        BoxCollider ground = Make("Ground").AddComponent<BoxCollider>();
        // The box top sits at y = 0, and its 2000-unit extent covers both layouts.
        ground.center = new Vector3(200f, -0.5f, 400f);
        ground.size = new Vector3(2000f, 1f, 2000f);
        ground.tag = "Terrain";
        Vector3[] line = Line(circular);
        Checkpoints = Make("Checkpoints").transform;
        // One checkpoint falls midway through each run of 8 points: four for the circle, such as
        // (0, 0, 200), and two for the straight, at z 200 and 600.
        for (int i = 4; i < line.Length; i += 8)
        {
            Make("Checkpoint" + i, Checkpoints).transform.position = line[i];
        }
        Path = Make("Path").transform;
        Path.gameObject.AddComponent<TrackPath>().isCircle = circular;
        Path.gameObject.AddComponent<LineRenderer>();
        for (int i = 0; i < line.Length; i++)
        {
            Make("Waypoint" + i, Path).transform.position = line[i];
        }
        CarPrefabs = Make("CarPrefabs").transform;
        // Parks the prefab holder at (-500, 0, -500), away from both layouts.
        CarPrefabs.position = new Vector3(-500f, 0f, -500f);
        AICars = Make("AICars").transform;
        PlayerCars = Make("PlayerCar").transform;
        GhostCars = Make("GhostCar").transform;
        StartPositions = Make("StartPositions").transform;
        for (int i = 0; i < 6; i++)
        {
            // Six slots alternate between x = -5 and 5 and step back 10 units each, from z = -10
            // to -60, behind the origin.
            Make("Start" + i, StartPositions).transform.position = new Vector3(i % 2 == 0 ? -5f : 5f, 0f, -10f - 10f * i);
        }
        Finish = Make("Finish").transform;
        // The circular finish sits just past the start at z = 10; the straight one sits at the
        // last point, z = 800.
        Finish.position = circular ? new Vector3(0f, 0f, 10f) : line[line.Length - 1];
        BoxCollider finishLine = Finish.gameObject.AddComponent<BoxCollider>();
        finishLine.isTrigger = true;
        // A centre of 5.1 and a height of 10 put the trigger 0.1 to 10.1 above the ground; it is
        // 40 wide and 2 deep.
        finishLine.center = new Vector3(0f, 5.1f, 0f);
        finishLine.size = new Vector3(40f, 10f, 2f);
        finishLine.tag = "Trigger";

        GameUI = Make("GameUI");
        ReplayPanel = Inactive(Make("ReplayPanel"));
        // The minimap and the chase camera start disabled and receive the PlayerCars holder, not a
        // car.
        Minimap = Path.gameObject.AddComponent<MinimapManager>();
        Minimap.enabled = false;
        Minimap.Car = PlayerCars;
        MinimapCamera = Make("MinimapCamera").AddComponent<Camera>();
        Minimap.minimapCamera = MinimapCamera;
        GameObject main = Make("MainCamera");
        main.tag = "MainCamera";
        main.AddComponent<Camera>();
        Chase = main.AddComponent<CameraControler>();
        Chase.enabled = false;
        Chase.PlayerCar = PlayerCars;

        // Wire runs before the two list fields are set, so it gives them objects that the next
        // lines replace.
        Position = Wire(Inactive(Make("PositionManager")).AddComponent<PositionManager>());
        Position.aiCarsList = AICars;
        Position.playerCarList = PlayerCars;
        Speedometer = Inactive(Make("SpeedometerManager")).AddComponent<SpeedometerManager>();
        Speedometer.enabled = false;
        Speedometer.playerList = PlayerCars;
        Wire(Speedometer);
        Clock = Wire(Inactive(Make("TimeManager")).AddComponent<TimeManager>());
        CarActivatorManager activator = Make("CarActivatorManager").AddComponent<CarActivatorManager>();
        activator.PlayerCar = PlayerCars;
        activator.AICars = AICars;
        Ghost = Inactive(Make("GhostCarManager")).AddComponent<GhostCarManager>();
        Ghost.GhostCar = GhostCars;
        Ghost.PrefabsList = CarPrefabs;
        Ghost.PlayerCar = PlayerCars;
        Replay = Inactive(Make("ReplayManager")).AddComponent<ReplayManager>();
        Replay.PlayerCarList = PlayerCars;
        Replay.AICarsList = AICars;
        Replay.Camera = Inactive(Make("ReplayCamera")).transform;
        Replay.ReplayPannel = ReplayPanel;
        Wire(Replay);
        EndGame = Inactive(Make("EndGame")).AddComponent<EndGameManager>();
        EndGame.GameUIPanel = GameUI;
        EndGame.ReplayPanel = ReplayPanel;
        EndGame.CarActivator = activator.gameObject;
        EndGame.GhostCarManager = Ghost.gameObject;
        EndGame.AICars = AICars;
        EndGame.PlayerCar = PlayerCars;
        // Replay's music fields exist only after Wire(Replay) above, so this order must stay.
        EndGame.GameMusic = Replay.GameMusic;
        EndGame.ReplayMusic = Replay.ReplayMusic;
        Wire(EndGame);

        GameObject managers = Make("Managers");
        managers.AddComponent<PrefabsLoadManager>().root = CarPrefabs;
        Generator = managers.AddComponent<CarGeneratorManager>();
        Generator.enabled = false;
        Generator.CarPrefabs = CarPrefabs;
        Generator.AICarList = AICars;
        Generator.PlayerCar = PlayerCars;
        Generator.StartPositions = StartPositions;
        Generator.PositionManager = Position.gameObject;
        Generator.SpeedomoeternManager = Speedometer.gameObject;
        Generator.MinimapManager = Path.gameObject;
        Lap = Finish.gameObject.AddComponent<LapTrigger>();
        Lap.timeManager = Clock.gameObject;
        Lap.EndGame = EndGame.gameObject;
        Lap.aiCars = AICars;
        Lap.playerCar = PlayerCars;
        CountDown = managers.AddComponent<CountDownManager>();
        CountDown.GameUI = GameUI;
        CountDown.ReplayManager = Replay.gameObject;
        CountDown.GhostCarManager = Ghost.gameObject;
        CountDown.TimeManager = Clock.gameObject;
        CountDown.CarActivatorManager = activator.gameObject;
        CountDown.SpeedometerManager = Speedometer.gameObject;
        CountDown.PositionManager = Position.gameObject;
        CountDown.LevelMusic = Replay.GameMusic;
        Wire(CountDown);
        Pause = managers.AddComponent<PauseManager>();
        Pause.UIPanel = GameUI;
        // CountDownText is one of the objects that Wire(CountDown) just made.
        Pause.CountDownPanel = CountDown.CountDownText.gameObject;
        Pause.AICars = AICars;
        Pause.PlayerCar = PlayerCars;
        Wire(Pause);
        // LapManager sits under GameUI rather than under Root.
        LapCounter = Wire(Make("LapManager", GameUI.transform).AddComponent<LapManager>());
        Mode = Wire(managers.AddComponent<ModeManager>());
    }

    private GameObject Make(string name, Transform parent = null)
    {
        GameObject gameObject = new GameObject(name);
        // A null parent means Root. With worldPositionStays false, the object starts at local
        // position zero under its parent.
        gameObject.transform.SetParent(parent ?? Root, false);
        return gameObject;
    }


    private static GameObject Inactive(GameObject gameObject)
    {
        gameObject.SetActive(false);
        return gameObject;
    }

    /// <summary>
    /// Gives every unset UI field of a manager its own object: panels start hidden and carry a
    /// Text, Transform fields are objects with a Text, audio sources and widgets are active.
    /// </summary>
    private static T Wire<T>(T component) where T : Component
    {
        // Takes public instance fields, inherited ones included, unlike the showroom's Wire.
        foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            // `as` turns non-Unity values into null, and Unity's != treats destroyed objects as
            // null, so both count as unset.
            if (field.GetValue(component) as UnityEngine.Object != null)
            {
                continue;
            }
            GameObject made = new GameObject(field.Name);
            made.transform.SetParent(component.transform, false);
            // GameObject fields get an inactive object, so panels start hidden. Transform fields
            // stay active. Both carry a Text.
            if (field.FieldType == typeof(GameObject) || field.FieldType == typeof(Transform))
            {
                made.AddComponent<Text>();
                made.SetActive(field.FieldType == typeof(Transform));
                field.SetValue(component, field.FieldType == typeof(Transform) ? made.transform : made);
            }
            else if (typeof(Component).IsAssignableFrom(field.FieldType))
            {
                // Only audio sources, sliders and raw images start active; any other component
                // field gets an inactive holder.
                made.SetActive(field.FieldType == typeof(AudioSource) || field.FieldType == typeof(Slider) || field.FieldType == typeof(RawImage));
                field.SetValue(component, made.AddComponent(field.FieldType));
            }
            else
            {
                // Fields of other types, such as numbers, strings or assets that are not
                // components, also reach this point, and their temporary object is removed.
                UnityEngine.Object.Destroy(made);
            }
        }
        return component;
    }
}
