/*
 * Car prefabs as the host registers them under Resources "Prefabs/Cars", named Car_Model-Colour,
 * built as JOBS.md describes a car: scripts disabled as on the game's prefabs, the body collider
 * first, four wheels with tyres, lights, cameras, minimap dot and smoke.
 */
using UnityEngine;

/// <summary>
/// Builds the car prefabs that the tests load from Resources. Each car is a root object with a
/// Rigidbody and every car script, plus a set of named children. Every script starts disabled, so a
/// test decides which ones run.
/// </summary>
public static class Cars
{
    /// <summary>
    /// Each entry is a Model-Colour pair. "Alpha-Blue" is registered under
    /// "Prefabs/Cars/Car_Alpha-Blue" and builds an object named "Car_Alpha-Blue".
    /// </summary>
    public static readonly string[] Catalogue = { "Alpha-Blue", "Alpha-Red", "Bravo-Green", "Bravo-Black" };

    public static void RegisterCatalogue()
    {
        foreach (string car in Catalogue)
        {
            Register(car);
        }
    }

    public static GameObject Register(string modelAndColour)
    {
        // Build is handed to the host as a factory rather than called here. The prefab's object
        // name is the last segment of its resource path.
        return Host.RegisterPrefab("Prefabs/Cars/Car_" + modelAndColour, () => Build("Car_" + modelAndColour));
    }

    public static GameObject Build(string name)
    {
        GameObject car = new GameObject(name);
        // Gravity is off, so a car placed in a scene does not fall while its physics is not being
        // driven.
        Rigidbody body = car.AddComponent<Rigidbody>();
        body.useGravity = false;
        body.mass = 1000f;
        // The Body child is created before any other child, so the hull collider sits on the car's
        // first child. It is 2 wide, 1 high and 4 long, raised 0.5 so its base is at the car's
        // origin.
        BoxCollider hull = Child(car, "Body", new Vector3(0f, 0.5f, 0f)).AddComponent<BoxCollider>();
        hull.size = new Vector3(2f, 1f, 4f);
        CarManager manager = car.AddComponent<CarManager>();
        // Three keys: 100 at 0, a peak of 300 at 3000, and back down to 100 at 6000.
        manager.enginePower = new AnimationCurve(new Keyframe(0f, 100f), new Keyframe(3000f, 300f), new Keyframe(6000f, 100f));
        manager.gearRation = new System.Collections.Generic.List<float> { 3f, 2f, 1.5f, 1f };
        car.AddComponent<PlayerControler>();
        AIControler driver = car.AddComponent<AIControler>();
        driver.frontSensorPosition = 2.2f;
        driver.frontSideSensorPositionOffset = 0.9f;
        driver.frontSideSensorAngle = 30f;
        car.AddComponent<InputManager>();
        car.AddComponent<LightManager>();
        car.AddComponent<TireAnimatorManager>();
        car.AddComponent<CheckpointManager>();
        AntiRoll antiRoll = car.AddComponent<AntiRoll>();
        car.AddComponent<AudioSource>();
        WheelCollider[] wheels = new WheelCollider[4];
        string[] names = { "FrontWheel0", "FrontWheel1", "BackWheel0", "BackWheel1" };
        for (int i = 0; i < 4; i++)
        {
            // Even i goes left (x -0.8) and odd i goes right (x 0.8); i below 2 is at the front (z
            // 1.3). For example, i = 3 gives BackWheel1 at (0.8, 0.3, -1.3).
            GameObject wheel = Child(car, names[i], new Vector3(i % 2 == 0 ? -0.8f : 0.8f, 0.3f, i < 2 ? 1.3f : -1.3f));
            wheels[i] = wheel.AddComponent<WheelCollider>();
            wheels[i].radius = 0.35f;
            wheels[i].suspensionDistance = 0.2f;
            Child(wheel, "Tyre", Vector3.zero).AddComponent<Skidding>();
        }
        // Only the front pair, FrontWheel0 and FrontWheel1, is linked to the anti-roll script.
        antiRoll.WheelL = wheels[0];
        antiRoll.WheelR = wheels[1];
        GameObject lights = Child(car, "Lights", Vector3.zero);
        // The three lights and the quick camera start inactive.
        Child(lights, "BrakeLight", Vector3.zero).SetActive(false);
        Child(lights, "ReverseLight", Vector3.zero).SetActive(false);
        Child(lights, "FrontLight", Vector3.zero).SetActive(false);
        Child(car, "QuickCamera", new Vector3(0f, 1f, 1f)).SetActive(false);
        Child(car, "CameraFollow", new Vector3(0f, 3f, -8f));
        Child(car, "MinimapDot", new Vector3(0f, 5f, 0f)).AddComponent<MeshRenderer>();
        Child(car, "WheelSmoke", Vector3.zero);
        Child(car, "SteeringWheel", new Vector3(0f, 1f, 0.5f));
        // Disables every MonoBehaviour on the car and its children, including the Skidding on each
        // tyre.
        foreach (MonoBehaviour script in car.GetComponentsInChildren<MonoBehaviour>())
        {
            script.enabled = false;
        }
        return car;
    }

    private static GameObject Child(GameObject parent, string name, Vector3 localPosition)
    {
        GameObject child = new GameObject(name);
        // Passing false keeps the child's local transform, so the local position set next is
        // relative to the parent.
        child.transform.SetParent(parent.transform, false);
        child.transform.localPosition = localPosition;
        return child;
    }
}
