/*
 * Drives the track scene frame by frame through Host and checks what the game's components set up
 * and do. RaceTests covers spawning, tags, minimap materials, the track path line and the chase
 * camera. DrivingTests covers the countdown, player input turned into wheel torque, steering and
 * brakes, gears, anti-roll, computer driving and the HUD. Each test starts a fresh TrackScene and
 * runs frames so its scripts act, then sets inputs, positions or velocities by hand and asserts
 * the result a frame or two later. Most driving checks first wait out the countdown, and some read
 * private fields by their string names.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RaceTests : GameTest
{
    [Fact]
    public void RaceSetUpSpawnsComputerCarsThenThePlayersCar()
    {
        TrackScene scene = TrackScene.Start(GameMode.RACE);
        // A frame is run before any check so the scene's set-up has had its turn; four computer
        // cars are then expected under AICars.
        Host.Frame();
        Assert.Equal(4, scene.AICars.childCount);
        Transform player = scene.Player;
        Assert.Equal("Player", player.tag);
        Assert.Equal("Player", player.GetComponentInChildren<Collider>().tag);
        Assert.Equal(TypeOfDriver.PLAYER, player.GetComponent<CarManager>().typeOfDriver);
        // The player takes start slot 4, the one after the four computer cars in slots 0 to 3.
        Assert.Equal(scene.StartPositions.GetChild(4).position, player.position);
        Assert.Equal("MinimapPlayerMat", player.Find("MinimapDot").GetComponent<MeshRenderer>().material.name);
        // Each computer car, taken by child index 0 to 3, must be AI-driven and carry the AI
        // minimap material.
        foreach (Transform ai in Enumerable.Range(0, 4).Select(scene.AICars.GetChild))
        {
            Assert.Equal(TypeOfDriver.AI, ai.GetComponent<CarManager>().typeOfDriver);
            Assert.Equal("MinimapAIMat", ai.Find("MinimapDot").GetComponent<MeshRenderer>().material.name);
        }
        LineRenderer line = scene.Path.GetComponent<LineRenderer>();
        // On the circle the path line has one point per path child plus one, and that extra last
        // point repeats the first, closing the loop.
        Assert.Equal(scene.Path.childCount + 1, line.positionCount);
        Assert.Equal(line.GetPosition(0), line.GetPosition(scene.Path.childCount));
        // After ten frames the chase camera must have reached the car's CameraFollow point to
        // within 0.1.
        Host.Frames(10);
        Assert.True(Vector3.Distance(scene.Chase.transform.position, player.Find("CameraFollow").position) < 0.1f);
        // CoastTrack's path line gets no closing point: exactly one position per path child.
        scene = TrackScene.Start(GameMode.RACE, "CoastTrack");
        Host.Frame();
        Assert.Equal(scene.Path.childCount, scene.Path.GetComponent<LineRenderer>().positionCount);
    }
}

public class DrivingTests : GameTest
{
    /// <summary>
    /// Frames to run before driving; the countdown test sees "3" at frame 30 and the countdown over
    /// by frame 181.
    /// </summary>
    private const int COUNTDOWN_FRAMES = 180;

    /// <summary>
    /// Velocity along the car's facing; a negative speed points backwards, which the reverse checks
    /// use.
    /// </summary>
    private static Vector3 Forward(Transform car, float metresPerSecond)
    {
        return car.forward * metresPerSecond;
    }

    [Fact]
    public void CountdownHoldsTheCarsThenStartsTheRace()
    {
        TrackScene scene = TrackScene.Start(GameMode.TIME);
        Host.Frames(30);
        Assert.True(scene.CountDown.CountDownText.IsActive());
        Assert.Equal("3", scene.CountDown.CountDownText.text);
        Assert.True(scene.CountDown.GetReady.isPlaying);
        // A velocity set during the countdown is wiped within one frame and CarManager stays
        // disabled, so no car can move early.
        Rigidbody body = scene.Player.GetComponent<Rigidbody>();
        body.velocity = Vector3.one;
        Host.Frame();
        Assert.Equal(Vector3.zero, body.velocity);
        Assert.False(scene.Player.GetComponent<CarManager>().enabled);
        // 30 + 1 + 150 = 181 frames: the countdown text is gone and driving, clock, position, UI,
        // speedometer and ghost are switched on, with the Go sound playing.
        Host.Frames(150);
        Assert.False(scene.CountDown.CountDownText.IsActive());
        Assert.True(scene.Player.GetComponent<CarManager>().enabled);
        Assert.True(scene.Clock.gameObject.activeSelf && scene.Position.gameObject.activeSelf && scene.GameUI.activeSelf);
        Assert.True(scene.Speedometer.enabled);
        Assert.True(scene.Ghost.gameObject.activeSelf);
        Assert.True(scene.CountDown.Go.isPlaying);
    }

    [Fact]
    public void ThePlayerDrivesBrakesSteersAndRespawns()
    {
        TrackScene scene = TrackScene.Start(GameMode.TIME);
        Host.Frames(COUNTDOWN_FRAMES);
        Transform car = scene.Player;
        CarManager manager = car.GetComponent<CarManager>();
        Transform lights = car.Find("Lights");
        Host.SetAxis("Power", 1f);
        Host.SetAxis("Steering", 1f);
        // Two frames let the input reach the wheels: full power drives only the front pair of this
        // default car, and full steering turns the two front wheels by different angles.
        Host.Frames(2);
        Assert.True(manager.frontWheels.All(w => w.motorTorque > 0f));
        Assert.True(manager.backWheels.All(w => w.motorTorque == 0f));
        // Precision 0 rounds both sides to whole degrees, so 20.6 checks for 21 and 26.0 for 26.
        Assert.Equal(20.6f, manager.frontWheels[0].steerAngle, 0);
        Assert.Equal(26.0f, manager.frontWheels[1].steerAngle, 0);
        // The wheel's first child is expected 0.05 above its collider (-0.3 + 0.35).
        Assert.Equal(manager.frontWheels[0].transform.position + new Vector3(0f, -0.3f + 0.35f, 0f), manager.frontWheels[0].transform.GetChild(0).position);
        // At 60 m/s forward the motor torque drops to zero even with power held.
        car.GetComponent<Rigidbody>().velocity = Forward(car, 60f);
        Host.Frame();
        Assert.True(manager.frontWheels.All(w => w.motorTorque == 0f));
        // Reverse torque needs power -1 while already rolling backwards at 5 m/s; it turns
        // negative and the reverse light comes on, and at 20 m/s backwards torque is cut again.
        Host.SetAxis("Power", -1f);
        car.GetComponent<Rigidbody>().velocity = Forward(car, -5f);
        Host.Frames(2);
        Assert.True(manager.frontWheels.All(w => w.motorTorque < 0f));
        Assert.True(lights.Find("ReverseLight").gameObject.activeSelf);
        car.GetComponent<Rigidbody>().velocity = Forward(car, -20f);
        Host.Frame();
        Assert.True(manager.frontWheels.All(w => w.motorTorque == 0f));
        // Brake puts 3000 on each front wheel and lights the brake light; Front Lights and Quick
        // Camera switch their objects on.
        Host.SetButton("Brake", true);
        Host.SetButton("Front Lights", true);
        Host.SetButton("Quick Camera", true);
        Host.Frames(2);
        Assert.True(manager.frontWheels.All(w => w.brakeTorque == 3000f));
        Assert.True(lights.Find("BrakeLight").gameObject.activeSelf);
        Assert.True(lights.Find("FrontLight").gameObject.activeSelf);
        Assert.True(car.Find("QuickCamera").gameObject.activeSelf);
        Host.SetButton("Brake", false);
        Host.SetButton("Quick Camera", false);
        Host.Frames(2);
        // Front Lights is still held, so its light stays on, while releasing Brake and Quick
        // Camera turns theirs off.
        Assert.True(lights.Find("FrontLight").gameObject.activeSelf);
        Assert.False(lights.Find("BrakeLight").gameObject.activeSelf || car.Find("QuickCamera").gameObject.activeSelf);
        // Hand brake gives 500 on the back wheels and a front sideways extremum slip of 1.1.
        Host.SetButton("Hand Brake", true);
        Host.Frames(2);
        Assert.True(manager.backWheels.All(w => w.brakeTorque == 500f));
        Assert.Equal(1.1f, manager.frontWheels[0].sidewaysFriction.extremumSlip);
        // Respawn must move the car from (120, 0, 40) to (100, 0, 0).
        car.position = new Vector3(120f, 0f, 40f);
        Host.SetButton("Respawn", true);
        Host.Frames(2);
        Assert.Equal(new Vector3(100f, 0f, 0f), car.position);
    }

    [Fact]
    public void GearsRiseWithWheelSpeedAndFallWhenItDrops()
    {
        TrackScene scene = TrackScene.Start(GameMode.TIME);
        Host.Frames(COUNTDOWN_FRAMES);
        CarManager manager = scene.Player.GetComponent<CarManager>();
        Host.SetAxis("Power", 1f);
        scene.Player.GetComponent<Rigidbody>().velocity = Forward(scene.Player, 20f);
        Host.Frames(20);
        Assert.Equal(2, manager.gearShifter);
        // At 20 m/s the expression is 1000 + 20 / 2.199 · 324 ≈ 1000 + 9.09 · 324 ≈ 3947, compared
        // to whole rpm.
        Assert.Equal(1000f + 20f / (2f * Mathf.PI * 0.35f) * 60f * 3.6f * 1.5f, manager.engineRPM, 0);
        // Stopping the car brings gearShifter back to 0 within 20 frames.
        scene.Player.GetComponent<Rigidbody>().velocity = Vector3.zero;
        Host.Frames(20);
        Assert.Equal(0, manager.gearShifter);
    }

    [Fact]
    public void AllWheelDriveSharesTorqueOverFourWheels()
    {
        // The Bravo-Green car is expected to have four wheels that all receive torque, unlike the
        // default car's front-only drive.
        TrackScene scene = TrackScene.Start(GameMode.TIME, "CircleTrack", "Bravo-Green");
        Host.Frames(COUNTDOWN_FRAMES);
        CarManager manager = scene.Player.GetComponent<CarManager>();
        Host.SetAxis("Power", 1f);
        Host.Frames(2);
        Assert.Equal(4, manager.wheels.Length);
        Assert.True(manager.frontWheels.Concat(manager.backWheels).All(w => w.motorTorque > 0f));
    }

    [Fact]
    public void AntiRollPushesTheCompressedSideUp()
    {
        TrackScene scene = TrackScene.Start(GameMode.TIME);
        Host.Frames(COUNTDOWN_FRAMES);
        Transform car = scene.Player;
        // The car is lifted 0.5 and a box 0.4 tall is centred 0.6 under the left wheel, so its top
        // is 0.4 below it (-0.6 + 0.2).
        car.position += new Vector3(0f, 0.5f, 0f);
        WheelCollider left = car.GetComponent<AntiRoll>().WheelL;
        Host.Build(() =>
        {
            BoxCollider bump = new GameObject("Bump").AddComponent<BoxCollider>();
            bump.transform.position = left.transform.position + new Vector3(0f, -0.6f, 0f);
            bump.size = new Vector3(0.5f, 0.4f, 0.5f);
        });
        car.GetComponent<Rigidbody>().velocity = Vector3.zero;
        Host.Frame();
        // From rest, one frame must give an upward velocity of 0.075, to three decimals.
        Assert.Equal(0.075f, car.GetComponent<Rigidbody>().velocity.y, 3);
    }

    [Fact]
    public void ComputerCarsSteerToWaypointsAvoidCarsAndRespawn()
    {
        TrackScene scene = TrackScene.Start(GameMode.RACE);
        Host.Frames(COUNTDOWN_FRAMES);
        Transform ai = scene.AICars.GetChild(0);
        AIControler driver = ai.GetComponent<AIControler>();
        CarManager manager = ai.GetComponent<CarManager>();
        // At a slight forward speed, one frame later the front wheel steers with a positive angle
        // and currentWaypoint reads 2.
        ai.GetComponent<Rigidbody>().velocity = Forward(ai, 0.1f);
        Host.Frame();
        Assert.True(manager.frontWheels[0].steerAngle > 0f);
        Assert.Equal(2, Field<int>(driver, "currentWaypoint"));
        // Turned to -90° at 20 m/s the computer car brakes with 2500 on each front wheel.
        ai.rotation = Quaternion.Euler(0f, -90f, 0f);
        ai.GetComponent<Rigidbody>().velocity = Forward(ai, 20f);
        Host.Frame();
        Assert.True(manager.isAIBrake);
        Assert.True(manager.frontWheels.All(w => w.brakeTorque == 2500f));
        ai.rotation = Quaternion.identity;
        Transform other = scene.AICars.GetChild(1);
        // Another car 0.9 to the right and 5 ahead, both at 1 m/s: the driver brakes with 1000 and
        // steers with negative angles.
        other.position = ai.position + new Vector3(0.9f, 0f, 5f);
        other.rotation = Quaternion.identity;
        ai.GetComponent<Rigidbody>().velocity = Forward(ai, 1f);
        other.GetComponent<Rigidbody>().velocity = Forward(other, 1f);
        Host.Frames(2);
        Assert.True(manager.isAIBrake);
        Assert.True(manager.frontWheels.All(w => w.steerAngle < 0f && w.brakeTorque == 1000f));
        // A 1 by 40 wall centred at x 203.5 has its near face at x 203, 3 from the car at x 200
        // turned to 150°; one frame later avoidSensitivity is 1.
        BoxCollider wall = Make("Wall").AddComponent<BoxCollider>();
        wall.size = new Vector3(1f, 10f, 40f);
        wall.transform.position = new Vector3(203.5f, 0f, 200f);
        ai.position = new Vector3(200f, ai.position.y, 200f);
        ai.rotation = Quaternion.Euler(0f, 150f, 0f);
        ai.GetComponent<Rigidbody>().velocity = Vector3.zero;
        Host.Frame();
        Assert.Equal(1f, Field<float>(driver, "avoidSensitivity"));
        // Left standing at (-60, 0, 200) for 160 frames, the computer car must end exactly on one
        // of the path's waypoints.
        ai.GetComponent<Rigidbody>().velocity = Vector3.zero;
        ai.position = new Vector3(-60f, 0f, 200f);
        Host.Frames(160);
        Assert.Contains(scene.Path.GetComponent<TrackPath>().GetPath(), w => w.position == ai.position);
    }

    [Fact]
    public void HudShowsSpeedGearAndNeedleAndTheMinimapFollows()
    {
        TrackScene scene = TrackScene.Start(GameMode.TIME);
        Host.Frames(COUNTDOWN_FRAMES);
        CarManager manager = scene.Player.GetComponent<CarManager>();
        Rigidbody body = scene.Player.GetComponent<Rigidbody>();
        // 10 m/s shows as "36" (times 3.6), and the gear text is gearShifter plus one.
        body.velocity = Forward(scene.Player, 10f);
        Host.Frames(2);
        Assert.Equal("36", scene.Speedometer.digiSpeed.text);
        Assert.Equal((manager.gearShifter + 1).ToString(), scene.Speedometer.gearBoxText.text);
        // The needle sits at -9.76 minus rpm / 7000 of 211.17 degrees, wrapped into 0 to 360 by
        // Mathf.Repeat to match eulerAngles; 0 rpm gives 350.24.
        Assert.Equal(Mathf.Repeat(-9.76f - manager.engineRPM / 7000f * 211.17f, 360f), scene.Speedometer.needle.transform.eulerAngles.z, 1);
        // The minimap camera sits 98 straight above the car.
        Assert.Equal(scene.Player.position + new Vector3(0f, 80f + 18f, 0f), scene.MinimapCamera.transform.position);
        // Rolling backwards shows "R"; standing still shows "N".
        body.velocity = Forward(scene.Player, -3f);
        Host.Frames(2);
        Assert.Equal("R", scene.Speedometer.gearBoxText.text);
        body.velocity = Vector3.zero;
        Host.Frames(2);
        Assert.Equal("N", scene.Speedometer.gearBoxText.text);
    }
}
