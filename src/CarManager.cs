/*
 * Drives one car from its stats, wheels and controller. Start loads speed, torque, brake and
 * steering values, finds the wheel colliders and tire meshes, and links the controller, light,
 * tire and input components. Each physics step then works out signed speed, a steer angle that
 * shrinks with speed, engine rpm from the average wheel rpm and gear ratio, and torque from the
 * enginePower curve, and hands them to the player or computer controller. Frame updates move
 * tires, steering wheel, lights and the quick camera from the same state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CarManager : MonoBehaviour
{
    #region KeyWords

    private const string STEERING_WHEEL_KEY = "SteeringWheel";
    private const string LIGHTS_KEY = "Lights";
    private const string FRONT_WHEELS_KEY = "FrontWheel";
    private const string BACK_WHEELS_KEY = "BackWheel";
    private const string QUICK_CAM_KEY = "QuickCamera";
    private const string PLAYER_KEY = "Player";

    private const char CAR_NAME_SPLIT_SEPARATOR = '-';

    #endregion KeyWords

    #region Constants

    /// <summary>
    /// Multiplier from metres per second to kilometres per hour.
    /// </summary>
    private const float KM_QUOTIENT = 3.6f;
    /// <summary>
    /// Local y and z given to the rigidbody centre of mass in Start; x is kept.
    /// </summary>
    private const float DOWN = -0.5f;
    private const float FRONT = 0.5f;
    private const float LOCK_WHEEL = 1.1f;
    private const float SOFT_BRAKE = 500f;
    private const float CAR_BACK_PUSHING_FORCE = 10000f;
    private const float DRIFT_SMOOTH = 0.7f;
    private const float LITTLE_FRICTION = 0.02f;
    private const float BIG_FRICTION = 0.08f;
    private const float SMOOTH_TIME = 0.01f;

    private const int HIGH_SPEED_STEER_ANGLE = 1;
    private const int TOP_REVERSE_SPEED = 50;
    private const int HAND_BRAKE_POWER = 10000;
    /// <summary>
    /// Rpm positions written to keys 1 and 2 of the enginePower curve by SetUpEngineCurve.
    /// </summary>
    private const int MAX_RPM = 5000;
    private const int MIN_RPM = 7000;
    private const int TORGUE_BOOT_UPPER_BOUND = 25;
    private const int TORGUE_BOOT_LOWER_BOUND = -10;
    private const int FOUR_WHEEL = 4;
    private const int WHEEL_BUFFER_SIZE = 2;
    private const int NONE = 0;
    private const int FIRST_INDEX = 0;
    private const int FROM_START = 0;
    private const int FIRST_CHILD = 0;
    /// <summary>
    /// Serves both as curve key index 1 and to get the last gear index, Count - 1.
    /// </summary>
    private const int NOT_ZERO_BECAUSE_OF_DIVISION = 1;
    private const int RPM_OFFSET = 1000;

    #endregion Constants

    #region CarWheels

    [HideInInspector]
    public WheelCollider[] frontWheels;
    [HideInInspector]
    public WheelCollider[] backWheels;
    [HideInInspector]
    public WheelCollider[] wheels;

    public AnimationCurve enginePower;
    /// <summary>
    /// Curve torque at the current rpm, scaled by throttle for objects tagged Player; FixedUpdate
    /// splits it over the driven wheels.
    /// </summary>
    private float totalPower;

    #endregion CarWheels

    #region CarEffects

    [HideInInspector]
    public float engineRPM;
    [HideInInspector]
    public WheelFrictionCurve sidewayFriction;
    [HideInInspector]
    public WheelFrictionCurve forwardFriction;
    [HideInInspector]
    public bool startSmoke;

    #endregion CarEffects

    #region Tire && SteeringWheel

    private Transform[] frontTires;
    private Transform[] backTires;
    private Transform steeringWheel;
    private Transform quickCamera;
    private Rigidbody rb;

    #endregion Tire && SteeringWheel

    #region CarSpeedData

    [HideInInspector]
    public bool isAIBrake = false;
    private int torgue;
    private int brakePower;
    private int steerAngle;
    [HideInInspector]
    public int topSpeed;
    /// <summary>
    /// Torque from the selected car's data before any upgrade; SetMaxSpeedQuotient builds from it.
    /// </summary>
    private int originalTorgue;
    /// <summary>
    /// Random extra torque for computer cars; zero for every other driver type.
    /// </summary>
    private int torgueBoost;
    private float currentSteerAngle;
    /// <summary>
    /// Signed forward speed in km/h, rounded; negative while rolling backwards.
    /// </summary>
    [HideInInspector]
    public float currentSpeed;
    private float deccelerationSpeed;
    private DriveType driveType;
    public TypeOfDriver typeOfDriver;

    #endregion CarSpeedData

    #region Gear&DriftData

    [HideInInspector]
    public float handBrakeFrictionMultiplayer = 0.5f;

    /// <summary>
    /// Gear ratios indexed by gearShifter; must hold at least one entry.
    /// </summary>
    [Header("Gear Info")]
    public List<float> gearRation;
    public float maxRPM = 5600;
    public float minRPM = 3000;
    private float wheelRPM;
    [HideInInspector]
    public float smoothTime = 0.01f;
    [HideInInspector]
    public int gearShifter;

    private float KPH;
    /// <summary>
    /// Rev-limiter latch in EnginePower; stays set until rpm drops below maxRPM - 450.
    /// </summary>
    private bool isRevLimiterOn;
    private bool isRpmFalling;
    /// <summary>
    /// Engine rpm from the previous physics step.
    /// </summary>
    private float lastValue;

    private float driftFactor;

    #endregion Gear&DriftData

    #region Controler && Managers

    private AbstractPlayerControler playerControler;
    private AbstractAIControler aIControler;
    private ILightManager lightControler;
    private ITireAnimatorManager tireAnimatonControler;
    private InputManager inputManager;
    private XmlCarManager xmlManager;

    #endregion Controler && Managers

    private void Start()
    {
        rb = GetComponent<Rigidbody>();
        // Keeps the rigidbody's own x and replaces y and z with DOWN and FRONT.
        rb.centerOfMass = new Vector3(rb.centerOfMass.x, DOWN, FRONT);

        steeringWheel = transform.Find(STEERING_WHEEL_KEY);
        quickCamera = transform.Find(QUICK_CAM_KEY);

        // Order matters: SetCarValues fills driveType and torque before the wheel set-up reads
        // driveType, upgrades add to torque before SetUpEngineCurve writes it into the curve, and
        // the ghost set-up reads the tire arrays.
        SetCarValues();
        SetWheelMeshesAndColliders();
        SetControlersAndManagers();

        if (typeOfDriver == TypeOfDriver.PLAYER)
            AddPlayerUpgradeValues();

        SetUpEngineCurve();

        if (typeOfDriver == TypeOfDriver.GHOST)
            SetUpGhostCar();
    }

    private void Update()
    {
        TiresAnimation();
        LightsCheck();
        QuickCameraCheck();
        SteeringWheelAnimation();
        // GearShift also runs inside EnginePower, so gears can change in both frame and physics
        // steps, one gear per call.
        GearShift();
    }

    private void FixedUpdate()
    {
        // Local z of the velocity is forward speed; times 3.6 it becomes km/h, so reversing gives
        // a negative value.
        currentSpeed = Mathf.Round(transform.InverseTransformVector(rb.velocity).z * KM_QUOTIENT);
        float speedQuotient = currentSpeed / topSpeed;
        // Mathf.Lerp clamps its factor to 0..1, so steering narrows from steerAngle at rest to 1
        // degree at topSpeed and stays at steerAngle in reverse. Example: steerAngle 30, topSpeed
        // 200, speed 100 give factor 0.5 and 15.5.
        currentSteerAngle = Mathf.Lerp(steerAngle, HIGH_SPEED_STEER_ANGLE, speedQuotient);

        EnginePower();
        // Saved after EnginePower, so the next step compares against this step's rpm.
        lastValue = engineRPM;
        // Unsigned speed in km/h, used by the hand-brake branch of AdjustTraction.
        KPH = rb.velocity.magnitude * KM_QUOTIENT;

        if (typeOfDriver == TypeOfDriver.PLAYER)
        {
            // Torque is shared evenly over the driven wheels: two for front or back drive, four
            // for all-wheel drive.
            playerControler.Accelerate(topSpeed, TOP_REVERSE_SPEED, currentSpeed, totalPower / wheels.Length);
            playerControler.Steer(currentSteerAngle * inputManager.steer);
            playerControler.Brake(brakePower, inputManager.isBrake);

            if (inputManager.isRespawn)
            {
                playerControler.Respawn();
            }

            AdjustTraction();
        }
        else if (typeOfDriver == TypeOfDriver.AI)
        {
            // While below 0.15 m/s, Respawn is called on every physics step.
            bool zeroSpeed = rb.velocity.magnitude < 0.15f;

            // Steer runs only when avoidance returns false; either call sets isAIBrake through its
            // out parameter.
            if (!aIControler.ObsticaleAvoidence(out isAIBrake))
            {
                aIControler.Steer(steerAngle, currentSteerAngle, out isAIBrake);
            }

            if (zeroSpeed)
            {
                aIControler.Respawn();
            }

            aIControler.Accelarate(topSpeed, TOP_REVERSE_SPEED, currentSpeed, totalPower / wheels.Length);
        }
    }

    private void GetWheelColliders(WheelCollider[] buffer, string name)
    {
        // Expects children named name plus index, such as FrontWheel0 and FrontWheel1; a missing
        // one makes Find return null and this line throw.
        for (int i = 0; i < WHEEL_BUFFER_SIZE; i++)
        {
            buffer[i] = transform.Find(name + i).gameObject.GetComponent<WheelCollider>();
        }
    }

    private void GetWheelMeshes(WheelCollider[] colliders, Transform[] buffer)
    {
        for (int i = 0; i < WHEEL_BUFFER_SIZE; i++)
        {
            // The first child of each collider's transform is taken as its visible tire.
            buffer[i] = colliders[i].transform.GetChild(FIRST_CHILD);
        }
    }

    public WheelCollider[] GetWheelsThatShouldHaveTorgue()
    {
        // Front and back drive return the existing arrays themselves; all-wheel drive builds a new
        // four-slot array, fronts first then backs; any other drive type gives null.
        switch (driveType)
        {
            case DriveType.FRONT:

                return frontWheels;

            case DriveType.BACK:

                return backWheels;

            case DriveType.ALL:

                WheelCollider[] allWheels = new WheelCollider[FOUR_WHEEL];

                Array.Copy(frontWheels, FROM_START, allWheels, FROM_START, frontWheels.Length);
                Array.Copy(backWheels, FROM_START, allWheels, frontWheels.Length, backWheels.Length);

                return allWheels;

            default:

                // Wrong drive type
                return null;
        }
    }

    private void AdjustTraction()
    {
        float driftSmothFactor = DRIFT_SMOOTH * Time.deltaTime;
        // WheelFrictionCurve is a struct, so these are copies that only take effect once assigned
        // back to each wheel.
        sidewayFriction = frontWheels[FIRST_INDEX].sidewaysFriction;
        forwardFriction = frontWheels[FIRST_INDEX].forwardFriction;

        // Damping velocity restarts at zero on every call, so SmoothDamp carries no rate between
        // steps.
        float velocity = FIRST_INDEX;

        if (!inputManager.isHandBrake)
        {
            // Without the hand brake all four wheels get one slip value that rises with speed:
            // currentSpeed 100, topSpeed 200 and multiplier 0.5 give 100 * 0.5 / 200 + 1 = 1.25.
            forwardFriction.extremumSlip = forwardFriction.asymptoteSlip =
                currentSpeed * handBrakeFrictionMultiplayer / topSpeed + 1;
            sidewayFriction.extremumSlip = sidewayFriction.asymptoteSlip =
                currentSpeed * handBrakeFrictionMultiplayer / topSpeed + 1;

            foreach (WheelCollider wheel in frontWheels)
            {
                wheel.forwardFriction = forwardFriction;
                wheel.sidewaysFriction = sidewayFriction;
            }

            foreach (WheelCollider wheel in backWheels)
            {
                wheel.forwardFriction = forwardFriction;
                wheel.sidewaysFriction = sidewayFriction;
            }
        }
        else
        {
            // With the hand brake, slip eases from the front wheel's forward asymptote toward KPH
            // times the multiplier, e.g. 40 at 80 km/h; the back wheels get this value on both
            // curves.
            forwardFriction.extremumSlip =
                sidewayFriction.extremumSlip = sidewayFriction.asymptoteSlip =
                Mathf.SmoothDamp(forwardFriction.asymptoteSlip, KPH * handBrakeFrictionMultiplayer, ref velocity, driftSmothFactor);

            forwardFriction.asymptoteSlip = forwardFriction.extremumSlip;

            foreach (WheelCollider wheel in backWheels)
            {
                wheel.forwardFriction = forwardFriction;
                wheel.sidewaysFriction = sidewayFriction;
                wheel.brakeTorque = SOFT_BRAKE;
            }

            // Front wheels then get a fixed slip of 1.1 on both curves, written after the back
            // wheels.
            forwardFriction.extremumSlip = forwardFriction.asymptoteSlip = LOCK_WHEEL;
            sidewayFriction.extremumSlip = sidewayFriction.asymptoteSlip = LOCK_WHEEL;

            foreach (WheelCollider wheel in frontWheels)
            {
                wheel.forwardFriction = forwardFriction;
                wheel.sidewaysFriction = sidewayFriction;
            }

            // Pushes along the car's forward axis in proportion to speed: at 80 km/h, 80 / 400 *
            // 10000 = 2000.
            rb.AddForce(transform.forward * (KPH / 400) * CAR_BACK_PUSHING_FORCE);
        }

        // Each back wheel overwrites driftFactor, so the last one with non-zero slip decides it
        // and zero slip keeps the old value. Example: slip 0.2 at power 1 gives (1 + 1) * 0.2 =
        // 0.4, slip -0.2 gives 0.
        foreach (WheelCollider wheel in backWheels)
        {
            WheelHit wheelHit;
            wheel.GetGroundHit(out wheelHit);

            if (wheelHit.sidewaysSlip < 0)
            {
                driftFactor = (1 + -inputManager.power) * Mathf.Abs(wheelHit.sidewaysSlip);
            }
            else if (wheelHit.sidewaysSlip > 0)
            {
                driftFactor = (1 + inputManager.power) * Mathf.Abs(wheelHit.sidewaysSlip);
            }
        }
    }

    private void EnginePower()
    {
        // Refreshes wheelRPM before it feeds the rpm target below.
        WheelRPM();

        if (typeOfDriver == TypeOfDriver.PLAYER)
        {
            // Player cars get the higher drag only when throttle is exactly zero; ghost cars keep
            // their current drag.
            rb.drag = inputManager.power == FIRST_INDEX ? BIG_FRICTION : LITTLE_FRICTION;
        }
        else if (typeOfDriver == TypeOfDriver.AI)
        {
            rb.drag = LITTLE_FRICTION;
        }

        totalPower = enginePower.Evaluate(engineRPM);

        // Throttle runs from -1 to 1, so reverse throttle gives negative torque; objects not
        // tagged Player keep the raw curve value.
        if (transform.tag == PLAYER_KEY)
        {
            totalPower = enginePower.Evaluate(engineRPM) * inputManager.power;
        }

        float velocity = NONE;

        // Once rpm reaches maxRPM it is eased toward maxRPM - 500, and isRevLimiterOn keeps this
        // branch on until rpm falls below maxRPM - 450, e.g. 5150 with maxRPM 5600.
        if (engineRPM >= maxRPM || isRevLimiterOn)
        {
            engineRPM = Mathf.SmoothDamp(engineRPM, maxRPM - SOFT_BRAKE,
                ref velocity, SMOOTH_TIME);

            isRevLimiterOn = engineRPM >= maxRPM - 450f;
            isRpmFalling = lastValue > engineRPM;
        }
        else
        {
            // Otherwise rpm follows the wheels: 1000 + |average wheel rpm| * 3.6 * gear ratio,
            // e.g. 500 rpm in a gear of 2 gives 4600.
            engineRPM = Mathf.SmoothDamp(engineRPM, (RPM_OFFSET + Mathf.Abs(wheelRPM) * KM_QUOTIENT * gearRation[gearShifter]),
                ref velocity, smoothTime);

            isRpmFalling = false;
        }

        // Hard ceiling at maxRPM + 1000.
        if (engineRPM >= maxRPM + RPM_OFFSET)
        {
            engineRPM = maxRPM + RPM_OFFSET;
        }

        GearShift();
    }

    private void WheelRPM()
    {
        // Averages all four colliders, driven or not; the count guard yields 0 when both arrays
        // are empty.
        float sum = FIRST_INDEX;
        int wheelCount = FIRST_INDEX;

        foreach (WheelCollider wheel in frontWheels)
        {
            sum += wheel.rpm;
            wheelCount++;
        }

        foreach (WheelCollider wheel in backWheels)
        {
            sum += wheel.rpm;
            wheelCount++;
        }

        wheelRPM = (wheelCount != NONE) ? sum / wheelCount : NONE;
    }

    private void GearShift()
    {
        // Moves at most one gear each way per call; the index stays between 0 and the last entry
        // of gearRation.
        if (engineRPM >= maxRPM && gearShifter < gearRation.Count - NOT_ZERO_BECAUSE_OF_DIVISION)
        {
            gearShifter++;
        }

        if (engineRPM <= minRPM && gearShifter > FIRST_INDEX)
        {
            gearShifter--;
        }
    }

    public void LightsCheck()
    {
        // Brake lights first follow the brake and hand-brake inputs.
        if (inputManager.isBrake == false && inputManager.isHandBrake == false)
        {
            lightControler.BrakeLightsOFF(transform.Find(LIGHTS_KEY));
        }
        else
        {
            lightControler.BrakeLightsON(transform.Find(LIGHTS_KEY));
        }

        // For computer cars these later calls win, so isAIBrake replaces the input result.
        if (typeOfDriver == TypeOfDriver.AI && isAIBrake == false)
        {
            lightControler.BrakeLightsOFF(transform.Find(LIGHTS_KEY));
        }
        else if (typeOfDriver == TypeOfDriver.AI && isAIBrake == true)
        {
            lightControler.BrakeLightsON(transform.Find(LIGHTS_KEY));
        }

        // isFrontLights is true only on the press frame, so each press toggles once.
        if (typeOfDriver == TypeOfDriver.PLAYER && inputManager.isFrontLights)
        {
            lightControler.FrontLights(transform.Find(LIGHTS_KEY));
        }

        // Uses the rounded signed speed, so reverse lights stay off until it rounds below zero.
        if (currentSpeed < FIRST_INDEX)
        {
            lightControler.ReverseLightsON(transform.Find(LIGHTS_KEY));
        }
        else
        {
            lightControler.ReverseLightsOFF(transform.Find(LIGHTS_KEY));
        }
    }

    public void SetMaxSpeedQuotient(float quotient)
    {
        // Built from originalTorgue, so upgrades from AddPlayerUpgradeValues are left out.
        // Example: 400 * 0.9 truncated plus a boost of 5 gives 365, which replaces curve key 1 at
        // rpm 5000.
        torgue = (int)(originalTorgue * quotient) + torgueBoost;
        enginePower.MoveKey(NOT_ZERO_BECAUSE_OF_DIVISION, new Keyframe(MAX_RPM, torgue));
    }

    private void TiresAnimation()
    {
        // front tires
        tireAnimatonControler.RotateTires(frontTires, frontWheels);
        // back tires
        tireAnimatonControler.RotateTires(backTires, backWheels);
        //front tire positioning
        tireAnimatonControler.TiresPositioning(frontWheels, frontTires, transform.localScale.x);
        //back tire positioning
        tireAnimatonControler.TiresPositioning(backWheels, backTires, transform.localScale.x);
    }

    private void QuickCameraCheck()
    {
        // On only while a player car holds the button; every other case switches it off each
        // frame.
        if (inputManager.isQuickCam && typeOfDriver == TypeOfDriver.PLAYER)
        {
            quickCamera.gameObject.SetActive(true);
        }
        else
        {
            quickCamera.gameObject.SetActive(false);
        }
    }

    private void SteeringWheelAnimation()
    {
        // Cars without a SteeringWheel child skip this.
        if (steeringWheel != null)
        {
            // Only z changes: twice the current steer angle, opposite in sign to the steer input.
            steeringWheel.transform.localEulerAngles = new Vector3(steeringWheel.transform.localEulerAngles.x, steeringWheel.transform.localEulerAngles.y,
                currentSteerAngle * -inputManager.steer * 2.0F);
        }
    }

    private void SetControlersAndManagers()
    {
        // Only the controller matching the driver type is enabled, so ghost cars enable neither;
        // tire, light and input components are fetched for every type because the frame updates
        // use them.
        if (typeOfDriver == TypeOfDriver.PLAYER)
        {
            playerControler = GetComponent<AbstractPlayerControler>();
            playerControler.enabled = true;
        }
        if (typeOfDriver == TypeOfDriver.AI)
        {
            aIControler = GetComponent<AbstractAIControler>();
            aIControler.enabled = true;
        }

        tireAnimatonControler = GetComponent<ITireAnimatorManager>();
        lightControler = GetComponent<ILightManager>();
        inputManager = GetComponent<InputManager>();
    }

    private void SetCarValues()
    {
        xmlManager = new XmlCarManager();

        // This object's name gives speed, brake, steer and drive type, while the selected car id,
        // cut at its first '-', gives torque; an id of Car-1 looks up Car.
        XmlCarData selectedCar = xmlManager.TryGetCarValues(name, false);
        XmlCarData selectedCarData = xmlManager.TryGetCarValues(Player.SelectedCarId.Split(CAR_NAME_SPLIT_SEPARATOR)[FIRST_INDEX], true);

        topSpeed = selectedCar.MaxSpeed.OriginalValue;
        torgue = selectedCarData.Torgue.OriginalValue;
        originalTorgue = torgue;
        brakePower = selectedCar.Brake.OriginalValue;
        steerAngle = selectedCar.SteerAngle;
        driveType = selectedCar.DriveType;
        // Integer division: a topSpeed of 198 gives 39.
        deccelerationSpeed = topSpeed / 5;

        if (typeOfDriver == TypeOfDriver.AI) {
            // Random.Range with ints excludes the upper bound, so the boost runs from -10 to 24.
            torgueBoost = UnityEngine.Random.Range(TORGUE_BOOT_LOWER_BOUND, TORGUE_BOOT_UPPER_BOUND);
        }
    }

    private void SetWheelMeshesAndColliders()
    {
        // Colliders come first because the drive-type selection and the tire lookups both read
        // these arrays.
        frontWheels = new WheelCollider[WHEEL_BUFFER_SIZE];
        backWheels = new WheelCollider[WHEEL_BUFFER_SIZE];

        GetWheelColliders(frontWheels, FRONT_WHEELS_KEY);
        GetWheelColliders(backWheels, BACK_WHEELS_KEY);
        
        wheels = GetWheelsThatShouldHaveTorgue();
        
        backTires = new Transform[WHEEL_BUFFER_SIZE];
        frontTires = new Transform[WHEEL_BUFFER_SIZE];

        GetWheelMeshes(frontWheels, frontTires);
        GetWheelMeshes(backWheels, backTires);
    }

    private void AddPlayerUpgradeValues()
    {
        // Runs before SetUpEngineCurve so the upgraded torque reaches the curve.
        string selectedCarName = Player.SelectedCarId.Split(CAR_NAME_SPLIT_SEPARATOR)[FIRST_INDEX];
        topSpeed += Player.GetMaxSpeedUpgrade(selectedCarName);
        torgue += Player.GetTorgueUpgrade(selectedCarName);
        brakePower += Player.GetBrakeUpgrade(selectedCarName);
    }

    private void SetUpGhostCar()
    {
        // Reads the tire arrays filled in Start, and each tire needs a Skidding component.
        foreach (Transform tire in backTires)
        {
            tire.GetComponent<Skidding>().enabled = false;
        }

        foreach (Transform tire in frontTires)
        {
            tire.GetComponent<Skidding>().enabled = false;
        }
    }

    private void SetUpEngineCurve()
    {
        // The curve needs at least three keys: key 1 becomes (5000, torque) and key 2 (7000, 50).
        enginePower.MoveKey(NOT_ZERO_BECAUSE_OF_DIVISION, new Keyframe(MAX_RPM, torgue));
        enginePower.MoveKey(2, new Keyframe(MIN_RPM, 50f));
    }
}
